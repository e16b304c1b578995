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
        internal void GatherCandidates(string darkId, int tileSize, int x0, int y0, int x1, int y1, byte[] buf)
        {
            int regionW = x1 - x0;
            int yEnd = Math.Min(y1, height), xEnd = Math.Min(x1, width);
            for (int ty = Math.Max(0, y0) / tileSize; ty * tileSize < yEnd; ty++)
            {
                for (int tx = Math.Max(0, x0) / tileSize; tx * tileSize < xEnd; tx++)
                {
                    byte[] flags = tiles.GetOrAdd((darkId, tx, ty), new DarkTileLazyFactory(this, darkId, tileSize, ty, tx).Invoke).Value;
                    int tileW = Math.Min((tx + 1) * tileSize, width) - tx * tileSize;
                    int xa = Math.Max(x0, tx * tileSize), xb = Math.Min(xEnd, (tx + 1) * tileSize);
                    for (int y = Math.Max(y0, ty * tileSize); y < Math.Min(yEnd, (ty + 1) * tileSize); y++)
                    {
                        Array.Copy(flags, (y - ty * tileSize) * tileW + (xa - tx * tileSize), buf, (y - y0) * regionW + (xa - x0), xb - xa);
                    }
                }
            }
        }
    }
}
