/*
 * Runs a packet-level gateway between a client-facing adapter and an upstream provider adapter
 * through an NDIS filter driver. StartGateway opens the driver and uses InitializeAdapters to tag
 * the adapters by MAC. It then installs a filter table and blocks in a loop that reads each
 * captured packet, passes it to HandlePacket and re-injects it unless told to drop it.
 * HandlePacket checks login state and free MACs and asks the firewall. It rewrites addresses for
 * redirects, port NAT, ICMP NAT and DNS, and recomputes checksums with the Recalculate helpers.
 * Login state, free MACs and per-minute traffic counts are shared static tables updated from
 * outside under locks.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Globalization;
using NdisApiWrapper;
using RaldeZa;
using RaldeZa.Gateway;
using RaldeZa.WebServer;
using DHCP.Library;
using System.Collections;
using System.Collections.Generic;
using RaldeZa.Firewall;
using HotSpotService.Log;
using HotSpotService.Misc;

namespace RaldeZa.Gateway
{
    /// <summary>
    /// All state is static, so every caller shares one gateway's tables and handles, and
    /// StartGateway blocks its calling thread until Stop is called or an error ends it.
    /// </summary>
    public class CLGateway
    {
        /// <summary>
        /// Handle returned by OpenFilterDriver; it is set back to IntPtr.Zero after the driver is
        /// closed, and the catch block in StartGateway tests for that before closing it.
        /// </summary>
        private static IntPtr s_FilterDriverPointer;
        /// <summary>
        /// Set by Stop and cleared at the start of StartGateway; the packet loop tests it before
        /// each wait.
        /// </summary>
        private static bool s_StopRequested = false;
        /// <summary>
        /// Upstream adapter found during startup; its MAC also becomes s_LocalLANAdapterMACAddress.
        /// </summary>
        private static AdapterClass s_ProviderAdapter = null;
        /// <summary>
        /// Provider MTU from startup; StartGateway refuses to run unless it equals the client MTU,
        /// and CheckMTUCorrelation only acts when it is smaller.
        /// </summary>
        private static UInt16 s_ProviderMTU = 0;
        /// <summary>
        /// Stays 0 until a client adapter is found, which is how the startup check detects a
        /// missing client.
        /// </summary>
        private static UInt16 s_ClientMTU = 0;
        private static bool s_ForceRouting = false;
        /// <summary>
        /// Replacement DNS server address in header byte order; the DNS rewrite in HandlePacket
        /// runs only while this is neither Any nor None, and it starts as None.
        /// </summary>
        private static UInt32 s_DNSip = (UInt32)IPAddress.None.Address;
        /// <summary>
        /// Source NAT table for TCP leaving through the provider: entries are allocated on outgoing
        /// packets and looked up again by NAT port when replies come back.
        /// </summary>
        private static CLGatewayHelperClasses.PortNATTable s_TcpNatTable = new CLGatewayHelperClasses.PortNATTable();
        private static CLGatewayHelperClasses.PortNATTable s_UdpNatTable = new CLGatewayHelperClasses.PortNATTable();
        /// <summary>
        /// ICMP counterpart of the port tables, keyed by the header's id field where the others use
        /// ports.
        /// </summary>
        private static CLGatewayHelperClasses.IcmpNATTable s_IcmpNatTable = new CLGatewayHelperClasses.IcmpNATTable();

        /// <summary>
        /// These keep the original destination of packets that a Redirected firewall rule sends
        /// elsewhere. Replies leaving through the client adapter can then get back the address and
        /// port the client first contacted.
        /// </summary>
        private static CLGatewayHelperClasses.RedirectPortNATTable s_TCPRedirectNatTable = new CLGatewayHelperClasses.RedirectPortNATTable();
        private static CLGatewayHelperClasses.RedirectPortNATTable s_UDPRedirectNatTable = new CLGatewayHelperClasses.RedirectPortNATTable();
        private static CLGatewayHelperClasses.RedirectICMPNATTable s_ICMPRedirectNatTable = new CLGatewayHelperClasses.RedirectICMPNATTable();

        /// <summary>
        /// Logged-in clients: the key is the IPv4 address as the raw 32-bit value found in the
        /// header, the same form IPAddress.Address yields, and the value is the MAC bound at login.
        /// </summary>
        private static SortedList<UInt32, byte[]> s_LoggedInIPs = new SortedList<UInt32, byte[]>();
        /// <summary>
        /// MACs that count as logged in without an IP login, compared through ByteComparer; rebuilt
        /// by SetFreeMacs.
        /// </summary>
        private static SortedList<byte[], bool> s_FreeMacs = new SortedList<byte[], bool>(new ByteComparer());
        /// <summary>
        /// Guards s_FreeMacs between SetFreeMacs and the packet thread.
        /// </summary>
        private static Object s_FreeMacsLock = new object();
        /// <summary>
        /// MAC of the provider adapter, filled in at startup; a logged-in source arriving with this
        /// MAC skips the per-IP MAC check in HandlePacket.
        /// </summary>
        private static byte[] s_LocalLANAdapterMACAddress = new byte[6];
        private static Object s_LoggedInIPsLock = new object();
        /// <summary>
        /// Callbacks supplied to StartGateway that give the language code and the login page file
        /// name for a client address.
        /// </summary>
        private static GetLanguageIDForIP s_GetLanguageIDForIP = null;
        private static GetWebsiteName s_GetWebsiteName = null;
        /// <summary>
        /// Byte counts per minute and client address, filled by HandlePacket while
        /// AutoLogoutActivated is set. Users of the list lock on the list object itself, as
        /// HandlePacket and RemoveOldTrafficCount do.
        /// </summary>
        public static SortedList<DateTime, SortedList<UInt32, UInt64>> TrafficCountList = new SortedList<DateTime, SortedList<UInt32, UInt64>>();
        /// <summary>
        /// Turns on per-client traffic counting in HandlePacket; while it is false nothing is added
        /// to TrafficCountList.
        /// </summary>
        public static bool AutoLogoutActivated = false;
        /// <summary>
        /// Wait handles for the packet loop: slot 0 is the abort event that Stop sets, slots 1 and
        /// 2 are signalled by the driver for the two adapters in use.
        /// </summary>
        private static ManualResetEvent[] manualResetEvent = null;

        #region Dll-Imports

        /// <summary>
        /// Byte-order conversions from the Windows socket library; on a little-endian host each one
        /// swaps the bytes, so htonl and ntohl give the same result, as do htons and ntohs.
        /// </summary>
        [DllImport("wsock32.dll")]
        private static extern UInt32 htonl(UInt32 value);

        [DllImport("wsock32.dll")]
        private static extern UInt16 htons(UInt16 value);

        [DllImport("wsock32.dll")]
        private static extern UInt16 ntohs(UInt16 netshort);

        [DllImport("wsock32.dll")]
        private static extern UInt32 ntohl(UInt32 netshort);

        [DllImport("Iphlpapi.dll", CharSet = CharSet.Auto)]
        private static extern uint GetAdaptersInfo(IntPtr pAdapterInfo, ref Int32 pOutBufLen);

        #endregion

        #region Event Delegates

        public delegate void GatewayRunningEventHandler(object sender, EventArgs e);
        public static event GatewayRunningEventHandler GatewayRunning;

        /// <summary>
        /// The event is static, so it is raised with a null sender; the null test skips the call
        /// when nobody has subscribed.
        /// </summary>
        private static void OnGatewayRunning()
        {
            if (CLGateway.GatewayRunning != null)
                CLGateway.GatewayRunning(null, new EventArgs());
        }

        public delegate void GatewayStoppedEventHandler(object sender, EventArgs e);
        public static event GatewayStoppedEventHandler GatewayStopped;

        /// <summary>
        /// Raised only after the packet loop ends normally and the driver is closed; the error path
        /// in StartGateway closes the driver without raising it.
        /// </summary>
        private static void OnGatewayStopped()
        {
            if (CLGateway.GatewayStopped != null)
                CLGateway.GatewayStopped(null, new EventArgs());
        }

        /// <summary>
        /// Returns a language code for a client address; GetLoginPageHTMLCode reacts only to DE and
        /// EN, and GetHTMLFileName uses the code as a folder name.
        /// </summary>
        public delegate string GetLanguageIDForIP(string ipAddress);
        /// <summary>
        /// Returns through fileName the page name for a client address and site type; HandlePacket
        /// puts it into the Location header of its login redirect.
        /// </summary>
        public delegate void GetWebsiteName(string IP, WLANMain.SiteTypeEnum siteType, out string fileName);
        /// <summary>
        /// State passed to ChangeIPState: LoggedIn adds the address to s_LoggedInIPs, LoggedOut
        /// removes it.
        /// </summary>
        public enum IPStateEnum
        {
            LoggedIn = 0,
            LoggedOut = 1
        }

        /// <summary>
        /// One network adapter as reported by the filter driver, plus the role and NAT data that
        /// HandlePacket needs when a packet arrives on it.
        /// </summary>
        public class AdapterClass
        {
            public IntPtr AdapterHandle { get; set; }
            public string AdapterName { get; set; }
            public string InternalAdapterName { get; set; }
            public string MAC { get; set; }
            public bool IsDialUp { get; set; }
            public ipxconfig.IP_ADAPTER_INFO adapterinfo { get; private set; }
            public UInt16 MTU { get; set; }
            /// <summary>
            /// Role set by InitializeAdapters; only Client and Provider adapters get an event and a
            /// slot in the packet loop.
            /// </summary>
            public NatStateEnum NatState { get; set; }
            public List<uint> IPAdresses { get; private set; }
            /// <summary>
            /// Address written as the source of packets translated on the provider, kept in the raw
            /// header byte order that GetIPAddress returns.
            /// </summary>
            public UInt32 NATIp;
            /// <summary>
            /// Holds the original destination of the latest client DNS query that HandlePacket sent
            /// on to s_DNSip. It is put back as the source of the reply. There is one value per
            /// adapter, so the most recent query wins.
            /// </summary>
            public uint localDNS;

            /// <summary>
            /// Undefined stays on adapters matching neither configured MAC; Client is the adapter
            /// matched to the WLAN MAC, Provider the one matched to the LAN MAC and used for source
            /// NAT.
            /// </summary>
            public enum NatStateEnum
            {
                Undefined,
                Client,
                Provider
            }

            /// <summary>
            /// Fills adapterinfo from the system adapter list with the first entry whose
            /// AdapterName occurs inside InternalAdapterName; when nothing matches, adapterinfo
            /// keeps its previous value.
            /// </summary>
            public void InitIPInformation()
            {
                List<ipxconfig.IP_ADAPTER_INFO> adapterList = null;
                SortedList<string, List<UInt32>> adapterIPsList = null;
                ipxconfig.IpHlpNetworkAdapterUtil netadapterInfo = new ipxconfig.IpHlpNetworkAdapterUtil();
                netadapterInfo.GetAdaptersInfo(out adapterList, out adapterIPsList);

                foreach (ipxconfig.IP_ADAPTER_INFO val in adapterList)
                {
                    // A substring test, not equality, so the system name only has to appear
                    // somewhere in the driver's internal name; empty names are skipped because an
                    // empty string is contained in every string.
                    if (!String.IsNullOrEmpty(val.AdapterName) && this.InternalAdapterName.Contains(val.AdapterName))
                    {
                        adapterinfo = val;                        
                        break;
                    }

                }
            }

            /// <summary>
            /// Linear search of IPAdresses for an exact match; a null or empty list, or any
            /// exception, gives false.
            /// </summary>
            public bool isLocalIP(UInt32 ipAddress)
            {
                try
                {
                    if (IPAdresses == null || IPAdresses.Count == 0)
                        return false;

                    foreach (UInt32 ip in IPAdresses)
                    {
                        if (ip == ipAddress)
                            return true;
                    }

                    return false;
                }
                catch (System.Exception cex)
                {
                    return false;
                }

            }


        }
        #endregion

        #region Methods

        /// <summary>
        /// Meant to be called from another thread. The flag stops the loop at its next check, and
        /// setting event 0 wakes WaitAny at once so the loop breaks even without traffic. Before
        /// StartGateway has built the events only the flag is set, and the next StartGateway clears
        /// it again.
        /// </summary>
        public static void Stop()
        {
            CLGateway.s_StopRequested = true;
            if (manualResetEvent != null && manualResetEvent.Length!=0)
                manualResetEvent[0].Set();
        }

        public static void StartGateway(string lanAdapterName, string wlanAdapterName, string macLAN, string macWLAN, IPAddress lanAddressStartIP, IPAddress lanAddressEndIP, IPAddress wlanAddressStartIP, IPAddress wlanAddressEndIP, GetLanguageIDForIP getLanguageIDForIP, GetWebsiteName getWebsiteName)
        {
            // Startup progress marker written into the error log by the catch block, so a message
            // beginning ErrorInt:3 shows how far startup got before it failed.
            int implIndength = 0;
            CLGateway.s_StopRequested = false;
            CLGateway.s_GetLanguageIDForIP = getLanguageIDForIP;
            CLGateway.s_GetWebsiteName = getWebsiteName;
            UInt32 lngLANAddressStart = htonl((UInt32)lanAddressStartIP.Address);
            UInt32 lngLANAddressEnd = htonl((UInt32)lanAddressEndIP.Address);
            UInt32 lngWLANAddressStart = htonl((UInt32)wlanAddressStartIP.Address);
            UInt32 lngWLANAddressEnd = htonl((UInt32)wlanAddressEndIP.Address);

            try
            {
                #region Initialize Driver and fetch adapterinfo

                // #1 Open driver
                CLGateway.s_FilterDriverPointer = NdisApiWrapper.Ndisapi.OpenFilterDriver("BLNDISRD");
                // #2 controle if driver is loaded
                if (!NdisApiWrapper.Ndisapi.IsDriverLoaded(CLGateway.s_FilterDriverPointer))
                    throw new ApplicationException("Cannot load driver");

                implIndength = 1;
                // #3 fetch adapterinfo
                List<AdapterClass> adapters = InitializeAdapters(CLGateway.s_FilterDriverPointer, macLAN, macWLAN, lanAdapterName, wlanAdapterName);
                #endregion

                implIndength = 2;
                #region Prepare adapters array for packet reading by driver

                // Three slots: the abort event plus one client and one provider adapter. A third
                // matching Client or Provider adapter would run past these arrays and end startup
                // through the catch block.
                CLGateway.manualResetEvent = new ManualResetEvent[3];
                // Indexed like manualResetEvent, so the index returned by WaitAny selects the
                // adapter to read from; slot 0 stays null.
                CLGateway.AdapterClass[] myAdapterList = new CLGateway.AdapterClass[3];

                implIndength = 3;
                // #4 prepare adapters array for packet reading by driver
                // first is abort event
                CLGateway.manualResetEvent[0] = new ManualResetEvent(false);

                // Next free slot; starts at 1 because slot 0 belongs to the abort event.
                int i = 1;
                implIndength = 4;
                // second is provider/client adapter #x event
                foreach (CLGateway.AdapterClass entry in adapters)
                {
                    if ((entry.NatState == CLGateway.AdapterClass.NatStateEnum.Client) || (entry.NatState == CLGateway.AdapterClass.NatStateEnum.Provider))
                    {
                        // Each matched adapter gets its own event in the slot that matches its
                        // myAdapterList entry.
                        CLGateway.manualResetEvent[i] = new ManualResetEvent(false);
                        // Tunnel mode hands the adapter's sent and received packets to this
                        // process, and the loop re-injects each one itself; a packet it does not
                        // send on goes nowhere.
                        ADAPTER_MODE m_Mode = new ADAPTER_MODE { dwFlags = NdisApiWrapper.Ndisapi.MSTCP_FLAG_SENT_RECEIVE_TUNNEL, hAdapterHandle = entry.AdapterHandle };
                        NdisApiWrapper.Ndisapi.SetAdapterMode(CLGateway.s_FilterDriverPointer, ref m_Mode);
                        // The driver signals this event while packets are queued for the adapter;
                        // the loop waits on it and resets it after draining the queue.
                        NdisApiWrapper.Ndisapi.SetPacketEvent(CLGateway.s_FilterDriverPointer, entry.AdapterHandle, CLGateway.manualResetEvent[i].SafeWaitHandle);
                        myAdapterList[i] = entry;
                        i++;
                        if (entry.NatState == CLGateway.AdapterClass.NatStateEnum.Provider)
                        {
                            CLGateway.s_ProviderAdapter = entry;
                            CLGateway.s_ProviderMTU = entry.MTU;
                            // The provider MAC is kept as raw bytes for the byte-by-byte
                            // comparisons in HandlePacket and is also passed to FreeMacUsageLog.
                            CLGateway.s_LocalLANAdapterMACAddress = PhysicalAddress.Parse(CLGateway.s_ProviderAdapter.MAC).ToArray();
                            FreeMacUsageLog.SetProviderAdapterMAC(CLGateway.s_LocalLANAdapterMACAddress);

                            // A provider whose internal name is the dial-up WAN device on Windows
                            // with major version 6 ends startup with an error.
                            if (Environment.OSVersion.Platform == PlatformID.Win32NT
                                    && (Environment.OSVersion.Version.Major == 6)
                                    && (entry.InternalAdapterName == "\\DEVICE\\NDISWANIP")) // Dialup adapter

                            {
                                Syslog.Instance.AddEntry("DIAL UP CONNECTIONS NOT SUPPORTED");
                                Logwriter.CLLogwriter.getInstance().WriteLog("DIAL UP CONNECTIONS NOT SUPPORTED", "StartGateway"
                                    , Logwriter.CLLogwriter.LogFileType.ErrorLog);

                                throw new ApplicationException("DIAL UP CONNECTIONS NOT SUPPORTED");

                            }                            
                        }
                        else
                        {
                            // Any matched adapter that is not the provider is a Client, so
                            // recording its MTU also marks that a client was found.
                            CLGateway.s_ClientMTU = entry.MTU;
                        }

                    }
                }
                #endregion

                implIndength = 5;
                #region Verify requirements

                // Both roles must be present: s_ClientMTU is 0 when no client was found and
                // s_ProviderAdapter is null when no provider was.
                if ((CLGateway.s_ClientMTU == 0) || (CLGateway.s_ProviderAdapter == null))
                {
                    Syslog.Instance.AddEntry("Not all Networkcards are assigned");
                    Logwriter.CLLogwriter.getInstance().WriteLog("Not all Networkcards are assigned", "StartGateway"
                        , Logwriter.CLLogwriter.LogFileType.ErrorLog);
                    throw new ApplicationException("Not all Networkcards are assigned");
                }
                // Equal MTUs are required, which also means CheckMTUCorrelation returns at once
                // for every SYN it is given.
                if (CLGateway.s_ClientMTU != CLGateway.s_ProviderAdapter.MTU)
                {
                    Syslog.Instance.AddEntry("Different MTUs are not supported");
                    Logwriter.CLLogwriter.getInstance().WriteLog("Different MTUs are not supported", "StartGateway"
                        , Logwriter.CLLogwriter.LogFileType.ErrorLog);
                    throw new ApplicationException("Different MTUs are not supported");
                }
                #endregion

                #region Set filter for adapters
                // Two rules are used out of 256 slots. Rule 0 gives FILTER_PACKET_PASS to IPv4
                // packets whose source and destination both lie in the LAN range: both directions,
                // or only on send when AllowLAN is set. Rule 1 has no match fields and covers the
                // remaining packets in both directions. Filter addresses use the raw
                // IPAddress.Address values, not the host-order copies.
                STATIC_FILTER_TABLE m_Filter = default(STATIC_FILTER_TABLE);
                m_Filter.m_StaticFilters = new STATIC_FILTER[256];
                m_Filter.m_TableSize = 2;
                m_Filter.m_StaticFilters[0].m_Adapter = 0;
                m_Filter.m_StaticFilters[0].m_ValidFields = 2u;
                m_Filter.m_StaticFilters[0].m_FilterAction = NDISAPI.FILTER_PACKET_PASS;
                if (!ICWLANSettings.Instance.AllowLAN)
                    m_Filter.m_StaticFilters[0].m_dwDirectionFlags = NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND | NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_RECEIVE;
                else
                    m_Filter.m_StaticFilters[0].m_dwDirectionFlags = NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_dwUnionSelector = NdisApiWrapper.NDISAPI.IPV4;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_ValidFields = NdisApiWrapper.NDISAPI.IP_V4_FILTER_SRC_ADDRESS | NdisApiWrapper.NDISAPI.IP_V4_FILTER_DEST_ADDRESS;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_DestAddress.m_AddressType = 2u;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_DestAddress.m_IpRange.m_StartIp = (UInt32)lanAddressStartIP.Address;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_DestAddress.m_IpRange.m_EndIp = (UInt32)lanAddressEndIP.Address;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_SrcAddress.m_AddressType = 2u;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_SrcAddress.m_IpRange.m_StartIp = (UInt32)lanAddressStartIP.Address;
                m_Filter.m_StaticFilters[0].m_NetworkFilter.m_IPv4.m_SrcAddress.m_IpRange.m_EndIp = (UInt32)lanAddressEndIP.Address;

                m_Filter.m_StaticFilters[1].m_Adapter = 0;
                m_Filter.m_StaticFilters[1].m_ValidFields = 0;
                m_Filter.m_StaticFilters[1].m_FilterAction = 3u;
                m_Filter.m_StaticFilters[1].m_dwDirectionFlags = NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND | NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_RECEIVE;
                NdisApiWrapper.Ndisapi.SetPacketFilterTable(CLGateway.s_FilterDriverPointer, ref m_Filter);
                #endregion

                #region Prepare data-buffers for reading in a loop
                // prepare data-buffers for reading in a loop
                ETH_REQUEST m_Request = default(ETH_REQUEST);
                INTERMEDIATE_BUFFER m_PacketBuffer = default(INTERMEDIATE_BUFFER);
                // A single unmanaged buffer is reused for every packet; HandlePacket edits it in
                // place through pointers, while m_PacketBuffer is only a managed copy that must be
                // refreshed from it.
                IntPtr packetBufferPtr = Marshal.AllocHGlobal(Marshal.SizeOf(m_PacketBuffer)); // Allocate unmanaged memory
                Win32Api.ZeroMemory(packetBufferPtr, Marshal.SizeOf(m_PacketBuffer)); // Zero memory
                #endregion

                // Raised just before the first wait, once driver, adapters and filters are set up.
                CLGateway.OnGatewayRunning();

                #region Loop - Handles incoming packets

                while (!CLGateway.s_StopRequested)
                {
                    int result;
                    // When several handles are signalled, WaitAny returns the lowest index, so the
                    // abort event in slot 0 takes priority over pending packets.
                    WaitHandle[] wh = manualResetEvent;
                    result = WaitHandle.WaitAny(wh);


                    // Is Abort event?
                    if (result == 0)
                    {
                        break;
                    }

                    // A result of 1 or 2 selects the adapter whose event fired, and reads below
                    // come from that adapter only.
                    m_Request.hAdapterHandle = myAdapterList[result].AdapterHandle;
                    // Initialize our structure that stores read packet from driver
                    m_Request.EthPacket.Buffer = packetBufferPtr;

                    // Read all queued packets from the specified network interface
                    while (NdisApiWrapper.Ndisapi.ReadPacket(CLGateway.s_FilterDriverPointer, ref m_Request))
                    {
                        #region Update packet buffer with captured data

                        // Outputs from HandlePacket; a zero or false value means the matching
                        // change is not requested.
                        UInt32 packetBufferLenth = 0;
                        UInt32 newDwDeviceFlags = 0;
                        Int32 posToSetToZero = 0;
                        bool dropPacket = false;
                        bool packetChanged = false;
                        bool sendToAdapter = false;
                        // Copy the unmanaged buffer into the managed struct so HandlePacket can
                        // read m_Length, m_dwDeviceFlags and m_IBuffer.
                        m_PacketBuffer = (INTERMEDIATE_BUFFER)Marshal.PtrToStructure(packetBufferPtr, typeof(INTERMEDIATE_BUFFER));
                        unsafe
                        {
                            // HandlePacket changes header bytes in the unmanaged buffer directly
                            // and reports the changes it cannot make there through its out values.
                            HandlePacket(myAdapterList[result], lngLANAddressStart, lngLANAddressEnd, lngWLANAddressStart, lngWLANAddressEnd, ref m_PacketBuffer, ref packetBufferPtr,
                                out packetBufferLenth, out newDwDeviceFlags, out posToSetToZero, out dropPacket, out packetChanged, out sendToAdapter);
                            #endregion
                            // A dropped packet is simply not re-injected, so it never reaches the
                            // adapter or the stack.
                            if (!dropPacket)
                            {
                                #region Update Buffer and Length if packet got changed
                                if (packetChanged)
                                {
                                    //Aktualisiere das Packet, falls es Änderungen gab
                                    m_PacketBuffer = (INTERMEDIATE_BUFFER)Marshal.PtrToStructure(packetBufferPtr, typeof(INTERMEDIATE_BUFFER));
                                    // Re-reading the buffer discards the managed copy that
                                    // HandlePacket and the checksum methods edited, so the pad
                                    // byte, new length and new flags are reapplied here from the
                                    // out values. Example: a 41-byte UDP segment behind a 20-byte
                                    // IP header and a 14-byte Ethernet header gives position 41 +
                                    // 20 + 14 = 75.
                                    if (posToSetToZero != 0)
                                    {
                                        m_PacketBuffer.m_IBuffer[posToSetToZero] = 0;
                                    }
                                    if (packetBufferLenth != 0)
                                    {
                                        m_PacketBuffer.m_Length = packetBufferLenth;
                                    }
                                    if (newDwDeviceFlags != 0)
                                    {
                                        m_PacketBuffer.m_dwDeviceFlags = newDwDeviceFlags;
                                    }
                                    // Write the adjusted struct back so the driver sends the
                                    // updated bytes.
                                    Marshal.StructureToPtr(m_PacketBuffer, packetBufferPtr, true);
                                }
                                #endregion



                                #region Packet redirect/send to origintarget handling
                                
                                // Packets captured on send continue out through the adapter;
                                // received ones are handed up to the local TCP/IP stack. A
                                // rewritten packet, such as the login redirect, keeps the
                                // direction it was captured in.
                                if (m_PacketBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                                {
                                    // packet was outgoing from adapter
                                    NdisApiWrapper.Ndisapi.SendPacketToAdapter(CLGateway.s_FilterDriverPointer, ref m_Request);
                                }
                                else
                                {
                                    // packet was outgoing from mstcp
                                    NdisApiWrapper.Ndisapi.SendPacketToMstcp(CLGateway.s_FilterDriverPointer, ref m_Request);
                                }
                                // Re-apply the adapter handle before the next ReadPacket of this
                                // batch.
                                m_Request.hAdapterHandle = myAdapterList[result].AdapterHandle;
                                #endregion
                            }                            
                        }
                    }

                    // reset event
                    manualResetEvent[result].Reset();

                }
                #endregion

                #region Close down - Closes driver and releases memory
                // Release memory
                Marshal.FreeHGlobal(packetBufferPtr);

                // Close driver
                NdisApiWrapper.Ndisapi.CloseFilterDriver(CLGateway.s_FilterDriverPointer);
                // Zero marks the driver as closed for the check in the catch block.
                CLGateway.s_FilterDriverPointer = IntPtr.Zero;

                CLGateway.OnGatewayStopped();

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure during startup or in the loop ends here. It is logged together with
                // the step marker, and the driver is closed if it is still open.
                Syslog.Instance.AddEntry("StartGateway - " + ex.Message);
                Logwriter.CLLogwriter.getInstance().WriteLog("ErrorInt:" + implIndength.ToString() + " " + ex.Message, "StartGateway"
                        , Logwriter.CLLogwriter.LogFileType.ErrorLog);
                Console.WriteLine(ex.ToString());
                if (CLGateway.s_FilterDriverPointer != IntPtr.Zero)
                    NdisApiWrapper.Ndisapi.CloseFilterDriver(CLGateway.s_FilterDriverPointer);
                CLGateway.s_FilterDriverPointer = IntPtr.Zero;
            }
        } // E# StartGateway()

        /// <summary>
        /// Inspects one Ethernet frame in the unmanaged buffer and applies, in order: sanity
        /// checks, login and free-MAC lookup, and the MAC binding of logged-in sources. Then, per
        /// protocol, come the firewall verdict, redirects, the HTTP login redirect, NAT and DNS
        /// rewriting, and finally traffic counting. The range arguments are in host order, while
        /// values written into the header are in network order.
        /// </summary>
        unsafe private static void HandlePacket(AdapterClass adapter, Int64 lanAddressStart, Int64 lanAddressEnd
            , Int64 wlanAddressStart, Int64 wlanAddressEnd, 
            ref INTERMEDIATE_BUFFER packetBuffer, ref IntPtr packetBufferPtr, 
            out UInt32 out_packetBufferLength, out UInt32 out_newDwDeviceFlags, out Int32 posToSetToZero, 
            out bool dropPacket, out bool packetChanged, out bool sendToAdapter)
        {
            // Set data pointer to point to our m_IBuffer member of INTERMEDIATE_BUFFER
            ETHER_HEADER* packetHeader = (ETHER_HEADER*)(packetBufferPtr +
                                          (int)Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_IBuffer"));
            // Defaults: the packet passes unchanged.
            sendToAdapter = false;
            packetChanged = false;
            out_packetBufferLength = 0;
            out_newDwDeviceFlags = 0;
            posToSetToZero = 0;
            dropPacket = false;
            // True when either endpoint is logged in or a free MAC is involved; it selects
            // LoggedInRule or NotLoggedInRule in the firewall and enables traffic counting.
            bool incoming = false;
            // Payload length counted for auto logout; stays 0 unless the TCP or UDP branch sets
            // it.
            UInt32 packetLen = 0;
            CLFirewallRule tmpRule = null;
            try
            {
                // EtherType 0x0800 is IPv4; every other frame falls through without change.
                if (NetConvert.ntohs(packetHeader->proto) == 0x0800)
                {
                    IPHeader* pIpHeader = (IPHeader*)((byte*)packetHeader + Marshal.SizeOf(typeof(ETHER_HEADER)));

                    // The low nibble counts 32-bit words, so IPLenVer 0x45 gives 5 * 4 = 20 bytes.
                    int ipHeaderLength = (pIpHeader->IPLenVer & 0x0f) * 4;
                    int ipTotalLength = NetConvert.ntohs(pIpHeader->Len);
                    // Drops frames in four cases: a header below the 20-byte minimum, a total
                    // length shorter than the header, a length beyond the buffer, or an IP packet
                    // that runs past the captured bytes. The pointer arithmetic below relies on
                    // these bounds.
                    if (ipHeaderLength < 20
                        || ipTotalLength < ipHeaderLength
                        || packetBuffer.m_Length > packetBuffer.m_IBuffer.Length
                        || sizeof(ETHER_HEADER) + ipTotalLength > packetBuffer.m_Length)
                    {
                        dropPacket = true;
                        return;
                    }

                    // Host-order copies used for the range tests; the raw header values are still
                    // what the login and NAT tables are keyed by.
                    UInt32 srcIP = NdisApiWrapper.NetConvert.ntohl(pIpHeader->Src);

                    UInt32 destIP = NdisApiWrapper.NetConvert.ntohl(pIpHeader->Dest);

                    // LAN-internal only when both ends lie in the LAN range; such packets skip the
                    // TCP firewall check, while UDP and ICMP are checked regardless.
                    bool isLAN = ((lanAddressStart <= srcIP) && (lanAddressEnd >= srcIP) && (lanAddressStart <= destIP) && (lanAddressEnd >= destIP));
                    bool isSourceLogged;
                    lock (s_LoggedInIPsLock)
                    {
                        // Lookups use the raw header value, matching the keys stored by
                        // ChangeIPState.
                        isSourceLogged = (s_LoggedInIPs.ContainsKey(pIpHeader->Src));
                        incoming = (isSourceLogged || s_LoggedInIPs.ContainsKey(pIpHeader->Dest));
                        Logwriter.CLLogwriter.getInstance().WriteLog("IP Logged In:" + new System.Net.IPAddress(pIpHeader->Src).ToString()
                            , "HandlePacket", Logwriter.CLLogwriter.LogFileType.DebugLog);
                    }

                    // A source or destination MAC in s_FreeMacs still counts as logged in, and the
                    // hit is reported to FreeMacUsageLog. The source MAC is tested first.
                    if (!incoming)
                    {
                        lock (s_FreeMacsLock)
                        {
                            byte[] tmp_lanMacAddress = new byte[] { packetHeader->source.b1, packetHeader->source.b2, packetHeader->source.b3, packetHeader->source.b4, packetHeader->source.b5, packetHeader->source.b6 };
                            byte[] tmp_wlanAddress = new byte[] { packetHeader->dest.b1, packetHeader->dest.b2, packetHeader->dest.b3, packetHeader->dest.b4, packetHeader->dest.b5, packetHeader->dest.b6 };
                            if (s_FreeMacs.ContainsKey(tmp_lanMacAddress))
                            {
                                FreeMacUsageLog.MacInUse(tmp_lanMacAddress);
                                incoming = true;
                            }
                            else
                            {
                                if (s_FreeMacs.ContainsKey(tmp_wlanAddress))
                                {
                                    FreeMacUsageLog.MacInUse(tmp_wlanAddress);
                                    incoming = true;
                                }
                            }
                        }
                    }
                    // A logged-in source must arrive either with the provider adapter's MAC or
                    // with the MAC stored at login; any other MAC drops the packet and logs that
                    // address out.
                    if (isSourceLogged)
                    {
                        byte[] tmp_orginalAddress = null;
                        lock (s_LoggedInIPsLock)
                            if (!s_LoggedInIPs.TryGetValue(pIpHeader->Src, out tmp_orginalAddress))
                            {
                                // ChangeIPState can log the address out between the two locked
                                // sections; the packet is then dropped.
                                dropPacket = true;
                                return;
                            }
                        if ((packetHeader->source.b1 != CLGateway.s_LocalLANAdapterMACAddress[0])
                            || (packetHeader->source.b2 != CLGateway.s_LocalLANAdapterMACAddress[1])
                            || (packetHeader->source.b3 != CLGateway.s_LocalLANAdapterMACAddress[2])
                            || (packetHeader->source.b4 != CLGateway.s_LocalLANAdapterMACAddress[3])
                            || (packetHeader->source.b5 != CLGateway.s_LocalLANAdapterMACAddress[4])
                            || (packetHeader->source.b6 != CLGateway.s_LocalLANAdapterMACAddress[5]))

                            if ((packetHeader->source.b1 != tmp_orginalAddress[0])
                            || (packetHeader->source.b2 != tmp_orginalAddress[1])
                            || (packetHeader->source.b3 != tmp_orginalAddress[2])
                            || (packetHeader->source.b4 != tmp_orginalAddress[3])
                            || (packetHeader->source.b5 != tmp_orginalAddress[4])
                            || (packetHeader->source.b6 != tmp_orginalAddress[5]))
                            {
                                dropPacket = true;
                                Logwriter.CLLogwriter.getInstance().WriteLog("Unknown MAC. Dropping package:"
                                    + CLGateway.EtherAddrToString(packetHeader->source) + " -- "
                                    + CLGateway.EtherAddrToString(tmp_orginalAddress)
                                    + "IP:" + new System.Net.IPAddress(pIpHeader->Src).ToString()
                                    , "HandlePacket", Logwriter.CLLogwriter.LogFileType.DebugLog);
                                // Errors from the logout are ignored so the drop still goes ahead.
                                try
                                {
                                    WLANMain.Instance.LogoutIP(new System.Net.IPAddress(pIpHeader->Src).ToString());
                                }
                                catch { }
                                return;
                            }
                    }

                    #region TCPHandling
                    // TCP
                    if (pIpHeader->P == (byte)ProtocolType.Tcp)
                    {
                        // The TCP header follows the IP header at the IHL offset.
                        TcpHeader* pTcpHeader = (TcpHeader*)((byte*)pIpHeader + ((pIpHeader->IPLenVer & 0x0f) * 4));

                        // Only traffic that is not LAN-internal is checked; addresses and ports
                        // are handed to the firewall in host order.
                        if (!isLAN)
                        {
                            ObjMngFirewall.ResultEnum checkResult = RaldeZa.Firewall.ObjMngFirewall.CheckRules(htonl(pIpHeader->Src),
                                htons(pTcpHeader->th_sport), htonl(pIpHeader->Dest), htons(pTcpHeader->th_dport),
                                CLFirewallRule.ProtocolEnum.TCP, (incoming) ? ObjMngFirewall.RuleTypeEnum.LoggedInRule : ObjMngFirewall.RuleTypeEnum.NotLoggedInRule,
                                out tmpRule);
                            switch (checkResult)
                            {
                                case ObjMngFirewall.ResultEnum.Blocked:
                                    dropPacket = true;
                                    return;
                                case ObjMngFirewall.ResultEnum.Redirected:
                                    // The original destination is recorded before the rewrite so
                                    // that replies can be restored on the client adapter. The port
                                    // keeps its offset inside the rule's range. For example,
                                    // destination port 8005 with DstPortStart 8000 and
                                    // RedirectPortFrom 9000 becomes 9005.
                                    if (tmpRule != null)
                                    {
                                        s_TCPRedirectNatTable.Allocate(pIpHeader->Src, pTcpHeader->th_sport, pIpHeader->Dest, pTcpHeader->th_dport);
                                        pIpHeader->Dest = htonl(tmpRule.RedirectIP);
                                        UInt16 myNewPort = (UInt16)(htons(pTcpHeader->th_dport) - tmpRule.DstPortStart + tmpRule.RedirectPortFrom);
                                        if (myNewPort < 0)
                                        {
                                            Logwriter.CLLogwriter.getInstance().WriteLog(String.Format("REDIRECT TCP: {0}:{1} - {2}:{3} newPort < 0",
                                                new IPAddress(pIpHeader->Src).ToString(), Convert.ToString(htons(pTcpHeader->th_sport)),
                                                new IPAddress(pIpHeader->Dest).ToString(), Convert.ToString(htons(pTcpHeader->th_dport))),
                                                "HandlePacket", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                                        }
                                        pTcpHeader->th_dport = htons(myNewPort);

                                        // Both checksums are recomputed after the rewrite: the TCP
                                        // one covers the pseudo-header addresses and the IP one
                                        // covers the changed header.
                                        RecalculateTCPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                        RecalculateIPChecksum(ref pIpHeader);
                                        packetChanged = true;
                                    }
                                    break;
                                case ObjMngFirewall.ResultEnum.Allowed:
                                    break;
                            }

                            // For a client that is not logged in, an allowed reply from port 80
                            // heading into the WLAN range has its payload replaced by a 302
                            // response. That response points the browser at the login page.
                            if (!incoming && checkResult == ObjMngFirewall.ResultEnum.Allowed)
                            {
                                bool nowLoginHandling = (wlanAddressStart <= destIP) && (wlanAddressEnd >= destIP);
                                if (nowLoginHandling && pTcpHeader->th_sport == htons(80))
                                {
                                    // Lets try our logif and build a new response...
                                    DateTime dt = DateTime.Now.ToUniversalTime();
                                    // A fixed en-US culture keeps the day and month names in
                                    // English, as HTTP date headers expect.
                                    CultureInfo provider = new CultureInfo("en-US");
                                    String dateTimeGMT = dt.ToString("ddd, dd MMM yyyy HH:mm:ss", provider) + " GMT\r\n";
                                    string loginFilename = "";
                                    string currentIpAddress = new IPAddress(pIpHeader->Dest).ToString();
                                    // The page name comes from the GetWebsiteName callback for the
                                    // client's address.
                                    s_GetWebsiteName(currentIpAddress, WLANMain.SiteTypeEnum.Login, out loginFilename);
                                    StringBuilder sb = new StringBuilder();
                                    sb.Append("HTTP/1.0 ");
                                    sb.Append("302 " + "");
                                    sb.Append("Found\r\n");
                                    sb.Append("Transfer-Encoding: chunked\r\n");
                                    sb.Append("Location: https://ssl1.portalgate.example:443/" + loginFilename + "\r\n");
                                    sb.Append("Server: Microsoft-HTTAPI/2.0\r\n");
                                    sb.Append("Content-Length: 5\r\n");
                                    sb.Append("Date: ");
                                    sb.Append(dateTimeGMT);
                                    sb.Append("\r\n");

                                    sb.Append("5\r\n");
                                    sb.Append("Found\r\n");
                                    // Offset of the TCP payload: Ethernet header plus IP header
                                    // plus the TCP data offset, the high nibble of Off times 4;
                                    // headers without options give 14 + 20 + 20 = 54.
                                    int headerOffset = sizeof(ETHER_HEADER) + ((pIpHeader->IPLenVer & 0x0f) * 4) + ((pTcpHeader->Off >> 4) * 4);
                                    IntPtr payload = (IntPtr)packetHeader + headerOffset;
                                    byte[] bytes = Encoding.ASCII.GetBytes(sb.ToString());
                                    Marshal.Copy(bytes, 0, payload, bytes.Length);
                                    // The new frame length is the headers plus the ASCII response,
                                    // whose character count equals its byte count. It is returned
                                    // through out_packetBufferLength because StartGateway re-reads
                                    // the buffer and would otherwise lose it.
                                    packetBuffer.m_Length = ((UInt32)sizeof(ETHER_HEADER)) + ((uint)(pIpHeader->IPLenVer & 0x0f) * 4) + (UInt32)((pTcpHeader->Off >> 4) * 4) + (UInt32)sb.Length;
                                    out_packetBufferLength = packetBuffer.m_Length;
                                    // The IP total length leaves out the Ethernet header.
                                    pIpHeader->Len = htons((UInt16)((UInt32)(packetBuffer.m_Length) - sizeof(ETHER_HEADER)));

                                    pIpHeader->TTL = 128;
                                    RecalculateTCPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                    RecalculateIPChecksum(ref pIpHeader);
                                    packetChanged = true;

                                }
                            }
                        }

                        // Only traffic of logged-in clients that touches the WLAN range is
                        // counted; for TCP, packetLen is the frame length minus all three headers.
                        if (AutoLogoutActivated && incoming)
                        {
                            if (((wlanAddressStart <= destIP) && (wlanAddressEnd >= destIP)) || ((wlanAddressStart <= srcIP) && (wlanAddressEnd >= srcIP)))
                            {
                                int headerOffset = sizeof(ETHER_HEADER) + ((pIpHeader->IPLenVer & 0x0f) * 4) + ((pTcpHeader->Off >> 4) * 4);
                                packetLen = packetBuffer.m_Length - (uint)headerOffset;

                            }
                        }
                        #region TCP-NAT
                        // Outgoing through the provider, a SYN opens a NAT entry with the
                        // adapter's NAT address and goes through the MSS check. Later segments
                        // reuse the entry found by the four addresses and ports. Packets without
                        // an entry leave unchanged.
                        if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Provider && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                        {
                            CLGatewayHelperClasses.PortNatEntry entry = null;
                            if (pTcpHeader->Flags == NdisApiWrapper.NDISAPI.TCP_FLAG_SYN)
                            {
                                entry = s_TcpNatTable.Allocate(pIpHeader->Src, pTcpHeader->th_sport, pIpHeader->Dest, pTcpHeader->th_dport);
                                if (entry != null)
                                    entry.IPNat = adapter.NATIp;

                                CheckMTUCorrelation(ref packetBuffer, ref packetBufferPtr, ref pIpHeader, ref pTcpHeader);
                            }
                            else
                            {
                                entry = s_TcpNatTable.Find(pIpHeader->Src, pTcpHeader->th_sport, pIpHeader->Dest, pTcpHeader->th_dport);
                            }
                            if (entry != null)
                            {
                                pIpHeader->Src = entry.IPNat;
                                pTcpHeader->th_sport = htons(entry.NATPort);
                                // Packet has been Natted, recalculate tcpip checksums
                                RecalculateTCPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;                                
                            }
                        }
                        // Replies arriving on the provider are matched by their destination port,
                        // which is the NAT port. They are accepted only when they come from the
                        // host the entry was opened towards.
                        if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Provider && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_RECEIVE)
                        {
                            CLGatewayHelperClasses.PortNatEntry entry = s_TcpNatTable.Map(pTcpHeader->th_dport);
                            if ((entry != null) && (entry.IPDst == pIpHeader->Src))
                            {
                                pIpHeader->Dest = entry.IPSrc;
                                pTcpHeader->th_dport = htons(entry.SrcPort);
                                RecalculateTCPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        else if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Client && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                        {
                            // Packets leaving through the client adapter that answer a redirected
                            // connection get back the address and port the client originally
                            // addressed.
                            CLGatewayHelperClasses.CLTCPRedirectEntry entry = s_TCPRedirectNatTable.Map(pIpHeader->Dest, pTcpHeader->th_dport);
                            if (entry != null)
                            {
                                pIpHeader->Src = entry.IPOldDst;
                                pTcpHeader->th_sport = entry.PortOldDst;
                                RecalculateTCPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #region UDPHandling
                    // UDP
                    if (pIpHeader->P == (byte)ProtocolType.Udp)
                    {
                        // The UDP header sits at the same IHL offset; unlike TCP, UDP goes through
                        // the firewall even when LAN-internal.
                        UdpHeader* pUdpHeader = (UdpHeader*)((byte*)pIpHeader + ((pIpHeader->IPLenVer & 0x0f) * 4));
                        switch (RaldeZa.Firewall.ObjMngFirewall.CheckRules(htonl(pIpHeader->Src),
                                htons(pUdpHeader->th_sport), htonl(pIpHeader->Dest), htons(pUdpHeader->th_dport),
                                CLFirewallRule.ProtocolEnum.UDP, (incoming) ? ObjMngFirewall.RuleTypeEnum.LoggedInRule : ObjMngFirewall.RuleTypeEnum.NotLoggedInRule,
                                out tmpRule))
                        {
                            case ObjMngFirewall.ResultEnum.Blocked:
                                dropPacket = true;
                                return;
                            case ObjMngFirewall.ResultEnum.Redirected:
                                if (tmpRule != null)
                                {
                                    // Same port remapping as for TCP redirects: the offset inside
                                    // the rule's destination range is kept.
                                    s_UDPRedirectNatTable.Allocate(pIpHeader->Src, pUdpHeader->th_sport, pIpHeader->Dest, pUdpHeader->th_dport);
                                    pIpHeader->Dest = htonl(tmpRule.RedirectIP);
                                    UInt16 myNewPort = (UInt16)(htons(pUdpHeader->th_dport) - tmpRule.DstPortStart + tmpRule.RedirectPortFrom);
                                    pUdpHeader->th_dport = htons(myNewPort);

                                    RecalculateUDPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                    RecalculateIPChecksum(ref pIpHeader);
                                    packetChanged = true;
                                }
                                break;
                            case ObjMngFirewall.ResultEnum.Allowed:
                                break;
                        }

                        // DNS
                        if ((CLGateway.s_DNSip != (uint)IPAddress.Any.Address) && 
                            (CLGateway.s_DNSip != (uint)IPAddress.None.Address))
                        {
                            // Client DNS queries to port 53 are sent on to s_DNSip, and the
                            // address the client asked is remembered in adapter.localDNS. Replies
                            // from port 53 going back to the client get that address restored as
                            // their source.
                            if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Client && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_RECEIVE
                                && NdisApiWrapper.NetConvert.ntohs(pUdpHeader->th_dport) == (ushort)53)
                            {
                                // incoming packet with destination port 53 to the DNS server
                                adapter.localDNS = pIpHeader->Dest;
                                pIpHeader->Dest = CLGateway.s_DNSip;
                                RecalculateUDPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                            if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Client && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND
                                && NdisApiWrapper.NetConvert.ntohs(pUdpHeader->th_sport) == (ushort)53)
                            {
                                // outgoing packet with source port 53 from the DNS server
                                pIpHeader->Src = adapter.localDNS;
                                RecalculateUDPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }           
                        if (AutoLogoutActivated && incoming)
                        {
                            if (((wlanAddressStart <= destIP) && (wlanAddressEnd >= destIP)) || ((wlanAddressStart <= srcIP) && (wlanAddressEnd >= srcIP)))
                            {
                                // For UDP the count excludes only the Ethernet and IP headers, so
                                // the 8-byte UDP header is included in packetLen.
                                int headerOffset = sizeof(ETHER_HEADER) + ((pIpHeader->IPLenVer & 0x0f) * 4);
                                packetLen = packetBuffer.m_Length - (uint)headerOffset;
                            }
                        }

                        #region UDP-NAT
                        // UDP has no SYN, so the first outgoing datagram for an address and port
                        // pair allocates the NAT entry and later ones find it.
                        if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Provider && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                        {
                            CLGatewayHelperClasses.PortNatEntry entry = s_UdpNatTable.Find(pIpHeader->Src, pUdpHeader->th_sport, pIpHeader->Dest, pUdpHeader->th_dport);
                            if (entry == null)
                            {
                                entry = s_UdpNatTable.Allocate(pIpHeader->Src, pUdpHeader->th_sport, pIpHeader->Dest, pUdpHeader->th_dport);
                                if (entry != null)
                                    entry.IPNat = adapter.NATIp;
                            }

                            if (entry != null)
                            {
                                pIpHeader->Src = entry.IPNat;
                                pUdpHeader->th_sport = htons(entry.NATPort);
                                // Packet has been Natted, recalculate tcpip checksums
                                RecalculateUDPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Provider && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_RECEIVE)
                        {
                            // Reply matching as for TCP: the NAT port selects the entry and the
                            // remote host must be the one it was opened towards.
                            CLGatewayHelperClasses.PortNatEntry entry = s_UdpNatTable.Map(pUdpHeader->th_dport);
                            if ((entry != null) && (entry.IPDst == pIpHeader->Src))
                            {
                                pIpHeader->Dest = entry.IPSrc;
                                pUdpHeader->th_dport = NetConvert.ntohs(entry.SrcPort);
                                RecalculateUDPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        else if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Client && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                        {
                            // Replies to redirected datagrams take their original address and port
                            // from the UDP redirect table.
                            CLGatewayHelperClasses.CLTCPRedirectEntry entry = s_UDPRedirectNatTable.Map(pIpHeader->Dest, pUdpHeader->th_dport);
                            if (entry != null)
                            {
                                pIpHeader->Src = entry.IPOldDst;
                                pUdpHeader->th_sport = entry.PortOldDst;
                                RecalculateUDPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        #endregion
                    }
                    #endregion

                    #region ICMPHandling
                    // ICMP
                    if (pIpHeader->P == (byte)ProtocolType.Icmp)
                    {
                        // ICMP has no ports: the firewall gets 0 for both, and the id field takes
                        // the place of a port in the NAT and redirect tables.
                        NdisApiDeclaration.icmphdr* pIcmpHeader = (NdisApiDeclaration.icmphdr*)((byte*)pIpHeader + ((pIpHeader->IPLenVer & 0x0f) * 4));

                        switch (RaldeZa.Firewall.ObjMngFirewall.CheckRules(htonl(pIpHeader->Src),
                                (UInt16)0, htonl(pIpHeader->Dest), (UInt16)0,
                                CLFirewallRule.ProtocolEnum.ICMP, (incoming) ? ObjMngFirewall.RuleTypeEnum.LoggedInRule : ObjMngFirewall.RuleTypeEnum.NotLoggedInRule,
                                out tmpRule))
                        {
                            case ObjMngFirewall.ResultEnum.Blocked:
                                dropPacket = true;
                                return;
                            case ObjMngFirewall.ResultEnum.Redirected:
                                if (tmpRule != null)
                                {
                                    // ICMP redirects change only the destination address; the id
                                    // stays as it is.
                                    s_ICMPRedirectNatTable.Allocate(pIpHeader->Src, pIpHeader->Dest, pIcmpHeader->id);
                                    pIpHeader->Dest = htonl(tmpRule.RedirectIP);

                                    RecalculateICMPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                    RecalculateIPChecksum(ref pIpHeader);
                                    packetChanged = true;
                                }
                                break;
                            case ObjMngFirewall.ResultEnum.Allowed:
                                break;
                        }

                        // Outgoing ICMP on the provider is translated by source address and id,
                        // with the id replaced by the entry's m_usNATIcmpId.
                        if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Provider && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                        {
                            CLGatewayHelperClasses.CIcmpNATEntry entry = s_IcmpNatTable.Find(pIpHeader->Src, pIpHeader->Dest, pIcmpHeader->id);
                            if (entry == null)
                            {
                                entry = s_IcmpNatTable.Allocate(pIpHeader->Src, pIpHeader->Dest, pIcmpHeader->id);
                                if (entry != null)
                                    entry.IPNat = adapter.NATIp;
                            }

                            if (entry != null)
                            {
                                pIpHeader->Src = entry.IPNat;
                                pIcmpHeader->id = htons(entry.m_usNATIcmpId);
                                // Packet has been Natted, recalculate tcpip checksums
                                RecalculateICMPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        else if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Provider && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_RECEIVE)
                        {
                            // Incoming ICMP is mapped back by NAT id and accepted only from the
                            // original remote host; the original id and destination are restored.
                            CLGatewayHelperClasses.CIcmpNATEntry entry = s_IcmpNatTable.Map(pIcmpHeader->id);
                            if ((entry != null) && (entry.IPDst == pIpHeader->Src))
                            {
                                pIpHeader->Dest = entry.IPSrc;
                                pIcmpHeader->id = htons(entry.m_usIcmpId);
                                RecalculateICMPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                        else if (adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Client && packetBuffer.m_dwDeviceFlags == NdisApiWrapper.NDISAPI.PACKET_FLAG_ON_SEND)
                        {
                            // Map returns the original destination of a redirected exchange, or 0
                            // when no redirect matches.
                            uint oldSrc = s_ICMPRedirectNatTable.Map(pIpHeader->Dest, pIcmpHeader->id);
                            if (oldSrc != 0)
                            {
                                pIpHeader->Src = oldSrc;
                                RecalculateICMPChecksum(ref packetBuffer, ref packetBufferPtr, out posToSetToZero);
                                RecalculateIPChecksum(ref pIpHeader);
                                packetChanged = true;
                            }
                        }
                    }
                    #endregion               

                    // Adds packetLen to the current minute's bucket for the client address. When a
                    // logged-in client sends through the client adapter, the key is its original
                    // source address, which htonl turns back into raw header order. Otherwise it
                    // is the destination as it stands after any rewrite.
                    if (AutoLogoutActivated && incoming && (packetLen > 0))
                    {
                        DateTime time = RemoveSecondsFromDateTime(System.DateTime.Now);
                        lock(TrafficCountList)
                        {
                            if (!TrafficCountList.ContainsKey(time))
                            {
                                TrafficCountList.Add(time, new SortedList<uint, ulong>());
                            }
                            UInt32 clientIP = isSourceLogged && adapter.NatState == CLGateway.AdapterClass.NatStateEnum.Client ? htonl(srcIP) : pIpHeader->Dest;
                            if (!TrafficCountList[time].ContainsKey(clientIP))
                            {
                                TrafficCountList[time].Add(clientIP, (UInt64)packetLen);
                            }
                            else
                            {
                                TrafficCountList[time][clientIP] += (UInt64)packetLen;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the packet continues with the outputs that were set
                // before the failure.
                Syslog.Instance.AddEntry("HandlePacket - " + ex.Message);
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "HandlePacket", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }
        }

        /// <summary>
        /// Deletes every minute bucket earlier than refDate, while one exactly at refDate is kept.
        /// Keys are collected first because a SortedList can't be changed while it is being
        /// enumerated.
        /// </summary>
        public static void RemoveOldTrafficCount(DateTime refDate)
        {
            List<DateTime> removeList = new List<DateTime>();
            lock (TrafficCountList)
            {
                foreach (KeyValuePair<DateTime, SortedList<uint, ulong>> keyValue in TrafficCountList)
                {
                    if (keyValue.Key.CompareTo(refDate) == -1)
                        removeList.Add(keyValue.Key);
                }
                foreach (DateTime key in removeList)
                {
                    TrafficCountList.Remove(key);
                }
            }
        }



        /// <summary>
        /// Builds an HTML page that refreshes at once to the login page for the client address. It
        /// shows a wait message in German for DE or in English for EN, and no message for other
        /// codes.
        /// </summary>
        private static string GetLoginPageHTMLCode(string ip)
        {
            string tmpFilePath;
            s_GetWebsiteName(ip, WLANMain.SiteTypeEnum.Login, out tmpFilePath);

            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("<html>\r\n");
            stringBuilder.Append("<head>\r\n");
            stringBuilder.Append("<title>GalviTro WLAN</title>\r\n");
            stringBuilder.Append("<META HTTP-EQUIV=\"cache-control\" CONTENT=\"no-cache\">\r\n");
            stringBuilder.Append("<META HTTP-EQUIV=\"pragma\" CONTENT=\"no-cache\">\r\n");
            stringBuilder.Append("<META HTTP-EQUIV=\"expires\" CONTENT=\"0\">\r\n");
            stringBuilder.Append("<META HTTP-EQUIV=\"Refresh\" CONTENT=\"0;URL=https://ssl1.portalgate.example:443/" + tmpFilePath + "\">\r\n");
            stringBuilder.Append("</head>\r\n");
            stringBuilder.Append("<BODY>\r\n");

            string languageId = s_GetLanguageIDForIP(ip);
            if (languageId != null)
            {
                if (languageId == "DE")
                {
                    stringBuilder.Append("<H3>Sie werden umgeleitet. Bitte warten ...</H3>\r\n");
                }
                else if (languageId == "EN")
                {
                    stringBuilder.Append("<H3>Redirecting. Please wait ...</H3>\r\n");
                }
            }
            stringBuilder.Append("</BODY>\r\n");
            stringBuilder.Append("</html>");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Maps a page type to its file name, optionally under a folder named after the client's
        /// language code. Without the folder, fileName is null and += treats it as empty, giving
        /// login_username.html; with EN it becomes EN/login_username.html. Undefined, ErrorPage and
        /// unknown values all give error.html.
        /// </summary>
        private static String GetHTMLFileName(String ipAddress, CLHttpsWebServer.HTMLFileTypeEnum htmlFileType, Boolean includeLanguageFolder)
        {
            String fileName = null;
            if (includeLanguageFolder)
            {
                fileName = s_GetLanguageIDForIP(ipAddress) + "/";
            }
            switch (htmlFileType)
            {
                case CLHttpsWebServer.HTMLFileTypeEnum.Undefined:
                    fileName += "error.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserNameLoginCode:
                    fileName += "login_logincode_username.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginPageUserName:
                    fileName += "login_username.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginPageLoginCode:
                    fileName += "login_logincode.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginSuccessPage:
                    fileName += "login_success.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginAlreadyLoggedInPage:
                    fileName += "already_loggedin.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.TermsAndConditions:
                    fileName += "terms.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LoginErrorPage:
                    fileName += "login_error.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.LogoutSuccessPage:
                    fileName += "logout_success.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.CreditPage:
                    fileName += "credit.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.ChangePassword:
                    fileName += "changepassword.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.ChangePasswordSuccessfull:
                    fileName += "changepassword_successfull.html";
                    break;
                case CLHttpsWebServer.HTMLFileTypeEnum.ErrorPage:
                default:
                    fileName += "error.html";
                    break;
            }

            return fileName;
        }

        /// <summary>
        /// Internet checksum of the IP header: zero the field, add the header as big-endian 16-bit
        /// words, fold carries into the low 16 bits and complement. Example: a raw sum of 0x1A2B3
        /// folds to 0xA2B3 + 0x1 = 0xA2B4, whose complement is 0x5D4B.
        /// </summary>
        unsafe private static void RecalculateIPChecksum(ref IPHeader* pIpHeader)
        {
            UInt16 word16;

            // Keep a running total of the checksum
            UInt32 sum = 0;

            // Set the checksum to 0
            pIpHeader->Sum = 0;

            // How much data is the ip header
            int headerLen = (pIpHeader->IPLenVer & 0x0f) * 4;

            byte[] tmpBuffer = new byte[headerLen];
            // A managed copy of the header is summed; its length comes from IHL, so a 20-byte
            // header gives ten words.
            Marshal.Copy((IntPtr)pIpHeader, tmpBuffer, 0, tmpBuffer.Length);
            // Loop through
            for (UInt32 i = 0; i < headerLen; i += 2)
            {
                // Bytes are combined high byte first, so the sum is in network order and is
                // converted with htons before being stored.
                word16 = (UInt16)((tmpBuffer[i] << 8) & 0xFF00);

                word16 += (UInt16)(tmpBuffer[i + 1] & 0xFF);

                sum += (UInt32)word16;
            }

            // Wrap around high order bits
            while ((sum >> 16) != 0)
                sum = (sum & 0xFFFF) + (sum >> 16);

            // One's compliment
            sum = ~sum;

            // set final value
            pIpHeader->Sum = htons((ushort)sum);
        }

        /// <summary>
        /// Recomputes the UDP checksum over header and data plus the IPv4 pseudo-header: source,
        /// destination, protocol 17 and UDP length. It locates the headers itself from
        /// packetBufferPtr and leaves non-UDP packets unchanged. For an odd length it pads with a
        /// zero byte and returns that byte's index in m_IBuffer through posToSetTozero.
        /// </summary>
        unsafe private static void RecalculateUDPChecksum(ref INTERMEDIATE_BUFFER packetBuffer, ref IntPtr packetBufferPtr, out Int32 posToSetTozero)
        {            
            posToSetTozero = 0;
            try
            {
                ushort myCorrectIPPacketSizeCorrection = 0;
                UInt32 word16;
                int myLen;
                byte[] tmpBuffer;

                // Keep a running total of the checksum
                UInt32 sum = 0;                

                IPHeader* pIpHeader = (IPHeader*)((byte*)packetBufferPtr + Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_IBuffer").ToInt32() + sizeof(NdisApiWrapper.ETHER_HEADER));
                if (pIpHeader->P != (byte)ProtocolType.Udp)
                    return;
                // lets get our pointer on our new UDP header
                NdisApiWrapper.UdpHeader* pUdpHeader = (UdpHeader*)((byte*)pIpHeader + ((pIpHeader->IPLenVer & 0x0f) * 4));

                int myIpPacketLengthPayload = 0;

                // The UDP length is the IP total length minus the IP header, so 61 - 20 = 41.
                myIpPacketLengthPayload = NetConvert.ntohs(pIpHeader->Len) - ((pIpHeader->IPLenVer & 0x0f) * 4);

                // An odd length gets one zero byte to complete the last word, so 41 bytes are
                // summed as 42.
                if ((myIpPacketLengthPayload) / 2 * 2 != (myIpPacketLengthPayload))
                {
                    myCorrectIPPacketSizeCorrection = 1;
                    posToSetTozero = myIpPacketLengthPayload + ((pIpHeader->IPLenVer & 0x0f) * 4) + Marshal.SizeOf(typeof(ETHER_HEADER));
                    // This zeroes only the managed copy; StartGateway repeats it after re-reading
                    // the buffer so the sent bytes match.
                    packetBuffer.m_IBuffer[posToSetTozero] = 0;
                }

                // Set the checksum to 0
                pUdpHeader->th_sum = 0;

                // How much data is the udp header + payload

                myLen = myIpPacketLengthPayload + myCorrectIPPacketSizeCorrection;

                tmpBuffer = new byte[myLen];
                // Copies the bytes from the unmanaged packet; with padding, the extra byte is
                // whatever follows the packet, which is why it is forced to zero next.
                Marshal.Copy((IntPtr)pUdpHeader, tmpBuffer, 0, tmpBuffer.Length);

                if (myCorrectIPPacketSizeCorrection == 1)
                {
                    tmpBuffer[tmpBuffer.Length - 1] = 0; // Angehängtes E bit entfernen!
                }

                // Loop through

                for (UInt32 i = 0; i < myLen; i += 2)
                {
                    word16 = (UInt32)((tmpBuffer[i] << 8) & 0xFF00);
                    word16 += (UInt32)(tmpBuffer[i + 1] & 0xFF);

                    sum += word16;
                }

                #region Source Pseudo Header
                {
                    byte[] ipSrcAdd = new IPAddress(pIpHeader->Src).GetAddressBytes();
                    UInt32 convUshort;
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipSrcAdd[1] << 8;
                    convUshort += (uint)ipSrcAdd[0];
                    UInt32 chksumOctetsV0 = ntohs((ushort)convUshort);
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipSrcAdd[3] << 8;
                    convUshort += (uint)ipSrcAdd[2];
                    UInt32 chksumOctetsV1 = ntohs((ushort)convUshort);
                    sum = sum + chksumOctetsV0 + chksumOctetsV1;
                }
                #endregion

                #region Dest Pseudo Header
                {
                    byte[] ipDestAdd = new IPAddress(pIpHeader->Dest).GetAddressBytes();
                    UInt32 convUshort;
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipDestAdd[1] << 8;
                    convUshort += (uint)ipDestAdd[0];
                    UInt32 chksumOctetsV0 = ntohs((ushort)convUshort);
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipDestAdd[3] << 8;
                    convUshort += (uint)ipDestAdd[2];
                    UInt32 chksumOctetsV1 = ntohs((ushort)convUshort);
                    sum = sum + chksumOctetsV0 + chksumOctetsV1;
                }
                #endregion

                // Protocol 17 plus the UDP length complete the pseudo-header before the carries
                // are folded.
                sum = sum + 17 + (UInt16)myIpPacketLengthPayload; // protocol and length of the pseudo header

                // Wrap around high order bits
                while ((sum >> 16) != 0)
                    sum = (sum & 0xFFFF) + (sum >> 16);

                // One's compliment
                sum = ~sum;
                // set final value
                pUdpHeader->th_sum = htons((ushort)sum);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The ICMP checksum covers only the ICMP message, so no pseudo-header is added; padding of
        /// odd lengths and the posToSetTozero result work as in RecalculateUDPChecksum.
        /// </summary>
        unsafe private static void RecalculateICMPChecksum(ref INTERMEDIATE_BUFFER packetBuffer, ref IntPtr packetBufferPtr, out Int32 posToSetTozero)
        {
            posToSetTozero = 0;
            try
            {
                ushort myCorrectIPPacketSizeCorrection = 0;
                UInt32 word16;
                int myLen;
                byte[] tmpBuffer;
                UInt32 sum = 0;      

                IPHeader* pIpHeader = (IPHeader*)((byte*)packetBufferPtr + Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_IBuffer").ToInt32() + sizeof(NdisApiWrapper.ETHER_HEADER));
                if (pIpHeader->P != (byte)ProtocolType.Icmp)
                    return;
                NdisApiDeclaration.icmphdr* pIcmpHeader = (NdisApiDeclaration.icmphdr*)((byte*)pIpHeader + ((pIpHeader->IPLenVer & 0x0f) * 4));

                // The message length is the IP total length minus the IP header, the same way the
                // UDP and TCP lengths are found.
                var myIpPacketLengthPayload = NetConvert.ntohs(pIpHeader->Len) - ((pIpHeader->IPLenVer & 0x0f) * 4);

                if ((myIpPacketLengthPayload) / 2 * 2 != (myIpPacketLengthPayload)) 
                {
                    myCorrectIPPacketSizeCorrection = 1;
                    posToSetTozero = myIpPacketLengthPayload + ((pIpHeader->IPLenVer & 0x0f) * 4) + Marshal.SizeOf(typeof(ETHER_HEADER));
                    packetBuffer.m_IBuffer[posToSetTozero] = 0;
                }

                pIcmpHeader->checksum = 0;

                myLen = myIpPacketLengthPayload + myCorrectIPPacketSizeCorrection;

                tmpBuffer = new byte[myLen];
                Marshal.Copy((IntPtr)pIcmpHeader, tmpBuffer, 0, tmpBuffer.Length);

                if (myCorrectIPPacketSizeCorrection == 1)
                {
                    tmpBuffer[tmpBuffer.Length - 1] = 0; // Angehängtes E bit entfernen!
                }

                for (UInt32 i = 0; i < myLen; i += 2)
                {
                    word16 = (UInt32)((tmpBuffer[i] << 8) & 0xFF00);
                    word16 += (UInt32)(tmpBuffer[i + 1] & 0xFF);

                    sum += word16;
                }

                while ((sum >> 16) != 0)
                    sum = (sum & 0xFFFF) + (sum >> 16);

                // One's compliment
                sum = ~sum;
                // set final value
                pIcmpHeader->checksum = htons((ushort)sum);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same steps as RecalculateUDPChecksum, with the TCP header and protocol 6 in the
        /// pseudo-header; the TCP length is again the IP total length minus the IP header.
        /// </summary>
        unsafe private static void RecalculateTCPChecksum(ref INTERMEDIATE_BUFFER packetBuffer, ref IntPtr packetBufferPtr, out Int32 posToSetTozero)
        {
            posToSetTozero = 0;
            try
            {
                ushort myCorrectIPPacketSizeCorrection = 0;
                UInt32 word16;
                int myLen;
                byte[] tmpBuffer;
                UInt32 sum = 0;

                IPHeader* pIpHeader = (IPHeader*)((byte*)packetBufferPtr + Marshal.OffsetOf(typeof(INTERMEDIATE_BUFFER), "m_IBuffer").ToInt32() + sizeof(NdisApiWrapper.ETHER_HEADER));
                if (pIpHeader->P != (byte)ProtocolType.Tcp)
                    return;
                TcpHeader* pTcpHeader = (TcpHeader*)((byte*)pIpHeader + ((pIpHeader->IPLenVer & 0x0f) * 4));

                var myIpPacketLengthPayload = NetConvert.ntohs(pIpHeader->Len) - ((pIpHeader->IPLenVer & 0x0f) * 4);

                if ((myIpPacketLengthPayload) / 2 * 2 != (myIpPacketLengthPayload)) 
                {
                    myCorrectIPPacketSizeCorrection = 1;
                    posToSetTozero = myIpPacketLengthPayload + ((pIpHeader->IPLenVer & 0x0f) * 4) + Marshal.SizeOf(typeof(ETHER_HEADER));
                    packetBuffer.m_IBuffer[posToSetTozero] = 0;
                }

                pTcpHeader->CheckSum = 0;

                myLen = myIpPacketLengthPayload + myCorrectIPPacketSizeCorrection;

                tmpBuffer = new byte[myLen];
                Marshal.Copy((IntPtr)pTcpHeader, tmpBuffer, 0, tmpBuffer.Length);

                if (myCorrectIPPacketSizeCorrection == 1)
                {
                    tmpBuffer[tmpBuffer.Length - 1] = 0; // Angehängtes E bit entfernen!
                }

                for (UInt32 i = 0; i < myLen; i += 2)
                {
                    word16 = (UInt32)((tmpBuffer[i] << 8) & 0xFF00);
                    word16 += (UInt32)(tmpBuffer[i + 1] & 0xFF);
                    sum += word16;
                }

                #region Source Pseudo Header
                {
                    byte[] ipSrcAdd = new IPAddress(pIpHeader->Src).GetAddressBytes();
                    UInt32 convUshort;
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipSrcAdd[1] << 8;
                    convUshort += (uint)ipSrcAdd[0];
                    UInt32 chksumOctetsV0 = ntohs((ushort)convUshort);
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipSrcAdd[3] << 8;
                    convUshort += (uint)ipSrcAdd[2];
                    UInt32 chksumOctetsV1 = ntohs((ushort)convUshort);
                    sum = sum + chksumOctetsV0 + chksumOctetsV1;
                }
                #endregion

                #region Dest Pseudo Header
                {
                    byte[] ipDestAdd = new IPAddress(pIpHeader->Dest).GetAddressBytes();
                    UInt32 convUshort;
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipDestAdd[1] << 8;
                    convUshort += (uint)ipDestAdd[0];
                    UInt32 chksumOctetsV0 = ntohs((ushort)convUshort);
                    // We reverse byteorder of Addressvalues
                    convUshort = (uint)ipDestAdd[3] << 8;
                    convUshort += (uint)ipDestAdd[2];
                    UInt32 chksumOctetsV1 = ntohs((ushort)convUshort);
                    sum = sum + chksumOctetsV0 + chksumOctetsV1;

                }
                #endregion

                sum = sum + 6 + (UInt16)myIpPacketLengthPayload; // protocol and length of the pseudo header

                // Wrap around high order bits
                while ((sum >> 16) != 0)
                    sum = (sum & 0xFFFF) + (sum >> 16);
                // One's compliment
                sum = ~sum;
                // set final value
                pTcpHeader->CheckSum = htons((ushort)sum);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Called for outgoing SYNs on the provider. Because StartGateway requires equal MTUs, the
        /// first test returns at once under that rule. Otherwise, a header without options gets an
        /// MSS option of kind 2 and length 4, and any other header is only logged.
        /// </summary>
        unsafe private static void CheckMTUCorrelation(ref INTERMEDIATE_BUFFER packetBuffer, ref IntPtr packetBufferPtr, ref IPHeader* ipHeader, ref TcpHeader* tcpHeader)
        {
            // Is our provider MTU smaller than the Client-MTU? If yes, we add a TCP Option MAX-MTU = custom_MTU, overwriting the original MSS if present.

            // This function needs adjustments when we wan't to use it in a ethernet-based environment. This impl assumes the use of a WLAN.

            if (s_ProviderMTU >= s_ClientMTU)
                return;
            // If there are no TCP options present we can add our mss flag super easy :)
            if (tcpHeader->Off == 5)
            {
                NdisApiDeclaration.mss_tcp_options* temp_mss_tcp_options_ptr = (NdisApiDeclaration.mss_tcp_options*)((byte*)tcpHeader + Marshal.SizeOf(typeof(NdisApiDeclaration.mss_tcp_options)));
                temp_mss_tcp_options_ptr->mss_type = 2;
                temp_mss_tcp_options_ptr->option_length = 4;
                temp_mss_tcp_options_ptr->mss_value = NdisApiWrapper.NetConvert.ntohs((ushort)(s_ProviderMTU - sizeof(IPHeader)));
                tcpHeader->Off += (byte)(sizeof(NdisApiDeclaration.mss_tcp_options) / 4);
                ipHeader->IPLenVer = (byte)ntohs((ushort)(ntohs(ipHeader->IPLenVer) + sizeof(NdisApiDeclaration.mss_tcp_options)));
                packetBuffer.m_Length += (uint)sizeof(NdisApiDeclaration.mss_tcp_options);
            }
            else
            {
                Syslog.Instance.AddEntry("CheckMTUCorrelation - entering WHILE");
                Logwriter.CLLogwriter.getInstance().WriteLog("Entering WHILE", "CheckMTUCorrelation", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }
        }

        /// <summary>
        /// Formats a MAC as six upper-case hex pairs joined by colons, such as 00:1A:2B:3C:4D:5E.
        /// </summary>
        private static String EtherAddrToString(EtherAddr add)
        {
            return add.b1.ToString("X2") + ":" + add.b2.ToString("X2") + ":" + add.b3.ToString("X2") + ":" +
                   add.b4.ToString("X2") + ":" + add.b5.ToString("X2") + ":" + add.b6.ToString("X2");
        }

        /// <summary>
        /// Same format for a byte array; anything other than exactly six bytes, null included,
        /// gives null.
        /// </summary>
        public static String EtherAddrToString(byte[] addr)
        {
            if (addr == null || addr.Length != 6)
                return null;

            return addr[0].ToString("X2") + ":" + addr[1].ToString("X2") + ":" + addr[2].ToString("X2") + ":" +
                   addr[3].ToString("X2") + ":" + addr[4].ToString("X2") + ":" + addr[5].ToString("X2");
        }

        /// <summary>
        /// Lists every TCP/IP-bound adapter the driver reports and marks those matching the
        /// configured MACs. With no LAN adapter name the MAC alone decides; otherwise MAC and
        /// adapter name must both match. The WLAN test runs first, so an adapter matching both MACs
        /// becomes Client. Errors are logged and the list built so far is returned, so a failed
        /// query ends startup at the role check.
        /// </summary>
        private static List<AdapterClass> InitializeAdapters(IntPtr driverPtr, string macLAN, string macWLAN, string lanAdapterName, string wlanAdapterName)
        {
            List<AdapterClass> tmpList = new List<AdapterClass>();
            try
            {
                // Without a driver handle there is nothing to query, so the list stays empty.
                if (driverPtr == IntPtr.Zero)
                    return tmpList;

                TCP_AdapterList m_tcpAdapterList;
                m_tcpAdapterList = new TCP_AdapterList();
                GCHandle m_gch = GCHandle.Alloc(m_tcpAdapterList);
                m_gch.Free();

                // Controle if driver is loaded
                if (NdisApiWrapper.Ndisapi.IsDriverLoaded(driverPtr))
                {

                    if (!NdisApiWrapper.Ndisapi.GetTcpipBoundAdaptersInfo(driverPtr, ref m_tcpAdapterList))
                    {
                        Syslog.Instance.AddEntry("Can't get TCP/IP bound adapters info");
                        throw new ApplicationException("Can't get TCP/IP bound adapters info");
                    }
                    // Loop through array of adapters
                    for (int i = 0; i < m_tcpAdapterList.m_nAdapterCount; i++)
                    {
                        AdapterClass tmpAdapter = new AdapterClass
                        {
                            AdapterHandle = m_tcpAdapterList.m_nAdapterHandle[i],
                            AdapterName = m_tcpAdapterList.GetName(i),
                            InternalAdapterName = m_tcpAdapterList.GetInternalName(i),
                            MAC = m_tcpAdapterList.GetMacAddressStr(i),
                            MTU = m_tcpAdapterList.m_usMTU[i]
                        };

                        // Any non-zero medium value marks the adapter as dial-up.
                        tmpAdapter.IsDialUp = m_tcpAdapterList.m_nAdapterMediumList[i] != 0;

                        // get ip-information of adapter
                        tmpAdapter.InitIPInformation();

                        if (String.IsNullOrEmpty(lanAdapterName))
                        {
                            if (tmpAdapter.MAC == macWLAN)
                            {
                                Logwriter.CLLogwriter.getInstance().WriteLog("Client MAC: " + macWLAN
                                    , "InitAdapters", Logwriter.CLLogwriter.LogFileType.DebugLog);

                                tmpAdapter.NatState = AdapterClass.NatStateEnum.Client;
                            }
                            else
                            {
                                if (tmpAdapter.MAC == macLAN)
                                {
                                    tmpAdapter.NatState = AdapterClass.NatStateEnum.Provider;
                                    // The NAT address is the first IPv4 address the system reports
                                    // for the provider's MAC, or 0 when it has none.
                                    tmpAdapter.NATIp = (UInt32)CLGateway.GetIPAddress(tmpAdapter.MAC);
                                    Logwriter.CLLogwriter.getInstance().WriteLog("Provider MAC: " + macLAN
                                        , "InitAdapters", Logwriter.CLLogwriter.LogFileType.DebugLog);
                                    Logwriter.CLLogwriter.getInstance().WriteLog("Set Provider NAT IP:" + new System.Net.IPAddress(tmpAdapter.NATIp).ToString()
                                        , "InitAdapters", Logwriter.CLLogwriter.LogFileType.DebugLog);
                                }
                            }
                        }
                        else
                        {
                            if ((tmpAdapter.MAC == macWLAN) && (tmpAdapter.AdapterName == wlanAdapterName))
                            {
                                Logwriter.CLLogwriter.getInstance().WriteLog("Client MAC: " + macWLAN
                                    , "InitAdapters", Logwriter.CLLogwriter.LogFileType.DebugLog);

                                tmpAdapter.NatState = AdapterClass.NatStateEnum.Client;
                            }
                            else
                            {
                                if ((tmpAdapter.MAC == macLAN) && (tmpAdapter.AdapterName == lanAdapterName))
                                {
                                    tmpAdapter.NatState = AdapterClass.NatStateEnum.Provider;
                                    tmpAdapter.NATIp = (UInt32)CLGateway.GetIPAddress(tmpAdapter.MAC);
                                    Logwriter.CLLogwriter.getInstance().WriteLog("Provider MAC: " + macLAN
                                        , "InitAdapters", Logwriter.CLLogwriter.LogFileType.DebugLog);
                                    Logwriter.CLLogwriter.getInstance().WriteLog("Set Provider NAT IP:" + new System.Net.IPAddress(tmpAdapter.NATIp).ToString()
                                        , "InitAdapters", Logwriter.CLLogwriter.LogFileType.DebugLog);
                                }
                            }
                        }
                        // Every adapter is kept, including Undefined ones; StartGateway only wires
                        // up Client and Provider adapters.
                        tmpList.Add(tmpAdapter);
                    } // E# for (int i = 0; i < m_tcpAdapterList.m_nAdapterCount; i++)
                }
                return tmpList;
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "Gateway InitializeAdapters", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                return tmpList;
            }
        }

        /// <summary>
        /// Finds the interface whose PhysicalAddress.ToString() equals mac, which is upper-case hex
        /// without separators such as 001A2B3C4D5E. It returns that interface's first IPv4 unicast
        /// address as the raw IPAddress.Address value in header byte order, or 0 when nothing
        /// matches.
        /// </summary>
        private static long GetIPAddress(string mac)
        {
            foreach (System.Net.NetworkInformation.NetworkInterface item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.GetPhysicalAddress().ToString() == mac)
                {
                    foreach (System.Net.NetworkInformation.UnicastIPAddressInformation addr in item.GetIPProperties().UnicastAddresses)
                    {
                        if ((addr.Address.AddressFamily != AddressFamily.InterNetworkV6)
                            && (addr.Address.IsIPv6LinkLocal == false)
                            && (addr.Address.IsIPv6Multicast == false)
                            && (addr.Address.IsIPv6SiteLocal == false)
                            && (addr.Address.IsIPv6Teredo == false))
                        {
                            return addr.Address.Address;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Called when a client logs in or out. A login for an address already present keeps the
        /// MAC stored first, and a logout of an unknown address does nothing. Keys use the raw
        /// IPAddress.Address value so HandlePacket can look them up directly with header fields.
        /// Exceptions, such as a null address, are swallowed.
        /// </summary>
        public static void ChangeIPState(System.Net.IPAddress iPAddress, byte[] macAddress, IPStateEnum newIPState)
        {
            try
            {
                lock (s_LoggedInIPsLock)
                {
                    Logwriter.CLLogwriter.getInstance().WriteLog("ChangeIP State:" + iPAddress.ToString() + " State:" + newIPState.ToString()
                        , "ChangeIPState", Logwriter.CLLogwriter.LogFileType.DebugLog);
                    if (newIPState == IPStateEnum.LoggedIn)
                    {
                        if (!s_LoggedInIPs.ContainsKey((UInt32)iPAddress.Address))
                        {
                            s_LoggedInIPs.Add((UInt32)iPAddress.Address, macAddress);
                        }
                    }
                    else
                    {
                        if (newIPState == IPStateEnum.LoggedOut)
                        {
                            if (s_LoggedInIPs.ContainsKey((UInt32)iPAddress.Address))
                            {
                                s_LoggedInIPs.Remove((UInt32)iPAddress.Address);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Truncates to the minute and keeps the date, so 14:37:52.3 becomes 14:37:00 and every
        /// packet of one minute shares a TrafficCountList key.
        /// </summary>
        private static DateTime RemoveSecondsFromDateTime(DateTime dateTime)
        {
            DateTime tmpDT = dateTime.Date;
            tmpDT = tmpDT.AddHours(dateTime.Hour);
            tmpDT = tmpDT.AddMinutes(dateTime.Minute);
            return tmpDT;
        }

        /// <summary>
        /// Replaces the free-MAC set: the provider adapter MAC is always added first, a null list
        /// leaves only that entry, and null or duplicate entries are skipped. HandlePacket takes
        /// the same lock, so it does not read the set while it is being rebuilt.
        /// </summary>
        public static void SetFreeMacs(List<PhysicalAddress> list)
        {
            PhysicalAddress tmpMac = null;
            try
            {
                lock (s_FreeMacsLock)
                {
                    s_FreeMacs.Clear();
                    s_FreeMacs.Add(s_LocalLANAdapterMACAddress, true);
                    if (list == null)
                        return;
                    foreach (PhysicalAddress mac in list)
                    {
                        if (mac != null)
                        {
                            tmpMac = mac;
                            if (!s_FreeMacs.ContainsKey(tmpMac.ToArray()))
                                s_FreeMacs.Add(tmpMac.ToArray(), true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "SetFreeMacs", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }
        }

        #endregion Methods
       

    }
}
