// HS-4: the install counter of the gateway's filter driver (HKLM\SOFTWARE\Fabrikam\Drivers, value BLNDISRD).
using InstallDriverHelper;
using Microsoft.Win32;
using Xunit;

namespace Hotspot.Tests
{
    [Collection("Hotspot")]
    public class GatewayDriverInstallTests
    {
        public GatewayDriverInstallTests(GatewayFixture gw)
        {
        }

        private static object Value()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Fabrikam\Drivers"))
                return key == null ? null : key.GetValue("BLNDISRD");
        }

        [Fact]
        public void InstallersAreCounted_TheDriverStaysUntilTheLastIsRemoved()
        {
            object before = Value();
            try
            {
                bool installed;
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Fabrikam\Drivers").SetValue("BLNDISRD", "");
                Assert.True(CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed));
                Assert.False(installed);
                Assert.True(CLNetworkFilterDriverInstallCounter.AddInstallation("icwlan"));
                Assert.True(CLNetworkFilterDriverInstallCounter.AddInstallation(" WlanStandalone"));
                Assert.True(CLNetworkFilterDriverInstallCounter.AddInstallation("ICWLAN"));
                Assert.Equal("ICWLAN,WLANSTANDALONE", Value());
                Assert.True(CLNetworkFilterDriverInstallCounter.RemoveInstallation("icwlan"));
                Assert.True(CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed));
                Assert.True(installed);
                Assert.True(CLNetworkFilterDriverInstallCounter.RemoveInstallation("WLANSTANDALONE"));
                Assert.True(CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed));
                Assert.False(installed);
            }
            finally
            {
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Fabrikam\Drivers");
                if (before == null)
                    key.DeleteValue("BLNDISRD", false);
                else
                    key.SetValue("BLNDISRD", before);
            }
        }
    }
}
