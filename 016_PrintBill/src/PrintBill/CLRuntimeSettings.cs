/*
 * Keeps the client language in a process-wide singleton backed by an XML file under the common
 * application data folder. GetInstance loads the file once, on first use, and Save writes the
 * language back.
 */
using System;
using System.IO;

namespace PrintBill
{
    public sealed class CLRuntimeSettings
    {
        private static CLRuntimeSettings instance = null;

        private static readonly object padlock = new object();

        private string m_ActualClientLanguage;

        

        public string ActualClientLanguage
        {
            get
            {
                return m_ActualClientLanguage;
            }
            set
            {
                m_ActualClientLanguage = value;
            }
        }

       






        string settingFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Sample Vendor\GalviTro 2008 Client\RuntimeSettings.dat";

        CLRuntimeSettings()
        {

        }

        public static CLRuntimeSettings GetInstance()
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new CLRuntimeSettings();
                    // Load reads into the static instance field, so it has to run after that field
                    // is assigned.
                    instance.Load();
                }
                return instance;
            }
        }

        public bool Save()
        {
            try
            {
                // The old file is removed before XMLFileIO2 opens the path. Any failure makes Save
                // return false.
                File.Delete(settingFile);
               
                XMLFileIO2 rti = new XMLFileIO2(settingFile);

                rti.WriteString("Common", "ActualClientLanguage", this.ActualClientLanguage);

                rti.Save();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool Load()
        {

            try
            {
                XMLFileIO2 rti = new XMLFileIO2(settingFile);

               

                // A missing entry yields null. On any exception Load returns false and the
                // language keeps its previous value.
                instance.ActualClientLanguage = rti.ReadString("Common", "ActualClientLanguage", null);

               
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }



    }
}
