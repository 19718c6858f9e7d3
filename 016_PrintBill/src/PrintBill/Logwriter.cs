using System;
using System.IO;
using System.Text;

namespace PrintBill
{
    /// <summary>
    /// PrintBill's log: each entry is one Base64 line of "date: source:message" (as the project's other log
    /// writers write them) in %ProgramData%\dorvono\PrintPreview\Logs, written when Settings.ini has WriteDebugLog.
    /// </summary>
    public class Logwriter
    {
        [Flags]
        public enum LogFileType : long
        {
            DebugLog = 2,
        }

        private static readonly object padlock = new object();
        private static Logwriter instance;

        private string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\dorvono\PrintPreview\Logs";

        public static Logwriter getInstance()
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new Logwriter();
                }
                return instance;
            }
        }

        public bool WriteLog(string ErrorMessage, string Source, LogFileType type)
        {
            lock (padlock)
            {
                try
                {
                    if (!CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteDebugLog))
                        return false;

                    if (!Directory.Exists(AppDataPath))
                    {
                        Directory.CreateDirectory(AppDataPath);
                    }
                    using (StreamWriter w = new StreamWriter(AppDataPath + @"\PrintBillDebug.log", true))
                    {
                        w.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(DateTime.Now.ToString() + ": " + Source + ":" + ErrorMessage)));
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
