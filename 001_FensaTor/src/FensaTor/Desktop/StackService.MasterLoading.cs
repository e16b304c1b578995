/*
 * Supplies the value hashing and equality used for SingleTileResult records, plus helpers that
 * find master artifacts, check their size, estimate their cache footprint and load pixel regions
 * from an on-disk tile cache. ComputeHashCode folds the fields one at a time in a fixed order. The
 * equality helpers form two chains in which each group checks a few fields and then calls the next
 * group. One chain takes an external comparer. The other uses F# equivalence-relation equality,
 * under which NaN equals NaN. The loading helpers take an optional (id, tileSize) pair and return
 * None when it is absent; otherwise they fill buffers taken from BufferPool.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using XisfLib.Core;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary>
    /// Folds each field into an accumulator that starts at 0, so both the set of fields and their
    /// order determine the result; moving one line changes every hash produced. Longs go through
    /// HashLong, and booleans contribute 1 or 0. Nested values are hashed with the supplied
    /// comparer, so comparer-based equality and this hash agree on the fields they share.
    /// </summary>
    internal static int ComputeHashCode(IEqualityComparer comp, SingleTileResult @this, Unit unitVar)
    {
        int hash = 0;
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.NormField));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RefMad));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RefMedian));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.NormRefMembers));
        hash = Combine(hash, HashLong(@this.MasterCacheBytes));
        hash = Combine(hash, HashLong(@this.MasterCacheEvictions));
        hash = Combine(hash, HashLong(@this.MasterCacheMisses));
        hash = Combine(hash, HashLong(@this.MasterCacheHits));
        hash = Combine(hash, @this.LocalizedWeighting ? 1 : 0);
        hash = Combine(hash, @this.LocalizedNormalization ? 1 : 0);
        hash = Combine(hash, HashLong(@this.PerTileEstimateBytes));
        hash = Combine(hash, @this.TilesTotal);
        hash = Combine(hash, HashLong(@this.RejectCapHits));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RejectIterBins));
        hash = Combine(hash, @this.RepairStatOnlyCold);
        hash = Combine(hash, @this.RepairStatOnlyHot);
        hash = Combine(hash, @this.RepairGuidedCold);
        hash = Combine(hash, @this.RepairGuidedHot);
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RepairMs));
        hash = Combine(hash, @this.RepairedCold);
        hash = Combine(hash, @this.RepairedHot);
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RepairMapCold));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.RepairMapHot));
        hash = Combine(hash, HashLong(@this.WarpMs));
        hash = Combine(hash, HashLong(@this.NormalizeMs));
        hash = Combine(hash, HashLong(@this.CalibrateMs));
        hash = Combine(hash, HashLong(@this.ReadMasterMs));
        hash = Combine(hash, HashLong(@this.ReadLightMs));
        hash = Combine(hash, HashLong(@this.RejectMs));
        hash = Combine(hash, HashLong(@this.CombineMs));
        hash = Combine(hash, HashLong(@this.GatherMs));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.DenoiseResolved));
        // A null fingerprint contributes 0. Otherwise the string's own hash is used, and that
        // differs between processes on modern .NET, so these hash values should not be stored.
        hash = Combine(hash, @this.CohortFingerprint == null ? 0 : @this.CohortFingerprint.GetHashCode());
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Survived));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Coverage));
        hash = Combine(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Pixels));
        hash = Combine(hash, @this.NumSources);
        hash = Combine(hash, @this.Height);
        hash = Combine(hash, @this.Width);
        return hash;

        // Shift-and-add mixer. With acc = 1, (1 << 6) + (1 >> 2) = 64, so the result is
        // -1640531527 + value + 64. Sums wrap on overflow in the default unchecked context.
        static int Combine(int acc, int value) => -1640531527 + (value + ((acc << 6) + (acc >> 2)));
        // XORs the low and high 32-bit halves; for example, 1L << 32 has low half 0 and high half
        // 1, giving 1.
        static int HashLong(long value) => (int)value ^ (int)(value >> 32);
    }

    /// <summary>
    /// Last link of the comparer chain, reached through EqualsStatsGroupB. RefMedian and RefMad are
    /// compared with plain ==, so two NaNs count as unequal here, unlike in EqualsScalarGroupB. The
    /// Unit argument is not read.
    /// </summary>
    internal static bool EqualsStatsGroupA(SingleTileResult @this, SingleTileResult obj, IEqualityComparer comp, Unit unitVar)
    {
        return @this.LocalizedWeighting == obj.LocalizedWeighting
            && @this.MasterCacheHits == obj.MasterCacheHits
            && @this.MasterCacheMisses == obj.MasterCacheMisses
            && @this.MasterCacheEvictions == obj.MasterCacheEvictions
            && @this.MasterCacheBytes == obj.MasterCacheBytes
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.NormRefMembers, obj.NormRefMembers)
            && @this.RefMedian == obj.RefMedian
            && @this.RefMad == obj.RefMad
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.NormField, obj.NormField);
    }

    /// <summary>
    /// Compares the repair and rejection counters and the tile sizing fields, then hands off to
    /// EqualsStatsGroupA. Because &amp;&amp; short-circuits, the first mismatch ends the whole
    /// chain.
    /// </summary>
    internal static bool EqualsStatsGroupB(SingleTileResult @this, SingleTileResult obj, IEqualityComparer comp, Unit unitVar)
    {
        return @this.RepairGuidedHot == obj.RepairGuidedHot
            && @this.RepairGuidedCold == obj.RepairGuidedCold
            && @this.RepairStatOnlyHot == obj.RepairStatOnlyHot
            && @this.RepairStatOnlyCold == obj.RepairStatOnlyCold
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.RejectIterBins, obj.RejectIterBins)
            && @this.RejectCapHits == obj.RejectCapHits
            && @this.TilesTotal == obj.TilesTotal
            && @this.PerTileEstimateBytes == obj.PerTileEstimateBytes
            && @this.LocalizedNormalization == obj.LocalizedNormalization
            && EqualsStatsGroupA(@this, obj, comp, null);
    }

    /// <summary>
    /// Compares the timing fields, the repair maps (with the comparer) and the repair counts, then
    /// continues into EqualsStatsGroupB.
    /// </summary>
    internal static bool EqualsGeometryGroup(SingleTileResult @this, SingleTileResult obj, IEqualityComparer comp, Unit unitVar)
    {
        return @this.ReadMasterMs == obj.ReadMasterMs
            && @this.CalibrateMs == obj.CalibrateMs
            && @this.NormalizeMs == obj.NormalizeMs
            && @this.WarpMs == obj.WarpMs
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.RepairMapHot, obj.RepairMapHot)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.RepairMapCold, obj.RepairMapCold)
            && @this.RepairedHot == obj.RepairedHot
            && @this.RepairedCold == obj.RepairedCold
            && @this.RepairMs == obj.RepairMs
            && EqualsStatsGroupB(@this, obj, comp, null);
    }

    /// <summary>
    /// Entry point of the comparer chain, which runs Path, Geometry, StatsB, then StatsA.
    /// CohortFingerprint uses ordinal string.Equals, where two nulls are equal. RepairMs is
    /// compared with ==, so NaN never matches itself in this chain.
    /// </summary>
    internal static bool EqualsPathGroup(SingleTileResult @this, SingleTileResult obj, IEqualityComparer comp, Unit unitVar)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Coverage, obj.Coverage)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.Survived, obj.Survived)
            && string.Equals(@this.CohortFingerprint, obj.CohortFingerprint)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, @this.DenoiseResolved, obj.DenoiseResolved)
            && @this.GatherMs == obj.GatherMs
            && @this.CombineMs == obj.CombineMs
            && @this.RejectMs == obj.RejectMs
            && @this.ReadLightMs == obj.ReadLightMs
            && EqualsGeometryGroup(@this, obj, comp, null);
    }

    /// <summary>
    /// Last link of the equivalence-relation chain. The nested values use F# ER semantics, and the
    /// two reference statistics go through NaNAwareEquals. That way a record whose RefMedian is NaN
    /// still equals a copy of itself.
    /// </summary>
    internal static bool EqualsScalarGroupB(SingleTileResult @this, SingleTileResult obj, Unit unitVar)
    {
        return @this.MasterCacheMisses == obj.MasterCacheMisses
            && @this.MasterCacheEvictions == obj.MasterCacheEvictions
            && @this.MasterCacheBytes == obj.MasterCacheBytes
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.NormRefMembers, obj.NormRefMembers)
            && NaNAwareEquals(@this.RefMedian, obj.RefMedian)
            && NaNAwareEquals(@this.RefMad, obj.RefMad)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.NormField, obj.NormField);
    }

    /// <summary>
    /// Compares the repair and rejection counters, the localization flags and the cache hit count,
    /// then defers to EqualsScalarGroupB for the remaining cache and reference fields.
    /// </summary>
    internal static bool EqualsValueGroupC(SingleTileResult @this, SingleTileResult obj, Unit unitVar)
    {
        return @this.RepairStatOnlyHot == obj.RepairStatOnlyHot
            && @this.RepairStatOnlyCold == obj.RepairStatOnlyCold
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.RejectIterBins, obj.RejectIterBins)
            && @this.RejectCapHits == obj.RejectCapHits
            && @this.TilesTotal == obj.TilesTotal
            && @this.PerTileEstimateBytes == obj.PerTileEstimateBytes
            && @this.LocalizedNormalization == obj.LocalizedNormalization
            && @this.LocalizedWeighting == obj.LocalizedWeighting
            && @this.MasterCacheHits == obj.MasterCacheHits
            && EqualsScalarGroupB(@this, obj, null);
    }

    /// <summary>
    /// Compares warp time, the repair maps under ER semantics and the repair counts. RepairMs uses
    /// NaNAwareEquals. It then continues into EqualsValueGroupC.
    /// </summary>
    internal static bool EqualsOffsetGroup(SingleTileResult @this, SingleTileResult obj, Unit unitVar)
    {
        return @this.WarpMs == obj.WarpMs
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.RepairMapHot, obj.RepairMapHot)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.RepairMapCold, obj.RepairMapCold)
            && @this.RepairedHot == obj.RepairedHot
            && @this.RepairedCold == obj.RepairedCold
            && NaNAwareEquals(@this.RepairMs, obj.RepairMs)
            && @this.RepairGuidedHot == obj.RepairGuidedHot
            && @this.RepairGuidedCold == obj.RepairGuidedCold
            && EqualsValueGroupC(@this, obj, null);
    }

    /// <summary>
    /// Entry point of the NaN-tolerant chain, which runs Header, Offset, ValueC, then ScalarB. It
    /// checks the fingerprint and the timing fields before descending.
    /// </summary>
    internal static bool EqualsHeaderGroup(SingleTileResult @this, SingleTileResult obj, Unit unitVar)
    {
        return string.Equals(@this.CohortFingerprint, obj.CohortFingerprint)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.DenoiseResolved, obj.DenoiseResolved)
            && @this.GatherMs == obj.GatherMs
            && @this.CombineMs == obj.CombineMs
            && @this.RejectMs == obj.RejectMs
            && @this.ReadLightMs == obj.ReadLightMs
            && @this.ReadMasterMs == obj.ReadMasterMs
            && @this.CalibrateMs == obj.CalibrateMs
            && @this.NormalizeMs == obj.NormalizeMs
            && EqualsOffsetGroup(@this, obj, null);
    }

    /// <summary>
    /// Treats two NaNs as equal, which == alone does not. 0.0 and -0.0 already compare equal
    /// through ==.
    /// </summary>
    private static bool NaNAwareEquals(double left, double right)
    {
        return left == right || (double.IsNaN(left) && double.IsNaN(right));
    }

    /// <summary>
    /// An absent option (null in compiled F#) renders as "_". Present values use the round-trip "R"
    /// format, so re-parsing yields the same double; for example, 0.1 prints as "0.1" under the
    /// supplied culture.
    /// </summary>
    internal static string FormatOptionalDouble(CultureInfo inv, FSharpOption<double> v)
    {
        if (v == null)
        {
            return "_";
        }
        return v.Value.ToString("R", inv);
    }

    /// <summary>
    /// Uses invariant culture, so 1234 prints as "1234" with no group separator, and an absent
    /// value prints as "_".
    /// </summary>
    internal static string FormatOptionalInt(FSharpOption<int> v)
    {
        if (v == null)
        {
            return "_";
        }
        return v.Value.ToString(null, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the first record accepted by RecordIdMatcher. A record without its own tile size
    /// falls back to CatalogTileSize. A missing id or a missing record both give None.
    /// </summary>
    internal static FSharpOption<Tuple<string, int>> FindArtifactTileSizeById(ArtifactRecord[] masterRecords, FSharpOption<string> id)
    {
        if (id == null)
        {
            return null;
        }
        string artifactId = id.Value;
        FSharpOption<ArtifactRecord> found = ArrayModule.TryFind(new RecordIdMatcher(artifactId), masterRecords);
        if (found == null)
        {
            return null;
        }
        FSharpOption<int> tileSize = found.Value.bwy;
        int size = tileSize == null ? CatalogTileSize : tileSize.Value;
        return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(artifactId, size));
    }

    /// <summary>
    /// The argument is ignored; every call rents a 65536-element buffer.
    /// </summary>
    internal static double[] RentLargeBuffer(int _)
    {
        return BufferPool.rent(65536);
    }

    /// <summary>
    /// The cache key is the artifact id plus the region rectangle, so different rectangles from the
    /// same artifact are cached separately.
    /// </summary>
    internal static FSharpOption<double[]> GetOrLoadConcurrentTile(int refW, int refH, string cacheDir, ConcurrentDictionary<(string, int, int, int, int), double[]> masterCache, FSharpOption<Tuple<string, int>> m, int rx, int ry, int rw, int rh)
    {
        if (m == null)
        {
            return null;
        }
        string id = m.Value.Item1;
        int tileSize = m.Value.Item2;
        // A loader object is built on every call, even when the key is already present. Under
        // contention, ConcurrentDictionary.GetOrAdd may run the loader more than once for the same
        // key, but only one result is stored and returned.
        return FSharpOption<double[]>.Some(masterCache.GetOrAdd((id, rx, ry, rw, rh), new MasterRegionLoader(refW, refH, cacheDir, rx, ry, rw, rh, id, tileSize).Invoke));
    }

    /// <summary>
    /// Unpins only when the list has entries. The list itself is not cleared.
    /// </summary>
    internal static void ReleasePinnedTiles(TileService tiles, List<string> pinnedIds, FSharpRef<long> reservedBytes, Unit unitVar0)
    {
        if (pinnedIds.Count > 0)
        {
            tiles.UnpinTiles.Invoke(SeqModule.ToList(pinnedIds));
        }
        if (reservedBytes.contents > 0L)
        {
            tiles.ReleaseReservedBytes.Invoke(reservedBytes.contents);
            // Zeroing the shared counter after releasing means a repeated call does not release
            // the same reservation twice.
            reservedBytes.contents = 0L;
        }
    }

    /// <summary>
    /// Checks width first, then height, then both dimensions together. For example, a 4096×2160
    /// artifact against a 4096×2048 reference throws with both sizes in the message.
    /// </summary>
    internal static void ValidateArtifactDimensions(int refW, int refH, string id, FSharpOption<int> w, FSharpOption<int> h)
    {
        if (w == null)
        {
            throw new Exception(string.Concat("Artifact ", id, " has no native width."));
        }
        int width = w.Value;
        if (h == null)
        {
            throw new Exception(string.Concat("Artifact ", id, " has no native height."));
        }
        int height = h.Value;
        if (width != refW || height != refH)
        {
            throw new Exception(string.Format(CultureInfo.InvariantCulture, "Artifact {0} dimensions {1}×{2} do not match reference {3}×{4}.", id, width, height, refW, refH));
        }
    }

    /// <summary>
    /// An id the catalog does not know returns false. Tile counts use ceiling division: refW 1000
    /// with tileSize 256 gives (1000 + 255) / 256 = 4 columns.
    /// </summary>
    internal static bool IsArtifactCached(Catalog catalog, string cacheDir, int refW, int refH, string artifactId)
    {
        FSharpOption<ArtifactRecord> record = catalog.GetById.Invoke(artifactId);
        if (record == null)
        {
            return false;
        }
        FSharpOption<int> tileSizeOption = record.Value.bwy;
        int tileSize = tileSizeOption == null ? CatalogTileSize : tileSizeOption.Value;
        int tilesX = (refW + tileSize - 1) / tileSize;
        int tilesY = (refH + tileSize - 1) / tileSize;
        // True only when every expected tile file exists. With a zero reference size the sequence
        // is empty, and ForAll returns true.
        return SeqModule.ForAll(FileExistsPredicate.SharedInstance, new CacheTileSequence(cacheDir, artifactId, tilesX, tilesY, 0, null, null, 0, null));
    }

    /// <summary>
    /// Uses the tile service's figure only when the artifact is fully cached and that figure is
    /// positive. Otherwise it estimates two bytes per pixel.
    /// </summary>
    internal static long EstimateArtifactCacheBytes(Catalog catalog, TileService tiles, string cacheDir, int refW, int refH, string id)
    {
        if (IsArtifactCached(catalog, cacheDir, refW, refH, id))
        {
            long cachedBytes = tiles.GetCachedBytes.Invoke(id);
            if (cachedBytes > 0L)
            {
                return cachedBytes;
            }
        }
        // The multiplication is done in long so large frames do not overflow int. For example,
        // 6000×4000×2 = 48,000,000.
        return (long)refW * (long)refH * 2L;
    }

    /// <summary>
    /// Same as FindArtifactTileSizeById, except that records are matched with MasterIdMatcher.
    /// </summary>
    internal static FSharpOption<Tuple<string, int>> LookupArtifactTileSize(ArtifactRecord[] masterRecords, FSharpOption<string> id)
    {
        if (id == null)
        {
            return null;
        }
        string artifactId = id.Value;
        FSharpOption<ArtifactRecord> found = ArrayModule.TryFind(new MasterIdMatcher(artifactId), masterRecords);
        if (found == null)
        {
            return null;
        }
        FSharpOption<int> tileSize = found.Value.bwy;
        int size = tileSize == null ? CatalogTileSize : tileSize.Value;
        return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(artifactId, size));
    }

    /// <summary>
    /// Rents patch² doubles, so a patch of 64 needs 4096, and fills the square starting at (px0,
    /// py0) from the cached Float32 tiles. The rented buffer goes to the caller; nothing here
    /// returns it to the pool.
    /// </summary>
    internal static FSharpOption<double[]> GatherPatchFromCache(string cacheDir, int refW, int refH, int patch, int px0, int py0, FSharpOption<Tuple<string, int>> m)
    {
        if (m == null)
        {
            return null;
        }
        string id = m.Value.Item1;
        int tileSize = m.Value.Item2;
        double[] buffer = BufferPool.rent(patch * patch);
        gatherRegionFromCache(cacheDir, id, tileSize, SampleFormat.Float32, refW, refH, px0, py0, px0 + patch, py0 + patch, buffer);
        return FSharpOption<double[]>.Some(buffer);
    }

    /// <summary>
    /// The argument is ignored; every call rents a 65536-element buffer.
    /// </summary>
    internal static double[] RentStagingBuffer(int _)
    {
        return BufferPool.rent(65536);
    }

    /// <summary>
    /// Single-threaded counterpart of GetOrLoadConcurrentTile, using a plain Dictionary with the
    /// same key shape.
    /// </summary>
    internal static FSharpOption<double[]> GetOrLoadTile(string cacheDir, int refW, int refH, Dictionary<(string, int, int, int, int), double[]> masterCache, FSharpOption<Tuple<string, int>> m, int rx, int ry, int rw, int rh)
    {
        if (m == null)
        {
            return null;
        }
        string id = m.Value.Item1;
        int tileSize = m.Value.Item2;
        var key = (id, rx, ry, rw, rh);
        if (!masterCache.TryGetValue(key, out double[] region))
        {
            // On a miss, rents rw × rh doubles (128×128 gives 16384) and stores the buffer under
            // the key. Later callers with the same rectangle receive that same array, not a copy.
            region = BufferPool.rent(rw * rh);
            masterTileCache.GatherRegion(cacheDir, id, tileSize, SampleFormat.Float32, refW, refH, rx, ry, rx + rw, ry + rh, region);
            masterCache[key] = region;
        }
        return FSharpOption<double[]>.Some(region);
    }
}
