/*
 * Runs the print preview as its own process, linking a local service and a print server through
 * two encrypted TCP connections to decide whether a job is paid for, printed or faxed. Main turns
 * the command line into a protocol version and flags, connects to the service, then blocks in the
 * EMF or XPS preview dialog. After that, messages drive the work: service replies such as printer
 * lists, server addresses, and credit and fax results arrive in CommToService_DataArrival. A
 * positive credit check opens the print-server connection, whose handshake triggers the job
 * transfer. All state is static and shared with the dialog.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Security.Permissions;
using AdvancedTCPCommunication;
using HelperClasses;
using System.Printing;
using System.Management;
using System.Text;
using BaseFunctions.CommunicationDataClasses;
using System.Xml.Serialization;
using System.IO;
using Logwriter;
using BaseFunctions.ConvertFunctions;
using ClientConfiguration;
using CreateFax;
using BaseFunctions;
using ICService.DataTransferClasses;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Drawing.Imaging;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Media;
using FileConverter;

namespace PrinterPreview
{
	public class CLPrinterPreview
	{
		/// <summary>
		/// Carries the data that the preview dialog and the connection code share: printers,
		/// print-server addresses, the job location and flags. It is a struct held in the static
		/// PrinterPreviewData field, so it only changes in place when members are called on that
		/// field directly; a local copy would update only the copy.
		/// </summary>
		[Serializable]
		public struct PrinterPreviewDataStruct
		{
			/// <summary>
			/// Holds the PrinterCalculationStruct entries parsed by FillPrinterInList. It is
			/// replaced each time a non-empty printer list arrives.
			/// </summary>
			public ArrayList PrinterList;
			/// <summary>
			/// Job location from the command line. It is a plain path, or base64-decoded first in
			/// V2010XPS mode, and null when V2008 or V2010XPS mode gets no path argument.
			/// </summary>
			public string EMFfolderUrl;
			/// <summary>
			/// Single print-server address, used when PrintServerIPsList has no non-empty entry for
			/// a name. A PRINTSERVERIP message sets it and a PRINTSERVERIP2 message clears it.
			/// </summary>
			public string PrintServerIPs;
			public string ServiceIP;
			public string DefaultPrinter;
			/// <summary>
			/// Chooses the XPS preview dialog over the EMF one. In V2010 mode it also selects the
			/// XPS greeting and the XPS byte transfer to the print server.
			/// </summary>
			public bool isXPSFile;
			public int FromPage;
			public int ToPage;
			/// <summary>
			/// Maps print-server names to one address each, as built by SetPrintServerIPs.
			/// TryConnectToPrintServer looks up the selected printer's server name here first.
			/// </summary>
			public SortedList<string, string> PrintServerIPsList;

            /// <summary>
            /// Sets the printserver IP(s) in a list
            /// </summary>
            /// <param name="sortedList">List or printservernames and IP's</param>
            public void SetPrintServerIPs(SortedList<string, string> sortedList)
            {
                // A null list leaves any earlier PrintServerIPsList in place; otherwise the list
                // is rebuilt from scratch below.
                if (sortedList == null) return;

                //build list of printserver names and printserver IPs
                string PrintServerIP = CLReadSettings.Instance.GetINIValueString(CLReadSettings.iniEntries.iniPrintServerIP);
                PrintServerIPsList = new SortedList<string, string>();
                for (int i = 0; i < sortedList.Count; i++)
                {
                    // Logging failures are swallowed, so a log problem cannot stop the list from
                    // being built.
                    try
                    {
                        CLLogwriter.getInstance().WriteLog(sortedList.Keys[i] +
                            ", " + sortedList.Values[i].ToString(), "SetPrintServerIP", CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                    catch { }
                    //use selectbestnwaddress only if no hardcoded printserverip to connect to is given ------------------
                    //and:
                    //add if printserver is not in list of printserver IPs
                    if (string.IsNullOrEmpty(PrintServerIP))
                    {
                        if (!PrintServerIPsList.ContainsKey(sortedList.Keys[i]))
                            PrintServerIPsList.Add(sortedList.Keys[i], CLPrinterPreview.SelectBestNWAdress(sortedList.Values[i]));
                        else PrintServerIPsList[sortedList.Keys[i]] = CLPrinterPreview.SelectBestNWAdress(sortedList.Values[i]);
                    }
                    //use the hardcoded printserver IP to connect to
                    else
                    {
                        if (!PrintServerIPsList.ContainsKey(sortedList.Keys[i]))
                            PrintServerIPsList.Add(sortedList.Keys[i], PrintServerIP);
                        else PrintServerIPsList[sortedList.Keys[i]] = PrintServerIP;
                    }
                }
            }

            /// <summary>
            /// Checks whether there are printserver IPs available or not
            /// </summary>
            /// <returns>true if printserver IPs are available; false otherwise</returns>
            public bool PrintServerIPsAvailable()
            {
                // True if either source exists: a non-empty per-name list or the single fallback
                // address.
                if ((PrintServerIPsList == null || PrintServerIPsList.Count == 0) &&
                    String.IsNullOrEmpty(PrintServerIPs))
                    return false;
                return true;
            }

            public string GetPrintServerIPStringForLog()
            {
                if (PrintServerIPsList == null || PrintServerIPsList.Count == 0)
                    return PrintServerIPs;

                string strPSIPs = "";
                for (int i = 0; i < PrintServerIPsList.Count; i++)
                {
                    strPSIPs += PrintServerIPsList.Keys[i] + ": " + PrintServerIPsList.Values[i];
                    if (i + 1 < PrintServerIPsList.Count)
                        strPSIPs += "; ";
                }
                return strPSIPs;
            }
        }

        /// <summary>
        /// Shared state of the whole process. Main creates it, and the message handlers and dialogs
        /// read and update it.
        /// </summary>
        public static PrinterPreviewDataStruct PrinterPreviewData;
               
        /// <summary>
        /// The open preview dialog. Handlers check it for null and then wait or skip their UI
        /// updates, and they make every UI call from a connection handler through its Invoke.
        /// </summary>
        public static CLBasePreviewDialog myPreviewFrm = null;
               
        /// <summary>
        /// EmfFileInfo, EmfPrinter, EmfCopies and IsColorPrinting are fields of the greeting this
        /// process sends when the print server says hello.
        /// </summary>
        public static string EmfFileInfo = null;   //Info of the EMF File

        public static string EmfPrinter = null; //Printer client side

        public static string EmfPrinterPrintServer = null;

        public static string EmfCopies = null; //Copies to print

        public static bool IsColorPrinting = false;

        public static string ClientID = null; //ClientID

        public static string PayingLoginCode = null;

        /// <summary>
        /// Counts failed service connection attempts in the current retry loop. TryConnectService
        /// resets it to 0 on success, which is how the loops tell success from exhaustion after
        /// they exit.
        /// </summary>
        static int connectError = 0;

        /// <summary>
        /// Counts print-server connection attempts the same way; TryConnectToPrintServer resets it
        /// on success.
        /// </summary>
        public static int connectErrorPS = 0;

        /// <summary>
        /// Set before an intentional close of the service connection, so that
        /// CommToService_DisConnect does not try to reconnect.
        /// </summary>
        public static bool isCloseServerSocket = false;

        private static ClientCommunication CommToService = null;

        public static ClientCommunication CommToPrintServer = null;

        public static bool IsFaxAllowed = false;

        public static bool IsPrintingAllowed = true;

        public static int TotalPages = 1;

        public static bool IsClientLocked = false;

        /// <summary>
        /// Records that the wait dialog should be closed even while ClientID is unknown. The
        /// request is then sent once SENDPRINTERLIST supplies the ID.
        /// </summary>
        private static bool mCloseWaitDialogrequested = false;

        /// <summary>
        /// Decoded page images received in RESPONSEPREVIEWDATA. In V2010 image mode the
        /// print-server greeting is only sent once these exist.
        /// </summary>
        public static Image[] PreviewImages = null;
        /// <summary>
        /// Page range sent in V2010 greetings and used when rendering fax pages and extracting XPS
        /// pages.
        /// </summary>
        public static int FromPage = 0;
        public static int ToPage = 0;
        public static bool PreviewDataReceived = false;
        /// <summary>
        /// Job ID from the V2010 command line. It is used to request preview data and, in
        /// REQUESTPRINT, to have the print server print the job by ID.
        /// </summary>
        public static string PrintJobID = null;
        public static bool IsLandscape = false;
        public static bool PrintDuplex = false;
        /// <summary>
        /// Set when a REQUESTPRINT is sent, marking that the job must not be removed while the
        /// print server still fetches it.
        /// </summary>
        public static bool PreventPrintJobDeletion = false;

        /// <summary>
        /// Selects the message formats. V2008 sends the original greeting; V2010 adds page range
        /// and duplex and, without an XPS file, requests preview images by job ID.
        /// </summary>
        public enum ProtocolVersionEnum : int
        {
            V2008, V2010
        }
        public static ProtocolVersionEnum ProtocolVersion = ProtocolVersionEnum.V2008;
              
        /// <summary>
        /// Payment dialog created for the last PAYMENTREQUIRED reply. HandleResponsePaymentResult
        /// shows payment errors in it while it is not disposed.
        /// </summary>
        public static CLPaymentDialog PaymentDialog = null;

        public delegate void LoadPreviewDataDelegate();

        public delegate void SetStateTextDelegate(string msg);

        public delegate void SetTwoButtonModeDelegate();

		/// <summary>
		/// Windows Forms and WPF dialogs need a single-threaded apartment on the UI thread. The
		/// first argument picks the mode: REDIRXPS and V2010XPS take a job path, V2010 takes a job
		/// ID, and anything else is a V2008 job path. Optional flags follow in a fixed order, and
		/// an unparsable flag keeps its default. Example: "V2010 42 true false" sets PrintJobID
		/// "42", IsFaxAllowed true and IsPrintingAllowed false.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
            PrinterPreviewData = new PrinterPreviewDataStruct();

            //redirected XPS file from V2008 or V2010
            if (args != null && args.Length > 0 && args[0] == "REDIRXPS")
            {
                // With REDIRXPS but no path, nothing is set and the protocol stays V2008.
                if (args != null && args.Length >= 2)
                {
                    ProtocolVersion = ProtocolVersionEnum.V2010;
                    PrinterPreviewData.isXPSFile = true;
                    PrinterPreviewData.EMFfolderUrl = args[1];
                }
            }
            //printing xps file from client with E postling
            else if (args != null && args.Length > 0 && args[0] == "V2010XPS")
            {
                if (args != null && args.Length >= 2)
                {
                    ProtocolVersion = ProtocolVersionEnum.V2010;
                    PrinterPreviewData.isXPSFile = true;
                    // In this mode the path arrives base64-encoded, unlike the plain path of
                    // REDIRXPS and V2008.
                    PrinterPreviewData.EMFfolderUrl = CLBaseFunctions.ConvertBase64StringToString(args[1]);
                    if (args.Length >= 3)
                        try { IsFaxAllowed = Convert.ToBoolean(args[2]); }
                        catch { }
                    if (args.Length >= 4)
                        try { IsPrintingAllowed = Convert.ToBoolean(args[3]); }
                        catch { }
                    if (args.Length >= 5)
                        try { TotalPages = Convert.ToInt32(args[4]); }
                        catch { }
                    if (args.Length >= 6)
                        try { IsClientLocked = Convert.ToBoolean(args[5]); }
                        catch { IsClientLocked = false; }
                }
                else
                {
                    PrinterPreviewData.EMFfolderUrl = null;
                    PrinterPreviewData.PrintServerIPs = null;
                    PrinterPreviewData.PrintServerIPsList = null;
                }
            }
            //normal V2010
            else if (args != null && args.Length > 0 && args[0] == "V2010")
            {
                ProtocolVersion = ProtocolVersionEnum.V2010;
                // V2010 tests with > against the index it reads, which matches the >= count tests
                // of the other modes. For example, args.Length 3 reads args[1] and args[2].
                if (args.Length > 1)
                    PrintJobID = args[1];
                if (args.Length > 2)
                    try { IsFaxAllowed = Convert.ToBoolean(args[2]); }
                    catch { }
                if (args.Length > 3)
                    try { IsPrintingAllowed = Convert.ToBoolean(args[3]); }
                    catch { }
                if (args.Length > 4)
                    try { IsClientLocked = Convert.ToBoolean(args[4]); }
                    catch { IsClientLocked = false; }
            }
            //normal V2008
            else
            {
                // This branch catches any other first argument, including none. Here args[0] is
                // the job path, and each flag sits one place earlier than in V2010XPS.
                ProtocolVersion = ProtocolVersionEnum.V2008;
                if (args != null && args.Length >= 1)
                {
                    PrinterPreviewData.EMFfolderUrl = args[0];
                    if (args.Length >= 2)
                        try { IsFaxAllowed = Convert.ToBoolean(args[1]); }
                        catch { }
                    if (args.Length >= 3)
                        try { IsPrintingAllowed = Convert.ToBoolean(args[2]); }
                        catch { }
                    if (args.Length >= 4)
                        try { TotalPages = Convert.ToInt32(args[3]); }
                        catch { }
                    if (args.Length >= 5)
                        try { IsClientLocked = Convert.ToBoolean(args[4]); }
                        catch { IsClientLocked = false; }
                }
                else
                {
                    PrinterPreviewData.EMFfolderUrl = null;
                    PrinterPreviewData.PrintServerIPs = null;
                    PrinterPreviewData.PrintServerIPsList = null;
                }
            }

			// The service address must be known before connecting. Application.Run inside
			// ShowPrinterPreview then blocks Main until the preview dialog closes, and the preview
			// is shown only after a successful service connection.
			ReadClientConfig();
									
			if(InitializeConnectionToServer())
			{			
				ShowPrinterPreview();
            }
		}

       

		/// <summary>
		/// Takes the first line of the client settings file under the common application data
		/// folder as the service address. On any error it logs and leaves ServiceIP as it was, so
		/// TryConnectService reads the file again on the next attempt.
		/// </summary>
		private static void ReadClientConfig()
		{
			try
			{
				StreamReader tmpStreamReader = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
					+ "\\Example Vendor\\GalviTro 2008 Client" + "\\ClientSet.ini", true);
				PrinterPreviewData.ServiceIP = tmpStreamReader.ReadLine();				
				tmpStreamReader.Close();
			}
			catch (Exception ex)
		    {
		        CLLogwriter.getInstance().WriteLog(ex.Message, "readClientConfig", CLLogwriter.LogFileType.PrintPreviewLog);
		    }
		}

        /// <summary>
        /// returns the actual directory of the programm
        /// </summary>
        /// <returns>string with the actual directory of the programm</returns>
		private static string GetAppPath()
		{
			// CodeBase is a URI, so its directory name still begins with the scheme prefix.
			// Skipping 6 characters with backslash separators, or 5 with forward slashes, leaves
			// the plain directory path; a trailing backslash is then removed.
			string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
			if(appPath.EndsWith("\\"))
				return appPath.Substring(0, (appPath.Length-1));
			else return appPath;
		}

        /// <summary>
        /// Fills an arraylist with the availlable printers on the client
        /// </summary>
        /// <param name="datalist">Datastring that contains the printernames</param>
        ///  <param name="defaultprinter">Name of the defaultprinter on the client computer</param>
		private static void FillPrinterInList(string datalist, string defaultprinter)
		{
            // Each ';'-separated entry is parsed into a PrinterCalculationStruct, and entries that
            // parse to null are dropped. An empty list leaves PrinterList and DefaultPrinter
            // unchanged, but the dialog is still told to load its data below.
            if (datalist.Length > 0)
            {
                try
                {
                    if (datalist.Length > 0)
                    {
                        PrinterPreviewData.PrinterList = new ArrayList();
                        string[] printerString = Regex.Split(datalist, ";");
                        foreach (string tmpPrinter in printerString)
                        {
                            PrinterCalculationStruct tmpCalcStruct = PrinterCalculationStruct.GetDataFromString(tmpPrinter);
                            if (tmpCalcStruct != null)
                                PrinterPreviewData.PrinterList.Add(tmpCalcStruct);
                        }
                    }
                    PrinterPreviewData.DefaultPrinter = defaultprinter;
                }
                catch (Exception ex)
                {
                    CLLogwriter.getInstance().WriteLog(ex.Message, "CLPrinterPreview.FillPrinterInList",
                        CLLogwriter.LogFileType.PrintPreviewLog);
                }
            }
            try
            {
                // The printer list can arrive before the dialog exists, so this polls every 100 ms
                // until myPreviewFrm is set. It then runs LoadPreviewData through Invoke, which
                // blocks until the dialog has run it.
                while (myPreviewFrm == null)
                {
                    Thread.Sleep(100);
                }
                LoadPreviewDataDelegate tmpdel = new LoadPreviewDataDelegate(myPreviewFrm.LoadPreviewData);
                myPreviewFrm.Invoke(tmpdel);
            }
            catch { }
		}


        /// <summary>
        /// Only a true argument has an effect. It waits for the dialog the same way
        /// FillPrinterInList does, then turns on the dialog's two-button mode.
        /// </summary>
        private static void SetTwoButtonMode(bool twoButtonMode)
        {
            if (!twoButtonMode) return;
            try
            {
                while (myPreviewFrm == null)
                {
                    Thread.Sleep(100);
                }
                SetTwoButtonModeDelegate tmpdel = new SetTwoButtonModeDelegate(myPreviewFrm.EnableTwoButtonMode);
                myPreviewFrm.Invoke(tmpdel);
            }
            catch { }
        }
		
        /// <summary>
        /// Show the client preview form
        /// </summary>
		private static void ShowPrinterPreview()
		{
            try
            {
                try
                {
                    // An invalid or missing language name is ignored, and the thread keeps its
                    // current UI culture.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
                }
                catch
                { }

                // Application.Run blocks until the dialog closes, so the steps below run only
                // after the preview is finished.
                if (PrinterPreviewData.isXPSFile) RunXPSPreview();
                else
                {
                    Application.Run(new PreviewFRM(TotalPages));
                }

                //check whether the preview window was shown to the user or not
                if (myPreviewFrm != null)
                {
                    myPreviewFrm.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                CLLogwriter.getInstance().WriteLog(ex.Message, "ShowPrinterPreview", CLLogwriter.LogFileType.PrintPreviewLog);
            }
		}

        /// <summary>
        /// Kept apart from ShowPrinterPreview: the XPS dialog needs WPF (WindowsFormsIntegration), and a runtime
        /// without it must still be able to compile ShowPrinterPreview for the EMF dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RunXPSPreview()
        {
            Application.Run(new CLXPSPreview(TotalPages));
        }

        /// <summary>
        /// Starts the pay-or-print decision; the service answers with
        /// RESPONSEPRINTERPREVIEWCHECKCREDIT, handled in CommToService_DataArrival. The service
        /// connection is rebuilt first if an earlier credit reply closed it and set it to null. The
        /// amount is formatted with the current culture's ToString.
        /// </summary>
        public static void CheckCredit(decimal credit)
        {
            SetStateBarText(MultiLang.ml.ml_string(35, "Guthaben für Ausdruck wird überprüft ..."));
            if (CommToService == null) InitializeConnectionToServer();
            CommToService.SendData("REQUESTPRINTERPREVIEWCHECKCREDIT" +
                ClientCommunication.cTXTSep + credit.ToString() + ClientCommunication.cTXTSep + ClientID);
        }

        /// <summary>
        /// The service's RESPONSEFAXPRICEREQUEST reply is passed on to SetFaxPriceInGUI. The
        /// service connection must already exist when this is called.
        /// </summary>
        public static void RequestFaxPrice(string number, int pageCount)
        {
            CommToService.SendData("REQUESTFAXPRICE" +
                ClientCommunication.cTXTSep + number + ClientCommunication.cTXTSep + pageCount.ToString());
        }

        /// <summary>
        /// Shows progress first, then opens the print-server connection. The print server's hello
        /// then starts the transfer handshake in CommToPrintServer_DataArrival.
        /// </summary>
        static void MakeConnectionToPrintServer(string printServerName)
        {
            SetStateBarText(MultiLang.ml.ml_string(36, "Verbindung zum PrintServer wird aufgebaut ..."));
            InitializeConnectionToPrintServer(printServerName);
        }

        /// <summary>
        /// Sent after the payment dialog returns OK; the RESPONSESENDPAYMENTRESULT reply goes to
        /// HandleResponsePaymentResult. The price is formatted by CLConvertFunctions rather than by
        /// this class's ConvertDecimalToString.
        /// </summary>
        public static void SendPayment(string LoginCode, decimal Price, string ClientID)
        {
            CommToService.SendData("SENDPAYMENT" + ClientCommunication.cTXTSep + LoginCode +
                ClientCommunication.cTXTSep + CLConvertFunctions.ConvertDecimalToString(Price) + ClientCommunication.cTXTSep + ClientID);
        }

        public static void CloseWaitForPrintViewDialog()
        {
            // The flag covers the case where ClientID is still null: SENDPRINTERLIST sends the
            // same request once it delivers the ID.
            mCloseWaitDialogrequested = true;
            if (!String.IsNullOrEmpty(ClientID))
                CommToService.SendData("REQUESTCLOSEWAITFORPRINTVIEWDIALOG" + ClientCommunication.cTXTSep + ClientID); 
        }

        delegate void StringDelegate(string s);

        public static void SetStateBarText(string msg)
        {
            // Does nothing before the dialog exists. Invoke runs SetStateText on the dialog's
            // thread and blocks the caller until it has run, so connection handlers can call this
            // directly.
            if(myPreviewFrm == null) return;

            object[] p=new object[1];
            p[0]=msg;
            SetStateTextDelegate tmpstatedel=new SetStateTextDelegate(myPreviewFrm.SetStateText);
            myPreviewFrm.Invoke(tmpstatedel, p);
        }

		public static void CloseServerSocket()
		{
			if(CommToService!=null)
				CommToService.Close();
		}

		public static void ClosePrintServerSocket()
		{
			if(CommToPrintServer!=null)
				CommToPrintServer.Close();
		}

        /// <summary>
        /// Responsecodes for the communication to the service
        /// </summary>
		private static void CommToService_DataArrival(object sender, DataArrivalEventArgs e)
		{						
			string[] strDataArr = null; 

			// Messages are fields joined by the service separator, which Regex.Split treats as a
			// pattern. Field 0 is the command and the rest are its arguments, e.g.
			// SENDPRINTERLIST, printer list, client ID, default printer.
			strDataArr = Regex.Split(e.Data, ServerCommunication.cTXTSep);
           

            CLLogwriter.getInstance().WriteLog(e.Data, "DataArrival Service", CLLogwriter.LogFileType.PrintPreviewLog);

			switch(strDataArr[0])
			{
				// Answers the service's greeting with this process's identity and the ID built by
				// GetClientID.
				case "HELLO. PLEASURE TO MEET YOU!": 					
					string strSend = "HELLO. PLEASURE TO MEET YOU, TOO!" + ClientCommunication.cTXTSep +                        
						"I´M AN GALVITRO PRINTER PREVIEW." + ClientCommunication.cTXTSep + GetClientID();
					CommToService.SendData(strSend);
					break;

                // OK leads to printing, by connecting to the selected printer's print server. In
                // fax mode it leads to SendFaxRequest instead, which needs the service connection,
                // so that path breaks out before the connection is closed. PAYMENTREQUIRED carries
                // the price in field 2 and also keeps the connection open for SENDPAYMENT. Any
                // other answer shows the insufficient-credit message. Without a dialog, the
                // printer path is taken with an empty server name.
                case "RESPONSEPRINTERPREVIEWCHECKCREDIT":
                    if (strDataArr[1] == "OK")
                    {
                        if (myPreviewFrm == null || myPreviewFrm.GetSelectedPrintType() == CLBasePreviewDialog.PrintTypeEnum.Printer)
                        {
                            SetStateBarText(MultiLang.ml.ml_string(37, "Guthaben für Ausdruck vorhanden ..."));
                            if (myPreviewFrm != null)
                                MakeConnectionToPrintServer(myPreviewFrm.GetPrintServerNameForSelectedPrinter());
                            else MakeConnectionToPrintServer("");
                        }
                        else
                        {
                            SendFaxRequest(myPreviewFrm.GetFaxNumber());
                            break;
                        }
                    }
                    else if (strDataArr[1] == "PAYMENTREQUIRED")
                    {
                        ThreadedShowPaymentDialog(CLConvertFunctions.ConvertStringToDecimal(strDataArr[2]));
                        break;
                    }
                    else
                    {
                        SetStateBarText(MultiLang.ml.ml_string(38, "Ausdruck nicht möglich!"));
                        if (myPreviewFrm == null) MessageBox.Show(MultiLang.ml.ml_string(39, "Ihr Guthaben reicht nicht für diesen Ausdruck."),
                            Application.ProductName);
                        else myPreviewFrm.ShowMessageBox(MultiLang.ml.ml_string(39, "Ihr Guthaben reicht nicht für diesen Ausdruck."),
                            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // Marking the close as intended stops CommToService_DisConnect from
                    // reconnecting. Nulling the field makes CheckCredit build a new connection
                    // next time.
                    isCloseServerSocket = true;
                    CommToService.Close();
                    CommToService = null;
                    break;

                case "RESPONSESENDPAYMENTRESULT":
                    HandleResponsePaymentResult(strDataArr);
					break;

                // Field 1 is the ';'-separated printer list, field 2 the client ID and field 3 the
                // default printer. In V2010 EMF mode the preview images are then fetched by
                // PrintJobID from the print server of the currently selected printer.
                case "SENDPRINTERLIST":
                    FillPrinterInList(strDataArr[1], strDataArr[3]);
                    ClientID = strDataArr[2];
                    if (ProtocolVersion == ProtocolVersionEnum.V2010 && !PrinterPreviewData.isXPSFile && myPreviewFrm != null &&
                        InitializeConnectionToPrintServer(myPreviewFrm.GetPrintServerNameForSelectedPrinter()))
                        RequestPreviewDataFromPrintServer(PrintJobID);
                    // Sends the close request that CloseWaitForPrintViewDialog could not send
                    // earlier because ClientID was still null.
                    if (mCloseWaitDialogrequested)
                        CommToService.SendData("REQUESTCLOSEWAITFORPRINTVIEWDIALOG" + ClientCommunication.cTXTSep + ClientID); 
                    break;

                case "ENABLETWOBUTTONMODE":
                    SetTwoButtonMode(true);
                    break;

                // PRINTSERVERIP carries one '|'-separated candidate list, reduced to the
                // best-matching address. PRINTSERVERIP2 carries a serialized name-to-addresses
                // list and clears the single address, so a name missing from the list has no
                // fallback in TryConnectToPrintServer.
                case "PRINTSERVERIP":
                case "PRINTSERVERIP2":
					if(strDataArr[0] == "PRINTSERVERIP")
					{
						PrinterPreviewData.PrintServerIPs = SelectBestNWAdress(strDataArr[1]);
					}
								
					else if(strDataArr[0] == "PRINTSERVERIP2")
					{	
						PrinterPreviewData.PrintServerIPs = null;  

						// Called on the static field itself, so the struct stored there is
						// updated. A payload that is not a SortedList<string, string> becomes null
						// and leaves the previous list unchanged.
						PrinterPreviewData.SetPrintServerIPs(CommonTCPFunctions.DeSerializeObject(strDataArr[1]) as SortedList<string, string>);                        
					}                
					break;

                // Fields 1 to 3 are the total price, the price per page and whether pricing is per
                // minute. The prices go through ConvertStringToDecimal, so both comma and dot
                // decimals are read.
                case "RESPONSEFAXPRICEREQUEST":
                    SetFaxPriceInGUI(ConvertStringToDecimal(strDataArr[1]),
                        ConvertStringToDecimal(strDataArr[2]), Convert.ToBoolean(strDataArr[3]));
                    break;

                case "RESPONSEFAXREQUEST":
                    HandleResponseFaxRequest(strDataArr[1]);
                    break;

                case "FAXSTATUS":
                    HandleFaxStatus(strDataArr[1]);
                    break;

			}
		}

        /// <summary>
        /// An OK result takes the same printer-or-fax branch as a positive credit check but leaves
        /// the service connection open. Any other result applies only while the payment dialog is
        /// still alive: the login code is forgotten, the preview's OK button is re-enabled and the
        /// error text from field 2 is shown in the payment dialog.
        /// </summary>
        private static void HandleResponsePaymentResult(string[] DataArr)
        {
            if (DataArr.Length <= 1) return;

            if (DataArr[1] == "OK")
            {
                SetStateBarText(MultiLang.ml.ml_string(37, "Guthaben für Ausdruck vorhanden ..."));
                if (myPreviewFrm == null ||
                    myPreviewFrm.GetSelectedPrintType() == CLBasePreviewDialog.PrintTypeEnum.Printer)
                {
                    if (myPreviewFrm != null)
                        MakeConnectionToPrintServer(myPreviewFrm.GetPrintServerNameForSelectedPrinter());
                    else MakeConnectionToPrintServer("");
                }
                else SendFaxRequest(myPreviewFrm.GetFaxNumber());
            }

            else
            {
                if (PaymentDialog != null && !PaymentDialog.IsDisposed)
                {
                    PayingLoginCode = null;
                    if (myPreviewFrm != null)
                        myPreviewFrm.EnableOkButton(true);
                    PaymentDialog.ShowError(DataArr[2]);
                }
            }
        }

        public delegate void ShowPaymentDialogDelegate(decimal Price);
        /// <summary>
        /// Payment dialogs open on the preview dialog's thread, and Invoke blocks the service
        /// handler until the modal payment dialog closes. Without a preview dialog, no payment
        /// dialog is shown.
        /// </summary>
        private static void ThreadedShowPaymentDialog(decimal PriceObject)
        {
            if(myPreviewFrm == null) return;

            ShowPaymentDialogDelegate tmpdel = new ShowPaymentDialogDelegate(ShowPaymentDialog);
            myPreviewFrm.Invoke(tmpdel, new object[]{PriceObject});
        }

        private static void ShowPaymentDialog(decimal price)
        {
            PaymentDialog = new CLPaymentDialog();
            // On OK, the login code is kept so the print-server greeting can forward it, and the
            // payment is sent with the price the service asked for. On cancel, the preview's OK
            // button is enabled again so the user can retry.
            if (PaymentDialog.ShowDialog() == DialogResult.OK)
            {
                PayingLoginCode = PaymentDialog.LoginCode;
                SendPayment(PaymentDialog.LoginCode, price, ClientID);
            }

            else
            {
                if (myPreviewFrm != null)
                    myPreviewFrm.EnableOkButton(true);
            }
        }

        public delegate void ClosePreviewDelegate();

        /// <summary>
        /// SENDOK closes the preview without the close confirmation. Any other status re-enables
        /// the OK button so the user can try again.
        /// </summary>
        private static void HandleFaxStatus(string status)
        {
            if(status == "SENDOK")
            {
                if (myPreviewFrm != null)
                {
                    myPreviewFrm.SetDoNotAskForClose(true);
                    ClosePreviewDelegate tmpcloseDele = new ClosePreviewDelegate(myPreviewFrm.Close);
                    myPreviewFrm.Invoke(tmpcloseDele);
                }
            }
            else if (myPreviewFrm != null)
            {
                object[] param = new object[1];
                param[0] = true;
                CLFileTransfer.EnableOkButtonDelegate enableOkDele = new
                   CLFileTransfer.EnableOkButtonDelegate(myPreviewFrm.EnableOkButton);
                myPreviewFrm.Invoke(enableOkDele, param);
            }
        }

        /// <summary>
        /// Re-enters itself through Invoke when called from a connection handler, so rendering and
        /// dialog access run on the dialog's thread. The selected pages are written to a temporary
        /// XPS file, rendered to bitmaps and turned into fax TIFFs, and the file is deleted. Each
        /// TIFF becomes a base64 string followed by '|', so two pages give "AAA|BBB|". Pages whose
        /// conversion fails are left out, and any exception is logged with nothing sent.
        /// </summary>
        private static void SendFaxRequest(string number)
        {
            if (myPreviewFrm != null && myPreviewFrm.InvokeRequired)
            {
                StringDelegate del = new StringDelegate(SendFaxRequest);
                myPreviewFrm.Invoke(del, new object[] { number });
                return;
            }

            SetStateBarText(MultiLang.ml.ml_string(88, "Fax wird vorbereitet..."));
            try
            {
                StringBuilder builder = new StringBuilder();
                CLCreateFax cfax = new CLCreateFax();
                string strModifiedPath = myPreviewFrm.GetXPSPathToPrint(FromPage, ToPage);
                List<System.Drawing.Image> PageDataList = SaveXpsPageToBitmap(strModifiedPath);
                //delete created temporary xps file
                try
                {
                    System.IO.File.Delete(strModifiedPath);
                }
                catch { }

                for (int i = 0; i < PageDataList.Count; i++)
                {
                    if (PageDataList[i] != null)
                    {
                        byte[] buffer = null;
                        if (cfax.GetFaxTIFF(PageDataList[i], out buffer))
                        {
                            builder.Append(Convert.ToBase64String(buffer));
                            builder.Append("|");
                        }
                    }
                }
                string strBase64FileList = builder.ToString();
                // Message fields are FAXREQUEST, the page list, the fax number and ClientID. The
                // service answers with RESPONSEFAXREQUEST and later FAXSTATUS.
                string strSend = "FAXREQUEST" + ServerCommunication.cTXTSep +
                    strBase64FileList + ServerCommunication.cTXTSep + number + ServerCommunication.cTXTSep + ClientID;
                CLLogwriter.getInstance().WriteLog("Try to Send Fax Data to Service, Length:" + strSend.Length.ToString(), "SendFaxRequest",
                    CLLogwriter.LogFileType.PrintPreviewLog);
                if (CommToService != null)
                {
                    if (!CommToService.SendData(strSend))
                    {
                        CLLogwriter.getInstance().WriteLog("Send Failed", "SendFaxRequest", CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                    else
                    {
                        SetStateBarText(MultiLang.ml.ml_string(87, "Fax wird gesendet..."));
                    }
                }
                else CLLogwriter.getInstance().WriteLog("CommToService is null", "SendFaxRequest", CLLogwriter.LogFileType.PrintPreviewLog);
            }
            catch (Exception ex)
            {
                CLLogwriter.getInstance().WriteLog(ex.Message, "SendFaxRequest", CLLogwriter.LogFileType.PrintPreviewLog);
            }
        }

        /// <summary>
        /// Renders every page of the XPS document to its own bitmap, in page order; the caller owns
        /// and must dispose the returned images. Pages are rendered at 96 DPI, where one XPS unit
        /// is one pixel, so a page of 793.7 by 1122.5 units becomes a 793 by 1122 bitmap after
        /// truncation.
        /// </summary>
        public static List<Image> SaveXpsPageToBitmap(string xpsFileName)
        {
            List<Image> returnList = new List<Image>();
            DirectoryInfo tmpInfo = new DirectoryInfo(xpsFileName);
            XpsDocument doc = new XpsDocument(xpsFileName, FileAccess.Read);
            FixedDocumentSequence docs = doc.GetFixedDocumentSequence();
                        
            
            for (int i = 0; i < docs.DocumentPaginator.PageCount; i++)
            {
                DocumentPage tmpPage = docs.DocumentPaginator.GetPage(i);
                BitmapImage image = new BitmapImage();
                
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)tmpPage.Size.Width, (int)tmpPage.Size.Height, 96, 96, PixelFormats.Default);
                bmp.Render(tmpPage.Visual);
                // The WPF bitmap is encoded as BMP into memory and decoded by GDI+. Copying it
                // into a new Bitmap lets the memory stream be closed, because an image read from a
                // stream depends on that stream for its whole life.
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                string tmpSaveFileName = tmpInfo.FullName.Substring(0, tmpInfo.FullName.Length - 4) +
                    "_Page_" + (i + 1).ToString() + ".bmp";
                MemoryStream tmpMem = new MemoryStream();
                encoder.Save(tmpMem);
                Image tmpSrcImage = Image.FromStream(tmpMem);
                Image tmpImage = new Bitmap(tmpSrcImage);
                tmpSrcImage.Dispose();
                tmpMem.Close();
                returnList.Add(tmpImage);
            }
           
            doc.Close();
            return returnList;
           
        }
                
        /// <summary>
        /// OK needs no action, because completion is reported later by FAXSTATUS. ERROR shows a
        /// message box, and other values are ignored.
        /// </summary>
        private static void HandleResponseFaxRequest(string strResult)
        {
            if (strResult == "OK")
            {
                // nothing to do
            }
            else if(strResult == "ERROR")
            {
                MessageBox.Show(MultiLang.ml.ml_string(67, "Fehler beim Faxversand."),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void SetFaxPriceInGUI(decimal price, decimal pricePerPage, bool isPricePerMinute)
        {
            if(myPreviewFrm == null) return;
            myPreviewFrm.SetFaxPrice(price, pricePerPage, isPricePerMinute);
        }

        private static string GetClientID()
		{
            // The computer name identifies the client. On a thin client the user name is appended,
            // e.g. WS01-user1, so each user session on one machine gets its own ID.
            string returnValue = SystemInformation.ComputerName;
            if (CLClientSettings.GetInstance().IsThinClient)
                returnValue = returnValue + "-" + Environment.GetEnvironmentVariable("USERNAME");
            return returnValue;
		}

        /// <summary>
		/// SEARCH FOR BEST MATCHING NETWORK ADRESS (AREA OF IP ADRESSES)
		/// </summary>
		public static string SelectBestNWAdress(string ClientIPAdresses)
		{
			try
			{
				if (ClientIPAdresses == null || ClientIPAdresses == "")
					return "127.0.0.1";

				//get own network adresses as string[]
				ArrayList tmp_ClientNWAdresses = GetNetworkaddresses();

				//get possible PrintServers:
				//Split string by '|'
				string[] tmpArr = ClientIPAdresses.Split('|');

				
				if (tmp_ClientNWAdresses == null) return tmpArr[0];

				int BestAdressIndex = -1;

				//init at 4 - only the findings with 5 and more matches should be relevant 
				int MaxMatches = 4;

				//loop through client IP addresses
				for (int i = 0; i < tmp_ClientNWAdresses.Count; i++)
				{
				    string strClientNWAddress = tmp_ClientNWAdresses[i] as string;
				    if (strClientNWAddress == null || strClientNWAddress == "") continue;


				    //loop through server IP addresses               
				    for (int j = 0; j < tmpArr.Length; j++)
					{
                        //avoid null reference ex. for 1 printserver
						string myIPAdress = tmpArr[j].Trim();

                      

                        if (myIPAdress == "") continue;

                        if (GetMatchingCharactersCount(myIPAdress, strClientNWAddress) > MaxMatches)
                        {
                            MaxMatches = GetMatchingCharactersCount(myIPAdress, strClientNWAddress);
                        //set index of most matching pair
                            BestAdressIndex = j;
						}								
				    }
                }

				if (BestAdressIndex != -1)
					return tmpArr[BestAdressIndex];
				else
					return "127.0.0.1";
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "SelectBestNWAdress", CLLogwriter.LogFileType.ClientErrorLog);
					return "127.0.0.1";
			}
		}

        /// <summary>
		/// GET LIST OF OWN NETWORK ADDRESSES
		/// </summary>
		private static ArrayList GetNetworkaddresses()
		{
			// Returns the host's own addresses as strings, keeping only those that are not IPv6
			// and do not start with "0.". On a lookup error it returns null, and
			// SelectBestNWAdress then uses the first candidate.
			ArrayList retList = new ArrayList();
			try
			{
				//get own IP address.
				IPAddress[] myAddresses = Dns.GetHostEntry("").AddressList;

				CLLogwriter.getInstance().WriteLog("IPAdresses: " + myAddresses.Length.ToString(),
					"GetNetworkaddresses", CLLogwriter.LogFileType.ClientDebugLog);

				for (int i = 0; i < myAddresses.Length; i++)
				{
				    IPAddress tmpIP = myAddresses[i];
				    if (tmpIP != null && !tmpIP.IsIPv6LinkLocal && !tmpIP.IsIPv6Multicast &&
				        tmpIP.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6 && !tmpIP.ToString().StartsWith("0."))
				    {
				        retList.Add(tmpIP.ToString());
				    }
				}

				return retList;
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "GetNetworkaddresses", CLLogwriter.LogFileType.ClientErrorLog);
				return null;
			}
		}

        /// <summary>
        /// Calculates the amount of matching first characters of 2 strings
        /// </summary>
        /// <param name="String1">First string</param>
        /// <param name="String2">second string</param>
        /// <returns>Count of matching first characters</returns>
		private static int GetMatchingCharactersCount(string String1, string String2)
		{
			int ret = 0;
			for(int i = 0; i < String1.Length; i++)
			{
				if(String2.Length <= i || String1[i] != String2[i]) break;
				ret = i + 1;
			}
			return ret;
		}

        /// <summary>
        /// to test and establish the connection to the service
        /// </summary>
        /// <returns></returns>
		static bool InitializeConnectionToServer()
		{

            // Any previous service connection is closed and replaced by a new one with encryption
            // on and this class's handlers attached.
            if (CommToService != null)
            {
                CommToService.Close();                
            }
		   	CommToService = new ClientCommunication();
			CommToService.UseEncryption = true;

			CommToService.DataArrival += new DataArrivalEventHandler(CommToService_DataArrival);
			CommToService.DisConnect += new DisConnectEventHandler(CommToService_DisConnect);
			
			connectError = 0;
			// The non-short-circuit & calls TryConnectService on every pass. Up to 5 attempts are
			// made, one second apart; after the fifth failure connectError is 4 and the method
			// reports failure. A success resets connectError to 0, so the test below only ever
			// sees failures.
			while (!TryConnectService() & connectError < 4) 
			{
				connectError++;
				Thread.Sleep(1000);
			}

			if(connectError > 3)
			{
				MessageBox.Show(MultiLang.ml.ml_string(40, "Verbindung zum Service unterbrochen! Keine Druckvorschau möglich!"), 
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			return true;
		}
		
		
		static bool TryConnectService()
		{
		    if (PrinterPreviewData.ServiceIP == null || PrinterPreviewData.ServiceIP == "") ReadClientConfig();
		    // Rereads the configured address if it is missing, then connects on port 8961. On
		    // failure the attempted address is logged, or an empty string if none is known.
		    bool bTry = CommToService.Connect(PrinterPreviewData.ServiceIP, 8961);
		    if (bTry)
		    {
		        connectError = 0;
		        if (myPreviewFrm != null)
		            SetStateBarText(MultiLang.ml.ml_string(41, "Verbindung zum Service hergestellt"));
		    }
		    else
		    {
                string strIp = "";
                if (PrinterPreviewData.ServiceIP != null)
                    strIp = PrinterPreviewData.ServiceIP;
                CLLogwriter.getInstance().WriteLog("TryConnect failed - ServiceIP: " + strIp, "TryConnectService",
                    CLLogwriter.LogFileType.PrintPreviewLog);
		    }

		    return bTry;
		}

		private static void CommToService_DisConnect(object sender, DisConnectEventArgs e)
		{           
            // Reconnects after an unplanned drop with up to 6 attempts, 500 ms apart, showing each
            // failure with the service address. Application.DoEvents keeps the dialog responsive
            // while waiting. After the sixth failure connectError is 5 and the final failure text
            // is shown.
            if (!isCloseServerSocket)
            {
                connectError = 0;
                while (!TryConnectService() & connectError < 5)
                {
                    connectError++;
                    SetStateBarText(MultiLang.ml.ml_string(45, "Verbindungsversuch [X] zum Service fehlgeschlagen.").Replace("[X]", connectError.ToString())
                        + "(" + CLPrinterPreview.PrinterPreviewData.ServiceIP + ")");
                    Thread.Sleep(500);
                    Application.DoEvents();
                }

                if (connectError > 4)
                {
                    SetStateBarText(MultiLang.ml.ml_string(44, "Alle Verbindungsversuche zum Service fehlgeschlagen!"));
                }
            }             
		}

		private static void CommToPrintServer_DataArrival(object sender, DataArrivalEventArgs e)
		{
			string[] strDataArr = null; 

			// Parsed the same way as service messages; field 0 is the command.
			strDataArr = Regex.Split(e.Data, ServerCommunication.cTXTSep);

           

            CLLogwriter.getInstance().WriteLog(e.Data, "DataArrival PrintServer", CLLogwriter.LogFileType.PrintPreviewLog);

			switch(strDataArr[0])
			{
				case "HELLO. PLEASURE TO MEET YOU!": 

					string strSend = string.Empty;
					
                    // The V2008 greeting sends identity, EMF info, printer, copies, color flag,
                    // ClientID and login code. V2010 with an XPS file adds page range, orientation
                    // and duplex. V2010 in image mode uses another identity string, puts the page
                    // range first, and is only sent once preview images exist; otherwise no answer
                    // goes out.
                    switch(ProtocolVersion)
                    {
                        case ProtocolVersionEnum.V2008:
				            strSend = "HELLO. PLEASURE TO MEET YOU, TOO!" + ClientCommunication.cTXTSep +
								"I´M AN GALVITRO PRINTER PREVIEW." + ClientCommunication.cTXTSep + EmfFileInfo + ClientCommunication.cTXTSep +
								EmfPrinter + ClientCommunication.cTXTSep + 
								EmfCopies + ClientCommunication.cTXTSep + IsColorPrinting.ToString() + ClientCommunication.cTXTSep + ClientID + ClientCommunication.cTXTSep
                                + PayingLoginCode;
					        CommToPrintServer.SendData(strSend);					
					        break;

                        case ProtocolVersionEnum.V2010:
                            if (PrinterPreviewData.isXPSFile)
                            {
                                strSend = "HELLO. PLEASURE TO MEET YOU, TOO!" + ClientCommunication.cTXTSep +
                                "I´M AN GALVITRO PRINTER PREVIEW." + ClientCommunication.cTXTSep + EmfFileInfo + ClientCommunication.cTXTSep +
                                EmfPrinter + ClientCommunication.cTXTSep +
                                EmfCopies + ClientCommunication.cTXTSep + IsColorPrinting.ToString() + ClientCommunication.cTXTSep + ClientID + ClientCommunication.cTXTSep
                                + PayingLoginCode + ClientCommunication.cTXTSep + FromPage.ToString() + ClientCommunication.cTXTSep +
                                ToPage.ToString() + ClientCommunication.cTXTSep + IsLandscape.ToString()
                                + ClientCommunication.cTXTSep + PrintDuplex.ToString();
                                CommToPrintServer.SendData(strSend); 
                            }
                            else if (PreviewImages != null)
                            {
                                strSend = "HELLO. PLEASURE TO MEET YOU, TOO!" + ClientCommunication.cTXTSep +
                                "I´M AN GALVITRO PRINTER PREVIEW V2010." + ClientCommunication.cTXTSep + FromPage.ToString() + ClientCommunication.cTXTSep +
                                ToPage.ToString() + ClientCommunication.cTXTSep +
                                EmfPrinter + ClientCommunication.cTXTSep +
                                EmfCopies + ClientCommunication.cTXTSep + IsColorPrinting.ToString() + ClientCommunication.cTXTSep + ClientID + ClientCommunication.cTXTSep
                                + PayingLoginCode + ClientCommunication.cTXTSep + PrintDuplex.ToString();
                                CommToPrintServer.SendData(strSend); 
                            }
                            break;
                    }
					
					break;

				case "TRANSFERINFORMATION": 
					
					// Field 1 must be non-empty, field 2 is the transfer ID and field 3 the mode.
					// V2 sends raw bytes, either XPS pages or the EMF files. V2010 asks the print
					// server to print the stored job by PrintJobID. Any other mode sends the files
					// base64-encoded inside the message.
					if(strDataArr[1].Length > 0)
					{
                        //v2:
                        if (strDataArr.Length > 3 && strDataArr[3] == "V2")
                        {

                            //XPS
                            if (PrinterPreviewData.isXPSFile)
                            {
                                if (myPreviewFrm != null)
                                {
                                    // Releases the dialog's hold on the document before its pages
                                    // are extracted. FromPage and ToPage are passed one higher,
                                    // e.g. 0 and 2 become 1 and 3.
                                    myPreviewFrm.ClearDocumentUsings();
                                    SendXPSFileToPrintServer(myPreviewFrm.GetPageData(FromPage + 1, ToPage + 1), Environment.MachineName, strDataArr[2]);
                                }
                            }
                            //images
                            else
                            {
                                SendFilesV2ToPrintServer(CLFileTransfer.EmfPathList,
                                    Environment.MachineName, strDataArr[2]);
                            }
                        }
                        //base64
                        else if (strDataArr.Length > 3 && strDataArr[3] == "V2010")
                        {
                            //SIFPrintJobID was given --> protocol V2010
                            CommToPrintServer.SendData("REQUESTPRINT" + ClientCommunication.cTXTSep + strDataArr[2] +
                                    ClientCommunication.cTXTSep + PrintJobID);
                            //do not delete printjob because the printjob will be requested by SIFPrintService
                            PreventPrintJobDeletion = true;
                        }
                            //v1
                        else
                        {
                            SendFilesAsBase64ToPrintServer(CLFileTransfer.EmfPathList,
                                    Environment.MachineName, strDataArr[2]);
                        }
					}
					
					break;

				case "DATAERROR": 
					
					// Shown through the dialog's ShowMessageBox when the dialog exists, otherwise
					// as a standalone message box; CREDITERROR below follows the same rule.
					if(myPreviewFrm == null)
						MessageBox.Show(MultiLang.ml.ml_string(46, "Es ist ein Fehler bei der Datenübertragung zum PrintServer aufgetreten."),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					else
						myPreviewFrm.ShowMessageBox(MultiLang.ml.ml_string(46, "Es ist ein Fehler bei der Datenübertragung zum PrintServer aufgetreten."),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					
					break;

				case "PRINTING": 
					
					// The print server reports that it is printing, so the preview closes without
					// asking for confirmation.
					SetStateBarText(MultiLang.ml.ml_string(47, "Dateien werden ausgedruckt"));
					Thread.Sleep(10);
					if(myPreviewFrm != null)
					{                        
                        myPreviewFrm.SetDoNotAskForClose(true);
                        ClosePreviewDelegate tmpcloseDele = new ClosePreviewDelegate(myPreviewFrm.Close);
						myPreviewFrm.Invoke(tmpcloseDele);
					}					                    
					break;

				case "CREDITERROR":

					if(myPreviewFrm == null)
						MessageBox.Show(MultiLang.ml.ml_string(48, "Nicht genügend Guthaben vorhanden!"),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					else
						myPreviewFrm.ShowMessageBox(MultiLang.ml.ml_string(48, "Nicht genügend Guthaben vorhanden!"),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

					break;

				case "MESSAGE":
					
					SetStateBarText(GetMessage(strDataArr[1]));

					break;

                case "RESPONSEPREVIEWDATA":
                    // Field 1 is the serialized list of image lengths, and the images themselves
                    // arrive as the message's byte data.
                    HandleResponsePreviewData(strDataArr[1], e.ByteData);
                    break;
			}

		}

        /// <summary>
        /// Translates known status codes from the print server; any other text is shown as sent.
        /// </summary>
        private static string GetMessage(string text)
        {
            switch (text)
            {
                case "WAITFORTRANSFERINFO":
                    return MultiLang.ml.ml_string(59, "Warte auf Transferinfo ...");
                default: return text;
            }
        }

		/// <summary>
		/// Builds the connection only when none exists, making up to 11 attempts one second apart
		/// and counting each failure in the status bar. After the eleventh failure connectErrorPS
		/// is 10, the user is told, the OK button is disabled and false is returned. When a
		/// connection object already exists, it is closed in either protocol version and true is
		/// returned without reconnecting.
		/// </summary>
		public static bool InitializeConnectionToPrintServer(string printServerName)
		{
			if(CommToPrintServer == null)
			{
				CommToPrintServer = new ClientCommunication();
				CommToPrintServer.UseEncryption = true;

				CommToPrintServer.DataArrival += new DataArrivalEventHandler(CommToPrintServer_DataArrival);
				CommToPrintServer.DisConnect += new DisConnectEventHandler(CommToPrintServer_DisConnect);
				
				connectErrorPS = 0;
				while(!TryConnectToPrintServer(printServerName) & connectErrorPS < 10) 
				{
					connectErrorPS ++;
					SetStateBarText(MultiLang.ml.ml_string(49, "Verbindungsversuch [X] zu PrintServer fehlgeschlagen.").Replace("[X]", connectErrorPS.ToString()));
					Thread.Sleep(1000);	
				}

				if(connectErrorPS > 9)
				{
					MessageBox.Show(MultiLang.ml.ml_string(50, "Verbindung zum PrintServer unterbrochen."), 
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					SetStateBarText(MultiLang.ml.ml_string(50, "Verbindung zum PrintServer unterbrochen."));

					object[] arr = new object[1];
					arr[0] = false;
					if (myPreviewFrm != null)
					{
						CLFileTransfer.EnableOkButtonDelegate enableOkDele = new CLFileTransfer.EnableOkButtonDelegate(myPreviewFrm.EnableOkButton);
					    myPreviewFrm.Invoke(enableOkDele, arr);
					}
					return false; 
				}
			
			}

            else
            {
                ProtocolVersionEnum tmpProtocolVersion = ProtocolVersion;
                switch(tmpProtocolVersion)
                {
                    default: 
                        CommToPrintServer.Close();
                        break;

                    case ProtocolVersionEnum.V2010:
                        CommToPrintServer.Close();
                        break;
                }
                
            }
            
			return true;
		}

		private static bool TryConnectToPrintServer(string printServerName)
		{
            // Looks up the address for the given server name. If the list lacks a non-empty entry,
            // the single PrintServerIPs address is used; if that is empty too, an error is shown
            // and the connect is tried with an empty address. Connects on port 8963.
            string strIP = "";

            //check, if no printserver ip/name combination is availlable
            if (PrinterPreviewData.PrintServerIPsList == null ||
                PrinterPreviewData.PrintServerIPsList.Count == 0 ||
                !PrinterPreviewData.PrintServerIPsList.ContainsKey(printServerName) ||
                string.IsNullOrEmpty(PrinterPreviewData.PrintServerIPsList[printServerName]))
            {
                //the service sent a wrong printserver ip:
                if (String.IsNullOrEmpty(PrinterPreviewData.PrintServerIPs))
                {
                    MessageBox.Show(MultiLang.ml.ml_string(51, "Es ist ein Fehler aufgetreten."), Application.ProductName);
                }
                else strIP = PrinterPreviewData.PrintServerIPs;
            }
            else
            {
                strIP = PrinterPreviewData.PrintServerIPsList[printServerName];
            }
			bool bTry = CommToPrintServer.Connect(strIP, 8963);

			if(bTry)
			{
				connectErrorPS = 0;
				SetStateBarText(MultiLang.ml.ml_string(52, "Verbindung zum PrintServer hergestellt."));
			}
            else
            {
                CLLogwriter.getInstance().WriteLog("Connect to PrintServer failed - IP: " + strIP + ", Name: " + printServerName,
                    "TryConnectToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
            }

			return bTry;
		}

		private static void CommToPrintServer_DisConnect(object sender, DisConnectEventArgs e)
		{
			// Reconnects to the selected printer's print server with up to 6 attempts, 500 ms
			// apart, while pumping window messages. After the sixth failure the OK button is
			// enabled so the user can start over, whereas a failed first connect disables it.
			if (myPreviewFrm == null)
				return;
			connectErrorPS = 0;		
			while (!TryConnectToPrintServer(myPreviewFrm.GetPrintServerNameForSelectedPrinter()) & connectErrorPS < 5) 
			{
				connectErrorPS ++;
				SetStateBarText(MultiLang.ml.ml_string(49, "Verbindungsversuch [X] zu PrintServer fehlgeschlagen.").Replace("[X]", connectErrorPS.ToString()));
				Thread.Sleep(500);	
				Application.DoEvents();
			}

			if(connectErrorPS > 4)
			{
				SetStateBarText(MultiLang.ml.ml_string(50, "Verbindung zum PrintServer unterbrochen."));
				if (myPreviewFrm != null)
				{
					object[] arr = new object[1];
					arr[0] = true;
					try
					{
						CLFileTransfer.EnableOkButtonDelegate enableOkDele = new CLFileTransfer.EnableOkButtonDelegate(myPreviewFrm.EnableOkButton);
					    myPreviewFrm.Invoke(enableOkDele, arr);
					}
					catch{}
				}
			}

		}

        #region V1

		/// <summary>
		/// method to transfer files as base64 to the printservertransfer protocol
		/// </summary>
		/// <param name="filePaths">Array with paths of the printfiles</param>
		/// <param name="targetFolder">machinename</param>
        /// <param name="id">PrintJobID</param>
        private static void SendFilesAsBase64ToPrintServer(ArrayList filePaths, string targetFolder, string id)
		{
			try
			{
				bool zipped;
				// Message fields are FILETRANSFER, ZIPPED or UNZIPPED, machine name, base64
				// content, transfer ID and ClientID. The whole job travels inside the text
				// message, unlike the V2 and XPS variants.
				string fileContent = GetFilesAsBase64(filePaths, out zipped);

				string strSend = "FILETRANSFER" + ServerCommunication.cTXTSep;
				if(zipped)
					strSend += "ZIPPED" + ServerCommunication.cTXTSep;
				else
					strSend += "UNZIPPED" + ServerCommunication.cTXTSep;
				strSend += targetFolder + ServerCommunication.cTXTSep + fileContent + ServerCommunication.cTXTSep
                    + id + ServerCommunication.cTXTSep + ClientID;
                CLLogwriter.getInstance().WriteLog("Try to Send Data to PrintServer Length:" + strSend.Length.ToString(), "SendFilesAsBase64ToPrintServer",
                    CLLogwriter.LogFileType.PrintPreviewLog);
                if (CommToPrintServer != null)
                {
                    if (!CommToPrintServer.SendData(strSend))
                    {
                        CLLogwriter.getInstance().WriteLog("Send Failed", "SendFilesAsBase64ToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                }
                else CLLogwriter.getInstance().WriteLog("CommTOPrintServer Is null", "SendFilesAsBase64ToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "SendFilesAsBase64ToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
			}

		}
        /// <summary>
        /// XPS File Send Method
        /// </summary>
        /// <param name="XPSByteData"></param>
        /// <param name="MachineName"></param>
        /// <param name="id"></param>
        private static void SendXPSFileToPrintServer(byte[] XPSByteData, string MachineName, string id)
        {
            try
            {
                // Null data is logged and nothing is sent. The message keeps the FILETRANSFER
                // field layout with an empty content field, and the XPS bytes go separately
                // through SendByteData.
                if (XPSByteData != null)
                    CLLogwriter.getInstance().WriteLog("XPSByteDataLength:" + XPSByteData.Length.ToString(), "SendXPSFileToPrintServer",
                        CLLogwriter.LogFileType.PrintPreviewLog);
                else
                {
                    CLLogwriter.getInstance().WriteLog("XPSByteDataLength: NULL", "SendXPSFileToPrintServer",
                        CLLogwriter.LogFileType.PrintPreviewLog);
                    return;
                }

                string strSend = "XPSFILETRANSFER" + ServerCommunication.cTXTSep;
                strSend += "UNZIPPED" + ServerCommunication.cTXTSep;		
				strSend += MachineName + ServerCommunication.cTXTSep + ServerCommunication.cTXTSep + id + ServerCommunication.cTXTSep + ClientID;
                if (CommToPrintServer != null)
                {
                    if (!CommToPrintServer.SendByteData(strSend, XPSByteData))
                    {
                        CLLogwriter.getInstance().WriteLog("XPSSend Failed", "SendXPSFileToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                }
                else CLLogwriter.getInstance().WriteLog("CommTOPrintServer Is null", "SendXPSFileToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
            }
            catch (Exception ex)
            {
                CLLogwriter.getInstance().WriteLog(ex.Message, "SendXPSFileToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
            }
        }
        #endregion

        #region V2
        /// <summary>
        /// Superior method to transfer files to the old printtransfer protocol
        /// </summary>
        /// <param name="filePaths">Array of filepaths</param>
        /// <param name="targetFolder">just the machine name for identification of the files</param>
        private static void SendFilesV2ToPrintServer(ArrayList filePaths, string targetFolder, string id)
		{
			try
			{
				bool zipped;
				// Uses the same header as the base64 variant, but the content field is left empty.
				// The bytes, zipped or not, travel as the byte payload of SendByteData.
				byte[] fileContent = GetFilesAsByteArray(filePaths, out zipped);

				string strSend = "FILETRANSFER" + ServerCommunication.cTXTSep;
				if(zipped)
					strSend += "ZIPPED" + ServerCommunication.cTXTSep;
				else
					strSend += "UNZIPPED" + ServerCommunication.cTXTSep;
				strSend += targetFolder + ServerCommunication.cTXTSep + ServerCommunication.cTXTSep + id + ServerCommunication.cTXTSep + ClientID;
                CLLogwriter.getInstance().WriteLog("Try to Send Data to PrintServer Length:" + strSend.Length.ToString(), "SendFilesAsBase64ToPrintServer",
                    CLLogwriter.LogFileType.PrintPreviewLog);
				
				if (CommToPrintServer != null)
				{
					if (!CommToPrintServer.SendByteData(strSend, fileContent))
					{
						CLLogwriter.getInstance().WriteLog("Send Failed", "SendFilesAsBase64ToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
					}
				}
                else CLLogwriter.getInstance().WriteLog("CommTOPrintServer Is null", "SendFilesAsBase64ToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "SendFilesAsBase64ToPrintServer", CLLogwriter.LogFileType.PrintPreviewLog);
			}
		}
        #endregion
      
        /// <summary>
        /// compress the files in a MemoryStream if necessary
        /// </summary>
        /// <param name="filePaths">ArrayList of paths of the printfiles</param>
        /// <param name="zipped">true if compressionwas used</param>
        /// <returns>The binary data of the print files</returns>
		private static byte[] GetFilesAsByteArray(ArrayList filePaths, out bool zipped)
		{
			try
			{
				// A single file under 50000 bytes is sent raw; more files or a larger total are
				// zipped at level 1. Example: one 40000-byte file stays raw, but two 30000-byte
				// files (60000 total) are zipped. Missing files count 0 toward the size and are
				// skipped in the zip. Empty input or an error gives null with zipped false.
				zipped = false;
				if(filePaths == null || filePaths.Count == 0)
				{
					return null;
				}
				if(GetTotalFileSize(filePaths) < 50000 && filePaths.Count == 1)
				{
					return(GetFileByteArray(filePaths[0].ToString()));
				}
				else
				{
					zipped = true;
					MemoryStream responseStream = new MemoryStream();
					ZipOutputStream zip = new ZipOutputStream(responseStream);
                    //1 = best speed (less compression; on a fast internet connection the client is faster
                    //if using no compression
                    zip.SetLevel(1); 

					for(int i=0; i < filePaths.Count; ++i)
					{
					    string strFilePath = filePaths[i].ToString();
					    byte[] fileContent;
					    if (strFilePath != null && File.Exists(strFilePath))
					    {
					        fileContent = GetFileByteArray(strFilePath);
					        // Unless the INI setting keeps EMF, each page is converted to JPEG and
					        // its entry name changes to .jpg. Entries are named by their full
					        // path.
					        if (!CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniPrinterUseEMF))
					        {
					            fileContent = ConvertEMFToJPG(fileContent);
					            strFilePath = Path.GetDirectoryName(strFilePath) + "\\" + Path.GetFileNameWithoutExtension(strFilePath) + ".jpg";
					        }
					        ZipEntry zipEntry = new ZipEntry(strFilePath);
					        zip.PutNextEntry(zipEntry);
					        zip.Write(fileContent, 0, fileContent.Length);
					    }
					}
					// The result is read after Finish has written the zip directory and before
					// Close, which also closes the underlying memory stream.
					zip.Finish();
					responseStream.Position = 0;
					byte[] zipResult = new byte[responseStream.Length];
					responseStream.Read(zipResult, 0, zipResult.Length);
					zip.Close();

			
					return zipResult;
				}
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "GetFilesAsByteArray", CLLogwriter.LogFileType.PrintPreviewLog);
				zipped = false;
				return null;
			}
		}

        /// <summary>
        /// Redraws the image onto a white bitmap with the same pixel size and resolution and
        /// returns it JPEG-encoded. The white fill matters because JPEG has no transparency, so
        /// uncovered areas come out white.
        /// </summary>
        private static byte[] ConvertEMFToJPG(byte[] buffer)
        {
            MemoryStream tmpQuellStream = new MemoryStream(buffer);
            System.Drawing.Image oldImage = System.Drawing.Image.FromStream(tmpQuellStream);
            System.Drawing.Bitmap bm = new Bitmap(oldImage);
            bm.SetResolution(oldImage.HorizontalResolution, oldImage.VerticalResolution);
            Graphics gr = Graphics.FromImage(bm);
            gr.Clear(System.Drawing.Color.White);
            gr.DrawImage(oldImage, new System.Drawing.Point(0, 0));
            gr.Dispose();
            MemoryStream tmpMem = new MemoryStream();
            bm.Save(tmpMem, ImageFormat.Jpeg);
            bm.Dispose();
            byte[] newBuffer = new byte[tmpMem.Length];
            tmpMem.Position = 0;
            tmpMem.Read(newBuffer, 0, newBuffer.Length);
            tmpMem.Close();
            oldImage.Dispose();
            tmpQuellStream.Close();
            oldImage = null;
            return newBuffer;
        }

        /// <summary>
        /// compress the files in a MemoryStream if necessary
        /// </summary>
        /// <param name="filePaths">ArrayList of paths of the printfiles</param>
        /// <param name="zipped">true if compressionwas used</param>
        /// <returns>The base64 binary data of the print files</returns>
        private static string GetFilesAsBase64(ArrayList filePaths, out bool zipped)
		{
			// Applies the same size rule and zipping as GetFilesAsByteArray, without JPEG
			// conversion, and returns base64 text. Empty input or an error returns an empty string
			// with zipped false.
			try
			{
				zipped = false;
				if(filePaths == null || filePaths.Count == 0)
				{
					return "";
				}
				if(GetTotalFileSize(filePaths) < 50000 && filePaths.Count == 1)
				{
					return(Convert.ToBase64String(GetFileByteArray(filePaths[0].ToString())));
				}
				else
				{
					zipped = true;
					MemoryStream responseStream = new MemoryStream();
					ZipOutputStream zip = new ZipOutputStream(responseStream);
                    //1 = best speed
                    zip.SetLevel(1); 

					for(int i=0; i < filePaths.Count; ++i)
					{
					    string strFilePath = filePaths[i].ToString();
					    if (strFilePath != null && File.Exists(strFilePath))
					    {
					        byte[] fileContent = GetFileByteArray(strFilePath);
					        ZipEntry zipEntry = new ZipEntry(strFilePath);
					        zip.PutNextEntry(zipEntry);
					        zip.Write(fileContent, 0, fileContent.Length);
					    }                        
                    }
					zip.Finish();
					responseStream.Position = 0;
					byte[] zipResult = new byte[responseStream.Length];
					responseStream.Read(zipResult, 0, zipResult.Length);
					zip.Close();
					return Convert.ToBase64String(zipResult);
				}
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "GetFilesAsBase64", CLLogwriter.LogFileType.PrintPreviewLog);
				zipped = false;
				return "";
			}
		}

        /// <summary>
        /// Method to read data to a byarray from a path to file
        /// </summary>
        /// <param name="filePath">Path to printfile</param>
        /// <returns></returns>
		private static byte[] GetFileByteArray(string filePath)
		{
			// Reads the whole file in one Read call into a buffer of the file's length. Any error,
			// such as a missing file, is logged and gives null.
			try
			{
				FileInfo fi = new FileInfo(filePath);
				if(fi != null)
				{
					FileStream fs = new FileStream(filePath.ToString(), FileMode.Open);
					byte[] fileContent = new byte[fi.Length];
					fs.Read(fileContent, 0, fileContent.Length);
					fs.Close();
					return(fileContent);
				}
				else
				{
					return null;
				}
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "GetFileByteArray", CLLogwriter.LogFileType.PrintPreviewLog);
				return null;
			}
		}

        /// <summary>
        /// Method to calculate the total filesize of a ArrayList wih filepaths
        /// </summary>
        /// <param name="filePaths">ArrayList filepaths</param>
        /// <returns>Size in Byte</returns>
		private static long GetTotalFileSize(ArrayList filePaths)
		{
			// Sums the sizes of the paths that exist. Any exception makes the total 0, which then
			// counts as small in the 50000-byte test.
			try
			{
				long totalSize = 0;
				for(int i=0; i < filePaths.Count; ++i)
				{
				    string strFilePath = filePaths[i].ToString();
					if(strFilePath != null && File.Exists(strFilePath))
					{
						FileInfo fi = new FileInfo(strFilePath);
						totalSize += fi.Length;
					}
				}
				return totalSize;
			}
			catch(Exception ex)
			{
				CLLogwriter.getInstance().WriteLog(ex.Message, "GetTotalFileSize", CLLogwriter.LogFileType.PrintPreviewLog);
				return 0;
			}
		}

        /// <summary>
        /// Convert a string to a decimal value
        /// </summary>
        /// <param name="value">String with the price format</param>
        /// <returns>Decimal value of the string</returns>
        public static decimal ConvertStringToDecimal(string value)
        {
            // Accepts both comma and dot decimals by turning commas into dots and parsing
            // invariantly, so "1,50" gives 1.50. Thousands separators fail: "1.234,5" becomes
            // "1.234.5", which cannot be parsed, so 0 is returned, as for null or empty input.
            try
            {
                if (value == null || value == "") return 0;
                value = value.Replace(",", ".");
                return Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { return 0; }

        }

        /// <summary>
        /// Convert a decimal value to a string
        /// </summary>
        /// <param name="value">decimal</param>
        /// <returns>string value</returns>
        public static string ConvertDecimalToString(decimal value)
        {
            try
            {
                // Invariant formatting always uses a dot, so 1.5m gives "1.5".
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { return "0"; }
        }

        #region V2010

        /// <summary>
        /// Returns false without a print-server connection, otherwise the send result. The answer
        /// arrives as RESPONSEPREVIEWDATA.
        /// </summary>
        private static bool RequestPreviewDataFromPrintServer(string printJobID)
        {
            //if the connection wa not established before, do not send request
            if (CommToPrintServer == null) return false;
            return CommToPrintServer.SendData("REQUESTPREVIEWDATA" + ServerCommunication.cTXTSep + printJobID);
        }

        private static void HandleResponsePreviewData(string strPicLengths, byte[] picData)
        {
            // The flag is set before decoding, so it records that an answer arrived even if no
            // images could be read. The dialog then loads its page list from PreviewImages.
            PreviewDataReceived = true;
            int[] picLengths = CommonTCPFunctions.DeSerializeObject(strPicLengths) as int[];
            PreviewImages = GetImages(picData, picLengths);
            //Load the preview window with the receive preview data
            if (myPreviewFrm != null)
            {
                myPreviewFrm.LoadPageList();
                myPreviewFrm.FinishLoadPreviewData();
            }
        }

        

        /// <summary>
        /// Cuts the concatenated data into consecutive slices by the given lengths, so lengths
        /// [1200, 800] take bytes 0–1199 and 1200–1999. The offset advances before decoding, so a
        /// slice that fails to decode leaves a null entry while later slices stay aligned. The
        /// memory streams stay open because GDI+ images need their source stream.
        /// </summary>
        private static Image[] GetImages(byte[] picData, int[] picLengths)
        {
            if (picData == null)
            {
                CLLogwriter.getInstance().WriteLog("PicData is null.", "CLPrinterPreview.GetImages", 
                    CLLogwriter.LogFileType.PrintPreviewLog);
                return null;
            }

            if (picLengths == null)
            {
                CLLogwriter.getInstance().WriteLog("PicLengths is null.", "CLPrinterPreview.GetImages", 
                    CLLogwriter.LogFileType.PrintPreviewLog);
                return null;
            }

            Image[] retVal = new Image[picLengths.Length];
            int counter = 0;
            for (int i = 0; i < picLengths.Length; i++)
            {
                try
                {
                    byte[] tmpData = new byte[picLengths[i]];
                    Array.Copy(picData, counter, tmpData, 0, tmpData.Length);
                    counter += tmpData.Length;
                    
                    retVal[i] = System.Drawing.Image.FromStream(new MemoryStream(tmpData));                    
                }
                catch(Exception ex)
                {
                    CLLogwriter.getInstance().WriteLog(ex.Message, "CLPrinterPreview.GetImages", CLLogwriter.LogFileType.PrintPreviewLog);
                }

            }

            return retVal;

        }
        #endregion

    }
}
