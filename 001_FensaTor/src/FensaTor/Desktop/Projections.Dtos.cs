/*
 * Declares the records that the desktop projections fill and return, together with ResolveMode,
 * CalibrationListFilter, DarkCandidateDto and the CaptureTally tuple. Each record stores its data
 * in internal fields that a positional constructor sets once, and exposes get-only properties
 * whose CompilationMapping index gives the F# field order. Constructor parameters, field indices
 * and property order must therefore stay aligned. Some types compare fields inline with F# generic
 * equality and XOR hashing instead of the comparers, and records that nest other records or arrays
 * reach into those nested types when compared.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

// The projection DTOs the routes answer with: F# records (positional constructor, field names as the
// comparers in FensaTor.Desktop.Serialization.cs read them, readable property names for JSON);
// equality, hash and order go through those comparers.
namespace FensaTor.Desktop
{
    /// <summary>
    /// One light-frame group of a session summary, with 14 fields indexed 0 to 13. Counts are plain
    /// ints, and exposure, hours, temperature, gain and offset are nullable doubles.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SessionLightGroupDto : global::System.IEquatable<SessionLightGroupDto>
    {
        internal string dbm;
        internal string dbn;
        internal int dbo;
        internal int dbp;
        internal global::System.Nullable<double> dbq;
        internal string dbr;
        internal string dbs;
        internal int dbt;
        internal string dbu;
        internal string dbv;
        internal global::System.Nullable<double> dbw;
        internal global::System.Nullable<double> dbx;
        internal global::System.Nullable<double> dby;
        internal global::System.Nullable<double> dbz;
        /// <summary>
        /// Each CompilationMapping index must equal the position of the matching constructor
        /// parameter, because F# reflection builds and reads the record by these indices; a gap or
        /// a swap puts values into the wrong property.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Camera => dbm;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Filter => dbn;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int FrameCount => dbo;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int RejectedCount => dbp;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public global::System.Nullable<double> ExposureSec => dbq;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string ObjectName => dbr;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public string EquipmentGroupId => dbs;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public int TargetCount => dbt;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public string FirstId => dbu;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public string LastId => dbv;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public global::System.Nullable<double> Hours => dbw;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public global::System.Nullable<double> Temperature => dbx;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public global::System.Nullable<double> Gain => dby;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public global::System.Nullable<double> Offset => dbz;
        /// <summary>
        /// Parameters are named after the fields, not the properties, and appear in index order. F#
        /// reflection (FSharpValue.MakeRecord) passes values in that order, so reordering the
        /// parameters moves values into other properties without a compile error when the types
        /// agree.
        /// </summary>
        public SessionLightGroupDto(string dbm, string dbn, int dbo, int dbp, global::System.Nullable<double> dbq, string dbr, string dbs, int dbt, string dbu, string dbv, global::System.Nullable<double> dbw, global::System.Nullable<double> dbx, global::System.Nullable<double> dby, global::System.Nullable<double> dbz)
        {
            this.dbm = dbm; this.dbn = dbn; this.dbo = dbo; this.dbp = dbp; this.dbq = dbq; this.dbr = dbr; this.dbs = dbs; this.dbt = dbt; this.dbu = dbu; this.dbv = dbv; this.dbw = dbw; this.dbx = dbx; this.dby = dby; this.dbz = dbz;
        }
        /// <summary>
        /// The null check runs before the comparer, so Equals(null) returns false without calling
        /// EqualSessionLightGroupDirect; the comparer's last argument is always passed as null
        /// here.
        /// </summary>
        public bool Equals(SessionLightGroupDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualSessionLightGroupDirect(this, obj, null);
        /// <summary>
        /// An object of another type, or null, gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is SessionLightGroupDto o && Equals(o);
        /// <summary>
        /// The hash is taken from the same comparer module with F#'s GenericEqualityComparer. It
        /// stays consistent with Equals only while both DtoComparers2 functions read the same
        /// fields.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashSessionLightGroup(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// One flat-frame group of a session summary, with 12 fields indexed 0 to 11: filter, counts,
    /// camera and group, exposure and temperature, a MasterId string, and binning and frame size as
    /// nullable ints.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SessionFlatGroupDto : global::System.IEquatable<SessionFlatGroupDto>
    {
        internal string dca;
        internal int dcb;
        internal string dcc;
        internal string dcd;
        internal global::System.Nullable<double> dce;
        internal global::System.Nullable<double> dcf;
        internal string dcg;
        internal global::System.Nullable<int> dch;
        internal global::System.Nullable<int> dci;
        internal global::System.Nullable<int> dcj;
        internal global::System.Nullable<int> dck;
        internal int dcl;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Filter => dca;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int FrameCount => dcb;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Camera => dcc;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string EquipmentGroupId => dcd;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public global::System.Nullable<double> ExposureSec => dce;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public global::System.Nullable<double> Temperature => dcf;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public string MasterId => dcg;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.Nullable<int> BinX => dch;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public global::System.Nullable<int> BinY => dci;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<int> Width => dcj;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public global::System.Nullable<int> Height => dck;
        /// <summary>
        /// RejectedCount is last at index 11 while FrameCount is at index 1. A new field added
        /// anywhere but the end would shift every positional constructor call after it.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 11)] public int RejectedCount => dcl;
        public SessionFlatGroupDto(string dca, int dcb, string dcc, string dcd, global::System.Nullable<double> dce, global::System.Nullable<double> dcf, string dcg, global::System.Nullable<int> dch, global::System.Nullable<int> dci, global::System.Nullable<int> dcj, global::System.Nullable<int> dck, int dcl)
        {
            this.dca = dca; this.dcb = dcb; this.dcc = dcc; this.dcd = dcd; this.dce = dce; this.dcf = dcf; this.dcg = dcg; this.dch = dch; this.dci = dci; this.dcj = dcj; this.dck = dck; this.dcl = dcl;
        }
        /// <summary>
        /// Equality goes through EqualSessionFlatGroupDirect after the same null guard as the other
        /// records.
        /// </summary>
        public bool Equals(SessionFlatGroupDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualSessionFlatGroupDirect(this, obj, null);
        public override bool Equals(object obj) => obj is SessionFlatGroupDto o && Equals(o);
        /// <summary>
        /// HashSessionFlatGroup must read only fields that EqualSessionFlatGroupDirect compares, or
        /// equal groups could hash differently.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashSessionFlatGroup(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// One row per filter of a flat index: the filter name and three counts. Unlike most records
    /// here it is ordered, so rows can be sorted or kept in F# sets and maps through
    /// CompareFlatFilterIndexRow.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FlatFilterIndexRowDto : global::System.IEquatable<FlatFilterIndexRowDto>, global::System.IComparable<FlatFilterIndexRowDto>, global::System.IComparable
    {
        internal string dcm;
        internal int dcn;
        internal int dco;
        internal int dcp;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Filter => dcm;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int Nights => dcn;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int Frames => dco;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int Masters => dcp;
        public FlatFilterIndexRowDto(string dcm, int dcn, int dco, int dcp)
        {
            this.dcm = dcm; this.dcn = dcn; this.dco = dco; this.dcp = dcp;
        }
        /// <summary>
        /// Equal is defined as comparing to 0, so Equals and CompareTo cannot disagree.
        /// </summary>
        public bool Equals(FlatFilterIndexRowDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.CompareFlatFilterIndexRow(this, obj, null) == 0;
        public override bool Equals(object obj) => obj is FlatFilterIndexRowDto o && Equals(o);
        /// <summary>
        /// The hash XORs F#'s generic hash of all four fields. Rows that compare equal hash alike
        /// as long as CompareFlatFilterIndexRow returns 0 only when all four fields are equal.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dcm) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dcn) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dco) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dcp);
        /// <summary>
        /// Sorting and set membership both rely on this comparer, so changing its field order
        /// changes the order of listed rows.
        /// </summary>
        public int CompareTo(FlatFilterIndexRowDto obj) => global::Alignment.Helpers.DtoComparers2.CompareFlatFilterIndexRow(this, obj, null);
        /// <summary>
        /// The cast throws InvalidCastException for an object of another type; a null is passed on
        /// to the comparer as null.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((FlatFilterIndexRowDto)obj);
    }

    /// <summary>
    /// A single flat frame in a listing, with nine fields indexed 0 to 8: id, file name, capture
    /// time, rejected flag, median, exposure, width, height and path.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FlatFrameRowDto : global::System.IEquatable<FlatFrameRowDto>
    {
        internal string ddd;
        internal string dde;
        /// <summary>
        /// The capture time is a nullable DateTime, so a row may carry none.
        /// </summary>
        internal global::System.Nullable<global::System.DateTime> ddf;
        internal bool ddg;
        internal global::System.Nullable<double> ddh;
        internal global::System.Nullable<double> ddi;
        internal global::System.Nullable<int> ddj;
        internal global::System.Nullable<int> ddk;
        internal string ddl;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Id => ddd;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string FileName => dde;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public global::System.Nullable<global::System.DateTime> CapturedAt => ddf;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public bool IsRejected => ddg;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public global::System.Nullable<double> Median => ddh;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public global::System.Nullable<double> ExposureSec => ddi;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public global::System.Nullable<int> Width => ddj;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.Nullable<int> Height => ddk;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public string Path => ddl;
        public FlatFrameRowDto(string ddd, string dde, global::System.Nullable<global::System.DateTime> ddf, bool ddg, global::System.Nullable<double> ddh, global::System.Nullable<double> ddi, global::System.Nullable<int> ddj, global::System.Nullable<int> ddk, string ddl)
        {
            this.ddd = ddd; this.dde = dde; this.ddf = ddf; this.ddg = ddg; this.ddh = ddh; this.ddi = ddi; this.ddj = ddj; this.ddk = ddk; this.ddl = ddl;
        }
        /// <summary>
        /// Equality is delegated to EqualFlatFrameRowDirect behind the usual null guard.
        /// </summary>
        public bool Equals(FlatFrameRowDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualFlatFrameRowDirect(this, obj, null);
        public override bool Equals(object obj) => obj is FlatFrameRowDto o && Equals(o);
        /// <summary>
        /// HashFlatFrameRow has to agree with that equality so that rows can serve as dictionary
        /// keys.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashFlatFrameRow(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// A flat master in a listing, with eight fields: id, file name, path, filter, frame count,
    /// rejected and pooled flags, and creation time. It is ordered through
    /// CompareFlatMasterRowDirect, so rows sort with the standard comparers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FlatMasterRowDto : global::System.IEquatable<FlatMasterRowDto>, global::System.IComparable<FlatMasterRowDto>, global::System.IComparable
    {
        internal string ddm;
        internal string ddn;
        internal string ddo;
        internal string ddp;
        internal int ddq;
        internal bool ddr;
        internal bool dds;
        /// <summary>
        /// CreatedAt is not nullable, so every row carries a time; a row built without a real value
        /// shows default(DateTime).
        /// </summary>
        internal global::System.DateTime ddt;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Id => ddm;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string FileName => ddn;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Path => ddo;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Filter => ddp;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public int FrameCount => ddq;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public bool IsRejected => ddr;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public bool IsPooled => dds;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.DateTime CreatedAt => ddt;
        public FlatMasterRowDto(string ddm, string ddn, string ddo, string ddp, int ddq, bool ddr, bool dds, global::System.DateTime ddt)
        {
            this.ddm = ddm; this.ddn = ddn; this.ddo = ddo; this.ddp = ddp; this.ddq = ddq; this.ddr = ddr; this.dds = dds; this.ddt = ddt;
        }
        /// <summary>
        /// Equality is compare-equal under CompareFlatMasterRowDirect.
        /// </summary>
        public bool Equals(FlatMasterRowDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.CompareFlatMasterRowDirect(this, obj, null) == 0;
        public override bool Equals(object obj) => obj is FlatMasterRowDto o && Equals(o);
        /// <summary>
        /// The hash comes from HashFlatMasterRow rather than from the compare function. It must
        /// give equal hashes to every pair the comparer calls equal, or hashed collections will
        /// miss rows.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashFlatMasterRow(LanguagePrimitives.GenericEqualityComparer, this, null);
        public int CompareTo(FlatMasterRowDto obj) => global::Alignment.Helpers.DtoComparers2.CompareFlatMasterRowDirect(this, obj, null);
        /// <summary>
        /// Throws InvalidCastException for an object of another type, as the other ordered records
        /// do.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((FlatMasterRowDto)obj);
    }

    /// <summary>
    /// An equipment group seen in a session, with five fields: id, name, camera, telescope and the
    /// IsAuto flag. It is ordered through CompareSessionEquipmentGroupDirect.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SessionEquipmentGroupDto : global::System.IEquatable<SessionEquipmentGroupDto>, global::System.IComparable<SessionEquipmentGroupDto>, global::System.IComparable
    {
        internal string ddx;
        internal string ddy;
        internal string ddz;
        internal string dea;
        internal bool deb;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Id => ddx;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Name => ddy;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Camera => ddz;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Telescope => dea;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public bool IsAuto => deb;
        public SessionEquipmentGroupDto(string ddx, string ddy, string ddz, string dea, bool deb)
        {
            this.ddx = ddx; this.ddy = ddy; this.ddz = ddz; this.dea = dea; this.deb = deb;
        }
        /// <summary>
        /// Equality means comparing to 0, so the order and equality of groups cannot diverge.
        /// </summary>
        public bool Equals(SessionEquipmentGroupDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.CompareSessionEquipmentGroupDirect(this, obj, null) == 0;
        public override bool Equals(object obj) => obj is SessionEquipmentGroupDto o && Equals(o);
        /// <summary>
        /// XOR of F#'s generic hash over all five fields, the bool included. Groups that compare
        /// equal hash alike only if the comparer looks at all five fields.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(ddx) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(ddy) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(ddz) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dea) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(deb);
        public int CompareTo(SessionEquipmentGroupDto obj) => global::Alignment.Helpers.DtoComparers2.CompareSessionEquipmentGroupDirect(this, obj, null);
        /// <summary>
        /// The object overload casts first, so mixing types in one sorted collection throws.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((SessionEquipmentGroupDto)obj);
    }

    /// <summary>
    /// Summary of one session day: light, flat and rejected counts, arrays of light, flat and
    /// equipment groups, and the first and last capture as strings.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SessionSummaryDto : global::System.IEquatable<SessionSummaryDto>
    {
        internal string ded;
        internal int dee;
        internal int deg;
        internal int deh;
        /// <summary>
        /// The arrays are stored as passed in, not copied, so a caller that changes an array
        /// afterwards changes this record too.
        /// </summary>
        internal SessionLightGroupDto[] dei;
        internal SessionFlatGroupDto[] dej;
        internal SessionEquipmentGroupDto[] dek;
        internal string del;
        internal string dem;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string SessionDate => ded;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int LightCount => dee;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int FlatCount => deg;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int RejectedCount => deh;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public SessionLightGroupDto[] Lights => dei;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public SessionFlatGroupDto[] Flats => dej;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public SessionEquipmentGroupDto[] EquipmentGroups => dek;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public string FirstCapture => del;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public string LastCapture => dem;
        public SessionSummaryDto(string ded, int dee, int deg, int deh, SessionLightGroupDto[] dei, SessionFlatGroupDto[] dej, SessionEquipmentGroupDto[] dek, string del, string dem)
        {
            this.ded = ded; this.dee = dee; this.deg = deg; this.deh = deh; this.dei = dei; this.dej = dej; this.dek = dek; this.del = del; this.dem = dem;
        }
        /// <summary>
        /// Equality runs through EqualSessionSummaryDirect, so how the three arrays are compared is
        /// decided there.
        /// </summary>
        public bool Equals(SessionSummaryDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualSessionSummaryDirect(this, obj, null);
        public override bool Equals(object obj) => obj is SessionSummaryDto o && Equals(o);
        /// <summary>
        /// HashSessionSummary is fed the F# GenericEqualityComparer, the same comparer used for the
        /// nested group records.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashSessionSummary(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// The full row for one catalog artifact in the calibration lists, with 64 fields indexed 0 to
    /// 63. It covers identity and path, header values, image size, quality measures, rejection and
    /// reference state, and the fine and coarse alignment results. Adding a field means changing
    /// the field list, the index sequence and the constructor at the same position together.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CalibrationArtifactItemDto : global::System.IEquatable<CalibrationArtifactItemDto>
    {
        internal string der;
        internal string des;
        /// <summary>
        /// IndexedAt is not nullable, while the capture time at index 28 is.
        /// </summary>
        internal global::System.DateTime deu;
        internal string dev;
        internal string dex;
        internal string dey;
        internal string dez;
        internal global::System.Nullable<double> dfa;
        internal string dfb;
        internal global::System.Nullable<double> dfc;
        internal global::System.Nullable<double> dfd;
        internal string dfe;
        internal global::System.Nullable<int> dff;
        internal global::System.Nullable<int> dfg;
        internal global::System.Nullable<double> dfh;
        internal global::System.Nullable<double> dfi;
        internal global::System.Nullable<double> dfj;
        internal global::System.Nullable<double> dfk;
        internal global::System.Nullable<double> dfl;
        internal global::System.Nullable<double> dfm;
        internal bool dfn;
        internal global::System.Nullable<int> dfo;
        internal global::System.Nullable<int> dfp;
        internal global::System.Nullable<int> dfq;
        internal global::System.Nullable<int> dfr;
        internal string dfs;
        internal global::System.Nullable<int> dft;
        internal bool dfu;
        internal global::System.Nullable<global::System.DateTime> dfv;
        internal string dfw;
        internal string dfx;
        internal global::System.Nullable<int> dfy;
        internal global::System.Nullable<int> dfz;
        internal string dga;
        internal global::System.Nullable<int> dgb;
        internal global::System.Nullable<double> dgc;
        internal global::System.Nullable<double> dgd;
        internal global::System.Nullable<double> dge;
        internal global::System.Nullable<double> dgf;
        internal global::System.Nullable<bool> dgg;
        internal string dgh;
        internal bool dgi;
        internal bool dgj;
        internal string dgk;
        internal string dgl;
        internal global::System.Nullable<double> dgm;
        internal global::System.Nullable<double> dgn;
        internal global::System.Nullable<double> dgo;
        internal global::System.Nullable<double> dgp;
        internal global::System.Nullable<double> dgq;
        internal global::System.Nullable<double> dgr;
        internal global::System.Nullable<int> dgs;
        internal global::System.Nullable<double> dgt;
        internal global::System.Nullable<double> dgu;
        internal global::System.Nullable<bool> dgv;
        internal global::System.Nullable<double> dgw;
        internal string dgx;
        internal bool dgy;
        internal bool dgz;
        internal global::System.Nullable<double> dha;
        internal string dhb;
        internal global::System.Nullable<double> dhc;
        internal global::System.Nullable<bool> dhd;
        internal global::System.Nullable<int> dhe;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Id => der;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string FileName => des;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public global::System.DateTime IndexedAt => deu;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Path => dev;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string Category => dex;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string Subtype => dey;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public string Status => dez;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.Nullable<double> ExposureSec => dfa;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public string Filter => dfb;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<double> Gain => dfc;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public global::System.Nullable<double> Offset => dfd;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public string Instrument => dfe;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public global::System.Nullable<int> BinX => dff;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public global::System.Nullable<int> BinY => dfg;
        [CompilationMapping(SourceConstructFlags.Field, 14)] public global::System.Nullable<double> CcdTemp => dfh;
        [CompilationMapping(SourceConstructFlags.Field, 15)] public global::System.Nullable<double> SetTemp => dfi;
        [CompilationMapping(SourceConstructFlags.Field, 16)] public global::System.Nullable<double> FocalLength => dfj;
        [CompilationMapping(SourceConstructFlags.Field, 17)] public global::System.Nullable<double> PixelSizeX => dfk;
        [CompilationMapping(SourceConstructFlags.Field, 18)] public global::System.Nullable<double> PixelSizeY => dfl;
        [CompilationMapping(SourceConstructFlags.Field, 19)] public global::System.Nullable<double> Airmass => dfm;
        [CompilationMapping(SourceConstructFlags.Field, 20)] public bool IsFlagged => dfn;
        [CompilationMapping(SourceConstructFlags.Field, 21)] public global::System.Nullable<int> Width => dfo;
        [CompilationMapping(SourceConstructFlags.Field, 22)] public global::System.Nullable<int> Height => dfp;
        [CompilationMapping(SourceConstructFlags.Field, 23)] public global::System.Nullable<int> Channels => dfq;
        [CompilationMapping(SourceConstructFlags.Field, 24)] public global::System.Nullable<int> Combined => dfr;
        [CompilationMapping(SourceConstructFlags.Field, 25)] public string ObjectName => dfs;
        [CompilationMapping(SourceConstructFlags.Field, 26)] public global::System.Nullable<int> TileSize => dft;
        [CompilationMapping(SourceConstructFlags.Field, 27)] public bool IsRejected => dfu;
        [CompilationMapping(SourceConstructFlags.Field, 28)] public global::System.Nullable<global::System.DateTime> CapturedAt => dfv;
        [CompilationMapping(SourceConstructFlags.Field, 29)] public string SessionDate => dfw;
        [CompilationMapping(SourceConstructFlags.Field, 30)] public string EquipmentGroupId => dfx;
        [CompilationMapping(SourceConstructFlags.Field, 31)] public global::System.Nullable<int> StatsWidth => dfy;
        [CompilationMapping(SourceConstructFlags.Field, 32)] public global::System.Nullable<int> StatsHeight => dfz;
        [CompilationMapping(SourceConstructFlags.Field, 33)] public string Telescope => dga;
        [CompilationMapping(SourceConstructFlags.Field, 34)] public global::System.Nullable<int> StarCount => dgb;
        [CompilationMapping(SourceConstructFlags.Field, 35)] public global::System.Nullable<double> Fwhm => dgc;
        [CompilationMapping(SourceConstructFlags.Field, 36)] public global::System.Nullable<double> Hfr => dgd;
        [CompilationMapping(SourceConstructFlags.Field, 37)] public global::System.Nullable<double> Eccentricity => dge;
        [CompilationMapping(SourceConstructFlags.Field, 38)] public global::System.Nullable<double> Median => dgf;
        [CompilationMapping(SourceConstructFlags.Field, 39)] public global::System.Nullable<bool> IsPreCalibrated => dgg;
        [CompilationMapping(SourceConstructFlags.Field, 40)] public string RejectionReason => dgh;
        [CompilationMapping(SourceConstructFlags.Field, 41)] public bool IsReference => dgi;
        [CompilationMapping(SourceConstructFlags.Field, 42)] public bool IsAligned => dgj;
        [CompilationMapping(SourceConstructFlags.Field, 43)] public string ReadoutMode => dgk;
        [CompilationMapping(SourceConstructFlags.Field, 44)] public string BayerPattern => dgl;
        [CompilationMapping(SourceConstructFlags.Field, 45)] public global::System.Nullable<double> AlignScale => dgm;
        [CompilationMapping(SourceConstructFlags.Field, 46)] public global::System.Nullable<double> AlignA => dgn;
        [CompilationMapping(SourceConstructFlags.Field, 47)] public global::System.Nullable<double> AlignB => dgo;
        [CompilationMapping(SourceConstructFlags.Field, 48)] public global::System.Nullable<double> AlignRotationDeg => dgp;
        [CompilationMapping(SourceConstructFlags.Field, 49)] public global::System.Nullable<double> AlignOffsetX => dgq;
        [CompilationMapping(SourceConstructFlags.Field, 50)] public global::System.Nullable<double> AlignOffsetY => dgr;
        [CompilationMapping(SourceConstructFlags.Field, 51)] public global::System.Nullable<int> AlignMatches => dgs;
        [CompilationMapping(SourceConstructFlags.Field, 52)] public global::System.Nullable<double> AlignRms => dgt;
        [CompilationMapping(SourceConstructFlags.Field, 53)] public global::System.Nullable<double> AlignInlierRatio => dgu;
        [CompilationMapping(SourceConstructFlags.Field, 54)] public global::System.Nullable<bool> AlignPlausible => dgv;
        [CompilationMapping(SourceConstructFlags.Field, 55)] public global::System.Nullable<double> Mad => dgw;
        [CompilationMapping(SourceConstructFlags.Field, 56)] public string AlignStatus => dgx;
        [CompilationMapping(SourceConstructFlags.Field, 57)] public bool IsCoarseAligned => dgy;
        [CompilationMapping(SourceConstructFlags.Field, 58)] public bool CoarseWithinPrior => dgz;
        [CompilationMapping(SourceConstructFlags.Field, 59)] public global::System.Nullable<double> CoarseRotationDeg => dha;
        [CompilationMapping(SourceConstructFlags.Field, 60)] public string CoarseStatus => dhb;
        [CompilationMapping(SourceConstructFlags.Field, 61)] public global::System.Nullable<double> CoarseScale => dhc;
        [CompilationMapping(SourceConstructFlags.Field, 62)] public global::System.Nullable<bool> CoarsePlausible => dhd;
        [CompilationMapping(SourceConstructFlags.Field, 63)] public global::System.Nullable<int> CoarseMatches => dhe;
        /// <summary>
        /// Makes a shallow copy: all 64 fields are copied as they are, and reference values are
        /// shared with the original. Because the fields are internal and writable, code in this
        /// assembly can clone an item and then change fields on the copy alone.
        /// </summary>
        internal CalibrationArtifactItemDto MemberwiseCloneItem() => (CalibrationArtifactItemDto)MemberwiseClone();
    /// <summary>
    /// The 64 parameters are in index order; a value passed at the wrong position compiles whenever
    /// the neighbouring types match, so keep the order exactly as in the field list.
    /// </summary>
    public CalibrationArtifactItemDto(string der, string des, global::System.DateTime deu, string dev, string dex, string dey, string dez, global::System.Nullable<double> dfa, string dfb, global::System.Nullable<double> dfc, global::System.Nullable<double> dfd, string dfe, global::System.Nullable<int> dff, global::System.Nullable<int> dfg, global::System.Nullable<double> dfh, global::System.Nullable<double> dfi, global::System.Nullable<double> dfj, global::System.Nullable<double> dfk, global::System.Nullable<double> dfl, global::System.Nullable<double> dfm, bool dfn, global::System.Nullable<int> dfo, global::System.Nullable<int> dfp, global::System.Nullable<int> dfq, global::System.Nullable<int> dfr, string dfs, global::System.Nullable<int> dft, bool dfu, global::System.Nullable<global::System.DateTime> dfv, string dfw, string dfx, global::System.Nullable<int> dfy, global::System.Nullable<int> dfz, string dga, global::System.Nullable<int> dgb, global::System.Nullable<double> dgc, global::System.Nullable<double> dgd, global::System.Nullable<double> dge, global::System.Nullable<double> dgf, global::System.Nullable<bool> dgg, string dgh, bool dgi, bool dgj, string dgk, string dgl, global::System.Nullable<double> dgm, global::System.Nullable<double> dgn, global::System.Nullable<double> dgo, global::System.Nullable<double> dgp, global::System.Nullable<double> dgq, global::System.Nullable<double> dgr, global::System.Nullable<int> dgs, global::System.Nullable<double> dgt, global::System.Nullable<double> dgu, global::System.Nullable<bool> dgv, global::System.Nullable<double> dgw, string dgx, bool dgy, bool dgz, global::System.Nullable<double> dha, string dhb, global::System.Nullable<double> dhc, global::System.Nullable<bool> dhd, global::System.Nullable<int> dhe)
        {
            this.der = der; this.des = des; this.deu = deu; this.dev = dev; this.dex = dex; this.dey = dey; this.dez = dez; this.dfa = dfa; this.dfb = dfb; this.dfc = dfc; this.dfd = dfd; this.dfe = dfe; this.dff = dff; this.dfg = dfg; this.dfh = dfh; this.dfi = dfi; this.dfj = dfj; this.dfk = dfk; this.dfl = dfl; this.dfm = dfm; this.dfn = dfn; this.dfo = dfo; this.dfp = dfp; this.dfq = dfq; this.dfr = dfr; this.dfs = dfs; this.dft = dft; this.dfu = dfu; this.dfv = dfv; this.dfw = dfw; this.dfx = dfx; this.dfy = dfy; this.dfz = dfz; this.dga = dga; this.dgb = dgb; this.dgc = dgc; this.dgd = dgd; this.dge = dge; this.dgf = dgf; this.dgg = dgg; this.dgh = dgh; this.dgi = dgi; this.dgj = dgj; this.dgk = dgk; this.dgl = dgl; this.dgm = dgm; this.dgn = dgn; this.dgo = dgo; this.dgp = dgp; this.dgq = dgq; this.dgr = dgr; this.dgs = dgs; this.dgt = dgt; this.dgu = dgu; this.dgv = dgv; this.dgw = dgw; this.dgx = dgx; this.dgy = dgy; this.dgz = dgz; this.dha = dha; this.dhb = dhb; this.dhc = dhc; this.dhd = dhd; this.dhe = dhe;
        }
        /// <summary>
        /// Equality is decided by EqualCalibrationArtifactItemLeadDirect behind the null guard, and
        /// that comparer chooses which of the 64 fields count.
        /// </summary>
        public bool Equals(CalibrationArtifactItemDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualCalibrationArtifactItemLeadDirect(this, obj, null);
        public override bool Equals(object obj) => obj is CalibrationArtifactItemDto o && Equals(o);
        /// <summary>
        /// HashCalibrationArtifactItem must read no field that the equality ignores, or rows that
        /// are equal could hash apart.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashCalibrationArtifactItem(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// A page of CalibrationArtifactItemDto rows with Total, Page, PageSize, ObjectName,
    /// ReferenceId and HasMore. Total is stored apart from Items, and nothing here ties it to
    /// Items.Length.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CalibrationArtifactsPageDto : global::System.IEquatable<CalibrationArtifactsPageDto>
    {
        internal CalibrationArtifactItemDto[] dhf;
        internal int dhg;
        internal int dhh;
        internal int dhi;
        internal string dhj;
        internal string dhk;
        internal bool dhl;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public CalibrationArtifactItemDto[] Items => dhf;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int Total => dhg;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int Page => dhh;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int PageSize => dhi;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string ObjectName => dhj;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string ReferenceId => dhk;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public bool HasMore => dhl;
        public CalibrationArtifactsPageDto(CalibrationArtifactItemDto[] dhf, int dhg, int dhh, int dhi, string dhj, string dhk, bool dhl)
        {
            this.dhf = dhf; this.dhg = dhg; this.dhh = dhh; this.dhi = dhi; this.dhj = dhj; this.dhk = dhk; this.dhl = dhl;
        }
        /// <summary>
        /// Compares fields inline with F# ER equality. Items is compared element by element through
        /// each row's Equals, so two pages with equal rows in the same order are equal even as
        /// different arrays, and a null array equals only null.
        /// </summary>
        public bool Equals(CalibrationArtifactsPageDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhf, obj.dhf) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhg, obj.dhg) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhh, obj.dhh) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhi, obj.dhi) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhj, obj.dhj) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhk, obj.dhk) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dhl, obj.dhl);
        public override bool Equals(object obj) => obj is CalibrationArtifactsPageDto o && Equals(o);
        /// <summary>
        /// The hash is delegated to HashCalibrationArtifactsPage while equality is written inline,
        /// so the two must be changed together.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashCalibrationArtifactsPage(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// A group of calibration frames of one kind with its shared exposure, temperature, filter,
    /// binning, gain, offset, size and equipment group. MasterCount and RejectedCount are nullable,
    /// but FrameCount is a plain int.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CalibrationGroupSummaryDto : global::System.IEquatable<CalibrationGroupSummaryDto>
    {
        internal string dhm;
        internal global::System.Nullable<double> dhn;
        internal global::System.Nullable<double> dho;
        internal string dhp;
        internal global::System.Nullable<int> dhq;
        internal global::System.Nullable<int> dhr;
        internal global::System.Nullable<double> dhs;
        internal global::System.Nullable<double> dht;
        internal global::System.Nullable<int> dhu;
        internal global::System.Nullable<int> dhv;
        internal global::System.Nullable<int> dhw;
        internal global::System.Nullable<int> dhx;
        internal int dhy;
        internal string dhz;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Kind => dhm;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public global::System.Nullable<double> ExposureSec => dhn;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public global::System.Nullable<double> Temperature => dho;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string Filter => dhp;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public global::System.Nullable<int> BinX => dhq;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public global::System.Nullable<int> BinY => dhr;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public global::System.Nullable<double> Gain => dhs;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.Nullable<double> Offset => dht;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public global::System.Nullable<int> Width => dhu;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<int> Height => dhv;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public global::System.Nullable<int> MasterCount => dhw;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public global::System.Nullable<int> RejectedCount => dhx;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public int FrameCount => dhy;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public string EquipmentGroupId => dhz;
        public CalibrationGroupSummaryDto(string dhm, global::System.Nullable<double> dhn, global::System.Nullable<double> dho, string dhp, global::System.Nullable<int> dhq, global::System.Nullable<int> dhr, global::System.Nullable<double> dhs, global::System.Nullable<double> dht, global::System.Nullable<int> dhu, global::System.Nullable<int> dhv, global::System.Nullable<int> dhw, global::System.Nullable<int> dhx, int dhy, string dhz)
        {
            this.dhm = dhm; this.dhn = dhn; this.dho = dho; this.dhp = dhp; this.dhq = dhq; this.dhr = dhr; this.dhs = dhs; this.dht = dht; this.dhu = dhu; this.dhv = dhv; this.dhw = dhw; this.dhx = dhx; this.dhy = dhy; this.dhz = dhz;
        }
        /// <summary>
        /// Equality is delegated to EqualCalibrationGroupSummaryDirect.
        /// </summary>
        public bool Equals(CalibrationGroupSummaryDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualCalibrationGroupSummaryDirect(this, obj, null);
        public override bool Equals(object obj) => obj is CalibrationGroupSummaryDto o && Equals(o);
        /// <summary>
        /// HashCalibrationGroupSummary must stay consistent with that equality.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashCalibrationGroupSummary(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// Star-detection settings: eleven values, all nullable, with MaxStars an int and the rest
    /// doubles.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StarSettingsDto : global::System.IEquatable<StarSettingsDto>
    {
        internal global::System.Nullable<double> did;
        internal global::System.Nullable<double> die;
        internal global::System.Nullable<double> dif;
        internal global::System.Nullable<double> dig;
        internal global::System.Nullable<double> dih;
        internal global::System.Nullable<double> dii;
        internal global::System.Nullable<double> dij;
        internal global::System.Nullable<double> dik;
        internal global::System.Nullable<double> dil;
        internal global::System.Nullable<int> dim;
        internal global::System.Nullable<double> din;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public global::System.Nullable<double> Sigma => did;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public global::System.Nullable<double> MinFwhm => die;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public global::System.Nullable<double> MaxFwhm => dif;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public global::System.Nullable<double> MaxEccentricity => dig;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public global::System.Nullable<double> MinSnr => dih;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public global::System.Nullable<double> Saturation => dii;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public global::System.Nullable<double> Background => dij;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.Nullable<double> MinArea => dik;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public global::System.Nullable<double> MaxArea => dil;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<int> MaxStars => dim;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public global::System.Nullable<double> Roundness => din;
        public StarSettingsDto(global::System.Nullable<double> did, global::System.Nullable<double> die, global::System.Nullable<double> dif, global::System.Nullable<double> dig, global::System.Nullable<double> dih, global::System.Nullable<double> dii, global::System.Nullable<double> dij, global::System.Nullable<double> dik, global::System.Nullable<double> dil, global::System.Nullable<int> dim, global::System.Nullable<double> din)
        {
            this.did = did; this.die = die; this.dif = dif; this.dig = dig; this.dih = dih; this.dii = dii; this.dij = dij; this.dik = dik; this.dil = dil; this.dim = dim; this.din = din;
        }
        /// <summary>
        /// Equality runs through EqualStarSettingsDirect, so how two nulls or two NaN values
        /// compare is decided there.
        /// </summary>
        public bool Equals(StarSettingsDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualStarSettingsDirect(this, obj, null);
        public override bool Equals(object obj) => obj is StarSettingsDto o && Equals(o);
        /// <summary>
        /// The hash is delegated to HashStarSettings with F#'s GenericEqualityComparer.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashStarSettings(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>Integration-quality weights (the comparers in FensaTor.Desktop.Serialization.cs read these properties).</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class IntegrationQualitySettingsDto : global::System.IEquatable<IntegrationQualitySettingsDto>
    {
        /// <summary>
        /// Unlike the other records, this one keeps its values in get-only auto-properties instead
        /// of internal fields, and the properties carry no CompilationMapping field indices.
        /// </summary>
        public double? Fwhm { get; }
        public double? Hfr { get; }
        public double? Eccentricity { get; }
        public double? StarCount { get; }
        public double? Snr { get; }
        public double? Background { get; }
        public double? MinWeight { get; }
        /// <summary>
        /// Iters is the only int value; the last two settings are nullable bools.
        /// </summary>
        public int? Iters { get; }
        public bool? ContributionValidation { get; }
        public bool? BestContiguous { get; }
        /// <summary>
        /// The parameters share the property names, so the this. prefix is what assigns the
        /// properties. Without it, each parameter would be assigned to itself and every property
        /// would stay null.
        /// </summary>
        public IntegrationQualitySettingsDto(double? Fwhm, double? Hfr, double? Eccentricity, double? StarCount, double? Snr, double? Background, double? MinWeight, int? Iters, bool? ContributionValidation, bool? BestContiguous)
        {
            this.Fwhm = Fwhm; this.Hfr = Hfr; this.Eccentricity = Eccentricity; this.StarCount = StarCount; this.Snr = Snr; this.Background = Background;
            this.MinWeight = MinWeight; this.Iters = Iters; this.ContributionValidation = ContributionValidation; this.BestContiguous = BestContiguous;
        }
        /// <summary>
        /// Equality is delegated to EqualIntegrationQualitySettingsDirect.
        /// </summary>
        public bool Equals(IntegrationQualitySettingsDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualIntegrationQualitySettingsDirect(this, obj, null);
        public override bool Equals(object obj) => obj is IntegrationQualitySettingsDto o && Equals(o);
        /// <summary>
        /// The hash is delegated to HashIntegrationQualitySettings, which must read the same
        /// properties the equality does.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashIntegrationQualitySettings(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// Calibration state of one session group: the equipment group and name, the camera, the key
    /// values of its lights, the session date, the light count, a SlotTallyDto each for bias and
    /// dark, and a FlatTallyDto for flat.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SessionCalibrationEntryDto : global::System.IEquatable<SessionCalibrationEntryDto>
    {
        internal string dkn;
        internal string dko;
        internal string dkp;
        internal double dkq;
        internal double dkr;
        internal string dks;
        internal int dkt;
        internal int dku;
        internal int dkv;
        internal int dkw;
        internal string dkx;
        internal int dky;
        internal SlotTallyDto dkz;
        internal SlotTallyDto dla;
        internal FlatTallyDto dlb;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string EquipmentGroupId => dkn;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string EquipmentGroupName => dko;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Camera => dkp;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public double Filter => dkq;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public double Exposure => dkr;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string Temperature => dks;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public int Gain => dkt;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public int Offset => dku;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public int Binning => dkv;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public int ReadoutMode => dkw;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public string SessionDate => dkx;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public int LightCount => dky;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public SlotTallyDto Bias => dkz;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public SlotTallyDto Dark => dla;
        [CompilationMapping(SourceConstructFlags.Field, 14)] public FlatTallyDto Flat => dlb;
        public SessionCalibrationEntryDto(string dkn, string dko, string dkp, double dkq, double dkr, string dks, int dkt, int dku, int dkv, int dkw, string dkx, int dky, SlotTallyDto dkz, SlotTallyDto dla, FlatTallyDto dlb)
        {
            this.dkn = dkn; this.dko = dko; this.dkp = dkp; this.dkq = dkq; this.dkr = dkr; this.dks = dks; this.dkt = dkt; this.dku = dku; this.dkv = dkv; this.dkw = dkw; this.dkx = dkx; this.dky = dky; this.dkz = dkz; this.dla = dla; this.dlb = dlb;
        }
        /// <summary>
        /// All 15 fields are compared inline with F# ER equality. ER equality treats NaN as equal
        /// to NaN for the double fields and compares the tally records through their own Equals.
        /// </summary>
        public bool Equals(SessionCalibrationEntryDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkn, obj.dkn) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dko, obj.dko) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkp, obj.dkp) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkq, obj.dkq) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkr, obj.dkr) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dks, obj.dks) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkt, obj.dkt) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dku, obj.dku) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkv, obj.dkv) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkw, obj.dkw) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkx, obj.dkx) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dky, obj.dky) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dkz, obj.dkz) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dla, obj.dla) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dlb, obj.dlb);
        public override bool Equals(object obj) => obj is SessionCalibrationEntryDto o && Equals(o);
        /// <summary>
        /// The hash reads only the first six fields, up to Temperature. Entries equal under Equals
        /// still hash alike, and entries that differ only in later fields share a hash.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dkn) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dko) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dkp) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dkq) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dkr) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dks);
    }

    /// <summary>
    /// Counts of one slot's states across lights: Master, None, Unset and Broken. fip in
    /// Projections.Calibration.cs builds it and puts rejected plus missing into Broken.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SlotTallyDto : global::System.IEquatable<SlotTallyDto>, global::System.IComparable<SlotTallyDto>, global::System.IComparable
    {
        internal int dlc;
        internal int dld;
        internal int dle;
        internal int dlf;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public int Master => dlc;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int None => dld;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int Unset => dle;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int Broken => dlf;
        public SlotTallyDto(int dlc, int dld, int dle, int dlf)
        {
            this.dlc = dlc; this.dld = dld; this.dle = dle; this.dlf = dlf;
        }
        /// <summary>
        /// Equality means CompareSlotTallyDirect returns 0.
        /// </summary>
        public bool Equals(SlotTallyDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.CompareSlotTallyDirect(this, obj, null) == 0;
        public override bool Equals(object obj) => obj is SlotTallyDto o && Equals(o);
        /// <summary>
        /// XOR of the generic hash of all four counts. Tallies that compare equal hash alike only
        /// if the comparer reads all four.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dlc) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dld) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dle) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dlf);
        public int CompareTo(SlotTallyDto obj) => global::Alignment.Helpers.DtoComparers2.CompareSlotTallyDirect(this, obj, null);
        /// <summary>
        /// Throws InvalidCastException for an object of another type.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((SlotTallyDto)obj);
    }

    /// <summary>
    /// The flat slot's tally, finer than SlotTallyDto. Rejected and missing are counted apart, and
    /// two more counts are named for the conditions flatIsCrossEpoch and flatStatsPending test.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class FlatTallyDto : global::System.IEquatable<FlatTallyDto>, global::System.IComparable<FlatTallyDto>, global::System.IComparable
    {
        internal int dlg;
        internal int dlh;
        internal int dli;
        internal int dlj;
        internal int dlk;
        internal int dll;
        internal int dlm;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public int Master => dlg;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public int None => dlh;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int Unset => dli;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int Rejected => dlj;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public int Missing => dlk;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public int CrossEpoch => dll;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public int StatsPending => dlm;
        public FlatTallyDto(int dlg, int dlh, int dli, int dlj, int dlk, int dll, int dlm)
        {
            this.dlg = dlg; this.dlh = dlh; this.dli = dli; this.dlj = dlj; this.dlk = dlk; this.dll = dll; this.dlm = dlm;
        }
        /// <summary>
        /// Equality means CompareFlatTallyDirect returns 0.
        /// </summary>
        public bool Equals(FlatTallyDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.CompareFlatTallyDirect(this, obj, null) == 0;
        public override bool Equals(object obj) => obj is FlatTallyDto o && Equals(o);
        /// <summary>
        /// The hash XORs six of the seven counts and leaves out StatsPending. Tallies that differ
        /// only there hash alike but are still unequal.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dlg) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dlh) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dli) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dlj) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dlk) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dll);
        public int CompareTo(FlatTallyDto obj) => global::Alignment.Helpers.DtoComparers2.CompareFlatTallyDirect(this, obj, null);
        /// <summary>
        /// Throws InvalidCastException for an object of another type.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((FlatTallyDto)obj);
    }

    /// <summary>
    /// Per-filter figures for a target, 18 fields: total hours, frame, accepted and flagged counts,
    /// integration state, and the best frame's id, file name, FWHM, eccentricity and path.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TargetFilterChipDto : global::System.IEquatable<TargetFilterChipDto>
    {
        internal string dmd;
        internal double dme;
        internal int dmf;
        internal int dmg;
        internal int dmh;
        internal int dmi;
        internal global::System.Nullable<double> dmj;
        internal global::System.Nullable<int> dmk;
        internal global::System.Nullable<int> dml;
        internal global::System.Nullable<int> dmm;
        internal string dmn;
        internal bool dmo;
        internal global::System.Nullable<int> dmp;
        internal string dmq;
        internal string dmr;
        internal global::System.Nullable<double> dms;
        internal global::System.Nullable<double> dmt;
        internal string dmu;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Filter => dmd;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public double TotalHours => dme;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int FrameCount => dmf;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int AcceptedCount => dmg;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public int FlaggedCount => dmh;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public int EquipmentFlaggedCount => dmi;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public global::System.Nullable<double> IntegrationHours => dmj;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public global::System.Nullable<int> IntegrationFrames => dmk;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public global::System.Nullable<int> NewerFrames => dml;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<int> SinceRejected => dmm;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public string IntegrationId => dmn;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public bool IsFlaggedIntegration => dmo;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public global::System.Nullable<int> ConfirmedCount => dmp;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public string BestId => dmq;
        [CompilationMapping(SourceConstructFlags.Field, 14)] public string BestFileName => dmr;
        [CompilationMapping(SourceConstructFlags.Field, 15)] public global::System.Nullable<double> BestFwhm => dms;
        [CompilationMapping(SourceConstructFlags.Field, 16)] public global::System.Nullable<double> BestEccentricity => dmt;
        [CompilationMapping(SourceConstructFlags.Field, 17)] public string BestPath => dmu;
        public TargetFilterChipDto(string dmd, double dme, int dmf, int dmg, int dmh, int dmi, global::System.Nullable<double> dmj, global::System.Nullable<int> dmk, global::System.Nullable<int> dml, global::System.Nullable<int> dmm, string dmn, bool dmo, global::System.Nullable<int> dmp, string dmq, string dmr, global::System.Nullable<double> dms, global::System.Nullable<double> dmt, string dmu)
        {
            this.dmd = dmd; this.dme = dme; this.dmf = dmf; this.dmg = dmg; this.dmh = dmh; this.dmi = dmi; this.dmj = dmj; this.dmk = dmk; this.dml = dml; this.dmm = dmm; this.dmn = dmn; this.dmo = dmo; this.dmp = dmp; this.dmq = dmq; this.dmr = dmr; this.dms = dms; this.dmt = dmt; this.dmu = dmu;
        }
        /// <summary>
        /// Equality is delegated to EqualTargetFilterChipLabeled behind the null guard.
        /// </summary>
        public bool Equals(TargetFilterChipDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualTargetFilterChipLabeled(this, obj, null);
        public override bool Equals(object obj) => obj is TargetFilterChipDto o && Equals(o);
        /// <summary>
        /// HashTargetFilterChip must give equal hashes to every pair that
        /// EqualTargetFilterChipLabeled calls equal.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashTargetFilterChip(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// A target in the target list, 18 fields: name, equipment group and name, filter chips,
    /// totals, first and last capture, thumbnail, best quality values, reference id, pin state, and
    /// the Id last at index 17.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TargetSummaryDto : global::System.IEquatable<TargetSummaryDto>
    {
        internal string dmv;
        internal string dmw;
        internal string dmx;
        /// <summary>
        /// The chip array is stored as passed in; later changes to it by the caller show through
        /// this record.
        /// </summary>
        internal TargetFilterChipDto[] dmy;
        internal double dmz;
        internal int dna;
        internal int dnb;
        internal int dnc;
        internal int dnd;
        internal global::System.Nullable<global::System.DateTime> dne;
        internal global::System.Nullable<global::System.DateTime> dnf;
        internal string dng;
        internal string dnh;
        internal global::System.Nullable<double> dni;
        internal global::System.Nullable<double> dnj;
        internal string dnk;
        internal string dnl;
        internal string dnm;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string ObjectName => dmv;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string EquipmentGroupId => dmw;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string EquipmentGroupName => dmx;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public TargetFilterChipDto[] Filters => dmy;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public double TotalHours => dmz;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public int FrameCount => dna;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public int AcceptedCount => dnb;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public int FlaggedCount => dnc;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public int IntegrationCount => dnd;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<global::System.DateTime> FirstCaptured => dne;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public global::System.Nullable<global::System.DateTime> LastCaptured => dnf;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public string ThumbnailId => dng;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public string ThumbnailPath => dnh;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public global::System.Nullable<double> BestFwhm => dni;
        [CompilationMapping(SourceConstructFlags.Field, 14)] public global::System.Nullable<double> BestEccentricity => dnj;
        [CompilationMapping(SourceConstructFlags.Field, 15)] public string ReferenceId => dnk;
        [CompilationMapping(SourceConstructFlags.Field, 16)] public string Pinned => dnl;
        [CompilationMapping(SourceConstructFlags.Field, 17)] public string Id => dnm;
        public TargetSummaryDto(string dmv, string dmw, string dmx, TargetFilterChipDto[] dmy, double dmz, int dna, int dnb, int dnc, int dnd, global::System.Nullable<global::System.DateTime> dne, global::System.Nullable<global::System.DateTime> dnf, string dng, string dnh, global::System.Nullable<double> dni, global::System.Nullable<double> dnj, string dnk, string dnl, string dnm)
        {
            this.dmv = dmv; this.dmw = dmw; this.dmx = dmx; this.dmy = dmy; this.dmz = dmz; this.dna = dna; this.dnb = dnb; this.dnc = dnc; this.dnd = dnd; this.dne = dne; this.dnf = dnf; this.dng = dng; this.dnh = dnh; this.dni = dni; this.dnj = dnj; this.dnk = dnk; this.dnl = dnl; this.dnm = dnm;
        }
        /// <summary>
        /// Equality is delegated to EqualTargetSummaryCoreDirect.
        /// </summary>
        public bool Equals(TargetSummaryDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualTargetSummaryCoreDirect(this, obj, null);
        public override bool Equals(object obj) => obj is TargetSummaryDto o && Equals(o);
        /// <summary>
        /// HashTargetSummary must stay in step with that comparer.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashTargetSummary(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// Calibration coverage for one day and group of a target. It holds light, raw and calibrated
    /// counts, a status string, two counts named for the FlatSuspect and FlatMissing cases of
    /// CalibrationCompleteness, an optional crossing time, and master health rows.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TargetCalibrationCoverageDto : global::System.IEquatable<TargetCalibrationCoverageDto>
    {
        internal string dnr;
        internal string dns;
        internal int dnt;
        internal int dnu;
        internal int dnv;
        internal string dnw;
        internal int dnx;
        internal int dny;
        internal global::System.Nullable<global::System.DateTime> dnz;
        internal CalibrationMasterHealthDto[] doa;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Day => dnr;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Group => dns;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public int LightCount => dnt;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int RawCount => dnu;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public int CalibratedCount => dnv;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string Status => dnw;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public int FlatSuspectCount => dnx;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public int FlatMissingCount => dny;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public global::System.Nullable<global::System.DateTime> CrossedAt => dnz;
        /// <summary>
        /// Health holds rows of the type recipeMasterHealth returns, but as an array instead of an
        /// F# list.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)] public CalibrationMasterHealthDto[] Health => doa;
        public TargetCalibrationCoverageDto(string dnr, string dns, int dnt, int dnu, int dnv, string dnw, int dnx, int dny, global::System.Nullable<global::System.DateTime> dnz, CalibrationMasterHealthDto[] doa)
        {
            this.dnr = dnr; this.dns = dns; this.dnt = dnt; this.dnu = dnu; this.dnv = dnv; this.dnw = dnw; this.dnx = dnx; this.dny = dny; this.dnz = dnz; this.doa = doa;
        }
        /// <summary>
        /// Equality is delegated to EqualTargetCalibrationCoverageDirect.
        /// </summary>
        public bool Equals(TargetCalibrationCoverageDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualTargetCalibrationCoverageDirect(this, obj, null);
        public override bool Equals(object obj) => obj is TargetCalibrationCoverageDto o && Equals(o);
        /// <summary>
        /// HashTargetCalibrationCoverage must agree with that equality.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashTargetCalibrationCoverage(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// One use of a master, all strings: master id, role, session date, target name and equipment
    /// group. It is ordered through CompareCalibrationUsageDirect.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CalibrationUsageDto : global::System.IEquatable<CalibrationUsageDto>, global::System.IComparable<CalibrationUsageDto>, global::System.IComparable
    {
        internal string dob;
        internal string doc;
        internal string dod;
        internal string doe;
        internal string dof;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string MasterId => dob;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Role => doc;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string SessionDate => dod;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string TargetName => doe;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string EquipmentGroupId => dof;
        public CalibrationUsageDto(string dob, string doc, string dod, string doe, string dof)
        {
            this.dob = dob; this.doc = doc; this.dod = dod; this.doe = doe; this.dof = dof;
        }
        /// <summary>
        /// Equality means comparing to 0, so sorting and equality agree.
        /// </summary>
        public bool Equals(CalibrationUsageDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.CompareCalibrationUsageDirect(this, obj, null) == 0;
        public override bool Equals(object obj) => obj is CalibrationUsageDto o && Equals(o);
        /// <summary>
        /// XOR of the generic hash of all five strings. It stays consistent while the comparer
        /// reads all five.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dob) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(doc) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dod) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(doe) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dof);
        public int CompareTo(CalibrationUsageDto obj) => global::Alignment.Helpers.DtoComparers2.CompareCalibrationUsageDirect(this, obj, null);
        /// <summary>
        /// Throws InvalidCastException for an object of another type.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((CalibrationUsageDto)obj);
    }

    /// <summary>
    /// The detail view of a target. It carries most of TargetSummaryDto's values, without
    /// FirstCaptured and Id, and adds integration presence, the flat warning flag, the output
    /// folder, coverage rows and rig events.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TargetDetailDto : global::System.IEquatable<TargetDetailDto>
    {
        internal string dog;
        internal string doh;
        internal string doi;
        internal TargetFilterChipDto[] doj;
        internal double dok;
        internal int dol;
        internal int dom;
        internal int don;
        internal int doo;
        internal global::System.Nullable<global::System.DateTime> dop;
        internal string doq;
        internal string dor;
        internal global::System.Nullable<double> dos;
        internal global::System.Nullable<double> dot;
        internal string dou;
        internal string dov;
        internal bool dow;
        internal bool dox;
        internal string doy;
        internal TargetCalibrationCoverageDto[] doz;
        /// <summary>
        /// RigEvents is an F# list, while the other collections here are arrays.
        /// </summary>
        internal FSharpList<ApiContracts.RigLogbookEntryDto> dpa;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string ObjectName => dog;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string EquipmentGroupId => doh;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string EquipmentGroupName => doi;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public TargetFilterChipDto[] Filters => doj;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public double TotalHours => dok;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public int FrameCount => dol;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public int AcceptedCount => dom;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public int FlaggedCount => don;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public int IntegrationCount => doo;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public global::System.Nullable<global::System.DateTime> LastCaptured => dop;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public string ThumbnailId => doq;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public string ThumbnailPath => dor;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public global::System.Nullable<double> BestFwhm => dos;
        [CompilationMapping(SourceConstructFlags.Field, 13)] public global::System.Nullable<double> BestEccentricity => dot;
        [CompilationMapping(SourceConstructFlags.Field, 14)] public string ReferenceId => dou;
        [CompilationMapping(SourceConstructFlags.Field, 15)] public string Pinned => dov;
        [CompilationMapping(SourceConstructFlags.Field, 16)] public bool HasIntegration => dow;
        /// <summary>
        /// A plain bool here, whereas the group setting that fjg reads is an option that counts as
        /// true when None.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 17)] public bool WarnOnMissingFlat => dox;
        [CompilationMapping(SourceConstructFlags.Field, 18)] public string OutputFolder => doy;
        [CompilationMapping(SourceConstructFlags.Field, 19)] public TargetCalibrationCoverageDto[] Coverage => doz;
        [CompilationMapping(SourceConstructFlags.Field, 20)] public FSharpList<ApiContracts.RigLogbookEntryDto> RigEvents => dpa;
        public TargetDetailDto(string dog, string doh, string doi, TargetFilterChipDto[] doj, double dok, int dol, int dom, int don, int doo, global::System.Nullable<global::System.DateTime> dop, string doq, string dor, global::System.Nullable<double> dos, global::System.Nullable<double> dot, string dou, string dov, bool dow, bool dox, string doy, TargetCalibrationCoverageDto[] doz, FSharpList<ApiContracts.RigLogbookEntryDto> dpa)
        {
            this.dog = dog; this.doh = doh; this.doi = doi; this.doj = doj; this.dok = dok; this.dol = dol; this.dom = dom; this.don = don; this.doo = doo; this.dop = dop; this.doq = doq; this.dor = dor; this.dos = dos; this.dot = dot; this.dou = dou; this.dov = dov; this.dow = dow; this.dox = dox; this.doy = doy; this.doz = doz; this.dpa = dpa;
        }
        /// <summary>
        /// Equality is delegated to EqualTargetDetailCoreDirect.
        /// </summary>
        public bool Equals(TargetDetailDto obj) => obj is not null && global::Alignment.Helpers.DtoComparers2.EqualTargetDetailCoreDirect(this, obj, null);
        public override bool Equals(object obj) => obj is TargetDetailDto o && Equals(o);
        /// <summary>
        /// HashTargetDetail must not read a field that EqualTargetDetailCoreDirect ignores.
        /// </summary>
        public override int GetHashCode() => global::Alignment.Helpers.DtoComparers2.HashTargetDetail(LanguagePrimitives.GenericEqualityComparer, this, null);
    }

    /// <summary>
    /// One slot's master with its status: slot name, master id and a status string;
    /// recipeMasterHealth returns a list of these for the bias, dark and flat slots.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CalibrationMasterHealthDto : global::System.IEquatable<CalibrationMasterHealthDto>
    {
        internal string dpb;
        internal string dpc;
        internal string dpd;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Slot => dpb;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Id => dpc;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string Status => dpd;
        public CalibrationMasterHealthDto(string dpb, string dpc, string dpd)
        {
            this.dpb = dpb; this.dpc = dpc; this.dpd = dpd;
        }
        /// <summary>
        /// Equality compares all three strings in order with F# ER equality.
        /// </summary>
        public bool Equals(CalibrationMasterHealthDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpb, obj.dpb) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpc, obj.dpc) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpd, obj.dpd);
        public override bool Equals(object obj) => obj is CalibrationMasterHealthDto o && Equals(o);
        /// <summary>
        /// The XOR hash covers the same three strings, so rows that are equal hash alike.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpb) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpc) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpd);
    }

    /// <summary>
    /// A path, a root and a Covered flag.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PathCoverageDto : global::System.IEquatable<PathCoverageDto>
    {
        internal string dpe;
        internal string dpf;
        internal bool dpg;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Path => dpe;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Root => dpf;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public bool Covered => dpg;
        public PathCoverageDto(string dpe, string dpf, bool dpg)
        {
            this.dpe = dpe; this.dpf = dpf; this.dpg = dpg;
        }
        /// <summary>
        /// Compares all three fields inline.
        /// </summary>
        public bool Equals(PathCoverageDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpe, obj.dpe) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpf, obj.dpf) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpg, obj.dpg);
        public override bool Equals(object obj) => obj is PathCoverageDto o && Equals(o);
        /// <summary>
        /// XOR of all three generic hashes, which matches the inline equality.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpe) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpf) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpg);
    }

    /// <summary>
    /// A rule of an equipment group as three strings: Attribute, Value and ValueTo.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class GroupRuleDto : global::System.IEquatable<GroupRuleDto>
    {
        internal string dph;
        internal string dpi;
        internal string dpj;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Attribute => dph;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Value => dpi;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string ValueTo => dpj;
        public GroupRuleDto(string dph, string dpi, string dpj)
        {
            this.dph = dph; this.dpi = dpi; this.dpj = dpj;
        }
        /// <summary>
        /// Equality is inline over all three strings, so two nulls in the same place count as
        /// equal.
        /// </summary>
        public bool Equals(GroupRuleDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dph, obj.dph) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpi, obj.dpi) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpj, obj.dpj);
        public override bool Equals(object obj) => obj is GroupRuleDto o && Equals(o);
        /// <summary>
        /// The hash covers the same three strings as the equality.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dph) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpi) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpj);
    }

    /// <summary>
    /// An equipment group with its rules and output paths as arrays.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class EquipmentGroupDto : global::System.IEquatable<EquipmentGroupDto>
    {
        internal string dpk;
        internal string dpl;
        internal GroupRuleDto[] dpm;
        internal PathCoverageDto[] dpn;
        [CompilationMapping(SourceConstructFlags.Field, 0)] public string Id => dpk;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string Name => dpl;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public GroupRuleDto[] Rules => dpm;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public PathCoverageDto[] Outputs => dpn;
        public EquipmentGroupDto(string dpk, string dpl, GroupRuleDto[] dpm, PathCoverageDto[] dpn)
        {
            this.dpk = dpk; this.dpl = dpl; this.dpm = dpm; this.dpn = dpn;
        }
        /// <summary>
        /// Both arrays are compared element by element through GroupRuleDto's and PathCoverageDto's
        /// Equals, so equal contents in another array instance still compare equal.
        /// </summary>
        public bool Equals(EquipmentGroupDto obj) => obj is not null && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpk, obj.dpk) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpl, obj.dpl) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpm, obj.dpm) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(dpn, obj.dpn);
        public override bool Equals(object obj) => obj is EquipmentGroupDto o && Equals(o);
        /// <summary>
        /// F#'s generic hash hashes the arrays by content, in line with the structural equality.
        /// </summary>
        public override int GetHashCode() => LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpk) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpl) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpm) ^ LanguagePrimitives.HashCompare.GenericHashIntrinsic(dpn);
    }

    /// <summary>
    /// One page of target summaries. It declares no Equals or GetHashCode, so instances compare by
    /// reference.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class TargetListResponseDto
    {
        public TargetSummaryDto[] Items { get; }
        public int Total { get; }
        public int Page { get; }
        public int PageSize { get; }
        /// <summary>
        /// Unlike the records above, it takes camelCase parameters and stores them in get-only
        /// properties.
        /// </summary>
        public TargetListResponseDto(TargetSummaryDto[] items, int total, int page, int pageSize) { Items = items; Total = total; Page = page; PageSize = pageSize; }
    }

    public static partial class Projections
    {
        /// <summary>How calibration resolution treats slots already bound: fill only the unset or
        /// broken ones, reset all, or autodetect (fill and re-resolve flats across an epoch).</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class ResolveMode : IEquatable<ResolveMode>
        {
            /// <summary>
            /// The tag numbers are fixed: Reset 0, Autodetect 1, Fill 2.
            /// </summary>
            public static class Tags { public const int ResolveReset = 0; public const int ResolveAutodetect = 1; public const int ResolveFill = 2; }
            public int Tag { get; }
            /// <summary>
            /// With a private constructor, the three static instances are the only ones, so tag and
            /// reference comparisons agree.
            /// </summary>
            private ResolveMode(int tag) { Tag = tag; }
            public static ResolveMode ResolveReset { get; } = new ResolveMode(Tags.ResolveReset);
            public static ResolveMode ResolveAutodetect { get; } = new ResolveMode(Tags.ResolveAutodetect);
            public static ResolveMode ResolveFill { get; } = new ResolveMode(Tags.ResolveFill);
            /// <summary>
            /// fjd in Projections.Calibration.cs tests only IsResolveReset, so Autodetect and Fill
            /// behave alike there.
            /// </summary>
            public bool IsResolveReset => Tag == Tags.ResolveReset;
            public bool IsResolveAutodetect => Tag == Tags.ResolveAutodetect;
            public bool IsResolveFill => Tag == Tags.ResolveFill;
            public bool Equals(ResolveMode obj) => obj is not null && Tag == obj.Tag;
            public override bool Equals(object obj) => obj is ResolveMode m && Equals(m);
            /// <summary>
            /// The hash is the tag itself, which fits an equality that compares only the tag.
            /// </summary>
            public override int GetHashCode() => Tag;
            /// <summary>
            /// Any tag other than 0 or 1 prints as ResolveFill; with the private constructor only
            /// tag 2 reaches that branch.
            /// </summary>
            public override string ToString() => Tag == Tags.ResolveReset ? "ResolveReset" : (Tag == Tags.ResolveAutodetect ? "ResolveAutodetect" : "ResolveFill");
        }

        /// <summary>Filter of the calibration frame lists (13 fields; the empty filter is all None).</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class CalibrationListFilter
        {
            /// <summary>
            /// An F# None is null from C#, so each unset option is a null property. The filter
            /// declares no Equals, so two filters with the same values are still unequal.
            /// </summary>
            public FSharpOption<string> Kind { get; }
            public FSharpOption<string> Subtype { get; }
            public FSharpOption<string> EquipmentGroupId { get; }
            public FSharpOption<string> Filter { get; }
            public FSharpOption<string> Instrument { get; }
            public FSharpOption<string> ObjectName { get; }
            public FSharpOption<DateTime> SessionFrom { get; }
            public FSharpOption<DateTime> SessionTo { get; }
            public FSharpOption<string> Search { get; }
            /// <summary>
            /// IncludeRejected, Page and PageSize are plain values with no option; the constructor
            /// does not check them.
            /// </summary>
            public bool IncludeRejected { get; }
            public FSharpOption<string> Sort { get; }
            public int Page { get; }
            public int PageSize { get; }
            /// <summary>
            /// Parameters follow the property order; the 13 values are stored as given.
            /// </summary>
            public CalibrationListFilter(FSharpOption<string> kind, FSharpOption<string> subtype, FSharpOption<string> equipmentGroupId, FSharpOption<string> filter, FSharpOption<string> instrument, FSharpOption<string> objectName, FSharpOption<DateTime> sessionFrom, FSharpOption<DateTime> sessionTo, FSharpOption<string> search, bool includeRejected, FSharpOption<string> sort, int page, int pageSize)
            {
                Kind = kind; Subtype = subtype; EquipmentGroupId = equipmentGroupId; Filter = filter; Instrument = instrument; ObjectName = objectName;
                SessionFrom = sessionFrom; SessionTo = sessionTo; Search = search; IncludeRejected = includeRejected; Sort = sort; Page = page; PageSize = pageSize;
            }
        }
    }

    public static partial class ApiContracts
    {
        /// <summary>A dark master offered for a light, with its sensor temperature.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class DarkCandidateDto
        {
            /// <summary>
            /// resolveDarkSlot fills ArtifactId with the master's bux and SensorTempC with nVal of
            /// its bwg, or of bvz when bwg is None.
            /// </summary>
            public string ArtifactId { get; }
            public double? SensorTempC { get; }
            public DarkCandidateDto(string artifactId, double? sensorTempC) { ArtifactId = artifactId; SensorTempC = sensorTempC; }
        }
    }
}

/// <summary>The F# anonymous record {| FrameCount; Hours; Newer; SinceRejected |} of a filter chip's tally.</summary>
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CaptureTally<A, B, C, D>
{
    /// <summary>
    /// Generic over all four values so that each use picks its own types. The constructor takes
    /// them in FrameCount, Hours, Newer, SinceRejected order, and the class declares no Equals, so
    /// two tallies with the same values are still unequal.
    /// </summary>
    public CaptureTally(A frameCount, B hours, C newer, D sinceRejected) { FrameCount = frameCount; Hours = hours; Newer = newer; SinceRejected = sinceRejected; }
    public A FrameCount { get; }
    public B Hours { get; }
    public C Newer { get; }
    public D SinceRejected { get; }
}
