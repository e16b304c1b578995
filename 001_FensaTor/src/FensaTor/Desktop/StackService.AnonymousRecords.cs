// F# anonymous records of the stacking code, rendered as generic classes in the global namespace
// (as QueueSnapshot): only the shapes the stacking files name.

/// <summary> Id, file name and light-level sigma/median of a normalization reference member. </summary>
public sealed class ArtifactSummary<TId, TName, TSigma, TMedian>
{
    public ArtifactSummary(TId id, TName fileName, TSigma sigmaLightLevel, TMedian medianLightLevel)
    {
        Id = id; FileName = fileName; SigmaLightLevel = sigmaLightLevel; MedianLightLevel = medianLightLevel;
    }

    public TId Id { get; }
    public TName FileName { get; }
    public TSigma SigmaLightLevel { get; }
    public TMedian MedianLightLevel { get; }
}

/// <summary> How many aligned sources miss a flat, are otherwise incomplete, are fully calibrated; mixed or not. </summary>
public sealed class CompletenessComposition<TFlatMissing, TOther, TFull, TMixed>
{
    public CompletenessComposition(TFlatMissing flatMissing, TOther other, TFull fullyCalibrated, TMixed mixed)
    {
        FlatMissing = flatMissing; Other = other; FullyCalibrated = fullyCalibrated; Mixed = mixed;
    }

    public TFlatMissing FlatMissing { get; }
    public TOther Other { get; }
    public TFull FullyCalibrated { get; }
    public TMixed Mixed { get; }
}

/// <summary> The denoise settings a tile was integrated with. </summary>
public sealed class DenoiseTriple<T1, T2, T3>
{
    public DenoiseTriple(T1 item1, T2 item2, T3 item3) { Item1 = item1; Item2 = item2; Item3 = item3; }

    public T1 Item1 { get; }
    public T2 Item2 { get; }
    public T3 Item3 { get; }
}

/// <summary> A localized-normalization field: samples, grid side, weights. </summary>
public sealed class NormFieldSpec<T1, T2, T3>
{
    public NormFieldSpec(T1 item1, T2 item2, T3 item3) { Item1 = item1; Item2 = item2; Item3 = item3; }

    public T1 Item1 { get; }
    public T2 Item2 { get; }
    public T3 Item3 { get; }
}
