using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    /// <summary>
    /// Smooth per-frame surfaces on a coarse cell grid (background level, noise, quality
    /// multiplier), used for localized normalization and weighting of the integration.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class LocalSurface
    {
        /// <summary>Level 1 of the tile pyramid is 1/8 of the frame on each axis (Decode.l1Dimensions).</summary>
        internal const int L1Factor = 8;

        /// <summary>
        /// Values at the centres of a gx×gy grid over a w×h frame; bilinear between the centres,
        /// held level beyond the outer ones. A 1×1 grid is a constant.
        /// </summary>
        [Serializable]
        public sealed class Surface
        {
            internal int width;
            internal int height;
            internal int cols;
            internal int rows;
            internal double[] values;

            internal Surface(int width, int height, int cols, int rows, double[] values)
            {
                this.width = width;
                this.height = height;
                this.cols = cols;
                this.rows = rows;
                this.values = values;
            }
        }

        public static Surface constant(double v)
        {
            return new Surface(1, 1, 1, 1, new[] { v });
        }

        /// <summary>
        /// Surface through the cell values; cells with fewer than minCount samples take the
        /// fallback.
        /// </summary>
        public static Surface fitGrid(int w, int h, int gx, int gy, double[] cells, int[] counts, double fallback, int minCount)
        {
            double[] values = new double[gx * gy];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = counts[i] >= minCount && !double.IsNaN(cells[i]) ? cells[i] : fallback;
            }
            return new Surface(w, h, gx, gy, values);
        }

        public static double sample(Surface s, double x, double y)
        {
            if (s.values.Length == 1)
            {
                return s.values[0];
            }
            // Cell centres sit at (i + 0.5) * w / cols; u, v are positions in centre units.
            double u = Math.Clamp(x * s.cols / s.width - 0.5, 0.0, s.cols - 1);
            double v = Math.Clamp(y * s.rows / s.height - 0.5, 0.0, s.rows - 1);
            int i0 = (int)u;
            int j0 = (int)v;
            int i1 = Math.Min(i0 + 1, s.cols - 1);
            int j1 = Math.Min(j0 + 1, s.rows - 1);
            double fu = u - i0;
            double fv = v - j0;
            double top = s.values[j0 * s.cols + i0] * (1.0 - fu) + s.values[j0 * s.cols + i1] * fu;
            double bottom = s.values[j1 * s.cols + i0] * (1.0 - fu) + s.values[j1 * s.cols + i1] * fu;
            return top * (1.0 - fv) + bottom * fv;
        }

        /// <summary>
        /// px (a w×h region whose top-left is (x0, y0) in frame pixels) becomes
        /// (px − surface) × scale.
        /// </summary>
        public static void subtractScaleRegionInPlace(Surface s, double scale, int x0, int y0, int w, int h, double[] px)
        {
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int k = j * w + i;
                    px[k] = (px[k] - sample(s, x0 + i, y0 + j)) * scale;
                }
            }
        }

        /// <summary>
        /// Per cell of a gx×gy grid over a gw×gh level-1 frame: median and MAD of the finite
        /// pixels away from the stars (3×3 level-1 pixels around each is left out), and how many
        /// pixels that was. Row-major cells.
        /// </summary>
        public static Tuple<double[], double[], int[]> l1CellStats(int gx, int gy, int gw, int gh, Stars.DetectedStar[] stars, double[] frame)
        {
            bool[] masked = new bool[gw * gh];
            foreach (Stars.DetectedStar star in stars)
            {
                int sx = (int)(star.PosX / L1Factor);
                int sy = (int)(star.PosY / L1Factor);
                for (int y = Math.Max(0, sy - 1); y <= Math.Min(gh - 1, sy + 1); y++)
                    for (int x = Math.Max(0, sx - 1); x <= Math.Min(gw - 1, sx + 1); x++)
                        masked[y * gw + x] = true;
            }
            double[] medians = new double[gx * gy];
            double[] mads = new double[gx * gy];
            int[] counts = new int[gx * gy];
            List<double> cell = new List<double>();
            for (int cy = 0; cy < gy; cy++)
            {
                for (int cx = 0; cx < gx; cx++)
                {
                    cell.Clear();
                    for (int y = cy * gh / gy; y < (cy + 1) * gh / gy; y++)
                        for (int x = cx * gw / gx; x < (cx + 1) * gw / gx; x++)
                        {
                            double v = frame[y * gw + x];
                            if (!masked[y * gw + x] && !double.IsNaN(v) && !double.IsInfinity(v)) cell.Add(v);
                        }
                    int c = cy * gx + cx;
                    counts[c] = cell.Count;
                    if (cell.Count > 0)
                    {
                        double[] a = cell.ToArray();
                        double med = Integration.medianInPlace(a, a.Length);
                        for (int k = 0; k < a.Length; k++) a[k] = Math.Abs(a[k] - med);
                        medians[c] = med;
                        mads[c] = Integration.medianInPlace(a, a.Length);
                    }
                }
            }
            return new Tuple<double[], double[], int[]>(medians, mads, counts);
        }

        /// <summary>
        /// Quality multiplier over a w×h frame from its stars: each cell with at least minCount
        /// stars is scored against the other such cells (Quality.scoreCohort on the cells' median
        /// star metrics), weighted as frames are (scoreToWeight with the default floor) and scaled
        /// so those cells average 1. Other cells, and frames with fewer than two scored cells, get 1.
        /// </summary>
        public static Surface qualityMultiplierSurface(Quality.MetricWeights weights, Stars.DetectedStar[] stars, int w, int h, int gx, int gy, int minCount)
        {
            List<Stars.DetectedStar>[] byCell = new List<Stars.DetectedStar>[gx * gy];
            for (int c = 0; c < byCell.Length; c++) byCell[c] = new List<Stars.DetectedStar>();
            foreach (Stars.DetectedStar star in stars)
            {
                int cx = Math.Clamp((int)(star.PosX * gx / w), 0, gx - 1);
                int cy = Math.Clamp((int)(star.PosY * gy / h), 0, gy - 1);
                byCell[cy * gx + cx].Add(star);
            }
            List<int> scored = new List<int>();
            List<Quality.FrameMetrics> metrics = new List<Quality.FrameMetrics>();
            int[] counts = new int[gx * gy];
            for (int c = 0; c < byCell.Length; c++)
            {
                List<Stars.DetectedStar> s = byCell[c];
                counts[c] = s.Count;
                if (s.Count < minCount) continue;
                scored.Add(c);
                metrics.Add(new Quality.FrameMetrics(
                    MedianOf(s, st => st.Fwhm), MedianOf(s, st => st.Hfr), MedianOf(s, st => st.Eccentricity),
                    FSharpOption<double>.Some(s.Count), MedianOf(s, st => st.Snr), MedianOf(s, st => st.Background)));
            }
            if (scored.Count < 2)
            {
                return constant(1.0);
            }
            double[] cellWeights = Quality.cohortWeights(weights, Quality.defaultFloor, metrics.ToArray());
            double mean = 0.0;
            foreach (double cw in cellWeights) mean += cw;
            mean /= cellWeights.Length;
            double[] cells = new double[gx * gy];
            for (int k = 0; k < scored.Count; k++)
            {
                cells[scored[k]] = cellWeights[k] / mean;
            }
            return fitGrid(w, h, gx, gy, cells, counts, 1.0, minCount);
        }

        internal static FSharpOption<double> MedianOf(List<Stars.DetectedStar> stars, Func<Stars.DetectedStar, double> get)
        {
            double[] a = stars.ConvertAll(s => get(s)).ToArray();
            return FSharpOption<double>.Some(Integration.medianInPlace(a, a.Length));
        }
    }
}
