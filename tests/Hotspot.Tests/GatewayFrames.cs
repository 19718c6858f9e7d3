// Test helper: builds Ethernet/IPv4 frames and runs the gateway (011 CLGateway) on the NDIS driver stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using NdisApiWrapper;
using RaldeZa;
using RaldeZa.Firewall;
using RaldeZa.Gateway;
using Xunit;

// The service, portal and DNS tests share fixed ports and machine-wide settings: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hotspot.Tests
{
    [CollectionDefinition("Hotspot")]
    public class HotspotCollection : ICollectionFixture<GatewayFixture> { }

    /// <summary>Gateway started once, as WLANMain starts it: firewall first, then StartGateway on its own thread.</summary>
    public class GatewayFixture
    {
        public const string WlanName = "wlan-gw-test";
        public static readonly byte[] WlanMac = { 2, 0, 0, 0, 0, 1 };
        public readonly byte[] LanMac;
        public readonly IPAddress LanIP;
        public readonly string LanName;
        private readonly object m_Lock = new object();
        private readonly List<FrameSentEventArgs> m_Sent = new List<FrameSentEventArgs>();

        public GatewayFixture()
        {
            // the LAN card is a real one of this machine: the gateway takes its address as NAT address
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.GetPhysicalAddress().GetAddressBytes().Length == 6
                && n.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
            LanName = nic.Name;
            LanMac = nic.GetPhysicalAddress().GetAddressBytes();
            LanIP = nic.GetIPProperties().UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address;
            byte[] lanStart = LanIP.GetAddressBytes(), lanEnd = LanIP.GetAddressBytes();
            lanStart[3] = 0; lanEnd[3] = 255;
            Ndisapi.Adapters = new List<StandInAdapter>
            {
                new StandInAdapter { Name = LanName, Id = nic.Id, Mac = nic.GetPhysicalAddress().ToString() },
                new StandInAdapter { Name = WlanName, Id = WlanName, Mac = "020000000001" }
            };
            Ndisapi.FrameSent += (s, e) => { lock (m_Lock) { m_Sent.Add(e); Monitor.PulseAll(m_Lock); } };
            InitFirewall(20);
            var running = new ManualResetEvent(false);
            CLGateway.GatewayRunning += (s, e) => running.Set();
            CLGateway.AutoLogoutActivated = true;
            var website = (CLGateway.GetWebsiteName)Delegate.CreateDelegate(typeof(CLGateway.GetWebsiteName), Main("GetWebsiteName"));
            var language = (CLGateway.GetLanguageIDForIP)Delegate.CreateDelegate(typeof(CLGateway.GetLanguageIDForIP), Main("GetLanguageIDForIP"));
            new Thread(() => CLGateway.StartGateway(LanName, WlanName, nic.GetPhysicalAddress().ToString(), "020000000001",
                new IPAddress(lanStart), new IPAddress(lanEnd), IPAddress.Parse("10.0.0.20"), IPAddress.Parse("10.0.0.255"), language, website))
            { IsBackground = true }.Start();
            Assert.True(running.WaitOne(10000), "gateway did not start");
        }

        private static MethodInfo Main(string name)
        {
            return typeof(WLANMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
        }

        /// <summary>ObjMngFirewall.Initialize as WLANMain.Start calls it (WLAN 10.0.0.1/24, DHCP pool from .start, LAN 192.168.77.0/24).</summary>
        public static void InitFirewall(int dhcpStart)
        {
            ObjMngFirewall.Initialize(IPAddress.Parse("10.0.0.1"), IPAddress.Parse("10.0.0." + dhcpStart), IPAddress.Parse("10.0.0.255"),
                IPAddress.Parse("192.168.77.0"), IPAddress.Parse("192.168.77.255"), new List<uint>());
        }

        /// <summary>
        /// Hands a frame to the driver stand-in on an adapter (PACKET_FLAG_ON_RECEIVE: from the network, ON_SEND: from this host)
        /// and returns what the gateway passes on, or null when it drops it: an ARP frame sent after it shows when it is done.
        /// </summary>
        public byte[] Pass(string adapter, byte[] frame, uint flags)
        {
            byte[] marker = new byte[60];
            marker[12] = 0x08; marker[13] = 0x06;
            marker[20] = (byte)(1 + Interlocked.Increment(ref s_Marker) % 255);
            byte[] nudge = (byte[])marker.Clone();
            nudge[20] = 0;
            lock (m_Lock)
            {
                m_Sent.Clear();
                Ndisapi.IndicateFrame(adapter, frame, flags);
                Ndisapi.IndicateFrame(adapter, marker, flags);
                DateTime end = DateTime.Now.AddSeconds(10);
                while (!m_Sent.Any(e => e.Frame.Length == 60 && e.Frame[12] == 0x08 && e.Frame[13] == 0x06 && e.Frame[20] == marker[20]))
                {
                    Assert.True(DateTime.Now < end, "gateway did not answer");
                    // the gateway resets its packet event after reading the queue: a frame that came in just then waits for the next one
                    if (!Monitor.Wait(m_Lock, 200))
                        Ndisapi.IndicateFrame(adapter, nudge, flags);
                }
                FrameSentEventArgs sent = m_Sent.FirstOrDefault(e => e.Frame[12] == 0x08 && e.Frame[13] == 0x00);
                if (sent != null)
                    Assert.Equal(flags == NDISAPI.PACKET_FLAG_ON_SEND, sent.ToAdapter);
                return sent == null ? null : sent.Frame;
            }
        }

        private static int s_Marker;
    }

    /// <summary>Frame building and checking (Ethernet II, IPv4 without options).</summary>
    public static class Frames
    {
        public static byte[] Tcp(byte[] srcMac, byte[] dstMac, string src, int sport, string dst, int dport, byte flags, string payload = "")
        {
            byte[] l4 = new byte[20 + payload.Length];
            Put16(l4, 0, sport); Put16(l4, 2, dport); Put32(l4, 4, 1000); Put32(l4, 8, 2000);
            l4[12] = 5 << 4; l4[13] = flags; Put16(l4, 14, 8192);
            System.Text.Encoding.ASCII.GetBytes(payload).CopyTo(l4, 20);
            return Ip(srcMac, dstMac, src, dst, 6, l4, 16);
        }

        public static byte[] Udp(byte[] srcMac, byte[] dstMac, string src, int sport, string dst, int dport, string payload = "query")
        {
            byte[] l4 = new byte[8 + payload.Length];
            Put16(l4, 0, sport); Put16(l4, 2, dport); Put16(l4, 4, l4.Length);
            System.Text.Encoding.ASCII.GetBytes(payload).CopyTo(l4, 8);
            return Ip(srcMac, dstMac, src, dst, 17, l4, 6);
        }

        public static byte[] Icmp(byte[] srcMac, byte[] dstMac, string src, string dst, byte type, int id)
        {
            byte[] l4 = new byte[16];
            l4[0] = type; Put16(l4, 4, id); Put16(l4, 6, 1);
            return Ip(srcMac, dstMac, src, dst, 1, l4, 2);
        }

        private static byte[] Ip(byte[] srcMac, byte[] dstMac, string src, string dst, byte proto, byte[] l4, int sumOffset)
        {
            byte[] f = new byte[34 + l4.Length];
            dstMac.CopyTo(f, 0); srcMac.CopyTo(f, 6); f[12] = 0x08;
            f[14] = 0x45; Put16(f, 16, 20 + l4.Length); f[22] = 64; f[23] = proto;
            IPAddress.Parse(src).GetAddressBytes().CopyTo(f, 26); IPAddress.Parse(dst).GetAddressBytes().CopyTo(f, 30);
            l4.CopyTo(f, 34);
            Put16(f, 24, ~Sum(f, 14, 20, 0) & 0xffff);
            Put16(f, 34 + sumOffset, ~Sum(f, 34, l4.Length, proto == 1 ? 0 : Pseudo(f)) & 0xffff);
            return f;
        }

        /// <summary>True when the IP header checksum and the TCP/UDP/ICMP checksum of the frame are right.</summary>
        public static bool ChecksumsValid(byte[] f)
        {
            int l4Len = Get16(f, 16) - 20;
            return Sum(f, 14, 20, 0) == 0xffff && Sum(f, 34, l4Len, f[23] == 1 ? 0 : Pseudo(f)) == 0xffff;
        }

        private static uint Pseudo(byte[] f)
        {
            uint s = 0;
            for (int i = 26; i < 34; i += 2) s += (uint)Get16(f, i);
            return s + f[23] + (uint)(Get16(f, 16) - 20);
        }

        private static int Sum(byte[] b, int offset, int length, uint start)
        {
            uint s = start;
            for (int i = 0; i < length; i += 2)
                s += (uint)(b[offset + i] << 8 | (i + 1 < length ? b[offset + i + 1] : 0));
            while (s >> 16 != 0) s = (s & 0xffff) + (s >> 16);
            return (int)s;
        }

        public static string Src(byte[] f) { return new IPAddress(f.Skip(26).Take(4).ToArray()).ToString(); }
        public static string Dst(byte[] f) { return new IPAddress(f.Skip(30).Take(4).ToArray()).ToString(); }
        public static int SrcPort(byte[] f) { return Get16(f, 34); }
        public static int DstPort(byte[] f) { return Get16(f, 36); }
        public static int IcmpId(byte[] f) { return Get16(f, 38); }
        public static string TcpPayload(byte[] f) { return System.Text.Encoding.ASCII.GetString(f, 54, Get16(f, 16) - 40); }

        public static int Get16(byte[] b, int i) { return b[i] << 8 | b[i + 1]; }
        private static void Put16(byte[] b, int i, int v) { b[i] = (byte)(v >> 8); b[i + 1] = (byte)v; }
        private static void Put32(byte[] b, int i, uint v) { Put16(b, i, (int)(v >> 16)); Put16(b, i + 2, (int)(v & 0xffff)); }
    }
}
