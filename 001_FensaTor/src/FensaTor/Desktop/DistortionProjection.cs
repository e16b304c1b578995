/*
 * Holds a distortion result as an immutable record of a source string, a verdict and two optional
 * residual RMS values, with value-based equality and hashing over all four fields. The constructor
 * stores the values, read-only properties expose them, and the Equals and GetHashCode overloads
 * compare and hash the fields so two instances with the same contents count as equal in
 * dictionaries and sets. ToString prints the record with F#'s structured "%+A" format.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class DistortionProjection : IEquatable<DistortionProjection>, IStructuralEquatable
{
    /// <summary>
    /// The backing fields are assigned only in the constructor, so an instance never changes after
    /// it is built.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string source;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly ApiContracts.DistortionVerdictDto verdict;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double? residualRms;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double? outerResidualRms;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Source
    {
        [DebuggerNonUserCode]
        get => source;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public ApiContracts.DistortionVerdictDto Verdict
    {
        [DebuggerNonUserCode]
        get => verdict;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double? ResidualRms
    {
        [DebuggerNonUserCode]
        get => residualRms;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double? OuterResidualRms
    {
        [DebuggerNonUserCode]
        get => outerResidualRms;
    }

    /// <summary>
    /// Stores the arguments without any checks, so a null source or null residuals are kept as
    /// given.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DistortionProjection))]
    public DistortionProjection(string source, ApiContracts.DistortionVerdictDto verdict, double? residualRms, double? outerResidualRms)
    {
        this.source = source;
        this.verdict = verdict;
        this.residualRms = residualRms;
        this.outerResidualRms = outerResidualRms;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DistortionProjection, string>>(new PrintfFormat<FSharpFunc<DistortionProjection, string>, Unit, string, string, DistortionProjection>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int hash = 0;
            // Fields are folded in reverse order, outer residual first and source last, each step
            // adding the fixed seed to the field hash and a shifted mix of the running value. For
            // example, the first step starts from hash 0, so both shifts are 0 and the result is
            // the seed plus the outer residual's hash.
            hash = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double?>(comp, outerResidualRms) + ((hash << 6) + (hash >> 2))));
            hash = (-1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double?>(comp, residualRms) + ((hash << 6) + (hash >> 2))));
            hash = (-1640531527 + (verdict.GetHashCode(comp) + ((hash << 6) + (hash >> 2))));
            int seed = -1640531527;
            string sourceText = source;
            int sourceHash;
            // A null source adds 0 instead of calling GetHashCode, which would throw on null.
            if (sourceText == null)
            {
                sourceHash = 0;
            }
            else
            {
                sourceHash = sourceText.GetHashCode();
            }
            hash = (seed + (sourceHash + ((hash << 6) + (hash >> 2))));
            return hash;
        }
        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Uses F#'s generic equality comparer so the plain hash stays consistent with the plain
        // Equals below.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks fields in the order source, verdict, residual, outer residual and stops at the first
    /// mismatch, so later fields are not compared. A null argument gives false.
    /// </summary>
    public bool Equals(DistortionProjection obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Ordinal string comparison, under which two null sources are equal.
                if (string.Equals(source, obj.source))
                {
                    ApiContracts.DistortionVerdictDto thisVerdict = verdict;
                    ApiContracts.DistortionVerdictDto otherVerdict = obj.verdict;
                    if (thisVerdict.Equals(otherVerdict, comp))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, residualRms, obj.residualRms))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, outerResidualRms, obj.outerResidualRms);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Any argument that is not a DistortionProjection, including null, compares unequal.
        if (obj is DistortionProjection other)
        {
            return Equals(other, comp);
        }
        return false;
    }

    /// <summary>
    /// Same field order as the comparer overload, but the residuals use F#'s equivalence-relation
    /// equality, under which a NaN residual matches another NaN, so instances stay findable in
    /// hashed collections.
    /// </summary>
    public bool Equals(DistortionProjection obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(source, obj.source))
                {
                    if (verdict.Equals(obj.verdict))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(residualRms, obj.residualRms))
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(outerResidualRms, obj.outerResidualRms);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is DistortionProjection other)
        {
            return Equals(other);
        }
        return false;
    }
}
