using System;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// Telemetry for one tile-cache eviction pass (the hook ComparisonHelpers.EvictionHandler →
    /// Program.TrackEviction): when it ran, what it removed and what the cache still holds.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class EvictionEvent
    {
        public EvictionEvent(DateTime at, int filesRemoved, long bytesFreed, long bytesLeft)
        {
            At = at;
            FilesRemoved = filesRemoved;
            BytesFreed = bytesFreed;
            BytesLeft = bytesLeft;
        }

        public DateTime At { get; }
        public int FilesRemoved { get; }
        public long BytesFreed { get; }
        public long BytesLeft { get; }
    }
}
