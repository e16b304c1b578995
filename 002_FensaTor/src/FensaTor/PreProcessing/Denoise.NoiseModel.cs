/*
 * Defines NoiseModel, a closed three-case union that selects a denoising path. Uniform carries one
 * sigma, Parametric carries gain, read noise and offset, and AutoEstimate has no fields and is
 * handed out as one cached instance. Values come from NewUniform, NewParametric and the
 * AutoEstimate property. The Is* properties and Tag (Uniform 0, Parametric 1, AutoEstimate 2)
 * identify the case. Equality, ordering and hashing compare the case number first, and only
 * same-case values go on to compare fields, with the Parametric ordering and the NaN-aware
 * equality delegated to static helpers on Denoise.
 */
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  public static partial class Denoise
  {
    [System.Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class NoiseModel : System.IEquatable<NoiseModel>, System.Collections.IStructuralEquatable, System.IComparable<NoiseModel>, System.IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// This case has no fields, so the type test `is _AutoEstimate` is the whole of its identity;
      /// callers normally obtain the shared instance through the AutoEstimate property.
      /// </summary>
      [System.Serializable]
      [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [System.Diagnostics.DebuggerTypeProxy(typeof(AutoEstimateDebugView))]
      internal class _AutoEstimate : NoiseModel
      {
        [System.Diagnostics.DebuggerNonUserCode]
        internal _AutoEstimate()
        {
        }
      }

      /// <summary>
      /// Backing value for the AutoEstimate property, which returns this same object on every call,
      /// so all values obtained that way are one reference.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly static NoiseModel _unique_AutoEstimate = new _AutoEstimate();

      [System.Serializable]
      [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [System.Diagnostics.DebuggerTypeProxy(typeof(UniformDebugView))]
      public class Uniform : NoiseModel
      {
        /// <summary>
        /// Sole payload of the Uniform case, set once by the constructor and read back through
        /// sigma, the comparisons and the hash.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double _sigma;

        [System.Diagnostics.DebuggerNonUserCode]
        internal Uniform(double _sigma)
        {
          this._sigma = _sigma;
        }
        /// <summary>
        /// The mapping attribute marks this as field 0 of union case 0, matching the UnionCase
        /// index on NewUniform.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public double sigma
        {
          [System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._sigma;
          }
        }
      }

      [System.Serializable]
      [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [System.Diagnostics.DebuggerTypeProxy(typeof(ParametricDebugView))]
      public class Parametric : NoiseModel
      {
        /// <summary>
        /// Set once in the constructor; comparison ranks these fields gain, readNoise, offset,
        /// while the hash folds them in the reverse order.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double _gain;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double _readNoise;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly double _offset;

        [System.Diagnostics.DebuggerNonUserCode]
        internal Parametric(double _gain, double _readNoise, double _offset)
        {
          this._gain = _gain;
          this._readNoise = _readNoise;
          this._offset = _offset;
        }
        /// <summary>
        /// Field indices 1,0 / 1,1 / 1,2 bind gain, readNoise and offset to positions 0–2 of case
        /// 1.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        public double gain
        {
          [System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._gain;
          }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        public double readNoise
        {
          [System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._readNoise;
          }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        public double offset
        {
          [System.Diagnostics.DebuggerNonUserCode]
          get
          {
            return this._offset;
          }
        }
      }

      /// <summary>
      /// Factory for case 0. Any double, including NaN or a negative value, is stored as given
      /// because there is no range check.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [System.Diagnostics.DebuggerNonUserCode]
      public static NoiseModel NewUniform(double _sigma)
      {
        return new Uniform(_sigma);
      }
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      [System.Diagnostics.DebuggerNonUserCode]
      public bool IsUniform
      {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this is Uniform;
        }
      }
      /// <summary>
      /// Factory for case 1 with no validation; a gain of zero or less is accepted here and only
      /// diverted later by denoiseTile.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [System.Diagnostics.DebuggerNonUserCode]
      public static NoiseModel NewParametric(double _gain, double _readNoise, double _offset)
      {
        return new Parametric(_gain, _readNoise, _offset);
      }
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      [System.Diagnostics.DebuggerNonUserCode]
      public bool IsParametric
      {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this is Parametric;
        }
      }
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      [System.Diagnostics.DebuggerNonUserCode]
      public static NoiseModel AutoEstimate
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return Denoise.NoiseModel._unique_AutoEstimate;
        }
      }
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      [System.Diagnostics.DebuggerNonUserCode]
      public bool IsAutoEstimate
      {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this is _AutoEstimate;
        }
      }
      /// <summary>
      /// Case number computed by type tests: AutoEstimate gives 2, Parametric gives 1, and anything
      /// else (Uniform) gives 0. CompareTo, Equals and GetHashCode repeat the same test inline.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      [System.Diagnostics.DebuggerNonUserCode]
      public int Tag
      {
        [System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return (this is _AutoEstimate) ? 2 : (this is Parametric) ? 1 : 0;
        }
      }

      /// <summary>
      /// Internal base constructor: code outside this assembly cannot derive further cases.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal NoiseModel()
      {
      }

      /// <summary>
      /// Formats the value with F# structured printing ("%+0.8A") for the DebuggerDisplay
      /// attributes; ToString uses the plain "%+A" form.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<NoiseModel, string>, Unit, string, string>("%+0.8A")).Invoke(this);
      }
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<NoiseModel, string>, Unit, string, string>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Orders by case number first, so every Uniform sorts before every Parametric, and every
      /// Parametric sorts before AutoEstimate. Fields are compared only when the cases match.
      /// </summary>
      public int CompareTo(NoiseModel obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = (this is _AutoEstimate) ? 2 : (this is Parametric) ? 1 : 0;
            int num2 = (obj is _AutoEstimate) ? 2 : (obj is Parametric) ? 1 : 0;
            if (num == num2)
            {
              if (this is Uniform)
              {
                Uniform uniform = ((Uniform)this);
                Uniform uniform2 = ((Uniform)obj);
                // The three plain tests settle every ordinary pair of doubles; the generic
                // comparer on the last line is reached only when a NaN makes all three false.
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                double sigma = uniform._sigma;
                double sigma2 = uniform2._sigma;
                if (sigma < sigma2)
                {
                  return -1;
                }
                else if (sigma > sigma2)
                {
                  return 1;
                }
                else if (sigma == sigma2)
                {
                  return 0;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, sigma, sigma2);
              }
              // Parametric pairs go to CompareParametricModels; two AutoEstimate values have no
              // fields and compare as 0.
              return (this is Parametric) ? Denoise.CompareParametricModels(this, obj, null) : 0;
            }
            // Difference of the case numbers, so the result can be ±2 (Uniform against
            // AutoEstimate), not just ±1.
            return num - num2;
          }
          // A non-null value sorts after null.
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      public int CompareTo(object obj)
      {
        // The cast throws InvalidCastException for a non-null object of another type. A null
        // argument reaches the null branch and yields 1.
        return this.CompareTo((NoiseModel)obj);
      }

      /// <summary>
      /// Same ordering as CompareTo(NoiseModel); the difference is that the supplied comparer
      /// handles the NaN fallback and is passed on for Parametric fields.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        NoiseModel source = (NoiseModel)obj;
        if (this != null)
        {
          if ((NoiseModel)obj != null)
          {
            int num = (this is _AutoEstimate) ? 2 : (this is Parametric) ? 1 : 0;
            int num2 = (source is _AutoEstimate) ? 2 : (source is Parametric) ? 1 : 0;
            if (num == num2)
            {
              if (this is Uniform)
              {
                Uniform uniform = ((Uniform)this);
                Uniform uniform2 = ((Uniform)source);
                double sigma = uniform._sigma;
                double sigma2 = uniform2._sigma;
                if (sigma < sigma2)
                {
                  return -1;
                }
                else if (sigma > sigma2)
                {
                  return 1;
                }
                else if (sigma == sigma2)
                {
                  return 0;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, sigma, sigma2);
              }
              return (this is Parametric) ? Denoise.CompareParametricModelsWithComparer(comp, this, source, null) : 0;
            }
            return num - num2;
          }
          return 1;
        }
        if (source != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Starts from the case number and mixes in each field hash (taken with the supplied
      /// comparer) using a fixed constant plus shifts of the running value.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          if (this is Uniform)
          {
            Uniform uniform = (Uniform)this;
            num = 0;
            // With num = 0 both shift terms are 0, so a Uniform hash is just the constant plus the
            // hash of sigma.
            return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, uniform._sigma) + ((num << 6) + (num >> 2)));
          }
          if (this is Parametric)
          {
            Parametric parametric = (Parametric)this;
            num = 1;
            // Parametric starts at 1 and folds offset, then readNoise, then gain, each step
            // feeding the previous result into the shifts.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, parametric._offset) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, parametric._readNoise) + ((num << 6) + (num >> 2)));
            return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, parametric._gain) + ((num << 6) + (num >> 2)));
          }
          // Only AutoEstimate reaches here, and it hashes to its tag, 2.
          return this.Tag;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// A null or non-NoiseModel argument gives false; anything else is decided by the typed
      /// overload.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        NoiseModel obj2 = this;
        NoiseModel noiseModel = obj as NoiseModel;
        return noiseModel != null && obj2.Equals(noiseModel, comp);
      }

      /// <summary>
      /// Fields are compared with ==, so a NaN field makes two otherwise identical values unequal
      /// here. Equals(NoiseModel), by contrast, goes through EqualNoiseModels, which treats two
      /// NaNs as equal.
      /// </summary>
      public bool Equals(NoiseModel obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = (this is _AutoEstimate) ? 2 : (this is Parametric) ? 1 : 0;
            int num2 = (obj is _AutoEstimate) ? 2 : (obj is Parametric) ? 1 : 0;
            if (num == num2)
            {
              if (this is Uniform)
              {
                Uniform source = (Uniform)this;
                Uniform source2 = (Uniform)obj;
                return source._sigma == source2._sigma;
              }
              else
              {
                // Same case but neither Uniform nor Parametric means AutoEstimate, which has
                // nothing to compare.
                if (!(this is Parametric))
                {
                  return true;
                }
                Parametric source3 = (Parametric)this;
                Parametric source4 = (Parametric)obj;
                if (source3._gain == source4._gain)
                {
                  if (source3._readNoise == source4._readNoise)
                  {
                    return source3._offset == source4._offset;
                  }
                  return false;
                }
                return false;
              }
            }
            return false;
          }
          return false;
        }
        return !(obj != null);
      }
      /// <summary>
      /// Sealed together with GetHashCode so no subclass can change equality; a non-NoiseModel
      /// argument gives false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        NoiseModel noiseModel = obj as NoiseModel;
        return noiseModel != null && this.Equals(noiseModel);
      }
      public bool Equals(NoiseModel obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = (this is _AutoEstimate) ? 2 : (this is Parametric) ? 1 : 0;
            int num2 = (obj is _AutoEstimate) ? 2 : (obj is Parametric) ? 1 : 0;
            // The case check must come first, because EqualNoiseModels casts obj to the same case
            // as this and would throw on a mismatch.
            return num == num2 && Denoise.EqualNoiseModels(this, obj, null);
          }
          return false;
        }
        return !(obj != null);
      }

      /// <summary>
      /// Debugger proxy registered on Parametric: it shows the three fields and hides the wrapped
      /// object.
      /// </summary>
      internal class ParametricDebugView
      {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Parametric _obj;
        public double offset
        {
          get
          {
            return this._obj._offset;
          }
        }
        public double readNoise
        {
          get
          {
            return this._obj._readNoise;
          }
        }
        public double gain
        {
          get
          {
            return this._obj._gain;
          }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public ParametricDebugView(Parametric obj)
        {
          this._obj = obj;
        }
      }

      /// <summary>
      /// Proxy for the field-less case; it exposes no members, so the debugger shows nothing
      /// beneath it.
      /// </summary>
      internal class AutoEstimateDebugView
      {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal _AutoEstimate _obj;

        [System.Diagnostics.DebuggerNonUserCode]
        public AutoEstimateDebugView(_AutoEstimate obj)
        {
          this._obj = obj;
        }
      }

      /// <summary>
      /// Proxy for Uniform that shows only sigma.
      /// </summary>
      internal class UniformDebugView
      {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Uniform _obj;
        public double sigma
        {
          get
          {
            return this._obj._sigma;
          }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        public UniformDebugView(Uniform obj)
        {
          this._obj = obj;
        }
      }
    }

    /// <summary>
    /// Lexicographic comparison of two Parametric values, returning as soon as one field differs.
    /// Example: (gain 2, readNoise 1, offset 0) against (2, 3, 0) ties on gain and returns −1 at
    /// readNoise. Both arguments must already be Parametric, or the casts throw.
    /// </summary>
    internal static int CompareParametricModels(NoiseModel @this, NoiseModel obj, Unit unitVar)
    {
      NoiseModel.Parametric parametric = (NoiseModel.Parametric)@this;
      NoiseModel.Parametric parametric2 = (NoiseModel.Parametric)obj;
      int num;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      double gain = parametric._gain;
      double gain2 = parametric2._gain;
      if (gain < gain2)
      {
        num = -1;
      }
      else if (gain > gain2)
      {
        num = 1;
      }
      else if (gain == gain2)
      {
        num = 0;
      }
      else
      {
        // Reached only when gain is NaN on either side, since that makes all three plain tests
        // false.
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, gain, gain2);
      }
      int num2 = num;
      if (num2 < 0)
      {
        return num2;
      }
      else if (num2 > 0)
      {
        return num2;
      }
      int num3;
      IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
      double readNoise = parametric._readNoise;
      double readNoise2 = parametric2._readNoise;
      if (readNoise < readNoise2)
      {
        num3 = -1;
      }
      else if (readNoise > readNoise2)
      {
        num3 = 1;
      }
      else if (readNoise == readNoise2)
      {
        num3 = 0;
      }
      else
      {
        num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer2, readNoise, readNoise2);
      }
      int num4 = num3;
      if (num4 < 0)
      {
        return num4;
      }
      else if (num4 > 0)
      {
        return num4;
      }
      IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
      double offset = parametric._offset;
      double offset2 = parametric2._offset;
      if (offset < offset2)
      {
        return -1;
      }
      else if (offset > offset2)
      {
        return 1;
      }
      else if (offset == offset2)
      {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer3, offset, offset2);
    }

    /// <summary>
    /// Same field order and early exit as CompareParametricModels, but each NaN fallback uses the
    /// caller's comparer instead of the generic one.
    /// </summary>
    internal static int CompareParametricModelsWithComparer(IComparer comp, NoiseModel @this, NoiseModel objTemp, Unit unitVar)
    {
      NoiseModel.Parametric parametric = (NoiseModel.Parametric)@this;
      NoiseModel.Parametric parametric2 = (NoiseModel.Parametric)objTemp;
      int num;
      double gain = parametric._gain;
      double gain2 = parametric2._gain;
      if (gain < gain2)
      {
        num = -1;
      }
      else if (gain > gain2)
      {
        num = 1;
      }
      else if (gain == gain2)
      {
        num = 0;
      }
      else
      {
        num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, gain, gain2);
      }
      int num2 = num;
      if (num2 < 0)
      {
        return num2;
      }
      else if (num2 > 0)
      {
        return num2;
      }
      int num3;
      double readNoise = parametric._readNoise;
      double readNoise2 = parametric2._readNoise;
      if (readNoise < readNoise2)
      {
        num3 = -1;
      }
      else if (readNoise > readNoise2)
      {
        num3 = 1;
      }
      else if (readNoise == readNoise2)
      {
        num3 = 0;
      }
      else
      {
        num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, readNoise, readNoise2);
      }
      int num4 = num3;
      if (num4 < 0)
      {
        return num4;
      }
      else if (num4 > 0)
      {
        return num4;
      }
      double offset = parametric._offset;
      double offset2 = parametric2._offset;
      if (offset < offset2)
      {
        return -1;
      }
      else if (offset > offset2)
      {
        return 1;
      }
      else if (offset == offset2)
      {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, offset, offset2);
    }

    /// <summary>
    /// Field-wise equality for two values already known to share a case. A NaN field equals only
    /// another NaN. Example: for Uniform(NaN) against Uniform(NaN), == fails, sigma != sigma is
    /// true and sigma2 == sigma2 is false, so the result is true.
    /// </summary>
    internal static bool EqualNoiseModels(NoiseModel @this, NoiseModel obj, Unit unitVar)
    {
      NoiseModel noiseModel = @this;
      if (noiseModel is NoiseModel.Uniform)
      {
        NoiseModel.Uniform uniform = (NoiseModel.Uniform)@this;
        NoiseModel.Uniform uniform2 = (NoiseModel.Uniform)obj;
        double sigma = uniform._sigma;
        double sigma2 = uniform2._sigma;
        if (sigma == sigma2)
        {
          return true;
        }
        // sigma != sigma holds only when sigma is NaN.
        if (sigma != sigma)
        {
          return !(sigma2 == sigma2);
        }
        return false;
      }
      // Neither Uniform nor Parametric means AutoEstimate, and two such values are always equal.
      if (!(noiseModel is NoiseModel.Parametric))
      {
        return true;
      }
      NoiseModel.Parametric parametric = (NoiseModel.Parametric)@this;
      NoiseModel.Parametric parametric2 = (NoiseModel.Parametric)obj;
      bool flag2;
      double gain = parametric._gain;
      double gain2 = parametric2._gain;
      if (gain == gain2)
      {
        flag2 = true;
      }
      else if (gain != gain)
      {
        flag2 = !(gain2 == gain2);
      }
      else
      {
        flag2 = false;
      }
      // readNoise and then offset are examined only after gain has matched; the first mismatch
      // returns false.
      if (flag2)
      {
        bool flag3;
        double readNoise = parametric._readNoise;
        double readNoise2 = parametric2._readNoise;
        if (readNoise == readNoise2)
        {
          flag3 = true;
        }
        else if (readNoise != readNoise)
        {
          flag3 = !(readNoise2 == readNoise2);
        }
        else
        {
          flag3 = false;
        }
        if (!flag3)
        {
          return false;
        }
        double offset = parametric._offset;
        double offset2 = parametric2._offset;
        if (offset == offset2)
        {
          return true;
        }
        if (offset != offset)
        {
          return !(offset2 == offset2);
        }
        return false;
      }
      return false;
    }
  }
}
