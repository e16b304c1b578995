using System;
using System.Collections;
using Microsoft.FSharp.Core;
using ArtifactComparers = global::Alignment.Helpers.ArtifactComparers;

namespace FensaTor.Desktop
{
// ArtifactRecord's ordering, in its own part: the field chain lives in ArtifactComparers.ArtifactRecordOrdering and
// ArtifactComparers, which also hold the catalogue's module values.
public sealed partial class ArtifactRecord : IComparable, IStructuralComparable
{
    /// <summary>
    /// Structural order in field order: bux, buy, buz and bva here, then bvb to bwk
    /// (ArtifactComparers.ArtifactRecordOrdering) and bwl to bxu (ArtifactComparers); the first difference decides.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var o = (ArtifactRecord)obj;
        int n = string.CompareOrdinal(bux, o.bux);
        if (n != 0) return n;
        n = string.CompareOrdinal(buy, o.buy);
        if (n != 0) return n;
        n = buz.CompareTo(o.buz);
        if (n != 0) return n;
        n = DateTime.Compare(bva, o.bva);
        if (n < 0) return n;
        return ArtifactComparers.CompareCaptureTimeAndPaths(comp, this, o, n, null);
    }

    public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
}
}
