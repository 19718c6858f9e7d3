/*
 * Client for a text protocol over one shared TCP connection to a filter server. CheckURL sends
 * "CHECKSITE|url|categories|1;" through SendCommand, ReadResponse reads the reply up to ';', and
 * the '|'-separated fields are mapped to WebBlockOnlineFilterResultEnum plus the server's domain,
 * path and category. m_LockWebSend serialises all sends. The connection is reopened through
 * Connect, which tries the primary endpoint and then the backup, when more than ten seconds have
 * passed since the last send or a send fails. After a failed connect, CheckURL answers
 * No_Connection for 300 seconds without contacting the server.
 */
using RaldeZa;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WebBlockDNS.Filter
{
    public class WebBlockOnlineFilter
    {
        //Singleton Object
        private static WebBlockOnlineFilter s_Instance = new WebBlockOnlineFilter();

        public static WebBlockOnlineFilter Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new WebBlockOnlineFilter();
                }

                return s_Instance;
            }
        }

        public enum WebBlockOnlineFilterResultEnum
        {
            Undefined = 0,
            OK_NoEntries = 1,
            OK_Entries = 2,
            Blocked_Domain = 3,
            Blocked_Path = 4,
            Not_Blocked = 5,
            No_Connection = 6,
        }

        private IPEndPoint m_PrimaryServerEndPoint;
        /// <summary>
        /// Tried when connecting to the primary endpoint fails, and used alone once
        /// m_UseSecondaryServer is set.
        /// </summary>
        private IPEndPoint m_BackupServerEndPoint;
        private string m_PrimaryServer;
        private int m_PrimaryServerPort;
        /// <summary>
        /// Set by a successful backup connect in the primary branch of Connect; no code in this
        /// class sets it back to false.
        /// </summary>
        private bool m_UseSecondaryServer = false;
        /// <summary>
        /// Together with m_LastConnectTry this gates CheckURL: while it is set and the last attempt
        /// is under 300 seconds old, no request is sent.
        /// </summary>
        private bool m_ConnectionError = false;

        //Windows cannot reuse dynamic allocated ports fast enough
        private object m_LockWebSend = new object();
        /// <summary>
        /// Connect replaces this client on each call, so it always holds the current connection.
        /// </summary>
        private WebBlockTCPClient m_Client = new WebBlockTCPClient();
        private DateTime m_LastConnectTry = DateTime.MinValue;
        /// <summary>
        /// Starting at MinValue makes the first SendCommand connect, because the idle span is then
        /// far above ten seconds.
        /// </summary>
        private DateTime m_LastSend = DateTime.MinValue;

        /// <summary>
        /// Exposes the wrapped socket's Connected state and a way to close that socket directly.
        /// </summary>
        public class WebBlockTCPClient : TcpClient
        {
            public bool IsConnected()
            {
                return Client.Connected;
            }

            public void CloseSocket()
            {
                this.Client.Close();
            }
        }

        private WebBlockOnlineFilter()
        {

        }

        /// <summary>
        /// Name and port are kept so Connect can retry resolution later. An IP literal is used as
        /// is; otherwise the first resolved address is used. A failed resolution keeps the previous
        /// endpoint, which is null before the first success.
        /// </summary>
        public void SetPrimaryConnection(string server, int port)
        {
            m_PrimaryServer = server;
            m_PrimaryServerPort = port;
            try
            {
                IPAddress address = null;
                if (IPAddress.TryParse(server, out address) == true)
                {
                    m_PrimaryServerEndPoint = new IPEndPoint(address, port);
                }
                else
                {
                    m_PrimaryServerEndPoint = new IPEndPoint(System.Net.Dns.GetHostEntry(server).AddressList[0], port);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Normalises the inputs again; already-normalised input from URLCheck comes out unchanged.
        /// Reply fields: [0] echoes CHECKSITE and [1] is the status. BLOCKED_DOMAIN adds domain [2]
        /// and category [3]; BLOCKED_PATH and NOT_BLOCKED add domain [2], path [3] and category
        /// [4].
        /// </summary>
        public WebBlockOnlineFilterResultEnum CheckURL(string domain, string requestPath, ICWLANSettings.WebBlockCategoriesEnum requestedCategories, out string serverDomain, out string serverPath, out ICWLANSettings.WebBlockCategoriesEnum category)
        {
            try
            {
                string checkItemDomain = FormatDomain(domain);
                string cacheDomain = FormatCacheDomain(checkItemDomain);
                string checkItemPath = FormatPath(requestPath);

                if (m_ConnectionError == true)
                {
                    TimeSpan timedif = DateTime.Now - m_LastConnectTry;
                    if (timedif.TotalSeconds < 300)
                    {
                        //not again for 5 minutes
                        serverDomain = null;
                        serverPath = null;
                        category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                        return WebBlockOnlineFilterResultEnum.No_Connection;
                    }
                }

                string checkItem = checkItemDomain + checkItemPath;
                string result = null;
                string buffer = null;

                buffer = "CHECKSITE|" + checkItem + @"|" + Convert.ToInt32(requestedCategories).ToString() + @"|1" + @";";
                if (SendCommand(buffer, out result) == true)
                {
                    try
                    {
                        string[] parts = result.Split('|');

                        // A reply that does not start with CHECKSITE leaves this block and returns
                        // No_Connection at the end of the method.
                        if (parts[0] == "CHECKSITE")
                        {
                            switch (parts[1])
                            {
                                case "OK_NOENTRIES":
                                    {
                                        serverDomain = null;
                                        serverPath = null;
                                        category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                                        return WebBlockOnlineFilterResultEnum.OK_NoEntries;
                                    }
                                case "OK_ENTRIES":
                                    {
                                        serverDomain = null;
                                        serverPath = null;
                                        category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                                        return WebBlockOnlineFilterResultEnum.OK_Entries;

                                    }
                                case "BLOCKED_DOMAIN":
                                    {
                                        serverDomain = parts[2];
                                        serverPath = null;
                                        category = (ICWLANSettings.WebBlockCategoriesEnum)Convert.ToInt32(parts[3]);
                                        return WebBlockOnlineFilterResultEnum.Blocked_Domain;
                                    }
                                case "BLOCKED_PATH":
                                    {
                                        serverDomain = parts[2];
                                        serverPath = parts[3];
                                        category = (ICWLANSettings.WebBlockCategoriesEnum)Convert.ToInt32(parts[4]);
                                        return WebBlockOnlineFilterResultEnum.Blocked_Path;
                                    }
                                case "NOT_BLOCKED":
                                    {
                                        serverDomain = parts[2];
                                        serverPath = parts[3];
                                        category = (ICWLANSettings.WebBlockCategoriesEnum)Convert.ToInt32(parts[4]);
                                        return WebBlockOnlineFilterResultEnum.Not_Blocked;
                                    }
                            }

                            // An unknown status word gives Undefined.
                            serverDomain = null;
                            serverPath = null;
                            category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                            return WebBlockOnlineFilterResultEnum.Undefined;
                        }
                    }
                    catch (Exception)
                    {
                        // Missing fields or a non-numeric category make parsing throw; that is
                        // reported as No_Connection.
                        serverDomain = null;
                        serverPath = null;
                        category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                        return WebBlockOnlineFilterResultEnum.No_Connection;
                    }

                }
                else
                {
                    serverDomain = null;
                    serverPath = null;
                    category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                    return WebBlockOnlineFilterResultEnum.No_Connection;
                }

                serverDomain = null;
                serverPath = null;
                category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                return WebBlockOnlineFilterResultEnum.No_Connection;

            }
            catch (Exception)
            {
                // Exceptions outside the reply parsing return Not_Blocked with DontBlock.
                category = ICWLANSettings.WebBlockCategoriesEnum.DontBlock;
                serverDomain = null;
                serverPath = null;
                return WebBlockOnlineFilterResultEnum.Not_Blocked;
            }
        }

        /// <summary>
        /// Same rules as URLCheck.FormatDomain, except that here the empty check sits outside the
        /// try block.
        /// </summary>
        private string FormatDomain(string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return domain;
            }

            try
            {
                domain = domain.Replace(";", "").Replace("|", "");

                if ((!domain.ToLower().StartsWith("http://")) && (!domain.ToLower().StartsWith("https://")))
                {
                    domain = "http://" + domain;
                }

                int iPos = domain.IndexOf("//");
                string[] parts = domain.Substring(iPos + 2).Split(':');

                domain = domain.Substring(0, iPos + 2) + parts[0];

                return domain;
            }
            catch (Exception)
            {
                return domain;
            }

        }

        private string FormatCacheDomain(string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return domain;
            }

            int iPos = domain.IndexOf("//");
            if (iPos != -1)
            {
                domain = domain.Substring(iPos + 2);
            }

            if (domain.StartsWith("www."))
            {
                domain = domain.Substring(4);
            }
            return domain;
        }

        private string FormatPath(string requestPath)
        {
            if (string.IsNullOrEmpty(requestPath))
            {
                return requestPath;
            }

            try
            {
                requestPath = requestPath.Replace(";", "").Replace("|", "");

                int iPos = requestPath.IndexOf("?", 0);
                if (iPos != -1)
                {
                    return requestPath.Substring(0, iPos);
                }

                return requestPath;
            }
            catch (Exception)
            {
                return requestPath;
            }
        }

        /// <summary>
        /// Closes the old client and creates a new one with 2000 ms send and receive timeouts. In
        /// primary mode it retries name resolution if needed, connects to the primary endpoint, and
        /// falls back to the backup if that throws. A successful backup connect switches to
        /// secondary mode for good. A failure records the time and sets m_ConnectionError.
        /// </summary>
        private bool Connect()
        {
            try
            {
                m_Client.CloseSocket();
                m_Client.Close();

                m_Client = new WebBlockTCPClient();
                m_Client.SendTimeout = 2000;
                m_Client.ReceiveTimeout = 2000;
                if (m_UseSecondaryServer == false)
                {
                    // the server's name could not be resolved when it was set: try again
                    if (this.m_PrimaryServerEndPoint == null && m_PrimaryServer != null)
                        SetPrimaryConnection(m_PrimaryServer, m_PrimaryServerPort);
                    try
                    {
                        if (this.m_PrimaryServerEndPoint != null)
                        {
                            m_Client.Connect(m_PrimaryServerEndPoint);
                            // A primary success clears the error flag but leaves m_LastConnectTry
                            // unchanged.
                            m_ConnectionError = false;
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (this.m_BackupServerEndPoint != null)
                    {
                        // If this connect throws, the outer catch marks the connection as failed.
                        m_Client.Connect(m_BackupServerEndPoint);
                        m_LastConnectTry = DateTime.Now;
                        m_ConnectionError = false;
                        m_UseSecondaryServer = true;
                        return true;
                    }
                    else
                    {
                        m_LastConnectTry = DateTime.Now;
                        m_ConnectionError = true;
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        if (this.m_BackupServerEndPoint != null)
                        {
                            m_Client.Connect(m_BackupServerEndPoint);
                            m_ConnectionError = false;
                            return true;
                        }
                    }
                    catch (Exception)
                    {

                    }

                    m_LastConnectTry = DateTime.Now;
                    m_ConnectionError = true;

                    return false;
                }
            }
            catch (Exception)
            {
                m_LastConnectTry = DateTime.Now;
                m_ConnectionError = true;

                return false;
            }
        }

        /// <summary>
        /// Reads one byte at a time up to ';', so the terminator is never stored. End of stream
        /// (-1) throws IOException, which SendCommand treats as a failed exchange. A read that
        /// passes ReceiveTimeout also throws. Trailing NULs are trimmed from the decoded text.
        /// </summary>
        private string ReadResponse()
        {
            System.Net.Sockets.NetworkStream stream = m_Client.GetStream();
            System.IO.MemoryStream response = new System.IO.MemoryStream();
            int value;
            while ((value = stream.ReadByte()) != ';')
            {
                if (value == -1)
                {
                    throw new System.IO.IOException();
                }
                response.WriteByte((byte)value);
            }
            return System.Text.Encoding.Default.GetString(response.ToArray()).TrimEnd('\0', ';');
        }

        /// <summary>
        /// Holds m_LockWebSend across the whole exchange so requests and replies on the shared
        /// stream stay paired. It reconnects first when more than ten seconds have passed since the
        /// last send; e.g. a send 15 s later reconnects, a send 5 s later reuses the stream. Any
        /// failure triggers one reconnect and one retry; a second failure returns false with a null
        /// result.
        /// </summary>
        private bool SendCommand(string data, out string result)
        {
            lock (m_LockWebSend)
            {
                if ((DateTime.Now - m_LastSend) > TimeSpan.FromSeconds(10))
                {
                    if (Connect() == false)
                    {
                        result = null;
                        return false;
                    }
                }

                try
                {
                    // Encoding.Default matches the decoding in ReadResponse, so both directions
                    // use the same code page.
                    byte[] buffer = System.Text.Encoding.Default.GetBytes(data);
                    m_Client.GetStream().Write(buffer, 0, buffer.Length);
                    m_LastSend = DateTime.Now;
                    //we can use this for all commands, cmd is identical in all commands
                    result = ReadResponse();
                    return true;
                }
                catch (Exception)
                {
                    try
                    {
                        if (Connect() == false)
                        {
                            result = null;
                            return false;
                        }

                        byte[] buffer = System.Text.Encoding.Default.GetBytes(data);
                        m_Client.GetStream().Write(buffer, 0, buffer.Length);
                        m_LastSend = DateTime.Now;
                        //we can use this for all commands, cmd is identical in all commands
                        result = ReadResponse();

                        return true;

                    }
                    catch (Exception)
                    {
                        result = null;
                        return false;
                    }
                }
            }
        }
    }
}
