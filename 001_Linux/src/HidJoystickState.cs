using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Utils.Classes.Data;

/// <summary>
/// The joystick's state: its elements and buffers, the polling of its input events, and the
/// IInputDevice view of it.
/// </summary>
internal partial class HidJoystick
{
    private static int _idCounter;
    private readonly int _id;

    private ButtonInput[] _buttons;
    private AxisState[] _axes;
    private StickAngleInput[] _hats;
    private int _buttonCount;
    private int _axisCount;
    private int _hatCount;
    private Dictionary<int, ButtonInput> _buttonsByCode;
    private Dictionary<int, AxisState> _axesByCode;
    private Dictionary<int, StickAngleInput> _hatsByCode;

    private InputReadState _readState;
    private NativeBuffer _readBuffer;
    private NativeBuffer _writeBuffer;
    private IoctlRequests.EventRecord[] _events;
    private int _evSize;
    private int _evStructSize;
    private RumbleState _vibrateStruct;

    private DefaultAxis _defaultAxis;
    private int _defaultAxisCount;
    private bool _hasPendingChanges;
    private bool _capabilitiesLoaded;
    private bool _isDisposed;

    // Read from the device record, so they are known when the base constructor runs OnInitialize.
    private bool _supportsVibration => CanRumble();
    private int _motorCount => MotorCount();
    private int _vendorID => VendorId();
    private int _productID => ProductId();

    public int InstanceId => GetInstanceId();
    public int ButtonCount => GetButtonCount();
    public int AxisCount => GetAxisCount();
    public int HatCount => GetHatCount();
    public bool IsConnected => HasElements();
    public InputSource Source => GetInputSource();
    public bool HasReceivedInput => HasPendingChanges();

    /// <summary>
    /// Drains the device's queued input events, then polls the element states. Relative axes
    /// report only through EV_REL events: they move by each event, or take its value when
    /// ConvertElementIDToID made them absolute.
    /// </summary>
    private unsafe void PollDevice()
    {
        if (!this.IsHandleValid) return;
        double time = ReInput.realTime;
        fixed (IoctlRequests.EventRecord* events = this._events)
        {
            int bytesRead;
            while ((bytesRead = NativeIO.ReadBytes(this.Handle, (IntPtr)events, this._evSize)) >= this._evStructSize)
            {
                for (int i = 0, count = bytesRead / this._evStructSize; i < count; i++)
                {
                    if (events[i].Type != 2 || this._axesByCode == null) continue;
                    if (!this._axesByCode.TryGetValue(events[i].Code, out AxisState axis) || axis.range.HasRange) continue;
                    if (axis.IsAbsolute) axis.SetValue(events[i].Value, time);
                    else axis.AddValue(events[i].Value, time);
                }
            }
        }
        this.PollElementStates();
    }
}
