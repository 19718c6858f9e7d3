/*
 * Wraps a creatable COM control as a managed class whose methods have no managed bodies. Each
 * method is an extern stub that the runtime forwards to the component. Each member's DispId must
 * match the same member in _DDeviceManagerLibV4, because clients reach the object through that
 * dispatch interface rather than through a class interface. By signature, the methods count and
 * name video and audio devices, start and stop a preview and a loopback test, read and write
 * per-device volumes, look up addresses by index and pass in one string. Events arrive through the
 * source interface named in the attributes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DeviceManagerLibV4Lib
{
    /// <summary>
    /// The Guid identifies the component to create. Because FCanCreate is set, writing new on this
    /// class asks COM to create that component, which throws a COMException if it is not registered
    /// on the machine.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("98CE43AF-7E77-470A-8CF3-EE24CFD2526C")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComSourceInterfacesAttribute("DeviceManagerLibV4Lib._DDeviceManagerLibV4Events\0\0")]
    public class DeviceManagerLibV4Class : _DDeviceManagerLibV4, DeviceManagerLibV4, _DDeviceManagerLibV4Events_Event
    {
        /// <summary>
        /// InternalCall with the Runtime code type means the runtime supplies the body and routes
        /// the call to the COM object under DispId 1. The DispIds here are the only link to the
        /// component's members, so renumbering one sends calls to a different member.
        /// </summary>
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
        public virtual extern int initialize();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
        public virtual extern void unInitialize();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
        public virtual extern int getVideoDeviceNums();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
        public virtual extern int getVideoDeviceName(int deviceId, [MarshalAs(UnmanagedType.BStr)] ref string deviceName);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
        public virtual extern void showCameraPropertyWindow(int parentWindow, int deviceId);
        /// <summary>
        /// The window handle, position and size travel as plain 32-bit ints with no managed check,
        /// so any range or validity rule belongs to the component.
        /// </summary>
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
        public virtual extern int startVideoPreview(int hwnd, int deviceId, int x, int y, int width, int height);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]
        public virtual extern void stopVideoPreview();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
        public virtual extern int getAudioInputDeviceNums();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
        public virtual extern int getAudioOutputDeviceNums();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]
        public virtual extern int getAudioInputDeviceName(int deviceId, [MarshalAs(UnmanagedType.BStr)] ref string deviceName);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        public virtual extern int getAudioOutputDeviceName(int deviceId, [MarshalAs(UnmanagedType.BStr)] ref string deviceName);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12)]
        public virtual extern void setDefaultAudioInputDevice(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]
        public virtual extern void setDefaultAudioOutputDevice(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(14)]
        public virtual extern int getAudioInputVolume(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(15)]
        public virtual extern int getAudioOutputVolume(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(16)]
        public virtual extern void setAudioInputVolume(int deviceId, int volume);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(17)]
        public virtual extern void setAudioOutputVolume(int deviceId, int volume);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(18)]
        public virtual extern void startAudioPlayLoopbackTest(int inputDeviceId, int outputDeviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(19)]
        public virtual extern void stopAudioPlayLoopbackTest();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(20)]
        public virtual extern int getLocalIP(int index, [MarshalAs(UnmanagedType.BStr)] ref string ip);
        /// <summary>
        /// The key is passed by ref as a BSTR, so the caller's variable may be replaced by whatever
        /// string the component leaves in it.
        /// </summary>
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(21)]
        public virtual extern void setLicenseKey([MarshalAs(UnmanagedType.BStr)] ref string licenseKey);
    }
}
