/*
 * Writes small FITS files (ASCII header cards plus big-endian samples) to temp folders and reads
 * them back through Fits.parseHeader and Fits.decodeImage. The checks cover keyword parsing, the
 * BZERO shift into unsigned 16-bit, bottom-up rows, BLANK and NaN samples, float scaling and the
 * error text for malformed input. Header and Int16Data are internal so CloudSourceTests and
 * StackTests build their frames with them. The second class checks Classification and the figures
 * Statistics computes, both in one pass and streamed.
 */
using System.Buffers.Binary;
using System.Text;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;
using Xunit;

namespace FensaTor.Tests;

// Reading a frame: a small FITS file written here is parsed into its header and pixels.
public class FitsTests
{
    // One 80-character card per entry, padded to whole 2880-byte blocks.
    internal static byte[] Header(params string[] cards)
    {
        // END is appended as the last card, and each card is padded (not truncated) to 80
        // characters. The text is then padded with spaces to a multiple of 2880; 13 cards, for
        // example, take 1040 characters and fill one block.
        var text = new StringBuilder();
        foreach (var c in cards.Append("END")) text.Append(c.PadRight(80));
        while (text.Length % 2880 != 0) text.Append(' ');
        return Encoding.ASCII.GetBytes(text.ToString());
    }

    internal static byte[] Int16Data(params short[] values)
    {
        var data = new byte[values.Length * 2];
        // Big-endian, as FITS stores samples: -1 becomes FF FF and 100 becomes 00 64.
        for (int i = 0; i < values.Length; i++) BinaryPrimitives.WriteInt16BigEndian(data.AsSpan(i * 2), values[i]);
        return data;
    }

    // Writes the file, reads it back and decodes it the way a frame is read: header, then the data after it.
    static (FitsHeader, FSharpResult<FitsImage, string>) ReadFile(byte[] header, byte[] data)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "frame.fits");
        File.WriteAllBytes(path, header.Concat(data).ToArray());
        var bytes = File.ReadAllBytes(path);
        var parsed = Fits.parseHeader(bytes);
        Assert.True(parsed.IsOk, parsed.IsError ? parsed.ErrorValue : "");
        var h = parsed.ResultValue;
        return (h, Fits.decodeImage(h, bytes.AsMemory((int)h.HeaderLength)));
    }

    static ushort U16(FitsImage img, int i) => BinaryPrimitives.ReadUInt16LittleEndian(img.Data.AsSpan(i * 2));

    [Fact]
    public void A_16_bit_frame_is_parsed_into_header_keywords_and_offset_pixels()
    {
        var header = Header("SIMPLE  =                    T", "BITPIX  =                   16", "NAXIS   =                    2",
            "NAXIS1  =                    3", "NAXIS2  =                    2", "BZERO   =                32768",
            "BSCALE  =                    1", "IMAGETYP= 'Light Frame'        / frame kind", "OBJECT  = 'O''Brien field'",
            "EXPTIME =                300.0", "HISTORY  Calibrated", "COMMENT ignored");
        var (h, decoded) = ReadFile(header, Int16Data(-32768, -32767, 0, 100, 32767, -1));

        Assert.Equal(16, h.BITPIX);
        Assert.Equal(new long[] { 3, 2 }, h.NAXIS);
        Assert.Equal(2880, h.HeaderLength);
        Assert.Equal(32768.0, h.BZERO);
        // The quotes and trailing spaces around the value are dropped, and the text after the
        // slash becomes the comment.
        Assert.Contains(h.Keywords, k => k.Name == "IMAGETYP" && k.Value == "Light Frame" && k.Comment == "frame kind");
        Assert.Contains(h.Keywords, k => k.Name == "OBJECT" && k.Value == "O'Brien field");
        // The keyword takes the first eight columns, so the text kept starts with the second space
        // of "HISTORY  Calibrated".
        Assert.Equal(new[] { " Calibrated" }, h.History);
        Assert.DoesNotContain(h.Keywords, k => k.Name == "COMMENT");

        var img = decoded.ResultValue;
        Assert.Equal((3, 2), (img.Width, img.Height));
        Assert.Equal(SampleFormat.UInt16, img.Format);
        // BZERO 32768 shifts each signed sample: -32768 to 0, -32767 to 1, 0 to 32768, 100 to
        // 32868, 32767 to 65535 and -1 to 32767.
        Assert.Equal(new ushort[] { 0, 1, 32768, 32868, 65535, 32767 }, Enumerable.Range(0, 6).Select(i => U16(img, i)));
        Assert.Equal("UInt16", SampleFormatModule.formatName(img.Format));
    }

    [Fact]
    public void Bottom_up_rows_are_flipped_and_blank_pixels_become_zero()
    {
        var header = Header("SIMPLE  =                    T", "BITPIX  =                   16", "NAXIS   =                    2",
            "NAXIS1  =                    2", "NAXIS2  =                    2", "BLANK   =                   -7",
            "ROWORDER= 'BOTTOM-UP'");
        var (h, decoded) = ReadFile(header, Int16Data(1, 2, -7, 4));
        // The file holds rows (1, 2) and (-7, 4). BLANK turns -7 into 0, and the bottom-up flip
        // puts the last row first, giving 0, 4, 1, 2; without BZERO the other samples keep their
        // values.
        Assert.Equal(new ushort[] { 0, 4, 1, 2 }, Enumerable.Range(0, 4).Select(i => U16(decoded.ResultValue, i)));
    }

    [Fact]
    public void Normalised_float_frames_are_brought_onto_the_16_bit_range()
    {
        var header = Header("SIMPLE  =                    T", "BITPIX  =                  -32", "NAXIS   =                    2",
            "NAXIS1  =                    2", "NAXIS2  =                    1");
        var data = new byte[8];
        BinaryPrimitives.WriteSingleBigEndian(data.AsSpan(0), 0.5f);
        BinaryPrimitives.WriteSingleBigEndian(data.AsSpan(4), float.NaN);
        var (_, decoded) = ReadFile(header, data);
        var img = decoded.ResultValue;
        Assert.Equal(SampleFormat.Float32, img.Format);
        // 0.5 is scaled by 65535 to 32767.5, and the NaN sample reads as 0.
        Assert.Equal(32767.5, Decode.readSample(img.Data, 0, img.Format), 3);
        Assert.Equal(0.0, Decode.readSample(img.Data, 1, img.Format));
    }

    [Fact]
    public void Broken_files_are_reported_not_decoded()
    {
        var notFits = Header("SIMPLEX =                    T");
        // A first card that does not begin with "SIMPLE  =" is rejected with this text.
        Assert.Equal("Not a FITS file: missing 'SIMPLE  =' signature.", Fits.parseHeader(notFits).ErrorValue);

        // No END in the bytes read so far: more bytes may complete the header.
        var open = Encoding.ASCII.GetBytes("SIMPLE  =                    T".PadRight(2880));
        // An incomplete header is an Ok with no length, not an error.
        Assert.Null(Fits.tryHeaderLength(open).ResultValue);

        var cube = Fits.parseHeader(Header("SIMPLE  =                    T", "BITPIX  =                    8", "NAXIS   =                    3",
            "NAXIS1  =                    2", "NAXIS2  =                    2", "NAXIS3  =                    3")).ResultValue;
        // The three-plane header parses, and decoding refuses it; the 12 bytes are 2 × 2 × 3
        // one-byte samples.
        Assert.Equal("Only monochrome 2-D primary images are supported (NAXIS3 = 3).", Fits.decodeImage(cube, new byte[12]).ErrorValue);

        var (_, truncated) = ReadFile(Header("SIMPLE  =                    T", "BITPIX  =                   16", "NAXIS   =                    2",
            "NAXIS1  =                    4", "NAXIS2  =                    4"), Int16Data(1, 2, 3));
        // A 4 by 4 image needs 32 data bytes, and only 6 follow the header.
        Assert.StartsWith("Truncated FITS file", truncated.ErrorValue);

        Assert.StartsWith("Unsupported BITPIX 64", Fits.parseHeader(Header("SIMPLE  =                    T", "BITPIX  =                   64", "NAXIS   =                    0")).ErrorValue);
    }
}

// The catalogue's frame kind and its pixel statistics.
public class ClassificationAndStatisticsTests
{
    [Theory]
    [InlineData("Light Frame", false, false, "Frame", "Light")]
    [InlineData("BIAS", false, false, "Frame", "Bias")]
    [InlineData("Dark Frame", true, false, "Master", "Dark")]
    [InlineData("Flat Field", false, true, "Master", "Flat")]
    [InlineData("Focus", false, false, "Unknown", "Unknown")]
    public void Each_frame_kind_is_classified(string imageType, bool nCombine, bool integrated, string category, string subtype)
    {
        // The flags turn a dark or flat into a Master. An image type the classifier does not know,
        // or no type at all even with both flags set, gives Unknown.
        var names = Classification.names(Classification.classify(FSharpOption<string>.Some(imageType), nCombine, integrated));
        Assert.Equal((category, subtype), (names.Item1, names.Item2));
        Assert.Equal(("Unknown", "Unknown"), Classification.names(Classification.classify(null, true, true)).ToValueTuple());
    }

    [Fact]
    public void Sixteen_bit_statistics_are_exact_and_match_the_streaming_accumulator()
    {
        ushort[] px = { 10, 20, 20, 30, 1000 };
        var bytes = new byte[px.Length * 2];
        for (int i = 0; i < px.Length; i++) BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(i * 2), px[i]);

        var s = Statistics.computeStats(bytes, px.Length, SampleFormat.UInt16);
        // Mean 1080 / 5 = 216; median 20. The absolute deviations from the median are 10, 0, 0,
        // 10, 980, and their median, 10, is the MAD.
        Assert.Equal((10.0, 1000.0, 216.0, 20.0, 10.0), (s.Min, s.Max, s.Mean, s.Median, s.MAD));
        // The squared distances from 216 sum to 768520; dividing by 5 and taking the root gives
        // 392.05.
        Assert.Equal(392.05, s.StdDev, 2);

        // 65536 histogram bins, one per 16-bit value; min starts at double.MaxValue and max at
        // double.MinValue so the first sample sets both.
        var acc = new Statistics.StatsAccumulator(new int[65536], 0, double.MaxValue, double.MinValue, 0.0, 0.0, 0.0);
        foreach (var v in px) Statistics.addSample(acc, v);
        Assert.Equal(s, Statistics.finalizeStats(acc, SampleFormat.UInt16));
    }

    [Fact]
    public void Float_statistics_take_median_and_mad_from_the_histogram()
    {
        float[] px = { 1.4f, 2.6f, 3.0f, 7.0f };
        var bytes = new byte[16];
        Buffer.BlockCopy(px, 0, bytes, 0, 16);
        var s = Statistics.computeStats(bytes, 4, SampleFormat.Float32);
        Assert.Equal(1.4, s.Min, 5);
        Assert.Equal(7.0, s.Max, 5);
        // The mean uses the raw values, 14 / 4 = 3.5. The binned deviations from median 3 are 2,
        // 0, 0, 4, whose median, 1, is the MAD.
        Assert.Equal(3.5, s.Mean, 5);
        // Samples land in whole-DN bins 1, 3, 3, 7.
        Assert.Equal((3.0, 1.0), (s.Median, s.MAD));
    }

    [Fact]
    public void Median_and_mad_of_calibrated_values_cover_negative_levels()
    {
        // The result matches the first five values only: -5, -3, 2, 4, 100 have median 2, and
        // deviations 7, 5, 0, 2, 98 give MAD 5. With the sixth value, 0.0, the median would be 1.
        var (median, mad) = Statistics.medianMadF64(new[] { -5.0, -3.0, 2.0, 4.0, 100.0, 0.0 }, 5);
        Assert.Equal((2.0, 5.0), (median, mad));
    }
}
