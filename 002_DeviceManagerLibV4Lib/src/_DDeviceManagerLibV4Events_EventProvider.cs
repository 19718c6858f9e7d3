/*
 * Connects managed handlers to the component's event source. The constructor keeps the COM object
 * as a connection point container. Init then looks up the connection point for one event interface
 * and starts an empty list of sink helpers. Dispose runs finalisation early.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace DeviceManagerLibV4Lib
{
    internal sealed partial class _DDeviceManagerLibV4Events_EventProvider : _DDeviceManagerLibV4Events_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            IConnectionPoint rCP = null;
            // Guid(byte[]) needs exactly 16 bytes and throws ArgumentException otherwise.
            Guid IID_Event = new Guid(new byte[] {
                0x12,
                0x4b,
                0x98,
                0x54,
                0xb9,
                0xd5,
                0x41,
                0x48,
                0x86,
                0xbd,
                0xd4,
                0x63,
                0xe6,
                0x3c,
                0xae,
                0xdd});
            // This throws if the container has no connection point for this identifier, which
            // leaves m_ConnectionPoint and the list as they were.
            m_ConnectionPointContainer.FindConnectionPoint(ref IID_Event, out rCP);
            m_ConnectionPoint = rCP;
            // The list is recreated on every Init, so calling Init again drops any helpers already
            // listed.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        public _DDeviceManagerLibV4Events_EventProvider(Object RCWObject)
        {
            // The cast throws InvalidCastException if the object lacks IConnectionPointContainer.
            // No connection point is looked up until Init runs.
            m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }
        public void Dispose()
        {
            Finalize();
            // Suppressing finalisation after the explicit call stops the same cleanup from running
            // again in the finaliser.
            GC.SuppressFinalize(this);
        }
    }
}
