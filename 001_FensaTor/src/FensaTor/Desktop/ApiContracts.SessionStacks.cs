/*
 * Defines two mutable record-style data carriers nested in ApiContracts: a session stack row with
 * 27 fields covering identity, status, timing, tile progress, camera settings and artifact links,
 * and a preferences snapshot holding a flag and a string dictionary. Each type keeps its data in
 * internal fields exposed through get/set properties, and offers both an all-arguments constructor
 * and an empty one, so it can be built directly or filled in afterwards by a serializer. Equality
 * and hashing follow F# structural rules through the FSharp.Core LanguagePrimitives helpers. The
 * session stack hands part of its field comparison and all of its hashing to ApiContracts helper
 * methods. ToString for both renders the whole record with F# %+A formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    /// <summary>
    /// One session stack row. Each of the 27 fields has a matching property and constructor
    /// parameter in the same order. Two instances with different stack ids never compare equal.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SessionStackDto : IEquatable<SessionStackDto>, IStructuralEquatable
    {
        /// <summary>
        /// Identity key: both typed Equals overloads compare it first with ordinal string equality,
        /// so rows with different ids are unequal before any other field is read.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string stackId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string status;

        /// <summary>
        /// Non-nullable, so an instance built by the empty constructor holds DateTime.MinValue
        /// here. DateTime.Equals compares ticks only and ignores Kind, so equal ticks with
        /// different Kind still count as equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DateTime createdUtc;

        /// <summary>
        /// Nullable. Equality treats two nulls as equal, and a null against a value as unequal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DateTime? completedUtc;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string errorMessage;

        /// <summary>
        /// Can stay null while completedTiles beside it is a plain int that starts at 0, so a
        /// progress ratio of the two cannot be formed until totalTiles has a value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? totalTiles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int completedTiles;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string equipmentGroupId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string equipmentGroupName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string resultArtifactId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string subtype;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string filter;

        /// <summary>
        /// Gain and offset are nullable doubles and stay null unless a value is supplied.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double? gain;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double? offset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string readoutMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? nativeWidth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? nativeHeight;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? xBinning;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int? yBinning;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool? isRejected;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool? tileWarmL4;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool? thumbnailReady;

        /// <summary>
        /// sourceCount and warmedSources are plain ints with no range check anywhere in this type;
        /// both start at 0 under the empty constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int sourceCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int warmedSources;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string biasSubtractionArtifactId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string biasSubtractionDisplayName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string skyBatch;

        /// <summary>
        /// The CompilationMapping index marks this as field 0 of the record. The indexes 0 to 26 on
        /// the properties follow the constructor's parameter order, so reordering fields means
        /// updating both together.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string StackId
        {
            [DebuggerNonUserCode]
            get
            {
                return stackId;
            }

            [DebuggerNonUserCode]
            set
            {
                stackId = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Status
        {
            [DebuggerNonUserCode]
            get
            {
                return status;
            }

            [DebuggerNonUserCode]
            set
            {
                status = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public DateTime CreatedUtc
        {
            [DebuggerNonUserCode]
            get
            {
                return createdUtc;
            }

            [DebuggerNonUserCode]
            set
            {
                createdUtc = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public DateTime? CompletedUtc
        {
            [DebuggerNonUserCode]
            get
            {
                return completedUtc;
            }

            [DebuggerNonUserCode]
            set
            {
                completedUtc = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string ErrorMessage
        {
            [DebuggerNonUserCode]
            get
            {
                return errorMessage;
            }

            [DebuggerNonUserCode]
            set
            {
                errorMessage = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int? TotalTiles
        {
            [DebuggerNonUserCode]
            get
            {
                return totalTiles;
            }

            [DebuggerNonUserCode]
            set
            {
                totalTiles = value;
            }
        }

        /// <summary>
        /// Index 6. It is the only tile count that is never null, and Equals compares it with plain
        /// integer equality.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int CompletedTiles
        {
            [DebuggerNonUserCode]
            get
            {
                return completedTiles;
            }

            [DebuggerNonUserCode]
            set
            {
                completedTiles = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string EquipmentGroupId
        {
            [DebuggerNonUserCode]
            get
            {
                return equipmentGroupId;
            }

            [DebuggerNonUserCode]
            set
            {
                equipmentGroupId = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public string EquipmentGroupName
        {
            [DebuggerNonUserCode]
            get
            {
                return equipmentGroupName;
            }

            [DebuggerNonUserCode]
            set
            {
                equipmentGroupName = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public string ResultArtifactId
        {
            [DebuggerNonUserCode]
            get
            {
                return resultArtifactId;
            }

            [DebuggerNonUserCode]
            set
            {
                resultArtifactId = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public string Subtype
        {
            [DebuggerNonUserCode]
            get
            {
                return subtype;
            }

            [DebuggerNonUserCode]
            set
            {
                subtype = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public string Filter
        {
            [DebuggerNonUserCode]
            get
            {
                return filter;
            }

            [DebuggerNonUserCode]
            set
            {
                filter = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public double? Gain
        {
            [DebuggerNonUserCode]
            get
            {
                return gain;
            }

            [DebuggerNonUserCode]
            set
            {
                gain = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public double? Offset
        {
            [DebuggerNonUserCode]
            get
            {
                return offset;
            }

            [DebuggerNonUserCode]
            set
            {
                offset = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public string ReadoutMode
        {
            [DebuggerNonUserCode]
            get
            {
                return readoutMode;
            }

            [DebuggerNonUserCode]
            set
            {
                readoutMode = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public int? NativeWidth
        {
            [DebuggerNonUserCode]
            get
            {
                return nativeWidth;
            }

            [DebuggerNonUserCode]
            set
            {
                nativeWidth = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public int? NativeHeight
        {
            [DebuggerNonUserCode]
            get
            {
                return nativeHeight;
            }

            [DebuggerNonUserCode]
            set
            {
                nativeHeight = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public int? XBinning
        {
            [DebuggerNonUserCode]
            get
            {
                return xBinning;
            }

            [DebuggerNonUserCode]
            set
            {
                xBinning = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public int? YBinning
        {
            [DebuggerNonUserCode]
            get
            {
                return yBinning;
            }

            [DebuggerNonUserCode]
            set
            {
                yBinning = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public bool? IsRejected
        {
            [DebuggerNonUserCode]
            get
            {
                return isRejected;
            }

            [DebuggerNonUserCode]
            set
            {
                isRejected = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public bool? TileWarmL4
        {
            [DebuggerNonUserCode]
            get
            {
                return tileWarmL4;
            }

            [DebuggerNonUserCode]
            set
            {
                tileWarmL4 = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 21)]
        public bool? ThumbnailReady
        {
            [DebuggerNonUserCode]
            get
            {
                return thumbnailReady;
            }

            [DebuggerNonUserCode]
            set
            {
                thumbnailReady = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 22)]
        public int SourceCount
        {
            [DebuggerNonUserCode]
            get
            {
                return sourceCount;
            }

            [DebuggerNonUserCode]
            set
            {
                sourceCount = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 23)]
        public int WarmedSources
        {
            [DebuggerNonUserCode]
            get
            {
                return warmedSources;
            }

            [DebuggerNonUserCode]
            set
            {
                warmedSources = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 24)]
        public string BiasSubtractionArtifactId
        {
            [DebuggerNonUserCode]
            get
            {
                return biasSubtractionArtifactId;
            }

            [DebuggerNonUserCode]
            set
            {
                biasSubtractionArtifactId = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 25)]
        public string BiasSubtractionDisplayName
        {
            [DebuggerNonUserCode]
            get
            {
                return biasSubtractionDisplayName;
            }

            [DebuggerNonUserCode]
            set
            {
                biasSubtractionDisplayName = value;
            }
        }

        /// <summary>
        /// Index 26, the last field. A new field needs the next index, a constructor parameter and
        /// an assignment in the constructor.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 26)]
        public string SkyBatch
        {
            [DebuggerNonUserCode]
            get
            {
                return skyBatch;
            }

            [DebuggerNonUserCode]
            set
            {
                skyBatch = value;
            }
        }

        /// <summary>
        /// Assigns each argument to its field with no checks, so null strings and negative counts
        /// pass straight through. DynamicDependency keeps the type's fields and properties from
        /// being trimmed away, which reflection-based serialization relies on.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SessionStackDto))]
        public SessionStackDto(string stackId, string status, DateTime createdUtc, DateTime? completedUtc, string errorMessage, int? totalTiles, int completedTiles, string equipmentGroupId, string equipmentGroupName, string resultArtifactId, string subtype, string filter, double? gain, double? offset, string readoutMode, int? nativeWidth, int? nativeHeight, int? xBinning, int? yBinning, bool? isRejected, bool? tileWarmL4, bool? thumbnailReady, int sourceCount, int warmedSources, string biasSubtractionArtifactId, string biasSubtractionDisplayName, string skyBatch)
        {
            this.stackId = stackId;
            this.status = status;
            this.createdUtc = createdUtc;
            this.completedUtc = completedUtc;
            this.errorMessage = errorMessage;
            this.totalTiles = totalTiles;
            this.completedTiles = completedTiles;
            this.equipmentGroupId = equipmentGroupId;
            this.equipmentGroupName = equipmentGroupName;
            this.resultArtifactId = resultArtifactId;
            this.subtype = subtype;
            this.filter = filter;
            this.gain = gain;
            this.offset = offset;
            this.readoutMode = readoutMode;
            this.nativeWidth = nativeWidth;
            this.nativeHeight = nativeHeight;
            this.xBinning = xBinning;
            this.yBinning = yBinning;
            this.isRejected = isRejected;
            this.tileWarmL4 = tileWarmL4;
            this.thumbnailReady = thumbnailReady;
            this.sourceCount = sourceCount;
            this.warmedSources = warmedSources;
            this.biasSubtractionArtifactId = biasSubtractionArtifactId;
            this.biasSubtractionDisplayName = biasSubtractionDisplayName;
            this.skyBatch = skyBatch;
        }

        /// <summary>
        /// Leaves every field at its default: null for strings and nullables, 0 for the int counts,
        /// DateTime.MinValue for createdUtc. Used by serializers that set properties afterwards.
        /// </summary>
        public SessionStackDto()
        {
        }

        /// <summary>
        /// Builds the text with F# structured %+A formatting of the whole record, rather than
        /// listing fields by hand.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SessionStackDto, string>, Unit, string, string, SessionStackDto>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hashing is done by ApiContracts.GetSessionStackHashCode with the supplied comparer. The
        /// 0 branch is reached only when the method runs with a null receiver.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return ApiContracts.GetSessionStackHashCode(comp, this, null);
            }

            return 0;
        }

        /// <summary>
        /// Passes F#'s generic equality comparer, so this result matches the comparer-based
        /// overload when that overload is given the same comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks stackId first and only then calls EqualsSessionStackPrimary with the comparer, so
        /// differing ids return false at once. This overload checks only the id itself before
        /// handing off, whereas Equals(SessionStackDto) checks eight fields before its own
        /// hand-off.
        /// </summary>
        public bool Equals(SessionStackDto obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(stackId, obj.stackId))
                    {
                        return ApiContracts.EqualsSessionStackPrimary(this, obj, comp, null);
                    }

                    return false;
                }

                return false;
            }

            // Reached only with a null receiver: the result is equal only when the other side is
            // null as well.
            return (obj != null) ? false : true;
        }

        /// <summary>
        /// Any object that is not a SessionStackDto, including null, is unequal. Otherwise the call
        /// defers to the typed overload with the same comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SessionStackDto obj2 = this;
            return (obj is SessionStackDto obj3) ? obj2.Equals(obj3, comp) : false;
        }

        /// <summary>
        /// Walks the fields in declaration order, from stackId through equipmentGroupId, and
        /// returns false at the first mismatch. It then passes the remaining fields to
        /// EqualsSessionStackSecondary, which takes no comparer. Example: two rows with the same id
        /// and status but createdUtc one tick apart stop at the DateTime check and return false.
        /// </summary>
        public bool Equals(SessionStackDto obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(stackId, obj.stackId))
                    {
                        if (string.Equals(status, obj.status))
                        {
                            if (DateTime.Equals(createdUtc, obj.createdUtc))
                            {
                                // Nullable values go through F# equality, so two nulls match and a
                                // null never matches a value.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(completedUtc, obj.completedUtc))
                                {
                                    if (string.Equals(errorMessage, obj.errorMessage))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(totalTiles, obj.totalTiles))
                                        {
                                            // completedTiles is non-nullable, so a plain integer
                                            // comparison is enough here.
                                            if (completedTiles == obj.completedTiles)
                                            {
                                                if (string.Equals(equipmentGroupId, obj.equipmentGroupId))
                                                {
                                                    return ApiContracts.EqualsSessionStackSecondary(this, obj, null);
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

            return (obj != null) ? false : true;
        }

        /// <summary>
        /// Routes through the typed Equals, so object-based and IEquatable callers get the same
        /// answer. Null and other types give false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return (obj is SessionStackDto obj2) ? Equals(obj2) : false;
        }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class PrefsSnapshotDto : IEquatable<PrefsSnapshotDto>, IStructuralEquatable
    {
        /// <summary>
        /// Backs the property named Imported; the constructor's imported argument is stored here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isEnabled;

        /// <summary>
        /// Backs Values. The constructor stores the caller's dictionary reference, so later changes
        /// to that dictionary show through this snapshot, its equality and its hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Dictionary<string, string> entries;

        /// <summary>
        /// Field index 0 of this record; Values is index 1, matching the constructor's parameter
        /// order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public bool Imported
        {
            [DebuggerNonUserCode]
            get
            {
                return isEnabled;
            }

            [DebuggerNonUserCode]
            set
            {
                isEnabled = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public Dictionary<string, string> Values
        {
            [DebuggerNonUserCode]
            get
            {
                return entries;
            }

            [DebuggerNonUserCode]
            set
            {
                entries = value;
            }
        }

        /// <summary>
        /// Stores both arguments as given. A null dictionary is accepted and kept.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PrefsSnapshotDto))]
        public PrefsSnapshotDto(bool imported, Dictionary<string, string> values)
        {
            isEnabled = imported;
            entries = values;
        }

        /// <summary>
        /// Leaves the flag false and the dictionary null, for serializers that fill the properties
        /// afterwards.
        /// </summary>
        public PrefsSnapshotDto()
        {
        }

        /// <summary>
        /// Same F# %+A structured formatting as the session stack, applied to this record.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PrefsSnapshotDto, string>, Unit, string, string, PrefsSnapshotDto>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Mixes in the dictionary hash first and the flag second. Each step computes the fixed
        /// constant -1640531527 plus the value plus (num &lt;&lt; 6) plus (num &gt;&gt; 2).
        /// Example: num starts at 0 and the dictionary hashes to h, so num becomes -1640531527 + h.
        /// The result is then -1640531527 + (1 or 0) + (num &lt;&lt; 6) + (num &gt;&gt; 2), so
        /// flipping Imported changes the hash by exactly 1. A null dictionary hashes as 0 under F#
        /// generic hashing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entries) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((isEnabled ? 1 : 0) + ((num << 6) + (num >> 2)));
            }

            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, keeping this hash in step with the comparer-based
        /// overload.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the flag first and stops on a mismatch. Only when the flags agree does it
        /// compare the two dictionaries through F# generic equality with the supplied comparer.
        /// </summary>
        public bool Equals(PrefsSnapshotDto obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (isEnabled == obj.isEnabled)
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, entries, obj.entries);
                    }

                    return false;
                }

                return false;
            }

            // Null receiver case: the result is equal only when the other snapshot is also null.
            return (obj != null) ? false : true;
        }

        /// <summary>
        /// Non-PrefsSnapshotDto arguments, null included, give false. Otherwise the call defers to
        /// the typed comparer overload.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            PrefsSnapshotDto obj2 = this;
            return (obj is PrefsSnapshotDto obj3) ? obj2.Equals(obj3, comp) : false;
        }
    }
}
