/*
 * Computes min, max, mean, population standard deviation, median and median absolute deviation of
 * pixel samples, taking median and MAD from count histograms instead of sorted data. computeStats
 * picks a routine by sample format. Each routine reads every sample once, tracks min, max, sum and
 * a Welford running variance, and fills a 65536-bin histogram that medianAndMadFromHistogram walks
 * with valueAtRank. StatsAccumulator carries the same running state across addSample calls so
 * several images can be pooled, and finalizeStats turns it into a PixelStats. medianMadF64 is a
 * separate path for a raw double array, using an offset histogram that admits negative values.
 */
using System;

namespace FensaTor.PreProcessing
{
    /// Pixel statistics for a raster, computed via 65536-bin histograms.
    public static partial class Statistics
    {
        /// Returns the histogram bin holding the sample of the given rank.
        internal static int valueAtRank(int[] h, int rank)
        {
            // Adds counts until the next bin would pass rank, so the result is the bin holding the
            // zero-based rank-th sample; counts [2,3] with rank 2 skip bin 0 (cumulative 2) and
            // stop at bin 1. rank must be below the total count.
            int cumulative = 0;
            int bin = 0;
            while (cumulative + h[bin] <= rank)
            {
                cumulative += h[bin];
                bin++;
            }
            return bin;
        }

        /// Median and MAD from a 65536-bin histogram without sorting the samples.
        /// First finds the median, then builds an abs-deviation histogram and takes its median.
        internal static Tuple<double, double> medianAndMadFromHistogram(int[] hist, int n)
        {
            // These scans assume at least one bin is occupied; the bounds limit the deviation loop
            // below.
            int lowBin = 0;
            while (hist[lowBin] == 0) lowBin++;
            int highBin = 65535;
            while (hist[highBin] == 0) highBin--;

            // For even n the two middle ranks are averaged, so the median can fall on a half bin.
            double median =
                n % 2 == 0
                    ? ((double)valueAtRank(hist, n / 2 - 1) + (double)valueAtRank(hist, n / 2)) / 2.0
                    : valueAtRank(hist, n / 2);

            // Deviations are held doubled so a half-bin median stays integral
            int medianTwice = (int)Math.Round(median * 2.0);
            // 131071 slots fit the largest doubled deviation, 2 * 65535. Example: one sample each
            // in bins 10 and 13 gives median 11.5, medianTwice 23, and both doubled deviations 3.
            int[] deviations = new int[131071];
            for (int bin = lowBin; bin <= highBin; bin++)
            {
                if (hist[bin] > 0)
                {
                    int d = Math.Abs(2 * bin - medianTwice);
                    deviations[d] += hist[bin];
                }
            }

            // The divisors undo the doubling: for even n the two middle doubled deviations are
            // averaged and halved, so the example gives (3 + 3) / 4 = 1.5; for odd n the single
            // one is halved.
            double mad =
                n % 2 == 0
                    ? ((double)valueAtRank(deviations, n / 2 - 1) + (double)valueAtRank(deviations, n / 2)) / 4.0
                    : valueAtRank(deviations, n / 2) / 2.0;

            return Tuple.Create(median, mad);
        }

        /// Adds one sample to the running accumulator.
        public static void addSample(StatsAccumulator acc, double v)
        {
            // Welford update: N is raised first because the mean moves by delta / N with the new
            // count, and M2 grows by the product of the deviations from the old and new means. Min
            // and Max only tighten, so they must start beyond any sample.
            acc.N = acc.N + 1;
            if (v < acc.Min) acc.Min = v;
            if (v > acc.Max) acc.Max = v;
            acc.Sum = acc.Sum + v;
            double delta = v - acc.WMean;
            acc.WMean = acc.WMean + delta / acc.N;
            acc.M2 = acc.M2 + delta * (v - acc.WMean);
            acc.Hist[binOf(v)] += 1;
        }

        /// Finalize an accumulator into PixelStats (mean, median, stddev and MAD).
        public static PixelStats finalizeStats(StatsAccumulator acc, SampleFormat fmt)
        {
            int n = acc.N;
            int[] hist = acc.Hist;

            // For UInt16 data the histogram holds the exact values
            if (fmt.Equals(SampleFormat.UInt16))
                return StatsFromHistogram(n, hist);

            // Non-UInt16 data uses the running Sum and M2, giving the population variance M2 / n.
            // The UInt16 path above instead recomputes everything, min and max included, from the
            // bins.
            double mean = acc.Sum / n;
            double stdDev = Math.Sqrt(acc.M2 / n);
            var (median, mad) = medianAndMadFromHistogram(hist, n);
            return new PixelStats(acc.Min, acc.Max, mean, median, stdDev, mad);
        }

        /// Compute stats from image pixels in a single pass: accumulates min, max, sum and a
        /// running variance, then takes median and MAD from a histogram.
        public static PixelStats computeStats(ReadOnlyMemory<byte> pixelBytes, int n, SampleFormat fmt)
        {
            // Any format that is neither UInt16 nor Float64 is read as Float32.
            if (fmt.Equals(SampleFormat.UInt16))
                return computeStatsUInt16(pixelBytes, n);
            if (fmt.Equals(SampleFormat.Float64))
                return ComputeStatsFloat64(pixelBytes, n, fmt);
            // Generic fallback: Float32 / other formats
            return ComputeStatsFloat32(pixelBytes, n, fmt);
        }

        /// Like valueAtRank, but never goes past the last bin.
        internal static int ValueAtRankBounded(int[] h, int rank)
        {
            int cumulative = 0;
            int bin = 0;
            // Stopping at the last bin makes it the catch-all when the rank reaches past the
            // counted samples.
            while (bin < h.Length - 1 && cumulative + h[bin] <= rank)
            {
                cumulative += h[bin];
                bin++;
            }
            return bin;
        }

        /// Median and MAD of raw values using an offset histogram that also covers negative values.
        public static Tuple<double, double> medianMadF64(double[] values, int n)
        {
            int[] hist = new int[196608];
            for (int i = 0; i < n; i++)
            {
                // Bin is the rounded value plus 65536, covering -65536 to 131071, with values
                // outside clamped to the end bins. Example: -3.2, 0 and 5 land in bins 65533,
                // 65536 and 65541.
                int idx = (int)Math.Round(values[i]) + 65536;
                int clamped = idx < 0 ? 0 : (idx >= 196608 ? 196607 : idx);
                hist[clamped] += 1;
            }

            // Only rank n / 2 is taken (the upper middle for even n, with no averaging); in the
            // example rank 1 gives median 0.
            double median = (double)ValueAtRankBounded(hist, n / 2) - 65536.0;

            int[] deviations = new int[196608];
            for (int bin = 0; bin < 196608; bin++)
            {
                if (hist[bin] > 0)
                {
                    // Deviations are rounded to whole units and clamped at the last bin; the
                    // example gives 3, 0 and 5, so rank 1 returns a MAD of 3.
                    int d = (int)Math.Round(Math.Abs(bin - 65536 - median));
                    int clamped = d >= 196608 ? 196607 : d;
                    deviations[clamped] += hist[bin];
                }
            }

            return Tuple.Create(median, (double)ValueAtRankBounded(deviations, n / 2));
        }

        /// Full stats directly from a 65536-bin histogram of integer samples.
        internal static PixelStats StatsFromHistogram(int n, int[] hist)
        {
            // Each bin index is the sample value itself, so min and max are the lowest and highest
            // occupied bins.
            int lowBin = 0;
            while (hist[lowBin] == 0) lowBin++;
            int highBin = 65535;
            while (hist[highBin] == 0) highBin--;

            double sum = 0.0;
            for (int bin = lowBin; bin <= highBin; bin++)
                sum += (double)bin * (double)hist[bin];
            double mean = sum / n;

            // A second pass gives the population variance around the exact mean, weighting each
            // squared deviation by its bin count.
            double sumSq = 0.0;
            for (int bin = lowBin; bin <= highBin; bin++)
            {
                double d = bin - mean;
                sumSq += d * d * hist[bin];
            }
            double stdDev = Math.Sqrt(sumSq / n);

            var (median, mad) = medianAndMadFromHistogram(hist, n);
            return new PixelStats(lowBin, highBin, mean, median, stdDev, mad);
        }

        /// <summary>
        /// Reads n samples once; the Welford mean only feeds m2, while the reported mean is sum /
        /// n. Median and MAD come from the histogram filled through binOf.
        /// </summary>
        internal static PixelStats ComputeStatsFloat64(ReadOnlyMemory<byte> pixelBytes, int n, SampleFormat fmt)
        {
            int[] hist = new int[65536];
            double minV = double.MaxValue;
            double maxV = double.MinValue;
            double sum = 0.0;
            double mean = 0.0;
            double m2 = 0.0;
            for (int i = 0; i < n; i++)
            {
                double v = Decode.readSample(pixelBytes, i, fmt);
                if (v < minV) minV = v;
                if (v > maxV) maxV = v;
                sum += v;
                double delta = v - mean;
                mean += delta / (i + 1);
                m2 += delta * (v - mean);
                int b = binOf(v);
                hist[b] += 1;
            }
            double finalMean = sum / n;
            double stdDev = Math.Sqrt(m2 / n);
            var (median, mad) = medianAndMadFromHistogram(hist, n);
            return new PixelStats(minV, maxV, finalMean, median, stdDev, mad);
        }

        /// <summary>
        /// Same as the Float64 routine, but min and max are kept as float, so the reported extremes
        /// are narrowed to single precision while sum and variance stay in double.
        /// </summary>
        internal static PixelStats ComputeStatsFloat32(ReadOnlyMemory<byte> pixelBytes, int n, SampleFormat fmt)
        {
            int[] hist = new int[65536];
            float minV = float.MaxValue;
            float maxV = float.MinValue;
            double sum = 0.0;
            double mean = 0.0;
            double m2 = 0.0;
            for (int i = 0; i < n; i++)
            {
                double v = Decode.readSampleF32(pixelBytes, i, fmt);
                if (v < minV) minV = (float)v;
                if (v > maxV) maxV = (float)v;
                sum += v;
                double delta = v - mean;
                mean += delta / (i + 1);
                m2 += delta * (v - mean);
                int b = binOf(v);
                hist[b] += 1;
            }
            double finalMean = sum / n;
            double stdDev = Math.Sqrt(m2 / n);
            var (median, mad) = medianAndMadFromHistogram(hist, n);
            return new PixelStats(minV, maxV, finalMean, median, stdDev, mad);
        }

        /// <summary>
        /// Immutable result; as a record, two instances are equal when all six fields match.
        /// </summary>
        [Serializable]
        public sealed record PixelStats
        {
            internal readonly double minValue;
            internal readonly double maxValue;
            internal readonly double meanValue;
            internal readonly double medianValue;
            internal readonly double stdDevValue;
            internal readonly double madValue;

            public PixelStats(double min, double max, double mean, double median, double stdDev, double mAD)
            {
                minValue = min;
                maxValue = max;
                meanValue = mean;
                medianValue = median;
                stdDevValue = stdDev;
                madValue = mAD;
            }

            public double Min => minValue;
            public double Max => maxValue;
            public double Mean => meanValue;
            public double Median => medianValue;
            public double StdDev => stdDevValue;
            public double MAD => madValue;
        }

        /// Running accumulator for stats across multiple images.
        /// Stores a histogram of all samples, aggregated at the end.
        [Serializable]
        public sealed class StatsAccumulator
        {
            /// <summary>
            /// The array is stored as given, so addSample writes into the caller's histogram.
            /// </summary>
            internal int[] histogramBins;
            public int sampleCount;
            public double minValue;
            public double maxValue;
            public double sumValue;
            public double meanValue;
            public double sumSquaredDiffs;

            /// <summary>
            /// The caller sets the starting state: n, sum, wMean and m2 must agree, and min and max
            /// should start past any sample, for example double.MaxValue and double.MinValue.
            /// </summary>
            public StatsAccumulator(int[] hist, int n, double min, double max, double sum, double wMean, double m2)
            {
                histogramBins = hist;
                sampleCount = n;
                minValue = min;
                maxValue = max;
                sumValue = sum;
                meanValue = wMean;
                sumSquaredDiffs = m2;
            }

            public int[] Hist => histogramBins;

            public int N
            {
                get => sampleCount;
                set => sampleCount = value;
            }

            public double Min
            {
                get => minValue;
                set => minValue = value;
            }

            public double Max
            {
                get => maxValue;
                set => maxValue = value;
            }

            public double Sum
            {
                get => sumValue;
                set => sumValue = value;
            }

            public double WMean
            {
                get => meanValue;
                set => meanValue = value;
            }

            public double M2
            {
                get => sumSquaredDiffs;
                set => sumSquaredDiffs = value;
            }
        }
    }
}
