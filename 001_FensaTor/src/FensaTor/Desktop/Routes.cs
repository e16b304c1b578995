/*
 * Exposes a desktop app's HTTP routes through small handler classes and through F# function
 * objects that other route code passes to list, filter and job functions. Each handler's
 * constructor stores the shared stores it needs in public fields, and its Invoke reads the query
 * string. A request without objectName gets 400 and an empty body; otherwise the handler calls a
 * projection or service and writes its result as JSON. The predicates, selectors and runners are
 * F# closures: FSharpFunc subclasses that capture state in fields, with stateless ones shared
 * through a static Instance. StackLightsAlignedRunner and IntegrateEnqueueFunction pass their
 * captured stores and request on to StackService and Routes calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class Routes
    {
        // POST /cancel-activity/{id}: 200 when the activity was cancelled, otherwise the
        // registry's status code with a JSON message.
        internal sealed class ActivityHandler
        {
            /// <summary>
            /// Profile whose cancel function decides the outcome for every id passed to Invoke.
            /// </summary>
            public ActivityRegistry.ActivityProfile activity;

            public ActivityHandler(ActivityRegistry.ActivityProfile activity)
            {
                this.activity = activity;
            }

            internal Task Invoke(HttpContext ctx, string id)
            {
                // cancel returns an F# Result: Ok means cancelled, and Error carries a (status
                // code, message) tuple.
                var _matchValue = activity.cancel.Invoke(id);
                if (_matchValue.IsOk) {
                    // A successful cancel answers 200 with no body.
                    ctx.Response.StatusCode = 200;
                    return global::System.Threading.Tasks.Task.CompletedTask;
                }
                else {
                    var msg = _matchValue.ErrorValue.Item2;
                    var status = _matchValue.ErrorValue.Item1;
                    // The registry picks the HTTP status, so a failed cancel can be a 404, 409 or
                    // any other code it returns.
                    ctx.Response.StatusCode = status;
                    return HttpHelpers.writeJson(ctx, new { message = msg });
                }
            }
        }

        // Resolves the calibration frames for the target's lights; mode defaults to "fill".
        internal sealed class ResolveCalibrationHandler
        {
            public Catalog catalog;
            public TileService tiles;
            public EquipmentStore equipment;
            public FrameCalibrationStore sessionCalibration;
            public RigLogbookStore rigLogbook;
            public AlignmentStore alignments;
            /// <summary>
            /// Maps a string to an optional date; this handler only passes it on to
            /// resolveCalibration.
            /// </summary>
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;

            public ResolveCalibrationHandler(Catalog catalog, TileService tiles, EquipmentStore equipment, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, AlignmentStore alignments, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf)
            {
                this.catalog = catalog;
                this.tiles = tiles;
                this.equipment = equipment;
                this.sessionCalibration = sessionCalibration;
                this.rigLogbook = rigLogbook;
                this.alignments = alignments;
                this.flatNightOf = flatNightOf;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // qStr gives an F# option, and None is null here, so a missing objectName falls
                // through to the 400 below.
                var _matchValue = HttpHelpers.qStr(ctx, "objectName");
                if (_matchValue != null) {
                    string obj = _matchValue.Value;
                    // The equipment group comes from its own query value and may be None, so the
                    // key can name an object with no group.
                    var key = new TargetKey(Routes.qEquipmentGroup(ctx), obj);
                    var modeOpt = HttpHelpers.qStr(ctx, "mode");
                    // Only an absent mode becomes "fill"; any string that is present goes to
                    // ofString unchanged.
                    var mode = Projections.ResolveModeModule.ofString(modeOpt != null ? modeOpt.Value : "fill");
                    // The optional filter narrows the target's lights before calibration is
                    // resolved for them.
                    var lights = Projections.targetScopeLights(catalog, key, HttpHelpers.qStr(ctx, "filter"));
                    // Every store the handler captured is passed through, along with the mode and
                    // the scoped lights.
                    return HttpHelpers.writeJson(ctx, Routes.resolveCalibration(catalog, tiles, equipment, sessionCalibration, rigLogbook, alignments, flatNightOf, mode, lights));
                }
                ctx.Response.StatusCode = 400;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
        }

        // Paged reference candidates for a target; page size defaults to 50.
        internal sealed class CalibrationArtifactsHandler
        {
            public Catalog catalog;
            public EquipmentStore equipment;

            public CalibrationArtifactsHandler(Catalog catalog, EquipmentStore equipment)
            {
                this.catalog = catalog;
                this.equipment = equipment;
            }

            internal Task Invoke(HttpContext ctx)
            {
                var _matchValue = HttpHelpers.qStr(ctx, "objectName");
                if (_matchValue != null) {
                    string obj = _matchValue.Value;
                    var key = new TargetKey(Routes.qEquipmentGroup(ctx), obj);
                    // Page number read by qPage; this handler adds no default or bounds of its
                    // own.
                    int page = HttpHelpers.qPage(ctx);
                    var pageSizeOpt = HttpHelpers.qInt(ctx, "pageSize");
                    // pageSize=20 gives 20, and a missing pageSize gives 50; no upper limit is
                    // applied here.
                    int pageSize = pageSizeOpt != null ? pageSizeOpt.Value : 50;
                    return HttpHelpers.writeJson<CalibrationArtifactsPageDto>(ctx, Projections.targetReferenceCandidates(catalog, equipment, key, page, pageSize));
                }
                ctx.Response.StatusCode = 400;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
        }

        /// <summary>
        /// Holds only a TargetStore and has no Invoke; it exists to carry that store as captured
        /// state.
        /// </summary>
        internal sealed class TargetStoreCapture
        {
            public TargetStore targets;

            public TargetStoreCapture(TargetStore targets)
            {
                this.targets = targets;
            }
        }

        internal sealed class AlignmentConfigHandler
        {
            public AlignmentConfigStore alignmentConfig;

            public AlignmentConfigHandler(AlignmentConfigStore alignmentConfig)
            {
                this.alignmentConfig = alignmentConfig;
            }

            internal Task Invoke(HttpContext ctx)
            {
                var _matchValue = HttpHelpers.qStr(ctx, "objectName");
                if (_matchValue != null) {
                    string obj = _matchValue.Value;
                    // The filter is part of the key, so "M31" with filter Ha and "M31" with no
                    // filter are looked up as different configs.
                    var key = new AlignmentConfigKey(Routes.qEquipmentGroup(ctx), obj, HttpHelpers.qStr(ctx, "filter"));
                    // resolveConfig returns the config for this key, and it is always written as
                    // JSON with the default status.
                    return HttpHelpers.writeJson<AlignmentConfigDto>(ctx, AlignmentEval.resolveConfig(alignmentConfig, key));
                }
                ctx.Response.StatusCode = 400;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
        }

        /// <summary>
        /// Carries just the alignment config store as captured state, with no behaviour of its own.
        /// </summary>
        internal sealed class AlignmentConfigStoreCapture
        {
            public AlignmentConfigStore alignmentConfig;

            public AlignmentConfigStoreCapture(AlignmentConfigStore alignmentConfig)
            {
                this.alignmentConfig = alignmentConfig;
            }
        }

        // Effective integration quality settings: stored config composed with the
        // equipment group's own settings, when the group is known.
        internal sealed class IntegrationQualityHandler
        {
            public EquipmentStore equipment;
            public IntegrationQualityConfigStore qualityConfig;

            public IntegrationQualityHandler(EquipmentStore equipment, IntegrationQualityConfigStore qualityConfig)
            {
                this.equipment = equipment;
                this.qualityConfig = qualityConfig;
            }

            internal Task Invoke(HttpContext ctx)
            {
                var _matchValue = HttpHelpers.qStr(ctx, "objectName");
                if (_matchValue != null) {
                    string obj = _matchValue.Value;
                    // Read once here and passed both to the group lookup and to
                    // resolveQualityConfig.
                    var groupId = Routes.qEquipmentGroup(ctx);
                    // The group is looked up only when the query names one; an id the store
                    // doesn't know also yields None.
                    FSharpOption<StoredEquipmentGroup> group = groupId != null ? equipment.TryFindGroup.Invoke(groupId.Value) : null;
                    // Only the found group's IntegrationQualitySettings go forward, wrapped in
                    // Some; the rest of the group record is dropped.
                    FSharpOption<StoredIntegrationQualitySettings> groupSettings = group != null ? FSharpOption<StoredIntegrationQualitySettings>.Some(group.Value.IntegrationQualitySettings) : null;
                    // groupId is passed even when the lookup failed, so the resolver still sees
                    // the requested id while groupSettings is None.
                    return HttpHelpers.writeJson<IntegrationQualityConfigDto>(ctx, StackService.AlignedIntegration.resolveQualityConfig(qualityConfig, groupId, obj, HttpHelpers.qStr(ctx, "filter"), groupSettings));
                }
                ctx.Response.StatusCode = 400;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
        }

        /// <summary>
        /// Captures the same four stores as IntegrationRecipeResolveHandler, with no behaviour of
        /// its own.
        /// </summary>
        internal sealed class IntegrationQualityCapture
        {
            public EquipmentStore equipment;
            public IntegrationQualityConfigStore qualityConfig;
            public LastUsedIntegrationRecipeStore lastUsedRecipes;
            public IntegrationPresetStore integrationPresets;

            public IntegrationQualityCapture(EquipmentStore equipment, IntegrationQualityConfigStore qualityConfig, LastUsedIntegrationRecipeStore lastUsedRecipes, IntegrationPresetStore integrationPresets)
            {
                this.equipment = equipment;
                this.qualityConfig = qualityConfig;
                this.lastUsedRecipes = lastUsedRecipes;
                this.integrationPresets = integrationPresets;
            }
        }

        // Resolves the effective integration recipe for a target/filter.
        internal sealed class IntegrationRecipeResolveHandler
        {
            public EquipmentStore equipment;
            public IntegrationQualityConfigStore qualityConfig;
            public LastUsedIntegrationRecipeStore lastUsedRecipes;
            public IntegrationPresetStore integrationPresets;

            public IntegrationRecipeResolveHandler(EquipmentStore equipment, IntegrationQualityConfigStore qualityConfig, LastUsedIntegrationRecipeStore lastUsedRecipes, IntegrationPresetStore integrationPresets)
            {
                this.equipment = equipment;
                this.qualityConfig = qualityConfig;
                this.lastUsedRecipes = lastUsedRecipes;
                this.integrationPresets = integrationPresets;
            }

            internal Task Invoke(HttpContext ctx)
            {
                var _matchValue = HttpHelpers.qStr(ctx, "objectName");
                if (_matchValue != null) {
                    string obj = _matchValue.Value;
                    var groupId = Routes.qEquipmentGroup(ctx);
                    // Same group lookup as the quality handler: None when no group was requested
                    // or the id is unknown.
                    FSharpOption<StoredEquipmentGroup> group = groupId != null ? equipment.TryFindGroup.Invoke(groupId.Value) : null;
                    FSharpOption<StoredIntegrationQualitySettings> groupSettings = group != null ? FSharpOption<StoredIntegrationQualitySettings>.Some(group.Value.IntegrationQualitySettings) : null;
                    // The recipe is resolved from the last-used recipes, the presets and the
                    // quality config, together with the group, object, optional filter and group
                    // settings.
                    var result = StackService.AlignedIntegration.resolveIntegrationRecipe(lastUsedRecipes, integrationPresets, qualityConfig, groupId, obj, HttpHelpers.qStr(ctx, "filter"), groupSettings);
                    return HttpHelpers.writeJson<ApiContracts.IntegrationRecipeResolveResponse>(ctx, result);
                }
                ctx.Response.StatusCode = 400;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
        }

        /// <summary>
        /// Plain class, not an FSharpFunc; its Invoke matches one tuple entry against a single
        /// CancellationTokenSource.
        /// </summary>
        internal sealed class CancellationSourcePredicate
        {
            public CancellationTokenSource cts;

            public CancellationSourcePredicate(CancellationTokenSource cts)
            {
                this.cts = cts;
            }

            internal bool Invoke(Tuple<string, string, CancellationTokenSource> tupledArg)
            {
                // Compares by reference, so only the exact source instance given to the
                // constructor matches, never another source.
                return ReferenceEquals(tupledArg.Item3, cts);
            }
        }

        // Matches (objectName, filter, _) entries; no object name matches everything.
        internal sealed class ObjectFilterPredicate<TValue> : FSharpFunc<Tuple<string, string, TValue>, bool>
        {
            /// <summary>
            /// None disables filtering entirely, whatever filter holds.
            /// </summary>
            public FSharpOption<string> objectName;
            public FSharpOption<string> filter;

            internal ObjectFilterPredicate(FSharpOption<string> objectName, FSharpOption<string> filter)
            {
                this.objectName = objectName;
                this.filter = filter;
            }

            /// <summary>
            /// With objectName Some "M31" and filter None, ("M31","",x) matches but ("M31","Ha",x)
            /// and ("m31","",x) do not, because string.Equals is ordinal and case-sensitive.
            /// </summary>
            public override bool Invoke(Tuple<string, string, TValue> tupledArg)
            {
                if (objectName != null) {
                    var _name = objectName.Value;
                    if (string.Equals(tupledArg.Item1, _name)) {
                        // A missing filter is treated as "", so a stored null filter does not
                        // match it.
                        return string.Equals(tupledArg.Item2, Operators.DefaultArg(filter, ""));
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return true;
                }
            }
        }

        /// <summary>
        /// Projects each aligned source to its Record.buy string.
        /// </summary>
        internal sealed class AlignedSourceNameSelector : FSharpFunc<StackService.AlignedSource, string>
        {
            internal AlignedSourceNameSelector()
            {
            }

            public override string Invoke(StackService.AlignedSource s)
            {
                return s.Record.buy;
            }

            /// <summary>
            /// The selector holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly AlignedSourceNameSelector Instance = new AlignedSourceNameSelector();
        }

        /// <summary>
        /// Derives from the optimized two-argument closure so F# callers can pass job and token in
        /// a single call; the request is fixed when the runner is built.
        /// </summary>
        internal sealed class StackLightsAlignedRunner : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<StackTypes.StackJob, CancellationToken, Task<Unit>>
        {
            public Catalog catalog;
            public TileService tiles;
            public EquipmentStore equipment;
            public FrameCalibrationStore sessionCalibration;
            public RigLogbookStore rigLogbook;
            public TargetStore targets;
            public AlignmentStore alignments;
            public IntegrationQualityConfigStore qualityConfig;
            public ComputeGovernor governor;
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            public FSharpFunc<StackValues, Unit> stackValuesSink;
            public ApiContracts.LocalIntegrateRequest request;

            internal StackLightsAlignedRunner(Catalog catalog, TileService tiles, EquipmentStore equipment, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, TargetStore targets, AlignmentStore alignments, IntegrationQualityConfigStore qualityConfig, ComputeGovernor governor, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpFunc<StackValues, Unit> stackValuesSink, ApiContracts.LocalIntegrateRequest request)
            {
                this.catalog = catalog;
                this.tiles = tiles;
                this.equipment = equipment;
                this.sessionCalibration = sessionCalibration;
                this.rigLogbook = rigLogbook;
                this.targets = targets;
                this.alignments = alignments;
                this.qualityConfig = qualityConfig;
                this.governor = governor;
                this.flatNightOf = flatNightOf;
                this.stackValuesSink = stackValuesSink;
                this.request = request;
            }

            public override Task<Unit> Invoke(StackTypes.StackJob j, CancellationToken ct)
            {
                // The argument order differs from the field order: flatNightOf comes before
                // targets, and stackValuesSink comes just before the request.
                return StackService.stackLightsAligned(catalog, tiles, equipment, sessionCalibration, rigLogbook, flatNightOf, targets, alignments, qualityConfig, governor, stackValuesSink, request, j, ct);
            }
        }

        /// <summary>
        /// Finds alignment runs that are still active for this object and equipment group.
        /// </summary>
        internal sealed class AlignmentRunMatchPredicate : FSharpFunc<AlignmentRunInfo, bool>
        {
            public FSharpOption<string> equipmentGroupId;
            public string objectName;

            internal AlignmentRunMatchPredicate(FSharpOption<string> equipmentGroupId, string objectName)
            {
                this.equipmentGroupId = equipmentGroupId;
                this.objectName = objectName;
            }

            public override bool Invoke(AlignmentRunInfo r)
            {
                // Inactive runs and runs whose object name differs exactly (ordinal) are rejected
                // before egMatches is ever called.
                if (r.isActive && string.Equals(r.objectName, objectName)) {
                    // egMatches decides how a requested group id, possibly None, compares with the
                    // run's group id.
                    return AlignmentRebase.egMatches(equipmentGroupId, r.equipmentGroupId);
                }
                return false;
            }
        }

        /// <summary>
        /// True when the artifact's reference id, read by readEfRefId, is anything other than Some
        /// newReferenceId.
        /// </summary>
        internal sealed class ArtifactReferenceMismatchPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            public string newReferenceId;

            internal ArtifactReferenceMismatchPredicate(string newReferenceId)
            {
                this.newReferenceId = newReferenceId;
            }

            public override bool Invoke(ArtifactRecord m)
            {
                // F# options compare structurally, so an artifact with no reference id (None) also
                // counts as a mismatch.
                return !Equals(Projections.readEfRefId(m), FSharpOption<string>.Some(newReferenceId));
            }
        }

        /// <summary>
        /// Projects each artifact record to its bux string.
        /// </summary>
        internal sealed class ArtifactBuxSelector : FSharpFunc<ArtifactRecord, string>
        {
            internal ArtifactBuxSelector()
            {
            }

            public override string Invoke(ArtifactRecord m)
            {
                return m.bux;
            }

            internal static readonly ArtifactBuxSelector Instance = new ArtifactBuxSelector();
        }

        /// <summary>
        /// True only for the union's first case (Tag 0); every other outcome case returns false.
        /// </summary>
        internal sealed class EnqueueSucceededPredicate : FSharpFunc<Routes.IntegrateEnqueueOutcome, bool>
        {
            internal EnqueueSucceededPredicate()
            {
            }

            public override bool Invoke(Routes.IntegrateEnqueueOutcome outcome)
            {
                // Tag order follows the case order in IntegrateEnqueueOutcome, so reordering its
                // cases changes this predicate.
                return outcome.Tag == 0;
            }

            internal static readonly EnqueueSucceededPredicate Instance = new EnqueueSucceededPredicate();
        }

        // Builds the integrate request for one filter of the target and queues it.
        internal sealed class IntegrateEnqueueFunction : FSharpFunc<string, Routes.IntegrateEnqueueOutcome>
        {
            /// <summary>
            /// The fields capture every store both the request builder and the enqueue call need;
            /// key fixes the target for every filter this function is applied to.
            /// </summary>
            public Catalog catalog;
            public TileService tiles;
            public EquipmentStore equipment;
            public StackTypes.StackJobStore stacks;
            public FrameCalibrationStore sessionCalibration;
            public RigLogbookStore rigLogbook;
            public TargetStore targets;
            public AlignmentStore alignments;
            public IntegrationQualityConfigStore qualityConfig;
            public LastUsedIntegrationRecipeStore lastUsedRecipes;
            public IntegrationPresetStore integrationPresets;
            public ComputeGovernor governor;
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            public FSharpFunc<StackValues, Unit> stackValuesSink;
            public TargetKey key;

            internal IntegrateEnqueueFunction(Catalog catalog, TileService tiles, EquipmentStore equipment, StackTypes.StackJobStore stacks, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, TargetStore targets, AlignmentStore alignments, IntegrationQualityConfigStore qualityConfig, LastUsedIntegrationRecipeStore lastUsedRecipes, IntegrationPresetStore integrationPresets, ComputeGovernor governor, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpFunc<StackValues, Unit> stackValuesSink, TargetKey key)
            {
                this.catalog = catalog;
                this.tiles = tiles;
                this.equipment = equipment;
                this.stacks = stacks;
                this.sessionCalibration = sessionCalibration;
                this.rigLogbook = rigLogbook;
                this.targets = targets;
                this.alignments = alignments;
                this.qualityConfig = qualityConfig;
                this.lastUsedRecipes = lastUsedRecipes;
                this.integrationPresets = integrationPresets;
                this.governor = governor;
                this.flatNightOf = flatNightOf;
                this.stackValuesSink = stackValuesSink;
                this.key = key;
            }

            /// <summary>
            /// f is one filter value; mapping this function over a list of filters builds and
            /// queues one request per filter.
            /// </summary>
            public override Routes.IntegrateEnqueueOutcome Invoke(string f)
            {
                // The request is built first from the group, quality config, last-used recipes and
                // presets for this key and filter.
                var request = Routes.integrateRequestFor(equipment, qualityConfig, lastUsedRecipes, integrationPresets, key, f);
                // integrationPresets is used only to build the request, while lastUsedRecipes also
                // goes to enqueueIntegrate.
                return Routes.enqueueIntegrate(catalog, tiles, equipment, stacks, sessionCalibration, rigLogbook, targets, alignments, qualityConfig, lastUsedRecipes, governor, flatNightOf, stackValuesSink, request);
            }
        }

        /// <summary>
        /// Projects each artifact's optional bxf value to a string.
        /// </summary>
        internal sealed class ArtifactOptionalStringSelector : FSharpFunc<ArtifactRecord, string>
        {
            internal ArtifactOptionalStringSelector()
            {
            }

            public override string Invoke(ArtifactRecord m)
            {
                var value = m.bxf;
                // None becomes null, so callers of this selector must allow null strings.
                return value != null ? value.Value : null;
            }

            internal static readonly ArtifactOptionalStringSelector Instance = new ArtifactOptionalStringSelector();
        }

        /// <summary>
        /// Projects each alignment record to its sequence number.
        /// </summary>
        internal sealed class AlignmentRecordCyhSelector : FSharpFunc<AlignmentRecord, int>
        {
            internal AlignmentRecordCyhSelector()
            {
            }

            public override int Invoke(AlignmentRecord a)
            {
                return a.sequence;
            }

            /// <summary>
            /// Stateless, so a single shared instance is reused.
            /// </summary>
            internal static readonly AlignmentRecordCyhSelector Instance = new AlignmentRecordCyhSelector();
        }
    }
}
