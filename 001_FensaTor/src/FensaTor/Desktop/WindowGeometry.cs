/*
 * Holds a saved window's position, size and maximized flag as an immutable record. Equality,
 * ordering and hashing all work over the same five fields. Instances with equal fields are
 * therefore interchangeable as dictionary keys or in sorted collections.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// Saved window position and size.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class WindowGeometry :
  IEquatable<WindowGeometry>, IStructuralEquatable,
  IComparable<WindowGeometry>, IComparable, IStructuralComparable
{
  private readonly int x;
  private readonly int y;
  private readonly int width;
  private readonly int height;
  private readonly bool maximized;

  public WindowGeometry(int x, int y, int width, int height, bool maximized)
  {
    this.x = x;
    this.y = y;
    this.width = width;
    this.height = height;
    this.maximized = maximized;
  }

  [CompilationMapping(SourceConstructFlags.Field, 0)]
  public int X => x;

  [CompilationMapping(SourceConstructFlags.Field, 1)]
  public int Y => y;

  [CompilationMapping(SourceConstructFlags.Field, 2)]
  public int Width => width;

  [CompilationMapping(SourceConstructFlags.Field, 3)]
  public int Height => height;

  [CompilationMapping(SourceConstructFlags.Field, 4)]
  public bool Maximized => maximized;

  public override string ToString()
  {
    // Prints the record with F# structured formatting, which includes the field names and values.
    var format = new PrintfFormat<FSharpFunc<WindowGeometry, string>, Unit, string, string, WindowGeometry>("%+A");
    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WindowGeometry, string>>(format).Invoke(this);
  }

  public int CompareTo(WindowGeometry obj)
  {
    // A null argument sorts before this instance.
    if (obj is null) return 1;

    // Fields compare in order: x, then y, width, height, and maximized last. For example, (10, 0,
    // …) sorts after (5, 999, …) because x decides before y is read.
    var result = x.CompareTo(obj.x);
    if (result != 0) return result;
    result = y.CompareTo(obj.y);
    if (result != 0) return result;
    result = width.CompareTo(obj.width);
    if (result != 0) return result;
    result = height.CompareTo(obj.height);
    if (result != 0) return result;
    return maximized.CompareTo(obj.maximized);
  }

  public int CompareTo(object obj)
  {
    // The cast throws InvalidCastException when obj is another type. A null obj reaches the typed
    // overload, which returns 1.
    return CompareTo((WindowGeometry)obj);
  }

  public int CompareTo(object obj, IComparer comp)
  {
    // The supplied comparer is not used, so ordering matches the typed comparison.
    return CompareTo((WindowGeometry)obj);
  }

  public int GetHashCode(IEqualityComparer comp)
  {
    var hash = 0;
    // Folds the fields from maximized through x. Each step shifts and adds the previous hash, then
    // adds the field and a constant. The comparer argument is not read.
    hash = -1640531527 + ((maximized ? 1 : 0) + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (height + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (width + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (y + ((hash << 6) + (hash >> 2)));
    hash = -1640531527 + (x + ((hash << 6) + (hash >> 2)));
    return hash;
  }

  public override int GetHashCode()
  {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  public bool Equals(WindowGeometry obj, IEqualityComparer comp)
  {
    // The comparer is ignored; equality is the plain field-by-field check.
    return Equals(obj);
  }

  public bool Equals(object obj, IEqualityComparer comp)
  {
    return obj is WindowGeometry other && Equals(other, comp);
  }

  public bool Equals(WindowGeometry obj)
  {
    // Uses the same five fields as CompareTo and the hash, so equal instances compare as 0 and
    // hash alike.
    return obj is not null
      && x == obj.x
      && y == obj.y
      && width == obj.width
      && height == obj.height
      && maximized == obj.maximized;
  }

  public override bool Equals(object obj)
  {
    return obj is WindowGeometry other && Equals(other);
  }
}
