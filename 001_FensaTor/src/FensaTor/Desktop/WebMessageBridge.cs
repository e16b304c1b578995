/*
 * Connects a Photino webview to native actions and to catalog change notifications. One receiver
 * handler reads each incoming message's "type" and runs the matching action: folder picker, update
 * apply or check, opening docs, or the ready signal. Catalog deltas go to a CatalogDeltaHandler
 * that shares a queue and a timer with `attach`. When the timer fires after "appReady", the queue
 * is drained, entries are grouped by kind and origin, and one "catalogChanged" message is sent.
 * The returned Bridge unsubscribes and stops the timer, and it can also push other JSON to the
 * page.
 */
namespace FensaTor.Desktop;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Photino.NET;

/// Handles webview → native message-type dispatch, and drains catalog refresh notifications to the UI after the window has signalled ready, preventing first-paint stalls.
public static partial class WebMessageBridge {
  /// <summary>Handle returned by attach; invoke its Dispose on window close to unsubscribe from catalog change notifications and stop the flush timer.</summary>
  [Serializable]
  public sealed class Bridge(FSharpFunc<Unit, Unit> dispose, FSharpFunc<string, Unit> send) {
    /// <summary>
    /// Kept as a field so the unsubscribe-and-stop closure built in `attach` can be read back
    /// through Dispose.
    /// </summary>
    internal FSharpFunc<Unit, Unit> DisposeAction = dispose;

    /// <summary>
    /// Returns the stored closure rather than running it; the caller must invoke it, passing unit.
    /// </summary>
    public FSharpFunc<Unit, Unit> Dispose => DisposeAction;

    /// <summary>Sends a ready-made JSON message to the page.</summary>
    public void SendRaw(string json) => send.Invoke(json);

    /// <summary>
    /// Uses F# "%+A" structured formatting, so the text shows the record-like layout of the
    /// captured closures.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(
      new PrintfFormat<FSharpFunc<Bridge, string>, Unit, string, string, Bridge>("%+A")).Invoke(this);
  }

  /// Registers the Photino message receiver and catalog change subscription.
  /// Returns a <see cref="Bridge"/> with a <c>Dispose</c> that should be invoked on window close.
  /// <param name="logger">Logger for folder-picker and update warnings.</param>
  /// <param name="window">The active <c>PhotinoWindow</c>; used to push messages and set state.</param>
  /// <param name="catalog">Catalog facade whose change notifications are forwarded to the webview.</param>
  /// <param name="onApplyUpdate">Invoked when the webview sends <c>{"type":"applyUpdate"}</c>.</param>
  /// <param name="onCheckUpdate">Invoked when the webview sends <c>{"type":"checkUpdate"}</c>.</param>
  public static Bridge attach(
    ILogger logger,
    PhotinoWindow window,
    Catalog catalog,
    FSharpFunc<Unit, Unit> onApplyUpdate,
    FSharpFunc<Unit, Unit> onCheckUpdate) {
    // Gates push-message delivery until the UI confirms its JS is ready.
    var windowReady = new FSharpRef<bool>(false);
    // The flush timer, made below; appReady arms it so changes queued before it follow at once.
    var flushTimer = new FSharpRef<Timer>(null);

    // Each message is dispatched only by the "type" that tryReadType extracts. Unknown types and
    // messages with no readable type fall through to the default branch and are ignored.
    window.RegisterWebMessageReceivedHandler((_, raw) => {
      switch (tryReadType(raw)) {
        case FSharpOption<string> opt when string.Equals(opt.Value, "pickFolderPath"):
          // The assignment is always overwritten, either by the picker result or by the empty
          // array in the catch block.
          string[] picks = null!;
          try { picks = window.ShowOpenFolder("Select your frames folder", null, false); }
          catch (Exception ex) {
            // A picker failure is logged and treated as a cancelled pick, so nothing is sent back
            // to the page.
            logger.LogWarning(ex, "Folder picker failed.");
            picks = Array.Empty<string>();
          }
          // An empty result (cancel) gives None from TryHead. A blank or whitespace path is also
          // dropped, so the page only receives "folderPicked" with a real path.
          switch (ArrayModule.TryHead(picks)) {
            case FSharpOption<string> o when !string.IsNullOrWhiteSpace(o.Value):
              // JsonSerializer writes the properties in declared order and escapes the path, for
              // example {"folder":"C:\\frames","type":"folderPicked"}.
              var folderJson = JsonSerializer.Serialize(new { folder = o.Value, type = "folderPicked" });
              try {
                window.SendWebMessage(folderJson);
              } catch (Exception) {
              }
              break;
          }
          break;

        case FSharpOption<string> opt when string.Equals(opt.Value, "applyUpdate"):
          // Update callbacks are isolated, so an exception only produces a warning and the
          // receiver keeps handling later messages.
          try { onApplyUpdate.Invoke(null!); }
          catch (Exception ex) { logger.LogWarning(ex, "Apply update failed."); }
          break;

        case FSharpOption<string> opt when string.Equals(opt.Value, "checkUpdate"):
          try { onCheckUpdate.Invoke(null!); }
          catch (Exception ex) { logger.LogWarning(ex, "Update check failed."); }
          break;

        case FSharpOption<string> opt when string.Equals(opt.Value, "openDocs"):
          // The raw message is forwarded so openDocs can read its own fields.
          openDocs(logger, raw, null);
          break;

        case FSharpOption<string> opt when string.Equals(opt.Value, "appReady"):
          // This flag is shared with the timer callback, which sends nothing while it is false.
          windowReady.Value = true;
          flushTimer.Value?.Change(CatalogDeltaHandler.FlushDelayMs, Timeout.Infinite);
          break;

        default:
          break;
      }
    });

    // Shared with the delta handler together with the queue and the timer.
    var sendGate = new object();
    var pendingDeltas = new ConcurrentQueue<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>>();

    // Flushes all queued deltas as one batch once the window has signalled ready.
    var pingTimer = new Timer(_ => {
      // If the timer fires before "appReady", the queue is left untouched, so deltas accumulate
      // until a later ready-time flush.
      if (windowReady.Value) {
        var batch = new List<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>>();
        Tuple<String, String, FSharpOption<String>, FSharpOption<String>>? t = null;
        while (pendingDeltas.TryDequeue(out t)) batch.Add(t);

        // Groups the batch by (kind, origin). For each group, it takes the distinct Some values of
        // the id and session fields. Example: ("ingest","self",a,d1) and ("ingest","self",b,d1)
        // become one entry with ids [a;b] and sessions [d1].
        var changesJson = SeqModule.ToList(
          SeqModule.Map<Tuple<Tuple<String, String>,
                       IEnumerable<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>>>, String>(
            FSharpFunc<Tuple<Tuple<String, String>, IEnumerable<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>>>, String>.FromConverter(
              tupledArg => BuildChangeJson(
                tupledArg.Item1.Item1,
                tupledArg.Item1.Item2,
                SeqModule.ToList(SeqModule.Distinct(SeqModule.Choose(
                  FSharpFunc<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>, FSharpOption<String>>.FromConverter(
                    h => h.Item3),
                  tupledArg.Item2))),
                SeqModule.ToList(SeqModule.Distinct(SeqModule.Choose(
                  FSharpFunc<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>, FSharpOption<String>>.FromConverter(
                    h => h.Item4),
                  tupledArg.Item2))))),
            SeqModule.GroupBy<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>, Tuple<String, String>>(
              FSharpFunc<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>, Tuple<String, String>>.FromConverter(
                h => new Tuple<String, String>(h.Item1, h.Item2)),
              batch)));

        // An empty drain still produces a message, with "changes":[].
        var payloadJson = changesJson.IsEmpty
          ? "[]"
          : PrintfModule.PrintFormatToStringThen<FSharpFunc<String, String>>(
              new PrintfFormat<FSharpFunc<String, String>, Unit, String, String, String>("[%s]")).Invoke(
                String.Join(",", changesJson));
        var msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<String, String>>(
          new PrintfFormat<FSharpFunc<String, String>, Unit, String, String, String>(
            "{\"type\":\"catalogChanged\",\"changes\":%s}")).Invoke(payloadJson);
        try { window.SendWebMessage(msg); }
        catch (Exception) { }
      }
    });

    // Assigned after the receiver is registered, which is why the appReady branch tolerates a null
    // timer.
    flushTimer.Value = pingTimer;
    // The subscription returns an unsubscribe function, which is captured so Dispose can detach
    // the handler.
    var subscribeSnapshot = catalog.Subscribe;
    var unsubscribe = subscribeSnapshot.Invoke(new CatalogDeltaHandler(sendGate, pendingDeltas, pingTimer));
    return new Bridge(FSharpFunc<Unit, Unit>.FromConverter(_ =>
      {
        // Unsubscribing comes before disposing the timer, so the handler is detached before the
        // timer it holds is disposed.
        unsubscribe.Invoke(null!);
        pingTimer.Dispose();
        return null!;
      }), FSharpFunc<string, Unit>.FromConverter(json => {
        try { window.SendWebMessage(json); }
        catch (Exception) { }
        return null!;
      }));
  }

  /// <summary>
  /// Turns a catalog delta into the (kind, origin, id, session) tuple that gets queued. A session
  /// is the item's bwq formatted as yyyy-MM-dd, or None when bwq is null.
  /// </summary>
  internal static Tuple<String, String, FSharpOption<String>, FSharpOption<String>> DescribeDelta(CatalogDelta delta, DeltaOrigin origin) {
    // Any origin that is not external is reported as "self".
    var cause = origin.IsExternal ? "external" : "self";
    switch (delta) {
      // Added and Updated both map to "ingest", so the page cannot tell them apart.
      case CatalogDelta.Added added:
        return System.Tuple.Create(
          "ingest",
          cause,
          FSharpOption<String>.Some(added.item.bux),
          added.item.bwq != null
            ? FSharpOption<String>.Some(added.item.bwq.Value.ToString("yyyy-MM-dd"))
            : null!);
      case CatalogDelta.Updated updated:
        return System.Tuple.Create(
          "ingest",
          cause,
          FSharpOption<String>.Some(updated.item.bux),
          updated.item.bwq != null
            ? FSharpOption<String>.Some(updated.item.bwq.Value.ToString("yyyy-MM-dd"))
            : null!);
      // A removal carries only the artifact id, with no session.
      case CatalogDelta.Removed removed:
        return System.Tuple.Create(
          "delete",
          cause,
          FSharpOption<String>.Some(removed._artifactId),
          (FSharpOption<String>?)null!);
      // Clearing has neither id nor session. After grouping, its change entry has only changeKind
      // and origin.
      case CatalogDelta _ when delta.IsCleared:
        return System.Tuple.Create(
          "delete",
          cause,
          (FSharpOption<String>?)null!,
          (FSharpOption<String>?)null!);
      // Backfilled stats use the kind "stats" and otherwise carry the same id and session as
      // ingest.
      case CatalogDelta.StatsBackfilled backfilled:
        return System.Tuple.Create(
          "stats",
          cause,
          FSharpOption<String>.Some(backfilled.item.bux),
          backfilled.item.bwq != null
            ? FSharpOption<String>.Some(backfilled.item.bwq.Value.ToString("yyyy-MM-dd"))
            : null!);
      default:
        // Any delta case not listed above is rejected rather than silently skipped.
        throw new ArgumentOutOfRangeException(nameof(delta));
    }
  }

  /// <summary>
  /// Builds one change entry by hand. Each optional array is added with a leading comma only when
  /// its list is non-empty. Example: ("delete","self",[x],[]) gives
  /// {"changeKind":"delete","origin":"self","artifactIds":["x"]}.
  /// </summary>
  internal static String BuildChangeJson(String kind, String origin, FSharpList<String> ids, FSharpList<String> sessions) {
    // An F# empty list has a null tail, so this test means "no ids".
    var idParts = (ids.TailOrNull == null)
      ? ""
      : PrintfModule.PrintFormatToStringThen<FSharpFunc<String, String>>(
          new PrintfFormat<FSharpFunc<String, String>, Unit, String, String, String>(",\"artifactIds\":[%s]")).Invoke(
            String.Join(",", ListModule.Map(FSharpFunc<String, String>.FromConverter(id =>
              PrintfModule.PrintFormatToStringThen<FSharpFunc<String, String>>(
                new PrintfFormat<FSharpFunc<String, String>, Unit, String, String, String>("\"%s\"")).Invoke(id)), ids)));
    // The same empty-list test applies to sessions, so a delta without dates adds no "sessions"
    // key.
    var sessionParts = (sessions.TailOrNull == null)
      ? ""
      : PrintfModule.PrintFormatToStringThen<FSharpFunc<String, String>>(
          new PrintfFormat<FSharpFunc<String, String>, Unit, String, String, String>(",\"sessions\":[%s]")).Invoke(
            String.Join(",", ListModule.Map(FSharpFunc<String, String>.FromConverter(s =>
              PrintfModule.PrintFormatToStringThen<FSharpFunc<String, String>>(
                new PrintfFormat<FSharpFunc<String, String>, Unit, String, String, String>("\"%s\"")).Invoke(s)), sessions)));
    return PrintfModule.PrintFormatToStringThen<FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, String>>>>>(
      new PrintfFormat<FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, FSharpFunc<String, String>>>>, Unit, String, String, Tuple<String, String, String, String>>(
        "{\"changeKind\":\"%s\",\"origin\":\"%s\"%s%s}")).Invoke(kind).Invoke(origin).Invoke(idParts).Invoke(sessionParts);
  }

  [Serializable]
  internal sealed partial class CatalogDeltaHandler : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<CatalogDelta, DeltaOrigin, Unit> {
    /// <summary>
    /// These three fields are the same instances `attach` uses, so the handler and the flush timer
    /// share the queue and the timer.
    /// </summary>
    public object sendGate;
    public ConcurrentQueue<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>> pendingDeltas;
    public Timer pingTimer;

    internal CatalogDeltaHandler(
      object sendGate,
      ConcurrentQueue<Tuple<String, String, FSharpOption<String>, FSharpOption<String>>> pendingDeltas,
      Timer pingTimer) {
      this.sendGate = sendGate;
      this.pendingDeltas = pendingDeltas;
      this.pingTimer = pingTimer;
    }
  }
}
