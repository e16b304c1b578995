/*
 * Holds the job-listing criteria (JobFilter), matching helpers that test a job against them, the
 * outcome type of a per-filter enqueue, and the POST /stacks handler. `jobOf` builds a job whose
 * session and group are read from its first input's catalogue record. `matchConfig` also reads
 * that first input, so job attributes and matching both depend on the first input still being
 * catalogued. The handler turns the request body into a calibration request, queues it with a
 * fresh token and answers at once with the job's status.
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
    internal sealed partial class JobFilter
    {
        public Catalog catalog;
        public FSharpOption<DateTime> before;
        public FSharpOption<string> fSubtype;
        public FSharpOption<string> fStatus;
        public FSharpOption<string> fEqGroup;
        public FSharpOption<DateTime> fFrom;
        public FSharpOption<DateTime> fTo;
        public FSharpOption<DateTime> fSession;
        public FSharpOption<string> fFilter;
        public FSharpOption<string> fInstrument;
        public FSharpOption<string> fObjectName;
        public bool needConfig;

        internal JobFilter(Catalog catalog, FSharpOption<DateTime> before, FSharpOption<string> fSubtype, FSharpOption<string> fStatus,
            FSharpOption<string> fEqGroup, FSharpOption<DateTime> fFrom, FSharpOption<DateTime> fTo, FSharpOption<DateTime> fSession,
            FSharpOption<string> fFilter, FSharpOption<string> fInstrument, FSharpOption<string> fObjectName, bool needConfig)
        {
            this.catalog = catalog; this.before = before; this.fSubtype = fSubtype; this.fStatus = fStatus; this.fEqGroup = fEqGroup;
            this.fFrom = fFrom; this.fTo = fTo; this.fSession = fSession; this.fFilter = fFilter; this.fInstrument = fInstrument;
            this.fObjectName = fObjectName; this.needConfig = needConfig;
        }
    }

    /// <summary> A job's filter against the one asked for; case-insensitive, and a job with no filter never matches. </summary>
    internal static bool checkFilter(string jobFilter, string wanted) =>
        jobFilter != null && string.Equals(jobFilter.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Subtype, instrument and object name of a job, read from its first input: each one asked for
    /// must match (case-insensitive). A job whose inputs are gone from the catalogue never matches.
    /// </summary>
    internal static bool matchConfig(Catalog catalog, FSharpOption<string> subtype, FSharpOption<string> instrument,
        FSharpOption<string> objectName, StackTypes.StackJob job, Unit _)
    {
        // Only the first input is read. An empty input list, or a first id the catalogue no longer
        // has, makes every criterion fail.
        FSharpOption<ArtifactRecord> first = job.heu.IsEmpty ? null : catalog.GetById.Invoke(job.heu.Head);
        if (first == null) return false;
        ArtifactRecord r = first.Value;
        // A None criterion accepts any value. A wanted value against a missing record value fails:
        // for example, instrument "X" against null gives false.
        bool same(FSharpOption<string> wanted, string value) =>
            wanted == null || string.Equals(value, wanted.Value, StringComparison.OrdinalIgnoreCase);
        return same(subtype, r.bvd) && same(instrument, r.bvu?.Value) && same(objectName, r.bvn?.Value);
    }

    /// <summary> Result of queueing one filter of a target: case 0 (Queued) is success. </summary>
    public abstract class IntegrateEnqueueOutcome
    {
        /// <summary>
        /// Queued is tag 0 and NoFrames is tag 1.
        /// </summary>
        public abstract int Tag { get; }

        public sealed class Queued : IntegrateEnqueueOutcome
        {
            /// <summary>
            /// The constructors are internal; outside this assembly outcomes are made through
            /// `NewQueued` or `NewNoFrames`.
            /// </summary>
            internal Queued(string jobId) { JobId = jobId; }
            public string JobId { get; }
            public override int Tag => 0;
        }

        public sealed class NoFrames : IntegrateEnqueueOutcome
        {
            internal NoFrames(string filter) { Filter = filter; }
            public string Filter { get; }
            public override int Tag => 1;
        }

        public static IntegrateEnqueueOutcome NewQueued(string jobId) => new Queued(jobId);
        public static IntegrateEnqueueOutcome NewNoFrames(string filter) => new NoFrames(filter);
    }

    /// <summary> The job of a stack request, and its first input (session, group, filter come from it). </summary>
    internal static StackTypes.StackJob jobOf(Catalog catalog, FSharpList<string> inputs, string referenceId, string filter)
    {
        // With empty inputs or an unknown first id, `r` is null, so the job has no session or
        // group and takes its filter only from the argument.
        FSharpOption<ArtifactRecord> first = inputs.IsEmpty ? null : catalog.GetById.Invoke(inputs.Head);
        ArtifactRecord r = first?.Value;
        DateTime? session = r?.bwq != null ? r.bwq.Value : null;
        // An explicit filter wins over the first input's. A null filter falls back to the
        // record's, which for unfiltered lights is also missing.
        return StackTypes.StackJobStoreModule.newJob(r?.bwv?.Value, session, referenceId, filter ?? r?.bvo?.Value, inputs);
    }

    // POST /stacks: body CreateStackApiRequest; queues a calibration master job (StackCalibrationRunner).
    internal sealed partial class StackRunContext
    {
        internal async Task Invoke(HttpContext ctx)
        {
            ApiContracts.CreateStackApiRequest body = await ctx.Request.ReadFromJsonAsync<ApiContracts.CreateStackApiRequest>();
            // A JSON `null` body ends with 400 and queues nothing.
            if (body == null)
            {
                ctx.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }
            ApiContracts.RejectionRequest rejection = body.Rejection;
            // Parameters are serialized only when Low, High or MaxIterations is set, and each
            // missing one defaults. For example, Low = 2.5 alone gives
            // {"low":2.5,"high":3,"maxIterations":5}.
            string rejectionParams = rejection == null || (rejection.Low == null && rejection.High == null && rejection.MaxIterations == null)
                ? null
                : System.Text.Json.JsonSerializer.Serialize(new { low = rejection.Low ?? 3.0, high = rejection.High ?? 3.0, maxIterations = rejection.MaxIterations ?? 5 });
            // Missing parts take defaults: no ids, normalization "None", rejection method "None",
            // output format "xisf".
            var request = new ApiContracts.LocalStackRequest(body.ArtifactIds ?? Array.Empty<string>(), body.BiasSubtractionArtifactId, body.SkyBatch,
                body.Normalization?.Method ?? "None", rejection?.Method ?? "None", rejectionParams, body.OutputFormat ?? "xisf", body.GroupSpec?.subtypeFilter);
            StackTypes.StackJob job = jobOf(catalog, ListModule.OfArray(request.gup), null, null);
            // This token is kept nowhere else and the job is not added to `inFlight`, so the
            // integrate cancel loop never reaches it.
            stacks.Enqueue.Invoke(new StackTypes.QueuedStackJob(job,
                new StackCalibrationRunner(catalog, tiles, equipment, governor, request), new CancellationTokenSource()));
            // The status is written right after queueing, so it shows the job's state at that
            // moment, not its result.
            await HttpHelpers.writeJson(ctx, new ApiContracts.LocalStackJobStatus(job.hew.ToString("O", System.Globalization.CultureInfo.InvariantCulture),
                StackTypes.StackJobStatusModule.wireTag(job.hec), null, null, null, null, job.hej, job.OutputPath, job.Error));
        }
    }
}
