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
            private Tuple<string, string, DateTime, string, string, DateTime, DateTime> Fields() => Tuple.Create(entryKey, title, occurredUtc, category, notes, createdUtc, updatedUtc);
            public bool Equals(RigLogbookEntryDto obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Fields());
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public int CompareTo(RigLogbookEntryDto obj) => obj is null ? 1 : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Fields(), obj.Fields());
            public int CompareTo(object obj) => CompareTo((RigLogbookEntryDto)obj);
            public int CompareTo(object obj, IComparer comp) => obj is RigLogbookEntryDto o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
        }

        public sealed partial class WarnOnMissingDarkDto
        {
            public bool Equals(WarnOnMissingDarkDto obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        }

        public sealed partial class CullUpdatedItem
        {
            private Tuple<string, bool> Fields() => Tuple.Create(artifactId, isRejected);
            public bool Equals(CullUpdatedItem obj) => obj is not null && string.Equals(artifactId, obj.artifactId) && isRejected == obj.isRejected;
            public override bool Equals(object obj) => obj is CullUpdatedItem o && Equals(o);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Fields());
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public int CompareTo(CullUpdatedItem obj) => obj is null ? 1 : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Fields(), obj.Fields());
            public int CompareTo(object obj) => CompareTo((CullUpdatedItem)obj);
            public int CompareTo(object obj, IComparer comp) => obj is CullUpdatedItem o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
        }

        public sealed partial class SetRulesRequest
        {
            public bool Equals(SetRulesRequest obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(RuleArray, obj.RuleArray);
            public override bool Equals(object obj) => obj is SetRulesRequest o && Equals(o);
            public bool Equals(object obj, IEqualityComparer comp) => obj is SetRulesRequest o && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, RuleArray, o.RuleArray);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, RuleArray);
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public int CompareTo(object obj, IComparer comp) => obj is SetRulesRequest o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, RuleArray, o.RuleArray) : 1;
        }

        public sealed partial class PreflightBiasSubtractionResult : IComparable<PreflightBiasSubtractionResult>, IComparable, IStructuralComparable
        {
            public string OutputArtifactId => outputArtifactId;
            public bool IsApplied => isApplied;
            public bool IsValid => isValid;
            public PreflightBiasSubtractionResult(string outputArtifactId, bool isApplied, bool isValid) { this.outputArtifactId = outputArtifactId; this.isApplied = isApplied; this.isValid = isValid; }
            public PreflightBiasSubtractionResult() { }
            private Tuple<string, bool, bool> Fields() => Tuple.Create(outputArtifactId, isApplied, isValid);
            public bool Equals(PreflightBiasSubtractionResult obj) => obj is not null && string.Equals(outputArtifactId, obj.outputArtifactId) && isApplied == obj.isApplied && isValid == obj.isValid;
            public override bool Equals(object obj) => obj is PreflightBiasSubtractionResult o && Equals(o);
            public bool Equals(object obj, IEqualityComparer comp) => Equals(obj);
            public int GetHashCode(IEqualityComparer comp) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Fields());
            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            public int CompareTo(PreflightBiasSubtractionResult obj) => obj is null ? 1 : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Fields(), obj.Fields());
            public int CompareTo(object obj) => CompareTo((PreflightBiasSubtractionResult)obj);
            public int CompareTo(object obj, IComparer comp) => obj is PreflightBiasSubtractionResult o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
        }

        /// <summary>A node of a root's live scan map (ApiContracts.cs orders and hashes it).</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class StructuralMapNodeDto : IEquatable<StructuralMapNodeDto>, IComparable<StructuralMapNodeDto>, IComparable
        {
            public string NodeId { get; } public int Level { get; } public long EstimatedInputCount { get; } public int SourceFileCount { get; }
            public long SubtreeFileCount { get; } public int SourcePairCount { get; } public int SubtreePairCount { get; } public long EstimatedBytes { get; }
            public StructuralMapNodeDto(string nodeId, int level, long estimatedInputCount, int sourceFileCount, long subtreeFileCount, int sourcePairCount, int subtreePairCount, long estimatedBytes)
            {
                NodeId = nodeId; Level = level; EstimatedInputCount = estimatedInputCount; SourceFileCount = sourceFileCount; SubtreeFileCount = subtreeFileCount; SourcePairCount = sourcePairCount; SubtreePairCount = subtreePairCount; EstimatedBytes = estimatedBytes;
            }
            public int CompareTo(StructuralMapNodeDto obj) => obj is null ? 1 : CompareStructuralMapNode(this, obj, null);
            public int CompareTo(object obj) => CompareTo((StructuralMapNodeDto)obj);
            public bool Equals(StructuralMapNodeDto obj) => obj is not null && CompareTo(obj) == 0;
            public override bool Equals(object obj) => obj is StructuralMapNodeDto o && Equals(o);
            public override int GetHashCode() => GetStructuralMapNodeHashCode(this, null);
        }

        /// <summary>The last scan's digest of a root.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class ScanDigestDto : IEquatable<ScanDigestDto>, IComparable<ScanDigestDto>, IComparable
        {
            public string Status { get; } public string StatusDetail { get; } public int ScannedCount { get; } public int CandidateCount { get; }
            public int RetainedCount { get; } public int SkippedCount { get; } public int FailureCount { get; } public int WarningCount { get; }
            public ScanDigestDto(string status, string statusDetail, int scannedCount, int candidateCount, int retainedCount, int skippedCount, int failureCount, int warningCount)
            {
                Status = status; StatusDetail = statusDetail; ScannedCount = scannedCount; CandidateCount = candidateCount; RetainedCount = retainedCount; SkippedCount = skippedCount; FailureCount = failureCount; WarningCount = warningCount;
            }
            public int CompareTo(ScanDigestDto obj) => obj is null ? 1 : CompareScanDigest(this, obj, null);
            public int CompareTo(object obj) => CompareTo((ScanDigestDto)obj);
            public bool Equals(ScanDigestDto obj) => obj is not null && CompareTo(obj) == 0;
            public override bool Equals(object obj) => obj is ScanDigestDto o && Equals(o);
            public override int GetHashCode() => GetScanDigestHashCode(this, null);
        }

        /// <summary>A root's running scan on the dashboard.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RootDashboardLiveRunDto : IEquatable<RootDashboardLiveRunDto>, IStructuralComparable
        {
            public string RunId { get; } public string PriorityEntryNodeId { get; } public int RootNodeCount { get; } public int ScannedFrameCount { get; }
            public int CandidateFrameCount { get; } public int RetainedFrameCount { get; } public StructuralMapNodeDto[] RootNodes { get; }
            public RootDashboardLiveRunDto(string runId, string priorityEntryNodeId, int rootNodeCount, int scannedFrameCount, int candidateFrameCount, int retainedFrameCount, StructuralMapNodeDto[] rootNodes)
            {
                RunId = runId; PriorityEntryNodeId = priorityEntryNodeId; RootNodeCount = rootNodeCount; ScannedFrameCount = scannedFrameCount; CandidateFrameCount = candidateFrameCount; RetainedFrameCount = retainedFrameCount; RootNodes = rootNodes;
            }
            private Tuple<string, string, int, int, int, int, StructuralMapNodeDto[]> Fields() => Tuple.Create(RunId, PriorityEntryNodeId, RootNodeCount, ScannedFrameCount, CandidateFrameCount, RetainedFrameCount, RootNodes);
            public int CompareTo(object obj, IComparer comp) => obj is RootDashboardLiveRunDto o ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Fields(), o.Fields()) : 1;
            public bool Equals(RootDashboardLiveRunDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Fields(), obj.Fields());
            public override bool Equals(object obj) => obj is RootDashboardLiveRunDto o && Equals(o);
            public override int GetHashCode() => GetRootDashboardLiveRunHashCode(LanguagePrimitives.GenericEqualityComparer, this, null);
        }
    }
}
