/*
 * Thin static wrappers over libudev for creating and releasing a udev context, enumerating
 * existing devices by subsystem or name, and watching device events through a netlink monitor.
 * Each native entry point is private and reached through a public method that takes the same
 * arguments. Any char* that libudev returns comes back wrapped by NativeUtf8String.FromPointer
 * rather than marshaled by the runtime. Enumeration needs this order: context, enumerator,
 * matches, scan, then walking list entries until IntPtr.Zero. The monitor path adds filters,
 * enables receiving, and then waits on a descriptor that select can poll.
 */
using System;
using System.Runtime.InteropServices;

internal static class UdevNative {

    /// <summary>
    /// CharSet only applies to strings without their own MarshalAs. Each String parameter here is
    /// marked LPStr, so it reaches libudev as a null-terminated narrow string.
    /// </summary>
    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_unref")]
    private static extern void UdevUnref(IntPtr udev);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_new")]
    private static extern IntPtr UdevNew();

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_enumerate_unref")]
    private static extern void UdevEnumerateUnref(IntPtr enumerate);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_enumerate_new")]
    private static extern IntPtr UdevEnumerateNew(IntPtr udev);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_enumerate_add_match_subsystem")]
    private static extern Int32 
      UdevEnumerateAddMatchSubsystem(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] String subsystem);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_enumerate_add_match_sysname")]
    private static extern Int32 
      UdevEnumerateAddMatchSysname(IntPtr enumerate, [MarshalAs(UnmanagedType.LPStr)] String sysname);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_enumerate_scan_devices")]
    private static extern Int32 UdevEnumerateScanDevices(IntPtr enumerate);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_enumerate_get_list_entry")]
    private static extern IntPtr UdevEnumerateGetListEntry(IntPtr enumerate);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_unref")]
    private static extern void UdevDeviceUnref(IntPtr device);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_new_from_syspath")]
    private static extern IntPtr 
      UdevDeviceNewFromSyspath(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] String syspath);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_parent")]
    private static extern IntPtr UdevDeviceGetParent(IntPtr device);

    /// <summary>
    /// Functions returning char* are declared void* rather than String, so the runtime does not
    /// take ownership of or free memory that libudev owns. That memory lives only as long as the
    /// object it came from.
    /// </summary>
    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_subsystem")]
    private static extern unsafe void* UdevDeviceGetSubsystem(IntPtr device);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_devtype")]
    private static extern unsafe void* UdevDeviceGetDevtype(IntPtr device);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_syspath")]
    private static extern unsafe void* UdevDeviceGetSyspath(IntPtr device);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_sysname")]
    private static extern unsafe void* UdevDeviceGetSysname(IntPtr device);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_sysnum")]
    private static extern unsafe void* UdevDeviceGetSysnum(IntPtr device);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_devnode")]
    private static extern unsafe void* UdevDeviceGetDevnode(IntPtr device);

    /// <summary>
    /// libudev reports 1 once udev has finished processing the device, and 0 otherwise.
    /// </summary>
    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_is_initialized")]
    private static extern Int32 UdevDeviceGetIsInitialized(IntPtr device);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_property_value")]
    private static extern unsafe void* UdevDeviceGetPropertyValue(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] String key);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_action")]
    private static extern unsafe void* UdevDeviceGetAction(IntPtr device);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_device_get_sysattr_value")]
    private static extern unsafe void* UdevDeviceGetSysattrValue(IntPtr device, [MarshalAs(UnmanagedType.LPStr)] String sysattr);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_list_entry_get_next")]
    private static extern IntPtr UdevListEntryGetNext(IntPtr listEntry);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_list_entry_get_name")]
    private static extern unsafe void* UdevListEntryGetName(IntPtr listEntry);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_monitor_new_from_netlink")]
    private static extern IntPtr 
      UdevMonitorNewFromNetlink(IntPtr udev, [MarshalAs(UnmanagedType.LPStr)] String name);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_monitor_enable_receiving")]
    private static extern Int32 UdevMonitorEnableReceiving(IntPtr monitor);

    [DllImport("libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_monitor_get_fd")]
    private static extern Int32 UdevMonitorGetFd(IntPtr monitor);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, EntryPoint = "udev_monitor_receive_device")]
    private static extern IntPtr UdevMonitorReceiveDevice(IntPtr monitor);

    [DllImport(
      "libudev.so.0", CharSet = CharSet.Unicode, 
      EntryPoint = "udev_monitor_filter_add_match_subsystem_devtype")]
    private static extern Int32 
      UdevMonitorFilterAddMatchSubsystemDevtype(IntPtr monitor, [MarshalAs(UnmanagedType.LPStr)] String subsystem, 
      [MarshalAs(UnmanagedType.LPStr)] String devtype);

    /// <summary>
    /// udev_unref only drops one reference, and the context is freed when the last one goes. Each
    /// CreateUdev needs exactly one matching ReleaseUdev, and the pointer is dead after that.
    /// </summary>
    public static void ReleaseUdev(IntPtr udev) {
        UdevNative.UdevUnref(udev);
    }

    /// <summary>
    /// Returns IntPtr.Zero when libudev cannot create a context; the other calls here expect a live
    /// context.
    /// </summary>
    public static IntPtr CreateUdev() {
        return UdevNative.UdevNew();
    }

    public static void ReleaseEnumerator(IntPtr enumerate) {
        UdevNative.UdevEnumerateUnref(enumerate);
    }

    public static IntPtr CreateEnumerator(IntPtr udev) {
        return UdevNative.UdevEnumerateNew(udev);
    }

    /// <summary>
    /// libudev applies these matches when ScanDevices runs, so they go before it. Like the scan, it
    /// returns 0 on success or a negative errno.
    /// </summary>
    public static Int32 AddSubsystemMatch(IntPtr enumerate, String subsystem) {
        return UdevNative.UdevEnumerateAddMatchSubsystem(enumerate, subsystem);
    }

    public static Int32 AddSysnameMatch(IntPtr enumerate, String sysname) {
        return UdevNative.UdevEnumerateAddMatchSysname(enumerate, sysname);
    }

    public static Int32 ScanDevices(IntPtr enumerate) {
        return UdevNative.UdevEnumerateScanDevices(enumerate);
    }

    /// <summary>
    /// Returns the first entry of the last scan, or IntPtr.Zero if nothing matched. Each entry's
    /// name is a syspath that DeviceFromSyspath can open, and entries stop being valid once
    /// ReleaseEnumerator frees the enumerator.
    /// </summary>
    public static IntPtr GetListEntry(IntPtr enumerate) {
        return UdevNative.UdevEnumerateGetListEntry(enumerate);
    }

    public static void ReleaseDevice(IntPtr device) {
        UdevNative.UdevDeviceUnref(device);
    }

    /// <summary>
    /// Returns a new device reference for ReleaseDevice, or IntPtr.Zero if the syspath names no
    /// device.
    /// </summary>
    public static IntPtr DeviceFromSyspath(IntPtr udev, String syspath) {
        return UdevNative.UdevDeviceNewFromSyspath(udev, syspath);
    }

    /// <summary>
    /// The parent belongs to the child device, so it must not go to ReleaseDevice and is valid only
    /// while the child lives. IntPtr.Zero means the device has no parent.
    /// </summary>
    public static IntPtr GetParentDevice(IntPtr device) {
        return UdevNative.UdevDeviceGetParent(device);
    }

    public static unsafe NativeUtf8String 
      GetSubsystem(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetSubsystem(device));
    }

    public static unsafe NativeUtf8String 
      GetDevType(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetDevtype(device));
    }

    public static unsafe NativeUtf8String 
      GetSyspath(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetSyspath(device));
    }

    public static unsafe NativeUtf8String 
      GetSysname(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetSysname(device));
    }

    public static unsafe NativeUtf8String 
      GetSysnum(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetSysnum(device));
    }

    public static unsafe NativeUtf8String 
      GetDevnode(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetDevnode(device));
    }

    public static Int32 IsInitialized(IntPtr device) {
        return UdevNative.UdevDeviceGetIsInitialized(device);
    }

    /// <summary>
    /// libudev returns a null pointer when the key or attribute is absent, and that pointer goes
    /// into FromPointer unchanged.
    /// </summary>
    public static unsafe NativeUtf8String 
      GetPropertyValue(IntPtr device, String key) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetPropertyValue(device, key));
    }

    /// <summary>
    /// Devices received from a monitor carry an action such as add or remove, while devices opened
    /// by syspath yield a null pointer here.
    /// </summary>
    public static unsafe NativeUtf8String 
      GetAction(IntPtr device) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetAction(device));
    }

    public static unsafe NativeUtf8String 
      GetSysattrValue(IntPtr device, String sysattr) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevDeviceGetSysattrValue(device, sysattr));
    }

    public static IntPtr GetNextListEntry(IntPtr listEntry) {
        return UdevNative.UdevListEntryGetNext(listEntry);
    }

    public static unsafe NativeUtf8String 
      GetListEntryName(IntPtr listEntry) {
        return NativeUtf8String.FromPointer(
            UdevNative.UdevListEntryGetName(listEntry));
    }

    /// <summary>
    /// The name picks the event source: "udev" gives events after udev rules have run, and "kernel"
    /// gives raw kernel events. IntPtr.Zero means the monitor could not be created.
    /// </summary>
    public static IntPtr CreateMonitor(IntPtr udev, String name) {
        return UdevNative.UdevMonitorNewFromNetlink(udev, name);
    }

    /// <summary>
    /// This call binds the socket and installs the filters added through AddSubsystemDevtypeFilter,
    /// so those filters go before it.
    /// </summary>
    public static Int32 EnableReceiving(IntPtr monitor) {
        return UdevNative.UdevMonitorEnableReceiving(monitor);
    }

    /// <summary>
    /// Once select reports this descriptor readable, ReceiveDevice has an event to return.
    /// </summary>
    public static Int32 GetMonitorFd(IntPtr monitor) {
        return UdevNative.UdevMonitorGetFd(monitor);
    }

    /// <summary>
    /// Each device returned is a new reference for ReleaseDevice; IntPtr.Zero means no event could
    /// be read.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr monitor) {
        return UdevNative.UdevMonitorReceiveDevice(monitor);
    }

    /// <summary>
    /// A null devtype is passed as a null pointer and matches every devtype in the subsystem.
    /// </summary>
    public static Int32 AddSubsystemDevtypeFilter(IntPtr monitor, String subsystem, String devtype) {
        return UdevNative.UdevMonitorFilterAddMatchSubsystemDevtype(monitor, subsystem, devtype);
    }
}
