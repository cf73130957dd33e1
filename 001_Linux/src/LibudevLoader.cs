using System;

internal static class LibudevLoader {
    enum LibudevVariant {
        None = 0,
        Default = 1,
        Zero = 2,
        One = 3,
    }
    static readonly LibudevLoader.LibudevVariant variant;

    static LibudevLoader() {
        variant = LibudevLoader.LibudevVariant.None;
        try {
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
        Rewired.Logger.Log("Libudev was not found! This is a required dependency.");
    }

    public static void ReleaseLibraryHandle(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                LibUdevSoInterop.ReleaseContext(device);
                break;
            case LibudevVariant.Zero:
                UdevNative.ReleaseUdev(device);
                break;
            case LibudevVariant.One:
                LibUdevInterop.ReleaseContext(device);
                break;
        }

    }

    public static IntPtr GetLibraryHandle() {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.CreateContext();
            case LibudevVariant.Zero:
                return UdevNative.CreateUdev();
            case LibudevVariant.One:
                return LibUdevInterop.CreateContext();
        }

        return IntPtr.Zero;
    }

    public static void UnloadLibrary(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                LibUdevSoInterop.ReleaseEnumerator(monitor);
                break;
            case LibudevVariant.Zero:
                UdevNative.ReleaseEnumerator(monitor);
                break;
            case LibudevVariant.One:
                LibUdevInterop.ReleaseEnumerator(monitor);
                break;
        }

    }

    public static IntPtr GetDeviceParent(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.CreateEnumerator(monitor);
            case LibudevVariant.Zero:
                return UdevNative.CreateEnumerator(monitor);
            case LibudevVariant.One:
                return LibUdevInterop.CreateEnumerator(monitor);
        }

        return IntPtr.Zero;
    }

    public static int SetDeviceProperty(IntPtr device, string propertyName) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.AddSubsystemMatch(device, propertyName);
            case LibudevVariant.Zero:
                return UdevNative.AddSubsystemMatch(device, propertyName);
            case LibudevVariant.One:
                return LibUdevInterop.AddSubsystemMatch(device, propertyName);
        }

        return -1;
    }

    public static int SetSysattrValue(IntPtr device, string propertyName) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.AddSysnameMatch(device, propertyName);
            case LibudevVariant.Zero:
                return UdevNative.AddSysnameMatch(device, propertyName);
            case LibudevVariant.One:
                return LibUdevInterop.AddSysnameMatch(device, propertyName);
        }

        return -1;
    }

    public static int GetDeviceNumber(IntPtr enumerator) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.ScanDevices(enumerator);
            case LibudevVariant.Zero:
                return UdevNative.ScanDevices(enumerator);
            case LibudevVariant.One:
                return LibUdevInterop.ScanDevices(enumerator);
        }

        return -1;
    }

    public static IntPtr GetDeviceNode(IntPtr enumerator) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetListEntries(enumerator);
            case LibudevVariant.Zero:
                return UdevNative.GetListEntry(enumerator);
            case LibudevVariant.One:
                return LibUdevInterop.GetListEntries(enumerator);
        }

        return IntPtr.Zero;
    }

    public static void CloseEnumerator(IntPtr list_entry) {
        switch(variant) {
            case LibudevVariant.Default:
                LibUdevSoInterop.ReleaseDevice(list_entry);
                break;
            case LibudevVariant.Zero:
                UdevNative.ReleaseDevice(list_entry);
                break;
            case LibudevVariant.One:
                LibUdevInterop.ReleaseDevice(list_entry);
                break;
        }

    }

    public static IntPtr GetDeviceByName(IntPtr list_entry, string name) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.DeviceFromSyspath(list_entry, name);
            case LibudevVariant.Zero:
                return UdevNative.DeviceFromSyspath(list_entry, name);
            case LibudevVariant.One:
                return LibUdevInterop.DeviceFromSyspath(list_entry, name);
        }

        return IntPtr.Zero;
    }

    public static IntPtr GetNextDevice(IntPtr list_entry) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetParentDevice(list_entry);
            case LibudevVariant.Zero:
                return UdevNative.GetParentDevice(list_entry);
            case LibudevVariant.One:
                return LibUdevInterop.GetParentDevice(list_entry);
        }

        return IntPtr.Zero;
    }

    public static IntPtr FindDevice(IntPtr enumerate, string subsystem, string deviceType) {
        return FindDeviceCore(enumerate, subsystem, deviceType);
    }

    private static IntPtr FindDeviceCore(IntPtr enumerate, string subsystem, string deviceType) {
        if(enumerate == IntPtr.Zero)
            return IntPtr.Zero;
        if(string.IsNullOrEmpty(subsystem))
            throw new ArgumentNullException("subsystem cannot be blank.");
        try {

            for(IntPtr h = enumerate; (h = LibudevLoader.GetNextDevice(h)) != IntPtr.Zero;) {
                try {
                    var ss = NativeUtf8String.ToManagedString(LibudevLoader.GetSubsystemString(h));
                    if(string.IsNullOrEmpty(ss))
                        continue;
                    if(!subsystem.Equals(ss, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if(string.IsNullOrEmpty(deviceType))
                        return h;
                    else {
                        var dt = NativeUtf8String.ToManagedString(LibudevLoader.GetSysnameString(h));
                        if(!deviceType.Equals(dt, StringComparison.OrdinalIgnoreCase))
                            continue;
                        return h;
                    }
                } catch { }
            }
        } catch { }
        return IntPtr.Zero;
    }

    public static NativeUtf8String GetSubsystemString(IntPtr list_entry) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSubsystem(list_entry);
            case LibudevVariant.Zero:
                return UdevNative.GetSubsystem(list_entry);
            case LibudevVariant.One:
                return LibUdevInterop.GetSubsystem(list_entry);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetSysnameString(IntPtr device) {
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

    public static NativeUtf8String GetDevTypeString(IntPtr device) {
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

    public static NativeUtf8String GetDevnodeString(IntPtr device) {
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

    public static NativeUtf8String GetDriverString(IntPtr device) {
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

    public static NativeUtf8String GetActionString(IntPtr device) {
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

    public static int GetAttributeCount(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.IsInitialized(monitor);
            case LibudevVariant.Zero:
                return UdevNative.IsInitialized(monitor);
            case LibudevVariant.One:
                return LibUdevInterop.IsInitialized(monitor);
        }

        return -1;
    }

    public static NativeUtf8String GetSysattrString(IntPtr sysfs, string key) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetPropertyValue(sysfs, key);
            case LibudevVariant.Zero:
                return UdevNative.GetPropertyValue(sysfs, key);
            case LibudevVariant.One:
                return LibUdevInterop.GetPropertyValue(sysfs, key);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetPropertyString(IntPtr monitor) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetAction(monitor);
            case LibudevVariant.Zero:
                return UdevNative.GetAction(monitor);
            case LibudevVariant.One:
                return LibUdevInterop.GetAction(monitor);
        }

        return default(NativeUtf8String);
    }

    public static NativeUtf8String GetPropertyValue(IntPtr device, string key) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetSysattrValue(device, key);
            case LibudevVariant.Zero:
                return UdevNative.GetSysattrValue(device, key);
            case LibudevVariant.One:
                return LibUdevInterop.GetSysattrValue(device, key);
        }

        return default(NativeUtf8String);
    }

    public static IntPtr GetParentHandle(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetNextListEntry(device);
            case LibudevVariant.Zero:
                return UdevNative.GetNextListEntry(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetNextListEntry(device);
        }

        return IntPtr.Zero;
    }

    public static NativeUtf8String GetTagString(IntPtr device) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.GetListEntryName(device);
            case LibudevVariant.Zero:
                return UdevNative.GetListEntryName(device);
            case LibudevVariant.One:
                return LibUdevInterop.GetListEntryName(device);
        }

        return default(NativeUtf8String);
    }

    public static IntPtr GetLinkHandle(IntPtr device, string key) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.CreateMonitor(device, key);
            case LibudevVariant.Zero:
                return UdevNative.CreateMonitor(device, key);
            case LibudevVariant.One:
                return LibUdevInterop.CreateMonitor(device, key);
        }

        return IntPtr.Zero;
    }

    public static int GetMajorNumber(IntPtr monitor) {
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

    public static int GetMinorNumber(IntPtr monitor) {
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

    public static IntPtr GetSeqnumHandle(IntPtr enumerator) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.ReceiveDevice(enumerator);
            case LibudevVariant.Zero:
                return UdevNative.ReceiveDevice(enumerator);
            case LibudevVariant.One:
                return LibUdevInterop.ReceiveDevice(enumerator);
        }

        return IntPtr.Zero;
    }

    public static int SetTagValue(IntPtr monitor, string subsystem, string deviceType) {
        switch(variant) {
            case LibudevVariant.Default:
                return LibUdevSoInterop.AddMonitorFilter(monitor, subsystem, deviceType);
            case LibudevVariant.Zero:
                return UdevNative.AddSubsystemDevtypeFilter(monitor, subsystem, deviceType);
            case LibudevVariant.One:
                return LibUdevInterop.AddMonitorFilter(monitor, subsystem, deviceType);
        }

        return -1;
    }

}
