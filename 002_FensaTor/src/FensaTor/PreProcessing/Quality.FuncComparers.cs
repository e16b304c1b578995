/*
 * Holds F# function objects (FSharpFunc subclasses) that the quality scoring passes around in
 * place of lambdas. There are identity functions over options, normalizers that map an optional
 * metric value to a double, weight normalizers that turn a column weight into that column's share,
 * and selectors that each read one metric from a FrameMetrics. The classes that carry no per-use
 * data are exposed as shared static instances. RangeNormalizer, UniformWeightNormalizer and
 * WeightShareNormalizer instead carry the values they were built with. scoreCohort combines the
 * selectors and weight normalizers, CreateRangeNormalizer returns RangeNormalizer or
 * MissingValueNormalizer, and the pass-through identities serve as Array.choose functions that
 * keep only the Some entries.
 */
using System;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static partial class Quality
    {
        // ---- Closures ----

        [Serializable]
        internal sealed class OptionIdentity : FSharpFunc<FSharpOption<double>, FSharpOption<double>>
        {
            internal static readonly OptionIdentity Identity = new OptionIdentity();

            public override FSharpOption<double> Invoke(FSharpOption<double> x) => x;
        }

        [Serializable]
        internal sealed class ConstantOneNormalizer : FSharpFunc<FSharpOption<double>, double>
        {
            internal static readonly ConstantOneNormalizer Instance = new ConstantOneNormalizer();

            /// <summary>
            /// Returns 1.0 for every input, whether the option is Some or None.
            /// </summary>
            public override double Invoke(FSharpOption<double> _arg1) => 1.0;
        }

        [Serializable]
        internal sealed class MissingValueNormalizer : FSharpFunc<FSharpOption<double>, double>
        {
            internal static readonly MissingValueNormalizer MissingValue = new MissingValueNormalizer();

            /// <summary>
            /// Returns 1.0 for present and missing values alike. CreateRangeNormalizer hands this
            /// out when all of a column's values are equal, so that column adds its full weight
            /// share to every frame.
            /// </summary>
            public override double Invoke(FSharpOption<double> _arg2) => 1.0;
        }

        [Serializable]
        internal sealed class UniformWeightNormalizer : FSharpFunc<double, double>
        {
            public Tuple<double, double[]>[] columns;

            internal UniformWeightNormalizer(Tuple<double, double[]>[] columns)
            {
                this.columns = columns;
            }

            /// <summary>
            /// Ignores the weight it is given and returns the same share, 1/columns.Length, for
            /// every column; with the six columns scoreCohort builds, that is about 0.1667. Only
            /// the array's length is read.
            /// </summary>
            public override double Invoke(double _arg2) => 1.0 / columns.Length;
        }

        [Serializable]
        internal sealed class WeightShareNormalizer : FSharpFunc<double, double>
        {
            public double totalW;

            internal WeightShareNormalizer(double totalW)
            {
                this.totalW = totalW;
            }

            /// <summary>
            /// Raises negative weights to 0 before dividing, so they add nothing. totalW must be
            /// positive, and scoreCohort checks this before choosing this class. Example: totalW 6
            /// gives 0.333 for w 2 and 0 for w -1.
            /// </summary>
            public override double Invoke(double w) => Math.Max(0, w) / totalW;
        }

        [Serializable]
        internal sealed class RangeNormalizer : FSharpFunc<FSharpOption<double>, double>
        {
            public bool lowerIsBetter;
            public double Minimum;
            public double range;

            internal RangeNormalizer(bool lowerIsBetter, double mn, double range)
            {
                this.lowerIsBetter = lowerIsBetter;
                this.Minimum = mn;
                this.range = range;
            }

            public override double Invoke(FSharpOption<double> v)
            {
                // A missing value (None is null at run time) scores the midpoint 0.5.
                if (v == null)
                {
                    return 0.5;
                }
                // Places the value within [Minimum, Minimum + range] and clips values outside that
                // span to its ends. lowerIsBetter flips the result so the smallest value scores 1.
                // Example: Minimum 2, range 4 and v 3 give t 0.25, which is returned as 0.75 when
                // lowerIsBetter.
                double t = (v.Value - Minimum) / range;
                double clipped = t < 0 ? 0 : t > 1 ? 1 : t;
                return lowerIsBetter ? 1 - clipped : clipped;
            }
        }

        [Serializable]
        internal sealed class TuplePassThrough
            : FSharpFunc<FSharpOption<Tuple<double, double>>, FSharpOption<Tuple<double, double>>>
        {
            internal static readonly TuplePassThrough Identity = new TuplePassThrough();

            /// <summary>
            /// Identity passed to Array.choose: Some pairs are kept and None entries are dropped.
            /// </summary>
            public override FSharpOption<Tuple<double, double>> Invoke(
                FSharpOption<Tuple<double, double>> x) => x;
        }

        [Serializable]
        internal sealed class OptionPassThrough
            : FSharpFunc<FSharpOption<double>, FSharpOption<double>>
        {
            internal static readonly OptionPassThrough Identity = new OptionPassThrough();

            /// <summary>
            /// Identity passed to Array.choose: it keeps the Some doubles and drops the None
            /// entries.
            /// </summary>
            public override FSharpOption<double> Invoke(FSharpOption<double> x) => x;
        }

        // Field selectors for the metric columns.
        [Serializable]
        internal sealed class FwhmSelector : FSharpFunc<FrameMetrics, FSharpOption<double>>
        {
            /// <summary>
            /// Each selector returns its metric's raw optional field, so a missing metric stays
            /// None for the column's normalizer.
            /// </summary>
            internal static readonly FwhmSelector Fwhm2 = new FwhmSelector();

            public override FSharpOption<double> Invoke(FrameMetrics f) => f.fwhm;
        }
        [Serializable]
        internal sealed class HfrSelector : FSharpFunc<FrameMetrics, FSharpOption<double>>
        {
            internal static readonly HfrSelector Hfr2 = new HfrSelector();

            public override FSharpOption<double> Invoke(FrameMetrics f) => f.hfr;
        }
        [Serializable]
        internal sealed class EccentricitySelector : FSharpFunc<FrameMetrics, FSharpOption<double>>
        {
            internal static readonly EccentricitySelector Eccentricity2 = new EccentricitySelector();

            public override FSharpOption<double> Invoke(FrameMetrics f) => f.eccentricity;
        }
        [Serializable]
        internal sealed class StarCountSelector : FSharpFunc<FrameMetrics, FSharpOption<double>>
        {
            internal static readonly StarCountSelector StarCount2 = new StarCountSelector();

            public override FSharpOption<double> Invoke(FrameMetrics f) => f.starCount;
        }
        [Serializable]
        internal sealed class SnrSelector : FSharpFunc<FrameMetrics, FSharpOption<double>>
        {
            internal static readonly SnrSelector Snr2 = new SnrSelector();

            public override FSharpOption<double> Invoke(FrameMetrics f) => f.snr;
        }
        [Serializable]
        internal sealed class BackgroundSelector : FSharpFunc<FrameMetrics, FSharpOption<double>>
        {
            internal static readonly BackgroundSelector Background2 = new BackgroundSelector();

            public override FSharpOption<double> Invoke(FrameMetrics f) => f.background;
        }
    }
}
