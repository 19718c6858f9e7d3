using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class ICResources 
{
    private const string BasicPicPath = "ServerResources.Images";
    private const string BasicHTMLPath = "ServerResources.HTML";
    private const string BasicIconPath = "ServerResources.Icons";
    private const string BasicXMLPath = "ServerResources.XMLData";

    [STAThread]
    static void Main()
    {
    }

    public static System.Drawing.Image GetImage(string ImageName)
    {
        Stream ImageStream = GetImageStream(ImageName);
        if (ImageStream == null)
        {
            return null;
        }
        else
        {
            return Image.FromStream(ImageStream);
        }
    }

    public static System.IO.Stream GetImageStream(string ImageName)
    {
        return GetFileStream(ImageName, BasicPicPath);
    }

    public static System.IO.Stream GetHTMLStream(string HTMLFileName)
    {
        return GetFileStream(HTMLFileName, BasicHTMLPath);
    }

    public static Stream GetXMLStream(string XMLFileName)
    {
        return GetFileStream(XMLFileName, BasicXMLPath);
    }

    public static System.Drawing.Icon GetIcon(string IconName, System.Drawing.Size size)
    {
        Stream IconStream = GetIconStream(IconName);
        if (IconStream == null)
        {
            return null;
        }
        else
        {
            using (IconStream)
            {
                return new Icon(IconStream, size);
            }
        }
    }
    public static System.IO.Stream GetIconStream(string IconName)
    {
        return GetFileStream(IconName, BasicIconPath);
    }

    private static System.IO.Stream GetFileStream(string ResourceName, string BasicPath)
    {
        try
        {
            Stream FileStream = null;
            string LangStr = null;

            try
            {
                LangStr = Thread.CurrentThread.CurrentUICulture.Name;
                FileStream = GetResourceStream(BasicPath + "." + LangStr + "." + ResourceName);
                if ((FileStream == null) && (LangStr != null))
                {
                    LangStr = LangStr.Split(new char[] { '-' })[0];
                    FileStream = GetResourceStream(BasicPath + "." + LangStr + "." + ResourceName);
                }
            }
            catch
            { }

            //默认语言
            if (FileStream == null)
            {
                LangStr = "Default";
                FileStream = GetResourceStream(BasicPath + "." + LangStr + "." + ResourceName);
            }

            return FileStream;
        }
        catch
        {
            return null;
        }
    }

    
    private static Stream GetResourceStream(string resourceName)
    {
        return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
    }

    public static WhiteLabelEnum GetWhiteLabel()
    {
        try
        {
            XmlDocument xDoc = GetSettings();
            if (xDoc == null)
            {
                return WhiteLabelEnum.dorvono;
            }

            XmlNode xNode = xDoc.DocumentElement;
            if (xNode == null)
            {
                return WhiteLabelEnum.dorvono;
            }

            XmlNode NextNode = xNode.SelectSingleNode("/Root/Common/WhiteLabel");
            if (NextNode == null)
            {
                return WhiteLabelEnum.dorvono;
            }

            foreach (XmlAttribute NodeAttribute in NextNode.Attributes)
            {
                if (NodeAttribute.Name == "value")
                {
                    return (WhiteLabelEnum)Convert.ToInt32(NodeAttribute.Value);
                }
            }

            return WhiteLabelEnum.dorvono;
        }
        catch
        {
            return WhiteLabelEnum.dorvono;
        }
    }

    private static string GetMD5Hash(Stream StreamForHash, bool ConvertToHex)
    {
        byte[] PhraseBytes = MD5.Create().ComputeHash(StreamForHash);
        if (ConvertToHex)
        {
            return ConvertByte2Hex(PhraseBytes);
        }
        else
        {
            return Encoding.Default.GetString(PhraseBytes);
        }
    }

    private static string GetMD5Hash(string Text, bool ConvertToHex)
    {
        MD5 md5 = MD5.Create();
        Byte[] textToHash = Encoding.UTF8.GetBytes(Text);
        Byte[] result = md5.ComputeHash(textToHash);

        if (ConvertToHex)
        {
            return ConvertByte2Hex(result);
        }
        else
        {
            return Encoding.Default.GetString(result);
        }
    }


    private static string ConvertByte2Hex(byte[] PhraseBytes)
    {
        string md5str = null;
        for (int i = 0; i < PhraseBytes.Length; i++)
        {
            string tempstr = Convert.ToString(PhraseBytes[i], 16);
            if (tempstr.Length == 2)
            {
                md5str = md5str + tempstr;
            }
            else
            {
                md5str = md5str + "0" + tempstr;
            }
        }
        return md5str;
    }

    public static bool CheckValid()
    {
        try
        {
            string[] HavingResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < HavingResourceNames.Length; i++)
            {
                if (!HavingResourceNames[i].ToLower().EndsWith("debug.txt") && !HavingResourceNames[i].ToLower().EndsWith("release.txt"))
                {
                    System.IO.Stream CurrentResourceStream = GetResourceStream(HavingResourceNames[i]);
                    sb.Append(GetMD5Hash(CurrentResourceStream, true));
                }
            }
            string MD5md5str = GetMD5Hash(sb.ToString(), true);

            System.IO.StreamReader DebugStream = new System.IO.StreamReader(GetResourceStream("ServerResources.Debug.txt"), System.Text.Encoding.UTF8);
            string DebugStr = DebugStream.ReadLine();
            DebugStream.Close();

            StreamReader ReleaseStream = new System.IO.StreamReader(GetResourceStream("ServerResources.Release.txt"), System.Text.Encoding.UTF8);
            string ReleaseStr = ReleaseStream.ReadLine();
            ReleaseStream.Close();

            if (MD5md5str == DebugStr || MD5md5str == ReleaseStr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public static string GetCommonValue(string Name)
    {
        try
        {
            XmlDocument xDoc = GetSettings();
            if (xDoc == null)
            {
                return null;
            }
            XmlNode xNode = xDoc.DocumentElement;
            if (xNode == null)
            {
                return null;
            }

            XmlNode NextNode = xNode.SelectSingleNode("/Root/Common/" + Name);
            if (NextNode == null)
            {
                return null;
            }

            foreach (XmlAttribute NodeAttribute in NextNode.Attributes)
            {
                if (NodeAttribute.Name.ToLower() == "value")
                {
                    return NodeAttribute.Value.ToString();
                }
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    public static string GetProgramSettingsValue(string name)
    {
        try
        {
            XmlDocument xDoc = GetSettings();
            if (xDoc == null)
            {
                return null;
            }
            XmlNode xNode = xDoc.DocumentElement;
            if (xNode == null)
            {
                return null;
            }

            XmlNode NextNode = xNode.SelectSingleNode("/Root/ProgramSettings/" + name);
            if (NextNode == null)
            {
                return null;
            }

            foreach (XmlAttribute NodeAttribute in NextNode.Attributes)
            {
                if (NodeAttribute.Name.ToLower() == "value")
                {
                    return NodeAttribute.Value.ToString();
                }
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    public static XmlDocument GetSettings()
    {
        try
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(GetResourceStream("ServerResources.Info.Settings.xml"));

            return xDoc;
        }
        catch
        {
            return null;
        }
    }

    public enum WhiteLabelEnum
    {
        dorvono = 0,
        RaltaRex = 1,
        CallaTo = 2,
        PelteDor = 3,
        PRIVELIX = 4,
        veldaVel = 5,
    }
}
