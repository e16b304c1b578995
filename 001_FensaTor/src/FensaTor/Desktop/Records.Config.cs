// Settings records persisted as JSON in the app-data folder (performance.json, stack-outputs.json,
// library.json): F# records rendered as C#, renamed backing fields plus the property names the
// JSON files carry.
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
/// <summary>
/// Concurrency and memory limits (performance.json); PerfConfig.load clamps what the file holds.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class PerformanceConfig
{
    /// <summary>
    /// These internal fields hold the values directly; each public property below returns exactly
    /// one of them, so code in the same assembly that writes a field changes what the matching
    /// property reports.
    /// </summary>
    internal int ceu;
    internal int cev;
    internal int cew;
    internal long cex;
    internal long cey;
    internal long cez;
    internal double cfa;
    internal string cfb;
    internal long cfc;
    internal long cfd;
    internal int cfe;
    internal int cff;
    internal int cfh;
    internal int cfi;
    internal long cfj;
    internal long cfk;
    internal string cfl;
    internal bool cfm;

    /// <summary>
    /// The properties only read their fields, with no checks, so a PerformanceConfig holds whatever
    /// values its constructor received, including zero, negative or null ones.
    /// </summary>
    public int ReadConcurrency => ceu;
    public int ComputeConcurrency => cev;
    public int ScanConcurrency => cew;
    public long MetadataBatchSize => cex;
    public long MaxMetadataBatchBytes => cey;
    public long MaxDecodeSequential => cez;
    public double MaxStackMemoryLoad => cfa;
    public string StackOutputDir => cfb;
    public long MaxMaterializedCells => cfc;
    public long MaxLimitedSize => cfd;
    public int MaxCellsPerSlice => cfe;
    public int OptimalStackSize => cff;
    public int DecodeConcurrency => cfh;
    public int AlignmentEvalConcurrency => cfi;
    public long AlignedRowHeaderCacheMaxBytes => cfj;
    public long StackMemoryBudgetBytes => cfk;
    public string ScratchDir => cfl;
    public bool Extras => cfm;

    /// <summary>
    /// Arguments bind by position, and many neighbouring parameters share a type (six longs,
    /// several ints, two strings), so swapping two of them still compiles and silently puts a value
    /// into the wrong setting.
    /// </summary>
    public PerformanceConfig(int readConcurrency, int computeConcurrency, int scanConcurrency, long metadataBatchSize, long maxMetadataBatchBytes, long maxDecodeSequential, double maxStackMemoryLoad, string stackOutputDir, long maxMaterializedCells, long maxLimitedSize, int maxCellsPerSlice, int optimalStackSize, int decodeConcurrency, int alignmentEvalConcurrency, long alignedRowHeaderCacheMaxBytes, long stackMemoryBudgetBytes, string scratchDir, bool extras)
    {
        ceu = readConcurrency; cev = computeConcurrency; cew = scanConcurrency; cex = metadataBatchSize; cey = maxMetadataBatchBytes; cez = maxDecodeSequential;
        cfa = maxStackMemoryLoad; cfb = stackOutputDir; cfc = maxMaterializedCells; cfd = maxLimitedSize; cfe = maxCellsPerSlice; cff = optimalStackSize;
        // decodeConcurrency is stored in cfh, and DecodeConcurrency reads it back from there.
        cfh = decodeConcurrency; cfi = alignmentEvalConcurrency; cfj = alignedRowHeaderCacheMaxBytes; cfk = stackMemoryBudgetBytes; cfl = scratchDir; cfm = extras;
    }

}

/// <summary>
/// Output path templates for bias, dark and flat masters and for light integrations
/// (stack-outputs.json).
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StackOutputSettings
{
    internal string cfn;
    internal string cfo;
    internal string cfp;
    internal string cfq;

    public string BiasTemplate => cfn;
    public string DarkTemplate => cfo;
    public string FlatTemplate => cfp;
    public string LightTemplate => cfq;

    /// <summary>
    /// All four templates are stored as given, null included; nothing here checks their format.
    /// </summary>
    public StackOutputSettings(string biasTemplate, string darkTemplate, string flatTemplate, string lightTemplate)
    {
        cfn = biasTemplate; cfo = darkTemplate; cfp = flatTemplate; cfq = lightTemplate;
    }
}

/// <summary>
/// One intake rule of a library root: a glob pattern, "exclude" or "hint", and the hinted subtype.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class IntakeRule : IEquatable<IntakeRule>
{
    public string pattern { get; }
    public string action { get; }
    public FSharpOption<string> subtype { get; }

    /// <summary>
    /// subtype is an F# option; in .NET an empty option (None) is represented as null, so callers
    /// test it with FSharpOption&lt;string&gt;.get_IsSome rather than by reading Value.
    /// </summary>
    public IntakeRule(string pattern, string action, FSharpOption<string> subtype)
    {
        this.pattern = pattern; this.action = action; this.subtype = subtype;
    }

    /// <summary>
    /// pattern and action are compared ordinally and case-sensitively, and subtype through F#
    /// generic equality, so two separate rules ("*.fits", "hint", Some "dark") are equal, and None
    /// matches None; a null argument gives false.
    /// </summary>
    public bool Equals(IntakeRule obj) => obj is not null && string.Equals(pattern, obj.pattern) && string.Equals(action, obj.action) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(subtype, obj.subtype);
    /// <summary>
    /// Routes any object through the typed overload, so a null or a value of another type is simply
    /// unequal rather than an error.
    /// </summary>
    public override bool Equals(object obj) => obj is IntakeRule r && Equals(r);
    /// <summary>
    /// The hash uses the same three parts as Equals, so equal rules hash alike in sets and
    /// dictionaries; HashCode.Combine is seeded per process, so these hashes differ between runs
    /// and must not be stored.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(pattern, action, LanguagePrimitives.HashCompare.GenericHashIntrinsic(subtype));
}

/// <summary>
/// One configured library root as library.json holds it: its id (the full path, or a cloud id),
/// scan behaviour, intake rules, hints, scope and the kind of source (location).
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LibraryRoot
{
    /// <summary>
    /// LibraryRoot overrides no equality, so two roots with identical contents are still unequal
    /// unless they are the same instance.
    /// </summary>
    public string id { get; }
    public bool recursive { get; }
    /// <summary>
    /// The constructor stores these lists as given, so any of them can be null as well as empty.
    /// </summary>
    public FSharpList<string> exclude { get; }
    public FSharpList<IntakeRule> scan { get; }
    public FSharpOption<string> hint { get; }
    public FSharpList<string> categories { get; }
    public FSharpList<string> subtypes { get; }
    public FSharpOption<string> group_id { get; }
    public string location { get; }
    /// <summary>
    /// Every FSharpOption property here is null at runtime when it holds None, so reading .Value on
    /// an absent confidence, time, count or status throws.
    /// </summary>
    public FSharpOption<double> confidence { get; }
    public FSharpOption<DateTime> confidence_computed_at { get; }
    public FSharpOption<DateTime> pattern_observed_at { get; }
    public FSharpOption<int> pattern_match_count { get; }
    public FSharpOption<bool> excluded { get; }
    public FSharpOption<FSharpMap<string, string>> options { get; }
    public FSharpOption<string> status { get; }

    /// <summary>
    /// Arguments bind by position, and several parameters share a type (hint, group_id and status
    /// are all FSharpOption&lt;string&gt;; confidence_computed_at and pattern_observed_at are both
    /// FSharpOption&lt;DateTime&gt;), so a misordered call compiles and mislabels data.
    /// </summary>
    public LibraryRoot(string id, bool recursive, FSharpList<string> exclude, FSharpList<IntakeRule> scan, FSharpOption<string> hint, FSharpList<string> categories, FSharpList<string> subtypes, FSharpOption<string> group_id, string location, FSharpOption<double> confidence, FSharpOption<DateTime> confidence_computed_at, FSharpOption<DateTime> pattern_observed_at, FSharpOption<int> pattern_match_count, FSharpOption<bool> excluded, FSharpOption<FSharpMap<string, string>> options, FSharpOption<string> status)
    {
        this.id = id; this.recursive = recursive; this.exclude = exclude; this.scan = scan; this.hint = hint; this.categories = categories; this.subtypes = subtypes; this.group_id = group_id;
        this.location = location; this.confidence = confidence; this.confidence_computed_at = confidence_computed_at; this.pattern_observed_at = pattern_observed_at;
        this.pattern_match_count = pattern_match_count; this.excluded = excluded; this.options = options; this.status = status;
    }
}

/// <summary>
/// The whole of library.json: the configured roots in order.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class LibraryConfig
{
    /// <summary>
    /// The list keeps the order in which the roots were passed in; an F# list cannot be changed in
    /// place, so any change to the roots builds a new list and a new LibraryConfig.
    /// </summary>
    public FSharpList<LibraryRoot> roots { get; }

    public LibraryConfig(FSharpList<LibraryRoot> roots)
    {
        this.roots = roots;
    }
}
}
