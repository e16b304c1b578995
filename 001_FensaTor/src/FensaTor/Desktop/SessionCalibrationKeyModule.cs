using System.Globalization;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Pure canonical encoding of a <see cref="SessionCalibrationKey"/>:
/// <c>filterGroup | filterName | wavelengthNm | bandpassNm | readoutMode |
/// instrumentId | imageWidthPx | imageHeightPx | cameraId | settingsHash</c>,
/// pipe-delimited with fixed field order. A missing filter group is rendered as
/// <c>∅</c> so an absent value and an actual identifier remain
/// distinguishable. No I/O.
/// </summary>
public static class SessionCalibrationKeyModule
{
    /// <summary>
    /// The round-trip format writes doubles in invariant culture so that parsing the text gives
    /// back the same value, for example 656.28 stays "656.28" on any locale.
    /// </summary>
    internal static string FormatRoundTrip(double v) => v.ToString("R", CultureInfo.InvariantCulture);

    /// <summary>
    /// The key is only stable while the field order and the separator stay the same; if either
    /// changes, no existing stored record will match its key again.
    /// </summary>
    public static string canonical(SessionCalibrationKey k)
    {
        var filterGroup = k.FilterGroup;

        return string.Join(
            "|",
            new[]
            {
                filterGroup == null ? "∅" : filterGroup.Value,
                k.FilterName,
                FormatRoundTrip(k.WavelengthNm),
                FormatRoundTrip(k.BandpassNm),
                k.ReadoutMode,
                k.InstrumentId.ToString(CultureInfo.InvariantCulture),
                k.ImageWidthPx.ToString(CultureInfo.InvariantCulture),
                k.ImageHeightPx.ToString(CultureInfo.InvariantCulture),
                k.CameraId.ToString(CultureInfo.InvariantCulture),
                k.SettingsHash
            });
    }
}
