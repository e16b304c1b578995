/*
 * Remembers the integration recipe last used for each equipment group, target and filter, either
 * in LiteDB or in an in-memory dictionary. canonical flattens the three-part key into the string
 * used as document _id or dictionary key, so TryGet, Upsert and Delete for one key meet on the
 * same entry. Upsert passes the key and the record through withKey before storing, and returns
 * that result. Every closure of one store holds its shared gate while it touches db or byId.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// The last recipe used to integrate a target: equipment group (None = any), target, filter.
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LastUsedIntegrationRecipeKey {
    /// <summary>
    /// cwl and cwn are options, where null is None; canonical writes None as "∅".
    /// </summary>
    public FSharpOption<string> cwl { get; }
    public string cwm { get; }
    public FSharpOption<string> cwn { get; }

    public LastUsedIntegrationRecipeKey(FSharpOption<string> cwl, string cwm, FSharpOption<string> cwn) {
        this.cwl = cwl; this.cwm = cwm; this.cwn = cwn;
    }
}

[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LastUsedIntegrationRecipeRecord {
    public string Id { get; set; }
    public string InstallationId { get; set; }
    public string TargetName { get; set; }
    public string MachineId { get; set; }
    public ApiContracts.IntegrationRecipeDto Recipe { get; set; }
    public DateTime UpdatedAt { get; set; }

    public LastUsedIntegrationRecipeRecord(string Id, string InstallationId, string TargetName, string MachineId, ApiContracts.IntegrationRecipeDto Recipe, DateTime UpdatedAt) {
        this.Id = Id; this.InstallationId = InstallationId; this.TargetName = TargetName; this.MachineId = MachineId; this.Recipe = Recipe; this.UpdatedAt = UpdatedAt;
    }

    /// <summary>
    /// The parameterless constructor and the setters let LiteDB's mapper rebuild the record when
    /// reading.
    /// </summary>
    public LastUsedIntegrationRecipeRecord() { }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LastUsedIntegrationRecipeStore {
    public FSharpFunc<LastUsedIntegrationRecipeKey, FSharpOption<LastUsedIntegrationRecipeRecord>> TryGet { get; }
    /// <summary>
    /// Upsert is curried: the key is applied first, then the record; the saver closures take both
    /// at once.
    /// </summary>
    public FSharpFunc<LastUsedIntegrationRecipeKey, FSharpFunc<LastUsedIntegrationRecipeRecord, LastUsedIntegrationRecipeRecord>> Upsert { get; }
    public FSharpFunc<LastUsedIntegrationRecipeKey, bool> Delete { get; }
    public FSharpFunc<Unit, Unit> Dispose { get; }

    public LastUsedIntegrationRecipeStore(FSharpFunc<LastUsedIntegrationRecipeKey, FSharpOption<LastUsedIntegrationRecipeRecord>> tryGet, FSharpFunc<LastUsedIntegrationRecipeKey, FSharpFunc<LastUsedIntegrationRecipeRecord, LastUsedIntegrationRecipeRecord>> upsert, FSharpFunc<LastUsedIntegrationRecipeKey, bool> delete, FSharpFunc<Unit, Unit> dispose) {
        TryGet = tryGet; Upsert = upsert; Delete = delete; Dispose = dispose;
    }
}

/// <summary>
/// For example, the key (None, "M42", Some "OIII") becomes "∅#M42#OIII". There is no scope suffix
/// here, because this key has no target-wide flag.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class LastUsedIntegrationRecipeKeyModule {
    /// "group#target#filter" with "∅" for a missing group or filter, like TargetKeyModule.
    public static string canonical(LastUsedIntegrationRecipeKey k) =>
        (k.cwl is null ? "∅" : k.cwl.Value) + "#" + k.cwm + "#" + (k.cwn is null ? "∅" : k.cwn.Value);
}

public static partial class LastUsedIntegrationRecipeStoreModule {
    /// <summary>
    /// All LiteDB closures of this store go through this one named collection.
    /// </summary>
    internal static ILiteCollection<LastUsedIntegrationRecipeRecord> collection(LiteDatabase db) =>
        db.GetCollection<LastUsedIntegrationRecipeRecord>(CollectionName);

    internal sealed partial class RecipeByKeyLookup {
        public override FSharpOption<LastUsedIntegrationRecipeRecord> Invoke(LastUsedIntegrationRecipeKey key) {
            lock (gate) {
                // FindById gives null for an unknown canonical id, which is returned as None.
                var r = collection(db).FindById(LastUsedIntegrationRecipeKeyModule.canonical(key));
                return r is null ? null : FSharpOption<LastUsedIntegrationRecipeRecord>.Some(r);
            }
        }
    }

    internal sealed partial class RecipeSaver {
        public override LastUsedIntegrationRecipeRecord Invoke(LastUsedIntegrationRecipeKey key, LastUsedIntegrationRecipeRecord record) {
            // withKey runs outside the lock; the caller gets back exactly the record that was
            // written.
            var stored = withKey(key, record);
            // Upsert inserts or replaces by the record's Id, so a second save under the same Id
            // overwrites the first.
            lock (gate) collection(db).Upsert(stored);
            return stored;
        }
    }

    internal sealed partial class RecipeDeleter {
        public override bool Invoke(LastUsedIntegrationRecipeKey key) {
            // Returns false when no document had that canonical id.
            lock (gate) return collection(db).Delete(LastUsedIntegrationRecipeKeyModule.canonical(key));
        }
    }

    internal sealed partial class InMemoryRecipeByKeyLookup {
        public override FSharpOption<LastUsedIntegrationRecipeRecord> Invoke(LastUsedIntegrationRecipeKey key) {
            // Uses the same canonical string as the LiteDB lookup, so both backends resolve a key
            // alike.
            lock (gate) return byId.TryGetValue(LastUsedIntegrationRecipeKeyModule.canonical(key), out var r) ? FSharpOption<LastUsedIntegrationRecipeRecord>.Some(r) : null;
        }
    }

    internal sealed partial class InMemoryRecipeSaver {
        public override LastUsedIntegrationRecipeRecord Invoke(LastUsedIntegrationRecipeKey key, LastUsedIntegrationRecipeRecord record) {
            var stored = withKey(key, record);
            // Indexed by stored.Id, while lookup and delete use canonical(key), so the record is
            // found again only when withKey's Id matches that string.
            lock (gate) byId[stored.Id] = stored;
            return stored;
        }
    }

    internal sealed partial class InMemoryRecipeDeleter {
        public override bool Invoke(LastUsedIntegrationRecipeKey key) {
            // Dictionary.Remove returns false when the key is absent, as LiteDB's Delete does.
            lock (gate) return byId.Remove(LastUsedIntegrationRecipeKeyModule.canonical(key));
        }
    }
}
