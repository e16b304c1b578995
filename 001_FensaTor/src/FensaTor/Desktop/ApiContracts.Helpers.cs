/*
 * Gives several ApiContracts records F# structural equality, hashing and ordering by boxing their
 * fields into object arrays and passing the arrays to the F# generic intrinsics, which walk both
 * arrays element by element. FieldsOf sets the field order for each record, and LibraryRootTail
 * holds the part of LibraryRootDto's ordering that runs after its own CompareTo. Variants that
 * take an IEqualityComparer or IComparer pass it down to every element; the ER variants use the
 * equality in which NaN equals NaN. A field added to a record has to be added to its array here to
 * take part.
 */
using System.Collections;
using Microsoft.FSharp.Core;

// The equality, hash and order helpers that ApiContracts records call by name and whose bodies are
// missing: F# structural semantics over the record's fields in declaration order (the ER variants
// treat NaN as equal to NaN, the comparer variants defer to the comparer).
namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        /// <summary>
        /// Used for LibraryRootDto's hash and comparer equality: all seventeen fields, head and
        /// tail together.
        /// </summary>
        private static object[] FieldsOf(LibraryRootDto d) => new object[] { d.Path2, d.IsEnabled, d.ExcludedPatterns, d.IntakeRules, d.DisplayName, d.Category2, d.Tags, d.subtypeList, d.statusText, d.frameTotal, d.indexedTotal, d.allTotal, d.errorText, d.scanCommitted, d.scanClearable, d.kindText, d.skipArchive };
        private static object[] FieldsOf(GroupSpecRequest d) => new object[] { d.categoryFilter, d.subtypeFilter, d.instrument, d.gain, d.offset, d.readoutMode, d.xBinning, d.yBinning, d.exposureTime, d.setTemp, d.iso, d.usbLimit, d.nativeWidth, d.coolingMode, d.cameraId };
        private static object[] FieldsOf(LocalStackJobStatus d) => new object[] { d.jobId, d.status, d.phase, d.completedChunks, d.totalChunks, d.warmingSource, d.resultArtifactId, d.outputPath, d.error };
        private static object[] FieldsOf(SessionStackDto d) => new object[] { d.stackId, d.status, d.createdUtc, d.completedUtc, d.errorMessage, d.totalTiles, d.completedTiles, d.equipmentGroupId, d.equipmentGroupName, d.resultArtifactId, d.subtype, d.filter, d.gain, d.offset, d.readoutMode, d.nativeWidth, d.nativeHeight, d.xBinning, d.yBinning, d.isRejected, d.tileWarmL4, d.thumbnailReady, d.sourceCount, d.warmedSources, d.biasSubtractionArtifactId, d.biasSubtractionDisplayName, d.skyBatch };
        private static object[] FieldsOf(ArtifactItem d) => new object[] { d.artifactId, d.originalFileName, d.uploadedUtc, d.classificationStatus, d.classificationFriendlyError, d.tileL0Width, d.tileL0Height, d.nativeWidth, d.nativeHeight, d.sampleFormat, d.channelCount };
        private static object[] FieldsOf(ArtifactDetails d) => new object[] { d.artifactId, d.category, d.subtype, d.originalFileName, d.uploadedUtc, d.exposureTime, d.dateObs, d.objectName, d.equipmentGroupId, d.filter, d.ra, d.dec, d.telescope, d.instrument, d.focalLength, d.gain, d.offset, d.readoutMode, d.sensorTemp, d.xBinning, d.yBinning, d.bayerPattern, d.statMin, d.statMax, d.statMean, d.statMedian, d.statStdDev, d.statMad, d.cameraId, d.setTemp, d.focalRatio, d.pierSide, d.rotatorAngle, d.airmass, d.software, d.dateAvg, d.dateLoc, d.sessionDate, d.spareNumberA, d.spareNumberB, d.spareTextA, d.spareTextB, d.spareFlagA, d.spareFlagB, d.spareFlagC, d.spareFlagD };

        // LibraryRootDto: CompareTo compares Path2..IntakeRules itself and hands the running result on.
        private static object[] LibraryRootTail(LibraryRootDto d) => new object[] { d.subtypeList, d.statusText, d.frameTotal, d.indexedTotal, d.allTotal, d.errorText, d.scanCommitted, d.scanClearable, d.kindText, d.skipArchive };
        /// <summary>
        /// A nonzero num from the head comparison is returned as is; only a tie goes on to the
        /// tail, starting at subtypeList. Example: heads tie (num 0), subtypeList is equal, and
        /// statusText "Idle" against "Scanning" gives a negative result from the string comparison.
        /// </summary>
        internal static int CompareLibraryRootsChained(LibraryRootDto @this, LibraryRootDto obj, int num, Unit unitVar) =>
            num != 0 ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, LibraryRootTail(@this), LibraryRootTail(obj));
        /// <summary>
        /// Same chain, but the tail elements are compared with the caller's comp instead of
        /// LanguagePrimitives.GenericComparer.
        /// </summary>
        internal static int CompareLibraryRootsChainedFast(IComparer comp, LibraryRootDto @this, LibraryRootDto obj, int num, Unit unitVar) =>
            num != 0 ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, LibraryRootTail(@this), LibraryRootTail(obj));
        /// <summary>
        /// Hashes all of FieldsOf through comp, the same fields LibraryRootEquals compares with
        /// comp.
        /// </summary>
        internal static int ComputeLibraryRootHash(IEqualityComparer comp, LibraryRootDto @this, Unit unitVar) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FieldsOf(@this));
        internal static bool LibraryRootEquals(LibraryRootDto @this, LibraryRootDto obj, IEqualityComparer comp, Unit unitVar) =>
            LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FieldsOf(@this), FieldsOf(obj));
        /// <summary>
        /// Compares only the ten LibraryRootTail fields, subtypeList to skipArchive, with ER
        /// equality.
        /// </summary>
        internal static bool LibraryRootEqualsDefault(LibraryRootDto @this, LibraryRootDto obj, Unit unitVar) =>
            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(LibraryRootTail(@this), LibraryRootTail(obj));

        /// <summary>
        /// From here each record gets a hash and a comparer equality over its FieldsOf array, and
        /// each but SessionStackDto also a strict ER equality.
        /// </summary>
        internal static int HashGroupSpecRequest(IEqualityComparer comp, GroupSpecRequest @this, Unit unitVar) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FieldsOf(@this));
        internal static bool EqualsGroupSpecRequestWithComparer(GroupSpecRequest @this, GroupSpecRequest obj, IEqualityComparer comp, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FieldsOf(@this), FieldsOf(obj));
        /// <summary>
        /// Strict here means ER equality: a NaN in the same field on both sides counts as equal,
        /// while the comparer handed to the WithComparer variant decides NaN for itself.
        /// </summary>
        internal static bool EqualsGroupSpecRequestStrict(GroupSpecRequest @this, GroupSpecRequest obj, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(FieldsOf(@this), FieldsOf(obj));
        internal static int HashLocalStackJobStatus(IEqualityComparer comp, LocalStackJobStatus @this, Unit unitVar) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FieldsOf(@this));
        internal static bool EqualsLocalStackJobStatusWithComparer(LocalStackJobStatus @this, LocalStackJobStatus obj, IEqualityComparer comp, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FieldsOf(@this), FieldsOf(obj));
        internal static bool EqualsLocalStackJobStatusStrict(LocalStackJobStatus @this, LocalStackJobStatus obj, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(FieldsOf(@this), FieldsOf(obj));
        /// <summary>
        /// Both SessionStackDto helpers run over every field in FieldsOf(SessionStackDto), from
        /// stackId to skyBatch.
        /// </summary>
        internal static int GetSessionStackHashCode(IEqualityComparer comp, SessionStackDto @this, Unit unitVar) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FieldsOf(@this));
        internal static bool AreSessionStackCoreFieldsEqual(SessionStackDto @this, SessionStackDto obj, IEqualityComparer comp, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FieldsOf(@this), FieldsOf(obj));
        internal static int ComputeArtifactItemHash(IEqualityComparer comp, ArtifactItem @this, Unit unitVar) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FieldsOf(@this));
        internal static bool AreArtifactItemFieldsEqualWithComparer(ArtifactItem @this, ArtifactItem obj, IEqualityComparer comp, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FieldsOf(@this), FieldsOf(obj));
        internal static bool AreArtifactItemFieldsEqual(ArtifactItem @this, ArtifactItem obj, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(FieldsOf(@this), FieldsOf(obj));
        /// <summary>
        /// fxt hashes, fxy compares with comp and fyd compares with ER equality, all over the
        /// ArtifactDetails array from artifactId to spareFlagD.
        /// </summary>
        internal static int fxt(IEqualityComparer comp, ArtifactDetails @this, Unit unitVar) => LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, FieldsOf(@this));
        internal static bool fxy(ArtifactDetails @this, ArtifactDetails obj, IEqualityComparer comp, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, FieldsOf(@this), FieldsOf(obj));
        internal static bool fyd(ArtifactDetails @this, ArtifactDetails obj, Unit unitVar) => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(FieldsOf(@this), FieldsOf(obj));
    }
}
