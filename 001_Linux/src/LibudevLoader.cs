/*
 * Picks one of three udev binding classes when the type is first used, then sends every udev call
 * to that binding through a per-method switch on the stored choice. The static constructor probes
 * the bindings in a fixed order and keeps the first one whose create and release calls run without
 * throwing. The handles chain from call to call: the context from CreateContext feeds
 * CreateEnumerator, DeviceFromSyspath and CreateMonitor, and the enumerator and monitor handles
 * feed the calls that take them. If no binding loads, the choice stays None and every wrapper
 * returns a neutral value instead of calling native code.
 */
using System;

internal static class LibudevLoader {
    /// <summary>
    /// Each member names a binding class by how it is dispatched below: Default goes to
    /// LibUdevSoInterop, One to LibUdevInterop and Zero to UdevNative. None means no binding was
    /// usable. Adding a member means adding a case to every switch in this class.
    /// </summary>
    enum LibudevVariant {
        None = 0,
        Default = 1,
        Zero = 2,
        One = 3,
    }
    /// <summary>
    /// Written only by the static constructor, so it is fixed for the life of the process and every
    /// wrapper reads the same value.
    /// </summary>
    static readonly LibudevLoader.LibudevVariant variant;

    /// <summary>
    /// The probe order is LibUdevSoInterop, then LibUdevInterop, then UdevNative, and the first
    /// probe that does not throw wins. A probe counts as a success even when the context it creates
    /// is IntPtr.Zero, because only an exception moves on to the next binding.
    /// </summary>
    static LibudevLoader() {
        variant = LibudevLoader.LibudevVariant.None;
        try {
            // The probe context is released straight away and is used for nothing else, so callers
            // must still create their own context with CreateContext.
            IntPtr soContext = LibUdevSoInterop.CreateContext();
            if (soContext != IntPtr.Zero) {
                LibUdevSoInterop.ReleaseContext(soContext);
            }
            variant = LibudevVariant.Default;
            return;
        } catch { }
        try {
            IntPtr interopContext = LibUdevInterop.CreateContext();
            if (interopContext != IntPtr.Zero) {
                LibUdevInterop.ReleaseContext(interopContext);
            }
            variant = LibudevVariant.One;
            return;
        } catch { }
        try {
            IntPtr nativeContext = UdevNative.CreateUdev();
            if (nativeContext != IntPtr.Zero) {
                UdevNative.ReleaseUdev(nativeContext);
            }
            variant = LibudevVariant.Zero;
            return;
        } catch { }
        // When this line is reached, variant is still None, and the constructor finishes normally
        // instead of throwing.
        Rewired.Logger.Log("Libudev was not found! This is a required dependency.");
    }

    /// <summary>
    /// When variant is None, this does nothing, so a handle passed in is left as it is.
    /// </summary>
    public static void ReleaseContext(IntPtr udev) {
        switch(variant) {
            case LibudevVariant.Default:
                LibUdevSoInterop.ReleaseContext(udev);
                break;
            case LibudevVariant.Zero:
                UdevNative.ReleaseUdev(udev);
                break;
            case LibudevVariant.One:
                LibUdevInterop.ReleaseContext(udev);
                break;
        }

    }

    /// <summary>
    /// Callers should check for IntPtr.Zero. It comes back when no binding was found, and it can
    /// also come back from a binding that passed the probe.
    /// </summary>
    public static IntPtr CreateContext() {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.CreateContext();
            case LibudevVariant.Zero:
                return UdevNative.CreateUdev();
            case LibudevVariant.One:
                return LibUdevInterop.CreateContext();
        }

        // This is reached only when variant is None, because every other member has a case that
        // returns above.
        return IntPtr.Zero;
    }

    public static void ReleaseEnumerator(IntPtr enumerate) {
        switch(variant) {
            case LibudevVariant.Default:
                LibUdevSoInterop.ReleaseEnumerator(enumerate);
                break;
            case LibudevVariant.Zero:
                UdevNative.ReleaseEnumerator(enumerate);
                break;
            case LibudevVariant.One:
                LibUdevInterop.ReleaseEnumerator(enumerate);
                break;
        }

    }

    public static IntPtr CreateEnumerator(IntPtr udev) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.CreateEnumerator(udev);
            case LibudevVariant.Zero:
                return UdevNative.CreateEnumerator(udev);
            case LibudevVariant.One:
                return LibUdevInterop.CreateEnumerator(udev);
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// It returns -1 when no binding was found. Otherwise it returns the binding's own status code
    /// unchanged.
    /// </summary>
    public static int AddSubsystemMatch(IntPtr enumerate, string subsystem) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.AddSubsystemMatch(enumerate, subsystem);
            case LibudevVariant.Zero:
                return UdevNative.AddSubsystemMatch(enumerate, subsystem);
            case LibudevVariant.One:
                return LibUdevInterop.AddSubsystemMatch(enumerate, subsystem);
        }

        return -1;
    }

    public static int AddSysnameMatch(IntPtr enumerate, string sysname) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.AddSysnameMatch(enumerate, sysname);
            case LibudevVariant.Zero:
                return UdevNative.AddSysnameMatch(enumerate, sysname);
            case LibudevVariant.One:
                return LibUdevInterop.AddSysnameMatch(enumerate, sysname);
        }

        return -1;
    }

    public static int ScanDevices(IntPtr enumerate) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.ScanDevices(enumerate);
            case LibudevVariant.Zero:
                return UdevNative.ScanDevices(enumerate);
            case LibudevVariant.One:
                return LibUdevInterop.ScanDevices(enumerate);
        }

        return -1;
    }

    /// <summary>
    /// The Zero case calls a method named GetListEntry, in the singular, while the other two
    /// bindings use GetListEntries. Keep that mapping if the switch is edited.
    /// </summary>
    public static IntPtr GetListEntries(IntPtr enumerate) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetListEntries(enumerate);
            case LibudevVariant.Zero:
                return UdevNative.GetListEntry(enumerate);
            case LibudevVariant.One:
                return LibUdevInterop.GetListEntries(enumerate);
        }

        return IntPtr.Zero;
    }

    public static void ReleaseDevice(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                LibUdevSoInterop.ReleaseDevice(device);
                break;
            case LibudevVariant.Zero:
                UdevNative.ReleaseDevice(device);
                break;
            case LibudevVariant.One:
                LibUdevInterop.ReleaseDevice(device);
                break;
        }

    }

    public static IntPtr DeviceFromSyspath(IntPtr udev, string syspath) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.DeviceFromSyspath(udev, syspath);
            case LibudevVariant.Zero:
                return UdevNative.DeviceFromSyspath(udev, syspath);
            case LibudevVariant.One:
                return LibUdevInterop.DeviceFromSyspath(udev, syspath);
        }

        return IntPtr.Zero;
    }

    public static IntPtr GetParentDevice(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetParentDevice(device);
            case LibudevVariant.Zero:
                return UdevNative.GetParentDevice(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetParentDevice(device);
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// A public pass-through to the private search, so the search can change without touching
    /// callers.
    /// </summary>
    public static IntPtr GetParentWithSubsystemDevtype(IntPtr device, string subsystem, string devtype) {
        return FindParentWithSubsystemDevtype(device, subsystem, devtype);
    }

    /// <summary>
    /// The walk starts at the device's parent and never tests the device itself. Example: a device
    /// whose parent A has subsystem "usb" and devtype "usb_interface", and whose grandparent B has
    /// "usb" and "usb_device". A request for ("USB", "usb_device") skips A because its devtype
    /// differs, then returns B because both comparisons ignore case.
    /// </summary>
    private static IntPtr FindParentWithSubsystemDevtype(IntPtr device, string subsystem, string devtype) {
        // A zero device returns zero before the subsystem is checked, so a blank subsystem with a
        // zero device does not throw.
        if(device == IntPtr.Zero)
            return IntPtr.Zero;
        // This check is outside both try blocks, so it is the one failure this method lets escape
        // to the caller.
        if(string.IsNullOrEmpty(subsystem))
            throw new ArgumentNullException("subsystem cannot be blank.");
        try {

            // The assignment inside the loop condition moves h up one level before each pass. The
            // loop ends when GetParentDevice returns IntPtr.Zero, which covers reaching the root
            // and having no binding loaded.
            for(IntPtr h = device; (h = LibudevLoader.GetParentDevice(h)) != IntPtr.Zero;) {
                try {
                    // A parent with no subsystem is skipped, not treated as a match.
                    var ss = NativeUtf8String.ToManagedString(LibudevLoader.GetSubsystem(h));
                    if(string.IsNullOrEmpty(ss))
                        continue;
                    if(!subsystem.Equals(ss, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // A null or empty devtype matches any devtype, so the first parent with the
                    // right subsystem is returned.
                    if(string.IsNullOrEmpty(devtype))
                        return h;
                    else {
                        var dt = NativeUtf8String.ToManagedString(LibudevLoader.GetDevtype(h));
                        if(!devtype.Equals(dt, StringComparison.OrdinalIgnoreCase))
                            continue;
                        return h;
                    }
                } catch { }
            }
        } catch { }
        // Zero means no matching parent was found, the walk failed, or no binding was loaded.
        return IntPtr.Zero;
    }

    public static NativeUtf8String GetSubsystem(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSubsystem(device);
            case LibudevVariant.Zero:
                return UdevNative.GetSubsystem(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetSubsystem(device);
        }

        // The string getters return default(NativeUtf8String) when no binding was found. Code that
        // converts the result with NativeUtf8String.ToManagedString, as the parent search does,
        // gets whatever that method gives for a default value.
        return default(NativeUtf8String);
    }

    /// <summary>
    /// The Zero case calls GetDevType, spelled with a capital T, which differs from the other two
    /// bindings.
    /// </summary>
    public static NativeUtf8String GetDevtype(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetDevtype(device);
            case LibudevVariant.Zero:
                return UdevNative.GetDevType(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetDevtype(device);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetSyspath(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSyspath(device);
            case LibudevVariant.Zero:
                return UdevNative.GetSyspath(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetSyspath(device);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetSysname(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSysname(device);
            case LibudevVariant.Zero:
                return UdevNative.GetSysname(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetSysname(device);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetSysnum(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSysnum(device);
            case LibudevVariant.Zero:
                return UdevNative.GetSysnum(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetSysnum(device);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetDevnode(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetDevnode(device);
            case LibudevVariant.Zero:
                return UdevNative.GetDevnode(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetDevnode(device);
        }

        return default(NativeUtf8String);
    }

    /// <summary>
    /// It returns -1 when no binding was found. That is a value distinct from the 0 or 1 a binding
    /// returns.
    /// </summary>
    public static int IsInitialized(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.IsInitialized(device);
            case LibudevVariant.Zero:
                return UdevNative.IsInitialized(device);
            case LibudevVariant.One:
                return LibUdevInterop.IsInitialized(device);
        }

        return -1;
    }

    /// <summary>
    /// The key goes to the binding exactly as given. No case folding or null check happens here.
    /// </summary>
    public static NativeUtf8String GetPropertyValue(IntPtr device, string key) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetPropertyValue(device, key);
            case LibudevVariant.Zero:
                return UdevNative.GetPropertyValue(device, key);
            case LibudevVariant.One:
                return LibUdevInterop.GetPropertyValue(device, key);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetAction(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetAction(device);
            case LibudevVariant.Zero:
                return UdevNative.GetAction(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetAction(device);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetSysattrValue(IntPtr device, string sysattr) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSysattrValue(device, sysattr);
            case LibudevVariant.Zero:
                return UdevNative.GetSysattrValue(device, sysattr);
            case LibudevVariant.One:
                return LibUdevInterop.GetSysattrValue(device, sysattr);
        }

        return default(NativeUtf8String);
    }

    /// <summary>
    /// Iteration starts from GetListEntries and follows this call until it returns IntPtr.Zero.
    /// With no binding loaded, the first call already returns zero, so the walk is empty.
    /// </summary>
    public static IntPtr GetNextListEntry(IntPtr entry) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetNextListEntry(entry);
            case LibudevVariant.Zero:
                return UdevNative.GetNextListEntry(entry);
            case LibudevVariant.One:
                return LibUdevInterop.GetNextListEntry(entry);
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// The entry handle must come from GetListEntries or from GetNextListEntry of the same binding.
    /// </summary>
    public static NativeUtf8String GetListEntryName(IntPtr entry) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetListEntryName(entry);
            case LibudevVariant.Zero:
                return UdevNative.GetListEntryName(entry);
            case LibudevVariant.One:
                return LibUdevInterop.GetListEntryName(entry);
        }

        return default(NativeUtf8String);
    }

    /// <summary>
    /// The context must come from CreateContext, so the monitor and the context belong to the same
    /// binding.
    /// </summary>
    public static IntPtr CreateMonitor(IntPtr udev, string name) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.CreateMonitor(udev, name);
            case LibudevVariant.Zero:
                return UdevNative.CreateMonitor(udev, name);
            case LibudevVariant.One:
                return LibUdevInterop.CreateMonitor(udev, name);
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// It returns -1 when no binding was found. Otherwise it returns the binding's own status code
    /// unchanged.
    /// </summary>
    public static int EnableReceiving(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.EnableReceiving(monitor);
            case LibudevVariant.Zero:
                return UdevNative.EnableReceiving(monitor);
            case LibudevVariant.One:
                return LibUdevInterop.EnableReceiving(monitor);
        }

        return -1;
    }

    /// <summary>
    /// The -1 fallback is never a valid file descriptor, so callers can test for it before polling.
    /// </summary>
    public static int GetMonitorFd(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetMonitorFd(monitor);
            case LibudevVariant.Zero:
                return UdevNative.GetMonitorFd(monitor);
            case LibudevVariant.One:
                return LibUdevInterop.GetMonitorFd(monitor);
        }

        return -1;
    }

    /// <summary>
    /// The monitor should first have its filters added and receiving enabled through the wrappers
    /// above. The call returns IntPtr.Zero when no binding is loaded.
    /// </summary>
    public static IntPtr ReceiveDevice(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.ReceiveDevice(monitor);
            case LibudevVariant.Zero:
                return UdevNative.ReceiveDevice(monitor);
            case LibudevVariant.One:
                return LibUdevInterop.ReceiveDevice(monitor);
        }

        return IntPtr.Zero;
    }

    public static int AddMonitorFilter(IntPtr monitor, string subsystem, string devtype) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.AddMonitorFilter(monitor, subsystem, devtype);
            case LibudevVariant.Zero:
                // UdevNative names this method AddSubsystemDevtypeFilter, while the other two
                // bindings call it AddMonitorFilter.
                return UdevNative.AddSubsystemDevtypeFilter(monitor, subsystem, devtype);
            case LibudevVariant.One:
                return LibUdevInterop.AddMonitorFilter(monitor, subsystem, devtype);
        }

        // This is the same -1 fallback that the other int-returning wrappers use when variant is
        // None.
        return -1;
    }

}
