// Catalogue scan, diagnostics and run records: F# records rendered as C#, with the renamed field
// names their readers use (byh…, cay…, cbh…) and the property names CatalogIndex reads.
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
/// <summary>One catalogue change as telemetry sees it (diagnosticSink).</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CatalogDeltaDiagnostic
{
    public string bxv { get; }
    public string bxw { get; }
    public long bxx { get; }
    public long bxy { get; }
    public DateTime bxz { get; }
    public DateTime bya { get; }
    public bool byb { get; }
    public string byc { get; }

    public CatalogDeltaDiagnostic(string bxv, string bxw, long bxx, long bxy, DateTime bxz, DateTime bya, bool byb, string byc)
    {
        this.bxv = bxv; this.bxw = bxw; this.bxx = bxx; this.bxy = bxy; this.bxz = bxz; this.bya = bya; this.byb = byb; this.byc = byc;
    }
}

/// <summary>A frame whose header could not be classified (classificationErrorSink): path, stage, error text, time.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ClassificationErrorDiagnostic
{
    public string byd { get; }
    public string bye { get; }
    public string byf { get; }
    public DateTime byg { get; }

    public ClassificationErrorDiagnostic(string byd, string bye, string byf, DateTime byg)
    {
        this.byd = byd; this.bye = bye; this.byf = byf; this.byg = byg;
    }
}

/// <summary>
/// One finished walk of a root (scanRunSink): root, trigger, lane kind, visited, dispatched,
/// errors, seconds, lane size, cancelled.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScanRunTelemetry
{
    public string byh { get; }
    public string byi { get; }
    public string byj { get; }
    public int byk { get; }
    public int byl { get; }
    public int bym { get; }
    public double byn { get; }
    public int byo { get; }
    public bool byp { get; }

    public ScanRunTelemetry(string byh, string byi, string byj, int byk, int byl, int bym, double byn, int byo, bool byp)
    {
        this.byh = byh; this.byi = byi; this.byj = byj; this.byk = byk; this.byl = byl; this.bym = bym; this.byn = byn; this.byo = byo; this.byp = byp;
    }
}

/// <summary>
/// The digest of one completed walk (scanDigestSink, ScanDigestStore): root, trigger, time,
/// visited, added, skipped, (0), errors, archived-skipped.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScanDigest
{
    public string byq { get; }
    public string byr { get; }
    public DateTime bys { get; }
    public int byt { get; }
    public int byu { get; }
    public int byv { get; }
    public int byw { get; }
    public int byx { get; }
    public int byy { get; }

    public ScanDigest(string byq, string byr, DateTime bys, int byt, int byu, int byv, int byw, int byx, int byy)
    {
        this.byq = byq; this.byr = byr; this.bys = bys; this.byt = byt; this.byu = byu; this.byv = byv; this.byw = byw; this.byx = byx; this.byy = byy;
    }
}

/// <summary>The state of one per-device scan lane (GetScanDiagnostics).</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ScanLaneDiagnostics
{
    public string byz { get; }
    public string bza { get; }
    public int bzb { get; }
    public int bzc { get; }
    public int bzd { get; }
    public int bze { get; }
    public double bzf { get; }

    public ScanLaneDiagnostics(string byz, string bza, int bzb, int bzc, int bzd, int bze, double bzf)
    {
        this.byz = byz; this.bza = bza; this.bzb = bzb; this.bzc = bzc; this.bzd = bzd; this.bze = bze; this.bzf = bzf;
    }
}

/// <summary>Catalogue-wide counts and lists (GetDiagnostics).</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CatalogDiagnostics
{
    public int bzl { get; }
    public int bzm { get; }
    public int bzn { get; }
    public FSharpList<string> bzo { get; }
    public FSharpList<string> bzp { get; }

    public CatalogDiagnostics(int bzl, int bzm, int bzn, FSharpList<string> bzo, FSharpList<string> bzp)
    {
        this.bzl = bzl; this.bzm = bzm; this.bzn = bzn; this.bzo = bzo; this.bzp = bzp;
    }
}

/// <summary>A configured root as the catalogue reports it (GetRoots); bzt is its path.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RootStatus
{
    public string bzt { get; }

    public RootStatus(string bzt)
    {
        this.bzt = bzt;
    }
}

/// <summary>One background removal of a root's records: id, root, kind, total, dropped so far, active, started, finished, error.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RootRemovalRun
{
    internal string cay;
    internal string caz;
    internal string cba;
    internal int cbb;
    internal int cbc;
    internal bool cbd;
    internal DateTime cbe;
    internal FSharpOption<DateTime> cbf;
    internal FSharpOption<string> cbg;

    public string Id => cay;
    public string Root => caz;
    public string Kind => cba;
    public int Total => cbb;
    public int Dropped => cbc;
    public bool IsActive => cbd;
    public DateTime StartedAt => cbe;
    public FSharpOption<DateTime> FinishedAt => cbf;
    public FSharpOption<string> Error => cbg;

    public RootRemovalRun(string id, string root, string kind, int total, int dropped, bool isActive, DateTime startedAt, FSharpOption<DateTime> finishedAt, FSharpOption<string> error)
    {
        cay = id; caz = root; cba = kind; cbb = total; cbc = dropped; cbd = isActive; cbe = startedAt; cbf = finishedAt; cbg = error;
    }
}

/// <summary>One background re-application of a root's intake rules: id, root, total, processed, excluded, rehinted, active, started, finished, error.</summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RuleRetroRun
{
    internal string cbh;
    internal string cbi;
    internal int cbj;
    internal int cbk;
    internal int cbl;
    internal int cbm;
    internal bool cbn;
    internal DateTime cbo;
    internal FSharpOption<DateTime> cbp;
    internal FSharpOption<string> cbq;

    public string Id => cbh;
    public string Root => cbi;
    public int Total => cbj;
    public int Processed => cbk;
    public int Excluded => cbl;
    public int Rehinted => cbm;
    public bool IsActive => cbn;
    public DateTime StartedAt => cbo;
    public FSharpOption<DateTime> FinishedAt => cbp;
    public FSharpOption<string> Error => cbq;

    public RuleRetroRun(string id, string root, int total, int processed, int excluded, int rehinted, bool isActive, DateTime startedAt, FSharpOption<DateTime> finishedAt, FSharpOption<string> error)
    {
        cbh = id; cbi = root; cbj = total; cbk = processed; cbl = excluded; cbm = rehinted; cbn = isActive; cbo = startedAt; cbp = finishedAt; cbq = error;
    }
}
}
