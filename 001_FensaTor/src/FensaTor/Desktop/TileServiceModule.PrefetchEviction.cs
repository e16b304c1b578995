/*
 * Closures here share one tile-cache state: pin counts, byte totals, access times, in-flight
 * builds and a set of prioritised build lanes. SchedulePrefetchClosure and BuildArtifactClosure
 * skip artifacts already on disk and queue the rest through EnqueueBuild. Foreground work goes to
 * lane 0 and speculative work to lane 3, while BuildArtifactClosure also hands the caller a task
 * that waits for the build. PinReleaser, LastAccessOrModifiedTime and ForgetArtifactRecords keep
 * the pin and access bookkeeping that eviction reads, and CalibrationTileBuilder reads and
 * calibrates one light tile at a time. The closures get their dictionaries, lock objects and
 * FSharpRef cells from their constructors, so closures built from the same instances see each
 * other's changes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using static FensaTor.PreProcessing.Stars;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class TileServiceModule
    {
        internal sealed partial class BuildArtifactClosure : OptimizedClosures.FSharpFunc<string, CancellationToken, Task<Unit>>
        {
            /// <summary>
            /// Each argument is kept by reference. The FSharpRef cells (cache root, byte cap,
            /// headroom, byte count, work generation) are read at call time, so later writes to
            /// them reach this closure.
            /// </summary>
            internal BuildArtifactClosure(Catalog catalog, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions, ConcurrentDictionary<string, string> lastBuildFailure, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
            {
                this.catalog = catalog;
                this.cacheRoot = cacheRoot;
                this.cacheByteCap = cacheByteCap;
                this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
                this.inFlight = inFlight;
                this.buildCompletions = buildCompletions;
                this.lastBuildFailure = lastBuildFailure;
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
            /// Returns an already completed task when the artifact is cached, and otherwise a task
            /// tied to the artifact's entry in buildCompletions.
            /// </summary>
            public override Task<Unit> Invoke(string artifactId, CancellationToken ct)
            {
                // Waits for the artifact's lane build, queued in the foreground lane unless it is cached.
                if (IsArtifactCached(catalog, cacheRoot, artifactId))
                {
                    // F# represents unit as null, so this is a completed unit result and nothing
                    // gets queued.
                    return Task.FromResult<Unit>(null);
                }
                // GetOrAdd means every caller waiting on the same artifact shares one completion
                // source. RunContinuationsAsynchronously keeps awaiting code off the thread that
                // completes the source.
                TaskCompletionSource<Unit> done = buildCompletions.GetOrAdd(artifactId, _ => new TaskCompletionSource<Unit>(TaskCreationOptions.RunContinuationsAsynchronously));
                // The completion source already exists before the build is queued, so whatever
                // finishes the build can look it up by artifactId. Lane 0 is also where
                // SchedulePrefetchClosure puts foreground ids.
                EnqueueBuild(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 0);
                // WaitAsync makes cancellation end only this caller's wait. The shared completion
                // source stays in buildCompletions, and the queued build is left as it is.
                return done.Task.WaitAsync(ct);
            }
        }

        [Serializable]
        internal sealed class SchedulePrefetchClosure : OptimizedClosures.FSharpFunc<FSharpList<string>, FSharpList<string>, Unit>
        {
            public Catalog catalog;
            public FSharpRef<string> cacheRoot;
            public FSharpRef<long> cacheByteCap;
            public FSharpRef<long> cacheEvictHeadroomBytes;
            public ConcurrentDictionary<string, DateTime> inFlight;
            public ConcurrentDictionary<string, int> pinTable;
            public object evictGate;
            public ConcurrentDictionary<string, DateTime> lastRequested;
            public ConcurrentDictionary<string, DateTime> lastAccess;
            public ConcurrentDictionary<string, long> pyramidSizes;
            public FSharpRef<long> cacheBytes;
            public ConcurrentStack<BuildItem>[] lanes;
            public SemaphoreSlim pending;
            public ConcurrentDictionary<string, byte> foregroundMasters;
            public FSharpRef<EvictionSummary> lastEviction;
            public object evictionGate;
            public FSharpRef<int> workGen;

            internal SchedulePrefetchClosure(Catalog catalog, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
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

            /// <summary>
            /// For example, with foreground [a, b] and speculative [c], where b is already cached:
            /// foregroundMasters becomes {a, b}, a is stamped and queued in lane 0, and c is
            /// stamped and queued in lane 3.
            /// </summary>
            public override Unit Invoke(FSharpList<string> foreground, FSharpList<string> speculative)
            {
                // The set is cleared and then refilled, so after the call it holds only this
                // call's foreground ids and drops any earlier ones.
                foregroundMasters.Clear();
                foreach (string artifactId in foreground)
                {
                    // The dictionary works as a set, and the byte value 0 is only a placeholder.
                    // TryAdd ignores a repeated id.
                    foregroundMasters.TryAdd(artifactId, 0);
                }

                // Foreground ids are added to foregroundMasters whether or not they are cached,
                // but only the uncached ones get a timestamp and a build.
                foreach (string artifactId in foreground)
                {
                    if (!IsArtifactCached(catalog, cacheRoot, artifactId))
                    {
                        // lastRequested is written only for ids that are actually queued, so a
                        // cached artifact keeps its old request time.
                        lastRequested[artifactId] = DateTime.UtcNow;
                        EnqueueBuild(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 0);
                    }
                }

                // Speculative ids are queued after every foreground id from the same call, and
                // into lane 3 instead of lane 0.
                foreach (string artifactId in speculative)
                {
                    if (!IsArtifactCached(catalog, cacheRoot, artifactId))
                    {
                        lastRequested[artifactId] = DateTime.UtcNow;
                        EnqueueBuild(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, 3);
                    }
                }

                // Returns F# unit.
                return null;
            }
        }

        internal static class IncrementByOne
        {
            /// <summary>
            /// Its (key, current) shape fits a ConcurrentDictionary.AddOrUpdate update callback.
            /// The key is ignored, so a count of 2 becomes 3.
            /// </summary>
            internal static int Invoke(string key, int n)
            {
                return n + 1;
            }
        }

        [Serializable]
        internal sealed partial class PinTableClosure : FSharpFunc<FSharpList<string>, Unit>
        {
            public ConcurrentDictionary<string, int> pinTable;

            internal PinTableClosure(ConcurrentDictionary<string, int> pinTable)
            {
                this.pinTable = pinTable;
            }
        }

        [Serializable]
        internal sealed class PinReleaser : FSharpFunc<FSharpList<string>, Unit>
        {
            public ConcurrentDictionary<string, int> pinTable;

            internal PinReleaser(ConcurrentDictionary<string, int> pinTable)
            {
                this.pinTable = pinTable;
            }

            /// <summary>
            /// Drops one pin per listed id. An id listed twice is decremented twice, and ids
            /// missing from the table are skipped. For example, pins {a:2, b:1} released with [a,
            /// b, c] leave {a:1}.
            /// </summary>
            public override Unit Invoke(FSharpList<string> ids)
            {
                foreach (string id in ids)
                {
                    int count;
                    if (pinTable.TryGetValue(id, out count))
                    {
                        // A count of 1 or less removes the entry instead of storing 0, so an id
                        // that is absent from the table means it has no pins.
                        if (count <= 1)
                        {
                            pinTable.TryRemove(id, out _);
                        }
                        else
                        {
                            pinTable[id] = count - 1;
                        }
                    }
                }

                return null;
            }
        }

        internal sealed class TileByteAccumulator
        {
            public int tileBytes;

            public TileByteAccumulator(int tileBytes)
            {
                this.tileBytes = tileBytes;
            }

            /// <summary>
            /// Adds this tile's size to the running total for the key. The int is widened to long,
            /// so a total of 1,048,576 plus a 65,536-byte tile gives 1,114,112, and the total can
            /// grow past int range.
            /// </summary>
            internal long Invoke(string key, long n)
            {
                return n + tileBytes;
            }
        }

        [Serializable]
        internal sealed class LastAccessOrModifiedTime : OptimizedClosures.FSharpFunc<string, DateTime, DateTime>
        {
            public ConcurrentDictionary<string, DateTime> lastAccess;

            internal LastAccessOrModifiedTime(ConcurrentDictionary<string, DateTime> lastAccess)
            {
                this.lastAccess = lastAccess;
            }

            /// <summary>
            /// Picks the time used to rank an artifact. An access recorded in lastAccess wins, and
            /// the mtime argument is used only when no access was recorded for the id.
            /// </summary>
            public override DateTime Invoke(string id, DateTime mtime)
            {
                DateTime accessed;
                if (lastAccess.TryGetValue(id, out accessed))
                {
                    return accessed;
                }
                return mtime;
            }
        }

        [Serializable]
        internal sealed class ForgetArtifactRecords : FSharpFunc<string, Unit>
        {
            public ConcurrentDictionary<string, DateTime> lastAccess;
            public ConcurrentDictionary<string, long> pyramidSizes;

            internal ForgetArtifactRecords(ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes)
            {
                this.lastAccess = lastAccess;
                this.pyramidSizes = pyramidSizes;
            }

            /// <summary>
            /// Removes the id from both bookkeeping tables. TryRemove does nothing for a missing
            /// key, so calling this twice, or for an id that was never recorded, is harmless.
            /// </summary>
            public override Unit Invoke(string id)
            {
                lastAccess.TryRemove(id, out _);
                pyramidSizes.TryRemove(id, out _);
                return null;
            }
        }

        [Serializable]
        internal sealed partial class DriveEvictionClosure : OptimizedClosures.FSharpFunc<string, int, Unit>
        {
            public ILogger logger;
            public FSharpRef<string> cacheRoot;
            public FSharpRef<long> cacheByteCap;
            public FSharpRef<long> cacheEvictHeadroomBytes;
            public ConcurrentDictionary<string, DateTime> inFlight;
            public ConcurrentDictionary<string, int> pinTable;
            public object evictGate;
            public ConcurrentDictionary<string, DateTime> lastAccess;
            public ConcurrentDictionary<string, long> pyramidSizes;
            public FSharpRef<long> cacheBytes;
            public FSharpRef<EvictionSummary> lastEviction;
            public object evictionGate;
            public FSharpRef<long> driveMinFreeBytes;
            public FSharpRef<long> driveEvictTargetBytes;
            /// <summary>
            /// Unlike the FSharpRef fields, this TimeSpan is copied when the closure is built, so
            /// later changes to the value it came from are not seen here.
            /// </summary>
            public TimeSpan driveCheckInterval;
            public object driveReserveGate;
            public FSharpRef<DateTime> lastDriveCheckUtc;

            internal DriveEvictionClosure(ILogger logger, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<long> driveMinFreeBytes, FSharpRef<long> driveEvictTargetBytes, TimeSpan driveCheckInterval, object driveReserveGate, FSharpRef<DateTime> lastDriveCheckUtc)
            {
                this.logger = logger;
                this.cacheRoot = cacheRoot;
                this.cacheByteCap = cacheByteCap;
                this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
                this.inFlight = inFlight;
                this.pinTable = pinTable;
                this.evictGate = evictGate;
                this.lastAccess = lastAccess;
                this.pyramidSizes = pyramidSizes;
                this.cacheBytes = cacheBytes;
                this.lastEviction = lastEviction;
                this.evictionGate = evictionGate;
                this.driveMinFreeBytes = driveMinFreeBytes;
                this.driveEvictTargetBytes = driveEvictTargetBytes;
                this.driveCheckInterval = driveCheckInterval;
                this.driveReserveGate = driveReserveGate;
                this.lastDriveCheckUtc = lastDriveCheckUtc;
            }
        }

        [Serializable]
        internal sealed class FreshnessFourthSetter : OptimizedClosures.FSharpFunc<FreshnessTiming, long, FreshnessTiming>
        {
            internal FreshnessFourthSetter()
            {
            }

            /// <summary>
            /// Returns a new FreshnessTiming that matches t except that the fourth field (crp) is
            /// set to v. t itself is not changed.
            /// </summary>
            public override FreshnessTiming Invoke(FreshnessTiming t, long v)
            {
                return new FreshnessTiming(t.crm, t.crn, t.cro, v, t.crq, t.crr, t.crs);
            }

            /// <summary>
            /// The setter has no state, so one shared instance is enough for every caller.
            /// </summary>
            internal static readonly FreshnessFourthSetter Instance = new FreshnessFourthSetter();
        }

        [Serializable]
        internal sealed class CalibrationTileBuilder : OptimizedClosures.FSharpFunc<int, int, double[]>
        {
            public FSharpRef<string> cacheRoot;
            public string artifactId;
            public CalibrationSpec spec;
            public int w;
            public int h;
            public int lightTs;
            public SampleFormat lightFmt;
            public FSharpOption<Tuple<string, int>> biasM;
            public FSharpOption<Tuple<string, int>> darkM;
            public FSharpOption<Tuple<string, int>> flatM;
            public FSharpRef<long> readMs;
            public FSharpRef<long> composeMs;

            internal CalibrationTileBuilder(FSharpRef<string> cacheRoot, string artifactId, CalibrationSpec spec, int w, int h, int lightTs, SampleFormat lightFmt, FSharpOption<Tuple<string, int>> biasM, FSharpOption<Tuple<string, int>> darkM, FSharpOption<Tuple<string, int>> flatM, FSharpRef<long> readMs, FSharpRef<long> composeMs)
            {
                this.cacheRoot = cacheRoot;
                this.artifactId = artifactId;
                this.spec = spec;
                this.w = w;
                this.h = h;
                this.lightTs = lightTs;
                this.lightFmt = lightFmt;
                this.biasM = biasM;
                this.darkM = darkM;
                this.flatM = flatM;
                this.readMs = readMs;
                this.composeMs = composeMs;
            }

            /// <summary>
            /// Returns calibrated samples for tile (tx, ty). Tiles on the right or bottom edge are
            /// clipped: with w = 1000 and lightTs = 256, tx = 3 gives x0 = 768 and tileW = min(256,
            /// 232) = 232.
            /// </summary>
            public override double[] Invoke(int tx, int ty)
            {
                int x0 = tx * lightTs;
                int y0 = ty * lightTs;
                int tileW = Math.Min(lightTs, w - x0);
                int tileH = Math.Min(lightTs, h - y0);
                // The tile's pixel count bounds the compose step, so edge tiles are processed at
                // their clipped size. A full tile of 256 × 256 has 65,536 pixels.
                int pixelCount = tileW * tileH;

                Stopwatch readClock = Stopwatch.StartNew();
                // The light tile and the three master tiles are read with the same origin and
                // clipped size, so their samples line up pixel for pixel.
                double[] light = ReadArtifactTile(cacheRoot, artifactId, lightTs, lightFmt, w, h, x0, y0, tileW, tileH);
                FSharpOption<double[]> bias = ReadMasterTile(w, h, tileW, tileH, x0, y0, cacheRoot, biasM);
                FSharpOption<double[]> dark = ReadMasterTile(w, h, tileW, tileH, x0, y0, cacheRoot, darkM);
                FSharpOption<double[]> flat = ReadMasterTile(w, h, tileW, tileH, x0, y0, cacheRoot, flatM);
                readClock.Stop();
                // The read time is added to a shared cell, so readMs sums over every tile this
                // builder produces. ElapsedMilliseconds counts whole milliseconds, so a read
                // shorter than 1 ms adds 0.
                readMs.contents = readMs.contents + readClock.ElapsedMilliseconds;

                Stopwatch composeClock = Stopwatch.StartNew();
                // Calibration is written into the light array itself, so the array returned below
                // holds the calibrated tile and no second buffer is allocated.
                Calibration.composeCalibratedInPlace(spec.cri, bias, dark, spec.crj, flat, spec.crk, spec.crl, light, pixelCount);
                composeClock.Stop();
                // The compose time is summed across tiles in the same way as readMs.
                composeMs.contents = composeMs.contents + composeClock.ElapsedMilliseconds;
                return light;
            }
        }

        [Serializable]
        internal sealed class FreshnessFifthSetter : OptimizedClosures.FSharpFunc<FreshnessTiming, long, FreshnessTiming>
        {
            internal FreshnessFifthSetter()
            {
            }

            /// <summary>
            /// Returns a copy of t in which only the fifth field (crq) is set to v.
            /// </summary>
            public override FreshnessTiming Invoke(FreshnessTiming t, long v)
            {
                return new FreshnessTiming(t.crm, t.crn, t.cro, t.crp, v, t.crr, t.crs);
            }

            internal static readonly FreshnessFifthSetter Instance = new FreshnessFifthSetter();
        }

        [Serializable]
        internal sealed class FreshnessSixthSetter : OptimizedClosures.FSharpFunc<FreshnessTiming, long, FreshnessTiming>
        {
            internal FreshnessSixthSetter()
            {
            }

            /// <summary>
            /// Returns a copy of t in which only the sixth field (crr) is set to v.
            /// </summary>
            public override FreshnessTiming Invoke(FreshnessTiming t, long v)
            {
                return new FreshnessTiming(t.crm, t.crn, t.cro, t.crp, t.crq, v, t.crs);
            }

            internal static readonly FreshnessSixthSetter Instance = new FreshnessSixthSetter();
        }

        [Serializable]
        internal sealed class FreshnessSeventhSetter : OptimizedClosures.FSharpFunc<FreshnessTiming, long, FreshnessTiming>
        {
            internal FreshnessSeventhSetter()
            {
            }

            /// <summary>
            /// Returns a copy of t in which only the seventh field (crs) is set to v.
            /// </summary>
            public override FreshnessTiming Invoke(FreshnessTiming t, long v)
            {
                return new FreshnessTiming(t.crm, t.crn, t.cro, t.crp, t.crq, t.crr, v);
            }

            internal static readonly FreshnessSeventhSetter Instance = new FreshnessSeventhSetter();
        }

        [Serializable]
        internal sealed partial class ArtifactCompletionHandler : OptimizedClosures.FSharpFunc<string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, bool, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>
        {
            /// <summary>
            /// The handler carries the same cache, lane and eviction state as the build and
            /// prefetch closures, plus the catalog, thumbnail root, governor and star callbacks.
            /// Its curried type takes five arguments and returns a function of a bool and two
            /// doubles.
            /// </summary>
            public ILogger logger;
            public ComputeGovernor governor;
            public Catalog catalog;
            public string thumbRoot;
            public FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;
            public FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams;
            public FSharpRef<string> cacheRoot;
            public FSharpRef<long> cacheByteCap;
            public FSharpRef<long> cacheEvictHeadroomBytes;
            public ConcurrentDictionary<string, DateTime> inFlight;
            public ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions;
            public ConcurrentDictionary<string, string> lastBuildFailure;
            public ConcurrentDictionary<string, byte> finalizeInFlight;
            public DetectionEvent[] detRing;
            public FSharpRef<int> detRingCount;
            public FSharpRef<int> detRingNext;
            public object detRingGate;
            public ConcurrentDictionary<string, int> pinTable;
            public object evictGate;
            public ConcurrentDictionary<string, DateTime> lastRequested;
            public ConcurrentDictionary<string, DateTime> lastAccess;
            public ConcurrentDictionary<string, long> pyramidSizes;
            public FSharpRef<long> cacheBytes;
            public ConcurrentStack<BuildItem>[] lanes;
            public SemaphoreSlim pending;
            public ConcurrentDictionary<string, byte> foregroundMasters;
            public FSharpRef<EvictionSummary> lastEviction;
            public object evictionGate;
            public FSharpRef<int> workGen;
        }
    }
}
