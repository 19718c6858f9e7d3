using System;

namespace KioskBrowser.BrowserUserControl
{
    /// <summary>
    /// An entry of the folder combo box of CLCreateFavoriteFolderDialog: the plain folder name and
    /// the indented text that the combo shows. Entries are equal by name, ignoring case like the
    /// favorites keys, so Items.Contains finds a folder that is already listed.
    /// </summary>
    public class FolderCBOEntry
    {
        private string m_Name;
        private string m_DisplayText;

        public FolderCBOEntry(string name, string displayText)
        {
            m_Name = name;
            m_DisplayText = displayText;
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public override string ToString()
        {
            return m_DisplayText;
        }

        public override bool Equals(object obj)
        {
            FolderCBOEntry other = obj as FolderCBOEntry;
            return other != null && string.Equals(m_Name, other.m_Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return m_Name == null ? 0 : m_Name.ToUpperInvariant().GetHashCode();
        }
    }
}
