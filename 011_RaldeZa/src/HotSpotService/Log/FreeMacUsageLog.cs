/*
 * Tracks which MAC addresses are in use and, once one goes idle, appends its first and last use
 * times to a daily text file. MacInUse records each sighting in a sorted list keyed by the Base64
 * form of the raw address, adding an entry on first sight and refreshing its last-use time
 * afterwards. A timer started by InitCheck runs CheckUsage every minute, which writes and drops
 * entries idle for more than five minutes, while FlushLog writes and drops every entry regardless
 * of age. All three share one lock, and the address set through SetProviderAdapterMAC is never
 * written or removed by either pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace HotSpotService.Log
{
    /// <summary>
    /// Logs Mac usage
    /// </summary>
    public static class FreeMacUsageLog
    {
        /// <summary>
        /// Entry for one mac
        /// </summary>
        public class MacUsageEntry
        {
            /// <summary>
            /// Holds the Base64 text of the raw address, the same string as the list key, so the
            /// removal passes can find the entry by it and EtherAddrToString can decode it back.
            /// </summary>
            public string Mac;
            public DateTime StartTime;
            public DateTime LastUsage;
        }

        /// <summary>
        /// List of all macs in use
        /// </summary>
        static SortedList<string, MacUsageEntry> UsageList = new SortedList<string, MacUsageEntry>();

        /// <summary>
        /// Created with a due time and period of -1, so it stays idle until InitCheck starts it;
        /// its callback runs on a thread-pool thread, which is why it shares the lock with
        /// MacInUse.
        /// </summary>
        static Timer CheckTimer = new Timer(CheckUsage, null, -1, -1);

        static object sLockObject = new object();

        /// <summary>
        /// Base64 key of the adapter to exclude from logging; while it is null no key matches it,
        /// since SortedList keys are never null, and every entry can be written.
        /// </summary>
        static string sLocalNetworkAdapterMAC = null;

        static void CheckUsage(object state)
        {
            lock (sLockObject)
            {
                try
                {
                    // timestamp
                    DateTime Time = DateTime.Now;

                    // Get all old entries
                    List<MacUsageEntry> ListToRemove = new List<MacUsageEntry>();
                    foreach (KeyValuePair<string, MacUsageEntry> pair in UsageList)
                    {
                        if (pair.Key != sLocalNetworkAdapterMAC)
                        {
                            // The test is strictly greater than five minutes: an entry last used
                            // at 10:00 stays at a 10:05 check and is written at 10:06.
                            if ((Time - pair.Value.LastUsage).TotalMinutes > 5)
                            {
                                ListToRemove.Add(pair.Value);
                            }
                        }
                    }

                    // Write to log
                    List<string> ListStrings = new List<string>();
                    foreach (MacUsageEntry Entry in ListToRemove)
                    {
                        // Each line reads address, start time and last use joined by " - ", with
                        // times in the current culture's default format; an address that is not
                        // six bytes long decodes to null, which concatenates as empty text.
                        ListStrings.Add(EtherAddrToString(Convert.FromBase64String(Entry.Mac)) + " - " + Entry.StartTime.ToString() + " - " + Entry.LastUsage.ToString());
                    }

                    if (ListStrings.Count > 0)
                    {
                        string Path = GetAppDataPath() + "\\WLAN\\";
                        // The name comes from the time of writing, so an entry lands in the file
                        // of the day it is flushed, not the day it started.
                        string File = "UsageLog_" + DateTime.Now.ToString("yy-MM-dd") + ".txt";
                        if (!Directory.Exists(Path))
                        {
                            Directory.CreateDirectory(Path);
                        }
                        // Entries are removed only after the append succeeds; if writing throws,
                        // the empty catch leaves them in the list and the next tick writes them
                        // again.
                        System.IO.File.AppendAllLines(Path + File, ListStrings);
                        foreach (MacUsageEntry Entry in ListToRemove)
                        {
                            UsageList.Remove(Entry.Mac);
                        }
                    }
                }
                catch
                {
                }
            }

        }

        public static void FlushLog()
        {
            lock (sLockObject)
            {
                try
                {

                    // Get all old entries
                    List<MacUsageEntry> ListToRemove = new List<MacUsageEntry>();
                    foreach (KeyValuePair<string, MacUsageEntry> pair in UsageList)
                    {
                        // Unlike CheckUsage, no age test is made here, so every tracked address
                        // except the local adapter is written out at once.
                        if (pair.Key != sLocalNetworkAdapterMAC)
                        {
                            ListToRemove.Add(pair.Value);
                        }
                    }

                    // Write to log
                    List<string> ListStrings = new List<string>();
                    foreach (MacUsageEntry Entry in ListToRemove)
                    {
                        ListStrings.Add(EtherAddrToString(Convert.FromBase64String(Entry.Mac)) + " - " + Entry.StartTime.ToString() + " - " + Entry.LastUsage.ToString());
                    }

                    if (ListStrings.Count > 0)
                    {
                        string Path = GetAppDataPath() + "\\WLAN\\";
                        string File = "UsageLog_" + DateTime.Now.ToString("yy-MM-dd") + ".txt";
                        if (!Directory.Exists(Path))
                        {
                            Directory.CreateDirectory(Path);
                        }
                        System.IO.File.AppendAllLines(Path + File, ListStrings);
                        foreach (MacUsageEntry Entry in ListToRemove)
                        {
                            UsageList.Remove(Entry.Mac);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Converting binary coded mac to string
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public static string EtherAddrToString(byte[] addr)
        {
            if (addr == null || addr.Length != 6)
            {
                return null;
            }
            // Each byte becomes two uppercase hex digits, so bytes 0x0A and 0xFF give "0A:FF" for
            // those positions.
            return addr[0].ToString("X2") + ":" + addr[1].ToString("X2") + ":" + addr[2].ToString("X2") + ":" + addr[3].ToString("X2") + ":" + addr[4].ToString("X2") + ":" + addr[5].ToString("X2");
        }

        /// <summary>
        /// Returning the common data path
        /// </summary>
        /// <returns></returns>
        static string GetAppDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Example Vendor";
        }

        /// <summary>
        /// Init the logging
        /// </summary>
        public static void InitCheck()
        {
            // Due time and period are both one minute, so the first check runs a minute after this
            // call; calling it again restarts that schedule.
            CheckTimer.Change(60 * 1000, 60 * 1000);
        }

        /// <summary>
        /// Setting the local mac
        /// </summary>
        /// <param name="mac"></param>
        public static void SetProviderAdapterMAC(byte[] mac)
        {
            if (mac == null)
            {
                return;
            }
            // Stored in Base64 so it compares directly with the list keys; a null argument keeps
            // the previous value.
            sLocalNetworkAdapterMAC = Convert.ToBase64String(mac);
        }

        /// <summary>
        /// This function update a mac entry in the list
        /// </summary>
        /// <param name="mac"></param>
        public static void MacInUse(byte[] mac)
        {
            // Converted before the lock is taken; a null address throws ArgumentNullException here
            // and nothing is recorded.
            string MacString = Convert.ToBase64String(mac);
            lock (sLockObject)
            {
                if (UsageList.ContainsKey(MacString))
                {
                    UsageList[MacString].LastUsage = DateTime.Now;
                }
                else
                {
                    UsageList.Add(MacString, new MacUsageEntry() { LastUsage = DateTime.Now, StartTime = DateTime.Now, Mac = MacString });
                }
            }
        }
    }
}
