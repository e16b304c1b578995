/*
 * Orders, hashes and compares for equality the settings request and response records, the cache
 * migration status and the local stack request of ApiContracts; each method takes the record as
 * @this plus a trailing Unit argument it never reads. Comparisons walk fields in a fixed order and
 * return at the first nonzero result, using ordinal string order and a -1/0/1 sign for numbers,
 * and several hand the remaining fields to gax, gbh or gbl. Equality is split into a head method
 * that checks its share of fields and calls a Tail method only once all of them match, so each
 * Tail starts where its head stopped. Hash codes fold fields into one int, starting from zero,
 * with the same shift-and-add step. The Default equality variants treat two NaN doubles as equal,
 * while the other equality methods use plain == and so never match a NaN.
 */
namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    /// <summary>
    /// Orders two responses by cacheLocation, then driveMinFreeBytes, driveEvictTargetBytes and
    /// stackJobConcurrency, returning at the first difference. Only when all four match is the
    /// result of gax, given the same comp, returned as is. The comparer is not used for these four
    /// fields.
    /// </summary>
    internal static int CompareSettingsResponses(System.Collections.IComparer comp, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
        // string.CompareOrdinal sorts null before any non-null string and treats two nulls as
        // equal. Its result may be any negative or positive int rather than only -1 or 1, so
        // callers of this method should test only its sign.
        int textOrder = string.CompareOrdinal(@this.cacheLocation, objTemp.cacheLocation);
        if (textOrder < 0)
        {
            return textOrder;
        }
        if (textOrder > 0)
        {
            return textOrder;
        }
        int order = 0;
        long left = @this.driveMinFreeBytes;
        long right = objTemp.driveMinFreeBytes;
        // The sign comes from subtracting two 0/1 flags instead of computing left - right, which
        // for longs such as long.MaxValue and -1 would overflow; left 5 and right 9 give 0 - 1 =
        // -1, and equal values give 0.
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // left and right are reused for the second long field. Because the method returned above
        // on any nonzero order, reaching here means both driveMinFreeBytes values were equal.
        left = @this.driveEvictTargetBytes;
        right = objTemp.driveEvictTargetBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        int intOrder = 0;
        int leftInt = @this.stackJobConcurrency;
        int rightInt = objTemp.stackJobConcurrency;
        // The same flag subtraction is used on ints; for example, stackJobConcurrency 4 against 2
        // gives 1 - 0 = 1.
        intOrder = ((leftInt > rightInt) ? 1 : 0) - ((leftInt < rightInt) ? 1 : 0);
        if (intOrder < 0)
        {
            return intOrder;
        }
        if (intOrder > 0)
        {
            return intOrder;
        }
        // Reached only when cacheLocation, both drive byte counts and stackJobConcurrency are all
        // equal.
        return gax(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Folds fields into hash with hash = -1640531527 + (value + (hash &lt;&lt; 6) + (hash &gt;&gt;
    /// 2)), starting at telemetryEnabled and ending at readConcurrency. The steps are not
    /// interchangeable, so reordering them changes every result. Null strings count as 0, longs are
    /// folded to an int first, and the string array and the double go through F#'s generic hash
    /// with comp.
    /// </summary>
    internal static int GetSettingsResponseHashCode(System.Collections.IEqualityComparer comp, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse @this, Microsoft.FSharp.Core.Unit unitVar)
    {
        int hash = 0;
        // With hash at 0, telemetryEnabled true gives -1640531527 + 1 = -1640531526 and false
        // gives -1640531527. In C#'s default unchecked context the later sums wrap around instead
        // of throwing.
        hash = -1640531527 + ((@this.telemetryEnabled ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        string? text = @this.telemetryConnectionString;
        int textHash;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            // A null string adds 0 to the fold. Non-null strings use string.GetHashCode, which on
            // modern .NET is randomized per process, so these hashes hold only within one run and
            // should not be stored.
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        // overriddenByEnv is hashed through F#'s generic hashing with comp, which walks array
        // contents rather than using the array reference.
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, @this.overriddenByEnv) + ((hash << 6) + (hash >> 2)));
        long wide = @this.resolvedStackMemoryBudgetBytes;
        // The long is reduced to an int by XOR-ing its low and high 32 bits; 4294967301 (2^32 + 5)
        // gives 5 ^ 1 = 4.
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.stackMemoryBudgetBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.stackTileCacheBudgetBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.alignmentEvalConcurrency + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.viewerComputeReserve + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.stackComputeReserve + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.stackJobConcurrency + ((hash << 6) + (hash >> 2)));
        wide = @this.driveEvictTargetBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.driveMinFreeBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        text = @this.cacheLocation;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        // The double sheddingWindowSeconds is hashed through F#'s generic hash with comp, not by
        // bit folding like the longs.
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.sheddingWindowSeconds) + ((hash << 6) + (hash >> 2)));
        wide = @this.cacheEvictHeadroomBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.cacheByteCap;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.inFlightMemoryBudgetBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.scanConcurrency + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.computeConcurrency + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.readConcurrency + ((hash << 6) + (hash >> 2)));
        // Equal field values always run through the same steps in the same order, so they yield
        // the same hash within one process.
        return hash;
    }

    /// <summary>
    /// Second half of EqualsSettingsResponseWithComparer, called only after scanConcurrency through
    /// stackJobConcurrency have matched. It checks stackComputeReserve onward to telemetryEnabled
    /// and returns false at the first mismatch.
    /// </summary>
    internal static bool EqualsSettingsResponseTail(FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.stackComputeReserve == obj.stackComputeReserve)
        {
            if (@this.viewerComputeReserve == obj.viewerComputeReserve)
            {
                if (@this.alignmentEvalConcurrency == obj.alignmentEvalConcurrency)
                {
                    if (@this.stackTileCacheBudgetBytes == obj.stackTileCacheBudgetBytes)
                    {
                        if (@this.stackMemoryBudgetBytes == obj.stackMemoryBudgetBytes)
                        {
                            if (@this.resolvedStackMemoryBudgetBytes == obj.resolvedStackMemoryBudgetBytes)
                            {
                                // overriddenByEnv is compared with F#'s generic equality through
                                // comp, so two different arrays with the same strings count as
                                // equal.
                                if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, @this.overriddenByEnv, obj.overriddenByEnv))
                                {
                                    // The static string.Equals is ordinal and accepts nulls: two
                                    // nulls are equal, while null and an empty string are not.
                                    if (string.Equals(@this.telemetryConnectionString, obj.telemetryConnectionString))
                                    {
                                        return @this.telemetryEnabled == obj.telemetryEnabled;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Checks scanConcurrency through stackJobConcurrency in order and passes comp on to
    /// EqualsSettingsResponseTail for the rest. sheddingWindowSeconds uses ==, so a NaN on either
    /// side makes the two responses unequal here.
    /// </summary>
    internal static bool EqualsSettingsResponseWithComparer(FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.scanConcurrency == obj.scanConcurrency)
        {
            if (@this.inFlightMemoryBudgetBytes == obj.inFlightMemoryBudgetBytes)
            {
                if (@this.cacheByteCap == obj.cacheByteCap)
                {
                    if (@this.cacheEvictHeadroomBytes == obj.cacheEvictHeadroomBytes)
                    {
                        // Here NaN against NaN is false, unlike EqualsSettingsResponseDefault,
                        // which treats two NaNs as equal.
                        if (@this.sheddingWindowSeconds == obj.sheddingWindowSeconds)
                        {
                            if (string.Equals(@this.cacheLocation, obj.cacheLocation))
                            {
                                if (@this.driveMinFreeBytes == obj.driveMinFreeBytes)
                                {
                                    if (@this.driveEvictTargetBytes == obj.driveEvictTargetBytes)
                                    {
                                        if (@this.stackJobConcurrency == obj.stackJobConcurrency)
                                        {
                                            return EqualsSettingsResponseTail(@this, obj, comp, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Tail of EqualsSettingsResponseDefault. It begins at stackJobConcurrency because that head
    /// stops after driveEvictTargetBytes, one field earlier than the head that calls
    /// EqualsSettingsResponseTail.
    /// </summary>
    internal static bool EqualsSettingsResponseTailDefault(FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.stackJobConcurrency == obj.stackJobConcurrency)
        {
            if (@this.stackComputeReserve == obj.stackComputeReserve)
            {
                if (@this.viewerComputeReserve == obj.viewerComputeReserve)
                {
                    if (@this.alignmentEvalConcurrency == obj.alignmentEvalConcurrency)
                    {
                        if (@this.stackTileCacheBudgetBytes == obj.stackTileCacheBudgetBytes)
                        {
                            if (@this.stackMemoryBudgetBytes == obj.stackMemoryBudgetBytes)
                            {
                                if (@this.resolvedStackMemoryBudgetBytes == obj.resolvedStackMemoryBudgetBytes)
                                {
                                    // Without a comparer argument, overriddenByEnv is compared
                                    // with F#'s generic equality on array contents.
                                    if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(@this.overriddenByEnv, obj.overriddenByEnv))
                                    {
                                        if (string.Equals(@this.telemetryConnectionString, obj.telemetryConnectionString))
                                        {
                                            return @this.telemetryEnabled == obj.telemetryEnabled;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Equality without a comparer that checks scanConcurrency through driveEvictTargetBytes and
    /// then defers to EqualsSettingsResponseTailDefault. Its double check counts two NaNs as a
    /// match.
    /// </summary>
    internal static bool EqualsSettingsResponseDefault(FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.scanConcurrency == obj.scanConcurrency)
        {
            if (@this.inFlightMemoryBudgetBytes == obj.inFlightMemoryBudgetBytes)
            {
                if (@this.cacheByteCap == obj.cacheByteCap)
                {
                    if (@this.cacheEvictHeadroomBytes == obj.cacheEvictHeadroomBytes)
                    {
                        // Worked cases: NaN and NaN fail left == right, pass left != left, and
                        // give same = !(false) = true. NaN and 1.0 give !(true) = false, and 1.0
                        // and NaN fail both tests, giving false.
                        double left = @this.sheddingWindowSeconds;
                        double right = obj.sheddingWindowSeconds;
                        bool same;
                        if (left == right)
                        {
                            same = true;
                        }
                        else if (left != left)
                        {
                            same = !(right == right);
                        }
                        else
                        {
                            same = false;
                        }
                        if (same)
                        {
                            if (string.Equals(@this.cacheLocation, obj.cacheLocation))
                            {
                                if (@this.driveMinFreeBytes == obj.driveMinFreeBytes)
                                {
                                    if (@this.driveEvictTargetBytes == obj.driveEvictTargetBytes)
                                    {
                                        return EqualsSettingsResponseTailDefault(@this, obj, null);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Continues a comparison whose earlier fields the caller already folded into previousOrder.
    /// Only a positive previousOrder is returned at once. Zero or a negative value falls through to
    /// stackTileCacheBudgetBytes, stackMemoryBudgetBytes, telemetryConnectionString and
    /// telemetryEnabled.
    /// </summary>
    internal static int CompareSettingsRequestTail(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest obj, int previousOrder, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (previousOrder > 0)
        {
            return previousOrder;
        }
        long left = @this.stackTileCacheBudgetBytes;
        long right = obj.stackTileCacheBudgetBytes;
        int order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        left = @this.stackMemoryBudgetBytes;
        right = obj.stackMemoryBudgetBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // Ordinal comparison, with a null telemetryConnectionString sorting before any non-null
        // one.
        order = string.CompareOrdinal(@this.telemetryConnectionString, obj.telemetryConnectionString);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // Booleans are ordered false before true: true against false gives 1 - 0 = 1, false
        // against true gives -1.
        return (@this.telemetryEnabled ? 1 : 0) - (obj.telemetryEnabled ? 1 : 0);
    }

    /// <summary>
    /// Orders two requests by SheddingWindowSeconds2, CacheLocation2, DriveMinFreeBytes2 and
    /// DriveEvictTargetBytes2, returning at the first difference. If all match, the result of gbh
    /// is returned. The F# GenericComparer is fetched up front for the NaN case only.
    /// </summary>
    internal static int CompareSettingsRequests(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        System.Collections.IComparer comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        double leftReal = @this.SheddingWindowSeconds2;
        double rightReal = obj.SheddingWindowSeconds2;
        int order;
        // The doubles are tested with <, > and == before any generic call, so ordinary numbers
        // never reach the comparer.
        if (leftReal < rightReal)
        {
            order = -1;
        }
        else if (leftReal > rightReal)
        {
            order = 1;
        }
        else if (leftReal == rightReal)
        {
            order = 0;
        }
        else
        {
            // Reached only when at least one value is NaN, because <, > and == are all false then;
            // F# generic comparison decides the order.
            order = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftReal, rightReal);
        }
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // CacheLocation2 is ordered ordinally, with null before any non-null string.
        order = string.CompareOrdinal(@this.CacheLocation2, obj.CacheLocation2);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        long left = @this.DriveMinFreeBytes2;
        long right = obj.DriveMinFreeBytes2;
        // The same overflow-free sign as in the response comparison, applied to
        // DriveMinFreeBytes2.
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        left = @this.DriveEvictTargetBytes2;
        right = obj.DriveEvictTargetBytes2;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // Reached only after all four leading members compare equal.
        return gbh(@this, obj, null);
    }

    /// <summary>
    /// Orders requests by alignmentEvalConcurrency, then the same four fields that close
    /// CompareSettingsRequestTail. There is no previousOrder input, so every call compares from the
    /// first field.
    /// </summary>
    internal static int CompareSettingsRequestTailDefault(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
        int leftInt = @this.alignmentEvalConcurrency;
        int rightInt = objTemp.alignmentEvalConcurrency;
        int order = ((leftInt > rightInt) ? 1 : 0) - ((leftInt < rightInt) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        long left = @this.stackTileCacheBudgetBytes;
        long right = objTemp.stackTileCacheBudgetBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        left = @this.stackMemoryBudgetBytes;
        right = objTemp.stackMemoryBudgetBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.telemetryConnectionString, objTemp.telemetryConnectionString);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // As in the other tails, false sorts before true and equal flags give 0.
        return (@this.telemetryEnabled ? 1 : 0) - (objTemp.telemetryEnabled ? 1 : 0);
    }

    /// <summary>
    /// Like CompareSettingsRequests, but a NaN case goes to the caller's comp instead of
    /// GenericComparer. It hands off to gbl right after DriveMinFreeBytes2, without ordering
    /// DriveEvictTargetBytes2 itself.
    /// </summary>
    internal static int CompareSettingsRequestsWithComparer(System.Collections.IComparer comp, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
        double leftReal = @this.SheddingWindowSeconds2;
        double rightReal = objTemp.SheddingWindowSeconds2;
        int order;
        if (leftReal < rightReal)
        {
            order = -1;
        }
        else if (leftReal > rightReal)
        {
            order = 1;
        }
        else if (leftReal == rightReal)
        {
            order = 0;
        }
        else
        {
            // Only a NaN on either side reaches this call, so comp influences the order only then.
            order = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, leftReal, rightReal);
        }
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.CacheLocation2, objTemp.CacheLocation2);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        long left = @this.DriveMinFreeBytes2;
        long right = objTemp.DriveMinFreeBytes2;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // Reached once SheddingWindowSeconds2, CacheLocation2 and DriveMinFreeBytes2 all compare
        // equal.
        return gbl(@this, objTemp, null);
    }

    /// <summary>
    /// Uses the same fold as GetSettingsResponseHashCode, starting at telemetryEnabled and ending
    /// at ReadConcurrency2. comp is used only for SheddingWindowSeconds2, and null strings
    /// contribute 0.
    /// </summary>
    internal static int GetSettingsRequestHashCode(System.Collections.IEqualityComparer comp, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, Microsoft.FSharp.Core.Unit unitVar)
    {
        int hash = 0;
        hash = -1640531527 + ((@this.telemetryEnabled ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        string? text = @this.telemetryConnectionString;
        int textHash;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        long wide = @this.stackMemoryBudgetBytes;
        // stackMemoryBudgetBytes is folded to an int by low-high XOR before mixing, as in the
        // response hash.
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.stackTileCacheBudgetBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.alignmentEvalConcurrency + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.viewerComputeReserve + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.stackComputeReserve + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.stackJobConcurrency + ((hash << 6) + (hash >> 2)));
        wide = @this.DriveEvictTargetBytes2;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.DriveMinFreeBytes2;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        text = @this.CacheLocation2;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        // The double goes through F#'s generic hash with comp; every other member here is mixed
        // directly or by bit folding.
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.SheddingWindowSeconds2) + ((hash << 6) + (hash >> 2)));
        wide = @this.CacheEvictHeadroomBytes2;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.CacheByteCap2;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.InFlightMemoryBudgetBytes2;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.ScanConcurrency2 + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (@this.ComputeConcurrency2 + ((hash << 6) + (hash >> 2)));
        // ReadConcurrency2 is mixed last, so the result depends most directly on it.
        hash = -1640531527 + (@this.ReadConcurrency2 + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Tail of EqualsSettingsRequest. It starts at DriveEvictTargetBytes2 because the head has
    /// already matched ReadConcurrency2 through DriveMinFreeBytes2, and it ends with
    /// telemetryEnabled.
    /// </summary>
    internal static bool EqualsSettingsRequestTail(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.DriveEvictTargetBytes2 == obj.DriveEvictTargetBytes2)
        {
            if (@this.stackJobConcurrency == obj.stackJobConcurrency)
            {
                if (@this.stackComputeReserve == obj.stackComputeReserve)
                {
                    if (@this.viewerComputeReserve == obj.viewerComputeReserve)
                    {
                        if (@this.alignmentEvalConcurrency == obj.alignmentEvalConcurrency)
                        {
                            if (@this.stackTileCacheBudgetBytes == obj.stackTileCacheBudgetBytes)
                            {
                                if (@this.stackMemoryBudgetBytes == obj.stackMemoryBudgetBytes)
                                {
                                    if (string.Equals(@this.telemetryConnectionString, obj.telemetryConnectionString))
                                    {
                                        return @this.telemetryEnabled == obj.telemetryEnabled;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Checks ReadConcurrency2 through DriveMinFreeBytes2 and then calls EqualsSettingsRequestTail.
    /// It takes no comparer, and it compares SheddingWindowSeconds2 with plain ==, so two NaN
    /// values make the requests unequal.
    /// </summary>
    internal static bool EqualsSettingsRequest(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.ReadConcurrency2 == obj.ReadConcurrency2)
        {
            if (@this.ComputeConcurrency2 == obj.ComputeConcurrency2)
            {
                if (@this.ScanConcurrency2 == obj.ScanConcurrency2)
                {
                    if (@this.InFlightMemoryBudgetBytes2 == obj.InFlightMemoryBudgetBytes2)
                    {
                        if (@this.CacheByteCap2 == obj.CacheByteCap2)
                        {
                            if (@this.CacheEvictHeadroomBytes2 == obj.CacheEvictHeadroomBytes2)
                            {
                                // NaN == NaN is false in C#, so a request whose
                                // SheddingWindowSeconds2 is NaN is not equal even to itself here.
                                if (@this.SheddingWindowSeconds2 == obj.SheddingWindowSeconds2)
                                {
                                    if (string.Equals(@this.CacheLocation2, obj.CacheLocation2))
                                    {
                                        if (@this.DriveMinFreeBytes2 == obj.DriveMinFreeBytes2)
                                        {
                                            return EqualsSettingsRequestTail(@this, obj, null);
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Tail of EqualsSettingsRequestDefault. It rechecks from DriveMinFreeBytes2 because that head
    /// stops after CacheLocation2, one field earlier than EqualsSettingsRequest.
    /// </summary>
    internal static bool EqualsSettingsRequestTailDefault(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.DriveMinFreeBytes2 == obj.DriveMinFreeBytes2)
        {
            if (@this.DriveEvictTargetBytes2 == obj.DriveEvictTargetBytes2)
            {
                if (@this.stackJobConcurrency == obj.stackJobConcurrency)
                {
                    if (@this.stackComputeReserve == obj.stackComputeReserve)
                    {
                        if (@this.viewerComputeReserve == obj.viewerComputeReserve)
                        {
                            if (@this.alignmentEvalConcurrency == obj.alignmentEvalConcurrency)
                            {
                                if (@this.stackTileCacheBudgetBytes == obj.stackTileCacheBudgetBytes)
                                {
                                    if (@this.stackMemoryBudgetBytes == obj.stackMemoryBudgetBytes)
                                    {
                                        if (string.Equals(@this.telemetryConnectionString, obj.telemetryConnectionString))
                                        {
                                            return @this.telemetryEnabled == obj.telemetryEnabled;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Default equality for requests: the same leading members as EqualsSettingsRequest up to
    /// CacheLocation2, but with a NaN-aware double test, after which
    /// EqualsSettingsRequestTailDefault finishes.
    /// </summary>
    internal static bool EqualsSettingsRequestDefault(FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest @this, FensaTor.Desktop.ApiContracts.PerformanceSettingsRequest obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (@this.ReadConcurrency2 == obj.ReadConcurrency2)
        {
            if (@this.ComputeConcurrency2 == obj.ComputeConcurrency2)
            {
                if (@this.ScanConcurrency2 == obj.ScanConcurrency2)
                {
                    if (@this.InFlightMemoryBudgetBytes2 == obj.InFlightMemoryBudgetBytes2)
                    {
                        if (@this.CacheByteCap2 == obj.CacheByteCap2)
                        {
                            if (@this.CacheEvictHeadroomBytes2 == obj.CacheEvictHeadroomBytes2)
                            {
                                // As in the response version, two NaNs count as equal, while NaN
                                // against any number, and two different numbers, count as unequal.
                                double left = @this.SheddingWindowSeconds2;
                                double right = obj.SheddingWindowSeconds2;
                                bool same;
                                if (left == right)
                                {
                                    same = true;
                                }
                                else if (left != left)
                                {
                                    same = !(right == right);
                                }
                                else
                                {
                                    same = false;
                                }
                                if (same)
                                {
                                    if (string.Equals(@this.CacheLocation2, obj.CacheLocation2))
                                    {
                                        return EqualsSettingsRequestTailDefault(@this, obj, null);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Continues a cache migration comparison from previousOrder. A positive value is returned at
    /// once; otherwise the method orders newLocation, copiedBytes, totalBytes and error in turn.
    /// </summary>
    internal static int CompareCacheMigrationStatuses(FensaTor.Desktop.ApiContracts.CacheMigrationStatus @this, FensaTor.Desktop.ApiContracts.CacheMigrationStatus obj, int previousOrder, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (previousOrder > 0)
        {
            return previousOrder;
        }
        int order = string.CompareOrdinal(@this.newLocation, obj.newLocation);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // copiedBytes uses the overflow-free sign; 10 against 3 gives 1 - 0 = 1.
        long left = @this.copiedBytes;
        long right = obj.copiedBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        left = @this.totalBytes;
        right = obj.totalBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // The ordinal result for error is returned directly, so when error is the deciding field
        // its magnitude is not limited to -1, 0 or 1.
        return string.CompareOrdinal(@this.error, obj.error);
    }

    /// <summary>
    /// Orders statuses by mode first, then newLocation, copiedBytes, totalBytes and error,
    /// returning at the first nonzero result.
    /// </summary>
    internal static int CompareCacheMigrationStatusesDefault(FensaTor.Desktop.ApiContracts.CacheMigrationStatus @this, FensaTor.Desktop.ApiContracts.CacheMigrationStatus objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
        int order = string.CompareOrdinal(@this.mode, objTemp.mode);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.newLocation, objTemp.newLocation);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        long left = @this.copiedBytes;
        long right = objTemp.copiedBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        left = @this.totalBytes;
        right = objTemp.totalBytes;
        order = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        return string.CompareOrdinal(@this.error, objTemp.error);
    }

    /// <summary>
    /// Folds error, totalBytes, copiedBytes, newLocation, mode and state into one hash in that
    /// order. Null strings contribute 0, and no comparer is involved.
    /// </summary>
    internal static int GetCacheMigrationStatusHashCode(FensaTor.Desktop.ApiContracts.CacheMigrationStatus @this, Microsoft.FSharp.Core.Unit unitVar)
    {
        int hash = 0;
        string? text = @this.error;
        int textHash;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        long wide = @this.totalBytes;
        // totalBytes is reduced to an int by XOR-ing its high and low halves before mixing.
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        wide = @this.copiedBytes;
        hash = -1640531527 + (((int)wide ^ (int)(wide >> 32)) + ((hash << 6) + (hash >> 2)));
        text = @this.newLocation;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.mode;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.state;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        // state is mixed last, so two statuses that differ only in state still get different
        // inputs to the final step.
        return hash;
    }

    /// <summary>
    /// Orders local stack requests ordinally by gus, gut, guu, guv and then guw, returning the
    /// first nonzero result. Null strings sort first.
    /// </summary>
    internal static int CompareLocalStackRequests(FensaTor.Desktop.ApiContracts.LocalStackRequest @this, FensaTor.Desktop.ApiContracts.LocalStackRequest obj, Microsoft.FSharp.Core.Unit unitVar)
    {
        int order = string.CompareOrdinal(@this.gus, obj.gus);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.gut, obj.gut);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.guu, obj.guu);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.guv, obj.guv);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        // The guw result is returned unchanged, so equality of all five strings yields 0.
        return string.CompareOrdinal(@this.guw, obj.guw);
    }

    /// <summary>
    /// Same fields, order and result as CompareLocalStackRequests.
    /// </summary>
    internal static int CompareLocalStackRequestsDefault(FensaTor.Desktop.ApiContracts.LocalStackRequest @this, FensaTor.Desktop.ApiContracts.LocalStackRequest objTemp, Microsoft.FSharp.Core.Unit unitVar)
    {
        int order = string.CompareOrdinal(@this.gus, objTemp.gus);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.gut, objTemp.gut);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.guu, objTemp.guu);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        order = string.CompareOrdinal(@this.guv, objTemp.guv);
        if (order < 0)
        {
            return order;
        }
        if (order > 0)
        {
            return order;
        }
        return string.CompareOrdinal(@this.guw, objTemp.guw);
    }

    /// <summary>
    /// Folds guw down to guq as strings, with null as 0, then gup through F#'s generic array hash
    /// with comp, using the same shift-and-add step as the other hashes.
    /// </summary>
    internal static int GetLocalStackRequestHashCode(System.Collections.IEqualityComparer comp, FensaTor.Desktop.ApiContracts.LocalStackRequest @this, Microsoft.FSharp.Core.Unit unitVar)
    {
        int hash = 0;
        string? text = @this.guw;
        int textHash;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.guv;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.guu;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.gut;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.gus;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.gur;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        text = @this.guq;
        if (text == null)
        {
            textHash = 0;
        }
        else
        {
            textHash = ((object)text).GetHashCode();
        }
        hash = -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
        // gup is hashed by content through comp, so equal arrays in different instances give the
        // same value.
        hash = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, @this.gup) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>
    /// Returns false when obj is null. Otherwise it checks gup by content through comp, then guq
    /// through guw with ordinal, null-safe string equality, stopping at the first mismatch.
    /// </summary>
    internal static bool EqualsLocalStackRequest(FensaTor.Desktop.ApiContracts.LocalStackRequest @this, FensaTor.Desktop.ApiContracts.LocalStackRequest obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (obj != null)
        {
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, @this.gup, obj.gup))
            {
                if (string.Equals(@this.guq, obj.guq))
                {
                    if (string.Equals(@this.gur, obj.gur))
                    {
                        if (string.Equals(@this.gus, obj.gus))
                        {
                            if (string.Equals(@this.gut, obj.gut))
                            {
                                if (string.Equals(@this.guu, obj.guu))
                                {
                                    if (string.Equals(@this.guv, obj.guv))
                                    {
                                        // The result of the final guw check is the method's result
                                        // once every earlier member has matched.
                                        return string.Equals(@this.guw, obj.guw);
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }
}
