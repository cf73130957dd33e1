/*
 * Checks BasePlayerProfile behavior that needs no config file, since profiles are built with an
 * empty file name. It covers how ToggleModifier adds, removes and clears modifiers, with different
 * conflict rules for guitar and drum controller types. It also checks that WriteBinaryRemote and
 * ReadBinaryRemote carry a profile's choices into another profile.
 */
using System.IO;
using StrikeCore;
using Xunit;

namespace Tests.StrikeCore;

[Collection("Settings")]
public class ProfileTests
{
    /// <summary>
    /// Keeps the default controller type, which the guitar conflict rules below apply to.
    /// </summary>
    private static BasePlayerProfile Guitar() => new BasePlayerProfile(1, 4, 2, "");

    private static BasePlayerProfile Drums()
    {
        var profile = new BasePlayerProfile(2, 4, 2, "");
        // Controller type 2 maps to ControllerType.Drums, as SettingKindTests also checks.
        profile.controllerType.CurrentValue = 2;
        return profile;
    }

    [Fact]
    public void ToggleModifierSwitchesOnAndOff()
    {
        var profile = Guitar();
        Assert.Equal(Modifier.None, profile.noteModifier);

        // Modifiers are bit flags, so two toggles combine.
        profile.ToggleModifier(Modifier.DoubleNotes);
        profile.ToggleModifier(Modifier.LightsOut);
        Assert.Equal(Modifier.DoubleNotes | Modifier.LightsOut, profile.noteModifier);
        Assert.True(profile.HasModChartModifier);

        // Toggling a set flag again clears it.
        profile.ToggleModifier(Modifier.DoubleNotes);
        profile.ToggleModifier(Modifier.LightsOut);
        Assert.Equal(Modifier.None, profile.noteModifier);

        profile.ToggleModifier(Modifier.Shuffle);
        // Toggling None clears every flag, here the Shuffle just set.
        profile.ToggleModifier(Modifier.None);
        Assert.Equal(Modifier.None, profile.noteModifier);
    }

    [Fact]
    public void GuitarModifierConflicts()
    {
        var profile = Guitar();
        profile.ToggleModifier(Modifier.MirrorMode);
        profile.ToggleModifier(Modifier.AllStrums);
        // On guitar, AllHOPOs clears AllStrums but keeps MirrorMode.
        profile.ToggleModifier(Modifier.AllHOPOs);
        Assert.Equal(Modifier.MirrorMode | Modifier.AllHOPOs, profile.noteModifier);

        // AllOpens clears both MirrorMode and AllHOPOs.
        profile.ToggleModifier(Modifier.AllOpens);
        Assert.Equal(Modifier.AllOpens, profile.noteModifier);

        profile.ToggleModifier(Modifier.PrecisionMode);
        // DrunkMode clears PrecisionMode and leaves AllOpens on.
        profile.ToggleModifier(Modifier.DrunkMode);
        Assert.Equal(Modifier.AllOpens | Modifier.DrunkMode, profile.noteModifier);

        profile.ToggleModifier(Modifier.ModFull);
        // BrutalMode clears ModFull.
        profile.ToggleModifier(Modifier.BrutalMode);
        Assert.False(profile.HasModifier(Modifier.ModFull));
        Assert.True(profile.HasModifier(Modifier.BrutalMode));
    }

    [Fact]
    public void DrumModifierConflicts()
    {
        var profile = Drums();
        profile.ToggleModifier(Modifier.MirrorMode);
        // On drums, MirrorMode and Shuffle coexist.
        profile.ToggleModifier(Modifier.Shuffle);
        Assert.Equal(Modifier.MirrorMode | Modifier.Shuffle, profile.noteModifier);

        // AllTaps clears both of them.
        profile.ToggleModifier(Modifier.AllTaps);
        Assert.Equal(Modifier.AllTaps, profile.noteModifier);

        // AllHOPOs clears AllTaps on drums, which is why AllTaps is missing from the expected set
        // below.
        profile.ToggleModifier(Modifier.AllHOPOs);
        profile.ToggleModifier(Modifier.LightsOut);
        profile.ToggleModifier(Modifier.ModLite);
        // ModLite clears the mirror/shuffle group and its own, but leaves LightsOut on.
        Assert.Equal(Modifier.AllHOPOs | Modifier.LightsOut | Modifier.ModLite, profile.noteModifier);

        // Drum rules let a guitar-only conflict pass: AllStrums and AllOpens do not clear each other.
        profile.ToggleModifier(Modifier.AllStrums);
        profile.ToggleModifier(Modifier.AllOpens);
        Assert.True(profile.HasModifier(Modifier.AllStrums | Modifier.AllOpens));

        // DrunkMode clears PrecisionMode, and toggles off again.
        profile.ToggleModifier(Modifier.PrecisionMode);
        profile.ToggleModifier(Modifier.DrunkMode);
        Assert.True(profile.HasModifier(Modifier.DrunkMode));
        Assert.False(profile.HasModifier(Modifier.PrecisionMode));
        profile.ToggleModifier(Modifier.DrunkMode);
        Assert.False(profile.HasModifier(Modifier.DrunkMode));
    }

    [Fact]
    public void RemoteProfileRoundTrip()
    {
        var local = new BasePlayerProfile(4, 4, 2, "");
        // Color settings are set up before their values are assigned. The remote profile never
        // calls SetupSettings and is still expected to be initialized after reading.
        local.colorSettings.SetupSettings("");
        local.instrument = Instrument.Bass;
        local.difficulty = Difficulty.Hard;
        local.ToggleModifier(Modifier.AllTaps);
        local.playerName.CurrentValue = "<b>Ann</b>";
        local.noteSpeed.CurrentValue = 42;
        local.leftyFlip.CurrentValue = 1;
        local.highwayLength.CurrentValue = 900;
        local.highwayName.CurrentValue = "space";
        local.selectedInstrumentForSession = true;
        local.colorSettings.guitarNoteOrange.CurrentValue = new HexColor(1, 2, 3);
        local.colorSettings.comboSpActiveGlow.CurrentValue = new HexColor(9, 8, 7);

        var stream = new MemoryStream();
        local.WriteBinaryRemote(new BinaryWriter(stream));
        // Rewinds before reading; the length check below proves the reader consumes exactly what
        // the writer produced.
        stream.Position = 0;
        var remote = new BasePlayerProfile(5, 4, 2, "");
        remote.ReadBinaryRemote(new BinaryReader(stream));

        Assert.Equal(stream.Length, stream.Position);
        Assert.Equal(Modifier.AllTaps, remote.noteModifier);
        Assert.Equal(Instrument.Bass, remote.instrument);
        Assert.Equal(Difficulty.Hard, remote.difficulty);
        // The NoTags view strips the bold tags from the name.
        Assert.Equal("Ann", remote.playerName.CurrentValueNoTags);
        Assert.Equal(42, remote.noteSpeed.CurrentValue);
        // leftyFlip set to 1 reads as true through GetBoolValue.
        Assert.True(remote.leftyFlip.GetBoolValue);
        Assert.Equal(900, remote.highwayLength.CurrentValue);
        Assert.Equal("space", remote.highwayName.CurrentValue);
        Assert.True(remote.selectedInstrumentForSession);
        Assert.True(remote.colorSettings.isInitialized);
        Assert.Equal(new HexColor(1, 2, 3), remote.colorSettings.guitarNoteOrange.CurrentValue);
        Assert.Equal(new HexColor(9, 8, 7), remote.colorSettings.comboSpActiveGlow.CurrentValue);
    }
}
