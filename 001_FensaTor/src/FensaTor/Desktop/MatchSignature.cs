/*
 * Validates and canonicalises comma-separated match-field token lists for the bias and dark
 * calibration subtypes, reads a group's per-subtype override, and returns a rebuilt
 * StoredEquipmentGroup with one override replaced. Every subtype check first trims and lowercases
 * its input, and only "bias" and "dark" are recognised. Several small modules expose default
 * settings values taken from ArtifactComparers, along with one preset star-settings value.
 * CatalogStore holds collection-name constants, the DuplicateAlias record with field-by-field
 * equality, ordering and hashing, and a helper that turns a string list into a BSON array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alignment.Helpers;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class MatchSignature
    {
        /// <summary>
        /// Returned by defaultFor for "bias"; the dark default is the same list plus exposure and
        /// settemp.
        /// </summary>
        public const string BiasDefault = "instrument,gain,offset,readout,xbin,ybin";
        public const string DarkDefault = "instrument,gain,offset,readout,xbin,ybin,exposure,settemp";

        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpSet<string> vocabulary => ArtifactComparers.SignatureVocabulary;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static FSharpList<string> VocabularyList => ArtifactComparers.CameraMetadataKeys;

        /// <summary>
        /// Input is trimmed and lowercased, so " Dark " and "DARK" both give DarkDefault; any other
        /// subtype returns null, which is None for an F# option, and a null subtype throws on Trim.
        /// </summary>
        public static FSharpOption<string> defaultFor(string subtype)
        {
            var s = subtype.Trim().ToLowerInvariant();
            if (s == "bias") return FSharpOption<string>.Some(BiasDefault);
            if (s == "dark") return FSharpOption<string>.Some(DarkDefault);
            return null;
        }

        /// <summary>
        /// Uses the same trim-and-lowercase test as defaultFor, overrideOf and apply, so all four
        /// accept the same subtypes.
        /// </summary>
        public static bool isAllowedSubtype(string subtype)
        {
            var s = subtype.Trim().ToLowerInvariant();
            return s == "bias" || s == "dark";
        }

        // Validation + canonicalisation: trim, lowercase, each token in the
        // vocabulary, normalized joined CSV.
        public static FSharpResult<string, string> normalize(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return FSharpResult<string, string>.NewError("requiredFields must be a non-empty token list.");
            // Empty tokens are dropped while order and duplicates are kept, so " Gain,
            // ,OFFSET,gain " becomes "gain,offset,gain".
            var parts = raw.Split(',').Select(t => t.Trim().ToLowerInvariant()).Where(t => t != "").ToArray();
            // Reached when raw holds only commas and whitespace, such as ", ,".
            if (parts.Length == 0)
                return FSharpResult<string, string>.NewError("requiredFields must contain at least one field token.");
            // One unknown token rejects the whole list, and only the first unknown token is named
            // in the error.
            var unknown = parts.FirstOrDefault(t => !vocabulary.Contains(t));
            if (unknown != null)
                return FSharpResult<string, string>.NewError($"Unknown match-field token '{unknown}'.");
            return FSharpResult<string, string>.NewOk(string.Join(",", parts));
        }

        // Effective per-subtype override: Some = override, None = inherit group signature.
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpOption<string> overrideOf(StoredEquipmentGroup g, string subtype)
        {
            // Returns the stored option as is: None means the group signature is inherited, and an
            // unrecognised subtype also yields None.
            var s = subtype.Trim().ToLowerInvariant();
            if (s == "bias") return g.kBias;
            if (s == "dark") return g.kDark;
            return null;
        }

        /// <summary>
        /// Builds a new group from g's values with only the chosen override slot replaced and the
        /// final constructor argument set to DateTime.UtcNow, and leaves g unmodified. Passing None
        /// clears the override. For an unrecognised subtype, g itself is returned and no timestamp
        /// changes.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static StoredEquipmentGroup apply(StoredEquipmentGroup g, string subtype, FSharpOption<string> value)
        {
            var s = subtype.Trim().ToLowerInvariant();
            // The argument right after StretchDefaults receives value, and the one after it keeps
            // kDark, so the argument order must follow the constructor exactly.
            if (s == "bias") return new StoredEquipmentGroup(g.Id, g.Name, g.Description, g.cgv, g.RuleOverrides, g.NativeRotationSource, g.NativeRotationNoApplyProcessingIds, g.NativeRotationOptInProcessingIds, g.Notes, g.Defaults, g.AlignmentSettings, g.AstrometryImageScaleOverride, g.IntegrationQualitySettings, g.StretchDefaults, value, g.kDark, g.plate_scale, g.WarnOnMissingDark, g.WarnOnMissingFlat, g.createdAt, DateTime.UtcNow);
            if (s == "dark") return new StoredEquipmentGroup(g.Id, g.Name, g.Description, g.cgv, g.RuleOverrides, g.NativeRotationSource, g.NativeRotationNoApplyProcessingIds, g.NativeRotationOptInProcessingIds, g.Notes, g.Defaults, g.AlignmentSettings, g.AstrometryImageScaleOverride, g.IntegrationQualitySettings, g.StretchDefaults, g.kBias, value, g.plate_scale, g.WarnOnMissingDark, g.WarnOnMissingFlat, g.createdAt, DateTime.UtcNow);
            return g;
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StoredStretchSettingsModule
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static StoredStretchSettings empty => ArtifactComparers.DefaultStretchSettings;
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StoredIntegrationQualitySettingsModule
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static StoredIntegrationQualitySettings empty => ArtifactComparers.DefaultIntegrationSettings;
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StoredAlignmentSettingsModule
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static StoredAlignmentSettings empty => ArtifactComparers.DefaultAlignmentSettings;
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class StoredStarSettingsModule
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static StoredStarSettings empty => ArtifactComparers.DefaultStarSettings;

        /// <summary>
        /// The pixel-scale limits StarQualityDefaults.seed fills into groups that lack them: a star
        /// field sampled between 0.1 and 10 pixels per arcsecond.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static StoredStarSettings shipped { get; } = new StoredStarSettings(null, null, null, null, null, null, null, null, null, null, null, FSharpOption<double>.Some(0.1), FSharpOption<double>.Some(10.0));
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class CatalogStore
    {
        /// <summary>
        /// Names of the stores for artifact records and duplicate-path aliases.
        /// </summary>
        public const string CollectionName = "artifacts";
        internal const string AliasCollectionName = "duplicate_aliases";

        // Duplicate-path alias: records that a catalog file is a duplicate of an
        // already-cataloged artifact; size and write time allow a staleness check.
        [System.Serializable]
        [CLIMutable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class DuplicateAlias : IEquatable<DuplicateAlias>, IStructuralEquatable, IComparable<DuplicateAlias>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are read directly by comparison, hashing and equality.
            /// </summary>
            internal string pathValue;
            internal string artifactIdValue;
            internal long fileSizeValue;
            internal DateTime lastWriteTimeUtcValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Path { get => pathValue; set => pathValue = value; }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string ArtifactId { get => artifactIdValue; set => artifactIdValue = value; }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public long FileSize { get => fileSizeValue; set => fileSizeValue = value; }
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public DateTime LastWriteTimeUtc { get => lastWriteTimeUtcValue; set => lastWriteTimeUtcValue = value; }

            /// <summary>
            /// DynamicDependency keeps the public and non-public fields and properties from being
            /// trimmed away, so code that reflects over the record still finds them.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.DynamicDependency(
                System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(DuplicateAlias))]
            public DuplicateAlias(string path, string artifactId, long fileSize, DateTime lastWriteTimeUtc)
            {
                this.pathValue = path; this.artifactIdValue = artifactId; this.fileSizeValue = fileSize; this.lastWriteTimeUtcValue = lastWriteTimeUtc;
            }

            /// <summary>
            /// Used together with CLIMutable to fill the record through its setters. Until they
            /// run, Path and ArtifactId are null, FileSize is 0 and LastWriteTimeUtc is
            /// DateTime.MinValue.
            /// </summary>
            public DuplicateAlias() { }

            /// <summary>
            /// The "%+A" format prints the record with its field names.
            /// </summary>
            public override string ToString() =>
                ExtraTopLevelOperators.PrintFormatToString(
                    new PrintfFormat<FSharpFunc<DuplicateAlias, string>, Unit, string, string, DuplicateAlias>("%+A")).Invoke(this);

            /// <summary>
            /// Compares Path, then ArtifactId (both ordinal), then FileSize, then LastWriteTimeUtc,
            /// and stops at the first difference; a null argument sorts before this instance.
            /// </summary>
            public int CompareTo(DuplicateAlias obj)
            {
                if (obj == null) return 1;
                int c = string.CompareOrdinal(pathValue, obj.pathValue);
                if (c != 0) return c;
                c = string.CompareOrdinal(artifactIdValue, obj.artifactIdValue);
                if (c != 0) return c;
                c = fileSizeValue.CompareTo(obj.fileSizeValue);
                if (c != 0) return c;
                return DateTime.Compare(lastWriteTimeUtcValue, obj.lastWriteTimeUtcValue);
            }

            /// <summary>
            /// A non-DuplicateAlias argument throws InvalidCastException, while a null one casts
            /// and returns 1.
            /// </summary>
            public int CompareTo(object obj) => CompareTo((DuplicateAlias)obj);

            /// <summary>
            /// The comparer is ignored, so the result matches the typed CompareTo.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) => CompareTo((DuplicateAlias)obj);

            /// <summary>
            /// Combines the fields in reverse order: the write time is hashed through comp, the
            /// 64-bit size is folded by XOR of its halves, and the two strings use their own hash,
            /// with null counting as 0. Each step adds -1640531527 and a shift mix of the running
            /// value, and unchecked lets overflow wrap.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                unchecked
                {
                    int h = 0;
                    h = -1640531527 + (comp.GetHashCode(lastWriteTimeUtcValue) + ((h << 6) + (h >> 2)));
                    h = -1640531527 + (((int)fileSizeValue ^ (int)(fileSizeValue >> 32)) + ((h << 6) + (h >> 2)));
                    h = -1640531527 + ((artifactIdValue == null ? 0 : artifactIdValue.GetHashCode()) + ((h << 6) + (h >> 2)));
                    h = -1640531527 + ((pathValue == null ? 0 : pathValue.GetHashCode()) + ((h << 6) + (h >> 2)));
                    return h;
                }
            }

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// The comparer is ignored, so this behaves exactly like Equals(DuplicateAlias).
            /// </summary>
            public bool Equals(DuplicateAlias obj, IEqualityComparer comp) => Equals(obj);

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is DuplicateAlias other && Equals(other, comp);

            /// <summary>
            /// All four fields must match. string.Equals is ordinal and case-sensitive, so paths
            /// that differ only in case count as different aliases, and DateTime.Equals compares
            /// ticks without regard to Kind.
            /// </summary>
            public bool Equals(DuplicateAlias obj)
            {
                if (obj == null) return false;
                return string.Equals(pathValue, obj.pathValue)
                    && string.Equals(artifactIdValue, obj.artifactIdValue)
                    && fileSizeValue == obj.fileSizeValue
                    && DateTime.Equals(lastWriteTimeUtcValue, obj.lastWriteTimeUtcValue);
            }

            public override bool Equals(object obj) => obj is DuplicateAlias other && Equals(other);
        }

        /// <summary>
        /// Wraps each string as a BsonValue, keeping list order; an empty list gives an empty
        /// BsonArray.
        /// </summary>
        private static LiteDB.BsonValue bsonList(FSharpList<string> xs) =>
            new LiteDB.BsonArray(xs.Select(x => new LiteDB.BsonValue(x)));
    }
}
