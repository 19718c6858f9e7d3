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
    // HS-10: hotspotservice.exe START in network namespaces of its own (stubs/netns/hotspot-netns.sh, as root; Debian
    // iproute2 and udhcpc) with the server stand-in beside it; udhcpc on the WLAN side asks for leases. The service's data
    // folder (LocalSettings.ini, dhcpleases.dat) is a temporary folder mounted over GetSavePath() for the service alone.
    public class DhcpTests
    {
        static readonly string Repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ServiceTests.Exe), "..", "..", "..", ".."));
        static readonly string ServerExe = ServiceTests.Exe.Replace("011_RaldeZa", Path.Combine("stubs", "HotspotServer")).Replace("hotspotservice.exe", "HotspotServer.exe");

        static Process Start(string program, string arguments, string ns, DataReceivedEventHandler output = null)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = output != null };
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

        static string Run(string program, string arguments, string ns)
        {
            var lines = new List<string>();
            Process process = Start(program, arguments, ns, (s, e) => { lock (lines) lines.Add(e.Data); });
            Assert.True(process.WaitForExit(60000) && process.ExitCode == 0, program + " " + arguments);
            process.WaitForExit();
            lock (lines) return string.Join("\n", lines);
        }

        static string Script(string ns, string verb)
        {
            return Run("bash", Path.Combine(Repo, "stubs", "netns", "hotspot-netns.sh") + " " + verb, ns);
        }

        [Fact]
        public void HS10_WlanClientsGetLeasesFromThePool_LeaseFileWritten_ServerToldNewDhcpClient()
        {
            string ns = "hs10-" + Process.GetCurrentProcess().Id, data = Path.Combine(Path.GetTempPath(), ns);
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
                    Assert.Contains(mac + ";" + ip + ";", File.ReadAllText(Path.Combine(data, "dhcpleases.dat")));
                }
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
    }
}
