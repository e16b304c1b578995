using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using FensaTor.PreProcessing;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        /// <summary>A decoded level-4 tile: its samples (decoded on first use), their size and last use tick.</summary>
        internal sealed class DecodedTileEntry
        {
            internal readonly Lazy<double[]> Data;
            internal readonly long Bytes;
            internal long LastUsed;

            internal DecodedTileEntry(Lazy<double[]> data, long bytes, long lastUsed)
            {
                Data = data;
                Bytes = bytes;
                LastUsed = lastUsed;
            }
        }

        /// <summary>
        /// Decoded level-4 tiles shared by the stacking workers, keyed by (artifact, column, row),
        /// holding at most capacity bytes; the least recently used tiles go first.
        /// </summary>
        internal sealed class DecodedTileCache
        {
            internal readonly long capacity;
            internal readonly ConcurrentDictionary<(string, int, int), DecodedTileEntry> entries = new ConcurrentDictionary<(string, int, int), DecodedTileEntry>();
            internal long currentBytes;
            internal long hits;
            internal long misses;
            internal long tick;

            internal DecodedTileCache(long capacity)
            {
                this.capacity = capacity;
            }

            /// <summary>
            /// Copies the region [x0, x1) x [y0, y1) of an artifact's level 4 into buf (row-major,
            /// x1 - x0 wide) from its cached tiles; parts outside the image are left as they are.
            /// </summary>
            internal void GatherRegion(string cacheDir, string artifactId, int tileSize, SampleFormat fmt, int width, int height,
                                       int x0, int y0, int x1, int y1, double[] buf)
            {
                CachedTileGetter tile = new CachedTileGetter(this, cacheDir, artifactId, tileSize, fmt, width, height);
                gatherTiles(tile.Invoke, tileSize, width, height, x0, y0, x1, y1, buf);
                if (Interlocked.Read(ref currentBytes) > capacity)
                {
                    foreach (var entry in entries.OrderBy(EntryTickSelector.Instance.Invoke))
                    {
                        if (Interlocked.Read(ref currentBytes) <= capacity)
                        {
                            break;
                        }
                        drop(entry.Key);
                    }
                }
            }

            /// <summary>Removes one tile, if still cached, and its bytes from the total.</summary>
            internal void drop((string, int, int) key)
            {
                if (entries.TryRemove(key, out DecodedTileEntry removed))
                {
                    Interlocked.Add(ref currentBytes, -removed.Bytes);
                }
            }
        }

        /// <summary>Drops the decoded tiles of an artifact whose file was rewritten.</summary>
        internal static void forgetDecodedTiles(string artifactId)
        {
            foreach (DecodedTileCache cache in new[] { masterTileCache, labSourceTileCache })
            {
                foreach (var key in cache.entries.Keys.Where(k => k.Item1 == artifactId))
                {
                    cache.drop(key);
                }
            }
        }

        /// <summary>
        /// Copies the region [x0, x1) x [y0, y1) of a width x height level into buf (row-major,
        /// x1 - x0 wide) from its tiles, tileOf(column, row) giving one; parts outside the level
        /// are left as they are.
        /// </summary>
        internal static void gatherTiles<T>(Func<int, int, T[]> tileOf, int tileSize, int width, int height,
                                            int x0, int y0, int x1, int y1, T[] buf)
        {
            int regionW = x1 - x0;
            int yEnd = Math.Min(y1, height), xEnd = Math.Min(x1, width);
            for (int ty = Math.Max(0, y0) / tileSize; ty * tileSize < yEnd; ty++)
            {
                for (int tx = Math.Max(0, x0) / tileSize; tx * tileSize < xEnd; tx++)
                {
                    T[] tile = tileOf(tx, ty);
                    int tileW = Math.Min((tx + 1) * tileSize, width) - tx * tileSize;
                    int xa = Math.Max(x0, tx * tileSize), xb = Math.Min(xEnd, (tx + 1) * tileSize);
                    for (int y = Math.Max(y0, ty * tileSize); y < Math.Min(yEnd, (ty + 1) * tileSize); y++)
                    {
                        Array.Copy(tile, (y - ty * tileSize) * tileW + (xa - tx * tileSize), buf, (y - y0) * regionW + (xa - x0), xb - xa);
                    }
                }
            }
        }

        /// <summary>Sample buffers for the stacking workers, from the shared pool.</summary>
        internal static class BufferPool
        {
            internal static double[] rent(int n) => u.ac.Desktop.StackService.DoubleBufferPool.Rent(n);

            internal static void returnBuf(double[] buf) => u.ac.Desktop.StackService.DoubleBufferPool.Return(buf);
        }

        /// <summary>Decoded master tiles (calibration masters).</summary>
        internal static DecodedTileCache masterTileCache => u.ac.Desktop.StackService.MasterTileCache;

        /// <summary>Decoded tiles of the light frames being integrated.</summary>
        internal static DecodedTileCache labSourceTileCache => u.ac.Desktop.StackService.LabSourceTileCache;
    }
}
