using System.Drawing;
using System.Reflection;

namespace Updater.Properties
{
    /// <summary>
    /// The images of the updater, embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The picture at the left of the wizard (Properties\installer_big.png).
        /// </summary>
        internal static Image installer_big
        {
            get
            {
                return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Updater.Properties.installer_big.png"));
            }
        }
    }
}
