/*
 * Gives the artifact listing contracts value semantics. ArtifactItem holds one stored file with
 * its classification state and optional size and format numbers, and ArtifactsPage wraps an array
 * of these items with three paging integers. Both are mutable records: a parameterless constructor
 * and setters let a serializer fill them, while the full constructors set every field in one call.
 * Equality and hashing go by content, and each Equals walks the fields in a fixed order and
 * returns false at the first mismatch. The three session-stack helpers chain the same way:
 * Secondary hands off to Tertiary, and Primary ends in AreSessionStackCoreFieldsEqual.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    /// <summary>
    /// Compares the status, timestamps, error text, tile counts, equipment group and result
    /// artifact of two session stacks in that order and stops at the first field that differs. Only
    /// when all nine match does it hand the rest to AreSessionStackCoreFieldsEqual, passing along
    /// the same comparer. The unit parameter is not read in the body.
    /// </summary>
    internal static bool EqualsSessionStackPrimary(SessionStackDto @this, SessionStackDto obj, IEqualityComparer comp, Unit unitVar)
    {
        // The static string.Equals is ordinal and accepts nulls, so two null statuses match, while
        // a null status and an empty one do not.
        if (string.Equals(@this.status, obj.status))
        {
            // DateTime equality compares ticks only, so two values with the same ticks but a
            // different Kind still count as equal here.
            if (global::System.DateTime.Equals(@this.createdUtc, obj.createdUtc))
            {
                // The nullable completion time goes through the caller's comparer. Two nulls
                // match, and null never matches a set time, so a finished stack never equals an
                // unfinished one.
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime?>(comp, @this.completedUtc, obj.completedUtc))
                {
                    if (string.Equals(@this.errorMessage, obj.errorMessage))
                    {
                        // totalTiles may be null and so uses the comparer. completedTiles on the
                        // next line is a plain int, so a direct == is enough.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<int?>(comp, @this.totalTiles, obj.totalTiles))
                        {
                            if (@this.completedTiles == obj.completedTiles)
                            {
                                if (string.Equals(@this.equipmentGroupId, obj.equipmentGroupId))
                                {
                                    if (string.Equals(@this.equipmentGroupName, obj.equipmentGroupName))
                                    {
                                        if (string.Equals(@this.resultArtifactId, obj.resultArtifactId))
                                        {
                                            // This point is reached only after nine fields match.
                                            // The null fills the unit slot of the helper.
                                            return AreSessionStackCoreFieldsEqual(@this, obj, comp, null);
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
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Compares the binning, the three flags, the two source counts, the bias-subtraction pair and
    /// skyBatch. It uses equivalence-relation equality with no comparer. It is the last link of the
    /// chain that Secondary starts, so its result becomes Secondary's result.
    /// </summary>
    internal static bool EqualsSessionStackTertiary(SessionStackDto @this, SessionStackDto obj, Unit unitVar)
    {
        // For nullable ints, two nulls are equal and a null never equals a value. For example,
        // xBinning 2 against 2 passes, but 2 against null returns false.
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int?>(@this.xBinning, obj.xBinning))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int?>(@this.yBinning, obj.yBinning))
            {
                // The nullable flags have three states, so an unset isRejected (null) does not
                // match an explicit false.
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<bool?>(@this.isRejected, obj.isRejected))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<bool?>(@this.tileWarmL4, obj.tileWarmL4))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<bool?>(@this.thumbnailReady, obj.thumbnailReady))
                        {
                            // sourceCount and warmedSources are plain ints, so they need no null
                            // handling.
                            if (@this.sourceCount == obj.sourceCount)
                            {
                                if (@this.warmedSources == obj.warmedSources)
                                {
                                    if (string.Equals(@this.biasSubtractionArtifactId, obj.biasSubtractionArtifactId))
                                    {
                                        if (string.Equals(@this.biasSubtractionDisplayName, obj.biasSubtractionDisplayName))
                                        {
                                            // This is the final comparison, and its result is the
                                            // result of the whole chain.
                                            return string.Equals(@this.skyBatch, obj.skyBatch);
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
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Compares the group name, result artifact, subtype, filter, gain, offset, readout mode and
    /// native size in that order. If all of them match, it hands off to the Tertiary comparison.
    /// Any mismatch returns false before the later fields are read.
    /// </summary>
    internal static bool EqualsSessionStackSecondary(SessionStackDto @this, SessionStackDto obj, Unit unitVar)
    {
        if (string.Equals(@this.equipmentGroupName, obj.equipmentGroupName))
        {
            if (string.Equals(@this.resultArtifactId, obj.resultArtifactId))
            {
                if (string.Equals(@this.subtype, obj.subtype))
                {
                    if (string.Equals(@this.filter, obj.filter))
                    {
                        // gain and offset are nullable doubles compared with equivalence-relation
                        // equality, which treats NaN as equal to NaN. A stack whose gain is NaN
                        // therefore still equals itself, and hashed collections can find it.
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double?>(@this.gain, obj.gain))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double?>(@this.offset, obj.offset))
                            {
                                if (string.Equals(@this.readoutMode, obj.readoutMode))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int?>(@this.nativeWidth, obj.nativeWidth))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int?>(@this.nativeHeight, obj.nativeHeight))
                                        {
                                            // Reached only after nine fields match. The null fills
                                            // the unit slot.
                                            return EqualsSessionStackTertiary(@this, obj, null);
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
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Holds one listed artifact: its id, original file name, upload time, classification status
    /// and message, and optional tile size, native size, sample format and channel count.
    /// CLIMutable adds the setters and the empty constructor used for deserialization. Equality and
    /// hashing are by value and are carried out by the ApiContracts helpers.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ArtifactItem : IEquatable<ArtifactItem>, IStructuralEquatable
    {
        /// <summary>
        /// Each backing field is hidden from the debugger, so a debug view shows only the
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string artifactId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string originalFileName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DateTime uploadedUtc;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string classificationStatus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string classificationFriendlyError;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? tileL0Width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? tileL0Height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? nativeWidth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? nativeHeight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string sampleFormat;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? channelCount;
        /// <summary>
        /// The mapping index gives each property's position, 0 to 10, in the same order as the full
        /// constructor's parameters.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string ArtifactId
        {
            [DebuggerNonUserCode]
            get
            {
                return this.artifactId;
            }
            [DebuggerNonUserCode]
            set
            {
                this.artifactId = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string OriginalFileName
        {
            [DebuggerNonUserCode]
            get
            {
                return this.originalFileName;
            }
            [DebuggerNonUserCode]
            set
            {
                this.originalFileName = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public DateTime UploadedUtc
        {
            [DebuggerNonUserCode]
            get
            {
                return this.uploadedUtc;
            }
            [DebuggerNonUserCode]
            set
            {
                this.uploadedUtc = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string ClassificationStatus
        {
            [DebuggerNonUserCode]
            get
            {
                return this.classificationStatus;
            }
            [DebuggerNonUserCode]
            set
            {
                this.classificationStatus = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string ClassificationFriendlyError
        {
            [DebuggerNonUserCode]
            get
            {
                return this.classificationFriendlyError;
            }
            [DebuggerNonUserCode]
            set
            {
                this.classificationFriendlyError = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int? TileL0Width
        {
            [DebuggerNonUserCode]
            get
            {
                return this.tileL0Width;
            }
            [DebuggerNonUserCode]
            set
            {
                this.tileL0Width = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int? TileL0Height
        {
            [DebuggerNonUserCode]
            get
            {
                return this.tileL0Height;
            }
            [DebuggerNonUserCode]
            set
            {
                this.tileL0Height = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int? NativeWidth
        {
            [DebuggerNonUserCode]
            get
            {
                return this.nativeWidth;
            }
            [DebuggerNonUserCode]
            set
            {
                this.nativeWidth = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public int? NativeHeight
        {
            [DebuggerNonUserCode]
            get
            {
                return this.nativeHeight;
            }
            [DebuggerNonUserCode]
            set
            {
                this.nativeHeight = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string SampleFormat
        {
            [DebuggerNonUserCode]
            get
            {
                return this.sampleFormat;
            }
            [DebuggerNonUserCode]
            set
            {
                this.sampleFormat = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public int? ChannelCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.channelCount;
            }
            [DebuggerNonUserCode]
            set
            {
                this.channelCount = value;
            }
        }

        /// <summary>
        /// DynamicDependency keeps every field and property of ArtifactItem when the app is
        /// trimmed, so reflection-based serializers can still reach them. The arguments are stored
        /// exactly as given, with no checks, and null strings and null numbers are allowed.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArtifactItem))]
        public ArtifactItem(string artifactId, string originalFileName, DateTime uploadedUtc, string classificationStatus, string classificationFriendlyError, int? tileL0Width, int? tileL0Height, int? nativeWidth, int? nativeHeight, string sampleFormat, int? channelCount)
        {
            this.artifactId = artifactId;
            this.originalFileName = originalFileName;
            this.uploadedUtc = uploadedUtc;
            this.classificationStatus = classificationStatus;
            this.classificationFriendlyError = classificationFriendlyError;
            this.tileL0Width = tileL0Width;
            this.tileL0Height = tileL0Height;
            this.nativeWidth = nativeWidth;
            this.nativeHeight = nativeHeight;
            this.sampleFormat = sampleFormat;
            this.channelCount = channelCount;
        }

        /// <summary>
        /// Leaves the strings and nullable numbers null and uploadedUtc at default(DateTime), so a
        /// serializer can fill the fields through the setters.
        /// </summary>
        public ArtifactItem()
        {
        }

        /// <summary>
        /// The "%+A" format prints the record with its field names, which makes the output readable
        /// in logs and debug views.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactItem, string>>(new PrintfFormat<FSharpFunc<ArtifactItem, string>, Unit, string, string, ArtifactItem>("%+A")).Invoke(this);
        }

        /// <summary>
        /// The comparer is passed through to ComputeArtifactItemHash, so the hash and the
        /// comparer-based Equals use the same notion of equality.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return ApiContracts.ComputeArtifactItemHash(comp, this, null);
            }
            return 0;
        }

        /// <summary>
        /// Without an explicit comparer, the generic equality comparer is used, which gives
        /// hash-based collections a content hash rather than a reference hash.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the id and the original file name here, then hands the remaining fields to
        /// AreArtifactItemFieldsEqualWithComparer with the same comparer. A null argument returns
        /// false.
        /// </summary>
        public bool Equals(ArtifactItem obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.artifactId, obj.artifactId))
                    {
                        if (string.Equals(this.originalFileName, obj.originalFileName))
                        {
                            return ApiContracts.AreArtifactItemFieldsEqualWithComparer(this, obj, comp, null);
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
        /// The as cast turns a null argument or a non-ArtifactItem into false rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ArtifactItem item = obj as ArtifactItem;
            if (item != null)
            {
                return Equals(item, comp);
            }
            return false;
        }

        /// <summary>
        /// This overload checks only artifactId itself before handing off to
        /// AreArtifactItemFieldsEqual. That helper takes no comparer, so its field equality does
        /// not depend on the caller.
        /// </summary>
        public bool Equals(ArtifactItem obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.artifactId, obj.artifactId))
                    {
                        return ApiContracts.AreArtifactItemFieldsEqual(this, obj, null);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Casts to ArtifactItem and defers to the typed Equals. Any other type, or null, gives
        /// false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            ArtifactItem item = obj as ArtifactItem;
            if (item != null)
            {
                return Equals(item);
            }
            return false;
        }
    }

    /// <summary>
    /// One page of results: the item array together with totalCount, pageNumber and pageSize as
    /// stored in the record. Two pages are equal only when their items match element by element and
    /// all three integers match.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ArtifactsPage : IEquatable<ArtifactsPage>, IStructuralEquatable
    {
        /// <summary>
        /// The array may be null. Generic equality treats two null arrays as equal and a null array
        /// as unequal to any array.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArtifactItem[] items;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int totalCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int pageNumber;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int pageSize;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public ArtifactItem[] Items
        {
            [DebuggerNonUserCode]
            get
            {
                return this.items;
            }
            [DebuggerNonUserCode]
            set
            {
                this.items = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int TotalCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.totalCount;
            }
            [DebuggerNonUserCode]
            set
            {
                this.totalCount = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int PageNumber
        {
            [DebuggerNonUserCode]
            get
            {
                return this.pageNumber;
            }
            [DebuggerNonUserCode]
            set
            {
                this.pageNumber = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int PageSize
        {
            [DebuggerNonUserCode]
            get
            {
                return this.pageSize;
            }
            [DebuggerNonUserCode]
            set
            {
                this.pageSize = value;
            }
        }

        /// <summary>
        /// The DynamicDependency keeps the fields and properties when the app is trimmed, so
        /// serializers can still set them. The constructor stores the array reference as given and
        /// does not copy it.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArtifactsPage))]
        public ArtifactsPage(ArtifactItem[] items, int totalCount, int pageNumber, int pageSize)
        {
            this.items = items;
            this.totalCount = totalCount;
            this.pageNumber = pageNumber;
            this.pageSize = pageSize;
        }

        /// <summary>
        /// Leaves items null and all three counts at 0 until a serializer or the setters fill them.
        /// </summary>
        public ArtifactsPage()
        {
        }

        /// <summary>
        /// Prints the page, with its nested items, using field names.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactsPage, string>>(new PrintfFormat<FSharpFunc<ArtifactsPage, string>, Unit, string, string, ArtifactsPage>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Starts from 0 and folds in pageSize, pageNumber, totalCount and then items. Each step
        /// adds -1640531527, the field value and two shifted copies of the running total. For
        /// example, pageSize 20 gives n = -1640531527 + 20 = -1640531507 after the first step.
        /// Because each step mixes in the shifted earlier total, the order matters: swapping
        /// pageNumber and pageSize changes the hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int n = 0;
                n = -1640531527 + (this.pageSize + ((n << 6) + (n >> 2)));
                n = -1640531527 + (this.pageNumber + ((n << 6) + (n >> 2)));
                n = -1640531527 + (this.totalCount + ((n << 6) + (n >> 2)));
                // The item array is hashed by its contents through the same comparer, so pages
                // holding equal items hash alike even when they are different array instances.
                n = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ArtifactItem[]>(comp, this.items) + ((n << 6) + (n >> 2)));
                return n;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the items element by element through the supplied comparer first, then
        /// totalCount, pageNumber and pageSize. It stops at the first field that differs.
        /// </summary>
        public bool Equals(ArtifactsPage obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Generic equality on arrays compares their lengths and elements, not their
                    // references. Two separately deserialized pages with the same items therefore
                    // pass this check.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ArtifactItem[]>(comp, this.items, obj.items))
                    {
                        if (this.totalCount == obj.totalCount)
                        {
                            if (this.pageNumber == obj.pageNumber)
                            {
                                return this.pageSize == obj.pageSize;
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
        /// A null argument, or one that is not an ArtifactsPage, returns false. Otherwise the call
        /// goes to the typed comparer overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ArtifactsPage page = obj as ArtifactsPage;
            if (page != null)
            {
                return Equals(page, comp);
            }
            return false;
        }

        /// <summary>
        /// Checks the same four fields in the same order as the comparer overload. It uses
        /// equivalence-relation equality on the item array instead of a supplied comparer.
        /// </summary>
        public bool Equals(ArtifactsPage obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ArtifactItem[]>(this.items, obj.items))
                    {
                        if (this.totalCount == obj.totalCount)
                        {
                            if (this.pageNumber == obj.pageNumber)
                            {
                                return this.pageSize == obj.pageSize;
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
        /// Casts to ArtifactsPage and defers to the typed Equals. A null argument or any other type
        /// gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            ArtifactsPage page = obj as ArtifactsPage;
            if (page != null)
            {
                return Equals(page);
            }
            return false;
        }
    }
}
