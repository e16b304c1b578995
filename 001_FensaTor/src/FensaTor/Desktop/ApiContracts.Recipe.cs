/*
 * Gives the two recipe DTOs value equality so that equal recipes compare and hash alike.
 * RecipeRejectionParams checks its three fields directly, and IntegrationRecipeDto checks an array
 * of its seventeen fields, reaching the rejection params through comp. Both are mutable, with a
 * parameterless constructor for serializers, so their hash follows the current property values and
 * an instance changed while it is a dictionary key is no longer found.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts {
    /// Rejection bounds of a recipe: low and high clip in sigmas, and the clipping passes.
    [CLIMutable]
    public sealed class RecipeRejectionParams : IStructuralEquatable {
        public double Low { get; set; }
        public double High { get; set; }
        public int MaxIterations { get; set; }

        public RecipeRejectionParams(double Low, double High, int MaxIterations) {
            this.Low = Low; this.High = High; this.MaxIterations = MaxIterations;
        }

        /// <summary>
        /// Leaves Low, High and MaxIterations at 0 until a serializer or caller sets them.
        /// </summary>
        public RecipeRejectionParams() { }

        /// <summary>
        /// comp is not used; double.Equals treats NaN as equal to NaN, so a Low of NaN on both
        /// sides still matches.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is RecipeRejectionParams o && Low.Equals(o.Low) && High.Equals(o.High) && MaxIterations == o.MaxIterations;
        /// <summary>
        /// HashCode.Combine is seeded per process, so these hashes differ between runs and must not
        /// be stored.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => System.HashCode.Combine(Low, High, MaxIterations);
        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// An integration recipe as presets and the last-used store keep it: normalization grid,
    /// rejection, the quality weights (null = resolved from the stored layers), master denoise
    /// and pixel repair switches, interpolation.
    [CLIMutable]
    public sealed class IntegrationRecipeDto : IStructuralEquatable {
        public string GridStrategy { get; set; }
        public string RejectionMethod { get; set; }
        public RecipeRejectionParams RejectionMethodParams { get; set; }
        public double? PixelrejectMin { get; set; }
        public double? Fwhm { get; set; }
        public double? Hfr { get; set; }
        public double? Eccentricity { get; set; }
        public double? StarCount { get; set; }
        public double? Snr { get; set; }
        public double? Background { get; set; }
        public double? MinWeight { get; set; }
        public int? ItersMaybe { get; set; }
        public bool? ContributionValidation { get; set; }
        public bool? BestContiguous { get; set; }
        public bool? Denoise { get; set; }
        public bool? PixelRepair { get; set; }
        public string Interpolation { get; set; }

        public IntegrationRecipeDto(string GridStrategy, string RejectionMethod, RecipeRejectionParams RejectionMethodParams, double? PixelrejectMin, double? Fwhm, double? Hfr, double? Eccentricity, double? StarCount, double? Snr, double? Background, double? MinWeight, int? ItersMaybe, bool? ContributionValidation, bool? BestContiguous, bool? Denoise, bool? PixelRepair, string Interpolation) {
            this.GridStrategy = GridStrategy; this.RejectionMethod = RejectionMethod; this.RejectionMethodParams = RejectionMethodParams; this.PixelrejectMin = PixelrejectMin;
            this.Fwhm = Fwhm; this.Hfr = Hfr; this.Eccentricity = Eccentricity; this.StarCount = StarCount; this.Snr = Snr; this.Background = Background;
            this.MinWeight = MinWeight; this.ItersMaybe = ItersMaybe; this.ContributionValidation = ContributionValidation; this.BestContiguous = BestContiguous;
            this.Denoise = Denoise; this.PixelRepair = PixelRepair; this.Interpolation = Interpolation;
        }

        /// <summary>
        /// Leaves every property null, as a serializer starts it.
        /// </summary>
        public IntegrationRecipeDto() { }

        // Structural, as an F# record: every field compared by value.
        object[] Fields() => new object[] { GridStrategy, RejectionMethod, RejectionMethodParams, PixelrejectMin, Fwhm, Hfr, Eccentricity, StarCount, Snr, Background, MinWeight, ItersMaybe, ContributionValidation, BestContiguous, Denoise, PixelRepair, Interpolation };
        /// <summary>
        /// Equality and hash go through the array's IStructuralEquatable, which hands each pair of
        /// elements to comp: unset nullables box to null and match each other, while a set Fwhm of
        /// 2.5 against an unset one does not.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) => obj is IntegrationRecipeDto o && ((IStructuralEquatable)Fields()).Equals(o.Fields(), comp);
        public int GetHashCode(IEqualityComparer comp) => ((IStructuralEquatable)Fields()).GetHashCode(comp);
        /// <summary>
        /// Plain Equals and GetHashCode route through LanguagePrimitives.GenericEqualityComparer,
        /// so both overloads give the same answer for the same pair.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
}
