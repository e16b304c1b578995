/*
 * Implements the Invoke bodies of the catalogue's function objects, which all read or rewrite one
 * shared dictionary of records keyed by id while holding one shared gate object. Lookups go
 * through find, which hides records the active filter rejects unless the caller asks for them.
 * Single-record edits go through change, which locks, finds the active record, builds a
 * replacement and stores it under the same id. Bulk edits and sorted listings also run entirely
 * inside the lock, so each call sees the dictionary in one consistent state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static FensaTor.PreProcessing.Statistics;
using static FensaTor.PreProcessing.Stars;

namespace FensaTor.Desktop
{
    // The in-memory catalogue's functions over the shared id dictionary; each takes the gate.
    public static partial class CatalogModule
    {
        /// <summary>
        /// Returns Some only when the id is present and either includeDeleted is true or
        /// ActiveRecordFilter accepts the record; otherwise null, which is None. A missing id and a
        /// filtered-out record both give None, so callers cannot tell them apart.
        /// </summary>
        static FSharpOption<ArtifactRecord> find(Dictionary<string, ArtifactRecord> byId, string id, bool includeDeleted) =>
            byId.TryGetValue(id, out ArtifactRecord r) && (includeDeleted || ActiveRecordPredicate.ActiveRecordFilter.Invoke(r)) ? FSharpOption<ArtifactRecord>.Some(r) : null;

        /// <summary>
        /// Returns false without calling f when find yields None. Because f runs while the gate is
        /// held, a slow transformation blocks every other catalogue call for that time.
        /// </summary>
        static bool change(Dictionary<string, ArtifactRecord> byId, object gate, string id, Func<ArtifactRecord, ArtifactRecord> f)
        {
            lock (gate)
            {
                // Passing false means a record the active filter rejects can never be edited
                // through change.
                FSharpOption<ArtifactRecord> r = find(byId, id, false);
                if (r == null)
                    return false;
                // The result is stored under the id passed in, not under any id the new record
                // carries.
                byId[id] = f(r.Value);
                return true;
            }
        }

        internal sealed partial class AllRecordsProvider
        {
            /// <summary>
            /// Filters and materialises the values into an array before sorting with
            /// DateDescendingComparer, all under the lock, so the returned immutable list is a
            /// snapshot that later edits do not touch.
            /// </summary>
            public override FSharpList<ArtifactRecord> Invoke(Unit _)
            {
                lock (gate)
                    return SeqModule.ToList(SeqModule.SortWith(ArtifactDateComparer.DateDescendingComparer, byId.Values.Where(ActiveRecordPredicate.ActiveRecordFilter.Invoke).ToArray()));
            }
        }

        internal sealed partial class RecordByIdLookup
        {
            public override FSharpOption<ArtifactRecord> Invoke(string id)
            {
                lock (gate)
                    return find(byId, id, false);
            }
        }

        internal sealed partial class RecordCountProvider
        {
            /// <summary>
            /// Counts with ActiveRecordTest.ActiveRecordTestFilter, a different filter object from
            /// the ActiveRecordFilter that find and the full listing use.
            /// </summary>
            public override int Invoke(Unit _)
            {
                lock (gate)
                    return byId.Values.Count(ActiveRecordTest.ActiveRecordTestFilter.Invoke);
            }
        }

        internal sealed partial class RecordSnapshotProvider
        {
            /// <summary>
            /// Lists only records the rejected filter accepts, ordered by RejectedAtOrderComparer.
            /// </summary>
            public override FSharpList<ArtifactRecord> Invoke(Unit _)
            {
                lock (gate)
                    return SeqModule.ToList(SeqModule.SortWith(RejectedAtComparer.RejectedAtOrderComparer, byId.Values.Where(RejectedRecordPredicate.RejectedRecordFilter.Invoke).ToArray()));
            }
        }

        internal sealed partial class RecordFinder
        {
            /// <summary>
            /// Passes includeDeleted = true, so a record is returned whatever the active filter
            /// says.
            /// </summary>
            public override FSharpOption<ArtifactRecord> Invoke(string id)
            {
                lock (gate)
                    return find(byId, id, true);
            }
        }

        internal sealed partial class RecordRejector
        {
            /// <summary>
            /// The gate is held for the whole batch, so no other call sees some ids flagged and
            /// others not.
            /// </summary>
            public override int Invoke(FSharpList<string> ids, bool rejected)
            {
                lock (gate)
                    return SetRecordsRejectedFlag(byId, ids, rejected, null);
            }
        }

        internal sealed partial class PixelStatsMatcher
        {
            /// <summary>
            /// The size tuple is unpacked as Item1 then Item2 into withTileStats; the result is
            /// false when the id is missing or inactive.
            /// </summary>
            public override bool Invoke(string id, PixelStats stats, Tuple<int, int> size) =>
                change(byId, gate, id, r => CatalogIndex.withTileStats(r, stats, size.Item1, size.Item2));
        }

        internal sealed partial class RecordIdCountMatcher
        {
            /// <summary>
            /// Replaces only the field named "bwy" on a copy of the record, setting it to Some
            /// tileSize.
            /// </summary>
            public override bool Invoke(string id, int tileSize) =>
                change(byId, gate, id, r => CatalogIndex.copyRecord(r, ("bwy", FSharpOption<int>.Some(tileSize))));
        }

        internal sealed partial class StarSummaryMatcher
        {
            public override bool Invoke(string id, StarSummary summary, string input, string version) =>
                change(byId, gate, id, r => CatalogIndex.withStars(r, summary, input, version));
        }

        internal sealed partial class PropertiesRecordLookup
        {
            /// <summary>
            /// Returns the stored record after a successful change and None when change returned
            /// false.
            /// </summary>
            public override FSharpOption<ArtifactRecord> Invoke(string id, ArtifactProperties props) =>
                change(byId, gate, id, r => ArtifactMutations.applyProperties(r, props)) ? FSharpOption<ArtifactRecord>.Some(byId[id]) : null;
        }

        internal sealed partial class ConfirmedDeletionHandler
        {
            public override Tuple<int, FSharpList<string>> Invoke(ConfirmedFileDeletion confirmed)
            {
                // The ids are taken from the confirmation before the lock is acquired; the same
                // list is returned beside the count.
                FSharpList<string> ids = FileDeletion.artifactIds(confirmed);
                lock (gate)
                    return Tuple.Create(RejectActiveRecords(byId, ids, null), ids);
            }
        }

        internal sealed partial class SessionMatchCounter
        {
            /// <summary>
            /// Selects every record, active or not, that a SessionFrameMatcher built from the date,
            /// instrument and telescope accepts, then hands that list and the group id to
            /// AssignEquipmentGroup and returns its count.
            /// </summary>
            public override int Invoke(DateTime sessionDate, string equipmentGroupId, FSharpOption<string> instrument, FSharpOption<string> telescope)
            {
                lock (gate)
                    return AssignEquipmentGroup(byId, equipmentGroupId,
                        SeqModule.ToList(byId.Values.Where(new SessionFrameMatcher(sessionDate, instrument, telescope).Invoke).ToArray()), null);
            }
        }

        internal sealed partial class DiagnosticsProvider
        {
            /// <summary>
            /// Gives three counts over all records, inactive ones included: bxt null, bxt set, and
            /// bxt null with bve other than "Ok". Both list arguments are always empty here.
            /// </summary>
            public override CatalogDiagnostics Invoke(Unit _)
            {
                lock (gate)
                    return new CatalogDiagnostics(byId.Values.Count(r => r.bxt == null), byId.Values.Count(r => r.bxt != null),
                        byId.Values.Count(r => r.bxt == null && r.bve != "Ok"), FSharpList<string>.Empty, FSharpList<string>.Empty);
            }
        }

        /// <summary>RegisterMaster: stores the record under its id.</summary>
        internal sealed partial class RecordMatchPredicate
        {
            /// <summary>
            /// Ignores the active filter and overwrites any existing entry for r.bux.
            /// </summary>
            public override bool Invoke(ArtifactRecord r)
            {
                lock (gate)
                {
                    // Presence is tested before the write, so the result is true only for an id
                    // not seen before.
                    bool added = !byId.ContainsKey(r.bux);
                    byId[r.bux] = r;
                    return added;
                }
            }
        }
    }
}
