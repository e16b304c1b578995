/*
 * Hashes and compares source metadata records field by field, and merges a per-source field across
 * many records into keyword entries. Equality runs as chains of nested checks: the comparer-based
 * chain starts at EqualsThirdGroup and falls through to EqualsSecondGroup and EqualsFirstGroup,
 * while the comparer-free chain starts at EqualsFifthGroup and ends in EqualsFourthGroup, so each
 * chain stops at the first field that differs. The merge helpers reduce an array of optional
 * values to nothing, one value or a comma-joined list of distinct values. AddStringKeyword and
 * AddDoubleKeyword then turn a single value into a keyword and a list into a HISTORY note, and the
 * two format methods turn decimal degrees into space-separated sexagesimal text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq.RuntimeHelpers;
using XisfLib.Core;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary>
    /// Folds each field's hash into one accumulator, starting from 0 and going from SessionDate
    /// back to OriginalFileName, then ArtifactId. Each step adds the field hash to the accumulator
    /// shifted left 6 and right 2 and then adds the constant, so field order changes the result and
    /// two records with the same values in swapped fields hash differently. Arithmetic wraps on
    /// overflow in the default unchecked context. The unit parameter carries no data and callers
    /// pass null.
    /// </summary>
    internal static int ComputeCombinedHash(IEqualityComparer comp, SourceMetaLike @this, Unit unitVar)
    {
        int num = 0;
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.SessionDate) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.UsbLimit) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.SetTemp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Subtype) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ApertureDiameter) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.YPixelSize) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.XPixelSize) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.BayerPattern) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.YBinning) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.XBinning) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.SensorTemp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ReadoutMode) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Offset) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Gain) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.FocalLength) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Instrument) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Telescope) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Dec) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Ra) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Filter) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ObjectName) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.DateObs) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ExposureTime) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.OriginalFileName) + ((num << 6) + (num >> 2)));
        // ArtifactId is hashed with its own GetHashCode rather than the supplied comparer, and a
        // null ArtifactId contributes 0.
        num = -1640531527 + ((@this.ArtifactId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Last link of the comparer-based chain: it compares the sensor, optics and session fields and
    /// is reached only after EqualsSecondGroup has matched its own fields.
    /// </summary>
    internal static bool EqualsFirstGroup(SourceMetaLike @this, SourceMetaLike obj, IEqualityComparer comp, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.BayerPattern, obj.BayerPattern))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.XPixelSize, obj.XPixelSize))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.YPixelSize, obj.YPixelSize))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ApertureDiameter, obj.ApertureDiameter))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Subtype, obj.Subtype))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.SetTemp, obj.SetTemp))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.UsbLimit, obj.UsbLimit))
                                {
                                    // Only when every earlier field has matched does the
                                    // SessionDate comparison decide the result.
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.SessionDate, obj.SessionDate);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Middle link of the comparer-based chain, covering instrument and camera settings; on a full
    /// match it hands over to EqualsFirstGroup, so a true result means both groups match.
    /// </summary>
    internal static bool EqualsSecondGroup(SourceMetaLike @this, SourceMetaLike obj, IEqualityComparer comp, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Instrument, obj.Instrument))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.FocalLength, obj.FocalLength))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Gain, obj.Gain))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Offset, obj.Offset))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ReadoutMode, obj.ReadoutMode))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.SensorTemp, obj.SensorTemp))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.XBinning, obj.XBinning))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.YBinning, obj.YBinning))
                                    {
                                        // The unit argument is passed as null because it carries
                                        // no value.
                                        return EqualsFirstGroup(@this, obj, comp, null);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Entry point of the comparer-based chain. It checks the per-frame fields (file name,
    /// exposure, observation date, object, filter, coordinates, telescope) first and then delegates
    /// to EqualsSecondGroup, so true means all three groups matched under the given comparer.
    /// </summary>
    internal static bool EqualsThirdGroup(SourceMetaLike @this, SourceMetaLike obj, IEqualityComparer comp, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.OriginalFileName, obj.OriginalFileName))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ExposureTime, obj.ExposureTime))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.DateObs, obj.DateObs))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ObjectName, obj.ObjectName))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Filter, obj.Filter))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Ra, obj.Ra))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Dec, obj.Dec))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Telescope, obj.Telescope))
                                    {
                                        return EqualsSecondGroup(@this, obj, comp, null);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Last link of the comparer-free chain, covering binning, sensor, optics and session fields.
    /// GenericEqualityERIntrinsic uses equivalence-relation semantics, so two NaN values count as
    /// equal here, which keeps equality reflexive for float fields.
    /// </summary>
    internal static bool EqualsFourthGroup(SourceMetaLike @this, SourceMetaLike obj, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.XBinning, obj.XBinning))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.YBinning, obj.YBinning))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.BayerPattern, obj.BayerPattern))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.XPixelSize, obj.XPixelSize))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.YPixelSize, obj.YPixelSize))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ApertureDiameter, obj.ApertureDiameter))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Subtype, obj.Subtype))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.SetTemp, obj.SetTemp))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.UsbLimit, obj.UsbLimit))
                                        {
                                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.SessionDate, obj.SessionDate);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Entry point of the comparer-free chain, starting with coordinates, telescope and camera
    /// settings and then calling EqualsFourthGroup. Unlike EqualsThirdGroup it does not compare
    /// OriginalFileName, ExposureTime, DateObs, ObjectName or Filter.
    /// </summary>
    internal static bool EqualsFifthGroup(SourceMetaLike @this, SourceMetaLike obj, Unit unitVar)
    {
        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Ra, obj.Ra))
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Dec, obj.Dec))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Telescope, obj.Telescope))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Instrument, obj.Instrument))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.FocalLength, obj.FocalLength))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Gain, obj.Gain))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.Offset, obj.Offset))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ReadoutMode, obj.ReadoutMode))
                                    {
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.SensorTemp, obj.SensorTemp))
                                        {
                                            return EqualsFourthGroup(@this, obj, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Collapses optional strings into one optional result. It returns None (null) when no value
    /// survives the chooser, the sole value when all surviving values are equal, and otherwise the
    /// distinct values joined with commas in first-seen order. Example: Some "Ha", None, Some "Ha"
    /// gives Some "Ha"; Some "L", Some "R", Some "L" gives Some "L,R".
    /// </summary>
    internal static FSharpOption<string> CombineDistinctStrings(FSharpOption<string>[] values)
    {
        string[] array = ArrayModule.Choose(OptionStringIdentity.Instance, values);
        if (array.Length == 0)
        {
            return null;
        }
        // Distinct is computed here to count the values and again below to build the list, so a
        // single distinct value returns the first surviving element as it stands.
        if (ArrayModule.Length(ArrayModule.Distinct(array)) == 1)
        {
            return FSharpOption<string>.Some(array[0]);
        }
        string[] values2 = ArrayModule.Distinct(array);
        return FSharpOption<string>.Some(StringModule.Concat(",", values2));
    }

    /// <summary>
    /// Same reduction for doubles, with every value rendered using fmt and the invariant culture so
    /// that the decimal separator is always a dot whatever the machine's locale. If the predicate
    /// built from the array holds for every element, the first value alone is formatted.
    /// </summary>
    internal static FSharpOption<string> CombineDistinctDoubles(FSharpOption<double>[] values, string fmt)
    {
        double[] array = ArrayModule.Choose(DoubleOptionIdentity.Instance, values);
        if (array.Length == 0)
        {
            return null;
        }
        if (ArrayModule.ForAll(new FirstValueEqualityTest(array), array))
        {
            return FSharpOption<string>.Some(array[0].ToString(fmt, CultureInfo.InvariantCulture));
        }
        // Distinct runs on the formatted strings, not on the raw doubles, so values that round to
        // the same text collapse into one. With fmt "F1", 300.04 and 300.02 fail the equality test
        // but both become "300.0", giving Some "300.0" with no comma.
        string[] values2 = ArrayModule.Distinct(array.Select(v => v.ToString(fmt, CultureInfo.InvariantCulture)).ToArray());
        return FSharpOption<string>.Some(StringModule.Concat(",", values2));
    }

    /// <summary>
    /// Returns the first surviving value as a number when the predicate holds for all of them, and
    /// None both when nothing survives and when the values disagree, so a caller cannot tell those
    /// two cases apart from the result.
    /// </summary>
    internal static FSharpOption<double> CommonDoubleValue(FSharpOption<double>[] values)
    {
        double[] array = ArrayModule.Choose(DoubleOptionPicker.Instance, values);
        if (array.Length == 0)
        {
            return null;
        }
        if (ArrayModule.ForAll(new DoubleFirstValueTest(array), array))
        {
            return FSharpOption<double>.Some(array[0]);
        }
        return null;
    }

    /// <summary>
    /// Applies the selector to every source, merges the results with CombineDistinctStrings, and
    /// adds one entry to either keywords or history. Nothing is added when no source has a value.
    /// </summary>
    internal static void AddStringKeyword(SourceMetaLike[] sources, List<XisfCoreElement> keywords, List<XisfCoreElement> history, string name, FSharpFunc<SourceMetaLike, FSharpOption<string>> selector)
    {
        FSharpOption<string> fSharpOption = CombineDistinctStrings(sources.Select(selector.Invoke).ToArray());
        if (fSharpOption == null)
        {
            return;
        }
        string value = fSharpOption.Value;
        // A comma in the merged text is the only signal that values varied, so a single value that
        // itself contains a comma is also routed to history.
        if (value.Contains(","))
        {
            string value2 = fSharpOption.Value;
            List<XisfCoreElement> obj = history;
            string text = name + " values varied: " + value2;
            // Variation is recorded as a HISTORY entry whose text names the keyword and lists the
            // distinct values, for example "FILTER values varied: L,R".
            obj.Add(new XisfFitsKeyword("HISTORY", "", text, null));
        }
        else
        {
            string value3 = fSharpOption.Value;
            // A single string value is wrapped in single quotes, the FITS form for string values,
            // before it is stored under the given name.
            keywords.Add(new XisfFitsKeyword(name, "'" + value3 + "'", "", null));
        }
    }

    /// <summary>
    /// Double counterpart of AddStringKeyword. It merges through CombineDistinctDoubles with fmt,
    /// so what counts as varied depends on the formatted text and not on the raw numbers.
    /// </summary>
    internal static void AddDoubleKeyword(SourceMetaLike[] sources, List<XisfCoreElement> keywords, List<XisfCoreElement> history, string name, FSharpFunc<SourceMetaLike, FSharpOption<double>> selector, string fmt)
    {
        FSharpOption<string> fSharpOption = CombineDistinctDoubles(sources.Select(selector.Invoke).ToArray(), fmt);
        if (fSharpOption == null)
        {
            return;
        }
        string value = fSharpOption.Value;
        if (value.Contains(","))
        {
            string value2 = fSharpOption.Value;
            List<XisfCoreElement> obj = history;
            string text = name + " values varied: " + value2;
            obj.Add(new XisfFitsKeyword("HISTORY", "", text, null));
        }
        else
        {
            string value3 = fSharpOption.Value;
            // Numeric values are stored unquoted, exactly as formatted by fmt.
            keywords.Add(new XisfFitsKeyword(name, value3, "", null));
        }
    }

    /// <summary>
    /// Converts right ascension in degrees to hours, minutes and seconds by dividing by 15 and then
    /// peeling off integer parts, truncating toward zero at each step. Example: 83.8221 gives
    /// 5.58814 h, so 5 h; 0.58814 × 60 = 35.2884, so 35 min; 0.2884 × 60 = 17.304 s, giving "5 35
    /// 17.304".
    /// </summary>
    internal static string FormatRightAscension(double ra)
    {
        double num2 = ra / 15.0;
        int num3 = (int)num2;
        double num4 = (num2 - (double)num3) * 60.0;
        int num5 = (int)num4;
        double num6 = (num4 - (double)num5) * 60.0;
        // Hours use %d with no padding, while minutes are padded to two digits and seconds to
        // width 6 with three decimals.
        return FSharpFunc<int, int>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>, Unit, string, string, Tuple<int, int, double>>("%d %02d %06.3f")), num3, num5, num6);
    }

    /// <summary>
    /// Converts declination in degrees to a signed degrees, minutes, seconds string. Example:
    /// -5.391 gives sign "-", 5 degrees, 0.391 × 60 = 23.46, so 23 minutes, and 0.46 × 60 = 27.6
    /// seconds, giving "-05 23 27.60".
    /// </summary>
    internal static string FormatDeclination(double dec)
    {
        // The sign is taken before Math.Abs because truncating a value such as -0.5 to int gives 0
        // and would drop it; negative zero is not less than zero and so prints as "+".
        string item = ((!(dec < 0.0)) ? "+" : "-");
        double num2 = Math.Abs(dec);
        int num3 = (int)num2;
        double num4 = (num2 - (double)num3) * 60.0;
        int num5 = (int)num4;
        double num6 = (num4 - (double)num5) * 60.0;
        return FSharpFunc<string, int>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<double, string>>>>, Unit, string, string, Tuple<string, int, int, double>>("%s%02d %02d %05.2f")), item, num3, num5, num6);
    }
}
