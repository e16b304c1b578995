using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using FensaTor.Desktop;

namespace Alignment.Helpers;

internal static partial class ArtifactComparers
{
    /// <summary>
    /// Last tier in this file: ScaleGain, StackedFrames, DroppedFrames, PixelScale, then Label. A
    /// negative Label result is returned here. Otherwise it goes to CompareRangesAndDates as n, so
    /// the fields checked there decide only when every field up to and including Label ties.
    /// </summary>
    internal static int CompareMeasurementsAndLabel(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // unitVar carries no data, and every call in this chain passes null for it. The first
        // field whose comparison is nonzero decides, and its sign is the result.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, thisR.ScaleGain, objTemp.ScaleGain);
        // Each field's comparison is repeated in the branch that returns it rather than stored.
        // Adding a field means adding both the < 0 and the > 0 arm, or a tie on the new field will
        // skip the fields after it.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                     comp,
                    thisR.StackedFrames,
                     objTemp.StackedFrames) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                         comp,
                        thisR.StackedFrames,
                         objTemp.StackedFrames)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                         comp,
                        thisR.StackedFrames,
                         objTemp.StackedFrames) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                             comp,
                            thisR.StackedFrames,
                             objTemp.StackedFrames)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                             comp,
                            thisR.DroppedFrames,
                             objTemp.DroppedFrames) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.DroppedFrames,
                                 objTemp.DroppedFrames)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.DroppedFrames,
                                 objTemp.DroppedFrames) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.DroppedFrames,
                                     objTemp.DroppedFrames)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.PixelScale,
                                     objTemp.PixelScale) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.PixelScale,
                                         objTemp.PixelScale)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.PixelScale,
                                         objTemp.PixelScale) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.PixelScale,
                                             objTemp.PixelScale)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                             comp,
                                            thisR.Label,
                                             objTemp.Label) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                                 comp,
                                                thisR.Label,
                                                 objTemp.Label)
                                             : CompareRangesAndDates(
                                                 comp,
                                                thisR,
                                                 objTemp,
                                                 LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.Label, objTemp.Label),
                                                null);
    }

    /// <summary>
    /// A positive n, which here is the Exposure result, decides at once. At zero the site name,
    /// site latitude, site longitude and comment decide in that order, then the measurement fields.
    /// </summary>
    internal static int CompareTextAndMeasurements(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // n is never negative here, because the caller returns negative Exposure results itself.
        if (n > 0)
        {
            // The Exposure result is returned unchanged.
            return n;
        }

        // Site name is compared before the coordinates. Two records from differently named sites
        // order by name even if their latitudes would order them the other way.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.SiteName, objTemp.SiteName);
        // As in the other tiers, a field's result is returned as soon as it is nonzero, and only a
        // tie moves on to the next field.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                     comp,
                    thisR.SiteLatitude,
                     objTemp.SiteLatitude) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.SiteLatitude,
                         objTemp.SiteLatitude)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.SiteLatitude,
                         objTemp.SiteLatitude) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.SiteLatitude,
                             objTemp.SiteLatitude)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.SiteLongitude,
                             objTemp.SiteLongitude) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.SiteLongitude,
                                 objTemp.SiteLongitude)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.SiteLongitude,
                                 objTemp.SiteLongitude) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.SiteLongitude,
                                     objTemp.SiteLongitude)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                     comp,
                                    thisR.Comment,
                                     objTemp.Comment) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.Comment,
                                         objTemp.Comment)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.Comment,
                                         objTemp.Comment) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                             comp,
                                            thisR.Comment,
                                             objTemp.Comment)
                                         : CompareMeasurementsAndLabel(comp, thisR, objTemp, null);
    }

    /// <summary>
    /// Tracking latitude, then its Ra and Dec parts, then Offset and Exposure. TrackingLatitudeRa
    /// is compared as text but TrackingLatitudeDec as a number, so the two parts do not order the
    /// same way. A negative Exposure result is returned here, and any other goes on as n.
    /// </summary>
    internal static int CompareReadingsAndCounts(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // An empty TrackingLatitude sorts before any value, because None comes before Some in
        // option comparison.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, thisR.TrackingLatitude, objTemp.TrackingLatitude);
        // Offset and Exposure are optional ints. A record that has an Offset sorts after one with
        // none, whatever the Offset's size.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                     comp,
                    thisR.TrackingLatitudeRa,
                     objTemp.TrackingLatitudeRa) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.TrackingLatitudeRa,
                         objTemp.TrackingLatitudeRa)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.TrackingLatitudeRa,
                         objTemp.TrackingLatitudeRa) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                             comp,
                            thisR.TrackingLatitudeRa,
                             objTemp.TrackingLatitudeRa)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.TrackingLatitudeDec,
                             objTemp.TrackingLatitudeDec) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.TrackingLatitudeDec,
                                 objTemp.TrackingLatitudeDec)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.TrackingLatitudeDec,
                                 objTemp.TrackingLatitudeDec) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.TrackingLatitudeDec,
                                     objTemp.TrackingLatitudeDec)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.Offset,
                                     objTemp.Offset) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.Offset,
                                         objTemp.Offset)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.Offset,
                                         objTemp.Offset) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.Offset,
                                             objTemp.Offset)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.Exposure,
                                             objTemp.Exposure) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                                 comp,
                                                thisR.Exposure,
                                                 objTemp.Exposure)
                                             : CompareTextAndMeasurements(
                                                 comp,
                                                thisR,
                                                 objTemp,
                                                 LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                                     comp,
                                                    thisR.Exposure,
                                                     objTemp.Exposure),
                                                null);
    }

    /// <summary>
    /// A positive n, which here is the FWHM result, decides at once. At zero, telescope and object
    /// names decide, then eccentricity and signal-to-noise, before the tracking fields.
    /// </summary>
    internal static int CompareNamesAndScores(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // n arrives as zero or positive, because negative FWHM results are returned by the caller.
        if (n > 0)
        {
            // The FWHM result is returned unchanged.
            return n;
        }

        // Names are compared as optional strings through comp, so a missing telescope name sorts
        // before any given name.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.TelescopeName, objTemp.TelescopeName);
        // Eccentricity and SignalToNoise are compared as doubles, so a difference in the smallest
        // digit is enough to decide the order.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                     comp,
                    thisR.ObjectName,
                     objTemp.ObjectName) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.ObjectName,
                         objTemp.ObjectName)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.ObjectName,
                         objTemp.ObjectName) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                             comp,
                            thisR.ObjectName,
                             objTemp.ObjectName)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.Eccentricity,
                             objTemp.Eccentricity) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.Eccentricity,
                                 objTemp.Eccentricity)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.Eccentricity,
                                 objTemp.Eccentricity) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.Eccentricity,
                                     objTemp.Eccentricity)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.SignalToNoise,
                                     objTemp.SignalToNoise) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.SignalToNoise,
                                         objTemp.SignalToNoise)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.SignalToNoise,
                                         objTemp.SignalToNoise) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.SignalToNoise,
                                             objTemp.SignalToNoise)
                                         : CompareReadingsAndCounts(comp, thisR, objTemp, null);
    }

    /// <summary>
    /// Filter, focuser position, focuser temperature, HFR, then FWHM. comp is handed to every
    /// option comparison, so the same comparer governs how the inner strings and doubles are
    /// ordered. A negative FWHM result is returned here. A zero or positive one goes on as n.
    /// </summary>
    internal static int CompareSensorValues(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // Filter is the first field of this tier and outranks every focuser and star reading after
        // it.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.Filter, objTemp.Filter);
        // Focuser position is compared as a double, so 1000.0 sorts before 1000.5 no matter what
        // temperature either record carries.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                     comp,
                    thisR.FocuserPosition,
                     objTemp.FocuserPosition) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.FocuserPosition,
                         objTemp.FocuserPosition)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.FocuserPosition,
                         objTemp.FocuserPosition) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.FocuserPosition,
                             objTemp.FocuserPosition)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.FocuserTemperature,
                             objTemp.FocuserTemperature) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.FocuserTemperature,
                                 objTemp.FocuserTemperature)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                 comp,
                                thisR.FocuserTemperature,
                                 objTemp.FocuserTemperature) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.FocuserTemperature,
                                     objTemp.FocuserTemperature)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                     comp,
                                    thisR.StarHfr,
                                     objTemp.StarHfr) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.StarHfr,
                                         objTemp.StarHfr)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                         comp,
                                        thisR.StarHfr,
                                         objTemp.StarHfr) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.StarHfr,
                                             objTemp.StarHfr)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                             comp,
                                            thisR.StarFwhm,
                                             objTemp.StarFwhm) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                                                 comp,
                                                thisR.StarFwhm,
                                                 objTemp.StarFwhm)
                                             : CompareNamesAndScores(comp, thisR, objTemp, LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, thisR.StarFwhm, objTemp.StarFwhm), null);
    }

    /// <summary>
    /// A positive n, which here is the Width result, decides at once. Only zero falls through to
    /// Target, SensorTemperature, ObservationDate and FrameType. ObservationDate is separate from
    /// CaptureTime, so it can only break ties left after capture time and every field between them.
    /// </summary>
    internal static int CompareTimestampedLabels(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // n is zero or positive here, because a negative Width result never reaches this method.
        if (n > 0)
        {
            // The Width result is returned unchanged.
            return n;
        }

        // Target is compared as text before sensor temperature. Frames of the same target group
        // together only when everything compared before Target ties.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.Target, objTemp.Target);
        // SensorTemperature ties are exact double equality. -10.0 and -10.01 are different, and
        // -10.01 sorts first.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                     comp,
                    thisR.SensorTemperature,
                     objTemp.SensorTemperature) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.SensorTemperature,
                         objTemp.SensorTemperature)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                         comp,
                        thisR.SensorTemperature,
                         objTemp.SensorTemperature) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(
                             comp,
                            thisR.SensorTemperature,
                             objTemp.SensorTemperature)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                             comp,
                            thisR.ObservationDate,
                             objTemp.ObservationDate) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                                 comp,
                                thisR.ObservationDate,
                                 objTemp.ObservationDate)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                                 comp,
                                thisR.ObservationDate,
                                 objTemp.ObservationDate) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(
                                     comp,
                                    thisR.ObservationDate,
                                     objTemp.ObservationDate)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                     comp,
                                    thisR.FrameType,
                                     objTemp.FrameType) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.FrameType,
                                         objTemp.FrameType)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                         comp,
                                        thisR.FrameType,
                                         objTemp.FrameType) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                                             comp,
                                            thisR.FrameType,
                                             objTemp.FrameType)
                                         : CompareSensorValues(
                                                 comp,
                                                thisR,
                                                 objTemp,
                                                null);
    }

    /// <summary>
    /// Runs only when capture time, camera, run instance and checksum all tie. Size fields go
    /// Height, then BitDepth, then Width, so height outranks width. For example, with equal Dec and
    /// Ra, a 1920x1080 frame sorts before a 1600x1200 one because 1080 &lt; 1200, even though it is
    /// wider. A negative Width result is returned here. Otherwise it goes on as n, so zero hands
    /// over to the next tier.
    /// </summary>
    internal static int CompareIdentifiers(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, Unit unitVar)
    {
        // Dec is compared before Ra, and both are optional strings. They order by text, not by
        // angle, so "10" sorts before "9". In an option comparison None sorts before any Some
        // value, so records with no value come first.
        var num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, thisR.DecPrecise, objTemp.DecPrecise);
        // Every field here is optional, so a missing value always sorts ahead of a present one of
        // the same field.
        return num < 0
            ? num
            : num > 0
            ? num
            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                     comp,
                    thisR.RaPrecise,
                     objTemp.RaPrecise) < 0
                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.RaPrecise,
                         objTemp.RaPrecise)
                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                         comp,
                        thisR.RaPrecise,
                         objTemp.RaPrecise) > 0
                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                             comp,
                            thisR.RaPrecise,
                             objTemp.RaPrecise)
                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                             comp,
                            thisR.Height,
                             objTemp.Height) < 0
                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.Height,
                                 objTemp.Height)
                             : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                 comp,
                                thisR.Height,
                                 objTemp.Height) > 0
                                 ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.Height,
                                     objTemp.Height)
                                 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                     comp,
                                    thisR.BitDepth,
                                     objTemp.BitDepth) < 0
                                     ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.BitDepth,
                                         objTemp.BitDepth)
                                     : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                         comp,
                                        thisR.BitDepth,
                                         objTemp.BitDepth) > 0
                                         ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.BitDepth,
                                             objTemp.BitDepth)
                                         : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                             comp,
                                            thisR.Width,
                                             objTemp.Width) < 0
                                             ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(
                                                 comp,
                                                thisR.Width,
                                                 objTemp.Width)
                                             : CompareTimestampedLabels(
                                                     comp,
                                                    thisR,
                                                     objTemp,
                                                     LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(comp, thisR.Width, objTemp.Width),
                                                    null);
    }

    /// <summary>
    /// Entry of the comparison chain. n is a result the caller has already computed. A positive n
    /// is returned at once, and zero lets the fields here decide. n must be zero or positive,
    /// because this method never returns a negative n; it just goes on comparing. The fields are
    /// then taken in order: capture time, camera name, camera run instance, checksum, then
    /// CompareIdentifiers and the methods it leads to. Results are passed through as produced
    /// rather than reduced to -1/0/1, so callers must test only the sign.
    /// </summary>
    internal static int CompareCaptureTimeAndPaths(IComparer comp, ArtifactRecord thisR, ArtifactRecord objTemp, int n, Unit unitVar)
    {
        // A positive n decides at once. Zero lets the capture fields below decide.
        if (n > 0)
        {
            // The caller's positive result is kept as is, with no change of magnitude.
            return n;
        }

        // DateTime.Compare looks only at ticks and ignores Kind. A UTC time and a local time with
        // the same ticks count as equal, even though they describe different instants.
        var num = DateTime.Compare(thisR.CaptureTime, objTemp.CaptureTime);
        // Ordinal comparison goes by UTF-16 code unit, so the order does not change with the
        // current culture and upper case sorts before lower case ("Z" before "a"). A null string
        // sorts before any non-null string, and two nulls are equal. Each comparison is evaluated
        // again in the branch that returns it, so it must give the same answer every time it runs.
        return num < 0
            ? num
            : num > 0
            ? num
            : string.CompareOrdinal(thisR.CameraName, objTemp.CameraName) < 0
                     ? string.CompareOrdinal(thisR.CameraName, objTemp.CameraName)
                     : string.CompareOrdinal(thisR.CameraName, objTemp.CameraName) > 0
                         ? string.CompareOrdinal(thisR.CameraName, objTemp.CameraName)
                         : string.CompareOrdinal(thisR.CameraRunInstance, objTemp.CameraRunInstance) < 0
                             ? string.CompareOrdinal(thisR.CameraRunInstance, objTemp.CameraRunInstance)
                             : string.CompareOrdinal(thisR.CameraRunInstance, objTemp.CameraRunInstance) > 0
                                 ? string.CompareOrdinal(thisR.CameraRunInstance, objTemp.CameraRunInstance)
                                 : string.CompareOrdinal(thisR.Checksum, objTemp.Checksum) < 0
                                     ? string.CompareOrdinal(thisR.Checksum, objTemp.Checksum)
                                     : string.CompareOrdinal(thisR.Checksum, objTemp.Checksum) > 0
                                         ? string.CompareOrdinal(thisR.Checksum, objTemp.Checksum)
                                         : CompareIdentifiers(comp, thisR, objTemp, null);
    }
}
