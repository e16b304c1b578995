/*
 * Builds integration preset stores over either a LiteDB file or a process-local dictionary. Each
 * store is an IntegrationPresetStore made of a lookup by id, a list loader, a saver, a deleter and
 * a disposer. createAt opens one database and passes that connection and one gate object to all
 * four data closures, and the disposer closes the database. inMemory builds the same shape over
 * one string-keyed Dictionary and one gate, with a disposer that does nothing. Both group listings
 * keep the records whose cwz equals the group id, sort them by cxa through ordered, and return a
 * new F# list.
 */
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FensaTor.Desktop {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class IntegrationPresetStoreModule {
    /// <summary>
    /// Collection that ListPresetsByGroup reads. Any code that reads or writes presets in the same
    /// file must use exactly this string, or it addresses a separate collection.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string CollectionName = "integration_presets";

    /// <summary>
    /// A bare file name with no directory. openDb and createAt take a full path and do not read
    /// this value themselves.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal const string DbFileName = "integration-presets.litedb";

    /// <summary>
    /// Opens the file in LiteDB shared mode, which opens it per operation instead of holding it for
    /// this object's lifetime, so several stores or processes can use one file. The store's own mapper
    /// keeps it apart from other threads' stores. UtcDate returns DateTime values as UTC instead of
    /// converting them to local time.
    /// </summary>
    public static LiteDatabase openDb(string path) {
      BsonMapper mapper = StoreBson.registerOptions(new BsonMapper());
      LiteDatabase database = new LiteDatabase($"Filename={path};Connection=shared", mapper);
      database.UtcDate = true;
      return database;
    }

    /// <summary>
    /// Sorts with F# structural comparison on the cxa key, which compares strings ordinally, and
    /// materialises the result as an F# list, so callers get a finished list rather than a lazy
    /// sequence. An empty input gives an empty list.
    /// </summary>
    internal static FSharpList<IntegrationPresetRecord> ordered(IEnumerable<IntegrationPresetRecord> rs) {
      return SeqModule.ToList(SeqModule.SortBy(PresetSortKeyFunc.PresetSortKeyInstance, rs));
    }

    public static IntegrationPresetStore createAt(string dbPath) {
      // One connection serves the store for its whole lifetime. All four data closures use this
      // instance, and only PresetDatabaseDisposer closes it.
      LiteDatabase db = IntegrationPresetStoreModule.openDb(dbPath);
      // The same gate object reaches all four data closures, so they share one instance rather
      // than holding four separate ones.
      object gate = new object();
      return new IntegrationPresetStore(
        new PresetByIdLookup(db, gate),
        new PresetListLoader(db, gate),
        new PresetSaver(db, gate),
        new PresetDeleter(db, gate),
        new PresetDatabaseDisposer(db));
    }

    /// <summary>
    /// Nothing is written to disk. Records live only in byId and are lost with the store, so the
    /// disposer has nothing to release.
    /// </summary>
    public static IntegrationPresetStore inMemory() {
      object gate = new object();
      // Uses the default string comparer, which is ordinal and case-sensitive, so ids that differ
      // only in case are separate entries.
      Dictionary<string, IntegrationPresetRecord> byId = new Dictionary<string, IntegrationPresetRecord>();
      return new IntegrationPresetStore(
        new InMemoryPresetByIdLookup(gate, byId),
        new InMemoryPresetListLoader(gate, byId),
        new InMemoryPresetSaver(gate, byId),
        new InMemoryPresetDeleter(gate, byId),
        NoOpPresetDisposer.NoOpPresetDisposerInstance);
    }

    /// <summary>
    /// Loads every record in the collection with FindAll and filters in memory, so the cost grows
    /// with the whole collection and not just the matching group. Example: with 50 presets stored,
    /// 3 of whose cwz equals groupId, the result is a 3-element list sorted by cxa.
    /// </summary>
    internal static FSharpList<IntegrationPresetRecord> ListPresetsByGroup(LiteDatabase db, string groupId) {
      return IntegrationPresetStoreModule.ordered(
        SeqModule.Filter(new PresetGroupFilter(groupId), db.GetCollection<IntegrationPresetRecord>(IntegrationPresetStoreModule.CollectionName).FindAll()));
    }

    /// <summary>
    /// Applies the same filter and sort as ListPresetsByGroup to the dictionary's values, which are
    /// enumerated while ordered builds its list. The returned list is new, but the records in it
    /// are the same references held in the dictionary.
    /// </summary>
    internal static FSharpList<IntegrationPresetRecord> ListPresetsByGroupInMemory(Dictionary<string, IntegrationPresetRecord> byId, string groupId) {
      return IntegrationPresetStoreModule.ordered(SeqModule.Filter(new InMemoryPresetGroupFilter(groupId), byId.Values));
    }

    [Serializable]
    internal sealed class PresetGroupFilter : FSharpFunc<IntegrationPresetRecord, bool> {
      public string groupId;

      [DebuggerNonUserCode]
      internal PresetGroupFilter(string groupId) {
        this.groupId = groupId;
      }

      public override bool Invoke(IntegrationPresetRecord r) {
        // The static string.Equals compares ordinally and case-sensitively, and treats two nulls
        // as equal, so a null groupId selects records whose cwz is null.
        return string.Equals(r.cwz, groupId);
      }
    }

    [Serializable]
    internal sealed partial class PresetByIdLookup : FSharpFunc<string, FSharpOption<IntegrationPresetRecord>> {
      public LiteDatabase db;
      /// <summary>
      /// The same object as the gate held by the other closures created in the same createAt call.
      /// </summary>
      public object gate;

      [DebuggerNonUserCode]
      internal PresetByIdLookup(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class PresetListLoader : FSharpFunc<string, FSharpList<IntegrationPresetRecord>> {
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal PresetListLoader(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class PresetSaver : FSharpFunc<IntegrationPresetRecord, IntegrationPresetRecord> {
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal PresetSaver(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class PresetDeleter : FSharpFunc<string, bool> {
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal PresetDeleter(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed class PresetDatabaseDisposer : FSharpFunc<Unit, Unit> {
      public LiteDatabase db;

      [DebuggerNonUserCode]
      internal PresetDatabaseDisposer(LiteDatabase db) {
        this.db = db;
      }

      public override Unit Invoke(Unit unitVar0) {
        // Closes the database shared by every closure built in createAt. Returning null is how F#
        // represents the unit value.
        this.db.Dispose();
        return null;
      }
    }

    [Serializable]
    internal sealed class InMemoryPresetGroupFilter : FSharpFunc<IntegrationPresetRecord, bool> {
      public string groupId;

      [DebuggerNonUserCode]
      internal InMemoryPresetGroupFilter(string groupId) {
        this.groupId = groupId;
      }

      public override bool Invoke(IntegrationPresetRecord r) {
        // Same test as PresetGroupFilter: ordinal, case-sensitive, and null matches null.
        return string.Equals(r.cwz, groupId);
      }
    }

    [Serializable]
    internal sealed partial class InMemoryPresetByIdLookup : FSharpFunc<string, FSharpOption<IntegrationPresetRecord>> {
      public object gate;
      /// <summary>
      /// The same dictionary instance that the other in-memory closures hold, so a change any of
      /// them makes to it is seen by the rest.
      /// </summary>
      public Dictionary<string, IntegrationPresetRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryPresetByIdLookup(object gate, Dictionary<string, IntegrationPresetRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryPresetListLoader : FSharpFunc<string, FSharpList<IntegrationPresetRecord>> {
      public object gate;
      public Dictionary<string, IntegrationPresetRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryPresetListLoader(object gate, Dictionary<string, IntegrationPresetRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryPresetSaver : FSharpFunc<IntegrationPresetRecord, IntegrationPresetRecord> {
      public object gate;
      public Dictionary<string, IntegrationPresetRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryPresetSaver(object gate, Dictionary<string, IntegrationPresetRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryPresetDeleter : FSharpFunc<string, bool> {
      public object gate;
      public Dictionary<string, IntegrationPresetRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryPresetDeleter(object gate, Dictionary<string, IntegrationPresetRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed class NoOpPresetDisposer : FSharpFunc<Unit, Unit> {
      /// <summary>
      /// Holds no state, so one static instance serves every in-memory store.
      /// </summary>
      internal static readonly IntegrationPresetStoreModule.NoOpPresetDisposer NoOpPresetDisposerInstance = new IntegrationPresetStoreModule.NoOpPresetDisposer();

      [DebuggerNonUserCode]
      internal NoOpPresetDisposer() {
      }

      public override Unit Invoke(Unit _arg1) {
        return null;
      }
    }

    [Serializable]
    internal sealed class PresetSortKeyFunc : FSharpFunc<IntegrationPresetRecord, string> {
      internal static readonly IntegrationPresetStoreModule.PresetSortKeyFunc PresetSortKeyInstance = new IntegrationPresetStoreModule.PresetSortKeyFunc();

      [DebuggerNonUserCode]
      internal PresetSortKeyFunc() {
      }

      public override string Invoke(IntegrationPresetRecord r) {
        // The only sort key that ordered uses. Records with equal cxa values are not ordered by
        // any other field.
        return r.cxa;
      }
    }
  }
}
