/*
 * Static conversion helpers: UTF-8 Base64 encoding and decoding, the directory of the executing
 * assembly, and lenient decimal parsing that falls back to zero.
 */
using System;
using System.Text;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows;

namespace DalvaRia
{
    #region Static Helper Classes
    public static class HelperClasses
    {
        
        /// <summary>
        /// Konvertiert den Wert in einen Base64-String
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertStringToBase64String(string value)
        {
            try
            {
                // Null and empty strings pass through unchanged in both directions instead of
                // being encoded.
                if (string.IsNullOrEmpty(value))
                {
                    return value;
                }
                return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Konvertiert den Wert in einen String, der aus Base64 ist
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertBase64StringToString(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Unlike the encoder, this has no catch, so text that is not valid Base64 raises an
            // exception to the caller.
            byte[] data = System.Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(data);
        }

        public static string GetAppPath()
        {
            // Strips the URI scheme prefix from CodeBase in the same way as the settings reader
            // does.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);

            if (path.EndsWith("\\"))
            {
                return path.Substring(0, path.Length - 1);
            }
            return path;
        }
        public static decimal ConvertStringToDecimal(string value)
        {
            try
            {
                if (value == null || value == "")
                {
                    return decimal.Zero;
                }
                // Accepts either a comma or a dot as the decimal mark: "12,50" becomes "12.50" and
                // parses to 12.50. "1.234,56" becomes "1.234.56", fails to parse and returns zero
                // from the catch.
                value = value.Replace(",", ".");
                return System.Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return decimal.Zero;
            }
        }
    }
    #endregion
}
