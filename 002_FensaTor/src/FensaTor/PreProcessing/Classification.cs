/*
 * Classifies an image into a result that is either Unknown or a pair of Category and Subtype, and
 * turns such results into display names. classify takes an optional image-type string and maps it
 * to a Subtype through subtypeOfImageType. It then picks Master when either combine flag is set
 * and Frame otherwise; a missing or unmapped type gives Unknown. names renders a result as a pair
 * of strings, using subtypeName for the second part. Category and Subtype are closed sets of
 * shared instances told apart by an integer tag, and ClassificationResult compares, orders and
 * hashes by value, so results can be sorted, grouped or used as dictionary keys.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  /// <summary>
  /// Classification of images.
  ///
  ///   Category     ∈ { Frame, Master }
  ///   Subtype      ∈ { Bias, Dark, Flat, Light }   -- semantic kind, independent of Category
  ///
  /// Category derivation:
  ///   NCOMBINE or integration history present → Master
  ///   otherwise                               → Frame
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class Classification
  {
    /// <summary>
    /// Result of classify: either a Classified case carrying a Category and a Subtype, or the
    /// single shared Unknown instance. Equality, hashing and ordering are by value rather than by
    /// reference.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public abstract class ClassificationResult
      : IEquatable<ClassificationResult>, IStructuralEquatable, IComparable<ClassificationResult>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// The constructor is internal, so types outside this assembly cannot add cases and only the
      /// two nested cases below are produced.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ClassificationResult))]
      internal ClassificationResult() { }

      /// <summary>
      /// Allocates a fresh Classified on each call, so two results with the same pair are different
      /// objects; compare them with Equals or CompareTo, not by reference.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      public static ClassificationResult NewClassified(Category item1, Subtype item2) => new Classified(item1, item2);

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsClassified
      {
        [DebuggerNonUserCode]
        get => this is Classified;
      }

      /// <summary>
      /// The one Unknown instance, created once and returned by the Unknown property, so every
      /// Unknown result is this same object.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly ClassificationResult _unique_Unknown = new _Unknown();

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static ClassificationResult Unknown
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get => _unique_Unknown;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsUnknown
      {
        [DebuggerNonUserCode]
        get => this is _Unknown;
      }

      /// <summary>
      /// Classified has tag 0 and Unknown has tag 1; CompareTo subtracts tags first, so any
      /// Classified result sorts before Unknown.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode]
        get => this is _Unknown ? 1 : 0;
      }

      /// <summary>
      /// Formats through F# structured printing with "%+A"; __DebugDisplay below does the same with
      /// a width-limited format for the debugger display attribute.
      /// </summary>
      public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ClassificationResult, string>>(
          new PrintfFormat<FSharpFunc<ClassificationResult, string>, Unit, string, string, ClassificationResult>("%+A")).Invoke(this);

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ClassificationResult, string>>(
          new PrintfFormat<FSharpFunc<ClassificationResult, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

      /// <summary>
      /// Orders by tag, then Category, then Subtype, and a null argument sorts below any instance.
      /// Example: Classified(Frame, Light) against Classified(Master, Bias) has equal tags 0, and
      /// Category gives 0 - 1 = -1, so the Frame result sorts first whatever the subtypes are.
      /// </summary>
      public int CompareTo(ClassificationResult obj)
      {
        if (object.ReferenceEquals(null, obj)) return 1;

        var thisTag = Tag;
        var objTag = obj.Tag;
        if (thisTag != objTag) return thisTag - objTag;

        if (this is Classified _this && obj is Classified classified)
        {
          var comparer = LanguagePrimitives.GenericComparer;
          // The generic comparer routes to Category.CompareTo(object, IComparer), which returns
          // the tag difference.
          var result = _this.item1.CompareTo(classified.item1, comparer);
          if (result != 0) return result;
          return _this.item2.CompareTo(classified.item2, comparer);
        }

        // Reached when both are Unknown: equal tags and neither is Classified, so they compare
        // equal.
        return 0;
      }

      /// <summary>
      /// The cast throws InvalidCastException when obj is not a ClassificationResult; a null obj
      /// passes the cast and returns 1.
      /// </summary>
      public int CompareTo(object obj) => CompareTo((ClassificationResult)(obj));

      /// <summary>
      /// Same ordering as the typed overload, but the supplied comparer is passed down to the
      /// Category and Subtype comparisons.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        var other = (ClassificationResult)(obj);
        if (object.ReferenceEquals(null, other)) return 1;

        var thisTag = Tag;
        var otherTag = other.Tag;
        if (thisTag != otherTag) return thisTag - otherTag;

        if (this is Classified _this && other is Classified classified)
        {
          var result = _this.item1.CompareTo(classified.item1, comp);
          if (result != 0) return result;
          return _this.item2.CompareTo(classified.item2, comp);
        }

        return 0;
      }

      /// <summary>
      /// Unknown hashes to 1. Classified mixes the Subtype hash first and then the Category hash
      /// with a shift-and-add step and a fixed constant, with unchecked arithmetic so overflow
      /// wraps instead of throwing.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this is Classified _this)
        {
          var num = 0;
          // Example with Subtype Dark, whose hash is its tag 1: starting from num = 0 the shifts
          // add nothing, so num becomes -1640531527 + 1 = -1640531526 before the Category step.
          num = unchecked((int)((num << 6) + (num >> 2) - 1640531527 + _this.item2.GetHashCode(comp)));
          num = unchecked((int)((num << 6) + (num >> 2) - 1640531527 + _this.item1.GetHashCode(comp)));
          return num;
        }

        return this is _Unknown ? 1 : 0;
      }

      /// <summary>
      /// Hashes with the F# generic equality comparer, so results hash consistently with Equals and
      /// work as dictionary or set keys.
      /// </summary>
      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// The same object is always equal, and null never is. Unknown equals only Unknown; two
      /// Classified results are equal when both their Category and Subtype are equal.
      /// </summary>
      public bool Equals(ClassificationResult obj, IEqualityComparer comp) =>
        object.ReferenceEquals(this, obj) || (
          (!object.ReferenceEquals(null, obj)) &&
          (this is _Unknown
            ? obj is _Unknown
            : obj is _Unknown
              ? false
              : this is Classified _this
                  ? obj is Classified classified
                      ? _this.item1.Equals(classified.item1) && _this.item2.Equals(classified.item2,
                          comp)
                      : false
                  : true));

      /// <summary>
      /// Returns false for null or for any object that is not a ClassificationResult.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) => obj is ClassificationResult other && Equals(other, comp);

      /// <summary>
      /// Same case analysis as the structural overload, using each field's own Equals.
      /// </summary>
      public bool Equals(ClassificationResult obj) =>
        object.ReferenceEquals(this, obj) || (
          (!object.ReferenceEquals(null, obj)) &&
          (this is _Unknown
            ? obj is _Unknown
            : obj is _Unknown
              ? false
              : this is Classified _this
                  ? obj is Classified classified
                      ? _this.item1.Equals(classified.item1) && _this.item2.Equals(classified.item2)
                      : false
                  : true));

      /// <summary>
      /// Delegates to the typed Equals after a type test, so a boxed Category or Subtype never
      /// equals a result.
      /// </summary>
      public sealed override bool Equals(object obj) => obj is ClassificationResult other && Equals(other);

      /// <summary>
      /// The classified case; its two fields are readonly and set only by the constructor, so an
      /// instance never changes after NewClassified returns it.
      /// </summary>
      [SpecialName]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(ClassifiedDebugProxy))]
      [Serializable]
      public class Classified : ClassificationResult
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Category item1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Subtype item2;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
          | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ClassificationResult))]
        internal Classified(Category item1, Subtype item2)
        {
          this.item1 = item1;
          this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public Category Item1
        {
          [DebuggerNonUserCode]
          get => item1;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public Subtype Item2
        {
          [DebuggerNonUserCode]
          get => item2;
        }
      }

      /// <summary>
      /// Shown by the debugger in place of a Classified value; it exposes Item1 and Item2 while the
      /// raw fields are hidden from the debugger view.
      /// </summary>
      [SpecialName]
      internal class ClassifiedDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Classified _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
          | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ClassificationResult))]
        public ClassifiedDebugProxy(Classified obj)
        {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public Category Item1
        {
          [DebuggerNonUserCode]
          get => _obj.item1;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public Subtype Item2
        {
          [DebuggerNonUserCode]
          get => _obj.item2;
        }
      }

      /// <summary>
      /// Internal type of the Unknown case; outside code reaches it only through the Unknown
      /// property and tests for it with IsUnknown.
      /// </summary>
      [SpecialName]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(UnknownDebugProxy))]
      [Serializable]
      internal class _Unknown : ClassificationResult
      {
        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
          | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ClassificationResult))]
        internal _Unknown() { }
      }

      /// <summary>
      /// Debugger view for Unknown; it holds the instance but has no fields of its own to show.
      /// </summary>
      [SpecialName]
      internal class UnknownDebugProxy
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal _Unknown _obj;

        [DebuggerNonUserCode]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
          | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ClassificationResult))]
        public UnknownDebugProxy(_Unknown obj)
        {
          _obj = obj;
        }
      }
    }

    /// <summary>
    /// Category is only decided once a Subtype exists, so an unmapped or absent image type yields
    /// Unknown even when a combine flag is set. Example: an imageType that subtypeOfImageType maps
    /// to Dark, with hasIntegrationHistory true, gives Classified(Master, Dark); with both flags
    /// false it gives Classified(Frame, Dark).
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static ClassificationResult classify(FSharpOption<string> imageType, bool hasNCombine, bool hasIntegrationHistory)
    {
      // A null FSharpOption is F# None: a missing imageType skips the lookup, and a None from
      // subtypeOfImageType is caught by the null check that follows.
      FSharpOption<Subtype> subtype = imageType != null ? subtypeOfImageType(imageType.Value) : null;
      FSharpOption<Subtype> subtype1 = subtype;
      if (subtype1 == null)
      {
        return ClassificationResult.Unknown;
      }

      var subtype2 = subtype1.Value;
      // Either flag alone is enough for Master; only both flags false gives Frame.
      var category = hasNCombine || hasIntegrationHistory ? Category.Master : Category.Frame;
      return ClassificationResult.NewClassified(category, subtype2);
    }

    /// <summary>
    /// Maps each of the four Subtype cases to its English case name, which names uses as the second
    /// element of its pair.
    /// </summary>
    public static string subtypeName(Subtype _arg1)
    {
      if (_arg1.IsBias) return "Bias";
      if (_arg1.IsDark) return "Dark";
      if (_arg1.IsFlat) return "Flat";
      if (_arg1.IsLight) return "Light";
      return "Bias";
    }

    /// <summary>
    /// Returns the (category, subtype) display pair, for example ("Master", "Flat") for
    /// Classified(Master, Flat). Unknown, and a null argument (which fails the type test), both
    /// give ("Unknown", "Unknown").
    /// </summary>
    public static Tuple<string, string> names(ClassificationResult _arg1)
    {
      if (!(_arg1 is ClassificationResult.Classified))
      {
        return new Tuple<string, string>("Unknown", "Unknown");
      }

      var _this = (ClassificationResult.Classified)_arg1;
      return new Tuple<string, string>(
        _this.item1.IsMaster ? "Master" : "Frame",
        subtypeName(_this.item2)
      );
    }

    /// <summary>
    /// Kind of image, one of four shared instances with tags 0 to 3 in the order Bias, Dark, Flat,
    /// Light. The constructor is internal, and each static property returns the same instance on
    /// every call.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public sealed class Subtype
      : IEquatable<Subtype>, IStructuralEquatable, IComparable<Subtype>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// The only state; the Is properties, ordering, hashing and equality all read this tag.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Subtype _unique_Bias = new Subtype(0);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Subtype _unique_Dark = new Subtype(1);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Subtype _unique_Flat = new Subtype(2);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Subtype _unique_Light = new Subtype(3);

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Subtype))]
      internal Subtype(int _tag)
      {
        this._tag = _tag;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static Subtype Bias
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get => _unique_Bias;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsBias
      {
        [DebuggerNonUserCode]
        get => Tag == 0;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static Subtype Dark
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get => _unique_Dark;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsDark
      {
        [DebuggerNonUserCode]
        get => Tag == 1;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static Subtype Flat
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        get => _unique_Flat;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsFlat
      {
        [DebuggerNonUserCode]
        get => Tag == 2;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static Subtype Light
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        get => _unique_Light;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsLight
      {
        [DebuggerNonUserCode]
        get => Tag == 3;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode]
        get => _tag;
      }

      public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Subtype, string>>(
          new PrintfFormat<FSharpFunc<Subtype, string>, Unit, string, string, Subtype>("%+A")).Invoke(this);

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Subtype, string>>(
          new PrintfFormat<FSharpFunc<Subtype, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

      /// <summary>
      /// Returns the tag difference rather than just its sign, for example Light (3) against Dark
      /// (1) gives 2. A null argument sorts below, returning 1.
      /// </summary>
      public int CompareTo(Subtype obj) =>
        object.ReferenceEquals(this, obj) ? 0 :
        object.ReferenceEquals(null, obj) ? 1 :
          _tag - obj._tag;

      public int CompareTo(object obj) => CompareTo((Subtype)(obj));

      /// <summary>
      /// The supplied comparer is not used; a non-null obj that is not a Subtype throws
      /// InvalidCastException at the cast.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) =>
        object.ReferenceEquals(this, obj) ? 0 :
        object.ReferenceEquals(null, obj) ? 1 :
          _tag - ((Subtype)(obj))._tag;

      /// <summary>
      /// The hash is the tag itself, so Bias hashes to 0 and Light to 3.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) => this is Subtype ? _tag : 0;

      [DebuggerNonUserCode]
      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Equality is by tag, so an instance made with the internal constructor and tag 2 equals the
      /// shared Flat instance.
      /// </summary>
      public bool Equals(Subtype obj, IEqualityComparer comp) =>
        object.ReferenceEquals(this, obj) || (
          (!object.ReferenceEquals(null, obj)) &&
          _tag == obj._tag);

      /// <summary>
      /// Returns false for null or for any object that is not a Subtype, before delegating to the
      /// typed overload.
      /// </summary>
      [DebuggerNonUserCode]
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var y = this;
        var x = obj as Subtype;
        return x != null && y.Equals(x, comp);
      }

      /// <summary>
      /// Has no reference check, but comparing tags gives the same answer for the same object.
      /// </summary>
      public bool Equals(Subtype obj) => (!object.ReferenceEquals(null, obj)) && _tag == obj._tag;

      [DebuggerNonUserCode]
      public sealed override bool Equals(object obj)
      {
        var y = this;
        var x = obj as Subtype;
        return x != null && y.Equals(x);
      }
    }

    /// <summary>
    /// Whether an image is a single frame or a master: Frame has tag 0 and Master tag 1, with the
    /// same tag-based pattern as Subtype, so Frame sorts before Master.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public sealed class Category
      : IEquatable<Category>, IStructuralEquatable, IComparable<Category>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Category _unique_Frame = new Category(0);

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal static readonly Category _unique_Master = new Category(1);

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Category))]
      internal Category(int _tag)
      {
        this._tag = _tag;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static Category Frame
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get => _unique_Frame;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsFrame
      {
        [DebuggerNonUserCode]
        get => Tag == 0;
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static Category Master
      {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get => _unique_Master;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsMaster
      {
        [DebuggerNonUserCode]
        get => Tag == 1;
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode]
        get => _tag;
      }

      public override string ToString() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Category, string>>(
          new PrintfFormat<FSharpFunc<Category, string>, Unit, string, string, Category>("%+A")).Invoke(this);

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay() =>
        ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Category, string>>(
          new PrintfFormat<FSharpFunc<Category, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

      /// <summary>
      /// Example: Frame against Master gives 0 - 1 = -1; a null argument gives 1.
      /// </summary>
      public int CompareTo(Category obj) =>
        object.ReferenceEquals(this, obj) ? 0 :
        object.ReferenceEquals(null, obj) ? 1 :
          _tag - obj._tag;

      public int CompareTo(object obj) => CompareTo((Category)(obj));

      /// <summary>
      /// The comparer argument is not used; a non-null obj that is not a Category throws
      /// InvalidCastException at the cast.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) =>
        object.ReferenceEquals(this, obj) ? 0 :
        object.ReferenceEquals(null, obj) ? 1 :
          _tag - ((Category)(obj))._tag;

      /// <summary>
      /// The hash is the tag: Frame hashes to 0 and Master to 1.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) => this is Category ? _tag : 0;

      [DebuggerNonUserCode]
      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Equality is by tag alone, so any Category with tag 1 equals Master whether or not it is
      /// the shared instance.
      /// </summary>
      public bool Equals(Category obj, IEqualityComparer comp) =>
        object.ReferenceEquals(this, obj) || (
          (!object.ReferenceEquals(null, obj)) &&
          _tag == obj._tag);

      [DebuggerNonUserCode]
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var y = this;
        var x = obj as Category;
        return x != null && y.Equals(x, comp);
      }

      public bool Equals(Category obj) => (!object.ReferenceEquals(null, obj)) && _tag == obj._tag;

      [DebuggerNonUserCode]
      public sealed override bool Equals(object obj)
      {
        var y = this;
        var x = obj as Category;
        return x != null && y.Equals(x);
      }
    }
  }
}
