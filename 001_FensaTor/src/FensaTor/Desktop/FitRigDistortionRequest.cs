/*
 * Holds the equipment group id and object name that identify one rig distortion fit, as an F#
 * record whose equality, ordering and hashing go by those two strings. Equality and ordering check
 * equipmentGroupId first and objectName second, both by ordinal rules, while the hash mixes them
 * in the opposite order. CLIMutable adds a parameterless constructor and property setters so an
 * instance can be filled in field by field after construction.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Request to fit rig distortion for one object of an equipment group.
/// </summary>
[Serializable]
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FitRigDistortionRequest : IEquatable<FitRigDistortionRequest>, IStructuralEquatable, IComparable<FitRigDistortionRequest>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Starts as null until the constructor or setter assigns it, so the comparison, equality and
    /// hash code below all accept null strings.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string equipmentGroupId = default!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string objectName = default!;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string EquipmentGroupId
    {
        [DebuggerNonUserCode]
        get
        {
            return this.equipmentGroupId;
        }

        // Changing either field after the instance has gone into a hashed collection changes its
        // hash, and lookups in that collection can then miss it.
        [DebuggerNonUserCode]
        set
        {
            this.equipmentGroupId = value;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string ObjectName
    {
        [DebuggerNonUserCode]
        get
        {
            return this.objectName;
        }

        [DebuggerNonUserCode]
        set
        {
            this.objectName = value;
        }
    }

    /// <summary>
    /// Keeps this type's fields and properties from being trimmed away, so reflection can still
    /// reach them in trimmed builds.
    /// </summary>
    [DynamicDependency(
        DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(FitRigDistortionRequest))]
    public FitRigDistortionRequest(string equipmentGroupId, string objectName)
    {
        this.equipmentGroupId = equipmentGroupId;
        this.objectName = objectName;
    }

    /// <summary>
    /// Both fields stay null until they are set through the properties.
    /// </summary>
    public FitRigDistortionRequest()
    {
    }

    public override string ToString()
    {
        // Uses the F# %+A structured printer, which writes each record field with its name and
        // value.
        return ExtraTopLevelOperators.PrintFormatToString(
            new PrintfFormat<FSharpFunc<FitRigDistortionRequest, string>, Unit, string, string, FitRigDistortionRequest>("%+A"))
            .Invoke(this);
    }

    /// <summary>
    /// Orders by equipmentGroupId, then by objectName, comparing strings ordinally; a null argument
    /// sorts before any instance.
    /// </summary>
    public int CompareTo(FitRigDistortionRequest? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int result2;
                var arg00 = this.equipmentGroupId;
                var arg10 = obj.equipmentGroupId;
                // CompareOrdinal returns a signed difference rather than just -1/0/1, so callers
                // should test only the sign. For example, ("G1","b") against ("G2","a") comes out
                // negative from the group ids alone, and the object names are never compared.
                var result = string.CompareOrdinal(arg00, arg10);
                if (result < 0)
                {
                    return result;
                }

                if (result > 0)
                {
                    return result;
                }

                // The group ids are equal, so the object name decides; for example, ("G1","a")
                // against ("G1","b") is negative.
                result2 = string.CompareOrdinal(this.objectName, obj.objectName);
                return result2;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException for any other type; a null obj passes through and sorts
    /// as smaller.
    /// </summary>
    public int CompareTo(object? obj)
    {
        return this.CompareTo((FitRigDistortionRequest?)obj);
    }

    /// <summary>
    /// Gives the same order as the typed overload; comp is not used.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        FitRigDistortionRequest thisObj = (FitRigDistortionRequest)obj;
        if (this != null)
        {
            if ((FitRigDistortionRequest?)obj != null)
            {
                var result = string.CompareOrdinal(this.equipmentGroupId, thisObj.equipmentGroupId);
                if (result < 0)
                {
                    return result;
                }

                if (result > 0)
                {
                    return result;
                }

                return string.CompareOrdinal(this.objectName, thisObj.objectName);
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if ((FitRigDistortionRequest?)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// comp is not used. Each step shifts the running value left 6 and right 2, then adds the field
    /// hash and the constant; overflow wraps because C# arithmetic is unchecked by default.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int output = 0;
            int spliced0;
            var objSpliced0 = this.objectName;
            if (objSpliced0 == null)
            {
                spliced0 = 0;
            }
            else
            {
                spliced0 = objSpliced0!.GetHashCode();
            }

            // objectName goes in first. With a null objectName and output 0, the result is
            // -1640531527 + (0 + 0) = -1640531527, and that value is shifted into the next step,
            // so the order of the fields affects the hash.
            output = -1640531527 + (spliced0 + ((output << 6) + (output >> 2)));
            int spliced2;
            var objSpliced2 = this.equipmentGroupId;
            if (objSpliced2 == null)
            {
                spliced2 = 0;
            }
            else
            {
                spliced2 = objSpliced2!.GetHashCode();
            }

            output = -1640531527 + (spliced2 + ((output << 6) + (output >> 2)));
            return output;
        }
        else
        {
            return 0;
        }
    }

    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object? obj, IEqualityComparer comp)
    {
        if (obj is FitRigDistortionRequest _obj)
        {
            return this.Equals(_obj, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// comp is not used. string.Equals is ordinal and treats two nulls as equal, so it agrees with
    /// CompareTo returning 0.
    /// </summary>
    public bool Equals(FitRigDistortionRequest? obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.equipmentGroupId, obj.equipmentGroupId))
                {
                    return string.Equals(this.objectName, obj.objectName);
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
            return obj == null;
        }
    }

    public bool Equals(FitRigDistortionRequest? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.equipmentGroupId, obj.equipmentGroupId))
                {
                    return string.Equals(this.objectName, obj.objectName);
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
            return obj == null;
        }
    }

    public sealed override bool Equals(object? obj)
    {
        if (obj is FitRigDistortionRequest _obj)
        {
            return this.Equals(_obj);
        }
        else
        {
            return false;
        }
    }
}
