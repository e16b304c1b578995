/*
 * Holds record types for the API contracts, each with structural equality, hashing and `%+A`
 * printing, and, for the batch request, ordering. The `IEquatable` overloads compare fields with
 * equivalence-relation equality. The `IStructuralEquatable` overloads pass a caller-supplied
 * `IEqualityComparer` down to each field, and the parameterless `GetHashCode` supplies the generic
 * equality comparer so hash and `Equals` agree in dictionaries and sets. Hashes fold fields one at
 * a time through the same shift-and-add step, so the order of fields fixes the value.
 * Parameterless constructors set fields to null or zero, and public setters let serializers fill
 * instances afterwards.
 */
namespace FensaTor.Desktop
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using Microsoft.FSharp.Core;

  public static partial class ApiContracts
  {
    public sealed partial class PutFrameCalibrationRequest : IEquatable<PutFrameCalibrationRequest>, IStructuralEquatable
    {
      /// <summary>
      /// Formats with the F# `%+A` structured printer, which writes the record's fields by name.
      /// The output is for display and logs, not for parsing.
      /// </summary>
      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<
          FSharpFunc<PutFrameCalibrationRequest, string>, 
          Unit, 
          string, 
          string, 
          PutFrameCalibrationRequest
        >("%+A")
      ).Invoke(this);

      /// <summary>
      /// Folds four field hashes into one running value, starting from zero. Each step computes
      /// `-1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2))`. Arithmetic is
      /// unchecked, so sums that overflow wrap around instead of throwing.
      /// </summary>
      public new int GetHashCode(
        IEqualityComparer comp
      ) {
        if (!(this is null) && !(this is null)) {
          int num = 0;
          // `pedestal` goes through the F# generic hash rather than a `SlotBindingDto` method.
          // Because `num` is still 0 here, this step reduces to `-1640531527 + hash(pedestal)`.
          num = -1640531527 + (
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
              comp, 
              pedestal
            ) + ((num << 6) + (num >> 2)));
          // Later steps mix in the previous running value, so swapping the order of `flat`, `dark`
          // and `bias` changes the result. On a negative `num`, `>>` is an arithmetic shift and
          // keeps the sign bit.
          num = -1640531527 + (flat.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (dark.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (bias.GetHashCode(comp) + ((num << 6) + (num >> 2)));

          return num;
        } else {
          return 0;
        }
      }

      /// <summary>
      /// Uses the F# generic equality comparer so the hash matches the comparer-based `Equals`,
      /// which keeps the type usable as a dictionary or set key.
      /// </summary>
      public sealed override int GetHashCode() => GetHashCode(
        LanguagePrimitives.GenericEqualityComparer
      );

      /// <summary>
      /// Checks `bias`, `dark`, `flat` and then `pedestal`, stopping at the first mismatch. This is
      /// the reverse of the hash order, but both cover the same four fields. A null argument yields
      /// false.
      /// </summary>
      public bool Equals(
        PutFrameCalibrationRequest obj, 
        IEqualityComparer comp
      ) {
        if (!(this is null) && !(this is null)) {
          if (!(obj is null)) {
            SlotBindingDto x = bias;
            SlotBindingDto y = obj.bias;

            if (x.Equals(y, comp)) {
              x = dark;
              y = obj.dark;

              if (x.Equals(y, comp)) {
                x = flat;
                y = obj.flat;

                return x.Equals(y, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
                  comp, 
                  pedestal, 
                  obj.pedestal
                );
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return obj is null;
        }
      }

      /// <summary>
      /// Returns false for null or any other type without touching the comparer.
      /// </summary>
      public bool Equals(
        object obj, 
        IEqualityComparer comp
      ) => obj is PutFrameCalibrationRequest request && Equals(request, comp);

      /// <summary>
      /// Uses each binding's own `Equals` and equivalence-relation equality for `pedestal`. Under
      /// that rule a floating NaN equals itself, whereas the comparer overload follows whatever
      /// rule `comp` applies.
      /// </summary>
      public bool Equals(PutFrameCalibrationRequest obj) {
        if (!(this is null) && !(this is null)) {
          if (!(obj is null)) {
            return bias.Equals(obj.bias) && (dark.Equals(obj.dark) && (flat.Equals(
              obj.flat
            ) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
              pedestal, 
              obj.pedestal
            )));
          } else {
            return false;
          }
        } else {
          return obj is null;
        }
      }

      public sealed override bool Equals(object obj) => obj is PutFrameCalibrationRequest request && Equals(request);
    }

    /// <summary>
    /// `CLIMutable` adds the public setters and the parameterless constructor that serializers
    /// need. The record stays sortable through the comparison interfaces.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FrameCalibrationBatchRequest : IEquatable<FrameCalibrationBatchRequest>, IStructuralEquatable, IComparable<FrameCalibrationBatchRequest>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Stores the array reference as given, so later changes to the caller's array show through
      /// this request and change its hash and equality.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string[] artifactIds;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string[] ArtifactIds {
        [DebuggerNonUserCode]
        get { return artifactIds; }
        [DebuggerNonUserCode]
        set { artifactIds = value; }
      }

      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<
          FSharpFunc<FrameCalibrationBatchRequest, string>, 
          Unit, 
          string, 
          string, 
          FrameCalibrationBatchRequest
        >("%+A")
      ).Invoke(this);

      /// <summary>
      /// A null instance sorts before a non-null one, and two nulls compare equal. Otherwise the
      /// arrays are ordered by F# generic comparison using the default generic comparer.
      /// </summary>
      public int CompareTo(
        FrameCalibrationBatchRequest obj
      ) => this is null
        ? ((obj is null) ? 0 : (-1))
        : ((obj is null) ? 1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            LanguagePrimitives.GenericComparer, 
            artifactIds, 
            obj.artifactIds
          ));

      /// <summary>
      /// The cast throws `InvalidCastException` for any other type. A null argument becomes a null
      /// request, and a non-null instance then compares greater with result 1.
      /// </summary>
      public int CompareTo(object obj) => CompareTo((FrameCalibrationBatchRequest)obj);

      public int CompareTo(
        object obj, 
        IComparer comp
      ) {
        // The cast runs before the null checks, so an argument of the wrong type throws whichever
        // branch would follow.
        FrameCalibrationBatchRequest y = (FrameCalibrationBatchRequest)obj;

        if (!(this is null) && !(this is null)) {
          return !(obj is null) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
            comp, 
            artifactIds, 
            y.artifactIds
          ) : 1;
        } else {
          return (!(obj is null)) ? (-1) : 0;
        }
      }

      /// <summary>
      /// `DynamicDependency` keeps this type's fields and properties when trimming, so
      /// reflection-based serializers and `%+A` printing still find them.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FrameCalibrationBatchRequest))]
      public FrameCalibrationBatchRequest(
        string[] artifactIds
      ) => this.artifactIds = artifactIds;

      /// <summary>
      /// Leaves `artifactIds` null. Two such instances are equal and share one hash.
      /// </summary>
      public FrameCalibrationBatchRequest() : this(
        null
      ) {
      }

      public new int GetHashCode(
        IEqualityComparer comp
      ) {
        if (!(this is null) && !(this is null)) {
          int num = 0;
          // A single field makes this `-1640531527 + hash(artifactIds)`. F# generic hashing gives
          // a null array 0, so a null `artifactIds` yields -1640531527.
          num = -1640531527 + (
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
              comp, 
              artifactIds
            ) + ((num << 6) + (num >> 2)));

          return num;
        } else {
          return 0;
        }
      }

      public sealed override int GetHashCode() => GetHashCode(
        LanguagePrimitives.GenericEqualityComparer
      );

      public bool Equals(
        FrameCalibrationBatchRequest obj, 
        IEqualityComparer comp
      ) {
        if (!(this is null) && !(this is null)) {
          // F# generic equality compares arrays element by element, so two distinct arrays with
          // the same ids in the same order are equal. The same ids in another order are not equal.
          return !(obj is null) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
            comp, 
            artifactIds, 
            obj.artifactIds
          );
        } else {
          return obj is null;
        }
      }

      public bool Equals(
        object obj, 
        IEqualityComparer comp
      ) => obj is FrameCalibrationBatchRequest request && Equals(request, comp);

      public bool Equals(FrameCalibrationBatchRequest obj) {
        if (!(this is null) && !(this is null)) {
          // Same element-wise array comparison, using equivalence-relation equality instead of a
          // supplied comparer.
          return !(obj is null) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
            artifactIds, 
            obj.artifactIds
          );
        } else {
          return obj is null;
        }
      }

      public sealed override bool Equals(object obj) => obj is FrameCalibrationBatchRequest request && Equals(request);
    }

    /// <summary>
    /// Pairs a calibration binding with a nullable flag. Null is a third value, distinct from
    /// false, in both equality and hashing.
    /// </summary>
    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FrameCalibrationBatchItemDto : IEquatable<FrameCalibrationBatchItemDto>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FrameCalibrationDto binding;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool? isPreCalibrated;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public FrameCalibrationDto Binding {
        [DebuggerNonUserCode]
        get { return binding; }
        [DebuggerNonUserCode]
        set { binding = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool? IsPreCalibrated {
        [DebuggerNonUserCode]
        get { return isPreCalibrated; }
        [DebuggerNonUserCode]
        set { isPreCalibrated = value; }
      }

      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<
          FSharpFunc<FrameCalibrationBatchItemDto, string>, 
          Unit, 
          string, 
          string, 
          FrameCalibrationBatchItemDto
        >("%+A")
      ).Invoke(this);

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FrameCalibrationBatchItemDto))]
      public FrameCalibrationBatchItemDto(
        FrameCalibrationDto binding, 
        bool? isPreCalibrated
      ) {
        this.binding = binding;
        this.isPreCalibrated = isPreCalibrated;
      }

      /// <summary>
      /// Leaves both `binding` and `isPreCalibrated` null.
      /// </summary>
      public FrameCalibrationBatchItemDto() : this(
        null, 
        null
      ) {
      }

      public new int GetHashCode(
        IEqualityComparer comp
      ) {
        if (!(this is null) && !(this is null)) {
          int num = 0;
          // Hashes `isPreCalibrated` first and then `binding`, mixing the running value as in the
          // other records. The order is part of the resulting value.
          num = -1640531527 + (
            LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
              comp, 
              isPreCalibrated
            ) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (binding.GetHashCode(comp) + ((num << 6) + (num >> 2)));

          return num;
        } else {
          return 0;
        }
      }

      public sealed override int GetHashCode() => GetHashCode(
        LanguagePrimitives.GenericEqualityComparer
      );

      public bool Equals(
        FrameCalibrationBatchItemDto obj, 
        IEqualityComparer comp
      ) {
        if (!(this is null) && !(this is null)) {
          if (!(obj is null)) {
            FrameCalibrationDto x = binding;
            FrameCalibrationDto y = obj.binding;

            // Compares `binding` through its comparer-aware `Equals` first, and only then the flag
            // under `comp`.
            return x.Equals(y, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(
              comp, 
              isPreCalibrated, 
              obj.isPreCalibrated
            );
          } else {
            return false;
          }
        } else {
          return obj is null;
        }
      }

      public bool Equals(
        object obj, 
        IEqualityComparer comp
      ) => obj is FrameCalibrationBatchItemDto dto && Equals(dto, comp);

      public bool Equals(FrameCalibrationBatchItemDto obj) {
        if (!(this is null) && !(this is null)) {
          if (!(obj is null)) {
            // Uses `binding`'s own `Equals` and equivalence-relation equality for the nullable
            // flag.
            return binding.Equals(obj.binding) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
              isPreCalibrated, 
              obj.isPreCalibrated
            );
          } else {
            return false;
          }
        } else {
          return obj is null;
        }
      }

      public sealed override bool Equals(object obj) => obj is FrameCalibrationBatchItemDto dto && Equals(dto);
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class ResolveUnresolvedDto : IEquatable<ResolveUnresolvedDto>, IStructuralEquatable
    {
      /// <summary>
      /// Backs the `SessionDate` property. The constructor's `sessionDate` parameter is stored here
      /// as well.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string frameId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string equipmentGroupId;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string filter;

      /// <summary>
      /// Backs the `Slot` property and the constructor's `slot` parameter.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string detail;

      /// <summary>
      /// A plain `int`, so the default constructor leaves it at 0 rather than null, unlike the
      /// other numeric fields here.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int frameCount;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string criteria;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string instrument;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double? gain;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double? offset;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string readout;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int? xBin;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int? yBin;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double? exposure;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double? setTemp;

      /// <summary>
      /// Reads and writes `frameId`, and `CompilationMapping` index 0 ties it to the first
      /// constructor parameter. Serialized output uses the property name, not the field name.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string SessionDate {
        [DebuggerNonUserCode]
        get { return frameId; }
        [DebuggerNonUserCode]
        set { frameId = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string EquipmentGroupId {
        [DebuggerNonUserCode]
        get { return equipmentGroupId; }
        [DebuggerNonUserCode]
        set { equipmentGroupId = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string Filter {
        [DebuggerNonUserCode]
        get { return filter; }
        [DebuggerNonUserCode]
        set { filter = value; }
      }

      /// <summary>
      /// Reads and writes `detail`, at record position 3.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string Slot {
        [DebuggerNonUserCode]
        get { return detail; }
        [DebuggerNonUserCode]
        set { detail = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public int FrameCount {
        [DebuggerNonUserCode]
        get { return frameCount; }
        [DebuggerNonUserCode]
        set { frameCount = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public string Criteria {
        [DebuggerNonUserCode]
        get { return criteria; }
        [DebuggerNonUserCode]
        set { criteria = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public string Instrument {
        [DebuggerNonUserCode]
        get { return instrument; }
        [DebuggerNonUserCode]
        set { instrument = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public double? Gain {
        [DebuggerNonUserCode]
        get { return gain; }
        [DebuggerNonUserCode]
        set { gain = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public double? Offset {
        [DebuggerNonUserCode]
        get { return offset; }
        [DebuggerNonUserCode]
        set { offset = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public string Readout {
        [DebuggerNonUserCode]
        get { return readout; }
        [DebuggerNonUserCode]
        set { readout = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public int? XBin {
        [DebuggerNonUserCode]
        get { return xBin; }
        [DebuggerNonUserCode]
        set { xBin = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 11)]
      public int? YBin {
        [DebuggerNonUserCode]
        get { return yBin; }
        [DebuggerNonUserCode]
        set { yBin = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 12)]
      public double? Exposure {
        [DebuggerNonUserCode]
        get { return exposure; }
        [DebuggerNonUserCode]
        set { exposure = value; }
      }

      [CompilationMapping(SourceConstructFlags.Field, 13)]
      public double? SetTemp {
        [DebuggerNonUserCode]
        get { return setTemp; }
        [DebuggerNonUserCode]
        set { setTemp = value; }
      }

      public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<
          FSharpFunc<ResolveUnresolvedDto, string>, 
          Unit, 
          string, 
          string, 
          ResolveUnresolvedDto
        >("%+A")
      ).Invoke(this);

      /// <summary>
      /// A null instance hashes to 0. Otherwise the work goes to `ComputeResolveUnresolvedHash`
      /// with the comparer, this instance and null.
      /// </summary>
      public new int GetHashCode(
        IEqualityComparer comp
      ) => this is null
        ? 0
        : ComputeResolveUnresolvedHash(comp, this, null);

      public sealed override int GetHashCode() => GetHashCode(
        LanguagePrimitives.GenericEqualityComparer
      );

      /// <summary>
      /// Compares `SessionDate`, `EquipmentGroupId`, `Filter`, `Slot` and `FrameCount` directly,
      /// using ordinal `string.Equals` and `int ==`, without consulting `comp`. Only when all five
      /// match does it call `ResolveUnresolvedEquals` with both records, `comp` and null. A null
      /// argument yields false.
      /// </summary>
      public bool Equals(
        ResolveUnresolvedDto obj, 
        IEqualityComparer comp
      ) => !(this is null) && !(this is null)
        ? !(obj is null) && (string.Equals(frameId, obj.frameId) && (string.Equals(equipmentGroupId, obj.equipmentGroupId) && (string.Equals(filter, obj.filter) && (string.Equals(detail, obj.detail) && (frameCount == obj.frameCount && ResolveUnresolvedEquals(
          this, 
          obj, 
          comp, 
          null
        ))))))
        : obj is null;

      public bool Equals(
        object obj, 
        IEqualityComparer comp
      ) => obj is ResolveUnresolvedDto dto && Equals(dto, comp);

      /// <summary>
      /// Parameter order matches the `CompilationMapping` indices 0 to 13, which positional record
      /// construction and `%+A` printing rely on.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ResolveUnresolvedDto))]
      public ResolveUnresolvedDto(
        string sessionDate, 
        string equipmentGroupId, 
        string filter, 
        string slot, 
        int frameCount, 
        string criteria, 
        string instrument, 
        double? gain, 
        double? offset, 
        string readout, 
        int? xBin, 
        int? yBin, 
        double? exposure, 
        double? setTemp
      ) {
        // `sessionDate` lands in `frameId` and `slot` lands in `detail`. The other parameters keep
        // their own names.
        frameId = sessionDate;
        this.equipmentGroupId = equipmentGroupId;
        this.filter = filter;
        detail = slot;
        this.frameCount = frameCount;
        this.criteria = criteria;
        this.instrument = instrument;
        this.gain = gain;
        this.offset = offset;
        this.readout = readout;
        this.xBin = xBin;
        this.yBin = yBin;
        this.exposure = exposure;
        this.setTemp = setTemp;
      }

      /// <summary>
      /// Strings and nullable numbers start as null, while `frameCount` starts at 0.
      /// </summary>
      public ResolveUnresolvedDto() : this(
        null, 
        null, 
        null, 
        null, 
        0, 
        null, 
        null, 
        null, 
        null, 
        null, 
        null, 
        null, 
        null, 
        null
      ) {
      }
    }
  }
}
