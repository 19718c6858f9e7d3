/*
 * A process-wide log writer, created once by getInstance. getInstance reads the debug and DHCP
 * switches from Settings.ini to decide which log types are enabled; error logging is on from the
 * start. WriteLog appends one Base64-encoded UTF-8 line per message to a per-type file under the
 * common application data folder. WriteAdvancedLog only queues messages, which a background thread
 * started in the constructor passes on to WriteLog. A separate in-memory ring buffer keeps the
 * latest 4000 messages until WriteRingBufferLog dumps and clears it into a timestamped file.
 */
using HelperClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Logwriter
{
    public class CLLogwriter
    {
        /// <summary>
        /// Cached log folder, filled lazily by getAppLogFilePath.
        /// </summary>
        string AppDataPath = "";

        /// <summary>
        /// Enabled log types as flags. It starts as ErrorLog only, and ReadSettings may OR in
        /// DebugLog and DHCPLog.
        /// </summary>
        LogFileType WriteLogFileType = LogFileType.ErrorLog;

        /// <summary>
        /// Maximum ring-buffer entries; the oldest entry is dropped once the count reaches this
        /// value.
        /// </summary>
        int RingBufferSize = 4000;

        ArrayList RingBuffer = new ArrayList();
        List<AdvancedBufferContent> AdvancedBuffer = new List<AdvancedBufferContent>();

        private Thread m_AdvancedBufferThread;
        /// <summary>
        /// Auto-reset: several Set calls before the thread wakes collapse into one wake-up, which
        /// still drains the whole buffer.
        /// </summary>
        private AutoResetEvent m_AdvancedBufferEvent = new AutoResetEvent(false);


        /// <summary>
        /// Guards both creating the singleton and every WriteLog file write.
        /// </summary>
        private static readonly object padlock = new object();
        private static readonly object AddToRingBufferlock = new object();
        private static CLLogwriter instance;

        private CLLogwriter()
        {
            m_AdvancedBufferThread = new Thread(new ThreadStart(WaitForMessages));
            m_AdvancedBufferThread.IsBackground = true;
            m_AdvancedBufferThread.Start();
        }

        /// <summary>
        /// Runs forever on the background thread. It holds s_LockAdvancedBuffer while calling
        /// WriteLog, which takes padlock, so WriteAdvancedLog callers wait until the whole batch is
        /// written.
        /// </summary>
        private void WaitForMessages()
        {
            while (true)
            {
                m_AdvancedBufferEvent.WaitOne();

                lock (s_LockAdvancedBuffer)
                {
                    foreach (AdvancedBufferContent content in AdvancedBuffer)
                    {
                        WriteLog(content.Message, content.Source, content.MessageLogFileType);
                    }

                    AdvancedBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// ReadSettings runs only for the first caller, so later edits to Settings.ini don't change
        /// the enabled types.
        /// </summary>
        public static CLLogwriter getInstance()
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new CLLogwriter();
                    instance.ReadSettings();
                }
                return instance;
            }
        }

        private void ReadSettings()
        {
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteDebugLog))
                WriteLogFileType |= LogFileType.DebugLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteDHCPLog))
                WriteLogFileType |= LogFileType.DHCPLog;
        }

        [Flags]
        public enum LogFileType : long
        {
            None = (long)0,
            ErrorLog = (long)1,
            DebugLog = (long)2,
            DHCPLog = (long)4,
        }

        public bool WriteAdvancedLog(string errorMessage, string source, LogFileType type)
        {
            lock (s_LockAdvancedBuffer)
            {
                try
                {
                    // Every bit of type must be enabled. Example: enabled ErrorLog|DebugLog (3)
                    // and type DHCPLog (4) give 3 & 4 = 0, not 4, so the message is rejected. Type
                    // None (0) passes here.
                    if ((WriteLogFileType & type) != type) return false;

                    AdvancedBuffer.Add(new AdvancedBufferContent() { Message = errorMessage, Source = source, MessageLogFileType = type });
                    m_AdvancedBufferEvent.Set();

                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool WriteLog(string ErrorMessage, string Source, LogFileType type)
        {
            lock (padlock)
            {
                try
                {
                    if ((WriteLogFileType & type) != type) return false;
                    string strType = GetLogFileName(type);
                    // Only the three single types have file names. None, or a combined value such
                    // as ErrorLog|DebugLog, passes the filter above but stops here with false.
                    if (string.IsNullOrEmpty(strType)) return false;

                    if (!Directory.Exists(getAppLogFilePath()))
                    {
                        Directory.CreateDirectory(getAppLogFilePath());
                    }
                    //Datei erstellen
                    using (StreamWriter w = new StreamWriter(getAppLogFilePath() + @"\" + strType, true))
                    {
                        string date = DateTime.Now.ToString();
                        // Each line is Base64 of the UTF-8 text "date: source:message", so the
                        // file must be decoded line by line. The date uses the current culture's
                        // format.
                        w.WriteLine(ConvertStringToBase64String(date + ": " + Source + ":" + ErrorMessage));
                        w.Close();
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        private string GetLogFileName(LogFileType type)
        {
            switch (type)
            {
                case LogFileType.ErrorLog:
                    return "WLANError.log";

                case LogFileType.DebugLog:
                    return "WLANDebug.log";

                case LogFileType.DHCPLog:
                    return "WLANDHCP.log";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Records messages regardless of the enabled types and without padlock, adding the managed
        /// thread id. When the buffer is full, RemoveAt(0) drops the oldest entry and shifts the
        /// rest. Returns true in every case.
        /// </summary>
        public bool AddMessageToRingBuffer(string ErrorMessage, string Source)
        {
            lock (AddToRingBufferlock)
            {
                if (RingBuffer.Count >= RingBufferSize) RingBuffer.RemoveAt(0);
                string date = DateTime.Now.ToString();
                RingBuffer.Add(date + ": " + Thread.CurrentThread.ManagedThreadId.ToString() + ": " + Source + ":" + ErrorMessage);
            }
            return true;
        }

        public bool WriteRingBufferLog(LogFileType type)
        {
            try
            {
                string strType = null;
                // None passes this check. GetLogFileName then returns null, which concatenates as
                // empty, so the file is named only RingBuffer plus the stamp.
                if ((WriteLogFileType & type) != type) return false;
                if (RingBuffer.Count == 0) return false;
                // The name is "RingBuffer" plus a ddMMyyyyHHmmss stamp and the type's log name. Two
                // dumps within the same second append to one file.
                strType = "RingBuffer" + DateTime.Now.ToString("ddMMyyyyHHmmss") + GetLogFileName(type);
                if (!Directory.Exists(getAppLogFilePath()))
                {
                    Directory.CreateDirectory(getAppLogFilePath());
                }

                //Datei erstellen
                using (StreamWriter w = new StreamWriter(getAppLogFilePath() + @"\" + strType, true))
                {
                    // Holding AddToRingBufferlock across the writes and Clear keeps a message
                    // added meanwhile from being cleared without being written.
                    lock (AddToRingBufferlock)
                    {
                        for (int i = 0; i < RingBuffer.Count; i++)
                        {
                            string strRingBufferZeile = (string)RingBuffer[i];
                            if (strRingBufferZeile != null)
                                w.WriteLine(ConvertStringToBase64String(strRingBufferZeile));
                        }

                        RingBuffer.Clear();
                    }
                    w.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends each line, Base64-encoded, to fileName in the log folder, independent of the
        /// enabled types and without padlock. A null or empty list returns false before anything is
        /// created.
        /// </summary>
        public bool WriteLogFile(List<string> lines, string fileName)
        {
            try
            {
                if (lines == null || lines.Count == 0) return false;
                if (!Directory.Exists(getAppLogFilePath()))
                {
                    Directory.CreateDirectory(getAppLogFilePath());
                }

                //Datei erstellen
                using (StreamWriter w = new StreamWriter(getAppLogFilePath() + @"\" + fileName, true))
                {
                    foreach (string line in lines)
                    {
                        w.WriteLine(ConvertStringToBase64String(line));
                    }
                    w.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private string ConvertStringToBase64String(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// The folder is computed once and cached, so any non-empty AppDataPath set earlier wins.
        /// </summary>
        public string getAppLogFilePath()
        {
            if (string.IsNullOrEmpty(AppDataPath))
            {
                AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Fabrikam\HotSpot\Logs";
            }
            return AppDataPath;
        }

        /// <summary>
        /// Calls to this method are dropped unless DEBUG is defined where they are made. When it
        /// does run, getAppLogFilePath returns the assembly folder from then on.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetDebugAppDataPath()
        {
            AppDataPath = GetAppPath();
        }

        /// <summary>
        /// Same derivation as in CLReadSettings: the file-URI prefix is cut and a trailing
        /// backslash dropped.
        /// </summary>
        private string GetAppPath()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            if (path.EndsWith(@"\")) return path.Substring(0, path.Length - 1);
            return path;
        }

        /// <summary>
        /// Guards AdvancedBuffer between WriteAdvancedLog and the background drain in
        /// WaitForMessages.
        /// </summary>
        private static readonly object s_LockAdvancedBuffer = new object();
        /// <summary>
        /// One queued message with its source and target log type, written later by
        /// WaitForMessages.
        /// </summary>
        public class AdvancedBufferContent{
            public string Message { get; set; }
            public LogFileType MessageLogFileType { get; set; }
            public string Source { get; set; }
        }
    }
}
