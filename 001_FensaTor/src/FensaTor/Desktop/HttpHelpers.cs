using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    /// <summary>
    /// Query-string readers and the JSON writer shared by the route handlers. A missing or
    /// unparsable value is None (null), so each handler picks its own default.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class HttpHelpers
    {
        public static FSharpOption<string> qStr(HttpContext ctx, string k)
        {
            // An empty value counts as absent, so "?filter=" does not filter by "".
            string v = ctx.Request.Query[k];
            return string.IsNullOrEmpty(v) ? null : FSharpOption<string>.Some(v);
        }

        public static FSharpOption<int> qInt(HttpContext ctx, string k)
        {
            var s = qStr(ctx, k);
            return s != null && int.TryParse(s.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
                ? FSharpOption<int>.Some(v) : null;
        }

        /// <summary> The 1-based "page"; absent, unparsable or below 1 gives page 1. </summary>
        public static int qPage(HttpContext ctx)
        {
            var p = qInt(ctx, "page");
            return p != null && p.Value > 1 ? p.Value : 1;
        }

        public static bool qBool(HttpContext ctx, string k, bool defaultValue)
        {
            var s = qStr(ctx, k);
            return s != null && bool.TryParse(s.Value, out var v) ? v : defaultValue;
        }

        public static FSharpOption<DateTime> qDate(HttpContext ctx, string k)
        {
            var s = qStr(ctx, k);
            return s != null && DateTime.TryParse(s.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var v)
                ? FSharpOption<DateTime>.Some(v) : null;
        }

        public static Task writeJson<T>(HttpContext ctx, T value) => ctx.Response.WriteAsJsonAsync(value);
    }
}
