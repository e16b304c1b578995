/*
 * Converts raw sample bytes into numeric arrays and resizes images by averaging rectangles of
 * source pixels. decodeAllSamples reads each sample through readSample for the given SampleFormat.
 * downsample and downsampleF32 read samples from the bytes as they average, while
 * downsampleFromF32 and downsampleChained average arrays that were decoded earlier. The four
 * resizers compute their windows with the same rule from the width and height ratios and write
 * results row by row into a new array, so an output can be fed back in as the next source.
 * SampleFormatModule turns a format tag into a printable name.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace FensaTor.PreProcessing;

public static partial class Decode
{
    /// <summary>
    /// Decodes the first `pixelCount` samples of `src`.
    /// </summary>
    public static double[] decodeAllSamples(ReadOnlyMemory<byte> src, int pixelCount, SampleFormat fmt)
    {
        // A negative count throws ArgumentException before anything is allocated; a count of 0
        // returns an empty array.
        if (pixelCount < 0)
        {
            throw new ArgumentException(string.Format("{0}\n{1} = {2}", LanguagePrimitives.ErrorStrings.InputMustBeNonNegativeString, "count", pixelCount), "count");
        }
        else
        {
            double[] arr = new double[pixelCount];
            int i = 0;
            while (i < arr.Length)
            {
                // Samples are fetched one at a time by index through readSample, with fmt passed
                // on each call.
                arr[i] = readSample(src, i, fmt);
                i = i + 1;
            }
            return arr;
        }
    }

    /// <summary>
    /// Shrinks or stretches a row-major srcW×srcH image held as raw samples to dstW×dstH, setting
    /// each output pixel to the mean of a source window. Windows may overlap: with srcW = 5 and
    /// dstW = 2 the ratio is 2.5, so pixel 0 averages columns 0–2 and pixel 1 averages columns 2–4.
    /// When dst is larger, windows shrink to one pixel and repeat: srcW = 2 and dstW = 4 give
    /// columns 0, 0, 1, 1.
    /// </summary>
    public static double[] downsample(ReadOnlyMemory<byte> src, int srcW, int srcH, SampleFormat fmt, int dstW, int dstH)
    {
        // If dstW or dstH is 0, dst is empty and the matching loop runs no iterations, so the
        // infinite or NaN ratio that the zero produces is never used.
        double xRatio = (double)srcW / (double)dstW;
        double yRatio = (double)srcH / (double)dstH;
        double[] dst = ArrayModule.ZeroCreate<double>(dstW * dstH);
        int scanY = 0;
        int stopY = dstH - 1;
        while (scanY <= stopY)
        {
            // yLo truncates toward zero, which acts as a floor because the indices are
            // non-negative; yHi rounds the window's far edge up so that partly covered source rows
            // are included.
            int yLo = (int)(scanY * yRatio);
            int yHi = (int)Math.Ceiling((scanY + 1) * yRatio);
            int minYEnd = yLo + 1;
            // yHi is capped at srcH to stay inside the image, and yEnd is kept at least yLo + 1 so
            // that every window holds at least one row, even when yRatio is below 1.
            int clampedYHi = ((srcH < yHi) ? srcH : yHi);
            int yEnd = ((minYEnd < clampedYHi) ? clampedYHi : minYEnd);
            int scanX = 0;
            int stopX = dstW - 1;
            while (scanX <= stopX)
            {
                int xLo = (int)(scanX * xRatio);
                int xHi = (int)Math.Ceiling((scanX + 1) * xRatio);
                int minXEnd = xLo + 1;
                int clampedXHi = ((srcW < xHi) ? srcW : xHi);
                int xEnd = ((minXEnd < clampedXHi) ? clampedXHi : minXEnd);
                double sum = 0.0;
                int count = 0;
                int yy = yLo;
                int lastY = yEnd - 1;
                if (lastY >= yy)
                {
                    do
                    {
                        int xx = xLo;
                        int lastX = xEnd - 1;
                        if (lastX >= xx)
                        {
                            do
                            {
                                // Row yy starts at offset yy * srcW in the flat row-major source.
                                sum = sum + readSample(src, yy * srcW + xx, fmt);
                                count = count + 1;
                                xx = xx + 1;
                            } while (xx != lastX + 1);
                        }
                        yy++;
                    } while (yy != lastY + 1);
                }
                // The window mean is stored at the output pixel's row-major slot.
                dst[scanY * dstW + scanX] = count > 0 ? sum / count : 0.0;
                scanX = scanX + 1;
            }
            scanY = scanY + 1;
        }
        return dst;
    }

    /// <summary>
    /// Uses the same windows as downsample, but reads with readSampleF32 and keeps the sum in
    /// float, so the mean is computed in single precision throughout.
    /// </summary>
    public static float[] downsampleF32(ReadOnlyMemory<byte> src, int srcW, int srcH, SampleFormat fmt, int dstW, int dstH)
    {
        double xRatio = (double)srcW / (double)dstW;
        double yRatio = (double)srcH / (double)dstH;
        float[] dst = ArrayModule.ZeroCreate<float>(dstW * dstH);
        int scanY = 0;
        int stopY = dstH - 1;
        while (scanY <= stopY)
        {
            int yLo = (int)(scanY * yRatio);
            int yHi = (int)Math.Ceiling((scanY + 1) * yRatio);
            int minYEnd = yLo + 1;
            int clampedYHi = ((srcH < yHi) ? srcH : yHi);
            int yEnd = ((minYEnd < clampedYHi) ? clampedYHi : minYEnd);
            int scanX = 0;
            int stopX = dstW - 1;
            while (scanX <= stopX)
            {
                int xLo = (int)(scanX * xRatio);
                int xHi = (int)Math.Ceiling((scanX + 1) * xRatio);
                int minXEnd = xLo + 1;
                int clampedXHi = ((srcW < xHi) ? srcW : xHi);
                int xEnd = ((minXEnd < clampedXHi) ? clampedXHi : minXEnd);
                float sum = 0.0f;
                int count = 0;
                int yy = yLo;
                int lastY = yEnd - 1;
                if (lastY >= yy)
                {
                    do
                    {
                        int xx = xLo;
                        int lastX = xEnd - 1;
                        if (lastX >= xx)
                        {
                            do
                            {
                                sum = sum + readSampleF32(src, yy * srcW + xx, fmt);
                                count = count + 1;
                                xx = xx + 1;
                            } while (xx != lastX + 1);
                        }
                        yy++;
                    } while (yy != lastY + 1);
                }
                dst[scanY * dstW + scanX] = count > 0 ? sum / count : 0.0f;
                scanX = scanX + 1;
            }
            scanY = scanY + 1;
        }
        return dst;
    }

    /// <summary>
    /// Applies the same windowing to samples already decoded into a float array, such as the output
    /// of downsampleF32. The array must hold at least srcW * srcH values laid out row by row.
    /// </summary>
    public static float[] downsampleFromF32(float[] src, int srcW, int srcH, int dstW, int dstH)
    {
        double xRatio = (double)srcW / (double)dstW;
        double yRatio = (double)srcH / (double)dstH;
        float[] dst = ArrayModule.ZeroCreate<float>(dstW * dstH);
        int scanY = 0;
        int stopY = dstH - 1;
        while (scanY <= stopY)
        {
            int yLo = (int)(scanY * yRatio);
            int yHi = (int)Math.Ceiling((scanY + 1) * yRatio);
            int minYEnd = yLo + 1;
            int clampedYHi = ((srcH < yHi) ? srcH : yHi);
            int yEnd = ((minYEnd < clampedYHi) ? clampedYHi : minYEnd);
            int scanX = 0;
            int stopX = dstW - 1;
            while (scanX <= stopX)
            {
                int xLo = (int)(scanX * xRatio);
                int xHi = (int)Math.Ceiling((scanX + 1) * xRatio);
                int minXEnd = xLo + 1;
                int clampedXHi = ((srcW < xHi) ? srcW : xHi);
                int xEnd = ((minXEnd < clampedXHi) ? clampedXHi : minXEnd);
                float sum = 0.0f;
                int count = 0;
                int yy = yLo;
                int lastY = yEnd - 1;
                if (lastY >= yy)
                {
                    do
                    {
                        int xx = xLo;
                        int lastX = xEnd - 1;
                        if (lastX >= xx)
                        {
                            do
                            {
                                sum = sum + src[yy * srcW + xx];
                                count = count + 1;
                                xx = xx + 1;
                            } while (xx != lastX + 1);
                        }
                        yy++;
                    } while (yy != lastY + 1);
                }
                dst[scanY * dstW + scanX] = count > 0 ? sum / count : 0.0f;
                scanX = scanX + 1;
            }
            scanY = scanY + 1;
        }
        return dst;
    }

    /// <summary>
    /// Double counterpart of downsampleFromF32: averages an already decoded row-major array, such
    /// as the result of decodeAllSamples or downsample, so an image can be reduced again in a
    /// further pass.
    /// </summary>
    public static double[] downsampleChained(double[] src, int srcW, int srcH, int dstW, int dstH)
    {
        double xRatio = (double)srcW / (double)dstW;
        double yRatio = (double)srcH / (double)dstH;
        double[] dst = ArrayModule.ZeroCreate<double>(dstW * dstH);
        int scanY = 0;
        int stopY = dstH - 1;
        while (scanY <= stopY)
        {
            int yLo = (int)(scanY * yRatio);
            int yHi = (int)Math.Ceiling((scanY + 1) * yRatio);
            int minYEnd = yLo + 1;
            int clampedYHi = ((srcH < yHi) ? srcH : yHi);
            int yEnd = ((minYEnd < clampedYHi) ? clampedYHi : minYEnd);
            int scanX = 0;
            int stopX = dstW - 1;
            while (scanX <= stopX)
            {
                int xLo = (int)(scanX * xRatio);
                int xHi = (int)Math.Ceiling((scanX + 1) * xRatio);
                int minXEnd = xLo + 1;
                int clampedXHi = ((srcW < xHi) ? srcW : xHi);
                int xEnd = ((minXEnd < clampedXHi) ? clampedXHi : minXEnd);
                double sum = 0.0;
                int count = 0;
                int yy = yLo;
                int lastY = yEnd - 1;
                if (lastY >= yy)
                {
                    do
                    {
                        int xx = xLo;
                        int lastX = xEnd - 1;
                        if (lastX >= xx)
                        {
                            do
                            {
                                // src is indexed directly, so if src.Length is below srcW * srcH,
                                // reading the last rows throws IndexOutOfRangeException.
                                sum = sum + src[yy * srcW + xx];
                                count = count + 1;
                                xx = xx + 1;
                            } while (xx != lastX + 1);
                        }
                        yy++;
                    } while (yy != lastY + 1);
                }
                dst[scanY * dstW + scanX] = count > 0 ? sum / count : 0.0;
                scanX = scanX + 1;
            }
            scanY = scanY + 1;
        }
        return dst;
    }
}



/// <summary>
/// Marks the class as an F# module for F# callers.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class SampleFormatModule
{
    /// <summary>Display name for diagnostics.</summary>
    public static string formatName(SampleFormat _arg1)
    {
        // Tags 0 to 3 have their own names; any other tag value falls to the default and reports
        // Float64.
        switch (_arg1.Tag)
        {
            case 0:
                return "UInt8";
            case 1:
                return "UInt16";
            case 2:
                return "UInt32";
            case 3:
                return "Float32";
            default:
                return "Float64";
        }                
    }
}
