/*
 * Checks the target and calibration projections, and the HTTP routes built on them, against a real
 * catalogue. Each test builds a `Library`, which writes eight small FITS files into a temporary
 * library folder, starts the catalogue indexer on it, and waits until every file is indexed. It
 * then opens the stores the projections need: targets, calibration, rig logbook, alignments and a
 * tile service. The test methods call `Projections` and `Routes` directly, or run route handlers
 * through `Call` on a bare `HttpContext`. Every target key comes from `Library.Key`, so all
 * queries use the equipment group of the indexed lights.
 */
using FensaTor.Desktop;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// Targets and calibration over a catalogue indexed from frames written here: two targets (M31 in
// L and R, M42 in L) of one rig, and bias, dark and L-flat masters.
[Collection("appdata")]
public class TargetRouteTests
{
    /// <summary>
    /// Every frame carries this card, so all lights and masters share one rig and land in one
    /// equipment group.
    /// </summary>
    const string Rig = "INSTRUME= 'ZWO ASI2600MM'";
    const string Scope = "TELESCOP= 'RedCat 51'";

    /// <summary>
    /// Writes one header from the base cards plus the given ones, then 2880 zero bytes of data.
    /// That is one FITS block, enough for the 4 x 4 16-bit image (32 bytes) once padded.
    /// </summary>
    static void Fits(string path, params string[] cards)
    {
        var header = FitsTests.Header(new[] { "SIMPLE  = T", "BITPIX  = 16", "NAXIS   = 2", "NAXIS1  = 4", "NAXIS2  = 4" }.Concat(cards).ToArray());
        File.WriteAllBytes(path, header.Concat(new byte[2880]).ToArray());
    }

    /// <summary>
    /// Cards are joined with '|' and split again in the constructor. Every light is 120 s, so four
    /// M31 lights make 480 s, the 0.1333 hours asserted later.
    /// </summary>
    static string Light(string obj, string filter, string time) =>
        $"IMAGETYP= 'Light Frame'|OBJECT  = '{obj}'|FILTER  = '{filter}'|EXPTIME =                120.0|{Rig}|{Scope}|DATE-LOC= '2024-03-10T{time}'";

    /// <summary>
    /// Owns one indexed catalogue and the stores opened beside it. Dispose it in a using block so
    /// the tile service and the catalogue are shut down.
    /// </summary>
    sealed class Library : IDisposable
    {
        public Catalog Catalog;
        public EquipmentStore Equipment;
        public TargetStore Targets = TargetStoreModule.inMemory();
        public FrameCalibrationStore Calibration = FrameCalibrationStoreModule.inMemory();
        public RigLogbookStore RigLog;
        public AlignmentStore Alignments;
        public CoarseAlignmentStore Coarse;
        public TileService Tiles;
        /// <summary>
        /// Builds a key from the first Light record's `bwv` and the given name. This works for any
        /// name because all lights share one rig; an unknown name such as M99 still gets a valid
        /// key.
        /// </summary>
        public TargetKey Key(string name) => new(Catalog.GetAll.Invoke(null).First(r => r.bvd == "Light").bwv, name);

        public Library()
        {
            var appData = Directory.CreateTempSubdirectory().FullName;
            var library = Directory.CreateTempSubdirectory().FullName;
            // Both variables point at fresh temporary folders. They are process-wide, which is why
            // the class sits in the "appdata" xUnit collection: tests in one collection do not run
            // in parallel.
            Environment.SetEnvironmentVariable("FENSATOR_APPDATA", appData);
            Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", library);
            var frames = new Dictionary<string, string>
            {
                ["m31_L1.fits"] = Light("M31", "L", "22:00:00"),
                ["m31_L2.fits"] = Light("M31", "L", "22:05:00"),
                ["m31_R1.fits"] = Light("M31", "R", "23:00:00"),
                ["m31_R2.fits"] = Light("M31", "R", "23:05:00"),
                ["m42_L1.fits"] = Light("M42", "L", "23:30:00"),
                ["bias.fits"] = $"IMAGETYP= 'Bias Frame'|NCOMBINE=                   20|{Rig}|DATE-LOC= '2024-03-10T18:00:00'",
                ["dark.fits"] = $"IMAGETYP= 'Dark Frame'|NCOMBINE=                   20|EXPTIME =                120.0|{Rig}|DATE-LOC= '2024-03-10T18:30:00'",
                ["flatL.fits"] = $"IMAGETYP= 'Flat Field'|NCOMBINE=                   20|FILTER  = 'L'|{Rig}|{Scope}|DATE-LOC= '2024-03-11T06:00:00'",
            };
            // The files are written before the catalogue is created, so the indexer finds all
            // eight.
            foreach (var (name, cards) in frames) Fits(Path.Combine(library, name), cards.Split('|'));
            (Catalog, Equipment) = CatalogIndex.create(NullLogger.Instance, CatalogConfig.load(), Path.Combine(CatalogConfig.appDataDir(), "catalog.litedb")).ToValueTuple();
            // Indexing runs in the background. The loop polls every 100 ms for up to 20 s, and the
            // assert then fails the test if fewer than eight records arrived.
            var until = DateTime.UtcNow.AddSeconds(20);
            while (Catalog.GetAll.Invoke(null).Length < frames.Count && DateTime.UtcNow < until) Thread.Sleep(100);
            Assert.Equal(frames.Count, Catalog.GetAll.Invoke(null).Length);
            RigLog = RigLogbookStoreModule.createAt(Path.Combine(appData, "rig-logbook.litedb"));
            Alignments = AlignmentStoreModule.createAt(Path.Combine(appData, "alignments.litedb"));
            Coarse = CoarseAlignmentStoreModule.createAt(Path.Combine(appData, "coarse-alignments.litedb"));
            // One compute slot, one decode slot and a 1 GiB memory budget, read the way TileTests
            // reads the governor. The three event callbacks do nothing.
            Tiles = TileServiceModule.create(NullLogger.Instance, new ComputeGovernor(1, 1, 1L << 30, null), Catalog, Path.Combine(appData, "cache"),
                new TileServiceModule.StarSummaryConsumer(Catalog), TileServiceModule.DefaultStarParamsProvider.Instance,
                FuncConvert.FromAction<BuildEvent>(e => { }), FuncConvert.FromAction<DetectionEvent>(e => { }), FuncConvert.FromAction<EvictionEvent>(e => { }));
        }

        /// <summary>
        /// Returns a new lookup over this catalogue on each read. Callers that reuse it keep it in
        /// a local.
        /// </summary>
        public FSharpFunc<string, FSharpOption<DateTime>> FlatNightOf => new Projections.SessionDayLookup(Catalog);

        /// <summary>
        /// The tile service was created over this catalogue, so it is disposed first.
        /// </summary>
        public void Dispose() { Tiles.Dispose.Invoke(null); Catalog.Dispose.Invoke(null); }
    }

    [Fact]
    public void Targets_list_detail_and_frames_come_from_the_indexed_catalogue()
    {
        using var lib = new Library();
        // Page 1 of size 200 holds both targets. The later call with page 2 and size 1 must still
        // return exactly one item, since there are two targets.
        var list = Projections.listTargets(lib.Targets, lib.Equipment, lib.Catalog, 1, 200);
        Assert.Equal(2, list.Total);
        var m31 = list.Items.Single(t => t.ObjectName == "M31");
        Assert.Equal(new[] { "L", "R" }, m31.Filters.Select(c => c.Filter));
        Assert.Equal((4, 4.0 * 120 / 3600), (m31.FrameCount, m31.TotalHours));
        Assert.Equal(1, list.Items.Single(t => t.ObjectName == "M42").FrameCount);
        Assert.Single(Projections.listTargets(lib.Targets, lib.Equipment, lib.Catalog, 2, 1).Items);

        var key = lib.Key("M31");
        // `.Value` assumes M31 resolves. An unknown key returns None, which is null at runtime and
        // is what Assert.Null checks below.
        var detail = Projections.getTarget(lib.Targets, lib.Equipment, lib.Catalog, lib.Calibration, lib.RigLog, lib.FlatNightOf,
            lib.Catalog.GetRoots.Invoke(null), StackOutputConfig.load(), key).Value;
        Assert.Equal((4, 2), (detail.FrameCount, detail.Filters.Length));
        // One session night, no masters bound yet.
        Assert.Equal(("2024-03-10", "unassigned", 4), (detail.Coverage.Single().Day, detail.Coverage.Single().Status, detail.Coverage.Single().LightCount));
        Assert.Null(Projections.getTarget(lib.Targets, lib.Equipment, lib.Catalog, lib.Calibration, lib.RigLog, lib.FlatNightOf,
            lib.Catalog.GetRoots.Invoke(null), StackOutputConfig.load(), lib.Key("M99")));

        // The reference stored for the target wins over the best light.
        var l2 = lib.Catalog.GetAll.Invoke(null).Single(r => Path.GetFileName(r.buy) == "m31_L2.fits").bux;
        lib.Targets.SetReference.Invoke(key).Invoke(FSharpOption<string>.Some(l2));
        var reference = Projections.resolveTargetReference(lib.Targets, lib.Catalog, key);
        Assert.Equal(l2, reference.Value.bux);
        // Arguments: filter L, sort "date", then a flag passed as false, then page 1 of size 50.
        // Sorting by date puts L1 (22:00) before L2 (22:05), so only the second item is flagged as
        // the reference.
        var lFrames = Projections.targetFilterFrames(lib.Catalog, lib.Equipment, lib.Alignments, lib.Coarse, null, reference, key,
            FSharpOption<string>.Some("L"), "date", false, 1, 50);
        Assert.Equal(new[] { "m31_L1.fits", "m31_L2.fits" }, lFrames.Items.Select(i => i.FileName));
        Assert.Equal(2, lFrames.Total);
        Assert.Equal(new[] { false, true }, lFrames.Items.Select(i => i.IsReference));
        // Page size 3 over the four M31 lights gives three items with more to fetch.
        var candidates = Projections.targetReferenceCandidates(lib.Catalog, lib.Equipment, key, 1, 3);
        Assert.Equal((4, 3, true), (candidates.Total, candidates.Items.Length, candidates.HasMore));
    }

    [Fact]
    public void Resolving_calibration_binds_matching_masters_and_reports_the_lights_without_a_flat()
    {
        using var lib = new Library();
        var key = lib.Key("M31");
        // The light scope for M31, with no filter, holds all four L and R lights.
        var lights = Projections.targetScopeLights(lib.Catalog, key, null);
        var fill = Projections.ResolveModeModule.ofString("fill");
        // In fill mode, the bias and dark masters match every light (same rig, dark at 120 s). The
        // only flat carries filter L, so 2 flats are filled and the two R lights are reported as
        // unresolved.
        var first = Routes.resolveCalibration(lib.Catalog, lib.Tiles, lib.Equipment, lib.Calibration, lib.RigLog, lib.Alignments, lib.FlatNightOf, fill, lights);
        Assert.Equal((4, 4, 4), (first.Evaluated, first.FramesEvaluated, first.FinalizedFrames));
        Assert.Equal((4, 4, 2), (first.Bias.Filled, first.Dark.Filled, first.Flat.Filled));
        // The R lights have no flat master: one unresolved group of two frames.
        var missing = first.Unresolved.Single();
        Assert.Equal(("flat", "R", 2), (missing.Slot, missing.Filter, missing.FrameCount));

        // Reads the calibration record stored for the named light and returns the master id in its
        // Flat slot, or null if none is bound.
        string Bound(string file) => SlotBindingModule.masterId(lib.Calibration.TryGet.Invoke(lights.Single(l => Path.GetFileName(l.buy) == file).bux).Value.Flat)?.Value;
        var flatL = lib.Catalog.GetAll.Invoke(null).Single(r => Path.GetFileName(r.buy) == "flatL.fits").bux;
        Assert.Equal((flatL, (string)null), (Bound("m31_L1.fits"), Bound("m31_R1.fits")));

        // Filling again changes nothing; the detail now sees the masters.
        var again = Routes.resolveCalibration(lib.Catalog, lib.Tiles, lib.Equipment, lib.Calibration, lib.RigLog, lib.Alignments, lib.FlatNightOf, fill, lights);
        // Fill only adds to empty slots. The second pass over the same lights finalizes and fills
        // nothing, because the first pass stored its bindings.
        Assert.Equal((0, 0, 0), (again.FinalizedFrames, again.Bias.Filled, again.Dark.Filled));
        var detail = Projections.getTarget(lib.Targets, lib.Equipment, lib.Catalog, lib.Calibration, lib.RigLog, lib.FlatNightOf,
            lib.Catalog.GetRoots.Invoke(null), StackOutputConfig.load(), key).Value;
        // The day now counts as "ok" even though the two R lights still lack a flat, and the
        // detail reports them as FlatMissingCount.
        Assert.Equal(("ok", 2), (detail.Coverage.Single().Status, detail.Coverage.Single().FlatMissingCount));
    }

    /// <summary>
    /// Runs a route handler without a server. The query goes onto a DefaultHttpContext, whose
    /// status stays 200 unless the handler sets another, and the body is captured in memory. An
    /// empty body, as with 204 or a bare error status, comes back as a default JsonElement, so
    /// callers only read Body when they expect JSON.
    /// </summary>
    static async Task<(int Status, System.Text.Json.JsonElement Body)> Call(Func<Microsoft.AspNetCore.Http.HttpContext, Task> handler, string query)
    {
        var ctx = new Microsoft.AspNetCore.Http.DefaultHttpContext();
        ctx.Request.QueryString = new Microsoft.AspNetCore.Http.QueryString(query);
        var body = new MemoryStream();
        ctx.Response.Body = body;
        await handler(ctx);
        var text = System.Text.Encoding.UTF8.GetString(body.ToArray());
        return (ctx.Response.StatusCode, text.Length == 0 ? default : System.Text.Json.JsonDocument.Parse(text).RootElement);
    }

    [Fact]
    public async Task The_target_routes_answer_from_the_catalogue_and_refuse_a_missing_or_unknown_target()
    {
        using var lib = new Library();
        // The group id is escaped because it goes into a query string.
        var group = Uri.EscapeDataString(lib.Key("M31").Source.Value);
        var flatNightOf = lib.FlatNightOf;
        // Gives every frame the default alignment prior.
        var prior = FuncConvert.FromFunc<string, FensaTor.PreProcessing.Alignment.TransformPrior>(_ => FensaTor.PreProcessing.Alignment.defaultPrior);
        var list = await Call(new Routes.TargetListHandler(lib.Catalog, lib.Equipment, lib.Targets).Invoke, "");
        Assert.Equal(2, list.Body.GetProperty("total").GetInt32());
        var detail = new Routes.TargetDetailHandler(lib.Catalog, lib.Equipment, lib.Calibration, lib.RigLog, lib.Targets, flatNightOf);
        var m31 = await Call(detail.Invoke, $"?objectName=M31&equipmentGroupId={group}");
        Assert.Equal((200, 4), (m31.Status, m31.Body.GetProperty("frameCount").GetInt32()));
        // An unknown object gets 404; a request without objectName gets 400.
        Assert.Equal(404, (await Call(detail.Invoke, $"?objectName=M99&equipmentGroupId={group}")).Status);
        Assert.Equal(400, (await Call(detail.Invoke, $"?equipmentGroupId={group}")).Status);
        var frames = await Call(new Routes.TargetFramesHandler(lib.Catalog, lib.Equipment, lib.Targets, lib.Alignments, lib.Coarse, prior).Invoke,
            $"?objectName=M31&equipmentGroupId={group}&filter=R");
        Assert.Equal(2, frames.Body.GetProperty("items").GetArrayLength());
        var candidates = await Call(new Routes.CalibrationArtifactsHandler(lib.Catalog, lib.Equipment).Invoke, $"?objectName=M42&equipmentGroupId={group}");
        Assert.Equal(1, candidates.Body.GetProperty("total").GetInt32());
        // M42 has one L light, so resolving it binds the single L flat.
        var resolve = await Call(new Routes.ResolveCalibrationHandler(lib.Catalog, lib.Tiles, lib.Equipment, lib.Calibration, lib.RigLog, lib.Alignments, flatNightOf).Invoke,
            $"?objectName=M42&equipmentGroupId={group}");
        Assert.Equal(1, resolve.Body.GetProperty("flat").GetProperty("filled").GetInt32());
        Assert.Equal(400, (await Call(new Routes.CalibrationArtifactsHandler(lib.Catalog, lib.Equipment).Invoke, "")).Status);
        // Invalidating the M31 L artifacts answers 204 with no body, so only the status is
        // checked.
        var drop = await Call(new Routes.ArtifactInvalidationHandler(lib.Catalog, lib.Tiles, lib.Equipment, lib.Alignments, lib.Coarse, prior).Invoke,
            $"?objectName=M31&equipmentGroupId={group}&filter=L");
        Assert.Equal(204, drop.Status);
    }
}
