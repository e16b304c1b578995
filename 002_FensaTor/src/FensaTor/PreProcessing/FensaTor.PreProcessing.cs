/*
 * Defines the grouping engine for frames: three immutable record types hold a frame's optional
 * metadata, a single rule on one attribute, and a named, prioritised equipment group with its rule
 * list. ruleMatches checks one rule against a frame by parsing the rule's text into numbers and
 * comparing it with the frame's optional value. sessionDateOf and sessionDateFromUtc turn a
 * timestamp into the date of the observing night. The key builders turn chosen metadata fields
 * into strings that compare equal exactly when those fields agree. Each optional field becomes "N"
 * or "S" plus its text, and the parts are joined with the shared fieldSep separator. The records'
 * equality, ordering and hashing compare every field, and the frame record hands its later fields
 * to the helper functions at the end of Grouping.
 */
namespace FensaTor.PreProcessing;

/// <summary>
/// Pure, deterministic matching of a frame's normalized metadata against equipment
/// grouping rules, plus the key builders for calibration and session grouping.
/// Values are NULLABLE (F# <c>option</c> → <c>FSharpOption&lt;T&gt;</c>); a numeric rule
/// against a null value evaluates FALSE (a frame without e.g. Focal Length can't match a
/// rule that requires it). Rule attribute names are case-insensitive.
/// </summary>
public static partial class Grouping
{
    /// <summary>
    /// The nullable subset of frame metadata the engine filters/groups on.
    /// </summary>
    [global::System.Serializable]
    public sealed class FrameGroupingMeta : global::System.IEquatable<global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta>, global::System.IComparable<global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta>, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable, global::System.IComparable
    {
        /// <summary>
        /// Category and Subtype are plain strings rather than options, and they are the first two
        /// keys of the ordering in CompareTo. Subtype is also tested for "Bias" in
        /// calibrationGroupKey.
        /// </summary>
        internal string CategoryValue;
        internal string SubtypeValue;
        /// <summary>
        /// Every FSharpOption field uses a null reference for None, so code that reads .Value must
        /// check for null first, as the matching and key functions below do.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<string> InstrumentValue;
        internal Microsoft.FSharp.Core.FSharpOption<string> TelescopeValue;
        internal Microsoft.FSharp.Core.FSharpOption<double> GainValue;
        internal Microsoft.FSharp.Core.FSharpOption<double> OffsetValue;
        internal Microsoft.FSharp.Core.FSharpOption<string> ReadoutModeValue;
        /// <summary>
        /// Binning rules read only XBinning. Both axes go into the calibration and flat keys, so
        /// frames that differ only in Y binning never share those keys.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<int> XBinningValue;
        internal Microsoft.FSharp.Core.FSharpOption<int> YBinningValue;
        internal Microsoft.FSharp.Core.FSharpOption<double> FocalLengthValue;
        internal Microsoft.FSharp.Core.FSharpOption<double> ExposureTimeValue;
        /// <summary>
        /// Sensor temperature enters equality, ordering and hashing, but none of the three key
        /// builders reads it. Frames that differ only in sensor temperature therefore share every
        /// key.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<double> SensorTempValue;
        /// <summary>
        /// calibrationGroupKey reads SetTemp for every subtype except exactly "Bias", where it is
        /// replaced by "N".
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<double> SetTempValue;
        internal Microsoft.FSharp.Core.FSharpOption<int> NativeWidthValue;
        internal Microsoft.FSharp.Core.FSharpOption<int> NativeHeightValue;
        internal Microsoft.FSharp.Core.FSharpOption<string> CameraIdValue;
        /// <summary>
        /// Iso and UsbLimit appear only in calibrationGroupKey. The light and flat keys ignore
        /// them.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<int> IsoValue;
        internal Microsoft.FSharp.Core.FSharpOption<int> UsbLimitValue;
        /// <summary>
        /// A missing ObjectName becomes "Unknown Target" in sessionLightGroupKey.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<string> ObjectNameValue;
        /// <summary>
        /// Filter is part of the light key and the flat key, so light and flat frames taken through
        /// different filters never pool together.
        /// </summary>
        internal Microsoft.FSharp.Core.FSharpOption<string> FilterValue;
        /// <summary>
        /// Tells the IL trimmer to keep every field and property of this type whenever this
        /// constructor is kept. Reflection over the record, such as the %+A printing in ToString,
        /// then still finds its members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta))]
        public FrameGroupingMeta(string category, string subtype, Microsoft.FSharp.Core.FSharpOption<string> instrument, Microsoft.FSharp.Core.FSharpOption<string> telescope, Microsoft.FSharp.Core.FSharpOption<double> gain, Microsoft.FSharp.Core.FSharpOption<double> offset, Microsoft.FSharp.Core.FSharpOption<string> readoutMode, Microsoft.FSharp.Core.FSharpOption<int> xBinning, Microsoft.FSharp.Core.FSharpOption<int> yBinning, Microsoft.FSharp.Core.FSharpOption<double> focalLength, Microsoft.FSharp.Core.FSharpOption<double> exposureTime, Microsoft.FSharp.Core.FSharpOption<double> sensorTemp, Microsoft.FSharp.Core.FSharpOption<double> setTemp, Microsoft.FSharp.Core.FSharpOption<int> nativeWidth, Microsoft.FSharp.Core.FSharpOption<int> nativeHeight, Microsoft.FSharp.Core.FSharpOption<string> cameraId, Microsoft.FSharp.Core.FSharpOption<int> iso, Microsoft.FSharp.Core.FSharpOption<int> usbLimit, Microsoft.FSharp.Core.FSharpOption<string> objectName, Microsoft.FSharp.Core.FSharpOption<string> filter)
        {
            // Values are stored as given. There is no validation and no normalisation such as
            // trimming or case folding, so key and equality results depend on the exact text the
            // caller supplies.
            this.CategoryValue = category;
            this.SubtypeValue = subtype;
            this.InstrumentValue = instrument;
            this.TelescopeValue = telescope;
            this.GainValue = gain;
            this.OffsetValue = offset;
            this.ReadoutModeValue = readoutMode;
            this.XBinningValue = xBinning;
            this.YBinningValue = yBinning;
            this.FocalLengthValue = focalLength;
            this.ExposureTimeValue = exposureTime;
            this.SensorTempValue = sensorTemp;
            this.SetTempValue = setTemp;
            this.NativeWidthValue = nativeWidth;
            this.NativeHeightValue = nativeHeight;
            this.CameraIdValue = cameraId;
            this.IsoValue = iso;
            this.UsbLimitValue = usbLimit;
            this.ObjectNameValue = objectName;
            this.FilterValue = filter;
        }
        public string Category
        {
            // DebuggerNonUserCode makes the debugger treat these getters as non-user code, so
            // stepping passes over them.
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CategoryValue;
            }
        }
        public string Subtype
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SubtypeValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<string> Instrument
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.InstrumentValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<string> Telescope
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.TelescopeValue;
            }
        }
        /// <summary>
        /// Gain is a double, so an exact Gain rule is matched within a tolerance of 1e-9 in
        /// RuleValueMatches instead of with ==.
        /// </summary>
        public Microsoft.FSharp.Core.FSharpOption<double> Gain
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.GainValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<double> Offset
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.OffsetValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<string> ReadoutMode
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ReadoutModeValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<int> XBinning
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.XBinningValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<int> YBinning
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.YBinningValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<double> FocalLength
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.FocalLengthValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<double> ExposureTime
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ExposureTimeValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<double> SensorTemp
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SensorTempValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<double> SetTemp
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.SetTempValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<int> NativeWidth
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.NativeWidthValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<int> NativeHeight
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.NativeHeightValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<string> CameraId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.CameraIdValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<int> Iso
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.IsoValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<int> UsbLimit
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.UsbLimitValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<string> ObjectName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ObjectNameValue;
            }
        }
        public Microsoft.FSharp.Core.FSharpOption<string> Filter
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.FilterValue;
            }
        }
        /// <summary>
        /// The "as" cast turns any object of another type into null, and the typed Equals reports
        /// null as unequal, so the result is false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return this.Equals(obj as global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta);
        }
        public override string ToString()
        {
            // Formats the record with F#'s "%+A" structured printer, which lists every field by
            // name, including None values.
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders by Category, then Subtype, both ordinal, and passes any remaining tie-breaking to
        /// CompareMetaRest. A null argument sorts before any instance.
        /// </summary>
        public int CompareTo(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta obj)
        {
            // Comparing a reference with itself returns 0 at once, without reading any field.
            if ((object)this == (object)obj)
            {
                return 0;
            }
            if (object.ReferenceEquals(this, null))
            {
                return -1;
            }
            if (object.ReferenceEquals(null, obj))
            {
                return 1;
            }
            // Ordinal comparison uses UTF-16 code units and is case-sensitive. For example, "Dark"
            // vs "Flat" is negative because 'D' < 'F', and "bias" sorts after "Flat" because
            // lowercase letters come after uppercase.
            int categoryOrder = global::System.String.CompareOrdinal(CategoryValue, obj.CategoryValue);
            if (categoryOrder < 0)
            {
                return categoryOrder;
            }
            else if (categoryOrder > 0)
            {
                return categoryOrder;
            }
            // A negative subtype result is returned at once. A zero or positive result is handed
            // on with both records to CompareMetaRest, whose return value becomes the final
            // answer.
            int subtypeOrder = global::System.String.CompareOrdinal(SubtypeValue, obj.SubtypeValue);
            if (subtypeOrder < 0)
            {
                return subtypeOrder;
            }
            return CompareMetaRest(this, obj, subtypeOrder, (object)null);
        }
        /// <summary>
        /// Hard cast: a null argument becomes a null record and yields 1, and an object of any
        /// other type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta)obj);
        }
        /// <summary>
        /// Structural ordering with a caller-supplied comparer. Category and Subtype still use
        /// ordinal comparison regardless of comp; only CompareMetaRestWith receives comp for the
        /// later fields.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta frameGroupingMeta = (global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta)obj;
            // The identity test wraps the whole body, so the same reference falls through to
            // return 0.
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return -1;
                }
                if ((object)frameGroupingMeta == null)
                {
                    return 1;
                }
                int categoryOrder = global::System.String.CompareOrdinal(CategoryValue, frameGroupingMeta.CategoryValue);
                if (categoryOrder < 0)
                {
                    return categoryOrder;
                }
                else if (categoryOrder > 0)
                {
                    return categoryOrder;
                }
                int subtypeOrder = global::System.String.CompareOrdinal(SubtypeValue, frameGroupingMeta.SubtypeValue);
                if (subtypeOrder < 0)
                {
                    return subtypeOrder;
                }
                return CompareMetaRestWith(comp, this, frameGroupingMeta, subtypeOrder, (object)null);
            }
            return 0;
        }
        /// <summary>
        /// Structural hash. An instance delegates to MetaHashCode with the given comparer, and the
        /// null branch returns 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (!object.ReferenceEquals(this, null))
            {
                return MetaHashCode(comp, this, default(global::Microsoft.FSharp.Core.Unit));
            }
            return 0;
        }
        /// <summary>
        /// The parameterless hash uses F#'s default GenericEqualityComparer, so dictionaries keyed
        /// on this record use the same hash as F# structural equality.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Equality under a caller-supplied comparer. A null receiver equals only null, Category
        /// and Subtype are compared ordinally, Instrument and Telescope go through comp, and
        /// MetaRestEqualsWith decides the remaining fields.
        /// </summary>
        public bool Equals(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta obj, global::System.Collections.IEqualityComparer comp)
        {
            if (object.ReferenceEquals(this, null))
            {
                return (object)obj == null;
            }
            if ((object)obj == null)
            {
                return false;
            }
            // Static string.Equals is ordinal and case-sensitive, and two null strings count as
            // equal.
            if (!string.Equals(CategoryValue, obj.CategoryValue))
            {
                return false;
            }
            if (!string.Equals(SubtypeValue, obj.SubtypeValue))
            {
                return false;
            }
            if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, InstrumentValue, obj.InstrumentValue))
            {
                return false;
            }
            if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, TelescopeValue, obj.TelescopeValue))
            {
                return false;
            }
            return global::FensaTor.PreProcessing.Grouping.MetaRestEqualsWith(this, obj, comp, (object)null);
        }
        /// <summary>
        /// Objects of any other type, and null, are never equal under a comparer.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta other = obj as global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta;
            if (other != null)
            {
                return this.Equals(other, comp);
            }
            return false;
        }
        /// <summary>
        /// IEquatable path used by collections. Same reference is true, either side null is false,
        /// Category must match exactly, and MetaFieldsEqual checks everything else.
        /// </summary>
        public bool Equals(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta obj)
        {
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                if (!string.Equals(CategoryValue, obj.CategoryValue))
                {
                    return false;
                }
                // In F#, the unit value is represented at runtime by null, so the null cast here
                // is simply the unit argument MetaFieldsEqual expects.
                return global::FensaTor.PreProcessing.Grouping.MetaFieldsEqual(this, obj, (global::Microsoft.FSharp.Core.Unit)null);
            }
            return true;
        }
    }

    /// <summary>One matching rule: an attribute, a value and an optional upper bound.</summary>
    [global::System.Serializable]
    public sealed class GroupRule : global::System.IEquatable<global::FensaTor.PreProcessing.Grouping.GroupRule>, global::System.IComparable<global::FensaTor.PreProcessing.Grouping.GroupRule>, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable, global::System.IComparable
    {
        /// <summary>"Instrument", "Telescope", "Gain", "Offset", "Binning" or "FocalLength" (any case).</summary>
        internal string AttributeValue;
        /// <summary>The exact value, or the LOW end of an inclusive range when
        /// <see cref="ValueTo"/> is set.</summary>
        internal string ValueText;
        /// <summary>For numeric equipment attributes (Gain, Offset, Binning, FocalLength): an
        /// inclusive upper bound. When None, the value must match exactly.</summary>
        internal Microsoft.FSharp.Core.FSharpOption<string> ValueToRaw;
        /// <summary>
        /// Same trimming hint as on FrameGroupingMeta: it keeps this record's fields and properties
        /// for reflection-based printing.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.PreProcessing.Grouping.GroupRule))]
        public GroupRule(string attribute, string value, Microsoft.FSharp.Core.FSharpOption<string> valueTo)
        {
            // Value and ValueTo stay text. They are parsed on every match, so a malformed number
            // is not rejected here and only shows up later as a rule that matches nothing.
            this.AttributeValue = attribute;
            this.ValueText = value;
            this.ValueToRaw = valueTo;
        }

        /// <summary>"Instrument", "Telescope", "Gain", "Offset", "Binning" or "FocalLength" (any case).</summary>
        public string Attribute
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.AttributeValue;
            }
        }

        /// <summary>The exact value, or the LOW end of an inclusive range when
        /// <see cref="ValueTo"/> is set.</summary>
        public string Value
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ValueText;
            }
        }

        /// <summary>For numeric equipment attributes (Gain, Offset, Binning, FocalLength): an
        /// inclusive upper bound. When None, the value must match exactly.</summary>
        public Microsoft.FSharp.Core.FSharpOption<string> ValueTo
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ValueToRaw;
            }
        }

        /// <summary>
        /// Objects of other types become null through "as" and compare unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            return this.Equals(obj as global::FensaTor.PreProcessing.Grouping.GroupRule);
        }

        /// <summary>
        /// Prints the rule with F#'s "%+A" format, showing Attribute, Value and ValueTo by name.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Grouping.GroupRule, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Grouping.GroupRule, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.PreProcessing.Grouping.GroupRule>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Attribute, then by Value as text, then by ValueTo. Under F# generic
        /// comparison, a None ValueTo sorts before any Some.
        /// </summary>
        public int CompareTo(global::FensaTor.PreProcessing.Grouping.GroupRule obj)
        {
            if ((object)this == (object)obj)
            {
                return 0;
            }
            if (object.ReferenceEquals(this, null))
            {
                return -1;
            }
            if (object.ReferenceEquals(null, obj))
            {
                return 1;
            }
            // Attribute is compared case-sensitively even though matching ignores case. "Gain"
            // sorts before "gain" because 'G' (71) < 'g' (103), so the two are distinct rules.
            int attributeOrder = global::System.String.CompareOrdinal(AttributeValue, obj.AttributeValue);
            if (attributeOrder < 0)
            {
                return attributeOrder;
            }
            else if (attributeOrder > 0)
            {
                return attributeOrder;
            }
            // Value is ordered as text, not as a number. "100" sorts before "20" because '1' <
            // '2'.
            int valueOrder = global::System.String.CompareOrdinal(ValueText, obj.ValueText);
            if (valueOrder < 0)
            {
                return valueOrder;
            }
            else if (valueOrder > 0)
            {
                return valueOrder;
            }
            // Last tie-breaker: the two optional upper bounds, compared with F#'s generic
            // comparer.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, ValueToRaw, obj.ValueToRaw);
        }

        /// <summary>
        /// Hard cast: an object of another type throws InvalidCastException, and null sorts first
        /// with result 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::FensaTor.PreProcessing.Grouping.GroupRule)obj);
        }

        /// <summary>
        /// Only the ValueTo comparison uses comp. Attribute and Value remain ordinal in every case.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::FensaTor.PreProcessing.Grouping.GroupRule groupRule = (global::FensaTor.PreProcessing.Grouping.GroupRule)obj;
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return -1;
                }
                if ((object)groupRule == null)
                {
                    return 1;
                }
                int attributeOrder = global::System.String.CompareOrdinal(AttributeValue, groupRule.AttributeValue);
                if (attributeOrder < 0)
                {
                    return attributeOrder;
                }
                else if (attributeOrder > 0)
                {
                    return attributeOrder;
                }
                int valueOrder = global::System.String.CompareOrdinal(ValueText, groupRule.ValueText);
                if (valueOrder < 0)
                {
                    return valueOrder;
                }
                else if (valueOrder > 0)
                {
                    return valueOrder;
                }
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, ValueToRaw, groupRule.ValueToRaw);
            }
            return 0;
        }

        /// <summary>
        /// Mixes ValueTo, then Value, then Attribute into one accumulator, with null strings
        /// contributing 0. Since .NET Core, string hashes are randomized per process, so these
        /// hashes must never be stored or compared across runs.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (!object.ReferenceEquals(this, null))
            {
                int hash = 0;
                // Each step shifts the accumulator left 6 and right 2, adds the field hash and a
                // fixed constant. Int arithmetic wraps on overflow in the default unchecked
                // context.
                hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, ValueToRaw) + ((hash << 6) + (hash >> 2)));
                string valueText = ValueText;
                int valueHash = ((valueText != null) ? ((object)valueText).GetHashCode() : 0);
                hash = -1640531527 + (valueHash + ((hash << 6) + (hash >> 2)));
                string attributeText = AttributeValue;
                int attributeHash = ((attributeText != null) ? ((object)attributeText).GetHashCode() : 0);
                hash = -1640531527 + (attributeHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s default generic equality comparer, which keeps this hash consistent with
        /// structural equality on ValueTo.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ordinal, case-sensitive field checks: a rule on "Gain" and one on "gain" are unequal
        /// here even though ruleMatches treats them the same.
        /// </summary>
        public bool Equals(global::FensaTor.PreProcessing.Grouping.GroupRule obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                if (!string.Equals(AttributeValue, obj.AttributeValue))
                {
                    return false;
                }
                if (!string.Equals(ValueText, obj.ValueText))
                {
                    return false;
                }
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, ValueToRaw, obj.ValueToRaw);
            }
            return true;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::FensaTor.PreProcessing.Grouping.GroupRule other = obj as global::FensaTor.PreProcessing.Grouping.GroupRule;
            if (other != null)
            {
                return this.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// IEquatable path. Attribute and Value must match ordinally, and ValueTo is compared with
        /// F# ER equality, under which None equals only None.
        /// </summary>
        public bool Equals(global::FensaTor.PreProcessing.Grouping.GroupRule obj)
        {
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                if (!string.Equals(AttributeValue, obj.AttributeValue))
                {
                    return false;
                }
                // Only when Value also matches does the ValueTo comparison decide. Any difference
                // in Value falls through to false.
                if (string.Equals(ValueText, obj.ValueText))
                {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(ValueToRaw, obj.ValueToRaw);
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>One equipment group: its id, display name, priority and matching rules.</summary>
    [global::System.Serializable]
    public sealed class EquipmentGroup : global::System.IEquatable<global::FensaTor.PreProcessing.Grouping.EquipmentGroup>, global::System.IComparable<global::FensaTor.PreProcessing.Grouping.EquipmentGroup>, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable, global::System.IComparable
    {
        /// <summary>
        /// GroupId, Name, Priority and Rules are compared in that order for ordering and equality.
        /// Hashing mixes them in the reverse order.
        /// </summary>
        internal string GroupIdValue;
        internal string NameValue;
        /// <summary>
        /// Priority takes part only in ordering, equality and hashing within this type. Its meaning
        /// for choosing between groups is decided by callers.
        /// </summary>
        internal int PriorityValue;
        /// <summary>
        /// An immutable F# list. Both equality and ordering compare it element by element, so the
        /// same rules in another order make a different group.
        /// </summary>
        internal Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> RulesValue;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.PreProcessing.Grouping.EquipmentGroup))]
        public EquipmentGroup(string groupId, string name, int priority, Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> rules)
        {
            this.GroupIdValue = groupId;
            this.NameValue = name;
            this.PriorityValue = priority;
            this.RulesValue = rules;
        }

        public string GroupId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.GroupIdValue;
            }
        }

        public string Name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.NameValue;
            }
        }

        public int Priority
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.PriorityValue;
            }
        }

        public Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> Rules
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.RulesValue;
            }
        }

        public sealed override bool Equals(object obj)
        {
            return this.Equals(obj as global::FensaTor.PreProcessing.Grouping.EquipmentGroup);
        }

        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Grouping.EquipmentGroup, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Grouping.EquipmentGroup, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.PreProcessing.Grouping.EquipmentGroup>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordinal GroupId, then ordinal Name, then Priority numerically, then the rule lists. A
        /// null argument sorts first.
        /// </summary>
        public int CompareTo(global::FensaTor.PreProcessing.Grouping.EquipmentGroup obj)
        {
            if ((object)this == (object)obj)
            {
                return 0;
            }
            if (object.ReferenceEquals(this, null))
            {
                return -1;
            }
            if (object.ReferenceEquals(null, obj))
            {
                return 1;
            }
            int idOrder = global::System.String.CompareOrdinal(GroupIdValue, obj.GroupIdValue);
            if (idOrder < 0)
            {
                return idOrder;
            }
            else if (idOrder > 0)
            {
                return idOrder;
            }
            int nameOrder = global::System.String.CompareOrdinal(NameValue, obj.NameValue);
            if (nameOrder < 0)
            {
                return nameOrder;
            }
            else if (nameOrder > 0)
            {
                return nameOrder;
            }
            // Three-way compare built from two booleans instead of subtraction. With 5 vs 3 this
            // gives 1 − 0 = 1; with int.MinValue vs 1, subtraction would overflow, but this gives
            // 0 − 1 = −1.
            int priorityOrder = ((PriorityValue > obj.PriorityValue) ? 1 : 0) - ((PriorityValue < obj.PriorityValue) ? 1 : 0);
            if (priorityOrder < 0)
            {
                return priorityOrder;
            }
            else if (priorityOrder > 0)
            {
                return priorityOrder;
            }
            // F# list comparison is lexicographic over GroupRule.CompareTo. A list that is a
            // prefix of another, such as an empty list vs a one-rule list, sorts first.
            global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> rules = RulesValue;
            global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> otherRules = obj.RulesValue;
            return rules.CompareTo(otherRules, genericComparer);
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((global::FensaTor.PreProcessing.Grouping.EquipmentGroup)obj);
        }

        /// <summary>
        /// Same field order as the typed CompareTo. comp is used only for the rule lists, and a
        /// non-group argument throws InvalidCastException from the cast.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            global::FensaTor.PreProcessing.Grouping.EquipmentGroup equipmentGroup = (global::FensaTor.PreProcessing.Grouping.EquipmentGroup)obj;
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return -1;
                }
                if ((object)equipmentGroup == null)
                {
                    return 1;
                }
                int idOrder = global::System.String.CompareOrdinal(GroupIdValue, equipmentGroup.GroupIdValue);
                if (idOrder < 0)
                {
                    return idOrder;
                }
                else if (idOrder > 0)
                {
                    return idOrder;
                }
                int nameOrder = global::System.String.CompareOrdinal(NameValue, equipmentGroup.NameValue);
                if (nameOrder < 0)
                {
                    return nameOrder;
                }
                else if (nameOrder > 0)
                {
                    return nameOrder;
                }
                int priorityOrder = ((PriorityValue > equipmentGroup.PriorityValue) ? 1 : 0) - ((PriorityValue < equipmentGroup.PriorityValue) ? 1 : 0);
                if (priorityOrder < 0)
                {
                    return priorityOrder;
                }
                else if (priorityOrder > 0)
                {
                    return priorityOrder;
                }
                global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> rules = RulesValue;
                global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> otherRules = equipmentGroup.RulesValue;
                return rules.CompareTo(otherRules, comp);
            }
            return 0;
        }

        /// <summary>
        /// Mixes the rules' hash, the raw Priority, then Name and GroupId, using the same
        /// shift-and-add step as GroupRule, with nulls as 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (!object.ReferenceEquals(this, null))
            {
                int hash = 0;
                hash = -1640531527 + (RulesValue.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                // The priority value serves directly as its own hash contribution. For example,
                // priority 3 adds 3 before the shifts and the constant.
                hash = -1640531527 + (PriorityValue + ((hash << 6) + (hash >> 2)));
                string nameText = NameValue;
                int nameHash = ((nameText != null) ? ((object)nameText).GetHashCode() : 0);
                hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
                string idText = GroupIdValue;
                int idHash = ((idText != null) ? ((object)idText).GetHashCode() : 0);
                hash = -1640531527 + (idHash + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Fields are checked ordinally in order, and the rule lists are compared element by
        /// element with comp, so any unequal rule or any length difference gives false.
        /// </summary>
        public bool Equals(global::FensaTor.PreProcessing.Grouping.EquipmentGroup obj, global::System.Collections.IEqualityComparer comp)
        {
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                if (!string.Equals(GroupIdValue, obj.GroupIdValue))
                {
                    return false;
                }
                if (!string.Equals(NameValue, obj.NameValue))
                {
                    return false;
                }
                if (PriorityValue != obj.PriorityValue)
                {
                    return false;
                }
                global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> rules = RulesValue;
                global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule> otherRules = obj.RulesValue;
                return rules.Equals(otherRules, comp);
            }
            return true;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::FensaTor.PreProcessing.Grouping.EquipmentGroup other = obj as global::FensaTor.PreProcessing.Grouping.EquipmentGroup;
            if (other != null)
            {
                return this.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// IEquatable path used by dictionaries and sets. It checks the same fields as the comparer
        /// overload but ends with F# ER equality on the list.
        /// </summary>
        public bool Equals(global::FensaTor.PreProcessing.Grouping.EquipmentGroup obj)
        {
            if ((object)this != (object)obj)
            {
                if (object.ReferenceEquals(this, null))
                {
                    return false;
                }
                if ((object)obj == null)
                {
                    return false;
                }
                if (!string.Equals(GroupIdValue, obj.GroupIdValue))
                {
                    return false;
                }
                if (!string.Equals(NameValue, obj.NameValue))
                {
                    return false;
                }
                if (PriorityValue != obj.PriorityValue)
                {
                    return false;
                }
                // ER equality compares the lists element by element using GroupRule structural
                // equality.
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.PreProcessing.Grouping.GroupRule>>(RulesValue, obj.RulesValue);
            }
            return true;
        }
    }

    /// <summary>Group id for frames that match no user group.</summary>
    public const string UnassignedEquipmentGroupId = "<unassigned>";

    /// <summary>Parse "280" or "300.0" as a float (invariant culture); None on anything else.</summary>
    internal static Microsoft.FSharp.Core.FSharpOption<double> parseFloat(string s)
    {
        // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal point and
        // an exponent, but no thousands separator. So " 300.0 " → 300 and "1e3" → 1000, while
        // "1,000" → None. The invariant culture means "2,5" never parses as 2.5.
        double result;
        if (double.TryParse(s, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out result))
        {
            return Microsoft.FSharp.Core.FSharpOption<double>.Some(result);
        }
        // Null input and unparsable text both become None, which RuleValueMatches treats as no
        // match.
        return null;
    }

    /// <summary>True when a single rule matches the given metadata.</summary>
    public static bool ruleMatches(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta meta, global::FensaTor.PreProcessing.Grouping.GroupRule rule)
    {
        // The attribute is lower-cased with invariant rules, so "FocalLength", "focallength" and
        // "FOCALLENGTH" all select the same branch. Attribute must not be null, because
        // ToLowerInvariant is called on it.
        string attribute = rule.AttributeValue.ToLowerInvariant();
        // After lower-casing, each branch compares ordinally against a fixed lowercase name.
        if (string.Equals(attribute, "instrument"))
        {
            // Text attributes go to RuleTextMatches together with the frame's optional value,
            // which may be None.
            return RuleTextMatches(rule, meta.InstrumentValue);
        }
        else if (string.Equals(attribute, "telescope"))
        {
            return RuleTextMatches(rule, meta.TelescopeValue);
        }
        else if (string.Equals(attribute, "gain"))
        {
            // Gain and Offset are already optional doubles and go straight to the numeric matcher.
            return RuleValueMatches(rule, meta.GainValue);
        }
        else if (string.Equals(attribute, "offset"))
        {
            return RuleValueMatches(rule, meta.OffsetValue);
        }
        else if (string.Equals(attribute, "binning"))
        {
            // A Binning rule tests only the X axis. A 2×1 frame matches Binning "2" but not
            // Binning "1", and a frame without XBinning never matches.
            Microsoft.FSharp.Core.FSharpOption<int> binning = meta.XBinningValue;
            Microsoft.FSharp.Core.FSharpOption<double> v;
            if (binning != null)
            {
                // Widening int to double is exact, so binning 2 becomes 2.0 and the 1e-9 tolerance
                // check passes.
                v = Microsoft.FSharp.Core.FSharpOption<double>.Some((double)binning.Value);
            }
            else
            {
                v = null;
            }
            return RuleValueMatches(rule, v);
        }
        else if (string.Equals(attribute, "focallength"))
        {
            // A frame without focal length yields None here and fails the rule.
            return RuleValueMatches(rule, meta.FocalLengthValue);
        }
        else
        {
            // Any other attribute matches nothing. For example, a rule on "Filter" or a misspelled
            // "Gain " with a trailing space is false for every frame.
            return false;
        }
    }

    /// <summary>True when the frame's value satisfies the rule's Value / ValueTo (inclusive
    /// range when ValueTo is Some; exact equality otherwise). None on either side, or an
    /// unparsable bound, = no match.</summary>
    internal static bool RuleValueMatches(global::FensaTor.PreProcessing.Grouping.GroupRule rule, Microsoft.FSharp.Core.FSharpOption<double> v)
    {
        // The low bound is parsed first. An unparsable Value fails the rule even when ValueTo
        // holds a valid number.
        Microsoft.FSharp.Core.FSharpOption<double> low = parseFloat(rule.ValueText);
        if (v == null || low == null)
        {
            return false;
        }
        double actual = v.Value;
        Microsoft.FSharp.Core.FSharpOption<string> valueTo = rule.ValueToRaw;
        if (valueTo == null)
        {
            // Exact match within 1e-9. For example, a frame value of 0.1 + 0.2
            // (0.30000000000000004) matches rule "0.3" because the difference is about 5.6e-17. A
            // NaN value never matches because the comparison is false.
            return global::System.Math.Abs(actual - low.Value) < 1e-09;
        }
        // The upper bound is parsed only when present. Text such as "max" makes the rule fail
        // instead of falling back to an exact match.
        Microsoft.FSharp.Core.FSharpOption<double> high = parseFloat(valueTo.Value);
        if (high == null)
        {
            return false;
        }
        // Both ends are inclusive. Rule 100..200 matches gains 100, 150 and 200 but not 200.5. A
        // reversed range such as 200..100 matches nothing, because no value is both ≥ 200 and ≤
        // 100.
        return actual >= low.Value && actual <= high.Value;
    }

    /// <summary>Suggested Instrument + Telescope -> a group name.</summary>
    public static string autoGroupName(string instrument, string telescope)
    {
        // Joins with a space, a middle dot and a space, so "A" and "B" give "A · B". A null
        // argument contributes empty text instead of throwing.
        return instrument + " · " + telescope;
    }

    /// <summary>Suggested group name from the frame's instrument and telescope; None when
    /// either is missing.</summary>
    public static Microsoft.FSharp.Core.FSharpOption<string> autoGroupNameFor(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta meta)
    {
        // Uses the same " · " format as autoGroupName, but only when both options are Some. If
        // either is None, no name is suggested.
        Microsoft.FSharp.Core.FSharpOption<string> instrument = meta.InstrumentValue;
        Microsoft.FSharp.Core.FSharpOption<string> telescope = meta.TelescopeValue;
        if (instrument != null)
        {
            if (telescope != null)
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(instrument.Value + " · " + telescope.Value);
            }
        }
        // Reached when either instrument or telescope is missing.
        return null;
    }

    /// <summary>The imaging-night date for a frame's local timestamp: the local date
    /// shifted so the night rolls over at noon.</summary>
    public static global::System.DateTime sessionDateOf(global::System.DateTime dateLocal)
    {
        // Shifting back 12 hours makes noon the boundary. A frame at 01:30 moves to 13:30 of the
        // previous day and so counts toward the previous evening's night, while a frame at 13:00
        // stays on its own date.
        global::System.DateTime shifted = dateLocal.AddHours(-12.0);
        // Only the date survives, as midnight with Kind set to Utc. The input's time of day and
        // original Kind do not reach the result.
        return global::System.DateTime.SpecifyKind(shifted.Date, global::System.DateTimeKind.Utc);
    }

    /// <summary>The imaging-night date for a UTC timestamp at a site longitude: UTC→local
    /// via lon/15h offset, then the noon-rollover shift (<see cref="sessionDateOf"/>). None when
    /// longitude is absent. Pure math, no I/O, no tz database.</summary>
    public static Microsoft.FSharp.Core.FSharpOption<global::System.DateTime> sessionDateFromUtc(global::System.DateTime utc, Microsoft.FSharp.Core.FSharpOption<double> longitudeDeg)
    {
        // No longitude means no local time, so no session date is produced.
        if (longitudeDeg == null)
        {
            return null;
        }
        double longitude = longitudeDeg.Value;
        // The input's Kind is reset to Unspecified, so intermediate values carry no UTC or local
        // meaning; only the returned value is stamped Utc.
        global::System.DateTime unspecified = global::System.DateTime.SpecifyKind(utc, global::System.DateTimeKind.Unspecified);
        // Each 15° of longitude is one hour, and positive longitudes move the clock forward: 15.0
        // → +1 h, −75.0 → −5 h, 7.5 → +30 min. Times near DateTime's minimum or maximum make
        // AddHours throw ArgumentOutOfRangeException.
        global::System.DateTime local = unspecified.AddHours(longitude / 15.0);
        // The same noon rollover as sessionDateOf. At longitude −75, 03:00 UTC becomes 22:00 local
        // on the previous day, then 10:00 after the shift, so the night keeps the previous day's
        // date.
        global::System.DateTime shifted = local.AddHours(-12.0);
        return Microsoft.FSharp.Core.FSharpOption<global::System.DateTime>.Some(global::System.DateTime.SpecifyKind(shifted.Date, global::System.DateTimeKind.Utc));
    }

    /// <summary>Separator placed between key components.</summary>
    internal static string fieldSep
    {
        // Read on every access from App.Quality2.Separators.SeparatorText. It joins the parts of
        // every key, so changing it changes every key these functions produce.
        get
        {
            return global::App.Quality2.Separators.SeparatorText;
        }
    }

    internal static char FieldSeparatorChar
    {
        get
        {
            // Passes App.Quality2.Separators.UnitSeparator straight through.
            return global::App.Quality2.Separators.UnitSeparator;
        }
    }

    internal static char FieldSeparatorCode
    {
        get
        {
            return global::App.Quality2.Separators.ActiveSeparator;
        }
        set
        {
            // Writes straight to the static Separators.ActiveSeparator, so a new value is visible
            // to every other reader in the process.
            global::App.Quality2.Separators.ActiveSeparator = value;
        }
    }

    /// <summary>Key encoding that distinguishes None from Some "" ("N" vs "S" prefix).</summary>
    internal static string strKey(Microsoft.FSharp.Core.FSharpOption<string> v)
    {
        // None → "N" and Some s → "S" + s. Some "" gives "S" and Some "N" gives "SN", so neither
        // can collide with None.
        if (v != null)
        {
            return "S" + v.Value;
        }
        return "N";
    }

    /// <summary>Round-trip ("R") float encoding so nearly-equal values stay distinct keys.</summary>
    internal static string floatKey(Microsoft.FSharp.Core.FSharpOption<double> v)
    {
        if (v != null)
        {
            double value = v.Value;
            // The "R" format keeps enough digits to round-trip, so 0.1 and 0.1000000000000001 give
            // different keys. Adding 0.0 turns IEEE negative zero into positive zero, so −0.0 and
            // 0.0 both give "S0".
            return "S" + (value + 0.0).ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
        }
        return "N";
    }

    internal static string intKey(Microsoft.FSharp.Core.FSharpOption<int> v)
    {
        if (v != null)
        {
            int value = v.Value;
            // A null format string means general formatting, and the invariant culture fixes the
            // sign and digits. For example, −5 → "S-5", 2 → "S2", and None → "N".
            return "S" + value.ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
        }
        return "N";
    }

    /// <summary>Calibration compatibility key: instrument, camera, gain, offset, readout mode,
    /// ISO, USB limit, binning, exposure, set temperature (ignored for Bias) and native size.</summary>
    public static string calibrationGroupKey(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta meta)
    {
        string setTempKey;
        // The test is ordinal and case-sensitive, so only exactly "Bias" drops set temperature.
        // Two Bias frames at set temperatures −10 and −20 share a key, but a frame with subtype
        // "bias" keeps its temperature.
        if (string.Equals(meta.SubtypeValue, "Bias", global::System.StringComparison.Ordinal))
        {
            setTempKey = floatKey(null);
        }
        else
        {
            setTempKey = floatKey(meta.SetTempValue);
        }
        // Always thirteen parts in a fixed order. Telescope, focal length, sensor temperature,
        // object, filter and category never affect this key. For example, instrument "A", no
        // camera id and gain 100 begin the key with "SA", "N", "S100".
        global::Microsoft.FSharp.Collections.FSharpList<string> parts = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(strKey(meta.InstrumentValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(strKey(meta.CameraIdValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(floatKey(meta.GainValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(floatKey(meta.OffsetValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(strKey(meta.ReadoutModeValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.IsoValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.UsbLimitValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.XBinningValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.YBinningValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(floatKey(meta.ExposureTimeValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(setTempKey, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.NativeWidthValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.NativeHeightValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))))));
        // Joins the list with the separator text between elements, giving twelve separators for
        // the thirteen parts.
        return global::Microsoft.FSharp.Core.StringModule.Concat(fieldSep, parts);
    }

    /// <summary>Imaging-session group key: (object, filter, equipment-group id); the date is
    /// excluded. ObjectName None → "Unknown Target".</summary>
    public static string sessionLightGroupKey(string equipmentGroupId, global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta meta)
    {
        // The target name is the first key component. The date is not included, so the same target
        // and setup on different nights share a key.
        string target;
        Microsoft.FSharp.Core.FSharpOption<string> objectName = meta.ObjectNameValue;
        if (objectName != null)
        {
            target = objectName.Value;
        }
        else
        {
            // The fallback text is prefixed with "S" like a real name, so a frame without a name
            // and one named "Unknown Target" land in the same group.
            target = "Unknown Target";
        }
        // Three parts: target, filter and equipment group id. The filter uses strKey, so a missing
        // filter ("N") groups apart from an empty filter name ("S").
        global::Microsoft.FSharp.Collections.FSharpList<string> parts = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("S" + target, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(strKey(meta.FilterValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("S" + equipmentGroupId, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
        return global::Microsoft.FSharp.Core.StringModule.Concat(fieldSep, parts);
    }

    /// <summary>Cross-session flat pooling key: (equipment group, gain, offset, readout mode,
    /// native size, binning, filter). Session and date are excluded.</summary>
    public static string sessionFlatGroupKey(string equipmentGroupId, global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta meta)
    {
        // Nine parts. Exposure time, temperatures, camera id and object are left out, so flats
        // taken with different exposures, at different temperatures or on different nights pool
        // together when these fields agree.
        global::Microsoft.FSharp.Collections.FSharpList<string> parts = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("S" + equipmentGroupId, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(floatKey(meta.GainValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(floatKey(meta.OffsetValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(strKey(meta.ReadoutModeValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.NativeWidthValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.NativeHeightValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.XBinningValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(intKey(meta.YBinningValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(strKey(meta.FilterValue), global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))));
        return global::Microsoft.FSharp.Core.StringModule.Concat(fieldSep, parts);
    }

    /// <summary>
    /// Folds all twenty fields from Filter back to Category. The later a field is mixed in, the
    /// fewer shifts it goes through before the final result.
    /// </summary>
    internal static int MetaHashCode(global::System.Collections.IEqualityComparer comp, global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        int Mix(int acc, int fieldHash)
        {
            // The same step as the other hashes in this file: shift the accumulator left 6 and
            // right 2, then add the field hash and a fixed constant, wrapping on overflow.
            return -1640531527 + (fieldHash + ((acc << 6) + (acc >> 2)));
        }

        int hash = 0;
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.FilterValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ObjectNameValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.UsbLimitValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.IsoValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.CameraIdValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.NativeHeightValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.NativeWidthValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.SetTempValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.SensorTempValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ExposureTimeValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.FocalLengthValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.YBinningValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.XBinningValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ReadoutModeValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.OffsetValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.GainValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.TelescopeValue));
        hash = Mix(hash, global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.InstrumentValue));
        // Null strings contribute 0. Non-null strings use the process-randomized string hash, so
        // the result is only meaningful within one run.
        hash = Mix(hash, @this.SubtypeValue == null ? 0 : ((object)@this.SubtypeValue).GetHashCode());
        hash = Mix(hash, @this.CategoryValue == null ? 0 : ((object)@this.CategoryValue).GetHashCode());
        return hash;
    }

    internal static bool MetaFieldsEqual(global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta @this, global::FensaTor.PreProcessing.Grouping.FrameGroupingMeta obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
        // Both arguments must be non-null, because obj is dereferenced without a check; Equals
        // guarantees this before calling. The && chain stops at the first differing field, and
        // MetaRestEquals decides the remaining ones. F# ER equality is used for the options, under
        // which a NaN value compares equal to NaN.
        return string.Equals(@this.SubtypeValue, obj.SubtypeValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.InstrumentValue, obj.InstrumentValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.TelescopeValue, obj.TelescopeValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.GainValue, obj.GainValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.OffsetValue, obj.OffsetValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.ReadoutModeValue, obj.ReadoutModeValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.XBinningValue, obj.XBinningValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.YBinningValue, obj.YBinningValue)
            && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.FocalLengthValue, obj.FocalLengthValue)
            && MetaRestEquals(@this, obj, null);
    }
}
