using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    /// <summary>
    /// Last stage of the AddCloudSourceRequest ordering, reached only when every earlier field
    /// matched. CompareOrdinal compares UTF-16 code units, so culture never affects the result. A
    /// null string sorts before any non-null one, and two nulls are equal. unitVar is never read.
    /// </summary>
    internal static int CompareAddCloudSourceLastFive(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.SecretAccessKey, obj.SecretAccessKey);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.SessionToken, obj.SessionToken);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.SharedAccessSignature, obj.SharedAccessSignature);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.HeaderName, obj.HeaderName);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.AuthToken, obj.AuthToken);
    }

    /// <summary>
    /// Middle stage. n carries the RootPrefix result from the leading stage and is never negative
    /// here. A positive n ends the comparison; zero means the comparison continues with
    /// AccountName.
    /// </summary>
    internal static int CompareAddCloudSourceMiddleFive(AddCloudSourceRequest @this, AddCloudSourceRequest obj, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        int result = string.CompareOrdinal(@this.AccountName, obj.AccountName);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Endpoint, obj.Endpoint);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Uri, obj.Uri);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.AccessKeyId, obj.AccessKeyId);
        if (result != 0)
        {
            return result;
        }

        return CompareAddCloudSourceLastFive(@this, obj, null);
    }

    /// <summary>
    /// Entry point of the AddCloudSourceRequest ordering. Fields are compared in this order:
    /// UsePathStyle, StorageType, BucketOrContainer, Region and RootPrefix, then the middle and
    /// last stages. Moving a field changes the sort order for every caller.
    /// </summary>
    internal static int CompareAddCloudSourceLeading(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        // false sorts before true. The difference is always -1, 0 or 1.
        int result = (@this.UsePathStyle ? 1 : 0) - (obj.UsePathStyle ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.StorageType, obj.StorageType);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.BucketOrContainer, obj.BucketOrContainer);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Region, obj.Region);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.RootPrefix, obj.RootPrefix);
        // Only a negative result returns here. A positive one is passed on as n and returned by
        // the middle stage, so the outcome matches returning on any nonzero value.
        if (result < 0)
        {
            return result;
        }

        return CompareAddCloudSourceMiddleFive(@this, obj, result, null);
    }

    /// <summary>
    /// Same field order and null handling as CompareAddCloudSourceLastFive.
    /// </summary>
    internal static int CompareAddCloudSourceLastFiveOrdinal(AddCloudSourceRequest @this, AddCloudSourceRequest objTemp, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.SecretAccessKey, objTemp.SecretAccessKey);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.SessionToken, objTemp.SessionToken);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.SharedAccessSignature, objTemp.SharedAccessSignature);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.HeaderName, objTemp.HeaderName);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.AuthToken, objTemp.AuthToken);
    }

    /// <summary>
    /// Same contract for n as CompareAddCloudSourceMiddleFive: a positive n is returned unchanged,
    /// and zero continues.
    /// </summary>
    internal static int CompareAddCloudSourceMiddleFiveOrdinal(AddCloudSourceRequest @this, AddCloudSourceRequest objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        int result = string.CompareOrdinal(@this.AccountName, objTemp.AccountName);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Endpoint, objTemp.Endpoint);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Uri, objTemp.Uri);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.AccessKeyId, objTemp.AccessKeyId);
        if (result != 0)
        {
            return result;
        }

        return CompareAddCloudSourceLastFiveOrdinal(@this, objTemp, null);
    }

    /// <summary>
    /// Same field order as CompareAddCloudSourceLeading, with the same split of the RootPrefix
    /// result.
    /// </summary>
    internal static int CompareAddCloudSourceLeadingOrdinal(AddCloudSourceRequest @this, AddCloudSourceRequest objTemp, Unit unitVar)
    {
        int result = (@this.UsePathStyle ? 1 : 0) - (objTemp.UsePathStyle ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.StorageType, objTemp.StorageType);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.BucketOrContainer, objTemp.BucketOrContainer);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Region, objTemp.Region);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.RootPrefix, objTemp.RootPrefix);
        if (result < 0)
        {
            return result;
        }

        return CompareAddCloudSourceMiddleFiveOrdinal(@this, objTemp, result, null);
    }

    /// <summary>
    /// Each field is mixed in as hash = C + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)) in
    /// unchecked int arithmetic, so overflow wraps silently. Every step depends on the one before,
    /// so reordering lines changes every hash. A null string contributes 0, and a bool contributes
    /// 1 or 0. string.GetHashCode is randomized per process in .NET, so these hashes must not be
    /// stored or sent across processes.
    /// </summary>
    internal static int GetAddCloudSourceHashCode(AddCloudSourceRequest @this, Unit unitVar)
    {
        int hash = 0;
        // hash starts at 0, so the shifts add nothing on this first step.
        hash = -1640531527 + ((@this.AuthToken?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.HeaderName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.SharedAccessSignature?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.SessionToken?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.SecretAccessKey?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.AccessKeyId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Uri?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Endpoint?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.AccountName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.RootPrefix?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Region?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.BucketOrContainer?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.StorageType?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.UsePathStyle ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.UseManagedIdentity ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.RootLabel?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// string.Equals(string, string) is ordinal and case-sensitive, and null equals only null. The
    /// &amp;&amp; chain stops at the first mismatch.
    /// </summary>
    internal static bool EqualsAddCloudSourceTail(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        return string.Equals(@this.AccountName, obj.AccountName)
            && string.Equals(@this.Endpoint, obj.Endpoint)
            && string.Equals(@this.Uri, obj.Uri)
            && string.Equals(@this.AccessKeyId, obj.AccessKeyId)
            && string.Equals(@this.SecretAccessKey, obj.SecretAccessKey)
            && string.Equals(@this.SessionToken, obj.SessionToken)
            && string.Equals(@this.SharedAccessSignature, obj.SharedAccessSignature)
            && string.Equals(@this.HeaderName, obj.HeaderName)
            && string.Equals(@this.AuthToken, obj.AuthToken);
    }

    /// <summary>
    /// Same checks as EqualsAddCloudSourceTail, with RootPrefix checked first.
    /// </summary>
    internal static bool EqualsAddCloudSourceAllFields(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        return string.Equals(@this.RootPrefix, obj.RootPrefix)
            && string.Equals(@this.AccountName, obj.AccountName)
            && string.Equals(@this.Endpoint, obj.Endpoint)
            && string.Equals(@this.Uri, obj.Uri)
            && string.Equals(@this.AccessKeyId, obj.AccessKeyId)
            && string.Equals(@this.SecretAccessKey, obj.SecretAccessKey)
            && string.Equals(@this.SessionToken, obj.SessionToken)
            && string.Equals(@this.SharedAccessSignature, obj.SharedAccessSignature)
            && string.Equals(@this.HeaderName, obj.HeaderName)
            && string.Equals(@this.AuthToken, obj.AuthToken);
    }

    /// <summary>
    /// Order: SizeBytes, LastModifiedUtc, DetectedEntryType, Extension, then ETag. LastModifiedUtc
    /// is compared as text, so it sorts by time only when all values share one fixed-width format.
    /// </summary>
    internal static int CompareCloudPreviewItem(CloudPreviewItem @this, CloudPreviewItem obj, Unit unitVar)
    {
        long left = @this.SizeBytes;
        long right = obj.SizeBytes;
        // (a > b) - (a < b) yields -1, 0 or 1 without subtracting. left - right could overflow a
        // long, and casting the difference to int drops the high bits: 4294967296 - 0 would cast
        // to 0.
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.LastModifiedUtc, obj.LastModifiedUtc);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.DetectedEntryType, obj.DetectedEntryType);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Extension, obj.Extension);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.ETag, obj.ETag);
    }

    /// <summary>
    /// Same field order and sign rules as CompareCloudPreviewItem.
    /// </summary>
    internal static int CompareCloudPreviewItemOrdinal(CloudPreviewItem @this, CloudPreviewItem objTemp, Unit unitVar)
    {
        long left = @this.SizeBytes;
        long right = objTemp.SizeBytes;
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.LastModifiedUtc, objTemp.LastModifiedUtc);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.DetectedEntryType, objTemp.DetectedEntryType);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Extension, objTemp.Extension);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.ETag, objTemp.ETag);
    }

    internal static int GetCloudPreviewItemHashCode(CloudPreviewItem @this, Unit unitVar)
    {
        int hash = 0;
        hash = -1640531527 + ((@this.ETag?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Extension?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.DetectedEntryType?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.LastModifiedUtc?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        // A long cannot be added to the int hash directly, so it is folded first.
        long size = @this.SizeBytes;
        // The two 32-bit halves are XORed together. 4294967298 gives 2 ^ 1 = 3, the same value as
        // a size of 3.
        hash = -1640531527 + (((int)size ^ (int)(size >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.StoragePath?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Order: NodeId, Level, EstimatedInputCount, SourceFileCount, then
    /// CompareStructuralMapNodeTail.
    /// </summary>
    internal static int CompareStructuralMapNode(StructuralMapNodeDto @this, StructuralMapNodeDto obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.NodeId, obj.NodeId);
        if (result != 0)
        {
            return result;
        }

        // The int fields use the same sign-only comparison, since a plain subtraction can overflow
        // near int.MinValue.
        int leftLevel = @this.Level;
        int rightLevel = obj.Level;
        result = (leftLevel > rightLevel ? 1 : 0) - (leftLevel < rightLevel ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        long leftInputs = @this.EstimatedInputCount;
        long rightInputs = obj.EstimatedInputCount;
        result = (leftInputs > rightInputs ? 1 : 0) - (leftInputs < rightInputs ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        int leftFiles = @this.SourceFileCount;
        int rightFiles = obj.SourceFileCount;
        result = (leftFiles > rightFiles ? 1 : 0) - (leftFiles < rightFiles ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        return CompareStructuralMapNodeTail(@this, obj, null);
    }

    /// <summary>
    /// Same order as CompareStructuralMapNode, ending in the ordinal tail.
    /// </summary>
    internal static int CompareStructuralMapNodeOrdinal(StructuralMapNodeDto @this, StructuralMapNodeDto objTemp, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.NodeId, objTemp.NodeId);
        if (result != 0)
        {
            return result;
        }

        int leftLevel = @this.Level;
        int rightLevel = objTemp.Level;
        result = (leftLevel > rightLevel ? 1 : 0) - (leftLevel < rightLevel ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        long leftInputs = @this.EstimatedInputCount;
        long rightInputs = objTemp.EstimatedInputCount;
        result = (leftInputs > rightInputs ? 1 : 0) - (leftInputs < rightInputs ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        int leftFiles = @this.SourceFileCount;
        int rightFiles = objTemp.SourceFileCount;
        result = (leftFiles > rightFiles ? 1 : 0) - (leftFiles < rightFiles ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        return CompareStructuralMapNodeTailOrdinal(@this, objTemp, null);
    }

    /// <summary>
    /// Same mixing as the other hashes. Each long field is folded by XORing its halves, and NodeId
    /// is mixed in last.
    /// </summary>
    internal static int GetStructuralMapNodeHashCode(StructuralMapNodeDto @this, Unit unitVar)
    {
        int hash = 0;
        long bytes = @this.EstimatedBytes;
        hash = -1640531527 + (((int)bytes ^ (int)(bytes >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.SubtreePairCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.SourcePairCount + ((hash << 6) + (hash >> 2)));
        long subtreeFiles = @this.SubtreeFileCount;
        hash = -1640531527 + (((int)subtreeFiles ^ (int)(subtreeFiles >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.SourceFileCount + ((hash << 6) + (hash >> 2)));
        long inputs = @this.EstimatedInputCount;
        hash = -1640531527 + (((int)inputs ^ (int)(inputs >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.Level + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.NodeId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Order: Status, StatusDetail, ScannedCount, CandidateCount, then CompareScanDigestTail.
    /// </summary>
    internal static int CompareScanDigest(ScanDigestDto @this, ScanDigestDto obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.Status, obj.Status);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.StatusDetail, obj.StatusDetail);
        if (result != 0)
        {
            return result;
        }

        int left = @this.ScannedCount;
        int right = obj.ScannedCount;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // left and right are reused for CandidateCount.
        left = @this.CandidateCount;
        right = obj.CandidateCount;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        return CompareScanDigestTail(@this, obj, null);
    }

    /// <summary>
    /// Same order as CompareScanDigest, ending in the ordinal tail.
    /// </summary>
    internal static int CompareScanDigestOrdinal(ScanDigestDto @this, ScanDigestDto objTemp, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.Status, objTemp.Status);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.StatusDetail, objTemp.StatusDetail);
        if (result != 0)
        {
            return result;
        }

        int left = @this.ScannedCount;
        int right = objTemp.ScannedCount;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.CandidateCount;
        right = objTemp.CandidateCount;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        return CompareScanDigestTailOrdinal(@this, objTemp, null);
    }

    /// <summary>
    /// Counts are mixed in as raw ints, and the two strings last. A null string contributes 0.
    /// </summary>
    internal static int GetScanDigestHashCode(ScanDigestDto @this, Unit unitVar)
    {
        int hash = 0;
        hash = -1640531527 + (@this.WarningCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.FailureCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.SkippedCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.RetainedCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.CandidateCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.ScannedCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.StatusDetail?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Status?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// RootNodes goes through F# structural hashing with comp, so the array's contents contribute,
    /// not its reference.
    /// </summary>
    internal static int GetRootDashboardLiveRunHashCode(IEqualityComparer comp, RootDashboardLiveRunDto @this, Unit unitVar)
    {
        int hash = 0;
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<StructuralMapNodeDto[]>(comp, @this.RootNodes) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.RetainedFrameCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.CandidateFrameCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.ScannedFrameCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.RootNodeCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.PriorityEntryNodeId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.RunId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Order: SelectedThreadCount, DetectedCoreCount, AvailableThreadCounts, LiveDiagnosticMode,
    /// then AutoSaveEnabled.
    /// </summary>
    internal static int ComparePerformanceSettings(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
    {
        long left = @this.SelectedThreadCount;
        long right = obj.SelectedThreadCount;
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.DetectedCoreCount;
        right = obj.DetectedCoreCount;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // F# structural array comparison checks lengths first, then compares elements in order.
        // Here it uses the default GenericComparer.
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, @this.AvailableThreadCounts, obj.AvailableThreadCounts);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.LiveDiagnosticMode, obj.LiveDiagnosticMode);
        if (result != 0)
        {
            return result;
        }

        // false sorts before true, giving -1, 0 or 1.
        return (@this.AutoSaveEnabled ? 1 : 0) - (obj.AutoSaveEnabled ? 1 : 0);
    }

    /// <summary>
    /// Order: ProfileName, MemoryBudgetBytes, CacheSizeBytes, WorkerCount, then
    /// ComparePerformanceSettingsMiddle.
    /// </summary>
    internal static int ComparePerformanceSettingsOrdinal(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.ProfileName, obj.ProfileName);
        if (result != 0)
        {
            return result;
        }

        // The byte budgets are compared by sign only, so very large or negative values cannot
        // overflow the result.
        long left = @this.MemoryBudgetBytes;
        long right = obj.MemoryBudgetBytes;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.CacheSizeBytes;
        right = obj.CacheSizeBytes;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        int leftWorkers = @this.WorkerCount;
        int rightWorkers = obj.WorkerCount;
        result = (leftWorkers > rightWorkers ? 1 : 0) - (leftWorkers < rightWorkers ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        return ComparePerformanceSettingsMiddle(@this, obj, null);
    }

    /// <summary>
    /// Same order as ComparePerformanceSettings, but the caller's comparer is used for the
    /// AvailableThreadCounts elements.
    /// </summary>
    internal static int ComparePerformanceSettingsWithComparer(IComparer comp, PerformanceSettingsResponse @this, PerformanceSettingsResponse objTemp, Unit unitVar)
    {
        long left = @this.SelectedThreadCount;
        long right = objTemp.SelectedThreadCount;
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.DetectedCoreCount;
        right = objTemp.DetectedCoreCount;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // With comp, nested comparisons follow the caller's rules instead of GenericComparer.
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, @this.AvailableThreadCounts, objTemp.AvailableThreadCounts);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.LiveDiagnosticMode, objTemp.LiveDiagnosticMode);
        if (result != 0)
        {
            return result;
        }

        return (@this.AutoSaveEnabled ? 1 : 0) - (objTemp.AutoSaveEnabled ? 1 : 0);
    }
}
