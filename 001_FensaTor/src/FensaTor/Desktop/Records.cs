// The shared catalogue records: F# records and unions rendered as C#. Each record keeps its
// renamed backing names (bux…, cuy…, cva…) and, where callers read them so, the F# property names.
using System;
using System.Collections;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ArtifactComparers = global::Alignment.Helpers.ArtifactComparers;

namespace FensaTor.Desktop
{
/// <summary>
/// One catalogued file: the F# record behind every catalogue job, with its 76 fields in
/// constructor order. Hash and the equality tail (bwp onward) are in ArtifactComparers.ArtifactRecordEquality.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed partial class ArtifactRecord : IEquatable<ArtifactRecord>, IStructuralEquatable
{
    /// <summary>
    /// First field compared in Equals, ordinally through string.Equals; resolveCalibration uses it
    /// as the key for the session calibration update and as the id it collects for dropping tiles.
    /// </summary>
    public string bux { get; }
    /// <summary>
    /// Compared ordinally like bux; string.Equals treats two nulls as equal, so a null matches only
    /// another null.
    /// </summary>
    public string buy { get; }
    /// <summary>
    /// The only long field; Equals checks it with == and needs no comparer for it.
    /// </summary>
    public long buz { get; }
    /// <summary>
    /// bva and bvb are compared through F# generic equality with the given comparer, which for
    /// DateTime ends in DateTime.Equals: the same ticks with a different Kind count as equal.
    /// </summary>
    public DateTime bva { get; }
    public DateTime bvb { get; }
    public string bvc { get; }
    public string bvd { get; }
    public string bve { get; }
    /// <summary>
    /// From here most fields are FSharpOption values, and F# stores None as a null reference. That
    /// is why every comparison goes through the F# generic equality helpers: a direct Equals call
    /// on a None field would throw.
    /// </summary>
    public FSharpOption<string> bvf { get; }
    public FSharpOption<string> bvg { get; }
    public FSharpOption<int> bvh { get; }
    public FSharpOption<int> bvi { get; }
    public FSharpOption<int> bvj { get; }
    public FSharpOption<string> bvk { get; }
    /// <summary>
    /// Optional doubles are where the two comparers differ. Under GenericEqualityERComparer Some
    /// nan equals Some nan, while under GenericEqualityComparer it does not.
    /// </summary>
    public FSharpOption<double> bvl { get; }
    public FSharpOption<DateTime> bvm { get; }
    public FSharpOption<string> bvn { get; }
    public FSharpOption<string> bvo { get; }
    public FSharpOption<double> bvp { get; }
    public FSharpOption<double> bvq { get; }
    public FSharpOption<double> bvr { get; }
    public FSharpOption<double> bvs { get; }
    public FSharpOption<string> bvt { get; }
    public FSharpOption<string> bvu { get; }
    public FSharpOption<double> bvv { get; }
    public FSharpOption<double> bvw { get; }
    public FSharpOption<double> bvx { get; }
    public FSharpOption<string> bvy { get; }
    public FSharpOption<double> bvz { get; }
    public FSharpOption<int> bwa { get; }
    public FSharpOption<int> bwb { get; }
    public FSharpOption<string> bwc { get; }
    public FSharpOption<double> bwd { get; }
    public FSharpOption<double> bwe { get; }
    public FSharpOption<string> bwf { get; }
    public FSharpOption<double> bwg { get; }
    public FSharpOption<int> bwh { get; }
    public FSharpOption<int> bwi { get; }
    public FSharpOption<double> bwj { get; }
    public FSharpOption<string> bwk { get; }
    public FSharpOption<double> bwl { get; }
    public FSharpOption<double> bwm { get; }
    public FSharpOption<string> bwn { get; }
    /// <summary>
    /// bwo is the last field that Equals compares itself; bwp and every later field are left to
    /// ArtifactComparers.AreFirstFieldsEqual, so a change to those fields has to be matched there.
    /// </summary>
    public FSharpOption<DateTime> bwo { get; }
    public FSharpOption<DateTime> bwp { get; }
    public FSharpOption<DateTime> bwq { get; }
    public FSharpOption<double> bwr { get; }
    public FSharpOption<double> bws { get; }
    public FSharpOption<int> bwt { get; }
    /// <summary>
    /// bwu is the only non-optional field after bve, so it always holds a value; its comparison
    /// happens inside ArtifactComparers, not in Equals here.
    /// </summary>
    public bool bwu { get; }
    /// <summary>
    /// resolveCalibration passes bwv to Projections.matchFieldSet for both the bias and the dark
    /// lookup of a light.
    /// </summary>
    public FSharpOption<string> bwv { get; }
    public FSharpOption<int> bww { get; }
    public FSharpOption<int> bwx { get; }
    public FSharpOption<int> bwy { get; }
    public FSharpOption<double> bwz { get; }
    public FSharpOption<double> bxa { get; }
    public FSharpOption<double> bxb { get; }
    public FSharpOption<double> bxc { get; }
    public FSharpOption<double> bxd { get; }
    public FSharpOption<double> bxe { get; }
    public FSharpOption<string> bxf { get; }
    /// <summary>
    /// An option wrapping an F# list: None is a null reference while Some of an empty list is not,
    /// so those are two distinct states.
    /// </summary>
    public FSharpOption<FSharpList<string>> bxg { get; }
    public FSharpOption<bool> bxh { get; }
    public FSharpOption<bool> bxi { get; }
    public FSharpOption<int> bxj { get; }
    public FSharpOption<double> bxk { get; }
    public FSharpOption<double> bxl { get; }
    public FSharpOption<double> bxm { get; }
    public FSharpOption<double> bxn { get; }
    public FSharpOption<double> bxo { get; }
    public FSharpOption<double> bxp { get; }
    public FSharpOption<bool> bxq { get; }
    public FSharpOption<string> bxr { get; }
    public FSharpOption<string> bxs { get; }
    public FSharpOption<DateTime> bxt { get; }
    public FSharpOption<string> bxu { get; }

    /// <summary>
    /// LiteDB creates records through this constructor when reading them back, matching its
    /// parameters to document fields by name.
    /// </summary>
    [BsonCtor]
    public ArtifactRecord(string bux, string buy, long buz, DateTime bva, DateTime bvb, string bvc, string bvd, string bve, FSharpOption<string> bvf, FSharpOption<string> bvg, FSharpOption<int> bvh, FSharpOption<int> bvi, FSharpOption<int> bvj, FSharpOption<string> bvk, FSharpOption<double> bvl, FSharpOption<DateTime> bvm, FSharpOption<string> bvn, FSharpOption<string> bvo, FSharpOption<double> bvp, FSharpOption<double> bvq, FSharpOption<double> bvr, FSharpOption<double> bvs, FSharpOption<string> bvt, FSharpOption<string> bvu, FSharpOption<double> bvv, FSharpOption<double> bvw, FSharpOption<double> bvx, FSharpOption<string> bvy, FSharpOption<double> bvz, FSharpOption<int> bwa, FSharpOption<int> bwb, FSharpOption<string> bwc, FSharpOption<double> bwd, FSharpOption<double> bwe, FSharpOption<string> bwf, FSharpOption<double> bwg, FSharpOption<int> bwh, FSharpOption<int> bwi, FSharpOption<double> bwj, FSharpOption<string> bwk, FSharpOption<double> bwl, FSharpOption<double> bwm, FSharpOption<string> bwn, FSharpOption<DateTime> bwo, FSharpOption<DateTime> bwp, FSharpOption<DateTime> bwq, FSharpOption<double> bwr, FSharpOption<double> bws, FSharpOption<int> bwt, bool bwu, FSharpOption<string> bwv, FSharpOption<int> bww, FSharpOption<int> bwx, FSharpOption<int> bwy, FSharpOption<double> bwz, FSharpOption<double> bxa, FSharpOption<double> bxb, FSharpOption<double> bxc, FSharpOption<double> bxd, FSharpOption<double> bxe, FSharpOption<string> bxf, FSharpOption<FSharpList<string>> bxg, FSharpOption<bool> bxh, FSharpOption<bool> bxi, FSharpOption<int> bxj, FSharpOption<double> bxk, FSharpOption<double> bxl, FSharpOption<double> bxm, FSharpOption<double> bxn, FSharpOption<double> bxo, FSharpOption<double> bxp, FSharpOption<bool> bxq, FSharpOption<string> bxr, FSharpOption<string> bxs, FSharpOption<DateTime> bxt, FSharpOption<string> bxu)
    {
        // Each argument is stored as given with no checks, so null strings and None (null) options
        // both reach the fields unchanged.
        this.bux = bux; this.buy = buy; this.buz = buz; this.bva = bva; this.bvb = bvb; this.bvc = bvc; this.bvd = bvd; this.bve = bve; this.bvf = bvf; this.bvg = bvg; this.bvh = bvh; this.bvi = bvi; this.bvj = bvj; this.bvk = bvk; this.bvl = bvl; this.bvm = bvm; this.bvn = bvn; this.bvo = bvo; this.bvp = bvp; this.bvq = bvq; this.bvr = bvr; this.bvs = bvs; this.bvt = bvt; this.bvu = bvu; this.bvv = bvv; this.bvw = bvw; this.bvx = bvx; this.bvy = bvy; this.bvz = bvz; this.bwa = bwa; this.bwb = bwb; this.bwc = bwc; this.bwd = bwd; this.bwe = bwe; this.bwf = bwf; this.bwg = bwg; this.bwh = bwh; this.bwi = bwi; this.bwj = bwj; this.bwk = bwk; this.bwl = bwl; this.bwm = bwm; this.bwn = bwn; this.bwo = bwo; this.bwp = bwp; this.bwq = bwq; this.bwr = bwr; this.bws = bws; this.bwt = bwt; this.bwu = bwu; this.bwv = bwv; this.bww = bww; this.bwx = bwx; this.bwy = bwy; this.bwz = bwz; this.bxa = bxa; this.bxb = bxb; this.bxc = bxc; this.bxd = bxd; this.bxe = bxe; this.bxf = bxf; this.bxg = bxg; this.bxh = bxh; this.bxi = bxi; this.bxj = bxj; this.bxk = bxk; this.bxl = bxl; this.bxm = bxm; this.bxn = bxn; this.bxo = bxo; this.bxp = bxp; this.bxq = bxq; this.bxr = bxr; this.bxs = bxs; this.bxt = bxt; this.bxu = bxu;
    }

    /// <summary>
    /// Formats through the F# printf engine with %+A, which prints the record structurally with its
    /// field names and values.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ArtifactRecord, string>, Unit, string, string, ArtifactRecord>("%+A")).Invoke(this);

    /// <summary>
    /// Hashing is left wholly to ArtifactComparers.ComputeRecordHashCode, which gets the caller's
    /// comparer and null; it has to agree with Equals, so records that are equal must hash alike.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) => ArtifactComparers.ComputeRecordHashCode(comp, this, null);

    /// <summary>
    /// Plain GetHashCode fixes the comparer to GenericEqualityComparer, while plain Equals uses
    /// GenericEqualityERComparer; the two treat NaN differently.
    /// </summary>
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// A null or any other type fails the pattern and yields false before the typed overload runs.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) => obj is ArtifactRecord r && Equals(r, comp);

    public bool Equals(ArtifactRecord obj, IEqualityComparer comp)
    {
        // A null argument is never equal; comparing a record with itself takes no shortcut and
        // still walks every field.
        if (obj is null) return false;
        // The chained && stops at the first mismatch. For example, two records with the same bux
        // but different buy return false after two string comparisons, without reaching the
        // options or AreFirstFieldsEqual.
        return string.Equals(bux, obj.bux) && string.Equals(buy, obj.buy) && buz == obj.buz && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, bva, obj.bva) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<DateTime>(comp, bvb, obj.bvb) && string.Equals(bvc, obj.bvc) && string.Equals(bvd, obj.bvd) && string.Equals(bve, obj.bve) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvf, obj.bvf) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvg, obj.bvg) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bvh, obj.bvh) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bvi, obj.bvi) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bvj, obj.bvj) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvk, obj.bvk) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvl, obj.bvl) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<DateTime>>(comp, bvm, obj.bvm) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvn, obj.bvn) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvo, obj.bvo) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvp, obj.bvp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvq, obj.bvq) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvr, obj.bvr) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvs, obj.bvs) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvt, obj.bvt) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvu, obj.bvu) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvv, obj.bvv) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvw, obj.bvw) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvx, obj.bvx) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bvy, obj.bvy) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bvz, obj.bvz) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bwa, obj.bwa) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bwb, obj.bwb) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bwc, obj.bwc) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bwd, obj.bwd) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bwe, obj.bwe) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bwf, obj.bwf) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bwg, obj.bwg) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bwh, obj.bwh) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, bwi, obj.bwi) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bwj, obj.bwj) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bwk, obj.bwk) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bwl, obj.bwl) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, bwm, obj.bwm) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, bwn, obj.bwn) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<DateTime>>(comp, bwo, obj.bwo) && ArtifactComparers.AreFirstFieldsEqual(this, obj, comp, null);
    }

    /// <summary>
    /// The typed Equals applies ER semantics, so a record holding Some nan in an optional double
    /// still equals itself, and lookups in sets and dictionaries still find it.
    /// </summary>
    public bool Equals(ArtifactRecord obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);

    /// <summary>
    /// Routes object equality through the typed overload, so object.Equals and IEquatable give the
    /// same answer.
    /// </summary>
    public override bool Equals(object obj) => obj is ArtifactRecord r && Equals(r);
}

/// <summary>
/// The editable header values of one artifact (UpdateProperties); applyProperties copies them
/// into a new ArtifactRecord.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ArtifactProperties
{
    /// <summary>
    /// All 22 fields are optional and the class defines no equality of its own, so two instances
    /// compare by reference; a None here is a null reference.
    /// </summary>
    public FSharpOption<string> cdx { get; }
    public FSharpOption<string> cdy { get; }
    public FSharpOption<string> cdz { get; }
    public FSharpOption<DateTime> cea { get; }
    public FSharpOption<double> ceb { get; }
    public FSharpOption<string> cec { get; }
    public FSharpOption<double> ced { get; }
    public FSharpOption<double> cee { get; }
    public FSharpOption<double> cef { get; }
    public FSharpOption<double> ceg { get; }
    public FSharpOption<string> ceh { get; }
    public FSharpOption<string> cei { get; }
    public FSharpOption<double> cej { get; }
    public FSharpOption<double> cek { get; }
    public FSharpOption<double> cel { get; }
    public FSharpOption<string> cem { get; }
    public FSharpOption<int> cen { get; }
    public FSharpOption<int> ceo { get; }
    public FSharpOption<string> cep { get; }
    public FSharpOption<double> ceq { get; }
    public FSharpOption<DateTime> cer { get; }
    public FSharpOption<string> ces { get; }

    /// <summary>
    /// Arguments are stored unchecked in parameter order; unlike ArtifactRecord, this constructor
    /// carries no BsonCtor attribute.
    /// </summary>
    public ArtifactProperties(FSharpOption<string> cdx, FSharpOption<string> cdy, FSharpOption<string> cdz, FSharpOption<DateTime> cea, FSharpOption<double> ceb, FSharpOption<string> cec, FSharpOption<double> ced, FSharpOption<double> cee, FSharpOption<double> cef, FSharpOption<double> ceg, FSharpOption<string> ceh, FSharpOption<string> cei, FSharpOption<double> cej, FSharpOption<double> cek, FSharpOption<double> cel, FSharpOption<string> cem, FSharpOption<int> cen, FSharpOption<int> ceo, FSharpOption<string> cep, FSharpOption<double> ceq, FSharpOption<DateTime> cer, FSharpOption<string> ces)
    {
        this.cdx = cdx; this.cdy = cdy; this.cdz = cdz; this.cea = cea; this.ceb = ceb; this.cec = cec; this.ced = ced; this.cee = cee; this.cef = cef; this.ceg = ceg; this.ceh = ceh;
        this.cei = cei; this.cej = cej; this.cek = cek; this.cel = cel; this.cem = cem; this.cen = cen; this.ceo = ceo; this.cep = cep; this.ceq = ceq; this.cer = cer; this.ces = ces;
    }
}

/// <summary>
/// One change to the catalogue, handed to every subscriber with its DeltaOrigin:
/// Added | Updated | Removed of artifactId | Cleared | StatsBackfilled.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public abstract class CatalogDelta
{
    /// <summary>
    /// Each constant matches the Tag its case returns, numbered from 0; code that switches on Tag
    /// depends on the two staying in step.
    /// </summary>
    public static class Tags
    {
        public const int Added = 0;
        public const int Updated = 1;
        public const int Removed = 2;
        public const int Cleared = 3;
        public const int StatsBackfilled = 4;
    }

    public abstract int Tag { get; }

    public bool IsAdded => Tag == Tags.Added;
    public bool IsUpdated => Tag == Tags.Updated;
    public bool IsRemoved => Tag == Tags.Removed;
    public bool IsCleared => Tag == Tags.Cleared;
    public bool IsStatsBackfilled => Tag == Tags.StatsBackfilled;

    /// <summary>
    /// The case constructors are internal, so outside the assembly these factories and Cleared are
    /// the only way to build a delta.
    /// </summary>
    public static CatalogDelta NewAdded(ArtifactRecord item) => new Added(item);
    public static CatalogDelta NewUpdated(ArtifactRecord item) => new Updated(item);
    /// <summary>
    /// Removed carries only the id string, so a subscriber cannot read the removed artifact's
    /// fields from the delta.
    /// </summary>
    public static CatalogDelta NewRemoved(string artifactId) => new Removed(artifactId);
    /// <summary>
    /// One shared instance serves every Cleared delta, which works because the case holds no data;
    /// ClearedCase is internal, so outside code recognises it by IsCleared or Tag.
    /// </summary>
    public static CatalogDelta Cleared { get; } = new ClearedCase();
    public static CatalogDelta NewStatsBackfilled(ArtifactRecord item) => new StatsBackfilled(item);

    public sealed class Added : CatalogDelta
    {
        /// <summary>
        /// Item returns the same reference that was stored, so the delta shares the record object
        /// with whoever built it.
        /// </summary>
        internal readonly ArtifactRecord item;
        internal Added(ArtifactRecord item) { this.item = item; }
        public ArtifactRecord Item => item;
        public override int Tag => Tags.Added;
    }

    public sealed class Updated : CatalogDelta
    {
        internal readonly ArtifactRecord item;
        internal Updated(ArtifactRecord item) { this.item = item; }
        public ArtifactRecord Item => item;
        public override int Tag => Tags.Updated;
    }

    public sealed class Removed : CatalogDelta
    {
        internal readonly string _artifactId;
        internal Removed(string artifactId) { _artifactId = artifactId; }
        public string artifactId => _artifactId;
        public override int Tag => Tags.Removed;
    }

    internal sealed class ClearedCase : CatalogDelta
    {
        public override int Tag => Tags.Cleared;
    }

    /// <summary>
    /// Carries a full record like Added and Updated, so these three cases differ only by Tag or
    /// type.
    /// </summary>
    public sealed class StatsBackfilled : CatalogDelta
    {
        internal readonly ArtifactRecord item;
        internal StatsBackfilled(ArtifactRecord item) { this.item = item; }
        public ArtifactRecord Item => item;
        public override int Tag => Tags.StatsBackfilled;
    }
}

/// <summary>
/// Where a catalogue change came from: this process (Local) or the file system (External).
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.SumType)]
public sealed class DeltaOrigin
{
    /// <summary>
    /// Tag 0 is Local and 1 is External; the constructor is private, so these two static instances
    /// are the only ones this class creates, and ToString prints any tag other than 0 as External.
    /// </summary>
    public int Tag { get; }
    private DeltaOrigin(int tag) { Tag = tag; }
    public static DeltaOrigin Local { get; } = new DeltaOrigin(0);
    public static DeltaOrigin External { get; } = new DeltaOrigin(1);
    public bool IsLocal => Tag == 0;
    public bool IsExternal => Tag == 1;
    public override string ToString() => IsLocal ? "Local" : "External";
}

/// <summary>
/// A target: its equipment group (Source, None when ungrouped) and object name.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TargetKey : IEquatable<TargetKey>
{
    /// <summary>
    /// Source and Name read these fields directly, and both feed Equals and GetHashCode, so a key
    /// must not change while it sits in a hashed collection.
    /// </summary>
    internal FSharpOption<string> cuy;
    internal string cuz;

    public FSharpOption<string> Source => cuy;
    public string Name => cuz;

    public TargetKey(FSharpOption<string> source, string name)
    {
        cuy = source;
        cuz = name;
    }

    /// <summary>
    /// Source is compared with F# generic equality, so two None sources (both null) match and two
    /// Some values match by their strings; Name is compared ordinally.
    /// </summary>
    public bool Equals(TargetKey obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(cuy, obj.cuy) && string.Equals(cuz, obj.cuz);
    public override bool Equals(object obj) => obj is TargetKey k && Equals(k);
    /// <summary>
    /// For example, a None source hashes to 0 under F# generic hashing, so a key with no source and
    /// a null Name hashes to 0; string hash codes can differ between processes, so the result is
    /// not fit for storing.
    /// </summary>
    public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(cuy) * 31 + (cuz?.GetHashCode() ?? 0);
    /// <summary>
    /// A None source prints as empty text, because None is a null reference.
    /// </summary>
    public override string ToString() => $"{{ Source = {cuy}; Name = {cuz} }}";
}

/// <summary>
/// A stored target (targets.litedb): canonical id, source, name, chosen reference frame, pin,
/// when it was last checked and last modified.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed partial class TargetRecord : IEquatable<TargetRecord>
{
    /// <summary>
    /// The seven fields follow the constructor's parameters in order; the public properties only
    /// read them.
    /// </summary>
    internal string cva;
    internal string cvb;
    internal string cvc;
    internal string cvd;
    internal string cve;
    /// <summary>
    /// LastChecked is nullable, so a record can exist with no check time, while LastModified always
    /// holds a DateTime.
    /// </summary>
    internal DateTime? cvf;
    internal DateTime cvg;

    public string Id => cva;
    public string Source => cvb;
    public string Name => cvc;
    public string Reference => cvd;
    public string Pinned => cve;
    public DateTime? LastChecked => cvf;
    public DateTime LastModified => cvg;

    /// <summary>
    /// LiteDB builds stored targets through this constructor, matching document fields against its
    /// parameter names.
    /// </summary>
    [BsonCtor]
    public TargetRecord(string id, string source, string name, string reference, string pinned, DateTime? lastChecked, DateTime lastModified)
    {
        cva = id; cvb = source; cvc = name; cvd = reference; cve = pinned; cvf = lastChecked; cvg = lastModified;
    }

    /// <summary>
    /// Every field takes part: strings are compared ordinally with ==, and two null LastChecked
    /// values count as equal. A field added here needs the same addition in HashTargetRecord, or
    /// equal records could hash differently.
    /// </summary>
    public bool Equals(TargetRecord obj) => obj is not null && cva == obj.cva && cvb == obj.cvb && cvc == obj.cvc && cvd == obj.cvd && cve == obj.cve && cvf == obj.cvf && cvg == obj.cvg;
    public override bool Equals(object obj) => obj is TargetRecord r && Equals(r);
}
}
