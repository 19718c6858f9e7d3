/*
 * Keeps one lazily created settings object whose printer list is loaded from and saved to an XML
 * file under the machine-wide application data folder. GetInstance creates it and calls Load once,
 * and Save and Load hold the same lock. Printers are written as one string of serialized entries,
 * each followed by a separator token, and read back by splitting on that token.
 */
using DalvaRia.CommonObjects;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PrintBill.Classes
{
    public class CLSettings
    {
        private string userSettingFile;
        private static CLSettings instance;
        public System.Collections.ObjectModel.ObservableCollection<BilledPrinter> Printers
        {
            get;
            set;
        }
        /// <summary>
        /// Load runs while this thread already holds the lock, and lock is reentrant, so the nested
        /// call does not deadlock.
        /// </summary>
        public static CLSettings GetInstance()
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new CLSettings();
                    instance.Load();
                }

                return instance;
            }
        }




        string settingFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Northwind Labs\\GalviTro 2008 Client\\CALTETIAConfig.dat";
        public bool Save()
        {
            lock (padlock)
            {
                try
                {
                    System.IO.File.Delete(settingFile);
                    XMLFileIO xmlFileIO = new XMLFileIO(settingFile);

                    xmlFileIO.WriteString("Common", "PrinterData", ConvertPrinterListToString(Printers));
                    xmlFileIO.Flush();
                    xmlFileIO.Save();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Assigns through the static instance rather than this, so it depends on instance being
        /// set first, as GetInstance does. On any exception it returns false and leaves Printers
        /// unchanged.
        /// </summary>
        public bool Load()
        {
            lock (padlock)
            {
                try
                {
                    XMLFileIO xmlFileIO = new XMLFileIO(settingFile);
                    instance.Printers = ConvertPrinterDataToList(xmlFileIO.ReadString("Common", "PrinterData", ""));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        private ObservableCollection<BilledPrinter> ConvertPrinterDataToList(string data)
        {
            // Empty or missing data yields a null list, not an empty one.
            if (string.IsNullOrEmpty(data))
                return null;
            ObservableCollection<BilledPrinter> list = new ObservableCollection<BilledPrinter>();
            // The saved string ends with the separator, so "A<PPCPRINTSEP>B<PPCPRINTSEP>" splits
            // into "A", "B" and a trailing ""; entries that parse to null are dropped.
            foreach (var item in Regex.Split(data, "<PPCPRINTSEP>"))
            {
                BilledPrinter bp = BilledPrinter.FromSerializedString(item);
                if (bp != null)
                    list.Add(bp);
            }

            return list;
        }
        private string ConvertPrinterListToString(ObservableCollection<BilledPrinter> list)
        {
            if (list == null)
                return null;
            StringBuilder sbuilder = new StringBuilder();
            foreach (var item in list)
            {
                sbuilder.Append(item.ToSerializedString());
                sbuilder.Append("<PPCPRINTSEP>");
            }
            return sbuilder.ToString();
        }
        private static readonly object padlock = new object();

    }
}
