using System;
using System.Buffers.Binary;

namespace FensaTor.PreProcessing
{
    public static partial class Statistics
    {
        /// Histogram bin of a sample: the value rounded to a whole DN and clamped to 0..65535
        /// (NaN lands in bin 0).
        public static int binOf(double v)
        {
            if (!(v > 0.0)) return 0;
            if (v >= 65535.0) return 65535;
            return (int)Math.Round(v);
        }

        /// UInt16 pixels (little-endian) straight into an exact 65536-bin histogram.
        public static PixelStats computeStatsUInt16(ReadOnlyMemory<byte> pixelBytes, int n)
        {
            var span = pixelBytes.Span;
            int[] hist = new int[65536];
            for (int i = 0; i < n; i++)
                hist[BinaryPrimitives.ReadUInt16LittleEndian(span.Slice(i * 2, 2))] += 1;
            return StatsFromHistogram(n, hist);
        }
    }
}
