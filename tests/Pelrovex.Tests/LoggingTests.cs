/*
 * Configures the program's Serilog setup and its Logger42 wrapper, writes two messages at each of
 * five levels, and checks where they end up: every level in the dated log file, and Debug and
 * above in a search cluster served by a stub process. Configure must run before any logging
 * because it replaces the global logger. Log.CloseAndFlush must run before reading so that
 * buffered events reach their sinks.
 */
using System.Net;
using System.Text.Json.Nodes;
using Jalrorex.Logger;
using Jalrorex.Logger.Serilog;
using Microsoft.Extensions.DependencyInjection;
using Pelrovex.Tests.Support;
using Serilog;
using Xunit;

namespace Pelrovex.Tests;

// Log.Logger is global, so these tests run one after another and apart from other logger users.
[Collection("Logger")]
public class LoggingTests
{
    [Fact]
    public void AllLevelsGoToTheDailyFile()
    {
        var name = $"logging-{Guid.NewGuid():N}";
        var log = Configure(name + ".log");
        WriteAll(log);
        Log.CloseAndFlush();

        // The rolling file sink puts the date before the extension.
        var file = Path.Combine(System.AppContext.BaseDirectory, $"{name}{DateTime.Now:yyyyMMdd}.log");
        var text = File.ReadAllText(file);
        File.Delete(file);
        // Each expected line ends with a newline, so each message must be the whole rest of its
        // line. The VRB tag shows that Trace is written at Verbose level.
        foreach (var line in new[]
        {
            "[VRB] trace", "[VRB] trace 1", "[DBG] debug", "[DBG] debug 2", "[INF] info", "[INF] info 3",
            "[WRN] warn", "[WRN] warn 4", "[ERR] error", "[ERR] error 5",
        })
            Assert.Contains(line + Environment.NewLine, text);
    }

    [Fact]
    public async Task DebugAndAboveGoToTheCluster()
    {
        // The cluster stub listens on a free port, and the per-test index name keeps this run's
        // documents apart from any others.
        var port = StubProcess.FreePort();
        using var cluster = StubProcess.Start("ElasticStub", port, port.ToString());
        var name = $"logging-{Guid.NewGuid():N}";
        var log = Configure(name + ".log", new ElasticConfigDto
        {
            Uri = $"http://127.0.0.1:{port}", EnableLogToElastic = true, AppName = "LoggingTests", Index = name,
        });
        WriteAll(log);
        Log.CloseAndFlush();
        // System.AppContext is written out in full because inside Pelrovex.Tests the bare name
        // would resolve to the Pelrovex.AppContext namespace.
        File.Delete(Path.Combine(System.AppContext.BaseDirectory, $"{name}{DateTime.Now:yyyyMMdd}.log"));

        using var http = new HttpClient();
        // The search reply lists the stored documents under hits.hits, with each document's fields
        // under _source.
        var hits = JsonNode.Parse(await http.GetStringAsync($"http://127.0.0.1:{port}/{name}/_search"))!["hits"]!["hits"]!;
        var docs = hits.AsArray().Select(h => h!["_source"]!).ToList();
        // Trace events are missing here, and the rest arrive in write order with level names
        // spelled out and format arguments filled in.
        Assert.Equal(new[]
        {
            "Debug debug", "Debug debug 2", "Information info", "Information info 3",
            "Warning warn", "Warning warn 4", "Error error", "Error error 5",
        }, docs.Select(d => $"{d["log.level"]} {d["message"]}"));
        Assert.All(docs, d =>
        {
            // Every document carries the configured app name and this machine's host name as
            // labels.
            Assert.Equal("LoggingTests", (string)d["labels"]!["app_name"]!);
            Assert.Equal(Dns.GetHostName(), (string)d["labels"]!["host_name"]!);
        });
    }

    /// <summary>
    /// Replaces the global Serilog logger using the file settings, plus the cluster settings when
    /// given. It then points Logger42 at a container whose ILogger42 is the Serilog-backed one and
    /// returns that logger.
    /// </summary>
    private static ILogger42 Configure(string fileName, ElasticConfigDto elastic = null)
    {
        SerilogConfig.ConfigureSerilog(new LocalLogsConfigDto(fileName), elastic);
        Logger42.Init(new ServiceCollection().AddSingleton<ILogger42, SerilogLogger42>().BuildServiceProvider());
        return Logger42.GetLogger();
    }

    private static void WriteAll(ILogger42 log)
    {
        log.Trace("trace");
        log.Trace("trace {0}", 1);
        log.Debug("debug");
        log.Debug("debug {0}", 2);
        log.Info("info");
        log.Info("info {0}", 3);
        log.Warn("warn");
        log.Warn("warn {0}", 4);
        log.Error("error");
        log.Error("error {0}", 5);
    }
}
