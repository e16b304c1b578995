/*
 * Helpers for integrating a set of aligned frames. They resolve the reference frame and the
 * sources aligned to it, gate and count those sources by calibration completeness, and build
 * per-source quality, background and noise surfaces on an 8 by 6 grid of 48 cells. resolveSet
 * produces the reference record and the source list. qualitySurfacesFor, l1CellStats and
 * localizedNormSurfaces then derive per-source surfaces, and l1CellStats reads through the
 * id-keyed caching loaders returned by sidecarStarsFor and masterL1For. Quality values resolve in
 * a fixed order: an explicit request value, then the first stored layer holding one, then a
 * default.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        /// Batch integration of aligned stacks.
        public static partial class AlignedIntegration
        {
            /// Stores the resolved quality block as the last-used recipe for the
            /// equipment group / object / filter key.
            public static void writeThroughQualityToLastUsed(
                LastUsedIntegrationRecipeStore lastUsed,
                IntegrationPresetStore presets,
                IntegrationQualityConfigStore qualityStore,
                FSharpOption<string> equipmentGroupId,
                string objectName,
                FSharpOption<string> filter,
                FSharpOption<StoredIntegrationQualitySettings> egQuality)
            {
                // The same group, object and filter key is used both to look up and to upsert the
                // last-used record.
                var key = new LastUsedIntegrationRecipeKey(equipmentGroupId, objectName, filter);
                // Absent options are unwrapped to null for storedQualityLayers. egQuality is
                // appended after the stored layers, so any first-match lookup over this list
                // reaches it last.
                FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers = ListModule.Append(
                    storedQualityLayers(
                        qualityStore,
                        equipmentGroupId == null ? null : equipmentGroupId.Value,
                        objectName,
                        filter == null ? null : filter.Value),
                    FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(
                        egQuality,
                        FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Empty));
                // An existing last-used recipe is reused as is. Only when none exists is a full
                // recipe resolution run to obtain one.
                FSharpOption<LastUsedIntegrationRecipeRecord> existing = lastUsed.TryGet.Invoke(key);
                ApiContracts.IntegrationRecipeDto recipe = existing != null
                    ? existing.Value.Recipe
                    : resolveIntegrationRecipe(lastUsed, presets, qualityStore, equipmentGroupId, objectName, filter, egQuality).Recipe;
                // The stored record carries an empty first string, null placeholders, the object
                // name and the current UTC time. Its quality block is resolved from a null request
                // over the combined layers and the chosen recipe.
                FSharpFunc<LastUsedIntegrationRecipeKey, LastUsedIntegrationRecipeRecord>.InvokeFast(
                    lastUsed.Upsert,
                    key,
                    new LastUsedIntegrationRecipeRecord("", null, objectName, null, resolvedQualityBlock(null, layers, recipe), DateTime.UtcNow));
            }

            /// <summary>
            /// Copies nine record fields into the constructor by position, so their order must
            /// match the SourceStats parameter order.
            /// </summary>
            public static Quality.SourceStats sourceStats(ArtifactRecord r)
            {
                return new Quality.SourceStats(
                    r.bxk,
                    r.bxl,
                    r.bxm,
                    r.bxj,
                    r.bxn,
                    r.bxc,
                    r.bxe,
                    r.bxo,
                    r.bxp);
            }

            /// Per-source star-coverage surface for quality-weighted combination,
            /// aligned with `sources`. Empty stars (sidecar missing/unreadable)
            /// collapse to constant one.
            public static LocalSurface.Surface[] qualitySurfacesFor(
                TileService tiles,
                Quality.MetricWeights weights,
                bool on,
                AlignedSource[] sources)
            {
                // Array.ConvertAll keeps the result index-for-index with sources.
                return Array.ConvertAll(sources, source =>
                {
                    // When weighting is off, no sidecar is read and every source gets the same
                    // unit surface.
                    if (!on)
                    {
                        return LocalSurface.constant(1d);
                    }
                    // The sidecar is looked up by the record's bux id. The tuple holds the star
                    // array and two integers, which are passed straight through.
                    FSharpOption<Tuple<Stars.DetectedStar[], int, int>> sidecar =
                        AlignmentEval.loadStarsFromSidecar(tiles, source.Record.bux);
                    // A missing sidecar and an empty star list both fall back to the constant 1
                    // surface, so such a source keeps a neutral multiplier.
                    if (sidecar != null && sidecar.Value.Item1.Length > 0)
                    {
                        return LocalSurface.qualityMultiplierSurface(
                            weights, sidecar.Value.Item1, sidecar.Value.Item2, sidecar.Value.Item3, 8, 6, 3);
                    }
                    return LocalSurface.constant(1d);
                });
            }

            /// Sidecar-star loader, cached per frame id.
            public static FSharpFunc<string, Stars.DetectedStar[]> sidecarStarsFor(TileService tiles)
            {
                // Each call builds a fresh cache, so caching lasts only as long as the returned
                // loader. A concurrent dictionary lets that loader be shared across parallel work.
                var cache = new ConcurrentDictionary<string, Stars.DetectedStar[]>();
                return new CachedStarsLoader(tiles, cache);
            }

            /// File-backed fast path for integrate's setup: the raw L1 cell sums.
            internal static FSharpOption<double[]> readL1Frame(TileService tiles, int expected, string id)
            {
                // Only a Ready tile result is decoded. Every other result yields None.
                if (tiles.TryGetOrDecode.Invoke(id) is TileResult.Ready ready)
                {
                    double[] f = Integration.decompressTile(SampleFormat.UInt16, ready.Item);
                    // A frame shorter than the expected cell count is rejected. A longer one is
                    // returned unchanged.
                    if (f.Length >= expected)
                    {
                        return FSharpOption<double[]>.Some(f);
                    }
                    return null;
                }
                return null;
            }

            /// Master L1 loader at the reference's L1 dimensions, shared by the
            /// per-source cell stats.
            public static FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1For(TileService tiles, int refW, int refH)
            {
                // Every master is loaded at the reference's L1 dimensions, so calibration arrays
                // line up with the source frames read in l1CellStats.
                Tuple<int, int> dims = Decode.l1Dimensions(refW, refH);
                int gw = dims.Item1;
                int gh = dims.Item2;
                // The cache is keyed by master id and is new for each returned loader.
                var cache = new ConcurrentDictionary<string, FSharpOption<double[]>>();
                return new CachedL1FrameLoader(tiles, gw, gh, cache);
            }

            /// Per-source L1 grid cell stats, calibrated with the source's masters;
            /// zeros when the L1 frame is unreadable.
            public static Tuple<double[], double[], int[]> l1CellStats(
                TileService tiles,
                FSharpFunc<string, Stars.DetectedStar[]> starsFor,
                FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1,
                int refW,
                int refH,
                AlignedSource s)
            {
                // These are the same dimensions masterL1For uses, which keeps source frames and
                // masters the same length.
                Tuple<int, int> dims = Decode.l1Dimensions(refW, refH);
                int gw = dims.Item1;
                int gh = dims.Item2;
                FSharpOption<double[]> raw = readL1Frame(tiles, gw * gh, s.Record.bux);
                // An unreadable frame yields three zero arrays of 48 entries each, one per cell of
                // the 8 by 6 grid, so callers still get correctly sized stats.
                if (raw == null)
                {
                    return new Tuple<double[], double[], int[]>(new double[48], new double[48], new int[48]);
                }
                double[] f0 = raw.Value;
                // Each master id is an option from the calibration spec. The loader receives it as
                // is, so an absent id yields an absent master.
                FSharpOption<double[]> mdark = masterL1.Invoke(s.Spec.DarkId);
                FSharpOption<double[]> mflat = masterL1.Invoke(s.Spec.FlatId);
                FSharpOption<double[]> mdbias = masterL1.Invoke(s.Spec.BiasId);
                // Calibrates f0 in place over gw*gh values, using the source's bias, dark and flat
                // scales, before the cell statistics are taken.
                Calibration.composeCalibratedInPlace(
                    s.Spec.BiasScale, mdbias, mdark, s.Spec.DarkScale, mflat, s.Spec.FlatScale, 0d, f0, gw * gh);
                // Cell stats use the same 8 by 6 grid and the stars detected for this frame,
                // obtained from the shared star loader.
                return LocalSurface.l1CellStats(8, 6, gw, gh, starsFor.Invoke(s.Record.bux), f0);
            }

            /// Per-source bgSurf and noiseSurf plus the reference background and noise
            /// grids. When off, every surface is a constant at the source's median/MAD
            /// (the reference values when missing).
            public static Tuple<LocalSurface.Surface[], LocalSurface.Surface[], LocalSurface.Surface, LocalSurface.Surface> localizedNormSurfaces(
                bool on,
                int refW,
                int refH,
                double refMedian,
                double refMad,
                AlignedSource[] sources,
                SpatialMatch.SimilarityTransform[] inverses,
                double[] sourceWeights,
                FSharpFunc<AlignedSource, Tuple<double[], double[], int[]>> cellStats)
            {
                // When off, no cell stats are computed and every surface is flat.
                if (!on)
                {
                    // Each source uses its own bxc value, or refMedian when bxc is absent. The
                    // noise surfaces below use bxe, or refMad.
                    LocalSurface.Surface[] dbgSurfaces = Array.ConvertAll(sources, s =>
                        LocalSurface.constant(s.Record.bxc != null ? s.Record.bxc.Value : refMedian));
                    LocalSurface.Surface[] dnoiseSurfaces = Array.ConvertAll(sources, s =>
                        LocalSurface.constant(s.Record.bxe != null ? s.Record.bxe.Value : refMad));
                    return new Tuple<LocalSurface.Surface[], LocalSurface.Surface[], LocalSurface.Surface, LocalSurface.Surface>(
                        dbgSurfaces, dnoiseSurfaces, LocalSurface.constant(refMedian), LocalSurface.constant(refMad));
                }
                // The trailing Unit argument is passed as null.
                return ComputeLocalNormSurfaces(refW, refH, refMedian, refMad, sources, inverses, sourceWeights, cellStats, null);
            }

            public static FSharpOption<Tuple<ArtifactRecord, FSharpList<AlignedSource>>> resolveSet(
                Catalog catalog,
                FrameCalibrationStore sessionCalibration,
                RigLogbookStore rigLogbook,
                FSharpFunc<string, FSharpOption<DateTime>> flatNightOf,
                TargetStore targets,
                AlignmentStore alignments,
                ApiContracts.LocalIntegrateRequest request)
            {
                // An empty equipment group id is treated as no group.
                FSharpOption<string> equipmentGroupId = string.IsNullOrEmpty(request.EquipmentGroupId)
                    ? null
                    : FSharpOption<string>.Some(request.EquipmentGroupId);
                var key = new TargetKey(equipmentGroupId, request.ObjectName);
                // The target's stored reference is consulted only when the request names no
                // ReferenceId. An explicit id always takes precedence.
                FSharpOption<ArtifactRecord> resolvedReference = string.IsNullOrWhiteSpace(request.ReferenceId)
                    ? Projections.resolveTargetReference(targets, catalog, key)
                    : null;
                FSharpOption<string> referenceId = string.IsNullOrWhiteSpace(request.ReferenceId)
                    ? (resolvedReference == null ? null : FSharpOption<string>.Some(resolvedReference.Value.bux))
                    : FSharpOption<string>.Some(request.ReferenceId);
                // An explicit id that the catalog lacks also ends with no reference.
                FSharpOption<ArtifactRecord> reference = referenceId == null
                    ? null
                    : catalog.GetById.Invoke(referenceId.Value);
                // Without a reference the whole set is None, and no sources are gathered.
                if (reference == null)
                {
                    return null;
                }
                ArtifactRecord refRecord = reference.Value;
                FSharpOption<string> filter = string.IsNullOrEmpty(request.FilterName)
                    ? null
                    : FSharpOption<string>.Some(request.FilterName);
                // Sources with no group key are labelled "<unassigned>" for the filter.
                string groupLabel = key.Source == null ? "<unassigned>" : key.Source.Value;
                // Every catalog record passes through ReferenceGroupFilter. The survivors are then
                // wrapped by the factory with their transform and calibration data against the
                // reference.
                FSharpList<AlignedSource> aligned = ListModule.Map<ArtifactRecord, AlignedSource>(
                    new AlignedSourceFactory(catalog, sessionCalibration, rigLogbook, flatNightOf, alignments, refRecord),
                    ListModule.Filter<ArtifactRecord>(
                        new ReferenceGroupFilter(alignments, key, refRecord, filter, groupLabel),
                        catalog.GetAll.Invoke(null)));
                // Without a filter, the reference joins only when its bvo is absent. With a
                // filter, its bvo must equal the filter exactly. For example, filter "Ha" includes
                // a reference with bvo "Ha" but not one with bvo "ha" or none.
                bool includeReference = filter == null
                    ? refRecord.bvo == null
                    : refRecord.bvo != null && string.Equals(refRecord.bvo.Value, filter.Value);
                CalibrationSpec spec = Projections.frameCalibrationSpecOf(catalog, sessionCalibration.TryGet.Invoke(refRecord.bux));
                // The reference is its own frame, so it gets the identity transform, plus its own
                // calibration spec and completeness.
                var referenceSource = new AlignedSource(
                    refRecord,
                    identityTransform,
                    spec,
                    Projections.frameCompleteness(rigLogbook.cuu, flatNightOf, refRecord, spec));
                // When included, the reference is placed at the head of the list.
                FSharpList<AlignedSource> all = includeReference
                    ? FSharpList<AlignedSource>.Cons(referenceSource, aligned)
                    : aligned;
                return FSharpOption<Tuple<ArtifactRecord, FSharpList<AlignedSource>>>.Some(
                    new Tuple<ArtifactRecord, FSharpList<AlignedSource>>(refRecord, all));
            }

            public static FSharpList<AlignedSource> gateByCompleteness(bool includeUncalibrated, FSharpList<AlignedSource> sources)
            {
                return Integration.gateByCompleteness<AlignedSource>(includeUncalibrated, CalibrationCompletenessSelector.Instance, sources);
            }

            /// <summary>
            /// Each count makes its own pass over the list. Note that the constructor takes them in
            /// the order flatMissing, other, fullyCalibrated.
            /// </summary>
            public static CompletenessComposition<int, int, int, bool> completenessComposition(FSharpList<AlignedSource> sources)
            {
                int fullyCalibrated = CountSourcesWhere(sources, FullyCalibratedPredicate.Instance);
                int flatMissing = CountSourcesWhere(sources, FlatMissingPredicate.Instance);
                int other = CountSourcesWhere(sources, AlignedSourcePredicate.Instance);
                // Mixed means some but not all sources are fully calibrated. An empty list gives
                // false, because fullyCalibrated is then 0.
                bool mixed = fullyCalibrated > 0 && fullyCalibrated < sources.Length;
                return new CompletenessComposition<int, int, int, bool>(flatMissing, other, fullyCalibrated, mixed);
            }

            /// <summary>
            /// Collects master health entries from every source, then keeps only the first entry
            /// for each string-pair key, so a master shared by many sources is reported once.
            /// </summary>
            public static FSharpList<CalibrationMasterHealthDto> brokenRecipes(Catalog catalog, FSharpList<AlignedSource> sources)
            {
                return ListModule.DistinctBy<CalibrationMasterHealthDto, Tuple<string, string>>(
                    HealthDtoKeySelector.Instance,
                    ListModule.Collect<AlignedSource, CalibrationMasterHealthDto>(new SourceMasterHealthCollector(catalog), sources));
            }

            public static void decoupleSourceInPlace(double scale, LocalSurface.Surface srcBgSurf, int bx0, int by0, int rw, int rh, double[] pixels)
            {
                LocalSurface.subtractScaleRegionInPlace(srcBgSurf, scale, bx0, by0, rw, rh, pixels);
            }

            /// <summary>
            /// When reqNull is set, get is never invoked and the result is None.
            /// </summary>
            internal static FSharpOption<double> ReadRequestedQuality(
                ApiContracts.IntegrationQualityBody reqQuality,
                bool reqNull,
                FSharpFunc<ApiContracts.IntegrationQualityBody, double?> get)
            {
                if (reqNull)
                {
                    return null;
                }
                double? value = get.Invoke(reqQuality);
                if (value.HasValue)
                {
                    return FSharpOption<double>.Some(value.Value);
                }
                return null;
            }

            internal static FSharpOption<double> TryFindLayerQuality(
                FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers,
                FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>> getL)
            {
                return ListModule.TryPick<FSharpOption<StoredIntegrationQualitySettings>, double>(new LayerQualitySelector(getL), layers);
            }

            /// <summary>
            /// Precedence: the requested value, then the first layer yielding a value, then def.
            /// For example, with no request and layers [None, Some 0.3], the result is 0.3.
            /// </summary>
            internal static double ResolveQualityWithDefault(
                FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers,
                FSharpOption<double> req,
                FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>> getL,
                double def)
            {
                if (req != null)
                {
                    return req.Value;
                }
                FSharpOption<double> found = TryFindLayerQuality(layers, getL);
                return found != null ? found.Value : def;
            }

            /// <summary>
            /// A request value wins only when reqNull is false and the request actually sets the
            /// flag.
            /// </summary>
            internal static bool ResolveRequestedFlag(
                ApiContracts.IntegrationQualityBody reqQuality,
                FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers,
                bool reqNull,
                FSharpFunc<ApiContracts.IntegrationQualityBody, bool?> reqGet,
                FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<bool>> getL)
            {
                if (!reqNull)
                {
                    bool? requested = reqGet.Invoke(reqQuality);
                    if (requested.HasValue)
                    {
                        return requested.Value;
                    }
                }
                // Otherwise the first layer yielding a flag decides. If no layer does, the flag
                // defaults to true.
                FSharpOption<bool> found = ListModule.TryPick<FSharpOption<StoredIntegrationQualitySettings>, bool>(new SettingsBoolProjection(getL), layers);
                return found != null ? found.Value : true;
            }

            internal static double NullableDoubleOrDefault(double? n, double def)
            {
                return n.HasValue ? n.Value : def;
            }

            internal static double? TryReadJsonDouble(JsonElement root, string name)
            {
                // A missing property, or a value of any non-number kind such as a string or null,
                // gives null.
                if (root.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.Number)
                {
                    return value.GetDouble();
                }
                return null;
            }

            internal static int? TryReadJsonInt(JsonElement root, string name)
            {
                if (root.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.Number)
                {
                    // GetInt32 throws a FormatException for a number that does not fit an Int32,
                    // such as 2.5.
                    return value.GetInt32();
                }
                return null;
            }

            internal static double SourceWeightOrOne(double[] sourceWeights, int j)
            {
                // An index past the end, a zero or negative weight, or NaN all give 1. For
                // example, with weights [2, 0], index 0 gives 2, while index 1 and index 5 both
                // give 1.
                if (j < sourceWeights.Length && sourceWeights[j] > 0d)
                {
                    return sourceWeights[j];
                }
                return 1d;
            }

            /// One value per L1-grid cell (matching the integration rejection grid).
            internal static double[] ComputeCellWeights(
                int refW,
                int refH,
                AlignedSource[] sources,
                SpatialMatch.SimilarityTransform[] inverses,
                double[] sourceWeights,
                double[] scales,
                LocalSurface.Surface[] surfs)
            {
                // The 48 cells are filled in parallel, each sampled by SourceWeightedSampler from
                // every source's transformed surface, weight and scale.
                return ArrayModule.Parallel.Initialize<double>(48, new SourceWeightedSampler(refW, refH, sources, inverses, sourceWeights, scales, surfs));
            }

            internal static Tuple<LocalSurface.Surface[], LocalSurface.Surface[], LocalSurface.Surface, LocalSurface.Surface> ComputeLocalNormSurfaces(
                int refW,
                int refH,
                double refMedian,
                double refMad,
                AlignedSource[] sources,
                SpatialMatch.SimilarityTransform[] inverses,
                double[] sourceWeights,
                FSharpFunc<AlignedSource, Tuple<double[], double[], int[]>> cellStats,
                Unit unitVar)
            {
                // Background and noise surfaces are fitted per source in parallel and then split
                // into two arrays aligned with sources.
                Tuple<LocalSurface.Surface[], LocalSurface.Surface[]> fitted = ArrayModule.Unzip<LocalSurface.Surface, LocalSurface.Surface>(
                    ArrayModule.Parallel.Map<AlignedSource, Tuple<LocalSurface.Surface, LocalSurface.Surface>>(
                        new SurfaceFitter(refW, refH, refMedian, refMad, cellStats), sources));
                LocalSurface.Surface[] surfs = fitted.Item1;
                LocalSurface.Surface[] nsurfs = fitted.Item2;
                // Scale maps each source's bxe onto refMad. For example, refMad 4 with bxe 2 gives
                // 2. A non-positive value on either side gives 1.
                double[] scales = Array.ConvertAll(sources, s =>
                {
                    double mad = s.Record.bxe != null ? s.Record.bxe.Value : refMad;
                    return mad > 0d && refMad > 0d ? refMad / mad : 1d;
                });
                double[] bgCells = ComputeCellWeights(refW, refH, sources, inverses, sourceWeights, scales, surfs);
                double[] noiseCells = ComputeCellWeights(refW, refH, sources, inverses, sourceWeights, scales, nsurfs);
                // NaN cells are left out of the mean used for the offset.
                double[] finite = ArrayModule.Filter<double>(NotNaNPredicate.Instance, bgCells);
                // The offset shifts the finite background cells so that their mean equals
                // refMedian. For example, cells 10, 12 and NaN with refMedian 15 give offset 4,
                // then 14, 16 and 15. With no finite cells the offset is 0.
                double offset = finite.Length > 0 ? refMedian - finite.Average() : 0d;
                double[] bgGrid = Array.ConvertAll(bgCells, v => double.IsNaN(v) ? refMedian : v + offset);
                // Noise cells are not offset. Only NaN cells are replaced, with refMad.
                double[] noiseGrid = Array.ConvertAll(noiseCells, v => double.IsNaN(v) ? refMad : v);
                // Every cell gets a count of 1, so all cells carry equal weight in the grid fit.
                int[] counts = ArrayModule.Create(48, 1);
                return new Tuple<LocalSurface.Surface[], LocalSurface.Surface[], LocalSurface.Surface, LocalSurface.Surface>(
                    surfs,
                    nsurfs,
                    LocalSurface.fitGrid(refW, refH, 8, 6, bgGrid, counts, refMedian, 1),
                    LocalSurface.fitGrid(refW, refH, 8, 6, noiseGrid, counts, refMad, 1));
            }

            /// <summary>
            /// Counts by materialising the filtered list and taking its length.
            /// </summary>
            internal static int CountSourcesWhere(FSharpList<AlignedSource> sources, FSharpFunc<AlignedSource, bool> p)
            {
                return ListModule.Filter<AlignedSource>(p, sources).Length;
            }

            [Serializable]
            internal sealed partial class LayerQualitySelector : FSharpFunc<FSharpOption<StoredIntegrationQualitySettings>, FSharpOption<double>>
            {
                /// <summary>
                /// The projection that reads one value out of a stored settings layer.
                /// </summary>
                public FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>> getL;

                internal LayerQualitySelector(FSharpFunc<StoredIntegrationQualitySettings, FSharpOption<double>> getL)
                {
                    this.getL = getL;
                }
            }
        }
    }
}
