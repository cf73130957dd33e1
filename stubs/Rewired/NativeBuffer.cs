// Stand-in for the input host's unmanaged buffer: real unmanaged memory, zeroed, freed on Dispose.
using System;
using System.Runtime.InteropServices;

namespace Rewired.Utils.Classes.Data
{
    /// <summary>
    /// Allocates Length bytes of unmanaged memory and zeroes them; every read, write and pointer
    /// offset is checked against Length, and Free zeroes the pointer, so Dispose and the finalizer
    /// release the memory once.
    /// </summary>
    public class NativeBuffer : IDisposable
    {
        private IntPtr pointer;

        public int Length { get; }

        public NativeBuffer(int length)
        {
            Length = length;
            pointer = Marshal.AllocHGlobal(length);
            Clear();
        }

        ~NativeBuffer() => Free();

        public byte this[int index]
        {
            get => Marshal.ReadByte(pointer, Check(index, 1));
            set => Marshal.WriteByte(pointer, Check(index, 1), value);
        }

        public IntPtr GetPointer(int offset) => pointer + Check(offset, 0);

        public void Clear()
        {
            unsafe { new Span<byte>((void*)pointer, Length).Clear(); }
        }

        public void Write(ushort value, int offset) => Marshal.WriteInt16(pointer, Check(offset, 2), (short)value);

        public void Write(short value, int offset) => Marshal.WriteInt16(pointer, Check(offset, 2), value);

        public void Write(int value, int offset) => Marshal.WriteInt32(pointer, Check(offset, 4), value);

        public short ReadShort(int offset) => Marshal.ReadInt16(pointer, Check(offset, 2));

        public static explicit operator IntPtr(NativeBuffer buffer) => buffer?.pointer ?? IntPtr.Zero;

        public void Dispose()
        {
            Free();
            GC.SuppressFinalize(this);
        }

        private void Free()
        {
            if (pointer == IntPtr.Zero) return;
            Marshal.FreeHGlobal(pointer);
            pointer = IntPtr.Zero;
        }

        private int Check(int offset, int size)
        {
            if (offset < 0 || offset + size > Length) throw new ArgumentOutOfRangeException(nameof(offset));
            return offset;
        }
    }
}
