/*
 * Declares the managed side of a COM component for calls, messaging and media: one dispatch
 * interface of commands, one dispatch interface of callbacks the component invokes, and delegate
 * types shaped like those callbacks. No member has a managed body, so the runtime routes each call
 * through IDispatch using the member's DispId, and those ids, not member order or names, must
 * agree with the component. Strings travel as BSTRs passed by reference, so the component can
 * replace the caller's variable with a new value. Session ids are plain ints in both commands and
 * callbacks, and any state behind them is held by the component, since nothing here stores data or
 * enforces an order of calls.
 */
namespace LorvaRix
{
    using System.Runtime.InteropServices;
    /// <summary>
    /// Command interface. ComImport with this IID means the runtime binds it to an existing COM
    /// object that answers for the IID, so the GUID must stay as written. InterfaceIsIDispatch
    /// makes every call late-bound through Invoke by DispId, so reordering members here shifts
    /// nothing, but changing a DispId sends the call to a different member of the component.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("08853ED2-BFE7-46E5-9C95-2B6BB0268710")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DValteRelCoreLibV4
    {

        /// <summary>
        /// Takes fourteen positional arguments: five ints and nine strings. Each string is a ref
        /// BSTR, so every one must be a variable and may hold a different value after the call. The
        /// int result is whatever the component returns; no meaning for it is fixed here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int initialize(int maxLines, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string userName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string authName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string password, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string agent, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string localIP, int localSIPPort, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string userDomain, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string proxyServer, int proxyServerPort, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string outboundServer, int outboundServerPort, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string stunServer, int stunServerPort);

        /// <summary>
        /// Takes nothing and returns nothing, so it hands the caller no status code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void unInitialize();

        /// <summary>
        /// expires crosses as a bare 32-bit int with no unit fixed by this declaration. The event
        /// interface declares registerSuccess and registerFailure, which a sink can handle
        /// alongside this return value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int registerServer(int expires);

        /// <summary>
        /// Paired by name with registerServer, but it takes no argument and returns no status.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void unRegisterServer();

        /// <summary>
        /// resolution is an int code whose accepted values belong to the component; no enum here
        /// limits it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setVideoResolution(int resolution);

        /// <summary>
        /// Nine ints matched by position only: a window value, then left, top, width and height of
        /// the local area, then the same four for the remote area. Swapping the two groups still
        /// type-checks but puts each image in the other rectangle.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setVideoImagePos(int videoWindow, int localVideoAreaLeft, int localVideoAreaTop, int localVideoAreaWidth, int localVideoAreaHeight, int remoteVideoAreaLeft, int remoteVideoAreaTop, int remoteVideoAreaWidth, int remoteVideoAreaHeight);

        /// <summary>
        /// One int codec code per call; the accepted codes are the component's. clearAudioCodec and
        /// isAudioCodecEmpty act on the audio side by name.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void addAudioCodec(int codec);

        /// <summary>
        /// Video counterpart of addAudioCodec, taking one int code per call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void addVideoCodec(int codec);

        /// <summary>
        /// Takes no argument, so it cannot remove a single codec; only addAudioCodec puts one back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void clearAudioCodec();

        /// <summary>
        /// Video counterpart of clearAudioCodec, with no argument.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void clearVideoCodec();

        /// <summary>
        /// Returns an int, not a bool, so C# code must compare it with a value rather than use it
        /// as a condition directly.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int isAudioCodecEmpty();

        /// <summary>
        /// Same int-returning check as isAudioCodecEmpty, for the video side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int isVideoCodecEmpty();

        /// <summary>
        /// callTo is passed by reference, so it must be a variable and the component may rewrite
        /// it. hasSDP is an int flag, not a bool. The int result comes straight from the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int call([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callTo, int hasSDP);

        /// <summary>
        /// Void, so a rejection yields no status. reason is passed by reference after the int code,
        /// the reverse of the order in the failure callbacks, which put reason before code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void rejectCall(int sessionId, int code, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason);

        /// <summary>
        /// Returns an int result, unlike rejectCall and terminateCall, which return nothing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int answerCall(int sessionId);

        /// <summary>
        /// Only a session id goes in and nothing comes back, so outcomes can be seen only through
        /// the callbacks, such as inviteClosed.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void terminateCall(int sessionId);

        /// <summary>
        /// Input id comes first, then output id; both are ints, so swapping them still compiles.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setAudioDeviceId(int inputDeviceId, int outputDeviceId);

        /// <summary>
        /// A single int id; unlike setAudioDeviceId, there is no separate input and output.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setVideoDeviceId(int deviceId);

        /// <summary>
        /// Path and file name are two separate ref BSTRs, so the caller splits a full path itself
        /// and passes each part as a variable. No other member of this interface takes a record
        /// path.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setAudioRecordPathName([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string recordFilePath, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string recordFileName);

        /// <summary>
        /// samples is a bare int; no range is fixed by this declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setDTMFSamples(int samples);

        /// <summary>
        /// Takes the payload value used for DTMF sent in the RTP event format named in the method;
        /// enableDTMFOfInfo selects the other style and takes no argument.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableDTMFOfRFC2833(int payloadOf2833);

        /// <summary>
        /// Takes no payload value, unlike enableDTMFOfRFC2833.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableDTMFOfInfo();

        /// <summary>
        /// code is an int; how it maps to a DTMF digit is set by the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void sendDTMF(int sessionId, int code);

        /// <summary>
        /// length is a bare int whose unit and range this declaration does not fix.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setRTPJitterBufferLength(int length);

        /// <summary>
        /// Takes no session id and no path; the only path setter on this interface is
        /// setAudioRecordPathName.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void startRecording();

        /// <summary>
        /// Takes no argument, matching startRecording.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void stopRecording();

        /// <summary>
        /// Returns an int result. remoteHold in the event interface is a separate callback, named
        /// for the other side's hold.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int hold(int sessionId);

        /// <summary>
        /// Mirror of hold with the same int-returning shape; remoteUnHold is its callback
        /// counterpart by name.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int unHold(int sessionId);

        /// <summary>
        /// referTo is a ref BSTR, so it must be a variable. transferTrying and the transfer success
        /// and failure callbacks carry the same session id type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int refer(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string referTo);

        /// <summary>
        /// Eight separate session-id ints instead of an array, so one call can name at most eight
        /// sessions. How unused positions are filled is up to the caller and the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int startConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, int sessionId5, int sessionId6, int sessionId7, int sessionId8);

        /// <summary>
        /// Same eight positional session ids as startConference, so the caller must keep the
        /// argument layout consistent between the two calls.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int stopConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, int sessionId5, int sessionId6, int sessionId7, int sessionId8);

        /// <summary>
        /// state is an int rather than a bool, so the values the component accepts are not limited
        /// here; the same holds for enableVAD, enableCNG and enableAGC.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableAEC(int state);

        /// <summary>
        /// Same int state shape as enableAEC.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableVAD(int state);

        /// <summary>
        /// Same int state shape as enableAEC.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableCNG(int state);

        /// <summary>
        /// Same int state shape as enableAEC.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void enableAGC(int state);

        /// <summary>
        /// int state, not a bool; accepted values belong to the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(36)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void viewLocalVideo(int state);

        /// <summary>
        /// int state toggle with no session id, so it is not tied to one call by this signature.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void displayMixVideo(int state);

        /// <summary>
        /// Unlike the other video toggles, it takes a session id and returns an int result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(38)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int sendVideoStream(int sessionId, int state);

        /// <summary>
        /// The key goes by reference as a BSTR like every other string here; nothing on the managed
        /// side stores it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setLicenseKey([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string licenseKey);

        /// <summary>
        /// mute is an int flag rather than a bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(40)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void muteMicrophone(int mute);

        /// <summary>
        /// headerName and headerValue are both by reference, so the component can write the value
        /// back into the caller's variable. Check the int result before reading headerValue. method
        /// is an int code defined by the component.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int getExtensionHeaderValue(int method, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string headerName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string headerValue);

        /// <summary>
        /// message is a ref BSTR that the component can fill; read it only after checking the int
        /// result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int getLastSIPMessageAsText(int method, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string message);

        /// <summary>
        /// Returns an int. The event interface separately declares sendPagerMessageSuccess and
        /// sendPagerMessageFailure, which carry caller and callee strings.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(43)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int sendPagerMessage([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string to, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string message);

        /// <summary>
        /// quality is a bare int code, separate from the resolution code taken by
        /// setVideoResolution.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(44)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setVideoQuality(int quality);

        /// <summary>
        /// Lookup by index: IP is written back through the reference, so the caller passes a
        /// variable and reads it after checking the int result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int getLocalIP(int index, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string IP);

        /// <summary>
        /// One file path plus two int settings; enableState and playMode values are the
        /// component's.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(46)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void setPlayWaveFile([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string waveFile, int enableState, int playMode);

        /// <summary>
        /// int state; setting it affects only the local image by name, and reverseRemoteVideo
        /// covers the remote one.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(47)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void reverseLocalVideo(int state);

        /// <summary>
        /// int state for the remote image, matching reverseLocalVideo.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(48)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void reverseRemoteVideo(int state);
    }

    /// <summary>
    /// Callback interface with its own IID. A sink implementing it is called by the component
    /// through Invoke with these DispIds. The ids run 1, 2, 4, 6, 7, 9, 10, 11, then 14 through 24,
    /// skipping 3, 5, 8, 12 and 13, so they must be kept as written and not renumbered in sequence.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("FD85A2CA-58B1-4E28-B1A1-893FC45F89CA")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DValteRelCoreLibV4Events
    {

        /// <summary>
        /// Carries no arguments, so a handler learns only that it fired.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void registerSuccess();

        /// <summary>
        /// reason comes before code; the matching delegate keeps the same order. Since reason is by
        /// reference, a handler that assigns to it hands a new BSTR back through the marshaler.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void registerFailure([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

        /// <summary>
        /// Session id, then caller and callee as ref BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void inviteTrying(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callee);

        /// <summary>
        /// Same reason-then-code order as registerFailure, with a session id first.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void inviteFailure(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

        /// <summary>
        /// Only a session id; nothing says why the session ended.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void inviteClosed(int sessionId);

        /// <summary>
        /// Session id only. This is a callback, distinct from the hold command.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void remoteHold(int sessionId);

        /// <summary>
        /// Session id only, mirroring remoteHold.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void remoteUnHold(int sessionId);

        /// <summary>
        /// Carries the session id and the referTo string, the same shape as the refer command's
        /// arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void transferTrying(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string referTo);

        /// <summary>
        /// DispId 14; session id only, while the matching failure at DispId 16 adds reason and
        /// code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ACTVTransferSuccess(int sessionId);

        /// <summary>
        /// DispId 15, placed between the two ACTV callbacks; the order of declaration has no
        /// effect, only the id does.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void PASVTransferFailure(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

        /// <summary>
        /// Same argument shape as PASVTransferFailure but a different DispId, so a sink must not
        /// swap them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ACTVTransferFailure(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

        /// <summary>
        /// from is a contextual keyword in C# only inside query expressions, so it is valid here as
        /// a parameter name.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void recvPagerMessage([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string from, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string message);

        /// <summary>
        /// Four arguments: caller, callee and reason as ref BSTRs, then an int code last.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void sendPagerMessageFailure([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callee, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

        /// <summary>
        /// caller and callee only, with no code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void sendPagerMessageSuccess([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callee);

        /// <summary>
        /// Six arguments: session id, caller, callee, an int hasVideo flag, and audio and video
        /// codec names as ref BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void inviteIncoming(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callee, int hasVideo, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string audioCodecName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string videoCodecName);

        /// <summary>
        /// Same tail as inviteIncoming (hasVideo and two codec names), but reason and code take the
        /// place of caller and callee.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void inviteAnswered(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code, int hasVideo, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string audioCodecName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string videoCodecName);

        /// <summary>
        /// DispId 22, well after the other transfer callbacks; it carries hasVideo, which the
        /// transfer failure callbacks do not.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void PASVTransferSuccess(int sessionId, int hasVideo);

        /// <summary>
        /// Same two ints as PASVTransferSuccess under a different DispId.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void transferRinging(int sessionId, int hasVideo);

        /// <summary>
        /// hasEarlyMedia comes before hasVideo; both are ints, so swapping them in a handler still
        /// compiles.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void inviteRinging(int sessionId, int hasEarlyMedia, int hasVideo, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string audioCodecName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string videoCodecName);
    }

    /// <summary>
    /// Hidden from COM by ComVisible(false). Its parameter list repeats ACTVTransferFailure
    /// exactly, including the by-reference BSTR, so a method fitting one fits the other.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

    /// <summary>
    /// Same single session-id parameter as the ACTVTransferSuccess callback.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler(int sessionId);

    /// <summary>
    /// Same shape as the ACTV failure delegate; the two differ only by name, so they are not
    /// interchangeable as types.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

    /// <summary>
    /// Matches PASVTransferSuccess: session id, then hasVideo.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler(int sessionId, int hasVideo);

    /// <summary>
    /// Repeats the six-argument inviteAnswered list, with reason and both codec names by reference.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_inviteAnsweredEventHandler(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code, int hasVideo, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string audioCodecName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string videoCodecName);

    /// <summary>
    /// Session id only, matching inviteClosed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_inviteClosedEventHandler(int sessionId);

    /// <summary>
    /// Session id, reason by reference, then code, as in inviteFailure.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_inviteFailureEventHandler(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

    /// <summary>
    /// Same six arguments as inviteIncoming, in the same order.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_inviteIncomingEventHandler(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callee, int hasVideo, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string audioCodecName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string videoCodecName);

    /// <summary>
    /// Mirrors inviteRinging, keeping hasEarlyMedia before hasVideo.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_inviteRingingEventHandler(int sessionId, int hasEarlyMedia, int hasVideo, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string audioCodecName, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string videoCodecName);

    /// <summary>
    /// Session id followed by caller and callee by reference, as in inviteTrying.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_inviteTryingEventHandler(int sessionId, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string caller, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string callee);

    /// <summary>
    /// from and message by reference, matching recvPagerMessage.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_recvPagerMessageEventHandler([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string from, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string message);

    /// <summary>
    /// reason before code, as in registerFailure.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_registerFailureEventHandler([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] ref string reason, int code);

    /// <summary>
    /// No parameters, matching registerSuccess.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_registerSuccessEventHandler();

    /// <summary>
    /// Session id only, matching remoteHold.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_remoteHoldEventHandler(int sessionId);

    /// <summary>
    /// Session id only, matching remoteUnHold.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _DValteRelCoreLibV4Events_remoteUnHoldEventHandler(int sessionId);
}
