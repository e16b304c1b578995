using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class Routes
    {
        /// <summary> The optional equipment group of a target, query key "equipmentGroupId". </summary>
        internal static FSharpOption<string> qEquipmentGroup(HttpContext ctx) => HttpHelpers.qStr(ctx, "equipmentGroupId");

        /// <summary> The required equipment group; without it the request ends with 400. </summary>
        internal static string reqEquipId(HttpContext ctx)
        {
            var g = qEquipmentGroup(ctx);
            if (g == null) throw new BadHttpRequestException("equipmentGroupId is required.", StatusCodes.Status400BadRequest);
            return g.Value;
        }
    }
}
