/*
 * Previews a spooled print job named by a base file path, shows its page counts and price, and
 * sends the raw job to a network printer once the credit check passes. The constructor subscribes
 * to the communication singleton's Action events and starts connecting; after that, the events
 * drive everything. PrinterFeaturesReceived stores printer prices and analyses the job's ".new"
 * file, and for PostScript it also requests a price. PrintPrice then fills in that price. The
 * start button asks the service to check credit, and a CreditChecked result of "OK" streams the
 * job file to TCP port 9100 and closes the window. AnalyseDocumentResult and mPrinterDataFileName
 * are set by the analysis step and read later by printing; closing the window deletes the job
 * files.
 */
using GalviTro.AppSeitenWerk.PrintManagement;
using GalviTro.CommonDllForDotNet.ObjectManager.Communication;
using GalviTro.CommonObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.ComponentModel;
using System.Collections.ObjectModel;
using PrintBill.Classes;
using PrintBill.Properties;
using DalvaRia;
using AdvancedTCPCommunication;
using System.Drawing.Imaging;

namespace PrintBill
{
    /// <summary>
    /// Interaction logic for PSPreviewWindow.xaml
    /// </summary>
    public partial class PSPreviewWindow : Window
    {
        /// <summary>
        /// The only two outcomes of GetPrintFileType. Any file without a PostScript header, or a
        /// file that is missing, is Unknown.
        /// </summary>
        private enum FileTypeEnum
        {
            PostScriptFile,
            Unknown
        }

        /// <summary>
        /// Static, so it is shared by every window instance; it guards the PrinterList updates made
        /// in UpdatePrinterAndPrintFeatureList.
        /// </summary>
        private static object LockprinterListObject = new object();
        private delegate void StandardDelegate();
        private delegate void StandardDelegate_Str1(string data);
        private delegate void StandardDelegate_Str2(string data, string data2);
        private delegate void UpdateDocumentInfoDelegate(AnalyseDocumentResult result);
        private delegate void UpdateProgessBarDelegate(int value, int max);

        /// <summary>
        /// The constructor creates this folder if it is missing.
        /// </summary>
        private string mBasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
            + "\\dorvono\\PrintPreview";

        private List<string> ProgramsForPrintCount = new List<string>();

        /// <summary>
        /// The job's base path without an extension. Sibling files are reached by appending ".new",
        /// ".info", ".port" and ".ps".
        /// </summary>
        private string mFileName = "";
        /// <summary>
        /// The file that StartPrinting sends. It stays empty until analysis runs; it then becomes
        /// the GUID-named ".ps" file for PostScript jobs, or the ".new" file otherwise.
        /// </summary>
        private string mPrinterDataFileName = "";

        /// <summary>
        /// Stays null until a PrinterFeaturesReceived event has been handled; the start button and
        /// both printing paths do nothing while it is null.
        /// </summary>
        private AnalyseDocumentResult AnalyseDocumentResult;
        public ObservableCollection<string> PrinterList = new ObservableCollection<string>();

        public PSPreviewWindow(string fileName, bool isUnEncodesFileName)
        {
            if (isUnEncodesFileName)
            {
                mFileName = fileName;
            }
            else
            {
                // With false, the name arrives Base64-encoded and is decoded here before any file
                // path is built from it.
                mFileName = HelperClasses.ConvertBase64StringToString(fileName);
            }

            InitializeComponent();
            Title = Properties.Resources.Druckvorschau;

            if (!Directory.Exists(mBasePath))
                Directory.CreateDirectory(mBasePath);

            // The start button stays disabled until UpdateDocumentInfo receives a non-null result.
            SetGUIEnableState(false);
            // Null fills the labels with "-" placeholders while the analysis is pending.
            UpdateDocumentInfo(null);
            Tools.DisablePrintHook();
            // The handler is attached before the connection starts, so no event raised after
            // connecting is missed.
            ObjMngCommunication.Instance.Action += Instance_Action;
            ObjMngCommunication.Instance.ConnectToServiceThreaded();
            Topmost = true;
        }

        private void DeletePrinterFiles()
        {
            DeleteFile(mFileName + ".ps");
            DeleteFile(mFileName + ".info");
            DeleteFile(mFileName + ".port");
            DeleteFile(mFileName + ".new");
            // With an empty name, File.Exists returns false, so nothing is deleted when analysis
            // never ran.
            DeleteFile(mPrinterDataFileName);
            DeleteFile(mPrinterDataFileName + ".cinfo");
        }

        private void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        /// <summary>
        /// Reads the Standard TCP/IP Port monitor entry for the port and returns its IPAddress
        /// value. If that is empty it falls back to HostName, and it returns an empty string when
        /// the key does not exist. StartPrinting parses the result with IPAddress.TryParse, so a
        /// host name fallback fails to parse there.
        /// </summary>
        private string GetPrintPortIPAdress(string portName)
        {
            using (RegistryKey portKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                @"System\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports\" + portName,
                RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.QueryValues))
            {
                string ipAddress = "";

                if (portKey != null)
                {
                    ipAddress = (string)portKey.GetValue("IPAddress", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);

                    if (string.IsNullOrEmpty(ipAddress))
                    {
                        ipAddress = (string)portKey.GetValue("HostName", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    }
                }

                return ipAddress;
            }
        }

        /// <summary>
        /// Runs for every event of the communication singleton. The methods it calls that touch
        /// controls check Dispatcher.CheckAccess and marshal to the UI thread themselves.
        /// </summary>
        private async void Instance_Action(object sender, ActionEventArgs e)
        {
            switch (e.ActionType)
            {
                case ActionEventArgs.ActionTypeEnum.PrinterFeaturesReceived:
                    {
                        // Printer prices are stored before the job is analysed.
                        UpdatePrinterAndPrintFeatureList(e.Data1, e.Data2, e.Data3);

                        try
                        {
                            // The type is decided from the ".new" file. A missing ".new" file also
                            // counts as Unknown.
                            switch (GetPrintFileType(mFileName + ".new"))
                            {
                                case FileTypeEnum.PostScriptFile:
                                    {
                                        Guid LogFileUid = Guid.NewGuid();
                                        // Example: for mFileName C:\p\job, the file C:\p\job.new
                                        // is moved to C:\p\<guid>.ps, and the analysis uses
                                        // <guid>.info and <guid>.port in the same folder.
                                        string basePathFileName = Path.GetDirectoryName(mFileName) + "\\" + LogFileUid.ToString();
                                        File.Move(mFileName + ".new", basePathFileName + ".ps");

                                        mPrinterDataFileName = basePathFileName + ".ps";
                                        // The analysis is awaited. The price request below only
                                        // sends the result, and the price arrives later through a
                                        // PrintPrice event.
                                        AnalyseDocumentResult = await AnalysePS.AnalysePSFile(basePathFileName + ".ps", basePathFileName + ".info", basePathFileName + ".port", this);

                                        if (AnalyseDocumentResult != null)
                                        {
                                            AddPrinterInformation(mFileName, ref AnalyseDocumentResult);
                                            ObjMngCommunication.Instance.RequestProfessionalPrintPreviewPrice(AnalyseDocumentResult);
                                        }
                                        break;
                                    }
                                case FileTypeEnum.Unknown:
                                    {
                                        // For non-PostScript data only the devmode (.info) and
                                        // port files are read. CopyCount starts at 1 because
                                        // UpdateDocumentInfo divides the page counts by it. No
                                        // price request is sent on this path.
                                        AnalyseDocumentResult = new AnalyseDocumentResult();
                                        AnalyseDocumentResult.CopyCount = 1;
                                        AnalysePS.AnalyseDevmode(mFileName + ".info", ref AnalyseDocumentResult);
                                        AnalysePS.AnalysePortfile(mFileName + ".port", ref AnalyseDocumentResult);
                                        // The unrecognised ".new" data is sent to the printer as
                                        // it is.
                                        mPrinterDataFileName = mFileName + ".new";

                                        if (AnalyseDocumentResult != null)
                                        {
                                            AnalyseDocumentResult.SupportsColor = true;
                                            AddPrinterInformation(mFileName, ref AnalyseDocumentResult);
                                        }
                                        break;
                                    }
                            }
                        }
                        catch (Exception try_ex)
                        {
                            // Errors are only shown. UpdateDocumentInfo still runs below with
                            // whatever result is set; if that is still null, the labels keep their
                            // placeholders and the button stays disabled.
                            MessageBox.Show(try_ex.Message);
                        }

                        UpdateDocumentInfo(AnalyseDocumentResult);

                        break;
                    }
                case ActionEventArgs.ActionTypeEnum.CreditChecked:
                    {
                        HandleCheckCreditResult(e.Data1);
                        break;
                    }
                case ActionEventArgs.ActionTypeEnum.PrintPrice:
                    {
                        Logwriter.getInstance().WriteLog("HandlePrices: " + e.Data1 + " , " + e.Data2, "Action", Logwriter.LogFileType.DebugLog);
                        HandlePrintPriceResult(e.Data1, e.Data2);
                        break;
                    }
            }
        }

        /// <summary>
        /// Goes through the local print queues and derives each queue's port file name. The first
        /// queue whose port file name starts with baseFileName and that is listed in the billed
        /// printer settings supplies PrinterName and RealPort. If no queue matches, or the base
        /// name is empty, or no printers are configured, the result is left unchanged.
        /// </summary>
        private void AddPrinterInformation(string baseFileName, ref AnalyseDocumentResult analyseDocumentResult)
        {
            Logwriter.getInstance().WriteLog("AddPrinterinformation baseFileName " + baseFileName, "AddPrinterInformation", Logwriter.LogFileType.DebugLog);
            if (String.IsNullOrEmpty(baseFileName))
                return;
            EnumeratedPrintQueueTypes[] printQueuesOnLocalMachine = new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local };
            ObservableCollection<BilledPrinter> oPrinters = CLSettings.GetInstance().Printers;
            if (oPrinters == null)
                return;

            using (LocalPrintServer ps = new LocalPrintServer())
            using (PrintQueueCollection printQueues = ps.GetPrintQueues())
            foreach (PrintQueue printer in printQueues)
            using (printer)
            {
                string printerFileName = BilledPrinter.CalculatePrinterFilePortName(printer.Name);
                // A prefix match: the job's base path must begin the queue's port file path.
                if (!String.IsNullOrEmpty(printerFileName) && (printerFileName.StartsWith(baseFileName)))
                {
                    Logwriter.getInstance().WriteLog("PrinterName " + printer.Name, "AddPrinterInformation", Logwriter.LogFileType.DebugLog);
                    BilledPrinter oPrinter = oPrinters.FirstOrDefault(x => x.PrinterName == printer.Name);

                    if (oPrinter == null)
                    {
                        Logwriter.getInstance().WriteLog("No Printer found", "AddPrinterInformation", Logwriter.LogFileType.DebugLog);
                        // A matching queue that is not configured for billing is skipped, and the
                        // search continues.
                        continue;
                    }

                    Logwriter.getInstance().WriteLog("Setting: " + printer.Name, "AddPrinterInformation", Logwriter.LogFileType.DebugLog);
                    analyseDocumentResult.PrinterName = printer.Name;
                    Logwriter.getInstance().WriteLog("analyseDocumentResult.PrinterName : " + analyseDocumentResult.PrinterName, "AddPrinterInformation", Logwriter.LogFileType.DebugLog);
                    analyseDocumentResult.RealPort = oPrinter.OriginalPortName;
                    // The first configured match wins.
                    break;
                }
            }
        }

        /// <summary>
        /// Reads at most the first 10000 bytes, decodes them as UTF-8 and looks for "%!PS" anywhere
        /// in them. Example: a 2 MB file is checked only in its first 10000 bytes, while a 500-byte
        /// file is checked in full.
        /// </summary>
        private FileTypeEnum GetPrintFileType(string fileName)
        {
            if (!File.Exists(fileName))
                return FileTypeEnum.Unknown;

            Byte[] Data = null;

            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                BinaryReader binaryReader = new BinaryReader(fileStream);

                long numBytes = new FileInfo(fileName).Length;
                // The cast cannot overflow because the value is at most 10000.
                Data = binaryReader.ReadBytes((int)Math.Min(numBytes, 10000));

                fileStream.Close();
            }

            if (System.Text.Encoding.UTF8.GetString(Data).Contains("%!PS"))
                return FileTypeEnum.PostScriptFile;

            return FileTypeEnum.Unknown;
        }

        /// <summary>
        /// Applies a price and colour-support value received from the service. An empty price is
        /// ignored. sLastPosition records the last step reached, so a logged exception shows how
        /// far the method got.
        /// </summary>
        private void HandlePrintPriceResult(string priceStr, string supportsColorStr)
        {
            string sLastPosition = "1";
            try
            {
                if (string.IsNullOrEmpty(priceStr))
                    return;

                if (!Dispatcher.CheckAccess())
                {
                    // Invoke is synchronous and runs this same method again on the UI thread, so
                    // the current call must return here.
                    Dispatcher.Invoke(new StandardDelegate_Str2(HandlePrintPriceResult), priceStr, supportsColorStr);
                    return;
                }
                sLastPosition = "2";
                decimal price = HelperClasses.ConvertStringToDecimal(priceStr);
                sLastPosition = "3";
                bool supportsColor = true;

                sLastPosition = "4";

                if (!string.IsNullOrEmpty(supportsColorStr))
                {
                    // An empty string keeps the default of true. Text other than "true" or "false"
                    // throws a FormatException, which is caught and logged below.
                    supportsColor = Convert.ToBoolean(supportsColorStr);
                }

                // The price is kept only if an analysis result exists; the labels are refreshed
                // either way.
                if (AnalyseDocumentResult != null)
                {
                    AnalyseDocumentResult.Price = price;
                    AnalyseDocumentResult.SupportsColor = supportsColor;
                }

                UpdateDocumentInfo(AnalyseDocumentResult);
            }
            catch (Exception ex)
            {
                Logwriter.getInstance().WriteLog(ex.Message + " " + sLastPosition, "HandlePrintPriceResult", Logwriter.LogFileType.DebugLog);
            }
        }

        /// <summary>
        /// Handles the credit check answer. "OK" prints and closes the window, "NOCREDIT" shows a
        /// notice and keeps the window open, and any other value is ignored.
        /// </summary>
        private void HandleCheckCreditResult(string result)
        {
            if (string.IsNullOrEmpty(result))
                return;

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new StandardDelegate_Str1(HandleCheckCreditResult), result);
                return;
            }

            if (result == "OK")
            {
                StartPrinting();
                // StartPrinting closes the window itself on success; this call also closes it when
                // StartPrinting returned early. Closing deletes the job files in Window_Closing.
                Close();
                return;
            }

            if (result == "NOCREDIT")
            {
                MessageBox.Show(Properties.Resources.Ihr_Guthaben_reicht_nicht_für_,
                            Tools.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
        }

        /// <summary>
        /// data1 is deserialized into a list of strings, and each string is parsed into a printer
        /// price. The two count strings become the previous black-and-white and colour print
        /// counts: Convert.ToInt32 gives 0 for null and throws for non-numeric text.
        /// </summary>
        private void UpdatePrinterAndPrintFeatureList(string data1, string bwCountStr, string colorCountStr)
        {
            if (string.IsNullOrEmpty(data1))
                return;

            List<string> CLProfessionalPrinterCalculationPriceList = AdvancedTCPCommunication.CommonTCPFunctions.DeSerializeObject(data1) as List<string>;

            if (CLProfessionalPrinterCalculationPriceList == null)
                return;

            List<CLProfessionalPrinterCalculationPrice> professionalPrinterCalculationPrices = new List<CLProfessionalPrinterCalculationPrice>();

            foreach (var item in CLProfessionalPrinterCalculationPriceList)
            {
                professionalPrinterCalculationPrices.Add(CLProfessionalPrinterCalculationPrice.FromSerializedString(item));
            }

            ObjMngPrinterFeatures.Instance.OldPrintCountBW = Convert.ToInt32(bwCountStr);
            ObjMngPrinterFeatures.Instance.OldPrintCountColor = Convert.ToInt32(colorCountStr);

            lock (LockprinterListObject)
            {
                // A printer name is added to PrinterList only once, while its price is always
                // added or replaced.
                foreach (CLProfessionalPrinterCalculationPrice oPrinter in professionalPrinterCalculationPrices)
                {
                    if (!PrinterList.Contains(oPrinter.PrinterName))
                    {
                        PrinterList.Add(oPrinter.PrinterName);
                    }

                    ObjMngPrinterFeatures.Instance.AddOrReplacePrinterPrice(oPrinter);
                }
            }
        }

        /// <summary>
        /// Refreshes the labels on the UI thread. With null, every value becomes "-", and the
        /// progress bar and button are left as they were.
        /// </summary>
        private void UpdateDocumentInfo(AnalyseDocumentResult data)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new UpdateDocumentInfoDelegate(UpdateDocumentInfo), data);
                return;
            }

            if (data == null)
            {
                lblPrinterName.Content = "";
                lblTotalPageCount.Content = Properties.Resources.Total;
                lblColorPageCount.Content = string.Format(Properties.Resources.Color_Count_0, "-");
                lblBlackWhitePageCount.Content = string.Format(Properties.Resources.Black_White_Count_0, "-");
                lblPageSize.Content = string.Format(Properties.Resources.Pagesize_0, "-");
                lblPrice.Content = string.Format(Properties.Resources.Preis_data_Price_ToString, "-");
                lblCopyCount.Content = "";

                return;
            }

            if (data.SupportsColor == false)
            {
                // This changes the shared result itself, so the later credit check also sees these
                // pages as monochrome. Example: 3 colour and 5 monochrome pages become 0 and 8.
                data.MonocromCount = data.MonocromCount + data.ColorCount;
                data.ColorCount = 0;
            }
            lblPrinterName.Content = data.PrinterName;
            // The total shows the raw sum, while the colour and monochrome labels show each count
            // divided by CopyCount. Example: with 2 copies, 6 colour and 4 monochrome pages, the
            // total is 10, colour 3 and monochrome 2.
            lblTotalPageCount.Content = string.Format(Properties.Resources.Total_0, (data.ColorCount + data.MonocromCount));
            lblColorPageCount.Content = string.Format(Properties.Resources.Color_Count_0, (data.ColorCount / data.CopyCount));
            lblBlackWhitePageCount.Content = string.Format(Properties.Resources.Black_White_Count_0, (data.MonocromCount / data.CopyCount));
            lblCopyCount.Content = string.Format(Properties.Resources.Exemplare_0, data.CopyCount);
            lblPageSize.Content = string.Format(Properties.Resources.Pagesize_0, data.PageSizeName.ToString());
            lblPrice.Content = string.Format(Properties.Resources.Preis_data_Price_ToString, data.Price.ToString("0.00"));

            // Only a real result hides the progress bar and enables printing.
            pgBarAnalyse.Visibility = Visibility.Collapsed;

            SetGUIEnableState(true);
        }

        private void SetGUIEnableState(bool enable)
        {
            btnStartPrinting.IsEnabled = enable;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Printing does not start here. The service answers with a CreditChecked event, which
        /// HandleCheckCreditResult handles.
        /// </summary>
        private void btnStartPrinting_Click(object sender, RoutedEventArgs e)
        {
            if (AnalyseDocumentResult == null)
                return;

            ObjMngCommunication.Instance.CheckCreditAndAccountPrinting(AnalyseDocumentResult.PrinterName, AnalyseDocumentResult.ColorCount, AnalyseDocumentResult.MonocromCount,
                AnalyseDocumentResult.PageSizeName.ToString());
        }

        /// <summary>
        /// Resolves the printer address from the real port's registry entry, connects to raw port
        /// 9100 and sends the whole data file. If the address is not an IP literal, it shows a
        /// message and returns without closing. Connect or send exceptions go to the caller after
        /// the socket is closed in the finally block.
        /// </summary>
        public void StartPrinting()
        {
            if (AnalyseDocumentResult == null)
                return;

            Socket clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // With NoDelay false, Nagle's algorithm stays on and small writes are combined.
            clientSocket.NoDelay = false;

            IPAddress address;
            if (!IPAddress.TryParse(GetPrintPortIPAdress(AnalyseDocumentResult.RealPort), out address))
            {
                clientSocket.Close();
                MessageBox.Show(Properties.Resources.Ausdruck_nicht_möglich_da_es_s, Tools.GetProductName(), MessageBoxButton.OK);
                return;
            }

            IPEndPoint endpoint = new IPEndPoint(address, 9100);
            try
            {
                clientSocket.Connect(endpoint);
                clientSocket.SendFile(mPrinterDataFileName);
                // Shutting down both directions before Close ends the sent stream in an orderly
                // way.
                clientSocket.Shutdown(SocketShutdown.Both);
            }
            finally
            {
                clientSocket.Close();
            }

            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Detaching keeps the singleton from calling into a closed window. The job files are
            // deleted after that.
            ObjMngCommunication.Instance.Action -= Instance_Action;
            DeletePrinterFiles();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
