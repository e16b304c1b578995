// Telemetry event records that the program builds itself (F# records rendered as C#).
using System;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
/// <summary>
/// Timings of one stacked output tile, handed by StackService through ComputeGovernor.RecordStackTile
/// to the telemetry sink. Times are milliseconds; fields the stack runner does not measure stay 0,
/// empty or false.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class StackTileEvent
{
    public DateTime At { get; }
    public int TileX { get; }
    public int TileY { get; }
    public int Sources { get; }
    public long GatherMs { get; }
    public long CombineMs { get; }
    public long WaitMs { get; }
    public string ResultId { get; }
    public string Kind { get; }
    public string Error { get; }
    public bool FromCache { get; }
    public bool Cancelled { get; }
    public long WriteMs { get; }
    public long Bytes { get; }
    public long DecodeMs { get; }
    public long CalibrateMs { get; }
    public long NormalizeMs { get; }
    public double MemoryLoad { get; }
    public long RejectMs { get; }
    public long RejectedPixels { get; }
    public long Rows { get; }
    public long Chunks { get; }
    public long PeakBytes { get; }
    public long GovernorWaitMs { get; }
    public bool Final { get; }

    public StackTileEvent(DateTime at, int tileX, int tileY, int sources, long gatherMs, long combineMs, long waitMs, string resultId, string kind, string error, bool fromCache, bool cancelled, long writeMs, long bytes, long decodeMs, long calibrateMs, long normalizeMs, double memoryLoad, long rejectMs, long rejectedPixels, long rows, long chunks, long peakBytes, long governorWaitMs, bool final)
    {
        At = at; TileX = tileX; TileY = tileY; Sources = sources; GatherMs = gatherMs; CombineMs = combineMs; WaitMs = waitMs; ResultId = resultId; Kind = kind; Error = error;
        FromCache = fromCache; Cancelled = cancelled; WriteMs = writeMs; Bytes = bytes; DecodeMs = decodeMs; CalibrateMs = calibrateMs; NormalizeMs = normalizeMs; MemoryLoad = memoryLoad;
        RejectMs = rejectMs; RejectedPixels = rejectedPixels; Rows = rows; Chunks = chunks; PeakBytes = peakBytes; GovernorWaitMs = governorWaitMs; Final = final;
    }
}
}
