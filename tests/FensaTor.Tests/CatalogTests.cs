/*
 * Builds library folders of tiny FITS and XISF files, opens the catalogue over them and checks
 * what gets indexed. The checks cover kind, night, equipment group, read errors, watcher deltas
 * for added and deleted files, and persistence in catalog.litedb across a reopen. Intake rules
 * that exclude files or hint their kind are checked too. Each test sets FENSATOR_APPDATA to a
 * fresh temp folder and builds the database path from CatalogConfig.appDataDir. Indexing and
 * watching finish later than the calls that start them, so WaitFor polls for the expected state.
 * The appdata collection makes xUnit run these tests one at a time, as the process-wide
 * environment variables require.
 */
using System.Text;
using FensaTor.Desktop;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// The catalogue: a library folder written here is indexed, classified and watched.
[Collection("appdata")]
public class CatalogTests
{
    /// <summary>
    /// Lights and the flat carry both cards, and the test expects them to share one equipment
    /// group.
    /// </summary>
    const string Rig = "INSTRUME= 'ZWO ASI2600MM'";
    const string Scope = "TELESCOP= 'RedCat 51'";

    static void Fits(string path, params string[] cards)
    {
        // A 4×4 16-bit image needs only 32 bytes, but the data is padded to one full 2880-byte
        // FITS block.
        var header = FitsTests.Header(new[] { "SIMPLE  = T", "BITPIX  = 16", "NAXIS   = 2", "NAXIS1  = 4", "NAXIS2  = 4" }.Concat(cards).ToArray());
        File.WriteAllBytes(path, header.Concat(new byte[2880]).ToArray());
    }

    // A monolithic XISF file: signature, header length, XML header padded to 4 KiB, then the pixels.
    static void Xisf(string path, params (string Name, string Value)[] keywords)
    {
        var cards = string.Concat(keywords.Select(k => $"<FITSKeyword name=\"{k.Name}\" value=\"{k.Value}\" comment=\"\"/>"));
        // The attachment points at offset 4112 = 8 signature + 4 length + 4 reserved + 4096 header
        // bytes. Its length 32 = 4·4 pixels × 2 bytes.
        var xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xisf version=\"1.0\" xmlns=\"http://www.pixinsight.com/xisf\">"
            + $"<Image geometry=\"4:4:1\" sampleFormat=\"UInt16\" colorSpace=\"Gray\" location=\"attachment:4112:32\">{cards}</Image></xisf>";
        // PadRight pads with spaces to 4096 characters, which is 4096 UTF-8 bytes while the XML is
        // ASCII, matching the length written next.
        var head = Encoding.UTF8.GetBytes(xml.PadRight(4096));
        var bytes = Encoding.ASCII.GetBytes("XISF0100").Concat(BitConverter.GetBytes(4096)).Concat(new byte[4]).Concat(head).Concat(new byte[32]).ToArray();
        File.WriteAllBytes(path, bytes);
    }

    static T WaitFor<T>(Func<T> probe, Func<T, bool> done)
    {
        // Polls every 100 ms for up to 20 s and returns the last value without failing. A timeout
        // therefore shows up as the caller's assertion failing.
        var until = DateTime.UtcNow.AddSeconds(20);
        T value = probe();
        while (!done(value) && DateTime.UtcNow < until)
        {
            Thread.Sleep(100);
            value = probe();
        }
        return value;
    }

    [Fact]
    public void Indexing_a_folder_records_kind_night_and_group_and_a_deleted_file_raises_a_delta()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var library = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("FENSATOR_APPDATA", appData);
        Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", library);
        Fits(Path.Combine(library, "bias.fits"), "IMAGETYP= 'Bias Frame'", Rig, "DATE-LOC= '2024-03-10T18:00:00'");
        Fits(Path.Combine(library, "dark.fit"), "IMAGETYP= 'Dark Frame'", "EXPTIME =                300.0", Rig, "DATE-LOC= '2024-03-11T13:00:00'");
        Directory.CreateDirectory(Path.Combine(library, "M31"));
        Fits(Path.Combine(library, "M31", "flat.fits"), "IMAGETYP= 'Flat Field'", "FILTER  = 'L'", Rig, Scope, "DATE-LOC= '2024-03-11T06:30:00'");
        Fits(Path.Combine(library, "M31", "light1.fits"), "IMAGETYP= 'Light Frame'", "OBJECT  = 'M31'", Rig, Scope, "DATE-LOC= '2024-03-10T23:30:00'");
        Fits(Path.Combine(library, "M31", "light2.fits"), "IMAGETYP= 'LIGHT'", "OBJECT  = 'M31'", Rig, Scope, "DATE-LOC= '2024-03-11T02:15:00'");
        // No local time: the night comes from DATE-OBS at the site's longitude (05:00 UTC at 75° W is 00:00 local).
        Xisf(Path.Combine(library, "M31", "light3.xisf"), ("IMAGETYP", "'Light Frame'"), ("OBJECT", "'M31'"), ("INSTRUME", "'ZWO ASI2600MM'"),
            ("TELESCOP", "'RedCat 51'"), ("DATE-OBS", "'2024-03-11T05:00:00'"), ("SITELONG", "-75.0"));
        // The unreadable FITS and the XISF whose header has no Image element are still indexed,
        // with Error status, which is why 8 records are expected.
        File.WriteAllBytes(Path.Combine(library, "broken.fits"), Encoding.ASCII.GetBytes("not a FITS file at all"));
        var noImage = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><xisf version=\"1.0\" xmlns=\"http://www.pixinsight.com/xisf\"></xisf>");
        File.WriteAllBytes(Path.Combine(library, "empty.xisf"), Encoding.ASCII.GetBytes("XISF0100").Concat(BitConverter.GetBytes(noImage.Length)).Concat(new byte[4]).Concat(noImage).ToArray());

        var (catalog, _) = CatalogIndex.create(NullLogger.Instance, CatalogConfig.load(), Path.Combine(CatalogConfig.appDataDir(), "catalog.litedb")).ToValueTuple();
        try
        {
            var all = WaitFor(() => catalog.GetAll.Invoke(null), rs => rs.Length == 8);
            Assert.Equal(8, all.Length);
            // Records are found by the file name of buy; Single fails if two records share a name.
            ArtifactRecord Rec(string name) => all.Single(r => Path.GetFileName(r.buy) == name);

            Assert.Equal(("Frame", "Bias"), (Rec("bias.fits").bvc, Rec("bias.fits").bvd));
            Assert.Equal("Dark", Rec("dark.fit").bvd);
            Assert.Equal("Flat", Rec("flat.fits").bvd);
            // The IMAGETYP values differ in wording ('Light Frame', 'LIGHT') yet all three lights
            // must get the same triple.
            Assert.All(new[] { "light1.fits", "light2.fits", "light3.xisf" }, n => Assert.Equal(("Frame", "Light", "Ok"), (Rec(n).bvc, Rec(n).bvd, Rec(n).bve)));
            // light3's geometry 4:4:1 and sampleFormat UInt16 from its XISF header must appear in
            // bvh, bvi and bvk.
            Assert.Equal((4, 4, FensaTor.PreProcessing.SampleFormatModule.formatName(FensaTor.PreProcessing.SampleFormat.UInt16)), (Rec("light3.xisf").bvh.Value, Rec("light3.xisf").bvi.Value, Rec("light3.xisf").bvk.Value));

            // Nights roll over at local noon: 18:00, 23:30, 02:15 and 06:30 belong to the night of the 10th, 13:00 to the 11th.
            var night = new DateTime(2024, 3, 10);
            // bwq must equal midnight of the expected day exactly, so any time part would fail.
            Assert.All(new[] { "bias.fits", "flat.fits", "light1.fits", "light2.fits", "light3.xisf" }, n => Assert.Equal(night, Rec(n).bwq.Value));
            Assert.Equal(night.AddDays(1), Rec("dark.fit").bwq.Value);

            // Lights and flats of one camera and telescope share an equipment group; calibration darks and biases get none.
            var group = Rec("light1.fits").bwv;
            Assert.NotNull(group);
            Assert.All(new[] { "light2.fits", "light3.xisf", "flat.fits" }, n => Assert.Equal(group.Value, Rec(n).bwv.Value));
            Assert.Null(Rec("bias.fits").bwv);
            Assert.Null(Rec("dark.fit").bwv);

            var broken = Rec("broken.fits");
            Assert.Equal("Error", broken.bve);
            // The error text must be the friendly message CatalogScan exposes, not the raw read
            // exception.
            Assert.Equal(CatalogScan.FriendlyFitsReadError, broken.bvf.Value);
            Assert.Equal(("Error", CatalogScan.FriendlyNoImage), (Rec("empty.xisf").bve, Rec("empty.xisf").bvf.Value));

            // Deleting a file on disk: the watcher removes its record and tells subscribers.
            var removed = new List<string>();
            // This subscriber keeps only Removed ids. The list is locked because the test reads it
            // while the handler may be adding to it.
            var unsubscribe = catalog.Subscribe.Invoke(FuncConvert.FromFunc<CatalogDelta, DeltaOrigin, Unit>((d, o) =>
            {
                if (d is CatalogDelta.Removed r)
                    lock (removed) removed.Add(r.artifactId);
                return null;
            }));
            // A file copied in while the catalogue runs is picked up by the watcher.
            var added = new List<string>();
            var unsub2 = catalog.Subscribe.Invoke(FuncConvert.FromFunc<CatalogDelta, DeltaOrigin, Unit>((d, o) => { if (d is CatalogDelta.Added a) lock (added) added.Add(a.Item.buy); return null; }));
            // light4 is written after both subscriptions, so its Added delta must reach the second
            // handler; exactly one add is expected.
            Fits(Path.Combine(library, "M31", "light4.fits"), "IMAGETYP= 'Light Frame'", "OBJECT  = 'M31'", Rig, Scope, "DATE-LOC= '2024-03-11T03:15:00'");
            WaitFor(() => { lock (added) return added.Count; }, n => n > 0);
            lock (added) Assert.Single(added);
            var gone = Rec("light2.fits");
            // Removing light2 from disk must raise exactly one Removed carrying its bux.
            File.Delete(gone.buy);
            WaitFor(() => { lock (removed) return removed.Count; }, n => n > 0);
            lock (removed) Assert.Equal(new[] { gone.bux }, removed);
            Assert.Null(catalog.GetById.Invoke(gone.bux));
            // The count stays at 8: one file left and light4 came in.
            Assert.Equal(8, catalog.GetAll.Invoke(null).Length);
            unsubscribe.Invoke(null);
            unsub2.Invoke(null);

            // The snapshot is taken before Dispose, so the comparison is against the state the
            // first instance held.
            var catalogBefore = catalog.GetAll.Invoke(null);
            // Reopened, the catalogue comes back from catalog.litedb as it was, the deletion included.
            catalog.Dispose.Invoke(null);
            (catalog, _) = CatalogIndex.create(NullLogger.Instance, CatalogConfig.load(), Path.Combine(CatalogConfig.appDataDir(), "catalog.litedb")).ToValueTuple();
            var reopened = catalog.GetAll.Invoke(null);
            Assert.Equal(catalogBefore.OrderBy(r => r.bux), reopened.OrderBy(r => r.bux));
            Assert.Null(catalog.GetById.Invoke(gone.bux));
        }
        finally
        {
            catalog.Dispose.Invoke(null);
            // Clearing the library root keeps this temp library out of later tests in the
            // collection.
            Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", null);
        }
    }

    [Fact]
    public void A_roots_intake_rules_from_library_json_exclude_paths_and_hint_kinds()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var library = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("FENSATOR_APPDATA", appData);
        // Here the library is not given through the environment but registered with addRoot, so
        // the rules set on that root apply.
        Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", null);
        Directory.CreateDirectory(Path.Combine(library, "rejects"));
        Fits(Path.Combine(library, "rejects", "bad.fits"), "IMAGETYP= 'Light Frame'");
        Fits(Path.Combine(library, "sky_flat_001.fits"), "IMAGETYP= 'Light Frame'");
        Fits(Path.Combine(library, "m42.fits"), "IMAGETYP= 'Light Frame'");
        var root = CatalogConfig.addRoot(library, true).Value;
        // The exclude rule drops rejects/bad.fits. The hint rule makes sky_flat_001.fits a Flat
        // although its header says Light Frame.
        CatalogConfig.setRules(root, Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
            new IntakeRule("*/rejects/*", IntakeRules.ActionExclude, null),
            new IntakeRule("*_flat_*", IntakeRules.ActionHint, FSharpOption<string>.Some("flat")) }));

        var (catalog, _) = CatalogIndex.create(NullLogger.Instance, CatalogConfig.load(), Path.Combine(CatalogConfig.appDataDir(), "catalog.litedb")).ToValueTuple();
        try
        {
            // Once the start-up walk has ended, everything it would index is in.
            WaitFor(() => catalog.GetScanRuns.Invoke(null), runs => runs.Length > 0 && runs.All(r => !r.IsRunning));
            var all = catalog.GetAll.Invoke(null);
            // The excluded file is absent altogether, not indexed as an error.
            Assert.Equal(new[] { "m42.fits", "sky_flat_001.fits" }, all.Select(r => Path.GetFileName(r.buy)).OrderBy(n => n));
            Assert.Equal("Flat", all.Single(r => r.buy.EndsWith("sky_flat_001.fits")).bvd);
            // m42.fits matches neither rule and keeps the kind its header gives.
            Assert.Equal("Light", all.Single(r => r.buy.EndsWith("m42.fits")).bvd);
        }
        finally
        {
            catalog.Dispose.Invoke(null);
        }
    }
}
