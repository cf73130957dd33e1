// The host's generic hardware map for an unknown joystick, as its caller hands it in through the
// hardware-map provider: each hardware axis to an axis, each button to a button, and each hat to
// eight buttons (Up, UpRight, Right, .. UpLeft).
using System.Linq;
using Rewired;
using Rewired.Data.Mapping;
using Rewired.Data.Mapping.HardwareJoystickMap;

public static class GenericJoystickMap
{
    public static HardwareJoystickMap_InputManager Create(BridgedControllerHWInfo info)
    {
        var axes = Enumerable.Range(0, info.hardwareAxisCount)
            .Select(i => new Platform_Linux_Base.Axis { sourceType = HardwareElementSourceTypeWithHat.Axis, sourceAxis = i })
            .ToArray();
        var buttons = Enumerable.Range(0, info.hardwareButtonCount)
            .Select(i => new Platform_Linux_Base.Button { sourceType = HardwareElementSourceTypeWithHat.Button, sourceButton = i })
            .Concat(Enumerable.Range(0, info.hardwareHatCount * 8).Select(i => new Platform_Linux_Base.Button
            {
                sourceType = HardwareElementSourceTypeWithHat.Hat,
                sourceHat = i / 8,
                sourceHatDirection = (HatDirection)(i % 8),
                sourceHatType = HatType.EightWay,
            }))
            .ToArray();
        return new HardwareJoystickMap_InputManager
        {
            controllerName = "Unknown Controller",
            isUnknownController = true,
            map = new Platform_Linux_Base { Axes_orig = axes, Buttons_orig = buttons },
            axisCount = axes.Length,
            buttonCount = buttons.Length,
        };
    }
}
