using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class StackService
{
    public sealed partial class SingleTileResult
    {
        // The 39 fields of the record, under the names StackService.TileLoading.cs assigns.
        public int Width { get; }
        public int Height { get; }
        public int NumSources { get; }
        public double[] Pixels { get; }
        public int[] Coverage { get; }
        public int[] Survived { get; }
        public string CohortFingerprint { get; }
        /// <summary>
        /// An F# option: None is a null reference, so test for null before reading Value. When
        /// present it holds three doubles.
        /// </summary>
        public FSharpOption<DenoiseTriple<double, double, double>> DenoiseResolved { get; }
        public long GatherMs { get; }
        public long CombineMs { get; }
        public long RejectMs { get; }
        public long ReadLightMs { get; }
        public long ReadMasterMs { get; }
        public long CalibrateMs { get; }
        public long NormalizeMs { get; }
        public long WarpMs { get; }
        public int[] RepairMapHot { get; }
        public int[] RepairMapCold { get; }
        public int RepairedHot { get; }
        public int RepairedCold { get; }
        public double RepairMs { get; }
        public int RepairGuidedHot { get; }
        public int RepairGuidedCold { get; }
        public int RepairStatOnlyHot { get; }
        public int RepairStatOnlyCold { get; }
        public long[] RejectIterBins { get; }
        public long RejectCapHits { get; }
        public int TilesTotal { get; }
        public long PerTileEstimateBytes { get; }
        public bool LocalizedNormalization { get; }
        public bool LocalizedWeighting { get; }
        public long MasterCacheHits { get; }
        public long MasterCacheMisses { get; }
        public long MasterCacheEvictions { get; }
        public long MasterCacheBytes { get; }
        /// <summary>
        /// If the entries come from ArtifactSummaryMapper, each holds the id, the file name, then
        /// the sigma and the median in that order, with missing values stored as 0.
        /// </summary>
        public ArtifactSummary<string, string, double, double>[] NormRefMembers { get; }
        public double RefMedian { get; }
        public double RefMad { get; }
        /// <summary>
        /// Also an F# option that is null when absent, the same as DenoiseResolved.
        /// </summary>
        public FSharpOption<NormFieldSpec<float[], int, float[]>> NormField { get; }
    }
}
