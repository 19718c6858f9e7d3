/*
 * Reads, writes and deletes Windows registry data under a root key the caller supplies. A write
 * creates the subkey if it is missing. A delete removes either a whole subkey or a single value.
 * Each method catches exceptions and reports the outcome as a bool, so callers get false instead
 * of an error.
 */
namespace DalvaRia.CommonObjects
{
    public class CLRegistry
    {
        public CLRegistry()
        {
        }

        /// <summary>
        /// Opens SubSection writable and creates it when it is absent, so the first write to a new
        /// path succeeds. SetValue picks the registry kind from Value's runtime type, for example
        /// int as DWORD and string as string. A null root gives false.
        /// </summary>
        public bool WriteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection, string Name, object Value)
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

        /// <summary>
        /// Value is null and the result is false when the subkey is missing, when the named value
        /// is absent (GetValue yields null) or when any exception occurs. True means a non-null
        /// value was read.
        /// </summary>
        public bool ReadRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection, string Name, out object Value)
        {
            try
            {
                Microsoft.Win32.RegistryKey localKey = HKEY.OpenSubKey(SubSection, false);
                if (localKey == null)
                {
                    Value = null;
                    return false;
                }
                using (localKey)
                {
                    Value = localKey.GetValue(Name);
                }
                
            }
            catch
            {
                Value = null;
            }
            if (Value == null) { return false; }
            return true;
        }

        /// <summary>
        /// Removes the subkey together with everything below it. The writable open only checks that
        /// the subkey exists, and it is closed before the delete. A missing subkey gives false.
        /// </summary>
        public bool DeleteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection)
        {
            try
            {
                Microsoft.Win32.RegistryKey localkey = HKEY.OpenSubKey(SubSection, true);
                
                if (localkey != null)
                {
                    localkey.Close();
                    HKEY.DeleteSubKeyTree(SubSection);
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
        /// Deletes one named value, not the subkey. DeleteValue throws when the name does not
        /// exist, and the inner catch turns that into false.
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
                        using (localkey)
                        {
                            localkey.DeleteValue(Value);
                        }
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else { return false; }
            }
            catch
            {
                return false;
            }
        }
    }
}
