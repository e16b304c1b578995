/*
 * Names the four 2×2 Bayer layouts as a closed set of cases with one shared static instance each,
 * and reads them from header text. tryParsePattern trims and upper-cases its input and then needs
 * an exact match with one of the four names; anything else, including null and empty input, gives
 * None. ToString maps a tag back to those same names, so its output parses back to the same
 * pattern.
 */
using System;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    /// <summary>Colour-filter-array layouts of one-shot-colour sensors.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Cfa
    {
        /// <summary>The 2×2 Bayer cell, read row by row from the top-left pixel.</summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class BayerPattern : IEquatable<BayerPattern>
        {
            /// <summary>
            /// These values also index the name array in ToString, so their order and that array's
            /// order must stay aligned.
            /// </summary>
            public static class Tags
            {
                public const int RGGB = 0;
                public const int BGGR = 1;
                public const int GRBG = 2;
                public const int GBRG = 3;
            }

            /// <summary>
            /// Tag from 0 to 3, set through the internal constructor.
            /// </summary>
            internal readonly int _tag;

            internal BayerPattern(int tag)
            {
                _tag = tag;
            }

            /// <summary>
            /// Get-only auto-properties are initialised once, so each layout is one shared
            /// instance.
            /// </summary>
            public static BayerPattern RGGB { get; } = new BayerPattern(Tags.RGGB);
            public static BayerPattern BGGR { get; } = new BayerPattern(Tags.BGGR);
            public static BayerPattern GRBG { get; } = new BayerPattern(Tags.GRBG);
            public static BayerPattern GBRG { get; } = new BayerPattern(Tags.GBRG);

            public int Tag => _tag;

            /// <summary>
            /// Indexes by tag; a tag outside 0..3 would throw IndexOutOfRangeException.
            /// </summary>
            public override string ToString() => new[] { "RGGB", "BGGR", "GRBG", "GBRG" }[_tag];

            /// <summary>
            /// Equality is by tag only; null is never equal.
            /// </summary>
            public bool Equals(BayerPattern obj) => obj != null && obj._tag == _tag;

            public override bool Equals(object obj) => Equals(obj as BayerPattern);

            public override int GetHashCode() => _tag;
        }

        /// <summary>The pattern named by a BAYERPAT-style value ("RGGB", " rggb "); None otherwise.</summary>
        public static FSharpOption<BayerPattern> tryParsePattern(string s)
        {
            // Null maps to "" so it falls to default; only surrounding whitespace is removed, so
            // "grbg\t" gives GRBG while "R G G B" gives None.
            switch (s == null ? "" : s.Trim().ToUpperInvariant())
            {
                case "RGGB": return FSharpOption<BayerPattern>.Some(BayerPattern.RGGB);
                case "BGGR": return FSharpOption<BayerPattern>.Some(BayerPattern.BGGR);
                case "GRBG": return FSharpOption<BayerPattern>.Some(BayerPattern.GRBG);
                case "GBRG": return FSharpOption<BayerPattern>.Some(BayerPattern.GBRG);
                // Null is the F# representation of None.
                default: return null;
            }
        }
    }
}
