/*
 * Builds one fully filled ArtifactRecord and checks that its equality and hash follow its values,
 * also after an applyProperties round trip. It then checks each settings loader. The first load
 * writes its file with defaults under a fresh FENSATOR_APPDATA, and later loads read that file
 * back, so edits made to it are what the next load returns.
 */
using System.Text.Json;
using FensaTor.Desktop;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// The shared records: structural equality of catalogue records, and the three settings files.
[Collection("appdata")]
public class ConfigTests
{
    /// <summary>
    /// Points FENSATOR_APPDATA at a new temp folder and clears FENSATOR_LIBRARY_ROOT; the settings
    /// files are expected in its FensaTor subfolder.
    /// </summary>
    static string EmptyAppData()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("FENSATOR_APPDATA", appData);
        Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", null);
        return Path.Combine(appData, "FensaTor");
    }

    static FSharpOption<T> Some<T>(T v) => FSharpOption<T>.Some(v);

    /// <summary>
    /// Only the deletedAt argument varies, so two calls with the same value build records that must
    /// compare equal.
    /// </summary>
    static ArtifactRecord Light(FSharpOption<DateTime> deletedAt) =>
        new("a1", "/lib/M31_Ha_001.fits", 4096L, new DateTime(2024, 3, 9, 22, 0, 0, DateTimeKind.Utc), new DateTime(2024, 3, 10, 8, 0, 0, DateTimeKind.Utc),
            "ZWO ASI294MM", "RedCat 51", "Ok", null, null, Some(4144), Some(2822), Some(1), Some("UInt16"),
            Some(300.0), Some(new DateTime(2024, 3, 9, 22, 0, 0)), Some("M 31"), Some("Ha"), Some(10.68), Some(41.27), Some(48.1), Some(11.5),
            Some("RedCat 51"), Some("ZWO ASI294MM"), Some(250.0), Some(120.0), Some(30.0), Some("High Gain"), Some(-10.0), Some(1), Some(1), null,
            Some(4.63), Some(4.63), Some("cam-1"), Some(-10.0), null, Some(40), Some(4.9), Some("West"), null, Some(1.2), Some("N.I.N.A."),
            null, Some(new DateTime(2024, 3, 10, 1, 30, 0)), Some(new DateTime(2024, 3, 9)), null, null, null, false, Some("g1"), null, null, Some(512),
            Some(100.0), Some(60000.0), Some(900.0), Some(850.0), Some(40.0), Some(12.0), null, Some(Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "bias" })),
            null, Some(false), Some(812), Some(2.1), Some(1.4), Some(0.42), Some(18.5), null, null, Some(true), null, null, deletedAt, null);

    [Fact]
    public void Records_are_equal_by_value_and_an_unchanged_edit_keeps_the_record_equal()
    {
        var r = Light(null);
        var same = Light(null);
        Assert.Equal(r, same);
        // Equal hashes as well as Equals show that the comparison goes by value, not by reference.
        Assert.Equal(r.GetHashCode(), same.GetHashCode());

        // Taking every editable value from the record itself gives back an equal record.
        var props = new ArtifactProperties(Some(r.bvc), Some(r.bvd), r.bvn, r.bvm, r.bvl, r.bvo, r.bvp, r.bvq, r.bvz, r.bwg, r.bvt, r.bvu,
            r.bvv, r.bvw, r.bvx, r.bvy, r.bwa, r.bwb, r.bwc, r.bwj, r.bwp, r.bwf);
        var edited = ArtifactMutations.applyProperties(r, props);
        Assert.Equal(r, edited);
        Assert.Equal(r.GetHashCode(), edited.GetHashCode());

        // A changed filter, or a tombstone (the last fields of the chain), makes another record.
        var refiltered = ArtifactMutations.applyProperties(r, new ArtifactProperties(Some(r.bvc), Some(r.bvd), r.bvn, r.bvm, r.bvl, Some("OIII"),
            r.bvp, r.bvq, r.bvz, r.bwg, r.bvt, r.bvu, r.bvv, r.bvw, r.bvx, r.bvy, r.bwa, r.bwb, r.bwc, r.bwj, r.bwp, r.bwf));
        // Only the sixth argument differs: r.bvo is replaced by "OIII".
        Assert.NotEqual(r, refiltered);
        // bwq keeps the value Light gave it through the edit.
        Assert.Equal(Some(new DateTime(2024, 3, 9)), refiltered.bwq);
        Assert.NotEqual(r, Light(Some(DateTime.UtcNow)));
    }

    [Fact]
    public void Performance_settings_are_written_on_first_load_and_read_back_from_the_file()
    {
        var dir = EmptyAppData();
        var first = PerfConfig.load();
        var file = Path.Combine(dir, "performance.json");
        Assert.True(File.Exists(file));
        // Matched as text, so the file must be written with a space after the colon.
        Assert.Contains("\"readConcurrency\": 3", File.ReadAllText(file));
        Assert.Equal(3, first.ReadConcurrency);
        Assert.Equal(0, first.ScanConcurrency);
        Assert.InRange(first.AlignmentEvalConcurrency, 1, first.ComputeConcurrency);
        // Comparing JSON serialisations checks every public property at once: the second load,
        // read from the file, equals the first.
        Assert.Equal(JsonSerializer.Serialize(first), JsonSerializer.Serialize(PerfConfig.load()));

        // An edit to the file is what the next load uses.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"scanConcurrency\": 0", "\"scanConcurrency\": 2"));
        Assert.Equal(2, PerfConfig.load().ScanConcurrency);
    }

    [Fact]
    public void Stack_output_templates_are_written_on_first_load_and_a_blank_one_falls_back_to_its_default()
    {
        var dir = EmptyAppData();
        var first = StackOutputConfig.load();
        var file = Path.Combine(dir, "stack-outputs.json");
        Assert.True(File.Exists(file));
        Assert.Equal(StackOutputConfig.defaultBiasTemplate(), first.BiasTemplate);
        Assert.EndsWith("/{Object}/{Object}_{Filter}_{SessionDate}", first.LightTemplate);
        Assert.Equal(JsonSerializer.Serialize(first), JsonSerializer.Serialize(StackOutputConfig.load()));

        // Only two keys are written: the blank bias template falls back to its default, the dark
        // one is trimmed, and the missing flat template takes its default.
        File.WriteAllText(file, "{\"biasTemplate\": \"  \", \"darkTemplate\": \" D/{SessionDate} \"}");
        var edited = StackOutputConfig.load();
        Assert.Equal(StackOutputConfig.defaultBiasTemplate(), edited.BiasTemplate);
        Assert.Equal("D/{SessionDate}", edited.DarkTemplate);
        Assert.Equal(StackOutputConfig.defaultFlatTemplate(), edited.FlatTemplate);
    }

    [Fact]
    public void Library_settings_start_empty_and_keep_the_roots_added_to_them()
    {
        var dir = EmptyAppData();
        Assert.True(CatalogConfig.load().roots.IsEmpty);
        Assert.True(File.Exists(Path.Combine(dir, "library.json")));
        // The first load creates library.json; the second reads that empty file back.
        Assert.True(CatalogConfig.load().roots.IsEmpty);

        var root = Directory.CreateTempSubdirectory().FullName;
        // addRoot returns the root's id, which for a folder root is its path.
        Assert.Equal(root, CatalogConfig.addRoot(root, true).Value);
        var roots = CatalogConfig.load().roots;
        Assert.Equal(root, Assert.Single(roots).id);
        Assert.True(roots.Head.recursive);

        // Intake rules are kept as written rules and as the derived exclude patterns.
        CatalogConfig.setRules(root, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { new IntakeRule("**/*.tmp", "exclude", null), new IntakeRule("flats/**", "hint", Some("Flat")) }));
        // Both rules persist as written, while exclude keeps only the pattern of the exclude rule;
        // the hint rule adds none.
        var kept = CatalogConfig.load().roots.Head;
        Assert.Equal(new[] { new IntakeRule("**/*.tmp", "exclude", null), new IntakeRule("flats/**", "hint", Some("Flat")) }, kept.scan);
        Assert.Equal(new[] { "**/*.tmp" }, kept.exclude);
    }
}
