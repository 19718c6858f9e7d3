extern alias ClientRes;
extern alias PrintServerRes;
extern alias ServerRes;

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using Client = ClientRes::ICResources;
using PrintServer = PrintServerRes::ICResources;
using Server = ServerRes::ICResources;

namespace Libraries.Tests
{
    // The resource assemblies as built (ClientResources 006, PrintServerResources 012, ServerResources 013).
    public class ResourcesTests
    {
        static string Page(string culture)
        {
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                return Client.GetHTMLCode("Start.html");
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
            }
        }

        [Fact]
        public void ClientSkin_CultureFallback_Setting_Valid()
        {
            Assert.Contains("Willkommen", Page("de-DE"));
            Assert.Contains("Welcome", Page("fr-FR"));
            Assert.Equal("", Client.GetHTMLCode("missing.html"));
            Assert.Equal(16, Client.GetImage("Logo.png").Width);
            Assert.Equal(32, Client.GetIcon("print_preview.ico", new Size(32, 32)).Width);
            Assert.Equal("Standard", Client.GetSkinSetting("Common", "Name", "?"));
            Assert.Equal("none", Client.GetSkinSetting("Common", "Colour", "none"));
            Assert.True(Client.CheckValid());
        }

        [Fact]
        public void ExpandResources_WritesTheFolders()
        {
            string dir = Path.Combine(Path.GetTempPath(), "expand" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(Client.ExpandResources(dir));
                Assert.Equal("body { margin: 0; font-family: sans-serif; }\n", File.ReadAllText(Path.Combine(dir, "Web", "style.css")));
                Assert.True(File.Exists(Path.Combine(dir, "Web", "Images", "Logo.png")));
                Assert.False(Client.ExpandResources(""));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        // A copy of ClientResources.dll loaded by path, as a skin DLL is; "Willkommen" changed to "Willkommex" when asked.
        static object CheckValidOfCopy(bool change)
        {
            string built = typeof(Client).Assembly.Location;
            byte[] bytes = File.ReadAllBytes(built);
            byte[] from = Encoding.ASCII.GetBytes("Willkommen");
            int at = IndexOf(bytes, from);
            Assert.True(at > 0);
            if (change) bytes[at + from.Length - 1] = (byte)'x';
            string dir = Path.Combine(Path.GetTempPath(), "copy" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string copy = Path.Combine(dir, Path.GetFileName(built));
            File.WriteAllBytes(copy, bytes);

            Assembly asm = Assembly.LoadFile(copy);
            Assert.NotSame(typeof(Client).Assembly, asm);
            return asm.GetType("ICResources").GetMethod("CheckValid").Invoke(null, null);
        }

        [Fact]
        public void CheckValid_TrueForACopy_FalseForAChangedResource()
        {
            Assert.Equal(true, CheckValidOfCopy(false));
            Assert.Equal(false, CheckValidOfCopy(true));
        }

        static int IndexOf(byte[] bytes, byte[] part)
        {
            for (int i = 0; i + part.Length <= bytes.Length; i++)
            {
                int j = 0;
                while (j < part.Length && bytes[i + j] == part[j]) j++;
                if (j == part.Length) return i;
            }
            return -1;
        }

        [Fact]
        public void PrintServerResources_SettingsAndValid()
        {
            Assert.Equal("Root", PrintServer.GetSettings().DocumentElement.Name);
            Assert.Equal("PrintServer", PrintServer.GetCommonValue("Name"));
            Assert.Null(PrintServer.GetCommonValue("Missing"));
            Assert.NotNull(PrintServer.GetXMLStream("Data.xml"));
            Assert.NotNull(PrintServer.GetHTMLStream("Start.html"));
            Assert.Equal(32, PrintServer.GetIcon("App.ico", new Size(32, 32)).Width);
            Assert.True(PrintServer.CheckValid());
        }

        [Fact]
        public void ServerResources_SettingsAndValid()
        {
            Assert.Equal(Server.WhiteLabelEnum.dorvono, Server.GetWhiteLabel());
            Assert.Equal("Server", Server.GetCommonValue("Name"));
            Assert.Equal("GalviTro2008", Server.GetProgramSettingsValue("ProductName"));
            Assert.Null(Server.GetProgramSettingsValue("Name"));
            Assert.Equal(16, Server.GetImage("Logo.png").Width);
            Assert.True(Server.CheckValid());
        }
    }
}
