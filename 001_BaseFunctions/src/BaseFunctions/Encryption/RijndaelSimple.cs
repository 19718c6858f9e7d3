using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace BaseFunctions.Encryption
{
    public class RijndaelSimple
    {
        public static string Encrypt(string plainText,
                                           string passPhrase,
                                           string saltValue,
                                           string hashAlgorithm,
                                           int passwordIterations,
                                           string initVector,
                                           int    keySize)
        {
            // Convert strings into byte arrays.
            // Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
            // encoding.
            try
            {
                return Encrypt(plainText, passPhrase, System.Text.Encoding.ASCII.GetBytes(saltValue), hashAlgorithm,
                               passwordIterations, System.Text.Encoding.ASCII.GetBytes(initVector), keySize);
            }
            catch
            {
                return null;
            }
        }

        public static string Encrypt(string plainText,
                                           string passPhrase,
                                           byte[] saltValueBytes,
                                           string hashAlgorithm,
                                           int passwordIterations,
                                           byte[] initVectorBytes,
                                           int    keySize)
        {
            try
            {
                // Convert encrypted data into a base64-encoded string.
                return Convert.ToBase64String(EncryptByteData(new UTF8Encoding().GetBytes(plainText), passPhrase, saltValueBytes,
                                                              hashAlgorithm, passwordIterations, initVectorBytes, keySize));
            }
            catch
            {
                return null;
            }
        }

        public static byte[] EncryptByteData(byte[] plainTextBytes,
                                           string passPhrase,
                                           byte[] saltValueBytes,
                                           string hashAlgorithm,
                                           int passwordIterations,
                                           byte[] initVectorBytes,
                                           int    keySize)
        {
            try
            {
                // First, we must create a password, from which the key will be derived.
                // This password will be generated from the specified passphrase and 
                // salt value. The password will be created using the specified hash 
                // algorithm. Password creation can be done in several iterations.
                PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                                       saltValueBytes,
                                                                       hashAlgorithm,
                                                                       passwordIterations);

                // Use the password to generate pseudo-random bytes for the encryption
                // key. Specify the size of the key in bytes (instead of bits).
                byte[] keyBytes = password.GetBytes(keySize / 8);

                // Create uninitialized Rijndael encryption object.
                RijndaelManaged symmetricKey = new RijndaelManaged();

                // It is reasonable to set encryption mode to Cipher Block Chaining
                // (CBC). Use default options for other symmetric key parameters.
                symmetricKey.Mode = CipherMode.CBC;

                // Generate encryptor from the existing key bytes and initialization 
                // vector. Key size will be defined based on the number of the key 
                // bytes.
                ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

                // Define memory stream which will be used to hold encrypted data.
                MemoryStream memoryStream = new MemoryStream();

                // Define cryptographic stream (always use Write mode for encryption).
                CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                             encryptor,
                                                             CryptoStreamMode.Write);
                // Start encrypting.
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

                // Finish encrypting.
                cryptoStream.FlushFinalBlock();

                // Convert our encrypted data from a memory stream into a byte array.
                byte[] cipherTextBytes = memoryStream.ToArray();

                // Close both streams.
                memoryStream.Close();
                cryptoStream.Close();

                return cipherTextBytes;
            }
            catch
            {
                return null;
            }

        }

        public static string Decrypt(string cipherText,
                                           string passPhrase,
                                           string saltValue,
                                           string hashAlgorithm,
                                           int passwordIterations,
                                           string initVector,
                                           int keySize)
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            try
            {                
                return Decrypt(cipherText, passPhrase, System.Text.Encoding.ASCII.GetBytes(saltValue), hashAlgorithm,
                               passwordIterations, System.Text.Encoding.ASCII.GetBytes(initVector), keySize);
            }
            catch
            {
                return null;
            }
        }

        public static string Decrypt(string cipherText,
                                           string passPhrase,
                                           byte[] saltValueBytes,
                                           string hashAlgorithm,
                                           int passwordIterations,
                                           byte[] initVectorBytes,
                                           int keySize)
        {
            try
            {
                // Convert our ciphertext into a byte array and the decrypted data into a string.
                return Encoding.UTF8.GetString(DecryptByteData(Convert.FromBase64String(cipherText), passPhrase, saltValueBytes,
                                                               hashAlgorithm, passwordIterations, initVectorBytes, keySize));
            }
            catch
            {
                return null;
            }
        }

        public static byte[] DecryptByteData(byte[] cipherTextBytes,
                                           string passPhrase,
                                           byte[] saltValueBytes,
                                           string hashAlgorithm,
                                           int passwordIterations,
                                           byte[] initVectorBytes,
                                           int keySize)
        {
            try
            {
                // First, we must create a password, from which the key will be 
                // derived. This password will be generated from the specified 
                // passphrase and salt value. The password will be created using
                // the specified hash algorithm. Password creation can be done in
                // several iterations.
                PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                                       saltValueBytes,
                                                                       hashAlgorithm,
                                                                       passwordIterations);

                // Use the password to generate pseudo-random bytes for the encryption
                // key. Specify the size of the key in bytes (instead of bits).
                byte[] keyBytes = password.GetBytes(keySize / 8);

                // Create uninitialized Rijndael encryption object.
                RijndaelManaged symmetricKey = new RijndaelManaged();

                // It is reasonable to set encryption mode to Cipher Block Chaining
                // (CBC). Use default options for other symmetric key parameters.
                symmetricKey.Mode = CipherMode.CBC;

                // Generate decryptor from the existing key bytes and initialization
                // vector. Key size will be defined based on the number of the key
                // bytes.
                ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

             

                // Define memory stream which will be used to hold encrypted data.
                MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

                // Define cryptographic stream (always use Read mode for decryption).
                CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                              decryptor,
                                                              CryptoStreamMode.Read);


                // Since at this point we don't know what the size of decrypted data
                // will be, allocate the buffer long enough to hold ciphertext;
                // plaintext is never longer than ciphertext.
                byte[] plainTextBytes = new byte[cipherTextBytes.Length];

                // Start decrypting.
                int decryptedByteCount = 0;
                int readCount;
                while ((readCount = cryptoStream.Read(plainTextBytes,
                                                      decryptedByteCount,
                                                      plainTextBytes.Length - decryptedByteCount)) > 0)
                    decryptedByteCount += readCount;

                
                // Close both streams.
                memoryStream.Close();
                cryptoStream.Close();

                Array.Resize(ref plainTextBytes, decryptedByteCount);

                return plainTextBytes;
            }
            catch
            {
                return null;
            }

        }
    }
}
