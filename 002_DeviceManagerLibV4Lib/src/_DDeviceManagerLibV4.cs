/*
 * Declares the dispatch interface through which the component's methods are reached. Calls on it
 * are sent by DispId through IDispatch rather than through a vtable, so each member's DispId, not
 * its name or position, decides what the component runs. Members and DispIds 1 to 21 mirror those
 * on DeviceManagerLibV4Class one for one, and the two lists must be changed together. Return
 * values and ref strings reach the caller as the component produced them, with no managed code in
 * between.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DeviceManagerLibV4Lib
{
    /// <summary>
    /// The Guid is the interface identifier the runtime asks the object for. It must match the
    /// component's own, or casting the object to this interface throws InvalidCastException.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("E9C7E8E0-6D90-43F8-B307-5CB68E3EBD6E")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable)]
    public interface _DDeviceManagerLibV4
    {
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
        int initialize();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
        void unInitialize();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
        int getVideoDeviceNums();
        /// <summary>
        /// The ref BStr parameter is passed by reference in the dispatch call. The component can
        /// therefore write a new string, which the marshaller copies back into the caller's
        /// variable.
        /// </summary>
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
        int getVideoDeviceName(int deviceId, [MarshalAs(UnmanagedType.BStr)] ref string deviceName);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
        void showCameraPropertyWindow(int parentWindow, int deviceId);
        /// <summary>
        /// Position and size arrive as separate ints with no managed validation, and what they mean
        /// relative to the window is left to the component.
        /// </summary>
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
        int startVideoPreview(int hwnd, int deviceId, int x, int y, int width, int height);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(7)]
        void stopVideoPreview();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
        int getAudioInputDeviceNums();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
        int getAudioOutputDeviceNums();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]
        int getAudioInputDeviceName(int deviceId, [MarshalAs(UnmanagedType.BStr)] ref string deviceName);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        int getAudioOutputDeviceName(int deviceId, [MarshalAs(UnmanagedType.BStr)] ref string deviceName);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12)]
        void setDefaultAudioInputDevice(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]
        void setDefaultAudioOutputDevice(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(14)]
        int getAudioInputVolume(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(15)]
        int getAudioOutputVolume(int deviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(16)]
        void setAudioInputVolume(int deviceId, int volume);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(17)]
        void setAudioOutputVolume(int deviceId, int volume);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(18)]
        void startAudioPlayLoopbackTest(int inputDeviceId, int outputDeviceId);
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(19)]
        void stopAudioPlayLoopbackTest();
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(20)]
        int getLocalIP(int index, [MarshalAs(UnmanagedType.BStr)] ref string ip);
        /// <summary>
        /// Unlike the getters, this returns nothing, but its ref parameter still lets the component
        /// hand a string back.
        /// </summary>
        [PreserveSig, MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(21)]
        void setLicenseKey([MarshalAs(UnmanagedType.BStr)] ref string licenseKey);
    }
}
