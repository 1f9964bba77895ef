/*
 * Slices a stock shape (a Brep or a Mesh) parallel to a reference plane and returns the closed
 * section loops in that plane's local XY, with outlines counter-clockwise and islands clockwise.
 * SectionAtLocalZ passes a cut plane to SectionWorldClosedLoops, which joins the raw intersections
 * into closed world loops. It then maps each loop to local coordinates and flattens it to Z=0.
 * ToLineArcPolyline rewrites any segment that is not a line or arc, and NormalizeOrientation fixes
 * the winding. GetLocalZExtent gives the local Z span a caller can slice through, and
 * TryOffsetSolidOutward grows a Brep, reporting success through an out flag.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ELVOVEX.Libs;

/// <summary>
/// 加工ストック（素材形状/Brep・Mesh）を扱う純粋計算ロジック。Rhino 座標系の計算のみを行う。
///   - 参照平面基準の水平断面（closed loops）計算
///   - 断面ループ曲線の向き（外形+島は反対向き）の正規化
///   - Brep の外側オフセット（CreateOffsetBrep）と成否判定
///   - 参照平面ローカル座標系での Z 範囲の取得
/// </summary>
public static class StockSliceEngine
{
    /// <summary>
    /// Distances at or below this count as zero, so a distance of 1e-10, or any negative one,
    /// returns a duplicate with succeeded set to true.
    /// </summary>
    private const double SolidOffsetEps = 1e-9;

    /// <summary>
    /// geom を、参照平面の法線方向（ZAxis）へ localZ だけ平行移動したローカル水平切断面で切断し、
    /// ローカル座標系での断面ループ（Z=0平面・XY上の閉曲線）を返す。
    /// </summary>
    /// <param name="geom">対象ジオメトリ（全体形）。Brep または Mesh。</param>
    /// <param name="refPlane">ローカル座標系の参照平面。</param>
    /// <param name="localZ">参照平面から法線方向（正側）への平行移動量（m）。</param>
    /// <param name="tol">断面抽出のトレランス（m、正、モデル単位）。</param>
    /// <returns>ローカル座標系での閉曲線列。切断面が形状と掠める/外れる場合は<b>空リスト</b>。</returns>
    /// <exception cref="System.ArgumentNullException">geom が null の場合（契約違反）。</exception>
    public static System.Collections.Generic.List<Curve> SectionAtLocalZ(
        GeometryBase geom, Plane refPlane, double localZ, double tol)
    {
        if (geom == null) throw new System.ArgumentNullException(nameof(geom));
        // The cut origin is the reference origin moved localZ along its normal; localZ=0.005 puts
        // the cut plane 0.005 m above the reference plane.
        var cutPoint = CPlaneTransform.LocalToWorld(refPlane, new Point3d(0, 0, localZ));
        // Only the normal matters here: whatever in-plane axes this constructor picks, the loops
        // are mapped back through refPlane, not cutPlane.
        var cutPlane = new Plane(cutPoint, refPlane.ZAxis);
        var worldLoops = SectionWorldClosedLoops(geom, cutPlane, tol);

        // A slice that misses the shape gives an empty list rather than an exception.
        if (worldLoops.Count == 0)
        {
            if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                Log.DebugRaw(LogCategory.CmdPocket, $"StockSliceEngine.SectionAtLocalZ: localZ={localZ:F3} で閉ループの断面なし（形状範囲外、または掠め断面で開ループのみの可能性）。");
            return new System.Collections.Generic.List<Curve>();
        }

        var localLoops = new System.Collections.Generic.List<Curve>(worldLoops.Count);
        foreach (var loop in worldLoops)
        {
            // A failed transform yields null, and that loop is dropped, so fewer loops can come
            // back than were cut.
            var localized = CPlaneTransform.WorldToLocal(refPlane, loop);
            if (localized == null)
            {
                if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                    Log.WarnRaw(LogCategory.CmdPocket, $"StockSliceEngine.SectionAtLocalZ: localZ={localZ:F3} でWorldToLocal変換が失敗した断面ループをスキップしました。");
                continue;
            }
            // 念のためZ=0へ平坦化（理論上は既にZ=0平面上だが、浮動小数誤差対策）。
            FlattenToZ0(localized);
            // 直線/円弧以外のセグメント（NURBS曲線など）は円弧化するか、できなければ折れ線化する。
            localized = ToLineArcPolyline(localized, tol);
            // Open results are dropped because the containment and orientation tests in
            // NormalizeOrientation need closed curves.
            if (localized.IsClosed) localLoops.Add(localized);
            else if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                Log.WarnRaw(LogCategory.CmdPocket, $"StockSliceEngine.SectionAtLocalZ: localZ={localZ:F3} で平坦化後に閉曲線でなくなったループをスキップしました。");
        }

        // The loops are now local, so the world XY plane used by NormalizeOrientation is the
        // reference plane's XY.
        NormalizeOrientation(localLoops, tol);
        return localLoops;
    }

    /// <summary>
    /// geom を refPlane のローカル座標系へ写像した AABB の Z 範囲（localZ min/max、m）を返す。
    /// </summary>
    /// <returns>(局所Z最小値, 局所Z最大値) のタプル [m]</returns>
    /// <exception cref="System.ArgumentNullException">geom が null の場合（契約違反）。</exception>
    public static (double minZ, double maxZ) GetLocalZExtent(GeometryBase geom, Plane refPlane)
    {
        if (geom == null) throw new System.ArgumentNullException(nameof(geom));
        var xform = CPlaneTransform.GetWorldToLocalTransform(refPlane);
        // Boxing through the world-to-local transform aligns the box with the local axes, so its Z
        // bounds are the local slice range for SectionAtLocalZ.
        var localBox = geom.GetBoundingBox(xform);
        return (localBox.Min.Z, localBox.Max.Z);
    }

    /// <summary>
    /// Brep を distance だけ外側へオフセットしソリッド化を試みる。
    /// Brep.CreateOffsetBrep を使い、単一の有効な閉じたソリッドを得られたときのみ
    /// 成功（succeeded=true）として返す。
    /// 失敗時（例外、結果なし、複数結果、無効または閉じていない結果）は succeeded=false とし、元の geom をそのまま返す。
    /// Brep 以外の入力も例外にせず succeeded=false で geom を返す。
    /// </summary>
    /// <param name="geom">オフセット対象のジオメトリ。Brep のみ対応。</param>
    /// <param name="distance">オフセット距離（m、正）。ほぼ0以下ならオフセット無しとして複製を返す。</param>
    /// <param name="tol">オフセット計算トレランス（m、正、モデル単位）。</param>
    /// <param name="succeeded">[out] 完全なソリッドオフセットに成功したかどうか。</param>
    /// <returns>成功時はオフセット後のブレップ（閉じたソリッド）、失敗時は元の geom（参照をそのまま返す）。</returns>
    /// <exception cref="System.ArgumentNullException">geom が null の場合（契約違反）。</exception>
    public static GeometryBase TryOffsetSolidOutward(GeometryBase geom, double distance, double tol, out bool succeeded)
    {
        if (geom == null) throw new System.ArgumentNullException(nameof(geom));

        if (distance <= SolidOffsetEps)
        {
            succeeded = true;
            // This path returns a new copy even for a Mesh, while the failure paths below return
            // the caller's own instance.
            return geom.Duplicate();
        }

        if (geom is not Brep brep)
        {
            if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                Log.DebugRaw(LogCategory.CmdPocket, $"StockSliceEngine.TryOffsetSolidOutward: {geom.GetType().Name} はソリッドオフセット未対応（Brepのみ）。代替案へフォールバックします。");
            succeeded = false;
            return geom;
        }

        Brep[]? result = null;
        try
        {
            // solid=false, extend=true でオフセットし、結果がソリッドかどうかは後段で判定する。
            result = Brep.CreateOffsetBrep(brep, distance, solid: false, extend: true, tolerance: tol, out _, out _);
        }
        catch (System.Exception ex)
        {
            if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                Log.WarnRaw(LogCategory.CmdPocket, $"StockSliceEngine.TryOffsetSolidOutward: CreateOffsetBrepが例外を送出しました（distance={distance:F3}）: {ex.Message}");
            succeeded = false;
            return geom;
        }

        // This rejects a null result, zero or several pieces, and a single piece that is invalid
        // or open; a two-piece result falls back to the input.
        if (result is not { Length: 1 } || result[0] is not { IsValid: true, IsSolid: true })
        {
            if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                Log.DebugRaw(LogCategory.CmdPocket, $"StockSliceEngine.TryOffsetSolidOutward: CreateOffsetBrepが単一の閉じたソリッドを返しませんでした（結果数={result?.Length ?? 0}, distance={distance:F3}）。代替案へフォールバックします。");
            succeeded = false;
            return geom;
        }

        succeeded = true;
        return result[0];
    }

    /// <summary>
    /// geom（Brep/Mesh）を cutPlane で切断し、結果セグメントをつなげたワールド座標系の閉ループのみを返す。
    /// </summary>
    private static System.Collections.Generic.List<Curve> SectionWorldClosedLoops(GeometryBase geom, Plane cutPlane, double tol)
    {
        Curve[]? rawCurves = null;
        switch (geom)
        {
            case Brep brep:
                // Only the curves are used; isolated intersection points are discarded.
                Intersection.BrepPlane(brep, cutPlane, tol, out rawCurves, out _);
                break;
            case Mesh mesh:
                var polylines = Intersection.MeshPlane(mesh, cutPlane);
                if (polylines != null)
                {
                    var list = new System.Collections.Generic.List<Curve>(polylines.Length);
                    foreach (var pl in polylines)
                        if (pl != null && pl.Count >= 2) list.Add(pl.ToPolylineCurve());
                    rawCurves = list.ToArray();
                }
                break;
            default:
                // Other geometry types throw here, so SectionAtLocalZ throws instead of returning
                // an empty list for them.
                throw new ElvovexException($"StockSliceEngine: 未対応のジオメトリ型 {geom.GetType().Name}（Brep/Mesh のみ対応）。");
        }

        var loops = new System.Collections.Generic.List<Curve>();
        if (rawCurves == null || rawCurves.Length == 0) return loops;

        // MeshPlane/BrepPlane の結果セグメントをつなげて閉ループを再構築する。
        var joined = Curve.JoinCurves(rawCurves, tol);
        if (joined != null)
        {
            foreach (var c in joined)
                if (c != null && c.IsClosed) loops.Add(c);
        }

        return loops;
    }

    /// <summary>
    /// 与えられたCurveを、直線/円弧（LineCurve/ArcCurve）と折れ線で構成されるCurveに変換して返す。
    /// 直線/円弧以外のセグメントは、tol 内で円弧にできれば ArcCurve に、できなければ
    /// 弦偏差 tol の折れ線に置き換え、セグメント列をつなげる。
    /// 変換不要・つなげられない場合は元のCurveを返す。
    /// </summary>
    private static Curve ToLineArcPolyline(Curve crv, double tol)
    {
        var segs = crv.DuplicateSegments();
        // A curve with no segments is returned unchanged.
        if (segs.Length == 0) return crv;

        var rebuilt = new System.Collections.Generic.List<Curve>(segs.Length);
        bool anyConverted = false;
        foreach (var seg in segs)
        {
            // Lines and arcs already meet the target form and are kept as they are.
            if (seg is LineCurve || seg is ArcCurve)
            {
                rebuilt.Add(seg);
                continue;
            }
            if (seg.TryGetArc(out var arc, tol))
            {
                if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                    Log.DebugRaw(LogCategory.CmdPocket, $"StockSliceEngine.ToLineArcPolyline: TryGetArc 成功（トレランス={tol}）。{seg.GetType().Name} スパン数={seg.SpanCount} → 半径={arc.Radius:F4}, 角度={Rhino.RhinoMath.ToDegrees(arc.Angle):F2}°");
                rebuilt.Add(new ArcCurve(arc));
                anyConverted = true;
            }
            else
            {
                if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                    Log.DebugRaw(LogCategory.CmdPocket, $"StockSliceEngine.ToLineArcPolyline: TryGetArc 失敗（トレランス={tol}）。{seg.GetType().Name} スパン数={seg.SpanCount} を折れ線（弦偏差={tol}）へ近似します。");
                // The angle limit is 0.1 radians and the deviation limit is tol, so a tighter tol
                // yields more polyline vertices.
                var polyline = seg.ToPolyline(0, 0, 0.1, 0.0, 0.0, tol, 0.0, 0.0, true);
                // If no polyline can be made, the original segment is kept in place.
                rebuilt.Add((Curve?)polyline ?? seg);
                anyConverted = true;
            }
        }
        // When every segment was already a line or arc, the original curve is returned untouched.
        if (!anyConverted) return crv;

        // The join tolerance is at least 1e-3; with tol=1e-5 it still closes gaps up to 1e-3
        // between converted segment ends.
        var joined = Curve.JoinCurves(rebuilt, System.Math.Max(tol, 1e-3));
        // If the pieces do not join into exactly one curve, the original is returned, possibly
        // still holding non-line/arc segments.
        if (joined is not { Length: 1 }) return crv;

        // つなげた結果が線に潰れていた（面積≈0）場合は元の曲線へすり替えず、失敗として通知する。
        var amp = AreaMassProperties.Compute(joined[0]);
        var flatArea = amp != null ? System.Math.Abs(amp.Area) : 0.0;
        var flatLength = joined[0].GetLength();
        // An area at or below tol times the perimeter is treated as a collapsed loop; with
        // perimeter 2 and tol 0.001, an area of 0.002 or less throws, as does a failed area
        // computation, which counts as zero.
        if (flatArea <= tol * flatLength)
        {
            var errorDetail = $"断面ループが線に縮退しました（面積={flatArea:F6}, 周長={flatLength:F4}, トレランス={tol}, 元セグメント数={segs.Length}）。" +
                              "円弧/直線への変換に失敗した可能性があります。トレランス（変換精度）の設定を確認してください。";
            Log.ErrorRaw(LogCategory.CmdPocket, $"StockSliceEngine.ToLineArcPolyline: {errorDetail}");
            throw new ElvovexException(errorDetail);
        }
        if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
            Log.DebugRaw(LogCategory.CmdPocket, $"StockSliceEngine: 直線/円弧以外のセグメントを含む断面を ArcCurve/折れ線に作り直しました。元セグメント数={segs.Length}");
        return joined[0];
    }

    private static void FlattenToZ0(Curve localCurve)
    {
        // ローカル座標系のXY平面(Z=0)へ投影する。
        var flatten = Transform.PlanarProjection(Plane.WorldXY);
        localCurve.Transform(flatten);
    }

    /// <summary>
    /// 断面ループ群から、奇数個の他ループの内側にある「島」ループを検出し、
    /// 外形ループは反時計回り、島ループは時計回りになるように向きを正規化する。
    /// </summary>
    public static void NormalizeOrientation(System.Collections.Generic.List<Curve> loops, double tol)
    {
        // Every loop is tested against every other loop, which is quadratic in the loop count.
        for (int i = 0; i < loops.Count; i++)
        {
            bool isIsland = false;
            for (int j = 0; j < loops.Count; j++)
            {
                if (i == j) continue;
                // loops[i] が loops[j] の内側にあるか？
                var rel = Curve.PlanarClosedCurveRelationship(loops[j], loops[i], Plane.WorldXY, tol);
                if (rel == RegionContainment.BInsideA)
                {
                    // Parity decides nesting: if A contains B and B contains C, then B lies inside
                    // one loop and becomes a clockwise island, while C lies inside two and becomes
                    // a counter-clockwise outline.
                    isIsland = !isIsland;
                }
            }
            var desired = isIsland ? CurveOrientation.Clockwise : CurveOrientation.CounterClockwise;
            // Reversal happens in place on the list's curves; later containment tests are
            // unaffected because containment does not depend on direction.
            if (loops[i].ClosedCurveOrientation(Plane.WorldXY) != desired)
                loops[i].Reverse();
        }
    }
}
