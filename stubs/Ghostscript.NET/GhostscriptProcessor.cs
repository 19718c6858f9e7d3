// Stand-in for Ghostscript.NET's GhostscriptProcessor (the library is not served by the package mirror).
// It holds only the members PrintBill uses: it runs Debian's gs program (package ghostscript) with the
// same arguments and hands gs's output lines on to this process's standard output and error.
using System;
using System.Diagnostics;
using System.Text;

namespace Ghostscript.NET.Processor
{
    public class GhostscriptProcessorEventArgs : EventArgs
    {
    }

    public class GhostscriptProcessorProcessingEventArgs : EventArgs
    {
    }

    public class GhostscriptProcessor : IDisposable
    {
        public void Process(string[] args)
        {
            StringBuilder arguments = new StringBuilder();
            foreach (string arg in args)
            {
                arguments.Append(arguments.Length == 0 ? "" : " ").Append('"').Append(arg.Replace("\"", "\\\"")).Append('"');
            }

            ProcessStartInfo startInfo = new ProcessStartInfo("gs", arguments.ToString());
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            using (System.Diagnostics.Process gs = new System.Diagnostics.Process())
            {
                gs.StartInfo = startInfo;
                gs.OutputDataReceived += (sender, e) => { if (e.Data != null) Console.Out.WriteLine(e.Data); };
                gs.ErrorDataReceived += (sender, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
                gs.Start();
                // without -dBATCH gs reads further commands from its input: end it
                gs.StandardInput.Close();
                gs.BeginOutputReadLine();
                gs.BeginErrorReadLine();
                gs.WaitForExit();

                if (gs.ExitCode != 0)
                {
                    throw new InvalidOperationException("gs ended with exit code " + gs.ExitCode);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
