using System;
using System.IO;
using System.Reflection;

namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Writes the communication debug log, if Settings.ini sets WriteCommunicationDebugLog.
    /// The folder is LogFolder of Settings.ini, else the folder of this library.
    /// </summary>
    public class CommLogWriter
    {
        public enum CommLogFileType
        {
            CommunicationDebugLog = 1
        }

        private static readonly object padlock = new object();
        private static CommLogWriter instance = null;

        public static CommLogWriter Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CommLogWriter();
                    }
                    return instance;
                }
            }
        }

        private CommLogWriter()
        {
        }

        public bool WriteLog(string message, string source, CommLogFileType type)
        {
            lock (padlock)
            {
                try
                {
                    if (type != CommLogFileType.CommunicationDebugLog
                        || !CommSettingsReader.Instance.GetINIValueBool(CommSettingsReader.IniEntries.iniWriteCommunicationDebugLog))
                        return false;

                    string folder = GetLogFolder();
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    using (StreamWriter sw = new StreamWriter(folder + "\\CommunicationDebug.log", true))
                    {
                        sw.WriteLine(DateTime.Now.ToString() + ": " + source + ":" + message);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        private string GetLogFolder()
        {
            string folder = CommSettingsReader.Instance.GetINIValueString(CommSettingsReader.IniEntries.iniLogFolder);
            if (!string.IsNullOrEmpty(folder))
                return folder;
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
