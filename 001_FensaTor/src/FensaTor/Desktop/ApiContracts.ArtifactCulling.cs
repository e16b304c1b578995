/*
 * Adds the culling fields to ArtifactDetails and defines the contract types for marking artifacts
 * rejected, deleting them, and reporting one artifact's rejection state. Each type is a mutable F#
 * record: public properties read and write backing fields that are hidden from the debugger. Each
 * has a parameterless constructor for serializers and a full constructor that takes every field in
 * declared order. SetRejectionRequest and DeleteArtifactsRequest compare, hash and order
 * structurally over their fields, and the first difference decides the result. ArtifactDetails
 * checks its first five fields itself and passes the rest of its equality and hashing to helper
 * functions on ApiContracts.
 */
using System;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop {
  public static partial class ApiContracts {
    public sealed partial class ArtifactDetails : System.IEquatable<ArtifactDetails>, System.Collections.IStructuralEquatable {
      /// <summary>
      /// FocuserPosition is record field 38 in ArtifactDetails' declared order and is stored in
      /// spareNumberA. The CompilationMapping index must stay equal to this field's position in the
      /// full constructor, because F# reflection and "%A" printing order fields by it.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 38)]
      public Nullable<double> FocuserPosition {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareNumberA; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareNumberA = value; }
      }
      /// <summary>
      /// FocuserTemp is field 39 and is stored in spareNumberB. It is null when no value was
      /// supplied or when the instance came from the parameterless constructor.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 39)]
      public Nullable<double> FocuserTemp {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareNumberB; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareNumberB = value; }
      }
      /// <summary>
      /// ClassificationStatus is field 40 and is kept in spareTextA. It is a plain reference
      /// string, so it may be null.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 40)]
      public string ClassificationStatus {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareTextA; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareTextA = value; }
      }
      /// <summary>
      /// ClassificationFriendlyError is field 41 and is backed by spareTextB. Like the other
      /// strings, it stays null unless set.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 41)]
      public string ClassificationFriendlyError {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareTextB; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareTextB = value; }
      }
      /// <summary>
      /// IsRejected is field 42 and is a plain bool in spareFlagA. Unlike the nullable flags after
      /// it, it cannot be absent: a default-constructed instance reads false.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 42)]
      public bool IsRejected {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareFlagA; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareFlagA = value; }
      }
      /// <summary>
      /// DarkBiasEmbedded is field 43 and is stored in spareFlagB. Because it is
      /// Nullable&lt;bool&gt;, "not known" (null) is kept apart from an explicit false.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 43)]
      public Nullable<bool> DarkBiasEmbedded {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareFlagB; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareFlagB = value; }
      }
      /// <summary>
      /// IsPreCalibrated is field 44 and is backed by spareFlagC. It has the same three states as
      /// DarkBiasEmbedded: null, false or true.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 44)]
      public Nullable<bool> IsPreCalibrated {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareFlagC; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareFlagC = value; }
      }
      /// <summary>
      /// StarsDetected is field 45, the last field, and is stored in spareFlagD. Any new field
      /// would take index 46 and a matching constructor parameter.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 45)]
      public Nullable<bool> StarsDetected {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.spareFlagD; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.spareFlagD = value; }
      }
      /// <summary>
      /// The full constructor takes all 46 fields in record order, positions 0 to 45, so a new
      /// field needs a parameter at its matching position. DynamicDependency keeps every field and
      /// property of the type when the app is trimmed, because serializers reach them through
      /// reflection.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.ArtifactDetails))]
      public ArtifactDetails(string artifactId, string category, string subtype, string originalFileName, global::System.DateTime uploadedUtc, Nullable<double> exposureTime, Nullable<global::System.DateTime> dateObs, string objectName, string equipmentGroupId, string filter, Nullable<double> ra, Nullable<double> dec, string telescope, string instrument, Nullable<double> focalLength, Nullable<double> gain, Nullable<double> offset, string readoutMode, Nullable<double> sensorTemp, Nullable<int> xBinning, Nullable<int> yBinning, string bayerPattern, Nullable<double> statMin, Nullable<double> statMax, Nullable<double> statMean, Nullable<double> statMedian, Nullable<double> statStdDev, Nullable<double> statMAD, string cameraId, Nullable<double> setTemp, Nullable<double> focalRatio, string pierSide, Nullable<double> rotatorAngle, Nullable<double> airmass, string software, Nullable<global::System.DateTime> dateAvg, Nullable<global::System.DateTime> dateLoc, Nullable<global::System.DateTime> sessionDate, Nullable<double> focuserPosition, Nullable<double> focuserTemp, string classificationStatus, string classificationFriendlyError, bool isRejected, Nullable<bool> darkBiasEmbedded, Nullable<bool> isPreCalibrated, Nullable<bool> starsDetected) {
        this.artifactId = artifactId;
        this.category = category;
        this.subtype = subtype;
        this.originalFileName = originalFileName;
        this.uploadedUtc = uploadedUtc;
        this.exposureTime = exposureTime;
        this.dateObs = dateObs;
        this.objectName = objectName;
        this.equipmentGroupId = equipmentGroupId;
        this.filter = filter;
        this.ra = ra;
        this.dec = dec;
        this.telescope = telescope;
        this.instrument = instrument;
        this.focalLength = focalLength;
        this.gain = gain;
        this.offset = offset;
        this.readoutMode = readoutMode;
        this.sensorTemp = sensorTemp;
        this.xBinning = xBinning;
        this.yBinning = yBinning;
        this.bayerPattern = bayerPattern;
        this.statMin = statMin;
        this.statMax = statMax;
        this.statMean = statMean;
        this.statMedian = statMedian;
        this.statStdDev = statStdDev;
        this.statMad = statMAD;
        this.cameraId = cameraId;
        this.setTemp = setTemp;
        this.focalRatio = focalRatio;
        this.pierSide = pierSide;
        this.rotatorAngle = rotatorAngle;
        this.airmass = airmass;
        this.software = software;
        this.dateAvg = dateAvg;
        this.dateLoc = dateLoc;
        this.sessionDate = sessionDate;
        // The last eight parameters go into the spare* backing fields that the properties above
        // expose. A parameter stored in the wrong spare field here would appear under another
        // property's name.
        this.spareNumberA = focuserPosition;
        this.spareNumberB = focuserTemp;
        this.spareTextA = classificationStatus;
        this.spareTextB = classificationFriendlyError;
        this.spareFlagA = isRejected;
        this.spareFlagB = darkBiasEmbedded;
        this.spareFlagC = isPreCalibrated;
        this.spareFlagD = starsDetected;
      }
      /// <summary>
      /// Parameterless constructor used by serializers together with the property setters. Every
      /// field keeps its default: strings and nullables are null, IsRejected is false and
      /// uploadedUtc is DateTime.MinValue.
      /// </summary>
      public ArtifactDetails() {
      }
      /// <summary>
      /// Renders the record with F#'s "%+A" structured format, which lists each field name with its
      /// value. With 46 fields the output is long.
      /// </summary>
      public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.ArtifactDetails, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.ArtifactDetails, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.Desktop.ApiContracts.ArtifactDetails>("%+A")).Invoke(this); }
      #nullable disable
      /// <summary>
      /// The comparer-based hash is computed entirely by ApiContracts.fxt. It must stay consistent
      /// with Equals(obj, comp) so that instances that compare equal also hash alike in
      /// dictionaries and sets.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp) {
        if (this != null) {
          return global::FensaTor.Desktop.ApiContracts.fxt(comp, this, null);
        }
        return 0;
      }
      #nullable restore
      /// <summary>
      /// The default hash passes F#'s GenericEqualityComparer, which gives the same structural
      /// semantics as the F# = operator.
      /// </summary>
      public sealed override int GetHashCode() { return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }
      #nullable disable
      /// <summary>
      /// Compares artifactId, category, subtype and originalFileName with ordinal, case-sensitive
      /// String.Equals, where two nulls count as equal. It then compares uploadedUtc with
      /// DateTime.Equals, which checks ticks only and ignores Kind. The first mismatch returns
      /// false; only when all five fields match does fxy compare the remaining fields. A null obj
      /// returns false.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.ArtifactDetails obj, System.Collections.IEqualityComparer comp) {
        bool result;
        if (this != null) {
          if (obj != null) {
            if (global::System.String.Equals(this.artifactId, obj.artifactId)) {
              if (global::System.String.Equals(this.category, obj.category)) {
                if (global::System.String.Equals(this.subtype, obj.subtype)) {
                  if (global::System.String.Equals(this.originalFileName, obj.originalFileName)) {
                    if (global::System.DateTime.Equals(this.uploadedUtc, obj.uploadedUtc)) {
                      result = global::FensaTor.Desktop.ApiContracts.fxy(this, obj, comp, null);
                    }
                    else {
                      result = false;
                    }
                  }
                  else {
                    result = false;
                  }
                }
                else {
                  result = false;
                }
              }
              else {
                result = false;
              }
            }
            else {
              result = false;
            }
          }
          else {
            result = false;
          }
        }
        else {
          result = (obj is null);
        }
        return result;
      }
      #nullable restore
      /// <summary>
      /// Non-generic overload for IStructuralEquatable. A null obj or an object of another type
      /// fails the as-cast and returns false instead of throwing.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        global::FensaTor.Desktop.ApiContracts.ArtifactDetails other;
        global::FensaTor.Desktop.ApiContracts.ArtifactDetails self = this;
        other = obj as global::FensaTor.Desktop.ApiContracts.ArtifactDetails;
        if (other != null)
          return self.Equals(other, comp);
        return false;
      }
      #nullable disable
      /// <summary>
      /// Equality without a comparer is passed entirely to fyd once obj is known to be non-null. A
      /// null obj returns false.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.ArtifactDetails obj) {
        bool result;
        if (this != null) {
          if (obj != null) {
            result = global::FensaTor.Desktop.ApiContracts.fyd(this, obj, null);
          }
          else {
            result = false;
          }
        }
        else {
          result = (obj is null);
        }
        return result;
      }
      #nullable restore
      /// <summary>
      /// The Object.Equals override calls the typed Equals above, so collections that use default
      /// equality get the same structural result. Objects of other types return false.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::FensaTor.Desktop.ApiContracts.ArtifactDetails other;
        other = obj as global::FensaTor.Desktop.ApiContracts.ArtifactDetails;
        if (other != null)
          return this.Equals(other);
        return false;
      }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed partial class SetRejectionRequest : System.IEquatable<SetRejectionRequest>, System.Collections.IStructuralEquatable, System.IComparable<SetRejectionRequest>, System.IComparable, System.Collections.IStructuralComparable {
      /// <summary>
      /// artifactIds is the first field compared and hashed. It is null on an instance built with
      /// the parameterless constructor and not yet filled in.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string[] artifactIds;
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool rejected;
      /// <summary>
      /// sessionDate is held as a string, so ordering and equality on it are textual and ordinal,
      /// not calendar-based.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string sessionDate;
      /// <summary>
      /// The getter returns the stored array itself. If its elements are changed after the request
      /// is used as a dictionary key, its hash changes too.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string[] ArtifactIds {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.artifactIds; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.artifactIds = value; }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool Rejected {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.rejected; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.rejected = value; }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string SessionDate {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.sessionDate; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.sessionDate = value; }
      }
      /// <summary>
      /// Fields are assigned in record order 0 to 2, which is also the order in which CompareTo and
      /// Equals check them.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.SetRejectionRequest))]
      public SetRejectionRequest(string[] artifactIds, bool rejected, string sessionDate) {
        this.artifactIds = artifactIds;
        this.rejected = rejected;
        this.sessionDate = sessionDate;
      }
      /// <summary>
      /// Serializer constructor. Every field keeps its default: artifactIds and sessionDate are
      /// null and rejected is false.
      /// </summary>
      public SetRejectionRequest() {
      }
      public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.SetRejectionRequest, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.SetRejectionRequest, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.Desktop.ApiContracts.SetRejectionRequest>("%+A")).Invoke(this); }
      #nullable disable
      /// <summary>
      /// Orders by artifactIds, then rejected, then sessionDate, and returns the first nonzero
      /// result as is. The arrays go through F# generic comparison, which compares them
      /// structurally rather than by reference. When obj is null, this instance sorts after it and
      /// the method returns 1.
      /// </summary>
      public int CompareTo(global::FensaTor.Desktop.ApiContracts.SetRejectionRequest obj) {
        System.Collections.IComparer comp;
        int idsOrder;
        int rejectedOrder;
        if (this != null) {
          if (obj != null) {
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            idsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.artifactIds, obj.artifactIds);
            if (idsOrder < 0)
              return idsOrder;
            if (idsOrder > 0)
              return idsOrder;
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            bool thisRejected = this.rejected;
            bool otherRejected = obj.rejected;
            // false counts as 0 and true as 1, so a request with rejected false sorts before one
            // with true. For example, true against false gives 1 - 0 = 1.
            rejectedOrder = (thisRejected ? 1 : 0) - (otherRejected ? 1 : 0);
            if (rejectedOrder < 0)
              return rejectedOrder;
            if (rejectedOrder > 0)
              return rejectedOrder;
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Ordinal comparison ranks strings by UTF-16 code units, so the culture has no effect,
            // and a null sessionDate sorts before any string.
            return global::System.String.CompareOrdinal(this.sessionDate, obj.sessionDate);
          }
          else {
            return 1;
          }
        }
        else if (obj != null)
          return -1;
        else
          return 0;
      }
      /// <summary>
      /// The argument is cast without a type check, so an object of another type throws
      /// InvalidCastException. A null argument passes through the cast and returns 1.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((global::FensaTor.Desktop.ApiContracts.SetRejectionRequest)obj);
      }
      #nullable restore
      /// <summary>
      /// Uses the same field order as the typed CompareTo, but the array comparison uses the
      /// caller's comparer. sessionDate is still compared ordinally whatever comp is, and an
      /// argument of the wrong type makes the cast throw.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp) {
        global::FensaTor.Desktop.ApiContracts.SetRejectionRequest other = (global::FensaTor.Desktop.ApiContracts.SetRejectionRequest)obj;
        int idsOrder;
        int rejectedOrder;
        if (this != null) {
          if ((global::FensaTor.Desktop.ApiContracts.SetRejectionRequest)obj != null) {
            idsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.artifactIds, other.artifactIds);
            if (idsOrder < 0)
              return idsOrder;
            if (idsOrder > 0)
              return idsOrder;
            bool thisRejected = this.rejected;
            bool otherRejected = other.rejected;
            rejectedOrder = (thisRejected ? 1 : 0) - (otherRejected ? 1 : 0);
            if (rejectedOrder < 0)
              return rejectedOrder;
            if (rejectedOrder > 0)
              return rejectedOrder;
            return global::System.String.CompareOrdinal(this.sessionDate, other.sessionDate);
          }
          else {
            return 1;
          }
        }
        else if ((global::FensaTor.Desktop.ApiContracts.SetRejectionRequest)obj != null)
          return -1;
        else
          return 0;
      }
      #nullable disable
      /// <summary>
      /// Folds each field's hash into the running value in declared order: hash = -1640531527 +
      /// (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)). For example, starting from 0 with an
      /// array hash h, the first step gives -1640531527 + h. The rejected step then adds 1 for true
      /// or 0 for false on top of the shifted value.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp) {
        int hash = 0;
        if (this != null) {
          hash = (-1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this.artifactIds) + ((hash << 6) + (hash >> 2))));
          hash = (-1640531527 + ((this.rejected ? 1 : 0) + ((hash << 6) + (hash >> 2))));
          // A null sessionDate contributes 0, so comp is never called with null.
          hash = (-1640531527 + (((this.sessionDate is null) ? 0 : comp.GetHashCode(this.sessionDate)) + ((hash << 6) + (hash >> 2))));
        }
        else {
          hash = 0;
        }
        return hash;
      }
      #nullable restore
      /// <summary>
      /// The default hash uses F#'s GenericEqualityComparer, so it matches the structural Equals
      /// below.
      /// </summary>
      public sealed override int GetHashCode() { return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }
      #nullable disable
      /// <summary>
      /// Compares the arrays through comp, then the rejected flags, then sessionDate with ordinal
      /// String.Equals, and stops at the first mismatch. It covers the same three fields as
      /// GetHashCode(comp), so equal instances hash alike.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.SetRejectionRequest obj, System.Collections.IEqualityComparer comp) {
        bool result;
        if (this != null) {
          if (obj != null) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.artifactIds, obj.artifactIds)) {
              if (this.rejected == obj.rejected) {
                return global::System.String.Equals(this.sessionDate, obj.sessionDate);
              }
              else {
                result = false;
              }
            }
            else {
              result = false;
            }
          }
          else {
            result = false;
          }
        }
        else {
          result = (obj is null);
        }
        return result;
      }
      #nullable restore
      /// <summary>
      /// A null obj or one of another type fails the as-cast and returns false. Anything else goes
      /// to the typed comparer overload.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        global::FensaTor.Desktop.ApiContracts.SetRejectionRequest other;
        global::FensaTor.Desktop.ApiContracts.SetRejectionRequest self = this;
        other = obj as global::FensaTor.Desktop.ApiContracts.SetRejectionRequest;
        if (other != null)
          return self.Equals(other, comp);
        return false;
      }
      #nullable disable
      /// <summary>
      /// The comparer-free Equals checks the arrays with F#'s ER generic equality, the same as the
      /// F# = operator, which compares elements pairwise. It then checks rejected and sessionDate
      /// as the comparer overload does.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.SetRejectionRequest obj) {
        bool result;
        if (this != null) {
          if (obj != null) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.artifactIds, obj.artifactIds)) {
              if (this.rejected == obj.rejected) {
                return global::System.String.Equals(this.sessionDate, obj.sessionDate);
              }
              else {
                result = false;
              }
            }
            else {
              result = false;
            }
          }
          else {
            result = false;
          }
        }
        else {
          result = (obj is null);
        }
        return result;
      }
      #nullable restore
      /// <summary>
      /// The Object.Equals override calls the typed Equals above, so default equality in
      /// collections is structural.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::FensaTor.Desktop.ApiContracts.SetRejectionRequest other;
        other = obj as global::FensaTor.Desktop.ApiContracts.SetRejectionRequest;
        if (other != null)
          return this.Equals(other);
        return false;
      }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed partial class DeleteArtifactsRequest : System.IEquatable<DeleteArtifactsRequest>, System.Collections.IStructuralEquatable, System.IComparable<DeleteArtifactsRequest>, System.IComparable, System.Collections.IStructuralComparable {
      /// <summary>
      /// artifactIds is compared and checked for equality first, but it is hashed last.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string[] artifactIds;
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string sessionDate;
      /// <summary>
      /// confirmedCount is a plain int, so it is 0 on a default-constructed request. It is the last
      /// tie-breaker in CompareTo.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int confirmedCount;
      /// <summary>
      /// The getter hands out the stored array itself, so changing its elements changes this
      /// request's equality and hash.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string[] ArtifactIds {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.artifactIds; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.artifactIds = value; }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string SessionDate {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.sessionDate; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.sessionDate = value; }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int ConfirmedCount {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.confirmedCount; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.confirmedCount = value; }
      }
      /// <summary>
      /// Parameters follow record order 0 to 2, matching the CompilationMapping indices on the
      /// properties.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest))]
      public DeleteArtifactsRequest(string[] artifactIds, string sessionDate, int confirmedCount) {
        this.artifactIds = artifactIds;
        this.sessionDate = sessionDate;
        this.confirmedCount = confirmedCount;
      }
      /// <summary>
      /// Serializer constructor. The fields stay null, null and 0 until the setters run.
      /// </summary>
      public DeleteArtifactsRequest() {
      }
      public override string ToString() { return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest>("%+A")).Invoke(this); }
      #nullable disable
      /// <summary>
      /// Orders by artifactIds, then ordinal sessionDate, then confirmedCount, and returns the
      /// first nonzero result. When obj is null, the method returns 1, so null sorts first.
      /// </summary>
      public int CompareTo(global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest obj) {
        System.Collections.IComparer comp;
        int idsOrder;
        int dateOrder;
        if (this != null) {
          if (obj != null) {
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            idsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.artifactIds, obj.artifactIds);
            if (idsOrder < 0)
              return idsOrder;
            if (idsOrder > 0)
              return idsOrder;
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            dateOrder = global::System.String.CompareOrdinal(this.sessionDate, obj.sessionDate);
            if (dateOrder < 0)
              return dateOrder;
            if (dateOrder > 0)
              return dateOrder;
            comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            int thisCount = this.confirmedCount;
            int otherCount = obj.confirmedCount;
            // This form yields only -1, 0 or 1 and avoids the overflow that a plain a - b would
            // hit, for example int.MinValue - 1. For counts 3 and 5 it gives 0 - 1 = -1.
            return (thisCount > otherCount ? 1 : 0) - (thisCount < otherCount ? 1 : 0);
          }
          else {
            return 1;
          }
        }
        else if (obj != null)
          return -1;
        else
          return 0;
      }
      /// <summary>
      /// The unchecked cast throws InvalidCastException for an object of another type. A null
      /// argument returns 1 through the typed CompareTo.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest)obj);
      }
      #nullable restore
      /// <summary>
      /// Uses the same order as the typed CompareTo, but the arrays use the caller's comparer while
      /// sessionDate and confirmedCount ignore it.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp) {
        global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest other = (global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest)obj;
        int idsOrder;
        if (this != null) {
          if ((global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest)obj != null) {
            idsOrder = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this.artifactIds, other.artifactIds);
            if (idsOrder < 0)
              return idsOrder;
            if (idsOrder > 0)
              return idsOrder;
            int dateOrder = global::System.String.CompareOrdinal(this.sessionDate, other.sessionDate);
            if (dateOrder < 0)
              return dateOrder;
            if (dateOrder > 0)
              return dateOrder;
            int thisCount = this.confirmedCount;
            int otherCount = other.confirmedCount;
            return (thisCount > otherCount ? 1 : 0) - (thisCount < otherCount ? 1 : 0);
          }
          else {
            return 1;
          }
        }
        else if ((global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest)obj != null)
          return -1;
        else
          return 0;
      }
      #nullable disable
      /// <summary>
      /// Folds the fields in reverse declared order (confirmedCount, then sessionDate, then
      /// artifactIds) with the same mixing step as SetRejectionRequest. The order differs from
      /// Equals, but the same three fields are used, so equal instances still hash alike. With
      /// confirmedCount 0, the first step gives -1640531527 + (0 + 0) = -1640531527.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp) {
        int hash = 0;
        if (this != null) {
          hash = (-1640531527 + (this.confirmedCount + ((hash << 6) + (hash >> 2))));
          // A null sessionDate adds 0 instead of going through comp.
          hash = (-1640531527 + (((this.sessionDate is null) ? 0 : comp.GetHashCode(this.sessionDate)) + ((hash << 6) + (hash >> 2))));
          hash = (-1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this.artifactIds) + ((hash << 6) + (hash >> 2))));
        }
        else {
          hash = 0;
        }
        return hash;
      }
      #nullable restore
      public sealed override int GetHashCode() { return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer); }
      #nullable disable
      /// <summary>
      /// Checks the arrays through comp, then sessionDate with ordinal String.Equals, then
      /// confirmedCount for exact equality, and stops at the first mismatch. A null obj returns
      /// false.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest obj, System.Collections.IEqualityComparer comp) {
        bool result;
        if (this != null) {
          if (obj != null) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this.artifactIds, obj.artifactIds)) {
              if (global::System.String.Equals(this.sessionDate, obj.sessionDate)) {
                return this.confirmedCount == obj.confirmedCount;
              }
              else {
                result = false;
              }
            }
            else {
              result = false;
            }
          }
          else {
            result = false;
          }
        }
        else {
          result = (obj is null);
        }
        return result;
      }
      #nullable restore
      /// <summary>
      /// An argument of another type, or null, returns false through the as-cast rather than
      /// throwing.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest other;
        global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest self = this;
        other = obj as global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest;
        if (other != null)
          return self.Equals(other, comp);
        return false;
      }
      #nullable disable
      /// <summary>
      /// The comparer-free path uses F#'s ER generic equality for the arrays and the same ordinal
      /// and integer checks for the other two fields.
      /// </summary>
      public bool Equals(global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest obj) {
        bool result;
        if (this != null) {
          if (obj != null) {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this.artifactIds, obj.artifactIds)) {
              if (global::System.String.Equals(this.sessionDate, obj.sessionDate)) {
                return this.confirmedCount == obj.confirmedCount;
              }
              else {
                result = false;
              }
            }
            else {
              result = false;
            }
          }
          else {
            result = false;
          }
        }
        else {
          result = (obj is null);
        }
        return result;
      }
      #nullable restore
      /// <summary>
      /// The Object.Equals override routes to the typed Equals, so hash-based collections see
      /// structural equality.
      /// </summary>
      public sealed override bool Equals(object obj) {
        global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest other;
        other = obj as global::FensaTor.Desktop.ApiContracts.DeleteArtifactsRequest;
        if (other != null)
          return this.Equals(other);
        return false;
      }
    }

    [Serializable]
    [CLIMutable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public sealed partial class CullUpdatedItem : System.IEquatable<CullUpdatedItem>, System.Collections.IStructuralEquatable, System.IComparable<CullUpdatedItem>, System.IComparable, System.Collections.IStructuralComparable {
      /// <summary>
      /// artifactId pairs an artifact ID with the rejection flag next to it. It is null on a
      /// default-constructed item.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string artifactId;
      [global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool isRejected;
      /// <summary>
      /// ArtifactId is record field 0 and IsRejected is field 1, matching the constructor's
      /// parameter order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string ArtifactId {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.artifactId; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.artifactId = value; }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public bool IsRejected {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return this.isRejected; }
        [global::System.Diagnostics.DebuggerNonUserCode]
        set { this.isRejected = value; }
      }
      /// <summary>
      /// Stores both values as given, without checks, so a null artifactId is accepted.
      /// </summary>
      [System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::FensaTor.Desktop.ApiContracts.CullUpdatedItem))]
      public CullUpdatedItem(string artifactId, bool isRejected) {
        this.artifactId = artifactId;
        this.isRejected = isRejected;
      }
      /// <summary>
      /// Serializer constructor. artifactId stays null and isRejected stays false until the setters
      /// run.
      /// </summary>
      public CullUpdatedItem() {
      }
    }
  }
}
