/*
 * Fits one polynomial displacement field shared by several frames, where each frame brings point
 * pairs and a stored similarity transform. The same code also evaluates and inverts that field.
 * fit checks the input and hands over to fitPooled, which alternates two steps: fitting
 * coefficients with outlier clipping (fitClipped, solveCoeffs) and re-estimating each frame's
 * similarity on undistorted points (refineSimilarities). It keeps the round with the lowest
 * residual RMS. The coefficient solve builds normal equations, projects them onto the complement
 * of the gauge directions and solves them by ridged Cholesky. heldOutScore cross-validates the
 * chosen round over five folds, buildFit packages the result, and displace, maxGradient, inverseOf
 * and modelFromDocument work on a finished model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing {

    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class RigDistortion {
        /// <summary>
        /// Lower bound on pairs, used in several places: fit rejects fewer pooled pairs, fitClipped
        /// never clips below it, and heldOutScore skips any fold whose training part is smaller.
        /// InverseMap also uses it as its iteration cap.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public const int MinPooledPairs = 40;

        /// <summary>
        /// At or above this many pooled pairs fitPooled picks a cubic field (10 coefficients per
        /// axis); below it, a quadratic one (6 per axis).
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public const int Degree3MinPairs = 200;

        /// <summary>
        /// fitPooled only ever chooses degree 2 or 3, so 3 is the highest degree it produces.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public const int MaxDegree = 3;

        /// <summary>
        /// Floor for the first clipping round in fitClipped. In that round residuals are measured
        /// against all-zero coefficients, and no sample whose magnitude is at most 50 is dropped.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public const double MaxExplainablePx = 50.0;

        /// <summary>
        /// Highest round index in fitPooled's loop, which runs rounds 0 through 12. That allows at
        /// most 13 coefficient fits and 12 similarity refinements.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public const int RefinementRounds = 12;

        /// <summary>
        /// Version value carried by RigDistortionDocument records.
        /// </summary>
        [Literal]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public const int DocumentVersion = 1;

        /// <summary>
        /// Radius threshold behind isOuterHeldOut and isOuterMatch: a sample counts as outer when
        /// its radius is at least this value.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static double outerRadiusFraction {
            get {
                return outerRadiusFractionValue;
            }
        }

        /// <summary>
        /// Writes the monomials u^(t−p)·v^p for each total degree t from 0 to degree and each p
        /// from 0 to t, in that order; for degree 2 that is 1, u, v, u², uv, v². dst needs at least
        /// (degree+1)(degree+2)/2 slots: 6 for degree 2, 10 for degree 3. maxGradient
        /// differentiates exactly this ordering, so the two loops must change together.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static void fillBasis(int degree, double u, double v, double[] dst) {
            int index = 0;
            for (int total = 0; total <= degree; total++) {
                for (int power = 0; power <= total; power++) {
                    // PowDouble(0, 0) gives 1, so the constant term stays 1 even when u or v is
                    // zero.
                    dst[index] = Operators.OperatorIntrinsics.PowDouble(u, total - power) *
                        Operators.OperatorIntrinsics.PowDouble(v, power);
                    index = index + 1;
                }
            }
        }

        /// <summary>
        /// Returns the displacement (dx, dy) at point (x, y). The point is normalized for the
        /// model, expanded into the monomial basis of the model's degree, and each axis is the dot
        /// product of its coefficient array with that basis. The loop runs over basis.Length, so
        /// both coefficient arrays must be at least that long.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static Tuple<double, double> displace(RigDistortionModel model, double x, double y) {
            Tuple<double, double> normalized = normalize(model, x, y);
            double[] basis = basisOf(model.degree, normalized.Item1, normalized.Item2);
            double dx = 0.0;
            double dy = 0.0;
            for (int i = 0; i < basis.Length; i++) {
                dx = dx + model.coeffsX[i] * basis[i];
                dy = dy + model.coeffsY[i] * basis[i];
            }

            return new Tuple<double, double>(dx, dy);
        }

        /// <summary>
        /// Estimates the steepest change of the displacement field. It samples a 33×33 grid in (u,
        /// v), builds the 2×2 Jacobian of (dx, dy) at each node from the coefficients and analytic
        /// monomial derivatives, and takes its largest singular value. It returns the maximum over
        /// all nodes, or 0 if every Jacobian is zero.
        /// </summary>
        public static double maxGradient(RigDistortionModel model) {
            int count = (model.degree + 1) * (model.degree + 2) / 2;
            double[] du = ArrayModule.ZeroCreate<double>(count);
            double[] dv = ArrayModule.ZeroCreate<double>(count);
            double best = 0.0;
            // u and v step by 1/32 from −0.5 to 0.5 inclusive, so the grid covers both edges and
            // the centre; column 16 gives u = 0.
            for (int row = 0; row < 33; row++) {
                for (int col = 0; col < 33; col++) {
                    double u = (double)col / 32.0 - 0.5;
                    double v = (double)row / 32.0 - 0.5;
                    int index = 0;
                    for (int total = 0; total <= model.degree; total++) {
                        for (int power = 0; power <= total; power++) {
                            int powerU = total - power;
                            // For the monomial u^pU·v^p, d/du = pU·u^(pU−1)·v^p and d/dv =
                            // p·u^pU·v^(p−1). Zero exponents are tested explicitly because
                            // PowDouble(0, −1) is infinite, and 0·∞ would put NaN into the
                            // Jacobian at the grid's centre lines.
                            du[index] = powerU == 0 ?
                                0.0 :
                                (double)powerU * Operators.OperatorIntrinsics.PowDouble(u, powerU - 1) *
                                    Operators.OperatorIntrinsics.PowDouble(v, power);
                            dv[index] = power == 0 ?
                                0.0 :
                                (double)power * Operators.OperatorIntrinsics.PowDouble(u, powerU) *
                                    Operators.OperatorIntrinsics.PowDouble(v, power - 1);
                            index = index + 1;
                        }
                    }

                    double dxdu = 0.0;
                    double dxdv = 0.0;
                    double dydu = 0.0;
                    double dydv = 0.0;
                    for (int i = 0; i < count; i++) {
                        dxdu = dxdu + model.coeffsX[i] * du[i];
                        dxdv = dxdv + model.coeffsX[i] * dv[i];
                        dydu = dydu + model.coeffsY[i] * du[i];
                        dydv = dydv + model.coeffsY[i] * dv[i];
                    }

                    // Scales the u column of the Jacobian by 1/width and the v column by 1/height
                    // before the singular value is taken.
                    double a11 = dxdu / model.width;
                    double a12 = dxdv / model.height;
                    double a21 = dydu / model.width;
                    double a22 = dydv / model.height;
                    // The squared singular values of a 2×2 matrix A are the eigenvalues of AᵀA,
                    // whose trace is the squared Frobenius norm F and whose determinant is det².
                    // So σmax² = (F + √(F² − 4·det²))/2, and the Max(0, …) guards stop rounding
                    // from putting a negative under a root. Example: A = diag(0.02, 0.01) gives F
                    // = 0.0005, det² = 4e-8, discriminant 9e-8 and σmax = √((0.0005 + 0.0003)/2) =
                    // 0.02.
                    double frobenius = a11 * a11 + a12 * a12 + a21 * a21 + a22 * a22;
                    double determinant = a11 * a22 - a12 * a21;
                    double discriminant = Math.Max(0.0, frobenius * frobenius - 4.0 * determinant * determinant);
                    double largest = Math.Sqrt(Math.Max(0.0, (frobenius + Math.Sqrt(discriminant)) / 2.0));
                    if (largest > best)
                        best = largest;
                }
            }

            return best;
        }

        /// <summary>
        /// Builds a curried function (rx, ry) ↦ (x, y) that undoes both the similarity and the
        /// distortion. The similarity is inverted once here and captured, and each call runs
        /// InverseMap.Invoke.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpFunc<double, FSharpFunc<double, Tuple<double, double>>> inverseOf(
            RigDistortionModel model,
            SpatialMatch.SimilarityTransform similarity) {
            SpatialMatch.SimilarityTransform inverse = SpatialMatch.invertTransform(similarity);
            return new InverseMap(model, inverse);
        }

        /// <summary>
        /// Sums a[i]·b[i] over a's length; b must be at least that long, and any extra entries of b
        /// are ignored.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static double dot(double[] a, double[] b) {
            double sum = 0.0;
            for (int i = 0; i < a.Length; i++)
                sum += a[i] * b[i];

            return sum;
        }

        /// <summary>
        /// Returns an orthonormal basis of the part of R^dim orthogonal to every gauge vector. The
        /// gauge vectors are first orthonormalized into ortho but left out of the result. Each unit
        /// vector e_i is then orthogonalized against all of ortho, and only the ones with something
        /// left over add a basis vector. The count is dim minus the rank of gauge: dim 12 with 4
        /// independent gauge vectors gives 8, and an empty gauge gives the unit vectors themselves.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static double[][] complementBasis(int dim, double[][] gauge) {
            List<double[]> ortho = new List<double[]>();
            if (gauge is null)
                throw new ArgumentNullException(nameof(gauge));
            for (int i = 0; i < gauge.Length; i++)
                RigDistortion.orthogonalizeInto(dim, ortho, gauge[i]);

            List<double[]> result = new List<double[]>();
            for (int i_2 = 0; i_2 <= dim - 1; i_2++) {
                double[] seed = ArrayModule.ZeroCreate<double>(dim);
                seed[i_2] = 1.0;
                // mark is where orthogonalizeInto will append, so a successful call's new vector
                // is ortho[mark]. Accepted seeds stay in ortho, so later seeds are made orthogonal
                // to them as well.
                int mark = ortho.Count;
                if (RigDistortion.orthogonalizeInto(dim, ortho, seed))
                    result.Add(ortho[mark]);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Solves a·x = b for a symmetric positive definite n×n matrix stored row-major, reading
        /// only the entries with column ≤ row. It builds a lower-triangular L with L·Lᵀ = a one row
        /// at a time. A pivot that is zero or negative means a is not positive definite, and the
        /// result is None; solveRidged answers that by raising the ridge.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static FSharpOption<double[]> choleskySolve(int n, double[] a, double[] b) {
            double[] lower = ArrayModule.ZeroCreate<double>(n * n);
            bool ok = true;
            for (int i = 0; i < n; i++) {
                // After a failed pivot the remaining rows are skipped. The diagonal is the last
                // entry of its row, so a failure never leaves a half-processed row behind.
                if (ok) {
                    for (int j = 0; j <= i; j++) {
                        double sum = a[i * n + j];
                        // Standard Cholesky recurrence: subtracts the dot product of rows i and j
                        // of L over the columns before j. The upper part of lower stays zero.
                        for (int k = 0; k < j; k++)
                            sum =
                                sum -
                                lower[i * n + k] *
                                    lower[j * n + k];

                        if (i == j) {
                            if (sum <= 0.0)
                                ok = false;
                            else
                                lower[i * n + i] = Math.Sqrt(sum);
                        } else if (ok)
                            lower[i * n + j] =
                                sum / lower[j * n + j];
                    }
                }
            }

            // A failed factorization returns before substitution, so choleskySubstitute only ever
            // divides by positive diagonal entries.
            if (!ok) return FSharpOption<double[]>.None;
            return RigDistortion.choleskySubstitute(n, b, lower, null);
        }

        /// <summary>
        /// Least-squares fit of the stacked coefficient vector [coeffsX; coeffsY] (2·count
        /// unknowns) to the selected samples. Each sample adds two equations that mirror
        /// predictedResidual, targeting resX and resY. The normal equations are solved only inside
        /// the complement of gaugeDirections, so the result has no component along those
        /// directions. None means that complement is empty or no ridge made the reduced system
        /// factorizable.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static FSharpOption<Tuple<double[], double[]>> solveCoeffs(
            int degree,
            double width,
            double height,
            Sample[] samples,
            int[] indices) {
            int count = (degree + 1) * (degree + 2) / 2;
            int dim = 2 * count;
            double[] normal = ArrayModule.ZeroCreate<double>(dim * dim);
            double[] rhs = ArrayModule.ZeroCreate<double>(dim);
            double[] row = ArrayModule.ZeroCreate<double>(dim);
            for (int k = 0; k < indices.Length; k++) {
                int i = indices[k];
                Sample sample = samples[i];
                // x equation: coeffsX_j gets a·basisT_j − basisR_j and coeffsY_j gets −b·basisT_j,
                // the first component of predictedResidual written as a row over the unknowns.
                for (int j = 0; j < count; j++) {
                    row[j] = sample.a * sample.basisT[j] - sample.basisR[j];
                    row[count + j] = -sample.b * sample.basisT[j];
                }

                RigDistortion.accumulateNormal(dim, normal, rhs, row, sample.resX);
                // y equation: coeffsX_j gets b·basisT_j and coeffsY_j gets a·basisT_j − basisR_j.
                // Reusing row is sound because accumulateNormal has read all of it before it is
                // overwritten.
                for (int j = 0; j < count; j++) {
                    row[j] = sample.b * sample.basisT[j];
                    row[count + j] = sample.a * sample.basisT[j] - sample.basisR[j];
                }

                RigDistortion.accumulateNormal(dim, normal, rhs, row, sample.resY);
            }

            // accumulateNormal fills only the upper triangle, so the lower one is mirrored here;
            // solveReduced multiplies by the full matrix and needs both halves.
            for (int i = 0; i < dim; i++)
                for (int j = 0; j < i; j++)
                    normal[i * dim + j] = normal[j * dim + i];

            double[][] q = RigDistortion.complementBasis(
                dim,
                RigDistortion.gaugeDirections(
                    degree,
                    width,
                    height));
            // No free directions remain when the gauge spans the whole space, and then there is
            // nothing to solve for.
            int reduced = q.Length;
            if (reduced == 0) return FSharpOption<Tuple<double[], double[]>>.None;
            return
                RigDistortion.solveReduced(
                    count,
                    dim,
                    normal,
                    rhs,
                    q,
                    reduced,
                    null);
        }

        /// <summary>
        /// Residual that the coefficients predict for one sample. With P = (cX·basisT, cY·basisT)
        /// and Q = (cX·basisR, cY·basisR), it returns [[a, −b], [b, a]]·P − Q. solveCoeffs builds
        /// its equation rows from the same expression, so the two must stay in step. Only the first
        /// coeffsX.Length entries of each basis are read.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static Tuple<double, double> predictedResidual(double[] coeffsX, double[] coeffsY, Sample s) {
            double sumX = 0.0;
            double sumY = 0.0;
            double basisX = 0.0;
            double basisY = 0.0;
            for (int i = 0; i < coeffsX.Length; i++) {
                sumX = sumX + coeffsX[i] * s.basisT[i];
                sumY = sumY + coeffsY[i] * s.basisT[i];
                basisX = basisX + coeffsX[i] * s.basisR[i];
                basisY = basisY + coeffsY[i] * s.basisR[i];
            }

            return
                new Tuple<double, double>(
                    s.a * sumX - s.b * sumY - basisX,
                    s.b * sumX + s.a * sumY - basisY);
        }

        /// <summary>
        /// Median of a sorted copy, so the input array is left untouched; empty input gives 0. For
        /// an even count it averages the two middle values: [1, 5, 2, 8] sorts to [1, 2, 5, 8] and
        /// gives 3.5.
        /// </summary>
        internal static double median(double[] values) {
            if (values.Length == 0) return 0.0;
            double[] sorted = ArrayModule.Sort(values);
            int count = sorted.Length;
            int num = count / 2;
            if (count % 2 == 1) return sorted[num];
            return (sorted[num - 1] + sorted[num]) / 2.0;
        }

        /// <summary>
        /// Outlier cutoff: the median plus three robust standard deviations, never below floorPx.
        /// 1.4826·MAD estimates a standard deviation for normally distributed data. Example:
        /// magnitudes [1, 2, 3, 4, 100] have median 3, deviations [2, 1, 0, 1, 97] and MAD 1. That
        /// gives 3 + 3·1.4826 ≈ 7.45 with floorPx 0, or 50 with floorPx 50.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static double robustLimit(double floorPx, double[] magnitudes) {
            double med = RigDistortion.median(magnitudes);
            if (magnitudes is null)
                throw new ArgumentNullException(nameof(magnitudes));
            else {
                double[] absDeviations = new double[magnitudes.Length];
                int offset = 0;
                while (offset < absDeviations.Length) {
                    double num = magnitudes[offset];
                    absDeviations[offset] = Math.Abs(num - med);
                    offset = offset + 1;
                }

                double mad = RigDistortion.median(absDeviations);
                // Max(1.0, …) keeps the cutoff from collapsing when the magnitudes are nearly
                // identical: with MAD 0 it is still median + 3.
                return Math.Max(floorPx, med + 3.0 * Math.Max(1.0, 1.4826 * mad));
            }
        }

        /// <summary>
        /// Alternates outlier clipping with refitting for up to four rounds. Each round measures
        /// every kept sample under the current coefficients (all zero in round 0), drops those
        /// above robustLimit, and re-solves on what remains. It stops when nothing is dropped or
        /// when dropping would leave fewer than MinPooledPairs samples. A failed solve makes the
        /// whole result None. On success it returns the coefficients and the index set they were
        /// solved on.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static FSharpOption<Tuple<double[], double[], int[]>> fitClipped(
            int degree,
            double width,
            double height,
            Sample[] samples,
            int[] indices) {
            int count = (degree + 1) * (degree + 2) / 2;
            double[] coeffsX = ArrayModule.ZeroCreate<double>(count);
            double[] coeffsY = ArrayModule.ZeroCreate<double>(count);
            int[] kept = indices;
            bool solved = true;
            bool changed = true;
            int round = 0;
            // The round cap of four bounds the number of solves; a failed solve clears solved and
            // ends the loop at once.
            while (solved && changed && round < 4) {
                if (kept is null)
                    throw new ArgumentNullException(nameof(indices));
                double[] magnitudes = new double[kept.Length];
                for (int k = 0; k < magnitudes.Length; k++)
                    magnitudes[k] = RigDistortion.residualMagnitude(coeffsX, coeffsY, samples[kept[k]]);

                // Only round 0 uses the MaxExplainablePx floor, because its residuals come from
                // zero coefficients before any displacement has been fitted. Later rounds rely on
                // robustLimit alone.
                double floorPx = round == 0 ? MaxExplainablePx : 0.0;
                double limit = RigDistortion.robustLimit(floorPx, magnitudes);
                Tuple<int, double>[] within = ArrayModule.Filter<Tuple<int, double>>(
                    new WithinLimit(limit),
                    ArrayModule.Zip<int, double>(kept, magnitudes));
                int[] next = new int[within.Length];
                for (int k = 0; k < next.Length; k++)
                    next[k] = within[k].Item1;

                // A clip that would leave fewer than MinPooledPairs samples is refused: kept stays
                // as it was and changed is cleared, so this round's solve on the old set is the
                // last. Example: 45 kept and 38 within the limit, so all 45 are solved on and the
                // loop ends.
                changed = next.Length != kept.Length;
                if (changed && next.Length >= MinPooledPairs)
                    kept = next;
                else if (changed)
                    changed = false;

                // The solve runs every round, even one that dropped nothing, so the coefficients
                // returned always belong to the kept set returned with them.
                FSharpOption<Tuple<double[], double[]>> solution =
                    RigDistortion.solveCoeffs(degree, width, height, samples, kept);
                if (solution is null)
                    solved = false;
                else {
                    coeffsX = solution.Value.Item1;
                    coeffsY = solution.Value.Item2;
                }

                round = round + 1;
            }

            if (solved)
                return FSharpOption<Tuple<double[], double[], int[]>>.Some(
                    new Tuple<double[], double[], int[]>(coeffsX, coeffsY, kept));

            return FSharpOption<Tuple<double[], double[], int[]>>.None;
        }

        /// <summary>
        /// Re-estimates each frame's similarity from its kept samples, with both points of each
        /// pair undistorted by the current model. Returns a new array in the same order as
        /// similarities.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
        internal static SpatialMatch.SimilarityTransform[] refineSimilarities(
            RigDistortionModel model,
            Sample[] samples,
            int[] kept,
            SpatialMatch.SimilarityTransform[] similarities) {
            // One list per similarity, so every frame gets a group even if it has no kept samples.
            // A sample's frame field must be a valid position in similarities, or the indexing
            // below throws.
            List<int>[] grouped = new List<int>[similarities.Length];
            for (int g = 0; g < grouped.Length; g++)
                grouped[g] = new List<int>();

            if (kept is null)
                throw new ArgumentNullException(nameof(kept));
            for (int k = 0; k < kept.Length; k++) {
                int i = kept[k];
                grouped[samples[i].frame].Add(i);
            }

            return ArrayModule.MapIndexed<
                SpatialMatch.SimilarityTransform,
                SpatialMatch.SimilarityTransform>(
                new RefineFrame(model, samples, grouped),
                similarities);
        }

        /// <summary>
        /// Five-fold cross-validation of the clipped fit. A kept sample belongs to fold i % 5,
        /// where i is its sample index, not its place in kept. Each fold trains fitClipped on the
        /// other folds and measures residual magnitudes on its own. Returns (overall RMS, outer
        /// RMS) over all scored held-out samples, with outer RMS 0 when none of them is outer.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static FSharpOption<Tuple<double, double>> heldOutScore(
            int degree,
            double width,
            double height,
            Sample[] samples,
            int[] kept) {
            double squared = 0.0;
            int count = 0;
            double outerSquared = 0.0;
            int outerCount = 0;
            for (int fold = 0; fold < 5; fold++) {
                int[] training = ArrayModule.Filter<int>(new TrainingFold(fold), kept);
                int[] held = ArrayModule.Filter<int>(new HeldOutFold(fold), kept);
                // A fold is skipped when its training part has fewer than MinPooledPairs samples,
                // its held part is empty, or its fit fails; a skipped fold adds nothing to either
                // sum.
                if (training.Length >= MinPooledPairs && held.Length > 0) {
                    FSharpOption<Tuple<double[], double[], int[]>> fit =
                        RigDistortion.fitClipped(
                            degree,
                            width,
                            height,
                            samples,
                            training);
                    if (fit is null)
                        continue;

                    double[] coeffsY = fit.Value.Item2;
                    double[] coeffsX = fit.Value.Item1;
                    // Held-out samples are scored even if this fold's own clipping would have
                    // dropped them, because only the training indices pass through fitClipped.
                    for (int num = 0; num < held.Length; num++) {
                        int index = held[num];
                        double residual =
                            RigDistortion.residualMagnitude(coeffsX, coeffsY, samples[index]);
                        squared = squared + residual * residual;
                        count = count + 1;
                        if (RigDistortion.isOuterHeldOut(samples, index)) {
                            outerSquared = outerSquared + residual * residual;
                            outerCount = outerCount + 1;
                        }
                    }
                }
            }

            // count is zero only when every fold was skipped. Example: 45 kept samples leave
            // training parts of about 36 per fold, below MinPooledPairs, so None is returned.
            if (count == 0) return FSharpOption<Tuple<double, double>>.None;
            double overallRms = Math.Sqrt(squared / (double)count);
            double outerRms;
            if (outerCount == 0)
                outerRms = 0.0;
            else
                outerRms = Math.Sqrt(outerSquared / (double)outerCount);

            return FSharpOption<Tuple<double, double>>.Some(
                new Tuple<double, double>(overallRms, outerRms));
        }

        /// <summary>
        /// Entry point. Validates the canvas, keeps only frames with at least one pair, and
        /// requires at least MinPooledPairs pairs across them before calling fitPooled. Example:
        /// frames with 12, 0 and 30 pairs give two contributing frames (original indices 0 and 2)
        /// and 42 pooled pairs. That is enough to proceed, with a quadratic field since 42 &lt;
        /// 200.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static FSharpResult<RigDistortionFit, string> fit(
            int width,
            int height,
            FSharpList<FramePairs> frames) {
            // Checked before any work, since the model stores width and height and maxGradient
            // divides by them.
            if (width <= 0 || height <= 0)
                return
                    FSharpResult<RigDistortion.RigDistortionFit, string>.NewError(
                        "non-positive canvas");

            // Indexing before filtering keeps each frame's original position; buildFit uses it to
            // place adjustments in an array as long as frames.
            FSharpList<Tuple<int, FramePairs>> contributing =
                ListModule.Filter<Tuple<int, FramePairs>>(
                    HasPairs.Instance,
                    ListModule.Indexed<FramePairs>(frames));
            FSharpList<Tuple<int, FramePairs>> arg0 = contributing;
            FSharpList<Tuple<int, FramePairs>> t = null;
            int length = 0;
            // Walks the F# list node by node, and the empty list's null tail ends the loop.
            // checked makes an overflowing total throw OverflowException instead of wrapping.
            while (true) {
                t = arg0.TailOrNull;
                if (t is null) break;
                Tuple<int, FramePairs> tupledArg = arg0.HeadOrDefault;
                FramePairs framePairs = tupledArg.Item2;
                length = checked(length + framePairs.pairs.Length);
                arg0 = t;
            }

            int pooledCount = length;
            if (pooledCount < RigDistortion.MinPooledPairs)
                return
                    FSharpResult<RigDistortion.RigDistortionFit, string>.NewError(
                        $"only {pooledCount} pooled pairs, need {RigDistortion.MinPooledPairs}");

            return
                RigDistortion.fitPooled(
                    width,
                    height,
                    frames,
                    contributing,
                    pooledCount,
                    null);
        }

        /// <summary>
        /// Rebuilds a model from its stored form. It checks for a positive canvas, present
        /// coefficient arrays, and a length of (degree+1)(degree+2)/2 for each array, which is 10
        /// for degree 3. The arrays are copied because the model constructor keeps whatever arrays
        /// it receives, so later edits to the document cannot reach the model.
        /// </summary>
        internal static FSharpResult<RigDistortionModel, string> modelFromDocument(RigDistortionDocument document, Unit unitVar) {
            if (document.width <= 0 || document.height <= 0)
                return
                    FSharpResult<RigDistortion.RigDistortionModel, string>.NewError(
                        "non-positive canvas");

            if (document.coeffsX is null || document.coeffsY is null)
                return FSharpResult<RigDistortion.RigDistortionModel, string>.NewError("missing coefficients");

            int expected = (document.degree + 1) * (document.degree + 2) / 2;
            if (document.coeffsX.Length != expected || document.coeffsY.Length != expected)
                return
                    FSharpResult<RigDistortion.RigDistortionModel, string>.NewError(
                        "coefficient count does not match degree");

            return
                FSharpResult<RigDistortion.RigDistortionModel, string>.NewOk(
                    new RigDistortionModel(
                        document.degree,
                        ArrayModule.Copy(document.coeffsX),
                        ArrayModule.Copy(document.coeffsY),
                        document.width,
                        document.height));
        }

        /// <summary>
        /// Structural hash for Sample. Each field's hash, taken through comp, is folded into one
        /// running value from basisR back to a, using the same shift-and-add mixing as the record
        /// types below.
        /// </summary>
        internal static int hashSample(IEqualityComparer comp, Sample sample, Unit unitVar) {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(comp, sample.basisR) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(comp, sample.basisT) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.radius) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (sample.frame + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.ty) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.tx) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.ry) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.rx) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.storedResY) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.storedResX) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.resY) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.resX) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.b) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sample.a) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Expands (index, value) entries into a dense zero vector of length dim. A later entry for
        /// the same index overwrites an earlier one, and an index outside 0..dim−1 throws.
        /// </summary>
        internal static double[] sparseVector(int dim, FSharpList<Tuple<int, double>> entries) {
            double[] vector = ArrayModule.ZeroCreate<double>(dim);
            FSharpList<Tuple<int, double>> arg0 = entries;
            FSharpList<Tuple<int, double>> t = null;
            while (true) {
                t = arg0.TailOrNull;
                if (t is null) break;
                Tuple<int, double> entry = arg0.HeadOrDefault;
                vector[entry.Item1] = entry.Item2;
                arg0 = t;
            }

            return vector;
        }

        /// <summary>
        /// Gram–Schmidt step: removes from a copy of v its projection on every vector already in
        /// ortho, which must be orthonormal. The sweep runs twice because one pass can leave
        /// rounding error along earlier vectors. If the remainder is no longer than 1e-8 of v's
        /// length, v is treated as lying in their span: the method returns false and leaves ortho
        /// unchanged. Otherwise it normalizes the remainder, appends it and returns true.
        /// </summary>
        internal static bool orthogonalizeInto(int dim, List<double[]> ortho, double[] v) {
            double[] copy = ArrayModule.Copy(v);
            int num = 1;
            while (num < 3) {
                using (List<double[]>.Enumerator enumerator = ortho.GetEnumerator())
                    while (enumerator.MoveNext()) {
                        double[] prev = enumerator.Current;
                        double factor = RigDistortion.dot(prev, copy);
                        for (int i = 0; i < dim; i++)
                            copy[i] = copy[i] - factor * prev[i];
                    }

                num++;
            }

            double norm = Math.Sqrt(RigDistortion.dot(copy, copy));
            // Written as a negated greater-than so that a zero v (0 > 0 is false) or a NaN norm is
            // rejected rather than divided by.
            if (!(norm > 1E-08 * Math.Sqrt(RigDistortion.dot(v, v))))
                return false;
            else {
                for (int i_2 = 0; i_2 <= dim - 1; i_2++)
                    copy[i_2] = copy[i_2] / norm;
                ortho.Add(copy);
                return true;
            }
        }

        /// Solves `L · Lᵀ · x = b` by forward and back substitution.
        internal static FSharpOption<double[]> choleskySubstitute(int n, double[] b, double[] l, Unit unitVar) {
            // Forward pass solves L·y = b using the lower triangle of l.
            double[] y = ArrayModule.ZeroCreate<double>(n);
            for (int i = 0; i < n; i++) {
                double sum = b[i];
                int j = 0;
                while (j <= i - 1) {
                    sum = sum - l[i * n + j] * y[j];
                    j = j + 1;
                }

                y[i] = sum / l[i * n + i];
            }

            double[] result = ArrayModule.ZeroCreate<double>(n);
            // Back pass solves Lᵀ·x = y. Reading l[j·n + i] walks column i of L, which is row i of
            // Lᵀ, so no transpose is ever built.
            for (int i_3 = n - 1; i_3 >= 0; i_3--) {
                double value = y[i_3];
                int j = i_3 + 1;
                while (j <= n - 1) {
                    value = value - l[j * n + i_3] * result[j];
                    j = j + 1;
                }

                result[i_3] = value / l[i_3 * n + i_3];
            }

            return FSharpOption<double[]>.Some(result);
        }

        /// Adds `row × rowᵀ` and `row · value` to the normal equations.
        internal static void accumulateNormal(int dim, double[] normal, double[] rhs, double[] row, double value) {
            // Only entries with j ≥ i are written, so normal holds just its upper triangle until
            // solveCoeffs mirrors it. Zero coefficients are skipped because they add nothing to
            // either rhs or normal.
            for (int i = 0; i < dim; i++) {
                double coefficient = row[i];
                if (coefficient != 0.0) {
                    rhs[i] = rhs[i] + coefficient * value;
                    int j = i;
                    while (j < dim) {
                        normal[i * dim + j] = normal[i * dim + j] + coefficient * row[j];
                        j = j + 1;
                    }
                }
            }
        }

        /// The reduced normal equations, ridged until Cholesky succeeds — see `solveCoeffs`.
        internal static FSharpOption<double[]> solveRidged(
            int reduced,
            double[] projected,
            double[] projectedRhs,
            double ridge,
            int tries) {
            // Each attempt starts from a fresh copy of projected, so ridges do not pile up, and
            // every failed Cholesky raises the ridge 100-fold. tries counts retries: solveReduced
            // passes 6, which gives 7 attempts from the base ridge up to 1e12 times it. None comes
            // back only if all of them fail.
            while (true) {
                double[] copy = ArrayModule.Copy(projected);
                for (int i = 0; i < reduced; i++)
                    copy[i * reduced + i] = copy[i * reduced + i] + ridge;
                FSharpOption<double[]> solution = choleskySolve(reduced, copy, projectedRhs);
                if (solution is not null)
                    return FSharpOption<double[]>.Some(solution.Value);

                if (tries > 0) {
                    double num = ridge * 100.0;
                    tries = tries - 1;
                    ridge = num;
                    continue;
                }

                return FSharpOption<double[]>.None;
            }
        }

        /// Solves the normal equations in the reduced basis and re-expresses the result as coefficients.
        internal static FSharpOption<Tuple<double[], double[]>> solveReduced(
            int m,
            int dim,
            double[] normal,
            double[] rhs,
            double[][] q,
            int reduced,
            Unit unitVar) {
            // With Q the matrix whose columns are q[0..reduced−1], this forms Qᵀ·N·Q and Qᵀ·rhs.
            // For each j it computes work = N·q[j], then sets entry (i, j) to q[i]·work. These are
            // exactly the normal equations of the least-squares problem restricted to span(Q).
            double[] projected = ArrayModule.ZeroCreate<double>(reduced * reduced);
            double[] projectedRhs = ArrayModule.ZeroCreate<double>(reduced);
            double[] work = ArrayModule.ZeroCreate<double>(dim);
            for (int j = 0; j < reduced; j++) {
                double[] qj = q[j];
                for (int i = 0; i < dim; i++) {
                    double sum = 0.0;
                    for (int k = 0; k < dim; k++)
                        sum += normal[i * dim + k] * qj[k];

                    work[i] = sum;
                }

                for (int i_2 = 0; i_2 < reduced; i_2++)
                    projected[i_2 * reduced + j] =
                        RigDistortion.dot(q[i_2], work);
                projectedRhs[j] = RigDistortion.dot(qj, rhs);
            }

            // The base ridge is 1e-10 of the mean diagonal entry, with a floor of 1e-12; a trace
            // of 5e6 over 10 dimensions gives 5e-5. Even an all-zero system then solves, to zero
            // coefficients, because the floor keeps the diagonal positive.
            double trace = 0.0;
            for (int i_3 = 0; i_3 <= reduced - 1; i_3++)
                trace = trace + projected[i_3 * reduced + i_3];
            double baseRidge =
                Math.Max(1E-12, 1E-10 * trace / (double)reduced);
            FSharpOption<double[]> solution =
                RigDistortion.solveRidged(
                    reduced,
                    projected,
                    projectedRhs,
                    baseRidge,
                    6);
            if (solution is not null) {
                double[] multipliers = solution.Value;
                // Maps the reduced solution back with vector = Σ multipliers[i]·q[i]. Its first m
                // entries are coeffsX and the next m are coeffsY, the same column layout
                // solveCoeffs used.
                double[] vector = ArrayModule.ZeroCreate<double>(dim);
                for (int i_4 = 0; i_4 <= reduced - 1; i_4++) {
                    double[] qj = q[i_4];
                    double coefficient = multipliers[i_4];
                    for (int j = 0; j < dim; j++)
                        vector[j] = vector[j] + coefficient * qj[j];
                }

                return
                    FSharpOption<Tuple<double[], double[]>>.Some(
                        new Tuple<double[], double[]>(
                            ArrayModule.GetSubArray(vector, 0, m),
                            ArrayModule.GetSubArray(vector, m, m)));
            }

            return FSharpOption<Tuple<double[], double[]>>.None;
        }

        /// <summary>
        /// True when sample i's radius is at least outerRadiusFraction; heldOutScore uses it to
        /// collect the outer held-out RMS.
        /// </summary>
        internal static bool isOuterHeldOut(Sample[] samples, int i) {
            return samples[i].radius >= RigDistortion.outerRadiusFraction;
        }

        /// <summary>
        /// Same radius test as isOuterHeldOut; buildFit uses it for the outer similarity RMS.
        /// </summary>
        internal static bool isOuterMatch(Sample[] samples, int i) {
            return samples[i].radius >= RigDistortion.outerRadiusFraction;
        }

        /// <summary>
        /// Assembles the final RigDistortionFit from the chosen round. The held-out figures come
        /// from matchValue, and the similarity RMS figures from the storedResX and storedResY of
        /// kept samples. clipped counts the samples of that round that are not in kept.
        /// </summary>
        internal static FSharpResult<RigDistortionFit, string> buildFit(
            FSharpList<FramePairs> frames,
            FSharpList<Tuple<int, FramePairs>> contributing,
            SpatialMatch.SimilarityTransform[] stored,
            SpatialMatch.SimilarityTransform[] usedSimilarities,
            Sample[] samples,
            RigDistortionModel model,
            int[] kept,
            FSharpOption<Tuple<double, double>> matchValue,
            Unit unitVar) {
            // Value fails on None, so fitPooled checks matchValue before calling.
            double heldOutRms = matchValue.Value.Item1;
            double heldOutOuterRms = matchValue.Value.Item2;
            double matchSquared = 0.0;
            double outerMatchSquared = 0.0;
            int outerMatchCount = 0;
            for (int k = 0; k < kept.Length; k++) {
                int index = kept[k];
                Sample sample = samples[index];
                // Squared stored residual of each kept sample; outer samples are also summed
                // separately for the outer figure.
                double squared = sample.storedResX * sample.storedResX + sample.storedResY * sample.storedResY;
                matchSquared = matchSquared + squared;
                if (RigDistortion.isOuterMatch(samples, index)) {
                    outerMatchSquared = outerMatchSquared + squared;
                    outerMatchCount = outerMatchCount + 1;
                }
            }

            // One slot per input frame, with None for frames that had no pairs. stored and
            // usedSimilarities are in contributing order, so position walks both arrays while
            // frameIndex, the original index saved by fit, picks the slot. Each contributing frame
            // gets its refined similarity composed with the inverse of its stored one.
            FSharpOption<SpatialMatch.SimilarityTransform>[] adjustments =
                ArrayModule.Create<FSharpOption<SpatialMatch.SimilarityTransform>>(
                    frames.Length,
                    FSharpOption<SpatialMatch.SimilarityTransform>.None);
            int position = 0;
            FSharpList<Tuple<int, FramePairs>> arg0 = contributing;
            FSharpList<Tuple<int, FramePairs>> t = null;
            while (true) {
                t = arg0.TailOrNull;
                if (t is null) break;
                Tuple<int, FramePairs> tupledArg = arg0.HeadOrDefault;
                int num = position;
                int frameIndex = tupledArg.Item1;
                SpatialMatch.SimilarityTransform value =
                    composeSimilarity(
                        usedSimilarities[num],
                        SpatialMatch.invertTransform(stored[num]));
                adjustments[frameIndex] =
                    FSharpOption<SpatialMatch.SimilarityTransform>.Some(value);
                position = position + 1;
                arg0 = t;
            }

            return
                FSharpResult<RigDistortion.RigDistortionFit, string>.NewOk(
                    new RigDistortionFit(
                        model,
                        contributing.Length,
                        kept.Length,
                        samples.Length - kept.Length,
                        heldOutRms,
                        heldOutOuterRms,
                        RigDistortion.rootMeanSquare(matchSquared, kept.Length),
                        RigDistortion.rootMeanSquare(outerMatchSquared, outerMatchCount),
                        adjustments));
        }

        /// <summary>
        /// Alternates coefficient fitting and similarity refinement, starting from the frames'
        /// stored similarities. Each round rebuilds samples under the current similarities, fits
        /// them with fitClipped and computes the RMS over the kept samples. A round becomes best
        /// only if it lowers that RMS. The best round is then cross-validated and packaged; an
        /// error comes back when no round fits or no fold can be scored.
        /// </summary>
        internal static FSharpResult<RigDistortionFit, string> fitPooled(
            int width,
            int height,
            FSharpList<FramePairs> frames,
            FSharpList<Tuple<int, FramePairs>> contributing,
            int pooledCount,
            Unit unitVar) {
            // The degree is fixed once from the pooled count: 200 or more pairs give 3 (10
            // coefficients per axis), fewer give 2 (6 per axis).
            int degree = pooledCount >= RigDistortion.Degree3MinPairs ? 3 : 2;
            SpatialMatch.SimilarityTransform[] stored =
                ArrayModule.OfList(
                    ListModule.Map<Tuple<int, FramePairs>, SpatialMatch.SimilarityTransform>(
                        StoredSimilarity.Instance,
                        contributing));
            SpatialMatch.SimilarityTransform[] usedSimilarities =
                ArrayModule.Copy(stored);
            FSharpOption<Tuple<Sample[], int[], RigDistortionModel,
                SpatialMatch.SimilarityTransform[], double
            >> best = null;
            int round = 0;
            bool continuing = true;
            while (continuing && round <= RigDistortion.RefinementRounds) {
                Sample[] samples =
                    RigDistortion.buildSamples(
                                degree,
                                width,
                                height,
                                contributing,
                                usedSimilarities);
                // Every sample of the round is offered to fitClipped. Clipping starts afresh each
                // round because the samples change with the similarities.
                int[] all = new int[samples.Length];
                for (int i = 0; i < all.Length; i++)
                    all[i] = i;

                FSharpOption<Tuple<double[], double[], int[]>> clipped =
                    RigDistortion.fitClipped(
                            degree,
                            width,
                            height,
                            samples,
                            all);
                // A failed fit ends the loop but keeps any earlier best. If it happens in round 0,
                // best stays empty, which becomes the singular-system error.
                if (clipped is null)
                    continuing = false;
                else {
                    int[] kept = clipped.Value.Item3;
                    double[] coeffsY = clipped.Value.Item2;
                    double[] coeffsX = clipped.Value.Item1;
                    double squared = 0.0;
                    for (int nextIndex = 0; nextIndex < kept.Length; nextIndex++) {
                        int index = kept[nextIndex];
                        double value =
                            RigDistortion.residualMagnitude(coeffsX, coeffsY, samples[index]);
                        squared = squared + value * value;
                    }

                    // RMS of the kept samples' residual magnitudes under the freshly fitted
                    // coefficients; this is the figure the rounds compete on.
                    double rms = Math.Sqrt(squared / kept.Length);
                    // Rounds must strictly improve, and an RMS not below the best ends the loop
                    // with the earlier round kept. An improvement under 1% still replaces best but
                    // stops further rounds. Example with best 2.0: a new 1.5 is kept and
                    // continues; 1.99 is kept and stops, being above 1.98; 2.1 is discarded and
                    // stops.
                    if (best is not null && rms >= best.Value.Item5)
                        continuing = false;
                    else {
                        bool stalled = best is not null && rms > best.Value.Item5 * (1.0 - 0.01);
                        RigDistortionModel model =
                            new RigDistortionModel(degree, coeffsX, coeffsY, width, height);
                        // usedSimilarities is copied into best so the similarities recorded for
                        // this round never share an array with the ones later rounds work from.
                        best =
                            FSharpOption<Tuple<Sample[], int[], RigDistortionModel,
                                SpatialMatch.SimilarityTransform[], double
                            >>.Some(
                                new Tuple<Sample[], int[], RigDistortionModel,
                                    SpatialMatch.SimilarityTransform[], double
                                >(
                                    samples,
                                    kept,
                                    model,
                                    ArrayModule.Copy(usedSimilarities),
                                    rms));
                        // Refinement runs only when another round will follow, so best always
                        // holds the similarities its own samples were built from.
                        if (stalled || round == RigDistortion.RefinementRounds)
                            continuing = false;
                        else
                            usedSimilarities =
                                RigDistortion.refineSimilarities(
                                    model,
                                    samples,
                                    kept,
                                    usedSimilarities);
                    }
                }

                round = round + 1;
            }

            // best is still empty only when the fit in round 0 failed.
            if (best is null)
                return
                    FSharpResult<RigDistortion.RigDistortionFit, string>.NewError(
                        "the pooled system is singular");

            SpatialMatch.SimilarityTransform[] similarities = best.Value.Item4;
            Sample[] samples_2 = best.Value.Item1;
            RigDistortionModel model_2 = best.Value.Item3;
            int[] kept_2 = best.Value.Item2;
            // Cross-validation uses the best round's samples and kept set with the same degree.
            FSharpOption<Tuple<double, double>> matchValue =
                RigDistortion.heldOutScore(
                    degree,
                    width,
                    height,
                    samples_2,
                    kept_2);
            if (matchValue is null)
                return
                    FSharpResult<RigDistortion.RigDistortionFit, string>.NewError(
                        "not enough pairs to score the model on held-out folds");

            return
                RigDistortion.buildFit(
                    frames,
                    contributing,
                    stored,
                    similarities,
                    samples_2,
                    model_2,
                    kept_2,
                    matchValue,
                    null);
        }

        /// <summary>
        /// Fitted displacement field: the degree, the x and y coefficients in fillBasis order (each
        /// (degree+1)(degree+2)/2 long), and the canvas width and height that maxGradient divides
        /// by. The constructor stores the arrays it is given without copying. Equality and hashing
        /// cover all five fields, with arrays compared element by element.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RigDistortionModel : IEquatable<RigDistortionModel>, IStructuralEquatable, IComparable<RigDistortionModel>, IComparable, IStructuralComparable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int degree;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double[] coeffsX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double[] coeffsY;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int width;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int height;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int Degree {
                [DebuggerNonUserCode]
                get {
                    return this.degree;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public double[] CoeffsX {
                [DebuggerNonUserCode]
                get {
                    return this.coeffsX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public double[] CoeffsY {
                [DebuggerNonUserCode]
                get {
                    return this.coeffsY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public int Width {
                [DebuggerNonUserCode]
                get {
                    return this.width;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public int Height {
                [DebuggerNonUserCode]
                get {
                    return this.height;
                }
            }

            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(RigDistortionModel))]
            public RigDistortionModel(int degree, double[] coeffsX, double[] coeffsY, int width, int height) {
                this.degree = degree;
                this.coeffsX = coeffsX;
                this.coeffsY = coeffsY;
                this.width = width;
                this.height = height;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RigDistortionModel, string>>(
                    new PrintfFormat<FSharpFunc<RigDistortionModel, string>, Unit, string, string, RigDistortionModel>("%+A")).Invoke(
                    this);
            }

            /// <summary>
            /// Orders by degree first. A smaller degree returns at once; otherwise compareModelRest
            /// receives the degree result together with the remaining fields.
            /// </summary>
            public int CompareTo(RigDistortionModel obj) {
                if (obj is not null) {
                    int num = this.degree;
                    int other = obj.degree;
                    int i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i < 0)
                        return i;

                    return RigDistortion.compareModelRest(this, obj, i, null);
                }

                return 1;
            }

            public int CompareTo(object obj) {
                return this.CompareTo((RigDistortionModel)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                RigDistortionModel typedObj = (RigDistortionModel)obj;
                if (typedObj is not null)
                    return RigDistortion.compareModelWith(comp, this, typedObj, null);

                return 1;
            }

            /// <summary>
            /// Combines the field hashes in reverse declaration order. Arrays are hashed by content
            /// through comp, so models that are equal element by element hash equally.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 + (this.height + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.width + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(
                        comp,
                        this.coeffsY) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(
                        comp,
                        this.coeffsX) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.degree + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(RigDistortionModel obj, IEqualityComparer comp) {
                if (obj is not null)
                    return this.degree == obj.degree &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, this.coeffsX, obj.coeffsX) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, this.coeffsY, obj.coeffsY) &&
                        this.width == obj.width &&
                        this.height == obj.height;

                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                RigDistortionModel tobj = obj as RigDistortionModel;
                return tobj is not null && this.Equals(tobj, comp);
            }

            /// <summary>
            /// Arrays are compared element by element under ER semantics, where NaN equals NaN, so
            /// a model always equals itself even with NaN coefficients.
            /// </summary>
            public bool Equals(RigDistortionModel obj) {
                if (obj is not null)
                    return this.degree == obj.degree &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double[]>(this.coeffsX, obj.coeffsX) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double[]>(this.coeffsY, obj.coeffsY) &&
                        this.width == obj.width &&
                        this.height == obj.height;

                return false;
            }

            public override bool Equals(object obj) {
                RigDistortionModel tobj = obj as RigDistortionModel;
                return tobj is not null && this.Equals(tobj);
            }
        }

        /// <summary>
        /// Input for one frame: its stored similarity transform and its point pairs as four-number
        /// tuples. fit skips frames whose pairs are null or empty. The stored similarity seeds
        /// fitPooled and is the baseline that buildFit measures adjustments from.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class FramePairs : IEquatable<FramePairs>, IStructuralEquatable, IComparable<FramePairs>, IComparable, IStructuralComparable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal SpatialMatch.SimilarityTransform similarity;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Tuple<double, double, double, double>[] pairs;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public SpatialMatch.SimilarityTransform Similarity {
                [DebuggerNonUserCode]
                get {
                    return this.similarity;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public Tuple<double, double, double, double>[] Pairs {
                [DebuggerNonUserCode]
                get {
                    return this.pairs;
                }
            }

            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(FramePairs))]
            public FramePairs(
                SpatialMatch.SimilarityTransform similarity,
                Tuple<double, double, double, double>[] pairs) {
                this.similarity = similarity;
                this.pairs = pairs;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FramePairs, string>>(
                    new PrintfFormat<FSharpFunc<FramePairs, string>, Unit, string, string, FramePairs>("%+A")).Invoke(
                    this);
            }

            /// <summary>
            /// Orders by similarity, then by the pairs arrays compared element by element.
            /// </summary>
            public int CompareTo(FramePairs obj) {
                if (obj is not null) {
                    IComparer comp = LanguagePrimitives.GenericComparer;
                    int i = this.similarity.CompareTo((object)obj.similarity, comp);
                    if (i != 0)
                        return i;

                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Tuple<double, double, double, double>[]>(
                        LanguagePrimitives.GenericComparer,
                        this.pairs,
                        obj.pairs);
                }

                return 1;
            }

            public int CompareTo(object obj) {
                return this.CompareTo((FramePairs)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                FramePairs typedObj = (FramePairs)obj;
                if (typedObj is not null) {
                    int i = this.similarity.CompareTo((object)typedObj.similarity, comp);
                    if (i != 0)
                        return i;

                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Tuple<double, double, double, double>[]>(
                        comp,
                        this.pairs,
                        typedObj.pairs);
                }

                return 1;
            }

            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Tuple<double, double, double, double>[]>(
                        comp,
                        this.pairs) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (this.similarity.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(FramePairs obj, IEqualityComparer comp) {
                if (obj is not null)
                    return this.similarity.Equals(obj.similarity, comp) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<
                            Tuple<double, double, double, double>[]>(comp, this.pairs, obj.pairs);

                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                FramePairs tobj = obj as FramePairs;
                return tobj is not null && this.Equals(tobj, comp);
            }

            public bool Equals(FramePairs obj) {
                if (obj is not null)
                    return this.similarity.Equals(obj.similarity) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                            Tuple<double, double, double, double>[]>(this.pairs, obj.pairs);

                return false;
            }

            public override bool Equals(object obj) {
                FramePairs tobj = obj as FramePairs;
                return tobj is not null && this.Equals(tobj);
            }
        }

        /// <summary>
        /// Result of fit: the model, the number of contributing frames, and the kept and clipped
        /// sample counts. It also holds the held-out RMS overall and for outer samples, the
        /// stored-residual RMS over kept samples overall and outer, and the per-frame similarity
        /// adjustments.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RigDistortionFit : IEquatable<RigDistortionFit>, IStructuralEquatable, IComparable<RigDistortionFit>, IComparable, IStructuralComparable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal RigDistortionModel model;

            /// <summary>
            /// Number of frames that had at least one pair, not the length of adjustments.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int frames;

            /// <summary>
            /// Samples kept after clipping in the best round.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int pairs;

            /// <summary>
            /// Samples of the best round that clipping left out.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int clipped;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double heldOutRms;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double heldOutOuterRms;

            /// <summary>
            /// RMS of (storedResX, storedResY) over the kept samples; similarityOuterRms does the
            /// same for outer samples only.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double similarityRms;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double similarityOuterRms;

            /// <summary>
            /// One entry per input frame in input order; None for frames that contributed no pairs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<SpatialMatch.SimilarityTransform>[] adjustments;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public RigDistortionModel Model {
                [DebuggerNonUserCode]
                get {
                    return this.model;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int Frames {
                [DebuggerNonUserCode]
                get {
                    return this.frames;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int Pairs {
                [DebuggerNonUserCode]
                get {
                    return this.pairs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public int Clipped {
                [DebuggerNonUserCode]
                get {
                    return this.clipped;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public double HeldOutRms {
                [DebuggerNonUserCode]
                get {
                    return this.heldOutRms;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public double HeldOutOuterRms {
                [DebuggerNonUserCode]
                get {
                    return this.heldOutOuterRms;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public double SimilarityRms {
                [DebuggerNonUserCode]
                get {
                    return this.similarityRms;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public double SimilarityOuterRms {
                [DebuggerNonUserCode]
                get {
                    return this.similarityOuterRms;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public FSharpOption<SpatialMatch.SimilarityTransform>[] Adjustments {
                [DebuggerNonUserCode]
                get {
                    return this.adjustments;
                }
            }

            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(RigDistortionFit))]
            public RigDistortionFit(
                RigDistortionModel model,
                int frames,
                int pairs,
                int clipped,
                double heldOutRms,
                double heldOutOuterRms,
                double similarityRms,
                double similarityOuterRms,
                FSharpOption<SpatialMatch.SimilarityTransform>[] adjustments) {
                this.model = model;
                this.frames = frames;
                this.pairs = pairs;
                this.clipped = clipped;
                this.heldOutRms = heldOutRms;
                this.heldOutOuterRms = heldOutOuterRms;
                this.similarityRms = similarityRms;
                this.similarityOuterRms = similarityOuterRms;
                this.adjustments = adjustments;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RigDistortionFit, string>>(
                    new PrintfFormat<FSharpFunc<RigDistortionFit, string>, Unit, string, string, RigDistortionFit>("%+A")).Invoke(
                    this);
            }

            /// <summary>
            /// Compares model, frames, pairs, then clipped. A negative clipped result returns at
            /// once; otherwise compareFitRest receives it together with the remaining fields.
            /// </summary>
            public int CompareTo(RigDistortionFit obj) {
                if (obj is not null) {
                    IComparer comp = LanguagePrimitives.GenericComparer;
                    int i = this.model.CompareTo((object)obj.model, comp);
                    if (i != 0)
                        return i;

                    int num = this.frames;
                    int other = obj.frames;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i != 0)
                        return i;

                    num = this.pairs;
                    other = obj.pairs;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i != 0)
                        return i;

                    num = this.clipped;
                    other = obj.clipped;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i < 0)
                        return i;

                    return RigDistortion.compareFitRest(this, obj, i, null);
                }

                return 1;
            }

            public int CompareTo(object obj) {
                return this.CompareTo((RigDistortionFit)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                RigDistortionFit typedObj = (RigDistortionFit)obj;
                if (typedObj is not null) {
                    int i = this.model.CompareTo((object)typedObj.model, comp);
                    if (i != 0)
                        return i;

                    int num = this.frames;
                    int other = typedObj.frames;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i != 0)
                        return i;

                    num = this.pairs;
                    other = typedObj.pairs;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i != 0)
                        return i;

                    num = this.clipped;
                    other = typedObj.clipped;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i < 0)
                        return i;

                    return RigDistortion.compareFitWith(comp, this, typedObj, i, null);
                }

                return 1;
            }

            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<
                        FSharpOption<SpatialMatch.SimilarityTransform>[]>(
                        comp,
                        this.adjustments) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(
                        comp,
                        this.similarityOuterRms) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(
                        comp,
                        this.similarityRms) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(
                        comp,
                        this.heldOutOuterRms) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(
                        comp,
                        this.heldOutRms) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.clipped + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.pairs + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.frames + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.model.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(RigDistortionFit obj, IEqualityComparer comp) {
                if (obj is not null)
                    return this.model.Equals(obj.model, comp) &&
                        this.frames == obj.frames &&
                        this.pairs == obj.pairs &&
                        this.clipped == obj.clipped &&
                        this.heldOutRms == obj.heldOutRms &&
                        this.heldOutOuterRms == obj.heldOutOuterRms &&
                        this.similarityRms == obj.similarityRms &&
                        this.similarityOuterRms == obj.similarityOuterRms &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<
                            FSharpOption<SpatialMatch.SimilarityTransform>[]>(comp, this.adjustments, obj.adjustments);

                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                RigDistortionFit tobj = obj as RigDistortionFit;
                return tobj is not null && this.Equals(tobj, comp);
            }

            /// <summary>
            /// Checks the model and the three counts here; equalsFitRest covers the remaining
            /// fields.
            /// </summary>
            public bool Equals(RigDistortionFit obj) {
                if (obj is not null)
                    return this.model.Equals(obj.model) &&
                        this.frames == obj.frames &&
                        this.pairs == obj.pairs &&
                        this.clipped == obj.clipped &&
                        RigDistortion.equalsFitRest(this, obj, null);

                return false;
            }

            public override bool Equals(object obj) {
                RigDistortionFit tobj = obj as RigDistortionFit;
                return tobj is not null && this.Equals(tobj);
            }
        }

        /// <summary>
        /// Stored form of a model: a version number plus the same degree, coefficients and canvas
        /// size. modelFromDocument validates it and copies it into a RigDistortionModel.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class RigDistortionDocument : IEquatable<RigDistortionDocument>, IStructuralEquatable, IComparable<RigDistortionDocument>, IComparable, IStructuralComparable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int version;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int degree;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double[] coeffsX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double[] coeffsY;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int width;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int height;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int Version {
                [DebuggerNonUserCode]
                get {
                    return this.version;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int Degree {
                [DebuggerNonUserCode]
                get {
                    return this.degree;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public double[] CoeffsX {
                [DebuggerNonUserCode]
                get {
                    return this.coeffsX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public double[] CoeffsY {
                [DebuggerNonUserCode]
                get {
                    return this.coeffsY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public int Width {
                [DebuggerNonUserCode]
                get {
                    return this.width;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public int Height {
                [DebuggerNonUserCode]
                get {
                    return this.height;
                }
            }

            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(RigDistortionDocument))]
            public RigDistortionDocument(
                int version,
                int degree,
                double[] coeffsX,
                double[] coeffsY,
                int width,
                int height) {
                this.version = version;
                this.degree = degree;
                this.coeffsX = coeffsX;
                this.coeffsY = coeffsY;
                this.width = width;
                this.height = height;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<RigDistortionDocument, string>>(
                    new PrintfFormat<
                        FSharpFunc<RigDistortionDocument, string>,
                        Unit,
                        string,
                        string,
                        RigDistortionDocument>(
                        "%+A")).Invoke(
                    this);
            }

            public int CompareTo(RigDistortionDocument obj) {
                if (obj is not null) {
                    int num = this.version;
                    int other = obj.version;
                    int i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i != 0)
                        return i;

                    num = this.degree;
                    other = obj.degree;
                    i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i < 0)
                        return i;

                    return RigDistortion.compareDocumentRest(this, obj, i, null);
                }

                return 1;
            }

            public int CompareTo(object obj) {
                return this.CompareTo((RigDistortionDocument)obj);
            }

            /// <summary>
            /// Compares version here, then hands every further field to compareDocumentWith.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                RigDistortionDocument typedObj = (RigDistortionDocument)obj;
                if (typedObj is not null) {
                    int num = this.version;
                    int other = typedObj.version;
                    int i = (num > other ? 1 : 0) - (num < other ? 1 : 0);
                    if (i != 0)
                        return i;

                    return RigDistortion.compareDocumentWith(comp, this, typedObj, null);
                }

                return 1;
            }

            public int GetHashCode(IEqualityComparer comp) {
                int num = 0;
                num = -1640531527 + (this.height + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.width + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(
                        comp,
                        this.coeffsY) + ((num << 6) + (num >> 2)));
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double[]>(
                        comp,
                        this.coeffsX) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.degree + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.version + ((num << 6) + (num >> 2)));
                return num;
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            public bool Equals(RigDistortionDocument obj, IEqualityComparer comp) {
                if (obj is not null)
                    return this.version == obj.version &&
                        this.degree == obj.degree &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, this.coeffsX, obj.coeffsX) &&
                        LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, this.coeffsY, obj.coeffsY) &&
                        this.width == obj.width &&
                        this.height == obj.height;

                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                RigDistortionDocument tobj = obj as RigDistortionDocument;
                return tobj is not null && this.Equals(tobj, comp);
            }

            public bool Equals(RigDistortionDocument obj) {
                if (obj is not null)
                    return this.version == obj.version &&
                        this.degree == obj.degree &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double[]>(this.coeffsX, obj.coeffsX) &&
                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double[]>(this.coeffsY, obj.coeffsY) &&
                        this.width == obj.width &&
                        this.height == obj.height;

                return false;
            }

            public override bool Equals(object obj) {
                RigDistortionDocument tobj = obj as RigDistortionDocument;
                return tobj is not null && this.Equals(tobj);
            }
        }

        /// <summary>
        /// Closure returned by inverseOf, holding the model and the similarity that was already
        /// inverted there.
        /// </summary>
        [Serializable]
        internal sealed class InverseMap :
            OptimizedClosures.FSharpFunc<double, double, Tuple<double, double>> {
            public RigDistortionModel model;

            public SpatialMatch.SimilarityTransform inverse;

            [DebuggerNonUserCode]
            internal InverseMap(RigDistortionModel model, SpatialMatch.SimilarityTransform inverse) {
                this.model = model;
                this.inverse = inverse;
            }

            /// <summary>
            /// Maps a point (rx, ry) into distorted coordinates. It undistorts the point and
            /// applies the inverse similarity to get t, then solves x + displace(x) = t by the
            /// fixed-point iteration x ← t − displace(x), starting from x = t.
            /// </summary>
            public override Tuple<double, double> Invoke(double rx, double ry) {
                Tuple<double, double> undistorted = RigDistortion.undistort(model, rx, ry);
                Tuple<double, double> target = SpatialMatch.applyTransform(inverse, undistorted.Item1, undistorted.Item2);
                double tx = target.Item1;
                double ty = target.Item2;
                double x = tx;
                double y = ty;
                int iterations = 0;
                bool converged = false;
                // Stops once both coordinates move by less than 0.0001 in one step, or after
                // MinPooledPairs (40) steps, returning the last iterate either way. The iteration
                // settles when displace changes by less than one unit per unit of movement near
                // the solution. Example: a purely constant displacement c gives x1 = t − c and
                // then a zero step, so it converges after two iterations.
                while (!converged && iterations < RigDistortion.MinPooledPairs) {
                    Tuple<double, double> distortion = RigDistortion.displace(model, x, y);
                    double fx = distortion.Item1;
                    double fy = distortion.Item2;
                    double next = tx - fx;
                    double nextY = ty - fy;
                    double dx = next - x;
                    double dy = nextY - y;
                    x = next;
                    y = nextY;
                    iterations = iterations + 1;
                    if (
                        Math.Abs(dx) < 0.0001
                     && Math.Abs(dy) < 0.0001)
                        converged = true;
                }

                return new Tuple<double, double>(x, y);
            }
        }

        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class Sample : IEquatable<Sample>, IStructuralEquatable, IComparable<Sample>, IComparable, IStructuralComparable {
            /// <summary>
            /// a and b form the matrix [[a, −b], [b, a]] that predictedResidual and solveCoeffs
            /// apply to the basisT displacement.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double a;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double b;

            /// <summary>
            /// Residual components that the two equations of solveCoeffs are fitted to.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double resX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double resY;

            /// <summary>
            /// Residual components that buildFit turns into the similarity RMS figures.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double storedResX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double storedResY;

            /// <summary>
            /// rx, ry and tx, ty are the two points of the pair; UndistortedPair undistorts both
            /// before refineSimilarities re-estimates the frame's transform.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double rx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double ry;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double tx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double ty;

            /// <summary>
            /// Index into the similarities array, which is in contributing order;
            /// refineSimilarities groups kept samples by it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int frame;

            /// <summary>
            /// Compared against outerRadiusFraction to mark a sample as outer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double radius;

            /// <summary>
            /// basisT and basisR are monomial vectors, each at least as long as the coefficient
            /// arrays. predictedResidual applies the (a, b) map to the basisT displacement and
            /// subtracts the basisR one.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double[] basisT;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal double[] basisR;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal double A {
                [DebuggerNonUserCode]
                get {
                    return this.a;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal double B {
                [DebuggerNonUserCode]
                get {
                    return this.b;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal double ResX {
                [DebuggerNonUserCode]
                get {
                    return this.resX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal double ResY {
                [DebuggerNonUserCode]
                get {
                    return this.resY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal double StoredResX {
                [DebuggerNonUserCode]
                get {
                    return this.storedResX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            internal double StoredResY {
                [DebuggerNonUserCode]
                get {
                    return this.storedResY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            internal double Rx {
                [DebuggerNonUserCode]
                get {
                    return this.rx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            internal double Ry {
                [DebuggerNonUserCode]
                get {
                    return this.ry;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            internal double Tx {
                [DebuggerNonUserCode]
                get {
                    return this.tx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9)]
            internal double Ty {
                [DebuggerNonUserCode]
                get {
                    return this.ty;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 10)]
            internal int Frame {
                [DebuggerNonUserCode]
                get {
                    return this.frame;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 11)]
            internal double Radius {
                [DebuggerNonUserCode]
                get {
                    return this.radius;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 12)]
            internal double[] BasisT {
                [DebuggerNonUserCode]
                get {
                    return this.basisT;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 13)]
            internal double[] BasisR {
                [DebuggerNonUserCode]
                get {
                    return this.basisR;
                }
            }

            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Sample))]
            internal Sample(
                double a,
                double b,
                double resX,
                double resY,
                double storedResX,
                double storedResY,
                double rx,
                double ry,
                double tx,
                double ty,
                int frame,
                double radius,
                double[] basisT,
                double[] basisR) {
                this.a = a;
                this.b = b;
                this.resX = resX;
                this.resY = resY;
                this.storedResX = storedResX;
                this.storedResY = storedResY;
                this.rx = rx;
                this.ry = ry;
                this.tx = tx;
                this.ty = ty;
                this.frame = frame;
                this.radius = radius;
                this.basisT = basisT;
                this.basisR = basisR;
            }

            public override string ToString() {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Sample, string>>(
                    new PrintfFormat<FSharpFunc<Sample, string>, Unit, string, string, Sample>("%+A")).Invoke(
                    this);
            }

            public int CompareTo(Sample obj) {
                return obj is not null ? RigDistortion.compareSample(this, obj, null) : 1;
            }

            public int CompareTo(object obj) {
                return this.CompareTo((Sample)obj);
            }

            public int CompareTo(object obj, IComparer comp) {
                Sample typedObj = (Sample)obj;
                return typedObj is not null ?
                    RigDistortion.compareSampleWith(comp, this, typedObj, null) :
                    1;
            }

            public int GetHashCode(IEqualityComparer comp) {
                return RigDistortion.hashSample(comp, this, null);
            }

            public override int GetHashCode() {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Checks the first five fields here and leaves the rest to equalsSampleWith.
            /// </summary>
            internal bool Equals(Sample obj, IEqualityComparer comp) {
                if (obj is not null)
                    return this.a == obj.a &&
                        this.b == obj.b &&
                        this.resX == obj.resX &&
                        this.resY == obj.resY &&
                        this.storedResX == obj.storedResX &&
                        RigDistortion.equalsSampleWith(this, obj, comp, null);

                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp) {
                Sample tobj = obj as Sample;
                return tobj is not null && this.Equals(tobj, comp);
            }

            public bool Equals(Sample obj) {
                if (obj is not null)
                    return RigDistortion.equalsSample(this, obj, null);

                return false;
            }

            public override bool Equals(object obj) {
                Sample tobj = obj as Sample;
                return tobj is not null && this.Equals(tobj);
            }
        }

        /// <summary>
        /// Filter predicate on (index, magnitude) pairs: keeps a pair whose magnitude is at most
        /// limit, so a NaN magnitude is always dropped.
        /// </summary>
        [Serializable]
        internal sealed class WithinLimit : FSharpFunc<Tuple<int, double>, bool> {
            public double limit;

            [DebuggerNonUserCode]
            internal WithinLimit(double limit) {
                this.limit = limit;
            }

            public override bool Invoke(Tuple<int, double> tupledArg) {
                double magnitude = tupledArg.Item2;
                return magnitude <= limit;
            }
        }

        /// <summary>
        /// MapIndexed callback for refineSimilarities: position selects a frame's group of kept
        /// sample indices, and current is that frame's similarity.
        /// </summary>
        [Serializable]
        internal sealed class RefineFrame :
            OptimizedClosures.FSharpFunc<int, SpatialMatch.SimilarityTransform, SpatialMatch.SimilarityTransform> {
            public RigDistortionModel model;

            public Sample[] samples;

            public List<int>[] grouped;

            [DebuggerNonUserCode]
            internal RefineFrame(RigDistortionModel model, Sample[] samples, List<int>[] grouped) {
                this.model = model;
                this.samples = samples;
                this.grouped = grouped;
            }

            public override SpatialMatch.SimilarityTransform Invoke(
                int position,
                SpatialMatch.SimilarityTransform current) {
                List<int> indices = grouped[position];
                // With fewer than two samples the current transform is returned unchanged, and the
                // same happens when estimation returns None.
                if (indices.Count < 2) return current;
                FSharpOption<SpatialMatch.SimilarityTransform> estimated =
                    SpatialMatch.estimateTransformFromPairs(
                        ArrayModule.OfSeq<Tuple<double, double, double, double>>(
                            SeqModule.Map<int, Tuple<double, double, double, double>>(
                                new UndistortedPair(this.model, this.samples),
                                indices)));
                if (estimated is null)
                    return current;

                return estimated.Value;
            }
        }

        /// <summary>
        /// Turns sample index i into the tuple (rx, ry, tx, ty) with both points passed through
        /// undistort for the current model; this is the layout estimateTransformFromPairs receives.
        /// </summary>
        [Serializable]
        internal sealed class UndistortedPair : FSharpFunc<int, Tuple<double, double, double, double>> {
            public RigDistortionModel model;

            public Sample[] samples;

            [DebuggerNonUserCode]
            internal UndistortedPair(RigDistortionModel model, Sample[] samples) {
                this.model = model;
                this.samples = samples;
            }

            public override Tuple<double, double, double, double> Invoke(int i) {
                Sample sample = samples[i];
                Tuple<double, double> reference = RigDistortion.undistort(this.model, sample.rx, sample.ry);
                Tuple<double, double> next = RigDistortion.undistort(this.model, sample.tx, sample.ty);
                return new Tuple<double, double, double, double>(reference.Item1, reference.Item2, next.Item1, next.Item2);
            }
        }

        /// <summary>
        /// Keeps sample indices with i % 5 ≠ fold. With HeldOutFold it splits kept into two
        /// disjoint parts for each fold 0..4; for example, index 7 is held out in fold 2 and trains
        /// in the other four.
        /// </summary>
        [Serializable]
        internal sealed class TrainingFold : FSharpFunc<int, bool> {
            public int fold;

            [DebuggerNonUserCode]
            internal TrainingFold(int fold) {
                this.fold = fold;
            }

            public override bool Invoke(int i) {
                return i % 5 != this.fold;
            }
        }

        /// <summary>
        /// Complement of TrainingFold: keeps the indices with i % 5 equal to fold.
        /// </summary>
        [Serializable]
        internal sealed class HeldOutFold : FSharpFunc<int, bool> {
            public int fold;

            [DebuggerNonUserCode]
            internal HeldOutFold(int fold) {
                this.fold = fold;
            }

            public override bool Invoke(int i) {
                return i % 5 == this.fold;
            }
        }

        /// <summary>
        /// Filter used by fit: a frame contributes only when its pairs array is non-null and
        /// non-empty. The closure holds no state, so one shared Instance serves every call.
        /// </summary>
        [Serializable]
        internal sealed class HasPairs : FSharpFunc<Tuple<int, FramePairs>, bool> {
            [DebuggerNonUserCode]
            internal HasPairs() { }

            public override bool Invoke(Tuple<int, FramePairs> tupledArg) {
                FramePairs framePairs = tupledArg.Item2;
                if (framePairs.pairs is not null)
                    return framePairs.pairs.Length > 0;

                return false;
            }

            internal static readonly HasPairs Instance = new HasPairs();
        }

        /// <summary>
        /// Extracts each contributing frame's stored similarity, giving fitPooled its starting
        /// transforms in contributing order.
        /// </summary>
        [Serializable]
        internal sealed class StoredSimilarity : FSharpFunc<Tuple<int, FramePairs>, SpatialMatch.SimilarityTransform> {
            [DebuggerNonUserCode]
            internal StoredSimilarity() { }

            public override SpatialMatch.SimilarityTransform Invoke(Tuple<int, FramePairs> tupledArg) {
                FramePairs framePairs = tupledArg.Item2;
                return framePairs.similarity;
            }

            internal static readonly StoredSimilarity Instance = new StoredSimilarity();
        }
    }
}
