/*
 * Tracks and controls Windows processes through one lazily created instance. It takes snapshots of
 * running processes keyed by PID string, can later kill whatever was started after a snapshot, and
 * kills, finds or checks processes by module file name. The user-aware snapshot resolves each
 * process owner in four steps: it opens the process token through advapi32, reads the token's user
 * SID, converts it to string form, and looks that string up in a SID-to-user-name map loaded once
 * from CLRegistry. Both snapshots and the exception and forced-kill lists live on the single
 * instance, so callers fill the lists and take a snapshot before calling RestoreProcessSnapShot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.Security;
using System.Runtime.InteropServices;
using System.Management;

namespace HelperClasses
{
    /// <summary>
    /// stellt die methoden zum überwachen/beenden und starten von prozessen, unter xp-silent zur verfügung
    /// </summary>
    public sealed class CLProcess
    {
        /// <summary>
        /// static objekt der sicherstellt dass nur eine instanz besteht.
        /// </summary>
        private static CLProcess instance = null;
        /// <summary>
        /// sperrobjekt für die singleton-erzeugung
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// masked des queryrights der sich aus den standardwindowsrechten ableitet
        /// </summary>
        public const int TOKEN_QUERY = 0x0008;
        const int ERROR_NO_MORE_ITEMS = 259;
        /// <summary>
        /// wird aus advapi32 eingebunden und fragt die SID ab
        /// </summary>
        /// <param name="ProcessHandle"></param>
        /// <param name="DesiredAccess"></param>
        /// <param name="TokenHandle"></param>
        /// <returns></returns>
        [DllImport("advapi32")]
        private static extern bool OpenProcessToken(IntPtr ProcessHandle, Int32 DesiredAccess, ref IntPtr TokenHandle);
        [DllImport("kernel32")]
        private static extern IntPtr GetCurrentProcess();
        /// <summary>
        /// Called with a fixed 256-byte buffer in ProcessTokenToSid; reqLength receives the size
        /// the API actually needs.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Auto)]
        private static extern bool GetTokenInformation(IntPtr hToken, TOKEN_INFORMATION_CLASS tokenInfoClass, IntPtr TokenInformation, Int32 tokeInfoLength, ref Int32 reqLength);
        [DllImport("kernel32")]
        private static extern Boolean CloseHandle(IntPtr handle);
        /// <summary>
        /// Turns a binary SID into its textual S-1-... form, which ExGetProcessInfoByPID uses as
        /// the key into the user map.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Auto)]
        private static extern bool ConvertSidToStringSid(
           IntPtr pSID,
           [In, Out, MarshalAs(UnmanagedType.LPTStr)] ref String pStringSid);
        [DllImport("advapi32", CharSet = CharSet.Auto)]
        private static extern bool ConvertStringSidToSid(
          [In, MarshalAs(UnmanagedType.LPTStr)] string pStringSid,
          ref IntPtr pSID);



        /// <summary>
        /// Values follow the Windows token information class numbering, which starts at 1; only
        /// TokenUser is passed anywhere in this class.
        /// </summary>
        private enum TOKEN_INFORMATION_CLASS
        {
            TokenUser = 1,
            TokenGroups,
            TokenPrivileges,
            TokenOwner,
            TokenPrimaryGroup,
            TokenDefaultDacl,
            TokenSource,
            TokenType,
            TokenImpersonationLevel,
            TokenStatistics,
            TokenRestrictedSids,
            TokenSessionId
        }

        /// <summary>
        /// Mirrors the buffer GetTokenInformation writes for TokenUser; its Sid pointer points into
        /// that same buffer, so it is only valid until the buffer is freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct TOKEN_USER
        {
            public _SID_AND_ATTRIBUTES User;
        }
        /// <summary>
        /// Sequential layout keeps the pointer-then-int order of the native structure, so
        /// PtrToStructure reads Sid at offset 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct _SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public int Attributes;
        }

        /// <summary>
        /// enthält die Prozessdaten
        /// </summary>
        public struct ProcessStruct
        {
            /// <summary>
            /// PID in decimal string form and the key of both snapshot lists, so SortedList orders
            /// entries as text, e.g. "10" before "9".
            /// </summary>
            public string PID;
            public string Name;
            public string EXE;
            /// <summary>
            /// Set only by CreateFullProcessSnapShot; the plain snapshot sets it to an empty
            /// string, and it stays null when the owner SID cannot be resolved.
            /// </summary>
            public string User;
        }

        /// <summary>
        /// hält alle laufenden Proesse fest
        /// </summary>
        SortedList m_SnapShotProcessList = new SortedList();
        /// <summary>
        /// hält alle laufenden Prozesse inkl. username fest
        /// </summary>
        SortedList m_FullProcessList = new SortedList();
        /// <summary>
        /// hält alle usersids fest
        /// </summary>
        SortedList m_UserSIDList = new SortedList();

        /// <summary>
        /// hält alle bei nicht betätigung nicht zu beendende programme fest
        /// </summary>
        ArrayList m_ExceptionProcess = new ArrayList();

        /// <summary>
        /// hält alle aufgelisteten tasks fest die bei nicht betätigung zu beende sind
        /// </summary>
        ArrayList m_EnforceKillProcess = new ArrayList();

        #region singleton CTOR
        /// <summary>
        /// Private so the single instance can only be obtained through Instance.
        /// </summary>
        private CLProcess() { }
        #endregion

        #region public methods
        /// <summary>
        /// gibt die liste laufender prozesse wieder
        /// </summary>
        /// <returns></returns>
        public SortedList GetProcessList()
        {
            // The snapshot is built lazily on first request and then reused unchanged; call
            // CreateProcessSnapShot to refresh it.
            if (m_SnapShotProcessList.Count == 0)
            {
                CreateProcessSnapShot();
            }
            return m_SnapShotProcessList;
        }

        /// <summary>
        /// gibt Liste laufender prozesse wieder, inkl username
        /// </summary>
        /// <returns></returns>
        public SortedList GetFullProcessList(bool ForceRequest)
        {
            // The non-short-circuit | evaluates both operands but gives the same result as ||:
            // rebuild when the list is empty or when ForceRequest is true.
            if (m_FullProcessList.Count == 0 | ForceRequest)
            {
                CreateFullProcessSnapShot();
            }
            return m_FullProcessList;
        }

        /// <summary>
        /// singleton instanz abfrage
        /// </summary>
        public static CLProcess Instance
        {
            get
            {
                // Taking the lock on every read keeps two threads from each creating an instance,
                // at the cost of locking even after creation.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CLProcess();
                    }
                    return instance;
                }
            }
        }
        /// <summary>
        /// erzeugt eine erweiterte liste der laufenden programme (inkl username)
        /// </summary>
        /// <returns></returns>
        public bool CreateFullProcessSnapShot()
        {
            try
            {
                ProcessStruct Ptab = new ProcessStruct();
                //derzeit ausgeführte prozesse abfragen
                Process[] processArray1 = Process.GetProcesses();

                // Cleared before the loop, so an exception escaping the loop leaves a partly
                // filled list while the method returns false.
                m_FullProcessList.Clear();
                // The SID-to-name map is loaded once and reused by later snapshots; it is only
                // read again while it is still empty.
                if (m_UserSIDList.Count == 0)
                {
                    GetUserSIDs();
                }
                for (int i = 0; i < processArray1.Length; i++)
                {
                    Ptab = new ProcessStruct();
                    Ptab.PID = processArray1[i].Id.ToString();
                    Ptab.Name = processArray1[i].ProcessName;

                    // ExGetProcessInfoByPID first sets SIDString to an empty string, so it is not
                    // null here and stays empty when the token could not be opened or read.
                    string SIDString = null;
                    ExGetProcessInfoByPID(processArray1[i].Id, out SIDString);
                    try
                    {
                        // For an unknown SID the SortedList indexer returns null and ToString
                        // throws; the empty catch then leaves User null instead of failing the
                        // whole snapshot.
                        if (SIDString != "")
                        {
                            Ptab.User = m_UserSIDList[SIDString].ToString();
                        }
                    }
                    catch { }
                    try
                    {
                        // System and Idle are skipped because their MainModule cannot be read;
                        // other processes whose module cannot be read land in the catch and also
                        // get an empty EXE.
                        if (processArray1[i].ProcessName != "System" && 
                            processArray1[i].ProcessName != "Idle")
                            Ptab.EXE = processArray1[i].MainModule.ModuleName;
                        else
                            Ptab.EXE = "";
                    }
                    catch
                    {
                        Ptab.EXE = "";
                    }
                    // Add throws on a duplicate key; unlike CreateProcessSnapShot this is outside
                    // a per-process try, so such an exception ends the loop and the method returns
                    // false.
                    m_FullProcessList.Add(Ptab.PID, Ptab);
                }
                return true;
            }
            catch (Exception )
            {
            return false;
            }
        }
        /// <summary>
        /// erstellt eine neue liste aller laufenden prozesse im standardprozessmanager
        /// </summary>
        /// <returns></returns>
        public bool CreateProcessSnapShot()
        {
            try
            {
                ProcessStruct Ptab = new ProcessStruct();
                //derzeit ausgeführte prozesse abfragen
                Process[] processArray1 = Process.GetProcesses();

                m_SnapShotProcessList.Clear();
                for (int i = 0; i < processArray1.Length; i++)
                {
                    // Each process has its own try, so one failing process is left out of the
                    // snapshot while the rest are still recorded.
                    try
                    {
                        Ptab = new ProcessStruct();
                        Ptab.PID = processArray1[i].Id.ToString();
                        Ptab.Name = processArray1[i].ProcessName;
                        Ptab.User = "";
                        try
                        {
                            if (processArray1[i].ProcessName != "System" && 
                                processArray1[i].ProcessName != "Idle")
                                Ptab.EXE = processArray1[i].MainModule.ModuleName;
                            else
                                Ptab.EXE = "";
                        }
                        catch
                        {
                            Ptab.EXE = "";
                        }
                        m_SnapShotProcessList.Add(Ptab.PID, Ptab);
                    }
                    catch (Exception )
                    {
                    }
                }
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }
        /// <summary>
        /// gibt dem benutzername wieder auf der der prozess läuft
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        string GetProcessUserName(int Id)
        {
            // Asks WMI for the Win32_Process whose handle equals the PID, walks all related
            // objects and returns the Name of the first related Win32_UserAccount; null when none
            // is found.
            using (ManagementObject MgtOpProcessOwner = new ManagementObject("win32_process.handle=" + Id))
            {
                foreach (ManagementObject MgtProcessOwner in MgtOpProcessOwner.GetRelated())
                {
                    foreach (ManagementObject MgtProcessOwnerArgs in MgtProcessOwner.GetRelated("win32_UserAccount"))
                    {
                        return (MgtProcessOwnerArgs.Properties["Name"].Value.ToString());
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// setzt den Zustand derlaufenden prozesse so wie als die liste erzeugt wurde
        /// </summary>
        /// <returns></returns>
        public bool RestoreProcessSnapShot()
        {
            //default true
            bool KillProcess = true;
            // Without a snapshot there is no baseline to compare against, so nothing is killed and
            // false is returned.
            if (m_SnapShotProcessList.Count == 0)
                return false;
            try
            {
                Process[] processArray1 = Process.GetProcesses();
                for (int i = 0; i < processArray1.Length; i++)
                {
                    // Six fixed process names, including their .vshost variants, are never killed
                    // here, whether they are new or on the forced-kill list.
                    if (processArray1[i].ProcessName != "ICService" &&
                        processArray1[i].ProcessName != "ICService.vshost" &&
                        processArray1[i].ProcessName != "ICClientHelper" &&
                        processArray1[i].ProcessName != "ICClientHelper.vshost" &&
                        processArray1[i].ProcessName != "PrintMonitor" &&
                        processArray1[i].ProcessName != "PrintMonitor.vshost")
                    {
                        // The SortedList indexer returns null for a missing key, so this selects
                        // processes whose PID was not in the snapshot. A PID reused by a new
                        // process after its earlier owner exited counts as present and the new
                        // process survives.
                        if (m_SnapShotProcessList[processArray1[i].Id.ToString()] == null)
                        {
                            // The exception list is matched case-sensitively by
                            // ArrayList.Contains: against StartInfo.FileName when that is set,
                            // otherwise against ProcessName plus ".exe". For example a process
                            // named notepad is looked up as "notepad.exe", so an entry
                            // "Notepad.exe" would not match.
                            if (processArray1[i].StartInfo != null &&
                                processArray1[i].StartInfo.FileName != null &&
                                processArray1[i].StartInfo.FileName != "")
                            {
                                KillProcess = !m_ExceptionProcess.Contains(processArray1[i].StartInfo.FileName);
                            }
                            else
                            {
                                KillProcess = !m_ExceptionProcess.Contains(processArray1[i].ProcessName + ".exe");
                            }

                            if (KillProcess)
                            {
                                try
                                {
                                    // Kill failures, such as denied access or a process that
                                    // already exited, are ignored so the loop goes on with the
                                    // next process.
                                    processArray1[i].Kill();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        //Erzwungenes beenden der Prozesse
                        if (m_EnforceKillProcess.Contains(processArray1[i].ProcessName))
                        {
                            // Forced kills compare the list with ProcessName, which has no
                            // extension, and hit any matching process, including ones already
                            // present in the snapshot.
                            try
                            {
                                processArray1[i].Kill();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                // True means the process list was walked, not that every kill succeeded.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// hängt dateinamen an die liste ohne einzubeendender applkationen
        /// </summary>
        /// <param name="fileName"></param>
        public void AddExceptionProcess(string fileName)
        {
            // Entries are compared in RestoreProcessSnapShot with a start file name or with a
            // process name plus .exe; duplicates are accepted.
            m_ExceptionProcess.Add(fileName);
        }
        /// <summary>
        /// löscht die liste der ausgeschlossenen processe
        /// </summary>
        public void ClearExceptionProcessList()
        {
            m_ExceptionProcess.Clear();
        }

        /// <summary>
        /// hängt dateinamen an die liste einzubeendender applkationen
        /// </summary>
        /// <param name="fileName"></param>
        public void AddEnforceKillProcess(string fileName)
        {
            // Entries are compared with ProcessName, so they only match when given without the
            // .exe extension.
            m_EnforceKillProcess.Add(fileName);
        }
        /// <summary>
        /// löscht die liste der einzeubeendende prozesse
        /// </summary>
        public void ClearEnforceKillProcess()
        {
            m_EnforceKillProcess.Clear();
        }

        /// <summary>
        /// beendet den prozess unter angegebener pid
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public bool KillProcess(int pID)
        {
            try
            {
                // GetProcessById throws for a PID that is not running, which the catch turns into
                // false.
                Process p = Process.GetProcessById(pID);
                if (p != null)
                {
                    p.Kill();
                    // Close releases this Process object's resources; the process itself was
                    // already told to end by Kill.
                    p.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// beendet den prozess unter angegebenem dateinamen
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool KillProcess(string fileName)
        {
            try
            {
                Process[] processArray1 = Process.GetProcesses();
                for (int i = 0; i < processArray1.Length; i++)
                {
                    try
                    {
                        // Compares the main module name case-insensitively by upper-casing both
                        // sides and kills every match, not only the first; processes whose
                        // MainModule cannot be read are skipped by the inner catch.
                        if (processArray1[i].MainModule.ModuleName.ToUpper() == fileName.ToUpper())
                        {
                            processArray1[i].Kill();
                            processArray1[i].Close();
                        }
                    }
                    catch
                    {
                    }
                }
                // True even when no process matched; false only if the process list itself could
                // not be read.
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// gibt die pid unter angegebenem dateinamen wieder
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public int GetPID(string fileName)
        {
            try
            {
                Process[] processArray1 = Process.GetProcesses();
                for (int i = 0; i < processArray1.Length; i++)
                {
                    try
                    {
                        // Returns the PID of the first process, in GetProcesses order, whose main
                        // module name matches ignoring case.
                        if (processArray1[i].MainModule.ModuleName.ToUpper() == fileName.ToUpper())
                        {
                            return processArray1[i].Id;
                        }
                    }
                    catch (Exception )
                    {
                    }
                }
                // 0 tells the caller there was no match or a failure, as KillAndRestartExplorer
                // relies on.
                return 0;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// prüft ob ein prozess-dateiname bereits von einem prozess geladen ist
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool isProcessRunning(string ProcessName, string fileNameWithPath)
        {
            try
            {
                Process[] processArray1 = Process.GetProcesses();
                for (int i = 0; i < processArray1.Length; i++)
                {
                    // The name check comes first and needs no module access; the full path is only
                    // compared when fileNameWithPath is given.
                    if (processArray1[i].ProcessName.ToUpper() == ProcessName.ToUpper())
                    {
                        try
                        {
                            // A null path makes a name match enough; otherwise MainModule.FileName
                            // must equal the given full path ignoring case. A process whose module
                            // cannot be read counts as not matching.
                            if (fileNameWithPath == null || processArray1[i].MainModule.FileName.ToUpper() == fileNameWithPath.ToUpper())
                            {
                                return true;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                return false;
            }
            catch
            {
                // A null ProcessName throws on ToUpper and also ends here as false.
                return false;
            }
        }
        /// <summary>
        /// beendet den explorer.exe und startet ihn erneut
        /// </summary>
        /// <returns></returns>
        public bool KillAndRestartExplorer()
        {
            // The old PID is read before the kill so the loop below can recognise a different, new
            // Explorer process.
            int oldPID = GetPID("Explorer.exe");
            KillProcess("Explorer.exe");

            //5 sek warten auf PID wechsel für explorer.exe
            int count = 0;
            int newPID = 0;
            // Polls at most 20 times with 250 ms sleeps, about 5 seconds, and stops early once a
            // non-zero PID different from the old one shows up; the method returns true either
            // way.
            while (count++ < 20 && (newPID == 0 || newPID == oldPID))
            {
                newPID = GetPID("Explorer.exe");
                Thread.Sleep(250);
            }
            return true;
        }
        /// <summary>
        /// fragt die usersids anhand der registry ab
        /// </summary>
        void GetUserSIDs()
        {
            CLRegistry r = new CLRegistry();
            string[] usersSIDs = r.getUsersandSIDs();
            m_UserSIDList.Clear();
            for (int i = 0; i < usersSIDs.Length; i++)
            {
                // Each entry is split at ';' into user name at index 0 and SID at index 1, then
                // stored keyed by SID. An entry without ';' or a repeated SID throws out of this
                // method into the caller's catch.
                string[] splitStr = usersSIDs[i].Split(';');
                m_UserSIDList.Add(splitStr[1], splitStr[0]);
            }
        }
        /// <summary>
        /// fragt anhand von advapi32 token information viaprocessTokenToSid die userinformationen ab
        /// </summary>
        /// <param name="pToken"></param>
        /// <param name="SID"></param>
        /// <returns></returns>
        public static bool DumpUserInfo(IntPtr pToken, out IntPtr SID)
        {

            // Shadows the class constant with the same value; it is the token query access right
            // passed to OpenProcessToken.
            int TOKEN_QUERY = 0x00000008;
            IntPtr tokenHandle = new IntPtr(0);
            bool bResult = false;

            // Assigned before the try so the out parameter is set on every path, including
            // exceptions.
            SID = IntPtr.Zero;

            try
            {
                //Retrieves the access token associated with the process.
                //Returns 0 (False) in case of fail
                if (OpenProcessToken(pToken, TOKEN_QUERY, ref tokenHandle))
                {
                    // The caller owns the SID memory returned here and must free it with
                    // FreeHGlobal; the token handle is closed right after, and only when it was
                    // opened.
                    bResult = ProcessTokenToSid(tokenHandle, out SID);
                    CloseHandle(tokenHandle);
                }
                return bResult;
            }
            catch (Exception )
            {
                return false;
            }
        }
        /// <summary>
        /// gibt zudem process token die sid wieder
        /// </summary>
        /// <param name="token"></param>
        /// <param name="SID"></param>
        /// <returns></returns>
        private static bool ProcessTokenToSid(IntPtr token, out IntPtr SID)
        {
            TOKEN_USER tokenUser;
            // Fixed 256-byte buffer; if the token user data needs more, GetTokenInformation fails
            // and writes the needed size into length, and the method returns false without
            // retrying.
            int length = 256;
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);
            SID = IntPtr.Zero;
            try
            {

                bool result = GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenUser, ptr, length, ref length);
                if (result)
                {
                    tokenUser =
                    (TOKEN_USER)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr,
                       typeof(TOKEN_USER));
                    // A binary SID has 8 bytes of revision, sub-authority count and 6-byte
                    // authority, then 4 bytes per sub-authority; the count is the byte at offset
                    // 1. Example: 5 sub-authorities give 8 + 4 * 5 = 28 bytes.
                    int sidLength = 8 + 4 * System.Runtime.InteropServices.Marshal.ReadByte(tokenUser.User.Sid, 1);
                    byte[] sidBytes = new byte[sidLength];
                    System.Runtime.InteropServices.Marshal.Copy(tokenUser.User.Sid, sidBytes, 0, sidLength);
                    // The SID is copied into its own allocation because it points into ptr, which
                    // is freed in finally; without the copy the caller would read freed memory.
                    SID = System.Runtime.InteropServices.Marshal.AllocHGlobal(sidLength);
                    System.Runtime.InteropServices.Marshal.Copy(sidBytes, 0, SID, sidLength);
                }
                return result;
            }
            catch (Exception )
            {
                return false;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the token buffer is always
                // released.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }
        }
        /// <summary>
        /// gibt name und SID (UID) zu PID wieder
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="SID"></param>
        /// <returns></returns>
        public static string ExGetProcessInfoByPID(int PID, out string SID)
        {
            IntPtr pSID = System.IntPtr.Zero;
            // Starts as an empty string, which callers treat as the marker for no owner found.
            SID = string.Empty;
            try
            {
                // Reading Handle needs the process to be openable; when that fails the catch
                // returns "Unknown" with SID still empty.
                using (Process MyProcess = Process.GetProcessById(PID))
                {
                    if (DumpUserInfo(MyProcess.Handle, out pSID))
                    {
                        ConvertSidToStringSid(pSID, ref SID);
                        // pSID was allocated by ProcessTokenToSid and is released here once
                        // converted.
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(pSID);
                    }
                    // The process name is returned even when no SID could be read.
                    return MyProcess.ProcessName;
                }
            }
            catch
            {
                return "Unknown";
            }
        }
        #endregion
    }
}
