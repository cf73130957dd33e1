/*
 * Contract that decides whether a log entry reaches one handler group.
 */
namespace StrikeCore.Logging;

public interface ILogFilter
{
    bool Filter(LogEntry logEntry);
}
