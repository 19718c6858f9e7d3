/*
 * Reads single settings from a Settings.ini file in the assembly's folder and keeps each result in
 * memory for 60 seconds. Every public getter goes through GetINIValue. GetINIValue first asks
 * EntryAlreadyRead for a fresh cached entry. Otherwise it scans the file line by line with
 * GetValueFromLine and stores the outcome with SaveEntry. A key the file lacks is cached as null,
 * so lookups in the next minute return null without rereading; found values come back uppercased
 * and trimmed.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace HelperClasses
{
    internal class CLReadSettings
    {
        private static readonly object padlock = new object();
        private static CLReadSettings instance = null;

        public static CLReadSettings Instance
        {
            get
            {
                // The lock is taken on every read, so concurrent first calls through Instance
                // create the shared object at most once.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CLReadSettings();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Keys the reader knows. GetValueFromLine needs a case for each key, or lookups of it
        /// yield null.
        /// </summary>
        public enum iniEntries
        {
            iniWriteDebugLog = 1,
            iniWriteDHCPLog = 2,
        }

        /// <summary>
        /// Returns null when the key is missing or Settings.ini does not exist; otherwise the text
        /// of the cached object, trimmed.
        /// </summary>
        public string GetINIValueString(iniEntries entry)
        {
            Object value = GetINIValue(entry);

            if (value == null)
                return null;
            else
                return value.ToString().Trim();
        }

        /// <summary>
        /// Only 1, YES, TRUE or JA, in any letter case, count as true. A missing key or any other
        /// text, such as "on", gives false.
        /// </summary>
        public bool GetINIValueBool(iniEntries entry)
        {
            string stringvalue = GetINIValueString(entry);

            if (stringvalue == null)
                return false;
            else
            {
                stringvalue = stringvalue.ToUpperInvariant();

                if (stringvalue == "1" || stringvalue == "YES" || stringvalue == "TRUE" || stringvalue == "JA")
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// valueFound only reports that the key exists. A value like "abc" sets it true yet returns
        /// 0, just as a stored "0" does, so a caller can't tell the two apart.
        /// </summary>
        public int GetINIValueInt(iniEntries entry, out bool valueFound)
        {
            string stringvalue = GetINIValueString(entry);

            if (stringvalue == null)
            {
                valueFound = false;
                return 0;
            }

            valueFound = true;
            try
            {
                int iRetVal;
                if (int.TryParse(stringvalue, out iRetVal))
                    return iRetVal;
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
        }

        #region Private Member
        /// <summary>
        /// Returns the cached or freshly read value for entry, or null. When the file is missing
        /// nothing is cached, so every call checks the disk again.
        /// </summary>
        private Object GetINIValue(iniEntries entry)
        {
            Object value = null;

            // read entry before?
            if (!EntryAlreadyRead(entry, out value))
            {
                // reading 'Settings.ini' file
                string path = GetAppPath() + @"\Settings.ini";

                if (File.Exists(path))
                {
                    using (StreamReader reader = File.OpenText(path))
                    {
                        string line = null;
                        // Scanning stops at the first matching line, so a later duplicate key is
                        // ignored. After the loop, value holds the match or the null from the last
                        // non-matching line, and that result is what gets cached.
                        bool found = false;

                        // iterate to each line until finding the needed key...
                        while ((line = reader.ReadLine()) != null && !found)
                        {
                            value = GetValueFromLine(line, entry);

                            found = (value != null);
                        }

                        // store the entry in SettingsRead
                        SaveEntry(value, entry);

                        reader.Close();
                    }
                }
            }

            return value;
        }

        private string GetAppPath()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            if (path.EndsWith(@"\")) return path.Substring(0, path.Length - 1);
            return path;
        }


        /// <summary>
        /// Matches by prefix on the uppercased, trimmed line and returns what follows the first
        /// "=", trimmed. Example: "  writedebuglog = yes " becomes "WRITEDEBUGLOG = YES" and
        /// returns "YES". Lines for other keys give null.
        /// </summary>
        private Object GetValueFromLine(string line, iniEntries entry)
        {
            line = line.ToUpperInvariant().Trim();

            switch (entry)
            {
                case iniEntries.iniWriteDebugLog:
                    if (line.StartsWith("WriteDebugLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case iniEntries.iniWriteDHCPLog:
                    if (line.StartsWith("WriteDHCPLog".ToUpperInvariant()))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
            }


            return null;
        }

        /// <summary>
        /// Replaces the cached entry for key or appends a new one. Either way it stamps the entry
        /// with the current time, which EntryAlreadyRead measures against.
        /// </summary>
        private void SaveEntry(Object value, iniEntries key)
        {
            bool found = false;

            for (int i = 0; i < SettingsRead.Count; i++)
            {
                iniEntry e = (iniEntry)SettingsRead[i];

                if (e.key == key)
                {
                    // found, change the value...
                    e.value = value;
                    e.LastUpdate = DateTime.Now;
                    // iniEntry is a struct, so e is an unboxed copy. Writing it back to
                    // SettingsRead[i] is what makes the new value and time stick.
                    SettingsRead[i] = e;
                    found = true;

                    break;
                }
            }

            if (!found)
            {
                // not found, adding to the array...
                iniEntry item = new iniEntry();
                item.key = key;
                item.value = value;
                item.LastUpdate = DateTime.Now;
                SettingsRead.Add(item);
            }
        }

        /// <summary>
        /// True only when an entry for key exists and is under 60 seconds old. value then carries
        /// the cached object, which is null for a key the file lacked. Expired or absent entries
        /// return false with value null.
        /// </summary>
        private bool EntryAlreadyRead(iniEntries key, out Object value)
        {
            value = null;
            foreach (iniEntry item in SettingsRead)
            {
                if (item.key == key)
                {
                    if ((DateTime.Now - item.LastUpdate).TotalSeconds < 60)
                    {
                        value = item.value;
                        return true;
                    }
                    else
                    {
                        // entry expired, read it new
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// One cached lookup: the key, the value found or null, and when it was read.
        /// </summary>
        private struct iniEntry
        {
            public iniEntries key;
            public Object value;
            public DateTime LastUpdate;
        }

        /// <summary>
        /// Holds at most one iniEntry per key, because SaveEntry replaces an existing entry instead
        /// of adding another.
        /// </summary>
        private ArrayList SettingsRead = new ArrayList();
        #endregion
    }
}
