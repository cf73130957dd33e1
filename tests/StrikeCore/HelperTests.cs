/*
 * Checks the small StrikeCore helpers: hex color parsing and formatting, tag and color-name
 * handling in strings, derived player statistics, MD5-based song hashes and clamped list range
 * enumerators. Each test builds plain values and compares them with exact expected results, so the
 * cases record edge behavior for anyone changing these helpers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using StrikeCore;
using Xunit;

namespace Tests.StrikeCore;

public class HelperTests
{
    [Fact]
    public void HexColorAndStringUtils()
    {
        Assert.Equal(new HexColor(0x7F, 0xA0, 0x0B), HexColor.FromHexString("#7fA00b"));
        Assert.Equal("#7FA00B", HexColor.ToHexString(new HexColor(0x7F, 0xA0, 0x0B)));
        Assert.Equal("7FA00B", HexColor.ToHexString(new HexColor(0x7F, 0xA0, 0x0B), false));
        // A two-digit string sets only red; the missing channels are 0.
        Assert.Equal(new HexColor(255, 0, 0), HexColor.FromHexString("#FF"));
        // Float channels scale by 255 and truncate, so 0.5 gives 127.
        Assert.Equal(new HexColor(127, 255, 0), new HexColor(0.5f, 1f, 0f));
        Assert.Equal(new HexColor(255, 255, 255), DefaultColors.WHITE);

        Assert.Equal("Hello world", StringUtils.StripTags("<b>Hello</b> <i>world</i>"));
        Assert.Equal(4, StringUtils.ExtractCommitId("v1.2.3.4-beta"));
        Assert.Equal("1999", StringUtils.ExtractYear("Live 2004 (1999 remaster)"));
    }

    /// <summary>
    /// Both a string without the leading '#' and the three-digit form are rejected. The float check
    /// runs for each case too, and 1.5 is out of range.
    /// </summary>
    [Theory]
    [InlineData("FF0000")]
    [InlineData("#FFF")]
    public void BadHexColorsThrow(string text)
    {
        Assert.Throws<ArgumentException>(() => HexColor.FromHexString(text));
        Assert.Throws<ArgumentException>(() => new HexColor(1.5f, 0f, 0f));
    }

    /// <summary>
    /// Named colors become lower-case hex only inside a closed color tag. Quotes around the name
    /// are dropped, a capitalized name is left alone, and an unclosed tag keeps its name.
    /// </summary>
    [Theory]
    [InlineData("<b>", false, "b")]
    [InlineData("a<b", false, "a")]
    [InlineData("no tags", false, "no tags")]
    [InlineData("<color=\"red\">x</color>", true, "<color=#ff0000>x</color>")]
    [InlineData("<color=Red>x", true, "<color=Red>x")]
    [InlineData("<color=#123456>x<color=navy>y", true, "<color=#123456>x<color=#000080>y")]
    [InlineData("<b>plain</b>", true, "<b>plain</b>")]
    [InlineData("<color=red>x<color=blue", true, "<color=#ff0000>x<color=blue")]
    public void TagStrippingAndColorNames(string input, bool replaceNames, string expected)
    {
        Assert.Equal(expected, replaceNames ? StringUtils.ReplaceColorNames(input) : StringUtils.StripTags(input));
    }

    [Fact]
    public void PlayerStats()
    {
        var stats = new PlayerStats { score = 3000, soloScore = 500, chartBaseScore = 1000, notesHit = 2, totalNotes = 3, combo = 3 };
        // TotalScore adds score and soloScore (3000 + 500) and leaves chartBaseScore out.
        Assert.Equal(3500, stats.TotalScore);
        // Accuracy is 2 of 3 notes, truncated to 66.
        Assert.Equal(66, stats.Accuracy);
        Assert.Equal("66%", stats.AccuracyString);
        // AvgMultiplier is score over chartBaseScore: 3000 / 1000 = 3.
        Assert.Equal(3f, stats.AvgMultiplier);
        // IsFC holds here although notesHit is 2 of 3, with combo at 3.
        Assert.True(stats.IsFC);
        Assert.False(new PlayerStats().IsFC);
        // With every field zero, Accuracy and AvgMultiplier give 0 rather than failing on a zero
        // divisor.
        Assert.Equal(0, new PlayerStats().Accuracy);
        Assert.Equal(0f, new PlayerStats().AvgMultiplier);
    }

    [Fact]
    public void SongHashComparesChecksums()
    {
        byte[] chart = { 1, 2, 3, 4 };
        SongHash a = default, b = default, c = default, lastByte = default;
        a.ComputeHash(chart);
        // SetData with the chart's MD5 digest must give the same hash as ComputeHash on the chart
        // itself.
        b.SetData(MD5.HashData(chart));
        c.ComputeHash(new byte[] { 1, 2, 3, 5 });
        byte[] changed = MD5.HashData(chart);
        // Flipping a bit of byte 15, the last of the 16-byte MD5 digest, checks that equality
        // compares the final byte.
        changed[15] ^= 1;
        lastByte.SetData(changed);

        Assert.True(a == b);
        Assert.False(a != b);
        Assert.True(a.Equals(b));
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.True(a != c);
        Assert.True(a.Equals((object)b));
        Assert.False(a.Equals((object)lastByte));
        // A byte array is not a SongHash, so Equals(object) is false even though it holds the
        // chart that was hashed.
        Assert.False(a.Equals(chart));
        Assert.Equal(MD5.HashData(chart), a.ToArray());

        var output = new byte[18];
        a.CopyTo(output, 2);
        Assert.Equal(a.ToArray(), output[2..]);
        // The 16-byte digest fits from offset 2 in 18 bytes, but offset 3 would need 19, so it
        // throws.
        Assert.Throws<IndexOutOfRangeException>(() => a.CopyTo(output, 3));
    }

    [Fact]
    public void RangesClampToTheList()
    {
        var list = new List<int> { 10, 11, 12, 13, 14 };
        var forward = new List<int>();
        // The end index 99 is clamped to the list, so the range yields items 3 and 4.
        foreach (int value in EnumerableRanges.EnumerateRange(list, 3, 99))
            forward.Add(value);
        Assert.Equal(new[] { 13, 14 }, forward);

        var reversed = new List<(int, int)>();
        // The reversed form starts at the clamped last index 4 and walks down to 3, yielding
        // (index, value) pairs.
        foreach (var item in EnumerableRanges.EnumerateRangeReversedIndexed(list, 99, 3))
            reversed.Add(item);
        Assert.Equal(new[] { (4, 14), (3, 13) }, reversed);
    }

    [Fact]
    public void EmptyAndReversedRangesYieldNothing()
    {
        var list = new List<int> { 10, 11, 12 };
        Assert.False(EnumerableRanges.EnumerateRange(new List<int>(), 0).MoveNext());
        Assert.False(EnumerableRanges.EnumerateRange(list, 2, 0).MoveNext());
        // A start equal to Count, or a negative start, yields nothing instead of throwing.
        Assert.False(EnumerableRanges.EnumerateRange(list, 3).MoveNext());
        Assert.False(EnumerableRanges.EnumerateRange(list, -1).MoveNext());
        // Reversed ranges need start at or above end, so 0 to 2 is empty, while 1 to 1 below
        // yields the single item.
        Assert.False(EnumerableRanges.EnumerateRangeReversed(list, 0, 2).MoveNext());
        Assert.False(EnumerableRanges.EnumerateRangeIndexed(list, 0, -1).MoveNext());

        var single = EnumerableRanges.EnumerateRangeReversed(list, 1, 1);
        Assert.True(single.MoveNext());
        Assert.Equal(11, single.Current);
        Assert.False(single.MoveNext());
    }
}
