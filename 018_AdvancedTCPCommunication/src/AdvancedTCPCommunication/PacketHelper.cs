using System;
using System.Text;

namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Builds and reads the packets of the TCP link.
    /// Every packet starts with a 20 character ASCII header: 10 digits DataIdentifierEnum, 10 digits length.
    /// Text packet: header(Data, UTF-8 byte count of the text) + UTF-8 text.
    /// Byte packet: header(ByteData, L + B + 10) + header(Data, L) + L bytes UTF-8 text + B bytes binary data.
    /// </summary>
    public class PacketHelper
    {
        public const int HeaderLength = 20;

        private static string CreateHeader(DataIdentifierEnum identifier, int length)
        {
            return ((int)identifier).ToString("D10") + length.ToString("D10");
        }

        /// <summary>
        /// Returns header and text; the caller sends it UTF-8 encoded.
        /// </summary>
        public static string CreatePackage(string data)
        {
            if (data == null)
                data = "";
            return CreateHeader(DataIdentifierEnum.Data, Encoding.UTF8.GetByteCount(data)) + data;
        }

        /// <summary>
        /// Returns the complete byte packet of a text and a binary part.
        /// </summary>
        public static byte[] CreatePackage(string data, byte[] byteData)
        {
            if (data == null)
                data = "";
            if (byteData == null)
                byteData = new byte[0];

            byte[] text = Encoding.UTF8.GetBytes(data);
            byte[] header = Encoding.ASCII.GetBytes(CreateHeader(DataIdentifierEnum.ByteData, text.Length + byteData.Length + 10)
                                                   + CreateHeader(DataIdentifierEnum.Data, text.Length));

            byte[] package = new byte[header.Length + text.Length + byteData.Length];
            Array.Copy(header, 0, package, 0, header.Length);
            Array.Copy(text, 0, package, header.Length, text.Length);
            Array.Copy(byteData, 0, package, header.Length + text.Length, byteData.Length);
            return package;
        }

        /// <summary>
        /// Reads identifier and total length from a packet header.
        /// </summary>
        public static int GetTotalPackageLength(byte[] header, out DataIdentifierEnum identifier)
        {
            int id;
            int length;
            string text = Encoding.ASCII.GetString(header, 0, HeaderLength);
            if (!int.TryParse(text.Substring(0, 10), out id) || !int.TryParse(text.Substring(10, 10), out length))
            {
                identifier = DataIdentifierEnum.Nothing;
                return 0;
            }
            identifier = (DataIdentifierEnum)id;
            return length;
        }

        /// <summary>
        /// Reads the length of the text part from the second header of a byte packet.
        /// </summary>
        public static int GetDataPackageLength(byte[] header)
        {
            DataIdentifierEnum identifier;
            return GetTotalPackageLength(header, out identifier);
        }
    }
}
