using System;
using System.IO;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        /// <summary>Side of a level-4 catalogue tile in pixels.</summary>
        internal const int CatalogTileSize = 512;

        /// <summary>Path of tile (x, y) of a pyramid level; dir is the cache's tiles folder.</summary>
        internal static string tileCachePath(string dir, string artifactId, int level, int x, int y) =>
            Path.Combine(dir, artifactId, $"L{level}_{x}_{y}.bin");

        /// <summary>Writes through a temporary file and a rename, so readers never see half a file.</summary>
        internal static void writeAtomic(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllBytes(tmp, data);
            File.Move(tmp, path, true);
        }
    }
}
