/*
 * Supplies the small function objects that CatalogIndex passes to F# collection functions when it
 * queries and maintains its index. They are predicates over ArtifactRecord, StoredEquipmentGroup,
 * ScanRunInfo and path strings, comparers that return a negative, zero or positive int,
 * projections, and actions that change the shared IndexState. Stateless ones share a single static
 * Instance. The rest capture their inputs in fields, set by a constructor or an object initializer
 * before Invoke runs. The removers work on IndexState's concurrent maps through TryRemove, so a
 * key that is already gone is simply skipped. The walk types start one reconcile walk per root on
 * the thread pool and pair each root with its task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;

namespace FensaTor.Desktop
{
    public static partial class CatalogIndex
    {
        /// Newest indexed record first.
        internal sealed partial class ArtifactRecordComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
                // The arguments go to DateTime.Compare as (b, a), so the record with the later bvb
                // sorts first. Equal bvb values compare as 0.
                return DateTime.Compare(b.bvb, a.bvb);
            }

            /// <summary>
            /// Holds no state, so one shared instance can serve every sort.
            /// </summary>
            internal static readonly ArtifactRecordComparer Instance = new ArtifactRecordComparer();
        }

        internal sealed class LacksEndDateFilter : FSharpFunc<ArtifactRecord, bool>
        {
            internal LacksEndDateFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // F# represents None as null to C#, so this is true exactly when bxt is None.
                return r.bxt == null;
            }

            internal static readonly LacksEndDateFilter Instance = new LacksEndDateFilter();
        }

        internal sealed class HasEndDateFilter : FSharpFunc<ArtifactRecord, bool>
        {
            internal HasEndDateFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // True when bxt is Some, whatever date it holds.
                return r.bxt != null;
            }

            internal static readonly HasEndDateFilter Instance = new HasEndDateFilter();
        }

        /// Latest archive date first.
        internal sealed class EndDateDescendingComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            internal EndDateDescendingComparer()
            {
            }

            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
                // F# generic comparison ranks None below any Some, and the arguments are swapped.
                // So Some values sort latest first and records whose bxt is None come last.
                // Example: a = None and b = Some d gives compare(Some d, None) = 1, which puts a
                // after b.
                return LanguagePrimitives.HashCompare.GenericComparisonIntrinsic<FSharpOption<DateTime>>(b.bxt, a.bxt);
            }

            internal static readonly EndDateDescendingComparer Instance = new EndDateDescendingComparer();
        }

        internal sealed class LacksEndDateCheck : FSharpFunc<ArtifactRecord, bool>
        {
            internal LacksEndDateCheck()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // The same test as LacksEndDateFilter: true when bxt is None.
                return r.bxt == null;
            }

            internal static readonly LacksEndDateCheck Instance = new LacksEndDateCheck();
        }

        internal sealed class HasSecondaryKeyFilter : FSharpFunc<ArtifactRecord, bool>
        {
            internal HasSecondaryKeyFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Only the presence of bwv matters; its value is not inspected.
                return r.bwv != null;
            }

            internal static readonly HasSecondaryKeyFilter Instance = new HasSecondaryKeyFilter();
        }

        internal sealed class LacksSecondaryKeyFilter : FSharpFunc<ArtifactRecord, bool>
        {
            internal LacksSecondaryKeyFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return r.bwv == null;
            }

            internal static readonly LacksSecondaryKeyFilter Instance = new LacksSecondaryKeyFilter();
        }

        internal sealed class HasWwwKeyFilter : FSharpFunc<ArtifactRecord, bool>
        {
            internal HasWwwKeyFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxf != null;
            }

            internal static readonly HasWwwKeyFilter Instance = new HasWwwKeyFilter();
        }

        internal sealed class IsFlaggedFilter : FSharpFunc<ArtifactRecord, bool>
        {
            internal IsFlaggedFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // bwu is a plain bool, so the record's own flag decides and no option unwrapping
                // is involved.
                return r.bwu;
            }

            internal static readonly IsFlaggedFilter Instance = new IsFlaggedFilter();
        }

        /// Unsubscribes a catalog change listener.
        internal sealed class AliasRemovalAction : FSharpFunc<Unit, Unit>
        {
            /// <summary>
            /// The IndexState whose subscribers map holds the listener. It is captured so the
            /// action can run long after the subscription was made.
            /// </summary>
            public IndexState Index;
            /// <summary>
            /// The key under which the listener sits in subscribers.
            /// </summary>
            public int id;

            internal AliasRemovalAction(IndexState index, int id)
            {
                this.Index = index;
                this.id = id;
            }

            public override Unit Invoke(Unit unit)
            {
                // TryRemove returns false for an absent key instead of throwing, so invoking the
                // action a second time does nothing.
                Index.subscribers.TryRemove(id, out _);
                // null is how F# Unit appears to C#.
                return null;
            }
        }

        internal sealed class EquipmentGroupMatcher : FSharpFunc<StoredEquipmentGroup, bool>
        {
            /// <summary>
            /// Grouping metadata of the frame being matched, reused for every group the predicate
            /// visits.
            /// </summary>
            public Grouping.FrameGroupingMeta meta;

            internal EquipmentGroupMatcher(Grouping.FrameGroupingMeta meta)
            {
                this.meta = meta;
            }

            public override bool Invoke(StoredEquipmentGroup g)
            {
                // Builds a Grouping.EquipmentGroup from the stored group's Id, Name, cgv and
                // RuleOverrides so that Grouping.groupMatches can decide. The stored group itself
                // is not changed.
                return Grouping.groupMatches(meta, new Grouping.EquipmentGroup(g.Id, g.Name, g.cgv, g.RuleOverrides));
            }
        }

        internal sealed class GroupIdMatcher : FSharpFunc<StoredEquipmentGroup, bool>
        {
            public string gid;

            internal GroupIdMatcher(string gid)
            {
                this.gid = gid;
            }

            public override bool Invoke(StoredEquipmentGroup g)
            {
                // string.Equals is ordinal and case-sensitive, and two nulls count as equal, so a
                // null gid matches a group whose Id is null.
                return string.Equals(g.Id, gid);
            }
        }

        /// Drops an artifact from both lookups, yielding its id and path.
        internal sealed class PathToIdRemover : FSharpFunc<string, FSharpOption<Tuple<string, string>>>
        {
            /// <summary>
            /// Set by the creator before Invoke; both byPath and byId live on it.
            /// </summary>
            public IndexState Index;

            public override FSharpOption<Tuple<string, string>> Invoke(string id)
            {
                // PathFor yields None (null) when no record is known for id, and then nothing is
                // removed.
                FSharpOption<Tuple<string, ArtifactRecord>> found = Index.PathFor(id);
                if (found == null)
                {
                    return null;
                }
                string path = found.Value.Item1;
                ArtifactRecord record = found.Value.Item2;
                // byPath is keyed by path and byId by the record's bux, so both removals are
                // needed to keep the two lookups in step. TryRemove quietly skips a key that
                // another caller already removed.
                Index.byPath.TryRemove(path, out _);
                Index.byId.TryRemove(record.bux, out _);
                // Returns the record's bux rather than the id argument, paired with the path.
                // Callers therefore see the key that was actually taken out of byId.
                return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(record.bux, path));
            }
        }

        internal sealed class TupleFirstSelector : FSharpFunc<Tuple<string, string>, string>
        {
            internal TupleFirstSelector()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                // Returns Item1 and discards Item2.
                return tupledArg.Item1;
            }

            internal static readonly TupleFirstSelector Instance = new TupleFirstSelector();
        }

        internal sealed class DuplicateAliasRemover : FSharpFunc<string, bool>
        {
            public IndexState Index;

            internal DuplicateAliasRemover(IndexState index)
            {
                this.Index = index;
            }

            public override bool Invoke(string p)
            {
                // TryRemove is true only when p was present and this call removed it. Used as a
                // filter, it keeps just the paths that actually left dupAliases.
                return Index.dupAliases.TryRemove(p, out _);
            }
        }

        internal sealed class RootPrefixMatcher2 : FSharpFunc<string, bool>
        {
            public string root;

            internal RootPrefixMatcher2(string root)
            {
                this.root = root;
            }

            public override bool Invoke(string p)
            {
                // The match ignores case and works on characters, not path segments. With root
                // "D:\a", a path under "D:\ab" also matches, so whether root ends in a separator
                // sets the scope.
                return p.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// A frame of the given night, instrument and telescope.
        internal sealed class SessionFrameMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            /// <summary>
            /// Only its date part takes part in matching; the time of day is ignored.
            /// </summary>
            public DateTime sessionDate;
            /// <summary>
            /// None matches only records whose bvu is None; a Some value is compared by value, as
            /// is telescope below.
            /// </summary>
            public FSharpOption<string> instrument;
            public FSharpOption<string> telescope;

            internal SessionFrameMatcher(DateTime sessionDate, FSharpOption<string> instrument, FSharpOption<string> telescope)
            {
                this.sessionDate = sessionDate;
                this.instrument = instrument;
                this.telescope = telescope;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Records whose bvc is not exactly "Frame" (ordinal, case-sensitive) are rejected
                // before any date work.
                if (!string.Equals(r.bvc, "Frame"))
                {
                    return false;
                }
                // bwq is an optional DateTime, and its time of day is dropped so captures compare
                // by calendar day. A None bwq stays None and never equals the Some built from
                // sessionDate.
                FSharpOption<DateTime> captureDay = r.bwq == null
                    ? null
                    : FSharpOption<DateTime>.Some(r.bwq.Value.Date);
                // All four must hold: same day, bxu None, bvu equal to instrument and bvt equal to
                // telescope, each option compared structurally. Example: a capture at 23:10 on the
                // session day matches, but one at 00:10 the following day does not.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<DateTime>>(captureDay, FSharpOption<DateTime>.Some(sessionDate.Date))
                    && r.bxu == null
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvu, instrument)
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvt, telescope);
            }
        }

        internal sealed class ExclusionFilter : FSharpFunc<StorageObject, bool>
        {
            /// <summary>
            /// The supplied predicate; true means the path is excluded.
            /// </summary>
            public FSharpFunc<string, bool> isExcluded;

            internal ExclusionFilter(FSharpFunc<string, bool> isExcluded)
            {
                this.isExcluded = isExcluded;
            }

            public override bool Invoke(StorageObject o)
            {
                // Negated, so objects whose Path the predicate excludes are dropped and all others
                // are kept.
                return !isExcluded.Invoke(o.Path);
            }
        }

        internal sealed class FileInfoToStorageObject : FSharpFunc<FileInfo, StorageObject>
        {
            internal FileInfoToStorageObject()
            {
            }

            public override StorageObject Invoke(FileInfo fi)
            {
                // Reads FullName, Length and LastWriteTimeUtc from the FileInfo. Length throws
                // FileNotFoundException if the file does not exist.
                return new StorageObject(fi.FullName, fi.Length, fi.LastWriteTimeUtc, null);
            }

            internal static readonly FileInfoToStorageObject Instance = new FileInfoToStorageObject();
        }

        internal sealed class SameRootRunFilter : FSharpFunc<ScanRunInfo, bool>
        {
            public IndexState Index;
            public string root;

            internal SameRootRunFilter(IndexState index, string root)
            {
                this.Index = index;
                this.root = root;
            }

            public override bool Invoke(ScanRunInfo r)
            {
                // Finished runs never match, whatever their root; only running ones reach
                // Index.sameRoot.
                if (r.IsRunning)
                {
                    return Index.sameRoot(r.RootPath, root);
                }
                return false;
            }
        }

        /// Scans before other runs, then newest first.
        internal sealed class ScanRunOrderComparer : OptimizedClosures.FSharpFunc<ScanRunInfo, ScanRunInfo, int>
        {
            internal ScanRunOrderComparer()
            {
            }

            public override int Invoke(ScanRunInfo a, ScanRunInfo b)
            {
                // Kind is compared with "scan" ordinally and case-sensitively.
                bool bIsScan = string.Equals(b.Kind, "scan");
                bool aIsScan = string.Equals(a.Kind, "scan");
                // The difference of the two flags is -1 when only a is a scan (a goes first) and 1
                // when only b is. It is 0 when both or neither are scans, and then StartedAt
                // decides.
                int byKind = (bIsScan ? 1 : 0) - (aIsScan ? 1 : 0);
                if (byKind != 0)
                {
                    return byKind;
                }
                // The swapped arguments make the later StartedAt sort first.
                return DateTime.Compare(b.StartedAt, a.StartedAt);
            }

            internal static readonly ScanRunOrderComparer Instance = new ScanRunOrderComparer();
        }

        internal sealed class ScanRunDateDescendingComparer : OptimizedClosures.FSharpFunc<ScanRunInfo, ScanRunInfo, int>
        {
            internal ScanRunDateDescendingComparer()
            {
            }

            public override int Invoke(ScanRunInfo a, ScanRunInfo b)
            {
                // The same order as the tie-break in ScanRunOrderComparer, without the kind check.
                return DateTime.Compare(b.StartedAt, a.StartedAt);
            }

            internal static readonly ScanRunDateDescendingComparer Instance = new ScanRunDateDescendingComparer();
        }

        internal sealed class ScanRunSameRootFilter : FSharpFunc<ScanRunInfo, bool>
        {
            public IndexState Index;
            public string root;

            internal ScanRunSameRootFilter(IndexState index, string root)
            {
                this.Index = index;
                this.root = root;
            }

            public override bool Invoke(ScanRunInfo r)
            {
                // A run must be running and have Kind "scan" before the root is checked, so
                // stopped runs and other kinds never reach sameRoot.
                if (r.IsRunning && string.Equals(r.Kind, "scan"))
                {
                    return Index.sameRoot(r.RootPath, root);
                }
                return false;
            }
        }

        internal sealed class SameRootScanFilter : FSharpFunc<ScanRunInfo, bool>
        {
            /// <summary>
            /// There is no constructor; the creator sets Index and root before Invoke.
            /// </summary>
            public IndexState Index;
            public string root;

            public override bool Invoke(ScanRunInfo r)
            {
                // The root test comes first. On a matching root, an interrupted run counts
                // whatever its Kind, and a running one counts only when its Kind is "scan".
                if (Index.sameRoot(r.RootPath, root))
                {
                    if (r.IsInterrupted)
                    {
                        return true;
                    }
                    if (r.IsRunning)
                    {
                        return string.Equals(r.Kind, "scan");
                    }
                    return false;
                }
                return false;
            }
        }

        internal sealed class DuplicateAliasKeyRemover : FSharpFunc<string, bool>
        {
            public IndexState Index;

            internal DuplicateAliasKeyRemover(IndexState index)
            {
                this.Index = index;
            }

            public override bool Invoke(string p)
            {
                // The same removal as DuplicateAliasRemover: true only when this call took p out
                // of dupAliases.
                return Index.dupAliases.TryRemove(p, out _);
            }
        }

        internal sealed class IdSetKeyValueFilter : FSharpFunc<KeyValuePair<string, CatalogStore.DuplicateAlias>, bool>
        {
            public HashSet<string> idSet;

            internal IdSetKeyValueFilter(HashSet<string> idSet)
            {
                this.idSet = idSet;
            }

            public override bool Invoke(KeyValuePair<string, CatalogStore.DuplicateAlias> kv)
            {
                // Keeps an entry when its alias points at an artifact id in idSet; the map key
                // itself is not consulted.
                return idSet.Contains(kv.Value.artifactIdValue);
            }
        }

        /// A progress callback that ignores its arguments.
        internal sealed class ArgumentUnitAction : OptimizedClosures.FSharpFunc<int, int, Unit>
        {
            internal ArgumentUnitAction()
            {
            }

            public override Unit Invoke(int done, int total)
            {
                // Returns Unit for any (done, total), so a walk given this callback reports its
                // progress nowhere.
                return null;
            }

            internal static readonly ArgumentUnitAction Instance = new ArgumentUnitAction();
        }

        /// One root's reconcile walk; true when it finished.
        internal sealed class WalkRootTask
        {
            /// <summary>
            /// Inputs captured for one walk; WalkRootStarter fills them from a root tuple.
            /// </summary>
            public IndexState Index;
            public CancellationToken CancelToken;
            public string root;
            public bool recursive;
            public FSharpList<IntakeRule> rules;
            public string kind;

            internal bool Invoke()
            {
                try
                {
                    // Passes "reconcile" as the walk mode along with the no-op progress callback.
                    // True is reached only when WalkRoot returns without throwing.
                    Index.WalkRoot(root, recursive, rules, kind, "reconcile", ArgumentUnitAction.Instance, CancelToken);
                    return true;
                }
                catch (Exception ex)
                {
                    // Every exception, OperationCanceledException included, is logged as a warning
                    // and turned into false. The task's Result then reports the failure in place
                    // of the walk's exception.
                    Index.logger.LogWarning(ex, "Reconcile walk of {Root} failed.", root);
                    return false;
                }
            }
        }

        internal sealed class WalkRootStarter : FSharpFunc<Tuple<string, bool, FSharpList<IntakeRule>, string>, Tuple<string, Task<bool>>>
        {
            public IndexState Index;
            public CancellationToken CancelToken;

            public override Tuple<string, Task<bool>> Invoke(Tuple<string, bool, FSharpList<IntakeRule>, string> tupledArg)
            {
                // The tuple items are the root, the recursive flag, the intake rules and the kind,
                // in that order.
                string root = tupledArg.Item1;
                WalkRootTask walk = new WalkRootTask
                {
                    Index = Index,
                    CancelToken = CancelToken,
                    root = root,
                    recursive = tupledArg.Item2,
                    rules = tupledArg.Item3,
                    kind = tupledArg.Item4
                };
                // Task.Run starts the walk on the thread pool at once, so the walks of several
                // roots run concurrently against the same IndexState. The root travels with its
                // task so each outcome can be matched back to its root.
                return new Tuple<string, Task<bool>>(root, Task.Run<bool>(new Func<bool>(walk.Invoke)));
            }
        }

        internal sealed class WalkTaskSelector : FSharpFunc<Tuple<string, Task<bool>>, Task>
        {
            internal WalkTaskSelector()
            {
            }

            public override Task Invoke(Tuple<string, Task<bool>> tupledArg)
            {
                // Widens Task<bool> to Task so the walks can be gathered as plain tasks.
                return tupledArg.Item2;
            }

            internal static readonly WalkTaskSelector Instance = new WalkTaskSelector();
        }

        /// A walk that succeeded on a root that still exists.
        internal sealed class DirectoryExistsCheck : FSharpFunc<Tuple<string, Task<bool>>, bool>
        {
            internal DirectoryExistsCheck()
            {
            }

            public override bool Invoke(Tuple<string, Task<bool>> tupledArg)
            {
                string root = tupledArg.Item1;
                Task<bool> walk = tupledArg.Item2;
                // Result blocks until the walk ends. A walk that failed inside WalkRoot yields
                // false here, and the directory is then not checked.
                if (walk.Result)
                {
                    try
                    {
                        // Any exception from the existence check counts as a missing root.
                        return Directory.Exists(root);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                return false;
            }

            internal static readonly DirectoryExistsCheck Instance = new DirectoryExistsCheck();
        }

        internal sealed class WalkTaskRootMatcher : FSharpFunc<Tuple<string, Task<bool>>, bool>
        {
            public string root;

            internal WalkTaskRootMatcher(string root)
            {
                this.root = root;
            }

            public override bool Invoke(Tuple<string, Task<bool>> tupledArg)
            {
                // Case-insensitive whole-string equality, not a prefix test, so only the exact
                // root matches, whatever its letter case.
                return tupledArg.Item1.Equals(root, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class TupleKeySelector : FSharpFunc<Tuple<string, Task<bool>>, string>
        {
            internal TupleKeySelector()
            {
            }

            public override string Invoke(Tuple<string, Task<bool>> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly TupleKeySelector Instance = new TupleKeySelector();
        }

        internal sealed class RecordRootPrefixMatcher : FSharpFunc<string, bool>
        {
            public ArtifactRecord Record;

            internal RecordRootPrefixMatcher(ArtifactRecord record)
            {
                this.Record = record;
            }

            public override bool Invoke(string root)
            {
                // buy is tested for each root that ListModule.Exists offers, using the same
                // case-insensitive character prefix rule.
                return Record.buy.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class RecordInRootListFilter : FSharpFunc<ArtifactRecord, bool>
        {
            public FSharpList<string> rootPaths;

            internal RecordInRootListFilter(FSharpList<string> rootPaths)
            {
                this.rootPaths = rootPaths;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                if (r.bxt == null)
                {
                    // Records with bxt Some are rejected first. Otherwise Exists stops at the
                    // first root that prefixes buy, and an empty rootPaths list yields false.
                    return ListModule.Exists<string>(new RecordRootPrefixMatcher(r), rootPaths);
                }
                return false;
            }
        }

        /// Longest string first.
        internal sealed class LengthDescendingComparer : OptimizedClosures.FSharpFunc<string, string, int>
        {
            internal LengthDescendingComparer()
            {
            }

            public override int Invoke(string a, string b)
            {
                // A null string counts as length 0, on either side.
                int lengthB = b?.Length ?? 0;
                int lengthA = a?.Length ?? 0;
                // Yields 1 when b is longer (a after b), -1 when a is longer, and 0 on equal
                // lengths. Example: a = "ab" and b = "abc" gives 1 - 0 = 1.
                return (lengthB > lengthA ? 1 : 0) - (lengthB < lengthA ? 1 : 0);
            }

            internal static readonly LengthDescendingComparer Instance = new LengthDescendingComparer();
        }

        internal sealed class PathPrefixMatcher : FSharpFunc<string, bool>
        {
            public string path;

            internal PathPrefixMatcher(string path)
            {
                this.path = path;
            }

            public override bool Invoke(string root)
            {
                // The same case-insensitive character prefix rule, with the path fixed and the
                // root varying per call.
                return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class NotCancelledFilter : FSharpFunc<string, bool>
        {
            public CancellationToken CancelToken;

            internal NotCancelledFilter(CancellationToken cancelToken)
            {
                this.CancelToken = cancelToken;
            }

            public override bool Invoke(string path)
            {
                // The path is ignored, and each call rereads the token. Once cancellation is
                // requested, every later element is rejected.
                return !CancelToken.IsCancellationRequested;
            }
        }

        internal sealed class PathRootPrefixMatcher : FSharpFunc<string, bool>
        {
            public string Path;

            internal PathRootPrefixMatcher(string path)
            {
                this.Path = path;
            }

            public override bool Invoke(string root)
            {
                return Path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class PathInRootListFilter : FSharpFunc<string, bool>
        {
            public FSharpList<string> rootPaths;

            internal PathInRootListFilter(FSharpList<string> rootPaths)
            {
                this.rootPaths = rootPaths;
            }

            public override bool Invoke(string p)
            {
                // Creates a PathRootPrefixMatcher for p. The result is true if any root in
                // rootPaths prefixes p, and false for an empty list.
                return ListModule.Exists<string>(new PathRootPrefixMatcher(p), rootPaths);
            }
        }

        internal sealed class UnarchivedRootFilter : FSharpFunc<ArtifactRecord, bool>
        {
            public string rootPath;

            internal UnarchivedRootFilter(string rootPath)
            {
                this.rootPath = rootPath;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // bxt must be None before buy is given the prefix check.
                if (r.bxt == null)
                {
                    return r.buy.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        internal sealed class SameRootRunSelector : FSharpFunc<ScanRunInfo, bool>
        {
            public IndexState Index;
            public string rootPath;

            internal SameRootRunSelector(IndexState index, string rootPath)
            {
                this.Index = index;
                this.rootPath = rootPath;
            }

            public override bool Invoke(ScanRunInfo r)
            {
                // Leaves root equality wholly to Index.sameRoot; run state and Kind are not
                // checked.
                return Index.sameRoot(r.RootPath, rootPath);
            }
        }

        internal sealed class ScanRunIncludedFilter : FSharpFunc<ScanRunInfo, bool>
        {
            internal ScanRunIncludedFilter()
            {
            }

            public override bool Invoke(ScanRunInfo r)
            {
                // Interrupted runs pass whatever their Kind, running ones pass only when Kind is
                // "scan", and all others are dropped.
                if (r.IsInterrupted)
                {
                    return true;
                }
                if (r.IsRunning)
                {
                    return string.Equals(r.Kind, "scan");
                }
                return false;
            }

            internal static readonly ScanRunIncludedFilter Instance = new ScanRunIncludedFilter();
        }

        internal sealed partial class KeyPrefixMatcher : FSharpFunc<string, bool>
        {
            public string Key;

            internal KeyPrefixMatcher(string key)
            {
                this.Key = key;
            }
        }

        /// Position of a root in the user's root order.
        internal sealed class RootOrderComparer : FSharpFunc<Tuple<string, RootEntry>, int>
        {
            /// <summary>
            /// The key sequence that RootOrderIndex searches.
            /// </summary>
            public FSharpList<string> orderedKeys;

            internal RootOrderComparer(FSharpList<string> orderedKeys)
            {
                this.orderedKeys = orderedKeys;
            }

            public override int Invoke(Tuple<string, RootEntry> tupledArg)
            {
                // Returns a sort key, not a pairwise comparison: the index that RootOrderIndex
                // reports for the tuple's first item within orderedKeys. The RootEntry is not
                // looked at.
                return RootOrderIndex(orderedKeys, tupledArg.Item1);
            }
        }

        internal sealed class RecordRootPrefixFilter : FSharpFunc<ArtifactRecord, bool>
        {
            public string root;

            internal RecordRootPrefixFilter(string root)
            {
                this.root = root;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Unlike UnarchivedRootPrefixFilter, this matches records whatever their bxt.
                return r.buy.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class UnarchivedRootPrefixFilter : FSharpFunc<ArtifactRecord, bool>
        {
            public string root;

            internal UnarchivedRootPrefixFilter(string root)
            {
                this.root = root;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Records with bxt Some are dropped before the prefix test on buy.
                if (r.bxt == null)
                {
                    return r.buy.StartsWith(root, StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        internal sealed partial class ArchivedSkipCounter : FSharpFunc<Unit, Unit>
        {
            public IndexState Index;
            /// <summary>
            /// An F# ref cell, so every holder of the same FSharpRef sees the tally change.
            /// </summary>
            public FSharpRef<int> archivedSkipped;
            public string runId;
        }
    }
}
