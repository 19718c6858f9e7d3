using System;
using Beldator.ElraTor;

// Fingerprint login as a kiosk would do it through Fapi64: find the sensor, open the archive, and then
//   IoFingerprint.exe ARCHIVE enrol ID    enrol the finger on the sensor under ID (at most 8 characters)
//   IoFingerprint.exe ARCHIVE identify    tell whose finger is on the sensor
//   IoFingerprint.exe ARCHIVE list        list the enrolled IDs
//   IoFingerprint.exe ARCHIVE delete ID   remove ID
// With the stand-in fapi.dll, the finger on the sensor is the text in FAPI_STANDIN_FINGER.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: IoFingerprint.exe ARCHIVE [enrol ID | identify | list | delete ID]");
            return 2;
        }
        IntPtr iterator = IntPtr.Zero;
        uint deviceId;
        FapiUsbDeviceDescriptor usb;
        FapiDevice device;
        FapiArchive archive;
        if (Check(Fapi64.EnumDevices(ref iterator, out deviceId, out usb), "EnumDevices")
            || Check(Fapi64.AcquireDeviceEx(deviceId, out device), "AcquireDeviceEx"))
            return 1;
        string verb = args.Length > 1 ? args[1] : "list";
        if (Check(Fapi64.AcquireArchiveEx(args[0], verb == "identify" || verb == "list" ? FapiOpenMode.READ : FapiOpenMode.APPEND, null, out archive), "AcquireArchiveEx"))
            return 1;
        FapiUniversalCallback feedback = delegate (FapiCallbackReason reason, FapiCallbackParameterBitmask provided, ref FapiCallbackResponse response, FapiRawData raw, int quality, FapiCallbackMessage message)
        {
            Console.WriteLine("  sensor: " + reason + ", " + message);
            return 0;
        };
        int ret = 0;
        if (verb == "enrol")
        {
            FapiUserData user = new FapiUserData();
            user.ID = args[2];
            ret = Fapi64.EnrollmentEx(device, FapiCaptureMode.SINGLE_MODE, archive, user, 10000, feedback);
            if (!Check(ret, "EnrollmentEx")) Console.WriteLine("enrolled " + user.ID);
        }
        else if (verb == "identify")
        {
            string id;
            FapiResult result;
            ret = Fapi64.LiveIdentifyEx(device, archive, 10000, feedback, FapiMatcherEngine.MINUTIAE_MATCHER, FapiSecurityLevel.MID, out id, out result);
            if (!Check(ret, "LiveIdentifyEx")) Console.WriteLine(result == FapiResult.KNOWN ? "identified " + id : "finger unknown");
        }
        else if (verb == "delete")
        {
            ret = Fapi64.DeleteUser(archive, args[2]);
            if (!Check(ret, "DeleteUser")) Console.WriteLine("deleted " + args[2]);
        }
        else
        {
            FapiUserData[] users;
            ret = Fapi64.EnumUsers(archive, out users);
            Console.WriteLine("EnumUsers = " + ret + ", " + (users == null ? "no list" : users.Length + " user(s): " + string.Join(", ", Array.ConvertAll(users, u => u.ID))));
        }
        Fapi64.ReleaseArchive(archive);
        Fapi64.ReleaseDevice(device);
        return ret == 0 || ret == 711200 ? 0 : 1;
    }

    static bool Check(int ret, string call)
    {
        if (ret == 0) return false;
        string text;
        Fapi64.GetErrorText(ret, out text);
        Console.WriteLine(call + " failed: " + ret + " " + text);
        return true;
    }
}
