/*
 * Renders one log entry as a single line: a bracketed local timestamp with its UTC offset, the
 * source path trimmed to its project folder, then line and caller, the level label, an optional
 * tag, and finally the message. The text comes from msg when it is set. Otherwise it comes from
 * running the entry's deferred format callback.
 */
using System;
using Cysharp.Text;

namespace StrikeCore.Logging;

public class DefaultLogFormatter : ILogFormatter
{
    public void FormatLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry)
    {
        ReadOnlySpan<char> span = entry.Filename.AsSpan();
        int subLength = span.IndexOf(@"\Assets\".AsSpan());
        if (subLength == -1)
        {
            subLength = span.IndexOf(@"\ChServer\".AsSpan());
        }
        // When neither folder marker is found, subLength is -1 and the slice starts at 0, so the
        // whole path is kept. Otherwise a path like C:\proj\Assets\UI\Menu.cs becomes
        // Assets\UI\Menu.cs.
        ReadOnlySpan<char> finalFileName = span.Slice(subLength + 1);
        // The sign is chosen here and hours and minutes are printed as absolute values, so an
        // offset of minus five and a half hours prints as -05:30.
        string utc = entry.UtcOffset < TimeSpan.Zero ? "-" : "+";
        stringBuilder.AppendFormat("[{0:0000}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}.{6:000}{7}{8:00}:{9:00}] [", entry.Time.Year, entry.Time.Month, entry.Time.Day, entry.Time.Hour, entry.Time.Minute, entry.Time.Second, entry.Time.Millisecond, utc, Math.Abs(entry.UtcOffset.Hours), Math.Abs(entry.UtcOffset.Minutes));
        //Go to Assets\ folder level or just return default file name
        stringBuilder.Append(finalFileName);
        stringBuilder.AppendFormat(":{0}:{1}] ", entry.LineNumber, entry.Caller);

        //Log level
        stringBuilder.AppendFormat("[{0}] ", entry.Level.AsOutputString());

        //Add tag/tags
        if (!string.IsNullOrEmpty(entry.Tag))
            stringBuilder.AppendFormat("[{0}] ", entry.Tag);
        if (entry.msg is not null)
        {
            stringBuilder.Append(entry.msg);
        } else
        {
            entry.Task?.Invoke(ref stringBuilder);
        }
    }
}
