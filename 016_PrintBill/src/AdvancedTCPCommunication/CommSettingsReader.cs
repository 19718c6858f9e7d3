/*
 * Reads settings from a Settings.ini file next to the executing assembly and caches each value for
 * 60 seconds. A single shared instance is handed out through a locked lazy getter.
 * GetINIValueString and GetINIValueBool go through GetINIValue, which first checks the
 * SettingsRead cache via EntryAlreadyRead. On a miss it scans the file line by line with
 * GetValueFromLine until a line yields a value, then stores the result (even null) with SaveEntry.
 * A missing file leaves the cache untouched, so it is checked again on the next call.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace AdvancedTCPCommunication
{
    internal class CommSettingsReader
    {
        #region Instance
        /// <summary>
        /// Guards creation of the shared instance, so concurrent first calls to Instance produce a
        /// single object.
        /// </summary>
        private static readonly object padlock = new object();
        private static CommSettingsReader instance = null;

        public static CommSettingsReader Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CommSettingsReader();
                    }
                    return instance;
                }
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// The numeric values only identify keys; GetValueFromLine maps each one to its key name in
        /// the file.
        /// </summary>
        public enum IniEntries
        {
            iniLogFolder = 1
            ,iniWriteCommunicationDebugLog =2
        }
        /// <summary>
        /// A struct, so entries read out of the ArrayList are copies and must be written back to
        /// change the cache.
        /// </summary>
        private struct IniEntry
        {
            public IniEntries key;
            public object value;
            public DateTime LastUpdate;
        }
        /// <summary>
        /// Holds at most one IniEntry per key, because SaveEntry replaces an existing entry rather
        /// than adding a second one.
        /// </summary>
        private ArrayList SettingsRead = new ArrayList();
        #endregion

        #region Constructor
        public CommSettingsReader()
        {
        }
        #endregion

        #region Methods
        public string GetINIValueString(IniEntries entry)
        {
            object temp = GetINIValue(entry);
            if(temp == null){return null;}
            return temp.ToString().Trim();
        }
        /// <summary>
        /// Matching is case-insensitive because of the upper-casing: "yes", "True", "ja" or "1"
        /// give true, while "on", an empty value or a missing key give false.
        /// </summary>
        public bool GetINIValueBool(IniEntries entry)
        {
            string temp = GetINIValueString(entry);
            if (temp == null) { return false; }
            temp = temp.ToUpperInvariant();
            if (temp == "1" || temp == "YES" || temp == "TRUE" || temp == "JA")
            {
                return true;
            }
            return false;
        }
        private object GetINIValue(IniEntries entry)
        {
            //Is entry already read within the last 60 seconds?
            object value;
            if (!EntryAlreadyRead(entry, out value))
            {
                //Reading the Entry! First time or read more than 60 seconds ago!
                string settingsFile = GetAppPath() + "\\Settings.ini";
                // When the file is absent the value stays null and nothing is cached.
                if (System.IO.File.Exists(settingsFile))
                {

                    using (StreamReader sr = File.OpenText(settingsFile))
                    {
                        string s = null;
                        bool valueFound = false;
                        // Stops at the first line that yields a non-null value, so the earliest
                        // matching line in the file wins.
                        while ((s = sr.ReadLine()) != null && !valueFound)
                        {
                            value = GetValueFromLine(s, entry);
                            valueFound = (value != null);

                        }
                        // A key that is not in the file is cached as null, which suppresses
                        // rereads for the next 60 seconds.
                        SaveEntry(value, entry);
                        sr.Close();
                    }
                }
            }
            return value;
        }
        private string GetAppPath()
        {
            // CodeBase is a file URI; this drops the scheme prefix that GetDirectoryName leaves at
            // the front, six characters where the separator is a backslash and five otherwise.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);

            // Trimming a trailing backslash keeps the "\\Settings.ini" concatenation from doubling
            // the separator.
            if (path.EndsWith("\\"))
            {
                return path.Substring(0, path.Length - 1);
            }
            return path;
        }
        /// <summary>
        /// Any trimmed line that starts with the key name, ignoring case, matches. The text after
        /// the first '=' is returned trimmed, so "  LogFolder = C:\Logs " yields "C:\Logs". Without
        /// an '=', IndexOf gives -1 and the whole trimmed line is returned.
        /// </summary>
        private object GetValueFromLine(string line, IniEntries entry)
        {
            line = line.Trim();
            switch (entry)
            {
                case IniEntries.iniLogFolder:
                    if (line.StartsWith("LogFolder", StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
                case IniEntries.iniWriteCommunicationDebugLog:
                    if (line.StartsWith("WriteCommunicationDebugLog", StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(line.IndexOf("=") + 1).Trim();
                    }
                    break;
            }
            return null;
        }
        private void SaveEntry(object value, IniEntries key)
        {
            bool changedOldValue = false;
            for (int i = 0; i < SettingsRead.Count; i++)
            {
                IniEntry temp = (IniEntry)SettingsRead[i];
                if (temp.key == key)
                {
                    temp.value = value;
                    temp.LastUpdate = DateTime.Now;
                    // Writes the modified copy back, because changing temp alone would leave the
                    // stored struct unchanged.
                    SettingsRead[i] = temp;
                    changedOldValue = true;
                    break;
                }
            }
            if (!changedOldValue)
            {
                IniEntry temp = new IniEntry();
                temp.key = key;
                temp.value = value;
                temp.LastUpdate = DateTime.Now;
                SettingsRead.Add(temp);
            }
        }
        private bool EntryAlreadyRead(IniEntries key, out object value)
        {
            value = null;
            foreach (IniEntry temp in SettingsRead)
            {
                if (temp.key == key)
                {
                    // An entry stored 75 seconds ago fails this test and returns false, which
                    // makes the caller reread the file. A fresh entry returns its cached value,
                    // even when that value is null.
                    if ((DateTime.Now - temp.LastUpdate).TotalSeconds < 60)
                    {
                        value = temp.value;
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        #endregion
    }
}
