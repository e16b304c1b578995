/*
 * Defines the mutable request, status and preflight records the desktop app exchanges for
 * stacking, each with F#-record-style structural equality, hashing and, for some, ordering. Plain
 * Equals(object) type-tests and then calls the typed IEquatable overload. The IStructuralEquatable
 * overloads do the same but pass a caller-supplied comparer down to arrays and nested records. The
 * parameterless GetHashCode routes through the comparer-based one with
 * LanguagePrimitives.GenericEqualityComparer, so equal records hash alike. Every field has a
 * public setter, so changing a record after it is used as a dictionary or set key changes its hash
 * and can strand the entry.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts {

public sealed partial class CreateStackApiRequest : IEquatable<ApiContracts.CreateStackApiRequest>, IStructuralEquatable
{
    /// <summary>
    /// This is the comparer-free IEquatable path. The nested records go through object.Equals, so
    /// each uses its own Equals override rather than a reference check.
    /// </summary>
    public bool Equals(ApiContracts.CreateStackApiRequest obj)
    {
        // Members are checked in a fixed order and the first mismatch returns false. The id arrays
        // must hold the same ids in the same order, so a reordered list is unequal. Strings
        // compare ordinally and case-sensitively, and two nulls count as equal, for the nested
        // requests too, which the parameterless constructor leaves null.
        if (this != null) { if (obj != null) { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.artifactIds, obj.artifactIds)) { if (object.Equals(this.groupSpec, obj.groupSpec)) { if (string.Equals(this.biasSubtractionArtifactId, obj.biasSubtractionArtifactId)) { if (string.Equals(this.label, obj.label)) { if (object.Equals(this.normalization, obj.normalization)) { if (object.Equals(this.rejection, obj.rejection)) { return string.Equals(this.outputFormat, obj.outputFormat); } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return !(obj != null); }
    }

    /// <summary>
    /// Anything that is not a CreateStackApiRequest, including null, yields false without throwing.
    /// Otherwise the check continues in the typed comparer overload below.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        ApiContracts.CreateStackApiRequest other; if (obj is ApiContracts.CreateStackApiRequest candidate) { other = candidate; } else { other = null; }; ApiContracts.CreateStackApiRequest self = this; if (other != null) { return self.Equals(other, comp); } else { return false; }
    }

    /// <summary>
    /// This follows the same member order as the strict Equals, but the id array and the three
    /// nested records compare through comp. The three strings still compare with ordinal
    /// string.Equals, whatever comparer is passed.
    /// </summary>
    public bool Equals(ApiContracts.CreateStackApiRequest obj, IEqualityComparer comp)
    {
        if (this != null) { if (obj != null) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.artifactIds, obj.artifactIds)) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.groupSpec, obj.groupSpec)) { if (string.Equals(this.biasSubtractionArtifactId, obj.biasSubtractionArtifactId)) { if (string.Equals(this.label, obj.label)) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.normalization, obj.normalization)) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, this.rejection, obj.rejection)) { return string.Equals(this.outputFormat, obj.outputFormat); } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return !(obj != null); }
    }

    /// <summary>
    /// A null or foreign-typed argument returns false. Otherwise the strict comparer-free Equals
    /// decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        ApiContracts.CreateStackApiRequest other; if (obj is ApiContracts.CreateStackApiRequest candidate) { other = candidate; } else { other = null; }; if (other != null) { return this.Equals(other); } else { return false; }
    }
}

/// <summary>
/// Holds one progress report for a stacking job: identity, status and phase text, chunk counts,
/// warming source, result artifact, output path and error. CLIMutable supplies the parameterless
/// constructor and setters, so a deserializer can build it empty and fill properties one by one.
/// Any field may therefore arrive null. The type supports equality only, not ordering.
/// </summary>
[Serializable]
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LocalStackJobStatus : IEquatable<ApiContracts.LocalStackJobStatus>, IStructuralEquatable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string jobId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string status;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string phase;

    /// <summary>
    /// This is Nullable so a report without progress counts keeps null instead of a misleading 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Nullable<int> completedChunks;

    /// <summary>
    /// Before computing a fraction such as 3 of 12 chunks, check HasValue on both counts and guard
    /// against TotalChunks being 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Nullable<int> totalChunks;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string warmingSource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string resultArtifactId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string outputPath;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string error;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string JobId
    {
        [DebuggerNonUserCode] get { return this.jobId; }
        [DebuggerNonUserCode] set { this.jobId = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Status
    {
        [DebuggerNonUserCode] get { return this.status; }
        [DebuggerNonUserCode] set { this.status = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Phase
    {
        [DebuggerNonUserCode] get { return this.phase; }
        [DebuggerNonUserCode] set { this.phase = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public Nullable<int> CompletedChunks
    {
        [DebuggerNonUserCode] get { return this.completedChunks; }
        [DebuggerNonUserCode] set { this.completedChunks = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public Nullable<int> TotalChunks
    {
        [DebuggerNonUserCode] get { return this.totalChunks; }
        [DebuggerNonUserCode] set { this.totalChunks = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string WarmingSource
    {
        [DebuggerNonUserCode] get { return this.warmingSource; }
        [DebuggerNonUserCode] set { this.warmingSource = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string ResultArtifactId
    {
        [DebuggerNonUserCode] get { return this.resultArtifactId; }
        [DebuggerNonUserCode] set { this.resultArtifactId = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string OutputPath
    {
        [DebuggerNonUserCode] get { return this.outputPath; }
        [DebuggerNonUserCode] set { this.outputPath = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string Error
    {
        [DebuggerNonUserCode] get { return this.error; }
        [DebuggerNonUserCode] set { this.error = value; }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiContracts.LocalStackJobStatus))]
    public LocalStackJobStatus(string jobId, string status, string phase, Nullable<int> completedChunks, Nullable<int> totalChunks, string warmingSource, string resultArtifactId, string outputPath, string error)
    {
        this.jobId = jobId; this.status = status; this.phase = phase; this.completedChunks = completedChunks; this.totalChunks = totalChunks; this.warmingSource = warmingSource; this.resultArtifactId = resultArtifactId; this.outputPath = outputPath; this.error = error;
    }

    /// <summary>
    /// Leaves every field at its default: null strings and null chunk counts.
    /// </summary>
    public LocalStackJobStatus()
    {
    }

    public override string ToString()
    {
        // Formats through F# structured printing with the "%+A" specifier, not a hand-written
        // format. The text is for display, and nothing here parses it back.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiContracts.LocalStackJobStatus,string>>(new PrintfFormat<FSharpFunc<ApiContracts.LocalStackJobStatus,string>, Unit, string, string, ApiContracts.LocalStackJobStatus>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Hashing is done by ApiContracts.HashLocalStackJobStatus with the given comparer and a
        // null third argument. Keep that helper consistent with the equality helpers below, or
        // equal statuses could hash apart.
        if (this != null) { return ApiContracts.HashLocalStackJobStatus(comp, this, null); } else { return 0; }
    }

    public sealed override int GetHashCode()
    {
        // Passing GenericEqualityComparer makes the parameterless hash the same value the
        // structural path gives for the default comparer.
        return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ApiContracts.LocalStackJobStatus obj)
    {
        // Delegates the strict field-by-field check to
        // ApiContracts.EqualsLocalStackJobStatusStrict, with null as the last argument.
        if (this != null) { return ApiContracts.EqualsLocalStackJobStatusStrict(this, obj, null); } else { return !(obj != null); }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // A non-status or null argument gives false. Otherwise the comparer overload below
        // decides.
        ApiContracts.LocalStackJobStatus other; if (obj is ApiContracts.LocalStackJobStatus candidate) { other = candidate; } else { other = null; }; ApiContracts.LocalStackJobStatus self = this; if (other != null) { return self.Equals(other, comp); } else { return false; }
    }

    public bool Equals(ApiContracts.LocalStackJobStatus obj, IEqualityComparer comp)
    {
        // A null obj returns false here before the helper is called. That way
        // ApiContracts.EqualsLocalStackJobStatusWithComparer only ever sees two non-null records.
        if (this != null) { if (obj != null) { return ApiContracts.EqualsLocalStackJobStatusWithComparer(this, obj, comp, null); } else { return false; } } else { return !(obj != null); }
    }

    public sealed override bool Equals(object obj)
    {
        // This goes through the IEquatable interface, so Equals(object) and the typed Equals
        // cannot drift apart.
        ApiContracts.LocalStackJobStatus other; if (obj is ApiContracts.LocalStackJobStatus candidate) { other = candidate; } else { other = null; }; if (other != null) { return ((IEquatable<ApiContracts.LocalStackJobStatus>)this).Equals(other); } else { return false; }
    }
}

/// <summary>
/// Asks for a preflight over a set of artifact ids with an optional bias-subtraction artifact.
/// Unlike the status record it is also ordered: first by the id array, then by the bias id.
/// </summary>
[Serializable]
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PreflightRequest : IEquatable<ApiContracts.PreflightRequest>, IStructuralEquatable, IComparable<ApiContracts.PreflightRequest>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string[] artifactIds;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string biasSubtractionArtifactId;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string[] ArtifactIds
    {
        [DebuggerNonUserCode] get { return this.artifactIds; }
        [DebuggerNonUserCode] set { this.artifactIds = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string BiasSubtractionArtifactId
    {
        [DebuggerNonUserCode] get { return this.biasSubtractionArtifactId; }
        [DebuggerNonUserCode] set { this.biasSubtractionArtifactId = value; }
    }

    /// <summary>
    /// The array reference is stored as given. Later edits to the caller's array therefore show
    /// through, and they change this record's hash and equality.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiContracts.PreflightRequest))]
    public PreflightRequest(string[] artifactIds, string biasSubtractionArtifactId)
    {
        this.artifactIds = artifactIds; this.biasSubtractionArtifactId = biasSubtractionArtifactId;
    }

    /// <summary>
    /// Leaves ArtifactIds and BiasSubtractionArtifactId null. The comparison and hash code below
    /// cope with those nulls.
    /// </summary>
    public PreflightRequest()
    {
    }

    public override string ToString()
    {
        // This uses the same "%+A" structured printing as the other records, so the text is for
        // display only.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiContracts.PreflightRequest,string>>(new PrintfFormat<FSharpFunc<ApiContracts.PreflightRequest,string>, Unit, string, string, ApiContracts.PreflightRequest>("%+A")).Invoke(this);
    }

    public int CompareTo(ApiContracts.PreflightRequest obj)
    {
        // Any non-zero result from comparing the arrays is returned unchanged. Only a tie falls
        // through to string.CompareOrdinal on the bias ids. Example: with equal id arrays, bias
        // "a" against "b" gives a negative value, so this request sorts first. CompareOrdinal puts
        // a null bias before any non-null one. A null obj returns 1, so non-null requests sort
        // after null.
        if (this != null) { if (obj != null) { int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this.artifactIds, obj.artifactIds); if (result < 0) { return result; } else { if (result > 0) { return result; } else { return string.CompareOrdinal(this.biasSubtractionArtifactId, obj.biasSubtractionArtifactId); } } } else { return 1; } } else { if (obj != null) { return -1; } else { return 0; } }
    }

    public int CompareTo(object obj)
    {
        // The direct cast throws InvalidCastException when obj is some other type. It does not
        // return a sentinel value.
        return ((IComparable<ApiContracts.PreflightRequest>)this).CompareTo((ApiContracts.PreflightRequest)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        // Here the caller's comparer orders the arrays, but the bias tie-break stays ordinal
        // regardless of comp. The cast on entry throws for foreign types, as in the one-argument
        // overload.
        ApiContracts.PreflightRequest other = (ApiContracts.PreflightRequest)obj; if (this != null) { if ((ApiContracts.PreflightRequest)obj != null) { int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.artifactIds, other.artifactIds); if (result < 0) { return result; } else { if (result > 0) { return result; } else { return string.CompareOrdinal(this.biasSubtractionArtifactId, other.biasSubtractionArtifactId); } } } else { return 1; } } else { if ((ApiContracts.PreflightRequest)obj != null) { return -1; } else { return 0; } }
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Folds the bias id first and the array second, each added to the constant plus the
        // shifted running value. Trace with a null bias: biasHash is 0, so num = -1640531527 + 0 +
        // (0 + 0) = -1640531527. The second step adds the array hash and (num << 6) + (num >> 2)
        // of that value. The bias part uses string.GetHashCode, which .NET randomizes per process,
        // so never persist these hashes.
        if (this != null) { int num = 0; int seed = -1640531527; string biasId = this.biasSubtractionArtifactId; int biasHash; if (biasId == null) { biasHash = 0; } else { biasHash = biasId.GetHashCode(); } num = (seed + biasHash + ((num <<  6) + (num >> 2))); num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this.artifactIds) + ((num <<  6) + (num >> 2)); return num; } else { return 0; }
    }

    public sealed override int GetHashCode()
    {
        // Uses the default generic comparer, so this hash agrees with the strict Equals below.
        return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ApiContracts.PreflightRequest obj)
    {
        // The arrays must match element by element and in order before the bias ids are compared
        // ordinally. A null obj gives false, and two null arrays count as equal.
        if (this != null) { if (obj != null) { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.artifactIds, obj.artifactIds)) { return string.Equals(this.biasSubtractionArtifactId, obj.biasSubtractionArtifactId); } else { return false; } } else { return false; } } else { return !(obj != null); }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // A foreign-typed or null argument returns false rather than throwing, unlike
        // CompareTo(object).
        ApiContracts.PreflightRequest other; if (obj is ApiContracts.PreflightRequest candidate) { other = candidate; } else { other = null; }; ApiContracts.PreflightRequest self = this; if (other != null) { return self.Equals(other, comp); } else { return false; }
    }

    public bool Equals(ApiContracts.PreflightRequest obj, IEqualityComparer comp)
    {
        // The comparer applies only to the arrays. The bias strings always use ordinal
        // string.Equals.
        if (this != null) { if (obj != null) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.artifactIds, obj.artifactIds)) { return string.Equals(this.biasSubtractionArtifactId, obj.biasSubtractionArtifactId); } else { return false; } } else { return false; } } else { return !(obj != null); }
    }

    public sealed override bool Equals(object obj)
    {
        // This goes through the IEquatable interface, so object equality and typed equality share
        // one definition.
        ApiContracts.PreflightRequest other; if (obj is ApiContracts.PreflightRequest candidate) { other = candidate; } else { other = null; }; if (other != null) { return ((IEquatable<ApiContracts.PreflightRequest>)this).Equals(other); } else { return false; }
    }
}

/// <summary>
/// Describes one geometry bucket found by preflight: frame width and height, optional X and Y
/// binning, and how many artifacts fall into it. It supports equality and hashing but no ordering.
/// </summary>
[Serializable]
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PreflightGeometryGroup : IEquatable<ApiContracts.PreflightGeometryGroup>, IStructuralEquatable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int height;

    /// <summary>
    /// A null binning is a distinct value. A group with XBinning null never equals one with
    /// XBinning 1, so they land in separate buckets.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Nullable<int> xBinning;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Nullable<int> yBinning;

    /// <summary>
    /// Count takes part in equality and hashing. Two buckets with the same geometry but different
    /// counts are unequal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int count;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int Width
    {
        [DebuggerNonUserCode] get { return this.width; }
        [DebuggerNonUserCode] set { this.width = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int Height
    {
        [DebuggerNonUserCode] get { return this.height; }
        [DebuggerNonUserCode] set { this.height = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public Nullable<int> XBinning
    {
        [DebuggerNonUserCode] get { return this.xBinning; }
        [DebuggerNonUserCode] set { this.xBinning = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public Nullable<int> YBinning
    {
        [DebuggerNonUserCode] get { return this.yBinning; }
        [DebuggerNonUserCode] set { this.yBinning = value; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int Count
    {
        [DebuggerNonUserCode] get { return this.count; }
        [DebuggerNonUserCode] set { this.count = value; }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiContracts.PreflightGeometryGroup))]
    public PreflightGeometryGroup(int width, int height, Nullable<int> xBinning, Nullable<int> yBinning, int count)
    {
        // The parameter order, width then height, matches the field indexes. Both are plain ints,
        // so swapping them compiles silently.
        this.width = width; this.height = height; this.xBinning = xBinning; this.yBinning = yBinning; this.count = count;
    }

    public PreflightGeometryGroup()
    {
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiContracts.PreflightGeometryGroup,string>>(new PrintfFormat<FSharpFunc<ApiContracts.PreflightGeometryGroup,string>, Unit, string, string, ApiContracts.PreflightGeometryGroup>("%+A")).Invoke(this);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Folds the fields in reverse order: count, yBinning, xBinning, height, then width. Each
        // step is -1640531527 + value + ((num << 6) + (num >> 2)). Trace from num = 0 with count
        // 0: the first step gives -1640531527, and each later step mixes in the shifted running
        // value. The nullable binnings hash through comp, so a null binning and a set one
        // contribute differently.
        if (this != null) { int num = 0; num = -1640531527 + this.count + ((num <<  6) + (num >> 2)); num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Nullable<int>>(comp, this.yBinning) + ((num <<  6) + (num >> 2)); num = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Nullable<int>>(comp, this.xBinning) + ((num <<  6) + (num >> 2)); num = -1640531527 + this.height + ((num <<  6) + (num >> 2)); num = -1640531527 + this.width + ((num <<  6) + (num >> 2)); return num; } else { return 0; }
    }

    public sealed override int GetHashCode()
    {
        return ((IStructuralEquatable)this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ApiContracts.PreflightGeometryGroup obj)
    {
        // Ints compare with ==. The nullable binnings compare so that two nulls are equal and null
        // against any value is unequal. The first mismatch returns false.
        if (this != null) { if (obj != null) { if (this.width == obj.width) { if (this.height == obj.height) { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Nullable<int>>(this.xBinning, obj.xBinning)) { if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Nullable<int>>(this.yBinning, obj.yBinning)) { return this.count == obj.count; } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return !(obj != null); }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        ApiContracts.PreflightGeometryGroup other; if (obj is ApiContracts.PreflightGeometryGroup candidate) { other = candidate; } else { other = null; }; ApiContracts.PreflightGeometryGroup self = this; if (other != null) { return self.Equals(other, comp); } else { return false; }
    }

    public bool Equals(ApiContracts.PreflightGeometryGroup obj, IEqualityComparer comp)
    {
        // The comparer is used only for the two nullable binnings. Width, height and count always
        // compare with ==.
        if (this != null) { if (obj != null) { if (this.width == obj.width) { if (this.height == obj.height) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Nullable<int>>(comp, this.xBinning, obj.xBinning)) { if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Nullable<int>>(comp, this.yBinning, obj.yBinning)) { return this.count == obj.count; } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return false; } } else { return !(obj != null); }
    }

    public sealed override bool Equals(object obj)
    {
        // Type-tests and then defers to the IEquatable overload. A null or foreign-typed argument
        // returns false.
        ApiContracts.PreflightGeometryGroup other; if (obj is ApiContracts.PreflightGeometryGroup candidate) { other = candidate; } else { other = null; }; if (other != null) { return ((IEquatable<ApiContracts.PreflightGeometryGroup>)this).Equals(other); } else { return false; }
    }
}

[Serializable]
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed partial class PreflightBiasSubtractionResult : IEquatable<ApiContracts.PreflightBiasSubtractionResult>, IStructuralEquatable, IComparable<ApiContracts.PreflightBiasSubtractionResult>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Id of the artifact produced by bias subtraction. The record's two flags say separately
    /// whether subtraction was applied and whether it was valid.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string outputArtifactId;

    /// <summary>
    /// Kept apart from isValid, so a result can record that subtraction ran without implying its
    /// outcome was valid.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool isApplied;

    /// <summary>
    /// Both flags default to false when the parameterless path creates the record.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool isValid;
}

}
