using System;
using AxDeviceManagerLibV4Lib;
using InteropStandIns;

// A VoIP client picks its microphone and speakers by name (as the client settings VoIPSoundDeviceMic /
// VoIPSoundDeviceSpeakers store them) and sets their volumes through AxDeviceManagerLibV4. The control is the
// stand-in device manager; its device lists are the ones given here.
class Program
{
    static void Main(string[] args)
    {
        string mic = args.Length > 0 ? args[0] : "USB Headset Microphone";
        string speakers = args.Length > 1 ? args[1] : "USB Headset Speakers";
        AxDeviceManagerLibV4 dm = new StandInAxDeviceManagerLibV4(new StandInDeviceManager(
            new[] { "Integrated Camera" },
            new[] { "Internal Microphone", "USB Headset Microphone" },
            new[] { "Internal Speakers", "USB Headset Speakers", "HDMI Output" }));

        Console.WriteLine("initialize = " + dm.initialize());
        string name = null;
        for (int i = 0; i < dm.getVideoDeviceNums(); i++)
        {
            dm.getVideoDeviceName(i, ref name);
            Console.WriteLine("camera " + i + ": " + name);
        }
        int micId = -1, speakerId = -1;
        for (int i = 0; i < dm.getAudioInputDeviceNums(); i++)
        {
            dm.getAudioInputDeviceName(i, ref name);
            Console.WriteLine("input " + i + ": " + name + ", volume " + dm.getAudioInputVolume(i));
            if (name == mic) micId = i;
        }
        for (int i = 0; i < dm.getAudioOutputDeviceNums(); i++)
        {
            dm.getAudioOutputDeviceName(i, ref name);
            Console.WriteLine("output " + i + ": " + name + ", volume " + dm.getAudioOutputVolume(i));
            if (name == speakers) speakerId = i;
        }
        Console.WriteLine("chosen input " + micId + ", output " + speakerId);
        if (micId >= 0 && speakerId >= 0)
        {
            dm.setDefaultAudioInputDevice(micId);
            dm.setDefaultAudioOutputDevice(speakerId);
            dm.setAudioInputVolume(micId, 80);
            dm.setAudioOutputVolume(speakerId, 35);
            Console.WriteLine("volumes now: input " + dm.getAudioInputVolume(micId) + ", output " + dm.getAudioOutputVolume(speakerId));
            dm.startAudioPlayLoopbackTest(micId, speakerId);
            dm.stopAudioPlayLoopbackTest();
        }
        string ip = "";
        Console.WriteLine("getLocalIP(0) = " + dm.getLocalIP(0, ref ip) + ", " + ip);
        dm.unInitialize();
        dm.Dispose();
    }
}
