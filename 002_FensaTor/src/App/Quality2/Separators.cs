/*
 * Holds shared separator values, all set once by the static constructor: a fixed unit separator,
 * an active separator taken from the grouping settings, and its text form.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text.Json;
namespace App.Quality2
{
    internal static class Separators
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string SeparatorText;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly char UnitSeparator;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static char ActiveSeparator;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int SeparatorIndex;
        static Separators()
        {
            global::App.Quality2.Separators.UnitSeparator = '\u001F';
            global::App.Quality2.Separators.ActiveSeparator = global::FensaTor.PreProcessing.Grouping.FieldSeparatorChar;
            // Must follow the assignment above; if run earlier, it would capture the default '\0'
            // character.
            global::App.Quality2.Separators.SeparatorText = global::App.Quality2.Separators.ActiveSeparator.ToString();
        }
    }
}
