/*
 * Holds one light frame's calibration plan: three optional master ids, two flags, the flat's
 * median level and a pedestal, kept in public fields crf to crl and read through properties.
 * HasMasters and Signature are derived from the ids and, for Signature, the pedestal; Signature is
 * computed by Calibration on each read. Ordering, equality and hashing all walk the same
 * seven-element Fields() array in declaration order, so that order decides how specs sort, and a
 * new field only takes part if it is added there.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    /// <summary>
    /// The calibration plan of one light frame: which masters apply and how they are composed
    /// (the arguments of <see cref="Calibration.composeCalibratedInPlace"/>, in that order).
    /// BiasScale says whether the bias is subtracted, DarkScale whether the flat divides,
    /// FlatScale is the flat's median level in DN, and Pedestal is added after calibration.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CalibrationSpec : IEquatable<CalibrationSpec>, IStructuralEquatable, IComparable<CalibrationSpec>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Bias master id, from the biasId argument; null (F# None) means no bias master is bound.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpOption<string> crf;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpOption<string> crg;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpOption<string> crh;

        /// <summary>
        /// Set from subtractBias and exposed as BiasScale.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool cri;

        /// <summary>
        /// Set from useFlat and exposed as DarkScale.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool crj;

        /// <summary>
        /// Set from flatMedianDN (in DN) and exposed as FlatScale.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double crk;

        /// <summary>
        /// Pedestal; besides the calibration, it also enters Signature.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public double crl;

        public FSharpOption<string> BiasId => crf;
        public FSharpOption<string> DarkId => crg;
        public FSharpOption<string> FlatId => crh;
        public bool BiasScale => cri;
        public bool DarkScale => crj;
        public double FlatScale => crk;
        public double Pedestal => crl;

        /// <summary>True when at least one master is bound.</summary>
        public bool HasMasters => crf != null || crg != null || crh != null;

        /// <summary>Cache-key fragment of the masters and pedestal; empty with no masters.</summary>
        public string Signature => Calibration.calibrationSignature(crf, crg, crh, crl);

        /// <summary>
        /// Every argument is stored as given, without range checks, so a zero or negative
        /// flatMedianDN reaches FlatScale unchanged.
        /// </summary>
        public CalibrationSpec(FSharpOption<string> biasId, FSharpOption<string> darkId, FSharpOption<string> flatId, bool subtractBias, bool useFlat, double flatMedianDN, double pedestal)
        {
            crf = biasId;
            crg = darkId;
            crh = flatId;
            cri = subtractBias;
            crj = useFlat;
            crk = flatMedianDN;
            crl = pedestal;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CalibrationSpec, string>>(new PrintfFormat<FSharpFunc<CalibrationSpec, string>, Unit, string, string, CalibrationSpec>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Boxes the fields in declaration order; options stay as references, with null for None,
        /// so compare, equality and hash see the same sequence.
        /// </summary>
        private object[] Fields() => new object[] { crf, crg, crh, cri, crj, crk, crl };

        public int CompareTo(CalibrationSpec obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((CalibrationSpec)obj);

        /// <summary>
        /// Lexicographic: the first non-zero field comparison wins, so BiasId outranks every later
        /// field; with equal ids, cri false against true gives a negative result. Under F# generic
        /// comparison None sorts before Some.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // A null argument casts to null and returns 1; an object of another type throws on the
            // cast.
            CalibrationSpec other = (CalibrationSpec)obj;
            if (other == null) return 1;
            object[] a = Fields();
            object[] b = other.Fields();
            for (int i = 0; i < a.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<object>(comp, a[i], b[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        /// <summary>
        /// Folds the fields from last to first: each step adds the field's hash to (hash &lt;&lt;
        /// 6) + (hash &gt;&gt; 2) plus a fixed constant, wrapping on overflow. The first step, from
        /// hash 0, gives the constant plus crl's hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            object[] a = Fields();
            for (int i = a.Length - 1; i >= 0; i--)
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, a[i]) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Stops at the first field the comparer reports unequal.
        /// </summary>
        public bool Equals(CalibrationSpec obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            object[] a = Fields();
            object[] b = obj.Fields();
            for (int i = 0; i < a.Length; i++)
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<object>(comp, a[i], b[i])) return false;
            return true;
        }

        /// <summary>
        /// The ER comparer treats NaN as equal to NaN, so two specs with NaN FlatScale are equal
        /// here even where a comparer passed to the other overload may not agree.
        /// </summary>
        public bool Equals(CalibrationSpec obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

        /// <summary>
        /// Null and objects of other types give false.
        /// </summary>
        public override bool Equals(object obj) => obj is CalibrationSpec other && Equals(other);

        public bool Equals(object obj, IEqualityComparer comp) => obj is CalibrationSpec other && Equals(other, comp);
    }
}
