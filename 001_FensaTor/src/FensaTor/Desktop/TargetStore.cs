/*
 * Stores TargetRecord values under a canonical string id derived from a TargetKey, and exposes
 * them as a TargetStore built from seven F# function objects. createAt gives every operation the
 * same LiteDatabase and one shared lock object. inMemory gives a parallel set of classes one
 * shared Dictionary and its own lock, so callers see the same shape whichever backend they get.
 * upsertMerge builds the record a write stores: it picks or synthesizes a seed, stamps
 * LastModified, then applies a single-slot update closure such as ReferenceUpdate or PinnedUpdate.
 * Records are never changed in place; each step builds a new TargetRecord.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

// =============================================================================
// TargetStore — the persistence seam
// =============================================================================
// Storage for sequence targets, keyed by TargetKey.
//
// Two backends share one shape: createAt over a LiteDB file, inMemory over a
// plain dictionary guarded by a lock.
// =============================================================================

/// Composite key at every store boundary. Records are keyed by the canonical
/// "source#name" / "∅#name" string, never the key value itself.
[RequireQualifiedAccess]
public static class TargetKeyModule {
    /// <summary>
    /// A missing Source is an F# None, which is null here, and turns into the ∅ marker. Source
    /// "main" with Name "core" gives "main#core"; no Source with Name "core" gives "∅#core".
    /// </summary>
    public static string canonical(TargetKey k) =>
        (k.Source is null ? "∅" : k.Source.Value) + "#" + k.Name;
}

public static partial class TargetStoreModule {
    [Literal] public const string CollectionName = "targets";
    [Literal] internal const string DbFileName = "targets.litedb";

    /// Opens a LiteDB file at path over a shared connection, storing dates as UTC.
    public static LiteDatabase openDb(string path) {
        // Connection=shared makes LiteDB open the file per operation rather than hold it
        // exclusively, so other connections to the same path can coexist.
        var db = new LiteDatabase($"Filename={path};Connection=shared", StoreBson.registerOptions(new BsonMapper()));
        // With UtcDate on, dates read back as UTC kind rather than converted to local time, which
        // matches the DateTime.UtcNow stamps written below.
        db.UtcDate = true;
        return db;
    }

    /// One target's own write step: take the existing record (or synthesize one
    /// from the key if none exists), stamp LastModified with now, then apply mutate.
    internal static TargetRecord upsertMerge(FSharpOption<TargetRecord> existing,
                                             TargetKey key,
                                             FSharpFunc<TargetRecord, TargetRecord> mutate) {
        // A None option arrives as null, so a null test chooses between reusing the stored record
        // and a fresh one whose Id is the canonical key and whose Reference, Pinned and
        // LastChecked all start null.
        TargetRecord seed = existing != null
            ? existing.Value
            : new TargetRecord(
                TargetKeyModule.canonical(key), key.Source != null ? key.Source.Value : null, key.Name, null,
                null, null, DateTime.UtcNow);
        // The seed is copied with a new LastModified before mutate runs, so mutate sees the
        // stamped record. The update closures in this class copy LastModified through unchanged,
        // so the stamp survives them. The seed's own creation time is always overwritten here.
        return mutate.Invoke(new TargetRecord(seed.Id, seed.Source, seed.Name, seed.Reference,
            seed.Pinned, seed.LastChecked, DateTime.UtcNow));
    }

    /// The production store, over a LiteDB file. Close disposes the database.
    public static TargetStore createAt(string dbPath) {
        var db = openDb(dbPath);
        // This lock object is handed to all six data operations, so they share a single monitor.
        var gate = new object();
        // Arguments follow TargetStore's order: list, find, reference upsert, pin upsert, touch,
        // delete, close. Close holds only db, and invoking it disposes the database the other six
        // still reference.
        return new TargetStore(
            new ListAllLoader(db, gate),
            new FindByKeyLoader(db, gate),
            new UpsertByReference(db, gate),
            new UpsertByPin(db, gate),
            new TouchByKey(db, gate),
            new DeleteByKey(db, gate),
            new CloseDatabase(db)
        );
    }

    /// The same store semantics over a plain dictionary, with no LiteDB dependency.
    public static TargetStore inMemory() {
        var gate = new object();
        // Keyed by canonical id. This single dictionary is the whole store, so its data lasts only
        // as long as the store does.
        var byId = new Dictionary<string, TargetRecord>();
        // The close slot is a no-op, so closing an in-memory store neither clears nor invalidates
        // byId.
        return new TargetStore(
            new InMemoryListAll(gate, byId),
            new InMemoryFindByKey(gate, byId),
            new InMemoryUpsertByReference(gate, byId),
            new InMemoryUpsertByPin(gate, byId),
            new InMemoryTouchByKey(gate, byId),
            new InMemoryDeleteByKey(gate, byId),
            InMemoryNoOpClose.Instance
        );
    }

    /// Canonical-id lookup in the in-memory dictionary: Some record | None.
    internal static FSharpOption<TargetRecord> TryFindRecord(
        Dictionary<string, TargetRecord> byId, TargetKey key)
    {
        // The lookup uses the same canonical string the records carry as Id, so keys that differ
        // only by a null versus a present Source never match.
        var cid = TargetKeyModule.canonical(key);
        // No lock is taken here; the dictionary is read as it stands.
        if (byId.TryGetValue(cid, out var existing)) {
            return FSharpOption<TargetRecord>.Some(existing);
        } else {
            // null is how F# None is represented, so callers receive None when the id is absent.
            return null;
        }
    }

    internal sealed partial class ListAllLoader : FSharpFunc<Unit, FSharpList<TargetRecord>> {
        public LiteDatabase db;
        /// <summary>
        /// The same lock instance given to every operation that createAt builds.
        /// </summary>
        public object gate;

        internal ListAllLoader(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }
    }

    internal sealed partial class FindByKeyLoader : FSharpFunc<TargetKey, FSharpOption<TargetRecord>> {
        public LiteDatabase db;
        public object gate;

        internal FindByKeyLoader(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }
    }

    /// Replaces the Reference slot; None clears it.
    internal sealed class ReferenceUpdate : FSharpFunc<TargetRecord, TargetRecord> {
        /// <summary>
        /// A null here means None, meaning clear the slot.
        /// </summary>
        public FSharpOption<string> reference;

        internal ReferenceUpdate(FSharpOption<string> reference) {
            this.reference = reference;
        }

        public override TargetRecord Invoke(TargetRecord r) {
            // Some "v1" stores "v1"; None stores null. Every other slot, LastModified included, is
            // copied from r.
            var value = reference != null ? reference.Value : null;
            return new TargetRecord(r.Id, r.Source, r.Name, value, r.Pinned, r.LastChecked, r.LastModified);
        }
    }

    internal sealed partial class UpsertByReference : OptimizedClosures.FSharpFunc<TargetKey, FSharpOption<string>, TargetRecord> {
        public LiteDatabase db;
        public object gate;

        internal UpsertByReference(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }
    }

    /// Replaces the Pinned slot; None clears it.
    internal sealed class PinnedUpdate : FSharpFunc<TargetRecord, TargetRecord> {
        public FSharpOption<string> pinned;

        internal PinnedUpdate(FSharpOption<string> pinned) {
            this.pinned = pinned;
        }

        public override TargetRecord Invoke(TargetRecord r) {
            // Same rule as ReferenceUpdate, applied to Pinned: Some "p" stores "p" and None stores
            // null.
            var value = pinned != null ? pinned.Value : null;
            return new TargetRecord(r.Id, r.Source, r.Name, r.Reference, value, r.LastChecked, r.LastModified);
        }
    }

    internal sealed partial class UpsertByPin : OptimizedClosures.FSharpFunc<TargetKey, FSharpOption<string>, TargetRecord> {
        public LiteDatabase db;
        public object gate;

        internal UpsertByPin(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }
    }

    /// Stamps LastChecked with now and touches nothing else.
    internal sealed class TouchUpdatedDate : FSharpFunc<TargetRecord, TargetRecord> {
        internal TouchUpdatedDate() {
        }

        /// <summary>
        /// Only LastChecked changes. LastModified is passed through as received, so a touch by
        /// itself does not alter it.
        /// </summary>
        public override TargetRecord Invoke(TargetRecord r) =>
            new TargetRecord(r.Id, r.Source, r.Name, r.Reference, r.Pinned, DateTime.UtcNow, r.LastModified);

        /// <summary>
        /// It carries no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly TouchUpdatedDate Instance = new TouchUpdatedDate();
    }

    internal sealed partial class DeleteByKey : FSharpFunc<TargetKey, Unit> {
        public LiteDatabase db;
        public object gate;

        internal DeleteByKey(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }
    }

    /// <summary>
    /// The close slot for the LiteDB backend.
    /// </summary>
    internal sealed class CloseDatabase : FSharpFunc<Unit, Unit> {
        public LiteDatabase db;

        internal CloseDatabase(LiteDatabase db) {
            this.db = db;
        }

        public override Unit Invoke(Unit unitVar0) {
            // Disposal ends the database that every other LiteDB operation from createAt holds.
            db.Dispose();
            // F# unit is represented as null, so returning null is the unit result.
            return null;
        }
    }

    internal sealed partial class InMemoryListAll : FSharpFunc<Unit, FSharpList<TargetRecord>> {
        public object gate;
        /// <summary>
        /// The dictionary shared with the other in-memory operations from the same inMemory call.
        /// </summary>
        public Dictionary<string, TargetRecord> byId;

        internal InMemoryListAll(object gate, Dictionary<string, TargetRecord> byId) {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class InMemoryFindByKey : FSharpFunc<TargetKey, FSharpOption<TargetRecord>> {
        public object gate;
        public Dictionary<string, TargetRecord> byId;

        internal InMemoryFindByKey(object gate, Dictionary<string, TargetRecord> byId) {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// Replaces the Reference slot; None clears it.
    internal sealed class InMemoryReferenceUpdate : FSharpFunc<TargetRecord, TargetRecord> {
        public FSharpOption<string> reference;

        internal InMemoryReferenceUpdate(FSharpOption<string> reference) {
            this.reference = reference;
        }

        /// <summary>
        /// Behaves the same as ReferenceUpdate: None clears Reference and Some sets it, with
        /// everything else copied.
        /// </summary>
        public override TargetRecord Invoke(TargetRecord r) {
            var value = reference != null ? reference.Value : null;
            return new TargetRecord(r.Id, r.Source, r.Name, value, r.Pinned, r.LastChecked, r.LastModified);
        }
    }

    internal sealed partial class InMemoryUpsertByReference : OptimizedClosures.FSharpFunc<TargetKey, FSharpOption<string>, TargetRecord> {
        public object gate;
        public Dictionary<string, TargetRecord> byId;

        internal InMemoryUpsertByReference(object gate, Dictionary<string, TargetRecord> byId) {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// Replaces the Pinned slot; None clears it.
    internal sealed class InMemoryPinnedUpdate : FSharpFunc<TargetRecord, TargetRecord> {
        public FSharpOption<string> pinned;

        internal InMemoryPinnedUpdate(FSharpOption<string> pinned) {
            this.pinned = pinned;
        }

        /// <summary>
        /// Behaves the same as PinnedUpdate, for the in-memory backend.
        /// </summary>
        public override TargetRecord Invoke(TargetRecord r) {
            var value = pinned != null ? pinned.Value : null;
            return new TargetRecord(r.Id, r.Source, r.Name, r.Reference, value, r.LastChecked, r.LastModified);
        }
    }

    internal sealed partial class InMemoryUpsertByPin : OptimizedClosures.FSharpFunc<TargetKey, FSharpOption<string>, TargetRecord> {
        public object gate;
        public Dictionary<string, TargetRecord> byId;

        internal InMemoryUpsertByPin(object gate, Dictionary<string, TargetRecord> byId) {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// Stamps LastChecked with now and touches nothing else.
    internal sealed class InMemoryTouchUpdatedDate : FSharpFunc<TargetRecord, TargetRecord> {
        internal InMemoryTouchUpdatedDate() {
        }

        /// <summary>
        /// As with TouchUpdatedDate, only LastChecked receives the current UTC time.
        /// </summary>
        public override TargetRecord Invoke(TargetRecord r) =>
            new TargetRecord(r.Id, r.Source, r.Name, r.Reference, r.Pinned, DateTime.UtcNow, r.LastModified);

        /// <summary>
        /// Stateless, so one instance is reused.
        /// </summary>
        internal static readonly InMemoryTouchUpdatedDate Instance = new InMemoryTouchUpdatedDate();
    }

    internal sealed partial class InMemoryDeleteByKey : FSharpFunc<TargetKey, Unit> {
        public object gate;
        public Dictionary<string, TargetRecord> byId;

        internal InMemoryDeleteByKey(object gate, Dictionary<string, TargetRecord> byId) {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed class InMemoryNoOpClose : FSharpFunc<Unit, Unit> {
        internal InMemoryNoOpClose() {
        }

        /// <summary>
        /// Nothing to release: it returns unit and leaves byId untouched, so the store still holds
        /// its data afterwards.
        /// </summary>
        public override Unit Invoke(Unit _arg1) => null;

        /// <summary>
        /// Shared by every in-memory store, since it holds no state.
        /// </summary>
        internal static readonly InMemoryNoOpClose Instance = new InMemoryNoOpClose();
    }
}
