/*
 * Runs the TCP listener through which a controller program talks to this service, and answers its
 * commands. Init creates one ServerCommunication under a lock, hooks its data, connect and
 * disconnect events and listens on port 8655; a disconnect goes through Reinitialize, which tears
 * that object down and calls Init to listen again. On connect the current DNS, DHCP, firewall and
 * gateway states are pushed, and incoming messages are dispatched on their first field to a ping
 * reply, a settings reload, a service stop or a syslog dump.
 */
using AdvancedTCPCommunication;
using RaldeZa.WebServer;
using System;
using System.Text.RegularExpressions;
using HotSpotService.Misc;

namespace RaldeZa
{
    //Communication with ControllerProgramm.
    public class CLServiceControllerCommunication
    {
        private static bool s_Initialized = false;
        private static object sLockObject = new object();
        public static ServerCommunication serverComm;

        public static void Init()
        {
            lock (sLockObject)
            {
                try
                {
                    // Once a listener is up, repeated calls do nothing; only Reinitialize clears
                    // this flag.
                    if (s_Initialized)
                        return;

                    //Bindung aktualisieren, damit bei erneutem Verbindungsaufbau das Event in der lokalen Instanz geprüft wird.
                    serverComm = new ServerCommunication();
                    serverComm.DataArrival += serverComm_DataArrival;
                    serverComm.Connect += serverComm_Connect;
                    serverComm.DisConnect += serverComm_DisConnect;

                    serverComm.ListenOnPort(8655);

                    Logwriter.CLLogwriter.getInstance().WriteLog(
                        "CommunicationINIT OK",
                        "ServiceControllerCommunication.Init",
                        Logwriter.CLLogwriter.LogFileType.DebugLog);

                    // Set last, so an exception in any step above leaves it false and a later Init
                    // starts over.
                    s_Initialized = true;
                }
                catch (Exception ex)
                {
                    Logwriter.CLLogwriter.getInstance().WriteLog(
                        ex.Message,
                        "ServiceControllerCommunication.Init",
                        Logwriter.CLLogwriter.LogFileType.ErrorLog);
                }
            }
        }

        private static void Reinitialize()
        {
            lock (sLockObject)
            {
                // Cleared first so the Init call at the end does not return early.
                s_Initialized = false;

                if (serverComm != null)
                {
                    try
                    {
                        // Handlers are detached so the discarded instance no longer calls into
                        // this class; if any of these steps throws, serverComm keeps its old
                        // value, but Init replaces it anyway.
                        serverComm.DataArrival -= serverComm_DataArrival;
                        serverComm.Connect -= serverComm_Connect;
                        serverComm.DisConnect -= serverComm_DisConnect;
                        serverComm.CloseSockets();
                        serverComm = null;
                    }
                    catch
                    {
                    }
                }

                // The lock is already held here; Monitor locks are reentrant, so Init takes it
                // again on the same thread without blocking.
                Init();
            }
        }

        static void serverComm_DisConnect(object sender, DisConnectEventArgs e)
        {
            Logwriter.CLLogwriter.getInstance().WriteLog("Connection to Controller lost.",
                "CLServiceControllerCommunication",
                Logwriter.CLLogwriter.LogFileType.DebugLog);
            Reinitialize();
        }
        static void serverComm_Connect(object sender, ConnectEventArgs e)
        {
            Logwriter.CLLogwriter.getInstance().WriteLog("Connection to Controller established.",
                "CLServiceControllerCommunication",
                Logwriter.CLLogwriter.LogFileType.DebugLog);

            //Aktuelle Einstellungen senden.
            SendRunningStates(WLANMain.Instance.DNSRunning,
                    WLANMain.Instance.DHCPRunning,
                    WLANMain.Instance.FirewallRunning,
                    WLANMain.Instance.GatewayRunning);
        }

        /// <summary>
        /// Informationen ueber den Zustand des Dienstes an Controller senden.
        /// </summary>
        /// <param name="dns"></param>
        /// <param name="dhcp"></param>
        /// <param name="firewall"></param>
        /// <param name="gateway"></param>
        public static void SendRunningStates(bool dns, bool dhcp, bool firewall, bool gateway)
        {
            try
            {
                // Nothing is sent while no listener exists, and send errors are discarded; with
                // DNS, firewall and gateway running and DHCP stopped, the message is
                // SERVICERUNNING, the separator, then 1011.
                if (serverComm != null)
                    serverComm.SendData("SERVICERUNNING" +
                    ServerCommunication.cTXTSep +
                    (dns ? '1' : '0') +
                    (dhcp ? '1' : '0') +
                    (firewall ? '1' : '0') +
                    (gateway ? '1' : '0'));
            }
            catch { }
        }

        private static void serverComm_DataArrival(object sender, DataArrivalEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data))
            {
                return;
            }
            // cTXTSep is used as a regular expression pattern; the text before the first separator
            // picks the command, and any unknown command is ignored.
            string firstValue = Regex.Split(e.Data, ServerCommunication.cTXTSep)[0];
            switch (firstValue)
            {
                case "PING":
                    serverComm.SendData("PONG");
                    break;
                case "LOCALSETTINGSCHANGED":
                    //Local settings haben sich geändert.
                    WLANMain.Instance.HandleLocalSettingsChanged();
                    break;

                case "CLOSESERVICE":
                    //Dienst schließen.
                    WLANMain.Instance.Stop(true);
                    break;

                case "GETSYSLOG":
                    // Unlike the PING reply, this goes back on the socket the request came from,
                    // with the whole serialized syslog, entries joined by <SEP> and fields split
                    // by <|>, encoded as one Base64 string.
                    serverComm.SendData(e.DataSocket, "SYSLOG" + ServerCommunication.cTXTSep + 
                        ICWLANHelper.ConvertStringToBase64String(Syslog.Instance.GetSerializedSyslog()));
                    break;
            }
        }
    }
}
