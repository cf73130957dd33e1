/*
 * Binds libc open, fcntl and close so callers can work with raw integer file descriptors.
 */
using System.Runtime.InteropServices;

#nullable disable
internal static class NativeFile
{
  /// <summary>
  /// Per POSIX, open returns a new descriptor or -1 on failure, and mode matters only when a file
  /// is created.
  /// </summary>
  [DllImport("libc.so.6", EntryPoint = "open")]
  public static extern int OpenFile([MarshalAs(UnmanagedType.LPStr)] string path, int flags, int mode);

  [DllImport("libc.so.6", EntryPoint = "fcntl")]
  public static extern int ControlFile(int fileDescriptor, int command, int argument);

  [DllImport("libc.so.6", EntryPoint = "close")]
  public static extern int CloseFile(int fileDescriptor);
}
