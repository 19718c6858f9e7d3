/*
 * Encrypts and decrypts strings with Triple DES, using either raw key and IV bytes or a text key
 * from which a 24-byte key and an 8-byte IV are cut. Plain text is encoded as UTF-16 before
 * encryption, and the cipher bytes are returned as Base64. Decryption reverses both steps and
 * returns null on failure.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace BaseFunctions.Encryption
{
    public class TripleDESEncryption
    {
        public static string EncryptData(string data, string Key)
        {
            // Null or empty data returns "" before the key is used.
            if (data == "" || data == null)
            {
                return "";
            }

            //Wenn Key zu kurz, dann einfach vergrößern
            if (Key.Length < 24)
            {
                // The appended suffix is 24 characters, so any shorter key reaches at least 24; a
                // 3-character key becomes 27 characters, and its first 24 form the key.
                Key = Key + "KEY-PADDING-PLACEHOLDER-";
            }

            byte[] desKey = UTF8Encoding.UTF8.GetBytes(Key.Substring(0, 24));
            // The IV is the first 8 characters of the same key text. Both byte counts are right
            // only when those characters take one UTF-8 byte each.
            byte[] desIV = UTF8Encoding.UTF8.GetBytes(Key.Substring(0, 8));

            return EncryptData(data, desKey, desIV);
        }

        /// <summary>
        /// Works only with the same Key given to EncryptData, so that padding and slicing rebuild
        /// the same key and IV.
        /// </summary>
        public static string DecryptData(string data, string Key)
        {
            if (data == "" || data == null)
            {
                return "";
            }

            //Wenn Key zu kurz, dann einfach vergrößern
            if (Key.Length < 24)
            {
                Key = Key + "KEY-PADDING-PLACEHOLDER-";
            }

            byte[] desKey = UTF8Encoding.UTF8.GetBytes(Key.Substring(0, 24));
            byte[] desIV = UTF8Encoding.UTF8.GetBytes(Key.Substring(0, 8));

            return DecryptData(data, desKey, desIV);
        }

        public static String EncryptData(String data, byte[] desKey, byte[] desIV)
        {
            MemoryStream dataStream = new MemoryStream();
            byte[] dataToEncrypt = new UnicodeEncoding().GetBytes(data);

            var des = new TripleDESCryptoServiceProvider();
            CryptoStream encStream = new CryptoStream(dataStream, des.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write);
            encStream.Write(dataToEncrypt, 0, dataToEncrypt.Length);
            // Closing the CryptoStream writes the final padded block; ToArray still works on the
            // closed MemoryStream.
            encStream.Close();
            dataStream.Close();

            return Convert.ToBase64String(dataStream.ToArray());
        }

        /// <summary>
        /// Performs the same steps as the overload above, with the parameters in a different order.
        /// </summary>
        public static String EncryptData(byte[] desKey, byte[] desIV, String data)
        {
            MemoryStream dataStream = new MemoryStream();
            byte[] dataToEncrypt = new UnicodeEncoding().GetBytes(data);

            var des = new TripleDESCryptoServiceProvider();
            CryptoStream encStream = new CryptoStream(dataStream, des.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write);
            encStream.Write(dataToEncrypt, 0, dataToEncrypt.Length);
            encStream.Close();
            dataStream.Close();

            return Convert.ToBase64String(dataStream.ToArray());
        }

        public static String DecryptData(String data, byte[] desKey, byte[] desIV)
        {
            try
            {
                MemoryStream dataStream = new MemoryStream();
                byte[] dataToDecrypt;
                try
                {
                    dataToDecrypt = Convert.FromBase64String(data);
                }
                catch (FormatException)
                {
                    // text of an earlier version: the cipher bytes as UTF-16
                    dataToDecrypt = new UnicodeEncoding().GetBytes(data);
                }

                var des = new TripleDESCryptoServiceProvider();
                CryptoStream encStream = new CryptoStream(dataStream, des.CreateDecryptor(desKey, desIV), CryptoStreamMode.Write);
                encStream.Write(dataToDecrypt, 0, dataToDecrypt.Length);
                encStream.Close();
                dataStream.Close();

                // Decodes as UTF-16 to mirror EncryptData. A wrong key usually fails on padding
                // and reaches the catch, so the caller gets null.
                return new UnicodeEncoding().GetString(dataStream.ToArray());
            }
            catch (Exception)
            {
                //Entschlüsselung fehlgeschlagen
                return null;
            }

        }
    }
}
