/*
 * Holds the method bodies behind the equipment store's closures in two parallel sets, one over a
 * Dictionary keyed by group id and one over a LiteDB collection, both guarding reads and writes
 * with a shared lock object. NewGroup creates groups and stamps both timestamps. Each change
 * rebuilds a whole StoredEquipmentGroup and writes it back under the same id: Touched handles
 * plate scale and warning flags, Edited handles the editable fields and MatchSignature.apply
 * handles match fields. On the database side a group is found by loading and normalizing the whole
 * collection and scanning it, then the result is upserted. An unknown id yields None from the
 * update helpers.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using LiteDB;
using static FensaTor.PreProcessing.Grouping;

namespace FensaTor.Desktop;

// The bodies of the equipment store's closures, and the helpers they share.
public static partial class EquipmentStoreModule
{
    /// Priority (cgv) of groups the user creates and of groups made for a camera on first sight:
    /// the sort key lists user groups first.
    internal const int UserGroupPriority = 0;
    /// <summary>
    /// NewGroup writes both priorities into cgv, and neither Edited nor Touched changes them
    /// afterwards.
    /// </summary>
    internal const int AutoGroupPriority = 1;

    /// <summary>
    /// Builds a fresh group: t1 to t4 fill the native-rotation and notes texts in that order, each
    /// settings record starts from its module's empty value, and the other options are None.
    /// </summary>
    internal static StoredEquipmentGroup NewGroup(string id, string name, FSharpOption<string> description, int priority, FSharpList<GroupRule> rules, FSharpOption<string> t1, FSharpOption<string> t2, FSharpOption<string> t3, FSharpOption<string> t4)
    {
        // One timestamp serves both createdAt and updatedAt, so a new group shows them equal.
        var now = DateTime.UtcNow;
        return new StoredEquipmentGroup(id, name, description, priority, rules, t1, t2, t3, t4, StoredStarSettingsModule.empty, StoredAlignmentSettingsModule.empty, null, StoredIntegrationQualitySettingsModule.empty, StoredStretchSettingsModule.empty, null, null, null, null, null, now, now);
    }

    /// <summary>
    /// Copies every field except the plate scale and the two warning flags, which come from the
    /// arguments, and restamps updatedAt; callers pass the group's own value for whatever they
    /// keep.
    /// </summary>
    internal static StoredEquipmentGroup Touched(StoredEquipmentGroup g, FSharpOption<double> plateScale, FSharpOption<bool> warnDark, FSharpOption<bool> warnFlat) =>
        new StoredEquipmentGroup(g.Id, g.Name, g.Description, g.cgv, g.RuleOverrides, g.NativeRotationSource, g.NativeRotationNoApplyProcessingIds, g.NativeRotationOptInProcessingIds, g.Notes, g.Defaults, g.AlignmentSettings, g.AstrometryImageScaleOverride, g.IntegrationQualitySettings, g.StretchDefaults, g.kBias, g.kDark, plateScale, warnDark, warnFlat, g.createdAt, DateTime.UtcNow);

    /// Every stored group, each passed through the normalizer.
    internal static FSharpList<StoredEquipmentGroup> LoadNormalizedGroups(ILiteCollection<StoredEquipmentGroup> col, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, Unit unitVar0) =>
        ListModule.Map(normalize, ListModule.OfSeq(col.FindAll()));

    /// In memory: sets (Some) or clears (None) the subtype's match-field override of one group.
    internal static FSharpOption<StoredEquipmentGroup> ApplySubtype(object gate, Dictionary<string, StoredEquipmentGroup> byId, string id, string subtype, FSharpOption<string> fields)
    {
        // The lock spans the lookup and the write, so updates through this gate run one at a time
        // between reading and storing.
        lock (gate)
        {
            // For an unknown id this returns None and stores nothing.
            if (!byId.TryGetValue(id, out var g)) return null;
            var updated = MatchSignature.apply(g, subtype, fields);
            // The updated group is stored under the found group's own Id, the key that was looked
            // up.
            byId[g.Id] = updated;
            return FSharpOption<StoredEquipmentGroup>.Some(updated);
        }
    }

    internal static FSharpOption<StoredEquipmentGroup> ApplySubtypeDb(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, string id, string subtype, FSharpOption<string> fields)
    {
        lock (gate)
        {
            // The group is located by loading and normalizing every stored group and scanning the
            // list, not by a keyed lookup.
            var found = ListModule.TryFind(new GroupIdMatcher(id), LoadNormalizedGroups(col, normalize, null));
            if (found == null) return null;
            var updated = MatchSignature.apply(found.Value, subtype, fields);
            // Upsert writes back the normalized and changed group, so whatever normalize altered
            // on read is persisted too.
            col.Upsert(updated);
            return FSharpOption<StoredEquipmentGroup>.Some(updated);
        }
    }

    /// In memory: rebuilds one group with change applied and stores it; None for an unknown id.
    internal static FSharpOption<StoredEquipmentGroup> UpdateInMemory(object gate, Dictionary<string, StoredEquipmentGroup> byId, string id, Func<StoredEquipmentGroup, StoredEquipmentGroup> change)
    {
        lock (gate)
        {
            if (!byId.TryGetValue(id, out var g)) return null;
            // change receives the stored group and must return the whole replacement.
            var updated = change(g);
            byId[g.Id] = updated;
            return FSharpOption<StoredEquipmentGroup>.Some(updated);
        }
    }

    internal static FSharpOption<StoredEquipmentGroup> UpdateDb(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, FSharpFunc<StoredEquipmentGroup, bool> isGroup, Func<StoredEquipmentGroup, StoredEquipmentGroup> change)
    {
        lock (gate)
        {
            // isGroup picks the target, and its callers pass a predicate built from the id.
            var found = ListModule.TryFind(isGroup, LoadNormalizedGroups(col, normalize, null));
            if (found == null) return null;
            var updated = change(found.Value);
            // As in ApplySubtypeDb, the normalized form is what gets written back.
            col.Upsert(updated);
            return FSharpOption<StoredEquipmentGroup>.Some(updated);
        }
    }

    /// <summary>
    /// Replaces the editable fields and keeps the id, priority, both match-field overrides, plate
    /// scale, warning flags and createdAt, while updatedAt is restamped.
    /// </summary>
    internal static StoredEquipmentGroup Edited(StoredEquipmentGroup g, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> t1, FSharpOption<string> t2, FSharpOption<string> t3, FSharpOption<string> t4, StoredStarSettings star, StoredAlignmentSettings align, FSharpOption<double> scale, StoredIntegrationQualitySettings quality, StoredStretchSettings stretch) =>
        new StoredEquipmentGroup(g.Id, name, description, g.cgv, rules, t1, t2, t3, t4, star, align, scale, quality, stretch, g.kBias, g.kDark, g.plate_scale, g.WarnOnMissingDark, g.WarnOnMissingFlat, g.createdAt, DateTime.UtcNow);

    internal sealed partial class GroupBuilderStep2
    {
        public override StoredEquipmentGroup Invoke(FSharpOption<string> flatTemplate, FSharpOption<string> lightTemplate)
        {
            // A new ObjectId string becomes the id, and the four templates become NewGroup's t1 to
            // t4.
            var g = NewGroup(ObjectId.NewObjectId().ToString(), name, description, UserGroupPriority, rules, biasTemplate, darkTemplate, flatTemplate, lightTemplate);
            // Only the dictionary write needs the lock, so the group is built outside it.
            lock (gate) byId[g.Id] = g;
            return g;
        }
    }

    internal sealed partial class AllGroupsGetter
    {
        public override FSharpList<StoredEquipmentGroup> Invoke(Unit unitVar0)
        {
            // The sorted F# list is taken under the lock, so the caller holds a snapshot that
            // later changes do not affect.
            lock (gate) return ListModule.SortBy(GroupSortKeyProjector.Shared, ListModule.OfSeq(byId.Values));
        }
    }

    internal sealed partial class GroupFinderById
    {
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id)
        {
            lock (gate) return byId.TryGetValue(id, out var g) ? FSharpOption<StoredEquipmentGroup>.Some(g) : null;
        }
    }

    internal sealed partial class GroupCreator
    {
        /// (camera profile id, camera name): the group already named so, or the one with the
        /// profile id, or a new group with that id and name.
        public override StoredEquipmentGroup Invoke(string cameraProfileId, string cameraName)
        {
            lock (gate)
            {
                // A name match wins over an id match: if one group already bears the camera name,
                // it is returned even when another group has the profile id as its key.
                var named = SeqModule.TryFind(new GroupNameMatcher(cameraName), byId.Values);
                if (named != null) return named.Value;
                if (byId.TryGetValue(cameraProfileId, out var existing)) return existing;
                // When neither match is found, the new auto group is keyed by the profile id and
                // has no rules or texts.
                var g = NewGroup(cameraProfileId, cameraName, null, AutoGroupPriority, FSharpList<GroupRule>.Empty, null, null, null, null);
                byId[g.Id] = g;
                return g;
            }
        }
    }

    internal sealed partial class GroupUpdateStep3
    {
        /// <summary>
        /// The last three curried arguments arrive here, while the first ten were captured in the
        /// closure's fields.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(FSharpOption<double> astrometryScale, StoredIntegrationQualitySettings quality, StoredStretchSettings stretch) =>
            UpdateInMemory(gate, byId, id, g => Edited(g, name, description, rules, biasTemplate, darkTemplate, flatTemplate, lightTemplate, starSettings, alignmentSettings, astrometryScale, quality, stretch));
    }

    internal sealed partial class GroupExistsById
    {
        public override bool Invoke(string id)
        {
            lock (gate) return byId.ContainsKey(id);
        }
    }

    internal sealed partial class GroupsDeleter
    {
        public override Unit Invoke(FSharpList<string> ids)
        {
            lock (gate)
            {
                // Removing an absent id does nothing, so unknown ids are ignored.
                foreach (var id in ids) byId.Remove(id);
            }
            // null is F#'s unit value.
            return null;
        }
    }

    internal sealed partial class GroupKeyComparer
    {
        public override bool Invoke(string name, string exceptId)
        {
            lock (gate)
            {
                foreach (var g in byId.Values)
                    if (new GroupNameMatcher(name).Invoke(g) && !g.Id.Equals(exceptId, StringComparison.OrdinalIgnoreCase)) return true;
                return false;
            }
        }
    }

    internal sealed partial class GroupFinderByNumber
    {
        /// <summary>
        /// Replaces the plate scale and keeps both warning flags.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, FSharpOption<double> plateScale) =>
            UpdateInMemory(gate, byId, id, g => Touched(g, plateScale, g.WarnOnMissingDark, g.WarnOnMissingFlat));
    }

    internal sealed partial class GroupFinderByOptionalFlag
    {
        /// <summary>
        /// Sets the dark flag and keeps the plate scale and the flat flag.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, FSharpOption<bool> warn) =>
            UpdateInMemory(gate, byId, id, g => Touched(g, g.plate_scale, warn, g.WarnOnMissingFlat));
    }

    internal sealed partial class GroupFinderByOptionalFlagOrDefault
    {
        /// <summary>
        /// Sets the flat flag and keeps the plate scale and the dark flag.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, FSharpOption<bool> warn) =>
            UpdateInMemory(gate, byId, id, g => Touched(g, g.plate_scale, g.WarnOnMissingDark, warn));
    }

    internal sealed partial class StoredGroupBuilderStep2
    {
        public override StoredEquipmentGroup Invoke(FSharpOption<string> flatTemplate, FSharpOption<string> lightTemplate)
        {
            var g = NewGroup(ObjectId.NewObjectId().ToString(), name, description, UserGroupPriority, rules, biasTemplate, darkTemplate, flatTemplate, lightTemplate);
            // The group is inserted as built, and the insert runs under the lock.
            lock (gate) col.Insert(g);
            // The group is returned through normalize, so the caller sees the same shape that
            // later reads return.
            return normalize.Invoke(g);
        }
    }

    internal sealed partial class AllGroupsQuery
    {
        public override FSharpList<StoredEquipmentGroup> Invoke(Unit unitVar0)
        {
            lock (gate) return SortedGroups(col, normalize, null);
        }
    }

    internal sealed partial class FindGroupQuery
    {
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id)
        {
            // Uses the same whole-collection scan as UpdateDb and returns None when no group
            // matches.
            lock (gate) return ListModule.TryFind(new GroupIdPredicate(id), LoadNormalizedGroups(col, normalize, null));
        }
    }

    internal sealed partial class GroupCreatorDb
    {
        public override StoredEquipmentGroup Invoke(string cameraProfileId, string cameraName)
        {
            lock (gate)
            {
                // One load serves both lookups, so the name check and the id check see the same
                // set of groups.
                var all = LoadNormalizedGroups(col, normalize, null);
                var named = ListModule.TryFind(new GroupNamePredicate(cameraName), all);
                if (named != null) return named.Value;
                var byProfile = ListModule.TryFind(new GroupIdPredicate(cameraProfileId), all);
                if (byProfile != null) return byProfile.Value;
                var g = NewGroup(cameraProfileId, cameraName, null, AutoGroupPriority, FSharpList<GroupRule>.Empty, null, null, null, null);
                // The insert happens inside the same lock as the lookups, so two calls for one
                // camera through this gate cannot both create a group.
                col.Insert(g);
                return g;
            }
        }
    }

    internal sealed partial class GroupUpdateDbStep3
    {
        public override FSharpOption<StoredEquipmentGroup> Invoke(FSharpOption<double> astrometryScale, StoredIntegrationQualitySettings quality, StoredStretchSettings stretch) =>
            UpdateDb(col, gate, normalize, new GroupIdPredicateB(id), g => Edited(g, name, description, rules, biasTemplate, darkTemplate, flatTemplate, lightTemplate, starSettings, alignmentSettings, astrometryScale, quality, stretch));
    }

    internal sealed partial class GroupExistsQuery
    {
        public override bool Invoke(string id)
        {
            // Checks _id directly in the collection, without loading or normalizing any group.
            lock (gate) return col.Exists(Query.EQ("_id", id));
        }
    }

    internal sealed partial class GroupsDeleterDb
    {
        public override Unit Invoke(FSharpList<string> ids)
        {
            lock (gate)
            {
                var all = LoadNormalizedGroups(col, normalize, null);
                foreach (var id in ids)
                {
                    var g = ListModule.TryFind(new GroupIdPredicateC(id), all);
                    // Each delete uses the Id of the group the predicate found, and ids that match
                    // nothing are skipped.
                    if (g != null) col.Delete(g.Value.Id);
                }
            }
            return null;
        }
    }

    internal sealed partial class IdsMatchQuery
    {
        public override bool Invoke(string name, string exceptId)
        {
            lock (gate)
            {
                // The scan reads raw documents rather than normalized groups, so the name
                // predicate sees the stored values.
                foreach (var g in col.FindAll())
                    if (new GroupNamePredicate(name).Invoke(g) && !g.Id.Equals(exceptId, StringComparison.OrdinalIgnoreCase)) return true;
                return false;
            }
        }
    }

    internal sealed partial class GroupFinderDbByNumber
    {
        /// <summary>
        /// Replaces the plate scale and keeps both warning flags, as the in-memory version does.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, FSharpOption<double> plateScale) =>
            UpdateDb(col, gate, normalize, new GroupIdPredicateD(id), g => Touched(g, plateScale, g.WarnOnMissingDark, g.WarnOnMissingFlat));
    }

    internal sealed partial class GroupFinderDbByOptionalFlag
    {
        /// <summary>
        /// Sets the dark flag and leaves the plate scale and the flat flag as stored.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, FSharpOption<bool> warn) =>
            UpdateDb(col, gate, normalize, new GroupIdPredicateE(id), g => Touched(g, g.plate_scale, warn, g.WarnOnMissingFlat));
    }

    internal sealed partial class GroupFinderDbByOptionalFlagOrDefault
    {
        /// <summary>
        /// Sets the flat flag and leaves the plate scale and the dark flag as stored.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, FSharpOption<bool> warn) =>
            UpdateDb(col, gate, normalize, new GroupIdPredicateF(id), g => Touched(g, g.plate_scale, g.WarnOnMissingDark, warn));
    }
}
