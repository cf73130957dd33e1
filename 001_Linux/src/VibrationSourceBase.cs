/*
 * Opens a joystick's device node and presents its device record as an IController, leaving input
 * and vibration to subclasses. The base constructor opens the node read-only and fills the
 * record's force-feedback capabilities through ioctls. It then tries to reopen the node read-write
 * and calls OnInitialize last, but only if the first open succeeded. The handle and its access
 * mode are shared state that only TryAcquire and Release change. DeviceInfo carries the identity
 * that IsSameDevice compares, and AxisState with AbsoluteAxisRange turns raw axis readings into
 * values from -1 to 1.
 */
using System;

internal abstract partial class VibrationSourceBase : IDisposable, IController
{
    private readonly DeviceInfo deviceInfo;
    /// <summary>
    /// Mode the current handle was opened with. Release resets it to Read whenever it closes the
    /// handle, so it carries no meaning while there is no handle.
    /// </summary>
    private AccessMode accessMode;
    protected bool vibrationChanged;
    private bool disposed;

    public abstract InputDeviceType Device { get; }

    protected abstract void OnInitialize();

    public abstract void Update(Rewired.UpdateLoopType updateLoop);

    public abstract void UpdateFinished();

    public abstract void SetVibration(int motorIndex, float level, bool stopOtherMotors);

    public abstract void StopVibration();

    /// <summary>
    /// -1 means closed. A failed open leaves OpenFile's negative result here, which IsHandleValid
    /// also treats as closed.
    /// </summary>
    private int handle = -1;

    protected bool IsHandleValid => handle >= 0;

    protected int Handle => handle;

    protected bool CanWrite => IsHandleValid && (accessMode == AccessMode.ReadWrite || accessMode == AccessMode.Write);

    public VibrationSourceBase(DeviceInfo deviceInfo)
    {
        if (deviceInfo == null)
        {
            throw new System.ArgumentNullException("deviceInfo");
        }
        this.deviceInfo = deviceInfo;
        // Runs inside the base constructor, so the OnInitialize it calls executes after the
        // derived class's field initializers but before its constructor body.
        Initialize();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string Name()
    {
        return deviceInfo.Name;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string ProductName()
    {
        return deviceInfo.ProductName;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string Manufacturer()
    {
        return deviceInfo.ManufacturerName;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int VendorId()
    {
        return deviceInfo.VendorIdentifier;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int ProductId()
    {
        return deviceInfo.ProductIdentifier;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public Rewired.PidVid VidPid()
    {
        return deviceInfo.VidPid;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public System.Guid InstanceGuid()
    {
        return deviceInfo.InstanceId;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsBluetoothDevice()
    {
        return deviceInfo.IsBluetooth;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public Rewired.Controller.Extension ExtensionInfo()
    {
        return null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool CanRumble()
    {
        return deviceInfo.Capabilities.HasRumble;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int MotorCount()
    {
        // A device with rumble is reported as having two motors; one without rumble has none.
        if (!CanRumble())
        {
            return 0;
        }
        return 2;
    }

    string IController.Name => Name();
    string IController.name => Name();
    string IController.SystemDeviceName => Name();
    string IController.productName => ProductName();
    string IController.manufacturerName => Manufacturer();
    Rewired.PidVid IController.descriptiveDeviceName => VidPid();
    System.Guid IController.InstanceGuid => InstanceGuid();
    System.Guid IController.deviceInstanceGuid => InstanceGuid();
    Rewired.PidVid IController.PidVid => VidPid();
    int IController.ProductId => ProductId();
    /// <summary>
    /// Version is parsed as hexadecimal, so "0110" gives 272, and null or unparsable text gives 0.
    /// </summary>
    int IController.ProductVersion => int.TryParse(deviceInfo.Version, System.Globalization.NumberStyles.HexNumber, null, out int version) ? version : 0;
    bool IController.IsBluetooth => IsBluetoothDevice();
    bool IController.isBluetooth => IsBluetoothDevice();
    bool IController.VibrationSupported => CanRumble();
    int IController.VibrationMotorCount => MotorCount();
    Rewired.Controller.Extension IController.Extension => ExtensionInfo();
    /// <summary>
    /// Reruns the whole open sequence on the same object, including ReadCapabilities and
    /// OnInitialize.
    /// </summary>
    public void Refresh() => Initialize();
    public void RemoveUpdateCallback() => Clear();

    public void Reset()
    {
    }

    public void Clear()
    {
    }

    public bool IsSameDevice(DeviceInfo deviceInfo)
    {
        if (deviceInfo == null) return false;
        return this.deviceInfo.IsSameDevice(deviceInfo);
    }

    /// <summary>
    /// Keeps the current handle when it already has wantedMode. Switching modes closes it first, so
    /// a failed reopen leaves no handle rather than the old one. If the close itself fails, the old
    /// handle stays and false is returned.
    /// </summary>
    protected bool TryAcquire(AccessMode wantedMode)
    {
        if (IsHandleValid)
        {
            if (accessMode == wantedMode) return true;
            if (!Release()) return false;
        }
        handle = NativeFile.OpenFile(deviceInfo.InstancePath, ToOpenFlags(wantedMode), 0);
        // accessMode is left untouched on failure; it only matters once the handle is valid again.
        if (handle < 0) return false;
        NativeFile.ControlFile(handle, 4, 4000);
        accessMode = wantedMode;
        return true;
    }

    /// <summary>
    /// Returns true when nothing is open. If the close fails, the handle and mode are kept as they
    /// were.
    /// </summary>
    public bool Release()
    {
        if (!IsHandleValid) return true;
        int result = NativeFile.CloseFile(handle);
        if (result < 0) return false;
        handle = -1;
        accessMode = AccessMode.Read;
        return true;
    }

    /// <summary>
    /// Capability bits are read over the read-only handle. A read-write reopen is attempted only
    /// when that read succeeds. If the reopen fails, the node is opened read-only again, leaving
    /// CanWrite false.
    /// </summary>
    private void Initialize()
    {
        if (!TryAcquire(AccessMode.Read)) return;
        if (ReadCapabilities(deviceInfo.Capabilities) && !TryAcquire(AccessMode.ReadWrite))
        {
            TryAcquire(AccessMode.Read);
        }
        OnInitialize();
    }

    /// <summary>
    /// Fills deviceInfo's capability object in place, taking each flag from one bit index of the
    /// buffer the first ioctl returns. It then stores the effect count from a second ioctl. It
    /// returns false, leaving the flags unchanged, when there is no handle or the first ioctl
    /// fails.
    /// </summary>
    private bool ReadCapabilities(DeviceCapabilities descriptor)
    {
        if (!IsHandleValid) return false;
        // The buffer is sized in whole pointer-sized words. With 8-byte pointers that is 1 + 50 /
        // 8 = 7 words, or 56 bytes; with 4-byte pointers it is 13 words, or 52 bytes. Either size
        // covers every bit index tested below.
        int numWordsNeeded = 1 + 50 / NativeBitUtility.PointerSize;
        int numBytesNeeded = numWordsNeeded * NativeBitUtility.PointerSize;
        Rewired.Utils.Classes.Data.NativeBuffer buf = new Rewired.Utils.Classes.Data.NativeBuffer(numBytesNeeded);
        long result = NativeIoctl.InvokeIoctl(Handle, (ulong)IoctlRequests.EncodeEventBitsRequest(21, numBytesNeeded), (nint)buf);
        if (result < 0) return false;
        descriptor.HasSine = NativeBitUtility.IsBitSet(90, (nint)buf);
        descriptor.HasConstant = NativeBitUtility.IsBitSet(82, (nint)buf);
        descriptor.HasSquare = NativeBitUtility.IsBitSet(88, (nint)buf);
        descriptor.HasTriangle = NativeBitUtility.IsBitSet(89, (nint)buf);
        descriptor.HasSawUp = NativeBitUtility.IsBitSet(91, (nint)buf);
        descriptor.HasSawDown = NativeBitUtility.IsBitSet(92, (nint)buf);
        descriptor.HasRamp = NativeBitUtility.IsBitSet(87, (nint)buf);
        descriptor.HasSpring = NativeBitUtility.IsBitSet(83, (nint)buf);
        descriptor.HasFriction = NativeBitUtility.IsBitSet(84, (nint)buf);
        descriptor.HasDamper = NativeBitUtility.IsBitSet(85, (nint)buf);
        descriptor.HasInertia = NativeBitUtility.IsBitSet(86, (nint)buf);
        descriptor.HasCustom = NativeBitUtility.IsBitSet(93, (nint)buf);
        descriptor.HasGain = NativeBitUtility.IsBitSet(96, (nint)buf);
        descriptor.HasAutocenter = NativeBitUtility.IsBitSet(97, (nint)buf);
        descriptor.HasRumble = NativeBitUtility.IsBitSet(80, (nint)buf);
        NativeIoctl.InvokeIoctl(Handle, (ulong)IoctlRequests.EncodeEffectCountRequest(), out long effectCountResult);
        // EffectCount is the value the ioctl wrote to its out parameter, narrowed to int.
        descriptor.EffectCount = (int)effectCountResult;
        return true;
    }

    /// <summary>
    /// An undefined enum value throws rather than opening the node with a guessed mode.
    /// </summary>
    private int ToOpenFlags(AccessMode value)
    {
        switch (value)
        {
            case AccessMode.Read:
                return 0;
            case AccessMode.Write:
                return 1;
            case AccessMode.ReadWrite:
                return 2;
            default:
                throw new System.ArgumentOutOfRangeException("value");
        }
    }

    protected enum AccessMode
    {
        Read,
        Write,
        ReadWrite,
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    ~VibrationSourceBase()
    {
        Dispose(false);
    }

    /// <summary>
    /// Only closes the handle, so it behaves the same when called from Dispose and from the
    /// finalizer. The disposed flag makes repeated calls do nothing, and it is set even if the
    /// close fails.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposed) return;
        Release();
        disposed = true;
    }
}

/// <summary>
/// Capabilities and CapabilityStrings are created once and then filled in place, as
/// ReadCapabilities does.
/// </summary>
internal class DeviceInfo
{
    public string InputSyspath;
    public readonly DeviceStrings CapabilityStrings;
    public readonly DeviceCapabilities Capabilities;
    public string Syspath;
    public string Sysname;
    public string Sysnum;
    public string DevicePath;
    public string InstancePath;
    public string Devtype;
    public string Name;
    public bool IsInitialized;
    public bool IsBluetooth;
    public string BusType;
    public string BluetoothAddress;
    public string Version;
    public int VendorIdentifier;
    public int ProductIdentifier;
    public string ManufacturerName;
    public string ProductName;
    public string SerialNumber;
    public Rewired.PidVid VidPid;
    public System.Guid InstanceId;

    public DeviceInfo()
    {
        CapabilityStrings = new DeviceStrings();
        Capabilities = new DeviceCapabilities();
    }

    /// <summary>
    /// Must run after the identifiers and InstancePath are set. PidVid takes the product id first,
    /// and both ids keep only their low 16 bits. InstanceId is a GUID hashed from InstancePath, so
    /// the same path always yields the same GUID.
    /// </summary>
    public void ComputeIdentity()
    {
        VidPid = new Rewired.PidVid((ushort)ProductIdentifier, (ushort)VendorIdentifier);
        InstanceId = Rewired.Utils.MiscTools.CreateGuidHashSHA1(InstancePath);
    }

    /// <summary>
    /// Compares vendor, product, product name, the Bluetooth flag and instance path. Name, serial
    /// number and version are not compared.
    /// </summary>
    public bool IsSameDevice(DeviceInfo deviceInfo)
    {
        if (deviceInfo == null) return false;
        if (VendorIdentifier != deviceInfo.VendorIdentifier) return false;
        if (ProductIdentifier != deviceInfo.ProductIdentifier) return false;
        if (ProductName != deviceInfo.ProductName) return false;
        if (IsBluetooth != deviceInfo.IsBluetooth) return false;
        if (InstancePath != deviceInfo.InstancePath) return false;
        return true;
    }

    public class DeviceStrings
    {
        public string Abs;
        public string Ev;
        public string Ff;
        public string Key;
        public string Led;
        public string Msc;
        public string Rel;
        public string Snd;
        public string Sw;

        public DeviceStrings()
        {
        }
    }
}

/// <summary>
/// Holds one axis's raw value and derives ScaledValue from it; the factory used fixes which
/// conversion applies.
/// </summary>
internal class AxisState : InputSourceBase
{
    public readonly AbsoluteAxisRange range;
    private readonly AxisRange axisRange;
    private bool isAbsolute;
    private double lastUpdateTime;

    public bool IsAbsolute => isAbsolute;

    /// <summary>
    /// With an absolute range, the raw value maps linearly from Minimum..Maximum to -1..1. An axis
    /// made by CreateAbsolute maps through its AxisRange after an optional timeout. Any other axis
    /// returns its raw, accumulated value unscaled.
    /// </summary>
    public float ScaledValue
    {
        get
        {
            if (range.HasRange)
            {
                // The exact centre is forced to 0 because it rarely maps there: for 0..255, Zero
                // is 128, and the linear map gives about 0.004.
                if (RawValue == range.Zero)
                {
                    return 0.0f;
                }
                else
                {
                    return Rewired.Utils.MathTools.ValueInNewRange((float)RawValue, (float)range.Minimum, (float)range.Maximum, -1.0f, 1.0f);
                }
            }
            else
            {
                if (isAbsolute)
                {
                    int zeroValue = axisRange != null ? axisRange.Zero : 0;
                    // Reading the value has a side effect: once more than Timeout seconds pass
                    // without a SetValue, the raw value is reset to the range's zero.
                    if (axisRange != null && axisRange.Timeout > 0.0f && Rewired.ReInput.realTime > lastUpdateTime + axisRange.Timeout)
                    {
                        RawValue = zeroValue;
                    }
                    if (axisRange != null)
                    {
                        return Rewired.Utils.MathTools.ValueInNewRange((float)RawValue, (float)axisRange.Minimum, (float)axisRange.Maximum, -1.0f, 1.0f);
                    }
                    else
                    {
                        return RawValue;
                    }
                }
                else
                {
                    return RawValue;
                }
            }
        }
    }

    /// <summary>
    /// An axis with no absolute range; its optional AxisRange is used only when CreateAbsolute also
    /// sets isAbsolute.
    /// </summary>
    private AxisState(int id, AxisRange axisRange = null) : base(id)
    {
        range = AbsoluteAxisRange.CreateEmpty();
        this.axisRange = axisRange;
        SetValue(0, Rewired.ReInput.realTime);
    }

    /// <summary>
    /// settings must not be null, since DefaultValue is read from it, and the axis starts at that
    /// default.
    /// </summary>
    private AxisState(int id, AxisRangeSettings axisInfo) : base(id)
    {
        range = AbsoluteAxisRange.FromSettings(axisInfo);
        SetValue(axisInfo.DefaultValue, Rewired.ReInput.realTime);
    }

    /// <summary>
    /// EverTrue latches on the first nonzero value and is never cleared here, so it records whether
    /// the axis has ever left 0.
    /// </summary>
    public void SetValue(int value, double time)
    {
        RawValue = value;
        lastUpdateTime = time;
        if (!EverTrue)
        {
            if (value != 0)
            {
                EverTrue = true;
            }
        }
    }

    /// <summary>
    /// Each relative event adds its delta, so events of +3 and -1 starting from raw 0 leave 2.
    /// </summary>
    public void AddValue(int value, double time)
    {
        SetValue(RawValue + value, time);
    }

    public static AxisState Create(int id)
    {
        return new AxisState(id);
    }

    public static AxisState CreateAbsolute(int id, AxisRange axisRange)
    {
        // The initializer sets isAbsolute only after the constructor's SetValue(0), which does not
        // depend on it.
        return new AxisState(id, axisRange) { isAbsolute = true };
    }

    public static AxisState CreateFromSettings(int id, AxisRangeSettings settings)
    {
        return new AxisState(id, settings);
    }
}

/// <summary>
/// HasRange is true only for instances built through Create; the empty instance has every limit at
/// 0.
/// </summary>
internal class AbsoluteAxisRange
{
    public readonly bool HasRange;
    public readonly int Minimum;
    public readonly int Maximum;
    public int Fuzz;
    public int Flat;
    public readonly int Resolution;
    public readonly int Zero;

    public static AbsoluteAxisRange Create(int minimum, int maximum, int fuzz, int flat, int resolution)
    {
        return new AbsoluteAxisRange(minimum, maximum, fuzz, flat, resolution);
    }

    public static AbsoluteAxisRange CreateEmpty()
    {
        return new AbsoluteAxisRange();
    }

    private AbsoluteAxisRange()
    {
        HasRange = false;
    }

    private AbsoluteAxisRange(int minimum, int maximum, int fuzz, int flat, int resolution)
    {
        HasRange = true;
        Fuzz = fuzz;
        Flat = flat;
        Resolution = resolution;
        // An empty or inverted range falls back to the signed 16-bit span -32768..32767.
        if (minimum >= maximum)
        {
            minimum = -32768;
            maximum = 32767;
        }
        Minimum = minimum;
        Maximum = maximum;
        // Zero is the centre rounded up, and + binds tighter than >>. So -32768..32767 gives
        // (32767 + 1 - 32768) >> 1 = 0, and -100..200 gives 101 >> 1 = 50. A range starting at 0
        // or above uses (Maximum + 1) >> 1, so 0..255 gives 128. A range ending at 0 or below gets
        // 0.
        if (minimum < 0 && maximum > 0)
        {
            Zero = maximum + 1 + minimum >> 1;
        }
        else if (minimum < maximum && maximum > 0)
        {
            Zero = maximum + 1 >> 1;
        }
        else
        {
            Zero = 0;
        }
    }

    public override string ToString()
    {
        if (HasRange)
        {
            return "isAbsolute: " + HasRange.ToString() + " Min: " + Minimum.ToString() + " Max: " + Maximum.ToString() + " Zero: " + Zero.ToString() + " Fuzz: " + Fuzz.ToString() + " Flat: " + Flat.ToString() + " Res: " + Resolution.ToString();
        }
        else
        {
            return "isAbsolute: " + HasRange.ToString();
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static AbsoluteAxisRange FromSettings(AxisRangeSettings settings)
    {
        if (settings == null)
        {
            return null;
        }
        else
        {
            return Create(settings.Minimum, settings.Maximum, settings.Fuzz, settings.Flat, settings.Resolution);
        }
    }
}

/// <summary>
/// An input source with id 0 that adds nothing to its base.
/// </summary>
internal class DefaultAxis : InputSourceBase
{
    public DefaultAxis() : base(0)
    {
    }
}
