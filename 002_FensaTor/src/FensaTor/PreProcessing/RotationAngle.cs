using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace FensaTor.PreProcessing;

/// <summary>
/// Pure angular math for rotation-measured magnetic anomaly data.
///
///   - `spread`    – circular dispersion of a set of angles (for rotation-validity checks)
///   - `mean`      – circular mean of a set of angles
///   - `clusterBy` – group items into clusters of similar angles (e.g. magnetometer orientation)
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class RotationAngle
{
    /// <summary>Default separation tolerance for clustering angles into magnetometer sides (degrees).</summary>
    [Literal]
    public const double Tolerance = 1.0;

    /// <summary>
    /// Circular spread: the smallest arc of the circle that contains all the angles, in degrees.
    /// Unlike the linear (max − min) range, this is always measured the short way around the
    /// circle, so it stays correct across the ±180° wraparound (e.g. 179° and −179° are 2° apart).
    /// Equals 0 for a single angle or two identical angles.
    /// </summary>
    public static double spread(double[] angles)
    {
        if (angles == null) throw new ArgumentNullException(nameof(angles));

        var normalized = new double[angles.Length];
        for (int i = 0; i < normalized.Length; i++)
            normalized[i] = normalize(angles[i]);

        var sorted = ArrayModule.Sort(normalized);
        // Empty input and single-angle input both reach this check and give 0.
        if (sorted.Length < 2) return 0.0;

        // Gap spanning the wraparound, from the largest angle up around to the smallest.
        double biggestGap = 360.0 - (sorted[sorted.Length - 1] - sorted[0]);

        for (int i = 1; i < sorted.Length; i++)
            biggestGap = Math.Max(biggestGap, sorted[i] - sorted[i - 1]);

        return 360.0 - biggestGap;
    }

    /// <summary>
    /// Circular mean of a set of angles, in degrees, computed as the angle of the summed unit
    /// vectors. This handles angles wrapping around 0/360 — the arithmetic mean of 179° and −179°
    /// is 0°, but their circular mean is the intended ~180°. Returns `None` when there are no
    /// angles, or when they cancel out (the resultant vector is near zero, e.g. a set of directly
    /// opposite angles), where no meaningful direction exists.
    /// </summary>
    public static FSharpOption<double> mean(double[] angles)
    {
        // A null array throws NullReferenceException here, not ArgumentNullException as in
        // `spread`. Returning null here means `None`.
        if (angles.Length == 0) return null;

        const double deg2rad = Math.PI / 180.0;

        double sumCos = 0.0;
        
        foreach (var angle in angles)
            sumCos += Math.Cos(angle * deg2rad);
            
        double sumSin = 0.0;
        foreach (var angle in angles)
            sumSin += Math.Sin(angle * deg2rad);

        // Opposite angles cancel out. For 0° and 180° the summed vector is about (0, 0), and Atan2
        // would return a direction with no meaning. The 1e-9 threshold absorbs floating-point
        // residue from the cos and sin terms.
        if (Math.Sqrt(sumCos * sumCos + sumSin * sumSin) < 1e-9) return null;

        // Atan2 works in radians, so dividing by deg2rad converts the result back to degrees
        // before normalizing.
        return FSharpOption<double>.Some(normalize(Math.Atan2(sumSin, sumCos) / deg2rad));
    }

    /// <summary>
    /// A group of items whose magnetometer angles lie within `tolerance` of one another.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Cluster<TItem> : IEquatable<Cluster<TItem>>, IStructuralEquatable, IComparable<Cluster<TItem>>, IComparable, IStructuralComparable
    {
        internal FSharpOption<double> angle;
        internal TItem[] items;

        /// <summary>Circular mean of the members' angles; `None` if there is no meaningful one.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpOption<double> Angle => angle;

        /// <summary>The items belonging to this cluster.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public TItem[] Items => items;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Cluster<>))]
        public Cluster(FSharpOption<double> angle, TItem[] items)
        {
            this.angle = angle;
            this.items = items;
        }

        public override string ToString()
        {
            // `%+A` prints the record structurally, including both fields.
            var format = new PrintfFormat<FSharpFunc<Cluster<TItem>, string>, Unit, string, string, Cluster<TItem>>("%+A");
            return ExtraTopLevelOperators.PrintFormatToString(format).Invoke(this);
        }

        public int CompareTo(Cluster<TItem> obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((Cluster<TItem>)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (Cluster<TItem>)obj;
            // A cast of a non-Cluster object throws before this check is reached. Only null yields
            // 1.
            if (other == null) return 1;

            // Clusters order by angle first. Items are compared only when the angles tie.
            int byAngle = HashCompare.GenericComparisonWithComparerIntrinsic(comp, angle, other.angle);
            if (byAngle != 0) return byAngle;

            return HashCompare.GenericComparisonWithComparerIntrinsic(comp, items, other.items);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Items are hashed before angle, so this order is part of the hash value. Changing it
            // changes every hash, but not equality.
            hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, items) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, angle) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(Cluster<TItem> obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            return HashCompare.GenericEqualityWithComparerIntrinsic(comp, angle, obj.angle)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, items, obj.items);
        }

        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is Cluster<TItem> other && Equals(other, comp);

        public bool Equals(Cluster<TItem> obj)
        {
            if (obj == null) return false;
            // Arrays are compared structurally, element by element, not by reference. Two clusters
            // built from separate but equal arrays are therefore equal.
            return HashCompare.GenericEqualityERIntrinsic(angle, obj.angle)
                && HashCompare.GenericEqualityERIntrinsic(items, obj.items);
        }

        public override bool Equals(object obj) => obj is Cluster<TItem> other && Equals(other);
    }

    /// <summary>
    /// Group items into clusters of similar magnetometer angles, for views that colour data by
    /// magnetometer orientation.
    ///
    /// Items carrying an angle (via `angleOf`) are sorted by angle and grouped into runs whose
    /// consecutive angles differ by at most `tolerance` degrees. Clusters are returned ordered by
    /// their mean angle; each cluster carries the mean of its angles, so each magnetometer side
    /// shows up as its own cluster. Items with no angle share a single trailing cluster whose
    /// `Angle` is `None`.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    public static Cluster<TItem>[] clusterBy<TItem>(
        double tolerance,
        FSharpFunc<TItem, FSharpOption<double>> angleOf,
        TItem[] items)
    {
        // Order every angled item by its angle so runs of similar angles sit next to one
        // another, then chop the ordering into groups wherever adjacent angles are separated
        // by more than `tolerance` degrees.
        var angled = ArrayModule.SortBy(
            FSharpFunc<Tuple<double, TItem>, double>.FromConverter(endpoint => endpoint.Item1),
            ArrayModule.Choose(
                FSharpFunc<TItem, FSharpOption<Tuple<double, TItem>>>.FromConverter(i =>
                {
                    // Angles are normalized before sorting, so run splitting and the seam check
                    // both work on normalized values.
                    var opt = angleOf.Invoke(i);
                    return opt == null
                        ? null
                        : FSharpOption<Tuple<double, TItem>>.Some(new Tuple<double, TItem>(normalize(opt.Value), i));
                }),
                items));

        var runs = new List<List<Tuple<double, TItem>>>();

        foreach (var endpoint in angled)
        {
            TItem item = endpoint.Item2;
            double angle = endpoint.Item1;

            if (runs.Count > 0)
            {
                var last = runs[runs.Count - 1];
                // Each angle is compared only with the previous member of the run, so a run can
                // cover more than `tolerance` in total. With tolerance 1.0, angles 0, 0.8 and 1.6
                // form one run spanning 1.6°.
                if (angle - last[last.Count - 1].Item1 <= tolerance)
                    last.Add(new Tuple<double, TItem>(angle, item));
                else
                    runs.Add(new List<Tuple<double, TItem>> { new Tuple<double, TItem>(angle, item) });
            }
            else
                runs.Add(new List<Tuple<double, TItem>> { new Tuple<double, TItem>(angle, item) });
        }

        // A run may straddle the ±180° seam: the largest angles, just under +180, sit right
        // next to the smallest ones, just above -180, as a single angular position. Sort
        // orders them at the two ends, so the run at the higher ends has to be joined up with
        // the one at the lower ends to keep the magnetometer "side" from splitting in two.
        if (runs.Count > 1)
        {
            var lowEndRun = runs[0];
            var highEndRun = runs[runs.Count - 1];

            double highEnd = highEndRun[highEndRun.Count - 1].Item1;
            double lowEnd = lowEndRun[0].Item1;

            // Only the first and last runs are checked, and only when there are at least two. The
            // high run is placed before the low run so the merged run stays contiguous across the
            // seam. Its mean is circular, so it lands near ±180 rather than near 0.
            if (distance(highEnd, lowEnd) <= tolerance)
            {
                lowEndRun.InsertRange(0, highEndRun);
                runs.RemoveAt(runs.Count - 1);
            }
        }

        var clusters = runs
            .Select(g =>
            {
                var pairs = g.ToArray();
                return new Cluster<TItem>(mean(pairs.Select(p => p.Item1).ToArray()), pairs.Select(p => p.Item2).ToArray());
            })
            .OrderBy(c => c.Angle == null ? double.PositiveInfinity : c.Angle.Value)
            .ToArray();

        // `angleOf` is called a second time for every item. If it does not return the same result
        // each time, an item could end up in both an angled cluster and this one, or in neither.
        var noAngle = items.Where(i => angleOf.Invoke(i) == null).ToArray();

        return noAngle.Length == 0
            ? clusters
            : clusters.Append(new Cluster<TItem>(null, noAngle)).ToArray();
    }
}
