using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// The kinds of CPU-heavy work that draw on the shared compute budget.
    /// </summary>
    public enum ComputeClass
    {
        Catalog = 0,
        Decode = 1,
    }

    /// <summary>
    /// One alignment run as the alignment-run listing shows it.
    /// </summary>
    [Serializable]
    public sealed class AlignmentRunInfo
    {
        internal FSharpOption<string> equipmentGroupId;
        internal string objectName;
        internal bool isActive;

        public AlignmentRunInfo(FSharpOption<string> equipmentGroupId, string objectName, bool isActive)
        {
            this.equipmentGroupId = equipmentGroupId;
            this.objectName = objectName;
            this.isActive = isActive;
        }
    }

    /// <summary>
    /// One flat scan run as the flat-scan listing shows it.
    /// </summary>
    [Serializable]
    public sealed class FlatScanRunInfo
    {
        internal string objectName;
        internal bool isActive;

        public FlatScanRunInfo(string objectName, bool isActive)
        {
            this.objectName = objectName;
            this.isActive = isActive;
        }
    }

    /// <summary>
    /// Grants compute slots and memory within the budgets of performance.json (Main passes
    /// ComputeConcurrency, DecodeConcurrency and PerfConfig.resolveStackMemoryBudget). A slot is granted
    /// while fewer than ComputeConcurrency slots are held (and, for decode work, fewer than
    /// DecodeConcurrency decode slots) and the bytes asked for fit in the stack memory budget;
    /// a request larger than the whole memory budget is granted only when no bytes are held.
    /// Waiters are served in arrival order.
    /// </summary>
    public sealed class ComputeGovernor
    {
        private sealed class Waiter
        {
            internal ComputeClass cls;
            internal long bytes;
            internal TaskCompletionSource<Unit> tcs;
            internal CancellationTokenRegistration reg;
        }

        internal readonly int computeBudget;
        internal readonly int decodeBudget;
        internal readonly long memoryBudget;
        private readonly FSharpFunc<StackTileEvent, Unit> onStackTile;
        private readonly object gate = new object();
        private readonly LinkedList<Waiter> waiters = new LinkedList<Waiter>();
        private int busy;
        private int busyDecode;
        private long heldBytes;

        /// <summary>
        /// Bytes of tile buffers currently reserved by stacking workers (Interlocked).
        /// </summary>
        internal long stackBufferBytes;

        internal ComputeGovernor(int computeBudget, int decodeBudget, long memoryBudget, FSharpFunc<StackTileEvent, Unit> onStackTile)
        {
            this.computeBudget = Math.Max(1, computeBudget);
            this.decodeBudget = Math.Max(1, Math.Min(this.computeBudget, decodeBudget));
            this.memoryBudget = Math.Max(1L, memoryBudget);
            this.onStackTile = onStackTile;
        }

        /// <summary>
        /// No alignment or flat-scan runs are started by this program, so both listings are empty.
        /// </summary>
        internal AlignmentRunInfo[] AlignmentRuns => Array.Empty<AlignmentRunInfo>();

        internal FlatScanRunInfo[] FlatScanRuns => Array.Empty<FlatScanRunInfo>();

        private bool Fits(ComputeClass cls, long bytes) =>
            busy < computeBudget
            && (cls != ComputeClass.Decode || busyDecode < decodeBudget)
            && (heldBytes == 0L || heldBytes + bytes <= memoryBudget);

        private void Take(ComputeClass cls, long bytes)
        {
            busy++;
            if (cls == ComputeClass.Decode) busyDecode++;
            heldBytes += bytes;
        }

        /// <summary>
        /// Completes once a slot of the class and the bytes are granted; cancelling the token
        /// before the grant ends the wait as cancelled and nothing is held.
        /// </summary>
        internal Task Acquire(ComputeClass cls, long bytes, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            Waiter w;
            lock (gate)
            {
                if (waiters.Count == 0 && Fits(cls, bytes))
                {
                    Take(cls, bytes);
                    return Task.CompletedTask;
                }
                w = new Waiter { cls = cls, bytes = bytes, tcs = new TaskCompletionSource<Unit>(TaskCreationOptions.RunContinuationsAsynchronously) };
                waiters.AddLast(w);
            }
            w.reg = ct.Register(() =>
            {
                bool removed;
                lock (gate) { removed = waiters.Remove(w); }
                if (removed) w.tcs.TrySetCanceled(ct);
            });
            return w.tcs.Task;
        }

        internal void Release(ComputeClass cls, long bytes)
        {
            List<Waiter> granted = new List<Waiter>();
            lock (gate)
            {
                busy = Math.Max(0, busy - 1);
                if (cls == ComputeClass.Decode) busyDecode = Math.Max(0, busyDecode - 1);
                heldBytes = Math.Max(0L, heldBytes - bytes);
                // Waiters are granted in order; the first one that does not fit stops the pass so
                // a large request is not starved by smaller ones behind it.
                while (waiters.First != null && Fits(waiters.First.Value.cls, waiters.First.Value.bytes))
                {
                    Waiter w = waiters.First.Value;
                    waiters.RemoveFirst();
                    Take(w.cls, w.bytes);
                    granted.Add(w);
                }
            }
            foreach (Waiter w in granted)
            {
                w.reg.Dispose();
                w.tcs.TrySetResult(null);
            }
        }

        /// <summary>
        /// Hands a finished stack tile's timings to the telemetry sink.
        /// </summary>
        internal void RecordStackTile(StackTileEvent ev)
        {
            onStackTile?.Invoke(ev);
        }
    }
}
