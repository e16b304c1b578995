/*
 * Completes the logbook entry record and holds static equality and hash helpers for
 * ResolveUnresolvedDto and SetTargetReferenceRequest. RigLogbookEntryDto orders and hashes by a
 * tuple of its seven fields in declaration order, so entryKey decides first. The
 * ResolveUnresolvedDto helpers share one tuple of the match values, so hashing and both equality
 * forms read the same fields in the same shape.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

// The other halves of ApiContracts records whose first part stands in ApiContracts*.cs: fields,
// constructors and the equality / order members their interfaces name, field by field in
// declaration order, as F# generates them.
namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        public sealed partial class RigLogbookEntryDto
        {
            /// <summary>
            /// Set only by the constructor and exposed read-only, so an entry cannot change after
            /// it is built.
            /// </summary>
            internal string entryKey; internal string title; internal DateTime occurredUtc; internal string category; internal string notes; internal DateTime createdUtc; internal DateTime updatedUtc;
            public string EntryKey => entryKey;
            public string Title => title;
            public DateTime OccurredUtc => occurredUtc;
            public string Category => category;
            public string Notes => notes;
            public DateTime CreatedUtc => createdUtc;
            public DateTime UpdatedUtc => updatedUtc;
            public RigLogbookEntryDto(string entryKey, string title, DateTime occurredUtc, string category, string notes, DateTime createdUtc, DateTime updatedUtc)
            {
                this.entryKey = entryKey; this.title = title; this.occurredUtc = occurredUtc; this.category = category; this.notes = notes; this.createdUtc = createdUtc; this.updatedUtc = updatedUtc;
            }
            /// <summary>
            /// A tuple of all seven fields in declaration order. CompareTo uses it to order entries
            /// and GetHashCode uses it to hash them.
            /// </summary>
            private Tuple<string, string, DateTime, string, string, DateTime, DateTime> Fields() => Tuple.Create(entryKey, title, occurredUtc, category, notes, createdUtc, updatedUtc);
            /// <summary>
            /// comp is not used. The call goes to the one-argument Equals.
            /// </summary>
            public bool Equals(RigLogbookEntryDto obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Fields());
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            /// <summary>
            /// Entries order by entryKey before anything else. With equal keys, titles "A" and "B"
            /// give a negative result whatever their dates, and the timestamps only matter when
            /// every string before them ties.
            /// </summary>
            public int CompareTo(RigLogbookEntryDto obj) => obj is null ? 1 : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Fields(), obj.Fields());
            public int CompareTo(object obj) => CompareTo((RigLogbookEntryDto)obj);
            /// <summary>
            /// A null or foreign argument returns 1, while CompareTo(object) throws on a foreign
            /// type.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => obj is RigLogbookEntryDto o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
        }

        /// <summary>
        /// Groups the match values into one tuple. exposure and setTemp share a nested pair in the
        /// seventh slot, so both equality forms and the hash read the same shape.
        /// </summary>
        private static Tuple<string, double?, double?, string, int?, int?, Tuple<double?, double?>> ResolveUnresolvedTail(ResolveUnresolvedDto d) =>
            Tuple.Create(d.instrument, d.gain, d.offset, d.readout, d.xBin, d.yBin, Tuple.Create(d.exposure, d.setTemp));

        /// <summary>
        /// Hashes frameId, equipmentGroupId, filter, detail, frameCount and criteria, then the tail
        /// tuple. This is more than the two equality helpers below examine.
        /// </summary>
        internal static int ComputeResolveUnresolvedHash(IEqualityComparer comp, ResolveUnresolvedDto @this, Unit unitVar) =>
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Tuple.Create(@this.frameId, @this.equipmentGroupId, @this.filter, @this.detail, @this.frameCount, @this.criteria, ResolveUnresolvedTail(@this)));

        /// <summary>The fields after frameCount: criteria, then the match values.</summary>
        internal static bool ResolveUnresolvedEquals(ResolveUnresolvedDto @this, ResolveUnresolvedDto obj, IEqualityComparer comp, Unit unitVar) =>
            string.Equals(@this.criteria, obj.criteria) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ResolveUnresolvedTail(@this), ResolveUnresolvedTail(obj));

        /// <summary>
        /// Uses the ER form of F# equality, which treats NaN as equal to NaN, in place of the
        /// caller's comparer. Like the comparer version, it looks only at criteria and the tail
        /// tuple.
        /// </summary>
        internal static bool ResolveUnresolvedEqualsDefault(ResolveUnresolvedDto @this, ResolveUnresolvedDto obj, Unit unitVar) =>
            string.Equals(@this.criteria, obj.criteria) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ResolveUnresolvedTail(@this), ResolveUnresolvedTail(obj));

        /// <summary>
        /// Hashes the seven request fields in declaration order through the given comparer.
        /// </summary>
        internal static int ComputeSetTargetReferenceRequestHash(IEqualityComparer comp, SetTargetReferenceRequest @this, Unit unitVar) =>
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Tuple.Create(@this.artifactId, @this.objectName, @this.parentName, @this.isForced, @this.rejectStaleMasters, @this.keepRemote, @this.dryRun));
    }
}
