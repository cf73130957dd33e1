/*
 * Static logger that separates log calls from output. Each call fills a pooled LogEntry, stamps it
 * in UTC, and enqueues it under a lock on the queue. A background thread drains the queue, running
 * every registered filter, formatter and provider group over each entry. The queue also serves as
 * the lock for the provider list and the one shared string builder, so the formatting of different
 * entries never interleaves. Message text is either a finished string or a callback that runs
 * later, at flush time, on whichever thread flushes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Text;

namespace StrikeCore.Logging;

public static class Log
{
    /// <summary>
    /// Carries a tag, so every entry logged through it is labelled with that name. It forwards to
    /// the same queueing as the static methods.
    /// </summary>
    public struct PrefixProxyLogger
    {
        public string tag;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogFormatError<T1>(string format, T1 item1, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // format and item1 are captured by the closure and only formatted at flush time, so a
            // reference-type argument is read in whatever state it has by then.
            QueueFormat(LogLevel.Error, sourceFilePath, memberName, sourceLineNumber, this.tag,
                    (ref Utf16ValueStringBuilder stringBuilder) =>
                    {
                        stringBuilder.AppendFormat(format, item1);
                    });
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogError(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            QueueFormat(LogLevel.Error, sourceFilePath, memberName, sourceLineNumber, this.tag, message);
        }

        //Can't use default exception.ToString() as it includes the type path
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogException(Exception exception, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // forceSync is true here, so this entry and the whole backlog queued before it are
            // written out, in order, before the call returns.
            QueueFormat(LogLevel.Error, sourceFilePath, memberName, sourceLineNumber, this.tag,
                    (ref Utf16ValueStringBuilder stringBuilder) =>
                    {
                        stringBuilder.Append(exception.Message);
                        stringBuilder.Append(exception.StackTrace);
                    },
                    true);
        }
    }
    /// <summary>
    /// One output path: each entry that reaches it is filtered, formatted and written by these
    /// three, in that order.
    /// </summary>
    private struct LogHandlerGroup
    {
        public ILogFilter filter;
        public ILogFormatter formatter;
        public ILogProvider provider;
    }

    private static Thread formatThread = null;
    private static bool isThreadRunning = false;
    /// <summary>
    /// Captured once when the class is first used, so a later change of the local offset is not
    /// reflected in timestamps.
    /// </summary>
    private static TimeSpan utcOffset;

    /// <summary>
    /// Pending entries in call order. This object is also the lock guarding itself, LogProviders
    /// and stringBuilder.
    /// </summary>
    private static Queue<LogEntry> queue;
    /// <summary>
    /// Recycled entries. A concurrent bag is used because QueueFormat takes from it outside the
    /// queue lock.
    /// </summary>
    private static ConcurrentBag<LogEntry> formatDataPool;
    private static List<LogHandlerGroup> LogProviders = [];

    /// <summary>
    /// Single builder reused for every entry and group. It is cleared before each format and only
    /// used inside the queue lock.
    /// </summary>
    private static Utf16ValueStringBuilder stringBuilder = ZString.CreateStringBuilder();

    /// <summary>
    /// Runs on first use of Log, after the static field initializers. The builder and provider list
    /// therefore already exist when the thread starts.
    /// </summary>
    static Log()
    {
        utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
        queue = new();
        formatDataPool = [];
        SetupThread();
    }

    private static void SetupThread()
    {
        isThreadRunning = true;
        // A background thread, so it does not keep the process alive; ProcessExit flushes what
        // is still queued.
        formatThread = new Thread(FormatThread)
        {
            Name = "Log Format Thread",
            IsBackground = true
        };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => FlushWrites();
        formatThread.Start();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void FlushWrites()
    {
        lock (queue)
        {
            while (queue.Count > 0)
            {
                // Each entry is sent to every group whose filter passes it, then returned to the
                // pool. Providers must not keep the entry, because a later log call will overwrite
                // it.
                LogEntry entry = queue.Dequeue();

                // Apply given timezone offset 
                entry.Time = entry.Time.Add(utcOffset);
                // Time remains a UTC-kind DateTime but now holds local wall-clock fields, which is
                // what the formatter prints next to UtcOffset.
                entry.UtcOffset = utcOffset;

                foreach (var provider in LogProviders)
                {
                    if (provider.filter.Filter(entry))
                    {
                        // The builder is shared, so the previous group's text is cleared before
                        // this group formats.
                        stringBuilder.Clear();
                        provider.formatter.FormatLog(ref stringBuilder, entry);
                        provider.provider.WriteLog(ref stringBuilder, entry);
                    }
                }

                formatDataPool.Add(entry);
            }
        }
    }

    /// <summary>
    /// Polls about every 5 ms. If the lock is free and the queue empty, it sleeps and then still
    /// calls FlushWrites, which finds nothing if no entry arrived. If the lock can't be had within
    /// 5 ms, it goes straight to FlushWrites, which waits for the lock.
    /// </summary>
    private static void FormatThread()
    {
        while (Log.isThreadRunning)
        {
            if (Monitor.TryEnter(queue, 5))
                if (queue.Count == 0)
                {
                    Monitor.Exit(queue);
                    Thread.Sleep(5);
                }
                else
                    Monitor.Exit(queue);
            FlushWrites();
        }

    }

    /// <summary>
    /// The name becomes each entry's tag, which DefaultLogFormatter shows in brackets.
    /// </summary>
    public static PrefixProxyLogger GetNamedLogger(string name) => new() { tag = name };

    public static void AddLogProvider(ILogFilter filter, ILogFormatter formatter, ILogProvider provider)
    {
        // Groups are applied in the order they were added. The queue lock keeps a flush from
        // enumerating the list while it changes.
        lock (queue)
        {
            LogProviders.Add(new LogHandlerGroup
            {
                filter = filter,
                formatter = formatter,
                provider = provider
            });
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void QueueFormat(LogLevel level, string filename, string caller, int lineNumber, string tag, string str, bool forceSync = false)
    {
        if (!formatDataPool.TryTake(out LogEntry entry))
        {
            entry = new LogEntry();
        }

        entry.Time = DateTime.UtcNow;
        entry.Level = level;
        entry.Filename = filename;
        entry.Caller = caller;
        entry.LineNumber = lineNumber;
        entry.Tag = tag;
        entry.msg = str;
        entry.Task = null;

        lock (queue)
        {
            queue.Enqueue(entry);
        }

        //If thread isn't running or force sync is set, flush out the entry to whomever to stay up to date on exceptions/final logs before closing
        if (formatThread is null || forceSync)
            FlushWrites();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void QueueFormat(LogLevel level, string filename, string caller, int lineNumber, string tag, LoggerFormatTask fmt, bool forceSync = false)
    {
        if (!formatDataPool.TryTake(out LogEntry entry))
        {
            entry = new LogEntry();
        }

        entry.Time = DateTime.UtcNow;
        entry.Level = level;
        entry.Filename = filename;
        entry.Caller = caller;
        entry.LineNumber = lineNumber;
        entry.Tag = tag;
        entry.msg = null;
        entry.Task = fmt;

        lock (queue)
        {
            queue.Enqueue(entry);
        }

        //If thread isn't running or force sync is set, flush out the entry to whomever to stay up to date on exceptions/final logs before closing
        if (formatThread is null || forceSync)
            FlushWrites();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void LogFormatInfo<T1>(string format, T1 item1, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
    {
        // An empty tag makes DefaultLogFormatter skip the tag brackets.
        QueueFormat(LogLevel.Information, sourceFilePath, memberName, sourceLineNumber, string.Empty, (ref Utf16ValueStringBuilder stringBuilder) =>
        {
            stringBuilder.AppendFormat(format, item1);
        });
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void LogFormatError<T1>(string format, T1 item1, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
    {
        QueueFormat(LogLevel.Error, sourceFilePath, memberName, sourceLineNumber, string.Empty, (ref Utf16ValueStringBuilder stringBuilder) =>
        {
            stringBuilder.AppendFormat(format, item1);
        });
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void LogError(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
    {
        QueueFormat(LogLevel.Error, sourceFilePath, memberName, sourceLineNumber, string.Empty, message);
    }
    // Use sparingly because this is a significant amount of overhead
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void LogDebug(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
    {
        // Queued like any other entry. Whether it is written depends on each group's filter, for
        // example a LevelFilter set to Debug or Trace.
        QueueFormat(LogLevel.Debug, sourceFilePath, memberName, sourceLineNumber, string.Empty, message);
    }

    //Tagged logging
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void LogInfo<T>(string prefix, T item, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) where T : unmanaged
    {
        // The prefix becomes the tag, so it prints as [prefix] before the value. The unmanaged
        // constraint makes item a value type, copied into the closure at call time.
        QueueFormat(LogLevel.Information, sourceFilePath, memberName, sourceLineNumber, prefix, (ref Utf16ValueStringBuilder stringBuilder) =>
        {
            stringBuilder.Append(item);
        });
    }
}
