/*
 * Maps a CalibrationCompleteness value to its wire string by switching on its Tag.
 */
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    /// <summary>
    /// Wire-name projection for <see cref="CalibrationCompleteness"/>.
    /// </summary>
    [RequireQualifiedAccess]
    public static class CalibrationCompletenessModule
    {
        public static string wire(CalibrationCompleteness completeness)
        {
            switch (completeness.Tag)
            {
                case CalibrationCompleteness.Tags.FlatMissing:
                    return "flatMissing";
                case CalibrationCompleteness.Tags.FlatSuspect:
                    return "flatSuspect";
                // Any tag other than the two flat cases yields "full", so a newly added case would
                // be reported as full unless it gets its own branch here.
                default:
                    return "full";
            }
        }
    }
}
