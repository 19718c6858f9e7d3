/*
 * Declares a wrapper class for a COM coclass, identified by the Guid attribute. Because the class
 * is marked ComImport, constructing it with new makes the runtime create that coclass. Each extern
 * InternalCall method forwards through COM interop to the native object instead of running managed
 * code. ComSourceInterfaces names the outgoing event interface, whose events reach managed
 * handlers through _DValteRelCoreLibV4Events_Event. PreserveSig passes integer results back
 * untouched, and string arguments travel as BSTRs by reference.
 */
namespace LorvaRix
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    [Guid("6ED6728F-53B6-4328-A422-74812A9EA718")]
    [ComSourceInterfaces("LorvaRix._DValteRelCoreLibV4Events\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public partial class ValteRelCoreLibV4Class : _DValteRelCoreLibV4, ValteRelCoreLibV4, _DValteRelCoreLibV4Events_Event
    {
        
        /// <summary>
        /// Each string is a by-reference BSTR, so every argument must be a variable, and the native
        /// side can overwrite it on return. PreserveSig hands back the int result exactly as the
        /// native code produced it. A failure value therefore raises no exception and must be
        /// checked by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern int initialize(int maxLines, [MarshalAs(UnmanagedType.BStr)] ref string userName, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string authName, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string password, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string agent, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string localIP, int localSIPPort, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string userDomain, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string proxyServer, 
                                             int proxyServerPort, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string outboundServer, 
                                             int outboundServerPort, 
                                             [MarshalAs(UnmanagedType.BStr)] ref string stunServer, int stunServerPort);
        
        /// <summary>
        /// DispId 2 is the member number that late-bound IDispatch callers use, so renumbering any
        /// DispId in this class breaks those callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void unInitialize();
        
        /// <summary>
        /// The expires value passes through unchecked. The returned int is the raw native result
        /// and must be inspected by the caller, since PreserveSig stops it from becoming an
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern int registerServer(int expires);
        
        /// <summary>
        /// Takes no arguments and reports no result, so nothing on the managed side shows whether
        /// it succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void unRegisterServer();
        
        /// <summary>
        /// The managed side checks no range here, so any int reaches the native object unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void setVideoResolution(int resolution);
        
        /// <summary>
        /// Takes nine ints in a fixed order: the window value, then left, top, width and height for
        /// the local area, then the same four for the remote area. All are int, so swapped
        /// arguments still compile and must be checked by hand.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void setVideoImagePos(int videoWindow, int localVideoAreaLeft, int localVideoAreaTop, 
                                                    int localVideoAreaWidth, int localVideoAreaHeight, 
                                                    int remoteVideoAreaLeft, int remoteVideoAreaTop, 
                                                    int remoteVideoAreaWidth, int remoteVideoAreaHeight);
        
        /// <summary>
        /// The codec is a plain int and is not validated before crossing into native code.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void addAudioCodec(int codec);
        
        /// <summary>
        /// Works like addAudioCodec, but for the video codec; the int is passed unchecked.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void addVideoCodec(int codec);
        
        /// <summary>
        /// Takes no arguments, so the managed side passes nothing to choose what is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void clearAudioCodec();
        
        /// <summary>
        /// Like clearAudioCodec, takes no arguments and reports nothing back.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern void clearVideoCodec();
        
        /// <summary>
        /// Returns int, not bool, so test the integer the native object reports rather than
        /// assuming a particular encoding.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern int isAudioCodecEmpty();
        
        /// <summary>
        /// Like isAudioCodecEmpty, this returns a raw int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern int isVideoCodecEmpty();
        
        /// <summary>
        /// callTo is passed by reference, so a string literal cannot be given directly and must
        /// first be copied into a local. hasSDP is an int flag rather than a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern int call([MarshalAs(UnmanagedType.BStr)] ref string callTo, int hasSDP);
        
        /// <summary>
        /// reason is a by-reference BSTR, so it needs a variable even though the method returns
        /// void. code is forwarded unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern void rejectCall(int sessionId, int code, [MarshalAs(UnmanagedType.BStr)] ref string reason);
        
        /// <summary>
        /// The session id is forwarded as given, and the int result is the unchanged native return.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern int answerCall(int sessionId);
        
        /// <summary>
        /// Returns void, so nothing reports whether the session id was known.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(16)]
        public virtual extern void terminateCall(int sessionId);
        
        /// <summary>
        /// Order matters: the input device comes first and the output device second. Both are ints,
        /// so swapping them compiles silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern void setAudioDeviceId(int inputDeviceId, int outputDeviceId);
        
        /// <summary>
        /// Takes a single device id, passed without checking.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern void setVideoDeviceId(int deviceId);
        
        /// <summary>
        /// The path and the file name are separate by-reference BSTRs, so the native side receives
        /// them as two strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern void setAudioRecordPathName([MarshalAs(UnmanagedType.BStr)] ref string recordFilePath, 
                                                          [MarshalAs(UnmanagedType.BStr)] ref string recordFileName);
        
        /// <summary>
        /// The sample count is an unchecked int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void setDTMFSamples(int samples);
        
        /// <summary>
        /// The payload value is forwarded as a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern void enableDTMFOfRFC2833(int payloadOf2833);
        
        /// <summary>
        /// Takes no arguments and reports no result.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern void enableDTMFOfInfo();
        
        /// <summary>
        /// Both the session id and the code are ints forwarded unchanged, with no result returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern void sendDTMF(int sessionId, int code);
        
        /// <summary>
        /// The length is forwarded without range checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(24)]
        public virtual extern void setRTPJitterBufferLength(int length);
        
        /// <summary>
        /// Takes no arguments and returns void, so nothing on the managed side reports whether
        /// recording began.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(25)]
        public virtual extern void startRecording();
        
        /// <summary>
        /// Like startRecording, takes no arguments and returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern void stopRecording();
        
        /// <summary>
        /// The int result is the raw native value for the given session.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(27)]
        public virtual extern int hold(int sessionId);
        
        /// <summary>
        /// Mirrors hold: it takes the same session id and returns a raw int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(28)]
        public virtual extern int unHold(int sessionId);
        
        /// <summary>
        /// referTo is a by-reference BSTR and must be a variable. The int result comes back
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(29)]
        public virtual extern int refer(int sessionId, [MarshalAs(UnmanagedType.BStr)] ref string referTo);
        
        /// <summary>
        /// Takes exactly eight session ids as separate ints, not an array, so the call always
        /// passes eight values.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(30)]
        public virtual extern int startConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, 
                                                  int sessionId5, int sessionId6, int sessionId7, int sessionId8);
        
        /// <summary>
        /// Has the same eight-slot signature as startConference.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(31)]
        public virtual extern int stopConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, 
                                                 int sessionId5, int sessionId6, int sessionId7, int sessionId8);
        
        /// <summary>
        /// state is an int rather than a bool, forwarded unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern void enableAEC(int state);
        
        /// <summary>
        /// Same int-state pattern as enableAEC.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(33)]
        public virtual extern void enableVAD(int state);
        
        /// <summary>
        /// Same int-state pattern as enableAEC.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(34)]
        public virtual extern void enableCNG(int state);
        
        /// <summary>
        /// Same int-state pattern as enableAEC.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(35)]
        public virtual extern void enableAGC(int state);
        
        /// <summary>
        /// state is passed as a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(36)]
        public virtual extern void viewLocalVideo(int state);
        
        /// <summary>
        /// state is passed as a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(37)]
        public virtual extern void displayMixVideo(int state);
        
        /// <summary>
        /// Combines a session id with an int state and returns the raw native int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern int sendVideoStream(int sessionId, int state);
        
        /// <summary>
        /// The key is a by-reference BSTR, so the native side can overwrite the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(39)]
        public virtual extern void setLicenseKey([MarshalAs(UnmanagedType.BStr)] ref string licenseKey);
        
        /// <summary>
        /// mute is an int flag, not a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(40)]
        public virtual extern void muteMicrophone(int mute);
        
        /// <summary>
        /// Both headerName and headerValue are by-reference BSTRs, so the native side can write a
        /// value back into the caller's variables. method is an int selector.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(41)]
        public virtual extern int getExtensionHeaderValue(int method, 
                                                          [MarshalAs(UnmanagedType.BStr)] ref string headerName, 
                                                          [MarshalAs(UnmanagedType.BStr)] ref string headerValue);
        
        /// <summary>
        /// message is passed by reference, so the native side can return text through it. The int
        /// result is unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern int getLastSIPMessageAsText(int method, [MarshalAs(UnmanagedType.BStr)] ref string message);
        
        /// <summary>
        /// Both to and message must be variables, because they are by-reference BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(43)]
        public virtual extern int sendPagerMessage([MarshalAs(UnmanagedType.BStr)] ref string to, 
                                                   [MarshalAs(UnmanagedType.BStr)] ref string message);
        
        /// <summary>
        /// quality is forwarded as an unchecked int.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(44)]
        public virtual extern void setVideoQuality(int quality);
        
        /// <summary>
        /// IP is by reference, so the native side can fill the caller's variable for the given
        /// index. The int result is returned raw.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(45)]
        public virtual extern int getLocalIP(int index, [MarshalAs(UnmanagedType.BStr)] ref string IP);
        
        /// <summary>
        /// Takes the file name as a by-reference BSTR, followed by two int settings forwarded
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(46)]
        public virtual extern void setPlayWaveFile([MarshalAs(UnmanagedType.BStr)] ref string waveFile, int enableState, 
                                                   int playMode);
        
        /// <summary>
        /// state is an int forwarded unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(47)]
        public virtual extern void reverseLocalVideo(int state);
        
        /// <summary>
        /// Same int-state pattern as reverseLocalVideo.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(48)]
        public virtual extern void reverseRemoteVideo(int state);
    }
}
