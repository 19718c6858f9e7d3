/*
 * Launches external programs through System.Diagnostics.Process and reports each launch attempt
 * through the ProcessStarted event, whose arguments carry the command and an error flag. The
 * four-argument ShellExecute does the work. Another overload forwards with no working directory,
 * and a third first splits one command line into program and arguments. A waited launch returns 0
 * and an unwaited one returns the process id. A failed start also returns 0, so callers can only
 * tell failure apart through the event. Two query methods inspect a process by id afterwards.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace HelperClasses
{
	public class CLShellStarter
	{
		/// <summary>
		/// These are this class's own status codes, returned by HasThreadFinished and distinct from
		/// System.Diagnostics.ThreadState.
		/// </summary>
		public enum ThreadState
		{
			Running = 0,
			Stopped = 16,
			Error = -1
		}

		public delegate void ProcessStartedEventHandler(object sender, ProcessStartedEventArgs e);

		public event ProcessStartedEventHandler ProcessStarted;

		public CLShellStarter()
		{
		}

		public int ShellExecute(string Command, string Arguments, bool WaitForExit)
		{
			return ShellExecute( Command,  Arguments,  WaitForExit, null);
		}

		public int ShellExecute(string Command, string Arguments, bool WaitForExit, string wrkDirectory)
		{
			try
			{
				
				using (Process proc = new Process())
				{
			
				proc.EnableRaisingEvents = false;
				proc.StartInfo.FileName = Command;
				// check if there are any backslashes and set the working directory accordingly
				int pos = Command.LastIndexOf("\\");
				// An explicit working directory wins; otherwise C:\tools\a.exe runs in C:\tools,
				// and a bare name leaves it null.
				if ( pos != -1 && wrkDirectory == null)
				    wrkDirectory = Command.Substring(0, pos);

				proc.StartInfo.WorkingDirectory = wrkDirectory;

				proc.StartInfo.Arguments= Arguments;
				// When Start reports that no process was started, the event is raised with Error
				// set and 0 is returned.
				if(proc.Start())
					OnProcessStarted(new ProcessStartedEventArgs(Command, false));
				else
				{
					OnProcessStarted(new ProcessStartedEventArgs(Command, true));
					return 0;
				}

				if (WaitForExit)
				{
					// This polls every 100 ms with no timeout, so a program that never exits holds
					// the caller here indefinitely.
					while (proc.HasExited == false)
						Thread.Sleep(100);
					return 0;
				}
				else
					return proc.Id;
				}
			}
      
			catch (Exception)
			{
				// Any exception, such as a missing file, sets Error in the event and also returns
				// 0.
				OnProcessStarted(new ProcessStartedEventArgs(Command, true));
				return 0;
			}
		}

		public int ShellExecute(string CommandWithArguments, bool WaitForExit)
		{
			String Command = null;
			String Arguments = null;

			CommandWithArguments = CommandWithArguments.Trim();
			//here we check if the Command also parameters
			if(CommandWithArguments.StartsWith("\""))
			{
				// The search for the closing quote starts at index 2, or at the end for very short
				// input. For "C:\a b\x.exe" /q, end is 13, Command is C:\a b\x.exe and Arguments
				// is " /q" with its leading space.
				int end = CommandWithArguments.IndexOf("\"", Math.Min(2, CommandWithArguments.Length));
				if (end == -1)
				{
					// Without a closing quote, everything after the opening quote becomes the
					// command.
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
                // Unquoted input splits at the first space: notepad a.txt gives notepad and a.txt.
                Command = CommandWithArguments.Substring(0, CommandWithArguments.IndexOf(" "));
                Arguments= CommandWithArguments.Substring(CommandWithArguments.IndexOf(" ") + 1);
			}

			return ShellExecute(Command, Arguments, WaitForExit);
		}

		/// <summary>
		/// Returns the state of the process's first thread, or Unknown when GetProcessById throws
		/// ArgumentException because no process has that id.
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

			if( p != null)
				return p.Threads[0].ThreadState;
			else
				return System.Diagnostics.ThreadState.Unknown;
		} 
  
		/// <summary>
		/// An id that no longer exists counts as Stopped, while any other exception yields Error.
		/// </summary>
		public ThreadState HasThreadFinished(int id)
		{
			try
			{
				Process p = Process.GetProcessById(id);
				if (p == null)
					return ThreadState.Error;

				if (p.HasExited)
					return ThreadState.Stopped;
				else
					return ThreadState.Running;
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
		/// Subscribers run synchronously on the thread that called ShellExecute; with none
		/// attached, the notification is dropped.
		/// </summary>
		protected void OnProcessStarted(ProcessStartedEventArgs e)
		{
			if (ProcessStarted != null)
				ProcessStarted(this, e);
		}
	}

	/// <summary>
	/// ShellExecute creates one of these per launch attempt; Error is true when the process did not
	/// start or starting threw.
	/// </summary>
	public class ProcessStartedEventArgs : EventArgs
	{

		private string m_FileName;
		private bool m_Error;

		public bool Error
		{
			get
			{
			   return m_Error;
			}

			set
			{
				 m_Error= value;
			}
		}

		public string FileName
		{
			get
			{
				return m_FileName;
			}
			set
			{
			   m_FileName = value;
			}
		}

		public ProcessStartedEventArgs(string FileName, bool Error)
		{
			m_FileName = FileName;
			m_Error = Error;
		}

	}
}
