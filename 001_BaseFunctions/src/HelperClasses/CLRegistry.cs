namespace HelperClasses
{
	/// <summary>
	/// Summary description for CLRegistry.
	/// </summary>
	public class CLRegistry
	{
		#region public methods
		/// <summary>
		/// 	Contructor
		/// </summary>
		public CLRegistry()
		{
		}


		/// <summary>
		/// Write/Create a Valueentry to the System-Registry for the specified user
		/// </summary>
		/// <param name="HKEY">Registry Key for the User</param>
		/// <param name="Section">Subsection to write the value</param>
		/// <param name="Name">Name for the Value</param>
		/// <param name="Value">Value</param>
		/// <returns>true if succed</returns>
		public bool WriteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection, string Name, object Value)
		{
			try
			{
				if (HKEY==null)
					return false;
				Microsoft.Win32.RegistryKey _key=HKEY.OpenSubKey(SubSection,true);
				if( _key == null )
					_key=HKEY.CreateSubKey(SubSection);
				
				using (_key)
					_key.SetValue(Name, Value);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Write/Create a Valueentry to the System-Registry for the specified user
		/// </summary>
		/// <param name="UserName">Username (Name and Domain, separated by a backslash)</param>
		/// <param name="Section">Subsection to write the value</param>
		/// <param name="Name">Name for the Value</param>
		/// <param name="Value">Value</param>
		/// <returns>true if succed</returns>
		public bool WriteRegistryKey(string UserName, string SubSection, string Name, object Value)
		{
			try
			{
				Microsoft.Win32.RegistryKey _key;
				if( UserName != "")
				{
					string _SID=getUsersID(UserName);
					if(_SID=="")
						return false;
					_key=Microsoft.Win32.Registry.Users.OpenSubKey(_SID,true);
				}
				else
				{
					_key = Microsoft.Win32.Registry.CurrentUser;
				}

				try
				{
					return WriteRegistryKey(_key, SubSection, Name, Value);
				}
				finally
				{
					if( UserName != "" && _key != null )
						_key.Close();
				}
			}
			catch
			{
				return false;
			}
		}



		/// <summary>
		/// Read a Valueentry from the System-Registry for the specified User
		/// </summary>
		/// <param name="HKEY">Registry Key for the User</param>
		/// <param name="Section">Subsection to read the value from</param>
		/// <param name="Name">Name from the Value</param>
		/// <returns>System.String as Value</returns>
		public bool ReadRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection, string Name, out object Value)
		{
			try
			{
				Microsoft.Win32.RegistryKey regSubKey=HKEY.OpenSubKey(SubSection,false);
				if(regSubKey == null)
				{
					Value=null;
					return false;
				}
				using (regSubKey)
					Value=regSubKey.GetValue(Name);

			}
			catch
			{
				Value=null;
			}

			if (Value==null)
				return false;
			return true;
		}



		/// <summary>
		/// Delete a complete Registry-Section
		/// </summary>
		/// <param name="HKEY">Registry Key for the user</param>
		/// <param name="Section">Subsection of the value</param>
		/// <returns>true if succeeded</returns>
		public bool DeleteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection)
		{
			try
			{
				Microsoft.Win32.RegistryKey _key=HKEY.OpenSubKey(SubSection, true);
				if (_key != null)
				{
					_key.Close();
					HKEY.DeleteSubKeyTree(SubSection);
					return true;
				}
				else
					return false;
			}
			catch
			{
				return false;
			}
		}



		/// <summary>
		/// Delete a complete Registry-Section
		/// </summary>
		/// <param name="HKEY">Registry Key for the specified User</param>
		/// <param name="Section">Subsection of the value</param>
		/// <returns>true if succeeded</returns>
		public bool DeleteRegistryKey(string UserName, string SubSection)
		{
			try
			{
				Microsoft.Win32.RegistryKey _key;

				if( UserName != "")
				{
					string _SID=getUsersID(UserName);
					if(_SID=="")
						return false;
					_key=Microsoft.Win32.Registry.Users.OpenSubKey(_SID,true);
				}
				else
				{
					_key = Microsoft.Win32.Registry.CurrentUser;
				}

				try
				{
					return DeleteRegistryKey(_key, SubSection);
				}
				finally
				{
					if( UserName != "" && _key != null )
						_key.Close();
				}

			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Delete a complete Value in a Registry-Section
		/// </summary>
		/// <param name="HKEY">Registry Key for the user</param>
		/// <param name="Section">Subsection of the value</param>
		/// <returns>true if succeeded</returns>
		public bool DeleteRegistryKey(Microsoft.Win32.RegistryKey HKEY, string SubSection,string Value)
		{
			try
			{
				Microsoft.Win32.RegistryKey _key=HKEY.OpenSubKey(SubSection,true);

				if (_key!=null)
				{
					try
					{
						_key.DeleteValue(Value);
						return true;
					}
					catch
					{
						return false;
					}
					finally
					{
						_key.Close();
					}
				}
				else
					return false;

			}
			catch
			{
				return false;
			}
		}



		/// <summary>
		/// Delete a complete Value in a  Registry-Section
		/// </summary>
		/// <param name="HKEY">Registry Key for the specified User</param>
		/// <param name="Section">Subsection of the value</param>
		/// <returns>true if succeeded</returns>
		public bool DeleteRegistryKey(string UserName, string SubSection, string Value)
		{
			try
			{
				Microsoft.Win32.RegistryKey _key;

				if( UserName != "")
				{
					string _SID=getUsersID(UserName);
					if(_SID=="")
						return false;
					_key=Microsoft.Win32.Registry.Users.OpenSubKey(_SID,true);
				}
				else
				{
					_key = Microsoft.Win32.Registry.CurrentUser;
				}

				try
				{
					return DeleteRegistryKey(_key, SubSection, Value);
				}
				finally
				{
					if( UserName != "" && _key != null )
						_key.Close();
				}

			}
			catch
			{
				return false;
			}
		}



		/// <summary>
		/// Get the Usernames in the System-Registry
		/// </summary>
		/// <returns>Usernames as string (e.g. S-1-5-18)</returns>
		public string[] getUsersinRegistry()
		{
			return Microsoft.Win32.Registry.Users.GetSubKeyNames();
		}



		/// <summary>
		/// Get the Usernames and SIDs on this System	
		/// </summary>
		/// <returns>Username and SID on this System in the Username;SID notation</returns>
		public string[] getUsersandSIDs()
		{
			System.Management.ManagementScope oMs = new System.Management.ManagementScope(@"\root\cimv2"); 
			System.Management.SelectQuery SelectQuery = new System.Management.SelectQuery("SELECT * FROM Win32_UserAccount");
			string szSID="";
			using (System.Management.ManagementObjectSearcher oSearcher = new System.Management.ManagementObjectSearcher(oMs, SelectQuery))
			using (System.Management.ManagementObjectCollection oObjectCollection = oSearcher.Get())
			foreach(System.Management.ManagementObject oReturn in oObjectCollection)
			{
				using (oReturn)
					szSID+= oReturn["Name"]?.ToString()+";"+oReturn["SID"]?.ToString()+"|"; 
			}
			return szSID.TrimEnd("|".ToCharArray()).Split("|".ToCharArray());

		}



		/// <summary>
		/// Get the SID from a Username
		/// </summary>
		/// <param name="Username">Username (Name and Domain, separated by a backslash)</param>
		/// <returns>SID as String</returns>
		public string getUsersID(string UserName)
		{
			string baseSplitter;
			baseSplitter = System.Text.RegularExpressions.Regex.Escape("\\");
			string[] splittedUserName =  System.Text.RegularExpressions.Regex.Split(UserName, baseSplitter);
			UserName=splittedUserName[splittedUserName.Length-1];
			string _Domain="";
			if (splittedUserName.Length==2)
				_Domain=splittedUserName[0];

			System.Management.ManagementScope oMs = new System.Management.ManagementScope(@"\root\cimv2"); 
			System.Management.SelectQuery SelectQuery = new System.Management.SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '"+UserName.Replace("\\", "\\\\").Replace("'", "\\'")+"'");
			using (System.Management.ManagementObjectSearcher oSearcher = new System.Management.ManagementObjectSearcher(oMs, SelectQuery))
			using (System.Management.ManagementObjectCollection oObjectCollection = oSearcher.Get())
			foreach(System.Management.ManagementObject oReturn in oObjectCollection)
			{
				using (oReturn)
				if (oReturn["Name"].ToString().ToUpper().Trim()==UserName.Trim().ToUpper())
				{
					if (_Domain!="" && oReturn["Domain"].ToString().ToUpper()!=_Domain.ToUpper())
						continue;
					
					return oReturn["SID"].ToString();
				}
			}
			return "";
		}



		/// <summary>
		/// Check if User is existing in System-Registry
		/// </summary>
		/// <param name="Username">Username (Name and Domain, separated by a backslash)</param>
		/// <returns>true if User exists</returns> 
		public bool isUserExistinginRegistry(string UserName)
		{
			string[] _users = getUsersinRegistry();

			for (int i=0;i<_users.Length;i++)
			{
				if (_users[i].ToUpper().Trim()==UserName.ToUpper().Trim())
					return true;
			}
			string _SID=getUsersID(UserName);
			return _SID!="" && System.Array.Exists(_users, u => u.ToUpper().Trim()==_SID.ToUpper().Trim());
		}


		/// <summary>
		/// Check if User is existing in System
		/// </summary>
		/// <param name="Username">Username (Name)</param>
		/// <returns>true if User exists</returns>
		public bool isUserExistingOnSystem(string UserName)
		{
			System.Management.ManagementScope oMs = new System.Management.ManagementScope(@"\root\cimv2"); 
			System.Management.SelectQuery SelectQuery = new System.Management.SelectQuery("SELECT * FROM Win32_UserAccount WHERE NAME = '"+UserName.Replace("\\", "\\\\").Replace("'", "\\'")+"'");
			using (System.Management.ManagementObjectSearcher oSearcher = new System.Management.ManagementObjectSearcher(oMs, SelectQuery))
			using (System.Management.ManagementObjectCollection oObjectCollection = oSearcher.Get())
			if(oObjectCollection.Count!=0)
				return true;
			else
				return false;
		}
		#endregion
	}
}
