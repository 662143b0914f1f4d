/*
 * Points the SDK log at a file through ConfigSettings and a path holding an environment variable,
 * writes one Info line, and reads the file back. The line must carry a timestamp, the process id
 * and the level, and with detailed logging a second line must name the calling member, source file
 * and line.
 */
using System.Text.RegularExpressions;
using Belrinor.Hub.Sdk.Common.Helpers;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

public class LogTests
{
    [Fact]
    public void LinesLandInTheConfiguredFileInTheDocumentedLayoutWithTheirDetail()
    {
        var dir = Path.Combine(Path.GetTempPath(), "hubsdk-log-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HUBSDK_LOG_DIR", dir);
        // %HUBSDK_LOG_DIR% is expected to expand to the folder set above, so the variable has to
        // be set before the log writes.
        ConfigSettings.Instance.LogFilePath = "%HUBSDK_LOG_DIR%/sdk.log";
        ConfigSettings.Instance.UseDetailedLogging = true;

        Log.Instance.Info("hello from the test");

        var lines = File.ReadAllLines(Path.Combine(dir, "sdk.log"));
        // The line is searched for rather than assumed first, because other lines such as the
        // start banner can come before it.
        var at = Array.FindIndex(lines, l => l.EndsWith("Info ~~~ hello from the test"));
        Assert.True(at >= 0);
        Assert.Matches(@"^\d\d\.\d\d\.\d{4} \d\d:\d\d:\d\d,\d{3}  #  " + Environment.ProcessId + "  #  Info ~~~ hello from the test$", lines[at]);
        Assert.Matches(@"^ +Membername:LinesLandInTheConfiguredFileInTheDocumentedLayoutWithTheirDetail ## SourceFile:.*LogTests\.cs ## Line:\d+$", lines[at + 1]);
        // Trace lines (the start banner) carry no level.
        Assert.Contains(lines, l => Regex.IsMatch(l, @"  #  \d+  #  Start process: "));
    }
}
