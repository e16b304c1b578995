using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Alignment.Helpers;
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
        /// Each read returns ComparisonHelpers.DefaultCalibration directly; this module caches
        /// nothing of its own.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FensaTor.PreProcessing.CalibrationSpec raw { get => Catalogs.ComparisonHelpers.DefaultCalibration; }
    }
}
