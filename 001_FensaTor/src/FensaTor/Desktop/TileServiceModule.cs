/*
 * Closures for building and finishing one artifact's tile pyramid and for keeping its cache
 * bookkeeping. The pyramid writers take a deferred level-3 sample buffer and build levels 3 and 2
 * from it. Each level's call also returns a thunk for the next, smaller buffer, which feeds the
 * next level and finally a single level-1 file. ArtifactFinalizer writes the level-4 tiles,
 * finalizes pixel statistics, runs star detection for light frames and then clears the
 * decoded-image ref. Across these classes, counters, the cache root and the size and access
 * dictionaries are held in shared refs or concurrent dictionaries, so every closure sees the same
 * values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;
using static FensaTor.Desktop.StackService;

namespace FensaTor.Desktop;

public static partial class TileServiceModule
{
    /// <summary>
    /// Works on double samples; the float32 writer follows the same three-step order. Each level's
    /// input comes from the previous level's next-buffer thunk, so the steps cannot be reordered.
    /// </summary>
    internal sealed class Float64PyramidWriter : FSharpFunc<Unit, Unit>
    {
        public ConcurrentDictionary<string, long> pyramidSizes;
        /// <summary>
        /// Held as a ref, so the cache root is read when tiles are written, not when the closure is
        /// built.
        /// </summary>
        public FSharpRef<string> cacheRoot;
        public string artifactId;
        /// <summary>
        /// Shared counters, passed by ref into writeLevelTiles and writeTileFile, so writes from
        /// several closures add to the same totals.
        /// </summary>
        public FSharpRef<int> tilesWritten;
        public BuildTiming timing;
        public int width;
        public int height;
        public FSharpRef<long> written;
        public string l1Path;
        /// <summary>
        /// Deferred producer of the level-3 input; it is invoked once per Invoke, so the buffer
        /// exists only while this closure runs.
        /// </summary>
        public FSharpFunc<Unit, double[]> l3thunk;

        internal Float64PyramidWriter(ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<string> cacheRoot,
                                      string artifactId, FSharpRef<int> tilesWritten, BuildTiming timing,
                                      int width, int height, FSharpRef<long> written, string l1Path,
                                      FSharpFunc<Unit, double[]> l3thunk)
        {
            this.pyramidSizes = pyramidSizes;
            this.cacheRoot = cacheRoot;
            this.artifactId = artifactId;
            this.tilesWritten = tilesWritten;
            this.timing = timing;
            this.width = width;
            this.height = height;
            this.written = written;
            this.l1Path = l1Path;
            this.l3thunk = l3thunk;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            // Level 3 is half the full size, using integer division: for 1001x801 it is 500x400.
            // The returned nextHalf thunk yields the downsampled buffer for the next level.
            var (halfTiles, nextHalf) = Tiling.generateLevelWithNextBufF64With(
                CompressionLevel.Fastest, l3thunk.Invoke(null), width / 2, height / 2,
                Uint16F64Encoder.Instance, CatalogTileSize);
            writeLevelTiles(pyramidSizes, artifactId, timing, cacheRoot, tilesWritten, written, 3, halfTiles);

            // Level 2 uses width/4 and height/4; for 1001x801 that is 250x200, the same as halving
            // 500x400. The two ways of computing it always agree under integer division.
            var (quarterTiles, nextQuarter) = Tiling.generateLevelWithNextBufF64With(
                CompressionLevel.Fastest, nextHalf.Invoke(null), width / 4, height / 4,
                Uint16F64Packer.Instance, CatalogTileSize);
            writeLevelTiles(pyramidSizes, artifactId, timing, cacheRoot, tilesWritten, written, 2, quarterTiles);

            // Level 1 is stored as one Brotli-compressed file of 16-bit samples rather than as
            // tiles. An existing file is kept, and then nextQuarter is never invoked.
            if (!File.Exists(l1Path))
            {
                writeTileFile(timing, tilesWritten, l1Path,
                    Tiling.compressBrotliWith(CompressionLevel.Fastest,
                        Tiling.toUint16Bytes(nextQuarter.Invoke(null))));
            }
            // F# unit is represented as null.
            return null;
        }
    }

    /// <summary>
    /// Defers building the level-0 bytes until invoked. The level-3 buffer is passed with its half
    /// dimensions as the source size and the full dimensions as the target size.
    /// </summary>
    internal sealed class Level0Builder : FSharpFunc<Unit, byte[]>
    {
        public BuildTiming timing;
        public int width;
        public int height;
        public FSharpFunc<Unit, float[]> l3thunk;

        internal Level0Builder(BuildTiming timing, int width, int height, FSharpFunc<Unit, float[]> l3thunk)
        {
            this.timing = timing;
            this.width = width;
            this.height = height;
            this.l3thunk = l3thunk;
        }

        public override byte[] Invoke(Unit unitVar0) =>
            buildL0FromL3F32(timing, l3thunk.Invoke(null), width / 2, height / 2, width, height);
    }

    /// <summary>
    /// Stateless singleton converting float samples to 16-bit bytes; the float32 writer passes it
    /// for level 3.
    /// </summary>
    internal sealed class Uint16F32Encoder : FSharpFunc<float[], byte[]>
    {
        internal static readonly Uint16F32Encoder Instance = new Uint16F32Encoder();

        internal Uint16F32Encoder()
        {
        }

        public override byte[] Invoke(float[] samples) => Tiling.toUint16BytesF32(samples);
    }

    /// <summary>
    /// Same conversion as Uint16F32Encoder; the float32 writer passes this one for level 2.
    /// </summary>
    internal sealed class Uint16F32Packer : FSharpFunc<float[], byte[]>
    {
        internal static readonly Uint16F32Packer Instance = new Uint16F32Packer();

        internal Uint16F32Packer()
        {
        }

        public override byte[] Invoke(float[] samples) => Tiling.toUint16BytesF32(samples);
    }

    internal sealed class Float32PyramidWriter : FSharpFunc<Unit, Unit>
    {
        public ConcurrentDictionary<string, long> pyramidSizes;
        public FSharpRef<string> cacheRoot;
        public string artifactId;
        public FSharpRef<int> tilesWritten;
        public BuildTiming timing;
        public int width;
        public int height;
        public FSharpRef<long> written;
        public string l1Path;
        public FSharpFunc<Unit, float[]> l3thunk;

        internal Float32PyramidWriter(ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<string> cacheRoot,
                                      string artifactId, FSharpRef<int> tilesWritten, BuildTiming timing,
                                      int width, int height, FSharpRef<long> written, string l1Path,
                                      FSharpFunc<Unit, float[]> l3thunk)
        {
            this.pyramidSizes = pyramidSizes;
            this.cacheRoot = cacheRoot;
            this.artifactId = artifactId;
            this.tilesWritten = tilesWritten;
            this.timing = timing;
            this.width = width;
            this.height = height;
            this.written = written;
            this.l1Path = l1Path;
            this.l3thunk = l3thunk;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            // Same size arithmetic as the double version: level 3 at width/2 by height/2, with
            // nextHalf feeding the quarter level.
            var (halfTiles, nextHalf) = Tiling.generateLevelWithNextBufF32With(
                CompressionLevel.Fastest, l3thunk.Invoke(null), width / 2, height / 2,
                Uint16F32Encoder.Instance, CatalogTileSize);
            writeLevelTiles(pyramidSizes, artifactId, timing, cacheRoot, tilesWritten, written, 3, halfTiles);

            var (quarterTiles, nextQuarter) = Tiling.generateLevelWithNextBufF32With(
                CompressionLevel.Fastest, nextHalf.Invoke(null), width / 4, height / 4,
                Uint16F32Packer.Instance, CatalogTileSize);
            writeLevelTiles(pyramidSizes, artifactId, timing, cacheRoot, tilesWritten, written, 2, quarterTiles);

            // The level-1 file is written only when absent, in which case nextQuarter is not
            // evaluated.
            if (!File.Exists(l1Path))
            {
                writeTileFile(timing, tilesWritten, l1Path,
                    Tiling.compressBrotliWith(CompressionLevel.Fastest,
                        Tiling.toUint16BytesF32(nextQuarter.Invoke(null))));
            }
            return null;
        }
    }

    /// <summary>
    /// Wraps computeDetect in a closure so that timed can measure it. The returned pair is reported
    /// as candidate and accepted star counts.
    /// </summary>
    internal sealed class StarDetectionJob : FSharpFunc<Unit, Tuple<int, int>>
    {
        public string thumbRoot;
        public FSharpFunc<string, FSharpFunc<Stars.StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;
        public FSharpFunc<string, Tuple<Stars.CandidateParams, Stars.AcceptanceParams>> resolveStarParams;
        /// <summary>
        /// Ring of detection events together with its lock object and its count and next-index
        /// refs. These are passed unchanged to computeDetect, so every job given the same refs
        /// writes into the same ring.
        /// </summary>
        public DetectionEvent[] detRing;
        public object detRingGate;
        public FSharpRef<int> detRingCount;
        public FSharpRef<int> detRingNext;
        public string artifactId;
        public int width;
        public SampleFormat sfmt;
        public ReadOnlyMemory<byte> pixelBytes;
        public int height;
        /// <summary>
        /// Noise estimate supplied by the caller, so detection does not have to recompute
        /// statistics.
        /// </summary>
        public double medianAbsDeviation;

        internal StarDetectionJob(string thumbRoot,
                                  FSharpFunc<string, FSharpFunc<Stars.StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
                                  FSharpFunc<string, Tuple<Stars.CandidateParams, Stars.AcceptanceParams>> resolveStarParams,
                                  DetectionEvent[] detRing, object detRingGate,
                                  FSharpRef<int> detRingCount, FSharpRef<int> detRingNext,
                                  string artifactId, int width, SampleFormat sfmt,
                                  ReadOnlyMemory<byte> pixelBytes, int height, double medianAbsDeviation)
        {
            this.thumbRoot = thumbRoot;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.detRing = detRing;
            this.detRingGate = detRingGate;
            this.detRingCount = detRingCount;
            this.detRingNext = detRingNext;
            this.artifactId = artifactId;
            this.width = width;
            this.sfmt = sfmt;
            this.pixelBytes = pixelBytes;
            this.height = height;
            this.medianAbsDeviation = medianAbsDeviation;
        }

        public override Tuple<int, int> Invoke(Unit unitVar0) =>
            computeDetect(thumbRoot, onStars, resolveStarParams, detRing, detRingGate, detRingCount, detRingNext,
                          artifactId, pixelBytes, width, height, sfmt, medianAbsDeviation);
    }

    /// <summary>
    /// Finishes one artifact in a fixed order: level-4 tiles, then statistics, then optional star
    /// detection, then release of the decoded buffer.
    /// </summary>
    internal sealed class ArtifactFinalizer : FSharpFunc<Unit, Unit>
    {
        public ILogger logger;
        public string thumbRoot;
        public FSharpFunc<string, FSharpFunc<Statistics.PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats;
        public FSharpFunc<string, FSharpFunc<Stars.StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;
        public FSharpFunc<string, Tuple<Stars.CandidateParams, Stars.AcceptanceParams>> resolveStarParams;
        public DetectionEvent[] detRing;
        public object detRingGate;
        public ConcurrentDictionary<string, long> pyramidSizes;
        public FSharpRef<string> cacheRoot;
        public FSharpRef<int> detRingCount;
        public FSharpRef<int> detRingNext;
        public string artifactId;
        public FSharpRef<int> tilesWritten;
        public BuildTiming timing;
        /// <summary>
        /// Holds the decoded pixel tuple; Invoke resets it to None as its last step.
        /// </summary>
        public FSharpRef<FSharpOption<Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>>> decoded;
        public int width;
        public SampleFormat sfmt;
        public ReadOnlyMemory<byte> pixelBytes;
        public int height;
        public FSharpRef<long> written;
        public FSharpOption<ArtifactRecord> recordOpt;
        /// <summary>
        /// When true, statistics are still finalized, but the onStats callback is skipped.
        /// </summary>
        public bool statsAlready;
        /// <summary>
        /// Shared slot for the MAD value; Invoke fills it from the finalized statistics before
        /// detection reads it.
        /// </summary>
        public FSharpRef<FSharpOption<double>> madForStars;
        public Statistics.StatsAccumulator acc;
        /// <summary>
        /// Read through the ref when Invoke runs, so the level-4 tiles can be supplied after this
        /// closure is created.
        /// </summary>
        public FSharpRef<IEnumerable<Tuple<int, int, byte[]>>> l4tiles;

        internal ArtifactFinalizer(ILogger logger, string thumbRoot,
                                   FSharpFunc<string, FSharpFunc<Statistics.PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats,
                                   FSharpFunc<string, FSharpFunc<Stars.StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
                                   FSharpFunc<string, Tuple<Stars.CandidateParams, Stars.AcceptanceParams>> resolveStarParams,
                                   DetectionEvent[] detRing, object detRingGate,
                                   ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<string> cacheRoot,
                                   FSharpRef<int> detRingCount, FSharpRef<int> detRingNext,
                                   string artifactId, FSharpRef<int> tilesWritten, BuildTiming timing,
                                   FSharpRef<FSharpOption<Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>>> decoded,
                                   int width, SampleFormat sfmt, ReadOnlyMemory<byte> pixelBytes, int height,
                                   FSharpRef<long> written, FSharpOption<ArtifactRecord> recordOpt, bool statsAlready,
                                   FSharpRef<FSharpOption<double>> madForStars, Statistics.StatsAccumulator acc,
                                   FSharpRef<IEnumerable<Tuple<int, int, byte[]>>> l4tiles)
        {
            this.logger = logger;
            this.thumbRoot = thumbRoot;
            this.onStats = onStats;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.detRing = detRing;
            this.detRingGate = detRingGate;
            this.pyramidSizes = pyramidSizes;
            this.cacheRoot = cacheRoot;
            this.detRingCount = detRingCount;
            this.detRingNext = detRingNext;
            this.artifactId = artifactId;
            this.tilesWritten = tilesWritten;
            this.timing = timing;
            this.decoded = decoded;
            this.width = width;
            this.sfmt = sfmt;
            this.pixelBytes = pixelBytes;
            this.height = height;
            this.written = written;
            this.recordOpt = recordOpt;
            this.statsAlready = statsAlready;
            this.madForStars = madForStars;
            this.acc = acc;
            this.l4tiles = l4tiles;
        }

        public override Unit Invoke(Unit unitVar0)
        {
            // Level-4 tiles are written first. An exception here or in finalizeStats propagates,
            // so the later steps, including clearing decoded, do not run.
            writeLevelTiles(pyramidSizes, artifactId, timing, cacheRoot, tilesWritten, written, 4, l4tiles.contents);

            var stats = Statistics.finalizeStats(acc, sfmt);
            // Stored so the detection step below can reuse this MAD instead of scanning the pixels
            // again.
            madForStars.contents = FSharpOption<double>.Some(stats.MAD);

            // Errors from the stats consumer are swallowed so that star detection still runs.
            if (!statsAlready)
            {
                try
                {
                    // Passes the artifact id, the finalized statistics and the level-0 dimensions
                    // in a single curried call.
                    FSharpFunc<string, Statistics.PixelStats>.InvokeFast(
                        onStats, artifactId, stats, Decode.l0Dimensions(width, height));
                }
                catch (Exception)
                {
                    // a failing stats consumer must not stop the detection step
                }
            }

            // The comparison is ordinal and case-sensitive, so only a record whose bvd is exactly
            // "Light" triggers detection. With no record, detection is skipped.
            bool isLight = recordOpt != null && string.Equals(recordOpt.Value.bvd, "Light");
            if (isLight)
            {
                try
                {
                    FSharpOption<double> knownMad = madForStars.contents;
                    // If no MAD is stored, full statistics are computed over width*height samples
                    // and only their MAD is used.
                    double mad = knownMad != null
                        ? knownMad.Value
                        : Statistics.computeStats(pixelBytes, width * height, sfmt).MAD;
                    // timed returns the job's result together with the elapsed milliseconds, which
                    // are recorded in the build timing.
                    var (counts, ms) = timed(new StarDetectionJob(thumbRoot, onStars, resolveStarParams, detRing,
                        detRingGate, detRingCount, detRingNext, artifactId, width, sfmt, pixelBytes, height, mad));
                    timing.DetectMs = ms;
                    logger.LogDebug(
                        "Star detection (stage 1) stored for {ArtifactId}: {Candidates} candidates, {Accepted} accepted.",
                        artifactId, counts.Item1, counts.Item2);
                }
                catch (Exception ex)
                {
                    // A detection failure is logged with its exception and not rethrown, so
                    // decoded is still cleared below.
                    logger.LogWarning(ex, "Star detection failed for {ArtifactId}.", artifactId);
                }
            }

            // Drops the shared reference to the decoded pixels once both tiling and detection are
            // done with them.
            decoded.contents = null;
            return null;
        }
    }

    /// <summary>
    /// Reads the ref each time it runs, so the lower-level build can be assigned after this runner
    /// is created. If contents is still null, invoking it throws.
    /// </summary>
    internal sealed class LowerBuildRunner : FSharpFunc<Unit, Unit>
    {
        public FSharpRef<FSharpFunc<Unit, Unit>> buildLower;

        internal LowerBuildRunner(FSharpRef<FSharpFunc<Unit, Unit>> buildLower)
        {
            this.buildLower = buildLower;
        }

        public override Unit Invoke(Unit unitVar0) => buildLower.contents.Invoke(null);
    }

    /// <summary>
    /// Gives the time used to order cache entries: the recorded access time when one exists,
    /// otherwise the supplied file modification time. For example, an id with no recorded access
    /// and an mtime of 10:00 resolves to 10:00.
    /// </summary>
    internal sealed class LastAccessResolver : OptimizedClosures.FSharpFunc<string, DateTime, DateTime>
    {
        public ConcurrentDictionary<string, DateTime> lastAccess;

        internal LastAccessResolver(ConcurrentDictionary<string, DateTime> lastAccess)
        {
            this.lastAccess = lastAccess;
        }

        public override DateTime Invoke(string id, DateTime mtime) =>
            lastAccess.TryGetValue(id, out var accessed) ? accessed : mtime;
    }

    /// <summary>
    /// Removes an id from both the access and size dictionaries so that the two stay consistent.
    /// Ids missing from either dictionary are ignored.
    /// </summary>
    internal sealed class CacheEntryRemover : FSharpFunc<string, Unit>
    {
        public ConcurrentDictionary<string, DateTime> lastAccess;
        public ConcurrentDictionary<string, long> pyramidSizes;

        internal CacheEntryRemover(ConcurrentDictionary<string, DateTime> lastAccess,
                                   ConcurrentDictionary<string, long> pyramidSizes)
        {
            this.lastAccess = lastAccess;
            this.pyramidSizes = pyramidSizes;
        }

        public override Unit Invoke(string id)
        {
            lastAccess.TryRemove(id, out _);
            pyramidSizes.TryRemove(id, out _);
            return null;
        }
    }
}
