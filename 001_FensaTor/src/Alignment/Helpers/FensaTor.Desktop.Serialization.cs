/*
 * Gives a set of DTO types field-by-field hashing, equality and ordering, built on the F#
 * LanguagePrimitives.HashCompare intrinsics, String.CompareOrdinal and DateTime.Compare. Each hash
 * method folds fields into one int accumulator with the same shift-and-add step, usually in the
 * reverse of the order its equality methods test them. Equality comes in two forms: a
 * comparer-aware one that passes an IEqualityComparer through the F# intrinsics, and a "Direct"
 * one using the ER intrinsics, under which NaN equals NaN. Compare methods order values
 * lexicographically and return at the first field that differs. For the largest DTOs, equality is
 * split into stage methods that call the next stage only after every field in the current stage
 * has matched.
 */
#pragma warning disable
namespace Alignment.Helpers {
  internal static class DtoComparers2 {
    /// <summary>
    /// The DebuggerBrowsable attribute hides this field from debugger variable windows. readonly
    /// fixes only the reference after the static constructor assigns it; it does not stop the
    /// filter object's own state from changing through other code.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::FensaTor.Desktop.Projections.CalibrationListFilter DefaultCalibrationFilter;
    /// <summary>
    /// A shared mutable int that starts at 0, also hidden from debugger windows. No method in this
    /// class reads or writes it after initialisation, so any meaning it carries comes from code
    /// elsewhere.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int Revision = 0;
    /// <summary>
    /// Runs once, before the first access to any static member of this class, under the CLR
    /// type-initialisation rules. Because the class has an explicit static constructor, the field
    /// initialiser for Revision runs just before this body, at first use rather than earlier.
    /// </summary>
    static DtoComparers2() {
      // Each of the thirteen constructor arguments receives the default value of its parameter
      // type: null for reference types, zero or false for value types and null for nullable ones.
      // The resulting filter is built exactly once and shared by every reader of
      // DefaultCalibrationFilter.
      DefaultCalibrationFilter =
        new global::FensaTor.Desktop.Projections.CalibrationListFilter(default, default, default, default, default, default, default, default, default, default, default, default, default);
    }
    /// <summary>
    /// Folds the fields of a SessionLightGroupDto into one int, from dbz down to dbm. Each step
    /// computes tmp = (-1640531527 + fieldHash) + ((tmp &lt;&lt; 6) + (tmp &gt;&gt; 2)), so a
    /// field's position affects the result: swapping the values held in dbw and dbx generally
    /// changes the hash. The comparer reaches only the nullable-double steps. Reference fields use
    /// their own GetHashCode, and the int fields dbt, dbp and dbo add their raw value.
    /// </summary>
    internal static int HashSessionLightGroup(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.SessionLightGroupDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      // The accumulator starts at zero, so the first step's carried term (0 << 6) + (0 >> 2) is 0.
      // After that step, tmp is just the constant plus the hash of dbz.
      int tmp = 0;
      // Worked carry: with tmp = 1 the carried part is (1 << 6) + (1 >> 2) = 64 + 0 = 64. With tmp
      // = -8 it is -512 + -2 = -514, because >> on an int keeps the sign bit. Bits shifted past
      // the top are dropped, so the sums wrap instead of growing.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dbz)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dby)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dbx)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dbw)) + ((tmp << 6) + (tmp >> 2)));
      // Reference fields are tested for null first, so a null field contributes 0 instead of
      // throwing. A non-null field whose own GetHashCode is 0 contributes the same 0.
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dbv, default))) ? (@this.dbv).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dbu, default))) ? (@this.dbu).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      // dbt is an int and serves as its own hash. The addition can overflow; it wraps silently
      // unless the build turns on checked arithmetic, in which case it would throw
      // OverflowException.
      tmp = ((-1640531527 + @this.dbt) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dbs, default))) ? (@this.dbs).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dbr, default))) ? (@this.dbr).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dbq)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dbp) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dbo) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dbn, default))) ? (@this.dbn).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dbm, default))) ? (@this.dbm).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      // The value depends on every field folded above. Equal DTOs must produce equal results here,
      // so any field added to the equality checks for this type needs a matching step in this
      // method.
      return tmp;
    }
    /// <summary>
    /// Tests two SessionLightGroupDto values field by field, from dbr through dbz, and returns
    /// false at the first mismatch. The nested ifs form an unrolled AND, so later fields are never
    /// read once one differs. Reference and int fields use ==. The nullable doubles dbw to dbz use
    /// the F# equality intrinsic with comp, so the comparer decides how NaN compares there. Both
    /// arguments are read without a null test.
    /// </summary>
    internal static bool EqualSessionLightGroupWithComparer(global::FensaTor.Desktop.SessionLightGroupDto @this, global::FensaTor.Desktop.SessionLightGroupDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      // == uses the operator of each field's declared type. For a string this is ordinal content
      // equality; for a class without an overload it is reference identity.
      if ((@this.dbr) ==
        (obj.dbr)) {
        if ((@this.dbs) ==
          (obj.dbs)) {
          // dbt is an int, so this test is exact and never involves comp.
          if ((@this.dbt) ==
            (obj.dbt)) {
            if ((@this.dbu) ==
              (obj.dbu)) {
              if ((@this.dbv) ==
                (obj.dbv)) {
                // From here on, the four nullable doubles go through the comparer-aware F#
                // intrinsic rather than C# ==. Lifted == would treat two nulls as equal but two
                // NaNs as unequal, whatever comp is.
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.dbw, obj.dbw)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                  @this.dbx, obj.dbx)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                    @this.dby, obj.dby)) {
                      // The last field's result is returned directly rather than tested, so the
                      // method returns true only when all nine checks pass.
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dbz, obj.dbz);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Comparer-free equality for SessionLightGroupDto, covering dbq through dbz. The nullable
    /// doubles use the F# ER (equivalence-relation) intrinsic, under which NaN equals NaN and two
    /// nulls are equal, so the check is reflexive even for NaN. For example, dbq = NaN on both
    /// sides passes here, whereas C# == would report a mismatch. Reference and int fields use ==,
    /// and obj is read without a null test.
    /// </summary>
    internal static bool EqualSessionLightGroupDirect(global::FensaTor.Desktop.SessionLightGroupDto @this, global::FensaTor.Desktop.SessionLightGroupDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      // dbq is the first field tested. If the set of compared fields changes,
      // HashSessionLightGroup must be kept in step so that equal values still hash alike.
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dbq,
      obj.dbq)) {
        if ((@this.dbr) ==
          (obj.dbr)) {
          if ((@this.dbs) ==
            (obj.dbs)) {
            if ((@this.dbt) ==
              (obj.dbt)) {
              if ((@this.dbu) ==
                (obj.dbu)) {
                if ((@this.dbv) ==
                  (obj.dbv)) {
                  // Under ER equality, null against a present value is unequal, and null against
                  // null is equal.
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dbw, obj.dbw)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dbx, obj.dbx)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dby, obj.dby)) {
                        // The final field decides the result directly, as in the comparer form
                        // above.
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dbz, obj.dbz);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Applies the same shift-and-add fold as HashSessionLightGroup to a SessionFlatGroupDto, from
    /// dcl down to dca. dcl and dcb are ints that add their raw value. dck to dch are nullable ints
    /// and dcf and dce are nullable doubles, all hashed with the comparer. dcg, dcd, dcc and dca
    /// are references tested for null first. dcl is folded first, so its bits pass through every
    /// later mixing step.
    /// </summary>
    internal static int HashSessionFlatGroup(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.SessionFlatGroupDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      // dcl is the first term, so after this line tmp = -1640531527 + dcl. For dcl = 5 that is
      // -1640531522.
      tmp = ((-1640531527 + @this.dcl) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp, @this.dck)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp, @this.dcj)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp, @this.dci)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp, @this.dch)) + ((tmp << 6) + (tmp >> 2)));
      // dcg sits between the nullable ints and the nullable doubles; a null dcg adds 0.
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dcg, default))) ? (@this.dcg).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dcf)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.dce)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dcd, default))) ? (@this.dcd).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dcc, default))) ? (@this.dcc).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      // dcb adds its raw value, so changing dcb by 1 changes the running value by exactly 1 before
      // the remaining step mixes it.
      tmp = ((-1640531527 + @this.dcb) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dca, default))) ? (@this.dca).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks dcd, then the nullable doubles dce and dcf through the comparer intrinsic, then dcg,
    /// then the nullable ints dch to dck, and finally dcl with int ==. It returns false at the
    /// first difference. comp decides equality for the nullable fields, and obj is read without a
    /// null test.
    /// </summary>
    internal static bool EqualSessionFlatGroupWithComparer(global::FensaTor.Desktop.SessionFlatGroupDto @this, global::FensaTor.Desktop.SessionFlatGroupDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dcd) ==
        (obj.dcd)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.dce, obj.dce)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.dcf, obj.dcf)) {
            if ((@this.dcg) ==
              (obj.dcg)) {
              // Through the intrinsic, a null nullable int equals only another null. For example,
              // dch = null against dch = 0 fails.
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
              @this.dch, obj.dch)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                @this.dci, obj.dci)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.dcj, obj.dcj)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                    @this.dck, obj.dck)) {
                      // dcl is a plain int, so == is exact and needs no comparer.
                      return @this.dcl == (obj.dcl);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Comparer-free equality for SessionFlatGroupDto, covering dcc through dcl. It uses the ER
    /// intrinsic for the nullable fields, so NaN in dce or dcf equals NaN. The shape is the same
    /// early exit: the first field that differs ends the walk with false.
    /// </summary>
    internal static bool EqualSessionFlatGroupDirect(global::FensaTor.Desktop.SessionFlatGroupDto @this, global::FensaTor.Desktop.SessionFlatGroupDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dcc) ==
        (obj.dcc)) {
        if ((@this.dcd) ==
          (obj.dcd)) {
          // ER semantics apply to dce and dcf: both NaN, or both null, counts as equal.
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dce,
          obj.dce)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dcf, obj.dcf)) {
              if ((@this.dcg) ==
                (obj.dcg)) {
                // The four nullable ints follow in name order; each must match before the next is
                // read.
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dch, obj.dch)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dci, obj.dci)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dcj, obj.dcj)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dck,
                      obj.dck)) {
                        return @this.dcl == (obj.dcl);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    internal static int CompareFlatFilterIndexRow(global::FensaTor.Desktop.FlatFilterIndexRowDto @this, global::FensaTor.Desktop.FlatFilterIndexRowDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      // Only obj is tested for null. Comparing a row with null yields 1, which places null rows
      // first in an ascending sort.
      if (!(object.ReferenceEquals(obj, default))) {
        // CompareOrdinal compares UTF-16 code units without culture rules. It may return any
        // negative or positive number, not just -1 or 1, and the value is passed back unchanged,
        // so callers must test only its sign. A null dcm sorts before any non-null string, and two
        // nulls compare equal.
        int tmp1of3 = global::System.String.CompareOrdinal(@this.dcm, obj.dcm);
        if (tmp1of3 < 0) {
          return tmp1of3;
        }
        else if (tmp1of3 > 0) {
          return tmp1of3;
        }
        else {
          int tmp1of2 = 0;
          {
            int i1_ = @this.dcn;
            int i2_ = obj.dcn;
            // (a > b ? 1 : 0) - (a < b ? 1 : 0) yields -1, 0 or 1 without subtracting the ints
            // themselves, so extreme values cannot overflow. For a = int.MinValue and b = 1, a - b
            // would wrap to a large positive number, while this form gives 0 - 1 = -1.
            tmp1of2 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
          }
          if (tmp1of2 < 0) {
            return tmp1of2;
          }
          else if (tmp1of2 > 0) {
            return tmp1of2;
          }
          else {
            int tmp2of2 = 0;
            {
              int i3_ = @this.dco;
              int i4_ = obj.dco;
              // dco only decides the order when both dcm and dcn tie.
              tmp2of2 = ((i3_ > i4_) ? 1 : 0) - ((i3_ < i4_) ? 1 : 0);
            }
            if (tmp2of2 < 0) {
              return tmp2of2;
            }
            else if (tmp2of2 > 0) {
              return tmp2of2;
            }
            else {
              int i5_ = @this.dcp;
              int i6_ = obj.dcp;
              // dcp is the last key, so its sign is returned directly. Rows that tie on all four
              // keys compare as 0.
              return ((i5_ > i6_) ? 1 : 0) - ((i5_ < i6_) ? 1 : 0);
            }
          }
        }
      }
      else {
        return 1;
      }
    }
    /// <summary>
    /// Applies the same ordering as CompareFlatFilterIndexRow when the other operand arrives as
    /// object. The null test is made on obj, while every compared field is read from objTemp, so
    /// the caller must pass the same row in objTemp as in obj. The explicit cast throws
    /// InvalidCastException if obj is a non-null object of another type.
    /// </summary>
    internal static int CompareFlatFilterIndexRowBoxed(global::FensaTor.Desktop.FlatFilterIndexRowDto @this, object obj, global::FensaTor.Desktop.FlatFilterIndexRowDto objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (!(object.ReferenceEquals((global::FensaTor.Desktop.FlatFilterIndexRowDto)obj, default))) {
        // From here on only objTemp is read; obj served solely for the null test above.
        int tmp1of3 = global::System.String.CompareOrdinal(@this.dcm, objTemp.dcm);
        if (tmp1of3 < 0) {
          return tmp1of3;
        }
        else if (tmp1of3 > 0) {
          return tmp1of3;
        }
        else {
          int tmp1of2 = 0;
          {
            int i1_ = @this.dcn;
            int i2_ = objTemp.dcn;
            tmp1of2 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
          }
          if (tmp1of2 < 0) {
            return tmp1of2;
          }
          else if (tmp1of2 > 0) {
            return tmp1of2;
          }
          else {
            int tmp2of2 = 0;
            {
              int i3_ = @this.dco;
              int i4_ = objTemp.dco;
              tmp2of2 = ((i3_ > i4_) ? 1 : 0) - ((i3_ < i4_) ? 1 : 0);
            }
            if (tmp2of2 < 0) {
              return tmp2of2;
            }
            else if (tmp2of2 > 0) {
              return tmp2of2;
            }
            else {
              int i5_ = @this.dcp;
              int i6_ = objTemp.dcp;
              return ((i5_ > i6_) ? 1 : 0) - ((i5_ < i6_) ? 1 : 0);
            }
          }
        }
      }
      else {
        // A null obj sorts first, giving 1, just as in the typed overload.
        return 1;
      }
    }
    /// <summary>
    /// Folds a FlatFrameRowDto from ddl down to ddd. The bool ddg contributes 1 or 0, and ddf is a
    /// nullable DateTime hashed with the comparer. The nullable doubles ddh and ddi and the
    /// nullable ints ddj and ddk are hashed with the comparer as well. ddl, dde and ddd are
    /// references tested for null first.
    /// </summary>
    internal static int HashFlatFrameRow(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.FlatFrameRowDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ddl, default))) ? (@this.ddl).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp, @this.ddk)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp, @this.ddj)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.ddi)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp, @this.ddh)) + ((tmp << 6) + (tmp >> 2)));
      // A bool adds 1 for true and 0 for false, so toggling ddg shifts the running value by
      // exactly 1 before the later steps spread the difference.
      tmp = ((-1640531527 + (@this.ddg ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      // The nullable DateTime is hashed through the F# intrinsic with comp, not through
      // DateTime.GetHashCode directly.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp, @this.ddf)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dde, default))) ? (@this.dde).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ddd, default))) ? (@this.ddd).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Walks ddd, dde, ddf (a nullable DateTime, via comp), ddg, ddh, ddi, ddj, ddk and finally
    /// ddl, failing at the first mismatch. Unlike EqualFlatFrameRowDirect, it has no null test, so
    /// obj must be non-null.
    /// </summary>
    internal static bool EqualFlatFrameRowWithComparer(global::FensaTor.Desktop.FlatFrameRowDto @this, global::FensaTor.Desktop.FlatFrameRowDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.ddd) ==
        (obj.ddd)) {
        if ((@this.dde) ==
          (obj.dde)) {
          // DateTime equality compares ticks and ignores Kind, so a UTC value and a local value
          // with the same ticks are equal here.
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
          @this.ddf, obj.ddf)) {
            if ((@this.ddg) ==
              (obj.ddg)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.ddh, obj.ddh)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.ddi, obj.ddi)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.ddj, obj.ddj)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                    @this.ddk, obj.ddk)) {
                      // ddl is the last field and its == result is returned as the method's
                      // answer.
                      return (@this.ddl) == (obj.ddl);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    internal static bool EqualFlatFrameRowDirect(global::FensaTor.Desktop.FlatFrameRowDto @this, global::FensaTor.Desktop.FlatFrameRowDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      // The null guard is the only difference in structure from the comparer form.
      if (!(object.ReferenceEquals(obj, default))) {
        if ((@this.ddd) ==
          (obj.ddd)) {
          if ((@this.dde) ==
            (obj.dde)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<global::System.DateTime>>(@this.ddf,
            obj.ddf)) {
              if ((@this.ddg) ==
                (obj.ddg)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.ddh,
                obj.ddh)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.ddi,
                  obj.ddi)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.ddj,
                    obj.ddj)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.ddk,
                      obj.ddk)) {
                        return (@this.ddl) == (obj.ddl);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Orders FlatMasterRowDto values by ddp (ordinal), then ddq, then the bools ddr and dds with
    /// false before true, and finally the DateTime ddt. Example: with ddp and ddq equal, ddr false
    /// against true gives 0 - 1 = -1 and the remaining keys are skipped. Neither argument is tested
    /// for null.
    /// </summary>
    internal static int CompareFlatMasterRow(global::FensaTor.Desktop.FlatMasterRowDto @this, global::FensaTor.Desktop.FlatMasterRowDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of5 = global::System.String.CompareOrdinal(@this.ddp, obj.ddp);
      if (tmp1of5 < 0) {
        return tmp1of5;
      }
      else if (tmp1of5 > 0) {
        return tmp1of5;
      }
      else {
        int tmp1of4 = 0;
        {
          int i1_ = @this.ddq;
          int i2_ = obj.ddq;
          // This uses the same overflow-free sign idiom as the other int keys: the result is
          // always -1, 0 or 1.
          tmp1of4 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
        }
        if (tmp1of4 < 0) {
          return tmp1of4;
        }
        else if (tmp1of4 > 0) {
          return tmp1of4;
        }
        else {
          int tmp1of3 = 0;
          {
            bool i3_ = @this.ddr;
            bool i4_ = obj.ddr;
            // Bool order: the result is 1 - 0 = 1 when only @this is true, so true sorts after
            // false in ascending order.
            tmp1of3 = ((i3_ ? 1 : 0) - (i4_ ? 1 : 0));
          }
          if (tmp1of3 < 0) {
            return tmp1of3;
          }
          else if (tmp1of3 > 0) {
            return tmp1of3;
          }
          else {
            int tmp1of2 = 0;
            {
              bool i5_ = @this.dds;
              bool i6_ = obj.dds;
              tmp1of2 = ((i5_ ? 1 : 0) - (i6_ ? 1 : 0));
            }
            if (tmp1of2 < 0) {
              return tmp1of2;
            }
            else if (tmp1of2 > 0) {
              return tmp1of2;
            }
            else {
              // DateTime.Compare looks only at ticks and ignores Kind, so only its sign matters to
              // callers.
              return global::System.DateTime.Compare(@this.ddt, obj.ddt);
            }
          }
        }
      }
    }
    /// <summary>
    /// Applies the same ordering as CompareFlatMasterRow, with the second operand named objTemp.
    /// The two must stay identical so that sorting through either entry point gives the same order.
    /// </summary>
    internal static int CompareFlatMasterRowDirect(global::FensaTor.Desktop.FlatMasterRowDto @this, global::FensaTor.Desktop.FlatMasterRowDto objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of5 = global::System.String.CompareOrdinal(@this.ddp, objTemp.ddp);
      if (tmp1of5 < 0) {
        return tmp1of5;
      }
      else if (tmp1of5 > 0) {
        return tmp1of5;
      }
      else {
        int tmp1of4 = 0;
        {
          int i1_ = @this.ddq;
          int i2_ = objTemp.ddq;
          tmp1of4 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
        }
        if (tmp1of4 < 0) {
          return tmp1of4;
        }
        else if (tmp1of4 > 0) {
          return tmp1of4;
        }
        else {
          int tmp1of3 = 0;
          {
            bool i3_ = @this.ddr;
            bool i4_ = objTemp.ddr;
            tmp1of3 = ((i3_ ? 1 : 0) - (i4_ ? 1 : 0));
          }
          if (tmp1of3 < 0) {
            return tmp1of3;
          }
          else if (tmp1of3 > 0) {
            return tmp1of3;
          }
          else {
            int tmp1of2 = 0;
            {
              bool i5_ = @this.dds;
              bool i6_ = objTemp.dds;
              tmp1of2 = ((i5_ ? 1 : 0) - (i6_ ? 1 : 0));
            }
            if (tmp1of2 < 0) {
              return tmp1of2;
            }
            else if (tmp1of2 > 0) {
              return tmp1of2;
            }
            else {
              // The DateTime tie-break matches the one in CompareFlatMasterRow.
              return global::System.DateTime.Compare(@this.ddt, objTemp.ddt);
            }
          }
        }
      }
    }
    internal static int HashFlatMasterRow(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.FlatMasterRowDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      // ddt is a non-nullable DateTime, so it always contributes a real hash; there is no null
      // case for it.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.DateTime>(comp,
      @this.ddt)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dds ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.ddr ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.ddq) + ((tmp << 6) + (tmp >> 2)));
      // Reference fields that are null add 0 rather than throwing.
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ddp, default))) ? (@this.ddp).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ddo, default))) ? (@this.ddo).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ddn, default))) ? (@this.ddn).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ddm, default))) ? (@this.ddm).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Orders SessionEquipmentGroupDto values by four ordinal strings, ddx, ddy, ddz and dea, then
    /// by the bool deb. Ordinal order is case-sensitive by code unit: "B" (0x42) sorts before "a"
    /// (0x61), unlike a culture-aware comparison. A null string field sorts before any non-null
    /// value.
    /// </summary>
    internal static int CompareSessionEquipmentGroup(global::FensaTor.Desktop.SessionEquipmentGroupDto @this, global::FensaTor.Desktop.SessionEquipmentGroupDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of5 = global::System.String.CompareOrdinal(@this.ddx, obj.ddx);
      if (tmp1of5 < 0) {
        return tmp1of5;
      }
      else if (tmp1of5 > 0) {
        return tmp1of5;
      }
      else {
        // ddy is consulted only when ddx ties; each later key is a tie-breaker for all the keys
        // before it.
        int tmp1of4 = global::System.String.CompareOrdinal(@this.ddy, obj.ddy);
        if (tmp1of4 < 0) {
          return tmp1of4;
        }
        else if (tmp1of4 > 0) {
          return tmp1of4;
        }
        else {
          int tmp1of3 = global::System.String.CompareOrdinal(@this.ddz, obj.ddz);
          if (tmp1of3 < 0) {
            return tmp1of3;
          }
          else if (tmp1of3 > 0) {
            return tmp1of3;
          }
          else {
            int tmp1of2 = global::System.String.CompareOrdinal(@this.dea, obj.dea);
            if (tmp1of2 < 0) {
              return tmp1of2;
            }
            else if (tmp1of2 > 0) {
              return tmp1of2;
            }
            else {
              bool i1_ = @this.deb;
              bool i2_ = obj.deb;
              // This is the last key. true against false returns 1 and false against true returns
              // -1, so here the result is within -1..1, while the string steps above may return
              // larger magnitudes.
              return ((i1_ ? 1 : 0) - (i2_ ? 1 : 0));
            }
          }
        }
      }
    }
    /// <summary>
    /// Applies the same five-key ordering as CompareSessionEquipmentGroup with the operand named
    /// objTemp; the two must stay in step.
    /// </summary>
    internal static int CompareSessionEquipmentGroupDirect(global::FensaTor.Desktop.SessionEquipmentGroupDto @this, global::FensaTor.Desktop.SessionEquipmentGroupDto objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of5 = global::System.String.CompareOrdinal(@this.ddx, objTemp.ddx);
      if (tmp1of5 < 0) {
        return tmp1of5;
      }
      else if (tmp1of5 > 0) {
        return tmp1of5;
      }
      else {
        int tmp1of4 = global::System.String.CompareOrdinal(@this.ddy, objTemp.ddy);
        if (tmp1of4 < 0) {
          return tmp1of4;
        }
        else if (tmp1of4 > 0) {
          return tmp1of4;
        }
        else {
          int tmp1of3 = global::System.String.CompareOrdinal(@this.ddz, objTemp.ddz);
          if (tmp1of3 < 0) {
            return tmp1of3;
          }
          else if (tmp1of3 > 0) {
            return tmp1of3;
          }
          else {
            int tmp1of2 = global::System.String.CompareOrdinal(@this.dea, objTemp.dea);
            if (tmp1of2 < 0) {
              return tmp1of2;
            }
            else if (tmp1of2 > 0) {
              return tmp1of2;
            }
            else {
              bool i1_ = @this.deb;
              bool i2_ = objTemp.deb;
              return ((i1_ ? 1 : 0) - (i2_ ? 1 : 0));
            }
          }
        }
      }
    }
    /// <summary>
    /// Folds a SessionSummaryDto from dem down to ded. The three arrays dek, dej and dei are hashed
    /// through the F# generic hash with comp, which treats arrays structurally rather than by
    /// reference, so two distinct arrays with equal elements can hash alike. dee, deg and deh are
    /// ints that add their raw value.
    /// </summary>
    internal static int HashSessionSummary(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.SessionSummaryDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dem, default))) ? (@this.dem).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.del, default))) ? (@this.del).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.SessionEquipmentGroupDto[]>(comp,
      @this.dek)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.SessionFlatGroupDto[]>(comp,
      @this.dej)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.SessionLightGroupDto[]>(comp,
      @this.dei)) + ((tmp << 6) + (tmp >> 2)));
      // The three int fields add directly; with all of them at 0, only the constant and the
      // carried term change tmp.
      tmp = ((-1640531527 + @this.deh) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.deg) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dee) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.ded, default))) ? (@this.ded).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks ded, the ints dee, deg and deh, then the three arrays through the comparer intrinsic,
    /// then del and dem. Array equality there is element-wise: arrays of different length are
    /// unequal, and arrays of the same length need every element pair to be equal under comp. obj
    /// is read without a null test.
    /// </summary>
    internal static bool EqualSessionSummaryWithComparer(global::FensaTor.Desktop.SessionSummaryDto @this, global::FensaTor.Desktop.SessionSummaryDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.ded) ==
        (obj.ded)) {
        if ((@this.dee) ==
          (obj.dee)) {
          if ((@this.deg) ==
            (obj.deg)) {
            if ((@this.deh) ==
              (obj.deh)) {
              // The arrays are compared structurally, not by reference, so two separately built
              // arrays holding equal DTOs pass.
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.SessionLightGroupDto[]>(comp,
              @this.dei, obj.dei)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.SessionFlatGroupDto[]>(comp,
                @this.dej, obj.dej)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.SessionEquipmentGroupDto[]>(comp,
                  @this.dek, obj.dek)) {
                    if ((@this.del) ==
                      (obj.del)) {
                      // dem is the last field and decides the result once everything before it
                      // matched.
                      return (@this.dem) ==
                        (obj.dem);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Walks the same fields as EqualSessionSummaryWithComparer, but uses ER equality for the
    /// arrays and returns false straight away when obj is null. Under ER, array elements are
    /// compared pairwise with the ER rules, so NaN inside nested values does not by itself break
    /// equality where those values defer to the same semantics.
    /// </summary>
    internal static bool EqualSessionSummaryDirect(global::FensaTor.Desktop.SessionSummaryDto @this, global::FensaTor.Desktop.SessionSummaryDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (!(object.ReferenceEquals(obj, default))) {
        if ((@this.ded) ==
          (obj.ded)) {
          if ((@this.dee) ==
            (obj.dee)) {
            if ((@this.deg) ==
              (obj.deg)) {
              if ((@this.deh) ==
                (obj.deh)) {
                // The three arrays are tested in the same order as in the comparer form: light
                // groups, flat groups, then equipment groups.
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.SessionLightGroupDto[]>(@this.dei,
                obj.dei)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.SessionFlatGroupDto[]>(@this.dej,
                  obj.dej)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.SessionEquipmentGroupDto[]>(@this.dek,
                    obj.dek)) {
                      if ((@this.del) ==
                        (obj.del)) {
                        return (@this.dem) ==
                          (obj.dem);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Folds every listed CalibrationArtifactItemDto field, from dhe down to der, with the same
    /// mixing step. Nullable int, bool, double and DateTime fields use the comparer hash, plain
    /// bools add 1 or 0, and deu, a non-nullable DateTime, also goes through the comparer hash.
    /// Reference fields are tested for null first. Each &lt;&lt; 6 drops the top six bits, so
    /// fields folded early survive only as they have been mixed into the later terms, not whole.
    /// </summary>
    internal static int HashCalibrationArtifactItem(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      // dhe is folded first, so its hash is carried through every later step.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhe)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
      @this.dhd)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dhc)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dhb, default))) ? (@this.dhb).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dha)) + ((tmp << 6) + (tmp >> 2)));
      // dgz and dgy are plain bools that add 1 or 0. dgv, dhd and dgg are nullable bools and go
      // through the comparer hash instead.
      tmp = ((-1640531527 + (@this.dgz ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dgy ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dgx, default))) ? (@this.dgx).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgw)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
      @this.dgv)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgu)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgt)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dgs)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgr)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgq)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgp)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgo)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgn)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgm)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dgl, default))) ? (@this.dgl).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dgk, default))) ? (@this.dgk).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dgj ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dgi ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dgh, default))) ? (@this.dgh).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
      @this.dgg)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgf)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dge)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgd)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgc)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dgb)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dga, default))) ? (@this.dga).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfz)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfy)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dfx, default))) ? (@this.dfx).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dfw, default))) ? (@this.dfw).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      // dfv is a nullable DateTime; deu, further down, is a plain DateTime. Both go through the
      // comparer hash.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
      @this.dfv)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dfu ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dft)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dfs, default))) ? (@this.dfs).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfr)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfq)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfp)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfo)) + ((tmp << 6) + (tmp >> 2)));
      // dfn is a plain bool, like dfu above, and adds 1 or 0.
      tmp = ((-1640531527 + (@this.dfn ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfm)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfl)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfk)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfj)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfi)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfh)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfg)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dff)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dfe, default))) ? (@this.dfe).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfd)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfc)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dfb, default))) ? (@this.dfb).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfa)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dez, default))) ? (@this.dez).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dey, default))) ? (@this.dey).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dex, default))) ? (@this.dex).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dev, default))) ? (@this.dev).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      // deu cannot be null, so it always contributes its tick-based hash.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.DateTime>(comp,
      @this.deu)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.des, default))) ? (@this.des).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.der, default))) ? (@this.der).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      // This is the hash counterpart to the Lead-to-Tail equality chains below. A field added to
      // those chains needs a step here too, so that equal items keep equal hashes.
      return tmp;
    }
    /// <summary>
    /// Last stage of the comparer-aware equality chain for CalibrationArtifactItemDto, reached from
    /// EqualCalibrationArtifactItemMeasures only after every earlier stage has matched. It checks
    /// dgw through dhe and returns the final field's result directly, so the whole chain is true
    /// only when every stage passes.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemTail(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgw, obj.dgw)) {
        // dgx, dgy, dgz and dhb are compared with ==; the nullable values between them go through
        // comp.
        if ((@this.dgx) ==
          (obj.dgx)) {
          if ((@this.dgy) ==
            (obj.dgy)) {
            if ((@this.dgz) ==
              (obj.dgz)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.dha, obj.dha)) {
                if ((@this.dhb) ==
                  (obj.dhb)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                  @this.dhc, obj.dhc)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
                    @this.dhd, obj.dhd)) {
                      // dhe is a nullable int and the last field of the chain; its comparer result
                      // is the chain's answer.
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                      @this.dhe, obj.dhe);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Stage entered from EqualCalibrationArtifactItemFlags. It checks dgo to dgv, which are
    /// nullable doubles, one nullable int (dgs) and a nullable bool (dgv), all through comp. It
    /// hands over to EqualCalibrationArtifactItemTail only when every one of them matches.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemMeasures(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dgo, obj.dgo)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.dgp, obj.dgp)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.dgq, obj.dgq)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
            @this.dgr, obj.dgr)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
              @this.dgs, obj.dgs)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.dgt, obj.dgt)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                  @this.dgu, obj.dgu)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
                    @this.dgv, obj.dgv)) {
                      // default fills the unused Unit argument. comp is passed on so that every
                      // stage compares under the same comparer.
                      return EqualCalibrationArtifactItemTail(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Stage entered from EqualCalibrationArtifactItemCounts. It checks the nullable bool dgg
    /// through comp, dgh to dgl with ==, then dgm and dgn through comp, and only then moves to
    /// EqualCalibrationArtifactItemMeasures.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemFlags(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
      @this.dgg, obj.dgg)) {
        if ((@this.dgh) ==
          (obj.dgh)) {
          // dgi and dgj are plain bools, so == is exact.
          if ((@this.dgi) ==
            (obj.dgi)) {
            if ((@this.dgj) ==
              (obj.dgj)) {
              if ((@this.dgk) ==
                (obj.dgk)) {
                if ((@this.dgl) ==
                  (obj.dgl)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                  @this.dgm, obj.dgm)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                    @this.dgn, obj.dgn)) {
                      // Reaching this line means dgg through dgn all matched; the answer now rests
                      // on the remaining stages.
                      return EqualCalibrationArtifactItemMeasures(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Stage entered from EqualCalibrationArtifactItemMid. It checks the nullable ints dfy and dfz,
    /// dga with ==, the nullable int dgb, and the nullable doubles dgc to dgf. It continues to
    /// EqualCalibrationArtifactItemFlags only if all of them match.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemCounts(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfy, obj.dfy)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
        @this.dfz, obj.dfz)) {
          // dga is compared with == between the nullable checks; null against null is equal for a
          // reference field.
          if ((@this.dga) ==
            (obj.dga)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
            @this.dgb, obj.dgb)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.dgc, obj.dgc)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.dgd, obj.dgd)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                  @this.dge, obj.dge)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                    @this.dgf, obj.dgf)) {
                      return EqualCalibrationArtifactItemFlags(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Stage entered from EqualCalibrationArtifactItemRatios. It checks the nullable ints dfq and
    /// dfr, dfs with ==, the nullable int dft, the bool dfu, the nullable DateTime dfv, and then
    /// dfw and dfx with ==. After that it moves to EqualCalibrationArtifactItemCounts.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemMid(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dfq, obj.dfq)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
        @this.dfr, obj.dfr)) {
          if ((@this.dfs) ==
            (obj.dfs)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
            @this.dft, obj.dft)) {
              if ((@this.dfu) ==
                (obj.dfu)) {
                // The nullable DateTime compares ticks through comp, ignoring Kind.
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
                @this.dfv, obj.dfv)) {
                  if ((@this.dfw) ==
                    (obj.dfw)) {
                    if ((@this.dfx) ==
                      (obj.dfx)) {
                      return EqualCalibrationArtifactItemCounts(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Stage entered from EqualCalibrationArtifactItemLead. It checks the nullable doubles dfi to
    /// dfm, the bool dfn and the nullable ints dfo and dfp, then calls
    /// EqualCalibrationArtifactItemMid.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemRatios(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfi, obj.dfi)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.dfj, obj.dfj)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.dfk, obj.dfk)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
            @this.dfl, obj.dfl)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.dfm, obj.dfm)) {
                if ((@this.dfn) ==
                  (obj.dfn)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.dfo, obj.dfo)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                    @this.dfp, obj.dfp)) {
                      return EqualCalibrationArtifactItemMid(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// First stage of the comparer-aware chain. The walk goes Lead, Ratios, Mid, Counts, Flags,
    /// Measures and then Tail, covering dfa through dhe in name order with eight or nine fields per
    /// stage. It stops with false at the first field that differs. Each stage ends by returning the
    /// next stage's result, so changing any stage changes what this method returns.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemLead(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dfa, obj.dfa)) {
        // dfb and dfe are compared with ==; the nullable fields around them go through comp.
        if ((@this.dfb) ==
          (obj.dfb)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.dfc, obj.dfc)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
            @this.dfd, obj.dfd)) {
              if ((@this.dfe) ==
                (obj.dfe)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                @this.dff, obj.dff)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.dfg, obj.dfg)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                    @this.dfh, obj.dfh)) {
                      // Only when dfa through dfh all match does the comparison continue into the
                      // next eight fields.
                      return EqualCalibrationArtifactItemRatios(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Final stage of the ER chain, covering dgv through dhe and entered from
    /// EqualCalibrationArtifactItemMeasuresDirect. The Direct chain breaks its stages at different
    /// fields from the comparer chain: this stage starts at dgv, while the comparer Tail starts at
    /// dgw. The two chains therefore have to be edited separately.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemTailDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<bool>>(@this.dgv,
      obj.dgv)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgw, obj.dgw)) {
          if ((@this.dgx) ==
            (obj.dgx)) {
            if ((@this.dgy) ==
              (obj.dgy)) {
              if ((@this.dgz) ==
                (obj.dgz)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dha, obj.dha)) {
                  if ((@this.dhb) ==
                    (obj.dhb)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dhc, obj.dhc)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<bool>>(@this.dhd, obj.dhd)) {
                        // Under ER, a null dhe equals only another null, and the result ends the
                        // chain.
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhe, obj.dhe);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER stage covering dgm to dgu: nullable doubles, one nullable int (dgs), then
    /// EqualCalibrationArtifactItemTailDirect. NaN against NaN passes here, unlike with C# ==.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemMeasuresDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgm,
      obj.dgm)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgn, obj.dgn)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgo, obj.dgo)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgp, obj.dgp)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgq, obj.dgq)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgr, obj.dgr)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dgs, obj.dgs)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgt, obj.dgt)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgu, obj.dgu)) {
                        return EqualCalibrationArtifactItemTailDirect(@this, obj, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER stage covering the nullable doubles dgd to dgf, the nullable bool dgg and the fields dgh
    /// to dgl with ==. Control reaches EqualCalibrationArtifactItemMeasuresDirect only when all of
    /// them match.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemFlagsDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgd,
      obj.dgd)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dge, obj.dge)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgf, obj.dgf)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<bool>>(@this.dgg, obj.dgg)) {
              if ((@this.dgh) ==
                (obj.dgh)) {
                if ((@this.dgi) ==
                  (obj.dgi)) {
                  if ((@this.dgj) ==
                    (obj.dgj)) {
                    if ((@this.dgk) ==
                      (obj.dgk)) {
                      if ((@this.dgl) ==
                        (obj.dgl)) {
                        return EqualCalibrationArtifactItemMeasuresDirect(@this, obj, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER stage that starts with the bool dfu and the nullable DateTime dfv, then dfw and dfx, the
    /// nullable ints dfy and dfz, dga, dgb and the nullable double dgc. It then passes control to
    /// EqualCalibrationArtifactItemFlagsDirect.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemCountsDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dfu) ==
        (obj.dfu)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<global::System.DateTime>>(@this.dfv,
        obj.dfv)) {
          if ((@this.dfw) ==
            (obj.dfw)) {
            if ((@this.dfx) ==
              (obj.dfx)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfy, obj.dfy)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfz, obj.dfz)) {
                  if ((@this.dga) ==
                    (obj.dga)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dgb, obj.dgb)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dgc, obj.dgc)) {
                        return EqualCalibrationArtifactItemFlagsDirect(@this, obj, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER stage covering the nullable doubles dfl and dfm, the bool dfn, the nullable ints dfo to
    /// dfr, dfs and dft. It continues to EqualCalibrationArtifactItemCountsDirect.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemMidDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfl,
      obj.dfl)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfm, obj.dfm)) {
          if ((@this.dfn) ==
            (obj.dfn)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfo, obj.dfo)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfp, obj.dfp)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfq, obj.dfq)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfr, obj.dfr)) {
                    if ((@this.dfs) ==
                      (obj.dfs)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dft, obj.dft)) {
                        return EqualCalibrationArtifactItemCountsDirect(@this, obj, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER stage covering dfc and dfd, dfe, the nullable ints dff and dfg, and the nullable doubles
    /// dfh to dfk. It hands over to EqualCalibrationArtifactItemMidDirect.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemRatiosDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfc,
      obj.dfc)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfd, obj.dfd)) {
          if ((@this.dfe) ==
            (obj.dfe)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dff, obj.dff)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dfg, obj.dfg)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfh, obj.dfh)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfi, obj.dfi)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfj, obj.dfj)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfk, obj.dfk)) {
                        return EqualCalibrationArtifactItemMidDirect(@this, obj, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Entry stage of the ER chain for CalibrationArtifactItemDto. It starts with der, des, deu,
    /// dev, dex, dey, dez, dfa and dfb, then runs RatiosDirect, MidDirect, CountsDirect,
    /// FlagsDirect, MeasuresDirect and TailDirect through dhe. Nullable fields use ER semantics, so
    /// NaN equals NaN and null equals null. No argument is tested for null.
    /// </summary>
    internal static bool EqualCalibrationArtifactItemLeadDirect(global::FensaTor.Desktop.CalibrationArtifactItemDto @this, global::FensaTor.Desktop.CalibrationArtifactItemDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.der) ==
        (obj.der)) {
        if ((@this.des) ==
          (obj.des)) {
          // deu is a plain DateTime; == compares ticks and ignores Kind.
          if ((@this.deu) ==
            (obj.deu)) {
            if ((@this.dev) ==
              (obj.dev)) {
              if ((@this.dex) ==
                (obj.dex)) {
                if ((@this.dey) ==
                  (obj.dey)) {
                  if ((@this.dez) ==
                    (obj.dez)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dfa,
                    obj.dfa)) {
                      if ((@this.dfb) ==
                        (obj.dfb)) {
                        // All nine lead fields matched; the remaining stages decide the result.
                        return EqualCalibrationArtifactItemRatiosDirect(@this, obj, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Folds a CalibrationArtifactsPageDto. The bool dhl adds 1 or 0, dhk and dhj are references
    /// tested for null, the ints dhi, dhh and dhg add their raw values, and the item array dhf is
    /// hashed structurally through comp.
    /// </summary>
    internal static int HashCalibrationArtifactsPage(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.CalibrationArtifactsPageDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + (@this.dhl ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dhk, default))) ? (@this.dhk).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dhj, default))) ? (@this.dhj).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dhi) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dhh) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dhg) + ((tmp << 6) + (tmp >> 2)));
      // The item array is folded last. Its elements are hashed by their own structural hashing, so
      // pages holding equal items in the same order can hash alike.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.CalibrationArtifactItemDto[]>(comp,
      @this.dhf)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Folds a CalibrationGroupSummaryDto from dhz down to dhm. It mixes null-tested references
    /// (dhz, dhp, dhm), the int dhy, nullable ints (dhx to dhu, dhr, dhq) and nullable doubles
    /// (dht, dhs, dho, dhn), the nullable values hashed through comp.
    /// </summary>
    internal static int HashCalibrationGroupSummary(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.CalibrationGroupSummaryDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dhz, default))) ? (@this.dhz).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dhy) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhx)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhw)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhv)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhu)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dht)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dhs)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhr)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhq)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dhp, default))) ? (@this.dhp).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dho)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dhn)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dhm, default))) ? (@this.dhm).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks dhr to dhx through comp, then the int dhy and the reference dhz with ==, and returns
    /// false at the first mismatch. obj is read without a null test.
    /// </summary>
    internal static bool EqualCalibrationGroupSummaryWithComparer(global::FensaTor.Desktop.CalibrationGroupSummaryDto @this, global::FensaTor.Desktop.CalibrationGroupSummaryDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dhr, obj.dhr)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.dhs, obj.dhs)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.dht, obj.dht)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
            @this.dhu, obj.dhu)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
              @this.dhv, obj.dhv)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                @this.dhw, obj.dhw)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.dhx, obj.dhx)) {
                    // dhy is a plain int; dhz closes the chain with ==.
                    if ((@this.dhy) ==
                      (obj.dhy)) {
                      return (@this.dhz) ==
                        (obj.dhz);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER equality for CalibrationGroupSummaryDto, covering dhq through dhz. NaN in dhs or dht
    /// equals NaN, and null equals null for the nullable ints.
    /// </summary>
    internal static bool EqualCalibrationGroupSummaryDirect(global::FensaTor.Desktop.CalibrationGroupSummaryDto @this, global::FensaTor.Desktop.CalibrationGroupSummaryDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhq,
      obj.dhq)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhr, obj.dhr)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dhs, obj.dhs)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dht, obj.dht)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhu, obj.dhu)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhv, obj.dhv)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhw,
                  obj.dhw)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dhx,
                    obj.dhx)) {
                      if ((@this.dhy) ==
                        (obj.dhy)) {
                        return (@this.dhz) == (obj.dhz);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Folds a StarSettingsDto from din down to did. All of its fields are nullable: dim is a
    /// nullable int and the rest are nullable doubles, each hashed through comp.
    /// </summary>
    internal static int HashStarSettings(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.StarSettingsDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      // Because every field here is nullable, a DTO with all fields null still hashes to a fixed
      // value built from the constant and the carry steps alone.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.din)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dim)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dil)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dik)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dij)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dii)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dih)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dig)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dif)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.die)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.did)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks dig through din through the comparer intrinsic, with dim as the only nullable int,
    /// and returns false at the first mismatch.
    /// </summary>
    internal static bool EqualStarSettingsWithComparer(global::FensaTor.Desktop.StarSettingsDto @this, global::FensaTor.Desktop.StarSettingsDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dig, obj.dig)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.dih, obj.dih)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.dii, obj.dii)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
            @this.dij, obj.dij)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.dik, obj.dik)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.dil, obj.dil)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.dim, obj.dim)) {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                    @this.din, obj.din);
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER equality for StarSettingsDto, covering die through din. NaN equals NaN and null equals
    /// null, so two all-null settings objects are equal.
    /// </summary>
    internal static bool EqualStarSettingsDirect(global::FensaTor.Desktop.StarSettingsDto @this, global::FensaTor.Desktop.StarSettingsDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.die,
      obj.die)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dif, obj.dif)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dig, obj.dig)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dih, obj.dih)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dii, obj.dii)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dij,
                obj.dij)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dik,
                  obj.dik)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dil,
                    obj.dil)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dim,
                      obj.dim)) {
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.din, obj.din);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Folds an IntegrationQualitySettingsDto starting from BestContiguous, the reverse of the
    /// order EqualIntegrationQualitySettingsDirect tests. The nullable bools, the nullable int
    /// Iters and the nullable doubles all go through the comparer hash.
    /// </summary>
    internal static int HashIntegrationQualitySettings(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.IntegrationQualitySettingsDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
      @this.BestContiguous)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
      @this.ContributionValidation)) + ((tmp << 6) + (tmp >> 2)));
      // Iters is the only nullable int among these settings.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.Iters)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.MinWeight)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.Background)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.Snr)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.StarCount)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.Eccentricity)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.Hfr)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.Fwhm)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks Eccentricity, StarCount, Snr, Background and MinWeight through comp, then Iters,
    /// ContributionValidation and finally BestContiguous, returning false at the first difference.
    /// </summary>
    internal static bool EqualIntegrationQualitySettingsWithComparer(global::FensaTor.Desktop.IntegrationQualitySettingsDto @this, global::FensaTor.Desktop.IntegrationQualitySettingsDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.Eccentricity, obj.Eccentricity)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.StarCount, obj.StarCount)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
          @this.Snr, obj.Snr)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
            @this.Background, obj.Background)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.MinWeight, obj.MinWeight)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                @this.Iters, obj.Iters)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
                  @this.ContributionValidation, obj.ContributionValidation)) {
                    // BestContiguous decides the result once every other field checked here has
                    // matched.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<bool>>(comp,
                    @this.BestContiguous, obj.BestContiguous);
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER equality over Fwhm, Hfr, Eccentricity, StarCount, Snr, Background, MinWeight, Iters,
    /// ContributionValidation and BestContiguous, in that order. A null setting equals only another
    /// null.
    /// </summary>
    internal static bool EqualIntegrationQualitySettingsDirect(global::FensaTor.Desktop.IntegrationQualitySettingsDto @this, global::FensaTor.Desktop.IntegrationQualitySettingsDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.Fwhm,
      obj.Fwhm)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.Hfr, obj.Hfr)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.Eccentricity,
          obj.Eccentricity)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.StarCount,
            obj.StarCount)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.Snr,
              obj.Snr)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.Background,
                obj.Background)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.MinWeight,
                  obj.MinWeight)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.Iters,
                    obj.Iters)) {
                      // For nullable bools, null, true and false are three distinct values; each
                      // matches only itself.
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<bool>>(@this.ContributionValidation,
                      obj.ContributionValidation)) {
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<bool>>(@this.BestContiguous, obj.BestContiguous);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Orders SlotTallyDto values by the ints dlc, dld, dle and dlf in that priority. Example: (1,
    /// 2, 3, 4) against (1, 2, 5, 0) ties on dlc and dld, gives -1 on dle (3 &lt; 5), and never
    /// reads dlf.
    /// </summary>
    internal static int CompareSlotTally(global::FensaTor.Desktop.SlotTallyDto @this, global::FensaTor.Desktop.SlotTallyDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of4 = 0;
      {
        int i1_ = @this.dlc;
        int i2_ = obj.dlc;
        // The sign idiom avoids a - b, so int.MinValue against int.MaxValue still yields -1
        // instead of a wrapped positive result.
        tmp1of4 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
      }
      if (tmp1of4 < 0) {
        return tmp1of4;
      }
      else if (tmp1of4 > 0) {
        return tmp1of4;
      }
      else {
        int tmp1of3 = 0;
        {
          int i3_ = @this.dld;
          int i4_ = obj.dld;
          tmp1of3 = ((i3_ > i4_) ? 1 : 0) - ((i3_ < i4_) ? 1 : 0);
        }
        if (tmp1of3 < 0) {
          return tmp1of3;
        }
        else if (tmp1of3 > 0) {
          return tmp1of3;
        }
        else {
          int tmp1of2 = 0;
          {
            int i5_ = @this.dle;
            int i6_ = obj.dle;
            tmp1of2 = ((i5_ > i6_) ? 1 : 0) - ((i5_ < i6_) ? 1 : 0);
          }
          if (tmp1of2 < 0) {
            return tmp1of2;
          }
          else if (tmp1of2 > 0) {
            return tmp1of2;
          }
          else {
            int i7_ = @this.dlf;
            int i8_ = obj.dlf;
            // If all four counts tie, the result is 0.
            return ((i7_ > i8_) ? 1 : 0) - ((i7_ < i8_) ? 1 : 0);
          }
        }
      }
    }
    /// <summary>
    /// Applies the same four-key int ordering as CompareSlotTally, with the operand named objTemp;
    /// the two must stay in step.
    /// </summary>
    internal static int CompareSlotTallyDirect(global::FensaTor.Desktop.SlotTallyDto @this, global::FensaTor.Desktop.SlotTallyDto objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of4 = 0;
      {
        int i1_ = @this.dlc;
        int i2_ = objTemp.dlc;
        tmp1of4 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
      }
      if (tmp1of4 < 0) {
        return tmp1of4;
      }
      else if (tmp1of4 > 0) {
        return tmp1of4;
      }
      else {
        int tmp1of3 = 0;
        {
          int i3_ = @this.dld;
          int i4_ = objTemp.dld;
          tmp1of3 = ((i3_ > i4_) ? 1 : 0) - ((i3_ < i4_) ? 1 : 0);
        }
        if (tmp1of3 < 0) {
          return tmp1of3;
        }
        else if (tmp1of3 > 0) {
          return tmp1of3;
        }
        else {
          int tmp1of2 = 0;
          {
            int i5_ = @this.dle;
            int i6_ = objTemp.dle;
            tmp1of2 = ((i5_ > i6_) ? 1 : 0) - ((i5_ < i6_) ? 1 : 0);
          }
          if (tmp1of2 < 0) {
            return tmp1of2;
          }
          else if (tmp1of2 > 0) {
            return tmp1of2;
          }
          else {
            int i7_ = @this.dlf;
            int i8_ = objTemp.dlf;
            return ((i7_ > i8_) ? 1 : 0) - ((i7_ < i8_) ? 1 : 0);
          }
        }
      }
    }
    /// <summary>
    /// Orders FlatTallyDto values by the ints dlj, dlk, dll and dlm, returning -1, 0 or 1 from the
    /// first key that differs.
    /// </summary>
    internal static int CompareFlatTally(global::FensaTor.Desktop.FlatTallyDto @this, global::FensaTor.Desktop.FlatTallyDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of4 = 0;
      {
        int i1_ = @this.dlj;
        int i2_ = obj.dlj;
        tmp1of4 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
      }
      if (tmp1of4 < 0) {
        return tmp1of4;
      }
      else if (tmp1of4 > 0) {
        return tmp1of4;
      }
      else {
        int tmp1of3 = 0;
        {
          int i3_ = @this.dlk;
          int i4_ = obj.dlk;
          tmp1of3 = ((i3_ > i4_) ? 1 : 0) - ((i3_ < i4_) ? 1 : 0);
        }
        if (tmp1of3 < 0) {
          return tmp1of3;
        }
        else if (tmp1of3 > 0) {
          return tmp1of3;
        }
        else {
          int tmp1of2 = 0;
          {
            int i5_ = @this.dll;
            int i6_ = obj.dll;
            tmp1of2 = ((i5_ > i6_) ? 1 : 0) - ((i5_ < i6_) ? 1 : 0);
          }
          if (tmp1of2 < 0) {
            return tmp1of2;
          }
          else if (tmp1of2 > 0) {
            return tmp1of2;
          }
          else {
            int i7_ = @this.dlm;
            int i8_ = obj.dlm;
            return ((i7_ > i8_) ? 1 : 0) - ((i7_ < i8_) ? 1 : 0);
          }
        }
      }
    }
    /// <summary>
    /// Applies the same ordering as CompareFlatTally with the operand named objTemp; each step
    /// gives -1, 0 or 1.
    /// </summary>
    internal static int CompareFlatTallyDirect(global::FensaTor.Desktop.FlatTallyDto @this, global::FensaTor.Desktop.FlatTallyDto objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of4 = 0;
      {
        int i1_ = @this.dlj;
        int i2_ = objTemp.dlj;
        tmp1of4 = ((i1_ > i2_) ? 1 : 0) - ((i1_ < i2_) ? 1 : 0);
      }
      if (tmp1of4 < 0) {
        return tmp1of4;
      }
      else if (tmp1of4 > 0) {
        return tmp1of4;
      }
      else {
        int tmp1of3 = 0;
        {
          int i3_ = @this.dlk;
          int i4_ = objTemp.dlk;
          tmp1of3 = ((i3_ > i4_) ? 1 : 0) - ((i3_ < i4_) ? 1 : 0);
        }
        if (tmp1of3 < 0) {
          return tmp1of3;
        }
        else if (tmp1of3 > 0) {
          return tmp1of3;
        }
        else {
          int tmp1of2 = 0;
          {
            int i5_ = @this.dll;
            int i6_ = objTemp.dll;
            tmp1of2 = ((i5_ > i6_) ? 1 : 0) - ((i5_ < i6_) ? 1 : 0);
          }
          if (tmp1of2 < 0) {
            return tmp1of2;
          }
          else if (tmp1of2 > 0) {
            return tmp1of2;
          }
          else {
            int i7_ = @this.dlm;
            int i8_ = objTemp.dlm;
            return ((i7_ > i8_) ? 1 : 0) - ((i7_ < i8_) ? 1 : 0);
          }
        }
      }
    }
    /// <summary>
    /// Folds a TargetFilterChipDto from dmu down to dmd. It mixes null-tested references, nullable
    /// doubles and ints through comp, the bool dmo as 1 or 0, the ints dmi to dmf added directly,
    /// and the plain double dme hashed through comp.
    /// </summary>
    internal static int HashTargetFilterChip(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.TargetFilterChipDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmu, default))) ? (@this.dmu).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dmt)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dms)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmr, default))) ? (@this.dmr).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmq, default))) ? (@this.dmq).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dmp)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dmo ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmn, default))) ? (@this.dmn).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dmm)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dml)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dmk)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dmj)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dmi) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dmh) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dmg) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dmf) + ((tmp << 6) + (tmp >> 2)));
      // dme is a plain double; it is the only non-nullable floating field in this DTO and goes
      // through the comparer hash.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.dme)) + ((tmp <<
      6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmd, default))) ? (@this.dmd).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks dmm through dmu, using comp for the nullable fields. Besides being callable on its
    /// own, it serves as the last stage of EqualTargetFilterChipCore.
    /// </summary>
    internal static bool EqualTargetFilterChipWithComparer(global::FensaTor.Desktop.TargetFilterChipDto @this, global::FensaTor.Desktop.TargetFilterChipDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
      @this.dmm, obj.dmm)) {
        if ((@this.dmn) ==
          (obj.dmn)) {
          if ((@this.dmo) ==
            (obj.dmo)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
            @this.dmp, obj.dmp)) {
              if ((@this.dmq) ==
                (obj.dmq)) {
                if ((@this.dmr) ==
                  (obj.dmr)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                  @this.dms, obj.dms)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                    @this.dmt, obj.dmt)) {
                      // dmu closes the chain with ==.
                      return (@this.dmu) == (obj.dmu);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Comparer-aware equality for TargetFilterChipDto beginning at dme. It checks dme, dmf to dmi
    /// and dmj to dml, then delegates the rest to EqualTargetFilterChipWithComparer. dme is
    /// compared with plain double ==, so two NaN values make this return false whatever comp is,
    /// unlike the NaN-aware test in EqualTargetFilterChipLabeled.
    /// </summary>
    internal static bool EqualTargetFilterChipCore(global::FensaTor.Desktop.TargetFilterChipDto @this, global::FensaTor.Desktop.TargetFilterChipDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dme) ==
        (obj.dme)) {
        if ((@this.dmf) ==
          (obj.dmf)) {
          if ((@this.dmg) ==
            (obj.dmg)) {
            if ((@this.dmh) ==
              (obj.dmh)) {
              if ((@this.dmi) ==
                (obj.dmi)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.dmj, obj.dmj)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                  @this.dmk, obj.dmk)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<int>>(comp,
                    @this.dml, obj.dml)) {
                      // Reaching this call means dme through dml matched; the remaining fields are
                      // checked under the same comp.
                      return EqualTargetFilterChipWithComparer(@this, obj, comp, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER stage covering dml through dmu. It is the tail that EqualTargetFilterChipLabeled calls
    /// after its own checks, and it can also be called by itself for just these fields.
    /// </summary>
    internal static bool EqualTargetFilterChipDirect(global::FensaTor.Desktop.TargetFilterChipDto @this, global::FensaTor.Desktop.TargetFilterChipDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dml,
      obj.dml)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dmm,
        obj.dmm)) {
          if ((@this.dmn) ==
            (obj.dmn)) {
            if ((@this.dmo) ==
              (obj.dmo)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dmp,
              obj.dmp)) {
                if ((@this.dmq) ==
                  (obj.dmq)) {
                  if ((@this.dmr) ==
                    (obj.dmr)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dms,
                    obj.dms)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dmt,
                      obj.dmt)) {
                        return (@this.dmu) == (obj.dmu);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Full ER equality for TargetFilterChipDto. It checks dmd, the NaN-aware dme, the ints dmf to
    /// dmi and the nullable dmj and dmk, then continues into EqualTargetFilterChipDirect for dml
    /// through dmu. Any mismatch returns false without reading later fields.
    /// </summary>
    internal static bool EqualTargetFilterChipLabeled(global::FensaTor.Desktop.TargetFilterChipDto @this, global::FensaTor.Desktop.TargetFilterChipDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dmd) ==
        (obj.dmd)) {
        // NaN-aware double test: it passes when the values are ==, or when both are NaN. Examples:
        // NaN against NaN passes, 0.0 against -0.0 passes because == treats them as equal, and NaN
        // against 1.0 fails.
        if ((@this.dme == obj.dme) || (global::System.Double.IsNaN(@this.dme) && global::System.Double.IsNaN(obj.dme))) {
          if ((@this.dmf) ==
            (obj.dmf)) {
            if ((@this.dmg) ==
              (obj.dmg)) {
              if ((@this.dmh) ==
                (obj.dmh)) {
                if ((@this.dmi) ==
                  (obj.dmi)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dmj,
                  obj.dmj)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<int>>(@this.dmk,
                    obj.dmk)) {
                      return EqualTargetFilterChipDirect(@this, obj, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Folds a TargetSummaryDto from dnm down to dmv. It mixes null-tested references, nullable
    /// doubles and nullable DateTimes through comp, the ints dnd to dna added directly, the plain
    /// double dmz through comp, and the chip array dmy hashed structurally.
    /// </summary>
    internal static int HashTargetSummary(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.TargetSummaryDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dnm, default))) ? (@this.dnm).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dnl, default))) ? (@this.dnl).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dnk, default))) ? (@this.dnk).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dnj)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dni)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dnh, default))) ? (@this.dnh).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dng, default))) ? (@this.dng).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
      @this.dnf)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
      @this.dne)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnd) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnc) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnb) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dna) + ((tmp << 6) + (tmp >> 2)));
      // dmz is a plain double hashed through comp.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.dmz)) + ((tmp <<
      6) + (tmp >> 2)));
      // The chip array is hashed element by element, so its order matters: the same chips in
      // another order generally hash differently.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.TargetFilterChipDto[]>(comp,
      @this.dmy)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmx, default))) ? (@this.dmx).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmw, default))) ? (@this.dmw).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dmv, default))) ? (@this.dmv).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Last comparer-aware stage for TargetSummaryDto, reached from EqualTargetSummaryCore. It
    /// checks the nullable DateTimes dne and dnf, dng and dnh, the nullable doubles dni and dnj,
    /// then dnk, dnl and dnm.
    /// </summary>
    internal static bool EqualTargetSummaryTail(global::FensaTor.Desktop.TargetSummaryDto @this, global::FensaTor.Desktop.TargetSummaryDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
      @this.dne, obj.dne)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
        @this.dnf, obj.dnf)) {
          if ((@this.dng) ==
            (obj.dng)) {
            if ((@this.dnh) ==
              (obj.dnh)) {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
              @this.dni, obj.dni)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
                @this.dnj, obj.dnj)) {
                  if ((@this.dnk) ==
                    (obj.dnk)) {
                    if ((@this.dnl) ==
                      (obj.dnl)) {
                      // dnm ends the comparison; true here means every field from dmv onward
                      // matched.
                      return (@this.dnm) ==
                        (obj.dnm);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Comparer-aware entry for TargetSummaryDto. It checks dmv, dmw and dmx, the chip array dmy
    /// through comp, dmz, and the ints dna to dnd, then calls EqualTargetSummaryTail. dmz uses
    /// plain double ==, so a NaN there never equals itself on this path.
    /// </summary>
    internal static bool EqualTargetSummaryCore(global::FensaTor.Desktop.TargetSummaryDto @this, global::FensaTor.Desktop.TargetSummaryDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dmv) ==
        (obj.dmv)) {
        if ((@this.dmw) ==
          (obj.dmw)) {
          if ((@this.dmx) ==
            (obj.dmx)) {
            // Chip arrays must have the same length and equal elements pairwise under comp.
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.TargetFilterChipDto[]>(comp,
            @this.dmy, obj.dmy)) {
              if ((@this.dmz) ==
                (obj.dmz)) {
                if ((@this.dna) ==
                  (obj.dna)) {
                  if ((@this.dnb) ==
                    (obj.dnb)) {
                    if ((@this.dnc) ==
                      (obj.dnc)) {
                      if ((@this.dnd) ==
                        (obj.dnd)) {
                        return EqualTargetSummaryTail(@this, obj, comp, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER tail stage for TargetSummaryDto, starting at dnd and covering dne through dnm. It is
    /// entered from EqualTargetSummaryCoreDirect, which stops at dnc so that dnd is tested here.
    /// </summary>
    internal static bool EqualTargetSummaryTailDirect(global::FensaTor.Desktop.TargetSummaryDto @this, global::FensaTor.Desktop.TargetSummaryDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dnd) ==
        (obj.dnd)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<global::System.DateTime>>(@this.dne,
        obj.dne)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<global::System.DateTime>>(@this.dnf,
          obj.dnf)) {
            if ((@this.dng) ==
              (obj.dng)) {
              if ((@this.dnh) ==
                (obj.dnh)) {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dni,
                obj.dni)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dnj,
                  obj.dnj)) {
                    if ((@this.dnk) ==
                      (obj.dnk)) {
                      if ((@this.dnl) ==
                        (obj.dnl)) {
                        return (@this.dnm) ==
                          (obj.dnm);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER entry for TargetSummaryDto. It checks dmv to dmx, the chip array dmy with ER semantics,
    /// the NaN-aware dmz, and dna to dnc, then moves to EqualTargetSummaryTailDirect.
    /// </summary>
    internal static bool EqualTargetSummaryCoreDirect(global::FensaTor.Desktop.TargetSummaryDto @this, global::FensaTor.Desktop.TargetSummaryDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dmv) ==
        (obj.dmv)) {
        if ((@this.dmw) ==
          (obj.dmw)) {
          if ((@this.dmx) ==
            (obj.dmx)) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.TargetFilterChipDto[]>(@this.dmy,
            obj.dmy)) {
              // dmz passes when the values are == or both are NaN. For example, NaN against NaN
              // passes here but fails in EqualTargetSummaryCore.
              if ((@this.dmz == obj.dmz) || (global::System.Double.IsNaN(@this.dmz) && global::System.Double.IsNaN(obj.dmz))) {
                if ((@this.dna) ==
                  (obj.dna)) {
                  if ((@this.dnb) ==
                    (obj.dnb)) {
                    if ((@this.dnc) ==
                      (obj.dnc)) {
                      return EqualTargetSummaryTailDirect(@this, obj, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Folds a TargetCalibrationCoverageDto. The CalibrationMasterHealthDto array doa is folded
    /// first and hashed structurally through comp, then the nullable DateTime dnz, the ints dny,
    /// dnx, dnv, dnu and dnt, and the null-tested references dnw, dns and dnr.
    /// </summary>
    internal static int HashTargetCalibrationCoverage(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.TargetCalibrationCoverageDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.CalibrationMasterHealthDto[]>(comp,
      @this.doa)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
      @this.dnz)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dny) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnx) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dnw, default))) ? (@this.dnw).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnv) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnu) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dnt) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dns, default))) ? (@this.dns).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dnr, default))) ? (@this.dnr).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Checks dns through dny with ==, the nullable DateTime dnz through comp, and finally the
    /// array doa element by element under comp.
    /// </summary>
    internal static bool EqualTargetCalibrationCoverage(global::FensaTor.Desktop.TargetCalibrationCoverageDto @this, global::FensaTor.Desktop.TargetCalibrationCoverageDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dns) ==
        (obj.dns)) {
        if ((@this.dnt) ==
          (obj.dnt)) {
          if ((@this.dnu) ==
            (obj.dnu)) {
            if ((@this.dnv) ==
              (obj.dnv)) {
              if ((@this.dnw) ==
                (obj.dnw)) {
                if ((@this.dnx) ==
                  (obj.dnx)) {
                  if ((@this.dny) ==
                    (obj.dny)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
                    @this.dnz, obj.dnz)) {
                      // The array decides last; arrays of different length are unequal.
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.CalibrationMasterHealthDto[]>(comp,
                      @this.doa, obj.doa);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER equality for TargetCalibrationCoverageDto, starting at dnr and ending with the doa array.
    /// A null dnz equals only another null.
    /// </summary>
    internal static bool EqualTargetCalibrationCoverageDirect(global::FensaTor.Desktop.TargetCalibrationCoverageDto @this, global::FensaTor.Desktop.TargetCalibrationCoverageDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dnr) ==
        (obj.dnr)) {
        if ((@this.dns) ==
          (obj.dns)) {
          if ((@this.dnt) ==
            (obj.dnt)) {
            if ((@this.dnu) ==
              (obj.dnu)) {
              if ((@this.dnv) ==
                (obj.dnv)) {
                if ((@this.dnw) ==
                  (obj.dnw)) {
                  if ((@this.dnx) ==
                    (obj.dnx)) {
                    if ((@this.dny) ==
                      (obj.dny)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<global::System.DateTime>>(@this.dnz,
                      obj.dnz)) {
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.CalibrationMasterHealthDto[]>(@this.doa,
                        obj.doa);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Orders CalibrationUsageDto values by five strings, dob, doc, dod, doe and dof, each compared
    /// ordinally. Example: with dob equal, doc "ab" against "abc" is negative because a proper
    /// prefix sorts before the longer string. Magnitudes are passed back unchanged, so callers
    /// should test only the sign.
    /// </summary>
    internal static int CompareCalibrationUsage(global::FensaTor.Desktop.CalibrationUsageDto @this, global::FensaTor.Desktop.CalibrationUsageDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of5 = global::System.String.CompareOrdinal(@this.dob, obj.dob);
      if (tmp1of5 < 0) {
        return tmp1of5;
      }
      else if (tmp1of5 > 0) {
        return tmp1of5;
      }
      else {
        int tmp1of4 = global::System.String.CompareOrdinal(@this.doc, obj.doc);
        if (tmp1of4 < 0) {
          return tmp1of4;
        }
        else if (tmp1of4 > 0) {
          return tmp1of4;
        }
        else {
          int tmp1of3 = global::System.String.CompareOrdinal(@this.dod, obj.dod);
          if (tmp1of3 < 0) {
            return tmp1of3;
          }
          else if (tmp1of3 > 0) {
            return tmp1of3;
          }
          else {
            int tmp1of2 = global::System.String.CompareOrdinal(@this.doe, obj.doe);
            if (tmp1of2 < 0) {
              return tmp1of2;
            }
            else if (tmp1of2 > 0) {
              return tmp1of2;
            }
            else {
              // dof is the last key and its ordinal result is returned as is; rows equal on all
              // five strings give 0.
              return global::System.String.CompareOrdinal(@this.dof, obj.dof);
            }
          }
        }
      }
    }
    /// <summary>
    /// Applies the same five-string ordinal ordering as CompareCalibrationUsage, with the operand
    /// named objTemp.
    /// </summary>
    internal static int CompareCalibrationUsageDirect(global::FensaTor.Desktop.CalibrationUsageDto @this, global::FensaTor.Desktop.CalibrationUsageDto objTemp, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp1of5 = global::System.String.CompareOrdinal(@this.dob, objTemp.dob);
      if (tmp1of5 < 0) {
        return tmp1of5;
      }
      else if (tmp1of5 > 0) {
        return tmp1of5;
      }
      else {
        int tmp1of4 = global::System.String.CompareOrdinal(@this.doc, objTemp.doc);
        if (tmp1of4 < 0) {
          return tmp1of4;
        }
        else if (tmp1of4 > 0) {
          return tmp1of4;
        }
        else {
          int tmp1of3 = global::System.String.CompareOrdinal(@this.dod, objTemp.dod);
          if (tmp1of3 < 0) {
            return tmp1of3;
          }
          else if (tmp1of3 > 0) {
            return tmp1of3;
          }
          else {
            int tmp1of2 = global::System.String.CompareOrdinal(@this.doe, objTemp.doe);
            if (tmp1of2 < 0) {
              return tmp1of2;
            }
            else if (tmp1of2 > 0) {
              return tmp1of2;
            }
            else {
              return global::System.String.CompareOrdinal(@this.dof, objTemp.dof);
            }
          }
        }
      }
    }
    /// <summary>
    /// Hashes a CalibrationUsageDto from its five strings, dof down to dob, with no comparer
    /// argument, since none of its fields is nullable or structural. Null strings add 0. On .NET
    /// Core and later, string hash codes are randomised per process, so these values must not be
    /// persisted or compared across runs.
    /// </summary>
    internal static int HashCalibrationUsage(global::FensaTor.Desktop.CalibrationUsageDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dof, default))) ? (@this.dof).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.doe, default))) ? (@this.doe).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dod, default))) ? (@this.dod).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.doc, default))) ? (@this.doc).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dob, default))) ? (@this.dob).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Folds a TargetDetailDto from dpa down to dog. It mixes dpa's comparer-aware hash, the
    /// coverage array doz and the chip array doj hashed structurally, null-tested references, the
    /// bools dox and dow, the nullable doubles dot and dos, the nullable DateTime dop, the ints doo
    /// to dol, and the plain double dok.
    /// </summary>
    internal static int HashTargetDetail(global::System.Collections.IEqualityComparer comp, global::FensaTor.Desktop.TargetDetailDto @this, global::Microsoft.FSharp.Core.Unit unitVar) {
      int tmp = 0;
      // dpa supplies its own GetHashCode(IEqualityComparer) overload, and comp is passed on to it;
      // dpa is dereferenced directly.
      tmp = ((-1640531527 + @this.dpa.GetHashCode(comp)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.TargetCalibrationCoverageDto[]>(comp,
      @this.doz)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.doy, default))) ? (@this.doy).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dox ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + (@this.dow ? 1 : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dov, default))) ? (@this.dov).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dou, default))) ? (@this.dou).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dot)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dos)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dor, default))) ? (@this.dor).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.doq, default))) ? (@this.doq).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
      @this.dop)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.doo) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.don) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dom) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + @this.dol) + ((tmp << 6) + (tmp >> 2)));
      // dok is a plain double, hashed through comp like the other double fields.
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, @this.dok)) + ((tmp <<
      6) + (tmp >> 2)));
      tmp = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::FensaTor.Desktop.TargetFilterChipDto[]>(comp,
      @this.doj)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.doi, default))) ? (@this.doi).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.doh, default))) ? (@this.doh).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      tmp = ((-1640531527 + ((!(object.ReferenceEquals(@this.dog, default))) ? (@this.dog).GetHashCode() : 0)) + ((tmp << 6) + (tmp >> 2)));
      return tmp;
    }
    /// <summary>
    /// Last comparer-aware stage for TargetDetailDto, reached from EqualTargetDetailCore. It checks
    /// the nullable doubles dos and dot, dou to doy with ==, the coverage array doz under comp, and
    /// finally dpa through its comparer-aware Equals.
    /// </summary>
    internal static bool EqualTargetDetailTail(global::FensaTor.Desktop.TargetDetailDto @this, global::FensaTor.Desktop.TargetDetailDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
      @this.dos, obj.dos)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<double>>(comp,
        @this.dot, obj.dot)) {
          if ((@this.dou) ==
            (obj.dou)) {
            if ((@this.dov) ==
              (obj.dov)) {
              if ((@this.dow) ==
                (obj.dow)) {
                if ((@this.dox) ==
                  (obj.dox)) {
                  if ((@this.doy) ==
                    (obj.doy)) {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.TargetCalibrationCoverageDto[]>(comp,
                    @this.doz, obj.doz)) {
                      // dpa's comparer-aware Equals overload decides the last step, so comp
                      // governs that comparison too.
                      return @this.dpa.Equals(obj.dpa, comp);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// Comparer-aware entry for TargetDetailDto. It checks the chip array doj, the plain double dok
    /// with ==, the ints dol to doo, the nullable DateTime dop, and doq and dor, then calls
    /// EqualTargetDetailTail. A NaN dok never equals itself on this path.
    /// </summary>
    internal static bool EqualTargetDetailCore(global::FensaTor.Desktop.TargetDetailDto @this, global::FensaTor.Desktop.TargetDetailDto obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::FensaTor.Desktop.TargetFilterChipDto[]>(comp,
      @this.doj, obj.doj)) {
        if ((@this.dok) ==
          (obj.dok)) {
          if ((@this.dol) ==
            (obj.dol)) {
            if ((@this.dom) ==
              (obj.dom)) {
              if ((@this.don) ==
                (obj.don)) {
                if ((@this.doo) ==
                  (obj.doo)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Nullable<global::System.DateTime>>(comp,
                  @this.dop, obj.dop)) {
                    if ((@this.doq) ==
                      (obj.doq)) {
                      if ((@this.dor) ==
                        (obj.dor)) {
                        return EqualTargetDetailTail(@this, obj, comp, default);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER tail for TargetDetailDto, starting at dor and ending with dpa. It is entered from
    /// EqualTargetDetailCoreDirect, which stops at doq.
    /// </summary>
    internal static bool EqualTargetDetailTailDirect(global::FensaTor.Desktop.TargetDetailDto @this, global::FensaTor.Desktop.TargetDetailDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if ((@this.dor) ==
        (obj.dor)) {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dos,
        obj.dos)) {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<double>>(@this.dot,
          obj.dot)) {
            if ((@this.dou) ==
              (obj.dou)) {
              if ((@this.dov) ==
                (obj.dov)) {
                if ((@this.dow) ==
                  (obj.dow)) {
                  if ((@this.dox) ==
                    (obj.dox)) {
                    if ((@this.doy) ==
                      (obj.doy)) {
                      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.TargetCalibrationCoverageDto[]>(@this.doz,
                      obj.doz)) {
                        // The one-argument Equals is used here, so dpa compares by its own default
                        // equality rather than through a supplied comparer.
                        return @this.dpa.Equals(obj.dpa);
                      }
                      else {
                        return false;
                      }
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    /// <summary>
    /// ER entry for TargetDetailDto. It checks the chip array doj, the NaN-aware dok, the ints dol
    /// to doo, the nullable DateTime dop and doq, then moves to EqualTargetDetailTailDirect.
    /// </summary>
    internal static bool EqualTargetDetailCoreDirect(global::FensaTor.Desktop.TargetDetailDto @this, global::FensaTor.Desktop.TargetDetailDto obj, global::Microsoft.FSharp.Core.Unit unitVar) {
      if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::FensaTor.Desktop.TargetFilterChipDto[]>(@this.doj,
      obj.doj)) {
        // dok passes when the values are == or both are NaN, matching the NaN rule used for dme
        // and dmz above.
        if ((@this.dok == obj.dok) || (global::System.Double.IsNaN(@this.dok) && global::System.Double.IsNaN(obj.dok))) {
          if ((@this.dol) ==
            (obj.dol)) {
            if ((@this.dom) ==
              (obj.dom)) {
              if ((@this.don) ==
                (obj.don)) {
                if ((@this.doo) ==
                  (obj.doo)) {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Nullable<global::System.DateTime>>(@this.dop,
                  obj.dop)) {
                    if ((@this.doq) ==
                      (obj.doq)) {
                      return EqualTargetDetailTailDirect(@this, obj, default);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
  }
}
