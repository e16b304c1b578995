/*
 * Keeps target records in one of two backends, a LiteDB collection or an in-memory dictionary
 * keyed by record Id, and exposes each operation as a closure bundled into a TargetStore record.
 * Every closure takes the backend's shared gate before touching storage, so a load, merge and save
 * pair runs as one step and no other writer can land in between. Reference and pin updates load
 * the existing record, combine it with the new value through upsertMerge and write the result
 * back. A touch updates an existing record's date or has upsertMerge seed a new one.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// The target store: a record of closures over one backend, in TargetStoreModule's order.
/// cvl marks a target as looked at (LastChecked = now), creating its record when it has none.
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TargetStore {
    /// <summary>
    /// Invoked with unit; returns every stored record as an F# list that is built under the gate.
    /// </summary>
    public FSharpFunc<Unit, FSharpList<TargetRecord>> ListAll { get; }
    public FSharpFunc<TargetKey, FSharpOption<TargetRecord>> TryFindSummary { get; }
    /// <summary>
    /// Curried: the key first, then the new value, where None clears it; returns the record as it
    /// was saved.
    /// </summary>
    public FSharpFunc<TargetKey, FSharpFunc<FSharpOption<string>, TargetRecord>> SetReference { get; }
    public FSharpFunc<TargetKey, FSharpFunc<FSharpOption<string>, TargetRecord>> SetPinned { get; }
    public FSharpFunc<TargetKey, Unit> cvl { get; }
    public FSharpFunc<TargetKey, Unit> Delete { get; }
    public FSharpFunc<Unit, Unit> Close { get; }

    public TargetStore(FSharpFunc<Unit, FSharpList<TargetRecord>> listAll, FSharpFunc<TargetKey, FSharpOption<TargetRecord>> tryFindSummary, FSharpFunc<TargetKey, FSharpFunc<FSharpOption<string>, TargetRecord>> setReference, FSharpFunc<TargetKey, FSharpFunc<FSharpOption<string>, TargetRecord>> setPinned, FSharpFunc<TargetKey, Unit> cvl, FSharpFunc<TargetKey, Unit> delete, FSharpFunc<Unit, Unit> close) {
        ListAll = listAll; TryFindSummary = tryFindSummary; SetReference = setReference; SetPinned = setPinned; this.cvl = cvl; Delete = delete; Close = close;
    }
}

public static partial class TargetStoreModule {
    // TargetRecord is immutable, so it goes to and from LiteDB as a plain document.
    internal static BsonDocument toDoc(TargetRecord r) => new BsonDocument {
        ["_id"] = r.Id, ["Source"] = r.Source, ["Name"] = r.Name, ["Reference"] = r.Reference, ["Pinned"] = r.Pinned,
        ["LastChecked"] = r.LastChecked.HasValue ? new BsonValue(r.LastChecked.Value) : BsonValue.Null, ["LastModified"] = r.LastModified,
    };

    /// <summary>
    /// Missing or null text fields come back as null strings, and a null LastChecked comes back as
    /// no date; LastModified must be present, since AsDateTime is read from it without a null
    /// check.
    /// </summary>
    internal static TargetRecord ofDoc(BsonDocument d) {
        string str(string k) => d[k].IsNull ? null : d[k].AsString;
        return new TargetRecord(d["_id"].AsString, str("Source"), str("Name"), str("Reference"), str("Pinned"),
            d["LastChecked"].IsNull ? null : d["LastChecked"].AsDateTime, d["LastModified"].AsDateTime);
    }

    /// <summary>
    /// Looks the record up by the key's canonical form, so keys that canonicalize to the same
    /// string share one record; returns None when there is no document.
    /// </summary>
    internal static FSharpOption<TargetRecord> tryLoad(LiteDatabase db, TargetKey key) {
        var d = db.GetCollection(CollectionName).FindById(TargetKeyModule.canonical(key));
        return d is null ? null : FSharpOption<TargetRecord>.Some(ofDoc(d));
    }

    /// <summary>
    /// Upsert inserts or replaces by _id; returning the record unchanged lets callers chain it
    /// after upsertMerge.
    /// </summary>
    internal static TargetRecord save(LiteDatabase db, TargetRecord r) {
        db.GetCollection(CollectionName).Upsert(toDoc(r));
        return r;
    }

    /// The touch: LastChecked moves, LastModified stays (a new record is seeded by upsertMerge).
    internal static TargetRecord touched(FSharpOption<TargetRecord> existing, TargetKey key) =>
        existing != null ? TouchUpdatedDate.Instance.Invoke(existing.Value) : upsertMerge(null, key, TouchUpdatedDate.Instance);

    internal sealed partial class ListAllLoader {
        public override FSharpList<TargetRecord> Invoke(Unit unitVar0) {
            lock (gate) {
                var all = new List<TargetRecord>();
                foreach (var d in db.GetCollection(CollectionName).FindAll()) all.Add(ofDoc(d));
                return ListModule.OfSeq(all);
            }
        }
    }

    internal sealed partial class FindByKeyLoader {
        public override FSharpOption<TargetRecord> Invoke(TargetKey key) {
            lock (gate) return tryLoad(db, key);
        }
    }

    internal sealed partial class UpsertByReference {
        public override TargetRecord Invoke(TargetKey key, FSharpOption<string> reference) {
            // Load, merge and save all happen inside one lock, so two concurrent updates of the
            // same key cannot both read the old record and lose one change.
            lock (gate) return save(db, upsertMerge(tryLoad(db, key), key, new ReferenceUpdate(reference)));
        }
    }

    internal sealed partial class UpsertByPin {
        public override TargetRecord Invoke(TargetKey key, FSharpOption<string> pinned) {
            lock (gate) return save(db, upsertMerge(tryLoad(db, key), key, new PinnedUpdate(pinned)));
        }
    }

    /// <summary>
    /// One touch closure per store, holding the database and the gate that the other LiteDB
    /// closures share.
    /// </summary>
    internal sealed class TouchByKey : FSharpFunc<TargetKey, Unit> {
        public LiteDatabase db;
        public object gate;

        internal TouchByKey(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }

        public override Unit Invoke(TargetKey key) {
            // An existing record is updated and a missing one is created, so after a touch the key
            // always has a record; the F# unit result is null.
            lock (gate) save(db, touched(tryLoad(db, key), key));
            return null;
        }
    }

    internal sealed partial class DeleteByKey {
        public override Unit Invoke(TargetKey key) {
            lock (gate) db.GetCollection(CollectionName).Delete(TargetKeyModule.canonical(key));
            return null;
        }
    }

    internal sealed partial class InMemoryListAll {
        public override FSharpList<TargetRecord> Invoke(Unit unitVar0) {
            // The values are copied into a new list under the lock, so later dictionary changes do
            // not reach the returned list.
            lock (gate) return ListModule.OfSeq(new List<TargetRecord>(byId.Values));
        }
    }

    internal sealed partial class InMemoryFindByKey {
        public override FSharpOption<TargetRecord> Invoke(TargetKey key) {
            lock (gate) return TryFindRecord(byId, key);
        }
    }

    internal sealed partial class InMemoryUpsertByReference {
        public override TargetRecord Invoke(TargetKey key, FSharpOption<string> reference) {
            lock (gate) {
                var r = upsertMerge(TryFindRecord(byId, key), key, new InMemoryReferenceUpdate(reference));
                // Stored under the record's Id, while InMemoryDeleteByKey removes by
                // TargetKeyModule.canonical(key).
                byId[r.Id] = r;
                return r;
            }
        }
    }

    internal sealed partial class InMemoryUpsertByPin {
        public override TargetRecord Invoke(TargetKey key, FSharpOption<string> pinned) {
            lock (gate) {
                var r = upsertMerge(TryFindRecord(byId, key), key, new InMemoryPinnedUpdate(pinned));
                byId[r.Id] = r;
                return r;
            }
        }
    }

    internal sealed class InMemoryTouchByKey : FSharpFunc<TargetKey, Unit> {
        public object gate;
        public Dictionary<string, TargetRecord> byId;

        internal InMemoryTouchByKey(object gate, Dictionary<string, TargetRecord> byId) {
            this.gate = gate;
            this.byId = byId;
        }

        public override Unit Invoke(TargetKey key) {
            lock (gate) {
                var existing = TryFindRecord(byId, key);
                // Follows the same rule as touched: an existing record gets the in-memory touch,
                // and a missing one is seeded by upsertMerge.
                var r = existing != null ? InMemoryTouchUpdatedDate.Instance.Invoke(existing.Value) : upsertMerge(null, key, InMemoryTouchUpdatedDate.Instance);
                byId[r.Id] = r;
            }
            return null;
        }
    }

    internal sealed partial class InMemoryDeleteByKey {
        public override Unit Invoke(TargetKey key) {
            // Removing an absent key returns false and changes nothing.
            lock (gate) byId.Remove(TargetKeyModule.canonical(key));
            return null;
        }
    }
}
