using System;

namespace FensaTor.PreProcessing;

public static partial class RotationAngle
{
    /// <summary>Wraps an angle into [−180, 180) degrees, e.g. 190 → −170.</summary>
    public static double normalize(double angle) => ((angle + 180.0) % 360.0 + 360.0) % 360.0 - 180.0;

    /// <summary>Short-way distance between two angles in degrees, 0 to 180 (179 and −179 are 2 apart).</summary>
    public static double distance(double a, double b) => Math.Abs(normalize(a - b));
}
