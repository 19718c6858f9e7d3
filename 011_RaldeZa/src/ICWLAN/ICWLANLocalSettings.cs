using System;
using System.Collections.Generic;
using System.IO;

namespace ICWLAN
{
    /// <summary>
    /// Settings of this machine that the controller program writes and the service reads at start and
    /// on LOCALSETTINGSCHANGED: LocalSettings.ini in GetSavePath(), one "Key=Value" a line.
    /// Missing keys keep their defaults (ServiceIP 127.0.0.1, DHCPStartIP 20).
    /// </summary>
    public class ICWLANLocalSettings
    {
        private static readonly object s_Lock = new object();
        private static ICWLANLocalSettings s_Instance = null;

        public string LANNetworkCardMAC { get; set; }
        public string LANNetworkCardID { get; set; }
        public string CustomerNetworkCardMAC { get; set; }
        public string CustomerNetworkCardID { get; set; }
        public string ServiceIP { get; set; }
        public int DHCPStartIP { get; set; }
        public bool UseUserDefinedWebsites { get; set; }
        public string UserDefinedWebsitesFolder { get; set; }

        public static ICWLANLocalSettings Instance
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new ICWLANLocalSettings();
                        s_Instance.Load();
                    }
                    return s_Instance;
                }
            }
        }

        public static string GetSavePath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Example Vendor\WLAN";
            try
            {
                Directory.CreateDirectory(path);
            }
            catch
            {
            }
            return path;
        }

        public void Load()
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                string fileName = GetSavePath() + @"\LocalSettings.ini";
                if (File.Exists(fileName))
                {
                    foreach (string line in File.ReadAllLines(fileName))
                    {
                        int pos = line.IndexOf('=');
                        if (pos > 0 && !line.TrimStart().StartsWith(";"))
                        {
                            values[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "ICWLANLocalSettings.Load", Logwriter.CLLogwriter.LogFileType.ErrorLog);
            }

            LANNetworkCardMAC = GetValue(values, "LANNetworkCardMAC");
            LANNetworkCardID = GetValue(values, "LANNetworkCardID");
            CustomerNetworkCardMAC = GetValue(values, "CustomerNetworkCardMAC");
            CustomerNetworkCardID = GetValue(values, "CustomerNetworkCardID");
            ServiceIP = GetValue(values, "ServiceIP") ?? "127.0.0.1";
            int startIP;
            DHCPStartIP = int.TryParse(GetValue(values, "DHCPStartIP"), out startIP) ? startIP : 20;
            string useUserDefined = (GetValue(values, "UseUserDefinedWebsites") ?? "").ToUpperInvariant();
            UseUserDefinedWebsites = useUserDefined == "1" || useUserDefined == "TRUE";
            UserDefinedWebsitesFolder = GetValue(values, "UserDefinedWebsitesFolder");
        }

        private static string GetValue(Dictionary<string, string> values, string key)
        {
            string value;
            if (values.TryGetValue(key, out value) && value.Length > 0)
            {
                return value;
            }
            return null;
        }
    }
}
