/*
 * Builds read-only views over the catalogue for the desktop API: target lists and details, a
 * target's frames and reference candidates, and the calibration items shown for them. Each query
 * loads the whole catalogue through catalog.GetAll, filters the ArtifactRecord list in memory, and
 * groups lights by trimmed object name and an equipment group token. Frames in no group use the
 * token "<unassigned>". Detail and frame pages pull extra data from the target, equipment,
 * calibration, alignment and rig logbook stores. getTarget creates memo dictionaries for each call
 * and shares them with its lookup closures, so repeated group or flat ids are fetched only once
 * within that call. OutputCoverage.resolve turns an output template into a full path and finds the
 * library root that covers it.
 */
using System;
using System.Collections.Generic;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// The Projections module functions: target list and detail, a target's frames, reference
    /// candidates, and calibration resolution, built over the catalogue and the stores through the
    /// closures of the Projections pieces.
    /// </summary>
    public static partial class Projections
    {
        // ---- record accessors and predicates ----

        internal static bool isLight(ArtifactRecord r) => string.Equals(r.bvc, "Frame") && string.Equals(r.bvd, "Light");

        /// <summary>
        /// Both comparisons are ordinal and case-sensitive, so bvc must be exactly "Master" and bvd
        /// must equal kind exactly.
        /// </summary>
        internal static bool isMaster(string kind, ArtifactRecord r) => string.Equals(r.bvc, "Master") && string.Equals(r.bvd, kind);

        /// <summary>An integration result of this target and equipment group (a light master).</summary>
        internal static bool isIntegration(string objectName, string groupTok, ArtifactRecord r) =>
            isMaster("Light", r) && string.Equals(targetNameOf(r), objectName) && string.Equals(groupToken(r), groupTok);

        /// <summary>
        /// A missing bvn gives "" rather than null, so unnamed lights still compare equal to each
        /// other. Trimming makes names that differ only by outer whitespace match.
        /// </summary>
        internal static string targetNameOf(ArtifactRecord r) => r.bvn != null ? r.bvn.Value.Trim() : "";

        /// <summary>The equipment group id, or "&lt;unassigned&gt;" for a frame in no group.</summary>
        internal static string groupToken(ArtifactRecord r) => r.bwv != null ? r.bwv.Value : "<unassigned>";

        /// <summary>
        /// Only the calendar date is kept, so two frames taken at different times on the same date
        /// give equal keys.
        /// </summary>
        internal static FSharpOption<DateTime> sessionDay(ArtifactRecord r) => r.bwq != null ? FSharpOption<DateTime>.Some(r.bwq.Value.Date) : null;

        /// <summary>Higher is better: sharp, round stars. NaN when the stars were not measured.</summary>
        internal static double qualityScore(ArtifactRecord r)
        {
            // A missing, zero or negative bxk gives NaN instead of dividing by zero or scoring
            // negatively. A missing bxm counts as 0. Example: bxk 2.0 with bxm 0.5 gives 1/(2×1.5)
            // ≈ 0.333, and bxk 4.0 with no bxm gives 0.25.
            if (r.bxk == null || r.bxk.Value <= 0.0) return double.NaN;
            double ecc = r.bxm != null ? r.bxm.Value : 0.0;
            return 1.0 / (r.bxk.Value * (1.0 + ecc));
        }

        /// <summary>
        /// Flagged frames are removed first, then the rest are sorted with ArtifactQualityComparer
        /// and the head is taken. The result is None when the list is empty or every frame is
        /// flagged.
        /// </summary>
        internal static FSharpOption<ArtifactRecord> bestSub(FSharpList<ArtifactRecord> frames) =>
            ListModule.TryHead(ListModule.SortWith(ArtifactQualityComparer.Instance, ListModule.Filter(NonFlaggedFilter.Instance, frames)));

        /// <summary>
        /// Returns 0 when bwt is absent.
        /// </summary>
        internal static int masterFrameCount(ArtifactRecord r) => r.bwt != null ? r.bwt.Value : 0;

        /// <summary>Flagged: rejected, or tagged with an equipment group the store no longer knows.</summary>
        internal static bool computeIsFlagged(EquipmentStore equipment, ArtifactRecord r) =>
            r.bwu || (r.bwv != null && equipment.TryFindGroup.Invoke(r.bwv.Value) == null);

        /// <summary>
        /// Turns an F# option into a nullable value, with None becoming null, so options can fill
        /// nullable DTO fields.
        /// </summary>
        internal static T? nVal<T>(FSharpOption<T> o) where T : struct => o != null ? o.Value : (T?)null;

        /// <summary>
        /// A missing dnf maps to DateTime.MinValue, which compares earlier than any real date.
        /// </summary>
        internal static DateTime lastActivityDate(TargetSummaryDto s) => s.dnf ?? DateTime.MinValue;

        /// <summary>
        /// Returns None when the equipment store no longer knows gid.
        /// </summary>
        internal static FSharpOption<string> nameOf(EquipmentStore equipment, string gid)
        {
            FSharpOption<StoredEquipmentGroup> g = equipment.TryFindGroup.Invoke(gid);
            return g != null ? FSharpOption<string>.Some(g.Value.Name) : null;
        }

        /// <summary>
        /// The memo is keyed by group id, so rigLogbook.cuu runs only on the first request for each
        /// id. An empty list is cached as well, because the lookup checks only whether the key is
        /// present.
        /// </summary>
        internal static FSharpList<DateTime> eventDatesFor(RigLogbookStore rigLogbook, Dictionary<string, FSharpList<DateTime>> memo, string gid)
        {
            if (!memo.TryGetValue(gid, out FSharpList<DateTime> dates))
            {
                dates = rigLogbook.cuu.Invoke(gid);
                memo[gid] = dates;
            }
            return dates;
        }

        /// <summary>
        /// Delegates to eventDatesFor with the token used as the group id, so it shares the same
        /// memo.
        /// </summary>
        internal static FSharpList<DateTime> cachedEvents(RigLogbookStore rigLogbook, Dictionary<string, FSharpList<DateTime>> memo, string token) =>
            eventDatesFor(rigLogbook, memo, token);

        /// <summary>
        /// A None result is stored too, so a flat id with no night is not looked up again through
        /// the same memo.
        /// </summary>
        internal static FSharpOption<DateTime> cachedFlatNight(FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, Dictionary<string, FSharpOption<DateTime>> memo, string fid)
        {
            if (!memo.TryGetValue(fid, out FSharpOption<DateTime> night))
            {
                night = flatNightOf.Invoke(fid);
                memo[fid] = night;
            }
            return night;
        }

        /// <summary>
        /// Copies the record's seven fields into the DTO in constructor order.
        /// </summary>
        internal static ApiContracts.RigLogbookEntryDto rigLogbookEntryDto(RigLogbookRecord r) =>
            new ApiContracts.RigLogbookEntryDto(r.Id, r.Title, r.OccurredUtc, r.Category, r.Notes, r.CreatedUtc, r.UpdatedUtc);

        // ---- target list and detail ----

        private static FSharpList<ArtifactRecord> integrationsOf(FSharpList<ArtifactRecord> all, string targetName, string groupTok) =>
            ListModule.SortWith(ArtifactDateDescComparer.Instance, ListModule.Filter(new IntegrationMatcher(groupTok, targetName), all));

        /// <summary>
        /// Groups the records by the key ReferenceIdSelector returns and builds one chip per group
        /// with TargetFilterChipBuilder. The chips are then sorted by label.
        /// </summary>
        private static TargetFilterChipDto[] chipsOf(EquipmentStore equipment, FSharpOption<string> referenceId, FSharpList<ArtifactRecord> integrations, FSharpList<ArtifactRecord> records) =>
            ListModule.ToArray(ListModule.SortWith(new ChipOrder(),
                ListModule.Map(new TargetFilterChipBuilder(equipment, referenceId, integrations), ListModule.GroupBy(ReferenceIdSelector.Instance, records))));

        /// <summary>
        /// Labels are compared ordinally, by character code and not by culture, so "B" sorts before
        /// "a".
        /// </summary>
        private sealed class ChipOrder : OptimizedClosures.FSharpFunc<TargetFilterChipDto, TargetFilterChipDto, int>
        {
            public override int Invoke(TargetFilterChipDto a, TargetFilterChipDto b) =>
                string.CompareOrdinal(ChipLabelSelector.Instance.Invoke(a), ChipLabelSelector.Instance.Invoke(b));
        }

        /// <summary>
        /// Missing bvl values add nothing. Example: 120 frames with bvl 300 give 36000 seconds,
        /// which is 10.0 hours.
        /// </summary>
        private static double hoursOf(FSharpList<ArtifactRecord> records)
        {
            double seconds = 0.0;
            foreach (ArtifactRecord r in records) seconds += r.bvl != null ? r.bvl.Value : 0.0;
            return seconds / 3600.0;
        }

        /// <summary>
        /// The stored reference is used only when its id is among this target's records. Otherwise
        /// the best non-flagged record is used, and the result is None if there is none.
        /// </summary>
        private static FSharpOption<ArtifactRecord> thumbnailOf(FSharpOption<string> referenceId, FSharpList<ArtifactRecord> records)
        {
            FSharpOption<ArtifactRecord> reference = referenceId != null ? ListModule.TryFind(new ThumbnailIdMatcher(referenceId.Value), records) : null;
            return reference ?? bestSub(ListModule.Filter(NonFlaggedMatcher.Instance, records));
        }

        /// <summary>
        /// The hour total uses only non-flagged records, while the date range covers every record.
        /// Min and Max are guarded by IsEmpty because ListModule.Min and Max throw on an empty
        /// list. Integrations are searched in all, not in records, because they are light masters
        /// and not light frames.
        /// </summary>
        internal static TargetSummaryDto buildTargetSummary(EquipmentStore equipment, FSharpList<ArtifactRecord> all, string targetName, string groupTok, FSharpOption<TargetRecord> stored, FSharpList<ArtifactRecord> records)
        {
            // referenceId is set only when a stored target exists and its Reference is non-null.
            FSharpOption<string> referenceId = stored != null && stored.Value.Reference != null ? FSharpOption<string>.Some(stored.Value.Reference) : null;
            FSharpList<ArtifactRecord> integrations = integrationsOf(all, targetName, groupTok);
            FSharpList<ArtifactRecord> accepted = ListModule.Filter(NonFlaggedChecker.Instance, records);
            FSharpList<DateTime> dates = ListModule.Map(EffectiveDateSelector.Instance, records);
            FSharpOption<ArtifactRecord> thumb = thumbnailOf(referenceId, records);
            // The "<unassigned>" token becomes a null group id, so the DTO, the group name lookup
            // and the canonical TargetKey all carry no group.
            string gid = string.Equals(groupTok, "<unassigned>") ? null : groupTok;
            FSharpOption<string> gname = gid != null ? nameOf(equipment, gid) : null;
            return new TargetSummaryDto(
                targetName, gid, gname != null ? gname.Value : null,
                chipsOf(equipment, referenceId, integrations, records),
                hoursOf(accepted), records.Length, accepted.Length,
                ListModule.Filter(FlaggedMatcher.Instance, records).Length,
                integrations.Length,
                dates.IsEmpty ? (DateTime?)null : ListModule.Min(dates),
                dates.IsEmpty ? (DateTime?)null : ListModule.Max(dates),
                thumb != null ? thumb.Value.bux : null,
                thumb != null ? thumb.Value.buy : null,
                nVal(thumb != null ? thumb.Value.bxk : null),
                nVal(thumb != null ? thumb.Value.bxm : null),
                referenceId != null ? referenceId.Value : null,
                stored != null ? stored.Value.Pinned : null,
                TargetKeyModule.canonical(new TargetKey(gid != null ? FSharpOption<string>.Some(gid) : null, targetName)));
        }

        /// <summary>Every target (object name × equipment group) with lights, most recent activity first, one page.</summary>
        internal static TargetListResponseDto listTargets(TargetStore targets, EquipmentStore equipment, Catalog catalog, int page, int pageSize)
        {
            // The full catalogue is kept beside the light subset because buildTargetSummary looks
            // up integration masters in it.
            FSharpList<ArtifactRecord> all = catalog.GetAll.Invoke(null);
            FSharpList<ArtifactRecord> lights = ListModule.Filter(LightArtifactMatcher.Instance, all);
            FSharpList<TargetSummaryDto> summaries = ListModule.SortWith(TargetSummaryDateComparer.Instance,
                ListModule.Map(new TargetSummaryBuilder(targets, equipment, all), ListModule.GroupBy(TargetGroupKeySelector.Instance, lights)));
            // A page below 1 is clamped to 1 and a negative size to 0. The skip is capped at
            // summaries.Length because Seq.skip throws when asked to skip past the end. Example:
            // 45 summaries with page 3 and size 20 skip 40 and return the last 5. Page 5 skips 45
            // and returns an empty array.
            int p = Math.Max(1, page);
            int size = Math.Max(0, pageSize);
            TargetSummaryDto[] items = SeqModule.ToArray(SeqModule.Truncate(size, SeqModule.Skip(Math.Min(summaries.Length, (p - 1) * size), summaries)));
            // The response carries the clamped page and size, and the total count of all
            // summaries, not just those on this page.
            return new TargetListResponseDto(items, summaries.Length, p, size);
        }

        /// <summary>
        /// Uses the same "&lt;unassigned&gt;" token as groupToken, so keys without a Source match
        /// frames that have no bwv.
        /// </summary>
        private static string groupTokOf(TargetKey key) => key.Source != null ? key.Source.Value : "<unassigned>";

        /// <summary>One target: its filters, totals, calibration coverage per session day and the rig log of its group; None when it has no lights.</summary>
        internal static FSharpOption<TargetDetailDto> getTarget(TargetStore targets, EquipmentStore equipment, Catalog catalog, FrameCalibrationStore sessionCalibration, RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpList<RootStatus> roots, StackOutputSettings cfg, TargetKey key)
        {
            // getTarget builds the response in order: summary, session calibration bindings,
            // per-day coverage, the flat-warning setting, rig events and the output folder.
            string groupTok = groupTokOf(key);
            FSharpList<ArtifactRecord> all = catalog.GetAll.Invoke(null);
            FSharpList<ArtifactRecord> records = ListModule.Filter(new LightGroupMatcher(key, groupTok), all);
            // Returns None before any store other than the catalogue is queried when no record
            // passes LightGroupMatcher.
            if (records.IsEmpty) return null;
            TargetSummaryDto s = buildTargetSummary(equipment, all, key.Name, groupTok, targets.TryFindSummary.Invoke(key), records);
            // Fetches the calibration bindings for every record id in one GetMany call.
            FSharpMap<string, FrameCalibration> bindings = sessionCalibration.GetMany.Invoke(ListModule.Map(ArtifactIdSelector2.Instance, records));
            // These memos live only for this call. The same dictionaries go both into the lookup
            // closures and into CoverageDtoBuilder.
            var eventsMemo = new Dictionary<string, FSharpList<DateTime>>();
            var flatNightMemo = new Dictionary<string, FSharpOption<DateTime>>();
            FSharpFunc<string, FSharpList<DateTime>> eventsOf = new RigLogbookEventDatesLookup(rigLogbook, eventsMemo);
            FSharpFunc<string, FSharpOption<DateTime>> cachedNightOf = new FlatNightLookup(flatNightOf, flatNightMemo);
            // Records rejected by NotExcludedPredicate are dropped, the rest are grouped by
            // session key, and Choose discards groups for which the builder returns None. The
            // coverage rows are sorted by their notes projection.
            TargetCalibrationCoverageDto[] coverage = ListModule.ToArray(ListModule.SortWith(new CoverageOrder(),
                ListModule.Choose(new CoverageDtoBuilder(catalog, rigLogbook, flatNightOf, bindings, eventsMemo, eventsOf, flatNightMemo, cachedNightOf),
                    ListModule.GroupBy(SessionDayKeyProjection.SessionKeyProjection, ListModule.Filter(NotExcludedPredicate.UnexcludedFilter, records)))));
            FSharpOption<StoredEquipmentGroup> group = key.Source != null ? equipment.TryFindGroup.Invoke(key.Source.Value) : null;
            // The warning defaults to on when the key has no group, the group is unknown, or
            // WarnOnMissingFlat is unset. Only an explicit false turns it off.
            bool warnFlat = group == null || group.Value.WarnOnMissingFlat == null || group.Value.WarnOnMissingFlat.Value;
            // Only keys with a Source have rig log entries. Keys without one get an empty list.
            FSharpList<ApiContracts.RigLogbookEntryDto> rigEvents = key.Source != null
                ? ListModule.Map(RigLogbookEntryMapper.Instance, rigLogbook.ListByGroup.Invoke(key.Source.Value))
                : FSharpList<ApiContracts.RigLogbookEntryDto>.Empty;
            // Replaces {Object} in LightTemplate with the target name and keeps the directory
            // part. Example: "stacks/{Object}/light.fits" for M31 gives "stacks/M31".
            string outputFolder = System.IO.Path.GetDirectoryName(cfg.LightTemplate.Replace("{Object}", key.Name));
            // Copies the summary fields across in order. The next flag is true when s.dnd is
            // positive.
            return FSharpOption<TargetDetailDto>.Some(new TargetDetailDto(
                s.dmv, s.dmw, s.dmx, s.dmy, s.dmz, s.dna, s.dnb, s.dnc, s.dnd, s.dnf, s.dng, s.dnh, s.dni, s.dnj, s.dnk, s.dnl,
                s.dnd > 0, warnFlat, outputFolder, coverage, rigEvents));
        }

        /// <summary>
        /// Orders coverage rows with F# generic comparison on the values CoverageNotesProjection
        /// returns.
        /// </summary>
        private sealed class CoverageOrder : OptimizedClosures.FSharpFunc<TargetCalibrationCoverageDto, TargetCalibrationCoverageDto, int>
        {
            public override int Invoke(TargetCalibrationCoverageDto a, TargetCalibrationCoverageDto b) =>
                LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(CoverageNotesProjection.NotesProjection.Invoke(a), CoverageNotesProjection.NotesProjection.Invoke(b));
        }

        // ---- a target's frames ----

        /// <summary>The target's accepted lights, of one filter when a filter is given.</summary>
        internal static FSharpList<ArtifactRecord> targetScopeLights(Catalog catalog, TargetKey key, FSharpOption<string> filter)
        {
            // With a filter, TargetRejectionFilter is built with includeRejected set to false.
            // Without a filter, GroupTokenMatcher alone selects the records.
            string groupTok = groupTokOf(key);
            FSharpList<ArtifactRecord> all = catalog.GetAll.Invoke(null);
            return filter != null
                ? ListModule.Filter(new TargetRejectionFilter(key, filter, false, groupTok), all)
                : ListModule.Filter(new GroupTokenMatcher(key, groupTok), all);
        }

        /// <summary>The target's reference frame: the one stored for it while it is in the catalogue, else its best light.</summary>
        internal static FSharpOption<ArtifactRecord> resolveTargetReference(TargetStore targets, Catalog catalog, TargetKey key)
        {
            // A stored reference is kept only while GetById still finds it and its bwu is false. A
            // rejected or missing reference falls back to the best light without any error.
            FSharpOption<TargetRecord> stored = targets.TryFindSummary.Invoke(key);
            if (stored != null && stored.Value.Reference != null)
            {
                FSharpOption<ArtifactRecord> r = catalog.GetById.Invoke(stored.Value.Reference);
                if (r != null && !r.Value.bwu) return r;
            }
            return bestSub(targetScopeLights(catalog, key, null));
        }

        /// <summary>The reference frame id an integration output records (EFREFID), read from its header.</summary>
        internal static FSharpOption<string> readEfRefId(ArtifactRecord m)
        {
            // A header read error is dropped and yields None, the same result as a header that
            // lacks EFREFID.
            FSharpResult<FrameHeader, string> header = FrameFormats.readHeader(m.buy);
            return header.IsOk ? FrameFormats.kwValue("EFREFID", header.ResultValue) : null;
        }

        private static CalibrationArtifactsPageDto pageOf(FSharpList<ArtifactRecord> sorted, FSharpFunc<ArtifactRecord, CalibrationArtifactItemDto> project, TargetKey key, FSharpOption<string> referenceId, int page, int pageSize)
        {
            // Clamps page and size like listTargets.
            int p = Math.Max(1, page);
            int size = Math.Max(0, pageSize);
            // The offset is computed in long, so a large page times size cannot overflow int
            // before it is capped at the list length.
            int skip = (int)Math.Min((long)sorted.Length, (long)(p - 1) * size);
            // Seq.Map runs after Skip and Truncate, so project is called only for items on the
            // returned page.
            CalibrationArtifactItemDto[] items = SeqModule.ToArray(SeqModule.Map(project, SeqModule.Truncate(size, SeqModule.Skip(skip, sorted))));
            // The final flag says whether more items follow. Example: 45 items, page 2, size 20
            // gives 20 + 20 < 45, which is true. Page 3 gives 40 + 5 = 45, which is false.
            return new CalibrationArtifactsPageDto(items, sorted.Length, p, size, key.Name, referenceId != null ? referenceId.Value : null, skip + items.Length < sorted.Length);
        }

        /// <summary>One page of a target's lights of one filter (None = no FILTER keyword), sorted by quality or date, with their alignment to the reference.</summary>
        internal static CalibrationArtifactsPageDto targetFilterFrames(Catalog catalog, EquipmentStore equipment, AlignmentStore alignments, CoarseAlignmentStore coarseAlignments, FSharpFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior> alignmentPriorOf, FSharpOption<ArtifactRecord> resolved, TargetKey key, FSharpOption<string> filter, string sort, bool includeRejected, int page, int pageSize)
        {
            // includeRejected is passed through, so rejected lights appear only when the caller
            // asks for them.
            FSharpList<ArtifactRecord> frames = ListModule.Filter(new TargetRejectionFilter(key, filter, includeRejected, groupTokOf(key)), catalog.GetAll.Invoke(null));
            // Only the exact ordinal value "date" sorts by date. Any other value, including null,
            // sorts by QualityScoreComparer.
            FSharpList<ArtifactRecord> sorted = string.Equals(sort, "date")
                ? ListModule.SortWith(new FrameDateOrder(), frames)
                : ListModule.SortWith(QualityScoreComparer.Instance, frames);
            // The reference id is taken from the resolved frame's bux.
            FSharpOption<string> referenceId = resolved != null ? FSharpOption<string>.Some(resolved.Value.bux) : null;
            // The maps stay empty when there is no reference, so the item mapper finds no
            // alignment for any frame.
            FSharpMap<string, AlignmentRecord> byArtifact = MapModule.Empty<string, AlignmentRecord>();
            FSharpMap<string, CoarseAlignmentRecord> coarseByArtifact = MapModule.Empty<string, CoarseAlignmentRecord>();
            if (referenceId != null)
            {
                string refId = referenceId.Value;
                // Alignment lists are keyed through AlignmentKeySelector. MapModule.OfList keeps
                // the last entry when a key appears more than once.
                byArtifact = MapModule.OfList(ListModule.Map(AlignmentKeySelector.Instance, alignments.ListByReference.Invoke(refId)));
                coarseByArtifact = MapModule.OfList(ListModule.Map(CoarseAlignmentKeySelector.Instance, coarseAlignments.ListByReference.Invoke(refId)));
            }
            // A null referenceId is passed on as the page's reference when no reference was
            // resolved.
            return pageOf(sorted, new CalibrationArtifactItemMapper(equipment, alignmentPriorOf, referenceId, byArtifact, coarseByArtifact), key, referenceId, page, pageSize);
        }

        /// <summary>
        /// Sorts ascending, oldest effective date first.
        /// </summary>
        private sealed class FrameDateOrder : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            public override int Invoke(ArtifactRecord a, ArtifactRecord b) =>
                DateTime.Compare(EffectiveDateSelector.Instance.Invoke(a), EffectiveDateSelector.Instance.Invoke(b));
        }

        /// <summary>One page of reference candidates: the target's accepted lights, best first.</summary>
        internal static CalibrationArtifactsPageDto targetReferenceCandidates(Catalog catalog, EquipmentStore equipment, TargetKey key, int page, int pageSize)
        {
            // Reference candidates carry no reference id and use a projector that adds no
            // alignment data.
            FSharpList<ArtifactRecord> lights = ListModule.SortWith(new QualityOrderComparer(), targetScopeLights(catalog, key, null));
            return pageOf(lights, new CalibrationItemProjector(equipment), key, null, page, pageSize);
        }

        /// <summary>
        /// Flattens one record into a calibration item. The session day is written in yyyy-MM-dd
        /// form, and the fixed false and null arguments carry no record data here.
        /// </summary>
        internal static CalibrationArtifactItemDto toCalibrationItem(bool isFlagged, ArtifactRecord r)
        {
            FSharpOption<DateTime> day = sessionDay(r);
            return new CalibrationArtifactItemDto(
                r.bux, System.IO.Path.GetFileName(r.buy), r.bvb, r.buy, r.bvc, r.bvd, r.bve,
                nVal(r.bvl), str(r.bvo), nVal(r.bvw), nVal(r.bvx), str(r.bvu), nVal(r.bwa), nVal(r.bwb),
                nVal(r.bvz), nVal(r.bwg), nVal(r.bvv), nVal(r.bwd), nVal(r.bwe), nVal(r.bwm), isFlagged,
                nVal(r.bvh), nVal(r.bvi), nVal(r.bvj), nVal(r.bwt), str(r.bvn), nVal(r.bwy), r.bwu, nVal(r.bvm),
                day != null ? day.Value.ToString("yyyy-MM-dd") : null, str(r.bwv), nVal(r.bww), nVal(r.bwx), str(r.bvt),
                nVal(r.bxj), nVal(r.bxk), nVal(r.bxl), nVal(r.bxm), nVal(r.bxc), nVal(r.bxi), str(r.bxu),
                false, false, str(r.bvy), str(r.bwc),
                null, null, null, null, null, null, null, null, null, null, nVal(r.bxe), null,
                false, false, null, null, null, null, null);
        }

        /// <summary>
        /// Turns an option string into a nullable one, with None becoming null.
        /// </summary>
        private static string str(FSharpOption<string> o) => o != null ? o.Value : null;

        /// <summary>
        /// Applies set to the object that MemberwiseCloneItem returns and returns that object, not
        /// i.
        /// </summary>
        private static CalibrationArtifactItemDto copyItem(CalibrationArtifactItemDto i, Action<CalibrationArtifactItemDto> set)
        {
            var c = (CalibrationArtifactItemDto)i.MemberwiseCloneItem();
            set(c);
            return c;
        }

        /// <summary>Puts the frame's fine alignment to the reference on the item (the reference itself is marked as such).</summary>
        internal static CalibrationArtifactItemDto overlayAlignment(FSharpMap<string, AlignmentRecord> byArtifact, FSharpOption<string> referenceId, CalibrationArtifactItemDto item)
        {
            // The id comparison is ordinal. An item that is neither the reference nor aligned
            // comes back unchanged. The reference without its own alignment record gets only dgi
            // set.
            bool isRef = referenceId != null && string.Equals(referenceId.Value, item.der);
            FSharpOption<AlignmentRecord> a = byArtifact.TryFind(item.der);
            if (!isRef && a == null) return item;
            return copyItem(item, c =>
            {
                c.dgi = isRef;
                if (a != null)
                {
                    AlignmentRecord r = a.Value;
                    // The six values cxm through cxr go into dgm through dgr, and the status is
                    // set to "aligned".
                    c.dgj = true;
                    c.dgm = r.cxm; c.dgn = r.cxn; c.dgo = r.cxo; c.dgp = r.cxp; c.dgq = r.cxq; c.dgr = r.cxr;
                    c.dgx = "aligned";
                }
            });
        }

        /// <summary>Marks a frame placed coarsely against the reference, and tells whether its fitted
        /// scale and rotation fall within the rig's prior.</summary>
        internal static CalibrationArtifactItemDto overlayCoarse(FSharpFunc<string, global::FensaTor.PreProcessing.Alignment.TransformPrior> coarsePriorOf, FSharpMap<string, CoarseAlignmentRecord> coarseByArtifact, FSharpOption<string> referenceId, CalibrationArtifactItemDto item)
        {
            // Only frames that have a coarse record are changed. The prior is looked up with ""
            // when dfx is null.
            if (coarseByArtifact.TryFind(item.der) == null) return item;
            global::FensaTor.PreProcessing.Alignment.TransformPrior prior = coarsePriorOf.Invoke(item.dfx ?? "");
            bool? within = null;
            // dgm and dgp are the fields overlayAlignment fills from cxm and cxp, so the
            // plausibility check has values only after the fine overlay has been applied to the
            // item. Otherwise within stays null.
            if (item.dgm.HasValue && item.dgp.HasValue)
            {
                bool rotationOk = false;
                // The rotation passes if it is close enough to any listed prior rotation. An empty
                // RotationsDeg list leaves it false, which makes within false.
                foreach (double rot in prior.RotationsDeg)
                    rotationOk |= RotationAngle.distance(item.dgp.Value, rot) <= prior.RotationToleranceDeg;
                // Both scale bounds are inclusive. Example: MinScale 0.98, MaxScale 1.02 and dgm
                // 1.01 pass the scale test.
                within = item.dgm.Value >= prior.MinScale && item.dgm.Value <= prior.MaxScale && rotationOk;
            }
            return copyItem(item, c =>
            {
                c.dgy = true;
                c.dgz = within == true;
                c.dha = item.dgp;
                // The status is "coarse" when the check could not run, otherwise "plausible" or
                // "outside-prior". dgz is true only when within is true.
                c.dhb = within == null ? "coarse" : (within.Value ? "plausible" : "outside-prior");
                c.dhc = item.dgm;
                c.dhd = within;
            });
        }

        // ---- the closures' other halves ----

        internal sealed partial class SessionDateMatcher
        {
            /// <summary>
            /// The constructor stores the session date as given, including None.
            /// </summary>
            public FSharpOption<DateTime> sessionDate;
            internal SessionDateMatcher(FSharpOption<DateTime> sessionDate) { this.sessionDate = sessionDate; }
        }

        internal sealed partial class ValuePredicate<T>
        {
            /// <summary>
            /// Uses F# generic equality, so structured values are compared by content, not by
            /// reference.
            /// </summary>
            public override bool Invoke(T x) => LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(x, Operand);
        }

        internal sealed partial class ObjectGroupPredicate
        {
            /// <summary>
            /// Uses the same test as isIntegration, but against light frames instead of light
            /// masters.
            /// </summary>
            public override bool Invoke(ArtifactRecord r) =>
                isLight(r) && string.Equals(targetNameOf(r), objectName) && string.Equals(groupToken(r), groupTok);
        }

        internal sealed partial class EquipmentGroupMapper
        {
            /// <summary>
            /// Each group gets exactly one coverage entry: the integrations base resolved with the
            /// group id as set key, against the roots and globals held by this closure.
            /// </summary>
            public override EquipmentGroupDto Invoke(StoredEquipmentGroup g) =>
                new EquipmentGroupDto(g.Id, g.Name,
                    ListModule.ToArray(ListModule.Map(GroupRuleMapper.Instance, g.RuleOverrides)),
                    new[] { new PathCoverageProjector(roots, globals).Invoke(Tuple.Create(StackOutputConfig.integrationsBase(), FSharpOption<string>.Some(g.Id))) });
        }

        /// <summary>
        /// A None ValueTo becomes null.
        /// </summary>
        internal static GroupRuleDto toRuleDto(Grouping.GroupRule r) => new GroupRuleDto(r.Attribute, r.Value, r.ValueTo != null ? r.ValueTo.Value : null);

        /// <summary>The light template, a set's own sub-folder appended when a set key is given.</summary>
        internal static string effectiveTemplate(StackOutputSettings globals, string dir, FSharpOption<string> setKey) =>
            setKey != null ? System.IO.Path.Combine(dir, setKey.Value, System.IO.Path.GetFileName(globals.LightTemplate)) : globals.LightTemplate;

        /// <summary>
        /// The third field is true exactly when resolve found a covering root.
        /// </summary>
        internal static PathCoverageDto toCoverageDto(Tuple<string, FSharpOption<string>> resolved) =>
            new PathCoverageDto(resolved.Item1, resolved.Item2 != null ? resolved.Item2.Value : null, resolved.Item2 != null);
    }

    public static partial class OutputCoverage
    {
        /// <summary>The output path a template gives under dir, and the library root that covers it (None when outside every root).</summary>
        public static Tuple<string, FSharpOption<string>> resolve(FSharpList<RootStatus> roots, string dir, string template)
        {
            // The combined path is normalized to a full path. If template is rooted, Path.Combine
            // ignores dir.
            string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(dir, template));
            FSharpOption<string> root = null;
            foreach (RootStatus r in roots)
            {
                // Each root is given exactly one trailing separator, so root "data/lib" does not
                // match a path under "data/library". Matching is ordinal and case-sensitive, and
                // the first matching root in list order wins.
                string rp = System.IO.Path.GetFullPath(r.bzt).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                if (path.StartsWith(rp, StringComparison.Ordinal)) { root = FSharpOption<string>.Some(r.bzt); break; }
            }
            return Tuple.Create(path, root);
        }
    }
}
