/*
 * Supports aligned stacking for StackService through small F# function objects and worker classes
 * that carry captured state. AlignedIntegrationJob computes the quality surfaces and the
 * normalization surfaces. The mapper and selector objects project ArtifactRecord and AlignedSource
 * values. BackgroundGridRowWorker fills one row of a 64x64 background grid for the reference and
 * for the weighted sources. TileIntegrationContext.Invoke(i) takes source i through one crop
 * chunk: read, calibrate, optional repair and denoise, normalize, then warp into warped[i]. Each
 * source writes only its own index of the per-source arrays, while the repair maps are shared and
 * updated with Interlocked.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        /// <summary>
        /// F# closure of type unit -&gt; tuple that runs the surface computations for one
        /// integration over the captured sources and returns five surface values. Invoking it twice
        /// recomputes everything; nothing is cached on the instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AlignedIntegrationJob : FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Tuple<global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface, global::FensaTor.PreProcessing.LocalSurface.Surface>>
        {
            public TileService tiles;

            public global::FensaTor.Desktop.StackService.AlignedSource[] sources;

            public int refW;

            public int refH;

            public global::FensaTor.PreProcessing.Quality.MetricWeights qualityMetricWeights;

            public bool localizedWeighting;

            public bool localizedNormalization;

            /// <summary>
            /// refMedian and refMad are F# reference cells whose contents are read inside Invoke,
            /// not here. A value stored into the cell after construction but before Invoke is the
            /// one used.
            /// </summary>
            public FSharpRef<double> refMedian;

            public FSharpRef<double> refMad;

            public double[] sourceWeights;

            public global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AlignedIntegrationJob(TileService tiles, global::FensaTor.Desktop.StackService.AlignedSource[] sources, int refW, int refH, global::FensaTor.PreProcessing.Quality.MetricWeights qualityMetricWeights, bool localizedWeighting, bool localizedNormalization, FSharpRef<double> refMedian, FSharpRef<double> refMad, double[] sourceWeights, global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses)
            {
                this.tiles = tiles;
                this.sources = sources;
                this.refW = refW;
                this.refH = refH;
                this.qualityMetricWeights = qualityMetricWeights;
                this.localizedWeighting = localizedWeighting;
                this.localizedNormalization = localizedNormalization;
                this.refMedian = refMedian;
                this.refMad = refMad;
                this.sourceWeights = sourceWeights;
                this.inverses = inverses;
            }

            /// <summary>
            /// Returns a 5-tuple: the quality surfaces first, followed by the four items of the
            /// localizedNormSurfaces result in their original order.
            /// </summary>
            public override global::System.Tuple<global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface, global::FensaTor.PreProcessing.LocalSurface.Surface> Invoke(global::Microsoft.FSharp.Core.Unit unitVar0)
            {
                // Quality surfaces are built first from the metric weights and the
                // localizedWeighting flag. They do not depend on the normalization inputs gathered
                // below.
                LocalSurface.Surface[] item = global::FensaTor.Desktop.StackService.AlignedIntegration.qualitySurfacesFor(tiles, qualityMetricWeights, localizedWeighting, this.sources);

                bool normForSrc = localizedNormalization;

                int refW = this.refW;

                int refH = this.refH;

                // The current contents of the reference cells are taken here, so both statistics
                // come from the same moment of the call.
                double refMedianApplied = refMedian.contents;

                double refMadApplied = refMad.contents;

                global::FensaTor.Desktop.StackService.AlignedSource[] sources = this.sources;

                global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses = this.inverses;

                double[] weights = sourceWeights;

                global::System.Tuple<global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface, global::FensaTor.PreProcessing.LocalSurface.Surface> matchSrc;

                // Both lookups are curried from tiles: a star lookup keyed by string, and a master
                // lookup that maps an optional id to an optional array at refW x refH. They go
                // into ReferenceDataProvider together with the same dimensions.
                FSharpFunc<string, global::FensaTor.PreProcessing.Stars.DetectedStar[]> item2 = global::FensaTor.Desktop.StackService.AlignedIntegration.sidecarStarsFor(tiles);

                FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1 = global::FensaTor.Desktop.StackService.AlignedIntegration.masterL1For(tiles, refW, refH);

                // localizedNormalization is passed as the first argument, so the same call serves
                // both modes; the flag decides inside localizedNormSurfaces.
                matchSrc = global::FensaTor.Desktop.StackService.AlignedIntegration.localizedNormSurfaces(normForSrc, refW, refH, refMedianApplied, refMadApplied, sources, inverses, weights, new ReferenceDataProvider(tiles, refW, refH, item2, masterL1));

                return new global::System.Tuple<global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface[], global::FensaTor.PreProcessing.LocalSurface.Surface, global::FensaTor.PreProcessing.LocalSurface.Surface>(item, matchSrc.Item1, matchSrc.Item2, matchSrc.Item3, matchSrc.Item4);
            }
        }

        /// <summary>
        /// Stateless projection from ArtifactRecord to a four-field summary, shared through the
        /// static Instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ArtifactSummaryMapper : FSharpFunc<ArtifactRecord, ArtifactSummary<string, string, double, double>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArtifactSummaryMapper()
            {
            }

            public override ArtifactSummary<string, string, double, double> Invoke(ArtifactRecord r)
            {
                string id = r.bux;

                // Path.GetFileName keeps only the last path segment, so a stored path such as
                // "x/y/frame1.fit" yields "frame1.fit".
                string fileName = global::System.IO.Path.GetFileName(r.buy);

                double item;

                FSharpOption<double> medianLightLevel = r.bxc;

                double qualF;

                // An F# option that is None arrives as null, so a record without bxc gets 0.0 here
                // rather than failing.
                if (medianLightLevel != null)
                {
                    qualF = medianLightLevel.Value;
                }
                else
                {
                    qualF = 0.0;
                }

                item = qualF;

                string item2 = id;

                string item3 = fileName;

                FSharpOption<double> sigmaLightLevel = r.bxe;

                double qualG;

                // Same defaulting for bxe: a missing value becomes 0.0.
                if (sigmaLightLevel != null)
                {
                    qualG = sigmaLightLevel.Value;
                }
                else
                {
                    qualG = 0.0;
                }

                // The argument order is id, file name, then the bxe value (qualG), then the bxc
                // value (item). It is not the order in which they were read.
                return new ArtifactSummary<string, string, double, double>(item2, item3, qualG, item);
            }

            internal static readonly ArtifactSummaryMapper Instance = new ArtifactSummaryMapper();
        }

        /// <summary>
        /// Wraps bxc and bxe without defaulting, so a missing value stays None in the stats. This
        /// differs from ArtifactSummaryMapper, which turns missing values into 0.0.
        /// </summary>
        [global::System.Serializable]
        internal sealed class NormalizationStatsMapper : FSharpFunc<ArtifactRecord, global::FensaTor.PreProcessing.Integration.NormalizationStats>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal NormalizationStatsMapper()
            {
            }

            public override global::FensaTor.PreProcessing.Integration.NormalizationStats Invoke(ArtifactRecord r)
            {
                return new global::FensaTor.PreProcessing.Integration.NormalizationStats(r.bxc, r.bxe);
            }

            internal static readonly NormalizationStatsMapper Instance = new NormalizationStatsMapper();
        }

        /// <summary>
        /// Captures everything needed to sample one row of a 64x64 background grid over the output
        /// window at originX/originY with size outW x outH. refF receives reference samples and
        /// srcF receives the combined source samples. Both arrays are indexed gy*64+gx, so each
        /// must hold at least (gy+1)*64 entries for the rows requested.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class BackgroundGridRowWorker
        {
            public int refW;

            public int refH;

            public int numSources;

            public double[] sourceWeights;

            public global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses;

            public global::FensaTor.PreProcessing.LocalSurface.Surface[] srcBgMedianSurf;

            public global::FensaTor.PreProcessing.LocalSurface.Surface refBgMedianSurf;

            public int originX;

            public int originY;

            public int outW;

            public int outH;

            public float[] refF;

            public float[] srcF;

            public double[] scales;

            public BackgroundGridRowWorker(int refW, int refH, int numSources, double[] sourceWeights, global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses, global::FensaTor.PreProcessing.LocalSurface.Surface[] srcBgMedianSurf, global::FensaTor.PreProcessing.LocalSurface.Surface refBgMedianSurf, int originX, int originY, int outW, int outH, float[] refF, float[] srcF, double[] scales)
            {
                this.refW = refW;
                this.refH = refH;
                this.numSources = numSources;
                this.sourceWeights = sourceWeights;
                this.inverses = inverses;
                this.srcBgMedianSurf = srcBgMedianSurf;
                this.refBgMedianSurf = refBgMedianSurf;
                this.originX = originX;
                this.originY = originY;
                this.outW = outW;
                this.outH = outH;
                this.refF = refF;
                this.srcF = srcF;
                this.scales = scales;
            }

            /// <summary>
            /// Each call writes only indices gy*64 through gy*64+63 of refF and srcF, so calls for
            /// different rows touch disjoint slices of both arrays.
            /// </summary>
            internal void Invoke(int gy)
            {
                // Cell centre in dense coordinates. (gy + 0.5) makes the whole expression floating
                // point, so no integer truncation occurs. Example: originY=100, outH=6400, gy=0
                // gives 100 + 0.5*6400/64 = 150.
                double yDense = originY + (gy + 0.5) * outH / 64;

                for (int gx = 0; gx < 64; gx = gx + 1)
                {
                    double xDense = originX + (gx + 0.5) * outW / 64;

                    // The reference value is the reference background surface sampled at the cell
                    // centre. It also serves as the fallback for srcF below.
                    refF[gy * 64 + gx] = (float)global::FensaTor.PreProcessing.LocalSurface.sample(refBgMedianSurf, xDense, yDense);

                    double num = 0.0;

                    double wsum = 0.0;

                    // With numSources of 0 the loop is skipped, wsum stays 0, and srcF simply
                    // copies refF.
                    bool flag4 = numSources - 1 >= 0;

                    if (flag4)
                    {
                        int k = 0;

                        while (true)
                        {
                            // The cell centre is mapped through source k's inverse transform into
                            // that source's frame before its background surface is sampled.
                            Tuple<double, double> tuple = global::FensaTor.PreProcessing.SpatialMatch.applyTransform(inverses[k], xDense, yDense);

                            double ry = tuple.Item2;

                            double rx = tuple.Item1;

                            // Only points that land inside [0,refW) x [0,refH) contribute, so
                            // sources that do not cover this cell are left out of both the
                            // numerator and the weight sum.
                            bool flag = rx >= 0.0 && ry >= 0.0 && rx < refW && ry < refH;

                            if (flag)
                            {
                                // scales[k] multiplies only the sampled value, while wsum below
                                // adds only sourceWeights[k]. The result is a weighted mean of
                                // scaled samples. Example: weights 1 and 3, scaled samples 10 and
                                // 20 give (10+60)/4 = 17.5.
                                num += (sourceWeights[k] * scales[k]) * global::FensaTor.PreProcessing.LocalSurface.sample(srcBgMedianSurf[k], rx, ry);

                                wsum += sourceWeights[k];
                            }

                            k = k + 1;

                            if (k == numSources)
                            {
                                break;
                            }
                        }
                    }

                    // If no source covered the cell (wsum is 0), the reference value is used, so
                    // srcF never holds a divide-by-zero result.
                    srcF[gy * 64 + gx] = (float)(wsum > 0.0 ? (num / wsum) : refF[gy * 64 + gx]);
                }
            }
        }

        /// <summary>
        /// Disposable holder for a chunk's pooled buffers. Dispose hands every warped[i] back to
        /// BufferPool, then chunkResult. Because the interface is implemented explicitly, Dispose
        /// is reached through IDisposable, for example via a using block.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class ChunkBufferLease : IDisposable
        {
            public double[][] warped;

            public double[] chunkResult;

            void global::System.IDisposable.Dispose()
            {
                // A null warped throws before any buffer is returned, so chunkResult is not
                // returned in that case either.
                if (warped == null)
                {
                    throw new ArgumentNullException("array");
                }

                for (int i = 0; i < warped.Length; i = i + 1)
                {
                    BufferPool.returnBuf(warped[i]);
                }

                BufferPool.returnBuf(chunkResult);
            }
        }

        /// <summary>
        /// Selector returning s.Record.bxn as is; a missing value stays None (null).
        /// </summary>
        [global::System.Serializable]
        internal sealed class AlignedSourceWeightSelector : FSharpFunc<global::FensaTor.Desktop.StackService.AlignedSource, FSharpOption<double>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AlignedSourceWeightSelector()
            {
            }

            public override FSharpOption<double> Invoke(global::FensaTor.Desktop.StackService.AlignedSource s)
            {
                return s.Record.bxn;
            }

            internal static readonly AlignedSourceWeightSelector Instance = new AlignedSourceWeightSelector();
        }

        /// <summary>
        /// Selector returning the source spec's BiasId option unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AlignedSourceLabelSelector : FSharpFunc<global::FensaTor.Desktop.StackService.AlignedSource, FSharpOption<string>>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal AlignedSourceLabelSelector()
            {
            }

            public override FSharpOption<string> Invoke(global::FensaTor.Desktop.StackService.AlignedSource s)
            {
                return s.Spec.BiasId;
            }

            internal static readonly AlignedSourceLabelSelector Instance = new AlignedSourceLabelSelector();
        }

        /// <summary>
        /// Predicate closure that keeps records whose bux equals the captured artifactId2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ArtifactIdMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public string artifactId2;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArtifactIdMatcher(string artifactId2)
            {
                this.artifactId2 = artifactId2;
            }

            public override bool Invoke(ArtifactRecord m)
            {
                // string.Equals on two strings is ordinal and case-sensitive. Two nulls compare
                // equal, and a null against a non-null does not.
                return string.Equals(m.bux, artifactId2);
            }
        }

        /// <summary>
        /// Captures one rectangular window (rx, ry, rw, rh) of master mid at masterTimestamp, plus
        /// the full frame size refW x refH, for reading from masterTileCache.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class MasterRegionLoader
        {
            public int refW;

            public int refH;

            public string cacheDir;

            public int rx;

            public int ry;

            public int rw;

            public int rh;

            public string mid;

            public int masterTimestamp;

            public MasterRegionLoader(int refW, int refH, string cacheDir, int rx, int ry, int rw, int rh, string mid, int masterTimestamp)
            {
                this.refW = refW;
                this.refH = refH;
                this.cacheDir = cacheDir;
                this.rx = rx;
                this.ry = ry;
                this.rw = rw;
                this.rh = rh;
                this.mid = mid;
                this.masterTimestamp = masterTimestamp;
            }

            /// <summary>
            /// The parameter type matches the masterCache key type. The buffer is filled entirely
            /// from the captured fields.
            /// </summary>
            internal double[] Invoke(ValueTuple<string, int, int, int, int> key)
            {
                // The buffer holds exactly rw*rh samples, matching the window passed below.
                double[] a = ArrayModule.ZeroCreate<double>(rw * rh);

                // End bounds are given as rx+rw and ry+rh, so the span is rw wide and rh tall,
                // consistent with the buffer size. The sample format is always Float32 here.
                masterTileCache.GatherRegion(cacheDir, mid, masterTimestamp, SampleFormat.Float32, refW, refH, rx, ry, rx + rw, ry + rh, a);

                return a;
            }
        }

        /// <summary>
        /// Carries every input and output for integrating one crop chunk. Invoke(i) handles source
        /// i. Per-source arrays (warped, localWeights, the timing parts and the repair count parts)
        /// are indexed by i, so different sources write different slots. The repair maps are the
        /// only outputs that several sources update at the same index.
        /// </summary>
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed class TileIntegrationContext
        {
            public ApiContracts.LocalIntegrateRequest request;

            public CancellationToken ct;

            public global::FensaTor.Desktop.StackService.AlignedSource[] sources;

            public int refW;

            public int refH;

            public bool localizedWeighting;

            public bool localizedNormalization;

            public FSharpRef<double> refMedian;

            public FSharpRef<double> refMad;

            public double[] sourceWeights;

            public double resolvedPedestal;

            public ArtifactRecord[] masterRecords;

            public FSharpOption<global::FensaTor.PreProcessing.PixelRepair.RepairParams> repairParams;

            public global::FensaTor.PreProcessing.Interpolation.InterpolationMethod interpMethod;

            public int margin;

            public global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses;

            public global::FensaTor.PreProcessing.SampleFormat[] srcFmts;

            public int[] srcTs;

            public string cacheDir;

            public FSharpOption<global::FensaTor.Desktop.StackService.DarkCandidateTileCache> darkCandCache;

            public global::FensaTor.PreProcessing.LocalSurface.Surface[] srcBgMedianSurf;

            public global::FensaTor.PreProcessing.LocalSurface.Surface[] qualitySurfaces;

            public int originX;

            public int originY;

            public int outW;

            /// <summary>
            /// Hot and cold repair counters laid out over the output window with row stride outW.
            /// Every source whose repaired pixels map onto the same output pixel increments the
            /// same slot.
            /// </summary>
            public int[] repairMapHotAcc;

            public int[] repairMapColdAcc;

            public double[][] warped;

            public double[] localWeights;

            public string denoiseMode;

            public bool masterDenoise;

            public int denoiseLevels;

            public double denoiseHotK;

            public double resolvedGain;

            public double resolvedReadNoise;

            /// <summary>
            /// The crop top and left edges are reference cells, read afresh at each use inside
            /// Invoke, while bottom, right, width and height are plain values.
            /// </summary>
            public FSharpRef<int> cropTopRef;

            public int cropBottom;

            public FSharpRef<int> cropLeftRef;

            public int cropRight;

            public int cropWidth;

            public int cropHeight;

            public int cropPixelCount;

            /// <summary>
            /// Master tiles shared across sources and passed to GetOrLoadConcurrentTile, so sources
            /// using the same master region can reuse one load.
            /// </summary>
            public ConcurrentDictionary<ValueTuple<string, int, int, int, int>, double[]> masterCache;

            /// <summary>
            /// The *Part timing arrays store Stopwatch tick differences per source. Divide by
            /// Stopwatch.Frequency to get seconds.
            /// </summary>
            public long[] readLightPart;

            public long[] readMasterPart;

            public long[] calibratePart;

            public long[] normalizePart;

            public long[] warpPart;

            public long[] repairPart;

            public int[] repairedHotPart;

            public int[] repairedColdPart;

            public int[] guidedHotPart;

            public int[] guidedColdPart;

            public int[] statOnlyHotPart;

            public int[] statOnlyColdPart;

            public TileIntegrationContext(ApiContracts.LocalIntegrateRequest request, CancellationToken ct, global::FensaTor.Desktop.StackService.AlignedSource[] sources, int refW, int refH, bool localizedWeighting, bool localizedNormalization, FSharpRef<double> refMedian, FSharpRef<double> refMad, double[] sourceWeights, double resolvedPedestal, ArtifactRecord[] masterRecords, FSharpOption<global::FensaTor.PreProcessing.PixelRepair.RepairParams> repairParams, global::FensaTor.PreProcessing.Interpolation.InterpolationMethod interpMethod, int margin, global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform[] inverses, global::FensaTor.PreProcessing.SampleFormat[] srcFmts, int[] srcTs, string cacheDir, FSharpOption<global::FensaTor.Desktop.StackService.DarkCandidateTileCache> darkCandCache, global::FensaTor.PreProcessing.LocalSurface.Surface[] srcBgMedianSurf, global::FensaTor.PreProcessing.LocalSurface.Surface[] qualitySurfaces, int originX, int originY, int outW, int[] repairMapHotAcc, int[] repairMapColdAcc, double[][] warped, double[] localWeights, string denoiseMode, bool masterDenoise, int denoiseLevels, double denoiseHotK, double resolvedGain, double resolvedReadNoise, FSharpRef<int> cropTopRef, int cropBottom, FSharpRef<int> cropLeftRef, int cropRight, int cropWidth, int cropHeight, int cropPixelCount, ConcurrentDictionary<ValueTuple<string, int, int, int, int>, double[]> masterCache, long[] readLightPart, long[] readMasterPart, long[] calibratePart, long[] normalizePart, long[] warpPart, long[] repairPart, int[] repairedHotPart, int[] repairedColdPart, int[] guidedHotPart, int[] guidedColdPart, int[] statOnlyHotPart, int[] statOnlyColdPart)
            {
                this.request = request;
                this.ct = ct;
                this.sources = sources;
                this.refW = refW;
                this.refH = refH;
                this.localizedWeighting = localizedWeighting;
                this.localizedNormalization = localizedNormalization;
                this.refMedian = refMedian;
                this.refMad = refMad;
                this.sourceWeights = sourceWeights;
                this.resolvedPedestal = resolvedPedestal;
                this.masterRecords = masterRecords;
                this.repairParams = repairParams;
                this.interpMethod = interpMethod;
                this.margin = margin;
                this.inverses = inverses;
                this.srcFmts = srcFmts;
                this.srcTs = srcTs;
                this.cacheDir = cacheDir;
                this.darkCandCache = darkCandCache;
                this.srcBgMedianSurf = srcBgMedianSurf;
                this.qualitySurfaces = qualitySurfaces;
                this.originX = originX;
                this.originY = originY;
                this.outW = outW;
                this.repairMapHotAcc = repairMapHotAcc;
                this.repairMapColdAcc = repairMapColdAcc;
                this.warped = warped;
                this.localWeights = localWeights;
                this.denoiseMode = denoiseMode;
                this.masterDenoise = masterDenoise;
                this.denoiseLevels = denoiseLevels;
                this.denoiseHotK = denoiseHotK;
                this.resolvedGain = resolvedGain;
                this.resolvedReadNoise = resolvedReadNoise;
                this.cropTopRef = cropTopRef;
                this.cropBottom = cropBottom;
                this.cropLeftRef = cropLeftRef;
                this.cropRight = cropRight;
                this.cropWidth = cropWidth;
                this.cropHeight = cropHeight;
                this.cropPixelCount = cropPixelCount;
                this.masterCache = masterCache;
                this.readLightPart = readLightPart;
                this.readMasterPart = readMasterPart;
                this.calibratePart = calibratePart;
                this.normalizePart = normalizePart;
                this.warpPart = warpPart;
                this.repairPart = repairPart;
                this.repairedHotPart = repairedHotPart;
                this.repairedColdPart = repairedColdPart;
                this.guidedHotPart = guidedHotPart;
                this.guidedColdPart = guidedColdPart;
                this.statOnlyHotPart = statOnlyHotPart;
                this.statOnlyColdPart = statOnlyColdPart;
            }

            /// <summary>
            /// Steps for source i, in order: back-project the chunk into source coordinates, read
            /// the light region, fetch masters, calibrate, optionally repair and count, optionally
            /// denoise per frame, normalize, then warp into warped[i]. The timestamps between steps
            /// fill the per-source timing arrays.
            /// </summary>
            internal void Invoke(int i)
            {
                // Cancellation is checked once per source before any work, so a cancelled run
                // stops at source granularity.
                ct.ThrowIfCancellationRequested();

                AlignedSource source = sources[i];

                // Finds the source-frame box (with margin) that maps onto the crop rectangle. None
                // means the chunk does not overlap this source.
                FSharpOption<Tuple<int, int, int, int>> value = Warp.backProjectedBBox(inverses[i], cropLeftRef.contents, cropTopRef.contents, cropRight, cropBottom, margin, refW, refH);

                if (value == null)
                {
                    // A non-overlapping source leaves its first cropPixelCount outputs as NaN and
                    // returns early. Its timing, repair-count and localWeights slots are not
                    // written on this path.
                    Array.Fill(warped[i], global::System.Double.NaN, 0, cropPixelCount);
                    return;
                }

                Tuple<int, int, int, int> tuple = value.Value;

                int sy1 = tuple.Item4;

                int sx0 = tuple.Item1;

                int sy0 = tuple.Item2;

                int sx1 = tuple.Item3;

                // The box corners are inclusive, hence the +1. Example: sx0=10, sx1=19 gives
                // regW=10.
                int regH = sy1 - sy0 + 1;

                int regW = sx1 - sx0 + 1;

                // Centre of the crop rectangle in output coordinates. It is used only when
                // localizedWeighting is on.
                double chunkCx = (cropLeftRef.contents + cropRight) * 0.5;

                double chunkCy = (cropTopRef.contents + cropBottom) * 0.5;

                double refX;

                double refY;

                if (localizedWeighting)
                {
                    Tuple<double, double> tuple2 = SpatialMatch.applyTransform(inverses[i], chunkCx, chunkCy);

                    refY = tuple2.Item2;

                    refX = tuple2.Item1;
                }
                else
                {
                    refX = 0.0;

                    refY = 0.0;
                }

                double refYFinal = refY;

                double refXFinal = refX;

                if (localizedWeighting)
                {
                    // The local weight is the global source weight times the quality surface
                    // sampled at the chunk centre, mapped into source i's frame.
                    localWeights[i] = sourceWeights[i] * LocalSurface.sample(qualitySurfaces[i], refXFinal, refYFinal);
                }

                long t0 = Stopwatch.GetTimestamp();

                // Light pixels for the source box come from labSourceTileCache using this source's
                // id, timestamp and sample format. Calibration, repair and normalization then work
                // on this region in place.
                double[] region = ArrayModule.ZeroCreate<double>(regW * regH);

                labSourceTileCache.GatherRegion(cacheDir, source.Record.bux, srcTs[i], srcFmts[i], refW, refH, sx0, sy0, sx0 + regW, sy0 + regH, region);

                long t1 = Stopwatch.GetTimestamp();

                // Each master is found by id among masterRecords. A missing id gives None, which
                // leaves that calibration term out; all three use the same box as the light
                // region.
                FSharpOption<double[]> biasMasterOrNone = GetOrLoadConcurrentTile(refW, refH, cacheDir, masterCache, FindArtifactTileSizeById(masterRecords, source.Spec.BiasId), sx0, sy0, regW, regH);

                FSharpOption<double[]> darkMasterOrNone = GetOrLoadConcurrentTile(refW, refH, cacheDir, masterCache, FindArtifactTileSizeById(masterRecords, source.Spec.DarkId), sx0, sy0, regW, regH);

                FSharpOption<double[]> flatMasterOrNone = GetOrLoadConcurrentTile(refW, refH, cacheDir, masterCache, FindArtifactTileSizeById(masterRecords, source.Spec.FlatId), sx0, sy0, regW, regH);

                FSharpOption<double[]> biasMasterUsed = null;

                FSharpOption<double[]> darkMasterUsed = null;

                // Master denoising applies to bias and dark only. The flat master is always used
                // as loaded.
                if (masterDenoise)
                {
                    FSharpOption<double[]> denoisedBiasMaster;

                    if (biasMasterOrNone != null)
                    {
                        double[] arr = biasMasterOrNone.Value;
                        denoisedBiasMaster = FSharpOption<double[]>.Some(Denoise.denoiseMasterPreservingHot(Denoise.NoiseModel.AutoEstimate, denoiseLevels, denoiseHotK, arr, regW, regH));
                    }
                    else
                    {
                        denoisedBiasMaster = null;
                    }

                    biasMasterUsed = denoisedBiasMaster;

                    FSharpOption<double[]> denoisedDarkMaster;

                    if (darkMasterOrNone != null)
                    {
                        double[] arr2 = darkMasterOrNone.Value;
                        denoisedDarkMaster = FSharpOption<double[]>.Some(Denoise.denoiseMasterPreservingHot(Denoise.NoiseModel.AutoEstimate, denoiseLevels, denoiseHotK, arr2, regW, regH));
                    }
                    else
                    {
                        denoisedDarkMaster = null;
                    }

                    darkMasterUsed = denoisedDarkMaster;
                }
                else
                {
                    biasMasterUsed = biasMasterOrNone;
                    darkMasterUsed = darkMasterOrNone;
                }

                long t2 = Stopwatch.GetTimestamp();

                // Calibration writes back into region over all regW*regH pixels, using the
                // per-source bias, dark and flat scales.
                global::FensaTor.PreProcessing.Calibration.composeCalibratedInPlace(source.Spec.BiasScale, biasMasterUsed, darkMasterUsed, source.Spec.DarkScale, flatMasterOrNone, source.Spec.FlatScale, 0.0, region, regW * regH);

                long t3 = Stopwatch.GetTimestamp();

                // When repair is off, t3b stays equal to t3, so repairPart[i] is 0 and
                // normalizePart measures from the end of calibration.
                long t3b = t3;

                FSharpOption<PixelRepair.RepairParams> repairParams = this.repairParams;

                if (repairParams != null)
                {
                    PixelRepair.RepairParams value2 = repairParams.Value;
                    // Repair candidates come from the dark master when one is found. Without a
                    // dark master, candBuf is None and repair runs without candidate guidance.
                    FSharpOption<Tuple<string, int>> darkCandInfos = FindArtifactTileSizeById(masterRecords, source.Spec.DarkId);

                    FSharpOption<byte[]> candBuf;

                    if (darkCandInfos != null)
                    {
                        Tuple<string, int> tuple3 = darkCandInfos.Value;
                        int candTs = tuple3.Item2;
                        string id = tuple3.Item1;
                        byte[] buf = ArrayModule.ZeroCreate<byte>(regW * regH);
                        darkCandCache.Value.GatherCandidates(id, candTs, sx0, sy0, sx0 + regW, sy0 + regH, buf);
                        candBuf = FSharpOption<byte[]>.Some(buf);
                    }
                    else
                    {
                        candBuf = null;
                    }

                    byte[] classBuf = ArrayModule.ZeroCreate<byte>(regW * regH);

                    // bxb supplies the frame centre for repair; when absent it falls back to 0.0.
                    FSharpOption<double> flatCenter = source.Record.bxb;

                    double frameCenter;

                    if (flatCenter != null)
                    {
                        frameCenter = flatCenter.Value;
                    }
                    else
                    {
                        frameCenter = 0.0;
                    }

                    // Repairs region in place and writes a per-pixel class into classBuf. The
                    // counts are stored per source below.
                    PixelRepair.RepairCounts repairCounts = PixelRepair.repairMapCountedInPlace(value2, frameCenter, candBuf, region, regW, regH, classBuf);

                    int hotCount = repairCounts.Hot;

                    int coldCount = repairCounts.Cold;

                    repairedHotPart[i] = hotCount;

                    repairedColdPart[i] = coldCount;

                    guidedHotPart[i] = repairCounts.GuidedHot;

                    guidedColdPart[i] = repairCounts.GuidedCold;

                    statOnlyHotPart[i] = repairCounts.StatOnlyHot;

                    statOnlyColdPart[i] = repairCounts.StatOnlyCold;

                    // The repair maps are updated only when at least one pixel was repaired, which
                    // skips the per-pixel back-mapping for clean sources.
                    if (hotCount + coldCount > 0)
                    {
                        int row = 0;
                        if (cropHeight - 1 >= row)
                        {
                            while (true)
                            {
                                double chunkRY = cropTopRef.contents + row;

                                int col = 0;
                                if (cropWidth - 1 >= col)
                                {
                                    while (true)
                                    {
                                        double chunkRX = cropLeftRef.contents + col;

                                        // Each crop pixel is mapped through the inverse transform
                                        // to find which source pixel feeds it.
                                        Tuple<double, double> chunkRef = SpatialMatch.applyTransform(inverses[i], chunkRX, chunkRY);

                                        double refCy = chunkRef.Item2;

                                        double refCx = chunkRef.Item1;

                                        // Rounding picks the nearest source pixel relative to the
                                        // region origin. Pixels that map outside the region box
                                        // are skipped.
                                        int srcLx = (int)Math.Round(refCx - sx0);

                                        int srcLy = (int)Math.Round(refCy - sy0);

                                        if (srcLx >= 0 && srcLx < regW && srcLy >= 0 && srcLy < regH)
                                        {
                                            // Index into the output window. Example: originX=0,
                                            // cropLeft=128, col=3 gives column 131, plus the row
                                            // offset (cropTop-originY+row)*outW.
                                            int outIdx = (cropTopRef.contents - originY + row) * outW + (cropLeftRef.contents - originX + col);

                                            // Class byte 1 becomes 0 (hot) and 2 becomes 1 (cold).
                                            // Byte 0 becomes -1 and matches neither branch, so
                                            // that pixel is not counted.
                                            int bklass = classBuf[srcLy * regW + srcLx] - 1;

                                            if (bklass == 0)
                                            {
                                                // Interlocked increments are used because sources
                                                // run through this same code and can map onto the
                                                // same output pixel.
                                                Interlocked.Increment(ref repairMapHotAcc[outIdx]);
                                            }
                                            else if (bklass == 1)
                                            {
                                                Interlocked.Increment(ref repairMapColdAcc[outIdx]);
                                            }
                                        }

                                        col = col + 1;

                                        if (col == cropWidth)
                                        {
                                            break;
                                        }
                                    }
                                }

                                row = row + 1;

                                if (row == cropHeight)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    t3b = Stopwatch.GetTimestamp();
                }

                repairPart[i] = t3b - t3;

                // Per-frame denoise runs only when denoiseMode is exactly "perframe"; the
                // comparison is ordinal and case-sensitive.
                if (global::System.String.Equals(denoiseMode, "perframe"))
                {
                    if (region == null)
                    {
                        throw new ArgumentNullException("array");
                    }

                    // An empty region throws here instead of producing an undefined minimum.
                    if (region.Length == 0)
                    {
                        throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                    }

                    double locmin = region[0];
                    for (int i2 = 1; i2 < region.Length; i2++)
                    {
                        double v = region[i2];
                        if (v < locmin)
                        {
                            locmin = v;
                        }
                    }

                    double floorMin = locmin;

                    // The noise floor lifts negative data above zero and adds at least one unit.
                    // Example: min -20, read noise 3 gives 20 + max(1, 12) = 32; min 5, read noise
                    // 0.1 gives 0 + 1 = 1.
                    double floor = Math.Max(0.0, -floorMin) + Math.Max(1.0, 4.0 * resolvedReadNoise);

                    Denoise.denoiseTile(Denoise.NoiseModel.NewParametric(resolvedGain, resolvedReadNoise, floor), denoiseLevels, region, regW, regH);
                }

                // Localized normalization subtracts this source's background surface over the box
                // and scales by gn. The global branch below instead maps the source's median and
                // sigma onto the reference values.
                if (localizedNormalization)
                {
                    FSharpOption<double> tileWideSigma = source.Record.bxe;

                    double gl;

                    if (tileWideSigma != null)
                    {
                        gl = tileWideSigma.Value;
                    }
                    else
                    {
                        gl = refMad.contents;
                    }

                    double num3;

                    // gn is refMad over the source's bxe. Example: refMad 4, bxe 8 gives 0.5. A
                    // missing bxe makes gl equal to refMad, so gn is 1. Any non-positive value
                    // also gives 1.
                    if (gl > 0.0 && refMad.contents > 0.0)
                    {
                        num3 = refMad.contents / gl;
                    }
                    else
                    {
                        num3 = 1.0;
                    }

                    double gn = num3;

                    LocalSurface.subtractScaleRegionInPlace(srcBgMedianSurf[i], gn, sx0, sy0, regW, regH, region);
                }
                else
                {
                    // Without bxc the source median defaults to the reference median, and without
                    // bxe the sigma defaults to 0.0 before both go to normalizeInPlace.
                    FSharpOption<double> tileWideMedian2 = source.Record.bxc;

                    double num4;

                    if (tileWideMedian2 != null)
                    {
                        num4 = tileWideMedian2.Value;
                    }
                    else
                    {
                        num4 = refMedian.contents;
                    }

                    double num5;

                    FSharpOption<double> tileWideSigma3 = source.Record.bxe;

                    if (tileWideSigma3 != null)
                    {
                        num5 = tileWideSigma3.Value;
                    }
                    else
                    {
                        num5 = 0.0;
                    }

                    Integration.normalizeInPlace(refMedian.contents, refMad.contents, num4, num5, request.GridStrategy, region, regW * regH);

                    // The pedestal is added only in this global branch, and only for sources that
                    // have masters and a non-zero resolved pedestal.
                    if (source.Spec.HasMasters && resolvedPedestal != 0.0)
                    {
                        int j = 0;
                        if (regW * regH - 1 >= j)
                        {
                            while (true)
                            {
                                region[j] = region[j] + resolvedPedestal;

                                j = j + 1;

                                if (j == regW * regH)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                long t4 = Stopwatch.GetTimestamp();

                // Resamples the processed region into warped[i] over the crop rectangle using the
                // chosen interpolation. This fills the slot that non-overlapping sources set to
                // NaN instead.
                Warp.warpChunkFromRegion(inverses[i], interpMethod, region, regW, regH, sx0, sy0, cropLeftRef.contents, cropTopRef.contents, cropWidth, cropHeight, warped[i]);

                long t5 = Stopwatch.GetTimestamp();

                // Timings are written last. normalizePart starts at t3b, so it covers per-frame
                // denoise plus normalization but not repair.
                readLightPart[i] = t1 - t0;

                readMasterPart[i] = t2 - t1;

                calibratePart[i] = t3 - t2;

                normalizePart[i] = t4 - t3b;

                warpPart[i] = t5 - t4;
            }
        }

        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        internal sealed partial class ChunkIntegrationState
        {
            public ApiContracts.LocalIntegrateRequest request;

            public int numSources;

            /// <summary>
            /// F# option: null stands for None.
            /// </summary>
            public FSharpOption<string> rejParamsOpt;

            public double[][] warped;

            public double[] chunkResult;

            public int[] chunkCov;

            public int[] chunkSurv;

            public double[] localWeights;

            public int SourceCount;

            public int perPart;

            public long[] partRej;

            /// <summary>
            /// F# option: null stands for None.
            /// </summary>
            public FSharpOption<global::FensaTor.PreProcessing.Integration.RejectionTally[]> partTallies;
        }
    }
}
