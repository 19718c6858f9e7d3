using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Updater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    /// <summary>
    /// A temporary install: the service folder (with its Update folders) registered under the key the updater reads,
    /// update*.dat beside the updater, the log in the temporary folder.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        const string ServiceKey = @"SOFTWARE\blue image\GalviTro2008 Service";
        static readonly string AppDir = CLUpdateCommand.GetAppPath();
        readonly string root = Path.Combine(Path.GetTempPath(), "updtest" + Guid.NewGuid().ToString("N"));
        readonly string service, log;
        readonly object oldServicePath;

        public UpdaterTests()
        {
            service = Path.Combine(root, "Service");
            Directory.CreateDirectory(Path.Combine(service, "Update", "ClientUpdate"));
            Directory.CreateDirectory(Path.Combine(service, "Update", "ServerUpdate"));
            oldServicePath = Registry.LocalMachine.CreateSubKey(ServiceKey).GetValue("Path");
            Registry.LocalMachine.CreateSubKey(ServiceKey).SetValue("Path", service);
            log = Path.Combine(root, "log.txt");
            typeof(UpdaterDialog).GetField("m_LogFilePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, log);
            File.WriteAllText(Path.Combine(AppDir, "upd_src.txt"), "new");
            File.WriteAllText(Path.Combine(AppDir, "update.dat"),
                "[Description]\nde=Neue Version\nen=New version\n\n[Commands]\n" +
                "C0=1|Copy|upd_src.txt|[SERVICE]\\|||False|\n" +
                "C1=1|Copy missing|upd_missing.txt|[SERVICE]\\|||False|\n" +
                "C2=15|Message|Hello|Updater|||False|\n");
            File.WriteAllText(Path.Combine(AppDir, "update_client.dat"), "[Commands]\n");
            File.WriteAllText(Path.Combine(AppDir, "update_server.dat"), "[Commands]\n");
        }

        public void Dispose()
        {
            if (oldServicePath != null) Registry.LocalMachine.CreateSubKey(ServiceKey).SetValue("Path", oldServicePath);
            else Registry.LocalMachine.CreateSubKey(ServiceKey).DeleteValue("Path", false);
            foreach (string f in new[] { "update.dat", "update_client.dat", "update_server.dat", "upd_src.txt" })
                File.Delete(Path.Combine(AppDir, f));
            Directory.Delete(root, true);
        }

        void AssertUpdated()
        {
            Assert.Equal("new", File.ReadAllText(Path.Combine(service, "upd_src.txt")));
            Assert.True(File.Exists(Path.Combine(service, "Update", "ClientUpdate", "update_client.dat")));
            Assert.True(File.Exists(Path.Combine(service, "Update", "ServerUpdate", "update_server.dat")));
            Assert.Contains("upd_missing.txt", File.ReadAllText(log));
        }

        [Fact]
        public void SilentUpdateRunsCommandsLogsErrorsAndStagesDatFiles()
        {
            UpdaterDialog.StartSilentUpdate();
            AssertUpdated();
        }

        [Fact]
        public void WizardShowsDescriptionAndContinueRunsUpdate()
        {
            System.Globalization.CultureInfo ui = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de-AT");
            using (UpdaterDialog dlg = new UpdaterDialog(new string[0]))
            {
                Label desc = (Label)typeof(UpdaterDialog).GetField("lblDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
                Assert.Equal("Neue Version", desc.Text);
                UpdaterDialog.SilentUpdate = true; // skips the message box
                try { typeof(UpdaterDialog).GetMethod("btnContinue_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty }); }
                finally { UpdaterDialog.SilentUpdate = false; System.Threading.Thread.CurrentThread.CurrentUICulture = ui; }
            }
            AssertUpdated();
        }

        [Fact]
        public void CommandParsesAndSerialises()
        {
            string line = "1|Copy|sub\\a.dll|[SERVICE]\\sub\\a.dll|p3|p4|True|";
            CLUpdateCommand cmd = CLUpdateCommand.FromString(line);
            Assert.Equal(CLUpdateCommand.CommandTypeEnm.Copy, cmd.CommandType);
            Assert.True(cmd.Force);
            Assert.Equal(line, cmd.ToString());
            Assert.Equal("1|Copy|sub\\a.dll|[SERVICE]\\sub\\a.dll|p3|p4|True|", cmd.ToStringWOSourcePath());
            Assert.Equal("1|Copy|a.dll|[SERVICE]\\a.dll|||False|", CLUpdateCommand.FromString("1|Copy|x\\y\\a.dll|[SERVICE]\\a.dll|||False|").ToStringWOSourcePath());
            Assert.Null(CLUpdateCommand.FromString("#1|Copy|a|b|||False|"));
            Assert.Null(CLUpdateCommand.FromString("1|Copy|a|b"));
        }

        [Fact]
        public void VariablesResolveToThePathsTheProgramsWrite()
        {
            // the keys the hotspot (011 WLANService.SetPath) and PrintBill (016 App.WritePathToRegistry) write
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Northwind Vendor\GalviTro WLAN").SetValue("Path", "/w");
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\dorvono\GalviTro2008 CALTETIA").SetValue("Path", "/c");
            try
            {
                Assert.Equal("/w|/c|" + service + @"\Update\ClientUpdate|" + AppDir + "|[NONE]",
                    CLUpdateCommand.ReplaceVariables("[ICWLAN]|[CALTETIA]|[CLIENTUPDATE]|[APPPATH]|[NONE]"));
                Assert.Equal("", CLUpdateCommand.ReplaceVariables(null));
                // an empty payment terminal path falls back to the GalviTro2008 key
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\blue image\PaymentTerminal").SetValue("Path", "");
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\blue image\GalviTro2008 PaymentTerminal").SetValue("Path", "/p");
                Assert.Equal("/p", CLUpdateCommand.ReplaceVariables("[PAYMENTTERMINAL]"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Northwind Vendor\GalviTro WLAN", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\dorvono\GalviTro2008 CALTETIA", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\blue image\PaymentTerminal", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\blue image\GalviTro2008 PaymentTerminal", false);
            }
        }

        static bool Run(string line, out string error)
        {
            return CLUpdateCommand.FromString(line).Execute(out error);
        }

        [Fact]
        public void FileCommandsFollowTheirRules()
        {
            string error;
            // copy: a source without [ is taken from the updater folder; a target ending in \ gets its file name
            Assert.True(Run("1|c|upd_src.txt|[SERVICE]\\|||False|", out error));
            Assert.False(Run("1|c|upd_src.txt|[SERVICE]\\nodir\\x.txt|||False|", out error));
            Assert.Contains("Directory not found", error);
            // move
            File.WriteAllText(Path.Combine(service, "m.txt"), "m");
            Assert.True(Run("2|m|[SERVICE]\\m.txt|[SERVICE]\\Update\\|||False|", out error));
            Assert.True(File.Exists(Path.Combine(service, "Update", "m.txt")) && !File.Exists(Path.Combine(service, "m.txt")));
            // a move replaces an existing target; without a source it keeps the target
            File.WriteAllText(Path.Combine(service, "m.txt"), "m2");
            Assert.True(Run("2|m|[SERVICE]\\m.txt|[SERVICE]\\Update\\|||False|", out error));
            Assert.Equal("m2", File.ReadAllText(Path.Combine(service, "Update", "m.txt")));
            Assert.False(Run("2|m|[SERVICE]\\m.txt|[SERVICE]\\Update\\|||False|", out error));
            Assert.Equal("m2", File.ReadAllText(Path.Combine(service, "Update", "m.txt")));
            // create directory only where the conditional folder exists
            Assert.False(Run("16|d|[SERVICE]\\A|[SERVICE]\\missing|||False|", out error));
            Assert.True(Run("16|d|[SERVICE]\\A\\B|[SERVICE]|||False|", out error));
            Assert.True(Directory.Exists(Path.Combine(service, "A", "B")));
            // delete file, delete directory with its content
            Assert.True(Run("3|x|[SERVICE]\\upd_src.txt||||False|", out error));
            Assert.False(File.Exists(Path.Combine(service, "upd_src.txt")));
            Assert.True(Run("12|x|[SERVICE]\\A||||False|", out error));
            Assert.False(Directory.Exists(Path.Combine(service, "A")));
            Assert.False(Run("12|x|[SERVICE]\\A||||False|", out error));
            // move after reboot needs the source; wait needs a number
            Assert.False(Run("17|r|upd_missing.txt|[SERVICE]\\|||False|", out error));
            Assert.Contains("Source not found", error);
            Assert.False(Run("11|w|soon||||False|", out error));
        }

        [Fact]
        public void RegistryCommandsWriteNumbersAsDwordAndDeleteValueOrKey()
        {
            const string key = @"SOFTWARE\blue image\UpdaterTest";
            string error;
            try
            {
                Assert.True(Run("6|w|" + key + "|Count|21||False|", out error));
                Assert.True(Run("6|w|" + key + "|Dir|[SERVICE]||False|", out error));
                RegistryKey k = Registry.LocalMachine.OpenSubKey(key);
                Assert.Equal(21, k.GetValue("Count"));
                Assert.Equal(service, k.GetValue("Dir"));
                Assert.True(Run("8|d|" + key + "|Count|||False|", out error));
                Assert.Null(Registry.LocalMachine.OpenSubKey(key).GetValue("Count"));
                Assert.True(Run("8|d|" + key + "||||False|", out error));
                Assert.Null(Registry.LocalMachine.OpenSubKey(key));
            }
            finally { Registry.LocalMachine.DeleteSubKeyTree(key, false); }
        }

        [Fact]
        public void FrameworkCheckReadsTheReleaseOfEachVersion()
        {
            const string key = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            object old = Registry.LocalMachine.CreateSubKey(key).GetValue("Release");
            string error;
            try
            {
                Registry.LocalMachine.CreateSubKey(key).SetValue("Release", 378675);
                Assert.True(Run("19|f|4.5 Full||||False|", out error));
                Assert.False(Run("19|f|9.9||||False|", out error));
                Assert.Contains("Not found", error);
            }
            finally
            {
                if (old != null) Registry.LocalMachine.CreateSubKey(key).SetValue("Release", old);
                else Registry.LocalMachine.CreateSubKey(key).DeleteValue("Release", false);
            }
        }
    }
}
