// Stand-in for ARSoft.Tools.Net.Dns.DnsServer (old API): a UDP and TCP DNS server on one endpoint
// that hands every query to a ProcessQuery delegate and sends back what it returns.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DNS.Protocol;

namespace ARSoft.Tools.Net.Dns
{
    public delegate DnsMessageBase ProcessQuery(DnsMessageBase message, IPAddress clientAddress, ProtocolType protocolType);

    public class DnsServer
    {
        private readonly IPEndPoint m_EndPoint;
        private readonly int m_TcpListenerCount;
        private readonly ProcessQuery m_ProcessQuery;
        private Socket m_UdpSocket;
        private TcpListener m_TcpListener;
        private volatile bool m_Running;

        public DnsServer(IPEndPoint bindEndPoint, int udpListenerCount, int tcpListenerCount, ProcessQuery processQuery)
        {
            m_EndPoint = bindEndPoint;
            m_TcpListenerCount = tcpListenerCount;
            m_ProcessQuery = processQuery;
        }

        public void Start()
        {
            m_UdpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            m_UdpSocket.Bind(m_EndPoint);
            if (m_TcpListenerCount > 0)
            {
                m_TcpListener = new TcpListener(m_EndPoint);
                m_TcpListener.Start();
            }
            m_Running = true;
            new Thread(UdpLoop) { IsBackground = true }.Start();
            if (m_TcpListener != null) new Thread(TcpLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_Running = false;
            if (m_UdpSocket != null) m_UdpSocket.Close();
            if (m_TcpListener != null) m_TcpListener.Stop();
        }

        private void UdpLoop()
        {
            byte[] buffer = new byte[65535];
            while (m_Running)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int len;
                try { len = m_UdpSocket.ReceiveFrom(buffer, ref remote); }
                catch { if (m_Running) continue; return; }
                byte[] query = new byte[len];
                Array.Copy(buffer, query, len);
                ThreadPool.QueueUserWorkItem(delegate
                {
                    byte[] answer = Answer(query, ((IPEndPoint)remote).Address, ProtocolType.Udp);
                    try { if (answer != null) m_UdpSocket.SendTo(answer, remote); } catch { }
                });
            }
        }

        private void TcpLoop()
        {
            while (m_Running)
            {
                TcpClient client;
                try { client = m_TcpListener.AcceptTcpClient(); }
                catch { if (m_Running) continue; return; }
                ThreadPool.QueueUserWorkItem(delegate { ServeTcp(client); });
            }
        }

        private void ServeTcp(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] lenBytes = new byte[2];
                    while (ReadExactly(stream, lenBytes))
                    {
                        byte[] query = new byte[(lenBytes[0] << 8) | lenBytes[1]];
                        if (!ReadExactly(stream, query)) return;
                        byte[] answer = Answer(query, ((IPEndPoint)client.Client.RemoteEndPoint).Address, ProtocolType.Tcp);
                        if (answer == null) return;
                        stream.Write(new byte[] { (byte)(answer.Length >> 8), (byte)answer.Length }, 0, 2);
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch { }
            }
        }

        internal static bool ReadExactly(System.IO.Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private byte[] Answer(byte[] query, IPAddress clientAddress, ProtocolType protocol)
        {
            DnsMessage request;
            try { request = DnsMessage.FromRequest(Request.FromArray(query)); }
            catch { return null; }
            DnsMessage answer = m_ProcessQuery(request, clientAddress, protocol) as DnsMessage;
            if (answer == null) return null;
            return answer.ToResponse().ToArray();
        }
    }
}
