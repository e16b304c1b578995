/*
 * Keeps the rig-log events dated after the earlier of two nights and up to the later one, in
 * whichever order the nights are passed.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop {
    public static class CalibrationEpoch {
        public static FSharpList<DateTime> crossingEvents(FSharpList<DateTime> events, DateTime flatNight, DateTime lightNight) {
            var startRaw = flatNight.Date;
            var otherDate = lightNight.Date;
            DateTime start = startRaw < otherDate ? startRaw : otherDate;
            var endRaw = flatNight.Date;
            otherDate = lightNight.Date;
            // Dates are put in order, so a flat night on day 5 and a light night on day 3 give
            // start day 3 and end day 5.
            DateTime end = endRaw < otherDate ? otherDate : endRaw;
            return ListModule.Filter(Pred(start, end), events);
        }

        /// <summary>
        /// True when a rig-log event falls between the two nights (see crossingEvents).
        /// </summary>
        public static bool crosses(FSharpList<DateTime> events, DateTime flatNight, DateTime lightNight) =>
            !crossingEvents(events, flatNight, lightNight).IsEmpty;

        /// <summary>
        /// The start date is excluded and the end date included, so two nights on the same date
        /// match no event.
        /// </summary>
        private static FSharpFunc<DateTime, bool> Pred(DateTime lo, DateTime hi) =>
            FSharpFunc<DateTime, bool>.FromConverter(e => e.Date > lo && e.Date.Date <= hi);
    }
}
