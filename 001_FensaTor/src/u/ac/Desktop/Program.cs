/*
 * Holds two process-wide static fields, an optional log file stream and an integer counter, both
 * hidden from debugger variable windows.
 */
using System.Text.Json;
using System.Diagnostics;
using System.Net.Sockets;
using Photino.NET;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using FensaTor.PreProcessing;
using LiteDB;
using XisfLib.Core;
namespace u.ac.Desktop
{
    internal static class Program
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static FSharpOption<System.IO.FileStream> LogStream = null;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Counter = 0;
    }
}
