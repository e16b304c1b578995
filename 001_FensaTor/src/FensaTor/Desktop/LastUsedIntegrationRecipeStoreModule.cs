/*
 * Builds stores for the last-used integration recipe over either a LiteDB file or a process-local
 * dictionary. Each store is a LastUsedIntegrationRecipeStore made of a lookup by key, a saver, a
 * deleter and a disposer. createAt gives one database connection and one gate object to the three
 * data closures, and the disposer closes that connection. inMemory shares one string-keyed
 * Dictionary and one gate and disposes nothing. withKey builds the record from a
 * LastUsedIntegrationRecipeKey, so the id and key fields of the result come from the key.
 */
using LiteDB;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FensaTor.Desktop {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class LastUsedIntegrationRecipeStoreModule {
    /// <summary>
    /// Collection name for this store's file. Every reader and writer must use it exactly, or they
    /// address a different collection.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string CollectionName = "last_used_integration_recipe";

    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal const string DbFileName = "last-used-integration-recipe.litedb";

    /// <summary>
    /// Uses the same settings as the other store modules: a new mapper from
    /// StoreBson.registerOptions, LiteDB shared mode, and dates read back as UTC.
    /// </summary>
    public static LiteDatabase openDb(string path) {
      BsonMapper mapper = StoreBson.registerOptions(new BsonMapper());
      LiteDatabase database = new LiteDatabase($"Filename={path};Connection=shared", mapper);
      database.UtcDate = true;
      return database;
    }

    /// <summary>
    /// A curried F# function of two arguments, key first and then record.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static LastUsedIntegrationRecipeRecord withKey(LastUsedIntegrationRecipeKey key, LastUsedIntegrationRecipeRecord record) {
      // The id depends only on the key's canonical form. Any id the incoming record carried is
      // discarded, and keys with equal canonical forms give equal ids.
      string id = LastUsedIntegrationRecipeKeyModule.canonical(key);
      // F# represents a None option as null, so null means absent here. Example: cwl = Some "s"
      // gives "s", and cwl = None gives null.
      FSharpOption<string> item = key.cwl;

      string sequenceUnitId;
      if (item != null) {
        sequenceUnitId = item.Value;
      } else {
        sequenceUnitId = null;
      }

      // cwm is a plain string and needs no unwrapping, unlike cwl and cwn.
      string objectUnitId = key.cwm;
      FSharpOption<string> item1 = key.cwn;

      string cacheSafePath;
      if (item1 != null) {
        cacheSafePath = item1.Value;
      } else {
        cacheSafePath = null;
      }

      // Of the incoming record only Recipe is kept. The timestamp is replaced with the current UTC
      // time on every call, so a stored value is never preserved.
      return new LastUsedIntegrationRecipeRecord(id, sequenceUnitId, objectUnitId, cacheSafePath, record.Recipe, DateTime.UtcNow);
    }

    /// <summary>
    /// One connection is shared by the lookup, the saver and the deleter, and
    /// RecipeDatabaseDisposer is the only closure that closes it.
    /// </summary>
    public static LastUsedIntegrationRecipeStore createAt(string dbPath) {
      LiteDatabase db = LastUsedIntegrationRecipeStoreModule.openDb(dbPath);
      object gate = new object();
      return new LastUsedIntegrationRecipeStore(
        new RecipeByKeyLookup(db, gate),
        new RecipeSaver(db, gate),
        new RecipeDeleter(db, gate),
        new RecipeDatabaseDisposer(db));
    }

    /// <summary>
    /// Data lives only in byId and is lost with the store, which is why the disposer is a no-op.
    /// </summary>
    public static LastUsedIntegrationRecipeStore inMemory() {
      object gate = new object();
      // Uses the default ordinal, case-sensitive comparer on the canonical ids.
      Dictionary<string, LastUsedIntegrationRecipeRecord> byId = new Dictionary<string, LastUsedIntegrationRecipeRecord>();
      return new LastUsedIntegrationRecipeStore(
        new InMemoryRecipeByKeyLookup(gate, byId),
        new InMemoryRecipeSaver(gate, byId),
        new InMemoryRecipeDeleter(gate, byId),
        NoOpRecipeDisposer.NoOpRecipeDisposerInstance);
    }

    [Serializable]
    internal sealed partial class RecipeByKeyLookup : FSharpFunc<LastUsedIntegrationRecipeKey, FSharpOption<LastUsedIntegrationRecipeRecord>> {
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal RecipeByKeyLookup(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class RecipeSaver : OptimizedClosures.FSharpFunc<LastUsedIntegrationRecipeKey, LastUsedIntegrationRecipeRecord, LastUsedIntegrationRecipeRecord> {
      /// <summary>
      /// The saver takes a key and a record as two arguments and returns a record, matching the
      /// shape of withKey.
      /// </summary>
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal RecipeSaver(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class RecipeDeleter : FSharpFunc<LastUsedIntegrationRecipeKey, bool> {
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal RecipeDeleter(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed class RecipeDatabaseDisposer : FSharpFunc<Unit, Unit> {
      public LiteDatabase db;

      [DebuggerNonUserCode]
      internal RecipeDatabaseDisposer(LiteDatabase db) {
        this.db = db;
      }

      public override Unit Invoke(Unit unitVar0) {
        // Closes the database shared by the closures from createAt. Returning null yields F#'s
        // unit value.
        this.db.Dispose();
        return null;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryRecipeByKeyLookup : FSharpFunc<LastUsedIntegrationRecipeKey, FSharpOption<LastUsedIntegrationRecipeRecord>> {
      public object gate;
      /// <summary>
      /// The same dictionary that the in-memory saver and deleter hold, so an entry one of them
      /// changes is what the lookup sees.
      /// </summary>
      public Dictionary<string, LastUsedIntegrationRecipeRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryRecipeByKeyLookup(object gate, Dictionary<string, LastUsedIntegrationRecipeRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryRecipeSaver : OptimizedClosures.FSharpFunc<LastUsedIntegrationRecipeKey, LastUsedIntegrationRecipeRecord, LastUsedIntegrationRecipeRecord> {
      public object gate;
      public Dictionary<string, LastUsedIntegrationRecipeRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryRecipeSaver(object gate, Dictionary<string, LastUsedIntegrationRecipeRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryRecipeDeleter : FSharpFunc<LastUsedIntegrationRecipeKey, bool> {
      public object gate;
      public Dictionary<string, LastUsedIntegrationRecipeRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryRecipeDeleter(object gate, Dictionary<string, LastUsedIntegrationRecipeRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed class NoOpRecipeDisposer : FSharpFunc<Unit, Unit> {
      /// <summary>
      /// Holds no state, so one static instance is reused by every in-memory recipe store.
      /// </summary>
      internal static readonly LastUsedIntegrationRecipeStoreModule.NoOpRecipeDisposer NoOpRecipeDisposerInstance = new LastUsedIntegrationRecipeStoreModule.NoOpRecipeDisposer();

      [DebuggerNonUserCode]
      internal NoOpRecipeDisposer() {
      }

      public override Unit Invoke(Unit _arg1) {
        return null;
      }
    }
  }
}
