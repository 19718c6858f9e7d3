using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using AdvancedTCPCommunication;
using ICSharpCode.SharpZipLib.Zip;
using ICService.DataTransferClasses;
using PrinterPreview;
using Xunit;

// The preview works on static state of CLPrinterPreview, and the jobs use the fixed ports 8961 / 8963 of the code:
// every test of this assembly is in this collection, so they run one after another.
[CollectionDefinition("PrinterPreview", DisableParallelization = true)]
public class PrinterPreviewCollection { }

[Collection("PrinterPreview")]
public class PrinterPreviewTests : IDisposable
{
    // as the service sends them (SENDPRINTERLIST): flat prices, and B/W-only tiers with 2 free pages on the lock screen
    const string LaserA = "Laser A<TYPESEP2>0.10<TYPESEP2>0.50<TYPESEP2>true<TYPESEP2>true<TYPESEP2>true<TYPESEP2><TYPESEP2>false<TYPESEP2>0<TYPESEP2>PS1<TYPESEP2>true<TYPESEP2>false";
    const string CopierB = "Copier B<TYPESEP2>0.10<TYPESEP2>-1<TYPESEP2>false<TYPESEP2>true<TYPESEP2>false<TYPESEP2>"
        + "1<TYPESEP>10<TYPESEP>0.10<TYPESEP>-1<TYPESEP><TYPESEPARR>11<TYPESEP>100<TYPESEP>0.05<TYPESEP>-1<TYPESEP><TYPESEPARR>"
        + "<TYPESEP2>true<TYPESEP2>2<TYPESEP2>PS1<TYPESEP2>false<TYPESEP2>false";

    static readonly string Sep = ServerCommunication.cTXTSep;
    readonly string dir = Path.Combine(Path.GetTempPath(), "pptest_" + Guid.NewGuid().ToString("N"));
    readonly List<Peer> peers = new List<Peer>();

    public PrinterPreviewTests()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Directory.CreateDirectory(dir);
        for (int i = 1; i <= 3; i++)
            using (Bitmap b = new Bitmap(60, 80))
            {
                b.SetResolution(96, 96);
                using (Graphics g = Graphics.FromImage(b)) { g.Clear(Color.White); g.FillRectangle(Brushes.Black, 10, 10 * i, 20, 10); }
                b.Save(Path.Combine(dir, "page" + i + ".jpg"), ImageFormat.Jpeg);
            }
    }

    public void Dispose()
    {
        // the program's links first, then the peers. Close raises DisConnect: as in PreviewFRM_Closed the preview is
        // gone (no reconnect to the print server), and isCloseServerSocket keeps the service's handler from reconnecting
        CLPrinterPreview.myPreviewFrm = null;
        CLPrinterPreview.isCloseServerSocket = true;
        CLPrinterPreview.CloseServerSocket();
        CLPrinterPreview.ClosePrintServerSocket();
        typeof(CLPrinterPreview).GetField("CommToService", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        CLPrinterPreview.CommToPrintServer = null;
        CLPrinterPreview.isCloseServerSocket = false;
        CLPrinterPreview.PayingLoginCode = CLPrinterPreview.ClientID = null;
        if (CLPrinterPreview.PaymentDialog != null) CLPrinterPreview.PaymentDialog.Dispose();
        CLPrinterPreview.PaymentDialog = null;
        peers.ForEach(p => p.Dispose());
        CLPrinterPreview.IsClientLocked = false;
        try { Directory.Delete(dir, true); } catch { }
    }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static object CallStatic(string name, params object[] args)
    {
        return typeof(CLPrinterPreview).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
    }

    /// <summary>The V2008 preview of the three pages, loaded as after SENDPRINTERLIST.</summary>
    PreviewFRM OpenPreview()
    {
        CLPrinterPreview.ProtocolVersion = CLPrinterPreview.ProtocolVersionEnum.V2008;
        CLPrinterPreview.PrinterPreviewData.EMFfolderUrl = dir;
        CLPrinterPreview.PrinterPreviewData.PrintServerIPs = "127.0.0.1";
        CLPrinterPreview.PrinterPreviewData.PrinterList = new ArrayList
        {
            PrinterCalculationStruct.GetDataFromString(LaserA),
            PrinterCalculationStruct.GetDataFromString(CopierB)
        };
        PreviewFRM.m_IsLoaded = false;
        PreviewFRM frm = new PreviewFRM(1);
        frm.LoadPreviewData();
        return frm;
    }

    static void SelectPrinter(PreviewFRM frm, string name)
    {
        ComboBox cbo = Field<ComboBox>(frm, "cboPrinter");
        foreach (object item in cbo.Items)
            if (item.ToString().StartsWith(name))
                cbo.SelectedItem = item;
    }

    [Fact]
    public void Preview_PricesPagesTimesCopies_FlatAndColour()
    {
        using (PreviewFRM frm = OpenPreview())
        {
            SelectPrinter(frm, "Laser A");
            Assert.Equal("3", Field<TextBox>(frm, "txtPages").Text);
            Assert.Equal("0.30", Field<TextBox>(frm, "txtPricePrint").Text);

            Field<NumericUpDown>(frm, "nExemplar").Value = 2;
            Field<RadioButton>(frm, "rdPrintColor").Checked = true;
            Assert.Equal("6", Field<TextBox>(frm, "txtPages").Text);
            Assert.Equal("0.50", Field<TextBox>(frm, "txtPricePage").Text);
            Assert.Equal("3.00", Field<TextBox>(frm, "txtPricePrint").Text);
        }
    }

    [Fact]
    public void Preview_PricesOnlyPagesThatExist_WhenTheRangeEndsBeyondThem()
    {
        using (PreviewFRM frm = OpenPreview())
        {
            SelectPrinter(frm, "Laser A");
            Field<RadioButton>(frm, "rdPrintOnlyPage").Checked = true;
            Field<TextBox>(frm, "txtPrintPageFrom").Text = "";
            Field<TextBox>(frm, "txtPrintPageTo").Text = "9";
            Field<TextBox>(frm, "txtPrintPageFrom").Text = "0";
            Assert.Equal("3", Field<TextBox>(frm, "txtPages").Text);
            Assert.Equal("0.30", Field<TextBox>(frm, "txtPricePrint").Text);
        }
    }

    [Fact]
    public void Preview_UsesTheTierOfThePageCount_AndOffersNoColourAtMinusOne()
    {
        using (PreviewFRM frm = OpenPreview())
        {
            SelectPrinter(frm, "Copier B");
            Assert.Equal("PS1", frm.GetPrintServerNameForSelectedPrinter());  // the print server the job goes to
            Assert.Equal("0.10", Field<TextBox>(frm, "txtPricePage").Text);
            Assert.False(Field<RadioButton>(frm, "rdPrintColor").Enabled);

            Field<NumericUpDown>(frm, "nExemplar").Value = 4;     // 12 pages: tier 11-100
            Assert.Equal("0.05", Field<TextBox>(frm, "txtPricePage").Text);
            Assert.Equal("0.60", Field<TextBox>(frm, "txtPricePrint").Text);
        }
    }

    [Fact]
    public void Preview_TakesTheFreePagesOffOnTheLockScreen()
    {
        CLPrinterPreview.IsClientLocked = true;
        using (PreviewFRM frm = OpenPreview())
        {
            SelectPrinter(frm, "Copier B");                      // 3 pages, 2 free
            Assert.Equal("2", Field<TextBox>(frm, "txtFreePrintsCount").Text);
            Assert.Equal("0.10", Field<TextBox>(frm, "txtPricePrint").Text);
        }
    }

    [Fact]
    public void PreviewDataFromThePrintServer_IsSplitIntoPages()
    {
        byte[] p1 = File.ReadAllBytes(Path.Combine(dir, "page1.jpg")), p2 = File.ReadAllBytes(Path.Combine(dir, "page2.jpg"));
        byte[] all = new byte[p1.Length + p2.Length];
        p1.CopyTo(all, 0);
        p2.CopyTo(all, p1.Length);
        CallStatic("HandleResponsePreviewData", CommonTCPFunctions.SerializeObject(new[] { p1.Length, p2.Length }), all);
        Assert.True(CLPrinterPreview.PreviewDataReceived);
        Assert.Equal(2, CLPrinterPreview.PreviewImages.Length);
        Assert.Equal(60, CLPrinterPreview.PreviewImages[1].Width);
    }

    /// <summary>A peer on the project's TCP server (018) in place of the service or the print server: it greets as they
    /// do, keeps what arrives and answers by the test's rule.</summary>
    sealed class Peer : IDisposable
    {
        readonly ServerCommunication server = new ServerCommunication { UseEncryption = true };
        readonly List<DataArrivalEventArgs> received = new List<DataArrivalEventArgs>();

        public Peer(int port, Func<string[], string> answer)
        {
            server.Connect += (s, e) => server.SendData(e.ClientSocket, "HELLO. PLEASURE TO MEET YOU!");
            server.DataArrival += (s, e) =>
            {
                lock (received) received.Add(e);
                string a = answer(Fields(e));
                if (a != null) server.SendData(e.DataSocket, a);
            };
            server.ListenOnPort(port);
        }

        public int Count { get { lock (received) return received.Count; } }

        public DataArrivalEventArgs WaitFor(string command)
        {
            for (int i = 0; i < 200; i++, Thread.Sleep(100))
                lock (received)
                    foreach (DataArrivalEventArgs e in received)
                        if (Fields(e)[0] == command) return e;
            throw new TimeoutException(command);
        }

        public void Dispose() { server.CloseSockets(); }
    }

    static string[] Fields(DataArrivalEventArgs e) { return Regex.Split(e.Data, Regex.Escape(Sep)); }

    Peer Listen(int port, Func<string[], string> answer)
    {
        Peer p = new Peer(port, answer);
        peers.Add(p);
        return p;
    }

    /// <summary>The print server: asks for the job as V2 and takes the file.</summary>
    Peer ListenAsPrintServer()
    {
        return Listen(8963, d => d[0] == "HELLO. PLEASURE TO MEET YOU, TOO!" ? "TRANSFERINFORMATION" + Sep + "READY" + Sep + "7" + Sep + "V2"
            : d[0] == "FILETRANSFER" ? "PRINTING" : null);
    }

    /// <summary>The V2008 preview with Laser A chosen (3 pages, 0.30); the pages carry a dpi, as spooled JPGs do.</summary>
    PreviewFRM ChooseLaserA()
    {
        foreach (string jpg in Directory.GetFiles(dir, "*.jpg"))
        {
            byte[] b = File.ReadAllBytes(jpg);
            b[13] = 1; b[14] = 0; b[15] = 96; b[16] = 0; b[17] = 96;     // JFIF density: 96 dpi
            File.WriteAllBytes(jpg, b);
        }
        CLPrinterPreview.PrinterPreviewData.ServiceIP = "127.0.0.1";
        CLPrinterPreview.ClientID = "PC1";
        PreviewFRM frm = OpenPreview();
        SelectPrinter(frm, "Laser A");
        return frm;
    }

    static int JpgEntries(byte[] zip)
    {
        int entries = 0;
        using (ZipInputStream zin = new ZipInputStream(new MemoryStream(zip)))
            for (ZipEntry e; (e = zin.GetNextEntry()) != null; entries++)
                Assert.EndsWith(".jpg", e.Name);
        return entries;
    }

    [Fact]
    public void OkWithCredit_SendsTheZippedPagesToThePrintServer()
    {
        Peer service = Listen(8961, d => d[0] == "REQUESTPRINTERPREVIEWCHECKCREDIT" ? "RESPONSEPRINTERPREVIEWCHECKCREDIT" + Sep + "OK" : null);
        Peer printServer = ListenAsPrintServer();
        using (PreviewFRM frm = ChooseLaserA())
        {
            typeof(PreviewFRM).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { null, EventArgs.Empty });
            string[] credit = Fields(service.WaitFor("REQUESTPRINTERPREVIEWCHECKCREDIT"));
            Assert.Equal(new[] { "0.30", "PC1" }, new[] { credit[1], credit[2] });

            // V2008: page sizes | printer | copies | colour | client | login code
            string[] hello = Fields(printServer.WaitFor("HELLO. PLEASURE TO MEET YOU, TOO!"));
            Assert.Equal(new[] { "Laser A", "1", "False", "PC1" }, new[] { hello[3], hello[4], hello[5], hello[6] });
            DataArrivalEventArgs file = printServer.WaitFor("FILETRANSFER");
            Assert.Equal("ZIPPED", Fields(file)[1]);
            Assert.Equal("7", Fields(file)[4]);
            Assert.Equal(3, JpgEntries(file.ByteData));
        }
    }

    /// <summary>Waits for the message box the program shows (Mono's MessageBoxForm), closes it and returns its text.</summary>
    static string CloseMessageBox()
    {
        for (int i = 0; i < 200; i++, Thread.Sleep(100))
            try
            {
                foreach (Form f in new ArrayList(Application.OpenForms))
                    if (f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated)
                    {
                        f.BeginInvoke(new MethodInvoker(f.Close));
                        return (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    }
            }
            catch (InvalidOperationException) { }     // the list changed meanwhile
        return null;
    }

    /// <summary>Waits for the payment dialog the program opens (CLPrinterPreview.ShowPaymentDialog), enters the code and
    /// presses its OK.</summary>
    static void EnterLoginCode(string code)
    {
        for (int i = 0; i < 200; i++, Thread.Sleep(100))
        {
            CLPaymentDialog dlg = CLPrinterPreview.PaymentDialog;
            if (dlg != null && dlg.Visible && dlg.IsHandleCreated)
            {
                dlg.Invoke(new MethodInvoker(() => { Field<TextBox>(dlg, "txtLoginCode").Text = code; Field<Button>(dlg, "btnOK").PerformClick(); }));
                return;
            }
        }
        throw new TimeoutException("payment dialog");
    }

    [Fact]
    public void PaymentRequired_AWrongCodeShowsTheServiceError_ARightCodePaysAndTheJobGoesOn()
    {
        Peer service = Listen(8961, d => d[0] == "REQUESTPRINTERPREVIEWCHECKCREDIT"
                ? "RESPONSEPRINTERPREVIEWCHECKCREDIT" + Sep + "PAYMENTREQUIRED" + Sep + d[1]
            : d[0] == "SENDPAYMENT" ? "RESPONSESENDPAYMENTRESULT" + Sep + (d[1] == "4711" ? "OK" : "ERROR" + Sep + "Login-Code " + d[1] + " unbekannt.")
            : null);
        Peer printServer = ListenAsPrintServer();
        // the preview runs as the program runs it (Application.Run on its UI thread); OK is clicked once it is shown
        PreviewFRM frm = null;
        Thread ui = new Thread(() =>
        {
            frm = ChooseLaserA();
            frm.Shown += (s, e) => Field<Button>(frm, "btnOK").PerformClick();
            Application.Run(frm);
        });
        ui.Start();

        EnterLoginCode("1234");
        Assert.Equal("Login-Code 1234 unbekannt.", CloseMessageBox());
        string[] payment = Fields(service.WaitFor("SENDPAYMENT"));
        Assert.Equal(new[] { "1234", "0.30", "PC1" }, new[] { payment[1], payment[2], payment[3] });
        Assert.Null(CLPrinterPreview.PayingLoginCode);
        Assert.Equal(0, printServer.Count);

        frm.Invoke(new MethodInvoker(Field<Button>(frm, "btnOK").PerformClick));     // OK again: the dialog opens again
        EnterLoginCode("4711");
        string[] hello = Fields(printServer.WaitFor("HELLO. PLEASURE TO MEET YOU, TOO!"));
        Assert.Equal("4711", hello[7]);                                   // the paying login code goes with the job
        Assert.Equal(3, JpgEntries(printServer.WaitFor("FILETRANSFER").ByteData));
        Assert.True(ui.Join(TimeSpan.FromSeconds(20)));                   // PRINTING closes the preview
    }
}
