/*
 * Orders source metadata records field by field, lists an aligned source's calibration masters
 * that the catalogue no longer resolves, and loads the star list a sidecar JSON file stores for an
 * artifact. The comparison walks a fixed field array and stops at the first difference. The health
 * collector and key selector are F# function objects that the aligned-integration code can pass
 * where F# functions are expected.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary> SourceMetaLike order after artifactId and originalFileName: the other fields in declaration order. </summary>
    internal static int CompareRemainingFields(SourceMetaLike @this, SourceMetaLike obj, Unit unitVar) =>
        CompareRemainingFieldsWith(LanguagePrimitives.GenericComparer, @this, obj, unitVar);

    /// <summary>
    /// Both arrays come from remainingFields, so they have the same length and order. Example:
    /// equal ExposureTime but different DateObs makes DateObs decide, and later fields are never
    /// compared.
    /// </summary>
    internal static int CompareRemainingFieldsWith(IComparer comp, SourceMetaLike @this, SourceMetaLike obj, Unit unitVar)
    {
        object[] a = remainingFields(@this), b = remainingFields(obj);
        for (int i = 0; i < a.Length; i++)
        {
            // Goes through F#'s generic comparison with the supplied comparer instead of
            // IComparable, so option and record fields compare by F# rules.
            int order = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, a[i], b[i]);
            if (order != 0) return order;
        }
        return 0;
    }

    /// <summary>
    /// The position of each field in this array sets its precedence in the ordering, so reordering
    /// or inserting a field changes how records sort.
    /// </summary>
    private static object[] remainingFields(SourceMetaLike s) => new object[]
    {
        s.ExposureTime, s.DateObs, s.ObjectName, s.Filter, s.Ra, s.Dec, s.Telescope, s.Instrument, s.FocalLength, s.Gain, s.Offset,
        s.ReadoutMode, s.SensorTemp, s.XBinning, s.YBinning, s.BayerPattern, s.XPixelSize, s.YPixelSize, s.ApertureDiameter, s.Subtype,
        s.SetTemp, s.UsbLimit, s.SessionDate,
    };

    public static partial class AlignedIntegration
    {
        /// <summary> (slot, id): the key brokenRecipes de-duplicates master entries by. </summary>
        internal sealed class HealthDtoKeySelector : FSharpFunc<CalibrationMasterHealthDto, Tuple<string, string>>
        {
            /// <summary>
            /// Tuple gives structural equality, so two entries with the same slot and id fall on
            /// one key.
            /// </summary>
            public override Tuple<string, string> Invoke(CalibrationMasterHealthDto h) => Tuple.Create(h.Slot, h.Id);

            internal static readonly HealthDtoKeySelector Instance = new HealthDtoKeySelector();
        }

        /// <summary> The masters a source's calibration names that the catalogue no longer holds. </summary>
        internal sealed class SourceMasterHealthCollector : FSharpFunc<AlignedSource, FSharpList<CalibrationMasterHealthDto>>
        {
            public Catalog catalog;

            internal SourceMasterHealthCollector(Catalog catalog) { this.catalog = catalog; }

            /// <summary>
            /// Checks bias, dark and flat in that order. A slot with no id is skipped, and a slot
            /// is reported only when its id fails to resolve in the catalogue. Example: no bias,
            /// dark "d1" unknown, flat found gives the single entry ("dark", "d1", "missing").
            /// </summary>
            public override FSharpList<CalibrationMasterHealthDto> Invoke(AlignedSource s)
            {
                var broken = new[] { Tuple.Create("bias", s.Spec.BiasId), Tuple.Create("dark", s.Spec.DarkId), Tuple.Create("flat", s.Spec.FlatId) }
                    .Where(m => m.Item2 != null && catalog.GetById.Invoke(m.Item2.Value) == null)
                    .Select(m => new CalibrationMasterHealthDto(m.Item1, m.Item2.Value, "missing"));
                // The query is lazy, so the catalogue lookups run here when the list is built.
                return ListModule.OfSeq(broken);
            }
        }
    }
}

public static partial class AlignmentEval
{
    /// <summary>
    /// The stars the tile service detected for an artifact (thumbRoot/stars/{id}.json: width,
    /// height and rows of posX, posY, netFlux, background, peak, fwhm, hfr, roundness, snr), or None.
    /// </summary>
    public static FSharpOption<Tuple<Stars.DetectedStar[], int, int>> loadStarsFromSidecar(TileService tiles, string id)
    {
        string path = Path.Combine(tiles.ThumbRoot.Invoke(null), "stars", id + ".json");
        // A missing sidecar returns None (null is F# None).
        if (!File.Exists(path)) return null;
        try
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllBytes(path));
            JsonElement root = doc.RootElement;
            // String-valued numbers are parsed with the invariant culture. The first nine values
            // of a row map in order onto DetectedStar. A row with fewer than nine values throws
            // IndexOutOfRangeException, which makes the whole file count as absent.
            Stars.DetectedStar[] stars = root.GetProperty("stars").EnumerateArray()
                .Select(row => row.EnumerateArray().Select(v => v.ValueKind == JsonValueKind.String
                    ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble()).ToArray())
                .Select(v => new Stars.DetectedStar(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8])).ToArray();
            return FSharpOption<Tuple<Stars.DetectedStar[], int, int>>.Some(Tuple.Create(stars, root.GetProperty("width").GetInt32(), root.GetProperty("height").GetInt32()));
        }
        catch (Exception ex) when (ex is JsonException || ex is IOException || ex is InvalidOperationException || ex is IndexOutOfRangeException || ex is System.Collections.Generic.KeyNotFoundException)
        {
            // Only the listed exception types are swallowed; any other exception propagates.
            return null;
        }
    }
}
