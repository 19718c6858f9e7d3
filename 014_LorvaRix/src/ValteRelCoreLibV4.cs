namespace LorvaRix
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [ComImport()]
    [Guid("08853ED2-BFE7-46E5-9C95-2B6BB0268710")]
    [CoClass(typeof(ValteRelCoreLibV4Class))]
    public interface ValteRelCoreLibV4 : _DValteRelCoreLibV4, _DValteRelCoreLibV4Events_Event
    {
    }

    [ComVisible(false)]
    [ComEventInterface(typeof(_DValteRelCoreLibV4Events), typeof(_DValteRelCoreLibV4Events_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _DValteRelCoreLibV4Events_Event
    {
        event _DValteRelCoreLibV4Events_registerSuccessEventHandler registerSuccess;
        event _DValteRelCoreLibV4Events_registerFailureEventHandler registerFailure;
        event _DValteRelCoreLibV4Events_inviteTryingEventHandler inviteTrying;
        event _DValteRelCoreLibV4Events_inviteFailureEventHandler inviteFailure;
        event _DValteRelCoreLibV4Events_inviteClosedEventHandler inviteClosed;
        event _DValteRelCoreLibV4Events_remoteHoldEventHandler remoteHold;
        event _DValteRelCoreLibV4Events_remoteUnHoldEventHandler remoteUnHold;
        event _DValteRelCoreLibV4Events_transferTryingEventHandler transferTrying;
        event _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler ACTVTransferSuccess;
        event _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler PASVTransferFailure;
        event _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler ACTVTransferFailure;
        event _DValteRelCoreLibV4Events_recvPagerMessageEventHandler recvPagerMessage;
        event _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler sendPagerMessageFailure;
        event _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler sendPagerMessageSuccess;
        event _DValteRelCoreLibV4Events_inviteIncomingEventHandler inviteIncoming;
        event _DValteRelCoreLibV4Events_inviteAnsweredEventHandler inviteAnswered;
        event _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler PASVTransferSuccess;
        event _DValteRelCoreLibV4Events_transferRingingEventHandler transferRinging;
        event _DValteRelCoreLibV4Events_inviteRingingEventHandler inviteRinging;
    }

    public partial class ValteRelCoreLibV4Class
    {
        public virtual extern event _DValteRelCoreLibV4Events_registerSuccessEventHandler registerSuccess;
        public virtual extern event _DValteRelCoreLibV4Events_registerFailureEventHandler registerFailure;
        public virtual extern event _DValteRelCoreLibV4Events_inviteTryingEventHandler inviteTrying;
        public virtual extern event _DValteRelCoreLibV4Events_inviteFailureEventHandler inviteFailure;
        public virtual extern event _DValteRelCoreLibV4Events_inviteClosedEventHandler inviteClosed;
        public virtual extern event _DValteRelCoreLibV4Events_remoteHoldEventHandler remoteHold;
        public virtual extern event _DValteRelCoreLibV4Events_remoteUnHoldEventHandler remoteUnHold;
        public virtual extern event _DValteRelCoreLibV4Events_transferTryingEventHandler transferTrying;
        public virtual extern event _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler ACTVTransferSuccess;
        public virtual extern event _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler PASVTransferFailure;
        public virtual extern event _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler ACTVTransferFailure;
        public virtual extern event _DValteRelCoreLibV4Events_recvPagerMessageEventHandler recvPagerMessage;
        public virtual extern event _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler sendPagerMessageFailure;
        public virtual extern event _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler sendPagerMessageSuccess;
        public virtual extern event _DValteRelCoreLibV4Events_inviteIncomingEventHandler inviteIncoming;
        public virtual extern event _DValteRelCoreLibV4Events_inviteAnsweredEventHandler inviteAnswered;
        public virtual extern event _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler PASVTransferSuccess;
        public virtual extern event _DValteRelCoreLibV4Events_transferRingingEventHandler transferRinging;
        public virtual extern event _DValteRelCoreLibV4Events_inviteRingingEventHandler inviteRinging;
    }

    internal sealed class _DValteRelCoreLibV4Events_EventProvider : _DValteRelCoreLibV4Events_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _DValteRelCoreLibV4Events_EventProvider(object RCWObject)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }

        private void Init()
        {
            IConnectionPoint rCP = null;
            Guid IID_Event = typeof(_DValteRelCoreLibV4Events).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref IID_Event, out rCP);
            m_ConnectionPoint = rCP;
            m_aEventSinkHelpers = new ArrayList();
        }

        private void Add(Action<_DValteRelCoreLibV4Events_SinkHelper> setDelegate)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _DValteRelCoreLibV4Events_SinkHelper sink = new _DValteRelCoreLibV4Events_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sink, out cookie);
                sink.m_dwCookie = cookie;
                setDelegate(sink);
                m_aEventSinkHelpers.Add(sink);
            }
        }

        private void Remove(Func<_DValteRelCoreLibV4Events_SinkHelper, Delegate> getDelegate, Delegate d)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                for (int i = 0; i < m_aEventSinkHelpers.Count; i++)
                {
                    _DValteRelCoreLibV4Events_SinkHelper sink = (_DValteRelCoreLibV4Events_SinkHelper)m_aEventSinkHelpers[i];
                    if (getDelegate(sink) != null && getDelegate(sink).Equals(d))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                        if (m_aEventSinkHelpers.Count == 0)
                        {
                            Release();
                        }
                        break;
                    }
                }
            }
        }

        private void Release()
        {
            if (Marshal.IsComObject(m_ConnectionPoint))
            {
                Marshal.ReleaseComObject(m_ConnectionPoint);
            }
            m_ConnectionPoint = null;
            m_aEventSinkHelpers = null;
        }

        public event _DValteRelCoreLibV4Events_registerSuccessEventHandler registerSuccess
        {
            add { Add(s => s.m_registerSuccessDelegate = value); }
            remove { Remove(s => s.m_registerSuccessDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_registerFailureEventHandler registerFailure
        {
            add { Add(s => s.m_registerFailureDelegate = value); }
            remove { Remove(s => s.m_registerFailureDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_inviteTryingEventHandler inviteTrying
        {
            add { Add(s => s.m_inviteTryingDelegate = value); }
            remove { Remove(s => s.m_inviteTryingDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_inviteFailureEventHandler inviteFailure
        {
            add { Add(s => s.m_inviteFailureDelegate = value); }
            remove { Remove(s => s.m_inviteFailureDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_inviteClosedEventHandler inviteClosed
        {
            add { Add(s => s.m_inviteClosedDelegate = value); }
            remove { Remove(s => s.m_inviteClosedDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_remoteHoldEventHandler remoteHold
        {
            add { Add(s => s.m_remoteHoldDelegate = value); }
            remove { Remove(s => s.m_remoteHoldDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_remoteUnHoldEventHandler remoteUnHold
        {
            add { Add(s => s.m_remoteUnHoldDelegate = value); }
            remove { Remove(s => s.m_remoteUnHoldDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_transferTryingEventHandler transferTrying
        {
            add { Add(s => s.m_transferTryingDelegate = value); }
            remove { Remove(s => s.m_transferTryingDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler ACTVTransferSuccess
        {
            add { Add(s => s.m_ACTVTransferSuccessDelegate = value); }
            remove { Remove(s => s.m_ACTVTransferSuccessDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler PASVTransferFailure
        {
            add { Add(s => s.m_PASVTransferFailureDelegate = value); }
            remove { Remove(s => s.m_PASVTransferFailureDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler ACTVTransferFailure
        {
            add { Add(s => s.m_ACTVTransferFailureDelegate = value); }
            remove { Remove(s => s.m_ACTVTransferFailureDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_recvPagerMessageEventHandler recvPagerMessage
        {
            add { Add(s => s.m_recvPagerMessageDelegate = value); }
            remove { Remove(s => s.m_recvPagerMessageDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler sendPagerMessageFailure
        {
            add { Add(s => s.m_sendPagerMessageFailureDelegate = value); }
            remove { Remove(s => s.m_sendPagerMessageFailureDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler sendPagerMessageSuccess
        {
            add { Add(s => s.m_sendPagerMessageSuccessDelegate = value); }
            remove { Remove(s => s.m_sendPagerMessageSuccessDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_inviteIncomingEventHandler inviteIncoming
        {
            add { Add(s => s.m_inviteIncomingDelegate = value); }
            remove { Remove(s => s.m_inviteIncomingDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_inviteAnsweredEventHandler inviteAnswered
        {
            add { Add(s => s.m_inviteAnsweredDelegate = value); }
            remove { Remove(s => s.m_inviteAnsweredDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler PASVTransferSuccess
        {
            add { Add(s => s.m_PASVTransferSuccessDelegate = value); }
            remove { Remove(s => s.m_PASVTransferSuccessDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_transferRingingEventHandler transferRinging
        {
            add { Add(s => s.m_transferRingingDelegate = value); }
            remove { Remove(s => s.m_transferRingingDelegate, value); }
        }

        public event _DValteRelCoreLibV4Events_inviteRingingEventHandler inviteRinging
        {
            add { Add(s => s.m_inviteRingingDelegate = value); }
            remove { Remove(s => s.m_inviteRingingDelegate, value); }
        }

        public void Finalize()
        {
            if (m_ConnectionPoint == null)
            {
                return;
            }
            lock (this)
            {
                foreach (_DValteRelCoreLibV4Events_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Release();
            }
        }

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
