using System;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using Microsoft.FSharp.Core;

namespace FensaTor.PreProcessing;

public static partial class Integration
{
    /// <summary>
    /// Sigma-rejection parameters from the request's JSON text {"low", "high", "maxIterations"};
    /// a missing text, bad JSON or a missing key gives the shipped recipe's 3.0, 3.0, 5.
    /// </summary>
    public static (double, double, int) parseSigmaParams(FSharpOption<string> rejParamsJson)
    {
        if (rejParamsJson == null || string.IsNullOrWhiteSpace(rejParamsJson.Value))
        {
            return (3.0, 3.0, 5);
        }
        try
        {
            using JsonDocument doc = JsonDocument.Parse(rejParamsJson.Value);
            JsonElement el = doc.RootElement;
            if (el.ValueKind != JsonValueKind.Object)
            {
                return (3.0, 3.0, 5);
            }
            return (TryGetDouble(el, "low", 3.0), TryGetDouble(el, "high", 3.0), TryGetInt32(el, "maxIterations", 5));
        }
        catch (Exception e) when (e is JsonException || e is FormatException)
        {
            return (3.0, 3.0, 5);
        }
    }

    /// <summary>Whole-array sigma clip; the input array is left as it is.</summary>
    public static double[] sigmaClip(double lowSigma, double highSigma, int maxIter, double[] pixels)
    {
        return ClipSigmaRecursive(lowSigma, highSigma, maxIter, pixels, 0);
    }

    /// <summary>Whole-array linear-fit clip on a copy; the survivors come back sorted.</summary>
    public static double[] linearFitClip(double lowSigma, double highSigma, int maxIter, double[] pixels)
    {
        int n = pixels.Length;
        double[] col = (double[])pixels.Clone();
        int kept = linearFitInPlace(lowSigma, highSigma, maxIter, col, new double[n], new double[n], n);
        Array.Resize(ref col, kept);
        return col;
    }

    /// <summary>
    /// Weighted mean after dropping the one lowest and one highest value (weights move with their
    /// values); with two or fewer values the plain weighted mean.
    /// </summary>
    public static double minMaxWeightedMeanInPlace(double[] col, double[] w, int n)
    {
        if (n <= 2)
        {
            return weightedMeanRange(col, w, 0, n - 1);
        }
        Array.Sort(col, w, 0, n);
        return weightedMeanRange(col, w, 1, n - 2);
    }

    /// <summary>
    /// Samples of a cached tile: Brotli-compressed little-endian samples, float32 for the float
    /// formats and uint16 otherwise.
    /// </summary>
    public static double[] decompressTile(SampleFormat fmt, byte[] compressed)
    {
        byte[] raw;
        using (var input = new MemoryStream(compressed))
        using (var brotli = new BrotliStream(input, CompressionMode.Decompress))
        using (var output = new MemoryStream())
        {
            brotli.CopyTo(output);
            raw = output.ToArray();
        }
        if (fmt.Tag == SampleFormat.Tags.Float32 || fmt.Tag == SampleFormat.Tags.Float64)
        {
            double[] f = new double[raw.Length / 4];
            for (int i = 0; i < f.Length; i++)
            {
                f[i] = System.Buffers.Binary.BinaryPrimitives.ReadSingleLittleEndian(raw.AsSpan(i * 4, 4));
            }
            return f;
        }
        double[] u = new double[raw.Length / 2];
        for (int i = 0; i < u.Length; i++)
        {
            u[i] = ReadLittleEndianUInt16(raw, i);
        }
        return u;
    }
}
