using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using DetectedStar = global::FensaTor.PreProcessing.Stars.DetectedStar;
using T4 = System.Tuple<double, double, double, double>;

namespace FensaTor.PreProcessing;

/// <summary>
/// Similarity transforms between star lists (target frame → reference frame), their least-squares
/// and RANSAC fits from (refX, refY, tgtX, tgtY) pairs, a 2-d kd-tree, and expanding matching that
/// grows a match from a few bright anchors (or from a seed transform) over the whole star list.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class SpatialMatch
{
    /// <summary>x' = A·x − B·y + OffsetX, y' = B·x + A·y + OffsetY with A = Scale·cos(Rotation),
    /// B = Scale·sin(Rotation); Rotation in degrees. Identity is (1, 1, 0, 0, 0, 0).</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SimilarityTransform : IEquatable<SimilarityTransform>, IStructuralEquatable, IComparable<SimilarityTransform>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Constructor order is scale, a, b, rotation, offsetX, offsetY. applyTransform reads only
        /// A, B and the offsets, while the scale bounds read Scale.
        /// </summary>
        internal readonly double pz;
        internal readonly double px;
        internal readonly double qb;
        internal readonly double qa;
        internal readonly double pw;
        internal readonly double py;

        public SimilarityTransform(double scale, double a, double b, double rotation, double offsetX, double offsetY)
        {
            pz = scale; px = a; qb = b; qa = rotation; pw = offsetX; py = offsetY;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public double Scale => pz;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public double A => px;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public double B => qb;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public double Rotation => qa;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public double OffsetX => pw;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public double OffsetY => py;

        /// <summary>
        /// The order matches field indices 0 to 5. Comparison and hashing walk it in this order, so
        /// Scale decides ordering first.
        /// </summary>
        internal double[] Values => new[] { pz, px, qb, qa, pw, py };

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SimilarityTransform, string>, Unit, string, string, SimilarityTransform>("%+A")).Invoke(this);

        /// <summary>
        /// Any other type, including null, compares as greater.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) => obj is SimilarityTransform o ? compareDoubles(comp, Values, o.Values) : 1;
        public int CompareTo(SimilarityTransform obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int GetHashCode(IEqualityComparer comp) => hashDoubles(comp, Values);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Comparer equality passes nanEqual false, so a transform with a NaN field is unequal to
        /// itself here but equal through Equals(SimilarityTransform).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is SimilarityTransform o && equalDoubles(Values, o.Values, false);
        public bool Equals(SimilarityTransform obj) => obj != null && equalDoubles(Values, obj.Values, true);
        public override bool Equals(object obj) => obj is SimilarityTransform o && Equals(o);
    }

    /// <summary>F# record ordering of double fields: the first non-zero comparison wins; NaN goes to the comparer.</summary>
    internal static int compareDoubles(IComparer comp, double[] x, double[] y)
    {
        for (int i = 0; i < x.Length; i++)
        {
            // The comparer is consulted only when none of <, > or == holds, which happens only
            // with a NaN.
            int c = x[i] < y[i] ? -1 : x[i] > y[i] ? 1 : x[i] == y[i] ? 0
                : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x[i], y[i]);
            if (c != 0) return c;
        }
        return 0;
    }

    internal static int hashDoubles(IEqualityComparer comp, double[] values)
    {
        int hash = 0;
        // Fields are folded from last to first. Reordering Values changes every hash.
        for (int i = values.Length - 1; i >= 0; i--)
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, values[i]) + ((hash << 6) + (hash >> 2)));
        return hash;
    }

    /// <summary>Plain equality (nanEqual) counts NaN = NaN, comparer equality does not, as F# records do.</summary>
    internal static bool equalDoubles(double[] x, double[] y, bool nanEqual)
    {
        for (int i = 0; i < x.Length; i++)
            if (!(x[i] == y[i] || (nanEqual && double.IsNaN(x[i]) && double.IsNaN(y[i])))) return false;
        return true;
    }

    /// <summary>Builds the transform from its linear part (a, b) and offsets, deriving scale and rotation.</summary>
    internal static SimilarityTransform fromLinear(double a, double b, double offsetX, double offsetY) =>
        new SimilarityTransform(Math.Sqrt(a * a + b * b), a, b, Math.Atan2(b, a) * 180.0 / Math.PI, offsetX, offsetY);

    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static Tuple<double, double> applyTransform(SimilarityTransform t, double x, double y) =>
        new Tuple<double, double>(t.px * x - t.qb * y + t.pw, t.qb * x + t.px * y + t.py);

    public static SimilarityTransform invertTransform(SimilarityTransform t)
    {
        // n is Scale squared. The inverse linear part is (A, −B)/n, and the offsets are the
        // forward offsets mapped back through it with their sign flipped.
        double n = t.px * t.px + t.qb * t.qb;
        double a = t.px / n;
        double b = -t.qb / n;
        return fromLinear(a, b, -(a * t.pw - b * t.py), -(b * t.pw + a * t.py));
    }

    /// <summary>Least-squares similarity mapping each pair's target point (Item3, Item4) onto its
    /// reference point (Item1, Item2). None with fewer than two pairs or coincident target points.</summary>
    public static FSharpOption<SimilarityTransform> estimateTransformFromPairs(T4[] pairs)
    {
        // Two pairs are the fewest that fix scale, rotation and both offsets.
        if (pairs.Length < 2) return null;
        double rx = 0, ry = 0, tx = 0, ty = 0;
        foreach (T4 p in pairs) { rx += p.Item1; ry += p.Item2; tx += p.Item3; ty += p.Item4; }
        // Working on coordinates centred on the two centroids removes the offsets from the fit.
        rx /= pairs.Length; ry /= pairs.Length; tx /= pairs.Length; ty /= pairs.Length;
        double sxx = 0, sa = 0, sb = 0;
        foreach (T4 p in pairs)
        {
            double px = p.Item3 - tx, py = p.Item4 - ty, qx = p.Item1 - rx, qy = p.Item2 - ry;
            // The closed form is a = Σ p·q / Σ|p|² and b = Σ p×q / Σ|p|². Example: targets
            // (0,0),(1,0) onto refs (0,0),(0,2) give sxx 0.5, sa 0, sb 1, so a = 0, b = 2 (Scale
            // 2, Rotation 90, offsets 0).
            sxx += px * px + py * py;
            sa += px * qx + py * qy;
            sb += px * qy - py * qx;
        }
        // Written as a negated > so a NaN sum also yields None, as do coincident target points.
        if (!(sxx > 1e-12)) return null;
        double a = sa / sxx, b = sb / sxx;
        // The offsets make the target centroid land exactly on the reference centroid.
        return FSharpOption<SimilarityTransform>.Some(fromLinear(a, b, rx - (a * tx - b * ty), ry - (b * tx + a * ty)));
    }

    internal static double pairResidual(SimilarityTransform t, T4 p)
    {
        // The residual is measured in reference coordinates.
        Tuple<double, double> q = applyTransform(t, p.Item3, p.Item4);
        return Math.Sqrt((q.Item1 - p.Item1) * (q.Item1 - p.Item1) + (q.Item2 - p.Item2) * (q.Item2 - p.Item2));
    }

    /// <summary>
    /// RANSAC settings for ransacRefineTransform. MinScale and MaxScale bound each hypothesis's
    /// Scale.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class RansacConfig : IEquatable<RansacConfig>, IStructuralEquatable
    {
        internal readonly int iterations;
        internal readonly int minPairs;
        internal readonly double inlierThreshold;
        internal readonly double confidence;
        internal readonly double minScale;
        internal readonly double maxScale;

        public RansacConfig(int iterations, int minPairs, double inlierThreshold, double confidence, double minScale, double maxScale)
        {
            this.iterations = iterations; this.minPairs = minPairs; this.inlierThreshold = inlierThreshold;
            this.confidence = confidence; this.minScale = minScale; this.maxScale = maxScale;
        }

        /// <summary>Number of two-pair hypotheses tried (all of them when fewer exist).</summary>
        public int Iterations => iterations;
        /// <summary>Fewest inliers a consensus needs.</summary>
        public int MinPairs => minPairs;
        /// <summary>Residual in reference pixels up to which a pair is an inlier.</summary>
        public double InlierThreshold => inlierThreshold;
        /// <summary>Smallest share of all pairs that must agree before the consensus is trusted.</summary>
        public double Confidence => confidence;
        public double MinScale => minScale;
        public double MaxScale => maxScale;

        /// <summary>
        /// The ints are widened to double so the shared helpers can compare and hash them.
        /// </summary>
        internal double[] Values => new[] { iterations, minPairs, inlierThreshold, confidence, minScale, maxScale };
        public int GetHashCode(IEqualityComparer comp) => hashDoubles(comp, Values);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(object obj, IEqualityComparer comp) => obj is RansacConfig o && equalDoubles(Values, o.Values, false);
        public bool Equals(RansacConfig obj) => obj != null && equalDoubles(Values, obj.Values, true);
        public override bool Equals(object obj) => obj is RansacConfig o && Equals(o);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static RansacConfig defaultRansacConfig => global::App.Quality2.DefaultMatchConfigs.RansacDefaults;

    /// <summary>RANSAC over two-pair hypotheses, then a least-squares refit on the inliers of the best
    /// one. Returns the refit and its inlier count, or None when no consensus of MinPairs (and
    /// Confidence × all pairs) within the scale bounds exists.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<Tuple<SimilarityTransform, int>> ransacRefineTransform(T4[] pairs, RansacConfig config)
    {
        int n = pairs.Length;
        if (n < 2) return null;
        // Every two-pair hypothesis when there are no more than Iterations of them, else a
        // reproducible random draw of Iterations.
        List<Tuple<int, int>> draws = new List<Tuple<int, int>>();
        // The arithmetic is in long because n·(n−1) overflows int once n passes about 46,000.
        if ((long)n * (n - 1) / 2 <= config.Iterations)
        {
            for (int i = 0; i < n; i++) for (int j = i + 1; j < n; j++) draws.Add(new Tuple<int, int>(i, j));
        }
        else
        {
            // Seeding with n makes the same pair count always give the same draws, so results
            // repeat run to run.
            Random random = new Random(n);
            for (int k = 0; k < config.Iterations; k++)
            {
                // j is drawn from n−1 values and shifted past i, so i ≠ j always. The same pair
                // may still be drawn more than once.
                int i = random.Next(n), j = random.Next(n - 1);
                draws.Add(new Tuple<int, int>(i, j >= i ? j + 1 : j));
            }
        }
        int bestCount = 0;
        double bestError = double.PositiveInfinity;
        bool[] best = null;
        foreach (Tuple<int, int> draw in draws)
        {
            FSharpOption<SimilarityTransform> h = estimateTransformFromPairs(new[] { pairs[draw.Item1], pairs[draw.Item2] });
            if (h == null || h.Value.Scale < config.MinScale || h.Value.Scale > config.MaxScale) continue;
            bool[] inl = new bool[n];
            int count = 0;
            double error = 0.0;
            for (int m = 0; m < n; m++)
            {
                double r = pairResidual(h.Value, pairs[m]);
                if (r <= config.InlierThreshold) { inl[m] = true; count++; error += r; }
            }
            // Equal counts are decided by the smaller summed residual. The strict < keeps the
            // earlier draw on a full tie.
            if (count > bestCount || (count == bestCount && error < bestError)) { bestCount = count; bestError = error; best = inl; }
        }
        // At least two inliers are always required, whatever MinPairs says. Example: 20 pairs with
        // Confidence 0.5 need 10.
        if (best == null || bestCount < Math.Max(2, config.MinPairs) || bestCount < config.Confidence * n) return null;
        // Refit on the consensus and take in the pairs it now explains, twice at most.
        for (int round = 0; round < 2; round++)
        {
            List<T4> chosen = new List<T4>();
            for (int m = 0; m < n; m++) if (best[m]) chosen.Add(pairs[m]);
            FSharpOption<SimilarityTransform> fit = estimateTransformFromPairs(chosen.ToArray());
            // None here only when all consensus target points coincide.
            if (fit == null) return null;
            int count = 0;
            bool[] inl = new bool[n];
            for (int m = 0; m < n; m++) if (pairResidual(fit.Value, pairs[m]) <= config.InlierThreshold) { inl[m] = true; count++; }
            // The refit stops after the second round, or as soon as it explains fewer pairs. The
            // reported count never falls below the consensus count.
            if (round == 1 || count < bestCount)
                return FSharpOption<Tuple<SimilarityTransform, int>>.Some(new Tuple<SimilarityTransform, int>(fit.Value, Math.Max(count, bestCount)));
            best = inl; bestCount = count;
        }
        return null;
    }

    /// <summary>Where anchors are taken from: Center takes the brightest stars inside the central
    /// GridCells fraction of the frame.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class AnchorDistribution : IEquatable<AnchorDistribution>, IStructuralEquatable, IComparable<AnchorDistribution>, IComparable, IStructuralComparable
    {
        internal readonly int _tag;
        /// <summary>
        /// Center is the only case, so Tag is always 0.
        /// </summary>
        private AnchorDistribution(int tag) { _tag = tag; }
        public static AnchorDistribution Center { get; } = new AnchorDistribution(0);
        public int Tag => _tag;
        public bool IsCenter => _tag == 0;
        public override string ToString() => "Center";
        public int CompareTo(AnchorDistribution obj) => obj == null ? 1 : _tag.CompareTo(obj._tag);
        public int CompareTo(object obj) => CompareTo(obj as AnchorDistribution);
        public int CompareTo(object obj, IComparer comp) => CompareTo(obj as AnchorDistribution);
        public int GetHashCode(IEqualityComparer comp) => _tag;
        public override int GetHashCode() => _tag;
        public bool Equals(AnchorDistribution obj) => obj != null && obj._tag == _tag;
        public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as AnchorDistribution);
        public override bool Equals(object obj) => Equals(obj as AnchorDistribution);
    }

    /// <summary>
    /// Settings for matchExpanding, matchExpandingFromSeed and expand.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ExpandingMatchConfig
    {
        internal readonly int anchorCount;
        internal readonly AnchorDistribution anchorDistribution;
        /// <summary>
        /// anchorsOf clamps this to 0–1.
        /// </summary>
        internal readonly double gridCells;
        internal readonly double tolerance;
        internal readonly int minMatches;
        internal readonly double seedRadius;
        internal readonly double expansionRadius;
        /// <summary>
        /// None means expand fits by plain least squares only.
        /// </summary>
        internal readonly FSharpOption<RansacConfig> ransac;
        internal readonly int maxRounds;
        internal readonly double minInlierRatio;
        internal readonly double minScale;
        internal readonly double maxScale;

        public ExpandingMatchConfig(int anchorCount, AnchorDistribution anchorDistribution, double gridCells, double tolerance, int minMatches, double seedRadius, double expansionRadius, FSharpOption<RansacConfig> ransac, int maxRounds, double minInlierRatio, double minScale, double maxScale)
        {
            this.anchorCount = anchorCount; this.anchorDistribution = anchorDistribution; this.gridCells = gridCells;
            this.tolerance = tolerance; this.minMatches = minMatches; this.seedRadius = seedRadius;
            this.expansionRadius = expansionRadius; this.ransac = ransac; this.maxRounds = maxRounds;
            this.minInlierRatio = minInlierRatio; this.minScale = minScale; this.maxScale = maxScale;
        }

        /// <summary>Brightest stars per list that anchor hypotheses are built from.</summary>
        public int AnchorCount => anchorCount;
        public AnchorDistribution AnchorDistribution => anchorDistribution;
        /// <summary>Share of the frame (centred) that anchors are taken from.</summary>
        public double GridCells => gridCells;
        /// <summary>Relative tolerance on anchor distances when an anchor pair is checked.</summary>
        public double Tolerance => tolerance;
        /// <summary>Anchors, beyond the two a hypothesis is built from, that must agree with it.</summary>
        public int MinMatches => minMatches;
        /// <summary>Search radius (px) of the first round around a seed transform.</summary>
        public double SeedRadius => seedRadius;
        /// <summary>Search radius (px) of the expansion rounds.</summary>
        public double ExpansionRadius => expansionRadius;
        public FSharpOption<RansacConfig> Ransac => ransac;
        /// <summary>
        /// expand runs at most Max(1, MaxRounds) + 1 rounds.
        /// </summary>
        public int MaxRounds => maxRounds;
        /// <summary>Share of the matched pairs the final transform must explain.</summary>
        public double MinInlierRatio => minInlierRatio;
        /// <summary>
        /// The scale bounds check anchor distance ratios and every refit in expand.
        /// </summary>
        public double MinScale => minScale;
        public double MaxScale => maxScale;
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static ExpandingMatchConfig defaultExpandingConfig => global::App.Quality2.DefaultMatchConfigs.ExpandingDefaults;

    /// <summary>
    /// Transform is None when the match failed. The counts are reported either way.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ExpandingMatchResult
    {
        internal readonly FSharpOption<SimilarityTransform> transform;
        internal readonly int qy;
        internal readonly int qz;
        internal readonly int ra;

        public ExpandingMatchResult(FSharpOption<SimilarityTransform> transform, int anchorPairs, int propagatedPairs, int anchorVotes)
        {
            this.transform = transform; qy = anchorPairs; qz = propagatedPairs; ra = anchorVotes;
        }

        public FSharpOption<SimilarityTransform> Transform => transform;
        /// <summary>Anchor correspondences the transform was first built from.</summary>
        public int AnchorPairs => qy;
        /// <summary>Pairs added by the expansion rounds.</summary>
        public int PropagatedPairs => qz;
        /// <summary>Anchors that agreed with the winning hypothesis.</summary>
        public int AnchorVotes => ra;
    }

    /// <summary>2-d kd-tree node over stars with their list index; null is the empty tree.</summary>
    [Serializable]
    public sealed class KdNode
    {
        internal readonly Tuple<DetectedStar, int> point;
        internal readonly int axis;
        internal readonly KdNode left;
        internal readonly KdNode right;

        public KdNode(Tuple<DetectedStar, int> point, int axis, KdNode left, KdNode right)
        {
            this.point = point; this.axis = axis; this.left = left; this.right = right;
        }
    }

    /// <summary>
    /// The input is cloned because buildKd sorts in place, which leaves the caller's order intact.
    /// </summary>
    public static KdNode buildKdTree(Tuple<DetectedStar, int>[] points) => buildKd((Tuple<DetectedStar, int>[])points.Clone(), 0, points.Length, 0);

    private static KdNode buildKd(Tuple<DetectedStar, int>[] pts, int lo, int hi, int depth)
    {
        if (hi <= lo) return null;
        int axis = depth % 2;
        // Each level sorts its sub-range on the axis that alternates with depth. The median at mid
        // splits it, and equal coordinates may fall on either side.
        Array.Sort(pts, lo, hi - lo, Comparer<Tuple<DetectedStar, int>>.Create((p, q) =>
            axis == 0 ? p.Item1.posX.CompareTo(q.Item1.posX) : p.Item1.posY.CompareTo(q.Item1.posY)));
        int mid = (lo + hi) / 2;
        return new KdNode(pts[mid], axis, buildKd(pts, lo, mid, depth + 1), buildKd(pts, mid + 1, hi, depth + 1));
    }

    /// <summary>Nearest star to (x, y): the star, its index and the distance.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpOption<Tuple<DetectedStar, int, double>> findNearest(KdNode tree, double x, double y)
    {
        KdNode best = null;
        double bestD2 = double.PositiveInfinity;
        void Visit(KdNode node)
        {
            if (node == null) return;
            DetectedStar s = node.point.Item1;
            double dx = s.posX - x, dy = s.posY - y, d2 = dx * dx + dy * dy;
            // Strict < keeps the first node found at equal distance.
            if (d2 < bestD2) { bestD2 = d2; best = node; }
            double diff = node.axis == 0 ? x - s.posX : y - s.posY;
            // Search the query's side of the split first. A query on the split line goes right.
            Visit(diff < 0 ? node.left : node.right);
            // Search the far side only if the split line is closer than the best star so far.
            if (diff * diff < bestD2) Visit(diff < 0 ? node.right : node.left);
        }
        Visit(tree);
        // An empty tree gives None.
        return best == null ? null : FSharpOption<Tuple<DetectedStar, int, double>>.Some(new Tuple<DetectedStar, int, double>(best.point.Item1, best.point.Item2, Math.Sqrt(bestD2)));
    }

    /// <summary>Indices of up to AnchorCount brightest stars inside the central GridCells share of the frame.</summary>
    internal static int[] anchorsOf(DetectedStar[] stars, int w, int h, ExpandingMatchConfig config)
    {
        // These are the half-widths of the central box. Example: w = 4000 and GridCells 0.5 give
        // fx = 1000, so x must lie in 1000–3000.
        double fx = Math.Clamp(config.GridCells, 0.0, 1.0) * w / 2.0, fy = Math.Clamp(config.GridCells, 0.0, 1.0) * h / 2.0;
        List<int> inside = new List<int>();
        for (int i = 0; i < stars.Length; i++)
            if (Math.Abs(stars[i].posX - w / 2.0) <= fx && Math.Abs(stars[i].posY - h / 2.0) <= fy) inside.Add(i);
        // With fewer than three stars inside, all stars are used instead.
        if (inside.Count < 3) { inside.Clear(); for (int i = 0; i < stars.Length; i++) inside.Add(i); }
        // Sorted brightest first. List.Sort is unstable, so stars of equal flux have no set order.
        inside.Sort((i, j) => -stars[i].netFlux.CompareTo(stars[j].netFlux));
        return inside.GetRange(0, Math.Min(config.AnchorCount, inside.Count)).ToArray();
    }

    /// <summary>Unseeded expanding match: every pair of reference anchors against every pair of target
    /// anchors gives a hypothesis; the one most other anchors agree with is expanded.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    public static ExpandingMatchResult matchExpanding(DetectedStar[] refStars, DetectedStar[] targetStars, int w, int h, ExpandingMatchConfig config)
    {
        int[] ra = anchorsOf(refStars, w, h, config);
        int[] ta = anchorsOf(targetStars, w, h, config);
        Tuple<DetectedStar, int>[] refAnchorPts = new Tuple<DetectedStar, int>[ra.Length];
        for (int i = 0; i < ra.Length; i++) refAnchorPts[i] = new Tuple<DetectedStar, int>(refStars[ra[i]], ra[i]);
        KdNode refAnchors = buildKdTree(refAnchorPts);
        SimilarityTransform best = null;
        int bestVotes = 0;
        for (int i = 0; i < ra.Length; i++)
            for (int j = i + 1; j < ra.Length; j++)
            {
                DetectedStar r1 = refStars[ra[i]], r2 = refStars[ra[j]];
                double dr = Math.Sqrt(Math.Pow(r1.posX - r2.posX, 2) + Math.Pow(r1.posY - r2.posY, 2));
                // Target pairs are tried in both orders because the order decides which target
                // goes to r1. One order suffices for the reference pair.
                for (int k = 0; k < ta.Length; k++)
                    for (int l = 0; l < ta.Length; l++)
                    {
                        if (k == l) continue;
                        DetectedStar t1 = targetStars[ta[k]], t2 = targetStars[ta[l]];
                        double dt = Math.Sqrt(Math.Pow(t1.posX - t2.posX, 2) + Math.Pow(t1.posY - t2.posY, 2));
                        // dr/dt is the scale the hypothesis implies. Checking it first skips the
                        // fit, and dt ≤ 0 skips coincident anchors.
                        if (dt <= 0 || dr / dt < config.MinScale || dr / dt > config.MaxScale) continue;
                        FSharpOption<SimilarityTransform> hyp = estimateTransformFromPairs(new[] {
                            new T4(r1.posX, r1.posY, t1.posX, t1.posY), new T4(r2.posX, r2.posY, t2.posX, t2.posY) });
                        if (hyp == null) continue;
                        // The vote radius grows with anchor separation but is at least 1 px.
                        // Example: Tolerance 0.01 and dr 300 give 3 px.
                        double radius = Math.Max(config.Tolerance * dr, 1.0);
                        int votes = 0;
                        foreach (int t in ta)
                        {
                            Tuple<double, double> p = applyTransform(hyp.Value, targetStars[t].posX, targetStars[t].posY);
                            FSharpOption<Tuple<DetectedStar, int, double>> near = findNearest(refAnchors, p.Item1, p.Item2);
                            if (near != null && near.Value.Item3 <= radius) votes++;
                        }
                        // The strict > keeps the first hypothesis among ties.
                        if (votes > bestVotes) { bestVotes = votes; best = hyp.Value; }
                    }
            }
        if (best == null || bestVotes < config.MinMatches + 2)
            return new ExpandingMatchResult(null, 0, 0, bestVotes);
        // The first round already uses ExpansionRadius. Both anchorPairs and anchorVotes are the
        // winning vote count.
        return expand(refStars, targetStars, best, config.ExpansionRadius, config, bestVotes, bestVotes);
    }

    /// <summary>Expanding match started from a known transform: the first round searches seedRadius
    /// around each projected target star.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    public static ExpandingMatchResult matchExpandingFromSeed(DetectedStar[] refStars, DetectedStar[] targetStars, SimilarityTransform seed, double seedRadius, ExpandingMatchConfig config) =>
        expand(refStars, targetStars, seed, seedRadius, config, 0, 0);

    /// <summary>Rounds of nearest-neighbour pairing (one-to-one, closest first) and refitting, until
    /// the pair set stops growing or MaxRounds is reached.</summary>
    internal static ExpandingMatchResult expand(DetectedStar[] refStars, DetectedStar[] targetStars, SimilarityTransform start, double firstRadius, ExpandingMatchConfig config, int anchorPairs, int anchorVotes)
    {
        Tuple<DetectedStar, int>[] refPts = new Tuple<DetectedStar, int>[refStars.Length];
        for (int i = 0; i < refStars.Length; i++) refPts[i] = new Tuple<DetectedStar, int>(refStars[i], i);
        KdNode tree = buildKdTree(refPts);
        SimilarityTransform current = start;
        double radius = firstRadius;
        int lastCount = -1;
        T4[] pairs = Array.Empty<T4>();
        int inliers = 0;
        // Example: MaxRounds 3 allows up to 4 rounds.
        for (int round = 0; round < Math.Max(1, config.MaxRounds) + 1; round++)
        {
            List<Tuple<double, int, int>> candidates = new List<Tuple<double, int, int>>();
            for (int t = 0; t < targetStars.Length; t++)
            {
                Tuple<double, double> p = applyTransform(current, targetStars[t].posX, targetStars[t].posY);
                FSharpOption<Tuple<DetectedStar, int, double>> near = findNearest(tree, p.Item1, p.Item2);
                if (near != null && near.Value.Item3 <= radius) candidates.Add(new Tuple<double, int, int>(near.Value.Item3, near.Value.Item2, t));
            }
            // Closest candidates come first, so each reference star keeps only its nearest target.
            // Each target appears once per round.
            candidates.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            HashSet<int> usedRef = new HashSet<int>();
            List<T4> chosen = new List<T4>();
            foreach (Tuple<double, int, int> c in candidates)
                if (usedRef.Add(c.Item2))
                    chosen.Add(new T4(refStars[c.Item2].posX, refStars[c.Item2].posY, targetStars[c.Item3].posX, targetStars[c.Item3].posY));
            // Stopping keeps the transform and pairs of the last accepted round.
            if (chosen.Count < 2) break;
            FSharpOption<SimilarityTransform> fit = null;
            // Without RANSAC, every chosen pair counts as an inlier.
            int fitInliers = chosen.Count;
            // RANSAC runs only with enough pairs. When it finds no consensus, least squares over
            // all pairs is used instead.
            if (config.Ransac != null && chosen.Count >= config.Ransac.Value.MinPairs)
            {
                FSharpOption<Tuple<SimilarityTransform, int>> r = ransacRefineTransform(chosen.ToArray(), config.Ransac.Value);
                if (r != null) { fit = FSharpOption<SimilarityTransform>.Some(r.Value.Item1); fitInliers = r.Value.Item2; }
            }
            if (fit == null) fit = estimateTransformFromPairs(chosen.ToArray());
            if (fit == null || fit.Value.Scale < config.MinScale || fit.Value.Scale > config.MaxScale) break;
            current = fit.Value;
            pairs = chosen.ToArray();
            inliers = fitInliers;
            // Only the first round uses firstRadius.
            radius = config.ExpansionRadius;
            // The fit of this round is already kept. Round 0 always continues, and a later round
            // stops once the pair count stops growing.
            if (chosen.Count <= lastCount && round > 0) break;
            lastCount = chosen.Count;
        }
        // If no round was accepted, pairs is empty and None results. Example: 18 inliers of 20
        // pairs give a ratio of 0.9.
        if (pairs.Length < 2 || (double)inliers / pairs.Length < config.MinInlierRatio)
            return new ExpandingMatchResult(null, anchorPairs, 0, anchorVotes);
        // PropagatedPairs is the final pair count minus anchorPairs, floored at 0.
        return new ExpandingMatchResult(FSharpOption<SimilarityTransform>.Some(current), anchorPairs, Math.Max(0, pairs.Length - anchorPairs), anchorVotes);
    }
}
