/*
 * Checks the static Log pipeline. Each provider is added with a level filter and a formatter, and
 * entries are formatted and handed to providers on a separate thread, so tests poll with a
 * deadline before asserting. No provider is removed here, so messages carry a unique prefix such
 * as "log-test" or "log-race" to be picked out among other tests' lines. The last test runs the
 * example program in its own process to check that it exits after logging.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Text;
using StrikeCore.Logging;
using Xunit;

namespace Tests.StrikeCore;

/// <summary>
/// Sharing the Settings collection keeps these tests sequential with the settings tests.
/// </summary>
[Collection("Settings")]
public class LogTests
{
    private class ListProvider : ILogProvider
    {
        /// <summary>
        /// A concurrent queue, because WriteLog runs on the logging thread while the test reads the
        /// lines.
        /// </summary>
        public readonly ConcurrentQueue<string> Lines = new();
        public void WriteLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry) => Lines.Enqueue(stringBuilder.ToString());
    }

    [Fact]
    public void LogFiltersFormatsAndHandsOnToTheProvider()
    {
        var provider = new ListProvider();
        // With the Information filter, the Debug entry below must never reach this provider.
        Log.AddLogProvider(new LevelFilter(LogLevel.Information), new DefaultLogFormatter(), provider);

        Log.LogDebug("log-test hidden", "Caller", @"C:\game\Assets\Scripts\Thing.cs", 7);
        Log.GetNamedLogger("net").LogFormatError("log-test code {0}", 42, "Caller", @"C:\game\Assets\Scripts\Thing.cs", 9);
        Log.LogInfo("fps", 60, "Tick", "/src/Loop.cs", 3);

        var watch = Stopwatch.StartNew();
        while (provider.Lines.Count(l => l.Contains("Tick")) == 0 && watch.ElapsedMilliseconds < 5000)
            Thread.Sleep(5);

        var lines = provider.Lines.ToArray();
        Assert.DoesNotContain(lines, l => l.Contains("log-test hidden"));
        string error = Assert.Single(lines, l => l.Contains("log-test code"));
        // The Windows path is cut to its part from Assets. Caller, line, level, logger name and
        // message follow an ISO timestamp with milliseconds and offset.
        Assert.Matches(@"^\[\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{3}[+-]\d\d:\d\d\] \[Assets\\Scripts\\Thing\.cs:9:Caller\] \[Error\] \[net\] log-test code 42$", error);
        // A path with no Assets part is kept whole.
        Assert.EndsWith("[/src/Loop.cs:3:Tick] [Info] [fps] 60", Assert.Single(lines, l => l.Contains("Tick")));
    }

    /// <summary>Holds the format thread inside its flush of the first entry until released.</summary>
    private class BlockingProvider : ILogProvider
    {
        public readonly ConcurrentQueue<string> Lines = new();
        public readonly ManualResetEventSlim InWrite = new(), Release = new();
        public void WriteLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry)
        {
            Lines.Enqueue(stringBuilder.ToString());
            // Only the first entry blocks; every other entry is just recorded.
            if (stringBuilder.ToString().Contains("log-race first"))
            {
                InWrite.Set();
                Release.Wait(5000);
            }
        }
    }

    [Fact]
    public void ProviderAddedDuringAFlushWaitsForIt()
    {
        var blocking = new BlockingProvider();
        Log.AddLogProvider(new LevelFilter(LogLevel.Error), new DefaultLogFormatter(), blocking);
        Log.LogError("log-race first");
        Assert.True(blocking.InWrite.Wait(5000));

        // Adding a provider while the first entry is being written must block; 200 ms without
        // completing is taken as blocked.
        var adding = Task.Run(() => Log.AddLogProvider(new LevelFilter(LogLevel.Error), new DefaultLogFormatter(), new ListProvider()));
        Assert.False(adding.Wait(200));
        blocking.Release.Set();
        Assert.True(adding.Wait(5000));

        // The blocking provider must still receive entries logged after the new provider was
        // added.
        Log.LogError("log-race second");
        var watch = Stopwatch.StartNew();
        while (!blocking.Lines.Any(l => l.Contains("log-race second")) && watch.ElapsedMilliseconds < 5000)
            Thread.Sleep(5);
        Assert.Contains(blocking.Lines, l => l.Contains("log-race second"));
    }

    [Fact]
    public void ProcessEndsOnItsOwnAfterLogging()
    {
        // The example logs through Log, then returns from Main.
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        // A fresh temp ini path that does not exist makes the example write its default config.
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "StrikeCoreExample.dll"));
        start.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N") + ".ini"));
        // Removing LD_PRELOAD keeps any preload set for the test process from being applied to the
        // child.
        start.Environment.Remove("LD_PRELOAD");
        using var process = Process.Start(start);
        // Output is read asynchronously before waiting, so a full output pipe cannot stall the
        // child and show up as a false timeout.
        var output = process.StandardOutput.ReadToEndAsync();
        bool exited = process.WaitForExit(30000);
        // A process still running after 30 seconds is killed so it does not outlive the test.
        if (!exited) process.Kill();
        Assert.True(exited);
        Assert.Contains("Writing default config", output.Result);
    }
}
