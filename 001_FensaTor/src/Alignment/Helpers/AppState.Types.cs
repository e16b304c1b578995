/*
 * Orders, hashes and compares for equality the values of five record types:
 * CatalogDeltaDiagnostic, ScanRunTelemetry, ScanDigest, ScanLaneDiagnostics and
 * CatalogDiagnostics. Each comparer reads fields in a fixed order and returns the first nonzero
 * result, so only the sign of a result carries meaning. The "Keys" comparers check leading fields
 * and then hand the remaining ones to a second comparer, which means each pair must stay in step.
 * Hashes fold fields one at a time through the same shift-and-add step. Equality exists only for
 * ScanRunTelemetry and ScanDigest. No method keeps state, and the trailing Unit parameter is never
 * read; callers here pass null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;

namespace Alignment.Helpers
{
    internal static partial class ArtifactComparers
    {
        /// <summary>
        /// Orders two CatalogDeltaDiagnostic values by bxy, then bxz, then bya, then byb, and
        /// finally byc. Fields bxv, bxw and bxx are not read here, so two values that differ only
        /// in those fields compare as 0.
        /// </summary>
        internal static int CompareDeltaDiagnostics(FensaTor.Desktop.CatalogDeltaDiagnostic @this, FensaTor.Desktop.CatalogDeltaDiagnostic obj, Unit unitVar)
        {
            int numberResult;
            long leftNumber = @this.bxy;
            long rightNumber = obj.bxy;
            // Produces -1, 0 or 1 through two boolean tests instead of subtracting, so extreme
            // values cannot overflow. For example, bxy = long.MinValue against 1 gives 0 - 1 = -1,
            // where plain subtraction would wrap to a positive number.
            numberResult = ((leftNumber > rightNumber) ? 1 : 0) - ((leftNumber < rightNumber) ? 1 : 0);
            if (numberResult < 0)
            {
                return numberResult;
            }

            if (numberResult > 0)
            {
                return numberResult;
            }

            // DateTime.Compare compares tick counts only and ignores DateTimeKind. A UTC value and
            // a local value with the same ticks therefore tie here, and the comparison moves on to
            // bya.
            int firstDateResult = DateTime.Compare(@this.bxz, obj.bxz);
            if (firstDateResult < 0)
            {
                return firstDateResult;
            }

            if (firstDateResult > 0)
            {
                return firstDateResult;
            }

            int secondDateResult = DateTime.Compare(@this.bya, obj.bya);
            if (secondDateResult < 0)
            {
                return secondDateResult;
            }

            if (secondDateResult > 0)
            {
                return secondDateResult;
            }

            int flagResult;
            bool leftFlag = @this.byb;
            bool rightFlag = obj.byb;
            // Treats false as less than true: false against true gives 0 - 1 = -1.
            flagResult = (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
            if (flagResult < 0)
            {
                return flagResult;
            }

            if (flagResult > 0)
            {
                return flagResult;
            }

            // CompareOrdinal compares UTF-16 code units, and a null string sorts before any
            // non-null one. It can return magnitudes other than 1, so callers should test only the
            // sign.
            return string.CompareOrdinal(@this.byc, obj.byc);
        }


        /// <summary>
        /// Reads the same fields, in the same order and with the same primitives, as
        /// CompareDeltaDiagnostics, so the two always agree. A change to the field order must be
        /// made in both.
        /// </summary>
        internal static int CompareDeltaDiagnosticsDirect(FensaTor.Desktop.CatalogDeltaDiagnostic @this, FensaTor.Desktop.CatalogDeltaDiagnostic objTemp, Unit unitVar)
        {
            int numberResult;
            long leftNumber = @this.bxy;
            long rightNumber = objTemp.bxy;
            numberResult = ((leftNumber > rightNumber) ? 1 : 0) - ((leftNumber < rightNumber) ? 1 : 0);
            if (numberResult < 0)
            {
                return numberResult;
            }

            if (numberResult > 0)
            {
                return numberResult;
            }

            int firstDateResult = DateTime.Compare(@this.bxz, objTemp.bxz);
            if (firstDateResult < 0)
            {
                return firstDateResult;
            }

            if (firstDateResult > 0)
            {
                return firstDateResult;
            }

            int secondDateResult = DateTime.Compare(@this.bya, objTemp.bya);
            if (secondDateResult < 0)
            {
                return secondDateResult;
            }

            if (secondDateResult > 0)
            {
                return secondDateResult;
            }

            int flagResult;
            bool leftFlag = @this.byb;
            bool rightFlag = objTemp.byb;
            flagResult = (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
            if (flagResult < 0)
            {
                return flagResult;
            }

            if (flagResult > 0)
            {
                return flagResult;
            }

            return string.CompareOrdinal(@this.byc, objTemp.byc);
        }


        /// <summary>
        /// Builds a hash from all eight fields, starting with byc and ending with bxv. The order of
        /// the steps matters: swapping two steps changes the result even when the field values stay
        /// the same.
        /// </summary>
        internal static int HashDeltaDiagnostics(IEqualityComparer comp, FensaTor.Desktop.CatalogDeltaDiagnostic @this, Unit unitVar)
        {
            // The seed is 0, so the first step's shifts add nothing.
            var hash = 0;
            string text = @this.byc;
            int textHash;
            // A null string adds 0, so null and a string whose hash is 0 add the same amount.
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                // string.GetHashCode is not guaranteed to stay the same across processes or
                // runtimes, so hashes built from it are fit for in-memory tables only, not for
                // storage.
                textHash = text.GetHashCode();
            }

            // Each step sets hash = -1640531527 + fieldHash + (hash << 6) + (hash >> 2), and int
            // arithmetic wraps on overflow. Because hash starts at 0, a null byc makes this first
            // step yield exactly -1640531527. The >> is an arithmetic shift, so it carries the
            // sign bit down.
            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.byb ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            // DateTime fields are hashed through the passed IEqualityComparer, so the result
            // depends on comp.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.bya) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.bxz) + ((hash << 6) + (hash >> 2)));
            long wide = @this.bxy;
            // Folds the 64-bit value into 32 bits by XOR-ing its low and high halves. For example,
            // 4294967297 has low half 1 and high half 1, so it contributes 0, the same as 0
            // itself.
            hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
            wide = @this.bxx;
            hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
            // bxw and bxv join the hash even though neither comparer for this type reads them.
            text = @this.bxw;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.bxv;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }


        /// <summary>
        /// Orders ScanRunTelemetry values by bym, then byn, byo and byp. It covers only the tail
        /// fields; CompareScanRunTelemetryKeys calls it after checking byi through byl.
        /// </summary>
        internal static int CompareScanRunTelemetry(ScanRunTelemetry @this, ScanRunTelemetry obj, Unit unitVar)
        {
            // This comparer is used only when byn is NaN on at least one side.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int countResult;
            int leftCount = @this.bym;
            int rightCount = obj.bym;
            countResult = ((leftCount > rightCount) ? 1 : 0) - ((leftCount < rightCount) ? 1 : 0);
            if (countResult < 0)
            {
                return countResult;
            }

            if (countResult > 0)
            {
                return countResult;
            }

            double leftValue = @this.byn;
            double rightValue = obj.byn;
            int valueResult;
            // The <, > and == tests all come out false only when at least one operand is NaN.
            // Ordinary doubles therefore never reach the generic comparer.
            if (leftValue < rightValue)
            {
                valueResult = -1;
            }
            else if (leftValue > rightValue)
            {
                valueResult = 1;
            }
            else if (leftValue == rightValue)
            {
                valueResult = 0;
            }
            else
            {
                // Here the NaN case is decided by F# generic comparison under
                // LanguagePrimitives.GenericComparer.
                valueResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, leftValue, rightValue);
            }

            if (valueResult < 0)
            {
                return valueResult;
            }

            if (valueResult > 0)
            {
                return valueResult;
            }

            int leftOther = @this.byo;
            int rightOther = obj.byo;
            int otherResult = ((leftOther > rightOther) ? 1 : 0) - ((leftOther < rightOther) ? 1 : 0);
            if (otherResult < 0)
            {
                return otherResult;
            }

            if (otherResult > 0)
            {
                return otherResult;
            }

            bool leftFlag = @this.byp;
            bool rightFlag = obj.byp;
            // This is the last field, so its result is returned as is: -1, 0 or 1.
            return (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
        }


        /// <summary>
        /// Compares byi and byj by ordinal string order, then byk and byl, and falls through to
        /// CompareScanRunTelemetry for bym through byp. byh is not compared by either method,
        /// though the hash and equality methods do read it.
        /// </summary>
        internal static int CompareScanRunTelemetryKeys(ScanRunTelemetry @this, ScanRunTelemetry obj, Unit unitVar)
        {
            int firstTextResult = string.CompareOrdinal(@this.byi, obj.byi);
            if (firstTextResult < 0)
            {
                return firstTextResult;
            }

            if (firstTextResult > 0)
            {
                return firstTextResult;
            }

            int secondTextResult = string.CompareOrdinal(@this.byj, obj.byj);
            if (secondTextResult < 0)
            {
                return secondTextResult;
            }

            if (secondTextResult > 0)
            {
                return secondTextResult;
            }

            int leftFirst = @this.byk;
            int rightFirst = obj.byk;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.byl;
            int rightSecond = obj.byl;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            // Reached only when byi, byj, byk and byl all tie; null fills the unused Unit
            // argument.
            return CompareScanRunTelemetry(@this, obj, null);
        }


        /// <summary>
        /// Follows the same field order as CompareScanRunTelemetry. The only difference is that
        /// comp, not the global generic comparer, settles a NaN in byn.
        /// </summary>
        internal static int CompareScanRunTelemetryWithComparer(
            IComparer comp,
            ScanRunTelemetry @this,
            ScanRunTelemetry objTemp,
            Unit unitVar
        )
        {
            int countResult;
            int leftCount = @this.bym;
            int rightCount = objTemp.bym;
            countResult = ((leftCount > rightCount) ? 1 : 0) - ((leftCount < rightCount) ? 1 : 0);
            if (countResult < 0)
            {
                return countResult;
            }

            if (countResult > 0)
            {
                return countResult;
            }

            double leftValue = @this.byn;
            double rightValue = objTemp.byn;
            int valueResult;
            if (leftValue < rightValue)
            {
                valueResult = -1;
            }
            else if (leftValue > rightValue)
            {
                valueResult = 1;
            }
            else if (leftValue == rightValue)
            {
                valueResult = 0;
            }
            else
            {
                // comp is consulted only when one of the byn values is NaN.
                valueResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, leftValue, rightValue);
            }

            if (valueResult < 0)
            {
                return valueResult;
            }

            if (valueResult > 0)
            {
                return valueResult;
            }

            int leftOther = @this.byo;
            int rightOther = objTemp.byo;
            int otherResult = ((leftOther > rightOther) ? 1 : 0) - ((leftOther < rightOther) ? 1 : 0);
            if (otherResult < 0)
            {
                return otherResult;
            }

            if (otherResult > 0)
            {
                return otherResult;
            }

            bool leftFlag = @this.byp;
            bool rightFlag = objTemp.byp;
            return (leftFlag ? 1 : 0) - (rightFlag ? 1 : 0);
        }


        /// <summary>
        /// Mirrors CompareScanRunTelemetryKeys for byi through byl and passes comp on to the tail.
        /// comp has no effect on the string or int steps.
        /// </summary>
        internal static int CompareScanRunTelemetryKeysWithComparer(
            IComparer comp,
            ScanRunTelemetry @this,
            ScanRunTelemetry objTemp,
            Unit unitVar
        )
        {
            int firstTextResult = string.CompareOrdinal(@this.byi, objTemp.byi);
            if (firstTextResult < 0)
            {
                return firstTextResult;
            }

            if (firstTextResult > 0)
            {
                return firstTextResult;
            }

            int secondTextResult = string.CompareOrdinal(@this.byj, objTemp.byj);
            if (secondTextResult < 0)
            {
                return secondTextResult;
            }

            if (secondTextResult > 0)
            {
                return secondTextResult;
            }

            int leftFirst = @this.byk;
            int rightFirst = objTemp.byk;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.byl;
            int rightSecond = objTemp.byl;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            // Passes comp through, so a NaN in byn is ordered by the caller's comparer.
            return CompareScanRunTelemetryWithComparer(comp, @this, objTemp, null);
        }


        /// <summary>
        /// Mixes all nine fields, from byp down to byh, using the same step as the other hashes.
        /// Ints and the bool go in directly as their value or as 0/1, without extra hashing.
        /// </summary>
        internal static int HashScanRunTelemetry(IEqualityComparer comp, ScanRunTelemetry @this, Unit unitVar)
        {
            var hash = 0;
            hash = -1640531527 + ((@this.byp ? 1 : 0) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byo + ((hash << 6) + (hash >> 2)));
            // The double is hashed through comp, so how NaN and -0.0 hash depends on that
            // comparer.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.byn) +
                                  ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.bym + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byl + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byk + ((hash << 6) + (hash >> 2)));
            string text = @this.byj;
            int textHash;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.byi;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.byh;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }


        /// <summary>
        /// Returns true only when all nine fields, byh through byp, match. Each nested test exits
        /// with false at the first mismatch, so later fields are not read.
        /// </summary>
        internal static bool ScanRunTelemetryEquals(ScanRunTelemetry @this, ScanRunTelemetry obj, Unit unitVar)
        {
            // The static string.Equals returns true when both strings are null, and false when
            // exactly one is null.
            if (string.Equals(@this.byh, obj.byh))
            {
                if (string.Equals(@this.byi, obj.byi))
                {
                    if (string.Equals(@this.byj, obj.byj))
                    {
                        if (@this.byk == obj.byk)
                        {
                            if (@this.byl == obj.byl)
                            {
                                if (@this.bym == obj.bym)
                                {
                                    // Uses IEEE ==, so two values whose byn is NaN are never equal
                                    // here, even when every other field matches.
                                    if (@this.byn == obj.byn)
                                    {
                                        if (@this.byo == obj.byo)
                                        {
                                            return @this.byp == obj.byp;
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
        /// Covers byh through byp.
        /// </summary>
        internal static bool ScanRunTelemetryEqualsNanAware(ScanRunTelemetry @this, ScanRunTelemetry obj, Unit unitVar)
        {
            // Matches ScanRunTelemetryEquals except in how byn is tested: here NaN counts as equal
            // to NaN.
            if (string.Equals(@this.byh, obj.byh) && string.Equals(@this.byi, obj.byi))
            {
                if (string.Equals(@this.byj, obj.byj))
                {
                    if (@this.byk == obj.byk)
                    {
                        if (@this.byl == obj.byl)
                        {
                            if (@this.bym == obj.bym)
                            {
                                double leftValue = @this.byn;
                                double rightValue = obj.byn;
                                bool valuesEqual;
                                if (leftValue == rightValue)
                                {
                                    valuesEqual = true;
                                }
                                else
                                {
                                    // x != x holds only when x is NaN, so this is true only when
                                    // both sides are NaN. For example, NaN against NaN gives true,
                                    // and NaN against 1.0 gives false because 1.0 == 1.0.
                                    valuesEqual = leftValue != leftValue ? !(rightValue == rightValue) : false;
                                }

                                if (valuesEqual)
                                {
                                    if (@this.byo == obj.byo)
                                    {
                                        return @this.byp == obj.byp;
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
        /// Orders ScanDigest values by the four ints byv, byw, byx and byy. It is the tail that
        /// CompareScanDigestKeys calls once byr, bys, byt and byu tie.
        /// </summary>
        internal static int CompareScanDigest(ScanDigest @this, ScanDigest obj, Unit unitVar)
        {
            int leftFirst = @this.byv;
            int rightFirst = obj.byv;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.byw;
            int rightSecond = obj.byw;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            int leftThird = @this.byx;
            int rightThird = obj.byx;
            int thirdResult = ((leftThird > rightThird) ? 1 : 0) - ((leftThird < rightThird) ? 1 : 0);
            if (thirdResult < 0)
            {
                return thirdResult;
            }

            if (thirdResult > 0)
            {
                return thirdResult;
            }

            int leftFourth = @this.byy;
            int rightFourth = obj.byy;
            // The last field's three-way result is returned as is.
            return ((leftFourth > rightFourth) ? 1 : 0) - ((leftFourth < rightFourth) ? 1 : 0);
        }


        /// <summary>
        /// Compares byr by ordinal string order, then bys by ticks, then byt and byu, and delegates
        /// the rest to CompareScanDigest. byq is never compared, although the hash and both
        /// equality methods read it.
        /// </summary>
        internal static int CompareScanDigestKeys(ScanDigest @this, ScanDigest obj, Unit unitVar)
        {
            int textResult = string.CompareOrdinal(@this.byr, obj.byr);
            if (textResult < 0)
            {
                return textResult;
            }

            if (textResult > 0)
            {
                return textResult;
            }

            // Tick comparison only; values with the same ticks but a different DateTimeKind tie.
            int dateResult = DateTime.Compare(@this.bys, obj.bys);
            if (dateResult < 0)
            {
                return dateResult;
            }

            if (dateResult > 0)
            {
                return dateResult;
            }

            int leftFirst = @this.byt;
            int rightFirst = obj.byt;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.byu;
            int rightSecond = obj.byu;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            // Reached only when byr, bys, byt and byu all tie.
            return CompareScanDigest(@this, obj, null);
        }


        /// <summary>
        /// Uses the same fields and order as CompareScanDigest, so the two always agree; a change
        /// to one needs the same change in the other.
        /// </summary>
        internal static int CompareScanDigestDirect(ScanDigest @this, ScanDigest objTemp, Unit unitVar)
        {
            int leftFirst = @this.byv;
            int rightFirst = objTemp.byv;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.byw;
            int rightSecond = objTemp.byw;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            int leftThird = @this.byx;
            int rightThird = objTemp.byx;
            int thirdResult = ((leftThird > rightThird) ? 1 : 0) - ((leftThird < rightThird) ? 1 : 0);
            if (thirdResult < 0)
            {
                return thirdResult;
            }

            if (thirdResult > 0)
            {
                return thirdResult;
            }

            int leftFourth = @this.byy;
            int rightFourth = objTemp.byy;
            return ((leftFourth > rightFourth) ? 1 : 0) - ((leftFourth < rightFourth) ? 1 : 0);
        }


        /// <summary>
        /// Uses the same fields and order as CompareScanDigestKeys, but falls through to
        /// CompareScanDigestDirect instead.
        /// </summary>
        internal static int CompareScanDigestKeysDirect(ScanDigest @this, ScanDigest objTemp, Unit unitVar)
        {
            int textResult = string.CompareOrdinal(@this.byr, objTemp.byr);
            if (textResult < 0)
            {
                return textResult;
            }

            if (textResult > 0)
            {
                return textResult;
            }

            int dateResult = DateTime.Compare(@this.bys, objTemp.bys);
            if (dateResult < 0)
            {
                return dateResult;
            }

            if (dateResult > 0)
            {
                return dateResult;
            }

            int leftFirst = @this.byt;
            int rightFirst = objTemp.byt;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.byu;
            int rightSecond = objTemp.byu;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            return CompareScanDigestDirect(@this, objTemp, null);
        }


        /// <summary>
        /// Hashes all nine ScanDigest fields, from byy down to byq, with the shared shift-and-add
        /// step; the step order fixes the result.
        /// </summary>
        internal static int HashScanDigest(IEqualityComparer comp, ScanDigest @this, Unit unitVar)
        {
            var hash = 0;
            hash = -1640531527 + (@this.byy + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byx + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byw + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byv + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byu + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.byt + ((hash << 6) + (hash >> 2)));
            // bys is hashed through comp, so the result depends on the comparer passed in.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.bys) +
                                  ((hash << 6) + (hash >> 2)));
            string text = @this.byr;
            int textHash;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.byq;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }


        internal static bool ScanDigestEquals(ScanDigest @this, ScanDigest obj, Unit unitVar)
        {
            if (string.Equals(@this.byq, obj.byq))
            {
                if (string.Equals(@this.byr, obj.byr))
                {
                    // The static DateTime.Equals compares ticks, so it agrees with the
                    // DateTime.Compare used in the comparers.
                    if (DateTime.Equals(@this.bys, obj.bys))
                    {
                        if (@this.byt == obj.byt)
                        {
                            if (@this.byu == obj.byu)
                            {
                                if (@this.byv == obj.byv)
                                {
                                    if (@this.byw == obj.byw)
                                    {
                                        if (@this.byx == obj.byx)
                                        {
                                            return @this.byy == obj.byy;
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


        internal static bool ScanDigestEqualsNullable(ScanDigest @this, ScanDigest obj, Unit unitVar)
        {
            if (obj != null)
            {
                if (string.Equals(@this.byq, obj.byq))
                {
                    if (string.Equals(@this.byr, obj.byr))
                    {
                        if (DateTime.Equals(@this.bys, obj.bys))
                        {
                            if (@this.byt == obj.byt)
                            {
                                if (@this.byu == obj.byu)
                                {
                                    if (@this.byv == obj.byv)
                                    {
                                        if (@this.byw == obj.byw)
                                        {
                                            if (@this.byx == obj.byx)
                                            {
                                                return @this.byy == obj.byy;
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
        /// Finishes the comparison CompareScanLaneDiagnostics starts, taking bzc's result as n. A
        /// positive n is returned at once; otherwise bzd, bze and bzf are compared in that order.
        /// </summary>
        internal static int CompareScanLaneDiagnosticsTail(ScanLaneDiagnostics @this, ScanLaneDiagnostics obj, int n, Unit unitVar)
        {
            // The only caller has already returned when n is negative, so from there n reaches
            // this test as 0 or positive.
            if (n > 0)
            {
                return n;
            }

            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int leftFirst = @this.bzd;
            int rightFirst = obj.bzd;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.bze;
            int rightSecond = obj.bze;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            double leftValue = @this.bzf;
            double rightValue = obj.bzf;
            // Ordinary doubles are settled by <, > and ==; only a NaN on either side falls through
            // to the generic comparer below.
            if (leftValue < rightValue)
            {
                return -1;
            }

            if (leftValue > rightValue)
            {
                return 1;
            }

            if (leftValue == rightValue)
            {
                return 0;
            }

            // Uses LanguagePrimitives.GenericComparer, not a comparer passed in by the caller.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, leftValue,
                rightValue);
        }


        /// <summary>
        /// Orders ScanLaneDiagnostics by byz and bza ordinally, then by bzb and bzc, with bzd, bze
        /// and bzf compared in CompareScanLaneDiagnosticsTail.
        /// </summary>
        internal static int CompareScanLaneDiagnostics(ScanLaneDiagnostics @this, ScanLaneDiagnostics obj, Unit unitVar)
        {
            int firstTextResult = string.CompareOrdinal(@this.byz, obj.byz);
            if (firstTextResult < 0)
            {
                return firstTextResult;
            }

            if (firstTextResult > 0)
            {
                return firstTextResult;
            }

            int secondTextResult = string.CompareOrdinal(@this.bza, obj.bza);
            if (secondTextResult < 0)
            {
                return secondTextResult;
            }

            if (secondTextResult > 0)
            {
                return secondTextResult;
            }

            int leftFirst = @this.bzb;
            int rightFirst = obj.bzb;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.bzc;
            int rightSecond = obj.bzc;
            // Only a negative bzc result returns here. Zero or a positive result goes to the tail,
            // which returns a positive one unchanged.
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            return CompareScanLaneDiagnosticsTail(@this, obj, secondResult, null);
        }


        /// <summary>
        /// Reads bzc, bzd, bze and bzf in that order; byz, bza and bzb are not read. comp is used
        /// only for a NaN in bzf.
        /// </summary>
        internal static int CompareScanLaneDiagnosticsWithComparer(
            IComparer comp,
            ScanLaneDiagnostics @this,
            ScanLaneDiagnostics objTemp,
            Unit unitVar
        )
        {
            int leftFirst = @this.bzc;
            int rightFirst = objTemp.bzc;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.bzd;
            int rightSecond = objTemp.bzd;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            int leftThird = @this.bze;
            int rightThird = objTemp.bze;
            int thirdResult = ((leftThird > rightThird) ? 1 : 0) - ((leftThird < rightThird) ? 1 : 0);
            if (thirdResult < 0)
            {
                return thirdResult;
            }

            if (thirdResult > 0)
            {
                return thirdResult;
            }

            double leftValue = @this.bzf;
            double rightValue = objTemp.bzf;
            if (leftValue < rightValue)
            {
                return -1;
            }

            if (leftValue > rightValue)
            {
                return 1;
            }

            if (leftValue == rightValue)
            {
                return 0;
            }

            // Reached only when a bzf value is NaN; the caller's comp then decides the order.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, leftValue, rightValue);
        }


        /// <summary>
        /// Hashes bzf through comp, then the ints bze down to bzb, then the strings bza and byz,
        /// where null adds 0.
        /// </summary>
        internal static int HashScanLaneDiagnostics(IEqualityComparer comp, ScanLaneDiagnostics @this, Unit unitVar)
        {
            var hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.bzf) +
                                  ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.bze + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.bzd + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.bzc + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.bzb + ((hash << 6) + (hash >> 2)));
            string text = @this.bza;
            int textHash;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            text = @this.byz;
            if (text == null)
            {
                textHash = 0;
            }
            else
            {
                textHash = text.GetHashCode();
            }

            hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }


        /// <summary>
        /// Takes an earlier result as n, and a nonzero n is returned directly. bzl is not
        /// compared here. The order is bzm, bzn, then bzo and bzp by F# generic comparison, whose
        /// rules come from the types of those fields.
        /// </summary>
        internal static int CompareCatalogDiagnostics(CatalogDiagnostics @this, CatalogDiagnostics obj, int n, Unit unitVar)
        {
            // Any nonzero n is returned unchanged, whether negative or positive; only a tie moves
            // on to bzm.
            if (n != 0)
            {
                return n;
            }

            int leftFirst = @this.bzm;
            int rightFirst = obj.bzm;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.bzn;
            int rightSecond = obj.bzn;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            // F# generic comparison picks its rules from the runtime type of bzo, and must be
            // given a comparer explicitly.
            int textsResult = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                LanguagePrimitives.GenericComparer,
                @this.bzo, obj.bzo);
            if (textsResult < 0)
            {
                return textsResult;
            }

            if (textsResult > 0)
            {
                return textsResult;
            }

            // bzp is the last field, so this result is returned whatever its sign or size.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                LanguagePrimitives.GenericComparer, @this.bzp, obj.bzp);
        }


        /// <summary>
        /// Orders CatalogDiagnostics by bzl, bzm and bzn as ints, then by bzo and bzp under comp.
        /// Unlike CompareCatalogDiagnostics, it starts at bzl and takes no earlier result.
        /// </summary>
        internal static int CompareCatalogDiagnosticsWithComparer(
            IComparer comp,
            CatalogDiagnostics @this,
            CatalogDiagnostics objTemp,
            Unit unitVar
        )
        {
            int leftFirst = @this.bzl;
            int rightFirst = objTemp.bzl;
            int firstResult = ((leftFirst > rightFirst) ? 1 : 0) - ((leftFirst < rightFirst) ? 1 : 0);
            if (firstResult < 0)
            {
                return firstResult;
            }

            if (firstResult > 0)
            {
                return firstResult;
            }

            int leftSecond = @this.bzm;
            int rightSecond = objTemp.bzm;
            int secondResult = ((leftSecond > rightSecond) ? 1 : 0) - ((leftSecond < rightSecond) ? 1 : 0);
            if (secondResult < 0)
            {
                return secondResult;
            }

            if (secondResult > 0)
            {
                return secondResult;
            }

            int leftThird = @this.bzn;
            int rightThird = objTemp.bzn;
            int thirdResult = ((leftThird > rightThird) ? 1 : 0) - ((leftThird < rightThird) ? 1 : 0);
            if (thirdResult < 0)
            {
                return thirdResult;
            }

            if (thirdResult > 0)
            {
                return thirdResult;
            }

            // comp decides the ordering of bzo and bzp, so callers that pass different comparers
            // can get different orders for the same pair.
            int textsResult =
                LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.bzo,
                    objTemp.bzo);
            if (textsResult < 0)
            {
                return textsResult;
            }

            if (textsResult > 0)
            {
                return textsResult;
            }

            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.bzp, objTemp.bzp);
        }
    }
}
