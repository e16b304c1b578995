/*
 * Holds the shared state and entry points of the tile cache service's closures: pin counting,
 * drive-space eviction, calibrated rebuilds, tile lookup, a relocator's captured state and an
 * async metrics routine. Dictionaries and FSharpRef cells are passed by reference, so every
 * closure holding them sees the same cache root, byte counters, pins and access times. Tile
 * lookups read the disk cache first and fall back to queuing a build. Drive eviction runs before
 * writes and calls evictToCap with an extra byte target. Metrics work holds a decode slot from the
 * governor while it runs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static FensaTor.Desktop.StackService;

namespace FensaTor.Desktop;

// The parts of TileServiceModule's closures that the other files leave out: fields, constructors,
// Invoke and the metrics state machine's MoveNext.
public static partial class TileServiceModule
{
    internal sealed partial class BuildArtifactClosure
    {
        /// <summary>
        /// Captured state handed on to BuildArtifact and eviction; the FSharpRef cells let a later
        /// change to the cache root or caps reach every holder.
        /// </summary>
        public Catalog catalog;
        public FSharpRef<string> cacheRoot;
        public FSharpRef<long> cacheByteCap;
        public FSharpRef<long> cacheEvictHeadroomBytes;
        public ConcurrentDictionary<string, DateTime> inFlight;
        public ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions;
        public ConcurrentDictionary<string, string> lastBuildFailure;
        /// <summary>
        /// Pin count per artifact id; eviction receives this table so pinned ids can be skipped.
        /// </summary>
        public ConcurrentDictionary<string, int> pinTable;
        public object evictGate;
        public ConcurrentDictionary<string, DateTime> lastRequested;
        public ConcurrentDictionary<string, DateTime> lastAccess;
        public ConcurrentDictionary<string, long> pyramidSizes;
        public FSharpRef<long> cacheBytes;
        /// <summary>
        /// Build work stacks, passed alongside the pending semaphore to the enqueue helpers.
        /// </summary>
        public ConcurrentStack<BuildItem>[] lanes;
        public SemaphoreSlim pending;
        public ConcurrentDictionary<string, byte> foregroundMasters;
        public FSharpRef<EvictionSummary> lastEviction;
        public object evictionGate;
        public FSharpRef<int> workGen;
    }

    internal sealed partial class PinTableClosure
    {
        /// <summary>Adds one pin per occurrence of an id; pinned frames are never evicted.</summary>
        public override Unit Invoke(FSharpList<string> ids)
        {
            foreach (string id in ids)
            {
                // A new id starts at 1; an existing count goes through IncrementByOne. An id
                // listed twice reaches this call twice, so each occurrence is counted.
                pinTable.AddOrUpdate(id, 1, IncrementByOne.Invoke);
            }
            // Null is the F# unit value.
            return null;
        }
    }

    internal sealed partial class DriveEvictionClosure
    {
        /// <summary>
        /// Before bytesAhead bytes are written for an artifact: at most once per check interval,
        /// when the drive of the cache would drop below its minimum free space, frees the cache
        /// down until the target free space is reached.
        /// </summary>
        public override Unit Invoke(string artifactId, int bytesAhead)
        {
            // The lock makes concurrent builds take turns, so two writers cannot both read the
            // drive and both evict within one interval.
            lock (driveReserveGate)
            {
                DateTime now = DateTime.UtcNow;
                // Throttle: a check less than driveCheckInterval after the last one returns
                // without touching the drive.
                if (now - lastDriveCheckUtc.contents < driveCheckInterval)
                {
                    return null;
                }
                // The timestamp moves before measuring, so a check that finds enough space still
                // starts a new interval.
                lastDriveCheckUtc.contents = now;
                // GetPathRoot of the full path gives the drive root for DriveInfo; subtracting the
                // pending write can make the result negative.
                long free = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(cacheRoot.contents))).AvailableFreeSpace - bytesAhead;
                if (free < driveMinFreeBytes.contents)
                {
                    logger.LogInformation("Cache drive low on space before building {ArtifactId}; evicting.", artifactId);
                    // Extra bytes to free are the shortfall to the target: a target of 10 GB with
                    // 2 GB left after the write asks for 8 GB. Eviction runs while
                    // driveReserveGate is still held.
                    evictToCap(logger, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight, pinTable, evictGate, lastAccess,
                               pyramidSizes, cacheBytes, lastEviction, evictionGate, driveEvictTargetBytes.contents - free);
                }
            }
            return null;
        }
    }

    internal sealed partial class CalibrationBuilderArgs
    {
        /// <summary>Rebuilds the artifact's tiles calibrated with the captured masters.</summary>
        public override Unit Invoke(bool useFlat, double flatMedian, double pedestal)
        {
            // Combines the captured bias, dark and flat ids and subtract flag with the three call
            // arguments.
            CalibrationSpec spec = new CalibrationSpec(biasId, darkId, flatId, subtractBias, useFlat, flatMedian, pedestal);
            // Starts a full rebuild of this artifact with the new spec, reusing all the closure's
            // shared cache and queue state.
            BuildArtifact(logger, catalog, thumbRoot, onStars, resolveStarParams, inFlight, buildCompletions, lastBuildFailure, detRing,
                detRingGate, pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate,
                cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, detRingCount, detRingNext, cacheBytes, lastEviction, workGen,
                artifactId, spec, null);
            return null;
        }
    }

    internal sealed partial class TileLookup
    {
        /// <summary>Tile (x, y) of a level (level 1 is the single blob); a miss queues a build.</summary>
        public override TileResult Invoke(string artifactId, int level, int x, int y)
        {
            // Level 1 is one L1.bin file per artifact, so x and y are ignored there; other levels
            // resolve a per-tile path.
            string path = level == 1
                ? Path.Combine(tilesDir(cacheRoot), artifactId, "L1.bin")
                : tileCachePath(tilesDir(cacheRoot), artifactId, level, x, y);
            FSharpOption<byte[]> data = tryReadCache(path);
            // An F# option of null means no cached bytes.
            if (data != null)
            {
                // A hit refreshes lastAccess, the map also given to evictToCap.
                lastAccess[artifactId] = DateTime.UtcNow;
                return TileResult.NewReady(data.Value);
            }
            // An id the catalog does not know yields NotFound without queuing any work.
            if (catalog.GetById.Invoke(artifactId) == null)
            {
                return TileResult.NotFound;
            }
            // A known artifact with a missing tile lets enqueueProbeRead produce the result and
            // queue the build.
            return enqueueProbeRead(inFlight, pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, lanes, pending,
                foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen,
                artifactId, 0);
        }
    }

    internal sealed partial class CacheRelocator
    {
        public ILogger logger;
        public object reloadGate;
        public object runGate;
        public SemaphoreSlim migrationSlim;
        public object evictGate;
        public ConcurrentDictionary<string, DateTime> lastAccess;
        public ConcurrentDictionary<string, long> pyramidSizes;
        public FSharpRef<string> cacheRoot;
        public FSharpRef<long> cacheBytes;
        public FSharpRef<int> busyCompute;

        /// <summary>
        /// Stores references only; the ref cells and dictionaries stay shared with the other
        /// closures.
        /// </summary>
        internal CacheRelocator(ILogger logger, object reloadGate, object runGate, SemaphoreSlim migrationSlim, object evictGate,
                                ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes,
                                FSharpRef<string> cacheRoot, FSharpRef<long> cacheBytes, FSharpRef<int> busyCompute)
        {
            this.logger = logger;
            this.reloadGate = reloadGate;
            this.runGate = runGate;
            this.migrationSlim = migrationSlim;
            this.evictGate = evictGate;
            this.lastAccess = lastAccess;
            this.pyramidSizes = pyramidSizes;
            this.cacheRoot = cacheRoot;
            this.cacheBytes = cacheBytes;
            this.busyCompute = busyCompute;
        }
    }

    internal partial struct MetricsStateMachine
    {
        /// <summary>Awaits a decode slot, then the metrics work on the thread pool; releases both at the end.</summary>
        public void MoveNext()
        {
            try
            {
                // First entry: request a Decode slot. ResumptionPoint is set before any suspension
                // so the resumed call goes straight to the next step.
                if (ResumptionPoint == 0)
                {
                    awaiter = governor.Acquire(ComputeClass.Decode, 0L, CancellationToken.None).GetAwaiter();
                    ResumptionPoint = 1;
                    if (!awaiter.IsCompleted)
                    {
                        Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                if (ResumptionPoint == 1)
                {
                    // Rethrows if acquiring failed; the outer catch then clears the in-flight
                    // entry with no slot to release.
                    awaiter.GetResult();
                    MetricsJob job = new MetricsJob(catalog, thumbRoot, onStats, onStars, resolveStarParams, detRing, detRingGate,
                                                    detRingCount, detRingNext, artifactId, Record);
                    // The metrics job runs on the thread pool rather than on the continuation that
                    // resumed this routine.
                    awaiter0 = Task.Run(() => runMetrics(job)).GetAwaiter();
                    ResumptionPoint = 2;
                    if (!awaiter0.IsCompleted)
                    {
                        Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter0, ref this);
                        return;
                    }
                }
                // A metrics failure is logged, not propagated; the finally releases the slot and
                // clears the in-flight entry on both outcomes, so metrics for this artifact can be
                // requested again.
                try
                {
                    awaiter0.GetResult();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Metrics failed for {ArtifactId}.", artifactId);
                }
                finally
                {
                    governor.Release(ComputeClass.Decode, 0L);
                    metricsInFlight.TryRemove(artifactId, out _);
                }
                // Completes the task with the unit value.
                Data.MethodBuilder.SetResult(null);
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner try; drops the in-flight entry and faults
                // the returned task.
                metricsInFlight.TryRemove(artifactId, out _);
                Data.MethodBuilder.SetException(ex);
            }
        }

        /// <summary>
        /// Forwards to the method builder.
        /// </summary>
        public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }
}
