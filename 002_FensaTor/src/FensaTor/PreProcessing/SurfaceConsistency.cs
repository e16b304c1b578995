/*
 * Measures how consistent a batch of frames is by reducing each frame to a coarse grid of cell
 * means (buildMacro) and a scalar fine-pattern energy (highFreqEnergy), the two values FrameInput
 * holds and writeSidecar serializes to JSON. AnalyzeBatch sorts the inputs by their order value
 * and turns each grid into a log shape that ignores overall brightness. It takes the per-cell
 * median across frames as the batch consensus and scores each frame's residual against it. It also
 * finds the largest frame-to-frame shape jump and rank trends over time. compareBatches contrasts
 * two BatchResult summaries built on the same grid size. The four sealed record classes carry
 * these values and provide equality, hashing and ordering, partly through helpers in this class.
 */
namespace FensaTor.PreProcessing;

using System;
using System.Collections;
using System.Text.Json;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

/// <summary>
/// Cross-frame surface consistency monitor — detects surface degradation
/// across a batch of frames.
/// </summary>
public static partial class SurfaceConsistency
{
    /// <summary>
    /// Tolerance used two ways: as a near-zero test before dividing by a median or consensus
    /// energy, and as the floor applied before taking logarithms so Math.Log never sees zero or a
    /// negative value.
    /// </summary>
    internal const double Eps = 1e-6;

    /// <summary>Lower bound for robust scales and spreads.</summary>
    public const double AbsFloor = 0.0005;
    /// <summary>
    /// Fewest frames AnalyzeBatch needs before it computes either Kendall trend; smaller batches
    /// report 0.0 for both trendScore and highFreqTrend.
    /// </summary>
    internal const int MinTemporalSamples = 8;
    /// <summary>
    /// Fewest frames needed before AnalyzeBatch searches for a change point; below it the batch
    /// reports order -1 and strength 0.0.
    /// </summary>
    internal const int MinChangePointSamples = 5;

    /// <summary>Sidecar wire-format version.</summary>
    public const int SidecarVersion = 1;

    /// <summary>Macro-cell grid target (cells per axis) for the compressed result.</summary>
    public const int MacroTargetMax = 48;

    /// <summary>Box-blur radius; the high-frequency residual is frame minus this blur.</summary>
    public const int HfRadius = 3;

    /// <summary>
    /// Median of the values, averaging the two middle entries when the count is even, and 0.0 for
    /// an empty array. Example: [5,1,3,2] sorts to [1,2,3,5] and gives (2+3)/2 = 2.5.
    /// </summary>
    internal static double medianOf(double[] xs)
    {
        var n = xs.Length;
        if (n == 0) return 0.0;
        // Sorting a copy matters because callers pass arrays such as lowFreq and hfs that are
        // later read by frame index; sorting them in place would scramble which value belongs to
        // which frame.
        var sorted = (double[])xs.Clone();
        Array.Sort(sorted);
        return n % 2 == 1 ? sorted[n / 2] : (sorted[n / 2 - 1] + sorted[n / 2]) / 2.0;
    }

    /// <summary>
    /// Median absolute deviation around the given center, which callers set to the median of the
    /// same values. Example: [1,2,3,4,100] with center 3 gives deviations [2,1,0,1,97], whose
    /// median is 1, so the single outlier does not inflate the spread.
    /// </summary>
    internal static double madOf(double[] xs, double med)
        => medianOf(xs.Select(x => Math.Abs(x - med)).ToArray());

    /// <summary>
    /// Root mean square of the values; an empty array gives 0.0 instead of dividing by zero.
    /// Example: [3,4] gives sqrt((9+16)/2) ≈ 3.54.
    /// </summary>
    internal static double rms(double[] xs)
    {
        if (xs.Length == 0) return 0.0;
        var sum = 0.0;
        foreach (var x in xs) sum += x * x;
        return Math.Sqrt(sum / xs.Length);
    }

    /// <summary>Rank correlation of the values against observation order;
    /// tied pairs are ignored.</summary>
    internal static double kendallTau(double[] xs)
    {
        // Compares every pair i<j and counts whether the later value is higher (concordant) or
        // lower (discordant), so the cost grows with the square of the length. The result runs
        // from -1 for strictly falling values to +1 for strictly rising ones. Example: [3,1,2] has
        // pairs (3,1) and (3,2) discordant and (1,2) concordant, giving (1-2)/3 ≈ -0.33.
        var n = xs.Length;
        if (n < 2) return 0.0;
        int discordant = 0, concordant = 0;
        for (var i = 0; i <= n - 2; ++i)
            for (var j = i + 1; j <= n - 1; ++j)
            {
                var dv = xs[j] - xs[i];
                if (dv > 0.0) concordant++;
                else if (dv < 0.0) discordant++;
            }
        var denom = concordant + discordant;
        // When every pair is tied, including all-equal input, there is no direction and 0.0 is
        // returned instead of dividing by zero.
        return denom == 0 ? 0.0 : (double)(concordant - discordant) / denom;
    }

    /// <summary>
    /// Downsamples a row-major w×h buffer into a grid of cell means that roughly keeps the frame's
    /// aspect ratio, with the longer axis capped at targetMax cells. Returns the means together
    /// with the column and row counts. AnalyzeBatch also reuses it on residual grids with targetMax
    /// 8.
    /// </summary>
    public static Tuple<double[], int, int> buildMacro(
        double[] buf, int w, int h, int targetMax)
    {
        // A targetMax below 1 is treated as 1, giving a single cell on the longer axis.
        var maxCells = Math.Max(1, targetMax);
        // The longer axis gets min(size, maxCells) and the shorter axis is scaled by the aspect
        // ratio. Example: 640×480 with targetMax 48 gives cols = 48 and rows = round(48·480/640) =
        // 36; a 480×640 frame swaps the roles. A square frame takes both counts from the min
        // branch.
        var cols = w >= h ? Math.Min(w, maxCells) : Math.Max(1, (int)Math.Round((double)maxCells * w / h));
        var rows = h >= w ? Math.Min(h, maxCells) : Math.Max(1, (int)Math.Round((double)maxCells * h / w));
        // These clamps keep each count between 1 and the pixel count on that axis, so no cell is
        // narrower than one pixel.
        cols = Math.Max(1, Math.Min(w, cols));
        rows = Math.Max(1, Math.Min(h, rows));
        var sum = new double[cols * rows];
        var cnt = new int[cols * rows];
        for (var r = 0; r <= h - 1; ++r)
        {
            // Pixel row r maps to cell row floor(r·rows/h). With h = 480 and rows = 36, pixel rows
            // 0–13 land in cell row 0 (13·36/480 = 0.975) and row 14 starts cell row 1, so cells
            // hold 13 or 14 pixel rows. The Min keeps the index within the last row.
            var cr = Math.Min(rows - 1, r * rows / h);
            var rowBase = r * w;
            var cellRow = cr * cols;
            for (var x = 0; x <= w - 1; ++x)
            {
                var cc = Math.Min(cols - 1, x * cols / w);
                var idx = cellRow + cc;
                // Accumulates the sum and count per cell. buf must hold at least w·h values in
                // row-major order.
                sum[idx] += buf[rowBase + x];
                cnt[idx] += 1;
            }
        }
        // Each cell's mean comes from CellMean. The result has cols·rows entries laid out
        // row-major by cell.
        return Tuple.Create(Enumerable.Range(0, cols * rows).Select(i => CellMean(sum, cnt, i)).ToArray(), cols, rows);
    }

    /// <summary>
    /// Separable mean filter: a horizontal pass writes into horiz, then a vertical pass reads
    /// horiz. Windows are clipped at the edges and averaged only over the pixels they cover, so
    /// borders are not darkened by zero padding. A radius below 1 becomes 1, and the cost grows
    /// with w·h·radius.
    /// </summary>
    internal static double[] boxBlur(double[] buf, int w, int h, int radius)
    {
        var rad = Math.Max(1, radius);
        var horiz = new double[w * h];
        for (var r = 0; r < h; r++)
        {
            var rowBase = r * w;
            for (var x = 0; x < w; x++)
            {
                var lo = Math.Max(0, x - rad);
                var hi = Math.Min(w - 1, x + rad);
                var s = 0.0;
                for (var i = lo; i <= hi; i++) s += buf[rowBase + i];
                // The divisor is the clipped window width. Example with rad 3: at x = 0 the window
                // is 0..3 and the sum is divided by 4, while interior pixels divide by 7.
                horiz[rowBase + x] = s / (hi - lo + 1);
            }
        }
        var blur = new double[w * h];
        for (var x = 0; x < w; x++)
        {
            for (var r = 0; r < h; r++)
            {
                var lo = Math.Max(0, r - rad);
                var hi = Math.Min(h - 1, r + rad);
                var s = 0.0;
                // Reads from horiz rather than buf, so each output pixel is the mean over its
                // clipped (2·rad+1)² square.
                for (var i = lo; i <= hi; i++) s += horiz[i * w + x];
                blur[r * w + x] = s / (hi - lo + 1);
            }
        }
        return blur;
    }

    /// <summary>Fine-pattern energy: box-blur the frame, take the RMS of the
    /// high-frequency residual and normalise by the frame's median level. Scale-free.</summary>
    public static double highFreqEnergy(double[] buf, int w, int h, int radius)
    {
        // An empty buffer or a non-positive dimension yields 0.0.
        if (buf.Length == 0 || w <= 0 || h <= 0) return 0.0;

        // Only the median from Statistics.medianMadF64 is used; it serves as the background level
        // that normalizes the result.
        var (median, _) = Statistics.medianMadF64(buf, buf.Length);
        // A median within Eps of zero is replaced by 1.0 to avoid dividing by a near-zero level;
        // in that case the result is the raw residual RMS.
        var bg = Math.Abs(median) < Eps ? 1.0 : median;

        var blur = boxBlur(buf, w, h, radius);
        var n = Math.Min(buf.Length, w * h);
        var acc = 0.0;
        // Sums the squared residual of the frame minus its blur. Flat regions contribute nothing,
        // and single-pixel edges and fine texture contribute the most. Example: a constant frame
        // gives 0. Multiplying every pixel by 2 doubles both the residual RMS and the median, so
        // the ratio is unchanged.
        for (var i = 0; i <= n - 1; ++i)
        {
            var dv = buf[i] - blur[i];
            acc += dv * dv;
        }
        return Math.Sqrt(acc / n) / bg;
    }

    /// <summary>
    /// Turns a macro grid into log ratios against its own median, so frames that differ only in
    /// overall brightness share the same shape. Example: [2,4,8] has median 4 and shape [ln 0.5, 0,
    /// ln 2] ≈ [-0.69, 0, 0.69]. The unfloored median is returned as the frame's level.
    /// </summary>
    internal static (double[] LogShape, double LevelMedian) logShapeOf(double[] macro)
    {
        var m = medianOf(macro);
        // Flooring the level at Eps keeps a zero or negative median from producing a log of zero
        // or of a negative ratio.
        var level = m < Eps ? Eps : m;
        // Each cell value is floored at Eps as well, so dark or negative cells give a large
        // negative log instead of NaN or -infinity.
        var logShape = macro.Select(v => Math.Log(Math.Max(v, Eps) / level)).ToArray();
        return (logShape, m);
    }

    /// <summary>
    /// Compares a batch with a reference batch cell by cell on their consensus log shapes, and by
    /// ratios of their summary energies. Returns null, which is F# None, when the grid sizes or
    /// consensus lengths differ or the reference consensus is empty; the early return also
    /// guarantees n &gt; 0 for the division below.
    /// </summary>
    public static FSharpOption<BatchComparison> compareBatches(
        BatchResult reference, BatchResult batch)
    {
        if (reference.cols != batch.cols || reference.rows != batch.rows ||
            reference.consensusLog.Length == 0 || reference.consensusLog.Length != batch.consensusLog.Length)
            return null;
        var n = batch.consensusLog.Length;
        double sum = 0.0, max = 0.0;
        var maxCell = -1;
        for (var c = 0; c <= n - 1; ++c)
        {
            // A difference of log shapes is the log of the ratio of relative cell levels. Example:
            // d = 0.1 means the cell sits about 10.5% (e^0.1) higher relative to its batch median
            // than it does in the reference.
            var d = batch.consensusLog[c] - reference.consensusLog[c];
            sum += d * d;
            var ad = Math.Abs(d);
            // The strict > keeps the first cell on ties. If every difference is zero, maxCell
            // stays -1 and max stays 0.
            if (ad > max) { max = ad; maxCell = c; }
        }
        // Ratios of batch to reference. A near-zero reference value gives 1.0, meaning unchanged,
        // instead of a division by almost zero. Example: a reference consensusHighFreq of 0.02 and
        // a batch value of 0.03 give 1.5.
        var lf = reference.consensusHighFreq > Eps ? batch.consensusHighFreq / reference.consensusHighFreq : 1.0;
        var lo = reference.medianLowFreqRms > Eps ? batch.medianLowFreqRms / reference.medianLowFreqRms : 1.0;
        return FSharpOption<BatchComparison>.Some(new BatchComparison(lf, lo, Math.Sqrt(sum / n), max, maxCell));
    }

    /// <summary>
    /// Serializes one frame's macro grid and energy as UTF-8 JSON, together with the grid size, l1w
    /// and l1h as passed, and SidecarVersion.
    /// </summary>
    public static byte[] writeSidecar(
        int l1w, int l1h, int cols, int rows, double[] macro, double highFreqEnergy)
    {
        // Typed as object, so System.Text.Json serializes the runtime anonymous type's properties
        // under these names, in the order written, using default options. Default options reject
        // NaN and infinity, so such a value in highFreqEnergy or macro makes the call throw
        // instead of returning bytes.
        object sidecar = new
        {
            Cols = cols,
            HighFreqEnergy = highFreqEnergy,
            L1H = l1h,
            L1W = l1w,
            Macro = macro,
            Rows = rows,
            Version = SidecarVersion
        };
        return JsonSerializer.SerializeToUtf8Bytes(sidecar);
    }

    /// <summary>
    /// Mean of one accumulated cell; a cell with no samples gives 0.0 instead of dividing by zero.
    /// </summary>
    internal static double CellMean(double[] sum, int[] cnt, int i)
    {
        return cnt[i] > 0 ? sum[i] / cnt[i] : 0.0;
    }

    /// <summary>
    /// Default ordering for FrameInput; forwards to CompareFrameInputsWith with the F# generic
    /// comparer.
    /// </summary>
    internal static int CompareFrameInputs(FrameInput self, FrameInput other, Unit unitVar)
    {
        return CompareFrameInputsWith(LanguagePrimitives.GenericComparer, self, other, unitVar);
    }

    /// <summary>
    /// Orders by id using ordinal, culture-independent string comparison, then by order, then by
    /// the macro arrays through the comparer's structural comparison, then by highFreqEnergy. The
    /// first nonzero result wins.
    /// </summary>
    internal static int CompareFrameInputsWith(IComparer comp, FrameInput self, FrameInput other, Unit unitVar)
    {
        var c = string.CompareOrdinal(self.id, other.id);
        if (c != 0) return c;
        c = self.order.CompareTo(other.order);
        if (c != 0) return c;
        c = HashCompare.GenericComparisonWithComparerIntrinsic(comp, self.macro, other.macro);
        if (c != 0) return c;
        double x = self.highFreqEnergy2, y = other.highFreqEnergy2;
        // Ordinary doubles are compared directly. Only when a NaN is involved do all three tests
        // fail, and the comparer then decides where NaN ranks.
        return x < y ? -1 : x > y ? 1 : x == y ? 0 : HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
    }

    /// <summary>
    /// Same leading keys as FrameInput: id ordinal, then order, then levelLogDev with NaN handled
    /// by the generic comparer. Remaining ties are settled by tn.
    /// </summary>
    internal static int CompareFrameResults(FrameResult self, FrameResult other, Unit unitVar)
    {
        var comp = LanguagePrimitives.GenericComparer;
        var c = string.CompareOrdinal(self.id, other.id);
        if (c != 0) return c;
        c = self.order.CompareTo(other.order);
        if (c != 0) return c;
        double x = self.levelLogDev, y = other.levelLogDev;
        c = x < y ? -1 : x > y ? 1 : x == y ? 0 : HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
        if (c != 0) return c;
        return tn(self, other, null);
    }

    /// <summary>
    /// Comparer-taking twin of CompareFrameResults with the same key order; ties are passed on to
    /// tr together with the caller's comparer.
    /// </summary>
    internal static int CompareFrameResultsWith(IComparer comp, FrameResult self, FrameResult other, Unit unitVar)
    {
        var c = string.CompareOrdinal(self.id, other.id);
        if (c != 0) return c;
        c = self.order.CompareTo(other.order);
        if (c != 0) return c;
        double x = self.levelLogDev, y = other.levelLogDev;
        c = x < y ? -1 : x > y ? 1 : x == y ? 0 : HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
        if (c != 0) return c;
        return tr(comp, self, other, null);
    }

    /// <summary>
    /// Folds the fields in reverse declaration order, residual first and id last, using the step
    /// num = -1640531527 + (h + (num&lt;&lt;6) + (num&gt;&gt;2)). Overflow wraps in the default
    /// unchecked context. Arrays and doubles are hashed through the supplied comparer, a null id
    /// hashes to 0, and string hashes are randomized per process in .NET, so values differ between
    /// runs.
    /// </summary>
    internal static int HashFrameResult(IEqualityComparer comp, FrameResult self, Unit unitVar)
    {
        var num = 0;
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double[]>(comp, self.residual) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.adjacencyBefore) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.spikeZ) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.highFreqRatio) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.residRms) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.colProfileRms) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.rowProfileRms) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.lowFreqRms) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.levelLogDev) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.order + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((self.id == null ? 0 : self.id.GetHashCode()) + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Same mixing scheme for BatchResult, starting with the frames array and ending with cols.
    /// Every field contributes, including count.
    /// </summary>
    internal static int HashBatchResult(IEqualityComparer comp, BatchResult self, Unit unitVar)
    {
        var num = 0;
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<FrameResult[]>(comp, self.frames) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.highFreqTrend) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.trendScore) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.changePointStrength) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.changePointOrder + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.maxLowFreqRms) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.medianLowFreqRms) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double[]>(comp, self.consensusLog) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, self.consensusHighFreq) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.count + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.rows + ((num << 6) + (num >> 2)));
        num = -1640531527 + (self.cols + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Mean of row r in a row-major grid that is cols wide; cols must be positive.
    /// </summary>
    internal static double RowMean(int cols, double[] resid, int r)
    {
        var sum = 0.0;
        for (var c = 0; c < cols; c++) sum += resid[r * cols + c];
        return sum / cols;
    }

    /// <summary>
    /// Mean of column c, stepping by cols through each of the rows rows; rows must be positive.
    /// </summary>
    internal static double ColumnMean(int cols, int rows, double[] resid, int c)
    {
        var sum = 0.0;
        for (var r = 0; r < rows; r++) sum += resid[r * cols + c];
        return sum / rows;
    }

    /// <summary>
    /// RMS change between the log shapes of sorted frames f and f-1. The first frame has no
    /// predecessor and gets NaN, which marks a missing value rather than zero change. Example:
    /// shapes that differ by 0.1 in every cell give 0.1.
    /// </summary>
    internal static double ShapeStepRms(int nCells, double[][] logShapes, int f)
    {
        if (f == 0) return double.NaN;
        var current = logShapes[f];
        var previous = logShapes[f - 1];
        var diff = new double[nCells];
        for (var i = 0; i < nCells; i++) diff[i] = current[i] - previous[i];
        return rms(diff);
    }

    /// <summary>
    /// Assembles the FrameResult for sorted position f from the parallel per-frame arrays built in
    /// AnalyzeBatch; every array is indexed by sorted position, not by the caller's original order.
    /// </summary>
    internal static FrameResult BuildFrameResult(
        FrameInput[] ordered, double[] logCenters, double medLC, double scaleLC, double[] hfs, double consensusHF,
        double[][] residuals, double[] lowFreq, double[] rowProf, double[] colProf, double[] residRms,
        double medLF, double scaleLF, double[] adjacency, int f)
    {
        // The frame's fine-pattern energy relative to the batch median; 1.0 when the consensus is
        // near zero. Example: hfs[f] = 0.03 against a consensus of 0.02 gives 1.5.
        var highFreqRatio = consensusHF > Eps ? hfs[f] / consensusHF : 1.0;
        // Arguments follow the constructor's positional order. The two robust z-scores are
        // (logCenters[f]-medLC)/scaleLC for levelLogDev and (lowFreq[f]-medLF)/scaleLF for spikeZ.
        // Example: lowFreq 0.05, medLF 0.02 and scaleLF 0.01 give spikeZ = 3.
        return new FrameResult(
            ordered[f].id,
            ordered[f].order,
            (logCenters[f] - medLC) / scaleLC,
            lowFreq[f],
            rowProf[f],
            colProf[f],
            residRms[f],
            highFreqRatio,
            (lowFreq[f] - medLF) / scaleLF,
            adjacency[f],
            residuals[f]);
    }

    /// <summary>
    /// Core pass over one batch. Each frame's macro must be a row-major cols×rows grid with at
    /// least nCells entries, because cells are read by index and residuals are re-binned and
    /// profiled as that grid. At least one frame is required, since lowFreq.Max() at the end throws
    /// on an empty array.
    /// </summary>
    internal static BatchResult AnalyzeBatch(int cols, int rows, FrameInput[] frames, int nCells, Unit unitVar)
    {
        // Sorting a clone leaves the caller's array untouched. Array.Sort(keys, items) reorders
        // frames by their order values. It is not a stable sort, so frames that share an order
        // value may come out in either sequence.
        var ordered = (FrameInput[])frames.Clone();
        Array.Sort(ordered.Select(f => f.order).ToArray(), ordered);
        var n = ordered.Length;

        // Computes each frame's log shape and level once; the two parts are split into parallel
        // arrays by sorted index.
        var shapes = ordered.Select(f => logShapeOf(f.macro)).ToArray();
        var logShapes = shapes.Select(s => s.LogShape).ToArray();
        var levels = shapes.Select(s => s.LevelMedian).ToArray();

        var consensusLog = new double[nCells];
        var column = new double[n];
        // The consensus is the per-cell median across frames, so a minority of unusual frames
        // cannot pull it. The single column buffer is refilled for every cell; this works because
        // medianOf sorts a copy.
        for (var c = 0; c < nCells; c++)
        {
            for (var f = 0; f < n; f++) column[f] = logShapes[f][c];
            consensusLog[c] = medianOf(column);
        }

        // Log of each frame's level, floored at Eps, plus the median and MAD of those logs across
        // the batch.
        var logCenters = levels.Select(l => Math.Log(Math.Max(l, Eps))).ToArray();
        var medLC = medianOf(logCenters);
        var madLC = madOf(logCenters, medLC);
        // 1.4826·MAD approximates the standard deviation for normally distributed data, which
        // makes levelLogDev read like a z-score. When the MAD is near zero, for example when most
        // frames share one level, the scale is 1.0 and deviations become raw log differences.
        var scaleLC = madLC > Eps ? 1.4826 * madLC : 1.0;

        // Per-frame fine-pattern energies in sorted order; their median is the batch consensus.
        var hfs = ordered.Select(f => f.highFreqEnergy2).ToArray();
        var consensusHF = medianOf(hfs);

        var residuals = new double[n][];
        var lowFreq = new double[n];
        var rowProf = new double[n];
        var colProf = new double[n];
        var residRms = new double[n];
        for (var f = 0; f < n; f++)
        {
            var shape = logShapes[f];
            var resid = new double[nCells];
            // Residual: how this frame's log shape departs from the consensus in each cell.
            for (var i = 0; i < nCells; i++) resid[i] = shape[i] - consensusLog[i];
            residuals[f] = resid;
            residRms[f] = rms(resid);
            // Re-bins the residual grid to at most 8 cells on the longer axis before taking the
            // RMS, so only broad patches survive the averaging. Example: a 48×36 grid becomes 8×6,
            // each bin averaging a 6×6 block of residual cells.
            lowFreq[f] = rms(buildMacro(resid, cols, rows, 8).Item1);
            var rowMeans = new double[rows];
            for (var r = 0; r < rows; r++) rowMeans[r] = RowMean(cols, resid, r);
            // The RMS of the row means picks up horizontal banding in the residual; the
            // column-mean RMS below picks up vertical banding.
            rowProf[f] = rms(rowMeans);
            var colMeans = new double[cols];
            for (var c = 0; c < cols; c++) colMeans[c] = ColumnMean(cols, rows, resid, c);
            colProf[f] = rms(colMeans);
        }

        var medLF = medianOf(lowFreq);
        // Robust spread of the low-frequency RMS, floored at AbsFloor so a batch of nearly
        // identical frames does not divide spikeZ by a tiny number.
        var scaleLF = Math.Max(1.4826 * madOf(lowFreq, medLF), AbsFloor);

        var adjacency = new double[n];
        // adjacency[0] is NaN and every later entry is the shape step from the previous sorted
        // frame.
        for (var f = 0; f < n; f++) adjacency[f] = ShapeStepRms(nCells, logShapes, f);

        int changePointOrder;
        double changePointStrength;
        if (n < MinChangePointSamples)
        {
            changePointOrder = -1;
            changePointStrength = 0.0;
        }
        else
        {
            // Dropping the first entry removes its NaN; steps[i] is then the jump from sorted
            // frame i to frame i+1.
            var steps = adjacency.Skip(1).ToArray();
            var best = 0;
            for (var i = 1; i < steps.Length; i++)
                if (steps[i] > steps[best]) best = i;
            // The change point is reported as the order value of the frame after the largest jump.
            // Example: steps [0.01,0.01,0.2,0.01,0.01] give best = 2, so ordered[3]; the median
            // step is 0.01 and the strength is 0.2/0.01 = 20.
            changePointOrder = ordered[best + 1].order;
            changePointStrength = steps[best] / Math.Max(medianOf(steps), AbsFloor);
        }

        // Kendall tau of low-frequency residual RMS in time order; a positive value means it grows
        // across the batch. It stays 0.0 below 8 frames, or when the whole range is under
        // AbsFloor, so rank noise on flat values is not read as a trend.
        var trendScore = n >= MinTemporalSamples && !(lowFreq.Max() - lowFreq.Min() < AbsFloor)
            ? kendallTau(lowFreq)
            : 0.0;
        // The same test for fine-pattern energy, but the range is judged against the consensus: a
        // total spread under 5% of the median gives 0.0. Example: consensus 0.02 with a range of
        // 0.0008 gives 0.04 < 0.05, so no trend is reported.
        var highFreqTrend = n >= MinTemporalSamples && !(consensusHF <= Eps)
            && !((hfs.Max() - hfs.Min()) / consensusHF < 0.05)
            ? kendallTau(hfs)
            : 0.0;

        var results = new FrameResult[n];
        for (var f = 0; f < n; f++)
            results[f] = BuildFrameResult(ordered, logCenters, medLC, scaleLC, hfs, consensusHF, residuals,
                lowFreq, rowProf, colProf, residRms, medLF, scaleLF, adjacency, f);

        // maxLowFreqRms is lowFreq.Max(), which throws for an empty batch.
        return new BatchResult(cols, rows, n, consensusHF, consensusLog, medLF, lowFreq.Max(),
            changePointOrder, changePointStrength, trendScore, highFreqTrend, results);
    }

    /// <summary>
    /// Immutable per-frame input: an id, an order value that AnalyzeBatch sorts by, the frame's
    /// macro grid and its fine-pattern energy.
    /// </summary>
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FrameInput : IEquatable<FrameInput>, IStructuralEquatable, IComparable<FrameInput>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Set only by the constructor. The macro array reference is stored as passed, without a
        /// copy, so later writes through the caller's reference are visible here.
        /// </summary>
        internal string id;
        internal int order;
        internal double[] macro;
        /// <summary>
        /// Backing field for the HighFreqEnergy property.
        /// </summary>
        internal double highFreqEnergy2;
        
        /// <summary>
        /// The CompilationMapping attributes number the fields 0 to 3 for F# reflection, matching
        /// constructor argument order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return id; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Order
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return order; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double[] Macro
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return macro; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double HighFreqEnergy
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return highFreqEnergy2; }
        }
        
        /// <summary>
        /// DynamicDependency keeps the fields and properties from being removed by trimming, since
        /// reflection-based readers such as the %+A printer need them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FrameInput))]
        public FrameInput(string id, int order, double[] macro, double highFreqEnergy)
        {
            this.id = id;
            this.order = order;
            this.macro = macro;
            this.highFreqEnergy2 = highFreqEnergy;
        }
        
        public override string ToString()
        {
            // Formats the record with F# "%+A" structured printing.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FrameInput, string>>(new PrintfFormat<FSharpFunc<FrameInput, string>, Unit, string, string, FrameInput>("%+A")).Invoke(this);
        } 
        
        [DebuggerStepThrough]
        public int CompareTo(FrameInput obj)
        {
            // Null ordering: null sorts before any instance and two nulls compare equal; otherwise
            // CompareFrameInputs decides.
            if (this != null)
            {
                if (obj != null)
                {
                    return CompareFrameInputs(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        } 
        
        [DebuggerStepThrough]
        public int CompareTo(object obj)
        {
            // A non-null argument that is not a FrameInput makes the cast throw
            // InvalidCastException.
            return this.CompareTo((FrameInput)obj);
        } 
        
        [DebuggerStepThrough]
        public int CompareTo(object obj, IComparer comp)
        {
            // Same cast rule as above; the caller's comparer is then passed to
            // CompareFrameInputsWith.
            var obj2 = (FrameInput)obj;

            if (this != null)
            {
                if (obj2 != null)
                {
                    return CompareFrameInputsWith(comp, this, obj2, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj2 != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }   
        
        /// <summary>
        /// Combines highFreqEnergy2, macro, order and id in reverse declaration order with the same
        /// mixing step as HashFrameResult; arrays and doubles are hashed through comp.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, highFreqEnergy2) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double[]>(comp, macro) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (order + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((id == null ? 0 : id.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }   
        
        public sealed override int GetHashCode()
        {
            // The parameterless hash uses the F# generic equality comparer.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Checks id with ordinal string equality, then order, then macro through comp. Energy is
        /// compared with ==, so a NaN energy never equals another NaN in this overload.
        /// </summary>
        public bool Equals(FrameInput obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(id, obj.id))
                    {
                        if (order == obj.order)
                        {
                            if (HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, macro, obj.macro))
                            {
                                return highFreqEnergy2 == obj.highFreqEnergy2;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }   
        
        /// <summary>
        /// Returns false for null or any object that is not a FrameInput.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var obj2 = this;
            var obj3 = obj as FrameInput;

            if (obj3 != null)
            {
                return obj2.Equals(obj3, comp);
            }
            else
            {
                return false;
            }
        }   
        
        /// <summary>
        /// Same fields as the comparer overload, but macro uses equivalence-relation equality and a
        /// NaN energy equals NaN. That keeps Equals reflexive for records holding NaN, so they can
        /// still be found as dictionary keys.
        /// </summary>
        public bool Equals(FrameInput obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(id, obj.id))
                    {
                        if (order == obj.order)
                        {
                            if (HashCompare.GenericEqualityERIntrinsic<double[]>(macro, obj.macro))
                            {
                                var left = highFreqEnergy2;
                                var right = obj.highFreqEnergy2;

                                if (left == right)
                                {
                                    return true;
                                }

                                // Reached only when left != right; NaN on both sides counts as
                                // equal, and any other mismatch is unequal.
                                if (double.IsNaN(left))
                                {
                                    if (double.IsNaN(right))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }   
        
        /// <summary>
        /// Routes to the typed Equals, so object equality follows the NaN-equal rule.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var obj2 = obj as FrameInput;

            if (obj2 != null)
            {
                return this.Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Per-frame output of AnalyzeBatch, built by BuildFrameResult in sorted order.
    /// </summary>
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FrameResult : IEquatable<FrameResult>, IStructuralEquatable, IComparable<FrameResult>, IComparable, IStructuralComparable
    {
        internal string id;
        internal int order;
        /// <summary>
        /// Robust z-score of the frame's log median level against the batch.
        /// </summary>
        internal double levelLogDev;
        /// <summary>
        /// RMS of the residual after re-binning to at most 8 cells per axis.
        /// </summary>
        internal double lowFreqRms;
        /// <summary>
        /// RMS of the residual's row means; the next field is the same over column means.
        /// </summary>
        internal double rowProfileRms;
        internal double colProfileRms;
        /// <summary>
        /// RMS of the full-resolution residual grid.
        /// </summary>
        internal double residRms;
        /// <summary>
        /// Fine-pattern energy divided by the batch median energy.
        /// </summary>
        internal double highFreqRatio;
        /// <summary>
        /// Robust z-score of lowFreqRms against the batch.
        /// </summary>
        internal double spikeZ;
        /// <summary>
        /// RMS log-shape change from the previous sorted frame; NaN for the first frame.
        /// </summary>
        internal double adjacencyBefore;
        /// <summary>
        /// Log shape minus consensus, laid out row-major like the macro grid; the array is shared
        /// with AnalyzeBatch's residuals without a copy.
        /// </summary>
        internal double[] residual;
        
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return id; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Order
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return order; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double LevelLogDev
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return levelLogDev; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double LowFreqRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return lowFreqRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public double RowProfileRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return rowProfileRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public double ColProfileRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return colProfileRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public double ResidRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return residRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public double HighFreqRatio
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return highFreqRatio; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public double SpikeZ
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return spikeZ; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public double AdjacencyBefore
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return adjacencyBefore; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public double[] Residual
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return residual; }
        }
        
        /// <summary>
        /// Argument order must match the positional field numbers, since BuildFrameResult passes
        /// values by position.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FrameResult))]
        public FrameResult(string id, int order, double levelLogDev, double lowFreqRms, double rowProfileRms, double colProfileRms, double residRms, double highFreqRatio, double spikeZ, double adjacencyBefore, double[] residual)
        {
            this.id = id;
            this.order = order;
            this.levelLogDev = levelLogDev;
            this.lowFreqRms = lowFreqRms;
            this.rowProfileRms = rowProfileRms;
            this.colProfileRms = colProfileRms;
            this.residRms = residRms;
            this.highFreqRatio = highFreqRatio;
            this.spikeZ = spikeZ;
            this.adjacencyBefore = adjacencyBefore;
            this.residual = residual;
        }
        
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FrameResult, string>>(new PrintfFormat<FSharpFunc<FrameResult, string>, Unit, string, string, FrameResult>("%+A")).Invoke(this);
        }  
        
        [DebuggerStepThrough]
        public int CompareTo(FrameResult obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Non-null pairs are ordered by CompareFrameResults; nulls sort first.
                    return CompareFrameResults(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        
        [DebuggerStepThrough]
        public int CompareTo(object obj)
        {
            // A non-null argument that is not a FrameResult makes the cast throw.
            return this.CompareTo((FrameResult)obj);
        }
        
        [DebuggerStepThrough]
        public int CompareTo(object obj, IComparer comp)
        {
            var obj2 = (FrameResult)obj;

            if (this != null)
            {
                if (obj2 != null)
                {
                    return CompareFrameResultsWith(comp, this, obj2, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj2 != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }     
        
        public int GetHashCode(IEqualityComparer comp)
        {
            // Delegates to HashFrameResult.
            return this != null ? HashFrameResult(comp, this, null) : 0;
        }  
        
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// id and order are checked here; the remaining fields are passed to tv with the comparer.
        /// </summary>
        public bool Equals(FrameResult obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(id, obj.id))
                    {
                        if (order == obj.order) return tv(this, obj, comp, null);
                        else return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var obj2 = this;
            var obj3 = obj as FrameResult;

            if (obj3 != null)
            {
                return obj2.Equals(obj3, comp);
            }
            else
            {
                return false;
            }
        }  
        
        /// <summary>
        /// Same id and order checks; the rest goes to ua.
        /// </summary>
        public bool Equals(FrameResult obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(id, obj.id))
                    {
                        if (order == obj.order) return ua(this, obj, null);
                        else return false;
                    }

                    return false;
                }
                return false;
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        
        public sealed override bool Equals(object obj)
        {
            var obj2 = obj as FrameResult;

            if (obj2 != null)
            {
                return this.Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Batch summary returned by AnalyzeBatch and consumed by compareBatches.
    /// </summary>
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BatchResult : IEquatable<BatchResult>, IStructuralEquatable, IComparable<BatchResult>, IComparable, IStructuralComparable
    {
        internal int cols;
        internal int rows;
        /// <summary>
        /// Number of frames analyzed.
        /// </summary>
        internal int count;
        /// <summary>
        /// Median of the frames' fine-pattern energies; compareBatches divides by it.
        /// </summary>
        internal double consensusHighFreq;
        /// <summary>
        /// Per-cell median log shape, nCells long; compareBatches requires equal lengths.
        /// </summary>
        internal double[] consensusLog;
        /// <summary>
        /// Median and maximum of the frames' lowFreqRms values.
        /// </summary>
        internal double medianLowFreqRms;
        internal double maxLowFreqRms;
        /// <summary>
        /// Order value of the frame after the largest shape jump, or -1 when the batch is too
        /// small.
        /// </summary>
        internal int changePointOrder;
        /// <summary>
        /// Largest step divided by the median step; 0.0 when no change point is computed.
        /// </summary>
        internal double changePointStrength;
        /// <summary>
        /// Kendall trends in [-1, 1] for low-frequency residual and fine-pattern energy; 0.0 when
        /// skipped.
        /// </summary>
        internal double trendScore;
        internal double highFreqTrend;
        /// <summary>
        /// Per-frame results in sorted order.
        /// </summary>
        internal FrameResult[] frames;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Cols
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return cols; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Rows
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return rows; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int Count
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return count; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double ConsensusHighFreq
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return consensusHighFreq; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public double[] ConsensusLog
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return consensusLog; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public double MedianLowFreqRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return medianLowFreqRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public double MaxLowFreqRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return maxLowFreqRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int ChangePointOrder
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return changePointOrder; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public double ChangePointStrength
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return changePointStrength; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public double TrendScore
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return trendScore; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public double HighFreqTrend
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return highFreqTrend; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FrameResult[] Frames
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return frames; }
        }
        
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BatchResult))]
        public BatchResult(int cols, int rows, int count, double consensusHighFreq, double[] consensusLog, double medianLowFreqRms, double maxLowFreqRms, int changePointOrder, double changePointStrength, double trendScore, double highFreqTrend, FrameResult[] frames)
        {
            this.cols = cols;
            this.rows = rows;
            this.count = count;
            this.consensusHighFreq = consensusHighFreq;
            this.consensusLog = consensusLog;
            this.medianLowFreqRms = medianLowFreqRms;
            this.maxLowFreqRms = maxLowFreqRms;
            this.changePointOrder = changePointOrder;
            this.changePointStrength = changePointStrength;
            this.trendScore = trendScore;
            this.highFreqTrend = highFreqTrend;
            this.frames = frames;
        }
        
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BatchResult, string>>(new PrintfFormat<FSharpFunc<BatchResult, string>, Unit, string, string, BatchResult>("%+A")).Invoke(this);
        }
        
        /// <summary>
        /// Orders by cols, then rows, then count; full ties are handed to ud.
        /// </summary>
        [DebuggerStepThrough]
        public int CompareTo(BatchResult obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tmp1;
                    int tmp2 = this.cols;
                    int tmp3 = obj.cols;
                    // (a>b) minus (a<b) yields -1, 0 or 1 without subtracting the values, so
                    // extreme ints cannot overflow.
                    tmp1 = (((tmp2) > (tmp3)) ? 1 : 0) - (((tmp2) < (tmp3)) ? 1 : 0);

                    if (tmp1 < 0)
                    {
                        return tmp1;
                    }
                    else
                    {
                        if (tmp1 > 0)
                        {
                            return tmp1;
                        }
                        else
                        {
                            int tmp4;
                            int tmp5 = this.rows;
                            int tmp6 = obj.rows;
                            tmp4 = (((tmp5) > (tmp6)) ? 1 : 0) - (((tmp5) < (tmp6)) ? 1 : 0);
                            if (tmp4 < 0)
                            {
                                return tmp4;
                            }
                            else
                            {
                                if (tmp4 > 0)
                                {
                                    return tmp4;
                                }
                                else
                                {
                                    int tmp7;
                                    int tmp8 = this.count;
                                    int tmp9 = obj.count;
                                    tmp7 = (((tmp8) > (tmp9)) ? 1 : 0) - (((tmp8) < (tmp9)) ? 1 : 0);
                                    if (tmp7 < 0)
                                    {
                                        return tmp7;
                                    }
                                    else
                                    {
                                        if (tmp7 > 0)
                                        {
                                            return tmp7;
                                        }
                                        else
                                        {
                                            return ud(this, obj, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        
        [DebuggerStepThrough]
        public int CompareTo(object obj)
        {
            return this.CompareTo((BatchResult)obj);
        }
        
        [DebuggerStepThrough]
        public int CompareTo(object obj, IComparer comp)
        {
            // Comparer-aware twin with the same leading keys; ties go to ug with comp.
            var obj2 = (BatchResult)obj;

            if (this != null)
            {
                if (obj2 != null)
                {
                    int tmp1;
                    int tmp2 = this.cols;
                    int tmp3 = obj2.cols;
                    tmp1 = (((tmp2) > (tmp3)) ? 1 : 0) - (((tmp2) < (tmp3)) ? 1 : 0);

                    if (tmp1 < 0)
                    {
                        return tmp1;
                    }
                    else
                    {
                        if (tmp1 > 0)
                        {
                            return tmp1;
                        }
                        else
                        {
                            int tmp4;
                            int tmp5 = this.rows;
                            int tmp6 = obj2.rows;
                            tmp4 = (((tmp5) > (tmp6)) ? 1 : 0) - (((tmp5) < (tmp6)) ? 1 : 0);

                            if (tmp4 < 0)
                            {
                                return tmp4;
                            }
                            else
                            {
                                if (tmp4 > 0)
                                {
                                    return tmp4;
                                }
                                else
                                {
                                    int tmp7;
                                    int tmp8 = this.count;
                                    int tmp9 = obj2.count;
                                    tmp7 = (((tmp8) > (tmp9)) ? 1 : 0) - (((tmp8) < (tmp9)) ? 1 : 0);

                                    if (tmp7 < 0)
                                    {
                                        return tmp7;
                                    }
                                    else
                                    {
                                        if (tmp7 > 0)
                                        {
                                            return tmp7;
                                        }
                                        else
                                        {
                                            return ug(comp, this, obj2, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj2 != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Delegates to HashBatchResult.
            return this != null ? HashBatchResult(comp, this, null) : 0;
        }
        
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Checks cols, rows and count, then passes the rest to ui with comp.
        /// </summary>
        public bool Equals(BatchResult obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (cols == obj.cols)
                    {
                        if (rows == obj.rows)
                        {
                            if (count == obj.count) return ui(this, obj, comp, null);
                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            if (obj != null)
            {
                return false;
            }

            return true;
        }  
        
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var obj2 = this;
            var obj3 = obj as BatchResult;

            if (obj3 != null)
            {
                return obj2.Equals(obj3, comp);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Checks cols and rows, then defers to uk.
        /// </summary>
        public bool Equals(BatchResult obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (cols == obj.cols)
                    {
                        if (rows == obj.rows) return uk(this, obj, null);
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        
        public sealed override bool Equals(object obj)
        {
            var obj2 = obj as BatchResult;

            // Null or any non-BatchResult argument gives false.
            return obj2 != null ? this.Equals(obj2) : false;
        }
    }

    /// <summary>
    /// Result of compareBatches: how one batch differs from a reference batch.
    /// </summary>
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BatchComparison : IEquatable<BatchComparison>, IStructuralEquatable, IComparable<BatchComparison>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Batch consensusHighFreq divided by the reference's; 1.0 when the reference value is near
        /// zero.
        /// </summary>
        internal double highFreqRatio;
        
        /// <summary>
        /// The same ratio for medianLowFreqRms.
        /// </summary>
        internal double medianLowFreqRatio;
        
        /// <summary>
        /// RMS of the per-cell log-shape differences.
        /// </summary>
        internal double gridDeltaRms;
        
        /// <summary>
        /// Largest absolute per-cell difference and its row-major cell index; -1 when every
        /// difference is zero.
        /// </summary>
        internal double gridDeltaMax;
        
        internal int gridDeltaMaxCell;
        
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public double HighFreqRatio
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return highFreqRatio; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public double MedianLowFreqRatio
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return medianLowFreqRatio; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public double GridDeltaRms
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return gridDeltaRms; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double GridDeltaMax
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return gridDeltaMax; }
        }     
        
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int GridDeltaMaxCell
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            { return gridDeltaMaxCell; }
        }
        
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BatchComparison))]
        public BatchComparison(double highFreqRatio, double medianLowFreqRatio, double gridDeltaRms, double gridDeltaMax, int gridDeltaMaxCell)
        {
            this.highFreqRatio = highFreqRatio;
            this.medianLowFreqRatio = medianLowFreqRatio;
            this.gridDeltaRms = gridDeltaRms;
            this.gridDeltaMax = gridDeltaMax;
            this.gridDeltaMaxCell = gridDeltaMaxCell;
        }
        
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BatchComparison, string>>(new PrintfFormat<FSharpFunc<BatchComparison, string>, Unit, string, string, BatchComparison>("%+A")).Invoke(this);
        }
        
        [DebuggerStepThrough]
        public int CompareTo(BatchComparison obj)
        {
            if (this != null)
            {
                // For a non-null instance the result comes from um.
                return um(this, obj, null);
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        [DebuggerStepThrough]
        public int CompareTo(object obj)
        {
            return this.CompareTo((BatchComparison)obj);
        }
        
        [DebuggerStepThrough]
        public int CompareTo(object obj, IComparer comp)
        {
            var obj2 = (BatchComparison)obj;

            if (this != null)
            {
                // Passes the comparer and both the raw and cast argument to uo.
                return uo(comp, this, obj, obj2, null);
            }
            else
            {
                if (obj2 != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Hashes the fields in reverse declaration order with the same mixing step as the other
        /// records.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                num = -1640531527 + (gridDeltaMaxCell + ((num << 6) + (num >> 2)));
                num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, gridDeltaMax) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, gridDeltaRms) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, medianLowFreqRatio) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic<double>(comp, highFreqRatio) + ((num << 6) + (num >> 2)));
                return num;
            }
            else
            {
                return 0;
            }
        }   
        
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        
        /// <summary>
        /// Exact == on every field, so a NaN ratio never equals another NaN in this overload.
        /// </summary>
        public bool Equals(BatchComparison obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (highFreqRatio == obj.highFreqRatio)
                    {
                        if (medianLowFreqRatio == obj.medianLowFreqRatio)
                        {
                            if (gridDeltaRms == obj.gridDeltaRms)
                            {
                                if (gridDeltaMax == obj.gridDeltaMax)
                                {
                                    return gridDeltaMaxCell == obj.gridDeltaMaxCell;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (obj != null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var obj2 = this;
            var obj3 = obj as BatchComparison;

            if (obj3 != null)
            {
                return obj2.Equals(obj3, comp);
            }
            else
            {
                return false;
            }
        }
        
        public bool Equals(BatchComparison obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Non-null pairs are compared by up.
                    return up(this, obj, null);
                }

                return false;
            }

            if (obj != null)
            {
                return false;
            }

            return true;
        }
        
        public sealed override bool Equals(object obj)
        {
            // Null or a non-BatchComparison argument gives false.
            var obj2 = obj as BatchComparison;

            if (obj2 != null)
            {
                return this.Equals(obj2);
            }
            
            return false;
        }
    }
}
