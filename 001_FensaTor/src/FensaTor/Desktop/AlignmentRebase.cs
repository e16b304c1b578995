using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

[CompilationMapping(SourceConstructFlags.Module)]
public static class AlignmentRebase
{
    /// <summary> Equipment groups match when both are unassigned or both name the same group. </summary>
    public static bool egMatches(FSharpOption<string> a, FSharpOption<string> b) =>
        a == null ? b == null : b != null && string.Equals(a.Value, b.Value);
}
