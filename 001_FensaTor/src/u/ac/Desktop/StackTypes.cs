/*
 * Shared static state: a lock object, a case-insensitive name set, and an integer counter.
 */
namespace u.ac.Desktop;

using System;
using System.Collections.Generic;

internal static class StackTypes
{
    internal static readonly object SyncRoot = new();
    /// <summary>
    /// Ordinal ignore-case comparison makes "Foo" and "FOO" one entry.
    /// </summary>
    internal static readonly HashSet<string> CaseInsensitiveNames = new(StringComparer.OrdinalIgnoreCase);
    internal static int Generation;
}
