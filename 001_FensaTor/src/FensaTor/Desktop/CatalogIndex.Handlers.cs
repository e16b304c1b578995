/*
 * Implements as F# function objects the operations the catalog index exposes: reads over
 * IndexState, adding, folding, unfolding, reordering, pausing, resuming, clearing and rescanning
 * roots, applying rules, deleting files, disposing, and the per-object scan step. Each object
 * holds references to shared state rather than copies: IndexState and its gate lock, the
 * rootsGeneration ref cell, the watcher gate, the disposed flag, and concurrent dictionaries of
 * folds and background runs. Handlers built over the same objects therefore see each other's
 * changes. Several handlers bump rootsGeneration while locking the ref cell itself, and
 * CurrentRootsGeneration reads it under that same lock. Where config changes, the CatalogConfig
 * call comes first and StorageSource is then reconfigured from the reloaded config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    // The functions CatalogIndex.create hands to Catalog, in Catalog's field order.
    public static partial class CatalogIndex
    {
        [Serializable]
        internal sealed class AllArtifacts : FSharpFunc<Unit, FSharpList<ArtifactRecord>>
        {
            public IndexState state;
            internal AllArtifacts(IndexState state) { this.state = state; }
            /// <summary>
            /// Ignores its Unit argument and asks the state on every call, so each invocation
            /// reflects the index as it is at that moment.
            /// </summary>
            public override FSharpList<ArtifactRecord> Invoke(Unit _) => state.All();
        }

        [Serializable]
        internal sealed class ArtifactById : FSharpFunc<string, FSharpOption<ArtifactRecord>>
        {
            public IndexState state;
            internal ArtifactById(IndexState state) { this.state = state; }
            public override FSharpOption<ArtifactRecord> Invoke(string id) => state.ById(id);
        }

        [Serializable]
        internal sealed class ArtifactCount : FSharpFunc<Unit, int>
        {
            public IndexState state;
            internal ArtifactCount(IndexState state) { this.state = state; }
            /// <summary>
            /// Reads state.Count fresh on each invocation.
            /// </summary>
            public override int Invoke(Unit _) => state.Count;
        }

        [Serializable]
        internal sealed class DeletedArtifacts : FSharpFunc<Unit, FSharpList<ArtifactRecord>>
        {
            public IndexState state;
            internal DeletedArtifacts(IndexState state) { this.state = state; }
            public override FSharpList<ArtifactRecord> Invoke(Unit _) => state.Deleted();
        }

        [Serializable]
        internal sealed class ArtifactByIdIncludingDeleted : FSharpFunc<string, FSharpOption<ArtifactRecord>>
        {
            public IndexState state;
            internal ArtifactByIdIncludingDeleted(IndexState state) { this.state = state; }
            public override FSharpOption<ArtifactRecord> Invoke(string id) => state.ByIdIncludingDeleted(id);
        }

        /// <summary>GetRoots: the status of every library root.</summary>
        [Serializable]
        internal sealed class ArtifactRecorder : FSharpFunc<Unit, FSharpList<RootStatus>>
        {
            public IndexState state;
            internal ArtifactRecorder(IndexState state) { this.state = state; }
            public override FSharpList<RootStatus> Invoke(Unit _) => state.RootStatuses();
        }

        [Serializable]
        internal sealed class CurrentRootsGeneration : FSharpFunc<Unit, int>
        {
            public FSharpRef<int> rootsGeneration;
            internal CurrentRootsGeneration(FSharpRef<int> rootsGeneration) { this.rootsGeneration = rootsGeneration; }

            public override int Invoke(Unit _)
            {
                // Locks the ref cell itself, the same object the reorder, unfold and update
                // handlers lock when they increment it, so a read never interleaves with an
                // increment.
                lock (rootsGeneration)
                    return rootsGeneration.contents;
            }
        }

        /// <summary>AddCloudSource: persists the root and its secret and registers it (no scan).</summary>
        [Serializable]
        internal sealed class ReconcileLogger : FSharpFunc<Tuple<LibraryRoot, SourceSecret>, FSharpOption<string>>
        {
            public ILogger logger;
            public IndexState state;
            internal ReconcileLogger(ILogger logger, IndexState state) { this.logger = logger; this.state = state; }

            public override FSharpOption<string> Invoke(Tuple<LibraryRoot, SourceSecret> tupledArg)
            {
                LibraryRoot root = tupledArg.Item1;
                FSharpOption<string> id = CatalogConfig.addCloudSource(root, tupledArg.Item2);
                // When registration fails, state, watchers and StorageSource are left untouched
                // and None is returned.
                if (id == null)
                {
                    logger.LogWarning("AddCloudSource: could not register {Root}.", root.id);
                    return null;
                }
                lock (state.gate)
                {
                    // An id already present keeps its existing entry, along with that entry's
                    // watcher and paused flag, instead of being replaced by a fresh one.
                    if (!state.rootEntries.ContainsKey(id.Value))
                        state.rootEntries[id.Value] = IndexState.newEntry(root.recursive, root.scan, root.location, root.hint, root.group_id, root.categories, root.subtypes);
                }
                // StorageSource is reconfigured outside the gate from freshly loaded config, so
                // the new source is included.
                StorageSource.configure(ListModule.Map(SourceConfigConverter.Instance, CatalogConfig.load().roots));
                logger.LogInformation("AddCloudSource: registered {Root} (not scanned — awaiting an explicit Scan).", id.Value);
                return id;
            }
        }

        /// <summary>Unfold: puts back the roots that FoldUpRoots replaced by [ancestor].</summary>
        [Serializable]
        internal sealed class UnfoldAncestor : FSharpFunc<string, UnfoldResult>
        {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public Debouncer debouncer;
            public object watcherGate;
            public FSharpRef<bool> disposed;
            public FSharpRef<int> rootsGeneration;
            public ConcurrentDictionary<string, FSharpList<RootStatus>> lastFolds;
            public ConcurrentDictionary<string, byte> foldedAncestors;

            internal UnfoldAncestor(ILogger logger, IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, FSharpRef<int> rootsGeneration, ConcurrentDictionary<string, FSharpList<RootStatus>> lastFolds, ConcurrentDictionary<string, byte> foldedAncestors)
            {
                this.logger = logger; this.state = state; this.cts = cts; this.debouncer = debouncer; this.watcherGate = watcherGate;
                this.disposed = disposed; this.rootsGeneration = rootsGeneration; this.lastFolds = lastFolds; this.foldedAncestors = foldedAncestors;
            }

            public override UnfoldResult Invoke(string ancestor)
            {
                // Trailing separators are trimmed so that "D:/lib/" and "D:/lib" find the same
                // entry; the fold handler stores its keys trimmed the same way.
                string key = ancestor.TrimEnd('/', '\\');
                // TryRemove consumes the fold, so a second unfold of the same ancestor returns
                // UnfoldNotFound.
                if (!lastFolds.TryRemove(key, out FSharpList<RootStatus> children))
                    return UnfoldResult.UnfoldNotFound;
                foreach (RootStatus child in children)
                {
                    // The folded roots were recursive parts of the ancestor, so they come back recursive.
                    FSharpOption<string> added = CatalogConfig.addRoot(child.bzt, true);
                    // A watcher starts only when both config and state accept the root as new. If
                    // either refuses, the child is not watched, but it is still listed in the
                    // result.
                    if (added != null && state.TryAddRoot(added.Value, true, FSharpList<string>.Empty))
                        WatchRoot(state, debouncer, watcherGate, disposed, added.Value);
                }
                // The ancestor root itself is removed, keeping its records, only when
                // foldedAncestors holds its key.
                if (foldedAncestors.TryRemove(key, out _))
                    RemoveRootKeepingRecords(logger, state, rootsGeneration, key);
                StorageSource.configure(ListModule.Map(SourceConfigConverter.Instance, CatalogConfig.load().roots));
                lock (rootsGeneration)
                    rootsGeneration.contents++;
                // The result lists the bzt of every folded child, whether or not re-adding it
                // succeeded.
                return UnfoldResult.NewUnfolded(ListModule.Map(FuncConvert.FromFunc<RootStatus, string>(c => c.bzt), children));
            }
        }

        /// <summary>FoldUpRoots: replaces several roots by one recursive ancestor, keeping their records.</summary>
        internal sealed partial class ScanBatchFilter
        {
            public override bool Invoke(IEnumerable<string> roots, string ancestor)
            {
                string full;
                try
                {
                    // An ancestor path that GetFullPath rejects makes the fold fail with false
                    // before anything changes.
                    full = Path.GetFullPath(ancestor).TrimEnd('/', '\\');
                }
                catch (Exception)
                {
                    return false;
                }
                FSharpList<RootStatus> before = state.RootStatuses();
                var finder = new RootStatusFinder(before);
                // Paths the finder cannot match to a current root status drop out. If none match,
                // the fold is refused.
                FSharpList<RootStatus> children = SeqModule.ToList(roots.Select(finder.Invoke).Where(s => s != null).Select(s => s.Value));
                if (children.IsEmpty || CatalogConfig.addRoot(full, true) == null)
                    return false;
                // invalidatedFolds is marked only when the ancestor was newly added to state, not
                // when it was already there.
                if (state.TryAddRoot(full, true, FSharpList<string>.Empty))
                    invalidatedFolds[full] = 1;
                // Overwrites any earlier fold under the same ancestor, so only the latest set of
                // children can be unfolded.
                lastFolds[full] = children;
                foreach (RootStatus child in children)
                    RemoveRootKeepingRecords(logger, state, rootsGeneration, child.bzt);
                StorageSource.configure(ListModule.Map(SourceConfigConverter.Instance, CatalogConfig.load().roots));
                WatchRoot(state, debouncer, watcherGate, disposed, full);
                return true;
            }
        }

        /// <summary>RegisterMaster: records a master this program wrote.</summary>
        [Serializable]
        internal sealed class ArtifactFilter2 : FSharpFunc<ArtifactRecord, bool>
        {
            public ILogger logger;
            public IndexState state;
            public ConcurrentDictionary<string, FSharpList<RootStatus>> lastFolds;
            public ConcurrentDictionary<string, byte> foldedAncestors;

            internal ArtifactFilter2(ILogger logger, IndexState state, ConcurrentDictionary<string, FSharpList<RootStatus>> lastFolds, ConcurrentDictionary<string, byte> foldedAncestors)
            {
                this.logger = logger; this.state = state; this.lastFolds = lastFolds; this.foldedAncestors = foldedAncestors;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // A light or flat master joins its equipment group as the intake groups a frame.
                r = state.AssignEquipmentGroup(r);
                // known is true only when the path already has a record whose bxt is null, and the
                // method returns its negation, so true means added. old is set even when its bxt
                // is not null.
                bool known = state.byPath.TryGetValue(r.buy, out ArtifactRecord old) && old.bxt == null;
                // Stops a stale id from pointing at this path. For example, if path P held id A
                // and the new record for P has id B, A is removed and B maps to P.
                if (old != null && old.bux != r.bux)
                    state.byId.TryRemove(old.bux, out _);
                state.byId[r.bux] = r.buy;
                state.Replace(r.buy, r);
                logger.LogInformation("RegisterMaster: {Path} ({Kind}).", r.buy, known ? "updated" : "added");
                return !known;
            }
        }

        [Serializable]
        internal sealed class ReorderRootsHandler : FSharpFunc<FSharpList<string>, Unit>
        {
            public IndexState state;
            public FSharpRef<int> rootsGeneration;
            internal ReorderRootsHandler(IndexState state, FSharpRef<int> rootsGeneration) { this.state = state; this.rootsGeneration = rootsGeneration; }

            public override Unit Invoke(FSharpList<string> orderedPaths)
            {
                // Config is reordered first. In-memory entries are then rebuilt in the same order.
                CatalogConfig.reorderRoots(orderedPaths);
                var order = new RootOrderComparer(orderedPaths);
                lock (state.gate)
                {
                    // The snapshot is sorted by RootOrderComparer's key, then the map is cleared
                    // and refilled in that order, all under the gate so no reader sees it
                    // half-filled.
                    var sorted = state.rootEntries.Select(kv => Tuple.Create(kv.Key, kv.Value)).OrderBy(order.Invoke).ToArray();
                    state.rootEntries.Clear();
                    foreach (var t in sorted)
                        state.rootEntries[t.Item1] = t.Item2;
                }
                lock (rootsGeneration)
                    rootsGeneration.contents++;
                return null;
            }
        }

        /// <summary>Scan: walks one root in the background (one scan per root at a time).</summary>
        [Serializable]
        internal sealed class RescanRoot : FSharpFunc<string, Unit>
        {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public Debouncer debouncer;
            public object watcherGate;
            public FSharpRef<bool> disposed;
            public FSharpRef<int> rootsGeneration;

            internal RescanRoot(ILogger logger, IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, FSharpRef<int> rootsGeneration)
            {
                this.logger = logger; this.state = state; this.cts = cts; this.debouncer = debouncer; this.watcherGate = watcherGate;
                this.disposed = disposed; this.rootsGeneration = rootsGeneration;
            }

            public override Unit Invoke(string root)
            {
                // The root goes through fullRoot, so a relative local path and its absolute form
                // start the same scan.
                StartScanIfNeeded(logger, state, cts, debouncer, watcherGate, rootsGeneration, disposed, fullRoot(state, root));
                return null;
            }
        }

        /// <summary>
        /// Cloud roots are returned as given because they are not file paths. Local roots become
        /// absolute; for example, "lib" resolves against the current directory. A path GetFullPath
        /// rejects is returned unchanged instead of throwing.
        /// </summary>
        static string fullRoot(IndexState state, string root)
        {
            if (StorageSource.isCloudKind(state.KindOf(root)))
                return root;
            try
            {
                return Path.GetFullPath(root);
            }
            catch (Exception)
            {
                return root;
            }
        }

        /// <summary>ClearRoot: stops the root's scan and drops its records; the root stays registered.</summary>
        [Serializable]
        internal sealed class ClearRootHandler : FSharpFunc<string, Unit>
        {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public Debouncer debouncer;
            public object watcherGate;
            public FSharpRef<bool> disposed;
            public FSharpRef<int> rootsGeneration;
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;
            public object removalGate;

            internal ClearRootHandler(ILogger logger, IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, FSharpRef<int> rootsGeneration, ConcurrentDictionary<string, RootRemovalRun> removalRuns, object removalGate)
            {
                this.logger = logger; this.state = state; this.cts = cts; this.debouncer = debouncer; this.watcherGate = watcherGate;
                this.disposed = disposed; this.rootsGeneration = rootsGeneration; this.removalRuns = removalRuns; this.removalGate = removalGate;
            }

            public override Unit Invoke(string root)
            {
                string full = fullRoot(state, root);
                // The scan is stopped even if the clear is then skipped.
                state.StopScan(full);
                // A new clearing run starts only when no removal run for this root is recorded in
                // removalRuns; otherwise the call does nothing more.
                if (!removalRuns.Values.Any(new RunForRootPredicate(full).Invoke))
                    huy(logger, state, cts, removalRuns, removalGate, "clear", full, NoopAction.Instance);
                return null;
            }
        }

        /// <summary>PauseRoot: stops the root's scan and watcher until it is resumed.</summary>
        [Serializable]
        internal sealed class ForgetPathHandler : FSharpFunc<string, Unit>
        {
            public IndexState state;
            internal ForgetPathHandler(IndexState state) { this.state = state; }

            public override Unit Invoke(string root)
            {
                // The root is used exactly as passed here, without fullRoot.
                state.StopScan(root);
                lock (state.gate)
                {
                    RootEntry e = state.EntryFor(root);
                    // For a root with no entry, only the scan stop takes effect.
                    if (e != null)
                    {
                        e.Paused = true;
                        if (e.Watcher != null)
                            e.Watcher.Value.Dispose();
                        // The watcher is disposed and its reference cleared inside the gate, so no
                        // other handler holding the gate sees a disposed watcher.
                        e.Watcher = null;
                    }
                }
                return null;
            }
        }

        /// <summary>ResumeRoot: watches the root again and scans it for what changed meanwhile.</summary>
        [Serializable]
        internal sealed class ResumeRoot : FSharpFunc<string, Unit>
        {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public Debouncer debouncer;
            public object watcherGate;
            public FSharpRef<bool> disposed;
            public FSharpRef<int> rootsGeneration;

            internal ResumeRoot(ILogger logger, IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, FSharpRef<int> rootsGeneration)
            {
                this.logger = logger; this.state = state; this.cts = cts; this.debouncer = debouncer; this.watcherGate = watcherGate;
                this.disposed = disposed; this.rootsGeneration = rootsGeneration;
            }

            public override Unit Invoke(string root)
            {
                string full = fullRoot(state, root);
                lock (state.gate)
                {
                    RootEntry e = state.EntryFor(full);
                    // An unknown root returns without scanning.
                    if (e == null)
                        return null;
                    e.Paused = false;
                }
                // Paused is cleared under the gate before the scan starts outside it.
                StartScanIfNeeded(logger, state, cts, debouncer, watcherGate, rootsGeneration, disposed, full);
                return null;
            }
        }

        /// <summary>Delete: deletes the confirmed (rejected) frames' files and marks their records deleted.</summary>
        [Serializable]
        internal sealed class DeletionConfirmer : FSharpFunc<ConfirmedFileDeletion, Tuple<int, FSharpList<string>>>
        {
            public ILogger logger;
            public IndexState state;
            internal DeletionConfirmer(ILogger logger, IndexState state) { this.logger = logger; this.state = state; }

            public override Tuple<int, FSharpList<string>> Invoke(ConfirmedFileDeletion confirmed)
            {
                var deleted = new List<string>();
                foreach (string id in FileDeletion.artifactIds(confirmed))
                {
                    FSharpOption<ArtifactRecord> r = state.ById(id);
                    // Ids with no live record, or whose record has bwu false, are skipped silently
                    // and not counted.
                    if (r == null || !r.Value.bwu)
                        continue;
                    try
                    {
                        File.Delete(r.Value.buy);
                        // The record is removed only after File.Delete returns. A failed delete is
                        // logged and the record stays.
                        state.RemovePath(r.Value.buy);
                        deleted.Add(id);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "Delete: could not delete {Path}.", r.Value.buy);
                    }
                }
                // The count always equals the length of the returned id list.
                return Tuple.Create(deleted.Count, ListModule.OfSeq(deleted));
            }
        }

        /// <summary>ApplyRules: applies a root's intake rules to its existing records in the background.</summary>
        [Serializable]
        internal sealed class RetroRunContext : FSharpFunc<string, bool>
        {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public ConcurrentDictionary<string, RuleRetroRun> ruleRetroRuns;
            public object ruleRetroGate;

            internal RetroRunContext(ILogger logger, IndexState state, CancellationTokenSource cts, ConcurrentDictionary<string, RuleRetroRun> ruleRetroRuns, object ruleRetroGate)
            {
                this.logger = logger; this.state = state; this.cts = cts; this.ruleRetroRuns = ruleRetroRuns; this.ruleRetroGate = ruleRetroGate;
            }

            public override bool Invoke(string root)
            {
                // Records are taken as a snapshot before the lock, and the background run works on
                // this list.
                FSharpList<ArtifactRecord> records = state.LiveRecordsUnderRoot(root);
                RuleRetroRun run;
                // The check and the registration share ruleRetroGate, so of two calls for the same
                // root only one registers a run; the other returns false.
                lock (ruleRetroGate)
                {
                    if (ruleRetroRuns.Values.Any(new RetroRunForRootMatcher(root).Invoke))
                        return false;
                    // The run starts with total records.Length, zero counts and the seventh field
                    // true, which the failure path sets to false.
                    run = new RuleRetroRun(Guid.NewGuid().ToString("N"), root, records.Length, 0, 0, 0, true, DateTime.UtcNow, null, null);
                    ruleRetroRuns[run.cbh] = run;
                }
                // The work runs in the background, and the caller gets true as soon as the run is
                // registered.
                Task.Run(() =>
                {
                    var processed = new FSharpRef<int>(0);
                    var excluded = new FSharpRef<int>(0);
                    var rehinted = new FSharpRef<int>(0);
                    try
                    {
                        var applier = new RetroHintApplier(state, rehinted);
                        var toDrop = new List<string>();
                        foreach (ArtifactRecord r in records)
                        {
                            // Cancellation ends the loop early, but the ids collected so far are
                            // still dropped and the partial counts recorded.
                            if (cts.Token.IsCancellationRequested)
                                break;
                            FSharpOption<string> drop = applier.Invoke(r);
                            if (drop != null)
                                toDrop.Add(drop.Value);
                            processed.contents++;
                        }
                        // excluded takes the count DropByIds reports, which can differ from
                        // toDrop's length.
                        excluded.contents = state.DropByIds(ListModule.OfSeq(toDrop));
                        UpdateRuleRetroRun(ruleRetroRuns, run, new RetroCountsUpdater(processed, excluded, rehinted));
                        // Counts are written first and the end marker second, as two separate
                        // updates of the run.
                        UpdateRuleRetroRun(ruleRetroRuns, run, RetroRunEndMarker.Instance);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "ApplyRules on {Root} failed.", root);
                        // On failure, the counts already stored in r are kept, the seventh field
                        // becomes false, and an end time and the exception message are added.
                        UpdateRuleRetroRun(ruleRetroRuns, run, FuncConvert.FromFunc<RuleRetroRun, RuleRetroRun>(r =>
                            new RuleRetroRun(r.cbh, r.cbi, r.cbj, r.cbk, r.cbl, r.cbm, false, r.cbo, FSharpOption<DateTime>.Some(DateTime.UtcNow), FSharpOption<string>.Some(ex.Message))));
                    }
                });
                return true;
            }
        }

        [Serializable]
        internal sealed class RuleRetroRunReader : FSharpFunc<Unit, FSharpList<RuleRetroRun>>
        {
            public ConcurrentDictionary<string, RuleRetroRun> ruleRetroRuns;
            internal RuleRetroRunReader(ConcurrentDictionary<string, RuleRetroRun> ruleRetroRuns) { this.ruleRetroRuns = ruleRetroRuns; }
            /// <summary>
            /// Newest first, ordered by cbo, which is set to DateTime.UtcNow when a run is created.
            /// </summary>
            public override FSharpList<RuleRetroRun> Invoke(Unit _) => ListModule.OfSeq(ruleRetroRuns.Values.OrderByDescending(r => r.cbo));
        }

        /// <summary>SetScope.</summary>
        [Serializable]
        internal sealed class RootFoldApplier : FSharpFunc<Tuple<string, FSharpList<string>, FSharpList<string>>, Unit>
        {
            public ILogger logger;
            public IndexState state;
            internal RootFoldApplier(ILogger logger, IndexState state) { this.logger = logger; this.state = state; }

            public override Unit Invoke(Tuple<string, FSharpList<string>, FSharpList<string>> tupledArg)
            {
                ApplyRootScope(logger, state, tupledArg);
                return null;
            }
        }

        /// <summary>StopScanAndClear: stops the root's scan and drops its records, once at a time per root.</summary>
        internal sealed partial class ArtifactFilter
        {
            public override bool Invoke(string root)
            {
                // HashSet.Add returns false for a root already being cleared, so a duplicate
                // request returns false without stopping anything.
                lock (removalGate)
                {
                    if (!clearingRoots.Add(root))
                        return false;
                }
                state.StopScan(root);
                // ClearingDone is the completion callback. It removes the root from clearingRoots
                // so a later request can clear again.
                huy(logger, state, cts, removalRuns, removalGate, "clear", root, new ClearingDone(clearingRoots, removalGate, root));
                return true;
            }
        }

        [Serializable]
        internal sealed class ClearingDone : FSharpFunc<Unit, Unit>
        {
            public HashSet<string> clearingRoots;
            public object removalGate;
            public string root;
            internal ClearingDone(HashSet<string> clearingRoots, object removalGate, string root) { this.clearingRoots = clearingRoots; this.removalGate = removalGate; this.root = root; }

            public override Unit Invoke(Unit _)
            {
                // Uses the same removalGate as the Add in StopScanAndClear, so adding and removing
                // a root never race.
                lock (removalGate)
                    clearingRoots.Remove(root);
                return null;
            }
        }

        /// <summary>UpdateRoot: changes a root's recursion and exclude patterns and re-arms its watcher.</summary>
        internal sealed partial class DebouncedChangeHandler
        {
            public override Unit Invoke(Tuple<string, bool, FSharpList<string>> tupledArg)
            {
                string root = tupledArg.Item1;
                bool recursive = tupledArg.Item2;
                // Config is updated even when the root has no in-memory entry.
                CatalogConfig.updateRoot(root, recursive, tupledArg.Item3);
                lock (state.gate)
                {
                    RootEntry e = state.EntryFor(root);
                    if (e == null)
                        return null;
                    e.Recursive = recursive;
                    // Exclude patterns are written into the rule list through
                    // IntakeRules.replaceExcludes rather than into a separate field.
                    e.Rules = IntakeRules.replaceExcludes(e.Rules, tupledArg.Item3);
                    if (e.Watcher != null)
                        e.Watcher.Value.Dispose();
                    e.Watcher = null;
                }
                // The watcher is disposed inside the gate and re-created outside it, so the new
                // watcher uses the updated Recursive and Rules.
                WatchRoot(state, debouncer, watcherGate, disposed, root);
                lock (rootsGeneration)
                    rootsGeneration.contents++;
                return null;
            }
        }

        internal sealed partial class KeyPrefixMatcher
        {
            /// <summary>
            /// A case-insensitive text prefix. With Key "C:/Lib", both "c:/lib/x.fits" and
            /// "c:/library" match.
            /// </summary>
            public override bool Invoke(string path) => path.StartsWith(Key, StringComparison.OrdinalIgnoreCase);
        }

        internal sealed partial class ArchivedSkipCounter
        {
            internal ArchivedSkipCounter(IndexState index, FSharpRef<int> archivedSkipped, string runId)
            {
                Index = index;
                this.archivedSkipped = archivedSkipped;
                this.runId = runId;
            }
        }

        /// <summary>Dispose: stops scans, watchers and pending flushes, then closes the catalogue file.</summary>
        internal sealed partial class DisposeAction
        {
            public override Unit Invoke(Unit _)
            {
                lock (watcherGate)
                {
                    // The check and the set share watcherGate, so only the first call runs the
                    // teardown and later calls return at once.
                    if (disposed.contents)
                        return null;
                    disposed.contents = true;
                }
                // Cancellation comes first, so running scans stop before the watchers and the
                // database are disposed.
                cts.Cancel();
                debouncer.Dispose();
                lock (state.gate)
                {
                    foreach (RootEntry e in state.rootEntries.Values)
                    {
                        if (e.Watcher != null)
                            e.Watcher.Value.Dispose();
                        e.Watcher = null;
                    }
                }
                // The database is disposed last, after everything that might still write to it has
                // been stopped.
                db.Dispose();
                return null;
            }
        }

        /// <summary>
        /// WalkRoot's per-object step: counts the visit, skips an object already indexed as it is,
        /// and indexes the others on the lane (at most the lane's width at a time).
        /// </summary>
        [Serializable]
        internal sealed class StorageObjectVisitor : FSharpFunc<StorageObject, Unit>
        {
            public IndexState state;
            public string root;
            public FSharpFunc<int, FSharpFunc<int, Unit>> progress;
            public CancellationToken ct;
            public FSharpRef<int> visited, dispatched, errors, added, skipped;
            public List<Task> handles;
            public ScanLane lane;
            public string runId;
            public FSharpOption<StructuralMap.Builder> map;

            internal StorageObjectVisitor(IndexState state, string root, FSharpFunc<int, FSharpFunc<int, Unit>> progress, CancellationToken ct, FSharpRef<int> visited, FSharpRef<int> dispatched, FSharpRef<int> errors, FSharpRef<int> added, FSharpRef<int> skipped, List<Task> handles, ScanLane lane, string runId, FSharpOption<StructuralMap.Builder> map)
            {
                this.state = state; this.root = root; this.progress = progress; this.ct = ct; this.visited = visited; this.dispatched = dispatched;
                this.errors = errors; this.added = added; this.skipped = skipped; this.handles = handles; this.lane = lane; this.runId = runId; this.map = map;
            }

            public override Unit Invoke(StorageObject o)
            {
                // visited, skipped and dispatched are only changed on the caller's thread, whereas
                // added and errors are changed inside tasks and so take locks.
                visited.contents++;
                // The map builder sees every visited path, including objects skipped as current.
                if (map != null)
                    map.Value.Add(o.Path);
                // Each visit passes 1 as the second progress argument, and each finish, whether a
                // skip or a task end, passes 1 as the first. The two totals meet once every task
                // completes.
                FSharpFunc<int, int>.InvokeFast(progress, 0, 1);
                if (state.IsObjectCurrent(o))
                {
                    skipped.contents++;
                    FSharpFunc<int, int>.InvokeFast(progress, 1, 0);
                    return null;
                }
                try
                {
                    // Blocks until the lane has a free slot. A cancelled wait returns without
                    // dispatching, so dispatched counts only tasks that actually started.
                    lane.gate.Wait(ct);
                }
                catch (OperationCanceledException)
                {
                    return null;
                }
                dispatched.contents++;
                handles.Add(Task.Run(() =>
                {
                    try
                    {
                        FSharpOption<CatalogDelta> delta = state.IndexObject(o, FSharpOption<CancellationToken>.Some(ct));
                        // Only an Added delta is committed to the scan run and counted as added.
                        if (delta != null && delta.Value is CatalogDelta.Added a)
                        {
                            state.CommitToScanRun(runId, a.Item.bux);
                            lock (added)
                                added.contents++;
                        }
                        // An Added or Updated item whose bve is not "Ok" counts as an error, so an
                        // Added non-Ok item raises both added and errors.
                        if (delta != null && delta.Value is CatalogDelta.Added { Item.bve: not "Ok" } or CatalogDelta.Updated { Item.bve: not "Ok" })
                            lock (errors)
                                errors.contents++;
                    }
                    catch (Exception)
                    {
                        // An exception from IndexObject is counted as an error and not rethrown.
                        lock (errors)
                                errors.contents++;
                    }
                    finally
                    {
                        // Runs in every outcome, so the lane slot taken by gate.Wait is always
                        // released and a failing object never narrows the lane.
                        lane.RecordCompletion();
                        lane.gate.Release();
                        FSharpFunc<int, int>.InvokeFast(progress, 1, 0);
                    }
                }));
                return null;
            }
        }
    }
}
