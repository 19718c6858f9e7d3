/*
 * Runs a small HTTP server for the hotspot that answers each GET carrying a Host header with a
 * page that sends the client on to an HTTPS page chosen by the caller. Run starts a background
 * thread that binds ListenAddress:Port and starts an asynchronous accept. Each accepted socket is
 * read with asynchronous receives and parsed into header tokens. doGet maps the Host name to a
 * site type, asks the GetWebsiteName delegate for the page name and sends the response built by
 * getRedirectCode. Run stores both delegates so that RestartWebServer can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using static RaldeZa.WLANMain;

namespace RaldeZa
{
    namespace WebServer
    {

        public class CLHttpWebServer
        {
            #region WebServer extended

            /// <summary>
            /// Returns a language code for a client address; getRedirectCode recognises only "DE"
            /// and "EN".
            /// </summary>
            public delegate string GetLanguageIDForIP(string ipAddress);
            /// <summary>
            /// Fills fileName with the page for the client and site type; doGet appends it to the
            /// HTTPS redirect base.
            /// </summary>
            public delegate void GetWebsiteName(string IP, SiteTypeEnum siteType, out string fileName);
            private GetWebsiteName m_GetWebsiteName;
            private static GetLanguageIDForIP s_GetLanguageIDForIP;

            private static CLHttpWebServer s_Instance = null;

            /// <summary>
            /// Created on first access; the constructor is private, so all callers share this one
            /// server.
            /// </summary>
            public static CLHttpWebServer Instance
            {
                get
                {
                    if (s_Instance == null)
                        s_Instance = new CLHttpWebServer();
                    return s_Instance;
                }
            }

            /// <summary>
            /// Reuses the delegates stored by the last Run. The half-second pause separates closing
            /// the old listener from binding a new one to the same address and port.
            /// </summary>
            public bool RestartWebServer()
            {
                StopWebServer();
                Thread.Sleep(500);
                Run(m_GetWebsiteName, s_GetLanguageIDForIP);
                return true;
            }

            public bool StopWebServer()
            {
                Stop();
                return true;
            }

            #endregion

            private const string serverID = "WLANServer";

            protected StringDictionary parameters = new StringDictionary();



            /// <summary>
            /// Replaced on each start; both Stop and the listener thread's finally block close it.
            /// </summary>
            private Socket m_ServerSock = null;
            private AsyncCallback pfnWorkerCallBack;
            private int m_ServerPort;

            /// <summary>
            /// Address to listen on: the WLAN address of the hotspot
            /// </summary>
            public IPAddress ListenAddress { get; set; }

            public int Port
            {
                get
                {
                    return m_ServerPort;
                }
                set
                {
                    m_ServerPort = value;
                }
            }


            private object m_ListLockObj = new object();

            private CLHttpWebServer()
            {
                Initialize();
            }

            void Initialize()
            {
                Port = 80;
            }

            /// <summary>
            /// Virtual so that a subclass can add checks. It runs on the listener thread before
            /// binding, and a zero port makes it throw there.
            /// </summary>
            protected virtual void checkCanRun()
            {
                if (this.m_ServerPort == 0)
                    throw new WebServerException("Port not set");
            }

            private Thread m_RunningThread = null;
            /// <summary>
            /// Set only after bind, listen and the first BeginAccept succeed, and cleared when the
            /// listener thread ends; Running reports it.
            /// </summary>
            private bool m_Ready = false;

            public bool Running
            {
                get
                {
                    return m_Ready;
                }
            }

            /// <summary>
            /// Note that run only spawns the thread - so Ready will actually still be false.
            /// </summary>

           public void Run(GetWebsiteName getWebsiteName, GetLanguageIDForIP getLanguageForIP)
            {
                m_GetWebsiteName = getWebsiteName;
                s_GetLanguageIDForIP = getLanguageForIP;

                // Any earlier listener thread is aborted first; its finally block closes
                // m_ServerSock and clears m_Ready.
                if (m_RunningThread != null) { m_RunningThread.Abort(); }
                m_RunningThread = new Thread(new ThreadStart(runThread));
                m_RunningThread.IsBackground = true;
                m_RunningThread.Start();
            }

            /// <summary>
            /// Closing the socket first ends the pending accept, whose callback then sees
            /// ObjectDisposedException; the abort then wakes the listener thread from its infinite
            /// sleep.
            /// </summary>
            public void Stop()
            {
                if (m_RunningThread != null)
                {
                    try
                    {
                        m_ServerSock.Close();
                        m_RunningThread.Abort();
                    }
                    finally
                    {
                        m_RunningThread = null;
                    }
                }
            }

            private void runThread()
            {

                // Check all set etc.
                //
                checkCanRun();

                // All work happens in the accept and receive callbacks, so this thread only sleeps
                // to hold the server open until Stop aborts it. The abort lands in the empty
                // catch. A failed start returns early, and in both cases the finally block resets
                // the state.
                try
                {
                    if (!StartAcceptConnections())
                        return;
                    Thread.Sleep(Timeout.Infinite);
                }
                // Server stopped
                catch (Exception)
                {
                }
                finally
                {
                    m_ServerSock.Close();
                    m_Ready = false;
                }
            }


            /// <summary>
            /// Builds the reply from the Host header alone and ignores the path and query. A
            /// request without a Host header gets no reply, and any exception closes the client
            /// socket.
            /// </summary>
            protected virtual void doGet(Dictionary<string, string> data, Socket mySocket)
            {
                try
                {
                    if (data.ContainsKey("HOST"))
                    {

                        string siteName = null;
                        string ipAddress = "";

                        
                        if (mySocket.RemoteEndPoint is IPEndPoint)
                        {
                            ipAddress = (mySocket.RemoteEndPoint as IPEndPoint).Address.ToString();
                        }

                        // For example, Host "login.portalgate.example." becomes
                        // "LOGIN.PORTALGATE.EXAMPLE.", the Replace leaves "LOGIN." and TrimEnd
                        // gives "LOGIN". A port in the header, as in "login:80", stays in the
                        // value and falls to the default case.
                        string host = data["HOST"].ToUpper();

                        
                        if (host.Contains("PORTALGATE.EXAMPLE"))
                        {
                            host = host.Replace(".PORTALGATE.EXAMPLE", "");
                        }

                        host = host.TrimEnd('.');

                        // Any host name not listed gets the Blocked page; three names share the
                        // Status page.
                        switch (host)
                        {
                            case "LOGIN":
                                m_GetWebsiteName(ipAddress, SiteTypeEnum.Login, out siteName);
                                break;
                            case "GUTHABEN":
                            case "CREDIT":
                            case "STATUS":
                                m_GetWebsiteName(ipAddress, SiteTypeEnum.Status, out siteName);
                                break;
                            case "LOGOUT":
                                m_GetWebsiteName(ipAddress, SiteTypeEnum.Logout, out siteName);
                                break;
                            case "CHANGEPASSWORD":
                                m_GetWebsiteName(ipAddress, SiteTypeEnum.ChangePassword, out siteName);
                                break;
                            default:
                                m_GetWebsiteName(ipAddress, SiteTypeEnum.Blocked, out siteName);
                                break;
                        }

                        // If siteName comes back null, the target is the site root, because string
                        // concatenation treats null as empty.
                        string httpReturn = getRedirectCode("https://ssl1.portalgate.example:443/" + siteName, ipAddress);

                        SendHTML(mySocket, httpReturn);
                    }
                }

                catch (Exception )
                {
                    mySocket.Close();
                }




            }


            /// <summary>
            /// The socket is closed after one send, so each connection carries a single response.
            /// The array allocated first is replaced by the result of GetBytes, which uses the
            /// platform default encoding.
            /// </summary>
            private void SendHTML(Socket socket, string htmlData)
            {

                Byte[] sendData = new Byte[htmlData.Length];

                sendData = Encoding.Default.GetBytes(htmlData);

                socket.Send(sendData);

                socket.Close();

            }


            /// <summary>
            /// Returns false on any setup failure, such as a null ListenAddress or a port already
            /// in use, and m_Ready stays false.
            /// </summary>
            private bool StartAcceptConnections()
            {
                try
                {
                    m_ServerSock = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);
                    IPEndPoint server = new IPEndPoint(ListenAddress, m_ServerPort);


                    m_ServerSock.Bind(server);

                    // The backlog holds 16 pending connections. Later re-arms pass null as the
                    // state, because OnClientConnect reads m_ServerSock directly.
                    m_ServerSock.Listen(16);
                    m_ServerSock.BeginAccept(new AsyncCallback(OnClientConnect), m_ServerSock);
                    m_Ready = true;

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Each path re-arms BeginAccept so that the next client is accepted. After Stop closes
            /// the listener, EndAccept throws ObjectDisposedException and the re-arm on the closed
            /// socket also throws; that exception is swallowed, so the accept chain ends there.
            /// </summary>
            private void OnClientConnect(IAsyncResult asyn)
            {
                Socket clientSocket = null;
                try
                {
                    clientSocket = m_ServerSock.EndAccept(asyn);
                    WaitForData(clientSocket);
                }
                catch (ObjectDisposedException)
                {
                    try
                    {
                        if (m_ServerSock != null)
                        {
                            m_ServerSock.BeginAccept(new AsyncCallback(OnClientConnect), null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
                catch (Exception)
                {
                    try
                    {                        
                        m_ServerSock.BeginAccept(new AsyncCallback(OnClientConnect), null);
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
                try
                {
                    m_ServerSock.BeginAccept(new AsyncCallback(OnClientConnect), null);
                }
                catch (Exception)
                {
                }

            }

            /// <summary>
            /// Each receive gets a fresh 8192-byte buffer, so a request longer than that arrives in
            /// pieces that are parsed separately. Failures, such as a socket already closed by
            /// SendHTML, are swallowed, which ends the receive chain for that client.
            /// </summary>
            private void WaitForData(Socket soc)
            {
                try
                {
                    if (pfnWorkerCallBack == null)
                    {
                        pfnWorkerCallBack = new AsyncCallback(OnDataReceived);
                    }
                    SocketPacket theSocPkt = new SocketPacket();
                    theSocPkt.m_currentSocket = soc;
                    soc.BeginReceive(theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length,
                                           SocketFlags.None, pfnWorkerCallBack, theSocPkt);
                }
                catch (Exception )
                {
                }
            }

            private class SocketPacket
            {
                public Socket m_currentSocket;
                public byte[] dataBuffer = new byte[8192];
            }


            /// <summary>
            /// A zero-byte receive means the peer closed the connection. Only data starting with
            /// GET gets a reply; anything else is parsed and ignored while the socket keeps
            /// reading.
            /// </summary>
            private void OnDataReceived(IAsyncResult asyn)
            {
                Socket clientSocket = null;
                SocketPacket theSockId = (SocketPacket)asyn.AsyncState;
                try
                {
                    clientSocket = theSockId.m_currentSocket;
                    int iRx = clientSocket.EndReceive(asyn);
                    if (iRx == 0)
                    {
                        clientSocket.Close();
                        return;
                    }


                    String request = Encoding.UTF8.GetString(theSockId.dataBuffer, 0, iRx);
                    Dictionary<string, string> RequestTokens = getRequestTokens(request);

                    if (request.StartsWith("GET"))
                        doGet(RequestTokens, clientSocket);

                    //Start another async 
                    WaitForData(theSockId.m_currentSocket);
                }
                catch (ObjectDisposedException)
                {
                    // After any error another receive is still attempted; on a closed socket that
                    // attempt fails quietly inside WaitForData and the client is dropped.
                    WaitForData(theSockId.m_currentSocket);
                }

                catch (Exception)
                {
                    WaitForData(theSockId.m_currentSocket);
                }

            }


            /// <summary>
            /// Returns a complete HTTP 200 response (status line, headers and body) whose meta
            /// refresh sends the browser straight to targetWebsite. An empty target returns an
            /// empty string, which SendHTML sends as zero bytes.
            /// </summary>
            private static string getRedirectCode(string targetWebsite, string ip)
            {
                if (string.IsNullOrEmpty(targetWebsite))
                    return "";

                if (!targetWebsite.ToLower().StartsWith("http://") && !targetWebsite.ToLower().StartsWith("https://"))
                    targetWebsite = "http://" + targetWebsite;

                DateTime timeNow = DateTime.Now;
                DateTime gmtNow = timeNow.ToUniversalTime();
                var converter = new System.Globalization.CultureInfo("en-US");
                // The en-US culture keeps day and month names in English whatever the machine
                // locale; the time is UTC and is labelled GMT. The appended line ending lets the
                // Date and Last-Modified headers use webdate as a whole line.
                string webdate = gmtNow.ToString("ddd, dd MMM yyyy HH:mm:ss", converter);

                webdate += " GMT" + Environment.NewLine;

                StringBuilder builder = new StringBuilder();

                builder.Append("<html>" + Environment.NewLine);
                builder.Append("<head>" + Environment.NewLine);
                builder.Append("<title>GalviTro WLAN</title>" + Environment.NewLine);
                builder.Append("<META HTTP-EQUIV=\"cache-control\" CONTENT=\"no-cache\">" + Environment.NewLine);
                builder.Append("<META HTTP-EQUIV=\"pragma\" CONTENT=\"no-cache\">" + Environment.NewLine);
                builder.Append("<META HTTP-EQUIV=\"expires\" CONTENT=\"0\">" + Environment.NewLine);
                builder.Append("<META HTTP-EQUIV=\"Refresh\" CONTENT=\"0;URL=" + targetWebsite + "\">" + Environment.NewLine);
                builder.Append("</head>" + Environment.NewLine);
                builder.Append("<BODY>" + Environment.NewLine);

                // Only DE and EN add a heading; any other code leaves a body with just the
                // refresh. The static delegate is the one passed to the last Run.
                switch (s_GetLanguageIDForIP(ip))
                {
                    case "DE":
                        builder.Append("<H3>Sie werden umgeleitet. Bitte warten ...</H3>" + Environment.NewLine);
                        break;
                    case "EN":
                        builder.Append("<H3>Redirecting. Please wait ...</H3>" + Environment.NewLine);
                        break;
                }

                builder.Append("</BODY>" + Environment.NewLine);
                builder.Append("</html>");


                StringBuilder buf = new StringBuilder();

                buf.Append("HTTP/1.1 ");
                buf.Append(200);
                buf.Append(" ");
                buf.Append("OK");
                buf.Append(Environment.NewLine);

                // Servers are not required to return a Date header, but we do so anyway
                // because it's required by HTTP 1.1.
                buf.Append("Date: ");
                buf.Append(webdate);

                // Server is not required, but we do so anyway.
                buf.Append("Server: Apache/2.2.22 (Win32) PHP/5.4.7");
                buf.Append(Environment.NewLine);
                buf.Append("Last-Modified: ");
                buf.Append(webdate);

                buf.Append("Accept-Ranges: bytes");
                buf.Append(Environment.NewLine);


                // Always Content-Length
                buf.Append("Content-Length: ");
                buf.Append(builder.Length.ToString());
                buf.Append(Environment.NewLine);

                buf.Append("Keep-Alive: timeout=5, max=100");
                buf.Append(Environment.NewLine);

                buf.Append("Connection: Keep-Alive");
                buf.Append(Environment.NewLine);


                buf.Append("Content-Type: text/html" + Environment.NewLine);

                // The empty line ends the headers, and the HTML body follows directly.
                buf.Append(Environment.NewLine);

                return (buf.ToString()) + builder.ToString();
            }


            /// <summary>
            /// Maps each line that contains a colon to an upper-cased name and a trimmed value,
            /// splitting at the first colon only, so "Host: a:80" gives HOST = "a:80". A repeated
            /// header keeps its last value, and a request line whose URL contains a colon also
            /// becomes a token.
            /// </summary>
            private Dictionary<string, string> getRequestTokens(string request)
            {
                parameters.Clear();

                string[] strLines = System.Text.RegularExpressions.Regex.Split(request, "\r\n");

                Dictionary<string, string> list = new Dictionary<string, string>();
                try
                {
                    for (int i = 0; i < strLines.Length; i++)
                    {
                        if (strLines[i].Contains(":"))
                        {
                            string[] strParts = strLines[i].Split(new char[] { ':' }, 2);

                            list[strParts[0].Trim().ToUpper()] = strParts[1].Trim();
                        }
                    }
                }
                catch (SocketException )
                {
                }

                catch (System.IO.IOException )
                {
                }

                return list;

            }

            /// <summary>
            /// Skips leading whitespace and then the first word, and returns the rest trimmed. For
            /// "  GET /a b ", it skips to index 2, passes "GET" to index 5 and returns "/a b".
            /// Input with no second word returns an empty string.
            /// </summary>
            protected virtual string CommandArg(string command)
            {
                int p = 0;
                for (; p < command.Length && Char.IsWhiteSpace(command, p); p++) ;
                if (p == command.Length)
                    return String.Empty;
                while (p < command.Length && !Char.IsWhiteSpace(command, p))
                    p++;
                if (p == command.Length)
                    return String.Empty;
                return command.Substring(p).Trim();
            }
        }
    }
}
