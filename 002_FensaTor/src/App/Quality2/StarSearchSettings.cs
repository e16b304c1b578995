/*
 * Builds one shared set of candidate and acceptance parameters for star search in the static
 * constructor and exposes them as read-only statics. All three fields are hidden from debugger
 * variable views.
 */
namespace App.Quality2;

internal static class StarSearchSettings
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FensaTor.PreProcessing.Stars.CandidateParams CandidateSettings;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FensaTor.PreProcessing.Stars.AcceptanceParams AcceptanceSettings;

    /// <summary>
    /// Unlike the two settings, this is writable and starts at zero.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int ParamCounter;

    static StarSearchSettings()
    {
        // The last argument is wrapped as an F# option holding 20000, because its parameter type
        // is FSharpOption<int>.
        CandidateSettings =
            new FensaTor.PreProcessing.Stars.CandidateParams(
                3.0,
                128,
                1.0,
                25.0,
                3,
                Microsoft.FSharp.Core.FSharpOption<int>.Some(20000));
        AcceptanceSettings =
            new FensaTor.PreProcessing.Stars.AcceptanceParams(0.0, 1.5, 20.0, 0.5);
    }
}
