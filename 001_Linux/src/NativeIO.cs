/*
 * Binds libc read and write over a descriptor and an unmanaged buffer of at least count bytes;
 * each returns a byte count or -1.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
internal static class NativeIO
{
  [DllImport("libc.so.6", EntryPoint = "read")]
  public static extern int ReadBytes(int fileDescriptor, IntPtr buffer, int count);

  [DllImport("libc.so.6", EntryPoint = "write")]
  public static extern int WriteBytes(int fileDescriptor, IntPtr buffer, int count);
}
