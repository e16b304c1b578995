/*
 * Defines two record-like types for StackService. SourceMetaLike holds an artifact id plus a long
 * set of optional acquisition values. AlignedSource bundles an ArtifactRecord with a
 * SpatialMatch.SimilarityTransform, a CalibrationSpec and a CalibrationCompleteness. Both get
 * F#-style structural equality, ordering and hashing through LanguagePrimitives, so instances can
 * be sorted, compared and used as keys. Much of the field-by-field work is passed to static
 * helpers on StackService, and ToString renders each instance with F# structured printing.
 */
using System;
using System.Collections;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;
using SpatialMatch = FensaTor.PreProcessing.SpatialMatch;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        #region Types and stack orchestrator

        /// <summary>
        /// Every value except artifactId is an FSharpOption, so a missing header value is None
        /// rather than a sentinel; None is represented as null at runtime.
        /// </summary>
        [Serializable]
        internal sealed class SourceMetaLike : IEquatable<SourceMetaLike>, IStructuralEquatable, IComparable<SourceMetaLike>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Plain string that comes first in both ordering and equality, so two instances with
            /// different ids never compare equal whatever their other fields hold.
            /// </summary>
            internal string artifactId;
            internal FSharpOption<string> originalFileName;
            internal FSharpOption<double> exposureTime;
            internal FSharpOption<DateTime> dateObs;
            internal FSharpOption<string> objectName;
            internal FSharpOption<string> filter;
            internal FSharpOption<double> rightAscension;
            internal FSharpOption<double> declination;
            internal FSharpOption<string> telescope;
            internal FSharpOption<string> instrument;
            internal FSharpOption<double> focalLength;
            internal FSharpOption<double> gain;
            internal FSharpOption<double> offset;
            internal FSharpOption<string> readoutMode;
            internal FSharpOption<double> sensorTemp;
            internal FSharpOption<int> xBinning;
            internal FSharpOption<int> yBinning;
            internal FSharpOption<string> bayerPattern;
            internal FSharpOption<double> xPixelSize;
            internal FSharpOption<double> yPixelSize;
            internal FSharpOption<double> apertureDiameter;
            internal FSharpOption<string> subtype2;
            internal FSharpOption<double> setTemp;
            internal FSharpOption<int> usbLimit;
            internal FSharpOption<DateTime> sessionDate;

            /// <summary>
            /// The properties are read-only, but the backing fields are internal and not readonly,
            /// so code in the same assembly can still change an instance after construction.
            /// </summary>
            internal string ArtifactId => artifactId;
            internal FSharpOption<string> OriginalFileName => originalFileName;
            internal FSharpOption<double> ExposureTime => exposureTime;
            internal FSharpOption<DateTime> DateObs => dateObs;
            internal FSharpOption<string> ObjectName => objectName;
            internal FSharpOption<string> Filter => filter;
            /// <summary>
            /// Ra and Dec read the fields rightAscension and declination, and Subtype further down
            /// reads subtype2; renaming either side needs both ends changed.
            /// </summary>
            internal FSharpOption<double> Ra => rightAscension;
            internal FSharpOption<double> Dec => declination;
            internal FSharpOption<string> Telescope => telescope;
            internal FSharpOption<string> Instrument => instrument;
            internal FSharpOption<double> FocalLength => focalLength;
            internal FSharpOption<double> Gain => gain;
            internal FSharpOption<double> Offset => offset;
            internal FSharpOption<string> ReadoutMode => readoutMode;
            internal FSharpOption<double> SensorTemp => sensorTemp;
            internal FSharpOption<int> XBinning => xBinning;
            internal FSharpOption<int> YBinning => yBinning;
            internal FSharpOption<string> BayerPattern => bayerPattern;
            internal FSharpOption<double> XPixelSize => xPixelSize;
            internal FSharpOption<double> YPixelSize => yPixelSize;
            internal FSharpOption<double> ApertureDiameter => apertureDiameter;
            internal FSharpOption<string> Subtype => subtype2;
            internal FSharpOption<double> SetTemp => setTemp;
            internal FSharpOption<int> UsbLimit => usbLimit;
            internal FSharpOption<DateTime> SessionDate => sessionDate;

            /// <summary>
            /// Stores each argument exactly as given, with no validation; a null artifactId is
            /// accepted and only matters later in comparisons.
            /// </summary>
            internal SourceMetaLike(
                string artifactId,
                FSharpOption<string> originalFileName,
                FSharpOption<double> exposureTime,
                FSharpOption<DateTime> dateObs,
                FSharpOption<string> objectName,
                FSharpOption<string> filter,
                FSharpOption<double> ra,
                FSharpOption<double> dec,
                FSharpOption<string> telescope,
                FSharpOption<string> instrument,
                FSharpOption<double> focalLength,
                FSharpOption<double> gain,
                FSharpOption<double> offset,
                FSharpOption<string> readoutMode,
                FSharpOption<double> sensorTemp,
                FSharpOption<int> xBinning,
                FSharpOption<int> yBinning,
                FSharpOption<string> bayerPattern,
                FSharpOption<double> xPixelSize,
                FSharpOption<double> yPixelSize,
                FSharpOption<double> apertureDiameter,
                FSharpOption<string> subtype,
                FSharpOption<double> setTemp,
                FSharpOption<int> usbLimit,
                FSharpOption<DateTime> sessionDate)
            {
                this.artifactId = artifactId;
                this.originalFileName = originalFileName;
                this.exposureTime = exposureTime;
                this.dateObs = dateObs;
                this.objectName = objectName;
                this.filter = filter;
                // The constructor parameters ra, dec and subtype land in fields with different
                // names, unlike the rest, which assign by matching name.
                rightAscension = ra;
                declination = dec;
                this.telescope = telescope;
                this.instrument = instrument;
                this.focalLength = focalLength;
                this.gain = gain;
                this.offset = offset;
                this.readoutMode = readoutMode;
                this.sensorTemp = sensorTemp;
                this.xBinning = xBinning;
                this.yBinning = yBinning;
                this.bayerPattern = bayerPattern;
                this.xPixelSize = xPixelSize;
                this.yPixelSize = yPixelSize;
                this.apertureDiameter = apertureDiameter;
                subtype2 = subtype;
                this.setTemp = setTemp;
                this.usbLimit = usbLimit;
                this.sessionDate = sessionDate;
            }

            public override string ToString()
            {
                // "%+A" asks F# structured printing to format the whole object, so the text
                // follows the printer's layout rather than a hand-written field list.
                var format = new PrintfFormat<FSharpFunc<SourceMetaLike, string>, Unit, string, string, SourceMetaLike>("%+A");
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SourceMetaLike, string>>(format).Invoke(this);
            }

            /// <summary>
            /// Orders by artifactId, then originalFileName, then the remaining fields through
            /// CompareRemainingFields, stopping at the first non-zero result.
            /// </summary>
            public int CompareTo(SourceMetaLike obj)
            {
                // A null other sorts below this instance, so a non-null value always compares
                // greater than null.
                if (obj == null)
                {
                    return 1;
                }
                // Ordinal comparison uses raw character codes and ignores culture, so for example
                // "B" (66) sorts before "a" (97).
                int result = string.CompareOrdinal(artifactId, obj.artifactId);
                if (result != 0)
                {
                    return result;
                }
                // Generic comparison of options puts None before any Some, so a record without a
                // file name sorts ahead of one with a name when the ids tie.
                result = LanguagePrimitives.GenericComparisonWithComparer(LanguagePrimitives.GenericComparer, originalFileName, obj.originalFileName);
                if (result != 0)
                {
                    return result;
                }
                return StackService.CompareRemainingFields(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                // A non-SourceMetaLike argument makes the cast throw InvalidCastException; a null
                // argument casts to null and yields 1.
                return CompareTo((SourceMetaLike)obj);
            }

            /// <summary>
            /// Same order as the typed CompareTo, but the caller's comparer is used for
            /// originalFileName and passed on to CompareRemainingFieldsWith.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var other = (SourceMetaLike)obj;
                if (other == null)
                {
                    return 1;
                }
                int result = string.CompareOrdinal(artifactId, other.artifactId);
                if (result != 0)
                {
                    return result;
                }
                result = LanguagePrimitives.GenericComparisonWithComparer(comp, originalFileName, other.originalFileName);
                if (result != 0)
                {
                    return result;
                }
                return StackService.CompareRemainingFieldsWith(comp, this, other, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // The combined hash is delegated to ComputeCombinedHash with the given comparer,
                // so it has to stay in step with the Equals overloads that take a comparer.
                return StackService.ComputeCombinedHash(comp, this, null);
            }

            public override int GetHashCode()
            {
                // Hashing defaults to F#'s generic equality comparer, the same semantics the
                // parameterless Equals relies on.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality checks the id with ordinal string.Equals first, then hands off
            /// to EqualsThirdGroup with the caller's comparer.
            /// </summary>
            internal bool Equals(SourceMetaLike obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(artifactId, obj.artifactId)
                    && StackService.EqualsThirdGroup(this, obj, comp, null);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Returns false for null or any other type instead of throwing, unlike the object
                // CompareTo overloads.
                return obj is SourceMetaLike other && Equals(other, comp);
            }

            /// <summary>
            /// GenericEqualityER treats NaN as equal to NaN, so two records whose exposureTime both
            /// hold Some NaN still compare equal here.
            /// </summary>
            public bool Equals(SourceMetaLike obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(artifactId, obj.artifactId)
                    && LanguagePrimitives.GenericEqualityER(originalFileName, obj.originalFileName)
                    && LanguagePrimitives.GenericEqualityER(exposureTime, obj.exposureTime)
                    && LanguagePrimitives.GenericEqualityER(dateObs, obj.dateObs)
                    && LanguagePrimitives.GenericEqualityER(objectName, obj.objectName)
                    && LanguagePrimitives.GenericEqualityER(filter, obj.filter)
                    && StackService.EqualsFifthGroup(this, obj, null);
            }

            public override bool Equals(object obj)
            {
                // Routes through the typed Equals so both overloads agree on the same fields.
                return obj is SourceMetaLike other && Equals(other);
            }
        }

        [Serializable]
        public sealed partial class AlignedSource : IEquatable<AlignedSource>, IStructuralEquatable, IComparable<AlignedSource>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Escaped with @ because record is a contextual keyword in C#.
            /// </summary>
            internal ArtifactRecord @record;
            internal SpatialMatch.SimilarityTransform transform;
            internal CalibrationSpec spec;
            internal CalibrationCompleteness completeness;

            public ArtifactRecord Record => @record;
            public SpatialMatch.SimilarityTransform Transform => transform;
            public CalibrationSpec Spec => spec;
            public CalibrationCompleteness Completeness => completeness;

            /// <summary>
            /// Stores the four parts as given; no field is checked for null here.
            /// </summary>
            public AlignedSource(ArtifactRecord @record, SpatialMatch.SimilarityTransform transform, CalibrationSpec spec, CalibrationCompleteness completeness)
            {
                this.@record = @record;
                this.transform = transform;
                this.spec = spec;
                this.completeness = completeness;
            }

            public override string ToString()
            {
                var format = new PrintfFormat<FSharpFunc<AlignedSource, string>, Unit, string, string, AlignedSource>("%+A");
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AlignedSource, string>>(format).Invoke(this);
            }

            public int CompareTo(AlignedSource obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                // After the null check, the whole field-by-field order is decided by
                // CompareAlignedSources.
                return StackService.CompareAlignedSources(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                // Throws InvalidCastException for a foreign type; null yields 1 through the typed
                // overload.
                return CompareTo((AlignedSource)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                var other = (AlignedSource)obj;
                // Unlike the typed overload there is no null check here; both the raw obj and the
                // cast value go to CompareAlignedSourcesWith, which must handle a null argument
                // itself.
                return StackService.CompareAlignedSourcesWith(comp, this, obj, other, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Starts at zero and folds in the four fields from completeness to record, each
                // step adding the field hash to a shifted mix of the running value; changing the
                // order changes every hash.
                int hash = 0;
                // With hash at 0 the shifts add nothing, so if completeness hashed to 5 the result
                // would be -1640531527 + 5 = -1640531522; later steps shift this left by 6 and
                // right by 2 before adding, and overflow simply wraps.
                hash = -1640531527 + (completeness.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (spec.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (transform.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (@record.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public override int GetHashCode()
            {
                // Uses F#'s generic equality comparer, so the default hash follows the same
                // structural rules as the comparer-based overload.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
        }

        #endregion
    }
}
