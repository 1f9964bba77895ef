/*
 * Turns a tool direction (vx, vy, vz) into the rotary-axis angles a given machine type would use,
 * then tests those angles against limits supplied by the caller. ComputeAxisAngles calls the
 * machine's Forward routine with a zero position and keeps only the angle outputs; IsWithinLimits
 * walks the returned pairs in order and reports the first one outside its range.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public static class RotaryAxisReachability
{
    /// <summary>
    /// 指定 <paramref name="machineAxis"/> で使う回転軸の角度を返す。<br/>
    /// XYZAC では計算結果により返す角度が 0〜2 軸に変わる。
    /// </summary>
    public static (string Axis, double Deg)[] ComputeAxisAngles(
        MachineAxis machineAxis,
        double vx, double vy, double vz,
        bool invAxisA, bool invAxisB, bool invAxisC)
    {
        switch (machineAxis)
        {
            case MachineAxis.XYZA:
            {
                // Item4 is the only component read from the result.
                double a = AxisMathXYZA.Forward(0, 0, 0, vx, vy, vz, invAxisA).Item4;
                return new[] { ("A", a) };
            }
            case MachineAxis.XYZB:
            {
                double b = AxisMathXYZB.Forward(0, 0, 0, vx, vy, vz, invAxisB).Item4;
                return new[] { ("B", b) };
            }
            case MachineAxis.XYZAC:
            {
                var (_, _, _, a, c, posA, posC) =
                    AxisMathXYZAC.Forward(0, 0, 0, vx, vy, vz, 0, 0, 0, invAxisA, invAxisC);
                // With both flags set no angles are returned, so IsWithinLimits then succeeds;
                // posA alone drops A and returns only C, posC alone drops C.
                if (posA && posC) return Array.Empty<(string, double)>();
                if (posA) return new[] { ("C", c) };
                if (posC) return new[] { ("A", a) };
                return new[] { ("A", a), ("C", c) };
            }
            // Machine types without a case yield no angles to check.
            default:
                return Array.Empty<(string, double)>();
        }
    }

    /// <summary>
    /// 角度列が軸可動域内かを判定する。<br/>
    /// <paramref name="limitLookup"/> は軸名から (Exists, Min, Max) を返す（無い軸は Exists=false）。
    /// 可動域内なら <paramref name="violatingAxis"/> は null、違反なら
    /// (Axis, Deg, Min, Max) を返して false を返す。
    /// </summary>
    public static bool IsWithinLimits(
        (string Axis, double Deg)[] angles,
        Func<string, (bool Exists, double Min, double Max)> limitLookup,
        out string violatingAxis,
        out double violatingDeg,
        out double violatingMin,
        out double violatingMax)
    {
        foreach (var (axis, deg) in angles)
        {
            var (exists, min, max) = limitLookup(axis);
            // Axes the lookup does not know are skipped rather than failed. Bounds are inclusive
            // with no tolerance: A at 95 with limits -90..90 returns false reporting A, 95, -90,
            // 90.
            if (!exists) continue;
            if (deg < min || deg > max)
            {
                violatingAxis = axis;
                violatingDeg = deg;
                violatingMin = min;
                violatingMax = max;
                return false;
            }
        }
        // On success the out values are cleared to null and zeros; an empty angle list also ends
        // here.
        violatingAxis = null;
        violatingDeg = 0;
        violatingMin = 0;
        violatingMax = 0;
        return true;
    }
}
