/*
 * Supplies the constructors, properties and equality, hash and order members for several
 * ApiContracts records split across partial files. Equality checks fields one by one with ordinal
 * string equality. Hashing and ordering pack the same fields, in declaration order, into a Tuple
 * and pass it to F#'s generic hash or comparison, so the first field that differs decides the
 * order. The request bodies near the end are plain mutable holders whose properties read and write
 * the internal fields directly.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

// More other halves (for ApiContracts.ArtifactCulling, .DarkMatching, .RootUpdateRequests and
// .StackPreflight, which join with them):
// the other halves of ApiContracts records whose first part stands in ApiContracts*.cs: fields,
// constructors and the equality / order members their interfaces name, field by field in
// declaration order, as F# generates them.
namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        public sealed partial class WarnOnMissingDarkDto
        {
            /// <summary>
            /// Delegates to the overload that takes a comparer, passing F#'s default generic
            /// equality comparer, so both entry points share one field-by-field check.
            /// </summary>
            public bool Equals(WarnOnMissingDarkDto obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        }

        public sealed partial class CullUpdatedItem
        {
            /// <summary>
            /// The tuple order (artifactId, then isRejected) fixes the hash input and the sort key.
            /// Reordering it changes both.
            /// </summary>
            private Tuple<string, bool> Fields() => Tuple.Create(artifactId, isRejected);
            /// <summary>
            /// string.Equals(a, b) is ordinal and treats two nulls as equal, so an item with a null
            /// artifactId equals another with a null artifactId and the same flag.
            /// </summary>
            public bool Equals(CullUpdatedItem obj) => obj is not null && string.Equals(artifactId, obj.artifactId) && isRejected == obj.isRejected;
            public override bool Equals(object obj) => obj is CullUpdatedItem o && Equals(o);
            /// <summary>
            /// The comparer argument is not used. This goes through the plain Equals, so results
            /// match the one-argument form.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Fields());
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            /// <summary>
            /// Any instance sorts after null. Otherwise artifactId decides first and isRejected
            /// breaks ties: ("a", false) against ("a", true) gives a negative result because false
            /// orders before true.
            /// </summary>
            public int CompareTo(CullUpdatedItem obj) => obj is null ? 1 : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Fields(), obj.Fields());
            /// <summary>
            /// A null argument casts to null and yields 1. An argument of another type throws
            /// InvalidCastException from the cast.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((CullUpdatedItem)obj);
            /// <summary>
            /// Unlike the one-argument form, a null or foreign argument returns 1 here instead of
            /// throwing.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => obj is CullUpdatedItem o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
        }

        public sealed partial class PreflightBiasSubtractionResult : IComparable<PreflightBiasSubtractionResult>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Read-only views of the fields declared in the other half. Only the constructor sets
            /// them.
            /// </summary>
            public string OutputArtifactId => outputArtifactId;
            public bool IsApplied => isApplied;
            public bool IsValid => isValid;
            public PreflightBiasSubtractionResult(string outputArtifactId, bool isApplied, bool isValid) { this.outputArtifactId = outputArtifactId; this.isApplied = isApplied; this.isValid = isValid; }
            /// <summary>
            /// Leaves outputArtifactId null and both flags false.
            /// </summary>
            public PreflightBiasSubtractionResult() { }
            /// <summary>
            /// Fields in declaration order. For two results with the same id, an applied one sorts
            /// after an unapplied one, and validity only breaks ties after that.
            /// </summary>
            private Tuple<string, bool, bool> Fields() => Tuple.Create(outputArtifactId, isApplied, isValid);
            /// <summary>
            /// Checks all three fields: ordinal id equality plus both flags.
            /// </summary>
            public bool Equals(PreflightBiasSubtractionResult obj) => obj is not null && string.Equals(outputArtifactId, obj.outputArtifactId) && isApplied == obj.isApplied && isValid == obj.isValid;
            public override bool Equals(object obj) => obj is PreflightBiasSubtractionResult o && Equals(o);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Fields());
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            /// <summary>
            /// Null sorts first. Otherwise the tuple from Fields is compared element by element.
            /// </summary>
            public int CompareTo(PreflightBiasSubtractionResult obj) => obj is null ? 1 : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Fields(), obj.Fields());
            public int CompareTo(object obj) => CompareTo((PreflightBiasSubtractionResult)obj);
            /// <summary>
            /// The comparer is handed to F#'s comparison of the tuples. A null or foreign argument
            /// returns 1.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => obj is PreflightBiasSubtractionResult o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
        }

        public sealed partial class SetMatchSignatureBody
        {
            /// <summary>
            /// The backing storage for the three properties below. Code in the same assembly can
            /// set these directly, and the properties see the change.
            /// </summary>
            internal string groupId; internal string pattern; internal string signature;
            public string GroupId { get => groupId; set => groupId = value; }
            public string Pattern { get => pattern; set => pattern = value; }
            public string Signature { get => signature; set => signature = value; }
            /// <summary>
            /// The parameterless constructor that follows leaves all three null.
            /// </summary>
            public SetMatchSignatureBody(string groupId, string pattern, string signature) { this.groupId = groupId; this.pattern = pattern; this.signature = signature; }
            public SetMatchSignatureBody() { }
        }

        public sealed partial class ResetTargetAlignmentRequest
        {
            /// <summary>
            /// The field names end in Value, unlike the property names, and the constructor maps
            /// each parameter onto its Value field.
            /// </summary>
            internal string equipmentGroupIdValue; internal string objectNameValue; internal string filterValue; internal bool isForced;
            public string EquipmentGroupId { get => equipmentGroupIdValue; set => equipmentGroupIdValue = value; }
            public string ObjectName { get => objectNameValue; set => objectNameValue = value; }
            public string Filter { get => filterValue; set => filterValue = value; }
            public bool IsForced { get => isForced; set => isForced = value; }
            /// <summary>
            /// A request built with the parameterless constructor has null strings and isForced
            /// false.
            /// </summary>
            public ResetTargetAlignmentRequest(string equipmentGroupId, string objectName, string filter, bool isForced)
            {
                equipmentGroupIdValue = equipmentGroupId; objectNameValue = objectName; filterValue = filter; this.isForced = isForced;
            }
            public ResetTargetAlignmentRequest() { }
        }

        public sealed partial class GroupSpecRequest
        {
            /// <summary>
            /// Optional numeric settings are nullable, so a missing value stays null rather than
            /// becoming 0.
            /// </summary>
            internal string categoryFilter; internal string subtypeFilter; internal string instrument; internal double? gain; internal double? offset;
            internal string readoutMode; internal int? xBinning; internal int? yBinning; internal double? exposureTime; internal double? setTemp;
            internal int? iso; internal int? usbLimit; internal int? nativeWidth; internal int? coolingMode; internal string cameraId;
            public string CategoryFilter { get => categoryFilter; set => categoryFilter = value; }
            public string SubtypeFilter { get => subtypeFilter; set => subtypeFilter = value; }
            public string Instrument { get => instrument; set => instrument = value; }
            public double? Gain { get => gain; set => gain = value; }
            public double? Offset { get => offset; set => offset = value; }
            public string ReadoutMode { get => readoutMode; set => readoutMode = value; }
            public int? XBinning { get => xBinning; set => xBinning = value; }
            public int? YBinning { get => yBinning; set => yBinning = value; }
            public double? ExposureTime { get => exposureTime; set => exposureTime = value; }
            public double? SetTemp { get => setTemp; set => setTemp = value; }
            public int? Iso { get => iso; set => iso = value; }
            /// <summary>
            /// Properties stop at UsbLimit. nativeWidth, coolingMode and cameraId are reached only
            /// through their internal fields.
            /// </summary>
            public int? UsbLimit { get => usbLimit; set => usbLimit = value; }
        }
    }
}
