/*
 * Reads single settings from a Settings.ini file in the folder of the running assembly and returns
 * them as trimmed strings, booleans or integers. The typed getters all go through GetINIValue. It
 * first looks in a list of recently read entries. Only when nothing fresh is there does it open
 * the file, walk it line by line, and let GetValueFromLine decide by key prefix whether a line
 * holds the requested enum member. The result is then stored back into the list, where it counts
 * as fresh for 60 seconds. Callers that go through Instance share one object and therefore one
 * cache.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;


namespace HelperClasses
{
    /// <summary>
    /// The class declares no constructor, so the compiler supplies a public parameterless one. Code
    /// that calls new directly gets its own separate cache instead of the one behind Instance.
    /// </summary>
    internal class CLReadSettings
    {
        #region Variablen

        /// <summary>
        /// Lock object used only by the Instance getter. It is static, so every thread locks the
        /// same object.
        /// </summary>
        static readonly object padlock = new object();

        #region Instance

        /// <summary>
        /// Stays null until the first read of Instance creates the object. It is never reset after
        /// that.
        /// </summary>
        private static CLReadSettings instance = null;

        /// <summary>
        /// Returns the one lazily created instance. The whole null check and assignment run under
        /// padlock, so two threads reading this at the same moment cannot each build their own
        /// object. The lock covers only this creation. The reads and the SettingsRead list further
        /// down are not guarded by it.
        /// </summary>
        public static CLReadSettings Instance
        {
            get
            {
                // The lock is taken on every access, not just the first, so the null test always
                // sees the value a previous caller assigned.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CLReadSettings();
                    }

                    return instance;
                }
            }
        }


        #endregion

        /// <summary>
        /// One cached lookup result. It is a struct stored boxed in an ArrayList, which is why
        /// SaveEntry has to copy it out, change the copy and put the copy back.
        /// </summary>
        private struct iniEntry
        {
            public iniEntries key;
            /// <summary>
            /// Holds the string found in the file, or null when the key was searched for and not
            /// found. Null is cached too, so a missing key is not searched for again until the
            /// entry is 60 seconds old.
            /// </summary>
            public object value;
            /// <summary>
            /// Time of the last file read for this key. EntryAlreadyRead compares it with
            /// DateTime.Now to decide whether the value is still fresh.
            /// </summary>
            public DateTime LastUpdate;
        }

        #region Enums

        /// <summary>
        /// Names every setting the getters can ask for. Within this class the numbers serve only as
        /// distinct identities for the switch in GetValueFromLine and as keys in the cache. They
        /// are not written to or read from the file. The section comments group the members, but
        /// the file reader ignores sections altogether. A new member needs a value no other member
        /// uses, because two case labels with the same constant do not compile. It also needs its
        /// own case, or lookups for it always come back null.
        /// </summary>
        public enum iniEntries
        {
            //section [Paths] 
            iniSystemDataPath = 1,
            iniJournalDataPath = 2,
            iniPriceListDataPath = 3,
            iniExtendedIdentificationDataPath = 4,

            //section [Log]
            iniErrorLogPath = 10,
            /// <summary>
            /// Matched by the file key DailyLogFiles. Like the other flags, it is interpreted only
            /// by whichever getter the caller picks, such as GetINIValueBool.
            /// </summary>
            iniDailyLogFiles = 11,
            iniWriteCommLog = 12,
            iniWriteErrorLog = 13,
            iniWriteWarningLog = 14,
            iniWriteWLANCommLog = 15,
            iniWriteMZPLog = 16,
            iniWriteShutdownLog = 17,
            iniWriteTelephoneSystemLog = 18,
            iniWriteDebugLog = 19,
            /// <summary>
            /// The file key matched for this member is WriteWebServiceCommLog, with a double m, not
            /// the member name.
            /// </summary>
            iniWriteWebServiceComLog = 20,
            iniWriteCardProxyLog = 21,
            iniWriteInterface8081Log = 22,
            iniWriteValteRelLog = 23,
            iniWriteSpecialLog = 24,
            /// <summary>
            /// The value 29 sits out of numeric order among the log members. Order does not matter
            /// here, since only uniqueness counts.
            /// </summary>
            iniWriteExtraAcceptorLog = 29,
            iniWriteCustomerLoadLog = 31,
            iniWriteSwitchLog = 32,
            iniWriteFingerPrintLog = 33,
            /// <summary>
            /// The file key matched for this member is WriteTSELog.
            /// </summary>
            iniWriteFingerTSELog = 34,
            iniWritePaymentTerminalDebugLog = 80,
            iniWriteCommunicationLog = 81,
            iniWriteWLANEmbeddedCommunicationLog = 82,
            iniWritePrepaidCardLog = 83,
            iniWritePaymentDeviceLog = 84,
            iniWriteWLANServerCommunication = 85,
            /// <summary>
            /// The file key matched for this member is WriteCoinAcceptorExtremeLog.
            /// </summary>
            iniWriteExtremeAcceptorLog = 86,
            iniWriteDKSLog = 87,
            iniWriteMOANLog = 88,
            iniWriteCustomerDrivesLog = 89,
            /// <summary>
            /// The file key matched for this member is WriteClientTimingLog, with the Write prefix
            /// the member name lacks.
            /// </summary>
            iniClientTimingLog = 90,
            /// <summary>
            /// Grouped under the log members, yet matched like any other key through its own name
            /// UseAlternativeMaximizeMode.
            /// </summary>
            iniUseAlternativeMaximizeMode = 91,
            iniWriteLoginLog = 92,
            iniWriteMemberTariffManagerLog = 93,
            iniWriteOrdermanLog = 94,
            iniWriteWatchDogServiceLog = 95,
            iniWriteHardwareIDLog = 96,
            iniWriteECCardReaderLog = 97,
            iniWriteECCardReaderDataLog = 98,
            iniWriteCopyShopLog = 99,

            //Section [Concept]
            iniUserSID = 30,
            /// <summary>
            /// Also matched when the file spells the key LogoffCommand. The same two spellings
            /// apply to the reboot and shutdown entries below.
            /// </summary>
            iniLogoffCommando = 40,
            iniRebootCommando = 41,
            iniShutdownCommando = 42,
            iniClientID = 50,
            /// <summary>
            /// The file key matched for this member is NoLockProgramStartMilliseconds.
            /// </summary>
            iniNoLockOrUnlockProgramStartMilliseconds = 51,

            //Section [Update]
            iniProgramNameForUpdate = 70,

            //Section [SoftPhone]
            iniDoNotInitializeSoftPhone = 71,
            iniSoftPhoneServer = 72,
            iniSoftPhonePort = 73,
            iniSoftPhoneUserName = 74,
            iniSoftPhonePassword = 75,

            //Section [PaymentTerminal]
            iniDoNotStartForUser = 100,
            iniDoNotInitializeChipdrives = 101,
            iniDoNotInitializePaymentDevices = 102,

            //Section [WebBrowser]
            iniAllowedURLs = 200,
            /// <summary>
            /// The file key matched for this member is StartPages. Likewise, iniAllowedURLs is
            /// matched by AllowedURLs.
            /// </summary>
            iniWebBrowserStartPages = 201,
            iniLogFolder = 202,
            iniNoLoginTab = 203,
            iniNoClientMenu = 204,

            //Section [Print]
            iniPrintServerIP = 250,
            iniDoNotDeletePrintFiles = 251,
            iniPrinterUseEMF = 252,
            iniUseDirectSPLMode = 253,
            iniUseSpecialCopyCount = 254,
            iniUseOldXPSPrinting = 255,
            iniDuplexingMode = 256,
            iniDoNotSetPageOrientation = 257,

            //Section [ReportPrint]
            iniReportPrintWaitTime = 260,

            //Section [PaymentInserts]
            iniWritePaymentInserts = 270,

            //Section [Database]
            iniSystemDBType = 280,
            iniJournalDBType = 281,
            iniPricelistDBType = 282,
            iniDBServerIPAddress = 283,
            iniExtendedIdentificationDataDBType = 284,

            //Section [Orderman] 
            iniActivateOrderman = 290,

            //Section [HWCheck]
            iniWriteBlockedSites = 300,
            iniSimpleHWCheck = 301,
            iniSpecialHWCheck = 302,
            iniNoDiskIDHWCheck = 303,
            iniNoVGAIDHWCheck = 304,
            /// <summary>
            /// The file key matched for this member is NoCPUIDHWCheck.
            /// </summary>
            iniNoCPUHWCheck = 305,
            iniNoBIOSHWCheck = 306,

            //Section [Acceptor]
            iniLPTCoinAcceptorPollTime = 310,

            //Section [Drives]
            iniActivateReducedPaymentTerminal = 400,

            //Section [Clients]
            iniShowMemberLogin = 410,
            iniShowLoginCodeLogin = 420,

            /// <summary>
            /// Matched by ShowGuestLogin. Being listed under a section comment has no effect on
            /// lookup.
            /// </summary>
            iniShowGuestLogin = 430, 

            iniLocalIPAdressForPhones = 440,

            //Section [Security]
            iniDoNotKillProcesses = 450, 
            iniNoUserDesktop = 460,
            iniLockScreenReloadTime = 461,
            iniClientWaitSeconds = 462, 

            //Section [HideClientUpdateMessages]
            iniHideClientUpdateMessages = 470, 

            //Section [SimpleScannerMode]
            iniSimpleScannerMode = 480,

            /// <summary>
            /// Members from here on have no section comment. They are looked up the same way,
            /// anywhere in the file.
            /// </summary>
            iniSetLanguage = 500, 
            iniExpandResources = 510,
            iniDoNotOverwriteResources = 511, 

            iniDoNotUseUserLanguage = 520, 

        }

        #endregion
        #endregion

        #region Properties
        #endregion

        #region Methoden

        #region INI Values

        /// <summary>
        /// Returns the raw text after the equals sign, trimmed. It returns null when the file is
        /// missing or the key appears on no line. A key that is present with nothing after the
        /// equals sign gives an empty string, not null.
        /// </summary>
        public string GetINIValueString(iniEntries entry)
        {
            object tmp = GetINIValue(entry);
            if (tmp == null)
                return null;

            // GetINIValue already trims, so this Trim only matters if the cached object were ever
            // something other than an already trimmed string.
            return tmp.ToString().Trim();
        }

        /// <summary>
        /// Treats the value as true only when, after trimming and upper-casing, it is exactly 1,
        /// YES, TRUE or JA. For example, "  yes " becomes "YES" and gives true. Missing keys, empty
        /// values, 0, NO, ON or any other text all give false, so callers cannot tell a missing key
        /// from an explicit false.
        /// </summary>
        public bool GetINIValueBool(iniEntries entry)
        {
            string tmp = GetINIValueString(entry);
            if (tmp == null)
                return false;
            // Invariant upper-casing makes the comparison independent of the current culture and
            // of how the file spells the case.
            tmp = tmp.ToUpperInvariant();
            if (tmp == "1" || tmp == "YES" || tmp == "TRUE" || tmp == "JA")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the value as an int and reports through valueFound whether the key existed at
        /// all. For example, ClientWaitSeconds=15 gives 15 and true. ClientWaitSeconds=abc gives 0
        /// and true. An absent key gives 0 and false. So 0 alone never tells the caller which case
        /// happened.
        /// </summary>
        public int GetINIValueInt(iniEntries entry, out bool valueFound)
        {
            string   tmp = GetINIValueString(entry);
            if (tmp == null)
            {
                valueFound = false;
                return 0;
            }
            // Set before parsing, so it means "the key line exists", not "the value was a valid
            // number".
            valueFound = true;
            try
            {
                int value;

                // int.TryParse uses the current culture's integer style. Leading and trailing
                // spaces and a sign are accepted, so "+7" gives 7. Text, a decimal point,
                // thousands separators, or anything outside the Int32 range such as 99999999999
                // make it return false, and the method then returns 0.
                if (int.TryParse(tmp, out value))
                {
                    return value;
                }

                return 0;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Central lookup behind all three getters. It returns a cached value when one younger than
        /// 60 seconds exists. Otherwise it scans Settings.ini from the top and returns the text
        /// after the first equals sign of the first matching line, with the original letter case
        /// kept. Either way it returns null when nothing matched.
        /// </summary>
        private object GetINIValue(iniEntries entry)
        {
            object returnValue = null;
            // On a cache hit, returnValue is already set through the out parameter, including a
            // cached null. The file is then not touched at all.
            if (!EntryAlreadyRead(entry, out returnValue))
            {
                // The path is built with a backslash, and GetAppPath strips any trailing backslash
                // so the result never holds a doubled separator.
                string iniFilePath = GetAppPath() + "\\Settings.ini";

                // When the file does not exist, nothing is cached. Every later call checks
                // File.Exists again and returns null.
                if (File.Exists(iniFilePath))
                {
                    using (StreamReader file = File.OpenText(iniFilePath))
                    {
                        string line = null;
                        bool valueFound = false;
                        // The first line that matches wins, and the rest of the file is not
                        // examined. Sections are not tracked, so a key found under any [Section]
                        // header, or before all headers, is accepted. Header lines and lines
                        // starting with a semicolon begin with a bracket or a semicolon, so they
                        // never match a key prefix.
                        while ((line = file.ReadLine()) != null && !valueFound)
                        {
                            // GetValueFromLine compares an upper-cased copy, so any non-null
                            // result here only signals a match. An empty string still counts as
                            // found.
                            returnValue = GetValueFromLine(line, entry);
                            valueFound = returnValue != null;
                            // The value is cut again from the unmodified line to keep its case.
                            // For example, systemdatapath = D:\Data matches through
                            // "SYSTEMDATAPATH", yields "D:\DATA" from GetValueFromLine, but
                            // returns "D:\Data" here. Only the first equals sign splits, so
                            // AllowedURLs=a=b yields "a=b".
                            if (valueFound)
                                returnValue = line.Substring(line.IndexOf("=") + 1).Trim();
                        }
                        // Stores the outcome even when no line matched. In that case returnValue
                        // is null, so a missing key is remembered as null for the next 60 seconds.
                        SaveEntry(returnValue, entry);
                        file.Close();
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Ermittelt den Pfad der Programmdaten
        /// </summary>
        private string GetAppPath()
        {
            String path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            // Removes one trailing backslash so that appending "\\Settings.ini" does not produce a
            // doubled separator.
            if (path.EndsWith("\\"))
                return path.Substring(0, path.Length - 1);
            return path;
        }

        /// <summary>
        /// Ermittelt den Wert für einen Eintrag
        /// </summary>
        private object GetValueFromLine(string line, iniEntries entry)
        {
            // Upper-casing and trimming make the key comparison case-insensitive and allow
            // indented lines. The value returned from here is therefore upper-cased too, which is
            // why GetINIValue does not use it as the result.
            line = line.ToUpperInvariant().Trim();
            // Each case tests only the key belonging to the requested entry. A line holding some
            // other key falls through to the final return null, and the caller moves on to the
            // next line.
            switch (entry)
            {
                case iniEntries.iniSystemDataPath:
                    // The match is by prefix, not by the exact key. SystemDataPathOld=X would also
                    // be taken for iniSystemDataPath, while SystemDBType does not match because
                    // the texts differ at the second word.
                    if (line.StartsWith("SystemDataPath".ToUpperInvariant()))
                    {
                        // Without an equals sign, IndexOf gives -1, and adding 1 starts the
                        // substring at 0. A bare line such as DailyLogFiles then matches and
                        // returns the whole key text as its value.
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniJournalDataPath:
                    if (line.StartsWith("JournalDataPath".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniPriceListDataPath:
                    if (line.StartsWith("PriceListDataPath".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniExtendedIdentificationDataPath:
                    if (line.StartsWith("ExtendedIdentificationDataPath".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniDailyLogFiles:
                    if (line.StartsWith("DailyLogFiles".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniErrorLogPath:
                    if (line.StartsWith("ErrorLogPath".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniLogoffCommando:
                    // The longer spelling is tested first, but the shorter one is itself a prefix
                    // of it. Both spellings of the key therefore match either way.
                    if (line.StartsWith("LogoffCommando".ToUpperInvariant()) || line.StartsWith("LogoffCommand".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniRebootCommando:
                    if (line.StartsWith("RebootCommando".ToUpperInvariant()) || line.StartsWith("RebootCommand".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniShutdownCommando:
                    if (line.StartsWith("ShutdownCommando".ToUpperInvariant()) || line.StartsWith("ShutdownCommand".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniUserSID:
                    if (line.StartsWith("UserSID".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteCardProxyLog:
                    if (line.StartsWith("WriteCardProxyLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteCommLog:
                    if (line.StartsWith("WriteCommLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteExtraAcceptorLog:
                    if (line.StartsWith("WriteExtraAcceptorLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteInterface8081Log:
                    if (line.StartsWith("WriteInterface8081Log".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteMZPLog:
                    if (line.StartsWith("WriteMZPLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteShutdownLog:
                    if (line.StartsWith("WriteShutdownLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteWLANCommLog:
                    if (line.StartsWith("WriteWLANCommLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteTelephoneSystemLog:
                    if (line.StartsWith("WriteTelephoneSystemLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteErrorLog:
                    if (line.StartsWith("WriteErrorLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteWarningLog:
                    if (line.StartsWith("WriteWarningLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteDebugLog:
                    if (line.StartsWith("WriteDebugLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteWebServiceComLog:
                    // Member and file key differ here. The file must say WriteWebServiceCommLog.
                    if (line.StartsWith("WriteWebServiceCommLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniProgramNameForUpdate:
                    if (line.StartsWith("ProgramNameForUpdate".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteValteRelLog:
                    if (line.StartsWith("WriteValteRelLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniClientID:
                    if (line.StartsWith("ClientID".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotInitializeSoftPhone:
                    if (line.StartsWith("DoNotInitializeSoftPhone".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteSpecialLog:
                    if (line.StartsWith("WriteSpecialLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWritePaymentTerminalDebugLog:
                    if (line.StartsWith("WritePaymentTerminalDebugLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteCommunicationLog:
                    if (line.StartsWith("WriteCommunicationLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteWLANEmbeddedCommunicationLog:
                    if (line.StartsWith("WriteWLANEmbeddedCommunicationLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotStartForUser:
                    if (line.StartsWith("DoNotStartForUser".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWritePrepaidCardLog:
                    if (line.StartsWith("WritePrepaidCardLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniAllowedURLs:
                    // The literal is already upper case, so ToUpperInvariant leaves it unchanged.
                    // A file key AllowedURLs matches it after the line is upper-cased.
                    if (line.StartsWith("ALLOWEDURLS".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWebBrowserStartPages:
                    // The file key for iniWebBrowserStartPages is just StartPages, without a
                    // browser prefix.
                    if (line.StartsWith("STARTPAGES".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniNoLoginTab:
                    if (line.StartsWith("NoLoginTab".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniNoClientMenu:
                    if (line.StartsWith("NoClientMenu".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWritePaymentDeviceLog:
                    if (line.StartsWith("WritePaymentDeviceLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteWLANServerCommunication:
                    if (line.StartsWith("WriteWLANServerCommunication".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniLogFolder:
                    if (line.StartsWith("LogFolder".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniPrintServerIP:
                    if (line.StartsWith("PrintServerIP".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotDeletePrintFiles:
                    if (line.StartsWith("DoNotDeletePrintFiles".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteExtremeAcceptorLog:
                    // The file key WriteCoinAcceptorExtremeLog does not begin with the member
                    // name, so searching the file for the member name will not find it.
                    if (line.StartsWith("WriteCoinAcceptorExtremeLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniReportPrintWaitTime:
                    if (line.StartsWith("ReportPrintWaitTime".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniWriteDKSLog:
                    if (line.StartsWith("WriteDKSLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteMOANLog:
                    if (line.StartsWith("WriteMOANLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteCustomerDrivesLog:
                    if (line.StartsWith("WriteCustomerDrivesLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniClientTimingLog:
                    // The file key carries a Write prefix that iniClientTimingLog does not have.
                    if (line.StartsWith("WriteClientTimingLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWritePaymentInserts:
                    if (line.StartsWith("WritePaymentInserts".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniUseAlternativeMaximizeMode:
                    if (line.StartsWith("UseAlternativeMaximizeMode".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteLoginLog:
                    if (line.StartsWith("WriteLoginLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteMemberTariffManagerLog:
                    if (line.StartsWith("WriteMemberTariffManagerLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteOrdermanLog:
                    if (line.StartsWith("WriteOrdermanLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteWatchDogServiceLog:
                    if (line.StartsWith("WriteWatchDogServiceLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotInitializeChipdrives:
                    if (line.StartsWith("DoNotInitializeChipdrives".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotInitializePaymentDevices:
                    if (line.StartsWith("DoNotInitializePaymentDevices".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniSoftPhoneServer:
                    if (line.StartsWith("SoftPhoneServer".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniSoftPhonePort:
                    if (line.StartsWith("SoftPhonePort".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniSoftPhoneUserName:
                    if (line.StartsWith("SoftPhoneUserName".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniSoftPhonePassword:
                    if (line.StartsWith("SoftPhonePassword".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniPrinterUseEMF:
                    if (line.StartsWith("PrinterUseEMF".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniUseDirectSPLMode:
                    if (line.StartsWith("UseDirectSPLMode".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniSystemDBType:
                    if (line.StartsWith("SystemDBType".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniJournalDBType:
                    if (line.StartsWith("JournalDBType".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniPricelistDBType:
                    if (line.StartsWith("PricelistDBType".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniExtendedIdentificationDataDBType:
                    if (line.StartsWith("ExtendedIdentificationDataDBType".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDBServerIPAddress:
                    if (line.StartsWith("DBServerIPAddress".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniActivateOrderman:
                    if (line.StartsWith("ActivateOrderman".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniWriteBlockedSites:
                    if (line.StartsWith("WriteBlockedSites".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniSimpleHWCheck:
                    if (line.StartsWith("SimpleHWCheck".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniLPTCoinAcceptorPollTime:
                    if (line.StartsWith("LPTCoinAcceptorPollTime".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniActivateReducedPaymentTerminal:
                    if (line.StartsWith("ActivateReducedPaymentTerminal".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniNoLockOrUnlockProgramStartMilliseconds:
                    // Only NoLockProgramStartMilliseconds is recognised. The "OrUnlock" part of
                    // the member name does not appear in the key.
                    if (line.StartsWith("NoLockProgramStartMilliseconds".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniSpecialHWCheck:
                    if (line.StartsWith("SpecialHWCheck".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniNoBIOSHWCheck:
                    // Mixed case in the literal is harmless, because both sides are upper-cased
                    // before comparing.
                    if (line.StartsWith("NoBiosHWCheck".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniNoDiskIDHWCheck:
                    if (line.StartsWith("NODISKIDHWCHECK".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniNoVGAIDHWCheck:
                    if (line.StartsWith("NOVGAIDHWCHECK".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniNoCPUHWCheck:
                    // The key contains ID, so a line reading NoCPUHWCheck=1 does not match this
                    // entry.
                    if (line.StartsWith("NOCPUIDHWCHECK".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniUseSpecialCopyCount:
                    if (line.StartsWith("UseSpecialCopyCount".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniUseOldXPSPrinting:
                    if (line.StartsWith("UseOldXPSPrinting".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDuplexingMode:
                    if (line.StartsWith("DuplexingMode".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniDoNotSetPageOrientation:
                    if (line.StartsWith("DoNotSetPageOrientation".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteHardwareIDLog:
                    if (line.StartsWith("WriteHardwareIDLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteECCardReaderLog:
                    // The two card reader keys do not shadow each other. WRITEECCARDREADERDATALOG
                    // and WRITEECCARDREADERLOG differ at the character after READER, so neither is
                    // a prefix of the other.
                    if (line.StartsWith("WriteECCardReaderLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteECCardReaderDataLog:
                    if (line.StartsWith("WriteECCardReaderDataLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniShowLoginCodeLogin:
                    if (line.StartsWith("ShowLoginCodeLogin".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniShowMemberLogin:
                    if (line.StartsWith("ShowMemberLogin".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniShowGuestLogin:
                    if (line.StartsWith("ShowGuestLogin".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniLocalIPAdressForPhones:
                    if (line.StartsWith("LocalIPAdressForPhones".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotKillProcesses:
                    if (line.StartsWith("DoNotKillProcesses".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteCustomerLoadLog:
                    if (line.StartsWith("WriteCustomerLoadLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteSwitchLog:
                    if (line.StartsWith("WriteSwitchLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniNoUserDesktop:
                    if (line.StartsWith("NoUserDesktop".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniLockScreenReloadTime:
                    if (line.StartsWith("LockScreenReloadTime".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniClientWaitSeconds:
                    if (line.StartsWith("ClientWaitSeconds".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteCopyShopLog:
                    if (line.StartsWith("WriteCopyShopLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteFingerPrintLog:
                    if (line.StartsWith("WriteFingerPrintLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniWriteFingerTSELog:
                    // The file key matched for iniWriteFingerTSELog is WriteTSELog.
                    if (line.StartsWith("WriteTSELog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniHideClientUpdateMessages:
                    if (line.StartsWith("HideClientUpdateMessages".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniSimpleScannerMode:
                    if (line.StartsWith("SimpleScannerMode".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;


                case iniEntries.iniSetLanguage:
                    if (line.StartsWith("SetLanguage".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniExpandResources:
                    // This case and the two after it upper-case their literal with ToUpper instead
                    // of ToUpperInvariant. Each match still returns the text after the first
                    // equals sign.
                    if (line.StartsWith("ExpandResources".ToUpper()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniDoNotOverwriteResources:
                    if (line.StartsWith("DoNotOverwriteResources".ToUpper()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

                case iniEntries.iniDoNotUseUserLanguage:
                    if (line.StartsWith("DoNotUseUserLanguage".ToUpper()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;

            }
            // Reached when the line belongs to a different key, or when the entry has no case
            // above. GetINIValue treats both as "not on this line".
            return null;
        }

        /// <summary>
        /// Updates the cached value and its timestamp for the key if an entry exists; otherwise it
        /// appends a new one. Each key therefore occupies at most one slot in SettingsRead, because
        /// EntryAlreadyRead only ever returns the first slot it finds for a key.
        /// </summary>
        private void SaveEntry(object value, iniEntries key)
        {
            bool found = false;
            for (int i = 0; i < SettingsRead.Count; i++)
            {
                // The cast unboxes a copy of the struct, so changing readValue alone would leave
                // the stored entry as it was.
                iniEntry readValue = (iniEntry)SettingsRead[i];
                if (readValue.key == key)
                {
                    readValue.value = value;
                    readValue.LastUpdate = DateTime.Now;
                    // Writing the modified copy back replaces the boxed entry in the list. Without
                    // this, the old value and timestamp would stay and the entry would never
                    // become fresh again.
                    SettingsRead[i] = readValue;
                    found = true;
                    break;
                }
            }
            // First lookup for this key since the object was created. The new entry starts its
            // 60-second life now.
            if (!found)
            {
                iniEntry tmp = new iniEntry();
                tmp.key = key;
                tmp.value = value;
                tmp.LastUpdate = DateTime.Now;
                SettingsRead.Add(tmp);
            }
        }

        /// <summary>
        /// Returns true with the stored value when the key's entry is less than 60 seconds old,
        /// even if that value is null. It returns false with value null when the entry is older or
        /// the key was never stored, which makes GetINIValue read the file.
        /// </summary>
        private bool EntryAlreadyRead(iniEntries key, out object value)
        {
            value = null;
            foreach (iniEntry stored in SettingsRead)
            {
                if (stored.key == key)
                {
                    // For example, an entry saved 45 seconds ago gives 45, which is below 60, so
                    // the cached value is used. At 65 seconds it is stale, and the next read
                    // refreshes the same slot through SaveEntry.
                    double seconds = (DateTime.Now - stored.LastUpdate).TotalSeconds;
                    if (seconds < 60)
                    {
                        value = stored.value;
                        return true;
                    }
                    else
                        return false;
                }
            }
            // No entry for this key yet. The out value stays null, and the caller falls through to
            // reading the file.
            return false;
        }

        #endregion INI Values

        #endregion

        /// <summary>
        /// Cache of iniEntry structs, one per key looked up, shared by EntryAlreadyRead and
        /// SaveEntry. It grows only as new keys are requested and is never cleared. A linear search
        /// runs over it on each lookup.
        /// </summary>
        private ArrayList SettingsRead = new ArrayList();
    }
}
