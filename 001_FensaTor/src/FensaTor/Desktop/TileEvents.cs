using System;

namespace FensaTor.Desktop
{
    /// <summary>One star detection run of the tile service (telemetry "Detection").</summary>
    [Serializable]
    public sealed class DetectionEvent
    {
        public string ArtifactId { get; }
        public DateTime Start { get; }
        public long ElapsedMs { get; }
        public int Candidates { get; }
        public int Accepted { get; }

        public DetectionEvent(string artifactId, DateTime start, long elapsedMs, int candidates, int accepted)
        {
            ArtifactId = artifactId;
            Start = start;
            ElapsedMs = elapsedMs;
            Candidates = candidates;
            Accepted = accepted;
        }
    }

    /// <summary>
    /// One tile build (telemetry "Build"): outcome "built", "fresh", "failed" or "shed" (dropped
    /// from a lane), the step timings, the frame's cached bytes and the time it waited in the queue.
    /// </summary>
    [Serializable]
    public sealed class BuildEvent
    {
        public string ArtifactId { get; }
        public int Lane { get; }
        public string Outcome { get; }
        public long DecodeMs { get; }
        public long TileMs { get; }
        public long WriteMs { get; }
        public long DetectMs { get; }
        public long Bytes { get; }
        public int QueuedMs { get; }
        public DateTime At { get; }

        public BuildEvent(string artifactId, int lane, string outcome, long decodeMs, long tileMs, long writeMs, long detectMs,
                          long bytes, int queuedMs, DateTime at)
        {
            ArtifactId = artifactId;
            Lane = lane;
            Outcome = outcome;
            DecodeMs = decodeMs;
            TileMs = tileMs;
            WriteMs = writeMs;
            DetectMs = detectMs;
            Bytes = bytes;
            QueuedMs = queuedMs;
            At = at;
        }
    }
}
