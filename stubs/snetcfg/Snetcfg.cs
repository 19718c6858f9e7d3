// Stand-in for snetcfg.exe, the Windows tool that installs ("-l <inf> -c s -i <component>") or removes ("-u <component>")
// a network filter driver. There is no driver to install here: each call is recorded as one line
// "time|working folder|arguments" in $SNETCFG_LOG (default /tmp/snetcfg.log).
using System;
using System.IO;

namespace SnetcfgStandIn
{
    public static class Snetcfg
    {
        public static int Main(string[] args)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|" + Environment.CurrentDirectory + "|" + string.Join(" ", args);
            File.AppendAllText(Environment.GetEnvironmentVariable("SNETCFG_LOG") ?? "/tmp/snetcfg.log", line + Environment.NewLine);
            int i = Array.IndexOf(args, "-i"), u = Array.IndexOf(args, "-u");
            if (i >= 0 && i + 1 < args.Length)
                Console.WriteLine("Installing " + args[i + 1] + "... done.");
            else if (u >= 0 && u + 1 < args.Length)
                Console.WriteLine("Uninstalling " + args[u + 1] + "... done.");
            else
            {
                Console.Error.WriteLine("usage: snetcfg -l <inf> -c s -i <component> | snetcfg -u <component>");
                return 1;
            }
            return 0;
        }
    }
}
