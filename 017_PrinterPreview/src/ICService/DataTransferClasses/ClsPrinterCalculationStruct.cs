using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using BaseFunctions.ConvertFunctions;

namespace ICService.DataTransferClasses {
    /// <summary>
    /// This is the main data transfer class for print calculation. This class holds all print services and is filled up by the server. 
    /// </summary>
    public class PrinterCalculationStruct {

        public const string TypeSeperator = "<TYPESEP2>";
        public const string TypeSeperatorArray = "<TYPESEPARR>";


        private string m_PrinterName;
        private decimal m_PagePrice;
        private decimal m_PagePriceColor;
        private bool m_IsColorPrinter;
        private bool m_DuplexPossible;
        private bool m_IsShownOnClient;
        private bool m_IsDefaultPrinter;
        private bool m_ColorDefault;
        private List<PrinterBlockPriceListStruct> m_BlockPriceList;
        private bool m_FreePrintingOnLockScreen;
        private int m_FreePrintingOnLockScreenPageCount;
        private string m_PrintServerName;

        /// <summary>
        /// The print server name which can be used to identify the Server on PrinterCalculation
        /// </summary>
        public string PrintServerName
        {
            get { return m_PrintServerName; }
            set { m_PrintServerName = value; }
        }        

        /// <summary>
        /// For formating the free pages on lockscreen. 
        /// </summary>
        public int FreePrintingOnLockScreenPageCount
        {
            get { return m_FreePrintingOnLockScreenPageCount; }
            set { m_FreePrintingOnLockScreenPageCount = value; }
        }
        
        /// <summary>
        /// Is true if this printer allows FreePrinting from the lock screen
        /// </summary>
        public bool FreePrintingOnLockScreen
        {
            get { return m_FreePrintingOnLockScreen; }
            set { m_FreePrintingOnLockScreen = value; }
        }

        /// <summary>
        /// An arbitrary (friendly) name to identify the printer within the software. Do not const this to the original printer name. Make it a friendly one which could be displayed to customers. 
        /// e.g "Color Copier Floor3"
        /// </summary>
        public string PrinterName
        {
            get { return m_PrinterName; }
            set { m_PrinterName = value; }
        }

        /// <summary>
        /// The base Price in local currency for a black and white print            
        /// </summary>
        public decimal PagePrice
        {
            get { return m_PagePrice; }
            set { m_PagePrice = value; }
        }

        /// <summary>
        /// The base Price in local currency for a color print
        /// </summary>
        public decimal PagePriceColor
        {
            get { return m_PagePriceColor; }
            set { m_PagePriceColor = value; }
        }

        /// <summary>
        /// Can this printer print color pages
        /// </summary>
        public bool IsColorPrinter
        {
            get { return m_IsColorPrinter; }
            set { m_IsColorPrinter = value; }
        }

        /// <summary>
        /// Can this printer print duplex
        /// </summary>
        public bool DuplexPossible
        {
            get { return m_DuplexPossible; }
            set { m_DuplexPossible = value; }
        }

        /// <summary>
        /// Is this printer displayed to the client
        /// </summary>
        public bool IsShownOnClient
        {
            get { return m_IsShownOnClient; }
            set { m_IsShownOnClient = value; }
        }

        /// <summary>
        /// The Default printer gets picked as default printer for the client
        /// </summary>
        public bool IsDefaultPrinter
        {
            get { return m_IsDefaultPrinter; }
            set { m_IsDefaultPrinter = value; }
        }

        /// <summary>
        /// Depending on these values the printer will be priced differently when printing a huge amount of copies/prints
        /// </summary>
        public List<PrinterBlockPriceListStruct> BlockPriceList
        {
            get { return m_BlockPriceList; }
            set { m_BlockPriceList = value; }
        }

        /// <summary>
        /// By setting this to true ColorPrinting gets automatically selected for the job
        /// </summary>
        public bool ColorDefault
        {
            get { return m_ColorDefault; }
            set { m_ColorDefault = value; }
        }
        
        /// <summary>
        /// This function creates a PrinterCalculationStruct from a string received over Client Server Communication
        /// </summary>        
        /// <param name="Data">String Containing a PrinterCalculationStruct</param>
        /// <returns>PrinterCalculationStruct</returns>
        public static PrinterCalculationStruct GetDataFromString(string Data)
        {
            try
            {
                PrinterCalculationStruct Temp = new PrinterCalculationStruct();
                if (Data != null && Data != "")
                {
                    int iCntr = 0;
                    string[] Splitted = Regex.Split(Data, PrinterCalculationStruct.TypeSeperator);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.PrinterName = Splitted[iCntr - 1];
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.PagePrice = ConvertStringToDecimal(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.PagePriceColor = ConvertStringToDecimal(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.IsColorPrinter = Convert.ToBoolean(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.IsShownOnClient = Convert.ToBoolean(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.IsDefaultPrinter = Convert.ToBoolean(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.BlockPriceList = DeserializeBlockPriceArray(Splitted[iCntr-1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.FreePrintingOnLockScreen = Splitted[iCntr - 1].ConvertObjectToBool();
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.FreePrintingOnLockScreenPageCount = Splitted[iCntr - 1].ConvertStringToInt();
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.PrintServerName = Splitted[iCntr-1];
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.DuplexPossible = Splitted[iCntr - 1].ConvertObjectToBool();
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.ColorDefault = Splitted[iCntr - 1].ConvertObjectToBool();
                    return Temp;
                }
            }
            catch
            {
            }
            return null;
        }

        static private List<PrinterBlockPriceListStruct> DeserializeBlockPriceArray(string serializedArray)
        {
            if (String.IsNullOrEmpty(serializedArray))
                return null;
            List<PrinterBlockPriceListStruct> ReturnList = new List<PrinterBlockPriceListStruct>();
            string[] Splitted = Regex.Split(serializedArray, TypeSeperatorArray);
            foreach (string Element in Splitted)
            {
                PrinterBlockPriceListStruct value = PrinterBlockPriceListStruct.GetDataFromString(Element);
                if (value != null)
                    ReturnList.Add(value);
            }
            return ReturnList;
        }

        /// <summary>
        /// This function returns the string value of this struct used for Client Server Communication
        /// </summary>
        /// <returns>Returns a string containing this struct used for Client Server Communication</returns>
        public override string ToString()
        {
            StringBuilder Data = new StringBuilder();
            Data.Append(PrinterName);
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(ConvertDecimalToString(PagePrice));
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(ConvertDecimalToString(PagePriceColor));
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(Convert.ToString(IsColorPrinter));
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(Convert.ToString(IsShownOnClient));
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(Convert.ToString(IsDefaultPrinter));
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            if (BlockPriceList != null)
            {
                for (int pos = 0; pos < BlockPriceList.Count; pos++)
                {
                    if (BlockPriceList[pos] != null)
                    {
                        Data.Append(BlockPriceList[pos].ToString());
                        Data.Append(PrinterCalculationStruct.TypeSeperatorArray);
                    }
                }
            }
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(FreePrintingOnLockScreen.ToString());
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(FreePrintingOnLockScreenPageCount.ToString());
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(PrintServerName);
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(DuplexPossible.ToString());
            Data.Append(PrinterCalculationStruct.TypeSeperator);
            Data.Append(ColorDefault.ToString());
            return Data.ToString();
        }

        static decimal ConvertStringToDecimal(string value)
        {
            try
            {
                if (value == null || value == "")
                    return 0;
                value = value.Replace(",", ".");
                return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return 0;
            }
        }

        static string ConvertDecimalToString(decimal value)
        {
            try
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return "0";
            }
        }
    }

    /// <summary>
    /// This class belongs to PrinterCalculationStruct. A number of these classes can be applied to a printer class. Printers will then bill these prints different depending on the number of prints.
    /// </summary>
    public class PrinterBlockPriceListStruct : IComparable
    {
        public const string TypeSeperator = "<TYPESEP>";

        private int m_From;
        private int m_To;
        private decimal m_Price;
        private decimal m_PriceColor;

        /// <summary>
        /// These prices will be BLOCK prices. From defines the BLOCK. This block is applied instead of the other prices. e.g: 101 will be calculated for 100 Black and White printed pages
        /// </summary>
        public int From
        {
            get { return m_From; }
            set { m_From = value; }
        }

        ///<summary>
        ///this is the upper limit for overpricing. it is often 0
        ///</summary>
        public int To
        {
            get { return m_To; }
            set { m_To = value; }
        }

        /// <summary>
        /// Price for printing one black and white page
        /// </summary>
        public decimal Price
        {
            get { return m_Price; }
            set { m_Price = value; }
        }

        /// <summary>
        /// Price for printing one color page
        /// </summary>
        public decimal PriceColor
        {
            get { return m_PriceColor; }
            set { m_PriceColor = value; }
        }
        
        /// <summary>
        /// This function creates a PrinterBlockPriceListStruct from a string received over Client Server Communication
        /// </summary>        
        /// <param name="Data">String Containing a PrinterBlockPriceListStruct</param>
        /// <returns>PrinterBlockPriceListStruct</returns>
        public static PrinterBlockPriceListStruct GetDataFromString(string Data)
        {
            try
            {
                PrinterBlockPriceListStruct Temp = new PrinterBlockPriceListStruct();
                if (Data != null && Data != "")
                {
                    int iCntr = 0;
                    string[] Splitted = Regex.Split(Data, PrinterBlockPriceListStruct.TypeSeperator);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.From = Convert.ToInt32(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.To = Convert.ToInt32(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.Price = ConvertStringToDecimal(Splitted[iCntr - 1]);
                    iCntr++;
                    if (Splitted.Length >= iCntr)
                        Temp.PriceColor = ConvertStringToDecimal(Splitted[iCntr - 1]);
                    return Temp;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// This function returns the string value of this struct used for Client Server Communication
        /// </summary>
        /// <returns>Returns a string containing this struct used for Client Server Communication</returns>
        public override string ToString()
        {
            StringBuilder Data = new StringBuilder();
            Data.Append(From.ToString());
            Data.Append(PrinterBlockPriceListStruct.TypeSeperator);
            Data.Append(To.ToString());
            Data.Append(PrinterBlockPriceListStruct.TypeSeperator);
            Data.Append(ConvertDecimalToString(Price));
            Data.Append(PrinterBlockPriceListStruct.TypeSeperator);
            Data.Append(ConvertDecimalToString(PriceColor));
            Data.Append(PrinterBlockPriceListStruct.TypeSeperator);
            return Data.ToString();
        }

        static decimal ConvertStringToDecimal(string value)
        {
            try
            {
                if (value == null || value == "")
                    return 0;
                value = value.Replace(",", ".");
                return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return 0;
            }
        }

        static string ConvertDecimalToString(decimal value)
        {
            try
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return "0";
            }
        }

        #region Implementation of IComparable
        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        public int CompareTo(object obj)
        {
            PrinterBlockPriceListStruct to = (obj as PrinterBlockPriceListStruct);
            if (to == null)
                return -1;
            return this.From.CompareTo(to.From);
        }
        #endregion
    }
}
