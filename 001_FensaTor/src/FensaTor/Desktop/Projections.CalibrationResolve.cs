/*
 * Closure objects used while resolving calibration frames: predicates, key selectors, comparers
 * and deferred resolvers, each an FSharpFunc subclass that keeps its captured values in public
 * fields. Most Invoke methods forward those fields to a Projections function. The light-frame
 * filters combine isLight, the target name, the group token and the filter. The slot resolvers
 * wrap resolveBiasSlot, resolveDarkSlot and resolveFlatSlot so that the work runs only when the
 * unit thunk is invoked. CalibrationSlotUpdater rebuilds a FrameCalibration and reports through a
 * shared FSharpRef whether it changed. ResolveKeyBuilder, ResolveKeySelector and
 * UnresolvedDtoBuilder share one five-field key layout, so the tuple positions must stay in step
 * across all three.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static FensaTor.PreProcessing.Alignment;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class Projections
    {
        internal sealed partial class FlatNightSelector : FSharpFunc<ArtifactRecord, FSharpOption<Tuple<ArtifactRecord, FSharpOption<DateTime>>>>
        {
            /// <summary>
            /// Looks up the flat night for m.bux. A record is dropped (F# None is null) only when a
            /// night is known and CalibrationEpoch.crosses returns true for it against events and
            /// day. A record with no known night is kept and paired with None, so callers must
            /// handle an absent night.
            /// </summary>
            public override FSharpOption<Tuple<ArtifactRecord, FSharpOption<DateTime>>> Invoke(ArtifactRecord m) {
                FSharpOption<DateTime> mNight = this.flatNightOf.Invoke(m.bux);

                // The null check must come first, because reading mNight.Value on a None option,
                // which is null, would throw.
                if (mNight != null && CalibrationEpoch.crosses(this.events, mNight.Value, this.day))
                {
                    return null;
                }
                else
                {
                    return FSharpOption<Tuple<ArtifactRecord, FSharpOption<DateTime>>>.Some(new Tuple<ArtifactRecord, FSharpOption<DateTime>>(m, mNight));
                }
            }
        }

        [Serializable]
        internal sealed class RecordCalibrationMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public ArtifactRecord r;

            [DebuggerNonUserCode]
            internal RecordCalibrationMatcher(ArtifactRecord r) {
                this.r = r;
            }

            /// <summary>
            /// Matches only when all six fields bwv, bvh, bvi, bwa, bwb and bvo equal those of r
            /// under F# structural equality. Two None options count as equal, and a None never
            /// equals a Some. The &amp;&amp; chain stops at the first mismatch.
            /// </summary>
            public override bool Invoke(ArtifactRecord m) {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(m.bwv, this.r.bwv) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(m.bvh, this.r.bvh) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(m.bvi, this.r.bvi) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(m.bwa, this.r.bwa) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(m.bwb, this.r.bwb) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(m.bvo, this.r.bvo);
            }
        }

        [Serializable]
        internal sealed class FlatMasterPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCodeAttribute]
            internal FlatMasterPredicate() {
            }

            /// <summary>
            /// Holds no state, so callers use the shared Instance below instead of allocating a new
            /// one.
            /// </summary>
            public override bool Invoke(ArtifactRecord r) {
                return Projections.isMaster("Flat", r);
            }

            internal static readonly FlatMasterPredicate Instance = new FlatMasterPredicate();
        }

        [Serializable]
        internal sealed class CatalogBindingPredicate : FSharpFunc<SlotBinding, bool>
        {
            public Catalog catalog;

            [DebuggerNonUserCodeAttribute]
            internal CatalogBindingPredicate(Catalog catalog) {
                this.catalog = catalog;
            }

            /// <summary>
            /// Runs the same test as the first clause of SlotNeedsResolutionPredicate, without the
            /// epoch and statistics checks.
            /// </summary>
            public override bool Invoke(SlotBinding b) {
                return Projections.fja(this.catalog, b);
            }
        }

        [Serializable]
        internal sealed class SlotNeedsResolutionPredicate : FSharpFunc<SlotBinding, bool>
        {
            public Catalog catalog;

            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;

            public ArtifactRecord r;

            public FSharpList<DateTime> events;

            [DebuggerNonUserCodeAttribute]
            internal SlotNeedsResolutionPredicate(Catalog catalog, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, ArtifactRecord r, FSharpList<DateTime> events) {
                this.catalog = catalog;
                this.flatNightOf = flatNightOf;
                this.r = r;
                this.events = events;
            }

            /// <summary>
            /// A slot needs work when any of the three checks is true. The || operator evaluates
            /// them in order and stops at the first true, so flatCrossesEpochWith and
            /// flatStatsPending run only when fja returned false.
            /// </summary>
            public override bool Invoke(SlotBinding b) {
                return Projections.fja(this.catalog, b) || Projections.flatCrossesEpochWith(this.catalog, this.flatNightOf, this.events, this.r, b) || Projections.flatStatsPending(this.catalog, b);
            }
        }

        [Serializable]
        internal sealed class BiasSlotResolver : FSharpFunc<Unit, FSharpOption<string>>
        {
            public Catalog catalog;

            public ArtifactRecord r;

            public FSharpSet<string> biasFields;

            [DebuggerNonUserCodeAttribute]
            internal BiasSlotResolver(Catalog catalog, ArtifactRecord r, FSharpSet<string> biasFields) {
                this.catalog = catalog;
                this.r = r;
                this.biasFields = biasFields;
            }

            /// <summary>
            /// Nothing is resolved when the closure is built. Each Invoke calls resolveBiasSlot
            /// again, because no result is cached here.
            /// </summary>
            public override FSharpOption<string> Invoke(Unit unitVar0) {
                return Projections.resolveBiasSlot(this.catalog, this.biasFields, this.r);
            }
        }

        [Serializable]
        internal sealed class DarkSlotResolver : FSharpFunc<Unit, FSharpOption<string>>
        {
            public Catalog catalog;

            public ArtifactRecord r;

            public FSharpSet<string> darkFields;

            public double darkTol;

            [DebuggerNonUserCodeAttribute]
            internal DarkSlotResolver(Catalog catalog, ArtifactRecord r, FSharpSet<string> darkFields, double darkTol) {
                this.catalog = catalog;
                this.r = r;
                this.darkFields = darkFields;
                this.darkTol = darkTol;
            }

            /// <summary>
            /// Works like the bias resolver but also passes darkTol. Each Invoke recomputes the
            /// slot.
            /// </summary>
            public override FSharpOption<string> Invoke(Unit unitVar0) {
                return Projections.resolveDarkSlot(this.catalog, this.darkFields, this.darkTol, this.r);
            }
        }

        [Serializable]
        internal sealed class FlatSlotResolver : FSharpFunc<Unit, FSharpOption<string>>
        {
            public Catalog catalog;

            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;

            public FSharpList<ArtifactRecord> flatMasters;

            public ArtifactRecord r;

            public FSharpList<DateTime> events;

            [DebuggerNonUserCodeAttribute]
            internal FlatSlotResolver(Catalog catalog, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpList<ArtifactRecord> flatMasters, ArtifactRecord r, FSharpList<DateTime> events) {
                this.catalog = catalog;
                this.flatNightOf = flatNightOf;
                this.flatMasters = flatMasters;
                this.r = r;
                this.events = events;
            }

            /// <summary>
            /// events is passed before flatMasters, the reverse of the constructor's order. The two
            /// lists have different element types, so swapping them would not compile.
            /// </summary>
            public override FSharpOption<string> Invoke(Unit unitVar0) {
                return Projections.resolveFlatSlot(this.catalog, this.flatNightOf, this.events, this.flatMasters, this.r);
            }
        }

        [Serializable]
        internal sealed class CalibrationSlotUpdater : FSharpFunc<FrameCalibration, FrameCalibration>
        {
            /// <summary>
            /// Passed unchanged to each of the three fjd calls.
            /// </summary>
            public Projections.ResolveMode mode;

            /// <summary>
            /// The same list instance goes to every fjd call, so the bias, dark and flat updates
            /// all work against one shared collection.
            /// </summary>
            public List<Tuple<string, string, ArtifactRecord>> results;

            public ArtifactRecord r;

            public FSharpFunc<SlotBinding, bool> slotBroken;

            public FSharpFunc<SlotBinding, bool> flatFlagged;

            /// <summary>
            /// The nested option has three states: outer None, Some None, and Some Some value. Each
            /// of the three is handed unchanged to fjd for its own slot.
            /// </summary>
            public FSharpOption<FSharpOption<string>> desiredBias;

            public FSharpOption<FSharpOption<string>> desiredDark;

            public FSharpOption<FSharpOption<string>> desiredFlat;

            /// <summary>
            /// Shared with the caller, which reads contents after Invoke. It is overwritten on
            /// every call, so only the result of the last invocation survives.
            /// </summary>
            public FSharpRef<bool> changed;

            [DebuggerNonUserCodeAttribute]
            internal CalibrationSlotUpdater(Projections.ResolveMode mode, List<Tuple<string, string, ArtifactRecord>> results, ArtifactRecord r, FSharpFunc<SlotBinding, bool> slotBroken, FSharpFunc<SlotBinding, bool> flatFlagged, FSharpOption<FSharpOption<string>> desiredBias, FSharpOption<FSharpOption<string>> desiredDark, FSharpOption<FSharpOption<string>> desiredFlat, FSharpRef<bool> changed) {
                this.mode = mode;
                this.results = results;
                this.r = r;
                this.slotBroken = slotBroken;
                this.flatFlagged = flatFlagged;
                this.desiredBias = desiredBias;
                this.desiredDark = desiredDark;
                this.desiredFlat = desiredFlat;
                this.changed = changed;
            }

            public override FrameCalibration Invoke(FrameCalibration fresh) {
                // Only the bias, dark and flat slots are recomputed. LightId, Pedestal and UpdatedAt are copied
                // from the fresh value. The flat slot uses flatFlagged as its broken test, while
                // bias and dark share slotBroken.
                FrameCalibration cal = new FrameCalibration(fresh.LightId, Projections.fjd(this.mode, this.results, this.r, "bias", this.slotBroken, this.desiredBias, fresh.Bias), Projections.fjd(this.mode, this.results, this.r, "dark", this.slotBroken, this.desiredDark, fresh.Dark), Projections.fjd(this.mode, this.results, this.r, "flat", this.flatFlagged, this.desiredFlat, fresh.Flat), fresh.Pedestal, fresh.UpdatedAt);

                // Compares the whole record structurally, including the fields copied from fresh.
                // changed is therefore true only when at least one of the bias, dark or flat slots
                // came back different.
                this.changed.contents = !cal.Equals(fresh, LanguagePrimitives.GenericEqualityComparer);

                return cal;
            }
        }

        [Serializable]
        internal sealed class ResultNameKindMatcher : FSharpFunc<Tuple<string, string, ArtifactRecord>, bool>
        {
            public string name;

            public string kind;

            [DebuggerNonUserCodeAttribute]
            internal ResultNameKindMatcher(string name, string kind) {
                this.name = name;
                this.kind = kind;
            }

            /// <summary>
            /// Compares Item1 with name and Item2 with kind using ordinal string.Equals, under
            /// which two nulls are equal. The record in Item3 is ignored.
            /// </summary>
            public override bool Invoke(Tuple<string, string, ArtifactRecord> tupledArg) {
                string action = tupledArg.Item1;

                string targetName = tupledArg.Item2;

                if (string.Equals(action, this.name) && string.Equals(targetName, this.kind))
                    return true;
                else
                    return false;
            }
        }

        [Serializable]
        internal sealed class UnresolvedDtoBuilder : FSharpFunc<Tuple<Tuple<string, string, string, string, string>, IEnumerable<Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>>>, ApiContracts.ResolveUnresolvedDto>
        {
            public EquipmentStore equipment;

            [DebuggerNonUserCodeAttribute]
            internal UnresolvedDtoBuilder(EquipmentStore equipment) {
                this.equipment = equipment;
            }

            /// <summary>
            /// Builds one DTO per key group. The count is the group's length, and every
            /// equipment-derived field is taken from the first record alone; the other records in
            /// the group are not consulted.
            /// </summary>
            public override ApiContracts.ResolveUnresolvedDto Invoke(Tuple<Tuple<string, string, string, string, string>, IEnumerable<Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>>> tupledArg) {
                Tuple<string, string, string, string, string> key = tupledArg.Item1;

                IEnumerable<Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>> group = tupledArg.Item2;

                // Unpacks the key in the order ResolveKeyBuilder lays it out: Item1 action, Item2
                // day, Item3 target, Item4 filter, Item5 criteria JSON.
                string day = key.Item2;

                string action = key.Item1;

                string filter = key.Item4;

                string target = key.Item3;

                string criteriaJson = key.Item5;

                // SeqModule.Head throws on an empty sequence, so the group must hold at least one
                // element.
                ArtifactRecord first = SeqModule.Head<Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>>(group).Item2;

                // The DTO constructor takes day, target, filter and action in that order, which
                // differs from the key's tuple order. Each equipment lookup passes the action, the
                // first record, a field name string and that record's raw value.
                return new ApiContracts.ResolveUnresolvedDto(day, target, filter, action, SeqModule.Length<Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>>(group), criteriaJson, Projections.fjk(this.equipment, action, first, "instrument", first.bvu), Projections.fji(this.equipment, action, first, "gain", first.bvw), Projections.fji(this.equipment, action, first, "offset", first.bvx), Projections.fjk(this.equipment, action, first, "readout", first.bvy), Projections.fjj(this.equipment, action, first, "xbin", first.bwa), Projections.fjj(this.equipment, action, first, "ybin", first.bwb), Projections.fji(this.equipment, action, first, "exposure", first.bvl), Projections.fji(this.equipment, action, first, "settemp", first.bwg));
            }
        }

        [Serializable]
        internal sealed class ResolveKeySelector : FSharpFunc<Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>, Tuple<string, string, string, string, string>>
        {
            [DebuggerNonUserCodeAttribute]
            internal ResolveKeySelector() {
            }

            /// <summary>
            /// Extracts the key half of a (key, record) pair made by ResolveKeyBuilder.
            /// </summary>
            public override Tuple<string, string, string, string, string> Invoke(Tuple<Tuple<string, string, string, string, string>, ArtifactRecord> tupledArg) {
                return tupledArg.Item1;
            }

            internal static readonly ResolveKeySelector Instance = new ResolveKeySelector();
        }

        [Serializable]
        internal sealed class ResolveKeyBuilder : FSharpFunc<Tuple<string, string, ArtifactRecord>, Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>>
        {
            public EquipmentStore equipment;

            [DebuggerNonUserCodeAttribute]
            internal ResolveKeyBuilder(EquipmentStore equipment) {
                this.equipment = equipment;
            }

            /// <summary>
            /// Produces a (key, record) pair whose key shape depends on action. For "flat" the key
            /// carries day, target and filter, with null criteria. For any other action, day and
            /// filter are null and the criteria JSON carries the match instead.
            /// </summary>
            public override Tuple<Tuple<string, string, string, string, string>, ArtifactRecord> Invoke(Tuple<string, string, ArtifactRecord> tupledArg) {
                string action = tupledArg.Item1;

                string kind = tupledArg.Item2;

                ArtifactRecord r = tupledArg.Item3;

                string targetOrNull;

                FSharpOption<string> tgt = r.bwv;

                // r.bwv is an F# option whose None is null, so it is flattened to a plain string,
                // possibly null, for use in the key tuple.
                if (tgt != null)
                {
                    targetOrNull = tgt.Value;
                }
                else
                {
                    targetOrNull = null;
                }

                string keyAction;

                string day;

                string target;

                string filter;

                string criteriaJson;

                // string.Equals is ordinal, so only the exact lowercase "flat" takes this branch.
                // A value such as "Flat" falls through to the criteria branch.
                if (string.Equals(action, "flat"))
                {
                    keyAction = action;

                    FSharpOption<DateTime> sessionDate = Projections.sessionDay(r);

                    FSharpOption<string> dayText;

                    if (sessionDate != null)
                    {
                        // The "yyyy-MM-dd" format keeps only the calendar day, with month and day
                        // zero-padded, and drops the time of day. A record with no session day
                        // ends up with a null day below.
                        dayText = FSharpOption<string>.Some(sessionDate.Value.ToString("yyyy-MM-dd"));
                    }
                    else
                    {
                        dayText = null;
                    }

                    if (dayText != null)
                    {
                        day = dayText.Value;
                    }
                    else
                    {
                        day = null;
                    }

                    target = targetOrNull;

                    FSharpOption<string> filterOption = r.bvo;

                    if (filterOption != null)
                    {
                        filter = filterOption.Value;
                    }
                    else
                    {
                        filter = null;
                    }

                    // Flat keys are distinguished by day, target and filter alone, so the criteria
                    // slot stays null.
                    criteriaJson = null;
                }
                else
                {
                    keyAction = action;

                    day = null;

                    target = targetOrNull;

                    filter = null;

                    // criteriaOf builds the key's criteria text from the field set that
                    // matchFieldSet returns for this action and r.bwv. Day and filter are null
                    // here, so records with equal action, target and criteria share one key.
                    criteriaJson = Projections.criteriaOf(Projections.matchFieldSet(this.equipment, action, r.bwv), action, r);
                }

                return new Tuple<Tuple<string, string, string, string, string>, ArtifactRecord>(new Tuple<string, string, string, string, string>(keyAction, day, target, filter, criteriaJson), r);
            }
        }

        [Serializable]
        internal sealed class UnresolvedResultPredicate : FSharpFunc<Tuple<string, string, ArtifactRecord>, bool>
        {
            public EquipmentStore equipment;

            [DebuggerNonUserCodeAttribute]
            internal UnresolvedResultPredicate(EquipmentStore equipment) {
                this.equipment = equipment;
            }

            public override bool Invoke(Tuple<string, string, ArtifactRecord> tupledArg) {
                string action = tupledArg.Item1;

                string kind = tupledArg.Item2;

                ArtifactRecord r = tupledArg.Item3;

                // Only results whose kind is exactly "unresolved" reach fjg. Every other kind is
                // rejected without calling it.
                if (string.Equals(kind, "unresolved"))
                    return Projections.fjg(this.equipment, action, r);
                else
                    return false;
            }
        }

        [Serializable]
        internal sealed class SessionCalibrationKeyCanonicalizer : FSharpFunc<SessionCalibrationKey, string>
        {
            [DebuggerNonUserCodeAttribute]
            internal SessionCalibrationKeyCanonicalizer() {
            }

            public override string Invoke(SessionCalibrationKey k) {
                return SessionCalibrationKeyModule.canonical(k);
            }

            internal static readonly SessionCalibrationKeyCanonicalizer Instance = new SessionCalibrationKeyCanonicalizer();
        }

        [Serializable]
        internal sealed class RecipeKeyFinder : FSharpFunc<ArtifactRecord, FSharpOption<SessionCalibrationKey>>
        {
            public FSharpOption<string> sessionInstrument;

            [DebuggerNonUserCodeAttribute]
            internal RecipeKeyFinder(FSharpOption<string> sessionInstrument) {
                this.sessionInstrument = sessionInstrument;
            }

            public override FSharpOption<SessionCalibrationKey> Invoke(ArtifactRecord r) {
                return Projections.tryRecipeKeyOf(this.sessionInstrument, r);
            }
        }

        [Serializable]
        internal sealed class SameSessionGroupPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            public DateTime sessionDate;

            public FSharpOption<string> eg;

            [DebuggerNonUserCodeAttribute]
            internal SameSessionGroupPredicate(DateTime sessionDate, FSharpOption<string> eg) {
                this.sessionDate = sessionDate;
                this.eg = eg;
            }

            /// <summary>
            /// Keeps light frames whose session day equals sessionDate with its time stripped. When
            /// eg is set, the record's group token must also equal it; when eg is None, any group
            /// passes.
            /// </summary>
            public override bool Invoke(ArtifactRecord r) {
                if (Projections.isLight(r))
                {
                    FSharpOption<DateTime> matchValue = Projections.sessionDay(r);

                    DateTime sessionDate0 = this.sessionDate.Date;

                    // A record with no session day yields None, which never equals a Some, so that
                    // record is rejected here.
                    bool sameDay = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(matchValue, FSharpOption<DateTime>.Some(sessionDate0));

                    if (!sameDay)
                    {
                        return false;
                    }
                    else if (this.eg != null)
                    {
                        string expectedGroup = this.eg.Value;

                        return string.Equals(Projections.groupToken(r), expectedGroup);
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        [Serializable]
        internal sealed class TargetGroupFilterPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            public TargetKey key;

            public FSharpOption<string> filter;

            public string groupTok;

            [DebuggerNonUserCodeAttribute]
            internal TargetGroupFilterPredicate(TargetKey key, FSharpOption<string> filter, string groupTok) {
                this.key = key;
                this.filter = filter;
                this.groupTok = groupTok;
            }

            /// <summary>
            /// Requires a light frame whose target name equals key.cuz and whose group token equals
            /// groupTok. It then compares r.bvo with filter directly, so a None filter selects only
            /// records that have no bvo.
            /// </summary>
            public override bool Invoke(ArtifactRecord r) {
                bool isLight = Projections.isLight(r);

                if (isLight && string.Equals(Projections.targetNameOf(r), this.key.cuz))
                {
                    bool andGroup = string.Equals(Projections.groupToken(r), this.groupTok);

                    if (andGroup)
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(r.bvo, this.filter);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        [Serializable]
        internal sealed class OptionalScoreSelector : FSharpFunc<ArtifactRecord, double>
        {
            public FSharpFunc<ArtifactRecord, FSharpOption<double>> sel;

            [DebuggerNonUserCodeAttribute]
            internal OptionalScoreSelector(FSharpFunc<ArtifactRecord, FSharpOption<double>> sel) {
                this.sel = sel;
            }

            public override double Invoke(ArtifactRecord r) {
                // In F# a None option is null, so the type pattern fails for it and a missing
                // score becomes positive infinity. A present score passes through unchanged; for
                // example, 3.5 stays 3.5.
                return this.sel.Invoke(r) is FSharpOption<double> score ? score.Value : double.PositiveInfinity;
            }
        }

        [Serializable]
        internal sealed class ScoreComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            public FSharpFunc<ArtifactRecord, FSharpOption<double>> sel;

            [DebuggerNonUserCodeAttribute]
            internal ScoreComparer(FSharpFunc<ArtifactRecord, FSharpOption<double>> sel) {
                this.sel = sel;
            }

            /// <summary>
            /// Orders by descending score, so a comes before b when a scores higher. For example,
            /// with a at 2 and b at 1, scoreB &lt; scoreA holds and -1 is returned.
            /// </summary>
            public override int Invoke(ArtifactRecord a, ArtifactRecord b) {
                double scoreB = Projections.fjm(this.sel, b);

                double scoreA = Projections.fjm(this.sel, a);

                if (scoreB < scoreA)
                {
                    return -1;
                }
                if (scoreB > scoreA)
                {
                    return 1;
                }
                else if (scoreB == scoreA)
                {
                    return 0;
                }
                else if (scoreA == scoreA)
                {
                    // Reached only when one of the scores is NaN, since none of the three
                    // comparisons held. Here scoreA is a number, so scoreB is the NaN, and -1
                    // places the NaN record after a.
                    return -1;
                }
                else if (scoreB == scoreB)
                {
                    // Here scoreA is NaN and scoreB is a number, so b goes first. When both are
                    // NaN, the final branch treats them as equal.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        [Serializable]
        internal sealed class PrimaryScoreSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
        {
            [DebuggerNonUserCodeAttribute]
            internal PrimaryScoreSelector() {
            }

            /// <summary>
            /// Returns bxk unchanged, including a None.
            /// </summary>
            public override FSharpOption<double> Invoke(ArtifactRecord r) {
                return r.bxk;
            }

            internal static readonly PrimaryScoreSelector Instance = new PrimaryScoreSelector();
        }

        [Serializable]
        internal sealed class SecondaryScoreSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
        {
            [DebuggerNonUserCodeAttribute]
            internal SecondaryScoreSelector() {
            }

            public override FSharpOption<double> Invoke(ArtifactRecord r) {
                return r.bxl;
            }

            internal static readonly SecondaryScoreSelector Instance = new SecondaryScoreSelector();
        }

        [Serializable]
        internal sealed class TertiaryScoreSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
        {
            [DebuggerNonUserCodeAttribute]
            internal TertiaryScoreSelector() {
            }

            public override FSharpOption<double> Invoke(ArtifactRecord r) {
                return r.bxn;
            }

            internal static readonly TertiaryScoreSelector Instance = new TertiaryScoreSelector();
        }

        [Serializable]
        internal sealed class IntScoreSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
        {
            [DebuggerNonUserCodeAttribute]
            internal IntScoreSelector() {
            }

            public override FSharpOption<double> Invoke(ArtifactRecord r) {
                // Widens the integer bxj to double so that it has the same FSharpOption<double>
                // shape as the other selectors. Every int converts exactly, and None stays None.
                FSharpOption<int> intScore = r.bxj;

                if (intScore != null)
                {
                    int value = intScore.Value;

                    return FSharpOption<double>.Some((double)value);
                }
                else
                {
                    return null;
                }
            }

            internal static readonly IntScoreSelector Instance = new IntScoreSelector();
        }

        [Serializable]
        internal sealed class QuaternaryScoreSelector : FSharpFunc<ArtifactRecord, FSharpOption<double>>
        {
            [DebuggerNonUserCodeAttribute]
            internal QuaternaryScoreSelector() {
            }

            public override FSharpOption<double> Invoke(ArtifactRecord r) {
                return r.bxm;
            }

            internal static readonly QuaternaryScoreSelector Instance = new QuaternaryScoreSelector();
        }

        [Serializable]
        internal sealed class QualityScoreComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            [DebuggerNonUserCodeAttribute]
            internal QualityScoreComparer() {
            }

            /// <summary>
            /// Applies the same ordering rule as ScoreComparer to qualityScore: higher scores
            /// first, any NaN after every number, and two NaNs equal.
            /// </summary>
            public override int Invoke(ArtifactRecord a, ArtifactRecord b) {
                double scoreB = Projections.qualityScore(b);
                double scoreA = Projections.qualityScore(a);

                if (scoreB < scoreA)
                {
                    return -1;
                }
                if (scoreB > scoreA)
                {
                    return 1;
                }
                else if (scoreB == scoreA)
                {
                    return 0;
                }
                else if (scoreA == scoreA)
                {
                    return -1;
                }
                else if (scoreB == scoreB)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            internal static readonly QualityScoreComparer Instance = new QualityScoreComparer();
        }

        [Serializable]
        internal sealed class TargetRejectionFilter : FSharpFunc<ArtifactRecord, bool>
        {
            public TargetKey key;

            public FSharpOption<string> filter;

            public bool includeRejected;

            public string groupTok;

            [DebuggerNonUserCodeAttribute]
            internal TargetRejectionFilter(TargetKey key, FSharpOption<string> filter, bool includeRejected, string groupTok) {
                this.key = key;
                this.filter = filter;
                this.includeRejected = includeRejected;
                this.groupTok = groupTok;
            }

            /// <summary>
            /// Runs the same target, group and filter tests as TargetGroupFilterPredicate, written
            /// as an explicit Some/None branch, and adds a final gate on bwu.
            /// </summary>
            public override bool Invoke(ArtifactRecord r) {
                bool isLight = Projections.isLight(r);

                if (isLight && string.Equals(Projections.targetNameOf(r), this.key.cuz))
                {
                    bool andGroup = string.Equals(Projections.groupToken(r), this.groupTok);

                    if (andGroup)
                    {
                        bool flag;

                        if (this.filter != null)
                        {
                            string expectedFilter = this.filter.Value;

                            // Wrapping the expected filter back in Some turns the test into an
                            // exact match on the string inside bvo. When no filter is set, only
                            // records without a bvo pass.
                            flag = LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(r.bvo, FSharpOption<string>.Some(expectedFilter));
                        }
                        else
                        {
                            flag = r.bvo == null;
                        }

                        if (flag)
                        {
                            if (this.includeRejected)
                            {
                                return true;
                            }
                            else
                            {
                                // When includeRejected is false, records with bwu set to true are
                                // excluded. When it is true, every record that passed the earlier
                                // tests is kept.
                                return !r.bwu;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        [Serializable]
        internal sealed class AlignmentKeySelector : FSharpFunc<AlignmentRecord, Tuple<string, AlignmentRecord>>
        {
            [DebuggerNonUserCodeAttribute]
            internal AlignmentKeySelector() {
            }

            /// <summary>
            /// Pairs each alignment record with its cxl value as the key and leaves the record
            /// itself untouched.
            /// </summary>
            public override Tuple<string, AlignmentRecord> Invoke(AlignmentRecord a) {
                return new Tuple<string, AlignmentRecord>(a.cxl, a);
            }

            internal static readonly AlignmentKeySelector Instance = new AlignmentKeySelector();
        }

        [Serializable]
        internal sealed class CoarseAlignmentKeySelector : FSharpFunc<CoarseAlignmentRecord, Tuple<string, CoarseAlignmentRecord>>
        {
            [DebuggerNonUserCodeAttribute]
            internal CoarseAlignmentKeySelector() {
            }

            /// <summary>
            /// Makes the same kind of pair as AlignmentKeySelector, keyed by czq.
            /// </summary>
            public override Tuple<string, CoarseAlignmentRecord> Invoke(CoarseAlignmentRecord c) {
                return new Tuple<string, CoarseAlignmentRecord>(c.czq, c);
            }

            internal static readonly CoarseAlignmentKeySelector Instance = new CoarseAlignmentKeySelector();
        }

        [Serializable]
        internal sealed partial class CalibrationArtifactItemMapper : FSharpFunc<ArtifactRecord, CalibrationArtifactItemDto>
        {
            /// <summary>
            /// Captured state shared by every record this mapper turns into a
            /// CalibrationArtifactItemDto.
            /// </summary>
            public EquipmentStore equipment;

            public FSharpFunc<string, TransformPrior> coarsePriorOf;

            /// <summary>
            /// An F# option, so null here means None, that is, no reference id.
            /// </summary>
            public FSharpOption<string> referenceId;

            public FSharpMap<string, AlignmentRecord> byArtifact;

            /// <summary>
            /// Coarse alignment records are kept in their own map, separate from byArtifact, so a
            /// record can have an entry in one map and not the other.
            /// </summary>
            public FSharpMap<string, CoarseAlignmentRecord> coarseByArtifact;
        }
    }
}
