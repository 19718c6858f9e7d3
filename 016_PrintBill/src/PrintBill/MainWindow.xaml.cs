using GalviTro.CommonDllForDotNet.ObjectManager.Communication;
using DalvaRia;
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace PrintBill
{
    /// <summary>
    /// The print-bill window for an XPS job (SHOWXPS): &lt;base&gt;.new is the XPS file, &lt;base&gt;.info the
    /// base64 DEVMODE. It counts the pages, asks the service for the price, checks the credit and then
    /// prints the file through the XPS print API (the print hook is off for this process).
    /// </summary>
    public partial class MainWindow : Window
    {
        private delegate void StandardDelegate_Str1(string data);

        private string mFileName = "";
        private AnalyseDocumentResult AnalyseDocumentResult;

        public MainWindow(string fileName, bool isUnEncodesFileName)
        {
            mFileName = isUnEncodesFileName ? fileName : HelperClasses.ConvertBase64StringToString(fileName);

            InitializeComponent();
            Title = Properties.Resources.Druckvorschau;
            btnStartPrinting.IsEnabled = false;
            UpdateDocumentInfo(null);
            Tools.DisablePrintHook();
            ObjMngCommunication.Instance.Action += Instance_Action;
            ObjMngCommunication.Instance.ConnectToServiceThreaded();
            Topmost = true;
        }

        private void Instance_Action(object sender, ActionEventArgs e)
        {
            switch (e.ActionType)
            {
                case ActionEventArgs.ActionTypeEnum.PrinterFeaturesReceived:
                    Dispatcher.BeginInvoke(new Action(AnalyseDocument));
                    break;
                case ActionEventArgs.ActionTypeEnum.CreditChecked:
                    Dispatcher.BeginInvoke(new StandardDelegate_Str1(HandleCheckCreditResult), e.Data1);
                    break;
                case ActionEventArgs.ActionTypeEnum.PrintPrice:
                    Dispatcher.BeginInvoke(new Action(delegate
                    {
                        if (AnalyseDocumentResult == null)
                            return;
                        AnalyseDocumentResult.Price = HelperClasses.ConvertStringToDecimal(e.Data1);
                        if (!string.IsNullOrEmpty(e.Data2))
                            AnalyseDocumentResult.SupportsColor = Convert.ToBoolean(e.Data2);
                        UpdateDocumentInfo(AnalyseDocumentResult);
                    }));
                    break;
            }
        }

        private async void AnalyseDocument()
        {
            try
            {
                AnalyseDocumentResult = await AnalyseXPS.AnalyseXPSFile(mFileName + ".new", mFileName + ".info", this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            UpdateDocumentInfo(AnalyseDocumentResult);
        }

        private void UpdateDocumentInfo(AnalyseDocumentResult data)
        {
            if (data == null)
            {
                lblPrinterName.Content = "";
                lblTotalPageCount.Content = Properties.Resources.Total;
                lblColorPageCount.Content = string.Format(Properties.Resources.Color_Count_0, "-");
                lblBlackWhitePageCount.Content = string.Format(Properties.Resources.Black_White_Count_0, "-");
                lblPageSize.Content = string.Format(Properties.Resources.Pagesize_0, "-");
                lblPrice.Content = string.Format(Properties.Resources.Preis_data_Price_ToString, "-");
                return;
            }

            if (data.SupportsColor == false)
            {
                data.MonocromCount = data.MonocromCount + data.ColorCount;
                data.ColorCount = 0;
            }
            lblPrinterName.Content = data.PrinterName;
            lblTotalPageCount.Content = string.Format(Properties.Resources.Total_0, (data.ColorCount + data.MonocromCount));
            lblColorPageCount.Content = string.Format(Properties.Resources.Color_Count_0, data.ColorCount);
            lblBlackWhitePageCount.Content = string.Format(Properties.Resources.Black_White_Count_0, data.MonocromCount);
            lblPageSize.Content = string.Format(Properties.Resources.Pagesize_0, data.PageSizeName.ToString());
            lblPrice.Content = string.Format(Properties.Resources.Preis_data_Price_ToString, data.Price.ToString("0.00"));
            pgBarAnalyse.Visibility = Visibility.Collapsed;
            btnStartPrinting.IsEnabled = true;
        }

        private void btnStartPrinting_Click(object sender, RoutedEventArgs e)
        {
            if (AnalyseDocumentResult == null)
                return;

            ObjMngCommunication.Instance.CheckCreditAndAccountPrinting(AnalyseDocumentResult.PrinterName, AnalyseDocumentResult.ColorCount,
                AnalyseDocumentResult.MonocromCount, AnalyseDocumentResult.PageSizeName.ToString());
        }

        private void HandleCheckCreditResult(string result)
        {
            if (result == "OK")
            {
                StartPrinting();
                Close();
                return;
            }

            if (result == "NOCREDIT")
            {
                MessageBox.Show(Properties.Resources.Ihr_Guthaben_reicht_nicht_für_,
                            Tools.GetProductName(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void StartPrinting()
        {
            IXpsPrintJob job;
            IXpsPrintJobStream documentStream;
            IXpsPrintJobStream printTicketStream;

            int result = NativeMethods.StartXpsPrintJob(AnalyseDocumentResult.PrinterName, Tools.GetProductName(), null, IntPtr.Zero,
                new SafeWaitHandle(IntPtr.Zero, false), null, 0, out job, out documentStream, out printTicketStream);
            Marshal.ThrowExceptionForHR(result);

            byte[] data = File.ReadAllBytes(mFileName + ".new");
            uint written;
            documentStream.Write(data, (uint)data.Length, out written);
            documentStream.Close();
            printTicketStream.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ObjMngCommunication.Instance.Action -= Instance_Action;
            foreach (string extension in new string[] { ".new", ".info", ".port" })
            {
                if (File.Exists(mFileName + extension))
                    File.Delete(mFileName + extension);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
