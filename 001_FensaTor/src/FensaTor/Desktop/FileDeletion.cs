/*
 * Checks a selection of files before deletion and returns either a ConfirmedFileDeletion or a
 * Denied reason, and turns each reason into a message. confirm takes (path, optional flag) pairs
 * and removes duplicate paths. It then rejects an empty selection, then any path whose flag is not
 * Some true, then a confirmed count that differs from the number of distinct paths. Denied is a
 * three-case union: NothingSelected, NotDeletable holding the offending paths, and CountMismatch
 * holding both counts. Its equality, hashing and ordering compare the case first and then the
 * fields. Three small function objects supply the duplicate key, the deletable filter and the
 * final projection used by confirm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

[CompilationMapping(SourceConstructFlags.Module)]
public static class FileDeletion
{
  /// <summary>
  /// The checks run in a fixed order and the first failure wins. An empty selection is reported
  /// before any flag is read, and flags are checked before the count. So a selection with both
  /// undeletable paths and a wrong count yields NotDeletable, not CountMismatch.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static FSharpResult<ConfirmedFileDeletion, FileDeletion.Denied> confirm(FSharpList<Tuple<string, FSharpOption<bool>>> targets, int confirmedCount)
  {
    // DistinctBy keeps the first pair seen for each path, and its flag decides. For [("a", Some
    // true), ("a", Some false)], only ("a", Some true) survives, so the later Some false never
    // causes a denial. Paths are compared as plain strings, so two spellings of one file count as
    // two entries.
    FSharpList<Tuple<string, FSharpOption<bool>>> tupleList = ListModule.DistinctBy<Tuple<string, FSharpOption<bool>>, string>(FileDeletion.PathSelector.Instance, targets);
    // An F# list has a null tail only when it is empty, so this is the empty-selection test.
    if (tupleList.TailOrNull == null)
      return FSharpResult<ConfirmedFileDeletion, FileDeletion.Denied>.NewError(FileDeletion.Denied.NothingSelected);
    // The chooser keeps the path of every pair whose flag is None or Some false. A non-empty
    // result therefore lists exactly the paths that block deletion, in selection order.
    FSharpList<string> fsharpList = ListModule.Choose<Tuple<string, FSharpOption<bool>>, string>(FileDeletion.DeletablePathSelector.Instance, tupleList);
    if (fsharpList.TailOrNull != null)
      return FSharpResult<ConfirmedFileDeletion, FileDeletion.Denied>.NewError(FileDeletion.Denied.NewNotDeletable(fsharpList));
    // The count is compared with the deduplicated length, not with the raw input. Example: for
    // [("a", Some true), ("a", Some true), ("b", Some true)] the distinct length is 2. With
    // confirmedCount 2 this returns Ok ["a"; "b"], and with confirmedCount 3 it returns
    // CountMismatch(2, 3).
    return confirmedCount != tupleList.Length ? FSharpResult<ConfirmedFileDeletion, FileDeletion.Denied>.NewError(FileDeletion.Denied.NewCountMismatch(tupleList.Length, confirmedCount)) : FSharpResult<ConfirmedFileDeletion, FileDeletion.Denied>.NewOk(ConfirmedFileDeletion.NewConfirmedFileDeletion(ListModule.Map<Tuple<string, FSharpOption<bool>>, string>(FileDeletion.PathProjector.Instance, tupleList)));
  }

  /// <summary>
  /// Returns the path list held by a ConfirmedFileDeletion. When the value comes from confirm, that
  /// list holds the distinct paths in first-seen order.
  /// </summary>
  public static FSharpList<string> artifactIds(ConfirmedFileDeletion _arg1) => _arg1._artifactIds;

  /// <summary>
  /// Builds the message shown for each denial case, choosing the case by its runtime subclass.
  /// </summary>
  public static string deniedMessage(FileDeletion.Denied denied)
  {
    FileDeletion.Denied denied1 = denied;
    switch (denied1)
    {
      case Denied.NotDeletable _:
        FileDeletion.Denied.NotDeletable notDeletable = (FileDeletion.Denied.NotDeletable) (object) denied;
        FSharpList<string> artifactIds = notDeletable._artifactIds;
        // The %d receives only the number of offending paths, not the size of the selection. The
        // text names both flags that are not Some true and paths with no flag.
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>((PrintfFormat<FSharpFunc<int, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Only rejected frames can be deleted — %d of the selected are not rejected (or no longer exist).")).Invoke(artifactIds.Length);
      case Denied.CountMismatch _:
        FileDeletion.Denied.CountMismatch countMismatch = (FileDeletion.Denied.CountMismatch) (object) denied;
        int selected = countMismatch._selected;
        int confirmed = countMismatch._confirmed;
        // The format takes two integers in order: the distinct selected count first, then the
        // confirmed count. For CountMismatch(2, 3) the text reads "2 frame(s) to delete but 3
        // confirmed."
        FSharpFunc<int, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Confirmation mismatch — %d frame(s) to delete but %d confirmed."));
        return FSharpFunc<int, int>.InvokeFast<string>(format, selected, confirmed);
      // After the two subclass tests, the only remaining case is NothingSelected.
      default:
        return "No frames selected to delete.";
    }
  }

  /// <summary>
  /// A closed union of the reasons confirm can refuse. The case order is NothingSelected (tag 0),
  /// NotDeletable (tag 1) and CountMismatch (tag 2). That order drives Tag, ordering and hashing
  /// below.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.SumType)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  public abstract class Denied : 
    IEquatable<FileDeletion.Denied>,
    IStructuralEquatable,
    IComparable<FileDeletion.Denied>,
    IComparable,
    IStructuralComparable
  {
    /// <summary>
    /// NothingSelected carries no data, so one shared instance serves every use. It is still
    /// compared by case rather than by reference in Equals.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FileDeletion.Denied _unique_NothingSelected = new FileDeletion.Denied._NothingSelected();

    /// <summary>
    /// The internal constructor keeps outside code from adding new subclasses. The Tag and
    /// comparison switches rely on there being only these three cases.
    /// </summary>
    [DebuggerNonUserCode]
    internal Denied()
    {
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public static FileDeletion.Denied NothingSelected
    {
      // Always returns the same shared instance, so repeated denials of this kind allocate
      // nothing.
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get => FileDeletion.Denied._unique_NothingSelected;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNothingSelected
    {
      [DebuggerNonUserCode] get => this is FileDeletion.Denied._NothingSelected;
    }

    /// <summary>
    /// Wraps the list of paths that are not deletable; confirm passes only non-empty lists here.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    public static FileDeletion.Denied NewNotDeletable(FSharpList<string> _artifactIds)
    {
      return (FileDeletion.Denied) new FileDeletion.Denied.NotDeletable(_artifactIds);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsNotDeletable
    {
      [DebuggerNonUserCode] get => this is FileDeletion.Denied.NotDeletable;
    }

    /// <summary>
    /// Stores the distinct selected count and the caller's confirmed count, in that order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    [DebuggerNonUserCode]
    public static FileDeletion.Denied NewCountMismatch(int _selected, int _confirmed)
    {
      return (FileDeletion.Denied) new FileDeletion.Denied.CountMismatch(_selected, _confirmed);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public bool IsCountMismatch
    {
      [DebuggerNonUserCode] get => this is FileDeletion.Denied.CountMismatch;
    }

    /// <summary>
    /// Maps each subclass to its case number. Anything that is neither CountMismatch nor
    /// NotDeletable falls to 0, the NothingSelected case.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [DebuggerNonUserCode]
    public int Tag
    {
      [DebuggerNonUserCode] get
      {
        int tag;
        switch (this)
        {
          case Denied.CountMismatch _:
            tag = 2;
            break;
          case Denied.NotDeletable _:
            tag = 1;
            break;
          default:
            tag = 0;
            break;
        }
        return tag;
      }
    }

    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // The debugger text uses the structured %+0.8A format, which prints the case name and its
      // fields.
      return (object) ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FileDeletion.Denied, string>>((PrintfFormat<FSharpFunc<FileDeletion.Denied, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<FileDeletion.Denied, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      // Prints the case name with its fields, for example CountMismatch (2, 3), for logs and
      // diagnostics.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FileDeletion.Denied, string>>((PrintfFormat<FSharpFunc<FileDeletion.Denied, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<FileDeletion.Denied, string>, Unit, string, string, FileDeletion.Denied>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by case number first and then by fields, so every NothingSelected sorts before every
    /// NotDeletable, which sorts before every CountMismatch. A null argument sorts before any
    /// value.
    /// </summary>
    public int CompareTo(FileDeletion.Denied obj)
    {
      if (this == null)
        return obj == null ? 0 : -1;
      if (obj == null)
        return 1;
      FileDeletion.Denied denied1 = this;
      FileDeletion.Denied denied2 = obj;
      int num;
      switch (denied1)
      {
        case Denied.CountMismatch _:
          num = 2;
          break;
        case Denied.NotDeletable _:
          num = 1;
          break;
        default:
          num = 0;
          break;
      }
      int tag1 = num;
      int tag2;
      switch (denied2)
      {
        case Denied.CountMismatch _:
          tag2 = 2;
          break;
        case Denied.NotDeletable _:
          tag2 = 1;
          break;
        default:
          tag2 = 0;
          break;
      }
      if (tag1 != tag2)
        return tag1 - tag2;
      switch (this)
      {
        case Denied.NotDeletable _:
          FileDeletion.Denied.NotDeletable notDeletable1 = (FileDeletion.Denied.NotDeletable) (object) this;
          FileDeletion.Denied.NotDeletable notDeletable2 = (FileDeletion.Denied.NotDeletable) (object) obj;
          // Path lists compare element by element, as F# structural list ordering does. At the
          // first differing element, an ordinal string comparison decides.
          return notDeletable1._artifactIds.CompareTo((object) notDeletable2._artifactIds, LanguagePrimitives.GenericComparer);
        case Denied.CountMismatch _:
          FileDeletion.Denied.CountMismatch countMismatch1 = (FileDeletion.Denied.CountMismatch) (object) this;
          FileDeletion.Denied.CountMismatch countMismatch2 = (FileDeletion.Denied.CountMismatch) (object) obj;
          int selected1 = countMismatch1._selected;
          int selected2 = countMismatch2._selected;
          // Produces -1, 0 or 1 without subtraction, so extreme counts cannot overflow. The
          // confirmed count is consulted only when the selected counts tie.
          int selectedOrder = (selected1 > selected2 ? 1 : 0) - (selected1 < selected2 ? 1 : 0);
          if (selectedOrder != 0)
            return selectedOrder;
          int confirmed1 = countMismatch1._confirmed;
          int confirmed2 = countMismatch2._confirmed;
          return (confirmed1 > confirmed2 ? 1 : 0) - (confirmed1 < confirmed2 ? 1 : 0);
        default:
          return 0;
      }
    }

    /// <summary>
    /// Casts directly, so an argument that is not a Denied throws InvalidCastException instead of
    /// returning a result.
    /// </summary>
    public int CompareTo(object obj) => this.CompareTo((FileDeletion.Denied) obj);

    /// <summary>
    /// Same ordering as CompareTo(Denied), but the path lists are compared with the supplied
    /// comparer. A caller's comparer can therefore change how NotDeletable values order.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      FileDeletion.Denied denied = (FileDeletion.Denied) obj;
      if (this == null)
        return obj != null ? -1 : 0;
      if ((FileDeletion.Denied) obj == null)
        return 1;
      FileDeletion.Denied denied1 = this;
      FileDeletion.Denied denied2 = denied;
      int num;
      switch (denied1)
      {
        case Denied.CountMismatch _:
          num = 2;
          break;
        case Denied.NotDeletable _:
          num = 1;
          break;
        default:
          num = 0;
          break;
      }
      int tag1 = num;
      int tag2;
      switch (denied2)
      {
        case Denied.CountMismatch _:
          tag2 = 2;
          break;
        case Denied.NotDeletable _:
          tag2 = 1;
          break;
        default:
          tag2 = 0;
          break;
      }
      if (tag1 != tag2)
        return tag1 - tag2;
      switch (this)
      {
        case Denied.NotDeletable _:
          FileDeletion.Denied.NotDeletable notDeletable1 = (FileDeletion.Denied.NotDeletable) (object) this;
          FileDeletion.Denied.NotDeletable notDeletable2 = (FileDeletion.Denied.NotDeletable) denied;
          return notDeletable1._artifactIds.CompareTo((object) notDeletable2._artifactIds, comp);
        case Denied.CountMismatch _:
          FileDeletion.Denied.CountMismatch countMismatch1 = (FileDeletion.Denied.CountMismatch) (object) this;
          FileDeletion.Denied.CountMismatch countMismatch2 = (FileDeletion.Denied.CountMismatch) denied;
          int selected1 = countMismatch1._selected;
          int selected2 = countMismatch2._selected;
          int selectedOrder = (selected1 > selected2 ? 1 : 0) - (selected1 < selected2 ? 1 : 0);
          if (selectedOrder != 0)
            return selectedOrder;
          int confirmed1 = countMismatch1._confirmed;
          int confirmed2 = countMismatch2._confirmed;
          return (confirmed1 > confirmed2 ? 1 : 0) - (confirmed1 < confirmed2 ? 1 : 0);
        default:
          return 0;
      }
    }

    /// <summary>
    /// Mixes the case number with the fields, so values that are equal by Equals(obj, comp) get
    /// equal hashes under the same comparer. NothingSelected hashes to its tag, 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      int hashCode;
      switch (this)
      {
        case Denied.NotDeletable _:
          FileDeletion.Denied.NotDeletable notDeletable = (FileDeletion.Denied.NotDeletable) (object) this;
          hashCode = 1;
          // Seeds with the case number 1, giving (1 << 6) + (1 >> 2) = 64. It adds the list hash
          // and the fixed constant, and int overflow wraps silently.
          return -1640531527 + (notDeletable._artifactIds.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));
        case Denied.CountMismatch _:
          FileDeletion.Denied.CountMismatch countMismatch = (FileDeletion.Denied.CountMismatch) (object) this;
          hashCode = 2;
          // For CountMismatch(2, 3) the first step is (2 << 6) + (2 >> 2) = 128. Adding confirmed
          // 3 gives 131, and adding the constant gives -1640531396. The selected count is then
          // folded in the same way.
          hashCode = -1640531527 + (countMismatch._confirmed + ((hashCode << 6) + (hashCode >> 2)));
          return -1640531527 + (countMismatch._selected + ((hashCode << 6) + (hashCode >> 2)));
        default:
          return this.Tag;
      }
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, so the default hash agrees with Equals(object).
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two values are equal only when their cases match and every field matches. The path lists are
    /// compared with the given comparer, and the two counts with plain integer equality.
    /// </summary>
    public bool Equals(FileDeletion.Denied obj, IEqualityComparer comp)
    {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      FileDeletion.Denied denied1 = this;
      FileDeletion.Denied denied2 = obj;
      int num;
      switch (denied1)
      {
        case Denied.CountMismatch _:
          num = 2;
          break;
        case Denied.NotDeletable _:
          num = 1;
          break;
        default:
          num = 0;
          break;
      }
      int tag1 = num;
      int tag2;
      switch (denied2)
      {
        case Denied.CountMismatch _:
          tag2 = 2;
          break;
        case Denied.NotDeletable _:
          tag2 = 1;
          break;
        default:
          tag2 = 0;
          break;
      }
      if (tag1 != tag2)
        return false;
      switch (this)
      {
        case Denied.NotDeletable _:
          FileDeletion.Denied.NotDeletable notDeletable1 = (FileDeletion.Denied.NotDeletable) (object) this;
          FileDeletion.Denied.NotDeletable notDeletable2 = (FileDeletion.Denied.NotDeletable) obj;
          // List equality is element by element and order-sensitive: ["a"; "b"] does not equal
          // ["b"; "a"].
          return notDeletable1._artifactIds.Equals((object) notDeletable2._artifactIds, comp);
        case Denied.CountMismatch _:
          FileDeletion.Denied.CountMismatch countMismatch1 = (FileDeletion.Denied.CountMismatch) (object) this;
          FileDeletion.Denied.CountMismatch countMismatch2 = (FileDeletion.Denied.CountMismatch) obj;
          return countMismatch1._selected == countMismatch2._selected && countMismatch1._confirmed == countMismatch2._confirmed;
        default:
          return true;
      }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      return obj is FileDeletion.Denied && this.Equals((FileDeletion.Denied) obj, comp);
    }

    /// <summary>
    /// The typed equality used by Equals(object). Path lists compare with F#'s structural equality
    /// rather than by reference.
    /// </summary>
    public bool Equals(FileDeletion.Denied obj)
    {
      if (this == null)
        return obj == null;
      if (obj == null)
        return false;
      FileDeletion.Denied denied1 = this;
      FileDeletion.Denied denied2 = obj;
      int num;
      switch (denied1)
      {
        case Denied.CountMismatch _:
          num = 2;
          break;
        case Denied.NotDeletable _:
          num = 1;
          break;
        default:
          num = 0;
          break;
      }
      int tag1 = num;
      int tag2;
      switch (denied2)
      {
        case Denied.CountMismatch _:
          tag2 = 2;
          break;
        case Denied.NotDeletable _:
          tag2 = 1;
          break;
        default:
          tag2 = 0;
          break;
      }
      if (tag1 != tag2)
        return false;
      switch (this)
      {
        case Denied.NotDeletable _:
          FileDeletion.Denied.NotDeletable notDeletable1 = (FileDeletion.Denied.NotDeletable) (object) this;
          FileDeletion.Denied.NotDeletable notDeletable2 = (FileDeletion.Denied.NotDeletable) obj;
          return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(notDeletable1._artifactIds, notDeletable2._artifactIds);
        case Denied.CountMismatch _:
          FileDeletion.Denied.CountMismatch countMismatch1 = (FileDeletion.Denied.CountMismatch) (object) this;
          FileDeletion.Denied.CountMismatch countMismatch2 = (FileDeletion.Denied.CountMismatch) obj;
          return countMismatch1._selected == countMismatch2._selected && countMismatch1._confirmed == countMismatch2._confirmed;
        default:
          return true;
      }
    }

    /// <summary>
    /// Any object that is not a Denied, including null, gives false rather than throwing.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      return obj is FileDeletion.Denied && this.Equals((FileDeletion.Denied) obj);
    }

    /// <summary>
    /// The data-free case behind the shared NothingSelected instance; it is internal, so outside
    /// code tests IsNothingSelected or Tag instead.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof (FileDeletion.Denied.NothingSelectedDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal class _NothingSelected : FileDeletion.Denied
    {
      [DebuggerNonUserCode]
      internal _NothingSelected()
      {
      }
    }

    /// <summary>
    /// Case 1. Holding the exact offending paths lets callers show or select them, and
    /// deniedMessage reports only their count.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof (FileDeletion.Denied.NotDeletableDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class NotDeletable : FileDeletion.Denied
    {
      /// <summary>
      /// Read-only after construction, so the list seen in a denial cannot change later.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpList<string> _artifactIds;

      [DebuggerNonUserCode]
      internal NotDeletable(FSharpList<string> _artifactIds) => this._artifactIds = _artifactIds;

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public FSharpList<string> artifactIds => this._artifactIds;
    }

    /// <summary>
    /// Case 2. Records selected, the distinct count confirm computed, and confirmed, the count the
    /// caller passed. The two always differ when confirm creates this case.
    /// </summary>
    [Serializable]
    [DebuggerTypeProxy(typeof (FileDeletion.Denied.CountMismatchDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class CountMismatch : FileDeletion.Denied
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _selected;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _confirmed;

      [DebuggerNonUserCode]
      internal CountMismatch(int _selected, int _confirmed)
      {
        this._selected = _selected;
        this._confirmed = _confirmed;
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public int selected => this._selected;

      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      [DebuggerNonUserCode]
      public int confirmed => this._confirmed;
    }

    /// <summary>
    /// A debugger proxy for NothingSelected. It exposes no fields, because the case has none.
    /// </summary>
    internal class NothingSelectedDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FileDeletion.Denied._NothingSelected _obj;

      [DebuggerNonUserCode]
      public NothingSelectedDebugView(FileDeletion.Denied._NothingSelected obj)
      {
        this._obj = obj;
      }
    }

    /// <summary>
    /// A debugger proxy that shows the stored path list under the name artifactIds.
    /// </summary>
    internal class NotDeletableDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FileDeletion.Denied.NotDeletable _obj;

      [DebuggerNonUserCode]
      public NotDeletableDebugView(FileDeletion.Denied.NotDeletable obj)
      {
        this._obj = obj;
      }

      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public FSharpList<string> artifactIds => this._obj._artifactIds;
    }

    /// <summary>
    /// A debugger proxy that shows both counts of a CountMismatch by name.
    /// </summary>
    internal class CountMismatchDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FileDeletion.Denied.CountMismatch _obj;

      [DebuggerNonUserCode]
      public CountMismatchDebugView(FileDeletion.Denied.CountMismatch obj)
      {
        this._obj = obj;
      }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public int selected => this._obj._selected;

      [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
      [DebuggerNonUserCode]
      public int confirmed => this._obj._confirmed;
    }
  }

  /// <summary>
  /// Returns a pair's path. DistinctBy uses it as the duplicate key in confirm, and the flag plays
  /// no part in deciding duplicates.
  /// </summary>
  [Serializable]
  internal sealed class PathSelector : FSharpFunc<Tuple<string, FSharpOption<bool>>, string>
  {
    internal static readonly FileDeletion.PathSelector Instance = new FileDeletion.PathSelector();

    [DebuggerNonUserCode]
    internal PathSelector()
    {
    }

    public override string Invoke(Tuple<string, FSharpOption<bool>> tupledArg) => tupledArg.Item1;
  }

  /// <summary>
  /// Returns Some path for pairs that block deletion and None for pairs that may be deleted. Choose
  /// in confirm uses it to collect the offending paths.
  /// </summary>
  [Serializable]
  internal sealed class DeletablePathSelector : FSharpFunc<Tuple<string, FSharpOption<bool>>, FSharpOption<string>>
  {
    internal static readonly FileDeletion.DeletablePathSelector Instance = new FileDeletion.DeletablePathSelector();

    [DebuggerNonUserCode]
    internal DeletablePathSelector()
    {
    }

    public override FSharpOption<string> Invoke(Tuple<string, FSharpOption<bool>> tupledArg)
    {
      string path = tupledArg.Item1;
      FSharpOption<bool> isRejected = tupledArg.Item2;
      // Only an explicit Some true passes. A missing flag (None) and Some false both fall through
      // and are reported as not deletable.
      if (isRejected != null && isRejected.Value)
        return null;
      return FSharpOption<string>.Some(path);
    }
  }

  /// <summary>
  /// Projects each surviving pair to its path for the confirmed result. Its behaviour is the same
  /// as PathSelector's.
  /// </summary>
  [Serializable]
  internal sealed class PathProjector : FSharpFunc<Tuple<string, FSharpOption<bool>>, string>
  {
    internal static readonly FileDeletion.PathProjector Instance = new FileDeletion.PathProjector();

    [DebuggerNonUserCode]
    internal PathProjector()
    {
    }

    public override string Invoke(Tuple<string, FSharpOption<bool>> tupledArg) => tupledArg.Item1;
  }
}
