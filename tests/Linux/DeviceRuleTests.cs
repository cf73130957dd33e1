using System;
using System.Linq;
using Rewired;
using Rewired.Data.Mapping;
using Rewired.Data.Mapping.HardwareJoystickMap;
using Xunit;
using Axis = Rewired.Data.Mapping.HardwareJoystickMap.Platform_Linux_Base.Axis;
using Button = Rewired.Data.Mapping.HardwareJoystickMap.Platform_Linux_Base.Button;

namespace Tests.Linux;

[Collection("Linux")]
public class DeviceRuleTests
{
    /// <summary>
    /// Short names for the three element source kinds, used in the map tables of KnownMap.
    /// </summary>
    private const HardwareElementSourceTypeWithHat FromAxis = HardwareElementSourceTypeWithHat.Axis,
        FromButton = HardwareElementSourceTypeWithHat.Button, FromHat = HardwareElementSourceTypeWithHat.Hat;

    [Fact]
    public void SteamListsParseVidPidPairsAndAnswerIncludeBeforeIgnore()
    {
        try
        {
            // The list mixes the "0x" slash form, the colon form, a pair written with two-digit
            // values and a token that is not a pair. The asserts expect both four-digit pairs to
            // be ignored, in either form, while 0x12/0x34 is not matched and another product of an
            // ignored vendor stays allowed.
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", "0x1209/0x0002, 045e:028e, 0x12/0x34, zz");
            // The filter's lists are reread here after each change to the variables; the asserts
            // below query the reloaded state.
            SteamDeviceFilter.LoadIgnoreLists();
            Assert.True(SteamDeviceFilter.IsControllerIgnored(0x1209, 0x0002));
            Assert.True(SteamDeviceFilter.IsControllerIgnored(0x045e, 0x028e));
            Assert.False(SteamDeviceFilter.IsControllerIgnored(0x0012, 0x0034));
            Assert.False(SteamDeviceFilter.IsControllerIgnored(0x1209, 0x0001));

            // With an except list, only its devices (and Valve's own) are kept, whatever the ignore list says.
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", "0x1209/0x0002");
            SteamDeviceFilter.LoadIgnoreLists();
            Assert.False(SteamDeviceFilter.IsControllerIgnored(0x1209, 0x0002));
            Assert.True(SteamDeviceFilter.IsControllerIgnored(0x1209, 0x0001));
            Assert.False(SteamDeviceFilter.IsControllerIgnored(0x28de, 0x1142));
        }
        finally
        {
            // Both variables are cleared and the lists reloaded even if an assert fails, so the
            // filter's static lists do not carry into later tests; the assert after the block
            // checks that the formerly listed pad is no longer ignored.
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", null);
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", null);
            SteamDeviceFilter.LoadIgnoreLists();
        }
        Assert.False(SteamDeviceFilter.IsControllerIgnored(0x1209, 0x0002));
    }

    /// <summary>A known controller's map reading the USB pad: X right, Y centred, Z low, buttons 0 and 7 held, hat up.</summary>
    private static HardwareJoystickMap_InputManager KnownMap(BridgedControllerHWInfo info)
    {
        // Traced against the pad: hat up gives vertical +1, horizontal 0, 0 on the negative-only
        // range, and -1 when inverted. Held button 0 on a negative pole gives -1, and unheld
        // button 1 gives 0, which is the expected {1, 0, 0, -1, -1, 0}.
        Axis[] axes =
        {
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = AxisDirection.Vertical },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = AxisDirection.Horizontal },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = AxisDirection.Vertical, sourceHatRange = Rewired.AxisRange.Negative },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = AxisDirection.Vertical, invert = true },
            new() { sourceType = FromButton, sourceButton = 0, buttonAxisContribution = Pole.Negative },
            new() { sourceType = FromButton, sourceButton = 1, buttonAxisContribution = Pole.Positive },
        };
        // Traced: X right passes its positive pole past dead zone 0.5, Y centred stays inside 0.1,
        // and Z low fires its negative pole. Hat up matches Up and the 8-way Up-right but not the
        // 4-way one or Right. Buttons 0 and 7 together fire, 0 and 1 do not since 1 is up, and 0's
        // copy is blocked by 7.
        Button[] buttons =
        {
            new() { sourceType = FromAxis, sourceAxis = 0, sourceAxisPole = Pole.Positive, axisDeadZone = 0.5f },
            new() { sourceType = FromAxis, sourceAxis = 0, sourceAxisPole = Pole.Negative },
            new() { sourceType = FromAxis, sourceAxis = 1, sourceAxisPole = Pole.Positive, axisDeadZone = 0.1f },
            new() { sourceType = FromAxis, sourceAxis = 2, sourceAxisPole = Pole.Negative },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = HatDirection.Up },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = HatDirection.UpRight },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = HatDirection.UpRight, sourceHatType = HatType.FourWay },
            new() { sourceType = FromHat, sourceHat = 0, sourceHatDirection = HatDirection.Right },
            new() { sourceType = FromButton, requireMultipleButtons = true, requiredButtons = new[] { 0, 7 } },
            new() { sourceType = FromButton, requireMultipleButtons = true, requiredButtons = new[] { 0, 1 } },
            new() { sourceType = FromButton, sourceButton = 0, ignoreIfButtonsActive = true, ignoreIfButtonsActiveButtons = new[] { 7 } },
        };
        // Each call gets a fresh map guid, and the map's counts equal the table lengths, six axes
        // and eleven buttons.
        return new HardwareJoystickMap_InputManager
        {
            hardwareMapIdentifier = { guid = Guid.NewGuid() },
            controllerName = "Known Pad",
            map = new Platform_Linux_Base { Axes_orig = axes, Buttons_orig = buttons },
            axisCount = axes.Length,
            buttonCount = buttons.Length,
        };
    }

    [Fact]
    public void MapRulesForHatsAxesAndButtons()
    {
        // Declared before the host, so the using declarations dispose the host first and unplug
        // the pad after it.
        using var pads = Host.Plugged("usb-pad");
        using var host = new Host(KnownMap);
        var pad = Assert.Single(host.Connected);
        // With a known map the test expects no unknown-controller hats.
        Assert.Null(pad.unknownControllerHats);
        // Runs frames until the hat-Up button reads true, so the checks below see the pad's real
        // input and not the starting values.
        host.Until(() => host.Values(pad).buttonValues[4]);

        var data = host.Values(pad);
        // Hat up: vertical +1, horizontal 0, nothing on the negative half, -1 inverted; button 0 pulls its axis negative.
        Assert.Equal(new[] { 1f, 0f, 0f, -1f, -1f, 0f }, data.axisValues);
        // Axes to buttons by pole and dead zone; an 8-way Up-right takes up, a 4-way one does not;
        // combinations need all their buttons, and button 7 held blocks button 0's copy.
        Assert.Equal(new[] { true, false, false, true, true, true, false, false, true, false, false }, data.buttonValues);
    }

    [Fact]
    public void IdsFollowEnumerationOrderAndStayWhenAnotherPadLeaves()
    {
        // Both pads go in before the Host exists, so both are found during Initialize, and the
        // asserts expect them in plug order with ids 0 and 1 from the Host's counter.
        Host.Bench.Plug("usb-pad");
        Host.Bench.Plug("bt-pad");
        try
        {
            using var host = new Host();
            Assert.Equal(new[] { ("Stand-in USB Pad", 0, 0), ("Stand-in BT Pad", 1, 1) },
                host.Connected.Select(c => (c.productName, c.sourceJoystick.rewiredId, c.sourceJoystick.inputManagerId)));

            // Unplugging the first pad must report its id 0 and leave the BT pad readable under
            // its own input manager id, still reporting only button 1 held.
            Host.Bench.Unplug("usb-pad");
            host.Until(() => host.Disconnected.Count == 1);
            Assert.Equal(0, host.Disconnected[0]);
            var bt = host["Stand-in BT Pad"];
            host.Frames(1);
            Assert.Equal(new[] { 1 }, Host.Pressed(host.Values(bt)));
        }
        finally
        {
            // The host is already disposed at the end of the try block, and this unplugs the
            // remaining pad so the shared bench is empty for the next test.
            Host.Bench.Unplug("bt-pad");
        }
    }
}
