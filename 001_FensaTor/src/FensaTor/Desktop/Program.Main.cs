using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Core;
using Photino.NET;
using Telemetry;
using Velopack;

namespace FensaTor.Desktop
{
  public static partial class Program
  {
    internal const string LogFileName = "fensator.log";
    internal const string TelemetryFileName = "telemetry.jsonl";

    [STAThread]
    public static int Main(string[] args)
    {
      // Velopack must run first: install and update hooks may end the process here.
      VelopackApp.Build().Run();

      var appData = CatalogConfig.appDataDir();
      u.ac.Desktop.Program.LogStream = FSharpOption<FileStream>.Some(
        new FileStream(Path.Combine(appData, LogFileName), FileMode.Append, FileAccess.Write, FileShare.Read));
      var logFile = new LogFileProvider(u.ac.Desktop.Program.LogStream.Value);
      using var loggerFactory = LoggerFactory.Create(b => { b.SetMinimumLevel(LogLevel.Warning); b.AddProvider(logFile); });
      var logger = loggerFactory.CreateLogger("FensaTor");
      Routes.telemetry = new TelemetrySink(Path.Combine(appData, TelemetryFileName));
      var perf = PerfConfig.load();

      var (catalog, equipment) = CatalogIndex.create(logger, CatalogConfig.load(), Path.Combine(appData, CatalogConfig.CacheFileName));

      // Thumbnails and tile pyramids of every catalogued frame, built in the background within the compute budget.
      var governor = new ComputeGovernor(perf.ComputeConcurrency, perf.DecodeConcurrency, PerfConfig.resolveStackMemoryBudget(perf),
        FuncConvert.FromAction<StackTileEvent>(Routes.trackStackTile));
      var tiles = TileServiceModule.create(logger, governor, catalog, Path.Combine(appData, "cache"),
        new TileServiceModule.StarSummaryConsumer(catalog), new TileServiceModule.StarParamsResolver(catalog, equipment),
        FuncConvert.FromAction<BuildEvent>(Routes.trackBuildEvent), FuncConvert.FromAction<DetectionEvent>(Routes.trackDetection),
        FuncConvert.FromAction<EvictionEvent>(Routes.trackEviction));

      // The stores, each in its own LiteDB file under the app-data folder.
      var prefs = PrefsStoreModule.createAt(Path.Combine(appData, PrefsStoreModule.DbFileName));
      var targets = TargetStoreModule.createAt(Path.Combine(appData, TargetStoreModule.DbFileName));
      var sessionCalibration = FrameCalibrationStoreModule.createAt(Path.Combine(appData, FrameCalibrationStoreModule.DbFileName));
      var flatVerdicts = FlatVerdictStoreModule.create();
      var qualityConfig = IntegrationQualityConfigStoreModule.createAt(Path.Combine(appData, IntegrationQualityConfigStoreModule.DbFileName));
      var alignments = AlignmentStoreModule.createAt(Path.Combine(appData, AlignmentStoreModule.DbFileName));
      var coarseAlignments = CoarseAlignmentStoreModule.createAt(Path.Combine(appData, CoarseAlignmentStoreModule.DbFileName));
      var rigLogbook = RigLogbookStoreModule.createAt(Path.Combine(appData, RigLogbookStoreModule.DbFileName));
      var alignmentConfig = AlignmentConfigStoreModule.createAt(Path.Combine(appData, AlignmentConfigStoreModule.DbFileName));
      // Once per install: fill the shipped pixel-scale limits into groups that lack them.
      StarQualityDefaults.seed(equipment, prefs);

      var builder = WebApplication.CreateBuilder(new WebApplicationOptions
      {
        Args = args,
        ContentRootPath = AppContext.BaseDirectory,
      });
      builder.Logging.ClearProviders();
      builder.Logging.SetMinimumLevel(LogLevel.Warning);
      builder.Logging.AddProvider(logFile);
      var app = builder.Build();
      app.UseDefaultFiles();
      app.UseStaticFiles();

      var url = Hosting.startOnFreePort(app);

      var noUpdate = FuncConvert.FromAction(() => { });
      var window = WindowGeometryModule.attach(prefs, new PhotinoWindow().SetTitle("FensaTor"));
      var bridge = WebMessageBridge.attach(logger, window, catalog, noUpdate, noUpdate);
      window.Load(url);
      window.WaitForClose();

      bridge.Dispose.Invoke(null);
      app.StopAsync().GetAwaiter().GetResult();
      tiles.Dispose.Invoke(null);
      catalog.Dispose.Invoke(null);
      Routes.flushTelemetry();
      u.ac.Desktop.Program.LogStream.Value.Dispose();
      return 0;
    }

    /// <summary>Writes log lines to the log file that Main opens.</summary>
    private sealed class LogFileProvider(FileStream stream) : ILoggerProvider
    {
      private readonly StreamWriter writer = new(stream) { AutoFlush = true };

      public ILogger CreateLogger(string categoryName) => new FileLogger(writer, categoryName);

      public void Dispose() { }

      private sealed class FileLogger(StreamWriter writer, string category) : ILogger
      {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
          lock (writer)
          {
            writer.WriteLine($"{DateTime.UtcNow:O} {logLevel} {category}: {formatter(state, exception)}");
            if (exception != null) writer.WriteLine(exception);
          }
        }
      }
    }
  }
}
