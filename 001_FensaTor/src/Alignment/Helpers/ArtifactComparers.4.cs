using System.Collections;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Alignment.Helpers {
    internal static partial class ArtifactComparers {
        /// <summary>
        /// Third stage of the artifact ordering. The caller hands in the Number6 result, which is
        /// already known to be zero or positive, so any positive value ends the comparison here and
        /// only a tie goes on to the next keys.
        /// </summary>
        internal static int CompareArtifactsThirdKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            // Each key is compared as an F# option under the comparer passed in. In F# generic
            // comparison None sorts before Some, so an artifact missing a value sorts ahead of one
            // that has it.
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number7, objTemp.Number7);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number8, objTemp.Number8);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text7, objTemp.Text7);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.Integer1, objTemp.Integer1);
            if (result != 0) {
                return result;
            }
            // Any fields not yet compared are handled by CompareArtifactsFourthKeys.
            return CompareArtifactsFourthKeys(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Second stage of the artifact ordering: Number4, Number5, Text5, Text6, then Number6. The
        /// key order sets the sort order, so reordering these lines changes how artifacts sort.
        /// </summary>
        internal static int CompareArtifactsSecondKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, Unit unitVar) {
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number4, objTemp.Number4);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number5, objTemp.Number5);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text5, objTemp.Text5);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text6, objTemp.Text6);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number6, objTemp.Number6);
            // Only a negative result returns here. A zero or positive result is passed on, and the
            // next stage returns it at once if it is positive, so the effect is the same as the
            // plain "!= 0" checks above.
            if (result < 0) {
                return result;
            }
            return CompareArtifactsThirdKeys(comp, @this, objTemp, result, null);
        }

        /// <summary>
        /// Entry point of the artifact ordering: Number1, Text4, Number2 and Number3, then the
        /// later stages. The n guard returns a positive n unchanged, so a caller can pass an
        /// earlier result and only a zero or negative value goes on to the field keys.
        /// </summary>
        internal static int CompareArtifactsFirstKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number1, objTemp.Number1);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text4, objTemp.Text4);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number2, objTemp.Number2);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number3, objTemp.Number3);
            if (result != 0) {
                return result;
            }
            return CompareArtifactsSecondKeys(comp, @this, objTemp, null);
        }

        /// <summary>
        /// The hash is built for use with the equality methods below, so fields that compare equal
        /// must give equal hashes. Fields are mixed in the reverse of their declared order, and
        /// each step depends on the previous hash, so changing the order changes every hash value.
        /// </summary>
        internal static int GetArtifactHashCode(IEqualityComparer comp, ArtifactProperties @this, Unit unitVar) {
            int hash = 0;
            // Each step shifts the running hash left by 6 and right by 2, adds the field hash, and
            // adds the constant. The int arithmetic wraps on overflow instead of throwing.
            void Mix(int fieldHash) => hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text9));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.Date2));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number9));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text8));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.Integer2));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.Integer1));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text7));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number8));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number7));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number6));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text6));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text5));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number5));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number4));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number3));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number2));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text4));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number1));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.Date1));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text3));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text2));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text1));
            return hash;
        }

        /// <summary>
        /// Second half of the comparer-based equality, from Number8 to Text9. The &amp;&amp; chain
        /// stops at the first field that differs.
        /// </summary>
        internal static bool ArtifactsEqualPartTwo(ArtifactProperties @this, ArtifactProperties obj, IEqualityComparer comp, Unit unitVar) => HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number8, obj.Number8) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text7, obj.Text7) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.Integer1, obj.Integer1) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.Integer2, obj.Integer2) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text8, obj.Text8) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number9, obj.Number9) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.Date2, obj.Date2) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text9, obj.Text9);

        /// <summary>
        /// First half of the comparer-based equality. Fields are checked in declared order and the
        /// last step hands off to ArtifactsEqualPartTwo.
        /// </summary>
        internal static bool ArtifactsEqualPartOne(ArtifactProperties @this, ArtifactProperties obj, IEqualityComparer comp, Unit unitVar) => HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number2, obj.Number2) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number3, obj.Number3) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number4, obj.Number4) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number5, obj.Number5) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text5, obj.Text5) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Text6, obj.Text6) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number6, obj.Number6) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.Number7, obj.Number7) && ArtifactsEqualPartTwo(@this, obj, comp, null);

        /// <summary>
        /// Later half of the equality that takes no comparer. The ER intrinsics use F#
        /// equivalence-relation semantics, so NaN inside Some equals NaN here, and hash-based
        /// lookups stay consistent.
        /// </summary>
        internal static bool ArtifactsEqualLater(ArtifactProperties @this, ArtifactProperties obj, Unit unitVar) => HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number6, obj.Number6) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number7, obj.Number7) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number8, obj.Number8) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.Text7, obj.Text7) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.Integer1, obj.Integer1) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.Integer2, obj.Integer2) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.Text8, obj.Text8) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number9, obj.Number9) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<System.DateTime>>(@this.Date2, obj.Date2) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.Text9, obj.Text9);

        /// <summary>
        /// Earlier half of the equality that takes no comparer, starting from Date1 and going
        /// through Text6 before handing off.
        /// </summary>
        internal static bool ArtifactsEqualEarlier(ArtifactProperties @this, ArtifactProperties obj, Unit unitVar) => HashCompare.GenericEqualityERIntrinsic<FSharpOption<System.DateTime>>(@this.Date1, obj.Date1) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number1, obj.Number1) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.Text4, obj.Text4) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number2, obj.Number2) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number3, obj.Number3) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number4, obj.Number4) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.Number5, obj.Number5) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.Text5, obj.Text5) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.Text6, obj.Text6) && ArtifactsEqualLater(@this, obj, null);

        /// <summary>
        /// Last stage of the performance ordering. A positive n from Integer5 returns unchanged,
        /// and only a tie reaches Long6, Long7, Text2 and Flag.
        /// </summary>
        internal static int ComparePerformanceTail(PerformanceConfig @this, PerformanceConfig obj, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            int result = @this.Long6.CompareTo(obj.Long6);
            if (result != 0) {
                return result;
            }
            result = @this.Long7.CompareTo(obj.Long7);
            if (result != 0) {
                return result;
            }
            // Ordinal comparison orders text by UTF-16 code units with no culture rules, so the
            // result does not depend on the machine's locale. A null string sorts before any
            // non-null one.
            result = string.CompareOrdinal(@this.Text2, obj.Text2);
            if (result != 0) {
                return result;
            }
            // The result is -1, 0 or 1, and a false Flag sorts before a true one.
            return (@this.Flag ? 1 : 0) - (obj.Flag ? 1 : 0);
        }

        /// <summary>
        /// Middle stage of the performance ordering: Integer2 through Integer5.
        /// </summary>
        internal static int ComparePerformanceMiddle(PerformanceConfig @this, PerformanceConfig obj, Unit unitVar) {
            int result = @this.Integer2.CompareTo(obj.Integer2);
            if (result != 0) {
                return result;
            }
            result = @this.Integer3.CompareTo(obj.Integer3);
            if (result != 0) {
                return result;
            }
            result = @this.Integer4.CompareTo(obj.Integer4);
            if (result != 0) {
                return result;
            }
            result = @this.Integer5.CompareTo(obj.Integer5);
            // Same pattern as the artifact ordering: a negative result returns here, and a zero or
            // positive one is resolved in ComparePerformanceTail.
            if (result < 0) {
                return result;
            }
            return ComparePerformanceTail(@this, obj, result, null);
        }

        /// <summary>
        /// Uses the F# generic comparer for Number1 because no comparer is passed into this path.
        /// </summary>
        internal static int ComparePerformanceHead(PerformanceConfig @this, PerformanceConfig obj, Unit unitVar) {
            int result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.Number1, obj.Number1);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Text1, obj.Text1);
            if (result != 0) {
                return result;
            }
            result = @this.Long4.CompareTo(obj.Long4);
            if (result != 0) {
                return result;
            }
            result = @this.Long5.CompareTo(obj.Long5);
            if (result != 0) {
                return result;
            }
            return ComparePerformanceMiddle(@this, obj, null);
        }

        /// <summary>
        /// Entry point of the performance ordering without a comparer. The key order is Integer1,
        /// Long1 through Long3, then the Head, Middle and Tail stages.
        /// </summary>
        internal static int ComparePerformanceOuter(PerformanceConfig @this, PerformanceConfig obj, Unit unitVar) {
            int result = @this.Integer1.CompareTo(obj.Integer1);
            if (result != 0) {
                return result;
            }
            result = @this.Long1.CompareTo(obj.Long1);
            if (result != 0) {
                return result;
            }
            result = @this.Long2.CompareTo(obj.Long2);
            if (result != 0) {
                return result;
            }
            result = @this.Long3.CompareTo(obj.Long3);
            if (result != 0) {
                return result;
            }
            return ComparePerformanceHead(@this, obj, null);
        }

        /// <summary>
        /// End of the comparer path. Integer5 is compared here, unlike the path without a comparer,
        /// where it is compared in the middle stage.
        /// </summary>
        internal static int ComparePerformanceTailDirect(PerformanceConfig @this, PerformanceConfig objTemp, Unit unitVar) {
            int result = @this.Integer5.CompareTo(objTemp.Integer5);
            if (result != 0) {
                return result;
            }
            result = @this.Long6.CompareTo(objTemp.Long6);
            if (result != 0) {
                return result;
            }
            result = @this.Long7.CompareTo(objTemp.Long7);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Text2, objTemp.Text2);
            if (result != 0) {
                return result;
            }
            return (@this.Flag ? 1 : 0) - (objTemp.Flag ? 1 : 0);
        }

        /// <summary>
        /// Middle of the comparer path. It begins with Long5 because
        /// ComparePerformanceHeadWithComparer stops after Long4.
        /// </summary>
        internal static int ComparePerformanceMiddleDirect(PerformanceConfig @this, PerformanceConfig objTemp, Unit unitVar) {
            int result = @this.Long5.CompareTo(objTemp.Long5);
            if (result != 0) {
                return result;
            }
            result = @this.Integer2.CompareTo(objTemp.Integer2);
            if (result != 0) {
                return result;
            }
            result = @this.Integer3.CompareTo(objTemp.Integer3);
            if (result != 0) {
                return result;
            }
            result = @this.Integer4.CompareTo(objTemp.Integer4);
            if (result != 0) {
                return result;
            }
            return ComparePerformanceTailDirect(@this, objTemp, null);
        }

        /// <summary>
        /// Comparer path of the performance ordering. The comparer is used only for Number1, and
        /// every other field uses its own CompareTo or an ordinal string comparison.
        /// </summary>
        internal static int ComparePerformanceHeadWithComparer(IComparer comp, PerformanceConfig @this, PerformanceConfig objTemp, Unit unitVar) {
            int result = CompareDoubles(comp, @this.Number1, objTemp.Number1);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Text1, objTemp.Text1);
            if (result != 0) {
                return result;
            }
            result = @this.Long4.CompareTo(objTemp.Long4);
            if (result != 0) {
                return result;
            }
            return ComparePerformanceMiddleDirect(@this, objTemp, null);
        }

        /// <summary>
        /// Ordinary values are settled by the three operators. Only when neither is true, which
        /// means at least one value is NaN, is the comparer consulted, so the comparer alone
        /// decides where NaN sorts.
        /// </summary>
        private static int CompareDoubles(IComparer comp, double x, double y) => x < y ? -1 : x > y ? 1 : x == y ? 0 : HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
    }
}
