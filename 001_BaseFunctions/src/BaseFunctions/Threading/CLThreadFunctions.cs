using System;
using System.Diagnostics;
using System.Management; // === für WMI auf lokalem System === //
using System.Reflection;

#region public enum

#endregion

namespace BaseFunctions.Threading
{
    /// <summary>
    /// Summary description for CLThreadFunctions.
    /// </summary>
    public class CLThreadFunctions
    {

        /// <summary>
        /// Prüft, ob bereits eine weitere Instanz der Anwendung läuft
        /// </summary>
        /// <param name="bAppActivate">Not used.</param>
        /// <returns></returns>
        public static Boolean AppPrevInstance(Boolean bAppActivate)
        {
            // The current process is always part of the list, so another instance means more than one.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public static Boolean isExeRunning(string ProcessName)
        {
            try
            {
                if (Process.GetProcessesByName(ProcessName).Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gibt die vorherige Instanz einer Anwendung zurück
        /// </summary>
        /// <returns></returns>
        public static Process GetAppPrevInstance()
        {
            // Retrieve the current process.
            Process CurrentProcess = Process.GetCurrentProcess();

            // Iterate through all of the currently running processes having the same name as the current one.
            foreach (Process p in Process.GetProcessesByName(CurrentProcess.ProcessName))
            {
                // Make sure the executable or dll of the current process does not match
                // that of any other process with the same name. This can occur if another process
                // is using the same process name.
                if ((p.Id != CurrentProcess.Id)
                    && p.MainModule.FileName == CurrentProcess.MainModule.FileName)
                {
                    return p;
                }
            }

            return null;
        }

    }
}
