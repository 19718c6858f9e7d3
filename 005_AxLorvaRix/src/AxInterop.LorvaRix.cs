/*
 * Wraps an ActiveX control, identified by the class id on the class, as a Windows Forms control so
 * that a form can host it and call it from managed code. AxHost creates the COM object.
 * AttachInterfaces then casts it to the LorvaRix._DValteRelCoreLibV4 interface held in ocx, and
 * CreateSink connects a multicaster to the control's event interface through a connection point
 * cookie. Every public method first checks ocx, then forwards its arguments unchanged and hands
 * back the control's int result where there is one. Events keep their handlers in private delegate
 * fields under a lock on the instance, and the internal RaiseOn methods invoke those fields with
 * the sender and argument object they receive.
 */
namespace AxLorvaRix {
    using System.Windows.Forms;
    using System;
    using System.ComponentModel;
    
    /// <summary>
    /// DefaultEvent makes registerSuccess the event the Windows Forms designer wires up when the
    /// control is double-clicked. DesignTimeVisible lets the control appear in designer tooling.
    /// The Clsid attribute carries the same GUID that the constructor below passes to AxHost.
    /// </summary>
    [DefaultEvent("registerSuccess")]
    [DesignTimeVisible(true)]
    [AxHost.ClsidAttribute("{6ed6728f-53b6-4328-a422-74812a9ea718}")]
    public class AxValteRelCoreLibV4 : AxHost {
        /// <summary>
        /// Typed COM interface of the running control, assigned only in AttachInterfaces. It is
        /// null before that runs or if the cast there fails, and while it is null every wrapper
        /// method below throws InvalidActiveXStateException instead of calling anything.
        /// </summary>
        private LorvaRix._DValteRelCoreLibV4 ocx;
        /// <summary>
        /// Sink object built in CreateSink with a reference back to this control and registered
        /// with the connection point. Holding it in this field keeps it reachable for as long as
        /// the control itself is.
        /// </summary>
        private AxValteRelCoreLibV4EventMulticaster eventMulticaster;
        /// <summary>
        /// Connection handle created in CreateSink and used by DetachSink to disconnect. It stays
        /// null if CreateSink threw before assigning it.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        /// <summary>
        /// Backing delegates for the public events, one field per event from here to
        /// inviteRingingEvent, nineteen in all. Each is null while no handler is attached. The
        /// accessors replace the field with a new delegate from Delegate.Combine or Delegate.Remove
        /// and never modify an existing invocation list in place.
        /// </summary>
        private System.EventHandler registerSuccessEvent;
        private _DValteRelCoreLibV4Events_registerFailureEventHandler registerFailureEvent;
        private _DValteRelCoreLibV4Events_inviteTryingEventHandler inviteTryingEvent;
        private _DValteRelCoreLibV4Events_inviteFailureEventHandler inviteFailureEvent;
        private _DValteRelCoreLibV4Events_inviteClosedEventHandler inviteClosedEvent;
        private _DValteRelCoreLibV4Events_remoteHoldEventHandler remoteHoldEvent;
        private _DValteRelCoreLibV4Events_remoteUnHoldEventHandler remoteUnHoldEvent;
        private _DValteRelCoreLibV4Events_transferTryingEventHandler transferTryingEvent;
        private _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler ACTVTransferSuccessEvent;
        private _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler PASVTransferFailureEvent;
        private _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler ACTVTransferFailureEvent;
        private _DValteRelCoreLibV4Events_recvPagerMessageEventHandler recvPagerMessageEvent;
        private _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler sendPagerMessageFailureEvent;
        private _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler sendPagerMessageSuccessEvent;
        private _DValteRelCoreLibV4Events_inviteIncomingEventHandler inviteIncomingEvent;
        private _DValteRelCoreLibV4Events_inviteAnsweredEventHandler inviteAnsweredEvent;
        private _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler PASVTransferSuccessEvent;
        private _DValteRelCoreLibV4Events_transferRingingEventHandler transferRingingEvent;
        private _DValteRelCoreLibV4Events_inviteRingingEventHandler inviteRingingEvent;
        
        /// <summary>
        /// Passes the class id as a string to AxHost, which creates the COM object from it when the
        /// control is realized. The body is empty because interface and sink setup are done in the
        /// overrides near the end of the class.
        /// </summary>
        public AxValteRelCoreLibV4() : 
                base("6ed6728f-53b6-4328-a422-74812a9ea718") {
        }
        
        /// <summary>
        /// Uses the plain System.EventHandler type, unlike every other event in this class, so its
        /// handlers receive System.EventArgs rather than a generated argument class.
        /// </summary>
        public event System.EventHandler registerSuccess {
            // Synchronized on an instance accessor locks on this control object, so add and remove
            // calls for any event of this class are serialized against each other across threads.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                // Delegate.Combine returns value itself when the field is null, and otherwise a
                // new list with value appended. Adding the same handler twice therefore makes it
                // run twice for each raise.
                this.registerSuccessEvent = ((System.EventHandler)(System.Delegate.Combine(this.registerSuccessEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                // Delegate.Remove drops the last occurrence of value and leaves the list unchanged
                // if value was never added. It returns null once the final handler is gone, which
                // is the state the null test in RaiseOnregisterSuccess checks for.
                this.registerSuccessEvent = ((System.EventHandler)(System.Delegate.Remove(this.registerSuccessEvent, value)));
            }
        }
        
        /// <summary>
        /// registerFailure and every event after it repeat the same accessor pattern. They differ
        /// only in the generated delegate type, which fixes the argument class their handlers are
        /// given.
        /// </summary>
        public event _DValteRelCoreLibV4Events_registerFailureEventHandler registerFailure {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.registerFailureEvent = ((_DValteRelCoreLibV4Events_registerFailureEventHandler)(System.Delegate.Combine(this.registerFailureEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.registerFailureEvent = ((_DValteRelCoreLibV4Events_registerFailureEventHandler)(System.Delegate.Remove(this.registerFailureEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_inviteTryingEventHandler inviteTrying {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.inviteTryingEvent = ((_DValteRelCoreLibV4Events_inviteTryingEventHandler)(System.Delegate.Combine(this.inviteTryingEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.inviteTryingEvent = ((_DValteRelCoreLibV4Events_inviteTryingEventHandler)(System.Delegate.Remove(this.inviteTryingEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_inviteFailureEventHandler inviteFailure {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.inviteFailureEvent = ((_DValteRelCoreLibV4Events_inviteFailureEventHandler)(System.Delegate.Combine(this.inviteFailureEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.inviteFailureEvent = ((_DValteRelCoreLibV4Events_inviteFailureEventHandler)(System.Delegate.Remove(this.inviteFailureEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_inviteClosedEventHandler inviteClosed {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.inviteClosedEvent = ((_DValteRelCoreLibV4Events_inviteClosedEventHandler)(System.Delegate.Combine(this.inviteClosedEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.inviteClosedEvent = ((_DValteRelCoreLibV4Events_inviteClosedEventHandler)(System.Delegate.Remove(this.inviteClosedEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_remoteHoldEventHandler remoteHold {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.remoteHoldEvent = ((_DValteRelCoreLibV4Events_remoteHoldEventHandler)(System.Delegate.Combine(this.remoteHoldEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.remoteHoldEvent = ((_DValteRelCoreLibV4Events_remoteHoldEventHandler)(System.Delegate.Remove(this.remoteHoldEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_remoteUnHoldEventHandler remoteUnHold {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.remoteUnHoldEvent = ((_DValteRelCoreLibV4Events_remoteUnHoldEventHandler)(System.Delegate.Combine(this.remoteUnHoldEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.remoteUnHoldEvent = ((_DValteRelCoreLibV4Events_remoteUnHoldEventHandler)(System.Delegate.Remove(this.remoteUnHoldEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_transferTryingEventHandler transferTrying {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.transferTryingEvent = ((_DValteRelCoreLibV4Events_transferTryingEventHandler)(System.Delegate.Combine(this.transferTryingEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.transferTryingEvent = ((_DValteRelCoreLibV4Events_transferTryingEventHandler)(System.Delegate.Remove(this.transferTryingEvent, value)));
            }
        }
        
        /// <summary>
        /// ACTVTransferSuccess, ACTVTransferFailure, PASVTransferSuccess and PASVTransferFailure
        /// are four independent events with four fields. A handler hears only the event it is
        /// attached to, so covering all four outcomes takes four subscriptions.
        /// </summary>
        public event _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler ACTVTransferSuccess {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.ACTVTransferSuccessEvent = ((_DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler)(System.Delegate.Combine(this.ACTVTransferSuccessEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.ACTVTransferSuccessEvent = ((_DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler)(System.Delegate.Remove(this.ACTVTransferSuccessEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler PASVTransferFailure {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.PASVTransferFailureEvent = ((_DValteRelCoreLibV4Events_PASVTransferFailureEventHandler)(System.Delegate.Combine(this.PASVTransferFailureEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.PASVTransferFailureEvent = ((_DValteRelCoreLibV4Events_PASVTransferFailureEventHandler)(System.Delegate.Remove(this.PASVTransferFailureEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler ACTVTransferFailure {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.ACTVTransferFailureEvent = ((_DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler)(System.Delegate.Combine(this.ACTVTransferFailureEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.ACTVTransferFailureEvent = ((_DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler)(System.Delegate.Remove(this.ACTVTransferFailureEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_recvPagerMessageEventHandler recvPagerMessage {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.recvPagerMessageEvent = ((_DValteRelCoreLibV4Events_recvPagerMessageEventHandler)(System.Delegate.Combine(this.recvPagerMessageEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.recvPagerMessageEvent = ((_DValteRelCoreLibV4Events_recvPagerMessageEventHandler)(System.Delegate.Remove(this.recvPagerMessageEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler sendPagerMessageFailure {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.sendPagerMessageFailureEvent = ((_DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler)(System.Delegate.Combine(this.sendPagerMessageFailureEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.sendPagerMessageFailureEvent = ((_DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler)(System.Delegate.Remove(this.sendPagerMessageFailureEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler sendPagerMessageSuccess {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.sendPagerMessageSuccessEvent = ((_DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler)(System.Delegate.Combine(this.sendPagerMessageSuccessEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.sendPagerMessageSuccessEvent = ((_DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler)(System.Delegate.Remove(this.sendPagerMessageSuccessEvent, value)));
            }
        }
        
        /// <summary>
        /// Handlers attached here are called from RaiseOninviteIncoming with whatever argument
        /// object that method receives. This class neither reads nor changes any member of that
        /// object.
        /// </summary>
        public event _DValteRelCoreLibV4Events_inviteIncomingEventHandler inviteIncoming {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.inviteIncomingEvent = ((_DValteRelCoreLibV4Events_inviteIncomingEventHandler)(System.Delegate.Combine(this.inviteIncomingEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.inviteIncomingEvent = ((_DValteRelCoreLibV4Events_inviteIncomingEventHandler)(System.Delegate.Remove(this.inviteIncomingEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_inviteAnsweredEventHandler inviteAnswered {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.inviteAnsweredEvent = ((_DValteRelCoreLibV4Events_inviteAnsweredEventHandler)(System.Delegate.Combine(this.inviteAnsweredEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.inviteAnsweredEvent = ((_DValteRelCoreLibV4Events_inviteAnsweredEventHandler)(System.Delegate.Remove(this.inviteAnsweredEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler PASVTransferSuccess {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.PASVTransferSuccessEvent = ((_DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler)(System.Delegate.Combine(this.PASVTransferSuccessEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.PASVTransferSuccessEvent = ((_DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler)(System.Delegate.Remove(this.PASVTransferSuccessEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_transferRingingEventHandler transferRinging {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.transferRingingEvent = ((_DValteRelCoreLibV4Events_transferRingingEventHandler)(System.Delegate.Combine(this.transferRingingEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.transferRingingEvent = ((_DValteRelCoreLibV4Events_transferRingingEventHandler)(System.Delegate.Remove(this.transferRingingEvent, value)));
            }
        }
        
        public event _DValteRelCoreLibV4Events_inviteRingingEventHandler inviteRinging {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.inviteRingingEvent = ((_DValteRelCoreLibV4Events_inviteRingingEventHandler)(System.Delegate.Combine(this.inviteRingingEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.inviteRingingEvent = ((_DValteRelCoreLibV4Events_inviteRingingEventHandler)(System.Delegate.Remove(this.inviteRingingEvent, value)));
            }
        }
        
        /// <summary>
        /// All fourteen arguments are forwarded in declaration order. The string parameters go by
        /// ref, so any value the control writes into them during the call lands in the caller's
        /// variables. The int result is returned as is, without interpretation.
        /// </summary>
        public virtual int initialize(int maxLines, ref string userName, ref string authName, ref string password, ref string agent, ref string localIP, int localSIPPort, ref string userDomain, ref string proxyServer, int proxyServerPort, ref string outboundServer, int outboundServerPort, ref string stunServer, int stunServerPort) {
            // ocx is null before AttachInterfaces has run, or when the cast there failed. Throwing
            // InvalidActiveXStateException tagged with the method name and MethodInvoke is the
            // guard every wrapper below repeats before touching the control.
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("initialize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.initialize(maxLines, ref userName, ref authName, ref password, ref agent, ref localIP, localSIPPort, ref userDomain, ref proxyServer, proxyServerPort, ref outboundServer, outboundServerPort, ref stunServer, stunServerPort);
            return result;
        }
        
        /// <summary>
        /// Returns nothing, so a failure inside the control can reach the caller only as an
        /// exception raised by COM interop. This method does not catch such exceptions.
        /// </summary>
        public virtual void unInitialize() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("unInitialize", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.unInitialize();
        }
        
        /// <summary>
        /// expires is handed over with no range check, so zero or negative values reach the control
        /// unchanged. The returned int is the control's own value, passed straight back.
        /// </summary>
        public virtual int registerServer(int expires) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("registerServer", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.registerServer(expires);
            return result;
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing. Like unInitialize, it gives the caller no status
        /// beyond a possible exception.
        /// </summary>
        public virtual void unRegisterServer() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("unRegisterServer", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.unRegisterServer();
        }
        
        /// <summary>
        /// resolution is an int the control interprets. This wrapper neither validates it nor maps
        /// it to anything.
        /// </summary>
        public virtual void setVideoResolution(int resolution) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setVideoResolution", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setVideoResolution(resolution);
        }
        
        /// <summary>
        /// The nine ints go through in order: videoWindow, then left, top, width and height for the
        /// local area, then the same four for the remote area. Passing the two groups in swapped
        /// order would swap where the control is told to place each area.
        /// </summary>
        public virtual void setVideoImagePos(int videoWindow, int localVideoAreaLeft, int localVideoAreaTop, int localVideoAreaWidth, int localVideoAreaHeight, int remoteVideoAreaLeft, int remoteVideoAreaTop, int remoteVideoAreaWidth, int remoteVideoAreaHeight) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setVideoImagePos", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setVideoImagePos(videoWindow, localVideoAreaLeft, localVideoAreaTop, localVideoAreaWidth, localVideoAreaHeight, remoteVideoAreaLeft, remoteVideoAreaTop, remoteVideoAreaWidth, remoteVideoAreaHeight);
        }
        
        /// <summary>
        /// addAudioCodec, clearAudioCodec and isAudioCodecEmpty each forward to the control method
        /// of the same name. This class keeps no codec list of its own, so any such state exists
        /// only inside the control.
        /// </summary>
        public virtual void addAudioCodec(int codec) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("addAudioCodec", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.addAudioCodec(codec);
        }
        
        /// <summary>
        /// Video counterpart of addAudioCodec: a pure pass-through with no local bookkeeping.
        /// </summary>
        public virtual void addVideoCodec(int codec) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("addVideoCodec", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.addVideoCodec(codec);
        }
        
        public virtual void clearAudioCodec() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("clearAudioCodec", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.clearAudioCodec();
        }
        
        public virtual void clearVideoCodec() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("clearVideoCodec", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.clearVideoCodec();
        }
        
        /// <summary>
        /// Returns the control's int instead of a bool, so callers must decide for themselves which
        /// values mean empty. The wrapper attaches no meaning to them.
        /// </summary>
        public virtual int isAudioCodecEmpty() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("isAudioCodecEmpty", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.isAudioCodecEmpty();
            return result;
        }
        
        public virtual int isVideoCodecEmpty() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("isVideoCodecEmpty", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.isVideoCodecEmpty();
            return result;
        }
        
        /// <summary>
        /// callTo goes by ref and hasSDP as a plain int chosen by the caller. The int result comes
        /// straight from the control. Other methods here take a sessionId int, but nothing in this
        /// class links that value to this return value.
        /// </summary>
        public virtual int call(ref string callTo, int hasSDP) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("call", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.call(ref callTo, hasSDP);
            return result;
        }
        
        /// <summary>
        /// reason is a ref parameter, so at the call site it must be an assignable string variable,
        /// not a literal or expression. sessionId and code are forwarded as given.
        /// </summary>
        public virtual void rejectCall(int sessionId, int code, ref string reason) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("rejectCall", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.rejectCall(sessionId, code, ref reason);
        }
        
        /// <summary>
        /// Returns the control's int for the given sessionId unchanged. This class holds no session
        /// table and does not check that the id is known.
        /// </summary>
        public virtual int answerCall(int sessionId) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("answerCall", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.answerCall(sessionId);
            return result;
        }
        
        /// <summary>
        /// No result is returned, so a caller learns of a failure only through an exception from
        /// the interop call.
        /// </summary>
        public virtual void terminateCall(int sessionId) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("terminateCall", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.terminateCall(sessionId);
        }
        
        /// <summary>
        /// Input and output device ids travel together in one call, so changing one still requires
        /// the caller to supply the other.
        /// </summary>
        public virtual void setAudioDeviceId(int inputDeviceId, int outputDeviceId) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setAudioDeviceId", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setAudioDeviceId(inputDeviceId, outputDeviceId);
        }
        
        public virtual void setVideoDeviceId(int deviceId) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setVideoDeviceId", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setVideoDeviceId(deviceId);
        }
        
        /// <summary>
        /// Both path and file name go by ref. startRecording and stopRecording below take no
        /// arguments, so this class passes no file location to them; it keeps none of its own.
        /// </summary>
        public virtual void setAudioRecordPathName(ref string recordFilePath, ref string recordFileName) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setAudioRecordPathName", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setAudioRecordPathName(ref recordFilePath, ref recordFileName);
        }
        
        public virtual void setDTMFSamples(int samples) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setDTMFSamples", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setDTMFSamples(samples);
        }
        
        /// <summary>
        /// payloadOf2833 is forwarded as an int. enableDTMFOfInfo, just below, takes nothing, and
        /// this class does not record which of the two was called last.
        /// </summary>
        public virtual void enableDTMFOfRFC2833(int payloadOf2833) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("enableDTMFOfRFC2833", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.enableDTMFOfRFC2833(payloadOf2833);
        }
        
        public virtual void enableDTMFOfInfo() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("enableDTMFOfInfo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.enableDTMFOfInfo();
        }
        
        /// <summary>
        /// code is whatever int the caller supplies. No mapping from keypad characters to codes
        /// happens in this wrapper.
        /// </summary>
        public virtual void sendDTMF(int sessionId, int code) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("sendDTMF", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.sendDTMF(sessionId, code);
        }
        
        /// <summary>
        /// length goes to the control unchanged; zero and negative values are not filtered here.
        /// </summary>
        public virtual void setRTPJitterBufferLength(int length) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setRTPJitterBufferLength", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setRTPJitterBufferLength(length);
        }
        
        public virtual void startRecording() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("startRecording", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.startRecording();
        }
        
        public virtual void stopRecording() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("stopRecording", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.stopRecording();
        }
        
        /// <summary>
        /// hold and unHold each return the control's int for the given sessionId. The remoteHold
        /// and remoteUnHold events are a separate channel, raised through their own RaiseOn methods
        /// and not produced by these calls.
        /// </summary>
        public virtual int hold(int sessionId) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("hold", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.hold(sessionId);
            return result;
        }
        
        public virtual int unHold(int sessionId) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("unHold", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.unHold(sessionId);
            return result;
        }
        
        /// <summary>
        /// referTo goes by ref alongside sessionId. The transfer events declared above are distinct
        /// from this method's int result, and this class does not tie the two together.
        /// </summary>
        public virtual int refer(int sessionId, ref string referTo) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("refer", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.refer(sessionId, ref referTo);
            return result;
        }
        
        /// <summary>
        /// Exactly eight session ids are always forwarded, so a caller with fewer sessions must
        /// still supply all eight arguments. The wrapper adds no default values for unused slots.
        /// </summary>
        public virtual int startConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, int sessionId5, int sessionId6, int sessionId7, int sessionId8) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("startConference", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.startConference(sessionId1, sessionId2, sessionId3, sessionId4, sessionId5, sessionId6, sessionId7, sessionId8);
            return result;
        }
        
        /// <summary>
        /// Has the same eight-slot shape as startConference, so the same set of ids can be passed
        /// to both in the same order.
        /// </summary>
        public virtual int stopConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, int sessionId5, int sessionId6, int sessionId7, int sessionId8) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("stopConference", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.stopConference(sessionId1, sessionId2, sessionId3, sessionId4, sessionId5, sessionId6, sessionId7, sessionId8);
            return result;
        }
        
        /// <summary>
        /// state is an int, not a bool, here and in enableVAD, enableCNG and enableAGC. Each
        /// forwards the number without mapping it to on or off.
        /// </summary>
        public virtual void enableAEC(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("enableAEC", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.enableAEC(state);
        }
        
        public virtual void enableVAD(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("enableVAD", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.enableVAD(state);
        }
        
        public virtual void enableCNG(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("enableCNG", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.enableCNG(state);
        }
        
        public virtual void enableAGC(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("enableAGC", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.enableAGC(state);
        }
        
        /// <summary>
        /// viewLocalVideo and displayMixVideo apply to the control as a whole: neither takes a
        /// sessionId and neither returns a value.
        /// </summary>
        public virtual void viewLocalVideo(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("viewLocalVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.viewLocalVideo(state);
        }
        
        public virtual void displayMixVideo(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("displayMixVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.displayMixVideo(state);
        }
        
        /// <summary>
        /// Unlike the video toggles just above, this call is per session and returns the control's
        /// int.
        /// </summary>
        public virtual int sendVideoStream(int sessionId, int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("sendVideoStream", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.sendVideoStream(sessionId, state);
            return result;
        }
        
        /// <summary>
        /// licenseKey goes by ref like the other strings. This class keeps no copy of it in any
        /// field.
        /// </summary>
        public virtual void setLicenseKey(ref string licenseKey) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setLicenseKey", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setLicenseKey(ref licenseKey);
        }
        
        /// <summary>
        /// mute is an int flag forwarded unchanged; this class keeps no record of the current mute
        /// state.
        /// </summary>
        public virtual void muteMicrophone(int mute) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("muteMicrophone", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.muteMicrophone(mute);
        }
        
        /// <summary>
        /// headerName and headerValue both go by ref, so whatever the control leaves in either one
        /// after the call is what the caller's variables hold. method is an int selector passed
        /// untouched.
        /// </summary>
        public virtual int getExtensionHeaderValue(int method, ref string headerName, ref string headerValue) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("getExtensionHeaderValue", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.getExtensionHeaderValue(method, ref headerName, ref headerValue);
            return result;
        }
        
        /// <summary>
        /// message is by ref, and the int result is returned alongside it. This class inspects
        /// neither.
        /// </summary>
        public virtual int getLastSIPMessageAsText(int method, ref string message) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("getLastSIPMessageAsText", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.getLastSIPMessageAsText(method, ref message);
            return result;
        }
        
        /// <summary>
        /// Both strings go by ref. The returned int and the sendPagerMessageSuccess and
        /// sendPagerMessageFailure events are separate paths back to the caller, and nothing in
        /// this class correlates them.
        /// </summary>
        public virtual int sendPagerMessage(ref string to, ref string message) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("sendPagerMessage", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.sendPagerMessage(ref to, ref message);
            return result;
        }
        
        public virtual void setVideoQuality(int quality) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setVideoQuality", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setVideoQuality(quality);
        }
        
        /// <summary>
        /// iP is by ref, so the caller reads the control's value from its own variable after the
        /// call. index is passed exactly as given.
        /// </summary>
        public virtual int getLocalIP(int index, ref string iP) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("getLocalIP", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int result = this.ocx.getLocalIP(index, ref iP);
            return result;
        }
        
        /// <summary>
        /// waveFile by ref, then enableState and playMode as ints, in that order. None of the three
        /// is checked here.
        /// </summary>
        public virtual void setPlayWaveFile(ref string waveFile, int enableState, int playMode) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("setPlayWaveFile", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.setPlayWaveFile(ref waveFile, enableState, playMode);
        }
        
        /// <summary>
        /// reverseLocalVideo and reverseRemoteVideo take the same int state shape and touch only
        /// their own side; neither call affects the other.
        /// </summary>
        public virtual void reverseLocalVideo(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("reverseLocalVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.reverseLocalVideo(state);
        }
        
        public virtual void reverseRemoteVideo(int state) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("reverseRemoteVideo", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.reverseRemoteVideo(state);
        }
        
        /// <summary>
        /// AxHost calls this to connect events. It depends on ocx already being set by
        /// AttachInterfaces, because the cookie binds the multicaster to that object for the
        /// _DValteRelCoreLibV4Events interface.
        /// </summary>
        protected override void CreateSink() {
            // Any exception while building the multicaster or the cookie is caught and discarded.
            // The control still loads, but cookie may stay null and then no event reaches the
            // handlers of this class.
            try {
                this.eventMulticaster = new AxValteRelCoreLibV4EventMulticaster(this);
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(LorvaRix._DValteRelCoreLibV4Events));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// Disconnects the cookie so the control stops calling into the multicaster. If cookie was
        /// never assigned, the call throws, the catch absorbs it, and teardown proceeds either way.
        /// </summary>
        protected override void DetachSink() {
            try {
                this.cookie.Disconnect();
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// AxHost calls this once the COM object exists. GetOcx returns that object, and the cast
        /// selects the typed interface every wrapper method calls through.
        /// </summary>
        protected override void AttachInterfaces() {
            // If the cast throws, the exception is discarded and ocx keeps its previous value,
            // which is null on first load. Later method calls then stop at the
            // InvalidActiveXStateException guard instead of failing inside interop.
            try {
                this.ocx = ((LorvaRix._DValteRelCoreLibV4)(this.GetOcx()));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// The RaiseOn methods are internal, so only code in this assembly can fire the events.
        /// Each one tests its field for null, the state when no handler is attached, before
        /// invoking it.
        /// </summary>
        internal void RaiseOnregisterSuccess(object sender, System.EventArgs e) {
            if ((this.registerSuccessEvent != null)) {
                // Handlers run synchronously on the calling thread in the order they were added.
                // An exception from one propagates out of this method, and the handlers after it
                // in the list do not run.
                this.registerSuccessEvent(sender, e);
            }
        }
        
        /// <summary>
        /// sender and e pass through exactly as received. This class neither builds nor alters the
        /// argument object.
        /// </summary>
        internal void RaiseOnregisterFailure(object sender, _DValteRelCoreLibV4Events_registerFailureEvent e) {
            if ((this.registerFailureEvent != null)) {
                this.registerFailureEvent(sender, e);
            }
        }
        
        internal void RaiseOninviteTrying(object sender, _DValteRelCoreLibV4Events_inviteTryingEvent e) {
            if ((this.inviteTryingEvent != null)) {
                this.inviteTryingEvent(sender, e);
            }
        }
        
        internal void RaiseOninviteFailure(object sender, _DValteRelCoreLibV4Events_inviteFailureEvent e) {
            if ((this.inviteFailureEvent != null)) {
                this.inviteFailureEvent(sender, e);
            }
        }
        
        internal void RaiseOninviteClosed(object sender, _DValteRelCoreLibV4Events_inviteClosedEvent e) {
            if ((this.inviteClosedEvent != null)) {
                this.inviteClosedEvent(sender, e);
            }
        }
        
        internal void RaiseOnremoteHold(object sender, _DValteRelCoreLibV4Events_remoteHoldEvent e) {
            if ((this.remoteHoldEvent != null)) {
                this.remoteHoldEvent(sender, e);
            }
        }
        
        internal void RaiseOnremoteUnHold(object sender, _DValteRelCoreLibV4Events_remoteUnHoldEvent e) {
            if ((this.remoteUnHoldEvent != null)) {
                this.remoteUnHoldEvent(sender, e);
            }
        }
        
        internal void RaiseOntransferTrying(object sender, _DValteRelCoreLibV4Events_transferTryingEvent e) {
            if ((this.transferTryingEvent != null)) {
                this.transferTryingEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Feeds only ACTVTransferSuccess. The matching PASVTransferSuccess has its own raiser
        /// further down.
        /// </summary>
        internal void RaiseOnACTVTransferSuccess(object sender, _DValteRelCoreLibV4Events_ACTVTransferSuccessEvent e) {
            if ((this.ACTVTransferSuccessEvent != null)) {
                this.ACTVTransferSuccessEvent(sender, e);
            }
        }
        
        internal void RaiseOnPASVTransferFailure(object sender, _DValteRelCoreLibV4Events_PASVTransferFailureEvent e) {
            if ((this.PASVTransferFailureEvent != null)) {
                this.PASVTransferFailureEvent(sender, e);
            }
        }
        
        internal void RaiseOnACTVTransferFailure(object sender, _DValteRelCoreLibV4Events_ACTVTransferFailureEvent e) {
            if ((this.ACTVTransferFailureEvent != null)) {
                this.ACTVTransferFailureEvent(sender, e);
            }
        }
        
        internal void RaiseOnrecvPagerMessage(object sender, _DValteRelCoreLibV4Events_recvPagerMessageEvent e) {
            if ((this.recvPagerMessageEvent != null)) {
                this.recvPagerMessageEvent(sender, e);
            }
        }
        
        internal void RaiseOnsendPagerMessageFailure(object sender, _DValteRelCoreLibV4Events_sendPagerMessageFailureEvent e) {
            if ((this.sendPagerMessageFailureEvent != null)) {
                this.sendPagerMessageFailureEvent(sender, e);
            }
        }
        
        internal void RaiseOnsendPagerMessageSuccess(object sender, _DValteRelCoreLibV4Events_sendPagerMessageSuccessEvent e) {
            if ((this.sendPagerMessageSuccessEvent != null)) {
                this.sendPagerMessageSuccessEvent(sender, e);
            }
        }
        
        internal void RaiseOninviteIncoming(object sender, _DValteRelCoreLibV4Events_inviteIncomingEvent e) {
            if ((this.inviteIncomingEvent != null)) {
                this.inviteIncomingEvent(sender, e);
            }
        }
        
        internal void RaiseOninviteAnswered(object sender, _DValteRelCoreLibV4Events_inviteAnsweredEvent e) {
            if ((this.inviteAnsweredEvent != null)) {
                this.inviteAnsweredEvent(sender, e);
            }
        }
        
        internal void RaiseOnPASVTransferSuccess(object sender, _DValteRelCoreLibV4Events_PASVTransferSuccessEvent e) {
            if ((this.PASVTransferSuccessEvent != null)) {
                this.PASVTransferSuccessEvent(sender, e);
            }
        }
        
        /// <summary>
        /// transferRinging and inviteRinging have separate raisers and fields, so a handler
        /// attached to one is never called for the other.
        /// </summary>
        internal void RaiseOntransferRinging(object sender, _DValteRelCoreLibV4Events_transferRingingEvent e) {
            if ((this.transferRingingEvent != null)) {
                this.transferRingingEvent(sender, e);
            }
        }
        
        internal void RaiseOninviteRinging(object sender, _DValteRelCoreLibV4Events_inviteRingingEvent e) {
            if ((this.inviteRingingEvent != null)) {
                this.inviteRingingEvent(sender, e);
            }
        }
    }
}
