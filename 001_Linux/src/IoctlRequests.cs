/// <summary>
/// Holds managed mirrors of the native structures passed to ioctl. It also builds the request codes
/// that read key state, event bits, axis info and effect count, or upload a force-feedback effect,
/// each with type 69 and encoded through NativeIoctl.
/// </summary>
internal static class IoctlRequests
{
	public struct ForceFeedbackEffect
	{
		public ushort Type;

		public short Id;

		public ushort Direction;

		public TriggerInfo Trigger;

		public ReplayInfo Replay;

		public static int StructSize
		{
			get
			{
				if (!Rewired.Utils.SystemInfo.is64Bit)
				{
					// The upload request encodes this fixed size, 44 bytes in 32-bit processes and
					// 48 in 64-bit, rather than Marshal.SizeOf of this struct.
					return 44;
				}
				return 48;
			}
		}
	}

	public struct EventRecord
	{
		public NativeTime.TimeValue Time;

		public ushort Type;

		public ushort Code;

		public int Value;
	}

	public struct AbsInfo
	{
		public int Value;

		public int Minimum;

		public int Maximum;

		public int Fuzz;

		public int Flat;

		public int Resolution;
	}

	public struct ReplayInfo
	{
		public ushort Length;

		public ushort Delay;
	}

	public struct TriggerInfo
	{
		public ushort Button;

		public ushort Interval;
	}

	public static long EncodeKeyStateRequest(int length)
	{
		return NativeIoctl.BuildRequest(2u, 69, 24, length);
	}

	public static long EncodeEventBitsRequest(int eventType, int length)
	{
		// The request number is offset by the event type; for example, event type 3 gives number
		// 35.
		return NativeIoctl.BuildRequest(2u, 69, 32 + eventType, length);
	}

	public static long EncodeAbsInfoRequest(int code)
	{
		return NativeIoctl.BuildReadRequest(69, 64 + code, System.Runtime.InteropServices.Marshal.SizeOf(typeof(AbsInfo)));
	}

	public static long EncodeUploadEffectRequest()
	{
		return NativeIoctl.BuildRequest(1u, 69, 128, ForceFeedbackEffect.StructSize);
	}

	public static long EncodeEffectCountRequest()
	{
		return NativeIoctl.BuildReadRequest(69, 132, 4);
	}
}
