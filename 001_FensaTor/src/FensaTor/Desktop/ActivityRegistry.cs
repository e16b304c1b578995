/*
 * Builds the activity list afresh on each call by polling the source functions given to create,
 * then adding a catalogue item and hiding dismissed finished ones. create closes over one lock, a
 * set of dismissed ids and the time of the last catalogue mark, and the four functions of
 * ActivityProfile share them. ejg and cancel read through current(), ejh adds the finished ids to
 * the dismissed set and drops the mark, and MarkCatalogChanged sets the mark again. Nothing is
 * cached, so a run that ends shows as finished on the next listing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// What the program is doing or has done lately, for GET /activity: alignment runs and flat scans
/// from the compute governor, stack jobs from the job store, and a mark when local frames were
/// catalogued. Clearing dismisses what has finished; cancel answers with the registry's status.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class ActivityRegistry
{
    /// <summary>
    /// Each of these single-value enums is one parameter of the ActivityProfile constructor that
    /// builds a registry with empty sources.
    /// </summary>
    public enum ActivityMode { ejk = 0 }
    public enum ActivityScope { ejl = 0 }
    public enum ActivityLevel { ejm = 0 }
    public enum ActivityPriority { ejn = 0 }

    /// <summary> One line of the activity list. </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ActivityItem
    {
        public ActivityItem(string id, string kind, string title, string status, bool active, FSharpOption<string> category, FSharpOption<string> artifactId)
        {
            this.id = id; this.kind = kind; this.title = title; this.status = status;
            this.active = active; this.category = category; this.artifactId = artifactId;
        }

        /// <summary>
        /// create builds the id from its source, such as "alignment:M31:" when no group is set,
        /// "flat-scan:M31", "stack:" plus the job's round-trip time, or "catalog"; cancel and
        /// dismissal match on it.
        /// </summary>
        public string id { get; }
        public string kind { get; }
        public string title { get; }
        /// <summary>
        /// "Running" or "Done" for runs, the job status's wire tag for stacks, and the mark's ISO
        /// 8601 time for the catalogue item.
        /// </summary>
        public string status { get; }
        /// <summary>
        /// False for catalogue items and for stacks tagged Complete, Error or Cancelled; only
        /// inactive items can be dismissed.
        /// </summary>
        public bool active { get; }
        public FSharpOption<string> category { get; }
        public FSharpOption<string> artifactId { get; }
    }

    /// <summary> The registry as its users hold it: cancel one, list (ejg), clear (ejh). </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ActivityProfile
    {
        /// <summary>
        /// cancel answers Ok, or an error pair of an HTTP-style status and a message; ejg answers
        /// the items together with the count of active ones.
        /// </summary>
        public ActivityProfile(FSharpFunc<string, FSharpResult<Unit, Tuple<int, string>>> cancel,
            FSharpFunc<Unit, Tuple<FSharpList<ActivityItem>, int>> ejg, FSharpFunc<Unit, Unit> ejh, FSharpFunc<Unit, Unit> markCatalogChanged)
        {
            this.cancel = cancel; this.ejg = ejg; this.ejh = ejh; this.markCatalogChanged = markCatalogChanged;
        }

        /// <summary> A registry with no sources: it lists only its own catalogue mark. </summary>
        public ActivityProfile(ActivityMode mode, ActivityScope scope, ActivityLevel level, ActivityPriority priority)
            : this(create(FuncConvert.FromFunc(() => FSharpList<AlignmentRunInfo>.Empty), FuncConvert.FromFunc(() => FSharpList<FlatScanRunInfo>.Empty),
                FuncConvert.FromFunc(() => FSharpList<StackTypes.StackJob>.Empty), FuncConvert.FromFunc((StackTypes.StackJob _) => (FSharpOption<ArtifactRecord>)null),
                FuncConvert.FromFunc((string _) => (string)null), FuncConvert.FromFunc((DateTime _) => false)))
        {
        }

        private ActivityProfile(ActivityProfile p) : this(p.cancel, p.ejg, p.ejh, p.markCatalogChanged) { }

        public FSharpFunc<string, FSharpResult<Unit, Tuple<int, string>>> cancel { get; }
        public FSharpFunc<Unit, Tuple<FSharpList<ActivityItem>, int>> ejg { get; }
        public FSharpFunc<Unit, Unit> ejh { get; }
        internal FSharpFunc<Unit, Unit> markCatalogChanged { get; }

        /// <summary>
        /// Stamps the mark with the current UTC time and lets the catalogue item show again even if
        /// an earlier clear dismissed it.
        /// </summary>
        public void MarkCatalogChanged(Unit _) => markCatalogChanged.Invoke(null);
    }

    public static ActivityProfile create(
        FSharpFunc<Unit, FSharpList<AlignmentRunInfo>> alignmentRuns,
        FSharpFunc<Unit, FSharpList<FlatScanRunInfo>> flatScanRuns,
        FSharpFunc<Unit, FSharpList<StackTypes.StackJob>> stackJobs,
        FSharpFunc<StackTypes.StackJob, FSharpOption<ArtifactRecord>> jobArtifact,
        FSharpFunc<string, string> equipmentCategory,
        FSharpFunc<DateTime, bool> cancelStack)
    {
        // gate guards dismissed and catalogChangedAt only; the source functions are invoked
        // outside it.
        var gate = new object();
        // Ids stay here for the life of the registry; only "catalog" is taken out again, by the
        // mark.
        var dismissed = new HashSet<string>();
        var catalogChangedAt = new FSharpRef<FSharpOption<DateTime>>(null);

        // None when there is no group, or when equipmentCategory returns null for it.
        FSharpOption<string> categoryOf(FSharpOption<string> group)
        {
            var c = group == null ? null : equipmentCategory.Invoke(group.Value);
            return c == null ? null : FSharpOption<string>.Some(c);
        }

        List<ActivityItem> current()
        {
            var items = new List<ActivityItem>();
            foreach (var r in alignmentRuns.Invoke(null))
                items.Add(new ActivityItem($"alignment:{r.objectName}:{(r.equipmentGroupId == null ? "" : r.equipmentGroupId.Value)}",
                    "alignment", r.objectName, r.isActive ? "Running" : "Done", r.isActive, categoryOf(r.equipmentGroupId), null));
            foreach (var r in flatScanRuns.Invoke(null))
                items.Add(new ActivityItem($"flat-scan:{r.objectName}", "flatScan", r.objectName, r.isActive ? "Running" : "Done", r.isActive, null, null));
            foreach (var job in stackJobs.Invoke(null))
            {
                var status = StackTypes.StackJobStatusModule.wireTag(job.hec);
                var artifact = jobArtifact.Invoke(job);
                // The id carries job.hew in round-trip "O" form so that cancel can parse it back,
                // Kind included, and hand cancelStack the same instant; the title falls back to
                // "Stack" when jobArtifact finds no artifact.
                items.Add(new ActivityItem($"stack:{job.hew.ToString("O", System.Globalization.CultureInfo.InvariantCulture)}", "stack",
                    artifact == null ? "Stack" : Path.GetFileName(artifact.Value.buy), status,
                    status != "Complete" && status != "Error" && status != "Cancelled",
                    categoryOf(job.hen == null ? null : FSharpOption<string>.Some(job.hen)),
                    artifact == null ? null : FSharpOption<string>.Some(artifact.Value.bux)));
            }
            lock (gate)
            {
                if (catalogChangedAt.contents != null)
                    items.Add(new ActivityItem("catalog", "catalog", "Catalogue updated",
                        catalogChangedAt.contents.Value.ToString("O", System.Globalization.CultureInfo.InvariantCulture), false, null, null));
                // Only inactive items are hidden, so a dismissed id whose item is running again,
                // such as a new alignment of the same target and group, shows once more and is
                // hidden again when it finishes.
                items.RemoveAll(i => !i.active && dismissed.Contains(i.id));
            }
            return items;
        }

        return new ActivityProfile(
            FuncConvert.FromFunc((string id) =>
            {
                // A dismissed item is not in this list, so cancelling it answers 404, not 409.
                var item = current().FirstOrDefault(i => i.id == id);
                if (item == null) return FSharpResult<Unit, Tuple<int, string>>.NewError(Tuple.Create(404, $"No activity with id '{id}'."));
                if (!item.active) return FSharpResult<Unit, Tuple<int, string>>.NewError(Tuple.Create(409, $"'{item.title}' has already finished."));
                // Only stack jobs can be stopped from here, by the submission time their id carries.
                if (item.kind == "stack" && cancelStack.Invoke(DateTime.Parse(id.Substring("stack:".Length),
                        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind)))
                    return FSharpResult<Unit, Tuple<int, string>>.NewOk(null);
                // Reached by every non-stack item and by stack jobs for which cancelStack returned
                // false.
                return FSharpResult<Unit, Tuple<int, string>>.NewError(Tuple.Create(409, $"'{item.title}' cannot be cancelled."));
            }),
            FuncConvert.FromFunc((Unit _) =>
            {
                var items = current();
                // The count is of what is still running.
                return Tuple.Create(ListModule.OfSeq(items), items.Count(i => i.active));
            }),
            FuncConvert.FromFunc((Unit _) =>
            {
                // The finished ids are collected before taking gate (current takes it itself); an
                // item that finishes after this snapshot stays visible until the next clear.
                var finished = current().Where(i => !i.active).Select(i => i.id).ToList();
                lock (gate)
                {
                    dismissed.UnionWith(finished);
                    // Dropping the mark removes the catalogue item outright; the next
                    // MarkCatalogChanged brings it back.
                    catalogChangedAt.contents = null;
                }
                return (Unit)null;
            }),
            FuncConvert.FromFunc((Unit _) =>
            {
                lock (gate)
                {
                    catalogChangedAt.contents = FSharpOption<DateTime>.Some(DateTime.UtcNow);
                    dismissed.Remove("catalog");
                }
                return (Unit)null;
            }));
    }
}
