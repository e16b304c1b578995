/*
 * Holds the catalog index's core types: a scope update that normalizes a root's category and
 * subtype lists and then stores them both in config and in the live index state; singleton F#
 * function objects that discard diagnostics, telemetry, digests and progress pairs; and a factory
 * that hands out do-nothing disposables. FileIdentity identifies a file by path, size and UTC
 * modification time, with ordinal ordering and field-by-field equality. ScanLane keeps an atomic
 * count of active roots, RootEntry holds mutable per-root settings and progress, and
 * RuleRetroAction is a three-case union ordered by case and then by subtype.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using LiteDB;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class CatalogIndex {
  /// <summary>
  /// The tuple carries the root path and then the raw category and subtype lists. Both lists are
  /// normalized once, and the same normalized values go to config and to the state, so the two
  /// always agree.
  /// </summary>
  internal static void ApplyRootScope(ILogger logger, IndexState state, Tuple<string, FSharpList<string>, FSharpList<string>> tupledArg) {
    string path = tupledArg.Item1;
    FSharpList<string> categories = IntakeScope.normalizeCategories.Invoke(tupledArg.Item2);
    FSharpList<string> item = IntakeScope.normalizeSubtypes.Invoke(tupledArg.Item3);
    // Config is written before the in-memory state. If setScope throws, SetRootScope and the log
    // line are never reached and the live state keeps its previous scope.
    CatalogConfig.setScope(path, categories, item);
    state.SetRootScope(path, categories, item);
    // Each list is joined with commas for the log, so an empty list logs as [].
    LoggerExtensions.LogInformation(logger,
      "SetScope: {Root} → categories=[{Cats}] subtypes=[{Subs}] (record-only; files untouched).",
      new object[] { path, string.Join(",", ListModule.ToArray(categories)), string.Join(",", ListModule.ToArray(item)) });
  }

  /// <summary>
  /// An F# function that accepts a delta diagnostic and does nothing. Invoke returns null because
  /// F# represents the unit value as null. The shared Instance lets callers pass it wherever a
  /// diagnostic sink is required, without allocating.
  /// </summary>
  [Serializable]
  internal sealed class DeltaDiagnosticIgnorer : FSharpFunc<CatalogDeltaDiagnostic, Unit> {
    [DebuggerNonUserCode]
    internal DeltaDiagnosticIgnorer() {}

    public override Unit Invoke(CatalogDeltaDiagnostic _arg1) => null!;
    internal static readonly DeltaDiagnosticIgnorer Instance = new DeltaDiagnosticIgnorer();
  }

  /// <summary>
  /// Same pattern as the delta sink, for classification error diagnostics: the value is accepted
  /// and dropped.
  /// </summary>
  [Serializable]
  internal sealed class ClassificationErrorIgnorer : FSharpFunc<ClassificationErrorDiagnostic, Unit> {
    [DebuggerNonUserCode]
    internal ClassificationErrorIgnorer() {}

    public override Unit Invoke(ClassificationErrorDiagnostic _arg1) => null!;
    internal static readonly ClassificationErrorIgnorer Instance = new ClassificationErrorIgnorer();
  }

  /// <summary>
  /// Discards scan run telemetry. The return value is unit, so callers get nothing back.
  /// </summary>
  [Serializable]
  internal sealed class ScanTelemetryIgnorer : FSharpFunc<ScanRunTelemetry, Unit> {
    [DebuggerNonUserCode]
    internal ScanTelemetryIgnorer() {}

    public override Unit Invoke(ScanRunTelemetry _arg1) => null!;
    internal static readonly ScanTelemetryIgnorer Instance = new ScanTelemetryIgnorer();
  }

  /// <summary>
  /// Discards scan digests in the same way as the other sinks.
  /// </summary>
  [Serializable]
  internal sealed class ScanDigestIgnorer : FSharpFunc<ScanDigest, Unit> {
    [DebuggerNonUserCode]
    internal ScanDigestIgnorer() {}

    public override Unit Invoke(ScanDigest _arg1) => null!;
    internal static readonly ScanDigestIgnorer Instance = new ScanDigestIgnorer();
  }

  /// <summary>
  /// Derives from the optimized two-argument closure type, so F# callers can pass the string and
  /// the int in one Invoke call instead of applying them one at a time. Both values are ignored.
  /// </summary>
  [Serializable]
  internal sealed class StringIntIgnorer : OptimizedClosures.FSharpFunc<string, int, Unit> {
    [DebuggerNonUserCode]
    internal StringIntIgnorer() {}

    public override Unit Invoke(string _arg2, int _arg1) => null!;
    internal static readonly StringIntIgnorer Instance = new StringIntIgnorer();
  }

  /// <summary>
  /// Dispose is implemented explicitly and has an empty body, so it can only be reached through
  /// IDisposable and calling it any number of times has no effect.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [SpecialName]
  [CompilationMapping(SourceConstructFlags.Closure)]
  internal sealed class NoOpDisposable : IDisposable {
    void IDisposable.Dispose() {}
  }

  /// <summary>
  /// Ignores the cancellation token and returns a new NoOpDisposable on each call. Code that
  /// acquires a disposable per token can therefore run with nothing to release.
  /// </summary>
  [Serializable]
  internal sealed class NoOpDisposableFactory : FSharpFunc<CancellationToken, IDisposable> {
    [DebuggerNonUserCode]
    internal NoOpDisposableFactory() {}

    public override IDisposable Invoke(CancellationToken _arg1) => new NoOpDisposable();
    internal static readonly NoOpDisposableFactory Instance = new NoOpDisposableFactory();
  }

  /// <summary>
  /// An immutable record, since its fields are set only by the constructor. Two identities match
  /// only when path, size and modification time all match, so the same path with a new size or
  /// timestamp counts as a different identity.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class FileIdentity : IEquatable<FileIdentity>, IStructuralEquatable, IComparable<FileIdentity>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string pathText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long byteSize;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal DateTime modifiedUtc;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string Path {
      [DebuggerNonUserCode]
      get => pathText;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal long Size {
      [DebuggerNonUserCode]
      get => byteSize;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal DateTime MTimeUtc {
      [DebuggerNonUserCode]
      get => modifiedUtc;
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties, typeof(FileIdentity))]
    internal FileIdentity(string path, long size, DateTime mTimeUtc) {
      pathText = path;
      byteSize = size;
      modifiedUtc = mTimeUtc;
    }

    /// <summary>
    /// Formats with F#'s %+A, which prints the record with its field names.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<FileIdentity, string>, Unit, string, string, FileIdentity>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by path using an ordinal comparison, then by size, then by modification time. For
    /// example, ("a", 10, t) against ("a", 20, t) ties on path, then size gives 0 - 1 = -1. A null
    /// argument sorts before any instance.
    /// </summary>
    public int CompareTo(FileIdentity obj) {
      if (this != null) {
        if (obj != null) {
          IComparer comparer = LanguagePrimitives.GenericComparer;
          int num = string.CompareOrdinal(pathText, obj.pathText);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          comparer = LanguagePrimitives.GenericComparer;
          long num2 = byteSize;
          long num3 = obj.byteSize;
          // Builds the sign as (a > b) - (a < b), which gives -1, 0 or 1. Subtracting two longs
          // and narrowing to int could overflow or lose the sign.
          num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          comparer = LanguagePrimitives.GenericComparer;
          // DateTime.Compare looks only at ticks, so two times with equal ticks but different Kind
          // compare as equal.
          return DateTime.Compare(modifiedUtc, obj.modifiedUtc);
        }
        return 1;
      }

      return (obj != null) ? (-1) : 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException for any object that is not a FileIdentity. A null
    /// argument casts to null and yields 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((FileIdentity)obj);

    /// <summary>
    /// The structural overload ignores comp and applies the same path, size, time order as the
    /// typed CompareTo.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      FileIdentity obj2 = (FileIdentity)obj;
      if (this != null) {
        if ((FileIdentity)obj != null) {
          int num = string.CompareOrdinal(pathText, obj2.pathText);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          num = ((byteSize > obj2.byteSize) ? 1 : 0) - ((byteSize < obj2.byteSize) ? 1 : 0);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          return DateTime.Compare(modifiedUtc, obj2.modifiedUtc);
        }
        return 1;
      }

      return ((FileIdentity)obj != null) ? (-1) : 0;
    }

    /// <summary>
    /// Folds the fields in reverse order (time, size, path). Each step adds a fixed constant, the
    /// field's hash and the previous value shifted both ways. A null path contributes 0. String
    /// hashes are randomized per process on .NET Core, so these hashes should not be stored across
    /// runs.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int num = 0;
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, modifiedUtc) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (byteSize.GetHashCode() + ((num << 6) + (num >> 2)));
        num = -1640531527 + (((pathText != null) ? pathText.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }

    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Ignores comp and compares fields directly. Path equality is ordinal and time equality is by
    /// ticks, which matches CompareTo returning 0, so equal identities also sort together.
    /// </summary>
    internal bool Equals(FileIdentity obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null)
          if (string.Equals(pathText, obj.pathText))
            if (byteSize == obj.byteSize)
              return DateTime.Equals(modifiedUtc, obj.modifiedUtc);
            else
              return false;
          else
            return false;
        else
          return false;
      }
      else
        return (obj != null) ? false : true;
    }

    /// <summary>
    /// Any argument that is not a FileIdentity, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) {
      FileIdentity fileIdentity = this;
      FileIdentity fileIdentity2 = obj as FileIdentity;
      if (fileIdentity2 != null) {
        return fileIdentity.Equals(fileIdentity2, comp);
      }
      return false;
    }

    /// <summary>
    /// Same field checks as the comparer overload. Each field must match, checked in the order
    /// path, size, time.
    /// </summary>
    public bool Equals(FileIdentity obj) {
      if (this != null) {
        if (obj != null)
          if (string.Equals(pathText, obj.pathText))
            if (byteSize == obj.byteSize)
              return DateTime.Equals(modifiedUtc, obj.modifiedUtc);
            else
              return false;
          else
            return false;
        else
          return false;
      }
      else
        return (obj != null) ? false : true;
    }

    /// <summary>
    /// Delegates to the typed Equals after a type test, so a boxed record of another type never
    /// matches.
    /// </summary>
    public sealed override bool Equals(object obj) {
      FileIdentity fileIdentity = obj as FileIdentity;
      if (fileIdentity != null) {
        return Equals(fileIdentity);
      }
      return false;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  internal partial class ScanLane {
    /// <summary>
    /// Only activeRoots is changed by the methods shown here. The other fields are plain, with no
    /// locking inside this class.
    /// </summary>
    internal int size;
    internal string kind;
    internal string key;
    internal SemaphoreSlim gate;
    internal DateTime[] ring;
    internal int ringNext;
    internal int ringCount;
    internal int completed;
    internal int activeRoots;
    internal object ringGate;

    /// <summary>
    /// Uses Interlocked so that roots starting and finishing on different threads keep an exact
    /// count. Each start should be paired with one RootFinished, because the counter has no lower
    /// bound.
    /// </summary>
    internal void RootStarted() {
      int num = Interlocked.Increment(ref activeRoots);
    }

    /// <summary>
    /// Atomically undoes one RootStarted. An unmatched call drives the count below zero.
    /// </summary>
    internal void RootFinished() {
      int num = Interlocked.Decrement(ref activeRoots);
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  internal class RootEntry {
    /// <summary>
    /// Mutable per-root state. The option-typed fields hold null when the F# value is None, so
    /// check them with the option helpers rather than by reading Value.
    /// </summary>
    internal FSharpOption<FileSystemWatcher> watcher;

    internal bool paused;

    internal int indexed;

    internal int total;

    internal bool isScanning;

    internal FSharpOption<string> errorMessage;

    internal bool recursive;

    internal FSharpList<IntakeRule> rules;

    internal FSharpOption<string> hint;

    internal FSharpOption<string> equipmentGroupHint;

    internal FSharpList<string> scopeCategories;

    internal FSharpList<string> scopeSubtypes;

    internal string kind2;

    internal bool skipArchiveTier;

    internal bool hasBeenScanned;

    internal bool unreachable;

    /// <summary>
    /// Optional token source for the root. None is null, as with the other option fields.
    /// </summary>
    internal FSharpOption<CancellationTokenSource> scanCts;

    internal FSharpOption<FileSystemWatcher> Watcher {
      [DebuggerNonUserCode]
      get {
        return watcher;
      }
      [DebuggerNonUserCode]
      set {
        watcher = value;
      }
    }

    internal bool Paused {
      [DebuggerNonUserCode]
      get {
        return paused;
      }
      [DebuggerNonUserCode]
      set {
        paused = value;
      }
    }

    internal int Indexed {
      [DebuggerNonUserCode]
      get {
        return indexed;
      }
      [DebuggerNonUserCode]
      set {
        indexed = value;
      }
    }

    internal int Total {
      [DebuggerNonUserCode]
      get {
        return total;
      }
      [DebuggerNonUserCode]
      set {
        total = value;
      }
    }

    internal bool IsScanning {
      [DebuggerNonUserCode]
      get {
        return isScanning;
      }
      [DebuggerNonUserCode]
      set {
        isScanning = value;
      }
    }

    internal FSharpOption<string> ErrorMessage {
      [DebuggerNonUserCode]
      get {
        return errorMessage;
      }
      [DebuggerNonUserCode]
      set {
        errorMessage = value;
      }
    }

    internal bool Recursive {
      [DebuggerNonUserCode]
      get {
        return recursive;
      }
      [DebuggerNonUserCode]
      set {
        recursive = value;
      }
    }

    internal FSharpList<IntakeRule> Rules {
      [DebuggerNonUserCode]
      get {
        return rules;
      }
      [DebuggerNonUserCode]
      set {
        rules = value;
      }
    }

    internal FSharpOption<string> Hint {
      [DebuggerNonUserCode]
      get {
        return hint;
      }
      [DebuggerNonUserCode]
      set {
        hint = value;
      }
    }

    internal FSharpOption<string> EquipmentGroupHint {
      [DebuggerNonUserCode]
      get {
        return equipmentGroupHint;
      }
      [DebuggerNonUserCode]
      set {
        equipmentGroupHint = value;
      }
    }

    internal FSharpList<string> ScopeCategories {
      [DebuggerNonUserCode]
      get {
        return scopeCategories;
      }
      [DebuggerNonUserCode]
      set {
        scopeCategories = value;
      }
    }

    internal FSharpList<string> ScopeSubtypes {
      [DebuggerNonUserCode]
      get {
        return scopeSubtypes;
      }
      [DebuggerNonUserCode]
      set {
        scopeSubtypes = value;
      }
    }

    /// <summary>
    /// Kind is backed by kind2, not by a field named kind. ScanLane's separate kind field is
    /// unrelated.
    /// </summary>
    internal string Kind {
      [DebuggerNonUserCode]
      get {
        return kind2;
      }
      [DebuggerNonUserCode]
      set {
        kind2 = value;
      }
    }

    internal bool SkipArchiveTier {
      [DebuggerNonUserCode]
      get {
        return skipArchiveTier;
      }
      [DebuggerNonUserCode]
      set {
        skipArchiveTier = value;
      }
    }

    internal bool HasBeenScanned {
      [DebuggerNonUserCode]
      get {
        return hasBeenScanned;
      }
      [DebuggerNonUserCode]
      set {
        hasBeenScanned = value;
      }
    }

    internal bool Unreachable {
      [DebuggerNonUserCode]
      get {
        return unreachable;
      }
      [DebuggerNonUserCode]
      set {
        unreachable = value;
      }
    }

    internal FSharpOption<CancellationTokenSource> ScanCts {
      [DebuggerNonUserCode]
      get {
        return scanCts;
      }
      [DebuggerNonUserCode]
      set {
        scanCts = value;
      }
    }
  }

  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
  internal abstract partial class RuleRetroAction : IEquatable<RuleRetroAction>, IStructuralEquatable, IComparable<RuleRetroAction>, IComparable, IStructuralComparable {
    /// <summary>
    /// The two cases without data are shared singletons created once. Their Is properties test the
    /// runtime type, and Tag maps RetroExclude to 0, RetroHint to 1 and RetroNone to 2.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RuleRetroAction _unique_RetroExclude = new _RetroExclude();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly RuleRetroAction _unique_RetroNone = new _RetroNone();

    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes, typeof(RuleRetroAction))]
    [DebuggerNonUserCode]
    internal RuleRetroAction() {}

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static RuleRetroAction RetroExclude {
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      get {
        return _unique_RetroExclude;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsRetroExclude {
      [DebuggerNonUserCode]
      get {
        return this is _RetroExclude;
      }
    }

    /// <summary>
    /// Unlike the two singleton cases, this allocates a new RetroHint on each call and stores the
    /// subtype as given.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
    [DebuggerNonUserCode]
    internal static RuleRetroAction NewRetroHint(string _subtype) => new RetroHint(_subtype);

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsRetroHint {
      [DebuggerNonUserCode]
      get {
        return this is RetroHint;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static RuleRetroAction RetroNone {
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      get {
        return _unique_RetroNone;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool IsRetroNone {
      [DebuggerNonUserCode]
      get {
        return this is _RetroNone;
      }
    }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Tag {
      [DebuggerNonUserCode]
      get {
        // The tag is derived from the runtime subclass. A RetroNone is checked first, and anything
        // that is neither a RetroNone nor a RetroHint reports 0.
        return (this is _RetroNone) ? 2 : ((this is RetroHint) ? 1 : 0);
      }
    }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RuleRetroAction, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<RuleRetroAction, string>, Unit, string, string, RuleRetroAction>("%+A")).Invoke(this);

    /// <summary>
    /// Orders first by tag, so RetroExclude &lt; RetroHint &lt; RetroNone. For example, a RetroHint
    /// against a RetroNone gives 1 - 2 = -1. Two hints compare their subtypes ordinally, and two
    /// field-less cases with the same tag compare as 0. A null argument sorts first.
    /// </summary>
    public int CompareTo(RuleRetroAction obj) {
      if (this != null) {
        if (obj != null) {
          int num = (this is _RetroNone) ? 2 : ((this is RetroHint) ? 1 : 0);
          int num2 = (obj is _RetroNone) ? 2 : ((obj is RetroHint) ? 1 : 0);
          if (num == num2)
            return (this is not RetroHint retroHint || obj is not RetroHint retroHint2) ? 0 : string.CompareOrdinal(retroHint._subtype, retroHint2._subtype);
          return num - num2;
        }
        return 1;
      }

      return (obj != null) ? (-1) : 0;
    }

    /// <summary>
    /// Casts the object and uses the typed order. Any non-RuleRetroAction argument throws
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((RuleRetroAction)obj);
  }
}
