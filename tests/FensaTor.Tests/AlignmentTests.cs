/*
 * Builds synthetic star fields, renders them into noisy images and checks the alignment library
 * against transforms the test applied itself. Detection and matching must recover a known rotation
 * and shift, and a two-star image must fail transform estimation. The warp must resample a smooth
 * function at back-projected positions, and the rig distortion fit must recover a displacement
 * shared by four frames. Field places the stars and Render turns them into ImageData, so detection
 * works on pixels rather than on the exact coordinates. Expected results come from fromLinear,
 * invertTransform and applyTransform.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using PAlignment = FensaTor.PreProcessing.Alignment;

namespace FensaTor.Tests;

/// <summary>Star detection, matching and warping on synthetic star fields made here.</summary>
public class AlignmentTests
{
    /// <summary>
    /// Image size shared by Field, Render and the edge checks on target stars; all three assume
    /// these values.
    /// </summary>
    const int W = 400, H = 300;

    /// <summary>
    /// One detection configuration serves every rendered image, so reference and target are
    /// detected the same way.
    /// </summary>
    static readonly PAlignment.DetectionConfig Detection = new(5.0, 64, 1.0, 10.0, 0.5, 100);

    /// <summary>
    /// Only the anchor count varies between cases; 0 and 12 select the two matching paths named in
    /// the InlineData comments.
    /// </summary>
    static PAlignment.MatchingParams Params(int anchorCount) =>
        new(20, 100, anchorCount, SpatialMatch.AnchorDistribution.Center, 0.01, 2, 0.9, 1.1);

    /// <summary>Stars (x, y, amplitude) at least 10 px apart and 12 px from the edges.</summary>
    static List<double[]> Field(int count, int seed)
    {
        // A fixed seed makes each field reproducible, so the thresholds asserted below hold from
        // run to run.
        var random = new Random(seed);
        var stars = new List<double[]>();
        while (stars.Count < count)
        {
            // Keeps each star 12 px from every edge, so x lies in [12, 388] and y in [12, 288].
            double x = 12 + random.NextDouble() * (W - 24), y = 12 + random.NextDouble() * (H - 24);
            // A candidate closer than 10 px to any star already placed (squared distance under
            // 100) is dropped and redrawn.
            if (stars.Exists(s => Math.Pow(s[0] - x, 2) + Math.Pow(s[1] - y, 2) < 100)) continue;
            // Amplitude lies in [200, 3200) above the background.
            stars.Add(new[] { x, y, 200 + random.NextDouble() * 3000 });
        }
        return stars;
    }

    /// <summary>Gaussian stars (sigma 1.6 px) on a background of 100 with noise of sigma 2.</summary>
    static PAlignment.ImageData Render(IEnumerable<double[]> stars, int seed)
    {
        var random = new Random(seed);
        var pixels = new double[W * H];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = 100 + 2 * Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
        // Each star is a Gaussian added over a 17×17 window around its integer position, clipped
        // to the image. At 8 px out the profile is exp(-64/5.12) ≈ 3.7e-6 of its peak, so the cut
        // is invisible under noise of sigma 2.
        foreach (var s in stars)
            for (int y = Math.Max(0, (int)s[1] - 8); y <= Math.Min(H - 1, (int)s[1] + 8); y++)
                for (int x = Math.Max(0, (int)s[0] - 8); x <= Math.Min(W - 1, (int)s[0] + 8); x++)
                    pixels[y * W + x] += s[2] * Math.Exp(-((x - s[0]) * (x - s[0]) + (y - s[1]) * (y - s[1])) / (2 * 1.6 * 1.6));
        return new PAlignment.ImageData(pixels, W, H, 1);
    }

    [Theory]
    [InlineData(0)]   // triangle votes + RANSAC
    [InlineData(12)]  // expanding match from 12 anchors
    public void ShiftedRotatedCopyIsMatchedAndItsTransformRecovered(int anchorCount)
    {
        // The applied transform maps target pixels onto reference pixels: 3° rotation, shift (14.5, -9.25).
        var applied = SpatialMatch.fromLinear(Math.Cos(3 * Math.PI / 180), Math.Sin(3 * Math.PI / 180), 14.5, -9.25);
        // The target stars are placed with the inverse, so the applied transform maps them back
        // onto the reference stars; matchImage is then expected to return applied itself.
        var inverse = SpatialMatch.invertTransform(applied);
        var reference = Field(45, 1);
        var target = new List<double[]>();
        foreach (var s in reference)
        {
            var t = SpatialMatch.applyTransform(inverse, s[0], s[1]);
            // Stars landing within 10 px of an edge are dropped, so the target holds only a subset
            // of the reference stars.
            if (t.Item1 > 10 && t.Item1 < W - 10 && t.Item2 > 10 && t.Item2 < H - 10) target.Add(new[] { t.Item1, t.Item2, s[2] });
        }

        // Different noise seeds (2 and 3) make the two images differ in noise as well as in
        // geometry.
        var refDetected = PAlignment.detect(Detection, Render(reference, 2));
        var tgtDetected = PAlignment.detect(Detection, Render(target, 3));
        // Requiring 40 to 45 of the 45 stars separates a detection failure from a matching failure
        // further down.
        Assert.InRange(refDetected.Stars.Length, 40, 45);
        var config = PAlignment.matchingConfig(Params(anchorCount), refDetected, CancellationToken.None);
        var result = PAlignment.matchImage(config, "target.fits", tgtDetected, CancellationToken.None);

        Assert.True(result.IsOk, result.IsError ? result.ErrorValue.ToString() : "");
        var found = result.ResultValue.Transform;
        // Rotation must round to 3.0 at one decimal place, and scale must stay within 0.2% of 1.
        // Offsets must fall within 0.2 px of (14.5, -9.25).
        Assert.Equal(3.0, found.Rotation, 1);
        Assert.InRange(found.Scale, 0.998, 1.002);
        Assert.InRange(found.OffsetX, 14.3, 14.7);
        Assert.InRange(found.OffsetY, -9.45, -9.05);
        Assert.True(result.ResultValue.Info.Inliers >= 15, result.ResultValue.Info.ToString());
        Assert.True(result.ResultValue.Rms < 0.3);
    }

    [Fact]
    public void ImageWithTooFewStarsGivesTransformEstimationFailed()
    {
        var refDetected = PAlignment.detect(Detection, Render(Field(30, 4), 5));
        var sparse = PAlignment.detect(Detection, Render(Field(2, 6), 7));
        // Checking that exactly two stars were detected makes sure the error below comes from the
        // sparse field and not from detection.
        Assert.Equal(2, sparse.Stars.Length);
        var config = PAlignment.matchingConfig(Params(0), refDetected, CancellationToken.None);

        var result = PAlignment.matchImage(config, "sparse.fits", sparse, CancellationToken.None);

        Assert.True(result.IsError);
        Assert.True(result.ErrorValue.IsTransformEstimationFailed);
    }

    [Fact]
    public void WarpResamplesSourceIntoReferenceFrame()
    {
        // A smooth source, warped through the inverse of a target→reference transform, must read
        // back the source value at each back-projected position.
        static double Source(double x, double y) => 50 + 10 * Math.Sin(x / 9.0) + 8 * Math.Cos(y / 7.0);
        var region = new double[W * H];
        // The source covers the whole W×H image, so region coordinates equal image coordinates,
        // which is why the warp calls pass origin (0, 0).
        for (int y = 0; y < H; y++) for (int x = 0; x < W; x++) region[y * W + x] = Source(x, y);
        var toReference = SpatialMatch.fromLinear(Math.Cos(0.05), Math.Sin(0.05), 6.3, -4.1);
        var inverse = SpatialMatch.invertTransform(toReference);

        // The box covers destination pixels (100, 80) through (139, 119). It must not be null, and
        // every back-projected x sampled below must lie between its Item1 and Item3.
        var box = Warp.backProjectedBBox(inverse, 100, 80, 139, 119, 2, W, H);
        Assert.NotNull(box);
        var dst = new double[40 * 40];
        // Fills dst row-major with the 40×40 block whose top-left destination pixel is (100, 80).
        Warp.warpChunkFromRegion(inverse, Interpolation.ofString("bicubic"), region, W, H, 0, 0, 100, 80, 40, 40, dst);

        // Samples every seventh row and column (0, 7, …, 35). The bicubic value must match the
        // analytic source at the exact back-projected point to within 0.005.
        for (int r = 0; r < 40; r += 7)
            for (int c = 0; c < 40; c += 7)
            {
                var s = SpatialMatch.applyTransform(inverse, 100 + c, 80 + r);
                Assert.True(s.Item1 >= box.Value.Item1 && s.Item1 <= box.Value.Item3);
                Assert.True(Math.Abs(Source(s.Item1, s.Item2) - dst[r * 40 + c]) < 0.005);
            }
        // Outside the source the warp writes NaN.
        var outside = new double[1];
        // A destination pixel at x = W + 50 back-projects well past the right edge of the 400 px
        // region, since the rotation is only 0.05 rad.
        Warp.warpChunkFromRegion(inverse, Interpolation.InterpolationMethod.Bilinear, region, W, H, 0, 0, W + 50, 10, 1, 1, outside);
        Assert.True(double.IsNaN(outside[0]));
    }
    [Fact]
    public void RigDistortionFitRecoversPooledDistortion()
    {
        // Four frames of one rig, each a different similarity away from the reference, all seen
        // through the same observed → undistorted displacement D (quadratic and cubic terms).
        const int w = 1000, h = 800;
        // D is written in normalized coordinates u, v in [-0.5, 0.5]. At pixel (0, 0) it is
        // (4·0.25 + 3·0.5·0.25, -2.5·0.25 - 2·0.125) = (1.375, -0.875) px.
        static Tuple<double, double> D(double x, double y)
        {
            double u = x / w - 0.5, v = y / h - 0.5;
            return Tuple.Create(4.0 * u * u - 3.0 * u * v * v, -2.5 * u * v + 2.0 * v * v * v);
        }
        var random = new Random(3);
        var frames = new List<RigDistortion.FramePairs>();
        // Each triple gives one frame's target→reference rotation in degrees and its shift (x, y).
        foreach (var s in new[] { new[] { 0.0, 60, -40 }, new[] { 1.5, -70, 50 }, new[] { -2.0, 30, 80 }, new[] { 0.7, -90, -60 } })
        {
            var toReference = SpatialMatch.fromLinear(Math.Cos(s[0] * Math.PI / 180), Math.Sin(s[0] * Math.PI / 180), s[1], s[2]);
            var toTarget = SpatialMatch.invertTransform(toReference);
            var pairs = new List<Tuple<double, double, double, double>>();
            while (pairs.Count < 70)
            {
                double rx = random.NextDouble() * w, ry = random.NextDouble() * h;
                // The reference point is taken as observed, so rx + D is its undistorted position.
                // That position is carried into the target frame through the exact inverse
                // similarity.
                var d = D(rx, ry);
                var trueTarget = SpatialMatch.applyTransform(toTarget, rx + d.Item1, ry + d.Item2);
                double tx = trueTarget.Item1, ty = trueTarget.Item2;
                // Fixed-point iteration solves t + D(t) = trueTarget for the observed target
                // position. D changes by under 0.005 px per pixel, so 50 rounds converge far below
                // the tolerances asserted.
                for (int i = 0; i < 50; i++) { var e = D(tx, ty); tx = trueTarget.Item1 - e.Item1; ty = trueTarget.Item2 - e.Item2; }
                // Pairs falling outside the target frame are discarded, so each frame ends with
                // exactly 70 pairs.
                if (tx >= 0 && ty >= 0 && tx <= w && ty <= h) pairs.Add(Tuple.Create(rx, ry, tx, ty));
            }
            frames.Add(new RigDistortion.FramePairs(toReference, pairs.ToArray()));
        }

        var fit = RigDistortion.fit(w, h, ListModule.OfSeq(frames));

        Assert.True(fit.IsOk, fit.IsError ? fit.ErrorValue : "");
        var f = fit.ResultValue;
        // similarityRms above 0.1 shows the synthetic distortion is too large for a plain
        // similarity to absorb, while heldOutRms must stay under 0.02.
        Assert.True(f.similarityRms > 0.1 && f.heldOutRms < 0.02, $"{f.similarityRms} {f.heldOutRms}");
        foreach (var (x, y) in new[] { (100.0, 100.0), (900.0, 700.0), (500.0, 60.0) })
        {
            // At three points spread over the frame, undistort must return the position plus D to
            // within 0.05 px.
            var undistorted = RigDistortion.undistort(f.model, x, y);
            Assert.True(Math.Abs(undistorted.Item1 - x - D(x, y).Item1) < 0.05 && Math.Abs(undistorted.Item2 - y - D(x, y).Item2) < 0.05);
        }
        // Each per-frame adjustment must stay near identity: x offset under 0.1 px and scale
        // within 1e-4 of 1.
        foreach (var adjustment in f.adjustments)
            Assert.True(Math.Abs(adjustment.Value.OffsetX) < 0.1 && Math.Abs(adjustment.Value.Scale - 1) < 1e-4, adjustment.Value.ToString());
    }
}
