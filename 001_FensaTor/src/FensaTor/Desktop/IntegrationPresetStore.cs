/*
 * Persists named integration presets per equipment group, with two interchangeable backends: a
 * LiteDB collection and an in-memory dictionary. IntegrationPresetStore is a record of closures.
 * Each backend builds its own closure objects over a shared db or byId plus one gate object, so
 * every read and write of one store runs under that lock. Saves go through stamped first, which
 * fills in a missing id and sets cxd. Both backends store and return that stamped copy, so the
 * caller learns the id to pass later to TryGet or Delete.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// A named integration recipe of one equipment group: cwz group id, cxa name (list order), cxb
/// enabled (the first enabled preset is the group's default recipe), cxd last saved.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IntegrationPresetRecord {
    public string Id { get; set; }
    public string cwz { get; set; }
    public string cxa { get; set; }
    public bool cxb { get; set; }
    public ApiContracts.IntegrationRecipeDto Recipe { get; set; }
    public DateTime cxd { get; set; }

    public IntegrationPresetRecord(string Id, string cwz, string cxa, bool cxb, ApiContracts.IntegrationRecipeDto Recipe, DateTime cxd) {
        this.Id = Id; this.cwz = cwz; this.cxa = cxa; this.cxb = cxb; this.Recipe = Recipe; this.cxd = cxd;
    }

    /// <summary>
    /// The parameterless constructor and the setters let LiteDB's mapper build the record when it
    /// reads a document back.
    /// </summary>
    public IntegrationPresetRecord() { }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IntegrationPresetStore {
    /// <summary>
    /// Both backends yield None (null) for an unknown id rather than throwing.
    /// </summary>
    public FSharpFunc<string, FSharpOption<IntegrationPresetRecord>> TryGet { get; }
    public FSharpFunc<string, FSharpList<IntegrationPresetRecord>> ListByEquipmentGroup { get; }
    public FSharpFunc<IntegrationPresetRecord, IntegrationPresetRecord> Save { get; }
    public FSharpFunc<string, bool> Delete { get; }
    public FSharpFunc<Unit, Unit> Dispose { get; }

    public IntegrationPresetStore(FSharpFunc<string, FSharpOption<IntegrationPresetRecord>> tryGet, FSharpFunc<string, FSharpList<IntegrationPresetRecord>> listByEquipmentGroup, FSharpFunc<IntegrationPresetRecord, IntegrationPresetRecord> save, FSharpFunc<string, bool> delete, FSharpFunc<Unit, Unit> dispose) {
        TryGet = tryGet; ListByEquipmentGroup = listByEquipmentGroup; Save = save; Delete = delete; Dispose = dispose;
    }
}

public static partial class IntegrationPresetStoreModule {
    /// <summary>
    /// Every LiteDB closure reaches its documents through this, so all of them read and write the
    /// same named collection of the given database.
    /// </summary>
    internal static ILiteCollection<IntegrationPresetRecord> collection(LiteDatabase db) =>
        db.GetCollection<IntegrationPresetRecord>(CollectionName);

    /// Stamps the save time; a preset saved without an id gets a new one.
    internal static IntegrationPresetRecord stamped(IntegrationPresetRecord r) =>
        new IntegrationPresetRecord(string.IsNullOrEmpty(r.Id) ? ObjectId.NewObjectId().ToString() : r.Id, r.cwz, r.cxa, r.cxb, r.Recipe, DateTime.UtcNow);

    internal sealed partial class PresetByIdLookup {
        public override FSharpOption<IntegrationPresetRecord> Invoke(string id) {
            lock (gate) {
                // FindById returns null when no document has that _id, and that null is passed on
                // as None.
                var r = collection(db).FindById(id);
                return r is null ? null : FSharpOption<IntegrationPresetRecord>.Some(r);
            }
        }
    }

    internal sealed partial class PresetListLoader {
        public override FSharpList<IntegrationPresetRecord> Invoke(string groupId) {
            // The group filter runs inside ListPresetsByGroup while the lock is held, so a
            // concurrent save cannot interleave with the scan.
            lock (gate) return ListPresetsByGroup(db, groupId);
        }
    }

    internal sealed partial class PresetSaver {
        public override IntegrationPresetRecord Invoke(IntegrationPresetRecord record) {
            // Stamping happens before the lock: an empty Id becomes a fresh ObjectId and cxd
            // becomes the current UTC time. Upsert then inserts or replaces by Id. For example,
            // saving a preset with Id "" twice creates two documents, while saving the returned
            // record again replaces the first.
            var stored = stamped(record);
            lock (gate) collection(db).Upsert(stored);
            return stored;
        }
    }

    internal sealed partial class PresetDeleter {
        public override bool Invoke(string id) {
            // True only when a document with that id existed and was removed.
            lock (gate) return collection(db).Delete(id);
        }
    }

    internal sealed partial class InMemoryPresetByIdLookup {
        public override FSharpOption<IntegrationPresetRecord> Invoke(string id) {
            lock (gate) return byId.TryGetValue(id, out var r) ? FSharpOption<IntegrationPresetRecord>.Some(r) : null;
        }
    }

    internal sealed partial class InMemoryPresetListLoader {
        public override FSharpList<IntegrationPresetRecord> Invoke(string groupId) {
            lock (gate) return ListPresetsByGroupInMemory(byId, groupId);
        }
    }

    internal sealed partial class InMemoryPresetSaver {
        public override IntegrationPresetRecord Invoke(IntegrationPresetRecord record) {
            var stored = stamped(record);
            // The key is the stamped Id, the same value TryGet and Delete look up, so a repeat
            // save of one Id overwrites, as in the LiteDB backend.
            lock (gate) byId[stored.Id] = stored;
            return stored;
        }
    }

    internal sealed partial class InMemoryPresetDeleter {
        public override bool Invoke(string id) {
            // Dictionary.Remove returns false for an unknown id, matching LiteDB's Delete.
            lock (gate) return byId.Remove(id);
        }
    }
}
