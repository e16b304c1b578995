/*
 * Drives the desktop program and its message bridge with scripted console input and reads what
 * they write back. The first two tests run the whole program through StartTests.RunProgram with a
 * fresh app-data folder. They then inspect its output, prefs store, telemetry file and log. The
 * third attaches WebMessageBridge to a window and a catalogue built by reflection, swapping
 * Console.In and Console.Out to play the page. xUnit runs the tests of one collection one at a
 * time, and this matters because the console streams are process-wide.
 */
using FensaTor.Desktop;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FSharp.Core;
using Photino.NET;
using Xunit;

namespace FensaTor.Tests;

[Collection("console")]
public class BridgeTests
{
    [Fact]
    public void The_page_gets_folderPicked_for_a_chosen_folder_and_nothing_for_a_cancelled_pick()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var (exit, output) = StartTests.RunProgram(
            "{\"type\":\"appReady\"}\n{\"type\":\"pickFolderPath\"}\n/frames/M31\n{\"type\":\"pickFolderPath\"}\n\n", appData);
        Assert.True(exit == 0, output);
        // Both picks show the picker prompt. Split yields one more piece than there are
        // occurrences, hence the minus one.
        Assert.Equal(2, output.Split("window: folder picker: Select your frames folder").Length - 1);
        // Only the chosen folder produces a folderPicked message; Single fails if the cancelled
        // pick also sent one.
        Assert.Equal("window <- {\"folder\":\"/frames/M31\",\"type\":\"folderPicked\"}",
            Assert.Single(output.Split('\n'), l => l.Contains("folderPicked")).TrimEnd());

        // Closing the window saved its geometry.
        var prefs = PrefsStoreModule.createAt(Path.Combine(appData, "FensaTor", PrefsStoreModule.DbFileName));
        Assert.Contains(prefs.getAll.Invoke(null), p => p.Item1 == WindowGeometryModule.PrefKey);
    }

    [Fact]
    public void An_update_check_without_a_feed_is_tracked_and_its_failure_logged()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        // Exit 0 is expected even though the check fails. A telemetry line named Update with evt
        // check and the failure text in fensator.log must both appear.
        var (exit, _) = StartTests.RunProgram("{\"type\":\"checkUpdate\"}\n", appData);
        Assert.Equal(0, exit);
        var events = File.ReadAllLines(Path.Combine(appData, "FensaTor", "telemetry.jsonl"));
        Assert.Contains(events, e => e.Contains("\"name\":\"Update\"") && e.Contains("\"evt\":\"check\""));
        Assert.Contains("Update check failed.", File.ReadAllText(Path.Combine(appData, "FensaTor", "fensator.log")));
    }

    [Fact]
    public void Catalogue_deltas_reach_the_page_as_one_batched_catalogChanged_only_after_appReady()
    {
        FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>> subscriber = null;
        var unsubscribed = false;
        // A catalogue that only hands out its change subscription.
        var ctor = typeof(Catalog).GetConstructors().Single(c => c.GetParameters().Length > 1);
        var catalog = (Catalog)ctor.Invoke(ctor.GetParameters().Select(p => p.Name == "subscribe"
            ? (object)FuncConvert.FromFunc((FSharpFunc<CatalogDelta, FSharpFunc<DeltaOrigin, Unit>> h) =>
            {
                subscriber = h;
                return FuncConvert.FromAction(() => unsubscribed = true);
            })
            : null).ToArray());
        var noop = FuncConvert.FromAction(() => { });
        var window = new PhotinoWindow();
        var bridge = WebMessageBridge.attach(NullLogger.Instance, window, catalog, noop, noop);
        // Raises a local removal of one id through the captured handler; it needs attach to have
        // run first, or subscriber is still null.
        void Change(string id) => FSharpFunc<CatalogDelta, DeltaOrigin>.InvokeFast(subscriber, CatalogDelta.NewRemoved(id), DeltaOrigin.Local);

        var (stdin, stdout) = (Console.In, Console.Out);
        var page = new StringWriter();
        Console.SetOut(page);
        try
        {
            Change("a1");
            Change("a2");
            // The 600 ms pauses give the bridge time to send whatever it would; before appReady
            // nothing may reach the page.
            Thread.Sleep(600);
            Assert.DoesNotContain("catalogChanged", page.ToString());

            // appReady brings what was queued, as one batch; later changes follow in their own.
            Console.SetIn(new StringReader("{\"type\":\"appReady\"}\n"));
            // WaitForClose runs with the scripted appReady on the replaced Console.In.
            window.WaitForClose();
            Thread.Sleep(600);
            Change("a3");
            Thread.Sleep(600);
        }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); }

        var sent = page.ToString().Split('\n').Where(l => l.Contains("catalogChanged")).Select(l => l.TrimEnd()).ToList();
        // The two ids queued before appReady arrive as one message and the later id as its own. A
        // local removal shows up as changeKind delete with origin self.
        Assert.Equal(new[]
        {
            "window <- {\"type\":\"catalogChanged\",\"changes\":[{\"changeKind\":\"delete\",\"origin\":\"self\",\"artifactIds\":[\"a1\",\"a2\"]}]}",
            "window <- {\"type\":\"catalogChanged\",\"changes\":[{\"changeKind\":\"delete\",\"origin\":\"self\",\"artifactIds\":[\"a3\"]}]}",
        }, sent);
        bridge.Dispose.Invoke(null);
        // Disposing the bridge must call the unsubscribe the catalogue handed out.
        Assert.True(unsubscribed);
    }
}
