/*
 * Stores per-night flat verdict records either in a LiteDB file or in an in-memory dictionary, and
 * hands both back as the same FlatVerdictStore of four function objects: query, save, existence
 * check and dispose. Records are keyed by a composite id built from egId, session date, filter key
 * and the version "1". computeSignature summarises a set of frames, and signatureCurrent decides
 * whether a stored record still matches that summary. In each store, the three data closures share
 * one lock object, and in the file store they also share one database handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;

namespace FensaTor.Desktop
{
    public static partial class FlatVerdictStoreModule
    {
        /// <summary>
        /// LiteralAttribute marks the constant as an F# literal, so F# callers can use it where a
        /// compile-time constant is required.
        /// </summary>
        [Microsoft.FSharp.Core.LiteralAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(
            System.Diagnostics.DebuggerBrowsableState.Never)]
        public const string CollectionName = "flat_verdicts";

        [Microsoft.FSharp.Core.LiteralAttribute]
        [System.Diagnostics.DebuggerBrowsableAttribute(
            System.Diagnostics.DebuggerBrowsableState.Never)]
        internal const string DbFileName = "flat-verdicts.litedb";

        /// <summary>
        /// Resolves to the same file that create() opens, so callers can locate or inspect the
        /// default database.
        /// </summary>
        public static string dbPath() =>
            Path.Combine(CatalogConfig.appDataDir(), DbFileName);

        /// <summary>
        /// A null option is F# None and maps to the "∅" sentinel, so an absent filter gets its own
        /// key segment; Some "" yields an empty segment instead.
        /// </summary>
        public static string filterKey(
            Microsoft.FSharp.Core.FSharpOption<string> filter) =>
            filter == null ? "∅" : filter.Value;

        /// <summary>
        /// Uses the same "∅" sentinel for a null das, so a record's key matches filterKey(None) or
        /// filterKey(Some das).
        /// </summary>
        internal static string recordFilterKey(FlatNightVerdictRecord r) =>
            r.das == null ? "∅" : r.das;

        /// <summary>
        /// Example: egId "eg1", date "n1", no filter, version "1" gives "eg1#n1#∅#1".
        /// </summary>
        public static string bsonId(
            string egId,
            string sessionDate,
            Microsoft.FSharp.Core.FSharpOption<string> filter,
            string version) =>
            string.Join("#",
                new string[] { egId, sessionDate, filterKey(filter), version });

        public static Tuple<string, string> rowMapKey(FlatNightVerdictRecord r) =>
            new Tuple<string, string>(r.dar, recordFilterKey(r));

        public static FlatVerdictSignature computeSignature(
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<byte[]>> getFlatSurface,
            ArtifactRecord[] frames)
        {
            string latestRaw;
            // With no frames the timestamp part of the signature is the empty string.
            if (frames.Length == 0)
            {
                latestRaw = "";
            }
            else
            {
                // Each frame contributes the later of its bvb and bva values; the overall maximum
                // is then written in round-trip "o" format, so equal instants give equal strings.
                var parsedDates = frames
                    .Select(f =>
                        f.bvb > f.bva ? f.bvb : f.bva)
                    .ToArray();
                var maxDate = parsedDates.Max();
                latestRaw = maxDate.ToString("o");
            }

            var sidecars = frames
                .Select(f =>
                {
                    // getFlatSurface is called once per frame with f.bux; None becomes a null
                    // entry, and so does a None from sidecarVersion.
                    var surface = getFlatSurface.Invoke(f.bux);
                    return surface == null ? null : sidecarVersion(surface.Value);
                })
                .ToArray();

            string version;
            // One frame without a surface or sidecar version empties the whole version string
            // instead of ignoring that frame.
            if (frames.Length == 0
                || sidecars.Any(opt => opt == null))
            {
                version = "";
            }
            else
            {
                var allSidecars = sidecars
                    .Select(opt => opt.Value);
                // The lowest sidecar version wins, e.g. versions 3 and 2 give "2", written with
                // invariant culture so the text does not depend on the machine locale.
                var min = allSidecars.Min();
                version = min.ToString(null,
                    System.Globalization.CultureInfo.InvariantCulture);
            }

            // Counts the frames whose bwu flag is set; this becomes the signature's second field.
            int coveredCount = frames.Count(f => f.bwu);

            return new FlatVerdictSignature(
                frames.Length,
                coveredCount,
                latestRaw,
                version);
        }

        /// <summary>
        /// True only when the record carries version "1" and all four stored fields equal the
        /// signature's fields, with both strings compared ordinally; any difference means the
        /// record is stale.
        /// </summary>
        public static bool signatureCurrent(
            FlatVerdictSignature s, FlatNightVerdictRecord r) =>
            string.Equals(r.dat, "1", System.StringComparison.Ordinal)
            && r.daz == s.dbe
            && r.dba == s.dbf
            && string.Equals(r.dbb, s.dbg, System.StringComparison.Ordinal)
            && string.Equals(r.dbc, s.dbh, System.StringComparison.Ordinal);

        public static LiteDatabase openDb(string path)
        {
            // Connection=shared lets more than one LiteDatabase instance open the same file, and
            // the mapper comes from StoreBson.registerOptions, so serialisation rules live there.
            var db = new LiteDatabase(
                $"Filename={path};Connection=shared", StoreBson.registerOptions(new BsonMapper()));
            // Makes DateTime values read back as UTC, matching the DateTime.UtcNow that stamp
            // writes.
            db.UtcDate = true;
            return db;
        }

        internal static ILiteCollection<FlatNightVerdictRecord> collection(
            LiteDatabase db)
        {
            // ObjectId auto-ids apply only to documents saved without an id; records passed
            // through stamp already carry the composite id.
            return db.GetCollection<FlatNightVerdictRecord>(
                CollectionName, BsonAutoId.ObjectId);
        }

        /// <summary>
        /// Rebuilds the record with the composite id, the given egId, version "1" and the current
        /// UTC time, copying every other field. A null das becomes None, so the id uses "∅" just as
        /// recordFilterKey does.
        /// </summary>
        internal static FlatNightVerdictRecord stamp(
            string egId, FlatNightVerdictRecord record) =>
            new(
                bsonId(egId, record.dar,
                    record.das == null
                        ? null
                        : Microsoft.FSharp.Core.FSharpOption<string>.Some(
                            record.das),
                    "1"),
                egId,
                record.dar,
                record.das,
                "1",
                record.dau,
                record.dav,
                record.daw,
                record.dax,
                record.daz,
                record.dba,
                record.dbb,
                record.dbc,
                DateTime.UtcNow);

        /// <summary>
        /// One database handle and one gate object are shared by the query, save and exists
        /// closures, so their operations serialise on the same lock; only the dispose closure
        /// releases the handle.
        /// </summary>
        public static FlatVerdictStore createAt(string dbPath)
        {
            var db = openDb(dbPath);
            var gate = new object();

            return new FlatVerdictStore(
                new RecordsByKeyQuery(db, gate),
                new SaveRecordFunc(db, gate),
                new ExistsByKeyFunc(db, gate),
                new DisposeDatabaseFunc(db));
        }

        public static FlatVerdictStore inMemory()
        {
            var gate = new object();
            // Records live only in this dictionary keyed by id, so they are lost when the store is
            // dropped.
            var byId =
                new System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord>();

            return new FlatVerdictStore(
                new FindByIdFunc(gate, byId),
                new StoreRecordFunc(gate, byId),
                new ContainsKeyFunc(gate, byId),
                NoOpUnitFunc.Instance);
        }

        /// <summary>
        /// Builds the same path as dbPath() and opens it through createAt.
        /// </summary>
        public static FlatVerdictStore create() =>
            createAt(Path.Combine(CatalogConfig.appDataDir(), DbFileName));

        [Serializable]
        internal sealed partial class RecordsByKeyQuery
            : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Collections.FSharpList<FlatNightVerdictRecord>>
        {
            /// <summary>
            /// Public fields hold the shared handle and lock captured at construction.
            /// </summary>
            public LiteDatabase db;
            public object gate;

            internal RecordsByKeyQuery(LiteDatabase db, object gate)
            {
                this.db = db;
                this.gate = gate;
            }
        }

        [Serializable]
        internal sealed partial class SaveRecordFunc
            : Microsoft.FSharp.Core.FSharpFunc<FlatNightVerdictRecord, FlatNightVerdictRecord>
        {
            public LiteDatabase db;
            public object gate;

            internal SaveRecordFunc(LiteDatabase db, object gate)
            {
                this.db = db;
                this.gate = gate;
            }
        }

        [Serializable]
        internal sealed partial class ExistsByKeyFunc
            : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, string, Microsoft.FSharp.Core.FSharpOption<string>, bool>
        {
            public LiteDatabase db;
            public object gate;

            internal ExistsByKeyFunc(LiteDatabase db, object gate)
            {
                this.db = db;
                this.gate = gate;
            }
        }

        [Serializable]
        internal sealed class DisposeDatabaseFunc
            : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            public LiteDatabase db;

            internal DisposeDatabaseFunc(LiteDatabase db)
            {
                this.db = db;
            }

            /// <summary>
            /// Disposes the shared database; null is how F# represents the unit result.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                db.Dispose();
                return null;
            }
        }

        [Serializable]
        internal sealed class ActiveForEgIdPredicate
            : Microsoft.FSharp.Core.FSharpFunc<FlatNightVerdictRecord, bool>
        {
            public string egId;

            internal ActiveForEgIdPredicate(string egId)
            {
                this.egId = egId;
            }

            /// <summary>
            /// Matches records whose daq equals egId exactly and whose version is "1".
            /// </summary>
            public override bool Invoke(FlatNightVerdictRecord r) =>
                string.Equals(r.daq, egId, System.StringComparison.Ordinal)
                && string.Equals(r.dat, "1", System.StringComparison.Ordinal);
        }

        [Serializable]
        internal sealed partial class FindByIdFunc
            : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Collections.FSharpList<FlatNightVerdictRecord>>
        {
            public object gate;
            /// <summary>
            /// The same dictionary instance is given to all three in-memory closures, so writes
            /// through one are visible to the others.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord> byId;

            internal FindByIdFunc(
                object gate,
                System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord> byId)
            {
                this.gate = gate;
                this.byId = byId;
            }
        }

        [Serializable]
        internal sealed partial class StoreRecordFunc
            : Microsoft.FSharp.Core.FSharpFunc<FlatNightVerdictRecord, FlatNightVerdictRecord>
        {
            public object gate;
            public System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord> byId;

            internal StoreRecordFunc(
                object gate,
                System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord> byId)
            {
                this.gate = gate;
                this.byId = byId;
            }
        }

        [Serializable]
        internal sealed partial class ContainsKeyFunc
            : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, string, Microsoft.FSharp.Core.FSharpOption<string>, bool>
        {
            public object gate;
            public System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord> byId;

            internal ContainsKeyFunc(
                object gate,
                System.Collections.Generic.Dictionary<string, FlatNightVerdictRecord> byId)
            {
                this.gate = gate;
                this.byId = byId;
            }
        }

        [Serializable]
        internal sealed class NoOpUnitFunc
            : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The function holds no state, so one shared instance serves every in-memory store.
            /// </summary>
            internal static readonly NoOpUnitFunc Instance = new NoOpUnitFunc();

            internal NoOpUnitFunc()
            {
            }

            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit _) => null;
        }
    }
}
