using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Stack jobs: their status, the job record and the job store. Only the members that the job
/// listing, the activity registry and Program read are here; the stacking work adds the rest.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class StackTypes
{
    /// <summary> WarmingPending | Pending | Coordinating | Integrating | Finalizing | Complete | Error | Cancelled. </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class StackJobStatus
    {
        public int Tag { get; }
        private StackJobStatus(int tag) { Tag = tag; }
        public static StackJobStatus WarmingPending { get; } = new(0);
        public static StackJobStatus Pending { get; } = new(1);
        public static StackJobStatus Coordinating { get; } = new(2);
        public static StackJobStatus Integrating { get; } = new(3);
        public static StackJobStatus Finalizing { get; } = new(4);
        public static StackJobStatus Complete { get; } = new(5);
        public static StackJobStatus Error { get; } = new(6);
        public static StackJobStatus Cancelled { get; } = new(7);
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StackJobStatusModule
    {
        private static readonly string[] Names =
            { "WarmingPending", "Pending", "Coordinating", "Integrating", "Finalizing", "Complete", "Error", "Cancelled" };

        /// <summary> The status as the API writes it: the case name. </summary>
        public static string wireTag(StackJobStatus status) => Names[status.Tag];
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StackJob
    {
        public StackJob(StackJobStatus hec, string hej, DateTime? hem, string hen, string heo, string het, FSharpList<string> heu, DateTime hew)
        {
            this.hec = hec; this.hej = hej; this.hem = hem; this.hen = hen;
            this.heo = heo; this.het = het; this.heu = heu; this.hew = hew;
        }

        /// <summary> Status. </summary>
        public StackJobStatus hec { get; }
        /// <summary> Id of the output artifact, null until there is one. </summary>
        public string hej { get; }
        /// <summary> Session night of the inputs. </summary>
        public DateTime? hem { get; }
        /// <summary> Equipment group id, or null. </summary>
        public string hen { get; }
        /// <summary> Id of the reference frame, or null. </summary>
        public string heo { get; }
        /// <summary> Filter name, or null. </summary>
        public string het { get; }
        /// <summary> Input artifact ids. </summary>
        public FSharpList<string> heu { get; }
        /// <summary> Submitted at; the /stacks cursor. </summary>
        public DateTime hew { get; }
    }

    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StackJobStore
    {
        public StackJobStore(FSharpFunc<Unit, FSharpList<StackJob>> hfd) { this.hfd = hfd; }

        /// <summary> Every job, newest first. </summary>
        public FSharpFunc<Unit, FSharpList<StackJob>> hfd { get; }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StackJobStoreModule
    {
        /// <summary> The jobs of this run, in memory under u.ac.Desktop.StackTypes.SyncRoot. </summary>
        public static StackJobStore create()
        {
            var jobs = new List<StackJob>();
            return new StackJobStore(FuncConvert.FromFunc((Unit _) =>
            {
                lock (u.ac.Desktop.StackTypes.SyncRoot)
                {
                    var newestFirst = new List<StackJob>(jobs);
                    newestFirst.Sort((a, b) => b.hew.CompareTo(a.hew));
                    return ListModule.OfSeq(newestFirst);
                }
            }));
        }
    }
}
