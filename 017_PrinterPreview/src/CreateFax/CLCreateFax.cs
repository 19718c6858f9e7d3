/*
 * Turns an image, given as a file path or an in-memory Image, into a 1-bit black-and-white page of
 * 1728 by 2255 pixels tagged at 204 by 196 dpi. The result comes back as a Bitmap or as TIFF bytes
 * with CCITT Group 4 compression. The path overloads load a Bitmap and pass it to the Image
 * overloads. The byte overload calls the Image-returning overload, then encodes its result with
 * the encoder found by GetCodecForString. The Image overloads catch exceptions and return false.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace CreateFax
{
    public class CLCreateFax
    {
        /// <summary>
        /// The fixed page size in pixels. A source is scaled to the full width, so its drawn height
        /// follows its aspect ratio. For example, 850x1100 gives about 2236 rows and fits, while
        /// taller sources are cropped at 2255.
        /// </summary>
        const int FaxWidth = 1728;
        const int FaxHeight = 2255;
        public bool GetFaxTIFF(string ImagePath, out byte[] TiffByteData)
        {
            TiffByteData = null;
            if (System.IO.File.Exists(ImagePath) == false)
                return false;

            // The loaded bitmap is disposed once conversion returns, because
            // ConvertAndResizeToBitonal draws into a new bitmap.
            using (Bitmap b = new Bitmap(ImagePath))
                return GetFaxTIFF(b, out TiffByteData);
        }

        public bool GetFaxTIFF(string ImagePath, out System.Drawing.Image Tiff)
        {
            Tiff = null;
            if (System.IO.File.Exists(ImagePath) == false)
                return false;
            using (Bitmap b = new Bitmap(ImagePath))
                return GetFaxTIFF(b, out Tiff);
        }

        public bool GetFaxTIFF(Image bmp, out System.Drawing.Image Tiff)
        {
            Tiff = null;
            bool returnVal;
            if (bmp != null)
            {
                try
                {
                    // An Image that is not a Bitmap makes this cast throw, so the catch below
                    // reports false.
                    Tiff = ConvertAndResizeToBitonal((Bitmap)bmp);                   

                    returnVal = true;

                }
                catch
                {

                    returnVal = false;

                }
            }
            else
                return false;
            return returnVal;
        }

        public bool GetFaxTIFF(Image bmp, out byte[] TiffByteData)
        {           
            TiffByteData = null;
            if (bmp != null)
            {
                try
                {
                    
                    Image Tiff = null;
                    // The converted bitmap is disposed by the using statement around Save, once it
                    // has been written to the stream.
                    if (GetFaxTIFF(bmp, out Tiff) == false)
                        return false;
                    ImageCodecInfo info = GetCodecForString("TIFF");
                    EncoderParameters encoderParameters = new EncoderParameters(1);
                    // Group 4 compression needs 1bpp input, which the conversion always produces.
                    EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
                    encoderParameters.Param[0] = encoderParameter;
                    MemoryStream ms = new MemoryStream();
                    using (Tiff) Tiff.Save(ms, info, encoderParameters);
                    // The stream must be rewound after Save, or Read starts at the end and copies
                    // nothing.
                    ms.Position = 0;
                    TiffByteData = new byte[ms.Length];
                    ms.Read(TiffByteData, 0, (int)ms.Length);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        private ImageCodecInfo GetCodecForString(string type)
        {
            // Get the array of ImageCodecInfo objects that
            // contains information about the image encoders and decoders built into GDI+
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < info.Length; i++)
            {
                string enc = type.ToString();
                // The match is an exact comparison on the encoder's format description; with no
                // match the method returns null.
                if (info[i].FormatDescription.Equals(enc))
                {
                    return info[i];
                }
            }
            return null;
        }

        public Bitmap ConvertAndResizeToBitonal(Bitmap original)
        {
            Bitmap bitmap850dpi = null;
            // This seems to be the only size of bitmap more likely to work for sure..
            bitmap850dpi = new Bitmap(FaxWidth, FaxHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (Graphics gr = Graphics.FromImage(bitmap850dpi))
            {
                // Painting the canvas white makes rows below a short image come out white after
                // thresholding.
                SolidBrush brush = new SolidBrush(Color.White);
                gr.FillRectangle(brush, 0, 0, FaxWidth, FaxHeight);

                // Height is divided by width, so the drawn height equals the page width times this
                // ratio, and the image is anchored at the top-left corner.
                float aspectRatio = (float)original.Height / (float)original.Width;

                float targetHeight = FaxWidth * aspectRatio;

                gr.DrawImage(original, 0, 0, FaxWidth, targetHeight);
            }

            // Raw pixels are copied into a managed array so the loop reads plain bytes. In 32bpp
            // ARGB memory order is B, G, R, A, so offsets 0 to 2 are the colour channels.
            var bmpData = bitmap850dpi.LockBits(
                new Rectangle(0, 0, bitmap850dpi.Width, bitmap850dpi.Height),
                ImageLockMode.ReadOnly,
                 System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            var bitmapData = new Byte[bmpData.Stride * bmpData.Height];

            Marshal.Copy(bmpData.Scan0, bitmapData, 0, bmpData.Stride * bmpData.Height);

            bitmap850dpi.UnlockBits(bmpData);

            // I need 1bpp (fax quality bitonal)
            Bitmap faxBmp = new Bitmap(bitmap850dpi.Width, bitmap850dpi.Height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            // This sets only resolution metadata; the pixel dimensions stay the same.
            faxBmp.SetResolution(204, 196);

            BitmapData bData = faxBmp.LockBits(new Rectangle(0, 0, faxBmp.Width, faxBmp.Height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            int size = bData.Stride * bData.Height;
            byte[] newBitmap = new Byte[size];

            int offset = 0;
            int newOffset = 0;
            byte newPixel = 0;
            // The mask starts at the high bit because in 1bpp layout the leftmost pixel of each
            // byte sits in bit 7.
            int bit = 128;

            int height = bitmap850dpi.Height;
            int width = bitmap850dpi.Width;
            // The threshold applies to the sum of B+G+R, whose maximum is 765. For example,
            // 210,210,210 sums to 630 and sets the bit (palette index 1, white), while 200,200,200
            // sums to 600 and stays black.
            int threshold = 600;

            for (int h = 0; h < height; h++)
            {
                // Both offsets restart from the stride on each row because a stride can include
                // padding bytes beyond the pixel data.
                offset = h * bmpData.Stride;
                newOffset = h * bData.Stride;
                newPixel = 0;
                bit = 128;

                for (int w = 0; w < width; w++)
                {
                    if (bitmapData[offset] + bitmapData[offset + 1] + bitmapData[offset + 2] > threshold)
                        newPixel += (byte)bit;
                    if (bit == 1)
                    { // We are on the next byte

                        newBitmap[newOffset] = newPixel;
                        newOffset++;
                        newPixel = 0;
                        bit = 128;
                    }
                    else
                        bit >>= 1;
                    // Steps over the alpha byte to the next 4-byte pixel.
                    offset += 4;
                }

                // This flushes a partial byte when the width is not a multiple of 8; 1728 pixels
                // fill exactly 216 bytes.
                if (bit != 128)
                {
                    newBitmap[newOffset] = newPixel;
                }

            }
            Marshal.Copy(newBitmap, 0, bData.Scan0, size);
            faxBmp.UnlockBits(bData);
            // Only the intermediate canvas is disposed here; the caller owns the returned 1bpp
            // bitmap.
            bitmap850dpi.Dispose();
            return faxBmp;
        }

    }

}
