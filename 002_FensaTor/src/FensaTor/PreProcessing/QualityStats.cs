/*
 * Turns per-frame star and noise statistics into quality scores and stacking weights. SourceStats
 * holds the raw extraction results, and frameMetrics projects them into the six-field
 * FrameMetrics. scoreCohort normalizes each metric as a column across the whole cohort, then
 * blends the columns using the shares of MetricWeights; cohortWeights maps the resulting scores to
 * weights with a floor. A separate objective path builds a signal (flux per star) and a noise
 * (scaled noise MAD) for each frame. It derives signal/noise² weights, filling gaps with the
 * median. projectedRelativeSnr then rates a weight set, giving 1 when the weights are proportional
 * to 1/noise². referenceQualityScore is a standalone per-frame score.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static partial class Quality
    {
        // ---- Per-frame metrics & weights ----

        /// <summary>
        /// The per-frame quality metrics driving the weighted-combine
        /// scoring.
        /// </summary>
        [Serializable]
        public sealed class FrameMetrics : IEquatable<FrameMetrics>, IStructuralEquatable, IComparable<FrameMetrics>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Each metric is optional; None (null at run time) means this frame has no value for
            /// it.
            /// </summary>
            internal FSharpOption<double> fwhm;
            internal FSharpOption<double> hfr;
            internal FSharpOption<double> eccentricity;
            internal FSharpOption<double> starCount;
            internal FSharpOption<double> snr;
            internal FSharpOption<double> background;

            public FSharpOption<double> Fwhm => fwhm;
            public FSharpOption<double> Hfr => hfr;
            public FSharpOption<double> Eccentricity => eccentricity;
            public FSharpOption<double> StarCount => starCount;
            public FSharpOption<double> Snr => snr;
            public FSharpOption<double> Background => background;

            public FrameMetrics(
                FSharpOption<double> fwhm,
                FSharpOption<double> hfr,
                FSharpOption<double> eccentricity,
                FSharpOption<double> starCount,
                FSharpOption<double> snr,
                FSharpOption<double> background)
            {
                this.fwhm = fwhm;
                this.hfr = hfr;
                this.eccentricity = eccentricity;
                this.starCount = starCount;
                this.snr = snr;
                this.background = background;
            }

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FrameMetrics, string>>(
                    new PrintfFormat<FSharpFunc<FrameMetrics, string>, Unit, string, string, FrameMetrics>("%+A"))
                    .Invoke(this);

            /// <summary>
            /// Routes through the structural overload with F#'s generic comparer, so both entry
            /// points order records the same way.
            /// </summary>
            public int CompareTo(FrameMetrics obj) =>
                CompareTo((object)obj, LanguagePrimitives.GenericComparer);

            /// <summary>
            /// Casts its argument, so an object of another type throws InvalidCastException. A null
            /// argument reaches the null check in the three-argument overload and yields 1.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((FrameMetrics)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                FrameMetrics other = (FrameMetrics)obj;
                // A null other ranks below this instance.
                if (other == null)
                {
                    return 1;
                }
                // Compares fields in declaration order (fwhm, hfr, eccentricity, starCount, snr,
                // background), and the first non-zero result decides. Under F# generic comparison,
                // a None field sorts below any Some.
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, fwhm, other.fwhm);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, hfr, other.hfr);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, eccentricity, other.eccentricity);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, starCount, other.starCount);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, snr, other.snr);
                if (c != 0)
                {
                    return c;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, background, other.background);
            }

            /// <summary>
            /// Mixes the field hashes from background back to fwhm through CombineHash, starting
            /// from 0. The order is part of the value, and the same comparer is used for every
            /// field, as in Equals(FrameMetrics, IEqualityComparer).
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, background));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, snr));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, starCount));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, eccentricity));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, hfr));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fwhm));
                return num;
            }

            public override int GetHashCode() =>
                GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Checks the fields in declaration order with the supplied comparer and stops at the
            /// first mismatch; a null obj is never equal.
            /// </summary>
            public bool Equals(FrameMetrics obj, IEqualityComparer comp)
            {
                return obj != null
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, fwhm, obj.fwhm)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, hfr, obj.hfr)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, eccentricity, obj.eccentricity)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, starCount, obj.starCount)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, snr, obj.snr)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, background, obj.background);
            }

            /// <summary>
            /// Returns false for null or for any object that is not a FrameMetrics, rather than
            /// throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is FrameMetrics other && Equals(other, comp);

            /// <summary>
            /// Uses F#'s ER equality, under which NaN equals NaN, so a record holding Some(NaN)
            /// still equals itself.
            /// </summary>
            public bool Equals(FrameMetrics obj)
            {
                return obj != null
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(fwhm, obj.fwhm)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(hfr, obj.hfr)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(eccentricity, obj.eccentricity)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(starCount, obj.starCount)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(snr, obj.snr)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(background, obj.background);
            }

            public override bool Equals(object obj) =>
                obj is FrameMetrics other && Equals(other);
        }

        /// <summary>
        /// Relative per-metric weight.
        /// </summary>
        [Serializable]
        public sealed class MetricWeights : IEquatable<MetricWeights>, IStructuralEquatable, IComparable<MetricWeights>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Raw weights as given. They may be negative or all zero: scoreCohort clamps negatives
            /// to 0 and falls back to equal shares when none is positive.
            /// </summary>
            internal double fwhmWeight;
            internal double hfrWeight;
            internal double eccentricityWeight;
            internal double starCountWeight;
            internal double snrWeight;
            internal double backgroundWeight;

            public double Fwhm => fwhmWeight;
            public double Hfr => hfrWeight;
            public double Eccentricity => eccentricityWeight;
            public double StarCount => starCountWeight;
            public double Snr => snrWeight;
            public double Background => backgroundWeight;

            public MetricWeights(
                double fwhm, double hfr, double eccentricity,
                double starCount, double snr, double background)
            {
                fwhmWeight = fwhm;
                hfrWeight = hfr;
                eccentricityWeight = eccentricity;
                starCountWeight = starCount;
                snrWeight = snr;
                backgroundWeight = background;
            }

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MetricWeights, string>>(
                    new PrintfFormat<FSharpFunc<MetricWeights, string>, Unit, string, string, MetricWeights>("%+A"))
                    .Invoke(this);

            public int CompareTo(MetricWeights obj) =>
                CompareTo((object)obj, LanguagePrimitives.GenericComparer);

            public int CompareTo(object obj) => CompareTo((MetricWeights)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                // A null obj ranks below this instance (returns 1); an object of another type
                // throws on the cast.
                MetricWeights other = (MetricWeights)obj;
                if (other == null)
                {
                    return 1;
                }
                // Compares the weights in declaration order; the first unequal one decides.
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, fwhmWeight, other.fwhmWeight);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, hfrWeight, other.hfrWeight);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, eccentricityWeight, other.eccentricityWeight);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, starCountWeight, other.starCountWeight);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, snrWeight, other.snrWeight);
                if (c != 0)
                {
                    return c;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, backgroundWeight, other.backgroundWeight);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                int num = 0;
                // Uses the same reverse-order CombineHash mixing as FrameMetrics, here over the
                // six weights.
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, backgroundWeight));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, snrWeight));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, starCountWeight));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, eccentricityWeight));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, hfrWeight));
                num = CombineHash(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, fwhmWeight));
                return num;
            }

            public override int GetHashCode() =>
                GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(MetricWeights obj, IEqualityComparer comp)
            {
                // Compares the doubles with == and does not consult comp; under ==, NaN is unequal
                // to itself.
                return obj != null
                    && fwhmWeight == obj.fwhmWeight
                    && hfrWeight == obj.hfrWeight
                    && eccentricityWeight == obj.eccentricityWeight
                    && starCountWeight == obj.starCountWeight
                    && snrWeight == obj.snrWeight
                    && backgroundWeight == obj.backgroundWeight;
            }

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is MetricWeights other && Equals(other, comp);

            public bool Equals(MetricWeights obj)
            {
                // ER equality: NaN weights compare equal here.
                return obj != null
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(fwhmWeight, obj.fwhmWeight)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(hfrWeight, obj.hfrWeight)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(eccentricityWeight, obj.eccentricityWeight)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(starCountWeight, obj.starCountWeight)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(snrWeight, obj.snrWeight)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(backgroundWeight, obj.backgroundWeight);
            }

            public override bool Equals(object obj) =>
                obj is MetricWeights other && Equals(other);
        }

        /// <summary>
        /// Per-frame source-extraction statistics.
        /// </summary>
        [Serializable]
        public sealed class SourceStats : IEquatable<SourceStats>, IStructuralEquatable, IComparable<SourceStats>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Holds the FrameMetrics metrics plus statMedian, statMad, totalFlux and noiseMad.
            /// </summary>
            internal FSharpOption<double> fwhm;
            internal FSharpOption<double> hfr;
            internal FSharpOption<double> eccentricity;
            /// <summary>
            /// Star count is an integer option here; frameMetrics widens it to double for
            /// FrameMetrics.
            /// </summary>
            internal FSharpOption<int> starCount;
            internal FSharpOption<double> snr;
            /// <summary>
            /// frameMetrics puts statMedian into the FrameMetrics background slot.
            /// </summary>
            internal FSharpOption<double> statMedian;
            /// <summary>
            /// statMad, totalFlux and noiseMad feed only the objective path (FluxPerStar and
            /// ScaledNoiseMad).
            /// </summary>
            internal FSharpOption<double> statMad;
            internal FSharpOption<double> totalFlux;
            internal FSharpOption<double> noiseMad;

            public FSharpOption<double> Fwhm => fwhm;
            public FSharpOption<double> Hfr => hfr;
            public FSharpOption<double> Eccentricity => eccentricity;
            public FSharpOption<int> StarCount => starCount;
            public FSharpOption<double> Snr => snr;
            public FSharpOption<double> StatMedian => statMedian;
            public FSharpOption<double> StatMad => statMad;
            public FSharpOption<double> TotalFlux => totalFlux;
            public FSharpOption<double> NoiseMad => noiseMad;

            public SourceStats(
                FSharpOption<double> fwhm,
                FSharpOption<double> hfr,
                FSharpOption<double> eccentricity,
                FSharpOption<int> starCount,
                FSharpOption<double> snr,
                FSharpOption<double> statMedian,
                FSharpOption<double> statMad,
                FSharpOption<double> totalFlux,
                FSharpOption<double> noiseMad)
            {
                this.fwhm = fwhm;
                this.hfr = hfr;
                this.eccentricity = eccentricity;
                this.starCount = starCount;
                this.snr = snr;
                this.statMedian = statMedian;
                this.statMad = statMad;
                this.totalFlux = totalFlux;
                this.noiseMad = noiseMad;
            }

            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SourceStats, string>>(
                    new PrintfFormat<FSharpFunc<SourceStats, string>, Unit, string, string, SourceStats>("%+A"))
                    .Invoke(this);

            public int CompareTo(SourceStats obj) =>
                CompareTo((object)obj, LanguagePrimitives.GenericComparer);

            public int CompareTo(object obj) => CompareTo((SourceStats)obj);

            public int CompareTo(object obj, IComparer comp)
            {
                SourceStats other = (SourceStats)obj;
                if (other == null)
                {
                    return 1;
                }
                // Nine-field lexicographic order from fwhm through noiseMad; the first non-zero
                // comparison decides.
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, fwhm, other.fwhm);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, hfr, other.hfr);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, eccentricity, other.eccentricity);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, starCount, other.starCount);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, snr, other.snr);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, statMedian, other.statMedian);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, statMad, other.statMad);
                if (c != 0)
                {
                    return c;
                }
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, totalFlux, other.totalFlux);
                if (c != 0)
                {
                    return c;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, noiseMad, other.noiseMad);
            }

            /// <summary>
            /// Delegates to ComputeSourceStatsHash, which mixes all nine fields in reverse order.
            /// null is passed for the F# unit argument.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) =>
                ComputeSourceStatsHash(comp, this, null);

            public override int GetHashCode() =>
                GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(SourceStats obj, IEqualityComparer comp)
            {
                // Checks all nine fields with the supplied comparer and stops at the first
                // mismatch.
                return obj != null
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, fwhm, obj.fwhm)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, hfr, obj.hfr)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, eccentricity, obj.eccentricity)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, starCount, obj.starCount)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, snr, obj.snr)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, statMedian, obj.statMedian)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, statMad, obj.statMad)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, totalFlux, obj.totalFlux)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, noiseMad, obj.noiseMad);
            }

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is SourceStats other && Equals(other, comp);

            public bool Equals(SourceStats obj)
            {
                // ER equality, so Some(NaN) fields compare equal.
                return obj != null
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(fwhm, obj.fwhm)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(hfr, obj.hfr)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(eccentricity, obj.eccentricity)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(starCount, obj.starCount)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(snr, obj.snr)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(statMedian, obj.statMedian)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(statMad, obj.statMad)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(totalFlux, obj.totalFlux)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(noiseMad, obj.noiseMad);
            }

            public override bool Equals(object obj) =>
                obj is SourceStats other && Equals(other);
        }

        /// <summary>
        /// Default for the floor argument of cohortWeights, which passes it to scoreToWeight
        /// together with each score.
        /// </summary>
        public const double defaultFloor = 0.2;

        /// <summary>
        /// Reads App.Quality2.QualityDefaults on every access rather than caching a copy.
        /// </summary>
        public static MetricWeights defaultMetricWeights =>
            App.Quality2.QualityDefaults.DefaultMetricWeights;

        // ---- Column normalization ----

        internal static FSharpFunc<FSharpOption<double>, double> CreateRangeNormalizer(
            bool lowerIsBetter, double[] present, Unit unitVar)
        {
            // present must be non-empty, because F#'s Array.min and Array.max throw
            // ArgumentException on an empty array.
            double mn = ArrayModule.Min(present);
            double mx = ArrayModule.Max(present);
            double range = mx - mn;
            // When every present value is equal, the range is 0 and the column cannot tell frames
            // apart. MissingValueNormalizer then gives every frame, missing ones included, 1.0,
            // and RangeNormalizer's division by range never happens.
            if (range <= 0)
            {
                return MissingValueNormalizer.MissingValue;
            }
            // Example: present [2, 3, 6] gives mn 2 and range 4.
            return new RangeNormalizer(lowerIsBetter, mn, range);
        }

        internal static Tuple<double, double[]> BuildMetricColumn(
            FrameMetrics[] frames, double w, bool lowerIsBetter,
            FSharpFunc<FrameMetrics, FSharpOption<double>> get)
        {
            // raw has one entry per frame, in frame order, so index i in the column lines up with
            // frames[i] in WeightedColumnSum.
            FSharpOption<double>[] raw =
                Array.ConvertAll(frames, get.Invoke);
            // normalizer receives the whole raw column at once, and the function it returns is
            // then applied to each entry.
            FSharpFunc<FSharpOption<double>, double> norm =
                normalizer(lowerIsBetter, raw);
            // The weight is kept unadjusted here; clamping and sharing happen later in
            // scoreCohort.
            return Tuple.Create(w, Array.ConvertAll(raw, norm.Invoke));
        }

        internal static double WeightedColumnSum(
            Tuple<double, double[]>[] columns,
            FSharpFunc<double, double> norm, int i)
        {
            // Score for frame i is the sum over columns of that column's weight share times its
            // normalized value at i. Example: shares 0.5 and 0.5 with values 1.0 and 0.4 give 0.7.
            double s = 0.0;
            for (int k = 0; k < columns.Length; k++)
            {
                Tuple<double, double[]> col = columns[k];
                s += norm.Invoke(col.Item1) * col.Item2[i];
            }
            return s;
        }

        // ---- Cohort scoring & weights ----

        /// <summary>
        /// Scores frames jointly: 0..1 where higher is better.
        /// </summary>
        public static double[] scoreCohort(MetricWeights weights, FrameMetrics[] frames)
        {
            // An empty cohort returns an empty array before any column is built.
            if (frames.Length == 0)
            {
                return Array.Empty<double>();
            }
            // Builds six columns, one per metric. The boolean is lowerIsBetter: true for FWHM,
            // HFR, eccentricity and background, false for star count and SNR.
            Tuple<double, double[]>[] structured =
            {
                BuildMetricColumn(frames, weights.Fwhm, true,
                    FwhmSelector.Fwhm2),
                BuildMetricColumn(frames, weights.Hfr, true,
                    HfrSelector.Hfr2),
                BuildMetricColumn(frames, weights.Eccentricity, true,
                    EccentricitySelector.Eccentricity2),
                BuildMetricColumn(frames, weights.StarCount, false,
                    StarCountSelector.StarCount2),
                BuildMetricColumn(frames, weights.Snr, false,
                    SnrSelector.Snr2),
                BuildMetricColumn(frames, weights.Background, true,
                    BackgroundSelector.Background2)
            };
            // Only positive weights count toward the total. Example: weights 2, 1, 1, 1, 1 and -1
            // give a total of 6, so FWHM's share is 2/6 and background's is 0.
            double total = 0.0;
            foreach (Tuple<double, double[]> col in structured)
            {
                total += Math.Max(0, col.Item1);
            }
            // If no weight is positive, every column gets an equal 1/6 share, so the code never
            // divides by a zero or negative total.
            FSharpFunc<double, double> normW = total <= 0.0
                ? new Quality.UniformWeightNormalizer(structured)
                : (FSharpFunc<double, double>)new Quality.WeightShareNormalizer(total);
            // scores[i] belongs to frames[i].
            double[] scores = new double[frames.Length];
            for (int i = 0; i < scores.Length; i++)
            {
                scores[i] = WeightedColumnSum(structured, normW, i);
            }
            return scores;
        }

        /// <summary>
        /// Qualities -> acceptance weights.
        /// </summary>
        public static double[] cohortWeights(
            MetricWeights weights, double floor, FrameMetrics[] frames)
        {
            // Returns one weight per frame, in frame order; an empty frames array gives an empty
            // result.
            return Array.ConvertAll(scoreCohort(weights, frames),
                q => scoreToWeight(floor, q));
        }

        // ---- Objective per-frame quality: projected SNR ----

        /// <summary>
        /// Signal proxy: total flux per star.
        /// </summary>
        internal static FSharpOption<double> FluxPerStar(SourceStats s)
        {
            // Both parts must be present and positive, or the frame gets no signal estimate.
            // Example: total flux 5000 over 50 stars gives 100.
            FSharpOption<double> flux = s.TotalFlux;
            FSharpOption<int> n = s.StarCount;
            if (flux != null && n != null
                && n.Value > 0 && flux.Value > 0)
            {
                return FSharpOption<double>.Some(
                    flux.Value / n.Value);
            }
            return null;
        }

        /// <summary>
        /// Noise proxy: noise MAD scaled by refMad / statMad.
        /// </summary>
        internal static FSharpOption<double> ScaledNoiseMad(
            double refMad, SourceStats s)
        {
            // Reads NoiseMad (held in the local hfr); a missing or non-positive value yields None.
            FSharpOption<double> hfr = s.NoiseMad;
            if (hfr != null && hfr.Value > 0)
            {
                FSharpOption<double> stat = s.StatMad;
                // The scale factor is refMad / StatMad. It falls back to 1.0 when StatMad is
                // missing or not positive, or when refMad is not positive. Example: refMad 2,
                // StatMad 4 and NoiseMad 10 give 0.5 × 10 = 5.
                double r =
                    !(stat != null && stat.Value > 0
                        && refMad > 0)
                        ? 1.0
                        : refMad / stat.Value;
                return FSharpOption<double>.Some(
                    r * hfr.Value);
            }
            return null;
        }

        /// <summary>
        /// Per-frame signal and noise proxies.
        /// </summary>
        public static Tuple<FSharpOption<double>[], FSharpOption<double>[]>
            objectiveSignalNoise(double refMad, SourceStats[] stats)
        {
            // Both arrays have stats.Length entries in frame order. An entry is None wherever that
            // proxy could not be formed.
            return Tuple.Create(
                Array.ConvertAll(stats, FluxPerStar),
                Array.ConvertAll(stats,
                    s => ScaledNoiseMad(refMad, s)));
        }

        /// <summary>
        /// Objective frame weight: signal / noise^2.
        /// </summary>
        internal static FSharpOption<double> ComputeObjectiveWeight(
            FSharpOption<double>[] signals,
            FSharpOption<double>[] noises, int i)
        {
            // signals may be shorter than noises. An index past its end, a None, or a non-positive
            // signal all fall back to 1.0, which makes the weight 1/noise².
            FSharpOption<double> sig =
                i < signals.Length ? signals[i] : null;
            double s = (sig != null && sig.Value > 0)
                ? sig.Value
                : 1.0;
            // noises[i] must exist, since the caller loops over noises, and only a positive noise
            // yields a weight. Example: signal 100 and noise 5 give 100/25 = 4.
            FSharpOption<double> noise = noises[i];
            if (noise != null && noise.Value > 0)
            {
                double n = noise.Value;
                return FSharpOption<double>.Some(
                    s / (n * n));
            }
            return null;
        }

        /// <summary>
        /// Objective quality weights: signal / noise^2, missing
        /// parts take the cohort median; all-missing -> uniform.
        /// </summary>
        public static double[] objectiveWeights(
            FSharpOption<double>[] signals, FSharpOption<double>[] noises)
        {
            // Output length follows noises, not signals; empty noises return an empty array.
            if (noises.Length == 0)
            {
                return Array.Empty<double>();
            }
            FSharpOption<double>[] raw = new FSharpOption<double>[noises.Length];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = ComputeObjectiveWeight(signals, noises, i);
            }
            // Keeps only the weights of frames that got one.
            double[] present = ArrayModule.Choose<FSharpOption<double>, double>(
                OptionPassThrough.Identity,
                raw);
            // Takes the median by sorting and reading index Length/2, which is the upper middle
            // for even counts: weights 4, 1, 3, 2 sort to 1, 2, 3, 4 and give 3. With no weights
            // at all, med is 1.0, so every frame ends up with the same weight.
            double med = present.Length == 0
                ? 1.0
                : ArrayModule.Sort(present)[present.Length / 2];
            // Frames without a weight take med; all other frames keep their own value.
            return Array.ConvertAll(raw,
                x => x == null ? med : x.Value);
        }

        internal static FSharpOption<Tuple<double, double>> ComputeNoiseWeight(
            FSharpOption<double>[] noises, double[] weights, int i)
        {
            FSharpOption<double> n = noises[i];
            // Pairs the noise variance (noise²) with the frame's weight. Returns None when the
            // noise is missing or not positive, so that frame leaves all three sums.
            return (n != null && n.Value > 0)
                ? FSharpOption<Tuple<double, double>>
                    .Some(Tuple.Create(
                        n.Value * n.Value, weights[i]))
                : null;
        }

        /// <summary>
        /// Cohort projected SNR over noise-parts-present columns.
        /// </summary>
        public static double projectedRelativeSnr(
            FSharpOption<double>[] noises, double[] weights)
        {
            // Only indices present in both arrays are used; extra entries in the longer one are
            // ignored.
            FSharpOption<Tuple<double, double>>[] pairs =
                new FSharpOption<Tuple<double, double>>[Math.Min(noises.Length, weights.Length)];
            for (int i = 0; i < pairs.Length; i++)
            {
                pairs[i] = ComputeNoiseWeight(noises, weights, i);
            }
            Tuple<double, double>[] cols =
                ArrayModule.Choose<FSharpOption<Tuple<double, double>>, Tuple<double, double>>(
                    TuplePassThrough.Identity, pairs);
            // No usable frame: returns the neutral 1.0.
            if (cols.Length == 0)
            {
                return 1.0;
            }
            // Computes w = Σ weight, num = Σ weight² × variance and den = Σ 1/variance; the result
            // is w / (√num × √den).
            double w = 0.0;
            foreach (Tuple<double, double> col in cols)
            {
                w += col.Item2;
            }
            double num = 0.0;
            foreach (Tuple<double, double> col in cols)
            {
                num += col.Item2 * col.Item2 * col.Item1;
            }
            double den = 0.0;
            foreach (Tuple<double, double> col in cols)
            {
                den += 1.0 / col.Item1;
            }
            // Any non-positive sum returns 1.0 before the square roots and the division. Negative
            // weights can make w non-positive.
            if (w <= 0 || num <= 0 || den <= 0)
            {
                return 1.0;
            }
            // By the Cauchy–Schwarz inequality, w ≤ √num × √den, with equality when the weights
            // are proportional to 1/variance, so the ratio is at most 1. Example: noises 1 and 2
            // with weights 1 and 1 give w 2, num 5 and den 1.25, for a ratio of 2 / (2.236 ×
            // 1.118) = 0.8; weights 1 and 0.25 give 1.0.
            return Math.Min(1.0, w / Math.Sqrt(num) / Math.Sqrt(den));
        }

        // ---- Per-frame metrics extraction ----

        /// <summary>
        /// Assembles frame metrics from source stats.
        /// </summary>
        public static FrameMetrics frameMetrics(SourceStats s)
        {
            // Widens StarCount from int to double and fills the background slot from StatMedian;
            // TotalFlux, StatMad and NoiseMad are left out.
            return new FrameMetrics(
                s.Fwhm,
                s.Hfr,
                s.Eccentricity,
                s.StarCount == null
                    ? null
                    : FSharpOption<double>.Some(
                        (double)s.StarCount.Value),
                s.Snr,
                s.StatMedian);
        }

        // ---- Standard per-frame quality (reference score) ----

        /// <summary>
        /// Per-frame quality score: high = good.
        /// </summary>
        public static double referenceQualityScore(
            FSharpOption<int> starCount,
            FSharpOption<double> medianFwhm,
            FSharpOption<double> medianEccentricity,
            FSharpOption<double> medianSnr)
        {
            // Needs a positive star count and a positive FWHM, otherwise the score is 0.0. That is
            // the lowest possible score, since every factor below is non-negative.
            if (starCount != null && medianFwhm != null
                && starCount.Value > 0 && medianFwhm.Value > 0)
            {
                int n = starCount.Value;
                double f = medianFwhm.Value;
                // A missing eccentricity counts as 0.5, and any value is floored at 0.01 so the
                // 1/e factor stays finite.
                double e = Math.Max(
                    0.01,
                    medianEccentricity is null
                        ? 0.5
                        : medianEccentricity.Value);
                // A missing SNR counts as 1.0, and a negative SNR is clamped to 0.
                double s = Math.Max(
                    0.0,
                    medianSnr is null ? 1.0 : medianSnr.Value);
                // Score = stars / FWHM / eccentricity × SNR. Example: 100 stars, FWHM 2.5,
                // eccentricity 0.4 and SNR 20 give 100 × 0.4 × 2.5 × 20 = 2000.
                return n * (1.0 / f) * (1.0 / e) * s;
            }
            return 0.0;
        }

    }
}
