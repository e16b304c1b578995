using Microsoft.FSharp.Core;

namespace App.Quality2
{
    /// <summary>
    /// Holds the default prior used for alignment, built once in the static constructor.
    /// </summary>
    internal static class AlignmentDefaults
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::FensaTor.PreProcessing.Alignment.TransformPrior DefaultTransformPrior;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int RevisionCount;

        static AlignmentDefaults()
        {
            // Prior arguments are 0.95 and 1.05, an empty double array, and 5.0, passed in this
            // order.
            global::App.Quality2.AlignmentDefaults.DefaultTransformPrior = new global::FensaTor.PreProcessing.Alignment.TransformPrior(0.95, 1.05, global::System.Array.Empty<global::System.Double>(), 5.0);
        }
    }
}
namespace FensaTor.PreProcessing
{
    /// <summary>
    /// Warp in back-projection form: for each output pixel in a bounding box,
    /// applies the *inverse* of the similarity transform to compute
    /// (srcX, srcY) and samples the source region at that subpixel position
    /// with the chosen interpolation method.
    ///
    /// Pixels that fall outside the source region after transform are written
    /// as NaN. A configurable margin extends the back-projected source bbox by
    /// N pixels.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class Warp
    {
        /// <summary>
        /// Back-project all four corners of the output bbox through the inverse
        /// transform to find the source pixel region. Expand by margin, then
        /// clamp to source bounds. Returns None when the region is empty.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new global::System.Int32[] { 1, 1, 1, 1, 1, 1, 1, 1 })]
        public static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Int32, global::System.Int32, global::System.Int32, global::System.Int32>> backProjectedBBox(global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform inverse, global::System.Int32 ox0, global::System.Int32 oy0, global::System.Int32 ox1, global::System.Int32 oy1, global::System.Int32 margin, global::System.Int32 w, global::System.Int32 h)
        {
            // Under a similarity transform a rectangle maps to a rotated rectangle, so the four
            // corners bound its whole image and no interior pixel can fall outside their min and
            // max.
            global::System.Tuple<global::System.Double, global::System.Double>[] corners = new global::System.Tuple<global::System.Double, global::System.Double>[]
              {
                global::FensaTor.PreProcessing.SpatialMatch.applyTransform(inverse, ox0, oy0), global::FensaTor.PreProcessing.SpatialMatch.applyTransform(inverse, ox1, oy0), global::FensaTor.PreProcessing.SpatialMatch.applyTransform(inverse, ox0, oy1),
                global::FensaTor.PreProcessing.SpatialMatch.applyTransform(inverse, ox1, oy1)
              };
            global::System.Double[] xs = new global::System.Double[corners.Length];
            global::System.Double[] ys = new global::System.Double[corners.Length];
            for (global::System.Int32 i = 0; i < corners.Length; i++)
            {
                xs[i] = corners[i].Item1;
                ys[i] = corners[i].Item2;
            }
            global::System.Double minX = minOf(xs);
            global::System.Double maxX = maxOf(xs);
            global::System.Double minY = minOf(ys);
            global::System.Double maxY = maxOf(ys);
            // Floor on the minimum and Ceiling on the maximum make the box cover every fractional
            // source coordinate, so interpolation near an edge still finds its neighbours; the
            // margin adds room beyond that. Example: minX 3.4 with margin 2 gives x0 = 1.
            global::System.Int32 x0 = global::System.Math.Max(0, (global::System.Int32)global::System.Math.Floor(minX) - margin);
            global::System.Int32 y0 = global::System.Math.Max(0, (global::System.Int32)global::System.Math.Floor(minY) - margin);
            // Bounds are inclusive, so the clamp is w - 1, not w. A box that maps wholly
            // off-source ends up with x1 below x0 and is reported as None.
            global::System.Int32 x1 = global::System.Math.Min(w - 1, (global::System.Int32)global::System.Math.Ceiling(maxX) + margin);
            global::System.Int32 y1 = global::System.Math.Min(h - 1, (global::System.Int32)global::System.Math.Ceiling(maxY) + margin);
            // An empty region yields null, which FSharpOption uses to represent None; callers
            // should test for it rather than read Value.
            if (x1 < x0 || y1 < y0)
                return null;
            return FSharpOption<global::System.Tuple<global::System.Int32, global::System.Int32, global::System.Int32, global::System.Int32>>.Some(new global::System.Tuple<global::System.Int32, global::System.Int32, global::System.Int32, global::System.Int32>(x0, y0, x1, y1));
        }

        /// <summary>
        /// Assumes at least one element; an empty array throws at index 0. Here it always gets the
        /// four corner values.
        /// </summary>
        private static global::System.Double minOf(global::System.Double[] values)
        {
            global::System.Double result = values[0];
            for (global::System.Int32 i = 1; i < values.Length; i++)
            {
                if (values[i] < result)
                    result = values[i];
            }
            return result;
        }

        private static global::System.Double maxOf(global::System.Double[] values)
        {
            global::System.Double result = values[0];
            for (global::System.Int32 i = 1; i < values.Length; i++)
            {
                if (values[i] > result)
                    result = values[i];
            }
            return result;
        }

        /// <summary>Warp one output chunk of <c>cw</c> × <c>chh</c> pixels whose
        /// top-left output pixel is (<c>ox0</c>, <c>oy0</c>). Each output pixel is
        /// back-projected through the inverse transform and sampled from
        /// <c>region</c>, a <c>regW</c> × <c>regH</c> source region whose top-left
        /// source pixel is (<c>regX0</c>, <c>regY0</c>).
        /// 
        /// Allocation strategy — caller-provided buffers: <c>dst</c> is filled
        /// in-place, row by row. Samples that fall outside the region are
        /// written as NaN.</summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new global::System.Int32[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
        public static void warpChunkFromRegion(global::FensaTor.PreProcessing.SpatialMatch.SimilarityTransform inverse, global::FensaTor.PreProcessing.Interpolation.InterpolationMethod method, global::System.Double[] region, global::System.Int32 regW, global::System.Int32 regH, global::System.Int32 regX0, global::System.Int32 regY0, global::System.Int32 ox0, global::System.Int32 oy0, global::System.Int32 cw, global::System.Int32 chh, global::System.Double[] dst)
        {
            // dst is row-major with stride cw and must hold at least cw * chh values; only those
            // indices are written.
            for (global::System.Int32 rr = 0; rr < chh; rr++)
            {
                // Output coordinates are absolute, offset by the chunk origin, so neighbouring
                // chunks back-project onto one seamless grid.
                global::System.Double oyWorld = oy0 + rr;
                for (global::System.Int32 cc = 0; cc < cw; cc++)
                {
                    global::System.Double oxWorld = ox0 + cc;
                    global::System.Tuple<global::System.Double, global::System.Double> source = global::FensaTor.PreProcessing.SpatialMatch.applyTransform(inverse, oxWorld, oyWorld);
                    global::System.Double sy = source.Item2;
                    global::System.Double sx = source.Item1;
                    // Subtracting the region origin turns absolute source coordinates into
                    // region-local ones, so region can be any sub-window of the source as long as
                    // regX0 and regY0 match it.
                    global::Microsoft.FSharp.Core.FSharpOption<global::System.Double> sample = global::FensaTor.PreProcessing.Interpolation.sampleWithBounds(method, region, regW, regH, sx - regX0, sy - regY0);
                    // Samples the bounds check rejects are written as NaN, so later steps can tell
                    // missing data apart from a real zero.
                    dst[rr * cw + cc] = sample != null ? sample.Value : global::System.Double.NaN;
                }
            }
        }
    }
}
