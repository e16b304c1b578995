using System.IO.Compression;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// Calibration, integration, pixel repair, denoise and flat verdicts: the library steps that
// building masters and integrating lights run through.
public class CalibrationTests
{
    static FSharpOption<double[]> Some(params double[] v) => FSharpOption<double[]>.Some(v);

    // A light calibrated the way a tile is built (spec's flags and levels in the compose slots).
    [Fact]
    public void Light_is_bias_dark_and_flat_calibrated()
    {
        var spec = new CalibrationSpec(FSharpOption<string>.Some("bias"), FSharpOption<string>.Some("dark"), FSharpOption<string>.Some("flat"),
            subtractBias: true, useFlat: true, flatMedianDN: 20000.0, pedestal: 100.0);
        double[] light = { 1300, 2300, 1300, 1300 };
        var bias = Some(200, 200, 200, 200);
        var dark = Some(100, 100, 100, 0);
        // The third pixel is vignetted to half the median; the fourth sees a dead flat (0), which is clamped.
        var flat = Some(20000, 20000, 10000, 0);

        Calibration.composeCalibratedInPlace(spec.cri, bias, dark, spec.crj, flat, spec.crk, spec.crl, light, light.Length);

        Assert.Equal(1100.0, light[0], 6);
        Assert.Equal(2100.0, light[1], 6);
        Assert.Equal(2100.0, light[2], 6);
        Assert.Equal(1100.0 / Calibration.FLAT_EPS * 20000.0 + 100.0, light[3], 0);
    }

    // Seven frames of one pixel, one of them a satellite trail: the 2-sigma clip named in the
    // request's parameters drops it, the 3-sigma default does not.
    [Fact]
    public void Sigma_clipped_integration_rejects_the_outlier_frame()
    {
        double[][] frames = new[] { 100.0, 101, 99, 100, 102, 98, 1000 }.Select(v => new[] { v }).ToArray();
        var column = new double[frames.Length];
        var dst = new double[1];

        Integration.combineChunkInto(frames, frames.Length, 1, column, "SigmaClipping",
            FSharpOption<string>.Some("{\"low\":2.0,\"high\":2.0,\"maxIterations\":5}"), dst);
        Assert.Equal(100.0, dst[0], 6);

        Integration.combineChunkInto(frames, frames.Length, 1, column, "SigmaClipping", null, dst);
        Assert.Equal(1600.0 / 7.0, dst[0], 6);
    }

    // The warped, weighted path records coverage, survivors and the clipping passes in a tally.
    [Fact]
    public void Weighted_map_integration_counts_survivors_and_passes()
    {
        double[][] warped = new[] { 100.0, 101, 99, 100, 102, 98, 1000, double.NaN }.Select(v => new[] { v }).ToArray();
        double[] weights = Enumerable.Repeat(1.0, warped.Length).ToArray();
        var tally = new Integration.RejectionTally(4);
        var dst = new double[1];
        var covered = new int[1];
        var survived = new int[1];

        Integration.combineWarpedChunkWeightedMapInto(warped, weights, warped.Length, 1, new double[warped.Length], new double[warped.Length],
            "SigmaClipping", FSharpOption<string>.Some("{\"low\":2,\"high\":2,\"maxIterations\":3}"), dst, covered, survived,
            FSharpOption<Integration.RejectionTally>.Some(tally), 0, 1);

        Assert.Equal(100.0, dst[0], 6);
        Assert.Equal(7, covered[0]);
        Assert.Equal(6, survived[0]);
        Assert.Equal(1L, tally.Bins.Sum());
    }

    // A cached tile (Brotli over little-endian uint16) reads back as its samples.
    [Fact]
    public void Cached_tile_decompresses_to_its_samples()
    {
        double[] samples = { 0, 1, 513, 65535 };
        byte[] tile = Tiling.compressBrotliWith(CompressionLevel.Fastest, Tiling.toUint16Bytes(samples));
        Assert.Equal(samples, Integration.decompressTile(SampleFormat.UInt16, tile));
    }

    // One hot pixel in a flat, slightly noisy region is replaced and marked hot.
    [Fact]
    public void Pixel_repair_fixes_a_hot_pixel()
    {
        const int w = 7, h = 7;
        var px = new double[w * h];
        for (int i = 0; i < px.Length; i++) px[i] = 100 + (i * 7 % 5) - 2;
        int hot = 3 * w + 3;
        px[hot] = 5000;
        var mask = new byte[w * h];

        var counts = PixelRepair.repairMapCountedInPlace(new PixelRepair.RepairParams(true, true, 5.0, 5.0, 3.0, 1), 1.0, null, px, w, h, mask);

        Assert.Equal(1, counts.Hot);
        Assert.Equal(0, counts.Cold);
        Assert.InRange(px[hot], 98, 102);
        Assert.Equal(1, mask[hot]);
        Assert.Equal(1, mask.Count(m => m != 0));
    }

    // Wavelet denoise of a noisy flat tile lowers the scatter and keeps the level.
    [Fact]
    public void Denoise_lowers_noise_and_keeps_the_level()
    {
        const int w = 32, h = 32;
        var rng = new Random(7);
        var px = Enumerable.Range(0, w * h).Select(_ => 1000 + 20 * (rng.NextDouble() - 0.5)).ToArray();
        double Sd(double[] a) { var m = a.Average(); return Math.Sqrt(a.Sum(v => (v - m) * (v - m)) / a.Length); }
        double before = Sd(px);

        Denoise.denoiseTile(Denoise.NoiseModel.AutoEstimate, 3, px, w, h);

        Assert.True(Sd(px) < before * 0.7, $"{Sd(px)} vs {before}");
        Assert.Equal(1000, px.Average(), 0);
    }

    static SurfaceConsistency.BatchResult Batch(string prefix, double hfEnergy) =>
        SurfaceConsistency.AnalyzeBatch(2, 2, Enumerable.Range(0, 5).Select(i =>
            new SurfaceConsistency.FrameInput(prefix + i, i, new[] { 1.0, 1.01, 0.99, 1.0 + 0.001 * i }, hfEnergy)).ToArray(), 4, null);

    static FlatVerdict.FlatFrameContext[] Contexts(string prefix, bool rejectFirst) =>
        Enumerable.Range(0, 5).Select(i => new FlatVerdict.FlatFrameContext(prefix + i, rejectFirst && i == 0, null, null, null)).ToArray();

    // A night whose second batch of flats lost a fifth of its fine detail against the first is
    // called dew; its non-rejected frames are flagged and, with no focuser temperatures, it is
    // not corroborated.
    [Fact]
    public void Softened_flat_batch_is_a_dew_night()
    {
        var evening = Batch("e", 0.10);
        var morning = Batch("m", 0.08);
        var batches = new[]
        {
            new FlatVerdict.SubBatchInput(evening, null, null, Contexts("e", false)),
            new FlatVerdict.SubBatchInput(morning, SurfaceConsistency.compareBatches(evening, morning), null, Contexts("m", true)),
        };

        var verdict = FlatVerdict.BuildNightVerdict(batches, null);

        Assert.Equal("dew", FlatVerdict.kindString(verdict.Kind));
        Assert.Equal(new[] { "m1", "m2", "m3", "m4" }, verdict.FlaggedIds);
        Assert.False(verdict.Corroborated);
    }
    // Localized normalization: a background gradient fitted on the cell grid is taken out of a
    // region of the frame, leaving only the signal above it, scaled.
    [Fact]
    public void Local_background_surface_is_subtracted_and_scaled()
    {
        double[] cells = Enumerable.Range(0, 48).Select(c => 100.0 + 10 * (c % 8)).ToArray();
        var surface = LocalSurface.fitGrid(80, 60, 8, 6, cells, Enumerable.Repeat(1, 48).ToArray(), 0.0, 1);
        const int x0 = 20, y0 = 10, w = 10, h = 5;
        double[] region = Enumerable.Range(0, w * h).Select(k => 95.0 + x0 + k % w + 7.0).ToArray();

        LocalSurface.subtractScaleRegionInPlace(surface, 2.0, x0, y0, w, h, region);

        Assert.All(region, v => Assert.Equal(14.0, v, 6));
    }

    // Cell statistics of a level-1 frame leave the pixels around detected stars out.
    [Fact]
    public void Cell_background_leaves_stars_out()
    {
        const int gw = 16, gh = 12;
        double[] frame = Enumerable.Repeat(50.0, gw * gh).ToArray();
        for (int y = 4; y <= 6; y++) for (int x = 9; x <= 11; x++) frame[y * gw + x] = 5000;
        var star = new Stars.DetectedStar(80, 40, 1e5, 50, 4950, 3, 2, 1, 100);

        var (medians, _, counts) = LocalSurface.l1CellStats(8, 6, gw, gh, new[] { star }, frame);

        // The star's 3×3 level-1 pixels cover cell (5, 2) entirely: it has no samples left.
        Assert.Equal(0, counts[2 * 8 + 5]);
        Assert.Equal(2, counts[2 * 8 + 4]);
        Assert.All(Enumerable.Range(0, 48).Where(c => counts[c] > 0), c => Assert.Equal(50.0, medians[c]));
    }
}
