/*
 * Tracks background removal of a library root's records, and previews or applies rule retro
 * actions, through small function objects over the immutable RootRemovalRun and RuleRetroRun
 * records. Each updater builds a new record from the old one. It changes only a count, or clears
 * the cbd or cbn flag and stamps the current UTC time, adding an error message on failure.
 * RemovalRequestHandler unregisters a root, reconfigures storage sources, bumps the shared roots
 * generation and hands off to huy. RootDropJob drops ids in chunks of 2000, reports progress
 * through UpdateRemovalRun, then marks the run completed or failed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace FensaTor.Desktop {
    public static partial class CatalogIndex {
        internal sealed partial class DroppedCountApplier : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            /// <summary>
            /// Copies every slot of r into a new record except the fifth, which takes the current
            /// value of the dropped ref cell; because the cell is read when Invoke runs, each call
            /// reports the latest running total.
            /// </summary>
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, dropped.contents, r.cbd, r.cbe, r.cbf, r.cbg);
            }
        }

        /// <summary>
        /// Shared stateless instance that finishes a run: it keeps every other slot, sets cbd to
        /// false and cbf to Some of the current UTC time, and leaves cbg as it was. Since cbd
        /// becomes false, RunForRootPredicate stops matching the run afterwards.
        /// </summary>
        [Serializable]
        internal sealed class RunCompletedMarker : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            internal static readonly RunCompletedMarker Instance = new RunCompletedMarker();
            [DebuggerNonUserCode]
            internal RunCompletedMarker() {
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                var utcNow = DateTime.UtcNow;
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, r.cbc, false, r.cbe, FSharpOption<DateTime>.Some(utcNow), r.cbg);
            }
        }

        /// <summary>
        /// Finishes a run as failed: like RunCompletedMarker it clears cbd and stamps cbf with the
        /// current UTC time, and it also puts the captured exception's Message into cbg as Some.
        /// The message is read when Invoke runs, not when the marker is built.
        /// </summary>
        [Serializable]
        internal sealed class RunFailedMarker : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            public Exception ex;
            [DebuggerNonUserCode]
            internal RunFailedMarker(Exception ex) {
                this.ex = ex;
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                var utcNow = DateTime.UtcNow;
                FSharpOption<DateTime> finishedAt = FSharpOption<DateTime>.Some(utcNow);
                string message = this.ex.Message;
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, r.cbc, false, r.cbe, finishedAt, FSharpOption<string>.Some(message));
            }
        }

        /// <summary>
        /// Holds what one background drop needs: the ids to remove, the run record it reports
        /// against, the shared removalRuns dictionary, the index state, the token source and an
        /// afterDrop callback. These are reference types, so the job works on the same objects as
        /// whoever built it.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class RootDropJob {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;
            public string kind;
            public string root;
            public FSharpFunc<Unit, Unit> afterDrop;
            public FSharpList<string> ids;
            public RootRemovalRun run;
            public RootDropJob(ILogger logger, IndexState state, CancellationTokenSource cts, ConcurrentDictionary<string, RootRemovalRun> removalRuns, string kind, string root, FSharpFunc<Unit, Unit> afterDrop, FSharpList<string> ids, RootRemovalRun run) {
                this.logger = logger;
                this.state = state;
                this.cts = cts;
                this.removalRuns = removalRuns;
                this.kind = kind;
                this.root = root;
                this.afterDrop = afterDrop;
                this.ids = ids;
                this.run = run;
            }
            /// <summary>
            /// Runs the whole drop on the calling thread; _arg3 is ignored, and exceptions do not
            /// escape because they are logged and recorded on the run.
            /// </summary>
            internal void Invoke(object _arg3) {
                try {
                    // Running total shared with DroppedCountApplier, which reads it after every
                    // chunk so the run shows progress while the drop is still going.
                    FSharpRef<int> folded = new FSharpRef<int>(0);
                    // Splits ids into chunks of at most 2000. With 4500 ids the chunks hold 2000,
                    // 2000 and 500, and if DropByIds reports each chunk in full the run's count
                    // moves 2000, 4000, 4500. An empty ids list gives no chunks, so the count
                    // stays 0.
                    FSharpList<FSharpList<string>> list = ListModule.ChunkBySize<string>(2000, this.ids);
                    FSharpList<FSharpList<string>> next;
                    // An F# list ends in an empty node whose TailOrNull is null, so the loop stops
                    // after the last real element without checking a length.
                    while ((next = list.TailOrNull) is object) {
                        FSharpList<string> chunk = list.HeadOrDefault;
                        CancellationToken token = cts.Token;
                        // Cancellation is checked per chunk: once it is requested, the remaining
                        // chunks are still walked but none is dropped, and the code after the loop
                        // still runs.
                        if (!token.IsCancellationRequested) {
                            folded.contents += state.DropByIds(chunk);
                            CatalogIndex.UpdateRemovalRun(removalRuns, run, new DroppedCountApplier(folded));
                        }

                        list = next;
                    }

                    // Runs after all chunks, including when cancellation skipped some, and before
                    // the completed marker, so this call has returned by the time the run stops
                    // matching RunForRootPredicate.
                    state.DropAliasesUnderRoot(root);
                    CatalogIndex.UpdateRemovalRun(removalRuns, run, RunCompletedMarker.Instance);
                    // The logged count is the running total, the sum of DropByIds results for the
                    // chunks that were not skipped.
                    LoggerExtensions.LogInformation(logger, "{Kind} root {Root}: dropped {Count} record(s).", new object[] { kind, root, folded.contents });
                    // afterDrop runs only after the drop succeeded; if it throws, the catch below
                    // hands a RunFailedMarker for the same run to UpdateRemovalRun even though a
                    // completed marker was already handed over.
                    afterDrop.Invoke(null);
                }
                catch (Exception exception) {
                    // A thrown value that is not an Exception arrives wrapped in
                    // RuntimeWrappedException; unwrapping it gives the object actually thrown for
                    // the log entry and the failure message.
                    object wrappedException = exception is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)exception).WrappedException : exception;
                    Exception ex = (Exception)wrappedException;
                    LoggerExtensions.LogWarning(logger, ex, "{Kind} root {Root}: record drop failed.", new object[] { kind, root });
                    // Records the failure so that, once applied, the run carries a finish time and
                    // the exception's message and no longer has cbd set.
                    CatalogIndex.UpdateRemovalRun(removalRuns, run, new RunFailedMarker(ex));
                }
            }
        }

        /// <summary>
        /// Matches a run only while its cbd flag is set and its caz equals root ignoring case.
        /// Every finishing marker in this file clears cbd, so finished runs never match. Paths are
        /// compared as given, without trimming separators.
        /// </summary>
        [Serializable]
        internal sealed class RunForRootPredicate : FSharpFunc<RootRemovalRun, bool> {
            public string root;
            [DebuggerNonUserCode]
            internal RunForRootPredicate(string root) {
                this.root = root;
            }
            public override bool Invoke(RootRemovalRun r) {
                if (r.cbd) {
                    return r.caz.Equals(this.root, StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        /// <summary>
        /// True for items not in survivors; lookups use the comparer the survivors set was built
        /// with, so case handling follows that set.
        /// </summary>
        [Serializable]
        internal sealed class NotInSurvivors : FSharpFunc<string, bool> {
            public HashSet<string> survivors;
            [DebuggerNonUserCode]
            internal NotInSurvivors(HashSet<string> survivors) {
                this.survivors = survivors;
            }
            public override bool Invoke(string x) {
                return !survivors.Contains(x);
            }
        }

        /// <summary>
        /// Same update as DroppedCountApplier: a copy of the run with only the fifth slot replaced
        /// by the dropped cell's value at Invoke time.
        /// </summary>
        [Serializable]
        internal sealed class DroppedCountSetter : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            public FSharpRef<int> dropped;
            [DebuggerNonUserCode]
            internal DroppedCountSetter(FSharpRef<int> dropped) {
                this.dropped = dropped;
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, dropped.contents, r.cbd, r.cbe, r.cbf, r.cbg);
            }
        }

        /// <summary>
        /// Finishing update with the same effect as RunCompletedMarker: cbd cleared, cbf set to the
        /// current UTC time, cbg kept.
        /// </summary>
        [Serializable]
        internal sealed class RunFinishMarker : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            internal static readonly RunFinishMarker Instance = new RunFinishMarker();
            [DebuggerNonUserCode]
            internal RunFinishMarker() {
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                var utcNow = DateTime.UtcNow;
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, r.cbc, false, r.cbe, FSharpOption<DateTime>.Some(utcNow), r.cbg);
            }
        }

        /// <summary>
        /// Failure update with the same effect as RunFailedMarker: cbd cleared, cbf stamped with
        /// the current UTC time and cbg set to the exception's message.
        /// </summary>
        [Serializable]
        internal sealed class RunFaultMarker : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            public Exception ex;
            [DebuggerNonUserCode]
            internal RunFaultMarker(Exception ex) {
                this.ex = ex;
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                var utcNow = DateTime.UtcNow;
                FSharpOption<DateTime> finishedAt = FSharpOption<DateTime>.Some(utcNow);
                string message = this.ex.Message;
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, r.cbc, false, r.cbe, finishedAt, FSharpOption<string>.Some(message));
            }
        }

        /// <summary>
        /// Bundles the shared objects a root removal works with, plus the root itself; it holds
        /// these references and has no behaviour of its own.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class RootRemovalClosure {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;
            public object removalGate;
            public HashSet<string> clearingRoots;
            public string root;
            public RootRemovalClosure(ILogger logger, IndexState state, CancellationTokenSource cts, ConcurrentDictionary<string, RootRemovalRun> removalRuns, object removalGate, HashSet<string> clearingRoots, string root) {
                this.logger = logger;
                this.state = state;
                this.cts = cts;
                this.removalRuns = removalRuns;
                this.removalGate = removalGate;
                this.clearingRoots = clearingRoots;
                this.root = root;
            }
        }

        [Serializable]
        internal sealed partial class ArtifactFilter : FSharpFunc<string, bool> {
            /// <summary>
            /// The same shared references as RootRemovalClosure minus the root, so the filter acts
            /// on the index state, token source, removal runs and clearingRoots set that its
            /// creator owns.
            /// </summary>
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;
            public object removalGate;
            public HashSet<string> clearingRoots;
            [DebuggerNonUserCode]
            internal ArtifactFilter(ILogger logger, IndexState state, CancellationTokenSource cts, ConcurrentDictionary<string, RootRemovalRun> removalRuns, object removalGate, HashSet<string> clearingRoots) {
                this.logger = logger;
                this.state = state;
                this.cts = cts;
                this.removalRuns = removalRuns;
                this.removalGate = removalGate;
                this.clearingRoots = clearingRoots;
            }
        }

        /// <summary>
        /// Stateless shared mapper from a LibraryRoot to its SourceConfig through
        /// CatalogConfig.toSourceConfig; RemovalRequestHandler uses it to rebuild the storage
        /// source list.
        /// </summary>
        [Serializable]
        internal sealed class LibraryRootToSourceMapper : FSharpFunc<LibraryRoot, SourceConfig> {
            internal static readonly LibraryRootToSourceMapper Instance = new LibraryRootToSourceMapper();
            [DebuggerNonUserCode]
            internal LibraryRootToSourceMapper() {
            }
            public override SourceConfig Invoke(LibraryRoot lr) {
                return CatalogConfig.toSourceConfig(lr);
            }
        }

        /// <summary>
        /// Callback that does nothing; returning null is how F# unit is represented, and
        /// RemovalRequestHandler passes it to huy as the last argument.
        /// </summary>
        [Serializable]
        internal sealed class NoopAction : FSharpFunc<Unit, Unit> {
            internal static readonly NoopAction Instance = new NoopAction();
            [DebuggerNonUserCode]
            internal NoopAction() {
            }
            public override Unit Invoke(Unit _arg1) {
                return null;
            }
        }

        /// <summary>
        /// Handles a request to remove one root. The config, registry and storage-source updates
        /// happen synchronously on the caller's thread, then huy is called with the "remove" kind,
        /// and the log line says records keep dropping in the background.
        /// </summary>
        [Serializable]
        internal sealed class RemovalRequestHandler : FSharpFunc<string, Unit> {
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public FSharpRef<int> rootsGeneration;
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;
            public object removalGate;
            [DebuggerNonUserCode]
            internal RemovalRequestHandler(ILogger logger, IndexState state, CancellationTokenSource cts, FSharpRef<int> rootsGeneration, ConcurrentDictionary<string, RootRemovalRun> removalRuns, object removalGate) {
                this.logger = logger;
                this.state = state;
                this.cts = cts;
                this.rootsGeneration = rootsGeneration;
                this.removalRuns = removalRuns;
                this.removalGate = removalGate;
            }
            public override Unit Invoke(string root) {
                // The root is removed from the saved config first, so the CatalogConfig.load two
                // lines down reads the config after the removal, and StorageSource is configured
                // from that list.
                CatalogConfig.removeRoot(root);
                FSharpOption<FileSystemWatcher> fswOpt = state.RemoveRootEntry(root);
                StorageSource.configure(ListModule.Map<LibraryRoot, SourceConfig>(LibraryRootToSourceMapper.Instance, CatalogConfig.load().roots));
                // The generation counter is a shared ref cell locked on itself, so the read, add
                // and write happen as one step for any code that locks the same cell. Two removals
                // starting at generation 4 end at 6, not 5.
                lock (rootsGeneration) {
                    rootsGeneration.contents = rootsGeneration.contents + 1;
                }
                // Passes the token source, runs dictionary and gate this handler captured, with
                // NoopAction as the final argument.
                CatalogIndex.huy(logger, state, cts, removalRuns, removalGate, "remove", root, NoopAction.Instance);
                LoggerExtensions.LogInformation(logger, "RemoveRoot: unregistered {Root}; records dropping in the background.", new object[] { root });
                return null;
            }
        }

        [Serializable]
        internal sealed class SourceConfigFromRoot : FSharpFunc<LibraryRoot, SourceConfig> {
            internal static readonly SourceConfigFromRoot Instance = new SourceConfigFromRoot();
            [DebuggerNonUserCode]
            internal SourceConfigFromRoot() {
            }
            public override SourceConfig Invoke(LibraryRoot lr) {
                return CatalogConfig.toSourceConfig(lr);
            }
        }

        /// <summary>
        /// Trailing '/' and '\' are trimmed from both sides before a case-insensitive compare, so
        /// "C:\Lib\" matches "c:\lib". Only trailing separators are ignored, so "C:/Lib" and
        /// "C:\Lib" still differ.
        /// </summary>
        [Serializable]
        internal sealed class FoldGroupAncestorMatcher : FSharpFunc<OutputCoverage.FoldUpGroup, bool> {
            public string ancestor;
            [DebuggerNonUserCode]
            internal FoldGroupAncestorMatcher(string ancestor) {
                this.ancestor = ancestor;
            }
            public override bool Invoke(OutputCoverage.FoldUpGroup g) {
                return string.Equals(g.hzn.TrimEnd('/', '\\'), this.ancestor.TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Same active-run test as RunForRootPredicate, with the group's hzn as the path. Unlike
        /// FoldGroupAncestorMatcher it does not trim separators, so "C:\Lib\" and "C:\Lib" do not
        /// match here.
        /// </summary>
        [Serializable]
        internal sealed class RunForFoldGroupMatcher : FSharpFunc<RootRemovalRun, bool> {
            public OutputCoverage.FoldUpGroup Group;
            [DebuggerNonUserCode]
            internal RunForFoldGroupMatcher(OutputCoverage.FoldUpGroup group) {
                this.Group = group;
            }
            public override bool Invoke(RootRemovalRun r) {
                if (r.cbd) {
                    return r.caz.Equals(this.Group.hzn, StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        /// <summary>
        /// Compares rs.bzt with TargetPath the way FoldGroupAncestorMatcher compares groups:
        /// trailing separators trimmed, case ignored.
        /// </summary>
        [Serializable]
        internal sealed class RootStatusPathMatcher : FSharpFunc<RootStatus, bool> {
            public string TargetPath;
            [DebuggerNonUserCode]
            internal RootStatusPathMatcher(string targetPath) {
                this.TargetPath = targetPath;
            }
            public override bool Invoke(RootStatus rs) {
                return string.Equals(rs.bzt.TrimEnd('/', '\\'), this.TargetPath.TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Looks up a path in the rootsBefore list it was built with and returns the first matching
        /// RootStatus, or None. F# lists are immutable, so later root changes are seen only by a
        /// finder built with a new list.
        /// </summary>
        [Serializable]
        internal sealed class RootStatusFinder : FSharpFunc<string, FSharpOption<RootStatus>> {
            public FSharpList<RootStatus> rootsBefore;
            [DebuggerNonUserCode]
            internal RootStatusFinder(FSharpList<RootStatus> rootsBefore) {
                this.rootsBefore = rootsBefore;
            }
            public override FSharpOption<RootStatus> Invoke(string targetPath) {
                return ListModule.TryFind<RootStatus>(new RootStatusPathMatcher(targetPath), this.rootsBefore);
            }
        }

        /// <summary>
        /// Copies the run with the fifth slot set from the folded cell at Invoke time, the same
        /// update DroppedCountApplier makes with its own cell.
        /// </summary>
        [Serializable]
        internal sealed class FoldedCountSetter : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            public FSharpRef<int> folded;
            [DebuggerNonUserCode]
            internal FoldedCountSetter(FSharpRef<int> folded) {
                this.folded = folded;
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, folded.contents, r.cbd, r.cbe, r.cbf, r.cbg);
            }
        }

        /// <summary>
        /// Another finishing update with the same effect as RunCompletedMarker.
        /// </summary>
        [Serializable]
        internal sealed class RunEndMarker : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            internal static readonly RunEndMarker Instance = new RunEndMarker();
            [DebuggerNonUserCode]
            internal RunEndMarker() {
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                var utcNow = DateTime.UtcNow;
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, r.cbc, false, r.cbe, FSharpOption<DateTime>.Some(utcNow), r.cbg);
            }
        }

        /// <summary>
        /// Failure update with the same effect as RunFailedMarker, taking the message from the
        /// captured exception.
        /// </summary>
        [Serializable]
        internal sealed class RunErrorMarker : FSharpFunc<RootRemovalRun, RootRemovalRun> {
            public Exception ex;
            [DebuggerNonUserCode]
            internal RunErrorMarker(Exception ex) {
                this.ex = ex;
            }
            public override RootRemovalRun Invoke(RootRemovalRun r) {
                var utcNow = DateTime.UtcNow;
                FSharpOption<DateTime> finishedAt = FSharpOption<DateTime>.Some(utcNow);
                string message = this.ex.Message;
                return new RootRemovalRun(r.cay, r.caz, r.cba, r.cbb, r.cbc, false, r.cbe, finishedAt, FSharpOption<string>.Some(message));
            }
        }

        [Serializable]
        internal sealed partial class ScanBatchFilter : OptimizedClosures.FSharpFunc<IEnumerable<string>, string, bool> {
            /// <summary>
            /// Captures the watcher gate, disposed flag, roots generation, runs and the two fold
            /// dictionaries. The ref cells and dictionaries are shared objects, so values other
            /// holders write through them are what this filter reads.
            /// </summary>
            public ILogger logger;
            public IndexState state;
            public CancellationTokenSource cts;
            public Debouncer debouncer;
            public object watcherGate;
            public FSharpRef<bool> disposed;
            public FSharpRef<int> rootsGeneration;
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;
            public object removalGate;
            public ConcurrentDictionary<string, FSharpList<RootStatus>> lastFolds;
            public ConcurrentDictionary<string, byte> invalidatedFolds;
            [DebuggerNonUserCode]
            internal ScanBatchFilter(ILogger logger, IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, FSharpRef<int> rootsGeneration, ConcurrentDictionary<string, RootRemovalRun> removalRuns, object removalGate, ConcurrentDictionary<string, FSharpList<RootStatus>> lastFolds, ConcurrentDictionary<string, byte> invalidatedFolds) {
                this.logger = logger;
                this.state = state;
                this.cts = cts;
                this.debouncer = debouncer;
                this.watcherGate = watcherGate;
                this.disposed = disposed;
                this.rootsGeneration = rootsGeneration;
                this.removalRuns = removalRuns;
                this.removalGate = removalGate;
                this.lastFolds = lastFolds;
                this.invalidatedFolds = invalidatedFolds;
            }
        }

        [Serializable]
        internal sealed partial class DebouncedChangeHandler : FSharpFunc<Tuple<string, bool, FSharpList<string>>, Unit> {
            /// <summary>
            /// Holds the subset of ScanBatchFilter's shared objects it needs, namely state,
            /// debouncer, watcher gate, disposed flag and roots generation, each the same instance
            /// its creator passed.
            /// </summary>
            public IndexState state;
            public Debouncer debouncer;
            public object watcherGate;
            public FSharpRef<bool> disposed;
            public FSharpRef<int> rootsGeneration;
            [DebuggerNonUserCode]
            internal DebouncedChangeHandler(IndexState state, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, FSharpRef<int> rootsGeneration) {
                this.state = state;
                this.debouncer = debouncer;
                this.watcherGate = watcherGate;
                this.disposed = disposed;
                this.rootsGeneration = rootsGeneration;
            }
        }

        /// <summary>
        /// Passes the whole tuple unchanged to SetRootHint with the captured logger and state, and
        /// returns null as unit.
        /// </summary>
        [Serializable]
        internal sealed class PathChangeForwarder : FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> {
            public ILogger logger;
            public IndexState state;
            [DebuggerNonUserCode]
            internal PathChangeForwarder(ILogger logger, IndexState state) {
                this.logger = logger;
                this.state = state;
            }
            public override Unit Invoke(Tuple<string, FSharpOption<string>> tupledArg) {
                CatalogIndex.SetRootHint(this.logger, this.state, tupledArg);
                return null;
            }
        }

        /// <summary>
        /// Forwards the tuple to SetRootGroupHint instead of SetRootHint; otherwise the same as
        /// PathChangeForwarder.
        /// </summary>
        [Serializable]
        internal sealed class PathRenameForwarder : FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> {
            public ILogger logger;
            public IndexState state;
            [DebuggerNonUserCode]
            internal PathRenameForwarder(ILogger logger, IndexState state) {
                this.logger = logger;
                this.state = state;
            }
            public override Unit Invoke(Tuple<string, FSharpOption<string>> tupledArg) {
                CatalogIndex.SetRootGroupHint(this.logger, this.state, tupledArg);
                return null;
            }
        }

        /// <summary>
        /// Forwards a (string, rule list) tuple to hve with the captured logger and state, and
        /// returns unit.
        /// </summary>
        [Serializable]
        internal sealed class IntakeRulesChangeForwarder : FSharpFunc<Tuple<string, FSharpList<IntakeRule>>, Unit> {
            public ILogger logger;
            public IndexState state;
            [DebuggerNonUserCode]
            internal IntakeRulesChangeForwarder(ILogger logger, IndexState state) {
                this.logger = logger;
                this.state = state;
            }
            public override Unit Invoke(Tuple<string, FSharpList<IntakeRule>> tupledArg) {
                CatalogIndex.hve(this.logger, this.state, tupledArg);
                return null;
            }
        }

        /// <summary>
        /// Builds a preview for one root by counting, over its live records, the action
        /// RetroActionFor picks for each.
        /// </summary>
        [Serializable]
        internal sealed class RetroPreviewBuilder : FSharpFunc<string, RuleRetroPreview> {
            public IndexState state;
            [DebuggerNonUserCode]
            internal RetroPreviewBuilder(IndexState state) {
                this.state = state;
            }
            public override RuleRetroPreview Invoke(string root) {
                // records is walked once and its Length is used for the totals, so every figure
                // comes from the same list.
                FSharpList<ArtifactRecord> records = this.state.LiveRecordsUnderRoot(root);
                int excluded = 0;
                int rehinted = 0;
                FSharpList<ArtifactRecord> list = records;
                FSharpList<ArtifactRecord> next;
                while ((next = list.TailOrNull) is object) {
                    ArtifactRecord record = list.HeadOrDefault;
                    CatalogIndex.RuleRetroAction ruleRetroAction = this.state.RetroActionFor(record);
                    // RetroHint counts as rehinted, RetroNone as unchanged, and any other action
                    // as excluded; the fourth figure is the remainder. For example, 10 records
                    // with 3 hints, 2 other actions and 5 none give (10, 2, 3, 5).
                    if (ruleRetroAction is CatalogIndex.RuleRetroAction.RetroHint) {
                        rehinted++;
                    }
                    else if (!ruleRetroAction.IsRetroNone) {
                        excluded++;
                    }
                    list = next;
                }
                return new RuleRetroPreview(records.Length, excluded, rehinted, records.Length - excluded - rehinted);
            }
        }

        /// <summary>
        /// Matches a retro run only while cbn is set and cbi equals root ignoring case;
        /// RetroRunEndMarker clears cbn, so ended runs stop matching.
        /// </summary>
        [Serializable]
        internal sealed class RetroRunForRootMatcher : FSharpFunc<RuleRetroRun, bool> {
            public string root;
            [DebuggerNonUserCode]
            internal RetroRunForRootMatcher(string root) {
                this.root = root;
            }
            public override bool Invoke(RuleRetroRun r) {
                if (r.cbn) {
                    return r.cbi.Equals(this.root, StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        /// <summary>
        /// Acts as a chooser over records. It returns None for records it rehints in place or
        /// leaves alone, and Some of the record's bux for every other action, the same records
        /// RetroPreviewBuilder counts as excluded.
        /// </summary>
        [Serializable]
        internal sealed class RetroHintApplier : FSharpFunc<ArtifactRecord, FSharpOption<string>> {
            public IndexState state;
            public FSharpRef<int> rehinted;
            [DebuggerNonUserCode]
            internal RetroHintApplier(IndexState state, FSharpRef<int> rehinted) {
                this.state = state;
                this.rehinted = rehinted;
            }
            public override FSharpOption<string> Invoke(ArtifactRecord r) {
                CatalogIndex.RuleRetroAction action = this.state.RetroActionFor(r);
                CatalogIndex.RuleRetroAction ruleRetroAction = action;
                if (ruleRetroAction is CatalogIndex.RuleRetroAction.RetroHint) {
                    CatalogIndex.RuleRetroAction.RetroHint retroHint = (CatalogIndex.RuleRetroAction.RetroHint)ruleRetroAction;
                    string subtype = retroHint._subtype;
                    // rehinted counts only hints that ApplyRetroHintById reports as applied, so it
                    // can end lower than RetroPreviewBuilder's rehinted figure for the same
                    // records.
                    if (this.state.ApplyRetroHintById(r.bux, subtype)) {
                        rehinted.contents++;
                    }
                    return null;
                }
                if (ruleRetroAction.IsRetroNone) {
                    return null;
                }
                return FSharpOption<string>.Some(r.bux);
            }
        }

        /// <summary>
        /// Copies a retro run with slots four to six replaced by the processed, excluded and
        /// rehinted cells, read at Invoke time so each update carries the current totals.
        /// </summary>
        [Serializable]
        internal sealed class RetroCountsUpdater : FSharpFunc<RuleRetroRun, RuleRetroRun> {
            public FSharpRef<int> processed;
            public FSharpRef<int> excluded;
            public FSharpRef<int> rehinted;
            [DebuggerNonUserCode]
            internal RetroCountsUpdater(FSharpRef<int> processed, FSharpRef<int> excluded, FSharpRef<int> rehinted) {
                this.processed = processed;
                this.excluded = excluded;
                this.rehinted = rehinted;
            }
            public override RuleRetroRun Invoke(RuleRetroRun r) {
                return new RuleRetroRun(r.cbh, r.cbi, r.cbj, this.processed.contents, this.excluded.contents, this.rehinted.contents, r.cbn, r.cbo, r.cbp, r.cbq);
            }
        }

        /// <summary>
        /// Ends a retro run: cbn set to false and cbp to Some of the current UTC time, with the
        /// counts, cbo and cbq kept.
        /// </summary>
        [Serializable]
        internal sealed class RetroRunEndMarker : FSharpFunc<RuleRetroRun, RuleRetroRun> {
            internal static readonly RetroRunEndMarker Instance = new RetroRunEndMarker();
            [DebuggerNonUserCode]
            internal RetroRunEndMarker() {
            }
            public override RuleRetroRun Invoke(RuleRetroRun r) {
                var utcNow = DateTime.UtcNow;
                return new RuleRetroRun(r.cbh, r.cbi, r.cbj, r.cbk, r.cbl, r.cbm, false, r.cbo, FSharpOption<DateTime>.Some(utcNow), r.cbq);
            }
        }

    }
}
