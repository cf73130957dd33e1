/*
 * Converts a pointer to zero-terminated UTF-8 bytes into a managed string, returning empty for
 * null or empty input. Bytes are copied into one shared static buffer under a lock, then decoded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

internal struct NativeUtf8String
{
	public unsafe NativeUtf8String(void* pointer)
	{
		this.pointer = pointer;
	}

	[SpecialName]
	public unsafe static NativeUtf8String FromPointer(void* pointer)
	{
		return new NativeUtf8String(pointer);
	}

	[SpecialName]
	public static string ToManagedString(NativeUtf8String value)
	{
		return value.ToString();
	}

	public override unsafe string ToString()
	{
		if (this.pointer == null)
		{
			return string.Empty;
		}
		return NativeUtf8String.ReadUtf8(this.pointer);
	}

	private unsafe static string ReadUtf8(void* pointer)
	{
		if (pointer == null)
		{
			return string.Empty;
		}
		byte* ptr = (byte*)pointer;
		int i;
		// Counts bytes up to the zero terminator, which is left out of the length.
		for (i = 0; ptr[i] != 0; i++)
		{
		}
		if (i == 0)
		{
			return string.Empty;
		}
		string @string;
		// The lock keeps concurrent callers from overwriting or replacing the shared buffer
		// mid-decode.
		lock (NativeUtf8String.bufferLock)
		{
			if (NativeUtf8String.buffer.Length < i)
			{
				NativeUtf8String.GrowBuffer(i);
			}
			Marshal.Copy(new IntPtr(pointer), NativeUtf8String.buffer, 0, i);
			@string = Encoding.UTF8.GetString(NativeUtf8String.buffer, 0, i);
		}
		return @string;
	}

	private static void GrowBuffer(int minimumLength)
	{
		int i;
		// Grows in steps of 100 from the current size; for example, 255 with 400 needed becomes
		// 455.
		for (i = NativeUtf8String.buffer.Length; i < minimumLength; i += 100)
		{
		}
		NativeUtf8String.buffer = new byte[i];
	}

	private unsafe void* pointer;

	private static byte[] buffer = new byte[255];

	private static readonly object bufferLock = new object();
}
