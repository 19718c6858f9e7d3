using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Specialized;

namespace HelperClasses
{
	/// <summary>
	/// Summary description for CLShellStarter.
	/// </summary>
	public class CLShellStarter
	{
		public enum ThreadState 
		{
			Running = 0,
			Stopped = 16,
			Error = -1,
		}

		#region public methods
		/// <summary>
		/// Constructor
		/// </summary>
		public CLShellStarter()
		{
		}


		public int ShellExecute(string Command, string Arguments, bool WaitForExit)
		{
			return ShellExecute(Command, Arguments, WaitForExit, true, null);
		}

		/// <summary>
		/// Executes a Command with Arguments, with or without waiting for the Shell to Quit
		/// </summary>
		/// <param name="Command">Commandline to execute (including Whole Path to Application)</param>
		/// <param name="Arguments">Arguments to be passed to the Commandline</param>
		/// <param name="WaitforExit">true to wait for the end of shell execution</param>
		/// <param name="EnvironmentVariables">Environment Variables to be given with the specified CommandLine</param>
		/// <returns>0 if waiting for exit, otherwise the process id; -1 if the command could not be started</returns>
		public int ShellExecute(string Command, string Arguments, bool WaitForExit, StringDictionary EnvironmentVariables)
		{
			return ShellExecute(Command, Arguments, WaitForExit, false, EnvironmentVariables);
		}

		/// <summary>
		/// Executes a Command with Arguments, with or without waiting for the Shell to Quit
		/// </summary>
		/// <param name="Command">Commandline to execute (including Whole Path to Application)</param>
		/// <param name="Arguments">Arguments to be passed to the Commandline</param>
		/// <param name="WaitforExit">true to wait for the end of shell execution</param>
		/// <param name="UseShellExecute">true executes by Windows-API ShellExecute() , otherwise by CreateProcess()</param>
		/// <param name="EnvironmentVariables">Environment Variables to be given with the specified CommandLine</param>
		/// <returns>0 if waiting for exit, otherwise the process id; -1 if the command could not be started</returns>
		public int ShellExecute(string Command, string Arguments, bool WaitForExit, bool UseShellExecute, StringDictionary EnvironmentVariables)
		{
					
			Process p=null;
			try
			{
				p=new Process();
				p.EnableRaisingEvents=false;
				p.StartInfo.FileName=Command;

				int _pos=Command.LastIndexOf("\\");
				string _path=null;
				if (_pos!=-1)
				{
					_path=Command.Substring(0,_pos);
				}

				p.StartInfo.WorkingDirectory=_path;
				p.StartInfo.Arguments=Arguments;
				p.StartInfo.UseShellExecute=UseShellExecute;
				if (EnvironmentVariables!=null)
				{
					p.StartInfo.UseShellExecute=false;
					foreach (System.Collections.DictionaryEntry _Item in EnvironmentVariables)
					{
						p.StartInfo.EnvironmentVariables[_Item.Key.ToString()]=_Item.Value.ToString();
					}
					p.StartInfo.CreateNoWindow=true;
				}
				p.Start();

				if (WaitForExit==true)
				{
					while(p.HasExited==false)
						Thread.Sleep(0);
					return 0;
				}
				else
					return p.Id;
			}
			catch (Exception )
			{
				return -1;
			}
			finally
			{
				if (p!=null)
					p.Dispose();
			}
			
		}

		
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
				return p.Threads[0].ThreadState;
			}
			else
			{
				return System.Diagnostics.ThreadState.Unknown;
			}
		}

		public HelperClasses.CLShellStarter.ThreadState HasThreadFinished(int id)
		{			
			try
			{
				Process p = Process.GetProcessById(id);
				if (p == null)
				{
					return ThreadState.Error;
				}
				else if (p.HasExited)
				{
					return ThreadState.Stopped;
				}
				else
				{
					return ThreadState.Running;
				}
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
		#endregion
	}
}
