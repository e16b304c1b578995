using System;
using System.Diagnostics;
using System.Text.Json;
using System.IO;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;
using global::Alignment.Helpers;

namespace FensaTor.Desktop
{
    public static class PerfConfig
    {
        /// <summary>
        /// File name for the performance configuration, stored in the app data directory.
        /// </summary>
        internal const string ConfigFileName = "performance.json";

        /// <summary>
        /// Environment variable that overrides ReadConcurrency for the current process only.
        /// </summary>
        public const string EnvReadConcurrency = "FENSATOR_READ_CONCURRENCY";

        /// <summary>
        /// Environment variable that overrides ComputeConcurrency for the current process
        /// only. If unset or invalid, the performance.json value is used unchanged.
        /// </summary>
        public const string EnvComputeConcurrency = "FENSATOR_COMPUTE_CONCURRENCY";

        /// <summary>
        /// Environment variable that overrides ScanConcurrency for the current process only.
        /// </summary>
        public const string EnvScanConcurrency = "FENSATOR_SCAN_CONCURRENCY";

        /// <summary>
        /// Environment variable that overrides AlignmentEvalConcurrency for the current
        /// process only. The effective value is clamped to at least 1 and at most
        /// the effective ComputeConcurrency.
        /// </summary>
        public const string EnvAlignmentEvalConcurrency = "FENSATOR_ALIGNMENT_EVAL_CONCURRENCY";

        public static PerformanceConfig defaults => ArtifactComparers.DefaultPerformanceConfig;

        internal static int DefaultReadConcurrency => ArtifactComparers.ProcessorCount;

        internal static int DefaultComputeConcurrency => ArtifactComparers.ScanThreadLimit;

        internal static int DefaultScanConcurrency => ArtifactComparers.LogicalCoreCount;

        internal static int DefaultAlignmentEvalConcurrency => ArtifactComparers.MinimumWorkers;

        internal static int DefaultFallbackConcurrency => ArtifactComparers.ReservedCores;

        // 栈内存上界: StackMemoryBudgetBytes > 0 用用户值, ≤0 自动 = GetGCMemoryInfo().TotalAvailableMemoryBytes/2, 不小于 4GB.
        public static long resolveStackMemoryBudget(PerformanceConfig cfg)
        {
            // Only a positive value is a user budget. Zero or negative means the budget is derived
            // from available memory.
            if (cfg.StackMemoryBudgetBytes > 0L)
            {
                return cfg.StackMemoryBudgetBytes;
            }

            GCMemoryInfo info = GC.GetGCMemoryInfo();
            long half = info.TotalAvailableMemoryBytes / 2L;
            // The automatic budget never drops below 4 GiB. With 6 GiB available, half is 3 GiB
            // and 4 GiB is returned.
            return long.Max(4L * 1024L * 1024L * 1024L, half);
        }

        internal static JsonSerializerOptions jsonOptions => ArtifactComparers.PerfJsonOptions;

        internal static JsonSerializerOptions FallbackJsonOptions => ArtifactComparers.PerfJsonDefaults;

        internal static FSharpOption<int> envInt(string name)
        {
            string? raw = Environment.GetEnvironmentVariable(name);
            if (raw == null || raw.Length == 0)
            {
                return null;
            }
            // Zero, negative, non-numeric or overflowing text counts as unset, so a bad variable
            // never lowers a limit.
            if (int.TryParse(raw, out int v) && v > 0)
            {
                return FSharpOption<int>.Some(v);
            }
            return null;
        }

        public static PerformanceConfig load()
        {
            string path = Path.Combine(CatalogConfig.appDataDir(), ConfigFileName);
            PerformanceConfig cfg;
            if (File.Exists(path))
            {
                try
                {
                    cfg = JsonSerializer.Deserialize<PerformanceConfig>(File.ReadAllText(path), jsonOptions);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"[FensaTor] Failed to load performance config {path}: {ex.Message}");
                    // A malformed file is not overwritten. It keeps its contents and is tried
                    // again on the next load.
                    cfg = defaults;
                }
            }
            else
            {
                // 首次运行写出完整的默认配置, 方便手动调整
                try
                {
                    File.WriteAllText(path, JsonSerializer.Serialize(defaults, jsonOptions));
                }
                catch (Exception ex)
                {
                    Debug.WriteLine($"[FensaTor] Failed to write performance config {path}: {ex.Message}");
                }
                // Defaults are used even if writing the file failed, so a read-only folder does
                // not block startup.
                cfg = defaults;
            }

            // An environment override replaces the configured value; the configured value is clamped first.
            FSharpOption<int> computeEnv = envInt(EnvComputeConcurrency);
            // An environment value is used as is, because envInt only returns positive values.
            // Only the file value needs clamping to 1.
            int compute = computeEnv == null ? int.Max(1, cfg.ComputeConcurrency) : computeEnv.Value;

            // Decode and stack workers share a compute budget of at least 2; decode is sized first.
            int computeBudget = int.Max(2, compute);
            // Decode gets the budget minus one, so at least one slot is always left for stacking.
            // With compute 8 and DecodeConcurrency 10, decode is 7. With compute 1, the budget is
            // raised to 2 and decode is 1.
            int decode = int.Min(computeBudget - 1, int.Max(1, cfg.DecodeConcurrency));
            // Stack takes only what decode left, so decode plus stack never exceeds the budget.
            // With budget 8 and decode 7, stack is at most 1.
            int stack = int.Min(computeBudget - decode, int.Max(1, cfg.OptimalStackSize));

            FSharpOption<int> readEnv = envInt(EnvReadConcurrency);
            int read = readEnv == null ? int.Max(1, cfg.ReadConcurrency) : readEnv.Value;

            FSharpOption<int> scanEnv = envInt(EnvScanConcurrency);
            // The file may set 0 here, unlike the other limits, but an environment override is
            // always at least 1.
            int scan = scanEnv == null ? int.Max(0, cfg.ScanConcurrency) : scanEnv.Value;

            long batchSize = long.Max(1L, cfg.MetadataBatchSize);
            long maxBatchBytes = long.Max(1L, cfg.MaxMetadataBatchBytes);
            // A missing or non-positive value falls back to the default before clamping, so 0 does
            // not mean disabled.
            long configuredSequential = cfg.MaxDecodeSequential > 0L ? cfg.MaxDecodeSequential : defaults.MaxDecodeSequential;
            // Sequential is kept strictly below maxBatchBytes. With maxBatchBytes 1 it becomes 0,
            // and a negative configured value also becomes 0.
            long sequential = long.Min(maxBatchBytes - 1L, long.Max(0L, configuredSequential));

            FSharpOption<int> alignmentEnv = envInt(EnvAlignmentEvalConcurrency);
            int configuredAlignment = cfg.AlignmentEvalConcurrency > 0 ? cfg.AlignmentEvalConcurrency : defaults.AlignmentEvalConcurrency;
            int alignment = alignmentEnv == null ? configuredAlignment : alignmentEnv.Value;
            // This clamp applies after any override, so even an environment value cannot exceed
            // the effective compute concurrency.
            alignment = int.Min(compute, int.Max(1, alignment));

            long cacheBytes = cfg.AlignedRowHeaderCacheMaxBytes > 0L ? cfg.AlignedRowHeaderCacheMaxBytes : defaults.AlignedRowHeaderCacheMaxBytes;

            return new PerformanceConfig(
                read,
                compute,
                scan,
                batchSize,
                maxBatchBytes,
                sequential,
                Math.Max(0.0, cfg.MaxStackMemoryLoad),
                cfg.StackOutputDir == null ? "" : cfg.StackOutputDir,
                cfg.MaxMaterializedCells > 0L ? cfg.MaxMaterializedCells : defaults.MaxMaterializedCells,
                cfg.MaxLimitedSize > 0L ? cfg.MaxLimitedSize : defaults.MaxLimitedSize,
                int.Max(1, cfg.MaxCellsPerSlice),
                stack,
                decode,
                alignment,
                long.Max(256L * 1024L * 1024L, cacheBytes),
                long.Max(0L, cfg.StackMemoryBudgetBytes),
                cfg.ScratchDir == null ? "" : cfg.ScratchDir,
                cfg.Extras);
        }

        /// <summary>
        /// Save performance config. Failures are logged, matching load
        /// behavior; nothing is rethrown at the IO boundary.
        /// </summary>
        public static void save(PerformanceConfig config)
        {
            try
            {
                // The config is written exactly as given, without clamping. Out-of-range values
                // are corrected by the next load.
                File.WriteAllText(
                    Path.Combine(CatalogConfig.appDataDir(), ConfigFileName),
                    JsonSerializer.Serialize(config, jsonOptions));
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[FensaTor] Failed to save performance config: {ex.Message}");
            }
        }

    }
}
