/*
 * Keeps one TCP link from this gateway to the service address on port 8654, with encryption
 * switched on, and exchanges separator-delimited text messages over it. Start launches a
 * background thread that connects, retrying every 500 ms, then blocks until a disconnect, a missed
 * PONG or Stop releases it. A ping timer sends PING every 20 s, and a check timer running every 30
 * s drops the link after 30 s without a PONG. Incoming messages are dispatched by their first
 * field; unknown first fields are treated as IDs that wake a thread blocked in SendRequest.
 */
using System;
using AdvancedTCPCommunication;
using System.Net;
using System.Threading;
using System.Text.RegularExpressions;
using System.Timers;
using System.Collections.Generic;

namespace RaldeZa
{
    public class ObjMngCommunication
    {
        /// <summary>
        /// Guards lazy creation in getInstance so that concurrent callers share one instance.
        /// </summary>
        private static readonly Object padObjMngCommunication = new Object();
        private static ObjMngCommunication s_Instance = null;
        private ClientCommunication m_ClientComm;
        private Thread ConnectThread;
        private bool m_Stopped;
        private bool m_IsConnected = false;
        private System.Timers.Timer m_CheckConnectionTimer;
        private System.Timers.Timer m_PingTimer;
        /// <summary>
        /// Time of the last PONG, or of the last successful connect. The check timer compares
        /// against it.
        /// </summary>
        private static DateTime s_LastPongReceived;
        public static ObjMngCommunication getInstance()
        {
            lock (padObjMngCommunication)
            {
                if (s_Instance == null) s_Instance = new ObjMngCommunication();
                return s_Instance;
            }
        }
        private String s_ServiceAdress = "127.0.0.1";
        /// <summary>
        /// Set to release the connect thread on disconnect, on PONG timeout and on Stop.
        /// </summary>
        private AutoResetEvent m_WaitForDisconnect = new AutoResetEvent(false);
        private Object m_PendingRequestsLock = new object();
        /// <summary>
        /// Requests awaiting an answer, keyed by the GUID sent with them. Guarded by
        /// m_PendingRequestsLock because answers arrive on the receive callback while senders wait.
        /// </summary>
        private SortedList<string, PendingRequest> m_PendingRequests = new SortedList<string, PendingRequest>();

        /// <summary>
        /// Instances come only from getInstance. The timers are configured here but are enabled
        /// only by Start.
        /// </summary>
        private ObjMngCommunication()
        {
            m_ClientComm = new ClientCommunication();
            m_ClientComm.Connected += new ConnectEventHandler(ClientComm_Connected);
            m_ClientComm.DisConnect += new DisConnectEventHandler(ClientComm_DisConnect);
            m_ClientComm.DataArrival += new DataArrivalEventHandler(m_ClientComm_DataArrival);

            m_ClientComm.UseEncryption = true;
            s_ServiceAdress = ICWLAN.ICWLANLocalSettings.Instance.ServiceIP;
            this.m_PingTimer = new System.Timers.Timer();
            this.m_PingTimer.Elapsed += new ElapsedEventHandler(this.m_PingTimer_Elapsed);
            this.m_PingTimer.Interval = 20000;
            this.m_CheckConnectionTimer = new System.Timers.Timer();
            this.m_CheckConnectionTimer.Elapsed += new ElapsedEventHandler(m_CheckConnectionTimer_Elapsed);
            this.m_CheckConnectionTimer.Interval = 30000;

        }
        /// <summary>
        /// start the communication to the server
        /// </summary>
        /// <returns>
        /// true if sucessful otherwise false
        /// </returns>
        public bool Start()
        {
            // Clears the stop flag before the thread starts so its loop runs. Returns true at
            // once, before any connection exists.
            m_Stopped = false;
            m_CheckConnectionTimer.Enabled = true;
            m_PingTimer.Enabled = true;
            m_IsConnected = false;

            this.ConnectThread = new Thread(StartConnectThreaded);
            this.ConnectThread.IsBackground = true;
            this.ConnectThread.Start();
            return true;
        }

        private void m_PingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Sent regardless of connection state. The matching PONG refreshes s_LastPongReceived.
            m_ClientComm.SendData("PING");
        }

        private void m_CheckConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With pings every 20 s, if PONGs stop after one at 20 s, the check at 60 s sees 40 s
            // of silence and frees the connect thread to reconnect.
            if (m_IsConnected && DateTime.Now - s_LastPongReceived > TimeSpan.FromSeconds(30))
            {
                m_IsConnected = false;
                this.m_WaitForDisconnect.Set();
            }
        }
        
        private void StartConnectThreaded()
        {
            while (!m_Stopped)
            {
                // Reads the service address on each attempt, so a changed setting applies at the
                // next reconnect.
                if (m_ClientComm.Connect(ICWLAN.ICWLANLocalSettings.Instance.ServiceIP, 8654))
                {
                    m_IsConnected = true;
                    // Resets the PONG time so the check timer does not drop the new link at once.
                    s_LastPongReceived = DateTime.Now;
                    m_WaitForDisconnect.WaitOne();
                }
                else
                {
                    Thread.Sleep(500);
                }
            }
        }
        void m_ClientComm_DataArrival(object sender, DataArrivalEventArgs e)
        {
            try
            {
                string[] data = null;

                // data[0] is the command or a request ID, and further fields are its arguments. A
                // missing argument throws, and the catch logs it.
                data = Regex.Split(e.Data, AdvancedTCPCommunication.ClientCommunication.cTXTSep);

                string question = data[0];
                
                switch (question)
                {
                    case "PONG":

                        s_LastPongReceived = DateTime.Now;
                        break;

                    case "HELLO. PLEASURE TO MEET YOU!":

                        // Handshake reply that carries the version, the host name and the active
                        // leases.
                        m_ClientComm.SendData("HELLO. PLEASURE TO MEET YOU, TOO! I´M WINNIE THE WLAN GATEWAY." + ClientCommunication.cTXTSep +
                            "V1.0" + ClientCommunication.cTXTSep + Dns.GetHostName() + ClientCommunication.cTXTSep + WLANMain.Instance.GetActiveLeasesStringForGalviTro());
                        break;

                    // Die Einstellungen wurden im Interface geändert
                    case "SETOPTIONS":

                        // Applied first so that the gateway and firewall calls below read the new
                        // values.
                        ICWLANSettings.Instance.SetData(data[1]);

                        RaldeZa.Gateway.CLGateway.AutoLogoutActivated = ICWLANSettings.Instance.AutoLogout;
                        RaldeZa.Gateway.CLGateway.SetFreeMacs(ICWLANSettings.Instance.FreeMACs);
                        Firewall.ObjMngFirewall.SetFreewebsites(WLANMain.GetFreeWebsites());
                        Firewall.ObjMngFirewall.SetFirewallRules(ICWLANSettings.Instance.FirewallSetting, ICWLANSettings.Instance.FirewallRules, ICWLANSettings.Instance.FirewallAllowedApps, ICWLANSettings.Instance.AllowLAN);
                        break;

                    case "SETREGISTATION":
                        // Only an explicit False changes anything; other values leave the web
                        // block setting as it is.
                        if (data.Length > 1 && data[1] == "False")
                        {
                            ICWLANSettings.Instance.EnableWebBlock = false;
                        }
                        break;


                    case "LOGGEDINCLIENTS":

                        // Entries are separated by <>, and each entry has the form ip|mac|type.
                        this.HandleLoggedInClientsReceived(Regex.Split(data[1], "<>"));
                        break;

                    case "CUSTOMERMOVED":

                        HandleCustomerMoved(data[1]);
                        break;

                    case "LOGIN":

                        // Argument order is IP, MAC, then customer type.
                        this.HandleLoginFromICServer(data[1], data[2], data[3]);
                        break;

                    case "LOGOUT":

                        this.HandleCustomerLogout(data[1]);
                        break;

                    default:
                        HandleAwaitedAnswer(data);
                        break;
                }
            }
            catch(Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "WLANDataArrival", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }
        }

        private void HandleLoginFromICServer(string ip, string macAddress, string strCustomerType)
        {
            WLANMain.CustomerTypeEnum customerType = WLANMain.GetCustomerTypeFromString(strCustomerType);

            WLANMain.AddLoggedInIP(ip, macAddress, customerType);
        }

        private void HandleCustomerLogout(string ip)
        {
            WLANMain.Instance.LogoutIP(ip);
        }

        /// <summary>
        /// Only the old IP is logged out; no login for a new address happens here.
        /// </summary>
        private void HandleCustomerMoved(string oldIP)
        {
            WLANMain.Instance.LogoutIP(oldIP);
        }

        private void HandleLoggedInClientsReceived(string[] ips)
        {
            if (ips == null) return;

            foreach (string ipStr in ips)
            {
                string[] sect = Regex.Split(ipStr, @"\|");

                string ip = sect[0];
                string mac = null;
                WLANMain.CustomerTypeEnum customerType = WLANMain.CustomerTypeEnum.Undefined;

                // For an entry holding only an IP, mac stays null and the type stays Undefined.
                if (sect.Length > 1) mac = sect[1];
                if (sect.Length > 2) customerType = WLANMain.GetCustomerTypeFromString(sect[2]);

                WLANMain.AddLoggedInIP(ip, mac, customerType);
            }
        }

        /// <summary>
        /// Removes the ID and hands the remaining fields to the waiting request, so [id, OK, x]
        /// becomes [OK, x]. IDs without a pending entry, including ones already removed after a
        /// timeout, are dropped.
        /// </summary>
        private void HandleAwaitedAnswer(string[] dataArr)
        {
            string id = dataArr[0];

            lock (this.m_PendingRequestsLock)
            {
                if (m_PendingRequests.ContainsKey(id) && m_PendingRequests[id] != null)
                {
                    string[] answer = new string[dataArr.Length - 1];
                    //Für den ID-Eintrag wird 1 abgezogen

                    Array.Copy(dataArr, 1, answer, 0, dataArr.Length - 1);
                    m_PendingRequests[id].AnswerReceived(answer);
                }
            }            
        }

        /// <summary>
        /// Follows the same path as a PONG timeout, so the connect thread tries again.
        /// </summary>
        void ClientComm_DisConnect(object sender, DisConnectEventArgs e)
        {
            m_IsConnected = false;
            this.m_WaitForDisconnect.Set();
        }


        void ClientComm_Connected(object sender, ConnectEventArgs e)
        {
        }

        /// <summary>
        /// Sends AWAIT, a fresh GUID and the request, then blocks the caller until the answer or
        /// the 5-second timer sets the event. Returns the answer fields, or null on timeout because
        /// Answer is never set. Also returns null for an empty request or a duplicate ID. The entry
        /// is removed after waking in either case.
        /// </summary>
        private string[] SendRequest(string requestString)
        {
            if (string.IsNullOrEmpty(requestString)) return null;
            
                string id = Guid.NewGuid().ToString();

                requestString = "AWAIT" + ServerCommunication.cTXTSep + id + ServerCommunication.cTXTSep + requestString;
                
                AutoResetEvent waitForAnswerEvent = new AutoResetEvent(false);

                // The 5-second countdown starts here, before the data is sent.
                PendingRequest pReq = new PendingRequest(id, waitForAnswerEvent);

                lock (this.m_PendingRequestsLock)
                {
                    if (!m_PendingRequests.ContainsKey(id))
                    {
                        m_PendingRequests.Add(id, pReq);
                    }
                    else
                    {
                        return null;
                    }
                }

                m_ClientComm.SendData(requestString);
                //Wir müssen auf die Antwort warten

                waitForAnswerEvent.WaitOne();

                lock (this.m_PendingRequestsLock)
                {                    
                    if (m_PendingRequests.ContainsKey(id))
                    {
                        string[] tmpResult = null;

                        if (m_PendingRequests[id] != null)
                        {
                            tmpResult = m_PendingRequests[id].Answer;
                        }

                        m_PendingRequests.Remove(id);

                        return tmpResult;
                    }
                    else
                    {
                        return null;
                    }
                }
        }

        public string[] RequestLogin(string ipAdress, string userName, string password, string mac)
        {
            // User name and password are Base64-encoded; the IP and MAC are sent as plain text.
            return SendRequest("DOLOGIN" + ServerCommunication.cTXTSep + WebServer.ICWLANHelper.ConvertStringToBase64String(userName) + ServerCommunication.cTXTSep +
                WebServer.ICWLANHelper.ConvertStringToBase64String(password) + ServerCommunication.cTXTSep + ipAdress + ServerCommunication.cTXTSep + mac);
        }

        public string[] RequestLogout(string ipAdress)
        {
            return SendRequest("DOLOGOUT" + ServerCommunication.cTXTSep + ipAdress);
        }

        public string[] RequestStatus(string ipAdress)
        {
            return SendRequest("STATUS" + ServerCommunication.cTXTSep + ipAdress);
        }

        public string[] RequestChangePassword(string ip, string oldPassword, string newPassword)
        {
            return SendRequest("CHANGEPASSWORD" + ServerCommunication.cTXTSep + ip + ServerCommunication.cTXTSep +
                WebServer.ICWLANHelper.ConvertStringToBase64String(oldPassword) + ServerCommunication.cTXTSep + WebServer.ICWLANHelper.ConvertStringToBase64String(newPassword));
        }

        public void SendNewDHCPClients(System.Collections.Generic.List<CodePlex.JPMikkers.DHCP.DHCPClient> list)
        {
            if (m_ClientComm == null || list == null) return;

            foreach (CodePlex.JPMikkers.DHCP.DHCPClient client in list)
            {
                // One message per client: the IP as plain text, and the MAC formatted and then
                // Base64-encoded.
                m_ClientComm.SendData("NEWDHCPCLIENT" + ServerCommunication.cTXTSep + client.IPAddressAsString +
                    ServerCommunication.cTXTSep + WebServer.ICWLANHelper.ConvertStringToBase64String(Gateway.CLGateway.EtherAddrToString(client.HardwareAddress)));
            }
        }

        public void SendRemovedDHCPClients(System.Collections.Generic.List<CodePlex.JPMikkers.DHCP.DHCPClient> list)
        {
            if (m_ClientComm == null) return;

            foreach (CodePlex.JPMikkers.DHCP.DHCPClient client in list)
            {
                m_ClientComm.SendData("REMOVEDDHCPCLIENT" + ServerCommunication.cTXTSep + client.IPAddressAsString +
                    ServerCommunication.cTXTSep + WebServer.ICWLANHelper.ConvertStringToBase64String(Gateway.CLGateway.EtherAddrToString(client.HardwareAddress)));
            }
        }

        public void Stop()
        {
            // Setting the event wakes the connect thread, which then sees m_Stopped and leaves its
            // loop.
            m_Stopped = true;
            m_CheckConnectionTimer.Enabled = false;
            m_PingTimer.Enabled = false;
            m_WaitForDisconnect.Set();
        }

        /// <summary>
        /// Tracks one outstanding request. Whichever comes first, the answer or the one-shot
        /// 5-second timer, sets WaitEvent.
        /// </summary>
        private class PendingRequest
        {
            public string ID { get; set; }
            public AutoResetEvent WaitEvent { get; set; }
            private System.Timers.Timer AwaitAnswerTimer { get; set; }
            public string[] Answer { get; set; }
            public bool TimedOut { get; set; }

            public PendingRequest(string id, AutoResetEvent waitEvent)
            {
                this.ID = id;
                this.WaitEvent = waitEvent;
                this.AwaitAnswerTimer = new System.Timers.Timer();
                this.AwaitAnswerTimer.Interval = 1000 * 5;
                this.AwaitAnswerTimer.AutoReset = false;
                AwaitAnswerTimer.Elapsed += new ElapsedEventHandler(AwaitAnswerTimer_Elapsed);
                this.AwaitAnswerTimer.Start();
            }

            /// <summary>
            /// Sets TimedOut and wakes the sender while Answer is still null.
            /// </summary>
            void AwaitAnswerTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                TimedOut = true;
                try
                {
                    if (WaitEvent != null) WaitEvent.Set();
                }
                catch
                { 
                }
            }

            /// <summary>
            /// Answer is stored before the event is set so the woken sender sees it. The timer is
            /// then stopped and disposed so it cannot fire later.
            /// </summary>
            public void AnswerReceived(string[] answer)
            {
                Answer = answer;

                try
                {
                    if (WaitEvent != null) WaitEvent.Set();
                }
                catch
                { 
                }

                try
                {
                    if (this.AwaitAnswerTimer != null)
                    {
                        AwaitAnswerTimer.Stop();
                        AwaitAnswerTimer.Dispose();
                        AwaitAnswerTimer = null;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
