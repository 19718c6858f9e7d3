using System;
using System.IO;
using System.Text;

namespace PrintBill.Classes
{
    /// <summary>
    /// A printer whose jobs are billed (CALTETIAConfig.dat, Common/PrinterData): its name and the port it had
    /// before its jobs went to a file port.
    /// </summary>
    public class BilledPrinter
    {
        private static string Separator = "<BPSEP>";

        public string PrinterName { get; set; }

        public string OriginalPortName { get; set; }

        public string ToSerializedString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(PrinterName);
            sb.Append(Separator);
            sb.Append(OriginalPortName);
            return sb.ToString();
        }

        public static BilledPrinter FromSerializedString(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
            {
                return null;
            }
            string[] data = System.Text.RegularExpressions.Regex.Split(serialized, Separator);
            BilledPrinter rtnObj = new BilledPrinter();
            if (data.Length >= 1)
                rtnObj.PrinterName = data[0];
            if (data.Length >= 2)
                rtnObj.OriginalPortName = data[1];
            return rtnObj;
        }

        /// <summary>
        /// The base path (without .new/.info/.port) of the spool files of the printer's file port:
        /// %ProgramData%\dorvono\PrintPreview\&lt;printer name, characters not allowed in a file name as '_'&gt;.
        /// </summary>
        public static string CalculatePrinterFilePortName(string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                return null;
            }
            StringBuilder fileName = new StringBuilder(printerName);
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                fileName.Replace(invalid, '_');
            }
            fileName.Replace('\\', '_');
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\dorvono\\PrintPreview\\" + fileName.ToString();
        }
    }
}
