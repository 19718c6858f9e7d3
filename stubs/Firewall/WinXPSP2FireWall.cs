// Stand-in for the Windows Firewall host (the COM firewall manager and its list of authorized applications).
// The list is kept in a file, one "path|name" line per application: the file named by the environment variable
// FIREWALL_AUTHORIZED_APPLICATIONS, else /tmp/FirewallAuthorizedApplications.
using System;
using System.Collections.Generic;
using System.IO;

namespace Moah
{
    public class WinXPSP2FireWall
    {
        public enum FW_ERROR_CODE
        {
            FW_NOERROR = 0,
            FW_ERR_NOT_INITIALIZED,
            FW_ERR_APP_NOT_AUTHORIZED
        }

        private string m_ListFile;

        public void Initialize()
        {
            m_ListFile = Environment.GetEnvironmentVariable("FIREWALL_AUTHORIZED_APPLICATIONS");
            if (string.IsNullOrEmpty(m_ListFile))
            {
                m_ListFile = "/tmp/FirewallAuthorizedApplications";
            }
        }

        public FW_ERROR_CODE AddApplication(string imageFileName, string name)
        {
            if (m_ListFile == null) return FW_ERROR_CODE.FW_ERR_NOT_INITIALIZED;
            List<string> lines = ReadList();
            lines.RemoveAll(l => SamePath(l, imageFileName));
            lines.Add(imageFileName + "|" + name);
            File.WriteAllLines(m_ListFile, lines.ToArray());
            return FW_ERROR_CODE.FW_NOERROR;
        }

        public FW_ERROR_CODE RemoveApplication(string imageFileName)
        {
            if (m_ListFile == null) return FW_ERROR_CODE.FW_ERR_NOT_INITIALIZED;
            List<string> lines = ReadList();
            if (lines.RemoveAll(l => SamePath(l, imageFileName)) == 0) return FW_ERROR_CODE.FW_ERR_APP_NOT_AUTHORIZED;
            File.WriteAllLines(m_ListFile, lines.ToArray());
            return FW_ERROR_CODE.FW_NOERROR;
        }

        private List<string> ReadList()
        {
            return File.Exists(m_ListFile) ? new List<string>(File.ReadAllLines(m_ListFile)) : new List<string>();
        }

        private static bool SamePath(string line, string imageFileName)
        {
            return string.Equals(line.Split('|')[0], imageFileName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
