using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

internal static class SteamDeviceFilter
{
    private static readonly List<Rewired.PidVid> ignoreDevices = new List<Rewired.PidVid>();
    private static readonly List<Rewired.PidVid> includedDevices = new List<Rewired.PidVid>();

    private static bool _isSteamRunning;
    private static bool _isSteamRunningChecked;

    [DllImport("libsteam_api", EntryPoint = "SteamAPI_IsSteamRunning")]
    private static extern bool Internal_IsSteamRunning();

    /// <summary>
    /// Checked only once. Steam counts as running whenever the libsteam_api call completes; any
    /// exception, such as the library failing to load, leaves it false. The SDL lists are loaded on
    /// that first check only if it is true.
    /// </summary>
    private static bool isSteamRunning
    {
        get
        {
            if (_isSteamRunningChecked) return _isSteamRunning; // already been checked
            // The flag is set before LoadIgnoreLists runs because
            // ParseSteamGamepadEnvironmentVariable reads isSteamRunning again. That nested read
            // returns the cached value instead of re-entering this getter.
            _isSteamRunningChecked = true;
            try
            {
                Internal_IsSteamRunning();
                _isSteamRunning = true;
            }
            catch { }

            if (_isSteamRunning)
            {
                LoadIgnoreLists();
            }

            return _isSteamRunning;
        }
    }

    /// <summary>
    /// Always returns false when Steam is not detected. Otherwise it checks the include list when
    /// it has entries, and the ignore list only when the include list is empty.
    /// </summary>
    internal static bool IsControllerIgnored(ushort vendorId, ushort productId)
    {

        if (!isSteamRunning) return false;

        // A device list has been initialized.
        // All devices are assumed to be ignored unless on the list.
        // This requires that we explicitly allow devices we know about.
        int listLength = includedDevices.Count;
        if (listLength > 0)
        {
            if (vendorId == 0x28de) return false;
            // Allow only the devices on the list
            for (int i = 0; i < listLength; i++)
            {
                var device = includedDevices[i];
                if (device.productId == productId && device.vendorId == vendorId) return false;
            }
            return true;
        }

        // No device list has been initialized.
        // All devices are allowed unless on the list, in which case they are ignored.
        listLength = ignoreDevices.Count;
        for (int i = 0; i < listLength; i++)
        {
            var device = ignoreDevices[i];
            if (device.productId == productId && device.vendorId == vendorId) return true;
        }
        return false;

    }

    /// <summary>
    /// Forces the one-time Steam check and list load. The result is discarded.
    /// </summary>
    internal static void EnsureInitialized()
    {
        bool steam = isSteamRunning;
    }

    #region SDL Device Ignore List

    internal static void LoadIgnoreLists()
    {
        ParseSteamGamepadEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES", ignoreDevices);
        ParseSteamGamepadEnvironmentVariable("SDL_GAMECONTROLLER_IGNORE_DEVICES_EXCEPT", includedDevices);
    }

    /// <summary>
    /// Strips "0x" and every non-hex character from each comma-separated entry, and keeps only
    /// 8-digit results. For example, "0x1234/0xabcd" becomes "1234abcd": "abcd" goes to the first
    /// PidVid argument and "1234" to the second.
    /// </summary>
    private static void ParseSteamGamepadEnvironmentVariable(string name, List<Rewired.PidVid> list)
    {
        if (!isSteamRunning) return;
        // Cleared first, so a reload replaces the entries rather than appending them. An unset or
        // empty variable leaves the list empty.
        list.Clear();
#pragma warning disable
        var environmentVariable = System.Environment.GetEnvironmentVariable(name);
#pragma warning restore

        if (string.IsNullOrEmpty(environmentVariable)) return;

        string[] array = environmentVariable.Split(',');
        if (array.Length == 0) return;

        for (int i = 0; i < array.Length; i++)
        {
            string entry = array[i];

            // Clean it up
            entry = System.Text.RegularExpressions.Regex.Replace(entry, "0x", ""); // remove 0x prefix
            entry = System.Text.RegularExpressions.Regex.Replace(entry, "[^a-fA-F0-9]", ""); // remove all non-hexadecimal chars

            // Any other length is skipped silently. For example, "0x12/0x34" reduces to "1234".
            if (string.IsNullOrEmpty(entry) || entry.Length != 8) continue; // can't parse this entry

            Rewired.PidVid pidVid;
            try
            {
                pidVid = new Rewired.PidVid(Convert.ToUInt16(entry.Substring(4, 4), 16), Convert.ToUInt16(entry.Substring(0, 4), 16));
            }
            catch (Exception)
            {
                continue;
            }

            list.Add(pidVid);
        }
    }

    #endregion
}
