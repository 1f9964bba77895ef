/*
 * Computes, for one point of a PV line, the tool's X reference direction and R angle from the
 * tool-pose hints attached to that line. BuildCumulativeLengths produces the running-length table
 * that Resolve passes on to Interpolate as the blend coordinate. The table is a parameter, so one
 * table can serve many point indices. Resolve first walks the sorted hints to settle the mode,
 * then interpolates the two angles and turns the chosen direction about the point's tool axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

/// <summary>
/// PVLine の RedundantHint_ToolPose から各点の工具X基準ベクトルとR角を求める。
/// X系統(モード)はヒント点以降に保持、X角・R角はヒント点間を累積長で線形補間する。
/// </summary>
public static class ToolPoseHintResolver
{
    /// <summary>各点までの累積長（先頭=0）</summary>
    public static double[] BuildCumulativeLengths(PVLine line)
    {
        var pts = line.Points;
        var cum = new double[pts.Count];
        // Entry 0 stays 0. Points at x = 0, 3 and 7 give {0, 3, 7}, and an empty line gives an
        // empty array.
        for (int i = 1; i < pts.Count; i++)
            cum[i] = cum[i - 1] + pts[i - 1].Pt.DistanceTo(pts[i].Pt);
        return cum;
    }

    public static ToolXRefMode ToToolXRefMode(TcpXMode mode) => mode switch
    {
        TcpXMode.LeadingTangent => ToolXRefMode.FixedTangent,
        TcpXMode.FixedWorld => ToolXRefMode.World,
        _ => ToolXRefMode.Tangent,
    };

    /// <summary>
    /// 点 i の (X基準ベクトル, R角[deg])。ヒントが無ければ defaultMode / defaultXAngleDeg / defaultRAngleDeg。
    /// World/Fixed: worldDir、Tangent: 点の接線、FixedTangent: ヒント点の接線（無ければ leadingTangent）。
    /// </summary>
    public static (Vector3d XRefVector, double RAngleDeg) Resolve(PVLine line, double[] cum, int i,
        Vector3d worldDir, Vector3d leadingTangent, ToolXRefMode defaultMode,
        double defaultXAngleDeg, double defaultRAngleDeg)
    {
        if (line.Points.Count == 0) return (worldDir, defaultRAngleDeg);
        // An out-of-range index is clamped to the first or last point instead of throwing.
        i = Math.Max(0, Math.Min(i, line.Points.Count - 1));
        // Sorting by index lets both the mode loop and Interpolate stop at the first hint that
        // lies past i.
        var hints = line.Hints.OfType<RedundantHint_ToolPose>().OrderBy(h => h.IndexForPV3).ToList();

        ToolXRefMode mode = defaultMode;
        Vector3d fixedTangent = leadingTangent;
        foreach (var h in hints)
        {
            if (h.IndexForPV3 > i) break;
            // A hint without a mode still takes part in angle interpolation, but it leaves the
            // current mode and fixed tangent unchanged.
            if (h.XMode == null) continue;
            mode = h.XMode.Value;
            int hi = Math.Max(0, Math.Min(h.IndexForPV3, line.Points.Count - 1));
            // The last mode-setting hint at or before i wins. Its own stored tangent, when
            // present, overrides the tangent of its point.
            fixedTangent = h.FixedTangentAtHint ?? line.Points[hi].Tangent;
        }

        double xAngle = Interpolate(hints, h => h.XAngleDeg, cum, i, defaultXAngleDeg);
        double rAngle = Interpolate(hints, h => h.RAngleDeg, cum, i, defaultRAngleDeg);

        PV3 pv = line.Points[i];
        Vector3d xRef = mode switch
        {
            ToolXRefMode.Tangent => pv.Tangent,
            ToolXRefMode.FixedTangent => fixedTangent,
            _ => worldDir,
        };
        Vector3d axis = pv.ToolAxis;
        // Unitize both normalizes the axis and reports a zero-length one, in which case the X
        // reference is returned unrotated.
        if (xAngle != 0 && axis.Unitize())
            xRef.Rotate(RhinoMath.ToRadians(xAngle), axis);
        return (xRef, rAngle);
    }

    // 前後のヒント値を累積長で補間（前が無ければ既定値、後が無ければ前の値を保持）
    private static double Interpolate(List<RedundantHint_ToolPose> hints, Func<RedundantHint_ToolPose, double?> value,
        double[] cum, int i, double defaultValue)
    {
        RedundantHint_ToolPose prev = null, next = null;
        foreach (var h in hints)
        {
            // Hints with no value for this angle are skipped, so the bracketing pair is the
            // nearest hints that do set it.
            if (value(h) == null) continue;
            if (h.IndexForPV3 <= i) prev = h;
            else { next = h; break; }
        }
        if (prev == null) return defaultValue;
        // Without a later hint, or without a length table, the earlier value is held rather than
        // blended.
        if (next == null || cum == null) return value(prev).Value;
        double s0 = CumAt(cum, prev.IndexForPV3), s1 = CumAt(cum, next.IndexForPV3);
        // Suppose hints lie at lengths 10 and 30 with values 0 and 90, and the point lies at
        // length 15. Then t = 0.25 and the result is 22.5. Hints at the same length give t = 0, so
        // the earlier value is used.
        double t = s1 - s0 > 1e-12 ? (CumAt(cum, i) - s0) / (s1 - s0) : 0;
        return value(prev).Value + (value(next).Value - value(prev).Value) * t;
    }

    /// <summary>
    /// The index is clamped, so a hint that points past the table reads the last length.
    /// </summary>
    private static double CumAt(double[] cum, int i) => cum.Length == 0 ? 0 : cum[Math.Max(0, Math.Min(i, cum.Length - 1))];
}
