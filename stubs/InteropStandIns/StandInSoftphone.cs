// Stand-in for the SIP softphone ActiveX control (CLSID 6ED6728F-...), which needs Windows COM, a SIP server and
// sound devices. It serves the project's interface ValteRelCoreLibV4 in managed code. Instead of a SIP server,
// the stand-ins registered in this process reach each other by "user@domain": call, answer, reject, hang up,
// hold and pager messages raise the control's events on both sides. No media flows; codecs, video, DTMF,
// recording, audio settings and the licence key are taken and not used; refer and conferences are not served
// (they return -1).
// Events go out through a connection point as the control's do: sinks that Advise here (the project's
// AxValteRelCoreLibV4EventMulticaster, or its _DValteRelCoreLibV4Events_SinkHelper through the event provider
// that the _DValteRelCoreLibV4Events_Event interface names) get the _DValteRelCoreLibV4Events calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using LorvaRix;

namespace InteropStandIns
{
    public class StandInSoftphone : ValteRelCoreLibV4, IConnectionPointContainer, IConnectionPoint
    {
        private static readonly Dictionary<string, StandInSoftphone> registered = new Dictionary<string, StandInSoftphone>(StringComparer.OrdinalIgnoreCase);
        private static int lastSessionId;

        private readonly Dictionary<int, _DValteRelCoreLibV4Events> sinks = new Dictionary<int, _DValteRelCoreLibV4Events>();
        private int lastCookie;
        private readonly Dictionary<int, Tuple<StandInSoftphone, int>> sessions = new Dictionary<int, Tuple<StandInSoftphone, int>>();
        private _DValteRelCoreLibV4Events_Event events;
        private string user, domain;

        /// <summary>This side's address, user@domain.</summary>
        private string Address { get { return user + "@" + domain; } }

        // What the runtime does for a COM object on Windows: the events of the coclass interface go to the
        // event provider that its _Event interface names, created once over this connection point container.
        private _DValteRelCoreLibV4Events_Event Events
        {
            get
            {
                if (events == null)
                {
                    ComEventInterfaceAttribute a = (ComEventInterfaceAttribute)typeof(_DValteRelCoreLibV4Events_Event).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0];
                    events = (_DValteRelCoreLibV4Events_Event)Activator.CreateInstance(a.EventProvider, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
                }
                return events;
            }
        }

        public event _DValteRelCoreLibV4Events_registerSuccessEventHandler registerSuccess { add { Events.registerSuccess += value; } remove { Events.registerSuccess -= value; } }
        public event _DValteRelCoreLibV4Events_registerFailureEventHandler registerFailure { add { Events.registerFailure += value; } remove { Events.registerFailure -= value; } }
        public event _DValteRelCoreLibV4Events_inviteTryingEventHandler inviteTrying { add { Events.inviteTrying += value; } remove { Events.inviteTrying -= value; } }
        public event _DValteRelCoreLibV4Events_inviteFailureEventHandler inviteFailure { add { Events.inviteFailure += value; } remove { Events.inviteFailure -= value; } }
        public event _DValteRelCoreLibV4Events_inviteClosedEventHandler inviteClosed { add { Events.inviteClosed += value; } remove { Events.inviteClosed -= value; } }
        public event _DValteRelCoreLibV4Events_remoteHoldEventHandler remoteHold { add { Events.remoteHold += value; } remove { Events.remoteHold -= value; } }
        public event _DValteRelCoreLibV4Events_remoteUnHoldEventHandler remoteUnHold { add { Events.remoteUnHold += value; } remove { Events.remoteUnHold -= value; } }
        public event _DValteRelCoreLibV4Events_transferTryingEventHandler transferTrying { add { Events.transferTrying += value; } remove { Events.transferTrying -= value; } }
        public event _DValteRelCoreLibV4Events_ACTVTransferSuccessEventHandler ACTVTransferSuccess { add { Events.ACTVTransferSuccess += value; } remove { Events.ACTVTransferSuccess -= value; } }
        public event _DValteRelCoreLibV4Events_PASVTransferFailureEventHandler PASVTransferFailure { add { Events.PASVTransferFailure += value; } remove { Events.PASVTransferFailure -= value; } }
        public event _DValteRelCoreLibV4Events_ACTVTransferFailureEventHandler ACTVTransferFailure { add { Events.ACTVTransferFailure += value; } remove { Events.ACTVTransferFailure -= value; } }
        public event _DValteRelCoreLibV4Events_recvPagerMessageEventHandler recvPagerMessage { add { Events.recvPagerMessage += value; } remove { Events.recvPagerMessage -= value; } }
        public event _DValteRelCoreLibV4Events_sendPagerMessageFailureEventHandler sendPagerMessageFailure { add { Events.sendPagerMessageFailure += value; } remove { Events.sendPagerMessageFailure -= value; } }
        public event _DValteRelCoreLibV4Events_sendPagerMessageSuccessEventHandler sendPagerMessageSuccess { add { Events.sendPagerMessageSuccess += value; } remove { Events.sendPagerMessageSuccess -= value; } }
        public event _DValteRelCoreLibV4Events_inviteIncomingEventHandler inviteIncoming { add { Events.inviteIncoming += value; } remove { Events.inviteIncoming -= value; } }
        public event _DValteRelCoreLibV4Events_inviteAnsweredEventHandler inviteAnswered { add { Events.inviteAnswered += value; } remove { Events.inviteAnswered -= value; } }
        public event _DValteRelCoreLibV4Events_PASVTransferSuccessEventHandler PASVTransferSuccess { add { Events.PASVTransferSuccess += value; } remove { Events.PASVTransferSuccess -= value; } }
        public event _DValteRelCoreLibV4Events_transferRingingEventHandler transferRinging { add { Events.transferRinging += value; } remove { Events.transferRinging -= value; } }
        public event _DValteRelCoreLibV4Events_inviteRingingEventHandler inviteRinging { add { Events.inviteRinging += value; } remove { Events.inviteRinging -= value; } }

        private void Raise(Action<_DValteRelCoreLibV4Events> e)
        {
            foreach (_DValteRelCoreLibV4Events sink in sinks.Values.ToArray()) e(sink);
        }

        private string Normalize(string uri)
        {
            string a = uri.StartsWith("sip:", StringComparison.OrdinalIgnoreCase) ? uri.Substring(4) : uri;
            return a.Contains("@") ? a : a + "@" + domain;
        }

        public int initialize(int maxLines, ref string userName, ref string authName, ref string password, ref string agent, ref string localIP, int localSIPPort, ref string userDomain, ref string proxyServer, int proxyServerPort, ref string outboundServer, int outboundServerPort, ref string stunServer, int stunServerPort)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userDomain)) return -1;
            user = userName;
            domain = userDomain;
            return 0;
        }

        public void unInitialize()
        {
            unRegisterServer();
            user = domain = null;
        }

        public int registerServer(int expires)
        {
            if (user == null) return -1;
            lock (registered) registered[Address] = this;
            Raise(s => s.registerSuccess());
            return 0;
        }

        public void unRegisterServer()
        {
            foreach (int id in sessions.Keys.ToArray()) terminateCall(id);
            lock (registered) if (user != null && registered.ContainsKey(Address) && registered[Address] == this) registered.Remove(Address);
        }

        public int call(ref string callTo, int hasSDP)
        {
            int id = ++lastSessionId;
            string caller = "sip:" + Address, callee = callTo;
            Raise(s => { string a = caller, b = callee; s.inviteTrying(id, ref a, ref b); });
            StandInSoftphone peer;
            lock (registered) registered.TryGetValue(Normalize(callTo), out peer);
            if (peer == null)
            {
                Raise(s => { string r = "Not Found"; s.inviteFailure(id, ref r, 404); });
                return id;
            }
            int peerId = ++lastSessionId;
            sessions[id] = Tuple.Create(peer, peerId);
            peer.sessions[peerId] = Tuple.Create(this, id);
            peer.Raise(s => { string a = caller, b = callee, ac = "", vc = ""; s.inviteIncoming(peerId, ref a, ref b, 0, ref ac, ref vc); });
            Raise(s => { string ac = "", vc = ""; s.inviteRinging(id, 0, 0, ref ac, ref vc); });
            return id;
        }

        public int answerCall(int sessionId)
        {
            Tuple<StandInSoftphone, int> p;
            if (!sessions.TryGetValue(sessionId, out p)) return -1;
            p.Item1.Raise(s => { string r = "OK", ac = "", vc = ""; s.inviteAnswered(p.Item2, ref r, 200, 0, ref ac, ref vc); });
            return 0;
        }

        public void rejectCall(int sessionId, int code, ref string reason)
        {
            Tuple<StandInSoftphone, int> p;
            if (!sessions.TryGetValue(sessionId, out p)) return;
            sessions.Remove(sessionId);
            p.Item1.sessions.Remove(p.Item2);
            string why = reason;
            p.Item1.Raise(s => { string r = why; s.inviteFailure(p.Item2, ref r, code); });
        }

        public void terminateCall(int sessionId)
        {
            Tuple<StandInSoftphone, int> p;
            if (!sessions.TryGetValue(sessionId, out p)) return;
            sessions.Remove(sessionId);
            p.Item1.sessions.Remove(p.Item2);
            p.Item1.Raise(s => s.inviteClosed(p.Item2));
        }

        public int hold(int sessionId) { return ToPeer(sessionId, (s, id) => s.remoteHold(id)); }
        public int unHold(int sessionId) { return ToPeer(sessionId, (s, id) => s.remoteUnHold(id)); }

        private int ToPeer(int sessionId, Action<_DValteRelCoreLibV4Events, int> e)
        {
            Tuple<StandInSoftphone, int> p;
            if (!sessions.TryGetValue(sessionId, out p)) return -1;
            p.Item1.Raise(s => e(s, p.Item2));
            return 0;
        }

        public int sendPagerMessage(ref string to, ref string message)
        {
            StandInSoftphone peer;
            lock (registered) registered.TryGetValue(Normalize(to), out peer);
            string from = "sip:" + Address, callee = to, text = message;
            if (peer == null)
            {
                Raise(s => { string a = from, b = callee, r = "Not Found"; s.sendPagerMessageFailure(ref a, ref b, ref r, 404); });
                return -1;
            }
            peer.Raise(s => { string a = from, m = text; s.recvPagerMessage(ref a, ref m); });
            Raise(s => { string a = from, b = callee; s.sendPagerMessageSuccess(ref a, ref b); });
            return 0;
        }

        public int getLocalIP(int index, ref string IP) { return StandInDeviceManager.LocalIP(index, ref IP); }
        public void setLicenseKey(ref string licenseKey) { }
        public int refer(int sessionId, ref string referTo) { return -1; }
        public int startConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, int sessionId5, int sessionId6, int sessionId7, int sessionId8) { return -1; }
        public int stopConference(int sessionId1, int sessionId2, int sessionId3, int sessionId4, int sessionId5, int sessionId6, int sessionId7, int sessionId8) { return -1; }

        private readonly List<int> audioCodecs = new List<int>(), videoCodecs = new List<int>();
        public void addAudioCodec(int codec) { audioCodecs.Add(codec); }
        public void addVideoCodec(int codec) { videoCodecs.Add(codec); }
        public void clearAudioCodec() { audioCodecs.Clear(); }
        public void clearVideoCodec() { videoCodecs.Clear(); }
        public int isAudioCodecEmpty() { return audioCodecs.Count == 0 ? 1 : 0; }
        public int isVideoCodecEmpty() { return videoCodecs.Count == 0 ? 1 : 0; }

        public void setVideoResolution(int resolution) { }
        public void setVideoImagePos(int videoWindow, int localVideoAreaLeft, int localVideoAreaTop, int localVideoAreaWidth, int localVideoAreaHeight, int remoteVideoAreaLeft, int remoteVideoAreaTop, int remoteVideoAreaWidth, int remoteVideoAreaHeight) { }
        public void setAudioDeviceId(int inputDeviceId, int outputDeviceId) { }
        public void setVideoDeviceId(int deviceId) { }
        public void setAudioRecordPathName(ref string recordFilePath, ref string recordFileName) { }
        public void setDTMFSamples(int samples) { }
        public void enableDTMFOfRFC2833(int payloadOf2833) { }
        public void enableDTMFOfInfo() { }
        public void sendDTMF(int sessionId, int code) { }
        public void setRTPJitterBufferLength(int length) { }
        public void startRecording() { }
        public void stopRecording() { }
        public void enableAEC(int state) { }
        public void enableVAD(int state) { }
        public void enableCNG(int state) { }
        public void enableAGC(int state) { }
        public void viewLocalVideo(int state) { }
        public void displayMixVideo(int state) { }
        public int sendVideoStream(int sessionId, int state) { return sessions.ContainsKey(sessionId) ? 0 : -1; }
        public void muteMicrophone(int mute) { }
        public int getExtensionHeaderValue(int method, ref string headerName, ref string headerValue) { return -1; }
        public int getLastSIPMessageAsText(int method, ref string message) { return -1; }
        public void setVideoQuality(int quality) { }
        public void setPlayWaveFile(ref string waveFile, int enableState, int playMode) { }
        public void reverseLocalVideo(int state) { }
        public void reverseRemoteVideo(int state) { }

        // Connection point of _DValteRelCoreLibV4Events, the control's only event interface.
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_DValteRelCoreLibV4Events).GUID) throw new COMException("No such connection point", unchecked((int)0x80040200));
            ppCP = this;
        }

        public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_DValteRelCoreLibV4Events).GUID; }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = this; }
        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks[pdwCookie] = (_DValteRelCoreLibV4Events)pUnkSink;
        }
        public void Unadvise(int dwCookie) { sinks.Remove(dwCookie); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }
}
