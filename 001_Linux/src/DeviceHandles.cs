using System;
using Rewired.Utils.Classes.Data;

internal static class DeviceHandles {
    public struct HandlePair {
        public IntPtr First;
        public IntPtr Second;

        public static Int32 ByteSize {
            get {
                return IntPtr.Size * 2;
            }
        }
    }
}
