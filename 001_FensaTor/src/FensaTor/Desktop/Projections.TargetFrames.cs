/*
 * Function objects here turn artifact records, rules, equipment groups and directory entries into
 * DTOs, order artifacts by quality score and pick out light frames of one target and group. Each
 * object stores what it needs from its constructor once and uses it again on every Invoke call, so
 * a single instance can be applied over a whole list. Resolve-mode text parsing and the default
 * calibration list filter also live here.
 */
using System;
using System.Numerics;
using static FensaTor.Desktop.ApiContracts;
using static FensaTor.PreProcessing.Alignment;
using static FensaTor.PreProcessing.Classification;
using static FensaTor.PreProcessing.Grouping;
using static FensaTor.PreProcessing.Quality;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class Projections
    {
        internal sealed partial class CalibrationArtifactItemMapper : FSharpFunc<ArtifactRecord, CalibrationArtifactItemDto>
        {
            /// <summary>
            /// Stores the equipment store, the coarse prior lookup, the optional reference id and
            /// the per-artifact alignment maps without checking them, so later Invoke calls use
            /// these exact lookups.
            /// </summary>
            internal CalibrationArtifactItemMapper(
                EquipmentStore equipment,
                FSharpFunc<string, FensaTor.PreProcessing.Alignment.TransformPrior> coarsePriorOf,
                FSharpOption<string> referenceId,
                FSharpMap<string, AlignmentRecord> byArtifact,
                FSharpMap<string, CoarseAlignmentRecord> coarseByArtifact
            )
            {
                this.equipment = equipment;
                this.coarsePriorOf = coarsePriorOf;
                this.referenceId = referenceId;
                this.byArtifact = byArtifact;
                this.coarseByArtifact = coarseByArtifact;
            }

            public override CalibrationArtifactItemDto Invoke(ArtifactRecord r)
            {
                // Steps run from the inside out: flag the record, build the item, apply the
                // alignment overlay, then the coarse overlay, which therefore runs last on the
                // item the alignment overlay returned.
                return Projections.overlayCoarse(
                    this.coarsePriorOf,
                    this.coarseByArtifact,
                    this.referenceId,
                    Projections.overlayAlignment(
                        this.byArtifact,
                        this.referenceId,
                        Projections.toCalibrationItem(
                            Projections.computeIsFlagged(this.equipment, r),
                            r
                        )
                    )
                );
            }
        }

        [Serializable]
        internal sealed class QualityOrderComparer : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<ArtifactRecord, ArtifactRecord, int>
        {
            internal QualityOrderComparer() { }

            /// <summary>
            /// Sorts by quality score from high to low, so the best artifact comes first.
            /// </summary>
            public override int Invoke(ArtifactRecord a, ArtifactRecord b)
            {
                var scoreB = Projections.qualityScore(b);
                var scoreA = Projections.qualityScore(a);
                // Swapping the operands reverses the order; for a = 0.9 and b = 0.5, scoreB <
                // scoreA gives -1 and a goes first. If only scoreA is NaN, every comparison is
                // false and !IsNaN(scoreB) gives 1, so NaN scores sort last; two NaNs give 0.
                var x = scoreB < scoreA ? -1 : (scoreB > scoreA ? 1 : (scoreB == scoreA ? 0 : (!double.IsNaN(scoreA) ? -1 : (!double.IsNaN(scoreB) ? 1 : 0))));
                return x;
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every sort.
            /// </summary>
            internal static readonly QualityOrderComparer Instance = new QualityOrderComparer();
        }

        [Serializable]
        internal sealed class GroupTokenMatcher : FSharpFunc<ArtifactRecord, bool>
        {
            public TargetKey key;

            public string groupTok;

            internal GroupTokenMatcher(TargetKey key, string groupTok)
            {
                this.key = key;
                this.groupTok = groupTok;
            }

            public override bool Invoke(ArtifactRecord r)
            {
                // Every test must pass: the record is a light frame, its target name equals
                // key.cuz and its group token equals groupTok (ordinal matches, where two nulls
                // count as equal), and r.bwu is false.
                return Projections.isLight(r) && string.Equals(Projections.targetNameOf(r), this.key.cuz) &&
                       string.Equals(Projections.groupToken(r), this.groupTok) && !r.bwu;
            }
        }

        [Serializable]
        internal sealed class CalibrationItemProjector : FSharpFunc<ArtifactRecord, CalibrationArtifactItemDto>
        {
            public EquipmentStore equipment;

            internal CalibrationItemProjector(EquipmentStore equipment)
            {
                this.equipment = equipment;
            }

            /// <summary>
            /// Same item as CalibrationArtifactItemMapper builds, but with no alignment or coarse
            /// overlay.
            /// </summary>
            public override CalibrationArtifactItemDto Invoke(ArtifactRecord r)
            {
                return Projections.toCalibrationItem(
                    Projections.computeIsFlagged(this.equipment, r),
                    r
                );
            }
        }

        [Serializable]
        internal sealed class PathCoverageProjector : FSharpFunc<Tuple<string, FSharpOption<string>>, PathCoverageDto>
        {
            public FSharpList<RootStatus> roots;

            public StackOutputSettings globals;

            internal PathCoverageProjector(FSharpList<RootStatus> roots, StackOutputSettings globals)
            {
                this.roots = roots;
                this.globals = globals;
            }

            /// <summary>
            /// Each element pairs a directory with an optional set key, and the pair picks the
            /// output template.
            /// </summary>
            public override PathCoverageDto Invoke(Tuple<string, FSharpOption<string>> tupledArg)
            {
                var dir = tupledArg.Item1;
                var setKey = tupledArg.Item2;
                // The effective template for this directory and set key is resolved against the
                // captured roots, then turned into the coverage DTO.
                return Projections.toCoverageDto(
                    OutputCoverage.resolve(
                        this.roots,
                        dir,
                        Projections.effectiveTemplate(this.globals, dir, setKey)
                    )
                );
            }
        }

        [Serializable]
        internal sealed class GroupRuleMapper : FSharpFunc<GroupRule, GroupRuleDto>
        {
            internal GroupRuleMapper() { }

            public override GroupRuleDto Invoke(GroupRule r)
            {
                return Projections.toRuleDto(r);
            }

            /// <summary>
            /// Holds no state, so one shared instance is enough.
            /// </summary>
            internal static readonly GroupRuleMapper Instance = new GroupRuleMapper();
        }

        [Serializable]
        internal sealed partial class EquipmentGroupMapper : FSharpFunc<StoredEquipmentGroup, EquipmentGroupDto>
        {
            public FSharpList<RootStatus> roots;

            public StackOutputSettings globals;

            internal EquipmentGroupMapper(FSharpList<RootStatus> roots, StackOutputSettings globals) { this.roots = roots; this.globals = globals; }
        }

        [RequireQualifiedAccess]
        [CompilationMapping(SourceConstructFlags.Module)]
        public static class ResolveModeModule
        {
            public static ResolveMode ofString(string s)
            {
                // A null string is read as empty, so it falls through to ResolveFill.
                var text = s == null ? "" : s;
                // Matching ignores case and surrounding space, so " Reset " gives ResolveReset;
                // any other text, empty text included, gives ResolveFill.
                return string.Equals(text.Trim().ToLowerInvariant(), "reset") ? ResolveMode.ResolveReset :
                       (string.Equals(text.Trim().ToLowerInvariant(), "autodetect") ? ResolveMode.ResolveAutodetect : ResolveMode.ResolveFill);
            }
        }

        [CompilationMapping(SourceConstructFlags.Module)]
        public static class CalibrationListFilterModule
        {
            /// <summary>
            /// A property getter, so it reads DefaultCalibrationFilter again on each access.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Value)]
            public static CalibrationListFilter empty => global::Alignment.Helpers.DtoComparers2.DefaultCalibrationFilter;
        }
    }
}
