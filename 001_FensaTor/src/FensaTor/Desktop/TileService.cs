using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>Queue depths of the tile service at one moment (GET /compute-stats).</summary>
[Serializable]
public sealed class QueueSnapshot<TBusy, TQueued, TFinalize, TLanes, TMetrics>
{
    public TBusy ComputeBusy { get; }
    public TQueued ComputeQueued { get; }
    public TFinalize FinalizeInFlight { get; }
    public TLanes LanesQueued { get; }
    public TMetrics MetricsInFlight { get; }

    public QueueSnapshot(TBusy computeBusy, TQueued computeQueued, TFinalize finalizeInFlight, TLanes lanesQueued, TMetrics metricsInFlight)
    {
        ComputeBusy = computeBusy;
        ComputeQueued = computeQueued;
        FinalizeInFlight = finalizeInFlight;
        LanesQueued = lanesQueued;
        MetricsInFlight = metricsInFlight;
    }
}

namespace FensaTor.Desktop
{
    /// <summary>
    /// Result of a tile lookup: the cached bytes, not known, or queued for building.
    /// </summary>
    [Serializable]
    public abstract class TileResult
    {
        public sealed class Ready : TileResult
        {
            public byte[] Item { get; }
            internal Ready(byte[] item) { Item = item; }
        }

        private sealed class Case : TileResult { }

        public static TileResult NotFound { get; } = new Case();

        /// <summary>The tile is not cached yet; a build has been queued.</summary>
        public static TileResult Pending { get; } = new Case();

        public static TileResult NewReady(byte[] item) => new Ready(item);
    }

    /// <summary>One queued build: the artifact, the lane it was pushed on and the work generation.</summary>
    [Serializable]
    public sealed class BuildItem
    {
        internal readonly string itemArtifactId;
        internal readonly int itemLane;
        internal readonly int itemGen;

        public BuildItem(string itemArtifactId, int itemLane, int itemGen)
        {
            this.itemArtifactId = itemArtifactId;
            this.itemLane = itemLane;
            this.itemGen = itemGen;
        }
    }

    /// <summary>A build item handed from the lane dispatcher to a compute worker.</summary>
    [Serializable]
    public sealed class FileJob
    {
        internal readonly BuildItem Item;
        internal readonly DateTime QueuedAt;

        public FileJob(BuildItem item, DateTime queuedAt)
        {
            Item = item;
            QueuedAt = queuedAt;
        }
    }

    /// <summary>Milliseconds spent in each step of one build.</summary>
    public sealed class BuildTiming
    {
        public long DecodeMs;
        public long TileMs;
        public long WriteMs;
        public long DetectMs;
    }

    /// <summary>
    /// Outcome of a freshness check: mode ("raw" or "calibrated"), calibration signature, whether
    /// a build ran, and four timings (decode, tile, write, detect ms).
    /// </summary>
    [Serializable]
    public sealed class FreshnessTiming
    {
        internal readonly string crm;
        internal readonly string crn;
        internal readonly bool cro;
        internal readonly long crp;
        internal readonly long crq;
        internal readonly long crr;
        internal readonly long crs;

        public FreshnessTiming(string crm, string crn, bool cro, long crp, long crq, long crr, long crs)
        {
            this.crm = crm;
            this.crn = crn;
            this.cro = cro;
            this.crp = crp;
            this.crq = crq;
            this.crr = crr;
            this.crs = crs;
        }
    }

    /// <summary>The last eviction pass: when, files and bytes removed, bytes left in the cache.</summary>
    [Serializable]
    public sealed class EvictionSummary
    {
        internal readonly DateTime At;
        internal readonly int FilesRemoved;
        internal readonly long BytesFreed;
        internal readonly long BytesLeft;

        public EvictionSummary(DateTime at, int filesRemoved, long bytesFreed, long bytesLeft)
        {
            At = at;
            FilesRemoved = filesRemoved;
            BytesFreed = bytesFreed;
            BytesLeft = bytesLeft;
        }
    }

    /// <summary>
    /// The tile cache service: a record of functions over the shared state that
    /// TileServiceModule.create sets up.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TileService
    {
        /// <summary>Level-1 blob of an artifact (queues a build on a miss).</summary>
        public FSharpFunc<string, TileResult> TryGetOrDecode { get; }
        /// <summary>Completes when the artifact's tiles are in the cache (queues its build first if needed).</summary>
        public FSharpFunc<string, FSharpFunc<CancellationToken, Task<Unit>>> BuildArtifact { get; }
        public FSharpFunc<FSharpList<string>, Unit> UnpinTiles { get; }
        public FSharpFunc<long, Unit> ReleaseReservedBytes { get; }
        public FSharpFunc<string, long> GetCachedBytes { get; }
        public FSharpFunc<string, FSharpFunc<int, Unit>> RecordTileBytes { get; }
        /// <summary>Drops the cached tiles, thumbnail, level-1 blob and stars of each artifact id.</summary>
        public FSharpFunc<FSharpList<string>, Unit> csc { get; }
        /// <summary>Number of tile files in the cache.</summary>
        public FSharpFunc<Unit, int> csk { get; }
        /// <summary>Queue depths.</summary>
        public FSharpFunc<Unit, QueueSnapshot<int, int, int, int, int>> csl { get; }
        /// <summary>Stops the lane dispatcher and the compute workers.</summary>
        public FSharpFunc<Unit, Unit> Dispose { get; }
        /// <summary>The folder of the cached tile pyramids (cacheRoot/tiles, following a relocation).</summary>
        public FSharpFunc<Unit, string> CacheDir { get; init; }
        /// <summary>The folder of thumbnails, level-1 blobs and star sidecars.</summary>
        public FSharpFunc<Unit, string> ThumbRoot { get; init; }

        public TileService(FSharpFunc<string, TileResult> tryGetOrDecode, FSharpFunc<string, FSharpFunc<CancellationToken, Task<Unit>>> buildArtifact,
                           FSharpFunc<FSharpList<string>, Unit> unpinTiles,
                           FSharpFunc<long, Unit> releaseReservedBytes, FSharpFunc<string, long> getCachedBytes,
                           FSharpFunc<string, FSharpFunc<int, Unit>> recordTileBytes,
                           FSharpFunc<FSharpList<string>, Unit> csc, FSharpFunc<Unit, int> csk,
                           FSharpFunc<Unit, QueueSnapshot<int, int, int, int, int>> csl, FSharpFunc<Unit, Unit> dispose)
        {
            TryGetOrDecode = tryGetOrDecode;
            BuildArtifact = buildArtifact;
            UnpinTiles = unpinTiles;
            ReleaseReservedBytes = releaseReservedBytes;
            GetCachedBytes = getCachedBytes;
            RecordTileBytes = recordTileBytes;
            this.csc = csc;
            this.csk = csk;
            this.csl = csl;
            Dispose = dispose;
        }
    }
}
