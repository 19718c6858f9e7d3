/*
 * Reads, writes and deletes registry values and subkeys under a caller-supplied root key, and
 * turns every failure into a false result instead of an exception. Each method opens the subkey
 * itself and closes it before returning, so callers never hold a handle. The class keeps no state
 * between calls.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace ClientConfiguration
{
    public class CLRegistry
    {
        public CLRegistry()
        {
        }

        /// <summary>
        /// Returns true only when the value was stored. A missing subkey is created first, and any
        /// registry error, such as lacking write access, yields false.
        /// </summary>
        public bool WriteRegistryKey(RegistryKey HKEY, string SubSection, string Name, object Value)
        {
            try
            {
                if (HKEY == null)
                {
                    return false;
                }
                RegistryKey key = HKEY.OpenSubKey(SubSection, true);
                if (key == null)
                {
                    key = HKEY.CreateSubKey(SubSection);
                }
                try
                {
                    key.SetValue(Name, Value);
                }
                finally
                {
                    key.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Value is null whenever false is returned. This includes a null HKEY, because the
        /// resulting exception is caught.
        /// </summary>
        public bool ReadRegistryKey(RegistryKey HKEY, string SubSection, string Name, out object Value)
        {
            try
            {
                RegistryKey key = HKEY.OpenSubKey(SubSection, false);
                if (key == null)
                {
                    Value = null;
                    return false;
                }
                try
                {
                    Value = key.GetValue(Name);
                }
                finally
                {
                    key.Close();
                }
            }
            catch
            {
                Value = null;
            }
            // Null here means the subkey existed but Name was not found in it, or the read threw.
            if (Value == null)
            {
                return false;
            }
            return true;
        }

        public bool DeleteRegistryKey(RegistryKey HKEY, string SubSection)
        {
            try
            {
                RegistryKey key = HKEY.OpenSubKey(SubSection, true);
                if (key != null)
                {
                    // The writable open only tests that the subkey exists. Its handle is released
                    // before the whole tree, nested subkeys included, is deleted.
                    key.Close();
                    HKEY.DeleteSubKeyTree(SubSection);
                    return true;
                }
                return false;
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
                RegistryKey key = HKEY.OpenSubKey(SubSection, true);
                if (key != null)
                {
                    try
                    {
                        key.DeleteValue(Value);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        key.Close();
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
