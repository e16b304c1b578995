/*
 * Builds a fresh ArtifactRecord by overlaying values from an ArtifactProperties onto an existing
 * record, leaving the input record untouched. Most arguments are copied straight from r, while a
 * set of p fields replaces the matching slots outright. A few slots get derived values instead:
 * labels that fall back to "Unknown", two fields that fall back to r's value, and a day value
 * computed from p.cer.
 */
using System;
using FensaTor.PreProcessing;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

[AutoOpen]
public static class ArtifactMutations
{
    /// <summary>
    /// Every p field passed straight through overwrites r's value even when it is empty, so callers
    /// wanting to keep an old value must carry it in p.
    /// </summary>
    public static ArtifactRecord applyProperties(ArtifactRecord r, ArtifactProperties p)
    {
        // An absent F# option is null at runtime, so a missing p.cdx becomes the literal "Unknown"
        // rather than null.
        var camera = p.cdx != null ? p.cdx.Value : "Unknown";
        var telescope = p.cdy != null ? p.cdy.Value : "Unknown";
        // The value from p wins when present; otherwise the record keeps its existing r.bwf.
        var camScaleExplicit = p.ces ?? r.bwf;
        // Stays null, the runtime form of an F# None, when p.cer is absent.
        FSharpOption<DateTime> d = null;

        if (p.cer is not null) {
            // Shifting back 12 hours before taking the date maps times before noon to the previous
            // calendar day: 03:00 yields the prior day, 15:00 the same day. SpecifyKind only
            // relabels the kind as UTC without converting the clock value.
            d = FSharpOption<DateTime>.Some(DateTime.SpecifyKind(p.cer.Value.AddHours(-12).Date, DateTimeKind.Utc));
        }

        // Arguments are positional and must stay in constructor order. The tenth slot is reset to
        // null on every call whatever r held, and p.ceq falls back to r.bwj like the camera scale
        // above.
        return new ArtifactRecord(r.bux,
                                  r.buy,
                                  r.buz,
                                  r.bva,
                                  r.bvb,
                                  camera,
                                  telescope,
                                  r.bve,
                                  r.bvf,
                                  null,
                                  r.bvh,
                                  r.bvi,
                                  r.bvj,
                                  r.bvk,
                                  p.ceb,
                                  p.cea,
                                  p.cdz,
                                  p.cec,
                                  p.ced,
                                  p.cee,
                                  r.bvr,
                                  r.bvs,
                                  p.ceh,
                                  p.cei,
                                  p.cej,
                                  p.cek,
                                  p.cel,
                                  p.cem,
                                  p.cef,
                                  p.cen,
                                  p.ceo,
                                  p.cep,
                                  r.bwd,
                                  r.bwe,
                                  camScaleExplicit,
                                  p.ceg,
                                  r.bwh,
                                  r.bwi,
                                  p.ceq ?? r.bwj,
                                  r.bwk,
                                  r.bwl,
                                  r.bwm,
                                  r.bwn,
                                  r.bwo,
                                  p.cer,
                                  d,
                                  r.bwr,
                                  r.bws,
                                  r.bwt,
                                  r.bwu,
                                  r.bwv,
                                  r.bww,
                                  r.bwx,
                                  r.bwy,
                                  r.bwz,
                                  r.bxa,
                                  r.bxb,
                                  r.bxc,
                                  r.bxd,
                                  r.bxe,
                                  r.bxf,
                                  r.bxg,
                                  r.bxh,
                                  r.bxi,
                                  r.bxj,
                                  r.bxk,
                                  r.bxl,
                                  r.bxm,
                                  r.bxn,
                                  r.bxo,
                                  r.bxp,
                                  r.bxq,
                                  r.bxr,
                                  r.bxs,
                                  r.bxt,
                                  r.bxu);
    }
}
