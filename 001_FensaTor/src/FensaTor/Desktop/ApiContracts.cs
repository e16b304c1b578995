/*
 * Orders, compares and hashes several request and response records field by field. Each comparison
 * checks a fixed list of fields in order and returns the first non-zero result, so earlier fields
 * decide the order and later ones only break ties. Long chains are split across helpers that hand
 * off to one another, for example Leading to MiddleFive to LastFive for AddCloudSourceRequest.
 * Each hash function folds fields one at a time into a running int with the same shift-and-add
 * step. Each "Ordinal" comparer walks the same fields in the same order as its partner, except the
 * PerformanceSettings pair, which checks different fields.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    /// <summary>
    /// Final stage of the AddCloudSourceRequest ordering, reached from
    /// CompareAddCloudSourceMiddleFive once every earlier field has tied.
    /// </summary>
    internal static int CompareAddCloudSourceLastFive(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        // CompareOrdinal compares UTF-16 code units without culture rules; a null string sorts
        // before any non-null string, and two nulls are equal.
        int result = string.CompareOrdinal(@this.Bucket, obj.Bucket);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Region, obj.Region);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Endpoint, obj.Endpoint);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.AccessKeyId, obj.AccessKeyId);
        if (result != 0)
        {
            return result;
        }

        // The last field's result is returned as it stands, so 0 here means all five fields
        // matched.
        return string.CompareOrdinal(@this.SecretAccessKey, obj.SecretAccessKey);
    }

    /// <summary>
    /// The caller passes the SasUrl result in n, so this stage both finishes that field's decision
    /// and continues the chain.
    /// </summary>
    internal static int CompareAddCloudSourceMiddleFive(AddCloudSourceRequest @this, AddCloudSourceRequest obj, int n, Unit unitVar)
    {
        // CompareAddCloudSourceLeading has already returned any negative SasUrl result, so a
        // positive n is returned here and only a zero n goes on to the fields below.
        if (n > 0)
        {
            return n;
        }

        int result = string.CompareOrdinal(@this.AccountKey, obj.AccountKey);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.TenantId, obj.TenantId);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.ClientId, obj.ClientId);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.ClientSecret, obj.ClientSecret);
        if (result != 0)
        {
            return result;
        }

        // Hands off to the last stage only after all four fields here have tied.
        return CompareAddCloudSourceLastFive(@this, obj, null);
    }

    /// <summary>
    /// Entry point of the AddCloudSourceRequest ordering: SkipArchiveTier, Prefix, AccountUrl,
    /// Container and SasUrl, then the middle and last stages.
    /// </summary>
    internal static int CompareAddCloudSourceLeading(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        // Converting each flag to 0 or 1 and subtracting puts false before true; for this=false
        // and obj=true, 0 - 1 gives -1.
        int result = (@this.SkipArchiveTier ? 1 : 0) - (obj.SkipArchiveTier ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Prefix, obj.Prefix);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.AccountUrl, obj.AccountUrl);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Container, obj.Container);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.SasUrl, obj.SasUrl);
        // Only a negative result returns here. Zero or positive goes to the next stage, which
        // returns a positive value at once, so the overall effect matches a plain non-zero check.
        if (result < 0)
        {
            return result;
        }

        return CompareAddCloudSourceMiddleFive(@this, obj, result, null);
    }

    /// <summary>
    /// Same fields in the same order as CompareAddCloudSourceLastFive.
    /// </summary>
    internal static int CompareAddCloudSourceLastFiveOrdinal(AddCloudSourceRequest @this, AddCloudSourceRequest objTemp, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.Bucket, objTemp.Bucket);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Region, objTemp.Region);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Endpoint, objTemp.Endpoint);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.AccessKeyId, objTemp.AccessKeyId);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.SecretAccessKey, objTemp.SecretAccessKey);
    }

    /// <summary>
    /// Same handling as CompareAddCloudSourceMiddleFive: a positive n is returned at once, and on a
    /// tie it continues to the Ordinal last stage.
    /// </summary>
    internal static int CompareAddCloudSourceMiddleFiveOrdinal(AddCloudSourceRequest @this, AddCloudSourceRequest objTemp, int n, Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        int result = string.CompareOrdinal(@this.AccountKey, objTemp.AccountKey);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.TenantId, objTemp.TenantId);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.ClientId, objTemp.ClientId);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.ClientSecret, objTemp.ClientSecret);
        if (result != 0)
        {
            return result;
        }

        return CompareAddCloudSourceLastFiveOrdinal(@this, objTemp, null);
    }

    /// <summary>
    /// Same steps as CompareAddCloudSourceLeading, passing the SasUrl result on to the Ordinal
    /// middle stage.
    /// </summary>
    internal static int CompareAddCloudSourceLeadingOrdinal(AddCloudSourceRequest @this, AddCloudSourceRequest objTemp, Unit unitVar)
    {
        int result = (@this.SkipArchiveTier ? 1 : 0) - (objTemp.SkipArchiveTier ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Prefix, objTemp.Prefix);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.AccountUrl, objTemp.AccountUrl);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Container, objTemp.Container);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.SasUrl, objTemp.SasUrl);
        if (result < 0)
        {
            return result;
        }

        return CompareAddCloudSourceMiddleFiveOrdinal(@this, objTemp, result, null);
    }

    /// <summary>
    /// Folds sixteen fields, starting at SecretAccessKey and ending at Kind, into one int. Each
    /// step adds a fixed constant, the field's hash and a shifted copy of the running value.
    /// </summary>
    internal static int GetAddCloudSourceHashCode(AddCloudSourceRequest @this, Unit unitVar)
    {
        int hash = 0;
        // A null string adds 0. On this first step hash is 0, so both shift terms are 0 and the
        // result is the constant plus the field's hash. The arithmetic wraps on overflow instead
        // of throwing.
        hash = -1640531527 + ((@this.SecretAccessKey?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.AccessKeyId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Endpoint?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Region?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Bucket?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.ClientSecret?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.ClientId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.TenantId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.AccountKey?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.SasUrl?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Container?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.AccountUrl?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Prefix?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        // Boolean fields add 1 for true and 0 for false.
        hash = -1640531527 + ((@this.SkipArchiveTier ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Recursive ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Kind?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Equality on the nine credential and endpoint fields, from AccountKey to SecretAccessKey. The
    /// &amp;&amp; chain stops at the first mismatch.
    /// </summary>
    internal static bool EqualsAddCloudSourceTail(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        // Static string.Equals is ordinal and accepts nulls: two nulls are equal, and null never
        // equals a non-null string.
        return string.Equals(@this.AccountKey, obj.AccountKey)
            && string.Equals(@this.TenantId, obj.TenantId)
            && string.Equals(@this.ClientId, obj.ClientId)
            && string.Equals(@this.ClientSecret, obj.ClientSecret)
            && string.Equals(@this.Bucket, obj.Bucket)
            && string.Equals(@this.Region, obj.Region)
            && string.Equals(@this.Endpoint, obj.Endpoint)
            && string.Equals(@this.AccessKeyId, obj.AccessKeyId)
            && string.Equals(@this.SecretAccessKey, obj.SecretAccessKey);
    }

    /// <summary>
    /// Same chain as EqualsAddCloudSourceTail with SasUrl checked first.
    /// </summary>
    internal static bool EqualsAddCloudSourceAllFields(AddCloudSourceRequest @this, AddCloudSourceRequest obj, Unit unitVar)
    {
        return string.Equals(@this.SasUrl, obj.SasUrl)
            && string.Equals(@this.AccountKey, obj.AccountKey)
            && string.Equals(@this.TenantId, obj.TenantId)
            && string.Equals(@this.ClientId, obj.ClientId)
            && string.Equals(@this.ClientSecret, obj.ClientSecret)
            && string.Equals(@this.Bucket, obj.Bucket)
            && string.Equals(@this.Region, obj.Region)
            && string.Equals(@this.Endpoint, obj.Endpoint)
            && string.Equals(@this.AccessKeyId, obj.AccessKeyId)
            && string.Equals(@this.SecretAccessKey, obj.SecretAccessKey);
    }

    /// <summary>
    /// Orders preview items by Size, then LastModified, Tier, Subtype and Category.
    /// </summary>
    internal static int CompareCloudPreviewItem(CloudPreviewItem @this, CloudPreviewItem obj, Unit unitVar)
    {
        long left = @this.Size;
        long right = obj.Size;
        // This form yields only -1, 0 or 1 and cannot overflow the way subtracting two longs
        // could; Size 5 against 9 gives 0 - 1 = -1.
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // LastModified is compared as a string, so the order is by characters, not by any parsed
        // time.
        result = string.CompareOrdinal(@this.LastModified, obj.LastModified);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Tier, obj.Tier);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Subtype, obj.Subtype);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.Category, obj.Category);
    }

    /// <summary>
    /// Same field order and steps as CompareCloudPreviewItem.
    /// </summary>
    internal static int CompareCloudPreviewItemOrdinal(CloudPreviewItem @this, CloudPreviewItem objTemp, Unit unitVar)
    {
        long left = @this.Size;
        long right = objTemp.Size;
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.LastModified, objTemp.LastModified);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Tier, objTemp.Tier);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.Subtype, objTemp.Subtype);
        if (result != 0)
        {
            return result;
        }

        return string.CompareOrdinal(@this.Category, objTemp.Category);
    }

    /// <summary>
    /// Also folds in Name, which the two shown comparers for this type do not read.
    /// </summary>
    internal static int GetCloudPreviewItemHashCode(CloudPreviewItem @this, Unit unitVar)
    {
        int hash = 0;
        hash = -1640531527 + ((@this.Category?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Subtype?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Tier?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.LastModified?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        long size = @this.Size;
        // Splits the 64-bit size into low and high halves and XORs them; a size of 0x1_0000_0002
        // gives 2 ^ 1 = 3.
        hash = -1640531527 + (((int)size ^ (int)(size >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.Name?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Orders map nodes by NodeId, Level, EstimatedInputCount and SourceFileCount, then passes full
    /// ties to CompareStructuralMapNodeTail.
    /// </summary>
    internal static int CompareStructuralMapNode(StructuralMapNodeDto @this, StructuralMapNodeDto obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.NodeId, obj.NodeId);
        if (result != 0)
        {
            return result;
        }

        int leftLevel = @this.Level;
        int rightLevel = obj.Level;
        // Same -1/0/1 pattern as for longs, used here for int fields as well.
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
    /// Same leading fields as CompareStructuralMapNode, passing ties to the Ordinal tail helper.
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
    /// Folds eight node fields, from EstimatedBytes to NodeId. Int fields are added directly and
    /// long fields through the high-low XOR.
    /// </summary>
    internal static int GetStructuralMapNodeHashCode(StructuralMapNodeDto @this, Unit unitVar)
    {
        int hash = 0;
        long bytes = @this.EstimatedBytes;
        // EstimatedBytes goes through the same 64-to-32-bit XOR as Size in
        // GetCloudPreviewItemHashCode.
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
    /// Orders scan digests by Status and StatusDetail as ordinal strings, then by ScannedCount and
    /// CandidateCount, before CompareScanDigestTail.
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

        // Reuses left and right for the second count so that each field is read only once.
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
    /// Same leading fields as CompareScanDigest; ties go to the Ordinal tail helper.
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
    /// Folds six counters and then the two status strings; a null status adds 0.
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
    /// Takes the caller's IEqualityComparer so that the RootNodes array is hashed by its elements,
    /// not by reference.
    /// </summary>
    internal static int GetRootDashboardLiveRunHashCode(IEqualityComparer comp, RootDashboardLiveRunDto @this, Unit unitVar)
    {
        int hash = 0;
        // The F# generic hash walks the StructuralMapNodeDto array with comp, so two arrays with
        // equal nodes give the same value.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<StructuralMapNodeDto[]>(comp, @this.RootNodes) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.RetainedFrameCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.CandidateFrameCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.ScannedFrameCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.RootNodeCount + ((hash << 6) + (hash >> 2)));
        // Null identifiers add 0, the same as the other string fields.
        hash = -1640531527 + ((@this.PriorityEntryNodeId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((@this.RunId?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Orders settings by the two stack memory budgets, then OverriddenByEnv,
    /// TelemetryConnectionString and finally TelemetryEnabled.
    /// </summary>
    internal static int ComparePerformanceSettings(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
    {
        long left = @this.StackMemoryBudgetBytes;
        long right = obj.StackMemoryBudgetBytes;
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.ResolvedStackMemoryBudgetBytes;
        right = obj.ResolvedStackMemoryBudgetBytes;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // Compares the string arrays structurally through F#'s generic comparer, not by array
        // reference.
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, @this.OverriddenByEnv, obj.OverriddenByEnv);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.TelemetryConnectionString, obj.TelemetryConnectionString);
        if (result != 0)
        {
            return result;
        }

        // The flag is the final tie-breaker, so false sorts before true when all else is equal.
        return (@this.TelemetryEnabled ? 1 : 0) - (obj.TelemetryEnabled ? 1 : 0);
    }

    /// <summary>
    /// Unlike its partner, this orders by CacheLocation, the two drive byte thresholds and
    /// StackJobConcurrency, then defers to ComparePerformanceSettingsMiddle.
    /// </summary>
    internal static int ComparePerformanceSettingsOrdinal(PerformanceSettingsResponse @this, PerformanceSettingsResponse obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.CacheLocation, obj.CacheLocation);
        if (result != 0)
        {
            return result;
        }

        // Both drive thresholds are longs, so they use the overflow-free -1/0/1 form.
        long left = @this.DriveMinFreeBytes;
        long right = obj.DriveMinFreeBytes;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.DriveEvictTargetBytes;
        right = obj.DriveEvictTargetBytes;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // leftWorkers and rightWorkers are ints, separate from the long left and right above.
        int leftWorkers = @this.StackJobConcurrency;
        int rightWorkers = obj.StackJobConcurrency;
        result = (leftWorkers > rightWorkers ? 1 : 0) - (leftWorkers < rightWorkers ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // Reached only when all four leading fields tie.
        return ComparePerformanceSettingsMiddle(@this, obj, null);
    }

    /// <summary>
    /// Same field order as ComparePerformanceSettings, but the caller's IComparer is used for
    /// OverriddenByEnv.
    /// </summary>
    internal static int ComparePerformanceSettingsWithComparer(IComparer comp, PerformanceSettingsResponse @this, PerformanceSettingsResponse objTemp, Unit unitVar)
    {
        long left = @this.StackMemoryBudgetBytes;
        long right = objTemp.StackMemoryBudgetBytes;
        int result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        left = @this.ResolvedStackMemoryBudgetBytes;
        right = objTemp.ResolvedStackMemoryBudgetBytes;
        result = (left > right ? 1 : 0) - (left < right ? 1 : 0);
        if (result != 0)
        {
            return result;
        }

        // Only this array comparison uses comp; the other fields still use fixed numeric or
        // ordinal comparison.
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, @this.OverriddenByEnv, objTemp.OverriddenByEnv);
        if (result != 0)
        {
            return result;
        }

        result = string.CompareOrdinal(@this.TelemetryConnectionString, objTemp.TelemetryConnectionString);
        if (result != 0)
        {
            return result;
        }

        // Returns 1, 0 or -1, with false sorting before true.
        return (@this.TelemetryEnabled ? 1 : 0) - (objTemp.TelemetryEnabled ? 1 : 0);
    }
}
