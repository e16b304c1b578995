/*
 * Builds EquipmentStore values, each made from thirteen function objects over equipment groups, in
 * two backings: an in-memory dictionary keyed by Id ignoring case, and a LiteDB collection.
 * ofGroups copies an F# list into the dictionary and hands the same gate object and dictionary to
 * every closure, so all thirteen share one state. create registers BSON converters for rule lists
 * on the database mapper, opens the collection, and hands every closure the same collection and
 * gate, and all but two the same normalize function. Operations with many arguments are curried
 * closures: each step captures its values and returns the next step, and only the final call
 * produces a result. GroupNormalizer fills null settings with empty values, and the sort
 * projectors order groups by cgv and then by Name.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using LiteDB;
using static FensaTor.PreProcessing.Grouping;

namespace FensaTor.Desktop;

public static partial class EquipmentStoreModule
{
    /// <summary>
    /// Name of the LiteDB collection that create opens; documents kept under any other collection
    /// name are not seen by the database-backed store.
    /// </summary>
    public const string CollectionName = "equipment_groups";

    /// <summary>
    /// Builds the in-memory store. The list is copied into the dictionary once, here, and an F#
    /// list cannot change afterwards. Every closure receives the same gate object and the same
    /// dictionary, so whatever one closure does to that dictionary is seen by the others from this
    /// call, while stores from two separate calls share nothing.
    /// </summary>
    public static EquipmentStore ofGroups(FSharpList<StoredEquipmentGroup> groups)
    {
        // A fresh gate object per store, so stores built by separate calls never hold the same
        // gate.
        var gate = new object();
        // Keys compare with OrdinalIgnoreCase, so Ids "ab" and "AB" land in one slot whatever the
        // machine's culture settings are.
        var byId = new Dictionary<string, StoredEquipmentGroup>(StringComparer.OrdinalIgnoreCase);
        // The walk uses the list's own nodes: the empty list node is the only one whose TailOrNull
        // is null, so the loop runs once per element and never reads HeadOrDefault from the empty
        // node. For [a; b] it stores a, moves to b's node, stores b, then meets the empty node's
        // null tail and stops. An empty input skips the loop and leaves byId empty.
        var loop         = groups;
        var loopTail     = loop.TailOrNull;
        while (loopTail != null)
        {
            var g = loop.HeadOrDefault;
            // When two groups share a Id value, ignoring case, the later one in the list
            // overwrites the earlier. No error is raised for the duplicate.
            byId[g.Id] = g;
            loop     = loopTail;
            loopTail = loop.TailOrNull;
        }
        // The builder closure is named separately and passed third, the same position create uses
        // for its builder.
        var upsertSub = new GroupBuilderStep1(gate, byId);
        // EquipmentStore takes its closures by position: these thirteen must stay in this order,
        // which matches create, so the in-memory and database stores fill each slot with the same
        // kind of function.
        return new EquipmentStore(new AllGroupsGetter(gate, byId), new GroupFinderById(gate, byId), upsertSub, new GroupCreator(gate, byId), new GroupUpdateStep1(gate, byId), new GroupExistsById(gate, byId), new GroupsDeleter(gate, byId), new GroupKeyComparer(gate, byId), new GroupFinderWithFields(gate, byId), new GroupFinderBySubtype(gate, byId), new GroupFinderByNumber(gate, byId), new GroupFinderByOptionalFlag(gate, byId), new GroupFinderByOptionalFlagOrDefault(gate, byId));
    }

    /// <summary>
    /// Built once when the type is first initialised, from an empty list. Every read returns the
    /// same store, so all code using empty shares one dictionary and one gate.
    /// </summary>
    public static EquipmentStore empty { get; } = ofGroups(FSharpList<StoredEquipmentGroup>.Empty);

    /// <summary>
    /// Builds the LiteDB-backed store. It registers converters for rule lists on db.Mapper and then
    /// calls StoreBson.registerOptions on the same mapper before opening the collection. The mapper
    /// belongs to the database, so these registrations reach every collection of that database, not
    /// just this one.
    /// </summary>
    public static EquipmentStore create(LiteDatabase db)
    {
        FSharpFunc<GroupRule, BsonValue> ruleToBson = RuleToBsonMapper.Shared;
        FSharpFunc<BsonValue, GroupRule> bsonToRule = BsonToRuleMapper.Shared;
        // Rule lists are stored as a BSON array holding one document per rule and read back with
        // the reverse mapper; the two wrapper classes adapt the F# functions to the delegates
        // RegisterType takes. Registration comes before GetCollection and before any read or
        // write, so no group document is converted without these mappers.
        db.Mapper.RegisterType<FSharpList<GroupRule>>(new RulesToBsonMapper(ruleToBson).Invoke, new BsonToRulesMapper(bsonToRule).Invoke);
        StoreBson.registerOptions(db.Mapper);
        var col  = db.GetCollection<StoredEquipmentGroup>(EquipmentStoreModule.CollectionName, BsonAutoId.ObjectId);
        // One gate and one normalize instance per call, passed to every closure below, just as
        // ofGroups creates one gate per store.
        var gate = new object();
        FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize = GroupNormalizer.Shared;
        // Fills the same third slot as GroupBuilderStep1 in ofGroups and has the same curried
        // shape.
        var upsertSub = new StoredGroupBuilder(col, gate, normalize);
        // Same positional order as ofGroups. GroupExistsQuery and IdsMatchQuery are the only two
        // given no normalize function; both return bool, so neither hands back a group.
        return new EquipmentStore(new AllGroupsQuery(col, gate, normalize), new FindGroupQuery(col, gate, normalize), upsertSub, new GroupCreatorDb(col, gate, normalize), new GroupUpdateDbStep1(col, gate, normalize), new GroupExistsQuery(col, gate), new GroupsDeleterDb(col, gate, normalize), new IdsMatchQuery(col, gate), new GroupFinderDbWithFields(col, gate, normalize), new GroupFinderDbBySubtype(col, gate, normalize), new GroupFinderDbByNumber(col, gate, normalize), new GroupFinderDbByOptionalFlag(col, gate, normalize), new GroupFinderDbByOptionalFlagOrDefault(col, gate, normalize));
    }

    /// <summary>
    /// Returns the groups loaded and normalized from the collection, sorted by the pair (cgv, Name).
    /// The unit argument exists only so this can be called like an F# function that takes no value.
    /// </summary>
    internal static FSharpList<StoredEquipmentGroup> SortedGroups(ILiteCollection<StoredEquipmentGroup> col, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, Unit unitVar0)
    {
        // List.sortBy is stable, and the tuple key compares cgv first and Name only on ties. For
        // example, (1,"b") sorts before (2,"a"), and (1,"a") sorts before (1,"b").
        return ListModule.SortBy<StoredEquipmentGroup, Tuple<int, string>>(GroupSortKeyProjectorDb.Shared, LoadNormalizedGroups(col, normalize, null));
    }

    /// <summary>
    /// The sort key for in-memory groups is (cgv, Name). It must stay the same as
    /// GroupSortKeyProjectorDb so that both stores list groups in the same order.
    /// </summary>
    internal sealed class GroupSortKeyProjector : FSharpFunc<StoredEquipmentGroup, Tuple<int, string>>
    {
        internal GroupSortKeyProjector()
        {
        }

        public override Tuple<int, string> Invoke(StoredEquipmentGroup g)
        {
            // A new tuple is allocated for each element. Name is the second part of the key, so it
            // only breaks ties between equal cgv values.
            return new Tuple<int, string>(g.cgv, g.Name);
        }

        /// <summary>
        /// The projector holds no state, so one shared instance serves every sort.
        /// </summary>
        internal static readonly GroupSortKeyProjector Shared = new GroupSortKeyProjector();
    }

    /// <summary>
    /// Projects only cgv, for ordering that does not break ties by Name.
    /// </summary>
    internal sealed class GroupOrderProjector : FSharpFunc<StoredEquipmentGroup, int>
    {
        internal GroupOrderProjector()
        {
        }

        public override int Invoke(StoredEquipmentGroup g)
        {
            // Example: two groups with cgv 3 named "b" and "a" both get key 3 here, where
            // GroupSortKeyProjector would give them (3,"b") and (3,"a") and so order "a" first.
            return g.cgv;
        }

        /// <summary>
        /// Shared for the same reason as GroupSortKeyProjector.Shared: there is no state to keep
        /// apart.
        /// </summary>
        internal static readonly GroupOrderProjector Shared = new GroupOrderProjector();
    }

    /// <summary>
    /// First step of a seven-argument curried builder. This call takes name, description, rules,
    /// biasTemplate and darkTemplate and returns a closure waiting for two more optional strings;
    /// only that second call yields the StoredEquipmentGroup. Deriving from the five-argument
    /// OptimizedClosures form lets F# callers that supply all five at once skip building four
    /// intermediate closures.
    /// </summary>
    internal sealed class GroupBuilderStep1 : OptimizedClosures.FSharpFunc<string, FSharpOption<string>, FSharpList<GroupRule>, FSharpOption<string>, FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, StoredEquipmentGroup>>>
    {
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupBuilderStep1(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }

        /// <summary>
        /// Only captures values and shared state, touching nothing in byId, so a partly applied
        /// builder can be kept and completed later.
        /// </summary>
        public override FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, StoredEquipmentGroup>> Invoke(string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate, FSharpOption<string> darkTemplate)
        {
            return new GroupBuilderStep2(gate, byId, this, name, description, rules, biasTemplate, darkTemplate);
        }
    }

    internal sealed partial class GroupBuilderStep2 : OptimizedClosures.FSharpFunc<FSharpOption<string>, FSharpOption<string>, StoredEquipmentGroup>
    {
        /// <summary>
        /// Holds the shared gate and dictionary, the five values captured by GroupBuilderStep1, and
        /// a back reference to the Step1 instance that made it. Each Step1 call yields its own
        /// independent Step2.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;
        public GroupBuilderStep1 OuterStep1;
        public string name;
        public FSharpOption<string> description;
        public FSharpList<GroupRule> rules;
        public FSharpOption<string> biasTemplate;
        public FSharpOption<string> darkTemplate;

        internal GroupBuilderStep2(object gate, Dictionary<string, StoredEquipmentGroup> byId, GroupBuilderStep1 outer, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate, FSharpOption<string> darkTemplate)
        {
            this.gate = gate;
            this.byId = byId;
            OuterStep1 = outer;
            this.name = name;
            this.description = description;
            this.rules = rules;
            this.biasTemplate = biasTemplate;
            this.darkTemplate = darkTemplate;
        }
    }

    internal sealed partial class AllGroupsGetter : FSharpFunc<Unit, FSharpList<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Takes F# unit, which is null in compiled form, and returns a list of groups; it holds
        /// the dictionary shared with the other closures of its store.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal AllGroupsGetter(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class GroupFinderById : FSharpFunc<string, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Takes an Id string and returns an optional group; the dictionary it holds compares keys
        /// ignoring case.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupFinderById(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// <summary>
    /// Matches a group whose Name equals the given name, ignoring case.
    /// </summary>
    internal sealed class GroupNameMatcher : FSharpFunc<StoredEquipmentGroup, bool>
    {
        /// <summary>
        /// Captured once at construction. A null name matches no group, since string.Equals with a
        /// null argument returns false.
        /// </summary>
        public string name;

        internal GroupNameMatcher(string name)
        {
            this.name = name;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            // Ordinal comparison that ignores case gives the same result on every culture setting.
            // A null Name on a stored group would throw here.
            return g.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class GroupCreator : OptimizedClosures.FSharpFunc<string, string, StoredEquipmentGroup>
    {
        /// <summary>
        /// Takes two strings and returns a StoredEquipmentGroup, holding the same gate and
        /// dictionary as its store's other closures.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupCreator(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// <summary>
    /// Update is curried over thirteen values in three steps: this step takes id, name,
    /// description, rules and biasTemplate; GroupUpdateStep2 takes the dark, flat and light
    /// templates plus star and alignment settings; GroupUpdateStep3 takes an optional double,
    /// integration quality settings and stretch settings and returns an optional group. So five
    /// values yield a Step2, five more a Step3, and the last three the result.
    /// </summary>
    internal sealed class GroupUpdateStep1 : OptimizedClosures.FSharpFunc<string, string, FSharpOption<string>, FSharpList<GroupRule>, FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<StoredStarSettings, FSharpFunc<StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>>>>>>
    {
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupUpdateStep1(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }

        /// <summary>
        /// Only captures; each call makes a new Step2, so one Step1 can start any number of
        /// independent updates.
        /// </summary>
        public override FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<StoredStarSettings, FSharpFunc<StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>>>>> Invoke(string id, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate)
        {
            return new GroupUpdateStep2(gate, byId, this, id, name, description, rules, biasTemplate);
        }
    }

    /// <summary>
    /// Carries the five Step1 values and the back reference forward so that Step3 can read every
    /// captured value from its own fields.
    /// </summary>
    internal sealed class GroupUpdateStep2 : OptimizedClosures.FSharpFunc<FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, StoredStarSettings, StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>
    {
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;
        public GroupUpdateStep1 OuterStep1;
        public string id;
        public string name;
        public FSharpOption<string> description;
        public FSharpList<GroupRule> rules;
        public FSharpOption<string> biasTemplate;

        internal GroupUpdateStep2(object gate, Dictionary<string, StoredEquipmentGroup> byId, GroupUpdateStep1 outer, string id, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate)
        {
            this.gate = gate;
            this.byId = byId;
            OuterStep1 = outer;
            this.id = id;
            this.name = name;
            this.description = description;
            this.rules = rules;
            this.biasTemplate = biasTemplate;
        }

        /// <summary>
        /// Passes this as OuterStep2 and repeats OuterStep1, so Step3 keeps references to both
        /// earlier steps along with all ten captured values.
        /// </summary>
        public override FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>> Invoke(FSharpOption<string> darkTemplate, FSharpOption<string> flatTemplate, FSharpOption<string> lightTemplate, StoredStarSettings starSettings, StoredAlignmentSettings alignmentSettings)
        {
            return new GroupUpdateStep3(gate, byId, OuterStep1, id, name, description, rules, biasTemplate, this, darkTemplate, flatTemplate, lightTemplate, starSettings, alignmentSettings);
        }
    }

    internal sealed partial class GroupUpdateStep3 : OptimizedClosures.FSharpFunc<FSharpOption<double>, StoredIntegrationQualitySettings, StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// The shared gate and dictionary, the five values from the first call, the five from the
        /// second, and references to the two steps that produced this one. These ten values and the
        /// last call's three arguments make one complete update.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;
        public GroupUpdateStep1 OuterStep1;
        public string id;
        public string name;
        public FSharpOption<string> description;
        public FSharpList<GroupRule> rules;
        public FSharpOption<string> biasTemplate;
        public GroupUpdateStep2 OuterStep2;
        public FSharpOption<string> darkTemplate;
        public FSharpOption<string> flatTemplate;
        public FSharpOption<string> lightTemplate;
        public StoredStarSettings starSettings;
        public StoredAlignmentSettings alignmentSettings;

        internal GroupUpdateStep3(object gate, Dictionary<string, StoredEquipmentGroup> byId, GroupUpdateStep1 outer, string id, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate, GroupUpdateStep2 step, FSharpOption<string> darkTemplate, FSharpOption<string> flatTemplate, FSharpOption<string> lightTemplate, StoredStarSettings starSettings, StoredAlignmentSettings alignmentSettings)
        {
            this.gate = gate;
            this.byId = byId;
            OuterStep1 = outer;
            this.id = id;
            this.name = name;
            this.description = description;
            this.rules = rules;
            this.biasTemplate = biasTemplate;
            OuterStep2 = step;
            this.darkTemplate = darkTemplate;
            this.flatTemplate = flatTemplate;
            this.lightTemplate = lightTemplate;
            this.starSettings = starSettings;
            this.alignmentSettings = alignmentSettings;
        }
    }

    internal sealed partial class GroupExistsById : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Maps an Id string to a bool and holds the store's shared dictionary, whose keys ignore
        /// case.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupExistsById(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class GroupsDeleter : FSharpFunc<FSharpList<string>, Unit>
    {
        /// <summary>
        /// Takes a list of Id strings and returns unit, holding the same shared gate and
        /// dictionary.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupsDeleter(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class GroupKeyComparer : OptimizedClosures.FSharpFunc<string, string, bool>
    {
        /// <summary>
        /// Takes two strings and returns a bool; it fills the slot where the database store puts
        /// IdsMatchQuery.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupKeyComparer(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// <summary>
    /// Three-string lookup returning an optional group. It and GroupFinderBySubtype both go through
    /// ApplySubtype and differ only in the last argument.
    /// </summary>
    internal sealed class GroupFinderWithFields : OptimizedClosures.FSharpFunc<string, string, string, FSharpOption<StoredEquipmentGroup>>
    {
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupFinderWithFields(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }

        /// <summary>
        /// fields is wrapped in Some. Some holding null is still Some, not None, so a null fields
        /// argument here is not the same as calling GroupFinderBySubtype.
        /// </summary>
        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, string subtype, string fields)
        {
            return EquipmentStoreModule.ApplySubtype(gate, byId, id, subtype, FSharpOption<string>.Some(fields));
        }
    }

    internal sealed class GroupFinderBySubtype : OptimizedClosures.FSharpFunc<string, string, FSharpOption<StoredEquipmentGroup>>
    {
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupFinderBySubtype(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }

        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, string subtype)
        {
            // null is the compiled form of F# None, so this is ApplySubtype with no fields value.
            return EquipmentStoreModule.ApplySubtype(gate, byId, id, subtype, null);
        }
    }

    internal sealed partial class GroupFinderByNumber : OptimizedClosures.FSharpFunc<string, FSharpOption<double>, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Takes an Id and an optional double and holds the same shared state as the other
        /// in-memory closures.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupFinderByNumber(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class GroupFinderByOptionalFlag : OptimizedClosures.FSharpFunc<string, FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Takes an Id and an optional bool. GroupFinderByOptionalFlagOrDefault has exactly the
        /// same signature, so only their slot order in EquipmentStore tells them apart.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupFinderByOptionalFlag(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    internal sealed partial class GroupFinderByOptionalFlagOrDefault : OptimizedClosures.FSharpFunc<string, FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Same signature as GroupFinderByOptionalFlag, passed in the next slot of EquipmentStore.
        /// </summary>
        public object gate;
        public Dictionary<string, StoredEquipmentGroup> byId;

        internal GroupFinderByOptionalFlagOrDefault(object gate, Dictionary<string, StoredEquipmentGroup> byId)
        {
            this.gate = gate;
            this.byId = byId;
        }
    }

    /// <summary>
    /// Turns one rule into a BSON document with three fixed keys, Attribute, Value and ValueTo.
    /// BsonToRuleMapper reads the same names, so a key renamed on one side only would stop stored
    /// rules from loading.
    /// </summary>
    internal sealed class RuleToBsonMapper : FSharpFunc<GroupRule, BsonValue>
    {
        internal RuleToBsonMapper()
        {
        }

        public override BsonValue Invoke(GroupRule r)
        {
            var doc = new BsonDocument();
            doc["Attribute"] = new BsonValue(r.Attribute);
            doc["Value"] = new BsonValue(r.Value);
            // A None ValueTo, null in compiled form, is written as BSON null, and a Some writes
            // its inner string. Example: rule ("a", "b", None) becomes { Attribute: "a", Value:
            // "b", ValueTo: null }, and with Some "c" the last key holds "c".
            doc["ValueTo"] = r.ValueTo != null ? new BsonValue(r.ValueTo.Value) : BsonValue.Null;
            return doc;
        }

        internal static readonly RuleToBsonMapper Shared = new RuleToBsonMapper();
    }

    internal sealed class BsonToRuleMapper : FSharpFunc<BsonValue, GroupRule>
    {
        internal BsonToRuleMapper()
        {
        }

        public override GroupRule Invoke(BsonValue b)
        {
            // AsDocument expects the shape RuleToBsonMapper writes: one document per rule.
            var doc = b.AsDocument;
            var a = doc["Attribute"].AsString;
            var v = doc["Value"].AsString;
            // A BSON null becomes None and anything else is read as a string inside Some, so
            // paired with RuleToBsonMapper None comes back as None and Some "c" as Some "c".
            var vt = doc["ValueTo"];
            return new GroupRule(a, v, vt.IsNull ? null : FSharpOption<string>.Some(vt.AsString));
        }

        internal static readonly BsonToRuleMapper Shared = new BsonToRuleMapper();
    }

    /// <summary>
    /// Adapts the per-rule F# function to the whole-list delegate that BsonMapper.RegisterType
    /// needs for FSharpList&lt;GroupRule&gt;.
    /// </summary>
    internal sealed class RulesToBsonMapper
    {
        public FSharpFunc<GroupRule, BsonValue> ruleToBson;

        public RulesToBsonMapper(FSharpFunc<GroupRule, BsonValue> ruleToBson)
        {
            this.ruleToBson = ruleToBson;
        }

        internal BsonValue Invoke(FSharpList<GroupRule> rules)
        {
            // The array keeps list order, so rules load in the order they were saved; an empty
            // list becomes an empty array.
            return new BsonArray(ListModule.Map(ruleToBson, rules));
        }
    }

    internal sealed class BsonToRulesMapper
    {
        public FSharpFunc<BsonValue, GroupRule> bsonToRule;

        public BsonToRulesMapper(FSharpFunc<BsonValue, GroupRule> bsonToRule)
        {
            this.bsonToRule = bsonToRule;
        }

        internal FSharpList<GroupRule> Invoke(BsonValue bson)
        {
            // A BSON null for the whole rule list loads as the empty list instead of failing.
            if (bson.IsNull)
            {
                return FSharpList<GroupRule>.Empty;
            }
            IEnumerable<BsonValue> items = bson.AsArray;
            // ToList runs the lazy map at once; each element goes through BsonToRuleMapper,
            // keeping array order.
            return SeqModule.ToList(SeqModule.Map(bsonToRule, items));
        }
    }

    /// <summary>
    /// Replaces any of the four settings fields that is null with its module's empty value and
    /// leaves every other field unchanged.
    /// </summary>
    internal sealed class GroupNormalizer : FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup>
    {
        internal GroupNormalizer()
        {
        }

        public override StoredEquipmentGroup Invoke(StoredEquipmentGroup g)
        {
            // Rebuilds the record with Defaults set to the empty star settings and every other field
            // copied. The same pattern repeats below for AlignmentSettings, IntegrationQualitySettings and StretchDefaults.
            var sp = ReferenceEquals(g.Defaults, null)
                ? new StoredEquipmentGroup(g.Id, g.Name, g.Description, g.cgv, g.RuleOverrides, g.NativeRotationSource, g.NativeRotationNoApplyProcessingIds, g.NativeRotationOptInProcessingIds, g.Notes, StoredStarSettingsModule.empty, g.AlignmentSettings, g.AstrometryImageScaleOverride, g.IntegrationQualitySettings, g.StretchDefaults, g.kBias, g.kDark, g.plate_scale, g.WarnOnMissingDark, g.WarnOnMissingFlat, g.createdAt, g.updatedAt)
                : g;
            // Each check reads the previous result (sp, then ap, then qp), so a group missing
            // several settings gets all of them filled. A group missing none comes back as the
            // same reference, uncopied; one missing all four is rebuilt four times.
            var ap = ReferenceEquals(sp.AlignmentSettings, null)
                ? new StoredEquipmentGroup(sp.Id, sp.Name, sp.Description, sp.cgv, sp.RuleOverrides, sp.NativeRotationSource, sp.NativeRotationNoApplyProcessingIds, sp.NativeRotationOptInProcessingIds, sp.Notes, sp.Defaults, StoredAlignmentSettingsModule.empty, sp.AstrometryImageScaleOverride, sp.IntegrationQualitySettings, sp.StretchDefaults, sp.kBias, sp.kDark, sp.plate_scale, sp.WarnOnMissingDark, sp.WarnOnMissingFlat, sp.createdAt, sp.updatedAt)
                : sp;
            var qp = ReferenceEquals(ap.IntegrationQualitySettings, null)
                ? new StoredEquipmentGroup(ap.Id, ap.Name, ap.Description, ap.cgv, ap.RuleOverrides, ap.NativeRotationSource, ap.NativeRotationNoApplyProcessingIds, ap.NativeRotationOptInProcessingIds, ap.Notes, ap.Defaults, ap.AlignmentSettings, ap.AstrometryImageScaleOverride, StoredIntegrationQualitySettingsModule.empty, ap.StretchDefaults, ap.kBias, ap.kDark, ap.plate_scale, ap.WarnOnMissingDark, ap.WarnOnMissingFlat, ap.createdAt, ap.updatedAt)
                : ap;
            // ReferenceEquals tests for null without calling any equality the record type defines.
            // Each constructor call must list arguments in the record's field order; swapping two
            // fields of one type, such as the two warning flags, would still compile but exchange
            // their values.
            return ReferenceEquals(qp.StretchDefaults, null)
                ? new StoredEquipmentGroup(qp.Id, qp.Name, qp.Description, qp.cgv, qp.RuleOverrides, qp.NativeRotationSource, qp.NativeRotationNoApplyProcessingIds, qp.NativeRotationOptInProcessingIds, qp.Notes, qp.Defaults, qp.AlignmentSettings, qp.AstrometryImageScaleOverride, qp.IntegrationQualitySettings, StoredStretchSettingsModule.empty, qp.kBias, qp.kDark, qp.plate_scale, qp.WarnOnMissingDark, qp.WarnOnMissingFlat, qp.createdAt, qp.updatedAt)
                : qp;
        }

        internal static readonly GroupNormalizer Shared = new GroupNormalizer();
    }

    /// <summary>
    /// Database-side twin of GroupSortKeyProjector and the one SortedGroups uses; both must build
    /// (cgv, Name) alike for the two stores to list groups in the same order.
    /// </summary>
    internal sealed class GroupSortKeyProjectorDb : FSharpFunc<StoredEquipmentGroup, Tuple<int, string>>
    {
        internal GroupSortKeyProjectorDb()
        {
        }

        public override Tuple<int, string> Invoke(StoredEquipmentGroup g)
        {
            return new Tuple<int, string>(g.cgv, g.Name);
        }

        internal static readonly GroupSortKeyProjectorDb Shared = new GroupSortKeyProjectorDb();
    }

    /// <summary>
    /// Database-side twin of GroupOrderProjector, keyed on cgv alone.
    /// </summary>
    internal sealed class GroupOrderProjectorDb : FSharpFunc<StoredEquipmentGroup, int>
    {
        internal GroupOrderProjectorDb()
        {
        }

        public override int Invoke(StoredEquipmentGroup g)
        {
            return g.cgv;
        }

        internal static readonly GroupOrderProjectorDb Shared = new GroupOrderProjectorDb();
    }

    /// <summary>
    /// Database counterpart of GroupBuilderStep1 with the same seven-argument curried shape; it
    /// carries the collection and normalize function in place of the dictionary.
    /// </summary>
    internal sealed class StoredGroupBuilder : OptimizedClosures.FSharpFunc<string, FSharpOption<string>, FSharpList<GroupRule>, FSharpOption<string>, FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, StoredEquipmentGroup>>>
    {
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal StoredGroupBuilder(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }

        public override FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, StoredEquipmentGroup>> Invoke(string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate, FSharpOption<string> darkTemplate)
        {
            // Nothing here touches col; the call only captures the five values.
            return new StoredGroupBuilderStep2(col, gate, normalize, this, name, description, rules, biasTemplate, darkTemplate);
        }
    }

    internal sealed partial class StoredGroupBuilderStep2 : OptimizedClosures.FSharpFunc<FSharpOption<string>, FSharpOption<string>, StoredEquipmentGroup>
    {
        /// <summary>
        /// Everything the builder's second call needs: the collection, gate and normalize function,
        /// the five first-step values, and the StoredGroupBuilder that made it.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;
        public StoredGroupBuilder OuterBuilder;
        public string name;
        public FSharpOption<string> description;
        public FSharpList<GroupRule> rules;
        public FSharpOption<string> biasTemplate;
        public FSharpOption<string> darkTemplate;

        internal StoredGroupBuilderStep2(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, StoredGroupBuilder outer, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate, FSharpOption<string> darkTemplate)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
            OuterBuilder = outer;
            this.name = name;
            this.description = description;
            this.rules = rules;
            this.biasTemplate = biasTemplate;
            this.darkTemplate = darkTemplate;
        }
    }

    /// <summary>
    /// Matches on Id, ignoring case, in the same way as the in-memory dictionary's keys.
    /// GroupIdPredicate and its lettered variants apply the identical rule.
    /// </summary>
    internal sealed class GroupIdMatcher : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdMatcher(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            // A null id matches nothing, since string.Equals with a null argument returns false; a
            // group whose Id is null throws here.
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class AllGroupsQuery : FSharpFunc<Unit, FSharpList<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Takes unit and returns a list of groups, holding the collection, gate and normalize
        /// function shared by the other database closures.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal AllGroupsQuery(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }

    internal sealed class GroupIdPredicate : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdPredicate(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            // Example: Id "Abc" matches "ABC" or "abc" but not "abc " with a trailing space,
            // because the comparison is ordinal and trims nothing.
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class FindGroupQuery : FSharpFunc<string, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Takes an Id string and returns an optional group, like GroupFinderById in the in-memory
        /// store.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal FindGroupQuery(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }

    /// <summary>
    /// Database-side name matcher. It compares Name ignoring case, like GroupNameMatcher.
    /// </summary>
    internal sealed class GroupNamePredicate : FSharpFunc<StoredEquipmentGroup, bool>
    {
        /// <summary>
        /// A null name argument matches nothing, as in GroupNameMatcher.
        /// </summary>
        public string name;

        internal GroupNamePredicate(string name)
        {
            this.name = name;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            return g.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class GroupCreatorDb : OptimizedClosures.FSharpFunc<string, string, StoredEquipmentGroup>
    {
        /// <summary>
        /// Database counterpart of GroupCreator, with the same two-string signature.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupCreatorDb(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }

    internal sealed class GroupIdPredicateB : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdPredicateB(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Database counterpart of GroupUpdateStep1: the same thirteen arguments split five, five and
    /// three, with col, gate and normalize carried through every step in place of the dictionary.
    /// </summary>
    internal sealed class GroupUpdateDbStep1 : OptimizedClosures.FSharpFunc<string, string, FSharpOption<string>, FSharpList<GroupRule>, FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<StoredStarSettings, FSharpFunc<StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>>>>>>
    {
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupUpdateDbStep1(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }

        /// <summary>
        /// Each call builds a new GroupUpdateDbStep2; this step only captures.
        /// </summary>
        public override FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<StoredStarSettings, FSharpFunc<StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>>>>> Invoke(string id, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate)
        {
            return new GroupUpdateDbStep2(col, gate, normalize, this, id, name, description, rules, biasTemplate);
        }
    }

    internal sealed class GroupUpdateDbStep2 : OptimizedClosures.FSharpFunc<FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, StoredStarSettings, StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>
    {
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;
        public GroupUpdateDbStep1 OuterStep1;
        public string id;
        public string name;
        public FSharpOption<string> description;
        public FSharpList<GroupRule> rules;
        public FSharpOption<string> biasTemplate;

        internal GroupUpdateDbStep2(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, GroupUpdateDbStep1 outer, string id, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
            OuterStep1 = outer;
            this.id = id;
            this.name = name;
            this.description = description;
            this.rules = rules;
            this.biasTemplate = biasTemplate;
        }

        /// <summary>
        /// Hands itself and OuterStep1 to Step3 with all ten values, as GroupUpdateStep2 does.
        /// </summary>
        public override FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>> Invoke(FSharpOption<string> darkTemplate, FSharpOption<string> flatTemplate, FSharpOption<string> lightTemplate, StoredStarSettings starSettings, StoredAlignmentSettings alignmentSettings)
        {
            return new GroupUpdateDbStep3(col, gate, normalize, OuterStep1, id, name, description, rules, biasTemplate, this, darkTemplate, flatTemplate, lightTemplate, starSettings, alignmentSettings);
        }
    }

    internal sealed partial class GroupUpdateDbStep3 : OptimizedClosures.FSharpFunc<FSharpOption<double>, StoredIntegrationQualitySettings, StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Final database update step, holding the ten captured values for the last call's three
        /// arguments.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;
        public GroupUpdateDbStep1 OuterStep1;
        public string id;
        public string name;
        public FSharpOption<string> description;
        public FSharpList<GroupRule> rules;
        public FSharpOption<string> biasTemplate;
        public GroupUpdateDbStep2 OuterStep2;
        public FSharpOption<string> darkTemplate;
        public FSharpOption<string> flatTemplate;
        public FSharpOption<string> lightTemplate;
        public StoredStarSettings starSettings;
        public StoredAlignmentSettings alignmentSettings;

        internal GroupUpdateDbStep3(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize, GroupUpdateDbStep1 outer, string id, string name, FSharpOption<string> description, FSharpList<GroupRule> rules, FSharpOption<string> biasTemplate, GroupUpdateDbStep2 step, FSharpOption<string> darkTemplate, FSharpOption<string> flatTemplate, FSharpOption<string> lightTemplate, StoredStarSettings starSettings, StoredAlignmentSettings alignmentSettings)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
            OuterStep1 = outer;
            this.id = id;
            this.name = name;
            this.description = description;
            this.rules = rules;
            this.biasTemplate = biasTemplate;
            OuterStep2 = step;
            this.darkTemplate = darkTemplate;
            this.flatTemplate = flatTemplate;
            this.lightTemplate = lightTemplate;
            this.starSettings = starSettings;
            this.alignmentSettings = alignmentSettings;
        }
    }

    internal sealed partial class GroupExistsQuery : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Holds no normalize function; its result is a bool, so no group is handed back.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;

        internal GroupExistsQuery(ILiteCollection<StoredEquipmentGroup> col, object gate)
        {
            this.col = col;
            this.gate = gate;
        }
    }

    internal sealed class GroupIdPredicateC : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdPredicateC(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class GroupsDeleterDb : FSharpFunc<FSharpList<string>, Unit>
    {
        /// <summary>
        /// Takes a list of Id strings and returns unit.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupsDeleterDb(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }

    internal sealed partial class IdsMatchQuery : OptimizedClosures.FSharpFunc<string, string, bool>
    {
        /// <summary>
        /// Two strings to a bool; like GroupExistsQuery it holds only the collection and gate.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;

        internal IdsMatchQuery(ILiteCollection<StoredEquipmentGroup> col, object gate)
        {
            this.col = col;
            this.gate = gate;
        }
    }

    /// <summary>
    /// Database twin of GroupFinderWithFields, routed through ApplySubtypeDb.
    /// </summary>
    internal sealed class GroupFinderDbWithFields : OptimizedClosures.FSharpFunc<string, string, string, FSharpOption<StoredEquipmentGroup>>
    {
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupFinderDbWithFields(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }

        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, string subtype, string fields)
        {
            // fields goes in as Some even when it is null; GroupFinderDbBySubtype passes None
            // instead.
            return EquipmentStoreModule.ApplySubtypeDb(col, gate, normalize, id, subtype, FSharpOption<string>.Some(fields));
        }
    }

    internal sealed class GroupFinderDbBySubtype : OptimizedClosures.FSharpFunc<string, string, FSharpOption<StoredEquipmentGroup>>
    {
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupFinderDbBySubtype(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }

        public override FSharpOption<StoredEquipmentGroup> Invoke(string id, string subtype)
        {
            // null here is F# None.
            return EquipmentStoreModule.ApplySubtypeDb(col, gate, normalize, id, subtype, null);
        }
    }

    internal sealed class GroupIdPredicateD : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdPredicateD(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class GroupFinderDbByNumber : OptimizedClosures.FSharpFunc<string, FSharpOption<double>, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Database twin of GroupFinderByNumber: an Id and an optional double.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupFinderDbByNumber(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }

    internal sealed class GroupIdPredicateE : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdPredicateE(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class GroupFinderDbByOptionalFlag : OptimizedClosures.FSharpFunc<string, FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Database twin of GroupFinderByOptionalFlag; GroupFinderDbByOptionalFlagOrDefault has the
        /// same signature and follows it in the store.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupFinderDbByOptionalFlag(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }

    internal sealed class GroupIdPredicateF : FSharpFunc<StoredEquipmentGroup, bool>
    {
        public string id;

        internal GroupIdPredicateF(string id)
        {
            this.id = id;
        }

        public override bool Invoke(StoredEquipmentGroup g)
        {
            return g.Id.Equals(id, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed partial class GroupFinderDbByOptionalFlagOrDefault : OptimizedClosures.FSharpFunc<string, FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>
    {
        /// <summary>
        /// Last of the thirteen database closures, filling the final slot of EquipmentStore.
        /// </summary>
        public ILiteCollection<StoredEquipmentGroup> col;
        public object gate;
        public FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize;

        internal GroupFinderDbByOptionalFlagOrDefault(ILiteCollection<StoredEquipmentGroup> col, object gate, FSharpFunc<StoredEquipmentGroup, StoredEquipmentGroup> normalize)
        {
            this.col = col;
            this.gate = gate;
            this.normalize = normalize;
        }
    }
}
