/*
 * Provides value equality and ordering for the messages that change a project's target reference:
 * equality for the request, and three serializable DTOs that make up the response.
 * SetTargetReferenceResponse nests a RebaseOutcomeDto and a StaleMastersDto and hands comparison,
 * hashing and equality down to them field by field. Every ordering is lexicographic in field
 * declaration order, while every hash mixes the fields in reverse order. Each structural overload
 * that takes a comparer or equality comparer is paired with a plain overload that passes in the F#
 * generic comparer or generic equality comparer. The two equality paths differ only in how a NaN
 * residual is treated.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        public sealed partial class SetTargetReferenceRequest : IEquatable<SetTargetReferenceRequest>
        {
            /// <summary>
            /// Two requests are equal only when all seven fields match. The three strings go
            /// through static string.Equals, so two nulls match each other and a null never matches
            /// a non-null string. A null argument is never equal.
            /// </summary>
            public bool Equals(SetTargetReferenceRequest other)
            {
                if (other == null)
                {
                    return false;
                }
                return string.Equals(artifactId, other.artifactId)
                    && string.Equals(objectName, other.objectName)
                    && string.Equals(parentName, other.parentName)
                    && isForced == other.isForced
                    && rejectStaleMasters == other.rejectStaleMasters
                    && keepRemote == other.keepRemote
                    && dryRun == other.dryRun;
            }

            public override bool Equals(object obj)
            {
                // A null or an object of any other type fails the pattern test and yields false
                // without reaching the typed overload.
                return obj is SetTargetReferenceRequest other && Equals(other);
            }
        }

        /// <summary>
        /// Outcome of the rebase performed when the target reference was promoted.
        /// </summary>
        [Serializable]
        public sealed class RebaseOutcomeDto : IEquatable<RebaseOutcomeDto>, IStructuralEquatable, IComparable<RebaseOutcomeDto>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are internal and can be changed through the property setters, so
            /// an instance can change after it has been hashed or placed in a sorted collection.
            /// </summary>
            internal bool performedValue;
            internal double bridgeResidualValue;
            internal int fitsRebasedValue;
            internal int failedCarriedValue;
            internal int rebaseDepthValue;

            /// <summary>
            /// Stores the five values exactly as given, with no range checks.
            /// </summary>
            public RebaseOutcomeDto(bool performed, double bridgeResidualRms, int fitsRebased, int failedCarriedForward, int rebaseDepth)
            {
                performedValue = performed;
                bridgeResidualValue = bridgeResidualRms;
                fitsRebasedValue = fitsRebased;
                failedCarriedValue = failedCarriedForward;
                rebaseDepthValue = rebaseDepth;
            }

            /// <summary>
            /// The parameterless constructor leaves every field at its default of false or zero,
            /// for callers that fill the values through the setters.
            /// </summary>
            public RebaseOutcomeDto()
            {
            }

            public bool Performed
            {
                get { return performedValue; }
                set { performedValue = value; }
            }

            public double BridgeResidualRms
            {
                get { return bridgeResidualValue; }
                set { bridgeResidualValue = value; }
            }

            public int FitsRebased
            {
                get { return fitsRebasedValue; }
                set { fitsRebasedValue = value; }
            }

            public int FailedCarriedForward
            {
                get { return failedCarriedValue; }
                set { failedCarriedValue = value; }
            }

            public int RebaseDepth
            {
                get { return rebaseDepthValue; }
                set { rebaseDepthValue = value; }
            }

            public override string ToString()
            {
                // Builds the text through F#'s printf machinery, applying the %+A format to this
                // instance.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RebaseOutcomeDto, string>>(
                    new PrintfFormat<FSharpFunc<RebaseOutcomeDto, string>, Unit, string, string, RebaseOutcomeDto>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Passes the F# generic comparer on to CompareFields, where it is used only for the
            /// residual.
            /// </summary>
            public int CompareTo(RebaseOutcomeDto other)
            {
                return CompareFields(other, LanguagePrimitives.GenericComparer);
            }

            public int CompareTo(object obj)
            {
                // A null argument casts to null and yields 1. An object of another type throws
                // InvalidCastException at the cast.
                return CompareTo((RebaseOutcomeDto)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareFields((RebaseOutcomeDto)obj, comp);
            }

            /// <summary>
            /// The first field that differs decides the sign, so Performed outranks the residual,
            /// and the residual outranks the three counts. For example, a performed outcome against
            /// an unperformed one gives 1 - 0 = 1 whatever the residuals are.
            /// </summary>
            private int CompareFields(RebaseOutcomeDto other, IComparer comp)
            {
                if (other == null)
                {
                    // Any instance sorts after null.
                    return 1;
                }
                int result = (performedValue ? 1 : 0) - (other.performedValue ? 1 : 0);
                if (result != 0)
                {
                    return result;
                }
                // Only the residual goes through the supplied comparer, so that comparer decides
                // how NaN residuals are ordered.
                result = comp.Compare(bridgeResidualValue, other.bridgeResidualValue);
                if (result != 0)
                {
                    return result;
                }
                result = fitsRebasedValue.CompareTo(other.fitsRebasedValue);
                if (result != 0)
                {
                    return result;
                }
                result = failedCarriedValue.CompareTo(other.failedCarriedValue);
                if (result != 0)
                {
                    return result;
                }
                // Depth is the last tie-breaker, so 0 here means all five fields compared equal.
                return rebaseDepthValue.CompareTo(other.rebaseDepthValue);
            }

            /// <summary>
            /// Each step shifts the running hash left six and right two, adds the field value, and
            /// then adds a fixed constant. Depth enters first and Performed last. With depth 3, the
            /// first step gives -1640531527 + 3 = -1640531524.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (rebaseDepthValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (failedCarriedValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (fitsRebasedValue + ((hash << 6) + (hash >> 2)));
                // The residual is the only field hashed through the supplied comparer. The
                // integers and the flag enter as their raw values.
                hash = -1640531527 + (comp.GetHashCode(bridgeResidualValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((performedValue ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                // The plain hash uses the F# generic equality comparer.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(RebaseOutcomeDto other, IEqualityComparer comp)
            {
                if (other == null)
                {
                    return false;
                }
                // The residual is compared with ==, so two NaN residuals are unequal on this path,
                // and the passed comparer is never consulted.
                return performedValue == other.performedValue
                    && bridgeResidualValue == other.bridgeResidualValue
                    && fitsRebasedValue == other.fitsRebasedValue
                    && failedCarriedValue == other.failedCarriedValue
                    && rebaseDepthValue == other.rebaseDepthValue;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is RebaseOutcomeDto other && Equals(other, comp);
            }

            public bool Equals(RebaseOutcomeDto other)
            {
                if (other == null)
                {
                    return false;
                }
                // Unlike the comparer overload, this path uses double.Equals for the residual,
                // which treats two NaN values as equal. An outcome with a NaN residual therefore
                // still equals itself here.
                return performedValue == other.performedValue
                    && bridgeResidualValue.Equals(other.bridgeResidualValue)
                    && fitsRebasedValue == other.fitsRebasedValue
                    && failedCarriedValue == other.failedCarriedValue
                    && rebaseDepthValue == other.rebaseDepthValue;
            }

            public override bool Equals(object obj)
            {
                return obj is RebaseOutcomeDto other && Equals(other);
            }
        }

        /// <summary>
        /// Number of stale masters and how many of them were rejected.
        /// </summary>
        [Serializable]
        public sealed class StaleMastersDto : IEquatable<StaleMastersDto>, IStructuralEquatable, IComparable<StaleMastersDto>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The constructor and setters store any two ints, with no check that Rejected stays
            /// within Count.
            /// </summary>
            internal int countValue;
            internal int rejectedValue;

            public StaleMastersDto(int count, int rejected)
            {
                countValue = count;
                rejectedValue = rejected;
            }

            public StaleMastersDto()
            {
            }

            public int Count
            {
                get { return countValue; }
                set { countValue = value; }
            }

            public int Rejected
            {
                get { return rejectedValue; }
                set { rejectedValue = value; }
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StaleMastersDto, string>>(
                    new PrintfFormat<FSharpFunc<StaleMastersDto, string>, Unit, string, string, StaleMastersDto>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by Count first and then by Rejected. For example, (5, 2) against (5, 4) ties
            /// on Count, and then 2.CompareTo(4) makes the result negative.
            /// </summary>
            public int CompareTo(StaleMastersDto other)
            {
                if (other == null)
                {
                    // Any instance sorts after null.
                    return 1;
                }
                int result = countValue.CompareTo(other.countValue);
                if (result != 0)
                {
                    return result;
                }
                return rejectedValue.CompareTo(other.rejectedValue);
            }

            public int CompareTo(object obj)
            {
                // A null argument casts to null and yields 1. An object of another type throws
                // InvalidCastException.
                return CompareTo((StaleMastersDto)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // The comparer is ignored because both fields are ints, so structural and plain
                // ordering always agree.
                return CompareTo((StaleMastersDto)obj);
            }

            /// <summary>
            /// Uses the same shift-and-add mixing as RebaseOutcomeDto, with Rejected entering first
            /// and Count second.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (rejectedValue + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (countValue + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(StaleMastersDto other, IEqualityComparer comp)
            {
                // The comparer is ignored, and equality is the plain two-field integer check.
                return Equals(other);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // A null or an object of another type yields false before the comparer overload is
                // reached.
                return obj is StaleMastersDto other && Equals(other, comp);
            }

            public bool Equals(StaleMastersDto other)
            {
                if (other == null)
                {
                    return false;
                }
                return countValue == other.countValue && rejectedValue == other.rejectedValue;
            }

            public override bool Equals(object obj)
            {
                return obj is StaleMastersDto other && Equals(other);
            }
        }

        /// <summary>
        /// Result of changing the target reference of the open project.
        /// </summary>
        [Serializable]
        public sealed partial class SetTargetReferenceResponse : IEquatable<SetTargetReferenceResponse>, IStructuralEquatable, IComparable<SetTargetReferenceResponse>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// All five fields are internal and settable, and the two nested DTOs are held by
            /// reference.
            /// </summary>
            internal string referenceArtifactIdValue;
            internal bool referenceIsStoredValue;
            internal RebaseOutcomeDto rebaseValue;
            internal StaleMastersDto staleMastersValue;
            internal bool restackQueuedValue;

            /// <summary>
            /// Stores the nested DTOs as given. Any later change made through the Rebase or
            /// StaleMasters objects therefore shows up in this response's equality, ordering and
            /// hash.
            /// </summary>
            public SetTargetReferenceResponse(string referenceArtifactId, bool referenceIsStored, RebaseOutcomeDto rebase, StaleMastersDto staleMasters, bool restackQueued)
            {
                referenceArtifactIdValue = referenceArtifactId;
                referenceIsStoredValue = referenceIsStored;
                rebaseValue = rebase;
                staleMastersValue = staleMasters;
                restackQueuedValue = restackQueued;
            }

            /// <summary>
            /// Leaves the artifact id, Rebase and StaleMasters null and both flags false. Rebase
            /// and StaleMasters must be assigned before this instance is compared, hashed or tested
            /// for equality, because those members call into them directly.
            /// </summary>
            public SetTargetReferenceResponse()
            {
            }

            public string ReferenceArtifactId
            {
                get { return referenceArtifactIdValue; }
                set { referenceArtifactIdValue = value; }
            }

            public bool ReferenceIsStored
            {
                get { return referenceIsStoredValue; }
                set { referenceIsStoredValue = value; }
            }

            public RebaseOutcomeDto Rebase
            {
                get { return rebaseValue; }
                set { rebaseValue = value; }
            }

            public StaleMastersDto StaleMasters
            {
                get { return staleMastersValue; }
                set { staleMastersValue = value; }
            }

            public bool RestackQueued
            {
                get { return restackQueuedValue; }
                set { restackQueuedValue = value; }
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SetTargetReferenceResponse, string>>(
                    new PrintfFormat<FSharpFunc<SetTargetReferenceResponse, string>, Unit, string, string, SetTargetReferenceResponse>("%+A")).Invoke(this);
            }

            public int CompareTo(SetTargetReferenceResponse other)
            {
                // Passes the F# generic comparer down, and CompareFields forwards it into the
                // nested Rebase comparison.
                return CompareFields(other, LanguagePrimitives.GenericComparer);
            }

            public int CompareTo(object obj)
            {
                // A null argument casts to null and yields 1. An object of another type throws
                // InvalidCastException.
                return CompareTo((SetTargetReferenceResponse)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareFields((SetTargetReferenceResponse)obj, comp);
            }

            /// <summary>
            /// Compares in order: the artifact id, the stored flag, the nested Rebase, the nested
            /// StaleMasters, and finally RestackQueued. This instance's Rebase and StaleMasters are
            /// called without a null guard. When the other response holds a null nested value, that
            /// value sorts before this one's.
            /// </summary>
            private int CompareFields(SetTargetReferenceResponse other, IComparer comp)
            {
                if (other == null)
                {
                    return 1;
                }
                // string.CompareOrdinal compares by character code rather than culture and places
                // a null id before any non-null id.
                int result = string.CompareOrdinal(referenceArtifactIdValue, other.referenceArtifactIdValue);
                if (result != 0)
                {
                    return result;
                }
                result = (referenceIsStoredValue ? 1 : 0) - (other.referenceIsStoredValue ? 1 : 0);
                if (result != 0)
                {
                    return result;
                }
                // Casting the argument to object selects the structural overload, so the supplied
                // comparer reaches the residual comparison inside RebaseOutcomeDto.
                result = rebaseValue.CompareTo((object)other.rebaseValue, comp);
                if (result != 0)
                {
                    return result;
                }
                // StaleMastersDto ignores the comparer, but the structural overload keeps the call
                // shape the same as for Rebase.
                result = staleMastersValue.CompareTo((object)other.staleMastersValue, comp);
                if (result != 0)
                {
                    return result;
                }
                // The difference of the two flags as 0 or 1 gives -1, 0 or 1. For example, queued
                // against not queued gives 1.
                return (restackQueuedValue ? 1 : 0) - (other.restackQueuedValue ? 1 : 0);
            }

            /// <summary>
            /// Mixes the fields in reverse declaration order, so RestackQueued enters first and the
            /// artifact id last, and the nested hashes receive the supplied comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + ((restackQueuedValue ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (staleMastersValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (rebaseValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((referenceIsStoredValue ? 1 : 0) + ((hash << 6) + (hash >> 2)));
                // The id is hashed with string.GetHashCode rather than the comparer, and a null id
                // contributes 0.
                int idHash = referenceArtifactIdValue == null ? 0 : referenceArtifactIdValue.GetHashCode();
                hash = -1640531527 + (idHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(SetTargetReferenceResponse other, IEqualityComparer comp)
            {
                if (other == null)
                {
                    return false;
                }
                // Nested equality uses the comparer overloads, so a NaN residual makes two
                // responses unequal on this path.
                return string.Equals(referenceArtifactIdValue, other.referenceArtifactIdValue)
                    && referenceIsStoredValue == other.referenceIsStoredValue
                    && rebaseValue.Equals(other.rebaseValue, comp)
                    && staleMastersValue.Equals(other.staleMastersValue, comp)
                    && restackQueuedValue == other.restackQueuedValue;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is SetTargetReferenceResponse other && Equals(other, comp);
            }

            public bool Equals(SetTargetReferenceResponse other)
            {
                if (other == null)
                {
                    return false;
                }
                // The plain path uses the nested plain Equals, so identical responses holding a
                // NaN residual still compare equal.
                return string.Equals(referenceArtifactIdValue, other.referenceArtifactIdValue)
                    && referenceIsStoredValue == other.referenceIsStoredValue
                    && rebaseValue.Equals(other.rebaseValue)
                    && staleMastersValue.Equals(other.staleMastersValue)
                    && restackQueuedValue == other.restackQueuedValue;
            }
        }
    }
}
