/*
 * Builds and maintains an on-disk tile cache of frames. A build decodes a FITS or XISF file, then
 * writes the level-4 tiles, the smaller levels, the thumbnail, the statistics and, for lights, a
 * star sidecar; it then adds its bytes to the cache total and evicts the least recently used
 * frames once the total is past the cap. Work is queued through EnqueueBuild, which pushes a
 * BuildItem onto a lane stack chosen by priority and releases the pending semaphore once per item;
 * the probe and pinned-read variants also stamp lastRequested or lastAccess. State is shared
 * through the concurrent dictionaries and FSharpRef cells passed into every function: cacheBytes
 * and pyramidSizes track sizes, inFlight and pinTable keep frames from being evicted, and two ring
 * buffers hold recent detection and build events. Metrics runs decode a frame again to get
 * statistics and stars without writing tiles, and RelocateCacheCore moves or drops the tiles
 * before it points cacheRoot at a new folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using FensaTor.PreProcessing;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XisfLib.Core;
using static FensaTor.PreProcessing.Stars;
using static FensaTor.PreProcessing.Statistics;
using static FensaTor.Desktop.StackService;

namespace FensaTor.Desktop;

/// <summary>
/// The tile pyramid of one frame, under cacheRoot/tiles/{id}/: level 4 is the frame itself in
/// CatalogTileSize tiles (uint16, or float32 for float frames), levels 3 and 2 halve it in turn
/// (uint16 tiles), L1.bin is level 1 (w/8 x h/8) as one uint16 blob. The thumbnail (level 0,
/// w/16 x h/16, uint16) lives in thumbRoot/thumbnails/{id}.bin, stars in thumbRoot/stars/{id}.json
/// and the freshness marker (mode|signature) in thumbRoot/fresh/{id}.txt. All files are Brotli.
/// </summary>
public static partial class TileServiceModule
{
    internal sealed class Uint16F64Encoder : FSharpFunc<double[], byte[]>
    {
        internal static readonly Uint16F64Encoder Instance = new Uint16F64Encoder();

        public override byte[] Invoke(double[] samples) => Tiling.toUint16Bytes(samples);
    }

    internal sealed class Uint16F64Packer : FSharpFunc<double[], byte[]>
    {
        internal static readonly Uint16F64Packer Instance = new Uint16F64Packer();

        public override byte[] Invoke(double[] samples) => Tiling.toUint16Bytes(samples);
    }

    /// <summary>
    /// Runs f once and pairs its result with the elapsed whole milliseconds.
    /// </summary>
    internal static Tuple<T, long> timed<T>(FSharpFunc<Unit, T> f)
    {
        Stopwatch sw = Stopwatch.StartNew();
        T result = f.Invoke(null);
        return new Tuple<T, long>(result, sw.ElapsedMilliseconds);
    }

    /// <summary>Adds to a shared counter cell under its own lock; returns the new value.</summary>
    internal static long addRef(FSharpRef<long> cell, long n)
    {
        // The cell object itself is the lock, so every caller that updates the same cell through
        // addRef is serialized, and the value it returns is the one its own add produced.
        lock (cell)
        {
            cell.contents = cell.contents + n;
            return cell.contents;
        }
    }

    internal static int addRef(FSharpRef<int> cell, int n)
    {
        lock (cell)
        {
            cell.contents = cell.contents + n;
            return cell.contents;
        }
    }

    /// <summary>
    /// Reads cacheRoot at each call, so paths built after a relocation point into the new root.
    /// </summary>
    internal static string tilesDir(FSharpRef<string> cacheRoot) => Path.Combine(cacheRoot.contents, "tiles");

    internal static void writeTileFile(BuildTiming timing, FSharpRef<int> tilesWritten, string path, byte[] data)
    {
        Stopwatch sw = Stopwatch.StartNew();
        // The tile count and WriteMs are updated only after writeAtomic returns; if it throws,
        // neither counter moves.
        writeAtomic(path, data);
        tilesWritten.contents = tilesWritten.contents + 1;
        timing.WriteMs += sw.ElapsedMilliseconds;
    }

    /// <summary>
    /// Writes every tile of one level and adds each tile's compressed length both to written (this
    /// build's total) and to the frame's entry in pyramidSizes.
    /// </summary>
    internal static void writeLevelTiles(ConcurrentDictionary<string, long> pyramidSizes, string artifactId, BuildTiming timing,
                                         FSharpRef<string> cacheRoot, FSharpRef<int> tilesWritten, FSharpRef<long> written,
                                         int level, IEnumerable<Tuple<int, int, byte[]>> tiles)
    {
        string dir = tilesDir(cacheRoot);
        foreach (Tuple<int, int, byte[]> tile in tiles)
        {
            writeTileFile(timing, tilesWritten, tileCachePath(dir, artifactId, level, tile.Item1, tile.Item2), tile.Item3);
            written.contents = written.contents + tile.Item3.Length;
            // AddOrUpdate starts a frame that has no entry at this tile's length; an existing
            // entry is passed to TileByteAccumulator.
            pyramidSizes.AddOrUpdate(artifactId, (long)tile.Item3.Length, new TileByteAccumulator(tile.Item3.Length).Invoke);
        }
    }

    /// <summary>The thumbnail: level 3 box-averaged to the level-0 size, as a uint16 blob.</summary>
    internal static byte[] buildL0FromL3F32(BuildTiming timing, float[] l3, int l3w, int l3h, int width, int height)
    {
        Stopwatch sw = Stopwatch.StartNew();
        Tuple<int, int> dims = Decode.l0Dimensions(width, height);
        // Both level-3 sizes are clamped to at least 1, so a frame 1 pixel wide is still read as
        // one column rather than zero.
        float[] l0 = Decode.downsampleFromF32(l3, Math.Max(1, l3w), Math.Max(1, l3h), dims.Item1, dims.Item2);
        byte[] bytes = Tiling.compressBrotliWith(CompressionLevel.Fastest, Tiling.toUint16BytesF32(l0));
        timing.TileMs += sw.ElapsedMilliseconds;
        return bytes;
    }

    /// <summary>
    /// Only IOException is turned into None; other exceptions, such as a denied access, reach the
    /// caller.
    /// </summary>
    internal static FSharpOption<byte[]> tryReadCache(string path)
    {
        try
        {
            return File.Exists(path) ? FSharpOption<byte[]>.Some(File.ReadAllBytes(path)) : null;
        }
        catch (IOException)
        {
            return null;
        }
    }

    /// <summary>The FITS or XISF file behind a record (local, or an object of a cloud root); None for a missing or other file.</summary>
    internal static FSharpOption<string> nativeDescriptor(ArtifactRecord record)
    {
        string path = record.buy;
        // Paths that belong to a cloud source skip the File.Exists check, since they are not local
        // files.
        if (string.IsNullOrEmpty(path) || (StorageSource.cloudSourceOfPath(path) == null && !File.Exists(path)))
        {
            return null;
        }
        return FrameFormats.isSupportedExtension(Path.GetExtension(path)) ? FSharpOption<string>.Some(path) : null;
    }

    /// <summary>Decodes the first channel of a FITS or (uncompressed) XISF frame.</summary>
    internal static Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat> decodeFrame(string path)
    {
        // The whole file, local or cloud, is copied into memory first; both decoders then work on
        // that byte array.
        byte[] file;
        using (Stream input = StorageSource.openRead(path))
        using (MemoryStream copy = new MemoryStream())
        {
            input.CopyTo(copy);
            file = copy.ToArray();
        }
        if (string.Equals(Path.GetExtension(path), ".xisf", StringComparison.OrdinalIgnoreCase))
        {
            XisfImageHeader image;
            using (MemoryStream ms = new MemoryStream(file, false))
            {
                // Only the first image of the XISF header is decoded.
                image = XisfHeaderReader.Read(ms).Images[0];
            }
            if (!string.IsNullOrEmpty(image.Compression))
            {
                throw new InvalidDataException("Compressed XISF images are not decoded.");
            }
            (SampleFormat fmt, int size) = image.SampleFormat switch
            {
                "UInt8" => (SampleFormat.UInt8, 1),
                "UInt16" => (SampleFormat.UInt16, 2),
                "UInt32" => (SampleFormat.UInt32, 4),
                "Float32" => (SampleFormat.Float32, 4),
                _ => (SampleFormat.Float64, 8),
            };
            // Any sample format that is not named above is read as Float64 with 8 bytes per
            // sample. Width times height times the sample size is copied from AttachmentPosition,
            // so a 100 x 100 UInt16 image takes 20000 bytes.
            int n = image.Width * image.Height;
            byte[] data = new byte[n * size];
            Array.Copy(file, image.AttachmentPosition, data, 0, data.Length);
            if (fmt.Tag == SampleFormat.Tags.Float32 || fmt.Tag == SampleFormat.Tags.Float64)
            {
                // XISF float images are normalized to [0, 1]; they are brought to the 16-bit range
                // the tiles and statistics use.
                float[] scaled = new float[n];
                // Each normalized sample is multiplied by 65535, so 0.5 becomes 32767.5; the
                // result is always handed back as Float32, whether the file held Float32 or
                // Float64.
                for (int i = 0; i < n; i++) scaled[i] = (float)(Decode.readSample(data, i, fmt) * 65535.0);
                byte[] f32 = new byte[n * 4];
                Buffer.BlockCopy(scaled, 0, f32, 0, f32.Length);
                return new Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>(f32, image.Width, image.Height, SampleFormat.Float32);
            }
            return new Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>(data, image.Width, image.Height, fmt);
        }
        ReadOnlyMemory<byte> mem = file;
        // The header length locates the pixel data: decodeImage is given the bytes after the
        // header, and a missing length or a parse error becomes an InvalidDataException.
        FSharpResult<FSharpOption<int>, string> len = Fits.tryHeaderLength(mem);
        if (len.IsError || len.ResultValue == null)
        {
            throw new InvalidDataException("No FITS header in " + path);
        }
        FSharpResult<FitsHeader, string> header = Fits.parseHeader(mem);
        if (header.IsError)
        {
            throw new InvalidDataException(header.ErrorValue);
        }
        FSharpResult<FitsImage, string> decoded = Fits.decodeImage(header.ResultValue, mem.Slice(len.ResultValue.Value));
        if (decoded.IsError)
        {
            throw new InvalidDataException(decoded.ErrorValue);
        }
        FitsImage img = decoded.ResultValue;
        return new Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>(img.Data, img.Width, img.Height, img.Format);
    }

    private static bool isFloat(SampleFormat fmt) => fmt.Tag == SampleFormat.Tags.Float32 || fmt.Tag == SampleFormat.Tags.Float64;

    /// <summary>Level-4 tiles of a decoded frame; every sample also goes into the statistics.</summary>
    internal static IEnumerable<Tuple<int, int, byte[]>> level4Tiles(ReadOnlyMemory<byte> pixels, int w, int h, SampleFormat fmt, StatsAccumulator acc)
    {
        List<Tuple<int, int, byte[]>> tiles = new List<Tuple<int, int, byte[]>>();
        int ts = CatalogTileSize;
        // Tiles run left to right within a row, rows top to bottom, and the edge tiles are cut
        // short. For example, with a tile size of 512 and a width of 1000, tx is 0 and 1, and the
        // second tile is 488 wide.
        for (int ty = 0; ty * ts < h; ty++)
        {
            for (int tx = 0; tx * ts < w; tx++)
            {
                int tw = Math.Min(ts, w - tx * ts), th = Math.Min(ts, h - ty * ts);
                double[] tile = new double[tw * th];
                for (int y = 0; y < th; y++)
                {
                    for (int x = 0; x < tw; x++)
                    {
                        double v = Decode.readSample(pixels, (ty * ts + y) * w + tx * ts + x, fmt);
                        tile[y * tw + x] = v;
                        // Every sample of the frame passes through here exactly once, so the
                        // accumulator ends up seeing the whole frame.
                        addSample(acc, v);
                    }
                }
                // Float frames keep float32 tiles and all other frames become uint16 tiles; both
                // are Brotli-compressed at the fastest level.
                byte[] raw = isFloat(fmt) ? Tiling.toFloat32BytesN(tile, tile.Length) : Tiling.toUint16Bytes(tile);
                tiles.Add(new Tuple<int, int, byte[]>(tx, ty, Tiling.compressBrotliWith(CompressionLevel.Fastest, raw)));
            }
        }
        // The result is a list, not a lazy sequence, so the statistics are complete as soon as
        // level4Tiles returns.
        return tiles;
    }

    /// <summary>Samples of a level-4 tile region (x0, y0, tileW x tileH inside one tile).</summary>
    internal static double[] ReadArtifactTile(FSharpRef<string> cacheRoot, string artifactId, int ts, SampleFormat fmt, int w, int h,
                                              int x0, int y0, int tileW, int tileH)
    {
        // The region must lie inside one tile. For example, with ts 512, x0 600 and y0 10, the
        // tile is (1, 0), and each row is copied from (10 + y) * fullW + 88 within it.
        int tx = x0 / ts, ty = y0 / ts;
        // fullW is that tile's real width, so row offsets stay correct in a narrower edge tile.
        int fullW = Math.Min(ts, w - tx * ts);
        double[] tile = Integration.decompressTile(fmt, File.ReadAllBytes(tileCachePath(tilesDir(cacheRoot), artifactId, 4, tx, ty)));
        double[] region = new double[tileW * tileH];
        for (int y = 0; y < tileH; y++)
        {
            Array.Copy(tile, (y0 - ty * ts + y) * fullW + (x0 - tx * ts), region, y * tileW, tileW);
        }
        return region;
    }

    /// <summary>The same region of a master frame (id, tile size); None when no master is given.</summary>
    internal static FSharpOption<double[]> ReadMasterTile(int w, int h, int tileW, int tileH, int x0, int y0, FSharpRef<string> cacheRoot,
                                                          FSharpOption<Tuple<string, int>> master)
    {
        // The master's own tile size, taken from the tuple, is used to find its tiles.
        if (master == null)
        {
            return null;
        }
        // Masters are integrated frames, so their level-4 tiles are float32.
        return FSharpOption<double[]>.Some(ReadArtifactTile(cacheRoot, master.Value.Item1, master.Value.Item2, SampleFormat.Float32, w, h, x0, y0, tileW, tileH));
    }

    internal static string freshPath(string thumbRoot, string artifactId) => Path.Combine(thumbRoot, "fresh", artifactId + ".txt");

    /// <summary>
    /// The marker text is "calibrated|" followed by the signature when the spec has masters, and
    /// "raw|" otherwise.
    /// </summary>
    private static string freshKey(CalibrationSpec spec) => spec.HasMasters ? "calibrated|" + spec.Signature : "raw|";

    /// <summary>True when the thumbnail exists and was built with this calibration.</summary>
    internal static bool IsArtifactFresh(string thumbRoot, string artifactId, CalibrationSpec spec)
    {
        // Fresh needs the thumbnail file and a marker whose text exactly matches the key for this
        // spec, so changing the calibration makes a built frame stale.
        string marker = freshPath(thumbRoot, artifactId);
        return File.Exists(Path.Combine(thumbRoot, "thumbnails", artifactId + ".bin"))
            && File.Exists(marker) && File.ReadAllText(marker) == freshKey(spec);
    }

    /// <summary>True when the frame's level-1 blob and first level-4 tile are in the cache.</summary>
    internal static bool IsArtifactCached(Catalog catalog, FSharpRef<string> cacheRoot, string artifactId)
    {
        string dir = tilesDir(cacheRoot);
        // Both L1.bin and the tile at level 4, (0, 0), must exist; BuildArtifact deletes L1.bin
        // early, so a frame in the middle of a build fails this check.
        return File.Exists(Path.Combine(dir, artifactId, "L1.bin")) && File.Exists(tileCachePath(dir, artifactId, 4, 0, 0));
    }

    /// <summary>A build writes a frame's tile folder, and invalidation deletes it, under the folder's lock.</summary>
    static readonly ConcurrentDictionary<string, object> folderLocks = new ConcurrentDictionary<string, object>();

    /// <summary>
    /// GetOrAdd returns one lock object per folder path string, so every caller using the same path
    /// string locks the same object.
    /// </summary>
    internal static object folderLock(string dir) => folderLocks.GetOrAdd(dir, _ => new object());

    /// <summary>
    /// Decodes the frame and writes its whole pyramid, thumbnail, statistics and (for lights)
    /// stars. A spec with masters calibrates levels 3 and below from the cached level-4 tiles.
    /// The timings go into the given cell as (decode, tile, write, detect) ms.
    /// </summary>
    internal static bool BuildArtifact(ILogger logger, Catalog catalog, string thumbRoot,
        FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
        FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams,
        ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions,
        ConcurrentDictionary<string, string> lastBuildFailure, DetectionEvent[] detRing, object detRingGate,
        ConcurrentDictionary<string, int> pinTable, object evictGate, ConcurrentDictionary<string, DateTime> lastRequested,
        ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes,
        ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters,
        object evictionGate, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes,
        FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, FSharpRef<long> cacheBytes, FSharpRef<EvictionSummary> lastEviction,
        FSharpRef<int> workGen, string artifactId, CalibrationSpec spec, FSharpOption<FSharpRef<FreshnessTiming>> timingOut)
    {
        // A missing record or an unusable file returns false before any lock is taken or any file
        // is touched.
        FSharpOption<ArtifactRecord> recordOpt = catalog.GetById.Invoke(artifactId);
        FSharpOption<string> path = recordOpt == null ? null : nativeDescriptor(recordOpt.Value);
        if (path == null)
        {
            return false;
        }
        // The lock covers the whole try and catch, so a failed build releases the folder only
        // after the failure has been recorded.
        lock (folderLock(Path.Combine(tilesDir(cacheRoot), artifactId)))
        try
        {
            BuildTiming timing = new BuildTiming();
            Stopwatch sw = Stopwatch.StartNew();
            var (pixels, width, height, sfmt) = decodeFrame(path.Value);
            timing.DecodeMs = sw.ElapsedMilliseconds;
            sw.Restart();

            // A rebuild replaces the frame's files, so its old size leaves the cache total.
            if (pyramidSizes.TryRemove(artifactId, out long oldSize))
            {
                addRef(cacheBytes, -oldSize);
            }
            string dir = Path.Combine(tilesDir(cacheRoot), artifactId);
            Directory.CreateDirectory(dir);
            string l1Path = Path.Combine(dir, "L1.bin");
            if (File.Exists(l1Path)) File.Delete(l1Path);

            // The 65536 bins cover every uint16 value, and min and max start at the extreme values
            // so the first sample sets both.
            StatsAccumulator acc = new StatsAccumulator(new int[65536], 0, double.MaxValue, double.MinValue, 0.0, 0.0, 0.0);
            FSharpRef<IEnumerable<Tuple<int, int, byte[]>>> l4tiles = new FSharpRef<IEnumerable<Tuple<int, int, byte[]>>>(level4Tiles(pixels, width, height, sfmt, acc));
            FSharpRef<int> tilesWritten = new FSharpRef<int>(0);
            FSharpRef<long> written = new FSharpRef<long>(0L);

            // Half sizes are clamped to 1, so a frame 1 pixel high still gets a level 3 that is 1
            // row high.
            int w2 = Math.Max(1, width / 2), h2 = Math.Max(1, height / 2);
            // The Lazy computes level 3 once; the pyramid writer and the thumbnail builder both
            // read it through l3thunk.
            Lazy<float[]> l3 = new Lazy<float[]>(() =>
            {
                if (!spec.HasMasters)
                {
                    return Decode.downsampleF32(pixels, width, height, sfmt, w2, h2);
                }
                // The level-4 tiles must be on disk for the calibrated read-back.
                writeLevelTiles(pyramidSizes, artifactId, timing, cacheRoot, tilesWritten, written, 4, l4tiles.contents);
                // After the level-4 tiles are written, the cell is emptied, so later readers of
                // l4tiles, which the finalizer also receives, find no tiles left to write.
                l4tiles.contents = Array.Empty<Tuple<int, int, byte[]>>();
                float[] full = calibratedFrame(catalog, cacheRoot, artifactId, spec, width, height, sfmt);
                return Decode.downsampleFromF32(full, width, height, w2, h2);
            });
            FSharpFunc<Unit, float[]> l3thunk = FuncConvert.FromFunc<Unit, float[]>(_ => l3.Value);
            new Float32PyramidWriter(pyramidSizes, cacheRoot, artifactId, tilesWritten, timing, width, height, written, l1Path, l3thunk).Invoke(null);
            byte[] thumbnail = new Level0Builder(timing, width, height, l3thunk).Invoke(null);
            writeTileFile(timing, tilesWritten, Path.Combine(thumbRoot, "thumbnails", artifactId + ".bin"), thumbnail);
            // The stopwatch restarted after decoding covers tiling and writing together, so taking
            // away WriteMs leaves the tile time.
            timing.TileMs += sw.ElapsedMilliseconds - timing.WriteMs;

            ArtifactRecord record = recordOpt.Value;
            FSharpRef<FSharpOption<Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>>> decoded =
                new FSharpRef<FSharpOption<Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>>>(
                    FSharpOption<Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>>.Some(new Tuple<ReadOnlyMemory<byte>, int, int, SampleFormat>(pixels, width, height, sfmt)));
            new ArtifactFinalizer(logger, thumbRoot, new PixelStatsConsumer(catalog), onStars, resolveStarParams, detRing, detRingGate,
                pyramidSizes, cacheRoot, detRingCount, detRingNext, artifactId, tilesWritten, timing, decoded, width, sfmt, pixels, height,
                written, recordOpt, record.bxc != null, new FSharpRef<FSharpOption<double>>(null), acc, l4tiles).Invoke(null);
            new TileSizeConsumer(catalog).Invoke(artifactId, CatalogTileSize);

            // Only after every step has succeeded does the build's byte total join cacheBytes and
            // the frame get a fresh access time.
            addRef(cacheBytes, written.contents);
            lastAccess[artifactId] = DateTime.UtcNow;
            Directory.CreateDirectory(Path.Combine(thumbRoot, "fresh"));
            // The freshness marker is written last among the files, so IsArtifactFresh turns true
            // only after the whole build has got this far.
            File.WriteAllText(freshPath(thumbRoot, artifactId), freshKey(spec));
            lastBuildFailure.TryRemove(artifactId, out _);
            if (timingOut != null)
            {
                FreshnessTiming t = timingOut.Value.contents;
                // The first three fields are kept as they were, and the last four are replaced
                // with this build's decode, tile, write and detect milliseconds.
                timingOut.Value.contents = new FreshnessTiming(t.crm, t.crn, t.cro, timing.DecodeMs, timing.TileMs, timing.WriteMs, timing.DetectMs);
            }
            // With extraBytes at 0, eviction only runs when the new total is above the cap.
            evictToCap(logger, cacheRoot, cacheByteCap, cacheEvictHeadroomBytes, inFlight, pinTable, evictGate, lastAccess, pyramidSizes,
                       cacheBytes, lastEviction, evictionGate, 0L);
            return true;
        }
        catch (Exception ex)
        {
            // Any exception is recorded as the frame's last failure and logged, and the build
            // returns false instead of throwing.
            lastBuildFailure[artifactId] = ex.Message;
            logger.LogWarning(ex, "Tile build failed for {ArtifactId}.", artifactId);
            return false;
        }
    }

    /// <summary>The whole frame calibrated tile by tile from the cached level-4 tiles of it and its masters.</summary>
    private static float[] calibratedFrame(Catalog catalog, FSharpRef<string> cacheRoot, string artifactId, CalibrationSpec spec,
                                           int w, int h, SampleFormat fmt)
    {
        FSharpOption<Tuple<string, int>> master(FSharpOption<string> id)
        {
            if (id == null) return null;
            FSharpOption<ArtifactRecord> r = catalog.GetById.Invoke(id.Value);
            // A master that has a tile size in its record is read with that size; otherwise
            // CatalogTileSize is used.
            int ts = r != null && r.Value.bwy != null ? r.Value.bwy.Value : CatalogTileSize;
            return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(id.Value, ts));
        }
        CalibrationTileBuilder build = new CalibrationTileBuilder(cacheRoot, artifactId, spec, w, h, CatalogTileSize, fmt,
            master(spec.BiasId), master(spec.DarkId), master(spec.FlatId), new FSharpRef<long>(0L), new FSharpRef<long>(0L));
        float[] full = new float[w * h];
        int ts = CatalogTileSize;
        for (int ty = 0; ty * ts < h; ty++)
        {
            for (int tx = 0; tx * ts < w; tx++)
            {
                double[] tile = build.Invoke(tx, ty);
                int tw = Math.Min(ts, w - tx * ts);
                for (int i = 0; i < tile.Length; i++)
                {
                    // Tile sample i goes to row i / tw and column i % tw within the tile. For
                    // example, with tw 488, i 500 lands in row 1, column 12.
                    full[(ty * ts + i / tw) * w + tx * ts + i % tw] = (float)tile[i];
                }
            }
        }
        return full;
    }

    /// <summary>
    /// Detects stars on a light frame, writes thumbRoot/stars/{id}.json, hands the summary to
    /// onStars and keeps a detection event in the ring. Returns (candidates, accepted).
    /// </summary>
    internal static Tuple<int, int> computeDetect(string thumbRoot,
        FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
        FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, DetectionEvent[] detRing, object detRingGate,
        FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, string artifactId, ReadOnlyMemory<byte> pixelBytes,
        int width, int height, SampleFormat sfmt, double mad)
    {
        DateTime start = DateTime.UtcNow;
        Stopwatch sw = Stopwatch.StartNew();
        Tuple<CandidateParams, AcceptanceParams> p = resolveStarParams.Invoke(artifactId);
        // Detection decodes every sample again and uses the frame's MAD as the noise level for
        // finding candidates.
        double[] values = Decode.decodeAllSamples(pixelBytes, width * height, sfmt);
        DetectedStar[] candidates = detectCandidatesWithNoise(values, width, height, mad, p.Item1).Item1;
        DetectedStar[] accepted = filterAccepted(p.Item2, candidates);
        StarSummary summary = summarize(accepted);
        string starsDir = Path.Combine(thumbRoot, "stars");
        Directory.CreateDirectory(starsDir);
        var sidecar = new
        {
            width,
            height,
            stars = accepted.Select(s => new[] { s.PosX, s.PosY, s.NetFlux, s.Background, s.Peak, s.Fwhm, s.Hfr, s.Roundness, s.Snr }).ToArray(),
        };
        // A star on a noise-free background has an infinite SNR, written as the literal "Infinity".
        writeAtomic(Path.Combine(starsDir, artifactId + ".json"), JsonSerializer.SerializeToUtf8Bytes(sidecar,
            new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals }));
        // The summary goes to onStars tagged "stage1" and StarsVersion.
        FSharpFunc<string, StarSummary>.InvokeFast(onStars, artifactId, summary, "stage1", StarsVersion);
        DetectionEvent ev = new DetectionEvent(artifactId, start, sw.ElapsedMilliseconds, candidates.Length, accepted.Length);
        // In the ring, next wraps around and count stops at the ring length. For example, with a
        // ring of 64, after 70 events next is 6 and count is 64.
        lock (detRingGate)
        {
            detRing[detRingNext.contents] = ev;
            detRingNext.contents = (detRingNext.contents + 1) % detRing.Length;
            detRingCount.contents = Math.Min(detRingCount.contents + 1, detRing.Length);
        }
        return new Tuple<int, int>(candidates.Length, accepted.Length);
    }

    internal const string StarsVersion = "stars-v1";

    /// <summary>
    /// Queues a build unless one for the id is queued or running; priority is the lane (0
    /// foreground ... 3 speculative).
    /// </summary>
    internal static void EnqueueBuild(ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable,
        object evictGate, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes,
        ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, object evictionGate, FSharpRef<string> cacheRoot,
        FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, FSharpRef<long> cacheBytes,
        FSharpRef<EvictionSummary> lastEviction, FSharpRef<int> workGen, string artifactId, int priority)
    {
        // TryAdd lets only the first caller for an id queue it; others return until
        // cleanupBuildCompletion or similar removal clears inFlight.
        if (inFlight.TryAdd(artifactId, DateTime.UtcNow))
        {
            // Each lane is a stack, so within a lane the most recently queued item is taken first.
            // The item carries the work generation current at enqueue time.
            lanes[priority].Push(new BuildItem(artifactId, priority, workGen.contents));
            // One release per pushed item keeps the semaphore's count in step with the number of
            // queued items.
            pending.Release();
        }
    }

    /// <summary>A build asked for by a reader that already has a cached image (metrics are missing).</summary>
    internal static void enqueuePinnedRead(ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable,
        object evictGate, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes,
        ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending, ConcurrentDictionary<string, byte> foregroundMasters,
        object evictionGate, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes,
        FSharpRef<long> cacheBytes, FSharpRef<EvictionSummary> lastEviction, FSharpRef<int> workGen, string artifactId, int lane)
    {
        // The access stamp is set even when a build for this id is already queued.
        lastAccess[artifactId] = DateTime.UtcNow;
        EnqueueBuild(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, evictionGate, cacheRoot, cacheByteCap,
                     cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, lane);
    }

    /// <summary>A cache miss: the build is queued and the reader is told to come back.</summary>
    internal static TileResult enqueueProbeRead(ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable,
        object evictGate, ConcurrentDictionary<string, DateTime> lastRequested, ConcurrentDictionary<string, DateTime> lastAccess,
        ConcurrentDictionary<string, long> pyramidSizes, ConcurrentStack<BuildItem>[] lanes, SemaphoreSlim pending,
        ConcurrentDictionary<string, byte> foregroundMasters, object evictionGate, FSharpRef<string> cacheRoot,
        FSharpRef<long> cacheByteCap, FSharpRef<long> cacheEvictHeadroomBytes, FSharpRef<long> cacheBytes,
        FSharpRef<EvictionSummary> lastEviction, FSharpRef<int> workGen, string artifactId, int lane)
    {
        // Stamps lastRequested rather than lastAccess, unlike enqueuePinnedRead.
        lastRequested[artifactId] = DateTime.UtcNow;
        EnqueueBuild(inFlight, pinTable, evictGate, lastAccess, pyramidSizes, lanes, pending, evictionGate, cacheRoot, cacheByteCap,
                     cacheEvictHeadroomBytes, cacheBytes, lastEviction, workGen, artifactId, lane);
        return TileResult.Pending;
    }

    internal static void enqueueMetricsBuild(ILogger logger, ComputeGovernor governor, Catalog catalog, string thumbRoot,
        FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats,
        FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
        FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, ConcurrentDictionary<string, byte> metricsInFlight,
        DetectionEvent[] detRing, object detRingGate, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, string artifactId)
    {
        new MetricsTrigger(logger, governor, catalog, thumbRoot, onStats, onStars, resolveStarParams, metricsInFlight, detRing,
                           detRingCount, detRingNext, detRingGate).Invoke(artifactId);
    }

    /// <summary>
    /// Pixel statistics and stars of one frame on a decode slot, at most one run per id at a time.
    /// </summary>
    internal static Task ComputeMetrics(ILogger logger, ComputeGovernor governor, Catalog catalog, string thumbRoot,
        FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, Unit>>> onStats,
        FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, Unit>>>> onStars,
        FSharpFunc<string, Tuple<CandidateParams, AcceptanceParams>> resolveStarParams, ConcurrentDictionary<string, byte> metricsInFlight,
        DetectionEvent[] detRing, object detRingGate, FSharpRef<int> detRingCount, FSharpRef<int> detRingNext, string artifactId)
    {
        FSharpOption<ArtifactRecord> recordOpt = catalog.GetById.Invoke(artifactId);
        // Returns a completed task when there is no record or when a metrics run for this id is
        // already registered in metricsInFlight.
        if (recordOpt == null || !metricsInFlight.TryAdd(artifactId, 0))
        {
            return Task.CompletedTask;
        }
        // The state machine is filled in by hand with every input and the record, then started
        // through its AsyncTaskMethodBuilder, whose Task is returned.
        MetricsStateMachine sm = default;
        sm.logger = logger;
        sm.governor = governor;
        sm.catalog = catalog;
        sm.thumbRoot = thumbRoot;
        sm.onStats = onStats;
        sm.onStars = onStars;
        sm.resolveStarParams = resolveStarParams;
        sm.metricsInFlight = metricsInFlight;
        sm.detRing = detRing;
        sm.detRingGate = detRingGate;
        sm.detRingCount = detRingCount;
        sm.detRingNext = detRingNext;
        sm.artifactId = artifactId;
        sm.Record = recordOpt.Value;
        sm.Data.MethodBuilder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<Unit>.Create();
        sm.Data.MethodBuilder.Start(ref sm);
        return sm.Data.MethodBuilder.Task;
    }

    /// <summary>The work of a metrics run: decode, statistics to onStats, stars for lights.</summary>
    internal static void runMetrics(MetricsJob job)
    {
        FSharpOption<string> path = nativeDescriptor(job.Record);
        if (path == null)
        {
            // An unusable file ends the run without statistics or stars.
            return;
        }
        var (pixels, width, height, sfmt) = decodeFrame(path.Value);
        PixelStats stats = computeStats(pixels, width * height, sfmt);
        FSharpFunc<string, PixelStats>.InvokeFast(job.onStats, job.artifactId, stats, Decode.l0Dimensions(width, height));
        // Stars are detected only when bvd is exactly "Light", compared by ordinal and
        // case-sensitive.
        if (string.Equals(job.Record.bvd, "Light"))
        {
            computeDetect(job.thumbRoot, job.onStars, job.resolveStarParams, job.detRing, job.detRingGate, job.detRingCount,
                          job.detRingNext, job.artifactId, pixels, width, height, sfmt, stats.MAD);
        }
    }

    internal static void cleanupBuildCompletion(ConcurrentDictionary<string, DateTime> inFlight,
        ConcurrentDictionary<string, TaskCompletionSource<Unit>> buildCompletions, ConcurrentDictionary<string, DateTime> lastRequested,
        string artifactId)
    {
        // Removing the id from inFlight lets it be queued again, and any task waiting on its build
        // is cancelled.
        inFlight.TryRemove(artifactId, out _);
        lastRequested.TryRemove(artifactId, out _);
        if (buildCompletions.TryRemove(artifactId, out TaskCompletionSource<Unit> tcs))
        {
            tcs.TrySetCanceled();
        }
    }

    /// <summary>Keeps a build event in the ring and hands it to telemetry; a null outcome marks a shed (drained) item.</summary>
    internal static void recordBuildEvent(ILogger logger, FSharpFunc<BuildEvent, Unit> telemetry, BuildEvent[] ring, object ringGate,
        FSharpRef<long> shedCount, FSharpRef<int> ringCount, FSharpRef<int> ringNext, BuildItem item)
    {
        // Each call counts one shed item and records a "shed" event with zero timings and zero
        // bytes.
        addRef(shedCount, 1);
        pushBuildEvent(logger, telemetry, ring, ringGate, ringCount, ringNext,
                       new BuildEvent(item.itemArtifactId, item.itemLane, "shed", 0L, 0L, 0L, 0L, 0L, 0, DateTime.UtcNow));
    }

    internal static void pushBuildEvent(ILogger logger, FSharpFunc<BuildEvent, Unit> telemetry, BuildEvent[] ring, object ringGate,
        FSharpRef<int> ringCount, FSharpRef<int> ringNext, BuildEvent ev)
    {
        lock (ringGate)
        {
            ring[ringNext.contents] = ev;
            ringNext.contents = (ringNext.contents + 1) % ring.Length;
            ringCount.contents = Math.Min(ringCount.contents + 1, ring.Length);
        }
        // Telemetry runs outside the ring lock, and its failures are only logged at debug level,
        // so they never reach the caller.
        try
        {
            telemetry.Invoke(ev);
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Build telemetry failed.");
        }
    }

    /// <summary>
    /// Removes the least recently used frames (never pinned or building ones) until the cache is
    /// below its cap less the headroom and, when extraBytes is given, that many more bytes are free.
    /// </summary>
    internal static void evictToCap(ILogger logger, FSharpRef<string> cacheRoot, FSharpRef<long> cacheByteCap,
        FSharpRef<long> cacheEvictHeadroomBytes, ConcurrentDictionary<string, DateTime> inFlight, ConcurrentDictionary<string, int> pinTable,
        object evictGate, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes,
        FSharpRef<long> cacheBytes, FSharpRef<EvictionSummary> lastEviction, object evictionGate, long extraBytes)
    {
        // The fast path compares against the full cap, while a run that goes ahead cuts down to
        // the cap less the headroom.
        if (cacheBytes.contents <= cacheByteCap.contents && extraBytes <= 0L)
        {
            return;
        }
        lock (evictGate)
        {
            // For example, with a cap of 10 GB, 1 GB of headroom, 12 GB cached and extraBytes 0,
            // the target is 9 GB; with 8 GB cached and extraBytes 2 GB, it is min(9, 6), which is
            // 6 GB.
            long target = Math.Min(cacheByteCap.contents - cacheEvictHeadroomBytes.contents, cacheBytes.contents - extraBytes);
            LastAccessResolver recency = new LastAccessResolver(lastAccess);
            CacheEntryRemover forget = new CacheEntryRemover(lastAccess, pyramidSizes);
            int removed = 0;
            long freed = 0L;
            // Frames are taken from a snapshot of pyramidSizes, in ascending order of the time
            // LastAccessResolver gives for each id and its folder's last write time.
            foreach (KeyValuePair<string, long> entry in pyramidSizes.ToArray()
                         .OrderBy(kv => recency.Invoke(kv.Key, Directory.GetLastWriteTimeUtc(Path.Combine(tilesDir(cacheRoot), kv.Key)))))
            {
                if (cacheBytes.contents <= target)
                {
                    break;
                }
                // Pinned frames and frames with a build in flight are skipped, so the target may
                // not be reached.
                if (pinTable.ContainsKey(entry.Key) || inFlight.ContainsKey(entry.Key))
                {
                    continue;
                }
                try
                {
                    Directory.Delete(Path.Combine(tilesDir(cacheRoot), entry.Key), true);
                }
                catch (IOException ex)
                {
                    logger.LogDebug(ex, "Eviction of {ArtifactId} failed.", entry.Key);
                    // A folder that fails to delete keeps its bytes counted and its entries kept;
                    // only IOException is caught here.
                    continue;
                }
                forget.Invoke(entry.Key);
                addRef(cacheBytes, -entry.Value);
                removed++;
                freed += entry.Value;
            }
            lock (evictionGate)
            {
                // A summary is recorded even when no frame was removed.
                lastEviction.contents = new EvictionSummary(DateTime.UtcNow, removed, freed, cacheBytes.contents);
            }
        }
    }

    /// <summary>
    /// The default detection settings, with the FWHM range and minimum roundness of the frame's
    /// equipment group where the group sets them.
    /// </summary>
    internal static Tuple<CandidateParams, AcceptanceParams> starParamResolver(Catalog catalog, EquipmentStore equipment, string artifactId)
    {
        Tuple<CandidateParams, AcceptanceParams> defaults = DefaultStarParamsProvider.Instance.Invoke(artifactId);
        FSharpOption<ArtifactRecord> record = catalog.GetById.Invoke(artifactId);
        FSharpOption<StoredEquipmentGroup> group = record == null || record.Value.bwv == null ? null : equipment.TryFindGroup.Invoke(record.Value.bwv.Value);
        StoredStarSettings s = group == null ? null : group.Value.Defaults;
        if (s == null)
        {
            return defaults;
        }
        AcceptanceParams a = defaults.Item2;
        // Only MinFwhm, MaxFwhm and MinRoundness take the group's values where they are set;
        // MinSnr and the candidate parameters stay at the defaults.
        return new Tuple<CandidateParams, AcceptanceParams>(defaults.Item1, new AcceptanceParams(a.MinSnr,
            s.FwhmMinimumPx == null ? a.MinFwhm : s.FwhmMinimumPx.Value,
            s.FwhmMaximumPx == null ? a.MaxFwhm : s.FwhmMaximumPx.Value,
            s.RoundnessMin == null ? a.MinRoundness : s.RoundnessMin.Value));
    }

    /// <summary>
    /// Moves (mode "move") or abandons (any other mode) the tiles under the old root, then points
    /// the cache at the new root. Progress is (phase, files done, files total).
    /// </summary>
    internal static FSharpResult<Unit, string> RelocateCacheCore(ILogger logger, object reloadGate, object runGate, SemaphoreSlim migrationSlim,
        object evictGate, ConcurrentDictionary<string, DateTime> lastAccess, ConcurrentDictionary<string, long> pyramidSizes, string mode,
        string newRoot, IProgress<Tuple<string, long, long>> progress, CancellationToken ct, string oldTiles, string newTiles,
        FSharpRef<string> cacheRoot, FSharpRef<long> cacheBytes, FSharpRef<int> busyCompute, Unit unitVar)
    {
        try
        {
            // runGate is taken before evictGate; other code that takes both locks needs to take
            // them in this order.
            lock (runGate)
            lock (evictGate)
            {
                Directory.CreateDirectory(newTiles);
                if (mode == "move" && Directory.Exists(oldTiles))
                {
                    string[] files = Directory.GetFiles(oldTiles, "*", SearchOption.AllDirectories);
                    for (int i = 0; i < files.Length; i++)
                    {
                        // A cancellation throws here and is caught below as an error result; files
                        // already copied stay in the new folder, and the old tiles are kept.
                        ct.ThrowIfCancellationRequested();
                        string target = Path.Combine(newTiles, Path.GetRelativePath(oldTiles, files[i]));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(files[i], target, true);
                        progress?.Report(new Tuple<string, long, long>("copy", i + 1, files.Length));
                    }
                    // The old tree is deleted only after every file has been copied. Sizes and
                    // access times stay as they were, because the frame ids do not change.
                    Directory.Delete(oldTiles, true);
                }
                else
                {
                    // When the mode is not "move", or there are no old tiles, the cache is
                    // emptied: no sizes, no access times, and a total of 0.
                    lastAccess.Clear();
                    pyramidSizes.Clear();
                    cacheBytes.contents = 0L;
                }
                lock (reloadGate)
                {
                    cacheRoot.contents = newRoot;
                }
            }
            return FSharpResult<Unit, string>.NewOk(null);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Cache relocation to {Root} failed.", newRoot);
            return FSharpResult<Unit, string>.NewError(ex.Message);
        }
        finally
        {
            // The semaphore is released on every path, so the caller must have acquired
            // migrationSlim before calling.
            migrationSlim.Release();
        }
    }
}
