/*
 * Wraps the C libudev API so managed code can list Linux devices, read their properties and sysfs
 * attributes, and watch hotplug events through a netlink monitor. Two static classes expose the
 * same public methods and differ only in the shared-library name the runtime loads: the versioned
 * soname or the unversioned one. Each public method forwards straight to a private P/Invoke
 * declaration, and C string results come back as raw pointers wrapped by NativeUtf8String. Callers
 * own every handle's lifetime: a context from CreateContext feeds CreateEnumerator,
 * DeviceFromSyspath and CreateMonitor, each new reference goes back through its matching Release
 * method, and the context is released last.
 */
using System;
/// <summary>
/// Binds every import to the versioned library name. The runtime resolves the native library on the
/// first call of any method, so a missing library surfaces as DllNotFoundException at that call,
/// not when the class is first touched.
/// </summary>
internal static class LibUdevInterop {
    /// <summary>
    /// The context is reference counted, and udev_unref drops one reference.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_unref", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern void UdevUnref(nint udev);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_new", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevNew();
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_enumerate_unref", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern void UdevEnumerateUnref(nint enumerate);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_enumerate_new", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevEnumerateNew(nint udev);
    /// <summary>
    /// CharSet.Unicode would not suit libudev's char* parameters, so each string argument carries
    /// MarshalAs LPStr. On .NET for Unix this passes a null-terminated UTF-8 copy, and a null
    /// string arrives as a NULL pointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_subsystem", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSubsystem(nint enumerate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string subsystem);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_enumerate_add_match_sysname", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSysname(nint enumerate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string sysname);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_enumerate_scan_devices", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevEnumerateScanDevices(nint enumerate);
    /// <summary>
    /// The list head belongs to the enumerator. Its entries, and the names read from them, stay
    /// valid only until the enumerator is released.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_enumerate_get_list_entry", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevEnumerateGetListEntry(nint enumerate);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_unref", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern void UdevDeviceUnref(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_new_from_syspath", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevDeviceNewFromSyspath(nint udev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string syspath);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_parent", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevDeviceGetParent(nint device);
    /// <summary>
    /// Returned C strings are declared as void* rather than string because the marshaller frees a
    /// string return value it converts, while libudev owns these buffers. A NULL result is handed
    /// unchanged to NativeUtf8String.FromPointer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_subsystem", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSubsystem(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_devtype", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetDevtype(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_syspath", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSyspath(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysname", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSysname(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysnum", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSysnum(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_devnode", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetDevnode(nint device);
    /// <summary>
    /// libudev reports 1 once udev has processed the device and 0 otherwise, so the result is kept
    /// as an int.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_is_initialized", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevDeviceGetIsInitialized(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_property_value", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetPropertyValue(nint device, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string key);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_action", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetAction(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_device_get_sysattr_value", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSysattrValue(nint device, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string sysattr);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_next", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevListEntryGetNext(nint entry);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_list_entry_get_name", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevListEntryGetName(nint entry);
    /// <summary>
    /// The name picks the event source: "udev" for events after udev rules ran, or "kernel" for raw
    /// kernel events.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_monitor_new_from_netlink", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevMonitorNewFromNetlink(nint udev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string name);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_monitor_enable_receiving", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevMonitorEnableReceiving(nint monitor);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_monitor_get_fd", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevMonitorGetFd(nint monitor);
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_monitor_receive_device", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevMonitorReceiveDevice(nint monitor);
    /// <summary>
    /// A null devtype marshals as NULL, which matches every device type in the subsystem.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so.1", EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevMonitorFilterAddMatchSubsystemDevtype(nint monitor, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string subsystem, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string devtype);
    /// <summary>
    /// Release the context after the enumerators, devices and monitor made from it.
    /// </summary>
    public static void ReleaseContext(nint udev) {
        UdevUnref(udev);
    }
    /// <summary>
    /// Returns 0 when libudev cannot create a context. Every other method takes this value, so
    /// check it before passing it on.
    /// </summary>
    public static nint CreateContext() {
        return UdevNew();
    }
    /// <summary>
    /// Invalidates the list returned by GetListEntries and every entry name read from it, so finish
    /// the walk first.
    /// </summary>
    public static void ReleaseEnumerator(nint enumerate) {
        UdevEnumerateUnref(enumerate);
    }
    /// <summary>
    /// Returns 0 on failure. The new enumerator holds no results until ScanDevices runs.
    /// </summary>
    public static nint CreateEnumerator(nint udev) {
        return UdevEnumerateNew(udev);
    }
    /// <summary>
    /// Adding several subsystem matches widens the scan: a device is kept if it matches any of
    /// them. Returns 0 on success or a negative errno.
    /// </summary>
    public static int AddSubsystemMatch(nint enumerate, string subsystem) {
        return UdevEnumerateAddMatchSubsystem(enumerate, subsystem);
    }
    /// <summary>
    /// The sysname pattern accepts shell-style globs, so "sd*" matches "sda" and "sdb1".
    /// </summary>
    public static int AddSysnameMatch(nint enumerate, string sysname) {
        return UdevEnumerateAddMatchSysname(enumerate, sysname);
    }
    /// <summary>
    /// Call this after all Add*Match calls, because the matches are applied while the scan walks
    /// sysfs. Returns 0 on success or a negative errno.
    /// </summary>
    public static int ScanDevices(nint enumerate) {
        return UdevEnumerateScanDevices(enumerate);
    }
    /// <summary>
    /// Returns the first entry, or 0 when nothing matched. A typical walk reads GetListEntryName,
    /// then advances with GetNextListEntry until it returns 0.
    /// </summary>
    public static nint GetListEntries(nint enumerate) {
        return UdevEnumerateGetListEntry(enumerate);
    }
    /// <summary>
    /// Gives up one reference. A handle from DeviceFromSyspath or ReceiveDevice needs exactly one
    /// such call, and strings read from the device point into memory freed with it.
    /// </summary>
    public static void ReleaseDevice(nint device) {
        UdevDeviceUnref(device);
    }
    /// <summary>
    /// Returns a device with a new reference, or 0 when the syspath names no device. An enumerator
    /// entry name can be passed here directly.
    /// </summary>
    public static nint DeviceFromSyspath(nint udev, string syspath) {
        return UdevDeviceNewFromSyspath(udev, syspath);
    }
    /// <summary>
    /// The parent is owned by the child and carries no new reference. Never pass it to
    /// ReleaseDevice, and use it only while the child is still referenced. Returns 0 at the top of
    /// the tree.
    /// </summary>
    public static nint GetParentDevice(nint device) {
        return UdevDeviceGetParent(device);
    }
    /// <summary>
    /// Yields a name such as "block" or "usb". The wrapped pointer is valid only while the device
    /// handle is referenced.
    /// </summary>
    public static unsafe NativeUtf8String GetSubsystem(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSubsystem(device));
    }
    /// <summary>
    /// Many devices have no devtype, and then the wrapped pointer is NULL; block devices report
    /// values such as "disk" or "partition".
    /// </summary>
    public static unsafe NativeUtf8String GetDevtype(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetDevtype(device));
    }
    public static unsafe NativeUtf8String GetSyspath(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSyspath(device));
    }
    /// <summary>
    /// The sysname is the last component of the syspath, for example "sda1".
    /// </summary>
    public static unsafe NativeUtf8String GetSysname(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSysname(device));
    }
    /// <summary>
    /// The sysnum is the trailing digits of the sysname, so "sda1" gives "1". A sysname with no
    /// trailing digits yields NULL.
    /// </summary>
    public static unsafe NativeUtf8String GetSysnum(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSysnum(device));
    }
    /// <summary>
    /// The node path under /dev. It is NULL for devices that have no node, such as most parents in
    /// the tree.
    /// </summary>
    public static unsafe NativeUtf8String GetDevnode(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetDevnode(device));
    }
    public static int IsInitialized(nint device) {
        return UdevDeviceGetIsInitialized(device);
    }
    /// <summary>
    /// Property keys are matched exactly, for example "ID_VENDOR". A key the device lacks yields a
    /// NULL pointer.
    /// </summary>
    public static unsafe NativeUtf8String GetPropertyValue(nint device, string key) {
        return NativeUtf8String.FromPointer(UdevDeviceGetPropertyValue(device, key));
    }
    /// <summary>
    /// Only devices received from a monitor carry an action such as "add" or "remove". Enumerated
    /// devices yield NULL.
    /// </summary>
    public static unsafe NativeUtf8String GetAction(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetAction(device));
    }
    /// <summary>
    /// Reads the named file under the device's syspath. A missing or unreadable attribute yields
    /// NULL.
    /// </summary>
    public static unsafe NativeUtf8String GetSysattrValue(nint device, string sysattr) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSysattrValue(device, sysattr));
    }
    /// <summary>
    /// Returns 0 after the last entry, which ends the walk.
    /// </summary>
    public static nint GetNextListEntry(nint entry) {
        return UdevListEntryGetNext(entry);
    }
    /// <summary>
    /// For enumerator lists, the name is the device's syspath, ready for DeviceFromSyspath.
    /// </summary>
    public static unsafe NativeUtf8String GetListEntryName(nint entry) {
        return NativeUtf8String.FromPointer(UdevListEntryGetName(entry));
    }
    /// <summary>
    /// Returns 0 on failure. Add filters and call EnableReceiving on the result before reading
    /// events.
    /// </summary>
    public static nint CreateMonitor(nint udev, string name) {
        return UdevMonitorNewFromNetlink(udev, name);
    }
    /// <summary>
    /// Binds the netlink socket and applies the filters added so far, so filters added later are
    /// not in effect. Returns 0 or a negative errno.
    /// </summary>
    public static int EnableReceiving(nint monitor) {
        return UdevMonitorEnableReceiving(monitor);
    }
    /// <summary>
    /// The descriptor belongs to the monitor. Poll it for readability before calling ReceiveDevice,
    /// and never close it directly.
    /// </summary>
    public static int GetMonitorFd(nint monitor) {
        return UdevMonitorGetFd(monitor);
    }
    /// <summary>
    /// Reads one event as a device with a new reference, which needs ReleaseDevice. Returns 0 when
    /// no device could be received.
    /// </summary>
    public static nint ReceiveDevice(nint monitor) {
        return UdevMonitorReceiveDevice(monitor);
    }
    /// <summary>
    /// Call before EnableReceiving. Returns 0 on success or a negative errno.
    /// </summary>
    public static int AddMonitorFilter(nint monitor, string subsystem, string devtype) {
        return UdevMonitorFilterAddMatchSubsystemDevtype(monitor, subsystem, devtype);
    }
}

/// <summary>
/// Mirrors LibUdevInterop method for method, but binds to the unversioned "libudev.so". It loads
/// only where that file name resolves, so a caller can try either class with the same calls.
/// </summary>
internal static class LibUdevSoInterop {
    /// <summary>
    /// Like every import here, resolved on the first call, so a missing "libudev.so" throws at that
    /// point.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_unref", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern void UdevUnref(nint udev);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_new", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevNew();
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_enumerate_unref", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern void UdevEnumerateUnref(nint enumerate);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_enumerate_new", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevEnumerateNew(nint udev);
    /// <summary>
    /// Same LPStr marshalling as the versioned class: the string reaches libudev as a
    /// null-terminated narrow string, and null becomes NULL.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_enumerate_add_match_subsystem", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSubsystem(nint enumerate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string subsystem);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_enumerate_add_match_sysname", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevEnumerateAddMatchSysname(nint enumerate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string sysname);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_enumerate_scan_devices", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevEnumerateScanDevices(nint enumerate);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_enumerate_get_list_entry", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevEnumerateGetListEntry(nint enumerate);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_unref", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern void UdevDeviceUnref(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_new_from_syspath", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevDeviceNewFromSyspath(nint udev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string syspath);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_parent", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevDeviceGetParent(nint device);
    /// <summary>
    /// void* keeps the marshaller from freeing a buffer that libudev owns.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_subsystem", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSubsystem(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_devtype", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetDevtype(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_syspath", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSyspath(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_sysname", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSysname(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_sysnum", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSysnum(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_devnode", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetDevnode(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_is_initialized", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevDeviceGetIsInitialized(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_property_value", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetPropertyValue(nint device, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string key);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_action", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetAction(nint device);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_device_get_sysattr_value", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevDeviceGetSysattrValue(nint device, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string sysattr);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_list_entry_get_next", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevListEntryGetNext(nint entry);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_list_entry_get_name", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern unsafe void* UdevListEntryGetName(nint entry);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_monitor_new_from_netlink", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevMonitorNewFromNetlink(nint udev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string name);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_monitor_enable_receiving", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevMonitorEnableReceiving(nint monitor);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_monitor_get_fd", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevMonitorGetFd(nint monitor);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_monitor_receive_device", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern nint UdevMonitorReceiveDevice(nint monitor);
    [System.Runtime.InteropServices.DllImport("libudev.so", EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int UdevMonitorFilterAddMatchSubsystemDevtype(nint monitor, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string subsystem, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string devtype);
    /// <summary>
    /// Release the context only after the handles created from it.
    /// </summary>
    public static void ReleaseContext(nint udev) {
        UdevUnref(udev);
    }
    /// <summary>
    /// A 0 result means no context, and it must not reach the other methods.
    /// </summary>
    public static nint CreateContext() {
        return UdevNew();
    }
    /// <summary>
    /// Entry names read from this enumerator's list become invalid here.
    /// </summary>
    public static void ReleaseEnumerator(nint enumerate) {
        UdevEnumerateUnref(enumerate);
    }
    public static nint CreateEnumerator(nint udev) {
        return UdevEnumerateNew(udev);
    }
    public static int AddSubsystemMatch(nint enumerate, string subsystem) {
        return UdevEnumerateAddMatchSubsystem(enumerate, subsystem);
    }
    public static int AddSysnameMatch(nint enumerate, string sysname) {
        return UdevEnumerateAddMatchSysname(enumerate, sysname);
    }
    /// <summary>
    /// Runs after the match calls; a negative result is an errno and leaves the list unset.
    /// </summary>
    public static int ScanDevices(nint enumerate) {
        return UdevEnumerateScanDevices(enumerate);
    }
    /// <summary>
    /// Returns 0 when the scan matched nothing, which ends an iteration loop at once.
    /// </summary>
    public static nint GetListEntries(nint enumerate) {
        return UdevEnumerateGetListEntry(enumerate);
    }
    /// <summary>
    /// Call exactly once per handle from DeviceFromSyspath or ReceiveDevice, never for a parent.
    /// </summary>
    public static void ReleaseDevice(nint device) {
        UdevDeviceUnref(device);
    }
    public static nint DeviceFromSyspath(nint udev, string syspath) {
        return UdevDeviceNewFromSyspath(udev, syspath);
    }
    /// <summary>
    /// A borrowed handle tied to the child's lifetime; do not release it.
    /// </summary>
    public static nint GetParentDevice(nint device) {
        return UdevDeviceGetParent(device);
    }
    public static unsafe NativeUtf8String GetSubsystem(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSubsystem(device));
    }
    public static unsafe NativeUtf8String GetDevtype(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetDevtype(device));
    }
    public static unsafe NativeUtf8String GetSyspath(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSyspath(device));
    }
    public static unsafe NativeUtf8String GetSysname(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSysname(device));
    }
    public static unsafe NativeUtf8String GetSysnum(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSysnum(device));
    }
    public static unsafe NativeUtf8String GetDevnode(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetDevnode(device));
    }
    /// <summary>
    /// Returns 1 when udev has processed the device, 0 otherwise.
    /// </summary>
    public static int IsInitialized(nint device) {
        return UdevDeviceGetIsInitialized(device);
    }
    public static unsafe NativeUtf8String GetPropertyValue(nint device, string key) {
        return NativeUtf8String.FromPointer(UdevDeviceGetPropertyValue(device, key));
    }
    /// <summary>
    /// Non-NULL only for devices that came from ReceiveDevice.
    /// </summary>
    public static unsafe NativeUtf8String GetAction(nint device) {
        return NativeUtf8String.FromPointer(UdevDeviceGetAction(device));
    }
    public static unsafe NativeUtf8String GetSysattrValue(nint device, string sysattr) {
        return NativeUtf8String.FromPointer(UdevDeviceGetSysattrValue(device, sysattr));
    }
    /// <summary>
    /// Returns 0 past the last entry.
    /// </summary>
    public static nint GetNextListEntry(nint entry) {
        return UdevListEntryGetNext(entry);
    }
    public static unsafe NativeUtf8String GetListEntryName(nint entry) {
        return NativeUtf8String.FromPointer(UdevListEntryGetName(entry));
    }
    /// <summary>
    /// Pair with AddMonitorFilter and EnableReceiving, in that order.
    /// </summary>
    public static nint CreateMonitor(nint udev, string name) {
        return UdevMonitorNewFromNetlink(udev, name);
    }
    public static int EnableReceiving(nint monitor) {
        return UdevMonitorEnableReceiving(monitor);
    }
    /// <summary>
    /// Readable when an event is queued; owned by the monitor.
    /// </summary>
    public static int GetMonitorFd(nint monitor) {
        return UdevMonitorGetFd(monitor);
    }
    /// <summary>
    /// The returned device carries its own reference; release it after reading its strings.
    /// </summary>
    public static nint ReceiveDevice(nint monitor) {
        return UdevMonitorReceiveDevice(monitor);
    }
    /// <summary>
    /// Takes effect only for filters added before EnableReceiving; a null devtype matches all
    /// types.
    /// </summary>
    public static int AddMonitorFilter(nint monitor, string subsystem, string devtype) {
        return UdevMonitorFilterAddMatchSubsystemDevtype(monitor, subsystem, devtype);
    }
}
