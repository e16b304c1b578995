/*
 * Aligns one image's detected stars to a reference star set, and defines the records that carry an
 * image and its star catalog. EstimateTransformFromVotes and MatchTrianglesToStars follow the same
 * path. They form triangles from target stars and match them against the reference triangles. They
 * turn those matches into star-to-star votes and thin the votes to a one-to-one set of index
 * pairs. They then fit a similarity transform with RANSAC, falling back to a direct fit over all
 * pairs. MatchTrianglesToStars hands that transform to BuildMatchedImage, which assembles
 * diagnostics, residual pairs and inlier counts. MatchExpanding and MatchExpandingFromSeed instead
 * cap both star lists by flux and run expanding matching, the former retrying from a
 * triangle-derived seed when its first transform is missing or out of scale range. ImageData holds
 * a pixel buffer with field-wise equality, ordering and hashing, and DetectedImage bundles it with
 * the star list and MAD value.
 */
namespace FensaTor.PreProcessing;
using System;
using System.Linq;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Vote = System.Tuple<System.Tuple<int, int>, int>;
using DetectedStar = global::FensaTor.PreProcessing.Stars.DetectedStar;

/// <summary>
/// Source-image alignment: an image's detected stars are matched against a
/// reference star set, either by triangle matching with vote-based
/// star-to-star correspondences refined by RANSAC, or by expanding matching
/// that can be seeded from a known transform.
/// </summary>
public static partial class Alignment
{
/// <summary>
/// Produces a transform from triangle votes alone, without building a MatchedImage. An F# None
/// comes back as null, which is how it reports that no transform could be found.
/// </summary>
internal static FSharpOption<SpatialMatch.SimilarityTransform> EstimateTransformFromVotes(MatchingConfig config, DetectedImage detected, CancellationToken ct, Unit unitVar)
{
    TriangleMatch.Triangle[] triangles = TriangleMatch.formTriangles(detected.detectedStars, config.Parameters.MaxTriangleStars, ct);
    TriangleMatch.TriangleMatchResult[] matches = TriangleMatch.matchTriangles(config.ReferenceTriangles, triangles, config.Parameters.Tolerance, config.Parameters.MinScale, config.Parameters.MaxScale, 10, ct);
    // Each vote pairs a (reference index, target index) key with a count: Item1.Item1 indexes
    // ReferenceStars, Item1.Item2 indexes detectedStars, and Item2 is compared as the vote weight.
    // IsSeedVote decides which votes take part at all.
    Vote[] votes = MapModule.ToArray(TriangleMatch.voteForCorrespondences(matches))
        .Where(vote => IsSeedVote(config, vote))
        .ToArray();

    // These two grouping passes make the correspondences one-to-one. The first keeps the strongest
    // vote per reference key, and the second keeps the strongest of those per target key; because
    // the second pass only removes votes, reference keys stay unique too. Only a strictly higher
    // count replaces the running best, so on a tie the earlier vote wins. Example: A(count 4) and
    // B(6) share a reference key, and B and C(3) share a target key, so the first pass keeps B and
    // C and the second keeps only B.
    Vote[] bestPerReference = votes
        .GroupBy(vote => SeedVoteReferenceKey(vote))
        .Select(group => group.Aggregate((best, next) => next.Item2 > best.Item2 ? next : best))
        .ToArray();
    Vote[] bestVotes = bestPerReference
        .GroupBy(vote => SeedVoteTargetKey(vote))
        .Select(group => group.Aggregate((best, next) => next.Item2 > best.Item2 ? next : best))
        .ToArray();

    // Each point is (refX, refY, targetX, targetY), with the reference position first; the fitting
    // routines receive them in this order.
    Tuple<double, double, double, double>[] points = bestVotes
        .Select(vote =>
        {
            DetectedStar referenceStar = config.ReferenceStars[vote.Item1.Item1];
            DetectedStar targetStar = detected.detectedStars[vote.Item1.Item2];
            return Tuple.Create(referenceStar.posX, referenceStar.posY, targetStar.posX, targetStar.posY);
        })
        .ToArray();

    // With fewer than three correspondences no fit is tried and null (None) is returned. This
    // fixed threshold differs from the MinPairs check used in MatchTrianglesToStars.
    if (points.Length < 3)
    {
        return null;
    }

    // Copies the default RANSAC settings but replaces the scale bounds with the configured
    // MinScale and MaxScale, so the fit is limited to the allowed scale range.
    SpatialMatch.RansacConfig ransacConfig = new SpatialMatch.RansacConfig(SpatialMatch.defaultRansacConfig.Iterations, SpatialMatch.defaultRansacConfig.MinPairs, SpatialMatch.defaultRansacConfig.InlierThreshold, SpatialMatch.defaultRansacConfig.Confidence, config.Parameters.MinScale, config.Parameters.MaxScale);
    FSharpOption<Tuple<SpatialMatch.SimilarityTransform, int>> refined = SpatialMatch.ransacRefineTransform(points, ransacConfig);
    // A null refinement means RANSAC produced no transform. The method then returns the option
    // from estimateTransformFromPairs over all points unchanged, so the result can still be null.
    if (refined != null)
    {
        return FSharpOption<SpatialMatch.SimilarityTransform>.Some(refined.Value.Item1);
    }

    return SpatialMatch.estimateTransformFromPairs(points);
}

/// <summary>
/// Packages a successful triangle match into a MatchedImage. transformOpt must be Some, because its
/// Value is read straight away; the only caller shown checks it for null before calling.
/// </summary>
internal static FSharpResult<MatchedImage, AlignmentError> BuildMatchedImage(MatchingConfig config, string fileName, DetectedImage detected, DetectedStar[] targetStars, TriangleMatch.Triangle[] targetTriangles, TriangleMatch.TriangleMatchResult[] matches, Vote[] sortedVotes, Tuple<int, int>[] matchedPairs, FSharpOption<SpatialMatch.SimilarityTransform> transformOpt, Unit unitVar)
{
    SpatialMatch.SimilarityTransform transform = transformOpt.Value;
    // Percentage of reference triangles that found a match. For example, 45 matches against 300
    // reference triangles gives 15.0. With no reference triangles it is 0 rather than a division
    // by zero.
    double matchPercent = config.ReferenceTriangles.Length > 0
        ? (double)matches.Length / (double)config.ReferenceTriangles.Length * 100.0
        : 0.0;
    // Takes the count of the first entry of sortedVotes, which the caller sorts with
    // CompareVotesDescending; with no votes it is 0.
    int topVotes = sortedVotes.Length > 0 ? sortedVotes[0].Item2 : 0;

    // The transform is recorded in the diagnostics as (OffsetX, OffsetY, Rotation, Scale).
    TriangleMatch.AlignmentDiagnostics diagnostics = new TriangleMatch.AlignmentDiagnostics(
        fileName,
        targetStars.Length,
        targetTriangles.Length,
        matches.Length,
        matchPercent,
        topVotes,
        FSharpOption<Tuple<double, double, double, double>>.Some(Tuple.Create(transform.OffsetX, transform.OffsetY, transform.Rotation, transform.Scale)));

    // buildPairsAndRms turns the index pairs into per-pair records under the transform and also
    // returns an RMS value. Both the pairs and the RMS value go into the MatchedImage.
    Tuple<MatchedPair[], double> pairsAndRms = buildPairsAndRms(config.ReferenceStars, targetStars, transform, matchedPairs);
    MatchedPair[] pairs = pairsAndRms.Item1;
    double rms = pairsAndRms.Item2;
    int inlierCount = pairs.Count(pair => IsInlierPair(pair));

    // The method label is "triangle", and the two zero fields are left unset on this path. The
    // last field is the inlier ratio: for example, 18 inliers among 24 pairs gives 0.75, and with
    // no pairs it is 0 instead of NaN.
    MatchInfo info = new MatchInfo(
        "triangle",
        config.ReferenceStars.Length,
        targetStars.Length,
        0,
        0,
        targetTriangles.Length,
        matches.Length,
        pairs.Length,
        inlierCount,
        pairs.Length > 0 ? (double)inlierCount / (double)pairs.Length : 0.0);

    // The final Result comes from gateInliers rather than from wrapping the MatchedImage in Ok
    // directly.
    return gateInliers(new MatchedImage(detected, config.ReferenceStars, matchedPairs, transform, FSharpOption<TriangleMatch.AlignmentDiagnostics>.Some(diagnostics), rms, pairs, info));
}

/// <summary>
/// Triangle matching that yields a full MatchedImage. It works on the targetStars argument rather
/// than detected.detectedStars, so every target index in the pairs refers to that array.
/// </summary>
internal static FSharpResult<MatchedImage, AlignmentError> MatchTrianglesToStars(MatchingConfig config, string fileName, DetectedImage detected, CancellationToken ct, DetectedStar[] targetStars, Unit unitVar)
{
    TriangleMatch.Triangle[] triangles = TriangleMatch.formTriangles(targetStars, config.Parameters.MaxTriangleStars, ct);
    TriangleMatch.TriangleMatchResult[] matches = TriangleMatch.matchTriangles(config.ReferenceTriangles, triangles, config.Parameters.Tolerance, config.Parameters.MinScale, config.Parameters.MaxScale, 10, ct);
    // The descending sort matters beyond the topVotes diagnostic. GroupBy keeps source order
    // inside each group, and Aggregate keeps the first of equal counts, so ties in the passes
    // below resolve to whichever vote CompareVotesDescending puts first.
    Vote[] sortedVotes = ArrayModule.SortWith(
        FuncConvert.FromFunc<Vote, Vote, int>((left, right) => CompareVotesDescending(left, right)),
        MapModule.ToArray(TriangleMatch.voteForCorrespondences(matches)));
    // IsAcceptedVote plays here the role IsSeedVote plays in EstimateTransformFromVotes.
    Vote[] acceptedVotes = sortedVotes
        .Where(vote => IsAcceptedVote(config, vote))
        .ToArray();

    Vote[] bestPerReference = acceptedVotes
        .GroupBy(vote => VoteReferenceKey(vote))
        .Select(group => group.Aggregate((best, next) => next.Item2 > best.Item2 ? next : best))
        .ToArray();
    Vote[] bestVotes = bestPerReference
        .GroupBy(vote => VoteTargetKey(vote))
        .Select(group => group.Aggregate((best, next) => next.Item2 > best.Item2 ? next : best))
        .ToArray();

    // The pairs hold (reference index, target index) and are passed on unchanged to
    // BuildMatchedImage and to the error count.
    Tuple<int, int>[] matchedPairs = bestVotes
        .Select(vote => Tuple.Create(vote.Item1.Item1, vote.Item1.Item2))
        .ToArray();
    Tuple<double, double, double, double>[] points = matchedPairs
        .Select(pair =>
        {
            DetectedStar referenceStar = config.ReferenceStars[pair.Item1];
            DetectedStar targetStar = targetStars[pair.Item2];
            return Tuple.Create(referenceStar.posX, referenceStar.posY, targetStar.posX, targetStar.posY);
        })
        .ToArray();

    SpatialMatch.RansacConfig ransacConfig = new SpatialMatch.RansacConfig(SpatialMatch.defaultRansacConfig.Iterations, SpatialMatch.defaultRansacConfig.MinPairs, SpatialMatch.defaultRansacConfig.InlierThreshold, SpatialMatch.defaultRansacConfig.Confidence, config.Parameters.MinScale, config.Parameters.MaxScale);
    FSharpOption<SpatialMatch.SimilarityTransform> transformOpt;
    // RANSAC runs only when there are at least MinPairs correspondences. Below that, and also when
    // RANSAC fails, a direct fit over all points is used.
    if (points.Length >= ransacConfig.MinPairs)
    {
        FSharpOption<Tuple<SpatialMatch.SimilarityTransform, int>> refined = SpatialMatch.ransacRefineTransform(points, ransacConfig);
        transformOpt = refined != null
            ? FSharpOption<SpatialMatch.SimilarityTransform>.Some(refined.Value.Item1)
            : SpatialMatch.estimateTransformFromPairs(points);
    }
    else
    {
        transformOpt = SpatialMatch.estimateTransformFromPairs(points);
    }

    if (transformOpt != null)
    {
        return BuildMatchedImage(config, fileName, detected, targetStars, triangles, matches, sortedVotes, matchedPairs, transformOpt, null);
    }

    // Failure reports how many correspondences were available, so a zero count separates having no
    // votes from a fit that failed.
    return FSharpResult<MatchedImage, AlignmentError>.NewError(AlignmentError.NewTransformEstimationFailed(matchedPairs.Length));
}

/// <summary>
/// Expanding match over the image's whole width and height. Cancellation is checked once at the
/// start; after that the token reaches only the triangle seed search.
/// </summary>
internal static FSharpResult<MatchedImage, AlignmentError> MatchExpanding(MatchingConfig config, string fileName, DetectedImage detected, CancellationToken ct, DetectedStar[] targetStars, int width, int height, Unit unitVar)
{
    ct.ThrowIfCancellationRequested();
    // Both lists are cut with capByFlux to MaxStars. cappedImage keeps the original pixels and MAD
    // but only the capped targets, so indices in every later result refer to cappedTargets.
    DetectedStar[] referenceStars = capByFlux(config.Parameters.MaxStars, config.ReferenceStars);
    DetectedStar[] cappedTargets = capByFlux(config.Parameters.MaxStars, targetStars);
    DetectedImage cappedImage = new DetectedImage(detected.imageData, cappedTargets, detected.madValue);

    SpatialMatch.RansacConfig ransacConfig = new SpatialMatch.RansacConfig(SpatialMatch.defaultRansacConfig.Iterations, SpatialMatch.defaultRansacConfig.MinPairs, SpatialMatch.defaultRansacConfig.InlierThreshold, SpatialMatch.defaultRansacConfig.Confidence, config.Parameters.MinScale, config.Parameters.MaxScale);
    // Per-call parameters (anchors, tolerance, minimum matches, scale bounds) are mixed with the
    // library defaults for grid, radii, rounds and inlier ratio. The scale-limited RANSAC settings
    // from above are attached as well.
    SpatialMatch.ExpandingMatchConfig expandingConfig = new SpatialMatch.ExpandingMatchConfig(
        config.Parameters.AnchorCount,
        config.Parameters.AnchorDistribution,
        SpatialMatch.defaultExpandingConfig.GridCells,
        config.Parameters.Tolerance,
        config.Parameters.MinMatches,
        SpatialMatch.defaultExpandingConfig.SeedRadius,
        SpatialMatch.defaultExpandingConfig.ExpansionRadius,
        FSharpOption<SpatialMatch.RansacConfig>.Some(ransacConfig),
        SpatialMatch.defaultExpandingConfig.MaxRounds,
        SpatialMatch.defaultExpandingConfig.MinInlierRatio,
        config.Parameters.MinScale,
        config.Parameters.MaxScale);

    SpatialMatch.ExpandingMatchResult result = SpatialMatch.matchExpanding(referenceStars, cappedTargets, width, height, expandingConfig);
    SpatialMatch.ExpandingMatchResult finalResult;
    FSharpOption<SpatialMatch.SimilarityTransform> found = result.Transform;
    // The unseeded result is kept only if it has a transform whose scale lies inclusively within
    // [MinScale, MaxScale]. For example, with bounds 0.9 to 1.1, a scale of 1.25 triggers the
    // seeded retry.
    if (found != null && found.Value.Scale >= config.Parameters.MinScale && found.Value.Scale <= config.Parameters.MaxScale)
    {
        finalResult = result;
    }
    else
    {
        // The seed comes from triangle matching on the capped image. If it is found, matching
        // restarts from it using the default seed radius. Otherwise the unseeded result is kept as
        // it is, even when it has no usable transform, and left to buildExpandingMatchResult.
        FSharpOption<SpatialMatch.SimilarityTransform> seed = triangleSeedTransform(config, cappedImage, ct);
        finalResult = seed != null
            ? SpatialMatch.matchExpandingFromSeed(referenceStars, cappedTargets, seed.Value, expandingConfig.SeedRadius, expandingConfig)
            : result;
    }

    return buildExpandingMatchResult(referenceStars, cappedTargets, cappedImage, fileName, config.Parameters.AnchorCount, finalResult);
}

/// <summary>
/// Runs only the seeded expanding match, using a transform and radius supplied by the caller. There
/// is no unseeded attempt and no scale check of the result here.
/// </summary>
internal static FSharpResult<MatchedImage, AlignmentError> MatchExpandingFromSeed(MatchingConfig config, SpatialMatch.SimilarityTransform seed, double seedRadius, string fileName, DetectedImage detected, CancellationToken ct, Unit unitVar)
{
    ct.ThrowIfCancellationRequested();
    SpatialMatch.RansacConfig ransacConfig = new SpatialMatch.RansacConfig(SpatialMatch.defaultRansacConfig.Iterations, SpatialMatch.defaultRansacConfig.MinPairs, SpatialMatch.defaultRansacConfig.InlierThreshold, SpatialMatch.defaultRansacConfig.Confidence, config.Parameters.MinScale, config.Parameters.MaxScale);
    // The config's SeedRadius is the default, but the explicit seedRadius argument is what
    // matchExpandingFromSeed receives below.
    SpatialMatch.ExpandingMatchConfig expandingConfig = new SpatialMatch.ExpandingMatchConfig(
        config.Parameters.AnchorCount,
        config.Parameters.AnchorDistribution,
        SpatialMatch.defaultExpandingConfig.GridCells,
        config.Parameters.Tolerance,
        config.Parameters.MinMatches,
        SpatialMatch.defaultExpandingConfig.SeedRadius,
        SpatialMatch.defaultExpandingConfig.ExpansionRadius,
        FSharpOption<SpatialMatch.RansacConfig>.Some(ransacConfig),
        SpatialMatch.defaultExpandingConfig.MaxRounds,
        SpatialMatch.defaultExpandingConfig.MinInlierRatio,
        config.Parameters.MinScale,
        config.Parameters.MaxScale);

    DetectedStar[] referenceStars = capByFlux(config.Parameters.MaxStars, config.ReferenceStars);
    // Unlike MatchExpanding, the targets come from detected.detectedStars and are capped here by
    // flux.
    DetectedStar[] cappedTargets = capByFlux(config.Parameters.MaxStars, detected.detectedStars);
    return buildExpandingMatchResult(
        referenceStars,
        cappedTargets,
        new DetectedImage(detected.imageData, cappedTargets, detected.madValue),
        fileName,
        config.Parameters.AnchorCount,
        SpatialMatch.matchExpandingFromSeed(referenceStars, cappedTargets, seed, seedRadius, expandingConfig));
}

/// <summary>Raw float image data stored as a flat row-major Float64 array. Pixel at (x, y, channel) is at index y * width * channels + x * channels + channel.</summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public sealed class ImageData : global::System.IEquatable<global::FensaTor.PreProcessing.Alignment.ImageData>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::FensaTor.PreProcessing.Alignment.ImageData>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly double[] pixelData;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int pixelWidth;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int pixelHeight;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int channelCount;
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public double[] Pixels
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.pixelData;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int Width
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.pixelWidth;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public int Height
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.pixelHeight;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public int Channels
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.channelCount;
        }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicConstructors | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes, typeof(global::FensaTor.PreProcessing.Alignment.ImageData))]
    public ImageData(double[] pixels, int width, int height, int channels)
    {
        // Nothing checks that the pixel array's length equals width times height times channels.
        // GetPixel indexes the array directly, so a short buffer fails only when it is read.
        this.pixelData = pixels;
        this.pixelWidth = width;
        this.pixelHeight = height;
        this.channelCount = channels;
    }

    public override string ToString()
    {
        // Uses F#'s structured "%+A" formatting, so the printed text includes the field values,
        // pixel array included.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Alignment.ImageData, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.PreProcessing.Alignment.ImageData, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.PreProcessing.Alignment.ImageData>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Ordering itself is done by Alignment.CompareImageData; the other CompareTo overloads route
    /// through this method or through CompareImageDataWith.
    /// </summary>
    public int CompareTo(global::FensaTor.PreProcessing.Alignment.ImageData obj)
    {
        if (this is global::FensaTor.PreProcessing.Alignment.ImageData)
        {
            global::FensaTor.PreProcessing.Alignment.ImageData imageData = this as global::FensaTor.PreProcessing.Alignment.ImageData;
            return global::FensaTor.PreProcessing.Alignment.CompareImageData(imageData, obj, null);
        }

        if (obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int CompareTo(object obj)
    {
        // The as-cast turns any argument that is not an ImageData into null before delegating.
        return this.CompareTo(obj as global::FensaTor.PreProcessing.Alignment.ImageData);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        global::FensaTor.PreProcessing.Alignment.ImageData imageData = obj as global::FensaTor.PreProcessing.Alignment.ImageData;
        if (this is global::FensaTor.PreProcessing.Alignment.ImageData)
        {
            global::FensaTor.PreProcessing.Alignment.ImageData imageData2 = this as global::FensaTor.PreProcessing.Alignment.ImageData;
            return global::FensaTor.PreProcessing.Alignment.CompareImageDataWith(comp, imageData2, obj, imageData, null);
        }

        if (obj as global::FensaTor.PreProcessing.Alignment.ImageData != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this is global::FensaTor.PreProcessing.Alignment.ImageData)
        {
            int num = 0;
            // The hash folds the fields into the running value in the order channels, height,
            // width, then pixels. Each step adds a fixed constant and the field's hash to shifted
            // copies of the previous value. The pixel array is hashed through the given comparer,
            // so its contents, not its reference, affect the hash.
            num = ((-1640531527 + this.channelCount) + ((num << 6) + (num >> 2)));
            num = ((-1640531527 + this.pixelHeight) + ((num << 6) + (num >> 2)));
            num = ((-1640531527 + this.pixelWidth) + ((num << 6) + (num >> 2)));
            num = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(comp, this.pixelData)) + ((num << 6) + (num >> 2)));
            return num;
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(global::FensaTor.PreProcessing.Alignment.ImageData obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this is global::FensaTor.PreProcessing.Alignment.ImageData)
        {
            if (obj is global::FensaTor.PreProcessing.Alignment.ImageData)
            {
                // Two instances are equal only when their pixel arrays compare equal under the
                // caller's comparer and all three dimensions match. The array comparison comes
                // first.
                return (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, this.pixelData, obj.pixelData) && this.pixelWidth == obj.pixelWidth && this.pixelHeight == obj.pixelHeight && this.channelCount == obj.channelCount);
            }

            return false;
        }

        return obj == null;
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        return obj is global::FensaTor.PreProcessing.Alignment.ImageData && this.Equals(obj as global::FensaTor.PreProcessing.Alignment.ImageData, comp);
    }

    public bool Equals(global::FensaTor.PreProcessing.Alignment.ImageData obj)
    {
        if (this is global::FensaTor.PreProcessing.Alignment.ImageData)
        {
            if (obj is global::FensaTor.PreProcessing.Alignment.ImageData)
            {
                global::FensaTor.PreProcessing.Alignment.ImageData imageData = obj as global::FensaTor.PreProcessing.Alignment.ImageData;
                // Same field checks as the comparer overload, but the pixel arrays are compared
                // with F#'s built-in generic equality instead of a supplied comparer.
                return (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double[]>(this.pixelData, imageData.pixelData) && this.pixelWidth == imageData.pixelWidth && this.pixelHeight == imageData.pixelHeight && this.channelCount == imageData.channelCount);
            }

            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        // Returns false for null or for any object that is not an ImageData.
        return obj as global::FensaTor.PreProcessing.Alignment.ImageData != null && this.Equals(obj as global::FensaTor.PreProcessing.Alignment.ImageData);
    }
}

/// <summary>Reads channel <paramref name="ch"/> of the pixel at flat pixel index <paramref name="i"/>.</summary>
internal static double GetPixel(global::FensaTor.PreProcessing.Alignment.ImageData img, int ch, int i)
{
    // The flat index i counts pixels, not array slots, so it is scaled by the channel count. For
    // example, with 3 channels, i = 5 and ch = 1 read element 16.
    return img.pixelData[i * img.channelCount + ch];
}

/// <summary>Detected star catalog for a single image, together with the image data and robust noise estimate used during matching.</summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
public sealed partial class DetectedImage : global::System.IEquatable<global::FensaTor.PreProcessing.Alignment.DetectedImage>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::FensaTor.PreProcessing.Alignment.DetectedImage>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::FensaTor.PreProcessing.Alignment.ImageData imageData;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::FensaTor.PreProcessing.Stars.DetectedStar[] detectedStars;

    /// <summary>
    /// The image's MAD noise value, stored as given and passed through unchanged when
    /// MatchExpanding builds capped copies.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly double madValue;
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public global::FensaTor.PreProcessing.Alignment.ImageData Image
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.imageData;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public global::FensaTor.PreProcessing.Stars.DetectedStar[] Stars
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.detectedStars;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public double MAD
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.madValue;
        }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicConstructors | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes, typeof(global::FensaTor.PreProcessing.Alignment.DetectedImage))]
    public DetectedImage(global::FensaTor.PreProcessing.Alignment.ImageData image, global::FensaTor.PreProcessing.Stars.DetectedStar[] stars, double mAD)
    {
        // The star array is stored by reference, so later changes to the caller's array show
        // through Stars.
        this.imageData = image;
        this.detectedStars = stars;
        this.madValue = mAD;
    }
}
}
