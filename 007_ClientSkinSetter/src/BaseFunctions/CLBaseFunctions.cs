using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading;

namespace BaseFunctions
{
	/// <summary>
	/// Zusammenstellung von Hilfsfunktionen
	/// </summary>
    public class CLBaseFunctions
    {
        // salt bytes used for checksum computing -> used to detect manipulated messages
        private static readonly string s_MasterDataProtocolChecksumSalt = "<checksum-salt>";

        public CLBaseFunctions()
        {

        }

        /// <summary>
        /// returns the path this application/component was launched from (e.g. c:\program files).
        /// </summary>
        /// <returns></returns>
        public static String GetAppPath()
        {
            //Poulate the result by decoding the file:/// URL
            string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            //Remove any trailing backslash
            if (AppPath.EndsWith("\\"))
                return AppPath.Substring(0, AppPath.Length - 1);
            else
                return AppPath;
        }

        /// <summary>
        /// returns the shared application data path.
        /// </summary>
        /// <returns></returns>
        public static String GetAppDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Fabrikam Solutions";
        }

        /// <summary>
        /// Returns the name of a file from a file path with filename
        /// </summary>
        /// <param name="path">file path with filename</param>
        /// <returns></returns>
        public static String GetFilenameFromPath(String path)
        {
            try
            {
                return Path.GetFileName(path);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the path from a path with filename
        /// </summary>
        /// <param name="path">file path with filename</param>
        /// <returns></returns>
        public static String GetPathFromFileNameWithPath(String path)
        {
            try
            {
                return Path.GetDirectoryName(path);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// copies the content (files + subdirectorys) of sourceDirName to destDirName
        /// </summary>
        /// <param name="sourceDirName">source path</param>
        /// <param name="destDirName">dest path</param>
        /// <param name="copySubDirs">true=copy also subdirectorys</param>
        /// <param name="overwriteExistingFiles">true=overwrite already existing files</param>
        public static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs, bool overwriteExistingFiles)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                if (!File.Exists(temppath) || overwriteExistingFiles)
                {
                    file.CopyTo(temppath, true);
                }
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    CopyDirectory(subdir.FullName, temppath, copySubDirs, overwriteExistingFiles);
                }
            }
        }

        /// <summary>
        /// calculates a md5 hash for the given string
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="ConvertToHex"></param>
        /// <returns></returns>
        public static string GetMD5Hash(string Text, bool ConvertToHex)
        {
            MD5 md5 = MD5.Create();
            byte[] buffer = Encoding.UTF8.GetBytes(Text);
            byte[] hash = md5.ComputeHash(buffer);
            if (ConvertToHex)
            {
                return ConvertByte2Hex(hash);
            }
            else
            {
                return Encoding.Default.GetString(hash);
            }
        }

        /// <summary>
        /// calculates a md5 hash for the given file
        /// </summary>
        /// <param name="file_name"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string file_name)
        {
            if (!File.Exists(file_name))
                return "";

            FileStream fs = new FileStream(file_name, FileMode.Open);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(fs);
            fs.Close();
            return ConvertByte2Hex(result);
        }

        /// <summary>
        /// calculates the checksum for the master data protocol for a message
        /// </summary>
        /// <param name="previousChecksum">If null or empty, we use"START" value for calculation</param>
        /// <param name="stringToSign"></param>
        /// <returns></returns>
        public static string GetMasterDataProtocolChecksum(string previousChecksum, string stringToSign)
        {
            try
            {
                if (string.IsNullOrEmpty(previousChecksum))
                {
                    previousChecksum = @"START";
                }

                string streamToSignaToConvert = previousChecksum + stringToSign + s_MasterDataProtocolChecksumSalt;
                byte[] streamToSignToConvertBytes = Encoding.UTF8.GetBytes(streamToSignaToConvert);
                
                using (SHA256CryptoServiceProvider sha256Crypto = new SHA256CryptoServiceProvider())
                {
                    return Convert.ToBase64String(sha256Crypto.ComputeHash(streamToSignToConvertBytes));
                }
            }
            catch
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// creates a sterling random-ID of Base64 sign
        /// </summary>
        /// <param name="length">Len of returned ID</param>    
        /// <returns>Random ID</returns>
        public static string GetRandomID(int length)
        {
            RNGCryptoServiceProvider cryptoProvider = new RNGCryptoServiceProvider();
            byte[] id = new byte[length];
            cryptoProvider.GetNonZeroBytes(id);
            return Convert.ToBase64String(id).Substring(0, length);
        }
        
        /// <summary>
        /// fetchs a value from a command line string like " A=5 B=3xz  X='47213' Y=\"62\" "
        /// </summary>
        /// <param name="message">search-string</param>
        /// <param name="valueName">value</param>
        /// <returns>String</returns>
        public static string GetValueFromString(string message, string valueName)
        {
            int x;
            string substring;
            int stopPos;
            string result;
            try
            {
                x = message.IndexOf(" " + valueName + "=", StringComparison.InvariantCultureIgnoreCase);
                if (x == -1)
                {
                    return String.Empty;
                }
                x = x + valueName.Length + 2;
                substring = message.Substring(x);
                if (substring.StartsWith("\""))
                {
                    substring = substring.Substring(1, substring.Length - 1);
                    stopPos = substring.IndexOf('\"');
                    result = substring.Substring(0, stopPos);
                }
                else
                {
                    // falls 2 parameter vorhanden sind, darf der zweite aber nicht mit angezogen werden
                    int pos = substring.IndexOf('=');
                    if (pos == -1)
                    {
                        result = substring;
                    }
                    else
                    {
                        substring = substring.Substring(0, pos);
                        int pos2 = substring.IndexOf(" ");
                        result = substring.Substring(0, pos2);
                    }
                }
            }
            catch (Exception)
            {
                result = String.Empty;
            }
            return result;
        }

        /// <summary>
        /// splits a commandline by command and parameters:
        /// i.e. "c:\temp\test.exe" Param1
        /// </summary>
        /// <param name="CommandLine"></param>
        /// <param name="cmd"></param>
        /// <param name="parameters"></param>
        public static void GetCommandLineValues(String CommandLine, out String cmd, out String parameters)
        {
            cmd = null;
            CommandLine = CommandLine.Trim();
            if (CommandLine.Trim().StartsWith("\""))
            {
                int pos;
                pos = CommandLine.IndexOf("\"", 2, StringComparison.InvariantCulture);
                if (pos != -1)
                    cmd = CommandLine.Substring(1, pos - 1);
                parameters = CommandLine.Substring(pos + 1).Trim();
            }
            else
            {
                int pos;
                pos = CommandLine.IndexOf(" ", 0, StringComparison.InvariantCulture);
                if (pos != -1)
                {
                    cmd = CommandLine.Substring(0, pos);
                    parameters = CommandLine.Substring(pos + 1).Trim();
                }
                else
                {
                    cmd = CommandLine;
                    parameters = null;
                }
            }
        }
        
        /// <summary>
        /// returns the version of this application depending on format
        /// </summary>
        /// <param name="VersionFormat"></param>
        /// <returns></returns>
        public static String GetProductVersion(ProductVersionFormat VersionFormat)
        {
            string[] asVersionSegments = Application.ProductVersion.Split('.');
            if (asVersionSegments.Length < 4)
            {
                string[] asTempVersionSegments = new string[] { "0", "0", "0", "0" };
                Array.Copy(asVersionSegments, asTempVersionSegments, asVersionSegments.Length);
                asVersionSegments = asTempVersionSegments;
            }
            switch (VersionFormat)
            {
                case ProductVersionFormat.MainVersion:
                    return asVersionSegments[0];
                case ProductVersionFormat.MinorVersion:
                    return asVersionSegments[1];
                case ProductVersionFormat.BuildNumber:
                    return asVersionSegments[2];
                case ProductVersionFormat.PartNumber:
                    return asVersionSegments[3];
                case ProductVersionFormat.MainMinor:
                    return (asVersionSegments[0] + "." + asVersionSegments[1]);
                case ProductVersionFormat.MainMinorBuild:
                    return (asVersionSegments[0] + "." + asVersionSegments[1] + "." + asVersionSegments[2]);
                case ProductVersionFormat.MainMinorBuildPart:
                    return (asVersionSegments[0] + "." + asVersionSegments[1] + "." + asVersionSegments[2] + "." + asVersionSegments[3]);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Erzeugt einen HashCode aus einem Passwort
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetCryptHashCodePwd(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }
            data += "<password-salt>"; // Salt (pitiful) to make it more resistant to the Rainbow-Tables-Attack
            MD5 md5 = MD5.Create();
            byte[] buffer = Encoding.Default.GetBytes(data);
            return Convert.ToBase64String(md5.ComputeHash(buffer)).GetHashCode().ToString("X");
        }

        /// <summary>
        /// Erzeugt einen HashCode aus einer MandantenID
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetCryptHashCodeManagementServer(string data)
        {
            if (data == "" || data == null)
            {
                return "";
            }
            data += "<management-server-salt>"; // Salt (pitiful) to make it more resistant to the Rainbow-Tables-Attack
            MD5 md5 = MD5.Create();
            byte[] buffer = Encoding.Default.GetBytes(data);
            return Convert.ToBase64String(md5.ComputeHash(buffer)).GetHashCode().ToString("X");
        }

        /// <summary>
        /// Erzeugt einen HashCode aus einer PIN
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string GetCryptHashCodePin(string data)
        {
            if (data == "" || data == null)
            {
                return "";
            }
            data += "<pin-salt>"; // Salt (pitiful) to make it more resistant to the Rainbow-Tables-Attack
            MD5 md5 = MD5.Create();
            byte[] buffer = Encoding.Default.GetBytes(data);
            return Convert.ToBase64String(md5.ComputeHash(buffer)).GetHashCode().ToString("X");
        }

        /// <summary>
        /// Holt den Wert eines Feldes in einer DataTable anhand des Feldnamens von der gerade ausgewählten Zeile (aktuell)
        /// </summary>
        /// <param name="Grid">DataGrid</param>
        /// <param name="field">Spalten-Name/Feld-Name</param>
        /// <returns>string</returns>
        public static string GetDataTableFieldValue(DataGrid Grid, string field)
        {
            try
            {
                return ((DataRowView)Grid.BindingContext[Grid.DataSource, Grid.DataMember].Current).Row[field].ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// returns the current object value of a field from the BindingContext's datasource
        /// </summary>
        /// <param name="Grid"></param>
        /// <param name="field">table field name</param>
        /// <returns></returns>
        public static object GetDataTableFieldObjectValue(DataGrid Grid, string field)
        {
            try
            {
                return ((DataRowView)Grid.BindingContext[Grid.DataSource, Grid.DataMember].Current).Row[field];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Liefert den Wert des Feldes Field für die Zeile 'row'
        /// </summary>
        /// <param name="Grid">DataGrid</param>
        /// <param name="field">Feld-Name</param>
        /// <param name="row">Zeilen-Nr.</param>
        /// <returns>Wert des Feldes</returns>
        public static string GetDataTableFieldValue(DataGrid Grid, string field, int row)
        {
            try
            {
                return ((DataRowView)((CurrencyManager)
                    Grid.BindingContext[Grid.DataSource, Grid.DataMember]).List[row]).Row[field].ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// fetch the selected row from a data grid
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static DataRow GetRowFromGrid(DataGrid grid)
        {
            try
            {
                return ((DataRowView)grid.BindingContext[grid.DataSource, grid.DataMember].Current).Row;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Berechnet aus einem kulturspezifischen Datum ein Datums-Objekt;
        /// liefert DateTime.MinValue, wenn das Datum nicht gelesen werden kann
        /// </summary>
        /// <param name="stringDate"></param>
        /// <returns>DateTime</returns>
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
        /// liefert DateTime.MinValue wenn das ergebnis 
        ///	      vor dem 1.1.1900 liegt; sonst das datum selbst
        /// </summary>
        /// <param name="DataBaseDate"></param>
        /// <returns></returns>
        public static DateTime GetDataBaseDate(DateTime DataBaseDate)
        {
            if (DataBaseDate.CompareTo(new DateTime(1900, 1, 1)) == -1)
                return DateTime.MinValue;
            return DataBaseDate;
        }

        /// <summary>
        /// converts a datetime variable to a string kept in a commonstring  with the
        /// format yyyymmddHHmm
        /// </summary>
        /// <param name="Date"></param>
        /// <returns>string</returns>
        public static string ConvertDateToCommonString(DateTime Date)
        {
            return Date.Year.ToString("0000") + Date.Month.ToString("00") +
                Date.Day.ToString("00") + Date.Hour.ToString("00") +
                Date.Minute.ToString("00");
        }

        /// <summary>
        /// converts a datetime variable to a string kept in a commonstring  with the
        /// format yyyymmdd
        /// </summary>
        /// <param name="Date"></param>
        /// <returns>string</returns>
        public static string ConvertDateToShortCommonString(DateTime Date)
        {
            return Date.Year.ToString("0000") + Date.Month.ToString("00") + Date.Day.ToString("00");
        }

        /// <summary>
        /// converts a string which is formatted as yyyymmddHHmm or yyyymmdd to a datetime variable
        /// </summary>
        /// <param name="DateString">yyyymmddHHmm or yyyymmdd</param>
        /// <returns></returns>
        public static DateTime ConvertCommonStringToDate(String DateString)
        {
            try
            {
                if (DateString.Length == 12)
                    return new DateTime(Convert.ToInt32(DateString.Substring(0, 4)), Convert.ToInt32(DateString.Substring(4, 2)), Convert.ToInt32(DateString.Substring(6, 2)), Convert.ToInt32(DateString.Substring(8, 2)), Convert.ToInt32(DateString.Substring(10, 2)), 0);
                else if (DateString.Length == 8)
                    return new DateTime(Convert.ToInt32(DateString.Substring(0, 4)), Convert.ToInt32(DateString.Substring(4, 2)), Convert.ToInt32(DateString.Substring(6, 2)));
                else
                    return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// returns a string for the given datetime value which can be used as SQL ACCESS date-statement
        /// </summary>
        /// <param name="dbDate"></param>
        /// <returns>string</returns>
        public static string ConvertDateTimeToDataBaseDate(DateTime dbDate)
        {
            if (dbDate == DateTime.MinValue)
            {
                return GetDatabaseDateMinTime(new DateTime(1899, 12, 31, 23, 59, 59));
            }
            else
            {
                return "#" + dbDate.Year.ToString("0000") + "-" + dbDate.Month.ToString() + "-" + dbDate.Day.ToString() + " " + dbDate.Hour.ToString() + ":" + dbDate.Minute.ToString() + ":" + dbDate.Second.ToString() + "#";
            }
        }

        /// <summary>
        /// Wandelt eine Protokolldatum in eine datetime variable um
        /// </summary>
        /// <param name="DateString">Datumsstring als yyyy-mm-dd oder yyyy-mm-dd HH:mm:ss</param>
        /// <returns>DateTime</returns>
        public static DateTime ConvertProtocolDateToDate(String DateString)
        {
            try
            {
                if (string.IsNullOrEmpty(DateString))
                {
                    return DateTime.MinValue;
                }

                DateString = DateString.Trim();

                if (DateString.Length == 10)
                {
                    return new DateTime(Convert.ToInt32(DateString.Substring(0, 4)), Convert.ToInt32(DateString.Substring(5, 2)), Convert.ToInt32(DateString.Substring(8, 2)));
                }
                else if (DateString.Length == 19)
                {
                    return new DateTime(
                        Convert.ToInt32(DateString.Substring(0, 4)), 
                        Convert.ToInt32(DateString.Substring(5, 2)), 
                        Convert.ToInt32(DateString.Substring(8, 2)), 
                        Convert.ToInt32(DateString.Substring(11, 2)), 
                        Convert.ToInt32(DateString.Substring(14, 2)),
                        Convert.ToInt32(DateString.Substring(17, 2)));
                }
                else
                    return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// liefert einen datenbank-datumsstring, der die minimale uhrzeit (d.h. die uhrzeit 0)
        /// enthält
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static String GetDatabaseDateMinTime(DateTime d)
        {
            if (d == DateTime.MinValue)
            {
                return "#1899/12/31 23:59:59#";
            }
            try
            {
                return
                    "#" + d.ToString("yyyy") + "/"
                    + d.ToString("MM") + "/"
                    + d.ToString("dd") + " 00:00:00"
                    + '#';
            }
            catch
            {
                return "#1899/12/31 23:59:59#";
            }
        }

        /// <summary>
        /// liefert einen datenbank-datumsstring, der die max. uhrzeit (d.h. die uhrzeit 23:59:59)
        /// enthält
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static String GetDatabaseDateMaxTime(DateTime d)
        {
            try
            {
                return
                    "#" + d.ToString("yyyy") + "/"
                    + d.ToString("MM") + "/"
                    + d.ToString("dd") + " 23:59:59"
                    + '#';
            }
            catch
            {
                return "#00/00/00 23:59:59#";
            }
        }

        /// <summary>
        /// returns the age (in Years) by the given birthday
        /// </summary>
        /// <param name="birthday"></param>
        /// <returns></returns>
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

        /// <summary>
        /// returns the age (in Years) by the given birthday
        /// </summary>
        /// <param name="birthday"></param>
        /// <returns></returns>
        public static int GetAge(DateTime birthday)
        {
            try
            {
                int Age = DateTime.Now.Year - birthday.Year;
                DateTime _now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                DateTime _birthday = new DateTime(DateTime.Now.Year, birthday.Month, Math.Min(birthday.Day, DateTime.DaysInMonth(DateTime.Now.Year, birthday.Month)));
                if (DateTime.Compare(_now, _birthday) < 0) //if today is earlier since birthday --> subtract 1
                {
                    Age--;
                }
                if (Age < 0)
                {
                    Age = -1;
                }
                return Age;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Replaces the invalid file name characters from the file name string.
        /// This is a convenience method to Path.GetInvalidFileNameChars.
        /// </summary>
        /// <param name="name">The filename from the user</param>
        /// <returns>A valid filename string for CreateFile</returns>
        public static string ReplaceInvalidFilenameChars(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            Regex r = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
            return r.Replace(name, "");
        }

        /// <summary>
        /// Checks if it's a valid filename.
        /// This is a convenience method to Path.GetInvalidFileNameChars.
        /// </summary>
        /// <param name="name">The filename from the user</param>
        /// <returns>True if name is valid filename. Otherwise False.</returns>
        public static bool IsValidFilename(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            Regex r = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");
            return !r.IsMatch(name);
        }


        public static bool IsValidEmailAdress(string EmailAdress)
        {
            return IsValidEmailAdress(EmailAdress, false);
        }

        /// <summary>
        /// checks if the given value is a valid e-mail-adress. If MultiAdressesAllowed==true the string can contain multiple adresses seperated by ',' (i.e. a@google.com, b@yahoo.com)
        /// </summary>
        /// <param name="EmailAdress"></param>
        /// <param name="MultiAdressesAllowed"></param>
        /// <returns></returns>
        public static bool IsValidEmailAdress(string EmailAdress, bool MultiAdressesAllowed)
        {
            const string pattern = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
            if (MultiAdressesAllowed)
            {
                if (string.IsNullOrEmpty(EmailAdress))
                {
                    return false;
                }

                var Adresses = EmailAdress.Split(',');
                bool ret = true;
                for (int i = 0; i < Adresses.Length; i++)
                {
                    if (!string.IsNullOrEmpty(Adresses[i]))
                    {
                        ret &= Regex.IsMatch(Adresses[i].Trim(), pattern, RegexOptions.IgnoreCase);
                    }
                }

                return ret;
            }
            else
            {
                return Regex.IsMatch(EmailAdress, pattern, RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// rounds and converts a decimal value to a "currency decimal" (round and only 2 decimal places)
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static decimal ConvertDecimalToCurrency(decimal val)
        {
            return ConvertDecimalToCurrency(val, true);
        }


        /// <summary>
        /// converts a decimal value to a "currency decimal" (only 2 decimal places)
        /// </summary>
        /// <param name="val"></param>
        /// <param name="AllowRounding">Allow rounding result or trim values</param>
        /// <returns></returns>
        public static decimal ConvertDecimalToCurrency(decimal val, bool AllowRounding)
        {
            if (AllowRounding)
            {
                return Convert.ToDecimal((string.Format("{0:f}", val)));
            }
            decimal ival = (int)(val * (decimal)100);

            return Convert.ToDecimal(string.Format("{0:f}", (ival / (decimal)100)));
        }

        public static string ConvertTimeSpanToHourFormat(TimeSpan ts)
        {
            return Convert.ToString((int)ts.TotalHours) + ":" + Math.Abs(ts.Minutes).ToString("00");
        }

        public static string ConvertTimeSpanToHourFormatWithSecs(TimeSpan ts)
        {
            return Convert.ToString((int)ts.TotalHours) + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        public static string ConvertStringToBase64String(string value)
        {
            try
            {
                if (String.IsNullOrEmpty(value))
                {
                    return value;
                }

                return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            }
            catch
            {
                return null;
            }
        }

        public static string ConvertBase64StringToString(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            byte[] decbuff = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(decbuff);
        }


        /// <summary>
        /// Converts a given text to the Base64URL (see https://tools.ietf.org/html/rfc4648#section-5 for specification)
        /// </summary>
        /// <param name="value"></param>
        /// <returns>A string in base64url representation of the input</returns>
        public static string ConvertStringToBase64URLString(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            try
            {
                // C# most likely returns padding characters which we want to trim
                // Also we replace + by - and / by _
                return ConvertStringToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a given byte[] to the Base64URL (see https://tools.ietf.org/html/rfc4648#section-5 for specification)
        /// </summary>
        /// <param name="value">An array of bytes</param>
        /// <returns>A string in base64url representation of the value</returns>
        public static string ConvertByteArrayToBase64URLString(byte[] value)
        {
            try
            {
                // C# most likely returns padding characters which we want to trim
                // Also we replace + by - and / by _
                return Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes a given base64url string to text
        /// </summary>
        /// <param name="value"></param>
        /// <returns>The decoded text of the input</returns>
        public static string ConvertBase64URLStringToString(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            // translate base64url to base64
            string incoming = value.Replace('_', '/').Replace('-', '+');
            switch (value.Length % 4)
            {
                case 2:
                    incoming += "==";
                    break;
                case 3:
                    incoming += "=";
                    break;
            }

            byte[] decbuff = Convert.FromBase64String(incoming);
            return Encoding.UTF8.GetString(decbuff);
        }

        /// <summary>
        /// Converts a given base64url string to a normal base64 string
        /// </summary>
        /// <param name="value"></param>
        /// <returns>A string in base64 representation of the input</returns>
        public static string ConvertBase64URLStringToBase64String(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            // translate base64url to base64
            string incoming = value.Replace('_', '/').Replace('-', '+');
            switch (value.Length % 4)
            {
                case 2:
                    incoming += "==";
                    break;
                case 3:
                    incoming += "=";
                    break;
            }

            return incoming;
        }

        /// <summary>
        /// converts the given value using the given format and calculates the gaussian result with this value;
        /// Beware of Microsoft Banker's rounding!
        /// </summary>
        /// <param name="val"></param>
        /// <param name="Format"></param>
        /// <returns></returns>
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


        /// <summary>
        /// calculates the gaussian result for a given value: rounds up to the next integer
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int Gauss(double val)
        {
            return (int)Math.Ceiling(val);
        }


        /// <summary>
        /// converts the given value using the given format and calculates the gaussian result with this value;
        /// </summary>
        /// <param name="val"></param>
        /// <param name="Format"></param>
        /// <returns></returns>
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


        /// <summary>
        /// calculates the gaussian result for a given value: any fractional part INCREMENTS the truncated integer value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static int Gauss(decimal val)
        {
            if ((int)val == val)
            {
                return (int)val;
            }
            else
            {
                return (int)(int)val + 1;
            }
        }


        /// <summary>
        /// Calculate the (absolute) difference between the given datetime values (after calculation always returns a positive TimeSpan)
        /// </summary>
        /// <param name="DateTime1"></param>
        /// <param name="DateTime2"></param>
        /// <returns>absolute time span difference</returns>
        public static System.TimeSpan GetAbsTimeSpan(System.DateTime DateTime1, System.DateTime DateTime2)
        {
            System.TimeSpan TS = DateTime1 - DateTime2;
            if (TS.TotalSeconds < 0)
            {
                return (DateTime2 - DateTime1);
            }
            return TS;
        }

        /// <summary>
        ///  converts a binary array to a hex-string
        /// </summary>
        /// <param name="PhraseBytes"></param>
        /// <returns></returns>
        public static string ConvertByte2Hex(byte[] PhraseBytes)
        {
            StringBuilder Phrase = new StringBuilder();
            for (int i = 0; i < PhraseBytes.Length; i++)
            {
                string HexValue = Convert.ToString(PhraseBytes[i], 16);
                if (HexValue.Length == 2)
                {
                    Phrase.Append(HexValue);
                }
                else
                {
                    Phrase.Append("0" + HexValue);
                }
            }
            return Phrase.ToString();
        }


        /// <summary>
        /// returns the System.Windows.Forms.CheckState value (System.Windows.Forms.CheckState.Unchecked,System.Windows.Forms.CheckState.Checked, System.Windows.Forms.CheckState.Indeterminate)
        /// for the given input integer (CheckState.Unchecked=0, CheckState.Checked=1 and CheckState.Indeterminate=2)
        /// </summary>
        /// <param name="myInt"></param>
        /// <returns></returns>
        public static CheckState GetCheckStateFromInt(int myInt)
        {
            switch (myInt)
            {
                case 0:
                    return CheckState.Unchecked;
                case 1:
                    return CheckState.Checked;
                case 2:
                    return CheckState.Indeterminate;
                default:
                    return CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// returns the culture name as a string for the given language
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string GetCultureName(LanguageEnum lang)
        {
            switch (lang)
            {
                case LanguageEnum.Czech:
                    return "cs-CZ";
                case LanguageEnum.Dutch:
                    return "nl-NL";
                case LanguageEnum.English:
                    return "en-GB";
                case LanguageEnum.French:
                    return "fr-FR";
                case LanguageEnum.German:
                    return "de-DE";
                case LanguageEnum.Italian:
                    return "it-IT";
                case LanguageEnum.Norwegian:
                    return "no";
                case LanguageEnum.Polish:
                    return "pl-PL";
                case LanguageEnum.Portuguese:
                    return "pt-PT";
                case LanguageEnum.Spanish:
                    return "es-ES";
                case LanguageEnum.Turkish:
                    return "tr-TR";
                case LanguageEnum.Greek:
                    return "el-GR";
                case LanguageEnum.Swedish:
                    return "sv";
                case LanguageEnum.Afghans:
                    return "vi";
                case LanguageEnum.Croatian:
                    return "hr";
                default:
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("de-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("de-"))
                        return "de-DE";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("cs-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("cs-"))
                        return "cs-CZ";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("nl-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("nl-"))
                        return "nl-NL";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("en-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("en-"))
                        return "en-GB";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("fr-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("fr-"))
                        return "fr-FR";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("it-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("it-"))
                        return "it-IT";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("no-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("no-"))
                        return "no";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("pl-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("pl-"))
                        return "pl-PL";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("pt-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("pt-"))
                        return "pt-PT";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("es-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("es-"))
                        return "es-ES";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("tr-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("tr-"))
                        return "tr-TR";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("el-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("el-"))
                        return "el-GR";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("sv-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("sv-"))
                        return "sv";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("ps-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("ps-"))
                        return "vi";
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name.StartsWith("hr-") || System.Threading.Thread.CurrentThread.CurrentUICulture.Name.StartsWith("hr-"))
                        return "hr";

                    return "de-DE";
            }
        }

        public static bool HasSpecialCharacters(string str)
        {
            string specialCharacters = " ^°!²§³$%&/{([)]=}ß?´`+*~#'.:,;*+\\\"";
            return HasSpecialCharacters(str, specialCharacters);
        }

        public static bool HasSpecialCharacters(string searchIn, string searchFor)
        {
            if (searchIn == null || searchIn == "" || searchFor == null || searchFor == "")
            {
                return false;
            }

            for (int i = 0; i < searchFor.Length; i++)
            {
                string s = searchFor[i].ToString();
                if (searchIn.Contains(s)) return true;
            }

            return false;
        }

        /// <summary>
        /// ersetzt Sonderzeichen, die das CSV-Format beim excel-import stören
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ReplaceCSVChars(string text)
        {
            if (text == null) return "";
            text = text.Replace(";", ",");
            text = text.Replace("\r\n", "   ");
            return text;
        }

        /// <summary>
        /// Compares 2 lists of string, for exemple to determine if current list is
        /// identical to a new one.
        /// </summary>
        /// <param name="list1">First list</param>
        /// <param name="list2">Second list to compare</param>
        /// <returns>false if lists are different. true otherwise.</returns>
        public static bool StringListsEqual(List<string> list1, List<string> list2)
        {
            if (list1 == list2 || (list1 == null && list2 == null))
            {
                return true;
            }

            if ((list1 == null && list2 != null) || (list1 != null && list2 == null) || (list1.Count != list2.Count))
            {
                return false;
            }

            for (var index = 0; index < list1.Count; index++)
            {
                if (list1[index] != list2[index])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Escapes a string to prepare it for usage in a filter string in a data table
        /// </summary>
        /// <param name="filterString"></param>
        /// <returns></returns>
        public static string EscapeRowFilterString(string filterString)
        {
            if (String.IsNullOrEmpty(filterString))
            {
                return filterString;
            }
            char[] CA = filterString.ToCharArray();
            StringBuilder SB = new StringBuilder();
            for (int i = 0; i < CA.Length; i++)
            {
                string Char = CA[i].ToString();
                if (Char == "*")
                {
                    Char = "[*]";
                }
                else if (Char == "%")
                {
                    Char = "[%]";
                }
                else if (Char == "[")
                {
                    Char = "[[]";
                }
                else if (Char == "]")
                {
                    Char = "[]]";
                }
                else if (Char == "'")
                {
                    Char = "''"; // double ' to escape it
                }
                SB.Append(Char);
            }
            return SB.ToString();
        }

        /// <summary>
        /// Convenient method to get the handle to a socket without importing the System.Net.Sockets class.<br />
        /// It just avoids throwing a NullReferenceException.
        /// </summary>
        /// <param name="socket">A socket to get the handle from</param>
        /// <returns>Returns IntPt.Zero if the socket object is null, the socket handle otherwise</returns>
        public static System.IntPtr GetSocketHandle(System.Net.Sockets.Socket socket)
        {
            if (socket == null)
            {
                return System.IntPtr.Zero;
            }

            return socket.Handle;
        }

        /// <summary>
        /// Converts base64 strings given by TSE to hex strings
        /// </summary>
        /// <param name="b64Serial">Serial number in base64 encoding</param>
        /// <returns>Returns string of the serial in hex encoding</returns>
        public static string GetTSESerialAsHex(string b64Serial)
        {
            if (String.IsNullOrEmpty(b64Serial))
            {
                return null;
            }
            try
            {
                return BitConverter.ToString(Convert.FromBase64String(b64Serial)).Replace("-", string.Empty);
            }
            catch
            {
                return b64Serial;
            }
        }
    }
}
