using System;
using System.IO;
using System.Threading.Tasks;
using Alignment.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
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
    /// <summary>The Velopack update feed, a folder or URL; without it an update check fails.</summary>
    internal const string UpdateFeedVariable = "FENSATOR_UPDATE_FEED";

    [STAThread]
    public static int Main(string[] args)
    {
      // Velopack must run first: install and update hooks may end the process here.
      VelopackApp.Build().Run();
      var appVersion = typeof(Program).Assembly.GetName().Version?.ToString() ?? "";

      var appData = CatalogConfig.appDataDir();
      u.ac.Desktop.Program.LogStream = FSharpOption<FileStream>.Some(
        new FileStream(Path.Combine(appData, LogFileName), FileMode.Append, FileAccess.Write, FileShare.Read));
      var logFile = new LogFileProvider(u.ac.Desktop.Program.LogStream.Value);
      using var loggerFactory = LoggerFactory.Create(b => { ConfigureLogging(b); b.AddProvider(logFile); });
      var logger = loggerFactory.CreateLogger("FensaTor");
      Routes.telemetry = new TelemetrySink(Path.Combine(appData, TelemetryFileName));
      var perf = PerfConfig.load();

      // The compute budget that catalogue scans, tiles and stacking share.
      var governor = new ComputeGovernor(perf.ComputeConcurrency, perf.DecodeConcurrency, PerfConfig.resolveStackMemoryBudget(perf),
        FuncConvert.FromAction<StackTileEvent>(TrackStackTile));
      var scanDigests = new ScanDigestStore(Path.Combine(appData, ScanDigestStore.DbFileName));

      // The catalogue's hooks, set before it starts scanning.
      ArtifactComparers.CatalogDeltaHandler = FuncConvert.FromAction<CatalogDeltaDiagnostic>(TrackCatalogDelta);
      ArtifactComparers.ClassificationErrorHandler = FuncConvert.FromAction<ClassificationErrorDiagnostic>(TrackClassificationError);
      ArtifactComparers.ScanRunTelemetryHandler = FuncConvert.FromAction<ScanRunTelemetry>(TrackScanRun);
      ArtifactComparers.ScanDigestHandler = FuncConvert.FromAction(RecordScanDigest(scanDigests));
      ArtifactComparers.ProgressReporter = FuncConvert.FromAction(PruneScanDigests(scanDigests));
      ArtifactComparers.CancellationRegistrar = FuncConvert.FromFunc(AcquireCatalogSlot(governor));

      var (catalog, equipment) = CatalogIndex.create(logger, CatalogConfig.load(), Path.Combine(appData, CatalogConfig.CacheFileName));

      // Thumbnails and tile pyramids of every catalogued frame, built in the background.
      var tiles = TileServiceModule.create(logger, governor, catalog, Path.Combine(appData, "cache"),
        new TileServiceModule.StarSummaryConsumer(catalog), new TileServiceModule.StarParamsResolver(catalog, equipment),
        FuncConvert.FromAction<BuildEvent>(TrackBuildEvent), FuncConvert.FromAction<DetectionEvent>(TrackDetection),
        FuncConvert.FromAction<EvictionEvent>(TrackEviction));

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
      var lastUsedRecipes = LastUsedIntegrationRecipeStoreModule.createAt(Path.Combine(appData, LastUsedIntegrationRecipeStoreModule.DbFileName));
      var integrationPresets = IntegrationPresetStoreModule.createAt(Path.Combine(appData, IntegrationPresetStoreModule.DbFileName));
      // Once per install: fill the shipped pixel-scale limits into groups that lack them.
      StarQualityDefaults.seed(equipment, prefs);

      // What the program is doing: runs, scans, stack jobs and local catalogue changes.
      var stacks = StackTypes.StackJobStoreModule.create();
      // The stack worker runs queued stack jobs, one at a time, until the window closes.
      var stopStacks = new System.Threading.CancellationTokenSource();
      var stackWorker = StackTypes.StackJobStoreModule.runWorker(stacks, logger, stopStacks.Token);
      var activity = ActivityRegistry.create(FuncConvert.FromFunc(ListAlignmentRuns(governor)), FuncConvert.FromFunc(ListFlatScanRuns(governor)),
        FuncConvert.FromFunc(ListStackJobs(stacks)), FuncConvert.FromFunc(FindJobArtifact(catalog)), FuncConvert.FromFunc(EquipmentCategory(equipment)),
        stacks.Cancel);
      var unsubscribeActivity = catalog.Subscribe.Invoke(FuncConvert.FromAction(OnCatalogDelta(activity)));

      var builder = WebApplication.CreateBuilder(new WebApplicationOptions
      {
        Args = args,
        ContentRootPath = AppContext.BaseDirectory,
      });
      builder.Logging.ClearProviders();
      ConfigureLogging(builder.Logging);
      builder.Logging.AddProvider(logFile);
      var app = builder.Build();
      app.UseDefaultFiles();
      app.UseStaticFiles();

      // Stacks: the job list, calibration masters and target integrations, queued for the stack worker.
      var flatNightOf = new Projections.SessionDayLookup(catalog);
      var stackValuesSink = FuncConvert.FromAction<StackValues>(Routes.trackStackValues);
      app.MapGet("/stacks", (RequestDelegate)new Routes.StackListHandler(catalog, stacks).Invoke);
      app.MapPost("/stacks", (RequestDelegate)new Routes.StackRunContext(catalog, tiles, equipment, stacks, governor).Invoke);
      app.MapPost("/integrate-target", (RequestDelegate)new Routes.IntegrateTargetHandler(catalog, key => new Routes.IntegrateEnqueueFunction(catalog, tiles,
        equipment, stacks, sessionCalibration, rigLogbook, targets, alignments, qualityConfig, lastUsedRecipes, integrationPresets, governor,
        flatNightOf, stackValuesSink, key)).Invoke);
      // Targets and calibration: list, detail, a target's frames and its reference candidates,
      // dropping its cached tiles, and binding calibration masters to its lights.
      var alignmentPriorOf = FuncConvert.FromFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior>(_ => global::FensaTor.PreProcessing.Alignment.defaultPrior);
      app.MapGet("/targets", (RequestDelegate)new Routes.TargetListHandler(catalog, equipment, targets).Invoke);
      app.MapGet("/target", (RequestDelegate)new Routes.TargetDetailHandler(catalog, equipment, sessionCalibration, rigLogbook, targets, flatNightOf).Invoke);
      app.MapGet("/target-frames", (RequestDelegate)new Routes.TargetFramesHandler(catalog, equipment, targets, alignments, coarseAlignments, alignmentPriorOf).Invoke);
      app.MapPost("/invalidate-target-tiles", (RequestDelegate)new Routes.ArtifactInvalidationHandler(catalog, tiles, equipment, alignments, coarseAlignments, alignmentPriorOf).Invoke);
      app.MapGet("/resolve-calibration", (RequestDelegate)new Routes.ResolveCalibrationHandler(catalog, tiles, equipment, sessionCalibration, rigLogbook, alignments, flatNightOf).Invoke);
      app.MapGet("/calibration-artifacts", (RequestDelegate)new Routes.CalibrationArtifactsHandler(catalog, equipment).Invoke);
      // Settings lookups for a target: alignment config, integration quality and recipe.
      app.MapGet("/alignment-config", (RequestDelegate)new Routes.AlignmentConfigHandler(alignmentConfig).Invoke);
      app.MapGet("/integration-quality", (RequestDelegate)new Routes.IntegrationQualityHandler(equipment, qualityConfig).Invoke);
      app.MapGet("/integration-recipe", (RequestDelegate)new Routes.IntegrationRecipeResolveHandler(equipment, qualityConfig, lastUsedRecipes, integrationPresets).Invoke);
      // Tiles: how many are cached, and how deep the build queues are.
      app.MapGet("/tile-count", (RequestDelegate)new Routes.TileCountHandler(tiles).Invoke);
      app.MapGet("/compute-stats", (RequestDelegate)new Routes.ComputeStatsHandler(tiles).Invoke);
      // Activity: what runs, cancel one, clear what has finished.
      app.MapGet("/activity", (RequestDelegate)new Routes.ActivityListHandler(activity).Invoke);
      app.MapPost("/clear-activity", (RequestDelegate)new Routes.ActivityClearHandler(activity).Invoke);
      var cancelActivity = new Routes.ActivityHandler(activity);
      app.MapPost("/cancel-activity/{id}", (RequestDelegate)(ctx => cancelActivity.Invoke(ctx, (string)ctx.Request.RouteValues["id"])));

      var url = Hosting.startOnFreePort(app);

      // The bridge is made after the update callbacks that report through it, so they reach it late.
      var bridgeRef = new FSharpRef<WebMessageBridge.Bridge>(null);
      var pendingApply = new FSharpRef<FSharpOption<FSharpFunc<Unit, Unit>>>(null);
      var window = WindowGeometryModule.attach(prefs, new PhotinoWindow().SetTitle("FensaTor"));
      var bridge = bridgeRef.Value = WebMessageBridge.attach(logger, window, catalog,
        FuncConvert.FromAction(RunPendingApply(pendingApply)), CheckUpdate(logger, appVersion, bridgeRef, pendingApply));
      window.Load(url);
      window.WaitForClose();

      bridge.Dispose.Invoke(null);
      unsubscribeActivity.Invoke(null);
      // A staged update is applied now; it restarts the program.
      RunPendingApply(pendingApply)();
      app.StopAsync().GetAwaiter().GetResult();
      stopStacks.Cancel();
      tiles.Dispose.Invoke(null);
      catalog.Dispose.Invoke(null);
      scanDigests.Dispose();
      Routes.flushTelemetry();
      logFile.Dispose();
      u.ac.Desktop.Program.LogStream = null;
      return 0;
    }

    // Checks the feed and downloads what it offers, reporting progress to the page; the update is
    // staged, and applied on applyUpdate or when the window closes. A failing check throws into the
    // bridge, which logs it.
    internal static FSharpFunc<Unit, Unit> CheckUpdate(ILogger logger, string appVersion,
      FSharpRef<WebMessageBridge.Bridge> bridgeRef, FSharpRef<FSharpOption<FSharpFunc<Unit, Unit>>> pendingApply) =>
      FuncConvert.FromAction(() =>
      {
        var feed = Environment.GetEnvironmentVariable(UpdateFeedVariable);
        Routes.trackUpdateEvent("check", appVersion, feed ?? "", "");
        var mgr = new UpdateManager(feed);
        var update = mgr.CheckForUpdatesAsync().GetAwaiter().GetResult();
        if (update == null) return;
        var target = update.TargetFullRelease.Version.ToString();
        // The download runs off the window's thread, which delivers the progress messages.
        Task.Run(async () =>
        {
          try
          {
            await mgr.DownloadUpdatesAsync(update, ReportDownloadProgress(bridgeRef.Value));
            Routes.trackUpdateEvent("downloaded", appVersion, target, "");
            pendingApply.Value = FSharpOption<FSharpFunc<Unit, Unit>>.Some(
              FuncConvert.FromAction(ApplyUpdate(appVersion, mgr, update, target)));
          }
          catch (Exception ex)
          {
            logger.LogWarning(ex, "Update download failed.");
          }
        });
      });

    /// <summary>Writes log lines to the log file that Main opens, until Main closes it.</summary>
    private sealed class LogFileProvider(FileStream stream) : ILoggerProvider
    {
      private readonly StreamWriter writer = new(stream) { AutoFlush = true };
      private bool closed;

      public ILogger CreateLogger(string categoryName) => new FileLogger(this, categoryName);

      private void Write(string text)
      {
        lock (writer)
          if (!closed) writer.WriteLine(text);
      }

      // Lines logged later, by work still winding down, are dropped.
      public void Dispose()
      {
        lock (writer)
        {
          closed = true;
          writer.Dispose();
        }
      }

      private sealed class FileLogger(LogFileProvider owner, string category) : ILogger
      {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
          owner.Write($"{DateTime.UtcNow:O} {logLevel} {category}: {formatter(state, exception)}" + (exception == null ? "" : Environment.NewLine + exception));
      }
    }
  }
}
