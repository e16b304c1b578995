/*
 * Supplies ordering, equality and hashing for FitsHeader, and ordering for FitsImage. Each helper
 * compares fields one after another and returns the first result that is not zero. Header ordering
 * runs ge, gf and gg in CompareHeaders, then hands gh, gi, gj and gk to CompareHeaderContinuation;
 * the WithComparer pair does the same with a caller-supplied IComparer passed to every stage. The
 * two equality forms differ in which fields they check and in how a NaN double is treated, and
 * HashHeader folds nine fields into one int. Image ordering runs gl, gm, gn and then the byte
 * array go. Every helper works only on the instances passed to it and reads no static state.
 */
namespace App.Quality2
{
    static class FitsComparers
    {
        /// <summary>
        /// Read-only after type initialization; the static constructor below assigns its only
        /// value.
        /// </summary>
        internal static readonly int CardsPerBlock;

        internal static int SharedCounter;

        static FitsComparers()
        {
            // 2880 / 80 divides exactly, so integer division loses nothing and the field holds 36.
            CardsPerBlock = 2880 / 80;
        }

        /// <summary>
        /// Finishes the header order that CompareHeaders starts. n is the result of comparing gg: a
        /// positive n is returned unchanged, and only n == 0 moves on to gh, then gi, then gj, then
        /// gk, returning the first stage that is not zero. The Unit parameter carries no data, and
        /// the shown caller passes null for it.
        /// </summary>
        internal static int CompareHeaderContinuation(global::FensaTor.PreProcessing.FitsHeader @this, global::FensaTor.PreProcessing.FitsHeader obj, int n, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            // CompareHeaders returns negative gg results itself, so n arrives here as zero or
            // positive, and a positive value already decides the order.
            if (n > 0)
            {
                return n;
            }
            else
            {
                // gh is an optional string, compared with the F# GenericComparer rather than a
                // caller-supplied comparer.
                int compareTo = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.gh, obj.gh);
                // Either sign ends the chain at once, because later fields only break ties; a
                // difference in gh therefore outranks any difference in gi, gj or gk.
                if (compareTo < 0)
                {
                    return compareTo;
                }
                else if (compareTo > 0)
                {
                    return compareTo;
                }
                else
                {
                    int x;
                    global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword> xs = @this.gi;
                    global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword> ys = obj.gi;
                    // The lists compare structurally through their own CompareTo, and comp is
                    // passed down for their elements.
                    x = xs.CompareTo((object)ys, comp);
                    if (x < 0)
                    {
                        return x;
                    }
                    else if (x > 0)
                    {
                        return x;
                    }
                    else
                    {
                        int x_1;
                        comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        global::Microsoft.FSharp.Collections.FSharpList<string> xs_1 = @this.gj;
                        global::Microsoft.FSharp.Collections.FSharpList<string> ys_1 = obj.gj;
                        // The string lists in gj are compared the same structural way, and only
                        // when gh and gi both tied.
                        x_1 = xs_1.CompareTo((object)ys_1, comp);
                        if (x_1 < 0)
                        {
                            return x_1;
                        }
                        else if (x_1 > 0)
                        {
                            return x_1;
                        }
                        else
                        {
                            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            // gk is the last tie-breaker; a long has no NaN, so plain operators
                            // give a total order and the result is exactly -1, 0 or 1.
                            long x_2 = @this.gk;
                            long y = obj.gk;
                            if (x_2 < y)
                            {
                                return -1;
                            }
                            else if (x_2 > y)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orders two headers field by field: ge, then gf, then gg, after which
        /// CompareHeaderContinuation covers gh, gi, gj and gk. Fields gc and gd take no part, so
        /// headers that differ only there compare as 0. Every stage uses the F# GenericComparer;
        /// CompareHeadersWithComparer runs the same chain with a supplied comparer.
        /// </summary>
        internal static int CompareHeaders(global::FensaTor.PreProcessing.FitsHeader @this, global::FensaTor.PreProcessing.FitsHeader obj, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            int c;
            global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            double x = @this.ge;
            double y = obj.ge;
            int compareTo;
            // For ordinary doubles the three operator tests settle the order; -0.0 and 0.0 fall
            // into the equal branch because == treats them as equal.
            if (x < y)
            {
                compareTo = -1;
            }
            else
            {
                if (x > y)
                {
                    compareTo = 1;
                }
                else
                {
                    if (x == y)
                    {
                        compareTo = 0;
                    }
                    else
                    {
                        // Reached only when all three tests fail, which happens when x or y is
                        // NaN; the result for NaN is then whatever GenericComparer returns.
                        compareTo = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
                    }
                }
            }
            c = compareTo;
            if (c < 0)
            {
                return c;
            }
            else if (c > 0)
            {
                return c;
            }
            else
            {
                int c_1;
                comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // gf uses the same three-way pattern, reusing x, y and compareTo, and is consulted
                // only when ge tied.
                x = @this.gf;
                y = obj.gf;
                if (x < y)
                {
                    compareTo = -1;
                }
                else
                {
                    if (x > y)
                    {
                        compareTo = 1;
                    }
                    else
                    {
                        if (x == y)
                        {
                            compareTo = 0;
                        }
                        else
                        {
                            compareTo = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
                        }
                    }
                }
                c_1 = compareTo;
                if (c_1 < 0)
                {
                    return c_1;
                }
                else if (c_1 > 0)
                {
                    return c_1;
                }
                else
                {
                    // gg is an optional long, and it is the last stage handled here before the
                    // continuation.
                    int c_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.gg, obj.gg);
                    // Only a negative result returns directly; zero and positive both go to the
                    // continuation. For example, a gg result of 1 comes straight back as 1, while
                    // 0 makes the continuation go on to gh.
                    if (c_2 < 0)
                    {
                        return c_2;
                    }
                    else
                    {
                        return CompareHeaderContinuation(@this, obj, c_2, null);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors CompareHeaderContinuation, but comp replaces GenericComparer at every stage,
        /// including inside the option and list comparisons. The caller's comparer therefore
        /// governs the whole tail of the chain. A positive n is returned unchanged, and zero
        /// continues through gh, gi, gj and gk.
        /// </summary>
        internal static int CompareHeaderContinuationWithComparer(global::System.Collections.IComparer comp, global::FensaTor.PreProcessing.FitsHeader @this, global::FensaTor.PreProcessing.FitsHeader objTemp, int n, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            if (n > 0)
            {
                return n;
            }
            else
            {
                // The supplied comp handles the optional gh, so its treatment of the option and of
                // the string inside decides this stage.
                int compareTo = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.gh, objTemp.gh);
                if (compareTo < 0)
                {
                    return compareTo;
                }
                else if (compareTo > 0)
                {
                    return compareTo;
                }
                else
                {
                    int x;
                    global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword> xs = @this.gi;
                    global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword> ys = objTemp.gi;
                    // comp is also handed to the list comparison, so it reaches each element of gi
                    // here and of gj below.
                    x = xs.CompareTo((object)ys, comp);
                    if (x < 0)
                    {
                        return x;
                    }
                    else if (x > 0)
                    {
                        return x;
                    }
                    else
                    {
                        int x_1;
                        global::Microsoft.FSharp.Collections.FSharpList<string> xs_1 = @this.gj;
                        global::Microsoft.FSharp.Collections.FSharpList<string> ys_1 = objTemp.gj;
                        x_1 = xs_1.CompareTo((object)ys_1, comp);
                        if (x_1 < 0)
                        {
                            return x_1;
                        }
                        else if (x_1 > 0)
                        {
                            return x_1;
                        }
                        else
                        {
                            // gk does not use comp: a long comparison needs no comparer and yields
                            // exactly -1, 0 or 1.
                            long x_2 = @this.gk;
                            long y = objTemp.gk;
                            if (x_2 < y)
                            {
                                return -1;
                            }
                            else if (x_2 > y)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same field order as CompareHeaders: ge, gf, gg, then
        /// CompareHeaderContinuationWithComparer. comp is used only where the operators cannot
        /// decide or where values are nested, so for non-NaN doubles these stages give the same
        /// result as CompareHeaders whatever comp is.
        /// </summary>
        internal static int CompareHeadersWithComparer(global::System.Collections.IComparer comp, global::FensaTor.PreProcessing.FitsHeader @this, global::FensaTor.PreProcessing.FitsHeader objTemp, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            int c;
            double x = @this.ge;
            double y = objTemp.ge;
            int compareTo;
            if (x < y)
            {
                compareTo = -1;
            }
            else
            {
                if (x > y)
                {
                    compareTo = 1;
                }
                else
                {
                    if (x == y)
                    {
                        compareTo = 0;
                    }
                    else
                    {
                        // Only a NaN on either side lands here, and then comp decides the order of
                        // ge.
                        compareTo = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
                    }
                }
            }
            c = compareTo;
            if (c < 0)
            {
                return c;
            }
            else if (c > 0)
            {
                return c;
            }
            else
            {
                int c_1;
                x = @this.gf;
                y = objTemp.gf;
                if (x < y)
                {
                    compareTo = -1;
                }
                else
                {
                    if (x > y)
                    {
                        compareTo = 1;
                    }
                    else
                    {
                        if (x == y)
                        {
                            compareTo = 0;
                        }
                        else
                        {
                            // As with ge, comp settles gf only when a NaN is involved.
                            compareTo = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
                        }
                    }
                }
                c_1 = compareTo;
                if (c_1 < 0)
                {
                    return c_1;
                }
                else if (c_1 > 0)
                {
                    return c_1;
                }
                else
                {
                    // The gg option is compared with comp; a negative result returns, and anything
                    // else is passed on as n.
                    int c_2 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(comp, @this.gg, objTemp.gg);
                    if (c_2 < 0)
                    {
                        return c_2;
                    }
                    else
                    {
                        return CompareHeaderContinuationWithComparer(comp, @this, objTemp, c_2, null);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a hash from nine fields in the order gk, gj, gi, gh, gg, gf, ge, gd, gc. Each
        /// step computes hash = -1640531527 + fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2), so
        /// earlier fields are spread through the bits before later ones are added. Swapping two
        /// field values changes the result. The sums often exceed the int range and wrap around,
        /// which is the C# default for unchecked arithmetic.
        /// </summary>
        internal static int HashHeader(global::System.Collections.IEqualityComparer comp, global::FensaTor.PreProcessing.FitsHeader @this, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            int hash = 0;
            // Because hash starts at 0, the first step reduces to num plus the gk hash; with gk =
            // 5 that gives -1640531527 + 5 = -1640531522.
            int num = -1640531527;
            long y = @this.gk;
            // The long gk is folded into an int by XOR-ing its low and high 32-bit halves: gk = 5
            // gives 5 ^ 0 = 5, and gk = 1L << 32 gives 0 ^ 1 = 1.
            hash = num + (((int)(y) ^ (int)(y >> 32)) + ((hash << 6) + (hash >> 2)));
            // From here on hash is usually non-zero. hash >> 2 is an arithmetic shift, so a
            // negative running value keeps its sign in that term. The string list gj hashes
            // through comp.
            hash = -1640531527 + (@this.gj.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.gi.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.gh) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(comp, @this.gg) + ((hash << 6) + (hash >> 2)));
            // The doubles gf and ge go through the generic hash with comp, like the option and
            // list fields.
            hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.gf) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.ge) + ((hash << 6) + (hash >> 2)));
            // gd, a list of longs, contributes to the hash even though neither header ordering
            // helper reads it.
            hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<long>>(comp, @this.gd) + ((hash << 6) + (hash >> 2)));
            // gc is already an int, so it is added as its own hash as the final step.
            hash = -1640531527 + (@this.gc + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Checks gd, ge, gf, gg, gh, gi, gj and finally gk, stopping at the first field that
        /// differs; gc is not checked. comp is applied to the lists and options, so element
        /// equality follows the caller's comparer.
        /// </summary>
        internal static bool EqualsHeaderWithComparer(global::FensaTor.PreProcessing.FitsHeader @this, global::FensaTor.PreProcessing.FitsHeader obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            global::Microsoft.FSharp.Collections.FSharpList<long> x = @this.gd;
            global::Microsoft.FSharp.Collections.FSharpList<long> y = obj.gd;
            if (x.Equals((object)y, comp))
            {
                // ge and gf use plain ==, so if either side is NaN the pair is unequal, even when
                // both are NaN; EqualsHeader treats two NaNs as equal.
                if (@this.ge == obj.ge)
                {
                    if (@this.gf == obj.gf)
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(comp, @this.gg, obj.gg))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.gh, obj.gh))
                            {
                                global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword> x_3 = @this.gi;
                                global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword> y_3 = obj.gi;
                                // gi and gj use the lists' structural Equals with comp, which
                                // compares them element by element.
                                if (x_3.Equals((object)y_3, comp))
                                {
                                    global::Microsoft.FSharp.Collections.FSharpList<string> x_4 = @this.gj;
                                    global::Microsoft.FSharp.Collections.FSharpList<string> y_4 = obj.gj;
                                    if (x_4.Equals((object)y_4, comp))
                                    {
                                        // All earlier checked fields matched, so the result rests
                                        // on gk alone.
                                        return @this.gk == obj.gk;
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
        /// Equality without a supplied comparer, checking ge, gf, gg, gh, gi, gj and gk in that
        /// order. Neither gd nor gc is examined, so headers that differ only there count as equal.
        /// Nested values go through GenericEqualityERIntrinsic, and doubles follow the NaN rule
        /// below.
        /// </summary>
        internal static bool EqualsHeader(global::FensaTor.PreProcessing.FitsHeader @this, global::FensaTor.PreProcessing.FitsHeader obj, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            double x = @this.ge;
            double y = obj.ge;
            bool equal;
            // Two NaNs count as equal here: x == y is false, x != x holds only for NaN, and the
            // result is then true exactly when y is also NaN. For example, NaN vs NaN gives true,
            // NaN vs 1.0 gives false, and 1.0 vs NaN reaches the final branch and gives false.
            if (x == y)
            {
                equal = true;
            }
            else
            {
                if (x != x)
                {
                    equal = !(y == y);
                }
                else
                {
                    equal = false;
                }
            }
            // A mismatch in ge ends the check before any later field is read.
            if (equal)
            {
                double x_1 = @this.gf;
                double y_1 = obj.gf;
                bool equal_1;
                if (x_1 == y_1)
                {
                    equal_1 = true;
                }
                else
                {
                    // gf follows the same NaN rule as ge.
                    if (x_1 != x_1)
                    {
                        equal_1 = !(y_1 == y_1);
                    }
                    else
                    {
                        equal_1 = false;
                    }
                }
                if (equal_1)
                {
                    // The options gg and gh and the lists gi and gj are checked in that order with
                    // GenericEqualityERIntrinsic.
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<long>>(@this.gg, obj.gg))
                    {
                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(@this.gh, obj.gh))
                        {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.FitsKeyword>>(@this.gi, obj.gi))
                            {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(@this.gj, obj.gj))
                                {
                                    // gk decides the result once every other checked field has
                                    // matched.
                                    return @this.gk == obj.gk;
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

        internal static int CompareImages(global::FensaTor.PreProcessing.FitsImage @this, global::FensaTor.PreProcessing.FitsImage obj, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            if (obj != null)
            {
                int c;
                global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                int x = @this.gl;
                int y = obj.gl;
                // The three-way test gives exactly -1, 0 or 1 and cannot overflow the way x - y
                // can: with x = int.MinValue and y = 1, subtraction would wrap to a positive
                // number.
                if (x < y)
                {
                    c = -1;
                }
                else
                {
                    if (x > y)
                    {
                        c = 1;
                    }
                    else
                    {
                        c = 0;
                    }
                }
                if (c < 0)
                {
                    return c;
                }
                else if (c > 0)
                {
                    return c;
                }
                else
                {
                    int c_1;
                    comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // The y local is reused to hold this instance's gm, and y_1 holds obj's.
                    y = @this.gm;
                    int y_1 = obj.gm;
                    if (y < y_1)
                    {
                        c_1 = -1;
                    }
                    else
                    {
                        if (y > y_1)
                        {
                            c_1 = 1;
                        }
                        else
                        {
                            c_1 = 0;
                        }
                    }
                    if (c_1 < 0)
                    {
                        return c_1;
                    }
                    else if (c_1 > 0)
                    {
                        return c_1;
                    }
                    else
                    {
                        int x_1;
                        comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        global::FensaTor.PreProcessing.SampleFormat xs = @this.gn;
                        global::FensaTor.PreProcessing.SampleFormat ys = obj.gn;
                        // gn is ordered by SampleFormat's own CompareTo, given the F#
                        // GenericComparer.
                        x_1 = xs.CompareTo((object)ys, comp);
                        if (x_1 < 0)
                        {
                            return x_1;
                        }
                        else if (x_1 > 0)
                        {
                            return x_1;
                        }
                        else
                        {
                            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            // The last tie-breaker compares the go byte arrays and returns that
                            // result unchanged, so callers should test its sign rather than expect
                            // exactly -1 or 1.
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, @this.go, obj.go);
                        }
                    }
                }
            }
            else
            {
                // For a null obj, the non-null instance sorts after it.
                return 1;
            }
        }

        /// <summary>
        /// Variant of CompareImages that uses the supplied comparer for gn and go. Only obj is
        /// type-tested, while every field is read from objTemp, so objTemp must be obj itself as a
        /// FitsImage for the result to describe obj.
        /// </summary>
        internal static int CompareImagesWithComparer(global::System.Collections.IComparer comp, global::FensaTor.PreProcessing.FitsImage @this, object obj, global::FensaTor.PreProcessing.FitsImage objTemp, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            // A null obj, or an obj of another type, returns 1 and places @this after it.
            if ((obj as global::FensaTor.PreProcessing.FitsImage) != null)
            {
                int c;
                // gl and gm are compared with operators and do not use comp, since ints need no
                // comparer.
                int x = @this.gl;
                int y = objTemp.gl;
                if (x < y)
                {
                    c = -1;
                }
                else
                {
                    if (x > y)
                    {
                        c = 1;
                    }
                    else
                    {
                        c = 0;
                    }
                }
                if (c < 0)
                {
                    return c;
                }
                else if (c > 0)
                {
                    return c;
                }
                else
                {
                    int c_1;
                    y = @this.gm;
                    int y_1 = objTemp.gm;
                    if (y < y_1)
                    {
                        c_1 = -1;
                    }
                    else
                    {
                        if (y > y_1)
                        {
                            c_1 = 1;
                        }
                        else
                        {
                            c_1 = 0;
                        }
                    }
                    if (c_1 < 0)
                    {
                        return c_1;
                    }
                    else if (c_1 > 0)
                    {
                        return c_1;
                    }
                    else
                    {
                        int x_1;
                        global::FensaTor.PreProcessing.SampleFormat xs = @this.gn;
                        global::FensaTor.PreProcessing.SampleFormat ys = objTemp.gn;
                        // From gn on, comp decides: it is passed to SampleFormat.CompareTo and to
                        // the byte-array comparison, whose raw result is returned.
                        x_1 = xs.CompareTo((object)ys, comp);
                        if (x_1 < 0)
                        {
                            return x_1;
                        }
                        else if (x_1 > 0)
                        {
                            return x_1;
                        }
                        else
                        {
                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, @this.go, objTemp.go);
                        }
                    }
                }
            }
            else
            {
                return 1;
            }
        }
    }
}
