/*
 * Supplies the small function objects and state holders that StackService's local integration
 * passes to F#-style code. ChunkIntegrationState splits a range into fixed-size partitions, and
 * each Invoke(pi) combines one partition of warped data into the shared chunk arrays. The
 * stateless selectors and predicates pick calibration ids, normalization stats or matching records
 * from sources. CacheTileSequence lazily yields tile cache paths across a grid. PatchStatsComputer
 * measures one patch's median before calibration, after it and after normalization.
 * StackIntegrationClosure captures every input of processWarpStripBatch for one strip offset so it
 * can be run with no arguments, sharing its FSharpRef counters and accumulators with its creator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using FensaTor.PreProcessing;
using FSharpUnit = Microsoft.FSharp.Core.Unit;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        internal sealed partial class ChunkIntegrationState
        {
            /// <summary>
            /// Captures everything one partition call needs; cn becomes SourceCount, the exclusive
            /// upper bound of the range that perPart slices into partitions, and partRej must have
            /// a slot for every partition index passed to Invoke.
            /// </summary>
            public ChunkIntegrationState(ApiContracts.LocalIntegrateRequest request, int numSources, FSharpOption<string> rejParamsOpt, double[][] warped, double[] chunkResult, int[] chunkCov, int[] chunkSurv, double[] localWeights, int cn, int perPart, long[] partRej, FSharpOption<Integration.RejectionTally[]> partTallies)
            {
                this.request = request;
                this.numSources = numSources;
                this.rejParamsOpt = rejParamsOpt;
                this.warped = warped;
                this.chunkResult = chunkResult;
                this.chunkCov = chunkCov;
                this.chunkSurv = chunkSurv;
                this.localWeights = localWeights;
                this.SourceCount = cn;
                this.perPart = perPart;
                this.partRej = partRej;
                this.partTallies = partTallies;
            }

            /// <summary>
            /// Handles partition pi, covering [pi*perPart, min(SourceCount, (pi+1)*perPart)); e.g.
            /// SourceCount=10, perPart=4 gives pi=0 as 0..4, pi=1 as 4..8, pi=2 as 8..10, and pi=3
            /// gets lo=12 &gt; hi=10 so nothing runs.
            /// </summary>
            internal void Invoke(int pi)
            {
                var lo = pi * perPart;
                var hi = Math.Min(SourceCount, lo + perPart);
                // An empty or past-the-end partition leaves partRej[pi] untouched, so its prior
                // value stays.
                if (hi > lo)
                {
                    // Allocated fresh on each call, so concurrent partitions never share these two
                    // arrays.
                    var wSum = new double[numSources];
                    var wCov = new double[numSources];
                    FSharpOption<Integration.RejectionTally> f;
                    // An F# None option is represented as null, so a null partTallies means no
                    // tallies were requested and the combine gets None.
                    if (partTallies is null)
                    {
                        f = null;
                    }
                    else
                    {
                        // Each partition gets only its own tally entry ta[pi], so the tally array
                        // needs at least as many entries as partitions.
                        var o = partTallies!;
                        var ta = o.Value;
                        f = FSharpOption<Integration.RejectionTally>.Some(ta[pi]);
                    }
                    // The combine's long result is stored per partition in slot pi, so each call
                    // writes a distinct slot of partRej.
                    partRej[pi] = Integration.combineWarpedChunkWeightedMapInto(warped, localWeights, numSources, SourceCount, wSum, wCov, request.RejectionMethod, rejParamsOpt, chunkResult, chunkCov, chunkSurv, f, lo, hi);
                }
            }
        }

        /// <summary>
        /// Predicate that keeps only sources whose record has a bxc value; a None bxc, being null,
        /// fails it.
        /// </summary>
        [Serializable]
        internal sealed class HasNormStatsFilter : FSharpFunc<AlignedSource, bool>
        {
            [DebuggerNonUserCode]
            internal HasNormStatsFilter()
            {
            }

            public override bool Invoke(AlignedSource s) => s.Record.bxc != null;

            internal static readonly HasNormStatsFilter SharedInstance = new();
        }

        /// <summary>
        /// Builds a NormalizationStats from a record's bxc and bxe options exactly as stored, None
        /// values included.
        /// </summary>
        [Serializable]
        internal sealed class NormStatsSelector : FSharpFunc<ArtifactRecord, Integration.NormalizationStats>
        {
            [DebuggerNonUserCode]
            internal NormStatsSelector()
            {
            }

            public override Integration.NormalizationStats Invoke(ArtifactRecord r) => new(r.bxc, r.bxe);

            internal static readonly NormStatsSelector SharedInstance = new();
        }

        /// <summary>
        /// Two-argument product in the optimized closure form, so F# callers can apply both
        /// arguments in one call instead of through a partially applied function.
        /// </summary>
        [Serializable]
        internal sealed class MultiplyFunc : OptimizedClosures.FSharpFunc<double, double, double>
        {
            [DebuggerNonUserCode]
            internal MultiplyFunc()
            {
            }

            public override double Invoke(double x, double y) => x * y;

            internal static readonly MultiplyFunc SharedInstance = new();
        }

        /// <summary>
        /// Identity on an optional string, returning the same option instance, None included.
        /// </summary>
        [Serializable]
        internal sealed class IdentityOptionFunc : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal IdentityOptionFunc()
            {
            }

            public override FSharpOption<string> Invoke(FSharpOption<string> x) => x;

            internal static readonly IdentityOptionFunc SharedInstance = new();
        }

        /// <summary>
        /// Returns the three optional ids crf, crg and crh of a source's Spec in that fixed order,
        /// the same order the First, Second and Third selectors below read them.
        /// </summary>
        [Serializable]
        internal sealed class RejParamsSelector : FSharpFunc<AlignedSource, FSharpOption<string>[]>
        {
            [DebuggerNonUserCode]
            internal RejParamsSelector()
            {
            }

            public override FSharpOption<string>[] Invoke(AlignedSource s) => new FSharpOption<string>[]
            {
                s.Spec.crf,
                s.Spec.crg,
                s.Spec.crh,
            };

            internal static readonly RejParamsSelector SharedInstance = new();
        }

        [Serializable]
        internal sealed class HealthLabelFormatter : FSharpFunc<CalibrationMasterHealthDto, string>
        {
            [DebuggerNonUserCode]
            internal HealthLabelFormatter()
            {
            }

            /// <summary>
            /// Formats the three values as "Slot Id (Status)"; e.g. Slot "A", Id "m1", Status "ok"
            /// gives "A m1 (ok)".
            /// </summary>
            public override string Invoke(CalibrationMasterHealthDto h) => PrintfModule.PrintFormatToStringThen<string>((PrintfFormat<string, FSharpUnit, string, string>)new PrintfFormat<string, FSharpUnit, string, string, Tuple<string, string, string>>("%P() %P() (%P())", new object[] { h.Slot, h.Id, h.Status }, null));

            internal static readonly HealthLabelFormatter SharedInstance = new();
        }

        [Serializable]
        internal sealed class FileExistsPredicate : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal FileExistsPredicate()
            {
            }

            /// <summary>
            /// File.Exists returns false rather than throwing for null, empty or malformed paths
            /// and for paths it cannot access.
            /// </summary>
            public override bool Invoke(string path) => File.Exists(path);

            internal static readonly FileExistsPredicate SharedInstance = new();
        }

        /// <summary>
        /// Lazy sequence of tile cache paths over a GridWidth by GridHeight grid, stepping through
        /// every y for one x before moving to the next x.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal sealed class CacheTileSequence : GeneratedSequenceBase<string>
        {
            public string cacheDir;

            public string artifactId;

            public int GridWidth;

            public int GridHeight;

            /// <summary>
            /// Holds the x of the column being walked; it is reset to 0 whenever the inner
            /// enumerator is closed.
            /// </summary>
            public int CurrentTileX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> @enum;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> enum0;

            /// <summary>
            /// Resume state: 0 not started, 1 outer range open, 2 inner range just opened, 3 inside
            /// the inner range after a yield, 4 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateCounter;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string current;

            public CacheTileSequence(string cacheDir, string artifactId, int gx, int gy, int x, IEnumerator<int> @enum, IEnumerator<int> enum0, int pc, string current)
            {
                this.cacheDir = cacheDir;
                this.artifactId = artifactId;
                this.GridWidth = gx;
                this.GridHeight = gy;
                this.CurrentTileX = x;
                this.@enum = @enum;
                this.enum0 = enum0;
                this.StateCounter = pc;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 after setting current to the next path and 0 when exhausted; e.g.
            /// GridWidth=2, GridHeight=3 yields (0,0),(0,1),(0,2),(1,0),(1,1),(1,2) and then 0.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<string> next)
            {
                int entry = StateCounter;
                // Once finished, further calls keep returning 0 with current cleared.
                if (entry == 4)
                {
                    current = null;
                    return 0;
                }
                // Entering in state 1 skips the loop and goes straight to disposing the outer
                // enumerator and finishing.
                if (entry != 1)
                {
                    if (entry != 2 && entry != 3)
                    {
                        // Only a fresh start (state 0) opens the outer range 0..GridWidth-1; a
                        // width of 0 or less gives an empty range, so nothing is yielded.
                        @enum = Operators.OperatorIntrinsics.RangeInt32(0, 1, GridWidth - 1).GetEnumerator();
                        StateCounter = 1;
                    }
                    // State 3 resumes the inner walk where the last yield left it; state 2 first
                    // closes the inner enumerator and then advances the outer one.
                    bool inInner = entry == 3;
                    bool closeInner = entry == 2;
                    while (true)
                    {
                        if (inInner)
                        {
                            if (enum0.MoveNext())
                            {
                                int y = enum0.Current;
                                StateCounter = 3;
                                // The literal 4 is passed through unchanged to tileCachePath for
                                // every path.
                                current = StackService.tileCachePath(cacheDir, artifactId, 4, CurrentTileX, y);
                                return 1;
                            }
                            // When the inner range runs out, that enumerator is disposed before
                            // the outer one advances.
                            closeInner = true;
                        }
                        if (closeInner)
                        {
                            StateCounter = 1;
                            LanguagePrimitives.IntrinsicFunctions.Dispose(enum0);
                            enum0 = null;
                            CurrentTileX = 0;
                            closeInner = false;
                        }
                        if (!@enum.MoveNext())
                        {
                            break;
                        }
                        CurrentTileX = @enum.Current;
                        // Each column opens a new inner range 0..GridHeight-1, so a height of 0 or
                        // less yields nothing for that column.
                        enum0 = Operators.OperatorIntrinsics.RangeInt32(0, 1, GridHeight - 1).GetEnumerator();
                        StateCounter = 2;
                        inInner = true;
                    }
                }
                // Finishing disposes the outer enumerator and clears current, so later calls take
                // the state-4 early return.
                StateCounter = 4;
                LanguagePrimitives.IntrinsicFunctions.Dispose(@enum);
                @enum = null;
                current = null;
                return 0;
            }

            /// <summary>
            /// Disposes whichever enumerators are still open, keeping the last exception raised
            /// while disposing and rethrowing it only once the state has reached 4.
            /// </summary>
            public override void Close()
            {
                Exception pending = null;
                while (StateCounter != 4)
                {
                    try
                    {
                        // State drops to 1 before disposing the inner enumerator, so if that
                        // throws, the next loop pass still disposes the outer one and the inner is
                        // not disposed twice.
                        if (StateCounter == 2 || StateCounter == 3)
                        {
                            StateCounter = 1;
                            LanguagePrimitives.IntrinsicFunctions.Dispose(enum0);
                        }
                        if (StateCounter == 1)
                        {
                            // State is set to 4 before the outer dispose, so a throw there still
                            // ends the loop.
                            StateCounter = 4;
                            LanguagePrimitives.IntrinsicFunctions.Dispose(@enum);
                        }
                        StateCounter = 4;
                        current = null;
                    }
                    catch (Exception ex)
                    {
                        // A RuntimeWrappedException is unwrapped so the inner exception is the one
                        // rethrown.
                        pending = ex is RuntimeWrappedException wrapped && wrapped.WrappedException is Exception inner ? inner : ex;
                    }
                }
                if (pending != null)
                {
                    throw pending;
                }
            }

            /// <summary>
            /// True only while an enumerator may be open (states 1 to 3); not started or finished
            /// needs no Close.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    int num = StateCounter;
                    return num != 0 && num != 4;
                }
            }

            [DebuggerNonUserCode]
            public override string LastGenerated => current;

            /// <summary>
            /// Each new enumeration starts from state 0 with the same directory, id and grid size,
            /// so enumerations never share progress.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<string> GetFreshEnumerator()
            {
                return new CacheTileSequence(cacheDir, artifactId, GridWidth, GridHeight, 0, null, null, 0, null);
            }
        }

        /// <summary>
        /// Predicate matching records whose bux equals mid; string.Equals compares ordinally and
        /// treats two nulls as equal.
        /// </summary>
        [Serializable]
        internal sealed class MasterIdMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public string mid;

            [DebuggerNonUserCode]
            internal MasterIdMatcher(string mid)
            {
                this.mid = mid;
            }

            public override bool Invoke(ArtifactRecord m) => string.Equals(m.bux, mid);
        }

        /// <summary>
        /// Measures how a patch×patch region at (px0, py0) changes through the pipeline, returning
        /// the medians (raw, calibrated, normalized) of that patch for one source.
        /// </summary>
        [Serializable]
        internal sealed class PatchStatsComputer : FSharpFunc<AlignedSource, Tuple<double, double, double>>
        {
            public ApiContracts.LocalIntegrateRequest request;

            public string cacheDir;

            public int refW;

            public int refH;

            /// <summary>
            /// Held as refs and read through contents on each Invoke, so values stored into them
            /// after construction are the ones used.
            /// </summary>
            public FSharpRef<double> refMedian;

            public FSharpRef<double> refMad;

            public ArtifactRecord[] masterRecords;

            public int patch;

            public int px0;

            public int py0;

            [DebuggerNonUserCode]
            internal PatchStatsComputer(ApiContracts.LocalIntegrateRequest request, string cacheDir, int refW, int refH, FSharpRef<double> refMedian, FSharpRef<double> refMad, ArtifactRecord[] masterRecords, int patch, int px0, int py0)
            {
                this.request = request;
                this.cacheDir = cacheDir;
                this.refW = refW;
                this.refH = refH;
                this.refMedian = refMedian;
                this.refMad = refMad;
                this.masterRecords = masterRecords;
                this.patch = patch;
                this.px0 = px0;
                this.py0 = py0;
            }

            /// <summary>
            /// Works entirely in one rented buffer of patch*patch samples; e.g. patch=16 means 256
            /// samples are gathered, calibrated and normalized in place.
            /// </summary>
            public override Tuple<double, double, double> Invoke(AlignedSource s)
            {
                var tmp = BufferPool.rent(patch * patch);
                try
                {
                    SampleFormat fmt = AlignedIntegration.l4FormatOf(s.Record);
                    int cellSize;
                    // Uses the record's bwy as the cell size when present, otherwise
                    // CatalogTileSize.
                    var o = s.Record.bwy;
                    if (o is null)
                        cellSize = CatalogTileSize;
                    else
                        cellSize = o.Value;
                    // Fills tmp with the region from (px0, py0) to (px0+patch, py0+patch) of this
                    // source's bux artifact, read at the reference dimensions refW×refH.
                    StackService.gatherRegionFromCache(cacheDir, s.Record.bux, cellSize, fmt, refW, refH, px0, py0, px0 + patch, py0 + patch, tmp);
                    // Only the median (Item1) of each medianMadF64 result is kept; the MAD is
                    // discarded.
                    double mraw = Statistics.medianMadF64(tmp, patch * patch).Item1;

                    // The patches for crf, crg and crh are gathered with tile sizes looked up in
                    // masterRecords; each may be None and is passed to the calibration as such.
                    FSharpOption<double[]> bias = StackService.GatherPatchFromCache(cacheDir, refW, refH, patch, px0, py0, StackService.LookupArtifactTileSize(masterRecords, s.Spec.crf));
                    FSharpOption<double[]> dark = StackService.GatherPatchFromCache(cacheDir, refW, refH, patch, px0, py0, StackService.LookupArtifactTileSize(masterRecords, s.Spec.crg));
                    FSharpOption<double[]> flat = StackService.GatherPatchFromCache(cacheDir, refW, refH, patch, px0, py0, StackService.LookupArtifactTileSize(masterRecords, s.Spec.crh));
                    // Calibration rewrites tmp in place, so the next median measures calibrated
                    // values; the trailing 0.0 is passed as is.
                    Calibration.composeCalibratedInPlace(s.Spec.cri, bias, dark, s.Spec.crj, flat, s.Spec.crk, 0.0, tmp, patch * patch);
                    // Each master patch that was gathered is handed back to BufferPool once
                    // calibration has used it.
                    if (bias != null)
                    {
                        var o1 = bias!;
                        BufferPool.returnBuf(o1.Value);
                    }
                    if (dark != null)
                    {
                        var o2 = dark!;
                        BufferPool.returnBuf(o2.Value);
                    }
                    if (flat != null)
                    {
                        var o3 = flat!;
                        BufferPool.returnBuf(o3.Value);
                    }

                    double mcal = Statistics.medianMadF64(tmp, patch * patch).Item1;

                    // Without a stored bxc the source median falls back to the reference median,
                    // and without bxe the MAD falls back to 0.0.
                    double storedMed = s.Record.bxc?.Value ?? refMedian.contents;
                    double storedMad = s.Record.bxe?.Value ?? 0.0;
                    // Normalization also rewrites tmp in place, mapping the source's stored median
                    // and MAD onto the reference ones using the request's GridStrategy.
                    Integration.normalizeInPlace(refMedian.contents, refMad.contents, storedMed, storedMad, request.GridStrategy, tmp, patch * patch);

                    double mnorm = Statistics.medianMadF64(tmp, patch * patch).Item1;

                    return new Tuple<double, double, double>(mraw, mcal, mnorm);
                }
                finally
                {
                    // The patch buffer goes back to the pool even when gathering or calibration
                    // throws.
                    BufferPool.returnBuf(tmp);
                }
            }
        }

        /// <summary>
        /// Adapts AlignedIntegration.l1CellStats into a one-argument function over sources by
        /// capturing the tile service, reference size and the two lookup functions.
        /// </summary>
        [Serializable]
        internal sealed class CellStatsComputer : FSharpFunc<AlignedSource, Tuple<double[], double[], int[]>>
        {
            public TileService tiles;

            public int refW;

            public int refH;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, Stars.DetectedStar[]> starsFor;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1;

            [DebuggerNonUserCode]
            internal CellStatsComputer(TileService tiles, int refW, int refH, FSharpFunc<string, Stars.DetectedStar[]> starsFor, FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1)
            {
                this.tiles = tiles;
                this.refW = refW;
                this.refH = refH;
                this.starsFor = starsFor;
                this.masterL1 = masterL1;
            }

            public override Tuple<double[], double[], int[]> Invoke(AlignedSource s)
            {
                TileService tileService = tiles;
                FSharpFunc<string, Stars.DetectedStar[]> fSharpFunc = starsFor;
                FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> fSharpFunc2 = masterL1;
                int refW = this.refW;
                int refH = this.refH;
                AlignedSource s2 = s;
                return AlignedIntegration.l1CellStats(tileService, fSharpFunc, fSharpFunc2, refW, refH, s2);
            }
        }

        /// <summary>
        /// Captures every input of one processWarpStripBatch call for the strip at offset (ox, oy),
        /// so Invoke needs no arguments and can be handed to whatever runs it.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal sealed class StackIntegrationClosure
        {
            public TileService tiles;

            public ComputeGovernor governor;

            public ApiContracts.LocalIntegrateRequest request;

            public string cacheDir;

            public AlignedSource[] sources;

            public int refW;

            public int refH;

            public bool localizedWeighting;

            public bool localizedNormalization;

            /// <summary>
            /// refMedian and refMad are refs, so the strip reads whatever values they hold when
            /// Invoke runs rather than at construction.
            /// </summary>
            public FSharpRef<double> refMedian;

            public FSharpRef<double> refMad;

            public double[] sourceWeights;

            public LocalSurface.Surface[] qualitySurfaces;

            public ArtifactRecord[] masterRecords;

            public double resolvedPedestal;

            public string tempResultId;

            public int numSources;

            public FSharpOption<PixelRepair.RepairParams> repairParams;

            public Interpolation.InterpolationMethod interpMethod;

            public int margin;

            public FSharpOption<DarkCandidateTileCache> darkCandCache;

            /// <summary>
            /// These counters are refs shared with every holder of the same FSharpRef, so all
            /// closures built from them see one running total.
            /// </summary>
            public FSharpRef<int> repairedHotTotal;

            public FSharpRef<int> repairedColdTotal;

            public FSharpOption<string> rejParamsOpt;

            public SpatialMatch.SimilarityTransform[] inverses;

            public FensaTor.PreProcessing.SampleFormat[] srcFmts;

            public int[] srcTs;

            public LocalSurface.Surface[] srcBgMedianSurf;

            public LocalSurface.Surface refBgMedianSurf;

            /// <summary>
            /// The accumulator object itself is captured, so every closure built with it shares the
            /// same instance.
            /// </summary>
            public PreClampAccumulator preClamp;

            /// <summary>
            /// The constructor takes oy before ox, while Invoke passes ox before oy to
            /// processWarpStripBatch.
            /// </summary>
            public int oy;

            public int ox;

            public StackIntegrationClosure(TileService tiles, ComputeGovernor governor, ApiContracts.LocalIntegrateRequest request, string cacheDir, AlignedSource[] sources, int refW, int refH, bool localizedWeighting, bool localizedNormalization, FSharpRef<double> refMedian, FSharpRef<double> refMad, double[] sourceWeights, LocalSurface.Surface[] qualitySurfaces, ArtifactRecord[] masterRecords, double resolvedPedestal, string tempResultId, int numSources, FSharpOption<PixelRepair.RepairParams> repairParams, Interpolation.InterpolationMethod interpMethod, int margin, FSharpOption<DarkCandidateTileCache> darkCandCache, FSharpRef<int> repairedHotTotal, FSharpRef<int> repairedColdTotal, FSharpOption<string> rejParamsOpt, SpatialMatch.SimilarityTransform[] inverses, FensaTor.PreProcessing.SampleFormat[] srcFmts, int[] srcTs, LocalSurface.Surface[] srcBgMedianSurf, LocalSurface.Surface refBgMedianSurf, PreClampAccumulator preClamp, int oy, int ox)
            {
                this.tiles = tiles;
                this.governor = governor;
                this.request = request;
                this.cacheDir = cacheDir;
                this.sources = sources;
                this.refW = refW;
                this.refH = refH;
                this.localizedWeighting = localizedWeighting;
                this.localizedNormalization = localizedNormalization;
                this.refMedian = refMedian;
                this.refMad = refMad;
                this.sourceWeights = sourceWeights;
                this.qualitySurfaces = qualitySurfaces;
                this.masterRecords = masterRecords;
                this.resolvedPedestal = resolvedPedestal;
                this.tempResultId = tempResultId;
                this.numSources = numSources;
                this.repairParams = repairParams;
                this.interpMethod = interpMethod;
                this.margin = margin;
                this.darkCandCache = darkCandCache;
                this.repairedHotTotal = repairedHotTotal;
                this.repairedColdTotal = repairedColdTotal;
                this.rejParamsOpt = rejParamsOpt;
                this.inverses = inverses;
                this.srcFmts = srcFmts;
                this.srcTs = srcTs;
                this.srcBgMedianSurf = srcBgMedianSurf;
                this.refBgMedianSurf = refBgMedianSurf;
                this.preClamp = preClamp;
                this.oy = oy;
                this.ox = ox;
            }

            internal void Invoke()
            {
                // Forwards every captured field unchanged; refMedian and refMad go near the end of
                // the argument list rather than next to the other request fields.
                StackService.processWarpStripBatch(tiles, governor, request, cacheDir, sources, refW, refH, localizedWeighting, localizedNormalization, sourceWeights, qualitySurfaces, masterRecords, resolvedPedestal, tempResultId, numSources, repairParams, interpMethod, margin, darkCandCache, repairedHotTotal, repairedColdTotal, rejParamsOpt, inverses, srcFmts, srcTs, srcBgMedianSurf, refBgMedianSurf, preClamp, refMedian, refMad, ox, oy);
            }
        }

        /// <summary>
        /// Selects a source's crf option; with the next two selectors it mirrors the crf, crg, crh
        /// order of RejParamsSelector.
        /// </summary>
        [Serializable]
        internal sealed class FirstCalibrationSelector : FSharpFunc<AlignedSource, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal FirstCalibrationSelector()
            {
            }

            public override FSharpOption<string> Invoke(AlignedSource s)
            {
                return s.Spec.crf;
            }

            internal static readonly FirstCalibrationSelector SharedInstance = new FirstCalibrationSelector();
        }

        /// <summary>
        /// Selects a source's crg option, the second of the three.
        /// </summary>
        [Serializable]
        internal sealed class SecondCalibrationSelector : FSharpFunc<AlignedSource, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal SecondCalibrationSelector()
            {
            }

            public override FSharpOption<string> Invoke(AlignedSource s)
            {
                return s.Spec.crg;
            }

            internal static readonly SecondCalibrationSelector SharedInstance = new SecondCalibrationSelector();
        }

        /// <summary>
        /// Selects a source's crh option, the third of the three.
        /// </summary>
        [Serializable]
        internal sealed class ThirdCalibrationSelector : FSharpFunc<AlignedSource, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal ThirdCalibrationSelector()
            {
            }

            public override FSharpOption<string> Invoke(AlignedSource s)
            {
                return s.Spec.crh;
            }

            internal static readonly ThirdCalibrationSelector SharedInstance = new ThirdCalibrationSelector();
        }

        [Serializable]
        internal sealed partial class CatalogRoleLookup : FSharpFunc<string, Tuple<string, string, FSharpOption<string>>>
        {
            /// <summary>
            /// Holds the catalog and role that each lookup of a string key uses; the result is two
            /// strings plus an optional string.
            /// </summary>
            public Catalog catalog;

            public string role;

            [DebuggerNonUserCode]
            internal CatalogRoleLookup(Catalog catalog, string role)
            {
                this.catalog = catalog;
                this.role = role;
            }
        }
    }
}
