// Stand-in for the input host's controller data: hardware maps. It holds nothing of its own; the
// host's caller hands maps in through the hardware-map provider.
using System;

namespace Rewired.Data.Mapping
{
    /// <summary>A joystick's hardware map as the input manager reads it.</summary>
    public class HardwareJoystickMap_InputManager
    {
        public HardwareMapIdentifier hardwareMapIdentifier;
        public string controllerName;
        public HardwareJoystickMap.Platform_Base map;
        public bool isUnknownController;
        public bool useSystemName;
        public int axisCount;
        public int buttonCount;

        /// <summary>The game side of the map; this stand-in keeps one object for both.</summary>
        public HardwareJoystickMap_InputManager ToGameHardwareControllerMap() => this;

        public struct HardwareMapIdentifier
        {
            public Guid guid;
        }
    }
}

namespace Rewired.Data.Mapping.HardwareJoystickMap
{
    public abstract class Platform_Base
    {
        public InputPlatform platform;
    }

    /// <summary>Linux map: each element says where its value comes from.</summary>
    public class Platform_Linux_Base : Platform_Base
    {
        public Axis[] Axes_orig;
        public Button[] Buttons_orig;

        public Platform_Linux_Base() => platform = InputPlatform.Linux;

        public class Axis
        {
            public HardwareElementSourceTypeWithHat sourceType;
            public int sourceAxis = -1;
            public int sourceButton = -1;
            public Pole buttonAxisContribution;
            public int sourceHat = -1;
            public AxisDirection sourceHatDirection;
            public AxisRange sourceHatRange;
            public bool invert;
        }

        public class Button
        {
            public HardwareElementSourceTypeWithHat sourceType;
            public int sourceButton = -1;
            public bool ignoreIfButtonsActive;
            public int[] ignoreIfButtonsActiveButtons = new int[0];
            public bool requireMultipleButtons;
            public int[] requiredButtons = new int[0];
            public int sourceAxis = -1;
            public Pole sourceAxisPole;
            public float axisDeadZone;
            public int sourceHat = -1;
            public HatDirection sourceHatDirection;
            public HatType sourceHatType;
        }
    }
}
