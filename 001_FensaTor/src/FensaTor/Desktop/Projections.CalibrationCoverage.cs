/*
 * Holds the F# closure objects behind a per-session calibration coverage projection, plus a few
 * related selectors. CoverageDtoBuilder is the core. Given a (day, group) key and that session's
 * artifact records, it binds each record to a calibration spec and gathers master health entries.
 * It then grades each record's completeness, looks for a logbook crossing event and packs the
 * counts into a TargetCalibrationCoverageDto. SessionDayKeyProjection produces keys of the same
 * shape the builder takes. Stateless closures are static singletons; stateful ones capture lookups
 * and mutable memo dictionaries that the builder hands on to the closures it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;

namespace FensaTor.Desktop
{
    public static partial class Projections
    {
        /// <summary>
        /// Wraps cachedFlatNight as a plain string-to-date-option F# function by passing it the
        /// captured lookup and memo dictionary on each call.
        /// </summary>
        [Serializable]
        internal sealed class FlatNightLookup : FSharpFunc<string, FSharpOption<DateTime>>
        {
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            public Dictionary<string, FSharpOption<DateTime>> flatNightMemo;

            internal FlatNightLookup(FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, Dictionary<string, FSharpOption<DateTime>> flatNightMemo)
            {
                this.flatNightOf = flatNightOf;
                this.flatNightMemo = flatNightMemo;
            }

            public override FSharpOption<DateTime> Invoke(string fid)
            {
                return Projections.cachedFlatNight(flatNightOf, flatNightMemo, fid);
            }
        }

        /// <summary>
        /// Builds a (day, group) pair from a coverage DTO, turning a null group into the empty
        /// string so the second component is never a null reference.
        /// </summary>
        [Serializable]
        internal sealed class CoverageNotesProjection : FSharpFunc<TargetCalibrationCoverageDto, Tuple<string, string>>
        {
            internal CoverageNotesProjection()
            {
            }

            public override Tuple<string, string> Invoke(TargetCalibrationCoverageDto c)
            {
                string group = c.Group == null ? "" : c.Group;
                return new Tuple<string, string>(c.Day, group);
            }

            internal static readonly CoverageNotesProjection NotesProjection = new CoverageNotesProjection();
        }

        /// <summary>
        /// Pairs each record with the spec that frameCalibrationSpecOf derives from the binding
        /// stored under the record's bux value. A record with no binding still gets a spec, because
        /// TryFind yields None and that None is what frameCalibrationSpecOf receives.
        /// </summary>
        [Serializable]
        internal sealed class ArtifactCalibrationBinder : FSharpFunc<ArtifactRecord, Tuple<ArtifactRecord, CalibrationSpec>>
        {
            public Catalog catalog;
            public FSharpMap<string, FrameCalibration> bindings;

            internal ArtifactCalibrationBinder(Catalog catalog, FSharpMap<string, FrameCalibration> bindings)
            {
                this.catalog = catalog;
                this.bindings = bindings;
            }

            public override Tuple<ArtifactRecord, CalibrationSpec> Invoke(ArtifactRecord r)
            {
                return new Tuple<ArtifactRecord, CalibrationSpec>(r, Projections.frameCalibrationSpecOf(catalog, bindings.TryFind(r.bux)));
            }
        }

        /// <summary>
        /// Expands one (record, spec) pair into the health entries for that spec; the record half
        /// is ignored. Records sharing masters can therefore produce repeated entries, which
        /// CoverageDtoBuilder collapses with Distinct.
        /// </summary>
        [Serializable]
        internal sealed class MasterHealthExpander : FSharpFunc<Tuple<ArtifactRecord, CalibrationSpec>, FSharpList<CalibrationMasterHealthDto>>
        {
            public Catalog catalog;

            internal MasterHealthExpander(Catalog catalog)
            {
                this.catalog = catalog;
            }

            public override FSharpList<CalibrationMasterHealthDto> Invoke(Tuple<ArtifactRecord, CalibrationSpec> tupledArg)
            {
                CalibrationSpec spec = tupledArg.Item2;
                return Projections.recipeMasterHealth(catalog, spec);
            }
        }

        /// <summary>
        /// True when the spec reports masters. CoverageDtoBuilder uses it with Exists, so a single
        /// record with masters is enough to move a session off the "unassigned" status.
        /// </summary>
        [Serializable]
        internal sealed class HasMastersPredicate : FSharpFunc<Tuple<ArtifactRecord, CalibrationSpec>, bool>
        {
            internal HasMastersPredicate()
            {
            }

            public override bool Invoke(Tuple<ArtifactRecord, CalibrationSpec> tupledArg)
            {
                CalibrationSpec spec = tupledArg.Item2;
                return spec.HasMasters;
            }

            internal static readonly HasMastersPredicate HasMastersTest = new HasMastersPredicate();
        }

        /// <summary>
        /// Extends a (record, spec) pair with the grade from frameCompleteness, keeping the record
        /// and spec so later filters and the crossing finder can still reach both.
        /// </summary>
        [Serializable]
        internal sealed class CompletenessAnnotator : FSharpFunc<Tuple<ArtifactRecord, CalibrationSpec>, Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>>
        {
            public FSharpFunc<string, FSharpList<DateTime>> eventsOf;
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;

            internal CompletenessAnnotator(FSharpFunc<string, FSharpList<DateTime>> eventsOf, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf)
            {
                this.eventsOf = eventsOf;
                this.flatNightOf = flatNightOf;
            }

            public override Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness> Invoke(Tuple<ArtifactRecord, CalibrationSpec> tupledArg)
            {
                ArtifactRecord artifact = tupledArg.Item1;
                CalibrationSpec spec = tupledArg.Item2;
                return new Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>(artifact, spec, Projections.frameCompleteness(eventsOf, flatNightOf, artifact, spec));
            }
        }

        /// <summary>
        /// Orders dates newest first by swapping the arguments to DateTime.Compare. With a on the
        /// 1st and b on the 5th it returns a positive value, so a sorts after b.
        /// </summary>
        [Serializable]
        internal sealed class DescendingDateComparer : OptimizedClosures.FSharpFunc<DateTime, DateTime, int>
        {
            internal DescendingDateComparer()
            {
            }

            public override int Invoke(DateTime a, DateTime b)
            {
                return DateTime.Compare(b, a);
            }

            internal static readonly DescendingDateComparer DescendingOrder = new DescendingDateComparer();
        }

        /// <summary>
        /// Yields the most recent crossing event for a record graded flat-suspect, or None. Only
        /// records whose completeness is FlatSuspect and whose spec's flat id resolves to a flat
        /// night reach the logbook at all.
        /// </summary>
        [Serializable]
        internal sealed class FirstCrossingEventFinder : FSharpFunc<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>, FSharpOption<DateTime>>
        {
            public RigLogbookStore rigLogbook;
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            /// <summary>
            /// These dictionaries are the same instances CoverageDtoBuilder holds, so every finder
            /// it creates reads and fills one shared cache across calls.
            /// </summary>
            public Dictionary<string, FSharpList<DateTime>> eventsMemo;
            public Dictionary<string, FSharpOption<DateTime>> flatNightMemo;
            /// <summary>
            /// Set by CoverageDtoBuilder to the session day, and passed to crossingEvents together
            /// with the flat night.
            /// </summary>
            public DateTime EpochDay;

            internal FirstCrossingEventFinder(RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, Dictionary<string, FSharpList<DateTime>> eventsMemo, Dictionary<string, FSharpOption<DateTime>> flatNightMemo, DateTime epochDay)
            {
                this.rigLogbook = rigLogbook;
                this.flatNightOf = flatNightOf;
                this.eventsMemo = eventsMemo;
                this.flatNightMemo = flatNightMemo;
                this.EpochDay = epochDay;
            }

            public override FSharpOption<DateTime> Invoke(Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness> tupledArg)
            {
                ArtifactRecord artifact = tupledArg.Item1;
                CalibrationSpec spec = tupledArg.Item2;
                CalibrationCompleteness completeness = tupledArg.Item3;
                FSharpOption<string> flatId = spec.FlatId;
                // A spec without a flat id skips the lookup entirely, leaving flatNight as None
                // and the result as None.
                FSharpOption<DateTime> flatNight = flatId == null
                    ? null
                    : Projections.cachedFlatNight(flatNightOf, flatNightMemo, flatId.Value);
                if (completeness.IsFlatSuspect && flatNight != null)
                {
                    // A record with no bwv value uses an empty token instead of failing on the
                    // missing option.
                    string token = artifact.bwv == null ? "" : artifact.bwv.Value;
                    FSharpList<DateTime> events = Projections.cachedEvents(rigLogbook, eventsMemo, token);
                    // Sorting newest first and taking the head picks the latest crossing; TryHead
                    // turns an empty crossing list into None.
                    return ListModule.TryHead(ListModule.SortWith<DateTime>(DescendingDateComparer.DescendingOrder, CalibrationEpoch.crossingEvents(events, flatNight.Value, EpochDay)));
                }
                return null;
            }
        }

        /// <summary>
        /// Counts a record as raw whenever bxi is not Some true, so both None and Some false
        /// qualify. It is the exact complement of CalibratedArtifactPredicate, so the raw and
        /// calibrated counts in CoverageDtoBuilder always add up to the record total.
        /// </summary>
        [Serializable]
        internal sealed class RawArtifactPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            internal RawArtifactPredicate()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !(r.bxi != null && r.bxi.Value);
            }

            internal static readonly RawArtifactPredicate RawFilter = new RawArtifactPredicate();
        }

        /// <summary>
        /// Accepts only records whose bxi is Some true.
        /// </summary>
        [Serializable]
        internal sealed class CalibratedArtifactPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            internal CalibratedArtifactPredicate()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return r.bxi != null && r.bxi.Value;
            }

            internal static readonly CalibratedArtifactPredicate CalibratedFilter = new CalibratedArtifactPredicate();
        }

        /// <summary>
        /// Selects graded tuples whose completeness equals the FlatSuspect case under F# structural
        /// equality; CoverageDtoBuilder reports how many there are.
        /// </summary>
        [Serializable]
        internal sealed class FlatSuspectPredicate : FSharpFunc<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>, bool>
        {
            internal FlatSuspectPredicate()
            {
            }

            public override bool Invoke(Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness> tupledArg)
            {
                CalibrationCompleteness completeness = tupledArg.Item3;
                return completeness.Equals(CalibrationCompleteness.FlatSuspect, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly FlatSuspectPredicate FlatSuspectTest = new FlatSuspectPredicate();
        }

        /// <summary>
        /// Same as FlatSuspectPredicate but for the FlatMissing case; these two counts never
        /// overlap, since a grade equals at most one case.
        /// </summary>
        [Serializable]
        internal sealed class FlatMissingPredicate : FSharpFunc<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>, bool>
        {
            internal FlatMissingPredicate()
            {
            }

            public override bool Invoke(Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness> tupledArg)
            {
                CalibrationCompleteness completeness = tupledArg.Item3;
                return completeness.Equals(CalibrationCompleteness.FlatMissing, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly FlatMissingPredicate FlatMissingTest = new FlatMissingPredicate();
        }

        /// <summary>
        /// Turns one session group into an optional coverage DTO. A new binder, expander, annotator
        /// and crossing finder are built on every call from the captured catalog, bindings, lookups
        /// and memo dictionaries.
        /// </summary>
        [Serializable]
        internal sealed class CoverageDtoBuilder : FSharpFunc<Tuple<Tuple<FSharpOption<DateTime>, FSharpOption<string>>, FSharpList<ArtifactRecord>>, FSharpOption<TargetCalibrationCoverageDto>>
        {
            public Catalog catalog;
            public RigLogbookStore rigLogbook;
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            public FSharpMap<string, FrameCalibration> bindings;
            public Dictionary<string, FSharpList<DateTime>> eventsMemo;
            public FSharpFunc<string, FSharpList<DateTime>> eventsOf;
            public Dictionary<string, FSharpOption<DateTime>> flatNightMemo;
            /// <summary>
            /// Grading uses this cached lookup directly. The crossing finder instead gets the raw
            /// flatNightOf together with flatNightMemo and goes through cachedFlatNight itself.
            /// </summary>
            public FSharpFunc<string, FSharpOption<DateTime>> cachedFlatNightOf;

            internal CoverageDtoBuilder(Catalog catalog, RigLogbookStore rigLogbook, FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpMap<string, FrameCalibration> bindings, Dictionary<string, FSharpList<DateTime>> eventsMemo, FSharpFunc<string, FSharpList<DateTime>> eventsOf, Dictionary<string, FSharpOption<DateTime>> flatNightMemo, FSharpFunc<string, FSharpOption<DateTime>> cachedFlatNightOf)
            {
                this.catalog = catalog;
                this.rigLogbook = rigLogbook;
                this.flatNightOf = flatNightOf;
                this.bindings = bindings;
                this.eventsMemo = eventsMemo;
                this.eventsOf = eventsOf;
                this.flatNightMemo = flatNightMemo;
                this.cachedFlatNightOf = cachedFlatNightOf;
            }

            public override FSharpOption<TargetCalibrationCoverageDto> Invoke(Tuple<Tuple<FSharpOption<DateTime>, FSharpOption<string>>, FSharpList<ArtifactRecord>> tupledArg)
            {
                Tuple<FSharpOption<DateTime>, FSharpOption<string>> sessionKey = tupledArg.Item1;
                FSharpList<ArtifactRecord> records = tupledArg.Item2;
                FSharpOption<string> group = sessionKey.Item2;
                FSharpOption<DateTime> sessionDate = sessionKey.Item1;
                // A key with no session day produces None, so none of that group's records are
                // counted in any DTO.
                if (sessionDate == null)
                {
                    return null;
                }
                DateTime day = sessionDate.Value;
                // Binding happens once here, and every later step reuses these pairs, so all
                // counts and statuses come from the same record-to-spec pairing.
                FSharpList<Tuple<ArtifactRecord, CalibrationSpec>> specs =
                    ListModule.Map<ArtifactRecord, Tuple<ArtifactRecord, CalibrationSpec>>(new ArtifactCalibrationBinder(catalog, bindings), records);
                // Distinct drops entries that are equal under F# structural equality, as records
                // sharing masters can produce.
                FSharpList<CalibrationMasterHealthDto> health =
                    ListModule.Distinct(ListModule.Collect<Tuple<ArtifactRecord, CalibrationSpec>, CalibrationMasterHealthDto>(new MasterHealthExpander(catalog), specs));
                // Status is decided in this order. If no spec has masters, the result is
                // "unassigned" regardless of health. Otherwise an empty health list gives "ok",
                // and anything else gives "broken". For example, three records where one has
                // masters and no health entries come out as "ok".
                string status;
                if (!ListModule.Exists<Tuple<ArtifactRecord, CalibrationSpec>>(HasMastersPredicate.HasMastersTest, specs))
                {
                    status = "unassigned";
                }
                else if (health.IsEmpty)
                {
                    status = "ok";
                }
                else
                {
                    status = "broken";
                }
                // Grading goes through cachedFlatNightOf rather than the raw lookup, so flat-night
                // results land in the shared memo.
                FSharpList<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>> graded =
                    ListModule.Map<Tuple<ArtifactRecord, CalibrationSpec>, Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>>(new CompletenessAnnotator(eventsOf, cachedFlatNightOf), specs);
                // TryPick walks the graded records in list order and stops at the first one whose
                // finder returns Some. The reported crossing therefore belongs to the earliest
                // such record in the list, not necessarily the latest crossing in the session.
                FSharpOption<DateTime> firstCrossing =
                    ListModule.TryPick<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>, DateTime>(new FirstCrossingEventFinder(rigLogbook, flatNightOf, eventsMemo, flatNightMemo, day), graded);
                DateTime? crossedAt = firstCrossing == null ? (DateTime?)null : firstCrossing.Value;
                // The day is written as yyyy-MM-dd, and a missing group stays null. For five
                // records of which two have bxi Some true, the record count is 5, raw is 3 and
                // calibrated is 2.
                return FSharpOption<TargetCalibrationCoverageDto>.Some(new TargetCalibrationCoverageDto(
                    day.ToString("yyyy-MM-dd"),
                    group == null ? null : group.Value,
                    records.Length,
                    ListModule.Filter<ArtifactRecord>(RawArtifactPredicate.RawFilter, records).Length,
                    ListModule.Filter<ArtifactRecord>(CalibratedArtifactPredicate.CalibratedFilter, records).Length,
                    status,
                    ListModule.Filter<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>>(FlatSuspectPredicate.FlatSuspectTest, graded).Length,
                    ListModule.Filter<Tuple<ArtifactRecord, CalibrationSpec, CalibrationCompleteness>>(FlatMissingPredicate.FlatMissingTest, graded).Length,
                    crossedAt,
                    ListModule.ToArray(health)));
            }
        }

        /// <summary>
        /// Keys a record by its session day and its bwv value. A None day in this key is the case
        /// CoverageDtoBuilder turns into None.
        /// </summary>
        [Serializable]
        internal sealed class SessionDayKeyProjection : FSharpFunc<ArtifactRecord, Tuple<FSharpOption<DateTime>, FSharpOption<string>>>
        {
            internal SessionDayKeyProjection()
            {
            }

            public override Tuple<FSharpOption<DateTime>, FSharpOption<string>> Invoke(ArtifactRecord r)
            {
                return new Tuple<FSharpOption<DateTime>, FSharpOption<string>>(Projections.sessionDay(r), r.bwv);
            }

            internal static readonly SessionDayKeyProjection SessionKeyProjection = new SessionDayKeyProjection();
        }

        /// <summary>
        /// Accepts a record only if isLight holds, its target name equals key.Name and its group
        /// token equals groupTok, all compared ordinally. The &amp;&amp; short-circuits, so
        /// groupToken is computed only for light records of the right target.
        /// </summary>
        [Serializable]
        internal sealed class GroupMatchPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            public TargetKey key;
            public string groupTok;

            internal GroupMatchPredicate(TargetKey key, string groupTok)
            {
                this.key = key;
                this.groupTok = groupTok;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                if (Projections.isLight(r) && string.Equals(Projections.targetNameOf(r), key.Name))
                {
                    return string.Equals(Projections.groupToken(r), groupTok);
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps records whose bwu flag is false.
        /// </summary>
        [Serializable]
        internal sealed class NotExcludedPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            internal NotExcludedPredicate()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !r.bwu;
            }

            internal static readonly NotExcludedPredicate UnexcludedFilter = new NotExcludedPredicate();
        }

        /// <summary>
        /// Resolves an id through the catalog's GetById function. An unknown id yields None;
        /// otherwise the result is whatever sessionDay returns for the found record.
        /// </summary>
        [Serializable]
        internal sealed class SessionDayLookup : FSharpFunc<string, FSharpOption<DateTime>>
        {
            public Catalog catalog;

            internal SessionDayLookup(Catalog catalog)
            {
                this.catalog = catalog;
            }

            public override FSharpOption<DateTime> Invoke(string id)
            {
                FSharpOption<ArtifactRecord> found = catalog.GetById.Invoke(id);
                if (found == null)
                {
                    return null;
                }
                return Projections.sessionDay(found.Value);
            }
        }

        /// <summary>
        /// Rejects only the empty string; a null reference is not equal to "" under string.Equals
        /// and so passes.
        /// </summary>
        [Serializable]
        internal sealed class NonEmptyStringPredicate : FSharpFunc<string, bool>
        {
            internal NonEmptyStringPredicate()
            {
            }

            public override bool Invoke(string t)
            {
                return !string.Equals(t, "");
            }

            internal static readonly NonEmptyStringPredicate NonEmptyTest = new NonEmptyStringPredicate();
        }

        /// <summary>
        /// True for dark candidates with no sensor temperature, which are exactly the ones
        /// TempDistanceMapper cannot place by distance.
        /// </summary>
        [Serializable]
        internal sealed class MissingTempPredicate : FSharpFunc<ApiContracts.DarkCandidateDto, bool>
        {
            internal MissingTempPredicate()
            {
            }

            public override bool Invoke(ApiContracts.DarkCandidateDto c)
            {
                return !c.SensorTempC.HasValue;
            }

            internal static readonly MissingTempPredicate MissingTempTest = new MissingTempPredicate();
        }

        /// <summary>
        /// Projects the temperature distance out of a (candidate, distance) pair, so the distance
        /// can serve as a sort or minimum key.
        /// </summary>
        [Serializable]
        internal sealed class PairSecondSelector : FSharpFunc<Tuple<ApiContracts.DarkCandidateDto, double>, double>
        {
            internal PairSecondSelector()
            {
            }

            public override double Invoke(Tuple<ApiContracts.DarkCandidateDto, double> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly PairSecondSelector PairSecondProjection = new PairSecondSelector();
        }

        /// <summary>
        /// Inclusive tolerance test: with tolC 2.0, a distance of exactly 2.0 passes and 2.01
        /// fails.
        /// </summary>
        [Serializable]
        internal sealed class WithinTolerancePredicate : FSharpFunc<Tuple<ApiContracts.DarkCandidateDto, double>, bool>
        {
            public double tolC;

            internal WithinTolerancePredicate(double tolC)
            {
                this.tolC = tolC;
            }

            public override bool Invoke(Tuple<ApiContracts.DarkCandidateDto, double> tupledArg)
            {
                double distance = tupledArg.Item2;
                return distance <= tolC;
            }
        }

        /// <summary>
        /// Pairs a candidate with the absolute difference between its sensor temperature and
        /// frameTemp, so a candidate at -8.5 against a frame at -10 gets 1.5. Candidates without a
        /// temperature yield None instead of a distance.
        /// </summary>
        [Serializable]
        internal sealed class TempDistanceMapper : FSharpFunc<ApiContracts.DarkCandidateDto, FSharpOption<Tuple<ApiContracts.DarkCandidateDto, double>>>
        {
            public double frameTemp;

            internal TempDistanceMapper(double frameTemp)
            {
                this.frameTemp = frameTemp;
            }

            public override FSharpOption<Tuple<ApiContracts.DarkCandidateDto, double>> Invoke(ApiContracts.DarkCandidateDto c)
            {
                if (c.SensorTempC.HasValue)
                {
                    return FSharpOption<Tuple<ApiContracts.DarkCandidateDto, double>>.Some(new Tuple<ApiContracts.DarkCandidateDto, double>(c, Math.Abs(c.SensorTempC.Value - frameTemp)));
                }
                return null;
            }
        }

        /// <summary>
        /// Builds a five-part key, compared left to right, where smaller is better in every
        /// position. Records with a bwv value rank 0 before those without, and pooled flat masters
        /// rank 0 before others. Then a nearer flat night in days wins, followed by more master
        /// frames and a later bvb; those last two are negated so larger values sort first.
        /// </summary>
        [Serializable]
        internal sealed class CalibrationDistanceKeyMapper : FSharpFunc<Tuple<ArtifactRecord, FSharpOption<DateTime>>, Tuple<int, int, double, int, long>>
        {
            public Catalog catalog;
            public DateTime day;

            internal CalibrationDistanceKeyMapper(Catalog catalog, DateTime day)
            {
                this.catalog = catalog;
                this.day = day;
            }

            public override Tuple<int, int, double, int, long> Invoke(Tuple<ArtifactRecord, FSharpOption<DateTime>> tupledArg)
            {
                ArtifactRecord artifact = tupledArg.Item1;
                FSharpOption<DateTime> flatNight = tupledArg.Item2;
                int bindingRank = artifact.bwv != null ? 0 : 1;
                int poolRank = Projections.isPooledFlatMaster(catalog, artifact) ? 0 : 1;
                // A missing flat night becomes positive infinity, so it ranks after any real
                // distance. Otherwise only the date part of the flat night is compared with day,
                // so a flat night two days before day gives 2.0.
                double dayDistance = flatNight == null
                    ? double.PositiveInfinity
                    : Math.Abs((flatNight.Value.Date - day).TotalDays);
                return new Tuple<int, int, double, int, long>(bindingRank, poolRank, dayDistance, -Projections.masterFrameCount(artifact), -artifact.bvb.Ticks);
            }
        }

        [Serializable]
        internal sealed partial class FlatNightSelector : FSharpFunc<ArtifactRecord, FSharpOption<Tuple<ArtifactRecord, FSharpOption<DateTime>>>>
        {
            /// <summary>
            /// The flat-night lookup, event list and reference day captured at construction;
            /// nothing in this class reassigns them afterwards.
            /// </summary>
            public FSharpFunc<string, FSharpOption<DateTime>> flatNightOf;
            public FSharpList<DateTime> events;
            public DateTime day;

            internal FlatNightSelector(FSharpFunc<string, FSharpOption<DateTime>> flatNightOf, FSharpList<DateTime> events, DateTime day)
            {
                this.flatNightOf = flatNightOf;
                this.events = events;
                this.day = day;
            }
        }
    }
}
