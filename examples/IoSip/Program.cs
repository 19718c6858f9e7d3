using System;
using AxLorvaRix;
using InteropStandIns;
using LorvaRix;

// alice uses the Windows Forms wrapper AxValteRelCoreLibV4 (events through its multicaster); bob uses the
// coclass interface ValteRelCoreLibV4 (events through the event provider and its sink helper). Both run on the
// stand-in softphone, which connects the two in this process instead of a SIP server.
class Program
{
    static int aliceCall = -1;

    static void Main()
    {
        AxValteRelCoreLibV4 alice = new StandInAxValteRelCoreLibV4(new StandInSoftphone());
        ValteRelCoreLibV4 bob = new StandInSoftphone();

        alice.registerSuccess += (s, e) => Console.WriteLine("alice: registered");
        alice.inviteRinging += (s, e) => Console.WriteLine("alice: session " + e.sessionId + " ringing");
        alice.inviteAnswered += (s, e) => Console.WriteLine("alice: session " + e.sessionId + " answered, " + e.code + " " + e.reason);
        alice.inviteIncoming += (s, e) =>
        {
            Console.WriteLine("alice: incoming call " + e.sessionId + " from " + e.caller + " to " + e.callee);
            aliceCall = e.sessionId;
            alice.answerCall(e.sessionId);
        };
        alice.inviteClosed += (s, e) => Console.WriteLine("alice: session " + e.sessionId + " closed by the other side");
        alice.inviteFailure += (s, e) => Console.WriteLine("alice: session " + e.sessionId + " failed, " + e.code + " " + e.reason);

        bob.registerSuccess += () => Console.WriteLine("bob: registered");
        bob.inviteTrying += (int id, ref string caller, ref string callee) => Console.WriteLine("bob: calling " + callee + ", session " + id);
        bob.inviteAnswered += (int id, ref string reason, int code, int video, ref string ac, ref string vc) => Console.WriteLine("bob: session " + id + " answered, " + code + " " + reason);
        bob.inviteClosed += id => Console.WriteLine("bob: session " + id + " closed by the other side");

        string key = "alice-key", user = "alice", domain = "example.test", ip = "", none = "";
        alice.setLicenseKey(ref key);
        Console.WriteLine("alice: initialize = " + alice.initialize(2, ref user, ref user, ref none, ref none, ref ip, 5060, ref domain, ref domain, 5060, ref none, 0, ref none, 0));
        alice.addAudioCodec(0);
        alice.registerServer(3600);
        key = "bob-key"; user = "bob";
        bob.setLicenseKey(ref key);
        Console.WriteLine("bob: initialize = " + bob.initialize(2, ref user, ref user, ref none, ref none, ref ip, 5062, ref domain, ref domain, 5060, ref none, 0, ref none, 0));
        bob.registerServer(3600);

        string to = "sip:alice@example.test";
        int bobCall = bob.call(ref to, 1);
        Console.WriteLine("bob: hangs up session " + bobCall);
        bob.terminateCall(bobCall);

        to = "sip:carol@example.test";
        alice.call(ref to, 1);

        to = "sip:bob@example.test";
        int call2 = alice.call(ref to, 1);
        Console.WriteLine("alice: hangs up session " + call2 + " before bob answers");
        alice.terminateCall(call2);

        alice.unRegisterServer();
        alice.unInitialize();
        alice.Dispose();
        bob.unRegisterServer();
        bob.unInitialize();
    }

}
