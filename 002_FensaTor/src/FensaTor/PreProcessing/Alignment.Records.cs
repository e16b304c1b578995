/*
 * Defines alignment's immutable records with their hand-written equality, hashing and ordering,
 * and the entry points that choose a matcher. matchingConfig builds the reference side once;
 * matchImage then matches each detected image against it, using triangle matching when AnchorCount
 * is at most 0 and expanding matching otherwise. gateInliers and buildExpandingMatchResult turn a
 * weak or missing transform into an AlignmentError that carries a count. Floating fields are
 * packed into arrays in a fixed order and go through SpatialMatch.equalDoubles, compareDoubles and
 * hashDoubles, so an ordering depends on the order of those arrays.
 */
using System;
using System.Collections;
using System.Threading;
using Microsoft.FSharp.Core;
using Vote = System.Tuple<System.Tuple<int, int>, int>;
using DetectedStar = global::FensaTor.PreProcessing.Stars.DetectedStar;

namespace FensaTor.PreProcessing;

/// <summary>
/// Alignment's records (prior, verdict, detection and matching settings, the matched image and its
/// error), the public matching entry points over the internal Match* bodies, and the vote and
/// comparison helpers the other parts call.
/// </summary>
public static partial class Alignment
{
    /// <summary>What a plausible transform looks like: a scale range, the rotations expected
    /// (empty = any) and the tolerance around them in degrees.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TransformPrior : IEquatable<TransformPrior>, IStructuralEquatable
    {
        /// <summary>
        /// kd, ke, kf and kg hold MinScale, MaxScale, RotationsDeg and RotationToleranceDeg, in
        /// that order.
        /// </summary>
        internal readonly double kd;
        internal readonly double ke;
        /// <summary>
        /// Stored as given, with no copy, so a caller that later changes the array also changes
        /// this prior and its hash.
        /// </summary>
        internal readonly double[] kf;
        internal readonly double kg;

        public TransformPrior(double minScale, double maxScale, double[] rotationsDeg, double rotationToleranceDeg)
        {
            kd = minScale; ke = maxScale; kf = rotationsDeg; kg = rotationToleranceDeg;
        }

        public double MinScale => kd;
        public double MaxScale => ke;
        public double[] RotationsDeg => kf;
        public double RotationToleranceDeg => kg;

        /// <summary>
        /// Adds the structural hash of kf to hashDoubles over kd, ke and kg, then adds a fixed
        /// constant.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) =>
            -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, kf) + SpatialMatch.hashDoubles(comp, new[] { kd, ke, kg }));
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// The comparer argument is not used; the typed Equals decides.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is TransformPrior o && Equals(o);
        /// <summary>
        /// The three doubles go through equalDoubles with the flag true, and kf is compared element
        /// by element; a null obj is unequal.
        /// </summary>
        public bool Equals(TransformPrior obj) =>
            obj != null && SpatialMatch.equalDoubles(new[] { kd, ke, kg }, new[] { obj.kd, obj.ke, obj.kg }, true)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(kf, obj.kf);
        public override bool Equals(object obj) => obj is TransformPrior o && Equals(o);
    }

    /// <summary>
    /// Holds the overall flag, the separate scale and rotation checks, and the expected rotation
    /// and its error. There is no Equals override, so two verdicts are equal only when they are the
    /// same instance.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PlausibilityVerdict
    {
        internal readonly bool plausible;
        internal readonly bool scaleOk;
        internal readonly bool rotationOk;
        internal readonly double expectedRotation;
        internal readonly double rotationError;

        public PlausibilityVerdict(bool plausible, bool scaleOk, bool rotationOk, double expectedRotation, double rotationError)
        {
            this.plausible = plausible; this.scaleOk = scaleOk; this.rotationOk = rotationOk;
            this.expectedRotation = expectedRotation; this.rotationError = rotationError;
        }

        public bool Plausible => plausible;
        public bool ScaleOk => scaleOk;
        public bool RotationOk => rotationOk;
        public double ExpectedRotation => expectedRotation;
        public double RotationError => rotationError;
    }

    /// <summary>Star detection for alignment: threshold in noise sigmas, background box, FWHM range,
    /// smallest roundness accepted, and how many of the brightest stars are kept.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class DetectionConfig
    {
        /// <summary>
        /// ks through kx hold Sigma, BackgroundBox, MinFwhm, MaxFwhm, MinRoundness and MaxStars, in
        /// that order.
        /// </summary>
        internal readonly double ks;
        internal readonly int kt;
        internal readonly double ku;
        internal readonly double kv;
        internal readonly double kw;
        internal readonly int kx;

        public DetectionConfig(double sigma, int backgroundBox, double minFwhm, double maxFwhm, double minRoundness, int maxStars)
        {
            ks = sigma; kt = backgroundBox; ku = minFwhm; kv = maxFwhm; kw = minRoundness; kx = maxStars;
        }

        public double Sigma => ks;
        public int BackgroundBox => kt;
        public double MinFwhm => ku;
        public double MaxFwhm => kv;
        public double MinRoundness => kw;
        public int MaxStars => kx;
    }

    /// <summary>Matching settings. AnchorCount 0 selects triangle matching, otherwise expanding
    /// matching from that many anchors.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MatchingParams : IEquatable<MatchingParams>, IStructuralEquatable, IComparable<MatchingParams>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// la, lb, lc and ld hold the triangle star cap, the star cap, the anchor count and the
        /// distribution; le, lf and lg hold MinMatches, MinScale and MaxScale.
        /// </summary>
        internal readonly int la;
        internal readonly int lb;
        internal readonly int lc;
        internal readonly SpatialMatch.AnchorDistribution ld;
        internal readonly double tolerance;
        internal readonly int le;
        internal readonly double lf;
        internal readonly double lg;

        /// <summary>
        /// No range checks are made; every value is stored exactly as passed.
        /// </summary>
        public MatchingParams(int maxTriangleStars, int maxStars, int anchorCount, SpatialMatch.AnchorDistribution anchorDistribution, double tolerance, int minMatches, double minScale, double maxScale)
        {
            la = maxTriangleStars; lb = maxStars; lc = anchorCount; ld = anchorDistribution;
            this.tolerance = tolerance; le = minMatches; lf = minScale; lg = maxScale;
        }

        public int MaxTriangleStars => la;
        public int MaxStars => lb;
        public int AnchorCount => lc;
        public SpatialMatch.AnchorDistribution AnchorDistribution => ld;
        /// <summary>Relative tolerance on triangle shape (and on anchor distances).</summary>
        public double Tolerance => tolerance;
        /// <summary>Votes a star correspondence needs to be accepted.</summary>
        public int MinMatches => le;
        public double MinScale => lf;
        public double MaxScale => lg;

        /// <summary>
        /// A null argument sorts below any instance; otherwise CompareMatchingParams decides.
        /// </summary>
        public int CompareTo(MatchingParams obj) => obj == null ? 1 : CompareMatchingParams(this, obj, null);
        public int CompareTo(object obj) => CompareTo(obj as MatchingParams);
        /// <summary>
        /// An argument that is not a MatchingParams, including null, makes this instance compare as
        /// greater.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) => obj is MatchingParams o ? CompareMatchingParamsWith(comp, this, o, null) : 1;
        /// <summary>
        /// All eight values are widened into one double array, with ld contributing only its Tag,
        /// so two distributions with the same tag hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) =>
            SpatialMatch.hashDoubles(comp, new[] { la, lb, lc, ld.Tag, tolerance, le, lf, lg });
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(MatchingParams obj) => obj != null && EqualsMatchingParams(this, obj, null);
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as MatchingParams);
        public override bool Equals(object obj) => Equals(obj as MatchingParams);
    }

    /// <summary>Compares the fields after AnchorDistribution: tolerance, MinMatches, MinScale, MaxScale.</summary>
    internal static int hz(MatchingParams _this, MatchingParams obj, Unit _unitVar) => ib(LanguagePrimitives.GenericComparer, _this, obj, null);

    /// <summary>
    /// Tolerance decides first, then le, then lf and lg as a pair. With equal tolerances and
    /// MinMatches of 3 against 5, the result is -1 and the scales are never read.
    /// </summary>
    internal static int ib(IComparer comp, MatchingParams _this, MatchingParams obj, Unit _unitVar)
    {
        int c = SpatialMatch.compareDoubles(comp, new[] { _this.tolerance }, new[] { obj.tolerance });
        if (c != 0) return c;
        c = _this.le.CompareTo(obj.le);
        return c != 0 ? c : SpatialMatch.compareDoubles(comp, new[] { _this.lf, _this.lg }, new[] { obj.lf, obj.lg });
    }

    /// <summary>The reference side of matching: its stars and the triangles formed from them.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MatchingConfig
    {
        /// <summary>
        /// parameters is shared as given; referenceTriangles and referenceStars are the arrays
        /// matchingConfig passes in.
        /// </summary>
        internal readonly MatchingParams parameters;
        internal readonly TriangleMatch.Triangle[] referenceTriangles;
        internal readonly DetectedStar[] referenceStars;

        public MatchingConfig(MatchingParams parameters, TriangleMatch.Triangle[] referenceTriangles, DetectedStar[] referenceStars)
        {
            this.parameters = parameters; this.referenceTriangles = referenceTriangles; this.referenceStars = referenceStars;
        }

        public MatchingParams Parameters => parameters;
        public TriangleMatch.Triangle[] ReferenceTriangles => referenceTriangles;
        public DetectedStar[] ReferenceStars => referenceStars;
    }

    /// <summary>
    /// lk, ll and lm hold Method, MaxResidualPx and OuterRadiusFraction; ordering goes through
    /// CompareDistortionConfig.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class DistortionConfig : IComparable<DistortionConfig>, IComparable, IStructuralComparable
    {
        internal readonly Interpolation.InterpolationMethod lk;
        internal readonly double ll;
        internal readonly double lm;

        public DistortionConfig(Interpolation.InterpolationMethod method, double maxResidualPx, double outerRadiusFraction)
        {
            lk = method; ll = maxResidualPx; lm = outerRadiusFraction;
        }

        public Interpolation.InterpolationMethod Method => lk;
        public double MaxResidualPx => ll;
        public double OuterRadiusFraction => lm;

        /// <summary>
        /// A null argument sorts below any instance.
        /// </summary>
        public int CompareTo(DistortionConfig obj) => obj == null ? 1 : CompareDistortionConfig(this, obj, null);
        public int CompareTo(object obj) => CompareTo(obj as DistortionConfig);
        public int CompareTo(object obj, IComparer comp) => obj is DistortionConfig o ? CompareDistortionConfigWith(comp, this, o, null) : 1;
    }

    /// <summary>An image matched to the reference: the target-to-reference transform, the star pairs
    /// and their residuals.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MatchedImage
    {
        /// <summary>
        /// pairIndices holds (reference, target) index pairs, and pairs holds the matched star
        /// pairs; rms is the residual figure that accompanies the transform.
        /// </summary>
        internal readonly DetectedImage detected;
        internal readonly DetectedStar[] referenceStars;
        internal readonly Tuple<int, int>[] pairIndices;
        internal readonly SpatialMatch.SimilarityTransform transform;
        internal readonly FSharpOption<TriangleMatch.AlignmentDiagnostics> diagnostics;
        internal readonly double rms;
        internal readonly MatchedPair[] pairs;
        internal readonly MatchInfo info;

        public MatchedImage(DetectedImage detected, DetectedStar[] referenceStars, Tuple<int, int>[] pairIndices, SpatialMatch.SimilarityTransform transform, FSharpOption<TriangleMatch.AlignmentDiagnostics> diagnostics, double rms, MatchedPair[] pairs, MatchInfo info)
        {
            this.detected = detected; this.referenceStars = referenceStars; this.pairIndices = pairIndices; this.transform = transform;
            this.diagnostics = diagnostics; this.rms = rms; this.pairs = pairs; this.info = info;
        }

        public DetectedImage Detected => detected;
        public DetectedStar[] ReferenceStars => referenceStars;
        public Tuple<int, int>[] PairIndices => pairIndices;
        public SpatialMatch.SimilarityTransform Transform => transform;
        public FSharpOption<TriangleMatch.AlignmentDiagnostics> Diagnostics => diagnostics;
        public double Rms => rms;
        public MatchedPair[] Pairs => pairs;
        public MatchInfo Info => info;
    }

    /// <summary>TransformEstimationFailed n: no trustworthy transform; n is the pairs (or inliers) there were.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class AlignmentError : IEquatable<AlignmentError>
    {
        /// <summary>
        /// There is only one case, so Tag is always 0 and IsTransformEstimationFailed is always
        /// true; equality and hashing use the count alone.
        /// </summary>
        internal readonly int item;
        private AlignmentError(int item) { this.item = item; }
        /// <summary>
        /// The sole way to construct the value, because the constructor is private.
        /// </summary>
        public static AlignmentError NewTransformEstimationFailed(int item) => new AlignmentError(item);
        public int Tag => 0;
        public bool IsTransformEstimationFailed => true;
        public int Item => item;
        public override string ToString() => "TransformEstimationFailed " + item;
        public bool Equals(AlignmentError obj) => obj != null && obj.item == item;
        public override bool Equals(object obj) => Equals(obj as AlignmentError);
        /// <summary>
        /// The count is its own hash: TransformEstimationFailed 5 hashes to 5.
        /// </summary>
        public override int GetHashCode() => item;
    }

    /// <summary>Reference side for matching: the reference's stars and their triangles.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static MatchingConfig matchingConfig(MatchingParams parameters, DetectedImage reference, CancellationToken ct) =>
        new MatchingConfig(parameters, TriangleMatch.formTriangles(reference.detectedStars, parameters.MaxTriangleStars, ct), reference.detectedStars);

    /// <summary>Matches a detected image to the reference: triangle matching when AnchorCount is 0,
    /// else expanding matching (which falls back to a triangle seed).</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static FSharpResult<MatchedImage, AlignmentError> matchImage(MatchingConfig config, string fileName, DetectedImage detected, CancellationToken ct)
    {
        // Cancellation is checked before either matcher starts.
        ct.ThrowIfCancellationRequested();
        // A negative AnchorCount also picks triangle matching; target stars are first limited by
        // capByFlux to MaxStars.
        if (config.Parameters.AnchorCount <= 0)
            return MatchTrianglesToStars(config, fileName, detected, ct, capByFlux(config.Parameters.MaxStars, detected.detectedStars), null);
        // Expanding matching gets every detected star, with no cap, plus the image's pixel width
        // and height.
        return MatchExpanding(config, fileName, detected, ct, detected.detectedStars, detected.imageData.pixelWidth, detected.imageData.pixelHeight, null);
    }

    /// <summary>Turns a match with fewer than three inliers, or an inlier share below
    /// MinAcceptedInlierRatio, into an error.</summary>
    internal static FSharpResult<MatchedImage, AlignmentError> gateInliers(MatchedImage m) =>
        m.info.inlierCount < 3 || m.info.inlierRatioValue < MinAcceptedInlierRatio
            ? FSharpResult<MatchedImage, AlignmentError>.NewError(AlignmentError.NewTransformEstimationFailed(m.info.inlierCount))
            : FSharpResult<MatchedImage, AlignmentError>.NewOk(m);

    /// <summary>
    /// Seed transform for expanding matching, built from triangle votes; the work happens in
    /// EstimateTransformFromVotes.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static FSharpOption<SpatialMatch.SimilarityTransform> triangleSeedTransform(MatchingConfig config, DetectedImage detected, CancellationToken ct) =>
        EstimateTransformFromVotes(config, detected, ct, null);

    /// <summary>
    /// A missing transform becomes an error whose count is qy plus qz, so 4 and 2 give
    /// TransformEstimationFailed 6.
    /// </summary>
    internal static FSharpResult<MatchedImage, AlignmentError> buildExpandingMatchResult(DetectedStar[] refStars, DetectedStar[] targetStars, DetectedImage detected, string fileName, int anchorCount, SpatialMatch.ExpandingMatchResult result) =>
        result.Transform == null
            ? FSharpResult<MatchedImage, AlignmentError>.NewError(AlignmentError.NewTransformEstimationFailed(result.qy + result.qz))
            : BuildExpandingMatch(refStars, targetStars, detected, fileName, result, result.Transform, null);

    /// <summary>Votes valid for the star lists at hand with at least MinMatches (and 1) votes.</summary>
    internal static bool IsAcceptedVote(MatchingConfig config, Vote vote) =>
        vote.Item2 >= Math.Max(1, config.Parameters.MinMatches) && vote.Item1.Item1 < config.ReferenceStars.Length;

    /// <summary>A seed is built from stronger votes only: at least two, and at least MinMatches.</summary>
    internal static bool IsSeedVote(MatchingConfig config, Vote vote) =>
        vote.Item2 >= Math.Max(2, config.Parameters.MinMatches) && vote.Item1.Item1 < config.ReferenceStars.Length;

    /// <summary>
    /// A vote is ((reference index, target index), count); these return the reference or target
    /// index.
    /// </summary>
    internal static int VoteReferenceKey(Vote vote) => vote.Item1.Item1;
    internal static int VoteTargetKey(Vote vote) => vote.Item1.Item2;
    /// <summary>
    /// Seed votes are keyed by the same two indices as ordinary votes.
    /// </summary>
    internal static int SeedVoteReferenceKey(Vote vote) => VoteReferenceKey(vote);
    internal static int SeedVoteTargetKey(Vote vote) => VoteTargetKey(vote);

    /// <summary>Most votes first; equal counts keep (reference, target) order so the result is stable.</summary>
    internal static int CompareVotesDescending(Vote left, Vote right)
    {
        // Counts are compared right against left so that higher counts sort first. Votes ((2,5),3)
        // and ((1,7),3) tie on count, and (1,7) comes first on its lower reference index.
        int c = right.Item2.CompareTo(left.Item2);
        if (c != 0) return c;
        c = left.Item1.Item1.CompareTo(right.Item1.Item1);
        return c != 0 ? c : left.Item1.Item2.CompareTo(right.Item1.Item2);
    }

    /// <summary>
    /// Used as a filter for pairs marked inlier.
    /// </summary>
    internal static bool IsInlierPair(MatchedPair pair) => pair.inlier;

    /// <summary>
    /// obj is passed both as the untyped and as the typed argument.
    /// </summary>
    internal static int CompareImageData(ImageData _this, ImageData obj, Unit _unitVar) =>
        CompareImageDataWith(LanguagePrimitives.GenericComparer, _this, obj, obj, null);

    /// <summary>
    /// Order: pixel data compared structurally, then width, height and channel count; a null obj
    /// makes this instance greater.
    /// </summary>
    internal static int CompareImageDataWith(IComparer comp, ImageData _this, object objRaw, ImageData obj, Unit _unitVar)
    {
        if (obj == null) return 1;
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _this.pixelData, obj.pixelData);
        if (c != 0) return c;
        c = _this.pixelWidth.CompareTo(obj.pixelWidth);
        if (c != 0) return c;
        c = _this.pixelHeight.CompareTo(obj.pixelHeight);
        return c != 0 ? c : _this.channelCount.CompareTo(obj.channelCount);
    }

    /// <summary>
    /// This fixed order of nine doubles drives every comparison and equality of MatchedPair below,
    /// so reordering it changes how pairs sort.
    /// </summary>
    private static double[] pairValues(MatchedPair p) => new[] { p.refXPos, p.refYPos, p.targetXPos, p.targetYPos, p.refFluxValue, p.targetFluxValue, p.refBackgroundLevel, p.targetBackgroundLevel, p.residualError };

    internal static int CompareMatchedPair(MatchedPair _this, MatchedPair obj, Unit _unitVar) =>
        CompareMatchedPairWithComparer(LanguagePrimitives.GenericComparer, _this, obj, obj, null);

    /// <summary>
    /// When all nine doubles tie, inlier decides, with false before true.
    /// </summary>
    internal static int CompareMatchedPairWithComparer(IComparer comp, MatchedPair _this, object objRaw, MatchedPair obj, Unit _unitVar)
    {
        if (obj == null) return 1;
        int c = SpatialMatch.compareDoubles(comp, pairValues(_this), pairValues(obj));
        return c != 0 ? c : _this.inlier.CompareTo(obj.inlier);
    }

    /// <summary>Equality of every field after RefX (the caller has compared RefX).</summary>
    internal static bool MatchedPairRestEqual(MatchedPair _this, MatchedPair obj, Unit _unitVar) =>
        SpatialMatch.equalDoubles(pairValues(_this), pairValues(obj), true) && _this.inlier == obj.inlier;

    /// <summary>
    /// Same as MatchedPairRestEqual except that equalDoubles gets the flag false.
    /// </summary>
    internal static bool MatchedPairRestEqualWithComparer(MatchedPair _this, MatchedPair obj, Unit _unitVar) =>
        SpatialMatch.equalDoubles(pairValues(_this), pairValues(obj), false) && _this.inlier == obj.inlier;

    internal static int CompareTransparencyResult(TransparencyResult _this, TransparencyResult obj, Unit _unitVar) =>
        CompareTransparencyResultWithComparer(LanguagePrimitives.GenericComparer, _this, obj, null);

    /// <summary>
    /// indexValue and dispersionValue compare first, as a pair, and sampleCount breaks ties.
    /// </summary>
    internal static int CompareTransparencyResultWithComparer(IComparer comp, TransparencyResult _this, TransparencyResult obj, Unit _unitVar)
    {
        int c = SpatialMatch.compareDoubles(comp, new[] { _this.indexValue, _this.dispersionValue }, new[] { obj.indexValue, obj.dispersionValue });
        return c != 0 ? c : _this.sampleCount.CompareTo(obj.sampleCount);
    }

    public sealed partial class MatchInfo
    {
        /// <summary>
        /// Index 0 is algorithmName and the last index is inlierRatioValue; indexes 1 to 8 are the
        /// int counts that the loops below cast, so a new field changes their bounds. The array is
        /// built anew on every read.
        /// </summary>
        private object[] keys => new object[] { algorithmName, refStarCount, targetStarCount, anchorPairCount, propagatedPairCount, trianglesFormedCount, trianglesMatchedCount, matchedPairCount, inlierCount, inlierRatioValue };

        /// <summary>
        /// Uses the %+A format.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MatchInfo, string>, Unit, string, string, MatchInfo>("%+A")).Invoke(this);

        public int CompareTo(object obj, IComparer comp)
        {
            // An argument that is not a MatchInfo, including null, makes this instance greater.
            if (!(obj is MatchInfo o)) return 1;
            // Ordinal comparison of the names first, then counts 1 to 8 in order, then the ratio
            // through compareDoubles.
            int c = string.CompareOrdinal(algorithmName, o.algorithmName);
            if (c != 0) return c;
            object[] a = keys, b = o.keys;
            // Starting at 1 and stopping before Length - 1 skips the name and the ratio; only the
            // casts to int are valid in between.
            for (int i = 1; i < a.Length - 1; i++)
            {
                c = ((int)a[i]).CompareTo((int)b[i]);
                if (c != 0) return c;
            }
            return SpatialMatch.compareDoubles(comp, new[] { inlierRatioValue }, new[] { o.inlierRatioValue });
        }

        public int CompareTo(MatchInfo obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int GetHashCode(IEqualityComparer comp) => HashMatchInfo(comp, this, null);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        private bool countsEqual(MatchInfo o)
        {
            object[] a = keys, b = o.keys;
            // The counts are checked before the name, so a mismatch in any count returns false at
            // once.
            for (int i = 1; i < a.Length - 1; i++) if ((int)a[i] != (int)b[i]) return false;
            return string.Equals(algorithmName, o.algorithmName);
        }

        /// <summary>
        /// This overload uses == on the ratio, so two NaN ratios are unequal here, while
        /// Equals(MatchInfo) below treats them as equal.
        /// </summary>
        public bool Equals(MatchInfo obj, IEqualityComparer comp) =>
            obj != null && countsEqual(obj) && inlierRatioValue == obj.inlierRatioValue;

        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as MatchInfo, comp);

        /// <summary>
        /// Two NaN ratios count as equal here, since == alone would reject them.
        /// </summary>
        public bool Equals(MatchInfo obj) =>
            obj != null && countsEqual(obj)
            && (inlierRatioValue == obj.inlierRatioValue || (double.IsNaN(inlierRatioValue) && double.IsNaN(obj.inlierRatioValue)));

        public override bool Equals(object obj) => Equals(obj as MatchInfo);
    }
}
