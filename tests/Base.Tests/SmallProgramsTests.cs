using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Win32;
using Xunit;

namespace Base.Tests
{
    // ClientSkinSetter, UpdateHelper: run as their users run them.
    public class SmallProgramsTests
    {
        static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;

        static string ProgramFolder(string part)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", part, "bin", Configuration, "net48"));
        }

        // A skin DLL: an assembly that embeds PicResources.Info.Settings.xml, as the builds of 006 do.
        static void MakeSkin(string path, string name, string updateName)
        {
            var assemblyName = new AssemblyName(Path.GetFileNameWithoutExtension(path));
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
            var module = builder.DefineDynamicModule(assemblyName.Name, Path.GetFileName(path));
            var xml = "<SkinSettings><Common><Name value=\"" + name + "\"/><UpdateName value=\"" + updateName + "\"/></Common></SkinSettings>";
            module.DefineManifestResource("PicResources.Info.Settings.xml", new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), ResourceAttributes.Public);
            builder.Save(Path.GetFileName(path));
        }

        static string SkinName(string path)
        {
            using (var stream = Assembly.Load(File.ReadAllBytes(path)).GetManifestResourceStream("PicResources.Info.Settings.xml"))
                return new StreamReader(stream).ReadToEnd();
        }

        static string InstallSkinSetter(string ieVersion)
        {
            string app = Path.Combine(Path.GetTempPath(), "skins" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(app, "Skins"));
            foreach (var file in Directory.GetFiles(ProgramFolder("007_ClientSkinSetter")))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            MakeSkin(Path.Combine(app, "Skins", "StandardIE6.dll"), "StandardIE6", "");
            MakeSkin(Path.Combine(app, "Skins", "StandardIE7.dll"), "StandardIE7", "");
            using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Internet Explorer"))
            {
                key.SetValue("Version", ieVersion);
                key.Flush();
            }
            return app;
        }

        static void RunSkinSetter(string app, string pending)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "ClientSkinSetter.exe") + "\"") { UseShellExecute = false, WorkingDirectory = "/" };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["PENDING_FILE_RENAME_OPERATIONS"] = pending;
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(60000));
        }

        [Theory]
        [InlineData("6.0.2900.5512", "StandardIE6")]
        [InlineData("8.0.7600.16385", "StandardIE7")]
        public void SkinSetterPicksTheSkinByInternetExplorerVersion(string ieVersion, string expected)
        {
            string app = InstallSkinSetter(ieVersion);
            RunSkinSetter(app, Path.Combine(app, "pending"));
            Assert.Contains("\"" + expected + "\"", SkinName(Path.Combine(app, "ClientResources.dll")));
        }

        [Fact]
        public void SkinSetterStagesTheSkinThatReplacesTheActiveOne()
        {
            string app = InstallSkinSetter("7.0");
            MakeSkin(Path.Combine(app, "ClientResources.dll"), "OldBlue", "");
            MakeSkin(Path.Combine(app, "Skins", "Blue.dll"), "Blue", "OldBlue");
            string pending = Path.Combine(app, "pending");
            RunSkinSetter(app, pending);
            Assert.Contains("\"Blue\"", SkinName(Path.Combine(app, "tempres2.dll")));
            Assert.Contains("\"OldBlue\"", SkinName(Path.Combine(app, "ClientResources.dll")));
            Assert.Equal(Path.Combine(app, "tempres2.dll") + "|" + Path.Combine(app, "ClientResources.dll"), File.ReadAllText(pending).Trim());
        }

        [Fact]
        public void SkinSetterStagesTheSkinOverAnEarlierStagedOne()
        {
            string app = InstallSkinSetter("7.0");
            MakeSkin(Path.Combine(app, "ClientResources.dll"), "OldBlue", "");
            MakeSkin(Path.Combine(app, "Skins", "Blue.dll"), "Blue", "OldBlue");
            File.WriteAllText(Path.Combine(app, "tempres2.dll"), "staged by an earlier run");
            RunSkinSetter(app, Path.Combine(app, "pending"));
            Assert.Contains("\"Blue\"", SkinName(Path.Combine(app, "tempres2.dll")));
        }

        [Fact]
        public void CheckGinaRemovesOnlyTheGinaValue()
        {
            const string winlogon = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon";
            using (var key = Registry.LocalMachine.CreateSubKey(winlogon))
            {
                key.SetValue("GinaDLL", "oldgina.dll");
                key.SetValue("Shell", "explorer.exe");
            }
            typeof(CLWinPrintSpoolerHelper).Assembly.GetType("UpdateHelper.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "checkgina " } });
            using (var key = Registry.LocalMachine.OpenSubKey(winlogon))
            {
                Assert.Null(key.GetValue("GinaDLL"));
                Assert.Equal("explorer.exe", key.GetValue("Shell"));
            }
        }

        [Fact]
        public void SpoolerDirectoryIsSetOnProductPrintersOnly()
        {
            const string printers = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers";
            Registry.LocalMachine.DeleteSubKeyTree(printers, false);
            using (var key = Registry.LocalMachine.CreateSubKey(printers + "\\Fax")) key.SetValue("Print Processor", "ICFaxProcessor");
            using (var key = Registry.LocalMachine.CreateSubKey(printers + "\\Office")) key.SetValue("Print Processor", "winprint");
            using (var key = Registry.LocalMachine.CreateSubKey(printers + "\\Kiosk"))
            {
                key.SetValue("Print Processor", "icprintprocessor");
                key.SetValue("SpoolDirectory", "D:\\Spool");
            }
            Registry.LocalMachine.CreateSubKey(printers + "\\Plain").Close();
            using (var key = Registry.LocalMachine.CreateSubKey(printers + "\\Shop")) key.SetValue("Print Processor", "svprintprocessor");

            CLWinPrintSpoolerHelper.SetSpoolerDirectory();

            using (var key = Registry.LocalMachine.OpenSubKey(printers))
            {
                string spool = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Spool\\PRINTERS";
                Assert.Equal(spool, key.OpenSubKey("Fax").GetValue("SpoolDirectory"));
                Assert.Equal(spool, key.OpenSubKey("Shop").GetValue("SpoolDirectory"));
                Assert.Null(key.OpenSubKey("Office").GetValue("SpoolDirectory"));
                Assert.Equal("D:\\Spool", key.OpenSubKey("Kiosk").GetValue("SpoolDirectory"));
            }
        }
    }
}
