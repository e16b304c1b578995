using System;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static class Calibration
    {
        internal const double FLAT_EPS = 1e-6;

        /// <summary>Stable cache-key fragment for the active calibration config. Empty when no masters are applied.</summary>
        public static string calibrationSignature(FSharpOption<string> biasId, FSharpOption<string> darkId, FSharpOption<string> flatId, double pedestal)
        {
            // FSharpOption None is null, so with no masters the pedestal is left out and the key
            // is empty.
            if (biasId == null && darkId == null && flatId == null) return "";
            // "R" with the invariant culture keeps the key the same across locales.
            return string.Join("|", new[] {
                "b:" + (biasId == null ? "" : biasId.Value),
                "d:" + (darkId == null ? "" : darkId.Value),
                "f:" + (flatId == null ? "" : flatId.Value),
                "p:" + pedestal.ToString("R", System.Globalization.CultureInfo.InvariantCulture),
            });
        }

        /// <summary>Subtract the master bias in place. Integer formats clamp at 0 (prevents underflow wrap on read-back).</summary>
        public static void subtractBiasInPlace(SampleFormat fmt, double[] bias, double[] src, int count)
        {
            switch (fmt.Tag)
            {
                case SampleFormat.Tags.Float32:
                case SampleFormat.Tags.Float64:
                    for (var i = 0; i < count; ++i) src[i] -= bias[i];
                    break;
                default:
                    // Negative differences become 0 here. Float formats keep them.
                    for (var i = 0; i < count; ++i) src[i] = Math.Max(0.0, src[i] - bias[i]);
                    break;
            }
        }

        /// <summary>Compose bias-subtract -> dark-subtract -> flat-divide (normalised) -> + pedestal.
        /// Flat is renormalised by its preloaded median so it maps to ~1.0 DN.
        /// Bias is subtracted only when subtractBias is true and the bias master is present.</summary>
        public static void composeCalibratedInPlace(
            bool subtractBias, FSharpOption<double[]> bias,
            FSharpOption<double[]> dark,
            bool useFlat, FSharpOption<double[]> flat, double flatMedianDN,
            double pedestal, double[] src, int count)
        {
            for (var i = 0; i < count; ++i)
            {
                var v = src[i];
                if (subtractBias && bias != null) v -= bias.Value[i];
                if (dark != null) v -= dark.Value[i];
                // Flat values below FLAT_EPS, including zero and negatives, are clamped to avoid
                // dividing by zero. Multiplying by flatMedianDN keeps the median level unchanged:
                // with median 20000, a pixel whose flat is 10000 doubles.
                if (useFlat && flat != null) v = (v / Math.Max(flat.Value[i], FLAT_EPS)) * flatMedianDN;
                // The pedestal is added after the flat divide, so it is not scaled.
                src[i] = v + pedestal;
            }
        }
    }
}
