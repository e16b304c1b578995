/*
 * Compares performance settings requests and responses, structural map nodes and scan digests
 * field by field, returning the first nonzero result and comparing later fields only on a tie.
 * Every response comparison starts with the same six head fields and then sheddingWindowSeconds
 * before handing ties to a further stage. The comparer variant passes the caller's IComparer down
 * its chain, and the default variant uses LanguagePrimitives.GenericComparer and continues into
 * the ordinal stages. The two middle stages share CompareSettingsResponseMiddleFields and differ
 * only in which stage they call next. The map node and digest tails use plain CompareTo, and their
 * Ordinal forms forward to them unchanged.
 */
using System.Collections;
using Microsoft.FSharp.Core;

// The compare stages that ApiContracts.cs/.2/.14 call by name and whose bodies are missing: F# structural
// order over the record's fields in declaration order, each stage handing the rest on to the next one.
namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        // PerformanceSettingsResponse: readConcurrency..sheddingWindowSeconds, then CompareSettingsResponses /
        // ComparePerformanceSettingsOrdinal (cacheLocation..stackJobConcurrency).
        internal static int CompareSettingsResponseWithComparer(IComparer comp, PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
        {
            // An early return on the first differing head field means sheddingWindowSeconds and
            // the later stages only ever break ties.
            int c = CompareSettingsResponseHead(@this, obj);
            if (c != 0) return c;
            // This field goes through F# generic comparison with the supplied comparer rather than
            // CompareTo, so a custom IComparer from the caller decides its order.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.sheddingWindowSeconds, obj.sheddingWindowSeconds);
            return c != 0 ? c : CompareSettingsResponses(comp, @this, obj, null);
        }

        internal static int CompareSettingsResponseDefault(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
        {
            int c = CompareSettingsResponseHead(@this, obj);
            if (c != 0) return c;
            // Same order as the comparer variant, but it uses GenericComparer here and continues
            // into ComparePerformanceSettingsOrdinal instead of CompareSettingsResponses.
            c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.sheddingWindowSeconds, obj.sheddingWindowSeconds);
            return c != 0 ? c : ComparePerformanceSettingsOrdinal(@this, obj, null);
        }

        /// <summary>
        /// Fields are checked in this fixed order. For example, with readConcurrency 4 on both
        /// sides and computeConcurrency 2 against 3, the result is negative and the remaining four
        /// fields are never read.
        /// </summary>
        private static int CompareSettingsResponseHead(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj)
        {
            int c = @this.readConcurrency.CompareTo(obj.readConcurrency);
            if (c == 0) c = @this.computeConcurrency.CompareTo(obj.computeConcurrency);
            if (c == 0) c = @this.scanConcurrency.CompareTo(obj.scanConcurrency);
            if (c == 0) c = @this.inFlightMemoryBudgetBytes.CompareTo(obj.inFlightMemoryBudgetBytes);
            if (c == 0) c = @this.cacheByteCap.CompareTo(obj.cacheByteCap);
            if (c == 0) c = @this.cacheEvictHeadroomBytes.CompareTo(obj.cacheEvictHeadroomBytes);
            return c;
        }

        // stackComputeReserve..stackTileCacheBudgetBytes, then ComparePerformanceSettings(WithComparer) (the last five).
        private static int CompareSettingsResponseMiddleFields(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj)
        {
            int c = @this.stackComputeReserve.CompareTo(obj.stackComputeReserve);
            if (c == 0) c = @this.viewerComputeReserve.CompareTo(obj.viewerComputeReserve);
            if (c == 0) c = @this.alignmentEvalConcurrency.CompareTo(obj.alignmentEvalConcurrency);
            if (c == 0) c = @this.stackTileCacheBudgetBytes.CompareTo(obj.stackTileCacheBudgetBytes);
            return c;
        }

        /// <summary>
        /// Default chain: the four middle fields, then ComparePerformanceSettings for the rest.
        /// </summary>
        internal static int ComparePerformanceSettingsMiddle(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
        {
            int c = CompareSettingsResponseMiddleFields(@this, obj);
            return c != 0 ? c : ComparePerformanceSettings(@this, obj, null);
        }

        /// <summary>
        /// Same four middle fields as ComparePerformanceSettingsMiddle, but ties continue into the
        /// stage that takes the caller's comparer.
        /// </summary>
        internal static int gax(IComparer comp, PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
        {
            int c = CompareSettingsResponseMiddleFields(@this, obj);
            return c != 0 ? c : ComparePerformanceSettingsWithComparer(comp, @this, obj, null);
        }

        // PerformanceSettingsRequest after driveEvictTargetBytes: stackJobConcurrency..alignmentEvalConcurrency, then
        // CompareSettingsRequestTail (a negative alignmentEvalConcurrency order returns here, as that tail expects).
        internal static int gbh(PerformanceSettingsRequest @this, PerformanceSettingsRequest obj, Unit unitVar)
        {
            int c = @this.stackJobConcurrency.CompareTo(obj.stackJobConcurrency);
            if (c == 0) c = @this.stackComputeReserve.CompareTo(obj.stackComputeReserve);
            if (c == 0) c = @this.viewerComputeReserve.CompareTo(obj.viewerComputeReserve);
            if (c != 0) return c;
            // A zero or positive result for this field is not returned but passed as an argument
            // to CompareSettingsRequestTail. For example, 8 against 4 gives a positive c that the
            // tail receives, while 4 against 8 returns at once.
            c = @this.alignmentEvalConcurrency.CompareTo(obj.alignmentEvalConcurrency);
            return c < 0 ? c : CompareSettingsRequestTail(@this, obj, c, null);
        }

        // After driveMinFreeBytes: driveEvictTargetBytes..viewerComputeReserve, then CompareSettingsRequestTailDefault.
        internal static int gbl(PerformanceSettingsRequest @this, PerformanceSettingsRequest obj, Unit unitVar)
        {
            // The first field is read through the DriveEvictTargetBytes2 member on both sides.
            int c = @this.DriveEvictTargetBytes2.CompareTo(obj.DriveEvictTargetBytes2);
            if (c == 0) c = @this.stackJobConcurrency.CompareTo(obj.stackJobConcurrency);
            if (c == 0) c = @this.stackComputeReserve.CompareTo(obj.stackComputeReserve);
            if (c == 0) c = @this.viewerComputeReserve.CompareTo(obj.viewerComputeReserve);
            return c != 0 ? c : CompareSettingsRequestTailDefault(@this, obj, null);
        }

        // StructuralMapNodeDto after SourceFileCount, ScanDigestDto after CandidateCount (no field needs the comparer).
        internal static int CompareStructuralMapNodeTail(StructuralMapNodeDto @this, StructuralMapNodeDto obj, Unit unitVar)
        {
            int c = @this.SubtreeFileCount.CompareTo(obj.SubtreeFileCount);
            if (c == 0) c = @this.SourcePairCount.CompareTo(obj.SourcePairCount);
            if (c == 0) c = @this.SubtreePairCount.CompareTo(obj.SubtreePairCount);
            // When all three earlier counts tie, EstimatedBytes alone decides the result.
            return c != 0 ? c : @this.EstimatedBytes.CompareTo(obj.EstimatedBytes);
        }

        /// <summary>
        /// Forwards unchanged, so the ordinal and plain orders of a map node tail are the same.
        /// </summary>
        internal static int CompareStructuralMapNodeTailOrdinal(StructuralMapNodeDto @this, StructuralMapNodeDto objTemp, Unit unitVar) =>
            CompareStructuralMapNodeTail(@this, objTemp, unitVar);

        internal static int CompareScanDigestTail(ScanDigestDto @this, ScanDigestDto obj, Unit unitVar)
        {
            int c = @this.RetainedCount.CompareTo(obj.RetainedCount);
            if (c == 0) c = @this.SkippedCount.CompareTo(obj.SkippedCount);
            if (c == 0) c = @this.FailureCount.CompareTo(obj.FailureCount);
            // When the first three counts tie, WarningCount decides.
            return c != 0 ? c : @this.WarningCount.CompareTo(obj.WarningCount);
        }

        /// <summary>
        /// Forwards unchanged, so both digest tail orders agree.
        /// </summary>
        internal static int CompareScanDigestTailOrdinal(ScanDigestDto @this, ScanDigestDto objTemp, Unit unitVar) =>
            CompareScanDigestTail(@this, objTemp, unitVar);
    }
}
