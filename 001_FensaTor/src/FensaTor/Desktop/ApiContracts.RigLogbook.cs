/*
 * Defines the desktop API's data contracts for rig logbook entries, new logbook entry bodies, slot
 * bindings and frame calibrations, plus the request that puts a calibration. The record classes
 * are marked CLIMutable, so a serializer can build them with the parameterless constructor and the
 * property setters, while the full constructors fill every field at once. The equality members
 * shown compare fields in declaration order and stop at the first mismatch. Hashing, where shown,
 * folds each field's hash into one int with a shift-and-add step. FrameCalibrationDto relies on
 * SlotBindingDto's own equality and hashing for its bias, dark and flat bindings.
 */
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
  public static partial class ApiContracts
  {

    public sealed partial class RigLogbookEntryDto : global::System.IEquatable<global::FensaTor.Desktop.ApiContracts.RigLogbookEntryDto>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::FensaTor.Desktop.ApiContracts.RigLogbookEntryDto>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Structural equality entry point. An argument that is null or not a RigLogbookEntryDto
      /// gives false, and otherwise the typed comparison with the same comparer decides.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        ApiContracts.RigLogbookEntryDto x = this;
        ApiContracts.RigLogbookEntryDto y = obj as ApiContracts.RigLogbookEntryDto;
        if (y != null)
        {
          return x.Equals(y, comp);
        }
        return false;
      }

      /// <summary>
      /// Checks entryKey, title, occurredUtc, category, notes, createdUtc and updatedUtc in that
      /// order and returns false at the first difference. Strings use string.Equals, which is
      /// ordinal and case-sensitive and treats two nulls as equal. DateTime.Equals compares ticks
      /// only, so two times with the same ticks but a different Kind count as equal.
      /// </summary>
      public bool Equals(RigLogbookEntryDto obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(entryKey, obj.entryKey))
            {
              if (string.Equals(title, obj.title))
              {
                if (global::System.DateTime.Equals(occurredUtc, obj.occurredUtc))
                {
                  if (string.Equals(category, obj.category))
                  {
                    if (string.Equals(notes, obj.notes))
                    {
                      if (global::System.DateTime.Equals(createdUtc, obj.createdUtc))
                      {
                        return global::System.DateTime.Equals(updatedUtc, obj.updatedUtc);
                      }

                      return false;
                    }

                    return false;
                  }

                  return false;
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Anything that is not a RigLogbookEntryDto, including null, is unequal. Otherwise the typed
      /// Equals above decides.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        ApiContracts.RigLogbookEntryDto x = obj as ApiContracts.RigLogbookEntryDto;
        if (x != null)
        {
          return Equals(x);
        }
        return false;
      }
    }

    /// <summary>
    /// Record holding an optional effective time, an effect type and a body text. It implements
    /// equality but no comparison interfaces, so it has no built-in sort order.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CLIMutable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class RigLogbookEntryBody : global::System.IEquatable<global::FensaTor.Desktop.ApiContracts.RigLogbookEntryBody>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// Nullable, so a body can carry no time. Equality treats two nulls as equal and treats null
      /// as unequal to any time.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Nullable<global::System.DateTime> effectiveUtc;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string effectType;

      /// <summary>
      /// Free text; nothing here limits its length or content, and null is kept as given.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string body;
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public global::System.Nullable<global::System.DateTime> EffectiveUtc
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return effectiveUtc;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          effectiveUtc = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string EffectType
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return effectType;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          effectType = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string Body
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return body;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          body = value;
        }
      }

      /// <summary>
      /// Stores the three arguments without checks. DynamicDependency keeps the fields and
      /// properties from being trimmed away, since serializers reach them by reflection.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.RigLogbookEntryBody))]
      public RigLogbookEntryBody(global::System.Nullable<global::System.DateTime> effectiveUtc, string effectType, string body)
      {
        this.effectiveUtc = effectiveUtc;
        this.effectType = effectType;
        this.body = body;
      }

      /// <summary>
      /// Leaves every field at its default (null) so a deserializer can fill them through the
      /// setters.
      /// </summary>
      public RigLogbookEntryBody()
      {
      }

      /// <summary>
      /// Uses F# structured formatting "%+A", which prints the record with each field's name and
      /// value.
      /// </summary>
      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiContracts.RigLogbookEntryBody, string>>(new PrintfFormat<FSharpFunc<ApiContracts.RigLogbookEntryBody, string>, Unit, string, string, ApiContracts.RigLogbookEntryBody>("%+A")).Invoke(this);

      /// <summary>
      /// Starts from 0 and folds in body, then effectType, then effectiveUtc, using num = C +
      /// (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)) with C fixed at -1640531527. Arithmetic
      /// is unchecked, so overflow wraps instead of throwing. For example, if body hashes to 10,
      /// the first step gives -1640531527 + 10 + 0 = -1640531517. That value is then shifted and
      /// mixed with effectType's hash.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          int num2 = -1640531527;
          string text = body;
          int num3;
          // A null string contributes 0, so a null body and a body whose hash happens to be 0 mix
          // in the same way.
          if (text == null)
          {
            num3 = 0;
          }
          else
          {
            object obj = text;
            num3 = ((obj != null) ? obj.GetHashCode() : 0);
          }
          num = unchecked(num2 + (num3 + ((num << 6) + (num >> 2))));
          int num4 = -1640531527;
          text = effectType;
          int num5;
          if (text == null)
          {
            num5 = 0;
          }
          else
          {
            object obj2 = text;
            num5 = ((obj2 != null) ? obj2.GetHashCode() : 0);
          }
          num = unchecked(num4 + (num5 + ((num << 6) + (num >> 2))));
          // effectiveUtc goes last and is the only field hashed through comp. The two strings
          // always use their own GetHashCode.
          return unchecked(-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, effectiveUtc) + ((num << 6) + (num >> 2))));
        }

        return 0;
      }

      /// <summary>
      /// Passes F#'s GenericEqualityComparer to the structural hash. Two bodies equal under Equals
      /// have the same strings and time, so they get the same hash.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Comparer-based equality. Only effectiveUtc goes through comp; both strings are compared
      /// ordinally whatever comparer is passed.
      /// </summary>
      public bool Equals(RigLogbookEntryBody obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, effectiveUtc, obj.effectiveUtc))
            {
              if (string.Equals(effectType, obj.effectType))
              {
                return string.Equals(body, obj.body);
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Null or a non-body argument gives false before the typed comparison runs.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        ApiContracts.RigLogbookEntryBody x = this;
        ApiContracts.RigLogbookEntryBody y = obj as ApiContracts.RigLogbookEntryBody;
        if (y != null)
        {
          return x.Equals(y, comp);
        }
        return false;
      }

      /// <summary>
      /// Typed equality used by IEquatable. The nullable time uses F# equivalence-relation
      /// equality: both null is equal, one null is unequal, and two values compare as DateTime.
      /// </summary>
      public bool Equals(RigLogbookEntryBody obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(effectiveUtc, obj.effectiveUtc))
            {
              if (string.Equals(effectType, obj.effectType))
              {
                return string.Equals(body, obj.body);
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Any object that is not a RigLogbookEntryBody, including null, is unequal.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        ApiContracts.RigLogbookEntryBody x = obj as ApiContracts.RigLogbookEntryBody;
        if (x != null)
        {
          return Equals(x);
        }
        return false;
      }
    }

    /// <summary>
    /// Pairs a state string with an artifact id. Unlike the body record it is also comparable,
    /// ordering by state first and then by artifactId.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CLIMutable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SlotBindingDto : global::System.IEquatable<global::FensaTor.Desktop.ApiContracts.SlotBindingDto>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::FensaTor.Desktop.ApiContracts.SlotBindingDto>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Plain string; no set of allowed values is enforced here.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string state;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string artifactId;
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string State
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return state;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          state = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string ArtifactId
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return artifactId;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          artifactId = value;
        }
      }

      /// <summary>
      /// Stores both strings as given, null included. DynamicDependency keeps members for
      /// reflection-based serializers after trimming.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.SlotBindingDto))]
      public SlotBindingDto(string state, string artifactId)
      {
        this.state = state;
        this.artifactId = artifactId;
      }

      /// <summary>
      /// Leaves state and artifactId null until setters fill them.
      /// </summary>
      public SlotBindingDto()
      {
      }

      /// <summary>
      /// Structured "%+A" formatting lists both fields with their names.
      /// </summary>
      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiContracts.SlotBindingDto, string>>(new PrintfFormat<FSharpFunc<ApiContracts.SlotBindingDto, string>, Unit, string, string, ApiContracts.SlotBindingDto>("%+A")).Invoke(this);

      /// <summary>
      /// Orders by string.CompareOrdinal on state and returns any nonzero result unchanged, so the
      /// sign matters but not the size. Only on a tie is artifactId compared. For example,
      /// ("A","z") against ("B","a") is negative because state decides; ("A","x") against ("A","y")
      /// is negative because artifactId decides. A null argument gives 1, so null sorts first.
      /// </summary>
      public int CompareTo(SlotBindingDto obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // CompareOrdinal sorts a null string before any non-null string and compares others by
            // UTF-16 code unit, so case and culture play no part.
            int num = string.CompareOrdinal(state, obj.state);
            if (num < 0)
            {
              return num;
            }

            if (num > 0)
            {
              return num;
            }

            return string.CompareOrdinal(artifactId, obj.artifactId);
          }

          return 1;
        }

        if (obj is null)
        {
          return 0;
        }

        return -1;
      }

      /// <summary>
      /// Casts first, so an argument of another type throws InvalidCastException. A null argument
      /// passes the cast and gives 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((ApiContracts.SlotBindingDto)obj);
      }

      /// <summary>
      /// Same ordering as the typed CompareTo. comp is never consulted, so the order stays ordinal
      /// whatever comparer is supplied.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        ApiContracts.SlotBindingDto slotBindingDto = (ApiContracts.SlotBindingDto)obj;
        if (this != null)
        {
          if (slotBindingDto != null)
          {
            int num = string.CompareOrdinal(state, slotBindingDto.state);
            if (num < 0)
            {
              return num;
            }

            if (num > 0)
            {
              return num;
            }

            return string.CompareOrdinal(artifactId, slotBindingDto.artifactId);
          }

          return 1;
        }

        if (slotBindingDto is null)
        {
          return 0;
        }

        return -1;
      }

      /// <summary>
      /// Uses the same fold as the other records but takes artifactId first and state second, the
      /// reverse of field order. Null strings add 0. Equal bindings have identical strings, so they
      /// hash alike.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          int num2 = -1640531527;
          string text = artifactId;
          int num3;
          if (text == null)
          {
            num3 = 0;
          }
          else
          {
            object obj = text;
            num3 = ((obj != null) ? obj.GetHashCode() : 0);
          }
          num = unchecked(num2 + (num3 + ((num << 6) + (num >> 2))));
          int num4 = -1640531527;
          text = state;
          int num5;
          if (text == null)
          {
            num5 = 0;
          }
          else
          {
            object obj2 = text;
            num5 = ((obj2 != null) ? obj2.GetHashCode() : 0);
          }
          return unchecked(num4 + (num5 + ((num << 6) + (num >> 2))));
        }

        return 0;
      }

      /// <summary>
      /// Hands F#'s GenericEqualityComparer to the comparer overload, which ignores it because only
      /// string hashes are used.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// comp is not used; state and then artifactId are compared with ordinal string.Equals, and
      /// two nulls count as equal.
      /// </summary>
      public bool Equals(SlotBindingDto obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(state, obj.state))
            {
              return string.Equals(artifactId, obj.artifactId);
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Null or a non-SlotBindingDto argument gives false.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        ApiContracts.SlotBindingDto x = this;
        ApiContracts.SlotBindingDto y = obj as ApiContracts.SlotBindingDto;
        if (y != null)
        {
          return x.Equals(y, comp);
        }
        return false;
      }

      /// <summary>
      /// Typed equality with the same ordinal rules as the comparer overload. FrameCalibrationDto
      /// calls this for each of its bindings.
      /// </summary>
      public bool Equals(SlotBindingDto obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(state, obj.state))
            {
              return string.Equals(artifactId, obj.artifactId);
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Any object that is not a SlotBindingDto, including null, is unequal.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        ApiContracts.SlotBindingDto x = obj as ApiContracts.SlotBindingDto;
        if (x != null)
        {
          return Equals(x);
        }
        return false;
      }
    }

    /// <summary>
    /// Stored calibration for one artifact: three slot bindings, a pedestal value and an optional
    /// update time. Equality and hashing call members on bias, dark and flat directly, so those
    /// three need to be non-null whenever an instance is compared or hashed.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CLIMutable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class FrameCalibrationDto : global::System.IEquatable<global::FensaTor.Desktop.ApiContracts.FrameCalibrationDto>, global::System.Collections.IStructuralEquatable
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string artifactId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal ApiContracts.SlotBindingDto bias;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal ApiContracts.SlotBindingDto dark;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal ApiContracts.SlotBindingDto flat;

      /// <summary>
      /// Plain double. The comparer-based Equals compares it with ==, so NaN never equals NaN
      /// there, while the typed Equals counts two NaNs as equal.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal double pedestal;

      /// <summary>
      /// Nullable; a missing update time equals only another missing one.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Nullable<global::System.DateTime> updatedUtc;
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string ArtifactId
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return artifactId;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          artifactId = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public global::FensaTor.Desktop.ApiContracts.SlotBindingDto Bias
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return bias;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          bias = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public global::FensaTor.Desktop.ApiContracts.SlotBindingDto Dark
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return dark;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          dark = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public global::FensaTor.Desktop.ApiContracts.SlotBindingDto Flat
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return flat;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          flat = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public double Pedestal
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return pedestal;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          pedestal = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public global::System.Nullable<global::System.DateTime> UpdatedUtc
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return updatedUtc;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          updatedUtc = value;
        }
      }

      /// <summary>
      /// Assigns all six fields as given with no validation. The bindings are stored by reference,
      /// so later changes through a shared SlotBindingDto show up here too.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.FrameCalibrationDto))]
      public FrameCalibrationDto(string artifactId, ApiContracts.SlotBindingDto bias, ApiContracts.SlotBindingDto dark, ApiContracts.SlotBindingDto flat, double pedestal, global::System.Nullable<global::System.DateTime> updatedUtc)
      {
        this.artifactId = artifactId;
        this.bias = bias;
        this.dark = dark;
        this.flat = flat;
        this.pedestal = pedestal;
        this.updatedUtc = updatedUtc;
      }

      /// <summary>
      /// Leaves the string and bindings null, pedestal 0 and updatedUtc null until setters run.
      /// </summary>
      public FrameCalibrationDto()
      {
      }

      /// <summary>
      /// Prints every field with its name via "%+A", nested bindings included.
      /// </summary>
      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiContracts.FrameCalibrationDto, string>>(new PrintfFormat<FSharpFunc<ApiContracts.FrameCalibrationDto, string>, Unit, string, string, ApiContracts.FrameCalibrationDto>("%+A")).Invoke(this);

      /// <summary>
      /// Folds fields in reverse declaration order: updatedUtc, pedestal, flat, dark, bias and,
      /// last, artifactId. Each step uses num = C + (h + (num &lt;&lt; 6) + (num &gt;&gt; 2)) with
      /// unchecked wrapping. The binding hashes come from SlotBindingDto.GetHashCode(comp).
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          // Starting from 0, the first step reduces to -1640531527 + hash(updatedUtc), since both
          // shifts of 0 are 0.
          num = unchecked(-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, updatedUtc) + ((num << 6) + (num >> 2))));
          num = unchecked(-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, pedestal) + ((num << 6) + (num >> 2))));
          num = unchecked(-1640531527 + (flat.GetHashCode(comp) + ((num << 6) + (num >> 2))));
          num = unchecked(-1640531527 + (dark.GetHashCode(comp) + ((num << 6) + (num >> 2))));
          num = unchecked(-1640531527 + (bias.GetHashCode(comp) + ((num << 6) + (num >> 2))));
          int num2 = -1640531527;
          string text = artifactId;
          int num3;
          if (text == null)
          {
            num3 = 0;
          }
          else
          {
            object obj = text;
            num3 = ((obj != null) ? obj.GetHashCode() : 0);
          }
          // artifactId is mixed in last; null contributes 0, like in the other records.
          return unchecked(num2 + (num3 + ((num << 6) + (num >> 2))));
        }

        return 0;
      }

      /// <summary>
      /// Passes F#'s GenericEqualityComparer into the structural hash above.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares artifactId ordinally, then bias, dark and flat through
      /// SlotBindingDto.Equals(other, comp), then pedestal, then updatedUtc through comp. The first
      /// mismatch returns false.
      /// </summary>
      public bool Equals(FrameCalibrationDto obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(artifactId, obj.artifactId))
            {
              ApiContracts.SlotBindingDto slotBindingDto = bias;
              ApiContracts.SlotBindingDto other = obj.bias;
              if (slotBindingDto.Equals(other, comp))
              {
                slotBindingDto = dark;
                other = obj.dark;
                if (slotBindingDto.Equals(other, comp))
                {
                  slotBindingDto = flat;
                  other = obj.flat;
                  if (slotBindingDto.Equals(other, comp))
                  {
                    // Uses plain ==, so 0.0 equals -0.0 but NaN is unequal even to NaN.
                    if (pedestal == obj.pedestal)
                    {
                      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, updatedUtc, obj.updatedUtc);
                    }

                    return false;
                  }

                  return false;
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Forwards to the comparer overload; null or a non-FrameCalibrationDto gives false.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        ApiContracts.FrameCalibrationDto x = obj as ApiContracts.FrameCalibrationDto;
        if (x != null)
        {
          return Equals(x, comp);
        }
        return false;
      }

      /// <summary>
      /// Typed equality. Each binding uses SlotBindingDto's typed Equals, and the pedestal check
      /// treats NaN as equal to NaN.
      /// </summary>
      public bool Equals(FrameCalibrationDto obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(artifactId, obj.artifactId))
            {
              if (bias.Equals(obj.bias))
              {
                if (dark.Equals(obj.dark))
                {
                  if (flat.Equals(obj.flat))
                  {
                    double num = pedestal;
                    double num2 = obj.pedestal;
                    bool flag;
                    // Worked cases: 2.5 against 2.5 passes the first test. NaN against NaN fails
                    // ==, but num != num is true only for NaN, so flag = (num2 != num2) = true.
                    // NaN against 1.0 gives false.
                    if (num == num2)
                    {
                      flag = true;
                    }
                    else if (num != num)
                    {
                      flag = num2 != num2;
                    }
                    else
                    {
                      flag = false;
                    }
                    if (flag)
                    {
                      // Equivalence-relation equality on the nullable time: both null is equal,
                      // one null is unequal, and two values compare as DateTime.
                      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(updatedUtc, obj.updatedUtc);
                    }

                    return false;
                  }

                  return false;
                }

                return false;
              }

              return false;
            }

            return false;
          }

          return false;
        }

        return obj is null;
      }

      /// <summary>
      /// Any object that is not a FrameCalibrationDto, including null, is unequal.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        ApiContracts.FrameCalibrationDto x = obj as ApiContracts.FrameCalibrationDto;
        if (x != null)
        {
          return Equals(x);
        }
        return false;
      }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CLIMutable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class PutFrameCalibrationRequest : global::System.IEquatable<global::FensaTor.Desktop.ApiContracts.PutFrameCalibrationRequest>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// Request body for putting a calibration. It carries the three bindings and a pedestal, but
      /// no artifactId or updatedUtc field like FrameCalibrationDto has.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal ApiContracts.SlotBindingDto bias;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal ApiContracts.SlotBindingDto dark;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal ApiContracts.SlotBindingDto flat;

      /// <summary>
      /// Nullable&lt;double&gt;, unlike the stored record's plain double, so a request can leave
      /// the pedestal out entirely.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::System.Nullable<double> pedestal;
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public global::FensaTor.Desktop.ApiContracts.SlotBindingDto Bias
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return bias;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          bias = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public global::FensaTor.Desktop.ApiContracts.SlotBindingDto Dark
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return dark;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          dark = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public global::FensaTor.Desktop.ApiContracts.SlotBindingDto Flat
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return flat;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          flat = value;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public global::System.Nullable<double> Pedestal
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return pedestal;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          pedestal = value;
        }
      }

      /// <summary>
      /// Stores the bindings and pedestal as given. Any of them may be null, and nothing here
      /// checks them.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.PutFrameCalibrationRequest))]
      public PutFrameCalibrationRequest(ApiContracts.SlotBindingDto bias, ApiContracts.SlotBindingDto dark, ApiContracts.SlotBindingDto flat, global::System.Nullable<double> pedestal)
      {
        this.bias = bias;
        this.dark = dark;
        this.flat = flat;
        this.pedestal = pedestal;
      }

      /// <summary>
      /// Leaves every field null so a deserializer can set only the properties present in the
      /// payload.
      /// </summary>
      public PutFrameCalibrationRequest()
      {
      }
    }

  }
}
