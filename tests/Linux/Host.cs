using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Rewired;
using Rewired.Config;
using Rewired.Data;
using Rewired.Data.Mapping;
using Rewired.InputManagers;
using Rewired.Platforms;
using Xunit;

namespace Tests.Linux;

/// <summary>The plug-in shares one testbed and static state: its tests run one at a time.</summary>
[CollectionDefinition("Linux", DisableParallelization = true)]
public class LinuxCollection
{
    /// <summary>
    /// Created on first use and then shared by every test in the collection.
    /// </summary>
    internal static readonly Lazy<JoystickBench> Bench = new(() => new JoystickBench());

    /// <summary>
    /// A module initializer runs when the test assembly loads, before any test reaches the plug-in,
    /// so the bench's library choice is in place first.
    /// </summary>
    [ModuleInitializer]
    internal static void UseStandIns() => JoystickBench.UseStandInLibrary(typeof(Rewired.Utils.Platforms.Linux.Main).Assembly);
}

/// <summary>Does the host's part: creates the manager through the plug-in's initializer and runs frames.</summary>
internal sealed class Host : IDisposable
{
    public readonly PlatformInitializer Initializer = (PlatformInitializer)Rewired.Utils.Platforms.Linux.Main.GetPlatformInitializer();
    public readonly PlatformInputManager Manager;
    public readonly List<BridgedController> Connected = new();
    public readonly List<int> Disconnected = new();
    /// <summary>
    /// Handed to the plug-in as its id source; each Host starts at 0, which is why the first pad
    /// gets id 0.
    /// </summary>
    private int nextRewiredId;

    public Host(Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> mapProvider = null)
    {
        ReInput.configVars = new ConfigVars { updateLoop = UpdateLoopSetting.Update };
        ReInput.currentPlatform = Platform.Linux;
        // With no provider every pad gets a generic map. The flags are, in order,
        // isJoystickSource, fetchJoystickValues and registerNewArrivals set true, and
        // nameJoysticksBySlot set false.
        Manager = Initializer.CreateInputManager(ReInput.configVars, mapProvider ?? GenericJoystickMap.Create, () => nextRewiredId++,
            true, true, true, false);
        ReInput.primaryInputManager = Manager;
        // Subscribed before Initialize, so pads already plugged and reported during Initialize
        // land in Connected.
        Manager._DeviceConnectedEvent += Connected.Add;
        Manager._DeviceDisconnectedEvent += args => Disconnected.Add(args.controllerId);
        Manager.Initialize();
    }

    public static JoystickBench Bench => LinuxCollection.Bench.Value;

    /// <summary>Plugs the pads in; disposing the result unplugs them, last first.</summary>
    public static IDisposable Plugged(params string[] pads)
    {
        foreach (string pad in pads) Bench.Plug(pad);
        return new Unplug(pads);
    }

    private sealed class Unplug(string[] pads) : IDisposable
    {
        public void Dispose()
        {
            foreach (string pad in pads.Reverse()) Bench.Unplug(pad);
        }
    }

    /// <summary>
    /// Takes the latest connection with that product name and throws if there is none.
    /// </summary>
    public BridgedController this[string name] => Connected.Last(c => c.productName == name);

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Manager.Update(UpdateLoopType.Update);
            Thread.Sleep(20);
        }
    }

    /// <summary>Runs frames until the condition holds, for at most five seconds.</summary>
    public void Until(Func<bool> condition)
    {
        // Checks the condition before each frame, so a condition already true runs no frames.
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting for the plug-in");
            Frames(1);
        }
    }

    public ControllerDataUpdater Values(BridgedController controller)
    {
        var data = new ControllerDataUpdater(controller.axisCount, controller.buttonCount);
        // Fills a fresh updater sized from the controller, looked up by its input manager id
        // rather than its host id.
        Manager.GetInputDataUpdateDelegate()(controller.sourceJoystick.inputManagerId, data);
        return data;
    }

    /// <summary>
    /// Indices of held buttons, in ascending order.
    /// </summary>
    public static int[] Pressed(ControllerDataUpdater data) =>
        Enumerable.Range(0, data.buttonCount).Where(i => data.buttonValues[i]).ToArray();

    public void Dispose() => Manager.OnDestroy();
}
