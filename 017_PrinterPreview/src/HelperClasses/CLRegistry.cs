/*
 * Reads, writes and deletes registry keys and values, either under a given root key or under a
 * named user's hive, and looks up Windows user accounts and their SIDs through WMI. The user-name
 * overloads resolve a name to a SID with getUserSID_, open HKEY_USERS\<SID> for writing and pass
 * that key to the matching RegistryKey overload. An empty name selects the current user's hive
 * instead. The write, create, read, delete and existence checks catch exceptions and report
 * failure as false rather than throwing. User names are passed through EscapeWqlString before
 * being placed inside quoted WQL strings.
 */
using System;
using Microsoft.Win32;
using System.Management;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace HelperClasses
{

    // -----------------------------------------------------------------------------------
    //       CLRegistry
    //       Read and write values in the registry
    // -----------------------------------------------------------------------------------
    public class CLRegistry
    {

        /// <summary>
        /// The class keeps no fields; every method works only on its arguments, the registry and
        /// WMI.
        /// </summary>
        public CLRegistry()
        {

        }

        // Write a value in the registry
        public virtual bool WriteRegistryKey(RegistryKey HKEY, string SubSection, string Name, object Value)
        {
            try
            {
                // A null root key is rejected up front rather than left to throw inside the try.
                if (HKEY == null)
                    return (false);
                // An existing key is opened for writing first; only when OpenSubKey returns null
                // is it created, and CreateSubKey also creates any missing intermediate keys on
                // the path.
                RegistryKey MyKey = HKEY.OpenSubKey(SubSection, true);
                if (MyKey == null)
                {
                    MyKey = HKEY.CreateSubKey(SubSection);
                }
                // Only the opened or created subkey is disposed here; HKEY stays open and remains
                // the caller's to close.
                using (MyKey)
                    MyKey.SetValue(Name, Value);
                return true;
            }
            catch
            {
                // Any failure, such as missing write access or a value the registry cannot store,
                // ends as false.
                return false;
            }
        } // WriteRegistryKey

        // Write a value in the registry
        public bool WriteRegistryKey(string UserName, string SubSection, string Name, object Value)
        {
            try
            {
                RegistryKey HKEY;
                if (UserName != "")
                {
                    // Get the SID of the user to create the right key
                    string SID = getUserSID_(UserName);
                    // An empty SID means WMI found no matching account. The HKEY_USERS\<SID> key
                    // is disposed when the nested call returns; if that user's hive is not loaded,
                    // OpenSubKey yields null and the nested overload returns false.
                    if (SID == "")
                        return false;
                    // Open current user key
                    using (HKEY = Registry.Users.OpenSubKey(SID, true))
                        return WriteRegistryKey(HKEY, SubSection, Name, Value);
                }
                else // Open current user key
                    HKEY = Registry.CurrentUser;
                // Only the current-user branch reaches this line; Registry.CurrentUser is a shared
                // static key and is not disposed.
                return WriteRegistryKey(HKEY, SubSection, Name, Value);
            }
            catch
            {
                return false;
            }
        } // WriteRegistryKey


        // Create a registry key
        public bool CreateRegistryKey(RegistryKey HKEY, string SubSection)
        {
            try
            {
                if (HKEY == null)
                    return (false);
                // The key is opened or created only to make sure it exists, then closed again, so
                // true means the subkey is present afterwards.
                RegistryKey MyKey = HKEY.OpenSubKey(SubSection, true);
                // If section doesn' exist, create it
                if (MyKey == null)
                {
                    MyKey = HKEY.CreateSubKey(SubSection);
                }
                // The null-conditional call guards against a null result from CreateSubKey.
                MyKey?.Close();
                return true;
            }
            catch
            {
                return false;
            }
        } // CreateRegistryKey

        // Read a value from the registry
        public bool ReadRegistryKey(RegistryKey HKEY, string subSection, string name, out object value)
        {
            try
            {
                // The key is opened read-only, so reading still works where write access is
                // denied. A null HKEY throws here and ends in the catch.
                RegistryKey MyKey = HKEY.OpenSubKey(subSection, false);
                if (MyKey == null)
                {
                    value = null;
                    return false;
                }
                using (MyKey)
                    value = MyKey.GetValue(name);
            }
            catch
            {
                value = null;
            }

            // A missing key, a missing value and a failed read all give false with value null, so
            // the result does not tell them apart.
            if (value == null)
                return false;
            else
                return true;

        } // ReadRegistryKey

        // Delete a key from the registry
        public bool DeleteRegistryKey(RegistryKey HKEY, string subSection)
        {
            try
            {
                // The subkey is opened only to test that it exists; it is closed before
                // DeleteSubKeyTree removes it together with all its subkeys and values.
                RegistryKey MyKey = HKEY.OpenSubKey(subSection, true);
                if (MyKey != null)
                {
                    MyKey.Close();
                    HKEY.DeleteSubKeyTree(subSection);
                    return true;
                }
                // A subkey that does not exist returns false; it is not counted as already
                // deleted.
                return false;
            }
            catch
            {
                return (false);
            }

        } // DeleteRegistryKey

        // Delete a key from the registry
        public bool DeleteRegistryKey(string UserName, string SubSection)
        {
            try
            {
                RegistryKey HKEY;
                // Chooses the hive the same way as the user-name WriteRegistryKey overload; an
                // unresolved SID returns false before anything is deleted.
                if (UserName != "")
                {
                    // Get the SID of the user to create the right key
                    string SID = getUserSID_(UserName);
                    if (SID == "")
                        return false;
                    using (HKEY = Registry.Users.OpenSubKey(SID, true))
                        return DeleteRegistryKey(HKEY, SubSection);
                }
                else
                    HKEY = Registry.CurrentUser;
                return DeleteRegistryKey(HKEY, SubSection);
            }
            catch
            {
                return (false);
            }

        } // DeleteRegistryKey

        // Delete a value given in subsection
        public bool DeleteRegistryKey(RegistryKey HKEY, string SubSection, string Value)
        {
            try
            {
                // This overload removes one named value inside the subkey, not the key itself.
                RegistryKey MyKey = HKEY.OpenSubKey(SubSection, true);
                if (MyKey != null)
                {
                    using (MyKey)
                    try
                    {
                        // DeleteValue throws when the value name is absent; the inner catch turns
                        // that into false, and the using still closes MyKey.
                        MyKey.DeleteValue(Value);
                        return (true);
                    }
                    catch
                    {
                        return (false);
                    }
                }
                return (false);
            }
            catch
            {
                return (false);
            }

        }

        // Delete a value given in subsection
        public bool DeleteRegistryKey(string UserName, string SubSection, string Value)
        {
            try
            {
                RegistryKey HKEY;
                // Chooses the hive the same way as the other user-name overloads, then deletes the
                // single value under it.
                if (UserName != "")
                {
                    // Get the SID of the user to create the right key
                    string SID = getUserSID_(UserName);
                    if (SID == "")
                        return false;
                    using (HKEY = Registry.Users.OpenSubKey(SID, true))
                        return DeleteRegistryKey(HKEY, SubSection, Value);
                }
                else
                    HKEY = Registry.CurrentUser;
                return DeleteRegistryKey(HKEY, SubSection, Value);
            }
            catch
            {
                return (false);
            }

        } // DeleteRegistryKey

        // Get all the user SIDs in the registry $\HKEY_USERS\<SID>
        public string[] getUsersinRegistry()
        {

            // Returns the raw subkey names of HKEY_USERS, which are the keys of the loaded hives.
            // Exceptions are not caught here.
            return Registry.Users.GetSubKeyNames();
        }

        // Get all the users and sids on this computer
        public string[] getUsersandSIDs()
        {
            // Each account adds "Name;SID|" to one string. For two accounts the result is an array
            // such as ["Admin;<sid>", "Guest;<sid>"].
            ManagementScope objScope = new ManagementScope(@"\root\cimv2");
            SelectQuery objQuery = new SelectQuery("SELECT * FROM Win32_UserAccount");
            // With no accounts the string stays empty and the split returns one empty element, not
            // an empty array.
            string SIDNames = "";
            using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(objScope, objQuery))
            // management object to iterate results
            using (ManagementObjectCollection objColl = objSearcher.Get())
            foreach (ManagementObject wmi_HD in objColl)
            {
                using (wmi_HD)
                SIDNames += wmi_HD["Name"]?.ToString() + ";" + wmi_HD["SID"]?.ToString() + "|";
            }
            // TrimEnd drops the trailing separator so the split does not produce a final empty
            // element.
            return SIDNames.TrimEnd("|".ToCharArray()).Split("|".ToCharArray());
        }

        // Get SID by UserName
        public string getUserSID_(string UserName)
        {
            // Is the username with domain?
            string[] Splitted = Regex.Split(UserName, Regex.Escape("\\"));
            // Set the pure username
            UserName = Splitted[Splitted.Length - 1];
            string Domain = "";
            if (Splitted.Length == 2)
                Domain = Splitted[0];
            ManagementScope objScope = new ManagementScope(@"\root\cimv2");
            // The WMI query filters by the bare name only; the domain is checked in the loop
            // below.
            SelectQuery objQuery = new SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '" + EscapeWqlString(UserName) + "'");
            using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(objScope, objQuery))
            using (ManagementObjectCollection objCol = objSearcher.Get())
            foreach (ManagementObject oReturn in objCol)
            {
                // Names are compared trimmed and upper-cased. The first account whose name
                // matches, and whose Domain matches when one was given, supplies the SID.
                using (oReturn)
                if (oReturn["Name"].ToString().Trim().ToUpperInvariant() == UserName.Trim().ToUpperInvariant())
                    if (Domain == "" || oReturn["Domain"].ToString().ToUpperInvariant() == Domain.ToUpperInvariant())
                        return oReturn["SID"].ToString();
            }
            // The empty string is the not-found result that every caller in this class tests for.
            return "";
        }

        // Is the UserName existing?
        public bool isUserExistinginRegistry(string UserName)
        {

            // First accepts the argument itself as a hive name, so a SID passed directly matches,
            // comparing trimmed and upper-cased.
            string[] Names = getUsersinRegistry();
            for (int i = 0; i < Names.Length; i++)
            {
                if (Names[i].ToUpperInvariant().Trim() == UserName.ToUpperInvariant().Trim())
                    return true;
            }
            // Otherwise the name is resolved to a SID through WMI, and true requires that SID's
            // hive to be loaded under HKEY_USERS. WMI exceptions are not caught here.
            string SID = getUserSID_(UserName);
            return SID != "" && Array.Exists(Names, n => n.ToUpperInvariant().Trim() == SID.ToUpperInvariant().Trim());

        } // isUserExisting



        // Is the UserName existing on this system?
        public bool isUserExistingOnSystem(string UserName)
        {
            ManagementScope objScope = new ManagementScope(@"\root\cimv2");
            SelectQuery objQuery = new SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '" + EscapeWqlString(UserName) + "'");
            using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(objScope, objQuery))
            using (ManagementObjectCollection objCol = objSearcher.Get())
            if (objCol.Count != 0)
                return true;
            else
                return false;
        }

        // is the key existing?
        public bool IsKeyExisting(RegistryKey HKEY, string subSection, string valueName)
        {
            try
            {
                // Checks for a value name inside the subkey, not for a subkey. A missing subkey or
                // any exception gives false.
                RegistryKey MyKey = HKEY.OpenSubKey(subSection, false);
                if (MyKey == null)
                    return false;
                List<string> names;
                using (MyKey)
                    names = new List<string>(MyKey.GetValueNames());
                // List.Contains compares exact, case-sensitive strings against the names
                // GetValueNames returned.
                return names.Contains(valueName);
            }
            catch
            {
                return false;
            }
        }

        // Escape a value for use inside a quoted WQL string
        private static string EscapeWqlString(string value)
        {
            // A null value is returned unchanged.
            if (value == null)
                return value;
            // Backslashes are doubled first so the backslash added before each quote is not
            // doubled again. For example, it's becomes it\'s and a\b becomes a\\b.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }


    }// class CLRegistry
}
