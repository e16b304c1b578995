using System;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
    /// <summary>Memory budget of the pre-processing caches.</summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class PreProcessingMemoryLimiter
    {
        /// <summary>Memory the runtime may use on this machine (or under its container limit), in bytes.</summary>
        public static long getAvailableMemoryBytes => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
    }
}
