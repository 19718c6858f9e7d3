/*
 * A hidden event sink object that implements _DDeviceManagerLibV4Events with no class interface
 * and holds one public integer starting at zero.
 */
using System.Runtime.InteropServices;
namespace DeviceManagerLibV4Lib
{
    [ClassInterfaceAttribute(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DDeviceManagerLibV4Events_SinkHelper : _DDeviceManagerLibV4Events
    {
        public int m_dwCookie;
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create a sink.
        /// </summary>
        internal _DDeviceManagerLibV4Events_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }
}
