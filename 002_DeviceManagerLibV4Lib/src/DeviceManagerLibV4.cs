using System;
using System.Runtime.InteropServices;
namespace DeviceManagerLibV4Lib
{
    [ComImportAttribute()]
    [GuidAttribute("E9C7E8E0-6D90-43F8-B307-5CB68E3EBD6E")]
    [CoClassAttribute(typeof(DeviceManagerLibV4Class))]
    public interface DeviceManagerLibV4 : _DDeviceManagerLibV4, _DDeviceManagerLibV4Events_Event
    {
    }

    [ComImportAttribute()]
    [GuidAttribute("54984B12-D5B9-4841-86BD-D463E63CAEDD")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _DDeviceManagerLibV4Events
    {
    }

    [ComVisibleAttribute(false)]
    [ComEventInterfaceAttribute(typeof(_DDeviceManagerLibV4Events), typeof(_DDeviceManagerLibV4Events_EventProvider))]
    public interface _DDeviceManagerLibV4Events_Event
    {
    }

    internal sealed partial class _DDeviceManagerLibV4Events_EventProvider
    {
        public void Finalize()
        {
            if (m_ConnectionPoint == null)
            {
                return;
            }
            lock (this)
            {
                foreach (_DDeviceManagerLibV4Events_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                m_aEventSinkHelpers.Clear();
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
            }
        }
    }
}
