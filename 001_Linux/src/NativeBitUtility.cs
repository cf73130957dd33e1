/// <summary>
/// Tests bits in a native bitmask made of pointer-sized words, choosing 32- or 64-bit word access
/// from the process width.
/// </summary>
internal static class NativeBitUtility
{
	public static readonly int PointerSize;

	static NativeBitUtility()
	{
		PointerSize = (Rewired.Utils.SystemInfo.is64Bit ? 8 : 4);
	}

	public static int GetWordCount(int bitCount)
	{
		// Rounds up: with 64-bit words, 100 bits need (99 / 64) + 1 = 2 words, and 64 bits need 1.
		return (bitCount - 1) / (PointerSize * 8) + 1;
	}

	public static bool IsBitSet(int bit, System.IntPtr buffer)
	{
		if (Rewired.Utils.SystemInfo.is64Bit)
		{
			return IsBitSet64(bit, ref buffer);
		}
		return IsBitSet32(bit, ref buffer);
	}

	private unsafe static bool IsBitSet32(int bit, ref System.IntPtr buffer)
	{
		int* ptr = (int*)(void*)buffer;
		return (1L << bit % 32 & ptr[bit / 32]) != 0L;
	}

	private unsafe static bool IsBitSet64(int bit, ref System.IntPtr buffer)
	{
		long* ptr = (long*)(void*)buffer;
		return (1L << bit % 64 & ptr[bit / 64]) != 0L;
	}
}
