/*
 * Mutable record of one log call. Instances are pooled and reused, and either msg or Task holds
 * the message text.
 */
using System;

namespace StrikeCore.Logging;

public class LogEntry
{
    public LogLevel Level;
    public DateTime Time;
    public TimeSpan UtcOffset;
    public string Filename;
    public string Caller;
    public int LineNumber;
    public string Tag;
    public string msg;
    public LoggerFormatTask Task;
}
