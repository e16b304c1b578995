/*
 * Stores integration quality thresholds (FWHM, HFR, eccentricity, star count, SNR, background,
 * minimum weight, iterations and two optional switches), keyed by equipment group, target, filter
 * and scope. canonical flattens a key into one string, which is the document _id in LiteDB or the
 * dictionary key in the in-memory backend; lookup and delete both go through it. Saving first runs
 * withKey on the key and the record, then stores and returns what withKey gives back. Every access
 * to one store's db or byId holds its gate.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// Where a stored quality config applies: equipment group (None = any), target, filter (None for
/// the target-wide record) and whether it is the target-wide record.
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IntegrationQualityConfigKey {
    /// <summary>
    /// cvn and cvp are F# options, where null stands for None; canonical writes None as "∅".
    /// </summary>
    public FSharpOption<string> cvn { get; }
    public string cvo { get; }
    public FSharpOption<string> cvp { get; }
    public bool cvq { get; }

    public IntegrationQualityConfigKey(FSharpOption<string> cvn, string cvo, FSharpOption<string> cvp, bool cvq) {
        this.cvn = cvn; this.cvo = cvo; this.cvp = cvp; this.cvq = cvq;
    }
}

[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IntegrationQualityConfigRecord {
    public string Id { get; set; }
    public string InstallationId { get; set; }
    public string TargetName { get; set; }
    public string FilterName { get; set; }
    public bool IsTargetWide { get; set; }
    public double Fwhm { get; set; }
    public double Hfr { get; set; }
    public double Eccentricity { get; set; }
    public double StarCount { get; set; }
    public double Snr { get; set; }
    public double Background { get; set; }
    public double MinWeight { get; set; }
    public int Iters { get; set; }
    /// <summary>
    /// Being options, these keep None distinct from Some false, so an unset switch is not read as
    /// off.
    /// </summary>
    public FSharpOption<bool> ContributionValidation { get; set; }
    public FSharpOption<bool> BestContiguous { get; set; }
    public DateTime UpdatedAt { get; set; }

    public IntegrationQualityConfigRecord(string Id, string InstallationId, string TargetName, string FilterName, bool IsTargetWide, double Fwhm, double Hfr, double Eccentricity, double StarCount, double Snr, double Background, double MinWeight, int Iters, FSharpOption<bool> ContributionValidation, FSharpOption<bool> BestContiguous, DateTime UpdatedAt) {
        this.Id = Id; this.InstallationId = InstallationId; this.TargetName = TargetName; this.FilterName = FilterName; this.IsTargetWide = IsTargetWide;
        this.Fwhm = Fwhm; this.Hfr = Hfr; this.Eccentricity = Eccentricity; this.StarCount = StarCount; this.Snr = Snr; this.Background = Background;
        this.MinWeight = MinWeight; this.Iters = Iters; this.ContributionValidation = ContributionValidation; this.BestContiguous = BestContiguous; this.UpdatedAt = UpdatedAt;
    }

    /// <summary>
    /// The parameterless constructor and the setters let LiteDB's mapper rebuild the record from a
    /// stored document.
    /// </summary>
    public IntegrationQualityConfigRecord() { }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IntegrationQualityConfigStore {
    public FSharpFunc<IntegrationQualityConfigKey, FSharpOption<IntegrationQualityConfigRecord>> TryGet { get; }
    /// <summary>
    /// Upsert is curried: callers apply the key, then the record, while the saver closures receive
    /// both in one call.
    /// </summary>
    public FSharpFunc<IntegrationQualityConfigKey, FSharpFunc<IntegrationQualityConfigRecord, IntegrationQualityConfigRecord>> Upsert { get; }
    public FSharpFunc<IntegrationQualityConfigKey, bool> Delete { get; }
    public FSharpFunc<Unit, Unit> Dispose { get; }

    public IntegrationQualityConfigStore(FSharpFunc<IntegrationQualityConfigKey, FSharpOption<IntegrationQualityConfigRecord>> tryGet, FSharpFunc<IntegrationQualityConfigKey, FSharpFunc<IntegrationQualityConfigRecord, IntegrationQualityConfigRecord>> upsert, FSharpFunc<IntegrationQualityConfigKey, bool> delete, FSharpFunc<Unit, Unit> dispose) {
        TryGet = tryGet; Upsert = upsert; Delete = delete; Dispose = dispose;
    }
}

[CompilationMapping(SourceConstructFlags.Module)]
public static class IntegrationQualityConfigKeyModule {
    /// "group#target#filter#scope" with "∅" for a missing group or filter, like TargetKeyModule.
    public static string canonical(IntegrationQualityConfigKey k) =>
        (k.cvn is null ? "∅" : k.cvn.Value) + "#" + k.cvo + "#" + (k.cvp is null ? "∅" : k.cvp.Value) + "#" + (k.cvq ? "target" : "filter");
}

public static partial class IntegrationQualityConfigStoreModule {
    /// <summary>
    /// All LiteDB closures of this store share this one named collection of the given database.
    /// </summary>
    internal static ILiteCollection<IntegrationQualityConfigRecord> collection(LiteDatabase db) =>
        db.GetCollection<IntegrationQualityConfigRecord>(CollectionName);

    internal sealed partial class QualityConfigByKeyLookup {
        public override FSharpOption<IntegrationQualityConfigRecord> Invoke(IntegrationQualityConfigKey key) {
            lock (gate) {
                // For example, the key (Some "rig", "M31", None, true) is looked up as
                // "rig#M31#∅#target". A missing document comes back as null and is returned as
                // None.
                var r = collection(db).FindById(IntegrationQualityConfigKeyModule.canonical(key));
                return r is null ? null : FSharpOption<IntegrationQualityConfigRecord>.Some(r);
            }
        }
    }

    internal sealed partial class QualityConfigSaver {
        public override IntegrationQualityConfigRecord Invoke(IntegrationQualityConfigKey key, IntegrationQualityConfigRecord record) {
            // withKey runs before the lock, and its result is both written and returned, so the
            // returned record, not the argument, is what was stored.
            var stored = withKey(key, record);
            // Upsert replaces any document with the same Id, or inserts one when there is none.
            lock (gate) collection(db).Upsert(stored);
            return stored;
        }
    }

    internal sealed partial class QualityConfigDeleter {
        public override bool Invoke(IntegrationQualityConfigKey key) {
            // Deletes by the canonical string and returns false when nothing was stored under it.
            lock (gate) return collection(db).Delete(IntegrationQualityConfigKeyModule.canonical(key));
        }
    }

    internal sealed partial class InMemoryQualityConfigByKeyLookup {
        public override FSharpOption<IntegrationQualityConfigRecord> Invoke(IntegrationQualityConfigKey key) {
            // Uses the same canonical string as the LiteDB backend, so both backends answer a key
            // alike.
            lock (gate) return byId.TryGetValue(IntegrationQualityConfigKeyModule.canonical(key), out var r) ? FSharpOption<IntegrationQualityConfigRecord>.Some(r) : null;
        }
    }

    internal sealed partial class InMemoryQualityConfigSaver {
        public override IntegrationQualityConfigRecord Invoke(IntegrationQualityConfigKey key, IntegrationQualityConfigRecord record) {
            var stored = withKey(key, record);
            // Stored under stored.Id, while lookup and delete use canonical(key). A saved record
            // is therefore found again only when withKey's Id equals that canonical string.
            lock (gate) byId[stored.Id] = stored;
            return stored;
        }
    }

    internal sealed partial class InMemoryQualityConfigDeleter {
        public override bool Invoke(IntegrationQualityConfigKey key) {
            // Dictionary.Remove returns false when the canonical key is absent.
            lock (gate) return byId.Remove(IntegrationQualityConfigKeyModule.canonical(key));
        }
    }
}
