/*
 * Stores a 16-byte checksum inline, set from an array or from the MD5 of data, and copied out to
 * arrays. Each copy pins the buffer so that Marshal.Copy gets a fixed address.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

public unsafe partial struct SongHash : IEquatable<SongHash>
{
	private const int length = 16;

	private fixed byte checksum[length];

	public static bool operator == (SongHash b1, SongHash b2)
	{
		return b1.Equals(b2);
	}

	public void SetData(byte[] src)
	{
		fixed(byte* ptr = checksum)
		{
			IntPtr dataPtr = (IntPtr)ptr;

			// Only the first 16 bytes of src are read. A shorter array makes Marshal.Copy throw.
			Marshal.Copy(src, 0, dataPtr, length);
		}
	}

	public byte[] ToArray()
	{
		byte[] bytes = new byte[length];
		fixed(byte* ptr = checksum)
		{
			Marshal.Copy((IntPtr)ptr, bytes, 0, length);
		}

		return bytes;
	}

	public void ComputeHash(byte[] data)
	{
		using(MD5 crypt = MD5.Create())
		{
			// MD5 always yields 16 bytes, which exactly fills the buffer.
			SetData(crypt.ComputeHash(data));
		}
	}

	public void CopyTo(byte[] dataOut, int startIndex)
	{
		// For example, 5 + 16 = 21 is more than a 20-byte array holds, so this throws.
		if((startIndex + length) > dataOut.Length)
		{
			throw new IndexOutOfRangeException("dataOut does not have enough space for data");
		}

		fixed(byte* ptr = checksum)
		{
			Marshal.Copy((IntPtr)ptr, dataOut, startIndex, length);
		}
	}

	public override bool Equals(object obj)
	{
		return obj is SongHash other && Equals(other);
	}
}
