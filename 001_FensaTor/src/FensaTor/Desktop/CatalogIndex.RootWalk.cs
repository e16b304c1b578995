/*
 * Scans one directory root into the catalog index and supplies the small function objects the
 * index uses to filter files, pick per-root hints, test records and order roots. WalkRoot pulls
 * storage objects from EnumerateRoot until the token is cancelled and passes each one to a
 * visitor. The visitor shares mutable counters and a task list with WalkRoot. After waiting on
 * those tasks, WalkRoot closes the scan run and emits a digest and telemetry. FileTreeEnumerator
 * yields a root's own files, then walks each top-level subdirectory as its own queue, one
 * directory per queue per round. The root matchers test a path against root keys by
 * case-insensitive prefix, and the comparers order longer keys first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace FensaTor.Desktop;

public static partial class CatalogIndex
{
    internal partial class IndexState
    {
        /// <summary>
        /// Decides what an existing record needs when the rules are applied again to it. An
        /// excluded r.buy gives RetroExclude. Otherwise a hint for the path gives RetroHint only
        /// when r.bve is exactly "Ok" and r.bvd differs from the hint. For example, hint "X" with
        /// bve "Ok" and bvd "Y" gives RetroHint("X"), while the same hint with any other bve gives
        /// RetroNone.
        /// </summary>
        internal RuleRetroAction RetroActionFor(ArtifactRecord r)
        {
            var @this = this;
            // Exclusion is checked before hints, so an excluded path never produces a hint action
            // even if a hint also exists.
            if (@this.IsExcludedPath(r.buy))
                return RuleRetroAction.RetroExclude;
            FSharpOption<string> hint = @this.HintForPath(r.buy);
            if (hint != null)
            {
                FSharpOption<string> someHint = hint;
                var value = someHint.Value;
                bool differs;
                // Both comparisons are ordinal, so "ok" or a bvd that differs from the hint only
                // in case still count as different values.
                if (string.Equals(r.bve, "Ok", StringComparison.Ordinal))
                {
                    value = someHint.Value;
                    differs = !string.Equals(r.bvd, value, StringComparison.Ordinal);
                }
                else
                    differs = false;
                if (differs)
                {
                    value = someHint.Value;
                    return RuleRetroAction.NewRetroHint(value);
                }
            }
            return RuleRetroAction.RetroNone;
        }
        /// <summary>
        /// Scans one root on the lane chosen for kind and root and records the run under a fresh
        /// run id. Cancellation stops new objects from being pulled, but the run is still ended and
        /// telemetry is still sent. The progress callback, rules and recursive flag are handed on
        /// to the visitor and to EnumerateRoot.
        /// </summary>
        internal void WalkRoot(string root, bool recursive, FSharpList<IntakeRule> rules, string kind, string trigger, FSharpFunc<int, FSharpFunc<int, Unit>> progress, CancellationToken ct)
        {
            var @this = this;
            var perf = PerfConfig.load();
            Stopwatch stopwatch = Stopwatch.StartNew();
            // These counters are reference cells shared with the visitor, which updates them as it
            // works. They are read only after all dispatched tasks have been waited on.
            FSharpRef<int> visitedCount = new FSharpRef<int>(0);
            FSharpRef<int> dispatchedCount = new FSharpRef<int>(0);
            FSharpRef<int> errorCount = new FSharpRef<int>(0);
            FSharpRef<int> addedCount = new FSharpRef<int>(0);
            FSharpRef<int> skippedCount = new FSharpRef<int>(0);
            FSharpRef<int> archivedSkippedCount = new FSharpRef<int>(0);
            var handles = new System.Collections.Generic.List<Task>();
            // perf.cew is passed to laneFor together with kind and root. The lane's activeRoots
            // count is changed with Interlocked because several roots can share one lane at the
            // same time.
            ScanLane lane = @this.laneFor(kind, root, perf.cew);
            int activeRoots = Interlocked.Increment(ref lane.activeRoots);
            // The run id links the structural map builder, the archived-skip counter and
            // EndScanRun to this one scan.
            string runId = @this.BeginScanRun(root, trigger);
            FSharpOption<StructuralMap.Builder> mapBuilder = @this.ScanMapBuilder(runId);
            // The flush callback adds to archivedSkippedCount for this run while EnumerateRoot
            // works.
            var onFlush = new ArchivedSkipCounter(this, archivedSkippedCount, runId);
            try
            {
                // TakeWhile checks the token before each object, so once cancellation is requested
                // no further objects are handed to the visitor. The visitor adds any tasks it
                // starts to handles.
                SeqModule.Iterate((FSharpFunc<StorageObject, Unit>)new StorageObjectVisitor(this, root, progress, ct, visitedCount, dispatchedCount, errorCount, addedCount, skippedCount, handles, lane, runId, mapBuilder), SeqModule.TakeWhile((FSharpFunc<StorageObject, bool>)new CancellationStopPredicate(ct), @this.EnumerateRoot(root, recursive, rules, onFlush)));
                try
                {
                    // Exceptions from the dispatched tasks, including cancellations, are caught
                    // and dropped here, so the finally block and the telemetry below still run.
                    Task.WaitAll(handles.ToArray());
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // EndScanRun gets the cancellation flag, and the decrement below keeps activeRoots
                // balanced even if enumeration throws.
                @this.EndScanRun(runId, ct.IsCancellationRequested);
                activeRoots = Interlocked.Decrement(ref lane.activeRoots);
            }
            // A digest is produced only for runs that were not cancelled.
            if (!ct.IsCancellationRequested)
                scanDigestSink.Invoke(new ScanDigest(root, trigger, DateTime.UtcNow, visitedCount.contents, addedCount.contents, skippedCount.contents, 0, errorCount.contents, archivedSkippedCount.contents));
            // Telemetry is sent for every run that gets this far, cancelled or not, with the
            // elapsed seconds and the lane's kind and size.
            scanRunSink.Invoke(new ScanRunTelemetry(root, trigger, lane.kind, visitedCount.contents, dispatchedCount.contents, errorCount.contents, stopwatch.Elapsed.TotalSeconds, lane.size, ct.IsCancellationRequested));
        }
        /// <summary>
        /// Returns true only when the alias's artifact id maps to a canonical path, that path has a
        /// record, and that record's bxt is null. A miss at either lookup gives false.
        /// </summary>
        internal bool aliasHolderLive(CatalogStore.DuplicateAlias a)
        {
            string canon = null;
            if (!byId.TryGetValue(a.artifactIdValue, out canon))
                return false;
            ArtifactRecord r = null;
            return byPath.TryGetValue(canon, out r) ? object.ReferenceEquals(r.bxt, null) : false;
        }
        /// <summary>
        /// The database row in "duplicate_aliases" is deleted only when the path was present in the
        /// in-memory dupAliases map. If the path is absent from memory, nothing is deleted.
        /// </summary>
        internal void dropAlias(string path)
        {
            if (dupAliases.TryRemove(path, out _))
            {
                db.GetCollection<CatalogStore.DuplicateAlias>("duplicate_aliases", LiteDB.BsonAutoId.ObjectId).Delete(new LiteDB.BsonValue(path));
            }
        }
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal void recordMutation(string kind, int count)
        {
            if (count > 0)
            {
                mutationRing.Enqueue(new MutationEvent(DateTime.UtcNow, kind, count));
                while (mutationRing.Count > 50)
                {
                    MutationEvent _ = mutationRing.Dequeue();
                }
            }
        }
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal bool sameRoot(string a, string b)
        {
            return a.Equals(b, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Forgets a run in all three per-run tables. This method takes no lock itself.
        /// </summary>
        internal void releaseScanRunUnsafe(string runId)
        {
            scanRuns.Remove(runId);
            scanCommitted.Remove(runId);
            scanMaps.Remove(runId);
        }
    }

    /// <summary>
    /// Turns a path into Some FileInfo only when its extension is supported and its full path is
    /// not excluded. Any exception while building the FileInfo, such as one from a malformed path,
    /// gives None, so bad paths are dropped rather than thrown.
    /// </summary>
    [Serializable]
    internal sealed class ExcludedFileFilter : FSharpFunc<string, FSharpOption<System.IO.FileInfo>>
    {
        public FSharpFunc<string, bool> isExcluded;
        [DebuggerNonUserCode]
        internal ExcludedFileFilter(FSharpFunc<string, bool> isExcluded)
        {
            this.isExcluded = isExcluded;
        }

        public override FSharpOption<System.IO.FileInfo> Invoke(string p)
        {
            FSharpOption<System.IO.FileInfo> result;
            try
            {
                var fi = new FileInfo(p);
                if (FrameFormats.isSupportedExtension(fi.Extension) && !isExcluded.Invoke(fi.FullName))
                    result = FSharpOption<System.IO.FileInfo>.Some(fi);
                else
                    result = null;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }
    }

    /// <summary>
    /// Lazy file walk driven by state2. In state 0 it starts, in states 1–2 it yields the root's
    /// files, and in state 3 it picks the next queue. In states 4–5 it yields a directory's files,
    /// state 6 means subdirectories are being queued, and state 7 means it has finished.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class FileTreeEnumerator : GeneratedSequenceBase<System.IO.FileInfo>
    {
        public string root;
        public bool recursive;
        public FSharpFunc<string, bool> isExcluded;
        public System.IO.EnumerationOptions shallow;
        /// <summary>
        /// Holds one queue for each top-level subdirectory of the root. remaining counts the queues
        /// that have not yet run empty.
        /// </summary>
        public Queue<string>[] frontiers;
        public FSharpRef<int> remaining;
        public Queue<string> q;
        public string dir;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<System.IO.FileInfo> @enum;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Queue<string>> enum0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<System.IO.FileInfo> enum1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<string> enum2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int state2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public System.IO.FileInfo current;

        public FileTreeEnumerator(string root, bool recursive, FSharpFunc<string, bool> isExcluded, System.IO.EnumerationOptions shallow, Queue<string>[] frontiers, FSharpRef<int> remaining, Queue<string> q, string dir, IEnumerator<System.IO.FileInfo> @enum, IEnumerator<Queue<string>> enum0, IEnumerator<System.IO.FileInfo> enum1, IEnumerator<string> enum2, int state2, System.IO.FileInfo current)
        {
            this.root = root;
            this.recursive = recursive;
            this.isExcluded = isExcluded;
            this.shallow = shallow;
            this.frontiers = frontiers;
            this.remaining = remaining;
            this.q = q;
            this.dir = dir;
            this.@enum = @enum;
            this.enum0 = enum0;
            this.enum1 = enum1;
            this.enum2 = enum2;
            this.state2 = state2;
            this.current = current;
        }
        /// <summary>
        /// Sets current and returns 1 for each file. It returns 0 at the end, and also at once when
        /// the root directory does not exist.
        /// </summary>
        public override int GenerateNext(ref IEnumerable<System.IO.FileInfo> next)
        {
            while (true)
            {
                switch (state2)
                {
                    case 0:
                        if (!Directory.Exists(root))
                            break;
                        @enum = ((IEnumerable<System.IO.FileInfo>)CatalogIndex.EnumerateFilesSafe(isExcluded, shallow, root)).GetEnumerator();
                        state2 = 1;
                        continue;
                    case 1:
                    case 2:
                        if (@enum.MoveNext())
                        {
                            state2 = 2;
                            current = @enum.Current;
                            return 1;
                        }
                        state2 = 7;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.IO.FileInfo>>(@enum);
                        @enum = null;
                        // A non-recursive walk stops after the root's own files.
                        if (!recursive)
                            break;
                        var directories = CatalogIndex.EnumerateDirectoriesSafe(shallow, root);
                        if (directories == null)
                            throw new ArgumentNullException("array");
                        // Each top-level subdirectory seeds its own queue, so each subtree is
                        // walked in its own queue.
                        Queue<string>[] queues = new Queue<string>[directories.Length];
                        for (int index = 0; index < queues.Length; ++index)
                        {
                            Queue<string> queue = new Queue<string>();
                            queue.Enqueue(directories[index]);
                            queues[index] = queue;
                        }
                        frontiers = queues;
                        remaining = new FSharpRef<int>(frontiers.Length);
                        // A root with no subdirectories ends here.
                        if (remaining.contents > 0)
                        {
                            enum0 = ((IEnumerable<Queue<string>>)frontiers).GetEnumerator();
                            state2 = 3;
                            continue;
                        }
                        remaining = null;
                        frontiers = null;
                        break;
                    case 3:
                        // One pass over frontiers takes one directory from each non-empty queue.
                        // Empty queues are skipped without touching remaining.
                        if (enum0.MoveNext())
                        {
                            q = enum0.Current;
                            if (q.Count > 0)
                            {
                                dir = q.Dequeue();
                                enum1 = ((IEnumerable<System.IO.FileInfo>)CatalogIndex.EnumerateFilesSafe(isExcluded, shallow, dir)).GetEnumerator();
                                state2 = 4;
                                continue;
                            }
                            q = null;
                            continue;
                        }
                        state2 = 7;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Queue<string>>>(enum0);
                        enum0 = null;
                        // Another round starts while any queue still has directories.
                        if (remaining.contents > 0)
                        {
                            enum0 = ((IEnumerable<Queue<string>>)frontiers).GetEnumerator();
                            state2 = 3;
                            continue;
                        }
                        remaining = null;
                        frontiers = null;
                        break;
                    case 4:
                    case 5:
                        if (enum1.MoveNext())
                        {
                            state2 = 5;
                            current = enum1.Current;
                            return 1;
                        }
                        state2 = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.IO.FileInfo>>(enum1);
                        enum1 = null;
                        // Subdirectories of dir join the same queue, so each subtree is walked
                        // breadth-first. For example, with top-level A (holding A1) and B: round 1
                        // yields A's and B's files and queues A1, and B empties so remaining goes
                        // from 2 to 1. Round 2 yields A1's files, A empties, remaining reaches 0
                        // and the walk ends.
                        enum2 = ((IEnumerable<string>)CatalogIndex.EnumerateDirectoriesSafe(shallow, dir)).GetEnumerator();
                        state2 = 6;
                        while (enum2.MoveNext())
                        {
                            q.Enqueue(enum2.Current);
                        }
                        state2 = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(enum2);
                        enum2 = null;
                        // A queue is counted off only once, at the moment its last directory is
                        // taken and it gains no children. On later rounds it is skipped.
                        if (q.Count == 0)
                            remaining.contents = remaining.contents - 1;
                        dir = null;
                        q = null;
                        continue;
                    default:
                        break;
                }
                state2 = 7;
                current = null;
                return 0;
            }
        }
        /// <summary>
        /// Disposes whichever enumerators are open in the current state and moves the state towards
        /// 7. The last exception raised while disposing is rethrown after cleanup completes.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (state2 != 7)
            {
                try
                {
                    if (state2 == 6)
                    {
                        state2 = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(enum2);
                    }
                    else if (state2 == 4 || state2 == 5)
                    {
                        state2 = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.IO.FileInfo>>(enum1);
                    }
                    if (state2 == 1 || state2 == 2)
                    {
                        state2 = 7;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.IO.FileInfo>>(@enum);
                    }
                    else if (state2 != 0 && state2 != 7)
                    {
                        state2 = 7;
                        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Queue<string>>>(enum0);
                    }
                    state2 = 7;
                    current = null;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            if (object.ReferenceEquals(error, null))
                return;
            throw error;
        }
        /// <summary>
        /// Reports true in every state between start and finish, when an enumerator may still be
        /// open and Close has work to do.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                switch (state2)
                {
                    case 0:
                    case 7:
                        return false;
                    default:
                        return true;
                }
            }
        }
        [DebuggerNonUserCode]
        public override System.IO.FileInfo LastGenerated => current;

        [DebuggerNonUserCode]
        public override IEnumerator<System.IO.FileInfo> GetFreshEnumerator()
        {
            return new FileTreeEnumerator(root, recursive, isExcluded, shallow, null, null, null, null, null, null, null, null, 0, null);
        }
    }

    /// <summary>
    /// Accepts timestamps at most 5 seconds before now. With now at 12:00:10, a t of 12:00:06 gives
    /// 4 seconds and passes. Any t later than now gives a negative gap and also passes.
    /// </summary>
    [Serializable]
    internal sealed class RecentTimestampFilter : FSharpFunc<DateTime, bool>
    {
        public DateTime now;
        [DebuggerNonUserCode]
        internal RecentTimestampFilter(DateTime now)
        {
            this.now = now;
        }

        public override bool Invoke(DateTime t)
        {
            var elapsed = now - t;
            return elapsed.TotalSeconds <= 5.0;
        }
    }

    /// <summary>
    /// Passes each delta to notifyWith tagged with the captured origin.
    /// </summary>
    [Serializable]
    internal sealed class CatalogDeltaForwarder : FSharpFunc<CatalogDelta, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IndexState @this;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DeltaOrigin origin;
        public override Unit Invoke(CatalogDelta delta)
        {
            @this.notifyWith(origin, delta);
            return null;
        }
    }

    /// <summary>
    /// Behaves exactly like CatalogDeltaForwarder: the captured origin is passed with each delta to
    /// notifyWith.
    /// </summary>
    [Serializable]
    internal sealed class CatalogDeltaRelay : FSharpFunc<CatalogDelta, Unit>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IndexState @this;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DeltaOrigin origin;
        public override Unit Invoke(CatalogDelta delta)
        {
            @this.notifyWith(origin, delta);
            return null;
        }
    }

    /// <summary>
    /// Gives three outcomes for one root. None means neither the rules nor a fallback hint apply,
    /// Some(None) means the root's rules exclude the path, and Some(Some s) is a hint. That hint
    /// comes from a rule verdict, or from the root's own hint when no rule matched. The root's
    /// rules are compiled again on every call.
    /// </summary>
    [Serializable]
    internal sealed class RootHintSelector : FSharpFunc<KeyValuePair<string, RootEntry>, FSharpOption<FSharpOption<string>>>
    {
        public string path;
        [DebuggerNonUserCode]
        internal RootHintSelector(string path)
        {
            this.path = path;
        }

        public override FSharpOption<FSharpOption<string>> Invoke(KeyValuePair<string, RootEntry> kv)
        {
            FSharpOption<IntakeRules.Verdict> verdict = IntakeRules.compile(kv.Value.rules).Invoke(path);
            string str;
            if (verdict == null)
            {
                var fallback = kv.Value.hint;
                if (fallback == null)
                    return null;
                str = fallback.Value;
                return FSharpOption<FSharpOption<string>>.Some(FSharpOption<string>.Some(str));
            }
            if (verdict.Value is IntakeRules.Verdict._Exclude)
                return FSharpOption<FSharpOption<string>>.Some((FSharpOption<string>)null);
            // Any verdict other than exclude is read as a Hint and its _subtype is used.
            str = ((IntakeRules.Verdict.Hint)verdict.Value)._subtype;
            return FSharpOption<FSharpOption<string>>.Some(FSharpOption<string>.Some(str));
        }
    }

    /// <summary>
    /// Tests whether path begins with the root key, ignoring case. For example, "C:\Photos\a.jpg"
    /// matches the key "c:\photos".
    /// </summary>
    [Serializable]
    internal sealed class RootPrefixMatcher : FSharpFunc<KeyValuePair<string, RootEntry>, bool>
    {
        public string path;
        [DebuggerNonUserCode]
        internal RootPrefixMatcher(string path)
        {
            this.path = path;
        }

        public override bool Invoke(KeyValuePair<string, RootEntry> kv)
        {
            return path.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Returns 1 when b's key is longer, -1 when it is shorter and 0 when they are equal. Sorting
    /// with it therefore puts longer root keys first. For example, key lengths 5 and 9 give 1, so
    /// the 9-character key comes first.
    /// </summary>
    [Serializable]
    internal sealed class RootKeyLengthComparer : OptimizedClosures.FSharpFunc<KeyValuePair<string, RootEntry>, KeyValuePair<string, RootEntry>, int>
    {
        [DebuggerNonUserCode]
        internal RootKeyLengthComparer()
        {
        }

        public override int Invoke(KeyValuePair<string, RootEntry> a, KeyValuePair<string, RootEntry> b)
        {
            int lengthB = b.Key.Length;
            int lengthA = a.Key.Length;
            return (lengthB > lengthA ? 1 : 0) - (lengthB < lengthA ? 1 : 0);
        }
        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly CatalogIndex.RootKeyLengthComparer Instance = new CatalogIndex.RootKeyLengthComparer();
    }

    /// <summary>
    /// The same prefix test as RootPrefixMatcher, applied only to roots that carry an
    /// equipmentGroupHint.
    /// </summary>
    [Serializable]
    internal sealed class RootEntryPrefixMatcher : FSharpFunc<KeyValuePair<string, RootEntry>, bool>
    {
        public string path;
        [DebuggerNonUserCode]
        internal RootEntryPrefixMatcher(string path)
        {
            this.path = path;
        }

        public override bool Invoke(KeyValuePair<string, RootEntry> kv)
        {
            bool value;
            // Roots with a null equipmentGroupHint never match, whatever their prefix.
            if (!object.ReferenceEquals(kv.Value.equipmentGroupHint, null))
                value = path.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase);
            else
                value = false;
            return value;
        }
    }

    /// <summary>
    /// Gives the same longest-key-first ordering as RootKeyLengthComparer.
    /// </summary>
    [Serializable]
    internal sealed class RootKeyLengthSorter : OptimizedClosures.FSharpFunc<KeyValuePair<string, RootEntry>, KeyValuePair<string, RootEntry>, int>
    {
        [DebuggerNonUserCode]
        internal RootKeyLengthSorter()
        {
        }

        public override int Invoke(KeyValuePair<string, RootEntry> a, KeyValuePair<string, RootEntry> b)
        {
            int lengthB = b.Key.Length;
            int lengthA = a.Key.Length;
            return (lengthB > lengthA ? 1 : 0) - (lengthB < lengthA ? 1 : 0);
        }
        internal static readonly CatalogIndex.RootKeyLengthSorter Instance = new CatalogIndex.RootKeyLengthSorter();
    }

    /// <summary>
    /// The same case-insensitive prefix test as RootPrefixMatcher.
    /// </summary>
    [Serializable]
    internal sealed class RootPrefixTest : FSharpFunc<KeyValuePair<string, RootEntry>, bool>
    {
        public string path;
        [DebuggerNonUserCode]
        internal RootPrefixTest(string path)
        {
            this.path = path;
        }

        public override bool Invoke(KeyValuePair<string, RootEntry> kv)
        {
            return path.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Another longest-key-first comparer, identical in result to RootKeyLengthComparer.
    /// </summary>
    [Serializable]
    internal sealed class RootKeyLengthRanker : OptimizedClosures.FSharpFunc<KeyValuePair<string, RootEntry>, KeyValuePair<string, RootEntry>, int>
    {
        [DebuggerNonUserCode]
        internal RootKeyLengthRanker()
        {
        }

        public override int Invoke(KeyValuePair<string, RootEntry> a, KeyValuePair<string, RootEntry> b)
        {
            int lengthB = b.Key.Length;
            int lengthA = a.Key.Length;
            return (lengthB > lengthA ? 1 : 0) - (lengthB < lengthA ? 1 : 0);
        }
        internal static readonly CatalogIndex.RootKeyLengthRanker Instance = new CatalogIndex.RootKeyLengthRanker();
    }

    /// <summary>
    /// The same case-insensitive prefix test as RootPrefixMatcher.
    /// </summary>
    [Serializable]
    internal sealed class RootPrefixCheck : FSharpFunc<KeyValuePair<string, RootEntry>, bool>
    {
        public string path;
        [DebuggerNonUserCode]
        internal RootPrefixCheck(string path)
        {
            this.path = path;
        }

        public override bool Invoke(KeyValuePair<string, RootEntry> kv)
        {
            return path.StartsWith(kv.Key, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Another longest-key-first comparer, identical in result to RootKeyLengthComparer.
    /// </summary>
    [Serializable]
    internal sealed class RootKeyLengthOrderer : OptimizedClosures.FSharpFunc<KeyValuePair<string, RootEntry>, KeyValuePair<string, RootEntry>, int>
    {
        [DebuggerNonUserCode]
        internal RootKeyLengthOrderer()
        {
        }

        public override int Invoke(KeyValuePair<string, RootEntry> a, KeyValuePair<string, RootEntry> b)
        {
            int lengthB = b.Key.Length;
            int lengthA = a.Key.Length;
            return (lengthB > lengthA ? 1 : 0) - (lengthB < lengthA ? 1 : 0);
        }
        internal static readonly CatalogIndex.RootKeyLengthOrderer Instance = new CatalogIndex.RootKeyLengthOrderer();
    }

    /// <summary>
    /// Returns true for records that fall outside the scope for their own path. The scope pair
    /// comes from ScopeForPath(r.buy) and is checked against r.bvc and r.bvd.
    /// </summary>
    [Serializable]
    internal sealed class ScopeExclusionTest : FSharpFunc<ArtifactRecord, bool>
    {
        public IndexState @this;
        public override bool Invoke(ArtifactRecord r)
        {
            var tuple = this.@this.ScopeForPath(r.buy);
            FSharpList<string> second = tuple.Item2;
            var first = tuple.Item1;
            return !IntakeScope.includes(first, second, r.bvc, r.bvd);
        }
    }

    /// <summary>
    /// Returns true only when bxt is null, bve is exactly "Ok", and buy starts with root ignoring
    /// case. All three must hold.
    /// </summary>
    [Serializable]
    internal sealed class LiveOkRecordUnderRoot : FSharpFunc<ArtifactRecord, bool>
    {
        public string root;
        [DebuggerNonUserCode]
        internal LiveOkRecordUnderRoot(string root)
        {
            this.root = root;
        }

        public override bool Invoke(ArtifactRecord r)
        {
            if (object.ReferenceEquals(r.bxt, null))
            {
                if (string.Equals(r.bve, "Ok", StringComparison.Ordinal))
                    return r.buy.StartsWith(root, StringComparison.OrdinalIgnoreCase);
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Keeps records whose bxt is null, which is the same null test that aliasHolderLive and
    /// LiveOkRecordUnderRoot apply.
    /// </summary>
    [Serializable]
    internal sealed class UnaliasedRecordTest : FSharpFunc<ArtifactRecord, bool>
    {
        [DebuggerNonUserCode]
        internal UnaliasedRecordTest()
        {
        }

        public override bool Invoke(ArtifactRecord r) => object.ReferenceEquals(r.bxt, null);
        internal static readonly CatalogIndex.UnaliasedRecordTest Instance = new CatalogIndex.UnaliasedRecordTest();
    }

    [Serializable]
    internal sealed partial class ArtifactRecordComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
    {
        /// <summary>
        /// The comparer holds no captured state.
        /// </summary>
        [DebuggerNonUserCode]
        internal ArtifactRecordComparer()
        {
        }
    }
}
