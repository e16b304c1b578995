/*
 * Builds hash codes for several stored records and defines the ordering and equality checks for
 * IntegrationQualityConfigRecord. Every hash method starts at 0 and folds field hashes one at a
 * time through Combine, so the order of fields is part of the result. The ordering runs as a
 * chain, All → Core → Mid → Tail, and each stage returns at the first key that differs and hands
 * over to the next stage only on a tie. Two parallel chains exist: one uses F#'s
 * LanguagePrimitives.GenericComparer, and the "With" chain uses a comparer supplied by the caller.
 * The class holds no state, so calls can come in any order.
 */
namespace Alignment.Helpers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Microsoft.FSharp.Core;
    using FensaTor.Desktop;
    using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
    
    /// <summary>
    /// Static helpers that read only their arguments. The trailing Unit parameter is never read,
    /// and calls within this class pass null for it.
    /// </summary>
    static class RecordComparers
    {
        /// <summary>
        /// Folds seven fields in a fixed order, from cvg to cva. Only cvg and cvf go through comp.
        /// The other five use their own GetHashCode, so a custom comparer does not affect them.
        /// </summary>
        internal static int HashTargetRecord(IEqualityComparer comp, TargetRecord @this, Unit unitVar)
        {
            // With a seed of 0, the first Combine reduces to -1640531527 + value, because both
            // shifts of 0 are 0.
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvg));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvf));
            // A null field adds 0. A null field and a field whose own hash is 0 therefore give the
            // same result at this step.
            hash = Combine(hash, @this.cve != null ? ((object)@this.cve).GetHashCode() : 0);
            hash = Combine(hash, @this.cvd != null ? ((object)@this.cvd).GetHashCode() : 0);
            hash = Combine(hash, @this.cvc != null ? ((object)@this.cvc).GetHashCode() : 0);
            hash = Combine(hash, @this.cvb != null ? ((object)@this.cvb).GetHashCode() : 0);
            hash = Combine(hash, @this.cva != null ? ((object)@this.cva).GetHashCode() : 0);
            return hash;
        }
        
        /// <summary>
        /// Last stage of the ordering, reached only when every earlier key has tied. It checks
        /// MinWeight, Iters, ContributionValidation, BestContiguous and then UpdatedAt, and returns
        /// the first nonzero result unchanged.
        /// </summary>
        internal static int CompareQualityConfigTail(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            int result;
            // comp is used only in the NaN fallback of the MinWeight comparison just below.
            IComparer comp = LanguagePrimitives.GenericComparer;
            double left = @this.MinWeight;
            double right = obj.MinWeight;
            // Ordinary values are settled by the three operators; for example, 1.5 against 2.0
            // gives -1. When either side is NaN, all three tests fail, and only then does the
            // generic comparison decide the result.
            result = left < right
                    ? -1
                    : left > right
                    ? 1
                    : left == right
                    ? 0
                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            // Any nonzero result is final. Later keys act only as tie-breakers.
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    int countResult;
                    int leftCount = @this.Iters;
                    int rightCount = obj.Iters;
                    // Subtracting two 0/1 flags gives -1, 0 or 1 and cannot overflow, which a
                    // plain leftCount - rightCount could. For Iters 3 against 7: 0 - 1 = -1.
                    countResult = (leftCount > rightCount
                               ? 1
                               : 0) - (leftCount < rightCount
                               ? 1
                               : 0);
                    if (countResult < 0)
                    {
                        return countResult;
                    }
                    else
                    {
                        if (countResult > 0)
                        {
                            return countResult;
                        }
                        else
                        {
                            // leftCount is reused here to hold an option comparison rather than a
                            // count. Under F# generic comparison, None orders before Some, and
                            // Some false orders before Some true.
                            leftCount = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.ContributionValidation, obj.ContributionValidation);
                            if (leftCount < 0)
                            {
                                return leftCount;
                            }
                            else
                            {
                                if (leftCount > 0)
                                {
                                    return leftCount;
                                }
                                else
                                {
                                    // rightCount is reused in the same way for BestContiguous,
                                    // with the same None-first ordering.
                                    rightCount = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.BestContiguous, obj.BestContiguous);
                                    if (rightCount < 0)
                                    {
                                        return rightCount;
                                    }
                                    else
                                    {
                                        if (rightCount > 0)
                                        {
                                            return rightCount;
                                        }
                                        else
                                        {
                                            // Final tie-breaker. DateTime.Compare compares ticks
                                            // and ignores Kind, so this returns 0 only when every
                                            // key in the chain has tied.
                                            return DateTime.Compare(@this.UpdatedAt, obj.UpdatedAt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Middle stage of the ordering. n is the StarCount result from CompareQualityConfigCore,
        /// which calls here only with n &gt;= 0. A positive n is returned at once; n == 0 moves on
        /// to Snr, then Background, then the tail stage.
        /// </summary>
        internal static int CompareQualityConfigMid(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            else
            {
                int result;
                IComparer comp = LanguagePrimitives.GenericComparer;
                double left = @this.Snr;
                double right = obj.Snr;
                // Same NaN-aware double comparison as in the other stages. For example, Snr 12.0
                // against 9.5 returns 1 immediately.
                result = left < right
                        ? -1
                        : left > right
                        ? 1
                        : left == right
                        ? 0
                        : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        // The locals and comp are reused for Background. This runs only when Snr
                        // tied exactly.
                        left = @this.Background;
                        right = obj.Background;
                        result = left < right
                                ? -1
                                : left > right
                                ? 1
                                : left == right
                                ? 0
                                : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                        if (result < 0)
                        {
                            return result;
                        }
                        else
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            else
                            {
                                // Both Snr and Background tied, so the rest of the decision is
                                // left to the tail stage.
                                return CompareQualityConfigTail(@this, obj, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Second stage of the ordering, called after FilterName, IsTargetWide and Fwhm have tied.
        /// It compares Hfr, then Eccentricity, then StarCount, the last read into double locals.
        /// </summary>
        internal static int CompareQualityConfigCore(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            int result;
            IComparer comp = LanguagePrimitives.GenericComparer;
            double left = @this.Hfr;
            double right = obj.Hfr;
            result = left < right
                    ? -1
                    : left > right
                    ? 1
                    : left == right
                    ? 0
                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    left = @this.Eccentricity;
                    right = obj.Eccentricity;
                    // Eccentricity is consulted only when Hfr compared exactly equal. A result
                    // decided by the NaN fallback for Hfr that is nonzero stops the chain.
                    result = left < right
                            ? -1
                            : left > right
                            ? 1
                            : left == right
                            ? 0
                            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                    if (result < 0)
                    {
                        return result;
                    }
                    else
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        else
                        {
                            left = @this.StarCount;
                            right = obj.StarCount;
                            result = left < right
                                    ? -1
                                    : left > right
                                    ? 1
                                    : left == right
                                    ? 0
                                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                            // Only a negative StarCount result is returned here. Zero or positive
                            // values go to CompareQualityConfigMid, which returns the positive
                            // ones and continues on zero.
                            if (result < 0)
                            {
                                return result;
                            }
                            else
                            {
                                return CompareQualityConfigMid(@this, obj, result, null);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Entry point of the full ordering. n is a prior result from the caller, and a nonzero
        /// value short-circuits. Otherwise the order is cvu (ordinal string), cvv, cvw, and then
        /// the core stages. cvr, cvs and cvt never take part in the ordering.
        /// </summary>
        internal static int CompareQualityConfigAll(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            else
            {
                // CompareOrdinal compares UTF-16 code units, so "B" (66) orders before "a" (97). A
                // null name orders before any non-null one, and two nulls tie. Only the sign of
                // the result is meaningful.
                int nameResult = string.CompareOrdinal(@this.FilterName, obj.FilterName);
                if (nameResult < 0)
                {
                    return nameResult;
                }
                else
                {
                    if (nameResult > 0)
                    {
                        return nameResult;
                    }
                    else
                    {
                        // comp is needed only for the NaN fallback of the Fwhm comparison.
                        IComparer comp = LanguagePrimitives.GenericComparer;
                        bool a = @this.IsTargetWide;
                        bool b = obj.IsTargetWide;
                        // Converting the flags to 0/1 and subtracting puts false before true. For
                        // false against true: 0 - 1 = -1.
                        int result = (a
                                       ? 1
                                       : 0) - (b
                                       ? 1
                                       : 0);
                        if (result < 0)
                        {
                            return result;
                        }
                        else
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            else
                            {
                                double c = @this.Fwhm;
                                double d = obj.Fwhm;
                                // Fwhm is the last key handled in this method. A tie hands the
                                // rest of the ordering to CompareQualityConfigCore.
                                result = c < d
                                        ? -1
                                        : c > d
                                        ? 1
                                        : c == d
                                        ? 0
                                        : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, c, d);
                                if (result < 0)
                                {
                                    return result;
                                }
                                else
                                {
                                    if (result > 0)
                                    {
                                        return result;
                                    }
                                    else
                                    {
                                        // FilterName, IsTargetWide and Fwhm all tied, so the
                                        // decision continues with the core stage.
                                        return CompareQualityConfigCore(@this, obj, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Same key order as CompareQualityConfigTail, but the caller's comp is used for the NaN
        /// fallback and for both option comparisons. A custom comparer can change only those cases;
        /// Iters and UpdatedAt never see it.
        /// </summary>
        internal static int CompareQualityConfigTailWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, Unit unitVar)
        {
            int result;
            double left = @this.MinWeight;
            double right = objTemp.MinWeight;
            result = left < right
                    ? -1
                    : left > right
                    ? 1
                    : left == right
                    ? 0
                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    int leftCount;
                    int rightCount;
                    leftCount = @this.Iters;
                    rightCount = objTemp.Iters;
                    // Same flag subtraction as in CompareQualityConfigTail. For Iters 10 against
                    // 4: 1 - 0 = 1.
                    result = (leftCount > rightCount
                               ? 1
                               : 0) - (leftCount < rightCount
                               ? 1
                               : 0);
                    if (result < 0)
                    {
                        return result;
                    }
                    else
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        else
                        {
                            // The caller's comp decides how None and Some values of
                            // ContributionValidation compare.
                            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.ContributionValidation, objTemp.ContributionValidation);
                            if (result < 0)
                            {
                                return result;
                            }
                            else
                            {
                                if (result > 0)
                                {
                                    return result;
                                }
                                else
                                {
                                    // BestContiguous is compared through comp only when
                                    // ContributionValidation tied.
                                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.BestContiguous, objTemp.BestContiguous);
                                    if (result < 0)
                                    {
                                        return result;
                                    }
                                    else
                                    {
                                        if (result > 0)
                                        {
                                            return result;
                                        }
                                        else
                                        {
                                            // UpdatedAt is compared by ticks without going through
                                            // comp.
                                            return DateTime.Compare(@this.UpdatedAt, objTemp.UpdatedAt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Comparer-taking version of CompareQualityConfigMid. n comes from
        /// CompareQualityConfigCoreWith, which passes only non-negative values, so a positive n
        /// settles the order and zero continues with Snr and Background.
        /// </summary>
        internal static int CompareQualityConfigMidWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            else
            {
                int result;
                double left = @this.Snr;
                double right = objTemp.Snr;
                // comp is reached only when Snr is NaN on either side; all other values are
                // settled by the operators.
                result = left < right
                        ? -1
                        : left > right
                        ? 1
                        : left == right
                        ? 0
                        : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        left = @this.Background;
                        right = objTemp.Background;
                        result = left < right
                                ? -1
                                : left > right
                                ? 1
                                : left == right
                                ? 0
                                : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                        if (result < 0)
                        {
                            return result;
                        }
                        else
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            else
                            {
                                // The caller's comp is passed on so that the tail stage uses the
                                // same comparer.
                                return CompareQualityConfigTailWith(comp, @this, objTemp, null);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Comparer-taking version of CompareQualityConfigCore. It compares Hfr, Eccentricity and
        /// StarCount, and uses comp only for the NaN fallbacks.
        /// </summary>
        internal static int CompareQualityConfigCoreWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, Unit unitVar)
        {
            int result;
            double left = @this.Hfr;
            double right = objTemp.Hfr;
            result = left < right
                    ? -1
                    : left > right
                    ? 1
                    : left == right
                    ? 0
                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
            if (result < 0)
            {
                return result;
            }
            else
            {
                if (result > 0)
                {
                    return result;
                }
                else
                {
                    left = @this.Eccentricity;
                    right = objTemp.Eccentricity;
                    result = left < right
                            ? -1
                            : left > right
                            ? 1
                            : left == right
                            ? 0
                            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                    if (result < 0)
                    {
                        return result;
                    }
                    else
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        else
                        {
                            left = @this.StarCount;
                            right = objTemp.StarCount;
                            result = left < right
                                    ? -1
                                    : left > right
                                    ? 1
                                    : left == right
                                    ? 0
                                    : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, left, right);
                            if (result < 0)
                            {
                                return result;
                            }
                            else
                            {
                                // A non-negative StarCount result is forwarded together with comp.
                                // The Mid stage returns it if positive, or continues if zero.
                                return CompareQualityConfigMidWith(comp, @this, objTemp, result, null);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Comparer-taking entry point, with the same key order as CompareQualityConfigAll. A
        /// nonzero n from the caller is returned unchanged. FilterName and IsTargetWide are
        /// compared without comp; from Fwhm on, comp is passed through the Core, Mid and Tail
        /// "With" stages.
        /// </summary>
        internal static int CompareQualityConfigAllWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            else
            {
                // Ordinal comparison, as in the other entry point. Two null names tie, and
                // comparison moves on to IsTargetWide.
                int result = string.CompareOrdinal(@this.FilterName, objTemp.FilterName);
                if (result < 0)
                {
                    return result;
                }
                else
                {
                    if (result > 0)
                    {
                        return result;
                    }
                    else
                    {
                        bool a = @this.IsTargetWide;
                        bool b = objTemp.IsTargetWide;
                        result = (a
                                  ? 1
                                  : 0) - (b
                                  ? 1
                                  : 0);
                        if (result < 0)
                        {
                            return result;
                        }
                        else
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            else
                            {
                                double c = @this.Fwhm;
                                double d = objTemp.Fwhm;
                                // Fwhm uses comp only when one side is NaN. On a tie, comp goes on
                                // into the core stage.
                                result = c < d
                                        ? -1
                                        : c > d
                                        ? 1
                                        : c == d
                                        ? 0
                                        : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, c, d);
                                if (result < 0)
                                {
                                    return result;
                                }
                                else
                                {
                                    if (result > 0)
                                    {
                                        return result;
                                    }
                                    else
                                    {
                                        return CompareQualityConfigCoreWith(comp, @this, objTemp, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Folds every field from UpdatedAt down to Id, including TargetName, InstallationId and
        /// Id, which the ordering never reads. Value fields and options go through comp, the
        /// strings use their own GetHashCode, and because Combine is order-sensitive, reordering
        /// these lines changes every hash.
        /// </summary>
        internal static int HashQualityConfig(IEqualityComparer comp, IntegrationQualityConfigRecord @this, Unit unitVar)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.UpdatedAt));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.BestContiguous));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.ContributionValidation));
            // Iters goes in as its raw int value, with no comparer involved.
            hash = Combine(hash, @this.Iters);
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.MinWeight));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Background));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Snr));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.StarCount));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Eccentricity));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Hfr));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Fwhm));
            // The flag goes in as 1 or 0.
            hash = Combine(hash, @this.IsTargetWide
                ? 1
                : 0);
            // Each string adds its own hash code, or 0 when it is null.
            hash = Combine(hash, @this.FilterName != null
                ? ((object)@this.FilterName).GetHashCode()
                : 0);
            hash = Combine(hash, @this.TargetName != null
                ? ((object)@this.TargetName).GetHashCode()
                : 0);
            hash = Combine(hash, @this.InstallationId != null
                ? ((object)@this.InstallationId).GetHashCode()
                : 0);
            hash = Combine(hash, @this.Id != null ? ((object)@this.Id).GetHashCode() : 0);
            return hash;
        }
        
        /// <summary>
        /// Checks Eccentricity, StarCount, Snr, Background, MinWeight and Iters with ==, then the
        /// two options through comp, then UpdatedAt, and stops at the first mismatch. Because == is
        /// used, a NaN in any of the double fields makes the result false, even when a record is
        /// compared with itself.
        /// </summary>
        internal static bool EqualQualityConfigWith(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, IEqualityComparer comp, Unit unitVar)
        {
            // The chain of nested ifs works as a short-circuit AND: each inner test runs only when
            // the outer one passed.
            if (@this.Eccentricity == obj.Eccentricity)
            {
                if (@this.StarCount == obj.StarCount)
                {
                    if (@this.Snr == obj.Snr)
                    {
                        if (@this.Background == obj.Background)
                        {
                            if (@this.MinWeight == obj.MinWeight)
                            {
                                if (@this.Iters == obj.Iters)
                                {
                                    // Only the option fields use comp, so the comparer's rule for
                                    // options decides this step.
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.ContributionValidation, obj.ContributionValidation))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.BestContiguous, obj.BestContiguous))
                                        {
                                            // DateTime.Equals compares ticks only; two values with
                                            // the same ticks but different Kind count as equal.
                                            return DateTime.Equals(@this.UpdatedAt, obj.UpdatedAt);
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
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Second half of the NaN-tolerant equality. It checks Snr, Background, MinWeight, Iters,
        /// both options and UpdatedAt, and is called only from EqualQualityConfigCore after its
        /// four fields matched.
        /// </summary>
        internal static bool EqualQualityConfigTail(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            double left;
            double right;
            bool valEq;
            bool valEq_2;
            bool valEq_3;
            left = @this.Snr;
            right = obj.Snr;
            // Treats two NaNs as equal. Both NaN: == is false, but both self-inequalities are
            // true, so the result is true. Only one NaN: false. Otherwise the result is the plain
            // ==.
            valEq = left == right || left != left && right != right;
            if (valEq)
            {
                left = @this.Background;
                right = obj.Background;
                // valEq_2 is set here and reused at the option step further down.
                valEq_2 = left == right || left != left && right != right;
                if (valEq_2)
                {
                    left = @this.MinWeight;
                    right = obj.MinWeight;
                    valEq_3 = left == right || left != left && right != right;
                    if (valEq_3)
                    {
                        // Iters is compared with == because the NaN rule is not needed for it.
                        if (@this.Iters == obj.Iters)
                        {
                            // Equivalence-relation equality: None equals None, and Some x equals
                            // Some y when x equals y. No comparer is involved.
                            valEq_2 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.ContributionValidation, obj.ContributionValidation);
                            if (valEq_2)
                            {
                                valEq_3 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.BestContiguous, obj.BestContiguous);
                                if (valEq_3)
                                {
                                    // Reached only when every earlier field matched. The result
                                    // then depends solely on the tick values of UpdatedAt.
                                    return DateTime.Equals(@this.UpdatedAt, obj.UpdatedAt);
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
        
        /// <summary>
        /// Entry point of the NaN-tolerant equality. It compares Fwhm, Hfr, Eccentricity and
        /// StarCount with the same NaN rule, then delegates the remaining numeric, option and date
        /// fields to EqualQualityConfigTail. The string fields and IsTargetWide are not part of
        /// this check.
        /// </summary>
        internal static bool EqualQualityConfigCore(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            double left;
            double right;
            bool valEq;
            bool valEq_2;
            bool valEq_3;
            bool valEq_4;
            left = @this.Fwhm;
            right = obj.Fwhm;
            // Same rule as in the tail check. For example, Fwhm NaN on both sides passes, while
            // 2.1 against NaN fails at once.
            valEq = left == right || left != left && right != right;
            if (valEq)
            {
                left = @this.Hfr;
                right = obj.Hfr;
                valEq_2 = left == right || left != left && right != right;
                if (valEq_2)
                {
                    left = @this.Eccentricity;
                    right = obj.Eccentricity;
                    valEq_3 = left == right || left != left && right != right;
                    if (valEq_3)
                    {
                        left = @this.StarCount;
                        right = obj.StarCount;
                        valEq_4 = left == right || left != left && right != right;
                        if (valEq_4)
                        {
                            // All four core fields matched, so the result is whatever the tail
                            // check returns.
                            return EqualQualityConfigTail(@this, obj, null);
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
        
        /// <summary>
        /// Folds UpdatedAt, Recipe, MachineId, TargetName, InstallationId and Id in that order.
        /// Recipe gets comp through its own GetHashCode(comp), so the comparer also reaches inside
        /// the nested value; the strings use their own hash, or 0 when null.
        /// </summary>
        internal static int HashLastUsedRecipe(IEqualityComparer comp, LastUsedIntegrationRecipeRecord @this, Unit unitVar)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.UpdatedAt));
            // Recipe is hashed through its own GetHashCode(comp) rather than through the generic
            // hash helper.
            hash = Combine(hash, @this.Recipe.GetHashCode(comp));
            hash = Combine(hash, @this.MachineId != null ? ((object)@this.MachineId).GetHashCode() : 0);
            hash = Combine(hash, @this.TargetName != null ? ((object)@this.TargetName).GetHashCode() : 0);
            hash = Combine(hash, @this.InstallationId != null ? ((object)@this.InstallationId).GetHashCode() : 0);
            hash = Combine(hash, @this.Id != null ? ((object)@this.Id).GetHashCode() : 0);
            return hash;
        }

        /// <summary>
        /// Folds cxd, Recipe, cxb, cxa, cwz and Id in that order. Only cxd and Recipe see comp; cxb
        /// adds 1 or 0, and each null reference adds 0.
        /// </summary>
        internal static int HashIntegrationPreset(IEqualityComparer comp, IntegrationPresetRecord @this, Unit unitVar)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cxd));
            hash = Combine(hash, @this.Recipe.GetHashCode(comp));
            // cxb contributes 1 when true and 0 when false.
            hash = Combine(hash, @this.cxb
                ? 1
                : 0);
            // A null cxa and a null cwz both add 0, so moving a value between these two fields can
            // change the hash.
            hash = Combine(hash, @this.cxa != null ? ((object)@this.cxa).GetHashCode() : 0);
            hash = Combine(hash, @this.cwz != null ? ((object)@this.cwz).GetHashCode() : 0);
            hash = Combine(hash, @this.Id != null ? ((object)@this.Id).GetHashCode() : 0);
            return hash;
        }

        /// <summary>
        /// Mixes value into a running hash as -1640531527 + value + (hash &lt;&lt; 6) + (hash
        /// &gt;&gt; 2). For example, Combine(4, 10) = -1640531527 + (10 + 256 + 1) = -1640531260.
        /// In C#'s default unchecked context the sums wrap on overflow, and &gt;&gt; keeps the sign
        /// of a negative hash. The mix is not symmetric, so the order of calls matters.
        /// </summary>
        private static int Combine(int hash, int value) =>
            -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }
}
