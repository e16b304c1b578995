/*
 * Builds integration quality config stores over either a LiteDB file or a process-local
 * dictionary. Each store is an IntegrationQualityConfigStore made of a lookup by key, a saver, a
 * deleter and a disposer. createAt passes one database connection and one gate object to the three
 * data closures, and only the disposer closes that connection. inMemory shares one string-keyed
 * Dictionary and one gate, and its disposer releases nothing. withKey rebuilds a record from an
 * IntegrationQualityConfigKey, so the id and key fields of the result come from the key and not
 * from the record.
 */
using LiteDB;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FensaTor.Desktop {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class IntegrationQualityConfigStoreModule {
    /// <summary>
    /// Collection used in this store's file. It differs from the preset and recipe collection
    /// names, and every reader and writer must use it unchanged.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string CollectionName = "integration_quality_config";

    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal const string DbFileName = "integration-quality-config.litedb";

    /// <summary>
    /// Uses the same settings as the preset module's openDb: a fresh mapper from
    /// StoreBson.registerOptions, LiteDB shared mode, and UtcDate switched on.
    /// </summary>
    public static LiteDatabase openDb(string path) {
      BsonMapper mapper = StoreBson.registerOptions(new BsonMapper());
      LiteDatabase database = new LiteDatabase($"Filename={path};Connection=shared", mapper);
      database.UtcDate = true;
      return database;
    }

    /// <summary>
    /// Compiled as a curried F# function of two arguments, key first and then record.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static IntegrationQualityConfigRecord withKey(IntegrationQualityConfigKey key, IntegrationQualityConfigRecord record) {
      // The id comes only from the key's canonical form. Any id on the incoming record is dropped,
      // and two keys with the same canonical form produce the same id.
      string id = IntegrationQualityConfigKeyModule.canonical(key);
      // At runtime, an F# option holding None is null, hence the null checks. Example: cvn = Some
      // "a" gives "a", and cvn = None gives null.
      FSharpOption<string> item = key.cvn;

      string sequenceUnitId;
      if (item != null) {
        sequenceUnitId = item.Value;
      } else {
        sequenceUnitId = null;
      }

      // cvo is a plain string and is copied as is. cvq is passed straight into the new record
      // below.
      string objectUnitId = key.cvo;
      FSharpOption<string> item1 = key.cvp;

      string cacheSafePath;
      if (item1 != null) {
        cacheSafePath = item1.Value;
      } else {
        cacheSafePath = null;
      }

      // The ten fields Fwhm through BestContiguous are copied unchanged from the record. Any other field the
      // record carried, including its id and timestamp, is replaced.
      return new IntegrationQualityConfigRecord(id, sequenceUnitId, objectUnitId, cacheSafePath, key.cvq, record.Fwhm, record.Hfr, record.Eccentricity, record.StarCount, record.Snr, record.Background, record.MinWeight, record.Iters, record.ContributionValidation, record.BestContiguous, DateTime.UtcNow);
    }

    /// <summary>
    /// A single connection serves the lookup, the saver and the deleter, and only
    /// QualityConfigDatabaseDisposer closes it.
    /// </summary>
    public static IntegrationQualityConfigStore createAt(string dbPath) {
      LiteDatabase db = IntegrationQualityConfigStoreModule.openDb(dbPath);
      object gate = new object();
      return new IntegrationQualityConfigStore(
        new QualityConfigByKeyLookup(db, gate),
        new QualityConfigSaver(db, gate),
        new QualityConfigDeleter(db, gate),
        new QualityConfigDatabaseDisposer(db));
    }

    /// <summary>
    /// Records live only in byId and are lost when the store goes, so the disposer has nothing to
    /// release.
    /// </summary>
    public static IntegrationQualityConfigStore inMemory() {
      object gate = new object();
      // The default comparer is ordinal and case-sensitive, so canonical ids that differ only in
      // case are kept apart.
      Dictionary<string, IntegrationQualityConfigRecord> byId = new Dictionary<string, IntegrationQualityConfigRecord>();
      return new IntegrationQualityConfigStore(
        new InMemoryQualityConfigByKeyLookup(gate, byId),
        new InMemoryQualityConfigSaver(gate, byId),
        new InMemoryQualityConfigDeleter(gate, byId),
        NoOpQualityConfigDisposer.NoOpQualityConfigDisposerInstance);
    }

    [Serializable]
    internal sealed partial class QualityConfigByKeyLookup : FSharpFunc<IntegrationQualityConfigKey, FSharpOption<IntegrationQualityConfigRecord>> {
      public LiteDatabase db;
      /// <summary>
      /// The same gate object that the other closures from this createAt call hold.
      /// </summary>
      public object gate;

      [DebuggerNonUserCode]
      internal QualityConfigByKeyLookup(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class QualityConfigSaver : OptimizedClosures.FSharpFunc<IntegrationQualityConfigKey, IntegrationQualityConfigRecord, IntegrationQualityConfigRecord> {
      /// <summary>
      /// The saver is a two-argument closure taking a key and then a record and returning a record,
      /// the same shape as withKey.
      /// </summary>
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal QualityConfigSaver(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed partial class QualityConfigDeleter : FSharpFunc<IntegrationQualityConfigKey, bool> {
      public LiteDatabase db;
      public object gate;

      [DebuggerNonUserCode]
      internal QualityConfigDeleter(LiteDatabase db, object gate) {
        this.db = db;
        this.gate = gate;
      }
    }

    [Serializable]
    internal sealed class QualityConfigDatabaseDisposer : FSharpFunc<Unit, Unit> {
      public LiteDatabase db;

      [DebuggerNonUserCode]
      internal QualityConfigDatabaseDisposer(LiteDatabase db) {
        this.db = db;
      }

      public override Unit Invoke(Unit unitVar0) {
        // Closes the connection shared by the closures built in createAt. Null is F#'s unit value.
        this.db.Dispose();
        return null;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryQualityConfigByKeyLookup : FSharpFunc<IntegrationQualityConfigKey, FSharpOption<IntegrationQualityConfigRecord>> {
      public object gate;
      /// <summary>
      /// The same dictionary instance that the in-memory saver and deleter hold, so changes made
      /// through one are seen by the others.
      /// </summary>
      public Dictionary<string, IntegrationQualityConfigRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryQualityConfigByKeyLookup(object gate, Dictionary<string, IntegrationQualityConfigRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryQualityConfigSaver : OptimizedClosures.FSharpFunc<IntegrationQualityConfigKey, IntegrationQualityConfigRecord, IntegrationQualityConfigRecord> {
      public object gate;
      public Dictionary<string, IntegrationQualityConfigRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryQualityConfigSaver(object gate, Dictionary<string, IntegrationQualityConfigRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed partial class InMemoryQualityConfigDeleter : FSharpFunc<IntegrationQualityConfigKey, bool> {
      public object gate;
      public Dictionary<string, IntegrationQualityConfigRecord> byId;

      [DebuggerNonUserCode]
      internal InMemoryQualityConfigDeleter(object gate, Dictionary<string, IntegrationQualityConfigRecord> byId) {
        this.gate = gate;
        this.byId = byId;
      }
    }

    [Serializable]
    internal sealed class NoOpQualityConfigDisposer : FSharpFunc<Unit, Unit> {
      /// <summary>
      /// Stateless, so one static instance serves every in-memory quality config store.
      /// </summary>
      internal static readonly IntegrationQualityConfigStoreModule.NoOpQualityConfigDisposer NoOpQualityConfigDisposerInstance = new IntegrationQualityConfigStoreModule.NoOpQualityConfigDisposer();

      [DebuggerNonUserCode]
      internal NoOpQualityConfigDisposer() {
      }

      public override Unit Invoke(Unit _arg1) {
        return null;
      }
    }
  }
}
