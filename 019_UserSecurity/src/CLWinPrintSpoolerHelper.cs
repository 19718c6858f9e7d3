using Microsoft.Win32;
using System;
public static class CLWinPrintSpoolerHelper
{
	public static void SetSpoolerDirectory()
	{
		try
		{
			string spoolDirectory = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\Spool\\PRINTERS";
			using (RegistryKey printersKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers"))
			if (printersKey != null)
			{
				string[] subKeyNames = printersKey.GetSubKeyNames();
				for (int i = 0; i < subKeyNames.Length; i++)
				{
					using (RegistryKey printerKey = printersKey.OpenSubKey(subKeyNames[i], writable: true))
					if (printerKey != null && printerKey.GetValue("Print Processor") != null)
					{
						string printProcessor = printerKey.GetValue("Print Processor").ToString();
						if (printProcessor.ToLower() == "icfaxprocessor" || printProcessor.ToLower() == "icprintprocessor" || printProcessor.ToLower() == "svprintprocessor")
						{
							if (printerKey.GetValue("SpoolDirectory") == null || printerKey.GetValue("SpoolDirectory").ToString().Length == 0)
							{
								printerKey.SetValue("SpoolDirectory", spoolDirectory);
							}
						}
						printerKey.Close();
					}
					else
					{
						printerKey?.Close();
					}
				}
				printersKey.Close();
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
			using (RegistryKey printersKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers"))
			if (printersKey != null)
			{
				string[] subKeyNames = printersKey.GetSubKeyNames();
				for (int i = 0; i < subKeyNames.Length; i++)
				{
					using (RegistryKey printerKey = printersKey.OpenSubKey(subKeyNames[i], writable: true))
					if (printerKey != null && printerKey.GetValue("Print Processor") != null)
					{
						string printProcessor = printerKey.GetValue("Print Processor").ToString();
						if (printProcessor.ToLower() == "icfaxprocessor" || printProcessor.ToLower() == "icprintprocessor" || printProcessor.ToLower() == "svprintprocessor")
						{
							object attributesValue = printerKey.GetValue("Attributes");
							if (attributesValue != null)
							{
								int attributes = 0;
								int.TryParse(attributesValue.ToString(), out attributes);
								int newAttributes = attributes | 0x200 | 1;
								printerKey.SetValue("Attributes", newAttributes);
							}
						}
						printerKey.Close();
					}
					else
					{
						printerKey?.Close();
					}
				}
				printersKey.Close();
			}
		}
		catch
		{
		}
	}
}
