using HelperClasses;
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;
using UserSecurity;
namespace UpdateHelper
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			if (args.Length == 0)
			{
				return;
			}
			if (args.Length >= 1)
			{
				string verb = args[0].ToUpper().Trim();
				if (!(verb == "CHECKGINA"))
				{
					if (!(verb == "CHECKPRINTER"))
					{
						return;
					}
				}
				else
				{
					CheckGinaRegEntries();
					return;
				}
				CheckFileSystem();
			}
		}

		private static void CheckFileSystem()
		{
			try
			{
				if (new DriveInfo(Environment.GetFolderPath(Environment.SpecialFolder.System)).DriveFormat == "FAT32")
				{
					CLWinPrintSpoolerHelper.SetSpoolerDirectory();
				}
			}
			catch
			{
			}
		}

		private static void CheckGinaRegEntries()
		{
			CLRegistry registry = new CLRegistry();
			registry.DeleteRegistryKey(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon", "GinaDLL");
			CLUserSecurity.getInstance().InstallDwl();
		}
	}
}
