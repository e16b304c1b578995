using System;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop.FlatSurface
{
    /// <summary>
    /// How a flat batch compares with its match (ComparisonDefaults.DefaultComparison is the
    /// "no match" value): whether one is available, the gain and exposure ratios and offsets to
    /// apply, and the matched tier's rank.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FlatBatchComparisonDto
    {
        public FlatBatchComparisonDto(bool IsAvailable, double GainRatio, double ExposureRatio, double GainOffset, double ExposureOffset, int TierRank)
        {
            this.IsAvailable = IsAvailable;
            this.GainRatio = GainRatio;
            this.ExposureRatio = ExposureRatio;
            this.GainOffset = GainOffset;
            this.ExposureOffset = ExposureOffset;
            this.TierRank = TierRank;
        }

        public bool IsAvailable { get; }
        public double GainRatio { get; }
        public double ExposureRatio { get; }
        public double GainOffset { get; }
        public double ExposureOffset { get; }
        public int TierRank { get; }
    }
}
