internal static class IoctlRequests
{
	public struct DeviceInfo
	{
		public ushort VendorId;

		public short Flags;

		public ushort ProductId;

		public KeyRange XRange;

		public AxisRange YRange;

		public static int StructSize
		{
			get
			{
				if (!Rewired.Utils.SystemInfo.is64Bit)
				{
					return 44;
				}
				return 48;
			}
		}
	}

	public struct EventRecord
	{
		public DeviceHandles.HandlePair Header;

		public ushort Code;

		public ushort Length;

		public int Timestamp;
	}

	public struct IoctlPayload
	{
		public int Id;

		public int Index;

		public int Count;

		public int Offset;

		public int Capacity;

		public int Reserved;
	}

	public struct AxisRange
	{
		public ushort Minimum;

		public ushort Maximum;
	}

	public struct KeyRange
	{
		public ushort Start;

		public ushort End;
	}

	public static long EncodeInfoRequest(int length)
	{
		return NativeIoctl.BuildRequest(2u, 69, 24, length);
	}

	public static long EncodeAbsInfoRequest(int eventType, int length)
	{
		return NativeIoctl.BuildRequest(2u, 69, 32 + eventType, length);
	}

	public static long EncodeEffectRequest(int axis)
	{
		return NativeIoctl.BuildReadRequest(69, 64 + axis, System.Runtime.InteropServices.Marshal.SizeOf(typeof(IoctlPayload)));
	}

	public static long EncodeDeviceInfoRequest()
	{
		return NativeIoctl.BuildRequest(1u, 69, 128, DeviceInfo.StructSize);
	}

	public static long EncodeVersionRequest()
	{
		return NativeIoctl.BuildReadRequest(69, 132, 4);
	}
}
