/*
 * Holds the record types that describe star-based image alignment results, each with F#-style
 * structural equality, ordering, hashing and printing. DetectedImage orders and compares by its
 * image data, then its detected stars, then its MAD value. MatchedPair describes one star
 * correspondence and passes most of its comparing, hashing and equality to static helpers on
 * Alignment. MatchInfo carries counts from one matching run, and TransparencyResult carries an
 * index, a dispersion and a sample count. The plain Equals overloads treat two NaN doubles as
 * equal, while the comparer-taking overloads use == and so never do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing {
  public static partial class Alignment {
    public sealed partial class DetectedImage : IEquatable<DetectedImage>, IComparable<DetectedImage>, IStructuralEquatable, IStructuralComparable, IComparable {
      /// <summary>
      /// Prints the record through the F# "%+A" structured format, which lists each field by name.
      /// </summary>
      public override string ToString() {
        var format = new PrintfFormat<FSharpFunc<DetectedImage, string>, Unit, string, string, DetectedImage>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<DetectedImage, string>>(format).Invoke(this);
      }

      /// <summary>
      /// Uses the F# generic comparer and defers to the comparer overload, so both orderings agree.
      /// </summary>
      public int CompareTo(DetectedImage obj) {
        return CompareTo(obj, LanguagePrimitives.GenericComparer);
      }

      /// <summary>
      /// An object of another type throws InvalidCastException at the cast, while null passes the
      /// cast and sorts below this instance.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((DetectedImage)obj);
      }

      /// <summary>
      /// Orders lexicographically: imageData first, then detectedStars, then madValue, and the
      /// first non-zero result wins. A null other returns 1, so null sorts first.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        var other = (DetectedImage)obj;
        if (other == null) {
          return 1;
        }
        int result = imageData.CompareTo((object)other.imageData, comp);
        if (result != 0) {
          return result;
        }
        result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, detectedStars, other.detectedStars);
        if (result != 0) {
          return result;
        }
        // For madValue 1.5 against 2.0 this returns -1. All three tests fail only when a value is
        // NaN, and then the given comparer decides the order.
        double mine = madValue;
        double theirs = other.madValue;
        if (mine < theirs) {
          return -1;
        }
        if (mine > theirs) {
          return 1;
        }
        if (mine == theirs) {
          return 0;
        }
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, mine, theirs);
      }

      /// <summary>
      /// Folds the fields in reverse order (madValue, detectedStars, imageData). Each step sets
      /// hash to -1640531527 + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)), so the first
      /// step, starting from 0, gives -1640531527 + hash(madValue).
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        int hash = 0;
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, madValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, detectedStars) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (imageData.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      /// <summary>
      /// Hashes with the F# generic equality comparer, so the result matches the plain Equals
      /// overloads.
      /// </summary>
      public override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks the fields in the same order as CompareTo. madValue is compared with ==, so a NaN
      /// madValue makes this overload return false even against itself.
      /// </summary>
      public bool Equals(DetectedImage obj, IEqualityComparer comp) {
        if (obj == null) {
          return false;
        }
        return imageData.Equals(obj.imageData, comp)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, detectedStars, obj.detectedStars)
            && madValue == obj.madValue;
      }

      /// <summary>
      /// Returns false for null and for any object that is not a DetectedImage.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        return obj is DetectedImage other && Equals(other, comp);
      }

      /// <summary>
      /// imageData uses its own Equals and detectedStars uses F# equivalence-relation equality. Two
      /// NaN madValues count as equal here, which keeps the method reflexive.
      /// </summary>
      public bool Equals(DetectedImage obj) {
        if (obj == null) {
          return false;
        }
        if (!imageData.Equals(obj.imageData)) {
          return false;
        }
        if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(detectedStars, obj.detectedStars)) {
          return false;
        }
        return madValue == obj.madValue || (double.IsNaN(madValue) && double.IsNaN(obj.madValue));
      }

      public override bool Equals(object obj) {
        return obj is DetectedImage other && Equals(other);
      }
    }

    /// <summary>
    /// One star correspondence between a reference frame and a target frame: positions, fluxes,
    /// background levels, a residual and an inlier flag.
    /// </summary>
    [System.Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MatchedPair : IEquatable<MatchedPair>, IComparable<MatchedPair>, IStructuralEquatable, IStructuralComparable, IComparable {
      internal double refXPos;
      internal double refYPos;
      internal double targetXPos;
      internal double targetYPos;
      internal double refFluxValue;
      internal double targetFluxValue;
      internal double refBackgroundLevel;
      internal double targetBackgroundLevel;
      internal double residualError;
      internal bool inlier;

      /// <summary>
      /// The constructor stores each argument unchanged and checks none of them. DynamicDependency
      /// keeps the fields and properties through trimming so that reflection-based printing can
      /// still read them.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MatchedPair))]
      public MatchedPair(double refX, double refY, double targetX, double targetY, double refFlux, double targetFlux,
                         double refBackground, double targetBackground, double residual, bool isInlier) {
        refXPos = refX;
        refYPos = refY;
        targetXPos = targetX;
        targetYPos = targetY;
        refFluxValue = refFlux;
        targetFluxValue = targetFlux;
        refBackgroundLevel = refBackground;
        targetBackgroundLevel = targetBackground;
        residualError = residual;
        inlier = isInlier;
      }

      /// <summary>
      /// The CompilationMapping indices 0 to 9 give the field order that F# reflection and "%+A"
      /// printing use, and they follow the constructor's parameter order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public double RefX => refXPos;
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public double RefY => refYPos;
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public double TargetX => targetXPos;
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public double TargetY => targetYPos;
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public double RefFlux => refFluxValue;
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public double TargetFlux => targetFluxValue;
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public double RefBackground => refBackgroundLevel;
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public double TargetBackground => targetBackgroundLevel;
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public double Residual => residualError;
      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public bool IsInlier => inlier;

      public override string ToString() {
        var format = new PrintfFormat<FSharpFunc<MatchedPair, string>, Unit, string, string, MatchedPair>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<MatchedPair, string>>(format).Invoke(this);
      }

      /// <summary>
      /// Ordering goes to the static Alignment.CompareMatchedPair helper, with null passed as its
      /// last argument.
      /// </summary>
      public int CompareTo(MatchedPair obj) {
        return Alignment.CompareMatchedPair(this, obj, null);
      }

      public int CompareTo(object obj) {
        return CompareTo((MatchedPair)obj);
      }

      /// <summary>
      /// The helper receives both the original object and its cast form. A non-MatchedPair argument
      /// throws at the cast.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        var other = (MatchedPair)obj;
        return Alignment.CompareMatchedPairWithComparer(comp, this, obj, other, null);
      }

      /// <summary>
      /// Hashing goes to Alignment.HashMatchedPair with the supplied comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        return Alignment.HashMatchedPair(comp, this, null);
      }

      public override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Only refX is compared here, with ==, so a NaN refX returns false. The remaining fields are
      /// checked by MatchedPairRestEqualWithComparer.
      /// </summary>
      public bool Equals(MatchedPair obj, IEqualityComparer comp) {
        if (obj == null) {
          return false;
        }
        if (refXPos == obj.refXPos) {
          return Alignment.MatchedPairRestEqualWithComparer(this, obj, null);
        }
        return false;
      }

      public bool Equals(object obj, IEqualityComparer comp) {
        return obj is MatchedPair other && Equals(other, comp);
      }

      /// <summary>
      /// A NaN refX on both sides counts as equal here. The other fields go to
      /// MatchedPairRestEqual, and any mismatch in refX returns false without calling it.
      /// </summary>
      public bool Equals(MatchedPair obj) {
        if (obj == null) {
          return false;
        }
        bool sameRefX = refXPos == obj.refXPos || (double.IsNaN(refXPos) && double.IsNaN(obj.refXPos));
        if (sameRefX) {
          return Alignment.MatchedPairRestEqual(this, obj, null);
        }
        return false;
      }

      public override bool Equals(object obj) {
        return obj is MatchedPair other && Equals(other);
      }
    }

    [System.Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class MatchInfo : IEquatable<MatchInfo>, IComparable<MatchInfo>, IStructuralEquatable, IStructuralComparable, IComparable {
      /// <summary>
      /// Summary counts from one matching run: the algorithm name, the star counts in each frame,
      /// anchor and propagated pairs, triangles formed and matched, matched pairs, inliers and the
      /// inlier ratio.
      /// </summary>
      internal string algorithmName;
      internal int refStarCount;
      internal int targetStarCount;
      internal int anchorPairCount;
      internal int propagatedPairCount;
      internal int trianglesFormedCount;
      internal int trianglesMatchedCount;
      internal int matchedPairCount;
      internal int inlierCount;
      internal double inlierRatioValue;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MatchInfo))]
      public MatchInfo(string algorithm, int refStars, int targetStars, int anchorPairs, int propagatedPairs,
                       int trianglesFormed, int trianglesMatched, int matchedPairs, int inliers, double inlierRatio) {
        // Stores every value exactly as given. The ratio is not recomputed from inliers and
        // matchedPairs, so the caller has to keep them consistent.
        algorithmName = algorithm;
        refStarCount = refStars;
        targetStarCount = targetStars;
        anchorPairCount = anchorPairs;
        propagatedPairCount = propagatedPairs;
        trianglesFormedCount = trianglesFormed;
        trianglesMatchedCount = trianglesMatched;
        matchedPairCount = matchedPairs;
        inlierCount = inliers;
        inlierRatioValue = inlierRatio;
      }

      /// <summary>
      /// The accessors are read-only, so a MatchInfo cannot change after it is built.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string Algorithm => algorithmName;
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public int RefStars => refStarCount;
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int TargetStars => targetStarCount;
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public int AnchorPairs => anchorPairCount;
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public int PropagatedPairs => propagatedPairCount;
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public int TrianglesFormed => trianglesFormedCount;
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public int TrianglesMatched => trianglesMatchedCount;
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public int MatchedPairs => matchedPairCount;
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public int Inliers => inlierCount;
      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public double InlierRatio => inlierRatioValue;
    }

    /// <summary>
    /// Holds an index, a dispersion and the number of samples behind them.
    /// </summary>
    [System.Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TransparencyResult : IEquatable<TransparencyResult>, IComparable<TransparencyResult>, IStructuralEquatable, IStructuralComparable, IComparable {
      internal double indexValue;
      internal double dispersionValue;
      internal int sampleCount;

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TransparencyResult))]
      public TransparencyResult(double index, double dispersion, int samples) {
        // Values are stored unchanged, and a zero or negative sample count is accepted.
        indexValue = index;
        dispersionValue = dispersion;
        sampleCount = samples;
      }

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public double Index => indexValue;
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public double Dispersion => dispersionValue;
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int Samples => sampleCount;

      /// <summary>
      /// Prints the record through the F# "%+A" structured format.
      /// </summary>
      public override string ToString() {
        var format = new PrintfFormat<FSharpFunc<TransparencyResult, string>, Unit, string, string, TransparencyResult>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TransparencyResult, string>>(format).Invoke(this);
      }

      /// <summary>
      /// A null argument sorts first, returning 1. A non-null one is ordered by
      /// Alignment.CompareTransparencyResult.
      /// </summary>
      public int CompareTo(TransparencyResult obj) {
        if (obj != null) {
          return Alignment.CompareTransparencyResult(this, obj, null);
        }
        return 1;
      }

      public int CompareTo(object obj) {
        return CompareTo((TransparencyResult)obj);
      }

      /// <summary>
      /// A non-TransparencyResult argument throws at the cast. Null returns 1, the same as the
      /// typed overload.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        var other = (TransparencyResult)obj;
        if (other != null) {
          return Alignment.CompareTransparencyResultWithComparer(comp, this, other, null);
        }
        return 1;
      }

      /// <summary>
      /// Mixes sampleCount first, using the int directly as its hash, then dispersion, then index.
      /// With sampleCount 5 the first step gives -1640531527 + 5 = -1640531522.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        int hash = 0;
        hash = -1640531527 + (sampleCount + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, dispersionValue) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, indexValue) + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      public override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Uses exact == on both doubles, so any NaN field makes this overload return false.
      /// </summary>
      public bool Equals(TransparencyResult obj, IEqualityComparer comp) {
        if (obj == null) {
          return false;
        }
        return indexValue == obj.indexValue
            && dispersionValue == obj.dispersionValue
            && sampleCount == obj.sampleCount;
      }

      public bool Equals(object obj, IEqualityComparer comp) {
        return obj is TransparencyResult other && Equals(other, comp);
      }

      /// <summary>
      /// Two NaN values count as equal here, and the checks stop at the first field that differs.
      /// This keeps the method consistent with GetHashCode.
      /// </summary>
      public bool Equals(TransparencyResult obj) {
        if (obj == null) {
          return false;
        }
        bool sameIndex = indexValue == obj.indexValue || (double.IsNaN(indexValue) && double.IsNaN(obj.indexValue));
        if (!sameIndex) {
          return false;
        }
        bool sameDispersion = dispersionValue == obj.dispersionValue || (double.IsNaN(dispersionValue) && double.IsNaN(obj.dispersionValue));
        if (!sameDispersion) {
          return false;
        }
        return sampleCount == obj.sampleCount;
      }

      /// <summary>
      /// Returns false for null and for any object that is not a TransparencyResult.
      /// </summary>
      public override bool Equals(object obj) {
        return obj is TransparencyResult other && Equals(other);
      }
    }
  }
}
