/*
 * Adapts the application's stores, compute governor, catalog and update manager into small
 * delegates and lifted lambdas for the rest of the program. Telemetry calls pass straight through
 * to Routes. Digest writes swallow their own exceptions. A catalog slot is held from a blocking
 * acquire until its returned handle is disposed. The update path sends progress messages to the
 * bridge, then records, flushes and applies.
 */
using System;
using System.Threading;
using FensaTor.PreProcessing;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Velopack;

namespace FensaTor.Desktop
{
  public static partial class Program
  {
    // ── Logging ──────────────────────────────────────────────────────────
    internal static void ConfigureLogging(ILoggingBuilder builder)
    {
      // Only Warning and higher levels are emitted; Information, Debug and Trace are dropped.
      builder.SetMinimumLevel(LogLevel.Warning);
    }

    // ── Telemetry sinks ──────────────────────────────────────────────────
    internal static void TrackCatalogDelta(CatalogDeltaDiagnostic d) => Routes.trackCatalogDelta(d);

    /// <summary>
    /// Each Track method hands its argument unchanged to the matching Routes function and adds no
    /// logic of its own.
    /// </summary>
    internal static void TrackClassificationError(ClassificationErrorDiagnostic d) => Routes.trackClassificationError(d);

    internal static void TrackScanRun(ScanRunTelemetry d) => Routes.trackScanRun(d);

    internal static void TrackDetection(DetectionEvent ev) => Routes.trackDetection(ev);

    internal static void TrackEviction(EvictionEvent ev) => Routes.trackEviction(ev);

    internal static void TrackStackTile(StackTileEvent ev) => Routes.trackStackTile(ev);

    internal static void TrackBuildEvent(BuildEvent ev) => Routes.trackBuildEvent(ev);

    // ── Scan digests ─────────────────────────────────────────────────────
    // Failures while persisting digests must never break a scan.
    internal static Action<ScanDigest> RecordScanDigest(ScanDigestStore scanDigests) =>
      d =>
      {
        // The catch is empty, so a failed Record leaves no log or retry, and the caller returns
        // normally.
        try
        {
          scanDigests.Record(d);
        }
        catch (Exception)
        {
        }
      };

    internal static Action<string, int> PruneScanDigests(ScanDigestStore scanDigests) =>
      (root, n) =>
      {
        // root and n are passed to Prune unchanged, and any exception is discarded just as in
        // RecordScanDigest.
        try
        {
          scanDigests.Prune(root, n);
        }
        catch (Exception)
        {
        }
      };

    // ── Compute governor ─────────────────────────────────────────────────
    // Blocks until a catalog slot is granted; disposing the result releases it.
    internal static Func<CancellationToken, IDisposable> AcquireCatalogSlot(ComputeGovernor governor) =>
      ct =>
      {
        // Wait(ct) blocks the calling thread. If ct is cancelled before the grant, Wait throws and
        // no CatalogSlot is created, so there is nothing to release.
        governor.Acquire(ComputeClass.Catalog, 0L, ct).Wait(ct);
        return new CatalogSlot { Governor = governor };
      };

    private sealed class CatalogSlot : IDisposable
    {
      public ComputeGovernor Governor;

      void IDisposable.Dispose()
      {
        // Uses the same ComputeClass and 0L amount as the Acquire call, so each disposal releases
        // exactly what the acquire took.
        Governor.Release(ComputeClass.Catalog, 0L);
      }
    }

    /// <summary>
    /// Each call builds a new F# list from the governor's current array, so callers get a snapshot
    /// taken at call time.
    /// </summary>
    internal static Func<FSharpList<AlignmentRunInfo>> ListAlignmentRuns(ComputeGovernor governor) =>
      () => ListModule.OfArray(governor.AlignmentRuns);

    internal static Func<FSharpList<FlatScanRunInfo>> ListFlatScanRuns(ComputeGovernor governor) =>
      () => ListModule.OfArray(governor.FlatScanRuns);

    // ── Stacks, catalog and equipment ────────────────────────────────────
    internal static Func<FSharpList<StackTypes.StackJob>> ListStackJobs(StackTypes.StackJobStore stacks) =>
      () => stacks.hfd.Invoke(null);

    // Prefers the job's own artifact path, then falls back to its first input.
    internal static Func<StackTypes.StackJob, FSharpOption<ArtifactRecord>> FindJobArtifact(Catalog catalog) =>
      job =>
      {
        // A null job.hej skips the lookup entirely. F# None is null at runtime, so the check below
        // tests for None.
        FSharpOption<ArtifactRecord> byPath =
          job.hej == null ? null : catalog.GetById.Invoke(job.hej);
        if (byPath != null)
          return byPath;
        FSharpList<string> inputs = job.heu;
        // With an empty input list the result is None rather than an exception from Head.
        return inputs.IsEmpty ? null : catalog.GetById.Invoke(inputs.Head);
      };

    internal static Func<string, string> EquipmentCategory(EquipmentStore equipment) =>
      gid =>
      {
        FSharpOption<StoredEquipmentGroup> group = equipment.TryFindGroup.Invoke(gid);
        // Returns a null string, not an option, when gid matches no group.
        return group == null ? null : group.Value.Name;
      };

    // Local additions and updates to the catalog count as user activity.
    internal static Action<CatalogDelta, DeltaOrigin> OnCatalogDelta(ActivityRegistry.ActivityProfile activity) =>
      (delta, origin) =>
      {
        // Remote deltas and local removals leave activity untouched. A local Added delta marks it.
        if (origin.IsLocal && (delta.IsAdded || delta.IsUpdated))
          activity.MarkCatalogChanged(null);
      };

    // ── Updates ──────────────────────────────────────────────────────────
    internal static Action RunPendingApply(FSharpRef<FSharpOption<FSharpFunc<Unit, Unit>>> pendingApply) =>
      () =>
      {
        // The ref is read each time the action runs, so an apply stored after this delegate was
        // built is still picked up.
        FSharpOption<FSharpFunc<Unit, Unit>> apply = pendingApply.Value;
        if (apply != null)
          apply.Value.Invoke(null);
      };

    internal static Action<int> ReportDownloadProgress(WebMessageBridge.Bridge bridge) =>
      pct => bridge.SendRaw($"{{\"type\":\"updateStatus\",\"state\":\"downloading\",\"percent\":{pct}}}");

    internal static Action ApplyUpdate(string appVersion, UpdateManager mgr, UpdateInfo update, string target) =>
      () =>
      {
        Routes.trackUpdateEvent("applying", appVersion, target, "");
        // Flushing comes first because ApplyUpdatesAndRestart ends the running process, and unsent
        // telemetry would otherwise be lost.
        Routes.flushTelemetry();
        mgr.ApplyUpdatesAndRestart(update, null);
      };
  }
}
