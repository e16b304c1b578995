using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  /// <summary>
  /// Sample layout of decoded pixels: unsigned integers little-endian, floats in host order (see Fits.decodeImage).
  /// </summary>
  [CompilationMapping(SourceConstructFlags.SumType)]
  [Serializable]
  public sealed class SampleFormat
    : IEquatable<SampleFormat>, IStructuralEquatable, IComparable<SampleFormat>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Tag values fix the case order: CompareTo subtracts tags, so UInt8 &lt; UInt16 &lt; UInt32
    /// &lt; Float32 &lt; Float64.
    /// </summary>
    public static class Tags
    {
      public const int UInt8 = 0;
      public const int UInt16 = 1;
      public const int UInt32 = 2;
      public const int Float32 = 3;
      public const int Float64 = 4;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// One shared instance per case. Equals compares tags, not references, so another instance with
    /// the same tag is still equal.
    /// </summary>
    internal static readonly SampleFormat _unique_UInt8 = new SampleFormat(0);
    internal static readonly SampleFormat _unique_UInt16 = new SampleFormat(1);
    internal static readonly SampleFormat _unique_UInt32 = new SampleFormat(2);
    internal static readonly SampleFormat _unique_Float32 = new SampleFormat(3);
    internal static readonly SampleFormat _unique_Float64 = new SampleFormat(4);

    internal SampleFormat(int _tag)
    {
      this._tag = _tag;
    }

    public static SampleFormat UInt8
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get => _unique_UInt8;
    }

    public bool IsUInt8 => Tag == 0;

    public static SampleFormat UInt16
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get => _unique_UInt16;
    }

    public bool IsUInt16 => Tag == 1;

    public static SampleFormat UInt32
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      get => _unique_UInt32;
    }

    public bool IsUInt32 => Tag == 2;

    public static SampleFormat Float32
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      get => _unique_Float32;
    }

    public bool IsFloat32 => Tag == 3;

    public static SampleFormat Float64
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      get => _unique_Float64;
    }

    public bool IsFloat64 => Tag == 4;

    public int Tag => _tag;

    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SampleFormat, string>>(
        new PrintfFormat<FSharpFunc<SampleFormat, string>, Unit, string, string, SampleFormat>("%+A")).Invoke(this);

    /// <summary>
    /// A null argument makes this instance compare greater. Subtracting tags cannot overflow
    /// because tags are 0 to 4.
    /// </summary>
    public int CompareTo(SampleFormat obj) =>
      object.ReferenceEquals(null, obj) ? 1 : _tag - obj._tag;

    /// <summary>
    /// The cast throws for any object that is not a SampleFormat. A null argument goes through and
    /// compares as 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((SampleFormat)obj);

    public int CompareTo(object obj, IComparer comp) => CompareTo((SampleFormat)obj);

    /// <summary>
    /// The hash is just the tag, so equal cases always hash equal.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => _tag;

    public sealed override int GetHashCode() => _tag;

    public bool Equals(SampleFormat obj) => (!object.ReferenceEquals(null, obj)) && _tag == obj._tag;

    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as SampleFormat);

    public sealed override bool Equals(object obj) => Equals(obj as SampleFormat);
  }
}
