using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>One object a storage source lists: a frame file's path, size and write time.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class StorageObject
    {
        public StorageObject(string path, long sizeBytes, DateTime modifiedUtc, FSharpOption<string> tier)
        {
            Path = path;
            SizeBytes = sizeBytes;
            ModifiedUtc = modifiedUtc;
            Tier = tier;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Path { get; }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public long SizeBytes { get; }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public DateTime ModifiedUtc { get; }
        /// <summary>Storage tier of a cloud object (None for local files).</summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<string> Tier { get; }
    }

    /// <summary>What StorageSource needs to know of one library root.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SourceConfig
    {
        public SourceConfig(string id, string kind, bool recursive, FSharpOption<FSharpMap<string, string>> options)
        {
            Id = id;
            Kind = kind;
            Recursive = recursive;
            Options = options;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id { get; }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Kind { get; }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool Recursive { get; }
        /// <summary>A cloud root's settings from library.json (account URL, container, bucket, prefix...).</summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<FSharpMap<string, string>> Options { get; }
    }

    /// <summary>The credential of a cloud root, kept apart from library.json.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SourceSecret
    {
        public SourceSecret(string secret) { Secret = secret; }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Secret { get; }
    }

    /// <summary>
    /// Where the catalogue's frames live. A root whose kind is empty or "local" is a folder on this
    /// machine; any other kind names a cloud source (azure-blob or s3).
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class StorageSource
    {
        internal const string LocalKind = "local";

        static FSharpList<SourceConfig> sources = FSharpList<SourceConfig>.Empty;

        public static bool isCloudKind(string kind) =>
            !string.IsNullOrWhiteSpace(kind) && !string.Equals(kind.Trim(), LocalKind, StringComparison.OrdinalIgnoreCase);

        /// <summary>Replaces the configured sources with the roots now in library.json.</summary>
        public static void configure(FSharpList<SourceConfig> configs)
        {
            sources = configs;
        }

        /// <summary>
        /// Lists the frame files under a root, calling onArchivedSkipped for each object left out
        /// because it sits in an archive tier. A root with no cloud source behind it is listed from
        /// the file system.
        /// </summary>
        public static IEnumerable<StorageObject> enumerateCounting(string root, bool recursive, FSharpFunc<Unit, Unit> onArchivedSkipped) =>
            cloudSourceOf(root) is SourceConfig cloud ? enumerateCloud(cloud, recursive, onArchivedSkipped) :
            CatalogIndex.enumerateFrames(root, recursive, FSharpList<IntakeRule>.Empty)
                .Select(fi => new StorageObject(fi.FullName, fi.Length, fi.LastWriteTimeUtc, null));

        /// <summary>Secrets of cloud roots, one file per root id under the app-data folder.</summary>
        [CompilationMapping(SourceConstructFlags.Module)]
        public static partial class SecretStore
        {
            static string fileFor(string id) =>
                Path.Combine(CatalogConfig.appDataDir(), "secrets",
                    Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(id.ToLowerInvariant()))) + ".secret");

            [CompilationArgumentCounts(new[] { 1, 1 })]
            public static void set(string id, SourceSecret secret)
            {
                string path = fileFor(id);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, secret.Secret ?? "");
            }

            public static void @remove(string id)
            {
                string path = fileFor(id);
                if (File.Exists(path))
                    File.Delete(path);
            }
        }
    }

    /// <summary>
    /// A root's intake scope: which categories (Frame, Master) and subtypes (Bias, Dark, Flat,
    /// Light) it takes in. An empty list takes in everything.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class IntakeScope
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpFunc<FSharpList<string>, FSharpList<string>> normalizeCategories => global::Alignment.Helpers.ArtifactComparers.IntakeNormalizer;

        [CompilationMapping(SourceConstructFlags.Value)]
        public static FSharpFunc<FSharpList<string>, FSharpList<string>> normalizeSubtypes => global::Alignment.Helpers.ArtifactComparers.IntakeFilter;

        static FSharpList<string> canonical(FSharpList<string> known, FSharpList<string> xs) =>
            ListModule.OfSeq((xs ?? FSharpList<string>.Empty)
                .Where(x => x != null)
                .Select(x => known.FirstOrDefault(k => string.Equals(k, x.Trim(), StringComparison.OrdinalIgnoreCase)))
                .Where(x => x != null)
                .Distinct());

        public static bool includes(FSharpList<string> categories, FSharpList<string> subtypes, string category, string subtype) =>
            (categories.IsEmpty || categories.Contains(category)) && (subtypes.IsEmpty || subtypes.Contains(subtype));

        [Serializable]
        internal sealed class NormalizeIntakeFunc : FSharpFunc<FSharpList<string>, FSharpList<string>>
        {
            internal static readonly NormalizeIntakeFunc Instance = new NormalizeIntakeFunc();

            public override FSharpList<string> Invoke(FSharpList<string> categories) =>
                canonical(global::Alignment.Helpers.ArtifactComparers.MasterFrameKinds, categories);
        }

        [Serializable]
        internal sealed class FilterIntakeFunc : FSharpFunc<FSharpList<string>, FSharpList<string>>
        {
            internal static readonly FilterIntakeFunc Instance = new FilterIntakeFunc();

            public override FSharpList<string> Invoke(FSharpList<string> subtypes) =>
                canonical(global::Alignment.Helpers.ArtifactComparers.FrameTypeNames, subtypes);
        }
    }
}
