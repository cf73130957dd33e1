/*
 * Presents a Linux input-event device as a joystick. On initialization it queries, through ioctl
 * calls, which key, absolute and relative codes the device reports, builds button, axis and hat
 * arrays from those bits, and indexes each array by event code. Each Update stamps buttons with
 * the loop type, calls PollDevice and pushes any pending rumble change, and UpdateFinished then
 * clears the per-frame button flags. Vibration setters only record magnitudes in the shared
 * RumbleState and set a dirty flag, so the effect is uploaded and triggered from Update. Accessors
 * return 0, false or -1 for out-of-range indices.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.HID;
using Rewired.Utils;
using Rewired.Utils.Classes.Data;

internal partial class HidJoystick : VibrationSourceBase, IDisposable, IController, IInputDevice
{
    public bool IsUsable
    {
        get
        {
            // The capability query must have succeeded and the device must be connected; when this
            // is false, OnInitialize stops early and leaves the lookup dictionaries null.
            if (!this._capabilitiesLoaded) return false;
            if (this.IsConnected) return true;
            return false;
        }
    }

    public int GetButtonCount()
    {
        return this._buttonCount;
    }

    public int GetAxisCount()
    {
        return this._axisCount;
    }

    public int GetHatCount()
    {
        return this._hatCount;
    }

    public override InputDeviceType Device => GetControllerType();

    public InputDeviceType GetControllerType()
    {
        return InputDeviceType.Joystick;
    }

    private static int idCounter
    {
        get
        {
            // Each read returns the current counter value and then increments it, so joysticks get
            // distinct ids, consecutive in construction order.
            return _idCounter++;
        }
    }

    public HidJoystick(DeviceInfo record) : base(record)
    {
        // The id is assigned in the constructor, before OnInitialize, so GetInstanceId has a value
        // even for a device that turns out unusable.
        this._id = HidJoystick.idCounter;
    }

    protected override void OnInitialize()
    {
        this._readState = new InputReadState();
        // GetKeyValue reads byte evId / 8 of this buffer, and the highest code scanned is 767,
        // which lands in byte 95, inside the 768 bytes allocated.
        this._readBuffer = new NativeBuffer(768);
        this._events = new IoctlRequests.EventRecord[32];
        // _evSize is the byte size of all 32 records together, and _evStructSize is the size of
        // one record.
        this._evSize = this._events.Length * Marshal.SizeOf(typeof(IoctlRequests.EventRecord));

        this._evStructSize = Marshal.SizeOf(typeof(IoctlRequests.EventRecord));
        // This must run after _readState and _readBuffer exist, because getCapabilities reads key
        // state into the buffer and absolute-axis info into the state.
        this.getCapabilities();

        //Get joystick specific data if the HID device has any
        if (!this.IsUsable) {
            return;
        }

        if (this._buttonCount > 0)
        {
            this._buttonsByCode = new Dictionary<int, ButtonInput>();
            // Button codes come from single passes over distinct bit positions, so no code is
            // added twice here.
            for (int i = 0; i < this._buttonCount; i++)
            {
                this._buttonsByCode.Add(this._buttons[i].Index, this._buttons[i]);
            }
        }

        if (this._axisCount > 0)
        {
            this._axesByCode = new Dictionary<int, AxisState>();
            for (int i = 0; i < this._axisCount; i++)
            {
                this._axesByCode.Add(this._axes[i].Index, this._axes[i]);
            }
        }

        if (this._hatCount > 0)
        {
            this._hatsByCode = new Dictionary<int, StickAngleInput>();
            for (int i = 0; i < this._hatCount; i++)
            {
                this._hatsByCode.Add(this._hats[i].Index, this._hats[i]);
            }
        }

        if (this._supportsVibration)
        {
            this._vibrateStruct = new RumbleState();
            // The write buffer holds exactly one event record, which SendVibrationEvent fills in
            // place.
            this._writeBuffer = new NativeBuffer(Marshal.SizeOf(typeof(IoctlRequests.EventRecord)));
        }
    }

    public override void Update(UpdateLoopType updateLoop)
    {
        for (int i = 0; i < this._buttonCount; i++)
        {
            // Buttons receive the loop type before polling, so the values read in this pass are
            // recorded under the current loop.
            this._buttons[i].SetUpdateLoop(updateLoop);
        }
        this.PollDevice();
        // However many vibration setters ran since the last Update, at most one upload and send
        // happens per Update.
        if (this.vibrationChanged)
        {
            this.UpdateVibration();
            this.vibrationChanged = false;
        }
    }

    public override void UpdateFinished()
    {
        for (int i = 0; i < this._buttonCount; i++)
        {
            this._buttons[i].ClearWasTrueThisFrame();
        }
    }

    public override void SetVibration(int motor, float value, bool immediate)
    {
        // An out-of-range motor index is ignored silently rather than raising an error.
        if (motor < 0 || motor >= this._motorCount) 
        {
            return;
        }

        if (!this._supportsVibration)
        {
            return;
        }

        if (immediate)
        {
            // With immediate set, both magnitudes are zeroed first, so only the chosen motor keeps
            // a value; motor 1 at 0.5 gives Strong 0 and Weak 32767.
            this._vibrateStruct.WeakMagnitude = 0;
            this._vibrateStruct.StrongMagnitude = 0;
        }
        // The value is clamped to 0..1, scaled and truncated: 0.5 × 65535 = 32767.5, which becomes
        // 32767; 2.0 becomes 65535 and -1 becomes 0.
        ushort convertedValue = (ushort)(MathTools.Clamp01(value) * ushort.MaxValue);

        switch (motor)
        {
            case 0:
                this._vibrateStruct.StrongMagnitude = convertedValue;
                break;
            case 1:
                this._vibrateStruct.WeakMagnitude = convertedValue;
                break;
        }
        this.vibrationChanged = true;
    }

    public void SetRumbleMotors(float impactMotor, float rumbleMotor)
    {
        if (!this._supportsVibration)
        {
            return;
        }

        // The rumble argument drives the strong magnitude and the impact argument drives the weak
        // one, and both are replaced together.
        this._vibrateStruct.StrongMagnitude = (ushort)(MathTools.Clamp01(rumbleMotor) * ushort.MaxValue);
        this._vibrateStruct.WeakMagnitude = (ushort)(MathTools.Clamp01(impactMotor) * ushort.MaxValue);

        this.vibrationChanged = true;
    }

    public override void StopVibration()
    {
        // The zero magnitudes are only recorded here and reach the device on the next Update.
        this.SetRumbleMotors(0.0f, 0.0f);
    }

    void UpdateVibration()
    {
        //Don't send if the device can't be written to
        if (!this.CanWrite)
        {
            return;
        }
        // The upload runs before the send because the send writes e.EffectId into the event
        // record.
        this.InitializeVibrationEvent(this._vibrateStruct);
        this.SendVibrationEvent(this._vibrateStruct);
    }

    void InitializeVibrationEvent(OutputReport e)
    {
        if (e == null)
        {
            return;
        }
        NativeIoctl.InvokeIoctl(this.Handle, (ulong)IoctlRequests.EncodeUploadEffectRequest(), (IntPtr)(NativeBuffer)e);
    }

    void SendVibrationEvent(OutputReport e)
    {
        // The record starts with a time value, which is left untouched; after it come the 16-bit
        // type at T, the 16-bit code (the effect id) at T+2 and the value 1 at T+4, where T is the
        // byte size of the time value.
        int offset = NativeTime.TimeValue.ByteSize;
        //EV_FF
        this._writeBuffer.Write((ushort)21, offset);
        offset += 2;
        this._writeBuffer.Write((ushort)e.EffectId, offset);
        offset += 2;
        this._writeBuffer.Write(1, offset);
        // The whole record buffer is written to the device handle in one call.
        NativeIO.WriteBytes(this.Handle, (IntPtr)this._writeBuffer, this._writeBuffer.Length);
    }

    public int GetInstanceId()
    {
        return this._id;
    }

    public bool HasElements()
    {
        if (this._buttonCount > 0) return true;
        if (this._axisCount > 0) return true;
        if (this._hatCount > 0) return true;
        return false;
    }

    public InputSource GetInputSource()
    {
        return InputSource.Linux;
    }

    public bool HasPendingChanges()
    {
        // The flag is sticky: once any element has been active, this keeps returning true without
        // rescanning, and nothing here clears it.
        if (this._hasPendingChanges)
        {
            return true;
        }
        for (int i = 0; i < this._axisCount; i++)
        {
            if (this._axes[i].HasBeenActive)
            {
                this._hasPendingChanges = true;
                return true;
            }
        }
        for (int i = 0; i < this._buttonCount; i++)
        {
            if (this._buttons[i].HasBeenActive)
            {
                this._hasPendingChanges = true;
                return true;
            }
        }
        for (int i = 0; i < this._hatCount; i++)
        {
            if (this._hats[i].HasBeenActive)
            {
                this._hasPendingChanges = true;
                return true;
            }
        }
        return false;
    }

    public float GetAxisValue(int index)
    {
        if (index < 0 || index >= this._axisCount)
        {
            return 0f;
        }
        return this._axes[index].ScaledValue;
    }

    public int GetAxisRawValue(int index)
    {
        if (index < 0 || index >= this._axisCount)
        {
            return 0;
        }
        return this._axes[index].Value;
    }

    public bool IsButtonPressed(int index)
    {
        if (index < 0 || index >= this._buttonCount)
        {
            return false;
        }
        return this._buttons[index].CurrentValue;
    }

    public int GetHatAngle(int index)
    {
        if (index < 0 || index >= this._hatCount)
        {
            // -1 marks an invalid hat index, distinct from any angle a valid hat reports.
            return -1;
        }
        return this._hats[index].Angle;
    }

    int GetKeyValue(int evId, NativeBuffer data)
    {
        // The key-state buffer is a bitmap of one bit per code; for code 290 the test reads byte
        // 36, bit 2.
        int byteAddress = evId / 8;
        int remainder = evId % 8;
        if ((data[byteAddress] & (1 << remainder)) > 0)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>Creates the axis for an element</summary>
    /// <param name="elementId">The Linux event element ID</param>
    /// <returns>The axis for the requested element ID</returns>
    AxisState CreateRelativeAxis(int elementId)
    {
        //Check to see if a driver special functionality is enabled for this device
        if (SpecialDevices.RequiresRelativeToAbsoluteAxisConversion((ushort)this._vendorID, (ushort)this._productID, null) && elementId >= 0x00 && elementId <= 0x0F)
        {
            // This branch applies only to devices that need relative-to-absolute conversion and
            // only to codes 0 through 15; such axes become absolute, with vendor-specific min,
            // max, flat and event timeout values, and every other case gets a plain axis.
            float timeout = SpecialDevices.GetRelativeToAbsoluteAxisEventTimeout((ushort)this._vendorID, (ushort)this._productID, null);
            int min;
            int max;
            int flat;
            SpecialDevices.GetRelativeAxisRanges((ushort)this._vendorID, (ushort)this._productID, out min, out max, out flat);
            return AxisState.CreateAbsolute(elementId, new AxisRange(min, max, flat, timeout));
        }
        return AxisState.Create(elementId);
    }

    private void PollElementStates()
    {
        // The time is sampled once, so every element updated in this pass shares one timestamp.
        double time = ReInput.realTime;
        for (int i = 0; i < this._axisCount; i++)
        {
            // Axes without a range are skipped here, so their values come only from whatever other
            // code calls SetValue on them.
            if (this._axes[i].range.HasRange && this.TryReadAbsInfo(this._axes[i].Index, this._readState))
            {
                this._readState.Refresh();
                this._axes[i].SetValue(this._readState.Value, time);
            }
        }

        for (int i = 0; i < this._hatCount; i++)
        {
            if (this.TryReadAbsInfo(this._hats[i].Index, this._readState))
            {
                this._readState.Refresh();
                // Each hat takes two absolute reads: its primary code feeds component 0 and
                // AxisIndex feeds component 1.
                this._hats[i].SetAxis(this._readState.Value, 0, time);
            }
            if (this.TryReadAbsInfo(this._hats[i].AxisIndex, this._readState))
            {
                this._hats[i].SetAxis(this._readState.Value, 1, time);
            }
        }

        // The key state is read once per poll, and each button then tests its own bit in that
        // buffer.
        this.ReadKeyState(this._readBuffer);
        for (int i = 0; i < this._buttonCount; i++)
        {
            this._buttons[i].UpdateValue(this.GetKeyValue(this._buttons[i].Index, this._readBuffer), time);
        }
    }

    private void getCapabilities()
    {
        // The bitmaps are sized in machine words, enough to cover key codes up to 767, absolute
        // codes up to 63 and relative codes up to 15, and are then converted to bytes.
        int keyWordCount = NativeBitUtility.GetWordCount(767);
        int absWordCount = NativeBitUtility.GetWordCount(63);
        int relWordCount = NativeBitUtility.GetWordCount(15);
        int keyBytes = keyWordCount * NativeBitUtility.PointerSize;
        int absBytes = absWordCount * NativeBitUtility.PointerSize;
        int relBytes = relWordCount * NativeBitUtility.PointerSize;
        IntPtr keyBits = Marshal.AllocHGlobal(keyBytes);
        IntPtr absBits = Marshal.AllocHGlobal(absBytes);
        IntPtr relBits = Marshal.AllocHGlobal(relBytes);

        List<AxisState> axesTemp = new List<AxisState>();
        List<ButtonInput> buttonsTemp = new List<ButtonInput>();
        List<StickAngleInput> hatsTemp = new List<StickAngleInput>();

        // The key state is read first so that each discovered button starts with its current
        // pressed value.
        this.ReadKeyState(this._readBuffer);
        try
        {
            // All three bitmap queries must succeed; otherwise _capabilitiesLoaded stays false and
            // the element arrays end up empty, with all counts at zero.
            if (NativeIoctl.InvokeIoctl(this.Handle, (ulong)IoctlRequests.EncodeEventBitsRequest(1, keyBytes), keyBits) >= 0 &&
                NativeIoctl.InvokeIoctl(this.Handle, (ulong)IoctlRequests.EncodeEventBitsRequest(3, absBytes), absBits) >= 0 &&
                NativeIoctl.InvokeIoctl(this.Handle, (ulong)IoctlRequests.EncodeEventBitsRequest(2, relBytes), relBits) >= 0)
            {
                //Joystick buttons first, then the remaining button ranges
                for (int i = 288; i <= 767; ++i)
                {
                    // The scan order decides button indices: a device reporting codes 288 and 1
                    // gets index 0 for code 288 and index 1 for code 1.
                    if (NativeBitUtility.IsBitSet(i, keyBits))
                    {
                        buttonsTemp.Add(new ButtonInput(i, this.GetKeyValue(i, this._readBuffer)));
                    }
                }
                for (int i = 256; i < 288; ++i)
                {
                    if (NativeBitUtility.IsBitSet(i, keyBits))
                    {
                        buttonsTemp.Add(new ButtonInput(i, this.GetKeyValue(i, this._readBuffer)));
                    }
                }
                for (int i = 0; i < 256; ++i)
                {
                    if (NativeBitUtility.IsBitSet(i, keyBits))
                    {
                        buttonsTemp.Add(new ButtonInput(i, this.GetKeyValue(i, this._readBuffer)));
                    }
                }

                //Detect absolute axes, skipping the hat axes
                for (int i = 0; i <= 46; ++i)
                {
                    if (i == 16)
                    {
                        // Jumping to 23 lets the loop increment resume at 24, so codes 16 through
                        // 23 are never treated as ordinary axes.
                        i = 23;
                    }
                    else if (NativeBitUtility.IsBitSet(i, absBits) && this.TryReadAbsInfo(i, this._readState))
                    {
                        // An axis is added only when its bit is set and its info read succeeds,
                        // and it is built from the state that read just filled.
                        axesTemp.Add(AxisState.CreateFromSettings(i, InputReadState.GetPointer(this._readState)));
                    }
                }

                //Detect relative axes
                for (int i = 0; i <= 15; ++i)
                {
                    if (NativeBitUtility.IsBitSet(i, relBits))
                    {
                        // Relative axes are appended after the absolute ones, so their indices
                        // follow all absolute axes.
                        axesTemp.Add(this.CreateRelativeAxis(i));
                    }
                }

                //Detect hats
                for (int i = 16; i <= 23; i += 2)
                {
                    // Codes are taken in pairs (16,17), (18,19), (20,21) and (22,23); the range
                    // from the first read is copied before the second read overwrites _readState,
                    // and a hat is added only when both reads succeed.
                    if (NativeBitUtility.IsBitSet(i, absBits) || NativeBitUtility.IsBitSet(i + 1, absBits))
                    {
                        if (this.TryReadAbsInfo(i, this._readState))
                        {
                            AxisRangeSettings range = new AxisRangeSettings(InputReadState.GetPointer(this._readState));
                            if (this.TryReadAbsInfo(i + 1, this._readState))
                            {
                                hatsTemp.Add(new StickAngleInput(i, i + 1, range, InputReadState.GetPointer(this._readState)));
                            }
                        }
                    }
                }

                if (NativeBitUtility.IsBitSet(0, relBits) || NativeBitUtility.IsBitSet(1, relBits))
                {
                    // A default axis exists only when relative code 0 or 1 is reported.
                    this._defaultAxis = new DefaultAxis();
                }
                this._capabilitiesLoaded = true;
            }
        }
        finally
        {
            // The finally block frees the bitmaps on every path, including when an ioctl throws.
            if (keyBits != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(keyBits);
            }
            if (absBits != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(absBits);
            }
            if (relBits != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(relBits);
            }
        }

        // The arrays are built outside the try, so after a failed query they are empty rather than
        // null, and the count-driven loops stay valid.
        this._buttons = buttonsTemp.ToArray();
        this._axes = axesTemp.ToArray();
        this._hats = hatsTemp.ToArray();

        this._buttonCount = this._buttons.Length;
        this._axisCount = this._axes.Length;
        this._hatCount = this._hats.Length;

        // The count is 0 or 1, following whether the capability scan created a default axis.
        this._defaultAxisCount = this._defaultAxis == null ? 0 : 1;
    }

    private bool TryReadAbsInfo(int code, InputReadState state)
    {
        // The state is refreshed even when the ioctl fails, so callers must check the result
        // before using the value.
        int result = NativeIoctl.InvokeIoctl(this.Handle, (ulong)IoctlRequests.EncodeAbsInfoRequest(code), InputReadState.GetPointer(state));
        state.Refresh();
        return result >= 0;
    }

    private bool ReadKeyState(NativeBuffer buffer)
    {
        if (NativeIoctl.InvokeIoctl(this.Handle, (ulong)IoctlRequests.EncodeKeyStateRequest(buffer.Length), (IntPtr)buffer) < 0)
        {
            return false;
        }
        return true;
    }

    ~HidJoystick()
    {
        // The finalizer disposes without the managed path; the _isDisposed guard means base
        // disposal runs once, even if Dispose is also called explicitly.
        this.Dispose(false);
    }

    protected override void Dispose(bool disposing)
    {
        if (this._isDisposed) return;
        base.Dispose(disposing);
        this._isDisposed = true;
    }

    public static bool IsSupportedDevice(ushort vendorID, ushort productID)
    {
        // Support is decided only by the special-device table for this vendor and product pair.
        return SpecialDevices.IsSupportedSpecialDevice(vendorID, productID, null);
    }
}
