using System;
using System.Collections.Generic;
using System.IO;
using AxLorvaRix;
using Beldator.ElraTor;
using EldaTor;
using InteropStandIns;
using LorvaRix;
using Xunit;

// The interop wrappers on the stand-in controls and the fapi.dll stand-in.
public class InteropTests
{
    private static void Start(_DValteRelCoreLibV4 phone, string user)
    {
        string u = user, d = "example.test", none = "";
        Assert.Equal(0, phone.initialize(1, ref u, ref u, ref none, ref none, ref none, 5060, ref d, ref d, 5060, ref none, 0, ref none, 0));
        Assert.Equal(0, phone.registerServer(60));
    }

    private static void Start(AxValteRelCoreLibV4 phone, string user)
    {
        string u = user, d = "example.test", none = "";
        Assert.Equal(0, phone.initialize(1, ref u, ref u, ref none, ref none, ref none, 5060, ref d, ref d, 5060, ref none, 0, ref none, 0));
        Assert.Equal(0, phone.registerServer(60));
    }

    [Fact]
    public void CallEventsReachTheAxMulticasterAndTheCoclassSinkHelper()
    {
        List<string> seen = new List<string>();
        AxValteRelCoreLibV4 alice = new StandInAxValteRelCoreLibV4(new StandInSoftphone());
        ValteRelCoreLibV4 bob = new StandInSoftphone();
        alice.registerSuccess += (s, e) => seen.Add("alice registered");
        alice.inviteIncoming += (s, e) => { seen.Add("alice incoming from " + e.caller); alice.answerCall(e.sessionId); };
        alice.inviteClosed += (s, e) => seen.Add("alice closed");
        bob.inviteAnswered += (int id, ref string reason, int code, int v, ref string a, ref string vc) => seen.Add("bob answered " + code);
        Start(alice, "alice");
        Start(bob, "bob");
        string to = "sip:alice@example.test";
        bob.terminateCall(bob.call(ref to, 1));
        Assert.Equal(new[] { "alice registered", "alice incoming from sip:bob@example.test", "bob answered 200", "alice closed" }, seen);
        alice.Dispose();
    }

    [Fact]
    public void MulticasterPassesEditedRefArgumentsBackAndUnattachedControlRefusesCalls()
    {
        AxValteRelCoreLibV4 control = new AxValteRelCoreLibV4();
        control.registerFailure += (s, e) => e.reason = "edited";
        string reason = "Forbidden";
        new AxValteRelCoreLibV4EventMulticaster(control).registerFailure(ref reason, 403);
        Assert.Equal("edited", reason);
        string to = "sip:x@y";
        Assert.Throws<System.Windows.Forms.AxHost.InvalidActiveXStateException>(() => control.call(ref to, 1));
    }

    [Fact]
    public void DeviceListsAndVolumesGoThroughTheAxWrapper()
    {
        AxDeviceManagerLibV4Lib.AxDeviceManagerLibV4 dm = new StandInAxDeviceManagerLibV4(new StandInDeviceManager(new[] { "cam" }, new[] { "mic0", "mic1" }, new[] { "spk" }));
        Assert.Equal(0, dm.initialize());
        string name = null;
        Assert.Equal(2, dm.getAudioInputDeviceNums());
        Assert.Equal(0, dm.getAudioInputDeviceName(1, ref name));
        Assert.Equal("mic1", name);
        dm.setAudioOutputVolume(0, 35);
        Assert.Equal(35, dm.getAudioOutputVolume(0));
        dm.Dispose();
    }

    [Fact]
    public void EnrolAndIdentifyThroughFapi64()
    {
        string path = Path.GetTempFileName();
        IntPtr it = IntPtr.Zero;
        uint id;
        FapiUsbDeviceDescriptor usb;
        FapiDevice device;
        FapiArchive archive;
        Assert.Equal(0, Fapi64.EnumDevices(ref it, out id, out usb));
        Assert.Equal(0, Fapi64.AcquireDeviceEx(id, out device));
        Assert.Equal(0, Fapi64.AcquireArchiveEx(path, FapiOpenMode.WRITE, null, out archive));
        Environment.SetEnvironmentVariable("FAPI_STANDIN_FINGER", "alice index");
        Assert.Equal(0, Fapi64.EnrollmentEx(device, FapiCaptureMode.SINGLE_MODE, archive, new FapiUserData { ID = "alice" }, 1000, null));
        string who;
        FapiResult result;
        Assert.Equal(0, Fapi64.LiveIdentifyEx(device, archive, 1000, null, FapiMatcherEngine.MINUTIAE_MATCHER, FapiSecurityLevel.MID, out who, out result));
        Assert.Equal(FapiResult.MATCH, result);
        Assert.Equal("alice", who);
        Environment.SetEnvironmentVariable("FAPI_STANDIN_FINGER", "someone else");
        Assert.Equal(0, Fapi64.LiveIdentifyEx(device, archive, 1000, null, FapiMatcherEngine.MINUTIAE_MATCHER, FapiSecurityLevel.MID, out who, out result));
        Assert.Equal(FapiResult.UNKNOWN, result);
        Assert.Equal("", who);
        Fapi64.ReleaseArchive(archive);
        Fapi64.ReleaseDevice(device);
        File.Delete(path);
    }

    [Fact]
    public void FapiErrorsLeaveNoResultAndIdsOverEightCharactersAreRefused()
    {
        FapiArchive archive;
        Assert.NotEqual(0, Fapi64.AcquireArchiveEx("/nonexistent/dir/a.arc", FapiOpenMode.READ, null, out archive));
        Assert.Null(archive);
        Assert.Throws<ArgumentOutOfRangeException>(() => { FapiUserData u; Fapi64.GetUserData(new FapiArchive(), "123456789", out u); });
        Assert.Throws<ArgumentOutOfRangeException>(() => { FapiResult r; int s; Fapi64.VerifyVersusBioDataEx(new FapiArchive(), null, "123456789", out r, out s); });
        FapiUserData[] users;
        string path = Path.GetTempFileName();
        Assert.Equal(0, Fapi64.AcquireArchiveEx(path, FapiOpenMode.WRITE, null, out archive));
        Assert.Equal(711200, Fapi64.EnumUsers(archive, out users));
        Assert.Empty(users);
        Fapi64.ReleaseArchive(archive);
        File.Delete(path);
    }

    [Fact]
    public void TouchTypesHaveTheNativeValues()
    {
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, new[] { (int)TOUCH_TYPES.TOUCH_TYPE_NORMAL, (int)TOUCH_TYPES.TOUCH_TYPE_RIGHT, (int)TOUCH_TYPES.TOUCH_TYPE_LEFT, (int)TOUCH_TYPES.TOUCH_TYPE_DOWN, (int)TOUCH_TYPES.TOUCH_TYPE_UP });
    }
}
