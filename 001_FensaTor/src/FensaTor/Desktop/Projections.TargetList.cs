/*
 * Function objects that Projections uses to filter, sort, group and map artifact records into
 * target summary and filter chip DTOs. Each class derives from an F# function type, so F# list
 * functions such as ListModule.Filter, TryFind and TryPick can call it directly. Classes with no
 * fields expose one shared Instance. Classes that carry values take them in the constructor and
 * keep them in public fields. TargetFilterChipBuilder combines several of the predicates here to
 * reduce one filter's frames to a TargetFilterChipDto. TargetSummaryBuilder maps each (target
 * name, group token) group to a summary through buildTargetSummary and the store's TryFindSummary
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class Projections
    {
        internal sealed partial class RigLogbookEntryMapper : FSharpFunc<RigLogbookRecord, ApiContracts.RigLogbookEntryDto>
        {
            /// <summary>
            /// Passes each record to rigLogbookEntryDto, so the mapping can be handed to an F# list
            /// map as a function value.
            /// </summary>
            public override ApiContracts.RigLogbookEntryDto Invoke(RigLogbookRecord r)
            {
                return Projections.rigLogbookEntryDto(r);
            }

            /// <summary>
            /// One shared instance is enough because the mapper has no fields.
            /// </summary>
            internal static readonly Projections.RigLogbookEntryMapper Instance = new Projections.RigLogbookEntryMapper();
        }

        /// <summary>
        /// Orders records by qualityScore from highest to lowest. A record whose score is NaN sorts
        /// after every record that has a number.
        /// </summary>
        [Serializable]
        internal sealed class ArtifactQualityComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            [DebuggerNonUserCode]
            internal ArtifactQualityComparer()
            {
            }

            /// <summary>
            /// Example: a scores 0.8 and b scores 0.5. scoreB &lt; scoreA, so the result is -1 and
            /// a comes first. Swap the scores and the result is 1.
            /// </summary>
            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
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

                if (scoreB == scoreA)
                {
                    return 0;
                }

                // Reaching this point means at least one score is NaN, because NaN compares false
                // with everything. If scoreA equals itself, only scoreB is NaN, so a goes first.
                if (scoreA == scoreA)
                {
                    return -1;
                }

                // Here scoreA is NaN. A numeric scoreB goes first (1), and two NaN scores count as
                // equal (0).
                return (scoreB == scoreB) ? 1 : 0;
            }

            /// <summary>
            /// Shared instance. The comparer has no fields and no state.
            /// </summary>
            internal static readonly Projections.ArtifactQualityComparer Instance = new Projections.ArtifactQualityComparer();
        }

        /// <summary>
        /// Keeps records whose bwu is false. NonFlaggedSelector, NonFlaggedMatcher and
        /// NonFlaggedChecker make the same test.
        /// </summary>
        [Serializable]
        internal sealed class NonFlaggedFilter : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal NonFlaggedFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !r.bwu;
            }

            internal static readonly Projections.NonFlaggedFilter Instance = new Projections.NonFlaggedFilter();
        }

        [Serializable]
        internal sealed class LightGroupMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            /// <summary>
            /// Only key.Name is read. Any other part of the key plays no part in matching.
            /// </summary>
            public TargetKey key;

            public string groupTok;

            [DebuggerNonUserCode]
            internal LightGroupMatcher(TargetKey key, string groupTok)
            {
                this.key = key;
                this.groupTok = groupTok;
            }

            /// <summary>
            /// A record matches only if isLight holds, targetNameOf equals key.Name, and groupToken
            /// equals groupTok. The static string.Equals compares ordinally and treats two nulls as
            /// equal.
            /// </summary>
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
        /// Holds a group token and an object name, and defers the whole test to isIntegration.
        /// </summary>
        [Serializable]
        internal sealed class IntegrationMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public string groupTok;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string objectName;

            [DebuggerNonUserCode]
            internal IntegrationMatcher(string groupTok, string objectName)
            {
                this.groupTok = groupTok;
                this.objectName = objectName;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // isIntegration takes objectName before groupTok, the reverse of the constructor's
                // order.
                return Projections.isIntegration(objectName, groupTok, r);
            }
        }

        /// <summary>
        /// Sorts records by bvb, newest first.
        /// </summary>
        [Serializable]
        internal sealed class ArtifactDateDescComparer : OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            [DebuggerNonUserCode]
            internal ArtifactDateDescComparer()
            {
            }

            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
                // The arguments are reversed, which makes the order descending. Example: if a.bvb
                // is earlier than b.bvb, Compare(b.bvb, a.bvb) is positive, so b sorts ahead of a.
                return DateTime.Compare(b.bvb, a.bvb);
            }

            internal static readonly Projections.ArtifactDateDescComparer Instance = new Projections.ArtifactDateDescComparer();
        }

        [Serializable]
        internal sealed partial class ObjectGroupPredicate : FSharpFunc<ArtifactRecord, bool>
        {
            /// <summary>
            /// Set once by the constructor, together with groupTok, and read by the predicate.
            /// </summary>
            public string objectName;

            public string groupTok;

            [DebuggerNonUserCode]
            internal ObjectGroupPredicate(string objectName, string groupTok)
            {
                this.objectName = objectName;
                this.groupTok = groupTok;
            }
        }

        /// <summary>
        /// Maps a chip to its Filter text, usable as a sort or grouping key.
        /// </summary>
        [Serializable]
        internal sealed class ChipLabelSelector : FSharpFunc<TargetFilterChipDto, string>
        {
            [DebuggerNonUserCode]
            internal ChipLabelSelector()
            {
            }

            public override string Invoke(TargetFilterChipDto c)
            {
                string label = c.Filter;
                // Null and empty both give "", so the selector never returns null.
                if (!((label == null) || (label == "")))
                {
                    return c.Filter;
                }

                return "";
            }

            internal static readonly Projections.ChipLabelSelector Instance = new Projections.ChipLabelSelector();
        }

        /// <summary>
        /// The chip builder uses this to split off accepted frames, those with bwu false.
        /// </summary>
        [Serializable]
        internal sealed class NonFlaggedSelector : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal NonFlaggedSelector()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !r.bwu;
            }

            internal static readonly Projections.NonFlaggedSelector Instance = new Projections.NonFlaggedSelector();
        }

        [Serializable]
        internal sealed class ReferenceFilterMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            /// <summary>
            /// The filter option this matcher compares each record's bvo against.
            /// </summary>
            public FSharpOption<string> filt;

            [DebuggerNonUserCode]
            internal ReferenceFilterMatcher(FSharpOption<string> filt)
            {
                this.filt = filt;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // F# structural equality on options. None matches only a record whose bvo is None,
                // and Some "x" matches only Some "x".
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(r.bvo, filt);
            }
        }

        /// <summary>
        /// Keeps records whose bux is in idSet. The set is shared by reference with IdSetExcluder
        /// in the chip builder.
        /// </summary>
        [Serializable]
        internal sealed class IdSetIncluder : FSharpFunc<ArtifactRecord, bool>
        {
            public HashSet<string> idSet;

            [DebuggerNonUserCode]
            internal IdSetIncluder(HashSet<string> idSet)
            {
                this.idSet = idSet;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return idSet.Contains(r.bux);
            }
        }

        /// <summary>
        /// The complement of IdSetIncluder over the same id set.
        /// </summary>
        [Serializable]
        internal sealed class IdSetExcluder : FSharpFunc<ArtifactRecord, bool>
        {
            public HashSet<string> idSet;

            [DebuggerNonUserCode]
            internal IdSetExcluder(HashSet<string> idSet)
            {
                this.idSet = idSet;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !idSet.Contains(r.bux);
            }
        }

        /// <summary>
        /// Keeps records whose bwu is true. The chip builder applies it to the frames named by an
        /// integration's bxg.
        /// </summary>
        [Serializable]
        internal sealed class FlaggedFilter : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal FlaggedFilter()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return r.bwu;
            }

            internal static readonly Projections.FlaggedFilter Instance = new Projections.FlaggedFilter();
        }

        /// <summary>
        /// Returns the option unchanged. TryPick over a list of options therefore yields the first
        /// Some in the list.
        /// </summary>
        [Serializable]
        internal sealed class OptionalArtifactIdentity : FSharpFunc<FSharpOption<ArtifactRecord>, FSharpOption<ArtifactRecord>>
        {
            [DebuggerNonUserCode]
            internal OptionalArtifactIdentity()
            {
            }

            public override FSharpOption<ArtifactRecord> Invoke(FSharpOption<ArtifactRecord> x)
            {
                return x;
            }

            internal static readonly Projections.OptionalArtifactIdentity Instance = new Projections.OptionalArtifactIdentity();
        }

        /// <summary>
        /// Matches the record whose bux equals the captured id, by ordinal comparison.
        /// </summary>
        [Serializable]
        internal sealed class ArtifactIdMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public string id;

            [DebuggerNonUserCode]
            internal ArtifactIdMatcher(string id)
            {
                this.id = id;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return string.Equals(r.bux, id);
            }
        }

        [Serializable]
        internal sealed class FlaggedSelector : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal FlaggedSelector()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return r.bwu;
            }

            internal static readonly Projections.FlaggedSelector Instance = new Projections.FlaggedSelector();
        }

        /// <summary>
        /// Delegates the test to computeIsFlagged with the captured EquipmentStore.
        /// EquipmentFlagFilter makes the same test.
        /// </summary>
        [Serializable]
        internal sealed class EquipmentFlagMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public EquipmentStore equipment;

            [DebuggerNonUserCode]
            internal EquipmentFlagMatcher(EquipmentStore equipment)
            {
                this.equipment = equipment;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return Projections.computeIsFlagged(equipment, r);
            }
        }

        [Serializable]
        internal sealed class ConfirmedMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal ConfirmedMatcher()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Only Some(true) counts. None and Some(false) both fail.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<bool>>(r.bxh, FSharpOption<bool>.Some(true));
            }

            internal static readonly Projections.ConfirmedMatcher Instance = new Projections.ConfirmedMatcher();
        }

        /// <summary>
        /// Builds one TargetFilterChipDto from a filter value and that filter's frames. The
        /// captured integrations list supplies the matching integration, and referenceId gives a
        /// preferred frame for the best pick.
        /// </summary>
        [Serializable]
        internal sealed class TargetFilterChipBuilder : FSharpFunc<Tuple<FSharpOption<string>, FSharpList<ArtifactRecord>>, TargetFilterChipDto>
        {
            public EquipmentStore equipment;

            /// <summary>
            /// When None, no reference frame is looked up and the best pick falls through to
            /// bestSub.
            /// </summary>
            public FSharpOption<string> referenceId;

            /// <summary>
            /// Searched in list order for the first record whose bvo equals the chip's filter.
            /// </summary>
            public FSharpList<ArtifactRecord> integrations;

            [DebuggerNonUserCode]
            internal TargetFilterChipBuilder(EquipmentStore equipment, FSharpOption<string> referenceId, FSharpList<ArtifactRecord> integrations)
            {
                this.equipment = equipment;
                this.referenceId = referenceId;
                this.integrations = integrations;
            }

            /// <summary>
            /// Sums bvl over the records, counting None as zero, and divides by 3600. Example: bvl
            /// values 1800 and 5400 plus one None give 7200 / 3600 = 2.0.
            /// </summary>
            private static double HoursOf(FSharpList<ArtifactRecord> records)
            {
                double seconds = 0.0;
                foreach (ArtifactRecord x in records)
                {
                    FSharpOption<double> exposureSec = x.bvl;
                    seconds += exposureSec == null ? 0.0 : exposureSec.Value;
                }

                return seconds / 3600.0;
            }

            /// <summary>
            /// Item1 is the filter option shared by every frame in Item2. Item2 may be empty, which
            /// yields zero counts and hours.
            /// </summary>
            public override TargetFilterChipDto Invoke(Tuple<FSharpOption<string>, FSharpList<ArtifactRecord>> tupledArg)
            {
                FSharpOption<string> filter = tupledArg.Item1;
                FSharpList<ArtifactRecord> frames = tupledArg.Item2;
                // Accepted frames are those with bwu false. They feed totalHours, acceptedCount
                // and the tally.
                FSharpList<ArtifactRecord> accepted = ListModule.Filter<ArtifactRecord>(Projections.NonFlaggedSelector.Instance, frames);
                FSharpOption<ArtifactRecord> integration = ListModule.TryFind<ArtifactRecord>(new Projections.ReferenceFilterMatcher(filter), integrations);
                FSharpOption<FSharpList<string>> sourceIds = (integration != null) ? integration.Value.bxg : null;
                FSharpOption<CaptureTally<int, double, int, int>> tally;
                if (sourceIds != null)
                {
                    FSharpList<string> ids = sourceIds.Value;
                    // The set collapses duplicate ids for membership tests. ids.Length below still
                    // counts every entry, including ids that match no frame here.
                    HashSet<string> idSet = new HashSet<string>(ids);
                    FSharpList<ArtifactRecord> used = ListModule.Filter<ArtifactRecord>(new Projections.IdSetIncluder(idSet), frames);
                    // The tally holds four values: the id count, the hours of the frames listed in
                    // bxg, the number of accepted frames not listed, and the number of listed
                    // frames with bwu set.
                    tally = FSharpOption<CaptureTally<int, double, int, int>>.Some(new CaptureTally<int, double, int, int>(
                        ids.Length,
                        HoursOf(used),
                        ListModule.Filter<ArtifactRecord>(new Projections.IdSetExcluder(idSet), accepted).Length,
                        ListModule.Filter<ArtifactRecord>(Projections.FlaggedFilter.Instance, used).Length));
                }
                else
                {
                    // Without bxg ids there is no tally, and the four integration figures on the
                    // DTO come out as null.
                    tally = null;
                }

                // The reference frame is searched only among this filter's frames. A referenceId
                // that belongs to another filter gives None.
                FSharpOption<ArtifactRecord> referenceFrame = (referenceId == null) ? null : ListModule.TryFind<ArtifactRecord>(new Projections.ArtifactIdMatcher(referenceId.Value), frames);
                // Priority for the best frame: the matched integration first, then the reference
                // frame, then bestSub(frames). The first Some wins.
                FSharpOption<ArtifactRecord> best = ListModule.TryPick<FSharpOption<ArtifactRecord>, ArtifactRecord>(Projections.OptionalArtifactIdentity.Instance,
                    FSharpList<FSharpOption<ArtifactRecord>>.Cons(integration,
                    FSharpList<FSharpOption<ArtifactRecord>>.Cons(referenceFrame,
                    FSharpList<FSharpOption<ArtifactRecord>>.Cons(Projections.bestSub(frames), FSharpList<FSharpOption<ArtifactRecord>>.Empty))));
                string label = (filter != null) ? filter.Value : null;
                // Hours count accepted frames only, while frameCount below counts all frames, bwu
                // set or not.
                double totalHours = HoursOf(accepted);
                int frameCount = frames.Length;
                int acceptedCount = accepted.Length;
                int flaggedCount = ListModule.Filter<ArtifactRecord>(Projections.FlaggedSelector.Instance, frames).Length;
                // computeIsFlagged is independent of bwu, so this count can differ from
                // flaggedCount.
                int equipmentFlaggedCount = ListModule.Filter<ArtifactRecord>(new Projections.EquipmentFlagMatcher(equipment), frames).Length;
                // nVal turns each option into the nullable the DTO expects. A missing tally gives
                // null.
                double? integrationHours = Projections.nVal<double>((tally != null) ? FSharpOption<double>.Some(tally.Value.Hours) : null);
                int? integrationFrames = Projections.nVal<int>((tally != null) ? FSharpOption<int>.Some(tally.Value.FrameCount) : null);
                int? newerFrames = Projections.nVal<int>((tally != null) ? FSharpOption<int>.Some(tally.Value.Newer) : null);
                int? sinceRejected = Projections.nVal<int>((tally != null) ? FSharpOption<int>.Some(tally.Value.SinceRejected) : null);
                string integrationId = (integration != null) ? integration.Value.bux : null;
                // True only when an integration matched the filter but carries no bxg list.
                bool isFlaggedIntegration = integration != null && sourceIds == null;
                int? confirmedCount = ListModule.Filter<ArtifactRecord>(Projections.ConfirmedMatcher.Instance, frames).Length;
                string bestId = (best != null) ? best.Value.bux : null;
                // bestFileName and bestPath come from the same buy value. One holds only the file
                // name, the other the full value.
                string bestFileName = (best != null) ? System.IO.Path.GetFileName(best.Value.buy) : null;
                double? bestFwhm = Projections.nVal<double>((best != null) ? best.Value.bxk : null);
                double? bestEccentricity = Projections.nVal<double>((best != null) ? best.Value.bxm : null);
                string bestPath = (best != null) ? best.Value.buy : null;
                // Arguments are positional, so their order must follow the TargetFilterChipDto
                // constructor.
                return new TargetFilterChipDto(label, totalHours, frameCount, acceptedCount, flaggedCount, equipmentFlaggedCount, integrationHours, integrationFrames, newerFrames, sinceRejected, integrationId, isFlaggedIntegration, confirmedCount, bestId, bestFileName, bestFwhm, bestEccentricity, bestPath);
            }
        }

        /// <summary>
        /// Projects each record to its bvo option, which is the filter value when the chip builder
        /// groups frames.
        /// </summary>
        [Serializable]
        internal sealed class ReferenceIdSelector : FSharpFunc<ArtifactRecord, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal ReferenceIdSelector()
            {
            }

            public override FSharpOption<string> Invoke(ArtifactRecord r)
            {
                return r.bvo;
            }

            internal static readonly Projections.ReferenceIdSelector Instance = new Projections.ReferenceIdSelector();
        }

        /// <summary>
        /// Returns its argument unchanged. It is the option counterpart of
        /// OptionalArtifactIdentity.
        /// </summary>
        [Serializable]
        internal sealed class OptionalTextIdentity : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal OptionalTextIdentity()
            {
            }

            public override FSharpOption<string> Invoke(FSharpOption<string> x)
            {
                return x;
            }

            internal static readonly Projections.OptionalTextIdentity Instance = new Projections.OptionalTextIdentity();
        }

        /// <summary>
        /// Gives the date used for ordering a record by time.
        /// </summary>
        [Serializable]
        internal sealed class EffectiveDateSelector : FSharpFunc<ArtifactRecord, DateTime>
        {
            [DebuggerNonUserCode]
            internal EffectiveDateSelector()
            {
            }

            public override DateTime Invoke(ArtifactRecord r)
            {
                FSharpOption<DateTime> capturedAt = r.bvm;
                DateTime addedAt = r.bvb;
                // Prefers bvm and falls back to bvb when bvm is None. Example: bvm None and bvb
                // set gives bvb.
                return capturedAt?.Value ?? addedAt;
            }

            internal static readonly Projections.EffectiveDateSelector Instance = new Projections.EffectiveDateSelector();
        }

        /// <summary>
        /// Same test as FlaggedFilter and FlaggedSelector: keeps records whose bwu is true.
        /// </summary>
        [Serializable]
        internal sealed class FlaggedMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal FlaggedMatcher()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return r.bwu;
            }

            internal static readonly Projections.FlaggedMatcher Instance = new Projections.FlaggedMatcher();
        }

        /// <summary>
        /// Matches by exact ordinal equality of bux with the captured id.
        /// </summary>
        [Serializable]
        internal sealed class ThumbnailIdMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public string thumbnailId;

            [DebuggerNonUserCode]
            internal ThumbnailIdMatcher(string thumbnailId)
            {
                this.thumbnailId = thumbnailId;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return string.Equals(r.bux, thumbnailId);
            }
        }

        [Serializable]
        internal sealed class NonFlaggedMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal NonFlaggedMatcher()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !r.bwu;
            }

            internal static readonly Projections.NonFlaggedMatcher Instance = new Projections.NonFlaggedMatcher();
        }

        [Serializable]
        internal sealed class NonFlaggedChecker : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal NonFlaggedChecker()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return !r.bwu;
            }

            internal static readonly Projections.NonFlaggedChecker Instance = new Projections.NonFlaggedChecker();
        }

        /// <summary>
        /// Holds the EquipmentStore and passes it to computeIsFlagged for each record.
        /// </summary>
        [Serializable]
        internal sealed class EquipmentFlagFilter : FSharpFunc<ArtifactRecord, bool>
        {
            public EquipmentStore equipment;

            [DebuggerNonUserCode]
            internal EquipmentFlagFilter(EquipmentStore equipment)
            {
                this.equipment = equipment;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return Projections.computeIsFlagged(equipment, r);
            }
        }

        /// <summary>
        /// Maps each record to sessionDay. A None result still forms its own key wherever this
        /// selector is used for grouping.
        /// </summary>
        [Serializable]
        internal sealed class SessionDaySelector : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
        {
            [DebuggerNonUserCode]
            internal SessionDaySelector()
            {
            }

            public override FSharpOption<DateTime> Invoke(ArtifactRecord r)
            {
                return Projections.sessionDay(r);
            }

            internal static readonly Projections.SessionDaySelector Instance = new Projections.SessionDaySelector();
        }

        /// <summary>
        /// The key pairs targetNameOf with groupToken. Tuple equality is structural, so records
        /// sharing both strings group together.
        /// </summary>
        [Serializable]
        internal sealed class TargetGroupKeySelector : FSharpFunc<ArtifactRecord, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal TargetGroupKeySelector()
            {
            }

            public override Tuple<string, string> Invoke(ArtifactRecord r)
            {
                return new Tuple<string, string>(Projections.targetNameOf(r), Projections.groupToken(r));
            }

            internal static readonly Projections.TargetGroupKeySelector Instance = new Projections.TargetGroupKeySelector();
        }

        /// <summary>
        /// Wraps isLight as a function value for list filtering.
        /// </summary>
        [Serializable]
        internal sealed class LightArtifactMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            [DebuggerNonUserCode]
            internal LightArtifactMatcher()
            {
            }

            public override bool Invoke(ArtifactRecord r)
            {
                return Projections.isLight(r);
            }

            internal static readonly Projections.LightArtifactMatcher Instance = new Projections.LightArtifactMatcher();
        }

        /// <summary>
        /// Turns one (target name, group token) group into a TargetSummaryDto. The full record list
        /// all is passed along so buildTargetSummary can look beyond the group.
        /// </summary>
        [Serializable]
        internal sealed class TargetSummaryBuilder : FSharpFunc<Tuple<Tuple<string, string>, FSharpList<ArtifactRecord>>, TargetSummaryDto>
        {
            public TargetStore store;

            public EquipmentStore equipment;

            public FSharpList<ArtifactRecord> all;

            [DebuggerNonUserCode]
            internal TargetSummaryBuilder(TargetStore store, EquipmentStore equipment, FSharpList<ArtifactRecord> all)
            {
                this.store = store;
                this.equipment = equipment;
                this.all = all;
            }

            public override TargetSummaryDto Invoke(Tuple<Tuple<string, string>, FSharpList<ArtifactRecord>> tupledArg)
            {
                Tuple<string, string> item = tupledArg.Item1;
                FSharpList<ArtifactRecord> records = tupledArg.Item2;
                string targetName = item.Item1;
                string groupTok = item.Item2;
                // The literal group token "<unassigned>" maps to a None reference id. Any other
                // token becomes the reference id itself.
                FSharpOption<string> referenceId = (string.Equals(groupTok, "<unassigned>") ? null : FSharpOption<string>.Some(groupTok));
                // The store's TryFindSummary result, looked up by reference id and target name,
                // goes to buildTargetSummary together with the group's records.
                return Projections.buildTargetSummary(equipment, all, targetName, groupTok, store.TryFindSummary.Invoke(new TargetKey(referenceId, targetName)), records);
            }
        }

        /// <summary>
        /// Sorts summaries by lastActivityDate, most recent first, using the same reversed-argument
        /// pattern as ArtifactDateDescComparer.
        /// </summary>
        [Serializable]
        internal sealed class TargetSummaryDateComparer : OptimizedClosures.FSharpFunc<TargetSummaryDto, TargetSummaryDto, int>
        {
            [DebuggerNonUserCode]
            internal TargetSummaryDateComparer()
            {
            }

            public override int Invoke(TargetSummaryDto a, TargetSummaryDto b)
            {
                return DateTime.Compare(Projections.lastActivityDate(b), Projections.lastActivityDate(a));
            }

            internal static readonly Projections.TargetSummaryDateComparer Instance = new Projections.TargetSummaryDateComparer();
        }

        [Serializable]
        internal sealed class ArtifactIdSelector2 : FSharpFunc<ArtifactRecord, string>
        {
            [DebuggerNonUserCode]
            internal ArtifactIdSelector2()
            {
            }

            /// <summary>
            /// Projects a record to its bux.
            /// </summary>
            public override string Invoke(ArtifactRecord r)
            {
                return r.bux;
            }

            internal static readonly Projections.ArtifactIdSelector2 Instance = new Projections.ArtifactIdSelector2();
        }

        /// <summary>
        /// Looks up event dates per id through eventDatesFor.
        /// </summary>
        [Serializable]
        internal sealed class RigLogbookEventDatesLookup : FSharpFunc<string, FSharpList<DateTime>>
        {
            public RigLogbookStore rigLogbook;

            public Dictionary<string, FSharpList<DateTime>> eventsMemo;

            [DebuggerNonUserCode]
            internal RigLogbookEventDatesLookup(RigLogbookStore rigLogbook, Dictionary<string, FSharpList<DateTime>> eventsMemo)
            {
                this.rigLogbook = rigLogbook;
                this.eventsMemo = eventsMemo;
            }

            public override FSharpList<DateTime> Invoke(string gid)
            {
                // Every call passes the same rigLogbook and the same memo dictionary instance
                // captured at construction.
                return Projections.eventDatesFor(rigLogbook, eventsMemo, gid);
            }
        }
    }
}
