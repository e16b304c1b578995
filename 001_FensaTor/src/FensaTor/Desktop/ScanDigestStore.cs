/*
 * Stores scan digests in a LiteDB file with Int64 auto ids, so ascending `_id` is insertion order.
 * Listing sorts ascending (newest last), and pruning keeps the highest ids per root. Every access
 * locks the database object.
 */
using System;
using System.Linq;
using LiteDB;

namespace FensaTor.Desktop
{
    /// <summary>
    /// The digests of completed root walks (what each scan visited, added, skipped), kept in
    /// scan-digests.litedb under the app-data folder, newest last.
    /// </summary>
    public sealed class ScanDigestStore : IDisposable
    {
        internal const string DbFileName = "scan-digests.litedb";
        readonly LiteDatabase db;
        readonly ILiteCollection<BsonDocument> digests;
        /// <summary>
        /// The mapper has ScanDigest registered before the database opens with it, so documents and
        /// records convert both ways.
        /// </summary>
        readonly BsonMapper mapper = new BsonMapper();

        public ScanDigestStore(string dbPath)
        {
            CatalogStore.registerRecord<ScanDigest>(mapper);
            db = new LiteDatabase(new ConnectionString { Filename = dbPath }, mapper) { UtcDate = true };
            // Int64 auto ids grow with each insert, which lets `_id` order stand for age.
            digests = db.GetCollection("scan_digests", BsonAutoId.Int64);
            // The index on `byq` serves the root lookups in Prune and ForRoot.
            digests.EnsureIndex("byq");
        }

        public void Record(ScanDigest d)
        {
            lock (db)
                digests.Insert(mapper.ToDocument(d));
        }

        /// <summary>Keeps only the newest [keep] digests of [root].</summary>
        public void Prune(string root, int keep)
        {
            lock (db)
            {
                // Worked example: with ids 1–5 for one root and keep = 3, the descending order
                // 5,4,3,2,1 skips three and deletes 2 and 1. A negative keep counts as 0 and
                // deletes them all.
                var ids = digests.Find(Query.EQ("byq", root)).OrderByDescending(doc => doc["_id"].AsInt64).Skip(Math.Max(0, keep)).Select(doc => doc["_id"]).ToArray();
                foreach (BsonValue id in ids)
                    digests.Delete(id);
            }
        }

        internal ScanDigest[] ForRoot(string root)
        {
            lock (db)
                return digests.Find(Query.EQ("byq", root)).OrderBy(doc => doc["_id"].AsInt64).Select(doc => mapper.ToObject<ScanDigest>(doc)).ToArray();
        }

        public void Dispose() => db.Dispose();
    }
}
