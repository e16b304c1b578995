/*
 * Bundles the catalog's operations into one F# record of function values, so a caller holds a
 * single object and invokes whichever operation it needs through that object. The constructor
 * receives 44 functions in declaration order and stores each in a hidden field. Every public
 * property returns its field unchanged, so the record does no work and keeps no other state of its
 * own. Behaviour, threading and any required call order all come from the functions passed in.
 * ToString renders the record with F#'s structural %+A formatting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using static FensaTor.PreProcessing.Statistics;
using static FensaTor.PreProcessing.Stars;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
namespace FensaTor.Desktop
{
/// <summary>
/// The RecordType mapping lets F# reflection and printing treat this class as a record. The Field
/// indices on the properties fix member order 0 to 43. The class is sealed, so no subclass can wrap
/// or override the stored functions.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class Catalog
{
    /// <summary>
    /// Backing fields are hidden from the debugger, so a watch window shows each function once,
    /// through its property. They are internal rather than private, so code in the same assembly
    /// can read them without going through the get-only properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<ArtifactRecord>> getAllFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpOption<ArtifactRecord>> getByIdFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, int> countFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<ArtifactRecord>> getDeletedFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpOption<ArtifactRecord>> getByIdIncludingDeletedFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<RootStatus>> getRootsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, int> rootsGenerationFn;
    /// <summary>
    /// The argument is a single System.Tuple, not two curried ones. A C# caller builds the pair
    /// with Tuple.Create(s, true) and passes it to one Invoke call, which returns Unit.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<string, bool>, Unit> addRootFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<LibraryRoot, SourceSecret>, FSharpOption<string>> addCloudSourceFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, Unit> removeRootFn;
    /// <summary>
    /// Curried: Invoke with the sequence returns a second function, and invoking that with a string
    /// yields the bool. The first stage can therefore be applied once and the returned function
    /// reused for many strings.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<IEnumerable<string>, FSharpFunc<string, bool>> foldUpRootsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, UnfoldResult> unfoldFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<FSharpList<string>, Unit> reorderRootsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<string, bool, FSharpList<string>>, Unit> updateRootFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> setHintFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> setGroupHintFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<string, FSharpList<IntakeRule>>, Unit> setRulesFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, RuleRetroPreview> previewRulesFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, bool> applyRulesFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<RuleRetroRun>> getRuleRetroRunsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Tuple<string, FSharpList<string>, FSharpList<string>>, Unit> setScopeFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, Unit> scanFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, Unit> clearRootFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, Unit> pauseRootFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, Unit> resumeRootFn;
    /// <summary>
    /// Takes a curried handler that receives a CatalogDelta and then a DeltaOrigin. It returns a
    /// Unit-to-Unit function, which this record does not keep, so the caller must hold on to that
    /// result to use it later.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>>, FSharpFunc<Unit, Unit>> subscribeFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<FSharpList<string>, FSharpFunc<bool, int>> setRejectedFn;
    /// <summary>
    /// Mixes two call styles: two curried stages (string, then PixelStats) followed by a tupled
    /// pair. A full call is Invoke(s).Invoke(stats).Invoke(Tuple.Create(3, 4)), which returns the
    /// bool.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, bool>>> setTileStatsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpFunc<int, bool>> setTileSizeFn;
    /// <summary>
    /// Four curried stages: string, StarSummary, string, string, returning bool. The static
    /// FSharpFunc&lt;T, TResult&gt;.InvokeFast overloads can apply several curried arguments in one
    /// call instead of chaining Invoke four times.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, bool>>>> setArtifactStarsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpFunc<ArtifactProperties, FSharpOption<ArtifactRecord>>> updatePropertiesFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<ConfirmedFileDeletion, Tuple<int, FSharpList<string>>> deleteFn;
    /// <summary>
    /// Curried over DateTime, string and two optional strings, returning an int. An absent optional
    /// value is FSharpOption&lt;string&gt;.None, which is null at runtime; a present one is
    /// FSharpOption&lt;string&gt;.Some(x).
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<DateTime, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, int>>>> assignSessionFramesFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, CatalogDiagnostics> getDiagnosticsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<ScanLaneDiagnostics>> getScanDiagnosticsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<RootRemovalRun>> getRemovalRunsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, FSharpList<ScanRunInfo>> getScanRunsFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpOption<FSharpList<StructuralMapNode>>> getLiveScanMapFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, Unit> releaseScanRunFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, bool> stopScanAndClearFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<ArtifactRecord, bool> registerMasterFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<string, FSharpOption<CatalogDelta>> reindexArtifactFn;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, int> retryErroredFn;
    /// <summary>
    /// Dispose is only a Unit-to-Unit function value. Catalog does not implement IDisposable, so a
    /// using block cannot release it. It must be called explicitly, as Dispose.Invoke(null).
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpFunc<Unit, Unit> disposeFn;
    /// <summary>
    /// Functions that take Unit are invoked with null, the runtime form of F#'s (). For example,
    /// GetAll.Invoke(null) runs the stored function and returns its
    /// FSharpList&lt;ArtifactRecord&gt;.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpFunc<Unit, FSharpList<ArtifactRecord>> GetAll {[DebuggerNonUserCode] get { return getAllFn; } }
    /// <summary>
    /// The result is an FSharpOption, and a None result is the null reference. Reading .Value
    /// without first checking for null therefore throws NullReferenceException when no record
    /// matches.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpFunc<string, FSharpOption<ArtifactRecord>> GetById {[DebuggerNonUserCode] get { return getByIdFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpFunc<Unit, int> Count {[DebuggerNonUserCode] get { return countFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpFunc<Unit, FSharpList<ArtifactRecord>> GetDeleted {[DebuggerNonUserCode] get { return getDeletedFn; } }
    /// <summary>
    /// Has the same signature as GetById. The record itself cannot tell the two apart; which lookup
    /// runs depends only on which constructor argument filled this field.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpFunc<string, FSharpOption<ArtifactRecord>> GetByIdIncludingDeleted {[DebuggerNonUserCode] get { return getByIdIncludingDeletedFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpFunc<Unit, FSharpList<RootStatus>> GetRoots {[DebuggerNonUserCode] get { return getRootsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpFunc<Unit, int> RootsGeneration {[DebuggerNonUserCode] get { return rootsGenerationFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpFunc<Tuple<string, bool>, Unit> AddRoot {[DebuggerNonUserCode] get { return addRootFn; } }
    /// <summary>
    /// Takes a LibraryRoot and a SourceSecret together as one tuple and returns an optional string.
    /// The None case is null, as with GetById.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpFunc<Tuple<LibraryRoot, SourceSecret>, FSharpOption<string>> AddCloudSource {[DebuggerNonUserCode] get { return addCloudSourceFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpFunc<string, Unit> RemoveRoot {[DebuggerNonUserCode] get { return removeRootFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpFunc<IEnumerable<string>, FSharpFunc<string, bool>> FoldUpRoots {[DebuggerNonUserCode] get { return foldUpRootsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public FSharpFunc<string, UnfoldResult> Unfold {
        [DebuggerNonUserCode]
            get { return unfoldFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FSharpFunc<FSharpList<string>, Unit> ReorderRoots {[DebuggerNonUserCode] get { return reorderRootsFn; } }
    /// <summary>
    /// Takes a three-element System.Tuple, so C# builds it with Tuple.Create(s, flag, list). The
    /// FSharpList&lt;string&gt; part can come from ListModule.OfSeq or
    /// FSharpList&lt;string&gt;.Empty.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public FSharpFunc<Tuple<string, bool, FSharpList<string>>, Unit> UpdateRoot {[DebuggerNonUserCode] get { return updateRootFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> SetHint {
        [DebuggerNonUserCode]
            get { return setHintFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> SetGroupHint {
        [DebuggerNonUserCode]
            get { return setGroupHintFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public FSharpFunc<Tuple<string, FSharpList<IntakeRule>>, Unit> SetRules {
        // Takes a string and an FSharpList<IntakeRule> as one tuple and returns Unit. An empty
        // rule list is FSharpList<IntakeRule>.Empty, a real object rather than null.
        [DebuggerNonUserCode]
            get { return setRulesFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 17)]
    public FSharpFunc<string, RuleRetroPreview> PreviewRules {
        [DebuggerNonUserCode]
            get { return previewRulesFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 18)]
    public FSharpFunc<string, bool> ApplyRules {
        [DebuggerNonUserCode]
            get { return applyRulesFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 19)]
    public FSharpFunc<Unit, FSharpList<RuleRetroRun>> GetRuleRetroRuns {[DebuggerNonUserCode] get { return getRuleRetroRunsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 20)]
    public FSharpFunc<Tuple<string, FSharpList<string>, FSharpList<string>>, Unit> SetScope {
        [DebuggerNonUserCode]
            get { return setScopeFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 21)]
    public FSharpFunc<string, Unit> Scan {[DebuggerNonUserCode] get { return scanFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 22)]
    public FSharpFunc<string, Unit> ClearRoot {[DebuggerNonUserCode] get { return clearRootFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 23)]
    public FSharpFunc<string, Unit> PauseRoot {[DebuggerNonUserCode] get { return pauseRootFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 24)]
    public FSharpFunc<string, Unit> ResumeRoot {[DebuggerNonUserCode] get { return resumeRootFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 25)]
    public FSharpFunc<FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>>, FSharpFunc<Unit, Unit>> Subscribe {[DebuggerNonUserCode] get { return subscribeFn; } }
    /// <summary>
    /// Curried: the string list first, then the bool, giving an int. Applying only the list returns
    /// a bool-to-int function that can be called later with either flag.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 26)]
    public FSharpFunc<FSharpList<string>, FSharpFunc<bool, int>> SetRejected {
        [DebuggerNonUserCode]
            get { return setRejectedFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 27)]
    public FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, bool>>> SetTileStats {[DebuggerNonUserCode] get { return setTileStatsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 28)]
    public FSharpFunc<string, FSharpFunc<int, bool>> SetTileSize {
        [DebuggerNonUserCode]
            get { return setTileSizeFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 29)]
    public FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, bool>>>> SetArtifactStars {
        [DebuggerNonUserCode]
            get { return setArtifactStarsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 30)]
    public FSharpFunc<string, FSharpFunc<ArtifactProperties, FSharpOption<ArtifactRecord>>> UpdateProperties {
        [DebuggerNonUserCode]
            get { return updatePropertiesFn; } }
    /// <summary>
    /// Returns a Tuple of an int and a string list, read through Item1 and Item2. The only argument
    /// is a ConfirmedFileDeletion value, so a plain string cannot be passed directly.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 31)]
    public FSharpFunc<ConfirmedFileDeletion, Tuple<int, FSharpList<string>>> Delete {[DebuggerNonUserCode] get { return deleteFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 32)]
    public FSharpFunc<DateTime, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, int>>>> AssignSessionFrames {
        [DebuggerNonUserCode]
            get { return assignSessionFramesFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 33)]
    public FSharpFunc<Unit, CatalogDiagnostics> GetDiagnostics {[DebuggerNonUserCode] get { return getDiagnosticsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 34)]
    public FSharpFunc<Unit, FSharpList<ScanLaneDiagnostics>> GetScanDiagnostics {[DebuggerNonUserCode] get { return getScanDiagnosticsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 35)]
    public FSharpFunc<Unit, FSharpList<RootRemovalRun>> GetRemovalRuns {[DebuggerNonUserCode] get { return getRemovalRunsFn; } }
    /// <summary>
    /// GetScanRuns, GetRemovalRuns, GetRuleRetroRuns, GetScanDiagnostics and GetDiagnostics all
    /// take Unit. Each call invokes the stored function again, so the record caches no earlier
    /// result.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 36)]
    public FSharpFunc<Unit, FSharpList<ScanRunInfo>> GetScanRuns {[DebuggerNonUserCode] get { return getScanRunsFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 37)]
    public FSharpFunc<string, FSharpOption<FSharpList<StructuralMapNode>>> GetLiveScanMap {
        [DebuggerNonUserCode]
            get { return getLiveScanMapFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 38)]
    public FSharpFunc<string, Unit> ReleaseScanRun {[DebuggerNonUserCode] get { return releaseScanRunFn; } }
    /// <summary>
    /// Returns a bool from a string argument. It is a separate function from ClearRoot and
    /// ReleaseScanRun, and neither of those calls it through this record.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 39)]
    public FSharpFunc<string, bool> StopScanAndClear {
        [DebuggerNonUserCode]
            get { return stopScanAndClearFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 40)]
    public FSharpFunc<ArtifactRecord, bool> RegisterMaster {
        [DebuggerNonUserCode]
            get { return registerMasterFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 41)]
    public FSharpFunc<string, FSharpOption<CatalogDelta>> ReindexArtifact {
        [DebuggerNonUserCode]
            get { return reindexArtifactFn; } }
    [CompilationMapping(SourceConstructFlags.Field, 42)]
    public FSharpFunc<Unit, int> RetryErrored {
        [DebuggerNonUserCode]
            get { return retryErroredFn; } }
    /// <summary>
    /// The last property, Field index 43, matching the last constructor parameter. A new operation
    /// needs a field, a property with the next index, a parameter and an assignment, all added in
    /// the same position.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 43)]
    public FSharpFunc<Unit, Unit> Dispose {[DebuggerNonUserCode] get { return disposeFn; } }
    /// <summary>
    /// Keeps every public and non-public field and property of Catalog when the assembly is
    /// trimmed. This matters because the %+A formatting in ToString finds members through
    /// reflection, and a trimmed build could otherwise drop them. The constructor takes the
    /// functions in the same order as the Field indices 0 to 43.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Catalog))]
    public Catalog(FSharpFunc<Unit, FSharpList<ArtifactRecord>> getAll, FSharpFunc<string, FSharpOption<ArtifactRecord>> getById, FSharpFunc<Unit, int> count, FSharpFunc<Unit, FSharpList<ArtifactRecord>> getDeleted, FSharpFunc<string, FSharpOption<ArtifactRecord>> getByIdIncludingDeleted, FSharpFunc<Unit, FSharpList<RootStatus>> getRoots, FSharpFunc<Unit, int> rootsGeneration, FSharpFunc<Tuple<string, bool>, Unit> addRoot, FSharpFunc<Tuple<LibraryRoot, SourceSecret>, FSharpOption<string>> addCloudSource, FSharpFunc<string, Unit> removeRoot, FSharpFunc<IEnumerable<string>, FSharpFunc<string, bool>> foldUpRoots, FSharpFunc<string, UnfoldResult> unfold, FSharpFunc<FSharpList<string>, Unit> reorderRoots, FSharpFunc<Tuple<string, bool, FSharpList<string>>, Unit> updateRoot, FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> setHint, FSharpFunc<Tuple<string, FSharpOption<string>>, Unit> setGroupHint, FSharpFunc<Tuple<string, FSharpList<IntakeRule>>, Unit> setRules, FSharpFunc<string, RuleRetroPreview> previewRules, FSharpFunc<string, bool> applyRules, FSharpFunc<Unit, FSharpList<RuleRetroRun>> getRuleRetroRuns, FSharpFunc<Tuple<string, FSharpList<string>, FSharpList<string>>, Unit> setScope, FSharpFunc<string, Unit> scan, FSharpFunc<string, Unit> clearRoot, FSharpFunc<string, Unit> pauseRoot, FSharpFunc<string, Unit> resumeRoot, FSharpFunc<FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>>, FSharpFunc<Unit, Unit>> subscribe, FSharpFunc<FSharpList<string>, FSharpFunc<bool, int>> setRejected, FSharpFunc<string, FSharpFunc<PixelStats, FSharpFunc<Tuple<int, int>, bool>>> setTileStats, FSharpFunc<string, FSharpFunc<int, bool>> setTileSize, FSharpFunc<string, FSharpFunc<StarSummary, FSharpFunc<string, FSharpFunc<string, bool>>>> setArtifactStars, FSharpFunc<string, FSharpFunc<ArtifactProperties, FSharpOption<ArtifactRecord>>> updateProperties, FSharpFunc<ConfirmedFileDeletion, Tuple<int, FSharpList<string>>> delete, FSharpFunc<DateTime, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, int>>>> assignSessionFrames, FSharpFunc<Unit, CatalogDiagnostics> getDiagnostics, FSharpFunc<Unit, FSharpList<ScanLaneDiagnostics>> getScanDiagnostics, FSharpFunc<Unit, FSharpList<RootRemovalRun>> getRemovalRuns, FSharpFunc<Unit, FSharpList<ScanRunInfo>> getScanRuns, FSharpFunc<string, FSharpOption<FSharpList<StructuralMapNode>>> getLiveScanMap, FSharpFunc<string, Unit> releaseScanRun, FSharpFunc<string, bool> stopScanAndClear, FSharpFunc<ArtifactRecord, bool> registerMaster, FSharpFunc<string, FSharpOption<CatalogDelta>> reindexArtifact, FSharpFunc<Unit, int> retryErrored, FSharpFunc<Unit, Unit> dispose)
    {
        // Each parameter goes to the field in the same position, with no null check. A null
        // argument shows up only later, as a NullReferenceException when that property's function
        // is invoked. Several parameters share a type, such as getAll and getDeleted, getById and
        // getByIdIncludingDeleted, or count, rootsGeneration and retryErrored. Swapping two of
        // them still compiles but silently exchanges the operations.
        getAllFn = getAll;
        getByIdFn = getById;
        countFn = count;
        getDeletedFn = getDeleted;
        getByIdIncludingDeletedFn = getByIdIncludingDeleted;
        getRootsFn = getRoots;
        rootsGenerationFn = rootsGeneration;
        addRootFn = addRoot;
        addCloudSourceFn = addCloudSource;
        removeRootFn = removeRoot;
        foldUpRootsFn = foldUpRoots;
        unfoldFn = unfold;
        reorderRootsFn = reorderRoots;
        updateRootFn = updateRoot;
        setHintFn = setHint;
        setGroupHintFn = setGroupHint;
        setRulesFn = setRules;
        previewRulesFn = previewRules;
        applyRulesFn = applyRules;
        getRuleRetroRunsFn = getRuleRetroRuns;
        setScopeFn = setScope;
        // Scan, ClearRoot, PauseRoot, ResumeRoot and RemoveRoot share the type string to Unit.
        // They are told apart only by position, so callers get no failure value back through these
        // signatures.
        scanFn = scan;
        clearRootFn = clearRoot;
        pauseRootFn = pauseRoot;
        resumeRootFn = resumeRoot;
        // The subscription function is stored like any other field. The record does not register
        // handlers and does not track the functions that subscribe returns.
        subscribeFn = subscribe;
        setRejectedFn = setRejected;
        setTileStatsFn = setTileStats;
        setTileSizeFn = setTileSize;
        setArtifactStarsFn = setArtifactStars;
        updatePropertiesFn = updateProperties;
        deleteFn = delete;
        assignSessionFramesFn = assignSessionFrames;
        getDiagnosticsFn = getDiagnostics;
        getScanDiagnosticsFn = getScanDiagnostics;
        getRemovalRunsFn = getRemovalRuns;
        getScanRunsFn = getScanRuns;
        getLiveScanMapFn = getLiveScanMap;
        releaseScanRunFn = releaseScanRun;
        stopScanAndClearFn = stopScanAndClear;
        registerMasterFn = registerMaster;
        reindexArtifactFn = reindexArtifact;
        retryErroredFn = retryErrored;
        // This is the last assignment, and the constructor sets nothing else. After construction,
        // the record's whole state is these 44 references.
        disposeFn = dispose;
    }
        /// <summary>
        /// Builds a Catalog-to-string formatter from the %+A format and applies it to this
        /// instance. The stored functions are printed as values, not called, so ToString does not
        /// run any catalog operation.
        /// </summary>
        public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Catalog, string>>(new PrintfFormat<FSharpFunc<Catalog, string>, Unit, string, string, Catalog>("%+A")).Invoke(this); }
    }
}
