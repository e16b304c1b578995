/*
 * Builds a Catalog over an in-memory Dictionary of ArtifactRecord values keyed by bux, and
 * supplies every function object the Catalog constructor takes. ofRecords fills the dictionary and
 * creates one gate object, then passes both to each stateful closure, so all of them read and
 * write the same entries. The other constructor arguments are stateless singletons that give fixed
 * answers such as empty lists, zero, None, false or unit. Three internal helpers rewrite entries
 * of a given dictionary through CatalogIndex.copyRecord and return how many they wrote. Small
 * FSharpFunc subclasses give comparers and predicates on record fields, and every stateless one is
 * exposed as a single static readonly instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace FensaTor.Desktop
{
    using System;
    using Microsoft.FSharp.Core;


    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class CatalogModule
    {
        /// <summary>
        /// Turns an F# list of records into a new Catalog whose stateful functions all close over
        /// one dictionary and one gate object built here. An empty list gives a catalog whose
        /// dictionary starts with no entries. The dictionary is not returned directly, so later
        /// reads and writes reach it only through the closures handed to Catalog.
        /// </summary>
        public static Catalog ofRecords(Microsoft.FSharp.Collections.FSharpList<ArtifactRecord> records)
        {
            // Keys compare with StringComparer.OrdinalIgnoreCase, so in every closure created
            // below an id that differs only in letter case reaches the same entry.
            var byId = new System.Collections.Generic.Dictionary<string, ArtifactRecord>(StringComparer.OrdinalIgnoreCase);
            var recs2 = (FSharpList<ArtifactRecord>)records;
            // Walks the immutable F# list by Head and Tail until IsEmpty, so the caller's list
            // itself is not changed.
            while (!recs2.IsEmpty)
            {
                var x = recs2.Head;
                // The indexer is used rather than Add, so when two records share a bux value
                // (equal ignoring case) the later one in the list replaces the earlier and no
                // exception is raised. For example, records with bux "A1" and then "a1" leave one
                // entry, which holds the second record. A null bux makes the Dictionary indexer
                // throw ArgumentNullException.
                byId[x.bux] = x;
                recs2 = recs2.Tail;
            }
            // One gate object is created per call and handed to every stateful closure together
            // with byId, so they all hold the same two references. Two catalogs built by separate
            // calls share neither the dictionary nor the gate.
            var gate = new object();
            // The Catalog constructor takes these functions by position, so this order must match
            // its parameter list. Arguments built with new capture byId and gate. The rest are
            // shared static instances that ignore their input and return a fixed answer.
            return new Catalog(
                new AllRecordsProvider(byId, gate),
                new RecordByIdLookup(byId, gate),
                new RecordCountProvider(byId, gate),
                new RecordSnapshotProvider(byId, gate),
                new RecordFinder(byId, gate),
                EmptyRootStatusProvider.EmptyRootStatusList,
                ZeroCountProvider.ZeroCountValue,
                NoOpRootUpdater.NoOpRootUpdate,
                NullSecretResolver.NullSecretSelector,
                NoOpStringAction.NoOpStringHandler,
                AlwaysFalseMatcher.AlwaysFalseSourceMatcher,
                NotFoundUnfolder.NotFoundUnfoldSelector,
                NoOpIdListAction.NoOpIdListHandler,
                NoOpEntryAction.NoOpEntryHandler,
                NoOpOptionalNoteAction.NoOpNoteHandler,
                NoOpOptionalTagAction.NoOpTagHandler,
                NoOpIntakeRuleAction.NoOpIntakeRuleHandler,
                EmptyRetroPreviewFactory.EmptyRetroPreviewSource,
                AlwaysFalseStringPredicate.AlwaysFalseStringFilter,
                EmptyRetroRunProvider.EmptyRetroRunList,
                NoOpRetroRunAction.NoOpRetroRunHandler,
                NoOpIdAction.NoOpIdHandler,
                NoOpNameAction.NoOpNameHandler,
                NoOpPathAction.NoOpPathHandler,
                NoOpKeyAction.NoOpKeyHandler,
                UnitDeltaHandlerFactory.UnitDeltaHandlerSource,
                new RecordRejector(byId, gate),
                new PixelStatsMatcher(byId, gate),
                new RecordIdCountMatcher(byId, gate),
                new StarSummaryMatcher(byId, gate),
                new PropertiesRecordLookup(byId, gate),
                new ConfirmedDeletionHandler(byId, gate),
                new SessionMatchCounter(byId, gate),
                new DiagnosticsProvider(byId, gate),
                EmptyLaneDiagnosticsProvider.EmptyLaneDiagnosticsList,
                EmptyRootRemovalProvider.EmptyRootRemovalList,
                EmptyScanRunProvider.EmptyScanRunList,
                NullStructuralMapLookup.NullStructuralMapSelector,
                NoOpSecretAction.NoOpSecretHandler,
                AlwaysFalseIdPredicate.AlwaysFalseIdFilter,
                new RecordMatchPredicate(byId, gate),
                NullDeltaLookup.NullDeltaSelector,
                ZeroRetroCountProvider.ZeroRetroCountValue,
                NoOpUnitAction.NoOpUnitHandler
                );
        }
        /// <summary>
        /// Does not go through ofRecords. Each read returns whatever ArtifactComparers.EmptyCatalog
        /// holds.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static Catalog empty
        {
            get
            {
                return global::Alignment.Helpers.ArtifactComparers.EmptyCatalog;
            }
        }

        /// <summary>
        /// Sets field bwu to the given rejected value on each listed id found in byId, and returns
        /// how many writes it made. An absent id is skipped and adds nothing. A repeated id is
        /// rewritten and counted again, so [x; x; z] with only x present returns 2. The current bwu
        /// is not checked, so ids already holding that value still count. This method receives no
        /// gate object and writes byId directly.
        /// </summary>
        internal static int SetRecordsRejectedFlag(
            Dictionary<string, ArtifactRecord> byId,
            FSharpList<string> ids, bool rejected,
            Unit unitVar)
        {
            int n = 0;
            var arg = ids;
            while (!arg.IsEmpty)
            {
                var x = arg.Head;
                int num = n;
                ArtifactRecord value = null;
                int delta;
                // TryGetValue uses the dictionary's own comparer, so for a dictionary built by
                // ofRecords the id match ignores case.
                if (byId.TryGetValue(x, out value))
                {
                    var r = value;
                    // copyRecord receives the field name and the new value as a pair, and its
                    // result is stored under the same key. Because the key already exists, the
                    // indexer replaces the value and adds no entry.
                    byId[x] = CatalogIndex.copyRecord(r, ("bwu", rejected));
                    delta = 1;
                }
                else
                {
                    delta = 0;
                }
                // Because of checked, the running total throws OverflowException instead of
                // wrapping if it ever passes int.MaxValue.
                n = checked(num + delta);
                arg = arg.Tail;
            }
            return n;
        }

        /// <summary>
        /// For each listed id whose record has bxt as None, stores a record with bxt set to Some of
        /// the current UTC time and bxu set to Some "user", and returns how many it changed.
        /// Records whose bxt is already Some are left as they are and are not counted, so a second
        /// call with the same ids returns 0. A repeated id counts once, because after its first hit
        /// bxt is Some. Example: [a; a; z], where a has no bxt and z is absent, returns 1.
        /// </summary>
        internal static int RejectActiveRecords(
            Dictionary<string, ArtifactRecord> byId,
            FSharpList<string> ids,
            Unit unitVar)
        {
            int n = 0;
            FSharpList<string> arg = ids;
            while (!arg.IsEmpty)
            {
                var x = arg.Head;
                int num = n;
                ArtifactRecord value = null;
                int delta;
                // F# stores None as null, so "bxt is null" means the option is None. The && stops
                // before value is read when the id is absent.
                if (byId.TryGetValue(x, out value) && value.bxt is null)
                {
                    var r = value;
                    // DateTime.UtcNow is read once per record, so records changed in a single call
                    // can carry slightly different times. Both fields go to copyRecord in one call
                    // as name and value pairs.
                    byId
                        [x] = CatalogIndex.copyRecord(r, ("bxt", FSharpOption<DateTime>.Some(DateTime.UtcNow)), ("bxu", FSharpOption<string>.Some("user")));
                    delta = 1;
                }
                else
                {
                    delta = 0;
                }
                n = checked(num + delta);
                arg = arg.Tail;
            }
            return n;
        }

        /// <summary>
        /// Stores each given record under its own bux key with bwv set to Some equipmentGroupId,
        /// and returns the length of the list. Unlike the two helpers above, it takes records
        /// rather than ids and does no lookup first. A record whose bux is not yet in byId is
        /// therefore added, and every element adds 1 to the count. If two records share a bux
        /// ignoring case, the later one wins, yet both are counted.
        /// </summary>
        internal static int AssignEquipmentGroup(
            Dictionary<string, ArtifactRecord> byId,
            string equipmentGroupId,
            FSharpList<ArtifactRecord> arg,
            Unit unitVar)
        {
            int n = 0;
            // The arg parameter itself serves as the cursor. Advancing it only rebinds the local,
            // so the caller's list is unchanged.
            while (!arg.IsEmpty)
            {
                var x = arg.Head;
                var num = n;
                // The entry is keyed by x.bux from the record passed in, not by any separate id,
                // so whatever bux the caller's record carries decides which entry is written.
                byId[x.bux] = CatalogIndex.copyRecord(x, ("bwv", FSharpOption<string>.Some(equipmentGroupId)));
                n = checked(num + 1);
                arg = arg.Tail;
            }
            return n;
        }
        /// <summary>
        /// Compares two records by bvb with the arguments swapped, which gives newest-first order.
        /// When a.bvb is later than b.bvb, DateTime.Compare(b.bvb, a.bvb) is negative and a sorts
        /// first. Equal bvb values return 0. The two-argument OptimizedClosures base lets F#
        /// callers pass both records in one Invoke.
        /// </summary>
        [Serializable]
        internal sealed class ArtifactDateComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            [DebuggerNonUserCode]
            internal ArtifactDateComparer() {}
            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
                return DateTime.Compare(b.bvb, a.bvb);
            }
            internal static readonly ArtifactDateComparer DateDescendingComparer = new ArtifactDateComparer();
        }
        /// <summary>
        /// True when bxt is None, which F# stores as null. This is the same test as
        /// ActiveRecordTest and the opposite of RejectedRecordPredicate.
        /// </summary>
        [Serializable]
        internal sealed class ActiveRecordPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal ActiveRecordPredicate() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxt == null;
            }
            internal static readonly ActiveRecordPredicate ActiveRecordFilter = new ActiveRecordPredicate();
        }
        [Serializable]
        internal sealed partial class AllRecordsProvider : FSharpFunc<Unit, FSharpList<ArtifactRecord>>
        {
            /// <summary>
            /// Function from unit to a list of records. It carries only the shared byId and gate,
            /// both set by its constructor.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal AllRecordsProvider(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class RecordByIdLookup : FSharpFunc<string, FSharpOption<ArtifactRecord>>
        {
            /// <summary>
            /// Function from a string id to an optional record. It holds the same byId and gate
            /// instances as the other closures ofRecords builds.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordByIdLookup(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// Makes the same bxt-is-None test as ActiveRecordPredicate, but as its own class with its
        /// own shared instance, ActiveRecordTestFilter.
        /// </summary>
        [Serializable]
        internal sealed class ActiveRecordTest : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal ActiveRecordTest() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxt == null;
            }
            internal static readonly ActiveRecordTest ActiveRecordTestFilter = new ActiveRecordTest();
        }
        [Serializable]
        internal sealed partial class RecordCountProvider : FSharpFunc<Unit, int>
        {
            /// <summary>
            /// Function from unit to an int. It carries the shared byId, unlike ZeroCountProvider,
            /// which has the same signature but no state.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordCountProvider(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// True when bxt is Some. This is the exact complement of ActiveRecordPredicate, so for any
        /// record exactly one of the two holds.
        /// </summary>
        [Serializable]
        internal sealed class RejectedRecordPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal RejectedRecordPredicate() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxt != null;
            }
            internal static readonly RejectedRecordPredicate RejectedRecordFilter = new RejectedRecordPredicate();
        }
        /// <summary>
        /// Orders records by bxt in descending order, using F# structural comparison on the options
        /// with the arguments swapped as in ArtifactDateComparer. In that comparison None ranks
        /// below any Some. Swapping the arguments therefore puts records that have a bxt value
        /// before those without, and among values the latest comes first. Two None values compare
        /// equal.
        /// </summary>
        [Serializable]
        internal sealed class RejectedAtComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            [DebuggerNonUserCode]
            internal RejectedAtComparer() {}
            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
                return LanguagePrimitives.HashCompare.GenericComparisonIntrinsic<FSharpOption<DateTime>>(b.bxt, a.bxt);
            }
            internal static readonly RejectedAtComparer RejectedAtOrderComparer = new RejectedAtComparer();
        }
        [Serializable]
        internal sealed partial class RecordSnapshotProvider : FSharpFunc<Unit, FSharpList<ArtifactRecord>>
        {
            /// <summary>
            /// Function from unit to a list of records, over the shared byId and gate. Its
            /// signature matches AllRecordsProvider, and it is passed in a separate constructor
            /// slot.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordSnapshotProvider(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class RecordFinder : FSharpFunc<string, FSharpOption<ArtifactRecord>>
        {
            /// <summary>
            /// Function from a string to an optional record, over the shared byId and gate. Its
            /// signature matches RecordByIdLookup, and it fills a separate constructor slot.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordFinder(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// Returns the empty RootStatus list on every call.
        /// </summary>
        [Serializable]
        internal sealed class EmptyRootStatusProvider : FSharpFunc<Unit, FSharpList<RootStatus>>
        {
            [DebuggerNonUserCode]
            internal EmptyRootStatusProvider() {}
            public override FSharpList<RootStatus> Invoke(Unit unitVar0)
            {
                return FSharpList<RootStatus>.Empty;
            }
            internal static readonly EmptyRootStatusProvider EmptyRootStatusList = new EmptyRootStatusProvider();
        }
        /// <summary>
        /// Always returns 0, whatever byId contains.
        /// </summary>
        [Serializable]
        internal sealed class ZeroCountProvider : FSharpFunc<Unit, int>
        {
            [DebuggerNonUserCode]
            internal ZeroCountProvider() {}
            public override int Invoke(Unit unitVar0)
            {
                return 0;
            }
            internal static readonly ZeroCountProvider ZeroCountValue = new ZeroCountProvider();
        }
        /// <summary>
        /// Accepts a (string, bool) pair and does nothing. Returning null is how C# produces the F#
        /// unit value.
        /// </summary>
        [Serializable]
        internal sealed class NoOpRootUpdater : FSharpFunc<Tuple<string, bool>, Unit> 
        {
            [DebuggerNonUserCode]
            internal NoOpRootUpdater() {}
            public override Unit Invoke(Tuple<string, bool> _arg1)
            {
                return null;
            }
            internal static readonly NoOpRootUpdater NoOpRootUpdate = new NoOpRootUpdater();
        }
        /// <summary>
        /// Returns null, which F# reads as None, for every LibraryRoot and SourceSecret pair, so
        /// this function never yields a string.
        /// </summary>
        [Serializable]
        internal sealed class NullSecretResolver : FSharpFunc<Tuple<LibraryRoot, SourceSecret>, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal NullSecretResolver() {}
            public override FSharpOption<string> Invoke(Tuple<LibraryRoot, SourceSecret> _arg1)
            {
                return null;
            }
            internal static readonly NullSecretResolver NullSecretSelector = new NullSecretResolver();
        }
        /// <summary>
        /// Ignores its string and returns unit. It is one of several no-op actions of this shape
        /// that differ only by name and instance.
        /// </summary>
        [Serializable]
        internal sealed class NoOpStringAction : FSharpFunc<string, Unit>      
        {
            [DebuggerNonUserCode]
            internal NoOpStringAction() {}
            public override Unit Invoke(string _arg1)
            {
                return null;
            }
            internal static readonly NoOpStringAction NoOpStringHandler = new NoOpStringAction();
        }
        /// <summary>
        /// Returns false for any sequence and string without enumerating the sequence. Its
        /// OptimizedClosures base takes both arguments in one Invoke.
        /// </summary>
        [Serializable]
        internal sealed class AlwaysFalseMatcher : OptimizedClosures.FSharpFunc<IEnumerable<string>, string, bool>
        {
            [DebuggerNonUserCode]
            internal AlwaysFalseMatcher() {}
            public override bool Invoke(IEnumerable<string> _arg4, string _arg3)
            {
                return false;
            }
            internal static readonly AlwaysFalseMatcher AlwaysFalseSourceMatcher = new AlwaysFalseMatcher();
        }
        /// <summary>
        /// Maps every string to UnfoldResult.UnfoldNotFound without inspecting it, so even an id
        /// present in byId gets that answer from this function.
        /// </summary>
        [Serializable]
        internal sealed class NotFoundUnfolder : FSharpFunc<string, UnfoldResult>
        {
            [DebuggerNonUserCode]
            internal NotFoundUnfolder() {}
            public override UnfoldResult Invoke(string _arg5)
            {
                return UnfoldResult.UnfoldNotFound;
            }
            internal static readonly NotFoundUnfolder NotFoundUnfoldSelector = new NotFoundUnfolder();
        }
        /// <summary>
        /// Takes a list of ids and returns unit without walking the list or touching any
        /// dictionary.
        /// </summary>
        [Serializable]
        internal sealed class NoOpIdListAction : FSharpFunc<FSharpList<string>, Unit>    
        {
            [DebuggerNonUserCode]
            internal NoOpIdListAction() {}
            public override Unit Invoke(FSharpList<string> _arg1)
            {
                return null;
            }
            internal static readonly NoOpIdListAction NoOpIdListHandler = new NoOpIdListAction();
        }
        /// <summary>
        /// Accepts a (string, bool, list of strings) triple and does nothing with it.
        /// </summary>
        [Serializable]
        internal sealed class NoOpEntryAction : FSharpFunc<Tuple<string, bool, FSharpList<string>>, Unit>
        {
            [DebuggerNonUserCode]
            internal NoOpEntryAction() {}
            public override Unit Invoke(Tuple<string, bool, FSharpList<string>> _arg1)
            {
                return null;
            }
            internal static readonly NoOpEntryAction NoOpEntryHandler = new NoOpEntryAction();
        }
        /// <summary>
        /// Accepts a string paired with an optional string and returns unit. None and Some inputs
        /// are treated alike.
        /// </summary>
        [Serializable]
        internal sealed class NoOpOptionalNoteAction : FSharpFunc<Tuple<string, FSharpOption<string>>, Unit>
        {
            [DebuggerNonUserCode]
            internal NoOpOptionalNoteAction() {}
            public override Unit Invoke(Tuple<string, FSharpOption<string>> _arg1)
            {
                return null;
            }
            internal static readonly NoOpOptionalNoteAction NoOpNoteHandler = new NoOpOptionalNoteAction();
        }
        /// <summary>
        /// Has the same shape and behaviour as NoOpOptionalNoteAction, but is a separate singleton
        /// for its own constructor slot.
        /// </summary>
        [Serializable]
        internal sealed class NoOpOptionalTagAction : FSharpFunc<Tuple<string, FSharpOption<string>>, Unit>
        {
            [DebuggerNonUserCode]
            internal NoOpOptionalTagAction() {}
            public override Unit Invoke(Tuple<string, FSharpOption<string>> _arg1)
            {
                return null;
            }
            internal static readonly NoOpOptionalTagAction NoOpTagHandler = new NoOpOptionalTagAction();
        }
        /// <summary>
        /// Ignores a string and its list of IntakeRule values, and stores nothing.
        /// </summary>
        [Serializable]
        internal sealed class NoOpIntakeRuleAction : FSharpFunc<Tuple<string, FSharpList<IntakeRule>>, Unit>       
        {
            [DebuggerNonUserCode]
            internal NoOpIntakeRuleAction() {}
            public override Unit Invoke(Tuple<string, FSharpList<IntakeRule>> _arg1)
            {
                return null;
            }
            internal static readonly NoOpIntakeRuleAction NoOpIntakeRuleHandler = new NoOpIntakeRuleAction();
        }
        /// <summary>
        /// Ignores its string argument and reports a preview with every count at zero.
        /// </summary>
        [Serializable]
        internal sealed class EmptyRetroPreviewFactory : FSharpFunc<string, RuleRetroPreview>
        {
            [DebuggerNonUserCode]
            internal EmptyRetroPreviewFactory() {}
            public override RuleRetroPreview Invoke(string _arg6)
            {
                // Builds a new RuleRetroPreview with all four values set to 0 on each call, rather
                // than returning one shared instance.
                return new RuleRetroPreview(0, 0, 0, 0);
            }
            internal static readonly EmptyRetroPreviewFactory EmptyRetroPreviewSource = new EmptyRetroPreviewFactory();
        }
        /// <summary>
        /// Returns false for every string, including null.
        /// </summary>
        [Serializable]
        internal sealed class AlwaysFalseStringPredicate : FSharpFunc<string, bool>         
        {
            [DebuggerNonUserCode]
            internal AlwaysFalseStringPredicate() {}
            public override bool Invoke(string _arg7)
            {
                return false;
            }
            internal static readonly AlwaysFalseStringPredicate AlwaysFalseStringFilter = new AlwaysFalseStringPredicate();
        }
        /// <summary>
        /// Returns the empty RuleRetroRun list on every call.
        /// </summary>
        [Serializable]
        internal sealed class EmptyRetroRunProvider : FSharpFunc<Unit, FSharpList<RuleRetroRun>>
        {
            [DebuggerNonUserCode]
            internal EmptyRetroRunProvider() {}
            public override FSharpList<RuleRetroRun> Invoke(Unit unitVar0)
            {
                return FSharpList<RuleRetroRun>.Empty;
            }
            internal static readonly EmptyRetroRunProvider EmptyRetroRunList = new EmptyRetroRunProvider();
        }
        /// <summary>
        /// Ignores a string and two lists of strings, and returns unit.
        /// </summary>
        [Serializable]
        internal sealed class NoOpRetroRunAction : FSharpFunc<Tuple<string, FSharpList<string>, FSharpList<string>>, Unit>
        { 
            [DebuggerNonUserCode]
            internal NoOpRetroRunAction() {}
            public override Unit Invoke(Tuple<string, FSharpList<string>, FSharpList<string>> _arg1)
            {
                return null;
            }
            internal static readonly NoOpRetroRunAction NoOpRetroRunHandler = new NoOpRetroRunAction();
        }
        /// <summary>
        /// Ignores its string argument and returns unit.
        /// </summary>
        [Serializable]
        internal sealed class NoOpIdAction : FSharpFunc<string, Unit>
        {
            [DebuggerNonUserCode]
            internal NoOpIdAction() {}
            public override Unit Invoke(string _arg1)
            {
                return null;
            }
            internal static readonly NoOpIdAction NoOpIdHandler = new NoOpIdAction();
        }
        /// <summary>
        /// Same no-op behaviour as NoOpIdAction, as a separate singleton.
        /// </summary>
        [Serializable]
        internal sealed class NoOpNameAction : FSharpFunc<string, Unit>     
        {
            [DebuggerNonUserCode]
            internal NoOpNameAction() {}
            public override Unit Invoke(string _arg1)
            {
                return null;
            }
            internal static readonly NoOpNameAction NoOpNameHandler = new NoOpNameAction();
        }
        /// <summary>
        /// Same no-op behaviour as NoOpIdAction, as a separate singleton.
        /// </summary>
        [Serializable]
        internal sealed class NoOpPathAction : FSharpFunc<string, Unit>          
        {
            [DebuggerNonUserCode]
            internal NoOpPathAction() {}
            public override Unit Invoke(string _arg1)
            {
                return null;
            }
            internal static readonly NoOpPathAction NoOpPathHandler = new NoOpPathAction();
        }
        /// <summary>
        /// Same no-op behaviour as NoOpIdAction, as a separate singleton.
        /// </summary>
        [Serializable]
        internal sealed class NoOpKeyAction : FSharpFunc<string, Unit>       
        {
            [DebuggerNonUserCode]
            internal NoOpKeyAction() {}
            public override Unit Invoke(string _arg1)
            {
                return null;
            }
            internal static readonly NoOpKeyAction NoOpKeyHandler = new NoOpKeyAction();
        }
        /// <summary>
        /// Returns its argument unchanged. Because unit has only one value, this has no effect.
        /// UnitDeltaHandlerFactory hands this function back.
        /// </summary>
        [Serializable]
        internal sealed class IdentityUnitFunc : FSharpFunc<Unit, Unit>
        {
            [DebuggerNonUserCode]
            internal IdentityUnitFunc() {}
            public override Unit Invoke(Unit x)
            {
                return x;
            }
            internal static readonly IdentityUnitFunc IdentityUnitValue = new IdentityUnitFunc();
        }
        /// <summary>
        /// Takes a curried delta handler (CatalogDelta, then DeltaOrigin) and returns a
        /// unit-to-unit function.
        /// </summary>
        [Serializable]
        internal sealed class UnitDeltaHandlerFactory : FSharpFunc<FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>>, FSharpFunc<Unit, Unit>> 
        {
            [DebuggerNonUserCode]
            internal UnitDeltaHandlerFactory() {}
            /// <summary>
            /// The handler is neither stored nor called. A handler passed in here therefore never
            /// receives a CatalogDelta, and invoking the returned function does nothing.
            /// </summary>
            public override FSharpFunc<Unit, Unit> Invoke(FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>> _arg2)
            {
                return IdentityUnitFunc.IdentityUnitValue;
            }
            internal static readonly UnitDeltaHandlerFactory UnitDeltaHandlerSource = new UnitDeltaHandlerFactory();
        }
        [Serializable]
        internal sealed partial class RecordRejector : OptimizedClosures.FSharpFunc<FSharpList<string>, bool, int>
        {
            /// <summary>
            /// Two-argument closure from a list of ids and a bool to an int. Those types match
            /// SetRecordsRejectedFlag's parameters apart from byId and the trailing unit. It holds
            /// the shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordRejector(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class PixelStatsMatcher : OptimizedClosures.FSharpFunc<string, FensaTor.PreProcessing.Statistics.PixelStats, Tuple<int, int>, bool>
        {
            /// <summary>
            /// Takes a string, a PixelStats value and an int pair, and returns a bool. It holds the
            /// shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal PixelStatsMatcher(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class RecordIdCountMatcher : OptimizedClosures.FSharpFunc<string, int, bool>
        {
            /// <summary>
            /// Takes a string and an int and returns a bool, over the shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordIdCountMatcher(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class StarSummaryMatcher : OptimizedClosures.FSharpFunc<string, FensaTor.PreProcessing.Stars.StarSummary, string, string, bool>
        {
            /// <summary>
            /// Takes a string, a StarSummary and two more strings, and returns a bool, over the
            /// shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal StarSummaryMatcher(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class PropertiesRecordLookup : OptimizedClosures.FSharpFunc<string, ArtifactProperties, FSharpOption<ArtifactRecord>>
        {
            /// <summary>
            /// Takes a string and an ArtifactProperties value and returns an optional record, over
            /// the shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal PropertiesRecordLookup(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        [Serializable]
        internal sealed partial class ConfirmedDeletionHandler : FSharpFunc<ConfirmedFileDeletion, Tuple<int, FSharpList<string>>>
        {
            /// <summary>
            /// Maps a ConfirmedFileDeletion to a pair of an int and a list of strings, over the
            /// shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal ConfirmedDeletionHandler(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// Predicate built from a session date, an optional instrument and an optional telescope.
        /// Because it carries per-use values, it has no shared static instance. A record matches
        /// only if all of these hold: bvc is "Frame", bwq falls on sessionDate's day, bwv is None,
        /// bvu equals instrument, and bvt equals telescope.
        /// </summary>
        [Serializable]
        internal sealed class SessionFrameMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public DateTime sessionDate;
            public FSharpOption<string> instrument;
            public FSharpOption<string> telescope;
            [DebuggerNonUserCode]
            internal SessionFrameMatcher(DateTime sessionDate, FSharpOption<string> instrument, FSharpOption<string> telescope)
            {
                this.sessionDate = sessionDate;
                this.instrument = instrument;
                this.telescope = telescope;
            }
            public override bool Invoke(ArtifactRecord r)
            {
                // string.Equals on two strings is ordinal and case-sensitive, so a bvc of "frame"
                // or null fails and the method returns false.
                if(string.Equals(r.bvc, "Frame"))
                {
                    FSharpOption<DateTime> date;
                    // Only the calendar day of bwq is kept, so any time on that day matches. A
                    // None bwq becomes None, which never equals Some of the session day, so such
                    // records never match.
                    FSharpOption<DateTime> _sessionDate = r.bwq;
                    if (_sessionDate != null)
                    {
                        date = FSharpOption<DateTime>.Some(_sessionDate.Value.Date);
                    }
                    else
                    {
                        date = null;
                    }
                    // The session's time of day is dropped as well. For example, bwq at 23:30 and
                    // sessionDate at 00:10 of the same day compare equal here.
                    var d = sessionDate.Date;
                    // F# structural equality on options treats None as equal to None, and Some as
                    // equal to Some only when the contents match. A None instrument therefore
                    // matches only records whose bvu is None, not every instrument. The checks run
                    // left to right, and the telescope comparison's result is returned once the
                    // others pass.
                    if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<DateTime>>(date, FSharpOption<DateTime>.Some(d))
                        && r.bwv is null
                        && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvu, instrument))
                        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvt, telescope);
                }

                // Reached when bvc is not "Frame" or when one of the first three conditions fails.
                return false;
            }
        }
        [Serializable]
        internal sealed partial class SessionMatchCounter : OptimizedClosures.FSharpFunc<DateTime, string, FSharpOption<string>, FSharpOption<string>, int>
        {
            /// <summary>
            /// Takes a date, a string and two optional strings, and returns an int. The date and
            /// the optional strings have the same types as SessionFrameMatcher's constructor
            /// arguments. It holds the shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal SessionMatchCounter(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// True when bxc is Some. UnlinkedRecordPredicate tests the reverse.
        /// </summary>
        [Serializable]
        internal sealed class LinkedRecordPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal LinkedRecordPredicate() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxc != null;
            }
            internal static readonly LinkedRecordPredicate LinkedRecordFilter = new LinkedRecordPredicate();
        }
        /// <summary>
        /// True when bxc is None, the complement of LinkedRecordPredicate.
        /// </summary>
        [Serializable]
        internal sealed class UnlinkedRecordPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal UnlinkedRecordPredicate() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxc == null;
            }
            internal static readonly UnlinkedRecordPredicate UnlinkedRecordFilter = new UnlinkedRecordPredicate();
        }
        /// <summary>
        /// True when bww is Some, whatever its content.
        /// </summary>
        [Serializable]
        internal sealed class AnnotatedRecordPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal AnnotatedRecordPredicate() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bww != null;
            }
            internal static readonly AnnotatedRecordPredicate AnnotatedRecordFilter = new AnnotatedRecordPredicate();
        }
        /// <summary>
        /// Returns the bool field bwu directly. This is the field SetRecordsRejectedFlag writes.
        /// </summary>
        [Serializable]
        internal sealed class FlaggedRecordPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal FlaggedRecordPredicate() {}
            public override bool Invoke(ArtifactRecord r)
            {
                return r.bwu;
            }
            internal static readonly FlaggedRecordPredicate FlaggedRecordFilter = new FlaggedRecordPredicate();
        }
        [Serializable]
        internal sealed partial class DiagnosticsProvider : FSharpFunc<Unit, CatalogDiagnostics>
        {
            /// <summary>
            /// Function from unit to CatalogDiagnostics, over the shared byId and gate.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal DiagnosticsProvider(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// Returns the empty ScanLaneDiagnostics list on every call.
        /// </summary>
        [Serializable]
        internal sealed class EmptyLaneDiagnosticsProvider : FSharpFunc<Unit, FSharpList<ScanLaneDiagnostics>>
        {
            [DebuggerNonUserCode]
            internal EmptyLaneDiagnosticsProvider() {}
            public override FSharpList<ScanLaneDiagnostics> Invoke(Unit unitVar0)
            {
                return FSharpList<ScanLaneDiagnostics>.Empty;
            }
            internal static readonly EmptyLaneDiagnosticsProvider EmptyLaneDiagnosticsList = new EmptyLaneDiagnosticsProvider();
        }
        /// <summary>
        /// Returns the empty RootRemovalRun list on every call.
        /// </summary>
        [Serializable]
        internal sealed class EmptyRootRemovalProvider : FSharpFunc<Unit, FSharpList<RootRemovalRun>>
        {
            [DebuggerNonUserCode]
            internal EmptyRootRemovalProvider() {}
            public override FSharpList<RootRemovalRun> Invoke(Unit unitVar0)
            {
                return FSharpList<RootRemovalRun>.Empty;
            }
            internal static readonly EmptyRootRemovalProvider EmptyRootRemovalList = new EmptyRootRemovalProvider();
        }
        /// <summary>
        /// Returns the empty ScanRunInfo list on every call.
        /// </summary>
        [Serializable]
        internal sealed class EmptyScanRunProvider : FSharpFunc<Unit, FSharpList<ScanRunInfo>>        
        {
            [DebuggerNonUserCode]
            internal EmptyScanRunProvider() {}
            public override FSharpList<ScanRunInfo> Invoke(Unit unitVar0)
            {
                return FSharpList<ScanRunInfo>.Empty;
            }
            internal static readonly EmptyScanRunProvider EmptyScanRunList = new EmptyScanRunProvider();
        }
        /// <summary>
        /// Returns None, as null, for every string.
        /// </summary>
        [Serializable]
        internal sealed class NullStructuralMapLookup : FSharpFunc<string, FSharpOption<FSharpList<StructuralMapNode>>>
        {
            [DebuggerNonUserCode]
            internal NullStructuralMapLookup() {}
            public override FSharpOption<FSharpList<StructuralMapNode>> Invoke(string _arg8)
            {
                return null;
            }
            internal static readonly NullStructuralMapLookup NullStructuralMapSelector = new NullStructuralMapLookup();
        } 
        /// <summary>
        /// Ignores its string and stores nothing.
        /// </summary>
        [Serializable]
        internal sealed class NoOpSecretAction : FSharpFunc<string, Unit>     
        {
            [DebuggerNonUserCode]
            internal NoOpSecretAction() {}
            public override Unit Invoke(string _arg1)
            {
                return null;
            }
            internal static readonly NoOpSecretAction NoOpSecretHandler = new NoOpSecretAction();
        }
        /// <summary>
        /// Answers false for every id, including null.
        /// </summary>
        [Serializable]
        internal sealed class AlwaysFalseIdPredicate : FSharpFunc<string, bool>     
        {
            [DebuggerNonUserCode]
            internal AlwaysFalseIdPredicate() {}
            public override bool Invoke(string _arg9)
            {
                return false;
            }
            internal static readonly AlwaysFalseIdPredicate AlwaysFalseIdFilter = new AlwaysFalseIdPredicate();
        }
        [Serializable]
        internal sealed partial class RecordMatchPredicate : FSharpFunc<ArtifactRecord, bool> 
        {
            /// <summary>
            /// Record predicate that carries byId and gate, unlike the stateless predicates above.
            /// </summary>
            public Dictionary<string, ArtifactRecord> byId;
            public object gate;
            [DebuggerNonUserCode]
            internal RecordMatchPredicate(Dictionary<string, ArtifactRecord> byId, object gate)
            {
                this.byId = byId;
                this.gate = gate;
            }
        }
        /// <summary>
        /// Returns None, as null, for every string.
        /// </summary>
        [Serializable]
        internal sealed class NullDeltaLookup : FSharpFunc<string, FSharpOption<CatalogDelta>>
        {
            [DebuggerNonUserCode]
            internal NullDeltaLookup() {}
            public override FSharpOption<CatalogDelta> Invoke(string _arg10)
            {
                return null;
            }
            internal static readonly NullDeltaLookup NullDeltaSelector = new NullDeltaLookup();
        }
        /// <summary>
        /// Always returns 0. It behaves like ZeroCountProvider but is a separate singleton.
        /// </summary>
        [Serializable]
        internal sealed class ZeroRetroCountProvider : FSharpFunc<Unit, int>
        {
            [DebuggerNonUserCode]
            internal ZeroRetroCountProvider() {}
            public override int Invoke(Unit unitVar0)
            {
                return 0;
            }
            internal static readonly ZeroRetroCountProvider ZeroRetroCountValue = new ZeroRetroCountProvider();
        }
        /// <summary>
        /// Accepts unit and returns unit, with no effect.
        /// </summary>
        [Serializable]
        internal sealed class NoOpUnitAction : FSharpFunc<Unit, Unit>
        {
            [DebuggerNonUserCode]
            internal NoOpUnitAction() {}
            public override Unit Invoke(Unit _arg1)
            {
                return null;
            }
            internal static readonly NoOpUnitAction NoOpUnitHandler = new NoOpUnitAction();
        }
    }
}
