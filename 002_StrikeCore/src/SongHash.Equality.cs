/*
 * Equality and hashing both read the first length bytes of checksum, so values that compare equal
 * also hash equal. other's buffer needs no fixed because other is a by-value parameter.
 */
using System;

public unsafe partial struct SongHash
{
	public static bool operator != (SongHash b1, SongHash b2)
	{
		return !b1.Equals(b2);
	}

	/// <summary>
	/// Equal when all 16 checksum bytes match.
	/// </summary>
	public bool Equals(SongHash other)
	{
		fixed(byte* ptr = checksum)
		{
			return new ReadOnlySpan<byte>(ptr, length).SequenceEqual(new ReadOnlySpan<byte>(other.checksum, length));
		}
	}

	public override int GetHashCode()
	{
		fixed(byte* ptr = checksum)
		{
			var hash = new HashCode();
			hash.AddBytes(new ReadOnlySpan<byte>(ptr, length));
			return hash.ToHashCode();
		}
	}
}
