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
                    store.Open(OpenFlags.MaxAllowed);

                    X509Certificate2 installCert = new X509Certificate2(Convert.FromBase64String(cert64), "<CERT_PASSWORD>", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                                       
                    store.Add(installCert);

                    store.Close();
                }
                catch (Exception e)
                {
                    Logwriter.CLLogwriter.getInstance().WriteLog(e.Message, "InstallCert", Logwriter.CLLogwriter.LogFileType.ErrorLog);
                }
            }

            public static void AddAllowSSL()
            {
                
                string exeName = Environment.SystemDirectory + @"\netsh.exe";


                string parameters = @"http add sslcert ipport=0.0.0.0:443 certhash=3f8da338a6a61e77767c6331a2bcff115047783c appid={19d8a401-389d-4568-9c0f-bf110364806c}";

                CLShellStarter cls = new CLShellStarter();
                cls.ShellExecute(exeName, parameters, false);

            }

            public static void RemoveAllowSSL()
            {

                string exeName = Environment.SystemDirectory + @"\netsh.exe";

                string parameters = @"http delete sslcert ipport=0.0.0.0:443";

                CLShellStarter cls = new CLShellStarter();
                cls.ShellExecute(exeName, parameters, false);

            }

           

        }
    }
}
