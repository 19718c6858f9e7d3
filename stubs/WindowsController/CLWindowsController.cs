// Stand-in for the Windows shutdown host (ExitWindowsEx with the shutdown privilege). It does not stop this
// machine: it records the request, one "time|option|force" line, in the file named by the environment variable
// EXIT_WINDOWS_LOG, else /tmp/ExitWindowsRequests.
using System;
using System.IO;

namespace HelperClasses
{
    public class CLWindowsController
    {
        public static void ExitWindows(RestartOptions how, bool force)
        {
            string log = Environment.GetEnvironmentVariable("EXIT_WINDOWS_LOG");
            File.AppendAllText(string.IsNullOrEmpty(log) ? "/tmp/ExitWindowsRequests" : log,
                DateTime.Now.ToString("s") + "|" + how + "|" + force + Environment.NewLine);
        }
    }
}
