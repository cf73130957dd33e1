// Device stand-in bench, shared by the host example and the tests: a umockdev testbed that fakes the
// joystick's sysfs, udev data and ioctls, plugs and unplugs the test pads in pads/, and points the
// plug-in's libc and Steam imports at the stand-in C library. The process must run with
// LD_PRELOAD=libumockdev-preload.so.0 (and DOTNET_EnableDiagnostics=0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

public sealed class JoystickBench
{
    private const string Umockdev = "libumockdev.so.0";
    private const string StandInLibrary = "libjoystick_stand_in.so";

    [DllImport(Umockdev)] private static extern IntPtr umockdev_testbed_new();
    [DllImport(Umockdev)] private static extern bool umockdev_testbed_add_from_string(IntPtr testbed, string text, out IntPtr error);
    [DllImport(Umockdev)] private static extern bool umockdev_testbed_load_ioctl(IntPtr testbed, string device, string path, out IntPtr error);
    [DllImport(Umockdev)] private static extern void umockdev_testbed_uevent(IntPtr testbed, string syspath, string action);
    [DllImport(Umockdev)] private static extern void umockdev_testbed_remove_device(IntPtr testbed, string syspath);
    [DllImport(StandInLibrary)] private static extern void joystick_stand_in_last_rumble(out int effectId, out int strong, out int weak, out int played);

    private readonly IntPtr testbed;
    private readonly HashSet<string> pluggedBefore = new HashSet<string>();

    public JoystickBench()
    {
        if (Environment.GetEnvironmentVariable("LD_PRELOAD")?.Contains("libumockdev-preload") != true)
            throw new InvalidOperationException("Run with LD_PRELOAD=libumockdev-preload.so.0 and DOTNET_EnableDiagnostics=0.");
        testbed = umockdev_testbed_new();
    }

    /// <summary>Resolves the plug-in's "libc.so.6" and "libsteam_api" to the stand-in C library.</summary>
    public static void UseStandInLibrary(Assembly plugin)
    {
        string path = Path.Combine(AppContext.BaseDirectory, StandInLibrary);
        NativeLibrary.SetDllImportResolver(plugin, (name, assembly, searchPath) =>
            name == "libc.so.6" || name == "libsteam_api" ? NativeLibrary.Load(path) : IntPtr.Zero);
    }

    /// <summary>
    /// Adds the pad's devices and ioctl answers, then sends the "add" uevent. umockdev keeps a
    /// device node and its ioctl answers after the device is removed, so a pad plugged again only
    /// gets its devices back.
    /// </summary>
    public void Plug(string pad)
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "pads");
        var lines = File.ReadLines(Path.Combine(dir, pad + ".umockdev"));
        bool first = pluggedBefore.Add(pad);
        if (!first) lines = lines.Where(line => !line.StartsWith("N: "));
        if (!umockdev_testbed_add_from_string(testbed, string.Join("\n", lines) + "\n", out IntPtr error))
            throw new InvalidOperationException("umockdev refused " + pad + ": " + Message(error));
        string ioctl = Path.Combine(dir, pad + ".ioctl");
        if (first && !umockdev_testbed_load_ioctl(testbed, File.ReadLines(ioctl).First().Split(' ')[1], ioctl, out error))
            throw new InvalidOperationException("umockdev refused the ioctls of " + pad + ": " + Message(error));
        umockdev_testbed_uevent(testbed, EventDevice(pad), "add");
    }

    /// <summary>Sends the "remove" uevent, then takes the pad's devices away.</summary>
    public void Unplug(string pad)
    {
        umockdev_testbed_uevent(testbed, EventDevice(pad), "remove");
        foreach (string syspath in SysPaths(pad).Reverse())
            umockdev_testbed_remove_device(testbed, syspath);
    }

    /// <summary>The last rumble effect the device received, and the last value it was played with.</summary>
    public static (int effectId, int strong, int weak, int played) LastRumble()
    {
        joystick_stand_in_last_rumble(out int effectId, out int strong, out int weak, out int played);
        return (effectId, strong, weak, played);
    }

    private static string[] SysPaths(string pad) =>
        File.ReadLines(Path.Combine(AppContext.BaseDirectory, "pads", pad + ".umockdev"))
            .Where(line => line.StartsWith("P: ")).Select(line => "/sys" + line.Substring(3)).ToArray();

    private static string EventDevice(string pad) => SysPaths(pad).Last();

    // GError: domain (4 bytes), code (4 bytes), then the message.
    private static string Message(IntPtr error) =>
        error == IntPtr.Zero ? "" : Marshal.PtrToStringUTF8(Marshal.ReadIntPtr(error, 8));
}
