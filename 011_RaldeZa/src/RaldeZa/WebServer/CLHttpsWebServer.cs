/*
 * Serves HTML pages and other files from one folder over HTTPS on port 443, and handles login,
 * logout, password change and language choice through delegates that the host passes to
 * Initialize. Each request goes from ContextReceivedCallback to ProcessRequest. ProcessRequest
 * reads form posts, calls the matching delegate and picks the page to send, often swapping in a
 * login, error or already-logged-in page based on the client IP's state. It loads the page with
 * GetResource and, for HTML, fills placeholders with DoTextReplacements and shows or hides
 * elements with ChangeHTMLElementVisibility. All state is static: Initialize sets the listener,
 * the folder and the delegates, which concurrent callbacks then read, so it must run before any
 * request. The client IP address is the only per-visitor key handed to the delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Net;
using System.Security.Permissions;
using System.Threading;
using System.IO;
using System.Web;
using System.Security.Principal;
using HtmlAgilityPack;

namespace RaldeZa.WebServer
{
    /// <summary>
    /// HTTPS-Webserver der auf Port 443 lauscht und Dateien aus einem bestimmten Ordner zurückgibt
    /// </summary>
    public class CLHttpsWebServer
    {
        //Webserver
        private static HttpListener s_listener;
        /// <summary>
        /// Root folder for every served file; GetResource resolves request paths against it and
        /// refuses any that end up outside it.
        /// </summary>
        private static string s_HtmlFileFolder;

        #region Delegates

        /// <summary>
        /// Selects which host-defined text GetUserDefinedText returns: the welcome text fills
        /// {$welcomeMessage} and the terms text fills {$terms}.
        /// </summary>
        public enum UserTextTypeEnum
        {
            WelcomeText = 1,
            TermsAndConditions = 2
        }

        /// <summary>
        /// Host callback that returns a free text through the out parameter; the text is put into
        /// the page as it is, without HTML encoding.
        /// </summary>
        public delegate void GetUserDefinedText(UserTextTypeEnum textType, out string text);

        /// <summary>
        /// Outcome of a login attempt. OK leads to the success page; every other value leads to the
        /// error page with a message from AddTextReplacmentsForLoginResult.
        /// </summary>
        public enum LoginResultEnum
        {
            Error = 0,
            OK = 1,
            WrongPasswordOrUserNotFound = 2,
            NotEnoughCredit = 3,
            NotEnoughLicences = 4,
            Expired = 5,
            DeviceCountReached = 6,
            InUse = 7,
            MOANError = 8,
            TariffNotFound = 9,
            AccountDisabled = 10,
            CodeNotSold = 11,
            NotAllowedByTime = 12,
            RegOrDemoInvalid = 13,
            TimeOut = 99
        }

        /// <summary>
        /// Host callback that checks the posted name or token and password for the given IP and
        /// reports the outcome through the out parameter.
        /// </summary>
        public delegate void DoLogin(string ipAdress, string userName, string password, out LoginResultEnum result);

        public enum LanguageEnum
        {
            German = 0,
            English = 1
        }

        /// <summary>
        /// Host callback run for LANGUAGE_EN and LANGUAGE_DE posts; the language it stores becomes
        /// visible through GetLanguageIDForIP in the same request.
        /// </summary>
        public delegate void SetLanguageForIP(string ipAddress, LanguageEnum language);

        /// <summary>
        /// Outcome reported by DoLogout; ProcessRequest runs the logout but does not use this
        /// value.
        /// </summary>
        public enum LogoutResultEnum
        {
            Error = 0,
            OK = 1,
            Timeout = 99
        }

        /// <summary>
        /// Host callback run whenever the logout success page is requested; both out values are
        /// thrown away here.
        /// </summary>
        public delegate void DoLogout(string ipAdress,out LogoutResultEnum result, out decimal creditLeft);

        /// <summary>
        /// Host callback that returns placeholder names and their values for this IP; each key K
        /// replaces the text {$K} in the page.
        /// </summary>
        public delegate void GetStatusStrings(string ipAdress, out Dictionary<string, string> status);

        /// <summary>
        /// Login state of an IP as seen by the host; Undefined leaves the requested login page
        /// unchanged.
        /// </summary>
        public enum IPLoginState
        {
            Undefined = 0,
            LoggedIn = 1,
            NotLoggedIn = 2
        }

        /// <summary>
        /// Host callback asked before serving login, credit or change-password pages, to redirect
        /// the visitor to the page that fits.
        /// </summary>
        public delegate IPLoginState GetIPLoginState(string ipAdress);

        /// <summary>
        /// Host callback that returns the language folder name for an IP; it prefixes bare file
        /// names and picks the language of login messages.
        /// </summary>
        public delegate string GetLanguageIDForIP(string ipAddress);

        /// <summary>
        /// Kinds of pages the host maps to file names, grouped in tens: login pages, terms, login
        /// success, login errors, logout, credit, password change, blocked and error.
        /// </summary>
        public enum HTMLFileTypeEnum
        {
            Undefined = 0,
            LoginPageUserNameLoginCode = 1,
            LoginPageUserName = 2,
            LoginPageLoginCode = 3,
            TermsAndConditions = 10,
            LoginSuccessPage = 20,
            LoginAlreadyLoggedInPage = 21,
            LoginErrorPage = 30,
            LogoutSuccessPage = 40,
            CreditPage = 50,
            ChangePassword = 60,
            ChangePasswordSuccessfull = 61,
            Blocked = 70,
            ErrorPage = 99
        }

        /// <summary>
        /// Host callback that maps a page kind to a file name. With the flag true the result is
        /// used as the path to serve; with false it is compared with the lowercased requested file
        /// name, so it must be lowercase to match.
        /// </summary>
        public delegate string GetHTMLFileName(string ipAdress, HTMLFileTypeEnum htmlFileType, bool IncludeLanguageFolder);

        /// <summary>
        /// Host option deciding whether the terms container is shown on login pages and whether a
        /// login post must carry terms=1.
        /// </summary>
        public delegate bool GetOption_ShowTermsAndConditions();

        /// <summary>
        /// Host option choosing which of the three login pages getLoginHTMLFileType returns.
        /// </summary>
        public enum LoginTypeEnum
        {
            Undefined = 0,
            UserName = 1,
            LoginCode = 2,
            UserNameAndLoginCode = 3
        }

        public delegate LoginTypeEnum GetOption_GetLoginType();

        /// <summary>
        /// Host option checked on every request with a resource name; it decides whether the
        /// element with ID changepasswordlinkcontainer is shown.
        /// </summary>
        public delegate bool GetOption_CanCustomerChangePassword(string ip);

        /// <summary>
        /// Outcome of a password change. OK and OldPasswordWrong get their own pages; every other
        /// value gets the error page.
        /// </summary>
        public enum ChangePasswordResultEnum
        {
            Undefined = 0,
            OK = 1,
            OldPasswordWrong = 2,
            Error = 3,
            Timeout = 4
        }

        /// <summary>
        /// Host callback that changes the password of the account logged in from this IP; it
        /// returns the outcome directly.
        /// </summary>
        public delegate ChangePasswordResultEnum ChangePassword(string ip, string oldPassword, string newPassword);

        #endregion

        #region Delegates and vars

        /// <summary>
        /// Delegates copied from Initialize and used by every request; s_ChangePassword,
        /// s_GetOption_ShowTermsAndConditions and s_GetOption_CanCustomerChangePassword are checked
        /// for null before use, the others are called directly.
        /// </summary>
        private static GetUserDefinedText s_GetUserDefiniedText;
        private static DoLogin s_DoLogin;
        private static DoLogout s_DoLogout;
        private static GetStatusStrings s_GetStatusStrings;
        private static GetIPLoginState s_GetIPLoginState;
        private static GetHTMLFileName s_GetHTMLFileName;
        private static GetLanguageIDForIP s_GetLanguageIDForIP;
        private static SetLanguageForIP s_SetLanguageForIP;
        private static GetOption_ShowTermsAndConditions s_GetOption_ShowTermsAndConditions;
        private static GetOption_GetLoginType s_GetOption_GetLoginType;
        private static GetOption_CanCustomerChangePassword s_GetOption_CanCustomerChangePassword;
        private static ChangePassword s_ChangePassword;

        #endregion

        [STAThread]
        public static void Initialize(string htmlFileFolder, GetUserDefinedText getUserDefinedText, DoLogin doLogin, DoLogout doLogout, GetStatusStrings getStatus, GetIPLoginState getIPLoginState, GetLanguageIDForIP getLanguageIDForIP, GetHTMLFileName getHTMLFileName, SetLanguageForIP setLanguageForIP, GetOption_ShowTermsAndConditions getOption_ShowTermsAndConditions,GetOption_GetLoginType getOption_GetLoginType,  ChangePassword changePassword, GetOption_CanCustomerChangePassword getOption_CanCustomerChangePassword)
        {
            try
            {
                // The delegates are stored before the listener starts, so no request can reach
                // ProcessRequest while one of them is still unset.
                s_HtmlFileFolder = htmlFileFolder;

                //Delegates
                s_GetOption_CanCustomerChangePassword = getOption_CanCustomerChangePassword;
                s_ChangePassword = changePassword;
                s_GetOption_GetLoginType = getOption_GetLoginType;
                s_GetOption_ShowTermsAndConditions = getOption_ShowTermsAndConditions;
                s_GetUserDefiniedText = getUserDefinedText;
                s_DoLogin = doLogin;
                s_DoLogout = doLogout;
                s_GetStatusStrings = getStatus;
                s_GetIPLoginState = getIPLoginState;
                s_GetLanguageIDForIP = getLanguageIDForIP;
                s_GetHTMLFileName = getHTMLFileName;
                s_SetLanguageForIP = setLanguageForIP;

                // The prefix binds every host name on port 443 over HTTPS; HttpListener serves
                // HTTPS only when a server certificate is bound to that port at the system level.
                s_listener = new System.Net.HttpListener();
                s_listener.Prefixes.Add(string.Format("https://*:{0}{1}", 443, "/"));
                // Anonymous means no authentication is asked for, so EstablishSecurityContext
                // always takes its anonymous branch.
                s_listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                s_listener.Start();
                // Starts the accept loop: each ContextReceivedCallback asks for the next request,
                // so one call here keeps the server running until Stop.
                s_listener.BeginGetContext(new AsyncCallback(ContextReceivedCallback), null);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed start, such as a port already in use, leaves
                // the caller without any sign that the server is not listening.
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "Init https webserver", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }
        }

        /// <summary>
        /// Aborting closes the listener and drops queued requests. The pending BeginGetContext then
        /// completes, EndGetContext throws, the exception is logged, and because IsListening is
        /// false no new receive is started.
        /// </summary>
        public static void Stop()
        {
            if (s_listener != null) { s_listener.Abort(); }
        }
        
        /// <summary>
        /// Runs on a thread-pool thread for each accepted request. It asks for the next request
        /// before handling this one, so several requests can be handled at once and all of them
        /// share the static fields.
        /// </summary>
        private static void ContextReceivedCallback(IAsyncResult asyncResult)
        {
            // Records whether the next BeginGetContext has been issued, so the catch block starts
            // one only if this call did not.
            bool nextReceiveStarted = false;
            try
            {
                // Throws when the listener has been aborted or closed, which the catch block logs
                // without starting another receive.
                HttpListenerContext context = s_listener.EndGetContext(asyncResult);

                // Sets Thread.CurrentPrincipal for this thread before any request code runs.
                EstablishSecurityContext(context);

                // Started before ProcessRequest so a slow or failing request does not hold up the
                // next one.
                s_listener.BeginGetContext(new AsyncCallback(ContextReceivedCallback), null);
                nextReceiveStarted = true;

                // only allow access to files within specified folder
                PermissionSet permissions = new PermissionSet(PermissionState.None);
                // Grants only read access to the HTML folder and makes it the only permission for
                // the rest of this method, including the ProcessRequest call.
                permissions.AddPermission(new FileIOPermission(FileIOPermissionAccess.Read, s_HtmlFileFolder));
                permissions.PermitOnly();

                ProcessRequest(context);
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "ContextReceivedCallback https", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                // a request that failed before the next receive was started must not end the server
                if (!nextReceiveStarted && s_listener.IsListening)
                    s_listener.BeginGetContext(new AsyncCallback(ContextReceivedCallback), null);
            }

        }

        /// <summary>
        /// Handles one request from start to end. It reads a POST form and acts on its type field.
        /// Then it may swap the page based on the IP's state, adds the language folder to bare
        /// names, loads the file, fills HTML pages and either sends the bytes or redirects to the
        /// login page. Any exception is logged and the response is left unsent.
        /// </summary>
        private static void ProcessRequest(HttpListenerContext ctx)
        {
            try
            {
                // Request path without its leading slash, e.g. "/login.html" becomes "login.html"
                // and "/" becomes an empty string.
                string resourceName = ctx.Request.Url.LocalPath.Remove(0, "/".Length);

                // Placeholder texts gathered while handling the request and applied by
                // DoTextReplacements once the page is loaded. Add throws on a repeated key, so
                // each key may be added only once per request.
                Dictionary<string, string> pendingTextReplacements = new Dictionary<string, string>();
                // Element IDs mapped to shown (true) or hidden (false), applied by
                // ChangeHTMLElementVisibility to HTML pages only.
                Dictionary<string, bool> pendingHTMLElementsVisibilty = new Dictionary<string, bool>(); //ID, Visible

                byte[] output;
                string outputText = null;
                string ipAdress = "";
                #region IP-Adresse holen
                
                if(ctx.Request.RemoteEndPoint!=null && ctx.Request.RemoteEndPoint!=null)
                {
                    ipAdress = ctx.Request.RemoteEndPoint.Address.ToString();
                }

                #endregion

                #region POST-Request (bspw Login)

                // Only POST bodies are read; GET requests skip straight to choosing the page.
                if (ctx.Request.HttpMethod == "POST" && ctx.Request.InputStream!=null)
                {
                    //Eingabedaten auswerten bzw. Methode ausführen
                    SortedList<string, string> inputParameters = null;
                    // The body is read as URL-encoded form data using the request's own encoding.
                    using (StreamReader reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding))
                    {
                        inputParameters = GetURLParameters(reader.ReadToEnd());
                    }

                    // Form keys are lowercase because GetURLParameters lowercases them; the type
                    // value is uppercased, so "login" and "LOGIN" both match. Unknown types fall
                    // through and the requested path is served.
                    if (inputParameters.ContainsKey("type"))
                    {
                        switch (inputParameters["type"].ToUpper())
                        {
                            // The language change is stored first, then the requested path is
                            // served; the language folder added later in this method already
                            // reflects the new choice.
                            case "LANGUAGE_EN":
                                {
                                    s_SetLanguageForIP(ipAdress, LanguageEnum.English);
                                    break;
                                }

                            case "LANGUAGE_DE":
                                {
                                    s_SetLanguageForIP(ipAdress, LanguageEnum.German);
                                    break;
                                }
                            case "CHANGEPASSWORD":
                                {
                                    string oldPass = GetValueFromSortedList(inputParameters, "oldpass");
                                    string newPass = GetValueFromSortedList(inputParameters, "newpass");
                                    string newPassAgain = GetValueFromSortedList(inputParameters, "newpassagain");

                                    // The two new passwords are compared first, so a mismatch is
                                    // reported even when both are empty; only matching empty
                                    // passwords reach the next check.
                                    if (newPass != newPassAgain)
                                    {
                                        resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ChangePassword, true);
                                        pendingHTMLElementsVisibilty.Add("passwordsdonotmatcherror", true);
                                        break;
                                    }

                                    // Both values come from GetValueFromSortedList, so a missing
                                    // field counts as empty here.
                                    if(string.IsNullOrEmpty(newPass))
                                    {
                                        resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ChangePassword, true);
                                        pendingHTMLElementsVisibilty.Add("newpasswordemptyerror", true);
                                        break;
                                    }

                                    // With no password callback set, the error page is shown
                                    // instead of calling a null delegate.
                                    if (s_ChangePassword == null)
                                    {
                                        resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ErrorPage, true);
                                        break;
                                    }

                                    // Every outcome here sets resourceName through the host, so
                                    // the language folder is part of the name and no prefix is
                                    // added later.
                                    switch (s_ChangePassword(ipAdress, oldPass, newPass))
                                    {
                                        case ChangePasswordResultEnum.OK:
                                            {
                                                resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ChangePasswordSuccessfull, true);
                                                break;
                                            }
                                        case ChangePasswordResultEnum.OldPasswordWrong:
                                            {
                                                resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ChangePassword, true);
                                                pendingHTMLElementsVisibilty.Add("oldpasswordwrongerror", true);
                                                break;
                                            }
                                        default:
                                            {
                                                resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ErrorPage, true);
                                                break;
                                            }
                                    }
                                    break;
                                }
                            // Reads the credentials, enforces the terms checkbox when the option
                            // is on, asks the host to log in, then picks the success or error page
                            // and its message.
                            case "LOGIN":
                                {
                                    LoginResultEnum result = LoginResultEnum.Error;

                                    //Benutzername
                                    string userName = GetValueFromSortedList(inputParameters, "user");
                                    // An empty user field means the form sent a login code as
                                    // token. That value is then used as the user name, and it is
                                    // echoed back as {$TOKEN} rather than {$USERNAME}.
                                    if (string.IsNullOrEmpty(userName))
                                    {
                                        userName = GetValueFromSortedList(inputParameters, "token");
                                        pendingTextReplacements.Add("{$TOKEN}", userName);
                                    }
                                    else
                                    {
                                        pendingTextReplacements.Add("{$USERNAME}", userName);
                                    }

                                    //Terms akzeptiert?
                                    if (s_GetOption_ShowTermsAndConditions != null && s_GetOption_ShowTermsAndConditions())
                                    {
                                        // The checkbox counts as accepted only when its value is
                                        // exactly "1"; a missing field gives "" and fails.
                                        string accepeted = GetValueFromSortedList(inputParameters, "terms");
                                        if (accepeted != "1")
                                        {
                                            resourceName = s_GetHTMLFileName(ipAdress, getLoginHTMLFileType(), true);
                                            pendingHTMLElementsVisibilty.Add("termsnotacceptederror", true);
                                            break;
                                        }
                                        else
                                        {
                                            pendingHTMLElementsVisibilty.Add("termsnotacceptederror", false);
                                        }
                                    }

                                    // Invoke is called without a null check, so the host must
                                    // always supply a login callback.
                                    s_DoLogin.Invoke(ipAdress, userName, GetValueFromSortedList(inputParameters, "pass"), out result);

                                    // OK gives the success page and every other result gives the
                                    // error page.
                                    resourceName = GetResourceNameForLoginResult(result, ipAdress);

                                    // Adds {$ErrorMessage} for failed logins; an OK result adds
                                    // nothing.
                                    AddTextReplacmentsForLoginResult(ref pendingTextReplacements, result, ipAdress);

                                    break;
                                }
                        }
                    }
                }
                #endregion

                #region Special-Files

                // An empty name, as for a request to "/", skips page selection and language
                // prefixing; GetResource then fails on the folder path and the visitor is
                // redirected to the login page.
                if (!string.IsNullOrEmpty(resourceName))
                {
                    // Only the file name part is compared with the host's bare page names, e.g.
                    // "de/login.html" gives "login.html".
                    string resourceFilename = Path.GetFileName(resourceName);

                    #region Logout-Success-File

                    // Requesting the logout page logs the IP out as a side effect and then serves
                    // that page normally.
                    if (resourceFilename.ToLower() == s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.LogoutSuccessPage, false)) //HTML-Datei für Logout (Im Header eingebuden)
                    {
                        //Logout ausführen
                        LogoutResultEnum result;decimal creditLeft;
                        // The logout outcome and remaining credit are not used; the page shows
                        // current values through {$status}-style placeholders instead.
                        s_DoLogout(ipAdress, out result,out creditLeft);
                    }

                    #endregion

                    #region Login-File
                    else if ((resourceFilename.ToLower() == s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.LoginPageUserNameLoginCode, false)) || (resourceFilename.ToLower() == s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.LoginPageUserName, false)) || (resourceFilename.ToLower() == s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.LoginPageLoginCode, false)))
                    {
                        //wenn bereits eingeloggt, dann zeige, "Anmelden nicht möglich"-Meldung
                        switch (s_GetIPLoginState(ipAdress))
                        {
                            // An unknown state serves the requested login page as it is.
                            case IPLoginState.Undefined:
                                {
                                    break;
                                }
                            // A logged-in visitor gets the already-logged-in page instead of a
                            // login form.
                            case IPLoginState.LoggedIn:
                                {
                                    resourceName = s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.LoginAlreadyLoggedInPage, true);
                                    break;
                                }
                            // For a visitor who still has to log in, the terms block is shown or
                            // hidden to match the host option.
                            case IPLoginState.NotLoggedIn:
                                {
                                    //Nutzungsbedingungen anzeigen
                                    if(s_GetOption_ShowTermsAndConditions!=null && s_GetOption_ShowTermsAndConditions())
                                    {
                                        pendingHTMLElementsVisibilty.Add("termscontainer", true);
                                    }
                                    else
                                    {
                                        pendingHTMLElementsVisibilty.Add("termscontainer", false);
                                    }
                                    break;
                                }
                        }
                    }

                    else if (resourceFilename.ToLower() == s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.CreditPage, false) || resourceFilename.ToLower() == s_GetHTMLFileName(ipAdress, HTMLFileTypeEnum.ChangePassword, false))
                    {
                        //wenn NICHT eingeloggt, dann zeige "Anmeldung"
                        if (s_GetIPLoginState(ipAdress) == IPLoginState.NotLoggedIn)
                        {
                            // Credit and password pages need a session, so a visitor who is not
                            // logged in gets the login page chosen by the login type option.
                            resourceName = s_GetHTMLFileName(ipAdress, getLoginHTMLFileType(), true);
                        }
                    }

                    #endregion

                    #region Change-Password-File

                    // Added for every request with a name, so any HTML page may carry this link
                    // container and have it shown or hidden.
                    if(s_GetOption_CanCustomerChangePassword!=null && s_GetOption_CanCustomerChangePassword(ipAdress))
                    {
                        pendingHTMLElementsVisibilty.Add("changepasswordlinkcontainer", true);
                    }
                    else
                    {
                        pendingHTMLElementsVisibilty.Add("changepasswordlinkcontainer", false);
                    }

                    #endregion

                    //Sprache in Adresse einbauen
                    if (resourceFilename == resourceName)
                    {
                        // Only a bare name gets the language folder, e.g. "login.html" for
                        // language "de" becomes "de/login.html". Names that already contain a
                        // folder, such as those just returned by the host, are left alone.
                        resourceName = s_GetLanguageIDForIP(ipAdress) + "/" + resourceName;
                    }
                }
                #endregion

                //Datei holen
                if (!string.IsNullOrEmpty(outputText))
                {
                    output = Encoding.UTF8.GetBytes(outputText);
                }
                else
                {
                    // Returns null when the file is missing, unreadable or outside the folder,
                    // which leads to the redirect below.
                    output = GetResource(resourceName);
                }

                // Every served resource goes through this branch; only HTML gets its content
                // changed.
                if (output != null)
                {
                    // Placeholders are filled before visibility is changed, because
                    // ChangeHTMLElementVisibility parses the finished text and returns the bytes
                    // to send.
                    if (resourceName.EndsWith(".html"))
                    {
                        //Platzhalter durch Werte aktualisieren
                        string outputString;
                        // Files are assumed to be UTF-8; the text is re-encoded as UTF-8 by
                        // ChangeHTMLElementVisibility.
                        outputString=Encoding.UTF8.GetString(output);
                        outputString=DoTextReplacements(ipAdress, outputString, pendingTextReplacements);
                        //Bereiche verstecken oder anzeigen
                        output = ChangeHTMLElementVisibility(ipAdress, outputString, pendingHTMLElementsVisibilty);
                    }
                    else if (string.IsNullOrEmpty(ctx.Response.ContentType) && resourceName.EndsWith(".css"))
                    {
                        // Only CSS gets an explicit content type here; other files are sent
                        // without one set by this code.
                        ctx.Response.ContentType = "text/css";
                    }

                    //Antwort schicken
                    try
                    {
                        // Write or close errors, such as a client that has already disconnected,
                        // are ignored because the response can no longer be delivered.
                        ctx.Response.OutputStream.Write(output, 0, output.Length);
                        ctx.Response.Close();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    //sonst auf Loginseite weiterleiten
                    string loginFile = s_GetHTMLFileName(ipAdress, getLoginHTMLFileType(), true);
                    // The target is the login page for the current login type, including the IP's
                    // language folder.
                    WriteRedirection(ctx, "https://ssl1.portalgate.example:443/" + loginFile);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the context is not closed here.
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "ProcessRequest https webserver", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }
        }

        /// <summary>
        /// Adds a {$ErrorMessage} text that fits the login result, in German or English depending
        /// on the IP's language. Results without a case, OK among them, add nothing.
        /// </summary>
        private static void AddTextReplacmentsForLoginResult(ref Dictionary<string, string> pendingTextReplacements, LoginResultEnum result, string ip)
        {
            // With no dictionary there is nowhere to store the message, so nothing is done.
            if (pendingTextReplacements == null) { return; }

            // The language folder name doubles as the message language code here.
            string language = s_GetLanguageIDForIP(ip);
            // Missing language information falls back to German.
            if (string.IsNullOrEmpty(language)) { language = "DE"; }

            // The match ignores case; any code other than "EN", e.g. "FR", falls to the German
            // messages through the default label that shares the "DE" block.
            switch (language.ToUpper())
            {

                case "DE":
                default:
                    {
                        // MOANError and TariffNotFound share the general error text; \r\n in a
                        // message later becomes <br> in DoTextReplacements.
                        switch (result)
                        {
                            case (LoginResultEnum.Error):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Allgemeiner Fehler beim Login.");
                                    break;
                                }
                            case (LoginResultEnum.WrongPasswordOrUserNotFound):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nDer Benutzer konnte nicht gefunden werden oder das eingegebene Passwort stimmt nicht überein.");
                                    break;
                                }
                            case (LoginResultEnum.NotEnoughCredit):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nNicht genügend Guthaben. Bitte wenden Sie sich an einen Mitarbeiter.");
                                    break;
                                }
                            case (LoginResultEnum.NotEnoughLicences):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nNicht genügend Lizenzen vorhanden.");
                                    break;
                                }
                            case (LoginResultEnum.Expired):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nDas Kundenkonto ist abgelaufen. Bitte wenden Sie sich an einen Mitarbeiter.");
                                    break;
                                }
                            case (LoginResultEnum.DeviceCountReached):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nDie Anzahl der zugelassenen verschiedenen Geräte für dieses Kundenkonto wurde erreicht.");
                                    break;
                                }
                            case (LoginResultEnum.InUse):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nDas Kundenkonto ist momentan schon in Verwendung.");
                                    break;
                                }
                            case (LoginResultEnum.RegOrDemoInvalid):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Die Registrierung oder Demoversion ist abgelaufen oder ungültig. Bitte wenden Sie sich an einen Mitarbeiter.");
                                    break;
                                }
                            case (LoginResultEnum.MOANError):
                            case (LoginResultEnum.TariffNotFound):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Allgemeiner Fehler beim Login.");
                                    break;
                                }
                            case (LoginResultEnum.AccountDisabled):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nDas Kundenkonto ist momentan deaktiviert. Bitte wenden Sie sich an einen Mitarbeiter.");
                                    break;
                                }
                            case (LoginResultEnum.CodeNotSold):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login nicht möglich.\r\n\r\nDas Kundenkonto wurde noch nicht aktiviert. Bitte wenden Sie sich an einen Mitarbeiter.");
                                    break;
                                }
                            case (LoginResultEnum.NotAllowedByTime):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Aufgrund von zeitlichen Einschränkungen ist ein Login nicht möglich.\r\n\r\n. Bitte wenden Sie sich an einen Mitarbeiter.");
                                    break;
                                }
                            case (LoginResultEnum.TimeOut):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Es ist ein Verbindungsproblem zum GalviTro Service aufgetreten. Bitte versuchen Sie es später noch einmal.");
                                    break;
                                }
                        }
                        break;
                    }
                case "EN":
                    {
                        switch (result)
                        {
                            case (LoginResultEnum.Error):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "An error occurred.");
                                    break;
                                }
                            case (LoginResultEnum.WrongPasswordOrUserNotFound):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nThe data entered is incorrect.");
                                    break;
                                }
                            case (LoginResultEnum.NotEnoughCredit):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nNot enough credit. Please refer to an employee.");
                                    break;
                                }
                            case (LoginResultEnum.NotEnoughLicences):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nNot enough licences.");
                                    break;
                                }
                            case (LoginResultEnum.Expired):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nYour account has expired. Please refer to an employee.");
                                    break;
                                }
                            case (LoginResultEnum.DeviceCountReached):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nThe number of possible devices for this account has been reached.");
                                    break;
                                }
                            case (LoginResultEnum.InUse):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nYour account is already in use.");
                                    break;
                                }
                            case (LoginResultEnum.MOANError):
                            case (LoginResultEnum.TariffNotFound):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "An error occured.");
                                    break;
                                }
                            case (LoginResultEnum.AccountDisabled):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nYour account has been deactivated. Please refer to an employee.");
                                    break;
                                }
                            case (LoginResultEnum.CodeNotSold):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Login not possible.\r\n\r\nYour account has not yet been activated Please refer to an employee.");
                                    break;
                                }
                            case (LoginResultEnum.NotAllowedByTime):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Because of restricted login-times, the login is not possible at the moment.\r\n\r\n. Please refer to an employee.");
                                    break;
                                }
                            case (LoginResultEnum.TimeOut):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "Error connecting to the GalviTro-Service. Please try again later.");
                                    break;
                                }
                            case (LoginResultEnum.RegOrDemoInvalid):
                                {
                                    pendingTextReplacements.Add("{$ErrorMessage}", "The registration or trial version has expired or is invalid. Please refer to an employee.");
                                    break;
                                }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks the page that follows a login attempt, with the language folder included so
        /// ProcessRequest adds no prefix later.
        /// </summary>
        private static string GetResourceNameForLoginResult(LoginResultEnum result, string ip)
        {
            switch (result)
            {
                case (LoginResultEnum.OK):
                    {
                        return s_GetHTMLFileName(ip, HTMLFileTypeEnum.LoginSuccessPage, true);
                    }
                default:
                    {
                        return s_GetHTMLFileName(ip, HTMLFileTypeEnum.LoginErrorPage, true);
                    }
            }
        }

        /// <summary>
        /// Parses the HTML, sets an inline display style on each listed element that exists and
        /// returns the saved document as UTF-8 bytes. IDs not found in the page are skipped. If
        /// parsing or saving throws, the unchanged text is returned as UTF-8 bytes.
        /// </summary>
        private static byte[] ChangeHTMLElementVisibility(string ip, string text, Dictionary<string, bool> pendingHTMLElementsVisibilty)
        {
            HtmlDocument doc;
            HtmlNode elem;
            HtmlAttribute a;
            try
            {
                // The default stream encoding is set to UTF-8 so the parser and the saved output
                // agree on character encoding.
                doc = new HtmlDocument();
                doc.OptionDefaultStreamEncoding = Encoding.UTF8;
                doc.LoadHtml(text);
                // Each entry works independently; the order does not matter because every ID is
                // looked up once.
                foreach (KeyValuePair<string, bool> kvp in pendingHTMLElementsVisibilty)
                {
                    elem = doc.GetElementbyId(kvp.Key);
                    if (elem != null)
                    {
                        // An element without a style attribute just gets one holding only the
                        // display rule.
                        a = elem.Attributes["style"];
                        if (a == null)
                        {
                            //noch kein style.. einfach einfügen
                            if (kvp.Value)
                            {
                                elem.Attributes.Add("style", "display: block");
                            }
                            else
                            {
                                elem.Attributes.Add("style", "display: none");
                            }
                        }
                        else
                        {
                            //schon Styles vorhanden..u.U. den vorhanden display-style austauschen

                            //doppelte Leerzeichen entfernen
                            for (int lastLength = 0; a.Value.Length != lastLength; lastLength = a.Value.Length)
                            {
                                // Repeats until the length stops changing. For example "color:
                                // red" becomes "color: red", then "color:red", and the next pass
                                // changes nothing.
                                a.Value = a.Value.Replace("  ", " ").Replace(": ", ":");
                            }

                            //style am ";" aufsplitten
                            string[] splits = a.Value.Split(';');
                            // The style is rebuilt from its non-empty parts, each ending again
                            // with ";".
                            StringBuilder sb = new StringBuilder();
                            foreach (string st in splits)
                            {
                                if (!string.IsNullOrEmpty(st))
                                {
                                    // A part is dropped only when it is exactly "display:" in any
                                    // case; other parts are kept, so "color:red" becomes
                                    // "color:red;display: block;" when the element is shown.
                                    if (st.ToLower() != "display:")
                                    {
                                        sb.Append(st + ";");
                                    }
                                }
                            }

                            // The new display rule is always added last, so it follows any earlier
                            // rules in the attribute.
                            if (kvp.Value)
                            {
                                sb.Append("display: block;");
                            }
                            else
                            {
                                sb.Append("display: none;");
                            }

                            a.Value = sb.ToString();
                        }

                    }
                }
                // Saving with UTF-8 writes a 3-byte byte order mark first, which the next lines
                // skip so the response starts with the markup.
                MemoryStream stream = new MemoryStream();
                doc.Save(stream, Encoding.UTF8);
                stream.Position = 3; //UTF8_BOM aus dem Output entfernen
                byte[] ret = new byte[stream.Length-3];
                stream.Read(ret, 0, ret.Length);

                return ret;
            }
            catch(Exception)
            {
                // On any parse or save error the page is sent unchanged, with the placeholders
                // already filled but without visibility changes.
                return Encoding.UTF8.GetBytes(text);
            }
        }

        /// <summary>
        /// Maps the host's login type option to a login page kind; UserName, Undefined and any
        /// unknown value all give the user-name-only page.
        /// </summary>
        private static HTMLFileTypeEnum getLoginHTMLFileType()
        {
            // The option delegate is called without a null check, so the host must always supply
            // it.
            switch (s_GetOption_GetLoginType())
            {
                case LoginTypeEnum.LoginCode:
                    {
                        return HTMLFileTypeEnum.LoginPageLoginCode;
                    }
                case LoginTypeEnum.UserNameAndLoginCode:
                    {
                        return HTMLFileTypeEnum.LoginPageUserNameLoginCode;
                    }
                case LoginTypeEnum.UserName:
                case LoginTypeEnum.Undefined:
                default:
                    {
                        return HTMLFileTypeEnum.LoginPageUserName;
                    }
            }
        }

        /// <summary>
        /// Returns "" instead of null for a null list, an empty key or a missing key, so callers
        /// can compare or test the value without a null check.
        /// </summary>
        private static string GetValueFromSortedList(SortedList<string, string> list ,string key)
        {
            // Keys must be given in lowercase because GetURLParameters lowercases them when it
            // parses the body.
            if (list == null || string.IsNullOrEmpty(key)) { return ""; }
            if (!list.ContainsKey(key)) { return ""; }
            return list[key];
        }

        /// <summary>
        /// Parses an application/x-www-form-urlencoded body into a sorted list keyed by lowercased
        /// name.
        /// </summary>
        private static SortedList<string, string> GetURLParameters(string text)
        {
            // Empty parts, as from "a=1&&b=2" or a trailing "&", are skipped below.
            string[] splits = text.Split('&');
            SortedList<string, string> ret = new SortedList<string, string>();
            foreach (string s in splits)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    // The pair is split before URL decoding, so an encoded %3D stays inside the
                    // value. For example "pass=a%3Db" gives "a=b", while "x=a=b" has three parts
                    // and is dropped.
                    string[] splits1 = s.Split('=');
                    if (splits1.Length == 2)
                    {
                        // Names are decoded and lowercased so "User" and "user" count as the same
                        // field.
                        string p1=HttpUtility.UrlDecode(splits1[0]).ToLower();
                        string p2 = HttpUtility.UrlDecode(splits1[1]);
                        // When a name repeats, the first value is kept and later ones are ignored,
                        // so Add never throws on a duplicate key.
                        if (!ret.ContainsKey(p1))
                        {
                            ret.Add(p1, p2);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Fills the page's placeholders in a fixed order: the host's free texts, the status
        /// values, token and user name, the page links, then the pending replacements from this
        /// request. Request-supplied values are HTML-encoded; host free texts and status values go
        /// in as they are.
        /// </summary>
        private static string DoTextReplacements(string ip, string text, Dictionary<string, string> pendingTextReplacements)
        {
            #region Willkommenstext

            // The host callback is called only when the page uses the placeholder, so pages
            // without it cost no host call.
            if(text.Contains("{$welcomeMessage}"))
            {
                string welcomeText = null;
                s_GetUserDefiniedText(UserTextTypeEnum.WelcomeText, out welcomeText);
                text = text.Replace("{$welcomeMessage}", welcomeText);
            }

            #endregion

            #region AGB

            if (text.Contains("{$terms}"))
            {
                string terms = null;
                s_GetUserDefiniedText(UserTextTypeEnum.TermsAndConditions, out terms);
                text = text.Replace("{$terms}", terms);
            }

            #endregion

            #region Credit/Zeit
            // Any of these three placeholders triggers one status call, and then every key the
            // host returns is replaced, not just these three.
            if (text.Contains("{$credit}") || text.Contains("{$minutesleft}") || text.Contains("{$status}"))
            {
                Dictionary<string, string> status=null;
                s_GetStatusStrings(ip, out status);
                // The dictionary from the host is iterated without a null check, so the host must
                // return one whenever it is asked.
                foreach (KeyValuePair<string, string> kvp in status)
                {
                    text = text.Replace("{$" + kvp.Key + "}", kvp.Value);
                }
            }
            #endregion

            #region TOKEN

            // Token and user name are HTML-encoded because they come from the posted form. When
            // not present, their placeholders are removed so a fresh login page shows empty
            // fields.
            if (pendingTextReplacements.ContainsKey("{$TOKEN}"))
            {
                text = text.Replace("{$TOKEN}", HttpUtility.HtmlEncode(pendingTextReplacements["{$TOKEN}"]));
            }
            else
            {
                text = text.Replace("{$TOKEN}", "");
            }

            #endregion

            #region USERNAME

            if (pendingTextReplacements.ContainsKey("{$USERNAME}"))
            {
                text = text.Replace("{$USERNAME}", HttpUtility.HtmlEncode(pendingTextReplacements["{$USERNAME}"]));
            }
            else
            {
                text = text.Replace("{$USERNAME}", "");
            }

            #endregion

            #region Login, Logout, Password ändern und Credituebersicht Links

            // Links are absolute from the site root and include the IP's language folder, e.g.
            // "/de/login.html".
            if (text.Contains("{$LOGINPAGELINK}"))
            {
                text = text.Replace("{$LOGINPAGELINK}", "/" + s_GetHTMLFileName(ip, getLoginHTMLFileType(), true));
            }

            if (text.Contains("{$LOGOUTPAGELINK}"))
            {
                text = text.Replace("{$LOGOUTPAGELINK}", "/" + s_GetHTMLFileName(ip, HTMLFileTypeEnum.LogoutSuccessPage, true));
            }

            if (text.Contains("{$CHANGEPASSWORDPAGELINK}"))
            {
                text = text.Replace("{$CHANGEPASSWORDPAGELINK}", "/" + s_GetHTMLFileName(ip, HTMLFileTypeEnum.ChangePassword, true));
            }

            if (text.Contains("{$CREDITPAGELINK}"))
            {
                text = text.Replace("{$CREDITPAGELINK}", "/" + s_GetHTMLFileName(ip, HTMLFileTypeEnum.CreditPage, true));
            }

            #endregion

            // Covers {$ErrorMessage} and any other pending keys. {$TOKEN} and {$USERNAME} were
            // already replaced above, so their entries find nothing left to replace.
            foreach (KeyValuePair<string, string> kvp in pendingTextReplacements)
            {
                // Encoding comes first and line breaks are turned into <br> afterwards, so the tag
                // is kept as markup. For example "A\r\n\r\nB" becomes "A<br><br>B".
                text = text.Replace(kvp.Key, HttpUtility.HtmlEncode(kvp.Value).Replace("\r\n","<br>"));
            }

            return text;
        }

        /// <summary>
        /// Resouce aus dem htmlFileFolderOrdner liefern
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        private static byte[] GetResource(string resourceName)
        {
            try
            {
                //HTML-Code aus Datei holen
                string basePath = Path.GetFullPath(s_HtmlFileFolder + "/");
                // Both paths are made absolute, so segments such as ".." are resolved before the
                // check below.
                string fullPath = Path.GetFullPath(s_HtmlFileFolder + "/" + resourceName);
                // A name that resolves outside the folder, e.g. "../secret.txt", fails this prefix
                // test and gets null, which leads to a redirect to the login page. The base path
                // ends with a separator, so a sibling folder whose name merely starts the same way
                // does not pass.
                if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                // Opened read-only with shared read, so several requests can read the same file at
                // once.
                using (FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The whole file is loaded into memory in one buffer sized from the file
                    // length.
                    byte[] retVal = new byte[fs.Length];
                    fs.Read(retVal, 0, (int)fs.Length);
                    return retVal;
                }
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "GetResource", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                return null;
            }
        }

        private static void WriteError(HttpListenerContext context, int statusCode)
        {
            try
            {
                string description = "ERROR 400";
                WriteError(context, statusCode, description);
            }
            catch
            { 
            }
        }

        private static void WriteRedirection(HttpListenerContext context, string url)
        {
            try
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes("Found");
                context.Response.StatusCode = 302;
                context.Response.StatusDescription = "Found";
                context.Response.RedirectLocation = url;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private static void WriteError(HttpListenerContext context, int statusCode, string description)
        {
            try
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(description);
                context.Response.StatusCode = statusCode;
                context.Response.StatusDescription = description;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sucherheitskontext erstellen
        /// </summary>
        /// <param name="context"></param>
        private static void EstablishSecurityContext(HttpListenerContext context)
        {
            //Sicherheitskontext erstellen
            if (s_listener.AuthenticationSchemes == System.Net.AuthenticationSchemes.Anonymous || s_listener.AuthenticationSchemes == System.Net.AuthenticationSchemes.None)
            {
                // The listener is set to Anonymous in Initialize, so this branch runs for every
                // request and gives the thread the anonymous Windows identity.
                Thread.CurrentPrincipal = new WindowsPrincipal(WindowsIdentity.GetAnonymous());
            }
            else if (s_listener.AuthenticationSchemes == System.Net.AuthenticationSchemes.Basic)
            {
                HttpListenerBasicIdentity identity = (HttpListenerBasicIdentity)context.User.Identity;
                IPrincipal principal = AuthenticateBasicClient(identity.Name, identity.Password);
                if (principal != null)
                {
                    Thread.CurrentPrincipal = principal;
                }
                else
                {
                    throw new ArgumentException("Invalid Credentials");
                }
            }
            else
            {
                Thread.CurrentPrincipal = context.User;
            }
        }

        private static IPrincipal AuthenticateBasicClient(string name, string password)
        {
            return null;
        }

    }
}
