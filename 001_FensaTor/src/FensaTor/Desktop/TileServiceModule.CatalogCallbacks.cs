/*
 * Wraps cache relocation and catalog updates as F# function objects, so F# code can call them as
 * curried functions. The relocator first compares normalised roots, then rejects overlapping runs
 * with a non-blocking semaphore check, and otherwise hands off to the core routine. Its result is
 * returned as an already-completed task. The catalog callbacks pass per-tile pixel statistics,
 * star summaries and tile sizes to the catalog's setters and drop the boolean each setter returns.
 * Star-parameter providers return either fixed defaults or values resolved from the catalog and
 * equipment store.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.FSharp.Core;
using Microsoft.Extensions.Logging;
using Unit = Microsoft.FSharp.Core.Unit;

namespace FensaTor.Desktop;

public static partial class TileServiceModule
{
    internal sealed partial class CacheRelocator : OptimizedClosures.FSharpFunc<string, string, IProgress<Tuple<string, long, long>>, CancellationToken, Task<FSharpResult<Unit, string>>>
    {
        /// <summary>
        /// All work runs on the calling thread before the task is returned, so an awaiting caller
        /// gets a finished task; progress and ct are only forwarded to the core routine.
        /// </summary>
        public override Task<FSharpResult<Unit, string>> Invoke(string mode, string newRoot, IProgress<Tuple<string, long, long>> progress, CancellationToken ct)
        {
            // The current root is read from the ref cell on every call, so a relocation that
            // changed cacheRoot.contents earlier is seen here.
            string oldRoot = cacheRoot.contents;
            string oldTiles = Path.Combine(oldRoot, "tiles");
            string newTiles = Path.Combine(newRoot, "tiles");
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Both paths are made absolute, stripped of trailing separators and compared ignoring
            // case. For example "C:\Cache\" and "c:\cache" both become "C:\Cache" apart from case,
            // so they count as equal and no files are touched.
            bool sameRoot = string.Equals(
                Path.GetFullPath(oldRoot).TrimEnd(separators),
                Path.GetFullPath(newRoot).TrimEnd(separators),
                StringComparison.OrdinalIgnoreCase);
            FSharpResult<Unit, string> result;
            if (sameRoot)
            {
                // When the roots match, the result is Ok with a null payload, which is how F# unit
                // appears in C#.
                result = FSharpResult<Unit, string>.NewOk(null);
            }
            else if (!migrationSlim.Wait(0))
            {
                // Wait(0) returns at once instead of blocking. A false result means the semaphore
                // count is already taken, so a second request gets this error rather than waiting
                // in a queue.
                result = FSharpResult<Unit, string>.NewError("A cache relocation is already in progress.");
            }
            else
            {
                // This branch runs only after Wait(0) succeeded, so the semaphore is already held
                // when it is passed in with the gates and shared cache state.
                result = RelocateCacheCore(logger, reloadGate, runGate, migrationSlim, evictGate, lastAccess, pyramidSizes, mode, newRoot, progress, ct, oldTiles, newTiles, cacheRoot, cacheBytes, busyCompute, null);
            }
            // Task.FromResult wraps a value that already exists; it adds no asynchrony.
            return Task.FromResult(result);
        }
    }

    /// <summary>
    /// Holds a catalog and sends each (id, stats, dims) call to its SetTileStats function.
    /// </summary>
    internal sealed class PixelStatsConsumer : OptimizedClosures.FSharpFunc<string, global::FensaTor.PreProcessing.Statistics.PixelStats, Tuple<int, int>, Unit>
    {
        public Catalog catalog;

        internal PixelStatsConsumer(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override Unit Invoke(string id, global::FensaTor.PreProcessing.Statistics.PixelStats stats, Tuple<int, int> dims)
        {
            // InvokeFast applies all three arguments to the curried setter in a single call. The
            // bool it returns is discarded, so the callback always returns unit.
            _ = FSharpFunc<string, global::FensaTor.PreProcessing.Statistics.PixelStats>.InvokeFast<Tuple<int, int>, bool>(catalog.SetTileStats, id, stats, dims);
            return null;
        }
    }

    /// <summary>
    /// Sends (id, summary, input, version) to the catalog's SetArtifactStars and discards its bool
    /// result.
    /// </summary>
    internal sealed class StarSummaryConsumer : OptimizedClosures.FSharpFunc<string, global::FensaTor.PreProcessing.Stars.StarSummary, string, string, Unit>
    {
        public Catalog catalog;

        internal StarSummaryConsumer(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override Unit Invoke(string id, global::FensaTor.PreProcessing.Stars.StarSummary summary, string input, string version)
        {
            _ = FSharpFunc<string, global::FensaTor.PreProcessing.Stars.StarSummary>.InvokeFast<string, string, bool>(catalog.SetArtifactStars, id, summary, input, version);
            return null;
        }
    }

    /// <summary>
    /// Sends (id, tileSize) to the catalog's SetTileSize and discards its bool result.
    /// </summary>
    internal sealed class TileSizeConsumer : OptimizedClosures.FSharpFunc<string, int, Unit>
    {
        public Catalog catalog;

        internal TileSizeConsumer(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override Unit Invoke(string id, int tileSize)
        {
            _ = FSharpFunc<string, int>.InvokeFast<bool>(catalog.SetTileSize, id, tileSize);
            return null;
        }
    }

    /// <summary>
    /// Ignores artifactId and returns the same default candidate and acceptance pair for every
    /// artifact.
    /// </summary>
    internal sealed class DefaultStarParamsProvider : FSharpFunc<string, Tuple<global::FensaTor.PreProcessing.Stars.CandidateParams, global::FensaTor.PreProcessing.Stars.AcceptanceParams>>
    {
        internal DefaultStarParamsProvider()
        {
        }

        public override Tuple<global::FensaTor.PreProcessing.Stars.CandidateParams, global::FensaTor.PreProcessing.Stars.AcceptanceParams> Invoke(string artifactId)
        {
            return new Tuple<global::FensaTor.PreProcessing.Stars.CandidateParams, global::FensaTor.PreProcessing.Stars.AcceptanceParams>(
                global::FensaTor.PreProcessing.Stars.defaultCandidateParams,
                global::FensaTor.PreProcessing.Stars.defaultAcceptance);
        }

        /// <summary>
        /// One shared instance is enough because the provider has no fields.
        /// </summary>
        internal static readonly DefaultStarParamsProvider Instance = new DefaultStarParamsProvider();
    }

    /// <summary>
    /// Accepts every BuildEvent and returns unit without acting on it.
    /// </summary>
    internal sealed class BuildEventSink : FSharpFunc<BuildEvent, Unit>
    {
        internal BuildEventSink()
        {
        }

        public override Unit Invoke(BuildEvent buildEvent)
        {
            return null;
        }

        internal static readonly BuildEventSink Instance = new BuildEventSink();
    }

    /// <summary>
    /// Forwards to SetTileStats the same way PixelStatsConsumer does.
    /// </summary>
    internal sealed class PixelStatsValidator : OptimizedClosures.FSharpFunc<string, global::FensaTor.PreProcessing.Statistics.PixelStats, Tuple<int, int>, Unit>
    {
        public Catalog catalog;

        internal PixelStatsValidator(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override Unit Invoke(string id, global::FensaTor.PreProcessing.Statistics.PixelStats stats, Tuple<int, int> dims)
        {
            _ = FSharpFunc<string, global::FensaTor.PreProcessing.Statistics.PixelStats>.InvokeFast<Tuple<int, int>, bool>(catalog.SetTileStats, id, stats, dims);
            return null;
        }
    }

    /// <summary>
    /// Forwards to SetArtifactStars the same way StarSummaryConsumer does.
    /// </summary>
    internal sealed class StarSummaryValidator : OptimizedClosures.FSharpFunc<string, global::FensaTor.PreProcessing.Stars.StarSummary, string, string, Unit>
    {
        public Catalog catalog;

        internal StarSummaryValidator(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override Unit Invoke(string id, global::FensaTor.PreProcessing.Stars.StarSummary summary, string input, string version)
        {
            _ = FSharpFunc<string, global::FensaTor.PreProcessing.Stars.StarSummary>.InvokeFast<string, string, bool>(catalog.SetArtifactStars, id, summary, input, version);
            return null;
        }
    }

    /// <summary>
    /// Forwards to SetTileSize the same way TileSizeConsumer does.
    /// </summary>
    internal sealed class TileSizeValidator : OptimizedClosures.FSharpFunc<string, int, Unit>
    {
        public Catalog catalog;

        internal TileSizeValidator(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override Unit Invoke(string id, int tileSize)
        {
            _ = FSharpFunc<string, int>.InvokeFast<bool>(catalog.SetTileSize, id, tileSize);
            return null;
        }
    }

    /// <summary>
    /// Unlike DefaultStarParamsProvider, it resolves parameters for each artifact using the
    /// captured catalog and equipment store.
    /// </summary>
    internal sealed class StarParamsResolver : FSharpFunc<string, Tuple<global::FensaTor.PreProcessing.Stars.CandidateParams, global::FensaTor.PreProcessing.Stars.AcceptanceParams>>
    {
        public Catalog catalog;
        public EquipmentStore equipment;

        internal StarParamsResolver(Catalog catalog, EquipmentStore equipment)
        {
            this.catalog = catalog;
            this.equipment = equipment;
        }

        public override Tuple<global::FensaTor.PreProcessing.Stars.CandidateParams, global::FensaTor.PreProcessing.Stars.AcceptanceParams> Invoke(string artifactId)
        {
            // All the work is done by starParamResolver; this class only supplies the two captured
            // values along with the id.
            return starParamResolver(catalog, equipment, artifactId);
        }
    }

    /// <summary>
    /// The explicit values 0 to 3 fix each lane's numeric value.
    /// </summary>
    internal enum BuildLane
    {
        Foreground = 0,
        Thumbnail = 1,
        Prefetch = 2,
        Warm = 3,
    }

    /// <summary>
    /// Holds a capacity, an available count, a lock object and a semaphore as plain fields, with no
    /// methods of its own to keep them consistent.
    /// </summary>
    internal class MemoryBudget
    {
        internal long capacity;
        internal object gate;
        internal SemaphoreSlim released;
        internal long available;
    }
}
