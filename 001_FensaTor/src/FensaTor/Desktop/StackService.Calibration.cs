using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XisfLib.Core;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary> Side of the chunks a stack tile is combined in. </summary>
    internal const int ChunkSize = 256;

    internal static SampleFormat sampleFormatOf(string name) => name switch
    {
        "Float32" => SampleFormat.Float32,
        "Float64" => SampleFormat.Float64,
        _ => SampleFormat.UInt16,
    };

    /// <summary> Reads the region [x0, x1) × [y0, y1) of an artifact's cached level-4 tiles into buf. </summary>
    internal static void gatherRegionFromCache(string cacheDir, string artifactId, int tileSize, SampleFormat fmt, int width, int height,
        int x0, int y0, int x1, int y1, double[] buf) =>
        new DecodedTileCache(0L).GatherRegion(cacheDir, artifactId, tileSize, fmt, width, height, x0, y0, x1, y1, buf);

    /// <summary> A template value made safe for a file name. </summary>
    internal static string sanitizeValue(string v) =>
        new string(v.Trim().Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '/' || c == '\\' ? '_' : c).ToArray());

    /// <summary>
    /// Fills an output template: {Name} takes the variable, {.Name?} the variable behind its
    /// prefix; a variable that is missing or empty drops the whole placeholder.
    /// </summary>
    internal static string expandTemplate(string template, FSharpMap<string, string> vars) =>
        Regex.Replace(template, @"\{([^A-Za-z{}]?)([A-Za-z]+)\??\}", new VariableReplacer(vars).Invoke);

    /// <summary> Stack-output variables shared by masters and integrations. </summary>
    internal static FSharpMap<string, string> outputVariables(ArtifactRecord[] sources, string skyBatch)
    {
        string num(FSharpFunc<ArtifactRecord, FSharpOption<double>> sel) =>
            TryGetUniqueNumber(sources, sel) is { } v ? v.Value.ToString("0.###", CultureInfo.InvariantCulture) : "";
        FSharpOption<DateTime> night = TryGetEarliestDate(sources, FuncConvert.FromFunc((ArtifactRecord r) => r.bwq ?? r.bvm));
        var vars = new Dictionary<string, string>
        {
            ["SessionDate"] = night == null ? "" : night.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ["Gain"] = num(FuncConvert.FromFunc((ArtifactRecord r) => r.bvw)),
            ["Offset"] = num(FuncConvert.FromFunc((ArtifactRecord r) => r.bvx)),
            ["ExposureTime"] = num(FuncConvert.FromFunc((ArtifactRecord r) => r.bvl)),
            ["SetTemp"] = num(FuncConvert.FromFunc((ArtifactRecord r) => r.bwg)),
            ["ReadoutMode"] = TryGetUniqueString(sources, FuncConvert.FromFunc((ArtifactRecord r) => r.bvy))?.Value ?? "",
            ["Filter"] = TryGetUniqueString(sources, FuncConvert.FromFunc((ArtifactRecord r) => r.bvo))?.Value ?? "",
            ["Object"] = TryGetUniqueString(sources, FuncConvert.FromFunc((ArtifactRecord r) => r.bvn))?.Value ?? "",
            ["NCombine"] = sources.Length.ToString(CultureInfo.InvariantCulture),
            ["SkyBatch"] = skyBatch ?? "",
        };
        return MapModule.OfSeq(vars.Select(kv => Tuple.Create(kv.Key, kv.Value)));
    }

    /// <summary> The source metadata the EFSRC keywords and the output name read. </summary>
    internal static SourceMetaLike sourceMetaOf(ArtifactRecord r) =>
        new SourceMetaLike(r.bux, FSharpOption<string>.Some(r.buy), r.bvl, r.bvm, r.bvn, r.bvo, r.bvp, r.bvq, r.bvt, r.bvu, r.bvv,
            r.bvw, r.bvx, r.bvy, r.bvz, r.bwa, r.bwb, r.bwc, r.bwd, r.bwe, null, FSharpOption<string>.Some(r.bvd), r.bwg, r.bwi, r.bwq);

    /// <summary>
    /// The level-4 tile set under tempId, assembled into one row-major image and brought from the
    /// 16-bit range of the tiles to the [0, 1] range of XISF float images (as the tile service reads them).
    /// </summary>
    internal static float[] assembleTiles(string cacheDir, string tempId, int width, int height)
    {
        float[] pixels = new float[width * height];
        for (int ty = 0; ty * CatalogTileSize < height; ty++)
        {
            for (int tx = 0; tx * CatalogTileSize < width; tx++)
            {
                double[] tile = Integration.decompressTile(SampleFormat.Float32, File.ReadAllBytes(tileCachePath(cacheDir, tempId, 4, tx, ty)));
                int tileW = Math.Min(width - tx * CatalogTileSize, CatalogTileSize);
                int tileH = Math.Min(height - ty * CatalogTileSize, CatalogTileSize);
                for (int y = 0; y < tileH; y++)
                {
                    for (int x = 0; x < tileW; x++)
                    {
                        pixels[(ty * CatalogTileSize + y) * width + tx * CatalogTileSize + x] = (float)(tile[y * tileW + x] / 65535.0);
                    }
                }
            }
        }
        return pixels;
    }

    /// <summary> The id the catalogue gave a written output, when it indexes that folder. </summary>
    internal static string catalogIdOfPath(Catalog catalog, string path) =>
        catalog.GetAll.Invoke(null).FirstOrDefault(r => string.Equals(Path.GetFullPath(r.buy), Path.GetFullPath(path)))?.bux;

    /// <summary>
    /// The HISTORY line that marks an output as integrated (so the catalogue reads its EFNIGHT), what
    /// all its sources share as keywords (a varied value as a HISTORY note) and its session nights:
    /// the catalogue reads the output's equipment, exposure and filter back from them.
    /// </summary>
    internal static void AddSourceKeywords(List<XisfCoreElement> keywords, ArtifactRecord[] sources)
    {
        keywords.Add(new XisfFitsKeyword("HISTORY", "", "Integration of " + sources.Length.ToString(CultureInfo.InvariantCulture) + " frames", null));
        SourceMetaLike[] metas = sources.Select(sourceMetaOf).ToArray();
        AddStringKeyword(metas, keywords, keywords, "OBJECT", MetaStringSelectorA.Instance);
        AddStringKeyword(metas, keywords, keywords, "FILTER", MetaStringSelectorB.Instance);
        AddDoubleKeyword(metas, keywords, keywords, "EXPTIME", MetaDoubleSelectorA.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "RA", MetaDoubleSelectorB.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "XBINNING", OptionIntToDoubleA.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "YBINNING", OptionIntToDoubleB.Instance, "R");
        AddStringKeyword(metas, keywords, keywords, "TELESCOP", MetaStringSelectorC.Instance);
        AddDoubleKeyword(metas, keywords, keywords, "DEC", MetaDoubleSelectorC.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "FOCALLEN", MetaDoubleSelectorD.Instance, "R");
        AddStringKeyword(metas, keywords, keywords, "INSTRUME", MetaStringSelectorD.Instance);
        AddDoubleKeyword(metas, keywords, keywords, "GAIN", MetaDoubleSelectorE.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "OFFSET", MetaDoubleSelectorF.Instance, "R");
        AddStringKeyword(metas, keywords, keywords, "READOUTM", MetaStringSelectorE.Instance);
        AddDoubleKeyword(metas, keywords, keywords, "CCD-TEMP", MetaDoubleSelectorG.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "XPIXSZ", MetaDoubleSelectorH.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "USBLIMIT", OptionIntToDoubleC.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "YPIXSZ", MetaDoubleSelectorI.Instance, "R");
        AddDoubleKeyword(metas, keywords, keywords, "SET-TEMP", MetaDoubleSelectorJ.Instance, "R");
        DateTime[] nights = sources.Where(r => r.bwq != null).Select(r => r.bwq.Value).ToArray();
        if (nights.Length > 0) AddNightKeywords(keywords, nights, null);
    }

    /// <summary>
    /// Hands a written output to the catalogue as a master this program wrote: read from its header
    /// as the catalogue reads every frame, under the id its path already has, with its sources' ids.
    /// Returns that id.
    /// </summary>
    internal static string registerOutput(Catalog catalog, string path, ArtifactRecord[] sources)
    {
        FileInfo file = new FileInfo(path);
        FSharpResult<FrameHeader, string> header = FrameFormats.readHeader(file.FullName);
        if (header.IsError) throw new InvalidOperationException(header.ErrorValue);
        ArtifactRecord record = CatalogIndex.copyRecord(CatalogScan.CreateArtifactRecord(catalogIdOfPath(catalog, path) ?? Guid.NewGuid().ToString("N"),
            file.FullName, file.Length, CatalogIndex.toBsonPrecision(file.LastWriteTimeUtc), CatalogIndex.toBsonPrecision(DateTime.UtcNow), header.ResultValue, null),
            ("bxg", FSharpOption<FSharpList<string>>.Some(ListModule.OfSeq(sources.Select(r => r.bux)))));
        catalog.RegisterMaster.Invoke(record);
        return record.bux;
    }

    /// <summary>
    /// Builds a calibration master from the request's frames: warms their tiles, stacks each output
    /// tile (StackRunClosure → StackTile: bias subtraction, normalization, rejection), and writes the
    /// result as XISF at the path the stack-output template for the frames' type gives.
    /// </summary>
    public static Task<Unit> stackCalibration(Catalog catalog, TileService tiles, EquipmentStore equipment, ComputeGovernor governor,
        ApiContracts.LocalStackRequest request, StackTypes.StackJob job, CancellationToken ct) =>
        Task.Run(async () =>
        {
            ArtifactRecord lookup(string id) =>
                catalog.GetById.Invoke(id)?.Value ?? throw new InvalidOperationException("Unknown artifact " + id + ".");
            ArtifactRecord[] sourceRecords = ArrayModule.Map(FuncConvert.FromFunc<string, ArtifactRecord>(lookup), request.gup ?? Array.Empty<string>());
            ArtifactRecord reference = ArrayModule.Head(sourceRecords);
            if (reference.bvh == null || reference.bvi == null)
            {
                throw new InvalidOperationException("Artifact " + reference.bux + " has no dimensions.");
            }
            int refW = reference.bvh.Value, refH = reference.bvi.Value;
            FSharpOption<ArtifactRecord> biasRecord = string.IsNullOrEmpty(request.guq) ? null : FSharpOption<ArtifactRecord>.Some(lookup(request.guq));
            List<string> inputs = sourceRecords.Select(r => r.bux).ToList();
            if (biasRecord != null) inputs.Add(biasRecord.Value.bux);
            foreach (ArtifactRecord r in biasRecord == null ? sourceRecords : sourceRecords.Append(biasRecord.Value))
            {
                ValidateArtifactDimensions(refW, refH, r.bux, r.bvh, r.bvi);
            }

            job.hec = StackTypes.StackJobStatus.WarmingPending;
            FSharpRef<int> warmed = new FSharpRef<int>(0);
            await Task.WhenAll(inputs.Select(id => warmTile(tiles, job, ct, warmed, id)));
            // The builds set tile size and pixel statistics: read the records again.
            sourceRecords = ArrayModule.Map(FuncConvert.FromFunc<string, ArtifactRecord>(lookup), request.gup);
            if (biasRecord != null) biasRecord = FSharpOption<ArtifactRecord>.Some(lookup(biasRecord.Value.bux));

            job.hec = StackTypes.StackJobStatus.Integrating;
            double[] medians = sourceRecords.Where(r => r.bxc != null).Select(r => r.bxc.Value).ToArray();
            double[] mads = sourceRecords.Where(r => r.bxe != null).Select(r => r.bxe.Value).ToArray();
            double refMedian = medians.Length == 0 ? 0.0 : Statistics.medianMadF64(medians, medians.Length).Item1;
            double refMad = mads.Length == 0 ? 0.0 : Statistics.medianMadF64(mads, mads.Length).Item1;
            string cacheDir = tiles.CacheDir.Invoke(null);
            string tempResultId = "stack-" + job.hew.Ticks.ToString(CultureInfo.InvariantCulture);
            FSharpOption<string> rejParams = string.IsNullOrEmpty(request.guu) ? null : FSharpOption<string>.Some(request.guu);
            int tilesX = (refW + CatalogTileSize - 1) / CatalogTileSize, tilesY = (refH + CatalogTileSize - 1) / CatalogTileSize;
            try
            {
                Parallel.For(0, tilesX * tilesY, new ParallelOptions { CancellationToken = ct, MaxDegreeOfParallelism = u.ac.Desktop.StackService.TileBudget },
                    i => new StackRunClosure(tiles, governor, request, cacheDir, sourceRecords, refW, refH, biasRecord, tempResultId,
                        sourceRecords.Length, refMedian, refMad, biasRecord != null, rejParams, i / tilesX, i % tilesX).Invoke());

                job.hec = StackTypes.StackJobStatus.Finalizing;
                float[] pixels = assembleTiles(cacheDir, tempResultId, refW, refH);
                string subtype = request.guw ?? TryGetUniqueString(sourceRecords, FuncConvert.FromFunc((ArtifactRecord r) => FSharpOption<string>.Some(r.bvd)))?.Value ?? "";
                List<XisfCoreElement> keywords = new List<XisfCoreElement>();
                AddStringKeyword(keywords, "IMAGETYP", "Master" + subtype, "type of image");
                AddNumericKeyword(keywords, "NCOMBINE", sourceRecords.Length, "number of combined frames");
                AddSourceKeywords(keywords, sourceRecords);
                if (biasRecord != null)
                {
                    AddMasterKeywords(keywords, "EFBIAS", "EFBIASID", "bias master",
                        FSharpOption<string>.Some(Path.GetFileName(biasRecord.Value.buy)), biasRecord.Value.bux);
                }
                SourceKeywordWriter writeSource = new SourceKeywordWriter(Array.Empty<double>(), Array.Empty<string>(), keywords);
                for (int i = 0; i < sourceRecords.Length; i++)
                {
                    writeSource.Invoke(i, sourceMetaOf(sourceRecords[i]));
                }
                StackOutputSettings outputs = StackOutputConfig.load();
                string template = subtype switch
                {
                    "Bias" => outputs.BiasTemplate,
                    "Dark" => outputs.DarkTemplate,
                    _ => outputs.FlatTemplate,
                };
                string path = expandTemplate(template, outputVariables(sourceRecords, request.gur)) + ".xisf";
                XisfWriter.Write(path, refW, refH, pixels, keywords);
                job.OutputPath = path;
                job.hej = registerOutput(catalog, path, sourceRecords);
            }
            finally
            {
                // Drops the temporary tile set and its byte count.
                tiles.csc.Invoke(FSharpList<string>.Cons(tempResultId, FSharpList<string>.Empty));
            }
            return (Unit)null;
        }, ct);
}
