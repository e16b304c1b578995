using Microsoft.FSharp.Core;
using static FensaTor.PreProcessing.Cfa;
using FensaTor.Desktop;

namespace FensaTor.Desktop {

[RequireQualifiedAccess]
[CompilationMapping(SourceConstructFlags.Module)]
public static class CfaFrame {

    /// <summary>
    /// Returns None for non-CFA artifacts (MonoCount is set and > 1),
    /// None when the metadata is absent, None when the pattern string
    /// doesn't parse. Otherwise Some BayerPattern.
    /// </summary>
    public static FSharpOption<BayerPattern> patternOf(ArtifactRecord r) {
        // A MonoCount above 1 rules out CFA data. A MonoCount of None, 0 or 1 falls through to the
        // pattern check.
        FSharpOption<int> monoCount = r.bvj;
        bool flag;
        if (monoCount != null) {
            FSharpOption<int> v = monoCount;
            int count = v.Value;
            int n = count;
            flag = n > 1;
        }
        else {
            flag = false;
        }
        if (flag) {
            return null;
        }
        FSharpOption<string> s = r.bwc;
        if (s != null) {
            FSharpOption<string> v = s;
            string value = v.Value;
            string pattern = value;
            // A string that doesn't parse comes back from tryParsePattern as None and is returned
            // unchanged. This function adds no fallback pattern.
            return FensaTor.PreProcessing.Cfa.tryParsePattern(pattern);
        }
        return null;
    }
}
}
