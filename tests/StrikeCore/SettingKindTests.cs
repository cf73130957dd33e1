using StrikeCore;
using Xunit;

namespace Tests.StrikeCore;

[Collection("Settings")]
public class SettingKindTests
{
    [Fact]
    public void GameSettingViewsAndSteps()
    {
        // After the name come preset, minimum, maximum and step; the step of 30 is why two
        // increments reach 100 below.
        var volume = new GameSetting(Settings.NoSection, "volume", 50, 0, 100, 30);
        Assert.Equal(0.5f, volume.GetFloatPercent);
        Assert.Equal(0.346f, volume.GetFloatVolume, 3);
        // GetCurrentVolume is the float volume 0.346 scaled by 100 and truncated to 34.
        Assert.Equal(34, volume.GetCurrentVolume);
        // GetFloatSecond divides by 1000: 50 gives 0.05.
        Assert.Equal(0.05f, volume.GetFloatSecond);
        Assert.Equal("50%", volume.GetPercentString);

        volume.Increment();
        // 50 + 30 = 80, then 110 clamps to 100.
        volume.Increment();
        Assert.Equal(100, volume.CurrentValue);
        volume.Reset();
        Assert.True(volume.IsPresetValue);

        var type = new GameSetting(Settings.NoSection, "type", 2, 0, 3);
        Assert.Equal(ControllerType.Drums, type.GetControllerType);

        var flag = new GameSetting(Settings.NoSection, "flag", 2, 0, 2);
        // The implicit bool conversion is true for 2, while GetBoolValue is false for 2 and true
        // for 1, as the profile tests show.
        Assert.True(flag);
        Assert.False(flag.GetBoolValue);

        var speed = new FloatGameSetting(Settings.NoSection, "speed", 1f, 0.5f, 1.2f, 0.25f);
        // 1 + 0.25 clamps to 1.2, then 1.2 − 0.25 gives 0.95.
        speed.Increment();
        Assert.Equal(1.2f, speed.CurrentValue);
        speed.Decrement();
        Assert.Equal(0.95f, speed.CurrentValue, 5);
    }

    [Fact]
    public void ClampingOfPresetsAndMaxima()
    {
        var high = new IntGameSetting(Settings.NoSection, "high", 50, 0, 10);
        // The preset 50 is clamped to the max of 10 and becomes the default.
        Assert.Equal(10, high.DefaultValue);

        // A negative max is raised to 0 after the preset was clamped against it.
        var negative = new IntGameSetting(Settings.NoSection, "negative", -3, -10, -5);
        Assert.Equal(-5, negative.CurrentValue);
        Assert.Equal(0, negative.MaxValue);
        // Without a step argument, one increment moves by 1, from -5 to -4.
        negative.Increment();
        Assert.Equal(-4, negative.CurrentValue);

        var lowered = new IntGameSetting(Settings.NoSection, "lowered", 8, 0, 10);
        lowered.MaxValue = 5;
        Assert.Equal(5, lowered.CurrentValue);
        // Raising the max again does not bring back the earlier 8.
        lowered.MaxValue = 10;
        Assert.Equal(5, lowered.CurrentValue);

        var floatNegative = new FloatGameSetting(Settings.NoSection, "fneg", 3f, -1f, -0.5f);
        Assert.Equal(-0.5f, floatNegative.DefaultValue);
        Assert.Equal(0f, floatNegative.MaxValue);
    }
}
