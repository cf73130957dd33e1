// Does the input host's part for the Linux plug-in, on the stood-in joysticks of stubs/Joystick:
// sets what the host sets, gets the plug-in's initializer, creates its input manager and element
// identifier tool, and runs update frames, printing what reaches the host and the device.
// Run it under umockdev: LD_PRELOAD=libumockdev-preload.so.0 DOTNET_EnableDiagnostics=0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rewired;
using Rewired.Config;
using Rewired.Data;
using Rewired.InputManagers;
using Rewired.Internal;
using Rewired.Platforms;
using UnityEngine;

JoystickBench.UseStandInLibrary(typeof(Rewired.Utils.Platforms.Linux.Main).Assembly);
var bench = new JoystickBench();

ReInput.configVars = new ConfigVars { updateLoop = UpdateLoopSetting.Update };
ReInput.currentPlatform = Platform.Linux;
ReInput.currentUpdateLoop = UpdateLoopType.Update;

bench.Plug("usb-pad");

var initializer = (PlatformInitializer)Rewired.Utils.Platforms.Linux.Main.GetPlatformInitializer();
int nextRewiredId = 0;
var manager = initializer.CreateInputManager(ReInput.configVars, GenericJoystickMap.Create, () => nextRewiredId++,
    true, true, true, false);
ReInput.primaryInputManager = manager;

var controllers = new List<BridgedController>();
manager._DeviceConnectedEvent += controller =>
{
    controllers.Add(controller);
    Console.WriteLine($"connected: \"{controller.productName}\" axes {controller.axisCount} buttons {controller.buttonCount}" +
        $" (hardware: {controller.hardwareAxisCount} axes, {controller.hardwareButtonCount} buttons, {controller.hardwareHatCount} hats)" +
        $" bluetooth {controller.hw_isBluetoothDevice} vibration {controller.hw_supportsVibration}" +
        $" rewiredId {controller.sourceJoystick.rewiredId} inputManagerId {controller.sourceJoystick.inputManagerId}");
};
manager._DeviceDisconnectedEvent += args =>
{
    controllers.RemoveAll(controller => controller.sourceJoystick.rewiredId == args.controllerId);
    Console.WriteLine($"disconnected: rewiredId {args.controllerId}");
};

manager.Initialize();

void Frames(int count)
{
    for (int i = 0; i < count; i++)
    {
        manager.Update(UpdateLoopType.Update);
        Thread.Sleep(50);
    }
}

void PrintValues()
{
    var update = manager.GetInputDataUpdateDelegate();
    foreach (var controller in controllers)
    {
        var data = new ControllerDataUpdater(controller.axisCount, controller.buttonCount);
        update(controller.sourceJoystick.inputManagerId, data);
        var pressed = Enumerable.Range(0, data.buttonCount).Where(i => data.buttonValues[i]);
        Console.WriteLine($"  \"{controller.productName}\": axes [{string.Join(", ", data.axisValues.Select(v => v.ToString("0.00")))}]" +
            $" buttons pressed [{string.Join(", ", pressed)}] received input {data.hasReceivedInput}");
    }
}

// Hats report after their first second.
Frames(25);
Console.WriteLine("values:");
PrintValues();

Console.WriteLine("plugging the Bluetooth pad");
bench.Plug("bt-pad");
Frames(10);
PrintValues();

// The USB pad is the one that can vibrate; a device filter may have left it out.
var usbPad = controllers.FirstOrDefault(controller => controller.hw_supportsVibration)?.sourceJoystick;
if (usbPad != null)
{
    Console.WriteLine("vibrating the USB pad");
    usbPad.SetVibration(1f, 0);
    usbPad.SetVibration(0.5f, 1);
    Frames(1);
    Console.WriteLine("stopping it");
    usbPad.StopVibration();
    Frames(1);
}

Console.WriteLine("element identifier, + pressed once:");
var tool = initializer.CreateElementIdentifierTool();
var text = new GUIText();
tool.Initialize(text);
tool.Start();
for (int i = 0; i < 3; i++)
{
    ReInput.controllers.Keyboard.SetKeyDown(KeyCode.Plus, i == 1);
    tool.Update();
}
ReInput.controllers.Keyboard.SetKeyDown(KeyCode.Plus, false);
tool.OnDestroy();
Console.WriteLine(text.text);

Console.WriteLine("unplugging the Bluetooth pad");
bench.Unplug("bt-pad");
Frames(10);

manager.OnDestroy();
