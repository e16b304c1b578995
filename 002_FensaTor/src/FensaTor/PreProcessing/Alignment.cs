/*
 * Prepares and checks star-based image alignment. detect reduces an image to one channel,
 * estimates its noise as a median absolute deviation and keeps the brightest accepted star
 * detections. resolveAlignmentTolerances turns user tolerances into a TransformPrior, and
 * assessPlausibility tests a fitted similarity transform against it. BuildExpandingMatch pairs
 * reference stars with target stars through a k-d tree, then buildPairsAndRms scores each pair by
 * its residual. transparencyIndex summarises the flux ratios of the inlier pairs, and the
 * remaining members are hash, comparison and equality helpers for the records used here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Alignment
{
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const double MinAcceptedInlierRatio = 0.3;

    /// <summary>
    /// Residual threshold in pixels: buildPairsAndRms marks a pair as an inlier when its residual
    /// is at most this value, boundary included.
    /// </summary>
    [Literal]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public const double DiagnosticInlierPx = 2.0;

    /// <summary>
    /// Estimates a flux ratio from inlier pairs as exp(median of ln(target/ref)), with the median
    /// absolute deviation of those logs as the spread. Example: ratios 0.5, 1 and 2 give logs
    /// -0.693, 0 and 0.693, so the median is 0 and the result is exp(0) = 1. The deviations sort to
    /// 0, 0.693 and 0.693, so the spread is 0.693, expressed in log units.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<TransparencyResult> transparencyIndex(int minSamples, MatchedPair[] pairs)
    {
        // Only inlier pairs where both fluxes are strictly positive are kept, so the log is always
        // defined and finite.
        double[] data = ArrayModule.Choose<MatchedPair, double>(FuncConvert.FromFunc<MatchedPair, FSharpOption<double>>(p =>
            p.inlier && p.targetFluxValue > 0.0 && p.refFluxValue > 0.0
                ? FSharpOption<double>.Some(Math.Log(p.targetFluxValue / p.refFluxValue))
                : null), pairs);

        // A minSamples of zero or less still demands one sample, so the median index below never
        // reads from an empty array.
        int required = 1 < minSamples ? minSamples : 1;
        if (data.Length < required)
        {
            return null;
        }

        double[] sorted = ArrayModule.Sort<double>(data);
        // For an even count this takes the upper of the two middle values rather than averaging
        // them, unlike medianOf.
        double median = sorted[sorted.Length / 2];

        double[] deviations = new double[data.Length];
        for (int i = 0; i < deviations.Length; i++)
        {
            deviations[i] = Math.Abs(data[i] - median);
        }

        double[] sortedDeviations = ArrayModule.Sort<double>(deviations);
        // The spread uses the same upper-middle rule on the sorted absolute deviations. The count
        // reported in the result is the number of samples that passed the filter, not
        // pairs.Length.
        double spread = sortedDeviations[sortedDeviations.Length / 2];
        return FSharpOption<TransparencyResult>.Some(new TransparencyResult(Math.Exp(median), spread, data.Length));
    }

    /// <summary>
    /// Sorts a copy and averages the two middle values for an even count. The caller must pass a
    /// non-empty array, because length 0 reaches array[-1] and throws.
    /// </summary>
    internal static double medianOf(double[] values)
    {
        double[] array = ArrayModule.Sort<double>(values);
        int num = array.Length / 2;
        if (array.Length % 2 == 0)
        {
            return (array[num - 1] + array[num]) / 2.0;
        }

        return array[num];
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static double madOf(double[] values, double median)
    {
        if (ArrayModule.IsEmpty<double>(values))
        {
            return 0.0;
        }

        double[] deviations = new double[values.Length];
        for (int i = 0; i < deviations.Length; i++)
        {
            deviations[i] = Math.Abs(values[i] - median);
        }

        return medianOf(deviations);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    internal static Stars.DetectedStar[] detectStarsInChannel(double[] values, int width, int height, double mad, DetectionConfig config)
    {
        Stars.CandidateParams candidateParams = new Stars.CandidateParams(config.ks, config.kt, 0.0, double.PositiveInfinity, 3, null);
        Stars.DetectedStar[] candidates = Stars.detectCandidatesWithNoise(values, width, height, mad, candidateParams).Item1;
        Stars.DetectedStar[] accepted = Stars.filterAccepted(new Stars.AcceptanceParams(0.0, config.ku, config.kv, config.kw), candidates);
        // The comparer negates CompareTo so the sort is descending. Truncate keeps all stars when
        // fewer than kx are accepted.
        return ArrayModule.Truncate<Stars.DetectedStar>(config.kx, ArrayModule.SortWith<Stars.DetectedStar>(
            FuncConvert.FromFunc<Stars.DetectedStar, Stars.DetectedStar, int>((a, b) => -a.netFlux.CompareTo(b.netFlux)), accepted));
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static DetectedImage detect(DetectionConfig config, ImageData img)
    {
        double[] channel;
        if (img.channelCount == 1)
        {
            channel = img.pixelData;
        }
        else
        {
            // Multi-channel data is interleaved, so sample i*channelCount is the first channel of
            // pixel i. For example, with 3 channels, pixel 2 reads pixelData[6].
            channel = ArrayModule.Initialize<double>(img.pixelWidth * img.pixelHeight,
                FuncConvert.FromFunc<int, double>(i => img.pixelData[i * img.channelCount]));
        }

        // Median and MAD are taken over every pixel of the channel, stars included, which keeps
        // the noise figure robust to the bright minority.
        double median = medianOf(channel);
        double mad = madOf(channel, median);
        return new DetectedImage(img, detectStarsInChannel(channel, img.pixelWidth, img.pixelHeight, mad, config), mad);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static TransformPrior defaultPrior
    {
        // Read anew on each access. resolveAlignmentTolerances reads it up to three times.
        get
        {
            return global::App.Quality2.AlignmentDefaults.DefaultTransformPrior;
        }
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static TransformPrior resolveAlignmentTolerances(FSharpOption<double> rotationToleranceDeg, FSharpOption<double> scaleTolerancePct, FSharpOption<bool> allowMeridianFlip)
    {
        double minScale;
        double maxScale;
        if (scaleTolerancePct != null)
        {
            // A tolerance given in percent is symmetric about 1. For example, 5 gives a scale
            // window of 0.95 to 1.05.
            double value = scaleTolerancePct.Value;
            minScale = 1.0 - value / 100.0;
            maxScale = 1.0 + value / 100.0;
        }
        else
        {
            minScale = defaultPrior.kd;
            maxScale = defaultPrior.ke;
        }

        double[] rotations;
        if (allowMeridianFlip == null)
        {
            // With no flip setting the rotation list is left empty rather than taken from the
            // default prior. assessPlausibility then reports zero rotation error for any angle.
            rotations = Array.Empty<double>();
        }
        else if (allowMeridianFlip.Value)
        {
            // With a meridian flip allowed, both 0 and 180 degrees are candidate rotations, and
            // the closest one is chosen later.
            rotations = new double[] { 0.0, 180.0 };
        }
        else
        {
            rotations = new double[] { 0.0 };
        }

        return new TransformPrior(minScale, maxScale, rotations, Operators.DefaultArg<double>(rotationToleranceDeg, defaultPrior.kg));
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static PlausibilityVerdict assessPlausibility(TransformPrior prior, SpatialMatch.SimilarityTransform t)
    {
        bool scaleOk = t.pz >= prior.kd && t.pz <= prior.ke;

        double expectedRotation = 0.0;
        double rotationError = 0.0;
        if (!ArrayModule.IsEmpty<double>(prior.kf))
        {
            double[] rotations = prior.kf;
            for (int i = 0; i < rotations.Length; i++)
            {
                // This wraps the angle difference into [-180, 180) before taking its absolute
                // value. Adding 540 keeps the operand positive, because C# % keeps the sign of the
                // dividend. Example: qa = 350 against 0 gives (350 + 540) % 360 - 180 = -10, so
                // the error is 10. Against 180 the error is 170, so 0 wins.
                double error = Math.Abs(((t.qa - rotations[i]) % 360.0 + 540.0) % 360.0 - 180.0);
                // The first candidate always seeds the minimum. Later candidates replace it only
                // when strictly closer, so ties keep the earlier one.
                if (i == 0 || error < rotationError)
                {
                    rotationError = error;
                    expectedRotation = rotations[i];
                }
            }
        }

        // With an empty kf the error stays 0 and the expected rotation stays 0.
        bool rotationOk = rotationError <= prior.kg;
        return new PlausibilityVerdict(scaleOk && rotationOk, scaleOk, rotationOk, expectedRotation, rotationError);
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static Tuple<MatchedPair[], double> buildPairsAndRms(Stars.DetectedStar[] refStars, Stars.DetectedStar[] targetStars, SpatialMatch.SimilarityTransform transform, Tuple<int, int>[] matchedPairs)
    {
        MatchedPair[] pairs = new MatchedPair[matchedPairs.Length];
        for (int i = 0; i < pairs.Length; i++)
        {
            Stars.DetectedStar refStar = refStars[matchedPairs[i].Item1];
            Stars.DetectedStar targetStar = targetStars[matchedPairs[i].Item2];
            Tuple<double, double> projected = SpatialMatch.applyTransform(transform, targetStar.posX, targetStar.posY);
            double residual = Math.Sqrt(Math.Pow(refStar.posX - projected.Item1, 2.0) + Math.Pow(refStar.posY - projected.Item2, 2.0));
            pairs[i] = new MatchedPair(refStar.posX, refStar.posY, targetStar.posX, targetStar.posY, refStar.netFlux, targetStar.netFlux, refStar.background, targetStar.background, residual, residual <= DiagnosticInlierPx);
        }

        // RMS is over all pairs, outliers included, and is 0 when there are none. For example,
        // residuals 1 and 3 give sqrt((1 + 9) / 2) ≈ 2.236.
        double rms = 0.0;
        if (pairs.Length > 0)
        {
            double sumOfSquares = 0.0;
            for (int i = 0; i < pairs.Length; i++)
            {
                sumOfSquares += pairs[i].residualError * pairs[i].residualError;
            }

            rms = Math.Sqrt(sumOfSquares / pairs.Length);
        }

        return new Tuple<MatchedPair[], double>(pairs, rms);
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static Stars.DetectedStar[] capByFlux(int maxStars, Stars.DetectedStar[] stars)
    {
        if (maxStars <= 0 || stars.Length <= maxStars)
        {
            return stars;
        }

        return ArrayModule.Truncate<Stars.DetectedStar>(maxStars, ArrayModule.SortWith<Stars.DetectedStar>(
            FuncConvert.FromFunc<Stars.DetectedStar, Stars.DetectedStar, int>((a, b) => -a.netFlux.CompareTo(b.netFlux)), stars));
    }

    /// <summary>
    /// Folds each field into the running hash with the same mixing step, from inlier back to
    /// refXPos. Changing the order or the set of fields changes every hash, and the set must stay
    /// consistent with equality. The arithmetic wraps on overflow in the default unchecked context.
    /// </summary>
    internal static int HashMatchedPair(IEqualityComparer comp, MatchedPair _this, Unit _unitVar)
    {
        int hash = 0;
        hash = -1640531527 + ((_this.inlier ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        // Double fields are hashed through the supplied comparer, so structural and custom
        // comparers give consistent results.
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.residualError) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.targetBackgroundLevel) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.refBackgroundLevel) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.targetFluxValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.refFluxValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.targetYPos) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.targetXPos) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.refYPos) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.refXPos) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    internal static int HashMatchInfo(IEqualityComparer comp, MatchInfo _this, Unit _unitVar)
    {
        int hash = 0;
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, _this.inlierRatioValue) + ((hash << 6) + (hash >> 2)));
        // Integer counts are added directly as their own hash.
        hash = -1640531527 + (_this.inlierCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.matchedPairCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.trianglesMatchedCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.trianglesFormedCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.propagatedPairCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.anchorPairCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.targetStarCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (_this.refStarCount + ((hash << 6) + (hash >> 2)));
        string name = _this.algorithmName;
        // A null name contributes 0. string.GetHashCode is randomized per process on .NET Core, so
        // these hashes are not stable across runs.
        int nameHash = name == null ? 0 : name.GetHashCode();
        hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    internal static int CompareMatchingParams(MatchingParams _this, MatchingParams obj, Unit _unitVar)
    {
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        int num = _this.la.CompareTo(obj.la);
        if (num != 0)
        {
            return num;
        }

        num = _this.lb.CompareTo(obj.lb);
        if (num != 0)
        {
            return num;
        }

        num = _this.lc.CompareTo(obj.lc);
        if (num != 0)
        {
            return num;
        }

        // ld is compared through IComparable with F#'s generic comparer, so its own structural
        // ordering is used.
        num = _this.ld.CompareTo((object)obj.ld, genericComparer);
        if (num != 0)
        {
            return num;
        }

        return hz(_this, obj, null);
    }

    internal static int CompareMatchingParamsWith(IComparer comp, MatchingParams _this, MatchingParams objTemp, Unit _unitVar)
    {
        int num = _this.la.CompareTo(objTemp.la);
        if (num != 0)
        {
            return num;
        }

        num = _this.lb.CompareTo(objTemp.lb);
        if (num != 0)
        {
            return num;
        }

        num = _this.lc.CompareTo(objTemp.lc);
        if (num != 0)
        {
            return num;
        }

        num = _this.ld.CompareTo((object)objTemp.ld, comp);
        if (num != 0)
        {
            return num;
        }

        return ib(comp, _this, objTemp, null);
    }

    internal static bool EqualsMatchingParams(MatchingParams _this, MatchingParams obj, Unit _unitVar)
    {
        return _this.la == obj.la
            && _this.lb == obj.lb
            && _this.lc == obj.lc
            && _this.ld.Equals(obj.ld)
            && (_this.tolerance == obj.tolerance || (double.IsNaN(_this.tolerance) && double.IsNaN(obj.tolerance)))
            && _this.le == obj.le
            && (_this.lf == obj.lf || (double.IsNaN(_this.lf) && double.IsNaN(obj.lf)))
            && (_this.lg == obj.lg || (double.IsNaN(_this.lg) && double.IsNaN(obj.lg)));
    }

    internal static int CompareDistortionConfig(DistortionConfig _this, DistortionConfig obj, Unit _unitVar)
    {
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        int num = _this.lk.CompareTo((object)obj.lk, genericComparer);
        if (num != 0)
        {
            return num;
        }

        double x = _this.ll;
        double y = obj.ll;
        if (x < y)
        {
            num = -1;
        }
        else if (x > y)
        {
            num = 1;
        }
        else if (x == y)
        {
            num = 0;
        }
        else
        {
            // Reached only when none of <, > or == holds, meaning a NaN is involved. The comparer
            // then decides the order.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, x, y);
        }

        if (num != 0)
        {
            return num;
        }

        x = _this.lm;
        y = obj.lm;
        if (x < y)
        {
            return -1;
        }

        if (x > y)
        {
            return 1;
        }

        if (x == y)
        {
            return 0;
        }

        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, x, y);
    }

    internal static int CompareDistortionConfigWith(IComparer comp, DistortionConfig _this, DistortionConfig objTemp, Unit _unitVar)
    {
        int num = _this.lk.CompareTo((object)objTemp.lk, comp);
        if (num != 0)
        {
            return num;
        }

        double x = _this.ll;
        double y = objTemp.ll;
        if (x < y)
        {
            num = -1;
        }
        else if (x > y)
        {
            num = 1;
        }
        else if (x == y)
        {
            num = 0;
        }
        else
        {
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
        }

        if (num != 0)
        {
            return num;
        }

        x = _this.lm;
        y = objTemp.lm;
        if (x < y)
        {
            return -1;
        }

        if (x > y)
        {
            return 1;
        }

        if (x == y)
        {
            return 0;
        }

        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
    }

    internal static FSharpResult<MatchedImage, AlignmentError> BuildExpandingMatch(Stars.DetectedStar[] refStars, Stars.DetectedStar[] targetStars, DetectedImage detected, string fileName, SpatialMatch.ExpandingMatchResult result, FSharpOption<SpatialMatch.SimilarityTransform> matchValue, Unit _unitVar0)
    {
        SpatialMatch.SimilarityTransform transform = matchValue.Value;
        // The inverse carries reference positions into the target frame so they can be searched in
        // the target k-d tree. The forward transform is used later for the residuals.
        SpatialMatch.SimilarityTransform inverse = SpatialMatch.invertTransform(transform);

        Tuple<Stars.DetectedStar, int>[] points = new Tuple<Stars.DetectedStar, int>[targetStars.Length];
        for (int i = 0; i < points.Length; i++)
        {
            // Each star is stored with its array index so a nearest-neighbour hit can be turned
            // back into a target index.
            points[i] = new Tuple<Stars.DetectedStar, int>(targetStars[i], i);
        }

        SpatialMatch.KdNode kdNode = SpatialMatch.buildKdTree(points);
        List<Tuple<int, int>> list = new List<Tuple<int, int>>();
        for (int j = 0; j < refStars.Length; j++)
        {
            Stars.DetectedStar refStar = refStars[j];
            Tuple<double, double> projected = SpatialMatch.applyTransform(inverse, refStar.posX, refStar.posY);
            FSharpOption<Tuple<Stars.DetectedStar, int, double>> nearest = SpatialMatch.findNearest(kdNode, projected.Item1, projected.Item2);
            // A reference star is paired only when the third component returned by findNearest is
            // below 15.0. Nothing stops two reference stars from pairing with the same target
            // star.
            if (nearest != null && nearest.Value.Item3 < 15.0)
            {
                // The tuple order (ref index, target index) matches what buildPairsAndRms expects.
                list.Add(new Tuple<int, int>(j, nearest.Value.Item2));
            }
        }

        TriangleMatch.AlignmentDiagnostics alignmentDiagnostics = new TriangleMatch.AlignmentDiagnostics(fileName, targetStars.Length, 0, result.qy, 0.0, result.ra, FSharpOption<Tuple<double, double, double, double>>.Some(new Tuple<double, double, double, double>(transform.pw, transform.py, transform.qa, transform.pz)));
        Tuple<int, int>[] matchedPairs = list.ToArray();
        Tuple<MatchedPair[], double> built = buildPairsAndRms(refStars, targetStars, transform, matchedPairs);
        double rms = built.Item2;
        MatchedPair[] pairs = built.Item1;
        int inliers = ArrayModule.Length<MatchedPair>(ArrayModule.Filter<MatchedPair>(FuncConvert.FromFunc<MatchedPair, bool>(p => p.inlier), pairs));
        // The ratio is 0 when nothing paired, which avoids dividing by zero.
        double inlierRatio = pairs.Length > 0 ? (double)inliers / (double)pairs.Length : 0.0;

        MatchInfo info = new MatchInfo("expanding", refStars.Length, targetStars.Length, result.qy, result.qz, 0, 0, pairs.Length, inliers, inlierRatio);
        // The finished match goes through gateInliers, whose result is returned unchanged.
        return gateInliers(new MatchedImage(detected, refStars, matchedPairs, transform, FSharpOption<TriangleMatch.AlignmentDiagnostics>.Some(alignmentDiagnostics), rms, pairs, info));
    }
}
