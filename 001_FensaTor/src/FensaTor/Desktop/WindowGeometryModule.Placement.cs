using System;
using System.Drawing;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Photino.NET;

namespace FensaTor.Desktop;

public static partial class WindowGeometryModule
{
    /// <summary> The preferred size, or the given fraction of the available size when that is smaller. </summary>
    internal static int fit(int preferred, double fraction, int available) =>
        Math.Min(preferred, (int)(fraction * available));

    /// <summary> Neither maximised nor minimised: only then do the window's bounds make a restore rectangle. </summary>
    internal static bool isNormal(PhotinoWindow window, Unit _) => !window.Maximized && !window.Minimized;

    /// <summary> Applies f to the tracked rectangle under the gate; with none tracked yet there is nothing to update. </summary>
    internal static void updateRect(object gate, FSharpRef<FSharpOption<WindowGeometry>> rect, FSharpFunc<WindowGeometry, WindowGeometry> f)
    {
        lock (gate)
        {
            if (rect.contents != null)
                rect.contents = FSharpOption<WindowGeometry>.Some(f.Invoke(rect.contents.Value));
        }
    }

    /// <summary> The debounced save: the tracked rectangle with the maximised flag, unless the window has closed. </summary>
    internal static void flushSave(PrefsStore prefs, object gate, FSharpRef<FSharpOption<WindowGeometry>> rect,
        FSharpRef<bool> maximized, FSharpRef<bool> closed, Unit _)
    {
        WindowGeometry current = null;
        lock (gate)
        {
            if (!closed.contents && rect.contents != null)
            {
                var r = rect.contents.Value;
                current = new WindowGeometry(r.X, r.Y, r.Width, r.Height, maximized.contents);
            }
        }
        if (current != null) save(prefs, current);
    }

    /// <summary>
    /// Places the window before it opens: the saved geometry fitted to the work area it overlaps
    /// most, or, when nothing was saved or it would not show on any work area, the default for the
    /// first work area (keeping the saved maximised state).
    /// </summary>
    internal static PhotinoWindow applyStartup(FSharpOption<WindowGeometry> saved, PhotinoWindow window)
    {
        FSharpList<Rectangle> workAreas;
        try
        {
            workAreas = ListModule.OfSeq(window.Monitors.Select(m => m.WorkArea));
        }
        catch (Exception)
        {
            // A native window that does not exist yet reports no monitors.
            workAreas = FSharpList<Rectangle>.Empty;
        }
        WindowGeometry g;
        if (workAreas.IsEmpty)
        {
            if (saved == null) return window;
            g = saved.Value;
        }
        else if (saved != null && isVisibleOn(workAreas, saved.Value))
        {
            var best = workAreas.OrderByDescending(wa => overlap(saved.Value, wa)).First();
            g = fitTo(best, saved.Value);
        }
        else
        {
            var d = defaultFor(workAreas.Head);
            g = new WindowGeometry(d.X, d.Y, d.Width, d.Height, saved != null && saved.Value.Maximized);
        }
        window.Location = new Point(g.X, g.Y);
        window.Size = new Size(g.Width, g.Height);
        if (g.Maximized) window.Maximized = true;
        return window;
    }
}
