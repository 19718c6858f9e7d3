using AdvancedTCPCommunication;
using GalviTro.CommonDllForDotNet.ObjectManager.Communication;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace PrintBill
{
    /// <summary>
    /// The link to the client service (TCP 8961; its address is the first line of ClientSet.ini, as
    /// PrinterPreview reads it). Fields are joined by ClientCommunication.cTXTSep:
    /// S HELLO. PLEASURE TO MEET YOU! -> C HELLO. PLEASURE TO MEET YOU, TOO! | I´M AN GALVITRO PRINTBILL. | ClientID,
    ///   then C REQUESTPROFESSIONALPRINTERFEATURES | ClientID
    ///   -> S RESPONSEPROFESSIONALPRINTERFEATURES | base64 List of price records | old b/w count | old colour count
    /// C REQUESTPROFESSIONALPRINTPRICE | printer | colour pages | b/w pages | page size | duplex | copies | ClientID
    ///   -> S RESPONSEPROFESSIONALPRINTPRICE | price | printer prints colour (True/False)
    /// C REQUESTPROFESSIONALCHECKCREDIT | printer | colour pages | b/w pages | page size | ClientID
    ///   -> S RESPONSEPROFESSIONALCHECKCREDIT | OK or NOCREDIT (OK books the amount)
    /// Each answer is handed on by the Action event.
    /// </summary>
    public class ObjMngCommunication
    {
        private static readonly object padlock = new object();
        private static ObjMngCommunication instance;
        private readonly object connectLock = new object();

        private ClientCommunication CommToService;

        public event EventHandler<ActionEventArgs> Action;

        public static ObjMngCommunication Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new ObjMngCommunication();
                    }
                    return instance;
                }
            }
        }

        public string ClientID
        {
            get { return Environment.MachineName; }
        }

        public void ConnectToServiceThreaded()
        {
            Thread connectThread = new Thread(new ThreadStart(delegate { Connect(); }));
            connectThread.IsBackground = true;
            connectThread.Start();
        }

        public bool Connect()
        {
            lock (connectLock)
            {
                if (CommToService != null)
                {
                    CommToService.Close();
                }
                CommToService = new ClientCommunication();
                CommToService.UseEncryption = true;
                CommToService.DataArrival += new DataArrivalEventHandler(CommToService_DataArrival);

                for (int tries = 0; tries < 4; tries++)
                {
                    if (CommToService.Connect(ReadServiceIP(), 8961))
                    {
                        return true;
                    }
                    Thread.Sleep(1000);
                }
                Logwriter.getInstance().WriteLog("No connection to the service", "Connect", Logwriter.LogFileType.DebugLog);
                return false;
            }
        }

        private string ReadServiceIP()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + "\\Example Vendor\\GalviTro 2008 Client" + "\\ClientSet.ini", true))
                {
                    return reader.ReadLine();
                }
            }
            catch (Exception ex)
            {
                Logwriter.getInstance().WriteLog(ex.Message, "ReadServiceIP", Logwriter.LogFileType.DebugLog);
                return null;
            }
        }

        public void RequestProfessionalPrintPreviewPrice(AnalyseDocumentResult result)
        {
            if (result == null)
                return;
            Send("REQUESTPROFESSIONALPRINTPRICE", result.PrinterName, result.ColorCount.ToString(), result.MonocromCount.ToString(),
                result.PageSizeName.ToString(), result.Duplex.ToString(), result.CopyCount.ToString(), ClientID);
        }

        public void CheckCreditAndAccountPrinting(string printerName, int colorCount, int monocromCount, string pageSize)
        {
            Send("REQUESTPROFESSIONALCHECKCREDIT", printerName, colorCount.ToString(), monocromCount.ToString(), pageSize, ClientID);
        }

        private bool Send(params string[] fields)
        {
            ClientCommunication comm = CommToService;
            if (comm == null)
                return false;
            return comm.SendData(string.Join(ClientCommunication.cTXTSep, fields));
        }

        private void CommToService_DataArrival(object sender, DataArrivalEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data))
                return;
            string[] data = Regex.Split(e.Data, Regex.Escape(ClientCommunication.cTXTSep));

            switch (data[0])
            {
                case "HELLO. PLEASURE TO MEET YOU!":
                    Send("HELLO. PLEASURE TO MEET YOU, TOO!", "I´M AN GALVITRO PRINTBILL.", ClientID);
                    Send("REQUESTPROFESSIONALPRINTERFEATURES", ClientID);
                    break;
                case "RESPONSEPROFESSIONALPRINTERFEATURES":
                    RaiseAction(ActionEventArgs.ActionTypeEnum.PrinterFeaturesReceived, data);
                    break;
                case "RESPONSEPROFESSIONALPRINTPRICE":
                    RaiseAction(ActionEventArgs.ActionTypeEnum.PrintPrice, data);
                    break;
                case "RESPONSEPROFESSIONALCHECKCREDIT":
                    RaiseAction(ActionEventArgs.ActionTypeEnum.CreditChecked, data);
                    break;
            }
        }

        private void RaiseAction(ActionEventArgs.ActionTypeEnum actionType, string[] data)
        {
            EventHandler<ActionEventArgs> handler = Action;
            if (handler != null)
            {
                handler(this, new ActionEventArgs(actionType, data.Length > 1 ? data[1] : null,
                    data.Length > 2 ? data[2] : null, data.Length > 3 ? data[3] : null));
            }
        }
    }
}
