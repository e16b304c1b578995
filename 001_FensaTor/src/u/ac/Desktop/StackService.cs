/*
 * Static configuration and shared state for stacking work. It holds metadata describing the
 * normalization method, a pattern that reads row and column numbers from tile names, worker
 * counts, memory budgets with two decoded-tile caches sized from them, and a lock alongside
 * collections of surface results and tasks keyed by string.
 */
namespace u.ac.Desktop;

using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using static FensaTor.PreProcessing.LocalSurface;
using static FensaTor.PreProcessing.SpatialMatch;
using XisfLib.Core;
using Microsoft.FSharp.Core;

internal static class StackService
{
    internal static readonly string NormalizationName = "MmfNormalization";
    internal static readonly Assembly HostAssembly = typeof(Stars.DetectedStar).Assembly;
    internal static readonly FSharpOption<string> OptionalNormalizationName = FSharpOption<string>.Some(StackService.NormalizationName);
    /// <summary>
    /// Static initializers run in textual order, so this must stay above NormalizationMetadata,
    /// which reads HostVersion.Value.
    /// </summary>
    internal static readonly FSharpOption<object> HostVersion = FSharpOption<object>.Some(StackService.HostAssembly.GetName().Version.ToString());
    /// <summary>
    /// The ParameterBackend entry repeats the literal held in ParameterBackend below, so changing
    /// one without the other makes them disagree.
    /// </summary>
    internal static readonly FSharpOption<object> NormalizationMetadata = FSharpOption<object>.Some(new Dictionary<string, object>()
    {
        {
            "Method",
            "LocationScaleWinsorizedMad+GainOffset"
        },
        {
            "MethodVersion",
            1
        },
        {
            "ParameterBackend",
            "FensaTor-StarDetection-WinsorizedStarLevelMain-v8"
        },
        {
            "ParameterBackendVersion",
            StackService.HostVersion.Value
        },
        {
            "ParameterBackendAssemblyName",
            StackService.HostAssembly.GetName().Name
        },
        {
            "ParameterBackendAssemblyVersion",
            StackService.HostVersion.Value
        },
        {
            "TileModeCompatible",
            false
        },
        {
            "PreProcessingVersion",
            StackService.HostVersion.Value
        }
    });
    internal static readonly string ParameterBackend = "FensaTor-StarDetection-WinsorizedStarLevelMain-v8";
    internal static readonly char[] CommaSeparator = new char[1]
    {
        ','
    };
    /// <summary>
    /// Case-insensitive match on a separator, "r" or "row", then digits, a separator, "c" or "col",
    /// digits, and a separator or end. For "img_r3_c12.xisf", group 1 is "3" and group 2 is "12".
    /// The "^" alternative in the middle group cannot match mid-string, so a real separator is
    /// needed there.
    /// </summary>
    internal static readonly Regex TileNamePattern = new Regex("(?i)(?:^|[\\/_.-])(?:r|row)[-_ ]?(\\d+)(?:^|[\\/_.-])(?:c|col)[-_ ]?(\\d+)(?:$|[\\/_.-])", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// Never below 1, so pools and budgets derived from it are never zero.
    /// </summary>
    internal static readonly int WorkerCount = Math.Max(Environment.ProcessorCount, 1);
    internal static readonly int TileBudget = StackService.WorkerCount;
    internal static readonly ArrayPool<double> DoubleBufferPool = ArrayPool<double>.Shared;
    internal static readonly SimilarityTransform SharedTransform = new SimilarityTransform(1.0, 1.0, 0.0, 0.0, 0.0, 0.0);
    internal static readonly long MemoryBudgetBytes = (long)((ulong)PreProcessingMemoryLimiter.getAvailableMemoryBytes >> 2);
    internal static readonly long TileCacheBudgetBytes = (long)((ulong)StackService.MemoryBudgetBytes >> 2);
    /// <summary>
    /// Each cache gets the full TileCacheBudgetBytes figure rather than a share of it.
    /// </summary>
    internal static readonly FensaTor.Desktop.StackService.DecodedTileCache MasterTileCache = new FensaTor.Desktop.StackService.DecodedTileCache(StackService.TileCacheBudgetBytes);
    internal static readonly FensaTor.Desktop.StackService.DecodedTileCache LabSourceTileCache = new FensaTor.Desktop.StackService.DecodedTileCache(StackService.TileCacheBudgetBytes);
    internal static readonly object SyncLock = new object();
    internal static readonly List<Tuple<string, Tuple<Surface[], Surface[], Surface[], Surface, Surface>>> PendingSurfaces = new List<Tuple<string, Tuple<Surface[], Surface[], Surface[], Surface, Surface>>>();
    internal static readonly Dictionary<string, Task<Tuple<Surface[], Surface[], Surface[], Surface, Surface>>> SurfaceTasksByKey = new Dictionary<string, Task<Tuple<Surface[], Surface[], Surface[], Surface, Surface>>>();

    internal static int ActiveCount;
}
