using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// F# callers must write CalibrationSpecModule.raw rather than bare raw.
    /// </summary>
    [Microsoft.FSharp.Core.RequireQualifiedAccess]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class CalibrationSpecModule
    {
        /// <summary>
        /// No masters, no bias subtraction, no flat, no pedestal: frames pass through as read.
        /// (ComparisonHelpers, whose DefaultCalibration was never set, belongs to another version.)
        /// </summary>
        internal static readonly FensaTor.PreProcessing.CalibrationSpec DefaultCalibration = new FensaTor.PreProcessing.CalibrationSpec(null, null, null, false, false, 0.0, 0.0);

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FensaTor.PreProcessing.CalibrationSpec raw { get => DefaultCalibration; }
    }
}
