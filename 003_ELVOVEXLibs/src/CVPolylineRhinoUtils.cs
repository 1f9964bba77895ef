/*
 * Converts between Rhino curves and bulge-encoded vertex polylines, and splits arcs so that no
 * piece spans more than 90 degrees. A bulge is tan(θ/4) of a segment's signed sweep angle and is
 * stored on the segment's start vertex. CalcBulge derives it from an Arc, and CreateArcFromBulge
 * rebuilds the Arc; the curve builders call the latter per segment and fall back to a straight
 * line when no valid arc results. All conversions work in the XY plane and drop Z.
 * DivideArc_LessThan90 drives the 90° splitting: it dispatches to the PolyCurve or single-arc
 * handler, both of which use the recursive SplitArcIfNeeded, and then joins the pieces back into
 * one curve.
 */
using System;
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    using Rhino;
    using Rhino.Geometry;
    using Rhino.DocObjects;
    using System.Linq;

    /// <summary>
    /// CVPolyLine を Rhino オブジェクトに変換するためユーティリティ群
    /// といっても CavCad でポリラインを作った時の ポリラインの変化点をマーカーとして示したり
    /// 90度以内の円弧区分をしたり
    /// 受け渡し用のポリラインの作成など
    /// </summary>
    public class CVPolylineRhinoUtils
    {
        // デバッグ出力用
        internal static void Debug(string msg)
        {
            // Returning early keeps the per-vertex dumps below silent unless CAM debug info is
            // enabled in ElvovexConfig.
            if (!ElvovexConfig.IsCamDebugInfoEnabled) return;
            RhUtils.DebugStr(msg);
        }
        internal static void Error(string msg) => RhUtils.Error("ERROR:" + msg);

        internal static void Point_Debug(CVPoint p) => Debug($"{p.ToString()}");

        public static void Polyline_Points_Debug(CVPolyline pl, string Prefix = "")
        {
            Debug($"{Prefix} /Points.Count={pl.Points.Count}");
            for (int i = 0; i < pl.Points.Count; i++)
            {
                Debug($"[{i}] {pl.Points[i].ToString()}");
            }
        }

        public static void CVPolyline_Debug(CVPolyline pl, string Prefix = "")
        {
            Polyline_Points_Debug(pl, Prefix);
            Debug($"{Prefix} /Area = {pl.Area}");
            Debug($"{Prefix} /Len = {pl.PathLength}");
        }

        /// <summary>
        /// Rhino.Geometry.Arc から Bulge を計算する。与えられた円弧の中心角と回転方向から Bulge を算出。
        /// </summary>
        /// <param name="arc">Bulgeを計算する対象の円弧</param>
        /// <returns>計算された Bulge 値</returns>
        public static double CalcBulge(Arc arc)
        {
            // An invalid arc is treated as a straight segment with bulge 0.
            if (!arc.IsValid) return 0;
            // The sweep angle alone carries no turning sense relative to world Z. The sign is
            // taken from which side of the chord the arc's midpoint lies on.
            double angle = arc.Angle;

            // 円弧上の中間点
            Point3d mid = arc.PointAt(arc.AngleDomain.Mid);

            // Startから MidとEndへのベクトル
            Vector3d v1 = arc.EndPoint - arc.StartPoint;
            Vector3d v2 = mid - arc.StartPoint;

            // 向きを判定するためのクロス積 (z成分)
            double cross = Vector3d.CrossProduct(v1, v2).Z;

            // cross > 0 なら時計回り(CW)、cross < 0 なら反時計回り(CCW)
            if (cross > 0)
                angle = -angle; // CW

            // Bulge の式: tan(θ/4)
            double bulge = Math.Tan(angle / 4.0);
            // Example: a counterclockwise quarter arc from (1,0) to (0,1) has midpoint
            // (0.707,0.707), giving a cross z of about -0.414. The angle therefore stays +π/2 and
            // the bulge is tan(π/8) ≈ 0.414. A semicircle gives ±1.
            return bulge;
        }

        /// <summary>
        /// Bulge 値を持つ2点間から Arc を生成する。Bulge=0 は Arc.Unset を返す。
        /// </summary>
        /// <param name="start">始点</param>
        /// <param name="end">終点</param>
        /// <param name="bulge">Bulge 値（正=CCW、負=CW）</param>
        /// <returns>Arc。Bulge==0 の場合は Arc.Unset（寸法ゼロ）を返す。</returns>
        public static Arc CreateArcFromBulge(Point3d start, Point3d end, double bulge)
        {
            // Near-zero bulges mean a straight segment. Callers must check IsValid on the result,
            // because Arc.Unset is not valid.
            if (Math.Abs(bulge) < RhinoMath.ZeroTolerance) return Arc.Unset;

            // Bulgeから角度を求める
            double angle = 4 * Math.Atan(bulge);

            // 中点計算
            Point3d mid = new Point3d((start.X + end.X) / 2.0, (start.Y + end.Y) / 2.0, 0);

            // 線分の長さの半分
            Vector3d chord = end - start;
            // Worked example with start (0,0), end (2,0) and bulge 1: halfLen = 1, d (the radius)
            // = 1·2/2 = 1, sagitta = 1, perp = (0,-1,0). That gives center = (1,0) and arcMid =
            // (1,-1), a semicircle running counterclockwise below the chord.
            double halfLen = chord.Length / 2.0;

            // 符号付き半径
            // d = (halfLen(1+bulge^2) / 2bulge)
            double d = (halfLen * (bulge * bulge + 1)) / (2 * bulge);

            // 弦から円弧頂点までの高さ（符号付き）
            double sagitta = halfLen * bulge;

            // 線分に垂直な方向ベクトルを求める
            Vector3d perp = Vector3d.CrossProduct(chord, Vector3d.ZAxis);
            // perp points to the right of the start-to-end direction. Because arcMid works out to
            // mid + perp·sagitta, a positive bulge puts the apex on that side and the arc runs
            // counterclockwise; a negative bulge puts it on the left and the arc runs clockwise.
            perp.Unitize();

            // 中心点 C = mid - perp * (d - halfLen * bulge)  [符号に注意]
            Point3d center = mid - perp * (d - sagitta);

            // 中心から垂直方向に半径分進めた円弧上の点
            Point3d arcMid = center + perp * d;

            // If start equals end, the three points coincide, the arc is invalid, and the builders
            // below fall back to a line.
            return new Arc(start, arcMid, end);
        }

        /// <summary>
        /// CavCad の CVVertex のリストから Rhino Curve(ポリカーブ) を生成する。
        /// 2点未満の場合は null を返す。
        /// </summary>
        /// <param name="listCV">頂点リスト（Bulge付き）</param>
        /// <returns>生成された Rhino Curve（PolyCurve）。頂点2未満の場合は null。</returns>
        public static Curve NewRhCurveFromCV(List<CavcVertex> listCV)
        {
            // Builds an open curve: segment i runs from vertex i to vertex i+1 using vertex i's
            // bulge, so the last vertex's bulge is never read.
            if (listCV.Count < 2) return null;

            // PolyCurve を用いて複数セグメントをまとめる
            PolyCurve polyCurve = new PolyCurve();
            for (int i = 0; i < listCV.Count - 1; i++)
            {
                Point3d p1 = new Point3d(listCV[i].X, listCV[i].Y, 0);
                Point3d p2 = new Point3d(listCV[i + 1].X, listCV[i + 1].Y, 0);
                double bulge = listCV[i].Bulge;

                if (Math.Abs(bulge) < RhinoMath.ZeroTolerance)
                {
                    // bulge=0 の場合は直線セグメント
                    polyCurve.Append(new LineCurve(p1, p2));
                }
                else
                {
                    // CreateArcFromBulge は Unset の可能性があるので注意
                    Arc arc = CreateArcFromBulge(p1, p2, bulge);
                    if (arc.IsValid)
                    {
                        polyCurve.Append(new ArcCurve(arc));
                    }
                    else
                    {
                        // An arc that could not be built from its bulge is replaced by its chord,
                        // so the segment's endpoints still connect.
                        polyCurve.Append(new LineCurve(p1, p2));
                    }
                }
            }
            return polyCurve;
        }
        /// <summary>
        /// CVPolylineから Rhino.Geometry.Curve を作成する。
        /// </summary>
        public static Curve NewRhCurveFromPolyline(CVPolyline pl)
        {
            var points = pl.Points;
            if (points.Count < 2) return null;

            PolyCurve polyCurve = new PolyCurve();
            // Unlike NewRhCurveFromCV, the loop runs once per point. The last pass adds a segment
            // from the last point back to the first using the last point's bulge, so the result is
            // always closed; three points give three segments.
            for (int i = 0; i < points.Count; i++)
            {
                Point3d p1;
                Point3d p2;
                if (i < points.Count - 1)
                {
                    p1 = new Point3d(points[i].X, points[i].Y, 0);
                    p2 = new Point3d(points[i + 1].X, points[i + 1].Y, 0);
                }
                else
                {
                    p1 = new Point3d(points[i].X, points[i].Y, 0);
                    p2 = new Point3d(points[0].X, points[0].Y, 0);
                }
                double bulge = points[i].Bg;

                if (Math.Abs(bulge) < RhinoMath.ZeroTolerance)
                {
                    polyCurve.Append(new LineCurve(p1, p2));
                }
                else
                {
                    Arc arc = CreateArcFromBulge(p1, p2, bulge);
                    if (arc.IsValid)
                    {
                        polyCurve.Append(new ArcCurve(arc));
                    }
                    else
                    {
                        polyCurve.Append(new LineCurve(p1, p2));
                    }
                }
            }
            return polyCurve;
        }
        /// <summary>
        /// Rhino Curve を CVPolyline（ポリラインの頂点列＋Bulge）に変換する。
        /// アルクセグメントの Bulge 計算を含む。
        /// </summary>
        /// <param name="doc">（オプション）変換したポイントを書き出すための Rhino ドキュメント</param>
        /// <param name="crv">変換元の Rhino Curve</param>
        /// <param name="aLayerIndex">（オプション）ドキュメント書き出し時のレイヤーインデックス</param>
        /// <returns>変換後の CVPolyline</returns>
        public static CVPolyline CreateCVPolylineFromCurve(RhinoDoc doc, Curve crv, int aLayerIndex)
        {
            // Each segment becomes one vertex at its start carrying that segment's bulge. Segments
            // that are not arcs, including free-form ones, get bulge 0 and so turn into straight
            // chords. Z is dropped.
            var segs = crv.DuplicateSegments();
            var points = new List<CVPoint>();

            for (int i = 0; i < segs.Length; i++)
            {
                var seg = segs[i];
                var start = seg.PointAtStart;
                var end = seg.PointAtEnd;
                double bulge = 0.0;

                if (seg.IsArc())
                {
                    if (seg.TryGetArc(out Arc arc))
                    {
                        bulge = CalcBulge(arc);
                    }
                }

                points.Add(new CVPoint(start.X, start.Y, bulge));
                // Open curves get a final end vertex with bulge 0. Closed curves do not, so their
                // start point appears only once.
                if (i == segs.Length - 1 && !crv.IsClosed)
                {
                    points.Add(new CVPoint(end.X, end.Y, 0.0));
                }
            }

            Debug("Bulge vertices:");
            for (int i = 0; i < points.Count; i++)
            {
                var v = points[i];
                Debug($"{i}: ({v.ToString()})");
                // When a document is given, each vertex is also added as a point named BulgePoint
                // on the given layer, with its index and bulge stored as user strings.
                if (doc != null)
                {
                    var attrs = new ObjectAttributes();
                    attrs.Name = "BulgePoint";
                    attrs.SetUserString("Index", i.ToString());
                    // The bulge text uses the current culture's number format.
                    attrs.SetUserString("Bulge", v.Bg.ToString());
                    attrs.LayerIndex = aLayerIndex;
                    doc.Objects.AddPoint(new Point3d(v.X, v.Y, 0.0), attrs);
                }
            }

            // CVPolyline への変換（CVPoint からの順序で構築）
            var polyline = new CVPolyline(points, true);
            CVPolyline_Debug(polyline);
            return polyline;
        }

        // === DivideArc（PolyCurve部分/Arc単体部分）===
        /// <summary>
        /// PolyCurve 内の Arc/Circle セグメントを 90 度以内に分割して新しいセグメントリストを作成する。
        /// </summary>
        private static List<Curve> DivArc_InPolyCurve(PolyCurve polyCurve)
        {
            Debug("ProcessPolyCurve");
            var newSegments = new List<Curve>();
            bool isHit = false;

            // Segments keep their original order. An arc or circle that needs no split reaches the
            // plain Add at the end of the loop unchanged.
            for (int i = 0; i < polyCurve.SegmentCount; i++)
            {
                var curve = polyCurve.SegmentCurve(i);
                if (curve.IsArc() || curve.IsCircle())
                {
                    if (curve.TryGetArc(out Arc arc))
                    {
                        var dividedArcs = SplitArcIfNeeded(arc);
                        if (dividedArcs != null)
                        {
                            newSegments.AddRange(dividedArcs);
                            isHit = true;
                            continue;
                        }
                    }
                    else if (curve.TryGetCircle(out Circle circle))
                    {
                        // セグメントの Circle は全周 [0, 2π] の Arc として扱う。
                        var arc2 = new Arc(circle, RhinoMath.TwoPI);
                        // A full circle becomes four quarter arcs: 360° splits into two 180° arcs,
                        // and each of those into two 90° arcs.
                        var dividedArcs = SplitArcIfNeeded(arc2);
                        if (dividedArcs != null)
                        {
                            newSegments.AddRange(dividedArcs);
                            isHit = true;
                            continue;
                        }
                    }
                }
                // 分割不要ならそのまま追加
                newSegments.Add(curve);
            }
            // null tells DivideArc_LessThan90 that nothing was split, so it returns the source
            // curve as it is.
            return isHit ? newSegments : null;
        }

        /// <summary>
        /// 単体の Arc または Circle を 90 度以内に分割して新しいセグメントリストを作成する。
        /// </summary>
        internal static List<Curve> ProcessSingleArcOrCircle(Curve curve)
        {
            Debug("ProcessSingleArcOrCircle");
            // Circles are tested first, so a closed full circle is always cut into two halves and
            // then into four 90° arcs. A half that cannot be split is still kept as an ArcCurve.
            if (curve.TryGetCircle(out Circle circle))
            {
                // Circle を半円 2 つに分け、それぞれを 90° 以内に分割する
                var firstHalf = new Arc(circle, new Interval(0, Math.PI));
                var secondHalf = new Arc(circle, new Interval(Math.PI, 2 * Math.PI));
                var result = new List<Curve>();
                var firstDivided = SplitArcIfNeeded(firstHalf);
                var secondDivided = SplitArcIfNeeded(secondHalf);
                if (firstDivided != null) result.AddRange(firstDivided); else result.Add(new ArcCurve(firstHalf));
                if (secondDivided != null) result.AddRange(secondDivided); else result.Add(new ArcCurve(secondHalf));
                return result;
            }
            // An arc of 90° or less yields null, which the caller reads as "no change".
            if (curve.TryGetArc(out Arc arc))
            {
                var divided = SplitArcIfNeeded(arc);
                if (divided != null)
                    return divided.ToList();
            }
            return null;
        }

        /// <summary>
        /// 与えられた Arc が 90 度を超える場合、中間点で分割して分割後の円弧群を返す。
        /// 中間点で 2 分割し、それぞれの弧が円弧周辺の角度が 90 度を超える場合は再帰的に分割する。
        /// 分割不要な場合は null を返す。
        /// </summary>
        internal static Curve[] SplitArcIfNeeded(Arc arc)
        {
            Debug("SplitArcIfNeeded");
            // The check uses the absolute sweep, so direction does not matter, and exactly 90° is
            // not split.
            double angleDeg = RhinoMath.ToDegrees(Math.Abs(arc.Angle));
            if (angleDeg <= 90.0)
            {
                // 分割不要なら null を返す。
                return null;
            }

            // ArcCurve に変換して中点で分割
            var arcCrv = new ArcCurve(arc);
            Interval domain = arcCrv.Domain;
            double midT = domain.Mid;
            // Splitting at the domain midpoint halves the sweep, so depth grows with the angle: a
            // 270° arc becomes two 135° arcs and then four 67.5° arcs.
            var splitted = arcCrv.Split(midT);

            if (splitted == null || splitted.Length != 2)
            {
                // 分割できなかった場合も null を返して呼び出し元でフォールバック
                return null;
            }

            // それぞれの半分を再帰的に処理（結果をフラットに結合）
            var result = new List<Curve>();
            foreach (var subCrv in splitted)
            {
                // Pieces that no longer convert to an arc are kept as they are.
                if (subCrv.TryGetArc(out Arc subArc))
                {
                    var subDivided = SplitArcIfNeeded(subArc);
                    if (subDivided != null)
                    {
                        result.AddRange(subDivided);
                    }
                    else
                    {
                        result.Add(subCrv);
                    }
                }
                else
                {
                    // subCrv が Arc でなければそのまま追加
                    result.Add(subCrv);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// 1つ以上の Arc/Circle セグメントを持つ Curve について、90°超のアークを再帰的に二分割して
        /// 分割後セグメントに置き換えて再結合し直す。
        /// </summary>
        /// <returns>変更がなければ入力そのまま</returns>
        public static Curve DivideArc_LessThan90(Curve srcCrv)
        {
            Debug("DivideArc_LessThan90");
            List<Curve> processCurves = null;
            // Only PolyCurves and single arcs or circles are processed. Other curve types, such as
            // NURBS curves or polylines, pass through unchanged.
            if (srcCrv is PolyCurve pc)
            {
                processCurves = DivArc_InPolyCurve(polyCurve: pc);
            }
            else if (srcCrv.IsArc() || srcCrv.IsCircle())
            {
                processCurves = ProcessSingleArcOrCircle(srcCrv);
            }

            if (processCurves != null && processCurves.Count > 0)
            {
                // JoinCurves reconnects the pieces. More than one result means they did not form a
                // single chain, and the source curve is returned after the error is logged.
                var joinedCurves = Curve.JoinCurves(processCurves);
                if (joinedCurves != null)
                {
                    if (joinedCurves.Length == 1)
                    {
                        return joinedCurves[0];
                    }
                    else Error($"DivideArc_LessThan90 joinedCurves.Length={joinedCurves.Length}");
                }
                else Error($"DivideArc_LessThan90 joinedCurves=null");
            }
            else
            {
                Debug($"DivideArc_LessThan90 processCurves==null or processCurves.Count<=0");
            }
            // Reached in every case where no single joined curve was produced.
            return srcCrv;
        }
    }
}
