using System.Collections;
using Microsoft.FSharp.Core;
using FensaTor.Desktop;

namespace Alignment.Helpers
{
    internal static partial class ArtifactComparers
    {
        /// <summary>
        /// Joins the comparer-taking head of the ArtifactRecord ordering (ArtifactComparers.ArtifactRecordOrdering, bvb
        /// to bwk) to its tail from bwl on (CompareRecordGeometry and the methods it leads to): a
        /// positive n decides, otherwise the tail fields do.
        /// </summary>
        internal static int CompareRangesAndDates(IComparer comp, ArtifactRecord @this, ArtifactRecord obj, int n, Unit unitVar) =>
            CompareRecordGeometry(@this, obj, n, unitVar);
    }
}
