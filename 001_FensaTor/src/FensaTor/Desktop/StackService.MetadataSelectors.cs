/*
 * Defines FSharpFunc subclasses that can be handed to FSharp.Core list, array and option
 * functions, plus the shared state of a surface cache and a few grid constants. RoleBatchMapper
 * turns one (role, ids) pair into rows by mapping CatalogRoleLookup over the ids, so each row
 * carries the role, the id and the catalog path looked up for it. The record selectors each read
 * one optional field of an ArtifactRecord. The predicates and the formatter test or print dates,
 * counts and doubles. Classes without parameters keep one static Instance for reuse, while
 * parameterized ones keep their arguments in public fields set once by the constructor.
 * LabSurfaceCache exposes a lock object, an entry list and a task dictionary that it takes from
 * u.ac.Desktop.StackService when the type initializes.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SurfaceSet = System.Tuple<
    FensaTor.PreProcessing.LocalSurface.Surface[],
    FensaTor.PreProcessing.LocalSurface.Surface[],
    FensaTor.PreProcessing.LocalSurface.Surface[],
    FensaTor.PreProcessing.LocalSurface.Surface,
    FensaTor.PreProcessing.LocalSurface.Surface>;

namespace FensaTor.Desktop;

public static partial class StackService
{
    /// <summary>Pairs a role and an id with the catalog path the id resolves to.</summary>
    internal sealed partial class CatalogRoleLookup : FSharpFunc<string, Tuple<string, string, FSharpOption<string>>>
    {
        /// <summary>
        /// Called once per id by RoleBatchMapper; the role and catalog stay the same across calls
        /// while the id varies.
        /// </summary>
        public override Tuple<string, string, FSharpOption<string>> Invoke(string id)
        {
            // The path slot is whatever TryArtifactPath gives for this catalog and id, so an id
            // with no path still yields a row rather than being dropped.
            return new Tuple<string, string, FSharpOption<string>>(role, id, TryArtifactPath(catalog, id));
        }
    }

    /// <summary>Expands one (role, ids) batch into (role, id, path) rows.</summary>
    internal sealed class RoleBatchMapper : FSharpFunc<Tuple<string, string[]>, FSharpList<Tuple<string, string, FSharpOption<string>>>>
    {
        /// <summary>
        /// Held here and passed to a new CatalogRoleLookup on every Invoke, so one mapper can serve
        /// many batches against the same catalog.
        /// </summary>
        public Catalog catalog;

        internal RoleBatchMapper(Catalog catalog)
        {
            this.catalog = catalog;
        }

        /// <summary>
        /// The output keeps the order of the ids and has exactly one row per id: an empty id array
        /// gives an empty list, and a repeated id gives repeated rows, each with its own lookup.
        /// </summary>
        public override FSharpList<Tuple<string, string, FSharpOption<string>>> Invoke(Tuple<string, string[]> tupledArg)
        {
            string role = tupledArg.Item1;
            string[] ids = tupledArg.Item2;
            // The array is turned into an F# list first because ListModule.Map works on
            // FSharpList, and the result must be a list to match this function's return type.
            return ListModule.Map<string, Tuple<string, string, FSharpOption<string>>>(
                new CatalogRoleLookup(catalog, role),
                ArrayModule.ToList(ids));
        }
    }

    /// <summary>The calendar date of an aligned source's observation, if known.</summary>
    internal sealed class AlignedSourceNightSelector : FSharpFunc<AlignedSource, FSharpOption<DateTime>>
    {
        internal AlignedSourceNightSelector()
        {
        }

        /// <summary>
        /// In FSharp.Core an option's None is represented by null, which is why the check below is
        /// a plain null test.
        /// </summary>
        public override FSharpOption<DateTime> Invoke(AlignedSource s)
        {
            FSharpOption<DateTime> observed = s.Record.bvm;
            if (observed == null)
            {
                return null;
            }
            // Date drops only the time of day and keeps the Kind, so an observation at 23:40 maps
            // to midnight of that same day, not the next one.
            return FSharpOption<DateTime>.Some(observed.Value.Date);
        }

        /// <summary>
        /// Holds no state, so this one shared instance can be reused by any caller.
        /// </summary>
        internal static readonly AlignedSourceNightSelector Instance = new AlignedSourceNightSelector();
    }

    /// <summary>True when the date part lies within [lo, hi].</summary>
    internal sealed class DateInRangePredicate : FSharpFunc<DateTime, bool>
    {
        /// <summary>
        /// lo and hi are used exactly as given and are not cut back to midnight, unlike the value
        /// under test.
        /// </summary>
        public DateTime lo;
        public DateTime hi;

        internal DateInRangePredicate(DateTime lo, DateTime hi)
        {
            this.lo = lo;
            this.hi = hi;
        }

        /// <summary>
        /// Both ends are inclusive. Since only e is truncated, a lo with a time of day shuts out
        /// its own day: with lo at 06:00 on day D, a value at noon on D becomes midnight of D,
        /// which is below lo, so the test fails. A hi with a time of day still admits its own day.
        /// If lo is later than hi, nothing passes.
        /// </summary>
        public override bool Invoke(DateTime e)
        {
            return e.Date >= lo && e.Date <= hi;
        }
    }

    /// <summary>"1 label" or "n labels".</summary>
    internal sealed class CountLabelFormatter : FSharpFunc<Tuple<string, int>, string>
    {
        internal CountLabelFormatter()
        {
        }

        /// <summary>
        /// The label is pluralised only by adding a single "s".
        /// </summary>
        public override string Invoke(Tuple<string, int> tupledArg)
        {
            string label = tupledArg.Item1;
            int count = tupledArg.Item2;
            // Only exactly 1 takes the singular form: 0 gives "0 labels", 3 gives "3 labels" and
            // -1 gives "-1 labels".
            if (count == 1)
            {
                return "1 " + label;
            }
            return $"{count} {label}s";
        }

        internal static readonly CountLabelFormatter Instance = new CountLabelFormatter();
    }

    /// <summary>
    /// Keeps (label, count) pairs whose count is above zero; the label is ignored, and zero or
    /// negative counts are rejected. Filtering with it before CountLabelFormatter keeps "0 labels"
    /// entries out of the output.
    /// </summary>
    internal sealed class PositiveCountPredicate : FSharpFunc<Tuple<string, int>, bool>
    {
        internal PositiveCountPredicate()
        {
        }

        public override bool Invoke(Tuple<string, int> tupledArg)
        {
            return tupledArg.Item2 > 0;
        }

        internal static readonly PositiveCountPredicate Instance = new PositiveCountPredicate();
    }

    internal sealed class NegativeValuePredicate : FSharpFunc<double, bool>
    {
        internal NegativeValuePredicate()
        {
        }

        /// <summary>
        /// NaN fails this test because any comparison with NaN is false, and -0.0 fails too because
        /// it equals 0.
        /// </summary>
        public override bool Invoke(double v)
        {
            return v < 0d;
        }

        internal static readonly NegativeValuePredicate Instance = new NegativeValuePredicate();
    }

    /// <summary>
    /// Hands each sample array straight to Tiling.toUint16BytesF32; whatever that function does
    /// with size or range is what this produces.
    /// </summary>
    internal sealed class SamplesToUint16BytesConverter : FSharpFunc<float[], byte[]>
    {
        internal SamplesToUint16BytesConverter()
        {
        }

        public override byte[] Invoke(float[] samples)
        {
            return FensaTor.PreProcessing.Tiling.toUint16BytesF32(samples);
        }

        internal static readonly SamplesToUint16BytesConverter Instance = new SamplesToUint16BytesConverter();
    }

    /// <summary>
    /// Does the same call as SamplesToUint16BytesConverter, so the output for any input is the same
    /// for both.
    /// </summary>
    internal sealed class SamplesToUint16BytesEncoder : FSharpFunc<float[], byte[]>
    {
        internal SamplesToUint16BytesEncoder()
        {
        }

        public override byte[] Invoke(float[] samples)
        {
            return FensaTor.PreProcessing.Tiling.toUint16BytesF32(samples);
        }

        internal static readonly SamplesToUint16BytesEncoder Instance = new SamplesToUint16BytesEncoder();
    }

    /// <summary>
    /// Every Record…Selector below returns one option field of the record unchanged, so the result
    /// is null (None) when that field has no value. The number in each class name does not relate
    /// to the field it reads.
    /// </summary>
    internal sealed class RecordDoubleSelector01 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector01() { }
        /// <summary>
        /// Reads bvl.
        /// </summary>
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvl;
        internal static readonly RecordDoubleSelector01 Instance = new RecordDoubleSelector01();
    }

    internal sealed class RecordDateSelector01 : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
    {
        internal RecordDateSelector01() { }
        /// <summary>
        /// Reads bvb, with any time of day left as stored.
        /// </summary>
        public override FSharpOption<DateTime> Invoke(ArtifactRecord r) => r.bvb;
        internal static readonly RecordDateSelector01 Instance = new RecordDateSelector01();
    }

    internal sealed class RecordStringSelector01 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector01() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvo;
        internal static readonly RecordStringSelector01 Instance = new RecordStringSelector01();
    }

    internal sealed class RecordStringSelector02 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector02() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvn;
        internal static readonly RecordStringSelector02 Instance = new RecordStringSelector02();
    }

    internal sealed class RecordDoubleSelector02 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector02() { }
        /// <summary>
        /// Reads bvw; RecordDoubleSelector03 to 05 read bvx, bvz and bvv in the same way.
        /// </summary>
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvw;
        internal static readonly RecordDoubleSelector02 Instance = new RecordDoubleSelector02();
    }

    internal sealed class RecordDoubleSelector03 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector03() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvx;
        internal static readonly RecordDoubleSelector03 Instance = new RecordDoubleSelector03();
    }

    internal sealed class RecordDoubleSelector04 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector04() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvz;
        internal static readonly RecordDoubleSelector04 Instance = new RecordDoubleSelector04();
    }

    internal sealed class RecordDoubleSelector05 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector05() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvv;
        internal static readonly RecordDoubleSelector05 Instance = new RecordDoubleSelector05();
    }

    internal sealed class RecordStringSelector03 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector03() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvu;
        internal static readonly RecordStringSelector03 Instance = new RecordStringSelector03();
    }

    internal sealed class RecordStringSelector04 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector04() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvt;
        internal static readonly RecordStringSelector04 Instance = new RecordStringSelector04();
    }

    internal sealed class RecordDoubleSelector06 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector06() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvp;
        internal static readonly RecordDoubleSelector06 Instance = new RecordDoubleSelector06();
    }

    internal sealed class RecordDoubleSelector07 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector07() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bvq;
        internal static readonly RecordDoubleSelector07 Instance = new RecordDoubleSelector07();
    }

    internal sealed class RecordDoubleSelector08 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector08() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwd;
        internal static readonly RecordDoubleSelector08 Instance = new RecordDoubleSelector08();
    }

    internal sealed class RecordStringSelector05 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector05() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvd;
        internal static readonly RecordStringSelector05 Instance = new RecordStringSelector05();
    }

    internal sealed class RecordDoubleSelector09 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector09() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bwm;
        internal static readonly RecordDoubleSelector09 Instance = new RecordDoubleSelector09();
    }

    internal sealed class RecordIntSelector01 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        internal RecordIntSelector01() { }
        /// <summary>
        /// Reads bvh; RecordIntSelector02 reads bvi.
        /// </summary>
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bvh;
        internal static readonly RecordIntSelector01 Instance = new RecordIntSelector01();
    }

    internal sealed class RecordIntSelector02 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        internal RecordIntSelector02() { }
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bvi;
        internal static readonly RecordIntSelector02 Instance = new RecordIntSelector02();
    }

    internal sealed class RecordStringSelector06 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector06() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bwc;
        internal static readonly RecordStringSelector06 Instance = new RecordStringSelector06();
    }

    internal sealed class RecordDoubleSelector10 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector10() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bxn;
        internal static readonly RecordDoubleSelector10 Instance = new RecordDoubleSelector10();
    }

    internal sealed class RecordDoubleSelector11 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector11() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bxk;
        internal static readonly RecordDoubleSelector11 Instance = new RecordDoubleSelector11();
    }

    internal sealed class RecordStringSelector07 : FSharpFunc<ArtifactRecord, FSharpOption<string>>
    {
        internal RecordStringSelector07() { }
        public override FSharpOption<string> Invoke(ArtifactRecord r) => r.bvg;
        internal static readonly RecordStringSelector07 Instance = new RecordStringSelector07();
    }

    internal sealed class RecordDoubleSelector12 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector12() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bxm;
        internal static readonly RecordDoubleSelector12 Instance = new RecordDoubleSelector12();
    }

    internal sealed class RecordIntSelector03 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        internal RecordIntSelector03() { }
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bxj;
        internal static readonly RecordIntSelector03 Instance = new RecordIntSelector03();
    }

    internal sealed class RecordIntSelector04 : FSharpFunc<ArtifactRecord, FSharpOption<int>>
    {
        internal RecordIntSelector04() { }
        public override FSharpOption<int> Invoke(ArtifactRecord r) => r.bwa;
        internal static readonly RecordIntSelector04 Instance = new RecordIntSelector04();
    }

    internal sealed class RecordDoubleSelector13 : FSharpFunc<ArtifactRecord, FSharpOption<double>>
    {
        internal RecordDoubleSelector13() { }
        public override FSharpOption<double> Invoke(ArtifactRecord r) => r.bxb;
        internal static readonly RecordDoubleSelector13 Instance = new RecordDoubleSelector13();
    }

    internal sealed class RecordDateSelector02 : FSharpFunc<ArtifactRecord, FSharpOption<DateTime>>
    {
        internal RecordDateSelector02() { }
        /// <summary>
        /// Reads the same bvm field that AlignedSourceNightSelector reaches through
        /// AlignedSource.Record, but returns the full value with its time of day kept rather than
        /// cut to the date.
        /// </summary>
        public override FSharpOption<DateTime> Invoke(ArtifactRecord r) => r.bvm;
        internal static readonly RecordDateSelector02 Instance = new RecordDateSelector02();
    }

    /// <summary>Process-wide cache of built local surfaces, keyed by their inputs.</summary>
    internal static class LabSurfaceCache
    {
        /// <summary>
        /// Each static field grabs its object once, when this type first initializes; later reads
        /// give that same instance even if the source member would later return something else.
        /// </summary>
        private static readonly object SyncLock = u.ac.Desktop.StackService.SyncLock;

        /// <summary>
        /// Entries are (key, surface set) pairs in a List, so a lookup by key is a linear scan with
        /// one of the predicates below.
        /// </summary>
        private static readonly List<Tuple<string, SurfaceSet>> PendingSurfaces =
            u.ac.Desktop.StackService.PendingSurfaces;

        /// <summary>
        /// Keys map to Tasks, so a build that is still running can be found and awaited by key.
        /// List and Dictionary do no locking of their own, so concurrent access depends on callers
        /// locking gate.
        /// </summary>
        private static readonly Dictionary<string, Task<SurfaceSet>> SurfaceTasksByKey =
            u.ac.Desktop.StackService.SurfaceTasksByKey;

        /// <summary>
        /// The properties below return the captured objects themselves, so a change made through
        /// them is seen by anyone else holding the same list or dictionary.
        /// </summary>
        internal static object gate => SyncLock;

        internal static List<Tuple<string, SurfaceSet>> entries => PendingSurfaces;

        internal static Dictionary<string, Task<SurfaceSet>> inFlight => SurfaceTasksByKey;

        internal sealed class EntryKeyMatchPredicate : FSharpFunc<Tuple<string, SurfaceSet>, bool>
        {
            public string key;

            internal EntryKeyMatchPredicate(string key)
            {
                this.key = key;
            }

            /// <summary>
            /// string.Equals on two strings is an ordinal, case-sensitive comparison, and two null
            /// keys count as equal.
            /// </summary>
            public override bool Invoke(Tuple<string, SurfaceSet> tupledArg)
            {
                return string.Equals(tupledArg.Item1, key);
            }
        }

        internal sealed class EntryKeyEqualsPredicate : FSharpFunc<Tuple<string, SurfaceSet>, bool>
        {
            public string key;

            internal EntryKeyEqualsPredicate(string key)
            {
                this.key = key;
            }

            /// <summary>
            /// Same comparison as EntryKeyMatchPredicate: ordinal, case-sensitive, and null equal
            /// to null.
            /// </summary>
            public override bool Invoke(Tuple<string, SurfaceSet> tupledArg)
            {
                return string.Equals(tupledArg.Item1, key);
            }
        }
    }

    public static partial class AlignedIntegration
    {
        /// <summary>
        /// Public const values are copied into the calling code when it is compiled, so a change
        /// here reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const int DefaultNormalizationRefCount = 5;

        public const int LocalSurfaceCols = 8;

        public const int LocalSurfaceRows = 6;

        /// <summary>
        /// All four constants are plain compile-time integers with no check tying them together;
        /// any checks on their ranges happen in the code that reads them.
        /// </summary>
        public const int LocalSurfaceMinSamplesPerCell = 3;
    }
}
