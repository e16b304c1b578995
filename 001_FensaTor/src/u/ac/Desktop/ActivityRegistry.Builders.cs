/*
 * Keeps one shared default activity profile, built once from a mode, scope, level and priority
 * value.
 */
using System.Diagnostics;
using System.Text.Json;
using u.ac.Desktop;

namespace u.ac.Desktop;
internal static class ActivityRegistry
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly global::FensaTor.Desktop.ActivityRegistry.ActivityProfile Defaults;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;

    /// <summary>
    /// Runs once before any static member is first used, so Defaults is never read unset; readonly
    /// keeps it fixed afterwards.
    /// </summary>
    static ActivityRegistry()
    {
        Defaults = new global::FensaTor.Desktop.ActivityRegistry.ActivityProfile(
            global::FensaTor.Desktop.ActivityRegistry.ActivityMode.ejk,
            global::FensaTor.Desktop.ActivityRegistry.ActivityScope.ejl,
            global::FensaTor.Desktop.ActivityRegistry.ActivityLevel.ejm,
            global::FensaTor.Desktop.ActivityRegistry.ActivityPriority.ejn);
    }
}
