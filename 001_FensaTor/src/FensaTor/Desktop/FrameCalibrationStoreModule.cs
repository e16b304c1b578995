/*
 * Builds FrameCalibrationStore values, a record of six closures (load one, load many, upsert, add,
 * list all, dispose), backed either by a LiteDB file or by a per-store dictionary. Each factory
 * creates one lock object and hands it to every data closure it builds, together with the one
 * database handle or dictionary they all read and write. The dispose closure for the file-backed
 * store takes only the handle, and the in-memory one is a shared do-nothing closure.
 * bindingToStore flattens a SlotBinding into the (isSet, artifactId) pair kept on disk.
 * FindRecordById and TryFindInMemory look up a single id and return it paired with its record.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using LiteDB;

namespace FensaTor.Desktop;

/// <summary>
/// Persistence for <see cref="FrameCalibration"/> records in the
/// <c>frame_calibration</c> LiteDB collection. Both hosts build the same
/// <see cref="FrameCalibrationStore"/>: <see cref="createAt"/> (a real
/// database file) and <see cref="inMemory"/> (a per-process dictionary).
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class FrameCalibrationStoreModule
{
    /// <summary>The collection name inside the shared local store file.</summary>
    [Literal]
    public const string CollectionName = "frame_calibration";

    /// <summary>The dedicated local store file name.</summary>
    [Literal]
    internal const string DbFileName = "frame-calibration.litedb";

    /// <summary>The pre-rename dedicated local store file name.</summary>
    [Literal]
    internal const string LegacyDbFileName = "session-calibration.litedb";

    /// <summary>The pre-rename collection name.</summary>
    [Literal]
    internal const string LegacyCollectionName = "session_calibration";

    /// <summary>
    ///     Opens (or creates) the LiteDB database at <paramref name="path"/>
    ///     in <c>shared</c>-connection mode; the caller owns the returned
    ///     handle and must dispose it on shutdown.
    /// </summary>
    public static LiteDatabase openDb(string path) =>
        new LiteDatabase($"Filename={path};Connection=shared", StoreBson.registerOptions(new BsonMapper())) { UtcDate = true };

    /// <summary>
    ///     Splits a <see cref="SlotBinding"/> into its stored shape: whether
    ///     the slot is set, and the referenced master's artifact id if any.
    /// </summary>
    internal static Tuple<bool, string> bindingToStore(SlotBinding b)
    {
        // An explicit none is stored as set with no id, which keeps it apart from unset even
        // though both carry a null id: None gives (true, null), Master "a1" gives (true, "a1"),
        // Unset gives (false, null).
        if (b.IsSlotNone)
        {
            return new Tuple<bool, string>(true, null);
        }

        // The type pattern both tests for a master binding and binds it, so its artifact id can be
        // stored.
        if (b is SlotBinding.SlotMaster master)
        {
            return new Tuple<bool, string>(true, master.artifactId);
        }

        // Every binding that is neither none nor master falls through to the unset shape.
        return new Tuple<bool, string>(false, null);
    }

    /// <summary>
    ///     Desktop store, <paramref name="dbPath"/> being the
    ///     <c>frame-calibration.litedb</c> file. Disposing the closure closes
    ///     the database.
    /// </summary>
    public static FrameCalibrationStore createAt(string dbPath)
    {
        // dropLegacyStore runs before the database is opened, on every call to createAt.
        dropLegacyStore();
        // The handle opened here is held by every closure below, and only CloseDatabase disposes
        // it.
        var db = openDb(dbPath);
        // One gate per store goes to all five data closures; CloseDatabase does not receive it.
        var gate = new object();
        // The constructor takes its closures in this order: load by id, load many, upsert, add,
        // list all, dispose.
        return new FrameCalibrationStore(
            new LoadById(db, gate),
            new LoadMany(db, gate),
            new UpsertRecord(db, gate),
            new AddRecord(db, gate),
            new ListAllRecords(db, gate),
            new CloseDatabase(db));
    }

    /// <summary>
    ///     In-memory store: the same closures over a dictionary. Volatile by
    ///     design; disposing it does nothing.
    /// </summary>
    public static FrameCalibrationStore inMemory()
    {
        // The gate and dictionary are created on each call, so two in-memory stores share no
        // records.
        var gate = new object();
        // With the default string comparer, ids are matched ordinally and case-sensitively.
        var byId = new Dictionary<string, FrameCalibration>();
        // The dispose slot reuses the NoOpAction singleton, so disposing an in-memory store leaves
        // its dictionary intact.
        return new FrameCalibrationStore(
            new LookupInMemory(gate, byId),
            new GetManyInMemory(gate, byId),
            new UpdateInMemory(gate, byId),
            new AddInMemory(gate, byId),
            new ListAllInMemory(gate, byId),
            NoOpAction.Instance);
    }

    internal sealed partial class LoadById : FSharpFunc<string, FSharpOption<FrameCalibration>>
    {
        /// <summary>
        /// The same LiteDatabase instance held by the other closures of this store.
        /// </summary>
        public LiteDatabase db;
        public object gate;

        internal LoadById(LiteDatabase db, object gate)
        {
            this.db = db;
            this.gate = gate;
        }
    }

    /// <summary>
    /// Maps one id to Some (id, record) through a primary-key lookup in the given collection, or
    /// None if nothing is stored under it.
    /// </summary>
    internal sealed class FindRecordById : FSharpFunc<string, FSharpOption<Tuple<string, FrameCalibration>>>
    {
        public ILiteCollection<FrameCalibrationRecord> col;

        internal FindRecordById(ILiteCollection<FrameCalibrationRecord> col)
        {
            this.col = col;
        }

        public override FSharpOption<Tuple<string, FrameCalibration>> Invoke(string id)
        {
            // The id is wrapped as a string BsonValue, so it matches only an _id that was stored
            // as that same string.
            var r = col.FindById(new BsonValue(id));
            // LiteDB's FindById returns null when no document has that key, which becomes None
            // here.
            if (r is null)
            {
                return FSharpOption<Tuple<string, FrameCalibration>>.None;
            }

            // ofRecord turns the stored record back into a FrameCalibration, and the requested id
            // is paired with it.
            return FSharpOption<Tuple<string, FrameCalibration>>.Some(Tuple.Create(id, ofRecord(r)));
        }
    }

    internal sealed partial class LoadMany : FSharpFunc<FSharpList<string>, FSharpMap<string, FrameCalibration>>
    {
        public LiteDatabase db;
        public object gate;

        internal LoadMany(LiteDatabase db, object gate)
        {
            this.db = db;
            this.gate = gate;
        }
    }

    internal sealed partial class UpsertRecord : OptimizedClosures.FSharpFunc<string, FSharpFunc<FrameCalibration, FrameCalibration>, FrameCalibration>
    {
        public LiteDatabase db;
        public object gate;

        internal UpsertRecord(LiteDatabase db, object gate)
        {
            this.db = db;
            this.gate = gate;
        }
    }

    internal sealed partial class AddRecord : FSharpFunc<FrameCalibration, Unit>
    {
        public LiteDatabase db;
        public object gate;

        internal AddRecord(LiteDatabase db, object gate)
        {
            this.db = db;
            this.gate = gate;
        }
    }

    internal sealed partial class ListAllRecords : FSharpFunc<Unit, FSharpList<FrameCalibration>>
    {
        public LiteDatabase db;
        public object gate;

        internal ListAllRecords(LiteDatabase db, object gate)
        {
            this.db = db;
            this.gate = gate;
        }
    }

    /// <summary>
    /// Dispose closure for the file-backed store: invoking it disposes the handle that every other
    /// closure of the same store still holds.
    /// </summary>
    internal sealed class CloseDatabase : FSharpFunc<Unit, Unit>
    {
        public LiteDatabase db;

        internal CloseDatabase(LiteDatabase db)
        {
            this.db = db;
        }

        public override Unit Invoke(Unit unit)
        {
            // Runs without taking the gate.
            db.Dispose();
            // Null is how F# represents the unit value.
            return null;
        }
    }

    internal sealed partial class LookupInMemory : FSharpFunc<string, FSharpOption<FrameCalibration>>
    {
        public object gate;
        public Dictionary<string, FrameCalibration> byId;

        internal LookupInMemory(object gate, Dictionary<string, FrameCalibration> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// <summary>
    /// The in-memory counterpart of FindRecordById, with the same (id, record) result shape.
    /// </summary>
    internal sealed class TryFindInMemory : FSharpFunc<string, FSharpOption<Tuple<string, FrameCalibration>>>
    {
        public Dictionary<string, FrameCalibration> byId;

        internal TryFindInMemory(Dictionary<string, FrameCalibration> byId)
        {
            this.byId = byId;
        }

        public override FSharpOption<Tuple<string, FrameCalibration>> Invoke(string id)
        {
            // A missing id gives None; a null id makes Dictionary.TryGetValue throw
            // ArgumentNullException.
            return byId.TryGetValue(id, out var fc)
                ? FSharpOption<Tuple<string, FrameCalibration>>.Some(Tuple.Create(id, fc))
                : FSharpOption<Tuple<string, FrameCalibration>>.None;
        }
    }

    internal sealed partial class GetManyInMemory : FSharpFunc<FSharpList<string>, FSharpMap<string, FrameCalibration>>
    {
        public object gate;
        public Dictionary<string, FrameCalibration> byId;

        internal GetManyInMemory(object gate, Dictionary<string, FrameCalibration> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class UpdateInMemory : OptimizedClosures.FSharpFunc<string, FSharpFunc<FrameCalibration, FrameCalibration>, FrameCalibration>
    {
        /// <summary>
        /// The same dictionary instance held by the store's other in-memory closures, guarded by
        /// the same gate.
        /// </summary>
        public object gate;
        public Dictionary<string, FrameCalibration> byId;

        internal UpdateInMemory(object gate, Dictionary<string, FrameCalibration> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class AddInMemory : FSharpFunc<FrameCalibration, Unit>
    {
        public object gate;
        public Dictionary<string, FrameCalibration> byId;

        internal AddInMemory(object gate, Dictionary<string, FrameCalibration> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class ListAllInMemory : FSharpFunc<Unit, FSharpList<FrameCalibration>>
    {
        public object gate;
        public Dictionary<string, FrameCalibration> byId;

        internal ListAllInMemory(object gate, Dictionary<string, FrameCalibration> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed class NoOpAction : FSharpFunc<Unit, Unit>
    {
        /// <summary>
        /// The closure holds no state, so a single instance serves the dispose slot of every
        /// in-memory store.
        /// </summary>
        internal static readonly NoOpAction Instance = new NoOpAction();

        internal NoOpAction()
        {
        }

        public override Unit Invoke(Unit unit)
        {
            return null;
        }
    }
}
