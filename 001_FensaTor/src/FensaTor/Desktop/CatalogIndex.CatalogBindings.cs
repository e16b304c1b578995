/*
 * Wraps an index's shared state in F# function objects, so callers can hold each catalog operation
 * as a plain function value. Most wrappers keep one IndexState reference, set in their
 * constructor, and their Invoke passes its arguments straight to one IndexState method and returns
 * that result, so every such wrapper built on the same state acts on the same data. Wrappers
 * taking several arguments derive from OptimizedClosures types, so a call that supplies all
 * arguments at once can reach the multi-argument Invoke directly. RemovalRunsView instead reads a
 * concurrent dictionary of removal runs and returns them ordered latest cbe first, using the
 * shared comparer instance. Debouncer and DisposeAction hold only fields that other code reads and
 * writes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using LiteDB;
using static FensaTor.PreProcessing.Statistics;
using static FensaTor.PreProcessing.Stars;
namespace FensaTor.Desktop
{
    public static partial class CatalogIndex
    {
        [Serializable]
        [CompilationMapping(SourceConstructFlags.ObjectType)]
        internal partial class Debouncer
        {
            /// <summary>
            /// Curried callback: applied first to a string key and then to a bool, returning unit.
            /// </summary>
            internal FSharpFunc<string, FSharpFunc<bool, Unit>> onFlush;

            /// <summary>
            /// Each key maps to a Timer paired with a reference cell holding a bool; the concurrent
            /// dictionary lets entries be added and removed from several threads without an outer
            /// lock.
            /// </summary>
            internal ConcurrentDictionary<string, Tuple<Timer, FSharpRef<bool>>> pending;

            internal object gate;
        }
        [Serializable]
        internal sealed class ScanStatusReader : FSharpFunc<FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>>, FSharpFunc<Unit, Unit>>
        {
            /// <summary>
            /// The one state object this wrapper forwards to; it is set once, in the constructor.
            /// </summary>
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ScanStatusReader(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Hands the curried handler to Subscribe and returns what Subscribe returns, a
            /// unit-to-unit function the caller keeps; what calling it does is up to Subscribe.
            /// </summary>
            public override FSharpFunc<Unit, Unit> Invoke(FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>> handler)
            {
                return state.Subscribe(handler);
            }
        }
    
        [Serializable]
        internal sealed class RejectedSetter : OptimizedClosures.FSharpFunc<FSharpList<string>, bool, int>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RejectedSetter(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// The whole id list and the single flag go through together, and the int comes back
            /// from SetRejected unchanged.
            /// </summary>
            public override int Invoke(FSharpList<string> ids, bool rejected)
            {
                return state.SetRejected(ids, rejected);
            }
        }
    
        [Serializable]
        internal sealed class GroupHintSetter : OptimizedClosures.FSharpFunc<string, PixelStats, Tuple<int, int>, bool>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal GroupHintSetter(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// The third argument arrives as one tuple and is split into two ints, so SetTileStats
            /// gets them as separate parameters: a tuple of (3, 7) gives item 3 and item2 7.
            /// </summary>
            public override bool Invoke(string id, PixelStats stats, Tuple<int, int> tupledArg)
            {
                int item = tupledArg.Item1;

                int item2 = tupledArg.Item2;
                return state.SetTileStats(id, stats, item, item2);
            }
        }
    
        [Serializable]
        internal sealed class RemovalRunReader : OptimizedClosures.FSharpFunc<string, int, bool>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RemovalRunReader(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Passes id and tileSize to SetTileSize in that order and returns its bool unchanged.
            /// </summary>
            public override bool Invoke(string id, int tileSize)
            {
                return state.SetTileSize(id, tileSize);
            }
        }
    
        [Serializable]
        internal sealed class ArtifactStarsSetter : OptimizedClosures.FSharpFunc<string, StarSummary, string, string, bool>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArtifactStarsSetter(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// All four arguments reach SetArtifactStars in the order received; the two strings are
            /// not checked here.
            /// </summary>
            public override bool Invoke(string id, StarSummary summary, string input, string version)
            {
                return state.SetArtifactStars(id, summary, input, version);
            }
        }
    
        [Serializable]
        internal sealed class PropertiesUpdater : OptimizedClosures.FSharpFunc<string, ArtifactProperties, FSharpOption<ArtifactRecord>>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PropertiesUpdater(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// The option comes straight from UpdateProperties, so whether the caller gets None or
            /// Some record is decided there.
            /// </summary>
            public override FSharpOption<ArtifactRecord> Invoke(string id, ArtifactProperties props)
            {
                return state.UpdateProperties(id, props);
            }
        }
    
        [Serializable]
        internal sealed class RecordRemover : OptimizedClosures.FSharpFunc<DateTime, string, FSharpOption<string>, FSharpOption<string>, int>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RecordRemover(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Instrument and telescope stay F# options all the way through, so a None reaches
            /// AssignSessionFrames as None.
            /// </summary>
            public override int Invoke(DateTime sessionDate, string equipmentGroupId, FSharpOption<string> instrument, FSharpOption<string> telescope)
            {
                return state.AssignSessionFrames(sessionDate, equipmentGroupId, instrument, telescope);
            }
        }
    
        [Serializable]
        internal sealed class DiagnosticsProvider : FSharpFunc<Unit, CatalogDiagnostics>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DiagnosticsProvider(IndexState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Takes unit, so callers invoke it with () to get a fresh diagnostics value from the
            /// state.
            /// </summary>
            public override CatalogDiagnostics Invoke(Unit unitVar)
            {
                return state.Diagnostics();
            }
        }
    
        [Serializable]
        internal sealed class ArtifactUpdater : FSharpFunc<Unit, FSharpList<ScanLaneDiagnostics>>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArtifactUpdater(IndexState state)
            {
                this.state = state;
            }

            public override FSharpList<ScanLaneDiagnostics> Invoke(Unit unitVar)
            {
                // Takes unit and returns whatever list ScanLanes builds, with no filtering or
                // sorting here.
                return state.ScanLanes();
            }
        }
    
        [Serializable]
        internal sealed class RemovalRunDateComparer : OptimizedClosures.FSharpFunc<RootRemovalRun, RootRemovalRun, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RemovalRunDateComparer()
            {
            }

            /// <summary>
            /// The arguments are compared in reverse, giving a descending order by cbe: if a.cbe is
            /// earlier than b.cbe, DateTime.Compare(b.cbe, a.cbe) is positive and a sorts after b,
            /// so the latest run comes first; equal cbe values give 0.
            /// </summary>
            public override int Invoke(RootRemovalRun a, RootRemovalRun b)
            {
                return DateTime.Compare(b.cbe, a.cbe);
            }

            /// <summary>
            /// One shared, stateless instance, built in the static constructor, is reused by every
            /// sort instead of allocating a comparer per call.
            /// </summary>
            internal static readonly RemovalRunDateComparer Instance;

            static RemovalRunDateComparer()
            {
                RemovalRunDateComparer.Instance = new RemovalRunDateComparer();
            }
        }
    
        [Serializable]
        internal sealed class RemovalRunsView : FSharpFunc<Unit, FSharpList<RootRemovalRun>>
        {
            /// <summary>
            /// Holds the caller's dictionary reference, not a copy, so each Invoke sees the entries
            /// present at that moment.
            /// </summary>
            public ConcurrentDictionary<string, RootRemovalRun> removalRuns;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RemovalRunsView(ConcurrentDictionary<string, RootRemovalRun> removalRuns)
            {
                this.removalRuns = removalRuns;
            }

            public override FSharpList<RootRemovalRun> Invoke(Unit unitVar0)
            {
                // Values is read once here, and the sort below works on that collection only.
                ICollection<RootRemovalRun> icollection = removalRuns.Values;
                IEnumerable<RootRemovalRun> enumerable = icollection;
                // A null source raises ArgumentNullException with parameter name source before any
                // sorting begins.
                if (enumerable == null)
                {
                    throw new ArgumentNullException("source");
                }
                // Builds a new F# list sorted latest cbe first; an empty dictionary gives an empty
                // list.
                return SeqModule.ToList(SeqModule.SortWith(RemovalRunDateComparer.Instance, enumerable));
            }
        }
    
        [Serializable]
        internal sealed class RuleUpdater : FSharpFunc<Unit, FSharpList<ScanRunInfo>>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RuleUpdater(IndexState state)
            {
                this.state = state;
            }

            public override FSharpList<ScanRunInfo> Invoke(Unit unitVar)
            {
                // Takes unit and returns the list ScanRuns builds, unchanged.
                return state.ScanRuns();
            }
        }
    
        [Serializable]
        internal sealed class LiveScanMapLookup : FSharpFunc<string, FSharpOption<FSharpList<StructuralMapNode>>>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LiveScanMapLookup(IndexState state)
            {
                this.state = state;
            }

            public override FSharpOption<FSharpList<StructuralMapNode>> Invoke(string root)
            {
                // Forwards the root string; None or Some list of nodes is decided by LiveScanMap.
                return state.LiveScanMap(root);
            }
        }
    
        [Serializable]
        internal sealed class RuleRunCanceller : FSharpFunc<string, Unit>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RuleRunCanceller(IndexState state)
            {
                this.state = state;
            }

            public override Unit Invoke(string runId)
            {
                state.ReleaseScanRun(runId);
                // The F# unit value is represented as null, so returning null is the unit result
                // after ReleaseScanRun has run.
                return null;
            }
        }
    
        [Serializable]
        internal sealed class ArtifactReindexer : FSharpFunc<string, FSharpOption<CatalogDelta>>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArtifactReindexer(IndexState state)
            {
                this.state = state;
            }

            public override FSharpOption<CatalogDelta> Invoke(string artifactId)
            {
                // Returns the option from ReindexArtifact as is, so None from there reaches the
                // caller as None.
                return state.ReindexArtifact(artifactId);
            }
        }
    
        [Serializable]
        internal sealed class ErroredRetrier : FSharpFunc<Unit, int>
        {
            public IndexState state;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ErroredRetrier(IndexState state)
            {
                this.state = state;
            }

            public override int Invoke(Unit unitVar)
            {
                // Takes unit and returns the int from RetryErrored unchanged.
                return state.RetryErrored();
            }
        }
    
        [Serializable]
        internal sealed partial class DisposeAction : FSharpFunc<Unit, Unit>
        {
            /// <summary>
            /// Database handle kept together with the other shared objects below.
            /// </summary>
            public LiteDatabase db;

            public IndexState state;

            /// <summary>
            /// Token source held alongside the state so that cancellation and the database sit in
            /// one place.
            /// </summary>
            public CancellationTokenSource cts;

            /// <summary>
            /// The same Debouncer instance whose timers and pending map the other fields sit
            /// beside.
            /// </summary>
            public Debouncer debouncer;

            public object watcherGate;

            /// <summary>
            /// FSharpRef is a mutable reference cell, so this flag is shared with every holder of
            /// the same cell, and a change made through one is seen by all.
            /// </summary>
            public FSharpRef<bool> disposed;

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal DisposeAction(LiteDatabase db, IndexState state, CancellationTokenSource cts, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed)
            {
                this.db = db;
                this.state = state;
                this.cts = cts;
                this.debouncer = debouncer;
                this.watcherGate = watcherGate;
                this.disposed = disposed;
            }
        }
    }
}
