/*
 * Picks bias, dark and flat masters for a list of light frames and records the bindings. For each
 * light it reads the current bindings and decides per slot whether the mode, an unset slot or a
 * flagged binding calls for a new pick. It then runs the matching resolvers and applies all chosen
 * masters in one Update call on the session calibration store. Lights whose update reports a
 * change have their tiles dropped in one batch after the loop. The results gathered during those
 * updates give both the per-slot counts and the grouped list of unresolved lights in the response.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class Routes
    {
        /// <summary>Sensor temperature tolerance (°C) within which a dark master serves a light.</summary>
        internal const double DarkTempToleranceC = 2.0;

        /// <summary>
        /// GET /resolve-calibration: picks bias, dark and flat masters for each light and stores the
        /// bindings. Fill only binds unset or broken slots, reset rebinds every slot, autodetect also
        /// rebinds flats from across a rig change or still without statistics. Lights whose bindings
        /// changed get their cached tiles dropped (they show calibrated pixels).
        /// </summary>
        internal static ApiContracts.ResolveCalibrationResponseDto resolveCalibration(Catalog catalog, TileService tiles, EquipmentStore equipment, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, AlignmentStore alignments, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, Projections.ResolveMode mode, FSharpList<ArtifactRecord> lights)
        {
            // Bindings for all lights are fetched in one call before the loop rather than one
            // lookup per light.
            FSharpMap<string, FrameCalibration> bindings = sessionCalibration.GetMany.Invoke(ListModule.Map(new Projections.ArtifactIdSelector(), lights));
            // Flat masters are filtered from the whole catalogue once and reused by every light's
            // flat resolver.
            FSharpList<ArtifactRecord> flatMasters = ListModule.Filter(new Projections.FlatMasterPredicate(), catalog.GetAll.Invoke(null));
            var results = new List<Tuple<string, string, ArtifactRecord>>();
            // Caches rig event dates per group token, so lights that share a group read the
            // logbook only once.
            var eventsMemo = new Dictionary<string, FSharpList<DateTime>>();
            FSharpFunc<SlotBinding, bool> slotBroken = new Projections.CatalogBindingPredicate(catalog);
            int framesEvaluated = 0;
            var changedIds = new List<string>();
            foreach (ArtifactRecord r in lights)
            {
                FrameCalibration fc = Projections.fin(bindings, r);
                // Lights that share a group token share one cached list of event dates.
                FSharpList<DateTime> events = Projections.eventDatesFor(rigLogbook, eventsMemo, Projections.groupToken(r));
                // Only autodetect uses the richer flat predicate; every other mode judges flats by
                // the same broken-binding test as bias and dark.
                FSharpFunc<SlotBinding, bool> flatFlagged = mode.IsResolveAutodetect
                    ? new Projections.SlotNeedsResolutionPredicate(catalog, flatNightOf, r, events)
                    : slotBroken;
                bool needBias = mode.IsResolveReset || fc.Bias.IsSlotUnset || slotBroken.Invoke(fc.Bias);
                bool needDark = mode.IsResolveReset || fc.Dark.IsSlotUnset || slotBroken.Invoke(fc.Dark);
                bool needFlat = mode.IsResolveReset || fc.Flat.IsSlotUnset || flatFlagged.Invoke(fc.Flat);
                // A light with no slot to resolve is skipped and does not count toward
                // framesEvaluated.
                if (!(needBias || needDark || needFlat)) continue;
                framesEvaluated++;
                // An outer None means the slot was not requested; Some wraps whatever the resolver
                // returned, and that value may itself be None.
                FSharpOption<FSharpOption<string>> desiredBias = needBias
                    ? FSharpOption<FSharpOption<string>>.Some(new Projections.BiasSlotResolver(catalog, r, Projections.matchFieldSet(equipment, "bias", r.bwv)).Invoke(null)) : null;
                FSharpOption<FSharpOption<string>> desiredDark = needDark
                    ? FSharpOption<FSharpOption<string>>.Some(new Projections.DarkSlotResolver(catalog, r, Projections.matchFieldSet(equipment, "dark", r.bwv), DarkTempToleranceC).Invoke(null)) : null;
                FSharpOption<FSharpOption<string>> desiredFlat = needFlat
                    ? FSharpOption<FSharpOption<string>>.Some(new Projections.FlatSlotResolver(catalog, flatNightOf, flatMasters, r, events).Invoke(null)) : null;
                // The updater sets this ref cell, which is read only after Update has run.
                var changed = new FSharpRef<bool>(false);
                sessionCalibration.Update.Invoke(r.bux).Invoke(
                    new Projections.CalibrationSlotUpdater(mode, results, r, slotBroken, flatFlagged, desiredBias, desiredDark, desiredFlat, changed));
                if (changed.contents) changedIds.Add(r.bux);
            }
            if (changedIds.Count > 0) tiles.csc.Invoke(ListModule.OfSeq(changedIds));
            // Keeps only the unresolved results, keys them, groups equal keys and builds one DTO
            // per group.
            ApiContracts.ResolveUnresolvedDto[] unresolved = SeqModule.ToArray(SeqModule.Map(new Projections.UnresolvedDtoBuilder(equipment),
                SeqModule.GroupBy(new Projections.ResolveKeySelector(),
                    SeqModule.Map(new Projections.ResolveKeyBuilder(equipment), SeqModule.Filter(new Projections.UnresolvedResultPredicate(equipment), results)))));
            return new ApiContracts.ResolveCalibrationResponseDto(lights.Length, framesEvaluated,
                slotSummary(results, "bias"), slotSummary(results, "dark"), slotSummary(results, "flat"), unresolved, changedIds.Count);
        }

        /// <summary>
        /// Makes three passes over the results for one slot, counting the filled, reassigned and
        /// unresolved entries.
        /// </summary>
        private static ApiContracts.ResolveSlotSummaryDto slotSummary(List<Tuple<string, string, ArtifactRecord>> results, string slot) =>
            new ApiContracts.ResolveSlotSummaryDto(
                SeqModule.Length(SeqModule.Filter(new Projections.ResultNameKindMatcher(slot, "filled"), results)),
                SeqModule.Length(SeqModule.Filter(new Projections.ResultNameKindMatcher(slot, "reassigned"), results)),
                SeqModule.Length(SeqModule.Filter(new Projections.ResultNameKindMatcher(slot, "unresolved"), results)));
    }
}
