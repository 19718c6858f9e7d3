/*
 * Turns calls on the LorvaRix._DValteRelCoreLibV4Events interface into calls on an
 * AxValteRelCoreLibV4 instance. Each interface method on AxValteRelCoreLibV4EventMulticaster packs
 * its arguments into a matching small class with public fields. It then passes that object, with
 * the parent as sender, to the parent's RaiseOn method of the same name. Finally it copies the
 * string fields that arrived by ref back into the caller's variables. Because the copy-back runs
 * after the raise call returns, the caller sees the field values present at that moment, not the
 * originals, while integer arguments are passed by value and never flow back.
 */
using System;
using System.Runtime.InteropServices;

namespace AxLorvaRix
{
    /// <summary>
    /// Carries a registration failure's reason and code; registerFailure writes reason back to its
    /// ref argument after the raise, but not code.
    /// </summary>
    public class _DValteRelCoreLibV4Events_registerFailureEvent
    {

        /// <summary>
        /// Public and writable, so a value stored here before RaiseOnregisterFailure returns
        /// replaces the caller's reason string.
        /// </summary>
        public string reason;
        public int code;
        
        /// <summary>
        /// Stores the arguments as given, null strings included, with no checks.
        /// </summary>
        public _DValteRelCoreLibV4Events_registerFailureEvent(string reason, int code)
        {
            this.reason = reason;
            this.code = code;
        }
    }

    /// <summary>
    /// registerFailure's pattern applied to two strings: inviteTrying copies both caller and callee
    /// back, so either can be changed during the raise, while sessionId only travels inward.
    /// </summary>
    public class _DValteRelCoreLibV4Events_inviteTryingEvent
    {

        public int sessionId;
        public string caller;
        public string callee;
        
        public _DValteRelCoreLibV4Events_inviteTryingEvent(int sessionId, string caller, string callee)
        {
            this.sessionId = sessionId;
            this.caller = caller;
            this.callee = callee;
        }
    }

    /// <summary>
    /// sessionId and code only travel inward; inviteFailure copies back reason alone.
    /// </summary>
    public class _DValteRelCoreLibV4Events_inviteFailureEvent
    {

        public int sessionId;
        public string reason;
        public int code;
        
        public _DValteRelCoreLibV4Events_inviteFailureEvent(int sessionId, string reason, int code)
        {
            this.sessionId = sessionId;
            this.reason = reason;
            this.code = code;
        }
    }

    /// <summary>
    /// Holds only a session id, so inviteClosed has nothing to copy back.
    /// </summary>
    public class _DValteRelCoreLibV4Events_inviteClosedEvent
    {

        public int sessionId;
        
        public _DValteRelCoreLibV4Events_inviteClosedEvent(int sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    /// <summary>
    /// Same single-field shape as the remoteUnHold class; the two differ only in which RaiseOn
    /// method receives them.
    /// </summary>
    public class _DValteRelCoreLibV4Events_remoteHoldEvent
    {

        public int sessionId;
        
        public _DValteRelCoreLibV4Events_remoteHoldEvent(int sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    public class _DValteRelCoreLibV4Events_remoteUnHoldEvent
    {

        public int sessionId;
        
        public _DValteRelCoreLibV4Events_remoteUnHoldEvent(int sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    /// <summary>
    /// referTo is the one field that transferTrying copies back to its caller.
    /// </summary>
    public class _DValteRelCoreLibV4Events_transferTryingEvent
    {

        public int sessionId;
        public string referTo;
        
        public _DValteRelCoreLibV4Events_transferTryingEvent(int sessionId, string referTo)
        {
            this.sessionId = sessionId;
            this.referTo = referTo;
        }
    }

    /// <summary>
    /// Session id only; ACTVTransferSuccess has no ref arguments, so nothing returns.
    /// </summary>
    public class _DValteRelCoreLibV4Events_ACTVTransferSuccessEvent
    {

        public int sessionId;
        
        public _DValteRelCoreLibV4Events_ACTVTransferSuccessEvent(int sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    /// <summary>
    /// Same fields as the ACTV failure class but a distinct type, so the two handler delegate types
    /// at the end of the namespace are not interchangeable.
    /// </summary>
    public class _DValteRelCoreLibV4Events_PASVTransferFailureEvent
    {

        public int sessionId;
        public string reason;
        public int code;
        
        public _DValteRelCoreLibV4Events_PASVTransferFailureEvent(int sessionId, string reason
            , int code)
        {
            this.sessionId = sessionId;
            this.reason = reason;
            this.code = code;
        }
    }

    public class _DValteRelCoreLibV4Events_ACTVTransferFailureEvent
    {

        public int sessionId;
        public string reason;
        public int code;
        
        public _DValteRelCoreLibV4Events_ACTVTransferFailureEvent(int sessionId, string reason
            , int code)
        {
            this.sessionId = sessionId;
            this.reason = reason;
            this.code = code;
        }
    }

    /// <summary>
    /// recvPagerMessage copies both from and message back to its ref arguments, so a changed
    /// message body reaches the caller.
    /// </summary>
    public class _DValteRelCoreLibV4Events_recvPagerMessageEvent
    {

        public string from;
        public string message;

        public _DValteRelCoreLibV4Events_recvPagerMessageEvent(string from, string message)
        {
            this.from = from;
            this.message = message;
        }
    }

    /// <summary>
    /// sendPagerMessageFailure returns three strings through ref arguments; code stays one-way.
    /// </summary>
    public class _DValteRelCoreLibV4Events_sendPagerMessageFailureEvent
    {

        public string caller;
        public string callee;
        public string reason;
        public int code;
        
        public _DValteRelCoreLibV4Events_sendPagerMessageFailureEvent(string caller, string callee
            , string reason, int code)
        {
            this.caller = caller;
            this.callee = callee;
            this.reason = reason;
            this.code = code;
        }
    }

    /// <summary>
    /// sendPagerMessageSuccess copies both addresses back.
    /// </summary>
    public class _DValteRelCoreLibV4Events_sendPagerMessageSuccessEvent
    {

        public string caller;
        public string callee;
        
        public _DValteRelCoreLibV4Events_sendPagerMessageSuccessEvent(string caller, string callee)
        {
            this.caller = caller;
            this.callee = callee;
        }
    }

    /// <summary>
    /// inviteIncoming copies back all four strings; sessionId and hasVideo are one-way ints, and
    /// hasVideo is stored as received without being turned into a bool.
    /// </summary>
    public class _DValteRelCoreLibV4Events_inviteIncomingEvent
    {

        public int sessionId;
        public string caller;
        public string callee;
        public int hasVideo;
        public string audioCodecName;
        public string videoCodecName;
        
        public _DValteRelCoreLibV4Events_inviteIncomingEvent(int sessionId, string caller
            , string callee, int hasVideo, string audioCodecName, string videoCodecName)
        {
            this.sessionId = sessionId;
            this.caller = caller;
            this.callee = callee;
            this.hasVideo = hasVideo;
            this.audioCodecName = audioCodecName;
            this.videoCodecName = videoCodecName;
        }
    }

    /// <summary>
    /// Combines the answer's reason and code with media details; reason and the two codec names
    /// come back, but code and hasVideo do not.
    /// </summary>
    public class _DValteRelCoreLibV4Events_inviteAnsweredEvent
    {

        public int sessionId;
        public string reason;
        public int code;
        public int hasVideo;
        public string audioCodecName;
        public string videoCodecName;
        
        public _DValteRelCoreLibV4Events_inviteAnsweredEvent(int sessionId, string reason
            , int code, int hasVideo, string audioCodecName, string videoCodecName)
        {
            this.sessionId = sessionId;
            this.reason = reason;
            this.code = code;
            this.hasVideo = hasVideo;
            this.audioCodecName = audioCodecName;
            this.videoCodecName = videoCodecName;
        }
    }

    /// <summary>
    /// Holds only ints, so PASVTransferSuccess returns nothing to its caller.
    /// </summary>
    public class _DValteRelCoreLibV4Events_PASVTransferSuccessEvent
    {

        public int sessionId;
        public int hasVideo;
        
        public _DValteRelCoreLibV4Events_PASVTransferSuccessEvent(int sessionId, int hasVideo)
        {
            this.sessionId = sessionId;
            this.hasVideo = hasVideo;
        }
    }

    /// <summary>
    /// Holds only ints, so transferRinging returns nothing to its caller.
    /// </summary>
    public class _DValteRelCoreLibV4Events_transferRingingEvent
    {

        public int sessionId;
        public int hasVideo;
        
        public _DValteRelCoreLibV4Events_transferRingingEvent(int sessionId, int hasVideo)
        {
            this.sessionId = sessionId;
            this.hasVideo = hasVideo;
        }
    }

    /// <summary>
    /// hasEarlyMedia and hasVideo are one-way; inviteRinging copies back only the two codec names.
    /// </summary>
    public class _DValteRelCoreLibV4Events_inviteRingingEvent
    {

        public int sessionId;
        public int hasEarlyMedia;
        public int hasVideo;
        public string audioCodecName;
        public string videoCodecName;
        
        public _DValteRelCoreLibV4Events_inviteRingingEvent(int sessionId, int hasEarlyMedia
            , int hasVideo, string audioCodecName, string videoCodecName)
        {
            this.sessionId = sessionId;
            this.hasEarlyMedia = hasEarlyMedia;
            this.hasVideo = hasVideo;
            this.audioCodecName = audioCodecName;
            this.videoCodecName = videoCodecName;
        }
    }

    /// <summary>
    /// ClassInterfaceType.None stops a class interface from being generated, so outside callers
    /// reach this type only through the interfaces it implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxValteRelCoreLibV4EventMulticaster : LorvaRix._DValteRelCoreLibV4Events
    {

        /// <summary>
        /// Set only by the constructor and used as both target and sender in every raise call; if
        /// it is null, the NullReferenceException surfaces on the first event, not at construction.
        /// </summary>
        AxValteRelCoreLibV4 parent;
        
        /// <summary>
        /// Stores parent without a null check.
        /// </summary>
        public AxValteRelCoreLibV4EventMulticaster(AxValteRelCoreLibV4 parent)
        {
            this.parent = parent;
        }

        public virtual void registerSuccess()
        {
            // There is no data to carry, so a plain EventArgs is passed instead of one of the
            // event classes above.
            EventArgs e = new EventArgs();
            parent.RaiseOnregisterSuccess(parent, e);
        }

        /// <summary>
        /// Example: with reason "x" and code 5, e starts as ("x", 5); if e.reason is "y" once
        /// RaiseOnregisterFailure returns, the caller's reason becomes "y", and any change to
        /// e.code is dropped.
        /// </summary>
        public virtual void registerFailure(ref string reason, int code)
        {
            _DValteRelCoreLibV4Events_registerFailureEvent e = new _DValteRelCoreLibV4Events_registerFailureEvent(reason, code);
            parent.RaiseOnregisterFailure(parent, e);
            // Must follow the raise call; placed before it, the caller would only get its own
            // string back.
            reason = e.reason;
        }

        /// <summary>
        /// If the raise call throws, caller and callee keep their incoming values, since the
        /// copy-back lines never run.
        /// </summary>
        public virtual void inviteTrying(int sessionId, ref string caller, ref string callee)
        {
            _DValteRelCoreLibV4Events_inviteTryingEvent e = new _DValteRelCoreLibV4Events_inviteTryingEvent(sessionId, caller, callee);
            parent.RaiseOninviteTrying(parent, e);
            caller = e.caller;
            callee = e.callee;
        }

        /// <summary>
        /// sessionId and code are given to the event only; reason alone returns.
        /// </summary>
        public virtual void inviteFailure(int sessionId, ref string reason, int code)
        {
            _DValteRelCoreLibV4Events_inviteFailureEvent e = new _DValteRelCoreLibV4Events_inviteFailureEvent(sessionId, reason, code);
            parent.RaiseOninviteFailure(parent, e);
            reason = e.reason;
        }

        /// <summary>
        /// Has no ref arguments, so nothing runs after the raise call.
        /// </summary>
        public virtual void inviteClosed(int sessionId)
        {
            _DValteRelCoreLibV4Events_inviteClosedEvent e = new _DValteRelCoreLibV4Events_inviteClosedEvent(sessionId);
            parent.RaiseOninviteClosed(parent, e);
        }

        /// <summary>
        /// Only a session id reaches the event; nothing is copied back.
        /// </summary>
        public virtual void remoteHold(int sessionId)
        {
            _DValteRelCoreLibV4Events_remoteHoldEvent e = new _DValteRelCoreLibV4Events_remoteHoldEvent(sessionId);
            parent.RaiseOnremoteHold(parent, e);
        }

        public virtual void remoteUnHold(int sessionId)
        {
            _DValteRelCoreLibV4Events_remoteUnHoldEvent e = new _DValteRelCoreLibV4Events_remoteUnHoldEvent(sessionId);
            parent.RaiseOnremoteUnHold(parent, e);
        }

        /// <summary>
        /// referTo is the single value that can change on its way back.
        /// </summary>
        public virtual void transferTrying(int sessionId, ref string referTo)
        {
            _DValteRelCoreLibV4Events_transferTryingEvent e = new _DValteRelCoreLibV4Events_transferTryingEvent(sessionId, referTo);
            parent.RaiseOntransferTrying(parent, e);
            referTo = e.referTo;
        }

        public virtual void ACTVTransferSuccess(int sessionId)
        {
            _DValteRelCoreLibV4Events_ACTVTransferSuccessEvent e = new _DValteRelCoreLibV4Events_ACTVTransferSuccessEvent(sessionId);
            parent.RaiseOnACTVTransferSuccess(parent, e);
        }

        /// <summary>
        /// Same body as ACTVTransferFailure apart from the event type and raise method.
        /// </summary>
        public virtual void PASVTransferFailure(int sessionId, ref string reason, int code)
        {
            _DValteRelCoreLibV4Events_PASVTransferFailureEvent e = new _DValteRelCoreLibV4Events_PASVTransferFailureEvent(sessionId, reason, code);
            parent.RaiseOnPASVTransferFailure(parent, e);
            reason = e.reason;
        }

        public virtual void ACTVTransferFailure(int sessionId, ref string reason, int code)
        {
            _DValteRelCoreLibV4Events_ACTVTransferFailureEvent e = new _DValteRelCoreLibV4Events_ACTVTransferFailureEvent(sessionId, reason, code);
            parent.RaiseOnACTVTransferFailure(parent, e);
            reason = e.reason;
        }

        /// <summary>
        /// Example: with from "a" and message "hi", if e.message reads "hello" after the raise, the
        /// caller's message becomes "hello", and from stays "a" unless e.from was changed too.
        /// </summary>
        public virtual void recvPagerMessage(ref string from, ref string message)
        {
            _DValteRelCoreLibV4Events_recvPagerMessageEvent e = new _DValteRelCoreLibV4Events_recvPagerMessageEvent(from, message);
            parent.RaiseOnrecvPagerMessage(parent, e);
            from = e.from;
            message = e.message;
        }

        /// <summary>
        /// Writes the three ref strings back in field order after the raise; code is passed in
        /// only.
        /// </summary>
        public virtual void sendPagerMessageFailure(ref string caller, ref string callee, ref string reason, int code)
        {
            _DValteRelCoreLibV4Events_sendPagerMessageFailureEvent e = new _DValteRelCoreLibV4Events_sendPagerMessageFailureEvent(caller, callee, reason, code);
            parent.RaiseOnsendPagerMessageFailure(parent, e);
            caller = e.caller;
            callee = e.callee;
            reason = e.reason;
        }

        public virtual void sendPagerMessageSuccess(ref string caller, ref string callee)
        {
            _DValteRelCoreLibV4Events_sendPagerMessageSuccessEvent e = new _DValteRelCoreLibV4Events_sendPagerMessageSuccessEvent(caller, callee);
            parent.RaiseOnsendPagerMessageSuccess(parent, e);
            caller = e.caller;
            callee = e.callee;
        }

        /// <summary>
        /// Copies back every string argument, while sessionId and hasVideo go in only; a null codec
        /// name passes through unchanged in both directions.
        /// </summary>
        public virtual void inviteIncoming(int sessionId, ref string caller, ref string callee, int hasVideo, ref string audioCodecName, ref string videoCodecName)
        {
            _DValteRelCoreLibV4Events_inviteIncomingEvent e = new _DValteRelCoreLibV4Events_inviteIncomingEvent(sessionId, caller, callee, hasVideo, audioCodecName, videoCodecName);
            parent.RaiseOninviteIncoming(parent, e);
            caller = e.caller;
            callee = e.callee;
            audioCodecName = e.audioCodecName;
            videoCodecName = e.videoCodecName;
        }

        /// <summary>
        /// reason and both codec names return, but code and hasVideo go in only, so any change to
        /// the event object's int fields is ignored after the raise.
        /// </summary>
        public virtual void inviteAnswered(int sessionId, ref string reason, int code, int hasVideo, ref string audioCodecName, ref string videoCodecName)
        {
            _DValteRelCoreLibV4Events_inviteAnsweredEvent e = new _DValteRelCoreLibV4Events_inviteAnsweredEvent(sessionId, reason, code, hasVideo, audioCodecName, videoCodecName);
            parent.RaiseOninviteAnswered(parent, e);
            reason = e.reason;
            audioCodecName = e.audioCodecName;
            videoCodecName = e.videoCodecName;
        }

        /// <summary>
        /// Both arguments are ints passed by value, so the caller gets nothing back.
        /// </summary>
        public virtual void PASVTransferSuccess(int sessionId, int hasVideo)
        {
            _DValteRelCoreLibV4Events_PASVTransferSuccessEvent e = new _DValteRelCoreLibV4Events_PASVTransferSuccessEvent(sessionId, hasVideo);
            parent.RaiseOnPASVTransferSuccess(parent, e);
        }

        /// <summary>
        /// Same as PASVTransferSuccess: two by-value ints and no copy-back step.
        /// </summary>
        public virtual void transferRinging(int sessionId, int hasVideo)
        {
            _DValteRelCoreLibV4Events_transferRingingEvent e = new _DValteRelCoreLibV4Events_transferRingingEvent(sessionId, hasVideo);
            parent.RaiseOntransferRinging(parent, e);
        }

        /// <summary>
        /// Only the codec names are written back after the raise; the two int flags are not.
        /// </summary>
        public virtual void inviteRinging(int sessionId, int hasEarlyMedia, int hasVideo, ref string audioCodecName, ref string videoCodecName)
        {
            _DValteRelCoreLibV4Events_inviteRingingEvent e = new _DValteRelCoreLibV4Events_inviteRingingEvent(sessionId, hasEarlyMedia, hasVideo, audioCodecName, videoCodecName);
            parent.RaiseOninviteRinging(parent, e);
            audioCodecName = e.audioCodecName;
            videoCodecName = e.videoCodecName;
        }
    }
    
    /// <summary>
    /// Each delegate pairs a sender with one event class above, matching the (parent, e) pairs the
    /// multicaster passes to the parent's RaiseOn methods.
    /// </summary>
    public delegate void _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler(object sender, _DValteRelCoreLibV4Events_ACTVTransferFailureEvent e);
    public delegate void _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler(object sender, _DValteRelCoreLibV4Events_ACTVTransferSuccessEvent e);
    public delegate void _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler(object sender, _DValteRelCoreLibV4Events_PASVTransferFailureEvent e);
    public delegate void _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler(object sender, _DValteRelCoreLibV4Events_PASVTransferSuccessEvent e);
    public delegate void _DValteRelCoreLibV4Events_inviteAnsweredEventHandler(object sender, _DValteRelCoreLibV4Events_inviteAnsweredEvent e);
    public delegate void _DValteRelCoreLibV4Events_inviteClosedEventHandler(object sender, _DValteRelCoreLibV4Events_inviteClosedEvent e);
    public delegate void _DValteRelCoreLibV4Events_inviteFailureEventHandler(object sender, _DValteRelCoreLibV4Events_inviteFailureEvent e);
    public delegate void _DValteRelCoreLibV4Events_inviteIncomingEventHandler(object sender, _DValteRelCoreLibV4Events_inviteIncomingEvent e);
    public delegate void _DValteRelCoreLibV4Events_inviteRingingEventHandler(object sender, _DValteRelCoreLibV4Events_inviteRingingEvent e);
    public delegate void _DValteRelCoreLibV4Events_inviteTryingEventHandler(object sender, _DValteRelCoreLibV4Events_inviteTryingEvent e);
    public delegate void _DValteRelCoreLibV4Events_recvPagerMessageEventHandler(object sender, _DValteRelCoreLibV4Events_recvPagerMessageEvent e);
    public delegate void _DValteRelCoreLibV4Events_registerFailureEventHandler(object sender, _DValteRelCoreLibV4Events_registerFailureEvent e);
    public delegate void _DValteRelCoreLibV4Events_remoteHoldEventHandler(object sender, _DValteRelCoreLibV4Events_remoteHoldEvent e);
    public delegate void _DValteRelCoreLibV4Events_remoteUnHoldEventHandler(object sender, _DValteRelCoreLibV4Events_remoteUnHoldEvent e);
    public delegate void _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler(object sender, _DValteRelCoreLibV4Events_sendPagerMessageFailureEvent e);
    public delegate void _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler(object sender, _DValteRelCoreLibV4Events_sendPagerMessageSuccessEvent e);
    public delegate void _DValteRelCoreLibV4Events_transferRingingEventHandler(object sender, _DValteRelCoreLibV4Events_transferRingingEvent e);
    public delegate void _DValteRelCoreLibV4Events_transferTryingEventHandler(object sender, _DValteRelCoreLibV4Events_transferTryingEvent e);
}
