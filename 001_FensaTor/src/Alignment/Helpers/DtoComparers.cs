/*
 * Provides ordering, hashing and equality helpers for the alignment DTOs, each taking its operands
 * as plain parameters plus an ignored Unit argument. Each ordering is split into a chain of
 * methods that compare a few fields each and fall through to the next link only on a tie, so the
 * method at the top of a chain fixes the full field order. Most chains come in two forms: one that
 * uses F#'s LanguagePrimitives.GenericComparer for doubles, and a With form that takes an
 * IComparer and passes it down to every double. Hash methods fold fields through CombineHash,
 * starting from 0, in the reverse of the comparison order. Equality comes in exact forms that use
 * == and in forms that treat two NaNs as equal. None of the methods reads or writes the static
 * fields.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;

namespace Alignment.Helpers
{
    internal static class DtoComparers
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly string CachedText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Assembly ExecutingAssembly;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpOption<string> OptionalText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpOption<object> OptionalValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly string DefaultText;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Version ProductVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly object SharedValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpOption<string> OptionalLabel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly AlignmentParamsDto DefaultAlignmentParams;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int ComparisonCounter;

        /// <summary>
        /// Three-way comparison of two doubles. Ordinary values get -1, 0 or 1 from the plain
        /// operators; for example, 1.5 against 2.0 gives -1. Values that are equal under ==,
        /// including 0.0 against -0.0, return 0 without consulting comparer.
        /// </summary>
        private static int CompareDoubles(IComparer comparer, double left, double right)
        {
            if (left < right)
            {
                return -1;
            }
            if (left > right)
            {
                return 1;
            }
            if (left == right)
            {
                return 0;
            }
            // Reached only when at least one side is NaN, because then <, > and == are all false.
            // The result is left to F#'s generic comparison with comparer, so the way NaN is
            // ordered depends on which comparer the caller passes.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, left, right);
        }

        /// <summary>
        /// Returns the sign as (left &gt; right) minus (left &lt; right), which avoids the overflow
        /// that left - right could hit. For example, int.MinValue against 1 yields 0 - 1 = -1,
        /// while plain subtraction would wrap to a positive number.
        /// </summary>
        private static int CompareInts(int left, int right)
        {
            return (left > right ? 1 : 0) - (left < right ? 1 : 0);
        }

        /// <summary>
        /// Uses the same sign trick as CompareInts for 64-bit values; only ElapsedMilliseconds goes
        /// through here.
        /// </summary>
        private static int CompareLongs(long left, long right)
        {
            return (left > right ? 1 : 0) - (left < right ? 1 : 0);
        }

        /// <summary>
        /// Orders false before true. True against false gives 1 - 0 = 1, false against true gives
        /// -1, and equal flags give 0.
        /// </summary>
        private static int CompareBools(bool left, bool right)
        {
            return (left ? 1 : 0) - (right ? 1 : 0);
        }

        /// <summary>
        /// IEEE == treats NaN as unequal to itself; this method also accepts the case where both
        /// sides are NaN. A NaN against any number still gives false, and 0.0 against -0.0 gives
        /// true through ==.
        /// </summary>
        private static bool EqualsOrBothNaN(double left, double right)
        {
            return left == right || (double.IsNaN(left) && double.IsNaN(right));
        }

        /// <summary>
        /// Mixes value into hash as a constant plus value plus hash shifted left by 6 plus hash
        /// shifted right by 2, where the right shift is arithmetic and keeps the sign. Starting
        /// from 0 and folding 5 gives -1640531527 + 5 = -1640531522. The step is order-sensitive,
        /// so reordering the calls in a Hash method changes every hash it produces. Overflow wraps
        /// unless the build turns on checked arithmetic.
        /// </summary>
        private static int CombineHash(int hash, int value)
        {
            return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
        }

        /// <summary>
        /// Null hashes to 0 instead of throwing. Non-null strings use string.GetHashCode, which is
        /// ordinal like the string.Equals calls in the equality methods here.
        /// </summary>
        private static int HashString(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        /// <summary>
        /// Hashes a double through F#'s generic hash with comp, so the IEqualityComparer handed to
        /// the Hash methods controls how each double contributes.
        /// </summary>
        private static int HashDouble(IEqualityComparer comparer, double value)
        {
            return LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comparer, value);
        }

        /// <summary>
        /// Runs the last link of the parameters chain with LanguagePrimitives.GenericComparer as
        /// the comparer. Here and throughout, unitVar is never read, and the internal calls pass
        /// null.
        /// </summary>
        internal static int CompareParamsPrimary(AlignmentParamsDto @this, AlignmentParamsDto obj, Unit unitVar)
        {
            return CompareParamsPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// Middle link of the parameters chain. It compares MinMatches, MaxIterations,
        /// TransformModel and GridSize, and falls through to CompareParamsPrimary only when all
        /// four tie.
        /// </summary>
        internal static int CompareParamsSecondary(AlignmentParamsDto @this, AlignmentParamsDto obj, Unit unitVar)
        {
            int result = CompareInts(@this.MinMatches, obj.MinMatches);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.MaxIterations, obj.MaxIterations);
            if (result != 0)
            {
                return result;
            }
            // string.CompareOrdinal compares UTF-16 code units and can return any negative or
            // positive number, not just -1 or 1. A null string sorts before any non-null one. Only
            // the sign of results in these chains is meaningful.
            result = string.CompareOrdinal(@this.TransformModel, obj.TransformModel);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.GridSize, obj.GridSize);
            if (result != 0)
            {
                return result;
            }
            return CompareParamsPrimary(@this, obj, null);
        }

        /// <summary>
        /// Top of the parameters chain, so it sets the overall order: Method, DetectionSigma and
        /// MaxStars, then the Secondary fields, then Interpolation, MatchTolerance and
        /// InlierThreshold. For example, two parameter sets with Method "a" and "b" are ordered by
        /// Method alone, whatever their other values.
        /// </summary>
        internal static int CompareParamsTertiary(AlignmentParamsDto @this, AlignmentParamsDto obj, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.Method, obj.Method);
            if (result != 0)
            {
                return result;
            }
            // Doubles in this chain always go through LanguagePrimitives.GenericComparer, so a NaN
            // DetectionSigma is ordered by that comparer.
            result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.DetectionSigma, obj.DetectionSigma);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.MaxStars, obj.MaxStars);
            if (result != 0)
            {
                return result;
            }
            return CompareParamsSecondary(@this, obj, null);
        }

        /// <summary>
        /// Last link of the parameters chain: Interpolation, then MatchTolerance, then
        /// InlierThreshold. Here comp affects the result only when a tolerance is NaN.
        /// </summary>
        internal static int CompareParamsPrimaryWith(IComparer comp, AlignmentParamsDto @this, AlignmentParamsDto objTemp, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.Interpolation, objTemp.Interpolation);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.MatchTolerance, objTemp.MatchTolerance);
            if (result != 0)
            {
                return result;
            }
            return CompareDoubles(comp, @this.InlierThreshold, objTemp.InlierThreshold);
        }

        /// <summary>
        /// Same fields and order as CompareParamsSecondary, but comp is carried into the last link
        /// instead of the generic comparer.
        /// </summary>
        internal static int CompareParamsSecondaryWith(IComparer comp, AlignmentParamsDto @this, AlignmentParamsDto objTemp, Unit unitVar)
        {
            int result = CompareInts(@this.MinMatches, objTemp.MinMatches);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.MaxIterations, objTemp.MaxIterations);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.TransformModel, objTemp.TransformModel);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.GridSize, objTemp.GridSize);
            if (result != 0)
            {
                return result;
            }
            return CompareParamsPrimaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Same field order as CompareParamsTertiary, with comp used for every double. For NaN-free
        /// values the two give the same result; they can differ only when a double is NaN and the
        /// comparers disagree.
        /// </summary>
        internal static int CompareParamsTertiaryWith(IComparer comp, AlignmentParamsDto @this, AlignmentParamsDto objTemp, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.Method, objTemp.Method);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.DetectionSigma, objTemp.DetectionSigma);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.MaxStars, objTemp.MaxStars);
            if (result != 0)
            {
                return result;
            }
            return CompareParamsSecondaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds the ten parameter fields into a hash, starting from 0 and running in the reverse
        /// of the comparison order, so InlierThreshold goes in first and Method last. Doubles go
        /// through comp, strings through HashString, and ints are folded as they are.
        /// </summary>
        internal static int HashAlignmentParams(IEqualityComparer comp, AlignmentParamsDto @this, Unit unitVar)
        {
            int hash = 0;
            hash = CombineHash(hash, HashDouble(comp, @this.InlierThreshold));
            hash = CombineHash(hash, HashDouble(comp, @this.MatchTolerance));
            hash = CombineHash(hash, HashString(@this.Interpolation));
            hash = CombineHash(hash, @this.GridSize);
            hash = CombineHash(hash, HashString(@this.TransformModel));
            hash = CombineHash(hash, @this.MaxIterations);
            hash = CombineHash(hash, @this.MinMatches);
            hash = CombineHash(hash, @this.MaxStars);
            hash = CombineHash(hash, HashDouble(comp, @this.DetectionSigma));
            hash = CombineHash(hash, HashString(@this.Method));
            return hash;
        }

        /// <summary>
        /// Exact equality. Doubles use ==, so a NaN in DetectionSigma, MatchTolerance or
        /// InlierThreshold makes two otherwise identical sets unequal. Strings use ordinal
        /// string.Equals, under which two nulls are equal. The check stops at the first differing
        /// field.
        /// </summary>
        internal static bool EqualsAlignmentParams(AlignmentParamsDto @this, AlignmentParamsDto obj, Unit unitVar)
        {
            return @this.DetectionSigma == obj.DetectionSigma
                && @this.MaxStars == obj.MaxStars
                && @this.MinMatches == obj.MinMatches
                && @this.MaxIterations == obj.MaxIterations
                && string.Equals(@this.TransformModel, obj.TransformModel)
                && @this.GridSize == obj.GridSize
                && string.Equals(@this.Interpolation, obj.Interpolation)
                && @this.MatchTolerance == obj.MatchTolerance
                && @this.InlierThreshold == obj.InlierThreshold;
        }

        /// <summary>
        /// Checks MinMatches through InlierThreshold. The two tolerance doubles use
        /// EqualsOrBothNaN, so NaN on both sides counts as a match, where EqualsAlignmentParams
        /// would return false.
        /// </summary>
        internal static bool EqualsAlignmentParamsApprox(AlignmentParamsDto @this, AlignmentParamsDto obj, Unit unitVar)
        {
            return @this.MinMatches == obj.MinMatches
                && @this.MaxIterations == obj.MaxIterations
                && string.Equals(@this.TransformModel, obj.TransformModel)
                && @this.GridSize == obj.GridSize
                && string.Equals(@this.Interpolation, obj.Interpolation)
                && EqualsOrBothNaN(@this.MatchTolerance, obj.MatchTolerance)
                && EqualsOrBothNaN(@this.InlierThreshold, obj.InlierThreshold);
        }

        /// <summary>
        /// Runs the rotation, scale and skew link with LanguagePrimitives.GenericComparer as comp.
        /// </summary>
        internal static int CompareTransformPrimary(AlignmentTransformDto @this, AlignmentTransformDto obj, Unit unitVar)
        {
            return CompareTransformPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// A nonzero n is returned unchanged as an earlier result in the chain; zero continues with
        /// TranslationX, TranslationY and then rotation, scale and skew.
        /// </summary>
        internal static int CompareTransformPrimaryFrom(AlignmentTransformDto @this, AlignmentTransformDto obj, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            int result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.TranslationX, obj.TranslationX);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.TranslationY, obj.TranslationY);
            if (result != 0)
            {
                return result;
            }
            // After both translations tie, rotation, scale and skew are compared through
            // CompareTransformPrimary, which supplies the generic comparer.
            return CompareTransformPrimary(@this, obj, null);
        }

        /// <summary>
        /// Compares RotationDegrees, then Scale, then Skew, each through CompareDoubles with comp.
        /// For example, rotations of 10 and 20 give -1 without reading Scale.
        /// </summary>
        internal static int CompareTransformPrimaryWith(IComparer comp, AlignmentTransformDto @this, AlignmentTransformDto objTemp, Unit unitVar)
        {
            int result = CompareDoubles(comp, @this.RotationDegrees, objTemp.RotationDegrees);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.Scale, objTemp.Scale);
            if (result != 0)
            {
                return result;
            }
            return CompareDoubles(comp, @this.Skew, objTemp.Skew);
        }

        /// <summary>
        /// Same short-circuit on a nonzero n and the same translation-first order as
        /// CompareTransformPrimaryFrom, but comp is used for every double, including both
        /// translations.
        /// </summary>
        internal static int CompareTransformPrimaryWithFrom(IComparer comp, AlignmentTransformDto @this, AlignmentTransformDto objTemp, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            int result = CompareDoubles(comp, @this.TranslationX, objTemp.TranslationX);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.TranslationY, objTemp.TranslationY);
            if (result != 0)
            {
                return result;
            }
            return CompareTransformPrimaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// NaN-tolerant equality over TranslationY, RotationDegrees, Scale and Skew: a field
        /// matches when the values are == or both NaN. The check stops at the first mismatch.
        /// </summary>
        internal static bool EqualsAlignmentTransform(AlignmentTransformDto @this, AlignmentTransformDto obj, Unit unitVar)
        {
            return EqualsOrBothNaN(@this.TranslationY, obj.TranslationY)
                && EqualsOrBothNaN(@this.RotationDegrees, obj.RotationDegrees)
                && EqualsOrBothNaN(@this.Scale, obj.Scale)
                && EqualsOrBothNaN(@this.Skew, obj.Skew);
        }

        /// <summary>
        /// Runs the last link of the diagnostics chain with LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int CompareDiagnosticsPrimary(AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto obj, Unit unitVar)
        {
            return CompareDiagnosticsPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// Middle link of the diagnostics chain: InlierRatio, InlierCount and OutlierCount, then
        /// the Primary fields.
        /// </summary>
        internal static int CompareDiagnosticsSecondary(AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto obj, Unit unitVar)
        {
            int result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.InlierRatio, obj.InlierRatio);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.InlierCount, obj.InlierCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.OutlierCount, obj.OutlierCount);
            if (result != 0)
            {
                return result;
            }
            return CompareDiagnosticsPrimary(@this, obj, null);
        }

        /// <summary>
        /// Top of the diagnostics chain. The full order is ReferenceTriangleCount,
        /// TargetTriangleCount, CandidateMatchCount and VoteCount, then InlierRatio, InlierCount
        /// and OutlierCount, then IterationCount, RmsError and MaxError.
        /// </summary>
        internal static int CompareDiagnosticsTertiary(AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto obj, Unit unitVar)
        {
            int result = CompareInts(@this.ReferenceTriangleCount, obj.ReferenceTriangleCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.TargetTriangleCount, obj.TargetTriangleCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.CandidateMatchCount, obj.CandidateMatchCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.VoteCount, obj.VoteCount);
            if (result != 0)
            {
                return result;
            }
            return CompareDiagnosticsSecondary(@this, obj, null);
        }

        /// <summary>
        /// Last link of the diagnostics chain: IterationCount, then RmsError, then MaxError. Here
        /// comp matters only when an error value is NaN.
        /// </summary>
        internal static int CompareDiagnosticsPrimaryWith(IComparer comp, AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto objTemp, Unit unitVar)
        {
            int result = CompareInts(@this.IterationCount, objTemp.IterationCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.RmsError, objTemp.RmsError);
            if (result != 0)
            {
                return result;
            }
            return CompareDoubles(comp, @this.MaxError, objTemp.MaxError);
        }

        /// <summary>
        /// Same fields and order as CompareDiagnosticsSecondary, but comp is carried down to the
        /// last link.
        /// </summary>
        internal static int CompareDiagnosticsSecondaryWith(IComparer comp, AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto objTemp, Unit unitVar)
        {
            int result = CompareDoubles(comp, @this.InlierRatio, objTemp.InlierRatio);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.InlierCount, objTemp.InlierCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.OutlierCount, objTemp.OutlierCount);
            if (result != 0)
            {
                return result;
            }
            return CompareDiagnosticsPrimaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Same order as CompareDiagnosticsTertiary, with comp used for InlierRatio and both error
        /// values.
        /// </summary>
        internal static int CompareDiagnosticsTertiaryWith(IComparer comp, AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto objTemp, Unit unitVar)
        {
            int result = CompareInts(@this.ReferenceTriangleCount, objTemp.ReferenceTriangleCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.TargetTriangleCount, objTemp.TargetTriangleCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.CandidateMatchCount, objTemp.CandidateMatchCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.VoteCount, objTemp.VoteCount);
            if (result != 0)
            {
                return result;
            }
            return CompareDiagnosticsSecondaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds thirteen fields, starting from 0: the ten compared fields in reverse comparison
        /// order, beginning with MaxError, followed by TargetStarCount, ReferenceStarCount and
        /// Method.
        /// </summary>
        internal static int HashAlignmentDiagnostics(IEqualityComparer comp, AlignmentDiagnosticsDto @this, Unit unitVar)
        {
            int hash = 0;
            hash = CombineHash(hash, HashDouble(comp, @this.MaxError));
            hash = CombineHash(hash, HashDouble(comp, @this.RmsError));
            hash = CombineHash(hash, @this.IterationCount);
            hash = CombineHash(hash, @this.OutlierCount);
            hash = CombineHash(hash, @this.InlierCount);
            hash = CombineHash(hash, HashDouble(comp, @this.InlierRatio));
            hash = CombineHash(hash, @this.VoteCount);
            hash = CombineHash(hash, @this.CandidateMatchCount);
            hash = CombineHash(hash, @this.TargetTriangleCount);
            hash = CombineHash(hash, @this.ReferenceTriangleCount);
            hash = CombineHash(hash, @this.TargetStarCount);
            hash = CombineHash(hash, @this.ReferenceStarCount);
            hash = CombineHash(hash, HashString(@this.Method));
            return hash;
        }

        /// <summary>
        /// Exact equality from TargetTriangleCount to MaxError. Doubles use ==, so a NaN
        /// InlierRatio, RmsError or MaxError always makes the result false. The check stops at the
        /// first mismatch.
        /// </summary>
        internal static bool EqualsAlignmentDiagnostics(AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto obj, Unit unitVar)
        {
            return @this.TargetTriangleCount == obj.TargetTriangleCount
                && @this.CandidateMatchCount == obj.CandidateMatchCount
                && @this.VoteCount == obj.VoteCount
                && @this.InlierRatio == obj.InlierRatio
                && @this.InlierCount == obj.InlierCount
                && @this.OutlierCount == obj.OutlierCount
                && @this.IterationCount == obj.IterationCount
                && @this.RmsError == obj.RmsError
                && @this.MaxError == obj.MaxError;
        }

        /// <summary>
        /// Checks InlierRatio, InlierCount, OutlierCount, IterationCount, RmsError and MaxError.
        /// The three doubles match when both sides are NaN, while the counts must be identical.
        /// </summary>
        internal static bool EqualsAlignmentDiagnosticsApprox(AlignmentDiagnosticsDto @this, AlignmentDiagnosticsDto obj, Unit unitVar)
        {
            return EqualsOrBothNaN(@this.InlierRatio, obj.InlierRatio)
                && @this.InlierCount == obj.InlierCount
                && @this.OutlierCount == obj.OutlierCount
                && @this.IterationCount == obj.IterationCount
                && EqualsOrBothNaN(@this.RmsError, obj.RmsError)
                && EqualsOrBothNaN(@this.MaxError, obj.MaxError);
        }

        /// <summary>
        /// Runs ComparePlausibilityPrimaryWith with LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int ComparePlausibilityPrimary(AlignmentPlausibilityDto @this, AlignmentPlausibilityDto obj, Unit unitVar)
        {
            return ComparePlausibilityPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// Orders implausible results (false) before plausible ones, then by ScaleDeviation, then
        /// by ShearDeviation, with both deviations going through comp.
        /// </summary>
        internal static int ComparePlausibilityPrimaryWith(IComparer comp, AlignmentPlausibilityDto @this, AlignmentPlausibilityDto objTemp, Unit unitVar)
        {
            int result = CompareBools(@this.IsPlausible, objTemp.IsPlausible);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.ScaleDeviation, objTemp.ScaleDeviation);
            if (result != 0)
            {
                return result;
            }
            return CompareDoubles(comp, @this.ShearDeviation, objTemp.ShearDeviation);
        }

        /// <summary>
        /// Runs the target-side link of the matched-pair ordering with
        /// LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int CompareMatchedPairPrimary(MatchedPairDto @this, MatchedPairDto obj, Unit unitVar)
        {
            return CompareMatchedPairPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// A nonzero n short-circuits; otherwise reference coordinates are compared before the
        /// target coordinates and the inlier flag.
        /// </summary>
        internal static int CompareMatchedPairPrimaryFrom(MatchedPairDto @this, MatchedPairDto obj, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            int result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.ReferenceX, obj.ReferenceX);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.ReferenceY, obj.ReferenceY);
            if (result != 0)
            {
                return result;
            }
            // Once both reference coordinates tie, the generic comparer is used for the target
            // side through CompareMatchedPairPrimary.
            return CompareMatchedPairPrimary(@this, obj, null);
        }

        /// <summary>
        /// Compares TargetX, then TargetY, then IsInlier, where an outlier (false) sorts before an
        /// inlier. For example, pairs at the same target point differing only in IsInlier give -1
        /// for the outlier.
        /// </summary>
        internal static int CompareMatchedPairPrimaryWith(IComparer comp, MatchedPairDto @this, MatchedPairDto objTemp, Unit unitVar)
        {
            int result = CompareDoubles(comp, @this.TargetX, objTemp.TargetX);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.TargetY, objTemp.TargetY);
            if (result != 0)
            {
                return result;
            }
            return CompareBools(@this.IsInlier, objTemp.IsInlier);
        }

        /// <summary>
        /// A nonzero n is returned unchanged; otherwise ReferenceX and ReferenceY are compared with
        /// comp before the same comp reaches the target coordinates.
        /// </summary>
        internal static int CompareMatchedPairPrimaryWithFrom(IComparer comp, MatchedPairDto @this, MatchedPairDto objTemp, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            int result = CompareDoubles(comp, @this.ReferenceX, objTemp.ReferenceX);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.ReferenceY, objTemp.ReferenceY);
            if (result != 0)
            {
                return result;
            }
            return CompareMatchedPairPrimaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// NaN-tolerant equality on all four coordinates plus an exact match on IsInlier. The check
        /// stops at the first mismatch.
        /// </summary>
        internal static bool EqualsMatchedPair(MatchedPairDto @this, MatchedPairDto obj, Unit unitVar)
        {
            return EqualsOrBothNaN(@this.ReferenceX, obj.ReferenceX)
                && EqualsOrBothNaN(@this.ReferenceY, obj.ReferenceY)
                && EqualsOrBothNaN(@this.TargetX, obj.TargetX)
                && EqualsOrBothNaN(@this.TargetY, obj.TargetY)
                && @this.IsInlier == obj.IsInlier;
        }

        /// <summary>
        /// Runs CompareDistortionPrimaryWith with LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int CompareDistortionPrimary(DistortionStatsDto @this, DistortionStatsDto obj, Unit unitVar)
        {
            return CompareDistortionPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// Compares MeanResidual first, then MaxResidual, then SampleCount. For example, equal
        /// residuals with 10 and 12 samples give -1.
        /// </summary>
        internal static int CompareDistortionPrimaryWith(IComparer comp, DistortionStatsDto @this, DistortionStatsDto objTemp, Unit unitVar)
        {
            int result = CompareDoubles(comp, @this.MeanResidual, objTemp.MeanResidual);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.MaxResidual, objTemp.MaxResidual);
            if (result != 0)
            {
                return result;
            }
            return CompareInts(@this.SampleCount, objTemp.SampleCount);
        }

        /// <summary>
        /// Columns is not compared here: its result arrives as n and a nonzero n decides, so grids
        /// order as in the variant with a comparer.
        /// </summary>
        internal static int CompareDisplacementGrid(DisplacementGridDto @this, DisplacementGridDto obj, int n, Unit unitVar)
        {
            if (n != 0)
            {
                return n;
            }
            int result = CompareInts(@this.Rows, obj.Rows);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.CellSize, obj.CellSize);
            if (result != 0)
            {
                return result;
            }
            // The offset arrays go through F#'s generic structural comparison with
            // LanguagePrimitives.GenericComparer, not a reference comparison. OffsetsY is reached
            // only when Rows, CellSize and OffsetsX all tie.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double[]>(LanguagePrimitives.GenericComparer, @this.OffsetsX, obj.OffsetsX);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double[]>(LanguagePrimitives.GenericComparer, @this.OffsetsY, obj.OffsetsY);
        }

        /// <summary>
        /// Full grid order: Columns, Rows and CellSize, then OffsetsX and OffsetsY, compared
        /// structurally with comp. For example, a 4-column grid sorts before a 5-column grid
        /// regardless of its offsets.
        /// </summary>
        internal static int CompareDisplacementGridWith(IComparer comp, DisplacementGridDto @this, DisplacementGridDto objTemp, Unit unitVar)
        {
            int result = CompareInts(@this.Columns, objTemp.Columns);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.Rows, objTemp.Rows);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.CellSize, objTemp.CellSize);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double[]>(comp, @this.OffsetsX, objTemp.OffsetsX);
            if (result != 0)
            {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double[]>(comp, @this.OffsetsY, objTemp.OffsetsY);
        }

        internal static int CompareEvaluateResponse(EvaluateAlignmentResponse @this, EvaluateAlignmentResponse obj, Unit unitVar)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(@this.ReferenceFile, obj.ReferenceFile);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.TotalCount, obj.TotalCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.AlignedCount, obj.AlignedCount);
            if (result != 0)
            {
                return result;
            }
            return CompareInts(@this.FailedCount, obj.FailedCount);
        }

        /// <summary>
        /// obj is used only for the null test, after a cast that throws InvalidCastException if obj
        /// is some other type. The fields are read from objTemp, which must therefore be non-null
        /// whenever obj is. The field order matches CompareEvaluateResponse.
        /// </summary>
        internal static int CompareEvaluateResponseWith(EvaluateAlignmentResponse @this, object obj, EvaluateAlignmentResponse objTemp, Unit unitVar)
        {
            if ((EvaluateAlignmentResponse)obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(@this.ReferenceFile, objTemp.ReferenceFile);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.TotalCount, objTemp.TotalCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.AlignedCount, objTemp.AlignedCount);
            if (result != 0)
            {
                return result;
            }
            return CompareInts(@this.FailedCount, objTemp.FailedCount);
        }

        /// <summary>
        /// Runs the last link of the summary chain with LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int CompareEvalSummaryPrimary(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            return CompareEvalSummaryPrimaryWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
        }

        /// <summary>
        /// Compares IterationCount, then ElapsedMilliseconds through CompareLongs, then RmsError
        /// with the generic comparer, then the Primary fields.
        /// </summary>
        internal static int CompareEvalSummarySecondary(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            int result = CompareInts(@this.IterationCount, obj.IterationCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareLongs(@this.ElapsedMilliseconds, obj.ElapsedMilliseconds);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.RmsError, obj.RmsError);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummaryPrimary(@this, obj, null);
        }

        /// <summary>
        /// Compares MatchedCount, InlierCount, Width and Height in that order before falling
        /// through to CompareEvalSummarySecondary.
        /// </summary>
        internal static int CompareEvalSummaryTertiary(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            int result = CompareInts(@this.MatchedCount, obj.MatchedCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.InlierCount, obj.InlierCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.Width, obj.Width);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.Height, obj.Height);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummarySecondary(@this, obj, null);
        }

        /// <summary>
        /// Compares TransformModel and Message ordinally, then ReferenceStarCount and
        /// TargetStarCount, then the Tertiary link.
        /// </summary>
        internal static int CompareEvalSummaryQuaternary(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.TransformModel, obj.TransformModel);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.Message, obj.Message);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.ReferenceStarCount, obj.ReferenceStarCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.TargetStarCount, obj.TargetStarCount);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummaryTertiary(@this, obj, null);
        }

        internal static int CompareEvalSummaryFull(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            if (obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(@this.ReferenceFile, obj.ReferenceFile);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.TargetFile, obj.TargetFile);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.Method, obj.Method);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.Status, obj.Status);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummaryQuaternary(@this, obj, null);
        }

        /// <summary>
        /// Last link of the summary chain: MedianError and MaxError with comp, then OutlierCount.
        /// </summary>
        internal static int CompareEvalSummaryPrimaryWith(IComparer comp, AlignmentEvalSummary @this, AlignmentEvalSummary objTemp, Unit unitVar)
        {
            int result = CompareDoubles(comp, @this.MedianError, objTemp.MedianError);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.MaxError, objTemp.MaxError);
            if (result != 0)
            {
                return result;
            }
            return CompareInts(@this.OutlierCount, objTemp.OutlierCount);
        }

        /// <summary>
        /// Same order as CompareEvalSummarySecondary, with comp used for RmsError and passed down.
        /// </summary>
        internal static int CompareEvalSummarySecondaryWith(IComparer comp, AlignmentEvalSummary @this, AlignmentEvalSummary objTemp, Unit unitVar)
        {
            int result = CompareInts(@this.IterationCount, objTemp.IterationCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareLongs(@this.ElapsedMilliseconds, objTemp.ElapsedMilliseconds);
            if (result != 0)
            {
                return result;
            }
            result = CompareDoubles(comp, @this.RmsError, objTemp.RmsError);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummaryPrimaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Same order as CompareEvalSummaryTertiary, carrying comp to the links below.
        /// </summary>
        internal static int CompareEvalSummaryTertiaryWith(IComparer comp, AlignmentEvalSummary @this, AlignmentEvalSummary objTemp, Unit unitVar)
        {
            int result = CompareInts(@this.MatchedCount, objTemp.MatchedCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.InlierCount, objTemp.InlierCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.Width, objTemp.Width);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.Height, objTemp.Height);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummarySecondaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Same order as CompareEvalSummaryQuaternary, carrying comp to the links below.
        /// </summary>
        internal static int CompareEvalSummaryQuaternaryWith(IComparer comp, AlignmentEvalSummary @this, AlignmentEvalSummary objTemp, Unit unitVar)
        {
            int result = string.CompareOrdinal(@this.TransformModel, objTemp.TransformModel);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.Message, objTemp.Message);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.ReferenceStarCount, objTemp.ReferenceStarCount);
            if (result != 0)
            {
                return result;
            }
            result = CompareInts(@this.TargetStarCount, objTemp.TargetStarCount);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummaryTertiaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// obj decides only the null case, after a cast that throws if it is of another type. All
        /// fields come from objTemp, which must be non-null whenever obj is. After the four
        /// strings, the With chain carries comp to every double.
        /// </summary>
        internal static int CompareEvalSummaryFullWith(IComparer comp, AlignmentEvalSummary @this, object obj, AlignmentEvalSummary objTemp, Unit unitVar)
        {
            if ((AlignmentEvalSummary)obj == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(@this.ReferenceFile, objTemp.ReferenceFile);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.TargetFile, objTemp.TargetFile);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.Method, objTemp.Method);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(@this.Status, objTemp.Status);
            if (result != 0)
            {
                return result;
            }
            return CompareEvalSummaryQuaternaryWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds all eighteen summary fields, starting from 0, in the reverse of
        /// CompareEvalSummaryFull's order, so OutlierCount goes in first and ReferenceFile last.
        /// </summary>
        internal static int HashAlignmentEvalSummary(IEqualityComparer comp, AlignmentEvalSummary @this, Unit unitVar)
        {
            int hash = 0;
            hash = CombineHash(hash, @this.OutlierCount);
            hash = CombineHash(hash, HashDouble(comp, @this.MaxError));
            hash = CombineHash(hash, HashDouble(comp, @this.MedianError));
            hash = CombineHash(hash, HashDouble(comp, @this.RmsError));
            // The 64-bit elapsed time is reduced to 32 bits by XOR of its low and high halves. For
            // example, 4294967301 (2^32 + 5) gives 5 ^ 1 = 4. The right shift is arithmetic, so a
            // negative value keeps its sign bits in the high half.
            long elapsed = @this.ElapsedMilliseconds;
            hash = CombineHash(hash, (int)elapsed ^ (int)(elapsed >> 32));
            hash = CombineHash(hash, @this.IterationCount);
            hash = CombineHash(hash, @this.Height);
            hash = CombineHash(hash, @this.Width);
            hash = CombineHash(hash, @this.InlierCount);
            hash = CombineHash(hash, @this.MatchedCount);
            hash = CombineHash(hash, @this.TargetStarCount);
            hash = CombineHash(hash, @this.ReferenceStarCount);
            hash = CombineHash(hash, HashString(@this.Message));
            hash = CombineHash(hash, HashString(@this.TransformModel));
            hash = CombineHash(hash, HashString(@this.Status));
            hash = CombineHash(hash, HashString(@this.Method));
            hash = CombineHash(hash, HashString(@this.TargetFile));
            hash = CombineHash(hash, HashString(@this.ReferenceFile));
            return hash;
        }

        /// <summary>
        /// Exact equality from InlierCount through OutlierCount. The three error doubles use ==, so
        /// a NaN in any of them makes the result false.
        /// </summary>
        internal static bool EqualsEvalSummaryNumeric(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            return @this.InlierCount == obj.InlierCount
                && @this.Width == obj.Width
                && @this.Height == obj.Height
                && @this.IterationCount == obj.IterationCount
                && @this.ElapsedMilliseconds == obj.ElapsedMilliseconds
                && @this.RmsError == obj.RmsError
                && @this.MedianError == obj.MedianError
                && @this.MaxError == obj.MaxError
                && @this.OutlierCount == obj.OutlierCount;
        }

        /// <summary>
        /// Full exact equality: the six strings are compared ordinally, then ReferenceStarCount,
        /// TargetStarCount and MatchedCount, then EqualsEvalSummaryNumeric for the remaining
        /// counts, time and errors.
        /// </summary>
        internal static bool EqualsEvalSummaryAll(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            return string.Equals(@this.ReferenceFile, obj.ReferenceFile)
                && string.Equals(@this.TargetFile, obj.TargetFile)
                && string.Equals(@this.Method, obj.Method)
                && string.Equals(@this.Status, obj.Status)
                && string.Equals(@this.TransformModel, obj.TransformModel)
                && string.Equals(@this.Message, obj.Message)
                && @this.ReferenceStarCount == obj.ReferenceStarCount
                && @this.TargetStarCount == obj.TargetStarCount
                && @this.MatchedCount == obj.MatchedCount
                && EqualsEvalSummaryNumeric(@this, obj, null);
        }

        /// <summary>
        /// ElapsedMilliseconds and OutlierCount must match exactly, while RmsError, MedianError and
        /// MaxError also match when both sides are NaN.
        /// </summary>
        internal static bool EqualsEvalSummaryTail(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            return @this.ElapsedMilliseconds == obj.ElapsedMilliseconds
                && EqualsOrBothNaN(@this.RmsError, obj.RmsError)
                && EqualsOrBothNaN(@this.MedianError, obj.MedianError)
                && EqualsOrBothNaN(@this.MaxError, obj.MaxError)
                && @this.OutlierCount == obj.OutlierCount;
        }

        /// <summary>
        /// Starts at TransformModel, checks the counts and dimensions exactly, and passes the
        /// elapsed time and errors to EqualsEvalSummaryTail. Unlike EqualsEvalSummaryAll, it treats
        /// NaN errors on both sides as equal, and it does not look at ReferenceFile, TargetFile,
        /// Method or Status.
        /// </summary>
        internal static bool EqualsEvalSummaryStrings(AlignmentEvalSummary @this, AlignmentEvalSummary obj, Unit unitVar)
        {
            return string.Equals(@this.TransformModel, obj.TransformModel)
                && string.Equals(@this.Message, obj.Message)
                && @this.ReferenceStarCount == obj.ReferenceStarCount
                && @this.TargetStarCount == obj.TargetStarCount
                && @this.MatchedCount == obj.MatchedCount
                && @this.InlierCount == obj.InlierCount
                && @this.Width == obj.Width
                && @this.Height == obj.Height
                && @this.IterationCount == obj.IterationCount
                && EqualsEvalSummaryTail(@this, obj, null);
        }
    }
}
