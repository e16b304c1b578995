/*
 * Builds and runs a library catalog of FITS/XISF frames: `create` opens the LiteDB cache, loads a
 * snapshot into an `IndexState`, and starts a file watcher on each non-cloud root. It then queues
 * a background reconcile and returns a `Catalog` made of function objects. Those objects share one
 * `IndexState`, cancellation source, debouncer, watcher gate, disposed flag, and roots-generation
 * counter, plus dictionaries of removal and rule-retro runs. Calls that change the set of roots or
 * their settings write `CatalogConfig` first, then update the in-memory state, rebuild
 * `StorageSource` from the reloaded config, and bump the generation counter under a lock. Static
 * helpers handle safe directory enumeration, device keys, BSON-precision timestamps, and in-place
 * updates of run entries keyed by id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Alignment.Helpers;
using LiteDB;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace FensaTor.Desktop;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class CatalogIndex
{
    [Literal]
    internal const int DebounceMs = 750;

    /// <summary>
    /// Each sink property below stores nothing itself; getting or setting it reads or replaces a
    /// static handler field on `ArtifactComparers`, so assigning here changes the handler seen by
    /// any code that reads that field.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<CatalogDeltaDiagnostic, Unit> diagnosticSink
    {
        get
        {
            return ArtifactComparers.CatalogDeltaHandler;
        }

        set
        {
            ArtifactComparers.CatalogDeltaHandler = value;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<ClassificationErrorDiagnostic, Unit> classificationErrorSink
    {
        get
        {
            return ArtifactComparers.ClassificationErrorHandler;
        }

        set
        {
            ArtifactComparers.ClassificationErrorHandler = value;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<ScanRunTelemetry, Unit> scanRunSink
    {
        get
        {
            return ArtifactComparers.ScanRunTelemetryHandler;
        }

        set
        {
            ArtifactComparers.ScanRunTelemetryHandler = value;
        }
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<ScanDigest, Unit> scanDigestSink
    {
        get
        {
            return ArtifactComparers.ScanDigestHandler;
        }

        set
        {
            ArtifactComparers.ScanDigestHandler = value;
        }
    }

    /// <summary>
    /// Backed by `ArtifactComparers.ProgressReporter`; the curried handler takes a string and then
    /// an int.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<string, FSharpFunc<int, Unit>> scanTombstoneSink
    {
        get
        {
            return ArtifactComparers.ProgressReporter;
        }

        set
        {
            ArtifactComparers.ProgressReporter = value;
        }
    }

    /// <summary>
    /// Backed by `ArtifactComparers.CancellationRegistrar`: the stored function takes a
    /// cancellation token and returns an `IDisposable` for the caller to dispose.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<CancellationToken, IDisposable> scanComputeThrottle
    {
        get
        {
            return ArtifactComparers.CancellationRegistrar;
        }

        set
        {
            ArtifactComparers.CancellationRegistrar = value;
        }
    }

    /// <summary>
    /// Drops sub-millisecond ticks so the value matches what BSON stores, since BSON dates hold
    /// whole milliseconds. Example: 12,345,678 ticks minus (12,345,678 % 10,000 = 5,678) gives
    /// 12,340,000. The result is stamped Utc without any time-zone conversion, so callers must pass
    /// a UTC value.
    /// </summary>
    internal static DateTime toBsonPrecision(DateTime dt)
    {
        long ticks = dt.Ticks - dt.Ticks % 10000L;

        return new DateTime(ticks, DateTimeKind.Utc);
    }

    /// <summary>Recursively (or shallow) enumerates FITS/XISF under [root],
    /// applying the [rules] exclusion predicate.  Inaccessible directories
    /// are skipped silently.</summary>
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    public static IEnumerable<FileInfo> enumerateFrames(string root, bool recursive, FSharpList<IntakeRule> rules)
    {
        // The rules are compiled into one predicate here, once per call, rather than being
        // re-evaluated for every path.
        FSharpFunc<string, bool> isExcluded = IntakeRules.compileExclusion(rules);
        // `IgnoreInaccessible` makes the enumeration skip directories that deny access instead of
        // throwing.
        EnumerationOptions eo = new EnumerationOptions { IgnoreInaccessible = true };

        // All walking and filtering happens inside `FileTreeEnumerator`; the trailing nulls and
        // zero are its initial iterator fields.
        return new FileTreeEnumerator(root, recursive, isExcluded, eo, null, null, null, null, null, null, null, null, 0, null);
    }

    /// <summary>UNC roots (\\host\share\...) are network by convention.</summary>
    internal static bool isNetworkPath(string root)
    {
        // A `\\` prefix counts as network without querying any drive, which also avoids
        // `DriveInfo` for UNC roots.
        if (root.StartsWith(@"\\"))
        {
            return true;
        }

        try
        {
            // For a relative path `GetPathRoot` returns an empty string, and the guard below then
            // yields false.
            string pr = Path.GetPathRoot(root);

            return !string.IsNullOrEmpty(pr)
              && new DriveInfo(pr).DriveType == DriveType.Network;
        }
        catch
        {
            // Any failure, such as an invalid path or `DriveInfo` rejecting the root, is reported
            // as "not network" rather than thrown.
            return false;
        }
    }

    /// <summary>Coarse device identity for the congestion model: cloud roots
    /// individually; each local/removable drive; each UNC share by
    /// \\host\share (lower-cased).</summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    internal static string deviceKeyOf(string kind, string root)
    {
        // Cloud roots key on the whole root path, so two cloud roots never share a key unless
        // their paths differ only in case.
        if (StorageSource.isCloudKind(kind))
        {
            return root.ToLowerInvariant();
        }

        if (root.StartsWith(@"\\"))
        {
            // Example: `\\NAS\Lights\M31` trims to `NAS\Lights\M31`, splits into three parts, and
            // becomes `\\nas\lights`. A bare `\\NAS` has one part and falls back to the whole
            // root, lower-cased.
            var parts = root.TrimStart('\\').Split('\\');

            return parts.Length >= 2 ? $@"\\{parts[0]}\{parts[1]}".ToLowerInvariant()
              : root.ToLowerInvariant();
        }

        string pr;

        try
        {
            // Local example: `D:\Astro\Flats` has root `D:\`, giving the key `d:\`. A relative
            // path gets an empty root and falls back to the full string.
            pr = Path.GetPathRoot(root);
        }
        catch
        {
            pr = null;
        }

        return (string.IsNullOrEmpty(pr) ? root : pr).ToLowerInvariant();
    }

    /// <summary>
    /// Returns None when the watcher cannot be built, for example when the root directory does not
    /// exist. The caller stores that None, so the root simply goes unwatched.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    internal static FSharpOption<FileSystemWatcher> startWatcher(string root, bool recursive, Debouncer debouncer)
    {
        try
        {
            // Only file-name, size and last-write changes raise events; attribute or security
            // changes are ignored.
            var watcher = new FileSystemWatcher(root)
            {
                IncludeSubdirectories = recursive,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
            };

            // One filter per supported extension, so changes to other files never reach the
            // debouncer.
            foreach (string ext in FrameFormats.supportedExtensions)
            {
                watcher.Filters.Add("*" + ext);
            }

            // Created and Changed share a single scheduler, while deletes and renames get their
            // own. Every handler only hands work to the shared debouncer; none of them touches the
            // index directly.
            FSharpFunc<FileSystemEventArgs, Unit> onCreatedOrChanged = new CreateOrChangeEventScheduler(debouncer);
            FSharpFunc<FileSystemEventArgs, Unit> onDeleted = new DeleteEventScheduler(debouncer);
            FSharpFunc<RenamedEventArgs, Unit> onRenamed = new DebouncedRenameHandler(debouncer);

            CommonExtensions.AddToObservable(
              RuntimeHelpers.CreateEvent<FileSystemEventHandler, FileSystemEventArgs>(
                new AttachCreatedHandler(watcher), new CreatedRemoveHandler(watcher), CreatedEventFactory.Instance),
              onCreatedOrChanged);
            CommonExtensions.AddToObservable(
              RuntimeHelpers.CreateEvent<FileSystemEventHandler, FileSystemEventArgs>(
                new AttachChangedHandler(watcher), new ChangedRemoveHandler(watcher), ChangedEventFactory.Instance),
              onCreatedOrChanged);
            CommonExtensions.AddToObservable(
              RuntimeHelpers.CreateEvent<FileSystemEventHandler, FileSystemEventArgs>(
                new AttachDeletedHandler(watcher), new DeletedRemoveHandler(watcher), DeletedEventFactory.Instance),
              onDeleted);
            CommonExtensions.AddToObservable(
              RuntimeHelpers.CreateEvent<RenamedEventHandler, RenamedEventArgs>(
                new AttachRenamedHandler(watcher), new DetachRenamedHandler(watcher), RenamedEventFactory.Instance),
              onRenamed);

            // Raising is turned on only after all four handlers are attached, so no event can fire
            // before a handler is listening.
            watcher.EnableRaisingEvents = true;

            return FSharpOption<FileSystemWatcher>.Some(watcher);
        }
        catch
        {
            return FSharpOption<FileSystemWatcher>.None;
        }
    }

    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    public static System.Tuple<Catalog, EquipmentStore> create(ILogger logger, LibraryConfig config, string cacheFilePath)
    {
        // The database handle is shared by the equipment store, the index state and
        // `DisposeAction`; disposing the returned catalog is what releases it.
        LiteDatabase db = CatalogStore.openDb(cacheFilePath);
        EquipmentStore equip = EquipmentStoreModule.create(db);
        var state = new IndexState(db, equip, logger, config.roots);

        // The snapshot is loaded before any watcher exists, so debounced flushes always land on a
        // populated index.
        state.LoadSnapshot(CatalogStore.loadAll(db));
        // Returns how many records got a session date filled in; nothing is logged when the count
        // is zero.
        int backfilled = state.BackfillSessionDates();

        if (backfilled > 0)
        {
            logger.LogInformation(
              "Backfilled SessionDate for {Count} record(s) from stored metadata.",
              backfilled);
        }

        // roots.json is the sole authority — storage sources are compiled
        // from its current content, before the first watch.
        StorageSource.configure(ListModule.Map<LibraryRoot, SourceConfig>(SourceConfigConverter.Instance, CatalogConfig.load().roots));

        // This token source is shared by the initial reconcile, scans, retire and retro runs, and
        // `DisposeAction`, so one cancel reaches all of them.
        var cts = new CancellationTokenSource();
        var debouncer = new Debouncer(new DebouncerFlush(state));
        object watcherGate = new object();
        // A mutable flag shared between `DisposeAction` and the scan handlers.
        var disposed = new FSharpRef<bool>(false);
        FSharpList<LibraryRoot> tail = config.roots;

        // Walks the F# list by head and tail; an empty `config.roots` starts no watchers. Cloud
        // roots are skipped here, and each other root's watcher option is stored on the state even
        // when it is None.
        while (tail is not null && !ListModule.IsEmpty(tail))
        {
            LibraryRoot root = tail.HeadOrDefault;

            if (!StorageSource.isCloudKind(root.location))
            {
                FSharpOption<FileSystemWatcher> watcher = startWatcher(root.id, root.recursive, debouncer);

                state.SetWatcher(root.id, watcher);
            }

            tail = tail.TailOrNull;
        }

        // The reconcile runs on the thread pool, so `create` returns with snapshot data before the
        // disk walk finishes.
        ThreadPool.QueueUserWorkItem(new WaitCallback(new InitialReconcileWorker(logger, state, cts).Invoke));

        logger.LogInformation(
          "Catalog: {Count} artifact(s) from snapshot across {Roots} root(s); reconciling on disk in the background.",
          state.Count,
          config.roots.Length);

        // Generation counter bumped under a lock on this ref whenever roots are added, removed or
        // reordered; `CurrentRootsGeneration` exposes it through the catalog.
        var rootsGeneration = new FSharpRef<int>(0);
        FSharpFunc<Tuple<string, bool>, Unit> addRoot = new PathTupleHandler(logger, state, rootsGeneration);
        // Removal runs are tracked by id and guarded by `removalGate`; the case-insensitive maps
        // below are keyed by root path.
        var removalRuns = new ConcurrentDictionary<string, RootRemovalRun>();
        object removalGate = new object();
        var removalComponents = new ConcurrentDictionary<string, FSharpList<RootStatus>>(StringComparer.OrdinalIgnoreCase);
        var rootConfigPersists = new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);
        var retireAliasPublish = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        FSharpFunc<string, bool> artifactFilter = new ArtifactFilter(logger, state, cts, removalRuns, removalGate, retireAliasPublish);
        FSharpFunc<string, Unit> cancelOnlyRetire = new RemovalRequestHandler(logger, state, cts, rootsGeneration, removalRuns, removalGate);
        FSharpFunc<IEnumerable<string>, FSharpFunc<string, bool>> finalizeOnlyRetire = new ScanBatchFilter(logger, state, cts, debouncer, watcherGate, disposed, rootsGeneration, removalRuns, removalGate, removalComponents, rootConfigPersists);
        FSharpFunc<Tuple<string, bool, FSharpList<string>>, Unit> retryRetire = new DebouncedChangeHandler(state, debouncer, watcherGate, disposed, rootsGeneration);

        FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> setHint = new PathChangeForwarder(logger, state);
        FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> setGroupHint = new PathRenameForwarder(logger, state);

        FSharpFunc<Tuple<string, FSharpList<IntakeRule>>, Unit> addRule = new IntakeRulesChangeForwarder(logger, state);

        FSharpFunc<string, RuleRetroPreview> previewRetroApply = new RetroPreviewBuilder(state);

        // Rule-retro runs get their own dictionary and gate, independent of the removal runs.
        var ruleRetroRuns = new ConcurrentDictionary<string, RuleRetroRun>();
        object ruleRetroGate = new object();
        FSharpFunc<string, bool> applyRetro = new RetroRunContext(logger, state, cts, ruleRetroRuns, ruleRetroGate);
        FSharpFunc<Tuple<string, FSharpList<string>, FSharpList<string>>, Unit> applyFold = new RootFoldApplier(logger, state);
        FSharpFunc<string, UnfoldResult> unfold = new UnfoldAncestor(logger, state, cts, debouncer, watcherGate, disposed, rootsGeneration, removalComponents, rootConfigPersists);
        FSharpFunc<ArtifactRecord, bool> artifactFilter2 = new ArtifactFilter2(logger, state, removalComponents, rootConfigPersists);
        FSharpFunc<FSharpList<string>, Unit> reorderRoots = new ReorderRootsHandler(state, rootsGeneration);
        FSharpFunc<string, Unit> rescanRoot = new RescanRoot(logger, state, cts, debouncer, watcherGate, disposed, rootsGeneration);
        FSharpFunc<string, Unit> clearRoot = new ClearRootHandler(logger, state, cts, debouncer, watcherGate, disposed, rootsGeneration, removalRuns, removalGate);
        FSharpFunc<string, Unit> forgetPath = new ForgetPathHandler(state);
        FSharpFunc<string, Unit> resumeRoot = new ResumeRoot(logger, state, cts, debouncer, watcherGate, disposed, rootsGeneration);
        FSharpFunc<ConfirmedFileDeletion, Tuple<int, FSharpList<string>>> deleteFiles = new DeletionConfirmer(logger, state);

        // The `Catalog` constructor is positional, so this argument order must match its parameter
        // order exactly.
        return new Tuple<Catalog, EquipmentStore>(
          new Catalog(
            new AllArtifacts(state),
            new ArtifactById(state),
            new ArtifactCount(state),
            new DeletedArtifacts(state),
            new ArtifactByIdIncludingDeleted(state),
            new ArtifactRecorder(state),
            new CurrentRootsGeneration(rootsGeneration),
            addRoot,
            new ReconcileLogger(logger, state),
            cancelOnlyRetire,
            finalizeOnlyRetire,
            unfold,
            reorderRoots,
            retryRetire,
            setHint,
            setGroupHint,
            addRule,
            previewRetroApply,
            applyRetro,
            new RuleRetroRunReader(ruleRetroRuns),
            applyFold,
            rescanRoot,
            clearRoot,
            forgetPath,
            resumeRoot,
            new ScanStatusReader(state),
            new RejectedSetter(state),
            new GroupHintSetter(state),
            new RemovalRunReader(state),
            new ArtifactStarsSetter(state),
            new PropertiesUpdater(state),
            deleteFiles,
            new RecordRemover(state),
            new DiagnosticsProvider(state),
            new ArtifactUpdater(state),
            new RemovalRunsView(removalRuns),
            new RuleUpdater(state),
            new LiveScanMapLookup(state),
            new RuleRunCanceller(state),
            artifactFilter,
            artifactFilter2,
            new ArtifactReindexer(state),
            new ErroredRetrier(state),
            new DisposeAction(db, state, cts, debouncer, watcherGate, disposed)),
          equip);
    }

    /// <summary>
    /// Lists one directory with the caller's shallow options. The sequence is materialized to an
    /// array inside the `try`, so errors raised during lazy enumeration are caught as well. Any
    /// failure yields an empty array.
    /// </summary>
    internal static FileInfo[] EnumerateFilesSafe(FSharpFunc<string, bool> isExcluded, EnumerationOptions shallow, string dir)
    {
        try
        {
            return SeqModule.ToArray<FileInfo>(SeqModule.Choose<string, FileInfo>(new ExcludedFileFilter(isExcluded),
              Directory.EnumerateFiles(dir, "*", shallow)));
        }
        catch
        {
            return Array.Empty<FileInfo>();
        }
    }

    /// <summary>
    /// Same pattern as `EnumerateFilesSafe`: subdirectories of one level, with every failure
    /// collapsed to an empty array.
    /// </summary>
    internal static string[] EnumerateDirectoriesSafe(EnumerationOptions shallow, string dir)
    {
        try
        {
            return SeqModule.ToArray<string>(Directory.EnumerateDirectories(dir, "*", shallow));
        }
        catch
        {
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Reads the ring buffer backwards from the most recent write: `i` = 0 is the entry just before
    /// `ringNext`. Example: length 8 and `ringNext` 3 give slot 2 for `i` = 0, slot 0 for `i` = 2,
    /// and slot 7 for `i` = 3. Adding the length keeps the index non-negative for `i` below the
    /// ring length.
    /// </summary>
    internal static DateTime ScanLaneTimestampAt(CatalogIndex.ScanLane lane, int i)
    {
        return lane.ring[(lane.ringNext - 1 - i + lane.ring.Length) % lane.ring.Length];
    }

    /// <summary>Copies [record] with the file's current size and write time
    /// (truncated to BSON precision).</summary>
    internal static ArtifactRecord WithFileStats(ArtifactRecord record, FileInfo fi, Unit unitVar)
    {
        // Reading `Length` and `LastWriteTimeUtc` hits the file system, so the stats reflect the
        // file at call time.
        long fileSize = fi.Length;
        DateTime dt = fi.LastWriteTimeUtc;
        // The same millisecond truncation as `toBsonPrecision`, done inline, so a freshly stat'ed
        // time compares equal to one read back from LiteDB.
        long ticks = dt.Ticks - dt.Ticks % 10000L;
        DateTime file = new DateTime(ticks, DateTimeKind.Utc);

        return copyRecord(record, ("buz", fileSize), ("bva", file));
    }

    internal static void StartScanIfNeeded(ILogger logger, CatalogIndex.IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<int> rootsGeneration, FSharpRef<bool> disposed, string full)
    {
        // A None result means no scan was claimed for this root, and the call returns without
        // queuing anything. On success the returned token is the one the scan must observe.
        FSharpOption<CancellationToken> claimed = state.BeginScan(full, cts.Token);

        if (claimed is null)
        {
            return;
        }

        var started = claimed;
        CancellationToken token = started.Value;

        RootScanTask scanTask = new RootScanTask(logger, state, debouncer, watcherGate, rootsGeneration, disposed, full, token);

        // The scan body runs on the thread pool; this method returns as soon as the work is
        // queued.
        ThreadPool.QueueUserWorkItem(new WaitCallback(scanTask.Invoke));
    }

    internal static void HandleAddRoot(ILogger logger, CatalogIndex.IndexState state, FSharpRef<int> rootsGeneration, Tuple<string, bool> tupledArg)
    {
        string path = tupledArg.Item1;
        bool recursive = tupledArg.Item2;
        // `CatalogConfig.addRoot` decides the stored path; None means no usable path could be
        // resolved and nothing is registered.
        FSharpOption<string> root = CatalogConfig.addRoot(path, recursive);

        if (root is null)
        {
            logger.LogWarning("AddRoot: could not resolve a usable path from {Root}.", path);

            return;
        }

        FSharpOption<string> opt = root;
        string rootPath = opt.Value;

        // The root is added with an empty list of intake rules. A false result means it is already
        // present, and config-driven side effects are skipped.
        if (state.TryAddRoot(rootPath, recursive, Microsoft.FSharp.Collections.FSharpList<string>.Empty))
        {
            // Storage sources are rebuilt from the reloaded config, not from `config.roots`, so
            // the new root's source is included.
            StorageSource.configure(ListModule.Map<LibraryRoot, SourceConfig>(RootConfigMapper.Instance, CatalogConfig.load().roots));

            // The ref itself is the lock object, matching every other writer of the counter in
            // this file.
            lock (rootsGeneration)
            {
                rootsGeneration.Value++;
            }

            // Adding a root never starts a scan; the caller has to trigger one separately.
            logger.LogInformation("AddRoot: registered {Root} (not scanned — awaiting an explicit Scan).", rootPath);
        }
        else
        {
            logger.LogInformation("AddRoot: {Root} is already a library root; no-op.", rootPath);
        }
    }

    /// <summary>
    /// Updates only an entry already keyed by `run.cay`: a missing key is a no-op, and `f` receives
    /// the stored run rather than the `run` argument.
    /// </summary>
    internal static void UpdateRemovalRun(ConcurrentDictionary<string, RootRemovalRun> removalRuns, RootRemovalRun run, FSharpFunc<RootRemovalRun, RootRemovalRun> f)
    {
        if (removalRuns.TryGetValue(run.cay, out RootRemovalRun current))
        {
            removalRuns[run.cay] = f.Invoke(current);
        }
    }

    /// <summary>
    /// Behaves exactly like `UpdateRemovalRun`.
    /// </summary>
    internal static void UpdateRemovalRunCopy(ConcurrentDictionary<string, RootRemovalRun> removalRuns, RootRemovalRun run, FSharpFunc<RootRemovalRun, RootRemovalRun> f)
    {
        if (removalRuns.TryGetValue(run.cay, out RootRemovalRun current))
        {
            removalRuns[run.cay] = f.Invoke(current);
        }
    }

    /// <summary>
    /// Unregisters a root in this order: config, then in-memory entry, then storage sources, then
    /// generation. Its records are not removed, and the watcher returned by `RemoveRootEntry` is
    /// discarded.
    /// </summary>
    internal static void RemoveRootKeepingRecords(ILogger logger, CatalogIndex.IndexState state, FSharpRef<int> rootsGeneration, string root)
    {
        CatalogConfig.removeRoot(root);

        FSharpOption<FileSystemWatcher> _ = state.RemoveRootEntry(root);
        StorageSource.configure(ListModule.Map<LibraryRoot, SourceConfig>(SourceConfigFromRoot.Instance, CatalogConfig.load().roots));

        lock (rootsGeneration)
        {
            rootsGeneration.Value++;
        }

        logger.LogInformation("RemoveRootKeepingRecords: unregistered {Root}; records KEPT (owned by the recursive parent).", root);
    }

    /// <summary>
    /// Like `UpdateRemovalRun`, but keyed by an explicit id; an unknown id leaves the dictionary
    /// unchanged.
    /// </summary>
    internal static void UpdateRemovalRunById(ConcurrentDictionary<string, RootRemovalRun> removalRuns, string id, FSharpFunc<RootRemovalRun, RootRemovalRun> f)
    {
        if (removalRuns.TryGetValue(id, out RootRemovalRun current))
        {
            removalRuns[id] = f.Invoke(current);
        }
    }

    /// <summary>
    /// The hint is normalized once, and the same value is written to both config and state so the
    /// two agree. None is logged as "mixed".
    /// </summary>
    internal static void SetRootHint(ILogger logger, CatalogIndex.IndexState state, Tuple<string, FSharpOption<string>> tupledArg)
    {
        string root = tupledArg.Item1;
        FSharpOption<string> hint = tupledArg.Item2;
        FSharpOption<string> normalized = IntakeRules.normalizeSubtype(hint);

        CatalogConfig.setHint(root, normalized);
        state.SetRootHint(root, normalized);
        logger.LogInformation("SetHint: {Root} → {Hint} (forward-only; existing records untouched).", root, normalized is not null ? normalized.Value : "mixed");
    }

    /// <summary>
    /// Same flow as `SetRootHint`, but using group-hint normalization; None is logged as "auto".
    /// </summary>
    internal static void SetRootGroupHint(ILogger logger, CatalogIndex.IndexState state, Tuple<string, FSharpOption<string>> tupledArg)
    {
        string root = tupledArg.Item1;
        FSharpOption<string> hint = tupledArg.Item2;
        FSharpOption<string> normalized = CatalogConfig.normalizeGroupHint(hint);

        CatalogConfig.setGroupHint(root, normalized);
        state.SetRootGroupHint(root, normalized);
        logger.LogInformation("SetGroupHint: {Root} → {Group} (forward-only; existing records untouched).", root, normalized is not null ? normalized.Value : "auto");
    }

    /// <summary>
    /// Updates only an existing entry keyed by `run.cbh`; `f` receives the stored run, and an
    /// absent key is a no-op.
    /// </summary>
    internal static void UpdateRuleRetroRun(ConcurrentDictionary<string, RuleRetroRun> ruleRetroRuns, RuleRetroRun run, FSharpFunc<RuleRetroRun, RuleRetroRun> f)
    {
        if (ruleRetroRuns.TryGetValue(run.cbh, out RuleRetroRun current))
        {
            ruleRetroRuns[run.cbh] = f.Invoke(current);
        }
    }
}
