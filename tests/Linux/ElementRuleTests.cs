/*
 * Tests of single-element rules on the plug-in's axis, range and hat types, without a Host or
 * bench.
 */
using System.Threading;
using Xunit;

namespace Tests.Linux;

public class ElementRuleTests
{
    /// <summary>
    /// Builds the settings of an absolute axis: its current value and its reported minimum and
    /// maximum.
    /// </summary>
    private static AxisRangeSettings Abs(int value, int min, int max) =>
        new AxisRangeSettings { value = value, minimum = min, maximum = max };

    [Theory]
    [InlineData(-32768, 32767, 0)]
    [InlineData(-1, 1, 0)]
    [InlineData(0, 255, 128)]
    [InlineData(10, 10, 0)]
    [InlineData(-10, 0, 0)]
    public void AxisRangeZero(int min, int max, int zero)
    {
        // The cases expect 0 for symmetric ranges, 128 for 0..255, and 0 for the degenerate 10..10
        // and the all-negative -10..0.
        Assert.Equal(zero, AbsoluteAxisRange.Create(min, max, 0, 0, 0).Zero);
    }

    [Fact]
    public void AbsoluteAxisScalesItsRangeToPlusMinusOne()
    {
        var axis = AxisState.CreateFromSettings(1, Abs(255, 0, 255));
        Assert.Equal(1f, axis.ScaledValue);
        Assert.True(axis.HasBeenActive);

        axis.SetValue(0, 0);
        Assert.Equal(-1f, axis.ScaledValue);
        axis.SetValue(128, 0);
        Assert.Equal(0f, axis.ScaledValue);
        axis.SetValue(64, 0);
        // 64 on 0..255 lands just above -0.5 (-0.498 to three places), while 128, the range's
        // zero, reads exactly 0.
        Assert.Equal(-0.498f, axis.ScaledValue, 3);

        // A range whose minimum is not below its maximum is read as the full 16-bit range.
        Assert.Equal(1f, AxisState.CreateFromSettings(2, Abs(32767, 10, 10)).ScaledValue);

        // A relative axis has no range, so its values add up (5 - 2 = 3) and are reported
        // unscaled.
        var relative = AxisState.Create(0);
        relative.AddValue(5, 0);
        relative.AddValue(-2, 0);
        Assert.Equal(3f, relative.ScaledValue);
        Assert.False(relative.range.HasRange);
    }

    [Fact]
    public void HatAngleInHundredthsOfADegree()
    {
        var hat = new StickAngleInput(16, 17, Abs(0, -1, 1), Abs(0, -1, 1));
        hat.SetAxis(1, 0, 0);
        // Input is ignored for the first second after the hat is created.
        Assert.Equal(-1, hat.Angle);
        Thread.Sleep(1100);

        (int x, int y, int angle)[] cases = { (0, -1, 0), (1, -1, 4500), (1, 0, 9000), (0, 1, 18000), (-1, 0, 27000), (-1, -1, 31500), (0, 0, -1) };
        foreach (var (x, y, angle) in cases)
        {
            hat.SetAxis(x, 0, 0);
            hat.SetAxis(y, 1, 0);
            Assert.Equal(angle, hat.Angle);
        }
        Assert.True(hat.HasBeenActive);
    }
}
