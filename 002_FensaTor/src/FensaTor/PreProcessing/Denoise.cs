/*
 * Chooses a denoiser from the noise model and works on the caller's pixel array, and offers a
 * variant for master frames that keeps hot pixels. denoiseTile sends a Parametric model with
 * positive gain to DenoiseAnscombe, which transforms the pixels, calls gaussianCore and inverts
 * the transform; any other model goes straight to gaussianCore. denoiseMasterPreservingHot flags
 * outliers with hotPixelMask and replaces them with their neighbourhood median in a copy. It then
 * denoises that copy and writes the original outlier values back.
 */
namespace FensaTor.PreProcessing
{
  public static partial class Denoise
  {
    // Multi-scale denoising of image tiles and masters: an undecimated Haar wavelet decomposition
    // with per-subband shrinkage, optionally run in a variance-stabilised (generalised Anscombe)
    // domain, plus a 3x3 median based hot-pixel mask.

    internal const double MAD_SIGMA = 0.6745;
    /// <summary>
    /// Relative tolerance in ApplyWienerShrinkage: the fit is abandoned when |det| is at most this
    /// times sww·stt, or 1e-12 if that is larger.
    /// </summary>
    internal const double SIGMA_EPS = 1e-9;

    // Robust sigma of a 1-D subband via MAD.
    internal static double subbandSigma(double[] w) {
      // Computes the median of |w − median(w)| divided by MAD_SIGMA; even lengths average the two
      // middle values. Example: {1, 2, 10} has median 2 and deviations that sort to {0, 1, 8}, so
      // the MAD is 1 and the result is about 1.483. Sorting happens on copies, so w keeps its
      // order, and an empty array throws at sorted[-1].
      int n = w.Length;
      double[] sorted = new double[n];
      w.CopyTo(sorted, 0);
      System.Array.Sort(sorted);
      double median = n % 2 == 1 ? sorted[n / 2]
                                 : (sorted[(n / 2) - 1] + sorted[n / 2]) / 2.0;
      double[] devs = new double[n];
      for (int i = 0; i <= n - 1; i++) {
        devs[i] = System.Math.Abs(w[i] - median);
      }
      System.Array.Sort(devs);
      double mad = n % 2 == 1 ? devs[n / 2]
                              : (devs[(n / 2) - 1] + devs[n / 2]) / 2.0;
      return mad / MAD_SIGMA;
    }

    /// <summary>
    /// Smallest lv with 2^lv ≥ min(w, h). For 100×60, s runs 1, 2, 4, …, 64 and lv ends at 6; a
    /// shorter side of 1 or less gives 0.
    /// </summary>
    internal static int maxLevels(int w, int h) {
      int mn = w < h ? w : h;
      int lv = 0;
      int s = 1;
      while (s < mn) {
        lv += 1;
        s *= 2;
      }
      return lv;
    }

    public static void denoiseTile(NoiseModel model, int levels, double[] pixels, int w, int h) {
      // A null model also takes this branch, since it is not Parametric.
      if (model is NoiseModel.Uniform || !(model is NoiseModel.Parametric)) {
        gaussianCore(levels, pixels, w, h);
        return;
      }

      NoiseModel.Parametric param = (NoiseModel.Parametric)model;
      double readNoise = param.readNoise;
      double offset = param.offset;
      double gain = param.gain;
      // Non-positive gain is diverted because DenoiseAnscombe divides by gain in 2/gain and
      // readNoise²/gain.
      if (gain <= 0.0) {
        gaussianCore(levels, pixels, w, h);
        return;
      }

      DenoiseAnscombe(levels, pixels, w, h, readNoise, offset, gain, null);
    }

    /// <summary>
    /// Flags a pixel whose value exceeds the median of its 3×3 neighbourhood (itself included) by
    /// more than k times the median absolute deviation of those nine values. With k ≥ 0, only
    /// pixels above the median can be flagged. Example: eight 10s around a 50 give median 10 and
    /// dbar 0, so 40 &gt; 0 flags it.
    /// </summary>
    public static bool[] hotPixelMask(double k, double[] pixels, int w, int h) {
      bool[] mask = new bool[w * h];
      double[] nbrs = new double[9];
      double[] devs = new double[9];
      for (int y = 0; y <= h - 1; y++) {
        for (int x = 0; x <= w - 1; x++) {
          int cnt = 0;
          foreach (int dy in System.Linq.Enumerable.Range(-1, 3)) {
            // Clamping keeps exactly nine samples, so at borders and corners edge pixels are
            // counted more than once.
            int yy = System.Math.Min(h - 1, System.Math.Max(0, y + dy));
            foreach (int dx in System.Linq.Enumerable.Range(-1, 3)) {
              int xx = System.Math.Min(w - 1, System.Math.Max(0, x + dx));
              nbrs[cnt] = pixels[(yy * w) + xx];
              cnt = cnt + 1;
            }
          }
          double p = pixels[(y * w) + x];
          System.Array.Sort(nbrs);
          double med = nbrs[4];
          for (int i = 0; i <= 8; i++) {
            devs[i] = System.Math.Abs(nbrs[i] - med);
          }
          System.Array.Sort(devs);
          double dbar = devs[4];
          if (p - med > k * dbar) {
            mask[(y * w) + x] = true;
          }
        }
      }
      return mask;
    }

    /// <summary>
    /// Returns a new array and leaves master unchanged. Medians are read from master rather than
    /// tmp, so an already replaced pixel never feeds a neighbour's median, whatever the scan order.
    /// </summary>
    public static double[] denoiseMasterPreservingHot(NoiseModel model, int levels, double k, double[] master, int w, int h) {
      int n = w * h;
      bool[] mask = hotPixelMask(k, master, w, h);
      double[] tmp = new double[n];
      master.CopyTo(tmp, 0);
      double[] nbrs = new double[9];
      for (int y = 0; y <= h - 1; y++) {
        for (int x = 0; x <= w - 1; x++) {
          if (mask[(y * w) + x]) {
            int cnt = 0;
            foreach (int dy in System.Linq.Enumerable.Range(-1, 3)) {
              int yy = System.Math.Min(h - 1, System.Math.Max(0, y + dy));
              foreach (int dx in System.Linq.Enumerable.Range(-1, 3)) {
                int xx = System.Math.Min(w - 1, System.Math.Max(0, x + dx));
                nbrs[cnt] = master[(yy * w) + xx];
                cnt = cnt + 1;
              }
            }
            System.Array.Sort(nbrs);
            tmp[(y * w) + x] = nbrs[4];
          }
        }
      }
      // The denoiser sees medians in place of flagged values; the loop below then restores those
      // pixels exactly.
      denoiseTile(model, levels, tmp, w, h);
      for (int i = 0; i <= n - 1; i++) {
        if (mask[i]) {
          tmp[i] = master[i];
        }
      }
      return tmp;
    }

    /// <summary>
    /// Fits the shrinkage w -> a·w + b·w·(1 − exp(−w²/(12σ²))) to the whole subband by minimising
    /// a SURE estimate and applies it in place; an ill-conditioned system leaves the coefficients
    /// unchanged.
    /// </summary>
    internal static void ApplyWienerShrinkage(double[] w, int n, double sigma, Microsoft.FSharp.Core.Unit unitVar) {
      // ti = w(1 − e) is the second basis term and ui is its derivative in w, 1 − e + w²e/(6σ²),
      // which is why invB uses 6σ². sigma must be non-zero because both factors divide by σ².
      double sigma2 = sigma * sigma;
      double invC = 1.0 / (12.0 * sigma2);
      double invB = 1.0 / (6.0 * sigma2);
      double sww = 0.0;
      double swt = 0.0;
      double stt = 0.0;
      double stw = 0.0;
      double sumt = 0.0;
      for (int i = 0; i <= n - 1; i++) {
        double wi = w[i];
        double wi2 = wi * wi;
        double e = System.Math.Exp(-(wi2 * invC));
        double ti = wi * (1.0 - e);
        double ui = 1.0 - e + (wi2 * invB * e);
        sww += wi2;
        swt += wi * ti;
        stt += ti * ti;
        stw += wi2 - sigma2;
        sumt += (wi * ti) - (sigma2 * ui);
      }
      // a and b solve the normal equations [sww swt; swt stt]·[a; b] = [stw; sumt] by Cramer's
      // rule.
      double det = (sww * stt) - (swt * swt);
      double a = 0.0;
      double b = 0.0;
      // Example: an all-zero subband gives ti = 0, so sww = stt = 0 and det = 0, and the identity
      // a = 1, b = 0 is kept.
      if (System.Math.Abs(det) <= System.Math.Max(1e-12,
                                                  Denoise.SIGMA_EPS * sww * stt)) {
        a = 1.0;
        b = 0.0;
      }
      else {
        a = ((stw * stt) - (sumt * swt)) / det;
        b = ((sww * sumt) - (swt * stw)) / det;
      }
      // Only the first n entries are read and rewritten.
      for (int i = 0; i <= n - 1; i++) {
        double wi = w[i];
        double wi2 = wi * wi;
        double e = System.Math.Exp(-(wi2 * invC));
        double ti = wi * (1.0 - e);
        w[i] = (a * wi) + (b * ti);
      }
    }

    internal static void DenoiseWaveletLevels(double[] pixels, int w, int h, int n, int lv,
                             Microsoft.FSharp.Core.Unit unitVar) {
      // Works on a copy and writes pixels only at the end; n must equal w·h. The spacing s doubles
      // each level, and each sample pairs with the one s columns left or s rows above.
      double[] cur = Microsoft.FSharp.Collections.ArrayModule.Copy<double>(pixels);
      double[] acc = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      double[] tmpA = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      double[] tmpB = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      double[] tmpC = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      double[] dH = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      double[] dV = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      double[] dD = Microsoft.FSharp.Collections.ArrayModule.ZeroCreate<double>(n);
      for (int level = 1; level <= lv; ++level) {
        int s = 1 << (level - 1);
        // Horizontal pass: low part of each row into tmpB, high part into tmpA.
        for (int y = 0; y <= h - 1; ++y) {
          int row = y * w;
          for (int x = 0; x <= w - 1; ++x) {
            int xm = x - s;
            // Partners left of column 0 clamp to column 0, so x = 0 pairs with itself and its high
            // part is 0.
            int xmm = xm < 0 ? 0 : xm;
            double a = cur[row + x];
            double b = cur[row + xmm];
            tmpB[row + x] = (a + b) * 0.5;
            tmpA[row + x] = (a - b) * 0.5;
          }
        }
        // Vertical pass on the low part then the high part: low-pass into tmpC plus three detail subbands.
        for (int y = 0; y <= h - 1; ++y) {
          int ym = y - s;
          int ymm = ym < 0 ? 0 : ym;
          int row = y * w;
          int rowm = ymm * w;
          for (int x = 0; x <= w - 1; ++x) {
            double l = tmpB[row + x];
            double lm = tmpB[rowm + x];
            tmpC[row + x] = (l + lm) * 0.5;
            dV[row + x] = (l - lm) * 0.5;
            double hi = tmpA[row + x];
            double him = tmpA[rowm + x];
            dH[row + x] = (hi + him) * 0.5;
            dD[row + x] = (hi - him) * 0.5;
          }
        }
        // Only the three detail arrays go to sureLetShrink; whatever they hold afterwards is what
        // gets accumulated.
        Denoise.sureLetShrink(dV);
        Denoise.sureLetShrink(dH);
        Denoise.sureLetShrink(dD);
        // Accumulate this scale's shrunk details; recurse on the low-pass.
        for (int k = 0; k <= n - 1; ++k) {
          // With unchanged details this rebuilds the input exactly: tmpC + dV equals tmpB, dH + dD
          // equals tmpA, and tmpB + tmpA equals cur. Example: a = 6 and b = 2 give low 4 and high
          // 2, which sum back to 6.
          acc[k] = acc[k] + dV[k] + dH[k] + dD[k];
          cur[k] = tmpC[k];
        }
      }
      for (int k = 0; k <= n - 1; ++k) {
        pixels[k] = acc[k] + cur[k];
      }
    }

    internal static void DenoiseAnscombe(int levels, double[] pixels, int w, int h,
                             double readNoise, double offset, double gain,
                             Microsoft.FSharp.Core.Unit unitVar) {
      int n = w * h;
      // Example: gain 2, readNoise 0, offset 0 and x = 4 give C = 1.5, v = 9.5 and z ≈ 3.082. The
      // inverse uses ga = 0.5 and gb = 0.75, giving 0.5·9.5 − 0.75 = 4.
      double C = (0.375 * gain * gain) + (readNoise * readNoise);
      double twoOverGain = 2.0 / gain;
      // Generalised Anscombe forward transform; non-positive arguments map to 0.
      for (int i = 0; i <= n - 1; i++) {
        double v = gain * (pixels[i] + offset) + C;
        pixels[i] = v > 0.0 ? twoOverGain * System.Math.Sqrt(v) : 0.0;
      }
      Denoise.gaussianCore(levels, pixels, w, h);
      // Exact algebraic inverse of the forward transform.
      double ga = gain * 0.25;
      double gb = (0.375 * gain) + ((readNoise * readNoise) / gain) + offset;
      // A pixel whose forward argument was non-positive was set to 0 and comes back as −gb rather
      // than its original value.
      for (int i = 0; i <= n - 1; i++) {
        double zd = pixels[i];
        pixels[i] = (ga * zd * zd) - gb;
      }
    }
  }
}
