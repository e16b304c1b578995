using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class Fits
    {
        /// <summary>
        /// Width in bytes of one header card; FindEndCardOffset slices the header in steps of this
        /// size, and parseHeader steps through it 80 bytes at a time.
        /// </summary>
        [global::Microsoft.FSharp.Core.Literal]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal const int cardSize = 80;

        /// <summary>
        /// Block count at which a failed END search becomes an error instead of Ok(None). The scan
        /// itself still covers every complete block supplied.
        /// </summary>
        [global::Microsoft.FSharp.Core.Literal]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal const int maxHeaderBlocks = 1024;

        /// <summary>
        /// Signature text that the 'missing signature' error in FindEndCardOffset quotes.
        /// </summary>
        [global::Microsoft.FSharp.Core.Literal]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal const string magic = "SIMPLE  =";

        /// <summary>
        /// Number of cards FindEndCardOffset tests inside each 2880-byte block. The value comes
        /// from FitsComparers.CardsPerBlock rather than from a constant in this module.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static int cardsPerBlock
        {
            get
            {
                return global::App.Quality2.FitsComparers.CardsPerBlock;
            }
        }

        /// <summary>
        /// Returns Error when the input is not a FITS stream or cannot hold a single block. It
        /// returns Ok(Some n) with the header length rounded up to a block boundary, or Ok(None)
        /// when no END card appears in the complete blocks given. Any trailing partial block is
        /// ignored.
        /// </summary>
        public static FSharpResult<FSharpOption<int>, string> tryHeaderLength(ReadOnlyMemory<byte> src)
        {
            if ((src.Length < 2880))
            {
                return FSharpResult<FSharpOption<int>, string>.NewError("At least one complete 2880-byte FITS header block is required.");
            }

            return Fits.FindEndCardOffset(src, null);
        }

        /// <summary>
        /// Splits the text after a card's '= ' indicator into a value and a comment. Quoted strings
        /// are unescaped; other values are split at the first '/'.
        /// </summary>
        internal static global::System.Tuple<string, string> parseValue(string rest)
        {
            // Skips leading blanks so that a quote after padding is still recognised as the start
            // of a string.
            var i = 0;
            while (((i < rest.Length) && (rest[i] == ' ')))
            {
                i = (i + 1);
            }

            if (((i < rest.Length) && (rest[i] == '\'')))
            {
                var sb = new StringBuilder();
                i = (i + 1);
                bool closed = false;

                // A doubled quote stands for one literal quote and does not close the string. For
                // example, 'IT''S  ' / c yields the value IT'S and the comment c. If the text ends
                // before a closing quote, the loop stops and keeps what it has collected.
                while (((!closed) && (i < rest.Length)))
                {
                    if ((rest[i] == '\''))
                    {
                        if ((((i + 1) < rest.Length) && (rest[i + 1] == '\'')))
                        {
                            sb.Append('\'');
                            i = (i + 2);
                        }
                        else
                        {
                            i = (i + 1);
                            closed = true;
                        }
                    }
                    else
                    {
                        sb.Append(rest[i]);
                        i = (i + 1);
                    }
                }

                // The comment is searched only after the closing quote, so a '/' inside the string
                // stays part of the value. When i has reached the end, SliceText returns an empty
                // remainder and the comment is empty.
                var remainder = Fits.SliceText(rest, i, (rest.Length - 1));
                var ri = remainder.IndexOf('/');
                var comment = (ri >= 0) ? remainder.Substring(ri + 1).Trim() : "";
                // Trailing blanks inside the quotes are dropped, but leading blanks are kept.
                return new global::System.Tuple<string, string>(sb.ToString().TrimEnd(), comment);
            }

            return Fits.SplitValueAndComment(rest, null);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static void parseCard(string card, List<global::FensaTor.PreProcessing.FitsKeyword> keywords, List<string> history)
        {
            var name = Fits.SliceText(card, 0, 7).TrimEnd();
            if ((name.Length == 0))
            {
                return;
            }

            Fits.AddKeywordOrHistory(card, keywords, history, name, null);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpOption<string> firstKeyword(FSharpList<global::FensaTor.PreProcessing.FitsKeyword> keywords, string name)
        {
            var pick = global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.FitsKeyword, FSharpOption<string>>.FromConverter(k => (!string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase)) ? null : FSharpOption<string>.Some(k.Value));
            return ListModule.TryPick(pick, keywords);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpResult<long, string> requiredInt(FSharpList<global::FensaTor.PreProcessing.FitsKeyword> keywords, string name)
        {
            var valued = Fits.firstKeyword(keywords, name);
            if ((valued != null))
            {
                var v = valued.Value;
                long i = default(long);
                if (long.TryParse(v, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out i))
                {
                    return FSharpResult<long, string>.NewOk(i);
                }

                return FSharpResult<long, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("FITS header is missing a valid %s keyword.")).Invoke(name));
            }

            return FSharpResult<long, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("FITS header is missing a valid %s keyword.")).Invoke(name));
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static FSharpOption<double> floatKeyword(FSharpList<global::FensaTor.PreProcessing.FitsKeyword> keywords, string name)
        {
            FSharpOption<double> result;
            var valued = Fits.firstKeyword(keywords, name);
            if ((valued != null))
            {
                var v = valued.Value;
                double d = default(double);
                // Fortran-style D exponents are rewritten to E before parsing, so 1.5D3 parses as
                // 1500.
                if (double.TryParse(v.Replace('D', 'E').Replace('d', 'e'), global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out d))
                {
                    result = FSharpOption<double>.Some(d);
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static FSharpResult<FitsHeader, string> buildHeader(FSharpList<global::FensaTor.PreProcessing.FitsKeyword> keywords, FSharpList<string> history, long headerLength)
        {
            FSharpResult<FitsHeader, string> result;
            var bitpixResult = Fits.requiredInt(keywords, "BITPIX");
            if (bitpixResult.IsError)
            {
                result = FSharpResult<FitsHeader, string>.NewError(bitpixResult.ErrorValue);
            }
            else
            {
                var bitpix = (int)bitpixResult.ResultValue;
                switch (bitpix)
                {
                    case 8:
                    case 16:
                    case 32:
                    case -32:
                    case -64:
                    {
                        var naxisResult = Fits.requiredInt(keywords, "NAXIS");
                        if (naxisResult.IsError)
                        {
                            result = FSharpResult<FitsHeader, string>.NewError(naxisResult.ErrorValue);
                        }
                        else
                        {
                            result = Fits.CreateHeaderFromKeywords(keywords, history, headerLength, bitpix, naxisResult, null);
                        }

                        break;
                    }

                    default:
                    {
                        result = FSharpResult<FitsHeader, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Unsupported BITPIX %d; supported: 8, 16, 32, -32, -64.")).Invoke(bitpix));
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the header length, parses every card before END into keywords and history, then
        /// builds a FitsHeader. Running out of bytes before END is an error here, even though
        /// tryHeaderLength reports it as Ok(None).
        /// </summary>
        public static FSharpResult<FitsHeader, string> parseHeader(ReadOnlyMemory<byte> src)
        {
            var lengthResult = Fits.tryHeaderLength(src);
            if (lengthResult.IsError)
            {
                return FSharpResult<FitsHeader, string>.NewError(lengthResult.ErrorValue);
            }

            if ((lengthResult.ResultValue == null))
            {
                return FSharpResult<FitsHeader, string>.NewError("FITS header END card not found within the supplied bytes.");
            }

            var headerLength = lengthResult.ResultValue.Value;
            // headerLength is a whole number of 2880-byte blocks that lie inside src, so each
            // 80-byte slice in the loop stays in bounds.
            var span = src.Span;
            var keywords = new List<global::FensaTor.PreProcessing.FitsKeyword>();
            var history = new List<string>();
            var offset = 0;
            var finished = false;

            // The loop stops at the END card. Cards after it, up to the block boundary, are never
            // parsed.
            while (((!finished) && (offset < headerLength)))
            {
                var card = span.Slice(offset, 80);
                if (Fits.isEndCard(card))
                {
                    finished = true;
                }
                else
                {
                    // Cards are decoded as ASCII and added in file order, which is what
                    // firstKeyword relies on for its first-match rule.
                    Fits.parseCard(System.Text.Encoding.ASCII.GetString(card), keywords, history);
                }

                offset = (offset + 80);
            }

            return Fits.buildHeader(SeqModule.ToList(keywords), SeqModule.ToList(history), headerLength);
        }

        /// <summary>
        /// Computes how many bytes the primary data array takes: NAXIS1 × NAXIS2 × |BITPIX|/8. For
        /// example, 4096 × 4096 with BITPIX -64 gives 16,777,216 × 8 = 134,217,728 bytes. Fewer
        /// than two axes, or a zero or negative NAXIS1 or NAXIS2, falls through to the NAXIS &lt; 2
        /// error.
        /// </summary>
        public static FSharpResult<int, string> dataByteCount(FitsHeader header)
        {
            var naxisValues = header.NAXIS;
            if (((naxisValues.TailOrNull != null) && (naxisValues.TailOrNull.TailOrNull != null)))
            {
                var naxis1 = naxisValues.HeadOrDefault;
                var naxis2 = naxisValues.TailOrNull.HeadOrDefault;
                if (((naxis1 > 0L) && (naxis2 > 0L)))
                {
                    var extraAxes = naxisValues.TailOrNull.TailOrNull;
                    // Any axis beyond the second must have size 1. Index 0 of extraAxes is NAXIS3,
                    // which is why the message adds 3: NAXIS3 = 3 is reported as 'NAXIS3 = 3'.
                    var nonUnitAxis = ListModule.TryFindIndex<long>(global::Microsoft.FSharp.Core.FSharpFunc<long, bool>.FromConverter(size => size != 1L), extraAxes);
                    if ((nonUnitAxis != null))
                    {
                        var axisIndex = nonUnitAxis.Value;
                        var failure = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<long, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<long, string>>, Unit, string, string, global::System.Tuple<int, long>>("Only monochrome 2-D primary images are supported (NAXIS%d = %d)."));
                        return FSharpResult<int, string>.NewError(FSharpFunc<int, long>.InvokeFast<string>(failure, axisIndex + 3, ListModule.Item<long>(axisIndex, extraAxes)));
                    }

                    // Each axis is limited to int range before the two are multiplied, so the long
                    // product cannot overflow. The pixel count is checked first, and then the byte
                    // count on the next check.
                    if (((naxis1 > 2147483647L) || (naxis2 > 2147483647L) || ((naxis1 * naxis2) > 2147483647L)))
                    {
                        return FSharpResult<int, string>.NewError("Image data array exceeds the supported size.");
                    }

                    var dataBytes = naxis1 * naxis2 * (Math.Abs(header.BITPIX) / 8);
                    if ((dataBytes > 2147483647L))
                    {
                        return FSharpResult<int, string>.NewError("Image data array exceeds the supported size.");
                    }

                    return FSharpResult<int, string>.NewOk((int)(dataBytes));
                }
            }

            return FSharpResult<int, string>.NewError("Only 2-D primary images are supported (NAXIS < 2).");
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        internal static byte[] decodeUInt32(global::System.ReadOnlySpan<byte> span, int width, int height, double bzero, double bscale, FSharpOption<long> blank, bool bottomUp)
        {
            var output = new byte[((width * height) * 4)];
            var hasBlank = blank != null;
            var blankValue = Operators.DefaultArg(blank, 0L);

            for (int y = 0; y <= (height - 1); y++)
            {
                int source_y;
                if (bottomUp)
                {
                    source_y = (height - 1) - y;
                }
                else
                {
                    source_y = y;
                }

                var sourceBase = source_y * width * 4;
                var destBase = y * width * 4;

                for (int x = 0; x <= (width - 1); x++)
                {
                    var rawSigned = BinaryPrimitives.ReadInt32BigEndian(span.Slice(sourceBase + (x * 4), 4));
                    uint sampleBits;
                    // BLANK is compared against the stored integer before scaling. Matching pixels
                    // become 0.
                    if ((hasBlank && (blankValue == rawSigned)))
                    {
                        sampleBits = (uint)0;
                    }
                    else
                    {
                        // The physical value is rounded and then clamped to the uint range. With
                        // BZERO 2147483648 and BSCALE 1, a raw -2147483648 maps to 0 and a raw -1
                        // maps to 2147483647. Negative results clamp to 0.
                        var unsignedPhysical = Math.Clamp(Math.Round(bzero + (bscale * rawSigned)), (double)0, (double)uint.MaxValue);
                        sampleBits = (uint)unsignedPhysical;
                    }

                    var destIndex = destBase + (x * 4);
                    // The lowest byte is written first, so each sample ends up little-endian
                    // whatever the host's byte order.
                    unchecked
                    {
                        output[destIndex] = (byte)sampleBits;
                        output[destIndex + 1] = (byte)(sampleBits >> 8);
                        output[destIndex + 2] = (byte)(sampleBits >> 16);
                        output[destIndex + 3] = (byte)(sampleBits >> 24);
                    }
                }
            }

            return output;
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
        internal static FSharpResult<byte[], string> decodeFloat32(global::System.ReadOnlySpan<byte> span, int width, int height, double bzero, double bscale, bool bottomUp)
        {
            // When the scaling is the identity, the raw float is stored directly rather than
            // passing through double arithmetic.
            var hasOriginalScale = (bzero == 0.0) && (bscale == 1.0);
            var raw = new float[(width * height)];

            for (int y = 0; y <= (height - 1); y++)
            {
                int source_y;
                if (bottomUp)
                {
                    source_y = (height - 1) - y;
                }
                else
                {
                    source_y = y;
                }

                var sourceBase = source_y * width * 4;
                var destBase = y * width;

                for (int x = 0; x <= (width - 1); x++)
                {
                    var rawBits = BinaryPrimitives.ReadInt32BigEndian(span.Slice(sourceBase + (x * 4), 4));
                    var rawValue = BitConverter.Int32BitsToSingle(rawBits);
                    raw[destBase + x] = hasOriginalScale ? rawValue : (float)(bzero + (bscale * rawValue));
                }
            }

            // The maximum starts at 0, so an image whose finite values are all zero or negative,
            // or that has no pixels, passes 0 to rangeScale.
            var maximum = 0.0f;

            for (int index = 0; index <= (raw.Length - 1); index++)
            {
                var value = raw[index];
                if ((float.IsFinite(value) && (value > maximum)))
                {
                    maximum = value;
                }
            }

            var scaleResult = Fits.rangeScale(maximum);
            FSharpResult<byte[], string> result;
            // An error from rangeScale becomes the decode error, and no pixel data is returned.
            if (scaleResult.IsError)
            {
                result = FSharpResult<byte[], string>.NewError(scaleResult.ErrorValue);
            }
            else
            {
                var scale = (float)scaleResult.ResultValue;

                for (int index_1 = 0; index_1 <= (raw.Length - 1); index_1++)
                {
                    raw[index_1] = float.IsFinite(raw[index_1]) ? (raw[index_1] * scale) : 0.0f;
                }

                var output = new byte[(raw.Length * 4)];
                // BlockCopy copies the floats' in-memory bytes, so the output uses the host's
                // native byte order rather than the file's big-endian order.
                global::System.Buffer.BlockCopy(raw, 0, output, 0, output.Length);
                result = FSharpResult<byte[], string>.NewOk(output);
            }

            return result;
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
        internal static FSharpResult<byte[], string> decodeFloat64(global::System.ReadOnlySpan<byte> span, int width, int height, double bzero, double bscale, bool bottomUp)
        {
            var hasOriginalScale = (bzero == 0.0) && (bscale == 1.0);
            var raw = new double[(width * height)];

            for (int y = 0; y <= (height - 1); y++)
            {
                int source_y;
                if (bottomUp)
                {
                    source_y = (height - 1) - y;
                }
                else
                {
                    source_y = y;
                }

                var sourceBase = source_y * width * 8;
                var destBase = y * width;

                for (int x = 0; x <= (width - 1); x++)
                {
                    var rawBits = BinaryPrimitives.ReadInt64BigEndian(span.Slice(sourceBase + (x * 8), 8));
                    var rawValue = BitConverter.Int64BitsToDouble(rawBits);
                    raw[destBase + x] = hasOriginalScale ? rawValue : (bzero + (bscale * rawValue));
                }
            }

            // As in decodeFloat32, the maximum starts at 0 and only finite values can raise it.
            var maximum = 0.0;

            for (int index = 0; index <= (raw.Length - 1); index++)
            {
                var value = raw[index];
                if ((double.IsFinite(value) && (value > maximum)))
                {
                    maximum = value;
                }
            }

            var scaleResult = Fits.rangeScale(maximum);
            FSharpResult<byte[], string> result;
            if (scaleResult.IsError)
            {
                result = FSharpResult<byte[], string>.NewError(scaleResult.ErrorValue);
            }
            else
            {
                var scale = scaleResult.ResultValue;

                for (int index = 0; index <= (raw.Length - 1); index++)
                {
                    raw[index] = double.IsFinite(raw[index]) ? (raw[index] * scale) : 0.0;
                }

                var output = new byte[(raw.Length * 8)];
                // The doubles' raw memory bytes are copied, so the output is in the host's native
                // byte order.
                global::System.Buffer.BlockCopy(raw, 0, output, 0, output.Length);
                result = FSharpResult<byte[], string>.NewOk(output);
            }

            return result;
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpResult<FitsImage, string> decodeImage(FitsHeader header, ReadOnlyMemory<byte> data)
        {
            var byteCount = Fits.dataByteCount(header);
            FSharpResult<FitsImage, string> result;
            if (byteCount.IsError)
            {
                result = FSharpResult<FitsImage, string>.NewError(byteCount.ErrorValue);
            }
            else
            {
                var requiredBytes = byteCount.ResultValue;
                if ((data.Length < requiredBytes))
                {
                    result = FSharpResult<FitsImage, string>.NewError("Truncated FITS file: the data array is shorter than the header geometry requires.");
                }
                else
                {
                    result = Fits.DecodeSamples(header, data, null);
                }
            }

            return result;
        }

        internal static FSharpResult<FSharpOption<int>, string> FindEndCardOffset(ReadOnlyMemory<byte> src, Unit unitVar)
        {
            if (!Fits.hasMagic(src.Span))
            {
                return FSharpResult<FSharpOption<int>, string>.NewError("Not a FITS file: missing 'SIMPLE  =' signature.");
            }

            var span = src.Span;
            // Integer division drops a trailing partial block, so a header split across it counts
            // as not yet found.
            var blockCount = src.Length / 2880;
            int found = -1;
            var block = 0;

            while (((found < 0) && (block < blockCount)))
            {
                var card = 0;

                while (((found < 0) && (card < Fits.cardsPerBlock)))
                {
                    if (Fits.isEndCard(span.Slice((block * 2880) + (card * cardSize), cardSize)))
                    {
                        found = (block + 1) * 2880;
                    }

                    card = (card + 1);
                }

                block = (block + 1);
            }

            // Whenever END was found, found is at least 2880, so this test separates found from
            // the -1 sentinel.
            if ((found > 0))
            {
                return FSharpResult<FSharpOption<int>, string>.NewOk(FSharpOption<int>.Some(found));
            }

            // With fewer than maxHeaderBlocks blocks scanned, Ok(None) leaves the caller free to
            // retry with more bytes. At or beyond that count, it is a hard error.
            if ((blockCount >= maxHeaderBlocks))
            {
                return FSharpResult<FSharpOption<int>, string>.NewError("FITS header END card not found within the supported header size.");
            }

            return FSharpResult<FSharpOption<int>, string>.NewOk(null);
        }

        /// <summary>
        /// Splits unquoted value text at the first '/' and trims both parts. For example, '  16 /
        /// bits' gives ('16', 'bits'). With no '/', the comment is empty.
        /// </summary>
        internal static Tuple<string, string> SplitValueAndComment(string rest, Unit unitVar)
        {
            Tuple<string, string> result;
            var commentStart = rest.IndexOf('/');
            var valueText = ((commentStart < 0) ? rest : Fits.SliceText(rest, 0, commentStart - 1)).Trim();
            var commentText = (commentStart < 0) ? "" : Fits.SliceText(rest, commentStart + 1, (rest.Length - 1)).Trim();
            result = new global::System.Tuple<string, string>(valueText, commentText);
            return result;
        }

        /// <summary>
        /// Routes one card by name. HISTORY text from column 8 on is kept, with trailing blanks
        /// trimmed and empty lines skipped. COMMENT cards, and any card without '= ' in columns
        /// 8–9, are dropped. All other cards become keywords whose value text starts at column 10.
        /// </summary>
        internal static void AddKeywordOrHistory(string card, List<global::FensaTor.PreProcessing.FitsKeyword> keywords, List<string> history, string name, Unit unitVar)
        {
            string valueText;
            if (string.Equals(name, "HISTORY"))
            {
                var value = Fits.SliceText(card, 8, card.Length - 1).TrimEnd();
                if ((value.Length > 0))
                {
                    history.Add(value);
                }
            }
            else if (string.Equals(name, "COMMENT"))
            {
            }
            else if (((card[8] != '=') || (card[9] != ' ')))
            {
            }
            else
            {
                var valued = Fits.parseValue(Fits.SliceText(card, 10, card.Length - 1));
                valueText = valued.Item1;
                var comment = valued.Item2;
                keywords.Add(new global::FensaTor.PreProcessing.FitsKeyword(name, valueText, comment));
            }
        }

        /// <summary>
        /// Reads NAXIS1 to NAXISn in order. It conses each value onto acc and reverses once at the
        /// end, so the result runs NAXIS1 first. The first missing or unparsable axis stops the
        /// loop and is reported. With naxis 0, the result is an empty list.
        /// </summary>
        internal static FSharpResult<FSharpList<long>, string> ReadNaxisValues(FSharpList<global::FensaTor.PreProcessing.FitsKeyword> keywords, int naxis, int axis, FSharpList<long> acc)
        {
            while ((axis <= naxis))
            {
                var axisResult = Fits.requiredInt(keywords, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("NAXIS%d")).Invoke(axis));
                if (axisResult.IsError)
                {
                    return FSharpResult<FSharpList<long>, string>.NewError(axisResult.ErrorValue);
                }

                acc = FSharpList<long>.Cons(axisResult.ResultValue, acc);
                axis = (axis + 1);
            }

            return FSharpResult<FSharpList<long>, string>.NewOk(ListModule.Reverse(acc));
        }

        /// <summary>
        /// matchValue must be an Ok result, since its value is read without checking. buildHeader
        /// passes it only after ruling out Error.
        /// </summary>
        internal static FSharpResult<FitsHeader, string> CreateHeaderFromKeywords(FSharpList<global::FensaTor.PreProcessing.FitsKeyword> keywords, FSharpList<string> history, long headerLength, int bitpix, FSharpResult<long, string> matchValue, Unit unitVar)
        {
            var naxisCount = matchValue.ResultValue;
            var axisCount = (int)(naxisCount);
            FSharpResult<FitsHeader, string> result;
            // The axis count must be between 0 and 999 before any per-axis keywords are read.
            if ((axisCount < 0) || (axisCount > 999))
            {
                result = FSharpResult<FitsHeader, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Invalid NAXIS %d.")).Invoke(axisCount));
                return result;
            }

            var axesResult = Fits.ReadNaxisValues(keywords, axisCount, 1, FSharpList<long>.Empty);
            if (axesResult.IsError)
            {
                result = FSharpResult<FitsHeader, string>.NewError(axesResult.ErrorValue);
            }
            else
            {
                var naxis = axesResult.ResultValue;
                FSharpOption<long> blank;
                // A BLANK value that will not parse as an integer is treated as absent rather than
                // as an error.
                var blankText = Fits.firstKeyword(keywords, "BLANK");
                if (blankText != null)
                {
                    var v = blankText.Value;
                    long i = default(long);
                    if (long.TryParse(v, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out i))
                    {
                        blank = FSharpOption<long>.Some(i);
                    }
                    else
                    {
                        blank = null;
                    }
                }
                else
                {
                    blank = null;
                }

                // BZERO and BSCALE default to 0 and 1, so that raw samples are used unchanged.
                // ROWORDER is stored as raw text, and DecodeSamples interprets it later.
                result = FSharpResult<FitsHeader, string>.NewOk(new global::FensaTor.PreProcessing.FitsHeader(bitpix, naxis, Operators.DefaultArg(Fits.floatKeyword(keywords, "BZERO"), 0.0), Operators.DefaultArg(Fits.floatKeyword(keywords, "BSCALE"), 1.0), blank, Fits.firstKeyword(keywords, "ROWORDER"), keywords, history, headerLength));
            }

            return result;
        }

        /// <summary>
        /// Picks a decoder from BITPIX and wraps its bytes with the matching SampleFormat tag. The
        /// integer decoders always succeed. The float decoders can fail through rangeScale.
        /// </summary>
        internal static FSharpResult<FitsImage, string> DecodeSamples(FitsHeader header, ReadOnlyMemory<byte> data, Unit unitVar)
        {
            int width;
            int height;
            var naxisList = header.NAXIS;

            // Width is NAXIS1 and height is NAXIS2. With fewer than two axes, both are 0.
            // decodeImage's dataByteCount check rejects that case before this point.
            if (((naxisList.TailOrNull != null) && (naxisList.TailOrNull.TailOrNull != null)))
            {
                width = (int)(naxisList.HeadOrDefault);
                height = (int)(naxisList.TailOrNull.HeadOrDefault);
            }
            else
            {
                width = 0;
                height = 0;
            }

            // Rows are flipped only when ROWORDER is BOTTOM-UP, ignoring case. Any other value, or
            // no ROWORDER at all, keeps file order.
            var flipped = (header.ROWORDER != null) && string.Equals(header.ROWORDER.Value, "BOTTOM-UP", StringComparison.OrdinalIgnoreCase);
            var span = data.Span;

            FSharpResult<Tuple<SampleFormat, byte[]>, string> samples;
            switch (header.BITPIX)
            {
                case -64:
                {
                    var decoded = Fits.decodeFloat64(span, width, height, header.BZERO, header.BSCALE, flipped);
                    samples = decoded.IsError
                        ? FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewError(decoded.ErrorValue)
                        : FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewOk(new global::System.Tuple<SampleFormat, byte[]>(SampleFormat.Float64, decoded.ResultValue));
                    break;
                }

                case -32:
                {
                    var decoded = Fits.decodeFloat32(span, width, height, header.BZERO, header.BSCALE, flipped);
                    samples = decoded.IsError
                        ? FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewError(decoded.ErrorValue)
                        : FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewOk(new global::System.Tuple<SampleFormat, byte[]>(SampleFormat.Float32, decoded.ResultValue));
                    break;
                }

                case 8:
                {
                    samples = FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewOk(new global::System.Tuple<SampleFormat, byte[]>(SampleFormat.UInt8, Fits.decodeUInt8(span, width, height, header.BZERO, header.BSCALE, header.BLANK, flipped)));
                    break;
                }

                case 16:
                {
                    samples = FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewOk(new global::System.Tuple<SampleFormat, byte[]>(SampleFormat.UInt16, Fits.decodeUInt16(span, width, height, header.BZERO, header.BSCALE, header.BLANK, flipped)));
                    break;
                }

                case 32:
                {
                    samples = FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewOk(new global::System.Tuple<SampleFormat, byte[]>(SampleFormat.UInt32, Fits.decodeUInt32(span, width, height, header.BZERO, header.BSCALE, header.BLANK, flipped)));
                    break;
                }

                default:
                {
                    samples = FSharpResult<Tuple<SampleFormat, byte[]>, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Unsupported BITPIX %d.")).Invoke(header.BITPIX));
                    break;
                }
            }

            FSharpResult<FitsImage, string> result;
            if (samples.IsError)
            {
                result = FSharpResult<FitsImage, string>.NewError(samples.ErrorValue);
            }
            else
            {
                var values = samples.ResultValue.Item2;
                var format = samples.ResultValue.Item1;
                result = FSharpResult<FitsImage, string>.NewOk(new global::FensaTor.PreProcessing.FitsImage(width, height, format, values));
            }

            return result;
        }

        /// <summary>
        /// Returns the substring from start to finish with both ends inclusive, after clamping
        /// start to at least 0 and finish to the last index. For example, ('abc', 2, 5) gives 'c',
        /// and ('abc', 3, 2) or an empty text gives an empty string instead of throwing.
        /// </summary>
        private static string SliceText(string text, int start, int finish)
        {
            var first = (start >= 0) ? start : 0;
            var last = (finish < text.Length) ? finish : (text.Length - 1);
            var length = (last - first) + 1;
            return (length <= 0) ? string.Empty : text.Substring(first, length);
        }
    }
}
