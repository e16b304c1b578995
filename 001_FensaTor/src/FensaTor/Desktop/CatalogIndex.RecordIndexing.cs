/*
 * Keeps an in-memory catalog of artifact records, looked up by path and by id, and stores them in
 * the LiteDB "artifacts" collection; it also gives a three-case rule retro action value equality
 * and an ordering. Records reach the index through IndexPath or IndexObject. Both round the
 * modification time down to whole milliseconds and pass it to IndexWithIdentity.
 * AssignEquipmentGroup, ApplyHint and ApplyGroupHint each return a record with a grouping or kind
 * hint applied, or the input record unchanged. Id lookups go from byId to a path and then through
 * byPath to the record. Replace and WriteStats write to byPath, upsert into the database and then
 * raise a delta through notifySelf or notify.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.Extensions.Logging;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using FensaTor.PreProcessing;
using LiteDB;

#nullable enable
namespace FensaTor.Desktop
{
  public static partial class CatalogIndex
  {
    internal abstract partial class RuleRetroAction : global::System.IEquatable<global::FensaTor.Desktop.CatalogIndex.RuleRetroAction>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::FensaTor.Desktop.CatalogIndex.RuleRetroAction>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Orders by case tag first (exclude 0, hint 1, none 2), so any exclude sorts before any hint
      /// and any hint before none; two hints are then ordered by subtype.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        global::FensaTor.Desktop.CatalogIndex.RuleRetroAction objTyped = ((global::FensaTor.Desktop.CatalogIndex.RuleRetroAction)obj);
        if (this is null) {
          if ((object)objTyped is null) {
            return 0;
          }
          return -1;
        }
        else if ((object)objTyped is null) {
          return 1;
        }
        else {
          int tagThis;
          {
            // Tag mapping shared by CompareTo and both Equals methods; _RetroExclude falls into
            // the final 0 branch because it matches neither test.
            var active =         (this is CatalogIndex.RuleRetroAction._RetroNone)
        ? 2
        : (this is CatalogIndex.RuleRetroAction.RetroHint)
        ? 1
        : 0;

            tagThis = active;
          }
          int tagThat;
          {
            global::FensaTor.Desktop.CatalogIndex.RuleRetroAction item = objTyped;
            var active =         (item is CatalogIndex.RuleRetroAction._RetroNone)
        ? 2
        : (item is CatalogIndex.RuleRetroAction.RetroHint)
        ? 1
        : 0;

            tagThat = active;
          }
          if (tagThis == tagThat) {
            if (this is CatalogIndex.RuleRetroAction.RetroHint) {
              global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint b = (global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint)this;
              global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint b_ = (global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint)objTyped;
              // Ordinal comparison, so case counts and a null subtype sorts before any string; for
              // example "Bias" against "Dark" is negative because 'B' comes before 'D'.
              return global::System.String.CompareOrdinal(b._subtype, b_._subtype);
            }
            else {
              return 0;
            }
          }
          else {
            // The sign carries the order, for example exclude against none gives 0 - 2 = -2.
            return tagThis - tagThat;
          }
        }
      }

      /// <summary>
      /// Hints hash from their subtype; the two data-free cases hash to their tag, so every exclude
      /// gives 0 and every none gives 2, which keeps equal values on equal hashes.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if (this is null) {
          return 0;
        }
        else {
          if (this is CatalogIndex.RuleRetroAction.RetroHint) {
            int num = 1;
            global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint b = (global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint)this;
            // With num = 1 the shift term is (1 << 6) + (1 >> 2) = 64, so a hint whose subtype is
            // null hashes to -1640531527 + 0 + 64 = -1640531463.
            int rhs = ((-1640531527 + ((b._subtype == null) ? 0 : b._subtype.GetHashCode())) + ((num << 6) + (num >> 2)));
            return rhs;
          }
          return                                  (this is CatalogIndex.RuleRetroAction._RetroNone)
                              ? 2
                          : (this is CatalogIndex.RuleRetroAction.RetroHint)
                              ? 1
                          : 0;
        }
      }

      /// <summary>
      /// Routes the plain hash through the comparer overload so both hash paths give the same
      /// value.
      /// </summary>
      public sealed override int GetHashCode() {
        return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Reference identity short-cuts to true; otherwise the tags must match, and for hints the
      /// subtypes must also match.
      /// </summary>
      internal bool Equals(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction obj, global::System.Collections.IEqualityComparer comp) {
        if (this is null) {
          return obj is null;
        }
        else if ((object)this == (object)obj) {
          return true;
        }
        else if (obj is null) {
          return false;
        }
        else {
          int tagThis;
          {
            var active =         (this is CatalogIndex.RuleRetroAction._RetroNone)
        ? 2
        : (this is CatalogIndex.RuleRetroAction.RetroHint)
        ? 1
        : 0;

            tagThis = active;
          }
          int tagThat;
          {
            global::FensaTor.Desktop.CatalogIndex.RuleRetroAction item = obj;
            var active =         (item is CatalogIndex.RuleRetroAction._RetroNone)
        ? 2
        : (item is CatalogIndex.RuleRetroAction.RetroHint)
        ? 1
        : 0;

            tagThat = active;
          }
          if (tagThis == tagThat) {
            // Matching tags guarantee obj is also a hint whenever this is one, so the cast cannot
            // fail; cases without data are equal on tag alone.
            return this is not CatalogIndex.RuleRetroAction.RetroHint b || global::System.String.Equals(b._subtype, ((CatalogIndex.RuleRetroAction.RetroHint)obj)._subtype);
          }
          else {
            return false;
          }
        }
      }

      /// <summary>
      /// Any object that is not a RuleRetroAction, null included, is unequal.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        if (obj is global::FensaTor.Desktop.CatalogIndex.RuleRetroAction rHS) {
          return this.Equals(rHS, comp);
        }
        else {
          return false;
        }
      }

      /// <summary>
      /// Same rule as the comparer overload: exclude equals exclude, none equals none, and hints
      /// are equal only when String.Equals matches their subtypes ordinally.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction obj) {
        if (this is null) {
          return obj is null;
        }
        else if ((object)this == (object)obj) {
          return true;
        }
        else if (obj is null) {
          return false;
        }
        else {
          int tagThis;
          {
            var active =         (this is CatalogIndex.RuleRetroAction._RetroNone)
        ? 2
        : (this is CatalogIndex.RuleRetroAction.RetroHint)
        ? 1
        : 0;

            tagThis = active;
          }
          int tagThat;
          {
            global::FensaTor.Desktop.CatalogIndex.RuleRetroAction item = obj;
            var active =         (item is CatalogIndex.RuleRetroAction._RetroNone)
        ? 2
        : (item is CatalogIndex.RuleRetroAction.RetroHint)
        ? 1
        : 0;

            tagThat = active;
          }
          if (tagThis == tagThat) {
            if (this is CatalogIndex.RuleRetroAction.RetroHint b) {
              return global::System.String.Equals(b._subtype, ((CatalogIndex.RuleRetroAction.RetroHint)obj)._subtype);
            }
            else {
              return true;
            }
          }
          else {
            return false;
          }
        }
      }

      /// <summary>
      /// Object equality defers to the typed overload, so it agrees with GetHashCode.
      /// </summary>
      public sealed override bool Equals(object obj) {
        if (obj is global::FensaTor.Desktop.CatalogIndex.RuleRetroAction rHS) {
          return this.Equals(rHS);
        }
        else {
          return false;
        }
      }

      /// <summary>
      /// Case with no data; it has tag 0 and sorts first.
      /// </summary>
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroExcludeView))]
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class _RetroExclude : global::FensaTor.Desktop.CatalogIndex.RuleRetroAction
      {
        /// <summary>
        /// Keeps RuleRetroAction's fields and properties from being trimmed, because the debugger
        /// display reaches them by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal _RetroExclude() { }
      }


      /// <summary>
      /// The only case that carries data, a subtype string; tag 1.
      /// </summary>
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHintView))]
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RetroHint : global::FensaTor.Desktop.CatalogIndex.RuleRetroAction
      {
        /// <summary>
        /// The raw field is hidden in the debugger; RetroHintView shows subtype instead.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string _subtype;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RetroHint(string _subtype) {
          // Stored as given; null is accepted here, and hashing and comparison both handle it.
          this._subtype = _subtype;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal string subtype {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            return this._subtype;
          }
        }
      }


      /// <summary>
      /// Case with no data; it has tag 2 and sorts last.
      /// </summary>
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroNoneView))]
      [global::System.Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class _RetroNone : global::FensaTor.Desktop.CatalogIndex.RuleRetroAction
      {
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal _RetroNone() { }
      }


      /// <summary>
      /// Debugger proxy for the exclude case; it shows nothing because the wrapped object is hidden
      /// and the case has no fields.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RetroExcludeView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::FensaTor.Desktop.CatalogIndex.RuleRetroAction._RetroExclude _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public RetroExcludeView(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction._RetroExclude obj) {
          this._obj = obj;
        }
      }

      /// <summary>
      /// Debugger proxy that shows a hint as its subtype alone.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RetroHintView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public RetroHintView(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction.RetroHint obj) {
          this._obj = obj;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string subtype {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Reads straight through to the wrapped hint's field.
            return this._obj._subtype;
          }
        }
      }

      /// <summary>
      /// Debugger proxy for the none case; like the exclude view, it shows no members.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class RetroNoneView
      {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::FensaTor.Desktop.CatalogIndex.RuleRetroAction._RetroNone _obj;

        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public RetroNoneView(global::FensaTor.Desktop.CatalogIndex.RuleRetroAction._RetroNone obj) {
          this._obj = obj;
        }
      }
    }


    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
    [global::System.Serializable]
    internal partial class IndexState
    {
      internal global::Microsoft.Extensions.Logging.ILogger logger;

      internal global::FensaTor.Desktop.EquipmentStore equipment;

      internal global::LiteDB.LiteDatabase db;

      /// <summary>
      /// Path to record; this is the map that every lookup finally reads.
      /// </summary>
      internal global::System.Collections.Concurrent.ConcurrentDictionary<string, global::FensaTor.Desktop.ArtifactRecord> byPath;

      /// <summary>
      /// Id to path, so an id lookup needs two hops and fails if either hop misses.
      /// </summary>
      internal global::System.Collections.Concurrent.ConcurrentDictionary<string, string> byId;

      /// <summary>
      /// Duplicate aliases keyed by path; IsObjectCurrent looks up an object's path here, and
      /// DropAliasesUnderRoot filters these keys by root.
      /// </summary>
      internal global::System.Collections.Concurrent.ConcurrentDictionary<string, global::FensaTor.Desktop.CatalogStore.DuplicateAlias> dupAliases;

      /// <summary>
      /// Subscription id to a handler that takes a delta and then its origin.
      /// </summary>
      internal global::System.Collections.Concurrent.ConcurrentDictionary<int, global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.CatalogDelta, global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.DeltaOrigin, global::Microsoft.FSharp.Core.Unit>>> subscribers;

      /// <summary>
      /// Only advanced with Interlocked.Increment in Subscribe, so the first id handed out is 1.
      /// </summary>
      internal int nextSubId;

      internal object gate;

      internal global::System.Collections.Generic.Queue<global::FensaTor.Desktop.MutationEvent> mutationRing;

      internal global::System.Collections.Generic.Dictionary<string, global::FensaTor.Desktop.CatalogIndex.RootEntry> rootEntries;

      internal global::System.Collections.Generic.Dictionary<string, global::FensaTor.Desktop.ScanRunInfo> scanRuns;

      internal global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.HashSet<string>> scanCommitted;

      internal global::System.Collections.Generic.Dictionary<string, global::FensaTor.Desktop.StructuralMap.Builder> scanMaps;

      internal global::System.Collections.Generic.Dictionary<string, global::FensaTor.Desktop.CatalogIndex.ScanLane> scanLanes;

      internal object laneGate;

      /// <summary>
      /// Used by WriteStats to raise StatsBackfilled deltas.
      /// </summary>
      internal global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.CatalogDelta, global::Microsoft.FSharp.Core.Unit> notify;

      /// <summary>
      /// Used by Replace to raise Updated deltas.
      /// </summary>
      internal global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.CatalogDelta, global::Microsoft.FSharp.Core.Unit> notifySelf;

internal global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.Desktop.ArtifactRecord> All() {
// Drops records that fail UnaliasedRecordTest, then sorts with ArtifactRecordComparer, so the
// order does not depend on dictionary order.
return 
SeqModule.ToList<global::FensaTor.Desktop.ArtifactRecord>(SeqModule.SortWith<global::FensaTor.Desktop.ArtifactRecord>(CatalogIndex.ArtifactRecordComparer.Instance, 
  SeqModule.Filter<global::FensaTor.Desktop.ArtifactRecord>(CatalogIndex.UnaliasedRecordTest.Instance, 
    (System.Collections.Generic.IEnumerable<global::FensaTor.Desktop.ArtifactRecord>)byPath.Values)));
}


/// <summary>
/// Returns Some only when the id maps to a path, that path holds a record, and the record's bxt is
/// null; each other case returns None.
/// </summary>
internal FSharpOption<global::FensaTor.Desktop.ArtifactRecord> ById(string id) {
string path = default;
if (byId.TryGetValue(id, out path))
  {
ArtifactRecord r = default;
if (byPath.TryGetValue(path, out r))
  {
ArtifactRecord x = r;
if (x.bxt == null)
  {
ArtifactRecord x_5 = r;
  return
  FSharpOption<ArtifactRecord>.Some(x_5);
}
else {
return
null;
}
}
else {
return
null;
}
}
else {
return
null;
}
}


/// <summary>Live (non-deleted) records — search and enumeration see live only.</summary>
internal int Count {
get {
// Walks every value on each read, so the cost grows with the index; it applies only
// LacksEndDateFilter and not UnaliasedRecordTest.
return 
SeqModule.Length<global::FensaTor.Desktop.ArtifactRecord>(SeqModule.Filter<global::FensaTor.Desktop.ArtifactRecord>(CatalogIndex.LacksEndDateFilter.Instance, 
  (System.Collections.Generic.IEnumerable<global::FensaTor.Desktop.ArtifactRecord>)byPath.Values));
}
}


internal global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.Desktop.ArtifactRecord> Deleted() {
// Keeps records that pass HasEndDateFilter and sorts them with EndDateDescendingComparer.
return 
SeqModule.ToList<global::FensaTor.Desktop.ArtifactRecord>(SeqModule.SortWith<global::FensaTor.Desktop.ArtifactRecord>(CatalogIndex.EndDateDescendingComparer.Instance, 
  SeqModule.Filter<global::FensaTor.Desktop.ArtifactRecord>(CatalogIndex.HasEndDateFilter.Instance, 
    (System.Collections.Generic.IEnumerable<global::FensaTor.Desktop.ArtifactRecord>)byPath.Values)));
}


/// <summary>
/// Same two-hop lookup as ById, but it returns the record whatever its bxt holds.
/// </summary>
internal FSharpOption<global::FensaTor.Desktop.ArtifactRecord> ByIdIncludingDeleted(string id) {
string path = default;
if (byId.TryGetValue(id, out path))
  {
ArtifactRecord x = default;
if (byPath.TryGetValue(path, out x))
  {
return
  FSharpOption<ArtifactRecord>.Some(x);
}
else {
return
null;
}
}
else {
return
null;
}
}


internal FSharpFunc<Unit, Unit> Subscribe(FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>> handler) {
// The atomic increment gives each concurrent caller a distinct id, so the indexer assignment below
// adds an entry and never overwrites one.
int subId = global::System.Threading.Interlocked.Increment(ref this.nextSubId);
this.subscribers[subId] = handler;
// The returned object is built from this state and the new id and is invoked with unit by the
// caller.
return new CatalogIndex.AliasRemovalAction(this, subId);
}


/// <summary>
/// Fills both maps from a list without clearing them first; entries not in the list stay, and a
/// later record with the same buy replaces an earlier one.
/// </summary>
internal void LoadSnapshot(global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.Desktop.ArtifactRecord> records) {
ArtifactRecord r_;
FSharpList<ArtifactRecord> rs = records;
while (!rs.IsEmpty) {
r_ = rs.HeadOrDefault;
this.byPath[r_.buy] = r_;
// If two records share a bux, byId ends up pointing to the later one's path, while both stay in
// byPath.
this.byId[r_.bux] = r_.buy;
rs = rs.TailOrNull;
}
}
/** Auto-groups a just-indexed light or flat frame: exactly one matching equipment
group claims it; with no match an auto group is ensured from the camera profile
and camera name; several matches leave it ungrouped. */
internal ArtifactRecord AssignEquipmentGroup(global::FensaTor.Desktop.ArtifactRecord r) {
// Only records whose bvd is exactly "Light" or "Flat" are grouped; any other value returns the
// record untouched.
if ((!(object.Equals(r.bvd, "Light") || object.Equals(r.bvd, "Flat"))))
  {
return
r;
}
else {
// A record whose bwv is already set keeps it and is not regrouped.
if (r.bwv != null)
  {
return
r;
}
else {
Grouping.FrameGroupingMeta meta = GroupingMeta.ofRecord(r);
// Every stored group is tested with EquipmentGroupMatcher against the frame's meta.
FSharpList<StoredEquipmentGroup> matching = 
ListModule.Filter<StoredEquipmentGroup>(new CatalogIndex.EquipmentGroupMatcher(meta), 
  this.equipment.ListGroups.Invoke(null));
// An empty F# list has a null tail, so this branch means no group matched and control moves on to
// the auto-group step.
if (matching.TailOrNull == null)
  {
}
else {
FSharpList<StoredEquipmentGroup> c = matching;
// A second null tail means exactly one match, which is assigned outright; two or more matches
// return the record ungrouped and skip the auto-group step.
if (c.TailOrNull.TailOrNull == null)
  {
  StoredEquipmentGroup g = c.HeadOrDefault;
  return
  CatalogIndex.Index_assignGrouping(r, g, null);
}
return
r;
}
// When autoGroupNameFor yields None, no auto group is made and the record is returned as is.
if (Grouping.autoGroupNameFor(meta) == null)
  {
}
else {
FSharpOption<string> matchValue = r.bvu;
FSharpOption<string> matchValue_1 = r.bvt;
// Both bvu and bvt must hold values; if either is None the record comes back ungrouped.
if (matchValue != null)
  {
FSharpOption<string> cp = matchValue;
if (matchValue_1 != null)
  {
FSharpOption<string> n = matchValue_1;
string n_ = n.Value;
string cp_ = cp.Value;
// EnsureAutoGroup is called with bvu's value and then bvt's value and returns the group used.
StoredEquipmentGroup auto = 
  FSharpFunc<string, string>.InvokeFast<StoredEquipmentGroup>(this.equipment.EnsureAutoGroup, cp_, n_);
string autoId = auto.Id;
// The auto group is applied only as a hint through Index_groupHint, whereas a single match goes
// through Index_assignGrouping.
return
CatalogIndex.Index_groupHint(r, autoId, null);
}
}
}
return
r;
}
}
}


/// <summary>
/// Applies a kind hint only when the hint is Some, bve is exactly "Ok" and bvd differs from the
/// hint; for example bvd "Light" with hint "Flat" is hinted, while hint "Light" is not.
/// </summary>
internal ArtifactRecord ApplyHint(ArtifactRecord r, FSharpOption<string> hint) {
if (hint != null)
  {
FSharpOption<string> matchValue = hint;
string subtype = matchValue.Value;
if ((r.bve == "Ok") && ((!object.Equals(r.bvd, subtype))))
  {
string subtype_ = matchValue.Value;
return
CatalogIndex.Index_kindHint(r, subtype_, null);
}
else {
return
r;
}
}
else {
return
r;
}
}


/// <summary>
/// The group hint applies only to a Light or Flat record with no bwv, and only when gid names an
/// existing equipment group.
/// </summary>
internal ArtifactRecord ApplyGroupHint(ArtifactRecord r, FSharpOption<string> groupHint) {
if (groupHint != null)
  {
FSharpOption<string> matchValue = groupHint;
string gid = matchValue.Value;
bool x;
bool x_1;
if (object.Equals(r.bvd, "Light"))
  {
x_1 = true;
}
else {
x_1 = object.Equals(r.bvd, "Flat");
}
if (x_1)
  {
x = r.bwv == null;
}
else {
x = false;
}
bool x_4;
if (x)
  {
// The group list is fetched only after the cheaper record checks pass, so an unknown gid is simply
// dropped.
x_4 = 
  ListModule.Exists<StoredEquipmentGroup>(new CatalogIndex.GroupIdMatcher(gid), 
    this.equipment.ListGroups.Invoke(null));
}
else {
x_4 = false;
}
if (x_4)
  {
string gid_ = matchValue.Value;
return
CatalogIndex.Index_groupHint(r, gid_, null);
}
else {
return
r;
}
}
else {
return
r;
}
}
/** The indexing primitive for a single path: skips excluded, missing and
unsupported files, then merges the file's identity into the index. */
internal FSharpOption<CatalogDelta> IndexPath(string path) {
global::FensaTor.Desktop.CatalogIndex.IndexState __ = this;
// Excluded paths are rejected before the file system is touched.
if (__.IsExcludedPath(path))
  {
return
null;
}
else {
FSharpOption<FileInfo> matchValue;
{FSharpOption<FileInfo> __1;
FileInfo f;
// The FileInfo constructor can throw on a malformed path; any exception here is treated the same
// as a missing file and gives None.
try {
f = new 
FileInfo(path);
// A file must exist and have a supported extension; anything else is skipped without an error.
if ((f.Exists) && FrameFormats.isSupportedExtension(f.Extension))
  {
__1 = FSharpOption<FileInfo>.Some(f);
}
else {
__1 = null;
}
}
catch (Exception) {
  __1 = null;
}
matchValue = __1;
}
if (matchValue != null)
  {
FSharpOption<FileInfo> b = matchValue;
FileInfo f = b.Value;
string arg_ = f.FullName;
long arg__1 = f.Length;
DateTime v = f.LastWriteTimeUtc;
// Rounds down to whole milliseconds: 12,345,678 ticks minus 12,345,678 % 10,000 gives 12,340,000.
// IndexObject and IsObjectCurrent round the same way, so stored and fresh times compare equal.
DateTime arg__2 = new 
  DateTime(v.Ticks - v.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
// FullName is passed rather than the raw argument, so a relative path is indexed under its
// absolute form.
return
this.IndexWithIdentity(arg_, arg__1, arg__2, null, null);
}
else {
return
null;
}
}
}


/// <summary>
/// Unlike IndexPath, runs no exclusion, existence or extension check and uses the object's path,
/// size and time as reported; the cancellation token is passed on.
/// </summary>
internal FSharpOption<CatalogDelta> IndexObject(StorageObject o, [OptionalArgument] FSharpOption<CancellationToken> ct) {
global::FensaTor.Desktop.CatalogIndex.IndexState __ = this;
string path = o.Path;
long size = o.SizeBytes;
DateTime v = o.ModifiedUtc;
DateTime mtime = new 
  DateTime(v.Ticks - v.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
return
__.IndexWithIdentity(path, size, mtime, null, ct);
}


/// <summary>
/// Same two hops as ByIdIncludingDeleted, returning the path together with the record and ignoring
/// bxt.
/// </summary>
internal FSharpOption<Tuple<string, ArtifactRecord>> PathFor(string artifactId) {
string path = default;
if (byId.TryGetValue(artifactId, out path))
  {
ArtifactRecord r = default;
if (byPath.TryGetValue(path, out r))
  {
ArtifactRecord r_1_2 = r;
string path_ = path;
  return
  FSharpOption<Tuple<string, ArtifactRecord>>.Some(
  new Tuple<string, ArtifactRecord>(path_, r_1_2));
}
else {
return
null;
}
}
else {
return
null;
}
}


/// <summary>
/// Updates memory first, then upserts into "artifacts" under the record's bux, then notifies, so
/// handlers already see the new record in byPath.
/// </summary>
internal void Replace(string path, ArtifactRecord r) {
ArtifactRecord r_ = r;
string path_ = path;
this.byPath[path_] = r_;
LiteDatabase db_1_1 = this.db;
ILiteCollection<ArtifactRecord> arg_ = db_1_1.GetCollection<ArtifactRecord>("artifacts", BsonAutoId.ObjectId);
BsonValue arg_1 = new 
  BsonValue(r_.bux);
// Upsert under the explicit bux inserts a new document or replaces the one with that id.
bool upsert_ = arg_.Upsert(arg_1, r_);
FSharpFunc<CatalogDelta, global::Microsoft.FSharp.Core.Unit> call_arg_1_1 = this.notifySelf;
CatalogDelta call_arg_1 = CatalogDelta.NewUpdated(r_);
Unit call_res_1 = call_arg_1_1.Invoke(call_arg_1);
}


/// <summary>
/// Same write sequence as Replace, but raises a StatsBackfilled delta through notify instead of an
/// Updated delta through notifySelf.
/// </summary>
internal void WriteStats(string path, ArtifactRecord r) {
ArtifactRecord r_ = r;
string path_ = path;
this.byPath[path_] = r_;
LiteDatabase db_4_1 = this.db;
ILiteCollection<ArtifactRecord> arg_ = db_4_1.GetCollection<ArtifactRecord>("artifacts", BsonAutoId.ObjectId);
BsonValue arg_1 = new 
  BsonValue(r_.bux);
bool upsert_ = arg_.Upsert(arg_1, r_);
FSharpFunc<CatalogDelta, global::Microsoft.FSharp.Core.Unit> call_arg_1_1 = this.notify;
CatalogDelta call_arg_1 = CatalogDelta.NewStatsBackfilled(r_);
Unit call_res_1 = call_arg_1_1.Invoke(call_arg_1);
}


/// <summary>
/// Alias keys are filtered by root prefix and then by DuplicateAliasRemover built over this state.
/// </summary>
internal void DropAliasesUnderRoot(string root) {
LiteDatabase arg_ = this.db;
CatalogIndex.DuplicateAliasRemover arg_1_1 = new 
  CatalogIndex.DuplicateAliasRemover(this);
ICollection<string> arg_2_1 = this.dupAliases.Keys;
// ToList runs both lazy filters once, so deleteAliases receives a fixed list of keys.
FSharpList<string> arg_2 = SeqModule.ToList<string>(SeqModule.Filter<string>(arg_1_1, 
                             SeqModule.Filter<string>(new CatalogIndex.RootPrefixMatcher2(root), 
                               (System.Collections.Generic.IEnumerable<string>)arg_2_1)));
CatalogStore.deleteAliases(arg_, arg_2);
}


/// <summary>
/// <para>Enumerates the storage objects under <paramref name="root"/> for intake.
/// Cloud roots are filtered by the compiled intake exclusions and report skipped
/// archive members through <paramref name="onArchivedSkipped"/>; local roots are
/// enumerated as frame files.</para>
/// </summary>
internal IEnumerable<StorageObject> EnumerateRoot(string root, bool recursive, FSharpList<IntakeRule> rules, FSharpFunc<Unit, Unit> onArchivedSkipped) {
global::FensaTor.Desktop.CatalogIndex.IndexState __ = this;
// KindOf picks the branch: cloud roots use the storage source, and all other roots walk local
// frame files.
if (StorageSource.isCloudKind(__.KindOf(root)))
  {
// The exclusion rules are compiled once per call and then applied to each object as the sequence
// is read.
FSharpFunc<string, bool> exclude = 
  IntakeRules.compileExclusion(rules);
IEnumerable<StorageObject> source = 
  StorageSource.enumerateCounting(root, recursive, onArchivedSkipped);
// The filtered sequence is lazy, so nothing is listed and onArchivedSkipped is not called until
// the caller iterates.
return
SeqModule.Filter<StorageObject>(new CatalogIndex.ExclusionFilter(exclude), source);
}
else {
FSharpFunc<FileInfo, StorageObject> projection = CatalogIndex.FileInfoToStorageObject.Instance;
// Local roots pass the rules directly to enumerateFrames; onArchivedSkipped is used only in the
// cloud branch.
return
SeqModule.Map<FileInfo, StorageObject>(projection, 
  CatalogIndex.enumerateFrames(root, recursive, rules));
}
}
/// <summary>
/// <para>True when <c>o</c> matches what is already indexed at its path: a live
/// record that is unchanged, or a duplicate alias with the same size and
/// modification time whose holder is still live.</para>
/// </summary>
internal bool IsObjectCurrent(StorageObject o) {
global::FensaTor.Desktop.CatalogIndex.IndexState __ = this;
ArtifactRecord r = default;
DateTime v;
// A record at the path decides the result alone; the alias table is consulted only when byPath has
// no entry.
if (byPath.TryGetValue(o.Path, out r))
  {
ArtifactRecord x = r;
// A record whose bxt is set is never current, so its object is indexed again.
if (x.bxt == null)
  {
ArtifactRecord r_2 = r;
FileIdentity curr = default;
v = o.ModifiedUtc;
// The fresh identity uses the same millisecond rounding as indexing, so sub-millisecond
// differences do not count as changes.
curr = new 
  FileIdentity(o.Path, o.SizeBytes, new DateTime(v.Ticks - v.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc));
  return
  CatalogIndex.unchanged(r_2, curr);
}
else {
return
false;
}
}
else {
CatalogStore.DuplicateAlias al = null;
if (this.dupAliases.TryGetValue(o.Path, out al))
  {
bool x_1;
// Size must match exactly before time is compared; for example 10:00:00.1234 rounds to
// 10:00:00.123 and equals a stored 10:00:00.123.
if (al.fileSizeValue == o.SizeBytes)
  {
v = o.ModifiedUtc;
// DateTime.Equals compares ticks only and ignores Kind.
x_1 = 
  DateTime.Equals(al.lastWriteTimeUtcValue, new DateTime(v.Ticks - v.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc));
}
else {
x_1 = false;
}
if (x_1)
  {
CatalogStore.DuplicateAlias x_2 = al;
// Even an exact alias match counts only while aliasHolderLive holds for it.
return
  __.aliasHolderLive(x_2);
}
else {
return
false;
}
}
else {
return
false;
}
}
}


internal FSharpList<ArtifactRecord> LiveRecordsUnderRoot(string root) {
ICollection<ArtifactRecord> values = this.byPath.Values;
// Keeps records that pass UnarchivedRootPrefixFilter for this root; unlike All and Deleted, the
// result is not sorted.
return
SeqModule.ToList<ArtifactRecord>(SeqModule.Filter<ArtifactRecord>(new CatalogIndex.UnarchivedRootPrefixFilter(root), 
  (System.Collections.Generic.IEnumerable<global::FensaTor.Desktop.ArtifactRecord>)values));
}
}
  }
}
