/*
 * Command-line tool that manages one Windows service, whose name is held in a static field,
 * according to the first argument. It can change the service's start mode through WMI, install or
 * uninstall it with installutil, start it, or restart it within one shared timeout. The command
 * word is matched case-insensitively via ToUpper. An empty or unrecognised argument list exits
 * without doing anything. The start-mode, start and restart actions discard any exception, so a
 * failure there leaves no trace.
 */
using System;
using System.Management;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;

using HelperClasses;
using System.ServiceProcess;

namespace CalbeLio
{
    static class Program
    {
        static string s_ServiceName = "HotSpotService";
        static string s_ServiceFileName = "hotspotservice.exe";

        static void Main(string[] args)
        {
            if (args.Length == 0)
                return;
            // CHANGESTARTMODE needs a second argument holding the mode; without it this check
            // fails, none of the later checks match, and the program exits.
            if (args[0].ToUpper() == "CHANGESTARTMODE" && args.Length > 1)
            {
                ChangeStartMode(args[1]);
                return;
            }
            if (args[0].ToUpper() == "INSTALLSERVICE")
            {
                InstallService(true);
                return;
            }
            if (args[0].ToUpper() == "UNINSTALLSERVICE")
            {
                InstallService(false);
                return;
            }
            if (args[0].ToUpper() == "RUNSERVICE")
            {
                RunService();
                return;
            }
            if (args[0].ToUpper() == "RESTARTSERVICE")
            {
                // The 120000 ms covers the stop and the following start together, not two minutes
                // each.
                RestartService(120000);
                return;
            }
        }

        private static void ChangeStartMode(string mode)
        {
            if (string.IsNullOrEmpty(mode))
                return;
            // The mode is compared case-sensitively, so "manual" is rejected; only these three
            // exact spellings reach WMI.
            if (mode != "Automatic" && mode != "Manual" && mode != "Disabled")
                return;
            try
            {
                // The WMI path selects the Win32_Service instance by its Name key, and
                // InvokeMethod calls its ChangeStartMode method with the mode as the only
                // argument; the method's return code is not examined.
                ManagementObject service = new ManagementObject(new ManagementPath("Win32_Service.Name='" + s_ServiceName + "'"));
                object[] args = { mode };
                service.InvokeMethod("ChangeStartMode", args);
            }
            catch 
            { 
            }
        }


        private static void InstallService(bool install)
        {
            String installUtilPath = RuntimeEnvironment.GetRuntimeDirectory();
            // Swapping Framework64 for Framework points at the 32-bit runtime directory; that
            // directory ends with a separator, which is why the file name is appended directly.
            installUtilPath = installUtilPath.Replace("Framework64", "Framework");
            // When installutil.exe is not there, the method returns without installing anything or
            // reporting it.
            if (File.Exists(installUtilPath + "installutil.exe"))
            {
                // The service executable is expected beside this program's own assembly; a path
                // containing a space is quoted so installutil receives it as one argument.
                String appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                appPath += "\\" + s_ServiceFileName;
                if (appPath.IndexOf(" ") != -1)
                    appPath = "\"" + appPath + "\"";
                String arguments = "/i";
                if (!install)
                    arguments = "/u";

                CLShellStarter shellStarter = new CLShellStarter();
                // Passing true blocks until installutil exits; /LogToConsole=false keeps
                // installutil from writing its log to the console.
                shellStarter.ShellExecute(installUtilPath + "installutil.exe", arguments + " /LogToConsole=false " + appPath, true);
            }
        }

        static private void RunService()
        {
            try
            {
                ServiceController controller = new ServiceController(s_ServiceName);
                controller.Start();
            }
            catch
            {
            }
        }

        private static void RestartService(int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(s_ServiceName);
            try
            {
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // Stop is only requested when the service is not already stopped. WaitForStatus
                // throws when the timeout passes, and the catch below swallows that, so a slow
                // stop skips the start.
                if (service.Status != ServiceControllerStatus.Stopped)
                    service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // The start gets whatever is left of the budget: with 120000 ms and a stop that
                // took 30000 ms, 90000 ms remain.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch
            {
            }
        }
    }
}
