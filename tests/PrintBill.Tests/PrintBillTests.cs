using GalviTro.CommonObjects;
using PrintBill.Classes;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace PrintBill.Tests
{
    // PrintBill reads Settings.ini relative to the working directory '/', so the tests of this class run one after another.
    public class PrintBillTests : IDisposable
    {
        private const string Mono = "0 0 0 setrgbcolor 100 100 200 200 rectfill";
        private const string Red = "1 0 0 setrgbcolor 100 100 200 200 rectfill";
        // equal cyan, magenta and yellow, and some black beside it
        private const string GreyMix = "0.3 0.3 0.3 0 setcmykcolor 100 100 200 200 rectfill 0 0 0 1 setcmykcolor 400 400 50 50 rectfill";

        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "printbill-" + Guid.NewGuid().ToString("N"));
        // "<app folder>\Settings.ini": one file name on Linux, the file in the app folder with MONO_IOMAP=all
        private readonly string[] mSettingsFiles;

        public PrintBillTests()
        {
            Directory.CreateDirectory(mFolder);
            Environment.CurrentDirectory = "/";
            string appPath = "/" + Path.GetDirectoryName(typeof(PSAnalyser).Assembly.GetName().CodeBase).Substring(6);
            mSettingsFiles = new string[] { appPath + "\\Settings.ini", Path.Combine(appPath, "Settings.ini") };
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
            foreach (string settingsFile in mSettingsFiles)
                File.Delete(settingsFile);
            ResetSettingsCache();
        }

        private static void ResetSettingsCache()
        {
            typeof(PSAnalyser).Assembly.GetType("PrintBill.CLReadSettings").GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // a spool file as Windows writes it (CRLF lines): header, %!PS, setup, then one page per drawing
        private string MakeJob(string header, string setup, bool pageBoundingBox, int width, int height, params string[] pages)
        {
            StringBuilder ps = new StringBuilder(header + "%!PS-Adobe-3.0\r\n%%EndComments\r\n" + setup);
            ps.Append("<< /PageSize[" + width + " " + height + "] >> setpagedevice\r\n");
            for (int i = 0; i < pages.Length; i++)
            {
                ps.Append("%%Page: " + (i + 1) + " " + (i + 1) + "\r\n");
                if (pageBoundingBox)
                    ps.Append("%%PageBoundingBox: 0 0 " + width + " " + height + "\r\n");
                ps.Append(pages[i] + " showpage\r\n");
            }
            string fileName = Path.Combine(mFolder, Guid.NewGuid().ToString() + ".ps");
            File.WriteAllText(fileName, ps.Append("%%EOF\r\n").ToString(), Encoding.ASCII);
            return fileName;
        }

        private static AnalyseDocumentResult Analyse(string psFile)
        {
            return AnalysePS.AnalysePSFile(psFile, psFile + ".info", psFile + ".port", null).Result;
        }

        [Fact]
        public void AnalysePSFile_CountsColourAndMonoPagesOfAllCopies()
        {
            string job = MakeJob("", "<< /NumCopies 2 >> setpagedevice\r\n", true, 842, 1191, Mono, Red, "0 0 1 setrgbcolor 100 100 200 200 rectfill");

            AnalyseDocumentResult result = Analyse(job);

            Assert.Equal(2, result.CopyCount);
            Assert.Equal(2, result.MonocromCount);
            Assert.Equal(4, result.ColorCount);
            Assert.Equal("ISOA3", result.PageSizeName.ToString());
            Assert.True(result.SupportsColor);
        }

        [Theory]
        [InlineData("UseSpecialColorDetection=1", 2, 0)]
        [InlineData("UseSpecialColorDetection=0", 1, 1)]
        public void ColourRule_EqualCyanMagentaYellowIsGreyOnlyWithSpecialColorDetection(string setting, int mono, int colour)
        {
            foreach (string settingsFile in mSettingsFiles)
                File.WriteAllText(settingsFile, setting + "\r\n");
            ResetSettingsCache();
            string job = MakeJob("", "", true, 595, 842, Mono, GreyMix);

            AnalyseDocumentResult result = Analyse(job);

            Assert.Equal(mono, result.MonocromCount);
            Assert.Equal(colour, result.ColorCount);
        }

        [Theory]
        // IPP XML before %!PS: copies, colour mode and size (in microns) win over the PostScript
        [InlineData("%<ipp><copies syntax=\"integer\">3</copies><color-effects-type syntax=\"keyword\">monochrome-grayscale</color-effects-type>"
            + "<x-dimension syntax=\"integer\">29700</x-dimension><y-dimension syntax=\"integer\">42000</y-dimension></ipp>\r\n", "", true, 595, 842, 3, false, "ISOA3")]
        // PJL job header: copies from QTY
        [InlineData("\u001b%-12345X@PJL SET QTY = 4\r\n@PJL ENTER LANGUAGE = POSTSCRIPT\r\n", "", true, 595, 842, 4, true, "ISOA4")]
        // PostScript only: NumCopies, the grey colour model and /PageSize[] when there is no %%PageBoundingBox
        [InlineData("", "<</ProcessColorModel /DeviceGray>> setpagedevice\r\n<< /NumCopies 2 >> setpagedevice\r\n", false, 842, 1191, 2, false, "ISOA3")]
        // NumCopies ended by a bare line feed or written with two spaces; %%PageBoundingBox (atend) falls back to /PageSize[]
        [InlineData("", "<< /NumCopies 2\n>> setpagedevice\r\n", true, 595, 842, 2, true, "ISOA4")]
        [InlineData("", "<< /NumCopies  2 >> setpagedevice\r\n", true, 595, 842, 2, true, "ISOA4")]
        [InlineData("", "%%PageBoundingBox: (atend)\r\n", false, 842, 1191, 1, true, "ISOA3")]
        public void Header_GivesCopiesColourModeAndPageSize(string header, string setup, bool pageBoundingBox, int width, int height, int copies, bool supportsColor, string pageSize)
        {
            AnalyseDocumentResult result = Analyse(MakeJob(header, setup, pageBoundingBox, width, height, Red));

            Assert.Equal(copies, result.CopyCount);
            Assert.Equal(supportsColor, result.SupportsColor);
            Assert.Equal(pageSize, result.PageSizeName.ToString());
        }

        [Fact]
        public void StringForm_OfPriceRecord()
        {
            CLProfessionalPrinterCalculationPrice price = CLProfessionalPrinterCalculationPrice.FromSerializedString(
                "7<PPCSEP>Laser A<PPCSEP>Duplex<PPCFPSEP>0,05<.-.><PPCSEP>11<PPCSEP>0.10<PPCSEP>0,5<PPCSEP>0.20<PPCSEP>1<PPCSEP>True");
            Assert.Equal(11, price.FromPage);
            Assert.Equal(0.5m, price.PriceColor);
            Assert.Equal(0.05m, price.FeaturePrices[0].AdditionalPrice);
            Assert.Equal("7<PPCSEP>Laser A<PPCSEP>Duplex<PPCFPSEP>0.05<.-.><PPCSEP>11<PPCSEP>0.10<PPCSEP>0.5<PPCSEP>0.20<PPCSEP>1<PPCSEP>True",
                price.ToSerializedString());
        }
    }
}
