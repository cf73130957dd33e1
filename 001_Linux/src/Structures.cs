using System;
using System.Runtime.InteropServices;
using Rewired.Utils.Classes.Data;

internal class AxisRange
{
    public int currentIndex;
    public float weight;
    public int previousIndex = int.MinValue;
    public int previousCount = int.MinValue;

    public AxisRange(int previousIndex, int previousCount, int currentIndex, float weight)
    {
        this.previousIndex = previousIndex;
        this.previousCount = previousCount;
        this.currentIndex = currentIndex;
        this.weight = weight;
    }

    public int Minimum => previousIndex;
    public int Maximum => previousCount;
    public int Zero => currentIndex;
    public float Timeout => weight;
}

internal class AxisRangeSettings
{
    public int kind;
    public int flags;
    public int count;
    public int offset;
    public int length;
    public int capacity;

    public int DefaultValue => kind;
    public int Minimum => flags;
    public int Maximum => count;
    public int Fuzz => offset;
    public int Flat => length;
    public int Resolution => capacity;

    public AxisRangeSettings() { }

    public AxisRangeSettings(IntPtr pointer)
    {
        ReadFrom(pointer);
    }

    /// <summary>
    /// Reads six consecutive 32-bit ints at offsets 0 to 20. pointer must reference at least 24
    /// readable bytes.
    /// </summary>
    public void ReadFrom(IntPtr pointer)
    {
        kind = Marshal.ReadInt32(pointer);
        flags = Marshal.ReadInt32(pointer, 4);
        count = Marshal.ReadInt32(pointer, 8);
        offset = Marshal.ReadInt32(pointer, 12);
        length = Marshal.ReadInt32(pointer, 16);
        capacity = Marshal.ReadInt32(pointer, 20);
    }
}

internal class InputReadState
{
    private AxisRangeSettings settings;

    private IntPtr buffer;

    public IntPtr Pointer => buffer;

    public int Kind => settings.kind;

    public int Flags => settings.flags;

    public int Count => settings.count;

    public int Length => settings.length;

    public int Value => Kind;

    /// <summary>
    /// The state itself: its implicit conversions give the buffer or the settings.
    /// </summary>
    public static InputReadState GetPointer(InputReadState state) => state;

    /// <summary>
    /// A null state converts to IntPtr.Zero.
    /// </summary>
    public static implicit operator IntPtr(InputReadState state)
    {
        if (state == null)
        {
            return IntPtr.Zero;
        }
        return state.Pointer;
    }

    public static implicit operator AxisRangeSettings(InputReadState state)
    {
        if (state == null)
        {
            return null;
        }
        return state.settings;
    }

    public InputReadState()
    {
        // 24 bytes, matching the six ints that ReadFrom reads. Only the finalizer frees this
        // buffer.
        buffer = Marshal.AllocHGlobal(24);
        settings = new AxisRangeSettings();
    }

    ~InputReadState()
    {
        if (buffer != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// Kind, Flags, Count and Length reflect the buffer only as of the last Refresh.
    /// </summary>
    public void Refresh()
    {
        settings.ReadFrom(buffer);
    }
}

internal struct UdevEvent
{
    public string devnode;

    public string subsystem;

    public string devtype;

    public string action;

    public UdevEvent(string devnode, string subsystem, string devtype, string action)
    {
        this.devnode = devnode;
        this.subsystem = subsystem;
        this.devtype = devtype;
        this.action = action;
    }
}

internal class OutputReport : NativeBuffer
{
    /// <summary>
    /// Size is at byte 0 and Code at byte 2. RumbleState adds VendorId at 16 and ProductId at 18,
    /// so DeviceInfo.StructSize must be at least 20.
    /// </summary>
    public ushort Size { set { Write(value, 0); } }

    public short Code { get { return ReadShort(2); } set { Write(value, 2); } }

    public short EffectId => Code;

    public OutputReport() : base(IoctlRequests.DeviceInfo.StructSize)
    {
    }
}

internal class RumbleState : OutputReport
{
    public ushort ProductId { set { Write(value, 18); } }

    public ushort VendorId { set { Write(value, 16); } }

    public ushort StrongMagnitude { set { VendorId = value; } }

    public ushort WeakMagnitude { set { ProductId = value; } }

    public RumbleState()
    {
        // Written after the base constructor has allocated the buffer.
        Size = 80;
        Code = -1;
    }
}
