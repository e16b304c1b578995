/*
 * Defines the records a root's dashboard returns: scan map nodes, the last scan digest, the live
 * run, counts per class, equipment groups and classification errors, plus the
 * RootDashboardResponse that holds them. It also completes SetRulesRequest's equality, hash and
 * order, which work on its RuleArray. The map node and digest records route equality through their
 * ordering, so two values are equal exactly when CompareTo gives 0. The live run and
 * SetRulesRequest compare through F#'s generic intrinsics, which walk arrays element by element.
 * The three small records order by their fields in declaration order and hash with
 * HashCode.Combine.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

// The root dashboard's records, which ApiContracts.cs compares and ApiContracts.RootDashboard.cs's
// RootDashboardResponse holds, and SetRulesRequest's other half (ApiContracts.RootUpdateRequests):
// they join with ApiContracts.cs, .CloudSources, .RootUpdateRequests and .RootDashboard; the other halves of ApiContracts records whose first part stands in ApiContracts*.cs: fields,
// constructors and the equality / order members their interfaces name, field by field in
// declaration order, as F# generates them.
namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        public sealed partial class SetRulesRequest
        {
            /// <summary>
            /// F# generic equality on arrays compares length and elements, so two requests with
            /// separate but matching rule arrays are equal.
            /// </summary>
            public bool Equals(SetRulesRequest obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(RuleArray, obj.RuleArray);
            public override bool Equals(object obj) => obj is SetRulesRequest o && Equals(o);
            public bool Equals(object obj, IEqualityComparer comp) => obj is SetRulesRequest o && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, RuleArray, o.RuleArray);
            /// <summary>
            /// Hashes the array's contents, not its reference, to match the structural Equals
            /// above.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, RuleArray);
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            /// <summary>
            /// The comparer goes to F#'s generic comparison of the two rule arrays. A null or
            /// foreign argument returns 1.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => obj is SetRulesRequest o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, RuleArray, o.RuleArray) : 1;
        }

        /// <summary>A node of a root's live scan map (ApiContracts.cs orders and hashes it).</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class StructuralMapNodeDto : IEquatable<StructuralMapNodeDto>, IComparable<StructuralMapNodeDto>, IComparable
        {
            /// <summary>
            /// Read-only, set once by the constructor.
            /// </summary>
            public string NodeId { get; } public int Level { get; } public long EstimatedInputCount { get; } public int SourceFileCount { get; }
            public long SubtreeFileCount { get; } public int SourcePairCount { get; } public int SubtreePairCount { get; } public long EstimatedBytes { get; }
            public StructuralMapNodeDto(string nodeId, int level, long estimatedInputCount, int sourceFileCount, long subtreeFileCount, int sourcePairCount, int subtreePairCount, long estimatedBytes)
            {
                NodeId = nodeId; Level = level; EstimatedInputCount = estimatedInputCount; SourceFileCount = sourceFileCount; SubtreeFileCount = subtreeFileCount; SourcePairCount = sourcePairCount; SubtreePairCount = subtreePairCount; EstimatedBytes = estimatedBytes;
            }
            /// <summary>
            /// Null sorts first. Otherwise CompareStructuralMapNode decides the order.
            /// </summary>
            public int CompareTo(StructuralMapNodeDto obj) => obj is null ? 1 : CompareStructuralMapNode(this, obj, null);
            public int CompareTo(object obj) => CompareTo((StructuralMapNodeDto)obj);
            /// <summary>
            /// Equality is defined as CompareTo returning 0, so a pair that compares equal is
            /// always Equals, and the reverse holds too.
            /// </summary>
            public bool Equals(StructuralMapNodeDto obj) => obj is not null && CompareTo(obj) == 0;
            public override bool Equals(object obj) => obj is StructuralMapNodeDto o && Equals(o);
            /// <summary>
            /// Equal nodes must hash alike. Any field that changes the comparison must also feed
            /// GetStructuralMapNodeHashCode.
            /// </summary>
            public override int GetHashCode() => GetStructuralMapNodeHashCode(this, null);
        }

        /// <summary>The last scan's digest of a root.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class ScanDigestDto : IEquatable<ScanDigestDto>, IComparable<ScanDigestDto>, IComparable, IStructuralComparable
        {
            public string Status { get; } public string StatusDetail { get; } public int ScannedCount { get; } public int CandidateCount { get; }
            public int RetainedCount { get; } public int SkippedCount { get; } public int FailureCount { get; } public int WarningCount { get; }
            /// <summary>
            /// The counts are stored as given. Nothing here checks that, for example, the retained
            /// count stays within the scanned count.
            /// </summary>
            public ScanDigestDto(string status, string statusDetail, int scannedCount, int candidateCount, int retainedCount, int skippedCount, int failureCount, int warningCount)
            {
                Status = status; StatusDetail = statusDetail; ScannedCount = scannedCount; CandidateCount = candidateCount; RetainedCount = retainedCount; SkippedCount = skippedCount; FailureCount = failureCount; WarningCount = warningCount;
            }
            /// <summary>
            /// Null sorts first. Otherwise CompareScanDigest decides.
            /// </summary>
            public int CompareTo(ScanDigestDto obj) => obj is null ? 1 : CompareScanDigest(this, obj, null);
            public int CompareTo(object obj) => CompareTo((ScanDigestDto)obj);
            /// <summary>
            /// comp is not used. Like the one-argument form, this casts, so a foreign type throws
            /// InvalidCastException and null yields 1.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => CompareTo((ScanDigestDto)obj);
            /// <summary>
            /// Equal exactly when CompareScanDigest reports 0.
            /// </summary>
            public bool Equals(ScanDigestDto obj) => obj is not null && CompareTo(obj) == 0;
            /// <summary>
            /// comp is not used. This forwards to Equals(object).
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public override bool Equals(object obj) => obj is ScanDigestDto o && Equals(o);
            public override int GetHashCode() => GetScanDigestHashCode(this, null);
        }

        /// <summary>A root's running scan on the dashboard.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RootDashboardLiveRunDto : IEquatable<RootDashboardLiveRunDto>, IStructuralComparable
        {
            /// <summary>
            /// RootNodeCount is stored next to the RootNodes array, and nothing here ties it to the
            /// array's length.
            /// </summary>
            public string RunId { get; } public string PriorityEntryNodeId { get; } public int RootNodeCount { get; } public int ScannedFrameCount { get; }
            public int CandidateFrameCount { get; } public int RetainedFrameCount { get; } public StructuralMapNodeDto[] RootNodes { get; }
            public RootDashboardLiveRunDto(string runId, string priorityEntryNodeId, int rootNodeCount, int scannedFrameCount, int candidateFrameCount, int retainedFrameCount, StructuralMapNodeDto[] rootNodes)
            {
                RunId = runId; PriorityEntryNodeId = priorityEntryNodeId; RootNodeCount = rootNodeCount; ScannedFrameCount = scannedFrameCount; CandidateFrameCount = candidateFrameCount; RetainedFrameCount = retainedFrameCount; RootNodes = rootNodes;
            }
            /// <summary>
            /// RootNodes is the last tuple element, so it only matters for ordering when the id and
            /// all four counts tie.
            /// </summary>
            private Tuple<string, string, int, int, int, int, StructuralMapNodeDto[]> Fields() => Tuple.Create(RunId, PriorityEntryNodeId, RootNodeCount, ScannedFrameCount, CandidateFrameCount, RetainedFrameCount, RootNodes);
            /// <summary>
            /// The comparer walks the tuple, including the RootNodes array. A null or foreign
            /// argument returns 1.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => obj is RootDashboardLiveRunDto o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
            public bool Equals(object obj, IEqualityComparer comp) => obj is RootDashboardLiveRunDto o && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Fields(), o.Fields());
            /// <summary>
            /// ER equality compares RootNodes element by element, so two runs whose arrays hold
            /// equal nodes in the same order are equal.
            /// </summary>
            public bool Equals(RootDashboardLiveRunDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Fields(), obj.Fields());
            public override bool Equals(object obj) => obj is RootDashboardLiveRunDto o && Equals(o);
            /// <summary>
            /// Hashes through GetRootDashboardLiveRunHashCode with F#'s default generic comparer.
            /// </summary>
            public override int GetHashCode() => GetRootDashboardLiveRunHashCode(LanguagePrimitives.GenericEqualityComparer, this, null);
        }

        /// <summary>A root's dashboard: frame counts by class, its equipment groups, scan runs, classification errors, the live run, the scan map and the last digest.</summary>
        public sealed partial class RootDashboardResponse
        {
            /// <summary>
            /// Unlike the records it holds, this response is mutable.
            /// </summary>
            public string Label { get; set; }
            public int ScanCount { get; set; }
            public RootDashboardClassCountDto[] ClassCounts { get; set; }
            public RootDashboardGroupDto[] Groups { get; set; }
            /// <summary>
            /// Set independently of Groups. Nothing here keeps it equal to Groups.Length.
            /// </summary>
            public int GroupCount { get; set; }
            /// <summary>
            /// A separate count. Nothing here derives it from other fields.
            /// </summary>
            public int RunCount { get; set; }
            public RootDashboardExceptionDto[] Exceptions { get; set; }
            public RootDashboardLiveRunDto LiveRun { get; set; }
            public StructuralMapNodeDto[] StructuralMap { get; set; }
            public ScanDigestDto Digest { get; set; }
            public RootDashboardResponse(string label, int scanCount, RootDashboardClassCountDto[] classCounts, RootDashboardGroupDto[] groups, int groupCount, int runCount, RootDashboardExceptionDto[] exceptions, RootDashboardLiveRunDto liveRun, StructuralMapNodeDto[] structuralMap, ScanDigestDto digest)
            {
                Label = label; ScanCount = scanCount; ClassCounts = classCounts; Groups = groups; GroupCount = groupCount; RunCount = runCount;
                Exceptions = exceptions; LiveRun = liveRun; StructuralMap = structuralMap; Digest = digest;
            }
            /// <summary>
            /// Leaves every reference null and every count 0.
            /// </summary>
            public RootDashboardResponse() { }
        }

        /// <summary>Frames of one category and subtype under a root.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RootDashboardClassCountDto : IComparable
        {
            /// <summary>
            /// Read-only, set by the constructor.
            /// </summary>
            public string Category { get; } public string Subtype { get; } public int Count { get; }
            public RootDashboardClassCountDto(string category, string subtype, int count) { Category = category; Subtype = subtype; Count = count; }
            /// <summary>
            /// Compares the tuples (Category, Subtype, Count) with F#'s ordinal string comparison.
            /// An argument of another type is compared as null. ("Light", "Ha", 10) against
            /// ("Light", "OIII", 5) is negative because 'H' orders before 'O', and Count is never
            /// consulted.
            /// </summary>
            public int CompareTo(object obj) => LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Tuple.Create(Category, Subtype, Count), obj is RootDashboardClassCountDto o ? Tuple.Create(o.Category, o.Subtype, o.Count) : null);
            /// <summary>
            /// Equal exactly when CompareTo gives 0, that is, when all three fields match.
            /// </summary>
            public override bool Equals(object obj) => obj is RootDashboardClassCountDto o && CompareTo(o) == 0;
            /// <summary>
            /// HashCode.Combine seeds differ per process, so hash values are not stable across
            /// runs. Equal values still hash alike within one run.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(Category, Subtype, Count);
        }

        /// <summary>An equipment group seen under a root, with its frame count.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RootDashboardGroupDto : IComparable
        {
            /// <summary>
            /// Read-only, set by the constructor.
            /// </summary>
            public string Id { get; } public string Name { get; } public int FrameCount { get; }
            public RootDashboardGroupDto(string id, string name, int frameCount) { Id = id; Name = name; FrameCount = frameCount; }
            /// <summary>
            /// Orders by Id, then Name, then FrameCount. Two groups with the same Id and Name
            /// differ only by their frame counts.
            /// </summary>
            public int CompareTo(object obj) => LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Tuple.Create(Id, Name, FrameCount), obj is RootDashboardGroupDto o ? Tuple.Create(o.Id, o.Name, o.FrameCount) : null);
            /// <summary>
            /// Equal exactly when all three fields match.
            /// </summary>
            public override bool Equals(object obj) => obj is RootDashboardGroupDto o && CompareTo(o) == 0;
            /// <summary>
            /// Combines the same three fields equality uses, so equal groups hash alike.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(Id, Name, FrameCount);
        }

        /// <summary>A file under a root that failed classification: path, stage and error.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RootDashboardExceptionDto : IComparable
        {
            /// <summary>
            /// Read-only, set by the constructor.
            /// </summary>
            public string Path { get; } public string Stage { get; } public string Error { get; }
            public RootDashboardExceptionDto(string path, string stage, string error) { Path = path; Stage = stage; Error = error; }
            /// <summary>
            /// Orders by Path first, so one file's errors sort together, ordered by Stage and then
            /// Error.
            /// </summary>
            public int CompareTo(object obj) => LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Tuple.Create(Path, Stage, Error), obj is RootDashboardExceptionDto o ? Tuple.Create(o.Path, o.Stage, o.Error) : null);
            /// <summary>
            /// Equal exactly when all three fields match.
            /// </summary>
            public override bool Equals(object obj) => obj is RootDashboardExceptionDto o && CompareTo(o) == 0;
            /// <summary>
            /// Hashes the three compared fields, so equal entries hash alike within one process.
            /// </summary>
            public override int GetHashCode() => HashCode.Combine(Path, Stage, Error);
        }
    }
}
