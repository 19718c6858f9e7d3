using PrintBill;
using System;
using System.IO;
using System.Printing;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;

namespace XPSTools
{
    public class Parameters
    {
        /// <summary>
        /// The size of the bitmap each page is drawn into for the colour test.
        /// </summary>
        public System.Drawing.Size RequiredSize { get; set; }
    }

    /// <summary>
    /// Counts the colour and black/white pages of an XPS job: each page is drawn into a small bitmap and
    /// tested with PSAnalyser.DoesBitmapContainColour. The page size is taken from the first page.
    /// </summary>
    public class XPSAnalyser
    {
        private string mFileName;

        public XPSAnalyser(string fileName)
        {
            mFileName = fileName;
        }

        public async Task<AnalyseDocumentResult> AnalyseXPSAsync(Parameters parameters, MainWindow mainWindow)
        {
            AnalyseDocumentResult result = new AnalyseDocumentResult();
            result.CopyCount = 1;
            result.SupportsColor = true;
            result.PageSizeName = PageMediaSizeName.ISOA4;

            using (XpsDocument xpsDocument = new XpsDocument(mFileName, FileAccess.Read))
            {
                DocumentPaginator paginator = xpsDocument.GetFixedDocumentSequence().DocumentPaginator;
                paginator.ComputePageCount();

                for (int i = 0; i < paginator.PageCount; i++)
                {
                    DocumentPage page = paginator.GetPage(i);
                    if (i == 0)
                    {
                        result.PageSizeName = GetPageSizeName(page.Size.Width / 96 * 2.54, page.Size.Height / 96 * 2.54);
                    }

                    if (ContainsColour(page.Visual, page.Size, parameters.RequiredSize))
                        result.ColorCount++;
                    else
                        result.MonocromCount++;

                    // let the window draw between the pages
                    await Task.Yield();
                }
            }

            return result;
        }

        private static bool ContainsColour(Visual visual, System.Windows.Size pageSize, System.Drawing.Size requiredSize)
        {
            RenderTargetBitmap targetBitmap = new RenderTargetBitmap(requiredSize.Width, requiredSize.Height,
                96 * requiredSize.Width / pageSize.Width, 96 * requiredSize.Height / pageSize.Height, PixelFormats.Pbgra32);
            targetBitmap.Render(visual);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(targetBitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
                {
                    return PSAnalyser.DoesBitmapContainColour(bitmap);
                }
            }
        }

        private static PageMediaSizeName GetPageSizeName(double widthInCm, double heightInCm)
        {
            if ((Math.Abs(widthInCm - 29.7) < 1 && Math.Abs(heightInCm - 42.0) < 1) || (Math.Abs(widthInCm - 42.0) < 1 && Math.Abs(heightInCm - 29.7) < 1))
            {
                return PageMediaSizeName.ISOA3;
            }
            return PageMediaSizeName.ISOA4;
        }
    }
}
