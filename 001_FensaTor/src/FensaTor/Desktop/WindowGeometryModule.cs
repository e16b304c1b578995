using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Photino.NET;
using System;
using System.Drawing;
using System.Linq;

namespace FensaTor.Desktop;

/// <summary>
/// Window geometry persistence for the desktop shell.
/// 
/// The shell persists its window bounds under the key "host:windowGeometry" with
/// PrefsStore.set and restores them on the next launch, clamped onto the current
/// display layout.
/// 
/// CONTRACTS
///   - Persisted model is a rectangle in logical (DIP) coordinates plus maximized.
///   - Saved as a host-owned UI preference: "host:windowGeometry" with PrefsStore.set
///     (key namespaced "host:"; value = the serialised geometry). Explicitly NOT a
///     ctx:* context preference; not added to Context.all. No RPC surface.
///   - Clamp: a rectangle counts as visible only when some work area shows at least
///     64 x 64 pixels of it; the default is centred at 80% of the work area.
///   - FRESH-PROFILE: no stored value -> defaultFor the primary work area. A missing
///     or malformed stored value must never prevent launch (fail open to default).
/// 
/// DECISIONS
///   - Geometry debounce: a single timer acts as a quiet-period timer. It resets on
///     move, resize, maximize and restore, and fires once 500 ms follow the last
///     geometry change.
///   - Quit path: the closing handler saves the last known rectangle and stops the
///     debounce timer so no stale save can land after the closing save.
/// </summary>
public static partial class WindowGeometryModule
{
    public const string PrefKey = "host:windowGeometry";

    public static WindowGeometry defaultFor(System.Drawing.Rectangle workArea)
    {
        // The size comes from fit with 960 x 600 and 0.8 of the work area. It is then centred:
        // with a work area 1920 wide at X 0 and width 960, x = (1920 - 960) / 2 = 480.
        var width = fit(960, 0.8, workArea.Width);
        var height = fit(600, 0.8, workArea.Height);
        return new WindowGeometry(workArea.X + (workArea.Width - width) / 2, workArea.Y + (workArea.Height - height) / 2,
            width, height, false);
    }

    public static bool isVisibleOn(FSharpList<System.Drawing.Rectangle> workAreas, WindowGeometry g)
    {
        // Anything smaller than 64 x 64 can never show 64 x 64 pixels, so it is rejected before
        // any intersection.
        if (g.Width >= 64 && g.Height >= 64)
        {
            return ListModule.Exists<System.Drawing.Rectangle>(
                FuncConvert.FromFunc((System.Drawing.Rectangle wa) =>
                {
                    var visible = System.Drawing.Rectangle.Intersect(wa, new System.Drawing.Rectangle(g.X, g.Y, g.Width, g.Height));
                    // Each work area is tested on its own, so slivers spread over several screens
                    // do not add up to visible.
                    return visible.Width >= 64 && visible.Height >= 64;
                }), workAreas);
        }

        return false;
    }

    internal static int overlap(WindowGeometry g, System.Drawing.Rectangle wa)
    {
        var intersection = Rectangle.Intersect(wa, new Rectangle(g.X, g.Y, g.Width, g.Height));
        // Area in pixels. Intersect yields an empty rectangle when they are disjoint, so this is
        // 0.
        return intersection.Width * intersection.Height;
    }

    public static WindowGeometry fitTo(System.Drawing.Rectangle wa, WindowGeometry g)
    {
        // A rectangle that already fits in size is returned unchanged, position included.
        if (g.Width <= wa.Width && g.Height <= wa.Height)
        {
            return g;
        }
        else
        {
             int width = System.Math.Min(g.Width, wa.Width);
             int height = System.Math.Min(g.Height, wa.Height);
             // Pulls the window back inside wa. For example, with wa spanning X 0 to 1920 and
             // width clamped to 1920, g.X of 100 gives min(0, 100) = 0.
             int x = System.Math.Min(wa.Right - width, System.Math.Max(g.X, wa.X));
             int y = System.Math.Min(wa.Bottom - height, System.Math.Max(g.Y, wa.Y));
             return new WindowGeometry(x, y, width, height, g.Maximized);
        }
    }

    public static FSharpOption<WindowGeometry> tryLoad(PrefsStore prefs)
    {
        try
        {
             var pref = Microsoft.FSharp.Collections.ListModule.TryFind(
                            FuncConvert.FromFunc((Tuple<string, string> p) => string.Equals(p.Item1, PrefKey)), 
                            prefs.getAll.Invoke(null));
             
             // No stored key is a fresh profile; a null option is F# None.
             if (pref == null) return (FSharpOption<WindowGeometry>)null;
             var p2 = pref.Value;                        
             var g = JsonSerializer.Deserialize<WindowGeometry>(p2.Item2); 
             return new FSharpOption<WindowGeometry>(g);
        }
        catch (System.Exception ex)
        {
             // Malformed JSON or a failing store falls back to None so launch is never blocked.
             return (FSharpOption<WindowGeometry>)null;
        }
    }

    public static void save(PrefsStore prefs, WindowGeometry g)
    {
        try
        {
            string json = JsonSerializer.Serialize(g);
            FSharpFunc<string, string>.InvokeFast(prefs.set, PrefKey, json);
        }
        catch (System.Exception ex)
        {
        }
    }

    public static PhotinoWindow attach(PrefsStore prefs, PhotinoWindow window)
    {
        var savedVal = tryLoad(prefs);
        object gate = new object();
        // The restore rectangle is always kept with Maximized false; the maximised state lives in
        // its own cell so both survive a maximise and restore cycle.
        var rect = new Microsoft.FSharp.Core.FSharpRef<FSharpOption<WindowGeometry>>(
                        savedVal == null ? (FSharpOption<WindowGeometry>)null : FSharpOption<WindowGeometry>.Some(new WindowGeometry(savedVal.Value.X, savedVal.Value.Y, savedVal.Value.Width, savedVal.Value.Height, false)));
        var maximized = new Microsoft.FSharp.Core.FSharpRef<bool>(savedVal == null ? false : savedVal.Value.Maximized);
        var closed = new Microsoft.FSharp.Core.FSharpRef<bool>(false);
        
        // Both periods are Infinite, so the timer stays idle until the first restartDebounce. With
        // Infinite as the period it fires at most once per arm.
        System.Threading.Timer timer = new System.Threading.Timer(_arg1 => 
            flushSave(prefs, gate, rect, maximized, closed, null),
            null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

        var onCreated = new System.EventHandler((_arg1, _arg2) => { });
        var onSizeChanged = new System.EventHandler<System.Drawing.Size>((sender, s) =>
        {
            try
            {
                // Bounds are recorded only while isNormal holds, so a maximised window's size
                // never replaces the restore rectangle.
                if (isNormal(window, null)) 
                {
                    updateRect(gate, rect, FuncConvert.FromFunc((WindowGeometry r) =>
                        new WindowGeometry(r.X, r.Y, s.Width, s.Height, r.Maximized)));
                    restartDebounce(timer);
                }
            } catch { }
        });
        var onLocationChanged = new System.EventHandler<System.Drawing.Point>((sender, p) =>
        {
            try
            {
                if (isNormal(window, null))
                {
                    updateRect(gate, rect, FuncConvert.FromFunc((WindowGeometry r) =>
                        new WindowGeometry(p.X, p.Y, r.Width, r.Height, r.Maximized)));
                    restartDebounce(timer);
                }
            } catch { }
        });
        var onMaximized = new System.EventHandler((sender, a) =>
        {
             // Writes go under the same gate the timer callback receives, so a flush sees a
             // consistent flag.
             lock(gate)
             {
                 maximized.contents = true;
             }
             restartDebounce(timer);
        });
        var onRestored = new System.EventHandler((sender, a) =>
        {
             lock(gate)
             {
                 maximized.contents = false;
             }
             restartDebounce(timer);
        });
        var onClosing = new PhotinoWindow.NetClosingDelegate((sender, e) =>
        {
             try
             {
                if (!closed.contents)
                {
                    var curOpt = rect.contents;
                    WindowGeometry current;
                    if (curOpt == null)
                    {
                         // With nothing saved and no move or resize seen yet, the live window
                         // bounds are the only geometry available.
                         var b = new System.Drawing.Rectangle(window.Location, window.Size);
                         current = new WindowGeometry(b.Location.X, b.Location.Y, b.Size.Width, b.Size.Height, window.Maximized);
                    }
                    else
                    {
                         var v = curOpt.Value;
                         // The stored rectangle's Maximized is stale, so the separately tracked
                         // flag is merged in here.
                         current = new WindowGeometry(v.X, v.Y, v.Width, v.Height, maximized.contents);
                    }
                    lock(gate)
                    {
                        rect.contents = Microsoft.FSharp.Core.FSharpOption<WindowGeometry>.Some(current);
                    }
                    save(prefs, current);
                    closed.contents = true;
                    // Disposing after the closing save means no pending debounce can fire and
                    // overwrite it. Any later restartDebounce then hits a disposed timer.
                    timer.Dispose();
                }
             }
             catch (System.Exception ex)
             {
             }
             return false;
        });
        
        return applyStartup(savedVal, window)
            .RegisterWindowCreatedHandler(onCreated)
            .RegisterSizeChangedHandler(onSizeChanged)
            .RegisterLocationChangedHandler(onLocationChanged)
            .RegisterMaximizedHandler(onMaximized)
            .RegisterRestoredHandler(onRestored)
            .RegisterWindowClosingHandler(onClosing);
    }

    internal static void restartDebounce(System.Threading.Timer timer)
    {
        // Timer.Change on a disposed timer throws ObjectDisposedException. Swallowing it lets late
        // geometry events after close do nothing.
        try { timer.Change(500, System.Threading.Timeout.Infinite); }
        catch (System.Exception ex) { /* disposed */ }
    }
}
