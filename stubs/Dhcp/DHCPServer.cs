// Stand-in for CodePlex.JPMikkers.DHCP.DHCPServer (the DHCP server library 011_RaldeZa uses):
// a DHCP server on EndPoint (DISCOVER/OFFER, REQUEST/ACK or NAK, RELEASE, DECLINE) handing out
// PoolStart..PoolEnd, with this server's address as router and DNS server, leases kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace CodePlex.JPMikkers.DHCP
{
    public class DHCPTraceEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class DHCPStopEventArgs : EventArgs
    {
        public List<DHCPClient> AddedClients { get; set; }
        public List<DHCPClient> RemovedClients { get; set; }
    }

    public class DHCPClient
    {
        public byte[] HardwareAddress { get; internal set; }
        public IPAddress IPAddress { get; internal set; }
        public string IPAddressAsString { get { return IPAddress.ToString(); } }
        internal bool Assigned;
        internal DateTime LeaseEnd;
    }

    public class DHCPServer
    {
        private const byte DISCOVER = 1, OFFER = 2, REQUEST = 3, DECLINE = 4, ACK = 5, NAK = 6, RELEASE = 7;
        private static readonly byte[] s_Cookie = { 99, 130, 83, 99 };

        private readonly string m_LeaseFile;
        private readonly object m_Lock = new object();
        private readonly List<DHCPClient> m_Clients = new List<DHCPClient>();
        private Socket m_Socket;

        public event EventHandler<DHCPStopEventArgs> OnStatusChange;
        public event EventHandler<DHCPTraceEventArgs> OnTrace;
        public event EventHandler<DHCPTraceEventArgs> OnDebugTrace;

        public bool Active { get; private set; }
        public TimeSpan LeaseTime { get; set; }
        public TimeSpan OfferExpirationTime { get; set; }
        public int MinimumPacketSize { get; set; }
        public IPAddress PoolStart { get; set; }
        public IPAddress PoolEnd { get; set; }
        public IPAddress SubnetMask { get; set; }
        public IPEndPoint EndPoint { get; set; }

        public DHCPServer(string leaseFile)
        {
            m_LeaseFile = leaseFile;
            LeaseTime = TimeSpan.FromDays(1);
            OfferExpirationTime = TimeSpan.FromSeconds(30);
            MinimumPacketSize = 576;
        }

        /// <summary>The clients holding a lease.</summary>
        public IList<DHCPClient> Clients
        {
            get { lock (m_Lock) return m_Clients.FindAll(c => c.Assigned); }
        }

        public void Start()
        {
            try
            {
                LoadLeases();
                m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_Socket.EnableBroadcast = true;
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Linux gives broadcasts only to a socket bound to 0.0.0.0: tie it to the interface of EndPoint instead.
                    string ifName = GetInterfaceName(EndPoint.Address);
                    if (ifName != null)
                    {
                        byte[] name = System.Text.Encoding.ASCII.GetBytes(ifName + "\0");
                        setsockopt(m_Socket.Handle, 1 /* SOL_SOCKET */, 25 /* SO_BINDTODEVICE */, name, (uint)name.Length);
                    }
                    m_Socket.Bind(new IPEndPoint(IPAddress.Any, EndPoint.Port));
                }
                else
                {
                    m_Socket.Bind(EndPoint);
                }
                Active = true;
                new Thread(ReceiveLoop) { IsBackground = true }.Start();
                Trace("DHCP server started on " + EndPoint + ", pool " + PoolStart + " - " + PoolEnd);
            }
            catch (Exception ex)
            {
                Active = false;
                if (m_Socket != null) m_Socket.Close();
                Trace("DHCP server could not start: " + ex.Message);
            }
            RaiseStatusChange(null, null);
        }

        public void Stop()
        {
            if (!Active) return;
            Active = false;
            m_Socket.Close();
            Trace("DHCP server stopped");
            RaiseStatusChange(null, null);
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int setsockopt(IntPtr socket, int level, int optionName, byte[] optionValue, uint optionLength);

        private static string GetInterfaceName(IPAddress address)
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    if (ua.Address.Equals(address)) return ni.Name;
            return null;
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[1500];
            while (Active)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int len;
                try { len = m_Socket.ReceiveFrom(buffer, ref remote); }
                catch { if (Active) continue; return; }
                try
                {
                    byte[] packet = new byte[len];
                    Array.Copy(buffer, packet, len);
                    HandlePacket(packet);
                }
                catch (Exception ex)
                {
                    Trace("DHCP packet error: " + ex.Message);
                }
            }
        }

        private void HandlePacket(byte[] packet)
        {
            if (packet.Length < 240 || packet[0] != 1 || packet[2] != 6 || packet[236] != 99 || packet[237] != 130 || packet[238] != 83 || packet[239] != 99) return;
            Dictionary<byte, byte[]> options = ReadOptions(packet);
            if (!options.ContainsKey(53)) return;
            byte type = options[53][0];
            byte[] mac = new byte[6];
            Array.Copy(packet, 28, mac, 0, 6);
            IPAddress clientIP = new IPAddress(Slice(packet, 12, 4));
            IPAddress requested = options.ContainsKey(50) ? new IPAddress(options[50]) : null;
            IPAddress serverId = options.ContainsKey(54) ? new IPAddress(options[54]) : null;
            DebugTrace("DHCP message " + type + " from " + MacString(mac));

            List<DHCPClient> added = new List<DHCPClient>();
            List<DHCPClient> removed;
            bool changed = false;
            lock (m_Lock)
            {
                removed = RemoveExpired();
                DHCPClient client = m_Clients.Find(c => SameMac(c.HardwareAddress, mac));
                switch (type)
                {
                    case DISCOVER:
                        if (client == null)
                        {
                            IPAddress ip = FindFreeAddress(requested);
                            if (ip == null) { Trace("DISCOVER from " + MacString(mac) + ": no free address"); break; }
                            client = new DHCPClient { HardwareAddress = mac, IPAddress = ip };
                            m_Clients.Add(client);
                        }
                        if (!client.Assigned) client.LeaseEnd = DateTime.UtcNow + OfferExpirationTime;
                        Trace("OFFER " + client.IPAddressAsString + " to " + MacString(mac));
                        Send(packet, OFFER, client.IPAddress);
                        break;
                    case REQUEST:
                        if (serverId != null && !serverId.Equals(EndPoint.Address))
                        {
                            // the client took another server's offer
                            if (client != null && !client.Assigned) m_Clients.Remove(client);
                            break;
                        }
                        IPAddress wanted = requested ?? clientIP;
                        if (client != null && client.IPAddress.Equals(wanted))
                        {
                            if (!client.Assigned) added.Add(client);
                            client.Assigned = true;
                            client.LeaseEnd = DateTime.UtcNow + LeaseTime;
                            changed = true;
                            Trace("ACK " + client.IPAddressAsString + " to " + MacString(mac));
                            Send(packet, ACK, client.IPAddress);
                        }
                        else
                        {
                            Trace("NAK " + wanted + " to " + MacString(mac));
                            Send(packet, NAK, IPAddress.Any);
                        }
                        break;
                    case DECLINE:
                    case RELEASE:
                        if (client != null)
                        {
                            m_Clients.Remove(client);
                            if (client.Assigned) { removed.Add(client); changed = true; }
                            Trace((type == RELEASE ? "RELEASE " : "DECLINE ") + client.IPAddressAsString + " from " + MacString(mac));
                        }
                        break;
                }
                if (changed || removed.Count > 0) SaveLeases();
            }
            if (added.Count > 0 || removed.Count > 0)
                RaiseStatusChange(added.Count > 0 ? added : null, removed.Count > 0 ? removed : null);
        }

        /// <summary>Drops run-out offers and leases; returns the run-out leases.</summary>
        private List<DHCPClient> RemoveExpired()
        {
            List<DHCPClient> expired = m_Clients.FindAll(c => c.LeaseEnd < DateTime.UtcNow);
            foreach (DHCPClient c in expired) m_Clients.Remove(c);
            return expired.FindAll(c => c.Assigned);
        }

        /// <summary>The requested address when it is free and in the pool, else the first free address of the pool.</summary>
        internal IPAddress FindFreeAddress(IPAddress requested)
        {
            if (requested != null && IsInPool(requested) && !IsUsed(requested)) return requested;
            for (uint i = ToUInt(PoolStart); i <= ToUInt(PoolEnd) && i != 0; i++)
            {
                IPAddress ip = FromUInt(i);
                if (IsInPool(ip) && !IsUsed(ip)) return ip;
            }
            return null;
        }

        /// <summary>In PoolStart..PoolEnd and neither this server, nor the network or broadcast address of the subnet.</summary>
        internal bool IsInPool(IPAddress ip)
        {
            uint a = ToUInt(ip), mask = ToUInt(SubnetMask), server = ToUInt(EndPoint.Address);
            return a >= ToUInt(PoolStart) && a <= ToUInt(PoolEnd) && a != server
                && (a & ~mask) != 0 && (a & ~mask) != ~mask;
        }

        private bool IsUsed(IPAddress ip)
        {
            return m_Clients.Exists(c => c.IPAddress.Equals(ip));
        }

        private void Send(byte[] request, byte type, IPAddress yourIP)
        {
            byte[] reply = new byte[Math.Max(MinimumPacketSize - 28, 300)];
            reply[0] = 2;
            reply[1] = request[1];
            reply[2] = request[2];
            Array.Copy(request, 4, reply, 4, 4);      // xid
            Array.Copy(request, 10, reply, 10, 2);    // flags
            if (type != NAK) Array.Copy(request, 12, reply, 12, 4); // ciaddr
            Array.Copy(yourIP.GetAddressBytes(), 0, reply, 16, 4);
            Array.Copy(request, 24, reply, 24, 20);   // giaddr, chaddr
            Array.Copy(s_Cookie, 0, reply, 236, 4);
            List<byte> opts = new List<byte>();
            AddOption(opts, 53, new[] { type });
            AddOption(opts, 54, EndPoint.Address.GetAddressBytes());
            if (type != NAK)
            {
                uint lease = (uint)LeaseTime.TotalSeconds;
                AddOption(opts, 51, UIntBytes(lease));
                AddOption(opts, 58, UIntBytes(lease / 2));
                AddOption(opts, 59, UIntBytes(lease / 8 * 7));
                AddOption(opts, 1, SubnetMask.GetAddressBytes());
                AddOption(opts, 3, EndPoint.Address.GetAddressBytes());
                AddOption(opts, 6, EndPoint.Address.GetAddressBytes());
            }
            opts.Add(255);
            if (240 + opts.Count > reply.Length) Array.Resize(ref reply, 240 + opts.Count);
            opts.CopyTo(reply, 240);

            IPAddress ciaddr = new IPAddress(Slice(request, 12, 4));
            IPAddress giaddr = new IPAddress(Slice(request, 24, 4));
            IPEndPoint target;
            if (!giaddr.Equals(IPAddress.Any)) target = new IPEndPoint(giaddr, 67);
            else if (type != NAK && !ciaddr.Equals(IPAddress.Any)) target = new IPEndPoint(ciaddr, 68);
            else target = new IPEndPoint(IPAddress.Broadcast, 68);
            m_Socket.SendTo(reply, target);
        }

        private static Dictionary<byte, byte[]> ReadOptions(byte[] packet)
        {
            Dictionary<byte, byte[]> options = new Dictionary<byte, byte[]>();
            int i = 240;
            while (i < packet.Length && packet[i] != 255)
            {
                if (packet[i] == 0) { i++; continue; }
                if (i + 1 >= packet.Length || i + 2 + packet[i + 1] > packet.Length) break;
                options[packet[i]] = Slice(packet, i + 2, packet[i + 1]);
                i += 2 + packet[i + 1];
            }
            return options;
        }

        private void LoadLeases()
        {
            lock (m_Lock)
            {
                m_Clients.Clear();
                if (!File.Exists(m_LeaseFile)) return;
                foreach (string line in File.ReadAllLines(m_LeaseFile))
                {
                    string[] parts = line.Split(';');
                    if (parts.Length != 3) continue;
                    DHCPClient c = new DHCPClient
                    {
                        HardwareAddress = global::DHCP.Library.PhysicalAddress.Parse(parts[0]).ToArray(),
                        IPAddress = IPAddress.Parse(parts[1]),
                        LeaseEnd = new DateTime(long.Parse(parts[2]), DateTimeKind.Utc),
                        Assigned = true
                    };
                    if (c.LeaseEnd > DateTime.UtcNow) m_Clients.Add(c);
                }
            }
        }

        private void SaveLeases()
        {
            List<string> lines = new List<string>();
            foreach (DHCPClient c in m_Clients)
                if (c.Assigned) lines.Add(MacString(c.HardwareAddress) + ";" + c.IPAddressAsString + ";" + c.LeaseEnd.Ticks);
            string dir = Path.GetDirectoryName(m_LeaseFile);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(m_LeaseFile, lines.ToArray());
        }

        private void RaiseStatusChange(List<DHCPClient> added, List<DHCPClient> removed)
        {
            EventHandler<DHCPStopEventArgs> handler = OnStatusChange;
            if (handler != null)
                handler(this, added == null && removed == null ? null : new DHCPStopEventArgs { AddedClients = added, RemovedClients = removed });
        }

        private void Trace(string message)
        {
            EventHandler<DHCPTraceEventArgs> handler = OnTrace;
            if (handler != null) handler(this, new DHCPTraceEventArgs { Message = message });
        }

        private void DebugTrace(string message)
        {
            EventHandler<DHCPTraceEventArgs> handler = OnDebugTrace;
            if (handler != null) handler(this, new DHCPTraceEventArgs { Message = message });
        }

        private static void AddOption(List<byte> opts, byte code, byte[] value)
        {
            opts.Add(code);
            opts.Add((byte)value.Length);
            opts.AddRange(value);
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            return result;
        }

        private static bool SameMac(byte[] a, byte[] b)
        {
            for (int i = 0; i < 6; i++) if (a[i] != b[i]) return false;
            return true;
        }

        private static string MacString(byte[] mac)
        {
            return BitConverter.ToString(mac, 0, 6).Replace("-", ":");
        }

        private static byte[] UIntBytes(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static uint ToUInt(IPAddress ip)
        {
            byte[] b = ip.GetAddressBytes();
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        private static IPAddress FromUInt(uint value)
        {
            return new IPAddress(UIntBytes(value));
        }
    }
}
