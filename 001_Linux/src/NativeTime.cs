/*
 * Two pointer-sized fields, seconds then microseconds. ByteSize is twice the pointer size, which
 * is 16 bytes with 8-byte pointers.
 */
using System;
using Rewired.Utils.Classes.Data;

internal static class NativeTime {
    public struct TimeValue {
        public IntPtr Seconds;
        public IntPtr Microseconds;

        public static Int32 ByteSize {
            get {
                return IntPtr.Size * 2;
            }
        }
    }
}
