/*
 * Shared static defaults: a comparison marked unavailable with neutral ratios and offsets, a
 * five-minute timeout, and a process-wide mutable batch counter.
 */
namespace Alignment.Helpers;

using System;
using System.Collections.Concurrent;
using FensaTor.Desktop.FlatSurface;

internal static class ComparisonDefaults
{
    /// <summary>
    /// TierRank of -1 lies below every nonnegative rank.
    /// </summary>
    internal static readonly FlatBatchComparisonDto DefaultComparison = new(
        IsAvailable: false,
        GainRatio: 1.0,
        ExposureRatio: 1.0,
        GainOffset: 0.0,
        ExposureOffset: 0.0,
        TierRank: -1);

    internal static readonly TimeSpan DefaultTimeout = TimeSpan.FromMinutes(5);

    internal static int BatchCounter;
}
