/*
 * Defines the persisted shape of an equipment group and the store record that exposes its
 * operations. The four settings records hold only F# options, where a null reference reads as
 * None, so an unset value is stored as null. StoredEquipmentGroup nests those records beside its
 * own options, a rule list and two UTC timestamps. Changes are made by building a new group
 * through the full positional constructor, so that constructor's parameter order is a contract
 * with the builders in EquipmentStoreModule. EquipmentStore packs the store's operations as
 * curried F# functions, each taking its arguments one at a time.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static FensaTor.PreProcessing.Grouping;

namespace FensaTor.Desktop;

// The equipment-group records as EquipmentStoreModule stores them. [CLIMutable] records: the
// parameterless constructor and the setters are there for LiteDB, the code builds them whole.

/// Star-quality limits of a group; None = not set (the pipeline's own default applies).
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StoredStarSettings {
    /// <summary>
    /// All thirteen limits are options, and a null reference is F#'s None, so an unset limit is
    /// stored and read back as null.
    /// </summary>
    public FSharpOption<double> HfrLateNightImprovementFraction { get; set; }
    public FSharpOption<double> FwhmMinimumPx { get; set; }
    public FSharpOption<double> FwhmMaximumPx { get; set; }
    public FSharpOption<double> BackgroundEccentricityMax { get; set; }
    public FSharpOption<double> MassBelowFocusFractionMax { get; set; }
    public FSharpOption<double> MassAboveFocusFractionMax { get; set; }
    public FSharpOption<double> ColumnTruncationFractionMax { get; set; }
    public FSharpOption<double> SharpnessMin { get; set; }
    public FSharpOption<double> RoundnessMin { get; set; }
    /// <summary>
    /// This is the one integer-valued limit; every other limit here is a double.
    /// </summary>
    public FSharpOption<int> MinimumStarCount { get; set; }
    public FSharpOption<double> FlatFieldHotPixelSigmaThreshold { get; set; }
    public FSharpOption<double> MinPixelScalePxPerArcsec { get; set; }
    public FSharpOption<double> MaxPixelScalePxPerArcsec { get; set; }

    /// <summary>
    /// The arguments follow the order of the properties above, and callers build the record
    /// positionally, so reordering the parameters would silently move values between limits of the
    /// same type.
    /// </summary>
    public StoredStarSettings(FSharpOption<double> hfrLateNightImprovementFraction, FSharpOption<double> fwhmMinimumPx, FSharpOption<double> fwhmMaximumPx, FSharpOption<double> backgroundEccentricityMax, FSharpOption<double> massBelowFocusFractionMax, FSharpOption<double> massAboveFocusFractionMax, FSharpOption<double> columnTruncationFractionMax, FSharpOption<double> sharpnessMin, FSharpOption<double> roundnessMin, FSharpOption<int> minimumStarCount, FSharpOption<double> flatFieldHotPixelSigmaThreshold, FSharpOption<double> minPixelScalePxPerArcsec, FSharpOption<double> maxPixelScalePxPerArcsec) {
        HfrLateNightImprovementFraction = hfrLateNightImprovementFraction; FwhmMinimumPx = fwhmMinimumPx; FwhmMaximumPx = fwhmMaximumPx;
        BackgroundEccentricityMax = backgroundEccentricityMax; MassBelowFocusFractionMax = massBelowFocusFractionMax; MassAboveFocusFractionMax = massAboveFocusFractionMax;
        ColumnTruncationFractionMax = columnTruncationFractionMax; SharpnessMin = sharpnessMin; RoundnessMin = roundnessMin; MinimumStarCount = minimumStarCount;
        FlatFieldHotPixelSigmaThreshold = flatFieldHotPixelSigmaThreshold; MinPixelScalePxPerArcsec = minPixelScalePxPerArcsec; MaxPixelScalePxPerArcsec = maxPixelScalePxPerArcsec;
    }

    /// <summary>
    /// Leaves every limit null, that is None, which is also how the settings read when a stored
    /// document lacks a field.
    /// </summary>
    public StoredStarSettings() { }
}

[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StoredAlignmentSettings {
    /// <summary>
    /// There are three options, two doubles and one int; a null reference means None.
    /// </summary>
    public FSharpOption<double> DetectionSigma { get; set; }
    public FSharpOption<int> MaxStars { get; set; }
    public FSharpOption<double> MatchTolerance { get; set; }

    /// <summary>
    /// The record is built positionally; the two double parameters would swap silently if they were
    /// reordered.
    /// </summary>
    public StoredAlignmentSettings(FSharpOption<double> detectionSigma, FSharpOption<int> maxStars, FSharpOption<double> matchTolerance) {
        DetectionSigma = detectionSigma; MaxStars = maxStars; MatchTolerance = matchTolerance;
    }

    /// <summary>
    /// Every alignment setting starts as None.
    /// </summary>
    public StoredAlignmentSettings() { }
}

/// A group's own integration-quality weights: the "rig" layer under the stored per-target config.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StoredIntegrationQualitySettings {
    /// <summary>
    /// The weights are double options, while Iters is an int option and the last two are bool
    /// options, so for those two None is distinct from false.
    /// </summary>
    public FSharpOption<double> Fwhm { get; set; }
    public FSharpOption<double> Hfr { get; set; }
    public FSharpOption<double> Eccentricity { get; set; }
    public FSharpOption<double> StarCount { get; set; }
    public FSharpOption<double> Snr { get; set; }
    public FSharpOption<double> Background { get; set; }
    public FSharpOption<double> MinWeight { get; set; }
    public FSharpOption<int> Iters { get; set; }
    public FSharpOption<bool> ContributionValidation { get; set; }
    public FSharpOption<bool> BestContiguous { get; set; }

    /// <summary>
    /// The eight double options come first, then the int and the two bools; reordering among the
    /// doubles still compiles but moves values between weights.
    /// </summary>
    public StoredIntegrationQualitySettings(FSharpOption<double> fwhm, FSharpOption<double> hfr, FSharpOption<double> eccentricity, FSharpOption<double> starCount, FSharpOption<double> snr, FSharpOption<double> background, FSharpOption<double> minWeight, FSharpOption<int> iters, FSharpOption<bool> contributionValidation, FSharpOption<bool> bestContiguous) {
        Fwhm = fwhm; Hfr = hfr; Eccentricity = eccentricity; StarCount = starCount; Snr = snr; Background = background;
        MinWeight = minWeight; Iters = iters; ContributionValidation = contributionValidation; BestContiguous = bestContiguous;
    }

    public StoredIntegrationQualitySettings() { }
}

[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StoredStretchSettings {
    /// <summary>
    /// Each stretch value is a double option, and None leaves it unset.
    /// </summary>
    public FSharpOption<double> ShadowsClip { get; set; }
    public FSharpOption<double> Midtones { get; set; }
    public FSharpOption<double> HighlightsClip { get; set; }

    /// <summary>
    /// The arguments are positional, in shadows, midtones, highlights order.
    /// </summary>
    public StoredStretchSettings(FSharpOption<double> shadowsClip, FSharpOption<double> midtones, FSharpOption<double> highlightsClip) {
        ShadowsClip = shadowsClip; Midtones = midtones; HighlightsClip = highlightsClip;
    }

    public StoredStretchSettings() { }
}

/// One equipment group (rig). Id is the LiteDB _id; cgv is the group's priority (lower first,
/// Grouping.EquipmentGroup's Priority); kBias/kDark are the per-subtype match-field overrides.
[CLIMutable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StoredEquipmentGroup {
    /// <summary>
    /// A user-created group gets a new ObjectId string here, while an auto group made for a camera
    /// uses the camera profile id, so both kinds of id share one key space.
    /// </summary>
    public string Id { get; set; }
    public string Name { get; set; }
    public FSharpOption<string> Description { get; set; }
    /// <summary>
    /// Holds the priority passed to NewGroup, 0 for user groups and 1 for auto groups; Edited and
    /// Touched copy it unchanged.
    /// </summary>
    public int cgv { get; set; }
    /// <summary>
    /// An auto group starts with an empty rule list, and a user group gets the rules it was created
    /// with.
    /// </summary>
    public FSharpList<GroupRule> RuleOverrides { get; set; }
    /// <summary>
    /// The four optional texts given at creation fill this property and the next three in order, as
    /// NewGroup's t1 to t4.
    /// </summary>
    public FSharpOption<string> NativeRotationSource { get; set; }
    public FSharpOption<string> NativeRotationNoApplyProcessingIds { get; set; }
    public FSharpOption<string> NativeRotationOptInProcessingIds { get; set; }
    public FSharpOption<string> Notes { get; set; }
    /// <summary>
    /// A new group gets the module's empty settings here and in the three other settings records,
    /// and Edited is the step that replaces them.
    /// </summary>
    public StoredStarSettings Defaults { get; set; }
    public StoredAlignmentSettings AlignmentSettings { get; set; }
    /// <summary>
    /// This is None on creation and is set by an edit.
    /// </summary>
    public FSharpOption<double> AstrometryImageScaleOverride { get; set; }
    public StoredIntegrationQualitySettings IntegrationQualitySettings { get; set; }
    public StoredStretchSettings StretchDefaults { get; set; }
    /// <summary>
    /// These are None on creation and copied unchanged by both Edited and Touched.
    /// </summary>
    public FSharpOption<string> kBias { get; set; }
    public FSharpOption<string> kDark { get; set; }
    /// <summary>
    /// The property name differs from the constructor parameter plateScale; Touched replaces it,
    /// while Edited keeps the stored value.
    /// </summary>
    public FSharpOption<double> plate_scale { get; set; }
    /// <summary>
    /// Both flags are None on creation; each flag has its own setter, which keeps the other flag
    /// and the plate scale.
    /// </summary>
    public FSharpOption<bool> WarnOnMissingDark { get; set; }
    public FSharpOption<bool> WarnOnMissingFlat { get; set; }
    /// <summary>
    /// Both timestamps take DateTime.UtcNow at creation; createdAt is copied on each rebuild by
    /// Edited and Touched, while updatedAt is restamped.
    /// </summary>
    public DateTime createdAt { get; set; }
    public DateTime updatedAt { get; set; }

    /// <summary>
    /// This constructor takes twenty-one positional parameters and is called by NewGroup, Touched
    /// and Edited, so a new field has to be added at the same position in each of those calls.
    /// </summary>
    public StoredEquipmentGroup(string id, string name, FSharpOption<string> description, int cgv, FSharpList<GroupRule> ruleOverrides, FSharpOption<string> nativeRotationSource, FSharpOption<string> nativeRotationNoApplyProcessingIds, FSharpOption<string> nativeRotationOptInProcessingIds, FSharpOption<string> notes, StoredStarSettings defaults, StoredAlignmentSettings alignmentSettings, FSharpOption<double> astrometryImageScaleOverride, StoredIntegrationQualitySettings integrationQualitySettings, StoredStretchSettings stretchDefaults, FSharpOption<string> kBias, FSharpOption<string> kDark, FSharpOption<double> plateScale, FSharpOption<bool> warnOnMissingDark, FSharpOption<bool> warnOnMissingFlat, DateTime createdAtUtc, DateTime updatedAtUtc) {
        Id = id; Name = name; Description = description; this.cgv = cgv; RuleOverrides = ruleOverrides;
        NativeRotationSource = nativeRotationSource; NativeRotationNoApplyProcessingIds = nativeRotationNoApplyProcessingIds; NativeRotationOptInProcessingIds = nativeRotationOptInProcessingIds; Notes = notes;
        Defaults = defaults; AlignmentSettings = alignmentSettings; AstrometryImageScaleOverride = astrometryImageScaleOverride; IntegrationQualitySettings = integrationQualitySettings; StretchDefaults = stretchDefaults;
        this.kBias = kBias; this.kDark = kDark; plate_scale = plateScale; WarnOnMissingDark = warnOnMissingDark; WarnOnMissingFlat = warnOnMissingFlat;
        createdAt = createdAtUtc; updatedAt = updatedAtUtc;
    }

    /// <summary>
    /// Leaves every reference property null and both timestamps at DateTime's default value.
    /// </summary>
    public StoredEquipmentGroup() { }
}

/// The equipment store: a record of closures over one backend (in memory or LiteDB), in the
/// order EquipmentStoreModule builds it.
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class EquipmentStore {
    /// <summary>
    /// The in-memory store returns the groups sorted by a shared sort key, and the database store
    /// returns them through SortedGroups.
    /// </summary>
    public FSharpFunc<Unit, FSharpList<StoredEquipmentGroup>> ListGroups { get; }
    /// <summary>
    /// Returns null, that is None, when no group has the id.
    /// </summary>
    public FSharpFunc<string, FSharpOption<StoredEquipmentGroup>> TryFindGroup { get; }
    /// Creates a group: name, description, rules, then the four optional texts.
    public FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpList<GroupRule>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, StoredEquipmentGroup>>>>>>> upsertSub { get; }
    /// (camera profile id, camera name): the auto group of that camera, created on first use.
    public FSharpFunc<string, FSharpFunc<string, StoredEquipmentGroup>> EnsureAutoGroup { get; }
    /// Updates an existing group's editable fields (13 curried arguments); None for an unknown id.
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpList<GroupRule>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<StoredStarSettings, FSharpFunc<StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>>>>>>>>>> upsert { get; }
    /// <summary>
    /// The in-memory store checks a dictionary key, and the database store queries _id.
    /// </summary>
    public FSharpFunc<string, bool> GroupExists { get; }
    /// <summary>
    /// Ids that match no group are skipped without error.
    /// </summary>
    public FSharpFunc<FSharpList<string>, Unit> DeleteGroups { get; }
    /// (name, id): true when a group other than id already carries that name.
    public FSharpFunc<string, FSharpFunc<string, bool>> NameTaken { get; }
    /// <summary>
    /// Takes three curried strings and returns the group as updated, or None.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpOption<StoredEquipmentGroup>>>> SetMatchFields { get; }
    public FSharpFunc<string, FSharpFunc<string, FSharpOption<StoredEquipmentGroup>>> ClearMatchFields { get; }
    /// <summary>
    /// The implementations replace only the plate scale and restamp updatedAt, returning None for
    /// an unknown id.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<FSharpOption<double>, FSharpOption<StoredEquipmentGroup>>> SetPlateScale { get; }
    /// <summary>
    /// Replaces only the missing-dark flag, keeping the flat flag and the plate scale.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>> SetWarnOnMissingDark { get; }
    /// <summary>
    /// This is the missing-flat counterpart, which keeps the dark flag and the plate scale.
    /// </summary>
    public FSharpFunc<string, FSharpFunc<FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>> SetWarnOnMissingFlat { get; }

    /// <summary>
    /// All thirteen functions are positional and several share a type, such as the two warning
    /// setters, so swapped arguments would still compile.
    /// </summary>
    public EquipmentStore(FSharpFunc<Unit, FSharpList<StoredEquipmentGroup>> listGroups, FSharpFunc<string, FSharpOption<StoredEquipmentGroup>> tryFindGroup, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpList<GroupRule>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, StoredEquipmentGroup>>>>>>> upsertSub, FSharpFunc<string, FSharpFunc<string, StoredEquipmentGroup>> ensureAutoGroup, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpList<GroupRule>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<StoredStarSettings, FSharpFunc<StoredAlignmentSettings, FSharpFunc<FSharpOption<double>, FSharpFunc<StoredIntegrationQualitySettings, FSharpFunc<StoredStretchSettings, FSharpOption<StoredEquipmentGroup>>>>>>>>>>>>>> upsert, FSharpFunc<string, bool> groupExists, FSharpFunc<FSharpList<string>, Unit> deleteGroups, FSharpFunc<string, FSharpFunc<string, bool>> nameTaken, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpOption<StoredEquipmentGroup>>>> setMatchFields, FSharpFunc<string, FSharpFunc<string, FSharpOption<StoredEquipmentGroup>>> clearMatchFields, FSharpFunc<string, FSharpFunc<FSharpOption<double>, FSharpOption<StoredEquipmentGroup>>> setPlateScale, FSharpFunc<string, FSharpFunc<FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>> setWarnOnMissingDark, FSharpFunc<string, FSharpFunc<FSharpOption<bool>, FSharpOption<StoredEquipmentGroup>>> setWarnOnMissingFlat) {
        ListGroups = listGroups; TryFindGroup = tryFindGroup; this.upsertSub = upsertSub; EnsureAutoGroup = ensureAutoGroup; this.upsert = upsert;
        GroupExists = groupExists; DeleteGroups = deleteGroups; NameTaken = nameTaken; SetMatchFields = setMatchFields; ClearMatchFields = clearMatchFields;
        SetPlateScale = setPlateScale; SetWarnOnMissingDark = setWarnOnMissingDark; SetWarnOnMissingFlat = setWarnOnMissingFlat;
    }
}
