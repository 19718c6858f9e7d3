using System;
using Microsoft.Win32;

namespace Solvovex.Software
{
    /// <summary>
    /// Tells whether a .NET Framework version is installed, from the keys its setup writes under HKLM.
    /// </summary>
    public static class FrameworkVersionDetection
    {
        private const string NdpKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        public static bool IsInstalled(FrameworkVersion version)
        {
            switch (version)
            {
                case FrameworkVersion.Fx10:
                    return ReadValue(@"SOFTWARE\Microsoft\.NETFramework\Policy\v1.0", "3705") != null;
                case FrameworkVersion.Fx11:
                    return ReadInt(NdpKey + "v1.1.4322", "Install") == 1;
                case FrameworkVersion.Fx20:
                    return ReadInt(NdpKey + "v2.0.50727", "Install") == 1;
                case FrameworkVersion.Fx30:
                    return ReadInt(NdpKey + @"v3.0\Setup", "InstallSuccess") == 1;
                case FrameworkVersion.Fx35:
                    return ReadInt(NdpKey + "v3.5", "Install") == 1;
                case FrameworkVersion.Fx45:
                    return ReadInt(NdpKey + @"v4\Full", "Release") >= 378389;
            }
            return false;
        }

        private static object ReadValue(string key, string name)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return regKey == null ? null : regKey.GetValue(name);
            }
        }

        private static int ReadInt(string key, string name)
        {
            object value = ReadValue(key, name);
            int result;
            return value != null && Int32.TryParse(value.ToString(), out result) ? result : 0;
        }
    }
}
