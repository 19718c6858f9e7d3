using Microsoft.Win32;
using System;
public static class CLWinPrintSpoolerHelper
{
	public static void SetSpoolerDirectory()
	{
		try
		{
			string data = (string)Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Spool\\PRINTERS";
			using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers"))
			if (registryKey != null)
			{
				string[] subKeyNames = registryKey.GetSubKeyNames();
				for (int i = 0; i < subKeyNames.Length; i++)
				{
					using (RegistryKey registryKey2 = registryKey.OpenSubKey(subKeyNames[i], writable: true))
					if (registryKey2 != null && registryKey2.GetValue("Print Processor") != null)
					{
						string text = registryKey2.GetValue("Print Processor").ToString();
						if (text.ToLower() == "icfaxprocessor" || text.ToLower() == "icprintprocessor" || text.ToLower() == "svprintprocessor")
						{
							if (registryKey2.GetValue("SpoolDirectory") == null || registryKey2.GetValue("SpoolDirectory").ToString().Length == 0)
							{
								registryKey2.SetValue("SpoolDirectory", data);
							}
						}
						registryKey2.Close();
					}
					else
					{
						registryKey2?.Close();
					}
				}
				registryKey.Close();
			}
		}
		catch
		{
		}
	}

	public static void SetPrinterSettings()
	{
		try
		{
			using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers"))
			if (registryKey != null)
			{
				string[] subKeyNames = registryKey.GetSubKeyNames();
				for (int i = 0; i < subKeyNames.Length; i++)
				{
					using (RegistryKey registryKey2 = registryKey.OpenSubKey(subKeyNames[i], writable: true))
					if (registryKey2 != null && registryKey2.GetValue("Print Processor") != null)
					{
						string text = registryKey2.GetValue("Print Processor").ToString();
						if (text.ToLower() == "icfaxprocessor" || text.ToLower() == "icprintprocessor" || text.ToLower() == "svprintprocessor")
						{
							object value = registryKey2.GetValue("Attributes");
							if (value != null)
							{
								int value2 = 0;
								int.TryParse(value.ToString(), out value2);
								int value3 = value2 | 0x200 | 1;
								registryKey2.SetValue("Attributes", value3);
							}
						}
						registryKey2.Close();
					}
					else
					{
						registryKey2?.Close();
					}
				}
				registryKey.Close();
			}
		}
		catch
		{
		}
	}
}
