// The firewall rules (ObjMngFirewall): captive rules, user rules from SETOPTIONS, free websites, restart.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using AdvancedTCPCommunication;
using RaldeZa;
using RaldeZa.Firewall;
using Xunit;
using R = RaldeZa.Firewall.ObjMngFirewall.ResultEnum;

namespace Hotspot.Tests
{
    [Collection("Hotspot")]
    public class FirewallTests
    {
        public FirewallTests(GatewayFixture gw)
        {
        }

        private static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

        /// <summary>One rule in the 20-field form CLICWLANFirewallRule reads (name plain here, base64 on the wire).</summary>
        public static string Rule(string name, int direction, int protocol, int localIPType, int localPortType, int remoteIPType, int remotePortType,
            string localIPFrom, string localIPTo, int localPortFrom, int localPortTo, string remoteIPFrom, string remoteIPTo, int remotePortFrom,
            int remotePortTo, int action, string redirectIP, int redirectPort, int sortIndex, bool disabled)
        {
            return string.Join("<>", B64(name), direction, protocol, localIPType, localPortType, remoteIPType, remotePortType, localIPFrom, localIPTo,
                localPortFrom, localPortTo, remoteIPFrom, remoteIPTo, remotePortFrom, remotePortTo, action, redirectIP, redirectPort, sortIndex, disabled ? "1" : "0");
        }

        /// <summary>The server's SETOPTIONS (firewall setting 3 = rules, LAN blocked, auto-logout on) handed to ObjMngCommunication as it arrives.</summary>
        public static void ApplyOptions(params string[] rules)
        {
            string rulesField = B64(string.Join(";", Array.ConvertAll(rules, B64)));
            string options = string.Join(";", "0", "", "1", "30", "1", "3", "1", B64("Welcome"), "3", "0", "0", rulesField, "", "", "0", "0");
            MethodInfo arrival = typeof(ObjMngCommunication).GetMethod("m_ClientComm_DataArrival", BindingFlags.NonPublic | BindingFlags.Instance);
            string data = "SETOPTIONS" + ClientCommunication.cTXTSep + options;
            arrival.Invoke(ObjMngCommunication.getInstance(), new object[] { null, new DataArrivalEventArgs(null, data, data.Length) });
        }

        private static R Check(string src, int sport, string dst, int dport, CLFirewallRule.ProtocolEnum protocol, ObjMngFirewall.RuleTypeEnum type)
        {
            CLFirewallRule rule;
            return ObjMngFirewall.CheckRules(HostOrder(src), (ushort)sport, HostOrder(dst), (ushort)dport, protocol, type, out rule);
        }

        private static uint HostOrder(string ip)
        {
            return (uint)IPAddress.NetworkToHostOrder((int)IPAddress.Parse(ip).Address);
        }

        [Fact]
        public void CaptiveRules_LetPortalDnsDhcpAndFreeWebsitesThrough_BlockTheRest()
        {
            const CLFirewallRule.ProtocolEnum tcp = CLFirewallRule.ProtocolEnum.TCP, udp = CLFirewallRule.ProtocolEnum.UDP;
            const ObjMngFirewall.RuleTypeEnum captive = ObjMngFirewall.RuleTypeEnum.NotLoggedInRule;
            Assert.Equal(R.Allowed, Check("10.0.0.60", 40000, "198.51.100.7", 80, tcp, captive));
            Assert.Equal(R.Allowed, Check("198.51.100.7", 80, "10.0.0.60", 40000, tcp, captive));
            Assert.Equal(R.Allowed, Check("10.0.0.60", 40000, "10.0.0.1", 443, tcp, captive));
            Assert.Equal(R.Allowed, Check("10.0.0.60", 5353, "10.0.0.1", 53, udp, captive));
            Assert.Equal(R.Allowed, Check("10.0.0.60", 68, "10.0.0.1", 67, udp, captive));
            Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "198.51.100.7", 443, tcp, captive));
            Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "192.168.77.5", 80, tcp, captive));
            Assert.Equal(R.Blocked, Check("198.51.100.7", 443, "10.0.0.60", 40000, tcp, captive));

            ObjMngFirewall.SetFreewebsites(new List<uint> { HostOrder("203.0.113.9") });
            Assert.Equal(R.Free, Check("10.0.0.60", 40000, "203.0.113.9", 443, tcp, captive));
            Assert.Equal(R.Free, Check("203.0.113.9", 443, "10.0.0.60", 40000, tcp, captive));
            Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "203.0.113.9", 25, tcp, captive));
            ObjMngFirewall.SetFreewebsites(new List<uint>());
        }

        [Fact]
        public void UserRulesFromSetOptions_AreSortedMatchedFirstAndDisabledOnesSkipped()
        {
            const CLFirewallRule.ProtocolEnum tcp = CLFirewallRule.ProtocolEnum.TCP, udp = CLFirewallRule.ProtocolEnum.UDP;
            const ObjMngFirewall.RuleTypeEnum loggedIn = ObjMngFirewall.RuleTypeEnum.LoggedInRule;
            ApplyOptions(
                Rule("block smtp", 2, 1, 3, 3, 3, 1, "", "", 0, 0, "", "", 25, 0, 2, "", 0, 2, false),
                Rule("relay allowed", 2, 1, 3, 3, 1, 1, "", "", 0, 0, "198.51.100.25", "", 25, 0, 1, "", 0, 1, false),
                Rule("no web (off)", 2, 4, 3, 3, 3, 3, "", "", 0, 0, "", "", 0, 0, 2, "", 0, 0, true),
                Rule("games", 2, 2, 3, 3, 3, 2, "", "", 0, 0, "", "", 6000, 6010, 2, "", 0, 3, false),
                Rule("no rdp in", 1, 1, 2, 1, 3, 3, "10.0.0.20", "10.0.0.99", 3389, 0, "", "", 0, 0, 2, "", 0, 4, false));
            Assert.Equal(R.Allowed, Check("10.0.0.60", 40000, "198.51.100.25", 25, tcp, loggedIn));
            Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "198.51.100.26", 25, tcp, loggedIn));
            Assert.Equal(R.NotFound, Check("10.0.0.60", 40000, "198.51.100.26", 80, tcp, loggedIn));
            Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "198.51.100.26", 6005, udp, loggedIn));
            Assert.Equal(R.NotFound, Check("10.0.0.60", 40000, "198.51.100.26", 6011, udp, loggedIn));
            Assert.Equal(R.Blocked, Check("198.51.100.26", 50000, "10.0.0.60", 3389, tcp, loggedIn));
            Assert.Equal(R.NotFound, Check("10.0.0.60", 3389, "198.51.100.26", 50000, tcp, loggedIn));
            Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "192.168.77.5", 445, tcp, loggedIn));
            ApplyOptions();
        }

        [Fact]
        public void Restart_KeepsOnlyTheNewCaptiveRules_AndAppliesOptionsReceivedBefore()
        {
            try
            {
                // options that came while the firewall was not set up (SETOPTIONS before ObjMngFirewall.Initialize)
                ApplyOptions();
                ICWLANSettings.Instance.SetData(string.Join(";", "0", "", "1", "30", "1", "3", "1", "", "3", "0", "0",
                    B64(B64(Rule("no ssh", 2, 1, 3, 3, 3, 1, "", "", 0, 0, "", "", 22, 0, 2, "", 0, 1, false)))));
                GatewayFixture.InitFirewall(50);
                Assert.Equal(R.NotFound, Check("10.0.0.30", 40000, "198.51.100.7", 25, CLFirewallRule.ProtocolEnum.TCP, ObjMngFirewall.RuleTypeEnum.NotLoggedInRule));
                Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "198.51.100.7", 25, CLFirewallRule.ProtocolEnum.TCP, ObjMngFirewall.RuleTypeEnum.NotLoggedInRule));
                Assert.Equal(R.Blocked, Check("10.0.0.60", 40000, "198.51.100.7", 22, CLFirewallRule.ProtocolEnum.TCP, ObjMngFirewall.RuleTypeEnum.LoggedInRule));
            }
            finally
            {
                ApplyOptions();
                GatewayFixture.InitFirewall(20);
            }
        }
    }
}
