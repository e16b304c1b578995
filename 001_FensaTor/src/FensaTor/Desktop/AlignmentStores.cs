using System;
using System.Linq;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

// The alignment-side stores: fine and coarse alignments of frames to a reference, the rig
// logbook, and the per-target alignment settings. Each keeps one LiteDB file in the app-data
// folder.

/// A frame's fit to a reference: cxl the frame's artifact id, cxm..cxr the similarity transform
/// (scale, a, b, rotation, offset x, offset y), cya the fit status ("fit" when solved), cxy
/// whether the fit is usable, sequence the frame's place in the alignment run.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AlignmentRecord {
    public string Id { get; set; }
    public string ReferenceId { get; set; }
    public string cxl { get; set; }
    public double cxm { get; set; }
    public double cxn { get; set; }
    public double cxo { get; set; }
    public double cxp { get; set; }
    public double cxq { get; set; }
    public double cxr { get; set; }
    public bool cxy { get; set; }
    public string cya { get; set; }
    public int sequence { get; set; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AlignmentStore {
    /// (reference id, frame id) → the frame's alignment to that reference.
    public FSharpFunc<string, FSharpFunc<string, FSharpOption<AlignmentRecord>>> cyn { get; }
    public FSharpFunc<string, FSharpList<AlignmentRecord>> ListByReference { get; }
    public FSharpFunc<AlignmentRecord, AlignmentRecord> Save { get; }

    public AlignmentStore(FSharpFunc<string, FSharpFunc<string, FSharpOption<AlignmentRecord>>> cyn, FSharpFunc<string, FSharpList<AlignmentRecord>> listByReference, FSharpFunc<AlignmentRecord, AlignmentRecord> save) {
        this.cyn = cyn; ListByReference = listByReference; Save = save;
    }
}

/// A frame's rough placement against a reference, before the star fit: czq the frame's artifact id.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CoarseAlignmentRecord {
    public string Id { get; set; }
    public string ReferenceId { get; set; }
    public string czq { get; set; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CoarseAlignmentStore {
    /// (reference id, frame id) → the frame's coarse alignment to that reference.
    public FSharpFunc<string, FSharpFunc<string, FSharpOption<CoarseAlignmentRecord>>> czv { get; }
    public FSharpFunc<string, FSharpList<CoarseAlignmentRecord>> ListByReference { get; }
    public FSharpFunc<CoarseAlignmentRecord, CoarseAlignmentRecord> Save { get; }

    public CoarseAlignmentStore(FSharpFunc<string, FSharpFunc<string, FSharpOption<CoarseAlignmentRecord>>> czv, FSharpFunc<string, FSharpList<CoarseAlignmentRecord>> listByReference, FSharpFunc<CoarseAlignmentRecord, CoarseAlignmentRecord> save) {
        this.czv = czv; ListByReference = listByReference; Save = save;
    }
}

/// One rig-logbook entry of an equipment group: something changed on the rig at OccurredUtc
/// (a flat taken before such an event does not fit lights taken after it).
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RigLogbookRecord {
    public string Id { get; set; }
    public string EquipmentGroupId { get; set; }
    public string Title { get; set; }
    public DateTime OccurredUtc { get; set; }
    public string Category { get; set; }
    public string Notes { get; set; }
    public DateTime CreatedUtc { get; set; }
    public DateTime UpdatedUtc { get; set; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RigLogbookStore {
    /// The event dates of an equipment group, oldest first.
    public FSharpFunc<string, FSharpList<DateTime>> cuu { get; }
    public FSharpFunc<string, FSharpList<RigLogbookRecord>> ListByGroup { get; }

    public RigLogbookStore(FSharpFunc<string, FSharpList<DateTime>> cuu, FSharpFunc<string, FSharpList<RigLogbookRecord>> listByGroup) {
        this.cuu = cuu; ListByGroup = listByGroup;
    }
}

/// Which alignment settings apply: equipment group (None = any), target, filter (None = the
/// target-wide settings).
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AlignmentConfigKey {
    public FSharpOption<string> EquipmentGroupId { get; }
    public string ObjectName { get; }
    public FSharpOption<string> Filter { get; }

    public AlignmentConfigKey(FSharpOption<string> equipmentGroupId, string objectName, FSharpOption<string> filter) {
        EquipmentGroupId = equipmentGroupId; ObjectName = objectName; Filter = filter;
    }
}

/// Stored alignment settings of one key; a None field falls through to the next layer.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AlignmentConfigRecord {
    public string Id { get; set; }
    public FSharpOption<double> DetectionSigma { get; set; }
    public FSharpOption<int> MaxStars { get; set; }
    public FSharpOption<double> MatchTolerance { get; set; }
    public DateTime UpdatedAt { get; set; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AlignmentConfigStore {
    public FSharpFunc<AlignmentConfigKey, FSharpOption<AlignmentConfigRecord>> TryGet { get; }
    public FSharpFunc<AlignmentConfigKey, FSharpFunc<AlignmentConfigRecord, AlignmentConfigRecord>> Upsert { get; }

    public AlignmentConfigStore(FSharpFunc<AlignmentConfigKey, FSharpOption<AlignmentConfigRecord>> tryGet, FSharpFunc<AlignmentConfigKey, FSharpFunc<AlignmentConfigRecord, AlignmentConfigRecord>> upsert) {
        TryGet = tryGet; Upsert = upsert;
    }
}

/// The alignment settings in effect for a target and filter, and where they come from:
/// "filter", "target" or "default".
public sealed class AlignmentConfigDto {
    public string EquipmentGroupId { get; }
    public string ObjectName { get; }
    public string Filter { get; }
    public double DetectionSigma { get; }
    public int MaxStars { get; }
    public double MatchTolerance { get; }
    public string Source { get; }

    public AlignmentConfigDto(string equipmentGroupId, string objectName, string filter, double detectionSigma, int maxStars, double matchTolerance, string source) {
        EquipmentGroupId = equipmentGroupId; ObjectName = objectName; Filter = filter;
        DetectionSigma = detectionSigma; MaxStars = maxStars; MatchTolerance = matchTolerance; Source = source;
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static class AlignmentStoreModule {
    [Literal] internal const string DbFileName = "alignments.litedb";
    [Literal] public const string CollectionName = "alignments";

    public static AlignmentStore createAt(string dbPath) {
        var db = new LiteDatabase($"Filename={dbPath};Connection=shared", StoreBson.registerOptions(new BsonMapper())) { UtcDate = true };
        var col = db.GetCollection<AlignmentRecord>(CollectionName);
        var gate = new object();
        return new AlignmentStore(
            FuncConvert.FromFunc((string refId, string frameId) => { lock (gate) { var r = col.FindById(refId + "#" + frameId); return r is null ? null : FSharpOption<AlignmentRecord>.Some(r); } }),
            FuncConvert.FromFunc((string refId) => { lock (gate) return ListModule.OfSeq(col.Find(r => r.ReferenceId == refId).ToList()); }),
            FuncConvert.FromFunc((AlignmentRecord r) => { r.Id = r.ReferenceId + "#" + r.cxl; lock (gate) col.Upsert(r); return r; }));
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static class CoarseAlignmentStoreModule {
    [Literal] internal const string DbFileName = "coarse-alignments.litedb";
    [Literal] public const string CollectionName = "coarse_alignments";

    public static CoarseAlignmentStore createAt(string dbPath) {
        var db = new LiteDatabase($"Filename={dbPath};Connection=shared", StoreBson.registerOptions(new BsonMapper())) { UtcDate = true };
        var col = db.GetCollection<CoarseAlignmentRecord>(CollectionName);
        var gate = new object();
        return new CoarseAlignmentStore(
            FuncConvert.FromFunc((string refId, string frameId) => { lock (gate) { var r = col.FindById(refId + "#" + frameId); return r is null ? null : FSharpOption<CoarseAlignmentRecord>.Some(r); } }),
            FuncConvert.FromFunc((string refId) => { lock (gate) return ListModule.OfSeq(col.Find(r => r.ReferenceId == refId).ToList()); }),
            FuncConvert.FromFunc((CoarseAlignmentRecord r) => { r.Id = r.ReferenceId + "#" + r.czq; lock (gate) col.Upsert(r); return r; }));
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static class RigLogbookStoreModule {
    [Literal] internal const string DbFileName = "rig-logbook.litedb";
    [Literal] public const string CollectionName = "rig_logbook";

    public static RigLogbookStore createAt(string dbPath) {
        var db = new LiteDatabase($"Filename={dbPath};Connection=shared", StoreBson.registerOptions(new BsonMapper())) { UtcDate = true };
        var col = db.GetCollection<RigLogbookRecord>(CollectionName);
        var gate = new object();
        FSharpList<RigLogbookRecord> forGroup(string gid) {
            lock (gate) return ListModule.OfSeq(col.Find(r => r.EquipmentGroupId == gid).OrderBy(r => r.OccurredUtc).ToList());
        }
        return new RigLogbookStore(
            FuncConvert.FromFunc((string gid) => ListModule.Map(FuncConvert.FromFunc((RigLogbookRecord r) => r.OccurredUtc), forGroup(gid))),
            FuncConvert.FromFunc((Func<string, FSharpList<RigLogbookRecord>>)forGroup));
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static class AlignmentConfigStoreModule {
    [Literal] internal const string DbFileName = "alignment-config.litedb";
    [Literal] public const string CollectionName = "alignment_config";

    /// "group#target#filter" with "∅" for a missing group or filter, like TargetKeyModule.
    public static string canonical(AlignmentConfigKey k) =>
        (k.EquipmentGroupId is null ? "∅" : k.EquipmentGroupId.Value) + "#" + k.ObjectName + "#" + (k.Filter is null ? "∅" : k.Filter.Value);

    public static AlignmentConfigStore createAt(string dbPath) {
        var db = new LiteDatabase($"Filename={dbPath};Connection=shared", StoreBson.registerOptions(new BsonMapper())) { UtcDate = true };
        var col = db.GetCollection<AlignmentConfigRecord>(CollectionName);
        var gate = new object();
        return new AlignmentConfigStore(
            FuncConvert.FromFunc((AlignmentConfigKey key) => { lock (gate) { var r = col.FindById(canonical(key)); return r is null ? null : FSharpOption<AlignmentConfigRecord>.Some(r); } }),
            FuncConvert.FromFunc((AlignmentConfigKey key, AlignmentConfigRecord r) => {
                var stored = new AlignmentConfigRecord { Id = canonical(key), DetectionSigma = r.DetectionSigma, MaxStars = r.MaxStars, MatchTolerance = r.MatchTolerance, UpdatedAt = DateTime.UtcNow };
                lock (gate) col.Upsert(stored);
                return stored;
            }));
    }
}

public static partial class AlignmentEval {
    /// Defaults when nothing is stored: detection at 5 sigma, the 200 brightest stars, and the
    /// 2-pixel inlier distance of the matcher's RANSAC defaults.
    internal const double DefaultDetectionSigma = 5.0;
    internal const int DefaultMaxStars = 200;
    internal const double DefaultMatchTolerance = 2.0;

    /// The filter's record, then the target-wide record, then the defaults, field by field.
    public static AlignmentConfigDto resolveConfig(AlignmentConfigStore store, AlignmentConfigKey key) {
        var forFilter = key.Filter is null ? null : store.TryGet.Invoke(key);
        var forTarget = store.TryGet.Invoke(new AlignmentConfigKey(key.EquipmentGroupId, key.ObjectName, null));
        var layers = new[] { forFilter, forTarget }.Where(o => o != null).Select(o => o.Value).ToList();
        T pick<T>(Func<AlignmentConfigRecord, FSharpOption<T>> field, T fallback) {
            var hit = layers.Select(field).FirstOrDefault(v => v != null);
            return hit is null ? fallback : hit.Value;
        }
        return new AlignmentConfigDto(
            key.EquipmentGroupId?.Value, key.ObjectName, key.Filter?.Value,
            pick(r => r.DetectionSigma, DefaultDetectionSigma), pick(r => r.MaxStars, DefaultMaxStars), pick(r => r.MatchTolerance, DefaultMatchTolerance),
            forFilter != null ? "filter" : forTarget != null ? "target" : "default");
    }
}
