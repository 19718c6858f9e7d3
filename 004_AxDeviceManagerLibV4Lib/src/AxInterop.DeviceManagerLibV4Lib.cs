/*
 * Hosts a COM ActiveX device-manager control in Windows Forms and exposes its methods as .NET
 * calls. These calls enumerate and name video and audio devices, preview video, set audio defaults
 * and volumes, run an audio loopback test, read local IP addresses and pass a license key. AxHost
 * creates the COM object from the CLSID given to the constructor, then calls AttachInterfaces,
 * which stores the typed interface in ocx. Every public method checks ocx and forwards its
 * arguments unchanged. CreateSink and DetachSink connect and disconnect an event sink on the
 * control's event connection point.
 */
namespace AxDeviceManagerLibV4Lib
{
    /// <summary>
    /// This CLSID must match the string passed to the base constructor below, since both identify
    /// the one COM class this wrapper hosts.
    /// </summary>
    [System.Windows.Forms.AxHost.ClsidAttribute("{98ce43af-7e77-470a-8cf3-ee24cfd2526c}")]
    [System.ComponentModel.DesignTimeVisibleAttribute(true)]
    public class AxDeviceManagerLibV4 : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Typed interface to the live COM object, assigned only in AttachInterfaces; while it is
        /// null, every forwarding method throws InvalidActiveXStateException.
        /// </summary>
        private DeviceManagerLibV4Lib._DDeviceManagerLibV4 ocx;
        /// <summary>
        /// Event sink built in CreateSink and handed to the connection point; it keeps a back
        /// reference to this control.
        /// </summary>
        private AxDeviceManagerLibV4EventMulticaster eventMulticaster;
        /// <summary>
        /// Handle for the event connection made in CreateSink; DetachSink calls Disconnect on it to
        /// end the subscription.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Only records the CLSID; the COM object is not created here, so ocx is still null right
        /// after construction.
        /// </summary>
        public AxDeviceManagerLibV4() : 
                base("98ce43af-7e77-470a-8cf3-ee24cfd2526c")
        {
        }
        
        /// <summary>
        /// Returns the control's int result untouched; this wrapper gives the value no meaning and
        /// enforces no call order beyond the null check on ocx.
        /// </summary>
        public virtual int initialize()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("initialize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.initialize();
            return _retval;
        }
        
        public virtual void unInitialize()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("unInitialize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.unInitialize();
        }
        
        public virtual int getVideoDeviceNums()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getVideoDeviceNums", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getVideoDeviceNums();
            return _retval;
        }
        
        /// <summary>
        /// deviceName is passed by reference so the COM method can replace it, and the caller's
        /// variable holds the returned name afterwards; deviceId is not checked against
        /// getVideoDeviceNums here.
        /// </summary>
        public virtual int getVideoDeviceName(int deviceId, ref string deviceName)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getVideoDeviceName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getVideoDeviceName(deviceId, ref deviceName);
            return _retval;
        }
        
        /// <summary>
        /// parentWindow is an int window handle passed straight through without conversion or
        /// validation.
        /// </summary>
        public virtual void showCameraPropertyWindow(int parentWindow, int deviceId)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("showCameraPropertyWindow", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.showCameraPropertyWindow(parentWindow, deviceId);
        }
        
        /// <summary>
        /// The hwnd and the x, y, width, height rectangle are forwarded as given; because
        /// stopVideoPreview takes no arguments, this wrapper keeps no preview state of its own.
        /// </summary>
        public virtual int startVideoPreview(int hwnd, int deviceId, int x, int y, int width, int height)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("startVideoPreview", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.startVideoPreview(hwnd, deviceId, x, y, width, height);
            return _retval;
        }
        
        public virtual void stopVideoPreview()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("stopVideoPreview", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.stopVideoPreview();
        }
        
        public virtual int getAudioInputDeviceNums()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getAudioInputDeviceNums", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getAudioInputDeviceNums();
            return _retval;
        }
        
        public virtual int getAudioOutputDeviceNums()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getAudioOutputDeviceNums", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getAudioOutputDeviceNums();
            return _retval;
        }
        
        /// <summary>
        /// Uses the same by-reference pattern as getVideoDeviceName: the input device name comes
        /// back through deviceName.
        /// </summary>
        public virtual int getAudioInputDeviceName(int deviceId, ref string deviceName)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getAudioInputDeviceName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getAudioInputDeviceName(deviceId, ref deviceName);
            return _retval;
        }
        
        public virtual int getAudioOutputDeviceName(int deviceId, ref string deviceName)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getAudioOutputDeviceName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getAudioOutputDeviceName(deviceId, ref deviceName);
            return _retval;
        }
        
        public virtual void setDefaultAudioInputDevice(int deviceId)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("setDefaultAudioInputDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.setDefaultAudioInputDevice(deviceId);
        }
        
        public virtual void setDefaultAudioOutputDevice(int deviceId)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("setDefaultAudioOutputDevice", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.setDefaultAudioOutputDevice(deviceId);
        }
        
        /// <summary>
        /// The returned volume is passed through as the control reports it, with no scaling here.
        /// </summary>
        public virtual int getAudioInputVolume(int deviceId)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getAudioInputVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getAudioInputVolume(deviceId);
            return _retval;
        }
        
        public virtual int getAudioOutputVolume(int deviceId)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getAudioOutputVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getAudioOutputVolume(deviceId);
            return _retval;
        }
        
        /// <summary>
        /// No range is applied to volume in this wrapper; any limits belong to the control.
        /// </summary>
        public virtual void setAudioInputVolume(int deviceId, int volume)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("setAudioInputVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.setAudioInputVolume(deviceId, volume);
        }
        
        public virtual void setAudioOutputVolume(int deviceId, int volume)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("setAudioOutputVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.setAudioOutputVolume(deviceId, volume);
        }
        
        /// <summary>
        /// Takes separate input and output ids, while the matching stop call takes none, so only
        /// the control tracks which pair is running.
        /// </summary>
        public virtual void startAudioPlayLoopbackTest(int inputDeviceId, int outputDeviceId)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("startAudioPlayLoopbackTest", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.startAudioPlayLoopbackTest(inputDeviceId, outputDeviceId);
        }
        
        public virtual void stopAudioPlayLoopbackTest()
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("stopAudioPlayLoopbackTest", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.stopAudioPlayLoopbackTest();
        }
        
        /// <summary>
        /// index selects which local address to read, and the address string comes back through ip
        /// by reference.
        /// </summary>
        public virtual int getLocalIP(int index, ref string ip)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("getLocalIP", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int _retval = ocx.getLocalIP(index, ref ip);
            return _retval;
        }
        
        /// <summary>
        /// licenseKey is passed by reference, so the control can write back into the caller's
        /// variable.
        /// </summary>
        public virtual void setLicenseKey(ref string licenseKey)
        {
            if ((ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("setLicenseKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.setLicenseKey(ref licenseKey);
        }
        
        /// <summary>
        /// AxHost calls this once the COM object is attached. It builds the sink and subscribes it
        /// to the _DDeviceManagerLibV4Events connection point of ocx. An exception in either step
        /// is caught and ignored, which leaves the control without events while method calls still
        /// work.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                eventMulticaster = new AxDeviceManagerLibV4EventMulticaster(this);
                cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, eventMulticaster, typeof(DeviceManagerLibV4Lib._DDeviceManagerLibV4Events));
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// Ends the event subscription through the cookie. Any exception is caught, including the
        /// one raised when CreateSink left cookie null, so teardown continues.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                cookie.Disconnect();
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// GetOcx returns the underlying COM object, and this cast is the only place ocx is
        /// assigned. If the cast throws, the exception is discarded and ocx stays null, so later
        /// method calls throw InvalidActiveXStateException instead.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                ocx = ((DeviceManagerLibV4Lib._DDeviceManagerLibV4)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }
    }
    
    /// <summary>
    /// With ClassInterfaceType.None, COM sees this class only through the interfaces it implements,
    /// so the connection point reaches it as _DDeviceManagerLibV4Events.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxDeviceManagerLibV4EventMulticaster : DeviceManagerLibV4Lib._DDeviceManagerLibV4Events
    {
        /// <summary>
        /// Back reference to the hosting control, set once in the constructor.
        /// </summary>
        private AxDeviceManagerLibV4 parent;
        
        public AxDeviceManagerLibV4EventMulticaster(AxDeviceManagerLibV4 parent)
        {
            this.parent = parent;
        }
    }
}
