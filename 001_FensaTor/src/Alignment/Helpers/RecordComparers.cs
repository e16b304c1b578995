namespace Alignment.Helpers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Microsoft.FSharp.Core;
    using FensaTor.Desktop;
    using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
    
    static class RecordComparers
    {
        /// <summary>
        /// Hash for target records. The fields go from cvg down to cva, and each one passes through
        /// Combine, so the order is significant. A null reference field contributes 0.
        /// </summary>
        internal static int HashTargetRecord(IEqualityComparer comp, TargetRecord @this, Unit unitVar)
        {
            int hash = 0;
            // cvg and cvf go through the supplied comparer, so their hashing follows comp; the
            // reference fields below use their own GetHashCode.
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvg));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvf));
            hash = Combine(hash, @this.cve != null ? ((object)@this.cve).GetHashCode() : 0);
            hash = Combine(hash, @this.cvd != null ? ((object)@this.cvd).GetHashCode() : 0);
            hash = Combine(hash, @this.cvc != null ? ((object)@this.cvc).GetHashCode() : 0);
            hash = Combine(hash, @this.cvb != null ? ((object)@this.cvb).GetHashCode() : 0);
            hash = Combine(hash, @this.cva != null ? ((object)@this.cva).GetHashCode() : 0);
            return hash;
        }
        
        /// <summary>
        /// Last stage of the ordering for quality-config records: cwc, then cwd, then the two
        /// optional flags cwe and cwf, then the timestamp cwg. Each stage returns at the first
        /// non-zero result, so earlier fields always dominate later ones.
        /// </summary>
        internal static int CompareQualityConfigTail(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            int result;
            IComparer comp = LanguagePrimitives.GenericComparer;
            double left = @this.cwc;
            double right = obj.cwc;
            // Plain operators decide all ordinary cases; only when neither is less, greater or
            // equal (a NaN is involved) does it fall back to the F# generic comparer, which gives
            // NaN a fixed position instead of reporting it as equal to everything.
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
                    int countResult;
                    int leftCount = @this.cwd;
                    int rightCount = obj.cwd;
                    // Computes (left > right) - (left < right) instead of leftCount - rightCount
                    // so the result stays -1, 0 or 1 and cannot overflow. Example: int.MinValue
                    // minus 1 would wrap to a positive number, while this gives -1.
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
                            // Optional flags go through the generic comparer so None and Some are
                            // ordered consistently; a plain reference comparison would fail on
                            // None values.
                            leftCount = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.cwe, obj.cwe);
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
                                    rightCount = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.cwf, obj.cwf);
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
                                            // Uses DateTime.Compare, which looks only at ticks, so
                                            // two times with the same ticks but a different Kind
                                            // compare as equal.
                                            return DateTime.Compare(@this.cwg, obj.cwg);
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
        /// Middle stage: n is the result carried over from the cvz comparison. A positive n is
        /// returned at once. A zero n continues with cwa, cwb and then the tail stage.
        /// </summary>
        internal static int CompareQualityConfigMid(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, int n, Unit unitVar)
        {
            // The caller has already returned negative values, so only zero or positive values
            // reach this point.
            if (n > 0)
            {
                return n;
            }
            else
            {
                int result;
                IComparer comp = LanguagePrimitives.GenericComparer;
                double left = @this.cwa;
                double right = obj.cwa;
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
                        left = @this.cwb;
                        right = obj.cwb;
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
                                return CompareQualityConfigTail(@this, obj, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Core stage: orders by cvx, cvy and cvz, then hands the cvz result to the middle stage,
        /// which either returns it or goes on with the remaining fields.
        /// </summary>
        internal static int CompareQualityConfigCore(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            int result;
            IComparer comp = LanguagePrimitives.GenericComparer;
            double left = @this.cvx;
            double right = obj.cvx;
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
                    left = @this.cvy;
                    right = obj.cvy;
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
                            left = @this.cvz;
                            right = obj.cvz;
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
                                return CompareQualityConfigMid(@this, obj, result, null);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Entry point of the full ordering. n is a prior result from the caller, and a positive
        /// value short-circuits. Otherwise the order is cvu (ordinal string), cvv, cvw, and then
        /// the core stages. cvr, cvs and cvt never take part in the ordering.
        /// </summary>
        internal static int CompareQualityConfigAll(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            else
            {
                // Ordinal comparison is independent of culture, so the same records sort the same
                // way on every machine. A null string orders before any non-null string.
                int nameResult = string.CompareOrdinal(@this.cvu, obj.cvu);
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
                        // This comparer is used only when a NaN reaches the fallback for cvw
                        // further down.
                        IComparer comp = LanguagePrimitives.GenericComparer;
                        bool a = @this.cvv;
                        bool b = obj.cvv;
                        // false orders before true. Subtracting the 0/1 values gives exactly -1, 0
                        // or 1.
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
                                double c = @this.cvw;
                                double d = obj.cvw;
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
        /// Same ordering as CompareQualityConfigTail, but the caller's comparer is used for the NaN
        /// fallback and for the optional flags. Keep both copies in step, or sorting with and
        /// without a comparer will disagree.
        /// </summary>
        internal static int CompareQualityConfigTailWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, Unit unitVar)
        {
            int result;
            double left = @this.cwc;
            double right = objTemp.cwc;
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
                    leftCount = @this.cwd;
                    rightCount = objTemp.cwd;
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
                            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.cwe, objTemp.cwe);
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
                                    result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.cwf, objTemp.cwf);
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
                                            return DateTime.Compare(@this.cwg, objTemp.cwg);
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
        /// Comparer-taking version of CompareQualityConfigMid. The positive-n short-circuit and the
        /// field order must stay the same.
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
                double left = @this.cwa;
                double right = objTemp.cwa;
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
                        left = @this.cwb;
                        right = objTemp.cwb;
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
                                return CompareQualityConfigTailWith(comp, @this, objTemp, null);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Comparer-taking version of CompareQualityConfigCore. The field order cvx, cvy, cvz must
        /// match the version without a comparer.
        /// </summary>
        internal static int CompareQualityConfigCoreWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, Unit unitVar)
        {
            int result;
            double left = @this.cvx;
            double right = objTemp.cvx;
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
                    left = @this.cvy;
                    right = objTemp.cvy;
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
                            left = @this.cvz;
                            right = objTemp.cvz;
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
                                return CompareQualityConfigMidWith(comp, @this, objTemp, result, null);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Comparer-taking version of CompareQualityConfigAll. cvu is still compared ordinally here
        /// and does not go through comp.
        /// </summary>
        internal static int CompareQualityConfigAllWith(IComparer comp, IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord objTemp, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            else
            {
                int result = string.CompareOrdinal(@this.cvu, objTemp.cvu);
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
                        bool a = @this.cvv;
                        bool b = objTemp.cvv;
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
                                double c = @this.cvw;
                                double d = objTemp.cvw;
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
        /// Hashes the fields from last to first (cwg down to cvr) through Combine, so reordering
        /// these lines changes every stored hash. cvr, cvs and cvt are hashed even though neither
        /// ordering nor equality reads them. Equal records still hash alike; only collisions become
        /// more likely.
        /// </summary>
        internal static int HashQualityConfig(IEqualityComparer comp, IntegrationQualityConfigRecord @this, Unit unitVar)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cwg));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.cwf));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.cwe));
            // An int is its own hash, so it is mixed in directly.
            hash = Combine(hash, @this.cwd);
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cwc));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cwb));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cwa));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvz));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvy));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvx));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cvw));
            hash = Combine(hash, @this.cvv
                ? 1
                : 0);
            // Null reference fields add 0, so a record with a null field hashes the same as one
            // whose field contributes a zero hash.
            hash = Combine(hash, @this.cvu != null
                ? ((object)@this.cvu).GetHashCode()
                : 0);
            hash = Combine(hash, @this.cvt != null
                ? ((object)@this.cvt).GetHashCode()
                : 0);
            hash = Combine(hash, @this.cvs != null
                ? ((object)@this.cvs).GetHashCode()
                : 0);
            hash = Combine(hash, @this.cvr != null ? ((object)@this.cvr).GetHashCode() : 0);
            return hash;
        }
        
        /// <summary>
        /// Comparer-based equality over cvy through cwg. It uses == on doubles, so a NaN field
        /// never equals itself here, unlike in EqualQualityConfigCore. The optional flags use the
        /// supplied comparer.
        /// </summary>
        internal static bool EqualQualityConfigWith(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, IEqualityComparer comp, Unit unitVar)
        {
            if (@this.cvy == obj.cvy)
            {
                if (@this.cvz == obj.cvz)
                {
                    if (@this.cwa == obj.cwa)
                    {
                        if (@this.cwb == obj.cwb)
                        {
                            if (@this.cwc == obj.cwc)
                            {
                                if (@this.cwd == obj.cwd)
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.cwe, obj.cwe))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.cwf, obj.cwf))
                                        {
                                            // DateTime equality compares ticks only and ignores
                                            // Kind, which matches the ordering.
                                            return DateTime.Equals(@this.cwg, obj.cwg);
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
        /// Second half of the structural equality, covering cwa through cwg. Doubles count as equal
        /// when both are NaN (the x != x test), so a record holding NaN still equals itself and can
        /// be found in hashed sets.
        /// </summary>
        internal static bool EqualQualityConfigTail(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            double left;
            double right;
            bool valEq;
            bool valEq_2;
            bool valEq_3;
            left = @this.cwa;
            right = obj.cwa;
            // left != left is true only for NaN. So the test reads: the values are equal, or both
            // of them are NaN.
            valEq = left == right || left != left && right != right;
            if (valEq)
            {
                left = @this.cwb;
                right = obj.cwb;
                valEq_2 = left == right || left != left && right != right;
                if (valEq_2)
                {
                    left = @this.cwc;
                    right = obj.cwc;
                    valEq_3 = left == right || left != left && right != right;
                    if (valEq_3)
                    {
                        if (@this.cwd == obj.cwd)
                        {
                            // ER equality treats the optional flags structurally: None equals
                            // None, and Some values are compared by content.
                            valEq_2 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.cwe, obj.cwe);
                            if (valEq_2)
                            {
                                valEq_3 = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<bool>>(@this.cwf, obj.cwf);
                                if (valEq_3)
                                {
                                    return DateTime.Equals(@this.cwg, obj.cwg);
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
        /// First half of the structural equality: cvw through cvz, with NaN equal to NaN, then the
        /// tail. cvr through cvv are not checked, so records that differ only there compare equal.
        /// </summary>
        internal static bool EqualQualityConfigCore(IntegrationQualityConfigRecord @this, IntegrationQualityConfigRecord obj, Unit unitVar)
        {
            double left;
            double right;
            bool valEq;
            bool valEq_2;
            bool valEq_3;
            bool valEq_4;
            left = @this.cvw;
            right = obj.cvw;
            valEq = left == right || left != left && right != right;
            if (valEq)
            {
                left = @this.cvx;
                right = obj.cvx;
                valEq_2 = left == right || left != left && right != right;
                if (valEq_2)
                {
                    left = @this.cvy;
                    right = obj.cvy;
                    valEq_3 = left == right || left != left && right != right;
                    if (valEq_3)
                    {
                        left = @this.cvz;
                        right = obj.cvz;
                        valEq_4 = left == right || left != left && right != right;
                        if (valEq_4)
                        {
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
        /// Hash for last-used recipes. cws provides its own comparer-aware GetHashCode, which is
        /// what keeps nested structural values consistent with comp.
        /// </summary>
        internal static int HashLastUsedRecipe(IEqualityComparer comp, LastUsedIntegrationRecipeRecord @this, Unit unitVar)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cwt));
            hash = Combine(hash, @this.cws.GetHashCode(comp));
            hash = Combine(hash, @this.cwr != null ? ((object)@this.cwr).GetHashCode() : 0);
            hash = Combine(hash, @this.cwq != null ? ((object)@this.cwq).GetHashCode() : 0);
            hash = Combine(hash, @this.cwp != null ? ((object)@this.cwp).GetHashCode() : 0);
            hash = Combine(hash, @this.cwo != null ? ((object)@this.cwo).GetHashCode() : 0);
            return hash;
        }

        /// <summary>
        /// Hash for presets. cxb is folded in as 0 or 1, so a true and a false preset differ even
        /// when every other field matches.
        /// </summary>
        internal static int HashIntegrationPreset(IEqualityComparer comp, IntegrationPresetRecord @this, Unit unitVar)
        {
            int hash = 0;
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.cxd));
            // Must not be null: GetHashCode is called on cxc directly, with no null guard.
            hash = Combine(hash, @this.cxc.GetHashCode(comp));
            hash = Combine(hash, @this.cxb
                ? 1
                : 0);
            hash = Combine(hash, @this.cxa != null ? ((object)@this.cxa).GetHashCode() : 0);
            hash = Combine(hash, @this.cwz != null ? ((object)@this.cwz).GetHashCode() : 0);
            hash = Combine(hash, @this.cwy != null ? ((object)@this.cwy).GetHashCode() : 0);
            return hash;
        }

        /// <summary>
        /// Mixes one field hash into the running value: the golden-ratio constant plus two shifted
        /// copies of the previous hash, so field order changes the result. Example: hash 0 and
        /// value 5 give -1640531527 + 5 = -1640531522. Arithmetic wraps on overflow; no exception
        /// is thrown.
        /// </summary>
        private static int Combine(int hash, int value) =>
            -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }
}
