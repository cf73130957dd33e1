/*
 * Contract that writes out an entry's already formatted text.
 */
using Cysharp.Text;

namespace StrikeCore.Logging;

public interface ILogProvider
{
    void WriteLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry);
}
