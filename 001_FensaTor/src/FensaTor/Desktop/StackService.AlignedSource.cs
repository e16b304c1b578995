using System.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

public static partial class StackService
{
    public sealed partial class AlignedSource
    {
        /// <summary> Record equality: record, transform, spec and completeness, in declaration order. </summary>
        public bool Equals(AlignedSource obj, IEqualityComparer comp) =>
            obj != null && @record.Equals(obj.@record, comp) && transform.Equals(obj.transform, comp)
            && spec.Equals(obj.spec, comp) && completeness.Equals(obj.completeness, comp);

        public bool Equals(object obj, IEqualityComparer comp) => obj is AlignedSource other && Equals(other, comp);

        public bool Equals(AlignedSource obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        public override bool Equals(object obj) => obj is AlignedSource other && Equals(other);
    }

    /// <summary> Histogram of pre-clamp values of an integration: bins of width over [lo, lo + bins·width). </summary>
    internal sealed class PreClampAccumulator
    {
        internal const double lo = -1.0;
        internal const double width = 1.0 / 1024.0;
        internal const int bins = 4096;
        internal readonly long[] counts = new long[bins];
    }
}
