using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  public static partial class PixelRepair
  {
    /// <summary>
    /// repairMapInPlace with the full counts: hot and cold, each split into dark-guided and
    /// statistical-only repairs; mask gets 1 (hot) or 2 (cold) at every repaired pixel.
    /// </summary>
    public static RepairCounts repairMapCountedInPlace(RepairParams p, double madFloor, FSharpOption<byte[]> darkCandidates, double[] pixels, int w, int h, byte[] mask)
    {
      return PixelRepair.repairCore(p, madFloor, darkCandidates, pixels, w, h, FSharpOption<byte[]>.Some(mask));
    }

    /// <summary>Field-order comparison of two RepairParams, RepairHot first.</summary>
    internal static int adw(RepairParams @this, RepairParams obj, Unit unitVar)
    {
      return ady(LanguagePrimitives.GenericComparer, @this, obj, obj, null);
    }

    internal static int ady(IComparer comp, RepairParams @this, object obj, RepairParams objTemp, Unit unitVar)
    {
      if (objTemp == null)
      {
        return 1;
      }
      int c = @this.hotEnabled.CompareTo(objTemp.hotEnabled);
      if (c != 0) return c;
      c = @this.coldEnabled.CompareTo(objTemp.coldEnabled);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.hotThreshold, objTemp.hotThreshold);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.coldThreshold, objTemp.coldThreshold);
      if (c != 0) return c;
      c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.guidedThreshold, objTemp.guidedThreshold);
      if (c != 0) return c;
      return @this.stepSize.CompareTo(objTemp.stepSize);
    }

    /// <summary>Equality of the fields after RepairHot (NaN equals NaN, as F# record equality).</summary>
    internal static bool adz(RepairParams @this, RepairParams obj, Unit unitVar)
    {
      return @this.coldEnabled == obj.coldEnabled
        && @this.hotThreshold.Equals(obj.hotThreshold)
        && @this.coldThreshold.Equals(obj.coldThreshold)
        && @this.guidedThreshold.Equals(obj.guidedThreshold)
        && @this.stepSize == obj.stepSize;
    }
  }
}
