/*
 * Writes the program folder into the registry, then picks a window from a two-part command line
 * and runs it as the WPF application. The first argument selects the mode. SHOWPRINTFILE and
 * SHOWPRINTFILE2 open PSPreviewWindow, and SHOWXPS and SHOWXPS2 open MainWindow. The "2" variants
 * replace the second argument with a fixed folder and pass true instead of false. SHOWCONFIG takes
 * a culture name, shows a connection dialog and opens the printer setup only if that dialog is
 * confirmed. Any other argument count or keyword ends Main without showing a window.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using DalvaRia.CommonObjects;
using DalvaRia;
using System.Threading;
using PrintBill.Classes;
using GalviTro.CommonObjects;
using System.Globalization;

namespace PrintBill
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// WPF windows must be created on a single-threaded apartment thread, and this custom Main
        /// creates them directly.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Runs before any argument check, so every launch writes the path, including launches
            // with unrecognised arguments.
            WritePathToRegistry();
            if ((args.Length == 2) && (args[0] == "SHOWPRINTFILE"))
            {
                try
                {
                    // The UI culture comes from the runtime settings. If that fails, for example
                    // because the name is not a valid culture, the thread keeps its default
                    // culture.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
                }
                catch { }
                // false tells the preview window that the second argument is Base64-encoded and
                // must be decoded.
                PSPreviewWindow window = new PSPreviewWindow(args[1], false);
                App app = new App();
                app.Run(window);
            }
            else if ((args.Length == 2) && (args[0] == "SHOWPRINTFILE2"))
            {
                // The caller's path is discarded, and true makes the window use this fixed folder
                // as given, without decoding.
                args[1] = @"C:\ProgramData\dorvono\PrintPreview\standard";
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
                }
                catch { }
                PSPreviewWindow window = new PSPreviewWindow(args[1], true);
                App app = new App();
                app.Run(window);
            }
            else if ((args.Length == 2) && (args[0] == "SHOWXPS"))
            {
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
                }
                catch { }
                MainWindow window = new MainWindow(args[1], false);
                App app = new App();
                app.Run(window);
            }
            else if ((args.Length == 2) && (args[0] == "SHOWXPS2"))
            {
                args[1] = @"c:\programdata\dorvono\PrintPreview\standard";
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
                }
                catch { }
                MainWindow window = new MainWindow(args[1], true);
                App app = new App();
                app.Run(window);
            }
            else if ((args.Length == 2) && (args[0] == "SHOWCONFIG"))
            {
                try
                {
                    // In this mode the culture name is taken from the command line instead of the
                    // runtime settings.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(args[1]);
                }
                catch { }
                ConnectionDialog connectionDialog = new ConnectionDialog();
                // The setup window is created before the dialog is shown, but it only runs if the
                // dialog returns true.
                PrinterSetupDialog window = new PrinterSetupDialog();

                // ShowDialog returns a nullable bool, so a result of false or null both end Main
                // without opening the setup window.
                if (connectionDialog.ShowDialog() == true)
                {
                    App app = new App();
                    app.Run(window);
                }
            }
        }

        private static void WritePathToRegistry()
        {
            try
            {
                CLRegistry registry = new CLRegistry();
                // Writes under HKLM. Any exception, such as missing write rights, is swallowed so
                // that startup continues.
                registry.WriteRegistryKey(Registry.LocalMachine,
                                              "SOFTWARE\\dorvono\\GalviTro2008 CALTETIA",
                                              "Path",
                                              HelperClasses.GetAppPath());
            }
            catch (Exception)
            {
            }
        }
    }
}
