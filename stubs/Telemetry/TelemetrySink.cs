// STAND-IN for the telemetry service. No telemetry service is named in the code, and none can be
// reached from here, so events go to a local file instead: each event is one JSON line
// {"time":…,"name":…,"properties":{…}} appended to the file given at creation (telemetry.jsonl in
// the app-data folder). Lines are buffered as a service client would and written out by Flush.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Telemetry
{
    public sealed class TelemetrySink
    {
        private readonly object gate = new();
        private readonly StreamWriter writer;

        public TelemetrySink(string path)
        {
            writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read), new UTF8Encoding(false));
        }

        public void TrackEvent(string name, IDictionary<string, string> properties)
        {
            var line = JsonSerializer.Serialize(new { time = DateTimeOffset.UtcNow, name, properties });
            lock (gate) writer.WriteLine(line);
        }

        public void Flush()
        {
            lock (gate) writer.Flush();
        }
    }
}
