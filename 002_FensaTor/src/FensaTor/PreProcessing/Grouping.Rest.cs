/*
 * Compares, equates and rule-matches frame grouping metadata. CompareMetaRest supplies F#'s
 * default generic comparer and defers to CompareMetaRestWith, which lets a caller's
 * Category/Subtype result decide before walking Instrument through Filter. The two equality
 * helpers start at different fields (Gain and ExposureTime), so each relies on its caller having
 * checked the fields before that point. groupMatches requires a non-empty rule list and stops at
 * the first rule that fails. RuleTextMatches compares an optional frame value with a rule's
 * ValueText after trimming, ignoring case.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

public static partial class Grouping
{
    /// <summary>
    /// Ordering of FrameGroupingMeta after Category and Subtype: a non-zero subtype order is
    /// returned as it is, then Instrument … Filter in declaration order, each under F# generic
    /// comparison (None before Some).
    /// </summary>
    internal static int CompareMetaRest(FrameGroupingMeta @this, FrameGroupingMeta obj, int subtypeOrder, object unitVar)
    {
        // Supplies F#'s default generic comparer, so strings, numbers and options order as F#
        // compare would; unitVar is handed on and never read.
        return CompareMetaRestWith(LanguagePrimitives.GenericComparer, @this, obj, subtypeOrder, unitVar);
    }

    internal static int CompareMetaRestWith(IComparer comp, FrameGroupingMeta @this, FrameGroupingMeta obj, int subtypeOrder, object unitVar)
    {
        // The caller works out the Category and Subtype order first. Any non-zero value settles
        // the result, so the remaining fields only matter on a tie. For example, subtypeOrder -1
        // returns -1 even when the instruments differ.
        if (subtypeOrder != 0) return subtypeOrder;
        // Each later line runs only while c is still 0, which gives lexicographic order: the first
        // field that differs decides. Moving or inserting a line changes how groups sort.
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.InstrumentValue, obj.InstrumentValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.TelescopeValue, obj.TelescopeValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.GainValue, obj.GainValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.OffsetValue, obj.OffsetValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ReadoutModeValue, obj.ReadoutModeValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.XBinningValue, obj.XBinningValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.YBinningValue, obj.YBinningValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.FocalLengthValue, obj.FocalLengthValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ExposureTimeValue, obj.ExposureTimeValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.SensorTempValue, obj.SensorTempValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.SetTempValue, obj.SetTempValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.NativeWidthValue, obj.NativeWidthValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.NativeHeightValue, obj.NativeHeightValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.CameraIdValue, obj.CameraIdValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.IsoValue, obj.IsoValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.UsbLimitValue, obj.UsbLimitValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ObjectNameValue, obj.ObjectNameValue);
        if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.FilterValue, obj.FilterValue);
        // 0 only when every field from Instrument to Filter compares equal. Otherwise the result
        // is the first non-zero comparison as the comparer gave it, not reduced to -1 or +1.
        return c;
    }

    /// <summary>Equality of Gain … Filter under the caller's comparer (Category to Telescope are
    /// checked by the caller).</summary>
    internal static bool MetaRestEqualsWith(FrameGroupingMeta @this, FrameGroupingMeta obj, IEqualityComparer comp, object unitVar)
    {
        // Begins at Gain, not Instrument, so it is only a full equality when combined with the
        // caller's earlier checks. The && chain short-circuits at the first unequal field. Under
        // F# generic equality, two None values are equal and None never equals Some.
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.GainValue, obj.GainValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.OffsetValue, obj.OffsetValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ReadoutModeValue, obj.ReadoutModeValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.XBinningValue, obj.XBinningValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.YBinningValue, obj.YBinningValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.FocalLengthValue, obj.FocalLengthValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ExposureTimeValue, obj.ExposureTimeValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.SensorTempValue, obj.SensorTempValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.SetTempValue, obj.SetTempValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.NativeWidthValue, obj.NativeWidthValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.NativeHeightValue, obj.NativeHeightValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.CameraIdValue, obj.CameraIdValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.IsoValue, obj.IsoValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.UsbLimitValue, obj.UsbLimitValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.ObjectNameValue, obj.ObjectNameValue)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.FilterValue, obj.FilterValue);
    }

    /// <summary>Equality of ExposureTime … Filter (the tail of MetaFieldsEqual).</summary>
    internal static bool MetaRestEquals(FrameGroupingMeta @this, FrameGroupingMeta obj, object unitVar)
    {
        // Uses F#'s equivalence-relation equality, with no caller comparer. Under this form NaN
        // equals NaN, so two frames whose temperature is NaN still count as equal here.
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ExposureTimeValue, obj.ExposureTimeValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.SensorTempValue, obj.SensorTempValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.SetTempValue, obj.SetTempValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.NativeWidthValue, obj.NativeWidthValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.NativeHeightValue, obj.NativeHeightValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.CameraIdValue, obj.CameraIdValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.IsoValue, obj.IsoValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.UsbLimitValue, obj.UsbLimitValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ObjectNameValue, obj.ObjectNameValue)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.FilterValue, obj.FilterValue);
    }

    /// <summary>Text rule (Instrument, Telescope): the frame's value equals the rule's Value,
    /// ignoring case and surrounding blanks. A frame without the value never matches.</summary>
    internal static bool RuleTextMatches(GroupRule rule, FSharpOption<string> v)
    {
        // A missing frame value, or a null ValueText on the rule, gives false, so such a rule
        // matches nothing. Both sides are trimmed and then compared ordinally ignoring case; for
        // example " Main " matches "main".
        return v != null && rule.ValueText != null
            && string.Equals(v.Value.Trim(), rule.ValueText.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A frame belongs to a group when the group has rules and every rule matches.</summary>
    public static bool groupMatches(FrameGroupingMeta meta, EquipmentGroup group)
    {
        var rules = group.RulesValue;
        // A group with a null or empty rule list matches no frame, rather than matching every
        // frame as an empty all-rules check would.
        if (rules == null || rules.IsEmpty) return false;
        foreach (var rule in rules)
        {
            // The first rule that fails ends the check; later rules are not evaluated.
            if (!ruleMatches(meta, rule)) return false;
        }
        return true;
    }
}
