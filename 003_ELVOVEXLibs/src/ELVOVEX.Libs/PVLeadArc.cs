/*
 * Extends a PVLine with circular lead-in and lead-out arcs tangent to its first and last samples.
 * ComputeArcSegments sizes each arc, TryBuildArcSamples places its points around a center offset
 * along ToolSide from the end sample, and FollowNormals optionally tilts their tool axes. The
 * lead-in goes in first and shifts FeedChanges, and the lead-out then starts from the original
 * last sample.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

// 円弧リード。加工 PVLine の先頭・末尾の PV3 点に接する円弧の点列を、先頭の前と末尾の後に追加する。
public static class PVLeadArc
{
    private const double Eps = 1e-6;

    public static void AddLeads(PVLine pv, double radius, double angleDeg,
        PrecisionParams prec, RhinoDoc doc)
        => AddLeads(pv, radius, angleDeg, prec, doc, 1.0, false, null, null, 0.0, null);

    // arcDensity: 円弧の点密度の倍率。followPV（通過曲線 curve があるとき）: 円弧上の工具軸を
    // leadInNormal / leadOutNormal（円弧の点 → 法線）へ coef[%] だけ端点の工具軸から寄せる。
    // 先頭に足した点の数だけ pv.FeedChanges の index をずらす。
    public static void AddLeads(PVLine pv, double radius, double angleDeg,
        PrecisionParams prec, RhinoDoc doc, double arcDensity, bool followPV, Curve curve,
        Func<Point3d, Vector3d> leadInNormal, double coef, Func<Point3d, Vector3d> leadOutNormal)
    {
        if (pv == null || pv.Points == null || doc == null) return;
        // A non-positive radius or angle, or fewer than two samples, leaves the line untouched.
        if (radius <= Eps || angleDeg <= Eps || pv.Points.Count < 2) return;

        var sweep = RhinoMath.ToRadians(angleDeg);
        var (tolLen, tolAng, _, maxLen) = CurveConvert.Resolve(prec, doc);
        var nSeg = ComputeArcSegments(radius, sweep, tolLen, tolAng, maxLen);
        // Density scales the count with a floor of two; a density at or below Eps keeps the
        // computed count.
        if (arcDensity > Eps) nSeg = Math.Max(2, (int)Math.Ceiling(nSeg * arcDensity));
        bool follow = followPV && curve != null;

        var start = pv.Points[0];
        if (TryBuildArcSamples(start, radius, sweep, nSeg, forward: false, out var beginArc))
        {
            if (follow) FollowNormals(beginArc, start.ToolAxis, leadInNormal, coef);
            pv.Points.InsertRange(0, beginArc);
            // Feed changes index into Points, so each one shifts by the number of inserted lead-in
            // samples to stay on the same point.
            for (int i = 0; i < pv.FeedChanges.Count; i++)
                pv.FeedChanges[i] = new FeedPercentChange(pv.FeedChanges[i].Index + beginArc.Count, pv.FeedChanges[i].Percent);
        }

        var end = pv.Points[^1];
        if (TryBuildArcSamples(end, radius, sweep, nSeg, forward: true, out var endArc))
        {
            if (follow) FollowNormals(endArc, end.ToolAxis, leadOutNormal, coef);
            pv.Points.AddRange(endArc);
        }
    }

    // 円弧点の工具軸 = 端点の工具軸と法線関数の値を coef[%]（0..100）で混ぜたもの
    private static void FollowNormals(List<PV3> arc, Vector3d anchorAxis, Func<Point3d, Vector3d> normalAt, double coef)
    {
        if (normalAt == null) return;
        // coef is a percentage clamped to 0..100. For example, 30 gives 0.7 of the end axis plus
        // 0.3 of the normal, which is then unitized. Samples whose blend is invalid or zero keep
        // their axis.
        double w = Math.Max(0.0, Math.Min(1.0, coef / 100.0));
        foreach (var p in arc)
        {
            var a = anchorAxis * (1.0 - w) + normalAt(p.Pt) * w;
            if (a.IsValid && a.Unitize()) p.ToolAxis = a;
        }
    }

    // 角度公差・位置公差（弦高）・最大長から円弧の分割数を求める（最低 2）
    private static int ComputeArcSegments(double radius, double sweepRad,
        double posTol, double angRad, double maxLen)
    {
        // Takes the largest count required by the angle step, the chord height and the maximum
        // length. Example: radius 5, a 90 degree sweep and a chord tolerance of 0.01 give
        // chordAngle = 2*acos(0.998) ≈ 0.1265 rad, and 1.5708/0.1265 ≈ 12.4 rounds up to 13
        // segments.
        int n = 2;
        if (angRad > Eps) n = Math.Max(n, (int)Math.Ceiling(sweepRad / angRad));
        if (posTol > Eps && posTol < radius)
        {
            double chordAngle = 2.0 * Math.Acos(1.0 - posTol / radius);
            if (chordAngle > Eps) n = Math.Max(n, (int)Math.Ceiling(sweepRad / chordAngle));
        }
        if (maxLen > Eps)
        {
            double len = radius * sweepRad;
            n = Math.Max(n, (int)Math.Ceiling(len / maxLen));
        }
        return n;
    }

    private static bool TryBuildArcSamples(PV3 anchor, double radius, double sweep,
        int segments, bool forward, out List<PV3> samples)
    {
        samples = new List<PV3>(segments);
        var tan = anchor.Tangent;
        var side = anchor.ToolSide;
        var axis = anchor.ToolAxis;
        if (!tan.Unitize()) return false;
        // ToolSide がゼロ（工具位置=中心 G40 など）だと円弧中心が Pt と一致して円弧にならないため例外にする。
        if (side.Length < 0.5)
            throw new InvalidOperationException(
                "円弧導入/退避: ToolSide がゼロベクトルです（工具位置=中心 G40 または Tangent∥ToolAxis）。" +
                "工具位置を左(G41)/右(G42)にするか、円弧半径を0にしてください。");
        var normal = Vector3d.CrossProduct(tan, side);
        if (!normal.Unitize()) return false;

        var center = anchor.Pt + radius * side;
        var radial = anchor.Pt - center;

        for (int i = 0; i < segments; i++)
        {
            // The anchor is excluded. Forward frac runs from 1/n to 1 and backward frac from -1 to
            // -1/n, so the lead-in ends next to the anchor and can be inserted before it
            // unchanged.
            double frac = forward ? (i + 1.0) / segments : -(segments - i) * 1.0 / segments;
            double theta = sweep * frac;

            var radial2 = radial;
            radial2.Rotate(theta, normal);
            var p = center + radial2;
            // At theta 0 this reproduces the anchor tangent, so sample tangents continue smoothly
            // along the arc; the tool axis is copied unchanged from the anchor.
            var atool = Vector3d.CrossProduct(normal, radial2);
            if (!atool.Unitize()) atool = tan;

            samples.Add(new PV3(p, atool, axis, Vector3d.Zero)
            {
                ToolLoc = anchor.ToolLoc
            });
        }
        return true;
    }
}
