// The driver verbs of hotspotservice.exe: the install counter of the gateway's filter driver
// (HKLM\SOFTWARE\Fabrikam\Drivers, value BLNDISRD) and the driver install tool (snetcfg stand-in, calls in SNETCFG_LOG).
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Hotspot.Tests
{
    [Collection("Hotspot")]
    public class GatewayDriverInstallTests
    {
        private static object Value()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Fabrikam\Drivers"))
                return key == null ? null : key.GetValue("BLNDISRD");
        }

        // runs a verb as the program does and returns the snetcfg calls so far; HOME is the temporary folder meanwhile, where
        // UNINSTALL's netsh stand-in removes the SSL binding
        private static string Verb(string verb, string folder)
        {
            string home = Environment.GetEnvironmentVariable("HOME"), log = Path.Combine(folder, "snetcfg.log");
            Environment.SetEnvironmentVariable("HOME", folder);
            Environment.SetEnvironmentVariable("SNETCFG_LOG", log);
            try
            {
                typeof(RaldeZa.WLANMain).Assembly.EntryPoint.Invoke(null, new object[] { new[] { verb } });
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        [Fact]
        public void InstallVerbsCountInstallers_TheDriverIsRemovedWithTheLast()
        {
            object before = Value();
            string folder = Path.Combine(Path.GetTempPath(), "driverinstall-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Fabrikam\Drivers").SetValue("BLNDISRD", "");
                Verb("INSTALL", folder);
                string calls = Verb("INSTALLSTANDALONE", folder);
                Assert.Equal(2, calls.Split(new[] { "|-l blndisrd_lwf.inf -c s -i nt_blndisrd" }, StringSplitOptions.None).Length - 1);
                Assert.Equal("ICWLAN,WLANSTANDALONE", Value());
                Assert.DoesNotContain("-u nt_blndisrd", Verb("UNINSTALL", folder));
                Assert.Equal("WLANSTANDALONE", Value());
                Assert.Contains("-u nt_blndisrd", Verb("UNINSTALLSTANDALONE", folder));
                Assert.Equal("", Value());
            }
            finally
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Fabrikam\Drivers");
                if (before == null)
                    key.DeleteValue("BLNDISRD", false);
                else
                    key.SetValue("BLNDISRD", before);
                Directory.Delete(folder, true);
            }
        }
    }
}
