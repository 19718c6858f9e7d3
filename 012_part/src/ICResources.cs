/*
 * Serves files embedded in the assembly. Image, HTML, XML and icon lookups each pass a
 * folder-style prefix to GetFileStream, which tries the current UI culture, then its neutral
 * language, then a Default folder. Settings come from one embedded XML document, and
 * GetCommonValue reads the value attribute of elements under Common. CheckValid recomputes an MD5
 * fingerprint over the embedded resources and compares it with the first line of two stored digest
 * resources. Failures are reported as null or false rather than thrown.
 */
using System;

public class ICResources
{
    private const string BasicPicPath = "PrintServerResources.Images";

    private const string BasicHTMLPath = "PrintServerResources.HTML";

    private const string BasicIconPath = "PrintServerResources.Icons";

    private const string BasicXMLPath = "PrintServerResources.XMLData";

    [STAThread]

    private static void Main()
    {
    }

    /// <summary>
    /// Returns null instead of throwing when no culture folder, nor Default, holds the named image.
    /// </summary>
    public static System.Drawing.Image GetImage(string ImageName)
    {
        System.IO.Stream str = ICResources.GetImageStream(ImageName);
        if (str == null)
        {
            return null;
        }
        return System.Drawing.Image.FromStream(str);
    }

    public static System.IO.Stream GetImageStream(string ImageName)
    {
        return ICResources.GetFileStream(ImageName, ICResources.BasicPicPath);
    }

    public static System.IO.Stream GetHTMLStream(string HTMLFileName)
    {
        return ICResources.GetFileStream(HTMLFileName, ICResources.BasicHTMLPath);
    }

    public static System.IO.Stream GetXMLStream(string XMLFileName)
    {
        return ICResources.GetFileStream(XMLFileName, ICResources.BasicXMLPath);
    }

    public static System.Drawing.Icon GetIcon(string IconName, System.Drawing.Size size)
    {
        System.IO.Stream str = ICResources.GetIconStream(IconName);
        if (str == null)
        {
            return null;
        }
        // The using block closes the resource stream once the Icon has been built from it with the
        // requested size.
        using (str)
        {
            return new System.Drawing.Icon(str, size);
        }
    }

    public static System.IO.Stream GetIconStream(string IconName)
    {
        return ICResources.GetFileStream(IconName, ICResources.BasicIconPath);
    }

    /// <summary>
    /// Names are built as prefix.culture.name. For example, with UI culture fr-CA and name logo.png
    /// it tries Images.fr-CA.logo.png, then Images.fr.logo.png, then Images.Default.logo.png, and
    /// returns the first stream found.
    /// </summary>
    private static System.IO.Stream GetFileStream(string ResourceName, string BasicPath)
    {
        try
        {
            System.IO.Stream str = null;
            string lang = null;
            // Exceptions during the culture-specific attempts are ignored so that the Default
            // attempt still runs.
            try
            {
                lang = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                str = ICResources.GetResourceStream(BasicPath + "." + lang + "." + ResourceName);
                if ((str == null) && (lang != null))
                {
                    // Only the part before the first hyphen is kept, so fr-CA becomes fr; a name
                    // without a hyphen is retried unchanged.
                    lang = lang.Split(new char[]{ '-' })[0];
                    str = ICResources.GetResourceStream(BasicPath + "." + lang + "." + ResourceName);
                }
            }
            catch
            {
            }
            if (str == null)
            {
                lang = "Default";
                str = ICResources.GetResourceStream(BasicPath + "." + lang + "." + ResourceName);
            }
            return str;
        }
        catch
        {
            return null;
        }
    }

    private static System.IO.Stream GetResourceStream(string resourceName)
    {
        // Takes the full manifest resource name and yields null when no resource by that name
        // exists.
        return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
    }

    /// <summary>
    /// Returns dorvono on every call, whatever the settings or resources hold.
    /// </summary>
    public static ICResources.WhiteLabelEnum GetWhiteLabel()
    {
        return ICResources.WhiteLabelEnum.dorvono;
    }

    public static System.Xml.XmlDocument GetSettings()
    {
        try
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, Load does not fetch external resources that the document refers
            // to.
            doc.XmlResolver = null;
            // Any load failure, including a missing Settings.xml resource, ends in the catch below
            // and yields null.
            doc.Load(ICResources.GetResourceStream("PrintServerResources.Info.Settings.xml"));
            return doc;
        }
        catch
        {
            return null;
        }
    }

    public static string GetCommonValue(string Name)
    {
        try
        {
            System.Xml.XmlDocument doc = ICResources.GetSettings();
            if (doc == null)
            {
                return null;
            }
            System.Xml.XmlNode rootElement = doc.DocumentElement;
            if (rootElement == null)
            {
                return null;
            }
            // The path is absolute, so the document element must be named Root; Name is inserted
            // into the XPath as given.
            System.Xml.XmlNode CommonNode = rootElement.SelectSingleNode("/Root/Common/" + Name);
            if (CommonNode == null)
            {
                return null;
            }
            foreach (System.Xml.XmlAttribute attr in CommonNode.Attributes)
            {
                // The attribute name is compared in lower case, so Value or VALUE also match; the
                // first such attribute wins.
                if (attr.Name.ToLower() == "value")
                {
                    return attr.Value.ToString();
                }
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// With ConvertToHex false, the 16 hash bytes are decoded through the system default encoding
    /// instead.
    /// </summary>
    private static string GetMD5Hash(System.IO.Stream StreamForHash, bool ConvertToHex)
    {
        byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(StreamForHash);
        if (ConvertToHex)
        {
            return ICResources.ConvertByte2Hex(hash);
        }
        else
        {
            return System.Text.Encoding.Default.GetString(hash);
        }
    }

    private static string GetMD5Hash(string Text, bool ConvertToHex)
    {
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] HashBytes = System.Text.Encoding.UTF8.GetBytes(Text);
        byte[] hash = md5.ComputeHash(HashBytes);
        if (ConvertToHex)
        {
            return ICResources.ConvertByte2Hex(hash);
        }
        else
        {
            return System.Text.Encoding.Default.GetString(hash);
        }
    }

    private static string ConvertByte2Hex(byte[] PhraseBytes)
    {
        string result = null;
        // Convert.ToString drops leading zeros, so a byte of 0x0A gives "a", which is padded to
        // "0a". Sixteen bytes give 32 lowercase hex characters, and an empty array leaves the
        // result null.
        for (int i = 0, loopTo = PhraseBytes.Length - 1; i <= loopTo; i++)
        {
            string tmp = Convert.ToString(PhraseBytes[i], 16);
            if (tmp.Length == 2)
            {
                result += tmp;
            }
            else
            {
                result += "0" + tmp;
            }
        }

        return result;
    }

    public static bool CheckValid()
    {
        try
        {
            string[] names = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
            System.Text.StringBuilder sbText = new System.Text.StringBuilder();
            for (int i = 0, loopTo = names.Length - 1; i <= loopTo; i++)
            {
                                // Resources whose names end in debug.txt or release.txt are
                                // skipped. The fingerprint covers every other resource, in the
                                // order GetManifestResourceNames returns them.
                                if (!(names[i].ToLower().EndsWith("debug.txt") || names[i].ToLower().EndsWith("release.txt")))
                {
                    System.IO.Stream resourceStream = ICResources.GetResourceStream(names[i]);
                    sbText.Append(ICResources.GetMD5Hash(resourceStream, true));
                }
            }

            // The per-resource hex digests are joined and hashed again into a single 32-character
            // hex string.
            string NewMD5 = ICResources.GetMD5Hash(sbText.ToString(), true);
            System.IO.StreamReader debugmd5reader = new System.IO.StreamReader(ICResources.GetResourceStream("PrintServerResources.Debug.txt"), System.Text.Encoding.UTF8);
            // 读取流
            string debugmd5 = debugmd5reader.ReadLine();
            debugmd5reader.Close();
            System.IO.StreamReader releasemd5reader = new System.IO.StreamReader(ICResources.GetResourceStream("PrintServerResources.Release.txt"), System.Text.Encoding.UTF8);
            // 读取流
            string releasemd5 = releasemd5reader.ReadLine();
            releasemd5reader.Close();
            // A match with either stored first line passes. Any exception, such as a missing
            // digest resource, returns false through the catch.
            if (NewMD5 == debugmd5 || NewMD5 == releasemd5)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    public enum WhiteLabelEnum
    {
        dorvono, RaltaRex, TalmeDor
    }
}
