/*
 * Runs a hotspot that keeps clients on the customer network card behind a login portal, while a
 * second card connects to the LAN. A single lazily created WLANMain reads the configured cards and
 * derives the customer subnet's DHCP pool and the LAN range. Start then brings up, in this order,
 * the DHCP server, the HTTP and HTTPS portal servers, the firewall, the DNS server and, on a
 * background thread, the gateway. The portal servers call back into the static methods here to log
 * in, log out, query status and choose page files. Those methods forward requests through
 * ObjMngCommunication and record each client IP's state in the shared s_WLANIPs table, which is
 * locked on itself. A 15-second timer prunes stale entries and logs out idle clients, and Stop
 * tears the services down, ending the whole service only when asked to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using CodePlex.JPMikkers.DHCP;
using HotSpotService;
using HotSpotService.Log;
using HotSpotService.Misc;
using ICWLAN;
using RaldeZa.Firewall;
using RaldeZa.Gateway;
using WebBlockDNS.Filter;
using RaldeZa.WebServer;
using Logwriter;
using PhysicalAddress = DHCP.Library.PhysicalAddress;

namespace RaldeZa
{
    /// <summary>
    /// Singleton coordinator: the private constructor wires events, Start configures and launches
    /// the services, and Stop shuts them down, so Start and Stop may run repeatedly on the same
    /// instance.
    /// </summary>
    public class WLANMain
    {
        /// <summary>
        /// Created on first access to Instance, under s_lockInstance.
        /// </summary>
        private static WLANMain s_Instance;
        /// <summary>
        /// Service host that Stop(true) stops after the components are down; it stays null unless
        /// assigned from outside.
        /// </summary>
        public static WLANService MainService = null;
        private static string s_DHCPSavePath = ICWLANLocalSettings.GetSavePath() + @"\dhcpsave.dat";
        private static object s_DHCPSaveLock = new object();
        private static object s_lockInstance = new object();
        /// <summary>
        /// Client state keyed by the IP address string. It is shared by the portal callbacks, which
        /// may run on server threads, and by the timer thread, so every access locks the list
        /// itself.
        /// </summary>
        private static SortedList<string, WLANIPState> s_WLANIPs = new SortedList<string, WLANIPState>();
        /// <summary>
        /// Fires every 15 seconds once Start has run; Stop halts it and a later Start restarts it.
        /// </summary>
        private static System.Timers.Timer s_AutoLogoutTimer = new System.Timers.Timer();
        /// <summary>
        /// Total traffic an IP must reach within the auto-logout window to avoid being logged out;
        /// compared against the sums that the timer builds from CLGateway.TrafficCountList.
        /// </summary>
        private static ulong s_LogoutMinimumTraffic = 20000;

        /// <summary>
        /// Kind of account behind a login. GetCustomerTypeFromString produces only Undefined,
        /// Member, LoginCode and Guest from the login reply.
        /// </summary>
        public enum CustomerTypeEnum
        {
            Undefined = 0,
            Member = 1,
            LoginCode = 2,
            Guest = 3,
            FreeMac = 4
        }

        /// <summary>
        /// Page kinds that GetWebsiteName turns into HTML file names for the HTTP server and the
        /// gateway.
        /// </summary>
        public enum SiteTypeEnum
        {
            Login = 1,
            Logout = 2,
            Status = 3,
            ChangePassword = 4,
            Blocked = 5,
            Error = 99
        }

        /// <summary>
        /// Per-IP record in s_WLANIPs. An IP is logged in exactly when State is AllowAccess;
        /// DateTime.MinValue in a timestamp means "not set".
        /// </summary>
        private class WLANIPState
        {
            public ICWLANHelper.IPStateEnum State { get; set; }
            /// <summary>
            /// Set on login and reset to MinValue on logout; the timer only logs out idle IPs whose
            /// value is not MinValue.
            /// </summary>
            public DateTime LoginTimeStamp { get; set; }
            /// <summary>
            /// Refreshed on logout and on language changes. Denied entries older than ten minutes
            /// by this value are removed by the timer.
            /// </summary>
            public DateTime LogoutTimeStamp { get; set; }
            public CLHttpsWebServer.LanguageEnum Language { get; set; }
            public CustomerTypeEnum CustomerType { get; set; }
            /// <summary>
            /// Six bytes from the login reply, or all zeros if that MAC could not be parsed;
            /// isMACinWLANIPs compares against it.
            /// </summary>
            public byte[] MAC { get; set; }
        }

        /// <summary>
        /// Windows socket call that converts a 32-bit value from host to network byte order;
        /// GetFreeWebsites uses it to reorder IPv4 addresses.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wsock32.dll")]
        static extern uint htonl(uint value);

        /// <summary>
        /// Serves leases on the customer card; its lease file sits in the local settings folder,
        /// and its clients feed GetMACForIP and the lease export.
        /// </summary>
        private DHCPServer m_DHCP;
        private System.Net.NetworkInformation.PhysicalAddress m_hwLAN;
        private System.Net.NetworkInformation.PhysicalAddress m_hwWLAN;
        private string m_idLAN;
        private string m_idWLAN;
        private NetworkInterface m_DeviceLAN;
        private NetworkInterface m_DeviceWLAN;
        /// <summary>
        /// Upstream DNS used by the local DNS server: taken from the LAN card unless Start receives
        /// an explicit address.
        /// </summary>
        private IPAddress m_lanDNSServer;
        /// <summary>
        /// Subnet mask of the customer card, used to work out the end of the DHCP pool.
        /// </summary>
        private IPAddress m_wlanNetMask;
        private IPAddress m_lanIPAddress;
        private IPAddress m_wlanIPAddress;
        /// <summary>
        /// LAN /24 block (x.y.z.0 to x.y.z.255) around the LAN card's address, handed to the
        /// gateway.
        /// </summary>
        private IPAddress m_lanIPRangeStart;
        private IPAddress m_lanIPRangeEnd;
        /// <summary>
        /// Customer range, from the configured DHCP start octet to the top of the customer subnet;
        /// it also becomes the DHCP pool.
        /// </summary>
        private IPAddress m_wlanIPRangeStart;
        private IPAddress m_wlanIPRangeEnd;
        /// <summary>
        /// When set by another component, Stop(true) signals it so that whatever waits for shutdown
        /// can continue.
        /// </summary>
        public ManualResetEvent m_WaitForEnd;
        /// <summary>
        /// Each of the four Running setters logs the new value and then pushes all four flags to
        /// the service controller, even if the value has not changed.
        /// </summary>
        public bool DNSRunning
        {
            get { return m_DNSRunning; }
            set
            {
                m_DNSRunning = value;
                CLLogwriter.getInstance().WriteLog("DNSRunning set to " + value, "WLANMain", CLLogwriter.LogFileType.DebugLog);
                Syslog.Instance.AddEntry("DNSRunning set to " + value);
                CLServiceControllerCommunication.SendRunningStates(DNSRunning, DHCPRunning, FirewallRunning, GatewayRunning);
            }
        }

        public bool DHCPRunning
        {
            get { return m_DHCPRunning; }
            set
            {
                m_DHCPRunning = value;
                CLLogwriter.getInstance().WriteLog("DHCPRunning set to " + value, "WLANMain", CLLogwriter.LogFileType.DebugLog);
                Syslog.Instance.AddEntry("DHCPRunning set to " + value);
                CLServiceControllerCommunication.SendRunningStates(DNSRunning, DHCPRunning, FirewallRunning, GatewayRunning);
            }
        }

        public bool FirewallRunning
        {
            get { return m_FirewallRunning; }
            set
            {
                m_FirewallRunning = value;
                CLLogwriter.getInstance().WriteLog("FirewallRunning set to " + value, "WLANMain", CLLogwriter.LogFileType.DebugLog);
                Syslog.Instance.AddEntry("FirewallRunning set to " + value);
                CLServiceControllerCommunication.SendRunningStates(DNSRunning, DHCPRunning, FirewallRunning, GatewayRunning);
            }
        }

        public bool GatewayRunning
        {
            get { return m_GatewayRunning; }
            set
            {
                m_GatewayRunning = value;
                CLLogwriter.getInstance().WriteLog("GatewayRunning set to " + value, "WLANMain", CLLogwriter.LogFileType.DebugLog);
                Syslog.Instance.AddEntry("GatewayRunning set to " + value);
                CLServiceControllerCommunication.SendRunningStates(DNSRunning, DHCPRunning, FirewallRunning, GatewayRunning);
            }
        }

        /// <summary>
        /// Persists across Stop(false)/Start cycles: only Stop(true) stops it, while every Start
        /// re-initializes it with the current addresses.
        /// </summary>
        private CLDNSServer m_DNSServer = new CLDNSServer();

        private bool m_DNSRunning;
        private bool m_DHCPRunning;
        private bool m_FirewallRunning;
        private bool m_GatewayRunning;

        /// <summary>
        /// Thread-safe lazy creation: the lock keeps two first callers from building two instances.
        /// </summary>
        public static WLANMain Instance
        {
            get
            {
                lock (s_lockInstance)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new WLANMain();
                    }
                    return s_Instance;
                }
            }
        }

        /// <summary>
        /// Subscribes once to the DHCP and DNS events, so that their status keeps the Running flags
        /// and the object manager in sync for the life of the process.
        /// </summary>
        private WLANMain()
        {
            m_DHCP = new DHCPServer(ICWLANLocalSettings.GetSavePath() + @"\dhcpleases.dat");
            m_DHCP.OnStatusChange += M_DHCP_OnStatusChange;
            m_DHCP.OnTrace += M_DHCP_OnTrace;
            m_DHCP.OnDebugTrace += M_DHCP_OnDebugTrace;
            m_DNSServer.Started += DNSServer_Started;
            m_DNSServer.Stopped += DNSServer_Stopped;
        }

        /// <summary>
        /// Debug-level DHCP traces are dropped; only normal traces are logged.
        /// </summary>
        private void M_DHCP_OnDebugTrace(object sender, DHCPTraceEventArgs e)
        {
        }

        /// <summary>
        /// Normal DHCP traces go both to the DHCP log file and to syslog.
        /// </summary>
        private void M_DHCP_OnTrace(object sender, DHCPTraceEventArgs e)
        {
            CLLogwriter.getInstance().WriteLog("DHCP Trace: " + e.Message, "DHCPTrace", CLLogwriter.LogFileType.DHCPLog);
            Syslog.Instance.AddEntry("DHCP: " + e.Message);
        }

        /// <summary>
        /// Called when the DHCP server starts or stops, or when its client list changes.
        /// </summary>
        private void M_DHCP_OnStatusChange(object sender, DHCPStopEventArgs e)
        {
            // Assigns only on a real change, so the setter does not resend the running states on
            // every lease change.
            if (m_DHCP.Active != DHCPRunning)
            {
                DHCPRunning = m_DHCP.Active;
            }

            // Added and removed leases are forwarded to the object manager separately; either list
            // may be null.
            if (e != null)
            {
                if (e.AddedClients != null)
                {
                    ObjMngCommunication.getInstance().SendNewDHCPClients(e.AddedClients);
                }
                if (e.RemovedClients != null)
                {
                    ObjMngCommunication.getInstance().SendRemovedDHCPClients(e.RemovedClients);
                }
            }

        }

        /// <summary>
        /// DNS start and stop events drive DNSRunning, which in turn reports all states to the
        /// service controller.
        /// </summary>
        private void DNSServer_Stopped(object sender, EventArgs e)
        {
            DNSRunning = false;
        }

        private void DNSServer_Started(object sender, EventArgs e)
        {
            DNSRunning = true;
        }

        /// <summary>
        /// Resolves every configured free domain to IPv4 addresses for the firewall's pass list. It
        /// returns an empty list when no domains are configured.
        /// </summary>
        public static List<uint> GetFreeWebsites()
        {
             List<string> lstFreeDomains = ICWLANSettings.Instance.FreeDomains;
            if (lstFreeDomains == null || lstFreeDomains.Count == 0)
            {
                return new List<uint>();
            }
            List<uint> lstAddresses = new List<uint>();
            for (int i = 0; i < lstFreeDomains.Count; i++)
            {
                // A domain that fails to resolve is skipped silently, so a single bad entry does
                // not stop the rest from being collected.
                try
                {
                  IPHostEntry host = Dns.GetHostEntry(lstFreeDomains[i]);
                    if (host != null && host.AddressList.Length > 0) 
                    {
                        for (int j = 0; j < host.AddressList.Length; j++) 
                        {
                            // Only IPv4 addresses pass: any InterNetworkV6 address is excluded.
                            if (host.AddressList[j].AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6
                                && (!host.AddressList[j].IsIPv6LinkLocal) && (!host.AddressList[j].IsIPv6Multicast)
                                && (!host.AddressList[j].IsIPv6SiteLocal) && (!host.AddressList[j].IsIPv6Teredo))
                            {
                                lstAddresses.Add(htonl((uint)host.AddressList[j].Address));
                            }
                        }
                    }    
                }
                catch
                {
                }
            }
            return lstAddresses;
        }

        /// <summary>
        /// Restarts everything except DNS with the reloaded local settings. Stop(false) leaves the
        /// DNS server running and Start(null, false) re-initializes it without starting it again.
        /// </summary>
        public void HandleLocalSettingsChanged()
        {
            Stop(false);
            ICWLANLocalSettings.Instance.Load();
            // Short pause between teardown and restart before the services bind again.
            Thread.Sleep(500);
            Start(null, false);
        }

        /// <summary>
        /// Encodes the DHCP leases as one string. Each lease becomes Base64(ip);Base64(mac), the
        /// leases are joined with "&lt;&gt;", and the whole result is Base64-encoded again. Two
        /// leases give Base64("A;B&lt;&gt;C;D"), where A through D are the encoded parts.
        /// </summary>
        public string GetActiveLeasesStringForGalviTro()
        {
            List<string> lstLeases = new List<string>();
            foreach (DHCPClient lease in m_DHCP.Clients)
            {
                lstLeases.Add(ICWLANHelper.ConvertStringToBase64String(lease.IPAddressAsString) + ";" + ICWLANHelper.ConvertStringToBase64String(Gateway.CLGateway.EtherAddrToString(lease.HardwareAddress)));
            }
            return ICWLANHelper.ConvertStringToBase64String(string.Join("<>", lstLeases));
        }

        /// <summary>
        /// Stops the services in roughly the reverse order of Start. With endProgram false, the DNS
        /// server, the service host and m_WaitForEnd are left untouched so that a restart can
        /// follow.
        /// </summary>
        public void Stop(bool endProgram)
        {
            try
            {
                s_AutoLogoutTimer.Stop();

                // Gateway first, so that no client traffic is routed while the servers behind it
                // go away.
                CLGateway.Stop();

                if(endProgram)
                {
                    m_DNSServer.Stop();
                }

                m_DHCP.Stop();

                CLHttpWebServer.Instance.Stop();
                CLHttpsWebServer.Stop();

                ObjMngCommunication.getInstance().Stop();

                // Brief delay before releasing the waiter, giving the stopped components time to
                // finish.
                if (endProgram && m_WaitForEnd != null)
                {
                    Thread.Sleep(500);
                    m_WaitForEnd.Set();
                }
            }
            catch (Exception ex)
            {
                CLLogwriter.getInstance().WriteLog(ex.Message, "WLANMain.Stop", CLLogwriter.LogFileType.ErrorLog);
                // Even after a failure the waiter is released, so that shutdown cannot hang.
                if (endProgram && m_WaitForEnd != null)
                {
                    m_WaitForEnd.Set();
                }
            }
            // Both operands are evaluated, so the service host is stopped only when it exists and
            // endProgram is true.
            if (MainService != null & endProgram)
            {
                try
                {
                    MainService.Stop();
                }
                catch (Exception ex)
                {
                    CLLogwriter.getInstance().WriteLog(ex.Message, "WLANMain.Stop - Stop service", CLLogwriter.LogFileType.ErrorLog);
                }
            }
        }

        /// <summary>
        /// Returns false, after logging the reason, on any configuration or address problem or on
        /// an exception. The steps after the address checks launch the services in order; DNS is
        /// initialized every time but started only when startDNS is true.
        /// </summary>
        public bool Start(IPAddress dnsServer, bool startDNS)
        {
            try
            {
                CLLogwriter.getInstance().WriteLog("Starting ServiceControllerCommunication", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);
                // The service controller link and the object manager come first, so that later
                // state changes and login requests have somewhere to go.
                CLServiceControllerCommunication.Init();

                CLLogwriter.getInstance().WriteLog("Starting ICServiceCommunication", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                ObjMngCommunication.getInstance().Start();

                CLLogwriter.getInstance().WriteLog("ICServiceCommunication started", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                // A MAC string that cannot be parsed aborts the start here.
                try
                {
                    m_hwLAN = System.Net.NetworkInformation.PhysicalAddress.Parse(ICWLANLocalSettings.Instance.LANNetworkCardMAC);
                    m_hwWLAN = System.Net.NetworkInformation.PhysicalAddress.Parse(ICWLANLocalSettings.Instance.CustomerNetworkCardMAC);
                    m_idLAN = ICWLANLocalSettings.Instance.LANNetworkCardID;
                    m_idWLAN = ICWLANLocalSettings.Instance.CustomerNetworkCardID;
                }
                catch (Exception ex)
                {
                    CLLogwriter.getInstance().WriteLog(ex.Message, "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                    return false;
                }

                CLLogwriter.getInstance().WriteLog("Start Log 1", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);


                // The two cards must differ. Without a customer card ID the MACs are compared;
                // otherwise the IDs are compared.
                if (string.IsNullOrEmpty(ICWLANLocalSettings.Instance.CustomerNetworkCardID))
                {
                    if (ICWLANLocalSettings.Instance.LANNetworkCardMAC == ICWLANLocalSettings.Instance.CustomerNetworkCardMAC)
                    {
                        CLLogwriter.getInstance().WriteLog("LANNetworkCardMAC == CustomerNetworkCardMAC", "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                        return false;
                    }
                }
                else
                {
                    if (ICWLANLocalSettings.Instance.LANNetworkCardID == ICWLANLocalSettings.Instance.CustomerNetworkCardID)
                    {
                        CLLogwriter.getInstance().WriteLog("LANNetworkCardID == CustomerNetworkCardID", "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                        return false;
                    }
                }

                CLLogwriter.getInstance().WriteLog("Start Log 2", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                // When the LAN ID is empty, both cards are matched by MAC; otherwise both are
                // matched by ID. If several interfaces match, the last one wins.
                NetworkInterface[] theNetInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface theNetInterface in theNetInterfaces)
                {
                    if (theNetInterface != null)
                    {
                        if (string.IsNullOrEmpty(m_idLAN))
                        {
                            if (theNetInterface.GetPhysicalAddress().Equals(m_hwLAN))
                            {
                                m_DeviceLAN = theNetInterface;
                            }
                            if (theNetInterface.GetPhysicalAddress().Equals(m_hwWLAN))
                            {
                                m_DeviceWLAN = theNetInterface;
                            }
                        }
                        else
                        {
                            if (theNetInterface.Id == m_idLAN)
                            {
                                m_DeviceLAN = theNetInterface;
                            }
                            if (theNetInterface.Id == m_idWLAN)
                            {
                                m_DeviceWLAN = theNetInterface;
                            }
                        }
                    }
                }
                // Both cards must be present on this machine.
                if ((m_DeviceLAN == null) || (m_DeviceWLAN == null))
                {
                    CLLogwriter.getInstance().WriteLog("Devices not set", "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                    return false;
                }

                CLLogwriter.getInstance().WriteLog("Start Log 3", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                // Reads the first IPv4 address of each card, together with the LAN DNS server and
                // the customer-side subnet mask.
                m_lanIPAddress = GetLANIPAddress(m_DeviceLAN, out m_lanDNSServer);
                m_wlanIPAddress = GetWLANIPAdress(m_DeviceWLAN, out m_wlanNetMask);

                CLLogwriter.getInstance().WriteLog("Lan Info:" + m_DeviceLAN.GetPhysicalAddress().ToString() + "  WLANIP: " + m_wlanIPAddress.ToString() + " DNS:" + m_lanDNSServer, "StatDNS", CLLogwriter.LogFileType.DebugLog);

                if ((m_wlanIPAddress == IPAddress.None) || (m_lanIPAddress == IPAddress.None))
                {
                    CLLogwriter.getInstance().WriteLog("Cannot read ips", "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                    return false;
                }

                // The customer card's own address must end in .1, so that the DHCP pool above it
                // can be built from the same prefix.
                if (m_wlanIPAddress.GetAddressBytes()[3] != 1)
                {
                    CLLogwriter.getInstance().WriteLog("Invalid wan ip", "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                    return false;
                }

                // Rejects a LAN address in 0.x.x.x or in the 169.254.x.x self-assigned range,
                // meaning the LAN card has no usable configuration.
                if (m_lanIPAddress.GetAddressBytes()[0] == 0 || (m_lanIPAddress.GetAddressBytes()[0] == 169 && m_lanIPAddress.GetAddressBytes()[1] == 254))
                {
                    CLLogwriter.getInstance().WriteLog("Invalid wan ip 2", "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                    return false;
                }

                // An explicit DNS server passed by the caller replaces the one read from the LAN
                // card.
                if (dnsServer != null && dnsServer != IPAddress.None)
                {
                    m_lanDNSServer = dnsServer;
                }

                // 60000 ms × 0.25 = 15000 ms, so the auto-logout check runs every 15 seconds.
                s_AutoLogoutTimer.Interval = 60000 * 0.25;
                // Removing before adding keeps repeated Start calls from attaching the handler
                // more than once.
                s_AutoLogoutTimer.Elapsed -= s_AutoLogoutTimer_Elapsed;
                s_AutoLogoutTimer.Elapsed += s_AutoLogoutTimer_Elapsed;
                s_AutoLogoutTimer.Start();

                byte[] ip;
                byte[] lanip;
                byte[] startip;
                byte[] endip;
                byte[] mask;
                byte[] bipstart;
                byte[] bipend;

                ip = m_wlanIPAddress.GetAddressBytes();

                lanip = m_lanIPAddress.GetAddressBytes();

                startip = new byte[4];
                ip.CopyTo(startip, 0);

                if (ICWLANLocalSettings.Instance.DHCPStartIP < 20 || ICWLANLocalSettings.Instance.DHCPStartIP > 200)
                {
                    ICWLANLocalSettings.Instance.DHCPStartIP = 20;
                }
                startip[3] = (byte)ICWLANLocalSettings.Instance.DHCPStartIP;

                endip = new byte[4];
                ip.CopyTo(endip, 0);

                mask = m_wlanNetMask.GetAddressBytes();

                byte[] convertedMask = new byte[4];

                convertedMask[0] = (byte)~mask[0];
                convertedMask[1] = (byte)~mask[1];
                convertedMask[2] = (byte)~mask[2];
                convertedMask[3] = (byte)~mask[3];

                endip[0] = (byte)(endip[0] ^ convertedMask[0]);
                endip[1] = (byte)(endip[1] ^ convertedMask[1]);
                endip[2] = (byte)(endip[2] ^ convertedMask[2]);
                endip[3] = (byte)(endip[3] ^ convertedMask[3]);

                bipstart = new byte[4];
                lanip.CopyTo(bipstart, 0);
                bipstart[3] = 0;

                bipend = new byte[4];
                lanip.CopyTo(bipend, 0);
                bipend[3] = 255;

                m_lanIPRangeStart = new IPAddress(bipstart);
                m_lanIPRangeEnd = new IPAddress(bipend);

                m_wlanIPRangeStart = new IPAddress(startip);
                m_wlanIPRangeEnd = new IPAddress(endip);

                CLLogwriter.getInstance().WriteLog("Set Up DHCP Server", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                // Leases last 24 hours; an offer that is not taken up expires after 30 seconds.
                m_DHCP.LeaseTime = new TimeSpan(24, 0, 0);
                m_DHCP.MinimumPacketSize = 576;
                m_DHCP.OfferExpirationTime = new System.TimeSpan(0, 0, 30);

                m_DHCP.PoolStart = new IPAddress(startip);
                m_DHCP.PoolEnd = new IPAddress(endip);
                m_DHCP.SubnetMask = m_wlanNetMask;

                // Binding port 67 to the customer card's address keeps DHCP answers on the
                // customer network.
                m_DHCP.EndPoint = new IPEndPoint(m_wlanIPAddress, 67);

                m_DHCP.Start();

                CLLogwriter.getInstance().WriteLog("Starting HTTP Server", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                // The plain HTTP server listens only on the customer address and uses the
                // page-name and language callbacks here.
                CLHttpWebServer.Instance.ListenAddress = m_wlanIPAddress;
                CLHttpWebServer.Instance.Run(GetWebsiteName, GetLanguageIDForIP);

                CLLogwriter.getInstance().WriteLog("Starting HTTPS Server", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);
                string htmlFolder = CLCommonFunctions.GetAppPath() + @"\content";
                // User-defined pages replace the built-in content folder when enabled.
                if (ICWLANLocalSettings.Instance.UseUserDefinedWebsites)
                {
                    htmlFolder = ICWLANLocalSettings.Instance.UserDefinedWebsitesFolder;
                }
                CLLogwriter.getInstance().WriteLog("htmlFolder:" + htmlFolder, "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);


                // The HTTPS server is driven entirely through these callbacks, which read and
                // update s_WLANIPs and forward to the object manager.
                CLHttpsWebServer.Initialize(htmlFolder, GetUserDefinedText, DoLogin, DoLogout, GetStatus, GetIPLoginState, GetLanguageIDForIP, GetHTMLFileName, SetLanguageForIP, GetOption_ShowTermsAndConditions, GetLoginType, ChangePassword, GetOption_CanCustomerChangePassword);

                CLLogwriter.getInstance().WriteLog("Starting Firewall", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);
                // Free domains are resolved now, so a DNS change to those domains takes effect
                // only at the next Start.
                List<UInt32> lstFreeHosts = GetFreeWebsites();
                ObjMngFirewall.Initialize(m_wlanIPAddress, new IPAddress(startip), new IPAddress(endip), new IPAddress(bipstart), new IPAddress(bipend), lstFreeHosts);
                FirewallRunning = true;

                CLLogwriter.getInstance().WriteLog("Starting DNS Server", "WLANMain.Start", CLLogwriter.LogFileType.DebugLog);

                // resolveDNSQuery lets the DNS server point portal names and blocked domains at
                // the customer address.
                m_DNSServer.Initialize(m_wlanIPAddress, m_lanDNSServer, resolveDNSQuery, m_lanIPAddress.ToString());
                if (startDNS)
                {
                    m_DNSServer.Start();
                }

                // The gateway runs on a background thread, so Start can return and the thread will
                // not keep the process alive.
                Thread gatewayStarterThread = new Thread(StartServicesThreaded);
                gatewayStarterThread.IsBackground = true;
                gatewayStarterThread.Start();

                // Runs after the services are up; FreeMacUsageLog is flushed again when the
                // gateway stops.
                FreeMacUsageLog.InitCheck();

                return true;
            }
            catch (Exception ex)
            {
                CLLogwriter.getInstance().WriteLog(ex.Message, "WLANMain.Start", CLLogwriter.LogFileType.ErrorLog);
                return false;
            }
        }

        /// <summary>
        /// True if any logged-in or remembered IP holds exactly this six-byte MAC. Entries with a
        /// missing or differently sized MAC never match.
        /// </summary>
        public bool isMACinWLANIPs(byte[] mac)
        {
            if (s_WLANIPs == null)
            {
                return false;
            }
            lock (s_WLANIPs)
            {
                foreach (var item in s_WLANIPs)
                {
                    if (item.Value != null && item.Value.MAC != null && item.Value.MAC.Length == mac.Length && item.Value.MAC.Length == 6
                        && item.Value.MAC[0] == mac[0] && item.Value.MAC[1] == mac[1] && item.Value.MAC[2] == mac[2]
                        && item.Value.MAC[3] == mac[3] && item.Value.MAC[4] == mac[4] && item.Value.MAC[5] == mac[5])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first IPv4 address of the LAN card and, through dnsServer, the last IPv4 DNS
        /// server listed for it.
        /// </summary>
        private IPAddress GetLANIPAddress(NetworkInterface deviceLAN, out IPAddress dnsServer)
        {
            foreach (UnicastIPAddressInformation unicastAddress in deviceLAN.GetIPProperties().UnicastAddresses)
            {
                if (unicastAddress.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6
                    && (!unicastAddress.Address.IsIPv6LinkLocal) && (!unicastAddress.Address.IsIPv6Multicast)
                    && (!unicastAddress.Address.IsIPv6SiteLocal) && (!unicastAddress.Address.IsIPv6Teredo))
                {
                    // Stays Any if the card lists no IPv4 DNS server.
                    dnsServer = IPAddress.Any;
                    foreach (IPAddress dnsAddress in deviceLAN.GetIPProperties().DnsAddresses)
                    {
                        if (dnsAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6
                            && (!dnsAddress.IsIPv6LinkLocal) && (!dnsAddress.IsIPv6Multicast)
                            && (!dnsAddress.IsIPv6SiteLocal) && (!dnsAddress.IsIPv6Teredo))
                        {
                            CLLogwriter.getInstance().WriteLog("Lan DNS:" + dnsAddress.ToString(), "GETLANIP", CLLogwriter.LogFileType.DebugLog);
                            dnsServer = dnsAddress;
                        }
                    }
                    return unicastAddress.Address;
                }
            }
            // With no IPv4 address, the caller receives null and the DNS out value is None.
            dnsServer = IPAddress.None;
            return null;
        }

        /// <summary>
        /// First IPv4 address of the customer card, together with its subnet mask; both are null if
        /// the card has none.
        /// </summary>
        private IPAddress GetWLANIPAdress(NetworkInterface deviceWLAN, out IPAddress netMask)
        {
            foreach (UnicastIPAddressInformation unicastAddress in deviceWLAN.GetIPProperties().UnicastAddresses)
            {
                if (unicastAddress.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6
                    && (!unicastAddress.Address.IsIPv6LinkLocal) && (!unicastAddress.Address.IsIPv6Multicast)
                    && (!unicastAddress.Address.IsIPv6SiteLocal) && (!unicastAddress.Address.IsIPv6Teredo))
                {
                    netMask = unicastAddress.IPv4Mask;
                    return unicastAddress.Address;
                }
            }
            netMask = null;
            return null;
        }

        /// <summary>
        /// StartGateway appears to block for the gateway's lifetime, since the lines after it
        /// unsubscribe and flush only once it returns.
        /// </summary>
        private void StartServicesThreaded()
        {
            try
            {
                CLGateway.GatewayRunning += Gateway_GatewayRunning;
                CLGateway.GatewayStopped += Gateway_GatewayStopped;

                // Auto-logout tracking is enabled before the gateway starts, so the traffic counts
                // that the timer reads are collected from the beginning.
                CLGateway.AutoLogoutActivated = true;
                CLGateway.StartGateway(m_DeviceLAN.Name, m_DeviceWLAN.Name,
                    m_DeviceLAN.GetPhysicalAddress().ToString(), m_DeviceWLAN.GetPhysicalAddress().ToString(),
                    m_lanIPRangeStart, m_lanIPRangeEnd, m_wlanIPRangeStart, m_wlanIPRangeEnd, GetLanguageIDForIP, GetWebsiteName);

                // Unsubscribing keeps a later Start from adding a second pair of handlers.
                CLGateway.GatewayRunning -= Gateway_GatewayRunning;
                CLGateway.GatewayStopped -= Gateway_GatewayStopped;
                FreeMacUsageLog.FlushLog();
            }
            catch (Exception ex)
            {
                // The usage log is flushed on failure too, so entries are not lost.
                FreeMacUsageLog.FlushLog();
                CLLogwriter.getInstance().WriteLog(ex.Message, "StartServicesThreaded", CLLogwriter.LogFileType.ErrorLog);
            }
        }

        /// <summary>
        /// The gateway's own events keep GatewayRunning accurate, and a stop flushes the usage log.
        /// </summary>
        private void Gateway_GatewayStopped(object sender, EventArgs e)
        {
            GatewayRunning = false;
            FreeMacUsageLog.FlushLog();
        }

        private void Gateway_GatewayRunning(object sender, EventArgs e)
        {
            GatewayRunning = true;
        }

        /// <summary>
        /// Chooses the answer for a DNS name. Portal names, both bare and under the portal domain
        /// and matched case-insensitively, and domains that web blocking denies resolve to the
        /// customer card's address; any other name leaves ip null.
        /// </summary>
        private void resolveDNSQuery(string domain, IPAddress clientAddress, out IPAddress ip)
        {
            ip = null;

            if (string.IsNullOrEmpty(domain))
            {
                return;
            }
            // The exact lower-case portal host returns at once, without the web-block check.
            if (domain == "ssl1.portalgate.example")
            {
                ip = m_wlanIPAddress;
                return;
            }
            switch (domain.ToUpper())
            {
                case "LOGIN":
                case "LOGOUT":
                case "GUTHABEN":
                case "CREDIT":
                case "STATUS":
                case "CHANGEPASSWORD":
                case "SSL1.PORTALGATE.EXAMPLE":
                case "LOGIN.PORTALGATE.EXAMPLE":
                case "LOGOUT.PORTALGATE.EXAMPLE":
                case "GUTHABEN.PORTALGATE.EXAMPLE":
                case "CREDIT.PORTALGATE.EXAMPLE":
                case "STATUS.PORTALGATE.EXAMPLE":
                case "CHANGEPASSWORD.PORTALGATE.EXAMPLE":
                    ip = m_wlanIPAddress;
                    break;
            }
            // Runs after the switch, so a blocked domain is redirected to the portal address as
            // well.
            if (ICWLANSettings.Instance.EnableWebBlock)
            {
                if (Check(domain, clientAddress) == URLCheck.IsAllowedResultEnum.NotAllowed_Domain)
                {
                   ip = m_wlanIPAddress;
                }
            }
        }

        /// <summary>
        /// Asks the web filter about this client and domain; only NotAllowed_Domain leads to
        /// redirection.
        /// </summary>
        private URLCheck.IsAllowedResultEnum Check(string domain, IPAddress clientAddress)
        {
            return WebBlockDNS.Filter.URLCheck.Instance.CheckSite(clientAddress.ToString(), domain, null);
        }

        /// <summary>
        /// Only a logged-in Member may change the password, and then only if the global setting
        /// allows it. Unknown IPs get false.
        /// </summary>
        private static bool GetOption_CanCustomerChangePassword(string ip)
        {
            lock (s_WLANIPs)
            {
                if (s_WLANIPs.ContainsKey(ip))
                {
                    if (s_WLANIPs[ip].CustomerType == CustomerTypeEnum.Member && s_WLANIPs[ip].State == ICWLANHelper.IPStateEnum.AllowAccess)
                    {
                        return ICWLANSettings.Instance.AllowPasswordChange;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Maps the object manager's reply to a result. A null reply means Timeout, and anything
        /// except OK or OLDPWWRONG counts as Error.
        /// </summary>
        private static CLHttpsWebServer.ChangePasswordResultEnum ChangePassword(string ip, string oldPassword, string newPassword)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return CLHttpsWebServer.ChangePasswordResultEnum.Error;
            }
            string[] reply = ObjMngCommunication.getInstance().RequestChangePassword(ip, oldPassword, newPassword);
            if (reply == null)
            {
                return CLHttpsWebServer.ChangePasswordResultEnum.Timeout;
            }

            switch (reply[0])
            {
                case "OK":
                    {
                        return CLHttpsWebServer.ChangePasswordResultEnum.OK;
                    }
                case "OLDPWWRONG":
                    {
                        return CLHttpsWebServer.ChangePasswordResultEnum.OldPasswordWrong;
                    }
                case "ERROR":
                    {
                        return CLHttpsWebServer.ChangePasswordResultEnum.Error;
                    }
                default:
                    {
                        return CLHttpsWebServer.ChangePasswordResultEnum.Error;
                    }
            }
        }

        /// <summary>
        /// Both LoginCode and UserName flags give the combined page, LoginCode alone gives
        /// LoginCode, and any other combination, including no flags, falls back to UserName.
        /// </summary>
        private static CLHttpsWebServer.LoginTypeEnum GetLoginType()
        {
            if ((ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.LoginCode) == ICWLANSettings.LoginTypeEnum.LoginCode
    && (ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.UserName) == ICWLANSettings.LoginTypeEnum.UserName)
            {
                return CLHttpsWebServer.LoginTypeEnum.UserNameAndLoginCode;
            }
            else if ((ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.LoginCode) == ICWLANSettings.LoginTypeEnum.LoginCode)
            {
                return CLHttpsWebServer.LoginTypeEnum.LoginCode;
            }
            return CLHttpsWebServer.LoginTypeEnum.UserName;
        }

        private static bool GetOption_ShowTermsAndConditions()
        {
            return ICWLANSettings.Instance.ShowTermsAndConditions;
        }

        /// <summary>
        /// Records the language an IP chose. An unknown IP is added as DenyAccess with the current
        /// logout time, so the timer drops it about ten minutes after the last change.
        /// </summary>
        private static void SetLanguageForIP(string ipAddress, CLHttpsWebServer.LanguageEnum language)
        {
            lock (s_WLANIPs)
            {
                if (s_WLANIPs.ContainsKey(ipAddress))
                {
                    s_WLANIPs[ipAddress].Language = language;
                    // Refreshing the timestamp postpones the ten-minute cleanup for a denied IP
                    // that is still active on the portal.
                    s_WLANIPs[ipAddress].LogoutTimeStamp = DateTime.Now;
                }
                else
                {
                    s_WLANIPs.Add(ipAddress, new WLANIPState() { Language = language, State = ICWLANHelper.IPStateEnum.DenyAccess, LogoutTimeStamp = DateTime.Now });
                }

            }
        }

        /// <summary>
        /// Builds a page path such as "EN/login_success.html" when the language folder is included.
        /// Unknown types, Undefined among them, fall back to error.html.
        /// </summary>
        private static string GetHTMLFileName(string ipAddress, CLHttpsWebServer.HTMLFileTypeEnum htmlFileType, bool includeLanguageFolder)
        {
            string fileName = null;

            if (includeLanguageFolder)
            {
                fileName = GetLanguageIDForIP(ipAddress) + "/";
            }

            switch (htmlFileType)
            {
                case CLHttpsWebServer.HTMLFileTypeEnum.Undefined:
                    {
                        fileName += "error.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserNameLoginCode:
                    {
                        fileName += "login_logincode_username.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserName:
                    {
                        fileName += "login_username.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginPageLoginCode:
                    {
                        fileName += "login_logincode.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginSuccessPage:
                    {
                        fileName += "login_success.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginAlreadyLoggedInPage:
                    {
                        fileName += "already_loggedin.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.TermsAndConditions:
                    {
                        fileName += "terms.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginErrorPage:
                    {
                        fileName += "login_error.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.LogoutSuccessPage:
                    {
                        fileName += "logout_success.html";
                        break;
                    }

                case CLHttpsWebServer.HTMLFileTypeEnum.CreditPage:
                    {
                        fileName += "credit.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.ChangePassword:
                    {
                        fileName += "changepassword.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.ChangePasswordSuccessfull:
                    {
                        fileName += "changepassword_successfull.html";
                        break;
                    }
                case CLHttpsWebServer.HTMLFileTypeEnum.Blocked:
                    {
                        fileName += "blocked.html";
                        break;
                    }
                default:
                    {
                        fileName += "error.html";
                        break;
                    }
            }
            return fileName;
        }

        /// <summary>
        /// Returns "DE" or "EN": the IP's own choice if one is stored, otherwise the standard
        /// language setting, and "DE" for any other value.
        /// </summary>
        private static string GetLanguageIDForIP(string ipAddress)
        {
            string retVal;
            lock (s_WLANIPs)
            {
                if (s_WLANIPs.ContainsKey(ipAddress))
                {
                    switch (s_WLANIPs[ipAddress].Language)
                    {
                        case CLHttpsWebServer.LanguageEnum.German:
                            {
                                return "DE";
                            }
                        case CLHttpsWebServer.LanguageEnum.English:
                            {
                                return "EN";
                            }
                    }
                }
                // Reached for unknown IPs and for a stored language that is neither German nor
                // English.
                switch (ICWLANSettings.Instance.StandardLanguage)
                {
                    case ICWLANSettings.LanguageEnum.German:
                        {
                            retVal = "DE";
                            break;
                        }
                    case ICWLANSettings.LanguageEnum.English:
                        {
                            retVal = "EN";
                            break;
                        }
                    default:
                        {
                            retVal = "DE";
                            break;
                        }
                }
            }
            return retVal;
        }

        /// <summary>
        /// LoggedIn only for IPs held in AllowAccess; unknown IPs count as NotLoggedIn.
        /// </summary>
        private static CLHttpsWebServer.IPLoginState GetIPLoginState(string ipAddress)
        {
            lock (s_WLANIPs)
            {
                if (s_WLANIPs.ContainsKey(ipAddress))
                {
                    if (s_WLANIPs[ipAddress].State == ICWLANHelper.IPStateEnum.AllowAccess)
                    {
                        return CLHttpsWebServer.IPLoginState.LoggedIn;
                    }
                }
            }
            return CLHttpsWebServer.IPLoginState.NotLoggedIn;
        }

        /// <summary>
        /// Chooses the page file for the HTTP server and the gateway, always inside the IP's
        /// language folder.
        /// </summary>
        private static void GetWebsiteName(string IP, SiteTypeEnum siteType, out string fileName)
        {
            switch (siteType)
            {
                case SiteTypeEnum.Login:
                    {
                        // Same order of precedence as GetLoginType: combined flags first, then
                        // LoginCode alone.
                        if ((ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.LoginCode) == ICWLANSettings.LoginTypeEnum.LoginCode && (ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.UserName) == ICWLANSettings.LoginTypeEnum.UserName)
                        {
                            fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserNameLoginCode, true);
                        }
                        else if ((ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.LoginCode) == ICWLANSettings.LoginTypeEnum.LoginCode)
                        {
                            fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.LoginPageLoginCode, true);
                        }
                        else if ((ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.UserName) == ICWLANSettings.LoginTypeEnum.Undefined || (ICWLANSettings.Instance.AllowedLoginTypes & ICWLANSettings.LoginTypeEnum.UserName) == ICWLANSettings.LoginTypeEnum.UserName)
                        {
                            // Both remaining branches give the user-name page, so it is the
                            // fallback when neither of the cases above applies.
                            fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserName, true);
                        }
                        else
                        {
                            fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserName, true);
                        }
                        break;
                    }
                case SiteTypeEnum.Logout:
                    {
                        fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.LogoutSuccessPage, true);
                        break;
                    }
                case SiteTypeEnum.Status:
                    {
                        fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.CreditPage, true);
                        break;
                    }
                // There is no ErrorPage case in GetHTMLFileName, so this page type resolves to
                // error.html there through the default.
                case SiteTypeEnum.Error:
                    {
                        fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.ErrorPage, true);
                        break;
                    }
                case SiteTypeEnum.ChangePassword:
                    {
                        fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.ChangePassword, true);
                        break;
                    }
                case SiteTypeEnum.Blocked:
                    {
                        fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.Blocked, true);
                        break;
                    }
                default:
                    {
                        fileName = GetHTMLFileName(IP, CLHttpsWebServer.HTMLFileTypeEnum.ErrorPage, true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Always returns the keys credit, currency and status, left empty when the IP is empty,
        /// the request times out, or the reply is ERROR.
        /// </summary>
        private static void GetStatus(string ipAdress, out Dictionary<string, string> status)
        {
            status = new Dictionary<string, string>();
            status.Add("credit", "");
            status.Add("currency", "");
            status.Add("status", "");
            
            if (string.IsNullOrEmpty(ipAdress))
            {
                return;
            }
            string[] reply = ObjMngCommunication.getInstance().RequestStatus(ipAdress);
            if (reply == null)
            {
                return;
            }
            if (reply[0] == "ERROR")
            {
                return;
            }
            // A third element equal to "WLANMANAGER" marks a login-code reply. "0" means reply[1]
            // is an expiry text, and "1" means reply[1] holds the remaining minutes.
            if (reply.Length > 2 && reply[2] == "WLANMANAGER")
            {
                if (reply[0] == "0")
                {
                    string languageID = GetLanguageIDForIP(ipAdress);
                    switch (languageID)
                    {
                        case "DE":
                            {
                                status["status"] = "Der Logincode ist gültig bis " + reply[1] + ".";
                                return;
                            }
                        case "EN":
                            {
                                status["status"] = "The logincode valid until " + reply[1] + ".";
                                return;
                            }
                        default:
                            {
                                return;
                            }
                    }
                }
                else if (reply[0] == "1")
                {
                    // Minutes become a TimeSpan. 135 gives "02 hours 15 minutes", and 1570 (26 h
                    // 10 min) gives "01 days 02 hours 10 minutes".
                    TimeSpan leftTime = new TimeSpan(0, Convert.ToInt32(reply[1]), 0);
                    string timeString = null;
                    string languageID = GetLanguageIDForIP(ipAdress);
                    switch (languageID)
                    {
                        case "DE":
                            {
                                // Under one day the total hours are shown, so 23 h 59 min reads
                                // "23 Stunden 59 Minuten".
                                if (leftTime.TotalDays < 1)
                                {
                                    timeString = Math.Floor(leftTime.TotalHours).ToString("00") + " Stunden " + leftTime.Minutes.ToString("00") + " Minuten";
                                }
                                else
                                {
                                    timeString = Math.Floor(leftTime.TotalDays).ToString("00") + " Tage " + leftTime.Hours.ToString("00") + " Stunden " + leftTime.Minutes.ToString("00") + " Minuten";
                                }
                                status["status"] = string.Format("Der Logincode ist noch für {0} gültig.", timeString);
                                return;
                            }
                        case "EN":
                            {
                                if (leftTime.TotalDays < 1)
                                {
                                    timeString = Math.Floor(leftTime.TotalHours).ToString("00") + " hours " + leftTime.Minutes.ToString("00") + " minutes";
                                }
                                else
                                {
                                    timeString = Math.Floor(leftTime.TotalDays).ToString("00") + " days " + leftTime.Hours.ToString("00") + " hours " + leftTime.Minutes.ToString("00") + " minutes";
                                }
                                status["status"] = string.Format("The logincode is valid for {0}.", timeString);
                                return;
                            }
                    }
                }
            }
            else
            {
                // Any other reply carries the credit in reply[0] and, optionally, the currency in
                // reply[1].
                status["credit"] = reply[0];
                if (reply.Length > 1)
                {
                    status["currency"] = reply[1];
                }
            }
        }

        /// <summary>
        /// Public form for the HTTPS server and the timer; it discards the remaining credit.
        /// </summary>
        public static void DoLogout(string ipAdress, out CLHttpsWebServer.LogoutResultEnum result)
        {
            decimal creditLeft;
            DoLogout(ipAdress, out result, out creditLeft);
        }

        /// <summary>
        /// Asks the object manager to log the IP out. Only an OK reply changes local and gateway
        /// state through LogoutIP; a null reply is reported as Timeout.
        /// </summary>
        private static void DoLogout(string ipAdress, out CLHttpsWebServer.LogoutResultEnum result, out decimal creditLeft)
        {
            if (string.IsNullOrEmpty(ipAdress))
            {
                result = CLHttpsWebServer.LogoutResultEnum.Error;
                creditLeft = 0;
                return;
            }
            string[] reply = ObjMngCommunication.getInstance().RequestLogout(ipAdress);
            if (reply == null)
            {
                result = CLHttpsWebServer.LogoutResultEnum.Timeout;
                creditLeft = 0;
                return;
            }
            switch (reply[0])
            {
                case "OK":
                    {
                        result = CLHttpsWebServer.LogoutResultEnum.OK;
                        // The credit is optional in the reply and defaults to 0.
                        if (reply.Length > 1)
                        {
                            creditLeft = ICWLANHelper.ConvertStringToDecimal(reply[1]);
                        }
                        else
                        {
                            creditLeft = 0;
                        }
                        Instance.LogoutIP(ipAdress);
                        return;
                    }
                case "ERROR":
                    {
                        result = CLHttpsWebServer.LogoutResultEnum.Error;
                        creditLeft = 0;
                        return;
                    }
                default:
                    {
                        result = CLHttpsWebServer.LogoutResultEnum.Error;
                        creditLeft = 0;
                        return;
                    }
            }
        }

        /// <summary>
        /// Sends the credentials, together with the MAC that DHCP leased to this IP, to the object
        /// manager and maps its reply code to a login result. Only ALLOWED grants access locally.
        /// </summary>
        private void DoLogin(string ipAddress, string userName, string password, out CLHttpsWebServer.LoginResultEnum result)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                result = CLHttpsWebServer.LoginResultEnum.Error;
                return;
            }
            // Null when the IP has no current DHCP lease; the request is sent anyway.
            string macAddress = GetMACForIP(m_DHCP.Clients, ipAddress);
            string[] reply = ObjMngCommunication.getInstance().RequestLogin(ipAddress, userName, password, macAddress);
            if (reply == null)
            {
                result = CLHttpsWebServer.LoginResultEnum.TimeOut;
                return;
            }
            switch (reply[0])
            {
                case "ALLOWED":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.OK;

                        CustomerTypeEnum customerType = CustomerTypeEnum.Undefined;

                        // The MAC from the reply replaces the locally found one. A reply without a
                        // second element therefore passes null, and AddLoggedInIP then records
                        // nothing.
                        macAddress = null;
                        if (reply.Length > 1)
                        {
                            macAddress = reply[1];
                        }
                        if (reply.Length > 2)
                        {
                            customerType = GetCustomerTypeFromString(reply[2]);
                        }
                        AddLoggedInIP(ipAddress, macAddress, customerType);
                        return;

                    }
                case "NOTENOUGHLICENSES":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.NotEnoughLicences;
                        return;
                    }
                case "EXPIRED":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.Expired;
                        return;
                    }
                case "DEVICECOUNTREACHED":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.DeviceCountReached;
                        return;
                    }
                case "FAILED":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.Error;
                        return;
                    }
                // NOTFOUND and PASSWORDWRONG give the same result, so the portal does not reveal
                // which of the two applied.
                case "NOTFOUND":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.WrongPasswordOrUserNotFound;
                        return;
                    }
                case "PASSWORDWRONG":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.WrongPasswordOrUserNotFound;
                        return;
                    }
                case "INUSE":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.InUse;
                        return;
                    }
                case "MOANERROR":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.MOANError;
                        return;
                    }
                case "TARIFFNOTFOUND":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.TariffNotFound;
                        return;
                    }
                case "ACCOUNTDISABLED":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.AccountDisabled;
                        return;
                    }
                case "CODENOTSOLD":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.CodeNotSold;
                        return;
                    }
                case "NOTALLOWEDBYTIME":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.NotAllowedByTime;
                        return;
                    }
                case "NOTENOUGHCREDIT":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.NotEnoughCredit;
                        return;
                    }
                case "REGORDEMOINVALID":
                    {
                        result = CLHttpsWebServer.LoginResultEnum.RegOrDemoInvalid;
                        return;
                    }
                default:
                    {
                        result = CLHttpsWebServer.LoginResultEnum.Error;
                        break;
                    }
            }
        }

        /// <summary>
        /// Linear search of the leases for this IP string, returning the MAC text or null when
        /// nothing matches.
        /// </summary>
        private string GetMACForIP(IList<DHCPClient> clients, string ipAddress)
        {
            if (clients == null)
            {
                return null;
            }
            foreach (DHCPClient client in clients)
            {
                if (client.IPAddressAsString == ipAddress)
                {
                    return CLGateway.EtherAddrToString(client.HardwareAddress);
                }
            }
            return null;
        }

        /// <summary>
        /// Only the three shown codes are recognised; anything else becomes Undefined.
        /// </summary>
        public static CustomerTypeEnum GetCustomerTypeFromString(string s)
        {
            switch (s)
            {
                case "LOGINCODE":
                    {
                        return CustomerTypeEnum.LoginCode;
                    }
                case "MEMBER":
                    {
                        return CustomerTypeEnum.Member;
                    }
                case "GUEST":
                    {
                        return CustomerTypeEnum.Guest;
                    }
                default:
                    {
                        return CustomerTypeEnum.Undefined;
                    }
            }
        }

        /// <summary>
        /// Welcome text and terms come from the global settings; other types get an empty string.
        /// </summary>
        private static void GetUserDefinedText(CLHttpsWebServer.UserTextTypeEnum textType, out string text)
        {
            switch (textType)
            {
                case CLHttpsWebServer.UserTextTypeEnum.WelcomeText:
                    {
                        text = ICWLANSettings.Instance.LoginScreenText;
                        break;
                    }
                case CLHttpsWebServer.UserTextTypeEnum.TermsAndConditions:
                    {
                        text = ICWLANSettings.Instance.TermsAndConditions;
                        break;
                    }
                default:
                    {
                        text = "";
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens the gateway for this IP and MAC, then stores the IP as AllowAccess with the login
        /// time. An empty MAC returns before anything changes.
        /// </summary>
        public static void AddLoggedInIP(string ipAddress, string macAddress, CustomerTypeEnum customerType)
        {
            lock (s_WLANIPs)
            {
                if (string.IsNullOrEmpty(macAddress))
                {
                    return;
                }
                byte[] bmac;
                // A MAC that cannot be parsed becomes six zero bytes rather than aborting the
                // login.
                try
                {
                    bmac = PhysicalAddress.Parse(macAddress).ToArray();
                }
                catch
                {
                    bmac = new byte[6];
                }
                // The gateway is switched before the table is updated, both under the s_WLANIPs
                // lock.
                RaldeZa.Gateway.CLGateway.ChangeIPState(IPAddress.Parse(ipAddress), bmac, RaldeZa.Gateway.CLGateway.IPStateEnum.LoggedIn);
                // Taking the same lock again on this thread succeeds, because C# monitors are
                // re-entrant.
                lock (s_WLANIPs)
                {
                    if (s_WLANIPs.ContainsKey(ipAddress))
                    {

                        s_WLANIPs[ipAddress].LoginTimeStamp = DateTime.Now;
                        s_WLANIPs[ipAddress].State = ICWLANHelper.IPStateEnum.AllowAccess;
                        s_WLANIPs[ipAddress].CustomerType = customerType;
                        s_WLANIPs[ipAddress].LogoutTimeStamp = DateTime.MinValue;
                        s_WLANIPs[ipAddress].MAC = bmac;
                    }
                    else
                    {
                        // A new entry keeps MinValue as its logout time, so the ten-minute cleanup
                        // does not apply while it is logged in.
                        s_WLANIPs.Add(ipAddress, new WLANIPState()
                        {
                            LoginTimeStamp = DateTime.Now,
                            State = ICWLANHelper.IPStateEnum.AllowAccess,
                            CustomerType = customerType,
                            MAC = bmac
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Marks a known IP as denied and stamps the logout time. The gateway call runs even for an
        /// unknown IP and uses an all-zero MAC.
        /// </summary>
        public void LogoutIP(string ipAddress)
        {
            lock (s_WLANIPs)
            {
                if (s_WLANIPs.ContainsKey(ipAddress))
                {
                    s_WLANIPs[ipAddress].LogoutTimeStamp = DateTime.Now;
                    s_WLANIPs[ipAddress].State = ICWLANHelper.IPStateEnum.DenyAccess;
                    s_WLANIPs[ipAddress].LoginTimeStamp = DateTime.MinValue;
                }
                RaldeZa.Gateway.CLGateway.ChangeIPState(IPAddress.Parse(ipAddress), new byte[]{0,0,0,0,0,0}, CLGateway.IPStateEnum.LoggedOut);
            }
        }

        /// <summary>
        /// Every 15 seconds, sums each IP's recent traffic and logs out clients that stayed under
        /// s_LogoutMinimumTraffic longer than AutoLogoutMinutes. It then drops denied entries idle
        /// for more than ten minutes.
        /// </summary>
        private void s_AutoLogoutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (s_AutoLogoutTimer)
            {
                lock (s_WLANIPs)
                {
                    DateTime date = DateTime.Now;

                    // Discards counts older than the auto-logout window, so the sums below cover
                    // only that window.
                    CLGateway.RemoveOldTrafficCount(date.AddMinutes(-ICWLANSettings.Instance.AutoLogoutMinutes));

                    // Per-IP totals across all retained traffic buckets, keyed by the same 32-bit
                    // form that IPAddress.Address yields.
                    SortedList<UInt32, UInt64> IPsWithTraffic = new SortedList<UInt32, UInt64>();

                    lock(CLGateway.TrafficCountList)
                    {
                        foreach (var itemCollect in CLGateway.TrafficCountList)
                        {
                            foreach (var item in itemCollect.Value)
                            {
                                if (!IPsWithTraffic.ContainsKey(item.Key))
                                {
                                    IPsWithTraffic.Add(item.Key, 0);
                                }
                                IPsWithTraffic[item.Key] += item.Value;
                            }
                        }
                    }

                    // Removal is deferred to the end, since a SortedList cannot change while it is
                    // being enumerated.
                    List<string> ipsToRemove = new List<string>();
                    foreach (var item in s_WLANIPs)
                    {
                        IPAddress tAdr = null;
                        // Every tracked IP gets a total, 0 if it had no traffic, so silent clients
                        // are also checked for auto-logout.
                        if (IPAddress.TryParse(item.Key, out tAdr))
                        {
                            if (!IPsWithTraffic.ContainsKey((UInt32)tAdr.Address))
                            {
                                IPsWithTraffic.Add((UInt32)tAdr.Address, 0);
                            }
                            // A DenyAccess entry whose logout time is over ten minutes old is
                            // queued for removal.
                            date = DateTime.Now;
                            date = date.AddMinutes(-10);
                            if (date.CompareTo(item.Value.LogoutTimeStamp) == 1 && item.Value.State == ICWLANHelper.IPStateEnum.DenyAccess)
                            {
                                CLLogwriter.getInstance().WriteLog("Removing IP from S_WLANIPS: " + item.Key, "AutoLogoutTimer", CLLogwriter.LogFileType.DebugLog);
                                ipsToRemove.Add(item.Key);
                            }
                        }
                    }

                    if (ICWLANSettings.Instance.AutoLogout)
                    {
                        foreach (var item in IPsWithTraffic)
                        {
                            // Example with AutoLogoutMinutes = 30 and 5000 counted: an IP logged
                            // in 31 minutes ago is logged out, while one logged in 20 minutes ago
                            // is kept.
                            if (item.Value < s_LogoutMinimumTraffic)
                            {
                                string sIP = new IPAddress(item.Key).ToString();
                                if (s_WLANIPs.ContainsKey(sIP))
                                {
                                    if (s_WLANIPs[sIP].LoginTimeStamp != DateTime.MinValue)
                                    {
                                        date = DateTime.Now;
                                        date = date.AddMinutes(-ICWLANSettings.Instance.AutoLogoutMinutes);
                                        // DoLogout contacts the object manager and, on OK, reaches
                                        // LogoutIP, which re-enters the s_WLANIPs lock that this
                                        // thread already holds.
                                        if (date.CompareTo(s_WLANIPs[sIP].LoginTimeStamp) == 1)
                                        {
                                            CLHttpsWebServer.LogoutResultEnum result;
                                            DoLogout(sIP, out result);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The ContainsKey check skips keys that are no longer present.
                    foreach (var itemToRemove in ipsToRemove)
                    {
                        if (s_WLANIPs.ContainsKey(itemToRemove))
                        {
                            s_WLANIPs.Remove(itemToRemove);
                        }
                    }
                }

            }
            
        }
    }
}
