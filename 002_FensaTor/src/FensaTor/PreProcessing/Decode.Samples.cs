using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static partial class Decode
    {
        /// <summary>
        /// Sample `index` of a decoded buffer as a double. Integer samples are little-endian (as
        /// Fits.decodeImage writes them); float samples are in host byte order.
        /// </summary>
        public static double readSample(ReadOnlyMemory<byte> src, int index, SampleFormat fmt)
        {
            var span = src.Span;
            switch (fmt.Tag)
            {
                case SampleFormat.Tags.UInt8:
                    return span[index];
                case SampleFormat.Tags.UInt16:
                    return BinaryPrimitives.ReadUInt16LittleEndian(span.Slice(index * 2, 2));
                case SampleFormat.Tags.UInt32:
                    return BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(index * 4, 4));
                case SampleFormat.Tags.Float32:
                    return MemoryMarshal.Read<float>(span.Slice(index * 4, 4));
                default:
                    return MemoryMarshal.Read<double>(span.Slice(index * 8, 8));
            }
        }

        /// <summary>Same as readSample, narrowed to float.</summary>
        public static float readSampleF32(ReadOnlyMemory<byte> src, int index, SampleFormat fmt)
        {
            return fmt.Tag == SampleFormat.Tags.Float32
                ? MemoryMarshal.Read<float>(src.Span.Slice(index * 4, 4))
                : (float)readSample(src, index, fmt);
        }

        /// <summary>
        /// Size of pyramid level 1. Each level halves the one above with integer division: level 4
        /// is the full frame, 3 is w/2, 2 is w/4 and 1 is w/8 (never below one pixel).
        /// </summary>
        public static Tuple<int, int> l1Dimensions(int width, int height)
        {
            return new Tuple<int, int>(Math.Max(1, width / 8), Math.Max(1, height / 8));
        }

        /// <summary>Size of pyramid level 0 (the thumbnail), half of level 1: w/16 by h/16.</summary>
        public static Tuple<int, int> l0Dimensions(int width, int height)
        {
            return new Tuple<int, int>(Math.Max(1, width / 16), Math.Max(1, height / 16));
        }
    }
}
