using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
// TargetRecord's hash, in its own part: it comes from RecordComparers, which also serves the
// stores' records.
public sealed partial class TargetRecord
{
    public override int GetHashCode() => global::Alignment.Helpers.RecordComparers.HashTargetRecord(LanguagePrimitives.GenericEqualityComparer, this, null);
}
}
