/*
 * Declares the catalogue's immutable value types: mutation events, scan runs, folder nodes, rule
 * previews, fold-up groups, an unfold outcome and a confirmed-deletion wrapper. Each one stores
 * its constructor arguments unchanged and exposes them read-only. StructuralMap.Builder is the one
 * mutable piece. During a scan, Add tallies files per directory under a lock, and Nodes later
 * turns the tallies into a sorted list with each folder's depth below the root.
 * GroupingMeta.ofRecord copies a record's header fields into the shape that equipment grouping
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>One entry of the catalogue's recent-mutation ring.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MutationEvent
    {
        public MutationEvent(DateTime at, string kind, int count)
        {
            At = at;
            Kind = kind;
            Count = count;
        }

        public DateTime At { get; }
        public string Kind { get; }
        public int Count { get; }
    }

    /// <summary>A walk of one root: a reconcile, a scan, or a rescan, while it runs and after.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ScanRunInfo
    {
        public ScanRunInfo(string runId, string rootPath, string kind, DateTime startedAt, bool isRunning, bool isInterrupted, int archivedSkipped)
        {
            RunId = runId;
            RootPath = rootPath;
            Kind = kind;
            StartedAt = startedAt;
            IsRunning = isRunning;
            IsInterrupted = isInterrupted;
            ArchivedSkipped = archivedSkipped;
        }

        public string RunId { get; }
        public string RootPath { get; }
        public string Kind { get; }
        public DateTime StartedAt { get; }
        public bool IsRunning { get; }
        public bool IsInterrupted { get; }
        public int ArchivedSkipped { get; }
    }

    /// <summary>One folder of a root as a running scan has seen it.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StructuralMapNode
    {
        public StructuralMapNode(string nodeId, int level, int sourceFileCount)
        {
            NodeId = nodeId;
            Level = level;
            SourceFileCount = sourceFileCount;
        }

        public string NodeId { get; }
        public int Level { get; }
        public int SourceFileCount { get; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StructuralMap
    {
        /// <summary>Counts the files a scan visits per folder under its root.</summary>
        public sealed class Builder
        {
            readonly string root;
            /// <summary>
            /// Keys compare case-insensitively, so paths differing only in letter case share one
            /// count; the key keeps the casing of the first path seen.
            /// </summary>
            readonly Dictionary<string, int> counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            public Builder(string root) { this.root = root; }

            public void Add(string filePath)
            {
                // When GetDirectoryName returns null, for example for a bare drive root, the file
                // is counted under root itself.
                string dir = Path.GetDirectoryName(filePath) ?? root;
                // Add may run on several threads, so every access to counts locks on the
                // dictionary.
                lock (counts)
                    counts[dir] = counts.TryGetValue(dir, out int n) ? n + 1 : 1;
            }

            public FSharpList<StructuralMapNode> Nodes()
            {
                // Trailing slashes and backslashes are removed so the root is measured the same
                // way whichever form it was given in.
                string trimmed = root.TrimEnd('/', '\\');
                // Level is 0 for the root and otherwise the number of segments in the relative
                // path: with root "/data/" and folder "/data/m31/L", the relative path "m31/L"
                // gives 2. A folder outside the root gives a path starting with "..", and those
                // segments count too.
                lock (counts)
                    return ListModule.OfSeq(counts.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv =>
                        new StructuralMapNode(kv.Key, Path.GetRelativePath(trimmed, kv.Key) == "." ? 0 : Path.GetRelativePath(trimmed, kv.Key).Split('/', '\\').Length, kv.Value)));
            }
        }
    }

    /// <summary>Outcome of unfolding an ancestor root back into the roots it folded up.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class UnfoldResult
    {
        /// <summary>
        /// One shared NotFound instance; IsUnfoldNotFound tests the type, so it holds for any
        /// NotFound.
        /// </summary>
        public static UnfoldResult UnfoldNotFound { get; } = new NotFound();
        public static UnfoldResult NewUnfolded(FSharpList<string> roots) => new Unfolded(roots);
        public bool IsUnfoldNotFound => this is NotFound;

        internal sealed class NotFound : UnfoldResult { }

        public sealed class Unfolded : UnfoldResult
        {
            internal Unfolded(FSharpList<string> roots) { this.roots = roots; }
            public FSharpList<string> roots { get; }
        }
    }

    /// <summary>What applying a root's intake rules to its records would do.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class RuleRetroPreview
    {
        /// <summary>
        /// The four counts are stored as given; nothing checks that excluded, rehinted and
        /// untouched add up to total.
        /// </summary>
        public RuleRetroPreview(int total, int excluded, int rehinted, int untouched)
        {
            this.total = total;
            this.excluded = excluded;
            this.rehinted = rehinted;
            this.untouched = untouched;
        }

        public int total { get; }
        public int excluded { get; }
        public int rehinted { get; }
        public int untouched { get; }
    }

    /// <summary>A deletion the user has confirmed: only rejected frames, counted twice.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class ConfirmedFileDeletion
    {
        internal readonly FSharpList<string> _artifactIds;

        /// <summary>
        /// The constructor is private, so instances come only from NewConfirmedFileDeletion, which
        /// keeps the list as given.
        /// </summary>
        ConfirmedFileDeletion(FSharpList<string> artifactIds) { _artifactIds = artifactIds; }

        public static ConfirmedFileDeletion NewConfirmedFileDeletion(FSharpList<string> _artifactIds) => new ConfirmedFileDeletion(_artifactIds);
    }

    public static partial class OutputCoverage
    {
        /// <summary>A set of roots that one ancestor folder can replace; hzn is the ancestor's path.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class FoldUpGroup
        {
            public FoldUpGroup(string hzn, FSharpList<string> hzo)
            {
                this.hzn = hzn;
                this.hzo = hzo;
            }

            public string hzn { get; }
            public FSharpList<string> hzo { get; }
        }
    }

    /// <summary>
    /// ofRecord passes twenty record fields by position, so their order must match
    /// FrameGroupingMeta's constructor parameter for parameter.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class GroupingMeta
    {
        /// <summary>The header values equipment grouping looks at, taken from a record.</summary>
        public static FensaTor.PreProcessing.Grouping.FrameGroupingMeta ofRecord(ArtifactRecord r) =>
            new FensaTor.PreProcessing.Grouping.FrameGroupingMeta(r.bvc, r.bvd, r.bvu, r.bvt, r.bvw, r.bvx, r.bvy, r.bwa, r.bwb, r.bvv, r.bvl, r.bvz, r.bwg,
                r.bvh, r.bvi, r.bwf, r.bwh, r.bwi, r.bvn, r.bvo);
    }
}
