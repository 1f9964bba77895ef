/*
 * Holds an ordered list of PV3 points, hints that point into that list by index, per-line flags
 * and feed-rate change points, and draws them into a Rhino document. DrawPVInDocument adds the
 * points as a polyline or a single point. Then, for each selected point, it adds up to three
 * colored lines (red Tangent, blue ToolAxis, green ToolSide) and groups them.
 * DrawVectorsOnlyInDocument draws only those lines. BuildVectorGeometry returns the same lines as
 * geometry without adding them to any document. Both thin the points with one rule that keeps
 * first, last, distant and sharply turning points, and hint dots, hint-resolved X directions,
 * debug output and XML save/load complete the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Color = System.Drawing.Color;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Serilog;

using ELVOVEX.Libs;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// PV3オブジェクトの点列
    /// </summary>
    [Serializable]//XMLファイルを扱うのに必要
    public class PVLine
    {
        /// <summary>
        /// Points are addressed by position: hint IndexForPV3 values and the drawing loops refer to
        /// this list by index, so inserting or removing points changes what every hint refers to.
        /// </summary>
        public List<PV3> Points { get; set; }
        /// <summary>
        /// A hint is drawn only when its IndexForPV3 lies in 0..Points.Count-1; the hint drawing
        /// methods skip out-of-range entries without logging them.
        /// </summary>
        public List<RedundantHint> Hints { get; set; }
        /// <summary>
        /// Defaults to None; PVListTransform.ApplyRigid copies this value and the five flags below
        /// to its new line.
        /// </summary>
        public PVLineType ListType { get; set; } = PVLineType.None;
        public bool IsReturnPath { get; set; } = false;
        public bool IsZLayerStart { get; set; } = false;
        public bool IsZLayerEnd { get; set; } = false;
        public bool NoExitRetract { get; set; } = false;
        public bool NoApproachRetract { get; set; } = false;
        /// <summary>
        ///    リンク先の PVLine 参照を表す GUID。
        /// </summary>
        public Guid LinkLineId { get; set; } = Guid.Empty;
        /// <summary>送り倍率の変化点（点 Index 以降の送り %）。</summary>
        public List<FeedPercentChange> FeedChanges { get; set; } = new List<FeedPercentChange>();

        //コンストラクタ
        public PVLine()
        {
            // Both lists start empty rather than null, so the drawing, hint and transform code can
            // iterate or append to them directly. XmlSerializer also needs this public
            // parameterless constructor to create instances when loading.
            Points = new List<PV3>();
            Hints = new List<RedundantHint>();
        }

        /// <summary>
        /// 図形と線分の表示を区別した描画関数
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="vLength"></param>
        /// <param name="layerId"></param>
        /// <param name="plotInterval"></param>
        /// <param name="vectorLayerId"></param>
        /// <returns></returns>
        public List<Guid> DrawPVInDocument(RhinoDoc doc,
                                                               double vLength,
                                                               int layerId,
                                                               double plotInterval = 0,
                                                               int vectorLayerId = -1)
        {
            // Ids are collected in order: the outline first, then each drawn point's Tangent,
            // ToolAxis and ToolSide lines, minus any that failed. The groups created for the lines
            // are not returned.
            var return_ids = new List<Guid>();

            // vectorLayerId が指定されていなければ layerId（輪郭側レイヤー）にフォールバック。
            // Points 描画（ポリライン/単点）とベクトル線分の描画で
            // Points 用の layerId と独立したベクトル用レイヤーを使う。
            int vecLayer = (vectorLayerId >= 0) ? vectorLayerId : layerId;

            // Two or more points become one polyline and one point becomes a point object. An
            // empty list draws nothing at all and returns an empty list.
            if (Points.Count >= 2)
            {
                // 図形（ポリライン）を先に描画
                var pl = new Polyline(Points.ConvertAll(p => p.Pt));
                Guid ids = doc.Objects.AddPolyline(pl);
                TrackAndAssignLayer(ids, layerId, $"ポリライン(点数={Points.Count}, 始点={Points[0].Pt}, 終点={Points[Points.Count - 1].Pt})", return_ids, doc);
            }
            else if (Points.Count == 1)
            {
                Guid idp = doc.Objects.AddPoint(Points[0].Pt);
                TrackAndAssignLayer(idp, layerId, $"単点(Pt={Points[0].Pt})", return_ids, doc);
            }

            // ベクトル線分を描画
            if (plotInterval <= 0)
            {
                // A zero or negative plotInterval turns thinning off, so every point gets its
                // vector lines.
                foreach (PV3 pv in Points)
                {
                    DrawVector(pv, vLength, doc, return_ids, vecLayer);
                }
            }
            else
            {
                // Distance is measured from the last plotted point, not from the previous point.
                // Example: plotInterval 5, points at x = 0, 2, 4, 6, 8, 10, constant tangent.
                // Point 0 is first, point 6 is 6 away from 0, and point 10 is last, so lines are
                // drawn only at 0, 6 and 10.
                Point3d lastPlottedPt = Points.Count > 0 ? Points[0].Pt : Point3d.Unset;

                for (int i = 0; i < Points.Count; i++)
                {
                    PV3 pv = Points[i];
                    bool isFirst = (i == 0);
                    bool isLast = (i == Points.Count - 1);

                    // Check for kink
                    bool isKink = false;
                    if (i > 0)
                    {
                        // The kink test compares the tangents of neighbouring points, not that of
                        // the last plotted point. A turn made of steps each 15 degrees or less is
                        // therefore never flagged; VectorAngle works in radians.
                        var prevTangent = Points[i - 1].Tangent;
                        var currTangent = pv.Tangent;
                        // Angle threshold of 15 degrees = 0.2618 radians
                        isKink = Vector3d.VectorAngle(prevTangent, currTangent) > (15.0 * (Math.PI / 180.0));
                    }

                    bool isFarEnough = pv.Pt.DistanceTo(lastPlottedPt) >= plotInterval;

                    // Any one condition is enough, so the first and last points are always drawn
                    // whatever the interval.
                    if (isFirst || isLast || isFarEnough || isKink)
                    {
                        DrawVector(pv, vLength, doc, return_ids, vecLayer);
                        lastPlottedPt = pv.Pt;
                    }
                }
            }

            return return_ids;
        }

        /// <summary>
        /// Draws only the vector lines, at the same thinned points, and places them on
        /// vectorLayerId. A negative id skips the layer assignment.
        /// </summary>
        public List<Guid> DrawVectorsOnlyInDocument(RhinoDoc doc,
                                                                double vLength,
                                                                int vectorLayerId,
                                                                double plotInterval = 0)
        {
            var return_ids = new List<Guid>();

            foreach (PV3 pv in EnumerateVectorPlotPoints(plotInterval))
            {
                DrawVectorOnly(pv, vLength, doc, return_ids, vectorLayerId);
            }

            return return_ids;
        }

        /// <summary>
        /// Lazy iterator that reads Points while the caller enumerates it, rather than working from
        /// a copy. DrawPVInDocument repeats the same selection rule inline, so a change here must
        /// be mirrored there.
        /// </summary>
        private IEnumerable<PV3> EnumerateVectorPlotPoints(double plotInterval)
        {
            if (plotInterval <= 0)
            {
                // With a non-positive interval, every point is yielded in order.
                foreach (PV3 pv in Points) yield return pv;
            }
            else
            {
                // Point3d.Unset only fills the variable for an empty list, where the loop body
                // never runs.
                Point3d lastPlottedPt = Points.Count > 0 ? Points[0].Pt : Point3d.Unset;

                for (int i = 0; i < Points.Count; i++)
                {
                    PV3 pv = Points[i];
                    bool isFirst = (i == 0);
                    bool isLast = (i == Points.Count - 1);

                    // Check for kink
                    bool isKink = false;
                    if (i > 0)
                    {
                        var prevTangent = Points[i - 1].Tangent;
                        var currTangent = pv.Tangent;
                        // Angle threshold of 15 degrees = 0.2618 radians
                        isKink = Vector3d.VectorAngle(prevTangent, currTangent) > (15.0 * (Math.PI / 180.0));
                    }

                    bool isFarEnough = pv.Pt.DistanceTo(lastPlottedPt) >= plotInterval;

                    // A kink can override distance. With tangents along X and then Y at
                    // consecutive points 1 apart and an interval of 5, the second point is still
                    // yielded because 90 degrees exceeds the threshold.
                    if (isFirst || isLast || isFarEnough || isKink)
                    {
                        yield return pv;
                        lastPlottedPt = pv.Pt;
                    }
                }
            }
        }

        /// <summary>
        /// Adds nothing to any document. For each thinned point it appends up to three LineCurves
        /// to geometry and one matching entry to attributes for each, so both lists stay
        /// index-aligned for the caller.
        /// </summary>
        public void BuildVectorGeometry(double vLength,
                                        double plotInterval,
                                        int vectorLayerIndex,
                                        List<GeometryBase> geometry,
                                        List<ObjectAttributes> attributes)
        {
            foreach (PV3 pv in EnumerateVectorPlotPoints(plotInterval))
            {
                AddVector(pv.Pt, pv.Tangent, Color.Red, vLength, geometry, attributes, vectorLayerIndex);
                AddVector(pv.Pt, pv.ToolAxis, Color.Blue, vLength, geometry, attributes, vectorLayerIndex);
                AddVector(pv.Pt, pv.ToolSide, Color.Green, vLength, geometry, attributes, vectorLayerIndex);
            }
        }

        /// <summary>
        /// For one point, adds the three colored lines, passes each id to TrackAndAssignLayer, then
        /// groups the lines that were created so they select and move together. Vectors of length
        /// 1e-9 or less are not added; their Guid.Empty is only logged.
        /// </summary>
        private void DrawVector(PV3 pv,
                                          double vLength,
                                          RhinoDoc doc,
                                          List<Guid> return_ids,
                                          int layerId)
        {
            var ropRed   = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Red };
            var ropBlue  = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Blue };
            var ropGreen = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Green };
            // The length check uses the unscaled vector. A vLength of 0 therefore still calls
            // AddLine with coincident end points, and any Guid.Empty it returns is logged, not
            // raised.
            Guid id_tangent  = pv.Tangent.Length  > 0.000000001 ? doc.Objects.AddLine(pv.Pt, pv.Pt + (pv.Tangent  * vLength), ropRed)   : Guid.Empty;
            Guid id_toolaxis = pv.ToolAxis.Length > 0.000000001 ? doc.Objects.AddLine(pv.Pt, pv.Pt + (pv.ToolAxis * vLength), ropBlue)  : Guid.Empty;
            Guid id_toolside = pv.ToolSide.Length > 0.000000001 ? doc.Objects.AddLine(pv.Pt, pv.Pt + (pv.ToolSide * vLength), ropGreen) : Guid.Empty;
            TrackAndAssignLayer(id_tangent,  layerId, $"Tangent線 Pt={pv.Pt} Vec={pv.Tangent} |Vec|={pv.Tangent.Length:F6} vLength={vLength}", return_ids, doc);
            TrackAndAssignLayer(id_toolaxis, layerId, $"ToolAxis線 Pt={pv.Pt} Vec={pv.ToolAxis} |Vec|={pv.ToolAxis.Length:F6} vLength={vLength}", return_ids, doc);
            TrackAndAssignLayer(id_toolside, layerId, $"ToolSide線 Pt={pv.Pt} Vec={pv.ToolSide} |Vec|={pv.ToolSide.Length:F6} vLength={vLength}", return_ids, doc);
            // 点に属する3本の線分を1グループにする (移動・管理のためグループ化)
            var grp_members = new List<Guid>(3);
            if (id_tangent  != Guid.Empty) grp_members.Add(id_tangent);
            if (id_toolaxis != Guid.Empty) grp_members.Add(id_toolaxis);
            if (id_toolside != Guid.Empty) grp_members.Add(id_toolside);
            // A group is made only when at least one line exists; a point whose three vectors are
            // all degenerate leaves no group.
            if (grp_members.Count > 0) doc.Groups.Add(grp_members);
        }

        /// <summary>
        /// Same steps as DrawVector, except that ids go through TrackAndAssignVectorLayer, which
        /// differs only in the tag on its debug messages.
        /// </summary>
        private void DrawVectorOnly(PV3 pv,
                                    double vLength,
                                    RhinoDoc doc,
                                    List<Guid> return_ids,
                                    int layerId)
        {
            var ropRed   = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Red };
            var ropBlue  = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Blue };
            var ropGreen = new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Green };
            Guid id_tangent  = pv.Tangent.Length  > 0.000000001 ? doc.Objects.AddLine(pv.Pt, pv.Pt + (pv.Tangent  * vLength), ropRed)   : Guid.Empty;
            Guid id_toolaxis = pv.ToolAxis.Length > 0.000000001 ? doc.Objects.AddLine(pv.Pt, pv.Pt + (pv.ToolAxis * vLength), ropBlue)  : Guid.Empty;
            Guid id_toolside = pv.ToolSide.Length > 0.000000001 ? doc.Objects.AddLine(pv.Pt, pv.Pt + (pv.ToolSide * vLength), ropGreen) : Guid.Empty;
            TrackAndAssignVectorLayer(id_tangent,  layerId, $"Tangent線 Pt={pv.Pt} Vec={pv.Tangent} |Vec|={pv.Tangent.Length:F6} vLength={vLength}", return_ids, doc);
            TrackAndAssignVectorLayer(id_toolaxis, layerId, $"ToolAxis線 Pt={pv.Pt} Vec={pv.ToolAxis} |Vec|={pv.ToolAxis.Length:F6} vLength={vLength}", return_ids, doc);
            TrackAndAssignVectorLayer(id_toolside, layerId, $"ToolSide線 Pt={pv.Pt} Vec={pv.ToolSide} |Vec|={pv.ToolSide.Length:F6} vLength={vLength}", return_ids, doc);
            var grp_members = new List<Guid>(3);
            if (id_tangent  != Guid.Empty) grp_members.Add(id_tangent);
            if (id_toolaxis != Guid.Empty) grp_members.Add(id_toolaxis);
            if (id_toolside != Guid.Empty) grp_members.Add(id_toolside);
            if (grp_members.Count > 0) doc.Groups.Add(grp_members);
        }

        /// <summary>
        /// The color is always set per object. The layer is set only for a non-null, non-negative
        /// index; otherwise the default layer index of a new ObjectAttributes is kept.
        /// </summary>
        private ObjectAttributes BuildVectorAttributes(System.Drawing.Color color, int? layerIndex)
        {
            var attributes = new ObjectAttributes
            {
                ColorSource = ObjectColorSource.ColorFromObject,
                ObjectColor = color
            };

            if (layerIndex != null && layerIndex >= 0)
                attributes.LayerIndex = layerIndex.Value;

            return attributes;
        }

        /// <summary>
        /// Skips the line when its scaled length is under 1e-9, which covers a zero direction and a
        /// zero vLength alike. Geometry and attributes are appended as a pair, so their indexes
        /// stay matched.
        /// </summary>
        private void AddVector(Point3d basePoint,
                               Vector3d direction,
                               System.Drawing.Color color,
                               double vLength,
                               List<GeometryBase> geometry,
                               List<ObjectAttributes> attributes,
                               int? layerIndex)
        {
            Point3d endPoint = basePoint + (direction * vLength);
            if (basePoint.DistanceTo(endPoint) < 0.000000001)
                return;

            geometry.Add(new LineCurve(new Line(basePoint, endPoint)));
            attributes.Add(BuildVectorAttributes(color, layerIndex));
        }

        // Guid.Empty はログに残して除外し、レイヤー指定があり参照が拾える時のみ割当
        static void TrackAndAssignLayer(Guid id, int layerId, string what,
                                        List<Guid> return_ids, RhinoDoc doc)
        {
            const string TAG = "[PVList.DrawPVInDocument]";
            // Empty ids are reported but never added to return_ids, so callers receive only ids of
            // objects that were created.
            if (id == Guid.Empty)
            {
                RhUtils.DebugStr($"{TAG} 描画オブジェクト生成失敗 (GUID空): {what} " +
                $"→ ゼロ長線/退化ベクトルの可能性。AddLine/AddPolyline が Guid.Empty を返却。");
                return;
            }

            // The id is recorded before the layer is handled, so it is returned even if the layer
            // cannot be set below.
            return_ids.Add(id);

            // A negative layer id means no layer assignment; the object keeps the attributes it
            // was added with.
            if (layerId < 0)
                return;

            var rh_ = doc.Objects.Find(id);
            if (rh_ == null)
            {
                RhUtils.DebugStr($"{TAG} Find が null を返却: {what} (id={id})。");
                return;
            }

            // Changes to the found object's attributes reach the document only through
            // CommitChanges.
            rh_.Attributes.LayerIndex = layerId;
            rh_.CommitChanges();
        }

        // ベクトルのみ描画用: Guid.Empty はログに残して除外し、レイヤー指定があり参照が拾える時のみ割当
        static void TrackAndAssignVectorLayer(Guid id, int layerId, string what,
                                              List<Guid> return_ids, RhinoDoc doc)
        {
            // Same flow as TrackAndAssignLayer; only the tag in the debug messages differs.
            const string TAG = "[PVList.DrawVectorsOnlyInDocument]";
            if (id == Guid.Empty)
            {
                RhUtils.DebugStr($"{TAG} 描画オブジェクト生成失敗 (GUID空): {what} " +
                $"→ ゼロ長線/退化ベクトルの可能性。AddLine が Guid.Empty を返却。");
                return;
            }

            return_ids.Add(id);

            if (layerId < 0)
                return;

            var rh_ = doc.Objects.Find(id);
            if (rh_ == null)
            {
                RhUtils.DebugStr($"{TAG} Find が null を返却: {what} (id={id})。");
                return;
            }

            rh_.Attributes.LayerIndex = layerId;
            rh_.CommitChanges();
        }

        /// <summary>
        /// ヒント点ごとにヒント内容（XW30&amp;R10 の書式、BF6x は R 角）の TextDot を描く。
        /// </summary>
        public List<Guid> DrawHintTextDotsInDocument(RhinoDoc doc, int layerId)
        {
            var ids = new List<Guid>();
            foreach (var h in Hints)
            {
                // Hints that point outside Points get no dot.
                if (h.IndexForPV3 < 0 || h.IndexForPV3 >= Points.Count) continue;
                // For a ToolPose hint with XMode World, XAngleDeg 30 and RAngleDeg 10, the text is
                // XW30&R10. Fixed also gives XW, FixedTangent gives XF and any other non-null mode
                // gives XT, and a null XAngleDeg prints 0. Null parts are dropped before joining,
                // so with both null the text is empty. Angles keep at most three decimals, so
                // 12.3456 shows as 12.346.
                string text = h switch
                {
                    RedundantHint_ToolPose tp => string.Join("&", new[]
                    {
                        tp.XMode == null ? null : (tp.XMode == ToolXRefMode.World || tp.XMode == ToolXRefMode.Fixed ? "XW" : tp.XMode == ToolXRefMode.FixedTangent ? "XF" : "XT") + $"{tp.XAngleDeg ?? 0:0.###}",
                        tp.RAngleDeg == null ? null : $"R{tp.RAngleDeg:0.###}",
                    }.Where(t => t != null)),
                    RedundantHint_BF6x bf => $"R{bf.BuffRAngle_deg:0.###}",
                    _ => h.GetType().Name,
                };
                // A negative layerId is clamped to layer 0 here, unlike the vector tracking
                // helpers, which skip the layer assignment. An id is kept only when the add
                // succeeds.
                var id = doc.Objects.Add(new TextDot(text, Points[h.IndexForPV3].Pt), new ObjectAttributes { LayerIndex = Math.Max(0, layerId) });
                if (id != Guid.Empty) ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// 姿勢ヒント点ごとに、ヒントから解決した工具 X 基準方向を長さ vLength の線で描く。
        /// </summary>
        public List<Guid> DrawHintedXDirInDocument(RhinoDoc doc, double vLength, int layerId, Vector3d stdXDir, ToolXRefMode fallbackMode)
        {
            var ids = new List<Guid>();
            // Cumulative lengths are built once per call and shared by every Resolve call below.
            var cum = ToolPoseHintResolver.BuildCumulativeLengths(this);
            var attr = new ObjectAttributes { LayerIndex = Math.Max(0, layerId), ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Magenta };
            // Only ToolPose hints are drawn, and all lines share one magenta attribute on the
            // clamped layer.
            foreach (var h in Hints.OfType<RedundantHint_ToolPose>())
            {
                int i = h.IndexForPV3;
                if (i < 0 || i >= Points.Count) continue;
                // Only the first element of the resolved pair is used, as the X direction.
                // Points[0].Tangent is passed for every hint; the bounds check above guarantees
                // Points is non-empty here.
                var (x, _) = ToolPoseHintResolver.Resolve(this, cum, i, stdXDir, Points[0].Tangent, fallbackMode, 0, 0);
                // Unitize fails on a zero vector, so a hint that resolves to no direction draws
                // nothing.
                if (!x.Unitize()) continue;
                var id = doc.Objects.AddLine(Points[i].Pt, Points[i].Pt + x * vLength, attr);
                if (id != Guid.Empty) ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// 各点のデバッグ情報をストリームに出力。
        /// </summary>
        /// <param name="sw"></param>
        internal void DebugWrite(System.IO.StreamWriter? sw)
          {
              // Writes the points in index order, passing the same writer to each PV3.DebugWrite.
              for (int i = 0; i < Points.Count; i++)
              {
                  PV3 P = Points[i];
                  P.DebugWrite(sw);
              }
          }

        /// <summary>
        /// PVList形式の情報をXMLファイルに出力。
        /// </summary>
        /// <param name="file_path"></param>
        internal void SaveToXMLFile(string file_path)
        {
            // Overwrites any existing file (append is false) and writes the public read-write
            // properties, including Hints and FeedChanges, as UTF-8 XML.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file_path, false, Encoding.GetEncoding("utf-8")))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());
                serializer.Serialize(sw, this);
            }
        }

        /// <summary>
        /// XMLファイルのPVList形式の情報を読み込み。
        /// </summary>
        /// <param name="file_path"></param>
        internal static PVLine LoadFromXMLFile(string file_path)
        {
            // A missing file or malformed XML throws from the reader or from Deserialize, and
            // nothing here catches it.
            PVLine ret = null;

            using (System.IO.StreamReader sr =
              new System.IO.StreamReader(file_path, Encoding.GetEncoding("utf-8")))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PVLine));
                ret = (PVLine)serializer.Deserialize(sr);
            }

            return ret;
        }
    }//class
}//namespace
