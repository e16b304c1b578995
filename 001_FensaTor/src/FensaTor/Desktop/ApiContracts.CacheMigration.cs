/*
 * Defines the data shapes for performance settings, cache location changes, cache migration
 * progress and local stack requests, as F# record types with mutable properties. Each record type
 * supports structural equality, hashing, ordering and "%+A" text formatting. Ordering compares
 * fields lexicographically in declaration order: a negative or positive result stops the walk and
 * a zero moves to the next field. Some types compare their leading fields inline and hand the rest
 * to ApiContracts helpers such as CompareSettingsRequests, EqualsSettingsRequest and
 * GetSettingsRequestHashCode. CacheLocationChangeRequest and CacheMigrationStatus do all of their
 * equality checks inline.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class ApiContracts
{
    public sealed partial class PerformanceSettingsRequest : IEquatable<PerformanceSettingsRequest>, IStructuralEquatable, IComparable<PerformanceSettingsRequest>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Properties with CompilationMapping indices 10 through 17 continue the record's field
        /// order after the ten values the constructor stores first. The index is what F# reflection
        /// uses to order record fields, so it must stay in step with the constructor's parameter
        /// order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public int StackJobConcurrency
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.stackJobConcurrency;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.stackJobConcurrency = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public int StackComputeReserve
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.stackComputeReserve;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.stackComputeReserve = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public int ViewerComputeReserve
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.viewerComputeReserve;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.viewerComputeReserve = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public int AlignmentEvalConcurrency
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.alignmentEvalConcurrency;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.alignmentEvalConcurrency = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public long StackTileCacheBudgetBytes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.stackTileCacheBudgetBytes;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.stackTileCacheBudgetBytes = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public long StackMemoryBudgetBytes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.stackMemoryBudgetBytes;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.stackMemoryBudgetBytes = value;
            }
        }

        /// <summary>
        /// Holds null when the object comes from the parameterless constructor and nothing sets it
        /// afterwards.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public string TelemetryConnectionString
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.telemetryConnectionString;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.telemetryConnectionString = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public bool TelemetryEnabled
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.telemetryEnabled;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.telemetryEnabled = value;
            }
        }

        /// <summary>
        /// Stores all eighteen values in parameter order. The first ten go through the
        /// ReadConcurrency2 to DriveEvictTargetBytes2 members, and the last eight go straight into
        /// the backing fields of the properties above. No range or null checks are made, so zero,
        /// negative or null values are kept as given.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency((System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(ApiContracts.PerformanceSettingsRequest))]
        public PerformanceSettingsRequest(int readConcurrency, int computeConcurrency, int scanConcurrency, long inFlightMemoryBudgetBytes, long cacheByteCap, long cacheEvictHeadroomBytes, double sheddingWindowSeconds, string cacheLocation, long driveMinFreeBytes, long driveEvictTargetBytes, int stackJobConcurrency, int stackComputeReserve, int viewerComputeReserve, int alignmentEvalConcurrency, long stackTileCacheBudgetBytes, long stackMemoryBudgetBytes, string telemetryConnectionString, bool telemetryEnabled)
        {
            this.ReadConcurrency2 = readConcurrency;
            this.ComputeConcurrency2 = computeConcurrency;
            this.ScanConcurrency2 = scanConcurrency;
            this.InFlightMemoryBudgetBytes2 = inFlightMemoryBudgetBytes;
            this.CacheByteCap2 = cacheByteCap;
            this.CacheEvictHeadroomBytes2 = cacheEvictHeadroomBytes;
            this.SheddingWindowSeconds2 = sheddingWindowSeconds;
            this.CacheLocation2 = cacheLocation;
            this.DriveMinFreeBytes2 = driveMinFreeBytes;
            this.DriveEvictTargetBytes2 = driveEvictTargetBytes;
            this.stackJobConcurrency = stackJobConcurrency;
            this.stackComputeReserve = stackComputeReserve;
            this.viewerComputeReserve = viewerComputeReserve;
            this.alignmentEvalConcurrency = alignmentEvalConcurrency;
            this.stackTileCacheBudgetBytes = stackTileCacheBudgetBytes;
            this.stackMemoryBudgetBytes = stackMemoryBudgetBytes;
            this.telemetryConnectionString = telemetryConnectionString;
            this.telemetryEnabled = telemetryEnabled;
        }

        /// <summary>
        /// Leaves every value at its default (zero, false or null). The CLIMutable attribute needs
        /// this constructor so serializers can create the object and then fill it through the
        /// setters.
        /// </summary>
        public PerformanceSettingsRequest()
        {

        }

        /// <summary>
        /// Renders the whole record with F#'s structured "%+A" formatter, which walks every field,
        /// so the output grows with the record.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PerformanceSettingsRequest, string>, Unit, string, string, PerformanceSettingsRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by ReadConcurrency2, then by ComputeConcurrency2, and only when both are equal
        /// lets ApiContracts.CompareSettingsRequests decide from the remaining fields. A null
        /// argument gives 1, so null sorts before any instance.
        /// </summary>
        public int CompareTo(PerformanceSettingsRequest obj)
        {
            if (this != null)
            {
                if ((PerformanceSettingsRequest)obj != null)
                {
                    int result;
                    int value = this.ReadConcurrency2;
                    // Because the conditional operator binds more loosely than the minus, this
                    // reads as value > other ? 1 : -(value < other ? 1 : 0). For example, 3
                    // against 5 gives -1, 5 against 3 gives 1, and 4 against 4 gives 0. This
                    // avoids subtraction, which could overflow for extreme int values.
                    value = value > ((PerformanceSettingsRequest)obj).ReadConcurrency2 ? 1 : 0 - (value < ((PerformanceSettingsRequest)obj).ReadConcurrency2 ? 1 : 0);
                    result = value;
                    // A negative result returns at once, a positive one returns in the inner
                    // branch, and only zero falls through to the next field.
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        int left = this.ComputeConcurrency2;
                        int right = ((PerformanceSettingsRequest)obj).ComputeConcurrency2;
                        value = left > right ? 1 : 0 - (left < right ? 1 : 0);
                        result = value;
                        if (result >= 0)
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            // The helper receives both records and a null third argument.
                            // Everything after the two leading fields is ordered there.
                            return ApiContracts.CompareSettingsRequests(this, (PerformanceSettingsRequest)obj, null);
                        }
                        return result;
                    }
                    return result;
                }
                return 1;
            }
            if ((PerformanceSettingsRequest)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when obj is some other type, while a null
        /// obj passes through and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((PerformanceSettingsRequest)obj);
        }

        /// <summary>
        /// Same ordering as the typed overload. The two leading int fields are compared directly,
        /// and only the rest goes through CompareSettingsRequestsWithComparer, which is handed
        /// comp. The cast at the top throws for a foreign type, before any field is read.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            PerformanceSettingsRequest other = (PerformanceSettingsRequest)obj;
            if (this != null)
            {
                if ((PerformanceSettingsRequest)obj != null)
                {
                    int result;
                    int value = this.ReadConcurrency2;
                    value = value > other.ReadConcurrency2 ? 1 : 0 - (value < other.ReadConcurrency2 ? 1 : 0);
                    result = value;
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        int left = this.ComputeConcurrency2;
                        int right = other.ComputeConcurrency2;
                        value = left > right ? 1 : 0 - (left < right ? 1 : 0);
                        result = value;
                        if (result >= 0)
                        {
                            if (result > 0)
                            {
                                return result;
                            }
                            return ApiContracts.CompareSettingsRequestsWithComparer(comp, this, ((PerformanceSettingsRequest)obj), null);
                        }
                        return result;
                    }
                    return result;
                }
                return 1;
            }
            if ((PerformanceSettingsRequest)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The hash is computed by ApiContracts.GetSettingsRequestHashCode from comp and this
        /// record. Keep that helper in agreement with EqualsSettingsRequest, so equal records
        /// always hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return ApiContracts.GetSettingsRequestHashCode(comp, this, null);
            }
            return 0;
        }

        /// <summary>
        /// Routes through the structural overload with F#'s generic equality comparer, so both hash
        /// paths give the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equality of two non-null records is decided by ApiContracts.EqualsSettingsRequest, which
        /// is called with a null third argument. A null obj is never equal to an instance.
        /// </summary>
        public bool Equals(PerformanceSettingsRequest obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return ApiContracts.EqualsSettingsRequest(this, obj, null);
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// The as-cast makes a null or differently typed obj return false rather than throw, unlike
        /// the CompareTo(object) overloads.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            PerformanceSettingsRequest self = this;
            PerformanceSettingsRequest other = obj as PerformanceSettingsRequest;
            if (other != null)
            {
                return self.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Same null handling as the comparer overload, but equality of two non-null records is
        /// decided by ApiContracts.EqualsSettingsRequestDefault.
        /// </summary>
        public bool Equals(PerformanceSettingsRequest obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return ApiContracts.EqualsSettingsRequestDefault(this, obj, null);
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Overrides object equality so collections and dictionaries use field-by-field comparison
        /// instead of reference identity.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            PerformanceSettingsRequest other = obj as PerformanceSettingsRequest;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Carries a requested new cache location and a mode string. Both are compared, hashed and
    /// checked for equality entirely inline, without ApiContracts helpers.
    /// </summary>
    [System.Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CacheLocationChangeRequest : IEquatable<CacheLocationChangeRequest>, IStructuralEquatable, IComparable<CacheLocationChangeRequest>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal and hidden from the debugger, so the debugger shows the
        /// NewLocation and Mode properties instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string newLocation;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string mode;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string NewLocation
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.newLocation;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.newLocation = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Mode
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.mode;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.mode = value;
            }
        }

        /// <summary>
        /// Stores both strings as given. Null is accepted, and an empty string is kept as it is.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency((System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(ApiContracts.CacheLocationChangeRequest))]
        public CacheLocationChangeRequest(string newLocation, string mode)
        {
            this.newLocation = newLocation;
            this.mode = mode;
        }

        /// <summary>
        /// Leaves both strings null for serializers that set properties after construction.
        /// </summary>
        public CacheLocationChangeRequest()
        {

        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CacheLocationChangeRequest, string>, Unit, string, string, CacheLocationChangeRequest>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by newLocation, then by mode. A null argument returns 1, so null sorts first.
        /// </summary>
        public int CompareTo(CacheLocationChangeRequest obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int result;
                    // The comparison is ordinal, working on UTF-16 code units with no culture or
                    // case folding. For example, "C:\x" sorts before "c:\x" because 'C' (67) is
                    // less than 'c' (99), and a null string sorts before any non-null one.
                    result = string.CompareOrdinal(this.newLocation, obj.newLocation);
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        return string.CompareOrdinal(this.mode, obj.mode);
                    }
                    return result;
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
            return CompareTo((CacheLocationChangeRequest)obj);
        }

        /// <summary>
        /// Gives the same ordering as the typed overload. The comp argument is not consulted,
        /// because both fields are plain strings compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            CacheLocationChangeRequest other = (CacheLocationChangeRequest)obj;
            if (this != null)
            {
                if ((CacheLocationChangeRequest)obj != null)
                {
                    int result = string.CompareOrdinal(this.newLocation, other.newLocation);
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        return string.CompareOrdinal(this.mode, other.mode);
                    }
                    return result;
                }
                return 1;
            }
            if ((CacheLocationChangeRequest)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds mode first and then newLocation into a running value, so swapping the two field
        /// values generally changes the hash. A null string contributes 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                // On this first step hash is 0, so the shift term is 0 and the result is the
                // constant plus the hash of mode. The next line then adds the hash of newLocation
                // and (h << 6) + (h >> 2) of that intermediate value.
                hash = -1640531527 + ((this.mode is null) ? 0 : this.mode.GetHashCode()) + ((hash << 6) + (hash >> 2));
                // string.GetHashCode is randomized per process on modern .NET, so this value must
                // not be stored or compared across runs.
                hash = -1640531527 + ((this.newLocation is null) ? 0 : this.newLocation.GetHashCode()) + ((hash << 6) + (hash >> 2));
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Uses the same computation as the structural overload, since comp plays no part in it.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Both fields are compared with string.Equals, which is ordinal and case-sensitive, so
        /// comp does not change the outcome. A mismatch in newLocation returns false without
        /// checking mode.
        /// </summary>
        public bool Equals(CacheLocationChangeRequest obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.newLocation, obj.newLocation))
                    {
                        return string.Equals(this.mode, obj.mode);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// A null or foreign obj returns false. Otherwise the typed overload does the field checks.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            CacheLocationChangeRequest self = this;
            CacheLocationChangeRequest other = obj as CacheLocationChangeRequest;
            if (other != null)
            {
                return self.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Gives the same result as the comparer overload: both strings must match ordinally, and
        /// two null strings count as equal.
        /// </summary>
        public bool Equals(CacheLocationChangeRequest obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.newLocation, obj.newLocation))
                    {
                        return string.Equals(this.mode, obj.mode);
                    }
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Object-level equality is field-by-field, which keeps it consistent with the hash built
        /// from the same two strings.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            CacheLocationChangeRequest other = obj as CacheLocationChangeRequest;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    /// <summary>
    /// Reports a cache migration as a state, a mode, a target location, two byte counts and an
    /// optional error text. Equality checks all six fields inline, while ordering and hashing rely
    /// partly on ApiContracts helpers.
    /// </summary>
    [System.Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CacheMigrationStatus : IEquatable<CacheMigrationStatus>, IStructuralEquatable, IComparable<CacheMigrationStatus>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// All six backing fields are internal and mutable through the public setters.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string state;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string mode;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string newLocation;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal long copiedBytes;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal long totalBytes;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string error;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string State
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.state;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.state = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Mode
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.mode;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.mode = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string NewLocation
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.newLocation;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.newLocation = value;
            }
        }

        /// <summary>
        /// CopiedBytes and TotalBytes are independent longs. Nothing here forces CopiedBytes to
        /// stay at or below TotalBytes, or either one to be non-negative.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public long CopiedBytes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.copiedBytes;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.copiedBytes = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public long TotalBytes
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.totalBytes;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.totalBytes = value;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string Error
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.error;
            }
            [System.Diagnostics.DebuggerNonUserCode]
            set
            {
                this.error = value;
            }
        }

        /// <summary>
        /// Stores all six values unchecked. A null error is kept as null.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency((System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(ApiContracts.CacheMigrationStatus))]
        public CacheMigrationStatus(string state, string mode, string newLocation, long copiedBytes, long totalBytes, string error)
        {
            this.state = state;
            this.mode = mode;
            this.newLocation = newLocation;
            this.copiedBytes = copiedBytes;
            this.totalBytes = totalBytes;
            this.error = error;
        }

        /// <summary>
        /// Defaults are null strings and zero byte counts, for serializers that fill the properties
        /// afterwards.
        /// </summary>
        public CacheMigrationStatus()
        {

        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<CacheMigrationStatus, string>, Unit, string, string, CacheMigrationStatus>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares state and then mode ordinally, with a negative result at either step returning
        /// at once. A null argument gives 1.
        /// </summary>
        public int CompareTo(CacheMigrationStatus obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int result;
                    result = string.CompareOrdinal(this.state, obj.state);
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        int modeResult = string.CompareOrdinal(this.mode, obj.mode);
                        result = modeResult;
                        if (result >= 0)
                        {
                            // Reached when mode compared equal or greater. The helper receives
                            // modeResult and decides the final order, taking the remaining fields
                            // into account.
                            return ApiContracts.CompareCacheMigrationStatuses(this, obj, modeResult, null);
                        }
                        return result;
                    }
                    return result;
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
            return CompareTo((CacheMigrationStatus)obj);
        }

        /// <summary>
        /// After state compares equal, this overload does not compare mode itself. It leaves
        /// everything else to CompareCacheMigrationStatusesDefault, and comp is not passed on. The
        /// initial cast throws for a foreign type.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            CacheMigrationStatus other = (CacheMigrationStatus)obj;
            if (this != null)
            {
                if ((CacheMigrationStatus)obj != null)
                {
                    int result = string.CompareOrdinal(this.state, other.state);
                    if (result >= 0)
                    {
                        if (result > 0)
                        {
                            return result;
                        }
                        return ApiContracts.CompareCacheMigrationStatusesDefault(this, other, null);
                    }
                    return result;
                }
                return 1;
            }
            if ((CacheMigrationStatus)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The hash comes entirely from ApiContracts.GetCacheMigrationStatusHashCode. comp is not
        /// handed to it.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return ApiContracts.GetCacheMigrationStatusHashCode(this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the fields in declaration order: state, mode, newLocation, copiedBytes,
        /// totalBytes, then error. It stops at the first mismatch. Strings match ordinally, and two
        /// nulls match each other.
        /// </summary>
        public bool Equals(CacheMigrationStatus obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.state, obj.state))
                    {
                        if (string.Equals(this.mode, obj.mode))
                        {
                            if (string.Equals(this.newLocation, obj.newLocation))
                            {
                                if (this.copiedBytes == obj.copiedBytes)
                                {
                                    if (this.totalBytes == obj.totalBytes)
                                    {
                                        return string.Equals(this.error, obj.error);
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
            return obj == null;
        }

        /// <summary>
        /// The as-cast turns a null or differently typed obj into false before any field is read.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            CacheMigrationStatus self = this;
            CacheMigrationStatus other = obj as CacheMigrationStatus;
            if (other != null)
            {
                return self.Equals(other, comp);
            }
            return false;
        }

        public bool Equals(CacheMigrationStatus obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.state, obj.state))
                    {
                        if (string.Equals(this.mode, obj.mode))
                        {
                            if (string.Equals(this.newLocation, obj.newLocation))
                            {
                                if (this.copiedBytes == obj.copiedBytes)
                                {
                                    if (this.totalBytes == obj.totalBytes)
                                    {
                                        return string.Equals(this.error, obj.error);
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
            return obj == null;
        }

        /// <summary>
        /// Object equality reuses the typed field-by-field check, so every one of the six fields
        /// must match.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            CacheMigrationStatus other = obj as CacheMigrationStatus;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }

    [System.Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class LocalStackRequest : IEquatable<LocalStackRequest>, IStructuralEquatable, IComparable<LocalStackRequest>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Holds the request's values in internal fields hidden from the debugger. Paths2 is an
        /// array of strings and all the others are single strings, and none of them is given a
        /// value in this declaration.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string[] Paths2;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Path3;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Source;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Target;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Kind2;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Tag;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Label;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string Description;
    }
}
