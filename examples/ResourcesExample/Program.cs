extern alias ClientRes;
extern alias PrintServerRes;
extern alias ServerRes;

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Client = ClientRes::ICResources;
using PrintServer = PrintServerRes::ICResources;
using Server = ServerRes::ICResources;

// The resources example.
//   ResourcesExample.exe               ClientResources (006) by culture, skin setting, CheckValid;
//                                      PrintServerResources (012) and ServerResources (013) settings, CheckValid
//   ResourcesExample.exe expand DIR    ClientResources.ExpandResources(DIR) and the files it wrote
//   ResourcesExample.exe check DLL     CheckValid of another build or copy of a resource assembly (loaded by path)
class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "expand")
        {
            return Expand(args[1]);
        }
        if (args.Length == 2 && args[0] == "check")
        {
            return Check(args[1]);
        }
        ShowClient();
        ShowServers();
        return 0;
    }

    static void ShowClient()
    {
        Console.WriteLine("ClientResources (006):");
        foreach (string culture in new string[] { "de-DE", "de", "fr-FR" })
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            Console.WriteLine("  " + culture + ": Start.html = " + Client.GetHTMLCode("Start.html").Trim());
        }
        Image logo = Client.GetImage("Logo.png");
        Console.WriteLine("  Logo.png: " + logo.Width + "x" + logo.Height);
        Icon icon = Client.GetIcon("print_preview.ico", new Size(32, 32));
        Console.WriteLine("  print_preview.ico: " + icon.Width + "x" + icon.Height);
        Console.WriteLine("  missing.png: " + (Client.GetImage("missing.png") == null ? "null" : "found"));
        Console.WriteLine("  GetSkinSetting(Common, Name): " + Client.GetSkinSetting("Common", "Name", "?"));
        Console.WriteLine("  GetSkinSetting(Common, Colour) default: " + Client.GetSkinSetting("Common", "Colour", "none"));
        Console.WriteLine("  CheckValid: " + Client.CheckValid());
    }

    static void ShowServers()
    {
        Console.WriteLine("PrintServerResources (012):");
        Console.WriteLine("  GetSettings root: " + PrintServer.GetSettings().DocumentElement.Name);
        Console.WriteLine("  GetCommonValue(Name): " + PrintServer.GetCommonValue("Name"));
        Console.WriteLine("  GetWhiteLabel: " + PrintServer.GetWhiteLabel());
        Console.WriteLine("  Logo.png: " + PrintServer.GetImage("Logo.png").Width + ", App.ico: " + PrintServer.GetIcon("App.ico", new Size(32, 32)).Width
            + ", Start.html: " + PrintServer.GetHTMLStream("Start.html").Length + " bytes, Data.xml: " + PrintServer.GetXMLStream("Data.xml").Length + " bytes");
        Console.WriteLine("  CheckValid: " + PrintServer.CheckValid());

        Console.WriteLine("ServerResources (013):");
        Console.WriteLine("  GetCommonValue(Name): " + Server.GetCommonValue("Name"));
        Console.WriteLine("  GetWhiteLabel: " + Server.GetWhiteLabel());
        Console.WriteLine("  GetProgramSettingsValue(ProductName): " + Server.GetProgramSettingsValue("ProductName"));
        Console.WriteLine("  Logo.png: " + Server.GetImage("Logo.png").Width + ", App.ico: " + Server.GetIcon("App.ico", new Size(32, 32)).Width
            + ", Start.html: " + Server.GetHTMLStream("Start.html").Length + " bytes, Data.xml: " + Server.GetXMLStream("Data.xml").Length + " bytes");
        Console.WriteLine("  CheckValid: " + Server.CheckValid());
    }

    static int Expand(string dir)
    {
        bool ok = Client.ExpandResources(dir);
        Console.WriteLine("ExpandResources(" + dir + "): " + ok);
        foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
        {
            Console.WriteLine("  " + file + " (" + new FileInfo(file).Length + " bytes)");
        }
        return ok ? 0 : 1;
    }

    static int Check(string dll)
    {
        Assembly asm = Assembly.LoadFile(Path.GetFullPath(dll));
        object valid = asm.GetType("ICResources").GetMethod("CheckValid").Invoke(null, null);
        Console.WriteLine(asm.GetName().Name + " CheckValid: " + valid);
        return 0;
    }
}
