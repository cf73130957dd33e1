/*
 * Passes entries no more verbose than a set level. A maximum of Information lets Error, Warning
 * and Information through and rejects Debug and Trace.
 */
namespace StrikeCore.Logging;

public class LevelFilter : ILogFilter
{
    public LogLevel maxLogLevel;

    public LevelFilter(LogLevel maxLevel)
    {
        maxLogLevel = maxLevel;
    }

    public bool Filter(LogEntry logEntry)
    {
        return logEntry.Level <= maxLogLevel;
    }
}
