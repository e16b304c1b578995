/*
 * Cuts one image-pyramid level into compressed tiles and prepares the next level. The generate
 * methods run LevelTiles, which walks the tile grid row by row, copies each sub-rectangle with
 * CutTile, encodes it with the caller's function and Brotli-compresses the bytes. The returned
 * thunk box-averages the same buffer with Halve or HalveF32. Calling again with that buffer at
 * max(1, w/2) by max(1, h/2) yields the next level.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    /// <summary>
    /// Cuts a pyramid level into square tiles and encodes samples for the tile cache. Tiles are
    /// (column, row, Brotli-compressed bytes); a level's next buffer is the level box-averaged to
    /// half its width and height.
    /// </summary>
    public static class Tiling
    {
        public static byte[] compressBrotliWith(CompressionLevel level, byte[] data)
        {
            using MemoryStream output = new MemoryStream();
            // Brotli writes its final block only when this stream is disposed, so the block must
            // close before ToArray; leaveOpen keeps output readable after that disposal.
            using (BrotliStream brotli = new BrotliStream(output, level, leaveOpen: true))
            {
                brotli.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        /// <summary>Samples rounded and clamped to 0..65535, little-endian.</summary>
        public static byte[] toUint16Bytes(double[] samples)
        {
            byte[] bytes = new byte[samples.Length * 2];
            for (int i = 0; i < samples.Length; i++)
            {
                double v = Math.Round(samples[i]);
                // Math.Round rounds halves to even (2.5 → 2, 3.5 → 4); -3.2 becomes 0 and 70000
                // becomes 65535. NaN fails both comparisons, so it needs its own test to reach 0
                // instead of falling through to the cast.
                ushort u = v <= 0.0 || double.IsNaN(v) ? (ushort)0 : v >= 65535.0 ? ushort.MaxValue : (ushort)v;
                BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(i * 2, 2), u);
            }
            return bytes;
        }

        /// <summary>
        /// Same rounding and clamping as toUint16Bytes, for float32 samples.
        /// </summary>
        public static byte[] toUint16BytesF32(float[] samples)
        {
            byte[] bytes = new byte[samples.Length * 2];
            for (int i = 0; i < samples.Length; i++)
            {
                float v = MathF.Round(samples[i]);
                ushort u = v <= 0f || float.IsNaN(v) ? (ushort)0 : v >= 65535f ? ushort.MaxValue : (ushort)v;
                BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(i * 2, 2), u);
            }
            return bytes;
        }

        /// <summary>The first n samples as float32 in host byte order.</summary>
        public static byte[] toFloat32BytesN(double[] samples, int n)
        {
            // n must not exceed samples.Length; later samples are ignored. Narrowing to float32
            // keeps about seven significant digits.
            byte[] bytes = new byte[n * 4];
            for (int i = 0; i < n; i++)
            {
                // The span is exactly four bytes, so the write can't fall short; byte order is the
                // host's, unlike the explicit little-endian uint16 encoders.
                BitConverter.TryWriteBytes(bytes.AsSpan(i * 4, 4), (float)samples[i]);
            }
            return bytes;
        }

        /// <summary>
        /// Copies tile (tx, ty) from a row-major buffer w wide, one Array.Copy per row. Edge tiles
        /// are clipped: w = 1000, tileSize = 256, tx = 3 gives x0 = 768 and tw = 232.
        /// </summary>
        private static T[] CutTile<T>(T[] src, int w, int h, int tileSize, int tx, int ty)
        {
            int x0 = tx * tileSize;
            int y0 = ty * tileSize;
            int tw = Math.Min(tileSize, w - x0);
            int th = Math.Min(tileSize, h - y0);
            T[] tile = new T[tw * th];
            for (int y = 0; y < th; y++)
            {
                Array.Copy(src, (y0 + y) * w + x0, tile, y * tw, tw);
            }
            return tile;
        }

        /// <summary>
        /// Ceiling division counts partial tiles: (1000 + 255) / 256 = 4 columns. Being an
        /// iterator, nothing runs until enumeration, and each enumeration repeats all the cutting,
        /// encoding and compression.
        /// </summary>
        private static IEnumerable<Tuple<int, int, byte[]>> LevelTiles<T>(CompressionLevel level, T[] src, int w, int h, FSharpFunc<T[], byte[]> encode, int tileSize)
        {
            int cols = (w + tileSize - 1) / tileSize;
            int rows = (h + tileSize - 1) / tileSize;
            for (int ty = 0; ty < rows; ty++)
            {
                for (int tx = 0; tx < cols; tx++)
                {
                    yield return new Tuple<int, int, byte[]>(tx, ty,
                        compressBrotliWith(level, encode.Invoke(CutTile(src, w, h, tileSize, tx, ty))));
                }
            }
        }

        /// <summary>2x2 box average of a w x h buffer into (w/2) x (h/2), at least one pixel.</summary>
        private static double[] Halve(double[] src, int w, int h)
        {
            // Output (x, y) averages sources (2x..2x+1, 2y..2y+1). An odd last column or row is
            // dropped: w = 5 gives nw = 2 and column 4 is never read. At width 1 the clamps make
            // sx1 equal sx, so each pixel is averaged with itself.
            int nw = Math.Max(1, w / 2);
            int nh = Math.Max(1, h / 2);
            double[] dst = new double[nw * nh];
            for (int y = 0; y < nh; y++)
            {
                for (int x = 0; x < nw; x++)
                {
                    int sx = Math.Min(2 * x, w - 1), sy = Math.Min(2 * y, h - 1);
                    int sx1 = Math.Min(sx + 1, w - 1), sy1 = Math.Min(sy + 1, h - 1);
                    dst[y * nw + x] = (src[sy * w + sx] + src[sy * w + sx1] + src[sy1 * w + sx] + src[sy1 * w + sx1]) / 4.0;
                }
            }
            return dst;
        }

        /// <summary>
        /// Float32 version of Halve with the same indexing, clamping and odd-size behaviour.
        /// </summary>
        private static float[] HalveF32(float[] src, int w, int h)
        {
            int nw = Math.Max(1, w / 2);
            int nh = Math.Max(1, h / 2);
            float[] dst = new float[nw * nh];
            for (int y = 0; y < nh; y++)
            {
                for (int x = 0; x < nw; x++)
                {
                    int sx = Math.Min(2 * x, w - 1), sy = Math.Min(2 * y, h - 1);
                    int sx1 = Math.Min(sx + 1, w - 1), sy1 = Math.Min(sy + 1, h - 1);
                    dst[y * nw + x] = (src[sy * w + sx] + src[sy * w + sx1] + src[sy1 * w + sx] + src[sy1 * w + sx1]) / 4f;
                }
            }
            return dst;
        }

        /// <summary>
        /// The tiles of a w x h level (encoded and compressed in full before returning) and a thunk
        /// giving the next level's buffer.
        /// </summary>
        public static Tuple<IEnumerable<Tuple<int, int, byte[]>>, FSharpFunc<Unit, double[]>> generateLevelWithNextBufF64With(
            CompressionLevel level, double[] src, int w, int h, FSharpFunc<double[], byte[]> encode, int tileSize)
        {
            // The List runs the iterator exactly once, so later enumerations don't redo the work.
            // The thunk captures src, w and h and runs Halve only when invoked, allocating a new
            // array on each call.
            List<Tuple<int, int, byte[]>> tiles = new List<Tuple<int, int, byte[]>>(LevelTiles(level, src, w, h, encode, tileSize));
            return new Tuple<IEnumerable<Tuple<int, int, byte[]>>, FSharpFunc<Unit, double[]>>(
                tiles, FuncConvert.FromFunc<Unit, double[]>(_ => Halve(src, w, h)));
        }

        /// <summary>
        /// Float32 counterpart, halving with HalveF32.
        /// </summary>
        public static Tuple<IEnumerable<Tuple<int, int, byte[]>>, FSharpFunc<Unit, float[]>> generateLevelWithNextBufF32With(
            CompressionLevel level, float[] src, int w, int h, FSharpFunc<float[], byte[]> encode, int tileSize)
        {
            List<Tuple<int, int, byte[]>> tiles = new List<Tuple<int, int, byte[]>>(LevelTiles(level, src, w, h, encode, tileSize));
            return new Tuple<IEnumerable<Tuple<int, int, byte[]>>, FSharpFunc<Unit, float[]>>(
                tiles, FuncConvert.FromFunc<Unit, float[]>(_ => HalveF32(src, w, h)));
        }
    }
}
