/*
 * Defines data-transfer records for the desktop API: an intake rule made of three strings, the
 * ordering, hashing and equality members of a reset-target-alignment request, and a library root
 * description that holds an array of intake rules. The intake rule and the request get value
 * semantics. Equality tests each field ordinally. Ordering compares the same fields in a fixed
 * order and stops at the first difference. Hashing folds the same fields into one integer. The two
 * record classes are mutable through parameterless constructors and public setters, so serializers
 * can fill them field by field, and both print themselves with F# structured formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

#nullable disable
namespace FensaTor.Desktop
{
    public static partial class ApiContracts
    {
        /// <summary>
        /// One intake rule as three strings, marked as an F# record type. CLIMutable supplies the
        /// parameterless constructor and setters, and any of the three strings may be null.
        /// </summary>
        [global::System.Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        [CLIMutable]
        public sealed class IntakeRuleDto : IEquatable<IntakeRuleDto>, IComparable<IntakeRuleDto>, IComparable, IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// Holds the value exposed as Pattern; it is the first key in ordering and the last
            /// field mixed into the hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string patternText;
            /// <summary>
            /// Holds the value exposed as Action; it is the second key in ordering.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string actionText;
            /// <summary>
            /// Holds the value exposed as Subtype; it is the last key in ordering and the first
            /// field mixed into the hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string subtypeText;

            /// <summary>
            /// Index 0 in the record's field order; the constructor takes the fields in this order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Pattern
            {
                [DebuggerNonUserCode]
                get => this.patternText;
                [DebuggerNonUserCode]
                set => this.patternText = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string Action
            {
                [DebuggerNonUserCode]
                get => this.actionText;
                [DebuggerNonUserCode]
                set => this.actionText = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string Subtype
            {
                [DebuggerNonUserCode]
                get => this.subtypeText;
                [DebuggerNonUserCode]
                set => this.subtypeText = value;
            }

            /// <summary>
            /// Keeps every field and property of the type when the app is trimmed, so
            /// reflection-based serialization still finds them.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (IntakeRuleDto))]
            public IntakeRuleDto(string pattern, string action, string subtype)
            {
              // Stores the arguments as given, with no trimming or null check, so null fields
              // reach the comparison and equality code below.
              this.patternText = pattern;
              this.actionText = action;
              this.subtypeText = subtype;
            }

            /// <summary>
            /// Leaves all three fields null until a serializer or caller sets them.
            /// </summary>
            public IntakeRuleDto()
              : this((string) null, (string) null, (string) null)
            {
            }

            /// <summary>
            /// Uses the "%+A" format, which prints the record with its field names through
            /// reflection, so it is costly on hot paths.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IntakeRuleDto, string>>(new PrintfFormat<FSharpFunc<IntakeRuleDto, string>, Unit, string, string, IntakeRuleDto>("%+A")).Invoke(this);
            /// <summary>
            /// Orders by Pattern, then Action, then Subtype, and returns the first non-zero result.
            /// </summary>
            public int CompareTo(IntakeRuleDto obj)
            {
              if ((object) this == null)
                return (object) obj != null ? -1 : 0;
              // A null argument sorts before any instance, so the result is 1.
              if ((object) obj == null)
                return 1;
              // CompareOrdinal compares UTF-16 code units without culture, and a null string sorts
              // before any string. For example "B" (66) against "a" (97) is negative. The result
              // is a difference, not just -1 or 1, so callers should test only its sign.
              int num1 = string.CompareOrdinal(this.patternText, obj.patternText);
              if (num1 < 0)
                return num1;
              if (num1 > 0)
                return num1;
              // Reached only when the Patterns are ordinally equal.
              int num2 = string.CompareOrdinal(this.actionText, obj.actionText);
              if (num2 < 0)
                return num2;
              // Subtype decides only when Pattern and Action both tie, and equal Subtypes give 0.
              return num2 > 0 ? num2 : string.CompareOrdinal(this.subtypeText, obj.subtypeText);
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object of another type, while null
            /// passes the cast and yields 1.
            /// </summary>
            public int CompareTo(object obj) => this.CompareTo((IntakeRuleDto) obj);

            /// <summary>
            /// The comparer argument is never used, so this gives the same order as the typed
            /// CompareTo.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
              IntakeRuleDto intakeRuleDto = (IntakeRuleDto) obj;
              if ((object) this == null)
                return (object) intakeRuleDto != null ? -1 : 0;
              if ((object) intakeRuleDto == null)
                return 1;
              int num1 = string.CompareOrdinal(this.patternText, intakeRuleDto.patternText);
              if (num1 < 0)
                return num1;
              if (num1 > 0)
                return num1;
              int num2 = string.CompareOrdinal(this.actionText, intakeRuleDto.actionText);
              if (num2 < 0)
                return num2;
              return num2 > 0 ? num2 : string.CompareOrdinal(this.subtypeText, intakeRuleDto.subtypeText);
            }

            /// <summary>
            /// The comparer argument is never used. Starting from h = 0, each field in the order
            /// Subtype, Action, Pattern gives h = -1640531527 + (fieldHash + (h &lt;&lt; 6) + (h
            /// &gt;&gt; 2)). With Subtype null, the first step gives -1640531527 + (0 + 0 + 0) =
            /// -1640531527. The additions can overflow and wrap in the default unchecked context.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
              if ((object) this == null)
                return 0;
              int num = 0;
              string subtypeText = this.subtypeText;
              // A null field adds 0, so it mixes the same as a string whose hash happens to be 0.
              int hashCode1 = subtypeText == null ? 0 : subtypeText.GetHashCode();
              int num1 = -1640531527 + (hashCode1 + ((num << 6) + (num >> 2)));
              string actionText = this.actionText;
              int hashCode2 = actionText == null ? 0 : actionText.GetHashCode();
              int num2 = -1640531527 + (hashCode2 + ((num1 << 6) + (num1 >> 2)));
              string patternText = this.patternText;
              int hashCode3 = patternText == null ? 0 : patternText.GetHashCode();
              return -1640531527 + (hashCode3 + ((num2 << 6) + (num2 >> 2)));
            }

            /// <summary>
            /// Routes through the comparer overload, whose argument is ignored, so this hash agrees
            /// with the ordinal string equality used by Equals.
            /// </summary>
            public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// The comparer argument is never used, and fields are tested with ordinal,
            /// case-sensitive string.Equals, where two nulls count as equal.
            /// </summary>
            public bool Equals(IntakeRuleDto obj, IEqualityComparer comp)
            {
              if ((object) this == null)
                return (object) obj == null;
              // Stops at the first field that differs, in the same order as CompareTo.
              if ((object) obj == null || !string.Equals(this.patternText, obj.patternText) || !string.Equals(this.actionText, obj.actionText))
                return false;
              return string.Equals(this.subtypeText, obj.subtypeText);
            }

            /// <summary>
            /// Returns false for null or for an object of any other type, and never throws.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
              if (!(obj is IntakeRuleDto intakeRuleDto))
                return false;
              
              return this.Equals(intakeRuleDto, comp);
            }

            /// <summary>
            /// Same field tests as the comparer overload, so the two Equals paths always agree.
            /// </summary>
            public bool Equals(IntakeRuleDto obj)
            {
              if ((object) this == null)
                return (object) obj == null;
              if ((object) obj == null || !string.Equals(this.patternText, obj.patternText) || !string.Equals(this.actionText, obj.actionText))
                return false;
              return string.Equals(this.subtypeText, obj.subtypeText);
            }

            /// <summary>
            /// The pattern match rejects null and other types before the typed Equals runs.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
              return obj is IntakeRuleDto intakeRuleDto && this.Equals(intakeRuleDto);
            }
        }

          public sealed partial class ResetTargetAlignmentRequest : IEquatable<ResetTargetAlignmentRequest>, IComparable<ResetTargetAlignmentRequest>, IComparable, IStructuralEquatable, IStructuralComparable
          {
            /// <summary>
            /// Orders by equipmentGroupIdValue, then objectNameValue, then filterValue, each with
            /// ordinal comparison where null sorts first, and then by isForced.
            /// </summary>
            public int CompareTo(ResetTargetAlignmentRequest obj)
            {
              if ((object) this == null)
                return (object) obj != null ? -1 : 0;
              // A null argument sorts before any instance.
              if ((object) obj == null)
                return 1;
              int num1 = string.CompareOrdinal(this.equipmentGroupIdValue, obj.equipmentGroupIdValue);
              if (num1 < 0)
                return num1;
              if (num1 > 0)
                return num1;
              // Checked only when the equipment group ids are ordinally equal.
              int num2 = string.CompareOrdinal(this.objectNameValue, obj.objectNameValue);
              if (num2 < 0)
                return num2;
              if (num2 > 0)
                return num2;
              // Checked only when both earlier strings tie.
              int num3 = string.CompareOrdinal(this.filterValue, obj.filterValue);
              if (num3 < 0)
                return num3;
              if (num3 > 0)
                return num3;
              // The flags become 0 and 1 and are subtracted, so false sorts before true: false
              // against true gives 0 - 1 = -1, and equal flags give 0.
              int num4 = this.isForced ? 1 : 0;
              bool isForced = obj.isForced;
              int num5 = isForced ? 1 : 0;
              return num4 - num5;
            }

            /// <summary>
            /// The cast throws InvalidCastException for another type, while null yields 1.
            /// </summary>
            public int CompareTo(object obj) => this.CompareTo((ResetTargetAlignmentRequest) obj);

            /// <summary>
            /// The comparer argument is never used, so the order matches the typed CompareTo.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
              ResetTargetAlignmentRequest targetAlignmentRequest = (ResetTargetAlignmentRequest) obj;
              if ((object) this == null)
                return (object) targetAlignmentRequest != null ? -1 : 0;
              if ((object) targetAlignmentRequest == null)
                return 1;
              int num1 = string.CompareOrdinal(this.equipmentGroupIdValue, targetAlignmentRequest.equipmentGroupIdValue);
              if (num1 < 0)
                return num1;
              if (num1 > 0)
                return num1;
              int num2 = string.CompareOrdinal(this.objectNameValue, targetAlignmentRequest.objectNameValue);
              if (num2 < 0)
                return num2;
              if (num2 > 0)
                return num2;
              int num3 = string.CompareOrdinal(this.filterValue, targetAlignmentRequest.filterValue);
              if (num3 < 0)
                return num3;
              if (num3 > 0)
                return num3;
              int num4 = this.isForced ? 1 : 0;
              bool isForced = targetAlignmentRequest.isForced;
              int num5 = isForced ? 1 : 0;
              return num4 - num5;
            }

            /// <summary>
            /// The comparer argument is never used. The fields are mixed in the reverse of the
            /// comparison order: isForced, filterValue, objectNameValue, equipmentGroupIdValue.
            /// Each step uses h = -1640531527 + (fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2)).
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
              if ((object) this == null)
                return 0;
              int num = 0;
              // The flag counts as 1 or 0. Starting from 0, true gives -1640531527 + 1 =
              // -1640531526, and false gives -1640531527.
              int hashCode1 = -1640531527 + ((this.isForced ? 1 : 0) + ((num << 6) + (num >> 2)));
              string filterValue = this.filterValue;
              // A null string adds 0 rather than throwing.
              int hashCode2 = filterValue == null ? 0 : filterValue.GetHashCode();
              int num1 = -1640531527 + (hashCode2 + ((hashCode1 << 6) + (hashCode1 >> 2)));
              string objectNameValue = this.objectNameValue;
              int hashCode3 = objectNameValue == null ? 0 : objectNameValue.GetHashCode();
              int num2 = -1640531527 + (hashCode3 + ((num1 << 6) + (num1 >> 2)));
              string equipmentGroupIdValue = this.equipmentGroupIdValue;
              int hashCode4 = equipmentGroupIdValue == null ? 0 : equipmentGroupIdValue.GetHashCode();
              return -1640531527 + (hashCode4 + ((num2 << 6) + (num2 >> 2)));
            }

            /// <summary>
            /// Ignores the F# generic comparer it passes on, so the hash stays consistent with the
            /// ordinal Equals.
            /// </summary>
            public sealed override int GetHashCode() => this.GetHashCode((IEqualityComparer) LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(ResetTargetAlignmentRequest obj, IEqualityComparer comp)
            {
              if ((object) this == null)
                return (object) obj == null;
              // Short-circuits on the first string that differs ordinally, and two nulls are
              // equal.
              if ((object) obj == null || !string.Equals(this.equipmentGroupIdValue, obj.equipmentGroupIdValue) || !string.Equals(this.objectNameValue, obj.objectNameValue) || !string.Equals(this.filterValue, obj.filterValue))
                return false;
              // The flag is compared only after all three strings match.
              return this.isForced == obj.isForced;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
              // Null or an object of another type gives false.
              if (!(obj is ResetTargetAlignmentRequest targetAlignmentRequest))
                return false;
              return this.Equals(targetAlignmentRequest, comp);
            }

            public bool Equals(ResetTargetAlignmentRequest obj)
            {
              if ((object) this == null)
                return (object) obj == null;
              // Same tests as the comparer overload, so both Equals paths agree.
              if ((object) obj == null || !string.Equals(this.equipmentGroupIdValue, obj.equipmentGroupIdValue) || !string.Equals(this.objectNameValue, obj.objectNameValue) || !string.Equals(this.filterValue, obj.filterValue))
                return false;
              return this.isForced == obj.isForced;
            }

            public sealed override bool Equals(object obj)
            {
              // Rejects null and other types before the typed Equals runs.
              return obj is ResetTargetAlignmentRequest targetAlignmentRequest && this.Equals(targetAlignmentRequest);
            }
          }

        [global::System.Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        [CLIMutable]
        public sealed partial class LibraryRootDto : IEquatable<LibraryRootDto>, IComparable<LibraryRootDto>, IComparable, IStructuralEquatable, IStructuralComparable
        {
            /// <summary>
            /// Holds the value exposed as Path. Several fields below are named differently from
            /// their properties, so trace them by the property name, which is the name serializers
            /// see.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string Path2;
            /// <summary>
            /// Holds the value exposed as Recursive.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsEnabled;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string[] ExcludedPatterns;
            /// <summary>
            /// Holds the value exposed as Rules, an array of intake rules; it may be null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ApiContracts.IntakeRuleDto[] IntakeRules;
            /// <summary>
            /// Holds the value exposed as Hint.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string DisplayName;
            /// <summary>
            /// Holds the value exposed as EquipmentGroupHint.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string Category2;
            /// <summary>
            /// Holds the value exposed as ScopeCategories.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string[] Tags;
            /// <summary>
            /// Holds the value exposed as ScopeSubtypes.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string[] subtypeList;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string statusText;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int frameTotal;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int indexedTotal;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int allTotal;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string errorText;
            /// <summary>
            /// Holds the value exposed as ScanCommittedCount.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int scanCommitted;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool scanClearable;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string kindText;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool skipArchive;

            /// <summary>
            /// Field indices 0 through 16 give the record's field order, which is also the
            /// constructor's parameter order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Path
            {
                [DebuggerNonUserCode]
                get => this.Path2;
                [DebuggerNonUserCode]
                set => this.Path2 = value;
            }

            /// <summary>
            /// Reads and writes the IsEnabled field.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public bool Recursive
            {
                [DebuggerNonUserCode]
                get => this.IsEnabled;
                [DebuggerNonUserCode]
                set => this.IsEnabled = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string[] ExcludePatterns
            {
                [DebuggerNonUserCode]
                get => this.ExcludedPatterns;
                [DebuggerNonUserCode]
                set => this.ExcludedPatterns = value;
            }

            /// <summary>
            /// Returns the stored array itself, so changing an element through the getter changes
            /// this DTO.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public ApiContracts.IntakeRuleDto[] Rules
            {
                [DebuggerNonUserCode]
                get => this.IntakeRules;
                [DebuggerNonUserCode]
                set => this.IntakeRules = value;
            }

            /// <summary>
            /// Reads and writes the DisplayName field.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string Hint
            {
                [DebuggerNonUserCode]
                get => this.DisplayName;
                [DebuggerNonUserCode]
                set => this.DisplayName = value;
            }

            /// <summary>
            /// Reads and writes the Category2 field.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string EquipmentGroupHint
            {
                [DebuggerNonUserCode]
                get => this.Category2;
                [DebuggerNonUserCode]
                set => this.Category2 = value;
            }

            /// <summary>
            /// Reads and writes the Tags field.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string[] ScopeCategories
            {
                [DebuggerNonUserCode]
                get => this.Tags;
                [DebuggerNonUserCode]
                set => this.Tags = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public string[] ScopeSubtypes
            {
                [DebuggerNonUserCode]
                get => this.subtypeList;
                [DebuggerNonUserCode]
                set => this.subtypeList = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public string Status
            {
                [DebuggerNonUserCode]
                get => this.statusText;
                [DebuggerNonUserCode]
                set => this.statusText = value;
            }

            /// <summary>
            /// The three counts here and the ScanCommittedCount below are plain ints with no range
            /// or consistency check between them.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public int FrameCount
            {
                [DebuggerNonUserCode]
                get => this.frameTotal;
                [DebuggerNonUserCode]
                set => this.frameTotal = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public int IndexedCount
            {
                [DebuggerNonUserCode]
                get => this.indexedTotal;
                [DebuggerNonUserCode]
                set => this.indexedTotal = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public int TotalCount
            {
                [DebuggerNonUserCode]
                get => this.allTotal;
                [DebuggerNonUserCode]
                set => this.allTotal = value;
            }

            /// <summary>
            /// Null unless a value is supplied; nothing here ties it to Status.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public string ErrorMessage
            {
                [DebuggerNonUserCode]
                get => this.errorText;
                [DebuggerNonUserCode]
                set => this.errorText = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 13)]
            public int ScanCommittedCount
            {
                [DebuggerNonUserCode]
                get => this.scanCommitted;
                [DebuggerNonUserCode]
                set => this.scanCommitted = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 14)]
            public bool ScanClearAvailable
            {
                [DebuggerNonUserCode]
                get => this.scanClearable;
                [DebuggerNonUserCode]
                set => this.scanClearable = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 15)]
            public string Kind
            {
                [DebuggerNonUserCode]
                get => this.kindText;
                [DebuggerNonUserCode]
                set => this.kindText = value;
            }

            [CompilationMapping(SourceConstructFlags.Field, 16)]
            public bool SkipArchiveTier
            {
                [DebuggerNonUserCode]
                get => this.skipArchive;
                [DebuggerNonUserCode]
                set => this.skipArchive = value;
            }

            /// <summary>
            /// Assigns each argument in order with no validation. Arrays are stored by reference,
            /// so a caller that later edits an array it passed in also changes this DTO.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (LibraryRootDto))]
            public LibraryRootDto(
              string path,
              bool recursive,
              string[] excludePatterns,
              ApiContracts.IntakeRuleDto[] rules,
              string hint,
              string equipmentGroupHint,
              string[] scopeCategories,
              string[] scopeSubtypes,
              string status,
              int frameCount,
              int indexedCount,
              int totalCount,
              string errorMessage,
              int scanCommittedCount,
              bool scanClearAvailable,
              string kind,
              bool skipArchiveTier)
            {
              this.Path2 = path;
              this.IsEnabled = recursive;
              this.ExcludedPatterns = excludePatterns;
              this.IntakeRules = rules;
              this.DisplayName = hint;
              this.Category2 = equipmentGroupHint;
              this.Tags = scopeCategories;
              this.subtypeList = scopeSubtypes;
              this.statusText = status;
              this.frameTotal = frameCount;
              this.indexedTotal = indexedCount;
              this.allTotal = totalCount;
              this.errorText = errorMessage;
              this.scanCommitted = scanCommittedCount;
              this.scanClearable = scanClearAvailable;
              this.kindText = kind;
              this.skipArchive = skipArchiveTier;
            }

            /// <summary>
            /// Starts every string and array as null, every count as 0 and every flag as false,
            /// ready for a serializer to set properties.
            /// </summary>
            public LibraryRootDto()
              : this((string) null, false, (string[]) null, (ApiContracts.IntakeRuleDto[]) null, (string) null, (string) null, (string[]) null, (string[]) null, (string) null, 0, 0, 0, (string) null, 0, false, (string) null, false)
            {
            }

            /// <summary>
            /// Formats with "%+A" through reflection, which also prints the nested intake rule
            /// arrays, so output size grows with the rule count.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LibraryRootDto, string>>(new PrintfFormat<FSharpFunc<LibraryRootDto, string>, Unit, string, string, LibraryRootDto>("%+A")).Invoke(this);
        }
    }
}
