using System;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;
using Microsoft.Win32;

namespace HelperClasses
{
    public class CLRegistry
    {
        // ==================================================================

        // Let's see that constructor!
        public CLRegistry()
        {
        }

        // ==================================================================

        #region WriteRegistryKey

        // WriteRegistryKey - Writes a new key into the registry based on Windows HKEY, subsection, key name and value
        public virtual bool WriteRegistryKey(RegistryKey HKEY, string SubSection, string Name, object Value)
        {
            try
            {

                // Sanity!
                if (HKEY == null)
                {
                    return false;
                }

                // Let's open the given subsection, cue up and set the value of the key to the name.
                var Key = HKEY.OpenSubKey(SubSection, true);

                if(Key == null)
                {
                    Key = HKEY.CreateSubKey(SubSection);
                }

                using (Key)
                    Key.SetValue(Name, Value);

                return true;
            } catch {
                return false;
            }
        }

        // WriteRegistryKey - Writes a new key into the registry based on Windows HKEY, subsection, key name and value
        public bool WriteRegistryKey(string UserName, string SubSection, string Name, object Value)
        {
            try
            {

                RegistryKey Key;

                // Let's find out if username is empty or not. If it's empty, the user
                // isn't specified. 
                if (UserName != "")
                {
                    string SID = getUserSID_(UserName);

                    if (SID == "")
                    {
                        return false;
                    }

                    // Okay so we are specifying a user and we have it's SID.
                    // Let's find the SID in the registry.
                    using (Key = Microsoft.Win32.Registry.Users.OpenSubKey(SID, true))
                        return WriteRegistryKey(Key, SubSection, Name, Value);

                }
                else
                {
                    Key = Microsoft.Win32.Registry.CurrentUser;
                }

                return WriteRegistryKey(Key, SubSection, Name, Value);
            }
            catch
            {
                return false;
            }

        }

        #endregion

        #region CreateRegistryKey

        public bool CreateRegistryKey(RegistryKey HKEY, string SubSection)
        {
            Microsoft.Win32.RegistryKey Key;

            try
            {

                // Sanity!
                if (HKEY == null)
                {
                    return false;
                }

                // Let's open the given subsection, cue up and set the value of the key to the name.
                Key = HKEY.OpenSubKey(SubSection, true);

                if(Key == null)
                {
                    Key = HKEY.CreateSubKey(SubSection);
                }

                Key?.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region ReadRegistryKey

        // ReadRegistryKey - reads the value in a registry key based on the given Windows HKEY, Subsection, and key name.
        // Returns true or false if key able to be read. The key returned is outside the function.
        public bool ReadRegistryKey(RegistryKey HKEY, string subSection, string name, out object value)
        {
            try
            {
                var Key = HKEY.OpenSubKey(subSection, false);

                if (Key == null)
                {
                    // Subsection does not exist.
                    value = null;
                    return false;
                }

                using (Key)
                    value = Key.GetValue(name);
            }
            catch
            {
                value = null;
            }

            if (value == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region DeleteRegistryKey


        public bool DeleteRegistryKey(RegistryKey HKEY, string subSection)
        {
            try
            {
                var Key = HKEY.OpenSubKey(subSection, true);
                if (Key == null)
                {
                    return false;
                }
                Key.Close();
                HKEY.DeleteSubKeyTree(subSection);
                return true;
            }
            catch
            {
                return false;
            }

        }




        public bool DeleteRegistryKey(string UserName, string SubSection)
        {

            try
            {

                // Ladies and gentlemen... Start your engines

                RegistryKey Key;

                // Let's find out if username is empty or not. If it's empty, the user
                // isn't specified. 
                if (UserName != "")
                {
                    // A user is specified ...
                    string SID = getUserSID_(UserName);

                    if (SID == "")
                    {
                        return false;
                    }

                    // Okay so we are specifying a user and we have it's SID.
                    // Let's find the SID in the registry.
                    using (Key = Microsoft.Win32.Registry.Users.OpenSubKey(SID, true))
                        return DeleteRegistryKey(Key, SubSection);
                }
                else
                {
                    Key = Microsoft.Win32.Registry.CurrentUser;
                }

                return DeleteRegistryKey(Key, SubSection);
            }
            catch
            {
                return false;
            }
        }


        public bool DeleteRegistryKey(RegistryKey HKEY, string SubSection, string Value)
        {
            try
            {

                var RegistryKey = HKEY.OpenSubKey(SubSection, true);

                if (RegistryKey == null)
                {
                    return false;
                }


                using (RegistryKey)
                try
                {
                    RegistryKey.DeleteValue(Value);
                    
                    return true;
                }
                catch
                {
                    // Cannot find the key
                    return false;
                }

            }
            catch
            {
                return false;
            }



        }



        public bool DeleteRegistryKey(string UserName, string SubSection, string Value)
        {

            // Ready to crash this sucker?

            try
            {

                RegistryKey Key;

                // Let's find out if username is empty or not. If it's empty, the user
                // isn't specified. 
                if (UserName != "")
                {
                    string SID = getUserSID_(UserName);

                    if (SID == "")
                    {
                        return false;
                    }

                    // Okay so we are specifying a user and we have it's SID.
                    // Let's find the SID in the registry.
                    using (Key = Microsoft.Win32.Registry.Users.OpenSubKey(SID, true))
                        return DeleteRegistryKey(Key, SubSection, Value);

                }
                else
                {
                    Key = Microsoft.Win32.Registry.CurrentUser;
                }

                return DeleteRegistryKey(Key, SubSection, Value);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region getUsersfromRegistry

        public string[] getUsersinRegistry()
        {
            // Returns the list of users on the system.
            return Microsoft.Win32.Registry.Users.GetSubKeyNames();
        }

        public string[] getUsersandSIDs()
        {
            ManagementScope ManagementScope = new ManagementScope(@"\root\cimv2");

            SelectQuery SelectQuery = new SelectQuery("SELECT * FROM Win32_UserAccount");

            string Users = "";

            //object enumerate query
            using (ManagementObjectSearcher QueryObject = new ManagementObjectSearcher(ManagementScope, SelectQuery))

            //Get collection of users
            using (ManagementObjectCollection QueryObjectCollection = QueryObject.Get())

            //Extract users
            foreach (ManagementObject Users_Loopvar in QueryObjectCollection)
            {
                using (Users_Loopvar)
                    Users += Users_Loopvar["Name"] + ";" + Users_Loopvar["SID"] + "|";
            }

            return Users.TrimEnd("|".ToCharArray()).Split("|".ToCharArray());
        }

        #endregion

        #region getUserSID_

        // getUserSID looks up the SID of a user based on a specified user name
        public string getUserSID_(string UserName)
        {

            // Split off a domain, if given.
            string EscapedBackSlash = Regex.Escape("\\");
            string[] SplitUserName = Regex.Split(UserName, EscapedBackSlash);
            UserName = SplitUserName[SplitUserName.Length - 1];

            // Ok so people aren't bad. A domain is set. Let's make sure we get the right one
            string Domain = "";
            if(SplitUserName.Length == 2)
            {
                Domain = SplitUserName[0];
            }

            ManagementScope ManagementScope = new ManagementScope(@"\root\cimv2");

            SelectQuery SelectQuery = new SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '" + EscapeWqlString(UserName) + "'");

            //object enumerate query
            using (ManagementObjectSearcher QueryObject = new ManagementObjectSearcher(ManagementScope, SelectQuery))

            //Get collection of users
            using (ManagementObjectCollection QueryObjectCollection = QueryObject.Get())

            foreach (ManagementObject Users_Loopvar in QueryObjectCollection)
            {
                using (Users_Loopvar)
                if (Users_Loopvar["Name"].ToString().Trim().ToUpperInvariant() == UserName.Trim().ToUpperInvariant())
                {
                    if(Domain == "" || Users_Loopvar["Domain"].ToString().ToUpperInvariant() == Domain.ToUpperInvariant())
                    { 
                        return Users_Loopvar["SID"].ToString();
                    }
                }
            }

            // Uh oh! No Dice!
            return "";
        }

        // Escapes a value for use inside a quoted WQL string literal.
        private static string EscapeWqlString(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion

        #region doesUserExistinRegistry

        public bool isUserExistinginRegistry(string UserName)
        {

            // Let's grab the string array that has usernames and SIDs!
            string[] Users = getUsersinRegistry();

            for (int i = 0; i < Users.Length; i++)
            {
                // See if the users match
                if (Users[i].ToUpperInvariant().Trim() == UserName.ToUpperInvariant().Trim())
                {
                    // If they match... we are done
                    return true;
                }
            }
            // The hives are named by SID
            string SID = getUserSID_(UserName);
            return SID != "" && Array.Exists(Users, user => user.ToUpperInvariant().Trim() == SID.ToUpperInvariant().Trim());
        }


        public bool isUserExistingOnSystem(string UserName)
        {
            ManagementScope ManagementScope = new ManagementScope(@"\root\cimv2");

            SelectQuery SelectQuery = new SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '" + EscapeWqlString(UserName) + "'");

            //object enumerate query
            using (ManagementObjectSearcher QueryObject = new ManagementObjectSearcher(ManagementScope, SelectQuery))

            //Get collection of users
            using (ManagementObjectCollection QueryObjectCollection = QueryObject.Get())

            if(QueryObjectCollection.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }



        }

        #endregion

        #region IsKeyExisting
        //check if key exists in Registry
        public bool IsKeyExisting(RegistryKey HKEY, string subSection, string valueName)
        {
            //Cue up the key here 
            try
            {

                RegistryKey Key;

                Key = HKEY.OpenSubKey(subSection, false);

                // If it's nothing, it doesn't exist.
                if (Key == null)
                {
                    return false;
                }

                // Now check if the name exists.
                List<string> Values;
                using (Key)
                    Values = new List<string>(Key.GetValueNames());
                //Check for String Value 
                return Values.Contains(valueName);

            }
            catch
            {
                return false;
            }
        }
        #endregion 

    }

    // ==================================================================
}
