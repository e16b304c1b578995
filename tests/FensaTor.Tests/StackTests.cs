/*
 * Drives stacking through the program's route handlers. WriteFits writes 600 by 520 frames and
 * Record builds matching catalogue records by reflection. Start gives each test a fresh appdata,
 * stack-output templates in a scratch folder, a catalogue, a tile service and a stack job store
 * with its worker running. Jobs are queued through handlers invoked on a DefaultHttpContext,
 * polled with WaitDone and read back with ReadPixels. Pixel levels, keywords and output paths are
 * then compared with what the inputs and templates predict. The last two tests also bind
 * calibration masters and integrate a target.
 */
using System.Text;
using FensaTor.Desktop;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XisfLib.Core;
using Xunit;

namespace FensaTor.Tests;

// Stacking: calibration masters and target integrations, queued as stack jobs, run by the worker
// and written as XISF files at the stack-output templates' paths.
[Collection("appdata")]
public class StackTests
{
    const int W = 600, H = 520;

    /// <summary>
    /// pixel gives each unsigned level; storing it minus 32768 with BZERO 32768 reads back the same
    /// level, so 510 is written as -32258. Levels must stay within 0 to 65535 or the short cast
    /// wraps.
    /// </summary>
    static string WriteFits(string dir, string name, string imageType, Func<int, int, int> pixel, params string[] extraCards)
    {
        var values = new short[W * H];
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
                values[y * W + x] = (short)(pixel(x, y) - 32768);
        var path = Path.Combine(dir, name);
        // {W,20} right-aligns the number to end in column 30, like the other cards; extra cards
        // follow IMAGETYP.
        File.WriteAllBytes(path, FitsTests.Header(new[] { "SIMPLE  =                    T", "BITPIX  =                   16", "NAXIS   =                    2",
            $"NAXIS1  = {W,20}", $"NAXIS2  = {H,20}", "BZERO   =                32768", $"IMAGETYP= '{imageType}'" }.Concat(extraCards).ToArray())
            .Concat(FitsTests.Int16Data(values)).ToArray());
        return path;
    }

    static ArtifactRecord Record(string id, string path, string subtype, params (string Field, object Value)[] more)
    {
        // The constructor with the most parameters is used; every argument starts at its type's
        // default or at null, which for an F# option is None.
        var ctor = typeof(ArtifactRecord).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        var args = ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        var set = new Dictionary<string, object>
        {
            ["bux"] = id, ["buy"] = path, ["bvc"] = "Frame", ["bvd"] = subtype, ["bve"] = "Ok",
            ["bvh"] = FSharpOption<int>.Some(W), ["bvi"] = FSharpOption<int>.Some(H),
        };
        // Values in more replace the defaults above; they are matched to parameters by name, and a
        // name matching no parameter is ignored.
        foreach (var (field, value) in more) set[field] = value;
        foreach (var p in ctor.GetParameters())
            if (set.TryGetValue(p.Name, out var v)) args[p.Position] = v;
        return (ArtifactRecord)ctor.Invoke(args);
    }

    sealed class Setup
    {
        public Catalog Catalog;
        public TileService Tiles;
        public ComputeGovernor Governor;
        public StackTypes.StackJobStore Stacks;
        public string Outputs;
    }

    // The program's services over a catalogue of the given records, with the stack worker running
    // and the stack-output templates pointing into a scratch folder.
    static Setup Start(params ArtifactRecord[] records) => Start(() => CatalogModule.ofRecords(ListModule.OfArray(records)));

    static Setup Start(Func<Catalog> catalogOf)
    {
        // FENSATOR_APPDATA is set before catalogOf runs, so a catalogue that loads its
        // configuration reads this test's folder.
        var appData = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("FENSATOR_APPDATA", appData);
        var outputs = Directory.CreateTempSubdirectory().FullName;
        // The bias template names the combined count and exposure, so three frames of 0.001 s give
        // MasterBias.3x0.001s. The dark template has no fields, so every dark master made here
        // lands at the same path.
        StackOutputConfig.save(new StackOutputSettings(outputs + "/Bias/MasterBias.{NCombine}x{ExposureTime}s", outputs + "/Dark/MasterDark",
            outputs + "/Flat/MasterFlat{.Filter?}", outputs + "/{Object}/{Object}_{Filter}"));
        var catalog = catalogOf();
        var governor = new ComputeGovernor(2, 1, 1L << 30, null);
        var tiles = TileServiceModule.create(NullLogger.Instance, governor, catalog, Directory.CreateTempSubdirectory().FullName,
            new TileServiceModule.StarSummaryConsumer(catalog), TileServiceModule.DefaultStarParamsProvider.Instance,
            FuncConvert.FromAction<BuildEvent>(_ => { }), FuncConvert.FromAction<DetectionEvent>(_ => { }), FuncConvert.FromAction<EvictionEvent>(_ => { }));
        var stacks = StackTypes.StackJobStoreModule.create();
        // The worker task is discarded and runs with CancellationToken.None for the rest of the
        // test process.
        _ = StackTypes.StackJobStoreModule.runWorker(stacks, NullLogger.Instance, CancellationToken.None);
        return new Setup { Catalog = catalog, Tiles = tiles, Governor = governor, Stacks = stacks, Outputs = outputs };
    }

    // POST /stacks with the given JSON body; the job it queued.
    static StackTypes.StackJob PostStack(Setup s, string json)
    {
        var ctx = new DefaultHttpContext();
        ctx.Request.Method = "POST";
        ctx.Request.ContentType = "application/json";
        ctx.Request.Body = new MemoryStream(Encoding.UTF8.GetBytes(json));
        ctx.Response.Body = new MemoryStream();
        new Routes.StackRunContext(s.Catalog, s.Tiles, null, s.Stacks, s.Governor).Invoke(ctx).GetAwaiter().GetResult();
        Assert.Equal(200, ctx.Response.StatusCode);
        // The newest job is expected at the head of hfd's list; the cancellation test depends on
        // that to tell its two jobs apart.
        return s.Stacks.hfd.Invoke(null).Head;
    }

    static StackTypes.StackJob WaitDone(StackTypes.StackJob job)
    {
        // Polls up to 1200 times at 50 ms, 60 s in all. Any status whose tag is not below
        // Complete's ends the wait, which the error and cancelled tests rely on. The same job
        // object is returned, and the loop rereads its status.
        for (int i = 0; i < 1200 && job.hec.Tag < StackTypes.StackJobStatus.Complete.Tag; i++) Thread.Sleep(50);
        return job;
    }

    static float[] ReadPixels(string path, out XisfImageHeader image)
    {
        // Only the first image is read; its attachment bytes are taken as 32-bit floats whose
        // levels the tests compare after multiplying by 65535.
        image = XisfHeaderReader.Read(path).Images[0];
        var bytes = new byte[image.AttachmentSize];
        using (var fs = File.OpenRead(path))
        {
            fs.Position = image.AttachmentPosition;
            fs.ReadExactly(bytes);
        }
        var pixels = new float[bytes.Length / 4];
        Buffer.BlockCopy(bytes, 0, pixels, 0, bytes.Length);
        return pixels;
    }

    [Fact]
    public void A_master_bias_of_three_bias_frames_holds_their_mean_and_names_its_sources()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        static int Pattern(int x, int y) => (x * 3 + y * 5) % 17;
        // Frame k has level 500 + 10k plus a pattern from 0 to 16 that all three share, and an
        // exposure of 0.001 s.
        var records = Enumerable.Range(0, 3).Select(k => Record("b" + k,
            WriteFits(dir, $"bias_{k}.fits", "Bias Frame", (x, y) => 500 + 10 * k + Pattern(x, y)), "Bias",
            ("bvl", FSharpOption<double>.Some(0.001)))).ToArray();
        var s = Start(records);

        // With normalization and rejection off, the master is the plain mean: (500 + 510 + 520) /
        // 3 = 510, plus the pattern.
        var job = WaitDone(PostStack(s, "{\"artifactIds\":[\"b0\",\"b1\",\"b2\"],\"normalization\":{\"method\":\"None\"},\"rejection\":{\"method\":\"None\"}}"));

        Assert.True(job.hec == StackTypes.StackJobStatus.Complete, job.Error);
        Assert.Equal(Path.Combine(s.Outputs, "Bias", "MasterBias.3x0.001s.xisf"), job.OutputPath);
        var pixels = ReadPixels(job.OutputPath, out var image);
        Assert.Equal((W, H), (image.Width, image.Height));
        // Corners and inner points are sampled; at (17, 3) the pattern is (51 + 15) % 17 = 15, so
        // 525 is expected.
        foreach (var (x, y) in new[] { (0, 0), (17, 3), (511, 200), (599, 519), (300, 515) })
            Assert.Equal(510 + Pattern(x, y), pixels[y * W + x] * 65535.0, 0.01);
        // Keyword values keep their FITS quotes, which are trimmed here; EFSRCID and EFSRC repeat
        // once per source, in request order.
        var keywords = image.Keywords.ToLookup(k => k.Name, k => k.Value.Trim('\''));
        Assert.Equal(new[] { "b0", "b1", "b2" }, keywords["EFSRCID"]);
        Assert.Equal(new[] { "bias_0.fits", "bias_1.fits", "bias_2.fits" }, keywords["EFSRC"]);
        Assert.Equal("3", keywords["NCOMBINE"].Single());
        var list = new DefaultHttpContext();
        list.Response.Body = new MemoryStream();
        // The list handler reads the same store, and its first item must report the finished job
        // and its path.
        new Routes.StackListHandler(s.Catalog, s.Stacks).Invoke(list).GetAwaiter().GetResult();
        var listed = System.Text.Json.JsonDocument.Parse(((MemoryStream)list.Response.Body).ToArray()).RootElement.GetProperty("items")[0];
        Assert.Equal("Complete", listed.GetProperty("status").GetString());
        Assert.Equal(job.OutputPath, listed.GetProperty("outputPath").GetString());
        s.Tiles.Dispose.Invoke(null);
    }

    [Fact]
    public void A_stack_request_naming_no_frames_ends_its_job_in_error()
    {
        var s = Start();

        // An empty id list is accepted with 200 and fails only in the worker.
        var job = WaitDone(PostStack(s, "{\"artifactIds\":[]}"));

        Assert.Equal("Error", StackTypes.StackJobStatusModule.wireTag(job.hec));
        Assert.Contains("input array was empty", job.Error);
        Assert.Null(job.OutputPath);
        s.Tiles.Dispose.Invoke(null);
    }

    [Fact]
    public void A_cancelled_queued_stack_job_ends_cancelled_and_writes_nothing()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var records = Enumerable.Range(0, 2).Select(k => Record("b" + k, WriteFits(dir, $"bias_{k}.fits", "Bias Frame", (x, y) => 500 + k), "Bias")).ToArray();
        var s = Start(records);
        var body = "{\"artifactIds\":[\"b0\",\"b1\"]}";
        var first = PostStack(s, body);
        // Both jobs cover the same frames, and the second is cancelled right after being queued;
        // Cancel later returns false for the completed first job.
        var second = PostStack(s, body);

        Assert.True(s.Stacks.Cancel.Invoke(second.hew));

        Assert.Equal("Complete", StackTypes.StackJobStatusModule.wireTag(WaitDone(first).hec));
        Assert.Equal("Cancelled", StackTypes.StackJobStatusModule.wireTag(WaitDone(second).hec));
        Assert.Null(second.OutputPath);
        Assert.False(s.Stacks.Cancel.Invoke(first.hew));
        s.Tiles.Dispose.Invoke(null);
    }

    [Fact]
    public void Integrating_a_target_writes_one_calibrated_aligned_xisf_per_filter()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // A fixed seed gives the same 40 stars each run. They sit at least 30 px from the edges,
        // with peaks of 4000 to 16000 over a sky of 1000 and Gaussian sigma 1.6.
        var random = new Random(7);
        var stars = Enumerable.Range(0, 40).Select(_ => (X: 30 + random.NextDouble() * (W - 60), Y: 30 + random.NextDouble() * (H - 60),
            A: 4000 + random.NextDouble() * 12000)).ToArray();
        static int Bias(int x, int y) => 300 + (x * 3 + y * 5) % 17;
        double Sky(double x, double y) => 1000 + stars.Sum(st => st.A * Math.Exp(-((x - st.X) * (x - st.X) + (y - st.Y) * (y - st.Y)) / (2 * 1.6 * 1.6)));
        // Frame k shows the sky shifted by these offsets, so a star at (X, Y) appears at (X + dx,
        // Y + dy).
        var shifts = new[] { (0, 0), (7, 4), (-5, 9) };
        var lights = shifts.Select((d, k) => Record("l" + k,
            WriteFits(dir, $"m42_L_{k}.fits", "Light Frame", (x, y) => Bias(x, y) + (int)Math.Round(Sky(x - d.Item1, y - d.Item2))), "Light",
            ("bvn", FSharpOption<string>.Some("M42")), ("bvo", FSharpOption<string>.Some("L")), ("bvl", FSharpOption<double>.Some(120.0)))).ToArray();
        var biasPath = Path.Combine(dir, "master_bias.xisf");
        var biasPixels = new float[W * H];
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
                biasPixels[y * W + x] = Bias(x, y) / 65535f;
        // The master bias is written straight as XISF, its levels divided by 65535 as the stacks
        // are, and is catalogued as a Master with a Float32 bvk.
        XisfWriter.Write(biasPath, W, H, biasPixels, new XisfCoreElement[] { new XisfFitsKeyword("IMAGETYP", "'MasterBias'", "") });
        var bias = Record("mb", biasPath, "Bias", ("bvc", "Master"), ("bvk", FSharpOption<string>.Some("Float32")));
        var s = Start(lights.Append(bias).ToArray());
        var appData = Directory.CreateTempSubdirectory().FullName;
        var calibration = FrameCalibrationStoreModule.createAt(Path.Combine(appData, "fc.litedb"));
        // Each light gets the master mb in its first slot, and its two other slots are left unset.
        foreach (var light in lights)
            calibration.Add.Invoke(new FrameCalibration(light.bux, SlotBinding.NewSlotMaster("mb"), SlotBinding.SlotUnset, SlotBinding.SlotUnset, 0.0, null));
        var targets = TargetStoreModule.createAt(Path.Combine(appData, "t.litedb"));
        var alignments = AlignmentStoreModule.createAt(Path.Combine(appData, "a.litedb"));
        var quality = IntegrationQualityConfigStoreModule.createAt(Path.Combine(appData, "q.litedb"));
        var lastUsed = LastUsedIntegrationRecipeStoreModule.createAt(Path.Combine(appData, "l.litedb"));
        var presets = IntegrationPresetStoreModule.createAt(Path.Combine(appData, "p.litedb"));
        var rigLogbook = RigLogbookStoreModule.createAt(Path.Combine(appData, "r.litedb"));
        var values = new List<StackValues>();
        // The handler is given a factory from key to enqueue function; values collects the
        // StackValues passed to the callback.
        var handler = new Routes.IntegrateTargetHandler(s.Catalog, key => new Routes.IntegrateEnqueueFunction(s.Catalog, s.Tiles, null, s.Stacks,
            calibration, rigLogbook, targets, alignments, quality, lastUsed, presets, s.Governor, new Projections.SessionDayLookup(s.Catalog),
            FuncConvert.FromAction<StackValues>(values.Add), key));
        var ctx = new DefaultHttpContext();
        ctx.Request.Method = "POST";
        ctx.Request.QueryString = new QueryString("?objectName=M42");
        ctx.Response.Body = new MemoryStream();
        handler.Invoke(ctx).GetAwaiter().GetResult();

        var job = WaitDone(Assert.Single(s.Stacks.hfd.Invoke(null)));

        Assert.True(job.hec == StackTypes.StackJobStatus.Complete, job.Error);
        Assert.Equal(Path.Combine(s.Outputs, "M42", "M42_L.xisf"), job.OutputPath);
        var pixels = ReadPixels(job.OutputPath, out var image);
        Assert.Equal((W, H), (image.Width, image.Height));
        Assert.Equal(new[] { "l0", "l1", "l2" }, image.Keywords.Where(k => k.Name == "EFSRCID").Select(k => k.Value.Trim('\'')).OrderBy(v => v));
        // The stack lies on the reference frame's grid: bias removed, every star where the reference has it.
        var (dx, dy) = shifts[int.Parse(job.heo.Substring(1))];
        // Stars within 40 px of an edge are left out, and the shifts are at most 9 px. Each
        // remaining star must be within 5% of Sky, which has no bias term, so the bias must be
        // gone.
        foreach (var st in stars.Where(st => st.X + dx > 40 && st.X + dx < W - 40 && st.Y + dy > 40 && st.Y + dy < H - 40))
        {
            int x = (int)Math.Round(st.X + dx), y = (int)Math.Round(st.Y + dy);
            Assert.Equal(Sky(x - dx, y - dy), pixels[y * W + x] * 65535.0, Sky(x - dx, y - dy) * 0.05);
        }
        var sky = pixels.Select(v => v * 65535.0).OrderBy(v => v).ElementAt(pixels.Length / 2);
        // The median pixel is sky: 1000 within 15, where a kept bias would put it above 1300.
        Assert.Equal(1000, sky, 15.0);
        Assert.Equal("M42", Assert.Single(values).ObjectName);
        s.Tiles.Dispose.Invoke(null);
    }
    [Fact]
    public void Masters_made_through_the_routes_calibrate_the_target_and_its_integration_shows_on_the_target()
    {
        var library = Directory.CreateTempSubdirectory().FullName;
        // Every frame carries these cards; a light's bwv later supplies the equipmentGroupId of
        // the requests.
        string[] rig = { "INSTRUME= 'ASI2600MM'", "TELESCOP= 'RedCat 51'", "GAIN    =                  100", "DATE-LOC= '2024-03-10T22:00:00'" };
        string[] Cards(params string[] more) => rig.Concat(more).ToArray();
        var random = new Random(3);
        var stars = Enumerable.Range(0, 40).Select(_ => (X: 30 + random.NextDouble() * (W - 60), Y: 30 + random.NextDouble() * (H - 60))).ToArray();
        // Two of each kind: bias at 300 and 301, dark at 310 with 120 s, flat at 20000 through L.
        // The lights sit at 1310 with 40 stars that move by (6, 4) from the first to the second.
        for (int k = 0; k < 2; k++)
        {
            WriteFits(library, $"bias_{k}.fits", "Bias Frame", (x, y) => 300 + k, Cards());
            WriteFits(library, $"dark_{k}.fits", "Dark Frame", (x, y) => 310, Cards("EXPTIME =                120.0"));
            WriteFits(library, $"flat_{k}.fits", "Flat Field", (x, y) => 20000, Cards("FILTER  = 'L'", "EXPTIME =                  1.0"));
            WriteFits(library, $"m42_{k}.fits", "Light Frame", (x, y) => 1310 + (int)stars.Sum(st =>
                8000 * Math.Exp(-((x - st.X - 6 * k) * (x - st.X - 6 * k) + (y - st.Y - 4 * k) * (y - st.Y - 4 * k)) / 5.0)),
                Cards("OBJECT  = 'M42'", "FILTER  = 'L'", "EXPTIME =                120.0"));
        }
        // Start's catalogue is opened with this folder as its library root, and the loop below
        // waits for its 8 frames.
        Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", library);
        EquipmentStore equipment = null;
        var s = Start(() =>
        {
            var created = CatalogIndex.create(NullLogger.Instance, CatalogConfig.load(), Path.Combine(CatalogConfig.appDataDir(), "catalog.litedb"));
            equipment = created.Item2;
            return created.Item1;
        });
        var catalog = s.Catalog;
        for (int i = 0; i < 200 && catalog.GetAll.Invoke(null).Length < 8; i++) Thread.Sleep(100);
        string Ids(string kind) => string.Join(",", catalog.GetAll.Invoke(null).Where(r => r.bvd == kind && r.bvc == "Frame").Select(r => $"\"{r.bux}\""));
        // Masters are made in the order Bias, Dark, Flat, so masters[0] and masters[1] are the
        // bias and dark used later; Ids leaves masters out by requiring Frame.
        var masters = new[] { "Bias", "Dark", "Flat" }.Select(kind => WaitDone(PostStack(s, $"{{\"artifactIds\":[{Ids(kind)}]}}"))).ToArray();
        Assert.All(masters, m => Assert.Equal("Master", catalog.GetById.Invoke(m.hej).Value.bvc));

        var light = catalog.GetAll.Invoke(null).First(r => r.bvd == "Light");
        var query = new QueryString($"?objectName=M42&equipmentGroupId={Uri.EscapeDataString(light.bwv.Value)}");
        var (calibration, targets) = (FrameCalibrationStoreModule.inMemory(), TargetStoreModule.inMemory());
        var rigLog = RigLogbookStoreModule.createAt(Path.Combine(s.Outputs, "r.litedb"));
        var alignments = AlignmentStoreModule.createAt(Path.Combine(s.Outputs, "a.litedb"));
        var flatNightOf = new Projections.SessionDayLookup(catalog);
        string Call(Func<HttpContext, Task> handler)
        {
            var ctx = new DefaultHttpContext();
            ctx.Request.QueryString = query;
            ctx.Response.Body = new MemoryStream();
            handler(ctx).GetAwaiter().GetResult();
            return Encoding.UTF8.GetString(((MemoryStream)ctx.Response.Body).ToArray());
        }
        var resolved = System.Text.Json.JsonDocument.Parse(Call(new Routes.ResolveCalibrationHandler(catalog, s.Tiles, equipment, calibration, rigLog, alignments, flatNightOf).Invoke)).RootElement;
        Assert.Equal(new[] { 2, 2, 2 }, new[] { "bias", "dark", "flat" }.Select(slot => resolved.GetProperty(slot).GetProperty("filled").GetInt32()));
        var bound = calibration.TryGet.Invoke(light.bux).Value;
        // The binding stored for the first light names the three masters in bias, dark, flat
        // order.
        Assert.Equal(masters.Select(m => m.hej), new[] { bound.Bias, bound.Dark, bound.Flat }.Select(b => SlotBindingModule.masterId(b).Value));

        // Integrate shares calibration, targets and alignments with the other handlers but gets
        // fresh in-memory quality, recipe and preset stores; it returns the newest job once
        // finished.
        StackTypes.StackJob Integrate()
        {
            Call(new Routes.IntegrateTargetHandler(catalog, key => new Routes.IntegrateEnqueueFunction(catalog, s.Tiles, equipment, s.Stacks, calibration, rigLog,
                targets, alignments, IntegrationQualityConfigStoreModule.inMemory(), LastUsedIntegrationRecipeStoreModule.inMemory(), IntegrationPresetStoreModule.inMemory(),
                s.Governor, flatNightOf, FuncConvert.FromAction<StackValues>(_ => { }), key)).Invoke);
            return WaitDone(s.Stacks.hfd.Invoke(null).Head);
        }
        double Median(StackTypes.StackJob job) => ReadPixels(job.OutputPath, out _).Select(v => v * 65535.0).OrderBy(v => v).ElementAt(W * H / 2);
        var integration = Integrate();
        Assert.True(integration.hec == StackTypes.StackJobStatus.Complete, integration.Error);
        var chip = System.Text.Json.JsonDocument.Parse(Call(new Routes.TargetDetailHandler(catalog, equipment, calibration, rigLog, targets, flatNightOf).Invoke))
            .RootElement.GetProperty("filters")[0];
        Assert.Equal((integration.hej, 2), (chip.GetProperty("integrationId").GetString(), chip.GetProperty("integrationFrames").GetInt32()));
        // The dark master made again at its path, now bias-subtracted, is what the next integration of light frames alone subtracts.
        var before = Median(integration);
        // With no fields in the dark template, the bias-subtracted master replaces the first dark
        // master at the same path.
        Assert.Equal(masters[1].OutputPath, WaitDone(PostStack(s, $"{{\"artifactIds\":[{Ids("Dark")}],\"biasSubtractionArtifactId\":\"{masters[0].hej}\"}}")).OutputPath);
        var again = Integrate();
        // The median rises by exactly the bias level, (300 + 301) / 2 = 300.5, which the first
        // dark master of 310 still contained and so was subtracted a second time.
        Assert.Equal((2, 300.5), (again.heu.Length, Math.Round(Median(again) - before, 1)));
        s.Tiles.Dispose.Invoke(null);
        catalog.Dispose.Invoke(null);
    }
}
