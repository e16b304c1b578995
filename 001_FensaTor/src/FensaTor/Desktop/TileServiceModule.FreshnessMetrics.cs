/*
 * Closure objects that carry the tile service's shared caches, queues, gate objects and callbacks
 * into work on a single artifact: freshness checks, timed rebuilds, calibration builder setup and
 * metrics runs. ArtifactCompletionHandler takes an artifact id, optional bias, dark and flat ids
 * and a bias flag, then hands everything to a CalibrationBuilderArgs that waits for three more
 * arguments. FreshnessTimer asks IsArtifactFresh whether work is needed and, if it is or when
 * forced, calls BuildArtifact with a ref cell that collects timing. MetricsTrigger forwards an
 * artifact id and its captured state to ComputeMetrics, and MetricsJob and MetricsStateMachine
 * carry similar state plus an ArtifactRecord. Every closure holds the same dictionaries, ref cells
 * and gate objects by reference, so a change made through one is visible through all the others.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using static FensaTor.PreProcessing.Stars;
using static FensaTor.PreProcessing.Statistics;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace FensaTor.Desktop;

public static partial class TileServiceModule
{
    internal sealed partial class ArtifactCompletionHandler : OptimizedClosures.FSharpFunc<string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, bool, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>
    {
        /// <summary>
        /// Stores each shared collection, ref cell and gate object by reference, not as a copy. The
        /// handler and every CalibrationBuilderArgs it creates point at the same instances, so an
        /// entry added to inFlight, or a new value in cacheBytes.contents, is seen by all of them.
        /// Passing a fresh dictionary here would split the cache bookkeeping into two separate
        /// views.
        /// </summary>
        [DebuggerNonUserCode]
        internal ArtifactCompletionHandler(ILogger logger, ComputeGovernor governor, Catalog catalog, string thumbRoot, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars, FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions, ConcurrentDictionary<string, string> lastBuildFailure, ConcurrentDictionary<string, byte> finalizeInFlight, DetectionEvent[] detRing, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, object detRingGate, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
        {
            this.logger = logger;
            this.governor = governor;
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.cacheRoot = cacheRoot;
            this.cacheByteCap = cacheByteCap;
            this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
            this.inFlight = inFlight;
            this.buildCompletions = buildCompletions;
            this.lastBuildFailure = lastBuildFailure;
            this.finalizeInFlight = finalizeInFlight;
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
        /// First stage of a curried call. The five arguments fix the artifact, its three
        /// calibration frame ids (each an FSharpOption, so any of them may be None) and whether
        /// bias is subtracted. The returned function still expects a bool and two doubles.
        /// </summary>
        [DebuggerNonUserCode]
        public override FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> Invoke(string artifactId, FSharpOption<string> biasId, FSharpOption<string> darkId, FSharpOption<string> flatId, bool subtractBias)
        {
            // Passes this as the builder back-reference, together with the captured state and the
            // five arguments. The constructor's parameter order has to match exactly. Several
            // neighbouring parameters share a type, such as the three FSharpOption<string> ids and
            // the several ConcurrentDictionary<string, DateTime> maps, so a swapped pair would
            // still compile and silently misroute data.
            return new CalibrationBuilderArgs(logger, governor, catalog, thumbRoot, onStars, resolveStarParams, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight, buildCompletions, lastBuildFailure, finalizeInFlight, detRing, detRingCount, detRingNext, detRingGate, pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, cacheBytes, lanes, pending, foregroundMasters, lastEviction, evictionGate, workGen, this, artifactId, biasId, darkId, flatId, subtractBias);
        }
    }

    [Serializable]
    internal sealed partial class CalibrationBuilderArgs : OptimizedClosures.FSharpFunc<bool, double, double, Unit>
    {
        /// <summary>
        /// Shared service state, assigned field for field from the ArtifactCompletionHandler that
        /// created this object. These fields hold the same instances as the handler, not snapshots
        /// of them.
        /// </summary>
        public ILogger logger;

        public ComputeGovernor governor;

        public Catalog catalog;

        public string thumbRoot;

        public FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;

        public FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams;

        /// <summary>
        /// cacheRoot, cacheByteCap and cacheEvictHeadroomBytes are FSharpRef cells, so any later
        /// assignment to .contents by another holder is read here too. thumbRoot is different: it
        /// is a plain string and keeps the value it was given at construction.
        /// </summary>
        public FSharpRef<string> cacheRoot;

        public FSharpRef<long> cacheByteCap;

        public FSharpRef<long> cacheEvictHeadroomBytes;

        public ConcurrentDictionary<string, DateTime> inFlight;

        public ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions;

        public ConcurrentDictionary<string, string> lastBuildFailure;

        public ConcurrentDictionary<string, byte> finalizeInFlight;

        /// <summary>
        /// The detRing array travels together with detRingCount, detRingNext and detRingGate. The
        /// two ints sit in ref cells, so every closure holding them reads and writes one shared
        /// count and one shared position rather than private copies.
        /// </summary>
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

        /// <summary>
        /// lanes is an array of ConcurrentStack&lt;BuildItem&gt;. A stack pops the most recently
        /// pushed item first, so within one lane the items queued last are taken out before the
        /// earlier ones.
        /// </summary>
        public ConcurrentStack<BuildItem>[] lanes;

        public SemaphoreSlim pending;

        public ConcurrentDictionary<string, byte> foregroundMasters;

        public FSharpRef<EvictionSummary> lastEviction;

        public object evictionGate;

        /// <summary>
        /// workGen is an int in a ref cell, so its value can change under this object whenever
        /// another holder writes .contents. A value read once and kept may therefore already be out
        /// of date.
        /// </summary>
        public FSharpRef<int> workGen;

        /// <summary>
        /// Back-reference to the handler that produced these arguments. It is hidden from debugger
        /// variable views, so inspecting this object does not expand the handler's duplicate copy
        /// of the same shared state.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ArtifactCompletionHandler Builder;

        /// <summary>
        /// artifactId and the four fields after it are the first-stage arguments from
        /// ArtifactCompletionHandler.Invoke. They pick the one artifact and calibration choice this
        /// object serves, while the bool and two doubles arrive when it is invoked.
        /// </summary>
        public string artifactId;

        public FSharpOption<string> biasId;

        public FSharpOption<string> darkId;

        public FSharpOption<string> flatId;

        public bool subtractBias;

        /// <summary>
        /// Takes parameters in the same order as ArtifactCompletionHandler's constructor, then
        /// appends builder and the five first-stage arguments. It only stores references and runs
        /// no logic of its own.
        /// </summary>
        [DebuggerNonUserCode]
        internal CalibrationBuilderArgs(ILogger logger, ComputeGovernor governor, Catalog catalog, string thumbRoot, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars, FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions, ConcurrentDictionary<string, string> lastBuildFailure, ConcurrentDictionary<string, byte> finalizeInFlight, DetectionEvent[] detRing, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, object detRingGate, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen, ArtifactCompletionHandler builder, string artifactId, FSharpOption<string> biasId, FSharpOption<string> darkId, FSharpOption<string> flatId, bool subtractBias)
        {
            this.logger = logger;
            this.governor = governor;
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.cacheRoot = cacheRoot;
            this.cacheByteCap = cacheByteCap;
            this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
            this.inFlight = inFlight;
            this.buildCompletions = buildCompletions;
            this.lastBuildFailure = lastBuildFailure;
            this.finalizeInFlight = finalizeInFlight;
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
            Builder = builder;
            this.artifactId = artifactId;
            this.biasId = biasId;
            this.darkId = darkId;
            this.flatId = flatId;
            this.subtractBias = subtractBias;
        }
    }

    /// <summary>
    /// Two-argument function built from a single captured thumbRoot. It can be handed to code that
    /// needs a freshness answer without also giving that code the build queues and caches.
    /// </summary>
    [Serializable]
    internal sealed class ArtifactFreshnessCheck : OptimizedClosures.FSharpFunc<string, CalibrationSpec, bool>
    {
        public string thumbRoot;

        [DebuggerNonUserCode]
        internal ArtifactFreshnessCheck(string thumbRoot)
        {
            this.thumbRoot = thumbRoot;
        }

        public override bool Invoke(string artifactId, CalibrationSpec spec)
        {
            // Delegates wholly to IsArtifactFresh, so the answer depends on what that method finds
            // under thumbRoot for this artifactId and spec.
            return TileServiceModule.IsArtifactFresh(thumbRoot, artifactId, spec);
        }
    }

    /// <summary>
    /// Carries the state that BuildArtifact takes. It holds no governor and no finalizeInFlight,
    /// because the BuildArtifact call below passes neither of them.
    /// </summary>
    [Serializable]
    internal sealed class FreshnessTimer : OptimizedClosures.FSharpFunc<string, CalibrationSpec, bool, FreshnessTiming>
    {
        public ILogger logger;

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

        [DebuggerNonUserCode]
        internal FreshnessTimer(ILogger logger, Catalog catalog, string thumbRoot, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars, FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions, ConcurrentDictionary<string, string> lastBuildFailure, DetectionEvent[] detRing, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, object detRingGate, ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, FSharpRef<long> cacheBytes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters, FSharpRef<EvictionSummary> lastEviction, object evictionGate, FSharpRef<int> workGen)
        {
            this.logger = logger;
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.cacheRoot = cacheRoot;
            this.cacheByteCap = cacheByteCap;
            this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
            this.inFlight = inFlight;
            this.buildCompletions = buildCompletions;
            this.lastBuildFailure = lastBuildFailure;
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
        /// Returns a FreshnessTiming describing either a freshness hit or a build. When force is
        /// true, the freshness check is skipped and a build always follows.
        /// </summary>
        public override FreshnessTiming Invoke(string artifactId, CalibrationSpec spec, bool force)
        {
            string mode;
            string signature;
            // A spec with masters is labelled "calibrated" and keyed by its Signature. A spec
            // without masters is labelled "raw" with an empty signature, so raw timings never
            // carry spec.Signature even if that property has a value.
            if (spec.HasMasters)
            {
                mode = "calibrated";
                signature = spec.Signature;
            }
            else
            {
                mode = "raw";
                signature = "";
            }
            // Baseline timing: mode, signature, false in the third field and zero in each of the
            // four long fields. For example, a fresh artifact whose spec has no masters yields
            // ("raw", "", false, 0, 0, 0, 0).
            FreshnessTiming freshnessTiming = new FreshnessTiming(mode, signature, false, 0L, 0L, 0L, 0L);
            // With force false and a fresh artifact, the baseline is returned unchanged and
            // BuildArtifact is not called. With force true, the && short-circuits, so
            // IsArtifactFresh is not evaluated at all.
            if (!force && TileServiceModule.IsArtifactFresh(thumbRoot, artifactId, spec))
            {
                return freshnessTiming;
            }
            // The baseline goes into a ref cell wrapped in Some, so BuildArtifact can replace it
            // while it works. Reading timingRef.contents afterwards gives whatever BuildArtifact
            // last stored there, or the baseline if it stored nothing.
            FSharpRef<FreshnessTiming> timingRef = new FSharpRef<FreshnessTiming>(freshnessTiming);
            // The argument order differs from this class's field order. The cacheRoot,
            // cacheByteCap and cacheEvictHeadroomBytes cells, both detRing counters, cacheBytes,
            // lastEviction and workGen all come after evictionGate here, so check positions
            // carefully when adding a parameter.
            bool built = TileServiceModule.BuildArtifact(logger, catalog, thumbRoot, onStars, resolveStarParams, inFlight, buildCompletions, lastBuildFailure, detRing, detRingGate, pinTable, evictGate, lastRequested, lastAccess, pyramidSizes, lanes, pending, foregroundMasters, evictionGate, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, detRingCount, detRingNext, cacheBytes, lastEviction, workGen, artifactId, spec, FSharpOption<FSharpRef<FreshnessTiming>>.Some(timingRef));
            FreshnessTiming contents = timingRef.contents;
            // Rebuilds the timing with its third field set to true and every other field taken
            // from the ref cell, namely crm, crn, crp, crq, crr and crs. A caller can therefore
            // tell this path apart from the early fresh return, where that field stays false.
            return new FreshnessTiming(contents.crm, contents.crn, true, contents.crp, contents.crq, contents.crr, contents.crs);
        }
    }

    /// <summary>
    /// Closure data for metrics work on one artifact: the catalog, thumbRoot, stats and star
    /// callbacks, detection state, the artifact id and its ArtifactRecord. Unlike MetricsTrigger it
    /// holds no logger, governor or metricsInFlight, but it does carry a Record, which the trigger
    /// lacks.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class MetricsJob
    {
        public Catalog catalog;

        public string thumbRoot;

        /// <summary>
        /// Curried callback taking a string, a PixelStats and an int pair. Because it returns Unit,
        /// any result it produces must reach the caller through side effects.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DetectionEvent[] detRing;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public object detRingGate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpRef<int> detRingCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpRef<int> detRingNext;

        public string artifactId;

        public ArtifactRecord Record;

        /// <summary>
        /// This constructor takes detRingGate before detRingCount and detRingNext, unlike
        /// MetricsTrigger's constructor, which takes the two counters first. Match each call site
        /// to its own order.
        /// </summary>
        public MetricsJob(Catalog catalog, string thumbRoot, FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars, FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, DetectionEvent[] detRing, object detRingGate, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, string artifactId, ArtifactRecord record)
        {
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.onStats = onStats;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.detRing = detRing;
            this.detRingGate = detRingGate;
            this.detRingCount = detRingCount;
            this.detRingNext = detRingNext;
            this.artifactId = artifactId;
            Record = record;
        }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial struct MetricsStateMachine : IAsyncStateMachine, IResumableStateMachine<TaskStateMachineData<Unit>>
    {
        /// <summary>
        /// Data holds the task's builder and result slot for a resumable task, and ResumptionPoint
        /// records where execution continues after a suspension. Because this is a struct, each
        /// copy keeps its own Data and ResumptionPoint, so changes made through one copy do not
        /// reach another.
        /// </summary>
        public TaskStateMachineData<Unit> Data;

        public int ResumptionPoint;

        public ILogger logger;

        public ComputeGovernor governor;

        public Catalog catalog;

        public string thumbRoot;

        public FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats;

        public FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;

        public FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams;

        public ConcurrentDictionary<string, byte> metricsInFlight;

        public DetectionEvent[] detRing;

        public object detRingGate;

        public FSharpRef<int> detRingCount;

        public FSharpRef<int> detRingNext;

        /// <summary>
        /// artifactId and Record fix the single artifact this machine works on, in the same way as
        /// the matching fields of MetricsJob.
        /// </summary>
        public string artifactId;

        public ArtifactRecord Record;

        /// <summary>
        /// awaiter and awaiter0 keep the awaiters of pending tasks across a suspension. On resume,
        /// the machine can then observe each task's completion, or rethrow its failure, from the
        /// stored awaiter.
        /// </summary>
        public TaskAwaiter awaiter;

        public TaskAwaiter awaiter0;

        /// <summary>
        /// Read-only interface view of ResumptionPoint, exposed because IResumableStateMachine
        /// requires it.
        /// </summary>
        int IResumableStateMachine<TaskStateMachineData<Unit>>.ResumptionPoint
        {
            get
            {
                return ResumptionPoint;
            }
        }

        /// <summary>
        /// Interface view of Data. The setter writes into this struct instance only, not into any
        /// other copy of it.
        /// </summary>
        TaskStateMachineData<Unit> IResumableStateMachine<TaskStateMachineData<Unit>>.Data
        {
            get
            {
                return Data;
            }
            set
            {
                Data = value;
            }
        }
    }

    /// <summary>
    /// Single-argument function that runs metrics for an artifact id using only captured state.
    /// Calling it once per id is enough, because everything else ComputeMetrics needs is stored in
    /// its fields.
    /// </summary>
    [Serializable]
    internal sealed class MetricsTrigger : FSharpFunc<string, Unit>
    {
        public ILogger logger;

        public ComputeGovernor governor;

        public Catalog catalog;

        public string thumbRoot;

        public FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats;

        public FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars;

        public FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams;

        /// <summary>
        /// metricsInFlight is the same map for every trigger built from it, so ComputeMetrics sees
        /// one shared view across calls for different ids.
        /// </summary>
        public ConcurrentDictionary<string, byte> metricsInFlight;

        public DetectionEvent[] detRing;

        public FSharpRef<int> detRingCount;

        public FSharpRef<int> detRingNext;

        public object detRingGate;

        /// <summary>
        /// Parameters arrive in the order detRing, detRingCount, detRingNext, detRingGate. This
        /// differs from the order ComputeMetrics expects below.
        /// </summary>
        [DebuggerNonUserCode]
        internal MetricsTrigger(ILogger logger, ComputeGovernor governor, Catalog catalog, string thumbRoot, FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars, FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, ConcurrentDictionary<string, byte> metricsInFlight, DetectionEvent[] detRing, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, object detRingGate)
        {
            this.logger = logger;
            this.governor = governor;
            this.catalog = catalog;
            this.thumbRoot = thumbRoot;
            this.onStats = onStats;
            this.onStars = onStars;
            this.resolveStarParams = resolveStarParams;
            this.metricsInFlight = metricsInFlight;
            this.detRing = detRing;
            this.detRingCount = detRingCount;
            this.detRingNext = detRingNext;
            this.detRingGate = detRingGate;
        }

        public override Unit Invoke(string artifactId)
        {
            // ComputeMetrics takes detRingGate before detRingCount and detRingNext. The fields are
            // therefore passed in a different order from the one the constructor received them in.
            TileServiceModule.ComputeMetrics(logger, governor, catalog, thumbRoot, onStats, onStars, resolveStarParams, metricsInFlight, detRing, detRingGate, detRingCount, detRingNext, artifactId);
            // null is how F# represents the unit value, so this return signals plain completion,
            // not a missing result.
            return null;
        }
    }
}
