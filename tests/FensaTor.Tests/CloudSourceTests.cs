/*
 * Each test starts an Emulator on a free loopback port and uploads FITS frames and other objects
 * through the provider SDK. It then hands a root built by CloudRoot and Options to IndexAndRemove,
 * which stores the root and its secret, opens the catalogue and waits for its scan. That helper
 * checks what was indexed and removes the root again; the using declarations dispose the emulator
 * only after it returns. The tests set process-wide environment variables, so they share the
 * "appdata" collection, whose tests xUnit runs one at a time.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using FensaTor.Desktop;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// Cloud library roots: Azure Blob (azurite) and S3 (s3rver), both from npm (.ci/run installs them into
// .emulators/, or FENSATOR_EMULATORS names the folder), started here on loopback ports.
[Collection("appdata")]
public class CloudSourceTests
{
    // Azurite's documented development account.
    const string DevAccount = "devstoreaccount1";
    const string DevKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    /// <summary>
    /// Builds a 6 by 4 frame with BITPIX 16: the header block from FitsTests.Header, then one
    /// zeroed 2880-byte block that holds the 48 pixel bytes and pads the file to whole blocks.
    /// </summary>
    static byte[] Frame(string type) =>
        FitsTests.Header("SIMPLE  = T", "BITPIX  = 16", "NAXIS   = 2", "NAXIS1  = 6", "NAXIS2  = 4", $"IMAGETYP= '{type}'", "OBJECT  = 'M42'")
            .Concat(new byte[2880]).ToArray();

    /// <summary>
    /// Owns one emulator child process; its constructor returns only once the port accepts TCP
    /// connections.
    /// </summary>
    sealed class Emulator : IDisposable
    {
        readonly Process process;
        internal readonly int Port;

        internal Emulator(string bin, Func<int, string> args)
        {
            // Binding port 0 makes the OS choose a free loopback port; the listener is stopped
            // straight away so the emulator can bind the same number.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string dir = Environment.GetEnvironmentVariable("FENSATOR_EMULATORS") ?? Path.Combine(RepoDir(), ".emulators");
            string exe = Path.Combine(dir, "node_modules", ".bin", bin);
            Assert.True(File.Exists(exe), $"{exe} missing: run the npm install step of .ci/run");
            process = Process.Start(new ProcessStartInfo(exe, args(Port)) { RedirectStandardOutput = true, RedirectStandardError = true });
            // Both streams are redirected and drained asynchronously into empty handlers, so the
            // emulator's output is read and dropped rather than left to fill its pipes.
            process.OutputDataReceived += (_, _) => { };
            process.ErrorDataReceived += (_, _) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls every 200 ms for up to 30 s. The exception filter swallows a refused
            // connection only while time remains and the process is alive, so a timeout or an
            // exited emulator lets the SocketException fail the test.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try { using var c = new TcpClient(); c.Connect(IPAddress.Loopback, Port); return; }
                catch (SocketException) when (DateTime.UtcNow < until && !process.HasExited) { Thread.Sleep(200); }
            }
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time; two levels above its
        /// folder, tests/FensaTor.Tests, is the repository root.
        /// </summary>
        static string RepoDir([System.Runtime.CompilerServices.CallerFilePath] string file = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

        public void Dispose() { process.Kill(true); process.WaitForExit(); }
    }

    static FSharpOption<FSharpMap<string, string>> Options(params (string, string)[] kv) =>
        FSharpOption<FSharpMap<string, string>>.Some(MapModule.OfArray(kv.Select(p => Tuple.Create(p.Item1, p.Item2)).ToArray()));

    static LibraryRoot CloudRoot(string id, string kind, FSharpOption<FSharpMap<string, string>> options) =>
        new LibraryRoot(id, true, FSharpList<string>.Empty, FSharpList<IntakeRule>.Empty, null, FSharpList<string>.Empty, FSharpList<string>.Empty, null,
            kind, null, null, null, null, null, options, null);

    // Registers the root through the program (secret first, then library.json), opens the catalogue
    // and checks what it indexed from the emulator; removing the root removes its secret.
    static void IndexAndRemove(LibraryRoot root, string secret, int archived)
    {
        // Each call gets its own appdata folder, so library.json and the secrets folder start
        // empty; FENSATOR_LIBRARY_ROOT, which StackTests sets to a folder, is cleared.
        var appData = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("FENSATOR_APPDATA", appData);
        Environment.SetEnvironmentVariable("FENSATOR_LIBRARY_ROOT", null);
        Assert.Equal(root.id, CatalogConfig.addCloudSource(root, new SourceSecret(secret)).Value);

        var (catalog, _) = CatalogIndex.create(NullLogger.Instance, CatalogConfig.load(), Path.Combine(appData, "catalog.litedb")).ToValueTuple();
        try
        {
            // The catalogue walks the root when it opens.
            var until = DateTime.UtcNow.AddSeconds(30);
            FSharpList<ScanRunInfo> runs;
            // The IsEmpty check keeps waiting before the first scan run is recorded, when Any
            // alone would already be false; after 30 s the loop gives up and the assertions report
            // what was found.
            while (((runs = catalog.GetScanRuns.Invoke(null)).IsEmpty || runs.Any(r => r.IsRunning)) && DateTime.UtcNow < until)
                Thread.Sleep(100);
            var all = catalog.GetAll.Invoke(null);
            // Only the three frames under the prefix are expected: notes.txt is not a frame,
            // elsewhere/c.fits lies outside the prefix, and the Azure test's archive-tier old.fits
            // is skipped.
            Assert.Equal(new[] { root.id + "/a.fits", root.id + "/night2/b.fits", root.id + "/night2/flat.fits" }, all.Select(r => r.buy).OrderBy(p => p));
            // The headers were read from the objects: kind, status and size come from the FITS cards.
            Assert.All(all, r => Assert.Equal(("Ok", 6, 4), (r.bve, r.bvh.Value, r.bvi.Value)));
            Assert.Equal(new[] { "Flat", "Light", "Light" }, all.Select(r => r.bvd).OrderBy(k => k));
            // Assert.Single also requires that exactly one scan run was recorded; archived is 1
            // for Azure's archive-tier blob and 0 for S3.
            Assert.Equal(archived, Assert.Single(runs).ArchivedSkipped);

            catalog.RemoveRoot.Invoke(root.id);
            Assert.Empty(CatalogConfig.readPersistedRoots());
            Assert.Empty(Directory.EnumerateFiles(Path.Combine(CatalogConfig.appDataDir(), "secrets")));
        }
        finally
        {
            // Disposed in finally so a failed assertion does not leave the catalogue open for the
            // next test.
            catalog.Dispose.Invoke(null);
        }
    }

    [Fact]
    public void An_azure_blob_root_is_indexed_from_azurite_leaving_out_archive_tier_blobs()
    {
        using var azurite = new Emulator("azurite-blob", p => $"--blobHost 127.0.0.1 --blobPort {p} --inMemoryPersistence --skipApiVersionCheck --silent");
        string accountUrl = $"http://127.0.0.1:{azurite.Port}/{DevAccount}";
        var container = new BlobContainerClient(new Uri(accountUrl + "/frames"), new StorageSharedKeyCredential(DevAccount, DevKey));
        container.Create();
        void Put(string name, string type) => container.GetBlobClient(name).Upload(new BinaryData(Frame(type)));
        Put("library/a.fits", "Light Frame");
        Put("library/night2/b.fits", "Light Frame");
        Put("library/night2/flat.fits", "Flat Field");
        Put("library/night2/old.fits", "Light Frame");
        // Moved to the archive tier after upload; with skipArchiveTier set on the root, it is
        // expected to be left out of the index and counted once in ArchivedSkipped.
        container.GetBlobClient("library/night2/old.fits").SetAccessTier(AccessTier.Archive);
        container.GetBlobClient("library/notes.txt").Upload(new BinaryData("not a frame"));
        Put("elsewhere/c.fits", "Light Frame");

        IndexAndRemove(CloudRoot("azure://devstoreaccount1/frames/library", "azure-blob",
            Options(("accountUrl", accountUrl), ("container", "frames"), ("prefix", "library"), ("skipArchiveTier", "true"))), DevKey, 1);
    }

    [Fact]
    public void An_s3_root_is_indexed_from_s3rver()
    {
        var store = Directory.CreateTempSubdirectory().FullName;
        using var s3rver = new Emulator("s3rver", p => $"-d {store} -a 127.0.0.1 -p {p} --silent");
        string endpoint = $"http://127.0.0.1:{s3rver.Port}";
        // s3rver's built-in account; it stores aws-chunked bodies undecoded, so the upload is sent whole.
        using var client = new AmazonS3Client(new BasicAWSCredentials("S3RVER", "S3RVER"),
            new AmazonS3Config { ServiceURL = endpoint, ForcePathStyle = true, AuthenticationRegion = "us-east-1", RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED });
        client.PutBucketAsync("frames").GetAwaiter().GetResult();
        void Put(string key, byte[] body) =>
            client.PutObjectAsync(new PutObjectRequest { BucketName = "frames", Key = key, InputStream = new MemoryStream(body), UseChunkEncoding = false }).GetAwaiter().GetResult();
        Put("library/a.fits", Frame("Light Frame"));
        Put("library/night2/b.fits", Frame("Light Frame"));
        Put("library/night2/flat.fits", Frame("Flat Field"));
        Put("library/notes.txt", "not a frame"u8.ToArray());
        // Same layout as the Azure test minus the archive-tier object, so IndexAndRemove is told
        // to expect no archived skips.
        Put("elsewhere/c.fits", Frame("Light Frame"));

        // s3rver lists every object as STANDARD (it keeps a PUT's storage class but never reports it),
        // so the archive-tier skip is covered by the Azure test only.
        IndexAndRemove(CloudRoot("s3://frames/library", "s3",
            Options(("endpoint", endpoint), ("region", "us-east-1"), ("bucket", "frames"), ("prefix", "library/"), ("accessKeyId", "S3RVER"), ("skipArchiveTier", "true"))), "S3RVER", 0);
    }
}
