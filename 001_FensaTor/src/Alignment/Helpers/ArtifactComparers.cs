/*
 * Holds shared defaults for the desktop catalog and alignment code, and a chain of methods that
 * order two ArtifactRecord values field by field. The static fields are set once when the type
 * initializes, in the order written. Three of them make JSON options from other config classes
 * write indented output. The handler fields, ProgressReporter, CancellationRegistrar and
 * SequenceCounter are not readonly, so other code can reassign them. The comparison starts at
 * CompareRecordGeometry and passes through eight stages, ending in CompareRecordIdentity. Each
 * stage returns the first nonzero field comparison or hands off to the next stage, so the full
 * chain is one lexicographic order over all of the record's fields.
 */
namespace Alignment.Helpers
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Threading;
    using global::FensaTor.Desktop;

    internal static partial class ArtifactComparers
    {
        /// <summary>
        /// Two-element F# list built with Cons, so "Frame" is the head and "Master" the second
        /// item; code that reads the head gets "Frame".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> MasterFrameKinds = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Frame", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Master", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty));

        /// <summary>
        /// Four names kept in this fixed order: Bias, Dark, Flat, Light. Any code that relies on
        /// list position sees them in exactly this sequence.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> FrameTypeNames = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Bias", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Dark", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Flat", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("Light", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))));

        /// <summary>
        /// Holds the shared singleton function from IntakeScope, so every caller uses the same
        /// instance instead of allocating a closure.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<FSharpList<string>, FSharpList<string>> IntakeNormalizer = global::FensaTor.Desktop.IntakeScope.NormalizeIntakeFunc.Instance;

        /// <summary>
        /// Same pattern as IntakeNormalizer: a singleton function from string list to string list,
        /// taken from IntakeScope.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<FSharpList<string>, FSharpList<string>> IntakeFilter = global::FensaTor.Desktop.IntakeScope.FilterIntakeFunc.Instance;

        /// <summary>
        /// A catalog built from an empty record list, created once and shared by any code that
        /// needs an empty starting catalog.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::FensaTor.Desktop.Catalog EmptyCatalog = global::FensaTor.Desktop.CatalogModule.ofRecords(global::Microsoft.FSharp.Collections.FSharpList<global::FensaTor.Desktop.ArtifactRecord>.Empty);

        /// <summary>
        /// A fresh options object with Web defaults, so it is owned here and not shared with the
        /// other config classes.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.Json.JsonSerializerOptions RecordJsonOptions = new global::System.Text.Json.JsonSerializerOptions(global::System.Text.Json.JsonSerializerDefaults.Web);

        /// <summary>
        /// Indented changes the CatalogConfig options object itself, so everything else holding
        /// that same instance also writes indented JSON from the moment this type initializes.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.Json.JsonSerializerOptions CatalogJsonOptions = Indented(global::FensaTor.Desktop.CatalogConfig.LenientJsonOptions);

        /// <summary>
        /// Read once at type initialization, so later changes to the available processor count are
        /// not seen.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly int ProcessorCount = global::System.Environment.ProcessorCount;

        /// <summary>
        /// Gets the same Environment.ProcessorCount value as ProcessorCount; the two fields always
        /// hold equal numbers.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly int LogicalCoreCount = global::System.Environment.ProcessorCount;

        /// <summary>
        /// Takes the smaller of the default scan concurrency and 16. For example, a default of 24
        /// gives 16 and a default of 6 gives 6.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly int ScanThreadLimit = (((PerfConfig.DefaultScanConcurrency) < (16)) ? PerfConfig.DefaultScanConcurrency : 16);

        /// <summary>
        /// Processor count minus two, with no lower bound. On an 8-processor machine this is 6, on
        /// 2 processors it is 0, and on 1 processor it is -1, so consumers must cope with zero or
        /// negative values.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly int ReservedCores = global::System.Environment.ProcessorCount - 2;

        /// <summary>
        /// Takes the larger of 2 and the fallback concurrency, so the result is never below 2. A
        /// fallback of 1 gives 2, and 5 gives 5.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly int MinimumWorkers = (((2) < (PerfConfig.DefaultFallbackConcurrency)) ? PerfConfig.DefaultFallbackConcurrency : 2);

        /// <summary>
        /// Arguments are positional, so their order must match the PerformanceConfig constructor.
        /// The second is capped at 16 as in ScanThreadLimit, and the fourteenth takes the smaller
        /// of the compute and alignment-evaluation defaults, e.g. 12 and 8 give 8.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::FensaTor.Desktop.PerformanceConfig DefaultPerformanceConfig = new global::FensaTor.Desktop.PerformanceConfig(
            3,
            (((PerfConfig.DefaultReadConcurrency) < (16)) ? PerfConfig.DefaultReadConcurrency : 16),
            0,
            4294967296L,
            8589934592L,
            1073741824L,
            5.0,
            "",
            2147483648L,
            8589934592L,
            4,
            4,
            8,
            (((PerfConfig.DefaultComputeConcurrency) < (PerfConfig.DefaultAlignmentEvalConcurrency)) ? PerfConfig.DefaultComputeConcurrency : PerfConfig.DefaultAlignmentEvalConcurrency),
            4294967296L,
            0L,
            "",
            false);

        /// <summary>
        /// A separate Web-default instance, kept apart from PerfJsonOptions so that indenting one
        /// does not affect the other.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.Json.JsonSerializerOptions PerfJsonDefaults = new global::System.Text.Json.JsonSerializerOptions(global::System.Text.Json.JsonSerializerDefaults.Web);

        /// <summary>
        /// Like CatalogJsonOptions, this indents the PerfConfig fallback options object in place
        /// rather than a copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.Json.JsonSerializerOptions PerfJsonOptions = Indented(global::FensaTor.Desktop.PerfConfig.FallbackJsonOptions);

        /// <summary>
        /// Web-default options owned by this class, separate from the indented StackOutputConfig
        /// instance below.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.Json.JsonSerializerOptions StackJsonDefaults = new global::System.Text.Json.JsonSerializerOptions(global::System.Text.Json.JsonSerializerDefaults.Web);

        /// <summary>
        /// Sets WriteIndented on the StackOutputConfig alternate options object itself and stores
        /// that same reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Text.Json.JsonSerializerOptions StackOutputJsonOptions = Indented(global::FensaTor.Desktop.StackOutputConfig.AlternateJsonOptions);

        /// <summary>
        /// A FrameHeader predicate taken from a CatalogScan singleton. It sits next to
        /// FrameHeaderSelector, which holds a different predicate.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<FrameHeader, bool> FrameHeaderFilter = global::FensaTor.Desktop.CatalogScan.HasIntegrationHistoryPredicate.Instance;

        /// <summary>
        /// Second FrameHeader predicate, also a shared singleton instance, so callers can pass it
        /// without allocating.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<FrameHeader, bool> FrameHeaderSelector = global::FensaTor.Desktop.CatalogScan.HasCalibrationHistoryPredicate.Instance;

        /// <summary>
        /// All thirteen constructor arguments are null, so no setting in this default record
        /// carries a value.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly StoredStarSettings DefaultStarSettings = new StoredStarSettings(null, null, null, null, null, null, null, null, null, null, null, null, null);

        /// <summary>
        /// All three arguments are null, giving an alignment-settings record with no stored values.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly StoredAlignmentSettings DefaultAlignmentSettings = new StoredAlignmentSettings(null, null, null);

        /// <summary>
        /// All ten arguments are null, so this integration-quality default stores nothing.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly StoredIntegrationQualitySettings DefaultIntegrationSettings = new StoredIntegrationQualitySettings(null, null, null, null, null, null, null, null, null, null);

        /// <summary>
        /// All three arguments are null, giving a stretch-settings record with no stored values.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly StoredStretchSettings DefaultStretchSettings = new StoredStretchSettings(null, null, null);

        /// <summary>
        /// Thirteen lowercase metadata keys in a fixed order, from "instrument" at the head to
        /// "settemp" last. Lookups that compare against these must match the lowercase spelling.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> CameraMetadataKeys = FSharpList<string>.Cons("instrument", FSharpList<string>.Cons("cameraid", FSharpList<string>.Cons("gain", FSharpList<string>.Cons("offset", FSharpList<string>.Cons("readout", FSharpList<string>.Cons("iso", FSharpList<string>.Cons("usblimit", FSharpList<string>.Cons("width", FSharpList<string>.Cons("height", FSharpList<string>.Cons("xbin", FSharpList<string>.Cons("ybin", FSharpList<string>.Cons("exposure", FSharpList<string>.Cons("settemp", FSharpList<string>.Empty)))))))))))));

        /// <summary>
        /// Built from MatchSignature.VocabularyList as an F# set, so duplicate entries collapse to
        /// one and membership tests run on the set's ordered tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly FSharpSet<string> SignatureVocabulary = new FSharpSet<string>(MatchSignature.VocabularyList);

        /// <summary>
        /// A shared equipment store built from an empty group list, used as the starting value when
        /// no groups exist.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::FensaTor.Desktop.EquipmentStore EmptyEquipmentStore = global::FensaTor.Desktop.EquipmentStoreModule.ofGroups(FSharpList<StoredEquipmentGroup>.Empty);

        /// <summary>
        /// Not readonly: it starts as the CatalogIndex delta-diagnostic instance, and other code
        /// may swap in a real handler at run time.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpFunc<CatalogDeltaDiagnostic, Unit> CatalogDeltaHandler = global::FensaTor.Desktop.CatalogIndex.DeltaDiagnosticIgnorer.Instance;

        /// <summary>
        /// Reassignable handler for classification error diagnostics, starting as the CatalogIndex
        /// instance assigned here.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpFunc<ClassificationErrorDiagnostic, Unit> ClassificationErrorHandler = global::FensaTor.Desktop.CatalogIndex.ClassificationErrorIgnorer.Instance;

        /// <summary>
        /// Reassignable handler for scan run telemetry, starting as the CatalogIndex instance
        /// assigned here.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpFunc<ScanRunTelemetry, Unit> ScanRunTelemetryHandler = global::FensaTor.Desktop.CatalogIndex.ScanTelemetryIgnorer.Instance;

        /// <summary>
        /// Reassignable handler for scan digests, starting as the CatalogIndex instance assigned
        /// here.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpFunc<ScanDigest, Unit> ScanDigestHandler = global::FensaTor.Desktop.CatalogIndex.ScanDigestIgnorer.Instance;

        /// <summary>
        /// Curried F# function: it is applied first to a string and then to an int. It is
        /// reassignable like the handler fields above.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpFunc<string, FSharpFunc<int, Unit>> ProgressReporter = global::FensaTor.Desktop.CatalogIndex.StringIntIgnorer.Instance;

        /// <summary>
        /// Maps a cancellation token to an IDisposable. Callers dispose the result when done, and
        /// since the field is not readonly the factory can be replaced.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpFunc<CancellationToken, IDisposable> CancellationRegistrar = global::FensaTor.Desktop.CatalogIndex.NoOpDisposableFactory.Instance;

        /// <summary>
        /// Plain static int that starts at zero. Nothing in this class changes it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int SequenceCounter;

        /// <summary>
        /// Changes the options object it is given and returns that same reference, not a copy.
        /// System.Text.Json rejects changes to an options instance that has already been used for
        /// serialization, so this must run before the instance is first used.
        /// </summary>
        private static global::System.Text.Json.JsonSerializerOptions Indented(global::System.Text.Json.JsonSerializerOptions options) {
            options.WriteIndented = true;
            return options;
        }

        /// <summary>
        /// Last stage of the chain, comparing bxq through bxu in order and returning 0 when all
        /// five match. The Unit argument is never read, and callers pass null for it.
        /// </summary>
        internal static int CompareRecordIdentity(ArtifactRecord @this, ArtifactRecord obj, Unit unitVar) {
            // F# generic comparison orders None before Some, so a record missing bxq sorts ahead
            // of one that has it.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.bxq, obj.bxq);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.bxr, obj.bxr);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.bxs, obj.bxs);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            // DateTime options follow the same rule: None sorts first, then earlier times before
            // later ones.
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(LanguagePrimitives.GenericComparer, @this.bxt, obj.bxt);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.bxu, obj.bxu);
            if (num4 < 0) {
                return num4;
            }
            if (num4 > 0) {
                return num4;
            }
            return 0;
        }

        /// <summary>
        /// Continues the chain from CompareRecordExposure, which passes its bxl result as n.
        /// Because the caller has already returned on negative values, n here is 0 or positive. A
        /// positive n is returned at once, while 0 or any negative n moves on to bxm.
        /// </summary>
        internal static int CompareRecordMeasurements(ArtifactRecord @this, ArtifactRecord obj, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxm, obj.bxm);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxn, obj.bxn);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxo, obj.bxo);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxp, obj.bxp);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // Four double fields tied, so the decision passes to the identity fields bxq through
            // bxu.
            return CompareRecordIdentity(@this, obj, null);
        }

        /// <summary>
        /// Sixth stage, covering bxh through bxl. The last of these is not fully resolved here: a
        /// negative result returns, but zero or positive goes to CompareRecordMeasurements, which
        /// returns the positive value itself.
        /// </summary>
        internal static int CompareRecordExposure(ArtifactRecord @this, ArtifactRecord obj, Unit unitVar) {
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.bxh, obj.bxh);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<bool>>(LanguagePrimitives.GenericComparer, @this.bxi, obj.bxi);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.bxj, obj.bxj);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxk, obj.bxk);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // Only the negative case returns here; a positive num4 reaches the next stage through
            // its n parameter.
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxl, obj.bxl);
            if (num4 < 0) {
                return num4;
            }
            // For example, if this.bxl is Some 2.0 and obj.bxl is Some 1.0, num4 is positive and
            // CompareRecordMeasurements returns it without reading bxm.
            return CompareRecordMeasurements(@this, obj, num4, null);
        }

        /// <summary>
        /// Fifth stage, entered from CompareRecordCalibration with the bxc result as n. A positive
        /// n ends the comparison, and otherwise it compares bxd through bxg.
        /// </summary>
        internal static int CompareRecordSettings(ArtifactRecord @this, ArtifactRecord obj, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxd, obj.bxd);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxe, obj.bxe);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.bxf, obj.bxf);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            // bxg is an optional string list. When both are Some, F# compares the lists item by
            // item, and a shorter list that is a prefix of a longer one sorts first.
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<FSharpList<string>>>(LanguagePrimitives.GenericComparer, @this.bxg, obj.bxg);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // All settings fields tied, so the chain moves on to CompareRecordExposure.
            return CompareRecordExposure(@this, obj, null);
        }

        /// <summary>
        /// Fourth stage, comparing bwy through bxc. The final field uses the same split return:
        /// negative returns here, zero or positive goes to CompareRecordSettings as n.
        /// </summary>
        internal static int CompareRecordCalibration(ArtifactRecord @this, ArtifactRecord obj, Unit unitVar) {
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.bwy, obj.bwy);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bwz, obj.bwz);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxa, obj.bxa);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxb, obj.bxb);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bxc, obj.bxc);
            if (num4 < 0) {
                return num4;
            }
            // A tie in bxc gives n = 0, so CompareRecordSettings goes on to its own fields.
            return CompareRecordSettings(@this, obj, num4, null);
        }

        /// <summary>
        /// Third stage, taking the bwt result from CompareRecordTimes as n and returning it when
        /// positive before looking at bwu.
        /// </summary>
        internal static int CompareRecordFlags(ArtifactRecord @this, ArtifactRecord obj, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            // bwu goes through the non-generic IComparer interface instead of the typed helper
            // used for the option fields, so both values are passed as object.
            int num = ((IComparer) LanguagePrimitives.GenericComparer).Compare(@this.bwu, obj.bwu);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.bwv, obj.bwv);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.bww, obj.bww);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.bwx, obj.bwx);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // Flags tied, so the calibration fields bwy through bxc decide next.
            return CompareRecordCalibration(@this, obj, null);
        }

        /// <summary>
        /// Second stage, comparing bwp through bwt. It is reached only when every geometry field is
        /// equal.
        /// </summary>
        internal static int CompareRecordTimes(ArtifactRecord @this, ArtifactRecord obj, Unit unitVar) {
            // If this.bwp is Some and obj.bwp is None, num is positive and that value comes back
            // through CompareRecordGeometry to the caller.
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(LanguagePrimitives.GenericComparer, @this.bwp, obj.bwp);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(LanguagePrimitives.GenericComparer, @this.bwq, obj.bwq);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bwr, obj.bwr);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bws, obj.bws);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // As in the other stages, only a negative bwt result returns here, and zero or
            // positive is forwarded.
            int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<int>>(LanguagePrimitives.GenericComparer, @this.bwt, obj.bwt);
            if (num4 < 0) {
                return num4;
            }
            // CompareRecordFlags returns a positive num4 unchanged, so the final sign still
            // matches the bwt comparison.
            return CompareRecordFlags(@this, obj, num4, null);
        }

        /// <summary>
        /// Entry point of the chain, with the geometry fields first. A positive n returns at once,
        /// and otherwise bwl, bwm, bwn and bwo are compared, after which the next stage takes over.
        /// </summary>
        internal static int CompareRecordGeometry(ArtifactRecord @this, ArtifactRecord obj, int n, Unit unitVar) {
            if (n > 0) {
                return n;
            }
            int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bwl, obj.bwl);
            if (num < 0) {
                return num;
            }
            if (num > 0) {
                return num;
            }
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(LanguagePrimitives.GenericComparer, @this.bwm, obj.bwm);
            if (num1 < 0) {
                return num1;
            }
            if (num1 > 0) {
                return num1;
            }
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, @this.bwn, obj.bwn);
            if (num2 < 0) {
                return num2;
            }
            if (num2 > 0) {
                return num2;
            }
            // bwo is an optional DateTime, compared with None first and then by time.
            int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<DateTime>>(LanguagePrimitives.GenericComparer, @this.bwo, obj.bwo);
            if (num3 < 0) {
                return num3;
            }
            if (num3 > 0) {
                return num3;
            }
            // Geometry tied, so every later field is compared in turn through CompareRecordTimes
            // and the stages after it.
            return CompareRecordTimes(@this, obj, null);
        }
    }
}
