/*
 * Reads settings from Settings.ini in the assembly's directory through a lazily created singleton.
 * Every getter goes through GetINIValue. GetINIValue serves a value from the in-memory list if it
 * was read less than 60 seconds ago; otherwise it scans the file for the first line naming the
 * key. The string getter trims the raw value, and the bool and int getters interpret that string.
 */
using System;

using System.Reflection;



using System.Collections;


namespace PrintBill
{
	/// <summary>

	/// Summary description for CLReadSettings.

	/// </summary>

	internal class CLReadSettings
	{
        /// <summary>
        /// Only these entries can be looked up, and GetValueFromLine maps each one to its key name
        /// in the file.
        /// </summary>
        public enum iniEntries {
            iniWriteDebugLog=1,
            iniUseSpecialColorDetection =10,
        }

		/// <summary>
		/// A cache record. Because it is a struct, a changed copy has to be written back into the
		/// list.
		/// </summary>
		struct iniEntry
		{
			public iniEntries key;
			public object value;
            public DateTime LastUpdate;
		}
        private ArrayList SettingsRead = new ArrayList();

		private static CLReadSettings instance = null;

        private static readonly object padlock = new object();



		public static CLReadSettings Instance
		{
			get 
            {

                // The lock ensures the instance is created only once, even when threads race on
                // first access.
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

		public string GetINIValueString(iniEntries entry)
		{

			object iniValue = GetINIValue(entry);

			if(iniValue == null)
			{return null;}
			else
			{return iniValue.ToString().Trim();}

		}

        public bool GetINIValueBool(iniEntries entry)
        {

            string iniValue = GetINIValueString(entry);

            if (iniValue == null)
            { return false; }

            iniValue = iniValue.ToUpperInvariant();

            // Values arrive upper-cased, so "yes", "True", "1" and "ja" all give true. Anything
            // else, or a missing entry, gives false.
            if (iniValue == ("1") || iniValue == ("YES") || iniValue == ("TRUE") || iniValue == ("JA"))
            {
                return true;
            }
            else 
            {
                return false;
            }

        }

        /// <summary>
        /// valueFound only says that the entry exists. "abc" gives valueFound true and 0, while a
        /// missing entry gives false and 0.
        /// </summary>
        public int GetINIValueInt(iniEntries entry, out bool valueFound)
		{
			string iniValue = GetINIValueString(entry);

            if (iniValue == null)
            { valueFound = false; return default(int); }
			else 
			{
                valueFound = true;
                try
                {
                    int res = 0;
                    if (int.TryParse(iniValue, out res)) {
                        return res;
                    }
                    else {
                        return 0;
                    }
                }
                catch { return 0; }
                
            }
		}


		private object GetINIValue(iniEntries entry)
		{
            // ist der wert bereits gelesen worden und weniger als eine minute vergangen seit dem das letzte auslesen erfolgte
            // wird der wert aus der liste geholt, ansonsten neu ausgelesen.
            object value = null;
            if (!EntryAlreadyRead(entry, out value))
            {

                // Get the appplication directory

                string	AppDirectory	= GetAppPath();

                // Construct the INI file name

                string strFilePath	= AppDirectory + @"\Settings.ini";

                // When the file is missing nothing is cached, so the next call checks the disk
                // again.
                if(System.IO.File.Exists(strFilePath))
                {
                    // Create StreamReader instance

                    using(System.IO.StreamReader objReader = System.IO.File.OpenText(strFilePath))
                    {
                        string strLine = null;

                        bool foundEntry = false;

                        // Stops at the first line that yields a value for this entry.
                        while((strLine = objReader.ReadLine()) != null && !foundEntry)
                        {

                             value = GetValueFromLine(strLine, entry);
                             foundEntry = value != null;
                        }

                        // speichere wert in liste
                        SaveEntry(value,entry);

                        objReader.Close();


                    }
                }
            }
            return value;
        }

        // speichert den wert 
        private void SaveEntry(object value, iniEntries key) {

            // wir suchen den eintrag in der liste und ersetzen den alten wert
            bool managedToUpdate = false;
            // Replaces the existing record for key or appends a new one. A null value is stored
            // too, so a key that is not in the file is also remembered for 60 seconds.
            for (int i = 0; i < SettingsRead.Count; i++)
            {
                iniEntry item = (iniEntry)SettingsRead[i];
                if (item.key == key)
                {
                    item.value = value;
                    item.LastUpdate = DateTime.Now;
                    // Writes the modified copy back; without this the list would keep the old
                    // value and timestamp.
                    SettingsRead[i] = item;
                    managedToUpdate = true;
                    break;
                }
            }
            // wurde der eintrag noch nicht gefunden fügen wir ihm hinzu
            if (!managedToUpdate) {
                iniEntry item;
                item.key = key;
                item.value = value;
                item.LastUpdate = DateTime.Now;
                SettingsRead.Add(item);
            }
            
        }

        // überprüfen in der liste, ob wir den wert bereits haben, falls ja ist er noch aktuell?
        private bool EntryAlreadyRead(iniEntries key,out object value) {

            value = null;
            foreach (iniEntry e in SettingsRead) {

                if (e.key == key) {
                    // Records older than 60 seconds count as unread, so the value is read again
                    // and its record is updated in place.
                    if ((DateTime.Now - e.LastUpdate).TotalSeconds < 60)
                    {
                        value = e.value;
                        return true;
                    }
                    else {
                        return false;
                    }
                }
            }
            return false;
        }

		private string GetAppPath()
		{

			string svalue	=	System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);

			// CodeBase is a file URI; on Windows GetDirectoryName turns it into a form like
			// "file:\C:\App", and dropping six characters leaves "C:\App". A trailing backslash is
			// then removed so the file name can be appended.
			svalue = svalue.Substring(System.IO.Path.DirectorySeparatorChar == '/' ? 5 : 6);

			if(svalue.EndsWith(@"\"))
			{

				return svalue.Substring(0, svalue.Length-1);
			}
			else
			{

				return svalue;

			}

		}

		

		private object GetValueFromLine(string line, iniEntries entry)
		{

			// Matching uses the trimmed, upper-cased line, so keys are case-insensitive and values
			// come back in upper case. For example, "writedebuglog = yes" yields "YES". The value
			// is everything after the first '='.
			line = line.ToUpperInvariant().Trim();

			switch(entry)
			{
                case iniEntries.iniWriteDebugLog:
                    {
                        if (line.StartsWith("WriteDebugLog".ToUpperInvariant()))
                        {return line.Substring(line.IndexOf("=")+1).Trim();}
                        else 
                        {   break;}

                    }
                case iniEntries.iniUseSpecialColorDetection: {
                        if (line.StartsWith("UseSpecialColorDetection".ToUpperInvariant()))
                        { return line.Substring(line.IndexOf("=") + 1).Trim(); }
                        else
                        { break; }
                    }
			}
			return null;

		}
	}

}
