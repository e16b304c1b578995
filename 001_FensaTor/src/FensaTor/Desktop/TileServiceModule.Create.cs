/*
 * Runs the frame tile cache: create sets up shared state under the cache directory, counts tile
 * folders already on disk toward its size, and starts one lane dispatcher plus one compute loop
 * per decode slot. Build requests wait in four stacks of BuildItem, with one pending-semaphore
 * release per request. Dispatch pops from the first non-empty stack in array order and writes a
 * FileJob to a bounded channel. Compute runs the freshness closure for that job, settles any
 * waiter and reports a BuildEvent. The small closure classes and the returned TileService all hold
 * the same refs and dictionaries, so byte totals and per-id records stay in step. Disposal
 * unsubscribes from the catalogue and stops background work before it cancels the loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static FensaTor.PreProcessing.Stars;
using static FensaTor.PreProcessing.Statistics;

namespace FensaTor.Desktop;

public static partial class TileServiceModule
{
    /// <summary>Cache size above which the least recently used frames are evicted.</summary>
    internal const long DefaultCacheByteCap = 16L * 1024 * 1024 * 1024;

    /// <summary>
    /// Spec with every optional part null, both flags false and both numbers zero; compute passes
    /// this single spec to every build it runs.
    /// </summary>
    private static readonly CalibrationSpec RawSpec = new CalibrationSpec(null, null, null, false, false, 0.0, 0.0);

    /// <summary>Drops every cached file of each artifact id (tiles, thumbnail, level-1 copy, freshness marker) and its decoded tiles.</summary>
    internal sealed class TileInvalidator : FSharpFunc<FSharpList<string>, Unit>
    {
        /// <summary>
        /// Folder holding the thumbnails, l1 and fresh subfolders; create sets it to the same
        /// directory that cacheRoot starts from.
        /// </summary>
        internal string thumbRoot;
        /// <summary>
        /// A ref shared with create's other closures, so the tiles folder is resolved from its
        /// current value on each call.
        /// </summary>
        internal FSharpRef<string> cacheRoot;
        /// <summary>
        /// Shared running total of cached bytes; each forgotten id lowers it by that id's recorded
        /// size.
        /// </summary>
        internal FSharpRef<long> cacheBytes;
        /// <summary>
        /// Shared with the other closures create builds; holding it keeps the size subtraction,
        /// record removal and deletes for one id together.
        /// </summary>
        internal object evictGate;
        /// <summary>
        /// Built over lastAccess and pyramidSizes; its pyramidSizes is read before Invoke so the
        /// size is known before the record is dropped.
        /// </summary>
        internal ForgetArtifactRecords forget;

        /// <summary>
        /// Handles ids one at a time in list order, and an empty list does nothing; each id takes
        /// its folder lock first, then evictGate, and holds both while it works.
        /// </summary>
        public override Unit Invoke(FSharpList<string> ids)
        {
            foreach (string id in ids)
            {
                string dir = Path.Combine(tilesDir(cacheRoot), id);
                // A build of the id writes its folder under the same lock: it is not deleted mid-build.
                lock (folderLock(dir))
                lock (evictGate)
                {
                    // An id never recorded leaves the total as it is; a recorded one is subtracted
                    // here, before forget removes the entry that holds its size.
                    if (forget.pyramidSizes.TryGetValue(id, out long size))
                    {
                        addRef(cacheBytes, -size);
                    }
                    forget.Invoke(id);
                    StackService.forgetDecodedTiles(id);
                    if (Directory.Exists(dir))
                    {
                        // The recursive delete removes every level's tile file in the id folder in
                        // one call.
                        Directory.Delete(dir, true);
                    }
                    File.Delete(Path.Combine(thumbRoot, "thumbnails", id + ".bin"));
                    File.Delete(Path.Combine(thumbRoot, "l1", id + ".bin"));
                    File.Delete(Path.Combine(thumbRoot, "fresh", id + ".txt"));
                }
            }
            // Unit is represented by null.
            return null;
        }
    }

    /// <summary>Number of tile files (all levels) in the cache.</summary>
    internal sealed class TileCounter : FSharpFunc<Unit, int>
    {
        internal FSharpRef<string> cacheRoot;

        public override int Invoke(Unit unitVar0)
        {
            string dir = tilesDir(cacheRoot);
            // Counts files matching L*.bin in every id folder at any depth; a missing tiles folder
            // gives 0 instead of throwing.
            return Directory.Exists(dir) ? Directory.EnumerateFiles(dir, "L*.bin", SearchOption.AllDirectories).Count() : 0;
        }
    }

    /// <summary>
    /// Recorded byte size of an id's cached pyramid, or 0 for an id that was never recorded.
    /// </summary>
    internal sealed class CachedBytesLookup : FSharpFunc<string, long>
    {
        internal ConcurrentDictionary<string, long> pyramidSizes;

        public override long Invoke(string id) => pyramidSizes.TryGetValue(id, out long n) ? n : 0L;
    }

    /// <summary>Adds the bytes of a tile written outside a build (a stack tile) to the cache totals.</summary>
    internal sealed class TileBytesRecorder : OptimizedClosures.FSharpFunc<string, int, Unit>
    {
        internal ConcurrentDictionary<string, long> pyramidSizes;
        internal FSharpRef<long> cacheBytes;

        public override Unit Invoke(string id, int tileBytes)
        {
            // An id not yet present starts at tileBytes; an existing entry is updated by a
            // TileByteAccumulator built with the same count.
            pyramidSizes.AddOrUpdate(id, tileBytes, new TileByteAccumulator(tileBytes).Invoke);
            // The shared total grows by the same amount whether or not the id was new.
            addRef(cacheBytes, tileBytes);
            return null;
        }
    }

    /// <summary>
    /// Returns reserved bytes, with the total clamped at zero: releasing 500 while 300 are reserved
    /// leaves 0, not -200.
    /// </summary>
    internal sealed class ReservationReleaser : FSharpFunc<long, Unit>
    {
        internal FSharpRef<long> reservedBytes;

        public override Unit Invoke(long n)
        {
            // Locks on the ref itself, so this update is serialised only with writers that lock
            // the same object.
            lock (reservedBytes)
            {
                reservedBytes.contents = Math.Max(0L, reservedBytes.contents - n);
            }
            return null;
        }
    }

    /// <summary>
    /// Sets up the shared cache state under cacheDir, starts the lane dispatcher and the compute
    /// workers (one per decode slot of the governor), and queues a build for every catalogued frame
    /// that is not cached yet, now and on every catalogue change. Build events go to telemetry after
    /// each build, with the detections and the eviction pass it caused.
    /// </summary>
    public static TileService create(ILogger logger, ComputeGovernor governor, Catalog catalog, string cacheDir,
        FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
        FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams,
        FSharpFunc<BuildEvent, Unit> telemetry, FSharpFunc<DetectionEvent, Unit> onDetection, FSharpFunc<EvictionEvent, Unit> onEviction)
    {
        // thumbRoot stays fixed, while cacheRoot is a ref the closures share and read through
        // tilesDir at each use.
        string thumbRoot = cacheDir;
        FSharpRef<string> cacheRoot = new FSharpRef<string>(cacheDir);
        // All five subfolders exist before anything reads or deletes in them; CreateDirectory does
        // nothing for a folder that is already there.
        foreach (string sub in new[] { "tiles", "thumbnails", "l1", "stars", "fresh" })
        {
            Directory.CreateDirectory(Path.Combine(cacheDir, sub));
        }
        FSharpRef<long> cacheByteCap = new FSharpRef<long>(DefaultCacheByteCap);
        // The headroom is a tenth of the cap: 17179869184 / 10 = 1717986918 bytes.
        FSharpRef<long> cacheEvictHeadroomBytes = new FSharpRef<long>(DefaultCacheByteCap / 10);
        FSharpRef<long> cacheBytes = new FSharpRef<long>(0L);
        FSharpRef<long> reservedBytes = new FSharpRef<long>(0L);
        // Per-id bookkeeping keyed by artifact id and shared with the closures below; when a build
        // ends, compute removes the id from inFlight, lastRequested and buildCompletions.
        var inFlight = new ConcurrentDictionary<string, DateTime>();
        var buildCompletions = new ConcurrentDictionary<string, TaskCompletionSource<Unit>>();
        var lastBuildFailure = new ConcurrentDictionary<string, string>();
        // Holds ids whose build is running now: compute adds an id before the freshness call and
        // removes it in finally, and ReadQueueDepths reads it alongside the lanes and the channel.
        var finalizeInFlight = new ConcurrentDictionary<string, byte>();
        var metricsInFlight = new ConcurrentDictionary<string, byte>();
        var pinTable = new ConcurrentDictionary<string, int>();
        var lastRequested = new ConcurrentDictionary<string, DateTime>();
        var lastAccess = new ConcurrentDictionary<string, DateTime>();
        var pyramidSizes = new ConcurrentDictionary<string, long>();
        var foregroundMasters = new ConcurrentDictionary<string, byte>();
        object evictGate = new object(), evictionGate = new object(), detRingGate = new object(), ringGate = new object();
        // Fixed-size rings of 64 detections and 256 build events; each Next ref is the next slot
        // to write, wrapping at the ring length.
        DetectionEvent[] detRing = new DetectionEvent[64];
        BuildEvent[] ring = new BuildEvent[256];
        FSharpRef<int> detRingCount = new FSharpRef<int>(0), detRingNext = new FSharpRef<int>(0);
        FSharpRef<int> ringCount = new FSharpRef<int>(0), ringNext = new FSharpRef<int>(0);
        FSharpRef<long> shedCount = new FSharpRef<long>(0L), builtCount = new FSharpRef<long>(0L);
        FSharpRef<EvictionSummary> lastEviction = new FSharpRef<EvictionSummary>(null);
        // Items stamped with an older workGen are dropped by both dispatch and compute;
        // busyCompute counts compute loops that are inside a build.
        FSharpRef<int> workGen = new FSharpRef<int>(0), busyCompute = new FSharpRef<int>(0);
        // Dispatch searches the lanes in index order; each lane is a stack, so within a lane the
        // most recently pushed item comes out first.
        ConcurrentStack<BuildItem>[] lanes = Enumerable.Range(0, 4).Select(_ => new ConcurrentStack<BuildItem>()).ToArray();
        SemaphoreSlim pending = new SemaphoreSlim(0);
        // One compute loop per decode slot, and the channel holds as many jobs as there are loops:
        // a budget of 4 lets at most 4 jobs wait beyond those running.
        int workers = governor.decodeBudget;
        // Bounded, so the backlog waits in the lanes, where the foreground lane goes first.
        Channel<FileJob> computeChannel = Channel.CreateBounded<FileJob>(workers);

        // Frames already in the cache count towards its size.
        foreach (string dir in Directory.GetDirectories(tilesDir(cacheRoot)))
        {
            // Only top-level files are summed: three tiles of 1, 2 and 3 MB record 6 MB for that
            // id.
            long size = Directory.EnumerateFiles(dir).Sum(f => new FileInfo(f).Length);
            // The folder name is the artifact id.
            pyramidSizes[Path.GetFileName(dir)] = size;
            cacheBytes.contents += size;
        }

        // Runs one build for an id; compute calls it on the thread pool and reads the timing it
        // returns.
        FreshnessTimer freshness = new FreshnessTimer(logger, catalog, thumbRoot, onStars, resolveStarParams, cacheRoot, cacheByteCap,
            cacheEvictHeadroomBytes, inFlight, buildCompletions, lastBuildFailure, detRing, detRingCount, detRingNext, detRingGate, pinTable,
            evictGate, lastRequested, lastAccess, pyramidSizes, cacheBytes, lanes, pending, foregroundMasters, lastEviction, evictionGate, workGen);
        DriveEvictionClosure driveCheck = new DriveEvictionClosure(logger, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight, pinTable,
            evictGate, lastAccess, pyramidSizes, cacheBytes, lastEviction, evictionGate, new FSharpRef<long>(2L * 1024 * 1024 * 1024),
            new FSharpRef<long>(4L * 1024 * 1024 * 1024), TimeSpan.FromSeconds(30), new object(), new FSharpRef<DateTime>(DateTime.MinValue));
        CancellationTokenSource stop = new CancellationTokenSource();
        // Read cursor into detRing, and the last eviction summary already forwarded; both are
        // captured by every compute loop and changed only under their gates.
        int detectionsSent = 0;
        EvictionSummary evictionSent = null;

        // Detections land in the ring and evictions in lastEviction; the new ones go on to telemetry.
        void forwardEvents()
        {
            List<DetectionEvent> detections = new List<DetectionEvent>();
            lock (detRingGate)
            {
                // Walks from the cursor to detRingNext and wraps at the ring length: a cursor of
                // 62 with next at 1 reads slots 62, 63 and 0.
                for (; detectionsSent != detRingNext.contents; detectionsSent = (detectionsSent + 1) % detRing.Length)
                {
                    detections.Add(detRing[detectionsSent]);
                }
            }
            EvictionSummary eviction;
            lock (evictionGate)
            {
                // This is a reference comparison, so each summary is sent once; a null
                // lastEviction yields nothing.
                eviction = lastEviction.contents == evictionSent ? null : lastEviction.contents;
                evictionSent = lastEviction.contents;
            }
            // Callbacks run after both locks are released, so a slow handler does not hold up
            // writers to the ring.
            detections.ForEach(d => onDetection.Invoke(d));
            // Passes that removed no files are not reported.
            if (eviction != null && eviction.FilesRemoved > 0)
            {
                onEviction.Invoke(new EvictionEvent(eviction.At, eviction.FilesRemoved, eviction.BytesFreed, eviction.BytesLeft));
            }
        }

        async Task dispatch()
        {
            while (!stop.IsCancellationRequested)
            {
                // One permit per queued item; on cancellation this throws and run ends the loop.
                await pending.WaitAsync(stop.Token);
                BuildItem item = null;
                // The first non-empty lane wins, so an item in lane 0 goes before one in lane 3
                // when both are present at the pop.
                foreach (ConcurrentStack<BuildItem> lane in lanes)
                {
                    if (lane.TryPop(out item)) break;
                }
                if (item == null)
                {
                    // The permit's item may already have been taken, which leaves every lane
                    // empty; the loop just waits again.
                    continue;
                }
                // Items queued before a generation change are discarded, and their waiters and
                // records are cleared.
                if (item.itemGen != workGen.contents)
                {
                    cleanupBuildCompletion(inFlight, buildCompletions, lastRequested, item.itemArtifactId);
                    continue;
                }
                // QueuedAt is stamped on entry to the channel, so the reported duration covers
                // channel wait plus build, not time spent in a lane.
                await computeChannel.Writer.WriteAsync(new FileJob(item, DateTime.UtcNow), stop.Token);
            }
        }

        async Task compute()
        {
            await foreach (FileJob job in computeChannel.Reader.ReadAllAsync(stop.Token))
            {
                string id = job.Item.itemArtifactId;
                // Checked again because the generation can change while the job waits in the
                // channel.
                if (job.Item.itemGen != workGen.contents)
                {
                    cleanupBuildCompletion(inFlight, buildCompletions, lastRequested, id);
                    continue;
                }
                FSharpOption<ArtifactRecord> rec = catalog.GetById.Invoke(id);
                // Decoded frame (up to 8 bytes a sample) plus the half-size float level.
                long bytes = rec == null || rec.Value.bvh == null || rec.Value.bvi == null ? 0L : (long)rec.Value.bvh.Value * rec.Value.bvi.Value * 9L;
                // Passes a third of the estimate, clamped to int.MaxValue: bvh 4000 and bvi 3000
                // give bytes = 108,000,000 and 36,000,000 here.
                driveCheck.Invoke(id, (int)Math.Min(int.MaxValue, bytes / 3));
                // Waits for decode capacity covering the full estimate; an unknown record, or a
                // null bvh or bvi, asks for 0 bytes.
                await governor.Acquire(ComputeClass.Decode, bytes, stop.Token);
                addRef(busyCompute, 1);
                finalizeInFlight.TryAdd(id, 0);
                // Timing kept when the build throws, so the event still has values to report.
                FreshnessTiming timing = new FreshnessTiming("raw", "", false, 0L, 0L, 0L, 0L);
                try
                {
                    // Task.Run moves the synchronous build onto the thread pool, so this loop does
                    // not block while awaiting it.
                    timing = await Task.Run(() => freshness.Invoke(id, RawSpec, false));
                }
                catch (Exception ex)
                {
                    lastBuildFailure[id] = ex.Message;
                    logger.LogWarning(ex, "Tile build failed for {ArtifactId}.", id);
                }
                finally
                {
                    // Runs whether or not the build throws, so decode capacity and the busy count
                    // are always given back.
                    finalizeInFlight.TryRemove(id, out _);
                    addRef(busyCompute, -1);
                    governor.Release(ComputeClass.Decode, bytes);
                }
                // An unknown id is failed too; with no recorded message, its waiter gets "Unknown
                // artifact" followed by the id.
                bool failed = lastBuildFailure.TryGetValue(id, out string failure) || rec == null;
                // builtCount rises only on success with the timing's cro set; in that case the
                // event says built, otherwise fresh.
                if (!failed && timing.cro)
                {
                    addRef(builtCount, 1);
                }
                inFlight.TryRemove(id, out _);
                lastRequested.TryRemove(id, out _);
                if (buildCompletions.TryRemove(id, out TaskCompletionSource<Unit> done))
                {
                    // Waiters from buildCompletions see an InvalidOperationException carrying the
                    // recorded message.
                    if (failed) done.TrySetException(new InvalidOperationException(failure ?? "Unknown artifact " + id));
                    else done.TrySetResult(null);
                }
                // Events are forwarded after each job and before that job's build event is pushed.
                forwardEvents();
                // Reports the lane, outcome, timing values, bytes now recorded for the id, and
                // milliseconds since QueuedAt.
                pushBuildEvent(logger, telemetry, ring, ringGate, ringCount, ringNext,
                    new BuildEvent(id, job.Item.itemLane, failed ? "failed" : timing.cro ? "built" : "fresh", timing.crp, timing.crq,
                                   timing.crr, timing.crs, new CachedBytesLookup { pyramidSizes = pyramidSizes }.Invoke(id),
                                   (int)(DateTime.UtcNow - job.QueuedAt).TotalMilliseconds, DateTime.UtcNow));
            }
        }

        // Cancellation ends a loop quietly; any other exception is logged, and that loop stays
        // stopped while the others keep running.
        async Task run(Func<Task> loop, string name)
        {
            try
            {
                await loop();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Tile {Loop} loop stopped.", name);
            }
        }

        // One dispatch task plus one compute task per worker; dispose waits on all of them.
        Task[] loops = new[] { Task.Run(() => run(dispatch, "lane")) }
            .Concat(Enumerable.Range(0, workers).Select(_ => Task.Run(() => run(compute, "compute")))).ToArray();

        SchedulePrefetchClosure prefetch = new SchedulePrefetchClosure(catalog, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight,
            pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, cacheBytes, lanes, pending, foregroundMasters, lastEviction,
            evictionGate, workGen);
        // Every live catalogued frame is warmed at start, speculatively; new and changed frames follow.
        Task.Run(() => prefetch.Invoke(FSharpList<string>.Empty,
            ListModule.OfSeq(catalog.GetAll.Invoke(null).Where(r => r.bxt == null).Select(r => r.bux))));
        // Shared with the catalogue handler, which drops stale tiles before prefetch queues them
        // again.
        TileInvalidator invalidate = new TileInvalidator { thumbRoot = thumbRoot, cacheRoot = cacheRoot, cacheBytes = cacheBytes,
                                                          evictGate = evictGate, forget = new ForgetArtifactRecords(lastAccess, pyramidSizes) };
        FSharpFunc<Unit, Unit> unsubscribe = catalog.Subscribe.Invoke(FuncConvert.FromAction<CatalogDelta, DeltaOrigin>((delta, origin) =>
        {
            // Only Added and Updated records with a null bxt are handled; any other delta does
            // nothing.
            ArtifactRecord changed = delta is CatalogDelta.Added a ? a.Item : delta is CatalogDelta.Updated u ? u.Item : null;
            if (changed != null && changed.bxt == null)
            {
                // A file rewritten since its tiles were built gets them built again.
                string marker = freshPath(thumbRoot, changed.bux);
                // With no marker nothing is invalidated, and a marker written at or after bva
                // keeps the tiles.
                if (File.Exists(marker) && File.GetLastWriteTimeUtc(marker) < changed.bva)
                {
                    invalidate.Invoke(FSharpList<string>.Cons(changed.bux, FSharpList<string>.Empty));
                }
                // Prefetch runs for every such record, whether or not it was invalidated.
                prefetch.Invoke(FSharpList<string>.Empty, FSharpList<string>.Cons(changed.bux, FSharpList<string>.Empty));
            }
        }));

        StopBackgroundWork stopBackground = new StopBackgroundWork(logger, telemetry, inFlight, buildCompletions, lastRequested, lanes,
            shedCount, ring, ringCount, ringNext, ringGate, workGen);
        // Order: unsubscribe so no new catalogue changes queue work, stop background work, cancel,
        // then wait at most 10 s; loops still running after that are left behind.
        FSharpFunc<Unit, Unit> dispose = FuncConvert.FromAction(() =>
        {
            unsubscribe.Invoke(null);
            stopBackground.Invoke(null);
            stop.Cancel();
            Task.WaitAll(loops, TimeSpan.FromSeconds(10));
        });

        // Every closure gets the same shared refs and dictionaries, so a change one makes is seen
        // by the rest.
        return new TileService(
            new ResolveL1Tile(catalog, thumbRoot, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight, pinTable, evictGate,
                lastRequested, lastAccess, pyramidSizes, cacheBytes, lanes, pending, foregroundMasters, lastEviction, evictionGate, workGen),
            new BuildArtifactClosure(catalog, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight, buildCompletions, lastBuildFailure,
                pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, cacheBytes, lanes, pending, foregroundMasters, lastEviction,
                evictionGate, workGen),
            new PinReleaser(pinTable),
            new ReservationReleaser { reservedBytes = reservedBytes },
            new CachedBytesLookup { pyramidSizes = pyramidSizes },
            new TileBytesRecorder { pyramidSizes = pyramidSizes, cacheBytes = cacheBytes },
            invalidate,
            new TileCounter { cacheRoot = cacheRoot },
            new ReadQueueDepths(metricsInFlight, finalizeInFlight, lanes, busyCompute, computeChannel),
            dispose)
        {
            // CacheDir reads cacheRoot on each call, so it follows the ref's current value.
            CacheDir = FuncConvert.FromFunc((Unit _) => tilesDir(cacheRoot)),
            ThumbRoot = FuncConvert.FromFunc((Unit _) => thumbRoot),
        };
    }
}
