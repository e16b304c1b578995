/*
 * Turns a parsed frame header into a flat catalog record. fromImage reads header keywords through
 * FrameFormats helpers and classifies the frame. Where several keywords can hold the same value,
 * it takes the first one present, and it works out a session date. CreateArtifactRecord calls
 * fromImage and copies its fields into an ArtifactRecord. Small parse helpers turn keyword text
 * into F# options using the invariant culture, with null standing for None. Two singleton function
 * objects wrap the FrameFormats history checks so they can be passed around as F# function values.
 */
namespace FensaTor.Desktop
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using FensaTor.PreProcessing;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class CatalogScan
    {
        /// <summary>
        /// Message for a read failure. [Literal] makes it a compile-time constant, and
        /// DebuggerBrowsable hides it from debugger variable views.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal const string FriendlyReadError = "This file could not be read as a valid XISF image. Verify it is not corrupted and was exported correctly from PixInsight.";

        /// <summary>
        /// Message for a file that parses correctly but holds no image.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal const string FriendlyNoImage = "This is a valid XISF file but contains no images.";

        /// <summary>
        /// Message for a FITS read failure. It names the expected layout: uncompressed, with the
        /// data in the primary HDU.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal const string FriendlyFitsReadError = "This file could not be read as a valid FITS image. Verify it is not corrupted and is an uncompressed primary-HDU FITS file.";

        /// <summary>
        /// NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding
        /// whitespace, but no thousands separators. With the invariant culture, "1.5e3" gives Some
        /// 1500, while "1,5" or an empty string gives null (None).
        /// </summary>
        internal static FSharpOption<double> tryFloat(string s) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double num) ? FSharpOption<double>.Some(num) : null;

        /// <summary>
        /// Drops sub-millisecond precision while keeping Kind. One millisecond is 10000 ticks, so a
        /// tick count ending in 12345 loses its last 2345 ticks.
        /// </summary>
        internal static DateTime toMs(DateTime dt) =>
            new DateTime(dt.Ticks - dt.Ticks % 10000L, dt.Kind);

        /// <summary>
        /// Text without an offset is taken as UTC, and text with an offset is converted to UTC. The
        /// result is then cut to whole milliseconds.
        /// </summary>
        internal static FSharpOption<DateTime> tryDate(string s)
        {
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime dt))
            {
                return FSharpOption<DateTime>.Some(toMs(dt));
            }
            return null;
        }

        /// <summary>
        /// No zone assumption is requested, so a plain value keeps its clock reading unchanged.
        /// This is the reading the session-date rule in fromImage relies on.
        /// </summary>
        internal static FSharpOption<DateTime> tryLocalDate(string s)
        {
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
            {
                return FSharpOption<DateTime>.Some(toMs(dt));
            }
            return null;
        }

        /// <summary>
        /// Accepts only the exact yyyy-MM-dd form. Any time part or other layout fails and returns
        /// null. A match is returned as midnight marked UTC, so it compares directly with the other
        /// session dates.
        /// </summary>
        internal static FSharpOption<DateTime> tryNightDate(string s)
        {
            if (DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
            {
                return FSharpOption<DateTime>.Some(DateTime.SpecifyKind(dt.Date, DateTimeKind.Utc));
            }
            return null;
        }

        /// <summary>
        /// NumberStyles.Integer allows only a sign and whitespace, so "12.0" or "1e3" returns null.
        /// </summary>
        internal static FSharpOption<int> tryInt(string s) =>
            int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int num) ? FSharpOption<int>.Some(num) : null;

        /// <summary>
        /// Removes exactly one pair of single quotes, and only when both ends carry one. "'abc'"
        /// becomes "abc" and "''" becomes empty, while "'" and "'abc" are returned as they are. A
        /// null argument throws on the Length read.
        /// </summary>
        internal static string stripQuotes(string s)
        {
            if (s.Length >= 2 && s[0] == '\'' && s[s.Length - 1] == '\'')
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// Exposed as an F# function value backed by a shared singleton, so each read returns the
        /// same object.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static FSharpFunc<FrameHeader, bool> hasIntegrationHistory
        {
            get => HasIntegrationHistoryPredicate.Instance;
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static FSharpFunc<FrameHeader, bool> hasCalibrationHistory
        {
            get => HasCalibrationHistoryPredicate.Instance;
        }

        /// <summary>
        /// Builds the generic header record from one frame header. Missing or unparsable keywords
        /// become null (None) rather than errors. Category and subtype are the only plain strings,
        /// since classification always yields a name pair.
        /// </summary>
        internal static ImageHeaderData<FSharpOption<double>, FSharpOption<string>, FSharpOption<string>, string, FSharpOption<int>, FSharpOption<DateTime>, FSharpOption<DateTime>, FSharpOption<DateTime>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<bool>, FSharpOption<int>, FSharpOption<int>, FSharpOption<int>, FSharpOption<int>, FSharpOption<string>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<DateTime>, FSharpOption<double>, FSharpOption<string>, string, FSharpOption<string>, FSharpOption<int>, FSharpOption<int>, FSharpOption<double>, FSharpOption<int>, FSharpOption<double>> fromImage(FrameHeader image)
        {
            // Only the presence of NCOMBINE counts here. Its value is not read.
            bool isStackedMaster = FrameFormats.findKeyword("NCOMBINE", image) != null;

            // The IMAGETYP text, the stacked flag and the integration-history check together
            // decide the category/subtype pair. Later, the pre-calibration test compares that pair
            // against the literal strings "Frame" and "Light".
            Tuple<string, string> pair = Classification.names(
                Classification.classify(FrameFormats.kwValue("IMAGETYP", image), isStackedMaster, hasIntegrationHistory.Invoke(image)));
            string category = pair.Item1;
            string subtype = pair.Item2;

            FSharpOption<DateTime> dateLocalUtc;
            // DATE-LOC is parsed without UTC conversion, so the session rule below works on the
            // local clock reading.
            FSharpOption<string> dateLocText = FrameFormats.kwValue("DATE-LOC", image);
            if (dateLocText != null)
            {
                dateLocalUtc = tryLocalDate(dateLocText.Value);
            }
            else
            {
                dateLocalUtc = null;
            }

            FSharpOption<DateTime> dateObsUtc;
            // DATE-OBS is normalised to UTC. It is the last fallback for the session date.
            FSharpOption<string> dateObsText = FrameFormats.kwValue("DATE-OBS", image);
            if (dateObsText != null)
            {
                dateObsUtc = tryDate(dateObsText.Value);
            }
            else
            {
                dateObsUtc = null;
            }

            // Returns the first non-None of three candidates in argument order. The function is
            // generic in purpose, and it is reused below for latitude.
            FSharpOption<double> obsLon(FSharpOption<double> s1, FSharpOption<double> s2, FSharpOption<double> s3)
            {
                if (s1 != null)
                {
                    return s1;
                }
                if (s2 != null)
                {
                    return s2;
                }
                return s3;
            }

            // Longitude keywords in priority order, used only when the session date must come from
            // DATE-OBS.
            FSharpOption<double> sessionLon = obsLon(
                kwFloat("OBSGEO-L", image),
                kwFloat("LONG-OBS", image),
                kwFloat("SITELONG", image));

            FSharpOption<DateTime> sessionDateFromHeader;
            // An EFNIGHT night date is trusted only on frames that carry integration history. If
            // the keyword is absent or fails to parse, the code falls through to the time-based
            // rules.
            if (hasIntegrationHistory.Invoke(image))
            {
                FSharpOption<string> nightText = FrameFormats.kwValue("EFNIGHT", image);
                if (nightText != null)
                {
                    sessionDateFromHeader = tryNightDate(nightText.Value);
                }
                else
                {
                    sessionDateFromHeader = null;
                }
            }
            else
            {
                sessionDateFromHeader = null;
            }

            FSharpOption<DateTime> sessionDateUtc;
            // Priority order: EFNIGHT, then DATE-LOC shifted back 12 hours, then DATE-OBS with
            // site longitude, otherwise None.
            if (sessionDateFromHeader != null)
            {
                sessionDateUtc = FSharpOption<DateTime>.Some(sessionDateFromHeader.Value);
            }
            else if (dateLocalUtc != null)
            {
                DateTime value = dateLocalUtc.Value;
                // Shifting back 12 hours puts a whole night on one date. A local time of 01:30
                // becomes 13:30 on the previous day, while 23:00 becomes 11:00 on the same day, so
                // both give the date the night began. The date is then marked UTC to match the
                // other branches.
                sessionDateUtc = FSharpOption<DateTime>.Some(DateTime.SpecifyKind(value.AddHours(-12).Date, DateTimeKind.Utc));
            }
            else if (dateObsUtc != null)
            {
                // DATE-OBS is already UTC at this point. sessionLon may be None, and it is passed
                // on as it is.
                sessionDateUtc = Grouping.sessionDateFromUtc(dateObsUtc.Value, sessionLon);
            }
            else
            {
                sessionDateUtc = null;
            }

            // These header fields are always present, so they are wrapped in Some unconditionally,
            // unlike the keyword values.
            FSharpOption<int> nativeWidth = FSharpOption<int>.Some(image.btf);
            FSharpOption<int> nativeHeight = FSharpOption<int>.Some(image.btg);
            FSharpOption<int> channelCount = FSharpOption<int>.Some(image.bth);

            FSharpOption<string> sampleFormatString = FSharpOption<string>.Some(SampleFormatModule.formatName(image.bti));

            FSharpOption<double> exposureTime = kwFloat("EXPTIME", image);
            FSharpOption<string> objectName = FrameFormats.kwValue("OBJECT", image);
            FSharpOption<string> filter = FrameFormats.kwValue("FILTER", image);

            FSharpOption<double> ra = kwFloat("RA", image);
            FSharpOption<double> dec = kwFloat("DEC", image);
            // Latitude keywords, chosen with the same first-present rule as longitude.
            FSharpOption<double> siteLat = obsLon(
                kwFloat("OBSGEO-B", image),
                kwFloat("LAT-OBS", image),
                kwFloat("SITELAT", image));

            FSharpOption<string> telescope = FrameFormats.kwValue("TELESCOP", image);
            FSharpOption<string> instrument = FrameFormats.kwValue("INSTRUME", image);
            FSharpOption<double> focalLength = kwFloat("FOCALLEN", image);
            FSharpOption<double> gain = kwFloat("GAIN", image);
            FSharpOption<double> offset = kwFloat("OFFSET", image);
            FSharpOption<string> readoutMode = FrameFormats.kwValue("READOUTM", image);
            FSharpOption<double> sensorTemp = kwFloat("CCD-TEMP", image);
            FSharpOption<int> xBinning = kwInt("XBINNING", image);
            FSharpOption<int> yBinning = kwInt("YBINNING", image);
            FSharpOption<string> bayerPattern = FrameFormats.kwValue("BAYERPAT", image);
            FSharpOption<double> xPixelSize = kwFloat("XPIXSZ", image);
            FSharpOption<double> yPixelSize = kwFloat("YPIXSZ", image);
            FSharpOption<string> cameraId = FrameFormats.kwValue("CAMERAID", image);
            FSharpOption<double> setTemp = kwFloat("SET-TEMP", image);
            // ISOSPEED takes precedence over ISO.
            FSharpOption<double> isoRaw = kwFloat("ISOSPEED", image);
            FSharpOption<double> isoValue;
            if (isoRaw != null)
            {
                isoValue = isoRaw;
            }
            else
            {
                isoValue = kwFloat("ISO", image);
            }

            // The cast truncates toward zero, so 799.9 becomes 799.
            FSharpOption<int> iso = isoValue != null ? FSharpOption<int>.Some((int)isoValue.Value) : null;
            FSharpOption<double> usbLimitRaw = kwFloat("USBLIMIT", image);
            // Also read as a float and then truncated to int, so "400.0" is accepted and gives
            // 400.
            FSharpOption<int> usbLimit = usbLimitRaw != null ? FSharpOption<int>.Some((int)usbLimitRaw.Value) : null;
            FSharpOption<double> focalRatio = kwFloat("FOCRATIO", image);
            FSharpOption<string> pierSide = FrameFormats.kwValue("PIERSIDE", image);
            // ROTATOR takes precedence over ROTATANG.
            FSharpOption<double> rotatorAngleRaw = kwFloat("ROTATOR", image);
            FSharpOption<double> rotatorAngle;
            if (rotatorAngleRaw != null)
            {
                rotatorAngle = rotatorAngleRaw;
            }
            else
            {
                rotatorAngle = kwFloat("ROTATANG", image);
            }
            FSharpOption<double> airmass = kwFloat("AIRMASS", image);
            FSharpOption<string> software = FrameFormats.kwValue("SWCREATE", image);
            // DATE-AVG is normalised to UTC like DATE-OBS.
            FSharpOption<string> dateAvgText = FrameFormats.kwValue("DATE-AVG", image);
            FSharpOption<DateTime> dateAvgUtc;
            if (dateAvgText != null)
            {
                dateAvgUtc = tryDate(dateAvgText.Value);
            }
            else
            {
                dateAvgUtc = null;
            }

            // FOCPOS takes precedence over FOCUSPOS. Focuser temperature below follows the same
            // pattern with FOCTEMP and FOCUSTEM.
            FSharpOption<double> focuserPositionRaw = kwFloat("FOCPOS", image);
            FSharpOption<double> focuserPosition;
            if (focuserPositionRaw != null)
            {
                focuserPosition = focuserPositionRaw;
            }
            else
            {
                focuserPosition = kwFloat("FOCUSPOS", image);
            }

            FSharpOption<double> focuserTempRaw = kwFloat("FOCTEMP", image);
            FSharpOption<double> focuserTemp;
            if (focuserTempRaw != null)
            {
                focuserTemp = focuserTempRaw;
            }
            else
            {
                focuserTemp = kwFloat("FOCUSTEM", image);
            }

            // Unlike the presence check at the top, this parses the NCOMBINE value. It can be None
            // even when the keyword exists but is not an integer.
            FSharpOption<int> nCombine = kwInt("NCOMBINE", image);

            // Only Some(true) or None is produced, never Some(false). The flag is set only for
            // frames classified as Frame/Light that also carry calibration history.
            FSharpOption<bool> isPreCalibrated = string.Equals(category, "Frame", StringComparison.Ordinal) &&
                                                 string.Equals(subtype, "Light", StringComparison.Ordinal) &&
                                                 hasCalibrationHistory.Invoke(image)
                ? FSharpOption<bool>.Some(true)
                : null;

            // Arguments are positional and must line up with the constructor's parameter order.
            // Reordering either side silently swaps fields of the same type.
            return new ImageHeaderData<FSharpOption<double>, FSharpOption<string>, FSharpOption<string>, string, FSharpOption<int>, FSharpOption<DateTime>, FSharpOption<DateTime>, FSharpOption<DateTime>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<bool>, FSharpOption<int>, FSharpOption<int>, FSharpOption<int>, FSharpOption<int>, FSharpOption<string>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<DateTime>, FSharpOption<double>, FSharpOption<string>, string, FSharpOption<string>, FSharpOption<int>, FSharpOption<int>, FSharpOption<double>, FSharpOption<int>, FSharpOption<double>>(
                airmass, bayerPattern, cameraId, category, channelCount, dateAvgUtc, dateLocalUtc, dateObsUtc,
                dec, exposureTime, filter, focalLength, focalRatio, focuserPosition, focuserTemp, gain,
                instrument, isPreCalibrated, iso, nCombine, nativeHeight, nativeWidth,
                objectName, siteLat, sessionLon, offset, pierSide, ra,
                readoutMode, rotatorAngle, sampleFormatString, sensorTemp, sessionDateUtc,
                setTemp, software, subtype, telescope, usbLimit,
                xBinning, xPixelSize, yBinning, yPixelSize);
        }

        /// <summary>
        /// Wraps fromImage for the catalog. File facts come from the caller and header facts from
        /// fromImage. The scan status is fixed to "Ok", and the remaining slots are left null or
        /// false.
        /// </summary>
        internal static ArtifactRecord CreateArtifactRecord(
            string artifactId,
            string path,
            long size,
            DateTime mtimeUtc,
            DateTime indexedUtc,
            FrameHeader header,
            Unit unitVar)
        {
            // The header is parsed once here, and every record field below reads from this single
            // result.
            ImageHeaderData<FSharpOption<double>, FSharpOption<string>, FSharpOption<string>, string, FSharpOption<int>, FSharpOption<DateTime>, FSharpOption<DateTime>, FSharpOption<DateTime>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<bool>, FSharpOption<int>, FSharpOption<int>, FSharpOption<int>, FSharpOption<int>, FSharpOption<string>, FSharpOption<double>, FSharpOption<double>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<string>, FSharpOption<double>, FSharpOption<DateTime>, FSharpOption<double>, FSharpOption<string>, string, FSharpOption<string>, FSharpOption<int>, FSharpOption<int>, FSharpOption<double>, FSharpOption<int>, FSharpOption<double>> tuple = fromImage(header);
            // The ArtifactRecord arguments are positional, so each null, false or header field
            // must stay in its slot. IsPreCalibrated sits among the trailing nulls, and moving it
            // would shift the fields that follow.
            return new ArtifactRecord(
                artifactId,
                path,
                size,
                mtimeUtc,
                indexedUtc,
                tuple.Category,
                tuple.Subtype,
                "Ok",
                null,
                null,
                tuple.NativeWidth,
                tuple.NativeHeight,
                tuple.ChannelCount,
                tuple.SampleFormat,
                tuple.ExposureTime,
                tuple.DateObs,
                tuple.ObjectName,
                tuple.Filter,
                tuple.Ra,
                tuple.Dec,
                tuple.ObserverLatitude,
                tuple.ObserverLongitude,
                tuple.Telescope,
                tuple.Instrument,
                tuple.FocalLength,
                tuple.Gain,
                tuple.Offset,
                tuple.ReadoutMode,
                tuple.SensorTemp,
                tuple.XBinning,
                tuple.YBinning,
                tuple.BayerPattern,
                tuple.XPixelSize,
                tuple.YPixelSize,
                tuple.CameraId,
                tuple.SetTemp,
                tuple.Iso,
                tuple.UsbLimit,
                tuple.FocalRatio,
                tuple.PierSide,
                tuple.RotatorAngle,
                tuple.Airmass,
                tuple.Software,
                tuple.DateAvg,
                tuple.DateLoc,
                tuple.SessionDate,
                tuple.FocuserPosition,
                tuple.FocuserTemp,
                tuple.NCombine,
                false,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                tuple.IsPreCalibrated,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null);
        }

        /// <summary>
        /// Wraps FrameFormats.hasIntegrationHistory as an FSharpFunc so it can be handed over
        /// through the hasIntegrationHistory property.
        /// </summary>
        [Serializable]
        internal sealed class HasIntegrationHistoryPredicate : FSharpFunc<FrameHeader, bool>
        {
            [DebuggerNonUserCode()]
            internal HasIntegrationHistoryPredicate()
            {
            }

            /// <summary>
            /// Delegates directly to FrameFormats and holds no state, so one shared instance serves
            /// every call.
            /// </summary>
            public override bool Invoke(FrameHeader h) => FrameFormats.hasIntegrationHistory(h);

            /// <summary>
            /// The single instance returned by the hasIntegrationHistory property.
            /// </summary>
            internal static readonly HasIntegrationHistoryPredicate Instance = new HasIntegrationHistoryPredicate();
        }

        /// <summary>
        /// The same wrapper pattern as above, delegating to FrameFormats.hasCalibrationHistory. It
        /// is used only for the pre-calibration flag.
        /// </summary>
        [Serializable]
        internal sealed class HasCalibrationHistoryPredicate : FSharpFunc<FrameHeader, bool>
        {
            [DebuggerNonUserCode()]
            internal HasCalibrationHistoryPredicate()
            {
            }

            public override bool Invoke(FrameHeader h) => FrameFormats.hasCalibrationHistory(h);

            /// <summary>
            /// The single instance returned by the hasCalibrationHistory property.
            /// </summary>
            internal static readonly HasCalibrationHistoryPredicate Instance = new HasCalibrationHistoryPredicate();
        }
    }
}
