using System;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// Settings file in XML: values stored by section and key
/// (&lt;Settings&gt;&lt;Section Name=".."&gt;&lt;Key Name=".." Value=".."/&gt;&lt;/Section&gt;&lt;/Settings&gt;).
/// The file is read when the object is created; Flush and Save write it back.
/// Used by the client configuration (config_all.dat) and the print programs.
/// </summary>
public class XMLFileIO
{
    private readonly string fileName;
    private readonly XmlDocument doc = new XmlDocument();

    public XMLFileIO(string fileName)
    {
        this.fileName = fileName;
        if (File.Exists(fileName))
        {
            try
            {
                doc.Load(fileName);
            }
            catch (XmlException)
            {
                doc = new XmlDocument();
            }
        }
        if (doc.DocumentElement == null)
            doc.AppendChild(doc.CreateElement("Settings"));
    }

    private XmlElement FindKey(string section, string key, bool create)
    {
        XmlElement sec = null;
        foreach (XmlElement e in doc.DocumentElement.SelectNodes("Section"))
            if (e.GetAttribute("Name") == section) { sec = e; break; }
        if (sec == null)
        {
            if (!create) return null;
            sec = doc.CreateElement("Section");
            sec.SetAttribute("Name", section);
            doc.DocumentElement.AppendChild(sec);
        }
        foreach (XmlElement e in sec.SelectNodes("Key"))
            if (e.GetAttribute("Name") == key) return e;
        if (!create) return null;
        XmlElement k = doc.CreateElement("Key");
        k.SetAttribute("Name", key);
        sec.AppendChild(k);
        return k;
    }

    public string ReadString(string section, string key, string defaultValue)
    {
        XmlElement k = FindKey(section, key, false);
        return k == null ? defaultValue : k.GetAttribute("Value");
    }

    public void WriteString(string section, string key, string value)
    {
        FindKey(section, key, true).SetAttribute("Value", value ?? "");
    }

    public bool ReadBool(string section, string key, bool defaultValue)
    {
        bool b;
        return bool.TryParse(ReadString(section, key, null), out b) ? b : defaultValue;
    }

    public void WriteBool(string section, string key, bool value)
    {
        WriteString(section, key, value.ToString());
    }

    public int ReadInt(string section, string key, int defaultValue)
    {
        int i;
        return int.TryParse(ReadString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
    }

    public void WriteInt(string section, string key, int value)
    {
        WriteString(section, key, value.ToString(CultureInfo.InvariantCulture));
    }

    public double ReadDouble(string section, string key, double defaultValue)
    {
        double d;
        return double.TryParse(ReadString(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : defaultValue;
    }

    public void WriteDouble(string section, string key, double value)
    {
        WriteString(section, key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    /// <summary>Writes the values to the file.</summary>
    public void Flush()
    {
        string dir = Path.GetDirectoryName(fileName);
        if (!string.IsNullOrEmpty(dir))
            Directory.CreateDirectory(dir);
        doc.Save(fileName);
    }

    public void Save()
    {
        Flush();
    }
}

/// <summary>The same settings file for the runtime settings (RuntimeSettings.dat): strings only.</summary>
public class XMLFileIO2 : XMLFileIO
{
    public XMLFileIO2(string fileName) : base(fileName)
    {
    }
}
