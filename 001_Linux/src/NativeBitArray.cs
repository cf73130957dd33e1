/*
 * Treats a native buffer as a fixed 1024-bit set stored as pointer-sized words, the same layout as
 * the descriptor sets that libc's select takes. The static constructor fixes the word size once,
 * and CreateBuffer sizes a buffer from it. SetBit and TestBit map a bit number to a word index and
 * a mask within that word, and ClearBuffer resets the buffer through its own Clear. For the bit
 * and clear operations, a null buffer or null pointer gives a no-op or a false result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

class NativeBitArray {
    private static readonly int BitsPerWord;
    private static readonly int WordCount;
    private static readonly int BytesPerWord;
    private static readonly bool Is64Bit;

    [DllImport("libc.so.6", EntryPoint = "select")]
    public static extern Int32 select(Int32 nfds, IntPtr readFds, IntPtr writeFds, IntPtr exceptFds, IntPtr timeout);

    /// <summary>
    /// With a PointerSize of 8 this gives 64 bits per word and 1024 / 64 = 16 words. With 4 it
    /// gives 32 bits and 32 words, so the set is 128 bytes either way.
    /// </summary>
    static NativeBitArray() {
        NativeBitArray.Is64Bit = (IntPtr.Size == 8);
        NativeBitArray.BytesPerWord = 
          NativeBitUtility.PointerSize;
        NativeBitArray.BitsPerWord = 
          8 * NativeBitArray.BytesPerWord;
        NativeBitArray.WordCount = 
          1024 / NativeBitArray.BitsPerWord;
    }

    public static Rewired.Utils.Classes.Data.NativeBuffer CreateBuffer() {
        // Is64Bit comes from IntPtr.Size, not BytesPerWord. The byte count is 16 * 8 or 32 * 4 =
        // 128 only when the two agree on word size.
        if (!NativeBitArray.Is64Bit) {
          return new Rewired.Utils.Classes.Data.NativeBuffer(
              NativeBitArray.WordCount * 4);
        } else {
          return new Rewired.Utils.Classes.Data.NativeBuffer(
              NativeBitArray.WordCount * 8);
        }
    }

    /// <summary>
    /// With 64-bit words, bit 70 lands in word 1 with mask 1 &lt;&lt; 6; with 32-bit words it lands
    /// in word 2, also with 1 &lt;&lt; 6. Callers must keep bit within 0..1023, because nothing
    /// here checks the range or negative values.
    /// </summary>
    private static Int32 WordIndex(Int32 bit) {
        return bit / NativeBitArray.BitsPerWord;
    }

    private static Int32 BitMask32(Int32 bit) {
        return 1 << (bit % NativeBitArray.BitsPerWord);
    }

    private static Int64 BitMask64(Int32 bit) {
        return ((Int64) 1) << (bit % NativeBitArray.BitsPerWord);
    }

    /// <summary>
    /// The pointer for offset 0 is read as the first word, so the word width picked here must match
    /// the size CreateBuffer allocated.
    /// </summary>
    public static unsafe void SetBit(Int32 bit,
        Rewired.Utils.Classes.Data.NativeBuffer buffer) {
        if (object.ReferenceEquals(buffer, null)) {
          return;
        }

        if (NativeBitArray.Is64Bit) {
          NativeBitArray.SetBit64(bit, (Int64*) ((IntPtr) 
            buffer.GetPointer((Int32) 0)));
        } else {
          NativeBitArray.SetBit32(bit, (Int32*) ((IntPtr) 
            buffer.GetPointer((Int32) 0)));
        }
    }

    private static unsafe void SetBit32(Int32 bit, Int32* words) {
        if (words == (Int32*) 0) {
          return;
        }

        // Or-ing leaves the other bits of the word untouched, so setting the same bit twice has no
        // further effect.
        Int32* word = words + NativeBitArray.WordIndex(bit);
        *word = *word | NativeBitArray.BitMask32(bit);
    }

    private static unsafe void SetBit64(Int32 bit, Int64* words) {
        if (words == (Int64*) 0) {
          return;
        }

        Int64* word = words + NativeBitArray.WordIndex(bit);
        *word = *word | NativeBitArray.BitMask64(bit);
    }

    /// <summary>
    /// Returns false both for a null buffer and for an unset bit, so the result alone can't tell
    /// these apart.
    /// </summary>
    public static unsafe Boolean TestBit(Int32 bit,
        Rewired.Utils.Classes.Data.NativeBuffer buffer) {
        if (object.ReferenceEquals(buffer, null)) {
          return false;
        }

        if (NativeBitArray.Is64Bit) {
          return NativeBitArray.TestBit64(bit, (Int64*) ((IntPtr) 
            buffer.GetPointer((Int32) 0)));
        } else {
          return NativeBitArray.TestBit32(bit, (Int32*) ((IntPtr) 
            buffer.GetPointer((Int32) 0)));
        }
    }

    private static unsafe Boolean TestBit32(Int32 bit, Int32* words) {
        if (words == (Int32*) 0) {
          return false;
        }

        return ((words[NativeBitArray.WordIndex(bit)]) & 
          NativeBitArray.BitMask32(bit)) != 0;
    }

    private static unsafe Boolean TestBit64(Int32 bit, Int64* words) {
        if (words == (Int64*) 0) {
          return false;
        }

        return ((words[NativeBitArray.WordIndex(bit)]) & 
          NativeBitArray.BitMask64(bit)) != (Int64) 0;
    }

    public static void ClearBuffer(
        Rewired.Utils.Classes.Data.NativeBuffer buffer) {
        if (object.ReferenceEquals(buffer, null)) {
          return;
        }

        buffer.Clear();
    }
}
