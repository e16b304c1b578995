/*
 * Keeps four fixed buffer sizes and a separately settable selection, both static.
 */
namespace App.Quality2
{
    static class BufferSizePresets
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Collections.FSharpList<int> BufferSizes;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int SelectedBufferSize;
        static BufferSizePresets()
        {
            // Nested Cons calls build the list head-first, yielding 256, 512, 1024, 2048
            // ascending.
            BufferSizes = global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(256, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(512, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(1024, global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(2048, global::Microsoft.FSharp.Collections.FSharpList<int>.Empty))));
        }
    }
}
