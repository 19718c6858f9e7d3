using System.Text;
using IniParser;
using IniParser.Model;

namespace dorvono.Settings
{
    /// <summary>
    /// Reads the sections and keys of an INI file (update.dat and its kind) through the ini-parser package.
    /// </summary>
    public class Settings
    {
        private IniData m_Data;

        public Settings(string fileName, bool caseSensitive)
        {
            FileIniDataParser parser = new FileIniDataParser();
            parser.Parser.Configuration.CaseInsensitive = !caseSensitive;
            m_Data = parser.ReadFile(fileName, Encoding.UTF8);
        }

        /// <summary>
        /// The value of the key in the section, or defaultValue where either is missing.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            if (!m_Data.Sections.ContainsSection(section) || !m_Data[section].ContainsKey(key))
            {
                return defaultValue;
            }
            return m_Data[section][key];
        }
    }
}
