/*
 * Holds the small closure and function-object classes that StackService hands to F# library code,
 * each written as a class that derives from FSharpFunc or captures values in fields.
 * StackRunClosure bundles every argument of one StackTile call so that the tile can be run later
 * through a parameterless Invoke. Singleton selector classes each read one optional field of an
 * ArtifactRecord and are shared through a static Instance. The dark-tile classes defer a
 * DarkCandidateTileCache.build call behind a Lazy value, and ReferenceDataProvider binds a tile
 * service, reference size and lookups so that only an AlignedSource is needed per call.
 */
using System;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;
using static FensaTor.PreProcessing.Stars;
using static FensaTor.PreProcessing.Integration;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary>
    /// Captures one tile's full stacking context so the work can be queued and started with no
    /// arguments; the instance carries no other state, so one instance should be created for each
    /// tile.
    /// </summary>
    internal sealed class StackRunClosure
    {
        public TileService tiles;
        public ComputeGovernor governor;
        public ApiContracts.LocalStackRequest request;
        public string cacheDir;
        public ArtifactRecord[] sourceRecords;
        public int refW;
        public int refH;
        public FSharpOption<ArtifactRecord> biasRecord;
        public string tempResultId;
        public int numSources;
        public double refMedian;
        public double refMad;
        public bool hasBias;
        public FSharpOption<string> rejParamsOpt;
        public int oy;
        public int ox;

        /// <summary>
        /// Fields are assigned in parameter order and read only by Invoke, so a new StackTile
        /// argument needs a matching field, constructor parameter and assignment here.
        /// </summary>
        public StackRunClosure(TileService tiles, ComputeGovernor governor, ApiContracts.LocalStackRequest request, string cacheDir, ArtifactRecord[] sourceRecords, int refW, int refH, FSharpOption<ArtifactRecord> biasRecord, string tempResultId, int numSources, double refMedian, double refMad, bool hasBias, FSharpOption<string> rejParamsOpt, int oy, int ox)
        {
            this.tiles = tiles;
            this.governor = governor;
            this.request = request;
            this.cacheDir = cacheDir;
            this.sourceRecords = sourceRecords;
            this.refW = refW;
            this.refH = refH;
            this.biasRecord = biasRecord;
            this.tempResultId = tempResultId;
            this.numSources = numSources;
            this.refMedian = refMedian;
            this.refMad = refMad;
            this.hasBias = hasBias;
            this.rejParamsOpt = rejParamsOpt;
            this.oy = oy;
            this.ox = ox;
        }

        internal void Invoke()
        {
            // The constructor takes oy before ox, but this call passes ox before oy; both lists
            // are positional, so any reordering on either side must keep each value going to the
            // StackTile parameter it reaches now.
            StackTile(tiles, governor, request, cacheDir, sourceRecords, refW, refH, biasRecord, tempResultId, numSources, refMedian, refMad, hasBias, rejParamsOpt, ox, oy);
        }
    }

    /// <summary>
    /// Wraps Tiling.toUint16BytesF32 as an F# function value so it can be passed wherever a float[]
    /// -&gt; byte[] function is expected; the class keeps no state, so Instance can be shared
    /// freely.
    /// </summary>
    internal sealed class SampleBytesEncoder : FSharpFunc<float[], byte[]>
    {
        public override byte[] Invoke(float[] samples) => Tiling.toUint16BytesF32(samples);

        internal static readonly SampleBytesEncoder Instance = new();
    }

    /// <summary>
    /// Has the same body as SampleBytesEncoder and hands the samples straight to the same Tiling
    /// call.
    /// </summary>
    internal sealed class SampleBytesEncoderCopy : FSharpFunc<float[], byte[]>
    {
        public override byte[] Invoke(float[] samples) => Tiling.toUint16BytesF32(samples);

        internal static readonly SampleBytesEncoderCopy Instance = new();
    }

    /// <summary>
    /// Each selector class from here down returns one optional field of an ArtifactRecord
    /// unchanged, so F# code can take that field through a function value; the static Instance
    /// avoids allocating a new closure on each use.
    /// </summary>
    internal sealed class ArtifactDoubleSelector1 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvl;

        internal static readonly ArtifactDoubleSelector1 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector2 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvl;

        internal static readonly ArtifactDoubleSelector2 Instance = new();
    }

    internal sealed class ArtifactDateSelector1 : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
    {
        public override FSharpOption<DateTime> Invoke(ArtifactRecord r) => r.bvm;

        internal static readonly ArtifactDateSelector1 Instance = new();
    }

    internal sealed class ArtifactTextSelector1 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvo;

        internal static readonly ArtifactTextSelector1 Instance = new();
    }

    internal sealed class ArtifactTextSelector2 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvn;

        internal static readonly ArtifactTextSelector2 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector3 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvp;

        internal static readonly ArtifactDoubleSelector3 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector4 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvq;

        internal static readonly ArtifactDoubleSelector4 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector5 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvz;

        internal static readonly ArtifactDoubleSelector5 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector6 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwg;

        internal static readonly ArtifactDoubleSelector6 Instance = new();
    }

    internal sealed class ArtifactTextSelector3 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvu;

        internal static readonly ArtifactTextSelector3 Instance = new();
    }

    internal sealed class ArtifactTextSelector4 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvt;

        internal static readonly ArtifactTextSelector4 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector7 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvv;

        internal static readonly ArtifactDoubleSelector7 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector8 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwd;

        internal static readonly ArtifactDoubleSelector8 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector9 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwe;

        internal static readonly ArtifactDoubleSelector9 Instance = new();
    }

    internal sealed class ArtifactTextSelector5 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bwc;

        internal static readonly ArtifactTextSelector5 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector10 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwm;

        internal static readonly ArtifactDoubleSelector10 Instance = new();
    }

    internal sealed class ArtifactIntSelector1 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        /// <summary>
        /// A null FSharpOption is how F# represents None, so a missing bvw gives None; a present
        /// value is converted with an explicit int cast and wrapped in Some.
        /// </summary>
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bvw == null ? null : FSharpOption<int>.Some((int)r.bvw.Value);

        internal static readonly ArtifactIntSelector1 Instance = new();
    }

    internal sealed class ArtifactIntSelector2 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        /// <summary>
        /// Follows the same pattern as the selector above for bvx: null maps to None, and a present
        /// value is cast to int and wrapped in Some.
        /// </summary>
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bvx == null ? null : FSharpOption<int>.Some((int)r.bvx.Value);

        internal static readonly ArtifactIntSelector2 Instance = new();
    }

    internal sealed class ArtifactTextSelector6 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvd;

        internal static readonly ArtifactTextSelector6 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector11 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvr;

        internal static readonly ArtifactDoubleSelector11 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector12 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvs;

        internal static readonly ArtifactDoubleSelector12 Instance = new();
    }

    internal sealed class ArtifactTextSelector7 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvy;

        internal static readonly ArtifactTextSelector7 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector13 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => null; // ArtifactRecord holds no site elevation

        internal static readonly ArtifactDoubleSelector13 Instance = new();
    }

    internal sealed class ArtifactIntSelector3 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bwa;

        internal static readonly ArtifactIntSelector3 Instance = new();
    }

    internal sealed class ArtifactIntSelector4 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bwb;

        internal static readonly ArtifactIntSelector4 Instance = new();
    }

    internal sealed class ArtifactDoubleSelector14 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwl;

        internal static readonly ArtifactDoubleSelector14 Instance = new();
    }

    internal sealed class ArtifactDateSelector2 : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
    {
        public override FSharpOption<DateTime> Invoke(ArtifactRecord r) => r.bvb;

        internal static readonly ArtifactDateSelector2 Instance = new();
    }

    /// <summary>
    /// Captures a dark id, tile size and tile coordinates so the call to
    /// DarkCandidateTileCache.build runs only when the function is applied.
    /// </summary>
    internal sealed class DarkTileClosure : FSharpFunc<Unit, byte[]>
    {
        public DarkCandidateTileCache cache;
        public string darkId;
        public int tileSize;
        public int tileY;
        public int tileX;

        internal DarkTileClosure(DarkCandidateTileCache cache, string darkId, int tileSize, int tileY, int tileX)
        {
            this.cache = cache;
            this.darkId = darkId;
            this.tileSize = tileSize;
            this.tileY = tileY;
            this.tileX = tileX;
        }

        /// <summary>
        /// The constructor takes tileY before tileX, while build receives tileX before tileY, so
        /// the positions here decide which coordinate reaches each build parameter.
        /// </summary>
        public override byte[] Invoke(Unit unitVar) => cache.build(darkId, tileSize, tileX, tileY);
    }

    internal sealed class DarkTileLazyFactory
    {
        public DarkCandidateTileCache cache;
        public string darkId;
        public int tileSize;
        public int tileY;
        public int tileX;

        public DarkTileLazyFactory(DarkCandidateTileCache cache, string darkId, int tileSize, int tileY, int tileX)
        {
            this.cache = cache;
            this.darkId = darkId;
            this.tileSize = tileSize;
            this.tileY = tileY;
            this.tileX = tileX;
        }

        /// <summary>
        /// The result is built only from the captured cache, id, size and coordinates; the cache
        /// build runs on the first read of the Lazy value's Value, not when this method returns.
        /// </summary>
        internal Lazy<byte[]> Invoke((string, int, int) key) =>
            LazyExtensions.Create<byte[]>(new DarkTileClosure(cache, darkId, tileSize, tileY, tileX));
    }

    internal sealed class MasterHealthFormatter : FSharpFunc<CalibrationMasterHealthDto, string>
    {
        public override string Invoke(CalibrationMasterHealthDto h) => $"{h.Slot} {h.Id} ({h.Status})";

        internal static readonly MasterHealthFormatter Instance = new();
    }

    internal sealed class NormalizationStatsFactory : FSharpFunc<ArtifactRecord, NormalizationStats>
    {
        /// <summary>
        /// Builds a NormalizationStats from the record's bxc and bxe fields, passed in that order
        /// to its constructor.
        /// </summary>
        public override NormalizationStats Invoke(ArtifactRecord r) => new NormalizationStats(r.bxc, r.bxe);

        internal static readonly NormalizationStatsFactory Instance = new();
    }

    internal sealed class AlignedSourceIdSelector : FSharpFunc<AlignedSource, string>
    {
        /// <summary>
        /// Maps an aligned source to the bux field of its underlying record, the same field that
        /// RecordIdMatcher compares.
        /// </summary>
        public override string Invoke(AlignedSource s) => s.Record.bux;

        internal static readonly AlignedSourceIdSelector Instance = new();
    }

    /// <summary>
    /// Derives from OptimizedClosures.FSharpFunc so F# code can apply both arguments in one call
    /// instead of through a curried chain; for example, 2.0 and 3.5 give 7.0.
    /// </summary>
    internal sealed class DoubleMultiplier : OptimizedClosures.FSharpFunc<double, double, double>
    {
        public override double Invoke(double x, double y) => x * y;

        internal static readonly DoubleMultiplier Instance = new();
    }

    internal sealed class OptionalStringIdentity : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
    {
        /// <summary>
        /// Returns its argument unchanged, so an F# choose or collect over options keeps each Some
        /// value and drops each None.
        /// </summary>
        public override FSharpOption<string> Invoke(FSharpOption<string> x) => x;

        internal static readonly OptionalStringIdentity Instance = new();
    }

    internal sealed class AlignedSourceOptionalTexts : FSharpFunc<AlignedSource, FSharpOption<string>[]>
    {
        /// <summary>
        /// The array always has three entries, in the order DarkId, FlatId, BiasId, and any of them
        /// may be None when the source's spec has no such id.
        /// </summary>
        public override FSharpOption<string>[] Invoke(AlignedSource s) =>
            new FSharpOption<string>[] { s.spec.DarkId, s.spec.FlatId, s.spec.BiasId };

        internal static readonly AlignedSourceOptionalTexts Instance = new();
    }

    /// <summary>
    /// Holds the id to look for so the predicate can be passed to an F# filter or find over
    /// ArtifactRecord collections.
    /// </summary>
    internal sealed class RecordIdMatcher : FSharpFunc<ArtifactRecord, bool>
    {
        public string mid;

        internal RecordIdMatcher(string mid)
        {
            this.mid = mid;
        }

        /// <summary>
        /// The static string.Equals is an ordinal, case-sensitive comparison that accepts null on
        /// either side, so a null bux matches only a null mid.
        /// </summary>
        public override bool Invoke(ArtifactRecord m) => string.Equals(m.bux, mid);
    }

    /// <summary>
    /// Pre-binds the tile service, reference size, star lookup and master lookup so that only the
    /// AlignedSource varies from call to call.
    /// </summary>
    internal sealed class ReferenceDataProvider : FSharpFunc<AlignedSource, Tuple<double[], double[], int[]>>
    {
        public TileService tiles;
        public int refW;
        public int refH;
        public FSharpFunc<string, DetectedStar[]> starsFor;
        public FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1;

        internal ReferenceDataProvider(TileService tiles, int refW, int refH, FSharpFunc<string, DetectedStar[]> starsFor, FSharpFunc<FSharpOption<string>, FSharpOption<double[]>> masterL1)
        {
            this.tiles = tiles;
            this.refW = refW;
            this.refH = refH;
            this.starsFor = starsFor;
            this.masterL1 = masterL1;
        }

        /// <summary>
        /// Delegates to AlignedIntegration.l1CellStats and returns its triple unchanged; refW and
        /// refH are passed in the order that function takes them, not the order the fields are
        /// declared in.
        /// </summary>
        public override Tuple<double[], double[], int[]> Invoke(AlignedSource s) =>
            AlignedIntegration.l1CellStats(tiles, starsFor, masterL1, refW, refH, s);
    }
}
