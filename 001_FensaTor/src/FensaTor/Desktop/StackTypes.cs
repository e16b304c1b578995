using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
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

        /// <summary> Status (mutable: the runner moves it on as the job works). </summary>
        public StackJobStatus hec { get; set; }
        /// <summary> Id of the output artifact, null until there is one. </summary>
        public string hej { get; set; }
        /// <summary> Path of the written output file, null until there is one. </summary>
        public string OutputPath { get; set; }
        /// <summary> Why the job ended in Error, or null. </summary>
        public string Error { get; set; }
        /// <summary> Session night of the inputs. </summary>
        public DateTime? hem { get; }
        /// <summary> Equipment group id, or null. </summary>
        public string hen { get; }
        /// <summary> Id of the reference frame, or null (set once an integration has resolved it). </summary>
        public string heo { get; set; }
        /// <summary> Filter name, or null. </summary>
        public string het { get; }
        /// <summary> Input artifact ids. </summary>
        public FSharpList<string> heu { get; }
        /// <summary> Submitted at; the /stacks cursor. </summary>
        public DateTime hew { get; }
    }

    /// <summary> Runs one job: the closures Routes builds (StackCalibrationRunner, StackLightsAlignedRunner). </summary>
    public sealed class QueuedStackJob
    {
        internal QueuedStackJob(StackJob job, FSharpFunc<StackJob, FSharpFunc<CancellationToken, Task<Unit>>> runner, CancellationTokenSource cts)
        {
            Job = job; Runner = runner; Cts = cts;
        }

        internal StackJob Job { get; }
        internal FSharpFunc<StackJob, FSharpFunc<CancellationToken, Task<Unit>>> Runner { get; }
        internal CancellationTokenSource Cts { get; }
    }

    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StackJobStore
    {
        public StackJobStore(FSharpFunc<Unit, FSharpList<StackJob>> hfd, FSharpFunc<QueuedStackJob, Unit> enqueue,
            FSharpFunc<DateTime, bool> cancel, Channel<QueuedStackJob> queue)
        {
            this.hfd = hfd; Enqueue = enqueue; Cancel = cancel; this.queue = queue;
        }

        /// <summary> Every job, newest first. </summary>
        public FSharpFunc<Unit, FSharpList<StackJob>> hfd { get; }
        /// <summary> Adds the job (status Pending) and queues it for the worker. </summary>
        public FSharpFunc<QueuedStackJob, Unit> Enqueue { get; }
        /// <summary> Cancels the job submitted at that time; false when no such job is running or queued. </summary>
        public FSharpFunc<DateTime, bool> Cancel { get; }
        internal Channel<QueuedStackJob> queue { get; }
        /// <summary> (objectName, filter, token source) of every integration queued or running. </summary>
        internal List<Tuple<string, string, CancellationTokenSource>> inFlight { get; } = new();
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StackJobStoreModule
    {
        /// <summary> The jobs of this run, in memory under u.ac.Desktop.StackTypes.SyncRoot. </summary>
        public static StackJobStore create()
        {
            var jobs = new List<StackJob>();
            var running = new Dictionary<DateTime, CancellationTokenSource>();
            var queue = Channel.CreateUnbounded<QueuedStackJob>();
            return new StackJobStore(FuncConvert.FromFunc((Unit _) =>
            {
                lock (u.ac.Desktop.StackTypes.SyncRoot)
                {
                    var newestFirst = new List<StackJob>(jobs);
                    newestFirst.Sort((a, b) => b.hew.CompareTo(a.hew));
                    return ListModule.OfSeq(newestFirst);
                }
            }), FuncConvert.FromAction((QueuedStackJob q) =>
            {
                lock (u.ac.Desktop.StackTypes.SyncRoot)
                {
                    jobs.Add(q.Job);
                    running[q.Job.hew] = q.Cts;
                }
                queue.Writer.TryWrite(q);
            }), FuncConvert.FromFunc((DateTime submitted) =>
            {
                lock (u.ac.Desktop.StackTypes.SyncRoot)
                {
                    StackJob job = jobs.Find(j => j.hew == submitted);
                    if (job == null || !running.TryGetValue(submitted, out var cts) || job.hec.Tag >= StackJobStatus.Complete.Tag)
                        return false;
                    cts.Cancel();
                    return true;
                }
            }), queue);
        }

        /// <summary> A new job, submitted now (times stay distinct: they are the job ids and the list cursor). </summary>
        public static StackJob newJob(string group, DateTime? session, string referenceId, string filter, FSharpList<string> inputs)
        {
            lock (u.ac.Desktop.StackTypes.SyncRoot)
            {
                DateTime now = DateTime.UtcNow;
                lastSubmitted = now > lastSubmitted ? now : lastSubmitted.AddTicks(1);
                return new StackJob(StackJobStatus.Pending, null, session, group, referenceId, filter, inputs, lastSubmitted);
            }
        }

        private static DateTime lastSubmitted = DateTime.MinValue;

        /// <summary>
        /// The worker Main starts: runs queued jobs one at a time through their runner with the job's
        /// token; a runner that returns leaves the job Complete, a cancelled one Cancelled, a failing one Error.
        /// </summary>
        public static async Task runWorker(StackJobStore store, ILogger logger, CancellationToken stop)
        {
            try
            {
                await foreach (QueuedStackJob q in store.queue.Reader.ReadAllAsync(stop))
                {
                    StackJob job = q.Job;
                    try
                    {
                        q.Cts.Token.ThrowIfCancellationRequested();
                        job.hec = StackJobStatus.Coordinating;
                        await q.Runner.Invoke(job).Invoke(q.Cts.Token);
                        job.hec = StackJobStatus.Complete;
                    }
                    catch (OperationCanceledException) when (q.Cts.IsCancellationRequested)
                    {
                        job.hec = StackJobStatus.Cancelled;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Stack job {Submitted} failed.", job.hew);
                        job.Error = ex.Message;
                        job.hec = StackJobStatus.Error;
                    }
                    finally
                    {
                        lock (u.ac.Desktop.StackTypes.SyncRoot)
                        {
                            store.inFlight.RemoveAll(new Routes.CancellationSourcePredicate(q.Cts).Invoke);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
