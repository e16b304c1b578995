using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    public static partial class Quality
    {
        /// <summary>
        /// Maps one metric column onto 0..1 (1 best) over the cohort's present values; a column
        /// with no values scores 1.0 for every frame.
        /// </summary>
        public static FSharpFunc<FSharpOption<double>, double> normalizer(bool lowerIsBetter, FSharpOption<double>[] raw)
        {
            double[] present = ArrayModule.Choose<FSharpOption<double>, double>(OptionIdentity.Identity, raw);
            if (present.Length == 0)
            {
                return ConstantOneNormalizer.Instance;
            }
            return CreateRangeNormalizer(lowerIsBetter, present, null);
        }

        /// <summary>
        /// Combine weight of a frame from its 0..1 score: the floor for the worst frame, 1.0 for
        /// the best, linear between. With floor 0.2, q = 0.5 gives 0.6.
        /// </summary>
        public static double scoreToWeight(double floor, double q)
        {
            double c = q < 0.0 ? 0.0 : q > 1.0 ? 1.0 : q;
            return floor + (1.0 - floor) * c;
        }
    }
}
