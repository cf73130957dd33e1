/*
 * Contract that renders a log entry into the shared string builder.
 */
using Cysharp.Text;

namespace StrikeCore.Logging;

public interface ILogFormatter
{
    void FormatLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry);
}
