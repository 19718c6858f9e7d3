using System;
using System.Runtime.InteropServices;

namespace HelperClasses
{
    /// <summary>
    /// Represents all allowed ENDEXIT flags that can be passed to ExitWindowsEx function.
    /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa376868(v=vs.85).aspx
    /// </summary>
    public enum RestartOptions
    {
        /// <summary>
        /// Logs the user off without shutting down the system.
        /// </summary>
        LogOff = 0x00000000,
        /// <summary>
        /// Forces power-off action to trigger.
        /// </summary>
        PowerOff = 0x00000008,
        /// <summary>
        /// Shuts down and restarts the system.
        /// </summary>
        Reboot = 0x00000002,
        /// <summary>
        /// Shuts down the system.
        /// </summary>
        ShutDown = 0x00000001,        
        /// <summary>
        /// Suspends all modules in the system.
        /// </summary>
        Suspend = -1,
        /// <summary>
        /// Hibernates all modules in the system.
        /// </summary>
        Hibernate = -2,
        /// <summary>
        /// Does nothing.
        /// </summary>
        DoNothing = -3                
    }



    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LUID
    {
        public int LowPart;
        public int HighPart;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LUID_AND_ATTRIBUTES
    {
        public LUID pLuid;
        public Int32 Attributes;
    }
}
