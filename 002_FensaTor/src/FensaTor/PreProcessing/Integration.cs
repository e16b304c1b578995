/*
 * Normalizes per-source pixel values toward a reference median and MAD, and combines stacks of
 * pixel values from many sources into one value per pixel, with optional outlier rejection by
 * sigma clipping, min/max clipping or linear-fit clipping. For each pixel position in a range, the
 * combine methods gather that pixel from every source into a caller-supplied scratch column. The
 * warped variants skip NaN samples, and the weighted ones copy each source's weight into a
 * parallel column. A rejection routine then either leaves the survivors at the front and returns
 * their count, which is averaged into the destination, or returns a trimmed mean directly. The
 * scratch columns are overwritten for every pixel and must hold at least numSources entries. The
 * weighted variants return the Stopwatch ticks spent inside rejection, and the map variant also
 * records per-pixel sample counts and optional pass statistics in a RejectionTally.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

public static partial class Integration
{
    /// <summary>
    /// Rewrites the first count pixels in place so their level matches the reference statistics.
    /// Additive shifts by the median difference, Multiplicative and MultiplicativeWithScaling both
    /// scale by the median ratio, and AdditiveWithScaling scales by the MAD ratio and then shifts.
    /// Any other method string leaves the pixels untouched.
    /// </summary>
    public static void normalizeInPlace(double refMedian, double refMad, double statMedian, double statMad, string normMethod, double[] pixels, int count)
    {
        // Scale factor refMad/statMad, which falls back to 1 when either MAD is zero or negative,
        // so a flat frame never causes a division by zero or a sign flip.
        double num = statMad <= 0.0 || refMad <= 0.0 ? 1.0 : refMad / statMad;
        // Guarded divisor for the multiplicative branch: a zero statMedian is replaced by 1, so
        // the pixels are then scaled by refMedian itself rather than by infinity.
        double num2 = statMedian == 0.0 ? 1.0 : statMedian;
        if (string.Equals(normMethod, "Additive"))
        {
            // Constant offset; for example refMedian 100 and statMedian 80 add 20 to every pixel.
            double num5 = refMedian - statMedian;
            for (int j = 0; j < count; j++)
            {
                pixels[j] += num5;
            }
        }
        else if (string.Equals(normMethod, "Multiplicative") || string.Equals(normMethod, "MultiplicativeWithScaling"))
        {
            // Ratio that maps statMedian onto refMedian, e.g. 100 / 50 = 2 doubles every pixel.
            double num3 = refMedian / num2;
            for (int k = 0; k < count; k++)
            {
                pixels[k] *= num3;
            }
        }
        else if (string.Equals(normMethod, "AdditiveWithScaling"))
        {
            // Offset chosen so that statMedian maps exactly onto refMedian after scaling. With
            // refMedian 100, statMedian 50, refMad 10 and statMad 5, the scale is 2 and the offset
            // is 0, so a pixel of 50 becomes 100.
            double num4 = refMedian - num * statMedian;
            for (int l = 0; l < count; l++)
            {
                pixels[l] = pixels[l] * num + num4;
            }
        }
    }

    /// <summary>
    /// Reads sample i of a 16-bit little-endian buffer, with the low byte at 2*i and the high byte
    /// at 2*i+1. For example, bytes 0x34, 0x12 give 0x1234 = 4660. raw must hold at least 2*i+2
    /// bytes, and the unsigned value is returned as a double.
    /// </summary>
    internal static double ReadLittleEndianUInt16(byte[] raw, int i)
    {
        int num = i * 2;
        byte b = raw[num];
        ushort num2 = raw[num + 1];
        return (uint)(b | (num2 << 8));
    }

    /// <summary>
    /// Returns def when the property is missing or is not a JSON number, such as a string or null.
    /// </summary>
    internal static double TryGetDouble(JsonElement el, string name, double def)
    {
        JsonElement value;
        if (el.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.Number)
        {
            JsonElement value2 = value;
            return value2.GetDouble();
        }
        return def;
    }

    /// <summary>
    /// Same lookup for integers; GetInt32 throws when the number does not fit an Int32 or has a
    /// fraction, so a value like 2.5 is not turned into def.
    /// </summary>
    internal static int TryGetInt32(JsonElement el, string name, int def)
    {
        JsonElement value;
        if (el.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.Number)
        {
            JsonElement value2 = value;
            return value2.GetInt32();
        }
        return def;
    }

    /// <summary>
    /// Partial sort that rearranges a[0..len) so a[k] holds the k-th smallest value, everything
    /// before it is smaller or equal, and everything after it is greater or equal. It repeatedly
    /// partitions the window [num, num2] that still contains k.
    /// </summary>
    internal static void quickSelect(double[] a, int len, int k)
    {
        int num = 0;
        int num2 = len - 1;
        while (num < num2)
        {
            // Midpoint computed as lo + (hi - lo)/2 so the index cannot overflow.
            int num5 = num + ((num2 - num) >> 1);
            // These three compare-and-swaps sort a[lo], a[mid] and a[hi] so the middle of the
            // three sits at mid. For example, 5, 1, 3 become 1, 3, 5, and the pivot is 3. This
            // keeps already sorted input from degrading to quadratic time.
            if (a[num5] < a[num])
            {
                SwapElements(a, num5, num);
            }
            if (a[num2] < a[num])
            {
                SwapElements(a, num2, num);
            }
            if (a[num2] < a[num5])
            {
                SwapElements(a, num2, num5);
            }
            // The median-of-three pivot is parked at the window end so the partition loop can scan
            // lo..hi-1 without touching it.
            SwapElements(a, num5, num2);
            double pivot = a[num2];
            int j = num;
            int num6 = num2 - 1;
            // Moves every value strictly below the pivot to the front; j ends as the count of such
            // values, which is the pivot's final sorted position.
            for (int i = num; i <= num6; i++)
            {
                if (a[i] < pivot)
                {
                    SwapElements(a, j, i);
                    j++;
                }
            }
            SwapElements(a, j, num2);
            // When the pivot lands at k the work is done, and setting lo = hi ends the loop.
            // Otherwise only the side containing k is kept.
            if (j == k)
            {
                num = num2;
            }
            else if (j < k)
            {
                num = j + 1;
            }
            else
            {
                num2 = j - 1;
            }
        }
    }

    /// <summary>
    /// Median of the first len values, which reorders them. An empty range yields 0. For an even
    /// length, quickSelect places the upper middle value at len/2, and the lower middle value is
    /// the maximum of the elements before it, since all of them are no larger. For example, 4, 1,
    /// 3, 2 gives 3 and 2, so the median is 2.5.
    /// </summary>
    public static double medianInPlace(double[] a, int len)
    {
        if (len <= 0)
        {
            return 0.0;
        }
        if (len == 1)
        {
            return a[0];
        }
        if (len % 2 == 1)
        {
            quickSelect(a, len, len / 2);
            return a[len / 2];
        }
        quickSelect(a, len, len / 2);
        double num = a[len / 2];
        int num2 = len / 2 - 1;
        // Linear scan for the largest value left of len/2; a second quickSelect is not needed
        // because the partition already bounds that side.
        double val = a[0];
        for (int i = 1; i <= num2; i++)
        {
            if (a[i] > val)
            {
                val = a[i];
            }
        }
        return (val + num) / 2.0;
    }

    /// <summary>
    /// Returns the median of the first len residuals and a robust spread around it computed with
    /// the biweight midvariance formula, using a tuning constant of 9 MADs. res is left unchanged,
    /// and tmp is reordered scratch space. Both must hold len values.
    /// </summary>
    internal static (double, double) robustResidualScale(double[] res, double[] tmp, int len)
    {
        for (int i = 0; i < len; i++)
        {
            // A copy is needed because medianInPlace reorders its input, while the later loops
            // need res in its original order to match col.
            tmp[i] = res[i];
        }
        double num = medianInPlace(tmp, len);
        for (int j = 0; j < len; j++)
        {
            tmp[j] = Math.Abs(res[j] - num);
        }
        double num4 = medianInPlace(tmp, len);
        // A zero MAD means at least half the residuals equal the median. The scale is then
        // reported as 0, which callers treat as the signal to stop clipping.
        if (num4 <= 0.0)
        {
            return (num, 0.0);
        }
        double num5 = 9.0 * num4;
        double num6 = 0.0;
        double num7 = 0.0;
        for (int k = 0; k < len; k++)
        {
            double num8 = res[k] - num;
            double num9 = num8 / num5;
            // Only residuals within 9 MADs of the median (|u| < 1) contribute; farther ones get
            // zero weight in both sums.
            if (num9 > -1.0 && num9 < 1.0)
            {
                double num10 = num9 * num9;
                double num11 = 1.0 - num10;
                num6 += num8 * num8 * num11 * num11 * num11 * num11;
                num7 += num11 * (1.0 - 5.0 * num10);
            }
        }
        // A non-positive denominator cannot give a meaningful scale, so 0 is returned as in the
        // MAD case.
        if (num7 <= 0.0)
        {
            return (num, 0.0);
        }
        return (num, Math.Sqrt((double)len) * Math.Sqrt(num6) / Math.Abs(num7));
    }

    /// <summary>
    /// Clips col[0..n) against a straight line fitted to the sorted values by their rank and
    /// returns the survivor count, with the survivors sorted at the front. Each pass fits the line,
    /// measures residuals with robustResidualScale and drops values outside center - lowSigma*scale
    /// .. center + highSigma*scale. It stops after maxIter rejecting passes, when a pass rejects
    /// nothing, when the scale is 0, or when fewer than two values remain. res and tmp are scratch
    /// buffers of at least n entries.
    /// </summary>
    public static int linearFitInPlace(double lowSigma, double highSigma, int maxIter, double[] col, double[] res, double[] tmp, int n)
    {
        Array.Sort(col, 0, n);
        int num = n;
        int num2 = 0;
        bool flag = true;
        while (flag && num2 < maxIter && num >= 2)
        {
            double num3 = num;
            // Mean rank (n-1)/2; centring the index lets slope = sum((j-mean)*(y-ybar)) /
            // sum((j-mean)^2) be computed in one pass. For example, sorted 1, 2, 3, 10 give slope
            // 14/5 = 2.8.
            double num4 = (num3 - 1.0) / 2.0;
            double num5 = 0.0;
            int num6 = num - 1;
            for (int i = 0; i <= num6; i++)
            {
                num5 += col[i];
            }
            double num7 = num5 / num3;
            double num8 = 0.0;
            double num9 = 0.0;
            num6 = num - 1;
            for (int j = 0; j <= num6; j++)
            {
                double num10 = (double)j - num4;
                num8 += num10 * (col[j] - num7);
                num9 += num10 * num10;
            }
            if (num9 < 1E-10)
            {
                flag = false;
                continue;
            }
            double num11 = num8 / num9;
            // Intercept that makes the line pass through (mean rank, mean value); in the example
            // it is 4 - 2.8*1.5 = -0.2, so the residuals are 1.2, -0.6, -2.4 and 1.8.
            double num12 = num7 - num11 * num4;
            num6 = num - 1;
            for (int k = 0; k <= num6; k++)
            {
                res[k] = col[k] - (num11 * (double)k + num12);
            }
            (double, double) tuple = robustResidualScale(res, tmp, num);
            double item = tuple.Item2;
            double item2 = tuple.Item1;
            if (item <= 0.0)
            {
                flag = false;
                continue;
            }
            double num13 = item2 - lowSigma * item;
            double num14 = item2 + highSigma * item;
            int num16 = 0;
            num6 = num - 1;
            // Survivors are compacted in place in their existing order, so col stays sorted and
            // the next pass's indices are still ranks among the survivors.
            for (int l = 0; l <= num6; l++)
            {
                if (res[l] >= num13 && res[l] <= num14)
                {
                    col[num16] = col[l];
                    num16++;
                }
            }
            // The pass counter advances only when a value was rejected; a pass that rejects
            // nothing ends the loop without counting.
            if (num16 < num)
            {
                num = num16;
                num2++;
            }
            else
            {
                flag = false;
            }
        }
        return num;
    }

    /// <summary>
    /// Applies a named rejection to a whole pixel array and returns the kept values. Inputs of two
    /// or fewer values for MinMaxClipping, and any unrecognised method, return the same array
    /// instance rather than a copy.
    /// </summary>
    public static double[] applyRejection(string rejMethod, FSharpOption<string> rejParamsJson, double[] pixels)
    {
        if (string.Equals(rejMethod, "MinMaxClipping"))
        {
            if (pixels.Length <= 2)
            {
                return pixels;
            }
            // F# Array.sort returns a new sorted array, so pixels itself is not reordered.
            double[] array = ArrayModule.Sort(pixels);
            int num = array.Length - 2;
            int count = array.Length;
            // Resolves to length-2 values starting at index 1, so the single lowest and single
            // highest values are dropped. For example, 5 values keep the middle 3.
            int num2 = ((num < 0 + count) ? num : (0 + count - 1));
            int num3 = num2 - 1 + 1;
            if (num3 <= 0)
            {
                return Array.Empty<double>();
            }
            double[] array2 = new double[num3];
            Array.Copy(array, 1, array2, 0, num3);
            return array2;
        }
        if (string.Equals(rejMethod, "SigmaClipping"))
        {
            var (lowSigma, highSigma, maxIter) = parseSigmaParams(rejParamsJson);
            return sigmaClip(lowSigma, highSigma, maxIter, pixels);
        }
        if (string.Equals(rejMethod, "LinearFitClipping"))
        {
            var (lowSigma2, highSigma2, maxIter2) = parseSigmaParams(rejParamsJson);
            return linearFitClip(lowSigma2, highSigma2, maxIter2, pixels);
        }
        return pixels;
    }

    /// <summary>
    /// Iterative sigma clipping of col[0..n) around the mean with the population standard
    /// deviation, dividing by n. Survivors are packed at the front in their original order, and
    /// their count is returned. For example, with 1, 2, 3, 100 and both sigmas 1.5, the mean is
    /// 26.5 and sigma is about 42.4, so 100 falls above 90.2 and is dropped. The next pass on 1, 2,
    /// 3 has bounds of about 0.78..3.22 and keeps all three, so the result is 3.
    /// </summary>
    public static int sigmaClipInPlace(double lowSigma, double highSigma, int maxIter, double[] col, int n)
    {
        int num = n;
        int num2 = 0;
        bool flag = true;
        while (flag && num2 < maxIter && num > 1)
        {
            double num3 = 0.0;
            int num5 = num - 1;
            for (int i = 0; i <= num5; i++)
            {
                num3 += col[i];
            }
            double num6 = num3 / (double)num;
            double num7 = 0.0;
            num5 = num - 1;
            for (int j = 0; j <= num5; j++)
            {
                double num8 = col[j] - num6;
                num7 += num8 * num8;
            }
            double num9 = Math.Sqrt(num7 / (double)num);
            // Identical values give sigma 0; the loop stops rather than build a zero-width window
            // that would reject everything.
            if (num9 <= 0.0)
            {
                flag = false;
                continue;
            }
            double num10 = num6 - lowSigma * num9;
            double num11 = num6 + highSigma * num9;
            int num13 = 0;
            num5 = num - 1;
            for (int k = 0; k <= num5; k++)
            {
                double num14 = col[k];
                if (num14 >= num10 && num14 <= num11)
                {
                    col[num13] = num14;
                    num13++;
                }
            }
            if (num13 < num)
            {
                num = num13;
                num2++;
            }
            else
            {
                flag = false;
            }
        }
        return num;
    }

    /// <summary>
    /// Mean of col[0..n) without its lowest and highest value, sorting that prefix in place. Two or
    /// fewer values are averaged plainly, and zero values give 0. For example, 4, 1, 9, 5 sort to
    /// 1, 4, 5, 9 and give (4+5)/2 = 4.5.
    /// </summary>
    public static double minMaxMeanInPlace(double[] col, int n)
    {
        if (n <= 2)
        {
            if (n == 0)
            {
                return 0.0;
            }
            double num = 0.0;
            int num3 = n - 1;
            for (int i = 0; i <= num3; i++)
            {
                num += col[i];
            }
            return num / (double)n;
        }
        Array.Sort(col, 0, n);
        double num2 = 0.0;
        int num4 = n - 2;
        for (int j = 1; j <= num4; j++)
        {
            num2 += col[j];
        }
        return num2 / (double)(n - 2);
    }

    /// <summary>
    /// Combines pixels 0..cn-1 of every source in normStacks into dst. For each pixel it copies all
    /// numSources values into column, with no NaN filtering, rejects, and stores the mean of the
    /// survivors. Sigma parameters are parsed once per call. An unrecognised method takes the plain
    /// mean.
    /// </summary>
    public static void combineChunkInto(double[][] normStacks, int numSources, int cn, double[] column, string rejMethod, FSharpOption<string> rejParamsJson, double[] dst)
    {
        if (string.Equals(rejMethod, "SigmaClipping"))
        {
            var (lowSigma, highSigma, maxIter) = parseSigmaParams(rejParamsJson);
            int num = cn - 1;
            for (int i = 0; i <= num; i++)
            {
                CopyStackRow(normStacks, numSources, column, i);
                dst[i] = MeanOfColumn(column, sigmaClipInPlace(lowSigma, highSigma, maxIter, column, numSources));
            }
        }
        else if (string.Equals(rejMethod, "MinMaxClipping"))
        {
            int num6 = cn - 1;
            for (int l = 0; l <= num6; l++)
            {
                CopyStackRow(normStacks, numSources, column, l);
                double num7 = minMaxMeanInPlace(column, numSources);
                dst[l] = num7;
            }
        }
        else if (string.Equals(rejMethod, "LinearFitClipping"))
        {
            var (lowSigma2, highSigma2, maxIter2) = parseSigmaParams(rejParamsJson);
            // Residual and scratch buffers for the linear fit are allocated once per chunk and
            // reused for every pixel.
            double[] array = ArrayModule.ZeroCreate<double>(numSources);
            double[] tmp = ArrayModule.ZeroCreate<double>(numSources);
            int num8 = cn - 1;
            for (int n = 0; n <= num8; n++)
            {
                CopyStackRow(normStacks, numSources, column, n);
                dst[n] = MeanOfColumn(column, linearFitInPlace(lowSigma2, highSigma2, maxIter2, column, array, tmp, numSources));
            }
        }
        else
        {
            int num14 = cn - 1;
            for (int num15 = 0; num15 <= num14; num15++)
            {
                CopyStackRow(normStacks, numSources, column, num15);
                dst[num15] = MeanOfColumn(column, numSources);
            }
        }
    }

    /// <summary>
    /// Like combineChunkInto, but NaN samples are skipped, so each pixel has its own sample count.
    /// A pixel with no valid sample gets 0, because MeanOfPrefix returns 0 for an empty prefix.
    /// </summary>
    public static void combineWarpedChunkInto(double[][] warpedStacks, int numSources, int cn, double[] column, string rejMethod, FSharpOption<string> rejParamsJson, double[] dst)
    {
        if (string.Equals(rejMethod, "SigmaClipping"))
        {
            var (lowSigma, highSigma, maxIter) = parseSigmaParams(rejParamsJson);
            int num = cn - 1;
            for (int i = 0; i <= num; i++)
            {
                int num2 = CollectValidSamples(warpedStacks, numSources, column, i);
                dst[i] = MeanOfPrefix(column, sigmaClipInPlace(lowSigma, highSigma, maxIter, column, num2));
            }
        }
        else if (string.Equals(rejMethod, "MinMaxClipping"))
        {
            int num9 = cn - 1;
            for (int l = 0; l <= num9; l++)
            {
                int num10 = CollectValidSamples(warpedStacks, numSources, column, l);
                double num13 = minMaxMeanInPlace(column, num10);
                dst[l] = num13;
            }
        }
        else if (string.Equals(rejMethod, "LinearFitClipping"))
        {
            var (lowSigma2, highSigma2, maxIter2) = parseSigmaParams(rejParamsJson);
            double[] array = ArrayModule.ZeroCreate<double>(numSources);
            double[] tmp = ArrayModule.ZeroCreate<double>(numSources);
            int num14 = cn - 1;
            for (int n = 0; n <= num14; n++)
            {
                int num15 = CollectValidSamples(warpedStacks, numSources, column, n);
                dst[n] = MeanOfPrefix(column, linearFitInPlace(lowSigma2, highSigma2, maxIter2, column, array, tmp, num15));
            }
        }
        else
        {
            int num23 = cn - 1;
            for (int num24 = 0; num24 <= num23; num24++)
            {
                int num25 = CollectValidSamples(warpedStacks, numSources, column, num24);
                dst[num24] = MeanOfPrefix(column, num25);
            }
        }
    }

    /// <summary>
    /// Weighted mean of col[lo..hi] inclusive. An empty range (hi &lt; lo) gives 0. When the
    /// weights sum to zero or less, the plain mean is used instead. For example, values 2, 4 with
    /// weights 1, 3 give (2 + 12)/4 = 3.5.
    /// </summary>
    internal static double weightedMeanRange(double[] col, double[] w, int lo, int hi)
    {
        if (hi < lo)
        {
            return 0.0;
        }
        double num = 0.0;
        double num2 = 0.0;
        int num4 = hi;
        for (int i = lo; i <= num4; i++)
        {
            num += w[i];
            num2 += w[i] * col[i];
        }
        if (num <= 0.0)
        {
            double num3 = 0.0;
            int num6 = hi;
            for (int j = lo; j <= num6; j++)
            {
                num3 += col[j];
            }
            return num3 / (double)(hi - lo + 1);
        }
        return num2 / num;
    }

    /// <summary>
    /// Sigma clipping like sigmaClipInPlace; the mean and sigma used for the cut ignore the
    /// weights. Each kept weight moves with its value, so w[i] still belongs to col[i]. The result
    /// is the survivor count, the number of passes that rejected something, and a capped flag.
    /// </summary>
    public static (int, int, bool) sigmaClipWeightedCountedInPlace(double lowSigma, double highSigma, int maxIter, double[] col, double[] w, int n)
    {
        int num = n;
        int num2 = 0;
        bool flag = true;
        while (flag && num2 < maxIter && num > 1)
        {
            double num3 = 0.0;
            int num5 = num - 1;
            for (int i = 0; i <= num5; i++)
            {
                num3 += col[i];
            }
            double num6 = num3 / (double)num;
            double num7 = 0.0;
            num5 = num - 1;
            for (int j = 0; j <= num5; j++)
            {
                double num8 = col[j] - num6;
                num7 += num8 * num8;
            }
            double num9 = Math.Sqrt(num7 / (double)num);
            if (num9 <= 0.0)
            {
                flag = false;
                continue;
            }
            double num10 = num6 - lowSigma * num9;
            double num11 = num6 + highSigma * num9;
            int num13 = 0;
            num5 = num - 1;
            for (int k = 0; k <= num5; k++)
            {
                double num14 = col[k];
                if (num14 >= num10 && num14 <= num11)
                {
                    col[num13] = num14;
                    w[num13] = w[k];
                    num13++;
                }
            }
            if (num13 < num)
            {
                num = num13;
                num2++;
            }
            else
            {
                flag = false;
            }
        }
        int item = num;
        int item2 = num2;
        // The capped flag is true only when the loop ran out of passes while the last pass was
        // still rejecting and more than one value remained. With maxIter of 0 or less and n > 1,
        // no pass runs and the flag is true.
        bool item3 = flag && num2 >= maxIter && num > 1;
        return (item, item2, item3);
    }

    /// <summary>
    /// Survivor count only, for callers that do not tally passes.
    /// </summary>
    public static int sigmaClipWeightedInPlace(double lowSigma, double highSigma, int maxIter, double[] col, double[] w, int n)
    {
        var (result, _, _) = sigmaClipWeightedCountedInPlace(lowSigma, highSigma, maxIter, col, w, n);
        return result;
    }

    /// <summary>
    /// Weighted counterpart of linearFitInPlace, returning the same triple as the sigma version.
    /// Array.Sort with a keys array and an items array reorders w alongside col, so the weights
    /// stay paired through the sort and through every compaction.
    /// </summary>
    public static (int, int, bool) linearFitWeightedCountedInPlace(double lowSigma, double highSigma, int maxIter, double[] col, double[] w, double[] res, double[] tmp, int n)
    {
        Array.Sort(col, w, 0, n);
        int num = n;
        int num2 = 0;
        bool flag = true;
        while (flag && num2 < maxIter && num >= 2)
        {
            double num3 = num;
            double num4 = (num3 - 1.0) / 2.0;
            double num5 = 0.0;
            int num6 = num - 1;
            for (int i = 0; i <= num6; i++)
            {
                num5 += col[i];
            }
            double num7 = num5 / num3;
            double num8 = 0.0;
            double num9 = 0.0;
            num6 = num - 1;
            for (int j = 0; j <= num6; j++)
            {
                double num10 = (double)j - num4;
                num8 += num10 * (col[j] - num7);
                num9 += num10 * num10;
            }
            if (num9 < 1E-10)
            {
                flag = false;
                continue;
            }
            double num11 = num8 / num9;
            double num12 = num7 - num11 * num4;
            num6 = num - 1;
            for (int k = 0; k <= num6; k++)
            {
                res[k] = col[k] - (num11 * (double)k + num12);
            }
            (double, double) tuple = robustResidualScale(res, tmp, num);
            double item = tuple.Item2;
            double item2 = tuple.Item1;
            if (item <= 0.0)
            {
                flag = false;
                continue;
            }
            double num13 = item2 - lowSigma * item;
            double num14 = item2 + highSigma * item;
            int num16 = 0;
            num6 = num - 1;
            for (int l = 0; l <= num6; l++)
            {
                if (res[l] >= num13 && res[l] <= num14)
                {
                    col[num16] = col[l];
                    w[num16] = w[l];
                    num16++;
                }
            }
            if (num16 < num)
            {
                num = num16;
                num2++;
            }
            else
            {
                flag = false;
            }
        }
        int item3 = num;
        int item4 = num2;
        // Capped means the pass limit was reached while the last pass still rejected and at least
        // two values remained.
        bool item5 = flag && num2 >= maxIter && num >= 2;
        return (item3, item4, item5);
    }

    /// <summary>
    /// Survivor count only, discarding the pass count and the capped flag.
    /// </summary>
    public static int linearFitWeightedInPlace(double lowSigma, double highSigma, int maxIter, double[] col, double[] w, double[] res, double[] tmp, int n)
    {
        var (result, _, _) = linearFitWeightedCountedInPlace(lowSigma, highSigma, maxIter, col, w, res, tmp, n);
        return result;
    }

    /// <summary>
    /// Weighted combine of pixels 0..cn-1. NaN samples are skipped, each kept sample carries its
    /// source's weight, and the survivors' weighted mean goes into dst. The return value sums
    /// Stopwatch ticks spent only inside the rejection calls, excluding gathering and averaging.
    /// The plain-mean branch adds no ticks, so it returns 0.
    /// </summary>
    public static long combineWarpedChunkWeightedInto(double[][] warpedStacks, double[] weights, int numSources, int cn, double[] column, double[] wcol, string rejMethod, FSharpOption<string> rejParamsJson, double[] dst)
    {
        long num = 0L;
        if (string.Equals(rejMethod, "SigmaClipping"))
        {
            var (lowSigma, highSigma, maxIter) = parseSigmaParams(rejParamsJson);
            int num2 = cn - 1;
            for (int i = 0; i <= num2; i++)
            {
                int num3 = CollectWeightedSamples(warpedStacks, weights, numSources, column, wcol, i);
                long timestamp = Stopwatch.GetTimestamp();
                var (item, _, _) = sigmaClipWeightedCountedInPlace(lowSigma, highSigma, maxIter, column, wcol, num3);
                num += Stopwatch.GetTimestamp() - timestamp;
                // Survivors occupy indices 0..item-1; when none survive, hi is -1 and
                // weightedMeanRange returns 0.
                dst[i] = weightedMeanRange(column, wcol, 0, item - 1);
            }
        }
        else if (string.Equals(rejMethod, "MinMaxClipping"))
        {
            int num6 = cn - 1;
            for (int k = 0; k <= num6; k++)
            {
                int num7 = CollectWeightedSamples(warpedStacks, weights, numSources, column, wcol, k);
                long timestamp2 = Stopwatch.GetTimestamp();
                double num10 = minMaxWeightedMeanInPlace(column, wcol, num7);
                num += Stopwatch.GetTimestamp() - timestamp2;
                dst[k] = num10;
            }
        }
        else if (string.Equals(rejMethod, "LinearFitClipping"))
        {
            var (lowSigma2, highSigma2, maxIter2) = parseSigmaParams(rejParamsJson);
            double[] res = ArrayModule.ZeroCreate<double>(numSources);
            double[] tmp = ArrayModule.ZeroCreate<double>(numSources);
            int num11 = cn - 1;
            for (int n = 0; n <= num11; n++)
            {
                int num12 = CollectWeightedSamples(warpedStacks, weights, numSources, column, wcol, n);
                long timestamp3 = Stopwatch.GetTimestamp();
                var (item2, _, _) = linearFitWeightedCountedInPlace(lowSigma2, highSigma2, maxIter2, column, wcol, res, tmp, num12);
                num += Stopwatch.GetTimestamp() - timestamp3;
                dst[n] = weightedMeanRange(column, wcol, 0, item2 - 1);
            }
        }
        else
        {
            int num15 = cn - 1;
            for (int num16 = 0; num16 <= num15; num16++)
            {
                int num17 = CollectWeightedSamples(warpedStacks, weights, numSources, column, wcol, num16);
                dst[num16] = weightedMeanRange(column, wcol, 0, num17 - 1);
            }
        }
        return num;
    }

    /// <summary>
    /// Weighted combine over absolute pixel indices pStart..pEnd-1, so dst, covered and survived
    /// are indexed by the full pixel position, not by offset. For each pixel it also stores the
    /// number of non-NaN samples in covered and the number kept in survived. When tally is Some, it
    /// records each pixel's rejecting-pass count and cap flag for the sigma and linear-fit methods.
    /// Returns the ticks spent in rejection.
    /// </summary>
    public static long combineWarpedChunkWeightedMapInto(double[][] warpedStacks, double[] weights, int numSources, int cn, double[] column, double[] wcol, string rejMethod, FSharpOption<string> rejParamsJson, double[] dst, int[] covered, int[] survived, FSharpOption<RejectionTally> tally, int pStart, int pEnd)
    {
        long num = 0L;
        if (string.Equals(rejMethod, "SigmaClipping"))
        {
            var (lowSigma, highSigma, maxIter) = parseSigmaParams(rejParamsJson);
            int num2 = pEnd - 1;
            for (int i = pStart; i <= num2; i++)
            {
                int num3 = CollectWeightedValidSamples(warpedStacks, weights, numSources, column, wcol, i);
                long timestamp = Stopwatch.GetTimestamp();
                var (item, item2, item3) = sigmaClipWeightedCountedInPlace(lowSigma, highSigma, maxIter, column, wcol, num3);
                num += Stopwatch.GetTimestamp() - timestamp;
                FSharpOption<RejectionTally> fSharpOption = tally;
                // A None option is null here, so the tally is optional and skipped when absent.
                if (fSharpOption != null)
                {
                    fSharpOption.Value.Add(item2, item3);
                }
                covered[i] = num3;
                survived[i] = item;
                double num6 = weightedMeanRange(column, wcol, 0, item - 1);
                dst[i] = num6;
            }
        }
        else if (string.Equals(rejMethod, "MinMaxClipping"))
        {
            int num7 = pEnd - 1;
            for (int k = pStart; k <= num7; k++)
            {
                int num8 = CollectWeightedValidSamples(warpedStacks, weights, numSources, column, wcol, k);
                covered[k] = num8;
                // The survived count for min/max clipping is set arithmetically: two fewer than
                // the covered count when more than two samples exist, otherwise the covered count
                // itself.
                survived[k] = ((num8 <= 2) ? num8 : (num8 - 2));
                long timestamp2 = Stopwatch.GetTimestamp();
                double num11 = minMaxWeightedMeanInPlace(column, wcol, num8);
                num += Stopwatch.GetTimestamp() - timestamp2;
                dst[k] = num11;
            }
        }
        else if (string.Equals(rejMethod, "LinearFitClipping"))
        {
            var (lowSigma2, highSigma2, maxIter2) = parseSigmaParams(rejParamsJson);
            double[] res = ArrayModule.ZeroCreate<double>(numSources);
            double[] tmp = ArrayModule.ZeroCreate<double>(numSources);
            int num12 = pEnd - 1;
            for (int m = pStart; m <= num12; m++)
            {
                int num13 = CollectWeightedValidSamples(warpedStacks, weights, numSources, column, wcol, m);
                long timestamp3 = Stopwatch.GetTimestamp();
                var (item4, item5, item6) = linearFitWeightedCountedInPlace(lowSigma2, highSigma2, maxIter2, column, wcol, res, tmp, num13);
                num += Stopwatch.GetTimestamp() - timestamp3;
                FSharpOption<RejectionTally> fSharpOption2 = tally;
                if (fSharpOption2 != null)
                {
                    fSharpOption2.Value.Add(item5, item6);
                }
                covered[m] = num13;
                survived[m] = item4;
                double num16 = weightedMeanRange(column, wcol, 0, item4 - 1);
                dst[m] = num16;
            }
        }
        else
        {
            int num17 = pEnd - 1;
            for (int num18 = pStart; num18 <= num17; num18++)
            {
                int num19 = CollectWeightedValidSamples(warpedStacks, weights, numSources, column, wcol, num18);
                // Without rejection every covered sample counts as surviving.
                covered[num18] = num19;
                survived[num18] = num19;
                double num24 = weightedMeanRange(column, wcol, 0, num19 - 1);
                dst[num18] = num24;
            }
        }
        return num;
    }

    /// <summary>
    /// Keeps only records whose stats have a median and sorts them ascending by (median, MAD), with
    /// a missing MAD counting as 0. It then returns the first max(n, 1) records, or fewer if fewer
    /// qualify. List.sortBy is stable, so ties keep their input order.
    /// </summary>
    public static FSharpList<T> bestNNormalizationRecords<T>(int n, FSharpFunc<T, NormalizationStats> statsOf, FSharpList<T> records)
    {
        FSharpList<T> source = ListModule.SortBy(FuncConvert.FromFunc((T r) =>
        {
            NormalizationStats stats = statsOf.Invoke(r);
            return new Tuple<double, double>(stats.Median.Value, stats.Mad != null ? stats.Mad.Value : 0.0);
        }), ListModule.Filter(FuncConvert.FromFunc((T r) => statsOf.Invoke(r).Median != null), records));
        // n of zero or less still yields one record.
        int count = ((1 < n) ? n : 1);
        return ListModule.Truncate(count, source);
    }

    /// <summary>
    /// Returns None when no record has a median. Otherwise it returns the median of the chosen
    /// records' medians and the median of their MADs, counting a missing MAD as 0. For example,
    /// medians 10, 20, 30, 40 give 30, since MedianOfList takes the upper middle value.
    /// </summary>
    public static FSharpOption<Tuple<double, double>> bestNNormalizationReference<T>(int n, FSharpFunc<T, NormalizationStats> statsOf, FSharpList<T> records)
    {
        FSharpList<T> fSharpList = bestNNormalizationRecords(n, statsOf, records);
        // TailOrNull is null only for the empty list.
        if (fSharpList.TailOrNull == null)
        {
            return null;
        }
        return FSharpOption<Tuple<double, double>>.Some(new Tuple<double, double>(MedianOfList(ListModule.Map(FuncConvert.FromFunc((T r) => statsOf.Invoke(r).Median.Value), fSharpList)), MedianOfList(ListModule.Map(FuncConvert.FromFunc((T r) =>
        {
            FSharpOption<double> mad = statsOf.Invoke(r).Mad;
            return mad != null ? mad.Value : 0.0;
        }), fSharpList))));
    }

    /// <summary>
    /// Returns only the fully calibrated sources when at least one is fully calibrated, at least
    /// one is not, and includeUncalibrated is false. In every other case, including when no source
    /// is fully calibrated, the full list is returned unchanged.
    /// </summary>
    public static FSharpList<T> gateByCompleteness<T>(bool includeUncalibrated, FSharpFunc<T, CalibrationCompleteness> completenessOf, FSharpList<T> sources)
    {
        FSharpList<T> fSharpList = ListModule.Filter(FuncConvert.FromFunc((T s) => completenessOf.Invoke(s).IsFullyCalibrated), sources);
        if ((fSharpList.TailOrNull != null) && (fSharpList.Length != sources.Length) && !includeUncalibrated)
        {
            return fSharpList;
        }
        return sources;
    }

    /// <summary>
    /// Array-allocating sigma clip that starts counting at iter and stops on the same conditions as
    /// sigmaClipInPlace. Each rejecting pass builds a new filtered array, and the input is never
    /// modified. When nothing is clipped, the very array it was given is returned.
    /// </summary>
    internal static double[] ClipSigmaRecursive(double lowSigma, double highSigma, int maxIter, double[] current, int iter)
    {
        while (true)
        {
            if (iter >= maxIter || current.Length <= 1)
            {
                return current;
            }

            double sum = 0.0;
            for (int i = 0; i < current.Length; i++)
            {
                sum += current[i];
            }
            double mu = sum / current.Length;

            double squares = 0.0;
            for (int i = 0; i < current.Length; i++)
            {
                double diff = current[i] - mu;
                squares += diff * diff;
            }
            double sigma = Math.Sqrt(squares / current.Length);
            if (sigma <= 0.0)
            {
                return current;
            }

            double lo = mu - (lowSigma * sigma);
            double hi = mu + (highSigma * sigma);
            double[] clipped = ArrayModule.Filter(FuncConvert.FromFunc((double x) => x >= lo && x <= hi), current);
            // A pass that removes nothing ends the loop, because later passes would see the same
            // mean and sigma.
            if (clipped.Length >= current.Length)
            {
                return current;
            }

            current = clipped;
            iter = iter + 1;
        }
    }

    internal static void SwapElements(double[] c, int i, int j)
    {
        double tmp = c[i];
        c[i] = c[j];
        c[j] = tmp;
    }

    /// <summary>
    /// Gathers pixel p from each of the first numSources stacks into column[0..numSources), in
    /// source order; each stack is indexed by pixel position.
    /// </summary>
    internal static void CopyStackRow(double[][] normStacks, int numSources, double[] column, int p)
    {
        for (int s = 0; s < numSources; ++s)
        {
            column[s] = normStacks[s][p];
        }
    }

    /// <summary>
    /// Mean of the first k entries, with 0 for k of zero so that an all-rejected pixel does not
    /// divide by zero.
    /// </summary>
    internal static double MeanOfColumn(double[] column, int k)
    {
        if (k == 0)
        {
            return 0.0;
        }

        double s = 0.0;
        for (int i = 0; i < k; ++i)
        {
            s += column[i];
        }

        return s / k;
    }

    /// <summary>
    /// Packs pixel p from every source whose sample is not NaN into the front of column and returns
    /// how many were packed. Entries beyond the count keep values from earlier pixels and must not
    /// be read.
    /// </summary>
    internal static int CollectValidSamples(double[][] warpedStacks, int numSources, double[] column, int p)
    {
        int n = 0;
        for (int s = 0; s < numSources; ++s)
        {
            double px = warpedStacks[s][p];
            if (double.IsNaN(px))
            {
                continue;
            }

            column[n] = px;
            n += 1;
        }

        return n;
    }

    /// <summary>
    /// Mean of column[0..k), returning 0 when k is zero.
    /// </summary>
    internal static double MeanOfPrefix(double[] column, int k)
    {
        if (k == 0)
        {
            return 0.0;
        }

        double s = 0.0;
        for (int i = 0; i < k; ++i)
        {
            s += column[i];
        }

        return s / k;
    }

    /// <summary>
    /// Like CollectValidSamples, but also writes weights[s] into wcol at the same slot as the
    /// sample, keeping values and weights paired by index.
    /// </summary>
    internal static int CollectWeightedSamples(double[][] warpedStacks, double[] weights, int numSources, double[] column, double[] wcol, int p)
    {
        int cnt = 0;
        for (int s = 0; s < numSources; ++s)
        {
            double px = warpedStacks[s][p];
            if (double.IsNaN(px)) continue;
            column[cnt] = px;
            wcol[cnt] = weights[s];
            cnt++;
        }

        return cnt;
    }

    /// <summary>
    /// Packs the non-NaN samples of pixel p and their source weights at matching indices of column
    /// and wcol; returns how many.
    /// </summary>
    internal static int CollectWeightedValidSamples(double[][] warpedStacks, double[] weights, int numSources, double[] column, double[] wcol, int p)
    {
        int cnt = 0;
        for (int s = 0; s < numSources; ++s)
        {
            double px = warpedStacks[s][p];
            if (double.IsNaN(px)) continue;
            column[cnt] = px;
            wcol[cnt] = weights[s];
            cnt++;
        }

        return cnt;
    }

    /// <summary>
    /// Sorted middle element at index length/2, which is the upper middle value for even counts.
    /// The list must not be empty.
    /// </summary>
    internal static double MedianOfList(FSharpList<double> xs)
    {
        double[] sorted = ListModule.ToArray(ListModule.Sort(xs));
        return sorted[sorted.Length / 2];
    }

    /// <summary>
    /// Histogram of how many rejecting passes each pixel needed, plus a count of pixels whose
    /// clipping stopped at the pass limit. Add increments counters in place.
    /// </summary>
    [Serializable]
    public class RejectionTally
    {
        /// <summary>
        /// One counter per pass count; the last bin also collects every larger count.
        /// </summary>
        internal long[] bins;
        /// <summary>
        /// Number of Add calls made with capped set.
        /// </summary>
        internal long capHitCount;

        /// <summary>binCount pass-count bins (0 .. binCount-1 passes, the last also takes more).</summary>
        public RejectionTally(int binCount)
        {
            bins = new long[binCount];
        }

        public long CapHits
        {
            get
            {
                return capHitCount;
            }
            set
            {
                capHitCount = value;
            }
        }

        /// <summary>
        /// Returns the live array, so later Add calls and any writes by callers are visible through
        /// it.
        /// </summary>
        public long[] Bins
        {
            get
            {
                return bins;
            }
        }

        public void Add(int iterations, bool capped)
        {
            int last = bins.Length - 1;
            // Out-of-range counts are clamped into the last bin; with 5 bins, 7 passes land in bin
            // 4. binCount must be at least 1 or this index is -1.
            int index = iterations < last ? iterations : last;
            bins[index] = bins[index] + 1L;
            if (capped)
            {
                capHitCount = capHitCount + 1L;
            }
        }

        /// <summary>
        /// Adds this tally's bins and cap hits into dst. Only the first min(length) bins are
        /// merged, so extra bins on either side are ignored. dst changes and this tally does not.
        /// </summary>
        public void MergeInto(RejectionTally dst)
        {
            long[] target = dst.bins;
            int count = target.Length < bins.Length ? target.Length : bins.Length;
            for (int i = 0; i < count; i++)
            {
                target[i] = target[i] + bins[i];
            }
            dst.capHitCount = dst.capHitCount + capHitCount;
        }
    }

    /// <summary>
    /// Optional median and MAD of a source. Equality, hashing and ordering compare the median first
    /// and then the MAD, using F# generic structural rules for the option values.
    /// </summary>
    [Serializable]
    public sealed class NormalizationStats : IEquatable<NormalizationStats>, IStructuralEquatable, IComparable<NormalizationStats>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// None is represented as null in these option fields, which is why callers test Median
        /// against null.
        /// </summary>
        internal FSharpOption<double> medianValue;
        internal FSharpOption<double> madValue;

        public FSharpOption<double> Median
        {
            get
            {
                return medianValue;
            }
        }

        public FSharpOption<double> Mad
        {
            get
            {
                return madValue;
            }
        }

        public NormalizationStats(FSharpOption<double> median, FSharpOption<double> mad)
        {
            medianValue = median;
            madValue = mad;
        }

        public override string ToString()
        {
            // Formats with the F# %+A structured printer.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<NormalizationStats, string>, Unit, string, string, NormalizationStats>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null other sorts before this instance, so every instance compares greater than null.
        /// </summary>
        public int CompareTo(NormalizationStats? obj)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, medianValue, obj.medianValue);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, madValue, obj.madValue);
        }

        public int CompareTo(object? obj)
        {
            // The cast throws InvalidCastException when obj is not a NormalizationStats.
            return CompareTo((NormalizationStats?)obj);
        }

        public int CompareTo(object? obj, IComparer comp)
        {
            NormalizationStats? other = (NormalizationStats?)obj;
            if (other == null)
            {
                return 1;
            }
            int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, medianValue, other.medianValue);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, madValue, other.madValue);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The MAD hash is folded in first and the median second, each mixed into the running
            // value with the shifted previous hash.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, madValue) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, medianValue) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(NormalizationStats? obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, medianValue, obj.medianValue)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, madValue, obj.madValue);
        }

        public bool Equals(object? obj, IEqualityComparer comp)
        {
            // Pattern match makes null and other types compare unequal instead of throwing.
            return obj is NormalizationStats other && Equals(other, comp);
        }

        public bool Equals(NormalizationStats? obj)
        {
            if (obj == null)
            {
                return false;
            }
            // ER equality treats NaN as equal to NaN, unlike the comparer-based overload above.
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(medianValue, obj.medianValue)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(madValue, obj.madValue);
        }

        public override bool Equals(object? obj)
        {
            return obj is NormalizationStats other && Equals(other);
        }
    }
}
