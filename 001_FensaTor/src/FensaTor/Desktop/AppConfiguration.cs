/*
 * Defines serializable desktop data types: a decision record with structural equality and ordering
 * over five fields, a store that bundles curried F# functions for getting, putting, clearing and
 * disposing those records, and two immutable requests. Each request pairs a reference and a target
 * artifact id with a SpatialMatch similarity transform, a CalibrationSpec and a fit key. Equality
 * and hashing cover the same five record fields, so records that are equal also hash equally.
 */
using System;
using System.Collections;
using FensaTor.PreProcessing;
using static FensaTor.PreProcessing.Warp;
// The inverse mapping Warp back-projects through: SpatialMatch's similarity transform.
using InverseMapping = FensaTor.PreProcessing.SpatialMatch.SimilarityTransform;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Settable properties and a parameterless constructor let a serializer fill the record, but
/// changing a field after the record is in a hashed or sorted collection changes its hash and its
/// order.
/// </summary>
[Serializable]
public sealed class FlatRotationDecisionRecord :
    IEquatable<FlatRotationDecisionRecord>,
    IStructuralEquatable,
    IComparable<FlatRotationDecisionRecord>,
    IComparable,
    IStructuralComparable
{
    public string BsonId { get; set; }
    public string EquipmentGroupId { get; set; }
    public string SessionDate { get; set; }
    public string Decision { get; set; }
    public DateTime DecidedUtc { get; set; }

    public FlatRotationDecisionRecord(
        string bsonId,
        string equipmentGroupId,
        string sessionDate,
        string decision,
        DateTime decidedUtc)
    {
        BsonId = bsonId;
        EquipmentGroupId = equipmentGroupId;
        SessionDate = sessionDate;
        Decision = decision;
        DecidedUtc = decidedUtc;
    }

    public FlatRotationDecisionRecord()
    {
    }

    /// <summary>
    /// Orders by BsonId, EquipmentGroupId, SessionDate, Decision, then DecidedUtc, stopping at the
    /// first difference; CompareOrdinal puts a null string before any non-null one, and a record
    /// ranks after null.
    /// </summary>
    public int CompareTo(FlatRotationDecisionRecord obj)
    {
        if (obj is null) return 1;

        int result = string.CompareOrdinal(BsonId, obj.BsonId);
        if (result != 0) return result;

        result = string.CompareOrdinal(EquipmentGroupId, obj.EquipmentGroupId);
        if (result != 0) return result;

        result = string.CompareOrdinal(SessionDate, obj.SessionDate);
        if (result != 0) return result;

        result = string.CompareOrdinal(Decision, obj.Decision);
        if (result != 0) return result;

        return DecidedUtc.CompareTo(obj.DecidedUtc);
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type; a null argument reaches
    /// the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((FlatRotationDecisionRecord)obj);
    }

    /// <summary>
    /// comp is ignored, so the structural comparison is the same ordinal ordering.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        return CompareTo((FlatRotationDecisionRecord)obj);
    }

    /// <summary>
    /// Folds the fields in the reverse of the comparison order; only DecidedUtc goes through comp,
    /// strings use their own hash, and a null string counts as 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int hash = 0;
        hash = CombineHash(hash, comp.GetHashCode(DecidedUtc));
        hash = CombineHash(hash, Decision?.GetHashCode() ?? 0);
        hash = CombineHash(hash, SessionDate?.GetHashCode() ?? 0);
        hash = CombineHash(hash, EquipmentGroupId?.GetHashCode() ?? 0);
        hash = CombineHash(hash, BsonId?.GetHashCode() ?? 0);
        return hash;
    }

    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// string.Equals compares ordinally, so case differences make records unequal, while two null
    /// fields count as equal.
    /// </summary>
    public bool Equals(FlatRotationDecisionRecord obj)
    {
        if (obj is null) return false;

        return string.Equals(BsonId, obj.BsonId)
            && string.Equals(EquipmentGroupId, obj.EquipmentGroupId)
            && string.Equals(SessionDate, obj.SessionDate)
            && string.Equals(Decision, obj.Decision)
            && DateTime.Equals(DecidedUtc, obj.DecidedUtc);
    }

    /// <summary>
    /// comp is ignored, so structural equality matches the ordinary Equals.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        return obj is FlatRotationDecisionRecord other && Equals(other);
    }

    public override bool Equals(object obj)
    {
        return obj is FlatRotationDecisionRecord other && Equals(other);
    }

    /// <summary>
    /// For example, hash 0 and value 5 give -1640531527 + 5 = -1640531522. C# defaults to an
    /// unchecked context, so larger sums wrap instead of throwing.
    /// </summary>
    private static int CombineHash(int hash, int value)
    {
        return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }
}

/// <summary>
/// Each member is a curried F# function, so callers apply arguments one at a time, as in
/// Get.Invoke(a).Invoke(b). Get returns an FSharpOption rather than null.
/// </summary>
[Serializable]
public sealed class FlatRotationDecisionStore
{
    public FSharpFunc<string, FSharpFunc<string, FSharpOption<FlatRotationDecisionRecord>>> Get { get; }
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FlatRotationDecisionRecord>>> Put { get; }
    public FSharpFunc<string, FSharpFunc<string, bool>> Clear { get; }
    public FSharpFunc<Unit, Unit> Dispose { get; }

    public FlatRotationDecisionStore(
        FSharpFunc<string, FSharpFunc<string, FSharpOption<FlatRotationDecisionRecord>>> get,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FlatRotationDecisionRecord>>> put,
        FSharpFunc<string, FSharpFunc<string, bool>> clear,
        FSharpFunc<Unit, Unit> dispose)
    {
        Get = get;
        Put = put;
        Clear = clear;
        Dispose = dispose;
    }
}

/// <summary>
/// Immutable; the constructor stores the artifact ids, the inverse mapping, the spec and the fit
/// key without validating any of them.
/// </summary>
[Serializable]
public sealed class CornerSpriteRequest
{
    public string ReferenceArtifactId { get; }
    public string ArtifactId { get; }
    public InverseMapping Mapping { get; }
    public CalibrationSpec Spec { get; }
    public string FitKey { get; }

    public CornerSpriteRequest(
        string referenceArtifactId,
        string artifactId,
        InverseMapping mapping,
        CalibrationSpec spec,
        string fitKey)
    {
        ReferenceArtifactId = referenceArtifactId;
        ArtifactId = artifactId;
        Mapping = mapping;
        Spec = spec;
        FitKey = fitKey;
    }
}

/// <summary>
/// Holds the same fields as CornerSpriteRequest plus Level, X and Y. These are stored unchecked, so
/// negative or out-of-range values pass through to whatever handles the request.
/// </summary>
[Serializable]
public sealed class AlignedTileRequest
{
    public string ReferenceArtifactId { get; }
    public string ArtifactId { get; }
    public int Level { get; }
    public int X { get; }
    public int Y { get; }
    public InverseMapping Mapping { get; }
    public CalibrationSpec Spec { get; }
    public string FitKey { get; }

    public AlignedTileRequest(
        string referenceArtifactId,
        string artifactId,
        int level,
        int x,
        int y,
        InverseMapping mapping,
        CalibrationSpec spec,
        string fitKey)
    {
        ReferenceArtifactId = referenceArtifactId;
        ArtifactId = artifactId;
        Level = level;
        X = x;
        Y = y;
        Mapping = mapping;
        Spec = spec;
        FitKey = fitKey;
    }
}
