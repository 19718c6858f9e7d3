using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Hotspot.Tests
{
    // hotspotservice.exe START in network namespaces of its own (stubs/netns/hotspot-netns.sh, as root; Debian
    // iproute2, udhcpc, ethtool, curl, python3) with the server stand-in beside it; udhcpc on the WLAN side asks for leases,
    // curl there asks the LAN side's web server beyond the LAN (198.51.100.7) through the gateway. The service's data
    // folder (LocalSettings.ini, dhcpleases.dat) is a temporary folder mounted over GetSavePath() for the service alone.
    public class DhcpTests
    {
        static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ServiceTests.Exe), "..", "..", "..", ".."));
        static readonly string ServerExe = ServiceTests.Exe.Replace("011_RaldeZa", Path.Combine("stubs", "HotspotServer")).Replace("hotspotservice.exe", "HotspotServer.exe");

        static Process Start(string program, string arguments, string ns, DataReceivedEventHandler output = null)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = output != null, RedirectStandardInput = true };
            start.EnvironmentVariables["HS_NS"] = ns;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(start);
            if (output != null)
            {
                process.OutputDataReceived += output;
                process.BeginOutputReadLine();
            }
            return process;
        }

        static string Run(string program, string arguments, string ns, bool check = true)
        {
            var lines = new List<string>();
            Process process = Start(program, arguments, ns, (s, e) => { lock (lines) lines.Add(e.Data); });
            Assert.True(process.WaitForExit(60000) && (process.ExitCode == 0 || !check), program + " " + arguments);
            process.WaitForExit();
            lock (lines) return string.Join("\n", lines);
        }

        // the namespaces, the server stand-in and the service; body(namespace, server stand-in, wait for a server stand-in line)
        static void Hotspot(Action<string, Process, Action<string>> body)
        {
            string ns = "hs-" + Process.GetCurrentProcess().Id, data = Path.Combine(Path.GetTempPath(), ns);
            string saveFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Vendor", "WLAN");
            Directory.CreateDirectory(saveFolder);
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "LocalSettings.ini"), "LANNetworkCardID=lan0\nCustomerNetworkCardID=wlan0\n");
            var heard = new BlockingCollection<string>();
            var processes = new List<Process>();
            try
            {
                Script(ns, "up");
                processes.Add(Start("ip", "netns exec " + ns + " mono " + ServerExe, ns, (s, e) => { if (e.Data != null) heard.Add(e.Data); }));
                processes.Add(Start("ip", "netns exec " + ns + " bash -c \"mount --bind '" + data + "' '" + saveFolder + "' && cd / && exec mono '" + ServiceTests.Exe + "' START\"", ns));

                Action<string> hear = text =>
                {
                    string message;
                    do Assert.True(heard.TryTake(out message, 20000), "server stand-in: no " + text);
                    while (!message.Contains(text));
                };
                hear(" gateway "); // the service's HELLO: it goes on to start its parts
                body(ns, processes[0], hear);
            }
            finally
            {
                foreach (Process process in processes)
                {
                    if (!process.HasExited) process.Kill();
                    process.WaitForExit(10000);
                }
                Script(ns, "down");
                Directory.Delete(data, true);
            }
        }

        static string Script(string ns, string verb)
        {
            return Run("bash", Path.Combine(Repo, "stubs", "netns", "hotspot-netns.sh") + " " + verb, ns);
        }

        [Fact]
        public void WlanClientsGetLeasesFromThePool_ServerToldNewDhcpClient()
        {
            Hotspot((ns, server, hear) =>
            {
                var leases = new List<string>();
                foreach (string mac in new[] { "02:00:00:00:10:01", "02:00:00:00:10:02" })
                {
                    Run("ip", "-n " + ns + "-client link set cl0 address " + mac, ns); // a new client
                    Match lease = Regex.Match(Script(ns, "dhcp"), @"lease ([\d.]+)/24 router 10\.0\.0\.1");
                    Assert.True(lease.Success);
                    string ip = lease.Groups[1].Value;
                    byte last = IPAddress.Parse(ip).GetAddressBytes()[3];
                    Assert.True(ip.StartsWith("10.0.0.") && last >= 20 && last < 255, ip); // the pool: DHCPStartIP (20) to below the broadcast address
                    Assert.DoesNotContain(ip, leases);
                    leases.Add(ip);

                    hear(" NEWDHCPCLIENT " + ip + " " + mac);
                }
            });
        }

        [Fact]
        public void ClientGetsThePortalRedirectBeforeLogin_IsNatedToTheLanAfter()
        {
            Hotspot((ns, server, hear) =>
            {
                Run("ip", "-n " + ns + "-client link set cl0 address 02:00:00:00:12:01", ns);
                string ip = Regex.Match(Script(ns, "dhcp"), @"lease ([\d.]+)/24").Groups[1].Value;
                string curl = "netns exec " + ns + "-client curl -s -i -m 10 http://198.51.100.7/";
                Assert.Contains("\nLocation: https://ssl1.portalgate.example:443/DE/login_", Run("ip", curl, ns, false));

                server.StandardInput.WriteLine("login " + ip + " 02:00:00:00:12:01 MEMBER"); // the server's own login
                hear(" push LOGIN");
                string answer = "";
                for (int i = 0; i < 5 && !answer.Contains("LAN web server"); i++)
                    answer = Run("ip", curl, ns, false);
                Assert.Contains("HTTP/1.0 200 OK", answer);
                Assert.Contains("192.168.77.2 - - ", File.ReadAllText("/tmp/" + ns + "-lan-web.log")); // the LAN card's address
            });
        }
    }
}
