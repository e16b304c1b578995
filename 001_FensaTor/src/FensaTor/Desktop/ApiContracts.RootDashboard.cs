/*
 * Gives three record-style contract types structural ordering, equality and hashing: the dashboard
 * response, a scope request holding category and subtype string arrays, and a warm request holding
 * foreground and speculative path arrays. Each CompareTo walks the fields in a fixed order and
 * returns the first non-zero result, so that field order is the sort order. Equals checks the same
 * fields in the same order and stops at the first mismatch. GetHashCode folds every field into one
 * int, so values that Equals calls equal also hash alike. The overloads that take a comparer pass
 * it into nested array and record comparisons; the other overloads use the F# generic comparer or
 * equality comparer.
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
    public sealed partial class RootDashboardResponse : IEquatable<RootDashboardResponse>, System.Collections.IStructuralEquatable, IComparable<RootDashboardResponse>, IComparable, System.Collections.IStructuralComparable
    {
      #region Equality and comparison operations

      /// <summary>
      /// Orders two responses field by field: Label, ScanCount, ClassCounts, Groups, GroupCount,
      /// RunCount, Exceptions, LiveRun, StructuralMap, then Digest. Each step returns as soon as
      /// its result is non-zero, so later fields only break ties. A null argument sorts before any
      /// instance, so a non-null receiver compared with null returns 1.
      /// </summary>
      public int CompareTo(RootDashboardResponse obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = 0;
            // This comparer is fetched here and again before each scalar step, but it is only
            // passed to the LiveRun and Digest calls; the array steps read
            // LanguagePrimitives.GenericComparer directly.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // Label is compared ordinally by UTF-16 code unit and ignores culture, so "Zeta" sorts
            // before "alpha" because 'Z' is 90 and 'a' is 97. A null Label sorts before any
            // non-null Label.
            num = string.CompareOrdinal(this.Label, obj.Label);
            if (num < 0)
            {
              return num;
            }
            else if (num > 0)
            {
              return num;
            }
            else
            {
              genericComparer = LanguagePrimitives.GenericComparer;
              int num2 = 0;
              int num3 = this.ScanCount;
              int num4 = obj.ScanCount;
              // The two boolean tests give exactly -1, 0 or 1 without subtracting the counts, so
              // extreme values cannot overflow. For ScanCount 3 against 7 this is 0 - 1 = -1, and
              // 7 against 3 gives 1 - 0 = 1.
              num2 = (num3 > num4 ? 1 : 0) - (num3 < num4 ? 1 : 0);
              if (num2 < 0)
              {
                return num2;
              }
              else if (num2 > 0)
              {
                return num2;
              }
              else
              {
                // Arrays go through F# generic comparison, which compares contents element by
                // element and not references, so two separately built arrays holding equal items
                // compare as 0.
                num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.RootDashboardClassCountDto[]>(LanguagePrimitives.GenericComparer, this.ClassCounts, obj.ClassCounts);
                if (num3 < 0)
                {
                  return num3;
                }
                else if (num3 > 0)
                {
                  return num3;
                }
                else
                {
                  num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.RootDashboardGroupDto[]>(LanguagePrimitives.GenericComparer, this.Groups, obj.Groups);
                  if (num4 < 0)
                  {
                    return num4;
                  }
                  else if (num4 > 0)
                  {
                    return num4;
                  }
                  else
                  {
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num5 = 0;
                    int num6 = this.GroupCount;
                    int num7 = obj.GroupCount;
                    num5 = (num6 > num7 ? 1 : 0) - (num6 < num7 ? 1 : 0);
                    if (num5 < 0)
                    {
                      return num5;
                    }
                    else if (num5 > 0)
                    {
                      return num5;
                    }
                    else
                    {
                      genericComparer = LanguagePrimitives.GenericComparer;
                      // The locals are reused across steps: num7 now holds the RunCount result and
                      // num8 the other response's RunCount. What a name means depends on where it
                      // is read.
                      num7 = 0;
                      num6 = this.RunCount;
                      int num8 = obj.RunCount;
                      num7 = (num6 > num8 ? 1 : 0) - (num6 < num8 ? 1 : 0);
                      if (num7 < 0)
                      {
                        return num7;
                      }
                      else if (num7 > 0)
                      {
                        return num7;
                      }
                      else
                      {
                        num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.RootDashboardExceptionDto[]>(LanguagePrimitives.GenericComparer, this.Exceptions, obj.Exceptions);
                        if (num6 < 0)
                        {
                          return num6;
                        }
                        else if (num6 > 0)
                        {
                          return num6;
                        }
                        else
                        {
                          genericComparer = LanguagePrimitives.GenericComparer;
                          ApiContracts.RootDashboardLiveRunDto value = this.LiveRun;
                          ApiContracts.RootDashboardLiveRunDto value_ = obj.LiveRun;
                          // LiveRun uses its own structural CompareTo with the generic comparer,
                          // so the field order inside that nested type decides ties at this step.
                          num8 = value.CompareTo((object)value_, genericComparer);
                          if (num8 < 0)
                          {
                            return num8;
                          }
                          else if (num8 > 0)
                          {
                            return num8;
                          }
                          else
                          {
                            num8 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.StructuralMapNodeDto[]>(LanguagePrimitives.GenericComparer, this.StructuralMap, obj.StructuralMap);
                            if (num8 < 0)
                            {
                              return num8;
                            }
                            else if (num8 > 0)
                            {
                              return num8;
                            }
                            else
                            {
                              genericComparer = LanguagePrimitives.GenericComparer;
                              ApiContracts.ScanDigestDto value_1 = this.Digest;
                              ApiContracts.ScanDigestDto value_2 = obj.Digest;
                              // Digest is the last tie-breaker and its result is returned as is.
                              // Two responses compare as 0 only when every field, Digest included,
                              // compares as 0.
                              return value_1.CompareTo((object)value_2, genericComparer);
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            // Any instance is greater than null.
            return 1;
          }
        }
        else
        {
          // This branch runs only for a null receiver. Null against null gives 0 and null against
          // an instance gives -1, which mirrors the 1 above and keeps the order antisymmetric.
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      public int CompareTo(object obj)
      {
        // The cast throws InvalidCastException when obj is another type. A null obj casts to null
        // and takes the null branch, which returns 1.
        return this.CompareTo((RootDashboardResponse)obj);
      }

      /// <summary>
      /// Uses the same field order and null rules as the typed overload, but comp is passed into
      /// the array, LiveRun and Digest comparisons, so a caller-supplied comparer governs nested
      /// values. Label stays ordinal and the counts stay plain integer tests whatever comp is.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        // The cast runs before the null checks, so an obj of the wrong type throws here instead of
        // producing a sign.
        RootDashboardResponse value = (RootDashboardResponse)obj;
        if (this != null)
        {
          if ((RootDashboardResponse)obj != null)
          {
            int num = 0;
            num = string.CompareOrdinal(Label, value.Label);
            if (num < 0)
            {
              return num;
            }
            else if (num > 0)
            {
              return num;
            }
            else
            {
              int num2 = 0;
              int num3 = ScanCount;
              int num4 = value.ScanCount;
              // This is the same overflow-free sign formula as the typed overload. For ScanCount 5
              // against 5 it is 0 - 0 = 0, so the ClassCounts arrays decide next.
              num2 = (num3 > num4 ? 1 : 0) - (num3 < num4 ? 1 : 0);
              if (num2 < 0)
              {
                return num2;
              }
              else if (num2 > 0)
              {
                return num2;
              }
              else
              {
                num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.RootDashboardClassCountDto[]>(comp, ClassCounts, value.ClassCounts);
                if (num3 < 0)
                {
                  return num3;
                }
                else if (num3 > 0)
                {
                  return num3;
                }
                else
                {
                  num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.RootDashboardGroupDto[]>(comp, Groups, value.Groups);
                  if (num4 < 0)
                  {
                    return num4;
                  }
                  else if (num4 > 0)
                  {
                    return num4;
                  }
                  else
                  {
                    int num5 = 0;
                    int num6 = GroupCount;
                    int num7 = value.GroupCount;
                    num5 = (num6 > num7 ? 1 : 0) - (num6 < num7 ? 1 : 0);
                    if (num5 < 0)
                    {
                      return num5;
                    }
                    else if (num5 > 0)
                    {
                      return num5;
                    }
                    else
                    {
                      num7 = 0;
                      num6 = RunCount;
                      int num8 = value.RunCount;
                      num7 = (num6 > num8 ? 1 : 0) - (num6 < num8 ? 1 : 0);
                      if (num7 < 0)
                      {
                        return num7;
                      }
                      else if (num7 > 0)
                      {
                        return num7;
                      }
                      else
                      {
                        num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.RootDashboardExceptionDto[]>(comp, Exceptions, value.Exceptions);
                        if (num6 < 0)
                        {
                          return num6;
                        }
                        else if (num6 > 0)
                        {
                          return num6;
                        }
                        else
                        {
                          ApiContracts.RootDashboardLiveRunDto value_ = LiveRun;
                          ApiContracts.RootDashboardLiveRunDto value_1 = value.LiveRun;
                          // Here comp is passed where the typed overload passes the generic
                          // comparer, so one comparer applies through every nested level of a
                          // structural comparison.
                          num8 = value_.CompareTo((object)value_1, comp);
                          if (num8 < 0)
                          {
                            return num8;
                          }
                          else if (num8 > 0)
                          {
                            return num8;
                          }
                          else
                          {
                            num8 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<ApiContracts.StructuralMapNodeDto[]>(comp, StructuralMap, value.StructuralMap);
                            if (num8 < 0)
                            {
                              return num8;
                            }
                            else if (num8 > 0)
                            {
                              return num8;
                            }
                            else
                            {
                              ApiContracts.ScanDigestDto value_2 = Digest;
                              ApiContracts.ScanDigestDto value_3 = value.Digest;
                              // As in the typed overload, the Digest result is returned unchanged
                              // as the final tie-breaker.
                              return value_2.CompareTo((object)value_3, comp);
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            // Any instance is greater than null.
            return 1;
          }
        }
        else
        {
          if ((RootDashboardResponse)obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// Folds the ten fields into one hash in reverse field order, Digest first and Label last.
      /// Each step computes constant + fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2). Because the
      /// running total is shifted and mixed at every step, the same field hashes in a different
      /// order give a different result.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          // On this first step num is still 0, so both shift terms are 0 and the result is the
          // constant plus the Digest hash. From the next step on, the previous total is mixed in.
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.Digest) + (num << 6) + (num >> 2));
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ApiContracts.StructuralMapNodeDto[]>(comp, StructuralMap) + (num << 6) + (num >> 2));

          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.LiveRun) + (num << 6) + (num >> 2));
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ApiContracts.RootDashboardExceptionDto[]>(comp, Exceptions) + (num << 6) + (num >> 2));
          // The integer fields go through the same generic hash helper with comp, so every field
          // contributes in one uniform way.
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.RunCount) + (num << 6) + (num >> 2));

          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.GroupCount) + (num << 6) + (num >> 2));
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ApiContracts.RootDashboardGroupDto[]>(comp, Groups) + (num << 6) + (num >> 2));
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ApiContracts.RootDashboardClassCountDto[]>(comp, ClassCounts) + (num << 6) + (num >> 2));

          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.ScanCount) + (num << 6) + (num >> 2));
          // Label is added last, so its hash enters without being shifted by any later step.
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.Label) + (num << 6) + (num >> 2));
          return num;
        }
        else
        {
          // A null receiver hashes to 0.
          return 0;
        }
      }

      public sealed override int GetHashCode()
      {
        // Uses the F# generic equality comparer, so this hash matches the typed Equals, which is
        // what dictionary and set keys need.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks the same fields as CompareTo in the same order and returns false at the first
      /// mismatch, so the cheap Label and ScanCount checks run before any array is walked. Arrays,
      /// LiveRun and Digest are compared through comp. Two nulls are equal, and a null never equals
      /// an instance.
      /// </summary>
      public bool Equals(RootDashboardResponse obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // string.Equals is ordinal and case-sensitive, like the ordinal ordering in CompareTo,
            // so a Label match here means the Label step of CompareTo gives 0.
            if (string.Equals(this.Label, obj.Label))
            {
              if (this.ScanCount == obj.ScanCount)
              {
                // Arrays are equal when they have the same length and pairwise equal elements
                // under comp, whether or not they are the same reference.
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ApiContracts.RootDashboardClassCountDto[]>(comp, this.ClassCounts, obj.ClassCounts))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ApiContracts.RootDashboardGroupDto[]>(comp, this.Groups, obj.Groups))
                  {
                    if (this.GroupCount == obj.GroupCount)
                    {
                      if (this.RunCount == obj.RunCount)
                      {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ApiContracts.RootDashboardExceptionDto[]>(comp, this.Exceptions, obj.Exceptions))
                        {
                          ApiContracts.RootDashboardLiveRunDto value = this.LiveRun;
                          ApiContracts.RootDashboardLiveRunDto value_ = obj.LiveRun;
                          // LiveRun's own comparer-taking Equals decides this step, so its nested
                          // fields are checked with the same comp.
                          if (value.Equals(value_, comp))
                          {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ApiContracts.StructuralMapNodeDto[]>(comp, this.StructuralMap, obj.StructuralMap))
                            {
                              ApiContracts.ScanDigestDto value_1 = this.Digest;
                              ApiContracts.ScanDigestDto value_2 = obj.Digest;
                              return value_1.Equals(value_2, comp);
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

              return false;
            }

            return false;
          }

          return false;
        }
        else
        {
          // This branch runs only for a null receiver, which is equal only when obj is also null.
          return obj == null;
        }
      }

      /// <summary>
      /// Returns false for null or for any other type instead of throwing, unlike the object
      /// CompareTo overloads, which cast.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        RootDashboardResponse value = this;
        RootDashboardResponse value_ = obj as RootDashboardResponse;
        if (value_ != null)
        {
          return value.Equals(value_, comp);
        }

        return false;
      }

      /// <summary>
      /// Works like the comparer-taking Equals but uses the F# ER equality helpers. These treat
      /// equality as an equivalence relation, so a NaN inside nested data equals itself, and that
      /// keeps Equals reflexive for hashed collections.
      /// </summary>
      public bool Equals(RootDashboardResponse obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(this.Label, obj.Label))
            {
              if (this.ScanCount == obj.ScanCount)
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ApiContracts.RootDashboardClassCountDto[]>(this.ClassCounts, obj.ClassCounts))
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ApiContracts.RootDashboardGroupDto[]>(this.Groups, obj.Groups))
                  {
                    if (this.GroupCount == obj.GroupCount)
                    {
                      if (this.RunCount == obj.RunCount)
                      {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ApiContracts.RootDashboardExceptionDto[]>(this.Exceptions, obj.Exceptions))
                        {
                          // LiveRun and Digest are checked with their own Equals without a
                          // comparer, so their rules come from those types.
                          if (this.LiveRun.Equals(obj.LiveRun))
                          {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ApiContracts.StructuralMapNodeDto[]>(this.StructuralMap, obj.StructuralMap))
                            {
                              return this.Digest.Equals(obj.Digest);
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

              return false;
            }

            return false;
          }

          return false;
        }
        else
        {
          // Null receiver: equal only to null.
          return obj == null;
        }
      }

      /// <summary>
      /// Anything that is not a RootDashboardResponse, null included, is unequal. Otherwise this
      /// defers to the typed Equals.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        RootDashboardResponse value = obj as RootDashboardResponse;
        if (value != null)
        {
          return this.Equals(value);
        }

        return false;
      }

      #endregion
    }

    /// <summary>
    /// A request carrying two string arrays, Categories and Subtypes, as an F# record. CLIMutable
    /// adds a parameterless constructor and property setters so the object can be filled one
    /// property at a time. The mapping indices 0 and 1 give the positional order that the
    /// two-argument constructor follows.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [CLIMutable]
    public sealed class SetScopeRequest : IEquatable<SetScopeRequest>, System.Collections.IStructuralEquatable, IComparable<SetScopeRequest>, IComparable, System.Collections.IStructuralComparable
    {
      #region Fields

      /// <summary>
      /// Backing store for Categories. The comparison, equality and hash members read this field
      /// directly, not the property.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] CategoryFilter2;

      /// <summary>
      /// Backing store for Subtypes, read directly by the comparison, equality and hash members.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] SubtypeFilter2;

      #endregion

      /// <summary>
      /// The setter stores the given array reference without copying it, so later changes to that
      /// array by the caller change this request's equality, ordering and hash.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string[] Categories
      {
        [DebuggerNonUserCode]
        get
        {
          return this.CategoryFilter2;
        }
        [DebuggerNonUserCode]
        set
        {
          this.CategoryFilter2 = value;
        }
      }

      /// <summary>
      /// Like Categories, this stores the reference as given, and null is accepted.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string[] Subtypes
      {
        [DebuggerNonUserCode]
        get
        {
          return this.SubtypeFilter2;
        }
        [DebuggerNonUserCode]
        set
        {
          this.SubtypeFilter2 = value;
        }
      }

      /// <summary>
      /// DynamicDependency keeps every field and property of this type when trimming, so members
      /// reached only by reflection are kept.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SetScopeRequest))]
      public SetScopeRequest(string[] categories, string[] subtypes)
      {
        this.CategoryFilter2 = categories;
        this.SubtypeFilter2 = subtypes;
      }

      /// <summary>
      /// Leaves both arrays null until the setters assign them. Until then the equality and
      /// comparison members see null arrays.
      /// </summary>
      public SetScopeRequest()
      {
      }

      public override string ToString()
      {
        // Formats with the F# %+A specifier, which prints the record structurally with field
        // names, so the contents of both arrays appear in the text.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SetScopeRequest, string>>(new PrintfFormat<FSharpFunc<SetScopeRequest, string>, Unit, string, string, SetScopeRequest>("%+A")).Invoke(this);
      }

      #region Equality and comparison operations

      /// <summary>
      /// Orders by Categories first and uses Subtypes only to break ties. A null request sorts
      /// before any instance.
      /// </summary>
      public int CompareTo(SetScopeRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = 0;
            // Arrays compare structurally through F# generic comparison, one element at a time,
            // not by reference.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this.CategoryFilter2, obj.CategoryFilter2);
            if (num < 0)
            {
              return num;
            }
            else if (num > 0)
            {
              return num;
            }
            else
            {
              // When Categories compare equal, the Subtypes comparison becomes the whole result.
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this.SubtypeFilter2, obj.SubtypeFilter2);
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// The cast throws for another type. A null obj gives 1 through the null branch.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((SetScopeRequest)obj);
      }

      /// <summary>
      /// Follows the typed overload, but comp is passed into both array comparisons.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        // The cast runs before the null checks, so an obj of the wrong type throws here.
        SetScopeRequest value = (SetScopeRequest)obj;
        if (this != null)
        {
          if ((SetScopeRequest)obj != null)
          {
            int num = 0;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.CategoryFilter2, value.CategoryFilter2);
            if (num < 0)
            {
              return num;
            }
            else if (num > 0)
            {
              return num;
            }
            else
            {
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.SubtypeFilter2, value.SubtypeFilter2);
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if ((SetScopeRequest)obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// Hashes Subtypes first and then Categories with the same constant-and-shift mixing. On the
      /// first step num is 0, so the result is the constant plus the Subtypes hash. Swapping the
      /// contents of the two arrays generally changes the hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.SubtypeFilter2) + (num << 6) + (num >> 2));
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.CategoryFilter2) + (num << 6) + (num >> 2));
          return num;
        }
        else
        {
          return 0;
        }
      }

      public sealed override int GetHashCode()
      {
        // Uses the generic equality comparer so the hash matches the typed Equals.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Categories must match before Subtypes is examined. Arrays are equal when they have the
      /// same length and pairwise equal strings under comp.
      /// </summary>
      public bool Equals(SetScopeRequest obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.CategoryFilter2, obj.CategoryFilter2))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.SubtypeFilter2, obj.SubtypeFilter2);
            }

            return false;
          }

          return false;
        }
        else
        {
          // Null receiver: equal only to null.
          return obj == null;
        }
      }

      /// <summary>
      /// Returns false for null or any other type instead of throwing.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        SetScopeRequest value = obj as SetScopeRequest;
        if (value != null)
        {
          return this.Equals(value, comp);
        }

        return false;
      }

      /// <summary>
      /// Same two checks as above, using the F# ER equality helpers.
      /// </summary>
      public bool Equals(SetScopeRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.CategoryFilter2, obj.CategoryFilter2))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.SubtypeFilter2, obj.SubtypeFilter2);
            }

            return false;
          }

          return false;
        }
        else
        {
          return obj == null;
        }
      }

      /// <summary>
      /// Anything that is not a SetScopeRequest, null included, is unequal.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        SetScopeRequest value = obj as SetScopeRequest;
        if (value != null)
        {
          return this.Equals(value);
        }

        return false;
      }

      #endregion
    }

    /// <summary>
    /// A request listing two sets of path strings, Foreground and Speculative. It has the same
    /// record shape, settable properties and structural members as SetScopeRequest.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [CLIMutable]
    public sealed class WarmRequest : IEquatable<WarmRequest>, System.Collections.IStructuralEquatable, IComparable<WarmRequest>, IComparable, System.Collections.IStructuralComparable
    {
      #region Fields

      /// <summary>
      /// Backing store for Foreground, read directly by the comparison, equality and hash members.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] ForegroundPaths;

      /// <summary>
      /// Backing store for Speculative, read directly by the comparison, equality and hash members.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] SpeculativePaths;

      #endregion

      /// <summary>
      /// The setter stores the caller's array reference without copying it, so later changes to
      /// that array show up in equality and hashing.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string[] Foreground
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ForegroundPaths;
        }
        [DebuggerNonUserCode]
        set
        {
          this.ForegroundPaths = value;
        }
      }

      /// <summary>
      /// Stores the given reference as is, and null is accepted.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string[] Speculative
      {
        [DebuggerNonUserCode]
        get
        {
          return this.SpeculativePaths;
        }
        [DebuggerNonUserCode]
        set
        {
          this.SpeculativePaths = value;
        }
      }

      /// <summary>
      /// Takes the two arrays in field order, foreground then speculative, and keeps the references
      /// passed in.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WarmRequest))]
      public WarmRequest(string[] foreground, string[] speculative)
      {
        this.ForegroundPaths = foreground;
        this.SpeculativePaths = speculative;
      }

      /// <summary>
      /// Leaves both arrays null until the setters assign them.
      /// </summary>
      public WarmRequest()
      {
      }

      public override string ToString()
      {
        // Prints the record with the F# %+A specifier, which includes field names and array
        // contents.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WarmRequest, string>>(new PrintfFormat<FSharpFunc<WarmRequest, string>, Unit, string, string, WarmRequest>("%+A")).Invoke(this);
      }

      #region Equality and comparison operations

      /// <summary>
      /// Orders by Foreground first and uses Speculative only when the Foreground arrays compare
      /// equal. A null request sorts before any instance.
      /// </summary>
      public int CompareTo(WarmRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = 0;
            // Generic comparison walks the two arrays element by element and does not compare
            // references.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this.ForegroundPaths, obj.ForegroundPaths);
            if (num < 0)
            {
              return num;
            }
            else if (num > 0)
            {
              return num;
            }
            else
            {
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this.SpeculativePaths, obj.SpeculativePaths);
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// The cast throws for another type. A null obj gives 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((WarmRequest)obj);
      }

      /// <summary>
      /// Follows the typed overload but passes comp into both array comparisons. The cast runs
      /// before the null checks, so a wrong-typed obj throws.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        WarmRequest value = (WarmRequest)obj;
        if (this != null)
        {
          if ((WarmRequest)obj != null)
          {
            int num = 0;
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.ForegroundPaths, value.ForegroundPaths);
            if (num < 0)
            {
              return num;
            }
            else if (num > 0)
            {
              return num;
            }
            else
            {
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.SpeculativePaths, value.SpeculativePaths);
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if ((WarmRequest)obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// Hashes Speculative first and then Foreground. With num starting at 0, the first step
      /// yields the constant plus the Speculative hash, and the second step mixes that total into
      /// the Foreground hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.SpeculativePaths) + (num << 6) + (num >> 2));
          num = (-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.ForegroundPaths) + (num << 6) + (num >> 2));
          return num;
        }
        else
        {
          return 0;
        }
      }

      public sealed override int GetHashCode()
      {
        // Uses the generic equality comparer so the hash matches the typed Equals.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Foreground must match before Speculative is checked. Arrays are equal when their lengths
      /// match and their strings match pairwise under comp.
      /// </summary>
      public bool Equals(WarmRequest obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.ForegroundPaths, obj.ForegroundPaths))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.SpeculativePaths, obj.SpeculativePaths);
            }

            return false;
          }

          return false;
        }
        else
        {
          // Null receiver: equal only to null.
          return obj == null;
        }
      }

      /// <summary>
      /// Returns false for null or any other type instead of throwing.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        WarmRequest value = obj as WarmRequest;
        if (value != null)
        {
          return this.Equals(value, comp);
        }

        return false;
      }

      /// <summary>
      /// Same two checks as above, using the F# ER equality helpers.
      /// </summary>
      public bool Equals(WarmRequest obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.ForegroundPaths, obj.ForegroundPaths))
            {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.SpeculativePaths, obj.SpeculativePaths);
            }

            return false;
          }

          return false;
        }
        else
        {
          return obj == null;
        }
      }

      /// <summary>
      /// Anything that is not a WarmRequest, null included, is unequal. Otherwise this defers to
      /// the typed Equals.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        WarmRequest value = obj as WarmRequest;
        if (value != null)
        {
          return this.Equals(value);
        }

        return false;
      }

      #endregion
    }
  }
}
