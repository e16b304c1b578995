using System.Collections.Generic;
using System.Text.Json;
using Telemetry;

namespace FensaTor.Desktop
{
    public static partial class Routes
    {
        /// <summary>
        /// The telemetry sink, set by Main once the app-data folder is known; until then (and in
        /// code run without Main) events are dropped.
        /// </summary>
        internal static TelemetrySink telemetry;

        /// <summary> Sends one event: its public properties become the event's properties. </summary>
        internal static void trackEvent(string name, object ev)
        {
            var sink = telemetry;
            if (sink == null) return;
            var props = new Dictionary<string, string>();
            foreach (var p in ev.GetType().GetProperties())
            {
                var v = p.GetValue(ev);
                props[p.Name] = v as string ?? JsonSerializer.Serialize(v);
            }
            sink.TrackEvent(name, props);
        }

        internal static void trackUpdateEvent(string evt, string appVersion, string target, string detail) =>
            trackEvent("Update", new { evt, appVersion, target, detail });

        internal static void flushTelemetry() => telemetry?.Flush();
    }
}
