using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using RaldeZa;
using RaldeZa.WebServer;
using Xunit;

namespace Hotspot.Tests
{
    // INIT, HTTP redirect, HTTPS portal (port 443, the certificate INIT binds; run as root).
    [Collection("HotSpotService")]
    public class PortalTests
    {
        const string Thumbprint = "CECBBDA1C6424BC502E75D59119716B5F5BD669D";
        static readonly string ListenerFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
        static readonly Lazy<bool> Init = new Lazy<bool>(() =>
        {
            File.Delete(Path.Combine(ListenerFolder, "443.cer"));
            typeof(WLANMain).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "INIT" } });
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(ListenerFolder, "443.pvk")); i++) Thread.Sleep(100);
            Thread.Sleep(500);
            return true;
        });

        static T Main<T>(string name) where T : class
        {
            return Delegate.CreateDelegate(typeof(T), typeof(WLANMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)) as T;
        }

        [Fact]
        public void InitInstallsCertificateSslBindingAndPath()
        {
            _ = Init.Value;
            Assert.Equal(Thumbprint, new X509Certificate2(Path.Combine(ListenerFolder, "443.cer")).Thumbprint);
            Assert.True(new FileInfo(Path.Combine(ListenerFolder, "443.pvk")).Length > 500);
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, Thumbprint, false));
            Assert.Equal(CLCommonFunctions.GetAppPath(), Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Northwind Vendor\GalviTro WLAN").GetValue("Path"));
        }

        [Fact]
        public void RedirectChoosesThePortalPageByHost()
        {
            Main<Action<string, CLHttpsWebServer.LanguageEnum>>("SetLanguageForIP")("127.0.0.1", CLHttpsWebServer.LanguageEnum.German);
            CLHttpWebServer web = CLHttpWebServer.Instance;
            web.ListenAddress = IPAddress.Loopback;
            web.Port = 18080;
            web.Run(Main<CLHttpWebServer.GetWebsiteName>("GetWebsiteName"), Main<CLHttpWebServer.GetLanguageIDForIP>("GetLanguageIDForIP"));
            Thread.Sleep(500);
            try
            {
                var expected = new Dictionary<string, string> { { "login.portalgate.example", "login_" }, { "GUTHABEN", "credit.html" },
                    { "status.portalgate.example.", "credit.html" }, { "logout.portalgate.example", "logout_success.html" },
                    { "changepassword.portalgate.example", "changepassword.html" }, { "www.example.org", "blocked.html" } };
                foreach (var host in expected)
                {
                    string page = Get("GET / HTTP/1.1\r\nHost: " + host.Key + "\r\n\r\n");
                    Assert.Contains("URL=https://ssl1.portalgate.example:443/DE/" + host.Value, page);
                    Assert.Contains("Sie werden umgeleitet", page);
                }
            }
            finally
            {
                web.Stop();
                web.Port = 80;
            }
        }

        static string Get(string request)
        {
            using (var client = new TcpClient("127.0.0.1", 18080))
            {
                byte[] data = Encoding.ASCII.GetBytes(request);
                client.GetStream().Write(data, 0, data.Length);
                return new StreamReader(client.GetStream()).ReadToEnd();
            }
        }

        // the portal as WLANMain joins it; login, logout, status and password change answered here instead of by the server
        class Portal
        {
            public bool LoggedIn, LoggedOut;
            public Portal()
            {
                _ = Init.Value;
                ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => new X509Certificate2(c).Thumbprint == Thumbprint;
                Main<Action<string, CLHttpsWebServer.LanguageEnum>>("SetLanguageForIP")("127.0.0.1", CLHttpsWebServer.LanguageEnum.German);
                CLHttpsWebServer.Stop();
                CLHttpsWebServer.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content"),
                    (CLHttpsWebServer.UserTextTypeEnum t, out string text) => text = t == CLHttpsWebServer.UserTextTypeEnum.WelcomeText ? "Hello guest" : "Be fair",
                    (string ip, string user, string pass, out CLHttpsWebServer.LoginResultEnum r) =>
                    {
                        r = pass == "secret" ? CLHttpsWebServer.LoginResultEnum.OK : pass == "unlicensed" ? CLHttpsWebServer.LoginResultEnum.RegOrDemoInvalid
                            : CLHttpsWebServer.LoginResultEnum.WrongPasswordOrUserNotFound;
                        LoggedIn = pass == "secret";
                    },
                    (string ip, out CLHttpsWebServer.LogoutResultEnum r, out decimal credit) => { r = CLHttpsWebServer.LogoutResultEnum.OK; credit = 1; LoggedOut = true; LoggedIn = false; },
                    (string ip, out Dictionary<string, string> status) => status = new Dictionary<string, string> { { "credit", "12.50" }, { "currency", "EUR" }, { "status", "" } },
                    ip => LoggedIn ? CLHttpsWebServer.IPLoginState.LoggedIn : CLHttpsWebServer.IPLoginState.NotLoggedIn,
                    Main<CLHttpsWebServer.GetLanguageIDForIP>("GetLanguageIDForIP"), Main<CLHttpsWebServer.GetHTMLFileName>("GetHTMLFileName"),
                    Main<CLHttpsWebServer.SetLanguageForIP>("SetLanguageForIP"), () => true, () => CLHttpsWebServer.LoginTypeEnum.UserName,
                    (ip, oldPass, newPass) => oldPass == "secret" ? CLHttpsWebServer.ChangePasswordResultEnum.OK : CLHttpsWebServer.ChangePasswordResultEnum.OldPasswordWrong,
                    ip => LoggedIn);
            }

            public string Request(string path, string post = null)
            {
                var request = (HttpWebRequest)WebRequest.Create("https://127.0.0.1:443/" + path);
                request.AllowAutoRedirect = false;
                if (post != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] data = Encoding.ASCII.GetBytes(post);
                    using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                    return (int)response.StatusCode == 302 ? "302 " + response.Headers["Location"] : new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        static void Visible(string page, string id)
        {
            Assert.Matches("id=\"" + id + "\"[^>]*style=\"[^\"]*display: block;?\"", page);
        }

        [Fact]
        public void PortalLoginLanguageStatusAndLogout()
        {
            var portal = new Portal();
            try
            {
                string page = portal.Request("DE/login_username.html");
                Assert.Contains("Hello guest", page);
                Assert.Contains("Be fair", page);
                Visible(page, "termscontainer");
                Visible(portal.Request("DE/login_username.html", "type=LOGIN&user=anna&pass=secret"), "termsnotacceptederror");
                Assert.False(portal.LoggedIn);
                page = portal.Request("DE/login_username.html", "type=LOGIN&user=anna&pass=wrong&terms=1");
                Assert.Contains("Der Benutzer konnte nicht gefunden werden", page);
                // the licence authority's refusal (REGORDEMOINVALID, as the server stand-in answers every DOLOGIN)
                Assert.Contains("Die Registrierung oder Demoversion ist abgelaufen", portal.Request("DE/login_username.html", "type=LOGIN&user=anna&pass=unlicensed&terms=1"));
                Assert.Contains("Sie sind angemeldet", portal.Request("DE/login_username.html", "type=LOGIN&user=anna&pass=secret&terms=1"));
                Assert.Contains("You are already logged in", portal.Request("login_username.html", "type=LANGUAGE_EN"));
                page = portal.Request("credit.html");
                Assert.Contains("Credit: <span id=\"credit\">12.50 EUR</span>", page);
                Visible(page, "changepasswordlinkcontainer");
                Assert.Contains("You have been logged out", portal.Request("EN/logout_success.html"));
                Assert.True(portal.LoggedOut);
                Assert.Contains("name=\"pass\"", portal.Request("EN/credit.html"));
                Assert.Equal("302 https://ssl1.portalgate.example:443/EN/login_username.html", portal.Request("nothere.html"));
            }
            finally
            {
                Main<Action<string, CLHttpsWebServer.LanguageEnum>>("SetLanguageForIP")("127.0.0.1", CLHttpsWebServer.LanguageEnum.German);
                CLHttpsWebServer.Stop();
            }
        }

        [Fact]
        public void ChangePasswordShowsTheErrorOfEachCase()
        {
            var portal = new Portal { LoggedIn = true };
            try
            {
                Visible(portal.Request("DE/changepassword.html", "type=CHANGEPASSWORD&oldpass=secret&newpass=a&newpassagain=b"), "passwordsdonotmatcherror");
                Visible(portal.Request("DE/changepassword.html", "type=CHANGEPASSWORD&oldpass=secret&newpass=&newpassagain="), "newpasswordemptyerror");
                Visible(portal.Request("DE/changepassword.html", "type=CHANGEPASSWORD&oldpass=bad&newpass=a&newpassagain=a"), "oldpasswordwrongerror");
                string page = portal.Request("DE/changepassword.html", "type=CHANGEPASSWORD&oldpass=secret&newpass=a&newpassagain=a");
                Assert.Contains("Das Passwort wurde geändert", page);
            }
            finally
            {
                CLHttpsWebServer.Stop();
            }
        }
    }
}
