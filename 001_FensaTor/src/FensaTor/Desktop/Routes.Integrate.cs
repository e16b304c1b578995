/*
 * Turns a target and one of its filters into a queued integration job. The recipe is resolved into
 * a request, the target's live lights are narrowed to that filter, and the recipe is stored as
 * last used. Any in-flight job for the same object and filter is cancelled before the new job is
 * added. The shared `stacks.inFlight` list is scanned and extended under one lock. The HTTP
 * handler lists the target's distinct filters, runs one enqueue per filter, and reports the queued
 * job ids. Stack values are forwarded to telemetry as one event each.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class Routes
{
    /// <summary>
    /// The integrate request of one filter of a target: the recipe resolved as the recipe dialog
    /// would (last used, first enabled preset, shipped) and turned into a request.
    /// </summary>
    internal static ApiContracts.LocalIntegrateRequest integrateRequestFor(EquipmentStore equipment, IntegrationQualityConfigStore qualityConfig,
        LastUsedIntegrationRecipeStore lastUsedRecipes, IntegrationPresetStore integrationPresets, TargetKey key, string filter)
    {
        // The group lookup runs only when the key has a source; with no source there is no group,
        // so no group quality settings reach the resolver.
        FSharpOption<StoredEquipmentGroup> group = key.Source != null ? equipment.TryFindGroup.Invoke(key.Source.Value) : null;
        FSharpOption<StoredIntegrationQualitySettings> groupSettings = group != null
            ? FSharpOption<StoredIntegrationQualitySettings>.Some(group.Value.IntegrationQualitySettings) : null;
        // An empty filter and a null filter both become None, so the resolver sees "no filter" for
        // either.
        FSharpOption<string> filterOpt = string.IsNullOrEmpty(filter) ? null : FSharpOption<string>.Some(filter);
        ApiContracts.IntegrationRecipeResolveResponse resolved = StackService.AlignedIntegration.resolveIntegrationRecipe(lastUsedRecipes,
            integrationPresets, qualityConfig, key.Source, key.Name, filterOpt, groupSettings);
        // `key.Source?.Value` and `filterOpt?.Value` pass null for a missing source or filter.
        return StackService.AlignedIntegration.requestOfRecipe(key.Source?.Value, key.Name, filterOpt?.Value, resolved.Recipe);
    }

    /// <summary> The live lights of a target in the catalogue. </summary>
    internal static ArtifactRecord[] targetLights(Catalog catalog, FSharpOption<string> group, string objectName) =>
        catalog.GetAll.Invoke(null).Where(r => r.bxt == null && !r.bwu && Projections.isLight(r)
            && r.bvn != null && string.Equals(r.bvn.Value, objectName)
            && AlignmentRebase.egMatches(group, r.bwv)).ToArray();

    /// <summary> A light's filter, "" when it has none (as the per-filter requests name it). </summary>
    internal static string filterOf(ArtifactRecord r) => r.bvo == null ? "" : r.bvo.Value;

    /// <summary>
    /// Queues the integration of one filter (a job run by StackLightsAlignedRunner) and records the
    /// recipe as last used. A running integration of the same target and filter is cancelled first,
    /// through the in-flight list.
    /// </summary>
    internal static IntegrateEnqueueOutcome enqueueIntegrate(Catalog catalog, TileService tiles, EquipmentStore equipment, StackTypes.StackJobStore stacks,
        FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, TargetStore targets, AlignmentStore alignments,
        IntegrationQualityConfigStore qualityConfig, LastUsedIntegrationRecipeStore lastUsedRecipes, ComputeGovernor governor,
        FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpFunc<StackValues, Unit> stackValuesSink, ApiContracts.LocalIntegrateRequest request)
    {
        // Empty strings become None here; only `filter` is used later, by the same-target
        // predicate.
        FSharpOption<string> group = string.IsNullOrEmpty(request.EquipmentGroupId) ? null : FSharpOption<string>.Some(request.EquipmentGroupId);
        FSharpOption<string> filter = string.IsNullOrEmpty(request.FilterName) ? null : FSharpOption<string>.Some(request.FilterName);
        // `filterOf` gives "" for a light without a filter, and a null `FilterName` is compared as
        // "", so a request with no filter picks exactly the unfiltered lights.
        ArtifactRecord[] lights = targetLights(catalog, group, request.ObjectName).Where(r => filterOf(r) == (request.FilterName ?? "")).ToArray();
        if (lights.Length == 0)
        {
            // Without matching lights nothing is recorded, cancelled or queued.
            return IntegrateEnqueueOutcome.NewNoFrames(request.FilterName);
        }
        // The last-used recipe is stored only once frames are known to exist.
        StackService.AlignedIntegration.recordLastUsed(lastUsedRecipes, request,
            StackService.AlignedIntegration.storedQualityLayers(qualityConfig, request.EquipmentGroupId, request.ObjectName, request.FilterName));
        var cts = new CancellationTokenSource();
        // The entry stores "" for a null filter, and it keeps this job's token so a later request
        // for the same target can cancel it.
        var entry = Tuple.Create(request.ObjectName, request.FilterName ?? "", cts);
        // Scanning for running jobs and adding the new entry happen under one lock, so the two
        // steps are never split.
        lock (u.ac.Desktop.StackTypes.SyncRoot)
        {
            var same = new ObjectFilterPredicate<CancellationTokenSource>(FSharpOption<string>.Some(request.ObjectName), filter);
            foreach (var running in stacks.inFlight.Where(same.Invoke).ToList())
            {
                // This only signals the running job's token; the loop leaves its entry in
                // `inFlight`.
                running.Item3.Cancel();
            }
            stacks.inFlight.Add(entry);
        }
        StackTypes.StackJob job = jobOf(catalog, ListModule.OfSeq(lights.Select(r => r.bux)), null, request.FilterName);
        // The queued job gets the same `cts` that was put in `inFlight`, which is what lets a
        // later call's cancel reach this job.
        stacks.Enqueue.Invoke(new StackTypes.QueuedStackJob(job, new StackLightsAlignedRunner(catalog, tiles, equipment, sessionCalibration,
            rigLogbook, targets, alignments, qualityConfig, governor, flatNightOf, stackValuesSink, request), cts));
        // The job id is `hew` in round-trip "O" text with invariant culture.
        return IntegrateEnqueueOutcome.NewQueued(job.hew.ToString("O", System.Globalization.CultureInfo.InvariantCulture));
    }

    // POST /integrate-target?objectName=…&equipmentGroupId=…: one integration job per filter of the target.
    internal sealed class IntegrateTargetHandler
    {
        public Catalog catalog;
        public Func<TargetKey, IntegrateEnqueueFunction> enqueueFor;

        public IntegrateTargetHandler(Catalog catalog, Func<TargetKey, IntegrateEnqueueFunction> enqueueFor)
        {
            this.catalog = catalog;
            this.enqueueFor = enqueueFor;
        }

        internal Task Invoke(HttpContext ctx)
        {
            FSharpOption<string> objectName = HttpHelpers.qStr(ctx, "objectName");
            if (objectName == null)
            {
                ctx.Response.StatusCode = StatusCodes.Status400BadRequest;
                return Task.CompletedTask;
            }
            var key = new TargetKey(HttpHelpers.qStr(ctx, "equipmentGroupId"), objectName.Value);
            // Filters are distinct and ordinal-sorted, with "" for unfiltered lights. For example,
            // lights filtered Ha, none, OIII and Ha give ["", "Ha", "OIII"].
            string[] filters = targetLights(catalog, key.Source, key.Name).Select(filterOf).Distinct().OrderBy(f => f, StringComparer.Ordinal).ToArray();
            // `enqueueFor(key)` is evaluated once, and its delegate is run for each filter in
            // sorted order.
            IntegrateEnqueueOutcome[] outcomes = filters.Select(enqueueFor(key).Invoke).ToArray();
            int queued = outcomes.Count(EnqueueSucceededPredicate.Instance.Invoke);
            // A target with no lights still answers with queued 0 and empty arrays. The `filters`
            // list includes filters whose outcome was NoFrames.
            return HttpHelpers.writeJson(ctx, new
            {
                queued,
                jobs = outcomes.OfType<IntegrateEnqueueOutcome.Queued>().Select(q => q.JobId).ToArray(),
                filters,
            });
        }
    }
}

public static partial class Routes
{
    /// <summary> The stack-values sink: one telemetry event per finished integration. </summary>
    internal static void trackStackValues(StackValues values) => trackEvent("StackValues", values);
}
