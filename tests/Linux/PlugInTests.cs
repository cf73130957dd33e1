/*
 * Exercises the Rewired Linux input source end to end. Each test plugs named pads into a device
 * bench through Host, builds a fresh Host whose initializer creates the input manager, and then
 * reads what the manager registered, polled or sent. Host.Plugged returns a disposable scope
 * declared before the Host, so the Host is disposed first and the pads' scope ends after it.
 * Host.Until waits on a condition and Host.Frames runs a set number of updates. The hot-plug and
 * vibration tests need these because events and rumble show up only after updates run.
 */
using System;
using System.Linq;
using Rewired;
using Rewired.Interfaces;
using Rewired.Internal;
using UnityEngine;
using Xunit;

namespace Tests.Linux;

/// <summary>
/// Tests in the "Linux" collection run one at a time, which matters because they share the bench
/// and process-wide environment variables.
/// </summary>
[Collection("Linux")]
public class PlugInTests
{
    private const string Usb = "Stand-in USB Pad", Bluetooth = "Stand-in BT Pad";

    [Fact]
    public void InitializerCreatesTheManagerAndTheTool()
    {
        using var host = new Host();
        Assert.Same(host.Manager, host.Manager.primaryInputManager);
        Assert.Equal(InputSource.Linux, host.Manager.inputSourceType);
        Assert.NotNull(host.Manager.inputSource);
        Assert.IsAssignableFrom<IElementIdentifierTool>(host.Initializer.CreateElementIdentifierTool());
    }

    [Fact]
    public void DiscoveryRegistersThePadWithItsCountsNamesAndIds()
    {
        using var pads = Host.Plugged("usb-pad");
        using var host = new Host();
        var pad = Assert.Single(host.Connected);
        Assert.Equal(Usb, pad.productName);
        Assert.Equal((3, 8, 1), (pad.hardwareAxisCount, pad.hardwareButtonCount, pad.hardwareHatCount));
        // Mapped counts differ from hardware counts: the 3 axes stay 3, while buttons become the 8
        // hardware buttons plus 8 more. Index 8 in that added range is the hat's Up in the next
        // test.
        Assert.Equal((3, 8 + 8), (pad.axisCount, pad.buttonCount));
        Assert.Equal(new PidVid(0x0001, 0x1209), pad.hw_pidVid);
        Assert.False(pad.hw_isBluetoothDevice);
        Assert.True(pad.hw_supportsVibration);
        Assert.Equal(2, pad.hw_localVibrationMotorCount);
        // As the only pad, it takes id 0 in both the Rewired and the input-manager numbering; the
        // hot-plug test expects the next pad to get 1.
        Assert.Equal((0, 0), (pad.sourceJoystick.rewiredId, pad.sourceJoystick.inputManagerId));
        Assert.NotEqual(Guid.Empty, pad.hw_deviceGuid);
        Assert.Equal(2, pad.unknownControllerHats.Length);
    }

    [Fact]
    public void UpdateFillsValuesThroughTheGenericMap()
    {
        using var pads = Host.Plugged("usb-pad");
        using var host = new Host();
        var pad = host[Usb];
        // Hats report after their first second.
        host.Until(() => Host.Pressed(host.Values(pad)).Contains(8));

        var data = host.Values(pad);
        Assert.Equal(new[] { 1f, 0f, -1f }, data.axisValues);
        // Buttons 0 and 7 are held; 8 is the hat's Up.
        Assert.Equal(new[] { 0, 7, 8 }, Host.Pressed(data));
        Assert.True(data.hasReceivedInput);
    }

    [Fact]
    public void HotPlugRaisesEventsAndAReturningPadKeepsItsIds()
    {
        using var pads = Host.Plugged("usb-pad");
        using var host = new Host();
        // The try/finally unplugs the Bluetooth pad even when an assertion fails, so a later test
        // does not start with it attached.
        try
        {
            Host.Bench.Plug("bt-pad");
            host.Until(() => host.Connected.Any(c => c.productName == Bluetooth));
            var first = host[Bluetooth];
            Assert.True(first.hw_isBluetoothDevice);
            Assert.Equal((1, 1), (first.sourceJoystick.rewiredId, first.sourceJoystick.inputManagerId));

            Host.Bench.Unplug("bt-pad");
            host.Until(() => host.Disconnected.Count == 1);
            // Disconnected holds the id of each removed pad, here the Bluetooth pad's 1.
            Assert.Equal(1, host.Disconnected[0]);

            Host.Bench.Plug("bt-pad");
            // Connected counts every connect event, not current pads: the USB pad, the first
            // Bluetooth plug and its return make 3.
            host.Until(() => host.Connected.Count == 3);
            var back = host[Bluetooth];
            // The returning pad gets back id 1 and the same device GUID rather than a new id 2.
            Assert.Equal((1, 1), (back.sourceJoystick.rewiredId, back.sourceJoystick.inputManagerId));
            Assert.Equal(first.hw_deviceGuid, back.hw_deviceGuid);
        }
        finally
        {
            Host.Bench.Unplug("bt-pad");
        }
    }

    [Fact]
    public void VibrationUploadsARumbleEffectAndPlaysIt()
    {
        using var pads = Host.Plugged("usb-pad");
        using var host = new Host();
        var pad = host[Usb].sourceJoystick;

        pad.SetVibration(1f, 0);
        pad.SetVibration(0.5f, 1);
        // One frame runs after both motors are set, so the two levels go out in one effect.
        host.Frames(1);
        var rumble = JoystickBench.LastRumble();
        Assert.True(rumble.effectId >= 0);
        // Level 1 on motor 0 becomes strong 65535, and 0.5 on motor 1 becomes weak 32767 (0.5 ×
        // 65535 = 32767.5, truncated); played is 1.
        Assert.Equal((65535, 32767, 1), (rumble.strong, rumble.weak, rumble.played));

        pad.StopVibration();
        host.Frames(1);
        // After stopping, the last rumble keeps the same effect id with both magnitudes at 0.
        Assert.Equal((rumble.effectId, 0, 0), (JoystickBench.LastRumble().effectId, JoystickBench.LastRumble().strong, JoystickBench.LastRumble().weak));
    }

    [Fact]
    public void SteamListsLeaveDevicesOut()
    {
        using var pads = Host.Plugged("usb-pad", "bt-pad");
        try
        {
            // The ignore list names the Bluetooth pad's ids, so only the USB pad is registered.
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", "0x1209/0x0002");
            using (var host = new Host())
                Assert.Equal(new[] { Usb }, host.Connected.Select(c => c.productName));

            // The first variable is still set here; with both present only the pad on the except
            // list remains, so the except list decides.
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", "0x1209/0x0002");
            using (var host = new Host())
                Assert.Equal(new[] { Bluetooth }, host.Connected.Select(c => c.productName));
        }
        finally
        {
            // Environment variables are process-wide, so both are cleared even on failure to keep
            // later Hosts from filtering pads.
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", null);
            Environment.SetEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", null);
        }
    }

    [Fact]
    public void ElementIdentifierListsPadsAndSwitchesWithPlusAndMinus()
    {
        using var pads = Host.Plugged("usb-pad", "bt-pad");
        using var host = new Host();
        var tool = host.Initializer.CreateElementIdentifierTool();
        var text = new GUIText();
        tool.Initialize(text);
        tool.Start();

        // Holds a key down for exactly one tool update, releases it, and returns the text that
        // update produced.
        string Press(KeyCode key)
        {
            ReInput.controllers.Keyboard.SetKeyDown(key, true);
            tool.Update();
            ReInput.controllers.Keyboard.SetKeyDown(key, false);
            return text.text;
        }

        // One update before any key press fills the text for device 0.
        tool.Update();
        Assert.Contains($"2 connected devices:\n{Usb}\n{Bluetooth}\n", text.text);
        Assert.Contains($"Current Device 0: \"{Usb}\"", text.text);
        Assert.Contains("Identifier = VID_1209&PID_0001\n", text.text);
        Assert.Contains("Axis Count = 3\nButton Count = 8\nHat Count = 1\n", text.text);
        Assert.Contains("Axis 0 = 1 (255)\n", text.text);
        Assert.Contains("Buttons  = 0, 7\n", text.text);

        // Plus moves to the next device. KeypadPlus then wraps from device 1 back to 0, and Minus
        // wraps from 0 back to 1, so the list is circular both ways.
        Assert.Contains($"Current Device 1: \"{Bluetooth}\"", Press(KeyCode.Plus));
        Assert.Contains("Is Bluetooth Device = True\n", text.text);
        Assert.Contains($"Current Device 0: \"{Usb}\"", Press(KeyCode.KeypadPlus));
        Assert.Contains($"Current Device 1: \"{Bluetooth}\"", Press(KeyCode.Minus));
        // OnDestroy ends the tool after the Initialize and Start calls above.
        tool.OnDestroy();
    }
}
