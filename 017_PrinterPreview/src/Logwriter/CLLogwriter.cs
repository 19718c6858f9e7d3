/*
 * Writes log lines to files in a log folder through one process-wide instance, storing each line
 * as Base64-encoded UTF-8. A bit mask of enabled LogFileType flags decides which writes happen. It
 * starts with the error types and gains more from INI switches, read once when getInstance first
 * creates the instance. WriteLog appends one timestamped line to the file that GetLogFileName
 * picks for the type. AddMessageToRingBuffer keeps the most recent entries in memory, and
 * WriteRingBufferLog dumps them to a new timestamp-named file and empties the buffer. The folder
 * comes from the INI log-folder entry, or else a Logs folder under the common application data
 * directory.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using HelperClasses;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Threading;


namespace Logwriter
{
    // -----------------------------------------------------------------------------------
    //       CLLogwriter
    //       File where all error and debug messages are written
    //       Singleton pattern is used for implementation
    // -----------------------------------------------------------------------------------
    public class CLLogwriter
    {
        /// <summary>
        /// The private constructor leaves getInstance as the only way to obtain an instance.
        /// </summary>
        private CLLogwriter()
        {

        }
        /// <summary>
        /// Creation and ReadSettings both run inside the lock, so racing threads create one
        /// instance and no caller receives it before its flags are set.
        /// </summary>
        public  static CLLogwriter getInstance()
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

        /// <summary>
        /// Flags are only ORed in and never cleared, so the default error types stay enabled
        /// whatever the INI says. One switch can enable several types; the debug switch alone turns
        /// on six.
        /// </summary>
        private void ReadSettings()
        {
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteTelephoneSystemLog))
                WriteLogFileType |= LogFileType.ServerTelephoneSystemLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteWarningLog))
            {
                WriteLogFileType |= LogFileType.ServerWarningLog;
                WriteLogFileType |= LogFileType.ServiceWarningLog;
            }
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteCommLog))
                WriteLogFileType |= LogFileType.ClientComLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteDebugLog))
            {
                WriteLogFileType |= LogFileType.ClientDebugLog;
                WriteLogFileType |= LogFileType.ServerDebug;
                WriteLogFileType |= LogFileType.ServiceDebug;
                WriteLogFileType |= LogFileType.PrintPreviewLog;
                WriteLogFileType |= LogFileType.PrintServerLog;
                WriteLogFileType |= LogFileType.WatchDogDebugLog;
            }
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteWebServiceComLog))
                WriteLogFileType |= LogFileType.ServiceWebServiceCom;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteExtraAcceptorLog))
                WriteLogFileType |= LogFileType.CoinAcceptorExtremeLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteValteRelLog))
                WriteLogFileType |= LogFileType.ValteRelLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteSpecialLog))
                WriteLogFileType |= LogFileType.SpecialLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWritePaymentTerminalDebugLog))
            {
                WriteLogFileType |= LogFileType.PaymentterminalDebugLog;
            }
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteCommunicationLog))
            {
                WriteLogFileType |= LogFileType.ServerCommunicationLog;
                WriteLogFileType |= LogFileType.ServiceCommunicationLog;
                WriteLogFileType |= LogFileType.ClientCommunicationLog;
            }
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteWLANEmbeddedCommunicationLog))
                WriteLogFileType |= LogFileType.WLANEmbeddedCommunication;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWritePrepaidCardLog))
                WriteLogFileType |= LogFileType.PrepaidCardLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWritePaymentDeviceLog))
                WriteLogFileType |= LogFileType.PaymentDeviceLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteWLANServerCommunication))
                WriteLogFileType |= LogFileType.WLANServerCommunication;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteDKSLog))
                WriteLogFileType |= LogFileType.DKSLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteMOANLog))
                WriteLogFileType |= LogFileType.MOANLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteCustomerDrivesLog))
                WriteLogFileType |= LogFileType.CustomerDrivesLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniClientTimingLog))
                WriteLogFileType |= LogFileType.ClientTimingLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteLoginLog))
                WriteLogFileType |= LogFileType.LoginLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteMemberTariffManagerLog))
                WriteLogFileType |= LogFileType.MemberTariffManagerLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteOrdermanLog))
                WriteLogFileType |= LogFileType.OrdermanLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteWatchDogServiceLog))
                WriteLogFileType |= LogFileType.WatchDogServiceLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteHardwareIDLog))
                WriteLogFileType |= LogFileType.HardwareIDLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteECCardReaderLog))
                WriteLogFileType |= LogFileType.ECCardReaderLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteECCardReaderDataLog))
                WriteLogFileType |= LogFileType.ECCardReaderDataLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteCustomerLoadLog))
                WriteLogFileType |= LogFileType.CustomerLoadLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteSwitchLog))
                WriteLogFileType |= LogFileType.SwitchLog;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteCopyShopLog))
                WriteLogFileType |= LogFileType.CopyShop;
            // Two separate switches both enable FingerPrintOrTSE, and either one is enough.
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteFingerPrintLog))
                WriteLogFileType |= LogFileType.FingerPrintOrTSE;
            if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniWriteFingerTSELog))
                WriteLogFileType |= LogFileType.FingerPrintOrTSE;

        }

        // -- Write the log in file -- 
        public bool WriteLog(string ErrorMessage, string Source, LogFileType type)
        {
            // Shares padlock with getInstance, so file writes from different threads of this
            // process run one at a time.
            lock (padlock)
            {
                StreamWriter SW;
                try
                {
                    // (mask & type) == type holds only if every bit of type is enabled. For
                    // example, ClientErrorLog is in the default mask, so it passes. A combined
                    // value could pass too, but GetLogFileName has no name for it, so the call
                    // returns false.
                    if ((WriteLogFileType & type) != type) return false;
                    string FileName = GetLogFileName(type);
                    if (String.IsNullOrEmpty(FileName))
                        return false;
                    // Check if directory exists, if not create it.
                    if (!Directory.Exists(getAppLogFilePath()))
                    {
                        Directory.CreateDirectory(getAppLogFilePath());
                    }
                    // The file is opened in append mode, and its name depends only on the type, so
                    // all entries of one type collect in one growing file.
                    using (SW = new StreamWriter(getAppLogFilePath() + "\\" + FileName, true))// append
                    {

                        // Get the actual date
                        string Datum = DateTime.Now.ToString();
                        // DateTime.Now.ToString() uses the current culture's format. The whole
                        // "date: source:message" line is Base64-encoded, so the file holds one
                        // encoded line per entry and must be decoded to be read.
                        SW.WriteLine(ConvertStringToBase64String(Datum + ": " + Source + ":" + ErrorMessage));
                        SW.Close();
                    }
                    return true;
                }
                catch
                {
                    // Any failure, such as a folder that cannot be created or a locked file,
                    // returns false, so logging never throws into the caller.
                    return false;
                }
            }
        }

        private string GetLogFileName(LogFileType type)
        {
            // Maps each single flag to a fixed file name; several names differ from the flag, for
            // example ClientTimingLog writes ShutdownTiming.log. Combined flags and unlisted
            // values get null.
            switch (type)
            {
                case LogFileType.ClientDebugLog: return ("Debug.log");
                case LogFileType.ClientErrorLog: return ("ClientError.log");
                case LogFileType.ServiceErrorLog: return ("ServiceError.log");
                case LogFileType.ServiceWarningLog: return ("ServiceWarning.log");
                case LogFileType.ClientComLog: return ("Com.log");
                case LogFileType.ServerErrorLog: return ("ServerError.log");
                case LogFileType.ServerWarningLog: return ("ServerWarning.log");
                case LogFileType.ServerTelephoneSystemLog: return ("ServerTelephoneSystemLog.log");
                case LogFileType.ServerDebug: return ("ServerDebug.log");
                case LogFileType.ServiceWebServiceCom: return ("ServiceWebService.log");
                case LogFileType.ServiceDebug: return ("ServiceDebug.log");
                case LogFileType.ValteRelLog: return ("ValteRel.log");
                case LogFileType.CoinAcceptorExtremeLog: return ("DetailedCoinAcceptor.log");
                case LogFileType.PrintPreviewLog: return ("PrintPreview.log");
                case LogFileType.PrintServerLog: return ("PrintServer.log");
                case LogFileType.SpecialLog: return ("SpecialLog.log");
                case LogFileType.PaymentterminalDebugLog: return ("PaymentTerminalDebug.log");
                case LogFileType.PaymentterminalErrorLog: return ("PaymentTerminalError.log");
                case LogFileType.PrintServerError: return ("PrintServerError.log");
                case LogFileType.ClientCommunicationLog: return ("ClientCommunication.log");
                case LogFileType.ServerCommunicationLog: return ("ServerCommunication.log");
                case LogFileType.ServiceCommunicationLog: return ("ServiceCommunication.log");
                case LogFileType.WLANEmbeddedCommunication: return ("WLANEmbeddedCommunication.log");
                case LogFileType.PrepaidCardLog: return ("PrepaidCard.log");
                case LogFileType.PaymentDeviceLog: return ("PaymentDevice.log");
                case LogFileType.WLANServerCommunication: return ("WLANServerCommunication.log");
                case LogFileType.DKSLog: return ("DKSDebug.log");
                case LogFileType.MOANLog: return ("MOAN.log");
                case LogFileType.CustomerDrivesLog: return ("CustomerDrives.log");
                case LogFileType.ClientTimingLog: return ("ShutdownTiming.log");
                case LogFileType.LoginLog: return ("Login.log");
                case LogFileType.MemberTariffManagerLog: return ("MemberTariffManager.log");
                case LogFileType.OrdermanLog: return ("Orderman.log");
                case LogFileType.WatchDogServiceLog: return ("WatchDogService.log");
                case LogFileType.WatchDogDebugLog: return ("WatchDogDebug.log");
                case LogFileType.HardwareIDLog: return ("HardwareID.log");
                case LogFileType.ECCardReaderLog: return ("ECCardReader.log");
                case LogFileType.ECCardReaderDataLog: return ("ECCardReaderData.log");
                case LogFileType.CustomerLoadLog: return ("CustomerLoad.log");
                case LogFileType.SwitchLog: return ("SwitchLog.log");
                case LogFileType.CopyShop: return ("CopyShopLog.log");
                case LogFileType.FingerPrintOrTSE: return ("FingerPrintLog.log");
                default: return null;
            }
        }
        // -- Write the log in RingBuffer -- 
        public Boolean AddMessageToRingBuffer(String ErrorMessage, string Source)
        {
            // Uses its own lock, separate from padlock, so buffering a message never waits for
            // WriteLog's file I/O. Buffering ignores the flag mask and always returns true.
            lock (AddToRingBufferlock)
            {
                // Is the RingBuffer at his maximum?
                if (RingBuffer.Count >= RingBufferSize)
                    RingBuffer.RemoveAt(0);
                // Get the actual date
                string Datum = DateTime.Now.ToString();
                // Unlike WriteLog entries, buffered entries also carry the managed thread id,
                // giving "date: thread: source:message".
                RingBuffer.Add(Datum + ": " + Thread.CurrentThread.ManagedThreadId.ToString() + ": " + Source + ":" + ErrorMessage);
            }
            return true;

        } // AddMessageToRingBuffer

        // -- Saves the RingBuffer -- 
        public Boolean WriteRingBufferLog(LogFileType type)
        {
            StreamWriter SW;
            String FileName = null;
            // The type check runs before anything else, so a disabled type or an empty buffer
            // returns false and leaves the buffer untouched.
            if ((WriteLogFileType & type) != type) return false;
            try
            {
                if (RingBuffer.Count == 0)
                    return false;
                // The name is "RingBuffer" followed by a ddMMyyyyHHmmss timestamp and the type's
                // file name, such as RingBuffer<ddMMyyyyHHmmss>Debug.log for ClientDebugLog. Two
                // dumps within the same second append to the same file.
                FileName = "RingBuffer" + DateTime.Now.ToString("ddMMyyyyHHmmss") + GetLogFileName(type);

                if (!Directory.Exists(getAppLogFilePath()))
                {
                    Directory.CreateDirectory(getAppLogFilePath());
                }

                using (SW = new StreamWriter(getAppLogFilePath() + "\\" + FileName, true))// append
                {
                    // The buffer lock is held across writing and clearing, so no entry added in
                    // between is cleared without being written.
                    lock (AddToRingBufferlock)
                    {
                        for (int I = 0; I < RingBuffer.Count; I++)
                        {
                            // ArrayList is untyped; the as-cast skips any entry that is not a
                            // string.
                            var value = RingBuffer[I] as string;
                            if (value != null)
                                SW.WriteLine(ConvertStringToBase64String(value));
                        }
                        RingBuffer.Clear();
                    }
                    SW.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }

        } // WriteRingBufferLog



        /// <summary>
        /// Appends the caller's lines to a file named by the caller, with no type check, timestamp
        /// or lock; each line is Base64-encoded like the other logs. A null or empty list returns
        /// false before any folder is created.
        /// </summary>
        public bool WriteLogFile(List<string> lines, string fileName)
        {
            try
            {
                if (lines is null || lines.Count == 0)
                    return false;

                if (!Directory.Exists(getAppLogFilePath()))
                {
                    Directory.CreateDirectory(getAppLogFilePath());
                }
                using (StreamWriter SW = new StreamWriter(getAppLogFilePath() + "\\" + fileName, true))// append
                {
                    foreach(var line in lines)
                    {
                        SW.WriteLine(ConvertStringToBase64String(line));
                    }
                    SW.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The text is encoded as UTF-8 before Base64, so non-ASCII characters survive. For
        /// example, "ab" gives the bytes 61 62 and then "YWI=".
        /// </summary>
        private string ConvertStringToBase64String(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        // Get the actual logfile path
        public string getAppLogFilePath()
        {
            // A non-empty INI value always wins, and it is asked for on every call. The fallback
            // is also stored in AppDataPath, but callers use the returned string.
            string Path = CLReadSettings.Instance.GetINIValueString(CLReadSettings.iniEntries.iniLogFolder);
            if (!string.IsNullOrEmpty(Path))
                return Path;
            AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Kiosk Vendor\\Logs";
            return AppDataPath;
        }

        /// <summary>
        /// If the AppDataPath was required in debug mode: 
        /// </summary>
        [Conditional("DEBUG")]
        void SetDebugAppDataPath()
        {
            // Use the application folder
            AppDataPath = this.GetAppPath();
        }

        /// <summary>
        ///  Get path for the app
        /// </summary>
        string GetAppPath()
        {
            // Get the actual path in that the application is done
            string ReaPrjPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            // Remove the "\" at the end of the path string
            if (ReaPrjPath.EndsWith("\\"))
                return ReaPrjPath.Substring(0, ReaPrjPath.Length - 1);
            else
                return ReaPrjPath;
        }

        // All the private variables ############
        private readonly static Object padlock = new Object();
        /// <summary>
        /// Guards RingBuffer only; padlock covers instance creation and WriteLog.
        /// </summary>
        private readonly static Object AddToRingBufferlock = new Object();

        private static CLLogwriter instance = null;
        /// <summary>
        /// Assigned by the getAppLogFilePath fallback; no shown method reads it back.
        /// </summary>
        private string AppDataPath = "";
        /// <summary>
        /// These five error types are enabled even if no INI switch is set, and ReadSettings can
        /// only add to them.
        /// </summary>
        private LogFileType WriteLogFileType = LogFileType.ClientErrorLog | LogFileType.ServerErrorLog | LogFileType.ServiceErrorLog | LogFileType.PaymentterminalErrorLog | LogFileType.PrintServerError;
        /// <summary>
        /// The maximum number of buffered entries; once it is reached, each new message drops the
        /// oldest one.
        /// </summary>
        private int RingBufferSize = 4000;
        /// <summary>
        /// Holds formatted strings, oldest first, until WriteRingBufferLog writes and clears them.
        /// </summary>
        private ArrayList RingBuffer = new ArrayList();

        // LogFileTypes
        [Flags]
        public enum LogFileType : long
        {
            /// <summary>
            /// Each member is one distinct bit of a 64-bit value, so types can be ORed into the
            /// mask and tested with AND.
            /// </summary>
            ClientDebugLog = 1L << 0,
            ClientErrorLog = 1L << 1,
            ClientComLog = 1L << 2,
            ServerTelephoneSystemLog = 1L << 3,
            ServerErrorLog = 1L << 4,
            ServerWarningLog = 1L << 5,
            ServerDebug = 1L << 6,
            ServiceErrorLog = 1L << 7,
            ServiceWarningLog = 1L << 8,
            ServiceDebug = 1L << 9,
            ServiceWebServiceCom = 1L << 10,
            ValteRelLog = 1L << 11,
            CoinAcceptorExtremeLog = 1L << 12,
            PrintPreviewLog = 1L << 13,
            PrintServerLog = 1L << 14,
            SpecialLog = 1L << 15,
            PaymentterminalDebugLog = 1L << 16,
            PaymentterminalErrorLog = 1L << 17,
            PrintServerError = 1L << 18,
            ServerCommunicationLog = 1L << 19,
            ServiceCommunicationLog = 1L << 20,
            ClientCommunicationLog = 1L << 21,
            WLANEmbeddedCommunication = 1L << 22,
            PrepaidCardLog = 1L << 23,
            PaymentDeviceLog = 1L << 24,
            WLANServerCommunication = 1L << 25,
            DKSLog = 1L << 26,
            MOANLog = 1L << 27,
            CustomerDrivesLog = 1L << 28,
            ClientTimingLog = 1L << 29,
            LoginLog = 1L << 30,
            MemberTariffManagerLog = 1L << 31,
            /// <summary>
            /// From here the bits lie above 31; the long base type and the 1L literal keep these
            /// values distinct instead of overflowing a 32-bit int.
            /// </summary>
            OrdermanLog = 1L << 32,
            WatchDogServiceLog = 1L << 33,
            WatchDogDebugLog = 1L << 34,
            HardwareIDLog = 1L << 35,
            ECCardReaderLog = 1L << 36,
            ECCardReaderDataLog = 1L << 37,
            CustomerLoadLog = 1L << 38,
            SwitchLog = 1L << 39,
            CopyShop = 1L << 40,
            FingerPrintOrTSE = 1L << 41,
        };
    }
}
