/*
 * Resolves thumbnail and level-1 tile requests for catalog artifacts, and exposes controls and
 * counters for the background build queues those requests feed. ResolveThumbnail and ResolveL1Tile
 * look an artifact up, serve bytes from on-disk cache files when they exist, and otherwise return
 * whatever enqueueProbeRead produces; on a hit they may also queue a pinned read or a metrics
 * build. EnqueueMissingStars pushes star work onto lane 2 and signals the pending semaphore, and
 * StopBackgroundWork raises the work generation and empties every lane. The remaining closures
 * only read counts and keys from the shared dictionaries, lanes and compute channel. Each class is
 * an F# function value whose constructor captures the shared state by reference, with mutable
 * settings and counters held in FSharpRef cells read through .contents at call time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using static FensaTor.PreProcessing.Statistics;
using static FensaTor.PreProcessing.Stars;
using static FensaTor.Desktop.StackService;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class TileServiceModule
{
    /// <summary>
    /// F# function from an artifact id to a TileResult for its thumbnail; Invoke is the body and
    /// the fields are the captured environment it forwards to the enqueue helpers.
    /// </summary>
    internal sealed class ResolveThumbnail : FSharpFunc<string, TileResult>
    {
        internal Microsoft.Extensions.Logging.ILogger logger;

        internal ComputeGovernor governor;

        internal Catalog catalog;

        internal string thumbRoot;

        /// <summary>
        /// Curried callbacks, used here only as arguments to enqueueMetricsBuild.
        /// </summary>
        internal FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<System.Tuple<int, int>, Unit>>> onStats;

        internal FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;

        internal FSharpFunc<string, System.Tuple<CandidateParams, AcceptanceParams>> resolveStarParams;

        /// <summary>
        /// Ref cell rather than a string, so a root changed elsewhere after construction is seen by
        /// the next call.
        /// </summary>
        internal FSharpRef<string> cacheRoot;

        internal FSharpRef<long> cacheByteCap;

        internal FSharpRef<long> cacheEvictHeadroomBytes;

        internal ConcurrentDictionary<string, DateTime> inFlight;

        internal ConcurrentDictionary<string, byte> metricsInFlight;

        /// <summary>
        /// Array with its count, next index and lock object; they are passed to enqueueMetricsBuild
        /// together and should stay together.
        /// </summary>
        internal DetectionEvent[] detRing;

        internal FSharpRef<int> detRingCount;

        internal FSharpRef<int> detRingNext;

        internal object detRingGate;

        internal ConcurrentDictionary<string, int> pinTable;

        internal object evictGate;

        internal ConcurrentDictionary<string, DateTime> lastRequested;

        internal ConcurrentDictionary<string, DateTime> lastAccess;

        internal ConcurrentDictionary<string, long> pyramidSizes;

        internal FSharpRef<long> cacheBytes;

        internal ConcurrentStack<BuildItem>[] lanes;

        internal SemaphoreSlim pending;

        internal ConcurrentDictionary<string, byte> foregroundMasters;

        internal FSharpRef<EvictionSummary> lastEviction;

        internal object evictionGate;

        internal FSharpRef<int> workGen;

        /// <summary>
        /// Stores references only, so every dictionary, lane and ref cell is the caller's own
        /// object and mutations are visible on both sides.
        /// </summary>
        [DebuggerNonUserCode]
        internal ResolveThumbnail(Microsoft.Extensions.Logging.ILogger logger, ComputeGovernor governor, Catalog catalog, string thumbRoot, FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<System.Tuple<int, int>, Unit>>> onStats, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars, FSharpFunc<string, System.Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, byte> metricsInFlight, DetectionEvent[] detRing, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, object detRingGate, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
        {
            this.logger = logger;
            this.governor = governor;
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.onStats = onStats;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.cacheRoot = cacheRoot;
            this.cacheByteCap = cacheByteCap;
            this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
            this.inFlight = inFlight;
            this.metricsInFlight = metricsInFlight;
            this.detRing = detRing;
            this.detRingCount = detRingCount;
            this.detRingNext = detRingNext;
            this.detRingGate = detRingGate;
            this.pinTable = pinTable;
            this.evictGate = evictGate;
            this.lastRequested = lastRequested;
            this.lastAccess = lastAccess;
            this.pyramidSizes = pyramidSizes;
            this.cacheBytes = cacheBytes;
            this.lanes = lanes;
            this.pending = pending;
            this.foregroundMasters = foregroundMasters;
            this.lastEviction = lastEviction;
            this.evictionGate = evictionGate;
            this.workGen = workGen;
        }

        /// <summary>
        /// Returns cached bytes at once when the thumbnail file exists, possibly queuing follow-up
        /// work; otherwise the result is delegated to enqueueProbeRead at level 0.
        /// </summary>
        public override TileResult Invoke(string artifactId)
        {
            // An F# option; None arrives as null, which is why the null test below means the id is
            // unknown.
            var recordOpt = catalog.GetById.Invoke(artifactId);
            ArtifactRecord record;
            if (recordOpt is not null)
            {
                record = recordOpt.Value;
                // A record without a native descriptor is reported exactly like a missing id.
                if (nativeDescriptor(record) is null)
                {
                    return TileResult.NotFound;
                }
            }
            else
            {
                return TileResult.NotFound;
            }
            // With thumbRoot "/t" and id "a1" this reads "/t/thumbnails/a1.bin".
            var cacheFile = Path.Combine(thumbRoot, "thumbnails", artifactId + ".bin");
            var cacheData = tryReadCache(cacheFile);
            record = recordOpt.Value;
            // The type pattern matches only a non-null option, that is Some; a None from
            // tryReadCache falls through to the probe path.
            if (cacheData is FSharpOption<byte[]> cached)
            {
                // When bxc is null, the hit is still served, but lastRequested is stamped and a
                // level-0 pinned read is queued alongside it.
                if (record.bxc is null)
                {
                    lastRequested[artifactId] = DateTime.UtcNow;
                    enqueuePinnedRead(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 0);
                }
                else if (StringComparer.Ordinal.Equals(record.bvd, "Light"))
                {
                    // Both None and Some(false) in bxq trigger the metrics build; only an exact
                    // Some(true) skips it.
                    if (!Equals(record.bxq, FSharpOption<bool>.Some(true)))
                    {
                        enqueueMetricsBuild(logger, governor, catalog, thumbRoot, onStats, onStars, resolveStarParams, metricsInFlight, detRing, detRingGate, detRingCount, detRingNext, artifactId);
                    }
                }

                // The cached bytes are returned whichever branch ran; queued work never delays
                // this result.
                return TileResult.NewReady(cached.Value);
            }

            // Cache miss: the caller gets the TileResult enqueueProbeRead reports for level 0.
            return enqueueProbeRead(inFlight, pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 0);
        }
    }

    /// <summary>
    /// Same lookup as ResolveThumbnail but for level 1, with a second source: a pyramid file under
    /// cacheRoot, copied into the l1 cache on first use. No metrics build is ever queued here.
    /// </summary>
    internal sealed class ResolveL1Tile : FSharpFunc<string, TileResult>
    {
        internal Catalog catalog;

        internal string thumbRoot;

        /// <summary>
        /// Read through .contents each call to find the pyramid directory.
        /// </summary>
        internal FSharpRef<string> cacheRoot;

        internal FSharpRef<long> cacheByteCap;

        internal FSharpRef<long> cacheEvictHeadroomBytes;

        internal ConcurrentDictionary<string, DateTime> inFlight;

        internal ConcurrentDictionary<string, int> pinTable;

        internal object evictGate;

        internal ConcurrentDictionary<string, DateTime> lastRequested;

        internal ConcurrentDictionary<string, DateTime> lastAccess;

        internal ConcurrentDictionary<string, long> pyramidSizes;

        internal FSharpRef<long> cacheBytes;

        internal ConcurrentStack<BuildItem>[] lanes;

        internal SemaphoreSlim pending;

        internal ConcurrentDictionary<string, byte> foregroundMasters;

        internal FSharpRef<EvictionSummary> lastEviction;

        internal object evictionGate;

        internal FSharpRef<int> workGen;

        [DebuggerNonUserCode]
        internal ResolveL1Tile(Catalog catalog, string thumbRoot, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
        {
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.cacheRoot = cacheRoot;
            this.cacheByteCap = cacheByteCap;
            this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
            this.inFlight = inFlight;
            this.pinTable = pinTable;
            this.evictGate = evictGate;
            this.lastRequested = lastRequested;
            this.lastAccess = lastAccess;
            this.pyramidSizes = pyramidSizes;
            this.cacheBytes = cacheBytes;
            this.lanes = lanes;
            this.pending = pending;
            this.foregroundMasters = foregroundMasters;
            this.lastEviction = lastEviction;
            this.evictionGate = evictionGate;
            this.workGen = workGen;
        }

        /// <summary>
        /// Tries the l1 cache file, then the pyramid's L1.bin, then falls back to enqueueProbeRead
        /// at level 1.
        /// </summary>
        public override TileResult Invoke(string artifactId)
        {
            var recordOpt = catalog.GetById.Invoke(artifactId);
            ArtifactRecord record;
            if (recordOpt is not null)
            {
                record = recordOpt.Value;
                if (nativeDescriptor(record) is null)
                {
                    return TileResult.NotFound;
                }
            }
            else
            {
                return TileResult.NotFound;
            }
            // With thumbRoot "/t" and id "a1" this reads "/t/l1/a1.bin".
            var cacheFile = Path.Combine(thumbRoot, "l1", artifactId + ".bin");
            var cacheData = tryReadCache(cacheFile);
            record = recordOpt.Value;
            if (cacheData is FSharpOption<byte[]> cached)
            {
                // Same rule as the thumbnail path: a null bxc stamps lastRequested and queues a
                // pinned read, here at level 1.
                if (record.bxc is null)
                {
                    lastRequested[artifactId] = DateTime.UtcNow;
                    enqueuePinnedRead(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 1);
                }

                return TileResult.NewReady(cached.Value);
            }
            else
            {
                // With cacheRoot holding "/c" and id "a1" this reads "/c/tiles/a1/L1.bin".
                var l2File = Path.Combine(Path.Combine(cacheRoot.contents, "tiles", artifactId), "L1.bin");
                var l2Data = tryReadCache(l2File);
                if (l2Data is FSharpOption<byte[]> x)
                {
                    var fromL2 = x.Value;
                    // Copies the pyramid bytes into the l1 cache so the next request takes the
                    // first branch; a failed write is swallowed, since the bytes are already in
                    // memory and the request can still succeed.
                    try
                    {
                        writeAtomic(Path.Combine(thumbRoot, "l1", artifactId + ".bin"), fromL2);
                    }
                    catch (Exception)
                    {
                    }

                    record = recordOpt.Value;
                    // Applies the same pinned-read rule as a direct cache hit, so both sources
                    // behave alike.
                    if (record.bxc is null)
                    {
                        lastRequested[artifactId] = DateTime.UtcNow;
                        enqueuePinnedRead(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 1);
                    }

                    return TileResult.NewReady(fromL2);
                }
                else
                {
                    // Neither file exists, so the result comes from enqueueProbeRead at level 1.
                    return enqueueProbeRead(inFlight, pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 1);
                }
            }
        }
    }

    internal sealed partial class TileLookup : OptimizedClosures.FSharpFunc<string, int, int, int, TileResult>
    {
        /// <summary>
        /// TileLookup is a four-argument F# function (a string and three ints to a TileResult)
        /// built on OptimizedClosures so a full application avoids curried intermediate closures;
        /// its fields match ResolveL1Tile's minus thumbRoot.
        /// </summary>
        internal Catalog catalog;

        internal FSharpRef<string> cacheRoot;

        internal FSharpRef<long> cacheByteCap;

        internal FSharpRef<long> cacheEvictHeadroomBytes;

        internal ConcurrentDictionary<string, DateTime> inFlight;

        internal ConcurrentDictionary<string, int> pinTable;

        internal object evictGate;

        internal ConcurrentDictionary<string, DateTime> lastRequested;

        internal ConcurrentDictionary<string, DateTime> lastAccess;

        internal ConcurrentDictionary<string, long> pyramidSizes;

        internal FSharpRef<long> cacheBytes;

        internal ConcurrentStack<BuildItem>[] lanes;

        internal SemaphoreSlim pending;

        internal ConcurrentDictionary<string, byte> foregroundMasters;

        internal FSharpRef<EvictionSummary> lastEviction;

        internal object evictionGate;

        internal FSharpRef<int> workGen;

        [DebuggerNonUserCode]
        internal TileLookup(Catalog catalog, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
        {
            this.catalog = catalog;
            this.cacheRoot = cacheRoot;
            this.cacheByteCap = cacheByteCap;
            this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
            this.inFlight = inFlight;
            this.pinTable = pinTable;
            this.evictGate = evictGate;
            this.lastRequested = lastRequested;
            this.lastAccess = lastAccess;
            this.pyramidSizes = pyramidSizes;
            this.cacheBytes = cacheBytes;
            this.lanes = lanes;
            this.pending = pending;
            this.foregroundMasters = foregroundMasters;
            this.lastEviction = lastEviction;
            this.evictionGate = evictionGate;
            this.workGen = workGen;
        }
    }

    /// <summary>
    /// Queues star detection for a batch of artifact ids that still lack results, skipping ids
    /// already in flight.
    /// </summary>
    internal sealed class EnqueueMissingStars : FSharpFunc<FSharpList<string>, Unit>
    {
        internal Catalog catalog;

        internal string thumbRoot;

        /// <summary>
        /// Keyed by artifact id; TryAdd on it is the gate that keeps an id from being queued twice,
        /// and the value is the UTC time it was added.
        /// </summary>
        internal ConcurrentDictionary<string, DateTime> inFlight;

        internal ConcurrentDictionary<string, DateTime> lastRequested;

        /// <summary>
        /// Array of stacks indexed by lane; this class only ever pushes to index 2, and stacks pop
        /// newest first.
        /// </summary>
        internal ConcurrentStack<BuildItem>[] lanes;

        internal SemaphoreSlim pending;

        internal FSharpRef<int> workGen;

        [DebuggerNonUserCode]
        internal EnqueueMissingStars(Catalog catalog, string thumbRoot, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, FSharpRef<int> workGen)
        {
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.inFlight = inFlight;
            this.lastRequested = lastRequested;
            this.lanes = lanes;
            this.pending = pending;
            this.workGen = workGen;
        }

        /// <summary>
        /// Returns Unit; each qualifying id costs one push and one semaphore release.
        /// </summary>
        public override Unit Invoke(FSharpList<string> ids)
        {
            // An F# list ends in an empty node whose TailOrNull is null, so the loop visits each
            // element and does nothing for an empty list.
            for (var rest = ids; rest.TailOrNull is not null; rest = rest.TailOrNull)
            {
                var id = rest.HeadOrDefault;
                // Ids with no catalog record are skipped silently.
                var byIdOpt = catalog.GetById.Invoke(id);
                if (byIdOpt is not null)
                {
                    var byId = byIdOpt.Value;
                    // Qualifies when bvd is "Light", a native descriptor exists, and either bxc is
                    // null or bxq is not Some(true) and no stars/<id>.json file exists. Example:
                    // bxc set, bxq None, no json → queued; same but json present → skipped.
                    if (StringComparer.Ordinal.Equals(byId.bvd, "Light")
                        && nativeDescriptor(byId) is not null
                        && (byId.bxc is null
                            || (!Equals(byId.bxq, FSharpOption<bool>.Some(true))
                                && !File.Exists(Path.Combine(thumbRoot, "stars", id + ".json")))))
                    {
                        // TryAdd fails for an id already in flight, including a duplicate earlier
                        // in the same list, so each id is queued at most once.
                        if (inFlight.TryAdd(id, DateTime.UtcNow))
                        {
                            // The item carries the current generation, so a later
                            // StopBackgroundWork can tell it apart from work queued after the
                            // bump.
                            lanes[2].Push(new BuildItem(id, 2, workGen.contents));
                            // DateTime.MaxValue compares later than any real timestamp stored in
                            // this map.
                            lastRequested[id] = DateTime.MaxValue;
                            // Released after the push and once per item, so the semaphore count
                            // matches items pushed and a woken waiter finds work on the lane.
                            pending.Release();
                        }
                    }
                }
            }

            // null is the runtime value of F# Unit.
            return null;
        }
    }

    /// <summary>
    /// Cancels queued background builds: raises the work generation, then pops and records every
    /// queued item, returning how many were dropped.
    /// </summary>
    internal sealed class StopBackgroundWork : FSharpFunc<Unit, int>
    {
        internal Microsoft.Extensions.Logging.ILogger logger;

        internal FSharpFunc<BuildEvent, Unit> telemetry;

        internal ConcurrentDictionary<string, DateTime> inFlight;

        /// <summary>
        /// Keyed by artifact id; handed to cleanupBuildCompletion with each drained id.
        /// </summary>
        internal ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions;

        internal ConcurrentDictionary<string, DateTime> lastRequested;

        internal ConcurrentStack<BuildItem>[] lanes;

        /// <summary>
        /// Forwarded to recordBuildEvent for each drained item.
        /// </summary>
        internal FSharpRef<long> shedCount;

        /// <summary>
        /// Event array with its count, next index and lock object, passed together to
        /// recordBuildEvent.
        /// </summary>
        internal BuildEvent[] ring;

        internal FSharpRef<int> ringCount;

        internal FSharpRef<int> ringNext;

        internal object ringGate;

        internal FSharpRef<int> workGen;

        [DebuggerNonUserCode]
        internal StopBackgroundWork(Microsoft.Extensions.Logging.ILogger logger, FSharpFunc<BuildEvent, Unit> telemetry, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentStack<BuildItem>[] lanes, FSharpRef<long> shedCount, BuildEvent[] ring, FSharpRef<int> ringCount, FSharpRef<int> ringNext, object ringGate, FSharpRef<int> workGen)
        {
            this.logger = logger;
            this.telemetry = telemetry;
            this.inFlight = inFlight;
            this.buildCompletions = buildCompletions;
            this.lastRequested = lastRequested;
            this.lanes = lanes;
            this.shedCount = shedCount;
            this.ring = ring;
            this.ringCount = ringCount;
            this.ringNext = ringNext;
            this.ringGate = ringGate;
            this.workGen = workGen;
        }

        public override int Invoke(Unit unitVar0)
        {
            // Raised before draining, so items pushed from now on carry the new generation while
            // anything older is either drained here or still carries the old one.
            addRef(workGen, 1);
            var drained = 0;
            foreach (var lane in lanes)
            {
                // Pops until the stack reports empty, so items pushed by other threads during the
                // drain may be taken too.
                while (lane.TryPop(out var ritem))
                {
                    // Every dropped item still produces a recorded build event.
                    recordBuildEvent(logger, telemetry, ring, ringGate, shedCount, ringCount, ringNext, ritem);
                    // Passes the item's id with inFlight, buildCompletions and lastRequested, the
                    // maps keyed by artifact id.
                    cleanupBuildCompletion(inFlight, buildCompletions, lastRequested, ritem.itemArtifactId);
                    drained = drained + 1;
                }
            }

            logger.LogInformation("StopBackground: work generation now {Gen}; drained {N} queued builds.", workGen.contents, drained);
            // Zero when all lanes were already empty; the generation is raised even then.
            return drained;
        }
    }

    /// <summary>
    /// Builds a QueueSnapshot of compute, channel, finalize, lane and metrics counts.
    /// </summary>
    internal sealed class ReadQueueDepths : FSharpFunc<Unit, QueueSnapshot<int, int, int, int, int>>
    {
        internal ConcurrentDictionary<string, byte> metricsInFlight;

        internal ConcurrentDictionary<string, byte> finalizeInFlight;

        internal ConcurrentStack<BuildItem>[] lanes;

        internal FSharpRef<int> busyCompute;

        internal Channel<FileJob> computeChannel;

        [DebuggerNonUserCode]
        internal ReadQueueDepths(ConcurrentDictionary<string, byte> metricsInFlight, ConcurrentDictionary<string, byte> finalizeInFlight, ConcurrentStack<BuildItem>[] lanes, FSharpRef<int> busyCompute, Channel<FileJob> computeChannel)
        {
            this.metricsInFlight = metricsInFlight;
            this.finalizeInFlight = finalizeInFlight;
            this.lanes = lanes;
            this.busyCompute = busyCompute;
            this.computeChannel = computeChannel;
        }

        public override QueueSnapshot<int, int, int, int, int> Invoke(Unit unitVar0)
        {
            // Each count is read separately, so under concurrent work the five values are not one
            // consistent moment.
            var finalizeCt = finalizeInFlight.Count;
            var metricsCt = metricsInFlight.Count;
            var midComputeCt = busyCompute.contents;
            var queuedCt = computeChannel.Reader.Count;
            // A null lanes array throws ArgumentNullException naming "array" before any lane is
            // read.
            if (lanes is null)
            {
                throw new ArgumentNullException("array");
            }
            var sum = 0;
            for (var lane = 0; lane < lanes.Length; lane++)
            {
                // Checked addition throws OverflowException instead of wrapping; lanes holding 3,
                // 0 and 5 items give 8.
                sum = checked(sum + lanes[lane].Count);
            }

            // Argument order differs from the read order: busy compute, channel queue, finalize,
            // lane total, metrics.
            return new QueueSnapshot<int, int, int, int, int>(midComputeCt, queuedCt, finalizeCt, sum, metricsCt);
        }
    }

    /// <summary>
    /// Returns the artifact ids that are in finalize or metrics work, each once.
    /// </summary>
    internal sealed class ListInFlightKeys : FSharpFunc<Unit, FSharpList<string>>
    {
        internal ConcurrentDictionary<string, byte> metricsInFlight;

        internal ConcurrentDictionary<string, byte> finalizeInFlight;

        [DebuggerNonUserCode]
        internal ListInFlightKeys(ConcurrentDictionary<string, byte> metricsInFlight, ConcurrentDictionary<string, byte> finalizeInFlight)
        {
            this.metricsInFlight = metricsInFlight;
            this.finalizeInFlight = finalizeInFlight;
        }

        public override FSharpList<string> Invoke(Unit unitVar0)
        {
            // finalize {a, b} and metrics {b, c} give {a, b, c}; an id in both maps appears once.
            var set = new HashSet<string>(finalizeInFlight.Keys);
            set.UnionWith(metricsInFlight.Keys);
            // Order follows HashSet enumeration, which is unspecified, so callers should not
            // depend on it.
            return SeqModule.ToList(set);
        }
    }

    /// <summary>
    /// Returns a pair of how many ids are in flight and how many builds have been counted as built.
    /// </summary>
    internal sealed class ReadBuildCounts : FSharpFunc<Unit, System.Tuple<int, int>>
    {
        internal ConcurrentDictionary<string, DateTime> inFlight;

        internal FSharpRef<long> builtCount;

        [DebuggerNonUserCode]
        internal ReadBuildCounts(ConcurrentDictionary<string, DateTime> inFlight, FSharpRef<long> builtCount)
        {
            this.inFlight = inFlight;
            this.builtCount = builtCount;
        }

        public override System.Tuple<int, int> Invoke(Unit unitVar0)
        {
            // builtCount is a long cast to int here; the in-flight count is the dictionary's
            // current Count.
            return new System.Tuple<int, int>(inFlight.Count, (int)builtCount.contents);
        }
    }
}
