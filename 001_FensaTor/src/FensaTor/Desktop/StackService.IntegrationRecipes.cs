/*
 * Turns stored and requested integration settings into concrete recipes and quality weights.
 * Quality values come from an ordered list of optional layers: the filter-specific stored entry,
 * then the target-wide entry, then optionally the equipment-group ("rig") settings. resolveQuality
 * merges that list with an optional request body and built-in defaults. The save, record and
 * resolve helpers read and write through the store functions they are given. A recipe is chosen in
 * this order: the last-used recipe for the key, then the first matching preset of the equipment
 * group, then the built-in recipe whose quality block is filled from the layers.
 */
using System;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static FensaTor.PreProcessing.Quality;
using static FensaTor.Desktop.ApiContracts;

namespace FensaTor.Desktop;

public static partial class StackService
{
    public static partial class AlignedIntegration
    {
        internal static FensaTor.PreProcessing.SpatialMatch.SimilarityTransform identityTransform =>
            global::u.ac.Desktop.StackService.SharedTransform;

        /// <summary>
        /// A missing bvk value counts as "UInt16". Only the exact strings "Float32" and "Float64"
        /// select float formats, and any other string falls through to UInt16.
        /// </summary>
        public static SampleFormat l4FormatOf(ArtifactRecord r) =>
            (r.bvk?.Value ?? "UInt16") switch
            {
                "Float32" => SampleFormat.Float32,
                "Float64" => SampleFormat.Float64,
                _ => SampleFormat.UInt16,   // UInt16, Int16, anything unknown
            };

        /// <summary>
        /// Counts one block of 262144 elements plus one ChunkSize×ChunkSize tile for each source
        /// and one extra. Multiplying by 8 and then by 5/4 gives exactly ten times that count,
        /// because 40 divides evenly by 4. For example, numSources = 3 gives (262144 +
        /// 4·ChunkSize²)·10.
        /// </summary>
        public static long perTileEstimateBytes(int numSources) =>
            (262144 + (numSources + 1) * ChunkSize * ChunkSize) * 8L * 5L / 4L;

        /// <summary>
        /// Builds the stats from the record's bxc and bxe fields, in that order.
        /// </summary>
        public static FensaTor.PreProcessing.Integration.NormalizationStats normalizationStats(ArtifactRecord r) =>
            new(r.bxc, r.bxe);

        /// <summary>
        /// Resolves six metric weights, the minimum weight (fallback 0.2), the iteration count
        /// (fallback 5) and two flags. Each value can come from the request body, from the layers
        /// or from a default. The tuple order is weights, minWeight, iterations, cv, bc, and
        /// callers unpack it by position.
        /// </summary>
        public static Tuple<MetricWeights, double, int, bool, bool> resolveQuality(
            IntegrationQualityBody reqQuality,
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers)
        {
            // A null body is allowed, as resolveQualityConfig and shippedRecipe pass one. This
            // flag lets the helpers skip reading fields from it.
            bool qualityIsBlank = ReferenceEquals(reqQuality, null);
            MetricWeights weights = new(
                ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodyNullableSelector.Instance),
                    SettingsOptionalSelector.Instance, defaultMetricWeights.Fwhm),
                ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodyAltNullableSelector.Instance),
                    SettingsAltOptionalSelector.Instance, defaultMetricWeights.Hfr),
                ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodyThirdSelector.Instance),
                    SettingsThirdOptionalSelector.Instance, defaultMetricWeights.Eccentricity),
                ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodyFourthSelector.Instance),
                    SettingsFourthOptionalSelector.Instance, defaultMetricWeights.StarCount),
                ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodyFifthSelector.Instance),
                    SettingsFifthOptionalSelector.Instance, defaultMetricWeights.Snr),
                ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodySixthSelector.Instance),
                    SettingsSixthOptionalSelector.Instance, defaultMetricWeights.Background));
            double minWeight = ResolveQualityWithDefault(layers, ReadRequestedQuality(reqQuality, qualityIsBlank, QualityBodySeventhSelector.Instance),
                SettingsSeventhOptionalSelector.Instance, 0.2);
            // With no body there is no requested count, so the layers decide.
            int? iters = qualityIsBlank ? null : reqQuality.ItersMaybe;
            // TryPick returns the first layer whose selector yields a value, so list order sets
            // precedence. If no layer has a value, the count is 5.
            int maxIters = iters ?? (
                ListModule.TryPick<FSharpOption<StoredIntegrationQualitySettings>, int>(SettingsIntegerSelector.Instance, layers) is { } picked ? picked.Value : 5);
            bool cv = ResolveRequestedFlag(reqQuality, layers, qualityIsBlank, QualityBodyNullableBoolSelector.Instance, SettingsOptionalBoolSelector.Instance);
            bool bc = ResolveRequestedFlag(reqQuality, layers, qualityIsBlank, QualityBodyAltBoolSelector.Instance, SettingsAltBoolSelector.Instance);
            // Clamps the count so that a requested or stored 0 or a negative value becomes 1
            // iteration.
            return new Tuple<MetricWeights, double, int, bool, bool>(weights, minWeight, Math.Max(1, maxIters), cv, bc);
        }

        /// <summary>
        /// Wraps every numeric field as Some, so a stored record always supplies all weights,
        /// minWeight and Iters. The two flags pass through as options and can stay empty.
        /// </summary>
        internal static StoredIntegrationQualitySettings qualityRecordToStored(IntegrationQualityConfigRecord r) =>
            new(
                FSharpOption<double>.Some(r.Fwhm),
                FSharpOption<double>.Some(r.Hfr),
                FSharpOption<double>.Some(r.Eccentricity),
                FSharpOption<double>.Some(r.StarCount),
                FSharpOption<double>.Some(r.Snr),
                FSharpOption<double>.Some(r.Background),
                FSharpOption<double>.Some(r.MinWeight),
                FSharpOption<int>.Some(r.Iters),
                r.ContributionValidation,
                r.BestContiguous);

        /// <summary>
        /// Always returns exactly two entries: the filter-specific layer first, then the
        /// target-wide layer. An entry with no stored record is None rather than being dropped, so
        /// positions stay fixed. A null or whitespace group id or filter becomes None in the key.
        /// </summary>
        public static FSharpList<FSharpOption<StoredIntegrationQualitySettings>> storedQualityLayers(
            IntegrationQualityConfigStore store,
            string? equipmentGroupId,
            string objectName,
            string? filter)
        {
            IntegrationQualityConfigKey fl = new(
                string.IsNullOrWhiteSpace(equipmentGroupId) ? null : FSharpOption<string>.Some(equipmentGroupId),
                objectName,
                string.IsNullOrWhiteSpace(filter) ? null : FSharpOption<string>.Some(filter),
                false);
            IntegrationQualityConfigKey ol = new(
                string.IsNullOrWhiteSpace(equipmentGroupId) ? null : FSharpOption<string>.Some(equipmentGroupId),
                objectName,
                null,
                true);
            // A store miss gives None; a hit is converted so that all its numeric values are set.
            FSharpOption<StoredIntegrationQualitySettings> flS = store.TryGet.Invoke(fl) switch
            {
                null => null,
                var x => FSharpOption<StoredIntegrationQualitySettings>.Some(qualityRecordToStored(x.Value))
            };
            FSharpOption<StoredIntegrationQualitySettings> olS = store.TryGet.Invoke(ol) switch
            {
                null => null,
                var x => FSharpOption<StoredIntegrationQualitySettings>.Some(qualityRecordToStored(x.Value))
            };
            return FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(flS,
                FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(olS,
                    FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Empty));
        }

        /// <summary>
        /// Shows what settings apply for a target and filter, and where they come from. The rig
        /// settings are appended as a third layer after the filter and target entries. The filter
        /// option is used in the key as given, without the blank check done in storedQualityLayers.
        /// </summary>
        public static IntegrationQualityConfigDto resolveQualityConfig(
            IntegrationQualityConfigStore store,
            FSharpOption<string> equipmentGroupId,
            string objectName,
            FSharpOption<string> filter,
            FSharpOption<StoredIntegrationQualitySettings> egQuality)
        {
            FSharpOption<IntegrationQualityConfigRecord> fmc = store.TryGet.Invoke(new IntegrationQualityConfigKey(equipmentGroupId, objectName, filter, false));
            FSharpOption<IntegrationQualityConfigRecord> otc = store.TryGet.Invoke(new IntegrationQualityConfigKey(equipmentGroupId, objectName, null, true));
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers = FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(fmc is { } fcr
                                ? FSharpOption<StoredIntegrationQualitySettings>.Some(qualityRecordToStored(fcr.Value))
                                : null,
                FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(otc is { } ocr
                        ? FSharpOption<StoredIntegrationQualitySettings>.Some(qualityRecordToStored(ocr.Value))
                        : null,
                    FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(egQuality,
                        FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Empty)));
            // A null body means only the layers and defaults shape the result.
            var (w, ms, mi, cv, bc) = resolveQuality(null, layers);
            IntegrationQualitySettingsDto settings = new(
                Fwhm: w.Fwhm, Hfr: w.Hfr, Eccentricity: w.Eccentricity, StarCount: w.StarCount,
                Snr: w.Snr, Background: w.Background, MinWeight: ms, Iters: mi,
                ContributionValidation: cv, BestContiguous: bc);
            // A rig entry counts only if at least one of its fields is set. An entry whose fields
            // are all empty still reports "default".
            bool hasEgSettings = egQuality != null
                && (ListModule.Exists(OptionalDoubleHasValue.Instance,
                    FSharpList<FSharpOption<double>>.Cons(egQuality.Value.Fwhm,
                        FSharpList<FSharpOption<double>>.Cons(egQuality.Value.Hfr,
                            FSharpList<FSharpOption<double>>.Cons(egQuality.Value.Eccentricity,
                                FSharpList<FSharpOption<double>>.Cons(egQuality.Value.StarCount,
                                    FSharpList<FSharpOption<double>>.Cons(egQuality.Value.Snr,
                                        FSharpList<FSharpOption<double>>.Cons(egQuality.Value.Background,
                                            FSharpList<FSharpOption<double>>.Cons(egQuality.Value.MinWeight,
                                                FSharpList<FSharpOption<double>>.Empty))))))))
                || egQuality.Value.Iters != null
                || egQuality.Value.ContributionValidation != null
                || egQuality.Value.BestContiguous != null);
            // Reports the most specific stored layer that exists, even if a less specific one
            // holds more values. For example, with no filter entry, a target entry and rig
            // settings present, the source is "target".
            string source = fmc != null
                ? "filter"
                : otc != null
                    ? "target"
                    : hasEgSettings
                        ? "rig"
                        : "default";
            // The last two arguments tell the caller separately whether the filter and target
            // entries exist.
            return new IntegrationQualityConfigDto(
                equipmentGroupId?.Value,
                objectName,
                filter?.Value,
                settings,
                source,
                fmc != null,
                otc != null);
        }

        /// <summary>
        /// Writes a complete quality record for one scope. Only "filter" and "target" are accepted;
        /// any other scope returns false and writes nothing.
        /// </summary>
        public static bool saveQualityConfig(
            IntegrationQualityConfigStore store,
            FSharpOption<string> equipmentGroupId,
            string objectName,
            FSharpOption<string> filter,
            string scope,
            IntegrationQualitySettingsDto settings)
        {
            FSharpOption<IntegrationQualityConfigKey> keyOpt = scope switch
            {
                "filter" => FSharpOption<IntegrationQualityConfigKey>.Some(new IntegrationQualityConfigKey(equipmentGroupId, objectName, filter, false)),
                "target" => FSharpOption<IntegrationQualityConfigKey>.Some(new IntegrationQualityConfigKey(equipmentGroupId, objectName, null, true)),
                _ => null,
            };
            // An unknown scope leaves keyOpt as None.
            if (keyOpt is not { } hopt)
                return false;
            IntegrationQualityConfigKey pid = hopt.Value;
            // FilterName and IsTargetWide are fixed as null and false whatever the scope, so only
            // the key tells the two scopes apart here. Each missing numeric setting is filled with
            // its default before saving. The flags stay optional, so an unset flag is stored as
            // None.
            IntegrationQualityConfigRecord record = new(
                Id: "",
                InstallationId: null,
                TargetName: objectName,
                FilterName: null,
                IsTargetWide: false,
                Fwhm: settings.Fwhm ?? defaultMetricWeights.Fwhm,
                Hfr: settings.Hfr ?? defaultMetricWeights.Hfr,
                Eccentricity: settings.Eccentricity ?? defaultMetricWeights.Eccentricity,
                StarCount: settings.StarCount ?? defaultMetricWeights.StarCount,
                Snr: settings.Snr ?? defaultMetricWeights.Snr,
                Background: settings.Background ?? defaultMetricWeights.Background,
                MinWeight: settings.MinWeight ?? 0.2,
                Iters: settings.Iters ?? 5,
                ContributionValidation: settings.ContributionValidation is { } cvBool ? FSharpOption<bool>.Some(cvBool) : null,
                BestContiguous: settings.BestContiguous is { } bcBool ? FSharpOption<bool>.Some(bcBool) : null,
                UpdatedAt: DateTime.UtcNow);
            // The returned record is not used; success is reported by the true below.
            IntegrationQualityConfigRecord ignored =
                FSharpFunc<IntegrationQualityConfigKey, IntegrationQualityConfigRecord>.InvokeFast(store.Upsert, pid, record);
            return true;
        }

        /// <summary>
        /// Copies the recipe's non-quality fields and replaces every quality field with the
        /// resolved values. Any quality values already in the recipe are never read. The result
        /// always holds concrete weights, minWeight and an iteration count of at least 1.
        /// </summary>
        internal static IntegrationRecipeDto resolvedQualityBlock(
            IntegrationQualityBody reqQuality,
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers,
            IntegrationRecipeDto recipe)
        {
            var (weights, minWeight, iters, cv, bc) = resolveQuality(reqQuality, layers);
            return new IntegrationRecipeDto(
                recipe.GridStrategy, recipe.RejectionMethod, recipe.RejectionMethodParams,
                recipe.PixelrejectMin, weights.Fwhm, weights.Hfr, weights.Eccentricity,
                weights.StarCount, weights.Snr, weights.Background, minWeight, iters,
                cv, bc, recipe.Denoise, recipe.PixelRepair, recipe.Interpolation);
        }

        /// <summary>
        /// The built-in recipe: additive grid with scaling, sigma clipping with parameters (3.0,
        /// 3.0, 5), and bilinear interpolation. Because the body is null, its quality block comes
        /// only from the layers and defaults.
        /// </summary>
        internal static IntegrationRecipeDto shippedRecipe(
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers) =>
            resolvedQualityBlock(null, layers, new IntegrationRecipeDto(
                GridStrategy: "AdditiveWithScaling", RejectionMethod: "SigmaClipping",
                RejectionMethodParams: new RecipeRejectionParams(3.0, 3.0, 5),
                PixelrejectMin: null, Fwhm: null, Hfr: null, Eccentricity: null,
                StarCount: null, Snr: null, Background: null, MinWeight: null, ItersMaybe: null,
                ContributionValidation: null, BestContiguous: null,
                Denoise: null, PixelRepair: null, Interpolation: "bilinear"));

        /// <summary>
        /// Builds a recipe from a local request. Quality values come from the request's Quality
        /// body merged with the layers, and the rejection-parameter string is parsed into a record.
        /// </summary>
        public static IntegrationRecipeDto recipeOfRequest(
            LocalIntegrateRequest request,
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers) =>
            resolvedQualityBlock(request.Quality, layers, new IntegrationRecipeDto(
                GridStrategy: request.GridStrategy,
                RejectionMethod: request.RejectionMethod,
                RejectionMethodParams: parseRejectionParams(request.RejectionParams),
                PixelrejectMin: request.PixelrejectMinMaybe,
                Fwhm: null, Hfr: null, Eccentricity: null, StarCount: null, Snr: null,
                Background: null, MinWeight: null, ItersMaybe: null,
                ContributionValidation: null, BestContiguous: null,
                Denoise: request.Denoise, PixelRepair: request.PixelRepair,
                Interpolation: request.InterpolationMaybe));

        /// <summary>
        /// Builds a request from a recipe. The rejection parameters are serialized to JSON with
        /// jsonOptions, and null parameters stay null. Pixelset and DisableAlignedStacking are left
        /// unset.
        /// </summary>
        public static LocalIntegrateRequest requestOfRecipe(
            string? equipmentGroupId,
            string objectName,
            string? filter,
            IntegrationRecipeDto recipe) =>
            new(EquipmentGroupId: equipmentGroupId,
                ObjectName: objectName,
                FilterName: filter,
                PixelsetMaybe: null,
                GridStrategy: recipe.GridStrategy,
                RejectionMethod: recipe.RejectionMethod,
                RejectionParams: recipe.RejectionMethodParams is null
                    ? null
                    : System.Text.Json.JsonSerializer.Serialize(recipe.RejectionMethodParams, jsonOptions),
                InterpolationMaybe: recipe.Interpolation,
                PixelrejectMinMaybe: recipe.PixelrejectMin,
                Quality: new IntegrationQualityBody(
                    recipe.Fwhm, recipe.Hfr, recipe.Eccentricity, recipe.StarCount,
                    recipe.Snr, recipe.Background, recipe.MinWeight, recipe.ItersMaybe,
                    recipe.ContributionValidation, recipe.BestContiguous),
                DisableAlignedStacking: null,
                Denoise: recipe.Denoise,
                PixelRepair: recipe.PixelRepair);

        /// <summary>
        /// Null, empty and whitespace-only ids or filters all become None, so they map to the same
        /// last-used key.
        /// </summary>
        internal static LastUsedIntegrationRecipeKey lastUsedKey(
            string? equipmentGroupId, string objectName, string? filter) =>
            new(string.IsNullOrWhiteSpace(equipmentGroupId) ? null : FSharpOption<string>.Some(equipmentGroupId),
                objectName,
                string.IsNullOrWhiteSpace(filter) ? null : FSharpOption<string>.Some(filter));

        /// <summary>
        /// Saves the fully resolved recipe, not the raw request. Later changes to the stored
        /// quality layers therefore do not change what was recorded. The returned record is
        /// discarded.
        /// </summary>
        public static void recordLastUsed(
            LastUsedIntegrationRecipeStore store,
            LocalIntegrateRequest request,
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers)
        {
            LastUsedIntegrationRecipeRecord ignored = FSharpFunc<LastUsedIntegrationRecipeKey, LastUsedIntegrationRecipeRecord>.InvokeFast(
                store.Upsert,
                lastUsedKey(request.EquipmentGroupId, request.ObjectName, request.FilterName),
                new LastUsedIntegrationRecipeRecord(
                    Id: "", InstallationId: null, TargetName: request.ObjectName, MachineId: null,
                    Recipe: recipeOfRequest(request, layers), UpdatedAt: DateTime.UtcNow));
        }

        /// <summary>
        /// Picks a recipe in a fixed order of precedence. First comes a last-used recipe for the
        /// exact key, then the first preset of the equipment group that passes
        /// PresetEnabledPredicate, then the built-in recipe. The response also carries a source
        /// string and, for presets only, the preset id.
        /// </summary>
        public static IntegrationRecipeResolveResponse resolveIntegrationRecipe(
            LastUsedIntegrationRecipeStore lastUsed,
            IntegrationPresetStore presets,
            IntegrationQualityConfigStore qualityStore,
            FSharpOption<string> equipmentGroupId,
            string objectName,
            FSharpOption<string> filter,
            FSharpOption<StoredIntegrationQualitySettings> egQuality)
        {
            LastUsedIntegrationRecipeKey lastUsedKey = new(equipmentGroupId, objectName, filter);
            FSharpOption<LastUsedIntegrationRecipeRecord> hit = lastUsed.TryGet.Invoke(lastUsedKey);
            if (hit is { } lastUsedRecord)
            {
                LastUsedIntegrationRecipeRecord r = lastUsedRecord.Value;
                return new IntegrationRecipeResolveResponse(r.Recipe, "lastUsed", null);
            }
            // Presets are checked only when an equipment group is given. TryFind takes the first
            // match in the order the store lists them.
            FSharpOption<IntegrationPresetRecord> presetHit = equipmentGroupId != null
                ? ListModule.TryFind(PresetEnabledPredicate.Instance, presets.ListByEquipmentGroup.Invoke(equipmentGroupId.Value))
                : null;
            if (presetHit is { } presetRecord)
            {
                IntegrationPresetRecord r = presetRecord.Value;
                return new IntegrationRecipeResolveResponse(r.Recipe, "preset", r.Id);
            }
            // Append keeps the filter and target layers ahead of the rig settings, giving the
            // order filter, target, rig.
            FSharpList<FSharpOption<StoredIntegrationQualitySettings>> layers =
                ListModule.Append(
                    storedQualityLayers(qualityStore, equipmentGroupId?.Value, objectName, filter?.Value),
                    FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Cons(egQuality,
                        FSharpList<FSharpOption<StoredIntegrationQualitySettings>>.Empty));
            return new IntegrationRecipeResolveResponse(shippedRecipe(layers), "shipped", null);
        }
    }

}
