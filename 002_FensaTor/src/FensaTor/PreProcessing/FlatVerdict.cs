/*
 * Folds the per-batch surface-consistency results of one night of flat frames into a single
 * verdict, and separately works out dew for one filter's batches. BuildNightVerdict walks the
 * batches in order. It gathers flagged frame ids from rogueIds and from batches for which isDew
 * holds or whose median low-frequency RMS is high, then picks one kind by fixed precedence and
 * writes its explanation. dewCorroboration, built on FocuserTempMedian and median, backs a dew
 * call with a focuser-temperature drop against the batch just before it. filterDew makes the same
 * in-order pass to list dewed and later-batch frame ids. The record and union types carry inputs
 * and results with structural equality, ordering and hashing, and the small function classes are
 * selectors, filters and curried formatters for the F# array and printf calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

/// <summary>
/// Per-night verdicts over flat batches: each night is folded into one verdict
/// (clean, rogue, cloud, dew or boundary) with its flagged frames and a
/// plain-English explanation.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class FlatVerdict
{
    /// <summary>
    /// Declared as a literal constant, so code that references it embeds the value at build time; a
    /// change here only reaches code rebuilt against this module.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string VerdictVersion = "1";

    /// <summary>
    /// Maps a kind to a lowercase name by its tag: 1 gives rogue, 2 cloud, 3 dew and 4 boundary.
    /// Tag 0 and any other tag take the default arm and read "clean".
    /// </summary>
    public static string kindString(FlatVerdictKind k)
    {
        switch (k.Tag)
        {
            case 1:
                return "rogue";
            case 2:
                return "cloud";
            case 3:
                return "dew";
            case 4:
                return "boundary";
            // The default arm is also how Clean gets its name, so a new case added without its own
            // arm would print as "clean" too.
            default:
                return "clean";
        }
    }

    /// <summary>Median of the finite values; None when there are none.</summary>
    internal static FSharpOption<double> median(double[] xs)
    {
        // Filter first drops NaN and both infinities through FiniteValueTest, and Sort then
        // returns a new sorted array, so the caller's xs keeps its original order and contents.
        double[] array = ArrayModule.Sort<double>(ArrayModule.Filter<double>(FiniteValueTest.Instance, xs));
        // An empty input, or one with no finite values at all, yields None, which in F# is
        // represented by null.
        if (array.Length == 0) { return null; }
        // For an odd count num is the middle index; for an even count it is the upper of the two
        // middle indices. Example: [3, NaN, 1, 2, 10] filters to [3, 1, 2, 10], sorts to [1, 2, 3,
        // 10], num is 2 and the median is (2 + 3) / 2 = 2.5; [5, 1, 9] sorts to [1, 5, 9] and
        // gives 5.
        int num = array.Length / 2;
        double value = array.Length % 2 == 1
            ? array[num]
            : (array[num - 1] + array[num]) / 2.0;
        return FSharpOption<double>.Some(value);
    }

    /// <summary>
    /// The batch focuser-temperature median (missing or non-finite values count
    /// as nothing).
    /// </summary>
    internal static FSharpOption<double> FocuserTempMedian(SubBatchInput sb)
    {
        // Choose keeps the temperature of every frame whose FocuserTemp is Some, operator-rejected
        // frames included, and median then discards non-finite readings. Example: Some 8.0, None,
        // Some 9.0 and Some NaN leave [8.0, 9.0] and a median of 8.5; a batch with no temperatures
        // at all gives None.
        return median(ArrayModule.Choose<FlatFrameContext, double>(FocuserTempSelector.Instance, sb.frameContexts));
    }

    /// <summary>Coherence (≥ 5 samples): mean |Δ| between neighbours below 0.6 of the standard deviation.</summary>
    internal static bool isCoherentSweep(SubBatchInput sb)
    {
        double[] array;
        // The values come from the batch result's frames, not from Contexts, so every frame counts
        // in result order, rejected ones included.
        SurfaceConsistency.FrameResult[] frames = sb.Result.frames;
        if (frames is null)
        {
            throw new ArgumentNullException("array");
        }
        else
        {
            // Copies each frame's lowFreqRms into a parallel array in frame order; order matters
            // because the coherence test works on differences between neighbours.
            double[] array2 = new double[frames.Length];
            int i = 0;
            for (; i < array2.Length; i++)
            {
                array2[i] = frames[i].lowFreqRms;
            }
            array = array2;
        }
        double[] vals = array;
        // Fewer than five values can't show a sweep, so a short batch is never called coherent,
        // whatever its values.
        if (vals.Length < 5) { return false; }
        // The second argument is F# unit, which is passed as null.
        return IsSequenceCoherent(vals, null);
    }

    /// <summary>
    /// Cooling corroboration for a dew call: the previous batch's focuser
    /// temperature exceeds this batch's by at least 3°. Near zenith when this
    /// batch's median airmass is at most 1.3. None unless corroborated.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpOption<DewCorr> dewCorroboration(SubBatchInput morning, FSharpOption<SubBatchInput> evening)
    {
        // Without a preceding batch there is nothing to compare against, so a first batch is never
        // corroborated.
        if (evening == null)
        {
            return null;
        }
        FSharpOption<SubBatchInput> fSharpOption = evening;
        SubBatchInput value = fSharpOption.Value;
        // Each median uses every frame of its batch with a finite focuser temperature; if either
        // batch has none, both nested checks fail and the method reaches the final None.
        FSharpOption<double> fSharpOption2 = FocuserTempMedian(morning);
        FSharpOption<double> fSharpOption3 = FocuserTempMedian(value);
        if (fSharpOption2 != null)
        {
            FSharpOption<double> fSharpOption4 = fSharpOption2;
            if (fSharpOption3 != null)
            {
                FSharpOption<double> fSharpOption5 = fSharpOption3;
                double value2 = fSharpOption4.Value;
                double value3 = fSharpOption5.Value;
                // The drop is previous minus current, so a tube that warmed gives a negative drop
                // and fails. Example: an evening median of 12.4° against a morning median of 8.9°
                // gives 3.5 and passes; 11.8° against 8.9° gives 2.9 and returns None.
                double num = value3 - value2;
                if (num < 3.0)
                {
                    return null;
                }
                // Airmass is read from the morning batch only. A morning batch with no finite
                // airmass still corroborates, with the near-zenith flag false.
                double[] source = ArrayModule.Choose<FlatFrameContext, double>(AirmassSelector.Instance, morning.frameContexts);
                FSharpOption<double> fSharpOption6 = median(source);
                double item = num;
                bool item2;
                if (fSharpOption6 is not null)
                {
                    FSharpOption<double> fSharpOption7 = fSharpOption6;
                    // Example: morning airmasses 1.1, 1.25 and 1.6 give a median of 1.25, so the
                    // flag is true; a median of 1.31 leaves it false.
                    item2 = fSharpOption7.Value <= 1.3;
                }
                else
                {
                    item2 = false;
                }
                // The stored drop is unrounded; the text builders round it to whole degrees when
                // they print it.
                return FSharpOption<DewCorr>.Some(new DewCorr(item, item2));
            }
        }
        return null;
    }

    /// <summary>
    /// Frames convicted on this batch (operator-rejected frames excluded), plus
    /// the change-point frame when the change is strong enough.
    /// </summary>
    public static string[] rogueIds(SubBatchInput sb)
    {
        // Frames and contexts are read by the same index, so Contexts must be at least as long as
        // the frames array and line up with it frame for frame, or the rejection check reads the
        // wrong frame or throws IndexOutOfRangeException.
        SurfaceConsistency.FrameResult[] frames = sb.Result.frames;
        FlatFrameContext[] contexts = sb.Contexts;
        // Both collections are handed to sa with each candidate id, and the result is read back
        // from list.
        HashSet<string> hashSet = new HashSet<string>();
        List<string> list = new List<string>();
        int i = 0;
        SurfaceConsistency.FrameResult frameResult;
        for (; i < frames.Length; i++)
        {
            frameResult = frames[i];
            // A frame is convicted outright only when its spike score is above 4 and its
            // low-frequency RMS is above 0.0005, so a strong spike on a frame with almost no
            // low-frequency structure is passed over. Rejected frames are never convicted.
            if (!contexts[i].IsRejected && frameResult.spikeZ > 4.0 && frameResult.lowFreqRms > 0.0005)
            {
                sa(hashSet, list, frameResult.id);
            }
        }
        // i is reused for the change-point index; the range check turns any negative or too-large
        // value into no change point.
        i = sb.Result.changePointOrder;
        if (i >= 0 && i < frames.Length)
        {
            frameResult = frames[i];
            // The change-point frame gets a laxer spike threshold, above 2 rather than 4, but only
            // when the batch's change-point strength is above 3. Example: a frame with spikeZ 3.1
            // and lowFreqRms 0.001 is passed over by the loop, yet is added here when it is the
            // change point and the strength is 3.5.
            if (!contexts[i].IsRejected && sb.Result.changePointStrength > 3.0 && frameResult.spikeZ > 2.0 && frameResult.lowFreqRms > 0.0005)
            {
                sa(hashSet, list, frameResult.id);
            }
        }
        // ToArray copies, so the caller gets an array independent of the working list.
        return list.ToArray();
    }

    /// <summary>
    /// Builds the short dew text for one batch. The HF percentage comes from the comparison with
    /// the previous batch; with a corroboration the text gives the rounded temperature drop and,
    /// when flagged, near zenith, otherwise it uses the softer/noisier wording.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static string dewDetail(SubBatchInput sb, FSharpOption<DewCorr> corr)
    {
        FSharpOption<SurfaceConsistency.BatchComparison> vsPrev = sb.VsPrev;
        double a;
        if (vsPrev is not null)
        {
            FSharpOption<SurfaceConsistency.BatchComparison> fSharpOption = vsPrev;
            a = fSharpOption.Value.highFreqRatio;
        }
        else
        {
            // With no previous-batch comparison the ratio defaults to 1.0, which prints as 100%.
            a = 1.0;
        }
        // Rounds half up to a whole percent by adding 0.5 and flooring. Example: a ratio of 0.874
        // gives 87.4 + 0.5 = 87.9, floored to 87%; 0.876 gives 88%.
        double d = a * 100.0;
        int num = (int)Math.Floor(d + 0.5);
        if (corr != null)
        {
            FSharpOption<DewCorr> fSharpOption2 = corr;
            DewCorr value = fSharpOption2.Value;
            // PrintFormatToStringThen yields a curried function int, then string, then int,
            // filling the %d, %s and %d holes in that order.
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>(
                new PrintfFormat<FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<int, string, int>>("Dew — tube cooled %d°%s (HF %d%%)"));
            // Wrapping the formatter lets InvokeFast pass all three arguments in one call instead
            // of applying them one at a time.
            IntToStringToIntWrapper handler = new IntToStringToIntWrapper(format);
            // Example: a drop of 3.5 becomes floor(4.0) = 4, and with the near-zenith flag and 88%
            // the text reads "Dew — tube cooled 4°, near zenith (HF 88%)".
            int drop = (int)Math.Floor(value.dropValue + 0.5);
            string zenith = value.nearZenithFlag ? ", near zenith" : "";
            return FSharpFunc<int, string>.InvokeFast<int, string>(handler, drop, zenith, num);
        }
        // Without a corroboration only the HF percentage is filled in.
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Softer / noisier than the previous batch — possible dew or haze (HF %d%%)")
        ).Invoke(num);
    }

    /// <summary>
    /// Dew resolution for one filter: whether any batch was dewed, whether a dew
    /// call was corroborated, the dewed frame ids and the frame ids of all
    /// batches after the first.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FilterDew filterDew(FSharpOption<string> filter, SubBatchInput[] subBatches)
    {
        // Two set and list pairs keep ids unique while keeping first-seen order: hashSet with list
        // for dewed frames, hashSet2 with list2 for the frames of every batch after the first.
        HashSet<string> hashSet = new HashSet<string>();
        List<string> list = new List<string>();
        HashSet<string> hashSet2 = new HashSet<string>();
        List<string> list2 = new List<string>();
        // flag records that any batch was dewed, flag2 that at least one dewed batch was
        // corroborated; neither is ever reset once set.
        bool flag = false;
        bool flag2 = false;
        int i = 0;
        for (; i < subBatches.Length; i++)
        {
            SubBatchInput subBatchInput = subBatches[i];
            FlatFrameContext[] contexts;
            int j;
            FlatFrameContext x;
            // Batch 0 is skipped here, so its frames never reach the morning list. Example: with
            // three batches the morning ids are the non-rejected ids of batches 1 and 2.
            if (i >= 1)
            {
                contexts = subBatchInput.Contexts;
                if (contexts is null)
                {
                    throw new ArgumentNullException("array");
                }
                for (j = 0; j < contexts.Length; j++)
                {
                    x = contexts[j];
                    // HashSet.Add returns false for an id already seen, so an id that appears in
                    // two batches is listed once, at its first position; rejected frames are never
                    // listed.
                    if (!x.IsRejected && hashSet2.Add(x.Id))
                    {
                        list2.Add(x.Id);
                    }
                }
            }
            // The dew test is made for every batch, including the first, and does not depend on
            // the morning step above.
            if (isDew(subBatchInput))
            {
                flag = true;
                FSharpOption<SubBatchInput> prev;
                // The batch before a dewed one serves as its evening; a dewed first batch gets
                // None and so can never set flag2.
                if (i - 1 >= 0)
                {
                    prev = FSharpOption<SubBatchInput>.Some(subBatches[i - 1]);
                }
                else
                {
                    prev = null;
                }
                FSharpOption<SubBatchInput> evening = prev;
                // One corroborated dewed batch is enough for the whole filter, and later
                // uncorroborated ones leave flag2 as it is.
                if (dewCorroboration(subBatchInput, evening) != null)
                {
                    flag2 = true;
                }
                contexts = subBatchInput.Contexts;
                if (contexts is null)
                {
                    throw new ArgumentNullException("array");
                }
                // Every non-rejected frame of a dewed batch is marked, not only the frames that
                // stand out. Example: if only batch 2 of three is dewed, the dewed ids are batch
                // 2's and the morning ids are those of batches 1 and 2.
                for (j = 0; j < contexts.Length; j++)
                {
                    x = contexts[j];
                    if (!x.IsRejected && hashSet.Add(x.Id))
                    {
                        list.Add(x.Id);
                    }
                }
            }
        }
        // The filter value is only carried into the result; every other field comes from the
        // batches alone.
        return new FilterDew(filter, flag, flag2, list.ToArray(), list2.ToArray());
    }

    /// <summary>
    /// Orders frame contexts field by field and stops at the first difference: ordinal id, then
    /// non-rejected before rejected, then focuser temperature, exposure time and airmass through F#
    /// generic comparison of the optional values.
    /// </summary>
    internal static int CompareFrameContexts(FlatFrameContext @this, FlatFrameContext obj, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.frameId, obj.frameId);
        if (num != 0)
        {
            return num;
        }
        // The difference of two bools as 0 or 1 gives -1, 0 or 1, so false sorts before true.
        num = (@this.rejectedFlag ? 1 : 0) - (obj.rejectedFlag ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        // GenericComparer is the default F# comparer; CompareFrameContextsWith runs the same chain
        // with a comparer passed in for the optional fields.
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.focuserTemperature, obj.focuserTemperature);
        if (num != 0)
        {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.exposureSeconds, obj.exposureSeconds);
        if (num != 0)
        {
            return num;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.airmassValue, obj.airmassValue);
    }

    /// <summary>
    /// Same ordering as CompareFrameContexts, except the three optional fields go through comp, the
    /// comparer handed to the structural CompareTo overload; id and rejection are compared the same
    /// way in both.
    /// </summary>
    internal static int CompareFrameContextsWith(IComparer comp, FlatFrameContext @this, FlatFrameContext objTemp, Unit unitVar)
    {
        int num = string.CompareOrdinal(@this.frameId, objTemp.frameId);
        if (num != 0)
        {
            return num;
        }
        num = (@this.rejectedFlag ? 1 : 0) - (objTemp.rejectedFlag ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.focuserTemperature, objTemp.focuserTemperature);
        if (num != 0)
        {
            return num;
        }
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.exposureSeconds, objTemp.exposureSeconds);
        if (num != 0)
        {
            return num;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.airmassValue, objTemp.airmassValue);
    }

    /// <summary>
    /// Orders night verdicts on every field after the kind, which CompareTo compares first: flagged
    /// ids, then ordinal detail text, then the boundary, corroborated and unstable flags, false
    /// before true.
    /// </summary>
    internal static int CompareNightVerdicts(NightVerdict @this, NightVerdict obj, Unit unitVar)
    {
        // The id arrays are compared structurally by F# generic comparison, not by reference.
        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.flaggedIdList, obj.flaggedIdList);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(@this.detailText, obj.detailText);
        if (num != 0)
        {
            return num;
        }
        num = (@this.isBoundary2 ? 1 : 0) - (obj.isBoundary2 ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        num = (@this.isCorroborated ? 1 : 0) - (obj.isCorroborated ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        return (@this.isUnstable ? 1 : 0) - (obj.isUnstable ? 1 : 0);
    }

    /// <summary>
    /// Same chain as CompareNightVerdicts, with comp used only for the flagged-id arrays; the text
    /// and flags are compared identically.
    /// </summary>
    internal static int CompareNightVerdictsWith(IComparer comp, NightVerdict @this, NightVerdict objTemp, Unit unitVar)
    {
        int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.flaggedIdList, objTemp.flaggedIdList);
        if (num != 0)
        {
            return num;
        }
        num = string.CompareOrdinal(@this.detailText, objTemp.detailText);
        if (num != 0)
        {
            return num;
        }
        num = (@this.isBoundary2 ? 1 : 0) - (objTemp.isBoundary2 ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        num = (@this.isCorroborated ? 1 : 0) - (objTemp.isCorroborated ? 1 : 0);
        if (num != 0)
        {
            return num;
        }
        return (@this.isUnstable ? 1 : 0) - (objTemp.isUnstable ? 1 : 0);
    }

    /// <summary>
    /// Compares the typical step between neighbours with the overall spread: the mean absolute
    /// difference over the n - 1 gaps, divided by the standard deviation. A slow drift has small
    /// steps against a wide spread and passes; values that jump back and forth step by about their
    /// whole spread and fail.
    /// </summary>
    internal static bool IsSequenceCoherent(double[] vals, Unit unitVar)
    {
        if (vals is null)
        {
            throw new ArgumentNullException("array");
        }
        double num = 0.0;
        int i = 0;
        for (; i < vals.Length; i++)
        {
            num += vals[i];
        }
        // Mean over all n values; num is then reused to hold the standard deviation.
        double num2 = num / vals.Length;
        double num3 = 0.0;
        for (i = 0; i < vals.Length; i++)
        {
            num3 += Math.Pow(vals[i] - num2, 2.0);
        }
        // Divides by n rather than n - 1, so this is the population standard deviation.
        num = Math.Sqrt(num3 / vals.Length);
        // Constant input has zero spread and is never coherent, which also keeps the ratio below
        // from dividing by zero; a single value stops here the same way.
        if (num <= 0.0)
        {
            return false;
        }
        num3 = 0.0;
        for (i = 1; i < vals.Length; i++)
        {
            num3 += Math.Abs(vals[i] - vals[i - 1]);
        }
        // Example: 1 through 10 have mean 5.5 and standard deviation √8.25 ≈ 2.87 with a mean step
        // of 1, a ratio of about 0.35, so coherent. 1 through 5 give 1 / √2 ≈ 0.71 and fail; 0, 1,
        // 0, 1, 0, 1 give 1 / 0.5 = 2 and fail.
        double num4 = num3 / (vals.Length - 1);
        return num4 / num < 0.6;
    }

    /// <summary>True when the spread of the values is below 4% of their positive median.</summary>
    internal static bool IsFlatRange(double[] exp, Unit unitVar)
    {
        // An empty array, or one with no finite values, gets None here and returns false before
        // exp[0] is read; a median of zero or below also returns false, which keeps the division
        // below positive.
        FSharpOption<double> center = median(exp);
        if (center != null && center.Value > 0.0)
        {
            double c = center.Value;
            // Finds the largest and then the smallest value in two passes, each starting from the
            // first element.
            double max = exp[0];
            int i = 1;
            for (; i < exp.Length; i++)
            {
                if (exp[i] > max)
                {
                    max = exp[i];
                }
            }
            double min = exp[0];
            for (i = 1; i < exp.Length; i++)
            {
                if (exp[i] < min)
                {
                    min = exp[i];
                }
            }
            // Example: [10, 10.2, 9.9] has median 10 and range 0.3, and 0.03 < 0.04 makes it flat;
            // [10, 10.5, 9.9] gives 0.6 / 10 = 0.06 and is not.
            return (max - min) / c < 0.04;
        }
        return false;
    }

    /// <summary>Night-level aggregation. Precedence boundary &gt; dew &gt; cloud &gt; rogue &gt; clean.</summary>
    internal static NightVerdict BuildNightVerdict(SubBatchInput[] subBatches, Unit unitVar)
    {
        // hashSet and list collect every flagged id of the night through sa. Ids are offered batch
        // by batch: the batch's rogue ids first, then its non-rejected frames if it is dewed or a
        // cloud candidate.
        HashSet<string> hashSet = new HashSet<string>();
        List<string> list = new List<string>();
        // flag marks a boundary anywhere in the night. fSharpOption holds the last dewed batch and
        // fSharpOption2 the batch before it, or None; fSharpOption3 holds the last cloud
        // candidate. A later batch overwrites an earlier one.
        bool flag = false;
        FSharpOption<SubBatchInput> fSharpOption = null;
        FSharpOption<SubBatchInput> fSharpOption2 = null;
        FSharpOption<SubBatchInput> fSharpOption3 = null;
        int i = 0;
        SubBatchInput subBatchInput;
        string[] array;
        int j;
        FlatFrameContext[] contexts;
        FlatFrameContext flatFrameContext;
        for (; i < subBatches.Length; i++)
        {
            subBatchInput = subBatches[i];
            // Rogue ids are taken from every batch whatever kind the night ends with, so a
            // boundary, dew or cloud verdict lists them as well.
            array = rogueIds(subBatchInput);
            if (array is null)
            {
                throw new ArgumentNullException("array");
            }
            for (j = 0; j < array.Length; j++)
            {
                sa(hashSet, list, array[j]);
            }
            // A boundary in any one batch decides the night, yet the loop goes on so ids from
            // later batches are still collected.
            if (isBoundary(subBatchInput))
            {
                flag = true;
            }
            // Dew and cloud exclude each other within a batch: the cloud threshold is tested only
            // when isDew is false.
            if (isDew(subBatchInput))
            {
                fSharpOption = FSharpOption<SubBatchInput>.Some(subBatchInput);
                FSharpOption<SubBatchInput> prev;
                if (i - 1 >= 0)
                {
                    prev = FSharpOption<SubBatchInput>.Some(subBatches[i - 1]);
                }
                else
                {
                    prev = null;
                }
                // Saving the previous batch here keeps it paired with this dewed batch;
                // corroboration runs once, after the loop, for the last dewed batch only.
                fSharpOption2 = prev;
                contexts = subBatchInput.Contexts;
                if (contexts is null)
                {
                    throw new ArgumentNullException("array");
                }
                // All non-rejected frames of a dewed batch are flagged, not only its rogue frames.
                for (j = 0; j < contexts.Length; j++)
                {
                    flatFrameContext = contexts[j];
                    if (!flatFrameContext.IsRejected)
                    {
                        sa(hashSet, list, flatFrameContext.Id);
                    }
                }
            }
            else if (subBatchInput.Result.medianLowFreqRms > 0.002)
            {
                // A median low-frequency RMS above 0.002 makes the batch a cloud candidate, and as
                // with dew all its non-rejected frames are flagged.
                fSharpOption3 = FSharpOption<SubBatchInput>.Some(subBatchInput);
                contexts = subBatchInput.Contexts;
                if (contexts is null)
                {
                    throw new ArgumentNullException("array");
                }
                for (j = 0; j < contexts.Length; j++)
                {
                    flatFrameContext = contexts[j];
                    if (!flatFrameContext.IsRejected)
                    {
                        sa(hashSet, list, flatFrameContext.Id);
                    }
                }
            }
        }

        FSharpOption<DewCorr> fSharpOption5;
        // Corroboration is worked out for the last dewed batch against the batch before it;
        // earlier dewed batches have no say in it.
        FSharpOption<SubBatchInput> fSharpOption4 = fSharpOption;
        FSharpOption<DewCorr> dewCorr;
        if (fSharpOption4 != null)
        {
            FSharpOption<SubBatchInput> fSharpOption6 = fSharpOption4;
            dewCorr = dewCorroboration(fSharpOption6.Value, fSharpOption2);
        }
        else
        {
            dewCorr = null;
        }
        fSharpOption5 = dewCorr;
        // One id array is shared by whichever verdict is returned below.
        array = list.ToArray();
        // Boundary outranks dew, and its flags are fixed, so a corroborated dew in the same night
        // is not reported as corroborated.
        if (flag)
        {
            return new NightVerdict(FlatVerdictKind.Boundary, array,
                "A localized, persistent change vs the previous night — a new dust mote or optical-train shift.",
                boundary: true, corroborated: false, unstable: false);
        }
        if (fSharpOption != null)
        {
            FlatVerdictKind kind = FlatVerdictKind.Dew;
            string[] flaggedIds = array;
            string detail;
            if (fSharpOption5 != null)
            {
                FSharpOption<DewCorr> fSharpOption7 = fSharpOption5;
                DewCorr value = fSharpOption7.Value;
                // A two-hole format, int then string, wrapped so that InvokeFast passes both
                // arguments in one call.
                FSharpFunc<int, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("Dew — the tube cooled %d° overnight%s, and the batch softened. Likely dew or haze on the optics."));
                IntToStringToStringWrapper handler = new IntToStringToStringWrapper(format);
                // Example: a drop of 3.4 gives floor(3.9) = 3 and, with the flag set, the text
                // reads "Dew — the tube cooled 3° overnight near the zenith, and the batch
                // softened. Likely dew or haze on the optics."
                int drop = (int)Math.Floor(value.dropValue + 0.5);
                string zenith = value.nearZenithFlag ? " near the zenith" : "";
                detail = FSharpFunc<int, string>.InvokeFast<string>(handler, drop, zenith);
            }
            else
            {
                detail = "Softer / noisier than the previous batch — possible dew or haze (temperature unconfirmed).";
            }
            // Corroborated is true exactly when the corroboration above came back as Some.
            return new NightVerdict(kind, flaggedIds, detail, boundary: false, fSharpOption5 != null, unstable: false);
        }
        if (fSharpOption3 != null)
        {
            // Only the last cloud candidate is examined for a sweep.
            subBatchInput = fSharpOption3.Value;
            // A sweep needs at least five frames whose low-frequency RMS moves coherently and
            // isPanel false; anything else is reported as an unstable panel, so unstable is always
            // the opposite of swept.
            bool swept = isCoherentSweep(subBatchInput) && !isPanel(subBatchInput);
            return new NightVerdict(FlatVerdictKind.Cloud, array,
                swept ? "A gradient swept across the batch — a passing cloud or veil." : "Most frames disagree with the batch — an unstable panel.",
                boundary: false, corroborated: false, unstable: !swept);
        }
        // Reached only with no boundary, dew or cloud, so every id here came from rogueIds.
        if (array.Length > 0)
        {
            // The count in the text is the number of flagged ids; three ids read "3 frame(s)
            // deviate from the batch (flicker / cloud / transient)."
            return new NightVerdict(FlatVerdictKind.Rogue, array,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                    new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d frame(s) deviate from the batch (flicker / cloud / transient).")
                ).Invoke(array.Length),
                boundary: false, corroborated: false, unstable: false);
        }
        // Clean always carries an empty array, never null, so callers can read FlaggedIds.Length
        // without a null check.
        return new NightVerdict(FlatVerdictKind.Clean, Array.Empty<string>(),
            "Consistent with its siblings.", boundary: false, corroborated: false, unstable: false);
    }

    /// Verdict kinds.
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class FlatVerdictKind : IEquatable<FlatVerdictKind>, IStructuralEquatable, IComparable<FlatVerdictKind>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The tag alone identifies the case, 0 Clean, 1 Rogue, 2 Cloud, 3 Dew and 4 Boundary, and
        /// equality, hashing and ordering all use it and nothing else.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Each case has one shared instance, so the static properties always return the same
        /// object for a case; equality still holds for separate instances with the same tag.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FlatVerdictKind _unique_Clean = new FlatVerdictKind(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FlatVerdictKind _unique_Rogue = new FlatVerdictKind(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FlatVerdictKind _unique_Cloud = new FlatVerdictKind(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FlatVerdictKind _unique_Dew = new FlatVerdictKind(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FlatVerdictKind _unique_Boundary = new FlatVerdictKind(4);

        /// <summary>
        /// The constructor is internal, so code outside the assembly gets kinds only through the
        /// five static properties.
        /// </summary>
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FlatVerdictKind))]
        internal FlatVerdictKind(int _tag)
        {
            this._tag = _tag;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static FlatVerdictKind Clean => _unique_Clean;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsClean
        {
            [DebuggerNonUserCode]
            get => _tag == 0;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static FlatVerdictKind Rogue => _unique_Rogue;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRogue
        {
            [DebuggerNonUserCode]
            get => _tag == 1;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static FlatVerdictKind Cloud => _unique_Cloud;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsCloud
        {
            [DebuggerNonUserCode]
            get => _tag == 2;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static FlatVerdictKind Dew => _unique_Dew;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsDew
        {
            [DebuggerNonUserCode]
            get => _tag == 3;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static FlatVerdictKind Boundary => _unique_Boundary;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBoundary
        {
            [DebuggerNonUserCode]
            get => _tag == 4;
        }

        /// <summary>
        /// Tag is what kindString switches on; its order matches BuildNightVerdict's precedence,
        /// with the highest tag winning.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get => _tag;
        }

        /// <summary>
        /// Debugger display text comes from F# %+0.8A structured formatting of the case.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FlatVerdictKind, string>>(
                new PrintfFormat<FSharpFunc<FlatVerdictKind, string>, Unit, string, string, string>("%+0.8A")
            ).Invoke(this);
        }

        /// <summary>
        /// %+A prints the case by its name in F# structured format.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FlatVerdictKind, string>>(
                new PrintfFormat<FSharpFunc<FlatVerdictKind, string>, Unit, string, string, FlatVerdictKind>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Orders by tag, so Clean &lt; Rogue &lt; Cloud &lt; Dew &lt; Boundary, and any kind sorts
        /// after null.
        /// </summary>
        public int CompareTo(FlatVerdictKind obj)
        {
            return ReferenceEquals(this, obj)
                ? 0
                : ReferenceEquals(obj, null)
                    ? 1
                    : _tag == obj._tag
                        ? 0
                        : _tag < obj._tag ? -1 : 1;
        }

        /// <summary>
        /// An argument of another type throws InvalidCastException from the cast; null casts
        /// through and compares as 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((FlatVerdictKind)obj);
        }

        /// <summary>
        /// The result doesn't depend on comp, since the tags are compared directly.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            FlatVerdictKind obj2 = (FlatVerdictKind)obj;
            return ReferenceEquals(this, obj2)
                ? 0
                : ReferenceEquals(obj2, null)
                    ? 1
                    : _tag == obj2._tag
                        ? 0
                        : _tag < obj2._tag ? -1 : 1;
        }

        /// <summary>
        /// The hash is the tag itself, 0 to 4, which agrees with equality by tag.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return _tag;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two kinds are equal when their tags match, even as different instances; null is never
        /// equal.
        /// </summary>
        public bool Equals(FlatVerdictKind obj, IEqualityComparer comp)
        {
            return !ReferenceEquals(obj, null) && _tag == obj._tag;
        }

        /// <summary>
        /// Any object that isn't a FlatVerdictKind, null included, is unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is FlatVerdictKind other && Equals(other, comp);
        }

        public bool Equals(FlatVerdictKind obj)
        {
            return !ReferenceEquals(obj, null) && _tag == obj._tag;
        }

        public sealed override bool Equals(object obj)
        {
            return obj is FlatVerdictKind other && Equals(other);
        }
    }

    /// <summary>A frame's context: id, operator rejection, and optional focuser temperature, exposure time and airmass.</summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class FlatFrameContext : IEquatable<FlatFrameContext>, IStructuralEquatable, IComparable<FlatFrameContext>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The frame id is compared ordinally and may be null, which hashes as 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string frameId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool rejectedFlag;

        /// <summary>
        /// The three measurements are None when absent; the medians here skip None and non-finite
        /// values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> focuserTemperature;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> exposureSeconds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> airmassValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get => frameId;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool IsRejected
        {
            [DebuggerNonUserCode]
            get => rejectedFlag;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<double> FocuserTemp
        {
            [DebuggerNonUserCode]
            get => focuserTemperature;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<double> ExposureTime
        {
            [DebuggerNonUserCode]
            get => exposureSeconds;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpOption<double> Airmass
        {
            [DebuggerNonUserCode]
            get => airmassValue;
        }

        /// <summary>
        /// Stores the values as given, with no checks; within a batch the contexts must follow the
        /// result's frame order, because rogueIds pairs them by index.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FlatFrameContext))]
        public FlatFrameContext(string id, bool isRejected, FSharpOption<double> focuserTemp, FSharpOption<double> exposureTime, FSharpOption<double> airmass)
        {
            frameId = id;
            rejectedFlag = isRejected;
            focuserTemperature = focuserTemp;
            exposureSeconds = exposureTime;
            airmassValue = airmass;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FlatFrameContext, string>>(
                new PrintfFormat<FSharpFunc<FlatFrameContext, string>, Unit, string, string, FlatFrameContext>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Any instance compares as 1 against null, so null sorts first.
        /// </summary>
        public int CompareTo(FlatFrameContext obj)
        {
            return ReferenceEquals(obj, null)
                ? 1
                : CompareFrameContexts(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((FlatFrameContext)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            FlatFrameContext that = (FlatFrameContext)obj;
            return ReferenceEquals(that, null)
                ? 1
                : CompareFrameContextsWith(comp, this, that, null);
        }

        /// <summary>
        /// Folds the five fields into one value, last field first, each step adding the field's
        /// hash to a shifted mix of the running value; these are the same fields Equals compares,
        /// so equal contexts hash equally.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, airmassValue) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, exposureSeconds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, focuserTemperature) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((rejectedFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((frameId is null ? 0 : frameId.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer overload sends the optional fields through comp, while id and rejection use
        /// string and bool equality directly.
        /// </summary>
        public bool Equals(FlatFrameContext obj, IEqualityComparer comp)
        {
            return !ReferenceEquals(obj, null) && string.Equals(frameId, obj.frameId) && rejectedFlag == obj.rejectedFlag
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, focuserTemperature, obj.focuserTemperature)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, exposureSeconds, obj.exposureSeconds)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, airmassValue, obj.airmassValue);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is FlatFrameContext other && Equals(other, comp);
        }

        /// <summary>
        /// Uses F# equivalence-relation equality for the optional fields, under which a NaN reading
        /// is equal to itself.
        /// </summary>
        public bool Equals(FlatFrameContext obj)
        {
            return !ReferenceEquals(obj, null) && string.Equals(frameId, obj.frameId) && rejectedFlag == obj.rejectedFlag && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(focuserTemperature, obj.focuserTemperature) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(exposureSeconds, obj.exposureSeconds) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(airmassValue, obj.airmassValue);
        }

        public sealed override bool Equals(object obj)
        {
            return obj is FlatFrameContext other && Equals(other);
        }
    }

    /// <summary>
    /// One batch of the night: its consistency result, its comparisons with the
    /// previous and the reference batch, and its per-frame contexts.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SubBatchInput : IEquatable<SubBatchInput>, IStructuralEquatable, IComparable<SubBatchInput>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The consistency result supplies the per-frame scores, the change point and the median
        /// low-frequency RMS read by the verdict code.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SurfaceConsistency.BatchResult batchResult;

        /// <summary>
        /// VsPrev feeds the HF percentage in dewDetail, where None reads as 100%.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<SurfaceConsistency.BatchComparison> prevComparison;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<SurfaceConsistency.BatchComparison> refComparison;

        /// <summary>
        /// One context per frame, matched to Result.frames by position.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FlatFrameContext[] frameContexts;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public SurfaceConsistency.BatchResult Result
        {
            [DebuggerNonUserCode]
            get => batchResult;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<SurfaceConsistency.BatchComparison> VsPrev
        {
            [DebuggerNonUserCode]
            get => prevComparison;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<SurfaceConsistency.BatchComparison> VsRef
        {
            [DebuggerNonUserCode]
            get => refComparison;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FlatFrameContext[] Contexts
        {
            [DebuggerNonUserCode]
            get => frameContexts;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SubBatchInput))]
        public SubBatchInput(SurfaceConsistency.BatchResult result, FSharpOption<SurfaceConsistency.BatchComparison> vsPrev, FSharpOption<SurfaceConsistency.BatchComparison> vsRef, FlatFrameContext[] contexts)
        {
            batchResult = result;
            prevComparison = vsPrev;
            refComparison = vsRef;
            frameContexts = contexts;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SubBatchInput, string>>(
                new PrintfFormat<FSharpFunc<SubBatchInput, string>, Unit, string, string, SubBatchInput>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Orders by result, then the previous and reference comparisons, then the contexts arrays,
        /// stopping at the first difference; null sorts first.
        /// </summary>
        public int CompareTo(SubBatchInput obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                int num = batchResult.CompareTo((object)obj.batchResult, LanguagePrimitives.GenericComparer);
                if (num != 0)
                {
                    return num;
                }
                if ((num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, prevComparison, obj.prevComparison)) != 0)
                {
                    return num;
                }
                if ((num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, refComparison, obj.refComparison)) != 0)
                {
                    return num;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, frameContexts, obj.frameContexts);
            }
            return 1;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((SubBatchInput)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SubBatchInput subBatchInput = (SubBatchInput)obj;
            if (!ReferenceEquals(subBatchInput, null))
            {
                int num = batchResult.CompareTo((object)subBatchInput.batchResult, comp);
                if (num != 0)
                {
                    return num;
                }
                if ((num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, prevComparison, subBatchInput.prevComparison)) != 0)
                {
                    return num;
                }
                if ((num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, refComparison, subBatchInput.refComparison)) != 0)
                {
                    return num;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, frameContexts, subBatchInput.frameContexts);
            }
            return 1;
        }

        /// <summary>
        /// Mixes the same four fields, contexts first and result last.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, frameContexts) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, refComparison) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, prevComparison) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (batchResult.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal when all four fields are structurally equal; the contexts arrays are compared
        /// element by element, not by reference.
        /// </summary>
        public bool Equals(SubBatchInput obj, IEqualityComparer comp)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return batchResult.Equals(obj.batchResult, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, prevComparison, obj.prevComparison)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, refComparison, obj.refComparison)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, frameContexts, obj.frameContexts);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is SubBatchInput other && Equals(other, comp);
        }

        public bool Equals(SubBatchInput obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return batchResult.Equals(obj.batchResult)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(prevComparison, obj.prevComparison)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(refComparison, obj.refComparison)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(frameContexts, obj.frameContexts);
        }

        public sealed override bool Equals(object obj)
        {
            return obj is SubBatchInput other && Equals(other);
        }
    }

    /// <summary>
    /// A verdict's kind plus a plain-English explanation.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class SubVerdict : IEquatable<SubVerdict>, IStructuralEquatable, IComparable<SubVerdict>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Kind and text only, with no frame ids or flags; NightVerdict carries those.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FlatVerdictKind verdictKind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string detailText;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FlatVerdictKind Kind
        {
            [DebuggerNonUserCode]
            get => verdictKind;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Detail
        {
            [DebuggerNonUserCode]
            get => detailText;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SubVerdict))]
        public SubVerdict(FlatVerdictKind kind, string detail)
        {
            verdictKind = kind;
            detailText = detail;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SubVerdict, string>>(
                new PrintfFormat<FSharpFunc<SubVerdict, string>, Unit, string, string, SubVerdict>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Orders by kind tag, then by ordinal detail text; null sorts first.
        /// </summary>
        public int CompareTo(SubVerdict obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return 1;
            }
            int num = verdictKind.CompareTo((object)obj.verdictKind, LanguagePrimitives.GenericComparer);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(detailText, obj.detailText);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((SubVerdict)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SubVerdict right = (SubVerdict)obj;
            if (ReferenceEquals(right, null))
            {
                return 1;
            }
            int num = verdictKind.CompareTo((object)right.verdictKind, comp);
            if (num != 0)
            {
                return num;
            }
            return string.CompareOrdinal(detailText, right.detailText);
        }

        /// <summary>
        /// Mixes the detail text and then the kind; a null detail counts as 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + ((detailText is null ? 0 : detailText.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (verdictKind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SubVerdict obj, IEqualityComparer comp)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return verdictKind.Equals(obj.verdictKind, comp) && string.Equals(detailText, obj.detailText);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is SubVerdict other && Equals(other, comp);
        }

        public bool Equals(SubVerdict obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return verdictKind.Equals(obj.verdictKind) && string.Equals(detailText, obj.detailText);
        }

        public sealed override bool Equals(object obj)
        {
            return obj is SubVerdict other && Equals(other);
        }
    }

    /// <summary>
    /// The night's folded verdict: its kind, the flagged frame ids, a
    /// plain-English explanation, and the boundary, corroborated and unstable flags.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class NightVerdict : IEquatable<NightVerdict>, IStructuralEquatable, IComparable<NightVerdict>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// These six fields back the public properties; BuildNightVerdict fills them all in its
        /// single constructor call per verdict.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FlatVerdictKind verdictKind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] flaggedIdList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string detailText;

        /// <summary>
        /// As built by BuildNightVerdict, isBoundary2 is true only for a Boundary verdict.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isBoundary2;

        /// <summary>
        /// As built by BuildNightVerdict, isCorroborated is true only for a dew verdict with a
        /// corroboration, and isUnstable only for a cloud verdict that wasn't a sweep.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isCorroborated;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isUnstable;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FlatVerdictKind Kind
        {
            [DebuggerNonUserCode]
            get => verdictKind;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string[] FlaggedIds
        {
            [DebuggerNonUserCode]
            get => flaggedIdList;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Detail
        {
            [DebuggerNonUserCode]
            get => detailText;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public bool Boundary
        {
            [DebuggerNonUserCode]
            get => isBoundary2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public bool Corroborated
        {
            [DebuggerNonUserCode]
            get => isCorroborated;
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public bool Unstable
        {
            [DebuggerNonUserCode]
            get => isUnstable;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NightVerdict))]
        public NightVerdict(FlatVerdictKind kind, string[] flaggedIds, string detail, bool boundary, bool corroborated, bool unstable)
        {
            verdictKind = kind;
            flaggedIdList = flaggedIds;
            detailText = detail;
            isBoundary2 = boundary;
            isCorroborated = corroborated;
            isUnstable = unstable;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NightVerdict, string>>(
                new PrintfFormat<FSharpFunc<NightVerdict, string>, Unit, string, string, NightVerdict>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// The kind decides first, by tag; ties go to CompareNightVerdicts. Null sorts first.
        /// </summary>
        public int CompareTo(NightVerdict obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                int num = verdictKind.CompareTo((object)obj.verdictKind, LanguagePrimitives.GenericComparer);
                if (num != 0)
                {
                    return num;
                }
                return CompareNightVerdicts(this, obj, null);
            }
            return 1;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((NightVerdict)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            NightVerdict nightVerdict = (NightVerdict)obj;
            if (!ReferenceEquals(nightVerdict, null))
            {
                int num = verdictKind.CompareTo((object)nightVerdict.verdictKind, comp);
                if (num != 0)
                {
                    return num;
                }
                return CompareNightVerdictsWith(comp, this, nightVerdict, null);
            }
            return 1;
        }

        /// <summary>
        /// Covers all six fields, starting from the flags and mixing the kind in last.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + ((isUnstable ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((isCorroborated ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((isBoundary2 ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((detailText is null ? 0 : detailText.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, flaggedIdList) + ((num << 6) + (num >> 2)));
            return -1640531527 + (verdictKind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Flagged ids compare structurally, so two verdicts with the same ids in the same order
        /// are equal even when they hold separate arrays.
        /// </summary>
        public bool Equals(NightVerdict obj, IEqualityComparer comp)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return verdictKind.Equals(obj.verdictKind, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, flaggedIdList, obj.flaggedIdList)
                && string.Equals(detailText, obj.detailText) && isBoundary2 == obj.isBoundary2
                && isCorroborated == obj.isCorroborated && isUnstable == obj.isUnstable;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is NightVerdict other && Equals(other, comp);
        }

        public bool Equals(NightVerdict obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            return verdictKind.Equals(obj.verdictKind)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(flaggedIdList, obj.flaggedIdList)
                && string.Equals(detailText, obj.detailText) && isBoundary2 == obj.isBoundary2
                && isCorroborated == obj.isCorroborated && isUnstable == obj.isUnstable;
        }

        public sealed override bool Equals(object obj)
        {
            return obj is NightVerdict other && Equals(other);
        }
    }

    /// <summary>
    /// Dew resolution for one filter: the filter, whether it dewed, whether the
    /// dew was corroborated, and the dewed and morning frame ids.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class FilterDew : IEquatable<FilterDew>, IStructuralEquatable, IComparable<FilterDew>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The optional filter name, passed through unchanged from filterDew's first argument.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> filterText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool wasDewed;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool wasCorroborated;

        /// <summary>
        /// dewedIds holds the non-rejected frames of dewed batches and morningIds those of every
        /// batch after the first, each without repeats and in first-seen order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] dewedIds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] morningIds;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpOption<string> Filter
        {
            [DebuggerNonUserCode]
            get => filterText;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool Dewed
        {
            [DebuggerNonUserCode]
            get => wasDewed;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool Corroborated
        {
            [DebuggerNonUserCode]
            get => wasCorroborated;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string[] DewedFrameIds
        {
            [DebuggerNonUserCode]
            get => dewedIds;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string[] MorningFrameIds
        {
            [DebuggerNonUserCode]
            get => morningIds;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FilterDew))]
        public FilterDew(FSharpOption<string> filter, bool dewed, bool corroborated, string[] dewedFrameIds, string[] morningFrameIds)
        {
            filterText = filter;
            wasDewed = dewed;
            wasCorroborated = corroborated;
            dewedIds = dewedFrameIds;
            morningIds = morningFrameIds;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FilterDew, string>>(
                new PrintfFormat<FSharpFunc<FilterDew, string>, Unit, string, string, FilterDew>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Null sorts first; otherwise the result of rt is returned.
        /// </summary>
        public int CompareTo(FilterDew obj)
        {
            return ReferenceEquals(obj, null)
                ? 1
                : rt(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((FilterDew)obj);
        }

        /// <summary>
        /// Null sorts first; otherwise the result of ru is returned, with comp passed on.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            FilterDew that = (FilterDew)obj;
            return ReferenceEquals(that, null)
                ? 1
                : ru(comp, this, that, null);
        }

        /// <summary>
        /// Mixes the five fields, morning ids first and the filter last, with the id arrays hashed
        /// by their contents.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, morningIds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dewedIds) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((wasCorroborated ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((wasDewed ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, filterText) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal when all five fields match, with the optional filter and both id arrays compared
        /// structurally.
        /// </summary>
        public bool Equals(FilterDew obj, IEqualityComparer comp)
        {
            return !ReferenceEquals(obj, null) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, filterText, obj.filterText) && wasDewed == obj.wasDewed && wasCorroborated == obj.wasCorroborated && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, dewedIds, obj.dewedIds) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, morningIds, obj.morningIds);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is FilterDew other && Equals(other, comp);
        }

        public bool Equals(FilterDew obj)
        {
            return !ReferenceEquals(obj, null) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(filterText, obj.filterText) && wasDewed == obj.wasDewed && wasCorroborated == obj.wasCorroborated && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dewedIds, obj.dewedIds) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(morningIds, obj.morningIds);
        }

        public sealed override bool Equals(object obj)
        {
            return obj is FilterDew other && Equals(other);
        }
    }

    /// <summary>A corroborated dew call: the temperature drop and whether the batch was near the zenith.</summary>
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    internal sealed class DewCorr : IEquatable<DewCorr>, IStructuralEquatable, IComparable<DewCorr>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// dropValue is the previous batch's focuser-temperature median minus this one's; when
        /// built by dewCorroboration it is always at least 3.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double dropValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool nearZenithFlag;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        internal double Drop
        {
            [DebuggerNonUserCode]
            get => dropValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        internal bool NearZenith
        {
            [DebuggerNonUserCode]
            get => nearZenithFlag;
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DewCorr))]
        internal DewCorr(double drop, bool nearZenith)
        {
            dropValue = drop;
            nearZenithFlag = nearZenith;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DewCorr, string>>(
                new PrintfFormat<FSharpFunc<DewCorr, string>, Unit, string, string, DewCorr>("%+A")
            ).Invoke(this);
        }

        public int CompareTo(DewCorr obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                return CompareWith(obj, LanguagePrimitives.GenericComparer);
            }
            return 1;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((DewCorr)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            DewCorr dewCorr = (DewCorr)obj;
            if (!ReferenceEquals(dewCorr, null))
            {
                return CompareWith(dewCorr, comp);
            }
            return 1;
        }

        /// <summary>
        /// Compares drops with the ordinary operators; only when all three tests fail, which
        /// happens when a NaN is involved, does it fall back to generic comparison. A tie goes to
        /// the flag, false first.
        /// </summary>
        private int CompareWith(DewCorr obj, IComparer comp)
        {
            double left = dropValue;
            double right = obj.dropValue;
            int num;
            if (left < right)
            {
                num = -1;
            }
            else if (left > right)
            {
                num = 1;
            }
            else if (left == right)
            {
                num = 0;
            }
            else
            {
                num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            }
            if (num != 0)
            {
                return num;
            }
            return (nearZenithFlag ? 1 : 0) - (obj.nearZenithFlag ? 1 : 0);
        }

        /// <summary>
        /// Mixes the flag first and the drop last.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int num = 0;
            num = -1640531527 + ((nearZenithFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dropValue) + ((num << 6) + (num >> 2)));
            return num;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Uses ==, so under this overload a NaN drop is never equal to itself.
        /// </summary>
        internal bool Equals(DewCorr obj, IEqualityComparer comp)
        {
            if (!ReferenceEquals(obj, null) && dropValue == obj.dropValue)
            {
                return nearZenithFlag == obj.nearZenithFlag;
            }
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is DewCorr other && Equals(other, comp);
        }

        /// <summary>
        /// Unlike the comparer overload, a NaN drop matches a NaN drop here, so two NaN records
        /// with the same flag are equal.
        /// </summary>
        public bool Equals(DewCorr obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            double left = dropValue;
            double right = obj.dropValue;
            bool same = left == right || (double.IsNaN(left) && double.IsNaN(right));
            return same && nearZenithFlag == obj.nearZenithFlag;
        }

        public sealed override bool Equals(object obj)
        {
            return obj is DewCorr other && Equals(other);
        }
    }

    /// <summary>
    /// Predicate used by median: true for values that are neither NaN nor infinite.
    /// </summary>
    [Serializable]
    internal sealed class FiniteValueTest : FSharpFunc<double, bool>
    {
        /// <summary>
        /// One shared instance is enough, since the class holds no state.
        /// </summary>
        internal static readonly FiniteValueTest Instance = new FiniteValueTest();

        [DebuggerNonUserCode]
        internal FiniteValueTest()
        {
        }

        public override bool Invoke(double d)
        {
            return double.IsFinite(d);
        }
    }

    /// <summary>
    /// Chooser for Choose: returns the frame's focuser-temperature option, so frames with None drop
    /// out of the result.
    /// </summary>
    [Serializable]
    internal sealed class FocuserTempSelector : FSharpFunc<FlatFrameContext, FSharpOption<double>>
    {
        internal static readonly FocuserTempSelector Instance = new FocuserTempSelector();

        [DebuggerNonUserCode]
        internal FocuserTempSelector()
        {
        }

        public override FSharpOption<double> Invoke(FlatFrameContext c)
        {
            return c.focuserTemperature;
        }
    }

    /// <summary>
    /// Chooser for Choose: returns the frame's airmass option, so frames with None drop out, as
    /// dewCorroboration needs for the morning median.
    /// </summary>
    [Serializable]
    internal sealed class AirmassSelector : FSharpFunc<FlatFrameContext, FSharpOption<double>>
    {
        internal static readonly AirmassSelector Instance = new AirmassSelector();

        [DebuggerNonUserCode]
        internal AirmassSelector()
        {
        }

        public override FSharpOption<double> Invoke(FlatFrameContext c)
        {
            return c.airmassValue;
        }
    }

    /// <summary>
    /// Predicate true only for values above zero; zero, negatives and NaN give false.
    /// </summary>
    [Serializable]
    internal sealed class PositiveValueTest : FSharpFunc<double, bool>
    {
        internal static readonly PositiveValueTest Instance = new PositiveValueTest();

        [DebuggerNonUserCode]
        internal PositiveValueTest()
        {
        }

        public override bool Invoke(double x)
        {
            return x > 0.0;
        }
    }

    /// <summary>
    /// Chooser that returns the frame's exposure-time option, so frames with None drop out of a
    /// Choose.
    /// </summary>
    [Serializable]
    internal sealed class ExposureTimeSelector : FSharpFunc<FlatFrameContext, FSharpOption<double>>
    {
        internal static readonly ExposureTimeSelector Instance = new ExposureTimeSelector();

        [DebuggerNonUserCode]
        internal ExposureTimeSelector()
        {
        }

        public override FSharpOption<double> Invoke(FlatFrameContext c)
        {
            return c.exposureSeconds;
        }
    }

    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> innerFunc;

        [DebuggerNonUserCode]
        internal IntToStringWrapper(FSharpFunc<int, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(int arg30)
        {
            return innerFunc.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the three-argument chain: applies the string, then wraps the returned int
    /// stage in an IntToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> innerFunc;

        [DebuggerNonUserCode]
        internal StringToIntWrapper(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg20)
        {
            FSharpFunc<int, string> f = innerFunc.Invoke(arg20);
            return new IntToStringWrapper(f);
        }
    }

    /// <summary>
    /// Entry of the int, string, int chain used by dewDetail; applying the first int returns a
    /// StringToIntWrapper, so every partial application is itself a wrapper.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringToIntWrapper : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> innerFunc;

        [DebuggerNonUserCode]
        internal IntToStringToIntWrapper(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(int arg10)
        {
            FSharpFunc<string, FSharpFunc<int, string>> f = innerFunc.Invoke(arg10);
            return new StringToIntWrapper(f);
        }
    }

    /// <summary>
    /// Final stage of the two-argument chain: forwards the string and returns the finished text.
    /// </summary>
    [Serializable]
    internal sealed class StringToStringWrapper : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerFunc;

        [DebuggerNonUserCode]
        internal StringToStringWrapper(FSharpFunc<string, string> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override string Invoke(string arg20)
        {
            return innerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Entry of the int, string chain used for BuildNightVerdict's corroborated dew text; applying
    /// the int returns a StringToStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringToStringWrapper : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> innerFunc;

        [DebuggerNonUserCode]
        internal IntToStringToStringWrapper(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
        {
            this.innerFunc = innerFunc;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            FSharpFunc<string, string> f = innerFunc.Invoke(arg10);
            return new StringToStringWrapper(f);
        }
    }
}
