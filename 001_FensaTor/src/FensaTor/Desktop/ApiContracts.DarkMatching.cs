/*
 * Holds data records that are each keyed by a group id. They are a match-signature body, a
 * tolerance request and reply pair, and a warn-on-missing request and reply pair. The reply forms
 * carry a non-nullable default alongside the nullable value. Each record gets structural equality
 * and hashing over all its fields, so instances with the same values compare equal and hash alike.
 * The signature body also orders instances field by field. Formatting, hashing and equality lean
 * on F# core library primitives, and the types are marked as F# records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
  public static partial class ApiContracts
  {
    public sealed partial class SetMatchSignatureBody : IEquatable<SetMatchSignatureBody>, IStructuralEquatable, IComparable<SetMatchSignatureBody>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Renders the record through F#'s structured %+A printf formatting, so the text follows the
      /// record's fields rather than a hand-built string.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SetMatchSignatureBody, string>, Unit, string, string, SetMatchSignatureBody>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by groupId, then pattern, then signature, using string.CompareOrdinal and returning
      /// at the first field that differs. For example, equal groupIds with patterns "a" and "b"
      /// give a negative result without reading signature. Ordinal comparison works on UTF-16 code
      /// units, so "Z" sorts before "a" and no culture rules apply. A null field sorts before any
      /// non-null string.
      /// </summary>
      public int CompareTo(SetMatchSignatureBody obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num;
            num = string.CompareOrdinal(groupId, obj.groupId);
            if (num < 0)
            {
              return num;
            }
            if (num > 0)
            {
              return num;
            }
            int num2 = string.CompareOrdinal(pattern, obj.pattern);
            if (num2 < 0)
            {
              return num2;
            }
            if (num2 > 0)
            {
              return num2;
            }
            return string.CompareOrdinal(signature, obj.signature);
          }
          // A present instance sorts after a null argument, mirroring the -1 returned below when
          // only the argument is present.
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// The cast throws InvalidCastException for any other type. A null argument casts to null and
      /// yields 1 through the typed overload.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((SetMatchSignatureBody)obj);
      }

      /// <summary>
      /// Applies the same ordinal ordering as the typed overload, so both give matching results. An
      /// argument of another type still fails at the cast.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        SetMatchSignatureBody me = (SetMatchSignatureBody)obj;
        if (this != null)
        {
          if ((SetMatchSignatureBody)obj != null)
          {
            int num = string.CompareOrdinal(groupId, me.groupId);
            if (num < 0)
            {
              return num;
            }
            if (num > 0)
            {
              return num;
            }
            int num2 = string.CompareOrdinal(pattern, me.pattern);
            if (num2 < 0)
            {
              return num2;
            }
            if (num2 > 0)
            {
              return num2;
            }
            return string.CompareOrdinal(signature, me.signature);
          }
          return 1;
        }
        if ((SetMatchSignatureBody)obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Folds the three fields into one value, signature first and groupId last. Each step adds
      /// the fixed constant, the field's hash (0 when null) and the running value shifted left 6
      /// plus shifted right 2. Starting from 0, the first step yields just the constant plus
      /// signature's hash. Strings hash with string.GetHashCode, so instances that Equals treats as
      /// equal also hash alike.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hashSetComparer = 0;
          hashSetComparer = -1640531527 + ((signature == null) ? 0 : signature.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + ((pattern == null) ? 0 : pattern.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + ((groupId == null) ? 0 : groupId.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          return hashSetComparer;
        }
        return 0;
      }

      /// <summary>
      /// Passes F#'s generic equality comparer, so the parameterless hash agrees with the
      /// comparer-based overload.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks groupId, pattern and signature in that order with ordinal string.Equals and stops
      /// at the first mismatch. Two nulls in the same field count as equal.
      /// </summary>
      public bool Equals(SetMatchSignatureBody obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              if (string.Equals(pattern, obj.pattern))
              {
                return string.Equals(signature, obj.signature);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// Returns false for null and for any other type, since the as cast yields null in both
      /// cases.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        SetMatchSignatureBody other = obj as SetMatchSignatureBody;
        if (other != null)
        {
          return Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Runs the same field test as the comparer overload. The fields are all strings and need no
      /// comparer, so both overloads answer alike.
      /// </summary>
      public bool Equals(SetMatchSignatureBody obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              if (string.Equals(pattern, obj.pattern))
              {
                return string.Equals(signature, obj.signature);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// Routes any object through the typed Equals after an as cast, so null or a foreign type
      /// gives false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        SetMatchSignatureBody other = obj as SetMatchSignatureBody;
        if (other != null)
        {
          return Equals(other);
        }
        return false;
      }
    }

    /// <summary>
    /// CLIMutable supplies the parameterless constructor and property setters that serializers use.
    /// The two-argument constructor fills both fields directly.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SetDarkToleranceBody : IEquatable<SetDarkToleranceBody>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string groupId;

      /// <summary>
      /// Nullable, so a request can carry no tolerance at all. It is exposed publicly as
      /// ToleranceC.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double? tolerance;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string GroupId
      {
        [DebuggerNonUserCode]
        get
        {
          return groupId;
        }
        [DebuggerNonUserCode]
        set
        {
          groupId = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public double? ToleranceC
      {
        [DebuggerNonUserCode]
        get
        {
          return tolerance;
        }
        [DebuggerNonUserCode]
        set
        {
          tolerance = value;
        }
      }

      /// <summary>
      /// Keeps every field and property of this type from being removed by trimming while this
      /// constructor is kept.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetDarkToleranceBody))]
      public SetDarkToleranceBody(string groupId, double? toleranceC)
      {
        this.groupId = groupId;
        tolerance = toleranceC;
      }

      /// <summary>
      /// Leaves groupId and tolerance null until the setters run.
      /// </summary>
      public SetDarkToleranceBody()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SetDarkToleranceBody, string>, Unit, string, string, SetDarkToleranceBody>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Hashes tolerance through comp first, then groupId with string.GetHashCode, using the same
      /// add-constant-and-shift mix as the other records.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hashSetComparer = 0;
          hashSetComparer = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, tolerance) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + ((groupId == null) ? 0 : groupId.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          return hashSetComparer;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares groupId ordinally first. Only when the ids match is tolerance compared through
      /// comp, so how NaN is treated depends on the comparer the caller passes.
      /// </summary>
      public bool Equals(SetDarkToleranceBody obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, tolerance, obj.tolerance);
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        SetDarkToleranceBody other = obj as SetDarkToleranceBody;
        if (other != null)
        {
          return Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Uses the ER form of F# equality for tolerance, under which NaN equals NaN and two nulls
      /// are equal. A record therefore equals itself even with a NaN tolerance.
      /// </summary>
      public bool Equals(SetDarkToleranceBody obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tolerance, obj.tolerance);
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// Falls back to false for null or non-matching types via the as cast, otherwise defers to
      /// the typed overload.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        SetDarkToleranceBody other = obj as SetDarkToleranceBody;
        if (other != null)
        {
          return Equals(other);
        }
        return false;
      }
    }

    /// <summary>
    /// Reply record that carries the optional tolerance together with a non-nullable DefaultC, so
    /// both values always travel together.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class DarkToleranceDto : IEquatable<DarkToleranceDto>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string groupId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double? tolerance;

      /// <summary>
      /// Not nullable, so a default-constructed record holds 0.0 here until DefaultC is set.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double defaultValue;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string GroupId
      {
        [DebuggerNonUserCode]
        get
        {
          return groupId;
        }
        [DebuggerNonUserCode]
        set
        {
          groupId = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public double? ToleranceC
      {
        [DebuggerNonUserCode]
        get
        {
          return tolerance;
        }
        [DebuggerNonUserCode]
        set
        {
          tolerance = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public double DefaultC
      {
        [DebuggerNonUserCode]
        get
        {
          return defaultValue;
        }
        [DebuggerNonUserCode]
        set
        {
          defaultValue = value;
        }
      }

      /// <summary>
      /// The three-argument constructor sets all fields at once, while the parameterless one below
      /// relies on setters afterwards.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DarkToleranceDto))]
      public DarkToleranceDto(string groupId, double? toleranceC, double defaultC)
      {
        this.groupId = groupId;
        tolerance = toleranceC;
        defaultValue = defaultC;
      }

      public DarkToleranceDto()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<DarkToleranceDto, string>, Unit, string, string, DarkToleranceDto>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Mixes defaultValue, then tolerance (both through comp), then groupId, so all three fields
      /// that Equals inspects feed the hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hashSetComparer = 0;
          hashSetComparer = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, defaultValue) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, tolerance) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + ((groupId == null) ? 0 : groupId.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          return hashSetComparer;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks groupId, then tolerance through comp, then defaultValue with ==. Under this
      /// overload, two records whose defaults are both NaN are not equal, unlike the typed Equals
      /// below.
      /// </summary>
      public bool Equals(DarkToleranceDto obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, tolerance, obj.tolerance))
              {
                return defaultValue == obj.defaultValue;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        DarkToleranceDto other = obj as DarkToleranceDto;
        if (other != null)
        {
          return Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Applies ER-style equality to both numeric fields, so NaN matches NaN for tolerance and
      /// defaultValue alike.
      /// </summary>
      public bool Equals(DarkToleranceDto obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(tolerance, obj.tolerance))
              {
                // Worked case: with NaN on both sides, num == num2 fails. Then num != num is true
                // (only NaN differs from itself), so the result is num2 != num2, which is true.
                // With 1.5 against NaN, both tests fail and false is returned.
                double num = defaultValue;
                double num2 = obj.defaultValue;
                if (num == num2)
                {
                  return true;
                }
                if (num != num)
                {
                  return num2 != num2;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// Returns false unless the argument is a DarkToleranceDto, then uses the NaN-tolerant typed
      /// comparison.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        DarkToleranceDto other = obj as DarkToleranceDto;
        if (other != null)
        {
          return Equals(other);
        }
        return false;
      }
    }

    /// <summary>
    /// Request record pairing a group id with a nullable flag. It follows the same construction,
    /// hashing and equality pattern as SetDarkToleranceBody, but over bool?.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SetWarnOnMissingDarkBody : IEquatable<SetWarnOnMissingDarkBody>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string groupId;

      /// <summary>
      /// Nullable, so the flag may be absent from a request. It is exposed as WarnOnMissingDark.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool? warnOnMissing;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string GroupId
      {
        [DebuggerNonUserCode]
        get
        {
          return groupId;
        }
        [DebuggerNonUserCode]
        set
        {
          groupId = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool? WarnOnMissingDark
      {
        [DebuggerNonUserCode]
        get
        {
          return warnOnMissing;
        }
        [DebuggerNonUserCode]
        set
        {
          warnOnMissing = value;
        }
      }

      /// <summary>
      /// Fills both fields directly, while the parameterless constructor leaves them null for
      /// setters to fill.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetWarnOnMissingDarkBody))]
      public SetWarnOnMissingDarkBody(string groupId, bool? warnOnMissingDark)
      {
        this.groupId = groupId;
        warnOnMissing = warnOnMissingDark;
      }

      public SetWarnOnMissingDarkBody()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<SetWarnOnMissingDarkBody, string>, Unit, string, string, SetWarnOnMissingDarkBody>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Hashes the nullable flag through comp, then groupId, with the same shift-and-add mix used
      /// throughout.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hashSetComparer = 0;
          hashSetComparer = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, warnOnMissing) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + ((groupId == null) ? 0 : groupId.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          return hashSetComparer;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares groupId first, so the flag is only compared through comp when the ids already
      /// match.
      /// </summary>
      public bool Equals(SetWarnOnMissingDarkBody obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, warnOnMissing, obj.warnOnMissing);
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        SetWarnOnMissingDarkBody other = obj as SetWarnOnMissingDarkBody;
        if (other != null)
        {
          return Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Uses the ER form of F# equality for the flag, so two absent flags are equal and a present
      /// flag never equals an absent one.
      /// </summary>
      public bool Equals(SetWarnOnMissingDarkBody obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(warnOnMissing, obj.warnOnMissing);
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// Null or a different type gives false through the as cast, otherwise the typed overload
      /// decides.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        SetWarnOnMissingDarkBody other = obj as SetWarnOnMissingDarkBody;
        if (other != null)
        {
          return Equals(other);
        }
        return false;
      }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class WarnOnMissingDarkDto : IEquatable<WarnOnMissingDarkDto>, IStructuralEquatable
    {
      /// <summary>
      /// Reply record holding a nullable flag plus a non-nullable default, keyed by group id like
      /// the request forms.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string groupId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool? warnOnMissing;

      /// <summary>
      /// Plain bool, so it is false in a default-constructed record until DefaultWarnOnMissingDark
      /// is set.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool defaultWarnOnMissing;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string GroupId
      {
        [DebuggerNonUserCode]
        get
        {
          return groupId;
        }
        [DebuggerNonUserCode]
        set
        {
          groupId = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool? WarnOnMissingDark
      {
        [DebuggerNonUserCode]
        get
        {
          return warnOnMissing;
        }
        [DebuggerNonUserCode]
        set
        {
          warnOnMissing = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public bool DefaultWarnOnMissingDark
      {
        [DebuggerNonUserCode]
        get
        {
          return defaultWarnOnMissing;
        }
        [DebuggerNonUserCode]
        set
        {
          defaultWarnOnMissing = value;
        }
      }

      /// <summary>
      /// Sets all three fields at once, while the parameterless constructor leaves groupId and the
      /// flag null and the default false.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WarnOnMissingDarkDto))]
      public WarnOnMissingDarkDto(string groupId, bool? warnOnMissingDark, bool defaultWarnOnMissingDark)
      {
        this.groupId = groupId;
        warnOnMissing = warnOnMissingDark;
        defaultWarnOnMissing = defaultWarnOnMissingDark;
      }

      public WarnOnMissingDarkDto()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<WarnOnMissingDarkDto, string>, Unit, string, string, WarnOnMissingDarkDto>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Mixes the default, then the nullable flag through comp, then groupId. The default
      /// contributes 1 or 0 directly rather than through comp.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hashSetComparer = 0;
          // Worked first step: with the default true and the running value 0, the result is the
          // constant plus 1. With it false, the result is just the constant.
          hashSetComparer = -1640531527 + (defaultWarnOnMissing ? 1 : 0) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, warnOnMissing) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          hashSetComparer = -1640531527 + ((groupId == null) ? 0 : groupId.GetHashCode()) + ((hashSetComparer << 6) + (hashSetComparer >> 2));
          return hashSetComparer;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks groupId, then the nullable flag through comp, then the default with ==, and returns
      /// false at the first mismatch.
      /// </summary>
      public bool Equals(WarnOnMissingDarkDto obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(groupId, obj.groupId))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, warnOnMissing, obj.warnOnMissing))
              {
                return defaultWarnOnMissing == obj.defaultWarnOnMissing;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return obj == null;
      }

      /// <summary>
      /// Null or a foreign type yields false through the as cast, otherwise the comparer-based
      /// typed overload decides.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        WarnOnMissingDarkDto other = obj as WarnOnMissingDarkDto;
        if (other != null)
        {
          return Equals(other, comp);
        }
        return false;
      }
    }
  }
}
