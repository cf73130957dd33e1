using System;
using System.Collections.Generic;
using System.Threading;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;

internal class UdevInputWatcher : IDisposable {

    private Thread m_Thread; // thread object
    private volatile bool m_terminateThread; // flag to terminate thread
    private volatile IntPtr m_udev; // udev object
    private volatile int m_udevMonFD; // udev monitor's file descriptor
    private volatile IntPtr m_udevMon; // udev monitor object
    private volatile Queue<UdevEvent> m_DeviceEventQueue; // device event queue
    private volatile Queue<UdevEvent> m_DeviceEventProcessingQueue; // device event queue that is being processed
    private volatile List<IController> m_controllers; // list of joystick controllers
    private NativeBuffer m_buffer; // file descriptor set used with select
    private NativeBuffer m_timeout; // timeout passed to select
    private bool m_Disposed; // flag that disposable components are disposed

    /// <summary>
    /// Field declaration for DevicesChanged() event.
    /// This is called when a joystick is connected or disconnected.
    /// </summary>
    public event Action DevicesChanged;

    /// <summary>
    /// Constructor.
    /// Device events are collected on a separate thread.
    /// </summary>
    public UdevInputWatcher() {
        // Allocate collections
        m_DeviceEventQueue = new Queue<UdevEvent>();
        m_DeviceEventProcessingQueue = new Queue<UdevEvent>();
        m_controllers = new List<IController>();    

        // create a udev object and query immediately to see if there are any controllers already connected
        try {
            m_udev = LibudevLoader.CreateContext();
            if(m_udev == IntPtr.Zero) return;
        } catch(Exception) {
            throw;
        }

        // start a udev monitor
        StartUdevMonitor(m_udev);

        // query for currently connected joysticks
        QueryJoysticks(m_udev);

        // Create and start thread
        m_Thread = new Thread(ThreadProc);
        m_Thread.Start();
        while(!m_Thread.IsAlive); // spin until thread starts to reduce chance of calling Dispose() while thread is starting
    }

    /// <summary>
    /// Processes queued device events and raises DevicesChanged if any occurred since the last call.
    /// </summary>
    public void DispatchEvents() {
        // Get any items in the main queue
        bool enqueued = false;
        lock(m_DeviceEventQueue) {
            while(m_DeviceEventQueue.Count > 0) m_DeviceEventProcessingQueue.Enqueue(m_DeviceEventQueue.Dequeue());
        }

        // Remove any events that have occured since last query
        while(m_DeviceEventProcessingQueue.Count > 0) {
            m_DeviceEventProcessingQueue.Dequeue();
            enqueued = true;
        }

        // Call changed event if an event has occurred since last query
        if(enqueued) OnControllerChanged();
    }

    /// <summary>
    /// Gets all joystick controllers that currently exist.
    /// </summary>
    /// <returns>List of all joystick controllers that currently exist.</returns>
    public List<IInputDevice> GetJoysticks() {
        var list = new List<IInputDevice>();
        lock(m_controllers) {
            for(int i = 0; i < m_controllers.Count; i++) {
                if(!(m_controllers[i] is IInputDevice)) continue;
                list.Add(m_controllers[i] as IInputDevice);
            }
        }
        return list;
    }

    private void StartUdevMonitor(IntPtr udev) {
        m_buffer = NativeBitArray.CreateBuffer();
        m_timeout = new NativeBuffer(NativeTime.TimeValue.ByteSize);
        m_udevMon = LibudevLoader.CreateMonitor(udev, "udev");
        LibudevLoader.AddMonitorFilter(m_udevMon, "input", null);
        LibudevLoader.EnableReceiving(m_udevMon);
        m_udevMonFD = LibudevLoader.GetMonitorFd(m_udevMon);
    }

    private void QueryJoysticks(IntPtr udev) {

        SteamDeviceFilter.LoadIgnoreLists();

        IntPtr enumerate = IntPtr.Zero;
        List<DeviceInfo> udevJoysticks = new List<DeviceInfo>();
        try { 
            enumerate = LibudevLoader.CreateEnumerator(udev);
            LibudevLoader.AddSubsystemMatch(enumerate, "input");
            LibudevLoader.AddSysnameMatch(enumerate, "event*");
            LibudevLoader.ScanDevices(enumerate);
            for(IntPtr cur = LibudevLoader.GetListEntries(enumerate); cur != IntPtr.Zero; cur = LibudevLoader.GetNextListEntry(cur)) {

                string syspath = NativeUtf8String.ToManagedString(LibudevLoader.GetListEntryName(cur));
                IntPtr dev = LibudevLoader.DeviceFromSyspath(udev, syspath);
                if(dev == IntPtr.Zero) continue;

                // Check the parent device to see if this is a joystick device and obtain what we need from its properties
                IntPtr parent = LibudevLoader.GetParentDevice(dev);
                DeviceInfo udevJoystick;
                if(parent != IntPtr.Zero && LibudevLoader.GetSysname(parent).ToString().StartsWith("input") && IsJoystickDevice(parent)) {

                    udevJoystick = new DeviceInfo();
                    IntPtr bluetoothdev = LibudevLoader.GetParentWithSubsystemDevtype(dev, "bluetooth", "link");
                    udevJoystick.IsBluetooth = bluetoothdev != IntPtr.Zero;
                    udevJoystick.InputSyspath = NativeUtf8String.ToManagedString(LibudevLoader.GetSyspath(parent));
                    udevJoystick.Name = StringTools.SanitizeDeviceString(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "name")));
                    try { udevJoystick.VendorIdentifier = Convert.ToInt32(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "id/vendor")), 16); } catch { }
                    try { udevJoystick.ProductIdentifier = Convert.ToInt32(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "id/product")), 16); } catch { }
                    if(!SteamDeviceFilter.IsControllerIgnored((ushort)udevJoystick.VendorIdentifier, (ushort)udevJoystick.ProductIdentifier)) {
                        udevJoysticks.Add(udevJoystick);

                        // Database fields
                        udevJoystick.BusType = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "id/bustype"));
                        udevJoystick.Version = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "id/version"));                    
                        
                        // Get info from parent if udev device is for a bluetooth joystick
                        // Otherwise get manufacturer, product and serial from the parent USB device
                        if(udevJoystick.IsBluetooth) {
                            udevJoystick.BluetoothAddress = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(bluetoothdev, "address"));
                            udevJoystick.ProductName = udevJoystick.Name;
                        } else {
                            IntPtr usbdev = LibudevLoader.GetParentWithSubsystemDevtype(dev, "usb", "usb_device");
                            if(usbdev != IntPtr.Zero) {
                                udevJoystick.ManufacturerName = StringTools.SanitizeDeviceString(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(usbdev, "manufacturer")));
                                udevJoystick.ProductName = StringTools.SanitizeDeviceString(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(usbdev, "product")));
                                udevJoystick.SerialNumber = StringTools.SanitizeDeviceString(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(usbdev, "serial")));
                            } else {
                                udevJoystick.ProductName =  udevJoystick.Name;
                            }
                        }

                        // Capabilities
                        udevJoystick.CapabilityStrings.Abs = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/abs"));
                        udevJoystick.CapabilityStrings.Ev = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/ev"));
                        udevJoystick.CapabilityStrings.Ff = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/ff"));
                        udevJoystick.CapabilityStrings.Key = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/key"));
                        udevJoystick.CapabilityStrings.Led = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/led"));
                        udevJoystick.CapabilityStrings.Msc = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/msc"));
                        udevJoystick.CapabilityStrings.Rel = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/rel"));
                        udevJoystick.CapabilityStrings.Snd = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/snd"));
                        udevJoystick.CapabilityStrings.Sw = NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(parent, "capabilities/sw"));

                        // event device
                        udevJoystick.Syspath = NativeUtf8String.ToManagedString(LibudevLoader.GetSyspath(dev));
                        udevJoystick.Sysname = NativeUtf8String.ToManagedString(LibudevLoader.GetSysname(dev));
                        udevJoystick.Sysnum = NativeUtf8String.ToManagedString(LibudevLoader.GetSysnum(dev));
                        udevJoystick.DevicePath = NativeUtf8String.ToManagedString(LibudevLoader.GetDevnode(dev));
                        udevJoystick.InstancePath = NativeUtf8String.ToManagedString(LibudevLoader.GetDevnode(dev));
                        udevJoystick.Devtype = NativeUtf8String.ToManagedString(LibudevLoader.GetDevtype(dev));
                        udevJoystick.IsInitialized = LibudevLoader.IsInitialized(dev) == 1;
                        udevJoystick.ComputeIdentity();
                    }
                }
                if(dev != IntPtr.Zero) {
                    LibudevLoader.ReleaseDevice(dev);
                }
            }
        } catch {
        } finally {
            if(enumerate != IntPtr.Zero) LibudevLoader.ReleaseEnumerator(enumerate);
        }

        UpdateControllers(udevJoysticks);
    }

    private void UpdateControllers(List<DeviceInfo> udevJoysticks) {

        // Create a new list that will house current joystick controllers
        List<IController> newList = new List<IController>();

        // Obtain a lock for the exclusive use of the m_controllers list while changes are being made
        lock(m_controllers) {

            // Loop through queried joysticks and reuse existing controllers for devices that are already known
            for(int i = 0; i < udevJoysticks.Count; i++) {
                var udev = udevJoysticks[i];
                if(udev == null) continue;

                // Search for an existing controller for the same device
                var ctrlWithSyspath = GetControllerWithDevicePath(m_controllers, udev);
                if(ctrlWithSyspath != null) {
                    // Controller for the same device found. Use this controller instead.
                    newList.Add(ctrlWithSyspath);
                    continue;
                }

                // No controller for the same device exists, add a new controller
                var newCtrl = new HidJoystick(udev);
                if(newCtrl.IsUsable == false) newCtrl.Dispose();
                else newList.Add(newCtrl);
            }
            
            // Update the master controllers list with the new list
            m_controllers.Clear();
            for(int i = 0; i < newList.Count; i++) m_controllers.Add(newList[i]);
        }
    }

    private void OnControllerChanged() {
        // Query for joysticks
        QueryJoysticks(m_udev);

        // Call changed event
        if(DevicesChanged != null) DevicesChanged();
    }

    // Searches for a controller for the same device. Returns null if not found.
    private VibrationSourceBase GetControllerWithDevicePath(List<IController> list, DeviceInfo deviceData) {
        if(list == null || deviceData == null) return null;

        // Search for controller for the same device
        for(int i = 0; i < list.Count; i++) {
            var ctrl = list[i] as VibrationSourceBase;
            if(ctrl != null && ctrl.IsSameDevice(deviceData)) return ctrl;
        }
        return null;
    }

    // Checks for a joystick
    private static bool IsJoystickDevice(IntPtr id) {

        // ID_INPUT_JOYSTICK - Set by udev
        // js#/dev - Query if kernel would return a valid /dev/input/js# value when called
        // Gamepad VID/PID - Supported hardware device VID/PIDs

        if(HasJoystickProperty(id)) return true;

        for(int i = 0; i < 32; i++) if(!String.IsNullOrEmpty(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(id, "js" + i.ToString() + "/dev")))) return true;

        try {
            ushort vid = (ushort)Convert.ToInt32(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(id, "id/vendor")), 16);
            ushort pid = (ushort)Convert.ToInt32(NativeUtf8String.ToManagedString(LibudevLoader.GetSysattrValue(id, "id/product")), 16);
            if(HidJoystick.IsSupportedDevice(vid, pid)) return true;
        } catch {
            return false;
        }

        return false;
    }

    private static bool HasJoystickProperty(IntPtr id) {
        string joystick = NativeUtf8String.ToManagedString(LibudevLoader.GetPropertyValue(id, "ID_INPUT_JOYSTICK"));
        if(String.IsNullOrEmpty(joystick)) return false;
        
        int val;
        if(!int.TryParse(joystick, out val)) return false;
        return val > 0;
    }

    private void ThreadProc() {
        // Thread is started as soon as this object is created
        while(!m_terminateThread) {
            PollMonitor(m_udevMonFD, m_udevMon);
            Thread.Sleep(250);
        }
    }

    private void PollMonitor(int udevMonFD, IntPtr udevMon) {
        lock(m_DeviceEventQueue) {
            NativeBitArray.ClearBuffer(m_buffer);
            NativeBitArray.SetBit(udevMonFD, m_buffer);
            while(NativeBitArray.select(udevMonFD + 1, (IntPtr)m_buffer, IntPtr.Zero, IntPtr.Zero, (IntPtr)m_timeout) >= 0 && NativeBitArray.TestBit(udevMonFD, m_buffer)) {
                // Get device
                IntPtr id = LibudevLoader.ReceiveDevice(udevMon);
                if(id == IntPtr.Zero) return;
                // Get action type
                NativeUtf8String.ToManagedString(LibudevLoader.GetAction(id));
                var evt = new UdevEvent(NativeUtf8String.ToManagedString(LibudevLoader.GetDevnode(id)), NativeUtf8String.ToManagedString(LibudevLoader.GetSubsystem(id)), NativeUtf8String.ToManagedString(LibudevLoader.GetDevtype(id)), NativeUtf8String.ToManagedString(LibudevLoader.GetAction(id)));
                m_DeviceEventQueue.Enqueue(evt);
                LibudevLoader.ReleaseDevice(id);
            }
        }
    }

    private void TerminateThread(bool join) {
        if(m_Thread == null) return;
        m_terminateThread = true;
        if(join) while(m_Thread.IsAlive);
    }

    #region IDispose

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~UdevInputWatcher() {
        Dispose(false);
    }

    protected virtual void Dispose(bool disposing) {
        if(m_Disposed) return;

        // Release managed resources
        if(disposing) {
            for(int i = 0; i < m_controllers.Count; i++) {
                if(m_controllers[i] != null) m_controllers[i].Dispose();
            }
            m_controllers.Clear();
        }

        // Release platform resources
        TerminateThread(true);

        if(m_udevMon != IntPtr.Zero) NativeFile.CloseFile(m_udevMonFD); // stops the monitor receiving events nobody reads
        if(m_udev != IntPtr.Zero) LibudevLoader.ReleaseContext(m_udev);
        if(m_buffer != null) m_buffer.Dispose();
        if(m_timeout != null) m_timeout.Dispose();

        m_Disposed = true;
    }

    #endregion IDispose

}
