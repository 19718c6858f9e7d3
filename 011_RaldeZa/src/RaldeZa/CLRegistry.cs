/*
 * Writes one named value under a registry subkey, creating the subkey when it cannot be opened for
 * writing. It reports success as a bool and puts any error text in an out string rather than
 * throwing; the short overload discards that text.
 */
using System;
using Microsoft.Win32;



namespace RaldeZa
{
    namespace Misc
    {

        public class CLRegistry
        {
            public CLRegistry()
            {
               
            }


            public bool WriteRegistryKey(RegistryKey hkey, string subSection, string name,  Object value)
            {
                string ex;

                return WriteRegistryKey(hkey, subSection, name, value, out ex);
            }


            /// <summary>
            /// The opened or created key is disposed after the write, and SetValue picks the
            /// registry value type from the value's runtime type. Any exception, including denied
            /// access, gives false plus its message.
            /// </summary>
            public bool WriteRegistryKey(RegistryKey HKEY, string SubSection, string Name, Object Value, out string exception)
            {
                try
                {
                    if (HKEY == null)
                    {
                        exception = "HEKY is null";
                        return false;
                    }

                    exception = null;

                    RegistryKey registryKey = HKEY.OpenSubKey(SubSection, true);

                    if (registryKey == null)
                    {
                        registryKey = HKEY.CreateSubKey(SubSection);
                    }


                    using (registryKey)
                    {
                        registryKey.SetValue(Name, Value);
                    }


                    return true;
                }
                catch (Exception ex)
                {

                    exception = ex.Message;
                    return false;

                }
            }



        }
    }
}
