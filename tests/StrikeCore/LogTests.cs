using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cysharp.Text;
using StrikeCore.Logging;
using Xunit;

namespace Tests.StrikeCore;

[Collection("Settings")]
public class LogTests
{
    private class ListProvider : ILogProvider
    {
        public readonly ConcurrentQueue<string> Lines = new();
        public void WriteLog(ref Utf16ValueStringBuilder stringBuilder, LogEntry entry) => Lines.Enqueue(stringBuilder.ToString());
    }

    [Fact]
    public void S13_LogFiltersFormatsAndHandsOnToTheProvider()
    {
        var provider = new ListProvider();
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
        Assert.Matches(@"^\[\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{3}[+-]\d\d:\d\d\] \[Assets\\Scripts\\Thing\.cs:9:Caller\] \[Error\] \[net\] log-test code 42$", error);
        Assert.EndsWith("[/src/Loop.cs:3:Tick] [Info] [fps] 60", Assert.Single(lines, l => l.Contains("Tick")));
    }
}
