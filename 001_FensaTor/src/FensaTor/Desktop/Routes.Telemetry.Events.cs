/*
 * Sends each diagnostic record through `trackEvent` under a fixed event name, which turns the
 * record's public properties into event properties.
 */
namespace FensaTor.Desktop
{
    public static partial class Routes
    {
        // Each event record goes to the sink under its own name.
        internal static void trackCatalogDelta(CatalogDeltaDiagnostic d) => trackEvent("CatalogDelta", d);

        internal static void trackClassificationError(ClassificationErrorDiagnostic d) => trackEvent("ClassificationError", d);

        internal static void trackScanRun(ScanRunTelemetry d) => trackEvent("ScanRun", d);

        internal static void trackDetection(DetectionEvent ev) => trackEvent("Detection", ev);

        internal static void trackEviction(EvictionEvent ev) => trackEvent("Eviction", ev);

        internal static void trackStackTile(StackTileEvent ev) => trackEvent("StackTile", ev);

        internal static void trackBuildEvent(BuildEvent ev) => trackEvent("Build", ev);
    }
}
