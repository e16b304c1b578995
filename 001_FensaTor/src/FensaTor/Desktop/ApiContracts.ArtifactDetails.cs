/*
 * Stores one artifact's descriptive metadata as a mutable F#-style record. The metadata includes
 * identifier and classification strings, a required timestamp, and many optional numeric, text and
 * date values covering exposure, pointing, optics, camera settings, pixel statistics and
 * observation times. Each value sits in an internal backing field that the debugger hides, and a
 * public property reads or writes that field directly with no validation, conversion or change
 * notification. The CompilationMapping attributes number the exposed properties from 0 to 37, and
 * F# reflection treats that numbering as the record's field order. Optional values use Nullable,
 * so an unset value is null rather than zero.
 */
using System;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    [System.Serializable]
    [Microsoft.FSharp.Core.CLIMutableAttribute()]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class ArtifactDetails : System.IEquatable<ArtifactDetails>, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// All the backing fields are internal, so any code in the same assembly can read or write
        /// them directly without going through the properties. DebuggerBrowsable(Never) hides each
        /// field, so a debugger view lists each value once, under its property, instead of twice.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string artifactId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string category;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string subtype;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string originalFileName;

        /// <summary>
        /// This is the only DateTime field that is not Nullable. An instance whose value was never
        /// assigned holds default(DateTime), which is DateTime.MinValue, rather than an explicit
        /// "unknown" marker.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.DateTime uploadedUtc;

        /// <summary>
        /// Nullable&lt;double&gt; keeps "not supplied" (HasValue false) distinct from a real 0.0.
        /// Readers must check HasValue or use GetValueOrDefault, because reading .Value on an empty
        /// one throws InvalidOperationException.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> exposureTime;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<System.DateTime> dateObs;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string objectName;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string equipmentGroupId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string filter;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> ra;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> dec;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string telescope;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string instrument;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> focalLength;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> gain;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> offset;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string readoutMode;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> sensorTemp;

        /// <summary>
        /// The two binning fields are the only Nullable&lt;int&gt; values. The other optional
        /// numbers are doubles, so fractional values cannot be stored here.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<int> xBinning;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<int> yBinning;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string bayerPattern;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> statMin;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> statMax;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> statMean;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> statMedian;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> statStdDev;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> statMad;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string cameraId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> setTemp;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> focalRatio;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string pierSide;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> rotatorAngle;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> airmass;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string software;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<System.DateTime> dateAvg;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<System.DateTime> dateLoc;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<System.DateTime> sessionDate;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> spareNumberA;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<double> spareNumberB;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string spareTextA;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string spareTextB;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool spareFlagA;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<bool> spareFlagB;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<bool> spareFlagC;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal System.Nullable<bool> spareFlagD;

        /// <summary>
        /// Field index 0 makes ArtifactId the first record field. FSharpType.GetRecordFields
        /// returns properties in ascending index order, and FSharpValue.MakeRecord takes its values
        /// in that same order. The indices must therefore stay unique and contiguous: renumbering
        /// or inserting one in the middle shifts every later field's position.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string ArtifactId
        {
            // DebuggerNonUserCode lets the debugger step over these one-line accessors when Just
            // My Code is on, instead of stopping inside every get and set.
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.artifactId;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                // The setter stores the reference exactly as given, including null or an empty
                // string, so readers cannot assume the identifier is present.
                this.artifactId = value;
            }
        }

        /// <summary>
        /// Category and Subtype are independent strings. Nothing here checks that a subtype belongs
        /// to its category or that either value comes from a fixed set.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string Category
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.category;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.category = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string Subtype
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.subtype;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.subtype = value;
            }
        }

        /// <summary>
        /// Index 3. The value is stored verbatim, with no trimming or path handling, so anything
        /// including separators is kept as passed in.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string OriginalFileName
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.originalFileName;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.originalFileName = value;
            }
        }

        /// <summary>
        /// Index 4 is the record's one required date. Because the property type is DateTime and not
        /// Nullable, the caller has no way to express an absent value here.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public System.DateTime UploadedUtc
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.uploadedUtc;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                // The setter keeps the DateTime.Kind it receives. A Local or Unspecified value is
                // stored unchanged, so the UTC in the name is a convention that this code does not
                // enforce.
                this.uploadedUtc = value;
            }
        }

        /// <summary>
        /// Index 5. The getter returns a copy of the Nullable struct, so changing that copy does
        /// not change the stored value; assign through the setter instead.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public System.Nullable<double> ExposureTime
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.exposureTime;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.exposureTime = value;
            }
        }

        /// <summary>
        /// DateObs is one of four independent Nullable&lt;DateTime&gt; values, along with DateAvg,
        /// DateLoc and SessionDate. Nothing here derives one from another or checks their order or
        /// Kind.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public System.Nullable<System.DateTime> DateObs
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.dateObs;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.dateObs = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public string ObjectName
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.objectName;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.objectName = value;
            }
        }

        /// <summary>
        /// Index 8. EquipmentGroupId and CameraId (index 28) are separate strings, and no relation
        /// between them is enforced.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public string EquipmentGroupId
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.equipmentGroupId;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.equipmentGroupId = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public string Filter
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.filter;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.filter = value;
            }
        }

        /// <summary>
        /// Ra and Dec (index 11) are nullable on their own, so a record can hold one without the
        /// other. Code that uses them as a pair has to handle either case.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public System.Nullable<double> Ra
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.ra;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.ra = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public System.Nullable<double> Dec
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.dec;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.dec = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
        public string Telescope
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.telescope;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.telescope = value;
            }
        }

        /// <summary>
        /// Telescope and Instrument are free text stored unchanged, so any null value passes
        /// through as null.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
        public string Instrument
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.instrument;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.instrument = value;
            }
        }

        /// <summary>
        /// FocalLength and FocalRatio (index 30) are stored separately. Nothing here calculates one
        /// from the other or keeps them consistent, so both can be set, either can be set, or
        /// neither.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
        public System.Nullable<double> FocalLength
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.focalLength;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.focalLength = value;
            }
        }

        /// <summary>
        /// Gain and Offset (index 16) are doubles, not integers, so fractional settings survive a
        /// round trip without rounding.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
        public System.Nullable<double> Gain
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.gain;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.gain = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
        public System.Nullable<double> Offset
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.offset;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.offset = value;
            }
        }

        /// <summary>
        /// ReadoutMode is a string and not a numeric code, so any text the source provides is kept
        /// as is.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
        public string ReadoutMode
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.readoutMode;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.readoutMode = value;
            }
        }

        /// <summary>
        /// SensorTemp and SetTemp (index 29) have no enforced relation. A record may carry a
        /// measured value, a target value, both or neither, and the two are never compared here.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
        public System.Nullable<double> SensorTemp
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.sensorTemp;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.sensorTemp = value;
            }
        }

        /// <summary>
        /// XBinning and YBinning (index 20) are set separately, so asymmetric binning such as 2 by
        /// 1 is representable. So are a null on one axis only and a zero or negative value, because
        /// nothing checks the range.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
        public System.Nullable<int> XBinning
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.xBinning;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.xBinning = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
        public System.Nullable<int> YBinning
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.yBinning;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.yBinning = value;
            }
        }

        /// <summary>
        /// BayerPattern is stored as raw text with no check against a list of patterns.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
        public string BayerPattern
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.bayerPattern;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.bayerPattern = value;
            }
        }

        /// <summary>
        /// StatMin through StatMAD (indices 22 to 27) are filled in separately. No ordering such as
        /// StatMin ≤ StatMedian ≤ StatMax is enforced, and any double, including NaN or infinity,
        /// is accepted. For example, StatMin 500 with StatMax 100 is stored unchanged.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
        public System.Nullable<double> StatMin
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statMin;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.statMin = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
        public System.Nullable<double> StatMax
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statMax;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.statMax = value;
            }
        }

        /// <summary>
        /// StatMean and StatMedian are independent inputs. Neither is computed from stored pixel
        /// data here; each holds only what the caller assigned.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 24)]
        public System.Nullable<double> StatMean
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statMean;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.statMean = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 25)]
        public System.Nullable<double> StatMedian
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statMedian;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.statMedian = value;
            }
        }

        /// <summary>
        /// StatStdDev is not checked against zero or negative values, so readers that divide by it
        /// must guard for zero or null themselves.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 26)]
        public System.Nullable<double> StatStdDev
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statStdDev;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.statStdDev = value;
            }
        }

        /// <summary>
        /// The public name StatMAD differs in casing from its backing field statMad. Anything that
        /// binds by property name, including F# record reflection, sees StatMAD.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 27)]
        public System.Nullable<double> StatMAD
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.statMad;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.statMad = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 28)]
        public string CameraId
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.cameraId;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.cameraId = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 29)]
        public System.Nullable<double> SetTemp
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.setTemp;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.setTemp = value;
            }
        }

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 30)]
        public System.Nullable<double> FocalRatio
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.focalRatio;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.focalRatio = value;
            }
        }

        /// <summary>
        /// PierSide is kept as free text and not as an enum, so readers comparing it must decide
        /// how to handle case and unexpected values.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 31)]
        public string PierSide
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.pierSide;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.pierSide = value;
            }
        }

        /// <summary>
        /// RotatorAngle is not normalised, so 370 and 10 are stored as the different values given,
        /// and negative angles pass through unchanged.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 32)]
        public System.Nullable<double> RotatorAngle
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.rotatorAngle;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.rotatorAngle = value;
            }
        }

        /// <summary>
        /// Airmass accepts any double. Nothing here restricts it to values of 1 or more or derives
        /// it from the pointing or the dates.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 33)]
        public System.Nullable<double> Airmass
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.airmass;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.airmass = value;
            }
        }

        /// <summary>
        /// Software is kept as a single free-text string with no parsing into name and version
        /// parts.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 34)]
        public string Software
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.software;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.software = value;
            }
        }

        /// <summary>
        /// Like DateObs, DateAvg keeps whatever DateTime.Kind it was given. Comparing it with
        /// UploadedUtc, or with the other dates, is only meaningful if the producer used consistent
        /// kinds.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 35)]
        public System.Nullable<System.DateTime> DateAvg
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.dateAvg;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.dateAvg = value;
            }
        }

        /// <summary>
        /// DateLoc is stored exactly as received, with no time-zone offset attached and no
        /// conversion to UTC.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 36)]
        public System.Nullable<System.DateTime> DateLoc
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.dateLoc;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.dateLoc = value;
            }
        }

        /// <summary>
        /// SessionDate at index 37 is the last mapped record field. A new field added to the record
        /// belongs after it at index 38, so the positions of the existing fields stay the same.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 37)]
        public System.Nullable<System.DateTime> SessionDate
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.sessionDate;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                // The setter stores the value as given. A null clears it, and any time-of-day part
                // is kept rather than truncated to a date.
                this.sessionDate = value;
            }
        }
    }
}
