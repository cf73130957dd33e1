/// <summary>
/// Wraps libc's ioctl, passing a 64- or 32-bit request argument according to the process width, and
/// packs request codes from direction, type, number and size.
/// </summary>
internal class NativeIoctl
{
	[System.Runtime.InteropServices.DllImport("libc.so.6", EntryPoint = "ioctl")]
	private static extern int Ioctl64(int fd, ulong request, System.IntPtr data);

	[System.Runtime.InteropServices.DllImport("libc.so.6", EntryPoint = "ioctl")]
	private static extern int Ioctl64(int fd, ulong request, out long result);

	[System.Runtime.InteropServices.DllImport("libc.so.6", EntryPoint = "ioctl")]
	private static extern int Ioctl32(int fd, uint request, System.IntPtr data);

	[System.Runtime.InteropServices.DllImport("libc.so.6", EntryPoint = "ioctl")]
	private static extern int Ioctl32(int fd, uint request, out long result);

	public static int InvokeIoctl(int fd, ulong request, System.IntPtr data)
	{
		if (Rewired.Utils.SystemInfo.is64Bit)
		{
			return Ioctl64(fd, request, data);
		}
		// On 32-bit processes the request is cut to uint, which holds every code BuildRequest
		// produces.
		return Ioctl32(fd, (uint)request, data);
	}

	public static int InvokeIoctl(int fd, ulong request, out long result)
	{
		if (Rewired.Utils.SystemInfo.is64Bit)
		{
			return Ioctl64(fd, request, out result);
		}
		return Ioctl32(fd, (uint)request, out result);
	}

	public static uint BuildRequest(uint direction, byte type, int number, int size)
	{
		// Puts direction in bits 30-31, size from bit 16, type in bits 8-15 and number in the low
		// bits, with no masking. For example, direction 2, type 69, number 24 and size 8 give
		// 0x80084518.
		return (uint)((long)(direction << 30) | (type << 8) | number | (size << 16));
	}

	public static uint BuildReadRequest(byte type, int number, int size)
	{
		return BuildRequest(2u, type, number, size);
	}
}
