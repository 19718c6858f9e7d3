// Stand-in for the camera/audio device manager ActiveX control (CLSID 98CE43AF-...), which needs Windows COM and
// real devices. It serves the project's interface DeviceManagerLibV4 in managed code: the device lists are the
// ones given to the constructor, volumes are kept in memory, default devices, video preview, the loopback test and
// the licence key are taken and not used, and getLocalIP lists this machine's IPv4 addresses.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DeviceManagerLibV4Lib;

namespace InteropStandIns
{
    public class StandInDeviceManager : DeviceManagerLibV4
    {
        private readonly string[] video, audioIn, audioOut;
        private readonly int[] inVolume, outVolume;

        public StandInDeviceManager(string[] videoDevices, string[] audioInputs, string[] audioOutputs)
        {
            video = videoDevices;
            audioIn = audioInputs;
            audioOut = audioOutputs;
            inVolume = audioInputs.Select(d => 50).ToArray();
            outVolume = audioOutputs.Select(d => 50).ToArray();
        }

        private static int Name(string[] list, int id, ref string name)
        {
            if (id < 0 || id >= list.Length) return -1;
            name = list[id];
            return 0;
        }

        private static bool Valid(string[] list, int id) { return id >= 0 && id < list.Length; }

        public int initialize() { return 0; }
        public void unInitialize() { }
        public int getVideoDeviceNums() { return video.Length; }
        public int getVideoDeviceName(int deviceId, ref string deviceName) { return Name(video, deviceId, ref deviceName); }
        public void showCameraPropertyWindow(int parentWindow, int deviceId) { }
        public int startVideoPreview(int hwnd, int deviceId, int x, int y, int width, int height) { return Valid(video, deviceId) ? 0 : -1; }
        public void stopVideoPreview() { }
        public int getAudioInputDeviceNums() { return audioIn.Length; }
        public int getAudioOutputDeviceNums() { return audioOut.Length; }
        public int getAudioInputDeviceName(int deviceId, ref string deviceName) { return Name(audioIn, deviceId, ref deviceName); }
        public int getAudioOutputDeviceName(int deviceId, ref string deviceName) { return Name(audioOut, deviceId, ref deviceName); }
        public void setDefaultAudioInputDevice(int deviceId) { }
        public void setDefaultAudioOutputDevice(int deviceId) { }
        public int getAudioInputVolume(int deviceId) { return Valid(audioIn, deviceId) ? inVolume[deviceId] : -1; }
        public int getAudioOutputVolume(int deviceId) { return Valid(audioOut, deviceId) ? outVolume[deviceId] : -1; }
        public void setAudioInputVolume(int deviceId, int volume) { if (Valid(audioIn, deviceId)) inVolume[deviceId] = volume; }
        public void setAudioOutputVolume(int deviceId, int volume) { if (Valid(audioOut, deviceId)) outVolume[deviceId] = volume; }
        public void startAudioPlayLoopbackTest(int inputDeviceId, int outputDeviceId) { }
        public void stopAudioPlayLoopbackTest() { }
        public int getLocalIP(int index, ref string ip) { return LocalIP(index, ref ip); }
        public void setLicenseKey(ref string licenseKey) { }

        internal static int LocalIP(int index, ref string ip)
        {
            List<string> ips = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString()).ToList();
            if (index < 0 || index >= ips.Count) return -1;
            ip = ips[index];
            return 0;
        }
    }
}
