/*
 * Static helpers that find the running assembly's folder and convert strings to and from Base64,
 * int, decimal and long. The numeric converters return 0 on null, empty or unparsable input.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;


namespace RaldeZa.WebServer
{
    public class ICWLANHelper
    {
        public enum IPStateEnum
        {
                DenyAccess = 0,
                AllowAccess = 1,
        }   

        public static string GetAppPath()
        {
            // CodeBase is a file URI, so its scheme prefix is cut off: five characters where the
            // separator is '/', six otherwise.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            // Only a trailing backslash is removed; a trailing '/' stays.
            if (path.EndsWith(@"\"))
            {
                return path.Substring(0, path.Length - 1);
            }
            return path;

        }


         public static string ConvertBase64StringToString(string value)
         {
                if (String.IsNullOrEmpty(value))
                   return value;

                // Invalid Base64 throws here, because nothing catches it.
                var byteArray = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(byteArray);
         }

        public static string ConvertStringToBase64String(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static int ConvertStringToInt(string value)
        {
            try
            {
                if (value == null || value == "")
                    return 0;

                return Convert.ToInt32(value);

            }
            catch
            {
                // Overflow and non-numeric text both end up here, so they cannot be told apart
                // from a real 0.
                return 0;
            }
        }

        public static decimal ConvertStringToDecimal(string value)
        {
            try
            {
                if (value == null || value == "")
                    return 0;

                // Commas become dots, so "3,5" parses as 3.5, but "1,234.5" becomes "1.234.5",
                // fails, and yields 0.
                value = value.Replace(",", ".");

                return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);

            }
            catch
            {
                return 0;
            }
        }


        public static long ConvertStringToLong(string value)
        {
            try
            {
                if (value == null || value == "")
                    return 0;

                return Convert.ToInt64(value);

            }
            catch
            {
                return 0;
            }
        }
    }
}
