/*
 * Supplies the hashing, equality and ordering logic for two stored settings types. An
 * integration-quality settings record is hashed by folding each of its ten option fields into one
 * integer. It is compared for equality either through a caller-supplied comparer or through F#
 * equivalence-relation semantics. An equipment group is ordered field by field, and the first
 * field that differs decides the result. The hash and both equality methods cover the same ten
 * fields, so values that compare equal also hash equal.
 */
using System;
using System.Collections;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;

namespace Alignment.Helpers;

internal static partial class ArtifactComparers
{
    /// <summary>
    /// Starts at zero and folds each field's hash in with `hash = C + (fieldHash + (hash &lt;&lt;
    /// 6) + (hash &gt;&gt; 2))`, where C is the same constant at every step. After the first field,
    /// hash is C + h1. After the second, it is C + h2 + ((C + h1) &lt;&lt; 6) + ((C + h1) &gt;&gt;
    /// 2). Arithmetic wraps on overflow in the default unchecked context, and `&gt;&gt;` keeps the
    /// sign of negative values. The fields are folded in a fixed order, so reordering these lines
    /// changes every stored hash. Adding a field here also needs the matching check in both
    /// equality methods below, or equal records could hash differently.
    /// </summary>
    internal static int HashIntegrationQuality(IEqualityComparer comp, StoredIntegrationQualitySettings @this, Unit unitVar)
    {
        int hash = 0;
        // The first field seeds the fold. With hash still zero, both shift terms contribute
        // nothing on this step.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.useMadRejection) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.useSigmaRejection) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.minStars) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.offCenterThresh) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.eccentricityMadThresh) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.eccentricitySigmaThresh) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.eccentricityThresh) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.roundnessThresh) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.expSigmaMad) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.hfrStability) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Checks the fields in the reverse of the hash order, starting with hfrStability. It returns
    /// false at the first mismatch, so later fields are never compared once one differs. Each
    /// option field is compared through the supplied comparer. How NaN values inside Some are
    /// treated therefore depends on the comparer passed in.
    /// </summary>
    internal static bool EqualsIntegrationQuality(StoredIntegrationQualitySettings @this, StoredIntegrationQualitySettings obj, IEqualityComparer comp, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.hfrStability, obj.hfrStability))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.expSigmaMad, obj.expSigmaMad))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.roundnessThresh, obj.roundnessThresh))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.eccentricityThresh, obj.eccentricityThresh))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.eccentricitySigmaThresh, obj.eccentricitySigmaThresh))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.eccentricityMadThresh, obj.eccentricityMadThresh))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.offCenterThresh, obj.offCenterThresh))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.minStars, obj.minStars))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.useSigmaRejection, obj.useSigmaRejection))
                                        {
                                            // All nine earlier fields matched, so this last field
                                            // decides the result.
                                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.useMadRejection, obj.useMadRejection);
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

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Same field order and short-circuiting as the comparer-based version. It uses F#'s
    /// equivalence-relation equality, under which NaN inside an option is treated as equal to
    /// itself. Two records holding Some NaN in the same field therefore still count as equal here.
    /// </summary>
    internal static bool EqualsIntegrationQualityEr(StoredIntegrationQualitySettings @this, StoredIntegrationQualitySettings obj, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.hfrStability, obj.hfrStability))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.expSigmaMad, obj.expSigmaMad))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.roundnessThresh, obj.roundnessThresh))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.eccentricityThresh, obj.eccentricityThresh))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.eccentricitySigmaThresh, obj.eccentricitySigmaThresh))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.eccentricityMadThresh, obj.eccentricityMadThresh))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.offCenterThresh, obj.offCenterThresh))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.minStars, obj.minStars))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.useSigmaRejection, obj.useSigmaRejection))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.useMadRejection, obj.useMadRejection);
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

                return false;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Orders two groups lexicographically on plate_scale, then apply_cosmetic, then apply_f2, then
    /// createdAt, then updatedAt. The first non-zero comparison is returned as-is. Example: plate
    /// scales Some 1.2 and Some 1.5 give a negative result at once, whatever the flags and dates
    /// hold. Under F# generic comparison, None sorts before any Some value, and false sorts before
    /// true.
    /// </summary>
    internal static int CompareEquipmentGroup(StoredEquipmentGroup @this, StoredEquipmentGroup obj, Unit unitVar)
    {
        int byPlateScale = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.plate_scale, obj.plate_scale);
        // Both sign branches return the raw comparison value unchanged, so only a zero result
        // falls through to the next field.
        if (byPlateScale < 0)
        {
            return byPlateScale;
        }

        if (byPlateScale > 0)
        {
            return byPlateScale;
        }

        // Reached only when the plate scales compare equal, including the case where both are
        // None.
        int byCosmetic = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.apply_cosmetic, obj.apply_cosmetic);
        if (byCosmetic < 0)
        {
            return byCosmetic;
        }

        if (byCosmetic > 0)
        {
            return byCosmetic;
        }

        int byApplyF2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.apply_f2, obj.apply_f2);
        if (byApplyF2 < 0)
        {
            return byApplyF2;
        }

        if (byApplyF2 > 0)
        {
            return byApplyF2;
        }

        // The timestamps are compared as plain DateTime values through DateTime.Compare. Two
        // groups with identical settings are therefore ordered by creation time, and then by
        // update time.
        int byCreated = DateTime.Compare(@this.createdAt, obj.createdAt);
        if (byCreated < 0)
        {
            return byCreated;
        }

        if (byCreated > 0)
        {
            return byCreated;
        }

        // The final tie-breaker. Zero here means all five fields compared equal.
        return DateTime.Compare(@this.updatedAt, obj.updatedAt);
    }

    /// <summary>
    /// Mirrors CompareEquipmentGroup in field order and early-return logic, except that the three
    /// option fields go through the supplied comparer. The two DateTime fields still use
    /// DateTime.Compare, so the comparer cannot change how timestamps order.
    /// </summary>
    internal static int CompareEquipmentGroupWith(IComparer comp, StoredEquipmentGroup @this, StoredEquipmentGroup objTemp, Unit unitVar)
    {
        int byPlateScale = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.plate_scale, objTemp.plate_scale);
        if (byPlateScale < 0)
        {
            return byPlateScale;
        }

        if (byPlateScale > 0)
        {
            return byPlateScale;
        }

        int byCosmetic = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.apply_cosmetic, objTemp.apply_cosmetic);
        if (byCosmetic < 0)
        {
            return byCosmetic;
        }

        if (byCosmetic > 0)
        {
            return byCosmetic;
        }

        int byApplyF2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.apply_f2, objTemp.apply_f2);
        if (byApplyF2 < 0)
        {
            return byApplyF2;
        }

        if (byApplyF2 > 0)
        {
            return byApplyF2;
        }

        // Only reached once all three option fields compared equal under the supplied comparer.
        int byCreated = DateTime.Compare(@this.createdAt, objTemp.createdAt);
        if (byCreated < 0)
        {
            return byCreated;
        }

        if (byCreated > 0)
        {
            return byCreated;
        }

        return DateTime.Compare(@this.updatedAt, objTemp.updatedAt);
    }
}
