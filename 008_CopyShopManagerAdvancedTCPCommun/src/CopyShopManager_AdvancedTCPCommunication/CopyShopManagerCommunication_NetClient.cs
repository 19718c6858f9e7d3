/*
 * Reads settings from a Settings.ini file in the executing assembly's folder. GetINIValueString
 * and GetINIValueBool go through GetINIValue, which first checks a per-key cache in the shared
 * singleton. On a miss it scans the file line by line with GetValueFromLine and stores the result
 * with SaveEntry. The file also declares the data identifier enum and the event delegates.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO;


namespace CopyShopManager_AdvancedTCPCommunication
{
	#region "Events"

	//identifiziert was gesendet wird
	public enum DataIdentifierEnum
	{
		Nothing = 0,
		Data = 2,
		ByteData = 5
	}
	public delegate void ConnectEventHandler(object sender, ConnectEventArgs e);
	public delegate void DisConnectEventHandler(object sender, DisConnectEventArgs e);
	public delegate void DataArrivalEventHandler(object sender, DataArrivalEventArgs e);

	#endregion

	/// <summary>
	/// Reads communication settings from Settings.ini.
	/// </summary>
	internal class CommSettingsReader
	{
		/// <summary>
		/// Holds boxed iniEntry structs, at most one per key, because SaveEntry replaces an
		/// existing key in place.
		/// </summary>
		private System.Collections.ArrayList SettingsRead = new System.Collections.ArrayList();
		#region Singleton

		private static readonly object padlock = new object();
		private static CommSettingsReader instance;
		public static CommSettingsReader Instance
		{
			get
			{
				// The lock makes concurrent first calls create only one shared instance.
				lock(padlock)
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
		public CommSettingsReader()
		{
		}

		#region " GetINIValue "
		public string GetINIValueString(iniEntries entry)
		{
			object value = GetINIValue(entry);
			if (value == null)
			{
				return null;
			}
			else
			{
				// Values come back upper-cased by GetValueFromLine, so a log folder path is
				// returned in capitals.
				return value.ToString().Trim();
			}
		}
		public bool GetINIValueBool(iniEntries entry)
		{
			string sval = GetINIValueString(entry);
			if (sval == null) return false;
			sval = sval.ToUpper();
			// The value is already upper-cased, so "yes", "True" or "ja" all give true; a missing
			// key or any other text gives false.
			if (sval == "1" || sval=="YES" || sval=="TRUE" || sval=="JA") 
			{
				return true;
			}
			else return false; 

		}

		private object GetINIValue(iniEntries entry)
		{
			object value = null;	//hier ist die schlussendlich gefundene Variable enthalten
			// A cached value younger than 60 seconds is returned without opening the file.
			if (!EntryAlreadyRead(entry, out value))
			{		//wenn Wert bereits einmal auslesen wurde, aktuelle Version zurückliefern
				string iniFilePath = GetAppPath() + @"\Settings.ini";

				if (File.Exists(iniFilePath))
				{
					StreamReader sr = File.OpenText(iniFilePath);
					string sLine = null;
					bool found = false;
					// Stops at the first line that yields a value.
					while ((sLine = sr.ReadLine()) != null && found == false)
					{
						value = GetValueFromLine(sLine, entry);
						found = value != null;
					}
					// Runs even when nothing matched, so a missing key is cached as null for 60
					// seconds.
					SaveEntry(value, entry);
					sr.Close();
				}
			}
			return value;
		}

		private string GetAppPath()
		{
			// CodeBase is a file URI, so its directory starts with "file:\"; Substring(6) drops
			// those six characters.
			string path=Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(6);
			
			if (path.EndsWith("\\"))
			{
				path = path.Substring(0, path.Length - 1);
			}
			return path;
		}

		private object GetValueFromLine(string line, iniEntries entry)
		{
			line = line.ToUpper().Trim();
			switch (entry)
			{
				case iniEntries.iniLogFolder:
					// Matching is by prefix and case-insensitive. For example, "logfolder =
					// c:\Logs" yields "C:\LOGS". A line without '=' makes IndexOf return -1, so
					// the whole line is returned.
					if (line.StartsWith("LogFolder".ToUpper()))
					{
						return line.Substring(line.IndexOf("=") + 1).Trim();
					}
					break;
                case iniEntries.iniWriteCommunicationDebugLog:
					if (line.StartsWith("WriteCommunicationDebugLog".ToUpper()))
					{
						return line.Substring(line.IndexOf("=") + 1).Trim();
					}
					break;
			}
			return null;
		}

		struct iniEntry
		{
			public iniEntries key;
			public object value;
			public DateTime LastUpdate;
		}
		public enum iniEntries
		{ 
			iniLogFolder=1, 
			iniWriteCommunicationDebugLog =2, 
		}

		private void SaveEntry(object value, iniEntries key)
		{
			bool EntryPresent = false;
			for (int i = 0; i < SettingsRead.Count; i++)
			{
				// iniEntry is a struct, so the modified copy must be written back at index i or
				// the change is lost.
				iniEntry e = (iniEntry)SettingsRead[i];
				if (e.key == key)
				{
					e.value = value;
					e.LastUpdate = DateTime.Now;
					SettingsRead[i] = e;
					EntryPresent = true;
					break;
				}
			}
			if (!EntryPresent)
			{
				iniEntry e = new iniEntry();
				e.key = key;
				e.value = value;
				e.LastUpdate = DateTime.Now;
				SettingsRead.Add(e);
			}
		}

		private bool EntryAlreadyRead(iniEntries key, out object value)
		{
			value = null;
			foreach (iniEntry e in SettingsRead)
			{
				if (e.key == key)
				{
					TimeSpan ts = DateTime.Now - e.LastUpdate;
					// An entry saved 59 seconds ago is served from the cache; at 60 seconds the
					// file is read again.
					if (ts.TotalSeconds < 60)
					{
						value = e.value;
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			return false;
		}
		#endregion

	}
}
