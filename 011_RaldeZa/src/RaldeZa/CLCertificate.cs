/*
 * Installs the hotspot's TLS certificate and binds or unbinds it through netsh for HTTPS on port
 * 443 of all local IPv4 addresses. InstallCert loads a base64 PFX from the resources into the
 * local machine's personal store. AddAllowSSL then registers the binding by certificate hash,
 * which netsh resolves against that store, so InstallCert is expected to have run first.
 * RemoveAllowSSL removes the binding. The three static methods share only GetNetshPath.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using HotSpotService;
using System.Security.Permissions;
using HelperClasses;



namespace RaldeZa
{
    namespace Misc
    {

        public class CLCertificate
        {
            /// <summary>
            /// Any failure, from an empty resource to an unreadable PFX or denied store access,
            /// ends in one error-log entry; nothing is thrown to the caller.
            /// </summary>
            public static void InstallCert()
            {
                try
                {

                    string cert64 = Resources.ResourceManager.GetString("CertData");

                    if (string.IsNullOrEmpty(cert64))
                    {
                        Logwriter.CLLogwriter.getInstance().WriteLog("CertData Empty", "InstallCert", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                        return;
                    }

                    X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                    store.Open(OpenFlags.ReadWrite | OpenFlags.MaxAllowed);

                    // MachineKeySet keeps the private key in the machine store rather than a user
                    // profile, and PersistKeySet keeps it after this object is gone, so the key
                    // stays usable for the netsh binding.
                    X509Certificate2 installCert = new X509Certificate2(Convert.FromBase64String(cert64), "<CERT_PASSWORD>", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                                       
                    store.Add(installCert);

                    // Mono's store keeps no private key: keep it in the machine key container named by the thumbprint (read by the netsh stand-in)
                    if (Type.GetType("Mono.Runtime") != null && installCert.HasPrivateKey)
                    {
                        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = installCert.Thumbprint, Flags = CspProviderFlags.UseMachineKeyStore });
                        rsa.ImportParameters(((RSA)installCert.PrivateKey).ExportParameters(true));
                        rsa.PersistKeyInCsp = true;
                    }

                    store.Close();
                }
                catch (Exception e)
                {
                    Logwriter.CLLogwriter.getInstance().WriteLog(e.Message, "InstallCert", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                }
            }

            public static void AddAllowSSL()
            {
                
                string exeName = GetNetshPath();


                string parameters = @"http add sslcert ipport=0.0.0.0:443 certhash=cecbbda1c6424bc502e75d59119716b5f5bd669d appid={19d8a401-389d-4568-9c0f-bf110364806c}";

                CLShellStarter cls = new CLShellStarter();
                cls.ShellExecute(exeName, parameters, false);

            }

            /// <summary>
            /// Outside the Mono case the path is netsh.exe in the Windows system directory.
            /// </summary>
            private static string GetNetshPath()
            {
                // Mono on Linux has no system directory: the netsh stand-in lies beside the program
                if (string.IsNullOrEmpty(Environment.SystemDirectory)) return CLCommonFunctions.GetAppPath() + @"\netsh.exe";
                return Environment.SystemDirectory + @"\netsh.exe";
            }

            /// <summary>
            /// Only the ipport is needed to identify the binding that AddAllowSSL created.
            /// </summary>
            public static void RemoveAllowSSL()
            {

                string exeName = GetNetshPath();

                string parameters = @"http delete sslcert ipport=0.0.0.0:443";

                CLShellStarter cls = new CLShellStarter();
                cls.ShellExecute(exeName, parameters, false);

            }

           

        }
    }
}
