using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AdvancedTCPCommunication;
using ICSharpCode.SharpZipLib.Zip;
using ICService.DataTransferClasses;
using PrinterPreview;
using Xunit;

// The preview works on static state of CLPrinterPreview, so the tests run one after another.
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

    readonly string dir = Path.Combine(Path.GetTempPath(), "pptest_" + Guid.NewGuid().ToString("N"));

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
                b.Save(Path.Combine(dir, "page" + i + ".png"), ImageFormat.Png);   // keeps its dpi under libgdiplus
            }
    }

    public void Dispose()
    {
        CLPrinterPreview.IsClientLocked = false;
        CLPrinterPreview.myPreviewFrm = null;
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
    public void PrinterListFromTheService_IsParsedWithTiersAndNotOfferedModes()
    {
        PrinterCalculationStruct p = PrinterCalculationStruct.GetDataFromString(CopierB);
        Assert.Equal("Copier B", p.PrinterName);
        Assert.Equal(-1m, p.PagePriceColor);
        Assert.Equal(2, p.BlockPriceList.Count);
        Assert.Equal(11, p.BlockPriceList[1].From);
        Assert.Equal(0.05m, p.BlockPriceList[1].Price);
        Assert.True(p.FreePrintingOnLockScreen);
        Assert.Equal(2, p.FreePrintingOnLockScreenPageCount);
        Assert.Equal("PS1", p.PrintServerName);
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
    public void Preview_UsesTheTierOfThePageCount_AndOffersNoColourAtMinusOne()
    {
        using (PreviewFRM frm = OpenPreview())
        {
            SelectPrinter(frm, "Copier B");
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
    public void PagesForThePrintServer_AreZippedAsJpg()
    {
        ArrayList pages = new ArrayList(Directory.GetFiles(dir, "*.png"));
        object[] args = { pages, false };
        byte[] zip = (byte[])typeof(CLPrinterPreview).GetMethod("GetFilesAsByteArray", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        Assert.True((bool)args[1]);
        int entries = 0;
        using (ZipInputStream zin = new ZipInputStream(new MemoryStream(zip)))
            for (ZipEntry e; (e = zin.GetNextEntry()) != null; entries++)
                Assert.EndsWith(".jpg", e.Name);
        Assert.Equal(3, entries);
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
}
