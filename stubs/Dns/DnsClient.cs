// Stand-in for ARSoft.Tools.Net.Dns.DnsClient (old API): sends one query over UDP to the given
// name servers in turn and returns the first answer (null when none answers in time).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DNS.Protocol;

namespace ARSoft.Tools.Net.Dns
{
    public class DnsClient
    {
        private static readonly Random s_Random = new Random();
        private readonly List<IPAddress> m_Servers;
        private readonly int m_QueryTimeout;

        public DnsClient(List<IPAddress> servers, int queryTimeout)
        {
            m_Servers = servers ?? new List<IPAddress>();
            m_QueryTimeout = queryTimeout;
        }

        /// <summary>A client for the name servers this machine is set to use.</summary>
        public static DnsClient Default
        {
            get
            {
                List<IPAddress> servers = new List<IPAddress>();
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    try
                    {
                        foreach (IPAddress ip in ni.GetIPProperties().DnsAddresses)
                            if (ip.AddressFamily == AddressFamily.InterNetwork && !servers.Contains(ip)) servers.Add(ip);
                    }
                    catch { }
                }
                return new DnsClient(servers, 10000);
            }
        }

        public DnsMessage Resolve(string name, RecordType recordType, RecordClass recordClass)
        {
            DnsMessage query = new DnsMessage();
            lock (s_Random) query.TransactionID = s_Random.Next(1, 65535);
            query.IsQuery = true;
            query.IsRecursionDesired = true;
            query.Questions.Add(new DnsQuestion(name, recordType, recordClass));
            byte[] data = query.ToRequest().ToArray();

            foreach (IPAddress server in m_Servers)
            {
                try
                {
                    using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                    {
                        socket.ReceiveTimeout = m_QueryTimeout;
                        socket.Connect(new IPEndPoint(server, 53));
                        socket.Send(data);
                        byte[] buffer = new byte[65535];
                        DateTime end = DateTime.Now.AddMilliseconds(m_QueryTimeout);
                        while (DateTime.Now < end)
                        {
                            int len = socket.Receive(buffer);
                            byte[] answer = new byte[len];
                            Array.Copy(buffer, answer, len);
                            Response response = Response.FromArray(answer);
                            if (response.Id == query.TransactionID) return DnsMessage.FromResponse(response);
                        }
                    }
                }
                catch (SocketException) { }
                catch (ArgumentException) { }
            }
            return null;
        }
    }
}
