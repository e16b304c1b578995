/*
 * Tests the tile service and the compute governor. `Start` writes one synthetic 1100 x 700 light
 * frame, makes a one-record catalogue for it, and starts a tile service whose build and detection
 * events are collected into a shared list. `WaitForBuild` polls that list until the build for "f1"
 * reports "built". The tests then inspect the cache folder and the service's counters. Another
 * test runs the whole program on a folder holding the same frame and reads its HTTP stats. The
 * last test drives a `ComputeGovernor` by hand to trace slot and memory grants.
 */
using System.Diagnostics;
using System.Text.Json;
using System.Text.RegularExpressions;
using FensaTor.Desktop;
using FensaTor.PreProcessing;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// The tile service and the compute governor: background builds of thumbnails and tile pyramids,
// budgets, invalidation.
public class TileTests
{
    const int W = 1100, H = 700;

    /// <summary>
    /// Five Gaussian stars with sigma 2 and a peak of 20000 sit on the sky, plus a 0–10 ADU pattern
    /// from (x*7 + y*13) % 11. The sky alone runs from 1000 up to about 1155 at the far corner, and
    /// the value is clamped to 65535 before the cast.
    /// </summary>
    static ushort Pixel(int x, int y)
    {
        // A sky of 1000 ADU with a gradient and a few round stars.
        double v = 1000 + x * 0.1 + y * 0.05;
        foreach (var (sx, sy) in new[] { (200, 150), (640, 320), (900, 560), (120, 600), (450, 90) })
        {
            double d2 = (x - sx) * (x - sx) + (y - sy) * (y - sy);
            v += 20000 * Math.Exp(-d2 / (2 * 2.0 * 2.0));
        }
        return (ushort)Math.Min(65535, v + ((x * 7 + y * 13) % 11));
    }

    // A 16-bit FITS light frame written the way a camera writes it (signed data, BZERO 32768).
    static string WriteFrame(string dir)
    {
        var values = new short[W * H];
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
                values[y * W + x] = (short)(Pixel(x, y) - 32768);
        var path = Path.Combine(dir, "light_001.fits");
        File.WriteAllBytes(path, FitsTests.Header("SIMPLE  =                    T", "BITPIX  =                   16", "NAXIS   =                    2",
            $"NAXIS1  = {W,20}", $"NAXIS2  = {H,20}", "BZERO   =                32768", "IMAGETYP= 'Light Frame'")
            .Concat(FitsTests.Int16Data(values)).ToArray());
        return path;
    }

    static ArtifactRecord Light(string id, string path)
    {
        // Takes the constructor with the most parameters. Value-type parameters get their defaults
        // and the rest get null, then the named entries are written over them by parameter name.
        var ctor = typeof(ArtifactRecord).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        var args = ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        var set = new Dictionary<string, object>
        {
            ["bux"] = id, ["buy"] = path, ["bvc"] = "Frame", ["bvd"] = "Light", ["bve"] = "Ok",
            ["bvh"] = FSharpOption<int>.Some(W), ["bvi"] = FSharpOption<int>.Some(H),
        };
        foreach (var p in ctor.GetParameters())
            if (set.TryGetValue(p.Name, out var v)) args[p.Position] = v;
        return (ArtifactRecord)ctor.Invoke(args);
    }

    static (TileService Tiles, Catalog Catalog, string Cache, List<object> Events) Start()
    {
        var frames = Directory.CreateTempSubdirectory().FullName;
        var cache = Directory.CreateTempSubdirectory().FullName;
        // The catalogue holds only the record "f1", built directly from the written frame rather
        // than by indexing a folder.
        var catalog = CatalogModule.ofRecords(ListModule.OfArray(new[] { Light("f1", WriteFrame(frames)) }));
        var events = new List<object>();
        // Two compute slots, one decode slot and 1 GiB of memory. Build and detection events are
        // appended under a lock, because the test reads the list while the service may still be
        // adding to it.
        var tiles = TileServiceModule.create(NullLogger.Instance, new ComputeGovernor(2, 1, 1L << 30, null), catalog, cache,
            new TileServiceModule.StarSummaryConsumer(catalog), TileServiceModule.DefaultStarParamsProvider.Instance,
            FuncConvert.FromAction<BuildEvent>(e => { lock (events) events.Add(e); }),
            FuncConvert.FromAction<DetectionEvent>(e => { lock (events) events.Add(e); }), FuncConvert.FromAction<EvictionEvent>(e => { }));
        return (tiles, catalog, cache, events);
    }

    // Level 4: 3 x 2 tiles of 512; level 3 (550 x 350): 2 x 1; level 2 (275 x 175): 1; level 1: one blob.
    const int ExpectedTiles = 6 + 2 + 1 + 1;

    static void WaitForBuild(List<object> events)
    {
        // Waits for up to 600 × 50 ms, 30 s, for the "built" event for "f1", and fails if it never
        // comes.
        bool Built() { lock (events) return events.Any(e => e is BuildEvent { ArtifactId: "f1", Outcome: "built" }); }
        for (int i = 0; i < 600 && !Built(); i++) Thread.Sleep(50);
        Assert.True(Built());
    }

    [Fact]
    public void A_catalogued_frame_gets_its_thumbnail_tiles_statistics_and_stars_built_in_the_background()
    {
        var (tiles, catalog, cache, events) = Start();
        try
        {
            WaitForBuild(events);
            // `csk` counts the cached tiles: the ten pyramid tiles listed above ExpectedTiles.
            Assert.Equal(ExpectedTiles, tiles.csk.Invoke(null));

            // The thumbnail is the frame at 1/16 (68 x 43), and level 4 holds the frame's own samples.
            var thumb = Integration.decompressTile(SampleFormat.UInt16, File.ReadAllBytes(Path.Combine(cache, "thumbnails", "f1.bin")));
            // Integer division gives 1100/16 = 68 and 700/16 = 43, so 2924 samples.
            Assert.Equal((W / 16) * (H / 16), thumb.Length);
            var tile = Integration.decompressTile(SampleFormat.UInt16, File.ReadAllBytes(StackService.tileCachePath(Path.Combine(cache, "tiles"), "f1", 4, 1, 1)));
            // Tile (1, 1) at level 4 covers x 512–1023 and the last 188 rows (700 − 512), so it
            // holds 512 × 188 samples.
            Assert.Equal(512 * (H - 512), tile.Length);
            // Pixel (640, 520) is at row 8, column 128 of that tile and must match the generated
            // value exactly.
            Assert.Equal(Pixel(640, 520), tile[(520 - 512) * 512 + (640 - 512)]);

            // Level 1 is served from the cache; statistics and stars reached the catalogue.
            var l1 = Assert.IsType<TileResult.Ready>(tiles.TryGetOrDecode.Invoke("f1"));
            // Level 1 is 1/8 scale: 137 × 87 samples.
            Assert.Equal((W / 8) * (H / 8), Integration.decompressTile(SampleFormat.UInt16, l1.Item).Length);
            var record = catalog.GetById.Invoke("f1").Value;
            // The bounds on `bxc` bracket the sky level of the generated frame.
            Assert.InRange(record.bxc.Value, 1000, 1200);
            Assert.True(File.Exists(Path.Combine(cache, "stars", "f1.json")));
            // All five planted stars must be accepted.
            lock (events) Assert.Contains(events, e => e is DetectionEvent { ArtifactId: "f1", Accepted: 5 });

            var depths = tiles.csl.Invoke(null);
            // Once the build has finished, no work should be running or waiting in the governor or
            // the lanes.
            Assert.Equal(0, depths.ComputeBusy + depths.ComputeQueued + depths.LanesQueued);
        }
        finally
        {
            tiles.Dispose.Invoke(null);
        }
    }

    [Fact]
    public void Invalidating_a_frame_removes_its_cached_files()
    {
        var (tiles, _, cache, events) = Start();
        try
        {
            WaitForBuild(events);
            // `csc` takes a list of ids; here it empties the cache for "f1", so the tile count,
            // files and cached bytes all drop to zero.
            tiles.csc.Invoke(ListModule.OfArray(new[] { "f1" }));
            Assert.Equal(0, tiles.csk.Invoke(null));
            Assert.False(Directory.Exists(Path.Combine(cache, "tiles", "f1")));
            Assert.False(File.Exists(Path.Combine(cache, "thumbnails", "f1.bin")));
            Assert.Equal(0L, tiles.GetCachedBytes.Invoke("f1"));
            // A miss afterwards queues the frame again.
            Assert.Same(TileResult.Pending, tiles.TryGetOrDecode.Invoke("f1"));
        }
        finally
        {
            tiles.Dispose.Invoke(null);
        }
    }

    [Fact]
    public async Task Started_on_a_folder_of_frames_the_program_fills_the_cache_and_answers_tile_count_and_compute_stats()
    {
        var library = Directory.CreateTempSubdirectory().FullName;
        WriteFrame(library);
        using var p = StartTests.StartProgram(Directory.CreateTempSubdirectory().FullName, library);
        try
        {
            var url = StartTests.PageUrl(p);
            using var http = new HttpClient { BaseAddress = new Uri(url) };
            int count = 0;
            // Polls every 100 ms for up to 60 s. The delay runs after each read, in the loop's
            // iterator.
            for (int i = 0; i < 600 && count < ExpectedTiles; i++, await Task.Delay(100))
                count = JsonDocument.Parse(await http.GetStringAsync("/tile-count")).RootElement.GetProperty("count").GetInt32();
            Assert.Equal(ExpectedTiles, count);
            var stats = JsonDocument.Parse(await http.GetStringAsync("/compute-stats")).RootElement;
            Assert.Equal(0, stats.GetProperty("lanesQueued").GetInt32());
        }
        finally
        {
            // The test expects the program to exit within 60 s once its standard input is closed.
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60_000));
        }
    }

    [Fact]
    public async Task The_governor_never_grants_more_than_its_budget()
    {
        var ct = CancellationToken.None;
        // Two compute slots, one of them at most for decoding.
        var gov = new ComputeGovernor(2, 1, 100, null);
        // Zero-byte requests use only slots, not memory.
        Assert.True(gov.Acquire(ComputeClass.Decode, 0, ct).IsCompleted);
        var secondDecode = gov.Acquire(ComputeClass.Decode, 0, ct);
        Assert.False(secondDecode.IsCompleted);
        // FIFO: the catalogue waits behind the decode request even though a slot is free.
        var catalog = gov.Acquire(ComputeClass.Catalog, 0, ct);
        Assert.False(catalog.IsCompleted);
        // Freeing the decode slot grants the waiting decode, and then the queued catalogue
        // request, filling both slots.
        gov.Release(ComputeClass.Decode, 0);
        await secondDecode.WaitAsync(TimeSpan.FromSeconds(5));
        await catalog.WaitAsync(TimeSpan.FromSeconds(5));
        var third = gov.Acquire(ComputeClass.Catalog, 0, ct);
        // Both slots are held (one decode, one catalogue), so a third request waits until a
        // catalogue slot is released.
        Assert.False(third.IsCompleted);
        gov.Release(ComputeClass.Catalog, 0);
        await third.WaitAsync(TimeSpan.FromSeconds(5));
        // After these two releases nothing is held, so the memory checks start from 0 of 100
        // bytes.
        gov.Release(ComputeClass.Catalog, 0);
        gov.Release(ComputeClass.Decode, 0);

        // Memory: 80 of 100 bytes held, 30 more must wait; a cancelled wait is never granted.
        Assert.True(gov.Acquire(ComputeClass.Catalog, 80, ct).IsCompleted);
        using var cts = new CancellationTokenSource();
        var cancelled = gov.Acquire(ComputeClass.Catalog, 30, cts.Token);
        Assert.False(cancelled.IsCompleted);
        cts.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
        // Still 80 + 30 > 100; the cancelled request left no grant behind that would change this.
        var big = gov.Acquire(ComputeClass.Catalog, 30, ct);
        Assert.False(big.IsCompleted);
        gov.Release(ComputeClass.Catalog, 80);
        await big.WaitAsync(TimeSpan.FromSeconds(5));
        // Only the 30-byte grant is held now: another slot for 70 bytes fits, one for 71 does not.
        Assert.True(gov.Acquire(ComputeClass.Catalog, 70, ct).IsCompleted);
        gov.Release(ComputeClass.Catalog, 70);
        // 30 + 71 = 101 exceeds the budget of 100.
        Assert.False(gov.Acquire(ComputeClass.Catalog, 71, ct).IsCompleted);
    }
}
