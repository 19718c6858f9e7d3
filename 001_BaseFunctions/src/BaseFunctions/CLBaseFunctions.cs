using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;

namespace BaseFunctions
{
	/// <summary>
	/// Used base functions
	/// </summary>
	public class CLBaseFunctions
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CLBaseFunctions()
		{
		}

		public static string getAppPath()
		{
			string AppName =Assembly.GetExecutingAssembly().GetName().CodeBase;
			AppName =Path.GetDirectoryName(AppName).Substring(6);

			if( AppName.EndsWith("\\")==true)
			{
				return AppName.Substring(0,AppName.Length-1);
			}
			else
			{
				return AppName;
			}
		}



		public static string getFilenameFromPath(string path)
		{
			while(path.EndsWith("\\")==true)
			{
				path=path.Substring(0,path.Length-1);
			}
			string[] substrings = path.Split(Convert.ToChar("\\"));
			if (substrings.Length==0 || path == null || path.Length==0)
			{
				return null;
			}
			path=substrings[substrings.Length-1];
			return path;
		}
		
		/// <summary>
		/// Erstellt aus einem kompletten Pfad und Dateinamen nur den Pfad
		/// </summary>
		/// <param name="path">Note: The path may not include a trailing slash - "c:\txt\tet.dat\" will not work</param>
		/// <returns></returns>
		public static string getPathFromFileNameWithPath(string path)
		{
			int i = path.LastIndexOf("\\");
			if (i==-1)
			{
				return null;
			}
			//wenn ein \ am Ende des Pfades übergeben wurde muss dieser abgeschnitten werden.
			else
			{
				return path.Substring(0,i).TrimEnd(new char[]{'\\'});
			}
		}



		public static string GetMD5Hash(string Text, bool ConvertToHex)
		{
			//create new instance of md5
			MD5 md5 = MD5.Create();
			
			//convert the input text to array of bytes
			 
			byte[] hashData = System.Text.Encoding.UTF8.GetBytes(Text); 
			//compute hash from the bytes of text
			byte[] result = md5.ComputeHash(hashData);
			
			if (ConvertToHex==true) 
				return ConvertByte2Hex( result );
			else 
				return System.Text.Encoding.Default.GetString (result);
			
		}



		public static string GetRandomID(int length)
		{

			System.Security.Cryptography.RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();
			byte[] randomBytes = new byte[length];
			rngCsp.GetNonZeroBytes (randomBytes);

			return Convert.ToBase64String(randomBytes).Substring(0,length);
				
		}

		public static string GetValueFromString(string message,string valueName)
		{
			try
			{
				int namepos = message.IndexOf(" "+valueName+"=");
				if (namepos == -1)
					return "";
				int startpos = namepos+valueName.Length+2;
				string MessageFind = message.Substring(startpos);
				if (MessageFind.StartsWith("\""))
				{
					MessageFind = MessageFind.Substring(1,MessageFind.Length-1);
					int endpos = MessageFind.IndexOf('"');
					
					return MessageFind.Substring(0,endpos) ;
				}
				else
				{
					int endpos = MessageFind.IndexOf('=');
					if (endpos == -1)
						return MessageFind;
					MessageFind = MessageFind.Substring(0,endpos);
					int LastSpacepos = MessageFind.LastIndexOf(" ");
					return MessageFind.Substring(0,LastSpacepos) ;
				}
			}
			catch (Exception)
			{
				return "";
			}
		}
		
		/// <summary>
		/// returns the MD5 hash as HexString
		/// </summary>
		/// <param name="PhraseBytes">Text converted to Byte[]</param>
		/// <returns></returns>
		private static string ConvertByte2Hex(byte[] PhraseBytes)
		{
			string sBase = null;

			for (int i=0; i<PhraseBytes.Length; i++) 
			{	
				
				string sTemp = Convert.ToString(PhraseBytes[i], 16);

				if(sTemp.Length == 2)
				{
					sBase += sTemp;
				}
				else
				{
					sBase +=  "0" + sTemp;
				}
			}
			return sBase;
		}

		/// <summary>
		/// Get the cmd and the parameters from an command executionline
		/// </summary>
		/// <param name="CommandLine">the given command Line</param>
		/// <param name="cmd">cmd will be null if no cmd found in the CommandLine</param>
		/// <param name="parameters">parameters will be null if no parameters found in the CommandLine</param>
		public static void GetCommandLineValues(string CommandLine, out string cmd, out string parameters)
		{
			cmd=null;
			parameters=null;
			CommandLine = CommandLine.Trim();
			if (CommandLine.Trim().StartsWith("\""))
			{
				int pos;
				pos=CommandLine.IndexOf("\"",2);
				if (pos!=-1)
					cmd=CommandLine.Substring(1,pos-1);
				parameters=CommandLine.Substring(pos+1).Trim();
			}
			else
			{
				int pos;
				pos=CommandLine.IndexOf(" ",0);
				if (pos!=-1)
				{
					cmd=CommandLine.Substring(0,pos);
					parameters=CommandLine.Substring(pos+1).Trim();
				}
				else
				{
					cmd=CommandLine;
					parameters = null;
				}
			}
		}
		
		public static string getProductVersion(ProductVersionFormat VersionFormat)
		{
			string[] _Alle = Application.ProductVersion.Split('.');
			switch(VersionFormat)
			{
				case (ProductVersionFormat.MainVersion) :
					return  _Alle[0].ToString();
				case (ProductVersionFormat.MinorVersion) :
					return  _Alle[1].ToString();
				case (ProductVersionFormat.BuildNumber) :
					return  _Alle[2].ToString();
				case ProductVersionFormat.PartNumber :
					return  _Alle[3].ToString();
				case ProductVersionFormat.MainMinor :
					return  _Alle[0].ToString()+"."+_Alle[1].ToString();
				case ProductVersionFormat.MainMinorBuild :
					return  _Alle[0].ToString()+"."+_Alle[1].ToString()+"."+_Alle[2].ToString();
				case ProductVersionFormat.MainMinorBuildPart :
					return  _Alle[0].ToString()+"."+_Alle[1].ToString()+"."+_Alle[2].ToString()+"."+_Alle[3].ToString();
				default :
					return null;
			}
		}

		/// <summary>
		/// Returns a cryptic-hexahash of the given data
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string GetCryptHashCodePwd(string data)
		{
			if (data=="" || data ==null)
				return "";
			data+="PWD_SALT_PLACEHOLDER";
			MD5 md5 = MD5.Create();
			byte[] hashData = System.Text.Encoding.Default.GetBytes(data); 
			return Convert.ToBase64String (md5.ComputeHash (hashData)).GetHashCode().ToString("X");
		}

		/// <summary>
		/// Returns a cryptic-hexahash of the given data
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string GetCryptHashCodeManagementServer(string data)
		{
			if (data=="" || data ==null)
				return "";
			data+="MANAGEMENT_SERVER_SALT_PLACEHOLDER";
			MD5 md5 = MD5.Create();
			byte[] hashData = System.Text.Encoding.Default.GetBytes(data); 
			return Convert.ToBase64String (md5.ComputeHash (hashData)).GetHashCode().ToString("X");
		}

		/// <summary>
		/// Returns a cryptic-hexahash of the given data
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string GetCryptHashCodePin(string data)
		{
			if (data=="" || data ==null)
				return "";
			data+="PIN_SALT_PLACEHOLDER";
			MD5 md5 = MD5.Create();
			byte[] hashData = System.Text.Encoding.Default.GetBytes(data); 
			return Convert.ToBase64String (md5.ComputeHash (hashData)).GetHashCode().ToString("X");
		}

		/// <summary>
		/// return the value of a cell with the current masterDataTable row
		/// </summary>
		/// <param name="Grid"></param>
		/// <param name="field"></param>
		/// <returns></returns>
		public static string getDataTableFieldValue(DataGrid Grid, string field)
		{
			try
			{
				return ((DataRowView) Grid.BindingContext[Grid.DataSource,Grid.DataMember].Current).Row[field].ToString();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// return the value of a cell from the given row
		/// </summary>
		/// <param name="Grid"></param>
		/// <param name="field"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public static string getDataTableFieldValue(DataGrid Grid, string field, int row)
		{
			try
			{
				return ((DataRowView) ((CurrencyManager)Grid.BindingContext[Grid.DataSource,Grid.DataMember]).List[row]).Row[field].ToString();
			}
			catch
			{
				return null;
			}
		}

		public static DataRow getRowFromGrid(DataGrid grid)
		{
			try
			{
				return ((DataRowView) grid.BindingContext[grid.DataSource,grid.DataMember].Current).Row;
			}
			catch
			{
				return null;
			}

		}

		/// <summary>
		/// Converts a locale string to a DateTime
		/// if the date string is invalid the function returns
		/// DateTime.MinValue
		/// </summary>
		/// <param name="stringDate"></param>
		/// <returns></returns>
		public static DateTime GetDate(string stringDate)
		{
			try
			{
				return DateTime.Parse(stringDate);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Converts a database date to a .NET Date
		/// if the DatabaseDate has a invalid value the
		/// function returns DateTime.MinValue
		/// </summary>
		/// <param name="DataBaseDate"></param>
		/// <returns></returns>
		public static DateTime GetDataBaseDate(DateTime DataBaseDate)
		{
			if(DataBaseDate.CompareTo(new DateTime(1900,1,1)) == -1)
			{
				return DateTime.MinValue;
			}
			else
			{
				return DataBaseDate;
			}
		}

		/// <summary>
		/// Converts a DateTime to the CommonString used in
		/// the tables Auftrag, Ie_bestellung ...
		/// Format must be yyyyMMddhhmm e.g. 200206031550
		/// </summary>
		/// <param name="Date"></param>
		/// <returns></returns>
		public static string ConvertDateToCommonString(DateTime Date)
		{
			return Date.Year.ToString("0000")+Date.Month.ToString("00")+Date.Day.ToString("00")
				+Date.Hour.ToString("00")+Date.Minute.ToString("00");
		}

		/// <summary>
		/// Converts a DateTime to the CommonString used in
		/// the tables Auftrag, Ie_bestellung ...
		/// Format must be yyyyMMdd e.g. 20020603
		/// </summary>
		/// <param name="Date"></param>
		/// <returns></returns>
		public static string ConvertDateToShortCommonString(DateTime Date)
		{
			return Date.Year.ToString("0000")+Date.Month.ToString("00")+Date.Day.ToString("00");
		}

		/// <summary>
		/// Converts a String from a CommonString (used in tables
		/// Auftrag, Ie_bestellung .) to a DateTime Type.
		/// it is excepted that "200203031500" will return 03.03.2002 15:00.
		/// An error or an empty field will return DateTime.MinValue.
		/// </summary>
		/// <param name="DateString"></param>
		/// <returns></returns>
		public static DateTime ConvertCommonStringToDate(string DateString)
		{
			try
			{
				if (DateString.Length == 12)
				{
					return new DateTime(Convert.ToInt32(DateString.Substring(0,4)),
						Convert.ToInt32(DateString.Substring(4,2)),
						Convert.ToInt32(DateString.Substring(6,2)),
						Convert.ToInt32(DateString.Substring(8,2)),
						Convert.ToInt32(DateString.Substring(10,2)), 0);
				}
				else if (DateString.Length == 8)
				{
					return new DateTime(Convert.ToInt32(DateString.Substring(0,4)),
						Convert.ToInt32(DateString.Substring(4,2)),
						Convert.ToInt32(DateString.Substring(6,2)));
				}
				else
				{
					return DateTime.MinValue;
				}
			}
			catch
			{
				return DateTime.MinValue;
			}
		}

		public static string ConvertDateTimeToDataBaseDate(DateTime dbDate)
		{
			if(dbDate==DateTime.MinValue)
				return GetDatabaseDateMinTime(dbDate);

			return "#"+dbDate.Month.ToString()+"/"+dbDate.Day.ToString()+ "/"
				+dbDate.Year.ToString("0000")+" " + dbDate.Hour.ToString()+":"
				+dbDate.Minute.ToString() + ":" + dbDate.Second.ToString() + "#";
		}

		/// <summary>
		/// Liefert eine 00:00:00 datetime -fähiges Access-Datum zum im Parameter übergebenen Datum zurück.
		/// </summary>
		/// <param name="d">(DateTime) Datum, für welches das Access-Datum mit 00:00:00 generiert werden soll.</param>
		/// <returns>(string) </returns>
		public static string GetDatabaseDateMinTime(DateTime d)
		{
			if(d==DateTime.MinValue)
				return "#1899/12/31 23:59:59#";
			try
			{
				return "#" + d.ToString("yyyy") + "/" + d.ToString("MM") + "/" + d.ToString("dd") + " 00:00:00#";
			}
			catch
			{
				return "#1899/12/31 23:59:59#";
			}
		}


		/// <summary>
		/// Liefert eine 23:59:59 datetime -fähiges Access-Datum zum im Parameter übergebenen Datum zurück.
		/// </summary>
		/// <param name="d">(DateTime) Datum, für welches das Access-Datum mit 23:59:59 generiert werden soll.</param>
		/// <returns>(string) </returns>
		public static string GetDatabaseDateMaxTime(DateTime d)
		{
			try
			{
				return "#" + d.ToString("yyyy") + "/" + d.ToString("MM") + "/" + d.ToString("dd") + " 23:59:59#";
			}
			catch
			{
				return "#00/00/00 23:59:59#";
			}
		}

		public static int GetAge(string birthday)
		{
			try
			{
				return GetAge(DateTime.Parse(birthday));
			}
			catch
			{
				return -1;
			}
		}

		public static int GetAge(DateTime birthday)
		{
			try
			{
				int age;
				age = DateTime.Now.Year - birthday.Year;
				DateTime nowatm = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				DateTime anniversary = birthday.Date.AddYears(age);
				if (DateTime.Compare(nowatm,anniversary)<0)
					age --;
				if (age < 0)
					age = -1;

				return age;
			}
			catch
			{
				return -1;
			}
		}


		/// <summary>
		/// returns an bool value. True if the email adress string is valid
		/// </summary>
		/// <param name="EmailAdress">valid Email adress</param>
		public static bool isValidEmailAdress(string EmailAdress)
		{
			return Regex.IsMatch(EmailAdress,@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
		}

		/// <summary>
		/// returns a corrected Value because of the inaccuracy of floating point precise
		/// e.g. 7.38 will be 7.38 insetead of 7.37999955606461
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static decimal ConvertDecimalToCurrency(decimal val)
		{
			return Convert.ToDecimal(String.Format("{0:f}", val));
		}

		/// <summary>
		/// Konvertiert einen TimeSpan-Wert zu einem Stunden-Format.
		/// 
		/// Format: "TTT:MM"
		/// </summary>
		/// <param name="ts">{TimeSpan} zu konvertierende TimeSpan.</param>
		/// <returns>{string} Konvertierte Zeitspanne im Format "TTT:MM"</returns>
		public static string ConvertTimeSpanToHourFormat(TimeSpan ts)
		{
			return Convert.ToString((int)ts.TotalHours) + ":" + Math.Abs(ts.Minutes).ToString("00");
		}

		/// <summary>
		/// Konvertiert einen TimeSpan-Wert zu einem Stunden-Format und hängt den Wert für Sekunden (falls vorhanden) an.
		/// 
		/// Format: "TTT:MM:SS"
		/// </summary>
		/// <param name="ts">{TimeSpan} zu konvertierende TimeSpan.</param>
		/// <returns>{string} Konvertierte Zeitspanne im Format "TTT:MM:SS"</returns>
		public static string ConvertTimeSpanToHourFormatWithSecs(TimeSpan ts)
		{
			return Convert.ToString((int)ts.TotalHours) + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
		}

		public static string ConvertStringToBase64String(string value)
		{
			return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
		}

		public static string ConvertBase64StringToString(string value)
		{
			byte[] toDecodeByte=Convert.FromBase64String(value);
			return System.Text.Encoding.UTF8.GetString(toDecodeByte);
		}

		public static int Gauss(double val, string Format)
		{
			try
			{
				return Gauss(Convert.ToDouble(val.ToString(Format)));
			}
			catch 
			{
				return 0;
			}
		}
		

		public static int Gauss(double val)
		{
			return (int)Math.Ceiling(val);
		}
		public static int Gauss(decimal val, string Format)
		{
			try
			{

				return Gauss(Convert.ToDecimal(val.ToString(Format)));

			}
			catch 
			{
				return 0;
			}
		}
		

		public static int Gauss(decimal val)
		{
			if (( (int) val ) == val)
				return (int)val;
			else
				return ((int)((int) val + 1));
		}
		#region launch an external program (e.g. by an Java-Application)
		private static string m_sResult;
		private static Process m_oProc;
		private static readonly object m_oRunLock = new object();

		public static string Run(string sFilePath, string sArgs, string sInput,
			string sWorkingDir, int nWaitTime)
		{
			lock(m_oRunLock)
			{
			m_sResult = "";
			m_oProc = new Process();

			ProcessStartInfo procInfo;
			if( sArgs != null && sArgs !="")
				procInfo = new ProcessStartInfo(sFilePath, sArgs);
			else
				procInfo = new ProcessStartInfo(sFilePath);

			if(sWorkingDir != null && sWorkingDir != "")
				procInfo.WorkingDirectory = sWorkingDir;

			procInfo.UseShellExecute = false;
			procInfo.RedirectStandardOutput = nWaitTime > 0;
			procInfo.RedirectStandardError = nWaitTime > 0;
			if(sInput != null && sInput != "")
				procInfo.RedirectStandardInput = true;

			m_oProc.StartInfo = procInfo;
			try
			{
				if(m_oProc.Start())
				{
					if(sInput != null && sInput != "")
					{
						m_oProc.StandardInput.Write(sInput);
						m_oProc.StandardInput.Close();
					}

					if (nWaitTime > 0)
					{
						Thread errorReader = new Thread(new
							ThreadStart(GetError));
						Thread outputReader = new Thread(new
							ThreadStart(GetOutput));
						errorReader.Start();
						outputReader.Start();

						int timer = 0;
						int timeSpan = 50; // 50 milliseconds

						while(errorReader.IsAlive || outputReader.IsAlive)
						{
							Thread.Sleep(timeSpan);
							timer += timeSpan;
							if( timer > (nWaitTime > 0 ? nWaitTime : 60000) )
							{
								if(errorReader.IsAlive)
									errorReader.Abort();
								if(outputReader.IsAlive)
									outputReader.Abort();
								break;
							}
						}

						if( !(m_oProc.HasExited) )
						{
							m_oProc.Kill();
							m_sResult = "\r\nError: Hung process terminated ...\r\n";
						}

						m_oProc.Close();
						m_oProc.Dispose();
						return m_sResult;
					}
					else
					{
						return "process started";
					}
				}
				else
				{
					return null;
				}
			}
			catch
			{
				return null;
			}
			}
		}

		private static void GetError()
		{
			if( m_oProc != null)
			{
				if (m_oProc.StandardError != null)
				{
					string sError = "";
					lock(m_oProc.StandardError)
					{
						sError = m_oProc.StandardError.ReadToEnd();
					}

					if( sError != "")
					{
						lock(typeof(CLBaseFunctions))
						{
							m_sResult  += "\r\nError:" + sError + "\r\n";
						}
					}
				}
			}
		}

		private static void GetOutput()
		{
			if( m_oProc != null)
			{
				if (m_oProc.StandardOutput != null)
				{
					string sOutput = "";
					lock(m_oProc.StandardOutput)
					{
						sOutput = m_oProc.StandardOutput.ReadToEnd();
					}

					if( sOutput != "")
					{
						lock(typeof(CLBaseFunctions))
						{
							m_sResult += "\r\n" + sOutput;
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Gets the checkState from the given int
		/// 0 = unchecked; 1 = checked; 2 and all other values = indeterminate
		/// </summary>
		/// <param name="myInt"></param>
		/// <returns></returns>
		public static CheckState GetCheckStateFromInt(int myInt)
		{
			switch (myInt)
			{
				case 0 :
					return CheckState.Unchecked;
				case 1 :
					return CheckState.Checked;
				case 2:
					return CheckState.Indeterminate;
				default :
					return CheckState.Indeterminate;
			}
		}

		public static string GetCultureName(LanguageEnum lang)
		{
			switch (lang)
			{
				case (LanguageEnum.Czech) :
					return "cs-CZ";
				case (LanguageEnum.Dutch) :
					return "nl-NL";
				case (LanguageEnum.Englisch) :
					return "en-GB";
				case (LanguageEnum.French) :
					return "fr-FR";
				case (LanguageEnum.German) :
					return "de-DE";
				case (LanguageEnum.Italian) :
					return "it-IT";
				case (LanguageEnum.Norwegian) :
					return "no";
				case (LanguageEnum.Polish) :
					return "pl-PL";
				case (LanguageEnum.Portuguese) :
					return "pt-PT";
				case (LanguageEnum.Spanish) :
					return "es-ES";
				case (LanguageEnum.Turkish) :
					return "tr-TR";
				case (LanguageEnum.Greek) :
					return "el-GR";
				default :
					return "de-DE";
			}
		}
    }
}
