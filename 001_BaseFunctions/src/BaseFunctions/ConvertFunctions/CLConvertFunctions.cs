/*
 * Provides static conversions between strings, bytes, bit arrays, numbers, booleans and dates.
 * String and byte conversions work one character or byte at a time through ASCIIEncoding.Default.
 * The number, boolean and date parsers return 0, false or DateTime.MinValue instead of throwing.
 * Decimal and date text goes through the invariant culture, so ConvertDecimalToString and
 * ConvertDateTimeToString produce text that the matching parsers read back.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using System.Drawing.Imaging;
using BaseFunctions.NetWork;
using BaseFunctions.Picture;


namespace BaseFunctions.ConvertFunctions
{
    public class CLConvertFunctions
    {
        #region Convert Functions

        /// <summary>
        /// Encodes only the one-character substring at position and keeps its first byte, so a
        /// character that encodes to several bytes contributes only that first byte; an
        /// out-of-range position throws.
        /// </summary>
        public static byte ConvertToByte(string inputString, int position)
        {
            string ConvertString = inputString.Substring(position, 1);
            return ASCIIEncoding.Default.GetBytes(ConvertString)[0];
        }

        /// <summary>
        /// The result always has one byte per character of the input.
        /// </summary>
        public static byte[] ConvertToByte(string inputString)
        {
            byte[] bString = new byte[inputString.Length];

            for (int i = 0; i < inputString.Length; i++)
            {
                bString[i] = ConvertToByte(inputString, i);
            }

            return bString;
        }

        public static string ConvertToString(byte[] inputByte)
        {
            // Starting from null means an empty array returns null, not an empty string.
            string strString = null;

            for (int i = 0; i < inputByte.Length; i++)
            {
                strString += ConvertToString(inputByte[i]);
            }

            return strString;
        }

        public static string ConvertToString(byte[] inputByte, int start, int stop)
        {
            string strString = null;
            // Both indices are clamped to the last index, so a stop past the end reads to the end;
            // for example, with length 5, start 2 and stop 10, bytes 2 to 4 are read. If start is
            // greater than stop, the result is null.
            start = Math.Min(inputByte.Length - 1, start);
            stop = Math.Min(inputByte.Length - 1, stop);


            for (int i = start; i <= stop; i++)
            {
                strString += ConvertToString(inputByte[i]);
            }

            return strString;
        }

        public static string ConvertToString(byte inputByte)
        {
            byte[] temp = new byte[1];
            temp[0] = inputByte;
            return ASCIIEncoding.Default.GetString(temp);
        }

        public static byte ConvertBitArrToByte(byte[] BitArray)
        {
            byte isum = 0;

            // Reverses a copy so the caller's array is left untouched; after reversal index n
            // weighs 2^n, so input[0] is the most significant bit. For example, {0,0,0,0,0,1,0,1}
            // gives 5. Any length other than 8 gives 0.
            BitArray = (byte[])BitArray.Clone();
            Array.Reverse(BitArray);

            if (BitArray.Length == 8)
            {
                for (int n = 0; n < BitArray.Length; n++)
                {
                    if (BitArray[n] == 1)
                    {
                        double x = 2;

                        double isum2 = Math.Pow(x, n);

                        isum += (byte)isum2;
                    }
                }
            }



            return isum;
        }

        public static string ByteToString(byte[] input)
        {
            // Here input[0] is the least significant bit, the opposite of ConvertBitArrToByte;
            // {1,0,1,0,0,0,0,0} gives 5 and the character U+0005. Any length other than 8 gives
            // null.
            if (input.Length == 8)
            {
                int dec = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (input[i] == 1)
                    {
                        dec += (int)Math.Pow(2, i);
                    }
                }

                return System.Convert.ToChar(dec).ToString();
            }
            return null;
        }

        public static int ConvertStringToInt(string value)
        {
            try
            {
                if (value == null || value == "")
                {
                    return 0;
                }
                else
                {
                    // Parses with the current culture; non-numeric or overflowing text falls into
                    // the catch and yields 0.
                    return System.Convert.ToInt32(value);
                }
            }
            catch
            {
                return 0;
            }

        }

        public static decimal ConvertStringToDecimal(string value)
        {
            try
            {
                if (value == null || value == "")
                {
                    return 0;
                }

                //Komma-Fehler beheben
                value = value.Replace(",", ".");

                // After commas become dots, "1,5" parses as 1.5, but "1.234,5" becomes "1.234.5",
                // fails and returns 0.
                return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch 
            {
                return 0;
            }
        }

        public static decimal ConvertObjectToDecimal(object value)
        {
            try
            {
                if (value == null)
                {
                    return 0;
                }               

                //Komma-Fehler beheben
                string ConvertString = value.ToString().Replace(",", ".");

                if (ConvertString == "")
                {
                    return 0;
                }

                return System.Convert.ToDecimal(ConvertString, CultureInfo.InvariantCulture);
            }
            catch
            {
                return 0;
            }
        }

        public static Boolean ConvertObjectToBool(object value)
        {
            try
            {
                if (value == null)
                {
                    return false;
                }             
             
                // Strings must be "True" or "False" in any case; numeric values give true when
                // nonzero; anything else returns false.
                return System.Convert.ToBoolean(value);                
           
            }
            catch
            {
                return false;
            }
        }

        public static int ConvertObjectToInt(object value)
        {
            try
            {
                if (value == null || value.ToString() == "")
                {
                    return 0;
                }

                // Goes through ToString, so 3.0 becomes "3" and parses, while 3.5 fails and
                // returns 0.
                return System.Convert.ToInt32(value.ToString());

            }
            catch 
            {
                return 0;
            }
        }


        public static string ConvertDecimalToString(decimal value)
        {
            try
            {
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return "0";
            }
        }

        public static decimal RoundDecimal(decimal value, string FormatString)
        {
            // Formats and parses back in the current culture with no catch, so 1.2345m with "0.00"
            // gives 1.23.
            return System.Convert.ToDecimal(value.ToString(FormatString));
        }

        public static DateTime ConvertStringToDateTime(string value)
        {
            try
            {
                if (value == null || value == "")
                {
                    return DateTime.MinValue;
                }
                else
                {
                    // Unparseable text also gives MinValue, so callers can't tell it apart from
                    // empty input.
                    return System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return DateTime.MinValue;                
            }
        }

        public static string ConvertDateTimeToString(DateTime value)
        {
            try
            {
                // Uses the invariant culture's month/day/year order with 24-hour time, which
                // ConvertStringToDateTime reads back.
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return null;
            }
        }

        #endregion

    }
}
