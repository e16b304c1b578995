/*
 * Integrates the aligned light frames of one target and filter into an XISF file.
 * stackLightsAligned warms the tiles of the lights, aligns lights that lack a fit from their star
 * sidecars, resolves the calibrated sources, and derives reference statistics and surfaces. It
 * then runs one parallel job per output tile that ends in processWarpStripBatch. That method warps
 * and combines the sources chunk by chunk and writes a compressed level-4 tile under a temporary
 * id, and the temporary tiles are then assembled, written with keywords and removed. Shared
 * counters such as the repaired-pixel totals are locked across tile jobs, and the governor's
 * buffer reservation is released per tile.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XisfLib.Core;
using PAlignment = FensaTor.PreProcessing.Alignment;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary> Options of the recipe and request JSON (rejection parameters): the shared web defaults. </summary>
    internal static JsonSerializerOptions jsonOptions => u.ac.Desktop.ApiContracts.CamelCaseOptions;

    /// <summary> The rejection parameters a request carries as JSON {low, high, maxIterations}, or null. </summary>
    internal static ApiContracts.RecipeRejectionParams parseRejectionParams(string json) =>
        string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<ApiContracts.RecipeRejectionParams>(json, jsonOptions);

    /// <summary> The file path of an artifact, None when the catalogue does not know it. </summary>
    internal static FSharpOption<string> TryArtifactPath(Catalog catalog, string id)
    {
        FSharpOption<ArtifactRecord> r = catalog.GetById.Invoke(id);
        // Returns the record's buy field, or None when the id is unknown.
        return r == null ? null : FSharpOption<string>.Some(r.Value.buy);
    }

    /// <summary>
    /// Integrates one output tile (ox, oy) of an aligned stack: for each chunk of the tile every
    /// source is read around its back-projected box, calibrated, repaired, normalized and warped
    /// onto the reference grid (TileIntegrationContext), then the warped chunks are combined with
    /// weights and rejection (ChunkIntegrationState). The tile is written as a float32 level-4 tile
    /// under tempResultId.
    /// </summary>
    internal static void processWarpStripBatch(TileService tiles, ComputeGovernor governor, ApiContracts.LocalIntegrateRequest request, string cacheDir,
        AlignedSource[] sources, int refW, int refH, bool localizedWeighting, bool localizedNormalization, double[] sourceWeights,
        LocalSurface.Surface[] qualitySurfaces, ArtifactRecord[] masterRecords, double resolvedPedestal, string tempResultId, int numSources,
        FSharpOption<PixelRepair.RepairParams> repairParams, Interpolation.InterpolationMethod interpMethod, int margin,
        FSharpOption<DarkCandidateTileCache> darkCandCache, FSharpRef<int> repairedHotTotal, FSharpRef<int> repairedColdTotal,
        FSharpOption<string> rejParamsOpt, SpatialMatch.SimilarityTransform[] inverses, SampleFormat[] srcFmts, int[] srcTs,
        LocalSurface.Surface[] srcBgMedianSurf, LocalSurface.Surface refBgMedianSurf, PreClampAccumulator preClamp,
        FSharpRef<double> refMedian, FSharpRef<double> refMad, int ox, int oy)
    {
        // The tile is clipped to the reference frame, so the last column and row of tiles are
        // narrower or shorter when refW or refH is not a multiple of CatalogTileSize.
        int x0 = ox * CatalogTileSize, y0 = oy * CatalogTileSize;
        int x1 = Math.Min(x0 + CatalogTileSize, refW), y1 = Math.Min(y0 + CatalogTileSize, refH);
        int tileW = x1 - x0, tileH = y1 - y0;
        double[] tileResult = new double[tileW * tileH];
        int[] repairMapHot = new int[tileW * tileH], repairMapCold = new int[tileW * tileH];
        // Shared by every chunk and source of this tile, so a master region fetched for one key
        // can be reused instead of read again.
        var masterCache = new ConcurrentDictionary<ValueTuple<string, int, int, int, int>, double[]>();
        // The estimated working memory is added to the governor's counter before any work starts.
        // The finally block subtracts the same amount even if integration throws.
        long reservedBytes = AlignedIntegration.perTileEstimateBytes(numSources);
        Interlocked.Add(ref governor.stackBufferBytes, reservedBytes);
        // Local factories so that each argument of the context gets its own fresh per-source array
        // rather than a shared one.
        long[] Part() => new long[numSources];
        int[] Count() => new int[numSources];
        try
        {
            long gatherTicks = 0L, combineTicks = 0L;
            for (int cy = y0; cy < y1; cy += ChunkSize)
            {
                for (int cx = x0; cx < x1; cx += ChunkSize)
                {
                    // Right and bottom are inclusive, hence the -1 here and the +1 below. Example:
                    // when x1 - cx is less than ChunkSize, cropW becomes x1 - cx.
                    int cropRight = Math.Min(cx + ChunkSize, x1) - 1, cropBottom = Math.Min(cy + ChunkSize, y1) - 1;
                    int cropW = cropRight - cx + 1, cropH = cropBottom - cy + 1, cn = cropW * cropH;
                    double[][] warped = Enumerable.Range(0, numSources).Select(_ => new double[cn]).ToArray();
                    double[] localWeights = new double[numSources];
                    int[] hotPart = Count(), coldPart = Count();
                    long gatherStart = Stopwatch.GetTimestamp();
                    var context = new TileIntegrationContext(request, CancellationToken.None, sources, refW, refH, localizedWeighting,
                        localizedNormalization, refMedian, refMad, sourceWeights, resolvedPedestal, masterRecords, repairParams, interpMethod,
                        margin, inverses, srcFmts, srcTs, cacheDir, darkCandCache, srcBgMedianSurf, qualitySurfaces, x0, y0, tileW,
                        repairMapHot, repairMapCold, warped, localWeights, request.Denoise == true ? "perframe" : "none", false, 4, 3.0, 1.0, 0.0,
                        new FSharpRef<int>(cy), cropBottom, new FSharpRef<int>(cx), cropRight, cropW, cropH, cn, masterCache,
                        Part(), Part(), Part(), Part(), Part(), Part(), hotPart, coldPart, Count(), Count(), Count(), Count());
                    // Parallel.For blocks until every source has been gathered, so the warped
                    // buffers and weights are complete before the combine step reads them.
                    Parallel.For(0, numSources, context.Invoke);
                    long combineStart = Stopwatch.GetTimestamp();
                    gatherTicks += combineStart - gatherStart;
                    // The totals are shared by tile jobs running in parallel, so each addition is
                    // made under the ref cell's lock.
                    lock (repairedHotTotal) { repairedHotTotal.contents += hotPart.Sum(); }
                    lock (repairedColdTotal) { repairedColdTotal.contents += coldPart.Sum(); }
                    double[] chunkResult = new double[cn];
                    // Uses at least one part, at most WorkerCount parts, and roughly one part per
                    // 4096 pixels. Example: cn = 10000 gives 10000 / 4096 = 2, so with two or more
                    // workers parts = 2 and perPart = ceil(10000 / 2) = 5000. A chunk under 4096
                    // pixels gets one part.
                    int parts = Math.Max(1, Math.Min(u.ac.Desktop.StackService.WorkerCount, cn / 4096));
                    int perPart = (cn + parts - 1) / parts;
                    var state = new ChunkIntegrationState(request, numSources, rejParamsOpt, warped, chunkResult, new int[cn], new int[cn],
                        localWeights, cn, perPart, new long[parts], null);
                    Parallel.For(0, parts, state.Invoke);
                    for (int row = 0; row < cropH; row++)
                    {
                        // Copies the chunk row by row because the chunk is cropW wide while the
                        // tile is tileW wide.
                        Array.Copy(chunkResult, row * cropW, tileResult, (cy - y0 + row) * tileW + (cx - x0), cropW);
                    }
                    combineTicks += Stopwatch.GetTimestamp() - combineStart;
                }
            }
            long writeStart = Stopwatch.GetTimestamp();
            // The whole tile is stored as float32, Brotli-compressed at the optimal level.
            byte[] compressed = Tiling.compressBrotliWith(CompressionLevel.Optimal, Tiling.toFloat32BytesN(tileResult, tileW * tileH));
            // Written under the temporary result id at level 4 and tile (ox, oy), where
            // assembleTiles later reads it back.
            writeAtomic(tileCachePath(cacheDir, tempResultId, 4, ox, oy), compressed);
            FSharpFunc<string, int>.InvokeFast<Unit>(tiles.RecordTileBytes, tempResultId, compressed.Length);
            // Converts Stopwatch ticks to milliseconds with the timer's frequency.
            long ms(long ticks) => ticks * 1000L / Stopwatch.Frequency;
            governor.RecordStackTile(new StackTileEvent(DateTime.UtcNow, ox, oy, numSources, ms(gatherTicks), ms(combineTicks), 0L, "", "", "",
                localizedNormalization, localizedWeighting, ms(Stopwatch.GetTimestamp() - writeStart), (long)compressed.Length, 0L, 0L, 0L, 0.0,
                0L, 0L, 0L, 0L, 0L, 0L, false));
        }
        finally
        {
            Interlocked.Add(ref governor.stackBufferBytes, -reservedBytes);
        }
    }

    /// <summary>
    /// Aligns the lights that have no alignment to the reference yet: their detected stars (the
    /// tile service's sidecars) are matched to the reference's, and each fit is stored.
    /// </summary>
    internal static void alignMissing(TileService tiles, AlignmentStore alignments, ArtifactRecord reference, IEnumerable<ArtifactRecord> lights, CancellationToken ct)
    {
        // Only the star list and the image size matter for matching, so the pixel array is left
        // empty.
        PAlignment.DetectedImage detectedOf(Tuple<Stars.DetectedStar[], int, int> s) =>
            new PAlignment.DetectedImage(new PAlignment.ImageData(Array.Empty<double>(), s.Item2, s.Item3, 1), s.Item1, 0.0);
        FSharpOption<Tuple<Stars.DetectedStar[], int, int>> refStars = AlignmentEval.loadStarsFromSidecar(tiles, reference.bux);
        // With no sidecar for the reference, no light can be matched and nothing is aligned.
        if (refStars == null) return;
        // The matching config is built once from the reference stars and reused for every light.
        PAlignment.MatchingConfig config = PAlignment.matchingConfig(new PAlignment.MatchingParams(20, AlignmentEval.DefaultMaxStars, 0,
            SpatialMatch.AnchorDistribution.Center, 0.01, 3, 0.9, 1.1), detectedOf(refStars.Value), ct);
        foreach (ArtifactRecord light in lights)
        {
            // Skips the reference itself and any light for which the store already returns an
            // alignment against this reference.
            if (light.bux == reference.bux || FSharpFunc<string, string>.InvokeFast(alignments.cyn, reference.bux, light.bux) != null) continue;
            FSharpOption<Tuple<Stars.DetectedStar[], int, int>> stars = AlignmentEval.loadStarsFromSidecar(tiles, light.bux);
            if (stars == null) continue;
            FSharpResult<PAlignment.MatchedImage, PAlignment.AlignmentError> match = PAlignment.matchImage(config, Path.GetFileName(light.buy), detectedOf(stars.Value), ct);
            // A light with no sidecar or a failed match stays unaligned, and no error is raised.
            if (match.IsError) continue;
            SpatialMatch.SimilarityTransform t = match.ResultValue.Transform;
            alignments.Save.Invoke(new AlignmentRecord
            {
                ReferenceId = reference.bux, cxl = light.bux, cxm = t.Scale, cxn = t.A, cxo = t.B, cxp = t.Rotation, cxq = t.OffsetX, cxr = t.OffsetY,
                cxy = true, cya = "fit",
            });
        }
    }

    /// <summary>
    /// Integrates one filter of a target: warms the tiles of its lights and their masters, resolves
    /// the reference and the aligned, calibrated sources, weighs them, integrates every output tile
    /// (StackIntegrationClosure → processWarpStripBatch) and writes the result as XISF at the light
    /// template's path.
    /// </summary>
    public static Task<Unit> stackLightsAligned(Catalog catalog, TileService tiles, EquipmentStore equipment, FrameCalibrationStore sessionCalibration,
        RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, TargetStore targets, AlignmentStore alignments,
        IntegrationQualityConfigStore qualityConfig, ComputeGovernor governor, FSharpFunc<StackValues, Unit> stackValuesSink,
        ApiContracts.LocalIntegrateRequest request, StackTypes.StackJob job, CancellationToken ct) =>
        Task.Run(async () =>
        {
            Stopwatch watch = Stopwatch.StartNew();
            job.hec = StackTypes.StackJobStatus.WarmingPending;
            FSharpRef<int> warmed = new FSharpRef<int>(0);
            // Every light is warmed concurrently, and all of them share the warmed counter.
            await Task.WhenAll(job.heu.Select(id => warmTile(tiles, job, ct, warmed, id)));
            job.hec = StackTypes.StackJobStatus.Coordinating;
            var key = new TargetKey(string.IsNullOrEmpty(request.EquipmentGroupId) ? null : FSharpOption<string>.Some(request.EquipmentGroupId), request.ObjectName);
            // An explicit ReferenceId takes precedence; otherwise the reference is resolved from
            // the target store for this key.
            FSharpOption<ArtifactRecord> reference = string.IsNullOrWhiteSpace(request.ReferenceId)
                ? Projections.resolveTargetReference(targets, catalog, key) : catalog.GetById.Invoke(request.ReferenceId);
            if (reference != null)
            {
                await warmTile(tiles, job, ct, warmed, reference.Value.bux);
                // Only light ids that the catalogue resolves are passed on for alignment.
                alignMissing(tiles, alignments, reference.Value, job.heu.Select(id => catalog.GetById.Invoke(id)).Where(r => r != null).Select(r => r.Value), ct);
            }
            // Receives the same alignment store that alignMissing has just saved to, so the fits
            // stored above are available to it.
            FSharpOption<Tuple<ArtifactRecord, FSharpList<AlignedSource>>> set =
                AlignedIntegration.resolveSet(catalog, sessionCalibration, rigLogbook, flatNightOf, targets, alignments, request);
            if (set == null)
            {
                throw new InvalidOperationException("Target " + request.ObjectName + " has no reference frame.");
            }
            ArtifactRecord refRecord = set.Value.Item1;
            AlignedSource[] sources = ListModule.ToArray(AlignedIntegration.gateByCompleteness(true, set.Value.Item2));
            // ArrayModule.Head throws when the gate leaves no sources.
            AlignedSource first = ArrayModule.Head(sources);
            int refW = refRecord.bvh.Value, refH = refRecord.bvi.Value;
            // Master ids are collected from all sources and de-duplicated, so each master is
            // warmed once.
            string[] masterIds = sources.SelectMany(s => new[] { s.Spec.BiasId, s.Spec.DarkId, s.Spec.FlatId })
                .Where(m => m != null).Select(m => m.Value).Distinct().ToArray();
            await Task.WhenAll(masterIds.Select(id => warmTile(tiles, job, ct, warmed, id)));
            ArtifactRecord[] masterRecords = masterIds.Select(id => catalog.GetById.Invoke(id)).Where(r => r != null).Select(r => r.Value).ToArray();
            job.heo = refRecord.bux;

            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers =
                AlignedIntegration.storedQualityLayers(qualityConfig, request.EquipmentGroupId, request.ObjectName, request.FilterName);
            Quality.MetricWeights weights = AlignedIntegration.resolveQuality(request.Quality, layers).Item1;
            int numSources = sources.Length;
            double[] sourceWeights = Enumerable.Repeat(1.0, numSources).ToArray();
            double[] medians = sources.Where(s => s.Record.bxc != null).Select(s => s.Record.bxc.Value).ToArray();
            double[] mads = sources.Where(s => s.Record.bxe != null).Select(s => s.Record.bxe.Value).ToArray();
            // The reference's own value is used first, then the median of the sources' values,
            // then 0. Example: a reference with none and sources with 10, 12 and 20 gives 12.
            // refMad likewise takes the median of the sources' MADs.
            FSharpRef<double> refMedian = new FSharpRef<double>(refRecord.bxc?.Value ?? (medians.Length == 0 ? 0.0 : Statistics.medianMadF64(medians, medians.Length).Item1));
            FSharpRef<double> refMad = new FSharpRef<double>(refRecord.bxe?.Value ?? (mads.Length == 0 ? 0.0 : Statistics.medianMadF64(mads, mads.Length).Item1));
            // Inverted transforms map reference coordinates back into each source.
            SpatialMatch.SimilarityTransform[] inverses = sources.Select(s => SpatialMatch.invertTransform(s.Transform)).ToArray();
            // Item1 becomes the quality surfaces, Item2 the per-source background surfaces and
            // Item4 the reference background surface in the tile jobs below.
            Tuple<LocalSurface.Surface[], LocalSurface.Surface[], LocalSurface.Surface[], LocalSurface.Surface, LocalSurface.Surface> surfaces =
                new AlignedIntegrationJob(tiles, sources, refW, refH, weights, false, false, refMedian, refMad, sourceWeights, inverses).Invoke(null);
            SampleFormat[] srcFmts = sources.Select(s => AlignedIntegration.l4FormatOf(s.Record)).ToArray();
            // A source without a stored tile size falls back to CatalogTileSize.
            int[] srcTs = sources.Select(s => s.Record.bwy?.Value ?? CatalogTileSize).ToArray();
            string cacheDir = tiles.CacheDir.Invoke(null);
            // Derived from the job's hew ticks, so distinct jobs write their temporary tiles under
            // distinct ids.
            string tempResultId = "stack-" + job.hew.Ticks.ToString(CultureInfo.InvariantCulture);
            FSharpOption<string> rejParams = string.IsNullOrEmpty(request.RejectionParams) ? null : FSharpOption<string>.Some(request.RejectionParams);
            Interpolation.InterpolationMethod interp = Interpolation.ofString(request.InterpolationMaybe ?? "bilinear");
            FSharpRef<int> repairedHot = new FSharpRef<int>(0), repairedCold = new FSharpRef<int>(0);
            // The largest pedestal among the sources is used for all of them.
            double pedestal = sources.Max(s => s.Spec.Pedestal);
            // Ceiling division, so a partial tile at the right or bottom edge still counts.
            int tilesX = (refW + CatalogTileSize - 1) / CatalogTileSize, tilesY = (refH + CatalogTileSize - 1) / CatalogTileSize;
            job.hec = StackTypes.StackJobStatus.Integrating;
            try
            {
                // Each index is one output tile, passed on as i / tilesX and i % tilesX.
                // Concurrency is capped by TileBudget, and ct stops new tiles from starting.
                Parallel.For(0, tilesX * tilesY, new ParallelOptions { CancellationToken = ct, MaxDegreeOfParallelism = u.ac.Desktop.StackService.TileBudget },
                    i => new StackIntegrationClosure(tiles, governor, request, cacheDir, sources, refW, refH, false, false, refMedian, refMad,
                        sourceWeights, surfaces.Item1, masterRecords, pedestal, tempResultId, numSources, null, interp, 4, null, repairedHot, repairedCold,
                        rejParams, inverses, srcFmts, srcTs, surfaces.Item2, surfaces.Item4, new PreClampAccumulator(), i / tilesX, i % tilesX).Invoke());

                job.hec = StackTypes.StackJobStatus.Finalizing;
                // Reads back the temporary tiles written above and builds the full refW × refH
                // image.
                float[] pixels = assembleTiles(cacheDir, tempResultId, refW, refH);
                ArtifactRecord[] records = sources.Select(s => s.Record).ToArray();
                List<XisfCoreElement> keywords = new List<XisfCoreElement>();
                AddStringKeyword(keywords, "IMAGETYP", "Light", "type of image");
                AddNumericKeyword(keywords, "NCOMBINE", numSources, "number of combined frames");
                AddStringKeyword(keywords, "EFREFID", refRecord.bux, "reference frame id");
                AddSourceKeywords(keywords, records);
                // Fully calibrated sources are written as "full"; any other completeness is
                // written as its string form.
                string[] completeness = sources.Select(s => s.Completeness.Equals(CalibrationCompleteness.FullyCalibrated) ? "full" : s.Completeness.ToString()).ToArray();
                SourceKeywordWriter writeSource = new SourceKeywordWriter(sourceWeights, completeness, keywords);
                for (int i = 0; i < records.Length; i++)
                {
                    writeSource.Invoke(i, sourceMetaOf(records[i]));
                }
                var vars = outputVariables(records, null).Add("Object", request.ObjectName).Add("Filter", request.FilterName ?? "");
                // The path comes from the light template filled with the output variables plus
                // Object and Filter, and ".xisf" is appended.
                string path = expandTemplate(StackOutputConfig.load().LightTemplate, vars) + ".xisf";
                XisfWriter.Write(path, refW, refH, pixels, keywords);
                job.OutputPath = path;
                job.hej = registerOutput(catalog, path, records);
                stackValuesSink.Invoke(new StackValues(request.ObjectName, request.FilterName, numSources, refW, refH, path, watch.ElapsedMilliseconds));
            }
            finally
            {
                // Removes the temporary result tiles whether integration succeeded or threw.
                tiles.csc.Invoke(FSharpList<string>.Cons(tempResultId, FSharpList<string>.Empty));
            }
            return (Unit)null;
        }, ct);
}
