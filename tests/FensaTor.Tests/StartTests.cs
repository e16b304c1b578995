/*
 * Runs the desktop program as a child process and drives a few of its modules in process.
 * StartProgram launches the built DLL through dotnet with all three streams redirected and its own
 * app-data directory. PageUrl and RunProgram read what the program prints. The program keeps
 * running until its standard input closes, so every test that starts it closes that input, in a
 * finally block where it can fail, and then waits for exit. Close swaps the console streams so
 * that a PhotinoWindow's WaitForClose returns at once. The Collection attribute keeps these tests
 * from running in parallel with others in the "console" collection, because they replace the
 * process-wide console streams.
 */
using System.Diagnostics;
using System.Drawing;
using FensaTor.Desktop;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Photino.NET;
using Xunit;

namespace FensaTor.Tests;

[Collection("console")]
public class StartTests
{
    // Starts the program as the README does, with the stand-in window fed on standard input. The
    // library root is set only when given, never inherited from another test.
    internal static Process StartProgram(string appData, string libraryRoot = null)
    {
        // Runs "dotnet FensaTor.Desktop.dll" from the test output directory, with every stream
        // redirected so the test can feed input and read both outputs.
        var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "FensaTor.Desktop.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        // Each test passes its own fresh temporary directory, so stores written by one run never
        // reach another.
        psi.Environment["FENSATOR_APPDATA"] = appData;
        // ProcessStartInfo.Environment starts as a copy of the test process's environment, so a
        // value set in the shell would otherwise reach the program.
        psi.Environment.Remove("FENSATOR_LIBRARY_ROOT");
        if (libraryRoot != null) psi.Environment["FENSATOR_LIBRARY_ROOT"] = libraryRoot;
        return Process.Start(psi)!;
    }

    // The page address the window loaded, from the program's output (the window stays open while
    // its input does); errors go to the test output.
    internal static string PageUrl(Process p)
    {
        // Standard error is drained in the background before standard output is read, so a full
        // error pipe cannot block the child while the test waits on a line.
        var stderr = p.StandardError.ReadToEndAsync();
        string line;
        while ((line = p.StandardOutput.ReadLine()) != null)
        {
            // The URL runs up to the first whitespace, and a trailing slash is trimmed so callers
            // can append paths such as "/activity".
            var m = System.Text.RegularExpressions.Regex.Match(line, @"window: loaded (http://\S+)");
            if (m.Success) return m.Groups[1].Value.TrimEnd('/');
        }
        // Standard output has ended, so the process is exiting; the error text it wrote becomes
        // the failure message. Assert.Fail throws, and the return only satisfies the signature.
        Assert.Fail("the program ended before its window loaded the page: " + stderr.Result);
        return null;
    }

    /// <summary>
    /// Feeds the whole input, closes it, collects everything printed, and returns the exit code
    /// with standard output followed by standard error.
    /// </summary>
    internal static (int Exit, string Output) RunProgram(string input, string appData, string libraryRoot = null)
    {
        using var p = StartProgram(appData, libraryRoot);
        var stderr = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(input);
        // Input must close before ReadToEnd, because the window stays open while input does and
        // the read would never end.
        p.StandardInput.Close();
        var output = p.StandardOutput.ReadToEnd();
        // Allows up to two minutes (120,000 ms) for the process to exit.
        Assert.True(p.WaitForExit(120_000), "the program did not end when its window closed");
        return (p.ExitCode, output + stderr.Result);
    }

    [Fact]
    public void Program_serves_the_page_to_its_window_and_ends_when_the_window_closes()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        // Empty input closes the window as soon as it has loaded.
        var (exit, output) = RunProgram("", appData);
        // The pattern needs a loopback port between 8000 and 8099 and a 200 answer.
        Assert.Matches(@"window: loaded http://127\.0\.0\.1:80\d\d -> 200", output);
        Assert.Contains("window: closed", output);
        Assert.Equal(0, exit);
    }

    // Closes the stand-in window: with no page input it runs its closing handlers at once.
    internal static void Close(PhotinoWindow window)
    {
        // The previous streams are restored in finally, so a throwing WaitForClose cannot leave
        // other tests with a dead console.
        var (stdin, stdout) = (Console.In, Console.Out);
        Console.SetIn(new StringReader(""));
        // Window messages are discarded rather than written to the test console.
        Console.SetOut(TextWriter.Null);
        try { window.WaitForClose(); }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); }
    }

    [Fact]
    public void Window_geometry_saved_on_close_is_restored_and_an_off_screen_one_is_refitted()
    {
        // A new prefs file in a fresh directory holds no saved geometry.
        var prefs = PrefsStoreModule.createAt(Path.Combine(Directory.CreateTempSubdirectory().FullName, "prefs.litedb"));

        // A fresh profile opens at the default: 960 x 600 centred on the 1920 x 1040 work area.
        var first = WindowGeometryModule.attach(prefs, new PhotinoWindow());
        // Centring gives (1920 − 960) / 2 = 480 and (1040 − 600) / 2 = 220.
        Assert.Equal(new Point(480, 220), first.Location);
        first.Location = new Point(100, 50);
        // Closing runs the handlers that attach registered, which store the geometry in prefs for
        // the next attach.
        Close(first);

        var second = WindowGeometryModule.attach(prefs, new PhotinoWindow());
        Assert.Equal(new Point(100, 50), second.Location);
        Assert.Equal(new Size(960, 600), second.Size);
        second.Size = new Size(1200, 700);
        Close(second);
        // A size change is stored as well, separately from the location.
        Assert.Equal(new Size(1200, 700), WindowGeometryModule.attach(prefs, new PhotinoWindow()).Size);

        // Saved on a display that is gone: back to the default on the one there is.
        WindowGeometryModule.save(prefs, new WindowGeometry(4000, 3000, 800, 500, false));
        // A position of (4000, 3000) lies outside the 1920 x 1040 work area, so both location and
        // size fall back to the defaults.
        var moved = WindowGeometryModule.attach(prefs, new PhotinoWindow());
        Assert.Equal(new Point(480, 220), moved.Location);
        Assert.Equal(new Size(960, 600), moved.Size);
    }

    [Fact]
    public void Activity_lists_runs_clears_finished_ones_and_cancels_only_running_stack_jobs()
    {
        // The round-trip "O" text of this UTC time forms the stack item's id.
        var submitted = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        var job = new StackTypes.StackJob(StackTypes.StackJobStatus.Integrating, null, null, "g1", null, "Ha", FSharpList<string>.Empty, submitted);
        var cancelled = new List<DateTime>();
        // The six functions supply, in order: alignment runs, flat scans, stack jobs, an artifact
        // lookup that always gives None, a category for group "g1", and a cancel callback that
        // records the submission time.
        var activity = ActivityRegistry.create(
            FuncConvert.FromFunc(() => ListModule.OfSeq(new[] { new AlignmentRunInfo(FSharpOption<string>.Some("g1"), "M31", true) })),
            FuncConvert.FromFunc(() => ListModule.OfSeq(new[] { new FlatScanRunInfo("Flats", false) })),
            FuncConvert.FromFunc(() => ListModule.OfSeq(new[] { job })),
            FuncConvert.FromFunc((StackTypes.StackJob _) => (FSharpOption<ArtifactRecord>)null),
            FuncConvert.FromFunc((string gid) => gid == "g1" ? "Refractor" : null),
            FuncConvert.FromFunc((DateTime at) => { cancelled.Add(at); return true; }));
        // This adds the "catalog" item that appears last in the list.
        activity.MarkCatalogChanged(null);

        // ejg gives a pair: the activity items and a running count.
        var (items, running) = activity.ejg.Invoke(null);
        var stackId = "stack:" + submitted.ToString("O");
        // The items come in this order: alignment as "alignment:object:group", flat scan as
        // "flat-scan:name", stack as "stack:" plus the time, then catalog.
        Assert.Equal(new[] { "alignment:M31:g1", "flat-scan:Flats", stackId, "catalog" }, items.Select(i => i.id));
        // The category comes from the group lookup for "g1".
        Assert.Equal("Refractor", items.Head.category.Value);
        // Two of the four items count as running.
        Assert.Equal(2, running);

        // Cancelling the stack item passes the job's submission time to the callback.
        Assert.True(activity.cancel.Invoke(stackId).IsOk);
        Assert.Equal(new[] { submitted }, cancelled);
        // Alignment and flat-scan items answer status 409 even when running, and the callback list
        // stays unchanged.
        Assert.Equal(409, activity.cancel.Invoke("alignment:M31:g1").ErrorValue.Item1);
        Assert.Equal(409, activity.cancel.Invoke("flat-scan:Flats").ErrorValue.Item1);

        // After ejh, the flat-scan and catalog items are gone, while the alignment and stack items
        // remain.
        activity.ejh.Invoke(null);
        Assert.Equal(new[] { "alignment:M31:g1", stackId }, activity.ejg.Invoke(null).Item1.Select(i => i.id));
    }

    [Fact]
    public void Activity_routes_answer_from_the_running_program()
    {
// An empty app-data directory means the program starts with no activity at all.
using var p = StartProgram(Directory.CreateTempSubdirectory().FullName);
        try
        {
            var url = PageUrl(p);
            using var http = new HttpClient();

            // An unknown id gives 404 and a JSON message that names the id.
            var cancel = http.PostAsync(url + "/cancel-activity/nope", null).Result;
            Assert.Equal(404, (int)cancel.StatusCode);
            Assert.Equal("{\"message\":\"No activity with id 'nope'.\"}", cancel.Content.ReadAsStringAsync().Result);
            Assert.Equal("{\"items\":[],\"total\":0}", http.GetStringAsync(url + "/activity").Result);
            // Clearing answers 204 with no body, even when nothing is listed.
            Assert.Equal(204, (int)http.PostAsync(url + "/clear-activity", null).Result.StatusCode);
        }
        finally
        {
            // Closing input is what ends the program; this runs even after a failed assertion.
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(120_000));
        }
    }
}
