// Uses the library as the game does: registers a config file, sets up a profile and the highway
// settings, loads, changes a few values, commits, and prints what the file holds.
using System;
using System.IO;
using Cysharp.Text;
using StrikeCore;
using StrikeCore.Logging;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: StrikeCoreExample <path of settings.ini>");
    return 2;
}

// The library holds no log provider: the caller hands one in.
Log.AddLogProvider(new LevelFilter(LogLevel.Information), new DefaultLogFormatter(), new ConsoleLogProvider());

string file = Settings.RegisterConfigFileName("settings", args[0]);
var profile = new BasePlayerProfile(0, 4, 2, file);
profile.colorSettings.SetupSettings(file);
var highway = new VideoHighwaySettings();
highway.InitHighwaySettings(file);

Settings.Load(file);
Console.WriteLine($"loaded: note_speed={profile.noteSpeed.CurrentValue} guitar green={HexColor.ToHexString(profile.colorSettings.guitarNoteGreen.CurrentValue)}");

profile.noteSpeed.Increment();
profile.ToggleModifier(Modifier.AllStrums);
profile.colorSettings.guitarNoteGreen.CurrentValue = HexColor.FromHexString("#10C020");
highway.playbackSpeed.Increment();
Console.WriteLine($"changed: note_speed={profile.noteSpeed.CurrentValue} modifiers={profile.noteModifier} playback_speed={highway.playbackSpeed.CurrentValue}");

Settings.Commit();
// The library skips writing when the file can't be written, e.g. when its folder doesn't exist.
if (File.Exists(args[0]))
{
    Console.WriteLine($"--- {args[0]}");
    Console.WriteLine(File.ReadAllText(args[0]));
}

return 0;

class ConsoleLogProvider : ILogProvider
{
    public void WriteLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry) =>
        Console.WriteLine(stringBuilder.ToString());
}
