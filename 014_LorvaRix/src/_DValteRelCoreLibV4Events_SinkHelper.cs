/*
 * Receives event callbacks through the _DValteRelCoreLibV4Events interface and forwards each one
 * to a matching delegate field, but only when that field is set. Code in the same assembly creates
 * the instance, because the constructor is internal, and puts handlers straight into the public
 * m_...Delegate fields. Each interface method then checks its own field and invokes it with the
 * same arguments in the same order. The nineteen delegate fields are independent, so setting or
 * clearing one event's handler has no effect on the others. The constructor sets m_dwCookie to
 * zero, and no method in this class reads or changes it.
 */
namespace LorvaRix
{
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// FHidden marks the type as hidden in its type library, and ClassInterfaceType.None means no
    /// class interface is generated, so COM callers reach this object only through the interface it
    /// implements.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DValteRelCoreLibV4Events_SinkHelper : _DValteRelCoreLibV4Events
    {
        // Methods 
        internal _DValteRelCoreLibV4Events_SinkHelper()
        {
            // Every field starts empty, with the cookie at zero and each delegate null, so every
            // event method below returns without doing anything until a handler is assigned.
            this.m_dwCookie = 0;
			this.m_inviteRingingDelegate = null;
			this.m_transferRingingDelegate = null;
			this.m_PASVTransferSuccessDelegate = null;
			this.m_inviteAnsweredDelegate = null;
			this.m_inviteIncomingDelegate = null;
			this.m_sendPagerMessageSuccessDelegate = null;
			this.m_sendPagerMessageFailureDelegate = null;
			this.m_recvPagerMessageDelegate = null;
			this.m_ACTVTransferFailureDelegate = null;
			this.m_PASVTransferFailureDelegate = null;
			this.m_ACTVTransferSuccessDelegate = null;
			this.m_transferTryingDelegate = null;
			this.m_remoteUnHoldDelegate = null;
			this.m_remoteHoldDelegate = null;
			this.m_inviteClosedDelegate = null;
			this.m_inviteFailureDelegate = null;
			this.m_inviteTryingDelegate = null;
			this.m_registerFailureDelegate = null;
			this.m_registerSuccessDelegate = null;
        }
        
        public void registerSuccess()
        {
            // The null check makes each event optional: with no handler assigned, the callback is
            // dropped instead of throwing a NullReferenceException.
            if ((this.m_registerSuccessDelegate != null))
            {
                this.m_registerSuccessDelegate();
            }
        }
        
        public void registerFailure(ref string a, int b)
        {
            if ((this.m_registerFailureDelegate != null))
            {
                // The string goes on by reference, so if the handler assigns a new string to its
                // parameter, the caller of registerFailure sees that new value after the call
                // returns.
                this.m_registerFailureDelegate(ref a, b);
            }
        }
        
        public void inviteTrying(int a, ref string b, ref string c)
        {
            if ((this.m_inviteTryingDelegate != null))
            {
                // Only b and c are ref, so changes the handler makes to a do not flow back to the
                // caller.
                this.m_inviteTryingDelegate(a, ref b, ref c);
            }
        }
        
        public void inviteFailure(int a, ref string b, int c)
        {
            if ((this.m_inviteFailureDelegate != null))
            {
                // The same shape, an int, a ref string and an int, recurs in PASVTransferFailure
                // and ACTVTransferFailure, but each event uses its own delegate type and field.
                this.m_inviteFailureDelegate(a, ref b, c);
            }
        }
        
        public void inviteClosed(int a)
        {
            if ((this.m_inviteClosedDelegate != null))
            {
                this.m_inviteClosedDelegate(a);
            }
        }
        
        public void remoteHold(int a)
        {
            if ((this.m_remoteHoldDelegate != null))
            {
                this.m_remoteHoldDelegate(a);
            }
        }
        
        public void remoteUnHold(int a)
        {
            if ((this.m_remoteUnHoldDelegate != null))
            {
                this.m_remoteUnHoldDelegate(a);
            }
        }
        
        public void transferTrying(int a, ref string b)
        {
            if ((this.m_transferTryingDelegate != null))
            {
                this.m_transferTryingDelegate(a, ref b);
            }
        }
        
        public void ACTVTransferSuccess(int a)
        {
            if ((this.m_ACTVTransferSuccessDelegate != null))
            {
                this.m_ACTVTransferSuccessDelegate(a);
            }
        }
        
        public void PASVTransferFailure(int a, ref string b, int c)
        {
            if ((this.m_PASVTransferFailureDelegate != null))
            {
                this.m_PASVTransferFailureDelegate(a, ref b, c);
            }
        }
        
        public void ACTVTransferFailure(int a, ref string b, int c)
        {
            if ((this.m_ACTVTransferFailureDelegate != null))
            {
                this.m_ACTVTransferFailureDelegate(a, ref b, c);
            }
        }
        
        public void recvPagerMessage(ref string a, ref string b)
        {
            if ((this.m_recvPagerMessageDelegate != null))
            {
                // Both strings are forwarded by reference, so the handler can replace either one
                // and the caller sees the replacement.
                this.m_recvPagerMessageDelegate(ref a, ref b);
            }
        }
        
        public void sendPagerMessageFailure(ref string a, ref string b, ref string c, int d)
        {
            if ((this.m_sendPagerMessageFailureDelegate != null))
            {
                // The first three arguments are ref and d is passed by value, so only the three
                // strings can be changed for the caller.
                this.m_sendPagerMessageFailureDelegate(ref a, ref b, ref c, d);
            }
        }
        
        public void sendPagerMessageSuccess(ref string a, ref string b)
        {
            if ((this.m_sendPagerMessageSuccessDelegate != null))
            {
                this.m_sendPagerMessageSuccessDelegate(ref a, ref b);
            }
        }
        
        public void inviteIncoming(int a, ref string b, ref string c, int d, ref string e, ref string f)
        {
            if ((this.m_inviteIncomingDelegate != null))
            {
                // The six arguments keep their order and ref modifiers. Changing a delegate
                // signature means changing this method and the matching interface member together,
                // or the class no longer compiles.
                this.m_inviteIncomingDelegate(a, ref b, ref c, d, ref e, ref f);
            }
        }
        
        public void inviteAnswered(int a, ref string b, int c, int d, ref string e, ref string f)
        {
            if ((this.m_inviteAnsweredDelegate != null))
            {
                this.m_inviteAnsweredDelegate(a, ref b, c, d, ref e, ref f);
            }
        }
        
        public void PASVTransferSuccess(int a, int b)
        {
            if ((this.m_PASVTransferSuccessDelegate != null))
            {
                // Both arguments are ints passed by value, so nothing the handler does to them
                // returns to the caller.
                this.m_PASVTransferSuccessDelegate(a, b);
            }
        }
        
        public void transferRinging(int a, int b)
        {
            if ((this.m_transferRingingDelegate != null))
            {
                this.m_transferRingingDelegate(a, b);
            }
        }
        
        public void inviteRinging(int a, int b, int c, ref string d, ref string e)
        {
            if ((this.m_inviteRingingDelegate != null))
            {
                // Here a, b and c go by value while d and e go by reference. For example, only
                // reassignments of d and e inside the handler reach the caller.
                this.m_inviteRingingDelegate(a, b, c, ref d, ref e);
            }
        }
        
        // Fields
        public int m_dwCookie;
        /// <summary>
        /// Each handler field is public, so the owning code can set, replace or clear it by plain
        /// assignment. A combined delegate stored here runs all of its targets in order when the
        /// event fires.
        /// </summary>
        public _DValteRelCoreLibV4Events_inviteRingingEventHandler m_inviteRingingDelegate;
        public _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler m_ACTVTransferFailureDelegate;
        public _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler m_PASVTransferFailureDelegate;
        public _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler m_ACTVTransferSuccessDelegate;
        public _DValteRelCoreLibV4Events_transferRingingEventHandler m_transferRingingDelegate;
        public _DValteRelCoreLibV4Events_transferTryingEventHandler m_transferTryingDelegate;
        public _DValteRelCoreLibV4Events_remoteUnHoldEventHandler m_remoteUnHoldDelegate;
        public _DValteRelCoreLibV4Events_remoteHoldEventHandler m_remoteHoldDelegate;
        public _DValteRelCoreLibV4Events_inviteClosedEventHandler m_inviteClosedDelegate;
        public _DValteRelCoreLibV4Events_inviteFailureEventHandler m_inviteFailureDelegate;
        public _DValteRelCoreLibV4Events_inviteTryingEventHandler m_inviteTryingDelegate;
        public _DValteRelCoreLibV4Events_inviteAnsweredEventHandler m_inviteAnsweredDelegate;
        public _DValteRelCoreLibV4Events_inviteIncomingEventHandler m_inviteIncomingDelegate;
        public _DValteRelCoreLibV4Events_recvPagerMessageEventHandler m_recvPagerMessageDelegate;
        public _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler m_PASVTransferSuccessDelegate;
        public _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler m_sendPagerMessageSuccessDelegate;
        public _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler m_sendPagerMessageFailureDelegate;
        public _DValteRelCoreLibV4Events_registerFailureEventHandler m_registerFailureDelegate;
        public _DValteRelCoreLibV4Events_registerSuccessEventHandler m_registerSuccessDelegate;
    }
}
