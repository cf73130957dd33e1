/*
 * Callback that appends a deferred message into the builder, which is passed by reference.
 */
using Cysharp.Text;

namespace StrikeCore.Logging;

public delegate void LoggerFormatTask(ref Utf16ValueStringBuilder stringBuilder);
