/*
 * Orders, hashes and tests equality for ArtifactProperties, and orders PerformanceConfig values,
 * field by field, with each method taking a slice of the keys and handing off to the next. The
 * ArtifactProperties ordering runs FirstKeys, SecondKeys, ThirdKeys and then FourthKeys, and stops
 * as soon as a key differs. The comparer-based equality runs PartOne then PartTwo, and the
 * comparer-free equality runs Earlier then Later; both stop at the first unequal field.
 * PerformanceConfig has two chains: Outer, Head, Middle and Tail without a comparer, and
 * HeadWithComparer, MiddleDirect and TailDirect with one. Where a stage passes its last result on
 * as n, a positive n comes back unchanged and only a tie goes on. No state is shared, the Unit
 * parameters are unused, and callers pass null, which is how F# represents unit.
 */
using System.Collections;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Alignment.Helpers {
    internal static partial class ArtifactComparers {
        /// <summary>
        /// Third stage of the artifact ordering. The caller hands in the cej result, which is
        /// already known to be zero or positive, so any positive value ends the comparison here and
        /// only a tie goes on to the next keys.
        /// </summary>
        internal static int CompareArtifactsThirdKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, int n, Unit unitVar) {
            // n is the cej result from CompareArtifactsSecondKeys, which has already returned any
            // negative value itself. For example, cej of Some 2.0 against Some 1.0 gives 1, and
            // that 1 comes straight back here without cek being read.
            if (n > 0) {
                return n;
            }
            // Option keys follow F# generic comparison, so a None field sorts before any Some
            // value. Two None fields tie, and the comparison moves on to the next key.
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cek, objTemp.cek);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cel, objTemp.cel);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cem, objTemp.cem);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.cen, objTemp.cen);
            if (result != 0) {
                return result;
            }
            // The fourth stage takes no n. On this path, reaching it means every key from ceb
            // through cen tied.
            return CompareArtifactsFourthKeys(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Last stage of the artifact ordering: the keys after cen (ceo, cep, ceq, cer, ces).
        /// </summary>
        internal static int CompareArtifactsFourthKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, Unit unitVar) {
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, @this.ceo, objTemp.ceo);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cep, objTemp.cep);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceq, objTemp.ceq);
            if (result != 0) {
                return result;
            }
            // When both sides are Some, the DateTime values inside them decide the order.
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.cer, objTemp.cer);
            if (result != 0) {
                return result;
            }
            // The last key's result is returned as is, so a zero here means the two artifacts tie
            // on every key in the chain.
            return HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ces, objTemp.ces);
        }

        /// <summary>
        /// Second stage of the artifact ordering: cef, ceg, ceh, cei, then cej. The
        /// key order sets the sort order, so reordering these lines changes how artifacts sort.
        /// </summary>
        internal static int CompareArtifactsSecondKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, Unit unitVar) {
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cef, objTemp.cef);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceg, objTemp.ceg);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ceh, objTemp.ceh);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cei, objTemp.cei);
            if (result != 0) {
                return result;
            }
            // Unlike the earlier keys, cej is not returned on any nonzero value. Only a negative
            // result returns here. Zero or positive goes down as n, and CompareArtifactsThirdKeys
            // returns the positive case, so the net result matches returning any nonzero value.
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cej, objTemp.cej);
            if (result < 0) {
                return result;
            }
            // The fourth argument carries the cej result. CompareArtifactsThirdKeys relies on it
            // never being negative, which the check above ensures.
            return CompareArtifactsThirdKeys(comp, @this, objTemp, result, null);
        }

        /// <summary>
        /// Entry point of the artifact ordering: ceb, cec, ced and cee, then the
        /// later stages. The n guard returns a nonzero n unchanged, so a caller can pass an
        /// earlier result and only zero goes on to the field keys.
        /// </summary>
        internal static int CompareArtifactsFirstKeys(IComparer comp, ArtifactProperties @this, ArtifactProperties objTemp, int n, Unit unitVar) {
            // For example, a caller passing -1 gets -1 back without any field being read, and a
            // caller passing 0 starts the field comparison at ceb.
            if (n != 0) {
                return n;
            }
            int result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceb, objTemp.ceb);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cec, objTemp.cec);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ced, objTemp.ced);
            if (result != 0) {
                return result;
            }
            result = HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cee, objTemp.cee);
            if (result != 0) {
                return result;
            }
            // Reached only when ceb, cec, ced and cee all tie.
            return CompareArtifactsSecondKeys(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds the hash of every field from ces down to cdx into one int, with comp deciding each
        /// field's hash. Each step shifts the running value before adding, so the order of the Mix
        /// calls matters: swapping two calls gives a different hash for the same object.
        /// </summary>
        internal static int GetArtifactHashCode(IEqualityComparer comp, ArtifactProperties @this, Unit unitVar) {
            // Starting from zero, the first Mix gives -1640531527 plus the hash of ces, because
            // both shift terms are zero. For example, a ces hash of 5 leaves -1640531522.
            int hash = 0;
            // Mix is a local function that updates the captured hash in place. The shifts and
            // additions are int arithmetic, so in the default unchecked context they wrap instead
            // of throwing. hash >> 2 is an arithmetic shift that keeps the sign of a negative
            // running value.
            void Mix(int fieldHash) => hash = -1640531527 + (fieldHash + ((hash << 6) + (hash >> 2)));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ces));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.cer));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceq));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cep));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.ceo));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, @this.cen));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cem));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cel));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cek));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cej));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cei));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ceh));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceg));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cef));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cee));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ced));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cec));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceb));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.cea));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cdz));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cdy));
            Mix(HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cdx));
            // The result is the running value after the cdx step, with no final scrambling.
            return hash;
        }

        /// <summary>
        /// Second half of the comparer-based equality, from cel to ces. The &amp;&amp; chain
        /// stops at the first field that differs.
        /// </summary>
        internal static bool ArtifactsEqualPartTwo(ArtifactProperties @this, ArtifactProperties obj, IEqualityComparer comp, Unit unitVar) => HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cel, obj.cel) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cem, obj.cem) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.cen, obj.cen) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, @this.ceo, obj.ceo) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cep, obj.cep) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceq, obj.ceq) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<System.DateTime>>(comp, @this.cer, obj.cer) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ces, obj.ces);

        /// <summary>
        /// Comparer-based equality for ced through cek. PartTwo runs only when all eight of these
        /// fields match. Whether two NaN doubles inside Some count as equal is decided by comp.
        /// </summary>
        internal static bool ArtifactsEqualPartOne(ArtifactProperties @this, ArtifactProperties obj, IEqualityComparer comp, Unit unitVar) => HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ced, obj.ced) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cee, obj.cee) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cef, obj.cef) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.ceg, obj.ceg) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.ceh, obj.ceh) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.cei, obj.cei) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cej, obj.cej) && HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, @this.cek, obj.cek) && ArtifactsEqualPartTwo(@this, obj, comp, null);

        /// <summary>
        /// Comparer-free equality from cej to ces, reached from ArtifactsEqualEarlier. The ER
        /// variant counts two NaN doubles inside Some as equal, so an object with NaN fields still
        /// equals itself.
        /// </summary>
        internal static bool ArtifactsEqualLater(ArtifactProperties @this, ArtifactProperties obj, Unit unitVar) => HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.cej, obj.cej) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.cek, obj.cek) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.cel, obj.cel) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.cem, obj.cem) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.cen, obj.cen) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(@this.ceo, obj.ceo) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.cep, obj.cep) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.ceq, obj.ceq) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<System.DateTime>>(@this.cer, obj.cer) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.ces, obj.ces);

        /// <summary>
        /// Earlier half of the equality that takes no comparer, starting from cea and going
        /// through cei before handing off.
        /// </summary>
        internal static bool ArtifactsEqualEarlier(ArtifactProperties @this, ArtifactProperties obj, Unit unitVar) => HashCompare.GenericEqualityERIntrinsic<FSharpOption<System.DateTime>>(@this.cea, obj.cea) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.ceb, obj.ceb) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.cec, obj.cec) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.ced, obj.ced) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.cee, obj.cee) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.cef, obj.cef) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(@this.ceg, obj.ceg) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.ceh, obj.ceh) && HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.cei, obj.cei) && ArtifactsEqualLater(@this, obj, null);

        /// <summary>
        /// Last stage of the performance ordering. A positive n from cfi returns unchanged,
        /// and only a tie reaches cfj, cfk, cfl and cfm.
        /// </summary>
        internal static int ComparePerformanceTail(PerformanceConfig @this, PerformanceConfig obj, int n, Unit unitVar) {
            // n is the cfi result, which ComparePerformanceMiddle passes on only when it is zero
            // or positive. For example, a cfi of 3 against 2 gives a positive n, which is returned
            // here before cfj is read.
            if (n > 0) {
                return n;
            }
            int result = @this.cfj.CompareTo(obj.cfj);
            if (result != 0) {
                return result;
            }
            result = @this.cfk.CompareTo(obj.cfk);
            if (result != 0) {
                return result;
            }
            // Ordinal comparison orders by character code values and ignores culture. Only the
            // sign of the result is meaningful, not its size.
            result = string.CompareOrdinal(@this.cfl, obj.cfl);
            if (result != 0) {
                return result;
            }
            // The result is -1, 0 or 1, and a false cfm sorts before a true one.
            return (@this.cfm ? 1 : 0) - (obj.cfm ? 1 : 0);
        }

        /// <summary>
        /// Middle stage of the performance ordering: cfe through cfi.
        /// </summary>
        internal static int ComparePerformanceMiddle(PerformanceConfig @this, PerformanceConfig obj, Unit unitVar) {
            // This stage starts at cfe because ComparePerformanceHead has already compared cfd.
            int result = @this.cfe.CompareTo(obj.cfe);
            if (result != 0) {
                return result;
            }
            result = @this.cff.CompareTo(obj.cff);
            if (result != 0) {
                return result;
            }
            result = @this.cfh.CompareTo(obj.cfh);
            if (result != 0) {
                return result;
            }
            result = @this.cfi.CompareTo(obj.cfi);
            // As with cej in the artifact ordering, only a negative result returns here. Zero or
            // positive goes on as n, for ComparePerformanceTail to return or to break the tie.
            if (result < 0) {
                return result;
            }
            return ComparePerformanceTail(@this, obj, result, null);
        }

        /// <summary>
        /// Uses the F# generic comparer for cfa because no comparer is passed into this path.
        /// </summary>
        internal static int ComparePerformanceHead(PerformanceConfig @this, PerformanceConfig obj, Unit unitVar) {
            // CompareDoubles settles ordinary values itself. The generic comparer is consulted
            // only when a NaN makes its three checks all false.
            int result = CompareDoubles(LanguagePrimitives.GenericComparer, @this.cfa, obj.cfa);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.cfb, obj.cfb);
            if (result != 0) {
                return result;
            }
            result = @this.cfc.CompareTo(obj.cfc);
            if (result != 0) {
                return result;
            }
            result = @this.cfd.CompareTo(obj.cfd);
            if (result != 0) {
                return result;
            }
            // Reached only when cfa, cfb, cfc and cfd all tie.
            return ComparePerformanceMiddle(@this, obj, null);
        }

        /// <summary>
        /// Entry point of the performance ordering without a comparer. The key order is cew,
        /// cex through cez, then the Head, Middle and Tail stages.
        /// </summary>
        internal static int ComparePerformanceOuter(PerformanceConfig @this, PerformanceConfig obj, Unit unitVar) {
            // cew is the most significant key, so two configs that differ in cew are ordered by it
            // alone, whatever their later fields hold.
            int result = @this.cew.CompareTo(obj.cew);
            if (result != 0) {
                return result;
            }
            result = @this.cex.CompareTo(obj.cex);
            if (result != 0) {
                return result;
            }
            result = @this.cey.CompareTo(obj.cey);
            if (result != 0) {
                return result;
            }
            result = @this.cez.CompareTo(obj.cez);
            if (result != 0) {
                return result;
            }
            // Reached only when cew, cex, cey and cez all tie.
            return ComparePerformanceHead(@this, obj, null);
        }

        /// <summary>
        /// End of the comparer path. cfi is compared here, unlike the path without a comparer,
        /// where it is compared in the middle stage.
        /// </summary>
        internal static int ComparePerformanceTailDirect(PerformanceConfig @this, PerformanceConfig objTemp, Unit unitVar) {
            // From cfa onward, both performance chains compare the same keys in the same order.
            // Their results can differ only when a NaN in cfa leaves the choice to a different
            // comparer.
            int result = @this.cfi.CompareTo(objTemp.cfi);
            if (result != 0) {
                return result;
            }
            result = @this.cfj.CompareTo(objTemp.cfj);
            if (result != 0) {
                return result;
            }
            result = @this.cfk.CompareTo(objTemp.cfk);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.cfl, objTemp.cfl);
            if (result != 0) {
                return result;
            }
            // This is the same bool ordering as ComparePerformanceTail: true against false gives
            // 1, false against true gives -1, and two equal flags give 0.
            return (@this.cfm ? 1 : 0) - (objTemp.cfm ? 1 : 0);
        }

        /// <summary>
        /// Middle of the comparer path. It begins with cfd because
        /// ComparePerformanceHeadWithComparer stops after cfc.
        /// </summary>
        internal static int ComparePerformanceMiddleDirect(PerformanceConfig @this, PerformanceConfig objTemp, Unit unitVar) {
            int result = @this.cfd.CompareTo(objTemp.cfd);
            if (result != 0) {
                return result;
            }
            result = @this.cfe.CompareTo(objTemp.cfe);
            if (result != 0) {
                return result;
            }
            result = @this.cff.CompareTo(objTemp.cff);
            if (result != 0) {
                return result;
            }
            result = @this.cfh.CompareTo(objTemp.cfh);
            if (result != 0) {
                return result;
            }
            // On this path, reaching the tail means every key from cfa through cfh tied.
            return ComparePerformanceTailDirect(@this, objTemp, null);
        }

        /// <summary>
        /// Comparer path of the performance ordering. The comparer is used only for cfa, and
        /// every other field uses its own CompareTo or an ordinal string comparison.
        /// </summary>
        internal static int ComparePerformanceHeadWithComparer(IComparer comp, PerformanceConfig @this, PerformanceConfig objTemp, Unit unitVar) {
            // comp is passed through to CompareDoubles but is used only in NaN cases. For example,
            // 1.5 against 2.0 returns -1 without calling comp.
            int result = CompareDoubles(comp, @this.cfa, objTemp.cfa);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.cfb, objTemp.cfb);
            if (result != 0) {
                return result;
            }
            result = @this.cfc.CompareTo(objTemp.cfc);
            if (result != 0) {
                return result;
            }
            // Reached only when cfa, cfb and cfc all tie.
            return ComparePerformanceMiddleDirect(@this, objTemp, null);
        }

        /// <summary>
        /// The three checks use IEEE comparison, where any NaN makes &lt;, &gt; and == all false.
        /// So x = 1.0 with y = NaN falls through to comp, and so does NaN against NaN. Values that
        /// compare equal, such as 0.0 and -0.0, take the == branch and give 0.
        /// </summary>
        private static int CompareDoubles(IComparer comp, double x, double y) => x < y ? -1 : x > y ? 1 : x == y ? 0 : HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
    }
}
