/*
 * Reads only the header of a FITS or XISF frame into a FrameHeader holding size, channel count,
 * sample format, keywords and history, and picks the reader from the file extension. readFits
 * reads a larger and larger prefix of the file until the header's end is found, then parses the
 * keywords and axes. readXisf reads the header through XisfHeaderReader and uses only the first
 * image. Read and parse failures come back as error results carrying CatalogScan's user-facing
 * messages. The keyword and history helpers then query a parsed header, matching names and words
 * without regard to case.
 */
using System;
using System.IO;
using System.Linq;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XisfLib.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// What the catalogue reads from a frame file, FITS or XISF: image geometry, sample format,
    /// the FITS keywords and the HISTORY lines.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FrameHeader
    {
        internal int btf;
        internal int btg;
        internal int bth;
        internal SampleFormat bti;
        /// <summary>
        /// For XISF files this list holds no HISTORY cards, because readXisf moves those into
        /// history.
        /// </summary>
        internal FSharpList<FitsKeyword> keywords;
        internal FSharpList<string> history;

        public FrameHeader(int width, int height, int channels, SampleFormat format, FSharpList<FitsKeyword> keywords, FSharpList<string> history)
        {
            btf = width;
            btg = height;
            bth = channels;
            bti = format;
            this.keywords = keywords;
            this.history = history;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<FitsKeyword> Keywords => keywords;

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<string> History => history;
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class FrameFormats
    {
        /// <summary>
        /// Entries are lower-case and include the leading dot, as Path.GetExtension returns them;
        /// isSupportedExtension lowercases its argument before comparing.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpList<string> supportedExtensions { get; } =
            ListModule.OfArray(new[] { ".fits", ".fit", ".fts", ".xisf" });

        /// <summary>
        /// A null extension gives false. ".FITS" is accepted, but "fits" without the dot is not.
        /// </summary>
        public static bool isSupportedExtension(string ext) =>
            ext != null && supportedExtensions.Contains(ext.ToLowerInvariant());

        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static FSharpOption<FitsKeyword> findKeyword(string name, FrameHeader header)
        {
            // The first keyword whose name matches, ignoring case, wins, so a repeated keyword
            // returns its earliest occurrence.
            FitsKeyword k = header.keywords.FirstOrDefault(kw => string.Equals(kw.Name, name, StringComparison.OrdinalIgnoreCase));
            return k is null ? null : FSharpOption<FitsKeyword>.Some(k);
        }

        /// <summary>The keyword's value with FITS string quotes removed and blanks trimmed; an empty value is None.</summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static FSharpOption<string> kwValue(string name, FrameHeader header)
        {
            FSharpOption<FitsKeyword> k = findKeyword(name, header);
            // A missing keyword and a keyword with no value both give None.
            if (k is null || k.Value.Value is null)
                return null;
            // Trimmed before and after stripQuotes, so blanks both outside and inside the quotes
            // are dropped. A value made only of quotes and blanks ends up empty and returns None.
            string v = CatalogScan.stripQuotes(k.Value.Value.Trim()).Trim();
            return v.Length == 0 ? null : FSharpOption<string>.Some(v);
        }

        /// <summary>
        /// This is a substring match that ignores case, so a line naming ImageIntegration counts as
        /// Integration. Null lines, which readXisf can produce, are skipped.
        /// </summary>
        static bool historyMentions(FrameHeader h, string word) =>
            h.history.Any(line => line != null && line.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);

        public static bool hasIntegrationHistory(FrameHeader h) => historyMentions(h, "Integration");

        public static bool hasCalibrationHistory(FrameHeader h) => historyMentions(h, "Calibration");

        /// <summary>
        /// Maps FITS BITPIX. Any value other than 8, 16, 32 and -32, including -64, is read as
        /// Float64.
        /// </summary>
        static SampleFormat ofBitpix(int bitpix) => bitpix switch
        {
            8 => SampleFormat.UInt8,
            16 => SampleFormat.UInt16,
            32 => SampleFormat.UInt32,
            -32 => SampleFormat.Float32,
            _ => SampleFormat.Float64,
        };

        /// <summary>
        /// Names match case-sensitively. An unknown name gives None, which readXisf reports as a
        /// read error.
        /// </summary>
        static FSharpOption<SampleFormat> ofXisfName(string name) => name switch
        {
            "UInt8" => FSharpOption<SampleFormat>.Some(SampleFormat.UInt8),
            "UInt16" => FSharpOption<SampleFormat>.Some(SampleFormat.UInt16),
            "UInt32" => FSharpOption<SampleFormat>.Some(SampleFormat.UInt32),
            "Float32" => FSharpOption<SampleFormat>.Some(SampleFormat.Float32),
            "Float64" => FSharpOption<SampleFormat>.Some(SampleFormat.Float64),
            _ => null,
        };

        /// <summary>Reads a frame's header; the error is the user-facing text of CatalogScan.</summary>
        public static FSharpResult<FrameHeader, string> readHeader(string path) =>
            string.Equals(Path.GetExtension(path), ".xisf", StringComparison.OrdinalIgnoreCase) ? readXisf(path) : readFits(path);

        static FSharpResult<FrameHeader, string> readFits(string path)
        {
            try
            {
                using Stream fs = StorageSource.openRead(path);
                // The header is read in growing prefixes until its END card is found.
                int want = 2880 * 4;
                // Example: the first pass reads 11520 bytes (four 2880-byte blocks). While the end
                // of the header is not found, the size grows to 46080, 184320, 737280 and then
                // 2949120. After that fifth read, want has reached the 2880 × 1024 cap and the
                // frame is rejected.
                while (true)
                {
                    // Each pass rereads from offset 0, up to want or the file length, whichever is
                    // smaller; a file shorter than want is read whole in one pass.
                    var buf = new byte[(int)Math.Min(want, fs.Length)];
                    fs.Position = 0;
                    // ReadAtLeast without throwing lets a short stream end the read early, and mem
                    // covers only the bytes actually read.
                    int got = fs.ReadAtLeast(buf, buf.Length, throwOnEndOfStream: false);
                    var mem = new ReadOnlyMemory<byte>(buf, 0, got);
                    FSharpResult<FSharpOption<int>, string> len = Fits.tryHeaderLength(mem);
                    if (len.IsError)
                        return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyFitsReadError);
                    if (len.ResultValue == null)
                    {
                        // Gives up once the whole file has been read without finding the end of
                        // the header, or once the size cap is reached.
                        if (got >= fs.Length || want >= 2880 * 1024)
                            return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyFitsReadError);
                        want *= 4;
                        continue;
                    }
                    FSharpResult<FitsHeader, string> parsed = Fits.parseHeader(mem);
                    if (parsed.IsError)
                        return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyFitsReadError);
                    FitsHeader h = parsed.ResultValue;
                    long[] axes = h.NAXIS.ToArray();
                    // Width and height need at least two axes. A third axis, when present, gives
                    // the channel count; otherwise there is one channel.
                    if (axes.Length < 2)
                        return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyFitsReadError);
                    int channels = axes.Length >= 3 ? (int)axes[2] : 1;
                    return FSharpResult<FrameHeader, string>.NewOk(new FrameHeader((int)axes[0], (int)axes[1], channels, ofBitpix(h.BITPIX), h.Keywords, h.History));
                }
            }
            catch (Exception)
            {
                // Any exception, including I/O errors while opening or reading, maps to the same
                // FITS read message.
                return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyFitsReadError);
            }
        }

        static FSharpResult<FrameHeader, string> readXisf(string path)
        {
            XisfHeader header;
            try
            {
                // Only the header read is guarded here; its errors give FriendlyReadError.
                using (Stream s = StorageSource.openRead(path))
                    header = XisfHeaderReader.Read(s);
            }
            catch (Exception)
            {
                return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyReadError);
            }
            // A file with no image gives FriendlyNoImage; when there are several, only the first
            // is described.
            if (header.Images.Count == 0)
                return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyNoImage);
            XisfImageHeader image = header.Images[0];
            FSharpOption<SampleFormat> format = ofXisfName(image.SampleFormat);
            if (format == null)
                return FSharpResult<FrameHeader, string>.NewError(CatalogScan.FriendlyReadError);
            // HISTORY cards are removed from keywords, so they appear only in history.
            var keywords = image.Keywords.Where(k => !string.Equals(k.Name, "HISTORY", StringComparison.OrdinalIgnoreCase))
                .Select(k => new FitsKeyword(k.Name, k.Value, k.Comment));
            // XISF keeps a HISTORY card's text in its comment (the value is empty).
            var history = image.Keywords.Where(k => string.Equals(k.Name, "HISTORY", StringComparison.OrdinalIgnoreCase))
                .Select(k => string.IsNullOrEmpty(k.Value) ? k.Comment : k.Value);
            return FSharpResult<FrameHeader, string>.NewOk(new FrameHeader(image.Width, image.Height, image.Channels, format.Value,
                ListModule.OfSeq(keywords), ListModule.OfSeq(history)));
        }
    }
}
