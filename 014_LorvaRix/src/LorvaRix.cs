/*
 * Delegate signatures for four interop event callbacks, covering pager-message failure and success
 * and call-transfer ringing and trying, with string arguments marshalled as BSTR.
 */
namespace LorvaRix
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComVisible(false) keeps these delegates out of COM exposure, and each ref string lets a
    /// handler overwrite the value it receives.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler([MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [MarshalAsAttribute(UnmanagedType.BStr)] ref string callee, [MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);
    
    [ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler([MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [MarshalAsAttribute(UnmanagedType.BStr)] ref string callee);
    
    [ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_transferRingingEventHandler(int sessionId, int hasVideo);
    
    [ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_transferTryingEventHandler(int sessionId, [MarshalAsAttribute(UnmanagedType.BStr)] ref string referTo);
}
