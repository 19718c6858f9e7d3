/*
 * Keeps a comma-separated list of installation IDs in one registry value, named by s_DriverName
 * under HKLM\SOFTWARE\Fabrikam\Drivers. It also runs snetcfg.exe from the application folder to
 * install or remove the driver. AddInstallation and RemoveInstallation edit the list through
 * ReadRegistryKey and WriteRegistryKey, and isDriverInstalled reports whether the list still holds
 * an ID. InstallDriver and UnInstallDriver do not touch the list. IDs are compared
 * case-insensitively after trimming, and new ones are stored uppercased.
 */
using HelperClasses;
using Logwriter;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallDriverHelper
{
    public class CLNetworkFilterDriverInstallCounter
    {
        /// <summary>
        /// Adds ID unless it is already present; in that case it returns true without writing.
        /// Example: stored "A,B" and ID " c " give "A,B,C", while ID "b" changes nothing. A missing
        /// key, missing value or empty string leads to storing just "C". Existing entries are kept
        /// as written, and the result is WriteRegistryKey's.
        /// </summary>
        public static bool AddInstallation(string ID)
        {
            object objCurVal;
            string exact;
            string newVal;

            if (ReadRegistryKey(Registry.LocalMachine, @"SOFTWARE\Fabrikam\Drivers", s_DriverName, out objCurVal, out exact))
            {
                if (objCurVal != null)
                {
                    if (!string.IsNullOrEmpty(objCurVal.ToString()))
                    {
                        string[] IDs = objCurVal.ToString().Split(',');

                        foreach (string sID in IDs)
                        {
                            if (ID.ToUpper().Trim() == sID.ToUpper().Trim())
                            {
                                return true;
                            }
                        }

                        newVal = objCurVal.ToString() + "," + ID.ToUpper().Trim();
                    }
                    else
                    {
                        newVal = ID.ToUpper().Trim();
                    }
                }
                else
                {
                    newVal = ID.ToUpper().Trim();
                }
            }
            else
            {
                newVal = ID.ToUpper().Trim();
            }
            return WriteRegistryKey(Registry.LocalMachine, @"SOFTWARE\Fabrikam\Drivers", s_DriverName, newVal);
        }

        /// <summary>
        /// Rewrites the list without ID and normalizes the remaining entries to trimmed uppercase:
        /// "a, B ,c" minus "b" becomes "A,C". Returns false when the value cannot be read, true for
        /// an empty stored value, else the write result. Removing the last ID stores an empty
        /// string instead of deleting the value.
        /// </summary>
        public static bool RemoveInstallation(string ID)
        {
            object objCurVal;
            string exact;
            if (ReadRegistryKey(Registry.LocalMachine, @"SOFTWARE\Fabrikam\Drivers", s_DriverName, out objCurVal, out exact))
            {
                if (objCurVal != null)
                {
                    if (!string.IsNullOrEmpty(objCurVal.ToString()))
                    {
                        string[] IDs = objCurVal.ToString().Split(',');
                        List<string> newIds = new List<string>();

                        foreach (string sID in IDs)
                        {
                            if (ID.ToUpper().Trim() != sID.ToUpper().Trim())
                            {
                                newIds.Add(sID.ToUpper().Trim());
                            }
                        }

                        string newVal = string.Join(",", newIds.ToArray());
                        return WriteRegistryKey(Registry.LocalMachine, @"SOFTWARE\Fabrikam\Drivers", s_DriverName, newVal);
                    }
                    else return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// The return value says whether the registry value could be read. isInstalled is true only
        /// when that value is a non-empty string. A missing key or value returns false with
        /// isInstalled false.
        /// </summary>
        public static bool isDriverInstalled(out bool isInstalled)
        {
            object objCurVal;
            string exact;
            isInstalled = false;
            if (ReadRegistryKey(Registry.LocalMachine, @"SOFTWARE\Fabrikam\Drivers", s_DriverName, out objCurVal, out exact))
            {
                if (objCurVal != null && !string.IsNullOrEmpty(objCurVal.ToString()))
                {
                    isInstalled = true;
                    return true;
                }
                return true;
            }
            return false;

        }

        /// <summary>
        /// Runs snetcfg.exe with the app folder as working directory and blocks until it exits.
        /// ShellExecute's return value is not used, and nothing is returned to the caller.
        /// </summary>
        public static void InstallDriver()
        {
            string FileName = GetAppPath() + @"\snetcfg.exe";
            string Arguments = "-l blndisrd_lwf.inf -c s -i nt_blndisrd";

            CLShellStarter s = new CLShellStarter();
            s.ShellExecute(FileName, Arguments, true, GetAppPath());
        }



        /// <summary>
        /// Same launch as InstallDriver, with the uninstall arguments.
        /// </summary>
        public static void UnInstallDriver()
        {
            string FileName = GetAppPath() + @"\snetcfg.exe";
            string Arguments = @"-u nt_blndisrd ";

            CLShellStarter s = new CLShellStarter();
            s.ShellExecute(FileName, Arguments, true, GetAppPath());
        }

        private static bool WriteRegistryKey(RegistryKey hkey, string subSection, string name, object value)
        {
            string exception;
            return WriteRegistryKey(hkey, subSection, name, value, out exception);
        }

        /// <summary>
        /// Opens the subkey for writing or creates it, then sets Name to Value. A null HKEY or any
        /// exception yields false with the reason in exception. The four-argument overload discards
        /// that message.
        /// </summary>
        private static bool WriteRegistryKey(RegistryKey HKEY, string SubSection, string Name, object Value, out string exception)
        {
            try
            {
                if (HKEY == null)
                {
                    exception = "HKEY is null";
                    return false;
                }

                exception = null;

                RegistryKey rk = HKEY.OpenSubKey(SubSection, true);

                if (rk == null)
                    rk = HKEY.CreateSubKey(SubSection);

                using (rk) rk.SetValue(Name, Value);

                return true;
            }
            catch (Exception ex)
            {
                exception = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a non-null value was read, so false covers a missing subkey, a
        /// missing value name and any exception alike. The subkey is opened writable, so lacking
        /// write access also ends as false.
        /// </summary>
        private static bool ReadRegistryKey(RegistryKey hkey, string subSection, string name, out object value, out string exception)
        {
            try
            {
                RegistryKey rk = hkey.OpenSubKey(subSection, true);

                if (rk == null)
                {
                    value = null;
                    exception = "Key not found";
                    return false;
                }
                exception = null;

                using (rk) value = rk.GetValue(name);

            }
            catch (Exception ex)
            {
                exception = ex.Message;
                value = null;
            }

            if (value == null) return false;
            else return true;

        }

        /// <summary>
        /// Same derivation as in CLReadSettings: the file-URI prefix is cut and a trailing
        /// backslash dropped.
        /// </summary>
        private static string GetAppPath()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            if (path.EndsWith(@"\")) return path.Substring(0, path.Length - 1);
            return path;
        }


        /// <summary>
        /// Name of the registry value that holds the ID list.
        /// </summary>
        private static string s_DriverName = "BLNDISRD";
    }
}
