/*
 * Request shapes for creating an image stack: camera and filter settings for a group, a
 * normalization method, rejection options, and a top-level request that bundles artifact ids with
 * them. Each type has a parameterless constructor and settable members that start out null, so a
 * serializer can build one empty and fill it field by field. Equality and hashing are value-based
 * over the fields, in the F# structural style. The top-level request's hash takes in the hashes of
 * the nested group spec, normalization and rejection objects, so it changes whenever any of theirs
 * does.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts {
    public sealed partial class GroupSpecRequest : IEquatable<GroupSpecRequest>, IStructuralEquatable {
        /// <summary>
        /// Stores each argument unchanged in its field, with no checks, so any of them may be null.
        /// </summary>
        public GroupSpecRequest(
            string categoryFilter,
            string subtypeFilter,
            string instrument,
            double? gain,
            double? offset,
            string readoutMode,
            int? xBinning,
            int? yBinning,
            double? exposureTime,
            double? setTemp,
            int? iso,
            int? usbLimit,
            int? nativeWidth,
            int? nativeHeight,
            string cameraId) {
            this.categoryFilter = categoryFilter;
            this.subtypeFilter = subtypeFilter;
            this.instrument = instrument;
            this.gain = gain;
            this.offset = offset;
            this.readoutMode = readoutMode;
            this.xBinning = xBinning;
            this.yBinning = yBinning;
            this.exposureTime = exposureTime;
            this.setTemp = setTemp;
            this.iso = iso;
            this.usbLimit = usbLimit;
            this.nativeWidth = nativeWidth;
            // The nativeHeight argument is stored in coolingMode, which is the field the
            // NativeHeight property reads and writes.
            this.coolingMode = nativeHeight;
            this.cameraId = cameraId;
        }
        /// <summary>
        /// Sets all fifteen fields to null, so later setters fill in a blank request.
        /// </summary>
        public GroupSpecRequest() : this(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null) {
        }
        public int? NativeWidth { get => nativeWidth; set => nativeWidth = value; }
        /// <summary>
        /// Reads and writes coolingMode, so a height set here or passed to the constructor is the
        /// value this property returns.
        /// </summary>
        public int? NativeHeight { get => coolingMode; set => coolingMode = value; }
        public string? CameraId { get => cameraId; set => cameraId = value; }

        /// <summary>
        /// Builds the text with F#'s %+A structured formatter rather than a hand-written format.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<GroupSpecRequest, string>, Unit, string, string, GroupSpecRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Hands the whole hash to HashGroupSpecRequest with the given comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            return HashGroupSpecRequest(comp, this, null);
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null, then checks fields in order and stops at the first mismatch; the
        /// remaining check goes to EqualsGroupSpecRequestWithComparer with the same comparer.
        /// </summary>
        public bool Equals(GroupSpecRequest obj, IEqualityComparer comp) {
            if (obj == null) {
                return false;
            }
            // string.Equals here is ordinal and counts two nulls as equal; gain and offset are
            // compared through comp, so NaN handling follows whatever comparer the caller
            // supplies.
            return string.Equals(categoryFilter, obj.categoryFilter)
                && string.Equals(subtypeFilter, obj.subtypeFilter)
                && string.Equals(instrument, obj.instrument)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, gain, obj.gain)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, offset, obj.offset)
                && string.Equals(readoutMode, obj.readoutMode)
                && EqualsGroupSpecRequestWithComparer(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            return obj is GroupSpecRequest other && Equals(other, comp);
        }

        public bool Equals(GroupSpecRequest obj) {
            if (obj == null) {
                return false;
            }
            // Same order as the comparer overload, but gain and offset use F# ER equality, so two
            // NaN gains count as equal here, and the last step goes to
            // EqualsGroupSpecRequestStrict.
            return string.Equals(categoryFilter, obj.categoryFilter)
                && string.Equals(subtypeFilter, obj.subtypeFilter)
                && string.Equals(instrument, obj.instrument)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(gain, obj.gain)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(offset, obj.offset)
                && EqualsGroupSpecRequestStrict(this, obj, null);
        }

        public override bool Equals(object obj) {
            return obj is GroupSpecRequest other && Equals(other);
        }
    }

    /// <summary>
    /// Holds only the name of the normalization method.
    /// </summary>
    [Serializable]
    [CLIMutable]
    public sealed class NormalizationRequest(string method)
        : IEquatable<NormalizationRequest>, IStructuralEquatable, IComparable<NormalizationRequest>, IComparable, IStructuralComparable {
        public NormalizationRequest() : this(null) {
        }
        public string? Method { get; set; } = method;

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<NormalizationRequest, string>, Unit, string, string, NormalizationRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Any instance sorts after null; otherwise Method decides, ordinally, with a null Method
        /// before any non-null one.
        /// </summary>
        public int CompareTo(NormalizationRequest obj) {
            if (obj == null) {
                return 1;
            }
            return string.CompareOrdinal(Method, obj.Method);
        }

        /// <summary>
        /// The cast means a non-null argument of another type throws InvalidCastException, while a
        /// null argument reaches the typed overload and gives 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((NormalizationRequest)obj);
        }

        /// <summary>
        /// The comparer is ignored, so this gives the same order as CompareTo(object).
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            return CompareTo((NormalizationRequest)obj);
        }

        public int GetHashCode(IEqualityComparer comp) {
            int hash = 0;
            // Since hash starts at 0, this reduces to -1640531527 plus Method's hash; a null
            // Method gives -1640531527.
            hash = -1640531527 + ((Method?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Method is the only field, so equality is ordinal string equality on it, whichever
        /// comparer is passed.
        /// </summary>
        public bool Equals(NormalizationRequest obj, IEqualityComparer comp) {
            return obj != null && string.Equals(Method, obj.Method);
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            return obj is NormalizationRequest other && Equals(other, comp);
        }

        public bool Equals(NormalizationRequest obj) {
            return obj != null && string.Equals(Method, obj.Method);
        }

        public override bool Equals(object obj) {
            return obj is NormalizationRequest other && Equals(other);
        }
    }

    /// <summary>
    /// Options for rejecting values while stacking: a method name, optional low and high bounds,
    /// and an optional iteration cap.
    /// </summary>
    [Serializable]
    [CLIMutable]
    public sealed class RejectionRequest(
        string method,
        double? low,
        double? high,
        int? maxIterations) : IEquatable<RejectionRequest>, IStructuralEquatable {
        /// <summary>
        /// All four members start as null.
        /// </summary>
        public RejectionRequest() : this(null, null, null, null) {
        }
        public string? Method { get; set; } = method;
        public double? Low { get; set; } = low;
        public double? High { get; set; } = high;
        public int? MaxIterations { get; set; } = maxIterations;

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<RejectionRequest, string>, Unit, string, string, RejectionRequest>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp) {
            // Each step mixes in the earlier hash shifted both ways, so the order of the calls
            // below changes the result: swapping Low and High would give a different hash for the
            // same object.
            static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

            int hash = 0;
            // Folds the members in reverse order of declaration, MaxIterations first and Method
            // last.
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, MaxIterations));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, High));
            hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Low));
            // A null Method contributes 0 rather than throwing.
            hash = Combine(hash, Method?.GetHashCode() ?? 0);
            return hash;
        }

        public override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null, then compares Method ordinally and the nullable numbers through
        /// comp, stopping at the first difference.
        /// </summary>
        public bool Equals(RejectionRequest obj, IEqualityComparer comp) {
            if (obj == null) {
                return false;
            }
            return string.Equals(Method, obj.Method)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Low, obj.Low)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, High, obj.High)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, MaxIterations, obj.MaxIterations);
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            return obj is RejectionRequest other && Equals(other, comp);
        }

        /// <summary>
        /// Same checks as the comparer overload, but Low, High and MaxIterations use F# ER
        /// equality, so NaN bounds count as equal.
        /// </summary>
        public bool Equals(RejectionRequest obj) {
            if (obj == null) {
                return false;
            }
            return string.Equals(Method, obj.Method)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Low, obj.Low)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(High, obj.High)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(MaxIterations, obj.MaxIterations);
        }

        public override bool Equals(object obj) {
            return obj is RejectionRequest other && Equals(other);
        }
    }

    [Serializable]
    [CLIMutable]
    public sealed partial class CreateStackApiRequest(
        string[] artifactIds,
        GroupSpecRequest groupSpec,
        string biasSubtractionArtifactId,
        string skyBatch,
        NormalizationRequest normalization,
        RejectionRequest rejection,
        string outputFormat) : IEquatable<CreateStackApiRequest>, IStructuralEquatable {
            /// <summary>
            /// Members are plain fields behind the properties below, so a setter changes what
            /// equality and hashing see.
            /// </summary>
            internal string[] artifactIds = artifactIds;
            internal GroupSpecRequest groupSpec = groupSpec;
            internal string biasSubtractionArtifactId = biasSubtractionArtifactId;
            /// <summary>
            /// The skyBatch argument is stored in label, and the SkyBatch property reads and writes
            /// that field.
            /// </summary>
            internal string label = skyBatch;
            internal NormalizationRequest normalization = normalization;
            internal RejectionRequest rejection = rejection;
            internal string outputFormat = outputFormat;

            /// <summary>
            /// Leaves every field null, including artifactIds and outputFormat, whose properties
            /// are not declared nullable.
            /// </summary>
            public CreateStackApiRequest() : this(null, null, null, null, null, null, null) {
            }

            public string[] ArtifactIds { get => artifactIds; set => artifactIds = value; }
            public GroupSpecRequest? GroupSpec { get => groupSpec; set => groupSpec = value; }
            public string? BiasSubtractionArtifactId { get => biasSubtractionArtifactId; set => biasSubtractionArtifactId = value; }
            public string? SkyBatch { get => label; set => label = value; }
            public NormalizationRequest? Normalization { get => normalization; set => normalization = value; }
            public RejectionRequest? Rejection { get => rejection; set => rejection = value; }
            public string OutputFormat { get => outputFormat; set => outputFormat = value; }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<CreateStackApiRequest, string>, Unit, string, string, CreateStackApiRequest>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Uses the same shift-and-add step as RejectionRequest, folding outputFormat first and
            /// artifactIds last, so reordering these lines changes every hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                static int Combine(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

                int hash = 0;
                // A null outputFormat adds 0, the same as the other null string fields below.
                hash = Combine(hash, outputFormat?.GetHashCode() ?? 0);
                // rejection, normalization and groupSpec may be null, since the parameterless
                // constructor leaves them null; a null one contributes 0.
                hash = Combine(hash, rejection?.GetHashCode(comp) ?? 0);
                hash = Combine(hash, normalization?.GetHashCode(comp) ?? 0);
                hash = Combine(hash, label?.GetHashCode() ?? 0);
                hash = Combine(hash, biasSubtractionArtifactId?.GetHashCode() ?? 0);
                hash = Combine(hash, groupSpec?.GetHashCode(comp) ?? 0);
                // artifactIds goes through the F# generic hash with comp, so a null array is
                // handled there and not by this method.
                hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, artifactIds));
                return hash;
            }

            /// <summary>
            /// Uses F#'s GenericEqualityComparer, which also reaches the nested objects through
            /// their comparer overloads.
            /// </summary>
            public override int GetHashCode() {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
    }
}
