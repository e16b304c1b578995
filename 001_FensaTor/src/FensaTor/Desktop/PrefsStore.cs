/*
 * Keeps host preferences as string pairs in a LiteDB file. createAt opens the database and hands
 * the same connection and one lock object to a loader closure and a saver closure. PrefsStore
 * exposes these as getAll and set, so reads and writes through one store never overlap.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Key/value preferences of the desktop host ("host:windowGeometry", the star-quality seed flag).
/// A record of two closures: getAll lists every (key, value) pair, set writes one key.
/// </summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PrefsStore {
    public FSharpFunc<Unit, FSharpList<Tuple<string, string>>> getAll { get; }
    /// <summary>
    /// set is curried: the key is applied first, then the value; PrefSaver takes both in one call.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, Unit>> set { get; }

    public PrefsStore(FSharpFunc<Unit, FSharpList<Tuple<string, string>>> getAll, FSharpFunc<string, FSharpFunc<string, Unit>> set) {
        this.getAll = getAll;
        this.set = set;
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static class PrefsStoreModule {
    [Literal] public const string CollectionName = "prefs";
    [Literal] internal const string DbFileName = "prefs.litedb";

    /// One document per key: _id is the key, "value" the text.
    public static PrefsStore createAt(string dbPath) {
        // Connection=shared makes LiteDB open the file for each operation instead of holding it
        // exclusively.
        var db = new LiteDatabase($"Filename={dbPath};Connection=shared", StoreBson.registerOptions(new BsonMapper()));
        var gate = new object();
        return new PrefsStore(new PrefsLoader(db, gate), new PrefSaver(db, gate));
    }

    internal sealed class PrefsLoader : FSharpFunc<Unit, FSharpList<Tuple<string, string>>> {
        public LiteDatabase db;
        public object gate;

        internal PrefsLoader(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }

        public override FSharpList<Tuple<string, string>> Invoke(Unit unitVar0) {
            lock (gate) {
                var pairs = new List<Tuple<string, string>>();
                // Reads the untyped collection, so each item is a plain BsonDocument with the _id
                // and value fields that PrefSaver writes.
                foreach (var d in db.GetCollection(CollectionName).FindAll())
                    pairs.Add(Tuple.Create(d["_id"].AsString, d["value"].AsString));
                // An empty collection gives an empty list, not None.
                return ListModule.OfSeq(pairs);
            }
        }
    }

    internal sealed class PrefSaver : OptimizedClosures.FSharpFunc<string, string, Unit> {
        public LiteDatabase db;
        public object gate;

        internal PrefSaver(LiteDatabase db, object gate) {
            this.db = db;
            this.gate = gate;
        }

        public override Unit Invoke(string key, string value) {
            lock (gate) {
                // Because _id is the key, setting an existing key replaces its value instead of
                // adding a second document.
                db.GetCollection(CollectionName).Upsert(new BsonDocument { ["_id"] = key, ["value"] = value });
            }
            // null is the F# Unit value that the closure must return.
            return null;
        }
    }
}
