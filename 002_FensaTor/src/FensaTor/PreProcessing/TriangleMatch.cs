/*
 * Finds star correspondences between two images from triangle shapes. formTriangles orders stars
 * by netFlux, keeps the brightest and builds every triple through triangleOf, whose vertex order
 * is fixed by side length. matchTriangles compares each target triangle with a copy of the
 * reference list sorted by ratioShort. voteForCorrespondences counts how often each (reference
 * star, target star) pair sits at the same vertex position across the matches. formTriangles
 * checks the cancellation token once per outer star, matchTriangles once per target triangle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using DetectedStar = global::FensaTor.PreProcessing.Stars.DetectedStar;

namespace FensaTor.PreProcessing;

/// <summary>
/// Triangle matching: triangles of the brightest stars described by scale- and rotation-free side
/// ratios, matched between two lists within a tolerance and scale range; each matched triangle
/// votes for its three vertex correspondences.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class TriangleMatch
{
    /// <summary>Vertices ordered opposite the shortest, middle and longest side; ratios of the
    /// shorter sides to the longest; orientation of that vertex order (+1 / −1).</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Triangle
    {
        /// <summary>
        /// Indices into the stars array passed to formTriangles, not brightness ranks; v0 is
        /// opposite the shortest side, v2 opposite the longest.
        /// </summary>
        internal readonly int v0, v1, v2;
        /// <summary>
        /// For any triangle triangleOf returns, ratioShort and ratioMiddle lie in [0.05, 1], and
        /// longest, in the units of posX and posY, is at least 2.
        /// </summary>
        internal readonly double ratioShort, ratioMiddle, longest;
        /// <summary>
        /// Sign of the cross product over v0, v1, v2; a mirrored triangle gets the opposite sign,
        /// and matchTriangles only pairs equal signs.
        /// </summary>
        internal readonly int orientation;

        public Triangle(int v0, int v1, int v2, double ratioShort, double ratioMiddle, double longest, int orientation)
        {
            this.v0 = v0; this.v1 = v1; this.v2 = v2;
            this.ratioShort = ratioShort; this.ratioMiddle = ratioMiddle; this.longest = longest; this.orientation = orientation;
        }

        public int V0 => v0;
        public int V1 => v1;
        public int V2 => v2;
        public double Longest => longest;
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TriangleMatchResult
    {
        internal readonly Triangle reference;
        internal readonly Triangle target;
        /// <summary>
        /// reference.longest / target.longest; matchTriangles only keeps values within [minScale,
        /// maxScale].
        /// </summary>
        internal readonly double scale;

        public TriangleMatchResult(Triangle reference, Triangle target, double scale)
        {
            this.reference = reference; this.target = target; this.scale = scale;
        }

        public Triangle Reference => reference;
        public Triangle Target => target;
        /// <summary>Reference over target size.</summary>
        public double Scale => scale;
    }

    /// <summary>Per-image match report: the transform is (offsetX, offsetY, rotation, scale).</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AlignmentDiagnostics
    {
        internal readonly string file;
        internal readonly int stars;
        internal readonly int triangles;
        internal readonly int matchedTriangles;
        internal readonly double matchPercent;
        internal readonly int topVotes;
        internal readonly FSharpOption<Tuple<double, double, double, double>> transform;

        public AlignmentDiagnostics(string file, int stars, int triangles, int matchedTriangles, double matchPercent, int topVotes, FSharpOption<Tuple<double, double, double, double>> transform)
        {
            this.file = file; this.stars = stars; this.triangles = triangles; this.matchedTriangles = matchedTriangles;
            this.matchPercent = matchPercent; this.topVotes = topVotes; this.transform = transform;
        }

        public string File => file;
        public int Stars => stars;
        public int Triangles => triangles;
        public int MatchedTriangles => matchedTriangles;
        public double MatchPercent => matchPercent;
        public int TopVotes => topVotes;
        public FSharpOption<Tuple<double, double, double, double>> Transform => transform;
    }

    /// <summary>All triangles of the maxTriangleStars brightest stars (indices into stars); flat or
    /// tiny ones are left out.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static Triangle[] formTriangles(DetectedStar[] stars, int maxTriangleStars, CancellationToken ct)
    {
        // Sorts indices rather than stars so triangles keep the caller's star indices; comparing b
        // to a puts the largest netFlux first.
        int[] order = new int[stars.Length];
        for (int i = 0; i < order.Length; i++) order[i] = i;
        Array.Sort(order, (a, b) => stars[b].netFlux.CompareTo(stars[a].netFlux));
        // A negative limit gives n = 0 and an empty result. The triangle count grows as n choose
        // 3: n = 20 gives up to 1140.
        int n = Math.Min(order.Length, Math.Max(0, maxTriangleStars));
        List<Triangle> result = new List<Triangle>();
        for (int a = 0; a < n; a++)
        {
            ct.ThrowIfCancellationRequested();
            for (int b = a + 1; b < n; b++)
                for (int c = b + 1; c < n; c++)
                {
                    Triangle t = triangleOf(stars, order[a], order[b], order[c]);
                    if (t != null) result.Add(t);
                }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Builds the side-sorted triangle for stars i, j, k, or null when it is too small or too thin.
    /// </summary>
    internal static Triangle triangleOf(DetectedStar[] stars, int i, int j, int k)
    {
        int[] v = { i, j, k };
        // Side s opposite vertex s.
        double[] side = { dist(stars[j], stars[k]), dist(stars[i], stars[k]), dist(stars[i], stars[j]) };
        int[] bySide = { 0, 1, 2 };
        // Equal sides compare as equal and Array.Sort is not stable, so for isosceles triangles
        // the order of those vertices is not fixed.
        Array.Sort(bySide, (a, b) => side[a].CompareTo(side[b]));
        double longest = side[bySide[2]];
        // Sides 1, 10 and 10.5 pass (1 / 10.5 ≈ 0.095); sides 0.4, 10 and 10.3 fail (≈ 0.039), as
        // does any longest side under 2.
        if (longest < 2.0 || side[bySide[0]] / longest < 0.05) return null;
        DetectedStar p0 = stars[v[bySide[0]]], p1 = stars[v[bySide[1]]], p2 = stars[v[bySide[2]]];
        // z-component of (p1 − p0) × (p2 − p0); collinear points give 0 and are counted as +1.
        double cross = (p1.posX - p0.posX) * (p2.posY - p0.posY) - (p1.posY - p0.posY) * (p2.posX - p0.posX);
        return new Triangle(v[bySide[0]], v[bySide[1]], v[bySide[2]], side[bySide[0]] / longest, side[bySide[1]] / longest, longest, cross >= 0 ? 1 : -1);
    }

    private static double dist(DetectedStar a, DetectedStar b) =>
        Math.Sqrt((a.posX - b.posX) * (a.posX - b.posX) + (a.posY - b.posY) * (a.posY - b.posY));

    /// <summary>For each target triangle, up to maxPerTarget reference triangles of the same
    /// orientation whose side ratios are within tolerance and whose size ratio is in the scale range,
    /// closest shape first.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    public static TriangleMatchResult[] matchTriangles(Triangle[] reference, Triangle[] target, double tolerance, double minScale, double maxScale, int maxPerTarget, CancellationToken ct)
    {
        // The clone keeps the caller's array order; keys mirrors sorted so BinarySearch can find
        // the start of the ratioShort window.
        Triangle[] sorted = (Triangle[])reference.Clone();
        Array.Sort(sorted, (a, b) => a.ratioShort.CompareTo(b.ratioShort));
        double[] keys = Array.ConvertAll(sorted, t => t.ratioShort);
        List<TriangleMatchResult> result = new List<TriangleMatchResult>();
        List<Tuple<double, Triangle>> hits = new List<Tuple<double, Triangle>>();
        foreach (Triangle t in target)
        {
            ct.ThrowIfCancellationRequested();
            // A miss returns the bitwise complement of the first larger key's index, so ~lo is
            // where the window starts. With ratioShort 0.40 and tolerance 0.02 the scan covers
            // keys 0.38 to 0.42.
            int lo = Array.BinarySearch(keys, t.ratioShort - tolerance);
            if (lo < 0) lo = ~lo;
            // hits is reused across target triangles and cleared for each one.
            hits.Clear();
            for (int i = lo; i < sorted.Length && keys[i] <= t.ratioShort + tolerance; i++)
            {
                Triangle r = sorted[i];
                double scale = r.longest / t.longest;
                // The window bounds only ratioShort; ratioMiddle, orientation and scale are
                // checked here per candidate.
                if (r.orientation != t.orientation || Math.Abs(r.ratioMiddle - t.ratioMiddle) > tolerance || scale < minScale || scale > maxScale) continue;
                // Shape distance is the sum of the two ratio differences; smaller means closer.
                hits.Add(new Tuple<double, Triangle>(Math.Abs(r.ratioShort - t.ratioShort) + Math.Abs(r.ratioMiddle - t.ratioMiddle), r));
            }
            hits.Sort((a, b) => a.Item1.CompareTo(b.Item1));
            // A maxPerTarget of 0 or less keeps nothing for this target.
            for (int i = 0; i < hits.Count && i < maxPerTarget; i++)
                result.Add(new TriangleMatchResult(hits[i].Item2, t, hits[i].Item2.longest / t.longest));
        }
        return result.ToArray();
    }

    /// <summary>(reference star, target star) → number of matched triangles pairing them.</summary>
    public static FSharpMap<Tuple<int, int>, int> voteForCorrespondences(TriangleMatchResult[] matches)
    {
        Dictionary<Tuple<int, int>, int> votes = new Dictionary<Tuple<int, int>, int>();
        void Add(int r, int t)
        {
            Tuple<int, int> key = new Tuple<int, int>(r, t);
            // Votes for the same pair from different matches add up; one match gives each of its
            // three pairs one vote.
            votes[key] = votes.TryGetValue(key, out int n) ? n + 1 : 1;
        }
        foreach (TriangleMatchResult m in matches)
        {
            // Pairing by vertex position works because both triangles order their vertices by
            // opposite side length.
            Add(m.reference.v0, m.target.v0);
            Add(m.reference.v1, m.target.v1);
            Add(m.reference.v2, m.target.v2);
        }
        List<Tuple<Tuple<int, int>, int>> items = new List<Tuple<Tuple<int, int>, int>>();
        foreach (KeyValuePair<Tuple<int, int>, int> kv in votes) items.Add(new Tuple<Tuple<int, int>, int>(kv.Key, kv.Value));
        // Tuple<int, int> compares by value, so the F# map orders keys by reference index, then
        // target index.
        return MapModule.OfSeq(items);
    }
}
