using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Cryptography
{
    /// <summary>
    /// Symmetric encryption of short strings (the client password and PIN in config_all.dat).
    /// The key and IV are derived from Salt; the result is base64.
    /// </summary>
    public class SymCryptography
    {
        public enum ServiceProviderEnum { TripleDES }

        public string Salt = "";

        public SymCryptography(ServiceProviderEnum provider)
        {
        }

        private SymmetricAlgorithm CreateAlgorithm()
        {
            SymmetricAlgorithm alg = TripleDES.Create();
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Salt ?? ""));
            byte[] key = new byte[24];
            byte[] iv = new byte[8];
            Array.Copy(hash, 0, key, 0, 24);
            Array.Copy(hash, 24, iv, 0, 8);
            alg.Key = key;
            alg.IV = iv;
            return alg;
        }

        public string Encrypt(string text)
        {
            using (SymmetricAlgorithm alg = CreateAlgorithm())
            using (ICryptoTransform t = alg.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>Decrypts a string made by Encrypt; an empty string stays empty.</summary>
        public string Decrypt(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
                return "";
            using (SymmetricAlgorithm alg = CreateAlgorithm())
            using (ICryptoTransform t = alg.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(encrypted);
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
