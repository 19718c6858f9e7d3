/*
 * Returns the directory of the running assembly as a plain file-system path, without a trailing
 * backslash.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;

namespace RaldeZa
{
    static public class CLCommonFunctions
    {

        static public string GetAppPath()
        {
            // Drops the URI scheme prefix that CodeBase leaves behind. Its length differs between
            // slash and backslash platforms.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);
            if (path.EndsWith("\\"))
                return path.Substring(0, path.Length - 1);
            return path;
        }

    }
}
