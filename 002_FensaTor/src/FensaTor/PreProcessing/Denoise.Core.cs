namespace FensaTor.PreProcessing
{
  public static partial class Denoise
  {
    /// <summary>
    /// Wavelet denoise in place for Gaussian noise: at most `levels` scales, never more than the
    /// tile's size allows (maxLevels).
    /// </summary>
    internal static void gaussianCore(int levels, double[] pixels, int w, int h) {
      int lv = System.Math.Min(levels, maxLevels(w, h));
      Denoise.DenoiseWaveletLevels(pixels, w, h, w * h, lv, null);
    }

    /// <summary>
    /// Shrinks one detail subband in place with the SURE-fitted rule, the noise taken from the
    /// subband's own MAD; a subband with no spread is left as it is.
    /// </summary>
    internal static void sureLetShrink(double[] subband) {
      double sigma = subbandSigma(subband);
      if (sigma > 0.0) {
        Denoise.ApplyWienerShrinkage(subband, subband.Length, sigma, null);
      }
    }
  }
}
