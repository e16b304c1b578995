/*
 * Reads single header keywords as numbers and defines the generic record that holds a frame's
 * parsed header values. kwFloat and kwInt both ask FrameFormats.kwValue for the raw text and then
 * use tryFloat or tryInt. Either step can yield None, and both failures look the same to the
 * caller. ImageHeaderData gives each of its forty-two fields its own type parameter, so each
 * field's stored type is whatever the constructing code passes. Its constructor takes the values
 * in alphabetical order of field name.
 */
using System;
using System.Globalization;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class CatalogScan
    {
        /// <summary>A keyword's value parsed as a float; None when missing or not a number.</summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static FSharpOption<double> kwFloat(string name, FrameHeader image)
        {
            // A missing keyword comes back as null (None) and returns None at once; otherwise the
            // text is parsed, and a non-numeric value also gives None.
            FSharpOption<string> v = FrameFormats.kwValue(name, image);
            return v == null ? null : tryFloat(v.Value);
        }

        /// <summary>A keyword's value parsed as a plain integer; None when missing or not an integer.</summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static FSharpOption<int> kwInt(string name, FrameHeader image)
        {
            // Same path as kwFloat but through tryInt, so text that parses only as a float, such
            // as "1.5", gives None.
            FSharpOption<string> v = FrameFormats.kwValue(name, image);
            return v == null ? null : tryInt(v.Value);
        }
    }

    /// <summary>
    /// The anonymous record CatalogScan.fromImage returns: one field per header value, constructor
    /// arguments and type parameters in alphabetical order of the field names.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ImageHeaderData<TAirmass, TBayerPattern, TCameraId, TCategory, TChannelCount, TDateAvg, TDateLoc, TDateObs, TDec, TExposureTime, TFilter, TFocalLength, TFocalRatio, TFocuserPosition, TFocuserTemp, TGain, TInstrument, TIsPreCalibrated, TIso, TNCombine, TNativeHeight, TNativeWidth, TObjectName, TObserverLatitude, TObserverLongitude, TOffset, TPierSide, TRa, TReadoutMode, TRotatorAngle, TSampleFormat, TSensorTemp, TSessionDate, TSetTemp, TSoftware, TSubtype, TTelescope, TUsbLimit, TXBinning, TXPixelSize, TYBinning, TYPixelSize>
    {
        /// <summary>
        /// Every property is get-only and set once by the constructor, so an instance never changes
        /// after it is built.
        /// </summary>
        public TAirmass Airmass { get; }
        public TBayerPattern BayerPattern { get; }
        public TCameraId CameraId { get; }
        public TCategory Category { get; }
        public TChannelCount ChannelCount { get; }
        public TDateAvg DateAvg { get; }
        public TDateLoc DateLoc { get; }
        public TDateObs DateObs { get; }
        public TDec Dec { get; }
        public TExposureTime ExposureTime { get; }
        public TFilter Filter { get; }
        public TFocalLength FocalLength { get; }
        public TFocalRatio FocalRatio { get; }
        public TFocuserPosition FocuserPosition { get; }
        public TFocuserTemp FocuserTemp { get; }
        public TGain Gain { get; }
        public TInstrument Instrument { get; }
        public TIsPreCalibrated IsPreCalibrated { get; }
        public TIso Iso { get; }
        public TNCombine NCombine { get; }
        public TNativeHeight NativeHeight { get; }
        public TNativeWidth NativeWidth { get; }
        public TObjectName ObjectName { get; }
        public TObserverLatitude ObserverLatitude { get; }
        public TObserverLongitude ObserverLongitude { get; }
        public TOffset Offset { get; }
        public TPierSide PierSide { get; }
        public TRa Ra { get; }
        public TReadoutMode ReadoutMode { get; }
        public TRotatorAngle RotatorAngle { get; }
        public TSampleFormat SampleFormat { get; }
        public TSensorTemp SensorTemp { get; }
        public TSessionDate SessionDate { get; }
        public TSetTemp SetTemp { get; }
        public TSoftware Software { get; }
        public TSubtype Subtype { get; }
        public TTelescope Telescope { get; }
        public TUsbLimit UsbLimit { get; }
        public TXBinning XBinning { get; }
        public TXPixelSize XPixelSize { get; }
        public TYBinning YBinning { get; }
        public TYPixelSize YPixelSize { get; }

        /// <summary>
        /// Arguments are positional and in alphabetical order of field name. Two fields whose type
        /// arguments match, such as two strings, can be swapped without any compile error, so new
        /// fields must be inserted at their alphabetical place.
        /// </summary>
        public ImageHeaderData(TAirmass airmass, TBayerPattern bayerPattern, TCameraId cameraId, TCategory category, TChannelCount channelCount, TDateAvg dateAvg, TDateLoc dateLoc, TDateObs dateObs, TDec dec, TExposureTime exposureTime, TFilter filter, TFocalLength focalLength, TFocalRatio focalRatio, TFocuserPosition focuserPosition, TFocuserTemp focuserTemp, TGain gain, TInstrument instrument, TIsPreCalibrated isPreCalibrated, TIso iso, TNCombine nCombine, TNativeHeight nativeHeight, TNativeWidth nativeWidth, TObjectName objectName, TObserverLatitude observerLatitude, TObserverLongitude observerLongitude, TOffset offset, TPierSide pierSide, TRa ra, TReadoutMode readoutMode, TRotatorAngle rotatorAngle, TSampleFormat sampleFormat, TSensorTemp sensorTemp, TSessionDate sessionDate, TSetTemp setTemp, TSoftware software, TSubtype subtype, TTelescope telescope, TUsbLimit usbLimit, TXBinning xBinning, TXPixelSize xPixelSize, TYBinning yBinning, TYPixelSize yPixelSize)
        {
            // Values are stored as passed, with no null checks and no conversion.
            Airmass = airmass;
            BayerPattern = bayerPattern;
            CameraId = cameraId;
            Category = category;
            ChannelCount = channelCount;
            DateAvg = dateAvg;
            DateLoc = dateLoc;
            DateObs = dateObs;
            Dec = dec;
            ExposureTime = exposureTime;
            Filter = filter;
            FocalLength = focalLength;
            FocalRatio = focalRatio;
            FocuserPosition = focuserPosition;
            FocuserTemp = focuserTemp;
            Gain = gain;
            Instrument = instrument;
            IsPreCalibrated = isPreCalibrated;
            Iso = iso;
            NCombine = nCombine;
            NativeHeight = nativeHeight;
            NativeWidth = nativeWidth;
            ObjectName = objectName;
            ObserverLatitude = observerLatitude;
            ObserverLongitude = observerLongitude;
            Offset = offset;
            PierSide = pierSide;
            Ra = ra;
            ReadoutMode = readoutMode;
            RotatorAngle = rotatorAngle;
            SampleFormat = sampleFormat;
            SensorTemp = sensorTemp;
            SessionDate = sessionDate;
            SetTemp = setTemp;
            Software = software;
            Subtype = subtype;
            Telescope = telescope;
            UsbLimit = usbLimit;
            XBinning = xBinning;
            XPixelSize = xPixelSize;
            YBinning = yBinning;
            YPixelSize = yPixelSize;
        }
    }
}
