/*
 * Provides ordering, equality and hashing for three record types: PerformanceConfig,
 * StoredStarSettings and StoredIntegrationQualitySettings. Each compare method checks fields one
 * at a time and returns the first nonzero three-way result. Long orderings are split in two: a
 * "From" method takes the result n of earlier comparisons, passes a nonzero n straight back,
 * checks its leading fields and then calls the shorter method for the trailing ones. Most
 * comparisons come in pairs, one using the default generic comparer and one taking the caller's
 * IComparer; the field orders of each pair must stay identical. Hashes fold fields from last to
 * first with one shared shift-add step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Alignment.Helpers
{
    internal static partial class ArtifactComparers
    {
        /// <summary>
        /// Orders by cew, cex, cey and cez in that sequence, and the first difference decides. Only
        /// when all four match does the rest of the ordering come from
        /// ComparePerformanceHeadWithComparer.
        /// </summary>
        internal static int CompareConfigsWithComparer(IComparer comp, global::FensaTor.Desktop.PerformanceConfig @this, global::FensaTor.Desktop.PerformanceConfig objTemp, Unit unitVar)
        {
            var compareTo = @this;
            var compareTo2 = objTemp;
            // This is a three-way compare written with > and < rather than subtraction, so
            // operands of opposite sign cannot overflow the result.
            int num = (compareTo.cew > compareTo2.cew) ? 1 : ((compareTo.cew < compareTo2.cew) ? (-1) : 0);
            // For example, cew of 5 against 3 gives 1 and returns at once, while 3 against 3 gives
            // 0 and moves on to cex.
            if (num != 0)
            {
                return num;
            }
            var compareTo3 = @this;
            var compareTo4 = objTemp;
            // HashConfig splits cex into two 32-bit halves, so it is a 64-bit field; the > and <
            // form still yields exactly -1, 0 or 1 without narrowing it.
            num = ((compareTo3.cex > compareTo4.cex) ? 1 : ((compareTo3.cex < compareTo4.cex) ? (-1) : 0));
            if (num != 0)
            {
                return num;
            }
            var compareTo5 = @this;
            var compareTo6 = objTemp;
            // cey is compared in the same way and is reached only when both cew and cex tie.
            num = ((compareTo5.cey > compareTo6.cey) ? 1 : ((compareTo5.cey < compareTo6.cey) ? (-1) : 0));
            if (num != 0)
            {
                return num;
            }
            var compareTo7 = @this;
            var compareTo8 = objTemp;
            // cez is the last field ordered here. If it ties too, the caller's comp is passed on,
            // so the rest of the order follows the same comparer.
            num = ((compareTo7.cez > compareTo8.cez) ? 1 : ((compareTo7.cez < compareTo8.cez) ? (-1) : 0));
            if (num != 0)
            {
                return num;
            }
            // null fills the Unit parameter; callers here never read that argument.
            return ComparePerformanceHeadWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Hashes every field from cfm back to ceu, so any field that takes part in equality also
        /// moves the hash. Reordering the steps changes every hash value, and so does any hash
        /// already kept elsewhere.
        /// </summary>
        internal static int HashConfig(IEqualityComparer comp, global::FensaTor.Desktop.PerformanceConfig @this, Unit unitVar)
        {
            // The fields are folded from cfm back to ceu. The equality chains check the same set
            // of fields in the other direction, and direction does not matter for equality. A
            // field added to equality must also be added here, or equal records could hash
            // differently.
            int num = 0;
            // Each step folds one field in as seed + value + (h << 6) + (h >> 2), with seed
            // -1640531527 and int arithmetic that wraps on overflow. Starting from 0 with cfm
            // true, the first step gives -1640531527 + 1 = -1640531526.
            num = -1640531527 + ((@this.cfm ? 1 : 0) + ((num << 6) + (num >> 2)));
            // A null string contributes 0, so null and a string whose hash is 0 land on the same
            // step value.
            num = -1640531527 + ((@this.cfl?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            // A 64-bit field is folded to 32 bits by XOR-ing its low and high halves. For example,
            // 0x0000000100000002 gives 2 ^ 1 = 3.
            num = -1640531527 + (((int)@this.cfk ^ (int)(@this.cfk >> 32)) + ((num << 6) + (num >> 2)));
            // cfj is folded like cfk. Because its halves are XOR-ed, values that differ only by
            // swapped halves hash the same way: 0x0000000100000002 and 0x0000000200000001 both
            // give 3.
            num = -1640531527 + (((int)@this.cfj ^ (int)(@this.cfj >> 32)) + ((num << 6) + (num >> 2)));
            // cfi, cfh, cff and cfe are added as they stand, with no folding, so each converts
            // implicitly to int. A negative value simply adds a negative term.
            num = -1640531527 + (@this.cfi + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.cfh + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.cff + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.cfe + ((num << 6) + (num >> 2)));
            // cfd and cfc are 64-bit and are folded through XOR of their halves, like cfk.
            num = -1640531527 + (((int)@this.cfd ^ (int)(@this.cfd >> 32)) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((int)@this.cfc ^ (int)(@this.cfc >> 32)) + ((num << 6) + (num >> 2)));
            // cfb is a string, so its value comes from string.GetHashCode, and a null cfb adds 0.
            num = -1640531527 + ((@this.cfb?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            // The double is hashed through the supplied comparer rather than with a cast, so it
            // follows the same equality rules as the caller's comparer.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.cfa) + ((num << 6) + (num >> 2)));
            // cez, cey and cex are the three 64-bit fields that CompareConfigsWithComparer orders,
            // and each is folded the same way.
            num = -1640531527 + (((int)@this.cez ^ (int)(@this.cez >> 32)) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((int)@this.cey ^ (int)(@this.cey >> 32)) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((int)@this.cex ^ (int)(@this.cex >> 32)) + ((num << 6) + (num >> 2)));
            // cew, cev and ceu are added directly. Because ceu goes in last with no later mixing,
            // raising ceu by 1 raises the final hash by exactly 1.
            num = -1640531527 + (@this.cew + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.cev + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.ceu + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Compares cfd through cfm, stopping at the first mismatch. cfg is not part of this check,
        /// and it is also missing from HashConfig.
        /// </summary>
        internal static bool EqualsConfigLateFields(global::FensaTor.Desktop.PerformanceConfig @this, global::FensaTor.Desktop.PerformanceConfig obj, Unit unitVar)
        {
            // There is one nested if per field, so evaluation stops at the first unequal field.
            // Each return false below is the early exit for the level that failed.
            if (@this.cfd == obj.cfd)
            {
                if (@this.cfe == obj.cfe)
                {
                    if (@this.cff == obj.cff)
                    {
                        if (@this.cfh == obj.cfh)
                        {
                            if (@this.cfi == obj.cfi)
                            {
                                if (@this.cfj == obj.cfj)
                                {
                                    if (@this.cfk == obj.cfk)
                                    {
                                        // The static string.Equals treats two nulls as equal and
                                        // null against non-null as unequal. Otherwise it compares
                                        // the characters ordinally.
                                        if (string.Equals(@this.cfl, obj.cfl))
                                        {
                                            // cfm is a bool, as the ?1:0 in HashConfig shows. Its
                                            // comparison decides the result only when every
                                            // earlier field matched.
                                            return @this.cfm == obj.cfm;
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
        /// Checks ceu through cfc, then hands off to EqualsConfigLateFields for the rest. This
        /// gives equality over every field that HashConfig hashes.
        /// </summary>
        internal static bool EqualsConfigEarlyFields(global::FensaTor.Desktop.PerformanceConfig @this, global::FensaTor.Desktop.PerformanceConfig obj, Unit unitVar)
        {
            // ceu through cez are numeric fields compared with plain ==, so the match is exact,
            // with no tolerance.
            if (@this.ceu == obj.ceu)
            {
                if (@this.cev == obj.cev)
                {
                    if (@this.cew == obj.cew)
                    {
                        if (@this.cex == obj.cex)
                        {
                            if (@this.cey == obj.cey)
                            {
                                if (@this.cez == obj.cez)
                                {
                                    // Plain double equality: if both records hold NaN here the
                                    // result is false, unlike the float-field path, which treats
                                    // NaN as equal to NaN.
                                    if (@this.cfa == obj.cfa)
                                    {
                                        // cfb goes through the static string.Equals, so two null
                                        // strings count as equal.
                                        if (string.Equals(@this.cfb, obj.cfb))
                                        {
                                            if (@this.cfc == obj.cfc)
                                            {
                                                // The handoff comes right after cfc, so cfd through
                                                // cfm are checked only in EqualsConfigLateFields. No
                                                // field is tested twice on this path.
                                                return EqualsConfigLateFields(@this, obj, null);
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
        /// Covers cfc through cfm. EqualsConfigFloatFields reaches this after cfb, so cfc is
        /// checked here instead of there.
        /// </summary>
        internal static bool EqualsConfigMidFields(global::FensaTor.Desktop.PerformanceConfig @this, global::FensaTor.Desktop.PerformanceConfig obj, Unit unitVar)
        {
            // Apart from this leading cfc test, the chain matches EqualsConfigLateFields step for
            // step. A field added to config equality needs adding to both methods and to
            // HashConfig.
            if (@this.cfc == obj.cfc)
            {
                if (@this.cfd == obj.cfd)
                {
                    if (@this.cfe == obj.cfe)
                    {
                        if (@this.cff == obj.cff)
                        {
                            if (@this.cfh == obj.cfh)
                            {
                                if (@this.cfi == obj.cfi)
                                {
                                    if (@this.cfj == obj.cfj)
                                    {
                                        if (@this.cfk == obj.cfk)
                                        {
                                            // As in the late-field chain, null cfl values on both
                                            // sides count as equal here.
                                            if (string.Equals(@this.cfl, obj.cfl))
                                            {
                                                return @this.cfm == obj.cfm;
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
        /// This is the equality variant where NaN in cfa equals NaN. The other paths use plain ==
        /// and differ only in how they treat NaN.
        /// </summary>
        internal static bool EqualsConfigFloatFields(global::FensaTor.Desktop.PerformanceConfig @this, global::FensaTor.Desktop.PerformanceConfig obj, Unit unitVar)
        {
            // ceu through cez are compared exactly as in EqualsConfigEarlyFields. Only the cfa
            // test below differs from that path.
            if (@this.ceu == obj.ceu)
            {
                if (@this.cev == obj.cev)
                {
                    if (@this.cew == obj.cew)
                    {
                        if (@this.cex == obj.cex)
                        {
                            if (@this.cey == obj.cey)
                            {
                                if (@this.cez == obj.cez)
                                {
                                    // Worked cases: 1.5 and 1.5 pass the first test. NaN and NaN
                                    // fail it but pass the second. 1.5 and NaN fail both and
                                    // return false. +0.0 and -0.0 pass, because == treats them as
                                    // equal.
                                    double cfA = @this.cfa;
                                    double cfA2 = obj.cfa;
                                    // NaN never equals itself, so this also treats two NaN values
                                    // as equal; without the second test a record holding NaN would
                                    // not equal a copy of itself.
                                    if (cfA == cfA2 || (cfA != cfA && cfA2 != cfA2))
                                    {
                                        // cfb is the last field this method checks itself.
                                        // Everything from cfc onward is settled by
                                        // EqualsConfigMidFields.
                                        if (string.Equals(@this.cfb, obj.cfb))
                                        {
                                            return EqualsConfigMidFields(@this, obj, null);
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
        /// Compares the trailing fields ColumnTruncationFractionMax, SharpnessMin, RoundnessMin, MinimumStarCount and FlatFieldHotPixelSigmaThreshold with the default generic
        /// comparer. The option values order None before Some, and Some values compare by the value
        /// they hold.
        /// </summary>
        internal static int CompareStarSettings(global::FensaTor.Desktop.StoredStarSettings @this, global::FensaTor.Desktop.StoredStarSettings obj, Unit unitVar)
        {
            // With the default comparer, Some 0.2 against Some 0.5 gives a negative result and
            // returns at once. Some 0.5 against None gives a positive one.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.ColumnTruncationFractionMax, obj.ColumnTruncationFractionMax);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.SharpnessMin, obj.SharpnessMin);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.RoundnessMin, obj.RoundnessMin);
            if (num3 != 0)
            {
                return num3;
            }
            // MinimumStarCount is the only int option in this chain. Some 3 against Some 10 orders
            // first, because the ints are compared by value.
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.MinimumStarCount, obj.MinimumStarCount);
            if (num4 != 0)
            {
                return num4;
            }
            // The last field's result is returned as it is, so two records that match on all five
            // fields give 0.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.FlatFieldHotPixelSigmaThreshold, obj.FlatFieldHotPixelSigmaThreshold);
        }

        /// <summary>
        /// n carries the result of any earlier field comparisons. A nonzero n is returned
        /// unchanged, so later fields never override an earlier difference.
        /// </summary>
        internal static int CompareStarSettingsFrom(global::FensaTor.Desktop.StoredStarSettings @this, global::FensaTor.Desktop.StoredStarSettings obj, int n, Unit unitVar)
        {
            // For example, -1 from an earlier field passes straight back and none of the fields
            // below are read. Only n = 0 lets these fields take part.
            if (n != 0)
            {
                return n;
            }
            // The earlier fields are compared first; CompareStarSettings then breaks any remaining
            // tie.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.FwhmMaximumPx, obj.FwhmMaximumPx);
            // FwhmMaximumPx leads this part of the order. For example, Some 3.0 against Some 4.5
            // returns a negative result without looking further.
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.BackgroundEccentricityMax, obj.BackgroundEccentricityMax);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.MassBelowFocusFractionMax, obj.MassBelowFocusFractionMax);
            if (num3 != 0)
            {
                return num3;
            }
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.MassAboveFocusFractionMax, obj.MassAboveFocusFractionMax);
            if (num4 != 0)
            {
                return num4;
            }
            // Neither this method nor CompareStarSettings reads FwhmMinimumPx or
            // HfrLateNightImprovementFraction. Any ordering on those two fields can only arrive
            // through n.
            return CompareStarSettings(@this, obj, null);
        }

        /// <summary>
        /// Does the same work as CompareStarSettings but with the caller's comparer, so a custom
        /// comparer also governs how the double values inside the options are ordered.
        /// </summary>
        internal static int CompareStarSettingsWithComparer(IComparer comp, global::FensaTor.Desktop.StoredStarSettings @this, global::FensaTor.Desktop.StoredStarSettings objTemp, Unit unitVar)
        {
            // The field order must match CompareStarSettings exactly: ColumnTruncationFractionMax,
            // SharpnessMin, RoundnessMin, MinimumStarCount, then FlatFieldHotPixelSigmaThreshold.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ColumnTruncationFractionMax, objTemp.ColumnTruncationFractionMax);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.SharpnessMin, objTemp.SharpnessMin);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.RoundnessMin, objTemp.RoundnessMin);
            if (num3 != 0)
            {
                return num3;
            }
            // MinimumStarCount is compared as an int option under comp, while the other fields
            // here are double options.
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.MinimumStarCount, objTemp.MinimumStarCount);
            if (num4 != 0)
            {
                return num4;
            }
            // The last result is returned directly, so full agreement under comp yields 0.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.FlatFieldHotPixelSigmaThreshold, objTemp.FlatFieldHotPixelSigmaThreshold);
        }

        /// <summary>
        /// This is the comparer-driven version of CompareStarSettingsFrom. Keep the two field
        /// orders in step, or the two kinds of sort will disagree.
        /// </summary>
        internal static int CompareStarSettingsFromWithComparer(IComparer comp, global::FensaTor.Desktop.StoredStarSettings @this, global::FensaTor.Desktop.StoredStarSettings objTemp, int n, Unit unitVar)
        {
            // A nonzero n from earlier fields is returned without consulting comp.
            if (n != 0)
            {
                return n;
            }
            // These are the same four leading fields, in the same order, as
            // CompareStarSettingsFrom.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.FwhmMaximumPx, objTemp.FwhmMaximumPx);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.BackgroundEccentricityMax, objTemp.BackgroundEccentricityMax);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MassBelowFocusFractionMax, objTemp.MassBelowFocusFractionMax);
            if (num3 != 0)
            {
                return num3;
            }
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MassAboveFocusFractionMax, objTemp.MassAboveFocusFractionMax);
            if (num4 != 0)
            {
                return num4;
            }
            // comp is passed on to the trailing fields as well, so a single comparer governs the
            // whole order.
            return CompareStarSettingsWithComparer(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Hashes FlatFieldHotPixelSigmaThreshold back to HfrLateNightImprovementFraction. Every option field goes through the supplied comparer, so the
        /// hash stays consistent with comparer-based equality.
        /// </summary>
        internal static int HashStarSettings(IEqualityComparer comp, global::FensaTor.Desktop.StoredStarSettings @this, Unit unitVar)
        {
            // Hashing uses the same seed and shift-add step as HashConfig, over eleven option
            // fields. That includes FwhmMinimumPx and HfrLateNightImprovementFraction, which the
            // compare methods here do not read.
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.FlatFieldHotPixelSigmaThreshold) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.MinimumStarCount) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.RoundnessMin) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.SharpnessMin) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ColumnTruncationFractionMax) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MassAboveFocusFractionMax) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MassBelowFocusFractionMax) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.BackgroundEccentricityMax) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.FwhmMaximumPx) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.FwhmMinimumPx) + ((num << 6) + (num >> 2)));
            // HfrLateNightImprovementFraction is folded in last. A change in its hash therefore
            // moves the result by the same amount.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.HfrLateNightImprovementFraction) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// This equality check starts at BackgroundEccentricityMax and does not look at HfrLateNightImprovementFraction, FwhmMinimumPx or FwhmMaximumPx. Records that
        /// differ only in those fields compare equal here.
        /// </summary>
        internal static bool EqualStarSettingsWithComparer(global::FensaTor.Desktop.StoredStarSettings @this, global::FensaTor.Desktop.StoredStarSettings obj, IEqualityComparer comp, Unit unitVar)
        {
            // Each field is tested through comp. Whether Some NaN matches Some NaN here depends on
            // comp's equality, not on a fixed rule.
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.BackgroundEccentricityMax, obj.BackgroundEccentricityMax))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MassBelowFocusFractionMax, obj.MassBelowFocusFractionMax))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MassAboveFocusFractionMax, obj.MassAboveFocusFractionMax))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ColumnTruncationFractionMax, obj.ColumnTruncationFractionMax))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.SharpnessMin, obj.SharpnessMin))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.RoundnessMin, obj.RoundnessMin))
                                {
                                    // This is the only int option in the chain, and it is also
                                    // tested through comp.
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.MinimumStarCount, obj.MinimumStarCount))
                                    {
                                        // The last of the eight fields checked gives the result
                                        // directly, so the method returns true only when all eight
                                        // match.
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.FlatFieldHotPixelSigmaThreshold, obj.FlatFieldHotPixelSigmaThreshold);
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
        /// Uses ER equality, the F# mode in which NaN inside Some equals NaN, so a record holding
        /// NaN still equals itself. It starts at FwhmMinimumPx, so HfrLateNightImprovementFraction is not compared.
        /// </summary>
        internal static bool EqualStarSettings(global::FensaTor.Desktop.StoredStarSettings @this, global::FensaTor.Desktop.StoredStarSettings obj, Unit unitVar)
        {
            // Ten fields are checked, from FwhmMinimumPx to FlatFieldHotPixelSigmaThreshold. For
            // example, Some NaN against Some NaN passes, and None against Some 1.0 fails.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.FwhmMinimumPx, obj.FwhmMinimumPx))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.FwhmMaximumPx, obj.FwhmMaximumPx))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.BackgroundEccentricityMax, obj.BackgroundEccentricityMax))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.MassBelowFocusFractionMax, obj.MassBelowFocusFractionMax))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.MassAboveFocusFractionMax, obj.MassAboveFocusFractionMax))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.ColumnTruncationFractionMax, obj.ColumnTruncationFractionMax))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.SharpnessMin, obj.SharpnessMin))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.RoundnessMin, obj.RoundnessMin))
                                        {
                                            // MinimumStarCount is an int option, so ER equality is
                                            // simply value equality here.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.MinimumStarCount, obj.MinimumStarCount))
                                            {
                                                // The final field's equality is the method's result.
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.FlatFieldHotPixelSigmaThreshold, obj.FlatFieldHotPixelSigmaThreshold);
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
        /// Orders by Background, MinWeight, Iters, ContributionValidation and BestContiguous. For the boolean options, None sorts before
        /// Some(false), and Some(false) sorts before Some(true).
        /// </summary>
        internal static int CompareIntegrationSettings(global::FensaTor.Desktop.StoredIntegrationQualitySettings @this, global::FensaTor.Desktop.StoredIntegrationQualitySettings obj, Unit unitVar)
        {
            // Background leads the order. For example, Some 2.0 against Some 3.0 returns a
            // negative result at once.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.Background, obj.Background);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.MinWeight, obj.MinWeight);
            if (num2 != 0)
            {
                return num2;
            }
            // Iters is an int option compared by value, so Some 5 orders after Some 2.
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.Iters, obj.Iters);
            if (num3 != 0)
            {
                return num3;
            }
            // ContributionValidation decides only when Background, MinWeight and Iters all tie.
            // For example, Some true against None gives a positive result.
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.ContributionValidation, obj.ContributionValidation);
            if (num4 != 0)
            {
                return num4;
            }
            // BestContiguous is the last field, and its result is returned as it is.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.BestContiguous, obj.BestContiguous);
        }

        /// <summary>
        /// A nonzero n from an earlier comparison wins outright. Otherwise Hfr through Snr are
        /// compared, and CompareIntegrationSettings settles the remainder.
        /// </summary>
        internal static int CompareIntegrationSettingsFrom(global::FensaTor.Desktop.StoredIntegrationQualitySettings @this, global::FensaTor.Desktop.StoredIntegrationQualitySettings obj, int n, Unit unitVar)
        {
            // A nonzero n returns untouched. With n = 0 the four leading fields below are
            // compared.
            if (n != 0)
            {
                return n;
            }
            // Hfr, Eccentricity, StarCount and Snr are all double options. Here StarCount is a
            // double, unlike MinimumStarCount in the star settings.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.Hfr, obj.Hfr);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.Eccentricity, obj.Eccentricity);
            if (num2 != 0)
            {
                return num2;
            }
            // StarCount is a double option, so Some 12.0 against Some 12.5 already differs.
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.StarCount, obj.StarCount);
            if (num3 != 0)
            {
                return num3;
            }
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.Snr, obj.Snr);
            if (num4 != 0)
            {
                return num4;
            }
            // Once the four leading fields tie, Background through BestContiguous settle the
            // order.
            return CompareIntegrationSettings(@this, obj, null);
        }

        /// <summary>
        /// This is the comparer-aware twin of CompareIntegrationSettings; its field order must
        /// match that method's.
        /// </summary>
        internal static int CompareIntegrationSettingsWithComparer(IComparer comp, global::FensaTor.Desktop.StoredIntegrationQualitySettings @this, global::FensaTor.Desktop.StoredIntegrationQualitySettings objTemp, Unit unitVar)
        {
            // The order must match CompareIntegrationSettings field for field: Background,
            // MinWeight, Iters, ContributionValidation, BestContiguous.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Background, objTemp.Background);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.MinWeight, objTemp.MinWeight);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.Iters, objTemp.Iters);
            if (num3 != 0)
            {
                return num3;
            }
            // The bool options are ordered through comp, so comp also decides how false compares
            // with true inside Some.
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.ContributionValidation, objTemp.ContributionValidation);
            if (num4 != 0)
            {
                return num4;
            }
            // The last field's result is returned directly, and 0 means every field tied under
            // comp.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(comp, @this.BestContiguous, objTemp.BestContiguous);
        }

        /// <summary>
        /// This is the comparer-aware twin of CompareIntegrationSettingsFrom. It returns n
        /// unchanged when n is nonzero.
        /// </summary>
        internal static int CompareIntegrationSettingsFromWithComparer(IComparer comp, global::FensaTor.Desktop.StoredIntegrationQualitySettings @this, global::FensaTor.Desktop.StoredIntegrationQualitySettings objTemp, int n, Unit unitVar)
        {
            // A nonzero n passes straight back, as in CompareIntegrationSettingsFrom.
            if (n != 0)
            {
                return n;
            }
            // Hfr, Eccentricity, StarCount and Snr lead here in the same order as the
            // default-comparer version.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Hfr, objTemp.Hfr);
            if (num != 0)
            {
                return num;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Eccentricity, objTemp.Eccentricity);
            if (num2 != 0)
            {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.StarCount, objTemp.StarCount);
            if (num3 != 0)
            {
                return num3;
            }
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Snr, objTemp.Snr);
            if (num4 != 0)
            {
                return num4;
            }
            // comp is passed on, so the trailing fields use the same comparer as the leading ones.
            return CompareIntegrationSettingsWithComparer(comp, @this, objTemp, null);
        }
    }
}
