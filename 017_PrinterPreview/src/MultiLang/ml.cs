/*
 * Looks up localized strings from the assembly's embedded resources, keyed by an underscore plus a
 * numeric ID. The static constructor builds one shared ResourceManager; ml_UseCulture sets the
 * calling thread's UI culture, which later lookups on that thread use.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace MultiLang
{
    internal class ml
    {
        static private string RootNamespace;
        static private ResourceManager ResMgr;
        public static string[] SupportedCultures;
        static ml()
        {
            RootNamespace = "PrinterPreview";
            SupportedCultures = new string[]{"de", "el", "en", "es", "fr", "it", "nl", "pt", "hr", "sv", "tr", "ur", "vi", "ps-AF"};
            ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
        }

        static public void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        static public String ml_string(Int32 StringID, String Text)
        {
            // For ID 42 the key is "_42"; with no culture passed, GetString uses the current
            // thread's UI culture.
            return ResMgr.GetString("_" + StringID.ToString());
        }

        static public String ml_resource(Int32 StringID)
        {
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
