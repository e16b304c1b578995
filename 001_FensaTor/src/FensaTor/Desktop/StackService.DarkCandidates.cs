using System;
using System.Collections.Concurrent;
using System.IO;
using FensaTor.PreProcessing;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary>
    /// Hot-pixel candidate maps of a dark master, one byte per pixel, built lazily per level-4 tile
    /// (DarkTileLazyFactory) from the dark's cached Float32 tiles with PixelRepair.darkDefectCandidates.
    /// </summary>
    internal sealed class DarkCandidateTileCache
    {
        private readonly ConcurrentDictionary<(string, int, int), Lazy<byte[]>> tiles = new();
        internal readonly string cacheDir;
        internal readonly int width;
        internal readonly int height;
        internal readonly double kDark;

        internal DarkCandidateTileCache(string cacheDir, int width, int height, double kDark)
        {
            this.cacheDir = cacheDir; this.width = width; this.height = height; this.kDark = kDark;
        }

        internal byte[] build(string darkId, int tileSize, int tileX, int tileY)
        {
            double[] dark = Integration.decompressTile(SampleFormat.Float32, File.ReadAllBytes(tileCachePath(cacheDir, darkId, 4, tileX, tileY)));
            int tileW = Math.Min(width - tileX * tileSize, tileSize);
            return PixelRepair.darkDefectCandidates(kDark, dark, tileW, dark.Length / tileW, 1);
        }

        /// <summary> Copies the candidate flags of [x0, x1) × [y0, y1) into buf (row-major, x1 - x0 wide). </summary>
        internal void GatherCandidates(string darkId, int tileSize, int x0, int y0, int x1, int y1, byte[] buf) =>
            gatherTiles((tx, ty) => tiles.GetOrAdd((darkId, tx, ty), new DarkTileLazyFactory(this, darkId, tileSize, ty, tx).Invoke).Value,
                tileSize, width, height, x0, y0, x1, y1, buf);
    }
}
