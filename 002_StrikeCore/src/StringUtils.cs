/*
 * String helpers for rich-text values and version text. They convert between hex digits and bytes,
 * rewrite named colours in <color=...> tags as #rrggbb, pull a build number or the lowest
 * four-digit number out of text, and remove angle-bracket tags. ReplaceColorNames and StripTags
 * return the input unchanged when it contains no '<'.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace StrikeCore;

public static class StringUtils
{
    /// <summary>
    /// Lookup is case-sensitive, so only lowercase names like red are replaced; unknown names pass
    /// through unchanged.
    /// </summary>
    private static readonly Dictionary<string, string> colorNamesToHex = new()
    {
        {"aqua", "#00ffff" },  //#00ffff
        {"black", "#000000" },
        {"blue", "#0000ff" },  //#0000ff
        {"brown", "#a52a2a" },  //#a52a2a
        {"cyan", "#00ffff" },  //#00ffff
        {"darkblue", "#0000a0" },  //#0000a0
        {"fuchsia", "#ff00ff" },  //#ff00ff
        {"green", "#008000" },  //#008000
        {"grey", "#808080" },  //#808080
        {"lightblue", "#add8e6" },  //#add8e6
        {"lime", "#00ff00" },  //#00ff00
        {"magenta", "#ff00ff" },  //#ff00ff
        {"maroon", "#800000" },  //#800000
        {"navy", "#000080" },  //#000080
        {"olive", "#808000" },  //#808000
        {"orange", "#ffa500" },  //#ffa500
        {"purple", "#800080" },  //#800080
        {"red", "#ff0000" },  //#ff0000
        {"silver", "#c0c0c0" },  //#c0c0c0
        {"teal", "#008080" },  //#008080
        {"white", "#ffffff" },  //#ffffff
        {"yellow", "#ffff00" }  //#ffff00
    };

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static byte HexCharToValue(char ch)
    {
        // Digits map by subtracting '0', so '7' gives 7.
        int num = ch - 48;
        if (num <= 9)
        {
            return (byte)num;
        }
        // OR-ing with 32 lowercases an ASCII letter, so 'F' and 'f' both give 5 + 10 = 15. Letters
        // past f give 0.
        num = (ushort)(ch | 32) - 97;
        if (num <= 5)
        {
            return (byte)(num + 10);
        }
        return 0;
    }

    public static byte HexPairToByte(ReadOnlySpan<char> value)
    {
        // Reads the high digit first and needs at least two chars: "A5" gives 10 * 16 + 5 = 165.
        return (byte)(HexCharToValue(value[0]) * 16 + HexCharToValue(value[1]));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static char GetHexValue(int c)
    {
        // Letters come out uppercase, so 11 gives 'B'.
        if (c >= 10)
        {
            return (char)(c - 10 + 'A');
        }
        return (char)(c + '0');
    }

    /// <summary>
    /// Splits the byte into its high and low nibble: 165 gives (10, 5), which becomes ('A', '5').
    /// </summary>
    public static (char, char) ByteToHexChars(byte b) =>
        (GetHexValue(b >> 4), GetHexValue(b & 0b1111));

    // Will replace color names with #rrggbb color formats
    public static string ReplaceColorNames(string input)
    {
        if (!input.Contains("<"))
            return input;

        const string colorTagStart = "<color=";
        int colorTagStartLength = colorTagStart.Length;

        int start = input.IndexOf(colorTagStart);

        if (start == -1)
            return input;

        // Likely to be faster than string concat as slicing needs to be done anyway
        StringBuilder output = new();

        int copyStart = 0;
        for (; start != -1; start = input.IndexOf(colorTagStart, copyStart))
        {
            int colourStart = start + colorTagStartLength;
            int tagEndIndex = input.IndexOf('>', start);
            // An opener with no closing bracket is left as it is, with the rest of the text.
            if (tagEndIndex == -1)
                break;
            int colourNameLength = tagEndIndex - colourStart;

            // Colour values may contain quotation marks
            if (input[colourStart] == '"')
            {
                ++colourStart;
                colourNameLength--;
            }

            if (input[tagEndIndex - 1] == '"')
            {
                colourNameLength--;
            }

            // One leading and one trailing quote are excluded, so <color="red">Hi becomes
            // <color=#ff0000>Hi. An unknown name is kept as is but still loses its quotes.
            string colourName = input.Substring(colourStart, colourNameLength);

            if (colorNamesToHex.TryGetValue(colourName, out var hexValue))
                colourName = hexValue;

            // Copies from copyStart through the end of "<color=". copyStart sits on the previous
            // tag's '>', so that bracket is carried over here.
            output.Append(input, copyStart, start + colorTagStartLength - copyStart);
            output.Append(colourName);

            copyStart = tagEndIndex;
        }
        // Appends the remaining tail, starting from the last '>' or from an unterminated tag.
        output.Append(input, copyStart, input.Length - copyStart);

        return output.ToString();
    }

    static readonly Regex commitId = new(@"(?<=v\d+\.\d+\.\d+\.)[0-9]+(?=-\w+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    public static int ExtractCommitId(string versionStr)
    {
        string commitIdStr = commitId.Match(versionStr).Value;
        if (commitIdStr != null && int.TryParse(commitIdStr, out int commitIdNumber))
            return commitIdNumber;
        // No match yields an empty string, and a number too large for int fails to parse; both
        // cases return 0.
        return 0;
    }

    // Finds the lowest four-digit year in the string
    static readonly Regex yearExtraction = new("[0-9]{4}", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    public static string ExtractYear(string str)
    {
        string result = string.Empty;
        foreach (Match match in yearExtraction.Matches(str))
        {
            string val = match.Value;
            // Equal-length digit strings compare ordinally in numeric order, so keeping the
            // smaller works: "5555 and 1234" gives 1234. Matches don't overlap, so 12345 yields
            // only 1234, and text with no match returns an empty string.
            if (string.IsNullOrEmpty(result) || string.Compare(result, val, StringComparison.Ordinal) > 0)
                result = val;
        }
        return result;
    }
    /// <summary>
    /// Per-thread scratch buffer, grown to the longest input seen on that thread. The returned
    /// string is a new copy, so reusing the buffer doesn't affect earlier results.
    /// </summary>
    [ThreadStatic]
    static char[] cacheChar;
    public static string StripTags(string input, bool forceString = false)
    {
        if (!input.Contains("<"))
            return input;

        if (cacheChar is null || cacheChar.Length < input.Length)
            cacheChar = new char[input.Length];

        int newLength = 0;

        bool flaggedForWrite = false;
        // Everything from '<' up to the next '>' is dropped, along with both brackets. An unclosed
        // '<' drops the rest of the text, so a<b gives a.
        for (int i = 0; i < input.Length; i++)
        {
            var currentChar = input[i];
            if (currentChar == '<') // Currently on a tag open 
            {
                flaggedForWrite = true;
            }
            else if (currentChar == '>') // Currently on a tag close
            {
                flaggedForWrite = false;
            }
            else if (!flaggedForWrite || forceString) // General
            {
                cacheChar[newLength] = currentChar;
                ++newLength;
            }
        }
        // If tags covered all the text, it runs again with forceString, which keeps every
        // character except the brackets. So <title> gives title, while <b>Hi</b> already gives Hi
        // on the first pass.
        return newLength == 0 && !forceString ? StripTags(input, true) : new string(cacheChar, 0, newLength);
    }
}
