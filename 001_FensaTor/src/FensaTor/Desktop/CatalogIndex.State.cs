/*
 * Keeps the artifact catalogue in two places: in memory, as concurrent dictionaries from path to
 * record and from id to path, and in a LiteDB collection. It also holds the registered roots with
 * their watchers, scan runs and scan lanes. Indexing reads a file header under the compute
 * throttle, builds a record, applies root hints and the equipment group, writes it to memory and
 * then to the database, logs a mutation under the gate and notifies subscribers. Removing a path
 * keeps a tombstoned record, while dropping by id deletes it outright. Records are immutable and
 * are changed only through copyRecord, which rebuilds them by reflection. Root entries, scan-run
 * maps and the mutation queue are guarded by one gate, and lanes by their own lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using LiteDB;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static FensaTor.PreProcessing.Statistics;

namespace FensaTor.Desktop
{
    public static partial class CatalogIndex
    {
        /// <summary>
        /// The constructor with the most parameters is taken as the full record constructor. Every
        /// record field must appear as one of its parameters, with a property of the same name, for
        /// copyRecord to rebuild a record.
        /// </summary>
        static readonly ConstructorInfo recordCtor = typeof(ArtifactRecord).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
        /// <summary>
        /// Cached once, so each copy reuses the parameter order instead of reflecting again.
        /// </summary>
        static readonly ParameterInfo[] recordParams = recordCtor.GetParameters();

        /// <summary>
        /// A copy of [r] with the named fields replaced (F#'s { r with ... }); the names are the
        /// record's field names.
        /// </summary>
        internal static ArtifactRecord copyRecord(ArtifactRecord r, params (string field, object value)[] changes)
        {
            // For each constructor parameter, in order, the first change with that name wins. For
            // example, copyRecord(r, ("bwv", Some "g1")) passes Some "g1" for bwv and reads every
            // other argument from r.
            object[] args = recordParams.Select(p =>
            {
                foreach (var (field, value) in changes)
                    if (field == p.Name)
                        return value;
                // Fields with no change are read from r's property of the same name. A change
                // whose name matches no parameter never reaches the constructor.
                return typeof(ArtifactRecord).GetProperty(p.Name).GetValue(r);
            }).ToArray();
            // A new instance is built; r itself is left as it was.
            return (ArtifactRecord)recordCtor.Invoke(args);
        }

        /// <summary>The record with the pixel statistics of a decoded sample of w × h pixels.</summary>
        internal static ArtifactRecord withTileStats(ArtifactRecord r, PixelStats stats, int w, int h) =>
            copyRecord(r, ("bww", FSharpOption<int>.Some(w)), ("bwx", FSharpOption<int>.Some(h)),
                ("bwz", FSharpOption<double>.Some(stats.Min)), ("bxa", FSharpOption<double>.Some(stats.Max)),
                ("bxb", FSharpOption<double>.Some(stats.Mean)), ("bxc", FSharpOption<double>.Some(stats.Median)),
                ("bxd", FSharpOption<double>.Some(stats.StdDev)), ("bxe", FSharpOption<double>.Some(stats.MAD)));

        /// <summary>The record with a star summary, and the input and detector version it came from.</summary>
        internal static ArtifactRecord withStars(ArtifactRecord r, Stars.StarSummary summary, string input, string version) =>
            copyRecord(r, ("bxj", FSharpOption<int>.Some(summary.StarCount)), ("bxk", summary.Fwhm), ("bxl", summary.Hfr), ("bxm", summary.Eccentricity),
                ("bxr", FSharpOption<string>.Some(input)), ("bxs", FSharpOption<string>.Some(version)));

        /// <summary>True when the stored record still describes the file: same path, size and write time.</summary>
        internal static bool unchanged(ArtifactRecord r, FileIdentity curr) =>
            string.Equals(r.buy, curr.Path) && r.buz == curr.Size && DateTime.Equals(r.bva, curr.MTimeUtc);

        /// <summary>
        /// Sets bwv to Some of the group's id, the same field Index_groupHint sets from a bare id
        /// string.
        /// </summary>
        internal static ArtifactRecord Index_assignGrouping(ArtifactRecord r, StoredEquipmentGroup g, Unit unitVar) =>
            copyRecord(r, ("bwv", FSharpOption<string>.Some(g.Id)));

        /// <summary>
        /// Stores the subtype in bvd as a plain string, not wrapped in an option like the other
        /// setters' values.
        /// </summary>
        internal static ArtifactRecord Index_kindHint(ArtifactRecord r, string subtype, Unit unitVar) =>
            copyRecord(r, ("bvd", subtype));

        internal static ArtifactRecord Index_groupHint(ArtifactRecord r, string gid, Unit unitVar) =>
            copyRecord(r, ("bwv", FSharpOption<string>.Some(gid)));

        /// <summary>
        /// Returns the position of key in orderedKeys, comparing case-insensitively with trailing
        /// slashes and backslashes trimmed from both sides. For example, ["C:/a", "D:/b/"] with key
        /// "d:/B" gives 1. A key that is not listed gives int.MaxValue, so it sorts after every
        /// listed root.
        /// </summary>
        internal static int RootOrderIndex(FSharpList<string> orderedKeys, string key)
        {
            int i = 0;
            foreach (string k in orderedKeys)
            {
                if (string.Equals(k.TrimEnd('/', '\\'), key.TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase))
                    return i;
                i++;
            }
            return int.MaxValue;
        }

        /// <summary>Starts the watcher of a local root that has none yet, unless the catalogue is disposed.</summary>
        internal static void WatchRoot(IndexState state, Debouncer debouncer, object watcherGate, FSharpRef<bool> disposed, string root)
        {
            // The disposed check and the watcher start happen under one lock, so they cannot be
            // split by a concurrent change to disposed made under the same gate.
            lock (watcherGate)
            {
                if (disposed.contents)
                    return;
                RootEntry entry = state.EntryFor(root);
                // Does nothing for unknown roots, roots that already have a watcher, and
                // cloud-kind roots.
                if (entry == null || entry.Watcher != null || StorageSource.isCloudKind(entry.Kind))
                    return;
                // SetWatcher takes the state's own gate, which is separate from watcherGate.
                state.SetWatcher(root, startWatcher(root, entry.Recursive, debouncer));
            }
        }

        /// <summary>Starts a background run that drops every record under [root] (live and deleted).</summary>
        internal static void huy(ILogger logger, IndexState state, CancellationTokenSource cts, ConcurrentDictionary<string, RootRemovalRun> removalRuns, object removalGate, string kind, string root, FSharpFunc<Unit, Unit> afterDrop)
        {
            // Snapshots the ids of every record under the root, tombstoned ones included, before
            // the run is registered. The run's total is therefore fixed at this count.
            FSharpList<string> ids = SeqModule.ToList(state.byPath.Values.Where(new RecordRootPrefixFilter(root).Invoke).Select(r => r.bux));
            RootRemovalRun run;
            lock (removalGate)
            {
                // The run starts with the count of ids as its total, zero done and the running
                // flag set. It is stored under its fresh id (cay) so that progress readers can
                // look it up while the job works.
                run = new RootRemovalRun(Guid.NewGuid().ToString("N"), root, kind, ids.Length, 0, true, DateTime.UtcNow, null, null);
                removalRuns[run.cay] = run;
            }
            // The drop runs on a thread-pool thread, so huy returns as soon as the run is
            // registered.
            ThreadPool.QueueUserWorkItem(new WaitCallback(new RootDropJob(logger, state, cts, removalRuns, kind, root, afterDrop, ids, run).Invoke));
            // A removed root's scan digests go with it.
            if (kind == "remove")
                FSharpFunc<string, int>.InvokeFast(scanTombstoneSink, root, 0);
        }

        /// <summary>Persists a root's intake rules and applies them to future intake.</summary>
        internal static void hve(ILogger logger, IndexState state, Tuple<string, FSharpList<IntakeRule>> tupledArg)
        {
            // The root comes from the tuple's first item and the rules from its second.
            string root = tupledArg.Item1;
            // Rules are normalised once, so the persisted config and the in-memory entry hold the
            // same list.
            FSharpList<IntakeRule> rules = IntakeRules.normalize(tupledArg.Item2);
            CatalogConfig.setRules(root, rules);
            // SetRootRules goes through withEntry, so an unregistered root still has its rules
            // persisted but has no in-memory entry to update.
            state.SetRootRules(root, rules);
            logger.LogInformation("SetRules: {Root} → {Count} rule(s) (forward-only; existing records untouched).", root, rules.Length);
        }

        internal partial class ScanLane
        {
            /// <summary>
            /// Writes the completion time into a 64-slot ring, where ringNext wraps and ringCount
            /// stops growing at the ring's length. After 70 completions, ringNext is 6 and
            /// ringCount is 64.
            /// </summary>
            internal void RecordCompletion()
            {
                lock (ringGate)
                {
                    ring[ringNext] = DateTime.UtcNow;
                    ringNext = (ringNext + 1) % ring.Length;
                    ringCount = Math.Min(ringCount + 1, ring.Length);
                }
                // The running total is kept outside the ring lock with an atomic increment, so it
                // keeps counting past the ring's size.
                Interlocked.Increment(ref completed);
            }
        }

        internal partial class Debouncer
        {
            internal Debouncer(FSharpFunc<string, FSharpFunc<bool, Unit>> onFlush)
            {
                this.onFlush = onFlush;
                // Keys are compared ordinally, so two paths that differ only in case get separate
                // timers.
                pending = new ConcurrentDictionary<string, Tuple<Timer, FSharpRef<bool>>>(StringComparer.Ordinal);
                gate = new object();
            }

            /// <summary>
            /// (Re)arms the path's timer; the flush runs DebounceMs after the last event. The latest
            /// event decides whether the flush indexes or removes the path.
            /// </summary>
            internal void Schedule(string path, bool isRemoval)
            {
                // The lock makes lookup-or-create atomic, so two first events for the same path
                // cannot both create a timer.
                lock (gate)
                {
                    if (pending.TryGetValue(path, out Tuple<Timer, FSharpRef<bool>> entry))
                    {
                        // The latest event decides the flush's action. A create followed by a
                        // delete within the window flushes as a removal.
                        entry.Item2.contents = isRemoval;
                        // Pushes the single deadline back to DebounceMs from this event.
                        entry.Item1.Change(DebounceMs, Timeout.Infinite);
                        return;
                    }
                    var flag = new FSharpRef<bool>(isRemoval);
                    // The timer is created disarmed and is armed only after its entry is in
                    // pending.
                    var timer = new Timer(new TimerCallback(new DebounceFlush(this, path, flag).Invoke), null, Timeout.Infinite, Timeout.Infinite);
                    pending[path] = Tuple.Create(timer, flag);
                    timer.Change(DebounceMs, Timeout.Infinite);
                }
            }

            /// <summary>
            /// Disposes every pending timer and forgets the paths. A callback that has already
            /// started is not waited for.
            /// </summary>
            internal void Dispose()
            {
                lock (gate)
                {
                    foreach (var kv in pending)
                        kv.Value.Item1.Dispose();
                    pending.Clear();
                }
            }
        }

        internal partial class IndexState
        {
            /// <summary>
            /// Builds empty in-memory maps, loads every stored duplicate alias keyed by its Path,
            /// and creates one root entry per configured root, keyed by the root's id.
            /// </summary>
            internal IndexState(LiteDatabase db, EquipmentStore equip, ILogger logger, FSharpList<LibraryRoot> roots)
            {
                this.db = db;
                this.equipment = equip;
                this.logger = logger;
                byPath = new ConcurrentDictionary<string, ArtifactRecord>(StringComparer.Ordinal);
                byId = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
                dupAliases = new ConcurrentDictionary<string, CatalogStore.DuplicateAlias>(StringComparer.Ordinal);
                // A later alias with the same Path overwrites an earlier one in the map.
                foreach (CatalogStore.DuplicateAlias a in db.GetCollection<CatalogStore.DuplicateAlias>(CatalogStore.AliasCollectionName, BsonAutoId.ObjectId).FindAll())
                    dupAliases[a.Path] = a;
                subscribers = new ConcurrentDictionary<int, FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>>>();
                gate = new object();
                mutationRing = new Queue<MutationEvent>();
                // Root keys are compared case-insensitively, unlike record paths, which are
                // ordinal.
                rootEntries = new Dictionary<string, RootEntry>(StringComparer.OrdinalIgnoreCase);
                foreach (LibraryRoot root in roots)
                    rootEntries[root.id] = newEntry(root.recursive, root.scan, root.location, root.hint, root.group_id, root.categories, root.subtypes);
                scanRuns = new Dictionary<string, ScanRunInfo>();
                scanCommitted = new Dictionary<string, HashSet<string>>();
                scanMaps = new Dictionary<string, StructuralMap.Builder>();
                scanLanes = new Dictionary<string, ScanLane>(StringComparer.OrdinalIgnoreCase);
                laneGate = new object();
                // Changes found on disk (watcher, scans) are External; edits made through the
                // catalogue's own functions are Local.
                notify = new CatalogDeltaForwarder { @this = this, origin = DeltaOrigin.External };
                notifySelf = new CatalogDeltaRelay { @this = this, origin = DeltaOrigin.Local };
            }

            /// <summary>
            /// Null rules, categories and subtypes become empty lists, and a null or empty kind
            /// becomes the local kind. Hints are kept as given, where null means none.
            /// </summary>
            internal static RootEntry newEntry(bool recursive, FSharpList<IntakeRule> rules, string kind, FSharpOption<string> hint, FSharpOption<string> groupHint, FSharpList<string> categories, FSharpList<string> subtypes) =>
                new RootEntry
                {
                    Recursive = recursive,
                    Rules = rules ?? FSharpList<IntakeRule>.Empty,
                    Kind = string.IsNullOrEmpty(kind) ? StorageSource.LocalKind : kind,
                    Hint = hint,
                    EquipmentGroupHint = groupHint,
                    ScopeCategories = categories ?? FSharpList<string>.Empty,
                    ScopeSubtypes = subtypes ?? FSharpList<string>.Empty,
                };

            /// <summary>
            /// Each subscriber receives the delta and the origin. A subscriber that throws is
            /// logged, and the others are still called.
            /// </summary>
            internal void notifyWith(DeltaOrigin origin, CatalogDelta delta)
            {
                foreach (var handler in subscribers.Values)
                {
                    try
                    {
                        FSharpFunc<CatalogDelta, DeltaOrigin>.InvokeFast(handler, delta, origin);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "A catalogue subscriber failed.");
                    }
                }
            }

            /// <summary>
            /// Tries the key with trailing separators trimmed, then the raw key, so "C:\x\" finds
            /// an entry stored as "C:\x".
            /// </summary>
            internal RootEntry EntryFor(string root)
            {
                lock (gate)
                    return rootEntries.TryGetValue(root.TrimEnd('/', '\\'), out RootEntry e) || rootEntries.TryGetValue(root, out e) ? e : null;
            }

            /// <summary>
            /// Copies the entries under the gate, so callers can filter and sort without holding
            /// the lock.
            /// </summary>
            KeyValuePair<string, RootEntry>[] entries()
            {
                lock (gate)
                    return rootEntries.ToArray();
            }

            internal string KindOf(string root)
            {
                // Takes the kind of the first matching root in the order set by
                // RootKeyLengthOrderer. A path under no root counts as local.
                var hit = entries().Where(new RootPrefixCheck(root).Invoke).OrderBy(kv => kv, Comparer<KeyValuePair<string, RootEntry>>.Create(RootKeyLengthOrderer.Instance.Invoke)).ToArray();
                return hit.Length == 0 ? StorageSource.LocalKind : hit[0].Value.Kind;
            }

            /// <summary>The verdict of the most specific root with an opinion: Some None = excluded, Some (Some h) = hinted.</summary>
            FSharpOption<FSharpOption<string>> verdictFor(string path) =>
                SeqModule.TryPick(new RootHintSelector(path),
                    entries().Where(new RootPrefixMatcher(path).Invoke).OrderBy(kv => kv, Comparer<KeyValuePair<string, RootEntry>>.Create(RootKeyLengthComparer.Instance.Invoke)));

            /// <summary>
            /// A path is excluded only when the chosen verdict is Some None.
            /// </summary>
            internal bool IsExcludedPath(string path)
            {
                FSharpOption<FSharpOption<string>> v = verdictFor(path);
                // A null v means no root had an opinion, so the path is not excluded.
                return v != null && v.Value == null;
            }

            /// <summary>
            /// Returns None both when no root has an opinion and when the path is excluded.
            /// </summary>
            internal FSharpOption<string> HintForPath(string path)
            {
                FSharpOption<FSharpOption<string>> v = verdictFor(path);
                return v == null ? null : v.Value;
            }

            /// <summary>
            /// Takes the first matching root's group hint even when that hint is None; it does not
            /// fall through to other roots as verdictFor does.
            /// </summary>
            internal FSharpOption<string> GroupHintForPath(string path)
            {
                var hit = entries().Where(new RootEntryPrefixMatcher(path).Invoke).OrderBy(kv => kv, Comparer<KeyValuePair<string, RootEntry>>.Create(RootKeyLengthSorter.Instance.Invoke)).ToArray();
                return hit.Length == 0 ? null : hit[0].Value.EquipmentGroupHint;
            }

            /// <summary>
            /// Returns the first matching root's category and subtype scope, or two empty lists
            /// when no root matches.
            /// </summary>
            internal Tuple<FSharpList<string>, FSharpList<string>> ScopeForPath(string path)
            {
                var hit = entries().Where(new RootPrefixTest(path).Invoke).OrderBy(kv => kv, Comparer<KeyValuePair<string, RootEntry>>.Create(RootKeyLengthRanker.Instance.Invoke)).ToArray();
                return hit.Length == 0
                    ? Tuple.Create(FSharpList<string>.Empty, FSharpList<string>.Empty)
                    : Tuple.Create(hit[0].Value.ScopeCategories, hit[0].Value.ScopeSubtypes);
            }

            /// <summary>
            /// A record counts as tombstoned once bxt is set, as RemovePath does.
            /// </summary>
            internal bool IsTombstonedPath(string path) =>
                byPath.TryGetValue(path, out ArtifactRecord r) && r.bxt != null;

            /// <summary>
            /// Reads the file's header and stores the record: Added for a new (or resurrected)
            /// path, Updated for a changed one, None when the stored record is current. A file that
            /// cannot be read is stored with status "Error" and the user-facing reason.
            /// </summary>
            internal FSharpOption<CatalogDelta> IndexWithIdentity(string path, long size, DateTime mtime, FSharpOption<string> runId, FSharpOption<CancellationToken> ct) =>
                indexFile(path, size, mtime, false, ct == null ? CancellationToken.None : ct.Value);

            /// <summary>
            /// A record counts as live only if it exists and is not tombstoned. An unchanged live
            /// file returns None, unless force is set, as ReindexArtifact does.
            /// </summary>
            FSharpOption<CatalogDelta> indexFile(string path, long size, DateTime mtime, bool force, CancellationToken ct)
            {
                byPath.TryGetValue(path, out ArtifactRecord existing);
                bool live = existing != null && existing.bxt == null;
                if (live && !force && unchanged(existing, new FileIdentity(path, size, mtime)))
                    return null;
                // A tombstoned path keeps its old id, so resurrecting it reuses the same database
                // document.
                string id = existing != null ? existing.bux : Guid.NewGuid().ToString("N");
                DateTime now = toBsonPrecision(DateTime.UtcNow);
                FSharpResult<FrameHeader, string> header;
                // Header reads share the compute governor's catalogue slots with the other work.
                using (scanComputeThrottle.Invoke(ct))
                    header = FrameFormats.readHeader(path);
                // A failed read is reported to the diagnostics sink at the "header" stage and is
                // still stored as a record.
                if (header.IsError)
                    classificationErrorSink.Invoke(new ClassificationErrorDiagnostic(path, "header", header.ErrorValue, now));
                // An unreadable file gets a record built from a zero-size, empty header, with bve
                // set to "Error", bvf holding the message, and bvh through bvk cleared.
                ArtifactRecord r = header.IsOk
                    ? CatalogScan.CreateArtifactRecord(id, path, size, mtime, now, header.ResultValue, null)
                    : copyRecord(CatalogScan.CreateArtifactRecord(id, path, size, mtime, now, new FrameHeader(0, 0, 0, SampleFormat.UInt16, FSharpList<FitsKeyword>.Empty, FSharpList<string>.Empty), null),
                        ("bve", "Error"), ("bvf", FSharpOption<string>.Some(header.ErrorValue)), ("bvh", null), ("bvi", null), ("bvj", null), ("bvk", null));
                // Hints apply only to readable headers, in this order: kind hint, then equipment
                // group hint, then group assignment.
                if (header.IsOk)
                    r = AssignEquipmentGroup(ApplyGroupHint(ApplyHint(r, HintForPath(path)), GroupHintForPath(path)));
                // Only a live predecessor passes on bwu and bxu; a resurrected path starts without
                // them.
                if (live)
                    // A rewritten file keeps the user's rejection.
                    r = copyRecord(r, ("bwu", existing.bwu), ("bxu", existing.bxu));
                // The diagnostic pairs the old and new size and write time with whether the old
                // record was "Ok" and the new status.
                if (live)
                    diagnosticSink.Invoke(new CatalogDeltaDiagnostic(path, r.bux, existing.buz, size, existing.bva, mtime, existing.bve == "Ok", r.bve));
                // Memory is updated before the database, and byId maps the id back to the path.
                byPath[path] = r;
                byId[r.bux] = path;
                // The upsert is keyed by the record's id, so a re-indexed path replaces its
                // document.
                db.GetCollection<ArtifactRecord>(CatalogStore.CollectionName, BsonAutoId.ObjectId).Upsert(new BsonValue(r.bux), r);
                CatalogDelta delta = live ? CatalogDelta.NewUpdated(r) : CatalogDelta.NewAdded(r);
                // mutationRing is a plain Queue, so it is written only under the gate.
                lock (gate)
                    recordMutation(live ? "updated" : "added", 1);
                // The notify forwarder tags the delta with the External origin.
                notify.Invoke(delta);
                return FSharpOption<CatalogDelta>.Some(delta);
            }

            /// <summary>Marks the record at [path] deleted (a tombstone) and raises Removed.</summary>
            internal FSharpOption<CatalogDelta> RemovePath(string path)
            {
                // The duplicate alias is dropped even when no live record exists for the path.
                dropAlias(path);
                // An unknown or already tombstoned path returns None, so repeated removals raise
                // only one Removed.
                if (!byPath.TryGetValue(path, out ArtifactRecord r) || r.bxt != null)
                    return null;
                // The record stays in byPath, with the same id in byId, and gains a deletion time.
                ArtifactRecord gone = copyRecord(r, ("bxt", FSharpOption<DateTime>.Some(toBsonPrecision(DateTime.UtcNow))));
                byPath[path] = gone;
                db.GetCollection<ArtifactRecord>(CatalogStore.CollectionName, BsonAutoId.ObjectId).Upsert(new BsonValue(gone.bux), gone);
                CatalogDelta delta = CatalogDelta.NewRemoved(r.bux);
                lock (gate)
                    recordMutation("removed", 1);
                notify.Invoke(delta);
                return FSharpOption<CatalogDelta>.Some(delta);
            }

            /// <summary>Forgets the records with these ids entirely (memory and file).</summary>
            internal int DropByIds(FSharpList<string> ids)
            {
                // For each id, the remover returns a pair or None; the pair's first item is used
                // as the database key and as the Removed id.
                var remover = new PathToIdRemover { Index = this };
                var col = db.GetCollection<ArtifactRecord>(CatalogStore.CollectionName, BsonAutoId.ObjectId);
                int n = 0;
                foreach (string id in ids)
                {
                    FSharpOption<Tuple<string, string>> dropped = remover.Invoke(id);
                    // Ids that are not found are skipped and not counted.
                    if (dropped == null)
                        continue;
                    col.Delete(new BsonValue(dropped.Value.Item1));
                    notify.Invoke(CatalogDelta.NewRemoved(dropped.Value.Item1));
                    n++;
                }
                // One mutation entry holds the total count, which is logged even when it is zero.
                lock (gate)
                    recordMutation("dropped", n);
                return n;
            }

            /// <summary>Fills the session (night) date of records read before it was stored.</summary>
            internal int BackfillSessionDates()
            {
                var col = db.GetCollection<ArtifactRecord>(CatalogStore.CollectionName, BsonAutoId.ObjectId);
                int n = 0;
                foreach (var kv in byPath.ToArray())
                {
                    ArtifactRecord r = kv.Value;
                    // Records that already have bwq are left alone.
                    if (r.bwq != null)
                        continue;
                    // When bwp is set, twelve hours are taken off before the date is kept, so
                    // 03:00 belongs to the previous day's night and 14:00 to the same day; the
                    // kind is forced to Utc. Otherwise, bvm and bvs go through
                    // Grouping.sessionDateFromUtc.
                    FSharpOption<DateTime> night = r.bwp != null
                        ? FSharpOption<DateTime>.Some(DateTime.SpecifyKind(r.bwp.Value.AddHours(-12).Date, DateTimeKind.Utc))
                        : r.bvm != null ? Grouping.sessionDateFromUtc(r.bvm.Value, r.bvs) : null;
                    // Records with neither source time stay unfilled.
                    if (night == null)
                        continue;
                    ArtifactRecord filled = copyRecord(r, ("bwq", night));
                    byPath[kv.Key] = filled;
                    // Records are written back one by one, with no delta notification and no
                    // mutation entry.
                    col.Upsert(new BsonValue(filled.bux), filled);
                    n++;
                }
                return n;
            }

            internal void SetWatcher(string root, FSharpOption<FileSystemWatcher> watcher)
            {
                lock (gate)
                {
                    // EntryFor takes the gate again, which Monitor allows on the same thread.
                    RootEntry e = EntryFor(root);
                    if (e != null)
                        e.Watcher = watcher;
                    else if (watcher != null)
                        watcher.Value.Dispose();
                }
            }

            internal bool TryAddRoot(string root, bool recursive, FSharpList<string> excludes)
            {
                lock (gate)
                {
                    // Only an exact key match, ignoring case, counts as already registered; a form
                    // with a trailing separator would be added as a new root.
                    if (rootEntries.ContainsKey(root))
                        return false;
                    // The new root is local, with rules built only from the excludes and with no
                    // hints or scope.
                    rootEntries[root] = newEntry(recursive, IntakeRules.replaceExcludes(FSharpList<IntakeRule>.Empty, excludes), StorageSource.LocalKind, null, null, null, null);
                    return true;
                }
            }

            /// <summary>Unregisters a root and stops its watcher; the stopped watcher is returned.</summary>
            internal FSharpOption<FileSystemWatcher> RemoveRootEntry(string root)
            {
                lock (gate)
                {
                    // Matches with sameRoot on both forms with trailing separators trimmed, so
                    // "D:\lib\" removes "D:\lib".
                    string key = rootEntries.Keys.FirstOrDefault(k => sameRoot(k.TrimEnd('/', '\\'), root.TrimEnd('/', '\\')));
                    if (key == null)
                        return null;
                    RootEntry e = rootEntries[key];
                    rootEntries.Remove(key);
                    // Cancels any running scan and disposes the watcher; the watcher that is
                    // returned is already disposed.
                    if (e.ScanCts != null)
                        e.ScanCts.Value.Cancel();
                    if (e.Watcher != null)
                        e.Watcher.Value.Dispose();
                    return e.Watcher;
                }
            }

            /// <summary>
            /// Runs f on the entry under the gate; an unknown root makes this a no-op.
            /// </summary>
            void withEntry(string root, Action<RootEntry> f)
            {
                lock (gate)
                {
                    RootEntry e = EntryFor(root);
                    if (e != null)
                        f(e);
                }
            }

            internal void StopScan(string root) => withEntry(root, e => { if (e.ScanCts != null) e.ScanCts.Value.Cancel(); });

            internal void SetRootHint(string root, FSharpOption<string> hint) => withEntry(root, e => e.Hint = hint);

            internal void SetRootGroupHint(string root, FSharpOption<string> hint) => withEntry(root, e => e.EquipmentGroupHint = hint);

            internal void SetRootScope(string root, FSharpList<string> categories, FSharpList<string> subtypes) =>
                withEntry(root, e => { e.ScopeCategories = categories; e.ScopeSubtypes = subtypes; });

            internal void SetRootRules(string root, FSharpList<IntakeRule> rules) => withEntry(root, e => e.Rules = rules);

            internal ScanLane laneFor(string kind, string root, int size)
            {
                // Lanes are shared by device key, so roots on the same device share one semaphore.
                string key = deviceKeyOf(kind, root);
                lock (laneGate)
                {
                    if (!scanLanes.TryGetValue(key, out ScanLane lane))
                    {
                        // The size only matters when the lane is first created, with a minimum of
                        // 1; later calls get the existing lane at its original width.
                        int width = Math.Max(1, size);
                        lane = new ScanLane
                        {
                            size = width,
                            kind = StorageSource.isCloudKind(kind) ? "cloud" : isNetworkPath(root) ? "network" : "local",
                            key = key,
                            gate = new SemaphoreSlim(width, width),
                            ring = new DateTime[64],
                            ringGate = new object(),
                        };
                        scanLanes[key] = lane;
                    }
                    return lane;
                }
            }

            /// <summary>
            /// A new run is registered in all three run maps under one lock, so readers never see
            /// it partly registered.
            /// </summary>
            internal string BeginScanRun(string root, string trigger)
            {
                string runId = Guid.NewGuid().ToString("N");
                lock (gate)
                {
                    scanRuns[runId] = new ScanRunInfo(runId, root, trigger, DateTime.UtcNow, true, false, 0);
                    scanCommitted[runId] = new HashSet<string>();
                    scanMaps[runId] = new StructuralMap.Builder(root);
                }
                return runId;
            }

            /// <summary>
            /// Marks the run as stopped while keeping its counts; the committed ids and the map
            /// remain until ReleaseScanRun. An unknown run id is ignored.
            /// </summary>
            internal void EndScanRun(string runId, bool cancelled)
            {
                lock (gate)
                {
                    if (scanRuns.TryGetValue(runId, out ScanRunInfo r))
                        scanRuns[runId] = new ScanRunInfo(r.RunId, r.RootPath, r.Kind, r.StartedAt, false, cancelled, r.ArchivedSkipped);
                }
            }

            internal FSharpOption<StructuralMap.Builder> ScanMapBuilder(string runId)
            {
                lock (gate)
                    return scanMaps.TryGetValue(runId, out StructuralMap.Builder b) ? FSharpOption<StructuralMap.Builder>.Some(b) : null;
            }

            /// <summary>
            /// Duplicate ids collapse in the set; commits to a released or unknown run are ignored.
            /// </summary>
            internal void CommitToScanRun(string runId, string artifactId)
            {
                lock (gate)
                {
                    if (scanCommitted.TryGetValue(runId, out HashSet<string> ids))
                        ids.Add(artifactId);
                }
            }

            /// <summary>
            /// ScanRunInfo is replaced rather than changed in place, adding one to ArchivedSkipped.
            /// </summary>
            internal void BumpScanRunArchived(string runId)
            {
                lock (gate)
                {
                    if (scanRuns.TryGetValue(runId, out ScanRunInfo r))
                        scanRuns[runId] = new ScanRunInfo(r.RunId, r.RootPath, r.Kind, r.StartedAt, r.IsRunning, r.IsInterrupted, r.ArchivedSkipped + 1);
                }
            }

            internal void ReleaseScanRun(string runId)
            {
                // releaseScanRunUnsafe expects the gate to be held, which this wrapper provides.
                lock (gate)
                    releaseScanRunUnsafe(runId);
            }

            internal FSharpList<ScanRunInfo> ScanRuns()
            {
                lock (gate)
                    return SeqModule.ToList(SeqModule.SortWith(ScanRunOrderComparer.Instance, scanRuns.Values.ToArray()));
            }

            /// <summary>
            /// Picks the first run for the root in the order set by ScanRunDateDescendingComparer,
            /// whether running or finished, and returns its map's nodes if that map is still kept.
            /// </summary>
            internal FSharpOption<FSharpList<StructuralMapNode>> LiveScanMap(string root)
            {
                lock (gate)
                {
                    ScanRunInfo run = SeqModule.SortWith(ScanRunDateDescendingComparer.Instance, scanRuns.Values.Where(new SameRootRunSelector(this, root).Invoke).ToArray()).FirstOrDefault();
                    return run != null && scanMaps.TryGetValue(run.RunId, out StructuralMap.Builder b)
                        ? FSharpOption<FSharpList<StructuralMapNode>>.Some(b.Nodes())
                        : null;
                }
            }

            /// <summary>Claims a scan of [root]: None when the root is unknown or already scanning.</summary>
            internal FSharpOption<CancellationToken> BeginScan(string root, CancellationToken token)
            {
                lock (gate)
                {
                    RootEntry e = EntryFor(root);
                    if (e == null || e.IsScanning)
                        return null;
                    // The token is linked to the caller's, so either the caller or
                    // StopScan/RemoveRootEntry can cancel the scan.
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
                    e.ScanCts = FSharpOption<CancellationTokenSource>.Some(cts);
                    e.IsScanning = true;
                    // Claiming a scan also clears the paused state and any earlier error.
                    e.Paused = false;
                    e.ErrorMessage = null;
                    return FSharpOption<CancellationToken>.Some(cts.Token);
                }
            }

            /// <summary>Walks one root on request ("scan"), then marks records of vanished files deleted.</summary>
            internal void ScanRoot(string root, CancellationToken ct)
            {
                // Expects BeginScan to have set IsScanning; whatever happens, the finally block
                // clears it and the scan's source.
                RootEntry e = EntryFor(root);
                if (e == null)
                    return;
                try
                {
                    lock (gate)
                    {
                        // The counters are reset before the walk, because RootProgress only adds
                        // to them.
                        e.Indexed = 0;
                        e.Total = 0;
                    }
                    WalkRoot(root, e.Recursive, e.Rules, e.Kind, "scan", new RootProgress(e), ct);
                    // A cancelled walk skips the sweep, so files the walk never reached are not
                    // tombstoned.
                    if (!ct.IsCancellationRequested)
                        sweepMissing(root);
                    lock (gate)
                        e.HasBeenScanned = true;
                }
                catch (Exception ex)
                {
                    // The error is recorded on the root for display and is rethrown to the caller.
                    lock (gate)
                        e.ErrorMessage = FSharpOption<string>.Some(ex.Message);
                    throw;
                }
                finally
                {
                    lock (gate)
                    {
                        e.IsScanning = false;
                        e.ScanCts = null;
                    }
                }
            }

            /// <summary>Walks every root in parallel; roots whose walk completed get vanished files marked deleted.</summary>
            internal void Reconcile(CancellationToken ct)
            {
                // Paused roots are not walked; each starter yields a tuple whose first item is the
                // root.
                var walks = entries().Where(kv => !kv.Value.Paused)
                    .Select(kv => new WalkRootStarter { Index = this, CancelToken = ct }.Invoke(Tuple.Create(kv.Key, kv.Value.Recursive, kv.Value.Rules, kv.Value.Kind)))
                    .ToArray();
                // If any walk faults, WaitAll throws an AggregateException and no root is swept.
                Task.WaitAll(walks.Select(WalkTaskSelector.Instance.Invoke).ToArray());
                if (ct.IsCancellationRequested)
                    return;
                // Only walks that pass DirectoryExistsCheck are swept, so a root whose folder is
                // missing does not have all its records marked deleted.
                foreach (var walk in walks.Where(DirectoryExistsCheck.Instance.Invoke))
                    sweepMissing(walk.Item1);
                lock (gate)
                {
                    // Every registered entry is marked as scanned, including paused ones that were
                    // not walked.
                    foreach (var kv in rootEntries)
                        kv.Value.HasBeenScanned = true;
                }
            }

            void sweepMissing(string root)
            {
                // Cloud-kind roots are never swept; only live records whose file no longer exists
                // are tombstoned.
                foreach (ArtifactRecord r in LiveRecordsUnderRoot(root))
                {
                    if (!StorageSource.isCloudKind(KindOf(root)) && !File.Exists(r.buy))
                        RemovePath(r.buy);
                }
            }

            /// <summary>Re-reads one record's file, even if it looks unchanged.</summary>
            internal FSharpOption<CatalogDelta> ReindexArtifact(string artifactId)
            {
                // An unknown id returns None, and a file that has vanished is tombstoned instead
                // of re-read.
                FSharpOption<Tuple<string, ArtifactRecord>> found = PathFor(artifactId);
                if (found == null)
                    return null;
                var fi = new FileInfo(found.Value.Item1);
                if (!fi.Exists)
                    return RemovePath(found.Value.Item1);
                // Re-reads with force, using the file's current length and write time.
                return indexFile(fi.FullName, fi.Length, toBsonPrecision(fi.LastWriteTimeUtc), true, CancellationToken.None);
            }

            /// <summary>
            /// Retries live records whose status is not "Ok", after snapshotting them because
            /// re-indexing writes byPath. A vanished file yields Removed, which is Some, so it
            /// counts toward the total.
            /// </summary>
            internal int RetryErrored() =>
                byPath.Values.Where(r => r.bxt == null && !string.Equals(r.bve, "Ok")).ToArray()
                    .Count(r => ReindexArtifact(r.bux) != null);

            /// <summary>
            /// Applies f to the record with this id and saves it, through WriteStats when stats is
            /// set and through Replace otherwise. An unknown id returns false.
            /// </summary>
            bool update(string id, FSharpFunc<ArtifactRecord, ArtifactRecord> f, bool stats)
            {
                FSharpOption<ArtifactRecord> r = ById(id);
                if (r == null)
                    return false;
                ArtifactRecord next = f.Invoke(r.Value);
                if (stats)
                    WriteStats(r.Value.buy, next);
                else
                    Replace(r.Value.buy, next);
                return true;
            }

            internal int SetRejected(FSharpList<string> ids, bool rejected)
            {
                // Rejecting sets bwu and marks bxu "user"; restoring clears both. n counts only
                // the ids that were found.
                int n = ids.Count(id => update(id, FuncConvert.FromFunc<ArtifactRecord, ArtifactRecord>(r =>
                    copyRecord(r, ("bwu", rejected), ("bxu", rejected ? FSharpOption<string>.Some("user") : null))), false));
                lock (gate)
                    recordMutation(rejected ? "rejected" : "restored", n);
                return n;
            }

            internal bool SetTileSize(string id, int tileSize) =>
                update(id, FuncConvert.FromFunc<ArtifactRecord, ArtifactRecord>(r => copyRecord(r, ("bwy", FSharpOption<int>.Some(tileSize)))), true);

            internal bool SetTileStats(string id, PixelStats stats, int sampleWidth, int sampleHeight) =>
                update(id, FuncConvert.FromFunc<ArtifactRecord, ArtifactRecord>(r => withTileStats(r, stats, sampleWidth, sampleHeight)), true);

            internal bool SetArtifactStars(string id, Stars.StarSummary summary, string input, string version) =>
                update(id, FuncConvert.FromFunc<ArtifactRecord, ArtifactRecord>(r => withStars(r, summary, input, version)), true);

            /// <summary>
            /// Like update, but returns the new record, or None for an unknown id.
            /// </summary>
            internal FSharpOption<ArtifactRecord> UpdateProperties(string id, ArtifactProperties props)
            {
                FSharpOption<ArtifactRecord> r = ById(id);
                if (r == null)
                    return null;
                ArtifactRecord next = ArtifactMutations.applyProperties(r.Value, props);
                Replace(r.Value.buy, next);
                return FSharpOption<ArtifactRecord>.Some(next);
            }

            internal bool ApplyRetroHintById(string id, string subtype) =>
                update(id, FuncConvert.FromFunc<ArtifactRecord, ArtifactRecord>(r => Index_kindHint(r, subtype, null)), false);

            /// <summary>Puts a night's frames taken with this instrument and telescope into an equipment group.</summary>
            internal int AssignSessionFrames(DateTime sessionDate, string equipmentGroupId, FSharpOption<string> instrument, FSharpOption<string> telescope)
            {
                // Regroups live records that pass SessionFrameMatcher for this night, instrument
                // and telescope, and returns how many were updated.
                var match = new SessionFrameMatcher(sessionDate, instrument, telescope);
                return byPath.Values.Where(r => r.bxt == null && match.Invoke(r)).ToArray()
                    .Count(r => update(r.bux, FuncConvert.FromFunc<ArtifactRecord, ArtifactRecord>(x => Index_groupHint(x, equipmentGroupId, null)), false));
            }

            internal FSharpList<ScanLaneDiagnostics> ScanLanes()
            {
                // Each lane counts the ring timestamps that pass RecentTimestampFilter and divides
                // them by 5.0 for a rate. The ring lock is taken inside laneGate.
                lock (laneGate)
                {
                    DateTime now = DateTime.UtcNow;
                    return SeqModule.ToList(scanLanes.Values.Select(l =>
                    {
                        int recent;
                        lock (l.ringGate)
                            recent = Enumerable.Range(0, l.ringCount).Select(i => ScanLaneTimestampAt(l, i)).Count(new RecentTimestampFilter(now).Invoke);
                        return new ScanLaneDiagnostics(l.key, l.kind, l.size, l.activeRoots, l.completed, recent, recent / 5.0);
                    }).ToArray());
                }
            }

            internal CatalogDiagnostics Diagnostics()
            {
                // Records are snapshotted outside the gate. The counts are live, tombstoned, and
                // live but not "Ok".
                ArtifactRecord[] all = byPath.Values.ToArray();
                lock (gate)
                    return new CatalogDiagnostics(all.Count(r => r.bxt == null), all.Count(r => r.bxt != null), all.Count(r => r.bxt == null && r.bve != "Ok"),
                        SeqModule.ToList(mutationRing.Select(m => $"{m.At:O} {m.Kind} {m.Count}").ToArray()),
                        SeqModule.ToList(rootEntries.Where(kv => kv.Value.IsScanning).Select(kv => kv.Key).ToArray()));
            }

            /// <summary>Status of every root for the library view, in registration order.</summary>
            internal FSharpList<RootStatus> RootStatuses() =>
                SeqModule.ToList(entries().Select(kv => new RootStatus(kv.Key)).ToArray());
        }

        /// <summary>Counts a scan's progress on its root entry (done, total).</summary>
        [Serializable]
        internal sealed class RootProgress : OptimizedClosures.FSharpFunc<int, int, Unit>
        {
            public RootEntry entry;

            internal RootProgress(RootEntry entry) { this.entry = entry; }

            /// <summary>
            /// Adds done and total as increments rather than absolute values; Interlocked lets
            /// parallel walkers report to the same entry.
            /// </summary>
            public override Unit Invoke(int done, int total)
            {
                Interlocked.Add(ref entry.indexed, done);
                Interlocked.Add(ref entry.total, total);
                return null;
            }
        }
    }
}
