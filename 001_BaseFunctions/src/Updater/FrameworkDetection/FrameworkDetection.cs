/*
 * Reports whether the .NET Framework 4 full profile is installed by reading the Install value
 * under its setup key in HKEY_LOCAL_MACHINE through CLRegistry.
 */
using HelperClasses;
using Microsoft.Win32;


namespace Updater.FrameworkDetection
{
    public class FrameworkDetection
    {
        public static bool Framework4FullInstalled()
        {
            HelperClasses.CLRegistry registry = new HelperClasses.CLRegistry();
            object installValue;
            registry.ReadRegistryKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", out installValue);
            // Any non-empty value counts as installed: a DWORD 1 becomes "1" and gives true, while
            // a missing value leaves installValue null and gives false.
            if (installValue == null || string.IsNullOrEmpty(installValue.ToString()))
            {
                return false;
            }
            return true;
        }
    }
}
