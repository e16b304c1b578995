/*
 * Defines the two records that carry performance, cache, drive, stack and telemetry settings
 * across the desktop API: PerformanceSettingsResponse for values read back, and
 * PerformanceSettingsRequest for values sent in. Both are F# record types marked CLIMutable, so
 * each has a parameterless constructor and settable properties that a serializer can fill, and
 * every property simply reads or writes one backing field. The response also holds
 * ResolvedStackMemoryBudgetBytes and OverriddenByEnv, which the request has no field for.
 * Equality, ordering and hashing on the response check its first two fields inline and call shared
 * helpers on ApiContracts for the rest, so these methods and those helpers must change together
 * when a field is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
  public static partial class ApiContracts
  {
    /// <summary>
    /// Read-side settings record. Serializable and CLIMutable let serializers build it empty and
    /// fill it through the setters, and the RecordType mapping lets F# reflection treat it as a
    /// record with twenty ordered fields.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CLIMutable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class PerformanceSettingsResponse : global::System.IEquatable<PerformanceSettingsResponse>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PerformanceSettingsResponse>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Backing fields are hidden from the debugger's variable view, so a debugger shows the
      /// public properties instead. The constructor fills them and the equality and ordering code
      /// reads them directly, skipping the properties.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int readConcurrency;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int computeConcurrency;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int scanConcurrency;

      /// <summary>
      /// Byte budgets use long because real sizes can pass the int range: 4 GiB is 4,294,967,296
      /// bytes, above int.MaxValue of 2,147,483,647.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long inFlightMemoryBudgetBytes;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long cacheByteCap;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long cacheEvictHeadroomBytes;

      /// <summary>
      /// A double, so the window can hold a fractional number of seconds such as 0.5, unlike the
      /// integer settings around it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal double sheddingWindowSeconds;

      /// <summary>
      /// Reference field with no default: it stays null when the parameterless constructor is used
      /// and nothing sets it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string cacheLocation;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long driveMinFreeBytes;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long driveEvictTargetBytes;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int stackJobConcurrency;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int stackComputeReserve;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int viewerComputeReserve;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int alignmentEvalConcurrency;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long stackTileCacheBudgetBytes;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long stackMemoryBudgetBytes;

      /// <summary>
      /// Has no counterpart in PerformanceSettingsRequest, so this value appears only on the
      /// response side.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long resolvedStackMemoryBudgetBytes;

      /// <summary>
      /// The constructor and setter store the caller's array reference as is, so later changes to
      /// that array show up in this record; it is null until set.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string[] overriddenByEnv;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string telemetryConnectionString;

      /// <summary>
      /// Defaults to false when the record is built through the parameterless constructor.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool telemetryEnabled;

      /// <summary>
      /// The Field index gives this property's position in the record; indices run 0 to 19 in
      /// declaration order and match the constructor's parameter order.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public int ReadConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.readConcurrency;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.readConcurrency = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public int ComputeConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.computeConcurrency;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.computeConcurrency = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public int ScanConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.scanConcurrency;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.scanConcurrency = value;
        }
      }

      /// <summary>
      /// Like the other byte settings, this is a plain long with no range check, so zero or
      /// negative values are stored unchanged.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public long InFlightMemoryBudgetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.inFlightMemoryBudgetBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.inFlightMemoryBudgetBytes = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public long CacheByteCap
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.cacheByteCap;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.cacheByteCap = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public long CacheEvictHeadroomBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.cacheEvictHeadroomBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.cacheEvictHeadroomBytes = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public double SheddingWindowSeconds
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.sheddingWindowSeconds;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.sheddingWindowSeconds = value;
        }
      }

      /// <summary>
      /// The setter accepts null and empty strings without checks; any path rules are left to the
      /// code that reads this value.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      public string CacheLocation
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.cacheLocation;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.cacheLocation = value;
        }
      }

      /// <summary>
      /// Together with DriveEvictTargetBytes, this is one of two drive byte limits; both are stored
      /// without checking how they relate to each other.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      public long DriveMinFreeBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.driveMinFreeBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.driveMinFreeBytes = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
      public long DriveEvictTargetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.driveEvictTargetBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.driveEvictTargetBytes = value;
        }
      }

      /// <summary>
      /// Indices 10 to 19 cover the stack, viewer, alignment and telemetry settings; the request
      /// type declares fields with matching names for these.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
      public int StackJobConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.stackJobConcurrency;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.stackJobConcurrency = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
      public int StackComputeReserve
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.stackComputeReserve;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.stackComputeReserve = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
      public int ViewerComputeReserve
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.viewerComputeReserve;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.viewerComputeReserve = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
      public int AlignmentEvalConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.alignmentEvalConcurrency;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.alignmentEvalConcurrency = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
      public long StackTileCacheBudgetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.stackTileCacheBudgetBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.stackTileCacheBudgetBytes = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
      public long StackMemoryBudgetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.stackMemoryBudgetBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.stackMemoryBudgetBytes = value;
        }
      }

      /// <summary>
      /// Sits between StackMemoryBudgetBytes and OverriddenByEnv in field order; adding or moving a
      /// field shifts every later index.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
      public long ResolvedStackMemoryBudgetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.resolvedStackMemoryBudgetBytes;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.resolvedStackMemoryBudgetBytes = value;
        }
      }

      /// <summary>
      /// The getter returns the stored array itself, so a caller that writes into it changes this
      /// record.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
      public string[] OverriddenByEnv
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.overriddenByEnv;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.overriddenByEnv = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
      public string TelemetryConnectionString
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.telemetryConnectionString;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.telemetryConnectionString = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
      public bool TelemetryEnabled
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.telemetryEnabled;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.telemetryEnabled = value;
        }
      }

      /// <summary>
      /// Copies each argument into its field in the same order as the Field indices, with no
      /// validation. DynamicDependency keeps this type's public and non-public fields and
      /// properties from being trimmed, which reflection-based serializers rely on.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse))]
      public PerformanceSettingsResponse(int readConcurrency, int computeConcurrency, int scanConcurrency, long inFlightMemoryBudgetBytes, long cacheByteCap, long cacheEvictHeadroomBytes, double sheddingWindowSeconds, string cacheLocation, long driveMinFreeBytes, long driveEvictTargetBytes, int stackJobConcurrency, int stackComputeReserve, int viewerComputeReserve, int alignmentEvalConcurrency, long stackTileCacheBudgetBytes, long stackMemoryBudgetBytes, long resolvedStackMemoryBudgetBytes, string[] overriddenByEnv, string telemetryConnectionString, bool telemetryEnabled)
      {
        this.readConcurrency = readConcurrency;
        this.computeConcurrency = computeConcurrency;
        this.scanConcurrency = scanConcurrency;
        this.inFlightMemoryBudgetBytes = inFlightMemoryBudgetBytes;
        this.cacheByteCap = cacheByteCap;
        this.cacheEvictHeadroomBytes = cacheEvictHeadroomBytes;
        this.sheddingWindowSeconds = sheddingWindowSeconds;
        this.cacheLocation = cacheLocation;
        this.driveMinFreeBytes = driveMinFreeBytes;
        this.driveEvictTargetBytes = driveEvictTargetBytes;
        this.stackJobConcurrency = stackJobConcurrency;
        this.stackComputeReserve = stackComputeReserve;
        this.viewerComputeReserve = viewerComputeReserve;
        this.alignmentEvalConcurrency = alignmentEvalConcurrency;
        this.stackTileCacheBudgetBytes = stackTileCacheBudgetBytes;
        this.stackMemoryBudgetBytes = stackMemoryBudgetBytes;
        this.resolvedStackMemoryBudgetBytes = resolvedStackMemoryBudgetBytes;
        this.overriddenByEnv = overriddenByEnv;
        this.telemetryConnectionString = telemetryConnectionString;
        this.telemetryEnabled = telemetryEnabled;
      }

      /// <summary>
      /// Leaves ints, longs and the double at zero, strings and the array at null, and
      /// TelemetryEnabled at false. Serializers use this before calling the setters.
      /// </summary>
      public PerformanceSettingsResponse()
      {
      }

      /// <summary>
      /// Formats with F# "%+A", which prints the record as a structured list of named fields, so
      /// adding a field changes this output.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse>("%+A")).Invoke(this);
      }

      /// <summary>
      /// A non-null argument leads to CompareSettingsResponseDefault, which decides the order from
      /// the fields. A null argument gives 1, so null sorts ahead of any instance.
      /// </summary>
      public int CompareTo(PerformanceSettingsResponse obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return global::FensaTor.Desktop.ApiContracts.CompareSettingsResponseDefault(this, obj, null);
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
      /// Casts before comparing: another type throws InvalidCastException, while null casts to a
      /// null reference and gives 1 through the typed overload.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse)obj);
      }

      /// <summary>
      /// The IStructuralComparable path passes the caller's comparer to
      /// CompareSettingsResponseWithComparer, so nested values follow that comparer rather than the
      /// default one. The cast here throws on a foreign type just as in CompareTo(object).
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        PerformanceSettingsResponse a = (global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse)obj;
        if (this != null)
        {
          if (a != null)
          {
            return global::FensaTor.Desktop.ApiContracts.CompareSettingsResponseWithComparer(comp, this, a, null);
          }
          return 1;
        }
        if (a != null)
        {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Uses the given comparer through GetSettingsResponseHashCode. It must stay consistent with
      /// Equals(object, IEqualityComparer) so that records that compare equal hash alike.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          return global::FensaTor.Desktop.ApiContracts.GetSettingsResponseHashCode(comp, this, null);
        }
        return 0;
      }

      /// <summary>
      /// Calls the comparer overload with F#'s generic equality comparer, so default hashing and
      /// structural hashing go through the same helper.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// A null argument gives false. Otherwise readConcurrency is checked first, then
      /// computeConcurrency, and only if both match does EqualsSettingsResponseWithComparer run
      /// with the caller's comparer; read concurrency 4 against 8, for example, returns false
      /// without calling the helper.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (this.readConcurrency == obj.readConcurrency)
            {
              if (this.computeConcurrency == obj.computeConcurrency)
              {
                return global::FensaTor.Desktop.ApiContracts.EqualsSettingsResponseWithComparer(this, obj, comp, null);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return (obj != null) == false;
      }

      /// <summary>
      /// The "as" cast turns a foreign type or null into null and returns false, where
      /// CompareTo(object) would throw on a foreign type.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        PerformanceSettingsResponse a = this;
        global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse b = obj as global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse;
        if (b != null)
        {
          return a.Equals(b, comp);
        }
        return false;
      }

      /// <summary>
      /// Same early checks as the comparer overload, but the last step calls
      /// EqualsSettingsResponseDefault, so no comparer is passed down.
      /// </summary>
      public bool Equals(PerformanceSettingsResponse obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (this.readConcurrency == obj.readConcurrency)
            {
              if (this.computeConcurrency == obj.computeConcurrency)
              {
                return global::FensaTor.Desktop.ApiContracts.EqualsSettingsResponseDefault(this, obj, null);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return (obj != null) == false;
      }

      /// <summary>
      /// Returns true only for another PerformanceSettingsResponse that passes the typed Equals;
      /// any other type or null gives false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse b = obj as global::FensaTor.Desktop.ApiContracts.PerformanceSettingsResponse;
        if (b != null)
        {
          return this.Equals(b);
        }
        return false;
      }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CLIMutable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class PerformanceSettingsRequest : global::System.IEquatable<PerformanceSettingsRequest>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PerformanceSettingsRequest>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Write-side settings record, a partial class with the same attributes as the response. The
      /// backing fields of its first ten properties carry a 2 suffix, and each property maps to its
      /// field by name, so renaming a field means updating its property too.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int ReadConcurrency2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int ComputeConcurrency2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int ScanConcurrency2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long InFlightMemoryBudgetBytes2;

      /// <summary>
      /// The request byte fields are also longs, so a value such as 8,589,934,592 (8 GiB) fits as
      /// it does on the response side.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long CacheByteCap2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long CacheEvictHeadroomBytes2;

      /// <summary>
      /// A double like the response's field, so fractional seconds carry through unchanged.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal double SheddingWindowSeconds2;

      /// <summary>
      /// No default value: it stays null until the setter or a serializer fills it.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string CacheLocation2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long DriveMinFreeBytes2;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long DriveEvictTargetBytes2;

      /// <summary>
      /// Unlike the first ten fields, these eight keep the lower-case names used in
      /// PerformanceSettingsResponse; no property in this class reads or writes them.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int stackJobConcurrency;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int stackComputeReserve;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int viewerComputeReserve;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int alignmentEvalConcurrency;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long stackTileCacheBudgetBytes;

      /// <summary>
      /// This is the last byte budget field here; the request has no resolved budget field and no
      /// OverriddenByEnv array.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal long stackMemoryBudgetBytes;

      /// <summary>
      /// Stores whatever string is assigned, including null, with no format check.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string telemetryConnectionString;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool telemetryEnabled;

      /// <summary>
      /// Field index 0 matches the response's index 0. Indices 0 to 9 hold the same settings in the
      /// same order in both records, which keeps the two shapes aligned when they are compared.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public int ReadConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.ReadConcurrency2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.ReadConcurrency2 = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public int ComputeConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.ComputeConcurrency2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.ComputeConcurrency2 = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public int ScanConcurrency
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.ScanConcurrency2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.ScanConcurrency2 = value;
        }
      }

      /// <summary>
      /// Reads and writes InFlightMemoryBudgetBytes2 directly, with no range check, so negative
      /// values pass through.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public long InFlightMemoryBudgetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.InFlightMemoryBudgetBytes2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.InFlightMemoryBudgetBytes2 = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public long CacheByteCap
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.CacheByteCap2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.CacheByteCap2 = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public long CacheEvictHeadroomBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.CacheEvictHeadroomBytes2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.CacheEvictHeadroomBytes2 = value;
        }
      }

      /// <summary>
      /// Backed by SheddingWindowSeconds2; a value of 0 or less is stored unchanged.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public double SheddingWindowSeconds
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.SheddingWindowSeconds2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.SheddingWindowSeconds2 = value;
        }
      }

      /// <summary>
      /// Returns null if nothing has been assigned, since CacheLocation2 has no initial value.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      public string CacheLocation
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.CacheLocation2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.CacheLocation2 = value;
        }
      }

      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      public long DriveMinFreeBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.DriveMinFreeBytes2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.DriveMinFreeBytes2 = value;
        }
      }

      /// <summary>
      /// The last mapped property, at index 9, backed by DriveEvictTargetBytes2.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
      public long DriveEvictTargetBytes
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.DriveEvictTargetBytes2;
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set
        {
          this.DriveEvictTargetBytes2 = value;
        }
      }
    }
  }
}
