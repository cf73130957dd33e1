/*
 * Keeps a list of joysticks reported by an input source and gives each one an input-manager id and
 * a Rewired id that survive reconnects. It also turns each device's raw axes, buttons and hats
 * into the element layout of its hardware map every frame. Initialize does the first scan.
 * Connect, disconnect and device-change callbacks only raise a flag. The next Update then rescans,
 * rebuilds the list if the set of instance GUIDs changed, matches the new devices against the
 * previous list and against a history registry, and raises info, connect and disconnect events.
 * After that Update polls every BridgedJoystick, and UpdateControllerData copies the cached values
 * out by input-manager id. For a joystick source, Initialize must run before Update, because the
 * rescan reads the list it creates.
 */
using System;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Error;
using System.Collections.Generic;
using Rewired.Data;
using Rewired.Utils;
using Rewired.Utils.Libraries.TinyJson;
using Rewired.Data.Mapping.HardwareJoystickMap;
using System.Linq;
using Rewired.Interfaces;
using Rewired.Data.Mapping;
using System.Text.RegularExpressions;
using Rewired.ComponentControls.Effects;
using Rewired.InternalExtensionMethods;

/// <summary>
/// Only a joystick source (isJoystickSource) scans, tracks and polls devices. Otherwise the manager
/// just pumps the input source each frame and forwards system device events.
/// </summary>
internal class BridgedJoystickInputManager : Rewired.PlatformInputManager
{
    private IInputSource _inputSource;
    /// <summary>
    /// Rebuilt on each rescan and sorted by inputManagerId once ids are assigned. It stays null
    /// until Initialize runs for a joystick source.
    /// </summary>
    private List<BridgedJoystick> knownLinuxControllers;

    /// <summary>
    /// Number of live entries in knownLinuxControllers; the per-frame loops use it as their bound.
    /// </summary>
    private int linuxJoystickCount;

    /// <summary>
    /// History of every joystick identity registered so far, so a reconnected device can get its
    /// old ids back. It is created only in Initialize.
    /// </summary>
    private JoystickIdentityRegistry _joystickInfoStore;

    /// <summary>
    /// Set by device callbacks and cleared by CheckForNewControllerArrivals, so there is at most
    /// one rescan per Update however many callbacks fire.
    /// </summary>
    private bool _registerNewControllerArrivals;

    /// <summary>
    /// Created once, so GetInputDataUpdateDelegate hands out the same delegate instance on every
    /// call.
    /// </summary>
    private Action<int, ControllerDataUpdater> _inputDataUpdateDelegate;

    private PlatformInputManager _primaryInputManager;

    private readonly bool _isJoystickSource;
    private readonly bool _fetchJoystickValues;
    private readonly bool _registerNewArrivals;

    private readonly Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> _hardwareMapProvider;
    private readonly Func<int> _nextRewiredIdProvider;

    public BridgedJoystickInputManager(Rewired.Data.ConfigVars configVars,
        Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> hardwareMapProvider,
        Func<int> nextRewiredIdProvider, bool isJoystickSource, bool fetchJoystickValues, bool registerNewArrivals, bool nameJoysticksBySlot)
    {
        // If any setup step throws, OnDestroy releases what was already created and the exception
        // is rethrown. OnDestroy tolerates null fields, so it is valid at any point here.
        try
        {
            _hardwareMapProvider = hardwareMapProvider;
            _nextRewiredIdProvider = nextRewiredIdProvider;
            _isJoystickSource = isJoystickSource;
            _fetchJoystickValues = fetchJoystickValues;
            _registerNewArrivals = registerNewArrivals;
            _primaryInputManager = this;

            _inputSource = new InputSourceManager(configVars.updateLoop, isJoystickSource, fetchJoystickValues, registerNewArrivals, nameJoysticksBySlot);
            _inputDataUpdateDelegate = new Action<int, ControllerDataUpdater>(UpdateControllerData);

            // Device changes from the input source go into the same flag-and-rescan path as system
            // connect events.
            _inputSource.DeviceChangedEvent += LinuxInputSource_DeviceChangedEvent;
        }
        catch (Exception)
        {
            OnDestroy();
            throw;
        }
    }

    [CustomObfuscation(rename = false)]
    public override PlatformInputManager primaryInputManager
    {
        get
        {
            return _primaryInputManager;
        }
    }

    [CustomObfuscation(rename = false)]
    public override IInputSource inputSource
    {
        get
        {
            return _inputSource;
        }
    }

    [CustomObfuscation(rename = false)]
    public override InputSource inputSourceType
    {
        get
        {
            return InputSource.Linux;
        }
    }

    [CustomObfuscation(rename = false)]
    public override void Initialize()
    {
        // Non-joystick sources build no registry and no controller list, and Update returns before
        // it would touch them.
        if (!_isJoystickSource)
        {
            return;
        }
        _joystickInfoStore = new JoystickIdentityRegistry();
        // The first scan has no previous list, so every device gets ids from history or fresh
        // ones, and each gets a connected event.
        UpdateRegisteredLinuxControllerList();
    }

    [CustomObfuscation(rename = false)]
    public override void Update(UpdateLoopType updateLoop)
    {
        // The input source is pumped every frame, even for non-joystick sources.
        if (_inputSource != null) _inputSource.Update();

        if (!_isJoystickSource)
        {
            return;
        }

        // A rescan happens only when a connect, disconnect or device change was signalled since
        // the last frame.
        if (_registerNewControllerArrivals)
        {
            CheckForNewControllerArrivals();
        }

        // Devices are updated before UpdateControllerInfo reads their values, and UpdateFinished
        // runs only after every joystick has been polled.
        if (_inputSource != null) _inputSource.UpdateDevices(updateLoop);

        UpdateControllerInfo();

        if (_inputSource != null) _inputSource.UpdateFinished();
    }

    [CustomObfuscation(rename = false)]
    public override void OnDestroy()
    {
        if (knownLinuxControllers != null)
        {
            // Releases the device of each tracked joystick before the input source itself is
            // disposed.
            for (int i = 0, max = knownLinuxControllers.Count; i < max; i++)
            {
                if (knownLinuxControllers[i] == null) continue;
                IInputDevice device = knownLinuxControllers[i].hardwareJoystick;
                if (device != null) device.Release();
            }
        }
        if (_inputSource != null) ((IDisposable)_inputSource).Dispose();
    }

    [CustomObfuscation(rename = false)]
    public override Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate()
    {
        return _inputDataUpdateDelegate;
    }

    [CustomObfuscation(rename = false)]
    public override void UpdateControllerData(int inputManagerId, ControllerDataUpdater data)
    {
        // Linear search by inputManagerId over the live entries. An id with no matching joystick
        // leaves data untouched.
        if (!_isJoystickSource) return;
        // Find the controller with the matching id
        for (int i = 0; i < linuxJoystickCount; i++)
        {
            if (knownLinuxControllers[i].inputManagerId != inputManagerId) continue;
            knownLinuxControllers[i].FillData(data);
            return;
        }
    }

    [CustomObfuscation(rename = false)]
    public override void SystemDeviceConnected()
    {
        if (_isJoystickSource)
        {
            // Only raises the flag; the rescan itself waits for the next Update.
            _registerNewControllerArrivals = true;
        }
        if (this._SystemDeviceConnectedEvent != null) this._SystemDeviceConnectedEvent();
    }

    [CustomObfuscation(rename = false)]
    public override void SystemDeviceDisconnected()
    {
        if (_isJoystickSource)
        {
            _registerNewControllerArrivals = true;
        }
        if (this._SystemDeviceDisconnectedEvent != null) this._SystemDeviceDisconnectedEvent();
    }

    [CustomObfuscation(rename = false)]
    public override IUnifiedMouseSource GetUnifiedMouseSource()
    {
        // This manager supplies no unified mouse or keyboard; callers always get null.
        return null;
    }

    [CustomObfuscation(rename = false)]
    public override IUnifiedKeyboardSource GetUnifiedKeyboardSource()
    {
        return null;
    }

    // Stores new joysticks in the controller list, matching against previous controllers when possible
    private void UpdateRegisteredLinuxControllerList()
    {
        // Rescans all connected devices and rebuilds the list from them.
        UpdateRegisteredLinuxControllerList(GetConnectedJoysticks());
    }

    private void UpdateRegisteredLinuxControllerList(IList<IInputDevice> connectedControllers)
    {
        int count = 0;
        // We need to change entries which disconnect so detect changes
        var previousLinuxJoysticks = knownLinuxControllers;
        // The old list and count are kept so ids can be carried over and connection changes found
        // by comparing the two lists.
        int previousLinuxControllerCount = linuxJoystickCount;

        // A fresh list is built every time; old BridgedJoystick objects are only read from, never
        // reused.
        knownLinuxControllers = new List<BridgedJoystick>();

        for (int i = 0, max = connectedControllers.Count; i < max; i++)
        {
            // Null devices are skipped, so count can end up below connectedControllers.Count.
            if (connectedControllers[i] == null) continue;
            IInputDevice device = connectedControllers[i];
            IController controller = device;

            BridgedJoystick newEntry = new BridgedJoystick(_hardwareMapProvider);
            newEntry.hardwareJoystick = device;

            // Identifiers and input source info
            newEntry.deviceInstanceGuid = controller.InstanceGuid;
            newEntry.instanceName = controller.Name;
            // Both instance and product name take the device's Name.
            newEntry.productName = controller.Name;
            newEntry.systemDeviceName = controller.SystemDeviceName;
            newEntry.pidVid = controller.PidVid;
            newEntry.productId = controller.ProductId;
            newEntry.productVersion = controller.ProductVersion;
            newEntry.controllerKind = controller.Device;

            newEntry.sortKey = device.InstanceId;
            newEntry.hardwareAxes = device.AxisCount;
            newEntry.hardwareButtons = device.ButtonCount;
            newEntry.hardwareHats = device.HatCount;

            newEntry.isBluetooth = controller.IsBluetooth;
            newEntry.supportsVibration = controller.VibrationSupported;
            newEntry.vibrationMotorCount = controller.VibrationMotorCount;
            newEntry.extension = controller.Extension;

            // The device is reset before ComputeIdentity, which already polls first values through
            // Update.
            controller.Reset();
            // ComputeIdentity needs the fields set above: it hashes systemDeviceName and pidVid
            // and passes the hardware details to the map provider.
            newEntry.ComputeIdentity();

            knownLinuxControllers.Add(newEntry);
            count++;
        }

        linuxJoystickCount = count;

        // Assign inputmanagerids
        AssignDeviceIndicesToLinuxControllers(previousLinuxControllerCount, count, previousLinuxJoysticks, knownLinuxControllers);

        for (int i = 0; i < count; i++)
        {
            // By now ids are assigned and the list is sorted by inputManagerId, so listeners see
            // final ids in ascending order.
            if (this._UpdateControllerInfoEvent != null) this._UpdateControllerInfoEvent(new UpdateControllerInfoEventArgs(knownLinuxControllers[i]));
        }

        // Reports each old joystick whose instance GUID is absent from the new list as
        // disconnected. On the first scan the old list is null and this call returns at once.
        FindDisconnectedControllers(previousLinuxJoysticks, knownLinuxControllers, false);
        // Same comparison with the lists swapped: each new joystick whose instance GUID was not in
        // the old list is reported as connected. A device present in both lists raises neither
        // event.
        FindDisconnectedControllers(knownLinuxControllers, previousLinuxJoysticks, true);
    }

    private void UpdateControllerInfo()
    {
        for (int i = 0; i < linuxJoystickCount; i++)
        {
            BridgedJoystick joystick = knownLinuxControllers[i];
            // Per-frame poll that refreshes each joystick's cached axis and button values.
            if (joystick != null) joystick.Update();
        }
    }

    private IList<IInputDevice> GetConnectedJoysticks()
    {
        return _inputSource.GetJoysticks<IInputDevice>();
    }

    // Get device indices for new arrivals where device indices are preserved where possible
    private void AssignDeviceIndicesToLinuxControllers(int previousControllerCount, int controllerCount, List<BridgedJoystick> previousLinuxControllers,
        List<BridgedJoystick> sortedControllers)
    {
        // Sorting by sortKey (the device InstanceId) fixes the order in which unassigned joysticks
        // are visited, so fresh ids are handed out in instance order.
        if (controllerCount > 0)
        {
            sortedControllers.Sort(BridgedJoystick.CompareBySortKey);
        }

        // Ids are carried over from the previous list only when both lists are non-empty; the
        // history steps below still run on the first scan.
        if (previousControllerCount > 0 && controllerCount > 0)
        {
            // 1. Take over exact matches from the previously connected controllers
            AssignDeviceIndicesFromPreviousControllers(controllerCount, sortedControllers, previousControllerCount, previousLinuxControllers, JoystickIdentityRegistry.MatchMode.Exact);
            // 2. Take over approximate matches from the previously connected controllers
            AssignDeviceIndicesFromPreviousControllers(controllerCount, sortedControllers, previousControllerCount, previousLinuxControllers, JoystickIdentityRegistry.MatchMode.Approximate);
        }
        // 3. Assign ids from the history of registered controllers
        AssignDeviceIndicesAddingToHistory(controllerCount, sortedControllers, JoystickIdentityRegistry.MatchMode.Exact);
        // Exact history matches are tried for every joystick before any approximate one. A device
        // with its own instance GUID in history therefore claims that entry before a look-alike of
        // the same model can.
        AssignDeviceIndicesAddingToHistory(controllerCount, sortedControllers, JoystickIdentityRegistry.MatchMode.Approximate);
        // 4. For any which still not assigned, use the next free id
        for (int i = 0; i < controllerCount; i++)
        {
            BridgedJoystick controller = sortedControllers[i];
            // A joystick that no pass matched gets the smallest id unused in the new list, a new
            // Rewired id from the provider, and a registry entry. For example, with ids 0 and 2
            // taken it gets 1.
            if (controller != null && controller.inputManagerId < 0)
            {
                controller.inputManagerId = GetNextFreeInputManagerId(sortedControllers);
                controller.rewiredId = _nextRewiredIdProvider.Invoke();
                _joystickInfoStore.Register(controller);
            }
        }
        // The final order is by inputManagerId. Every entry has an id by now, because step 4 fills
        // any that are still at -1.
        sortedControllers.Sort(BridgedJoystick.CompareByInputManagerId);
    }

    private bool InputManagerIdIsAvailable(List<BridgedJoystick> controllers, int id)
    {
        // True when no non-null entry holds id. Unassigned entries hold -1, so they never block a
        // real id.
        for (int i = 0, count = controllers.Count; i < count; i++)
        {
            if (controllers[i] != null && (controllers[i].inputManagerId == id)) return false;
        }
        return true;
    }

    private int GetNextFreeInputManagerId(List<BridgedJoystick> controllers)
    {
        // Counts up from 0 and returns the first id no entry holds. The loop ends because the list
        // is finite. For example, held ids {0, 1, 3, -1} give 2.
        int id = 0;
        while (true)
        {
            bool isTaken = false;
            for (int i = 0, count = controllers.Count; i < count; i++)
            {
                if (controllers[i] != null && (controllers[i].inputManagerId == id))
                {
                    isTaken = true;
                    break;
                }
            }
            if (!isTaken) return id;
            id++;
        }
    }

    private bool PreviousEntryAppearsAvailable(List<BridgedJoystick> controllers, int rewiredId)
    {
        // Returns true when an entry already carries rewiredId, meaning that Rewired id is taken
        // in the new list. Callers skip such candidates so one Rewired id never goes to two
        // connected joysticks. A null list yields false.
        if (controllers == null) return false;
        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i].rewiredId == rewiredId) return true;
        }
        return false;
    }

    private void AssignDeviceIndicesFromPreviousControllers(int controllerCount, List<BridgedJoystick> newControllers, int previousControllerCount,
        List<BridgedJoystick> oldControllers, JoystickIdentityRegistry.MatchMode matchMode)
    {
        // Exact needs a score of 2: same Rewired id, or same element counts and instance GUID.
        // Approximate also accepts 1: same element counts and stable GUID.
        int minimumScore = matchMode == JoystickIdentityRegistry.MatchMode.Exact ? 2 : 1;

        for (int i = 0; i < controllerCount; i++)
        {
            var newJoystick = newControllers[i];
            // New joysticks start at -1; those that got an id in an earlier pass are skipped.
            if (newJoystick == null || newJoystick.inputManagerId >= 0) continue;

            for (int j = 0; j < previousControllerCount; j++)
            {
                var oldJoystick = oldControllers[j];
                if (oldJoystick == null) continue;
                // An old joystick whose Rewired id is already on a new joystick cannot be reused.
                if (PreviousEntryAppearsAvailable(newControllers, oldJoystick.rewiredId)) continue;
                if (newJoystick.ScoreMatch(oldJoystick) < minimumScore) continue;

                // The first qualifying old joystick wins. Its ids and last input values are
                // copied, and the registry records the new instance under those ids.
                newJoystick.CopyStateFrom(oldJoystick);
                _joystickInfoStore.Register(newJoystick);
                break;
            }
        }
    }

    private void AssignDeviceIndicesAddingToHistory(int controllerCount, List<BridgedJoystick> newControllers, JoystickIdentityRegistry.MatchMode matchMode)
    {
        for (int i = 0; i < controllerCount; i++)
        {
            var newJoystick = newControllers[i];
            if (newJoystick == null || newJoystick.inputManagerId >= 0) continue;

            JoystickIdentityRegistry.IdentityEntry previousEntry = null;
            // Scans history entries in registration order and takes the first whose Rewired id is
            // not already on a new joystick and whose manager id is assigned (not negative).
            foreach (var entry in _joystickInfoStore.FindMatches(newJoystick, matchMode))
            {
                // Skip entries whose id is already used by a connected controller
                if (!PreviousEntryAppearsAvailable(newControllers, entry.entryRewiredId) && entry.managerId >= 0)
                {
                    previousEntry = entry;
                    break;
                }
            }
            if (previousEntry == null) continue;

            int inputManagerId = previousEntry.managerId;
            // The remembered manager id may already belong to a joystick assigned in this rescan.
            // In that case the next free id is used and written back to the entry so history stays
            // in step.
            if (!InputManagerIdIsAvailable(newControllers, inputManagerId))
            {
                inputManagerId = GetNextFreeInputManagerId(newControllers);
                previousEntry.managerId = inputManagerId;
            }
            newJoystick.inputManagerId = inputManagerId;
            // The Rewired id always comes from history, even when the manager id had to change.
            newJoystick.rewiredId = previousEntry.entryRewiredId;
            _joystickInfoStore.Register(newJoystick);
        }
    }

    // Refreshes the controller list if the connected joysticks changed
    private void CheckForNewControllerArrivals()
    {
        var linuxJoysticks = GetConnectedJoysticks();
        // A rebuild happens only when the set of instance GUIDs differs. A signal with the same
        // devices present just clears the flag.
        if (LinuxJoystickCountChanged(linuxJoysticks))
        {
            UpdateRegisteredLinuxControllerList(linuxJoysticks);
        }

        // Cleared even when nothing changed, so the next rescan waits for another signal.
        _registerNewControllerArrivals = false;
    }

    private bool LinuxJoystickCountChanged(IList<IInputDevice> controllers)
    {
        int count;
        {
            // First check: any connected device whose GUID is not tracked counts as a change.
            // Swapping one pad for another therefore counts even though the count is the same.
            count = controllers.Count;
            for (int i = 0; i < count; i++)
            {
                if (controllers[i] != null && !ExistingJoystickIdContainsJoystickInstanceId(controllers[i].InstanceGuid)) return true;
            }
        }
        {
            // Second check: any tracked joystick whose GUID is no longer among the connected
            // devices counts as a change.
            count = knownLinuxControllers.Count;
            for (int i = 0; i < count; i++)
            {
                if (knownLinuxControllers[i] != null && !ConnectedJoystickContainsJoystickInstanceOf(controllers, knownLinuxControllers[i].deviceInstanceGuid)) return true;
            }
        }
        return false;
    }

    private bool ExistingJoystickIdContainsJoystickInstanceId(Guid instanceId)
    {
        // Scans backwards; only whether a match exists matters, so the order is irrelevant.
        for (int i = knownLinuxControllers.Count; --i >= 0;)
        {
            if (knownLinuxControllers[i] != null && knownLinuxControllers[i].deviceInstanceGuid == instanceId) return true;
        }
        return false;
    }

    private bool ConnectedJoystickContainsJoystickInstanceOf(IList<IInputDevice> updatedControllers, Guid instanceId)
    {
        for (int i = 0, max = updatedControllers.Count; i < max; i++)
        {
            if (updatedControllers[i] == null) continue;
            if (updatedControllers[i].InstanceGuid == instanceId) return true;
        }
        return false;
    }

    private void FindDisconnectedControllers(List<BridgedJoystick> target, List<BridgedJoystick> source, bool connected)
    {
        // Raises a connection event (with the connected flag) for each non-null target entry whose
        // instance GUID appears nowhere in source. A null source counts as empty, so every target
        // entry is reported.
        if (target == null) return;
        int targetCount = (target != null) ? target.Count : 0;
        int sourceCount = (source != null) ? source.Count : 0;
        for (int i = 0; i < targetCount; i++)
        {
            var t = target[i];
            if (t == null) continue;

            // Ensure target is not present in the source
            bool foundSimilar = false;

            if (source != null)
            {
                for (int j = 0; j < sourceCount; j++)
                {
                    var s = source[j];
                    if (s == null) continue;

                    if (t.deviceInstanceGuid == s.deviceInstanceGuid)
                    {
                        foundSimilar = true;
                        break;
                    }
                }
            }

            if (!foundSimilar)
            {
                OnControllerConnectionChanged(target[i], connected);
            }
        }
    }

    private void OnControllerConnectionChanged(BridgedJoystick joystick, bool connected)
    {
        if (connected)
        {
            // A connected event carries a fully filled BridgedController; a disconnected event
            // carries only the Rewired id.
            if (this._DeviceConnectedEvent != null) this._DeviceConnectedEvent(joystick.ToBridgedController());
        }
        else if (this._DeviceDisconnectedEvent != null)
        {
            this._DeviceDisconnectedEvent(joystick.ToControllerDisconnectedEventArgs());
        }
    }

    private void LinuxInputSource_DeviceChangedEvent()
    {
        if (_isJoystickSource)
        {
            _registerNewControllerArrivals = true;
        }
        // Going through SystemDeviceConnected means every device change from the input source,
        // removals included, is also reported as a system connect event.
        SystemDeviceConnected();
    }

    /// <summary>
    /// Wraps one device. It holds the identity fields, caches axis and button values translated
    /// through its hardware map on each Update, and hands them out through FillData. Both ids start
    /// at -1, meaning unassigned, until AssignDeviceIndicesToLinuxControllers sets them.
    /// </summary>
    private class BridgedJoystick : IInputManagerJoystickPublic
    {
        private int __rewiredId;
        private int __inputManagerId;

        // Identifiers and input source info
        public Guid hardwareGuid;
        public string controllerName;
        public IInputDevice hardwareJoystick;
        public InputDeviceType controllerKind;
        public string instanceName;
        public string productName;
        public string systemDeviceName;
        public int productId;
        public int productVersion;
        public Guid deviceInstanceGuid;
        public PidVid pidVid;
        /// <summary>
        /// Computed in ComputeIdentity from the system device name and product GUID. It stays the
        /// same for a given model and name when the instance GUID changes, which makes approximate
        /// matching possible.
        /// </summary>
        public Guid stableGuid;

        /// <summary>
        /// Set from the device InstanceId and used only to order joysticks before ids are assigned.
        /// </summary>
        public int sortKey;
        /// <summary>
        /// axisTotal and buttonTotal are the element counts Rewired sees. They size the cached
        /// arrays and must equal the data updater's counts in FillData. hardwareAxes,
        /// hardwareButtons and hardwareHats are the raw device counts.
        /// </summary>
        public int axisTotal;
        public int buttonTotal;
        public int hardwareAxes;
        public int hardwareButtons;
        public int hardwareHats;

        public bool isBluetooth;
        public bool supportsVibration;
        public int vibrationMotorCount;

        /// <summary>
        /// Values from the last Update, indexed by hardware map element, not by raw device element.
        /// </summary>
        private float[] axisValues;
        private bool[] buttonValues;

        private HardwareJoystickMap_InputManager _hardwareMap;
        private Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> _hardwareMapProvider;

        /// <summary>
        /// True when the hardware map's GUID is empty; only then are fallback d-pad hats generated.
        /// </summary>
        private bool isUnknownType;

        /// <summary>
        /// Latches true once the device has reported input and is never reset.
        /// </summary>
        private bool receivedInput;

        private Controller.Extension _extension;

        [CustomObfuscation(rename = false)]
        public int rewiredId
        {
            get
            {
                return __rewiredId;
            }
            set
            {
                __rewiredId = value;
            }
        }

        [CustomObfuscation(rename = false)]
        public int inputManagerId
        {
            get
            {
                return __inputManagerId;
            }
            set
            {
                __inputManagerId = value;
            }
        }

        [CustomObfuscation(rename = false)]
        public string name
        {
            get
            {
                // Falls back to the product name when the map only supplies the generic unknown
                // name.
                return (controllerName == "Unknown Controller") ? productName : controllerName;
            }
        }

        [CustomObfuscation(rename = false)]
        public long? systemId
        {
            get
            {
                // Null while no input-manager id is assigned.
                if (__inputManagerId < 0) return null;
                return (long)__inputManagerId;
            }
        }

        [CustomObfuscation(rename = false)]
        public int unityId
        {
            get
            {
                // Always 0.
                return 0;
            }
        }

        [CustomObfuscation(rename = false)]
        public Guid instanceGuid
        {
            get
            {
                return deviceInstanceGuid;
            }
        }

        [CustomObfuscation(rename = false)]
        public Guid persistentGuid
        {
            get
            {
                // Returns the same value as instanceGuid.
                return instanceGuid;
            }
        }

        [CustomObfuscation(rename = false)]
        public Controller.Extension extension
        {
            get
            {
                return _extension;
            }
            set
            {
                _extension = value;
            }
        }

        [CustomObfuscation(rename = false)]
        public void SetVibration(float amount, int motorIndex)
        {
            // The arguments are passed on as motor index first, then amount.
            hardwareJoystick.SetVibration(motorIndex, amount, false);
        }

        [CustomObfuscation(rename = false)]
        public void StopVibration()
        {
            hardwareJoystick.StopVibration();
        }

        public BridgedJoystick(Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> hardwareMapProvider)
        {
            _hardwareMapProvider = hardwareMapProvider;
            // -1 marks both ids as unassigned for the id-assignment passes.
            __inputManagerId = -1;
            __rewiredId = -1;
        }

        public void ComputeIdentity()
        {
            // SHA1 hash of the system name plus the product GUID string, so it is independent of
            // the instance GUID.
            stableGuid = MiscTools.CreateGuidHashSHA1(systemDeviceName + pidVid.ToProductGuid().ToString());

            axisTotal = hardwareAxes;
            // Provisional totals that count each hat as 8 buttons, e.g. 12 buttons and 1 hat give
            // 20. UpdateHardwareMap then replaces both with the map's counts.
            buttonTotal = hardwareButtons + hardwareHats * 8;

            // The map is looked up from the hardware fields already set, so this must come after
            // they are filled.
            UpdateHardwareMap();

            hardwareGuid = _hardwareMap.hardwareMapIdentifier.guid;
            controllerName = _hardwareMap.controllerName;

            isUnknownType = hardwareGuid == Guid.Empty;

            // The arrays are sized from the map-derived totals, so they must be created after
            // UpdateHardwareMap.
            axisValues = new float[axisTotal];
            buttonValues = new bool[buttonTotal];

            // First poll, so the values are current before any id or state is copied over.
            Update();
        }

        // Duplicate the values contained in the updated object, but not the object itself
        public void CopyStateFrom(BridgedJoystick update)
        {
            // Both objects must already have run ComputeIdentity so their arrays exist. Only the
            // overlapping prefix is copied: a 10-button source into a 12-button target fills the
            // first 10 and leaves the rest.
            if (update == null) return;

            __inputManagerId = update.__inputManagerId;
            __rewiredId = update.__rewiredId;

            for (int i = 0; i < MathTools.Min(buttonValues.Length, update.buttonValues.Length); i++)
            {
                buttonValues[i] = update.buttonValues[i];
            }

            for (int i = 0; i < MathTools.Min(axisValues.Length, update.axisValues.Length); i++)
            {
                axisValues[i] = update.axisValues[i];
            }

            receivedInput = update.receivedInput;
        }

        [CustomObfuscation(rename = false)]
        public void Update()
        {
            UpdateAxisValues();
            UpdateButtonValues();

            // Latches: once the device reports input, the flag stays set.
            if (!receivedInput && hardwareJoystick.HasReceivedInput) receivedInput = true;
        }

        [CustomObfuscation(rename = false)]
        public void FillData(ControllerDataUpdater dataUpdater)
        {
            // The updater must have been built for this map's axis and button counts, or this
            // throws before anything is copied.
            if (axisTotal != dataUpdater.axisCount || buttonTotal != dataUpdater.buttonCount) throw new Exception("This controller signature does not match the data object!");
            for (int i = 0; i < axisTotal; i++)
            {
                dataUpdater.axisValues[i] = axisValues[i];
            }

            for (int i = 0; i < buttonTotal; i++)
            {
                dataUpdater.buttonValues[i] = buttonValues[i];
            }

            // Only ever raises the updater's flag; it is never cleared here.
            if (receivedInput && !dataUpdater.hasReceivedInput) dataUpdater.hasReceivedInput = true;
        }

        public int ScoreMatch(BridgedJoystick controller)
        {
            // A matching Rewired id scores 2 before the element counts are even checked.
            if (controller.__rewiredId == __rewiredId) return 2;

            // Any difference in axis, button or hat count rules out a match.
            if (hardwareAxes != controller.hardwareAxes)
            {
                return 0;
            }

            if (hardwareButtons != controller.hardwareButtons)
            {
                return 0;
            }

            if (hardwareHats != controller.hardwareHats)
            {
                return 0;
            }

            // Same instance GUID scores 2, same stable GUID only 1; anything else scores 0.
            if (controller.deviceInstanceGuid == deviceInstanceGuid) return 2;

            if (controller.stableGuid == stableGuid) return 1;

            return 0;
        }

        private BridgedControllerHWInfo CreateControllerHWInfoObject()
        {
            BridgedControllerHWInfo info = new BridgedControllerHWInfo();
            FillControllerHWInfoObject(info);
            return info;
        }

        [CustomObfuscation(rename = false)]
        public BridgedController ToBridgedController()
        {
            BridgedController controller = new BridgedController();
            FillControllerHWInfoObject(controller);
            return controller;
        }

        [CustomObfuscation(rename = false)]
        public ControllerDisconnectedEventArgs ToControllerDisconnectedEventArgs()
        {
            // Only the Rewired id is needed to identify the controller that went away.
            return new ControllerDisconnectedEventArgs(__rewiredId);
        }

        private void UpdateAxisValues()
        {
            if (axisTotal <= 0) return;

            // Only Linux hardware maps are translated; for any other platform the cached axis
            // values are left as they are.
            if (_hardwareMap.map.platform == InputPlatform.Linux)
            {
                // Each original axis, in map order, fills the slot with the same index.
                Platform_Linux_Base.Axis[] axes = (_hardwareMap.map as Platform_Linux_Base).Axes_orig;
                if (axes == null) return;
                for (int i = 0; i < axes.Length; i++)
                {
                    UpdateAxisValue(axes[i], i);
                }
            }
        }

        private void UpdateButtonValues()
        {
            if (buttonTotal <= 0) return;

            if (_hardwareMap.map.platform == InputPlatform.Linux)
            {
                Platform_Linux_Base.Button[] buttons = (_hardwareMap.map as Platform_Linux_Base).Buttons_orig;
                if (buttons == null) return;
                for (int i = 0; i < buttons.Length; i++)
                {
                    UpdateButtonValue(buttons[i], i);
                }
            }

        }

        private void UpdateAxisValue(Platform_Linux_Base.Axis axis, int axisIndex)
        {
            // Throws when the map lists more original axes than axisTotal, which comes from the
            // map's axisCount.
            if (axisIndex >= axisTotal) throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");
            axisValues[axisIndex] = GetLinuxAxis(axis);
        }

        private void UpdateButtonValue(Platform_Linux_Base.Button button, int buttonIndex)
        {
            if (buttonIndex >= buttonTotal) throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");
            buttonValues[buttonIndex] = GetButton(button);
        }

        private float GetLinuxAxis(Platform_Linux_Base.Axis axisMap)
        {
            if (axisMap.sourceType == HardwareElementSourceTypeWithHat.Axis)
            {
                int sourceAxis = axisMap.sourceAxis;
                // An out-of-range source axis reads as 0 rather than throwing.
                if (sourceAxis < 0 || sourceAxis >= hardwareAxes || sourceAxis >= 56) return 0.0f;

                return hardwareJoystick.GetAxisValue(sourceAxis);
            }
            if (axisMap.sourceType == HardwareElementSourceTypeWithHat.Button)
            {
                int sourceButton = axisMap.sourceButton;
                if (sourceButton < 0 || sourceButton >= hardwareButtons || sourceButton >= 256) return 0.0f;

                if (!hardwareJoystick.IsButtonPressed(sourceButton)) return 0.0f;

                // A button mapped onto an axis gives +1 or -1 when pressed, depending on the
                // contribution pole, and 0 when released.
                return (axisMap.buttonAxisContribution == Pole.Positive) ? 1.0f : -1.0f;
            }
            if (axisMap.sourceType == HardwareElementSourceTypeWithHat.Hat)
            {
                int sourceHat = axisMap.sourceHat;
                if (sourceHat < 0 || sourceHat >= hardwareHats || sourceHat >= 4) return 0.0f;
                int hatDirectionAngle = hardwareJoystick.GetHatAngle(sourceHat);
                // A negative angle means the hat is centered, which reads as 0.
                if (hatDirectionAngle < 0) return 0.0f;
                float val;
                if (axisMap.sourceHatDirection == AxisDirection.Vertical)
                {
                    val = HatDirectionToAngle(hatDirectionAngle, AxisDirection.Vertical);
                    // A half-range mapping keeps only its own sign. For example, a Positive range
                    // returns 0 while the hat points down.
                    if (axisMap.sourceHatRange != Rewired.AxisRange.Full)
                    {
                        if (axisMap.sourceHatRange == Rewired.AxisRange.Positive)
                        {
                            if (val < 0.0f) return 0.0f;
                        }
                        else
                        {
                            if (val > 0.0f) return 0.0f;
                        }
                    }
                }
                else
                {
                    val = HatDirectionToAngle(hatDirectionAngle, AxisDirection.Horizontal);
                    if (axisMap.sourceHatRange != Rewired.AxisRange.Full)
                    {
                        if (axisMap.sourceHatRange == Rewired.AxisRange.Positive)
                        {
                            if (val < 0.0f) return 0.0f;
                        }
                        else
                        {
                            if (val > 0.0f) return 0.0f;
                        }
                    }
                }
                // Inversion is applied after the range filter.
                if (axisMap.invert) val *= -1.0f;
                return val;
            }
            // Any other source type reads as 0.
            return 0.0f;
        }

        private bool GetButton(Platform_Linux_Base.Button buttonMap)
        {
            if (buttonMap.sourceType == HardwareElementSourceTypeWithHat.Button)
            {
                int i;
                // If any listed button is held, this mapped button reads as released.
                if (buttonMap.ignoreIfButtonsActive)
                {
                    for (i = 0; i < buttonMap.ignoreIfButtonsActiveButtons.Length; i++)
                    {
                        if (hardwareJoystick.IsButtonPressed(buttonMap.ignoreIfButtonsActiveButtons[i])) return false;
                    }
                }

                // Every listed button must be held. An empty list yields false, because res is
                // never set.
                if (buttonMap.requireMultipleButtons)
                {
                    bool res = false;
                    for (int j = 0; j < buttonMap.requiredButtons.Length; j++)
                    {
                        if (!hardwareJoystick.IsButtonPressed(buttonMap.requiredButtons[j])) return false;
                        res = true;
                    }
                    if (res) return true;
                    return false;
                }
                int sourceButton = buttonMap.sourceButton;
                // An out-of-range source button reads as released.
                if (sourceButton < 0 || sourceButton >= hardwareButtons || sourceButton >= 256) return false;
                return hardwareJoystick.IsButtonPressed(sourceButton);
            }
            if (buttonMap.sourceType == HardwareElementSourceTypeWithHat.Axis)
            {
                int sourceAxis = buttonMap.sourceAxis;
                if (sourceAxis < 0 || sourceAxis >= hardwareAxes || sourceAxis >= 56) return false;
                float linuxAxis = hardwareJoystick.GetAxisValue(sourceAxis);
                // The dead zone is inclusive: a value exactly equal to axisDeadZone reads as
                // released.
                if (MathTools.Abs(linuxAxis) <= buttonMap.axisDeadZone) return false;
                // Only deflection towards the configured pole counts as pressed.
                if (buttonMap.sourceAxisPole == Pole.Positive)
                {
                    if (linuxAxis < 0.0f) return false;
                }
                else
                {
                    if (linuxAxis > 0.0f) return false;
                }
                return true;
            }
            if (buttonMap.sourceType == HardwareElementSourceTypeWithHat.Hat)
            {
                int sourceHat = buttonMap.sourceHat;
                if (sourceHat < 0 || sourceHat >= hardwareHats || sourceHat >= 4) return false;
                // The direction index runs 0 to 7 clockwise from Up and is scaled by 4500 in
                // HatAngleMatches.
                switch (buttonMap.sourceHatDirection)
                {
                    case HatDirection.Up:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 0, buttonMap.sourceHatType);
                    case HatDirection.UpRight:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 1, buttonMap.sourceHatType);
                    case HatDirection.Right:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 2, buttonMap.sourceHatType);
                    case HatDirection.DownRight:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 3, buttonMap.sourceHatType);
                    case HatDirection.Down:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 4, buttonMap.sourceHatType);
                    case HatDirection.DownLeft:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 5, buttonMap.sourceHatType);
                    case HatDirection.Left:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 6, buttonMap.sourceHatType);
                    case HatDirection.UpLeft:
                        return HatAngleMatches(hardwareJoystick.GetHatAngle(sourceHat), 7, buttonMap.sourceHatType);
                }
            }
            return false;
        }

        private bool HatAngleMatches(int angle, int direction, HatType hatType)
        {
            // A full turn is 36000 units here, so the eight directions are 4500 apart. A negative
            // angle means centered and never matches.
            if (angle < 0) return false;

            // Hats force 4-way on unknown controllers
            if (_hardwareMap.isUnknownController && !InputTools.HandleForced4WayHatsOnUnknownControllers(direction, ref hatType)) return false;

            int directionAngle = 4500 * direction;
            if (hatType == HatType.FourWay)
            {
                // A four-way hat matches only its exact direction angle.
                if (angle != directionAngle) return false;
            }
            int leftAngle, rightAngle;
            // Half-width of the accepted window: 4500 for four-way, 9000 for eight-way.
            if (hatType == HatType.FourWay)
            {
                leftAngle = 31500;
                rightAngle = 4500;
            }
            else
            {
                leftAngle = 27000;
                rightAngle = 9000;
            }
            // Near Up, the angle is wrapped below 0. For example, 31500 becomes -4500, which lies
            // within ±9000 of Up for an eight-way hat.
            if (direction == 0 && angle > leftAngle) angle -= 36000;
            // Open window around the direction. For example, Right (9000) on an eight-way hat
            // accepts 4500 but not 0 or 18000, so UpRight and DownRight also press Right.
            if (angle < (directionAngle + rightAngle) && angle > (directionAngle - rightAngle))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private float HatDirectionToAngle(int angle, AxisDirection direction)
        {
            // Returns an axis value of +1, -1 or 0 for a hat angle; a centered hat (negative
            // angle) gives 0.
            if (angle < 0) return 0.0f;
            if (direction == AxisDirection.Vertical)
            {
                // Vertical: angles above 27000 or below 9000 give +1, angles strictly between them
                // give -1, and exactly 9000 or 27000 (pure left or right) give 0.
                if (angle > 27000 || angle < 9000) return 1.0f;
                if (angle < 27000 && angle > 9000) return -1.0f;
                return 0.0f;
            }
            // Horizontal
            if (angle > 0 && angle < 18000) return 1.0f;
            if (angle > 18000) return -1.0f;
            return 0.0f;
        }

        private ControlDeviceType ToControlDeviceType(InputDeviceType deviceType)
        {
            if (deviceType == InputDeviceType.Keyboard) return ControlDeviceType.Keyboard;
            if (deviceType == InputDeviceType.Joystick) return ControlDeviceType.Joystick;
            if (deviceType == InputDeviceType.Gamepad) return ControlDeviceType.Gamepad;
            if (deviceType == InputDeviceType.Mouse) return ControlDeviceType.Mouse;
            // Any other device kind maps to Unknown.
            return ControlDeviceType.Unknown;
        }

        private void UpdateHardwareMap()
        {
            // The provider chooses a map from the hardware info, which therefore needs every
            // identity field filled in first.
            _hardwareMap = _hardwareMapProvider.Invoke(CreateControllerHWInfoObject());
            if (_hardwareMap == null)
            {
                Logger.LogError("Default hardware map not found!");
                return;
            }
            if (_hardwareMap.useSystemName && !string.IsNullOrEmpty(systemDeviceName))
            {
                // Runs of whitespace collapse to single spaces and the ends are trimmed. For
                // example, "  Pad   X " becomes "Pad X"; an all-blank name keeps the map's own
                // name.
                var customDeviceName = Regex.Replace(systemDeviceName, @"\s+", " ");
                customDeviceName = customDeviceName.Trim(); // remove whitespace from start and end
                if (!string.IsNullOrEmpty(customDeviceName))
                {
                    _hardwareMap.controllerName = customDeviceName;
                }
            }
            // These overwrite the provisional totals from ComputeIdentity.
            axisTotal = _hardwareMap.axisCount;
            buttonTotal = _hardwareMap.buttonCount;
        }

        // Generate a platform-specific hardware identifier for bindings
        private string GenerateHardwareMapIdentifier()
        {
            // Joins platform, source, product name, product id and product GUID, then formats the
            // result through InputTools.
            return InputTools.FormatHardwareIdentifierString(
                String.Format("{0}{1}{2}{3}{4}",
                    ReInput.currentPlatform.ToString(),
                    hardwareJoystick.Source,
                    productName,
                    productId,
                    pidVid.ToProductGuid())
            );
        }

        private void FillControllerHWInfoObject(BridgedControllerHWInfo info)
        {
            // Identifiers and input source info
            info.inputManagerSource = InputSource.Linux;
            info.inputSource = hardwareJoystick.Source;
            info.deviceType = ToControlDeviceType(controllerKind);
            info.hardwareIdentifier = GenerateHardwareMapIdentifier();

            info.hardwareAxisCount = hardwareAxes;
            info.hardwareButtonCount = hardwareButtons;
            info.hardwareHatCount = hardwareHats;

            info.hw_productName = productName;
            info.hw_deviceGuid = deviceInstanceGuid;
            info.hw_productId = productId;
            info.hw_pidVid = pidVid;
            info.hw_isBluetoothDevice = isBluetooth;
            // Both the Bluetooth name and the system name are taken from systemDeviceName.
            info.hw_bluetoothDeviceName = systemDeviceName;
            info.hw_systemDeviceName = systemDeviceName;

            info.hw_supportsVibration = supportsVibration;
            info.hw_localVibrationMotorCount = vibrationMotorCount;
        }

        private void FillControllerHWInfoObject(BridgedController controller)
        {
            // The shared hardware fields are filled first, then the controller-specific ones.
            FillControllerHWInfoObject((BridgedControllerHWInfo)controller);

            // Links the controller back to this joystick.
            controller.sourceJoystick = this;

            // Controller Type
            controller.gameHardwareMap = _hardwareMap.ToGameHardwareControllerMap();

            // Identifiers and input source info
            controller.instanceName = instanceName;
            controller.productName = productName;

            controller.axisCount = axisTotal;
            controller.buttonCount = buttonTotal;

            // Null unless the map marks the controller as an unknown type.
            controller.unknownControllerHats = CreateUnknownControllerHats();
            controller.controllerTypeGuid = hardwareGuid;

            controller.controllerExtension = extension;
        }

        // Generates dpad mappings from buttons
        private UnknownControllerHat[] CreateUnknownControllerHats()
        {
            // Builds two hats of eight consecutive button ids each: 128 to 135 and 136 to 143.
            if (!isUnknownType) return null;
            const int hatCount = 2;
            UnknownControllerHat[] hats = new UnknownControllerHat[hatCount];
            for (int i = 0; i < hatCount; i++)
            {
                int dpadId = 128 + (i * 8);
                var buttons = new UnknownControllerHat.HatButtons(new int[] {
                    dpadId,
                    dpadId + 1,
                    dpadId + 2,
                    dpadId + 3,
                    dpadId + 4,
                    dpadId + 5,
                    dpadId + 6,
                    dpadId + 7
                    });
                hats[i] = new UnknownControllerHat(buttons);
            }
            return hats;
        }

        // Sort by ids
        public static int CompareByInputManagerId(BridgedJoystick lhs, BridgedJoystick rhs)
        {
            // Compares instead of subtracting, so the result is correct for any int values.
            if (lhs.__inputManagerId < rhs.__inputManagerId) return -1;
            if (lhs.__inputManagerId > rhs.__inputManagerId) return 1;
            return 0;
        }

        public static int CompareBySortKey(BridgedJoystick lhs, BridgedJoystick rhs)
        {
            if (lhs.sortKey < rhs.sortKey) return -1;
            if (lhs.sortKey > rhs.sortKey) return 1;
            return 0;
        }
    }

    /// <summary>
    /// Remembers ids and identity details of every joystick registered, including those no longer
    /// connected. Each entry is kept unique by Rewired id and by instance GUID.
    /// </summary>
    private class JoystickIdentityRegistry
    {
        public class IdentityEntry
        {
            // Every registered joystick must have a unique rewiredId
            public int entryRewiredId;

            public Guid entryInstanceGuid;
            public Guid entryStableGuid;

            public int managerId;

            public int entryAxes;
            public int entryButtons;
            public int entryHats;

            public bool Matches(BridgedJoystick joystick, MatchMode mode)
            {
                // A matching Rewired id matches in either mode. Otherwise the counts must agree,
                // and Exact compares instance GUIDs while Approximate compares stable GUIDs.
                if (joystick.rewiredId == entryRewiredId) return true;
                if (entryAxes != joystick.hardwareAxes) return false;
                if (entryButtons != joystick.hardwareButtons) return false;
                if (entryHats != joystick.hardwareHats) return false;
                if (mode == MatchMode.Exact) return entryInstanceGuid == joystick.deviceInstanceGuid;
                if (mode == MatchMode.Approximate) return entryStableGuid == joystick.stableGuid;
                return false;
            }
        }

        private List<IdentityEntry> elements;

        public JoystickIdentityRegistry()
        {
            elements = new List<IdentityEntry>();
        }

        // Register a joystick to keep track
        public void Register(BridgedJoystick src)
        {
            // Overwrites the first entry that matches exactly, or appends a new one, then drops
            // every other entry sharing the Rewired id or instance GUID.
            if (src == null) return;
            for (int i = 0, count = elements.Count; i < count; i++)
            {
                if (!elements[i].Matches(src, MatchMode.Exact)) continue;

                // Update registered info

                elements[i].entryRewiredId = src.rewiredId;
                elements[i].entryInstanceGuid = src.deviceInstanceGuid;
                elements[i].entryStableGuid = src.stableGuid;
                elements[i].managerId = src.inputManagerId;

                elements[i].entryAxes = src.hardwareAxes;
                elements[i].entryButtons = src.hardwareButtons;
                elements[i].entryHats = src.hardwareHats;

                RemoveDuplicates(src.rewiredId, src.deviceInstanceGuid, i);
                return;
            }
            elements.Add(new IdentityEntry()
            {
                entryRewiredId = src.rewiredId,
                entryInstanceGuid = src.deviceInstanceGuid,
                entryStableGuid = src.stableGuid,
                managerId = src.inputManagerId,
                entryAxes = src.hardwareAxes,
                entryButtons = src.hardwareButtons,
                entryHats = src.hardwareHats
            });
            RemoveDuplicates(src.rewiredId, src.deviceInstanceGuid, elements.Count - 1);
        }

        // Returns the registered entries that match the joystick, in registration order
        public IEnumerable<IdentityEntry> FindMatches(BridgedJoystick src, MatchMode matchMode)
        {
            // Lazy: the list is read while the caller enumerates.
            // AssignDeviceIndicesAddingToHistory breaks out before calling Register, so the list
            // is never changed mid-scan.
            for (int i = 0, count = elements.Count; i < count; i++)
            {
                if (elements[i].Matches(src, matchMode)) yield return elements[i];
            }
        }

        private void RemoveDuplicates(int rewiredId, Guid instanceGuid, int indexToSkip)
        {
            // Walking backwards keeps both the loop index and indexToSkip valid while entries are
            // removed.
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                if (i == indexToSkip) continue;
                if (elements[i].entryRewiredId == rewiredId || elements[i].entryInstanceGuid == instanceGuid) elements.RemoveAt(i);
            }
        }

        public enum MatchMode
        {
            Exact = 0,
            Approximate = 1
        }
    }
}
