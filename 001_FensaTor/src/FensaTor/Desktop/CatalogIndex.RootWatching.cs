/*
 * Holds the function objects that scan library roots and keep the catalog index in step with file
 * changes. Scan workers index one storage object each, add to counters shared by all workers under
 * locks, and release their lane's gate when done. Watcher events for supported extensions reach a
 * debouncer as a path plus a removal flag. When that path's timer fires, a flush such as
 * DebouncerFlush indexes or removes the path. Attach and detach objects add or remove handlers on
 * a FileSystemWatcher, and root tasks start watching, scan, then bump a shared generation counter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
  public static partial class CatalogIndex
  {
    internal sealed partial class ArchivedSkipCounter : FSharpFunc<Unit, Unit>
    {
      /// <summary>
      /// Counts one archived item that a scan run skipped. It raises the local tally and also
      /// reports the skip to the index for the current run, so both figures grow together.
      /// </summary>
      public override Unit Invoke(Unit _)
      {
        // The increment has no lock, so only one thread at a time should call this.
        this.archivedSkipped.contents = this.archivedSkipped.contents + 1;
        this.Index.BumpScanRunArchived(this.runId);
        return null;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class ScanObjectWorker
    {
      /// <summary>
      /// Index state that does the tombstone check, the indexing and the scan-run commits for this
      /// one object.
      /// </summary>
      public CatalogIndex.IndexState @this;
      public FSharpFunc<int, FSharpFunc<int, Unit>> progress;
      public CancellationToken ct;
      /// <summary>
      /// Counters in reference cells, shared by every worker of a scan and locked before each
      /// increment because workers run at the same time. An object counts in indexed whatever the
      /// outcome, and also in at most one of added and resurrected.
      /// </summary>
      public FSharpRef<int> indexed;
      public FSharpRef<int> added;
      public FSharpRef<int> resurrected;
      /// <summary>
      /// Lane that tracks completions and owns the gate slot this worker gives back when it
      /// finishes.
      /// </summary>
      public CatalogIndex.ScanLane lane;
      public string runId;
      public StorageObject storageObject;

      /// <summary>
      /// Indexes one storage object and records the outcome. Indexing errors are caught inside, so
      /// indexed, the lane's completion, the progress callback and the gate release still happen
      /// for objects that fail.
      /// </summary>
      internal void Invoke()
      {
        try
        {
          try
          {
            // The tombstone check runs before IndexObject, so it reflects the path's state before
            // this object was indexed. That earlier state decides whether a new entry counts as
            // resurrected or added.
            bool flag = this.@this.IsTombstonedPath(this.storageObject.Path);
            // The token is passed as Some so indexing can stop early. A None result or any delta
            // other than Added changes no counter except indexed.
            FSharpOption<CatalogDelta> source = this.@this.IndexObject(this.storageObject, FSharpOption<CancellationToken>.Some(this.ct));
            if (source != null && source.Value is CatalogDelta.Added addedDelta)
            {
              ArtifactRecord art = addedDelta.Item;
              // Only new artifacts are committed to the scan run, keyed by the record's bux value.
              this.@this.CommitToScanRun(this.runId, art.bux);
              // Example: a path that was tombstoned and is now Added raises resurrected by one. A
              // path never seen before raises added instead.
              if (flag)
              {
                lock (this.resurrected)
                  this.resurrected.contents = this.resurrected.contents + 1;
              }
              else
              {
                lock (this.added)
                  this.added.contents = this.added.contents + 1;
              }
            }
          }
          catch (Exception)
          {
          }
          // Reached after success, after a non-Added result, and after a swallowed exception, so
          // indexed counts every object the worker handled.
          lock (this.indexed)
            this.indexed.contents = this.indexed.contents + 1;
          this.lane.RecordCompletion();
          // Reports progress as the pair (1, 0), one item done per worker.
          FSharpFunc<int, int>.InvokeFast<Unit>(this.progress, 1, 0);
        }
        finally
        {
          // The release sits in finally so the slot comes back even if a counter update,
          // RecordCompletion or the progress callback throws. Each worker must give back one slot,
          // taken on its behalf before it started.
          this.lane.gate.Release();
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal static class TaskCompletion
    {
      /// <summary>
      /// Predicate true once a task has finished by any means: run to completion, faulted or
      /// cancelled.
      /// </summary>
      internal static bool Invoke(Task t)
      {
        return t.IsCompleted;
      }
    }

    [Serializable]
    internal sealed class CancellationStopPredicate : FSharpFunc<StorageObject, bool>
    {
      public CancellationToken ct;

      [DebuggerNonUserCode]
      internal CancellationStopPredicate(CancellationToken ct)
      {
        this.ct = ct;
      }

      /// <summary>
      /// Ignores the object and returns true until cancellation is requested. Used as a take-while
      /// condition, it ends enumeration at the first item after the token is cancelled.
      /// </summary>
      public override bool Invoke(StorageObject _)
      {
        return !this.ct.IsCancellationRequested;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class DebounceFlush
    {
      public CatalogIndex.Debouncer owner;
      public string path;
      public FSharpRef<bool> flag;

      public DebounceFlush(CatalogIndex.Debouncer owner, string path, FSharpRef<bool> flag)
      {
        this.owner = owner;
        this.path = path;
        this.flag = flag;
      }

      /// <summary>
      /// Timer callback for one debounced path. The timer state argument is not used.
      /// </summary>
      internal void Invoke(object _)
      {
        Tuple<Timer, FSharpRef<bool>> removed = null;
        // The pending entry is dropped before the flush runs, so the debouncer no longer holds
        // this path's timer while onFlush works. A later event for the path finds no pending
        // entry.
        this.owner.pending.TryRemove(this.path, out removed);
        try
        {
          // The flag is read from its shared cell when the timer fires, not when this object was
          // built, so the flush gets the latest value stored there. Exceptions from the flush are
          // swallowed so they don't escape the timer callback.
          FSharpFunc<string, bool>.InvokeFast<Unit>(this.owner.onFlush, this.path, this.flag.contents);
        }
        catch (Exception)
        {
        }
      }
    }

    [Serializable]
    internal sealed class CreateOrChangeEventScheduler : FSharpFunc<FileSystemEventArgs, Unit>
    {
      public CatalogIndex.Debouncer debouncer;

      [DebuggerNonUserCode]
      internal CreateOrChangeEventScheduler(CatalogIndex.Debouncer debouncer)
      {
        this.debouncer = debouncer;
      }

      public override Unit Invoke(FileSystemEventArgs e)
      {
        // Only supported frame extensions are scheduled; other files in a watched folder are
        // ignored. A created or changed file is scheduled as a non-removal, i.e. an index.
        if (FrameFormats.isSupportedExtension(Path.GetExtension(e.FullPath)))
          this.debouncer.Schedule(e.FullPath, false);
        return null;
      }
    }

    [Serializable]
    internal sealed class DeleteEventScheduler : FSharpFunc<FileSystemEventArgs, Unit>
    {
      public CatalogIndex.Debouncer debouncer;

      [DebuggerNonUserCode]
      internal DeleteEventScheduler(CatalogIndex.Debouncer debouncer)
      {
        this.debouncer = debouncer;
      }

      public override Unit Invoke(FileSystemEventArgs e)
      {
        // A deletion is scheduled with the flag set to true, which the flush treats as a removal.
        if (FrameFormats.isSupportedExtension(Path.GetExtension(e.FullPath)))
          this.debouncer.Schedule(e.FullPath, true);
        return null;
      }
    }

    [Serializable]
    internal sealed class DebouncedRenameHandler : FSharpFunc<RenamedEventArgs, Unit>
    {
      public CatalogIndex.Debouncer debouncer;

      [DebuggerNonUserCode]
      internal DebouncedRenameHandler(CatalogIndex.Debouncer debouncer)
      {
        this.debouncer = debouncer;
      }

      /// <summary>
      /// A rename is split into two debounced events, each kept only if that side has a supported
      /// extension.
      /// </summary>
      public override Unit Invoke(RenamedEventArgs e)
      {
        // The old path is scheduled as a removal. Renaming a supported file to an unsupported name
        // therefore only removes it.
        if (FrameFormats.isSupportedExtension(Path.GetExtension(e.OldFullPath)))
          this.debouncer.Schedule(e.OldFullPath, true);

        // The new path is scheduled as an index. Renaming an unsupported name to a supported one
        // therefore only indexes the new path.
        if (FrameFormats.isSupportedExtension(Path.GetExtension(e.FullPath)))
          this.debouncer.Schedule(e.FullPath, false);
        return null;
      }
    }

    [Serializable]
    internal sealed class AttachCreatedHandler : FSharpFunc<FileSystemEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal AttachCreatedHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      /// <summary>
      /// Subscribes the given delegate to Created. To detach it later, the same delegate instance
      /// must be passed to CreatedRemoveHandler, because event removal matches delegates by
      /// equality.
      /// </summary>
      public override Unit Invoke(FileSystemEventHandler eventDelegate)
      {
        this.watcher.Created += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class CreatedRemoveHandler : FSharpFunc<FileSystemEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal CreatedRemoveHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      /// <summary>
      /// Unsubscribes from Created. Removing a delegate that is not subscribed does nothing.
      /// </summary>
      public override Unit Invoke(FileSystemEventHandler eventDelegate)
      {
        this.watcher.Created -= eventDelegate;
        return null;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class FileEventForwarder
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback;

      public FileEventForwarder(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      /// <summary>
      /// Adapts the .NET (sender, args) event shape to the curried F# callback and passes both
      /// arguments in one call.
      /// </summary>
      internal void Invoke(object sender, FileSystemEventArgs e)
      {
        FSharpFunc<object, FileSystemEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal sealed class CreatedEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>>, FileSystemEventHandler>
    {
      internal static readonly CatalogIndex.CreatedEventFactory Instance = new CatalogIndex.CreatedEventFactory();

      [DebuggerNonUserCode]
      internal CreatedEventFactory()
      {
      }

      /// <summary>
      /// Each call wraps the callback in a new forwarder, so the handler it returns must be kept
      /// for detaching. A second call with the same callback gives a handler that will not match.
      /// </summary>
      public override FileSystemEventHandler Invoke(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
      {
        return new FileSystemEventHandler(new CatalogIndex.FileEventForwarder(callback).Invoke);
      }
    }

    [Serializable]
    internal sealed class AttachChangedHandler : FSharpFunc<FileSystemEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal AttachChangedHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      public override Unit Invoke(FileSystemEventHandler eventDelegate)
      {
        this.watcher.Changed += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class ChangedRemoveHandler : FSharpFunc<FileSystemEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal ChangedRemoveHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      public override Unit Invoke(FileSystemEventHandler eventDelegate)
      {
        this.watcher.Changed -= eventDelegate;
        return null;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class FileEventForwarderAlt
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback;

      public FileEventForwarderAlt(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, FileSystemEventArgs e)
      {
        FSharpFunc<object, FileSystemEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal sealed class ChangedEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>>, FileSystemEventHandler>
    {
      internal static readonly CatalogIndex.ChangedEventFactory Instance = new CatalogIndex.ChangedEventFactory();

      [DebuggerNonUserCode]
      internal ChangedEventFactory()
      {
      }

      public override FileSystemEventHandler Invoke(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
      {
        // Same wrapping as CreatedEventFactory, for Changed subscriptions. The same rule applies:
        // keep the returned handler to detach it.
        return new FileSystemEventHandler(new CatalogIndex.FileEventForwarderAlt(callback).Invoke);
      }
    }

    [Serializable]
    internal sealed class AttachDeletedHandler : FSharpFunc<FileSystemEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal AttachDeletedHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      public override Unit Invoke(FileSystemEventHandler eventDelegate)
      {
        this.watcher.Deleted += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class DeletedRemoveHandler : FSharpFunc<FileSystemEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal DeletedRemoveHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      public override Unit Invoke(FileSystemEventHandler eventDelegate)
      {
        this.watcher.Deleted -= eventDelegate;
        return null;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class FileEventForwarderSecond
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback;

      public FileEventForwarderSecond(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, FileSystemEventArgs e)
      {
        FSharpFunc<object, FileSystemEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal sealed class DeletedEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>>, FileSystemEventHandler>
    {
      internal static readonly CatalogIndex.DeletedEventFactory Instance = new CatalogIndex.DeletedEventFactory();

      [DebuggerNonUserCode]
      internal DeletedEventFactory()
      {
      }

      public override FileSystemEventHandler Invoke(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
      {
        // Same wrapping again, for Deleted subscriptions.
        return new FileSystemEventHandler(new CatalogIndex.FileEventForwarderSecond(callback).Invoke);
      }
    }

    [Serializable]
    internal sealed class AttachRenamedHandler : FSharpFunc<RenamedEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal AttachRenamedHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      public override Unit Invoke(RenamedEventHandler eventDelegate)
      {
        this.watcher.Renamed += eventDelegate;
        return null;
      }
    }

    [Serializable]
    internal sealed class DetachRenamedHandler : FSharpFunc<RenamedEventHandler, Unit>
    {
      public FileSystemWatcher watcher;

      [DebuggerNonUserCode]
      internal DetachRenamedHandler(FileSystemWatcher watcher)
      {
        this.watcher = watcher;
      }

      public override Unit Invoke(RenamedEventHandler eventDelegate)
      {
        // Detaches a rename handler. It must be the same delegate instance that
        // AttachRenamedHandler added.
        this.watcher.Renamed -= eventDelegate;
        return null;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class RenamedEventForwarder
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<RenamedEventArgs, Unit>> callback;

      public RenamedEventForwarder(FSharpFunc<object, FSharpFunc<RenamedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, RenamedEventArgs e)
      {
        FSharpFunc<object, RenamedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal sealed class RenamedEventFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RenamedEventArgs, Unit>>, RenamedEventHandler>
    {
      internal static readonly CatalogIndex.RenamedEventFactory Instance = new CatalogIndex.RenamedEventFactory();

      [DebuggerNonUserCode]
      internal RenamedEventFactory()
      {
      }

      public override RenamedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RenamedEventArgs, Unit>> callback)
      {
        // Builds the RenamedEventHandler from the curried callback. The callback receives
        // RenamedEventArgs, so it can read the old and new paths.
        return new RenamedEventHandler(new CatalogIndex.RenamedEventForwarder(callback).Invoke);
      }
    }

    [Serializable]
    internal sealed class SourceConfigConverter : FSharpFunc<LibraryRoot, SourceConfig>
    {
      internal static readonly CatalogIndex.SourceConfigConverter Instance = new CatalogIndex.SourceConfigConverter();

      [DebuggerNonUserCode]
      internal SourceConfigConverter()
      {
      }

      /// <summary>
      /// Stateless mapping from a configured root to its source config through
      /// CatalogConfig.toSourceConfig. One shared Instance covers every caller.
      /// </summary>
      public override SourceConfig Invoke(LibraryRoot lr)
      {
        return CatalogConfig.toSourceConfig(lr);
      }
    }

    [Serializable]
    internal sealed class DebouncerFlush : OptimizedClosures.FSharpFunc<string, bool, Unit>
    {
      public CatalogIndex.IndexState state;

      [DebuggerNonUserCode]
      internal DebouncerFlush(CatalogIndex.IndexState state)
      {
        this.state = state;
      }

      /// <summary>
      /// Target of a debounced flush. The flag true means removal and comes from deletions and from
      /// the old side of renames. False means index and comes from creates, changes and the new
      /// side of renames.
      /// </summary>
      public override Unit Invoke(string path, bool isRemoval)
      {
        if (isRemoval)
        {
          this.state.RemovePath(path);
          return null;
        }
        this.state.IndexPath(path);
        return null;
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class InitialReconcileWorker
    {
      public ILogger logger;
      public CatalogIndex.IndexState state;
      public CancellationTokenSource cts;

      public InitialReconcileWorker(ILogger logger, CatalogIndex.IndexState state, CancellationTokenSource cts)
      {
        this.logger = logger;
        this.state = state;
        this.cts = cts;
      }

      /// <summary>
      /// Runs the startup reconcile with the token of the owning cancellation source. The object
      /// argument is ignored, which fits a thread-pool or timer callback signature.
      /// </summary>
      internal void Invoke(object _)
      {
        try
        {
          this.state.Reconcile(this.cts.Token);
        }
        catch (Exception ex)
        {
          // A failed reconcile is logged as a warning and not rethrown, so it does not bring down
          // the thread that ran it.
          LoggerExtensions.LogWarning(this.logger, ex, "Startup reconcile failed.", Array.Empty<object>());
        }
      }
    }

    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class RootScanTask
    {
      public ILogger logger;
      public CatalogIndex.IndexState state;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public CatalogIndex.Debouncer debouncer;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public object watcherGate;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<int> rootsGeneration;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<bool> disposed;
      public string full;
      public CancellationToken ct;

      public RootScanTask(
        ILogger logger,
        CatalogIndex.IndexState state,
        CatalogIndex.Debouncer debouncer,
        object watcherGate,
        FSharpRef<int> rootsGeneration,
        FSharpRef<bool> disposed,
        string full,
        CancellationToken ct)
      {
        this.logger = logger;
        this.state = state;
        this.debouncer = debouncer;
        this.watcherGate = watcherGate;
        this.rootsGeneration = rootsGeneration;
        this.disposed = disposed;
        this.full = full;
        this.ct = ct;
      }

      /// <summary>
      /// Starts watching one root, scans it, then records that a scan finished. The root path,
      /// state and shared cells come from the constructor.
      /// </summary>
      internal void Invoke(object _)
      {
        try
        {
          // Watching starts before the scan, so file changes made while the scan runs still
          // produce debounced events. The shared lock object and disposed flag go to WatchRoot
          // along with the root.
          CatalogIndex.WatchRoot(this.state, this.debouncer, this.watcherGate, this.disposed, this.full);
          // The scan honours the task's cancellation token.
          this.state.ScanRoot(this.full, this.ct);
          // The generation cell is shared with root handling and is locked for the increment. It
          // goes up only after WatchRoot and ScanRoot both return. A failed scan leaves it
          // unchanged.
          lock (this.rootsGeneration)
            this.rootsGeneration.contents = this.rootsGeneration.contents + 1;
          LoggerExtensions.LogInformation(this.logger, "Scan of {Root} finished.", new object[1]
          {
            this.full
          });
        }
        catch (Exception ex)
        {
          // Any failure from watching or scanning is logged with the root path as a warning and
          // not rethrown.
          LoggerExtensions.LogWarning(this.logger, ex, "Scan of {Root} failed.", new object[1]
          {
            this.full
          });
        }
      }
    }

    [Serializable]
    internal sealed class RootConfigMapper : FSharpFunc<LibraryRoot, SourceConfig>
    {
      internal static readonly CatalogIndex.RootConfigMapper Instance = new CatalogIndex.RootConfigMapper();

      [DebuggerNonUserCode]
      internal RootConfigMapper()
      {
      }

      public override SourceConfig Invoke(LibraryRoot lr)
      {
        return CatalogConfig.toSourceConfig(lr);
      }
    }

    [Serializable]
    internal sealed class PathTupleHandler : FSharpFunc<Tuple<string, bool>, Unit>
    {
      public ILogger logger;
      public CatalogIndex.IndexState state;
      public FSharpRef<int> rootsGeneration;

      [DebuggerNonUserCode]
      internal PathTupleHandler(
        ILogger logger,
        CatalogIndex.IndexState state,
        FSharpRef<int> rootsGeneration)
      {
        this.logger = logger;
        this.state = state;
        this.rootsGeneration = rootsGeneration;
      }

      /// <summary>
      /// Passes a (path, flag) request to HandleAddRoot along with the logger, state and the shared
      /// generation counter.
      /// </summary>
      public override Unit Invoke(Tuple<string, bool> request)
      {
        CatalogIndex.HandleAddRoot(this.logger, this.state, this.rootsGeneration, request);
        return null;
      }
    }

    [Serializable]
    internal sealed class SourceConfigConverterSecond : FSharpFunc<LibraryRoot, SourceConfig>
    {
      internal static readonly CatalogIndex.SourceConfigConverterSecond Instance = new CatalogIndex.SourceConfigConverterSecond();

      [DebuggerNonUserCode]
      internal SourceConfigConverterSecond()
      {
      }

      public override SourceConfig Invoke(LibraryRoot lr)
      {
        return CatalogConfig.toSourceConfig(lr);
      }
    }

    [Serializable]
    internal sealed class RootRemovalMatcher : FSharpFunc<RootRemovalRun, bool>
    {
      public string root;

      [DebuggerNonUserCode]
      internal RootRemovalMatcher(string root)
      {
        this.root = root;
      }

      /// <summary>
      /// Matches a removal run only when its cbd flag is set and its caz value equals the root.
      /// </summary>
      public override bool Invoke(RootRemovalRun r)
      {
        // The comparison is ordinal and ignores case, so a run recorded as C:\Photos matches the
        // root c:\photos. The flag is checked first, so an unflagged run never matches.
        return r.cbd && r.caz.Equals(this.root, StringComparison.OrdinalIgnoreCase);
      }
    }

    [Serializable]
    internal sealed partial class DroppedCountApplier : FSharpFunc<RootRemovalRun, RootRemovalRun>
    {
      /// <summary>
      /// Reference cell holding the dropped count, shared with whoever built this applier so that
      /// it can read the count afterwards.
      /// </summary>
      public FSharpRef<int> dropped;

      [DebuggerNonUserCode]
      internal DroppedCountApplier(FSharpRef<int> dropped)
      {
        this.dropped = dropped;
      }
    }
  }
}
