/*
 * Fills in missing minimum and maximum pixel-scale star settings on stored equipment groups from
 * the shipped defaults, at most once per prefs store. seed reads every prefs pair and uses
 * SeededKeyMatch to look for the seeded key; only when no pair has that key does it hand off to
 * seedGroups. seedGroups walks the group list, rebuilds the star settings of each group lacking
 * either bound, writes the group back through the curried upsert, and finally stores the flag
 * through prefs.set. The equipment and prefs stores are the only state involved, and the flag is
 * written only after the walk completes.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static FensaTor.PreProcessing.Grouping;
using FensaTor.Desktop;

namespace FensaTor.Desktop {

/// <summary>
/// One-shot seeder for star-quality defaults. Equipment groups whose
/// StarSettings lack a minimum or maximum pixel scale get the shipped
/// defaults filled into the missing fields; fields already set are kept,
/// and groups with both fields set are skipped.
///
/// Gated by a prefs flag so the seed happens at most once per install.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class StarQualityDefaults {

    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const string SeededKey = "star-quality-defaults-seeded";

    /// <summary>
    /// Seeds the shipped pixel-scale defaults into every equipment group
    /// that is missing one of them. Idempotent via the
    /// <see cref="SeededKey"/> prefs flag. Returns the number of groups
    /// patched (0 on re-run or when nothing needs filling).
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static int seed(EquipmentStore equipment, PrefsStore prefs) {
        // All pairs are fetched because the check needs only to find the key anywhere in the list.
        FSharpList<Tuple<string, string>> allPrefs = prefs.getAll.Invoke(null);
        bool alreadySeeded = ListModule.Exists<Tuple<string, string>>(StarQualityDefaults.SeededKeyMatch.Instance, allPrefs);
        // Any pair whose key matches counts as seeded, whatever its value, so a second call
        // returns 0 without listing groups.
        if (alreadySeeded == false) {
            return seedGroups(equipment, prefs, null);
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// The unit argument is unused; it only lets this be called as a function of no real input.
    /// </summary>
    internal static int seedGroups(EquipmentStore equipment, PrefsStore prefs, Unit unitVar) {
        int patched = 0;
        FSharpList<StoredEquipmentGroup> groups = equipment.ListGroups.Invoke(null);
        FSharpList<StoredEquipmentGroup> rest = groups.TailOrNull;
        // An F# list's empty node has a null tail, so the loop runs once per element, with groups
        // pointing at the current cell and rest at its successor.
        while (rest != null) {
            StoredEquipmentGroup g = groups.HeadOrDefault;
            StoredStarSettings s = g.Defaults;
            // Groups with both bounds already present are skipped and not counted.
            if ((s.MinPixelScalePxPerArcsec != null && s.MaxPixelScalePxPerArcsec != null) != true) {
                FSharpOption<double> hfrProgression = s.HfrLateNightImprovementFraction;
                FSharpOption<double> fwhmMin = s.FwhmMinimumPx;
                FSharpOption<double> fwhmMax = s.FwhmMaximumPx;
                FSharpOption<double> eccMax = s.BackgroundEccentricityMax;
                FSharpOption<double> massBelowMax = s.MassBelowFocusFractionMax;
                FSharpOption<double> massAboveMax = s.MassAboveFocusFractionMax;
                FSharpOption<double> truncationMax = s.ColumnTruncationFractionMax;
                FSharpOption<double> sharpnessMin = s.SharpnessMin;
                FSharpOption<double> roundnessMin = s.RoundnessMin;
                FSharpOption<int> minimumStarCount = s.MinimumStarCount;
                FSharpOption<double> flatFieldHotPixelSd = s.FlatFieldHotPixelSigmaThreshold;
                // Despite the name, this receives the pixel-scale minimum, not a slope value.
                FSharpOption<double> radialSlopeMin;
                FSharpOption<double> ownMinPixelScalePxPerArcsec = s.MinPixelScalePxPerArcsec;
                FSharpOption<double> shipped_MinPixelScalePxPerArcsec = StoredStarSettingsModule.shipped.MinPixelScalePxPerArcsec;
                // A set field wins over the shipped one: a group with Min = Some 0.8 and Max =
                // None keeps 0.8 and takes only the shipped maximum.
                if (ownMinPixelScalePxPerArcsec != null) {
                    radialSlopeMin = ownMinPixelScalePxPerArcsec;
                }
                else {
                    // If the shipped value is itself None, the field stays None, yet the group is
                    // still written back.
                    radialSlopeMin = shipped_MinPixelScalePxPerArcsec;
                }
                FSharpOption<double> ownMaxPixelScalePxPerArcsec = s.MaxPixelScalePxPerArcsec;
                FSharpOption<double> shipped_MaxPixelScalePxPerArcsec = StoredStarSettingsModule.shipped.MaxPixelScalePxPerArcsec;
                FSharpOption<double> radialSlopeMax;
                if (ownMaxPixelScalePxPerArcsec != null) {
                    radialSlopeMax = ownMaxPixelScalePxPerArcsec;
                }
                else {
                    radialSlopeMax = shipped_MaxPixelScalePxPerArcsec;
                }
                // Arguments are positional, so their order must match the constructor; every field
                // other than the two bounds is copied unchanged.
                StoredStarSettings starSettings = new StoredStarSettings(hfrProgression, fwhmMin, fwhmMax, eccMax, massBelowMax, massAboveMax, truncationMax, sharpnessMin, roundnessMin, minimumStarCount, flatFieldHotPixelSd, radialSlopeMin, radialSlopeMax);
                string id = g.Id;
                string name = g.Name;
                FSharpOption<string> description = g.Description;
                FSharpList<GroupRule> ruleOverrides = g.RuleOverrides;
                FSharpOption<string> nativeRotationSource = g.NativeRotationSource;
                FSharpOption<string> nativeRotationNoApplyProcessingIds = g.NativeRotationNoApplyProcessingIds;
                FSharpOption<string> nativeRotationOptInProcessingIds = g.NativeRotationOptInProcessingIds;
                FSharpOption<string> notes = g.Notes;
                StoredAlignmentSettings _align = g.AlignmentSettings;
                FSharpOption<double> astrometryImageScaleOverride = g.AstrometryImageScaleOverride;
                StoredIntegrationQualitySettings integrationQualitySettings = g.IntegrationQualitySettings;
                StoredStretchSettings stretchDefaults = g.StretchDefaults;
                StoredIntegrationQualitySettings qi = integrationQualitySettings;
                FSharpOption<double> _astrometryImageScaleOverride = astrometryImageScaleOverride;
                StoredStarSettings starSettings2 = starSettings;
                FSharpOption<string> nativeRotationNoApplyProcessingIds2 = nativeRotationNoApplyProcessingIds;
                FSharpOption<string> nativeRotationOptInProcessingIds2 = nativeRotationOptInProcessingIds;
                FSharpOption<string> nativeRotationSource2 = nativeRotationSource;
                // upsert takes its fields one at a time in this exact order; every group field
                // except the star settings is passed through as read.
                if (equipment.upsert
                        .Invoke(id)
                        .Invoke(name)
                        .Invoke(description)
                        .Invoke(ruleOverrides)
                        .Invoke(nativeRotationSource2)
                        .Invoke(nativeRotationNoApplyProcessingIds2)
                        .Invoke(nativeRotationOptInProcessingIds2)
                        .Invoke(notes)
                        .Invoke(starSettings2)
                        .Invoke(_align)
                        .Invoke(_astrometryImageScaleOverride)
                        .Invoke(qi)
                        .Invoke(stretchDefaults) != null) {
                    // Only a Some result (non-null) counts, so the return value is the number of
                    // upserts that reported a result.
                    patched = patched + 1;
                }
            }
            groups = rest;
            FSharpList<StoredEquipmentGroup> next = groups.TailOrNull;
            rest = next;
        }
        // The flag is set even when nothing was patched; if upsert throws earlier, this line is
        // not reached and the next call retries.
        Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<Microsoft.FSharp.Core.Unit>(prefs.set, StarQualityDefaults.SeededKey, "1");
        return patched;
    }

    [Serializable]
    internal sealed class SeededKeyMatch : FSharpFunc<Tuple<string, string>, bool> {
        [DebuggerNonUserCode]
        internal SeededKeyMatch() { }

        public override bool Invoke(Tuple<string, string> tupledArg) {
            string key = tupledArg.Item1;
            string value = tupledArg.Item2;
            // Only the key is compared, with ordinal equality; the value is read but ignored.
            return string.Equals(key, StarQualityDefaults.SeededKey);
        }

        /// <summary>
        /// The matcher holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly StarQualityDefaults.SeededKeyMatch Instance = new StarQualityDefaults.SeededKeyMatch();
    }
}
}
