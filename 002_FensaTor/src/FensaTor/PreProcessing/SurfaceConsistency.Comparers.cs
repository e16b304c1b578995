using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

public static partial class SurfaceConsistency
{
    // Field-order comparison and equality for the tails of the records (the fields after those
    // the record members test themselves). Arrays compare element by element.

    internal static int CompareFieldsWith(IComparer comp, object[] a, object[] b)
    {
        for (var i = 0; i < a.Length; i++)
        {
            var c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a[i], b[i]);
            if (c != 0) return c;
        }
        return 0;
    }

    internal static bool FieldsEqualWith(IEqualityComparer comp, object[] a, object[] b)
    {
        for (var i = 0; i < a.Length; i++)
            if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, a[i], b[i])) return false;
        return true;
    }

    internal static object[] FrameResultTail(FrameResult r) =>
        new object[] { r.lowFreqRms, r.rowProfileRms, r.colProfileRms, r.residRms, r.highFreqRatio, r.spikeZ, r.adjacencyBefore, r.residual };

    internal static object[] BatchResultTail(BatchResult r) =>
        new object[] { r.consensusHighFreq, r.consensusLog, r.medianLowFreqRms, r.maxLowFreqRms, r.changePointOrder, r.changePointStrength, r.trendScore, r.highFreqTrend, r.frames };

    internal static object[] BatchComparisonFields(BatchComparison c) =>
        new object[] { c.highFreqRatio, c.medianLowFreqRatio, c.gridDeltaRms, c.gridDeltaMax, c.gridDeltaMaxCell };

    internal static int tn(FrameResult self, FrameResult other, Unit unitVar) =>
        tr(LanguagePrimitives.GenericComparer, self, other, null);

    internal static int tr(IComparer comp, FrameResult self, FrameResult other, Unit unitVar) =>
        CompareFieldsWith(comp, FrameResultTail(self), FrameResultTail(other));

    /// <summary>Equality from levelLogDev on.</summary>
    internal static bool tv(FrameResult self, FrameResult other, IEqualityComparer comp, Unit unitVar) =>
        FieldsEqualWith(comp, new object[] { self.levelLogDev }, new object[] { other.levelLogDev })
        && FieldsEqualWith(comp, FrameResultTail(self), FrameResultTail(other));

    internal static bool ua(FrameResult self, FrameResult other, Unit unitVar) =>
        tv(self, other, LanguagePrimitives.GenericEqualityERComparer, null);

    internal static int ud(BatchResult self, BatchResult other, Unit unitVar) =>
        ug(LanguagePrimitives.GenericComparer, self, other, null);

    internal static int ug(IComparer comp, BatchResult self, BatchResult other, Unit unitVar) =>
        CompareFieldsWith(comp, BatchResultTail(self), BatchResultTail(other));

    internal static bool ui(BatchResult self, BatchResult other, IEqualityComparer comp, Unit unitVar) =>
        FieldsEqualWith(comp, BatchResultTail(self), BatchResultTail(other));

    /// <summary>Equality from count on.</summary>
    internal static bool uk(BatchResult self, BatchResult other, Unit unitVar) =>
        self.count == other.count && ui(self, other, LanguagePrimitives.GenericEqualityERComparer, null);

    internal static int um(BatchComparison self, BatchComparison other, Unit unitVar) =>
        uo(LanguagePrimitives.GenericComparer, self, other, other, null);

    internal static int uo(IComparer comp, BatchComparison self, object obj, BatchComparison other, Unit unitVar) =>
        other == null ? 1 : CompareFieldsWith(comp, BatchComparisonFields(self), BatchComparisonFields(other));

    internal static bool up(BatchComparison self, BatchComparison other, Unit unitVar) =>
        FieldsEqualWith(LanguagePrimitives.GenericEqualityERComparer, BatchComparisonFields(self), BatchComparisonFields(other));
}
