/*
 * Shows on screen, every frame, the joysticks that the Linux input source reports and the live
 * state of one selected device. Start checks the platform, gets the InputSourceManager, subscribes
 * to connect and disconnect events and loads the joystick list. Update then polls the source and
 * lets + and - cycle the selected index with wraparound. It rebuilds a text block of device info,
 * counts, and axis, hat and button values, and writes it to the GUIText passed to Initialize.
 * Connect and disconnect callbacks only clear state and set a flag, so the list is reloaded inside
 * the next Update. Initialize must run before a started Update, which writes to guiText without a
 * null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class LinuxJoystickElementIdentifier : Rewired.Interfaces.IElementIdentifierTool {

    private Rewired.Internal.GUIText guiText;
    private string outString;

    /// <summary>
    /// An index into joysticks, not a device handle; Update wraps it into the range 0 to count - 1.
    /// </summary>
    private int deviceId;

    InputSourceManager source;
    IInputDevice monitoredDevice;

    /// <summary>
    /// The guid of the device at deviceId on the last frame, so a different device sitting at an
    /// unchanged index still counts as a change.
    /// </summary>
    private Guid monitoredDeviceId;
    private IList<IInputDevice> joysticks;
    private bool isDisconnected;
    private bool isRefreshRequired;
    /// <summary>
    /// Set only when Start passes every check; Update does nothing until then, and OnDestroy
    /// unsubscribes only when it is set, because only then were the handlers added.
    /// </summary>
    private bool isStarted;

    #region Element Identifier Interface

    public void Initialize(Rewired.Internal.GUIText text) {
        this.guiText = text;
    }

    public void Start()
    {
        if (Rewired.ReInput.isEditor && Rewired.Utils.UnityTools.editorPlatform != Rewired.Platforms.EditorPlatform.Linux)
        {
            Rewired.Logger.LogError("Linux Element Identifier cannot be run on this editor platform.");
            return;
        }

        if (Rewired.ReInput.currentPlatform != Rewired.Platforms.Platform.Linux)
        {
            Rewired.Logger.LogError("Linux Element Identifier cannot be run on this platform.");
            return;
        }

        // The as cast yields null when the active input source is some other type; the tool then
        // logs and stays unstarted.
        source = Rewired.ReInput.primaryInputManager.inputSource as InputSourceManager;
        if (source == null) {
            Rewired.Logger.LogError("Unable to initialize Raw Input! You must add a Rewired Input Manager to the scene and set the input mode to Raw Input.");
            return;
        }

        // Register for device connect/disconnect events
        Rewired.ReInput.primaryInputManager.SystemDeviceConnectedEvent += OnDeviceConnectedEvent;
        Rewired.ReInput.primaryInputManager.SystemDeviceDisconnectedEvent += OnDeviceDisconnectedEvent;

        RefreshDevices();

        isStarted = true;
    }

    public void Update() {
        if (!isStarted) return;

        source.Update();

        // The header is pushed to the screen at once, so any early return below leaves only the
        // header visible instead of stale device text.
        outString = "Linux Joystick Element Identifier\n\n";
        guiText.text = outString;

        // The old index and guid are snapshotted before the key handling and wrapping, so they can
        // be compared after both.
        int oldDeviceId = deviceId;
        Guid monitoredId = monitoredDeviceId;

        if (Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Equals) || 
            Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Plus) ||
            Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadPlus)) {
            deviceId += 1;
        }
        if (Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.KeypadMinus) ||
            Rewired.ReInput.controllers.Keyboard.GetKeyDown(KeyCode.Minus)) {
            deviceId -= 1;
        }

        // A pending refresh from a connect or disconnect callback is applied here, on the update
        // path.
        if (isRefreshRequired)
        {
            RefreshDevices();
            isRefreshRequired = false;
        }

        source.UpdateDevices(Rewired.ReInput.currentUpdateLoop);

        // A null list after Reset counts as zero devices, and the frame ends with only the header
        // shown.
        int count = joysticks != null ? joysticks.Count : 0;
        if (count == 0) return;
        // Wraparound example with 3 devices: pressing - at 0 gives -1, which becomes 2; pressing +
        // at 2 gives 3, which becomes 0.
        if (deviceId < 0) {
            deviceId = count - 1;
        } else if (deviceId >= count) {
            deviceId = 0;
        }
        monitoredDeviceId = joysticks[deviceId].deviceInstanceGuid;

        // Check if device changed
        bool deviceChanged = false;
        // After Reset, monitoredDeviceId is Guid.Empty, so the first frame after a reconnect
        // always counts as a change, even when the index stays 0.
        if (oldDeviceId != deviceId || monitoredId != monitoredDeviceId) {
            deviceChanged = true; // device changed
        }

        // Get new monitored joystick
        if ((monitoredDevice == null) || deviceChanged) {
            // The old device's update callback is removed before a new device is taken.
            if(monitoredDevice != null) monitoredDevice.RemoveUpdateCallback();
            monitoredDevice = joysticks[deviceId];
            if(monitoredDevice == null) return;
            monitoredDevice.Reset();
        }

        // Print list of joysticks
        if(count > 0) outString += count.ToString() + " connected devices:\n";
        for(int i = 0; i < count; i++) {
            outString += joysticks[i].name + "\n";
        }
        outString += "\n";

        // This is the same object seen as an IController; it is used for the name fields, while
        // the counts and values come from monitoredDevice.
        IController controller = monitoredDevice;

        // Print current device info
        outString += "Current Device " + deviceId.ToString() + ": \"" + controller.name + "\"\n";
        outString += "(Press + or - to change monitored device id.)\n\n";
        AddOutput("System Name", "\"" + controller.name + "\"");
        AddOutput("Is Bluetooth Device", controller.isBluetooth);
        AddOutput("Product Name", "\"" + controller.productName + "\"");
        AddOutput("Manufacturer", "\"" + controller.manufacturerName + "\"");
        AddOutput("Identifier", controller.descriptiveDeviceName);
        outString += "\n";

        // Print counts
        AddOutput("Axis Count", monitoredDevice.AxisCount);
        AddOutput("Button Count", monitoredDevice.ButtonCount);
        AddOutput("Hat Count", monitoredDevice.HatCount);
        outString += "\n";

        // Log to console
        if (deviceChanged)
        { // only log if device changed to prevent log spam
            Rewired.Logger.Log("" +
                  "Device Name: \"" + joysticks[deviceId].productName + "\"\n" +
                  "Identifier: " + controller.descriptiveDeviceName.ToString() + "\n");
        }

        // Print axis info
        for (int i = 0; i < monitoredDevice.AxisCount; i++) {
            // Each axis is shown as its value followed by its raw value in parentheses.
            string label = monitoredDevice.GetAxisValue(i).ToString() + " (" + monitoredDevice.GetAxisRawValue(i).ToString() + ")";
            string labelAddress = "Axis " + i.ToString();
            AddOutput(labelAddress, label);
        }

        // Print hat info
        for (int i = 0; i < monitoredDevice.HatCount; i++) {
            int angle = monitoredDevice.GetHatAngle(i);
            string labelAddress = "Hat " + i.ToString();
            AddOutput(labelAddress, angle);
        }

        // Print button info
        string pressed = "";
        for (int i = 0; i < monitoredDevice.ButtonCount; i++) {
            if (monitoredDevice.IsButtonPressed(i)) {
                if (pressed != "") {
                    pressed += ", ";
                }
                pressed += i.ToString();
            }
        }
        AddOutput("Buttons ", pressed);

        guiText.text = outString;
    }

    public void OnDestroy()
    {
        // The callback is released even when Start failed, but unsubscribing happens only after a
        // successful Start.
        if(monitoredDevice != null) monitoredDevice.RemoveUpdateCallback();
        if(!isStarted) return;
        Rewired.ReInput.primaryInputManager.SystemDeviceConnectedEvent -= OnDeviceConnectedEvent;
        Rewired.ReInput.primaryInputManager.SystemDeviceDisconnectedEvent -= OnDeviceDisconnectedEvent;
    }

    #endregion

    #region Private 

    private void RefreshDevices()
    {
        joysticks = source.GetJoysticks<IInputDevice>();
    }

    #region Callbacks

    private void OnDeviceConnectedEvent()
    {
        RefreshOnDeviceConnectDisconnect();
    }

    private void OnDeviceDisconnectedEvent()
    {
        RefreshOnDeviceConnectDisconnect();
    }

    private void RefreshOnDeviceConnectDisconnect()
    {
        // Reset clears isRefreshRequired, so the flag has to be set after it, not before.
        Reset();
        isRefreshRequired = true;
    }

    #endregion

    /// <summary>
    /// Returns to index 0 and drops the list, so Update shows only the header until the pending
    /// refresh reloads the joysticks.
    /// </summary>
    private void Reset()
    {
        deviceId = 0;
        if(monitoredDevice != null) monitoredDevice.RemoveUpdateCallback();
        monitoredDevice = null;
        monitoredDeviceId = Guid.Empty;
        joysticks = null;
        isDisconnected = false;
        isRefreshRequired = false;
    }

    private void AddOutput(string address, object value)
    {
        outString += (address + " = " + value.ToString() + "\n");
    }

    #endregion
}
