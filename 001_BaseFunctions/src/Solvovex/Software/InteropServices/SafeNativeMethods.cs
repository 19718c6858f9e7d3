using System.Linq;
using System.Runtime.InteropServices;

namespace Solvovex.Software.InteropServices
{
    /// <summary>
    /// Defines methods exposed from unmanaged code, its attributes, and any associated data.
    /// This class does not suppress stack walks for unmanaged code permission.
    /// <see cref="T:System.Security.SuppressUnmanagedCodeSecurityAttribute">
    /// SuppressUnmanagedCodeSecurityAttribute
    /// </see> is not applied to this class.
    /// This class is for methods that can be used anywhere because a stack walk will be performed.
    /// </summary>
    /// <remarks>
    /// The methods exposed by this class have a public or internal scope. They try to wrap the unsafe calls to
    /// native APIs.
    /// </remarks>
    internal static class SafeNativeMethods
    {
        #region UnsafeNativeMethods - User32.Dll

        /// <summary>
        /// Retrieves the specified system metric or system configuration setting.
        /// </summary>
        /// <param name="smIndex">Metric to be retrieved.</param>
        /// <returns>The system metric.</returns>
        /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/ms724385%28v=vs.85%29.aspx</remarks>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetSystemMetrics(SystemMetric smIndex);

        #endregion

    }
}
