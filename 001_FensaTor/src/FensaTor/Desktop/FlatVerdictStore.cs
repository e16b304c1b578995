/*
 * Caches per-night flat verdicts for an equipment group and exposes them through FlatVerdictStore,
 * a record of four closures (list, save, exists, dispose) rather than an interface.
 * FlatVerdictStoreModule supplies two sets of closures of the same shape: one works on a LiteDB
 * collection through collection(db), the other keeps records in the byId dictionary. Each shown
 * operation in both sets runs under the shared gate lock. A save stamps the record before storing
 * it, so callers should keep the returned record rather than the one they passed in. Existence
 * checks rebuild the key with bsonId instead of scanning the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// One night's cached flat verdict for an equipment group and filter: daq group, dar night,
/// das filter (null = none), dat schema, dau kind, dav flagged frame ids, daw detail, dax
/// boundary night; daz/dba/dbb/dbc the signature it was computed for (frames, covered frames,
/// latest frame time, oldest flat-surface sidecar version).
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FlatNightVerdictRecord {
    /// <summary>
    /// The key under which both stores keep the row: LiteDB upserts by it, and the in-memory store
    /// uses the stamped record's Id as its dictionary key.
    /// </summary>
    public string Id { get; set; }
    public string daq { get; set; }
    public string dar { get; set; }
    public string das { get; set; }
    public string dat { get; set; }
    public string dau { get; set; }
    public string[] dav { get; set; }
    public string daw { get; set; }
    public bool dax { get; set; }
    public int daz { get; set; }
    public int dba { get; set; }
    public string dbb { get; set; }
    public string dbc { get; set; }
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// Sets every field, so a record built here carries no defaults.
    /// </summary>
    public FlatNightVerdictRecord(string id, string daq, string dar, string das, string dat, string dau, string[] dav, string daw, bool dax, int daz, int dba, string dbb, string dbc, DateTime updatedAt) {
        Id = id; this.daq = daq; this.dar = dar; this.das = das; this.dat = dat; this.dau = dau; this.dav = dav; this.daw = daw; this.dax = dax;
        this.daz = daz; this.dba = dba; this.dbb = dbb; this.dbc = dbc; UpdatedAt = updatedAt;
    }

    /// <summary>
    /// The parameterless constructor and the public setters let a serializer such as the LiteDB
    /// mapper create the record and fill it property by property.
    /// </summary>
    public FlatNightVerdictRecord() { }
}

/// <summary>
/// Its four fields have the types of daz, dba, dbb and dbc on FlatNightVerdictRecord, in that
/// order.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FlatVerdictSignature {
    public int dbe { get; }
    public int dbf { get; }
    public string dbg { get; }
    public string dbh { get; }

    public FlatVerdictSignature(int dbe, int dbf, string dbg, string dbh) {
        this.dbe = dbe; this.dbf = dbf; this.dbg = dbg; this.dbh = dbh;
    }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FlatVerdictStore {
    /// The group's current-schema rows.
    public FSharpFunc<string, FSharpList<FlatNightVerdictRecord>> ListForGroup { get; }
    /// <summary>
    /// Returns the stamped record that was actually stored, which callers should use in place of
    /// their argument.
    /// </summary>
    public FSharpFunc<FlatNightVerdictRecord, FlatNightVerdictRecord> Save { get; }
    /// (group, night, filter): a current-schema row exists.
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, bool>>> Exists { get; }
    public FSharpFunc<Unit, Unit> Dispose { get; }

    public FlatVerdictStore(FSharpFunc<string, FSharpList<FlatNightVerdictRecord>> listForGroup, FSharpFunc<FlatNightVerdictRecord, FlatNightVerdictRecord> save, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, bool>>> exists, FSharpFunc<Unit, Unit> dispose) {
        ListForGroup = listForGroup; Save = save; Exists = exists; Dispose = dispose;
    }
}

public static partial class FlatVerdictStoreModule {
    /// A flat-surface sidecar starts with its format version, a little-endian 32-bit integer;
    /// None for a sidecar too short to hold one.
    internal static FSharpOption<int> sidecarVersion(byte[] sidecar) =>
        sidecar.Length < 4 ? null : FSharpOption<int>.Some(BitConverter.ToInt32(sidecar, 0));

    internal sealed partial class RecordsByKeyQuery {
        /// <summary>
        /// The query runs and is turned into an F# list inside the lock, so the lazy FindAll
        /// enumeration never runs after the gate is released. Filtering is done in memory by
        /// ActiveForEgIdPredicate, not as a database query.
        /// </summary>
        public override FSharpList<FlatNightVerdictRecord> Invoke(string egId) {
            lock (gate) return ListModule.OfSeq(collection(db).FindAll().Where(new ActiveForEgIdPredicate(egId).Invoke));
        }
    }

    internal sealed partial class SaveRecordFunc {
        /// <summary>
        /// Stamps first, then upserts: a row with the same Id is replaced, otherwise one is
        /// inserted. Only the write itself holds the lock.
        /// </summary>
        public override FlatNightVerdictRecord Invoke(FlatNightVerdictRecord record) {
            var stored = stamp(record.daq, record);
            lock (gate) collection(db).Upsert(stored);
            return stored;
        }
    }

    internal sealed partial class ExistsByKeyFunc {
        public override bool Invoke(string egId, string sessionDate, FSharpOption<string> filter) {
            // Fetches the single id that bsonId builds for the key instead of listing the whole
            // group; a None filter is passed to bsonId unchanged.
            lock (gate) return collection(db).FindById(bsonId(egId, sessionDate, filter, "1")) != null;
        }
    }

    internal sealed partial class FindByIdFunc {
        public override FSharpList<FlatNightVerdictRecord> Invoke(string egId) {
            // ToList copies the matching values while the lock is held, so later writes to byId
            // cannot change the sequence being converted.
            lock (gate) return ListModule.OfSeq(byId.Values.Where(new ActiveForEgIdPredicate(egId).Invoke).ToList());
        }
    }

    internal sealed partial class StoreRecordFunc {
        public override FlatNightVerdictRecord Invoke(FlatNightVerdictRecord record) {
            var stored = stamp(record.daq, record);
            // Indexer assignment overwrites any entry with the same Id, which gives the same
            // replace-or-insert result as the LiteDB upsert.
            lock (gate) byId[stored.Id] = stored;
            return stored;
        }
    }

    internal sealed partial class ContainsKeyFunc {
        public override bool Invoke(string egId, string sessionDate, FSharpOption<string> filter) {
            // Uses the same key construction as ExistsByKeyFunc, so both stores give the same
            // Exists answer for the same stored id.
            lock (gate) return byId.ContainsKey(bsonId(egId, sessionDate, filter, "1"));
        }
    }
}
