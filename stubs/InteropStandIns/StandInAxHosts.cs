// Stand-in hosting for the project's AxHost wrappers (004 AxDeviceManagerLibV4, 005 AxValteRelCoreLibV4). Mono's
// AxHost cannot create an ActiveX control, and its ConnectionPointCookie is not implemented. These subclasses
// hand the wrapper a stand-in control as AxHost's instance, run the wrapper's own AttachInterfaces (its cast to
// the control's interface), and, where the wrapper's CreateSink would connect its event multicaster through a
// ConnectionPointCookie, advise the wrapper's own multicaster at the control's connection point.
using System;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace InteropStandIns
{
    internal static class AxHostInstance
    {
        private static readonly FieldInfo instance = typeof(AxHost).GetField("instance", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static void Set(AxHost host, object control) { instance.SetValue(host, control); }
    }

    public class StandInAxDeviceManagerLibV4 : AxDeviceManagerLibV4Lib.AxDeviceManagerLibV4
    {
        public StandInAxDeviceManagerLibV4(DeviceManagerLibV4Lib._DDeviceManagerLibV4 control)
        {
            AxHostInstance.Set(this, control);
            AttachInterfaces();
        }

        protected override void Dispose(bool disposing)
        {
            AxHostInstance.Set(this, null);
            base.Dispose(disposing);
        }
    }

    public class StandInAxValteRelCoreLibV4 : AxLorvaRix.AxValteRelCoreLibV4
    {
        private readonly IConnectionPoint connectionPoint;
        private readonly int cookie;

        public StandInAxValteRelCoreLibV4(LorvaRix._DValteRelCoreLibV4 control)
        {
            AxHostInstance.Set(this, control);
            AttachInterfaces();
            Guid events = typeof(LorvaRix._DValteRelCoreLibV4Events).GUID;
            ((IConnectionPointContainer)control).FindConnectionPoint(ref events, out connectionPoint);
            connectionPoint.Advise(new AxLorvaRix.AxValteRelCoreLibV4EventMulticaster(this), out cookie);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) connectionPoint.Unadvise(cookie);
            AxHostInstance.Set(this, null);
            base.Dispose(disposing);
        }
    }
}
