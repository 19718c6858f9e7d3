// The gateway (CLGateway) on frames handed to the NDIS driver stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using NdisApiWrapper;
using RaldeZa;
using RaldeZa.Gateway;
using HotSpotService.Log;
using Xunit;

namespace Hotspot.Tests
{
    [Collection("Hotspot")]
    public class GatewayTests
    {
        private const uint FromNet = NDISAPI.PACKET_FLAG_ON_RECEIVE, FromHost = NDISAPI.PACKET_FLAG_ON_SEND;
        private const string Web = "198.51.100.7";
        private readonly GatewayFixture m_Gw;

        public GatewayTests(GatewayFixture gw)
        {
            m_Gw = gw;
        }

        private static byte[] Mac(byte last) { return new byte[] { 2, 0x10, 0, 0, 0, last }; }

        [Fact]
        public void ClientNotLoggedIn_GetsPortalRedirect_OnlyCaptiveTrafficPasses()
        {
            byte[] me = Mac(50), gw = GatewayFixture.WlanMac;
            const string client = "10.0.0.50", wlan = GatewayFixture.WlanName;
            byte[] syn = Frames.Tcp(me, gw, client, 40000, Web, 80, 0x02);
            Assert.Equal(syn, m_Gw.Pass(wlan, syn, FromNet));

            byte[] answer = m_Gw.Pass(wlan, Frames.Tcp(gw, me, Web, 80, client, 40000, 0x18, "HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nhi"), FromHost);
            string http = Frames.TcpPayload(answer);
            Assert.StartsWith("HTTP/1.0 302 Found\r\n", http);
            Assert.Matches("Location: https://ssl1\\.portalgate\\.example:443/(DE|EN)/login_", http);
            Assert.True(Frames.ChecksumsValid(answer));

            foreach (byte[] pass in new[] {
                Frames.Udp(me, gw, client, 5353, "10.0.0.1", 53), Frames.Udp(gw, me, "10.0.0.1", 53, client, 5353),
                Frames.Udp(me, gw, "0.0.0.0", 68, "255.255.255.255", 67), Frames.Udp(gw, me, "10.0.0.1", 67, "255.255.255.255", 68),
                Frames.Tcp(me, gw, client, 40001, "10.0.0.1", 443, 0x02), Frames.Tcp(gw, me, "10.0.0.1", 443, client, 40001, 0x12) })
            {
                Assert.NotNull(m_Gw.Pass(wlan, pass, pass[6] == 2 && pass[7] == 0x10 ? FromNet : FromHost));
            }
            Assert.Null(m_Gw.Pass(wlan, Frames.Tcp(me, gw, client, 40002, Web, 443, 0x02), FromNet));
            Assert.Null(m_Gw.Pass(wlan, Frames.Udp(me, gw, client, 5353, Web, 53), FromNet));
            Assert.Null(m_Gw.Pass(wlan, Frames.Icmp(me, gw, client, Web, 8, 7), FromNet));
            Assert.Null(m_Gw.Pass(wlan, Frames.Tcp(me, gw, client, 40003, "192.168.77.5", 445, 0x02), FromNet));
        }

        [Fact]
        public void ClientLoggedIn_IsNatedToLanAddress_AnswersTranslatedBack_TrafficCounted()
        {
            byte[] me = Mac(51), gw = GatewayFixture.WlanMac, lan = m_Gw.LanMac, router = Mac(1);
            const string client = "10.0.0.51";
            string nat = m_Gw.LanIP.ToString();
            WLANMain.AddLoggedInIP(client, "02:10:00:00:00:33", WLANMain.CustomerTypeEnum.Member);

            // TCP: the client's SYN passes the WLAN card, the host routes it out through the LAN card, where it is NATed
            byte[] syn = Frames.Tcp(me, gw, client, 40010, Web, 443, 0x02);
            Assert.Equal(syn, m_Gw.Pass(GatewayFixture.WlanName, syn, FromNet));
            byte[] outSyn = m_Gw.Pass(m_Gw.LanName, Frames.Tcp(lan, router, client, 40010, Web, 443, 0x02), FromHost);
            Assert.Equal(nat, Frames.Src(outSyn));
            int natPort = Frames.SrcPort(outSyn);
            Assert.True(Frames.ChecksumsValid(outSyn));
            byte[] synAck = m_Gw.Pass(m_Gw.LanName, Frames.Tcp(router, lan, Web, 443, nat, natPort, 0x12), FromNet);
            Assert.Equal(client, Frames.Dst(synAck));
            Assert.Equal(40010, Frames.DstPort(synAck));
            Assert.True(Frames.ChecksumsValid(synAck));

            // UDP and ICMP the same way
            byte[] udp = m_Gw.Pass(m_Gw.LanName, Frames.Udp(lan, router, client, 5000, Web, 53), FromHost);
            Assert.Equal(nat, Frames.Src(udp));
            Assert.True(Frames.ChecksumsValid(udp));
            byte[] udpBack = m_Gw.Pass(m_Gw.LanName, Frames.Udp(router, lan, Web, 53, nat, Frames.SrcPort(udp), "answer!"), FromNet);
            Assert.Equal(client + ":5000", Frames.Dst(udpBack) + ":" + Frames.DstPort(udpBack));
            Assert.True(Frames.ChecksumsValid(udpBack));
            byte[] ping = m_Gw.Pass(m_Gw.LanName, Frames.Icmp(lan, router, client, Web, 8, 0x1234), FromHost);
            Assert.Equal(nat, Frames.Src(ping));
            Assert.True(Frames.ChecksumsValid(ping));
            byte[] pong = m_Gw.Pass(m_Gw.LanName, Frames.Icmp(router, lan, Web, nat, 0, Frames.IcmpId(ping)), FromNet);
            Assert.Equal(client, Frames.Dst(pong));
            Assert.Equal(0x1234, Frames.IcmpId(pong));
            Assert.True(Frames.ChecksumsValid(pong));

            // what the host hands on to the client is counted for the client's address
            ulong before = Traffic(client);
            Assert.NotNull(m_Gw.Pass(GatewayFixture.WlanName, Frames.Tcp(gw, me, Web, 443, client, 40010, 0x18, "0123456789"), FromHost));
            Assert.Equal(before + 10, Traffic(client));

            // what the client sends is counted once for its address (WLAN card, then routed out through the LAN card)
            before = Traffic(client);
            m_Gw.Pass(GatewayFixture.WlanName, Frames.Tcp(me, gw, client, 40010, Web, 443, 0x18, "0123456789"), FromNet);
            m_Gw.Pass(m_Gw.LanName, Frames.Tcp(lan, router, client, 40010, Web, 443, 0x18, "0123456789"), FromHost);
            Assert.Equal(before + 10, Traffic(client));
        }

        private static ulong Traffic(string ip)
        {
            uint key = (uint)IPAddress.Parse(ip).Address;
            lock (CLGateway.TrafficCountList)
                return (ulong)CLGateway.TrafficCountList.Values.Where(l => l.ContainsKey(key)).Sum(l => (decimal)l[key]);
        }

        [Fact]
        public void LoggedInAddressFromAnotherMac_IsDroppedAndLoggedOut()
        {
            byte[] me = Mac(52), gw = GatewayFixture.WlanMac;
            const string client = "10.0.0.52";
            WLANMain.AddLoggedInIP(client, "02:10:00:00:00:34", WLANMain.CustomerTypeEnum.Guest);
            byte[] syn = Frames.Tcp(me, gw, client, 40020, Web, 443, 0x02);
            Assert.NotNull(m_Gw.Pass(GatewayFixture.WlanName, syn, FromNet));
            Assert.Null(m_Gw.Pass(GatewayFixture.WlanName, Frames.Tcp(Mac(99), gw, client, 40021, Web, 443, 0x02), FromNet));
            Assert.Null(m_Gw.Pass(GatewayFixture.WlanName, syn, FromNet));
        }

        [Fact]
        public void RedirectRule_RewritesDestination_AndAnswerSource()
        {
            byte[] me = Mac(53), gw = GatewayFixture.WlanMac;
            const string client = "10.0.0.53";
            // SETOPTIONS with firewall setting 3 (rules) and one rule: outgoing TCP to 198.51.100.9:8080 redirected to 192.0.2.80:80
            FirewallTests.ApplyOptions(FirewallTests.Rule("redirect", 2, 1, 3, 3, 1, 1, "", "", 0, 0, "198.51.100.9", "", 8080, 0, 3, "192.0.2.80", 80, 1, false));
            WLANMain.AddLoggedInIP(client, "02:10:00:00:00:35", WLANMain.CustomerTypeEnum.Member);
            byte[] req = m_Gw.Pass(GatewayFixture.WlanName, Frames.Tcp(me, gw, client, 40030, "198.51.100.9", 8080, 0x02), FromNet);
            Assert.Equal("192.0.2.80:80", Frames.Dst(req) + ":" + Frames.DstPort(req));
            Assert.True(Frames.ChecksumsValid(req));
            byte[] answer = m_Gw.Pass(GatewayFixture.WlanName, Frames.Tcp(gw, me, "192.0.2.80", 80, client, 40030, 0x12), FromHost);
            Assert.Equal("198.51.100.9:8080", Frames.Src(answer) + ":" + Frames.SrcPort(answer));
            Assert.True(Frames.ChecksumsValid(answer));
        }

        [Fact]
        public void FreeMacDevice_PassesWithoutLogin_AndItsUseIsLogged()
        {
            byte[] me = Mac(54), gw = GatewayFixture.WlanMac;
            CLGateway.SetFreeMacs(new List<DHCP.Library.PhysicalAddress> { DHCP.Library.PhysicalAddress.Parse("02:10:00:00:00:36") });
            Assert.NotNull(m_Gw.Pass(GatewayFixture.WlanName, Frames.Tcp(me, gw, "10.0.0.54", 40040, Web, 443, 0x02), FromNet));
            FreeMacUsageLog.FlushLog();
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor", "WLAN",
                "UsageLog_" + DateTime.Now.ToString("yy-MM-dd") + ".txt");
            Assert.Contains(File.ReadAllLines(log), l => l.StartsWith("02:10:00:00:00:36 - "));
            CLGateway.SetFreeMacs(null);
        }
    }
}
