/*
 * Holds the frame properties that group lights for shared calibration. Equality and the hash code
 * are both computed from `SessionCalibrationKeyModule.canonical`, so they always agree. Any
 * property affects equality only through that text.
 */
using System;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// The set of frame properties lights must share to be calibrated alike; SessionCalibrationKeyModule
/// gives its canonical text.
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SessionCalibrationKey : IEquatable<SessionCalibrationKey> {
    public FSharpOption<string> FilterGroup { get; }
    public string FilterName { get; }
    public double WavelengthNm { get; }
    public double BandpassNm { get; }
    public string ReadoutMode { get; }
    public int InstrumentId { get; }
    public int ImageWidthPx { get; }
    public int ImageHeightPx { get; }
    public int CameraId { get; }
    public string SettingsHash { get; }

    public SessionCalibrationKey(FSharpOption<string> filterGroup, string filterName, double wavelengthNm, double bandpassNm, string readoutMode, int instrumentId, int imageWidthPx, int imageHeightPx, int cameraId, string settingsHash) {
        FilterGroup = filterGroup; FilterName = filterName; WavelengthNm = wavelengthNm; BandpassNm = bandpassNm; ReadoutMode = readoutMode;
        InstrumentId = instrumentId; ImageWidthPx = imageWidthPx; ImageHeightPx = imageHeightPx; CameraId = cameraId; SettingsHash = settingsHash;
    }

    /// Two keys are equal when their canonical texts are.
    public bool Equals(SessionCalibrationKey other) =>
        other is not null && SessionCalibrationKeyModule.canonical(this) == SessionCalibrationKeyModule.canonical(other);
    /// <summary>
    /// Object equality defers to the typed Equals, so a key and a non-key are never equal.
    /// </summary>
    public override bool Equals(object obj) => obj is SessionCalibrationKey k && Equals(k);
    /// <summary>
    /// The hash comes from the same canonical text as Equals, so equal keys hash alike. The text is
    /// rebuilt on each call.
    /// </summary>
    public override int GetHashCode() => SessionCalibrationKeyModule.canonical(this).GetHashCode();
}
