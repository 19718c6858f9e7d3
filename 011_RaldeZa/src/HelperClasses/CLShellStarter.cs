/*
 * Starts external programs through System.Diagnostics.Process and reports each start attempt
 * through the ProcessStarted event. The string-only ShellExecute splits a command line into
 * program and arguments and passes them to the main overload. The main overload sets the working
 * directory, starts the process and raises the event with an error flag. It then either polls
 * until exit or returns the process id, which GetThreadState and HasThreadFinished take to look
 * the process up later.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace HelperClasses
{
    /// <summary>
    /// Event payload: the command that was run and whether starting it failed.
    /// </summary>
    public class ProcessStartedEventArgs : EventArgs
    {
        string m_FileName;
        bool m_Error;

        public bool Error
        {
            get { return this.m_Error; }
            set { this.m_Error = value; }
        }
        public string FileName
        {
            get { return this.m_FileName; }
            set { this.m_FileName = value; }
        }
        public ProcessStartedEventArgs(string FileName, bool Error)
        {
            this.m_FileName = FileName;
            this.m_Error = Error;
        }
    }

    public class CLShellStarter
    {
        public CLShellStarter()
        {
        }
        public delegate void ProcessStartedEventHandler(object sender, ProcessStartedEventArgs e);

        public event ProcessStartedEventHandler ProcessStarted;

        public int ShellExecute(string Command, string Arguments, bool WaitForExit)
        {
            return ShellExecute(Command, Arguments, WaitForExit, null);
        }

        /// <summary>
        /// Returns the process id when WaitForExit is false and the start succeeded. It returns 0
        /// after a waited process exits, when Start returns false, or on any exception, so 0 alone
        /// does not tell success from failure. Without wrkDirectory, the command's folder is used:
        /// "C:\Tools\a.exe" gives "C:\Tools". A command without a backslash leaves the working
        /// directory null.
        /// </summary>
        public int ShellExecute(string Command, string Arguments, bool WaitForExit, string wrkDirectory)
        {
            try
            {
                using (Process process = new Process())
                {
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = Command;
                int pos = Command.LastIndexOf(@"\");
                if (pos != -1 && wrkDirectory == null) wrkDirectory = Command.Substring(0, pos);
                process.StartInfo.WorkingDirectory = wrkDirectory;
                process.StartInfo.Arguments = Arguments;

                // ProcessStarted is raised on the calling thread before any waiting, so handlers
                // run before the program finishes.
                if (process.Start())
                {
                    this.OnProcessStarted(new ProcessStartedEventArgs(Command, false));
                }
                else
                {
                    this.OnProcessStarted(new ProcessStartedEventArgs(Command, true));
                    return 0;
                }
                if (WaitForExit)
                {
                    // Polls HasExited every 100 ms, holding the calling thread until the program
                    // exits.
                    while (!process.HasExited)
                    {
                        Thread.Sleep(100);
                    }
                    return 0;
                }
                // The Process object is disposed on leaving the using block, but the started
                // program keeps running and its id stays usable with GetProcessById.
                return process.Id;
                }
            }
            catch
            {
                this.OnProcessStarted(new ProcessStartedEventArgs(Command, true));
                return 0;
            }
        }

        /// <summary>
        /// Splits at the closing quote when the text starts with a quote, else at the first space.
        /// "\"C:\My Apps\a.exe\" -x" gives C:\My Apps\a.exe and " -x", keeping the leading space.
        /// "a.exe -x -y" gives a.exe and "-x -y". With an unclosed quote, everything after it
        /// becomes the command. Arguments is empty, never null, when there are none.
        /// </summary>
        public int ShellExecute(string CommandWithArguments, bool WaitForExit)
        {
            string Command = null;
            string Arguments = null;
            CommandWithArguments = CommandWithArguments.Trim();
            if (CommandWithArguments.StartsWith("\""))
            {
                int end = CommandWithArguments.IndexOf("\"", Math.Min(2, CommandWithArguments.Length));
                if (end == -1)
                {
                    Command = CommandWithArguments.Substring(1);
                    Arguments = "";
                }
                else
                {
                    Command = CommandWithArguments.Substring(1, end - 1);
                    Arguments = CommandWithArguments.Substring(end + 1);
                }
            }
            else if (CommandWithArguments.IndexOf(" ") == -1)
            {
                Command = CommandWithArguments;
                Arguments = "";
            }
            else
            {
                Command = CommandWithArguments.Substring(0, CommandWithArguments.IndexOf(" "));
                Arguments = CommandWithArguments.Substring(CommandWithArguments.IndexOf(" ") + 1);
            }


            return ShellExecute(Command, Arguments, WaitForExit);
        }

        /// <summary>
        /// Returns Unknown when no process has this id.
        /// </summary>
        public System.Diagnostics.ThreadState GetThreadState(int id)
        {
            Process p;
            try
            {
                p = Process.GetProcessById(id);
            }
            catch (ArgumentException)
            {
                p = null;
            }
            if (p != null)
            {
                // Reports the state of the first thread only.
                return p.Threads[0].ThreadState;
            }
            return System.Diagnostics.ThreadState.Unknown;
        }


        /// <summary>
        /// Declaring ThreadState here hides System.Diagnostics.ThreadState inside this class, which
        /// is why GetThreadState spells out the full name.
        /// </summary>
        public enum ThreadState
        { 
            Running = 0,
            Stopped = 16,
            Error = -1
        }

        /// <summary>
        /// Looks at the process as a whole, not at any thread: Running until the process has
        /// exited, Stopped after.
        /// </summary>
        public ThreadState HasThreadFinished(int id)
        {
            try
            {
                Process p = Process.GetProcessById(id);
                if (p == null) return ThreadState.Error;
                // An unknown id is an exited process; Error covers any other exception, such as
                // a process that cannot be queried.
                if (!p.HasExited) return ThreadState.Running;
                else return ThreadState.Stopped;
            }
            catch (ArgumentException)
            {
                return ThreadState.Stopped;
            }
            catch
            {
                return ThreadState.Error;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise calls the handlers synchronously on
        /// the current thread.
        /// </summary>
        protected void OnProcessStarted(ProcessStartedEventArgs e)
        {
            if (this.ProcessStarted != null)
            {
                ProcessStarted(this, e);
            }
        }
    }
}
