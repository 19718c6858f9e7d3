using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ARSoft.Tools.Net.Dns;
using RaldeZa;
using RaldeZa.Firewall;
using Xunit;

namespace Hotspot.Tests
{
    // The hotspot's DNS server (port 53 on loopback addresses; run as root) with an upstream DNS stand-in.
    [Collection("Hotspot")]
    public class DnsTests
    {
        static readonly IPAddress Hotspot = IPAddress.Parse("127.0.0.61"), Upstream = IPAddress.Parse("127.0.0.62");

        static DnsMessageBase Answer(DnsMessageBase message, IPAddress client, ProtocolType protocol)
        {
            var m = (DnsMessage)message;
            string name = m.Questions[0].Name;
            m.ReturnCode = ReturnCode.NoError;
            if (name == "www.example.org") m.AnswerRecords.Add(new ARecord(name, 300, IPAddress.Parse("198.51.100.80")));
            else if (name == "www.msftconnecttest.com") m.AnswerRecords.Add(new ARecord(name, 300, IPAddress.Parse("198.51.100.90")));
            return m;
        }

        static uint HostOrder(string ip)
        {
            return IPAddress.Parse(ip).GetAddressBytes().Aggregate(0u, (a, b) => (a << 8) | b);
        }

        [Fact]
        public void PortalNameIsAnsweredOtherNamesForwardedCaptiveTestsFreed()
        {
            var upstream = new DnsServer(new IPEndPoint(Upstream, 53), 1, 0, Answer);
            upstream.Start();
            var dns = new CLDNSServer();
            dns.Initialize(Hotspot, Upstream, (string domain, IPAddress client, out IPAddress ip) =>
                ip = domain.ToUpper() == "SSL1.PORTALGATE.EXAMPLE" ? IPAddress.Parse("10.0.0.1") : null, "127.0.0.1");
            Assert.True(dns.Start());
            try
            {
                var client = new DnsClient(new List<IPAddress> { Hotspot }, 5000);
                var a = (ARecord)client.Resolve("ssl1.portalgate.example", RecordType.A, RecordClass.INet).AnswerRecords.Single();
                Assert.Equal("10.0.0.1", a.Address.ToString());
                a = (ARecord)client.Resolve("www.example.org", RecordType.A, RecordClass.INet).AnswerRecords.Single();
                Assert.Equal("198.51.100.80", a.Address.ToString());
                Assert.Equal(1, a.TimeToLive);
                a = (ARecord)client.Resolve("www.example.org.portalgate.example", RecordType.A, RecordClass.INet).AnswerRecords.Single();
                Assert.Equal("198.51.100.80", a.Address.ToString());

                CLFirewallRule rule;
                ushort port = 80;
                Assert.NotEqual(ObjMngFirewall.ResultEnum.Free, ObjMngFirewall.CheckRules(HostOrder("10.0.0.20"), 40000, HostOrder("198.51.100.90"), port, CLFirewallRule.ProtocolEnum.TCP, ObjMngFirewall.RuleTypeEnum.NotLoggedInRule, out rule));
                client.Resolve("www.msftconnecttest.com", RecordType.A, RecordClass.INet);
                Assert.Equal(ObjMngFirewall.ResultEnum.Free, ObjMngFirewall.CheckRules(HostOrder("10.0.0.20"), 40000, HostOrder("198.51.100.90"), port, CLFirewallRule.ProtocolEnum.TCP, ObjMngFirewall.RuleTypeEnum.NotLoggedInRule, out rule));
            }
            finally
            {
                dns.Stop();
                upstream.Stop();
            }
        }
    }
}
