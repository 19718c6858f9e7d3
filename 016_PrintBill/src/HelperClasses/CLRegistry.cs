/*
 * Manages registry values and subkeys, either under a given root key or under a named user's hive,
 * and looks up local accounts through WMI. The user-name overloads turn "name" or "domain\name"
 * into a SID with getUserSID_, open HKEY_USERS\<SID> and pass that key to the root-key overload.
 * When the name is empty they use HKEY_CURRENT_USER instead. The read, write, create and delete
 * methods and IsKeyExisting catch exceptions and answer false. The WMI lookups and
 * getUsersinRegistry let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace HelperClasses
{
    public class CLRegistry
    {
        public CLRegistry()
        {
        }

        /// <summary>
        /// Opens SubSection writable, creating it when missing, then stores Value. Value's runtime
        /// type decides the registry kind, for example int as DWORD and string as string. A null
        /// root gives false. This is the only virtual member.
        /// </summary>
        public virtual bool WriteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection, string Name, object Value)
        {
            try
            {
                if (HKEY == null)
                {
                    return false;
                }
                else 
                {
                    Microsoft.Win32.RegistryKey localKey = HKEY.OpenSubKey(SubSection, true);
                    if (localKey == null)
                    {
                        localKey = HKEY.CreateSubKey(SubSection);
                    }
                    using (localKey)
                    {
                        localKey.SetValue(Name, Value);
                    }

                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <param name="UserName">format username (optional domain\username)</param>
        public bool WriteRegistryKey(string UserName, string SubSection, string Name, object Value)
        {
            try
            {
                // An empty name targets HKEY_CURRENT_USER. Otherwise the SID must resolve and that
                // user's hive must be loaded under HKEY_USERS. An unloaded hive makes OpenSubKey
                // return null, which the root-key overload reports as false. The per-user key is
                // disposed after the write; CurrentUser is not. A null name fails inside the SID
                // lookup and becomes false.
                Microsoft.Win32.RegistryKey HKEY = null;
                if (UserName != "")
                {
                    string UserID = getUserSID_(UserName);
                    if (UserID == "") { return false; }
                    using (HKEY = Microsoft.Win32.Registry.Users.OpenSubKey(UserID, true))
                    {
                        return WriteRegistryKey(HKEY, SubSection, Name, Value);
                    }
                }
                else
                {
                    HKEY = Microsoft.Win32.Registry.CurrentUser;
                }
                
                return WriteRegistryKey(HKEY, SubSection, Name, Value);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Makes sure SubSection exists without writing any value, then closes the handle. It
        /// returns true whether the subkey was created now or already existed.
        /// </summary>
        public bool CreateRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection)
        {
            try
            {
                if (HKEY == null)
                {
                    return false;
                }
                else 
                {
                    Microsoft.Win32.RegistryKey localKey = HKEY.OpenSubKey(SubSection, true);
                    if (localKey == null)
                    {
                        localKey = HKEY.CreateSubKey(SubSection);
                    }
                    localKey?.Dispose();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false with value null when the subkey is missing, when the named value is absent
        /// or when any exception occurs.
        /// </summary>
        public bool ReadRegistryKey(Microsoft.Win32.RegistryKey HKEY, string subSection, string name, out object value)
        {
            try
            {
                Microsoft.Win32.RegistryKey localKey = HKEY.OpenSubKey(subSection, false);
                if (localKey == null)
                {
                    value = null;
                    return false;
                }
                using (localKey)
                {
                    value = localKey.GetValue(name);
                }
            }
            catch
            {
                value = null;
            }
            if (value == null) { return false; }
            return true;
        }

        /// <summary>
        /// Deletes subSection and all of its subkeys. The writable open only confirms the subkey
        /// exists and is released before the delete. A missing subkey gives false.
        /// </summary>
        public bool DeleteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string subSection)
        {
            try
            {
                Microsoft.Win32.RegistryKey localkey = HKEY.OpenSubKey(subSection, true);
                
                if (localkey != null)
                {
                    localkey.Dispose();
                    HKEY.DeleteSubKeyTree(subSection);
                    return true;
                }
                else { return false; }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// User-name form of the subtree delete. It picks the target hive the same way as the
        /// user-name WriteRegistryKey.
        /// </summary>
        public bool DeleteRegistryKey(string UserName, string SubSection)
        {
            try
            {
                Microsoft.Win32.RegistryKey HKEY = null;
                if (UserName != "")
                {
                    string UserID = getUserSID_(UserName);
                    if (UserID == "") { return false; }
                    using (HKEY = Microsoft.Win32.Registry.Users.OpenSubKey(UserID, true))
                    {
                        return DeleteRegistryKey(HKEY, SubSection);
                    }
                }
                else
                {
                    HKEY = Microsoft.Win32.Registry.CurrentUser;
                }
                return DeleteRegistryKey(HKEY, SubSection);
            }
            catch { return false; }
        }

        /// <summary>
        /// Removes one named value. DeleteValue throws for a missing name, which becomes false. The
        /// finally block releases the subkey on both paths.
        /// </summary>
        public bool DeleteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection, string Value)
        {
            try
            {
                Microsoft.Win32.RegistryKey localkey = HKEY.OpenSubKey(SubSection, true);

                if (localkey != null)
                {
                    try
                    {
                        localkey.DeleteValue(Value);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        localkey.Dispose();
                    }
                }
                else { return false; }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// User-name form of the single-value delete, using the same hive selection as the other
        /// user-name overloads.
        /// </summary>
        public bool DeleteRegistryKey(string UserName, string SubSection, string Value)
        {
            try
            {
                Microsoft.Win32.RegistryKey HKEY = null;
                if (UserName != "")
                {
                    string UserID = getUserSID_(UserName);
                    if (UserID == "") { return false; }
                    using (HKEY = Microsoft.Win32.Registry.Users.OpenSubKey(UserID, true))
                    {
                        return DeleteRegistryKey(HKEY, SubSection, Value);
                    }
                }
                else
                {
                    HKEY = Microsoft.Win32.Registry.CurrentUser;
                }
                return DeleteRegistryKey(HKEY, SubSection, Value);
            }
            catch { return false; }
        }

        /// <summary>
        /// The names returned are HKEY_USERS subkeys, which are SIDs of loaded hives and entries
        /// such as .DEFAULT, not account names.
        /// </summary>
        public string[] getUsersinRegistry()
        {
            return Microsoft.Win32.Registry.Users.GetSubKeyNames();
        }

        /// <summary>
        /// Lists every Win32_UserAccount as "Name;SID". The entries are joined with '|' and split
        /// again: two accounts give "A;S1|B;S2|", which is trimmed and split into "A;S1" and
        /// "B;S2". With no accounts the result is one empty string.
        /// </summary>
        public string[] getUsersandSIDs()
        {
            ManagementScope scope = new ManagementScope("\\root\\cimv2");

            SelectQuery query =
                new SelectQuery("SELECT * FROM Win32_UserAccount");

            using (ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection queryCollection = searcher.Get())
            {
                string res = "";
                foreach (ManagementObject usr in queryCollection)
                {
                    using (usr)
                    {
                        res=res+usr["Name"]?.ToString() + ";"+usr["SID"]?.ToString() +"|";
                    }
                }
                return res.TrimEnd("|".ToCharArray()).Split("|".ToCharArray());
            }
        }
        /// <param name="UserName"> format username (optional domain\username) </param>
        public string getUserSID_(string UserName)
        {
            string DomainSlash = Regex.Escape("\\");
            string[] Temp = Regex.Split(UserName, DomainSlash);
            UserName = Temp[Temp.Length - 1];
            string UserDomain = "";
            if (Temp.Length == 2)
            {
                UserDomain = Temp[0];
            }
            ManagementScope scope = new ManagementScope("\\root\\cimv2");

            // WQL narrows the search by name. The loop then rechecks the name, and the domain when
            // one was given, ignoring case, and returns the SID of the first match.
            SelectQuery query =
                new SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '"+EscapeWqlString(UserName)+"'");

            using (ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection queryCollection = searcher.Get())
            {
                foreach (ManagementObject usr in queryCollection)
                {
                    using (usr)
                    {
                        if (usr["Name"].ToString().Trim().ToUpperInvariant()==UserName.Trim().ToUpperInvariant())
                        {
                            if (UserDomain == "" || usr["Domain"].ToString().ToUpperInvariant()==UserDomain.ToUpperInvariant())
                            {
                                return usr["SID"].ToString();
                            }
                        }
                    }
                }
            }
            // An empty string means no account matched, and the callers test for exactly that.
            return "";
        }

        public bool isUserExistinginRegistry(string UserName)
        {
            // Accepts either a SID or an account name. The input is first compared with the
            // HKEY_USERS subkey names, then resolved to a SID and compared again, ignoring case
            // and surrounding spaces. The result is true only while that user's hive is loaded.
            string[] allUsers = getUsersinRegistry();

            for (int usrindex = 0; usrindex < allUsers.Length; usrindex++)
            {
                if (allUsers[usrindex].ToUpperInvariant().Trim() == UserName.ToUpperInvariant().Trim())
                {
                    return true;
                }
            }
            string UserID = getUserSID_(UserName);
            return UserID != "" && Array.Exists(allUsers, u => u.ToUpperInvariant().Trim() == UserID.ToUpperInvariant().Trim());
        }

        /// <summary>
        /// Checks only that WMI knows an account with exactly this name. A "domain\name" form is
        /// not split here, so it is matched as one literal name.
        /// </summary>
        public bool isUserExistingOnSystem(string UserName)
        {

            ManagementScope scope = new ManagementScope("\\root\\cimv2");

            SelectQuery query =
                new SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '" + EscapeWqlString(UserName) + "'");

            using (ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(scope, query))
            using (ManagementObjectCollection queryCollection = searcher.Get())
            {
                if (queryCollection.Count == 0)
                {
                    return false;
                }
                return true;
            }

        }

        /// <summary>
        /// Reports whether subSection holds a value named valueName. List.Contains compares
        /// exactly, so the case must match. A missing subkey or any error gives false.
        /// </summary>
        public bool IsKeyExisting(Microsoft.Win32.RegistryKey HKEY, string subSection, string valueName)
        {
            try
            {
                Microsoft.Win32.RegistryKey localKey = HKEY.OpenSubKey(subSection, false);
                if (localKey == null)
                {
                    return false;
                }
                using (localKey)
                {
                    List<string> valueNames = new List<string>(localKey.GetValueNames());
                    return valueNames.Contains(valueName);
                }
            
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Backslashes are escaped before quotes so that the backslash added to a quote is not
        /// doubled again. For example, "a'b" becomes "a\'b" for use inside the single-quoted WQL
        /// literal. Null passes through unchanged.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
