// Stand-in for the input host the Linux plug-in runs in (its types in namespace Rewired). The host
// is a whole program of its maker and is not rebuilt here: this holds only the types and members
// the plug-in uses, doing the plain real thing where the plug-in needs a result. The host's caller
// sets what the host would set (config vars, platform, primary input manager, keyboard, update loop).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Rewired.Config;
using Rewired.Data;
using Rewired.Data.Mapping;
using Rewired.Interfaces;
using Rewired.Platforms;
using UnityEngine;

namespace Rewired
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CustomObfuscationAttribute : Attribute
    {
        public bool rename = true;
    }

    public enum UpdateLoopType { Update, FixedUpdate, OnGUI }

    public enum InputSource { Unknown, Linux }

    public enum InputPlatform { Unknown, Linux }

    public enum ControlDeviceType { Unknown, Keyboard, Mouse, Joystick, Gamepad }

    public enum HardwareElementSourceTypeWithHat { Axis, Button, Hat }

    public enum Pole { Positive, Negative }

    public enum AxisDirection { Horizontal, Vertical }

    public enum AxisRange { Full, Positive, Negative }

    public enum HatDirection { Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft }

    public enum HatType { EightWay, FourWay }

    /// <summary>A product id and vendor id pair.</summary>
    public struct PidVid : IEquatable<PidVid>
    {
        public ushort productId;
        public ushort vendorId;

        public PidVid(ushort productId, ushort vendorId)
        {
            this.productId = productId;
            this.vendorId = vendorId;
        }

        /// <summary>The product GUID form: product and vendor id in the first four bytes.</summary>
        public Guid ToProductGuid() =>
            new Guid((uint)(productId << 16 | vendorId), 0, 0, 0, 0, (byte)'P', (byte)'I', (byte)'D', (byte)'V', (byte)'I', (byte)'D');

        public bool Equals(PidVid other) => productId == other.productId && vendorId == other.vendorId;

        public override bool Equals(object obj) => obj is PidVid other && Equals(other);

        public override int GetHashCode() => productId << 16 | vendorId;

        public override string ToString() => $"VID_{vendorId:X4}&PID_{productId:X4}";
    }

    /// <summary>The values of a set of buttons in one update loop.</summary>
    public class ButtonSet
    {
        public readonly bool[] effectiveValue;
        public readonly bool[] wasTrueThisFrame;
        public readonly double[] lastChangeTime;

        public ButtonSet(int count)
        {
            effectiveValue = new bool[count];
            wasTrueThisFrame = new bool[count];
            lastChangeTime = new double[count];
        }

        public void ClearWasTrueThisFrame() => Array.Clear(wasTrueThisFrame);
    }

    /// <summary>Keeps a button set for each update loop; values go to all of them.</summary>
    public class ButtonLoopSet
    {
        private readonly ButtonSet[] sets;
        private UpdateLoopType current;

        public ButtonLoopSet(UpdateLoopSetting updateLoops, int buttonCount)
        {
            sets = new ButtonSet[3];
            for (int i = 0; i < sets.Length; i++) sets[i] = new ButtonSet(buttonCount);
            current = (updateLoops & UpdateLoopSetting.Update) != 0 ? UpdateLoopType.Update
                : (updateLoops & UpdateLoopSetting.FixedUpdate) != 0 ? UpdateLoopType.FixedUpdate : UpdateLoopType.OnGUI;
        }

        public ButtonSet Current => sets[(int)current];

        public void SetUpdateLoop(UpdateLoopType updateLoop) => current = updateLoop;

        public void SetValue(int index, bool value, double time)
        {
            foreach (var set in sets)
            {
                if (set.effectiveValue[index] != value) set.lastChangeTime[index] = time;
                set.effectiveValue[index] = value;
                if (value) set.wasTrueThisFrame[index] = true;
            }
        }
    }

    public static class ReInput
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static double realTime => clock.Elapsed.TotalSeconds;
        public static TimeHelper time { get; } = new TimeHelper();
        public static ConfigVars configVars { get; set; } = new ConfigVars();
        public static bool isEditor { get; set; }
        public static Platform currentPlatform { get; set; }
        public static UpdateLoopType currentUpdateLoop { get; set; }
        public static PlatformInputManager primaryInputManager { get; set; }
        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public sealed class TimeHelper
        {
            public float unscaledTime => (float)realTime;
        }

        public sealed class ControllerHelper
        {
            public Keyboard Keyboard { get; set; } = new Keyboard();
        }
    }

    /// <summary>The keys pressed this frame, as the host's caller sets them.</summary>
    public class Keyboard
    {
        private readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public void SetKeyDown(KeyCode key, bool isDown)
        {
            if (isDown) down.Add(key);
            else down.Remove(key);
        }

        public bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Logger
    {
        public static void Log(string message) => Console.WriteLine(message);

        public static void LogError(string message) => Console.Error.WriteLine(message);
    }

    public class Controller
    {
        public class Extension
        {
        }
    }

    /// <summary>What a platform input manager reports of a joystick's hardware.</summary>
    public class BridgedControllerHWInfo
    {
        public InputSource inputManagerSource;
        public InputSource inputSource;
        public ControlDeviceType deviceType;
        public string hardwareIdentifier;
        public int hardwareAxisCount;
        public int hardwareButtonCount;
        public int hardwareHatCount;
        public string hw_productName;
        public Guid hw_deviceGuid;
        public int hw_productId;
        public PidVid hw_pidVid;
        public bool hw_isBluetoothDevice;
        public string hw_bluetoothDeviceName;
        public string hw_systemDeviceName;
        public bool hw_supportsVibration;
        public int hw_localVibrationMotorCount;
    }

    /// <summary>A connected joystick as handed to the host.</summary>
    public class BridgedController : BridgedControllerHWInfo
    {
        public IInputManagerJoystickPublic sourceJoystick;
        public HardwareJoystickMap_InputManager gameHardwareMap;
        public string instanceName;
        public string productName;
        public int axisCount;
        public int buttonCount;
        public UnknownControllerHat[] unknownControllerHats;
        public Guid controllerTypeGuid;
        public Controller.Extension controllerExtension;
    }

    public class UnknownControllerHat
    {
        public readonly HatButtons buttons;

        public UnknownControllerHat(HatButtons buttons) => this.buttons = buttons;

        public class HatButtons
        {
            public readonly int[] buttonIds;

            public HatButtons(int[] buttonIds) => this.buttonIds = buttonIds;
        }
    }

    /// <summary>The host's side of a joystick a platform input manager keeps.</summary>
    public interface IInputManagerJoystickPublic
    {
        int rewiredId { get; set; }
        int inputManagerId { get; set; }
        string name { get; }
        long? systemId { get; }
        Guid instanceGuid { get; }
        void SetVibration(float amount, int motorIndex);
        void StopVibration();
    }

    /// <summary>The element values of one joystick, filled by its input manager.</summary>
    public class ControllerDataUpdater
    {
        public readonly int axisCount;
        public readonly int buttonCount;
        public readonly float[] axisValues;
        public readonly bool[] buttonValues;
        public bool hasReceivedInput;

        public ControllerDataUpdater(int axisCount, int buttonCount)
        {
            this.axisCount = axisCount;
            this.buttonCount = buttonCount;
            axisValues = new float[axisCount];
            buttonValues = new bool[buttonCount];
        }
    }

    public class UpdateControllerInfoEventArgs : EventArgs
    {
        public readonly IInputManagerJoystickPublic joystick;

        public UpdateControllerInfoEventArgs(IInputManagerJoystickPublic joystick) => this.joystick = joystick;
    }

    public class ControllerDisconnectedEventArgs : EventArgs
    {
        public readonly int controllerId;

        public ControllerDisconnectedEventArgs(int controllerId) => this.controllerId = controllerId;
    }

    /// <summary>A platform's input manager as the host drives it, with the events it raises.</summary>
    public abstract class PlatformInputManager
    {
        public Action _SystemDeviceConnectedEvent;
        public Action _SystemDeviceDisconnectedEvent;
        public Action<UpdateControllerInfoEventArgs> _UpdateControllerInfoEvent;
        public Action<BridgedController> _DeviceConnectedEvent;
        public Action<ControllerDisconnectedEventArgs> _DeviceDisconnectedEvent;

        public event Action SystemDeviceConnectedEvent
        {
            add => _SystemDeviceConnectedEvent += value;
            remove => _SystemDeviceConnectedEvent -= value;
        }

        public event Action SystemDeviceDisconnectedEvent
        {
            add => _SystemDeviceDisconnectedEvent += value;
            remove => _SystemDeviceDisconnectedEvent -= value;
        }

        public abstract PlatformInputManager primaryInputManager { get; }
        public abstract IInputSource inputSource { get; }
        public abstract InputSource inputSourceType { get; }
        public abstract void Initialize();
        public abstract void Update(UpdateLoopType updateLoop);
        public abstract void OnDestroy();
        public abstract Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate();
        public abstract void UpdateControllerData(int inputManagerId, ControllerDataUpdater data);
        public abstract void SystemDeviceConnected();
        public abstract void SystemDeviceDisconnected();
        public abstract IUnifiedMouseSource GetUnifiedMouseSource();
        public abstract IUnifiedKeyboardSource GetUnifiedKeyboardSource();
    }

    public static class InputTools
    {
        /// <summary>Unknown controllers' hats work as 4-way hats: diagonals never match.</summary>
        public static bool HandleForced4WayHatsOnUnknownControllers(int direction, ref HatType hatType)
        {
            if (direction % 2 != 0) return false;
            hatType = HatType.FourWay;
            return true;
        }

        /// <summary>Drops white space and anything but letters, digits and hyphens.</summary>
        public static string FormatHardwareIdentifierString(string text) =>
            Regex.Replace(text ?? string.Empty, "[^A-Za-z0-9-]", string.Empty);
    }
}

namespace Rewired.Config
{
    [Flags]
    public enum UpdateLoopSetting { None = 0, Update = 1, FixedUpdate = 2, OnGUI = 4 }
}

namespace Rewired.Data
{
    public class ConfigVars
    {
        public UpdateLoopSetting updateLoop = UpdateLoopSetting.Update;
    }
}

namespace Rewired.Platforms
{
    public enum Platform { Unknown, Windows, OSX, Linux }

    public enum EditorPlatform { None, Windows, OSX, Linux }
}

namespace Rewired.InputManagers
{
    /// <summary>What a platform plug-in hands the host: how to create its classes.</summary>
    public sealed class PlatformInitializer
    {
        public delegate PlatformInputManager InputManagerFactory(ConfigVars configVars,
            Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> hardwareMapProvider, Func<int> nextRewiredIdProvider,
            bool isJoystickSource, bool fetchJoystickValues, bool registerNewArrivals, bool nameJoysticksBySlot);

        public readonly InputManagerFactory CreateInputManager;
        public readonly Func<IElementIdentifierTool> CreateElementIdentifierTool;

        public PlatformInitializer(InputManagerFactory createInputManager, Func<IElementIdentifierTool> createElementIdentifierTool)
        {
            CreateInputManager = createInputManager;
            CreateElementIdentifierTool = createElementIdentifierTool;
        }
    }
}

namespace Rewired.Interfaces
{
    public interface IInputSource
    {
        event Action DeviceChangedEvent;
        void Update();
        void UpdateDevices(UpdateLoopType updateLoop);
        void UpdateFinished();
        IList<T> GetJoysticks<T>() where T : class;
    }

    public interface IElementIdentifierTool
    {
        void Initialize(Rewired.Internal.GUIText text);
        void Start();
        void Update();
        void OnDestroy();
    }

    public interface IUnifiedMouseSource
    {
    }

    public interface IUnifiedKeyboardSource
    {
    }
}

namespace Rewired.Internal
{
    /// <summary>The text the host shows on screen.</summary>
    public class GUIText
    {
        public string text = string.Empty;
    }
}

namespace Rewired.HID
{
    /// <summary>Devices the host treats specially. This stand-in knows none.</summary>
    public static class SpecialDevices
    {
        public static bool IsSupportedSpecialDevice(ushort vendorId, ushort productId, string name) => false;

        public static bool RequiresRelativeToAbsoluteAxisConversion(ushort vendorId, ushort productId, string name) => false;

        public static float GetRelativeToAbsoluteAxisEventTimeout(ushort vendorId, ushort productId, string name) => 0f;

        public static void GetRelativeAxisRanges(ushort vendorId, ushort productId, out int min, out int max, out int flat)
        {
            min = max = flat = 0;
        }
    }
}

namespace Rewired.Utils
{
    public static class SystemInfo
    {
        public static bool is64Bit => IntPtr.Size == 8;
    }

    public static class UnityTools
    {
        public static EditorPlatform editorPlatform { get; set; }
    }

    public static class MathTools
    {
        public static float ValueInNewRange(float value, float oldMin, float oldMax, float newMin, float newMax) =>
            oldMax == oldMin ? newMin : newMin + (value - oldMin) * (newMax - newMin) / (oldMax - oldMin);

        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static int Min(int a, int b) => a < b ? a : b;

        public static float Abs(float value) => Math.Abs(value);
    }

    public static class MiscTools
    {
        /// <summary>A name-based GUID: the first 16 bytes of the SHA-1 of the UTF-8 text.</summary>
        public static Guid CreateGuidHashSHA1(string text)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            return new Guid(hash.AsSpan(0, 16));
        }
    }

    public static class StringTools
    {
        /// <summary>Drops control characters and surrounding white space; null gives "".</summary>
        public static string SanitizeDeviceString(string text) =>
            text == null ? string.Empty : Regex.Replace(text, @"\p{C}", string.Empty).Trim();
    }
}
