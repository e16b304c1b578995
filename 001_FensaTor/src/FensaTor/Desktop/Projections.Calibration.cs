/*
 * Works out how light frames are calibrated from catalog records. It turns a light's stored bias,
 * dark and flat bindings into wire DTOs and status strings, tallies slot states, builds the
 * CalibrationSpec a light is processed with, and picks masters for empty or broken slots. Picking
 * runs in layers: matchFieldSet gives the header fields a slot must share, fieldsMatch compares
 * them through fieldValue, the resolve*Slot methods rank the matching masters of one kind, and fjd
 * decides whether a slot takes the pick and logs the outcome. Masters are looked up by id through
 * catalog.GetById, and classifySlot and fja call a missing or rejected master broken.
 */
using System;
using System.Collections.Generic;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// The calibration side of Projections: slot states, masters health, completeness of a light's
    /// calibration, and the choice of bias, dark and flat masters for a light.
    /// </summary>
    public static partial class Projections
    {
        /// <summary>
        /// Each of the three slots goes through slotDto; the pedestal is copied as is and the
        /// update time passes through nVal.
        /// </summary>
        internal static ApiContracts.FrameCalibrationDto frameCalibrationDto(FrameCalibration fc) =>
            new ApiContracts.FrameCalibrationDto(fc.LightId, slotDto(fc.Bias), slotDto(fc.Dark), slotDto(fc.Flat), fc.Pedestal, nVal(fc.UpdatedAt));

        /// <summary>
        /// Splits a binding into its wire string and, when it points at a master, that master's id;
        /// a binding without a master sends a null id.
        /// </summary>
        private static ApiContracts.SlotBindingDto slotDto(SlotBinding b)
        {
            FSharpOption<string> id = SlotBindingModule.masterId(b);
            return new ApiContracts.SlotBindingDto(SlotBindingModule.wire(b), id != null ? id.Value : null);
        }

        /// <summary>The light's stored binding, or an unset one.</summary>
        internal static FrameCalibration fin(FSharpMap<string, FrameCalibration> bindings, ArtifactRecord r)
        {
            // Bindings are keyed by the light's bux, so a light never bound before gets
            // FrameCalibrationModule.unset for that same key instead of a null.
            FSharpOption<FrameCalibration> found = bindings.TryFind(r.bux);
            return found != null ? found.Value : FrameCalibrationModule.unset(r.bux);
        }

        /// <summary>"unset", "none", "master", or for a master that is gone or rejected "missing" / "rejected".</summary>
        internal static string classifySlot(Catalog catalog, SlotBinding b)
        {
            FSharpOption<string> id = SlotBindingModule.masterId(b);
            // A binding with no master id answers for itself through wire; only master bindings
            // are looked up in the catalog.
            if (id == null) return SlotBindingModule.wire(b);
            FSharpOption<ArtifactRecord> m = catalog.GetById.Invoke(id.Value);
            // An id the catalog no longer holds counts as missing; this check comes before bwu is
            // read, because Value of a None cannot be read.
            if (m == null) return "missing";
            // A master that is present is "rejected" when its bwu flag is set and "master"
            // otherwise.
            return m.Value.bwu ? "rejected" : "master";
        }

        /// <summary>A slot bound to a master that is gone or rejected.</summary>
        internal static bool fja(Catalog catalog, SlotBinding b)
        {
            // Uses classifySlot, so the broken test cannot drift from the reported status: master,
            // unset and none bindings all give false.
            string s = classifySlot(catalog, b);
            return string.Equals(s, "missing") || string.Equals(s, "rejected");
        }

        /// <summary>A flat master whose pixel statistics are not measured yet.</summary>
        internal static bool flatStatsPending(Catalog catalog, SlotBinding b)
        {
            FSharpOption<string> id = SlotBindingModule.masterId(b);
            // A binding with no master id has nothing to measure, so it gives false.
            if (id == null) return false;
            FSharpOption<ArtifactRecord> m = catalog.GetById.Invoke(id.Value);
            // An id the catalog lacks also gives false and is left to the missing status; pending
            // means the master is present but its bxc is None, and bxc is the value
            // frameCalibrationSpecOf takes as the flat median.
            return m != null && m.Value.bxc == null;
        }

        /// <summary>
        /// True only when the slot names a master, the light has a session day and flatNightOf
        /// knows a night for that master; CalibrationEpoch.crosses then decides over the given
        /// events. Any missing piece gives false, so a flat without a night is never flagged.
        /// </summary>
        internal static bool flatCrossesEpochWith(Catalog catalog, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpList<DateTime> events, ArtifactRecord r, SlotBinding b)
        {
            FSharpOption<string> id = SlotBindingModule.masterId(b);
            FSharpOption<DateTime> day = sessionDay(r);
            if (id == null || day == null) return false;
            FSharpOption<DateTime> night = flatNightOf.Invoke(id.Value);
            return night != null && CalibrationEpoch.crosses(events, night.Value, day.Value);
        }

        /// <summary>
        /// The same test, with the events read from the rig logbook (cuu) for the light's
        /// groupToken; a caller that already holds the events can call flatCrossesEpochWith
        /// directly.
        /// </summary>
        internal static bool flatIsCrossEpoch(Catalog catalog, RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, ArtifactRecord r, SlotBinding b) =>
            flatCrossesEpochWith(catalog, flatNightOf, rigLogbook.cuu.Invoke(groupToken(r)), r, b);

        /// <summary>
        /// Counts the items that a ValuePredicate built from value keeps; the list is traversed
        /// once per call.
        /// </summary>
        internal static int fio<T>(T value, FSharpList<T> items) => ListModule.Filter(new ValuePredicate<T>(value), items).Length;

        /// <summary>
        /// The counts follow the order of SlotTallyDto's constructor: master, none, unset, then one
        /// Broken count that adds rejected and missing. Every status classifySlot can return
        /// therefore lands in exactly one column. The list is scanned five times.
        /// </summary>
        internal static SlotTallyDto fip(FSharpList<string> statuses) =>
            new SlotTallyDto(fio("master", statuses), fio("none", statuses), fio("unset", statuses), fio("rejected", statuses) + fio("missing", statuses));

        /// <summary>The calibration a light gets from its bindings: the masters' ids, and the flat's median for scaling.</summary>
        internal static CalibrationSpec frameCalibrationSpecOf(Catalog catalog, FSharpOption<FrameCalibration> fc)
        {
            // With no stored binding the spec is empty: no ids, both flags false, and median and
            // pedestal 0.0.
            if (fc == null) return new CalibrationSpec(null, null, null, false, false, 0.0, 0.0);
            FSharpOption<string> bias = SlotBindingModule.masterId(fc.Value.Bias);
            FSharpOption<string> dark = SlotBindingModule.masterId(fc.Value.Dark);
            FSharpOption<string> flat = SlotBindingModule.masterId(fc.Value.Flat);
            FSharpOption<ArtifactRecord> flatMaster = flat != null ? catalog.GetById.Invoke(flat.Value) : null;
            // The median falls back to 0.0 both when the catalog does not know the flat id and
            // when its bxc is not measured yet, so the spec alone cannot tell these cases apart.
            double flatMedian = flatMaster != null && flatMaster.Value.bxc != null ? flatMaster.Value.bxc.Value : 0.0;
            // The two flags mark whether a bias and a flat are present; the dark id has no flag.
            // Example: bias B and flat F with bxc Some 0.5 give (B, None, F, true, true, 0.5,
            // pedestal).
            return new CalibrationSpec(bias, dark, flat, bias != null, flat != null, flatMedian, fc.Value.Pedestal);
        }

        /// <summary>FlatMissing without a flat; FlatSuspect when a rig change falls between the flat's night and the light's; else fully calibrated.</summary>
        internal static CalibrationCompleteness frameCompleteness(FSharpFunc<string, FSharpList<DateTime>> eventsOf, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, ArtifactRecord r, CalibrationSpec spec)
        {
            // Only the flat decides the result; bias and dark play no part here.
            if (spec.FlatId == null) return CalibrationCompleteness.FlatMissing;
            FSharpOption<DateTime> night = flatNightOf.Invoke(spec.FlatId.Value);
            FSharpOption<DateTime> day = sessionDay(r);
            // If the flat's night or the light's day is unknown, the epoch check is skipped and
            // the light counts as fully calibrated; events are fetched per light by its
            // groupToken.
            if (night != null && day != null && CalibrationEpoch.crosses(eventsOf.Invoke(groupToken(r)), night.Value, day.Value))
                return CalibrationCompleteness.FlatSuspect;
            return CalibrationCompleteness.FullyCalibrated;
        }

        /// <summary>
        /// Walks the fixed list bias, dark, flat with their ids (None where the spec has none).
        /// List.choose keeps that order and drops each pair MasterHealthMapper maps to None, so the
        /// result holds at most three rows.
        /// </summary>
        internal static FSharpList<CalibrationMasterHealthDto> recipeMasterHealth(Catalog catalog, CalibrationSpec spec) =>
            ListModule.Choose(new MasterHealthMapper(catalog), FSharpList<Tuple<string, FSharpOption<string>>>.Cons(Tuple.Create("bias", spec.BiasId),
                FSharpList<Tuple<string, FSharpOption<string>>>.Cons(Tuple.Create("dark", spec.DarkId),
                FSharpList<Tuple<string, FSharpOption<string>>>.Cons(Tuple.Create("flat", spec.FlatId), FSharpList<Tuple<string, FSharpOption<string>>>.Empty))));

        /// <summary>A flat master pooled over several nights has no single session night.</summary>
        internal static bool isPooledFlatMaster(Catalog catalog, ArtifactRecord m) => isMaster("Flat", m) && m.bwq == null;

        /// <summary>
        /// Wraps sel in an OptionalScoreSelector and applies it to r at once; that selector decides
        /// what a None score becomes.
        /// </summary>
        internal static double fjm(FSharpFunc<ArtifactRecord, FSharpOption<double>> sel, ArtifactRecord r) => new OptionalScoreSelector(sel).Invoke(r);

        // ---- match fields ----

        private static readonly string[] DefaultBiasFields = { "instrument", "gain", "offset", "readout", "xbin", "ybin" };
        /// <summary>
        /// Darks match the bias fields plus exposure and settemp; resolveDarkSlot takes settemp out
        /// of the exact match and checks it against a tolerance.
        /// </summary>
        private static readonly string[] DefaultDarkFields = { "instrument", "gain", "offset", "readout", "xbin", "ybin", "exposure", "settemp" };
        /// <summary>
        /// Flats match only instrument, binning and filter, so gain, offset, readout and exposure
        /// may differ from the light's.
        /// </summary>
        private static readonly string[] DefaultFlatFields = { "instrument", "xbin", "ybin", "filter" };

        /// <summary>The header fields a master of this slot must share with the light: the group's override (comma separated) or the defaults.</summary>
        internal static FSharpSet<string> matchFieldSet(EquipmentStore equipment, string action, FSharpOption<string> gid)
        {
            // With no group id, or an id the store does not know, the defaults apply.
            FSharpOption<StoredEquipmentGroup> g = gid != null ? equipment.TryFindGroup.Invoke(gid.Value) : null;
            // A group can override only the bias and dark lists (kBias, kDark); flats always use
            // DefaultFlatFields.
            FSharpOption<string> over = g == null ? null : (string.Equals(action, "bias") ? g.Value.kBias : (string.Equals(action, "dark") ? g.Value.kDark : null));
            // The override is split on commas, each part is trimmed and empty parts are dropped.
            // Example: " gain , exposure,,settemp" gives gain, exposure and settemp.
            string[] fields = over != null
                ? over.Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                : (string.Equals(action, "bias") ? DefaultBiasFields : (string.Equals(action, "dark") ? DefaultDarkFields : DefaultFlatFields));
            // As an F# set the fields lose duplicates and enumerate in sorted order, and that
            // order is the key order criteriaOf writes.
            return SetModule.OfArray(fields);
        }

        /// <summary>
        /// Maps a field name to the record's option value. A name outside this list gives null for
        /// both light and master, so an unknown field in an override always matches.
        /// </summary>
        private static object fieldValue(string field, ArtifactRecord r) => field switch
        {
            "instrument" => r.bvu, "gain" => r.bvw, "offset" => r.bvx, "readout" => r.bvy, "xbin" => r.bwa, "ybin" => r.bwb,
            "exposure" => r.bvl, "settemp" => r.bwg, "filter" => r.bvo, _ => null
        };

        private static bool fieldsMatch(FSharpSet<string> fields, ArtifactRecord light, ArtifactRecord m)
        {
            // Compares each field with F# generic equality on the options: None on both sides
            // matches, None against Some fails, and the first difference ends the loop.
            foreach (string f in fields)
                if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(fieldValue(f, light), fieldValue(f, m))) return false;
            // An empty field set lets every master match.
            return true;
        }

        /// <summary>
        /// Writes the light's match values as a JSON-style object in set order. Example: fields
        /// {filter, instrument} with instrument Some "A" and no filter give
        /// {"filter":null,"instrument":"A"}.
        /// </summary>
        internal static string criteriaOf(FSharpSet<string> fields, string action, ArtifactRecord r)
        {
            var parts = new List<string>();
            foreach (string f in fields)
            {
                object v = fieldValue(f, r);
                // The option's inner Value is read by reflection, so any option type is serialized
                // as its content; None arrives as null and is written as the literal null.
                string text = v == null ? "null" : System.Text.Json.JsonSerializer.Serialize(v.GetType().GetProperty("Value").GetValue(v));
                parts.Add(System.Text.Json.JsonSerializer.Serialize(f) + ":" + text);
            }
            return "{" + string.Join(",", parts) + "}";
        }

        /// <summary>
        /// Gives the string only when the field is in the match set of this action for the light's
        /// bwv group, so callers get null for fields the slot does not match on.
        /// </summary>
        internal static string fjk(EquipmentStore equipment, string action, ArtifactRecord r, string field, FSharpOption<string> v) =>
            matchFieldSet(equipment, action, r.bwv).Contains(field) && v != null ? v.Value : null;

        /// <summary>
        /// The same gate as fjk, for a double field, with the value passed through nVal.
        /// </summary>
        internal static double? fji(EquipmentStore equipment, string action, ArtifactRecord r, string field, FSharpOption<double> v) =>
            matchFieldSet(equipment, action, r.bwv).Contains(field) ? nVal(v) : null;

        /// <summary>
        /// The same gate, for an int field.
        /// </summary>
        internal static int? fjj(EquipmentStore equipment, string action, ArtifactRecord r, string field, FSharpOption<int> v) =>
            matchFieldSet(equipment, action, r.bwv).Contains(field) ? nVal(v) : null;

        /// <summary>Whether an unresolved slot is reported: darks and flats as the group's warn settings say (default on), bias always.</summary>
        internal static bool fjg(EquipmentStore equipment, string action, ArtifactRecord r)
        {
            // A light without a group, or whose group id the store lacks, is always reported.
            FSharpOption<StoredEquipmentGroup> g = r.bwv != null ? equipment.TryFindGroup.Invoke(r.bwv.Value) : null;
            if (g == null) return true;
            // Only dark and flat have a group setting; bias and any other action leave warn as
            // None, which the next line turns into true.
            FSharpOption<bool> warn = string.Equals(action, "dark") ? g.Value.WarnOnMissingDark : (string.Equals(action, "flat") ? g.Value.WarnOnMissingFlat : null);
            return warn == null || warn.Value;
        }

        internal static FSharpOption<SessionCalibrationKey> tryRecipeKeyOf(FSharpOption<string> sessionInstrument, ArtifactRecord r)
        {
            // Non-lights get no key. When a session instrument is given, lights of another
            // instrument get none either; the comparison is between options, so a light with no
            // instrument never equals Some.
            if (!isLight(r)) return null;
            if (sessionInstrument != null && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(r.bvu, sessionInstrument)) return null;
            FSharpOption<DateTime> day = sessionDay(r);
            // Missing values take fixed defaults, so lights that lack a header still group
            // together: empty filter and readout, exposure and temperature 0.0, gain cast to int
            // or 0, bvh and bvi 0, binning 1, and an empty date when there is no session day. Only
            // bwa enters the key as binning, and the day is formatted yyyy-MM-dd.
            return FSharpOption<SessionCalibrationKey>.Some(new SessionCalibrationKey(r.bwv, r.bvo != null ? r.bvo.Value : "",
                r.bvl != null ? r.bvl.Value : 0.0, r.bwg != null ? r.bwg.Value : 0.0, r.bvy != null ? r.bvy.Value : "",
                r.bvw != null ? (int)r.bvw.Value : 0, r.bvh != null ? r.bvh.Value : 0, r.bvi != null ? r.bvi.Value : 0,
                r.bwa != null ? r.bwa.Value : 1, day != null ? day.Value.ToString("yyyy-MM-dd") : ""));
        }

        // ---- choosing masters ----

        private static FSharpList<ArtifactRecord> mastersOf(Catalog catalog, string kind) =>
            ListModule.Filter(new MasterKindPredicate(kind), catalog.GetAll.Invoke(null));

        /// <summary>
        /// Keeps masters of one kind whose bwu flag is clear, so the resolvers never offer a
        /// rejected master.
        /// </summary>
        private sealed class MasterKindPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            private readonly string kind;
            internal MasterKindPredicate(string kind) { this.kind = kind; }
            public override bool Invoke(ArtifactRecord m) => isMaster(kind, m) && !m.bwu;
        }

        /// <summary>The newest master of the kind sharing the match fields with the light (bias and dark
        /// masters carry no equipment group, so the fields alone decide).</summary>
        private static FSharpOption<string> newestMatching(Catalog catalog, string kind, FSharpSet<string> fields, ArtifactRecord r)
        {
            ArtifactRecord best = null;
            foreach (ArtifactRecord m in mastersOf(catalog, kind))
                if (fieldsMatch(fields, r, m) && (best == null || m.bvb > best.bvb)) best = m;
            return best != null ? FSharpOption<string>.Some(best.bux) : null;
        }

        /// <summary>
        /// Bias uses the newest-match rule with no temperature step.
        /// </summary>
        internal static FSharpOption<string> resolveBiasSlot(Catalog catalog, FSharpSet<string> biasFields, ArtifactRecord r) => newestMatching(catalog, "Bias", biasFields, r);

        /// <summary>The dark master nearest in sensor temperature within the tolerance (temperature left out of the exact match).</summary>
        internal static FSharpOption<string> resolveDarkSlot(Catalog catalog, FSharpSet<string> darkFields, double darkTol, ArtifactRecord r)
        {
            // Temperature is taken out of the exact match so that darks at nearby temperatures
            // stay candidates.
            FSharpSet<string> exact = darkFields.Remove("settemp");
            var candidates = new List<ApiContracts.DarkCandidateDto>();
            foreach (ArtifactRecord m in mastersOf(catalog, "Dark"))
                if (fieldsMatch(exact, r, m))
                    candidates.Add(new ApiContracts.DarkCandidateDto(m.bux, nVal(m.bwg ?? m.bvz)));
            FSharpList<ApiContracts.DarkCandidateDto> list = ListModule.OfSeq(candidates);
            // The light's temperature is read in the same order: bwg, then bvz.
            FSharpOption<double> frameTemp = r.bwg ?? r.bvz;
            // No distance is computed when settemp is not a match field or when the light has no
            // temperature.
            if (!darkFields.Contains("settemp") || frameTemp == null)
            {
                // A light without a temperature takes the first candidate MissingTempPredicate
                // accepts, or else the first candidate. When settemp is not matched, the first
                // candidate in catalog order wins. With no candidates the result is None.
                FSharpOption<ApiContracts.DarkCandidateDto> any = frameTemp == null ? ListModule.TryFind(MissingTempPredicate.MissingTempTest, list) ?? ListModule.TryHead(list) : ListModule.TryHead(list);
                return any != null ? FSharpOption<string>.Some(any.Value.ArtifactId) : null;
            }
            // TempDistanceMapper pairs each candidate with a number for the light's temperature
            // and drops the ones it maps to None. WithinTolerancePredicate keeps the pairs darkTol
            // allows. A stable ascending sort on that number puts the nearest first, and ties keep
            // catalog order.
            FSharpList<Tuple<ApiContracts.DarkCandidateDto, double>> near = ListModule.SortBy(PairSecondSelector.PairSecondProjection,
                ListModule.Filter(new WithinTolerancePredicate(darkTol), ListModule.Choose(new TempDistanceMapper(frameTemp.Value), list)));
            // If no dark is within tolerance the result is None, even when candidates matched on
            // the exact fields.
            return near.IsEmpty ? null : FSharpOption<string>.Some(near.Head.Item1.ArtifactId);
        }

        /// <summary>The flat master of the light's geometry and filter from no rig change away, nearest in days (bound, pooled, larger, newer first on ties).</summary>
        internal static FSharpOption<string> resolveFlatSlot(Catalog catalog, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpList<DateTime> events, FSharpList<ArtifactRecord> flatMasters, ArtifactRecord r)
        {
            FSharpOption<DateTime> day = sessionDay(r);
            // Without a session day a flat cannot be placed in time, so nothing is chosen.
            if (day == null) return null;
            // flatMasters comes from the caller, not from mastersOf. RecordCalibrationMatcher
            // keeps the flats that fit the light, and FlatNightSelector, given the events and the
            // day, pairs each one with its night or drops it.
            FSharpList<Tuple<ArtifactRecord, FSharpOption<DateTime>>> usable = ListModule.Choose(new FlatNightSelector(flatNightOf, events, day.Value),
                ListModule.Filter(new RecordCalibrationMatcher(r), flatMasters));
            // A stable ascending sort on CalibrationDistanceKeyMapper's key puts the preferred
            // flat first; the catalog is used only to build that key.
            FSharpList<Tuple<ArtifactRecord, FSharpOption<DateTime>>> ranked = ListModule.SortBy(new CalibrationDistanceKeyMapper(catalog, day.Value), usable);
            return ranked.IsEmpty ? null : FSharpOption<string>.Some(ranked.Head.Item1.bux);
        }

        /// <summary>One slot's new binding; records (slot, "filled" | "reassigned" | "unresolved", light) in results.</summary>
        internal static SlotBinding fjd(ResolveMode mode, List<Tuple<string, string, ArtifactRecord>> results, ArtifactRecord r, string slot, FSharpFunc<SlotBinding, bool> broken, FSharpOption<FSharpOption<string>> desired, SlotBinding current)
        {
            // desired None means this slot is not being resolved; a slot set to none is a
            // deliberate choice and is never replaced.
            if (desired == null || current.IsSlotNone) return current;
            bool wasSet = current.IsSlotMaster;
            // Only Reset replaces a sound master; Fill and Autodetect both count as non-reset here
            // and keep an unbroken master.
            bool replace = mode.IsResolveReset || !wasSet || broken.Invoke(current);
            if (!replace) return current;
            // Some None means a lookup ran and found nothing.
            if (desired.Value == null)
            {
                results.Add(Tuple.Create(slot, "unresolved", r));
                // In Reset mode a sound master survives a failed lookup, while an unset or broken
                // slot becomes SlotUnset. Example: a broken master X with nothing found logs
                // unresolved and returns SlotUnset.
                return wasSet && !broken.Invoke(current) ? current : SlotBinding.SlotUnset;
            }
            SlotBinding next = SlotBinding.NewSlotMaster(desired.Value.Value);
            // Nothing is logged when the pick equals the current master. Examples: Reset with
            // current X and pick X returns X silently, an unset slot with pick Y logs filled, and
            // a broken X with pick Y logs reassigned.
            if (!next.Equals(current)) results.Add(Tuple.Create(slot, wasSet ? "reassigned" : "filled", r));
            return next;
        }
    }
}
