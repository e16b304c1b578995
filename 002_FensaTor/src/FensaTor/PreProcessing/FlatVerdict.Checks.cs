using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

public static partial class FlatVerdict
{
    /// <summary>Adds id to list once, in first-seen order.</summary>
    internal static void sa(HashSet<string> seen, List<string> list, string id)
    {
        if (seen.Add(id))
        {
            list.Add(id);
        }
    }

    /// <summary>
    /// Dew: the batch's fine-pattern energy fell below 90% of the previous batch's (softer
    /// frames). No previous batch, no dew call.
    /// </summary>
    internal static bool isDew(SubBatchInput sb)
    {
        return sb.VsPrev != null && sb.VsPrev.Value.highFreqRatio < 0.9;
    }

    /// <summary>
    /// Boundary: against the reference (previous night) the consensus shape moved in one place,
    /// at least 0.5% in a cell and at least 4 times the grid-wide RMS change.
    /// </summary>
    internal static bool isBoundary(SubBatchInput sb)
    {
        if (sb.VsRef == null)
        {
            return false;
        }
        SurfaceConsistency.BatchComparison c = sb.VsRef.Value;
        return c.gridDeltaMax > 0.005 && c.gridDeltaMax > 4.0 * c.gridDeltaRms;
    }

    /// <summary>
    /// Panel flats: the recorded exposures stay within 4% of their median (sky flats change
    /// exposure as the sky changes). No recorded exposure, no panel.
    /// </summary>
    internal static bool isPanel(SubBatchInput sb)
    {
        double[] exposures = ArrayModule.Filter<double>(PositiveValueTest.Instance,
            ArrayModule.Choose<FlatFrameContext, double>(ExposureTimeSelector.Instance, sb.Contexts));
        return exposures.Length > 0 && IsFlatRange(exposures, null);
    }

    internal static int rt(FilterDew @this, FilterDew obj, Unit unitVar)
    {
        return ru(LanguagePrimitives.GenericComparer, @this, obj, null);
    }

    /// <summary>Field-order comparison: filter, dewed, corroborated, then the two id arrays.</summary>
    internal static int ru(IComparer comp, FilterDew @this, FilterDew obj, Unit unitVar)
    {
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.filterText, obj.filterText);
        if (c != 0) return c;
        c = @this.wasDewed.CompareTo(obj.wasDewed);
        if (c != 0) return c;
        c = @this.wasCorroborated.CompareTo(obj.wasCorroborated);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.dewedIds, obj.dewedIds);
        if (c != 0) return c;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.morningIds, obj.morningIds);
    }
}
