/*
 * Checks the program's LiteDB-backed stores and its settings routes. Each store test writes
 * through one store, then closes or disposes it or drops the handle, and reads back through a
 * second store opened on the same file. SettingsRouteTests calls route handlers directly with a
 * DefaultHttpContext and parses the JSON they write. Its last case starts the whole program over a
 * pre-seeded app-data directory. F# functions are applied through Invoke or InvokeFast, and null
 * stands for an F# None wherever an FSharpOption is expected.
 */
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using FensaTor.Desktop;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using static FensaTor.PreProcessing.Grouping;

namespace FensaTor.Tests;

// The stores keep what they are given across a reopen of their LiteDB file.
public class StoreTests
{
    /// <summary>
    /// Each call makes its own temporary directory, so no two tests share a database file.
    /// </summary>
    static string NewFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
    static FSharpOption<string> Some(string s) => FSharpOption<string>.Some(s);

    [Fact]
    public void Prefs_keep_the_last_value_set_for_each_key()
    {
        var path = NewFile("prefs.litedb");
        var prefs = PrefsStoreModule.createAt(path);
        // InvokeFast applies the curried two-argument set in one call.
        FSharpFunc<string, string>.InvokeFast(prefs.set, "a", "1");
        FSharpFunc<string, string>.InvokeFast(prefs.set, "b", "2");
        FSharpFunc<string, string>.InvokeFast(prefs.set, "a", "3");

        // A second store on the same path reads the file back. Sorting by key keeps the comparison
        // independent of the store's order; "a" keeps only its last value, "3".
        var all = PrefsStoreModule.createAt(path).getAll.Invoke(null).OrderBy(p => p.Item1).ToList();
        Assert.Equal(new[] { Tuple.Create("a", "3"), Tuple.Create("b", "2") }, all);
    }

    [Fact]
    public void Targets_keep_reference_and_pin_and_a_look_moves_only_LastChecked()
    {
        var path = NewFile("targets.litedb");
        var store = TargetStoreModule.createAt(path);
        var key = new TargetKey(Some("rig1"), "M31");
        FSharpFunc<TargetKey, FSharpOption<string>>.InvokeFast(store.SetReference, key, Some("light-7"));
        var pinned = FSharpFunc<TargetKey, FSharpOption<string>>.InvokeFast(store.SetPinned, key, Some("yes"));
        // A freshly pinned record has no LastChecked yet.
        Assert.Null(pinned.LastChecked);
        // After cvl, the reopened record has LastChecked set, while LastModified still matches the
        // pin.
        store.cvl.Invoke(key);
        // A key without a group is a separate record: rig1's reference stays "light-7", and two
        // records exist.
        FSharpFunc<TargetKey, FSharpOption<string>>.InvokeFast(store.SetReference, new TargetKey(null, "M31"), Some("other"));
        store.Close.Invoke(null);

        store = TargetStoreModule.createAt(path);
        var r = store.TryFindSummary.Invoke(key).Value;
        // The id joins the group and object with '#'.
        Assert.Equal(("rig1#M31", "light-7", "yes"), (r.Id, r.Reference, r.Pinned));
        Assert.NotNull(r.LastChecked);
        // The 1 ms tolerance absorbs the loss of sub-millisecond precision when LiteDB stores the
        // value.
        Assert.Equal(pinned.LastModified, r.LastModified, TimeSpan.FromMilliseconds(1)); // LiteDB keeps milliseconds
        Assert.Equal("other", store.TryFindSummary.Invoke(new TargetKey(null, "M31")).Value.Reference);
        Assert.Equal(2, store.ListAll.Invoke(null).Length);

        // After deletion, TryFindSummary gives None (null).
        store.Delete.Invoke(key);
        Assert.Null(store.TryFindSummary.Invoke(key));
        store.Close.Invoke(null);
    }

    [Fact]
    public void Frame_calibration_keeps_each_slot_binding()
    {
        var path = NewFile("frame-calibration.litedb");
        var store = FrameCalibrationStoreModule.createAt(path);
        // Each update is an F# function that sets one slot of a FrameCalibration.
        var masterBias = FuncConvert.FromFunc((FrameCalibration fc) => FrameCalibrationModule.withSlot(SlotKind.Bias, SlotBinding.NewSlotMaster("bias-1"), fc));
        var noDark = FuncConvert.FromFunc((FrameCalibration fc) => FrameCalibrationModule.withSlot(SlotKind.Dark, SlotBinding.SlotNone, fc));
        FSharpFunc<string, FSharpFunc<FrameCalibration, FrameCalibration>>.InvokeFast(store.Update, "light-1", masterBias);
        // The second update applies to the stored result of the first, so the bias binding
        // survives.
        FSharpFunc<string, FSharpFunc<FrameCalibration, FrameCalibration>>.InvokeFast(store.Update, "light-1", noDark);
        store.Dispose.Invoke(null);

        store = FrameCalibrationStoreModule.createAt(path);
        var fc = store.TryGet.Invoke("light-1").Value;
        // Slots come back as the wire words "master", "none", and "unset" for one never set.
        Assert.Equal("master", SlotBindingModule.wire(fc.Bias));
        Assert.Equal("bias-1", SlotBindingModule.masterId(fc.Bias).Value);
        Assert.Equal("none", SlotBindingModule.wire(fc.Dark));
        Assert.Equal("unset", SlotBindingModule.wire(fc.Flat));
        Assert.NotNull(fc.UpdatedAt);
        // GetMany returns only the ids that have a record.
        var many = store.GetMany.Invoke(ListModule.OfArray(new[] { "light-1", "light-2" }));
        Assert.Equal(new[] { "light-1" }, many.Keys);
        store.Dispose.Invoke(null);
    }

    [Fact]
    public void Quality_config_keeps_the_filter_and_the_target_wide_record_apart()
    {
        var path = NewFile("integration-quality-config.litedb");
        var store = IntegrationQualityConfigStoreModule.createAt(path);
        // Two keys for the same group and object: one for the Ha filter, and one target-wide with
        // no filter.
        var filterKey = new IntegrationQualityConfigKey(Some("rig1"), "M31", Some("Ha"), false);
        var targetKey = new IntegrationQualityConfigKey(Some("rig1"), "M31", null, true);
        // Only the fwhm differs between the records. The id, group and filter left empty here come
        // back from the key, as the assertions below show.
        IntegrationQualityConfigRecord Weights(double fwhm) =>
            new IntegrationQualityConfigRecord("", null, "M31", null, false, fwhm, 1, 1, 1, 1, 1, 0.2, 5, FSharpOption<bool>.Some(true), null, DateTime.MinValue);
        FSharpFunc<IntegrationQualityConfigKey, IntegrationQualityConfigRecord>.InvokeFast(store.Upsert, filterKey, Weights(2.0));
        FSharpFunc<IntegrationQualityConfigKey, IntegrationQualityConfigRecord>.InvokeFast(store.Upsert, targetKey, Weights(3.0));
        store.Dispose.Invoke(null);

        store = IntegrationQualityConfigStoreModule.createAt(path);
        var f = store.TryGet.Invoke(filterKey).Value;
        Assert.Equal(("Ha", false, 2.0, true), (f.FilterName, f.IsTargetWide, f.Fwhm, f.ContributionValidation.Value));
        Assert.Null(f.BestContiguous);
        var t = store.TryGet.Invoke(targetKey).Value;
        Assert.Equal((null, true, 3.0), (t.FilterName, t.IsTargetWide, t.Fwhm));
        // Without the group no record matches, so the group is part of the identity.
        Assert.Null(store.TryGet.Invoke(new IntegrationQualityConfigKey(null, "M31", Some("Ha"), false)));
        // Delete returns true when a record was removed.
        Assert.True(store.Delete.Invoke(filterKey));
        Assert.Null(store.TryGet.Invoke(filterKey));
        store.Dispose.Invoke(null);
    }

    /// <summary>
    /// Builds a recipe in which only the rejection method varies, with rejection parameters 2.5,
    /// 3.0 and 4. The route tests use it too.
    /// </summary>
    internal static ApiContracts.IntegrationRecipeDto Recipe(string rejection) =>
        new ApiContracts.IntegrationRecipeDto("AdditiveWithScaling", rejection, new ApiContracts.RecipeRejectionParams(2.5, 3.0, 4), null,
            1.0, null, null, null, null, null, 0.2, 5, true, null, null, null, "bilinear");

    [Fact]
    public void Recipes_are_kept_as_last_used_per_target_and_as_presets_per_group()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var lastUsed = LastUsedIntegrationRecipeStoreModule.createAt(Path.Combine(dir, "last-used-integration-recipe.litedb"));
        var key = new LastUsedIntegrationRecipeKey(Some("rig1"), "M31", Some("Ha"));
        FSharpFunc<LastUsedIntegrationRecipeKey, LastUsedIntegrationRecipeRecord>.InvokeFast(lastUsed.Upsert, key,
            new LastUsedIntegrationRecipeRecord("", null, "M31", null, Recipe("SigmaClipping"), DateTime.MinValue));
        lastUsed.Dispose.Invoke(null);
        var presets = IntegrationPresetStoreModule.createAt(Path.Combine(dir, "integration-presets.litedb"));
        // Presets are saved with a null id, and Save returns the record with its assigned Id, used
        // below as kept.Id.
        presets.Save.Invoke(new IntegrationPresetRecord(null, "rig1", "b-winsorized", true, Recipe("WinsorizedSigmaClipping"), default));
        var kept = presets.Save.Invoke(new IntegrationPresetRecord(null, "rig1", "a-linear", false, Recipe("LinearFit"), default));
        presets.Save.Invoke(new IntegrationPresetRecord(null, "rig2", "other", true, Recipe("None"), default));
        presets.Dispose.Invoke(null);

        lastUsed = LastUsedIntegrationRecipeStoreModule.createAt(Path.Combine(dir, "last-used-integration-recipe.litedb"));
        var r = lastUsed.TryGet.Invoke(key).Value;
        // The id joins group, object and filter with '#'. The key's group and filter come back in
        // InstallationId and MachineId.
        Assert.Equal(("rig1#M31#Ha", "rig1", "Ha"), (r.Id, r.InstallationId, r.MachineId));
        Assert.Equal(("SigmaClipping", 3.0, 5, true), (r.Recipe.RejectionMethod, r.Recipe.RejectionMethodParams.High, r.Recipe.ItersMaybe, r.Recipe.ContributionValidation));
        Assert.Null(r.Recipe.Hfr);
        // The same group and object without a filter is another key, so nothing is found.
        Assert.Null(lastUsed.TryGet.Invoke(new LastUsedIntegrationRecipeKey(Some("rig1"), "M31", null)));
        presets = IntegrationPresetStoreModule.createAt(Path.Combine(dir, "integration-presets.litedb"));
        // rig1 lists only its two presets, ordered by cxa, although "b-winsorized" was saved
        // first.
        Assert.Equal(new[] { "a-linear", "b-winsorized" }, presets.ListByEquipmentGroup.Invoke("rig1").Select(p => p.cxa));
        Assert.Equal("LinearFit", presets.TryGet.Invoke(kept.Id).Value.Recipe.RejectionMethod);
        Assert.True(presets.Delete.Invoke(kept.Id));
        // After the delete rig1 holds one preset; rig2's is untouched.
        Assert.Single(presets.ListByEquipmentGroup.Invoke("rig1"));
        lastUsed.Dispose.Invoke(null);
        presets.Dispose.Invoke(null);
    }

    [Fact]
    public void Flat_verdicts_are_kept_per_group_night_and_filter()
    {
        var path = NewFile("flat-verdicts.litedb");
        var store = FlatVerdictStoreModule.createAt(path);
        // One verdict for rig1, one night and Ha, carrying signature values 12, 12, a timestamp
        // and "1".
        store.Save.Invoke(new FlatNightVerdictRecord(null, "rig1", "2026-01-02", "Ha", null, "clean", new[] { "f1" }, "", false, 12, 12, "2026-01-02T21:00:00", "1", default));
        store.Dispose.Invoke(null);

        store = FlatVerdictStoreModule.createAt(path);
        var rows = store.ListForGroup.Invoke("rig1");
        var row = Assert.Single(rows);
        // The id joins group, night, filter and the last signature value with '#'.
        Assert.Equal(("rig1#2026-01-02#Ha#1", "clean", 12), (row.Id, row.dau, row.daz));
        // signatureCurrent holds when a signature built from the same four values is compared with
        // the stored row.
        Assert.True(FlatVerdictStoreModule.signatureCurrent(new FlatVerdictSignature(12, 12, "2026-01-02T21:00:00", "1"), row));
        Assert.True(FSharpFunc<string, string>.InvokeFast(store.Exists, "rig1", "2026-01-02", Some("Ha")));
        // Exists with no filter is false for a record saved with Ha.
        Assert.False(FSharpFunc<string, string>.InvokeFast(store.Exists, "rig1", "2026-01-02", null));
        Assert.Empty(store.ListForGroup.Invoke("rig2"));
        store.Dispose.Invoke(null);
    }

    [Fact]
    public void Alignments_coarse_alignments_and_the_rig_logbook_are_kept_per_reference_and_group()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // The first stores are dropped without closing; later stores on the same files still find
        // their records.
        AlignmentStoreModule.createAt(Path.Combine(dir, "alignments.litedb")).Save.Invoke(new AlignmentRecord { ReferenceId = "ref", cxl = "f1", cxm = 1.0, cxq = 12.5, cya = "fit", cxy = true, sequence = 3 });
        CoarseAlignmentStoreModule.createAt(Path.Combine(dir, "coarse-alignments.litedb")).Save.Invoke(new CoarseAlignmentRecord { ReferenceId = "ref", czq = "f1" });
        // Logbook rows go straight into the store's collection through LiteDB, out of date order,
        // and include one row for another group.
        using (var raw = new LiteDB.LiteDatabase(Path.Combine(dir, "rig-logbook.litedb")))
            raw.GetCollection<RigLogbookRecord>(RigLogbookStoreModule.CollectionName).Insert(new[] {
                new RigLogbookRecord { Id = "e2", EquipmentGroupId = "rig1", Title = "Camera rotated", OccurredUtc = new DateTime(2026, 3, 2, 0, 0, 0, DateTimeKind.Utc) },
                new RigLogbookRecord { Id = "e1", EquipmentGroupId = "rig1", Title = "Filter wheel", OccurredUtc = new DateTime(2026, 1, 5, 0, 0, 0, DateTimeKind.Utc) },
                new RigLogbookRecord { Id = "e3", EquipmentGroupId = "rig2", Title = "Other rig", OccurredUtc = new DateTime(2026, 2, 1, 0, 0, 0, DateTimeKind.Utc) } });

        var alignments = AlignmentStoreModule.createAt(Path.Combine(dir, "alignments.litedb"));
        var a = FSharpFunc<string, string>.InvokeFast(alignments.cyn, "ref", "f1").Value;
        Assert.Equal((12.5, "fit", true, 3), (a.cxq, a.cya, a.cxy, a.sequence));
        Assert.Null(FSharpFunc<string, string>.InvokeFast(alignments.cyn, "other", "f1"));
        var coarse = CoarseAlignmentStoreModule.createAt(Path.Combine(dir, "coarse-alignments.litedb"));
        Assert.Equal("f1", Assert.Single(coarse.ListByReference.Invoke("ref")).czq);
        var logbook = RigLogbookStoreModule.createAt(Path.Combine(dir, "rig-logbook.litedb"));
        // cuu returns only rig1's two event dates, in ascending order.
        Assert.Equal(new[] { new DateTime(2026, 1, 5), new DateTime(2026, 3, 2) }, logbook.cuu.Invoke("rig1").Select(d => d.Date));
        // A flat from 2026-01-01 and lights from 2026-02-01 straddle the filter-wheel event.
        Assert.True(CalibrationEpoch.crosses(logbook.cuu.Invoke("rig1"), new DateTime(2026, 1, 1), new DateTime(2026, 2, 1)));
        Assert.False(CalibrationEpoch.crosses(logbook.cuu.Invoke("rig1"), new DateTime(2026, 1, 6), new DateTime(2026, 2, 1)));
    }

    [Fact]
    public void Alignment_config_resolves_filter_then_target_then_defaults()
    {
        var path = NewFile("alignment-config.litedb");
        var store = AlignmentConfigStoreModule.createAt(path);
        var target = new AlignmentConfigKey(Some("rig1"), "M31", null);
        var ha = new AlignmentConfigKey(Some("rig1"), "M31", Some("Ha"));
        // The target-level record sets MaxStars to 300 and a tolerance of 3.0; the Ha record sets
        // only a tolerance of 1.5.
        FSharpFunc<AlignmentConfigKey, AlignmentConfigRecord>.InvokeFast(store.Upsert, target, new AlignmentConfigRecord { MaxStars = FSharpOption<int>.Some(300), MatchTolerance = FSharpOption<double>.Some(3.0) });
        FSharpFunc<AlignmentConfigKey, AlignmentConfigRecord>.InvokeFast(store.Upsert, ha, new AlignmentConfigRecord { MatchTolerance = FSharpOption<double>.Some(1.5) });

        store = AlignmentConfigStoreModule.createAt(path);
        var forHa = AlignmentEval.resolveConfig(store, ha);
        // Resolution works field by field: Ha takes its own tolerance of 1.5, MaxStars 300 from
        // the target record, and detection sigma 5.0 from the defaults, because neither record
        // sets it.
        Assert.Equal(("filter", 5.0, 300, 1.5), (forHa.Source, forHa.DetectionSigma, forHa.MaxStars, forHa.MatchTolerance));
        // OIII has no record of its own, so it resolves to the target record.
        var forOiii = AlignmentEval.resolveConfig(store, new AlignmentConfigKey(Some("rig1"), "M31", Some("OIII")));
        Assert.Equal(("target", 300, 3.0), (forOiii.Source, forOiii.MaxStars, forOiii.MatchTolerance));
        // Without the group neither record matches, so every field is a default.
        Assert.Equal("default", AlignmentEval.resolveConfig(store, new AlignmentConfigKey(null, "M31", Some("Ha"))).Source);
    }

    /// <summary>
    /// The database is returned so the test can dispose it, which closes the file before reopening.
    /// Shared mode opens the file per operation.
    /// </summary>
    static EquipmentStore Open(string path, out LiteDatabase db)
    {
        db = new LiteDatabase($"Filename={path};Connection=shared");
        return EquipmentStoreModule.create(db);
    }

    [Fact]
    public void Equipment_groups_keep_their_edits_and_the_star_quality_seed_runs_once()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var path = Path.Combine(dir, "catalog.litedb");
        var store = Open(path, out var db);
        var rules = ListModule.OfArray(new[] { new GroupRule("gain", "100", Some("200")) });
        // The curried upsertSub is applied one argument at a time; each null is a None.
        var created = store.upsertSub.Invoke("Refractor").Invoke(Some("80mm")).Invoke(rules).Invoke(null).Invoke(null).Invoke(null).Invoke(null);
        var auto = FSharpFunc<string, string>.InvokeFast(store.EnsureAutoGroup, "cam-1", "ASI2600");
        // The same camera with a differently cased model gets the same group.
        Assert.Equal(auto.Id, FSharpFunc<string, string>.InvokeFast(store.EnsureAutoGroup, "cam-1", "asi2600").Id);
        // The star settings set only a minimum star count of 40 and a minimum pixel scale of 0.5.
        var star = new StoredStarSettings(null, null, null, null, null, null, null, null, null, FSharpOption<int>.Some(40), null, FSharpOption<double>.Some(0.5), null);
        var edited = store.upsert.Invoke(created.Id).Invoke("Refractor 80").Invoke(created.Description).Invoke(rules).Invoke(null).Invoke(null).Invoke(null).Invoke(Some("note"))
            .Invoke(star).Invoke(created.AlignmentSettings).Invoke(FSharpOption<double>.Some(1.2)).Invoke(created.IntegrationQualitySettings).Invoke(created.StretchDefaults);
        Assert.NotNull(edited);
        FSharpFunc<string, string>.InvokeFast(store.SetMatchFields, created.Id, "dark", "gain,exposure");
        FSharpFunc<string, FSharpOption<bool>>.InvokeFast(store.SetWarnOnMissingFlat, created.Id, FSharpOption<bool>.Some(true));
        // An unknown group id gives None.
        Assert.Null(FSharpFunc<string, FSharpOption<double>>.InvokeFast(store.SetPlateScale, "nope", null));
        db.Dispose();

        store = Open(path, out db);
        var prefs = PrefsStoreModule.createAt(Path.Combine(dir, "prefs.litedb"));
        // The first seed reports 2 and a second run on the same prefs reports 0.
        Assert.Equal(2, StarQualityDefaults.seed(store, prefs));
        Assert.Equal(0, StarQualityDefaults.seed(store, prefs));
        var groups = store.ListGroups.Invoke(null);
        Assert.Equal(new[] { "Refractor 80", "ASI2600" }, groups.Select(g => g.Name));
        // An upper-cased id still finds the group.
        var g = store.TryFindGroup.Invoke(created.Id.ToUpperInvariant()).Value;
        Assert.Equal(("note", 1.2, "gain,exposure", true), (g.Notes.Value, g.AstrometryImageScaleOverride.Value, MatchSignature.overrideOf(g, "dark").Value, g.WarnOnMissingFlat.Value));
        Assert.Equal("200", g.RuleOverrides.Head.ValueTo.Value);
        // The seed keeps the group's own minimum and fills the shipped maximum.
        Assert.Equal((40, 0.5, StoredStarSettingsModule.shipped.MaxPixelScalePxPerArcsec.Value), (g.Defaults.MinimumStarCount.Value, g.Defaults.MinPixelScalePxPerArcsec.Value, g.Defaults.MaxPixelScalePxPerArcsec.Value));
        // DeleteGroups takes a list of ids.
        store.DeleteGroups.Invoke(ListModule.OfArray(new[] { auto.Id }));
        Assert.False(store.GroupExists.Invoke(auto.Id));
        db.Dispose();
    }
}

// GET /alignment-config, /integration-quality and /integration-recipe answer from the stores.
public class SettingsRouteTests
{
    static FSharpOption<string> Some(string s) => FSharpOption<string>.Some(s);
    static string NewFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    /// <summary>
    /// Runs a handler synchronously over a DefaultHttpContext with the given query and a memory
    /// body. An empty body leaves the default JsonElement.
    /// </summary>
    static (int Status, JsonElement Body) Get(Func<HttpContext, Task> handler, string query)
    {
        var ctx = new DefaultHttpContext();
        ctx.Request.QueryString = new QueryString(query);
        var body = new MemoryStream();
        ctx.Response.Body = body;
        handler(ctx).GetAwaiter().GetResult();
        var json = body.Length == 0 ? default : JsonDocument.Parse(body.ToArray()).RootElement;
        return (ctx.Response.StatusCode, json);
    }

    /// <summary>
    /// Matches property names case-insensitively; First throws if the name is absent.
    /// </summary>
    static JsonElement Field(JsonElement e, string name) =>
        e.EnumerateObject().First(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).Value;

    [Fact]
    public void Alignment_config_route_answers_stored_or_default_settings()
    {
        var store = AlignmentConfigStoreModule.createAt(NewFile("alignment-config.litedb"));
        FSharpFunc<AlignmentConfigKey, AlignmentConfigRecord>.InvokeFast(store.Upsert, new AlignmentConfigKey(Some("rig1"), "M31", Some("Ha")),
            new AlignmentConfigRecord { MaxStars = FSharpOption<int>.Some(320) });
        var handler = new Routes.AlignmentConfigHandler(store);

        var (status, stored) = Get(handler.Invoke, "?objectName=M31&equipmentGroupId=rig1&filter=Ha");
        Assert.Equal(200, status);
        Assert.Equal(("filter", 320), (Field(stored, "source").GetString(), Field(stored, "maxStars").GetInt32()));
        var (_, other) = Get(handler.Invoke, "?objectName=M42&equipmentGroupId=rig1&filter=Ha");
        Assert.Equal(("default", AlignmentEval.DefaultMaxStars), (Field(other, "source").GetString(), Field(other, "maxStars").GetInt32()));
        // Without objectName the route answers 400.
        Assert.Equal(400, Get(handler.Invoke, "?filter=Ha").Status);
    }

    [Fact]
    public void Integration_quality_and_recipe_routes_answer_from_the_stores()
    {
        // rig1's own quality settings set only fwhm, to 0.7.
        var rigQuality = new StoredIntegrationQualitySettings(FSharpOption<double>.Some(0.7), null, null, null, null, null, null, null, null, null);
        var group = new StoredEquipmentGroup("rig1", "Rig", null, 0, FSharpList<PreProcessing.Grouping.GroupRule>.Empty, null, null, null, null,
            StoredStarSettingsModule.empty, StoredAlignmentSettingsModule.empty, null, rigQuality, StoredStretchSettingsModule.empty, null, null, null, null, null, DateTime.UtcNow, DateTime.UtcNow);
        // ofGroups builds an equipment store from this list, with no database file.
        var equipment = EquipmentStoreModule.ofGroups(ListModule.OfArray(new[] { group }));
        var quality = IntegrationQualityConfigStoreModule.createAt(NewFile("integration-quality-config.litedb"));
        FSharpFunc<IntegrationQualityConfigKey, IntegrationQualityConfigRecord>.InvokeFast(quality.Upsert, new IntegrationQualityConfigKey(Some("rig1"), "M31", null, true),
            new IntegrationQualityConfigRecord("", null, "M31", null, true, 2.5, 1, 1, 1, 1, 1, 0.2, 5, null, null, DateTime.UtcNow));
        var lastUsed = LastUsedIntegrationRecipeStoreModule.createAt(NewFile("last-used-integration-recipe.litedb"));
        var presets = IntegrationPresetStoreModule.createAt(NewFile("integration-presets.litedb"));
        FSharpFunc<LastUsedIntegrationRecipeKey, LastUsedIntegrationRecipeRecord>.InvokeFast(lastUsed.Upsert, new LastUsedIntegrationRecipeKey(Some("rig1"), "M31", Some("Ha")),
            new LastUsedIntegrationRecipeRecord("", null, "M31", null, StoreTests.Recipe("LinearFit"), DateTime.UtcNow));
        var qualityRoute = new Routes.IntegrationQualityHandler(equipment, quality);
        var recipeRoute = new Routes.IntegrationRecipeResolveHandler(equipment, quality, lastUsed, presets);

        var (status, m31) = Get(qualityRoute.Invoke, "?objectName=M31&equipmentGroupId=rig1&filter=Ha");
        Assert.Equal(200, status);
        // M31 has a target-wide record with fwhm 2.5, so even with filter Ha the answer comes from
        // "target".
        Assert.Equal(("target", 2.5), (Field(m31, "source").GetString(), Field(Field(m31, "settings"), "fwhm").GetDouble()));
        var (_, m42) = Get(qualityRoute.Invoke, "?objectName=M42&equipmentGroupId=rig1");
        // M42 has no record, so rig1's fwhm of 0.7 applies.
        Assert.Equal(("rig", 0.7), (Field(m42, "source").GetString(), Field(Field(m42, "settings"), "fwhm").GetDouble()));
        // Without a group the answer is "default".
        Assert.Equal("default", Field(Get(qualityRoute.Invoke, "?objectName=M42").Body, "source").GetString());
        Assert.Equal(400, Get(qualityRoute.Invoke, "?equipmentGroupId=rig1").Status);

        var (_, used) = Get(recipeRoute.Invoke, "?objectName=M31&equipmentGroupId=rig1&filter=Ha");
        // The Ha key has a last-used recipe, which wins.
        Assert.Equal(("lastUsed", "LinearFit"), (Field(used, "source").GetString(), Field(Field(used, "recipe"), "rejectionMethod").GetString()));
        var (_, shipped) = Get(recipeRoute.Invoke, "?objectName=M31&equipmentGroupId=rig1&filter=OIII");
        // OIII has no last-used recipe. The source is "shipped", yet fwhm 2.5 from M31's
        // target-wide quality record is carried into it.
        Assert.Equal(("shipped", 2.5), (Field(shipped, "source").GetString(), Field(Field(shipped, "recipe"), "fwhm").GetDouble()));
        Assert.Equal(400, Get(recipeRoute.Invoke, "?filter=Ha").Status);
    }

    [Fact]
    public void Settings_routes_answer_from_the_app_data_stores_when_the_program_runs()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        // The program's stores live in the FensaTor folder under the app-data directory.
        var dir = Directory.CreateDirectory(Path.Combine(appData, "FensaTor")).FullName;
        // Seeded before start-up, with no group and no filter.
        FSharpFunc<AlignmentConfigKey, AlignmentConfigRecord>.InvokeFast(AlignmentConfigStoreModule.createAt(Path.Combine(dir, "alignment-config.litedb")).Upsert,
            new AlignmentConfigKey(null, "M31", null), new AlignmentConfigRecord { MaxStars = FSharpOption<int>.Some(321) });
        using var p = StartTests.StartProgram(appData);
        try
        {
            var url = StartTests.PageUrl(p);
            using var http = new HttpClient();
            JsonElement GetJson(string path) => JsonDocument.Parse(http.GetStringAsync(url + path).Result).RootElement;
            var alignment = GetJson("/alignment-config?objectName=M31&filter=Ha");
            // A query with filter Ha and no group finds that record, with source "target".
            Assert.Equal(("target", 321), (Field(alignment, "source").GetString(), Field(alignment, "maxStars").GetInt32()));
            Assert.Equal("default", Field(GetJson("/integration-quality?objectName=M31"), "source").GetString());
            Assert.Equal("shipped", Field(GetJson("/integration-recipe?objectName=M31"), "source").GetString());
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, http.GetAsync(url + "/alignment-config?filter=Ha").Result.StatusCode);
        }
        finally
        {
            p.StandardInput.Close();
            // The wait result is not asserted here.
            p.WaitForExit(60_000);
        }
    }
}
