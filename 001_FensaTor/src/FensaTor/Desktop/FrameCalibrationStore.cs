/*
 * Keeps, for each light frame, which bias, dark and flat master it is calibrated with, plus a
 * pedestal, and exposes this through FrameCalibrationStore, a record of closures. Each slot is a
 * three-state SlotBinding that LiteDB stores as a (set, id) pair: toRecord flattens it through
 * bindingToStore, and ofRecord rebuilds it with bindingOfStore. FrameCalibrationStoreModule
 * provides a LiteDB-backed set of closures and an in-memory set over byId, and each of them takes
 * the shared gate lock. Every write path goes through stamp, so the saved UpdatedAt is the time of
 * the write, not the caller's value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// The calibration slot of a light: bias, dark or flat.
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class SlotKind {
    /// <summary>
    /// The constructor is private, so the three static instances below are the only ones, and cases
    /// can be compared by Tag or by reference.
    /// </summary>
    public static class Tags {
        public const int Bias = 0;
        public const int Dark = 1;
        public const int Flat = 2;
    }

    public int Tag { get; }
    private SlotKind(int tag) => Tag = tag;

    public static SlotKind Bias { get; } = new SlotKind(Tags.Bias);
    public static SlotKind Dark { get; } = new SlotKind(Tags.Dark);
    public static SlotKind Flat { get; } = new SlotKind(Tags.Flat);
}

/// What a slot is bound to: not decided yet, explicitly nothing, or one master.
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class SlotBinding : IEquatable<SlotBinding> {
    /// <summary>
    /// The only case that carries data; two masters are equal when their artifactId strings match.
    /// </summary>
    public sealed class SlotMaster : SlotBinding {
        public string artifactId { get; }
        internal SlotMaster(string artifactId) => this.artifactId = artifactId;
    }

    /// <summary>
    /// Private, so SlotUnset and SlotNone are its only two instances, which lets Equals compare
    /// them by reference.
    /// </summary>
    private sealed class Case : SlotBinding {
        internal readonly bool none;
        internal Case(bool none) => this.none = none;
    }

    public static SlotBinding SlotUnset { get; } = new Case(false);
    public static SlotBinding SlotNone { get; } = new Case(true);
    public static SlotBinding NewSlotMaster(string artifactId) => new SlotMaster(artifactId);

    public bool IsSlotUnset => this is Case c && !c.none;
    public bool IsSlotNone => this is Case c && c.none;
    public bool IsSlotMaster => this is SlotMaster;

    /// <summary>
    /// Masters compare by artifactId with ordinal string equality, and each data-less case equals
    /// only itself. Example: NewSlotMaster("m1") equals another NewSlotMaster("m1"), but SlotUnset
    /// never equals SlotNone.
    /// </summary>
    public bool Equals(SlotBinding other) =>
        other is not null && (this is SlotMaster m ? other is SlotMaster o && m.artifactId == o.artifactId : ReferenceEquals(this, other));
    public override bool Equals(object obj) => obj is SlotBinding b && Equals(b);
    /// <summary>
    /// Hashes agree with Equals: a master hashes its id (0 for a null id), SlotNone hashes to 1 and
    /// SlotUnset to 0.
    /// </summary>
    public override int GetHashCode() => this is SlotMaster m ? (m.artifactId?.GetHashCode() ?? 0) : (IsSlotNone ? 1 : 0);
}

/// A light's calibration: its bias, dark and flat bindings and the pedestal added before
/// calibration; UpdatedAt is None until the binding is first saved.
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FrameCalibration : IEquatable<FrameCalibration>, IStructuralEquatable {
    public string LightId { get; }
    public SlotBinding Bias { get; }
    public SlotBinding Dark { get; }
    public SlotBinding Flat { get; }
    public double Pedestal { get; }
    public FSharpOption<DateTime> UpdatedAt { get; }

    public FrameCalibration(string lightId, SlotBinding bias, SlotBinding dark, SlotBinding flat, double pedestal, FSharpOption<DateTime> updatedAt) {
        LightId = lightId; Bias = bias; Dark = dark; Flat = flat; Pedestal = pedestal; UpdatedAt = updatedAt;
    }

    /// <summary>
    /// Equality includes UpdatedAt, but GetHashCode below leaves it out. Equal objects still share
    /// a hash, and two calibrations that differ only in UpdatedAt are unequal but hash the same.
    /// </summary>
    public bool Equals(FrameCalibration o) =>
        o is not null && LightId == o.LightId && Equals(Bias, o.Bias) && Equals(Dark, o.Dark) && Equals(Flat, o.Flat)
        && Pedestal.Equals(o.Pedestal) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(UpdatedAt, o.UpdatedAt);
    public bool Equals(object obj, IEqualityComparer comp) => obj is FrameCalibration o && Equals(o);
    /// <summary>
    /// Both structural overloads ignore the supplied comparer and fall back to the ordinary Equals
    /// and GetHashCode.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => GetHashCode();
    public override bool Equals(object obj) => obj is FrameCalibration o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(LightId, Bias, Dark, Flat, Pedestal);
}

/// The LiteDB shape of a FrameCalibration: each slot as (set, master id) as bindingToStore gives.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FrameCalibrationRecord {
    /// <summary>
    /// Holds FrameCalibration.LightId and is the key LiteDB upserts by, so a light has at most one
    /// row.
    /// </summary>
    public string Id { get; set; }
    /// <summary>
    /// False means the slot is unset, whatever BiasId holds; true with a null BiasId means no
    /// master on purpose. The Dark and Flat pairs follow the same rule.
    /// </summary>
    public bool BiasSet { get; set; }
    public string BiasId { get; set; }
    public bool DarkSet { get; set; }
    public string DarkId { get; set; }
    public bool FlatSet { get; set; }
    public string FlatId { get; set; }
    public double Pedestal { get; set; }
    /// <summary>
    /// Always filled in the store, because toRecord substitutes the current UTC time when the
    /// calibration has none.
    /// </summary>
    public DateTime UpdatedAt { get; set; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class FrameCalibrationStore {
    public FSharpFunc<string, FSharpOption<FrameCalibration>> TryGet { get; }
    /// <summary>
    /// The returned map holds only ids that have a stored calibration; missing ids are left out
    /// rather than mapped to an unset binding.
    /// </summary>
    public FSharpFunc<FSharpList<string>, FSharpMap<string, FrameCalibration>> GetMany { get; }
    /// (light id, change): applies change to the stored binding (or to an unset one) and saves it.
    public FSharpFunc<string, FSharpFunc<FSharpFunc<FrameCalibration, FrameCalibration>, FrameCalibration>> Update { get; }
    public FSharpFunc<FrameCalibration, Unit> Add { get; }
    public FSharpFunc<Unit, FSharpList<FrameCalibration>> ListAll { get; }
    public FSharpFunc<Unit, Unit> Dispose { get; }

    public FrameCalibrationStore(FSharpFunc<string, FSharpOption<FrameCalibration>> tryGet, FSharpFunc<FSharpList<string>, FSharpMap<string, FrameCalibration>> getMany, FSharpFunc<string, FSharpFunc<FSharpFunc<FrameCalibration, FrameCalibration>, FrameCalibration>> update, FSharpFunc<FrameCalibration, Unit> add, FSharpFunc<Unit, FSharpList<FrameCalibration>> listAll, FSharpFunc<Unit, Unit> dispose) {
        TryGet = tryGet; GetMany = getMany; Update = update; Add = add; ListAll = listAll; Dispose = dispose;
    }
}

public static partial class FrameCalibrationStoreModule {
    /// <summary>
    /// Decodes the stored pair: (false, any id) gives SlotUnset, (true, null) gives SlotNone, and
    /// (true, "m1") gives NewSlotMaster("m1"). A leftover id in an unset slot is therefore ignored.
    /// </summary>
    internal static SlotBinding bindingOfStore(bool set, string id) =>
        !set ? SlotBinding.SlotUnset : id is null ? SlotBinding.SlotNone : SlotBinding.NewSlotMaster(id);

    /// <summary>
    /// Always yields Some UpdatedAt, so everything read back from LiteDB counts as saved.
    /// </summary>
    internal static FrameCalibration ofRecord(FrameCalibrationRecord r) =>
        new FrameCalibration(r.Id, bindingOfStore(r.BiasSet, r.BiasId), bindingOfStore(r.DarkSet, r.DarkId), bindingOfStore(r.FlatSet, r.FlatId), r.Pedestal, FSharpOption<DateTime>.Some(r.UpdatedAt));

    /// <summary>
    /// A None UpdatedAt is replaced with DateTime.UtcNow; on the shown write paths stamp has
    /// already set it.
    /// </summary>
    internal static FrameCalibrationRecord toRecord(FrameCalibration fc) {
        var bias = bindingToStore(fc.Bias);
        var dark = bindingToStore(fc.Dark);
        var flat = bindingToStore(fc.Flat);
        return new FrameCalibrationRecord {
            Id = fc.LightId, BiasSet = bias.Item1, BiasId = bias.Item2, DarkSet = dark.Item1, DarkId = dark.Item2,
            FlatSet = flat.Item1, FlatId = flat.Item2, Pedestal = fc.Pedestal, UpdatedAt = fc.UpdatedAt is null ? DateTime.UtcNow : fc.UpdatedAt.Value,
        };
    }

    /// Deletes the store file of the earlier version (session-calibration.litedb) from the
    /// app-data folder; its bindings are not migrated.
    internal static void dropLegacyStore() {
        // Does nothing when the file is absent; an I/O error from File.Delete reaches the caller.
        var legacy = Path.Combine(CatalogConfig.appDataDir(), LegacyDbFileName);
        if (File.Exists(legacy)) File.Delete(legacy);
    }

    internal static ILiteCollection<FrameCalibrationRecord> collection(LiteDatabase db) =>
        db.GetCollection<FrameCalibrationRecord>(CollectionName);

    /// <summary>
    /// Returns a copy with UpdatedAt set to the current UTC time and leaves the input unchanged.
    /// </summary>
    internal static FrameCalibration stamp(FrameCalibration fc) =>
        new FrameCalibration(fc.LightId, fc.Bias, fc.Dark, fc.Flat, fc.Pedestal, FSharpOption<DateTime>.Some(DateTime.UtcNow));

    /// <summary>
    /// Choose keeps only the ids for which find returns Some, and the map key is the first item of
    /// find's tuple. Duplicate ids collapse into one entry: for ids [a; b; a] where only a is
    /// stored, the result holds just a.
    /// </summary>
    internal static FSharpMap<string, FrameCalibration> mapOf(FSharpList<string> ids, FSharpFunc<string, FSharpOption<Tuple<string, FrameCalibration>>> find) =>
        MapModule.OfList(ListModule.Choose(find, ids));

    internal sealed partial class LoadById {
        public override FSharpOption<FrameCalibration> Invoke(string id) {
            lock (gate) {
                // FindRecordById gives an optional (id, calibration) pair; only the calibration is
                // returned.
                var found = new FindRecordById(collection(db)).Invoke(id);
                return found is null ? null : FSharpOption<FrameCalibration>.Some(found.Value.Item2);
            }
        }
    }

    internal sealed partial class LoadMany {
        public override FSharpMap<string, FrameCalibration> Invoke(FSharpList<string> ids) {
            // The whole batch is read under one lock, so the map never mixes states from before
            // and after a concurrent write.
            lock (gate) return mapOf(ids, new FindRecordById(collection(db)));
        }
    }

    internal sealed partial class UpsertRecord {
        public override FrameCalibration Invoke(string id, FSharpFunc<FrameCalibration, FrameCalibration> change) {
            lock (gate) {
                // Reading, applying change and writing all happen under one lock, so two updates
                // of the same light cannot overwrite each other. With no stored row, change
                // receives FrameCalibrationModule.unset(id). Stamping comes after change, so
                // change cannot set UpdatedAt.
                var found = new FindRecordById(collection(db)).Invoke(id);
                var fc = stamp(change.Invoke(found is null ? FrameCalibrationModule.unset(id) : found.Value.Item2));
                collection(db).Upsert(toRecord(fc));
                return fc;
            }
        }
    }

    internal sealed partial class AddRecord {
        public override Unit Invoke(FrameCalibration fc) {
            // Replaces any stored calibration with the same LightId; stamp discards the caller's
            // UpdatedAt.
            lock (gate) collection(db).Upsert(toRecord(stamp(fc)));
            // null is the runtime value of F# unit.
            return null;
        }
    }

    internal sealed partial class ListAllRecords {
        public override FSharpList<FrameCalibration> Invoke(Unit unitVar0) {
            // OfSeq reads the whole cursor inside the lock. Each record passes through ofRecord,
            // so every listed calibration has Some UpdatedAt.
            lock (gate) return ListModule.OfSeq(System.Linq.Enumerable.Select(collection(db).FindAll(), ofRecord));
        }
    }

    internal sealed partial class LookupInMemory {
        public override FSharpOption<FrameCalibration> Invoke(string id) {
            // Returns the stored object itself; FrameCalibration and SlotBinding expose only
            // getters, so callers cannot alter it.
            lock (gate) return byId.TryGetValue(id, out var fc) ? FSharpOption<FrameCalibration>.Some(fc) : null;
        }
    }

    internal sealed partial class GetManyInMemory {
        public override FSharpMap<string, FrameCalibration> Invoke(FSharpList<string> ids) {
            lock (gate) return mapOf(ids, new TryFindInMemory(byId));
        }
    }

    internal sealed partial class UpdateInMemory {
        public override FrameCalibration Invoke(string id, FSharpFunc<FrameCalibration, FrameCalibration> change) {
            lock (gate) {
                // Uses the same read, change, stamp order as UpsertRecord. The entry is stored
                // under the LightId that change returns, not under id, so a change that alters
                // LightId leaves the old entry and adds a second one, as toRecord's Id does in the
                // LiteDB variant.
                var fc = stamp(change.Invoke(byId.TryGetValue(id, out var existing) ? existing : FrameCalibrationModule.unset(id)));
                byId[fc.LightId] = fc;
                return fc;
            }
        }
    }

    internal sealed partial class AddInMemory {
        public override Unit Invoke(FrameCalibration fc) {
            // Overwrites any entry with the same LightId.
            lock (gate) byId[fc.LightId] = stamp(fc);
            return null;
        }
    }

    internal sealed partial class ListAllInMemory {
        public override FSharpList<FrameCalibration> Invoke(Unit unitVar0) {
            // Copies the values while the lock is held, so the returned list does not depend on
            // later writes.
            lock (gate) return ListModule.OfSeq(new List<FrameCalibration>(byId.Values));
        }
    }
}
