using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing
{
  public static partial class Classification
  {
    /// <summary>
    /// Subtype named by an IMAGETYP value, in any letter case and with the usual capture-program
    /// wordings: "Light Frame", "LIGHT", "Object"; "Dark Frame", "Dark Flat" (a dark); "Flat
    /// Field", "FLAT"; "Bias Frame", "Offset", "Zero". Anything else is None.
    /// </summary>
    public static FSharpOption<Subtype> subtypeOfImageType(string imageType)
    {
      var t = (imageType ?? "").Trim().ToLowerInvariant();
      if (t.Contains("bias") || t.Contains("offset") || t.Contains("zero")) return FSharpOption<Subtype>.Some(Subtype.Bias);
      if (t.Contains("dark")) return FSharpOption<Subtype>.Some(Subtype.Dark);
      if (t.Contains("flat")) return FSharpOption<Subtype>.Some(Subtype.Flat);
      if (t.Contains("light") || t.Contains("object") || t.Contains("science")) return FSharpOption<Subtype>.Some(Subtype.Light);
      return null;
    }
  }
}
