// Stand-in for Windows' netsh.exe "http add sslcert" / "http delete sslcert" (the http.sys SSL binding).
// Mono's HttpListener takes the certificate of port N from ~/.config/.mono/httplistener/N.cer and N.pvk:
// "add" writes the certificate with certhash from the LocalMachine\My store there, with its private key
// from the machine key container named by the hash; "delete" removes both files.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NetshStandIn
{
    public static class Netsh
    {
        public static int Main(string[] args)
        {
            string command = string.Join(" ", args, 0, Math.Min(3, args.Length)).ToLower();
            string ipport = GetArg(args, "ipport"), certhash = GetArg(args, "certhash");
            if (ipport == null || (command != "http add sslcert" && command != "http delete sslcert"))
            {
                Console.Error.WriteLine("usage: netsh http add sslcert ipport=IP:PORT certhash=HASH appid={GUID} | netsh http delete sslcert ipport=IP:PORT");
                return 1;
            }
            string port = ipport.Substring(ipport.LastIndexOf(':') + 1);
            string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono"), "httplistener");
            string cerFile = Path.Combine(folder, port + ".cer"), pvkFile = Path.Combine(folder, port + ".pvk");

            if (command == "http delete sslcert")
            {
                File.Delete(cerFile);
                File.Delete(pvkFile);
                Console.WriteLine("SSL Certificate successfully deleted");
                return 0;
            }

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, certhash ?? "", false);
            store.Close();
            if (found.Count == 0)
            {
                Console.Error.WriteLine("SSL Certificate add failed: no certificate " + certhash + " in LocalMachine\\My");
                return 1;
            }
            byte[] keyBlob;
            try
            {
                CspParameters csp = new CspParameters { KeyContainerName = found[0].Thumbprint, Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey };
                keyBlob = new RSACryptoServiceProvider(csp).ExportCspBlob(true);
            }
            catch (CryptographicException)
            {
                Console.Error.WriteLine("SSL Certificate add failed: no private key for " + certhash);
                return 1;
            }
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(cerFile, found[0].RawData);
            // PVK file: header (magic, reserved, key type 1 = exchange, not encrypted, no salt, blob length) + PRIVATEKEYBLOB
            using (BinaryWriter w = new BinaryWriter(File.Create(pvkFile)))
            {
                w.Write(0xB0B5F11Eu); w.Write(0u); w.Write(1u); w.Write(0u); w.Write(0u); w.Write((uint)keyBlob.Length);
                w.Write(keyBlob);
            }
            Console.WriteLine("SSL Certificate successfully added");
            return 0;
        }

        private static string GetArg(string[] args, string name)
        {
            foreach (string a in args)
                if (a.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase)) return a.Substring(name.Length + 1);
            return null;
        }
    }
}
