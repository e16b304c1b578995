/*
 * Defines value-equality data contracts for a calibration resolve operation: per-slot counts of
 * filled, reassigned and unresolved items, a response that groups bias, dark and flat summaries
 * with a list of unresolved entries, and a request for setting a target reference. Each record
 * keeps its data in internal fields behind public get/set properties, with both a parameterless
 * constructor and a full one that assigns through those properties. Equality walks the fields in
 * declaration order and stops at the first mismatch. Where hashing is written out here, it folds
 * the same fields in reverse order through a shift-and-add mix. The response's equality and hash
 * call into the nested slot summaries, so changes to one type's field set must be mirrored in the
 * other's members.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    public sealed partial class ResolveUnresolvedDto : IEquatable<ResolveUnresolvedDto>, IStructuralEquatable
    {
        /// <summary>
        /// Compares the four string fields with the static string.Equals, which is ordinal and
        /// treats two nulls as equal. Only when all four match does it hand the pair to
        /// ApiContracts.ResolveUnresolvedEqualsDefault for the final verdict; any earlier mismatch
        /// returns false without that call.
        /// </summary>
        public bool Equals(ResolveUnresolvedDto obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    if (string.Equals(frameId, obj.frameId))
                    {
                        if (string.Equals(equipmentGroupId, obj.equipmentGroupId))
                        {
                            if (string.Equals(filter, obj.filter))
                            {
                                if (string.Equals(detail, obj.detail))
                                {
                                    return ApiContracts.ResolveUnresolvedEqualsDefault(this, obj, null);
                                }
                            }
                        }
                    }
                }

                return false;
            }

            // Reached only when this reference is null; equality then holds just when the other
            // side is null too.
            return (object)obj == null;
        }

        /// <summary>
        /// The as cast turns any argument that is not a ResolveUnresolvedDto into null, so such
        /// arguments compare unequal to a live instance.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as ResolveUnresolvedDto);
        }
    }

    /// <summary>
    /// Holds three counters for one calibration slot; the parameterless constructor and setters let
    /// serializers populate it, while equality and ordering work by value.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ResolveSlotSummaryDto : IEquatable<ResolveSlotSummaryDto>, IComparable<ResolveSlotSummaryDto>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields stay internal; every equality, ordering and hashing member below reads
        /// them through the properties.
        /// </summary>
        internal int filled;
        internal int reassigned;
        internal int unresolved;

        public int Filled { get => filled; set => filled = value; }
        public int Reassigned { get => reassigned; set => reassigned = value; }
        public int Unresolved { get => unresolved; set => unresolved = value; }

        /// <summary>
        /// Keeps this type's fields and properties from being trimmed away, so reflection-based
        /// consumers such as the %+A formatter in ToString still find them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ResolveSlotSummaryDto))]
        public ResolveSlotSummaryDto(int filled, int reassigned, int unresolved)
        {
            Filled = filled;
            Reassigned = reassigned;
            Unresolved = unresolved;
        }

        public ResolveSlotSummaryDto() { }

        public override string ToString()
        {
            // The %+A format renders the record with F# structured formatting, listing each field
            // name with its value; the format object is rebuilt on every call.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ResolveSlotSummaryDto, string>>(new PrintfFormat<FSharpFunc<ResolveSlotSummaryDto, string>, Unit, string, string, ResolveSlotSummaryDto>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders lexicographically: Filled first, then Reassigned, then Unresolved. Example:
        /// (3,1,0) against (3,2,0) ties on Filled, then Reassigned gives 0 - 1 = -1, so -1 is
        /// returned without looking at Unresolved.
        /// </summary>
        public int CompareTo(ResolveSlotSummaryDto obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    int result;
                    // Subtracting two 0/1 flags yields only -1, 0 or 1, and unlike subtracting the
                    // counts themselves it cannot overflow near the ends of the int range.
                    result = ((((Filled > obj.Filled) ? 1 : 0) - ((Filled < obj.Filled) ? 1 : 0)));
                    if (result < 0) return result;
                    if (result > 0) return result;
                    result = ((((Reassigned > obj.Reassigned) ? 1 : 0) - ((Reassigned < obj.Reassigned) ? 1 : 0)));
                    if (result < 0) return result;
                    if (result > 0) return result;
                    result = ((((Unresolved > obj.Unresolved) ? 1 : 0) - ((Unresolved < obj.Unresolved) ? 1 : 0)));
                    return result;
                }

                // A non-null instance sorts after null.
                return 1;
            }

            // Null sorts before any instance, and two nulls compare as equal.
            if ((object)obj != null) return -1;

            return 0;
        }

        public int CompareTo(object obj)
        {
            // Direct cast: a null argument reaches the null branch and yields 1, while an object
            // of another type throws InvalidCastException.
            return CompareTo((ResolveSlotSummaryDto)obj);
        }

        /// <summary>
        /// Same ordering as the typed CompareTo; the comparer argument is never consulted because
        /// every field is an int.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            var tmp = (ResolveSlotSummaryDto)obj;
            if ((object)this != null)
            {
                if ((object)(ResolveSlotSummaryDto)obj != null)
                {
                    int diff;
                    int diff0;
                    diff0 = ((((Filled > tmp.Filled) ? 1 : 0) - ((Filled < tmp.Filled) ? 1 : 0)));
                    if (diff0 < 0) return diff0;
                    if (diff0 > 0) return diff0;
                    diff = ((((Reassigned > tmp.Reassigned) ? 1 : 0) - ((Reassigned < tmp.Reassigned) ? 1 : 0)));
                    if (diff < 0) return diff;
                    if (diff > 0) return diff;
                    diff = ((((Unresolved > tmp.Unresolved) ? 1 : 0) - ((Unresolved < tmp.Unresolved) ? 1 : 0)));
                    return diff;
                }

                return 1;
            }

            if ((object)(ResolveSlotSummaryDto)obj != null) return -1;

            return 0;
        }

        /// <summary>
        /// Folds Unresolved, then Reassigned, then Filled into num; each step adds the field and a
        /// fixed constant to the running value shifted left by 6 plus the running value shifted
        /// right by 2. With Unresolved at zero, the first step gives -1640531527, which then feeds
        /// the next two steps. The comparer is unused.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                int num;
                num = 0;
                num = -1640531527 + (Unresolved + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Reassigned + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Filled + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Routes through F#'s generic equality comparer so the plain hash matches the structural
        /// overload.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the fields in the same order as CompareTo, so for non-null values this returns
        /// true exactly when CompareTo returns 0; the comparer is not used.
        /// </summary>
        public bool Equals(ResolveSlotSummaryDto obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    if (Filled == obj.Filled)
                    {
                        if (Reassigned == obj.Reassigned)
                        {
                            return Unresolved == obj.Unresolved;
                        }
                    }
                }

                return false;
            }

            return (object)obj == null;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var that = this;
            var tmp = obj as ResolveSlotSummaryDto;
            // Anything that is not a ResolveSlotSummaryDto, including null, is unequal.
            if (tmp != null) return that.Equals(tmp, comp);

            return false;
        }

        /// <summary>
        /// Same field-by-field logic as the comparer overload; both overloads must change together
        /// to keep hashing and ordering consistent.
        /// </summary>
        public bool Equals(ResolveSlotSummaryDto obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    if (Filled == obj.Filled)
                    {
                        if (Reassigned == obj.Reassigned)
                        {
                            return Unresolved == obj.Unresolved;
                        }
                    }
                }

                return false;
            }

            return (object)obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as ResolveSlotSummaryDto);
        }
    }

    /// <summary>
    /// Result of a calibration resolve pass: evaluation counts, one slot summary each for bias,
    /// dark and flat, the unresolved entries and a finalized-frame count.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ResolveCalibrationResponseDto : IEquatable<ResolveCalibrationResponseDto>, IStructuralEquatable
    {
        internal int evaluated;
        internal int framesEvaluated;
        internal ResolveSlotSummaryDto bias;
        internal ResolveSlotSummaryDto dark;
        internal ResolveSlotSummaryDto flat;
        /// <summary>
        /// Array field; equality and hashing look at its contents rather than its reference.
        /// </summary>
        internal ResolveUnresolvedDto[] unresolved;
        internal int finalizedFrames;

        public int Evaluated { get => evaluated; set => evaluated = value; }
        public int FramesEvaluated { get => framesEvaluated; set => framesEvaluated = value; }
        public ResolveSlotSummaryDto Bias { get => bias; set => bias = value; }
        public ResolveSlotSummaryDto Dark { get => dark; set => dark = value; }
        public ResolveSlotSummaryDto Flat { get => flat; set => flat = value; }
        public ResolveUnresolvedDto[] Unresolved { get => unresolved; set => unresolved = value; }
        public int FinalizedFrames { get => finalizedFrames; set => finalizedFrames = value; }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ResolveCalibrationResponseDto))]
        public ResolveCalibrationResponseDto(int evaluated, int framesEvaluated, ResolveSlotSummaryDto bias, ResolveSlotSummaryDto dark, ResolveSlotSummaryDto flat, ResolveUnresolvedDto[] unresolved, int finalizedFrames)
        {
            Evaluated = evaluated;
            FramesEvaluated = framesEvaluated;
            Bias = bias;
            Dark = dark;
            Flat = flat;
            Unresolved = unresolved;
            FinalizedFrames = finalizedFrames;
        }

        public ResolveCalibrationResponseDto() { }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ResolveCalibrationResponseDto, string>>(new PrintfFormat<FSharpFunc<ResolveCalibrationResponseDto, string>, Unit, string, string, ResolveCalibrationResponseDto>("%+A")).Invoke(this);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                int num;
                num = 0;
                // Folds the fields from FinalizedFrames back to Evaluated. The three slot
                // summaries contribute through their own GetHashCode(comp), so Bias, Dark and Flat
                // must be non-null on this instance. The unresolved array is hashed from its
                // elements through F#'s generic hash.
                num = -1640531527 + (FinalizedFrames + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Unresolved) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Flat.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Dark.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Bias.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (FramesEvaluated + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Evaluated + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Stops at the first differing field in declaration order; nested summaries are compared
        /// with the same comparer, and the array is compared element by element. Instance calls are
        /// made on this object's Bias, Dark and Flat, so those must be non-null for the comparison
        /// to get past them.
        /// </summary>
        public bool Equals(ResolveCalibrationResponseDto obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    if (Evaluated == obj.Evaluated)
                    {
                        if (FramesEvaluated == obj.FramesEvaluated)
                        {
                            if (Bias.Equals(obj.Bias, comp))
                            {
                                if (Dark.Equals(obj.Dark, comp))
                                {
                                    if (Flat.Equals(obj.Flat, comp))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Unresolved, obj.Unresolved))
                                        {
                                            return FinalizedFrames == obj.FinalizedFrames;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return false;
            }

            return (object)obj == null;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var that = this;
            var tmp = obj as ResolveCalibrationResponseDto;
            if (tmp != null) return that.Equals(tmp, comp);

            return false;
        }

        /// <summary>
        /// Follows the same chain as the comparer overload but uses the nested types' own Equals
        /// and F#'s ER generic equality for the array, which also compares element by element.
        /// </summary>
        public bool Equals(ResolveCalibrationResponseDto obj)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    if (Evaluated == obj.Evaluated)
                    {
                        if (FramesEvaluated == obj.FramesEvaluated)
                        {
                            if (Bias.Equals(obj.Bias))
                            {
                                if (Dark.Equals(obj.Dark))
                                {
                                    if (Flat.Equals(obj.Flat))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Unresolved, obj.Unresolved))
                                        {
                                            return FinalizedFrames == obj.FinalizedFrames;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return false;
            }

            return (object)obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as ResolveCalibrationResponseDto);
        }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class SetTargetReferenceRequest : IEquatable<SetTargetReferenceRequest>, IStructuralEquatable
    {
        /// <summary>
        /// Property names differ from their backing fields: artifactId backs EquipmentGroupId,
        /// parentName backs ReferenceArtifactId, isForced backs Rebase, keepRemote backs
        /// QueueRestack and dryRun backs IsDeleteMigration. Any code that reads the fields directly
        /// must follow this mapping.
        /// </summary>
        internal string artifactId;
        internal string objectName;
        internal string parentName;
        /// <summary>
        /// Nullable, so Rebase has three states (true, false or unset), while the other flags
        /// default to false.
        /// </summary>
        internal bool? isForced;
        internal bool rejectStaleMasters;
        internal bool keepRemote;
        internal bool dryRun;

        public string EquipmentGroupId { get => artifactId; set => artifactId = value; }
        public string ObjectName { get => objectName; set => objectName = value; }
        public string ReferenceArtifactId { get => parentName; set => parentName = value; }
        public bool? Rebase { get => isForced; set => isForced = value; }
        public bool RejectStaleMasters { get => rejectStaleMasters; set => rejectStaleMasters = value; }
        public bool QueueRestack { get => keepRemote; set => keepRemote = value; }
        public bool IsDeleteMigration { get => dryRun; set => dryRun = value; }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetTargetReferenceRequest))]
        public SetTargetReferenceRequest(string equipmentGroupId, string objectName, string referenceArtifactId, bool? rebase, bool rejectStaleMasters, bool queueRestack, bool isDeleteMigration)
        {
            EquipmentGroupId = equipmentGroupId;
            ObjectName = objectName;
            ReferenceArtifactId = referenceArtifactId;
            Rebase = rebase;
            RejectStaleMasters = rejectStaleMasters;
            QueueRestack = queueRestack;
            IsDeleteMigration = isDeleteMigration;
        }

        public SetTargetReferenceRequest() { }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SetTargetReferenceRequest, string>>(new PrintfFormat<FSharpFunc<SetTargetReferenceRequest, string>, Unit, string, string, SetTargetReferenceRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Delegates the hash to ApiContracts.ComputeSetTargetReferenceRequestHash with the
        /// comparer; any two requests that the field-wise Equals below treats as equal must get
        /// equal hashes from it.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                return ApiContracts.ComputeSetTargetReferenceRequestHash(comp, this, null);
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Strings compare ordinally, with null equal to null. Rebase goes through the generic
        /// comparer, so two unset values match while unset and false differ. The three bools are
        /// compared last.
        /// </summary>
        public bool Equals(SetTargetReferenceRequest obj, System.Collections.IEqualityComparer comp)
        {
            if ((object)this != null)
            {
                if ((object)obj != null)
                {
                    if (string.Equals(EquipmentGroupId, obj.EquipmentGroupId))
                    {
                        if (string.Equals(ObjectName, obj.ObjectName))
                        {
                            if (string.Equals(ReferenceArtifactId, obj.ReferenceArtifactId))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Rebase, obj.Rebase))
                                {
                                    if (RejectStaleMasters == obj.RejectStaleMasters)
                                    {
                                        if (QueueRestack == obj.QueueRestack)
                                            return IsDeleteMigration == obj.IsDeleteMigration;
                                    }
                                }
                            }
                        }
                    }
                }

                return false;
            }

            return (object)obj == null;
        }

        /// <summary>
        /// Arguments of any other type, and null, return false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var that = this;
            var tmp = obj as SetTargetReferenceRequest;
            if (tmp != null) return that.Equals(tmp, comp);

            return false;
        }
    }
}
