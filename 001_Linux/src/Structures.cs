/*
 * Types for moving device data through unmanaged memory. AxisRange holds a fixed range, zero point
 * and timeout. AxisRangeSettings reads six consecutive 32-bit integers from a pointer.
 * InputReadState owns a 24-byte unmanaged buffer of that exact size, copies it into its settings
 * on Refresh and frees it in its finalizer. UdevEvent carries four strings describing one device
 * event. OutputReport and RumbleState write force feedback fields at fixed byte offsets into a
 * NativeBuffer sized by the effect structure.
 */
using System;
using System.Runtime.InteropServices;
using Rewired.Utils.Classes.Data;

internal class AxisRange
{
    public int zero;
    public float timeout;
    /// <summary>
    /// Both bounds start at int.MinValue, but the only constructor overwrites them.
    /// </summary>
    public int minimum = int.MinValue;
    public int maximum = int.MinValue;

    public AxisRange(int minimum, int maximum, int zero, float timeout)
    {
        this.minimum = minimum;
        this.maximum = maximum;
        this.zero = zero;
        this.timeout = timeout;
    }

    public int Minimum => minimum;
    public int Maximum => maximum;
    public int Zero => zero;
    public float Timeout => timeout;
}

internal class AxisRangeSettings
{
    public int value;
    public int minimum;
    public int maximum;
    public int fuzz;
    public int flat;
    public int resolution;

    public int DefaultValue => value;
    public int Minimum => minimum;
    public int Maximum => maximum;
    public int Fuzz => fuzz;
    public int Flat => flat;
    public int Resolution => resolution;

    public AxisRangeSettings() { }

    public AxisRangeSettings(IntPtr pointer)
    {
        ReadFrom(pointer);
    }

    public void ReadFrom(IntPtr pointer)
    {
        // Reads offsets 0 through 20 in steps of 4, so the pointer must reference at least 24
        // readable bytes.
        value = Marshal.ReadInt32(pointer);
        minimum = Marshal.ReadInt32(pointer, 4);
        maximum = Marshal.ReadInt32(pointer, 8);
        fuzz = Marshal.ReadInt32(pointer, 12);
        flat = Marshal.ReadInt32(pointer, 16);
        resolution = Marshal.ReadInt32(pointer, 20);
    }
}

internal class InputReadState
{
    private AxisRangeSettings settings;

    /// <summary>
    /// Allocated by the constructor and freed only by the finalizer, so its lifetime follows
    /// garbage collection of this object.
    /// </summary>
    private IntPtr buffer;

    public IntPtr Pointer => buffer;

    public int DefaultValue => settings.value;

    public int Minimum => settings.minimum;

    public int Maximum => settings.maximum;

    public int Flat => settings.flat;

    /// <summary>
    /// Returns the same value as DefaultValue: the first integer read from the buffer.
    /// </summary>
    public int Value => DefaultValue;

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
        // 24 bytes fit the six integers that ReadFrom reads. AllocHGlobal does not zero memory, so
        // Refresh is meaningful only after the buffer has been filled.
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
    /// The settings keep their previous values until this is called.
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
    /// Type is at byte 0 and Id at byte 2. RumbleState adds the strong magnitude at 16 and the weak
    /// one at 18, so ForceFeedbackEffect.StructSize must be at least 20.
    /// </summary>
    public ushort Type { set { Write(value, 0); } }

    public short Id { get { return ReadShort(2); } set { Write(value, 2); } }

    public short EffectId => Id;

    /// <summary>
    /// The buffer size comes from the effect structure, which must cover offsets up to 20 for
    /// RumbleState.
    /// </summary>
    public OutputReport() : base(IoctlRequests.ForceFeedbackEffect.StructSize)
    {
    }
}

internal class RumbleState : OutputReport
{
    public ushort StrongMagnitude { set { Write(value, 16); } }

    public ushort WeakMagnitude { set { Write(value, 18); } }

    public RumbleState()
    {
        Type = 80;
        // Id starts at -1, so EffectId reads -1 until another id is written at byte 2.
        Id = -1;
    }
}
