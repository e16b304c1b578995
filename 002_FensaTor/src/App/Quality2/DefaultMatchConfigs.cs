/*
 * Holds the shared default settings for spatial matching: one RANSAC configuration and one
 * expanding-match configuration, both built once in the static constructor and stored in readonly
 * fields.
 */
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace App.Quality2
{
    static class DefaultMatchConfigs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::FensaTor.PreProcessing.SpatialMatch.RansacConfig RansacDefaults;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly global::FensaTor.PreProcessing.SpatialMatch.ExpandingMatchConfig ExpandingDefaults;

        /// <summary>
        /// Unlike the two configurations, this field is writable, and it starts at zero because
        /// nothing here assigns it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int DefaultIndex;

        static DefaultMatchConfigs()
        {
            RansacDefaults = new global::FensaTor.PreProcessing.SpatialMatch.RansacConfig(500, 3, 2.0, 0.3, 0.0, double.PositiveInfinity);
            // The nested RANSAC option is the library's defaultRansacConfig wrapped as an F# Some,
            // not the RansacDefaults field built just above.
            ExpandingDefaults = new global::FensaTor.PreProcessing.SpatialMatch.ExpandingMatchConfig(12, global::FensaTor.PreProcessing.SpatialMatch.AnchorDistribution.Center, 0.6, 0.05, 2, 30.0, 6, FSharpOption<global::FensaTor.PreProcessing.SpatialMatch.RansacConfig>.Some(global::FensaTor.PreProcessing.SpatialMatch.defaultRansacConfig), 1, 0.5, 0.0, double.PositiveInfinity);
        }
    }
}
