/*
 * Supplies the small function objects that aligned integration passes around as F# functions. Most
 * of them read one quality field from either a request body (as a nullable) or stored settings (as
 * an option), and lift those reads over an optional settings record. Two caches, keyed by entry id
 * and shared through the dictionaries passed in, hold each frame's sidecar stars and small render
 * plane. SurfaceFitter builds each frame's median and MAD surfaces, and SourceWeightedSampler
 * combines them across frames at the reference grid's cell centres. AlignedSourceFactory and
 * ReferenceGroupFilter pick and build the frames, and three predicates split them by calibration
 * completeness.
 */
using System;
using System.Collections.Concurrent;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;
using DetectedStar = FensaTor.PreProcessing.Stars.DetectedStar;

namespace FensaTor.Desktop;

public static partial class StackService
{
    public static partial class AlignedIntegration
    {
        internal sealed partial class LayerQualitySelector : FSharpFunc<FSharpOption<StoredIntegrationQualitySettings>, FSharpOption<double>>
        {
            /// <summary>
            /// Lifts getL over an optional settings record: no settings gives no value, otherwise
            /// the result is whatever getL gives for the contained record.
            /// </summary>
            public override FSharpOption<double> Invoke(FSharpOption<StoredIntegrationQualitySettings> l)
            {
                // A null FSharpOption is None, so this check is how an absent settings record is
                // detected.
                if (l == null)
                {
                    return null;
                }
                return getL.Invoke(l.Value);
            }
        }

        /// <summary>
        /// Reads Fwhm from a request body as a nullable double; SettingsOptionalSelector reads the
        /// same field from stored settings as an option, so the two sources can be handled by the
        /// same code.
        /// </summary>
        internal sealed class QualityBodyNullableSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodyNullableSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.Fwhm;
            }

            /// <summary>
            /// A shared instance: the selector holds no state, so one object serves every call.
            /// </summary>
            internal static readonly QualityBodyNullableSelector Instance = new QualityBodyNullableSelector();
        }

        /// <summary>
        /// Stored-settings counterpart of QualityBodyNullableSelector, giving the Fwhm option
        /// unchanged.
        /// </summary>
        internal sealed class SettingsOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.Fwhm;
            }

            internal static readonly SettingsOptionalSelector Instance = new SettingsOptionalSelector();
        }

        /// <summary>
        /// Reads Hfr from the request body; paired with SettingsAltOptionalSelector for the stored
        /// form.
        /// </summary>
        internal sealed class QualityBodyAltNullableSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodyAltNullableSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.Hfr;
            }

            internal static readonly QualityBodyAltNullableSelector Instance = new QualityBodyAltNullableSelector();
        }

        /// <summary>
        /// Gives the stored Hfr option as is, with None when the setting was never stored.
        /// </summary>
        internal sealed class SettingsAltOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsAltOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.Hfr;
            }

            internal static readonly SettingsAltOptionalSelector Instance = new SettingsAltOptionalSelector();
        }

        /// <summary>
        /// Reads Eccentricity from the request body; paired with SettingsThirdOptionalSelector.
        /// </summary>
        internal sealed class QualityBodyThirdSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodyThirdSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.Eccentricity;
            }

            internal static readonly QualityBodyThirdSelector Instance = new QualityBodyThirdSelector();
        }

        /// <summary>
        /// Stored-settings side of the Eccentricity pair.
        /// </summary>
        internal sealed class SettingsThirdOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsThirdOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.Eccentricity;
            }

            internal static readonly SettingsThirdOptionalSelector Instance = new SettingsThirdOptionalSelector();
        }

        /// <summary>
        /// Reads StarCount from the request body as a nullable double, typed the same as the other
        /// numeric quality fields.
        /// </summary>
        internal sealed class QualityBodyFourthSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodyFourthSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.StarCount;
            }

            internal static readonly QualityBodyFourthSelector Instance = new QualityBodyFourthSelector();
        }

        /// <summary>
        /// Stored StarCount option; same double option type as the other stored numeric fields.
        /// </summary>
        internal sealed class SettingsFourthOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsFourthOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.StarCount;
            }

            internal static readonly SettingsFourthOptionalSelector Instance = new SettingsFourthOptionalSelector();
        }

        /// <summary>
        /// Reads Snr from the request body; paired with SettingsFifthOptionalSelector.
        /// </summary>
        internal sealed class QualityBodyFifthSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodyFifthSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.Snr;
            }

            internal static readonly QualityBodyFifthSelector Instance = new QualityBodyFifthSelector();
        }

        /// <summary>
        /// Stored-settings side of the Snr pair.
        /// </summary>
        internal sealed class SettingsFifthOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsFifthOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.Snr;
            }

            internal static readonly SettingsFifthOptionalSelector Instance = new SettingsFifthOptionalSelector();
        }

        /// <summary>
        /// Reads Background from the request body; paired with SettingsSixthOptionalSelector.
        /// </summary>
        internal sealed class QualityBodySixthSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodySixthSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.Background;
            }

            internal static readonly QualityBodySixthSelector Instance = new QualityBodySixthSelector();
        }

        /// <summary>
        /// Stored-settings side of the Background pair.
        /// </summary>
        internal sealed class SettingsSixthOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsSixthOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.Background;
            }

            internal static readonly SettingsSixthOptionalSelector Instance = new SettingsSixthOptionalSelector();
        }

        /// <summary>
        /// Reads MinWeight from the request body; paired with SettingsSeventhOptionalSelector.
        /// </summary>
        internal sealed class QualityBodySeventhSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, double?>
        {
            internal QualityBodySeventhSelector()
            {
            }

            public override double? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.MinWeight;
            }

            internal static readonly QualityBodySeventhSelector Instance = new QualityBodySeventhSelector();
        }

        /// <summary>
        /// Stored-settings side of the MinWeight pair.
        /// </summary>
        internal sealed class SettingsSeventhOptionalSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>>
        {
            internal SettingsSeventhOptionalSelector()
            {
            }

            public override FSharpOption<double> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.MinWeight;
            }

            internal static readonly SettingsSeventhOptionalSelector Instance = new SettingsSeventhOptionalSelector();
        }

        /// <summary>
        /// Gives the stored Iters option, or None when there is no settings record at all, so both
        /// cases reach the caller as None.
        /// </summary>
        internal sealed class SettingsIntegerSelector : FSharpFunc<FSharpOption<StoredIntegrationQualitySettings>, FSharpOption<int>>
        {
            internal SettingsIntegerSelector()
            {
            }

            public override FSharpOption<int> Invoke(FSharpOption<StoredIntegrationQualitySettings> l)
            {
                if (l == null)
                {
                    return null;
                }
                // Iters is already an int option, so it is returned without wrapping; a stored
                // record without Iters also gives None.
                return l.Value.Iters;
            }

            internal static readonly SettingsIntegerSelector Instance = new SettingsIntegerSelector();
        }

        /// <summary>
        /// Boolean version of the optional-settings lift: the field getter is passed to the
        /// constructor rather than fixed in the class.
        /// </summary>
        internal sealed class SettingsBoolProjection : FSharpFunc<FSharpOption<StoredIntegrationQualitySettings>, FSharpOption<bool>>
        {
            public FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<bool>> getL;

            internal SettingsBoolProjection(FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<bool>> getL)
            {
                this.getL = getL;
            }

            public override FSharpOption<bool> Invoke(FSharpOption<StoredIntegrationQualitySettings> l)
            {
                if (l == null)
                {
                    return null;
                }
                // Only reached when settings exist, so l.Value cannot fail here.
                return getL.Invoke(l.Value);
            }
        }

        /// <summary>
        /// Reads ContributionValidation from the request body as a nullable bool; paired with
        /// SettingsOptionalBoolSelector.
        /// </summary>
        internal sealed class QualityBodyNullableBoolSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, bool?>
        {
            internal QualityBodyNullableBoolSelector()
            {
            }

            public override bool? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.ContributionValidation;
            }

            internal static readonly QualityBodyNullableBoolSelector Instance = new QualityBodyNullableBoolSelector();
        }

        /// <summary>
        /// Stored ContributionValidation option, None when never set.
        /// </summary>
        internal sealed class SettingsOptionalBoolSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<bool>>
        {
            internal SettingsOptionalBoolSelector()
            {
            }

            public override FSharpOption<bool> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.ContributionValidation;
            }

            internal static readonly SettingsOptionalBoolSelector Instance = new SettingsOptionalBoolSelector();
        }

        /// <summary>
        /// Reads BestContiguous from the request body; paired with SettingsAltBoolSelector.
        /// </summary>
        internal sealed class QualityBodyAltBoolSelector : FSharpFunc<ApiContracts.IntegrationQualityBody, bool?>
        {
            internal QualityBodyAltBoolSelector()
            {
            }

            public override bool? Invoke(ApiContracts.IntegrationQualityBody q)
            {
                return q.BestContiguous;
            }

            internal static readonly QualityBodyAltBoolSelector Instance = new QualityBodyAltBoolSelector();
        }

        /// <summary>
        /// Stored-settings side of the BestContiguous pair.
        /// </summary>
        internal sealed class SettingsAltBoolSelector : FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<bool>>
        {
            internal SettingsAltBoolSelector()
            {
            }

            public override FSharpOption<bool> Invoke(StoredIntegrationQualitySettings s)
            {
                return s.BestContiguous;
            }

            internal static readonly SettingsAltBoolSelector Instance = new SettingsAltBoolSelector();
        }

        /// <summary>
        /// Tests whether a double option is Some, because None is represented as null; usable as a
        /// filter to keep only the fields that were set.
        /// </summary>
        internal sealed class OptionalDoubleHasValue : FSharpFunc<FSharpOption<double>, bool>
        {
            internal OptionalDoubleHasValue()
            {
            }

            public override bool Invoke(FSharpOption<double> option)
            {
                return option != null;
            }

            internal static readonly OptionalDoubleHasValue Instance = new OptionalDoubleHasValue();
        }

        /// <summary>
        /// Returns the preset's cxb flag unchanged, so the preset passes exactly when that flag is
        /// true.
        /// </summary>
        internal sealed class PresetEnabledPredicate : FSharpFunc<IntegrationPresetRecord, bool>
        {
            internal PresetEnabledPredicate()
            {
            }

            public override bool Invoke(IntegrationPresetRecord p)
            {
                return p.cxb;
            }

            internal static readonly PresetEnabledPredicate Instance = new PresetEnabledPredicate();
        }

        // Loads a frame's detected stars from its sidecar; an empty set when there is none.
        internal sealed class StarsSidecarLoader
        {
            /// <summary>
            /// Tile service handed to the sidecar reader for every lookup.
            /// </summary>
            public TileService tiles;

            public StarsSidecarLoader(TileService tiles)
            {
                this.tiles = tiles;
            }

            /// <summary>
            /// The sidecar read gives a tuple when it finds stars; only its first item, the star
            /// array, is kept here.
            /// </summary>
            internal DetectedStar[] Invoke(string key)
            {
                var loaded = AlignmentEval.loadStarsFromSidecar(tiles, key);
                if (loaded != null)
                {
                    return loaded.Value.Item1;
                }
                // Array.Empty gives one shared empty array, so frames without a sidecar do not
                // allocate.
                return Array.Empty<DetectedStar>();
            }
        }

        // Memoises the sidecar stars by entry id.
        internal sealed class CachedStarsLoader : FSharpFunc<string, DetectedStar[]>
        {
            public TileService tiles;
            /// <summary>
            /// Shared with the caller; entries persist for the dictionary's lifetime, including the
            /// empty arrays for frames with no sidecar.
            /// </summary>
            public ConcurrentDictionary<string, DetectedStar[]> cache;

            internal CachedStarsLoader(TileService tiles, ConcurrentDictionary<string, DetectedStar[]> cache)
            {
                this.tiles = tiles;
                this.cache = cache;
            }

            public override DetectedStar[] Invoke(string id)
            {
                // GetOrAdd runs the sidecar load only for ids not yet cached, so a missing sidecar
                // is also remembered and not re-read. Under concurrent calls ConcurrentDictionary
                // may run the factory more than once for the same id, but it keeps a single stored
                // value.
                return cache.GetOrAdd(id, new Func<string, DetectedStar[]>(new StarsSidecarLoader(tiles).Invoke));
            }
        }

        /// <summary>
        /// Reads one frame's small render plane, whose expected size is l1w * l1h samples.
        /// </summary>
        internal sealed class L1FrameReader
        {
            public TileService tiles;
            public int l1w;
            public int l1h;

            public L1FrameReader(TileService tiles, int l1w, int l1h)
            {
                this.tiles = tiles;
                this.l1w = l1w;
                this.l1h = l1h;
            }

            internal FSharpOption<double[]> Invoke(string id)
            {
                // The plane length is passed as the product of width and height; for example, l1w
                // = 64 and l1h = 48 ask for 3072 samples.
                return readL1Frame(tiles, l1w * l1h, id);
            }
        }

        // Memoises the small render plane by entry id; no id, no plane.
        internal sealed class CachedL1FrameLoader : FSharpFunc<FSharpOption<string>, FSharpOption<double[]>>
        {
            public TileService tiles;
            public int l1w;
            public int l1h;
            /// <summary>
            /// The cache stores the option itself, so a frame whose plane could not be read is
            /// cached as None and not retried.
            /// </summary>
            public ConcurrentDictionary<string, FSharpOption<double[]>> cache;

            internal CachedL1FrameLoader(TileService tiles, int l1w, int l1h, ConcurrentDictionary<string, FSharpOption<double[]>> cache)
            {
                this.tiles = tiles;
                this.l1w = l1w;
                this.l1h = l1h;
                this.cache = cache;
            }

            public override FSharpOption<double[]> Invoke(FSharpOption<string> id)
            {
                // No id means there is nothing to look up, so None is returned without touching
                // the cache.
                if (id == null)
                {
                    return null;
                }
                // A new reader is built on each call, but it runs only when the id is not yet
                // cached.
                return cache.GetOrAdd(id.Value, new Func<string, FSharpOption<double[]>>(new L1FrameReader(tiles, l1w, l1h).Invoke));
            }
        }

        // Fits a frame's median and MAD surfaces on the 8x6 cell grid; empty cells take the frame-wide level.
        internal sealed class SurfaceFitter : FSharpFunc<AlignedSource, Tuple<LocalSurface.Surface, LocalSurface.Surface>>
        {
            /// <summary>
            /// Reference frame width and height in pixels; every surface is fitted over the
            /// reference frame's extent.
            /// </summary>
            public int refW;
            public int refH;
            /// <summary>
            /// Frame-wide median and MAD levels used when the frame's own record has none.
            /// </summary>
            public double refMedian;
            public double refMad;
            /// <summary>
            /// Gives per-cell medians, MADs and sample counts for a source, in an 8-column by 6-row
            /// grid (48 cells, row-major).
            /// </summary>
            public FSharpFunc<AlignedSource, Tuple<double[], double[], int[]>> cellStats;

            internal SurfaceFitter(int refW, int refH, double refMedian, double refMad, FSharpFunc<AlignedSource, Tuple<double[], double[], int[]>> cellStats)
            {
                this.refW = refW;
                this.refH = refH;
                this.refMedian = refMedian;
                this.refMad = refMad;
                this.cellStats = cellStats;
            }

            public override Tuple<LocalSurface.Surface, LocalSurface.Surface> Invoke(AlignedSource s)
            {
                // bxc, when present, becomes the frame's median level, and bxe below becomes its
                // MAD; each falls back to the reference level.
                var medianOpt = s.Record.bxc;
                double median = medianOpt != null ? medianOpt.Value : refMedian;
                var madOpt = s.Record.bxe;
                double mad = madOpt != null ? madOpt.Value : refMad;
                // The arrays returned here are changed in place below, so a caller that keeps them
                // sees the filled values.
                var stats = cellStats.Invoke(s);
                double[] medians = stats.Item1;
                double[] mads = stats.Item2;
                int[] counts = stats.Item3;
                // Runs over all 48 cells, so each array returned by cellStats must hold at least
                // 48 entries.
                for (int cell = 0; cell < 48; cell++)
                {
                    // A cell with no samples has no statistic of its own; it takes the frame-wide
                    // level so that the fit is not pulled towards zero. The count still goes to
                    // fitGrid unchanged.
                    if (counts[cell] == 0)
                    {
                        medians[cell] = median;
                        mads[cell] = mad;
                    }
                }
                // Both surfaces use the same 8x6 grid, counts and final argument, and differ only
                // in their cell values and fallback level.
                return new Tuple<LocalSurface.Surface, LocalSurface.Surface>(
                    LocalSurface.fitGrid(refW, refH, 8, 6, medians, counts, median, 1),
                    LocalSurface.fitGrid(refW, refH, 8, 6, mads, counts, mad, 1));
            }
        }

        // The weighted mean of every covering frame's scaled surface at one grid cell centre; NaN where none covers it.
        internal sealed class SourceWeightedSampler : FSharpFunc<int, double>
        {
            /// <summary>
            /// refW and refH give both the grid geometry and the bounds each source coordinate must
            /// fall within.
            /// </summary>
            public int refW;
            public int refH;
            public AlignedSource[] sources;
            /// <summary>
            /// Arrays indexed together by source k: the inverse transform (reference to source
            /// coordinates), weight, scale and fitted surface.
            /// </summary>
            public SpatialMatch.SimilarityTransform[] inverses;
            public double[] sourceWeights;
            public double[] scales;
            public LocalSurface.Surface[] surfs;

            internal SourceWeightedSampler(int refW, int refH, AlignedSource[] sources, SpatialMatch.SimilarityTransform[] inverses, double[] sourceWeights, double[] scales, LocalSurface.Surface[] surfs)
            {
                this.refW = refW;
                this.refH = refH;
                this.sources = sources;
                this.inverses = inverses;
                this.sourceWeights = sourceWeights;
                this.scales = scales;
                this.surfs = surfs;
            }

            /// <summary>
            /// Cell index i is row-major on the 8x6 grid, so i must be in 0..47.
            /// </summary>
            public override double Invoke(int i)
            {
                // Cell centres: column i % 8 and row i / 8, each offset by half a cell. For
                // example, refW = 800, refH = 600 and i = 9 give column 1 and row 1, so x = 1.5 *
                // 800 / 8 = 150 and y = 1.5 * 600 / 6 = 150.
                double x = (i % 8 + 0.5) * refW / 8;
                double y = (i / 8 + 0.5) * refH / 6;
                double weighted = 0.0;
                double totalWeight = 0.0;
                for (int k = 0; k < sources.Length; k++)
                {
                    // Maps the reference cell centre into source k's pixel coordinates so that its
                    // surface is sampled where that source saw the same sky.
                    var mapped = SpatialMatch.applyTransform(inverses[k], x, y);
                    double sy = mapped.Item2;
                    double sx = mapped.Item1;
                    // Only sources whose mapped point lands inside the image bounds contribute;
                    // the bounds are the reference dimensions.
                    if (sx >= 0.0 && sy >= 0.0 && sx < refW && sy < refH)
                    {
                        // The weight comes from SourceWeightOrOne for index k; the scale
                        // multiplies only the sampled value, not the weight, so scales change the
                        // mean, not how sources are balanced.
                        double w = SourceWeightOrOne(sourceWeights, k);
                        weighted = weighted + w * scales[k] * LocalSurface.sample(surfs[k], sx, sy);
                        totalWeight = totalWeight + w;
                    }
                }
                // With no covering source the total weight stays 0, and NaN is returned instead of
                // dividing by zero.
                if (totalWeight > 0.0)
                {
                    // Normalised weighted mean; for example, weights 1 and 3 with scaled samples
                    // 100 and 200 give (100 + 600) / 4 = 175.
                    return weighted / totalWeight;
                }
                return double.NaN;
            }
        }

        /// <summary>
        /// Drops cells that no source covered, that is, the NaN results of SourceWeightedSampler.
        /// </summary>
        internal sealed class NotNaNPredicate : FSharpFunc<double, bool>
        {
            internal NotNaNPredicate()
            {
            }

            public override bool Invoke(double v)
            {
                return !double.IsNaN(v);
            }

            internal static readonly NotNaNPredicate Instance = new NotNaNPredicate();
        }

        // Builds an aligned source from a frame's stored alignment to the reference and its calibration.
        internal sealed class AlignedSourceFactory : FSharpFunc<ArtifactRecord, AlignedSource>
        {
            /// <summary>
            /// Stores and lookups needed to turn a frame record into an aligned source; refRecord
            /// is the reference every alignment is taken against.
            /// </summary>
            public Catalog catalog;
            public FrameCalibrationStore sessionCalibration;
            public RigLogbookStore rigLogbook;
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            public AlignmentStore alignments;
            public ArtifactRecord refRecord;

            internal AlignedSourceFactory(Catalog catalog, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, AlignmentStore alignments, ArtifactRecord refRecord)
            {
                this.catalog = catalog;
                this.sessionCalibration = sessionCalibration;
                this.rigLogbook = rigLogbook;
                this.flatNightOf = flatNightOf;
                this.alignments = alignments;
                this.refRecord = refRecord;
            }

            public override AlignedSource Invoke(ArtifactRecord r)
            {
                // Looks up the alignment keyed by reference bux then frame bux; .Value on None (a
                // null option) throws, so this must run only on frames with a stored alignment, as
                // ReferenceGroupFilter checks.
                AlignmentRecord alignment = FSharpFunc<string, string>.InvokeFast<FSharpOption<AlignmentRecord>>(alignments.cyn, refRecord.bux, r.bux).Value;
                // The frame's session calibration lookup, which may be empty, is turned into a
                // calibration spec by the catalog.
                CalibrationSpec spec = Projections.frameCalibrationSpecOf(catalog, sessionCalibration.TryGet.Invoke(r.bux));
                // The six alignment fields cxm to cxr become the similarity transform, and
                // completeness is derived from the rig logbook, the flat-night lookup, the record
                // and the spec just built.
                return new AlignedSource(
                    r,
                    new SpatialMatch.SimilarityTransform(alignment.cxm, alignment.cxn, alignment.cxo, alignment.cxp, alignment.cxq, alignment.cxr),
                    spec,
                    Projections.frameCompleteness(rigLogbook.cuu, flatNightOf, r, spec));
            }
        }

        // Light frames of the reference's target and group (and filter), other than the reference, with a fitted alignment to it.
        internal sealed class ReferenceGroupFilter : FSharpFunc<ArtifactRecord, bool>
        {
            /// <summary>
            /// The frame must match the reference's target key (cuz), groupTok and optional filter,
            /// and also must not be the reference itself.
            /// </summary>
            public AlignmentStore alignments;
            public TargetKey key;
            public ArtifactRecord refRecord;
            public FSharpOption<string> filter;
            public string groupTok;

            internal ReferenceGroupFilter(AlignmentStore alignments, TargetKey key, ArtifactRecord refRecord, FSharpOption<string> filter, string groupTok)
            {
                this.alignments = alignments;
                this.key = key;
                this.refRecord = refRecord;
                this.filter = filter;
                this.groupTok = groupTok;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Only records whose bvc is "Frame" and bvd is "Light" are considered; every other
                // record is rejected at once.
                if (string.Equals(r.bvc, "Frame") && string.Equals(r.bvd, "Light"))
                {
                    FSharpOption<string> targetOpt = r.bvn;
                    // A missing target is compared as "Unknown Target", so frames with no target
                    // match only a key whose cuz is that same text.
                    string target = targetOpt != null ? targetOpt.Value : "Unknown Target";
                    if (string.Equals(target, key.cuz))
                    {
                        FSharpOption<string> groupOpt = r.bwv;
                        // A missing group likewise compares as "<unassigned>".
                        string group = groupOpt != null ? groupOpt.Value : "<unassigned>";
                        if (string.Equals(group, groupTok))
                        {
                            // With a filter set, bvo must be Some with the same text; with no
                            // filter, bvo must be None. So a frame with a filter never joins a
                            // filter-less group, and a frame without one never joins a filtered
                            // group.
                            bool filterMatches = filter != null
                                ? LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvo, FSharpOption<string>.Some(filter.Value))
                                : r.bvo == null;
                            // Frames with bwu set are excluded, as is the reference, matched by
                            // bux.
                            if (filterMatches && !r.bwu && !string.Equals(r.bux, refRecord.bux))
                            {
                                // Same keyed lookup (reference bux, frame bux) that
                                // AlignedSourceFactory later reads with .Value, so passing here
                                // guarantees that read succeeds.
                                FSharpOption<AlignmentRecord> alignment = FSharpFunc<string, string>.InvokeFast<FSharpOption<AlignmentRecord>>(alignments.cyn, refRecord.bux, r.bux);
                                if (alignment != null)
                                {
                                    AlignmentRecord record = alignment.Value;
                                    // Only alignments whose cya is "fit" count, and even then the
                                    // frame passes only when cxy is true.
                                    if (string.Equals(record.cya, "fit"))
                                    {
                                        return record.cxy;
                                    }
                                    return false;
                                }
                                return false;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Projects a source to its completeness, for example for grouping or counting sources by
        /// completeness.
        /// </summary>
        internal sealed class CalibrationCompletenessSelector : FSharpFunc<AlignedSource, CalibrationCompleteness>
        {
            internal CalibrationCompletenessSelector()
            {
            }

            public override CalibrationCompleteness Invoke(AlignedSource s)
            {
                return s.Completeness;
            }

            internal static readonly CalibrationCompletenessSelector Instance = new CalibrationCompletenessSelector();
        }

        /// <summary>
        /// True only for FullyCalibrated, compared by F# structural equality.
        /// </summary>
        internal sealed class FullyCalibratedPredicate : FSharpFunc<AlignedSource, bool>
        {
            internal FullyCalibratedPredicate()
            {
            }

            public override bool Invoke(AlignedSource s)
            {
                CalibrationCompleteness completeness = s.Completeness;
                return completeness.Equals(CalibrationCompleteness.FullyCalibrated, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly FullyCalibratedPredicate Instance = new FullyCalibratedPredicate();
        }

        /// <summary>
        /// True only for FlatMissing; it cannot overlap FullyCalibratedPredicate, since the two
        /// test distinct cases.
        /// </summary>
        internal sealed class FlatMissingPredicate : FSharpFunc<AlignedSource, bool>
        {
            internal FlatMissingPredicate()
            {
            }

            public override bool Invoke(AlignedSource s)
            {
                CalibrationCompleteness completeness = s.Completeness;
                return completeness.Equals(CalibrationCompleteness.FlatMissing, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly FlatMissingPredicate Instance = new FlatMissingPredicate();
        }

        internal sealed partial class AlignedSourcePredicate : FSharpFunc<AlignedSource, bool>
        {
            internal AlignedSourcePredicate()
            {
            }

            /// <summary> "Other" in the completeness composition: neither fully calibrated nor only missing a flat. </summary>
            public override bool Invoke(AlignedSource s) =>
                !FullyCalibratedPredicate.Instance.Invoke(s) && !FlatMissingPredicate.Instance.Invoke(s);

            /// <summary>
            /// With FullyCalibratedPredicate and FlatMissingPredicate, this puts every source in
            /// exactly one of three groups.
            /// </summary>
            internal static readonly AlignedSourcePredicate Instance = new AlignedSourcePredicate();
        }
    }
}
