/*
 * Holds the four sampling methods as a closed set of values and maps recipe text onto them.
 * sampleWithBounds weights a square window of neighbours by a separable kernel and divides by the
 * total weight.
 */
using System;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

/// <summary>
/// Sub-pixel sampling of a row-major region for the warp: nearest, bilinear, bicubic (Catmull-Rom)
/// or Lanczos-3, with the kernel clamped at the region's edges.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class Interpolation
{
    /// <summary>
    /// Four shared instances tagged 0 to 3. Equality, hashing and ordering use only the tag, so
    /// Nearest &lt; Bilinear &lt; Bicubic &lt; Lanczos3. sampleWithBounds and kernel switch on
    /// these tag numbers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class InterpolationMethod : IEquatable<InterpolationMethod>, System.Collections.IStructuralComparable, IComparable
    {
        internal readonly int _tag;
        private InterpolationMethod(int tag) { _tag = tag; }
        public static InterpolationMethod Nearest { get; } = new InterpolationMethod(0);
        public static InterpolationMethod Bilinear { get; } = new InterpolationMethod(1);
        public static InterpolationMethod Bicubic { get; } = new InterpolationMethod(2);
        public static InterpolationMethod Lanczos3 { get; } = new InterpolationMethod(3);
        public int Tag => _tag;
        /// <summary>
        /// The names array is indexed by tag, so its order must follow the tags.
        /// </summary>
        public override string ToString() => new[] { "Nearest", "Bilinear", "Bicubic", "Lanczos3" }[_tag];
        public bool Equals(InterpolationMethod obj) => obj != null && obj._tag == _tag;
        public override bool Equals(object obj) => Equals(obj as InterpolationMethod);
        public override int GetHashCode() => _tag;
        /// <summary>
        /// Anything that is not an InterpolationMethod, null included, makes this value sort after
        /// it.
        /// </summary>
        public int CompareTo(object obj) => obj is InterpolationMethod o ? _tag.CompareTo(o._tag) : 1;
        public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo(obj);
    }

    /// <summary>The method a recipe names ("nearest", "bilinear", "bicubic", "lanczos3"/"lanczos");
    /// anything else is bilinear, the built-in recipe's choice.</summary>
    public static InterpolationMethod ofString(string name) =>
        (name ?? "").Trim().ToLowerInvariant() switch
        {
            "nearest" => InterpolationMethod.Nearest,
            "bicubic" => InterpolationMethod.Bicubic,
            "lanczos" or "lanczos3" => InterpolationMethod.Lanczos3,
            _ => InterpolationMethod.Bilinear,
        };

    /// <summary>
    /// Catmull-Rom cubic kernel: 1 at 0, 0 at 1 and at 2, and slightly negative between them; for
    /// example cubic(1.5) = -0.0625.
    /// </summary>
    private static double cubic(double t)
    {
        t = Math.Abs(t);
        return t < 1 ? 1.5 * t * t * t - 2.5 * t * t + 1 : t < 2 ? -0.5 * t * t * t + 2.5 * t * t - 4 * t + 2 : 0;
    }

    private static double lanczos3(double t)
    {
        t = Math.Abs(t);
        // At t = 0 the ratio below would be 0/0, so its limit, 1, is returned directly.
        if (t < 1e-12) return 1.0;
        if (t >= 3) return 0.0;
        double pt = Math.PI * t;
        // Equal to sinc(t)·sinc(t/3) with sinc(u) = sin(πu)/(πu), written over a single
        // denominator.
        return 3.0 * Math.Sin(pt) * Math.Sin(pt / 3.0) / (pt * pt);
    }

    /// <summary>Value at (x, y) in pixel coordinates of the w × h region (pixel centres at integers);
    /// None when the point lies outside the region.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
    public static FSharpOption<double> sampleWithBounds(InterpolationMethod method, double[] region, int w, int h, double x, double y)
    {
        // The test is negated so that a NaN coordinate fails every comparison and returns None.
        // The limits are the outer edges of the edge pixels.
        if (!(x >= -0.5 && y >= -0.5 && x <= w - 0.5 && y <= h - 0.5)) return null;
        // Math.Round rounds halves to even by default, so x = 2.5 picks column 2. The clamps keep
        // x = w - 0.5, which can round to w, inside the region.
        if (method._tag == 0)
            return FSharpOption<double>.Some(region[Math.Clamp((int)Math.Round(y), 0, h - 1) * w + Math.Clamp((int)Math.Round(x), 0, w - 1)]);
        // Bilinear covers a 2×2 window, bicubic 4×4 and Lanczos-3 6×6.
        int radius = method._tag == 1 ? 1 : method._tag == 2 ? 2 : 3;
        int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
        double sum = 0.0, weights = 0.0;
        // Rows run from y0 - radius + 1 to y0 + radius. For example, y = 4.3 with radius 2 gives
        // rows 3 to 6, at offsets 1.3, 0.3, -0.7 and -1.7.
        for (int j = y0 - radius + 1; j <= y0 + radius; j++)
        {
            double wy = kernel(method._tag, y - j);
            if (wy == 0.0) continue;
            // Rows outside the region are clamped, so edge pixels are repeated rather than read
            // out of bounds.
            int row = Math.Clamp(j, 0, h - 1) * w;
            for (int i = x0 - radius + 1; i <= x0 + radius; i++)
            {
                double wx = kernel(method._tag, x - i);
                if (wx == 0.0) continue;
                sum += wx * wy * region[row + Math.Clamp(i, 0, w - 1)];
                weights += wx * wy;
            }
        }
        // Dividing by the summed weights keeps a flat region flat even when the kernel weights do
        // not add up to exactly 1. A zero total gives NaN.
        return FSharpOption<double>.Some(weights != 0.0 ? sum / weights : double.NaN);
    }

    /// <summary>
    /// Tag 1 is the triangle kernel, tag 2 the cubic, and any other tag Lanczos-3; tag 0 returns
    /// before this is reached.
    /// </summary>
    private static double kernel(int tag, double t) =>
        tag == 1 ? Math.Max(0.0, 1.0 - Math.Abs(t)) : tag == 2 ? cubic(t) : lanczos3(t);
}
