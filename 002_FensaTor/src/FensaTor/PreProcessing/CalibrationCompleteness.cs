/*
 * Models the three calibration states of a light frame as a closed set of cases, each identified
 * only by an integer tag from 0 to 2. The static case properties hand out one cached instance per
 * case. Equality, hashing and ordering all reduce to that tag, so the cases sort as
 * FullyCalibrated, FlatMissing, FlatSuspect. ToString renders the value through F# structured
 * printing with "%+A".
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  /// <summary>
  /// How completely a light frame was calibrated; CalibrationCompletenessModule.wire gives its metadata text.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.SumType)]
  [Serializable]
  public sealed class CalibrationCompleteness
    : IEquatable<CalibrationCompleteness>, IStructuralEquatable, IComparable<CalibrationCompleteness>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// These constants equal the tags the cached instances are built with, so code can switch on
    /// Tag against them.
    /// </summary>
    public static class Tags
    {
      public const int FullyCalibrated = 0;
      public const int FlatMissing = 1;
      public const int FlatSuspect = 2;
    }

    /// <summary>
    /// The only state of an instance; readonly, so an instance never changes case after
    /// construction.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// One shared instance per case; the case properties return these, and equality goes by tag, so
    /// a separately built instance with the same tag still compares equal.
    /// </summary>
    internal static readonly CalibrationCompleteness _unique_FullyCalibrated = new CalibrationCompleteness(0);
    internal static readonly CalibrationCompleteness _unique_FlatMissing = new CalibrationCompleteness(1);
    internal static readonly CalibrationCompleteness _unique_FlatSuspect = new CalibrationCompleteness(2);

    internal CalibrationCompleteness(int _tag)
    {
      this._tag = _tag;
    }

    public static CalibrationCompleteness FullyCalibrated
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      get => _unique_FullyCalibrated;
    }

    public bool IsFullyCalibrated => Tag == 0;

    public static CalibrationCompleteness FlatMissing
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      get => _unique_FlatMissing;
    }

    public bool IsFlatMissing => Tag == 1;

    public static CalibrationCompleteness FlatSuspect
    {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      get => _unique_FlatSuspect;
    }

    public bool IsFlatSuspect => Tag == 2;

    public int Tag => _tag;

    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CalibrationCompleteness, string>>(
        new PrintfFormat<FSharpFunc<CalibrationCompleteness, string>, Unit, string, string, CalibrationCompleteness>("%+A")).Invoke(this);

    /// <summary>
    /// Null sorts below every case (returns 1); otherwise the tag difference, e.g. FlatSuspect
    /// against FullyCalibrated gives 2 - 0 = 2, and with tags 0..2 it cannot overflow.
    /// </summary>
    public int CompareTo(CalibrationCompleteness obj) =>
      object.ReferenceEquals(null, obj) ? 1 : _tag - obj._tag;

    /// <summary>
    /// A non-null object of another type throws InvalidCastException on the cast; null becomes a
    /// typed null and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((CalibrationCompleteness)obj);

    /// <summary>
    /// The comparer is not consulted; the order is fixed by the tag.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) => CompareTo((CalibrationCompleteness)obj);

    /// <summary>
    /// Hash is the tag itself, so the three cases hash to 0, 1 and 2, consistent with Equals.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => _tag;

    public sealed override int GetHashCode() => _tag;

    public bool Equals(CalibrationCompleteness obj) => (!object.ReferenceEquals(null, obj)) && _tag == obj._tag;

    /// <summary>
    /// `as` turns any other type into null, which Equals reports as unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => Equals(obj as CalibrationCompleteness);

    public sealed override bool Equals(object obj) => Equals(obj as CalibrationCompleteness);
  }
}
