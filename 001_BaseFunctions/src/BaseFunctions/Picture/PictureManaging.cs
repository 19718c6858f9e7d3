using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace BaseFunctions.Picture
{
    public class PictureManaging
    {
        #region Base64 binary to Image

        public static string ConvertPictureToString(Image Picture)
        {
            try
            {
                if (Picture == null)
                {
                    return null;
                }

                // convert image to byte array
                int length;
                byte[] picbyte;

                // A Mememory stream to save the picturebox in memory
                MemoryStream mstream = new MemoryStream();
                // This is the line that copies the picturebox in stream

                Picture.Save(mstream, System.Drawing.Imaging.ImageFormat.Jpeg);
                // Set the initial length of the picture bytearray accordingly
                picbyte = new byte[mstream.Length];
                // Set the Stream to it's initial position
                mstream.Position = 0;
                // Transfer data from the memorystream into the bytearray
                length = (int)mstream.Length;
                mstream.Read(picbyte, 0, length);                

                return Convert.ToBase64String(picbyte);
            }
            catch
            {
                return null;
            }
        }

        public static Image ConvertStringToPicture(String pictureString)
        {
            try
            {
                if (pictureString == "" || pictureString == null)
                {
                    return null;
                }

                var blob = Convert.FromBase64String(pictureString);
                var ms = new MemoryStream();
                ms.Write(blob, 0, blob.Length);

                return Image.FromStream(ms);
            }
            catch
            {
                return null;
            }
        }

        public static Image ImageResize(Image src_image, Size new_size)
        {
            if (src_image == null)
            {
                return null;
            }

            // Convert the source to the target format,
            // then resize it
            Bitmap bmp;            
            bmp = new Bitmap(new_size.Width, new_size.Height, PixelFormat.Format24bppRgb);
            Graphics gr = Graphics.FromImage(bmp);
            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            
            gr.DrawImage(src_image, 0, 0, bmp.Width, bmp.Height);

            Stream MemoryStream = new MemoryStream();
            bmp.Save(MemoryStream, ImageFormat.Bmp);  //Ergebnis ist MemoryStream
            
            bmp.Dispose();
            gr.Dispose();

            return Image.FromStream(MemoryStream);            
        }
        #endregion

        public static byte[] ConvertPictureToByteArray(Image picture)
        {
            try
            {
                if (picture == null)
                {
                    return null;
                }

                // convert image to byte array
                int length;
                byte[] picbyte;

                // A Mememory stream to save the picturebox in memory

                MemoryStream mstream = new MemoryStream();
                // This is the line that copies the picturebox in stream
                picture.Save(mstream, ImageFormat.Jpeg);
                // Set the initial length of the picture bytearray accordingly
                picbyte = new Byte[mstream.Length];
                // Set the Stream to it's initial position
                mstream.Position = 0;
                // Transfer data from the memorystream into the bytearray
                length = (int)mstream.Length;
                mstream.Read(picbyte, 0, length);

                return picbyte;
            }
            catch
            {
                return null;
            }
        }

    }
}
