/*
 * Runs a DNS server for hotspot clients. It answers each query either from a resolver callback
 * supplied by the host or by forwarding it to upstream DNS servers. Initialize stores the
 * callback, the listening address and the upstream choice, which is either a fixed server or the
 * DNS servers of the interface that owns the LAN address. Start rebuilds the upstream client if
 * Stop cleared it, binds port 53 and hands queries to ProcessQuery. Answers go back with short
 * TTLs, and replies for the listed connection-test host names feed their addresses to the
 * firewall's free-website list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ARSoft.Tools.Net.Dns;
using System.Threading;

namespace RaldeZa
{
    public class CLDNSServer
    {
        /// <summary>
        /// Maps a queried name and the asking client to an address. A null out value means the name
        /// is forwarded upstream instead.
        /// </summary>
        public delegate void ResolveDNSQuery(string domain, IPAddress clientIP, out IPAddress ip);
        public delegate void StartedEventHandler(object sender, EventArgs e);
        public event StartedEventHandler Started;
        private void OnStarted()
        {
            if (Started != null) Started(this, new EventArgs());
        }
        public delegate void StoppedEventHandler(object sender, EventArgs e);

        public event StoppedEventHandler Stopped;
        private void OnStopped()
        {
            if (Stopped != null) Stopped(this, new EventArgs());
        }
        // class logic ------------------------------------------------
        private ResolveDNSQuery m_ResolveDNSQuery;

        /// <summary>
        /// Upper-cased host names whose upstream answers are captured. CNAME targets seen in those
        /// answers are appended at run time, so the list grows while the server runs.
        /// </summary>
        private List<string> m_CaptiveWebSites = new List<string>();

        /// <summary>
        /// Created lazily by Instance. The constructor is public as well, so other instances can
        /// also exist.
        /// </summary>
        private static CLDNSServer s_Instance;

        /// <summary>
        /// Upstream resolver. Initialize replaces it, Stop sets it to null and Start rebuilds it.
        /// </summary>
        private DnsClient m_DNSClient = DnsClient.Default;
        private DnsServer m_DNSServer;

        private IPAddress m_ListeningIPAdress = IPAddress.Any;
        private bool m_FilterIsSwitchedOff;
        private string m_LastFilterTimeCheck;
        private string m_LocalIPAdress;
        private string m_LocalAdress = null;
        private string m_LanIPAddress = null;

        /// <summary>
        /// Fixed upstream server chosen by the caller, or null to use the LAN interface's DNS
        /// servers. Start reads it again when it rebuilds the client.
        /// </summary>
        public IPAddress CurrentDNSServerAddress = null;
        /// <summary>
        /// Alternative upstream servers. While this is null, GetStandardDNSIPsCount returns 0 and
        /// the forwarding loop bound is 1.
        /// </summary>
        private List<IPAddress> m_StandardDNSIPs = null;
        private int m_NextStandardDNSIPIndex = 0;

        public static CLDNSServer Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new CLDNSServer();

                return s_Instance;
            }
        }

        /// <summary>
        /// Listens on all addresses until Initialize supplies one. Initialize reads the local
        /// address and host name again.
        /// </summary>
        public CLDNSServer()
        {
            m_ListeningIPAdress = IPAddress.Any;
            m_LocalIPAdress = GetLocalIPAdress();
            m_LocalAdress = Dns.GetHostName();
        }

        /// <summary>
        /// Initialize the DNSServer
        /// </summary>
        /// <param name="listeningIPAdress"></param>
        /// <param name="userDefinedDNSServer"></param>
        /// <param name="resolveDNSQuery"></param>
        public void Initialize(IPAddress listeningIPAdress, IPAddress userDefinedDNSServer, ResolveDNSQuery resolveDNSQuery, string lanIPAddress)
        {
            // Must run before Start so queries use the caller's resolver and listening address.
            // Without it the server listens on all addresses and has no callback.
            m_ResolveDNSQuery = resolveDNSQuery;
            m_ListeningIPAdress = listeningIPAdress;
            m_LocalIPAdress = GetLocalIPAdress();
            m_LocalAdress = Dns.GetHostName();
            this.CurrentDNSServerAddress = userDefinedDNSServer;
            m_LanIPAddress = lanIPAddress;

            // A user-defined server takes priority. Otherwise the upstream list comes from the
            // interface whose IPv4 address equals lanIPAddress.
            if (userDefinedDNSServer != null)
            {
                List<IPAddress> list = new List<IPAddress>();
                list.Add(userDefinedDNSServer);
                m_DNSClient = new DnsClient(list, 5000);
            }
            else
            {
                m_DNSClient = new DnsClient(GetIPv4DnsAdresses(lanIPAddress), 5000);
            }
        }

        /// <summary>
        /// Returns the local IP adress as string
        /// </summary>
        /// <returns></returns>
        private string GetLocalIPAdress()
        {
            // Fallback used when no address passes the filters or when the host lookup throws.
            string localAdress = "127.0.0.1";

            try
            {
                IPHostEntry IPHost = Dns.GetHostEntry(Dns.GetHostName());
                IPAddress[] list = IPHost.AddressList;

                // Takes the first IPv4 address that is not unspecified, link-local (169.254.x.x)
                // or loopback. For example, a loopback entry followed by a LAN address yields the
                // LAN address.
                for (int i = 0; i < list.Length; i++)
                {
                    //IPv4 is OK
                    if (
                        list[i].IsIPv6SiteLocal == false &&
                        list[i].IsIPv6Multicast == false &&
                        list[i].IsIPv6LinkLocal == false &&
                        list[i].AddressFamily != AddressFamily.InterNetworkV6 &&
                        list[i].ToString() != "0.0.0.0" &&
                        list[i].ToString().StartsWith("169.254.") == false &&
                        list[i].ToString() != "127.0.0.1"
                        )
                    {
                        localAdress = list[i].ToString();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
            }

            return localAdress;
        }

        /// <summary>
        /// Stops, waits half a second, then starts again. Only Start's result is returned, so this
        /// also works when nothing was running.
        /// </summary>
        public bool Restart()
        {
            Stop();
            Thread.Sleep(500);
            return Start();
        }

        /// <summary>
        /// Start the DNSServer
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            try
            {
                // Stop leaves this null, so a restart rebuilds the client with the same priority
                // Initialize uses: fixed server first, then the LAN interface's servers, then the
                // library default.
                if (m_DNSClient == null)
                {
                    if (this.CurrentDNSServerAddress != null)
                    {
                        List<IPAddress> list = new List<IPAddress>();
                        list.Add(this.CurrentDNSServerAddress);
                        m_DNSClient = new DnsClient(list, 5000);
                    }
                    else if (m_LanIPAddress != null)
                    {
                        m_DNSClient = new DnsClient(GetIPv4DnsAdresses(m_LanIPAddress), 5000);
                    }
                    else
                    {
                        m_DNSClient = DnsClient.Default;
                    }
                }

                // Creating or starting the listener on port 53 can throw, for example when the
                // port is already taken. The catch logs the error and returns false.
                m_DNSServer = new DnsServer(new IPEndPoint(m_ListeningIPAdress, 53), 20, 20, ProcessQuery);
                // Runs on every Start, so after a Restart the names appear again. The Contains
                // checks are unaffected by the repeats.
                AddCaptiveWebSites();
                m_DNSServer.Start();

                OnStarted();

                return true;
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "CLDNSServer.Start (" + m_ListeningIPAdress + ")", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                return false;
            }
        }

        private void AddCaptiveWebSites()
        {
            // Stored upper-case because lookups compare against ToUpper of the queried name.
            m_CaptiveWebSites.Add("www.msftconnecttest.com".ToUpper());
            m_CaptiveWebSites.Add("www.msftncsi.com".ToUpper());
        }

        /// <summary>
        /// Returns false when nothing is running or when stopping throws. Stopped is raised only
        /// after a successful stop.
        /// </summary>
        public bool Stop()
        {
            try
            {
                if (m_DNSServer != null)
                {
                    m_DNSServer.Stop();
                    m_DNSServer = null;

                    if (m_DNSClient != null)
                        m_DNSClient = null;

                    OnStopped();

                    return true;
                }
                else return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Handles one query. Only a DnsMessage with exactly one question can get an answer;
        /// everything else, including a null answer, comes back as ServerFailure. The request
        /// object itself becomes the response, so its question is kept and the answer records are
        /// copied onto it.
        /// </summary>
        private DnsMessageBase ProcessQuery(DnsMessageBase message, IPAddress clientAddress, ProtocolType protocol)
        {
            try
            {
                // Marks the message as a response before any branch, so failure replies also go
                // out as responses.
                message.IsQuery = false;
                if (message is DnsMessage)
                {
                    DnsMessage request = message as DnsMessage;
                    if (request.Questions != null && request.Questions.Count == 1)
                    {
                        DnsQuestion question = request.Questions[0];
                        DnsMessage answer = null;

                        IPAddress ipadress;
                        string tmpName = question.Name;

                        // A name that parses as an IP address is answered with itself, with a TTL
                        // of 10 and no upstream query.
                        if (IPAddress.TryParse(question.Name, out ipadress))
                        {
                            answer = new DnsMessage();
                            answer.AnswerRecords.Add(new ARecord(question.Name, 10, ipadress));
                        }
                        else
                        {
                            bool noAnswer = false;
                            int foreachCount = 0;

                            // The callback decides first. A non-null address sets noAnswer, which
                            // skips forwarding altogether.
                            if (m_ResolveDNSQuery != null)
                            {
                                IPAddress ip = null;
                                m_ResolveDNSQuery(question.Name, clientAddress, out ip);

                                if (ip != null)
                                {
                                    noAnswer = true;

                                    answer = new DnsMessage();
                                    answer.AnswerRecords.Add(new ARecord(question.Name, 10, ip));
                                }
                                else if (tmpName.ToUpper().EndsWith(".PORTALGATE.EXAMPLE"))
                                {
                                    // Strips the fixed 19-character suffix so that the bare name
                                    // is forwarded. For example, a 30-character name is resolved
                                    // as its first 11 characters.
                                    tmpName = tmpName.Substring(0, tmpName.Length - 19);
                                }
                            }

                            // The bound is the number of alternative servers plus one. However,
                            // noAnswer is set at the end of each pass, so forwarding is attempted
                            // once.
                            while (!noAnswer && foreachCount < GetStandardDNSIPsCount() + 1)
                            {
                                // Forward DNS requst
                                if (m_DNSClient != null)
                                {
                                    // Forwards the possibly stripped name with the original record
                                    // type and class.
                                    answer = m_DNSClient.Resolve(tmpName, question.RecordType, question.RecordClass);

                                    // Capture hotspot connection test domains
                                    if (m_CaptiveWebSites.Contains(tmpName.ToUpper()))
                                    {
                                        foreach (DnsRecordBase dnsRecordBase in answer.AnswerRecords)
                                        {
                                            if (dnsRecordBase is CNameRecord)
                                            {
                                                CNameRecord cname = dnsRecordBase as CNameRecord;
                                                if (m_CaptiveWebSites.Contains(cname.CanonicalName.ToUpper()) == false)
                                                    m_CaptiveWebSites.Add(cname.CanonicalName.ToUpper());
                                            }

                                            if (dnsRecordBase is ARecord)
                                            {
                                                Firewall.ObjMngFirewall.AddFreeWebSite(((dnsRecordBase as ARecord).Address));
                                            }
                                        }
                                    }
                                }
                                noAnswer = true;

                                if (answer != null && ipadress != null)
                                {
                                    answer.AnswerRecords.Add(new ARecord(tmpName, 10, ipadress));
                                }
                            }
                        }

                        // Lowers the TTL of the first A record to 1 second. Records built in this
                        // method start at 10.
                        SetTTLForAnswerRecord(ref answer);

                        // Answer and additional records are copied into the request; authority
                        // records are not.
                        if (answer != null)
                        {
                            foreach (DnsRecordBase record in answer.AnswerRecords)
                            {
                                request.AnswerRecords.Add(record);
                            }

                            foreach (DnsRecordBase record in answer.AdditionalRecords)
                            {
                                request.AdditionalRecords.Add(record);
                            }

                            request.ReturnCode = ReturnCode.NoError;

                            return request;
                        }
                    }
                }

                message.ReturnCode = ReturnCode.ServerFailure;
                return message;
            }
            catch (Exception ex)
            {
                // Any exception during handling also yields a ServerFailure reply rather than no
                // reply.
                message.ReturnCode = ReturnCode.ServerFailure;
                return message;
            }
        }

        private int GetStandardDNSIPsCount()
        {
            if (m_StandardDNSIPs == null) return 0;
            return m_StandardDNSIPs.Count;
        }

        /// <summary>
        /// Advances the index before reading and wraps to 0 at the end. With three servers and
        /// index 2, the next call returns the first server. Returns null when there are no
        /// alternatives.
        /// </summary>
        private List<IPAddress> GetNewDNSServer()
        {
            if (m_StandardDNSIPs == null || m_StandardDNSIPs.Count == 0) return null;

            m_NextStandardDNSIPIndex++;

            if (m_StandardDNSIPs.Count <= m_NextStandardDNSIPIndex)
            {
                m_NextStandardDNSIPIndex = 0;
            }

            return new List<IPAddress> { m_StandardDNSIPs[m_NextStandardDNSIPIndex] };
        }

        /// <summary>
        /// Only the first record is touched, and only when it is an A record, so a CNAME-first
        /// answer keeps the upstream TTLs. The record is rebuilt because its TTL is passed through
        /// the constructor.
        /// </summary>
        private static void SetTTLForAnswerRecord(ref DnsMessage answer)
        {
            if (answer == null) return;
            // Set the time to 1 second
            if (answer.AnswerRecords != null && answer.AnswerRecords.Count > 0 && (answer.AnswerRecords[0]).RecordType == RecordType.A)
            {
                ARecord originalRecord = answer.AnswerRecords[0] as ARecord;
                if (originalRecord != null)
                {
                    answer.AnswerRecords[0] = (new ARecord(originalRecord.Name, 1, originalRecord.Address));
                }
            }
        }

        /// <summary>
        /// Returns the IPv4 DNS servers of the first interface whose IPv4 address equals
        /// lanIPAdress; this list may be empty. Returns null when no interface matches.
        /// </summary>
        private static List<IPAddress> GetIPv4DnsAdresses(string lanIPAdress)
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            List<IPAddress> dnsAdresses = new List<IPAddress>();

            foreach (NetworkInterface ni in networkInterfaces)
            {
                IPInterfaceProperties ipInterfaceProperties = ni.GetIPProperties();

                // Compares strings, so lanIPAdress must be in the same dotted form that ToString
                // produces.
                if (GetIP(ipInterfaceProperties) != lanIPAdress) continue;

                foreach (IPAddress ipAddress in ipInterfaceProperties.DnsAddresses)
                {
                    if (ipAddress.IsIPv6SiteLocal == false &&
                        ipAddress.IsIPv6Multicast == false &&
                        ipAddress.IsIPv6LinkLocal == false &&
                        ipAddress.AddressFamily != AddressFamily.InterNetworkV6 &&
                        ipAddress.ToString() != "0.0.0.0")
                    {
                        dnsAdresses.Add(ipAddress);
                    }
                }

                return dnsAdresses;
            }

            return null;
        }

        /// <summary>
        /// Returns the first non-IPv6 unicast address as a string. Returns null for null
        /// properties, when no such address exists, or when reading the addresses throws.
        /// </summary>
        private static string GetIP(IPInterfaceProperties ipProperties)
        {
            if (ipProperties == null) return null;

            try
            {
                foreach (UnicastIPAddressInformation ip in ipProperties.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily != AddressFamily.InterNetworkV6 && ip.Address.IsIPv6LinkLocal == false && ip.Address.IsIPv6Multicast == false && ip.Address.IsIPv6SiteLocal == false && ip.Address.IsIPv6Teredo == false)
                    {
                        return ip.Address.ToString();
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
