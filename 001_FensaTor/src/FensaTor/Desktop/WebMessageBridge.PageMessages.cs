namespace FensaTor.Desktop;

using System;
using System.Diagnostics;
using System.Text.Json;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Core;

public static partial class WebMessageBridge {
  /// <summary>The "type" of a page message, or None when the message is not a JSON object with a string type.</summary>
  internal static FSharpOption<string> tryReadType(string raw) {
    try {
      using var doc = JsonDocument.Parse(raw);
      return doc.RootElement.ValueKind == JsonValueKind.Object
          && doc.RootElement.TryGetProperty("type", out var t) && t.ValueKind == JsonValueKind.String
        ? FSharpOption<string>.Some(t.GetString())
        : null;
    } catch (JsonException) {
      return null;
    }
  }

  /// <summary>Opens the address in the message's "url" with the system's default handler.</summary>
  internal static void openDocs(ILogger logger, string raw, Unit _) {
    try {
      using var doc = JsonDocument.Parse(raw);
      var url = doc.RootElement.GetProperty("url").GetString();
      Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
    } catch (Exception ex) {
      logger.LogWarning(ex, "Opening the documentation failed.");
    }
  }

  internal sealed partial class CatalogDeltaHandler {
    /// <summary>Quiet period after the last delta before the batch is flushed.</summary>
    internal const int FlushDelayMs = 250;

    /// <summary>Queues the delta and (re)arms the flush timer for one firing.</summary>
    public override Unit Invoke(CatalogDelta delta, DeltaOrigin origin) {
      pendingDeltas.Enqueue(DescribeDelta(delta, origin));
      lock (sendGate) {
        try { pingTimer.Change(FlushDelayMs, Timeout.Infinite); }
        catch (ObjectDisposedException) { }
      }
      return null;
    }
  }
}
