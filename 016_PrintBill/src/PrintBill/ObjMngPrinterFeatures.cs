using GalviTro.CommonObjects;
using System.Collections.Generic;

namespace PrintBill
{
    /// <summary>
    /// The printer data of this run: the prices the service sent, the base DEVMODE per printer and the
    /// counts printed before.
    /// </summary>
    public class ObjMngPrinterFeatures
    {
        private static readonly object padlock = new object();
        private static ObjMngPrinterFeatures instance;

        private Dictionary<string, string> mBaseDevmodes = new Dictionary<string, string>();
        private List<CLProfessionalPrinterCalculationPrice> mPrinterPrices = new List<CLProfessionalPrinterCalculationPrice>();

        public static ObjMngPrinterFeatures Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new ObjMngPrinterFeatures();
                    }
                    return instance;
                }
            }
        }

        public int OldPrintCountBW { get; set; }

        public int OldPrintCountColor { get; set; }

        public string GetBaseDevmode(string printerName)
        {
            lock (padlock)
            {
                string devmode;
                return mBaseDevmodes.TryGetValue(printerName, out devmode) ? devmode : null;
            }
        }

        public void SetBaseDevmode(string printerName, string base64Devmode)
        {
            lock (padlock)
            {
                mBaseDevmodes[printerName] = base64Devmode;
            }
        }

        /// <summary>
        /// A printer has one price record per start page (FromPage); a record with the same printer and
        /// start page replaces the old one.
        /// </summary>
        public void AddOrReplacePrinterPrice(CLProfessionalPrinterCalculationPrice printerPrice)
        {
            lock (padlock)
            {
                mPrinterPrices.RemoveAll(x => x.PrinterName == printerPrice.PrinterName && x.FromPage == printerPrice.FromPage);
                mPrinterPrices.Add(printerPrice);
            }
        }
    }
}
