/*
 * Checks the static Settings store against real ini files in the temp directory. A file is
 * registered under a name, sections are registered on it, and settings are created in those
 * sections. Only then does Load read the file and write back keys it lacks, and Commit later
 * writes settings that changed. Registrations and values live in static state, so each test uses a
 * fresh, unique file name.
 */
using System;
using System.IO;
using System.Linq;
using StrikeCore;
using Xunit;

namespace Tests.StrikeCore;

/// <summary>Settings is one static store: everything that loads or commits runs in this collection.</summary>
[CollectionDefinition("Settings", DisableParallelization = true)]
public class SettingsCollection { }

[Collection("Settings")]
public class SettingsTests
{
    /// <summary>
    /// Registers a unique name for a temp ini path, writing content first when given, and returns
    /// the key that RegisterSection and Load take; with null content the file does not exist yet.
    /// </summary>
    internal static string NewFile(out string path, string content = null)
    {
        string name = "t" + Guid.NewGuid().ToString("N");
        path = Path.Combine(Path.GetTempPath(), name + ".ini");
        if (content != null)
            File.WriteAllText(path, content);
        return Settings.RegisterConfigFileName(name, path);
    }

    [Fact]
    public void LoadWritesMissingFileThenCommitWritesChanges()
    {
        string file = NewFile(out string path);
        var section = Settings.RegisterSection(file, "audio");
        var volume = new GameSetting(section, "volume", 80, 0, 100, 5);

        // The file is missing, so Load writes it with the preset values.
        Settings.Load(file);
        Assert.Contains("volume = 80", File.ReadAllText(path));

        volume.Increment();
        // The step of 5 takes volume from 80 to 85; Commit writes it and clears IsChanged.
        Settings.Commit();
        Assert.Contains("volume = 85", File.ReadAllText(path));
        Assert.False(volume.IsChanged);
    }

    [Fact]
    public void LoadKeepsFileValuesAndWritesBackMissingKeys()
    {
        string file = NewFile(out string path, "[audio]\nvolume = 30\n");
        var section = Settings.RegisterSection(file, "audio");
        var volume = new GameSetting(section, "volume", 80, 0, 100);
        var delay = new IntGameSetting(section, "delay", 12, 0, 100);

        Settings.Load(file);

        Assert.Equal(30, volume.CurrentValue);
        // The file's 30 wins over the preset 80, while delay, absent from the file, keeps 12 and
        // is written back.
        Assert.Equal(12, delay.CurrentValue);
        string text = File.ReadAllText(path);
        Assert.Contains("volume = 30", text);
        Assert.Contains("delay = 12", text);
    }

    [Fact]
    public void CommitWritesOnlyChangedSettings()
    {
        string file = NewFile(out string path, "[a]\nx = 1\ny = 2\n");
        var section = Settings.RegisterSection(file, "a");
        var x = new IntGameSetting(section, "x", 0, 0, 100);
        var y = new IntGameSetting(section, "y", 0, 0, 100);
        Settings.Load(file);

        // Someone else edits x in the file; only y changes here, so x must survive the commit.
        File.WriteAllText(path, File.ReadAllText(path).Replace("x = 1", "x = 40"));
        y.CurrentValue = 7;
        Settings.Commit();

        string text = File.ReadAllText(path);
        Assert.Contains("x = 40", text);
        Assert.Contains("y = 7", text);
        // Commit writes without reloading, so x in memory stays at the 1 that Load read.
        Assert.Equal(1, x.CurrentValue);
    }

    [Fact]
    public void InternalConfigLoadsFromString()
    {
        // An internal config keeps its text in memory with no path; int, float and string settings
        // all parse their values from it.
        string file = Settings.RegisterInternalConfigFileName("internal" + Guid.NewGuid().ToString("N"),
            "[video]\nfps = 144\nscale = 0.75\nname = <b>Main</b>\n");
        var section = Settings.RegisterSection(file, "video");
        var fps = new IntGameSetting(section, "fps", 60, 30, 240);
        var scale = new FloatGameSetting(section, "scale", 1f, 0.5f, 2f);
        var name = new StringGameSetting(section, "name", "none");

        Settings.Load(file);

        Assert.Equal(144, fps.CurrentValue);
        Assert.Equal(0.75f, scale.CurrentValue);
        // The NoTags view drops the bold tags.
        Assert.Equal("Main", name.CurrentValueNoTags);
    }

    [Fact]
    public void SectionsAreQueriedRenamedAndDeleted()
    {
        string file = NewFile(out string path, "[keep]\nk = 1\n[old]\nv = 3\n");
        var keep = Settings.RegisterSection(file, "keep");
        var oldSection = Settings.RegisterSection(file, "old");
        new IntGameSetting(keep, "k", 0, 0, 9);
        var v = new IntGameSetting(oldSection, "v", 0, 0, 9);
        Settings.Load(file);
        // Sections come back in file order.
        Assert.Equal(new[] { "keep", "old" }, Settings.QueryConfigSections(file).ToArray());

        var newSection = new SectionKey(file, "new");
        // Renaming keeps the section's keys, so v = 3 is still written under the new name.
        Settings.RenameSection(oldSection, newSection);
        Assert.Equal(new[] { "keep", "new" }, Settings.QueryConfigSections(file).ToArray());
        Assert.Contains("v = 3", File.ReadAllText(path));

        Settings.DeleteSection(newSection);
        Assert.Equal(new[] { "keep" }, Settings.QueryConfigSections(file).ToArray());
        // After its section is deleted, a changed setting there is not written by Commit.
        v.CurrentValue = 5;
        Settings.Commit();
        Assert.DoesNotContain("v =", File.ReadAllText(path));

        // DeleteFile returns the path it removed.
        Assert.Equal(path, Settings.DeleteFile(file));
        Assert.False(File.Exists(path));

        // DeleteFullFileCache drops the cached sections, so the query is empty afterwards.
        Settings.DeleteFullFileCache(file);
        Assert.Empty(Settings.QueryConfigSections(file));
    }

    [Fact]
    public void InitSettingsRunsInitMethodsOfSealedAndStaticClassesOnly()
    {
        // Two calls still leave each counter at 1. Methods on classes that are neither static nor
        // sealed are skipped, and a private method is found too.
        Settings.InitSettings();
        Settings.InitSettings();

        Assert.Equal(1, StaticInit.Runs);
        Assert.Equal(1, SealedInit.Runs);
        Assert.Equal(0, OpenInit.Runs);
    }

    [Fact]
    public void ColorStringAndArraySettingsUseTheirFileForms()
    {
        string file = NewFile(out string path,
            "[look]\ntint = #0A0B0C\nbroken = red\n[items]\ncap = 1\nitemsX = junk\nitems-1 = x\nitems0 = a\nitems2 = b\nitems7 = c\n");
        var section = Settings.RegisterSection(file, "look");
        var tint = new ColorGameSetting(section, "tint", DefaultColors.RED);
        // "red" is not hex, so the green preset stays.
        var broken = new ColorGameSetting(section, "broken", DefaultColors.GREEN);
        var title = new StringGameSetting(section, "title", "<color=red>Hi</color>");
        var items = new StringArrayGameSetting(Settings.RegisterSection(file, "items"), "items", new string[0]);
        // A second RegisterSection on "items" reads the same file section as the array's, so cap
        // comes from the file.
        var cap = new GameSetting(Settings.RegisterSection(file, "items"), "cap", 5, 0, 10, 1);
        var missing = new StringArrayGameSetting(Settings.RegisterSection(file, "empty"), "list", new[] { "x" });

        Settings.Load(file);

        Assert.Equal(new HexColor(10, 11, 12), tint.CurrentValue);
        Assert.Equal(DefaultColors.GREEN, broken.CurrentValue);
        Assert.Equal("<color=#ff0000>Hi</color>", title.CurrentValueDisplay);
        Assert.Equal("Hi", title.CurrentValueNoTags);
        // Array items are read from their numbered keys in index order 0, 2 and 7 and packed into
        // a, b and c.
        Assert.Equal(new[] { "a", "b", "c" }, items.CurrentValue);
        Assert.Equal(1, cap.CurrentValue);
        Assert.Equal(new[] { "x" }, missing.CurrentValue);

        string text = File.ReadAllText(path);
        // Load rewrites the array as items0 to items2 and drops keys that are not a valid index.
        Assert.Contains("items1 = b", text);
        Assert.Contains("items2 = c", text);
        Assert.DoesNotContain("items7", text);
        Assert.DoesNotContain("itemsX", text);
        Assert.DoesNotContain("items-1", text);
        // A missing array section is written out with numbered keys.
        Assert.Contains("list0 = ", text);

        tint.CurrentValue = new HexColor(255, 1, 171);
        items.CurrentValue = new[] { "z" };
        Settings.Commit();
        text = File.ReadAllText(path);
        // Colors are written back as upper-case hex with a leading '#'.
        Assert.Contains("tint = #FF01AB", text);
        Assert.Contains("items0 = z", text);
        // Shrinking the array to one element removes the higher keys on commit.
        Assert.DoesNotContain("items1", text);
    }

    [Fact]
    public void ProfileSettingsLiveInTheirProfileSection()
    {
        string file = NewFile(out string path, "[profile3]\nnote_speed = 12\n");
        // Index 3 puts this profile's settings in section profile3.
        var profile = new BasePlayerProfile(3, 4, 2, file);

        Settings.Load(file);

        // note_speed comes from the file; player_name is absent, so it keeps the preset Guest,
        // which is written back.
        Assert.Equal(12, profile.noteSpeed.CurrentValue);
        Assert.Equal("Guest", profile.playerName.CurrentValue);
        string text = File.ReadAllText(path);
        Assert.Contains("[profile3]", text);
        Assert.Contains("player_name = Guest", text);
        // highway_index_3 is not written to this file.
        Assert.DoesNotContain("highway_index_3", text);
    }

    [Fact]
    public void ColorProfileAndHighwaySettingsRegisterTheirSections()
    {
        string file = NewFile(out string path);
        var colors = new ColorSettings();
        colors.SetupSettings(file);
        var highway = new VideoHighwaySettings();
        highway.InitHighwaySettings(file);

        Settings.Load(file);

        Assert.True(colors.isInitialized);
        // Sorted so only the set of sections is compared, not their registration order.
        Assert.Equal(new[] { "drums", "guitar", "highway", "other", "sixfret" },
            Settings.QueryConfigSections(file).OrderBy(s => s).ToArray());
        Assert.Contains("sf_note_open = #FFFFFF", File.ReadAllText(path));
        Assert.True(highway.highwayScrollingEnabled);
        Assert.Equal(1f, highway.playbackSpeed.CurrentValue);
    }
}

/// <summary>
/// Static class whose private init method InitSettings still runs.
/// </summary>
static class StaticInit
{
    public static int Runs;
    [SettingsInit] private static void Init() => Runs++;
}

/// <summary>
/// Sealed class whose public init method runs.
/// </summary>
sealed class SealedInit
{
    public static int Runs;
    [SettingsInit] public static void Init() => Runs++;
}

/// <summary>
/// Neither static nor sealed, so InitSettings skips its init method.
/// </summary>
class OpenInit
{
    public static int Runs;
    [SettingsInit] public static void Init() => Runs++;
}
