/*
 * Creates, repairs and stores library root records. localRoot builds a root with defaults from a
 * bare path. normalizeRoot fills gaps in a root loaded from library.json and rebuilds its derived
 * fields. parseLegacyRoots turns text in the first file format into local recursive roots.
 * writeRoots serializes a root list into the config file under the app data folder. toSourceConfig
 * projects a root onto the four fields a storage source needs.
 */
namespace FensaTor.Desktop
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.Json;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public static partial class CatalogConfig
    {
        /// <summary>A folder root with default settings: no rules, no hints, every category and subtype.</summary>
        public static LibraryRoot localRoot(string path, bool recursive) =>
            new LibraryRoot(path, recursive, FSharpList<string>.Empty, FSharpList<IntakeRule>.Empty, null, FSharpList<string>.Empty, FSharpList<string>.Empty,
                null, StorageSource.LocalKind, null, null, null, null, null, null, null);

        /// <summary>
        /// Fills what an older or hand-written library.json leaves out (null lists, no location),
        /// migrates the flat exclude list into rules, and normalizes hints and scope.
        /// </summary>
        public static LibraryRoot normalizeRoot(LibraryRoot lr)
        {
            // A null exclude list counts as empty, so migrate always receives a list.
            FSharpList<string> exclude = lr.exclude ?? FSharpList<string>.Empty;
            // Rules are normalized first, then the flat exclude list is merged in. The exclude
            // field is then rebuilt from the merged rules by excludePatterns, so the two fields
            // cannot disagree.
            FSharpList<IntakeRule> rules = IntakeRules.migrate(IntakeRules.normalize(lr.scan ?? FSharpList<IntakeRule>.Empty), exclude);
            // A null, empty or whitespace location becomes LocalKind. Every other field from
            // confidence onward is copied as is.
            return new LibraryRoot(lr.id, lr.recursive, IntakeRules.excludePatterns(rules), rules, IntakeRules.normalizeSubtype(lr.hint),
                IntakeScope.normalizeCategories.Invoke(lr.categories ?? FSharpList<string>.Empty), IntakeScope.normalizeSubtypes.Invoke(lr.subtypes ?? FSharpList<string>.Empty),
                normalizeGroupHint(lr.group_id), string.IsNullOrWhiteSpace(lr.location) ? StorageSource.LocalKind : lr.location,
                lr.confidence, lr.confidence_computed_at, lr.pattern_observed_at, lr.pattern_match_count, lr.excluded, lr.options, lr.status);
        }

        /// <summary>The first file format: a JSON array of folder paths, or { "roots": [paths] }.</summary>
        internal static FSharpList<LibraryRoot> parseLegacyRoots(string text)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(text);
                JsonElement arr = doc.RootElement;
                // An object without "roots" yields an empty list. With it, arr is replaced by that
                // property's value.
                if (arr.ValueKind == JsonValueKind.Object && !arr.TryGetProperty("roots", out arr))
                    return FSharpList<LibraryRoot>.Empty;
                if (arr.ValueKind != JsonValueKind.Array)
                    return FSharpList<LibraryRoot>.Empty;
                // Only non-blank strings become roots. For example, ["C:/a", " ", 3] yields a
                // single recursive local root for C:/a.
                return ListModule.OfSeq(arr.EnumerateArray()
                    .Where(e => e.ValueKind == JsonValueKind.String && !string.IsNullOrWhiteSpace(e.GetString()))
                    .Select(e => localRoot(e.GetString(), true)));
            }
            catch (Exception)
            {
                // Malformed JSON, or any other exception, gives an empty list instead of a throw.
                return FSharpList<LibraryRoot>.Empty;
            }
        }

        /// <summary>
        /// Replaces the whole config file with the serialized list.
        /// </summary>
        internal static void writeRoots(FSharpList<LibraryRoot> roots) =>
            File.WriteAllText(Path.Combine(appDataDir(), ConfigFileName), JsonSerializer.Serialize(new LibraryConfig(roots), jsonOptions));

        public static SourceConfig toSourceConfig(LibraryRoot lr) => new SourceConfig(lr.id, lr.location, lr.recursive, lr.options);
    }
}
