/*
 * Log severities, most severe first. LevelFilter compares them numerically, so this order matters.
 */
namespace StrikeCore.Logging;

public enum LogLevel
{
    Error,
    Warning,
    Information,
    Debug,
    Trace
}
