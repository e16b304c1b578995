using System;
using System.Buffers.Binary;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static partial class Fits
    {
        /// <summary>True when the data starts with the 'SIMPLE  =' card name.</summary>
        internal static bool hasMagic(ReadOnlySpan<byte> span)
        {
            if (span.Length < magic.Length)
            {
                return false;
            }

            for (int i = 0; i < magic.Length; i++)
            {
                if (span[i] != (byte)magic[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>An END card: "END" followed by blanks up to column 80.</summary>
        internal static bool isEndCard(ReadOnlySpan<byte> card80)
        {
            if (card80.Length < 3 || card80[0] != (byte)'E' || card80[1] != (byte)'N' || card80[2] != (byte)'D')
            {
                return false;
            }

            for (int i = 3; i < card80.Length; i++)
            {
                if (card80[i] != (byte)' ')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Factor that brings float samples onto the 0..65535 DN range the statistics histogram
        /// covers: data normalised to [0, 1] is stretched by 65535, data already in DN is kept,
        /// and data beyond 65535 is compressed so that its maximum lands on 65535.
        /// </summary>
        internal static FSharpResult<double, string> rangeScale(double max)
        {
            if (!double.IsFinite(max))
            {
                return FSharpResult<double, string>.NewError("Float image data has no finite maximum.");
            }

            if (max <= 1.0)
            {
                return FSharpResult<double, string>.NewOk(65535.0);
            }

            return FSharpResult<double, string>.NewOk(max <= 65535.0 ? 1.0 : 65535.0 / max);
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        internal static byte[] decodeUInt8(ReadOnlySpan<byte> span, int width, int height, double bzero, double bscale, FSharpOption<long> blank, bool bottomUp)
        {
            var output = new byte[width * height];
            var hasBlank = blank != null;
            var blankValue = Operators.DefaultArg(blank, 0L);
            // BITPIX 8 is unsigned in FITS, so no offset is needed unless BZERO says so.
            var plain = bzero == 0.0 && bscale == 1.0;

            for (int y = 0; y <= height - 1; y++)
            {
                var sourceBase = (bottomUp ? (height - 1) - y : y) * width;
                var destBase = y * width;
                for (int x = 0; x <= width - 1; x++)
                {
                    var raw = span[sourceBase + x];
                    if (hasBlank && blankValue == raw)
                    {
                        output[destBase + x] = 0;
                    }
                    else
                    {
                        output[destBase + x] = plain ? raw : (byte)Math.Clamp(Math.Round(bzero + (bscale * raw)), 0.0, 255.0);
                    }
                }
            }

            return output;
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        internal static byte[] decodeUInt16(ReadOnlySpan<byte> span, int width, int height, double bzero, double bscale, FSharpOption<long> blank, bool bottomUp)
        {
            var output = new byte[(width * height) * 2];
            var hasBlank = blank != null;
            var blankValue = Operators.DefaultArg(blank, 0L);

            for (int y = 0; y <= height - 1; y++)
            {
                var sourceBase = (bottomUp ? (height - 1) - y : y) * width * 2;
                var destBase = y * width * 2;
                for (int x = 0; x <= width - 1; x++)
                {
                    var rawSigned = BinaryPrimitives.ReadInt16BigEndian(span.Slice(sourceBase + (x * 2), 2));
                    // With the usual BZERO 32768 a raw -32768 becomes 0 and a raw 32767 65535;
                    // values outside the ushort range saturate.
                    ushort sample = (hasBlank && blankValue == rawSigned)
                        ? (ushort)0
                        : (ushort)Math.Clamp(Math.Round(bzero + (bscale * rawSigned)), 0.0, 65535.0);
                    BinaryPrimitives.WriteUInt16LittleEndian(new Span<byte>(output, destBase + (x * 2), 2), sample);
                }
            }

            return output;
        }
    }
}
