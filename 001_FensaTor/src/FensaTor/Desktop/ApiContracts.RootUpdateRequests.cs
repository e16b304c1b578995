/*
 * Defines the request and response shapes for a desktop API: a cloud preview result, a root update
 * with a recursion flag and exclusion patterns, a hint, a group hint and a rule set. Each type has
 * a parameterless constructor and settable properties, so a serializer can create it empty and
 * fill it in. The full constructor sets every field at once. Where shown, equality, hashing and
 * ordering walk the fields in a fixed order, compare strings ordinally, and hand arrays to the F#
 * generic comparison and hashing helpers. ToString renders the whole record with F# "%+A"
 * formatting.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
  public static partial class ApiContracts
  {
    public sealed partial class CloudPreviewResponse : IEquatable<CloudPreviewResponse>, System.Collections.IStructuralEquatable, IComparable<CloudPreviewResponse>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Error text of the preview response. It reads and writes the ErrorText backing field
      /// directly with no validation, so null is stored as given.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string Error
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ErrorText;
        }
        [DebuggerNonUserCode]
        set
        {
          this.ErrorText = value;
        }
      }

      /// <summary>
      /// Path of the preview, stored in PathText. Ordinal comparison and equality treat it as
      /// case-sensitive.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string Path
      {
        [DebuggerNonUserCode]
        get
        {
          return this.PathText;
        }
        [DebuggerNonUserCode]
        set
        {
          this.PathText = value;
        }
      }

      /// <summary>
      /// The items array is stored and returned by reference, so a caller that changes its elements
      /// also changes this response's equality and hash.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public ApiContracts.CloudPreviewItem[] Items
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ItemArray;
        }
        [DebuggerNonUserCode]
        set
        {
          this.ItemArray = value;
        }
      }

      /// <summary>
      /// Sets all four fields from the arguments without copying or checking them.
      /// DynamicDependency keeps this type's fields and properties from being trimmed away while
      /// the constructor is kept, so reflection-based serializers still find them.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CloudPreviewResponse))]
      public CloudPreviewResponse(bool ok, string error, string path, ApiContracts.CloudPreviewItem[] items)
      {
        this.Ok2 = ok;
        this.ErrorText = error;
        this.PathText = path;
        this.ItemArray = items;
      }

      /// <summary>
      /// Leaves every field at its default (false or null) so a serializer can fill in the
      /// properties afterwards.
      /// </summary>
      public CloudPreviewResponse()
      {
      }

      /// <summary>
      /// Formats the record with F# "%+A", which prints each field by name, including the nested
      /// items.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CloudPreviewResponse, string>>(new PrintfFormat<FSharpFunc<CloudPreviewResponse, string>, Unit, string, string, CloudPreviewResponse>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by Ok, then Error, then Path, then Items, and stops at the first field that
      /// differs. A null argument sorts below any instance, so x.CompareTo(null) returns 1.
      /// </summary>
      public int CompareTo(CloudPreviewResponse obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            bool flag = this.Ok2;
            bool flag2 = obj.Ok2;
            // Turns the flags into 0 or 1 and subtracts them. Ok true against false gives 1 - 0 =
            // 1, so a successful response sorts after a failed one. Equal flags give 0, and the
            // next field decides.
            int num = (flag ? 1 : 0) - (flag2 ? 1 : 0);
            if (num != 0)
            {
              return num;
            }
            // Ordinal comparison is case-sensitive and culture-independent. A null string sorts
            // before any non-null string, and two nulls compare as equal.
            int num2 = string.CompareOrdinal(this.ErrorText, obj.ErrorText);
            if (num2 != 0)
            {
              return num2;
            }
            int num3 = string.CompareOrdinal(this.PathText, obj.PathText);
            if (num3 != 0)
            {
              return num3;
            }
            // Arrays go through the F# generic comparer, which compares them by their contents
            // rather than by reference.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.CloudPreviewItem[]>(LanguagePrimitives.GenericComparer, this.ItemArray, obj.ItemArray);
          }
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Casts and delegates to the typed overload. An argument of another type makes the cast
      /// throw InvalidCastException, while null passes through and yields 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((CloudPreviewResponse)obj);
      }

      /// <summary>
      /// Uses the same field order as the typed CompareTo, but passes the caller's comparer through
      /// for the Items array. The flag and the strings ignore that comparer and use ordinal rules.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        CloudPreviewResponse cloudPreviewResponse = (CloudPreviewResponse)obj;
        if (this != null)
        {
          CloudPreviewResponse cloudPreviewResponse2 = (CloudPreviewResponse)obj;
          if (cloudPreviewResponse2 != null)
          {
            bool flag = this.Ok2;
            bool flag2 = cloudPreviewResponse.Ok2;
            int num = (flag ? 1 : 0) - (flag2 ? 1 : 0);
            if (num != 0)
            {
              return num;
            }
            int num2 = string.CompareOrdinal(this.ErrorText, cloudPreviewResponse.ErrorText);
            if (num2 != 0)
            {
              return num2;
            }
            int num3 = string.CompareOrdinal(this.PathText, cloudPreviewResponse.PathText);
            if (num3 != 0)
            {
              return num3;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.CloudPreviewItem[]>(comp, this.ItemArray, cloudPreviewResponse.ItemArray);
          }
          return 1;
        }
        if ((CloudPreviewResponse)obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Mixes the fields in reverse declaration order, Items first and Ok last. Each step computes
      /// num = constant + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), spreading the running
      /// value with shifts. Only the Items hash uses the given comparer.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          // Because num starts at 0, the shifts contribute nothing here, so the first value is
          // just the constant plus the Items hash.
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ApiContracts.CloudPreviewItem[]>(comp, this.ItemArray) + ((num << 6) + (num >> 2)));
          int num2 = -1640531527;
          string text = this.PathText;
          int num3;
          // A null string contributes 0, so a null Path or Error still hashes without throwing.
          if (text == null)
          {
            num3 = 0;
          }
          else
          {
            num3 = text.GetHashCode();
          }
          num = num2 + (num3 + ((num << 6) + (num >> 2)));
          int num4 = -1640531527;
          text = this.ErrorText;
          int num5;
          if (text == null)
          {
            num5 = 0;
          }
          else
          {
            num5 = text.GetHashCode();
          }
          num = num4 + (num5 + ((num << 6) + (num >> 2)));
          // Ok adds 1 or 0 inside the final step, so two responses that differ only in Ok get
          // hashes exactly 1 apart.
          num = -1640531527 + ((this.Ok2 ? 1 : 0) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      /// <summary>
      /// Hashes with the F# generic equality comparer, so the item array is hashed by its content
      /// rather than by reference.
      /// </summary>
      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks Ok, Error, Path and Items in that order and returns false at the first mismatch.
      /// Strings use ordinal string.Equals, and only the Items array uses the supplied comparer. A
      /// null argument gives false.
      /// </summary>
      public bool Equals(CloudPreviewResponse obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (this.Ok2 == obj.Ok2)
            {
              if (string.Equals(this.ErrorText, obj.ErrorText))
              {
                if (string.Equals(this.PathText, obj.PathText))
                {
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ApiContracts.CloudPreviewItem[]>(comp, this.ItemArray, obj.ItemArray);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      /// <summary>
      /// Null arguments and arguments of another type become null through "as" and give false
      /// instead of throwing.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        CloudPreviewResponse cloudPreviewResponse = obj as CloudPreviewResponse;
        if (cloudPreviewResponse != null)
        {
          return this.Equals(cloudPreviewResponse, comp);
        }
        return false;
      }

      /// <summary>
      /// Runs the same checks as the comparer overload, but compares the arrays with the
      /// equivalence-relation mode of F# generic equality, which matches the items by content.
      /// </summary>
      public bool Equals(CloudPreviewResponse obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (this.Ok2 == obj.Ok2)
            {
              if (string.Equals(this.ErrorText, obj.ErrorText))
              {
                if (string.Equals(this.PathText, obj.PathText))
                {
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ApiContracts.CloudPreviewItem[]>(this.ItemArray, obj.ItemArray);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      /// <summary>
      /// Entry point for collections and object.Equals. It delegates to the typed overload after a
      /// type test.
      /// </summary>
      public override bool Equals(object obj)
      {
        CloudPreviewResponse cloudPreviewResponse = obj as CloudPreviewResponse;
        if (cloudPreviewResponse != null)
        {
          return this.Equals(cloudPreviewResponse);
        }
        return false;
      }
    }

    /// <summary>
    /// Request carrying a recursion flag and a list of exclusion patterns. CLIMutable gives it a
    /// parameterless constructor and settable properties for serializers.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class UpdateRootRequest : IEquatable<UpdateRootRequest>, System.Collections.IStructuralEquatable, IComparable<UpdateRootRequest>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing field for Recursive. It is internal, so code in the same assembly can set it
      /// directly without going through the property.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsRecursive;

      /// <summary>
      /// Backing field for ExcludePatterns. Null is allowed and stored as given.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] PatternList;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public bool Recursive
      {
        [DebuggerNonUserCode]
        get
        {
          return this.IsRecursive;
        }
        [DebuggerNonUserCode]
        set
        {
          this.IsRecursive = value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string[] ExcludePatterns
      {
        [DebuggerNonUserCode]
        get
        {
          return this.PatternList;
        }
        [DebuggerNonUserCode]
        set
        {
          this.PatternList = value;
        }
      }

      /// <summary>
      /// Stores both arguments directly. The pattern array is kept by reference, not copied.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(UpdateRootRequest))]
      public UpdateRootRequest(bool recursive, string[] excludePatterns)
      {
        this.IsRecursive = recursive;
        this.PatternList = excludePatterns;
      }

      public UpdateRootRequest()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<UpdateRootRequest, string>>(new PrintfFormat<FSharpFunc<UpdateRootRequest, string>, Unit, string, string, UpdateRootRequest>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders by Recursive first, with false before true through 0-or-1 subtraction, then by the
      /// pattern arrays through the F# generic comparer. A null argument sorts below this instance.
      /// </summary>
      public int CompareTo(UpdateRootRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            bool flag = this.IsRecursive;
            bool flag2 = obj.IsRecursive;
            int num = (flag ? 1 : 0) - (flag2 ? 1 : 0);
            if (num != 0)
            {
              return num;
            }
            // Example: for two non-recursive requests, num is 0 - 0 = 0, so the pattern arrays
            // decide the order.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this.PatternList, obj.PatternList);
          }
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
        return this.CompareTo((UpdateRootRequest)obj);
      }

      /// <summary>
      /// Uses the same ordering, but applies the supplied comparer to the pattern array. The cast
      /// throws for an argument of another type.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        UpdateRootRequest updateRootRequest = (UpdateRootRequest)obj;
        if (this != null)
        {
          UpdateRootRequest updateRootRequest2 = (UpdateRootRequest)obj;
          if (updateRootRequest2 != null)
          {
            bool flag = this.IsRecursive;
            bool flag2 = updateRootRequest.IsRecursive;
            int num = (flag ? 1 : 0) - (flag2 ? 1 : 0);
            if (num != 0)
            {
              return num;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.PatternList, updateRootRequest.PatternList);
          }
          return 1;
        }
        if ((UpdateRootRequest)obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Mixes PatternList first and IsRecursive second. Trace: starting from num = 0, step one
      /// gives constant + patternHash. Step two gives constant + (0 or 1) + (step1 &lt;&lt; 6) +
      /// (step1 &gt;&gt; 2), so the flag changes the result by exactly 1.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this.PatternList) + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((this.IsRecursive ? 1 : 0) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Returns true only when the flags match and the pattern arrays are equal under the supplied
      /// comparer. A null argument gives false.
      /// </summary>
      public bool Equals(UpdateRootRequest obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (this.IsRecursive == obj.IsRecursive)
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.PatternList, obj.PatternList);
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        UpdateRootRequest updateRootRequest = obj as UpdateRootRequest;
        if (updateRootRequest != null)
        {
          return this.Equals(updateRootRequest, comp);
        }
        return false;
      }

      /// <summary>
      /// Works like the comparer overload, but uses F# generic equality for the arrays. Two
      /// distinct arrays holding the same patterns in the same order are therefore equal.
      /// </summary>
      public bool Equals(UpdateRootRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (this.IsRecursive == obj.IsRecursive)
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.PatternList, obj.PatternList);
            }
            return false;
          }
          return false;
        }
        return (object)obj == null;
      }

      public override bool Equals(object obj)
      {
        UpdateRootRequest updateRootRequest = obj as UpdateRootRequest;
        if (updateRootRequest != null)
        {
          return this.Equals(updateRootRequest);
        }
        return false;
      }
    }

    /// <summary>
    /// Request carrying a single hint string. Ordering, equality and hashing all depend on that one
    /// string.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SetHintRequest : IEquatable<SetHintRequest>, System.Collections.IStructuralEquatable, IComparable<SetHintRequest>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing field for Hint. It may be null.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string HintText;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string Hint
      {
        [DebuggerNonUserCode]
        get
        {
          return this.HintText;
        }
        [DebuggerNonUserCode]
        set
        {
          this.HintText = value;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetHintRequest))]
      public SetHintRequest(string hint)
      {
        this.HintText = hint;
      }

      public SetHintRequest()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SetHintRequest, string>>(new PrintfFormat<FSharpFunc<SetHintRequest, string>, Unit, string, string, SetHintRequest>("%+A")).Invoke(this);
      }

      public int CompareTo(SetHintRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Ordinal comparison puts a null hint before any text. It also puts "B" before "a",
            // because uppercase letters have lower code points.
            return string.CompareOrdinal(this.HintText, obj.HintText);
          }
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
        return this.CompareTo((SetHintRequest)obj);
      }

      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        SetHintRequest setHintRequest = (SetHintRequest)obj;
        if (this != null)
        {
          SetHintRequest setHintRequest2 = (SetHintRequest)obj;
          if (setHintRequest2 != null)
          {
            return string.CompareOrdinal(this.HintText, setHintRequest.HintText);
          }
          return 1;
        }
        if ((SetHintRequest)obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// With a single field, the mix reduces to constant + stringHash, since num is 0 before the
      /// only step. A null hint therefore hashes to the constant itself. The comparer is not used.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          int num2 = -1640531527;
          string text = this.HintText;
          int num3;
          if (text == null)
          {
            num3 = 0;
          }
          else
          {
            num3 = text.GetHashCode();
          }
          num = num2 + (num3 + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(SetHintRequest obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return string.Equals(this.HintText, obj.HintText);
          }
          return false;
        }
        return (object)obj == null;
      }

      /// <summary>
      /// Assigns this to a local and delegates to the typed comparer overload, which ignores the
      /// comparer and compares the hint with ordinal string.Equals.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        SetHintRequest setHintRequest = this;
        SetHintRequest setHintRequest2 = obj as SetHintRequest;
        if (setHintRequest2 != null)
        {
          return setHintRequest.Equals(setHintRequest2, comp);
        }
        return false;
      }

      public bool Equals(SetHintRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return string.Equals(this.HintText, obj.HintText);
          }
          return false;
        }
        return (object)obj == null;
      }

      public override bool Equals(object obj)
      {
        SetHintRequest setHintRequest = obj as SetHintRequest;
        if (setHintRequest != null)
        {
          return this.Equals(setHintRequest);
        }
        return false;
      }
    }

    /// <summary>
    /// Request naming one equipment group by identifier. It behaves like SetHintRequest, but over
    /// EquipmentGroupId.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SetGroupHintRequest : IEquatable<SetGroupHintRequest>, System.Collections.IStructuralEquatable, IComparable<SetGroupHintRequest>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing field for EquipmentGroupId. It is compared and hashed as an ordinal,
      /// case-sensitive string.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string GroupId2;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string EquipmentGroupId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.GroupId2;
        }
        [DebuggerNonUserCode]
        set
        {
          this.GroupId2 = value;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetGroupHintRequest))]
      public SetGroupHintRequest(string equipmentGroupId)
      {
        this.GroupId2 = equipmentGroupId;
      }

      public SetGroupHintRequest()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SetGroupHintRequest, string>>(new PrintfFormat<FSharpFunc<SetGroupHintRequest, string>, Unit, string, string, SetGroupHintRequest>("%+A")).Invoke(this);
      }

      public int CompareTo(SetGroupHintRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Example: ids "G1" and "g1" are not equal. Ordinal comparison returns a negative
            // value because 'G' precedes 'g'.
            return string.CompareOrdinal(this.GroupId2, obj.GroupId2);
          }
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
        return this.CompareTo((SetGroupHintRequest)obj);
      }

      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        SetGroupHintRequest setGroupHintRequest = (SetGroupHintRequest)obj;
        if (this != null)
        {
          SetGroupHintRequest setGroupHintRequest2 = (SetGroupHintRequest)obj;
          if (setGroupHintRequest2 != null)
          {
            return string.CompareOrdinal(this.GroupId2, setGroupHintRequest.GroupId2);
          }
          return 1;
        }
        if ((SetGroupHintRequest)obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// As in SetHintRequest, the result is the constant plus the id's string hash, or the
      /// constant alone when the id is null.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          int num2 = -1640531527;
          string text = this.GroupId2;
          int num3;
          if (text == null)
          {
            num3 = 0;
          }
          else
          {
            num3 = text.GetHashCode();
          }
          num = num2 + (num3 + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(SetGroupHintRequest obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Case-sensitive, so "A" and "a" count as different groups here.
            return string.Equals(this.GroupId2, obj.GroupId2);
          }
          return false;
        }
        return (object)obj == null;
      }

      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        SetGroupHintRequest setGroupHintRequest = this;
        SetGroupHintRequest setGroupHintRequest2 = obj as SetGroupHintRequest;
        if (setGroupHintRequest2 != null)
        {
          return setGroupHintRequest.Equals(setGroupHintRequest2, comp);
        }
        return false;
      }

      public bool Equals(SetGroupHintRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return string.Equals(this.GroupId2, obj.GroupId2);
          }
          return false;
        }
        return (object)obj == null;
      }

      public override bool Equals(object obj)
      {
        SetGroupHintRequest setGroupHintRequest = obj as SetGroupHintRequest;
        if (setGroupHintRequest != null)
        {
          return this.Equals(setGroupHintRequest);
        }
        return false;
      }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class SetRulesRequest : IEquatable<SetRulesRequest>, System.Collections.IStructuralEquatable, IComparable<SetRulesRequest>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing field for Rules. The array of rule objects is held by reference and may be null.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ApiContracts.IntakeRuleDto[] RuleArray;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public ApiContracts.IntakeRuleDto[] Rules
      {
        [DebuggerNonUserCode]
        get
        {
          return this.RuleArray;
        }
        [DebuggerNonUserCode]
        set
        {
          this.RuleArray = value;
        }
      }

      /// <summary>
      /// Stores the rule array as given, without copying, so later changes to the array show
      /// through this request.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetRulesRequest))]
      public SetRulesRequest(ApiContracts.IntakeRuleDto[] rules)
      {
        this.RuleArray = rules;
      }

      public SetRulesRequest()
      {
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SetRulesRequest, string>>(new PrintfFormat<FSharpFunc<SetRulesRequest, string>, Unit, string, string, SetRulesRequest>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Ordering rests entirely on the rule arrays, compared with the F# generic comparer. A null
      /// argument sorts below this instance.
      /// </summary>
      public int CompareTo(SetRulesRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.IntakeRuleDto[]>(LanguagePrimitives.GenericComparer, this.RuleArray, obj.RuleArray);
          }
          return 1;
        }
        if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Casts to SetRulesRequest and delegates. Null yields 1, and an object of another type
      /// throws on the cast.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((SetRulesRequest)obj);
      }
    }
  }
}
