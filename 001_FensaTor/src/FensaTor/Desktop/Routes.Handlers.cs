/*
 * Serves HTTP endpoints for stack jobs, targets, target frames, tile invalidation, tile and
 * compute counters, and the activity registry. Each handler class receives the stores and services
 * it needs through its constructor. Its Invoke(HttpContext) reads query arguments through
 * HttpHelpers, calls a projection or service, and then either writes JSON or sets a bare status
 * code. The stack list path has the most steps: StackListHandler validates its query arguments and
 * builds a JobFilter predicate. It filters the store's jobs, cuts a cursor page, and turns each
 * job into a DTO through StackListItemMapper, which resolves artifact ids in the Catalog.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class Routes
{
    internal sealed partial class JobFilter : global::Microsoft.FSharp.Core.FSharpFunc<StackTypes.StackJob, bool>
    {
        /// <summary>
        /// Predicate that StackListHandler applies to each job. A criterion whose option is null
        /// passes. A job is kept only when every criterion passes and, for a completed job, its
        /// output artifact still resolves. The criteria are independent, so the order in which they
        /// are checked does not change the result.
        /// </summary>
        public override bool Invoke(StackTypes.StackJob job)
        {
            bool beforeOk;
            // The before bound is exclusive, so a job whose hew equals the cursor fails and is not
            // repeated on the next page.
            if (before != null)
            {
                FSharpOption<DateTime> beforeValue = before;
                beforeOk = DateTime.Compare(job.hew, beforeValue.Value) < 0;
            }
            else
            {
                beforeOk = true;
            }
            bool statusOk;
            // The wire tag and the requested status are compared with ordinal, case-sensitive
            // equality. StackListHandler only supplies values from its fixed status list.
            if (fStatus != null)
            {
                string wanted = fStatus.Value;
                statusOk = string.Equals(StackTypes.StackJobStatusModule.wireTag(job.hec), wanted);
            }
            else
            {
                statusOk = true;
            }
            bool eqGroupOk;
            if (fEqGroup != null)
            {
                string wanted = fEqGroup.Value;
                string group = job.hen;
                // A job with a null hen never matches a requested group, but it passes when no
                // group is requested.
                if (group == null)
                {
                    eqGroupOk = false;
                }
                else
                {
                    eqGroupOk = string.Equals(job.hen, wanted);
                }
            }
            else
            {
                eqGroupOk = true;
            }
            bool fromOk;
            // The from bound is inclusive (hew >= from) and the to bound below is exclusive (hew <
            // to), so together they form a half-open range.
            if (fFrom != null)
            {
                DateTime from = fFrom.Value;
                DateTime submitted = job.hew;
                fromOk = DateTime.Compare(submitted, from) >= 0;
            }
            else
            {
                fromOk = true;
            }
            bool toOk;
            // fTo already carries the extra day that StackListHandler adds to submittedTo.
            if (fTo != null)
            {
                toOk = DateTime.Compare(job.hew, fTo.Value) < 0;
            }
            else
            {
                toOk = true;
            }
            bool sessionOk;
            if (fSession != null)
            {
                DateTime session = fSession.Value;
                // Only the date part of hem is compared, while the requested value is compared as
                // given, so a match needs that value to fall at midnight. Whenever a session date
                // is requested, a job without hem fails.
                if (job.hem.HasValue)
                {
                    DateTime sessionOfJob = job.hem.Value;
                    sessionOk = DateTime.Equals(sessionOfJob.Date, session);
                }
                else
                {
                    sessionOk = false;
                }
            }
            else
            {
                sessionOk = true;
            }
            bool filterOk;
            if (fFilter != null)
            {
                string wanted = fFilter.Value;
                // The filter text match is left entirely to Routes.checkFilter, which gets the
                // job's het value.
                filterOk = Routes.checkFilter(job.het, wanted);
            }
            else
            {
                filterOk = true;
            }
            bool configOk;
            // needConfig is true only when subtype, instrument or objectName was supplied, so
            // matchConfig runs only in those cases.
            if (needConfig)
            {
                configOk = Routes.matchConfig(catalog, fSubtype, fInstrument, fObjectName, job, null);
            }
            else
            {
                configOk = true;
            }
            bool outputOk;
            // A job tagged Complete with a non-null hej is dropped if the catalog no longer
            // returns a record for hej. Jobs in any other state, or with a null hej, always pass
            // this check.
            if (string.Equals(StackTypes.StackJobStatusModule.wireTag(job.hec), "Complete") && job.hej != null)
            {
                outputOk = catalog.GetById.Invoke(job.hej) != null;
            }
            else
            {
                outputOk = true;
            }
            // Once every other criterion passes, the result is simply outputOk.
            if (beforeOk && statusOk && eqGroupOk && fromOk && toOk && sessionOk && filterOk && configOk)
                return outputOk;
            return false;
        }
    }

    /// <summary>
    /// Turns one StackJob into a list DTO by looking up its output, preview and reference artifacts
    /// in the catalog it was built with.
    /// </summary>
    [Serializable]
    internal sealed class StackListItemMapper : global::Microsoft.FSharp.Core.FSharpFunc<StackTypes.StackJob, ApiContracts.StackListItemDto>
    {
        public Catalog catalog;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StackListItemMapper(Catalog catalog)
        {
            this.catalog = catalog;
        }

        public override ApiContracts.StackListItemDto Invoke(StackTypes.StackJob job)
        {
            FSharpOption<ArtifactRecord> output;
            string outputId = job.hej;
            // output is None both when hej is null and when the catalog has no record for it.
            if (outputId == null)
            {
                output = null;
            }
            else
            {
                output = catalog.GetById.Invoke(job.hej);
            }
            FSharpOption<ArtifactRecord> preview;
            // Preview falls back in order: the output artifact, then the catalog record of the
            // first id in heu, then none. Example: a job with null hej and two ids in heu gets the
            // record of the first id, or none if the catalog lacks it.
            if (output != null)
            {
                preview = output;
            }
            else
            {
                FSharpList<string> inputs = job.heu;
                // An F# list has a non-null TailOrNull only when it is non-empty, so HeadOrDefault
                // here is the real first element.
                if (inputs.TailOrNull != null)
                {
                    preview = catalog.GetById.Invoke(inputs.HeadOrDefault);
                }
                else
                {
                    preview = null;
                }
            }
            string referenceId = job.heo;
            string referenceName;
            if (referenceId == null)
            {
                referenceName = null;
            }
            else
            {
                FSharpOption<string> fileName;
                // referenceName is the file-name part of the reference record's buy path. It is
                // null both when heo is null and when the catalog has no record for heo.
                FSharpOption<ArtifactRecord> reference = catalog.GetById.Invoke(job.heo);
                if (reference != null)
                {
                    ArtifactRecord record = reference.Value;
                    fileName = FSharpOption<string>.Some(System.IO.Path.GetFileName(record.buy));
                }
                else
                {
                    fileName = null;
                }
                if (fileName != null)
                {
                    referenceName = fileName.Value;
                }
                else
                {
                    referenceName = null;
                }
            }
            // Null options tell toStackListItem that output or preview is absent.
            return ApiContracts.toStackListItem(job, output, preview, referenceName);
        }
    }

    /// <summary>
    /// Handles the stack list request. Every call rebuilds the filter from the query string and
    /// reads the store again, so no state is kept between requests.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class StackListHandler
    {
        public Catalog catalog;

        public StackTypes.StackJobStore stacks;

        public StackListHandler(Catalog catalog, StackTypes.StackJobStore stacks)
        {
            this.catalog = catalog;
            this.stacks = stacks;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            // limit defaults to 20 and is clamped to the range 1 to 100. Examples: 0 or -5 become
            // 1, 250 becomes 100, and an absent value gives 20.
            FSharpOption<int> limitArg = HttpHelpers.qInt(ctx, "limit");
            int requested;
            if (limitArg != null)
            {
                requested = limitArg.Value;
            }
            else
            {
                requested = 20;
            }
            int atLeastOne;
            if (1 < requested)
            {
                atLeastOne = requested;
            }
            else
            {
                atLeastOne = 1;
            }
            int limit;
            if (100 < atLeastOne)
            {
                limit = 100;
            }
            else
            {
                limit = atLeastOne;
            }
            FSharpOption<DateTime> before;
            // before is parsed with the invariant culture and round-trip kind, which matches the
            // "O" format that nextCursor is written in below. A value that fails to parse is
            // ignored rather than rejected, so the list starts from the top.
            FSharpOption<string> beforeArg = HttpHelpers.qStr(ctx, "before");
            if (beforeArg != null)
            {
                string beforeText = beforeArg.Value;
                DateTime parsed;
                if (DateTime.TryParse(beforeText, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out parsed))
                {
                    before = FSharpOption<DateTime>.Some(parsed);
                }
                else
                {
                    before = null;
                }
            }
            else
            {
                before = null;
            }
            FSharpOption<string> subtype;
            // subtype is kept only if it is exactly Bias, Dark, Flat or Light, case-sensitive. Any
            // other value is dropped, so no subtype filter applies and it does not count toward
            // needConfig.
            FSharpOption<string> subtypeArg = HttpHelpers.qStr(ctx, "subtype");
            if (subtypeArg != null)
            {
                string harn = subtypeArg.Value;
                FSharpList<string> harns = Microsoft.FSharp.Collections.FSharpList<string>.Cons("Bias", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Dark", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Flat", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Light", Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
                if (ListModule.Contains<string>(harn, harns))
                    subtype = (FSharpOption<string>.Some(harn));
                else
                    subtype = null;
            }
            else
            {
                subtype = null;
            }
            FSharpOption<string> status;
            // status is kept only if it is one of the eight listed names. An unknown status is
            // ignored, which means all statuses are listed rather than none.
            FSharpOption<string> statusArg = HttpHelpers.qStr(ctx, "status");
            if (statusArg != null)
            {
                string harn = statusArg.Value;
                FSharpList<string> harns = Microsoft.FSharp.Collections.FSharpList<string>.Cons("WarmingPending", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Pending", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Coordinating", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Integrating", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Finalizing", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Complete", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Error", Microsoft.FSharp.Collections.FSharpList<string>.Cons("Cancelled", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))));
                if (ListModule.Contains<string>(harn, harns))
                    status = (FSharpOption<string>.Some(harn));
                else
                    status = null;
            }
            else
            {
                status = null;
            }
            // The group, date, filter, instrument and object name arguments go into the filter
            // without any checking against a list.
            FSharpOption<string> eqGroup = HttpHelpers.qStr(ctx, "equipmentGroupId");
            FSharpOption<DateTime> from = HttpHelpers.qDate(ctx, "submittedFrom");
            FSharpOption<DateTime> to;
            FSharpOption<DateTime> toArg = HttpHelpers.qDate(ctx, "submittedTo");
            // One day is added so that the exclusive hew < to check in JobFilter covers the named
            // day. Example: a submittedTo at midnight starting day D becomes midnight starting
            // D+1, so every job during D passes.
            if (toArg != null)
            {
                DateTime toDate = toArg.Value;
                to = FSharpOption<DateTime>.Some(toDate.AddDays(1.0));
            }
            else
            {
                to = null;
            }
            FSharpOption<DateTime> session = HttpHelpers.qDate(ctx, "sessionDate");
            FSharpOption<string> filter = HttpHelpers.qStr(ctx, "filter");
            FSharpOption<string> instrument = HttpHelpers.qStr(ctx, "instrument");
            FSharpOption<string> objectName = HttpHelpers.qStr(ctx, "objectName");
            // This flag lets JobFilter skip matchConfig when no configuration argument is present.
            bool needConfig = subtype != null || instrument != null || objectName != null;
            FSharpFunc<StackTypes.StackJob, bool> filters = new Routes.JobFilter(catalog, before, subtype, status, eqGroup, from, to, session, filter, instrument, objectName, needConfig);
            // Paging follows the order of the list returned by stacks.hfd. On the next request,
            // the before bound keeps only jobs whose hew is strictly earlier than that of this
            // page's last job.
            FSharpList<StackTypes.StackJob> filtered = ListModule.Filter<StackTypes.StackJob>(filters, stacks.hfd.Invoke(null));
            // Taking one job beyond limit shows whether another page exists without counting every
            // match. Example: with limit 20 and 35 matches, fetched holds 21, hasMore is true and
            // page keeps 20. With exactly 20 matches, fetched holds 20 and nextCursor stays null.
            // Truncate does not fail on shorter lists.
            FSharpList<StackTypes.StackJob> fetched = ListModule.Truncate<StackTypes.StackJob>(limit + 1, filtered);
            bool hasMore = fetched.Length > limit;
            FSharpList<StackTypes.StackJob> page = ListModule.Truncate<StackTypes.StackJob>(limit, fetched);
            string nextCursor;
            if (hasMore)
            {
                // The cursor is the last page item's hew in round-trip "O" form, so the before
                // parsing above restores the same value and kind.
                nextCursor = ListModule.Last<StackTypes.StackJob>(page).hew.ToString("O", (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                nextCursor = null;
            }
            // Only jobs on the page are mapped, so at most 100 jobs per request cause catalog
            // lookups for the DTO.
            ApiContracts.StackListItemDto[] items = ListModule.ToArray<ApiContracts.StackListItemDto>(ListModule.Map<StackTypes.StackJob, ApiContracts.StackListItemDto>(new Routes.StackListItemMapper(catalog), page));
            ApiContracts.StackListResponse response = new ApiContracts.StackListResponse(items, nextCursor);
            return HttpHelpers.writeJson<ApiContracts.StackListResponse>(ctx, response);
        }
    }

    /// <summary>
    /// Captures the services and the request so that stack calibration can later be started with
    /// only a job and a cancellation token. Invoke forwards everything to
    /// StackService.stackCalibration and returns its task unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StackCalibrationRunner : OptimizedClosures.FSharpFunc<StackTypes.StackJob, global::System.Threading.CancellationToken, global::System.Threading.Tasks.Task<Unit>>
    {
        public Catalog catalog;

        public TileService tiles;

        public EquipmentStore equipment;

        public ComputeGovernor governor;

        public ApiContracts.LocalStackRequest request;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StackCalibrationRunner(Catalog catalog, TileService tiles, EquipmentStore equipment, ComputeGovernor governor, ApiContracts.LocalStackRequest request)
        {
            this.catalog = catalog;
            this.tiles = tiles;
            this.equipment = equipment;
            this.governor = governor;
            this.request = request;
        }

        public override global::System.Threading.Tasks.Task<Unit> Invoke(StackTypes.StackJob j, global::System.Threading.CancellationToken ct)
        {
            return StackService.stackCalibration(catalog, tiles, equipment, governor, request, j, ct);
        }
    }

    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed partial class StackRunContext
    {
        /// <summary>
        /// StackRunContext only stores the catalog, tile service, equipment store, job store and
        /// compute governor passed to its constructor.
        /// </summary>
        public Catalog catalog;

        public TileService tiles;

        public EquipmentStore equipment;

        public StackTypes.StackJobStore stacks;

        public ComputeGovernor governor;

        public StackRunContext(Catalog catalog, TileService tiles, EquipmentStore equipment, StackTypes.StackJobStore stacks, ComputeGovernor governor)
        {
            this.catalog = catalog;
            this.tiles = tiles;
            this.equipment = equipment;
            this.stacks = stacks;
            this.governor = governor;
        }
    }

    /// <summary>
    /// Lists targets for the page from qPage. pageSize defaults to 200, and any supplied value is
    /// passed to Projections.listTargets as given.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class TargetListHandler
    {
        public Catalog catalog;

        public EquipmentStore equipment;

        public TargetStore targets;

        public TargetListHandler(Catalog catalog, EquipmentStore equipment, TargetStore targets)
        {
            this.catalog = catalog;
            this.equipment = equipment;
            this.targets = targets;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            int page = HttpHelpers.qPage(ctx);
            FSharpOption<int> pageSizeArg = HttpHelpers.qInt(ctx, "pageSize");
            int size;
            if (pageSizeArg != null)
            {
                size = pageSizeArg.Value;
            }
            else
            {
                size = 200;
            }
            int pageSize = size;
            TargetListResponseDto response = Projections.listTargets(targets, equipment, catalog, page, pageSize);
            return HttpHelpers.writeJson<TargetListResponseDto>(ctx, response);
        }
    }

    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class TargetDetailHandler
    {
        public Catalog catalog;

        public EquipmentStore equipment;

        public FrameCalibrationStore sessionCalibration;

        public RigLogbookStore rigLogbook;

        public TargetStore targets;

        public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;

        public TargetDetailHandler(Catalog catalog, EquipmentStore equipment, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, TargetStore targets, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf)
        {
            this.catalog = catalog;
            this.equipment = equipment;
            this.sessionCalibration = sessionCalibration;
            this.rigLogbook = rigLogbook;
            this.targets = targets;
            this.flatNightOf = flatNightOf;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            // A request without objectName gets 400 and no body. The equipment id comes from
            // Routes.reqEquipId, and it forms the TargetKey together with the object name.
            FSharpOption<string> objectNameArg = HttpHelpers.qStr(ctx, "objectName");
            if (objectNameArg != null)
            {
                string objectName = objectNameArg.Value;
                string equipmentId = Routes.reqEquipId(ctx);
                TargetKey key = new TargetKey(equipmentId, objectName);
                // Catalog roots and output settings are fetched on each request before getTarget
                // builds the detail.
                var sess = catalog.GetRoots.Invoke(null);
                StackOutputSettings cfg = StackOutputConfig.load();
                FSharpOption<TargetDetailDto> detail = Projections.getTarget(targets, equipment, catalog, sessionCalibration, rigLogbook, flatNightOf, sess, cfg, key);
                // targets.cvl is called with the key only when the target was found, and before
                // the JSON is written. A missing target gets 404 and no body.
                if (detail != null)
                {
                    TargetDetailDto dto = detail.Value;
                    targets.cvl.Invoke(key);
                    return HttpHelpers.writeJson<TargetDetailDto>(ctx, dto);
                }
                ctx.Response.StatusCode = 404;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
            ctx.Response.StatusCode = 400;
            return global::System.Threading.Tasks.Task.CompletedTask;
        }
    }

    /// <summary>
    /// Returns one page of a target's frames. Defaults are sort "quality", includeRejected false,
    /// the page from qPage and pageSize 50. A missing objectName gives 400.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class TargetFramesHandler
    {
        public Catalog catalog;

        public EquipmentStore equipment;

        public TargetStore targets;

        public AlignmentStore alignments;

        public CoarseAlignmentStore coarseAlignments;

        public FSharpFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior> alignmentPriorOf;

        public TargetFramesHandler(Catalog catalog, EquipmentStore equipment, TargetStore targets, AlignmentStore alignments, CoarseAlignmentStore coarseAlignments, FSharpFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior> alignmentPriorOf)
        {
            this.catalog = catalog;
            this.equipment = equipment;
            this.targets = targets;
            this.alignments = alignments;
            this.coarseAlignments = coarseAlignments;
            this.alignmentPriorOf = alignmentPriorOf;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            FSharpOption<string> objectNameArg = HttpHelpers.qStr(ctx, "objectName");
            if (objectNameArg != null)
            {
                string objectName = objectNameArg.Value;
                string equipmentId = Routes.reqEquipId(ctx);
                TargetKey key = new TargetKey(equipmentId, objectName);
                FSharpOption<string> filter = HttpHelpers.qStr(ctx, "filter");
                string sort;
                FSharpOption<string> sortArg = HttpHelpers.qStr(ctx, "sort");
                if (sortArg != null)
                {
                    sort = sortArg.Value;
                }
                else
                {
                    sort = "quality";
                }
                bool includeRejected = HttpHelpers.qBool(ctx, "includeRejected", false);
                int page = HttpHelpers.qPage(ctx);
                FSharpOption<int> pageSizeArg = HttpHelpers.qInt(ctx, "pageSize");
                int pageSize;
                if (pageSizeArg != null)
                {
                    pageSize = pageSizeArg.Value;
                }
                else
                {
                    pageSize = 50;
                }
                // The reference artifact is resolved first and passed into targetFilterFrames. It
                // may be None, in which case the projection works without a reference.
                FSharpOption<ArtifactRecord> resolved = Projections.resolveTargetReference(targets, catalog, key);
                CalibrationArtifactsPageDto response = Projections.targetFilterFrames(catalog, equipment, alignments, coarseAlignments, alignmentPriorOf, resolved, key, filter, sort, includeRejected, page, pageSize);
                return HttpHelpers.writeJson<CalibrationArtifactsPageDto>(ctx, response);
            }
            ctx.Response.StatusCode = 400;
            return global::System.Threading.Tasks.Task.CompletedTask;
        }
    }

    /// <summary>
    /// Converts a string array into an F# list in the same order, using one shared instance.
    /// </summary>
    [Serializable]
    internal sealed class StringArrayToList : global::Microsoft.FSharp.Core.FSharpFunc<string[], Microsoft.FSharp.Collections.FSharpList<string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringArrayToList()
        {
        }

        public override Microsoft.FSharp.Collections.FSharpList<string> Invoke(string[] array)
        {
            return ArrayModule.ToList<string>(array);
        }

        internal static readonly StringArrayToList Instance = new StringArrayToList();
    }

    /// <summary>
    /// Collects the file names of a target's frames and passes them to tiles.csc, then answers 204
    /// with no body. A missing objectName gives 400.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ArtifactInvalidationHandler
    {
        public Catalog catalog;

        public TileService tiles;

        public EquipmentStore equipment;

        public AlignmentStore alignments;

        public CoarseAlignmentStore coarseAlignments;

        public FSharpFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior> alignmentPriorOf;

        public ArtifactInvalidationHandler(Catalog catalog, TileService tiles, EquipmentStore equipment, AlignmentStore alignments, CoarseAlignmentStore coarseAlignments, FSharpFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior> alignmentPriorOf)
        {
            this.catalog = catalog;
            this.tiles = tiles;
            this.equipment = equipment;
            this.alignments = alignments;
            this.coarseAlignments = coarseAlignments;
            this.alignmentPriorOf = alignmentPriorOf;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            FSharpOption<string> objectNameArg = HttpHelpers.qStr(ctx, "objectName");
            if (objectNameArg != null)
            {
                string objectName = objectNameArg.Value;
                string equipmentId = Routes.reqEquipId(ctx);
                TargetKey key = new TargetKey(equipmentId, objectName);
                FSharpOption<string> filter = HttpHelpers.qStr(ctx, "filter");
                FSharpOption<ArtifactRecord> noResolved = null;
                // No reference, sort "quality", rejected frames included, page 1 and a page size
                // of 1000000 ask for a single page with all frames. Only the dhf item array of the
                // result is used.
                CalibrationArtifactItemDto[] items = Projections.targetFilterFrames(catalog, equipment, alignments, coarseAlignments, alignmentPriorOf, noResolved, key, filter, "quality", true, 1, 1000000).dhf;
                // A null item array raises ArgumentNullException before tiles.csc is called, so
                // nothing is passed on in that case.
                if (items == null)
                {
                    throw new ArgumentNullException("array");
                }
                string[] fileNames = new string[items.Length];
                for (int index = 0; index < fileNames.Length; index++)
                {
                    // Each item's der value is copied in item order, so the list given to
                    // tiles.csc keeps the projection's order.
                    fileNames[index] = items[index].der;
                }
                tiles.csc.Invoke(StringArrayToList.Instance.Invoke(fileNames));
                ctx.Response.StatusCode = 204;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
            ctx.Response.StatusCode = 400;
            return global::System.Threading.Tasks.Task.CompletedTask;
        }
    }

    /// <summary>
    /// Returns the value of tiles.csk wrapped in a CountResponse.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class TileCountHandler
    {
        public TileService tiles;

        public TileCountHandler(TileService tiles)
        {
            this.tiles = tiles;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            return HttpHelpers.writeJson<global::CountResponse<int>>(ctx, new global::CountResponse<int>(tiles.csk.Invoke(null)));
        }
    }

    /// <summary>
    /// Copies the five counters of the tile service's queue snapshot into the response in this
    /// order: ComputeBusy, ComputeQueued, FinalizeInFlight, LanesQueued, MetricsInFlight.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ComputeStatsHandler
    {
        public TileService tiles;

        public ComputeStatsHandler(TileService tiles)
        {
            this.tiles = tiles;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            global::QueueSnapshot<int, int, int, int, int> snapshot = tiles.csl.Invoke(null);
            return HttpHelpers.writeJson<global::RuntimeStatusResponse<int, int, int, int, int>>(ctx, new global::RuntimeStatusResponse<int, int, int, int, int>(snapshot.ComputeBusy, snapshot.ComputeQueued, snapshot.FinalizeInFlight, snapshot.LanesQueued, snapshot.MetricsInFlight));
        }
    }

    /// <summary>
    /// Returns the activity items together with a count, both taken from one call to ejg so they
    /// come from the same snapshot.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ActivityListHandler
    {
        public ActivityRegistry.ActivityProfile activity;

        public ActivityListHandler(ActivityRegistry.ActivityProfile activity)
        {
            this.activity = activity;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            Tuple<FSharpList<ActivityRegistry.ActivityItem>, int> snapshot = activity.ejg.Invoke(null);
            // The count is the tuple's second item, not the length of the item list.
            int count = snapshot.Item2;
            FSharpList<ActivityRegistry.ActivityItem> itemList = snapshot.Item1;
            ActivityRegistry.ActivityItem[] items = ListModule.ToArray<ActivityRegistry.ActivityItem>(itemList);
            global::ActivityListResponse<ActivityRegistry.ActivityItem[], int> dto = new global::ActivityListResponse<ActivityRegistry.ActivityItem[], int>(items, count);
            return HttpHelpers.writeJson<global::ActivityListResponse<ActivityRegistry.ActivityItem[], int>>(ctx, dto);
        }
    }

    /// <summary>
    /// Calls the profile's ejh and answers 204 with no body; it reads no query arguments.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [CompilerGenerated]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ActivityClearHandler
    {
        public ActivityRegistry.ActivityProfile activity;

        public ActivityClearHandler(ActivityRegistry.ActivityProfile activity)
        {
            this.activity = activity;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            activity.ejh.Invoke(null);
            ctx.Response.StatusCode = 204;
            return global::System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
