/*
 * Helpers for writing a stacked result: they turn per-source catalog metadata into FITS keywords
 * for an XISF header and stack one output tile at a time. Metadata helpers apply an F# selector to
 * every source record and drop sources with no value. They then reduce the rest to a single agreed
 * value, an average, or the earliest or latest date, and fall back to an empty string or None when
 * there is nothing to report. StackTile reads cached source tiles, optionally subtracts a bias
 * frame, normalizes, combines and writes one Brotli-compressed output tile, while updating the
 * shared byte counter on the ComputeGovernor. Comparison and histogram-bin helpers for
 * AlignedSource, SingleTileResult and PreClampAccumulator close the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;
using XisfLib.Core;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        /// <summary>
        /// Writes two keywords from the night dates: EFNIGHT holds the latest date and EFNIGHT0 the
        /// earliest, each as a quoted yyyy-MM-dd string. For example, nights 2 and 5 of a month
        /// give EFNIGHT '...-05' and EFNIGHT0 '...-02'. A null or empty array throws before
        /// anything is added, so the keyword list is never left half written.
        /// </summary>
        internal static void AddNightKeywords(List<XisfCoreElement> keywords, DateTime[] efNights, Unit unitVar)
        {
            if (efNights == null)
            {
                throw new ArgumentNullException("array");
            }
            if (efNights.Length == 0)
            {
                throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }
            // DateTime.Compare looks only at ticks and ignores Kind, so mixing UTC and local
            // values still compares raw clock readings.
            DateTime latest = efNights[0];
            for (int i = 1; i < efNights.Length; i++)
            {
                DateTime night = efNights[i];
                if (DateTime.Compare(night, latest) > 0)
                {
                    latest = night;
                }
            }
            // The quotes are added by hand and the date text has no apostrophe, so no escaping is
            // needed here, unlike AddStringKeyword.
            keywords.Add(new XisfFitsKeyword("EFNIGHT", string.Concat(new string[]
            {
                "'",
                latest.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                "'"
            }), "", null));
            DateTime earliest = efNights[0];
            for (int i = 1; i < efNights.Length; i++)
            {
                DateTime night = efNights[i];
                if (DateTime.Compare(night, earliest) < 0)
                {
                    earliest = night;
                }
            }
            keywords.Add(new XisfFitsKeyword("EFNIGHT0", string.Concat(new string[]
            {
                "'",
                earliest.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                "'"
            }), "", null));
        }

        internal static void AddStringKeyword(List<XisfCoreElement> keywords, string name, string value, string comment)
        {
            // FITS string values escape an embedded apostrophe by doubling it, so O'Neil becomes
            // 'O''Neil'. Calling Replace means value must not be null.
            string s = value.Replace("'", "''");
            keywords.Add(new XisfFitsKeyword(name, "'" + s + "'", comment, null));
        }

        internal static void AddNumericKeyword(List<XisfCoreElement> keywords, string name, double value, string comment)
        {
            // G6 keeps six significant digits, and the invariant culture keeps '.' as the decimal
            // point. So 3.14159265 is written as 3.14159 and 1234567 as 1.23457E+06.
            keywords.Add(new XisfFitsKeyword(name, value.ToString("G6", CultureInfo.InvariantCulture), comment, null));
        }

        /// <summary>
        /// Writes the name keyword only when a name is present and not blank. The id keyword is
        /// always written, with the label plus " id" as its comment, so id must be non-null.
        /// </summary>
        internal static void AddMasterKeywords(List<XisfCoreElement> keywords, string nameKw, string idKw, string label, FSharpOption<string> name, string id)
        {
            if (name != null)
            {
                string text = name.Value;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    StackService.AddStringKeyword(keywords, nameKw, text, label);
                }
            }
            StackService.AddStringKeyword(keywords, idKw, id, label + " id");
        }

        /// <summary>
        /// Maps a master role to its name keyword, id keyword and comment label. The match is
        /// ordinal and case-sensitive, so "BiasMaster" or any other role gives None (null), and
        /// callers must handle that case.
        /// </summary>
        internal static FSharpOption<Tuple<string, string, string>> GetMasterKeyNames(string role)
        {
            string text = role;
            FSharpOption<Tuple<string, string, string>> result;
            if (!string.Equals(text, "biasMaster"))
            {
                if (!string.Equals(text, "darkMaster"))
                {
                    if (!string.Equals(text, "flatMaster"))
                    {
                        result = null;
                    }
                    else
                    {
                        result = new FSharpOption<Tuple<string, string, string>>(new Tuple<string, string, string>("EFFLAT", "EFFLATID", "flat master"));
                    }
                }
                else
                {
                    result = new FSharpOption<Tuple<string, string, string>>(new Tuple<string, string, string>("EFDARK", "EFDARKID", "dark master"));
                }
            }
            else
            {
                result = new FSharpOption<Tuple<string, string, string>>(new Tuple<string, string, string>("EFBIAS", "EFBIASID", "bias master"));
            }

            return result;
        }

        internal static string GetUniqueString(ArtifactRecord[] sources, FSharpFunc<ArtifactRecord, FSharpOption<string>> selector)
        {
            // Choose drops records whose selector returns None, and Distinct removes repeated
            // values. Only exactly one distinct value counts as agreement. For example, values A,
            // A and a missing one give "A", while A and B give "".
            string[] distinct = ArrayModule.Distinct<string>(ArrayModule.Choose<ArtifactRecord, string>(selector, sources));
            string result;
            if (distinct.Length == 1)
            {
                result = distinct[0];
            }
            else
            {
                result = "";
            }
            return result;
        }

        internal static string GetUniqueNumberText(ArtifactRecord[] sources, FSharpFunc<ArtifactRecord, FSharpOption<double>> selector)
        {
            // Distinct uses exact equality, so 1.0 and 1.0000001 count as a disagreement and the
            // result is "". A single agreed value is written with the invariant culture's default
            // formatting.
            double[] distinct = ArrayModule.Distinct<double>(ArrayModule.Choose<ArtifactRecord, double>(selector, sources));
            string result;
            if (distinct.Length == 1)
            {
                result = distinct[0].ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                result = "";
            }
            return result;
        }

        internal static string GetLatestDateText(ArtifactRecord[] sources, Unit unitVar0)
        {
            // Returns the latest selected timestamp as compact yyyyMMdd text, or "" when no record
            // has one. This differs from the quoted yyyy-MM-dd form used by AddNightKeywords.
            DateTime[] array = ArrayModule.Choose<ArtifactRecord, DateTime>(StackService.RecordTimeSelector.Instance, sources);
            string result;
            if (array.Length == 0)
            {
                result = "";
            }
            else
            {
                DateTime latest = array[0];
                for (int i = 1; i < array.Length; i++)
                {
                    DateTime candidate = array[i];
                    if (DateTime.Compare(candidate, latest) > 0)
                    {
                        latest = candidate;
                    }
                }
                result = latest.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            return result;
        }

        internal static string GetEarliestDateText(ArtifactRecord[] sources, Unit unitVar0)
        {
            // Mirrors GetLatestDateText but keeps the smallest timestamp, using a different
            // selector instance.
            DateTime[] array = ArrayModule.Choose<ArtifactRecord, DateTime>(StackService.RecordTimestampSelector.Instance, sources);
            string result;
            if (array.Length == 0)
            {
                result = "";
            }
            else
            {
                DateTime earliest = array[0];
                for (int i = 1; i < array.Length; i++)
                {
                    DateTime candidate = array[i];
                    if (DateTime.Compare(candidate, earliest) < 0)
                    {
                        earliest = candidate;
                    }
                }
                result = earliest.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            return result;
        }

        internal static string FormatTemperature(double v)
        {
            // Math.Round rounds halves to even by default, so 2.5 gives "2C", 3.5 gives "4C", and
            // -0.4 gives "0C". The zero case skips the printf formatter. Nonzero values go through
            // the F# format "%P()C" with the rounded integer filled in, so 5 gives "5C".
            int rounded = (int)Math.Round(v);
            return (rounded == 0) ? "0C" : PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, int>("%P()C", new object[]
            {
                rounded
            }, null));
        }

        internal static string GetAverageTemperatureText(ArtifactRecord[] sources, Unit unitVar0)
        {
            // Averages every selected value and formats the mean through FormatTemperature. For
            // example, 1.0, 2.0 and 4.0 average to 2.333 and print as "2C". No values gives "".
            double[] array = ArrayModule.Choose<ArtifactRecord, double>(StackService.ExposureSelector.Instance, sources);
            string result;
            if (array.Length == 0)
            {
                result = "";
            }
            else
            {
                double sum = 0.0;
                for (int i = 0; i < array.Length; i++)
                {
                    sum += array[i];
                }
                result = StackService.FormatTemperature(sum / (double)array.Length);
            }
            return result;
        }

        internal static string GetUniqueTemperatureText(ArtifactRecord[] sources, Unit unitVar0)
        {
            // Reports a value only when all sources that have one agree exactly, and formats it as
            // a rounded whole number with a C suffix.
            double[] distinct = ArrayModule.Distinct<double>(ArrayModule.Choose<ArtifactRecord, double>(StackService.GainSelector.Instance, sources));
            string result;
            if (distinct.Length == 1)
            {
                result = StackService.FormatTemperature(distinct[0]);
            }
            else
            {
                result = "";
            }
            return result;
        }

        internal static string GetUniqueGeneralNumberText(ArtifactRecord[] sources, Unit unitVar0)
        {
            double[] distinct = ArrayModule.Distinct<double>(ArrayModule.Choose<ArtifactRecord, double>(StackService.OffsetSelector.Instance, sources));
            string result;
            if (distinct.Length == 1)
            {
                // The "G" format uses the invariant culture, so the decimal separator is always
                // '.'.
                result = distinct[0].ToString("G", CultureInfo.InvariantCulture);
            }
            else
            {
                result = "";
            }
            return result;
        }

        internal static void ReleaseTileReservations(TileService tiles, List<string> pinnedIds, FSharpRef<long> reservedBytes, Unit unitVar0)
        {
            // Unpinning is skipped when nothing was pinned, so the tile service is not called with
            // an empty list.
            if (pinnedIds.Count > 0)
            {
                tiles.UnpinTiles.Invoke(SeqModule.ToList<string>(pinnedIds));
            }
            if (reservedBytes.contents > 0L)
            {
                // The shared ref is zeroed after release, so a later call releases no reserved
                // bytes a second time.
                tiles.ReleaseReservedBytes.Invoke(reservedBytes.contents);
                reservedBytes.contents = 0L;
            }
        }

        internal static bool HasCachedTiles(Catalog catalog, string cacheDir, int refW, int refH, string artifactId)
        {
            // An unknown id means no cache, so the caller falls back to an estimate.
            FSharpOption<ArtifactRecord> found = catalog.GetById.Invoke(artifactId);
            bool result;
            if (found == null)
            {
                result = false;
            }
            else
            {
                ArtifactRecord artifactRecord = found.Value;
                FSharpOption<int> tileSizeOpt = artifactRecord.bwy;
                // A record without its own tile size uses CatalogTileSize, the same default
                // StackTile uses when it reads the tiles.
                int tileSize = (tileSizeOpt != null) ? tileSizeOpt.Value : CatalogTileSize;
                // Ceiling division counts partial edge tiles. With refW 1000 and a tile size of
                // 512, (1000 + 511) / 512 gives 2 columns.
                int columns = (refW + tileSize - 1) / tileSize;
                int rows = (refH + tileSize - 1) / tileSize;
                // Returns true only when the predicate holds for every tile path in the
                // columns-by-rows grid for this artifact; one failing path makes it false.
                result = SeqModule.ForAll<string>(StackService.FileExistsPredicate2.Instance, new StackService.TileCachePathSequence(cacheDir, artifactId, columns, rows, 0, null, null, 0, null));
            }
            return result;
        }

        internal static long EstimateCachedTileBytes(Catalog catalog, TileService tiles, string cacheDir, int refW, int refH, string id)
        {
            // Prefers the byte count the tile service reports for a fully cached artifact. When
            // tiles are missing or the count is not positive, it estimates two bytes per pixel.
            bool cached = StackService.HasCachedTiles(catalog, cacheDir, refW, refH, id);
            long result;
            if (cached)
            {
                long cachedBytes = tiles.GetCachedBytes.Invoke(id);
                if (cachedBytes > 0L)
                {
                    result = cachedBytes;
                }
                else
                {
                    // The casts to long happen before the multiply so large frames do not overflow
                    // int. For example, 6000 by 4000 gives 48,000,000 bytes.
                    result = (long)refW * (long)refH * 2L;
                }
            }
            else
            {
                result = (long)refW * (long)refH * 2L;
            }
            return result;
        }

        internal static double[] RentChunkBuffer(int index)
        {
            // The index is ignored and every source gets a buffer of the same fixed size. The
            // chunk gather and combine steps write chunkN values into it, so a chunk must fit.
            return StackService.BufferPool.rent(65536);
        }

        /// <summary>
        /// Produces output tile (ox, oy). The tile is processed in ChunkSize by ChunkSize chunks so
        /// each source needs only a chunk-sized buffer. Each chunk is gathered from every source's
        /// cached tiles, bias-corrected, normalized and combined, then copied into a tile-sized
        /// result. The result is compressed and written under tempResultId. Every rented buffer and
        /// the governor byte reservation are released in the finally block, even when a step
        /// throws.
        /// </summary>
        internal static void StackTile(TileService tiles, ComputeGovernor governor, ApiContracts.LocalStackRequest request, string cacheDir, ArtifactRecord[] sourceRecords, int refW, int refH, FSharpOption<ArtifactRecord> biasRecord, string tempResultId, int numSources, double refMedian, double refMad, bool hasBias, FSharpOption<string> rejParamsOpt, int ox, int oy)
        {
            // Edge tiles are clipped to the reference size. For example, if the tile size were 512
            // and refW 1000, tile ox 1 would span x0 512 to x1 1000, so tileW would be 488.
            int x0 = ox * CatalogTileSize;
            int y0 = oy * CatalogTileSize;
            int xEnd = x0 + CatalogTileSize;
            int x1;
            if (xEnd < refW)
            {
                x1 = xEnd;
            }
            else
            {
                x1 = refW;
            }
            int yEnd = y0 + CatalogTileSize;
            int y1;
            if (yEnd < refH)
            {
                y1 = yEnd;
            }
            else
            {
                y1 = refH;
            }
            int tileW = x1 - x0;
            int tileH = y1 - y0;
            double[] tileResult = StackService.BufferPool.rent(tileW * tileH);
            if (numSources < 0)
            {
                throw new ArgumentException(string.Format("{0}\n{1} = {2}", LanguagePrimitives.ErrorStrings.InputMustBeNonNegativeString, "count", numSources), "count");
            }
            // Each source gets its own chunk buffer for the whole tile, so the gather step fills
            // all of them before the combine step reads them side by side.
            double[][] sourceBuffers = new double[numSources][];
            for (int i = 0; i < sourceBuffers.Length; i++)
            {
                sourceBuffers[i] = StackService.RentChunkBuffer(i);
            }
            double[] biasBuffer = hasBias ? StackService.BufferPool.rent(65536) : null;
            double[] chunkResult = StackService.BufferPool.rent(65536);
            double[] weights = new double[numSources];
            // The reservation counts eight bytes per double. It covers the tile result plus
            // chunk-sized buffers for every source, the chunk result, and the bias buffer when
            // present.
            long reservedBytes = (tileW * tileH + (numSources + 1 + (hasBias ? 1 : 0)) * ChunkSize * ChunkSize) * 8L;
            // The governor counter is shared, so updates are atomic. The same amount is subtracted
            // in the finally block, which brings the counter back even on failure.
            Interlocked.Add(ref governor.stackBufferBytes, reservedBytes);
            long gatherTicks = 0L;
            long combineTicks = 0L;
            try
            {
                int chunkY0 = y0;
                // The outer loop walks chunk rows and the inner loop walks chunk columns. Each end
                // is clipped to the tile edge, so the last chunk in a row or column can be
                // narrower or shorter.
                while (chunkY0 < y1)
                {
                    int chunkYEnd = chunkY0 + ChunkSize;
                    int chunkY1;
                    if (chunkYEnd < y1)
                    {
                        chunkY1 = chunkYEnd;
                    }
                    else
                    {
                        chunkY1 = y1;
                    }
                    int chunkX0 = x0;
                    while (chunkX0 < x1)
                    {
                        int chunkXEnd = chunkX0 + ChunkSize;
                        int chunkX1;
                        if (chunkXEnd < x1)
                        {
                            chunkX1 = chunkXEnd;
                        }
                        else
                        {
                            chunkX1 = x1;
                        }
                        int chunkW = chunkX1 - chunkX0;
                        int chunkH = chunkY1 - chunkY0;
                        int chunkN = chunkW * chunkH;
                        long gatherStart = Stopwatch.GetTimestamp();
                        for (int j = 0; j <= numSources - 1; j++)
                        {
                            ArtifactRecord artifactRecord = sourceRecords[j];
                            FSharpOption<int> tileSizeOpt = artifactRecord.bwy;
                            int tileSize = (tileSizeOpt != null) ? tileSizeOpt.Value : CatalogTileSize;
                            FSharpOption<string> formatOpt = artifactRecord.bvk;
                            // A record without a sample format is treated as UInt16. The same
                            // default is repeated below so bias subtraction sees the format the
                            // data was gathered in.
                            SampleFormat destFormat = StackService.sampleFormatOf((formatOpt != null) ? formatOpt.Value : "UInt16");
                            StackService.gatherRegionFromCache(cacheDir, artifactRecord.bux, tileSize, destFormat, refW, refH, chunkX0, chunkY0, chunkX1, chunkY1, sourceBuffers[j]);
                        }
                        if (biasRecord != null)
                        {
                            ArtifactRecord artifactRecord = biasRecord.Value;
                            FSharpOption<int> tileSizeOpt = artifactRecord.bwy;
                            int tileSize = (tileSizeOpt != null) ? tileSizeOpt.Value : CatalogTileSize;
                            FSharpOption<string> formatOpt = artifactRecord.bvk;
                            SampleFormat destFormat = StackService.sampleFormatOf((formatOpt != null) ? formatOpt.Value : "UInt16");
                            // The bias frame is read from the same region and reference geometry
                            // as the sources, so pixel i in biasBuffer lines up with pixel i in
                            // each source buffer.
                            StackService.gatherRegionFromCache(cacheDir, artifactRecord.bux, tileSize, destFormat, refW, refH, chunkX0, chunkY0, chunkX1, chunkY1, biasBuffer);
                        }
                        long gatherEnd = Stopwatch.GetTimestamp();
                        // Gather time covers cache reads only. Everything from here until the rows
                        // are copied counts as combine time.
                        gatherTicks = gatherTicks + (gatherEnd - gatherStart);
                        for (int j = 0; j <= numSources - 1; j++)
                        {
                            ArtifactRecord artifactRecord = sourceRecords[j];
                            FSharpOption<string> formatOpt = artifactRecord.bvk;
                            SampleFormat destFormat = StackService.sampleFormatOf((formatOpt != null) ? formatOpt.Value : "UInt16");
                            if (hasBias)
                            {
                                // Bias is subtracted before normalization, so the scaling step
                                // works on calibrated values.
                                Calibration.subtractBiasInPlace(destFormat, biasBuffer, sourceBuffers[j], chunkN);
                            }
                            FSharpOption<double> medianOpt = artifactRecord.bxc;
                            // A source with no stored median is treated as already matching the
                            // reference median. A missing MAD becomes 0.0, and that value is
                            // handed to normalizeInPlace as is.
                            double median = (medianOpt != null) ? medianOpt.Value : refMedian;
                            FSharpOption<double> madOpt = artifactRecord.bxe;
                            double mad = (madOpt != null) ? madOpt.Value : 0.0;
                            Integration.normalizeInPlace(refMedian, refMad, median, mad, request.Normalization, sourceBuffers[j], chunkN);
                        }
                        // The weights array is allocated once per tile and passed to every chunk
                        // combine; it is not filled here.
                        Integration.combineChunkInto(sourceBuffers, numSources, chunkN, weights, request.Rejection, rejParamsOpt, chunkResult);
                        for (int row = 0; row <= chunkH - 1; row++)
                        {
                            // chunkResult is packed row by row with width chunkW, while tileResult
                            // rows have width tileW. For example, with tileW 488, a chunk starting
                            // 256 columns and 0 rows into the tile copies its row 2 to offset 2 *
                            // 488 + 256.
                            Array.Copy(chunkResult, row * chunkW, tileResult, (chunkY0 - y0 + row) * tileW + (chunkX0 - x0), chunkW);
                        }
                        combineTicks = combineTicks + (Stopwatch.GetTimestamp() - gatherEnd);
                        chunkX0 = chunkX1;
                    }
                    chunkY0 = chunkY1;
                }
                long writeStart = Stopwatch.GetTimestamp();
                // Samples are stored as 32-bit floats before Brotli compression at the Optimal
                // level, so the cached tile holds less precision than the double buffers.
                byte[] compressed = Tiling.compressBrotliWith(CompressionLevel.Optimal, Tiling.toFloat32BytesN(tileResult, tileW * tileH));
                string path = StackService.tileCachePath(cacheDir, tempResultId, 4, ox, oy);
                // The atomic write keeps readers from seeing a partly written tile file. The
                // compressed length is then recorded against tempResultId.
                StackService.writeAtomic(path, compressed);
                FSharpFunc<string, int>.InvokeFast<Unit>(tiles.RecordTileBytes, tempResultId, compressed.Length);
                long writeTicks = Stopwatch.GetTimestamp() - writeStart;
                // Stopwatch ticks are converted to milliseconds by multiplying by 1000 and
                // dividing by Stopwatch.Frequency. The event carries gather, combine and write
                // times and the compressed size, with the other fields left at zero, empty or
                // false.
                governor.RecordStackTile(new StackTileEvent(DateTime.UtcNow, ox, oy, numSources, gatherTicks * 1000L / Stopwatch.Frequency, combineTicks * 1000L / Stopwatch.Frequency, 0L, "", "", "", false, false, writeTicks * 1000L / Stopwatch.Frequency, (long)compressed.Length, 0L, 0L, 0L, 0.0, 0L, 0L, 0L, 0L, 0L, 0L, false));
            }
            finally
            {
                // Buffers go back to the pool in the finally block, so a failed chunk or write
                // does not leak pooled memory.
                StackService.BufferPool.returnBuf(tileResult);
                for (int j = 0; j < sourceBuffers.Length; j++)
                {
                    StackService.BufferPool.returnBuf(sourceBuffers[j]);
                }
                if (biasBuffer != null)
                {
                    StackService.BufferPool.returnBuf(biasBuffer);
                }
                StackService.BufferPool.returnBuf(chunkResult);
                Interlocked.Add(ref governor.stackBufferBytes, -reservedBytes);
            }
        }

        internal static FSharpOption<string> TryGetUniqueString(ArtifactRecord[] sourceRecords, FSharpFunc<ArtifactRecord, FSharpOption<string>> selector)
        {
            // Same agreement rule as GetUniqueString, but it returns None instead of "" so callers
            // can tell no value apart from an empty one.
            string[] distinct = ArrayModule.Distinct<string>(ArrayModule.Choose<ArtifactRecord, string>(selector, sourceRecords));
            FSharpOption<string> result;
            if (distinct.Length == 1)
            {
                result = new FSharpOption<string>(distinct[0]);
            }
            else
            {
                result = null;
            }
            return result;
        }

        internal static FSharpOption<double> TryGetUniqueNumber(ArtifactRecord[] sourceRecords, FSharpFunc<ArtifactRecord, FSharpOption<double>> selector)
        {
            double[] distinct = ArrayModule.Distinct<double>(ArrayModule.Choose<ArtifactRecord, double>(selector, sourceRecords));
            FSharpOption<double> result;
            if (distinct.Length == 1)
            {
                result = new FSharpOption<double>(distinct[0]);
            }
            else
            {
                result = null;
            }
            return result;
        }

        internal static FSharpOption<int> TryGetUniqueInt(ArtifactRecord[] sourceRecords, FSharpFunc<ArtifactRecord, FSharpOption<int>> selector)
        {
            // Integer version of the agreement rule: None when no source has a value or the values
            // differ.
            int[] distinct = ArrayModule.Distinct<int>(ArrayModule.Choose<ArtifactRecord, int>(selector, sourceRecords));
            FSharpOption<int> result;
            if (distinct.Length == 1)
            {
                result = new FSharpOption<int>(distinct[0]);
            }
            else
            {
                result = null;
            }
            return result;
        }

        internal static FSharpOption<double> TryGetAverage(ArtifactRecord[] sourceRecords, FSharpFunc<ArtifactRecord, FSharpOption<double>> selector)
        {
            // The mean includes only sources whose selector returns a value. For example, 2.0,
            // missing and 4.0 give Some 3.0, and all missing gives None.
            double[] array = ArrayModule.Choose<ArtifactRecord, double>(selector, sourceRecords);
            FSharpOption<double> result;
            if (array.Length == 0)
            {
                result = null;
            }
            else
            {
                double sum = 0.0;
                for (int i = 0; i < array.Length; i++)
                {
                    sum += array[i];
                }
                result = new FSharpOption<double>(sum / (double)array.Length);
            }
            return result;
        }

        internal static FSharpOption<DateTime> TryGetEarliestDate(ArtifactRecord[] sourceRecords, FSharpFunc<ArtifactRecord, FSharpOption<DateTime>> selector)
        {
            // Returns the earliest selected date, or None when no source has one. Ties keep the
            // first date found.
            DateTime[] array = ArrayModule.Choose<ArtifactRecord, DateTime>(selector, sourceRecords);
            FSharpOption<DateTime> result;
            if (array.Length == 0)
            {
                result = null;
            }
            else
            {
                DateTime earliest = array[0];
                for (int i = 1; i < array.Length; i++)
                {
                    DateTime candidate = array[i];
                    if (DateTime.Compare(candidate, earliest) < 0)
                    {
                        earliest = candidate;
                    }
                }
                result = new FSharpOption<DateTime>(earliest);
            }
            return result;
        }

        /// <summary>
        /// Orders lexicographically by Record, then Transform, then Spec, then Completeness.
        /// The first field that differs decides.
        /// </summary>
        internal static int CompareAlignedSources(StackService.AlignedSource _this, StackService.AlignedSource obj, Unit unitVar)
        {
            // GenericComparer applies F# structural comparison to each field.
            int recordOrder = LanguagePrimitives.GenericComparer.Compare(_this.Record, obj.Record);
            int result;
            if (recordOrder < 0)
            {
                result = recordOrder;
            }
            else if (recordOrder > 0)
            {
                result = recordOrder;
            }
            else
            {
                int transformOrder = LanguagePrimitives.GenericComparer.Compare(_this.Transform, obj.Transform);
                if (transformOrder < 0)
                {
                    result = transformOrder;
                }
                else if (transformOrder > 0)
                {
                    result = transformOrder;
                }
                else
                {
                    int calibrationOrder = LanguagePrimitives.GenericComparer.Compare(_this.Spec, obj.Spec);
                    if (calibrationOrder < 0)
                    {
                        result = calibrationOrder;
                    }
                    else if (calibrationOrder > 0)
                    {
                        result = calibrationOrder;
                    }
                    else
                    {
                        result = LanguagePrimitives.GenericComparer.Compare(_this.Completeness, obj.Completeness);
                    }
                }
            }
            return result;
        }

        internal static int CompareAlignedSourcesWith(IComparer comp, StackService.AlignedSource _this, object obj, StackService.AlignedSource objTemp, Unit unitVar)
        {
            int result;
            // The null test is on obj while the fields are read from objTemp, so callers pass the
            // same instance as both. A null obj gives 1, which sorts null first.
            if ((StackService.AlignedSource)obj != null)
            {
                // The supplied comparer is passed to each field's CompareTo, so nested values are
                // ordered by it too.
                int recordOrder = _this.Record.CompareTo((object)objTemp.Record, comp);
                if (recordOrder < 0)
                {
                    result = recordOrder;
                }
                else if (recordOrder > 0)
                {
                    result = recordOrder;
                }
                else
                {
                    int transformOrder = _this.Transform.CompareTo((object)objTemp.Transform, comp);
                    if (transformOrder < 0)
                    {
                        result = transformOrder;
                    }
                    else if (transformOrder > 0)
                    {
                        result = transformOrder;
                    }
                    else
                    {
                        int calibrationOrder = _this.Spec.CompareTo((object)objTemp.Spec, comp);
                        if (calibrationOrder < 0)
                        {
                            result = calibrationOrder;
                        }
                        else if (calibrationOrder > 0)
                        {
                            result = calibrationOrder;
                        }
                        else
                        {
                            result = _this.Completeness.CompareTo((object)objTemp.Completeness, comp);
                        }
                    }
                }
            }
            else
            {
                result = 1;
            }
            return result;
        }

        internal static double BinCenterValue(int b)
        {
            // Returns the value at the middle of bin b. With lo 0 and width 0.1, bin 3 covers 0.3
            // to 0.4, and its center is 0.35.
            double lo = StackService.PreClampAccumulator.lo;
            double center = (double)b + 0.5;
            return lo + center * StackService.PreClampAccumulator.width;
        }

        internal static double BinCenterOffset(int b)
        {
            // Same center as BinCenterValue but measured from lo, so the same example gives 0.35
            // whatever lo is.
            double center = (double)b + 0.5;
            return center * StackService.PreClampAccumulator.width;
        }

        /// <summary>
        /// Walks the cumulative counts and returns the bin holding the sample at zero-based rank.
        /// For h = [2, 3, 5] and rank 4, bin 0 brings the total to 2, then 2 + 3 = 5 is more than
        /// 4, so the result is bin 1. A rank at or past the total stops at the last bin instead of
        /// running off the array.
        /// </summary>
        internal static int FindPercentileBin(long[] h, long rank)
        {
            long cumulative = 0L;
            int bin = 0;
            while (bin < StackService.PreClampAccumulator.bins - 1 && cumulative + h[bin] <= rank)
            {
                cumulative += h[bin];
                bin++;
            }
            return bin;
        }

        internal static int CompareSingleTileResults(StackService.SingleTileResult _this, StackService.SingleTileResult obj, Unit unitVar)
        {
            // Orders by RefMedian, then RefMad, then NormField; the first field that differs
            // decides.
            int firstOrder = LanguagePrimitives.GenericComparer.Compare(_this.RefMedian, obj.RefMedian);
            int result;
            if (firstOrder < 0)
            {
                result = firstOrder;
            }
            else if (firstOrder > 0)
            {
                result = firstOrder;
            }
            else
            {
                int secondOrder = LanguagePrimitives.GenericComparer.Compare(_this.RefMad, obj.RefMad);
                if (secondOrder < 0)
                {
                    result = secondOrder;
                }
                else if (secondOrder > 0)
                {
                    result = secondOrder;
                }
                else
                {
                    result = LanguagePrimitives.GenericComparer.Compare(_this.NormField, obj.NormField);
                }
            }
            return result;
        }
    }
}
