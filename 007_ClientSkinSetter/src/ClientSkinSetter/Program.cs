/*
 * Picks and installs the client skin resource DLL next to the executable. Main takes one of two
 * paths. If ClientResources.dll exists, UpdateResourceFile reads the current skin name from that
 * DLL's embedded settings XML through GetSkinSetting. It then looks for a DLL under Skins whose
 * Name or UpdateName matches, and has CopyFileAfterReboot schedule it to replace the current file
 * at the next restart. Otherwise GetIEVersion reads the Internet Explorer version from the
 * registry, and SetResources copies a standard skin DLL chosen by that version. Every method
 * swallows its exceptions, so failures end silently.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using HelperClasses;
using Microsoft.Win32;
using BaseFunctions;


namespace ClientSkinSetter
{
    static class Program
    {
        /// <summary>
        /// Undefined stands for a version that could not be read or whose leading digit is not 4 to
        /// 8.
        /// </summary>
        public enum IEVersionEnum: int
        {
            Undefined = 0, 
            IE4 = 1, 
            IE5 = 2, 
            IE6 = 3, 
            IE7 = 4, 
            IE8 = 5
        }

        //Constant values for the move file function
        const int MOVEFILE_REPLACE_EXISTING = 0x00000001;
        /// <summary>
        /// Combined, these flags make Windows record the move and carry it out at the next restart,
        /// replacing the target if it exists.
        /// </summary>
        const int MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004;

        //Move File Function - For replacement after reboot.
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, int dwFlags);

        [STAThread]
        static void Main()
        {
            // When the client DLL is already present, only the update path runs and the IE-based
            // copy is skipped.
            if (File.Exists(CLBaseFunctions.GetAppPath() + "\\ClientResources.dll"))
            {
                UpdateResourceFile();
                return;
            }

            //Get Installed IE version
            var installedIEVersion = GetIEVersion();
            
            //Copy client Resources
            SetResources(installedIEVersion);
        }

        static void UpdateResourceFile()
        {
            try
            {
                string sAppPath = null;
                string sSkinPath = null;
                string resourceFile = null;
                string[] resourceFiles = null;
                string resourceName = null;
                string resourceName2 = null;
                Assembly assembly = null;
                string settingsName = null;

                sAppPath = CLBaseFunctions.GetAppPath();

                resourceFile = sAppPath + "\\ClientResources.dll";

                if (!File.Exists(resourceFile))
                    return;

                sSkinPath = sAppPath + "\\Skins";

                // If skin path doesn't exist -> return
                if (!Directory.Exists(sSkinPath))
                    return;

                assembly = Assembly.LoadFile(resourceFile);

                // The default is an empty string, so a missing resource, section or attribute ends
                // the update at the check below.
                settingsName = GetSkinSetting(assembly, "Common", "Name", "");

                // If settinsname can't be read -> return
                if (settingsName == null | settingsName == "")
                    return;

                // Only DLLs directly in Skins are scanned, not subfolders.
                resourceFiles = Directory.GetFiles(sSkinPath, "*.dll", SearchOption.TopDirectoryOnly);

                if (resourceFiles == null)
                    return;
                if (resourceFiles.Length == 0)
                    return;

                for (int i = 0; i < resourceFiles.Length; i++)
                {
                    // Candidates default to "-", so a DLL without the setting does not match any
                    // ordinary skin name.
                    resourceName = GetSkinSetting(Assembly.LoadFile(resourceFiles[i]), "Common", "Name", "-");
                    // Name of the skin the new DLL files converts to.
                    resourceName2 = GetSkinSetting(Assembly.LoadFile(resourceFiles[i]), "Common", "UpdateName", "-");

                    // A DLL matches on its own Name, or on UpdateName when it declares itself the
                    // successor. For example, current Name "Blue" matches a DLL with Name "Blue2"
                    // and UpdateName "Blue". The first match in GetFiles order wins.
                    if (resourceName == settingsName || (!String.IsNullOrEmpty(resourceName2) && resourceName2 == settingsName))
                    {
                        // The running client DLL is not touched now; the swap happens at the next
                        // restart.
                        CopyFileAfterReboot(resourceFiles[i], CLBaseFunctions.GetAppPath() + "\\ClientResources.dll");
                        return;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        static void CopyFileAfterReboot(string Source, string Target)
        {
            //Copy the ressource file via temp file after reboot
            try
            {
                if (!File.Exists(Source))
                    return;


                // The move works on a copy in the target's folder, so the DLL in Skins stays in
                // place after the restart.
                string sTempFile = Path.GetDirectoryName(Target) + "\\tempres2.dll";

                // Overwrite is allowed, so a temp file left by an earlier run is replaced.
                File.Copy(Source, sTempFile, true);
                // The return value is ignored, so a failed scheduling is not reported to the
                // caller.
                MoveFileEx(sTempFile, Target, MOVEFILE_REPLACE_EXISTING | MOVEFILE_DELAY_UNTIL_REBOOT);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Reads the value attribute of /SkinSettings/{section}/{name} from the assembly's embedded
        /// PicResources.Info.Settings.xml. It returns defaultValue when the section, the element or
        /// the attribute is absent, and on any load or parse exception.
        /// </summary>
        static string GetSkinSetting(Assembly prvAssembly, string section, string name, string defaultValue)
        {
            try
            {
                // Returns the xml value if available
                XmlDocument aXmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the XML are not
                // fetched.
                aXmlDoc.XmlResolver = null;
                aXmlDoc.Load(prvAssembly.GetManifestResourceStream("PicResources.Info.Settings.xml"));

                XmlNode aSubNode = aXmlDoc.DocumentElement.SelectSingleNode("/SkinSettings/" + section);
                if (aSubNode == null)
                {
                    return defaultValue;
                }
                else
                {
                    XmlNode aNameNode = aSubNode.SelectSingleNode(name);
                    if (aNameNode == null)
                    {
                        return defaultValue;
                    }
                    else
                    {
                        // Go through the available attributes
                        foreach (XmlAttribute aAttribute in aNameNode.Attributes)
                        {
                            // Only an attribute named exactly "value" is returned; any others on
                            // the element are skipped.
                            switch (aAttribute.Name)
                            {
                                case "value":
                                    return aAttribute.Value;
                            }
                        }
                        return defaultValue;
                    }
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        static void SetResources(IEVersionEnum installedIEVersion)
        {
            try
            {
                string strSettingsPath = CLBaseFunctions.GetAppPath() + "\\Skins\\";
                string strClientFile = CLBaseFunctions.GetAppPath() + "\\ClientResources.dll";
                bool bCopyResources = false;

                // Example: with IE6 installed and no StandardIE6.dll in Skins, the path falls back
                // to StandardIE7.dll.
                switch (installedIEVersion)
                {                                            
                    //Special handling for IE 6 and lower versions: IE6 always uses StandardIE6 and ignores StandardIE7
                    case IEVersionEnum.IE4:
                    case IEVersionEnum.IE6:
                    case IEVersionEnum.IE5:
                        if (File.Exists(strSettingsPath + "StandardIE6.dll"))
                            strSettingsPath += "StandardIE6.dll";
                        else
                            strSettingsPath += "StandardIE7.dll";

                        bCopyResources = true;
                        break;									

                        // Special handling for IE7 and undefined versions: ALWAYS use StandardIE7
                    case IEVersionEnum.Undefined:
                    case IEVersionEnum.IE7:
                    case IEVersionEnum.IE8:
                        // A version that could not be identified is treated like IE7.
                        strSettingsPath += "StandardIE7.dll";
                        bCopyResources = true;
                        break;
                }

                // Every enum member sets the flag, so this returns only for a value outside the
                // enum. The copy below does not overwrite, and any exception, such as a missing
                // skin DLL, is swallowed.
                if (!bCopyResources)
                    return;
                //Copy the client resources
                File.Copy(strSettingsPath, strClientFile);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Classifies the version by its first character only. For example, "8.0.6001" gives IE8,
        /// while "9.0" or "11.0" give Undefined.
        /// </summary>
        static IEVersionEnum GetIEVersion()
        {
            //Get installed IE Version
            try
            {
                CLRegistry registry = new CLRegistry();
                object installedVersion;

                registry.ReadRegistryKey(
                    Microsoft.Win32.Registry.LocalMachine,
                        "SOFTWARE\\Microsoft\\Internet Explorer",
                            "Version", out installedVersion);

                // The value is null when the key or the Version value is missing, or when the read
                // failed.
                if (installedVersion == null)
                    return IEVersionEnum.Undefined;

                if (installedVersion.ToString().StartsWith("4"))
                    return IEVersionEnum.IE4;
                if (installedVersion.ToString().StartsWith("5"))
                    return IEVersionEnum.IE5;
                if (installedVersion.ToString().StartsWith("6"))
                    return IEVersionEnum.IE6;
                if (installedVersion.ToString().StartsWith("7"))
                    return IEVersionEnum.IE7;
                if (installedVersion.ToString().StartsWith("8"))
                    return IEVersionEnum.IE8;

                return IEVersionEnum.Undefined;

            }
            catch
            {
                return IEVersionEnum.Undefined;
            }
        }
    }
}
