/*
 * Defines the data contracts for library-folder settings: a configured library root, a response
 * carrying the list of roots, and requests to add a root, reorder roots, and fold up to an
 * ancestor path. The types equate and order themselves by their fields in declaration order.
 * Strings compare ordinally, booleans put false before true, and arrays go through F# generic
 * comparison, equality and hashing, which work on elements rather than references. Hash codes
 * start an accumulator at zero and fold each field into it by shifting and adding a fixed
 * constant. Overloads that take an IComparer or IEqualityComparer let F# structural operations
 * pass their comparer down, while the plain overloads use F#'s default generic comparer.
 */
namespace FensaTor.Desktop;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

public static partial class ApiContracts
{
    /// <summary>One configured library folder.</summary>
    public sealed partial class LibraryRootDto : IEquatable<LibraryRootDto>, IComparable<LibraryRootDto>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Orders by Path2 ordinally, then IsEnabled, then ExcludedPatterns and IntakeRules through
        /// F# generic comparison. The last result and both instances then go to
        /// ApiContracts.CompareLibraryRootsChained for the final answer. A null argument sorts
        /// before this instance, so the method returns 1 for it.
        /// </summary>
        public int CompareTo(LibraryRootDto obj)
        {
            // Null-receiver branch: two nulls compare equal (0), and a null receiver sorts before
            // a non-null argument (-1).
            if (this == null)
                return obj != null ? -1 : 0;

            if (obj != null) {
                int num = string.CompareOrdinal(Path2, obj.Path2);
                if (num != 0)
                    return num;

                // Subtracting the boolean values as 0/1 gives -1 when this root is disabled and
                // the other is enabled, so disabled roots sort first among roots with the same
                // path.
                num = ((IsEnabled ? 1 : 0) - (obj.IsEnabled ? 1 : 0));
                if (num != 0)
                    return num;

                num = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, ExcludedPatterns, obj.ExcludedPatterns);
                if (num != 0)
                    return num;

                num = HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, IntakeRules, obj.IntakeRules);
                // Only a negative IntakeRules result returns here; zero or positive is passed on
                // as num to the chained helper.
                if (num < 0)
                    return num;

                return ApiContracts.CompareLibraryRootsChained(this, obj, num, null);
            }

            return 1;
        }

        /// <summary>
        /// A non-LibraryRootDto argument makes the cast throw InvalidCastException. A null argument
        /// casts to null and reaches the typed overload's null branch, which returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((LibraryRootDto)obj);
        }

        /// <summary>
        /// Follows the same field order as the typed overload, but passes comp into the array
        /// comparisons and the chained helper, so the caller's comparer decides how elements
        /// compare.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            LibraryRootDto val = (LibraryRootDto)obj;
            if (this == null)
                return (obj != null) ? (-1) : 0;

            if ((LibraryRootDto)obj != null) {
                int num = string.CompareOrdinal(Path2, val.Path2);
                if (num != 0)
                    return num;

                num = ((IsEnabled ? 1 : 0) - (val.IsEnabled ? 1 : 0));
                if (num != 0)
                    return num;

                num = HashCompare.GenericComparisonWithComparerIntrinsic(comp, ExcludedPatterns, val.ExcludedPatterns);
                if (num != 0)
                    return num;

                num = HashCompare.GenericComparisonWithComparerIntrinsic(comp, IntakeRules, val.IntakeRules);
                if (num < 0)
                    return num;

                return ApiContracts.CompareLibraryRootsChainedFast(comp, this, val, num, null);
            }

            return 1;
        }

        /// <summary>
        /// The whole hash comes from ComputeLibraryRootHash using comp; a null receiver hashes to
        /// 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
                return ApiContracts.ComputeLibraryRootHash(comp, this, null);

            return 0;
        }

        /// <summary>
        /// Delegates to the comparer overload with F#'s generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A null argument is unequal; otherwise the whole field-by-field check is left to
        /// LibraryRootEquals with the given comparer.
        /// </summary>
        public bool Equals(LibraryRootDto obj, IEqualityComparer comp)
        {
            if (this != null)
                return (obj != null) && ApiContracts.LibraryRootEquals(this, obj, comp, null);

            return obj == null;
        }

        /// <summary>
        /// The `as` cast yields null for other types, so an object of a different type is unequal
        /// instead of causing an exception.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            LibraryRootDto it = this;
            LibraryRootDto val = obj as LibraryRootDto;
            if (val != null)
                return it.Equals(val, comp);

            return false;
        }

        /// <summary>
        /// Checks Path2 and IsEnabled, compares the three arrays element by element with F#
        /// equality, and compares DisplayName and Category2 with ordinal string equality. Only when
        /// every one of these matches does it call LibraryRootEqualsDefault for the final result.
        /// </summary>
        public bool Equals(LibraryRootDto obj)
        {
            if (this != null) {
                if (obj == null)
                    return false;
                if (string.Equals(Path2, obj.Path2) && IsEnabled == obj.IsEnabled && HashCompare.GenericEqualityERIntrinsic(ExcludedPatterns, obj.ExcludedPatterns) && HashCompare.GenericEqualityERIntrinsic(IntakeRules, obj.IntakeRules) && string.Equals(DisplayName, obj.DisplayName) && string.Equals(Category2, obj.Category2) && HashCompare.GenericEqualityERIntrinsic(Tags, obj.Tags))
                    return ApiContracts.LibraryRootEqualsDefault(this, obj, null);

                return false;
            }
            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            LibraryRootDto val = obj as LibraryRootDto;
            if (val != null)
                return Equals(val);

            return false;
        }
    }

    /// <summary>
    /// F# record type: CLIMutable adds the parameterless constructor and property setters that
    /// serializers need.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class LibrarySettingsResponse : IEquatable<LibrarySettingsResponse>, IComparable<LibrarySettingsResponse>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Roots; the setter writes straight into it, so a serializer can fill it
        /// after the parameterless constructor runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LibraryRootDto[] RootItems;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public LibraryRootDto[] Roots {
            [DebuggerNonUserCode]
            get {
                return RootItems;
            }
            [DebuggerNonUserCode]
            set {
                RootItems = value;
            }
        }

        /// <summary>
        /// DynamicDependency keeps this type's fields and properties when the app is trimmed, so
        /// reflection-based serializers can still find them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LibrarySettingsResponse))]
        public LibrarySettingsResponse(LibraryRootDto[] roots)
        {
            // Stores the caller's array reference as given, so later changes to that array show up
            // in Roots.
            RootItems = roots;
        }

        /// <summary>
        /// Leaves RootItems null until Roots is assigned.
        /// </summary>
        public LibrarySettingsResponse()
        {
        }

        public override string ToString()
        {
            // Formats the record with F#'s structured "%+A" printing.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<LibrarySettingsResponse, string>, Unit, string, string, LibrarySettingsResponse>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by comparing the Roots arrays with F# generic comparison. A null argument sorts
        /// before this instance; two nulls compare equal.
        /// </summary>
        public int CompareTo(LibrarySettingsResponse obj)
        {
            if (this != null) {
                if (obj != null)
                    return HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, RootItems, obj.RootItems);

                return 1;
            }
            return (obj == null) ? 0 : (-1);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((LibrarySettingsResponse)obj);
        }

        /// <summary>
        /// Like the typed overload, but uses comp to compare the array elements. A wrong argument
        /// type throws on the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            LibrarySettingsResponse val = (LibrarySettingsResponse)obj;
            if (this != null) {
                if ((LibrarySettingsResponse)obj != null)
                    return HashCompare.GenericComparisonWithComparerIntrinsic(comp, RootItems, val.RootItems);

                return 1;
            }
            return ((LibrarySettingsResponse)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// num starts at 0, so the shift terms add nothing, and the result is the constant plus the
        /// array hash. For example, an array hash of 10 gives -1640531517.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                num = (-1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, RootItems) + ((num << 6) + (num >> 2))));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// A null argument is unequal; otherwise the arrays are compared element by element with
        /// the supplied comparer.
        /// </summary>
        public bool Equals(LibrarySettingsResponse obj, IEqualityComparer comp)
        {
            if (this != null)
                return (obj != null) && HashCompare.GenericEqualityWithComparerIntrinsic(comp, RootItems, obj.RootItems);

            return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            LibrarySettingsResponse val = obj as LibrarySettingsResponse;
            if (val != null)
                return Equals(val, comp);

            return false;
        }

        /// <summary>
        /// Compares the arrays element by element with F# equality rather than by reference, so two
        /// separately built responses with equal roots are equal.
        /// </summary>
        public bool Equals(LibrarySettingsResponse obj)
        {
            if (this != null) {
                if (obj != null)
                    return HashCompare.GenericEqualityERIntrinsic(RootItems, obj.RootItems);

                return false;
            }
            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            LibrarySettingsResponse val = obj as LibrarySettingsResponse;
            if (val != null)
                return Equals(val);

            return false;
        }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AddRootRequest : IEquatable<AddRootRequest>, IComparable<AddRootRequest>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Path; it can be null when the parameterless constructor is used.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string RootPath;

        /// <summary>
        /// Backing field for Recursive; it defaults to false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsRecursive;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Path {
            [DebuggerNonUserCode]
            get {
                return RootPath;
            }
            [DebuggerNonUserCode]
            set {
                RootPath = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public bool Recursive {
            [DebuggerNonUserCode]
            get {
                return IsRecursive;
            }
            [DebuggerNonUserCode]
            set {
                IsRecursive = value;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AddRootRequest))]
        public AddRootRequest(string path, bool recursive)
        {
            // Both fields are set directly, so no validation or normalisation happens here.
            RootPath = path;
            IsRecursive = recursive;
        }

        public AddRootRequest()
        {
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AddRootRequest, string>, Unit, string, string, AddRootRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders ordinally by path, where null sorts before any string. Ties are broken by
        /// Recursive, false before true: with the same path, a recursive this against a
        /// non-recursive argument gives 1 - 0 = 1.
        /// </summary>
        public int CompareTo(AddRootRequest obj)
        {
            if (this != null) {
                if (obj != null) {
                    int num = string.CompareOrdinal(RootPath, obj.RootPath);
                    if (num != 0)
                        return num;

                    bool flag = IsRecursive;
                    bool flag2 = obj.IsRecursive;
                    return (flag ? 1 : 0) - (flag2 ? 1 : 0);
                }

                return 1;
            }
            return (obj == null) ? 0 : (-1);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((AddRootRequest)obj);
        }

        /// <summary>
        /// Same ordering as the typed overload; comp is not consulted because both fields compare
        /// directly.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            AddRootRequest val = (AddRootRequest)obj;
            if (this != null) {
                if ((AddRootRequest)obj != null) {
                    int num = string.CompareOrdinal(RootPath, val.RootPath);
                    if (num != 0)
                        return num;

                    bool flag = IsRecursive;
                    bool flag2 = val.IsRecursive;
                    return (flag ? 1 : 0) - (flag2 ? 1 : 0);
                }

                return 1;
            }
            return ((AddRootRequest)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// Folds IsRecursive in first and the path second, using unchecked int arithmetic that
        /// wraps on overflow. After the first step, a recursive request holds -1640531527 + 1 =
        /// -1640531526.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                num = (-1640531527 + ((IsRecursive ? 1 : 0) + ((num << 6) + (num >> 2))));
                // A null path contributes 0 instead of throwing. The path uses the string's own
                // GetHashCode, so comp does not affect this hash.
                string? obj = RootPath;
                int num2 = (-1640531527 + ((obj != null) ? ((object)obj).GetHashCode() : 0));
                num = (num2 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// comp is not used; equality is ordinal string equality on the path, then a match on the
        /// recursive flag.
        /// </summary>
        public bool Equals(AddRootRequest obj, IEqualityComparer comp)
        {
            if (this != null) {
                if (obj == null)
                    return false;
                if (string.Equals(RootPath, obj.RootPath))
                    return IsRecursive == obj.IsRecursive;

                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Arguments that are not AddRootRequest, including null, are unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            AddRootRequest it = this;
            AddRootRequest val = obj as AddRootRequest;
            if (val != null)
                return it.Equals(val, comp);

            return false;
        }

        public bool Equals(AddRootRequest obj)
        {
            if (this != null) {
                if (obj == null)
                    return false;
                if (string.Equals(RootPath, obj.RootPath))
                    return IsRecursive == obj.IsRecursive;

                return false;
            }
            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            AddRootRequest val = obj as AddRootRequest;
            if (val != null)
                return Equals(val);

            return false;
        }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ReorderRootsRequest : IEquatable<ReorderRootsRequest>, IComparable<ReorderRootsRequest>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Paths; element positions matter, because comparison and equality match
        /// the arrays index by index.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] OrderedPaths;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string[] Paths {
            [DebuggerNonUserCode]
            get {
                return OrderedPaths;
            }
            [DebuggerNonUserCode]
            set {
                OrderedPaths = value;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ReorderRootsRequest))]
        public ReorderRootsRequest(string[] paths)
        {
            // Keeps the caller's array reference, so changes made to it after construction change
            // this request.
            OrderedPaths = paths;
        }

        public ReorderRootsRequest()
        {
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ReorderRootsRequest, string>, Unit, string, string, ReorderRootsRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares the Paths arrays with F# generic comparison. A null argument sorts before this
        /// instance.
        /// </summary>
        public int CompareTo(ReorderRootsRequest obj)
        {
            if (this != null) {
                if (obj != null)
                    return HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, OrderedPaths, obj.OrderedPaths);

                return 1;
            }
            return (obj == null) ? 0 : (-1);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ReorderRootsRequest)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            ReorderRootsRequest val = (ReorderRootsRequest)obj;
            if (this != null) {
                if ((ReorderRootsRequest)obj != null)
                    return HashCompare.GenericComparisonWithComparerIntrinsic(comp, OrderedPaths, val.OrderedPaths);

                return 1;
            }
            return ((ReorderRootsRequest)obj != null) ? (-1) : 0;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                // Same single-field pattern as LibrarySettingsResponse: the constant plus the F#
                // structural hash of the paths array.
                num = (-1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, OrderedPaths) + ((num << 6) + (num >> 2))));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Element-by-element equality with the supplied comparer, so two requests listing the same
        /// paths in a different order are unequal.
        /// </summary>
        public bool Equals(ReorderRootsRequest obj, IEqualityComparer comp)
        {
            if (this != null)
                return (obj != null) && HashCompare.GenericEqualityWithComparerIntrinsic(comp, OrderedPaths, obj.OrderedPaths);

            return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            ReorderRootsRequest val = obj as ReorderRootsRequest;
            if (val != null)
                return Equals(val, comp);

            return false;
        }

        /// <summary>
        /// Uses F#'s default element-by-element equality on the arrays.
        /// </summary>
        public bool Equals(ReorderRootsRequest obj)
        {
            if (this != null) {
                if (obj != null)
                    return HashCompare.GenericEqualityERIntrinsic(OrderedPaths, obj.OrderedPaths);

                return false;
            }
            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            ReorderRootsRequest val = obj as ReorderRootsRequest;
            if (val != null)
                return Equals(val);

            return false;
        }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FoldUpRequest : IEquatable<FoldUpRequest>, IComparable<FoldUpRequest>, IStructuralEquatable, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing field for Ancestor; it can be null when the parameterless constructor is used.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string AncestorPath;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Ancestor {
            [DebuggerNonUserCode]
            get {
                return AncestorPath;
            }
            [DebuggerNonUserCode]
            set {
                AncestorPath = value;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FoldUpRequest))]
        public FoldUpRequest(string ancestor)
        {
            AncestorPath = ancestor;
        }

        public FoldUpRequest()
        {
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<FoldUpRequest, string>, Unit, string, string, FoldUpRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A single-field ordinal comparison, where a null ancestor sorts before any non-null one.
        /// </summary>
        public int CompareTo(FoldUpRequest obj)
        {
            if (this != null) {
                if (obj != null) {
                    return string.CompareOrdinal(AncestorPath, obj.AncestorPath);
                }

                return 1;
            }
            return (obj == null) ? 0 : (-1);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((FoldUpRequest)obj);
        }

        /// <summary>
        /// comp is not needed because the only field is a string compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            FoldUpRequest val = (FoldUpRequest)obj;
            if (this != null) {
                if ((FoldUpRequest)obj != null)
                    return string.CompareOrdinal(AncestorPath, val.AncestorPath);

                return 1;
            }
            return ((FoldUpRequest)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// With num at 0 the result is the constant plus the string hash. A null ancestor therefore
        /// hashes to exactly -1640531527.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null) {
                int num = 0;
                string? obj = AncestorPath;
                int num2 = (-1640531527 + ((obj != null) ? ((object)obj).GetHashCode() : 0));
                num = (num2 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ordinal string equality on the ancestor; comp is ignored, and a null argument is
        /// unequal.
        /// </summary>
        public bool Equals(FoldUpRequest obj, IEqualityComparer comp)
        {
            if (this != null)
                return (obj != null) && string.Equals(AncestorPath, obj.AncestorPath);

            return obj == null;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            FoldUpRequest it = this;
            FoldUpRequest val = obj as FoldUpRequest;
            if (val != null)
                return it.Equals(val, comp);

            return false;
        }

        public bool Equals(FoldUpRequest obj)
        {
            if (this != null)
                return (obj != null) && string.Equals(AncestorPath, obj.AncestorPath);

            return obj == null;
        }

        /// <summary>
        /// Falls back to false for null or any other type, and otherwise uses the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            FoldUpRequest val = obj as FoldUpRequest;
            if (val != null)
                return Equals(val);

            return false;
        }
    }
}
