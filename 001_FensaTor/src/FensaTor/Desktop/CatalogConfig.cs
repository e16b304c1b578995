/*
 * Keeps the desktop app's library roots in library.json inside a per-user app folder, and edits
 * them. load builds the effective configuration: it reads the file (or creates an empty one),
 * falls back to parseLegacyRoots when the JSON yields no usable rows, puts the
 * FENSATOR_LIBRARY_ROOT directory first if it exists, canonicalizes local ids with GetFullPath
 * while passing cloud rows through, and drops ids that differ only in case. The mutators start
 * from readPersistedRoots instead, rewrite the rows that rootKeyMatches selects, and pass the
 * whole list to writeRoots. Each mutator catches all exceptions; the two adders report failure as
 * None, and the others return nothing.
 */
namespace FensaTor.Desktop
{
    using System;
    using System.IO;
    using System.Text.Json;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using L = Microsoft.FSharp.Collections.ListModule;

    /// <summary>
    /// Catalog location and configured library roots, persisted in the
    ///    desktop-owned `library.json` config.
    /// </summary>
    public static partial class CatalogConfig
    {
        /// <summary>
        /// Resolves the base folder and creates the app folder on every call. CreateDirectory also
        /// succeeds when the folder already exists, so callers can write into the returned path
        /// straight away. Example: FENSATOR_APPDATA=D:\x returns D:\x\FensaTor; unset, it returns
        /// the roaming ApplicationData folder plus FensaTor.
        /// </summary>
        public static string appDataDir()
        {
            var overrideDir = Environment.GetEnvironmentVariable(AppDataOverride);
            // An empty FENSATOR_APPDATA counts as unset and falls back to the roaming
            // ApplicationData folder.
            var dataDir = ((object)overrideDir == null || overrideDir.Length == 0) ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) : overrideDir;
            var appDir = Path.Combine(dataDir, AppFolder);
            var _ = Directory.CreateDirectory(appDir);
            return appDir;
        }

        /// <summary>
        /// The options that load and readPersistedRoots use to deserialize library.json, and that
        /// load uses to write the empty first-run file.
        /// </summary>
        internal static JsonSerializerOptions jsonOptions => global::Alignment.Helpers.ArtifactComparers.CatalogJsonOptions;

        internal static JsonSerializerOptions LenientJsonOptions => global::Alignment.Helpers.ArtifactComparers.RecordJsonOptions;

        /// <summary>
        /// Adapts a C# lambda to an FSharpFunc so the ListModule (L) functions below can take it.
        /// </summary>
        private static FSharpFunc<T, TResult> Fn<T, TResult>(Func<T, TResult> f) => FuncConvert.FromFunc(f);

        /// <summary>
        /// The registered-root key check: match the key exactly, or its
        ///    `GetFullPath`-normalized form, ordinal ignoring case.
        /// </summary>
        internal static bool rootKeyMatches(string key, LibraryRoot lr)
        {
            string full;
            try
            {
                // GetFullPath resolves a relative key against the current directory. From C:\work,
                // "lib\music" becomes C:\work\lib\music.
                full = Path.GetFullPath(key);
            }
            catch (Exception ex)
            {
                var _ = ex;
                // If GetFullPath rejects the key, the raw key is used, so the exact comparison
                // still decides the match and the method never throws.
                full = key;
            }
            // The raw key is compared first, so an id that is not a filesystem path can still
            // match by its literal text.
            if (string.Equals(lr.id, key, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return string.Equals(lr.id, full, StringComparison.OrdinalIgnoreCase);
            }
        }
        /// <summary>
        /// Turns an absent hint, or one that is empty or whitespace only, into None; otherwise
        /// trims it. Example: Some("  Music ") gives Some("Music"), and Some("   ") gives None.
        /// </summary>
        public static FSharpOption<string> normalizeGroupHint(FSharpOption<string> hint)
        {
            if ((object)hint != null)
            {
                var t = hint;
                var t2 = t.Value;
                if (!string.IsNullOrWhiteSpace(t2))
                {
                    var t3 = t.Value;
                    return FSharpOption<string>.Some(t3.Trim());
                }
            }
            // F# represents None as a null FSharpOption, so null here means "no group".
            return null;
        }
        public static LibraryConfig load()
        {
            // File.Exists, not a throwing ReadAllText — absent is the normal first-run state.
            FSharpList<LibraryRoot> roots;
            var legacyFull = Path.Combine(appDataDir(), ConfigFileName);
            if (File.Exists(legacyFull))
            {
                var text = File.ReadAllText(legacyFull);
                FSharpList<LibraryRoot> parsed;
                try
                {
                    // A file that holds only the JSON literal null makes cfg null. The roots
                    // access then throws, and the catch below turns that into an empty list.
                    var cfg = JsonSerializer.Deserialize<LibraryConfig>(text, jsonOptions);
                    if (ReferenceEquals(cfg.roots, null))
                    {
                        parsed = FSharpList<LibraryRoot>.Empty;
                    }
                    else
                    {
                        // Rows with a null or empty id are discarded before normalizeRoot runs on
                        // the rest.
                        parsed = L.Map(Fn<LibraryRoot, LibraryRoot>(normalizeRoot), L.Filter(Fn<LibraryRoot, bool>(lr => !string.IsNullOrEmpty(lr.id)), cfg.roots));
                    }
                }
                catch (Exception)
                {
                    parsed = FSharpList<LibraryRoot>.Empty;
                }
                // An empty parse result sends the raw text to parseLegacyRoots. This covers an
                // empty roots array, malformed JSON and rows that all lack ids.
                roots = parsed.IsEmpty ? parseLegacyRoots(text) : parsed;
            }
            else
            {
                try
                {
                    // On first run an empty config is written so the file exists for later edits.
                    // A failed write is ignored, and load still returns a config with no persisted
                    // roots.
                    File.WriteAllText(legacyFull, JsonSerializer.Serialize(new LibraryConfig(FSharpList<LibraryRoot>.Empty), jsonOptions));
                }
                catch (Exception)
                {
                }
                roots = FSharpList<LibraryRoot>.Empty;
            }
            var envRoot = Environment.GetEnvironmentVariable(EnvOverride);
            // A non-empty FENSATOR_LIBRARY_ROOT becomes a single root built by localRoot with the
            // recursive flag set to true.
            FSharpList<LibraryRoot> roots2 = (envRoot == null || envRoot.Length == 0) ? FSharpList<LibraryRoot>.Empty : FSharpList<LibraryRoot>.Cons(localRoot(envRoot, true), FSharpList<LibraryRoot>.Empty);
            // The override root is kept only when its full path names an existing directory.
            // Otherwise it is dropped without any error, and so is one whose path GetFullPath
            // rejects.
            FSharpList<LibraryRoot> rest = L.Choose(Fn<LibraryRoot, FSharpOption<LibraryRoot>>(lr =>
            {
                FSharpOption<LibraryRoot> result;
                try
                {
                    var full = Path.GetFullPath(lr.id);
                    if (Directory.Exists(full))
                    {
                        result = FSharpOption<LibraryRoot>.Some(new LibraryRoot(full, lr.recursive, lr.exclude, lr.scan, lr.hint, lr.categories, lr.subtypes, lr.group_id, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status));
                    }
                    else
                    {
                        result = null;
                    }
                }
                catch (Exception)
                {
                    result = null;
                }
                return result;
            }), roots2);
            // Persisted rows of a cloud kind are kept exactly as stored. Local rows get their id
            // canonicalized, but unlike the override root they are not checked for existence. A
            // row whose id GetFullPath rejects is dropped.
            var roots3 = L.Choose(Fn<LibraryRoot, FSharpOption<LibraryRoot>>(lr =>
            {
                if (StorageSource.isCloudKind(lr.location))
                {
                    return FSharpOption<LibraryRoot>.Some(lr);
                }
                FSharpOption<LibraryRoot> result;
                try
                {
                    result = FSharpOption<LibraryRoot>.Some(new LibraryRoot(Path.GetFullPath(lr.id), lr.recursive, lr.exclude, lr.scan, lr.hint, lr.categories, lr.subtypes, lr.group_id, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status));
                }
                catch (Exception)
                {
                    result = null;
                }
                return result;
            }), roots);
            // The override rows come first, and DistinctBy keeps the first row for each
            // lower-cased id. So when the override is C:\Music and library.json also lists
            // c:\music, only the override row and its settings survive.
            return new LibraryConfig(L.DistinctBy(Fn<LibraryRoot, string>(x4 => x4.id.ToLowerInvariant()), L.Append(rest, roots3)));
        }
        /// <summary>
        /// Read the persisted configured roots straight from `library.json`, without the
        ///    FENSATOR_LIBRARY_ROOT override root that `load` adds.
        /// </summary>
        internal static FSharpList<LibraryRoot> readPersistedRoots()
        {
            var legacyFull = Path.Combine(appDataDir(), ConfigFileName);
            if (File.Exists(legacyFull))
            {
                var text = File.ReadAllText(legacyFull);
                FSharpList<LibraryRoot> parsed;
                try
                {
                    var cfg = JsonSerializer.Deserialize<LibraryConfig>(text, jsonOptions);
                    if (ReferenceEquals(cfg.roots, null))
                    {
                        parsed = FSharpList<LibraryRoot>.Empty;
                    }
                    else
                    {
                        parsed = L.Map(Fn<LibraryRoot, LibraryRoot>(normalizeRoot), L.Filter(Fn<LibraryRoot, bool>(lr => !string.IsNullOrEmpty(lr.id)), cfg.roots));
                    }
                }
                catch (Exception)
                {
                    parsed = FSharpList<LibraryRoot>.Empty;
                }
                // Uses the same legacy fallback as load, so the mutators and load agree on which
                // rows the file holds.
                if (parsed.IsEmpty)
                {
                    return parseLegacyRoots(text);
                }
                return parsed;
            }
            else
            {
                // Unlike load, a missing file is not created here; the result is simply empty.
                return FSharpList<LibraryRoot>.Empty;
            }
        }
        /// <summary>
        /// Returns the canonical path both for a new root and for one already registered. None
        /// means GetFullPath, reading or writing failed.
        /// </summary>
        public static FSharpOption<string> addRoot(string root, bool recursive)
        {
            FSharpOption<string> result;
            try
            {
                var full = Path.GetFullPath(root);
                var roots = readPersistedRoots();
                // The check compares the canonical path with the stored ids, ignoring case. From
                // C:\work, adding "..\Music" resolves to C:\Music and matches a stored c:\music.
                if (L.Exists(Fn<LibraryRoot, bool>(lr => string.Equals(lr.id, full, StringComparison.OrdinalIgnoreCase)), roots))
                {
                    result = FSharpOption<string>.Some(full);
                }
                else
                {
                    // The new row goes to the end of the list, so it sorts last until reorderRoots
                    // is called. DistinctBy repeats load's case-insensitive de-duplication before
                    // writing.
                    writeRoots(L.DistinctBy(Fn<LibraryRoot, string>(lr2 => lr2.id.ToLowerInvariant()), L.Append(roots, FSharpList<LibraryRoot>.Cons(localRoot(full, recursive), FSharpList<LibraryRoot>.Empty))));
                    result = FSharpOption<string>.Some(full);
                }
            }
            catch (Exception ex)
            {
                var _ = ex;
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Register a cloud source: store the credentials under the root's id first,
        ///    then persist the root row into `library.json`, and return the id.
        ///    Validation stays with the caller.
        /// </summary>
        public static FSharpOption<string> addCloudSource(LibraryRoot root, SourceSecret secret)
        {
            FSharpOption<string> result;
            try
            {
                var roots = readPersistedRoots();
                // An id that is already registered returns early, so the credentials stored for it
                // are left untouched.
                if (L.Exists(Fn<LibraryRoot, bool>(lr => string.Equals(lr.id, root.id, StringComparison.OrdinalIgnoreCase)), roots))
                {
                    result = FSharpOption<string>.Some(root.id);
                }
                else
                {
                    // The secret is stored before the row is written. If writeRoots then throws,
                    // the secret remains stored and the result is None.
                    StorageSource.SecretStore.set(root.id, secret);
                    writeRoots(L.DistinctBy(Fn<LibraryRoot, string>(lr2 => lr2.id.ToLowerInvariant()), L.Append(roots, FSharpList<LibraryRoot>.Cons(normalizeRoot(root), FSharpList<LibraryRoot>.Empty))));
                    result = FSharpOption<string>.Some(root.id);
                }
            }
            catch (Exception ex)
            {
                var _ = ex;
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Every row that rootKeyMatches selects has SecretStore.remove called for its id, whether
        /// the row is local or cloud, before the row is filtered out. A key that matches nothing
        /// still rewrites the unchanged list, and any failure is swallowed.
        /// </summary>
        public static void removeRoot(string root)
        {
            try
            {
                FSharpList<LibraryRoot> roots;
                roots = readPersistedRoots();
                var matched = L.Filter(Fn<LibraryRoot, bool>(lr => rootKeyMatches(root, lr)), roots);
                foreach (var x in matched)
                {
                    StorageSource.SecretStore.@remove(x.id);
                }
                writeRoots(L.Filter(Fn<LibraryRoot, bool>(lr2 => !rootKeyMatches(root, lr2)), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }
        /// <summary>
        /// Update a root's scan behavior: persist `recursive` + the cleaned `exclude`
        ///    patterns for the matching key.
        /// </summary>
        public static void updateRoot(string root, bool recursive, FSharpList<string> excludePatterns)
        {
            try
            {
                var excludePatterns2 = excludePatterns;
                var recursive2 = recursive;
                var root2 = root;
                // Mutators read through readPersistedRoots, not load. This keeps the
                // FENSATOR_LIBRARY_ROOT override root from ever being written into library.json.
                var roots = readPersistedRoots();
                // Every matching row is updated, and all others pass through as they are.
                writeRoots(L.Map(Fn<LibraryRoot, LibraryRoot>(lr =>
                {
                    if (rootKeyMatches(root2, lr))
                    {
                        // The new scan list comes from the row's current scan rules plus the given
                        // patterns. exclude is then derived from that list, so exclude and scan
                        // stay consistent with each other.
                        var canonical = IntakeRules.replaceExcludes(lr.scan, excludePatterns2);
                        return new LibraryRoot(lr.id, recursive2, IntakeRules.excludePatterns(canonical), canonical, lr.hint, lr.categories, lr.subtypes, lr.group_id, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status);
                    }
                    else
                    {
                        return lr;
                    }
                }), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }
        /// <summary>
        /// Replace a root's `scan` intake list: the normalized rules list becomes
        ///    the canonical model, and the `exclude` glob form is rewritten as its
        ///    derived projection ([IntakeRules.excludePatterns]) in the same record.
        /// </summary>
        public static void setRules(string root, FSharpList<IntakeRule> rules)
        {
            try
            {
                // The rules are normalized once, outside the per-row map, and shared by every
                // matching row.
                var clean = IntakeRules.normalize(rules);
                var roots = readPersistedRoots();
                writeRoots(L.Map(Fn<LibraryRoot, LibraryRoot>(lr =>
                {
                    if (rootKeyMatches(root, lr))
                    {
                        // scan stores the normalized rules, and exclude is recomputed from them in
                        // the same new record.
                        return new LibraryRoot(lr.id, lr.recursive, IntakeRules.excludePatterns(clean), clean, lr.hint, lr.categories, lr.subtypes, lr.group_id, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status);
                    }
                    else
                    {
                        return lr;
                    }
                }), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }
        /// <summary>
        /// Set or clear the per-root subtype hint: `None` clears. Normalized via
        ///    [IntakeRules.normalizeSubtype].
        /// </summary>
        public static void setHint(string root, FSharpOption<string> hint)
        {
            try
            {
                // Normalization runs before the file is read, so a failure here leaves
                // library.json untouched.
                var canonical = IntakeRules.normalizeSubtype(hint);
                var roots = readPersistedRoots();
                writeRoots(L.Map(Fn<LibraryRoot, LibraryRoot>(lr =>
                {
                    if (rootKeyMatches(root, lr))
                    {
                        return new LibraryRoot(lr.id, lr.recursive, lr.exclude, lr.scan, canonical, lr.categories, lr.subtypes, lr.group_id, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status);
                    }
                    else
                    {
                        return lr;
                    }
                }), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }
        /// <summary>
        /// Set or clear the per-root group. `None` clears. Normalized via [normalizeGroupHint].
        /// </summary>
        public static void setGroupHint(string root, FSharpOption<string> groupId)
        {
            try
            {
                // Blank or whitespace-only ids clear the group. Example: Some(" ") writes None,
                // while Some(" Films ") writes Some("Films").
                var canonical = normalizeGroupHint(groupId);
                var roots = readPersistedRoots();
                writeRoots(L.Map(Fn<LibraryRoot, LibraryRoot>(lr =>
                {
                    if (rootKeyMatches(root, lr))
                    {
                        return new LibraryRoot(lr.id, lr.recursive, lr.exclude, lr.scan, lr.hint, lr.categories, lr.subtypes, canonical, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status);
                    }
                    else
                    {
                        return lr;
                    }
                }), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }
        /// <summary>
        /// Replace a root's catalog scope — categories/subtypes become canonical
        ///    after [IntakeScope] normalization.
        /// </summary>
        public static void setScope(string root, FSharpList<string> categories, FSharpList<string> subtypes)
        {
            try
            {
                // normalizeCategories and normalizeSubtypes are F# function values, so they are
                // applied with Invoke instead of being called directly.
                var cats = IntakeScope.normalizeCategories.Invoke(categories);
                var subs = IntakeScope.normalizeSubtypes.Invoke(subtypes);
                var roots = readPersistedRoots();
                writeRoots(L.Map(Fn<LibraryRoot, LibraryRoot>(lr =>
                {
                    if (rootKeyMatches(root, lr))
                    {
                        return new LibraryRoot(lr.id, lr.recursive, lr.exclude, lr.scan, lr.hint, cats, subs, lr.group_id, lr.location, lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status);
                    }
                    else
                    {
                        return lr;
                    }
                }), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }
        /// <summary>
        /// Reorder configured roots: persist the list in `orderedPaths` sequence (paths
        ///    matched with [rootKeyMatches]). Roots absent from the list sort after via a
        ///    stable tie (kept in their relative order).
        /// </summary>
        public static void reorderRoots(FSharpList<string> orderedPaths)
        {
            try
            {
                var orderedPaths2 = orderedPaths;
                var roots = readPersistedRoots();
                // The sort key is the index of the first path in orderedPaths that matches the
                // row. SortBy is stable, so rows without a match, which get int.MaxValue, keep
                // their relative order at the end. Example: roots [A, B, C] with orderedPaths [C,
                // A] give keys A=1, B=MaxValue, C=0, and the result is [C, A, B].
                writeRoots(L.SortBy(Fn<LibraryRoot, int>(lr =>
                {
                    var _arg1 = L.TryFindIndex(Fn<string, bool>(p => rootKeyMatches(p, lr)), orderedPaths2);
                    if (_arg1 == null)
                    {
                        return int.MaxValue;
                    }
                    else
                    {
                        return _arg1.Value;
                    }
                }), roots));
            }
            catch (Exception ex)
            {
                var _ = ex;
            }
        }

        internal const string AppFolder = "FensaTor";
        internal const string ConfigFileName = "library.json";
        internal const string CacheFileName = "catalog.litedb";
        /// <summary>
        /// When set and non-empty, load adds a recursive root for this directory ahead of the
        /// persisted ones.
        /// </summary>
        public const string EnvOverride = "FENSATOR_LIBRARY_ROOT";
        /// <summary>
        /// When set and non-empty, appDataDir uses it in place of the roaming ApplicationData
        /// folder.
        /// </summary>
        public const string AppDataOverride = "FENSATOR_APPDATA";
    }
}
