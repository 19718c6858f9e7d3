using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AdvancedTCPCommunication;
using CodePlex.JPMikkers.DHCP;
using RaldeZa;
using RaldeZa.WebServer;
using Xunit;

namespace Hotspot.Tests
{
    // The service's start, its controller link (:8655) and its server link (ServiceIP:8654,
    // 127.0.0.1 when no LocalSettings.ini names another). The test plays the controller and the server. The service
    // runs in its own process (its Stop would stop the gateway the other tests run in this one); controller links stay
    // open: a controller that disconnects makes the service close and reopen all controller links.
    [Collection("Hotspot")]
    public class ServiceTests
    {
        static readonly string Sep = ServerCommunication.cTXTSep;
        const string GatewayHello = "HELLO. PLEASURE TO MEET YOU, TOO!";
        static readonly Link Server = Link.Serve(8654);
        // the server link of this process (ObjMngCommunication), started once
        static readonly Lazy<bool> ServerLink = new Lazy<bool>(() =>
        {
            Server.Drain();
            ObjMngCommunication.getInstance().Start();
            Server.WaitFor(GatewayHello);
            return true;
        });

        class Link
        {
            public ServerCommunication ServerComm;
            public ClientCommunication ClientComm;
            readonly BlockingCollection<string> m_Received = new BlockingCollection<string>();

            public static Link Serve(int port)
            {
                var link = new Link { ServerComm = new ServerCommunication { UseEncryption = true } };
                link.ServerComm.Connect += (s, e) => link.ServerComm.SendData(e.ClientSocket, "HELLO. PLEASURE TO MEET YOU!");
                link.ServerComm.DataArrival += (s, e) => link.m_Received.Add(e.Data);
                link.ServerComm.DataArrival += (s, e) => { if (e.Data == "PING") link.ServerComm.SendData(e.DataSocket, "PONG"); };
                link.ServerComm.ListenOnPort(port);
                return link;
            }

            public static Link Controller()
            {
                var link = new Link { ClientComm = new ClientCommunication() };
                link.ClientComm.DataArrival += (s, e) => link.m_Received.Add(e.Data);
                for (int i = 0; i < 50 && !link.ClientComm.Connect("127.0.0.1", 8655); i++)
                    Thread.Sleep(200);
                return link;
            }

            public string WaitFor(string start)
            {
                string message;
                while (m_Received.TryTake(out message, 15000))
                    if (message.StartsWith(start))
                        return message;
                throw new System.TimeoutException("no " + start);
            }

            public void Drain()
            {
                string message;
                while (m_Received.TryTake(out message)) { }
            }
        }

        static T Call<T>(string method, params object[] args)
        {
            MethodInfo m = typeof(WLANMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            return (T)m.Invoke(m.IsStatic ? null : WLANMain.Instance, args);
        }

        static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        internal static readonly string Exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..",
            "011_RaldeZa", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48", "hotspotservice.exe"));

        // The service as its users start it (README): its own process, working directory '/'; ended at the latest by the test.
        static void Run(string program, string arguments, Action<Process> test)
        {
            var start = new ProcessStartInfo(program, arguments) { WorkingDirectory = "/", UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Server.Drain();
            Process process = Process.Start(start);
            try
            {
                Server.WaitFor(GatewayHello);
                test(process);
            }
            finally
            {
                if (!process.HasExited)
                    process.Kill();
            }
        }

        [Fact]
        public void ServiceHostRunsTheServiceUnderTheInstalledName()
        {
            string lockFile = Path.Combine(Path.GetTempPath(), "hotspotservice-" + Guid.NewGuid().ToString("N") + ".lock");
            Run("mono-service", "--debug -n:HotSpotService -l:" + lockFile + " " + Exe, host =>
            {
                Link.Controller().WaitFor("SERVICERUNNING");
                Process.Start("kill", File.ReadAllText(lockFile).Trim()).WaitForExit();
                Assert.True(host.WaitForExit(15000));
            });
        }

        [Fact]
        public void StartRunsUntilTheControllerClosesTheService()
        {
            Run("mono", Exe + " START", service =>
            {
                Assert.False(service.WaitForExit(1000));
                Link.Controller().ClientComm.SendData("CLOSESERVICE");
                Assert.True(service.WaitForExit(15000));
            });
        }

        [Fact]
        public void ControllerLinkAnswersAndRestartsOnLocalSettingsChanged()
        {
            Run("mono", Exe + " START", service =>
            {
                Link controller = Link.Controller();
                Assert.Matches("^SERVICERUNNING" + Sep + "[01]{4}$", controller.WaitFor("SERVICERUNNING"));
                controller.ClientComm.SendData("PING");
                controller.WaitFor("PONG");
                controller.ClientComm.SendData("GETSYSLOG");
                Convert.FromBase64String(controller.WaitFor("SYSLOG").Substring(("SYSLOG" + Sep).Length));

                Server.Drain();
                controller.ClientComm.SendData("LOCALSETTINGSCHANGED");
                Server.WaitFor(GatewayHello); // the restart connects to the server again
                Thread.Sleep(1000);
                controller.ClientComm.SendData("CLOSESERVICE");
                Assert.True(service.WaitForExit(15000));
            });
        }

        [Fact]
        public void ServerLinkAppliesOptionsLoginsAndGetsDhcpClients()
        {
            _ = ServerLink.Value;
            string b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("free.example"));
            Server.ServerComm.SendData("SETOPTIONS" + Sep + "1;;1;45;1;2;2;;1;0;0;;;" + Convert.ToBase64String(Encoding.UTF8.GetBytes(b64)) + ";0;0");
            WaitUntil(() => ICWLANSettings.Instance.AutoLogoutMinutes == 45);
            Assert.Equal(ICWLANSettings.LanguageEnum.English, ICWLANSettings.Instance.StandardLanguage);
            Assert.Equal(new[] { "free.example" }, ICWLANSettings.Instance.FreeDomains);

            Server.ServerComm.SendData("LOGIN" + Sep + "10.0.0.77" + Sep + "02:00:00:00:00:77" + Sep + "MEMBER");
            WaitUntil(() => Call<CLHttpsWebServer.IPLoginState>("GetIPLoginState", "10.0.0.77") == CLHttpsWebServer.IPLoginState.LoggedIn);
            Server.ServerComm.SendData("LOGOUT" + Sep + "10.0.0.77");
            WaitUntil(() => Call<CLHttpsWebServer.IPLoginState>("GetIPLoginState", "10.0.0.77") == CLHttpsWebServer.IPLoginState.NotLoggedIn);
            Server.ServerComm.SendData("LOGGEDINCLIENTS" + Sep + "10.0.0.78|02:00:00:00:00:78|GUEST<>10.0.0.79|02:00:00:00:00:79|LOGINCODE");
            WaitUntil(() => Call<CLHttpsWebServer.IPLoginState>("GetIPLoginState", "10.0.0.79") == CLHttpsWebServer.IPLoginState.LoggedIn);

            Func<string, byte, DHCPClient> client = (ip, last) =>
            {
                var c = new DHCPClient();
                typeof(DHCPClient).GetProperty("IPAddress").SetValue(c, IPAddress.Parse(ip));
                typeof(DHCPClient).GetProperty("HardwareAddress").SetValue(c, new byte[] { 2, 0, 0, 0, 0, last });
                return c;
            };
            Server.Drain();
            Call<object>("M_DHCP_OnStatusChange", null, new DHCPStopEventArgs
            {
                AddedClients = new List<DHCPClient> { client("10.0.0.20", 0x20) },
                RemovedClients = new List<DHCPClient> { client("10.0.0.21", 0x21) }
            });
            Assert.Equal("NEWDHCPCLIENT" + Sep + "10.0.0.20" + Sep + Convert.ToBase64String(Encoding.UTF8.GetBytes("02:00:00:00:00:20")), Server.WaitFor("NEWDHCPCLIENT"));
            Assert.StartsWith("REMOVEDDHCPCLIENT" + Sep + "10.0.0.21" + Sep, Server.WaitFor("REMOVEDDHCPCLIENT"));
        }

        [Fact]
        public void AutoLogoutLogsOutClientsWithTooLittleTraffic_DologoutToServer()
        {
            _ = ServerLink.Value;
            const string ip = "10.0.0.80";
            var asked = new ConcurrentQueue<string>();
            DataArrivalEventHandler answer = (s, e) =>
            {
                string[] m = Regex.Split(e.Data, Sep);
                if (m[0] == "AWAIT" && m[2] == "DOLOGOUT")
                {
                    asked.Enqueue(m[3]);
                    Server.ServerComm.SendData(e.DataSocket, m[1] + Sep + "OK" + Sep + "0");
                }
            };
            Server.ServerComm.DataArrival += answer;
            try
            {
                Server.ServerComm.SendData("LOGIN" + Sep + ip + Sep + "02:00:00:00:00:80" + Sep + "MEMBER");
                WaitUntil(() => Call<CLHttpsWebServer.IPLoginState>("GetIPLoginState", ip) == CLHttpsWebServer.IPLoginState.LoggedIn);
                // SETOPTIONS: AutoLogout on, AutoLogoutMinutes; then a tick of the service's 15 s auto-logout timer. The client has had
                // no traffic; logged in less than 30 minutes ago it stays, with 0 minutes (the code takes it: no minute's wait) it goes.
                foreach (int minutes in new[] { 30, 0 })
                {
                    Server.ServerComm.SendData("SETOPTIONS" + Sep + "1;;1;" + minutes + ";1;2;2;;1;0;0;;;;0;0");
                    WaitUntil(() => ICWLANSettings.Instance.AutoLogout && ICWLANSettings.Instance.AutoLogoutMinutes == minutes);
                    Call<object>("s_AutoLogoutTimer_Elapsed", null, null);
                    Assert.Equal(minutes == 0, asked.Contains(ip));
                    Assert.Equal(minutes == 0 ? CLHttpsWebServer.IPLoginState.NotLoggedIn : CLHttpsWebServer.IPLoginState.LoggedIn,
                        Call<CLHttpsWebServer.IPLoginState>("GetIPLoginState", ip));
                }
            }
            finally
            {
                Server.ServerComm.DataArrival -= answer;
            }
        }
    }
}
