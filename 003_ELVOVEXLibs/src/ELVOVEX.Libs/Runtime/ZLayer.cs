/*
 * Geometry helpers for Z-layered and helical drill toolpaths, worked out in a reference plane's
 * local coordinates. Points are converted to local coordinates with CPlaneTransform, their Z is
 * replaced or mapped, and they are converted back to world. Display curves are built in local XY
 * and sampled into polylines. For helical drilling, ValidateHelicalDrillOrThrow checks the
 * settings, EnumerateOrbitRadii yields the radii to orbit and EnumerateHelixChunks yields the Z
 * intervals to descend through.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public static class ZLayerGeom
{
    /// <summary>Z加工カーブの開始点を返す（Point はその座標）</summary>
    public static Point3d GetGeomStartPt(RhinoObject obj)
    {
        if (obj == null) throw new ElvovexException("obj=null");
        if (obj.Geometry is Curve crv)  return crv.PointAtStart;
        if (obj.Geometry is Point  pt)  return pt.Location;
        throw new ElvovexException("Unexpected geometry type");
    }

    /// <summary>Z加工カーブの終点を返す（Point はその座標）</summary>
    public static Point3d GetGeomEndPt(RhinoObject obj)
    {
        if (obj == null) throw new ElvovexException("obj=null");
        if (obj.Geometry is Curve crv)  return crv.PointAtEnd;
        if (obj.Geometry is Point  pt)  return pt.Location;
        throw new ElvovexException("Unexpected geometry type");
    }

    /// <summary>ローカル Z を指定値に変換し、ワールド座標に戻す</summary>
    public static Point3d SetLocalZ(Plane refPlane, Point3d worldPt, double localZ)
    {
        var lp = CPlaneTransform.WorldToLocal(refPlane, worldPt);
        return CPlaneTransform.LocalToWorld(refPlane, new Point3d(lp.X, lp.Y, localZ));
    }

    /// <summary>ローカル座標上の任意点を Z 写像で変換する</summary>
    public static Point3d WithLocalZ(Plane refPlane, Point3d worldPt, Func<double, double> mapLocalZ)
    {
        var lp = CPlaneTransform.WorldToLocal(refPlane, worldPt);
        return CPlaneTransform.LocalToWorld(refPlane, new Point3d(lp.X, lp.Y, mapLocalZ(lp.Z)));
    }

    /// <summary>CPlane ローカル XY の円弧 (半径 r) をワールド座標で折れ線化する</summary>
    public static Curve BuildHelixDisplayWorld(Plane refPlane, double cx, double cy, double r,
                                               double zHi, double zLo, CamGeomAttributes.GCodeType dir, int nQuarters)
    {
        // G03 makes the angle grow positively in local XY; any other value makes it negative.
        double sign = dir == CamGeomAttributes.GCodeType.G03 ? 1.0 : -1.0;
        // Six samples per quarter turn; Max keeps n at least 1 so t never divides by zero when
        // nQuarters is 0 or negative. Example: nQuarters 4 gives 24 segments over one full turn,
        // with Z falling linearly from zHi to zLo.
        int n = Math.Max(nQuarters * 6, 1);
        var pts = new List<Point3d>(n + 1);
        for (int i = 0; i <= n; i++)
        {
            double t     = (double)i / n;
            double angle = sign * (Math.PI / 2) * nQuarters * t;
            double z     = zHi - (zHi - zLo) * t;
            pts.Add(CPlaneTransform.LocalToWorld(refPlane, new Point3d(
                cx + r * Math.Cos(angle), cy + r * Math.Sin(angle), z)));
        }
        return new PolylineCurve(pts);
    }

    /// <summary>CPlane ローカル XY の円 (半径 r, 高さ z) をワールド座標で折れ線化する</summary>
    public static Curve BuildCircleDisplayWorld(Plane refPlane, double cx, double cy, double r, double z)
    {
        // Sampling 0 to 24 inclusive gives 24 segments whose last point lands back on the first.
        const int n = 24;
        var pts = new List<Point3d>(n + 1);
        for (int i = 0; i <= n; i++)
        {
            double angle = 2 * Math.PI * i / n;
            pts.Add(CPlaneTransform.LocalToWorld(refPlane, new Point3d(
                cx + r * Math.Cos(angle), cy + r * Math.Sin(angle), z)));
        }
        return new PolylineCurve(pts);
    }

    /// <summary>ヘリカルドリルの幾何を検証し、不正なら ElvovexException を投げる。
    /// 工具半径 r0 以上の ROffsetStart（削り残し）／工具径より大きい ROffsetStep（拡大間が未切削）を拒否する。</summary>
    public static void ValidateHelicalDrillOrThrow(PathData2 path, ToolData2 tool)
    {
        double r0 = tool.Geometry.Dia / 2;
        // Example: a tool of diameter 10 gives r0 = 5, so an ROffsetStart of 5 or more is
        // rejected.
        if (path.ROffset.ROffsetStart >= r0)
            throw new ElvovexException($"ヘリカルドリル: 開始半径(ROffsetStart={path.ROffset.ROffsetStart:F3})は工具半径({r0:F3})より小さく設定してください（中心に削り残しが出ます）。");
        // The limit applies to the step resolved from the tool diameter, not to the raw
        // ROffsetStep value.
        double step = path.ROffset.ResolveROffsetStep(tool.Geometry.Dia);
        if (step > tool.Geometry.Dia)
            throw new ElvovexException($"ヘリカルドリル: 半径拡大ステップ(ROffsetStep={path.ROffset.ROffsetStep:F3}→{step:F3})は工具直径({tool.Geometry.Dia:F3})以下にしてください（拡大パス間に削り残しが出ます）。");
    }

    /// <summary>ヘリカル軌道の半径列挙（ROffsetStart から ROffsetStep 刻みで増分し ROffsetEnd に到達する）。
    /// ステップ 0 または終了半径が開始半径以下なら ROffsetEnd のみを返す。</summary>
    public static IEnumerable<double> EnumerateOrbitRadii(PathData2 path, ToolData2 tool)
    {
        double rStart = path.ROffset.ROffsetStart;
        double rStep  = path.ROffset.ResolveROffsetStep(tool.Geometry.Dia);
        double rFinal = path.ROffset.ROffsetEnd;

        // Example: start 1, step 2, end 6 yields 1, 3, 5, 6; with end 5 it yields 1, 3, 5, because
        // the 1e-9 margin stops a repeat of the final radius.
        if (rStep <= 1e-6 || rFinal <= rStart)
        {
            yield return rFinal;
            yield break;
        }

        double r = rStart;
        while (r < rFinal - 1e-9)
        {
            yield return r;
            r += rStep;
        }
        yield return rFinal;
    }

    /// <summary>ヘリカルドリルの Z チャンク列挙（ZLayer.ZStep 間隔で穴の深さに刻む）。
    /// 各要素は (ZHi, ZLo)。ステップ 0 なら単一チャンク。</summary>
    public static IEnumerable<(double ZHi, double ZLo)> EnumerateHelixChunks(
        Plane refPlane, PathData2 path, Point3d ptWorld)
    {
        var ptLocal = CPlaneTransform.WorldToLocal(refPlane, ptWorld);
        // ZStart and ZEnd are offsets from the point's own local Z, so each hole is cut relative
        // to its own height.
        double zTop = ptLocal.Z + path.ZLayer.ZStart;
        double zBot = ptLocal.Z + path.ZLayer.ZEnd;

        if (path.ZLayer.ZStep <= 1e-9)
        {
            yield return (zTop, zBot);
            yield break;
        }

        double zHi = zTop;
        // If zTop is not above zBot, this loop yields no chunk at all.
        while (zHi > zBot + 1e-9)
        {
            // Example: zTop 0, zBot -5, step 2 yields (0,-2), (-2,-4), (-4,-5); Max clamps the
            // last chunk at the bottom.
            double zLo = Math.Max(zHi - path.ZLayer.ZStep, zBot);
            yield return (zHi, zLo);
            zHi = zLo;
        }
    }

    /// <summary>セグメント（または単一弧）の半径を取得する</summary>
    public static bool TryGetSegmentArcRadius(Curve crv, bool useLast, out double radius)
    {
        radius = 0;
        Curve? target = crv;
        // For a PolyCurve only the first or last segment is tested; any other curve is tested as a
        // whole.
        if (crv is PolyCurve pc && pc.SegmentCount > 0)
            target = pc.SegmentCurve(useLast ? pc.SegmentCount - 1 : 0);

        if (target != null && target.TryGetArc(out var arc, 1e-6))
        {
            radius = arc.Radius;
            // A near-zero radius counts as failure, although radius is still set.
            return radius > 1e-9;
        }
        return false;
    }
}
