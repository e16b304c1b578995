/*
 * Records for a parsed FITS primary HDU: one header card, the header as a whole and the decoded
 * mono image, each storing its constructor arguments in internal fields read through properties.
 * FitsKeyword orders and compares itself with ordinal string operations. FitsHeader and FitsImage
 * hand most of their ordering, equality and hashing to App.Quality2.FitsComparers; FitsHeader
 * first settles BITPIX and NAXIS itself. The hand-written hashes fold fields last to first with
 * the same shift-and-add step and fixed constant.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Quality2;

namespace FensaTor.PreProcessing
{
  /// <summary>One valued header card: name, value text (quotes removed) and comment.</summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class FitsKeyword
    : IEquatable<FitsKeyword>, IStructuralEquatable, IComparable<FitsKeyword>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// ga is the card name, gb the value text and gz the comment, in that field order.
    /// </summary>
    internal string ga;
    internal string gb;
    internal string gz;

    public FitsKeyword(string name, string value, string comment)
    {
      ga = name;
      gb = value;
      gz = comment;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name => ga;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Value => gb;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Comment => gz;

    /// <summary>
    /// Ordinal comparison on name, then value, then comment, so case matters: "BZERO" sorts before
    /// "Bzero" because 'Z' has a lower code than 'z'. Null sorts first, and a null argument yields
    /// 1.
    /// </summary>
    public int CompareTo(FitsKeyword obj)
    {
      if (obj == null) return 1;
      int c = string.CompareOrdinal(ga, obj.ga);
      if (c != 0) return c;
      c = string.CompareOrdinal(gb, obj.gb);
      return c != 0 ? c : string.CompareOrdinal(gz, obj.gz);
    }

    public int CompareTo(object obj) => CompareTo((FitsKeyword)obj);

    public int CompareTo(object obj, IComparer comp) => CompareTo((FitsKeyword)obj);

    /// <summary>
    /// Folds comment, value and name in that order, so the name is mixed in last; the comparer
    /// hashes each string.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string>(comp, gz) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string>(comp, gb) + ((hash << 6) + (hash >> 2)));
      return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string>(comp, ga) + ((hash << 6) + (hash >> 2)));
    }

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Case-sensitive ordinal comparison of all three strings.
    /// </summary>
    public bool Equals(FitsKeyword obj) => obj != null && string.Equals(ga, obj.ga) && string.Equals(gb, obj.gb) && string.Equals(gz, obj.gz);

    /// <summary>
    /// Same result as Equals(FitsKeyword); the comparer is not used.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as FitsKeyword);

    public override bool Equals(object obj) => Equals(obj as FitsKeyword);
  }

  /// <summary>
  /// Primary-HDU header as Fits.parseHeader reads it. Ordering, equality and hashing go through
  /// App.Quality2.FitsComparers; BITPIX (gc) and NAXIS (gd) are checked here first, because those
  /// helpers leave them out while the hash mixes them in.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class FitsHeader
    : IEquatable<FitsHeader>, IStructuralEquatable, IComparable<FitsHeader>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// gc holds BITPIX and gd the NAXIS lengths; both are compared before anything else.
    /// </summary>
    internal int gc;
    internal FSharpList<long> gd;
    internal double ge;
    internal double gf;
    /// <summary>
    /// gg is BLANK, null (F# None) when the header has none; gh is ROWORDER, likewise optional.
    /// </summary>
    internal FSharpOption<long> gg;
    internal FSharpOption<string> gh;
    internal FSharpList<FitsKeyword> gi;
    internal FSharpList<string> gj;
    /// <summary>
    /// gk is HeaderLength in bytes.
    /// </summary>
    internal long gk;

    /// <summary>
    /// Arguments are stored as given; the lists are kept by reference.
    /// </summary>
    public FitsHeader(int bitpix, FSharpList<long> naxis, double bzero, double bscale, FSharpOption<long> blank, FSharpOption<string> roworder, FSharpList<FitsKeyword> keywords, FSharpList<string> history, long headerLength)
    {
      gc = bitpix;
      gd = naxis;
      ge = bzero;
      gf = bscale;
      gg = blank;
      gh = roworder;
      gi = keywords;
      gj = history;
      gk = headerLength;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int BITPIX => gc;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<long> NAXIS => gd;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double BZERO => ge;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double BSCALE => gf;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<long> BLANK => gg;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpOption<string> ROWORDER => gh;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpList<FitsKeyword> Keywords => gi;

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpList<string> History => gj;

    /// <summary>Bytes from the file start to the first data byte (whole 2880-byte blocks).</summary>
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public long HeaderLength => gk;

    /// <summary>
    /// BITPIX decides first, e.g. 8 against 16 is negative with no further work; on a tie, the
    /// NAXIS lists are compared structurally with the F# generic comparer, and only then are the
    /// remaining fields left to FitsComparers.
    /// </summary>
    public int CompareTo(FitsHeader obj)
    {
      if (obj == null) return 1;
      int c = gc.CompareTo(obj.gc);
      if (c == 0) c = gd.CompareTo((object)obj.gd, LanguagePrimitives.GenericComparer);
      return c != 0 ? c : FitsComparers.CompareHeaders(this, obj, null);
    }

    public int CompareTo(object obj) => CompareTo((FitsHeader)obj);

    /// <summary>
    /// Same order as the typed overload, but the supplied comparer is used for NAXIS and passed on
    /// to FitsComparers.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var other = (FitsHeader)obj;
      if (other == null) return 1;
      int c = gc.CompareTo(other.gc);
      if (c == 0) c = gd.CompareTo((object)other.gd, comp);
      return c != 0 ? c : FitsComparers.CompareHeadersWithComparer(comp, this, other, null);
    }

    public int GetHashCode(IEqualityComparer comp) => FitsComparers.HashHeader(comp, this, null);

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// BITPIX, then structural list equality of NAXIS, then FitsComparers for the remaining fields.
    /// </summary>
    public bool Equals(FitsHeader obj) =>
      obj != null && gc == obj.gc && gd.Equals(obj.gd) && FitsComparers.EqualsHeader(this, obj, null);

    /// <summary>
    /// Checks BITPIX here and leaves the rest to FitsComparers with the supplied comparer.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      var other = obj as FitsHeader;
      return other != null && gc == other.gc && FitsComparers.EqualsHeaderWithComparer(this, other, comp, null);
    }

    public override bool Equals(object obj) => Equals(obj as FitsHeader);
  }

  /// <summary>
  /// Decoded 2-D mono image: width, height, sample format and the sample bytes (row-major, top row
  /// first). Ordering goes through App.Quality2.FitsComparers.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class FitsImage
    : IEquatable<FitsImage>, IStructuralEquatable, IComparable<FitsImage>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// gl width, gm height, gn sample format, go sample bytes.
    /// </summary>
    internal int gl;
    internal int gm;
    internal SampleFormat gn;
    internal byte[] go;

    /// <summary>
    /// The data array is kept by reference, so later writes to it show through Data.
    /// </summary>
    public FitsImage(int width, int height, SampleFormat format, byte[] data)
    {
      gl = width;
      gm = height;
      gn = format;
      go = data;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int Width => gl;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int Height => gm;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public SampleFormat Format => gn;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public byte[] Data => go;

    /// <summary>
    /// Ordering is entirely FitsComparers' decision.
    /// </summary>
    public int CompareTo(FitsImage obj) => FitsComparers.CompareImages(this, obj, null);

    public int CompareTo(object obj) => CompareTo((FitsImage)obj);

    /// <summary>
    /// Passes both the untyped object and its cast; a non-FitsImage object throws on the cast.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => FitsComparers.CompareImagesWithComparer(comp, this, obj, (FitsImage)obj, null);

    /// <summary>
    /// Folds data, format, height, then width, so width is mixed in last; the comparer supplies the
    /// data array's hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, go) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (gn.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (gm + ((hash << 6) + (hash >> 2)));
      return -1640531527 + (gl + ((hash << 6) + (hash >> 2)));
    }

    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Width, height and format first, then F# structural array equality, so two separate arrays
    /// holding the same bytes count as equal.
    /// </summary>
    public bool Equals(FitsImage obj) =>
      obj != null && gl == obj.gl && gm == obj.gm && gn.Equals(obj.gn)
      && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(go, obj.go);

    /// <summary>
    /// The comparer is not used; same result as Equals(FitsImage).
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as FitsImage);

    public override bool Equals(object obj) => Equals(obj as FitsImage);
  }
}
