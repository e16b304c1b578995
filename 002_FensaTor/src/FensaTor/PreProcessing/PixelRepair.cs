/*
 * Finds and repairs isolated hot (too bright) and cold (too dark) pixels in a row-major image of
 * doubles. Each pixel is compared with the median and median absolute deviation (MAD) of a 3×3
 * neighbourhood sampled at a configurable stride and clamped at the borders. darkDefectCandidates
 * can build a per-pixel candidate map from a dark frame. repairCore then classifies every pixel
 * into a flag array, using that map to apply a separate guided threshold, and only afterwards
 * replaces each flagged pixel with the median of its unflagged neighbours taken from an untouched
 * copy. RepairParams carries the thresholds and switches, and RepairCounts reports how many pixels
 * were repaired and by which test, while repairInPlace and repairMapInPlace are thin entry points
 * returning hot and cold counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class PixelRepair
  {
    /// <summary>
    /// Immutable settings for repairCore: two switches that allow hot and cold flags, three
    /// thresholds expressed as multiples of the local MAD, and the neighbour spacing. Equality
    /// compares the fields, and the hash folds them in.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class RepairParams : IEquatable<RepairParams>, IStructuralEquatable, IComparable<RepairParams>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// When false, no pixel is flagged hot, even if the guided or statistical test fires.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool hotEnabled;

      /// <summary>
      /// When false, no pixel is flagged cold, even if the guided or statistical test fires.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool coldEnabled;

      /// <summary>
      /// Multiple of the MAD by which a pixel must exceed both the neighbourhood median and its
      /// second-brightest neighbour to be flagged hot statistically.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double hotThreshold;

      /// <summary>
      /// Multiple of the MAD by which a pixel must fall below both the neighbourhood median and its
      /// second-darkest neighbour to be flagged cold statistically.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double coldThreshold;

      /// <summary>
      /// Multiple of the MAD applied to the absolute difference for pixels marked in the
      /// dark-candidate map; the sign of the difference chooses hot or cold.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double guidedThreshold;

      /// <summary>
      /// Distance in pixels between the centre and its sampled neighbours; repairCore raises values
      /// below 1 to 1.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int stepSize;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public bool RepairHot
      {
        [DebuggerNonUserCode]
        get
        {
          return hotEnabled;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool RepairCold
      {
        [DebuggerNonUserCode]
        get
        {
          return coldEnabled;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public double HotK
      {
        [DebuggerNonUserCode]
        get
        {
          return hotThreshold;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public double ColdK
      {
        [DebuggerNonUserCode]
        get
        {
          return coldThreshold;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public double GuidedK
      {
        [DebuggerNonUserCode]
        get
        {
          return guidedThreshold;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public int Step
      {
        [DebuggerNonUserCode]
        get
        {
          return stepSize;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RepairParams))]
      public RepairParams(bool repairHot, bool repairCold, double hotK, double coldK, double guidedK, int step)
      {
        // Values are stored as given with no range checks, so negative thresholds or steps are
        // accepted here.
        this.hotEnabled = repairHot;
        this.coldEnabled = repairCold;
        this.hotThreshold = hotK;
        this.coldThreshold = coldK;
        this.guidedThreshold = guidedK;
        this.stepSize = step;
      }

      public override string ToString()
      {
        // Uses F# structured formatting, so the text lists each field by name.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RepairParams, string>>(new PrintfFormat<FSharpFunc<RepairParams, string>, Unit, string, string, RepairParams>("%+A")).Invoke(this);
      }

      /// <summary>
      /// A null instance sorts before any instance; two instances are ordered by adw.
      /// </summary>
      public int CompareTo(RepairParams obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return adw(this, obj, null);
          }
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      public int CompareTo(object obj)
      {
        // A null argument casts to null and yields 1; an object of another type makes the cast
        // throw InvalidCastException.
        return CompareTo((RepairParams)obj);
      }

      public int CompareTo(object obj, IComparer comp)
      {
        // The cast throws InvalidCastException for an argument of another type before any
        // comparison runs.
        RepairParams other = (RepairParams)obj;
        if (this != null)
        {
          return ady(comp, this, obj, other, null);
        }
        if ((RepairParams)obj != null)
        {
          return -1;
        }
        return 0;
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          // Folds the fields in from last to first, each step adding the field's hash to the
          // running value shifted left by 6 and right by 2, plus a constant, so equal records hash
          // equally and field order matters.
          int hash = 0;
          hash = -1640531527 + (stepSize + ((hash << 6) + (hash >> 2)));
          // Doubles are hashed through the supplied comparer; the int and the bools are added
          // directly, a bool as 1 or 0.
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, guidedThreshold) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, coldThreshold) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, hotThreshold) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + ((coldEnabled ? 1 : 0) + ((hash << 6) + (hash >> 2)));
          return -1640531527 + ((hotEnabled ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        // Uses the F# generic equality comparer, so it agrees with the structural overload.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares all six fields in declaration order and stops at the first difference; doubles
      /// use ==, so a NaN threshold makes two records unequal.
      /// </summary>
      public bool Equals(RepairParams obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (hotEnabled == obj.hotEnabled)
            {
              if (coldEnabled == obj.coldEnabled)
              {
                if (hotThreshold == obj.hotThreshold)
                {
                  if (coldThreshold == obj.coldThreshold)
                  {
                    if (guidedThreshold == obj.guidedThreshold)
                    {
                      return stepSize == obj.stepSize;
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return (obj == null) ? true : false;
      }

      /// <summary>
      /// Checks the hot switch here and leaves the remaining fields to adz.
      /// </summary>
      public bool Equals(RepairParams obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (hotEnabled == obj.hotEnabled)
            {
              return adz(this, obj, null);
            }
            return false;
          }
          return false;
        }
        return (obj == null) ? true : false;
      }

      public sealed override bool Equals(object obj)
      {
        // The as cast yields null for null or for any other type, which then returns false.
        RepairParams repairParams = obj as RepairParams;
        if (repairParams != null)
        {
          return Equals(repairParams);
        }
        return false;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        // Null or another type gives false; a match defers to the comparer-taking overload.
        RepairParams repairParams = this;
        RepairParams repairParams2 = obj as RepairParams;
        if (repairParams2 != null)
        {
          return repairParams.Equals(repairParams2, comp);
        }
        return false;
      }
    }

    /// <summary>
    /// Counts of pixels actually replaced by repairCore, split by direction and by which test
    /// flagged them. As repairCore fills it, Hot equals GuidedHot plus StatOnlyHot and Cold equals
    /// GuidedCold plus StatOnlyCold; flagged pixels left unrepaired are not counted.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public struct RepairCounts : IEquatable<RepairCounts>, IStructuralEquatable, IComparable<RepairCounts>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int hotCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int coldCount;

      /// <summary>
      /// Repaired hot pixels whose flag had the guided bit, whether or not the statistical test
      /// also fired.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int guidedHotCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int guidedColdCount;

      /// <summary>
      /// Repaired hot pixels flagged by the statistical test alone.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int statOnlyHotCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int statOnlyColdCount;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public readonly int Hot
      {
        [DebuggerNonUserCode]
        get
        {
          return hotCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public readonly int Cold
      {
        [DebuggerNonUserCode]
        get
        {
          return coldCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public readonly int GuidedHot
      {
        [DebuggerNonUserCode]
        get
        {
          return guidedHotCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public readonly int GuidedCold
      {
        [DebuggerNonUserCode]
        get
        {
          return guidedColdCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public readonly int StatOnlyHot
      {
        [DebuggerNonUserCode]
        get
        {
          return statOnlyHotCount;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public readonly int StatOnlyCold
      {
        [DebuggerNonUserCode]
        get
        {
          return statOnlyColdCount;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(RepairCounts))]
      public RepairCounts(int hot, int cold, int guidedHot, int guidedCold, int statOnlyHot, int statOnlyCold)
      {
        this.hotCount = hot;
        this.coldCount = cold;
        this.guidedHotCount = guidedHot;
        this.guidedColdCount = guidedCold;
        this.statOnlyHotCount = statOnlyHot;
        this.statOnlyColdCount = statOnlyCold;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RepairCounts, string>>(new PrintfFormat<FSharpFunc<RepairCounts, string>, Unit, string, string, RepairCounts>("%+A")).Invoke(this);
      }

      public int CompareTo(RepairCounts obj)
      {
        // Compares field by field in declaration order; each step yields -1, 0 or 1 from two
        // boolean tests instead of subtraction, so large counts cannot overflow. Example: Hot 3
        // against 5 gives 0 - 1 = -1 and returns at once.
        int result = (hotCount > obj.hotCount ? 1 : 0) - (hotCount < obj.hotCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (coldCount > obj.coldCount ? 1 : 0) - (coldCount < obj.coldCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (guidedHotCount > obj.guidedHotCount ? 1 : 0) - (guidedHotCount < obj.guidedHotCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (guidedColdCount > obj.guidedColdCount ? 1 : 0) - (guidedColdCount < obj.guidedColdCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (statOnlyHotCount > obj.statOnlyHotCount ? 1 : 0) - (statOnlyHotCount < obj.statOnlyHotCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        return (statOnlyColdCount > obj.statOnlyColdCount ? 1 : 0) - (statOnlyColdCount < obj.statOnlyColdCount ? 1 : 0);
      }

      public int CompareTo(object obj)
      {
        // Unboxing throws for null or for an object of another type.
        return CompareTo((RepairCounts)obj);
      }

      public int CompareTo(object obj, IComparer comp)
      {
        // Same field-by-field order as the typed overload.
        RepairCounts repairCounts = (RepairCounts)obj;
        int result = (hotCount > repairCounts.hotCount ? 1 : 0) - (hotCount < repairCounts.hotCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (coldCount > repairCounts.coldCount ? 1 : 0) - (coldCount < repairCounts.coldCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (guidedHotCount > repairCounts.guidedHotCount ? 1 : 0) - (guidedHotCount < repairCounts.guidedHotCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (guidedColdCount > repairCounts.guidedColdCount ? 1 : 0) - (guidedColdCount < repairCounts.guidedColdCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        result = (statOnlyHotCount > repairCounts.statOnlyHotCount ? 1 : 0) - (statOnlyHotCount < repairCounts.statOnlyHotCount ? 1 : 0);
        if (result < 0)
        {
          return result;
        }
        if (result > 0)
        {
          return result;
        }
        return (statOnlyColdCount > repairCounts.statOnlyColdCount ? 1 : 0) - (statOnlyColdCount < repairCounts.statOnlyColdCount ? 1 : 0);
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        // Folds the counts from last to first, so the hot count is mixed in last.
        int hash = 0;
        hash = -1640531527 + (statOnlyColdCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (statOnlyHotCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (guidedColdCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (guidedHotCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (coldCount + ((hash << 6) + (hash >> 2)));
        return -1640531527 + (hotCount + ((hash << 6) + (hash >> 2)));
      }

      public override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(RepairCounts obj, IEqualityComparer comp)
      {
        // Equal only when all six counts match.
        if (hotCount == obj.hotCount)
        {
          if (coldCount == obj.coldCount)
          {
            if (guidedHotCount == obj.guidedHotCount)
            {
              if (guidedColdCount == obj.guidedColdCount)
              {
                if (statOnlyHotCount == obj.statOnlyHotCount)
                {
                  return statOnlyColdCount == obj.statOnlyColdCount;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        // A boxed RepairCounts compares by value; null or another type gives false.
        if (obj is RepairCounts)
        {
          RepairCounts obj2 = (RepairCounts)obj;
          return Equals(obj2, comp);
        }
        return false;
      }

      public bool Equals(RepairCounts obj)
      {
        if (hotCount == obj.hotCount)
        {
          if (coldCount == obj.coldCount)
          {
            if (guidedHotCount == obj.guidedHotCount)
            {
              if (guidedColdCount == obj.guidedColdCount)
              {
                if (statOnlyHotCount == obj.statOnlyHotCount)
                {
                  return statOnlyColdCount == obj.statOnlyColdCount;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }

      public override bool Equals(object obj)
      {
        if (obj is RepairCounts)
        {
          return Equals((RepairCounts)obj);
        }
        return false;
      }
    }

    /// <summary>
    /// A MAD floor of 1.0; repairCore uses the same 1.0 as the lowest floor it allows, and
    /// MarkDarkDefect uses it as its fixed floor.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const double MadFloorDn = 1.0;

    /// <summary>
    /// Leaves p[i] &lt;= p[j] by swapping when they are out of order; if either is NaN the
    /// comparison is false and nothing moves.
    /// </summary>
    internal static void cmpSwap(double[] p, int i, int j)
    {
      double first = p[i];
      double second = p[j];
      if (first > second)
      {
        p[i] = second;
        p[j] = first;
      }
    }

    /// <summary>
    /// Returns the median of exactly nine values through a fixed network of 19 compare-swaps that
    /// guarantees only that p[4] ends up as the middle value. The array is reordered in place, so
    /// callers must not rely on its layout afterwards. Example: 5,1,9,3,7,2,8,4,6 leaves 5 at index
    /// 4.
    /// </summary>
    internal static double median9(double[] p)
    {
      // The first three rounds sort each group of three, indices 0–2, 3–5 and 6–8, ascending.
      cmpSwap(p, 1, 2);
      cmpSwap(p, 4, 5);
      cmpSwap(p, 7, 8);
      cmpSwap(p, 0, 1);
      cmpSwap(p, 3, 4);
      cmpSwap(p, 6, 7);
      cmpSwap(p, 1, 2);
      cmpSwap(p, 4, 5);
      cmpSwap(p, 7, 8);
      // The remaining swaps narrow the middle rank down to index 4 without fully sorting the rest.
      cmpSwap(p, 0, 3);
      cmpSwap(p, 5, 8);
      cmpSwap(p, 4, 7);
      cmpSwap(p, 3, 6);
      cmpSwap(p, 1, 4);
      cmpSwap(p, 2, 5);
      cmpSwap(p, 4, 7);
      cmpSwap(p, 4, 2);
      cmpSwap(p, 6, 4);
      cmpSwap(p, 4, 2);
      return p[4];
    }

    /// <summary>
    /// Median of the unflagged pixels in a (2·radius+1)² window around (x, y), spaced by step,
    /// excluding the centre offset and reading from orig; ValueNone when none qualify. Coordinates
    /// clamp to the image, so near a border the same pixel can be counted more than once.
    /// </summary>
    internal static FSharpValueOption<double> medianOfUnflagged(double[] orig, byte[] flags, int w, int h, int step, int radius, int x, int y, double[] scratch)
    {
      int count = 0;
      int dy = -radius;
      int lastDy = radius;
      if (lastDy >= dy)
      {
        do
        {
          // Clamping keeps the row inside 0..h-1; at a border several offsets map onto the same
          // row.
          int row = Math.Min(Math.Max(0, y + dy * step), h - 1);
          int dx = -radius;
          int lastDx = radius;
          if (lastDx >= dx)
          {
            do
            {
              // The zero offset is skipped; a clamped offset can still land on the centre itself,
              // but repairCore only calls this for flagged pixels, so the flag check drops it.
              if (dx != 0 || dy != 0)
              {
                int col = Math.Min(Math.Max(0, x + dx * step), w - 1);
                int index = row * w + col;
                if (flags[index] == 0)
                {
                  // scratch must hold (2·radius+1)²−1 values, which is 24 for radius 2.
                  scratch[count] = orig[index];
                  count++;
                }
              }
              dx++;
            }
            while (dx != lastDx + 1);
          }
          dy++;
        }
        while (dy != lastDy + 1);
      }
      if (count == 0)
      {
        return FSharpValueOption<double>.ValueNone;
      }
      // Only the filled prefix is sorted; values beyond count are left as they were.
      Array.Sort(scratch, 0, count);
      // Odd counts take the middle element, even counts average the two middle ones. Example: 10,
      // 11, 12, 30 gives (11 + 12) × 0.5 = 11.5.
      return FSharpValueOption<double>.NewValueSome((count % 2 == 1) ? scratch[count / 2] : ((scratch[count / 2 - 1] + scratch[count / 2]) * 0.5));
    }

    /// <summary>
    /// Scans a dark frame laid out like the image and returns a w×h map holding 1 where a pixel
    /// exceeds its 3×3 neighbourhood median by more than kDark times the MAD, 2 where it falls
    /// below by that much, and 0 elsewhere. repairCore reads it as darkCandidates and treats any
    /// nonzero entry alike.
    /// </summary>
    public static byte[] darkDefectCandidates(double kDark, double[] dark, int w, int h, int step)
    {
      // Steps below 1 are treated as 1.
      int stride = Math.Max(step, 1);
      byte[] candidates = ArrayModule.ZeroCreate<byte>(w * h);
      // nb and dev are reused for every pixel; median9 reorders them, so they are refilled each
      // time.
      double[] nb = ArrayModule.ZeroCreate<double>(9);
      double[] dev = ArrayModule.ZeroCreate<double>(9);
      // Largest x whose right neighbour at the stride is still inside the row.
      int lastInnerX = w - 1 - stride;
      int y = 0;
      int lastY = h - 1;
      if (lastY >= y)
      {
        do
        {
          // Rows at least one stride from the top and bottom can index their neighbours directly;
          // other rows take the clamped path for every pixel.
          if (y >= stride && y <= h - 1 - stride)
          {
            int rowAbove = (y - stride) * w;
            int row = y * w;
            int rowBelow = (y + stride) * w;
            int x = 0;
            int lastX = w - 1;
            if (lastX >= x)
            {
              do
              {
                // Inside the border band all nine offsets are in range, so direct indexing gives
                // the same values GatherDarkNeighbors would, without the clamping work.
                if (x >= stride && x <= lastInnerX)
                {
                  nb[0] = dark[rowAbove + x - stride];
                  nb[1] = dark[rowAbove + x];
                  nb[2] = dark[rowAbove + x + stride];
                  nb[3] = dark[row + x - stride];
                  nb[4] = dark[row + x];
                  nb[5] = dark[row + x + stride];
                  nb[6] = dark[rowBelow + x - stride];
                  nb[7] = dark[rowBelow + x];
                  nb[8] = dark[rowBelow + x + stride];
                  MarkDarkDefect(kDark, dark, candidates, nb, dev, row + x);
                }
                else
                {
                  // Border pixels clamp out-of-range offsets to the nearest edge pixel.
                  GatherDarkNeighbors(dark, w, h, stride, nb, x, y);
                  MarkDarkDefect(kDark, dark, candidates, nb, dev, y * w + x);
                }
                x++;
              }
              while (x != lastX + 1);
            }
          }
          else
          {
            int x = 0;
            int lastX = w - 1;
            if (lastX >= x)
            {
              do
              {
                GatherDarkNeighbors(dark, w, h, stride, nb, x, y);
                MarkDarkDefect(kDark, dark, candidates, nb, dev, y * w + x);
                x++;
              }
              while (x != lastX + 1);
            }
          }
          y++;
        }
        while (y != lastY + 1);
      }
      return candidates;
    }

    /// <summary>
    /// Works in two passes. First it classifies every pixel into flags while pixels is still
    /// unmodified, then it replaces each flagged pixel with the median of unflagged neighbours read
    /// from a copy, so one repair never feeds into another pixel's test or replacement. pixels,
    /// darkCandidates and mask are indexed as y·w + x and must hold at least w·h entries. Flagged
    /// pixels with no unflagged neighbour within radius 2 stay unchanged, uncounted and 0 in mask.
    /// </summary>
    internal static RepairCounts repairCore(RepairParams p, double madFloor, FSharpOption<byte[]> darkCandidates, double[] pixels, int w, int h, FSharpOption<byte[]> mask)
    {
      int pixelCount = w * h;
      int stride = Math.Max(p.stepSize, 1);
      // Without a dark map, cand is an empty array, and hasDark keeps ClassifyPixel from indexing
      // it.
      bool hasDark = darkCandidates != null;
      byte[] cand = Operators.DefaultArg<byte[]>(darkCandidates, new byte[0]);
      if (mask != null)
      {
        // The mask is cleared first, so entries for pixels left unrepaired read 0 and not earlier
        // data.
        Array.Fill<byte>(mask.Value, 0);
      }
      // Flag bits per pixel: 1 hot, 2 cold, 4 guided test fired, 8 statistical test fired.
      byte[] flags = ArrayModule.ZeroCreate<byte>(pixelCount);
      double[] nb = ArrayModule.ZeroCreate<double>(9);
      double[] dev = ArrayModule.ZeroCreate<double>(9);
      // The caller's MAD floor is never allowed below 1.0, so a perfectly flat neighbourhood with
      // MAD 0 cannot turn every tiny difference into a defect.
      double effFloor = Math.Max(madFloor, 1.0);
      int lastInnerX = w - 1 - stride;
      int y = 0;
      int lastY = h - 1;
      if (lastY >= y)
      {
        do
        {
          // Same interior fast path as darkDefectCandidates: direct indexing only where every
          // offset lies inside the image.
          if (y >= stride && y <= h - 1 - stride)
          {
            int rowAbove = (y - stride) * w;
            int row = y * w;
            int rowBelow = (y + stride) * w;
            int x = 0;
            int lastX = w - 1;
            if (lastX >= x)
            {
              do
              {
                if (x >= stride && x <= lastInnerX)
                {
                  nb[0] = pixels[rowAbove + x - stride];
                  nb[1] = pixels[rowAbove + x];
                  nb[2] = pixels[rowAbove + x + stride];
                  nb[3] = pixels[row + x - stride];
                  nb[4] = pixels[row + x];
                  nb[5] = pixels[row + x + stride];
                  nb[6] = pixels[rowBelow + x - stride];
                  nb[7] = pixels[rowBelow + x];
                  nb[8] = pixels[rowBelow + x + stride];
                  ClassifyPixel(p, pixels, hasDark, cand, flags, nb, dev, effFloor, row + x);
                }
                else
                {
                  GatherNeighborhood(pixels, w, h, stride, nb, x, y);
                  ClassifyPixel(p, pixels, hasDark, cand, flags, nb, dev, effFloor, y * w + x);
                }
                x++;
              }
              while (x != lastX + 1);
            }
          }
          else
          {
            int x = 0;
            int lastX = w - 1;
            if (lastX >= x)
            {
              do
              {
                GatherNeighborhood(pixels, w, h, stride, nb, x, y);
                ClassifyPixel(p, pixels, hasDark, cand, flags, nb, dev, effFloor, y * w + x);
                x++;
              }
              while (x != lastX + 1);
            }
          }
          y++;
        }
        while (y != lastY + 1);
      }
      // No pixel has been written yet, so this copy holds the input; replacement medians are read
      // from it and not from pixels.
      double[] original = ArrayModule.Copy<double>(pixels);
      // Large enough for the radius-2 window: 5×5 minus the centre.
      double[] scratch = ArrayModule.ZeroCreate<double>(24);
      int hot = 0;
      int cold = 0;
      int guidedHot = 0;
      int guidedCold = 0;
      int statOnlyHot = 0;
      int statOnlyCold = 0;
      int repairY = 0;
      int lastRepairY = h - 1;
      if (lastRepairY >= repairY)
      {
        do
        {
          int repairX = 0;
          int lastRepairX = w - 1;
          if (lastRepairX >= repairX)
          {
            do
            {
              int idx = repairY * w + repairX;
              byte flag = flags[idx];
              if (flag != 0)
              {
                // Tries the 3×3 ring first and widens to 5×5 only when every nearer neighbour is
                // itself flagged, as in a cluster of defects.
                FSharpValueOption<double> replacement = medianOfUnflagged(original, flags, w, h, stride, 1, repairX, repairY, scratch);
                if (replacement.IsNone)
                {
                  replacement = medianOfUnflagged(original, flags, w, h, stride, 2, repairX, repairY, scratch);
                }
                if (replacement.IsSome)
                {
                  pixels[idx] = replacement.Item;
                  // A pixel flagged by both tests counts as guided, so the statOnly counters see
                  // only purely statistical flags.
                  bool guided = (flag & 4) != 0;
                  // A nonzero flag carries exactly one of the direction bits 1 or 2, so anything
                  // not hot is cold.
                  if ((flag & 3) == 1)
                  {
                    hot++;
                    if (guided)
                    {
                      guidedHot++;
                    }
                    else
                    {
                      statOnlyHot++;
                    }
                  }
                  else
                  {
                    cold++;
                    if (guided)
                    {
                      guidedCold++;
                    }
                    else
                    {
                      statOnlyCold++;
                    }
                  }
                  if (mask != null)
                  {
                    // The mask keeps only the direction, 1 for hot and 2 for cold, dropping the
                    // guided and statistical bits.
                    mask.Value[idx] = (byte)(flag & 3);
                  }
                }
              }
              repairX++;
            }
            while (repairX != lastRepairX + 1);
          }
          repairY++;
        }
        while (repairY != lastRepairY + 1);
      }
      return new RepairCounts(hot, cold, guidedHot, guidedCold, statOnlyHot, statOnlyCold);
    }

    /// <summary>
    /// Repairs pixels in place without a mask and returns only (hot, cold); the guided and
    /// statistical breakdown is discarded.
    /// </summary>
    public static ValueTuple<int, int> repairInPlace(RepairParams p, double madFloor, FSharpOption<byte[]> darkCandidates, double[] pixels, int w, int h)
    {
      RepairCounts repairCounts = PixelRepair.repairCore(p, madFloor, darkCandidates, pixels, w, h, null);
      return new ValueTuple<int, int>(repairCounts.hotCount, repairCounts.coldCount);
    }

    /// <summary>
    /// Same as repairInPlace but also writes each repaired pixel's direction into mask, which must
    /// hold w·h entries and is cleared first.
    /// </summary>
    public static ValueTuple<int, int> repairMapInPlace(RepairParams p, double madFloor, FSharpOption<byte[]> darkCandidates, double[] pixels, int w, int h, byte[] mask)
    {
      RepairCounts repairCounts = PixelRepair.repairCore(p, madFloor, darkCandidates, pixels, w, h, FSharpOption<byte[]>.Some(mask));
      return new ValueTuple<int, int>(repairCounts.hotCount, repairCounts.coldCount);
    }

    /// <summary>
    /// Tests one dark-frame pixel against the nine values in nb, centre included, and writes 1 or 2
    /// into out when it deviates by more than kDark times the MAD; otherwise out keeps what it
    /// held. Example: eight neighbours at 100 and a centre of 160 give median 100 and MAD 0, raised
    /// to 1, so with kDark 5 the difference 60 marks it 1.
    /// </summary>
    internal static void MarkDarkDefect(double kDark, double[] dark, byte[] @out, double[] nb, double[] dev, int idx)
    {
      double value = dark[idx];
      double median = median9(nb);
      for (int i = 0; i < 9; i++)
      {
        dev[i] = Math.Abs(nb[i] - median);
      }
      double mad = Math.Max(median9(dev), 1.0);
      double diff = value - median;
      if (Math.Abs(diff) > kDark * mad)
      {
        // A strictly positive difference marks 1, anything else 2.
        @out[idx] = (byte)((!(diff > 0.0)) ? 2 : 1);
      }
    }

    /// <summary>
    /// Fills nb row by row with the 3×3 samples at spacing s, clamping each coordinate to the image
    /// so off-image offsets repeat the edge. Example: x = 0 with s = 2 reads columns 0, 0, 2.
    /// </summary>
    internal static void GatherDarkNeighbors(double[] dark, int w, int h, int s, double[] nb, int x, int y)
    {
      int k = 0;
      for (int dy = -1; dy < 2; dy++)
      {
        int row = Math.Min(Math.Max(0, y + dy * s), h - 1);
        for (int dx = -1; dx < 2; dx++)
        {
          int col = Math.Min(Math.Max(0, x + dx * s), w - 1);
          nb[k] = dark[row * w + col];
          k++;
        }
      }
    }

    /// <summary>
    /// Decides one pixel's flag from its nine-value neighbourhood nb, centre at index 4, and writes
    /// it to flags[idx]. A pixel is hot when the guided test (dark candidate and |diff| above
    /// guidedK·MAD) or the statistical test fires and the hot switch is on; cold is symmetric.
    /// Example: neighbours 98–102 around a centre of 200 give median 100 and MAD 1, so with hotK 5
    /// both diff 100 and the gap to the second-brightest neighbour 101 exceed 5, giving flag 1|8 =
    /// 9.
    /// </summary>
    internal static void ClassifyPixel(RepairParams p, double[] pixels, bool hasDark, byte[] cand, byte[] flags, double[] nb, double[] dev, double effFloor, int idx)
    {
      double value = pixels[idx];
      double highest = double.NegativeInfinity;
      double secondHighest = double.NegativeInfinity;
      double lowest = double.PositiveInfinity;
      double secondLowest = double.PositiveInfinity;
      // The extremes must be gathered before median9 runs, because it reorders nb and index 4
      // would no longer be the centre; the centre itself is left out.
      for (int i = 0; i < 9; i++)
      {
        if (i != 4)
        {
          double neighbor = nb[i];
          if (neighbor > highest)
          {
            secondHighest = highest;
            highest = neighbor;
          }
          else if (neighbor > secondHighest)
          {
            secondHighest = neighbor;
          }
          if (neighbor < lowest)
          {
            secondLowest = lowest;
            lowest = neighbor;
          }
          else if (neighbor < secondLowest)
          {
            secondLowest = neighbor;
          }
        }
      }
      // The median and MAD include the centre value itself.
      double median = median9(nb);
      for (int j = 0; j < 9; j++)
      {
        dev[j] = Math.Abs(nb[j] - median);
      }
      // effFloor, at least 1.0, keeps a flat neighbourhood from giving a zero MAD.
      double mad = Math.Max(median9(dev), effFloor);
      double diff = value - median;
      bool guidedHot = false;
      bool guidedCold = false;
      // Only whether the dark map entry is nonzero matters; its own 1 or 2 is ignored, and the
      // sign of diff in this image chooses the direction.
      if (hasDark && cand[idx] != 0)
      {
        if (Math.Abs(diff) > p.guidedThreshold * mad)
        {
          if (diff > 0.0)
          {
            guidedHot = true;
          }
          else
          {
            guidedCold = true;
          }
        }
      }
      // Besides beating the median, a hot pixel must beat its second-brightest neighbour, so one
      // equally bright neighbour such as an adjacent hot pixel does not block the flag, while two
      // or more bright neighbours do.
      bool statHot = diff > p.hotThreshold * mad && value - secondHighest > p.hotThreshold * mad;
      // The cold test mirrors this against the second-darkest neighbour.
      bool statCold = median - value > p.coldThreshold * mad && secondLowest - value > p.coldThreshold * mad;
      // The switches gate both tests, so a disabled direction is never flagged.
      bool isHot = (guidedHot || statHot) && p.hotEnabled;
      bool isCold = (guidedCold || statCold) && p.coldEnabled;
      int flag;
      // Hot is checked first; with non-negative thresholds hot and cold cannot both hold, because
      // every hot test needs diff > 0 and every cold test diff < 0.
      if (isHot)
      {
        // Bit 4 records the guided test and bit 8 the statistical one; repairCore reads bit 4 for
        // its counts.
        flag = 1 | (guidedHot ? 4 : 0) | (statHot ? 8 : 0);
      }
      else if (isCold)
      {
        flag = 2 | (guidedCold ? 4 : 0) | (statCold ? 8 : 0);
      }
      else
      {
        flag = 0;
      }
      flags[idx] = (byte)flag;
    }

    /// <summary>
    /// Same clamped gather as GatherDarkNeighbors, over the image being repaired; nb[4] is always
    /// the centre.
    /// </summary>
    internal static void GatherNeighborhood(double[] pixels, int w, int h, int step, double[] nb, int x, int y)
    {
      int k = 0;
      for (int dy = -1; dy < 2; dy++)
      {
        int row = Math.Min(Math.Max(0, y + dy * step), h - 1);
        for (int dx = -1; dx < 2; dx++)
        {
          int col = Math.Min(Math.Max(0, x + dx * step), w - 1);
          nb[k] = pixels[row * w + col];
          k++;
        }
      }
    }
  }
}
