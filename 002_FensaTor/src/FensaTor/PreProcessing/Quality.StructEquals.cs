/*
 * Supplies the hash mixing used by the quality record types. CombineHash folds one field hash into
 * a running value. ComputeSourceStatsHash applies the same step inline across all nine SourceStats
 * fields, each time computing constant + (hash + (acc << 6) + (acc >> 2)) from a start of 0. The
 * result therefore depends on field order as well as on the values. The same comparer is used for
 * every field.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static partial class Quality
    {
        // ---- Structural equality for SourceStats ----

        internal static int CombineHash(int acc, int hash) =>
            -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

        internal static int ComputeSourceStatsHash(IEqualityComparer comp, SourceStats srcStructEquals, Unit unitVar)
        {
            // Fields are mixed from NoiseMad back to Fwhm, the reverse of declaration order, which
            // matches how FrameMetrics and MetricWeights call CombineHash. Reordering these steps
            // changes every hash value.
            int num = 0;
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.NoiseMad) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.TotalFlux) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.StatMad) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.StatMedian) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.Snr) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.StarCount) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.Eccentricity) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.Hfr) + ((num << 6) + (num >> 2)));
            num = -1640531527
                + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
                    comp, srcStructEquals.Fwhm) + ((num << 6) + (num >> 2)));
            return num;
        }
    }
}
