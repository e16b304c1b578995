/*
 * Stores one matched reference point, its target point and the similarity-fit residual as an
 * immutable F# record of five doubles. Ordering goes field by field over refX, refY, targetX,
 * targetY and then the residual, through the shared CompareFields helper, while the hash folds the
 * same fields in the reverse order. The two Equals paths differ on NaN: the plain overload treats
 * NaN fields as equal to each other, but the comparer overload uses == and does not.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Matched reference/target point pair with the residual of the similarity fit, in pixels.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StoredPair : IEquatable<StoredPair>, IStructuralEquatable, IComparable<StoredPair>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Only the constructor sets these fields and there are no setters, so a pair cannot change
    /// after it has been hashed or sorted.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double refX = default!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double refY = default!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double targetX = default!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double targetY = default!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double similarityResidualPx = default!;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public double RefX
    {
        [DebuggerNonUserCode]
        get
        {
            return this.refX;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double RefY
    {
        [DebuggerNonUserCode]
        get
        {
            return this.refY;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double TargetX
    {
        [DebuggerNonUserCode]
        get
        {
            return this.targetX;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double TargetY
    {
        [DebuggerNonUserCode]
        get
        {
            return this.targetY;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double SimilarityResidualPx
    {
        [DebuggerNonUserCode]
        get
        {
            return this.similarityResidualPx;
        }
    }

    /// <summary>
    /// Copies the five values as they are; nothing rejects NaN or infinity, so those values can
    /// reach the comparisons below.
    /// </summary>
    [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(StoredPair))]
    public StoredPair(double refX, double refY, double targetX, double targetY, double similarityResidualPx)
    {
        this.refX = refX;
        this.refY = refY;
        this.targetX = targetX;
        this.targetY = targetY;
        this.similarityResidualPx = similarityResidualPx;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<StoredPair, string>, Unit, string, string, StoredPair>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument makes CompareFields return 1, so null sorts before every pair.
    /// </summary>
    public int CompareTo(StoredPair? obj)
    {
        if (this != null)
        {
            return StoredPair.CompareFields(this, obj, null);
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object? obj)
    {
        return this.CompareTo((StoredPair?)obj);
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is not a StoredPair; when comp is given, each
    /// field comparison is handed to it instead of double.CompareTo.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        StoredPair storedPairInput = (StoredPair)obj;
        if (this != null)
        {
            return StoredPair.CompareFields(this, storedPairInput, comp);
        }

        if ((StoredPair?)obj != null)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Hashes each double with the F# generic hash through comp, mixing similarityResidualPx first
    /// and refX last; each step shifts the running value left 6 and right 2, then adds the field
    /// hash and the constant, and overflow wraps.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int output = 0;
            // Starting from 0, this leaves output = -1640531527 + h, where h is the residual's
            // hash; the later steps build on it, so swapping two field values generally changes
            // the result.
            output = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.similarityResidualPx) + ((output << 6) + (output >> 2)));
            output = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.targetY) + ((output << 6) + (output >> 2)));
            output = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.targetX) + ((output << 6) + (output >> 2)));
            output = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.refY) + ((output << 6) + (output >> 2)));
            output = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.refX) + ((output << 6) + (output >> 2)));
            return output;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Anything that is not a StoredPair, null included, is unequal.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        StoredPair? storedPair = obj as StoredPair;
        if (storedPair is not null)
        {
            return this.Equals(storedPair, comp);
        }
        return false;
    }

    /// <summary>
    /// Uses ==, so a NaN in any field makes the pair unequal even to an identical copy; 0.0 and
    /// -0.0 count as equal.
    /// </summary>
    public bool Equals(StoredPair? obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (this.refX == obj.refX)
                {
                    if (this.refY == obj.refY)
                    {
                        if (this.targetX == obj.targetX)
                        {
                            if (this.targetY == obj.targetY)
                            {
                                return this.similarityResidualPx == obj.similarityResidualPx;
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

        return obj == null;
    }

    /// <summary>
    /// NaN matches NaN here: the refX test accepts two NaNs explicitly, and EqualsFields uses
    /// double.Equals, which does the same for every field.
    /// </summary>
    public bool Equals(StoredPair? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                var arg00 = this.refX;
                var arg10 = obj.refX;
                if (arg00 == arg10 || (double.IsNaN(arg00) && double.IsNaN(arg10)))
                {
                    return StoredPair.EqualsFields(this, obj);
                }

                return false;
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object? obj)
    {
        StoredPair? storedPair = obj as StoredPair;
        if (storedPair is not null)
        {
            return this.Equals(storedPair);
        }

        return false;
    }

    /// <summary>
    /// The first field that differs decides. For example, refX 1 against refX 2 gives a negative
    /// result whatever the other fields hold, and the residual is compared only when all four
    /// coordinates match.
    /// </summary>
    private static int CompareFields(StoredPair left, StoredPair? right, IComparer? comp)
    {
        if (right == null)
        {
            return 1;
        }

        int result = CompareField(left.refX, right.refX, comp);
        if (result != 0)
        {
            return result;
        }

        result = CompareField(left.refY, right.refY, comp);
        if (result != 0)
        {
            return result;
        }

        result = CompareField(left.targetX, right.targetX, comp);
        if (result != 0)
        {
            return result;
        }

        result = CompareField(left.targetY, right.targetY, comp);
        if (result != 0)
        {
            return result;
        }

        return CompareField(left.similarityResidualPx, right.similarityResidualPx, comp);
    }

    /// <summary>
    /// Without comp, double.CompareTo puts NaN below every other value and equal to NaN, so sorting
    /// stays consistent with NaN coordinates; with comp, both doubles are boxed and passed to it.
    /// </summary>
    private static int CompareField(double left, double right, IComparer? comp) =>
        comp is null ? left.CompareTo(right) : comp.Compare(left, right);

    /// <summary>
    /// double.Equals treats two NaNs as equal, so this agrees with CompareField's null-comparer
    /// path, which also returns 0 for NaN against NaN.
    /// </summary>
    private static bool EqualsFields(StoredPair left, StoredPair right) =>
        left.refX.Equals(right.refX)
        && left.refY.Equals(right.refY)
        && left.targetX.Equals(right.targetX)
        && left.targetY.Equals(right.targetY)
        && left.similarityResidualPx.Equals(right.similarityResidualPx);
}
