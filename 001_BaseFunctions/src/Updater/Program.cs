using System;
using System.Windows.Forms;

namespace Updater
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			if (args.Length >= 1 && args[0].ToUpper().Trim() == "SILENT")
			{
				UpdaterDialog.StartSilentUpdate();
				return;
			}
			Application.EnableVisualStyles();
			Application.Run(new UpdaterDialog(args));
		}
	}
}
