/*
 * Holds the result record of one integrated tile, plus a set of small F# function objects used
 * when loading tiles and comparing source metadata. SingleTileResult stores the pixels, coverage,
 * timing, repair, rejection and cache statistics of a tile, and provides structural equality,
 * hashing and ordering. TileFileLoader and LazyTileLoader read a level-4 tile file from the cache
 * directory and decompress it. CachedTileGetter shares decoded tiles between callers through a
 * DecodedTileCache and updates its counters. The remaining classes forward curried string
 * callbacks, select single optional fields of SourceMetaLike (turning int fields into doubles), or
 * test doubles against the first value of an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;
using FensaTor.PreProcessing;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        public sealed partial class SingleTileResult : IEquatable<SingleTileResult>, IStructuralEquatable, IComparable<SingleTileResult>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Tells the trimmer to keep all public and non-public fields and properties of
            /// SingleTileResult, so reflection-based uses such as the %+A formatting in ToString
            /// still find every member after trimming.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SingleTileResult))]
            public SingleTileResult(int width, int height, int numSources, double[] pixels, int[] coverage, int[] survived, string cohortFingerprint, FSharpOption<DenoiseTriple<double, double, double>> denoiseResolved, long gatherMs, long combineMs, long rejectMs, long readLightMs, long readMasterMs, long calibrateMs, long normalizeMs, long warpMs, int[] repairMapHot, int[] repairMapCold, int repairedHot, int repairedCold, double repairMs, int repairGuidedHot, int repairGuidedCold, int repairStatOnlyHot, int repairStatOnlyCold, long[] rejectIterBins, long rejectCapHits, int tilesTotal, long perTileEstimateBytes, bool localizedNormalization, bool localizedWeighting, long masterCacheHits, long masterCacheMisses, long masterCacheEvictions, long masterCacheBytes, ArtifactSummary<string, string, double, double>[] normRefMembers, double refMedian, double refMad, FSharpOption<NormFieldSpec<float[], int, float[]>> normField)
            {
                // Each argument is stored as given; the arrays are kept by reference, so later
                // writes to the caller's arrays show through this record.
                Width = width;
                Height = height;
                NumSources = numSources;
                Pixels = pixels;
                Coverage = coverage;
                Survived = survived;
                CohortFingerprint = cohortFingerprint;
                DenoiseResolved = denoiseResolved;
                GatherMs = gatherMs;
                CombineMs = combineMs;
                RejectMs = rejectMs;
                ReadLightMs = readLightMs;
                ReadMasterMs = readMasterMs;
                CalibrateMs = calibrateMs;
                NormalizeMs = normalizeMs;
                WarpMs = warpMs;
                RepairMapHot = repairMapHot;
                RepairMapCold = repairMapCold;
                RepairedHot = repairedHot;
                RepairedCold = repairedCold;
                RepairMs = repairMs;
                RepairGuidedHot = repairGuidedHot;
                RepairGuidedCold = repairGuidedCold;
                RepairStatOnlyHot = repairStatOnlyHot;
                RepairStatOnlyCold = repairStatOnlyCold;
                RejectIterBins = rejectIterBins;
                RejectCapHits = rejectCapHits;
                TilesTotal = tilesTotal;
                PerTileEstimateBytes = perTileEstimateBytes;
                LocalizedNormalization = localizedNormalization;
                LocalizedWeighting = localizedWeighting;
                MasterCacheHits = masterCacheHits;
                MasterCacheMisses = masterCacheMisses;
                MasterCacheEvictions = masterCacheEvictions;
                MasterCacheBytes = masterCacheBytes;
                NormRefMembers = normRefMembers;
                RefMedian = refMedian;
                RefMad = refMad;
                NormField = normField;
            }

            /// <summary>
            /// Formats with the F# printf pattern "%+A", which prints the record structurally,
            /// naming its fields and their values.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SingleTileResult, string>>(new PrintfFormat<FSharpFunc<SingleTileResult, string>, Unit, string, string, SingleTileResult>("%+A")).Invoke(this);

            /// <summary>
            /// Orders null before any instance and treats two nulls as equal; two instances are
            /// compared field by field in CompareSingleTileResults, which gets no custom comparer.
            /// </summary>
            public int CompareTo(SingleTileResult obj)
            {
                if (this == null)
                {
                    return obj != null ? -1 : 0;
                }
                else if (obj == null)
                {
                    return 1;
                }
                else
                    return CompareSingleTileResults(this, obj, null);
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object of another type; a null argument
            /// becomes a null SingleTileResult and compares as 1 (this is greater).
            /// </summary>
            public int CompareTo(object obj) => CompareTo((SingleTileResult)obj);

            /// <summary>
            /// The comp argument is not passed on, so this overload gives the same order as
            /// CompareTo(SingleTileResult): null first, then CompareSingleTileResults with a null
            /// comparer.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var objTyped = (SingleTileResult)obj;
                if (this == null)
                {
                    return objTyped != null ? -1 : 0;
                }
                else if (objTyped == null)
                {
                    return 1;
                }
                else
                    return CompareSingleTileResults(this, objTyped, null);
            }

            /// <summary>
            /// Null hashes to 0; otherwise the hash of the fields is built in ComputeHashCode with
            /// the comparer supplied by the caller.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return this == null ? 0 : ComputeHashCode(comp, this, null);
            }

            /// <summary>
            /// Uses the F# generic equality comparer, so the plain hash and the comparer-based hash
            /// agree when no custom comparer is involved.
            /// </summary>
            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Checks the cheap scalar fields first and returns at the first difference, so the
            /// pixel arrays are only compared when sizes and source counts match. For example, a
            /// 256x256 tile and a 256x128 tile differ at Height, and Pixels is never read. After
            /// Pixels, which is compared element by element with comp, the other fields are checked
            /// in EqualsPathGroup.
            /// </summary>
            public bool Equals(SingleTileResult obj, IEqualityComparer comp)
            {
                if (this == null)
                {
                    return obj == null;
                }
                else if (obj == null)
                {
                    return false;
                }
                else if (!(this.Width == obj.Width))
                {
                    return false;
                }
                else if (!(this.Height == obj.Height))
                {
                    return false;
                }
                else if (!(this.NumSources == obj.NumSources))
                {
                    return false;
                }
                else if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<double[]>(comp, this.Pixels, obj.Pixels))
                {
                    return false;
                }
                else
                    return EqualsPathGroup(this, obj, comp, null);
            }

            /// <summary>
            /// Returns false for null and for an object of another type, and only then runs the
            /// typed comparison.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                var that = obj as SingleTileResult;
                return that != null && Equals(that, comp);
            }

            /// <summary>
            /// Compares with F# equivalence-relation semantics, under which NaN equals NaN in the
            /// double arrays, so a record holding NaN pixels still equals itself. The arrays are
            /// compared element by element after the scalar checks, and the remaining fields are
            /// checked in EqualsHeaderGroup.
            /// </summary>
            public bool Equals(SingleTileResult obj)
            {
                if (this == null)
                {
                    return obj == null;
                }
                else if (obj == null)
                {
                    return false;
                }
                else if (!(this.Width == obj.Width))
                {
                    return false;
                }
                else if (!(this.Height == obj.Height))
                {
                    return false;
                }
                else if (!(this.NumSources == obj.NumSources))
                {
                    return false;
                }
                else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double[]>(this.Pixels, obj.Pixels))
                {
                    return false;
                }
                else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int[]>(this.Coverage, obj.Coverage))
                {
                    return false;
                }
                else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int[]>(this.Survived, obj.Survived))
                {
                    return false;
                }
                else
                    return EqualsHeaderGroup(this, obj, null);
            }

            /// <summary>
            /// An object that is not a SingleTileResult, or null, is never equal; otherwise the
            /// typed ER comparison decides.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                var that = obj as SingleTileResult;
                return that != null && Equals(that);
            }
        }

        /// <summary>
        /// Reads and decompresses one cached level-4 tile of an artifact.
        /// </summary>
        [Serializable]
        internal sealed class TileFileLoader : OptimizedClosures.FSharpFunc<int, int, double[]>
        {
            /// <summary>
            /// Directory under which tileCachePath finds the cached tile files.
            /// </summary>
            public string cacheDir;
            public string artifactId;
            /// <summary>
            /// Sample encoding passed to decompressTile to decode the file bytes.
            /// </summary>
            public SampleFormat fmt;

            internal TileFileLoader(string cacheDir, string artifactId, SampleFormat fmt)
            {
                this.cacheDir = cacheDir;
                this.artifactId = artifactId;
                this.fmt = fmt;
            }

            /// <summary>
            /// Reads the whole file of tile (mtx, mty) at level 4 and decompresses it on every
            /// call; nothing is kept between calls. A missing file throws from File.ReadAllBytes.
            /// Deriving from the optimized two-argument closure lets callers pass both coordinates
            /// in one call.
            /// </summary>
            public override double[] Invoke(int mtx, int mty) =>
                Integration.decompressTile(fmt, System.IO.File.ReadAllBytes(tileCachePath(cacheDir, artifactId, 4, mtx, mty)));
        }

        /// <summary>
        /// Passes a single string to the wrapped function and returns its result.
        /// </summary>
        [Serializable]
        internal sealed class StringActionForwarder : FSharpFunc<string, Unit>
        {
            public FSharpFunc<string, Unit> innerFunc;

            internal StringActionForwarder(FSharpFunc<string, Unit> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override Unit Invoke(string arg) => innerFunc.Invoke(arg);
        }

        /// <summary>
        /// Applies the first string to the wrapped curried function and wraps the returned function
        /// in a StringActionForwarder, so invoking with a and then b runs innerFunc a b.
        /// </summary>
        [Serializable]
        internal sealed class StringActionCurry : FSharpFunc<string, FSharpFunc<string, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<string, Unit>> innerFunc;

            internal StringActionCurry(FSharpFunc<string, FSharpFunc<string, Unit>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, Unit> Invoke(string arg)
            {
                FSharpFunc<string, Unit> next = innerFunc.Invoke(arg);
                return new StringActionForwarder(next);
            }
        }

        /// <summary>
        /// Deferred read and decompression of one cached level-4 tile.
        /// </summary>
        [Serializable]
        internal sealed class LazyTileLoader : FSharpFunc<Unit, double[]>
        {
            public string cacheDir;
            public string artifactId;
            public SampleFormat fmt;
            public int mtx;
            public int mty;

            /// <summary>
            /// Captures the tile coordinates along with the location and format, so the read can
            /// run later with no arguments.
            /// </summary>
            internal LazyTileLoader(string cacheDir, string artifactId, SampleFormat fmt, int mtx, int mty)
            {
                this.cacheDir = cacheDir;
                this.artifactId = artifactId;
                this.fmt = fmt;
                this.mtx = mtx;
                this.mty = mty;
            }

            /// <summary>
            /// Does the same read and decompression as TileFileLoader, but only when invoked;
            /// wrapped in a Lazy, the file is read when the value is first forced.
            /// </summary>
            public override double[] Invoke(Unit unitVar) =>
                Integration.decompressTile(fmt, System.IO.File.ReadAllBytes(tileCachePath(cacheDir, artifactId, 4, mtx, mty)));
        }

        /// <summary>
        /// Serves a decoded tile from the shared cache, registering a lazy load on first use
        /// and keeping the hit/miss, byte and recency counters.
        /// </summary>
        [Serializable]
        internal sealed class CachedTileGetter : OptimizedClosures.FSharpFunc<int, int, double[]>
        {
            /// <summary>
            /// Cache shared by every getter; it holds the entries keyed by (artifactId, mtx, mty)
            /// and the byte, hit, miss and tick counters.
            /// </summary>
            public DecodedTileCache tileCache;
            public string cacheDir;
            public string artifactId;
            /// <summary>
            /// Edge length in pixels of a full tile; tiles at the right and bottom borders can be
            /// smaller.
            /// </summary>
            public int artifactTileSize;
            public SampleFormat fmt;
            /// <summary>
            /// Level size in pixels, used to clip the last column and row of tiles.
            /// </summary>
            public int levelWidth;
            public int levelHeight;

            internal CachedTileGetter(DecodedTileCache tileCache, string cacheDir, string artifactId, int artifactTileSize, SampleFormat fmt, int levelWidth, int levelHeight)
            {
                this.tileCache = tileCache;
                this.cacheDir = cacheDir;
                this.artifactId = artifactId;
                this.artifactTileSize = artifactTileSize;
                this.fmt = fmt;
                this.levelWidth = levelWidth;
                this.levelHeight = levelHeight;
            }

            /// <summary>
            /// Returns the decoded pixels of tile (mtx, mty), loading the file only the first time
            /// the entry's lazy value is forced.
            /// </summary>
            public override double[] Invoke(int mtx, int mty)
            {
                var key = (artifactId, mtx, mty);
                // Clips the tile to the level edge. For example, with tile size 256 and level
                // width 1000, mtx 3 gives Math.Min(1024, 1000) - 768 = 232 pixels; an inner tile
                // gives the full 256.
                int tileW = Math.Min((mtx + 1) * artifactTileSize, levelWidth) - mtx * artifactTileSize;
                int tileH = Math.Min((mty + 1) * artifactTileSize, levelHeight) - mty * artifactTileSize;
                // The byte cost is width times height times 8 bytes per double, computed in long
                // so large tiles cannot overflow int. The candidate holds only a lazy loader, so
                // building one that is then not stored does no file I/O.
                var candidate = new DecodedTileEntry(LazyExtensions.Create<double[]>(new LazyTileLoader(cacheDir, artifactId, fmt, mtx, mty)), (long)tileW * (long)tileH * 8L, 0L);
                // GetOrAdd stores the candidate only when the key is absent and otherwise returns
                // the entry already there, so concurrent callers for the same tile end up with one
                // shared entry.
                DecodedTileEntry entry = tileCache.entries.GetOrAdd(key, candidate);
                // Only the caller whose candidate was stored gets it back by reference; that
                // caller alone adds the bytes and counts a miss, so each entry's bytes are added
                // once.
                if (ReferenceEquals(entry, candidate))
                {
                    // Bytes are added from the size estimate when the entry is inserted, before
                    // the tile is actually decoded.
                    Interlocked.Add(ref tileCache.currentBytes, entry.Bytes);
                    Interlocked.Increment(ref tileCache.misses);
                }
                else
                {
                    // An existing entry counts as a hit even if its lazy value has not been forced
                    // yet.
                    Interlocked.Increment(ref tileCache.hits);
                }
                // Stamps the entry with a new value of the shared counter, so a larger LastUsed
                // means more recent use; EntryTickSelector reads this value.
                entry.LastUsed = Interlocked.Increment(ref tileCache.tick);
                // Forcing the lazy value runs LazyTileLoader on first access; later accesses
                // return the same decoded array.
                return entry.Data.Value;
            }
        }

        /// <summary>
        /// Passes a single string to the wrapped function, in the same way as
        /// StringActionForwarder.
        /// </summary>
        [Serializable]
        internal sealed class StringActionRelay : FSharpFunc<string, Unit>
        {
            public FSharpFunc<string, Unit> innerFunc;

            internal StringActionRelay(FSharpFunc<string, Unit> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override Unit Invoke(string arg) => innerFunc.Invoke(arg);
        }

        /// <summary>
        /// Applies the first string and wraps the resulting function in a StringActionRelay, so two
        /// successive calls with a and b run innerFunc a b.
        /// </summary>
        [Serializable]
        internal sealed class StringActionCurryRelay : FSharpFunc<string, FSharpFunc<string, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<string, Unit>> innerFunc;

            internal StringActionCurryRelay(FSharpFunc<string, FSharpFunc<string, Unit>> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override FSharpFunc<string, Unit> Invoke(string arg)
            {
                FSharpFunc<string, Unit> next = innerFunc.Invoke(arg);
                return new StringActionRelay(next);
            }
        }

        /// <summary>
        /// The recency tick of a cache entry.
        /// </summary>
        [Serializable]
        internal sealed class EntryTickSelector : FSharpFunc<KeyValuePair<(string, int, int), DecodedTileEntry>, long>
        {
            internal EntryTickSelector()
            {
            }

            /// <summary>
            /// Projects a cache entry to its recency tick, the value CachedTileGetter sets from the
            /// shared counter on each access.
            /// </summary>
            public override long Invoke(KeyValuePair<(string, int, int), DecodedTileEntry> kv) => kv.Value.LastUsed;

            /// <summary>
            /// Stateless, so one shared instance serves every caller.
            /// </summary>
            internal static readonly EntryTickSelector Instance = new EntryTickSelector();
        }

        [Serializable]
        internal sealed class OptionStringIdentity : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
        {
            internal OptionStringIdentity()
            {
            }

            /// <summary>
            /// Returns the option unchanged, including None.
            /// </summary>
            public override FSharpOption<string> Invoke(FSharpOption<string> x) => x;

            internal static readonly OptionStringIdentity Instance = new OptionStringIdentity();
        }

        [Serializable]
        internal sealed class DoubleOptionIdentity : FSharpFunc<FSharpOption<double>, FSharpOption<double>>
        {
            internal DoubleOptionIdentity()
            {
            }

            public override FSharpOption<double> Invoke(FSharpOption<double> x) => x;

            internal static readonly DoubleOptionIdentity Instance = new DoubleOptionIdentity();
        }

        /// <summary>
        /// True when a value equals the first value within 1e-9.
        /// </summary>
        [Serializable]
        internal sealed class FirstValueEqualityTest : FSharpFunc<double, bool>
        {
            /// <summary>
            /// The reference value is element 0, so the array must have at least one element; an
            /// empty array throws IndexOutOfRangeException.
            /// </summary>
            public double[] nonEmpty;

            internal FirstValueEqualityTest(double[] nonEmpty)
            {
                this.nonEmpty = nonEmpty;
            }

            /// <summary>
            /// Absolute tolerance of 1e-9: with a first value of 30.0, 30.0000000005 matches but
            /// 30.000001 does not. A NaN on either side makes the difference NaN, so the test is
            /// false.
            /// </summary>
            public override bool Invoke(double v) => Math.Abs(v - nonEmpty[0]) < 1e-09;
        }

        [Serializable]
        internal sealed class DoubleOptionPicker : FSharpFunc<FSharpOption<double>, FSharpOption<double>>
        {
            internal DoubleOptionPicker()
            {
            }

            /// <summary>
            /// Returns the option unchanged, as DoubleOptionIdentity does.
            /// </summary>
            public override FSharpOption<double> Invoke(FSharpOption<double> x) => x;

            internal static readonly DoubleOptionPicker Instance = new DoubleOptionPicker();
        }

        /// <summary>
        /// True when a value equals the first value within 1e-9.
        /// </summary>
        [Serializable]
        internal sealed class DoubleFirstValueTest : FSharpFunc<double, bool>
        {
            public double[] nonEmpty;

            internal DoubleFirstValueTest(double[] nonEmpty)
            {
                this.nonEmpty = nonEmpty;
            }

            /// <summary>
            /// Same test as FirstValueEqualityTest: element 0 is the reference, an empty array
            /// throws, and NaN never matches.
            /// </summary>
            public override bool Invoke(double v) => Math.Abs(v - nonEmpty[0]) < 1e-09;
        }

        /// <summary>
        /// Each selector below returns one optional field of SourceMetaLike unchanged, None
        /// included, through a shared stateless instance.
        /// </summary>
        [Serializable]
        internal sealed class MetaStringSelectorA : FSharpFunc<SourceMetaLike, FSharpOption<string>>
        {
            internal MetaStringSelectorA()
            {
            }

            public override FSharpOption<string> Invoke(SourceMetaLike s) => s.ObjectName;

            internal static readonly MetaStringSelectorA Instance = new MetaStringSelectorA();
        }

        [Serializable]
        internal sealed class MetaStringSelectorB : FSharpFunc<SourceMetaLike, FSharpOption<string>>
        {
            internal MetaStringSelectorB()
            {
            }

            public override FSharpOption<string> Invoke(SourceMetaLike s) => s.Filter;

            internal static readonly MetaStringSelectorB Instance = new MetaStringSelectorB();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorA : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorA()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.ExposureTime;

            internal static readonly MetaDoubleSelectorA Instance = new MetaDoubleSelectorA();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorB : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorB()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.Ra;

            internal static readonly MetaDoubleSelectorB Instance = new MetaDoubleSelectorB();
        }

        [Serializable]
        internal sealed class OptionIntToDoubleA : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal OptionIntToDoubleA()
            {
            }

            /// <summary>
            /// Turns the optional int XBinning into an optional double so it has the same type as
            /// the double-valued fields: None stays None, and Some 2 becomes Some 2.0.
            /// </summary>
            public override FSharpOption<double> Invoke(SourceMetaLike s)
            {
                FSharpOption<int> value = s.XBinning;
                if (value == null)
                {
                    return null;
                }
                return FSharpOption<double>.Some((double)value.Value);
            }

            internal static readonly OptionIntToDoubleA Instance = new OptionIntToDoubleA();
        }

        [Serializable]
        internal sealed class OptionIntToDoubleB : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal OptionIntToDoubleB()
            {
            }

            /// <summary>
            /// Same conversion for YBinning: None stays None, and Some n becomes Some of n as a
            /// double.
            /// </summary>
            public override FSharpOption<double> Invoke(SourceMetaLike s)
            {
                FSharpOption<int> value = s.YBinning;
                if (value == null)
                {
                    return null;
                }
                return FSharpOption<double>.Some((double)value.Value);
            }

            internal static readonly OptionIntToDoubleB Instance = new OptionIntToDoubleB();
        }

        [Serializable]
        internal sealed class MetaStringSelectorC : FSharpFunc<SourceMetaLike, FSharpOption<string>>
        {
            internal MetaStringSelectorC()
            {
            }

            public override FSharpOption<string> Invoke(SourceMetaLike s) => s.Telescope;

            internal static readonly MetaStringSelectorC Instance = new MetaStringSelectorC();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorC : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorC()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.Dec;

            internal static readonly MetaDoubleSelectorC Instance = new MetaDoubleSelectorC();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorD : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorD()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.FocalLength;

            internal static readonly MetaDoubleSelectorD Instance = new MetaDoubleSelectorD();
        }

        [Serializable]
        internal sealed class MetaStringSelectorD : FSharpFunc<SourceMetaLike, FSharpOption<string>>
        {
            internal MetaStringSelectorD()
            {
            }

            public override FSharpOption<string> Invoke(SourceMetaLike s) => s.Instrument;

            internal static readonly MetaStringSelectorD Instance = new MetaStringSelectorD();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorE : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorE()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.Gain;

            internal static readonly MetaDoubleSelectorE Instance = new MetaDoubleSelectorE();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorF : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorF()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.Offset;

            internal static readonly MetaDoubleSelectorF Instance = new MetaDoubleSelectorF();
        }

        [Serializable]
        internal sealed class MetaStringSelectorE : FSharpFunc<SourceMetaLike, FSharpOption<string>>
        {
            internal MetaStringSelectorE()
            {
            }

            public override FSharpOption<string> Invoke(SourceMetaLike s) => s.ReadoutMode;

            internal static readonly MetaStringSelectorE Instance = new MetaStringSelectorE();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorG : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorG()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.SensorTemp;

            internal static readonly MetaDoubleSelectorG Instance = new MetaDoubleSelectorG();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorH : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorH()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.XPixelSize;

            internal static readonly MetaDoubleSelectorH Instance = new MetaDoubleSelectorH();
        }

        [Serializable]
        internal sealed class OptionIntToDoubleC : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal OptionIntToDoubleC()
            {
            }

            /// <summary>
            /// Same conversion for UsbLimit; the int value is widened to double without loss.
            /// </summary>
            public override FSharpOption<double> Invoke(SourceMetaLike s)
            {
                FSharpOption<int> value = s.UsbLimit;
                if (value == null)
                {
                    return null;
                }
                return FSharpOption<double>.Some((double)value.Value);
            }

            internal static readonly OptionIntToDoubleC Instance = new OptionIntToDoubleC();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorI : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorI()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.YPixelSize;

            internal static readonly MetaDoubleSelectorI Instance = new MetaDoubleSelectorI();
        }

        [Serializable]
        internal sealed class MetaDoubleSelectorJ : FSharpFunc<SourceMetaLike, FSharpOption<double>>
        {
            internal MetaDoubleSelectorJ()
            {
            }

            public override FSharpOption<double> Invoke(SourceMetaLike s) => s.SetTemp;

            internal static readonly MetaDoubleSelectorJ Instance = new MetaDoubleSelectorJ();
        }

        [Serializable]
        internal sealed class DoubleToStringRelay : FSharpFunc<double, string>
        {
            /// <summary>
            /// Wrapped function from double to string that Invoke calls.
            /// </summary>
            public FSharpFunc<double, string> innerFunc;

            internal DoubleToStringRelay(FSharpFunc<double, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            /// <summary>
            /// Passes the value to the wrapped function and returns its string unchanged.
            /// </summary>
            public override string Invoke(double arg) => innerFunc.Invoke(arg);
        }
    }
}
