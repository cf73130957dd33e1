/*
 * Maps each log level to the short label printed in log lines, returning an empty string for any
 * unlisted value.
 */
namespace StrikeCore.Logging;

public static class LogLevelExtentions
{
    public static string AsOutputString(this LogLevel level) => level switch
    {
        LogLevel.Error => "Error",
        LogLevel.Warning => "Warn",
        LogLevel.Information => "Info",
        LogLevel.Debug => "Debug",
        LogLevel.Trace => "Trace",
        _ => string.Empty,
    };
}
