/*
 * Converts Rhino objects, referenced by GUID, into an AxisPosList of G-code moves for 2.5D
 * machining. CreateAxisPosList_FromIdList walks the ids in order and emits any raw command text
 * stored on each object. It expands helix, circle and ramp markers into ArcPos entries, and hands
 * curves to AddAxisPosList_FromCurve. That method recursively splits poly-curves and turns
 * polylines, arcs, lines and free-form curves into linear and arc moves. Every coordinate reaches
 * the list through MakeLinearPos or MakeArcPos, which express it relative to refPlane. Marker data
 * is already plane-local, so it is lifted to world first and converted back there.
 */
using Rhino;
using Rhino.Geometry;
using static ELVOVEX.Libs.CamGeomAttributes;

namespace ELVOVEX.Libs
{
    /// <summary>
    ///  2.5D加工用のジオメトリを AxisPosList に変換
    /// </summary>
    public class GeomToAxisPosList25D
    {
        /// <summary>
        /// Used to find objects by GUID, and passed to curve conversion for tolerance resolution.
        /// </summary>
        RhinoDoc Doc;

        /// <summary>
        ///  trueならデバッグ情報を出力する
        /// </summary>
        public bool NeedDebugInfo { get; set; }

        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        public GeomToAxisPosList25D(RhinoDoc aDoc, bool aNeedDebugInfo)
        {
            Doc = aDoc;
            NeedDebugInfo = aNeedDebugInfo;
        }

        /// <summary>
        /// 座標を文字列化
        /// </summary>
        public static string PointToString(Point3d pt)
        {
            // The N3 format adds group separators, so X = 1234.5 prints as "1,234.500" in a
            // culture that uses commas.
            return string.Format("({0:N3},{1:N3},{2:N3})", pt.X, pt.Y, pt.Z);
        }

        /// <summary>
        /// Indices 0, 1 and 2 passed to SetEnablePos correspond to these axis names.
        /// </summary>
        static readonly string[] XyzAxisNames = ["X", "Y", "Z"];
        /// <summary>
        /// 直線のパラメータ設定
        /// </summary>
        /// <param name="codeType">GCodeType</param>
        /// <param name="refPlane">基準平面</param>
        /// <param name="pt">ワーク座標</param>
        /// <param name="feed">送り速度(mm/min)</param>
        /// <param name="comment">コメント</param>
        /// <returns>AxisPos</returns>
        static AxisPos MakeLinearPos(GCodeType codeType, Plane refPlane, Point3d pt, double feed, string comment = "")
        {
            // The world point is converted to refPlane coordinates before being stored, so emitted
            // XYZ are relative to the toolpath plane. Feed is rounded to an int, for example
            // 1234.6 becomes 1235.
            Point3d ptL = CPlaneTransform.WorldToLocal(refPlane, pt);

            var linearPos = new AxisPos(XyzAxisNames);
            linearPos.Tag = (int)codeType;
            linearPos.SetEnablePos(0, ptL.X);
            linearPos.SetEnablePos(1, ptL.Y);
            linearPos.SetEnablePos(2, ptL.Z);
            linearPos.Feed = (int)System.Math.Round(feed);
            linearPos.DistAxis = 0;
            linearPos.Comment = comment;

            return linearPos;
        }


        /// <summary>
        /// 直線のパラメータ設定(Z専用)
        /// </summary>
        /// <param name="codeType">GCodeType</param>
        /// <param name="zPos">Z値(mm)(ワーク原点からの距離)</param>
        /// <param name="feed">送り速度(mm/min)</param>
        /// <param name="comment">コメント</param>
        /// <returns>AxisPos</returns>
        static AxisPos MakeZPos(GCodeType codeType, double zPos, double feed, string comment = "")
        {
            // Only axis 2 (Z) is enabled, and no plane transform is applied, so zPos must already
            // be a work-origin value.
            var linearPos = new AxisPos(XyzAxisNames);
            linearPos.Tag = (int)codeType;
            linearPos.SetEnablePos(2, zPos);
            linearPos.Feed = (int)System.Math.Round(feed);
            linearPos.DistAxis = 0;
            linearPos.Comment = comment;

            return linearPos;
        }

        /// <summary>
        /// 円弧補間のパラメータ設定
        /// </summary>
        /// <param name="codeType">GCodeType</param>
        /// <param name="refPlane">基準平面</param>
        /// <param name="ptEnd">終点</param>
        /// <param name="centerOffset">中心位置までのオフセット</param>
        /// <param name="feed">送り速度</param>
        /// <param name="comment">コメント</param>
        /// <returns>ArcPos</returns>
        static ArcPos MakeArcPos(GCodeType codeType, Plane refPlane, Point3d ptEnd, Vector3d centerOffset, double feed, string comment = "")
        {       
            // The end point goes through MakeLinearPos, so it gets the same local conversion, tag,
            // feed and comment as a linear move.
            var linearPos = MakeLinearPos(codeType, refPlane, ptEnd, feed, comment);
     
            // centerOffset is a world vector from arc start to center; expressing it in the
            // plane's axes yields the I, J, K offsets. Every arc is labelled G17 regardless of the
            // offset.
            var worldToLocalMat = CPlaneTransform.GetWorldToLocalTransform(refPlane);
            centerOffset.Transform(worldToLocalMat);

            var arcPos = new ArcPos(linearPos, centerOffset.X, centerOffset.Y, centerOffset.Z, ArcPlane.G17);
            
            return arcPos;
        }

        /// <summary>
        /// 端面のアップカット指定と内外カット指定から周回方向を判定
        /// </summary>
        /// <param name="edgeUpcut">true: 端面をアップカットにする</param>
        /// <param name="insideCut">true: 内側をカットする, false: 外側をカットする</param>
        public static GCodeType OrbitDirFromEdgeUpcut(bool edgeUpcut, bool insideCut)
            => (edgeUpcut == insideCut) ? GCodeType.G02 : GCodeType.G03;
        /// <summary>
        /// ヘリカル領域入射用のヘリカル補間パラメータを AxisPosList に追加する（1/4円ごとに ArcPos）
        /// </summary>
        /// <param name="axPosList">追加先の AxisPosList</param>
        /// <param name="m">HelixMarker（中心 Cx, Cy から半径 R で ZTop→ZBot に螺旋で降下）</param>
        /// <param name="feed">送り速度 (mm/min)</param>
        /// <param name="refPlane">ツールパス基準平面</param>
        /// <param name="comment">コメント</param>
        internal void AddHelixArcPosList(AxisPosList axPosList, HelixMarker m, double feed, Plane refPlane, string comment = "")
        {
            // Splits the descent into quarter turns, with at least one even if NQuarters is zero
            // or negative.
            int nQ = System.Math.Max(m.NQuarters, 1);
            // G03 steps the angle positively (counter-clockwise in the plane); any other Dir steps
            // it negatively.
            double sign = (m.Dir == GCodeType.G03) ? +1.0 : -1.0;
            for (int i = 0; i < nQ; i++)
            {
                double a1 = sign * (System.Math.PI / 2) * i;
                double a2 = sign * (System.Math.PI / 2) * (i + 1);
                // Z drops linearly per quarter. For example, ZTop 0, ZBot -4 and 4 quarters give
                // segment ends at 0, -1, -2, -3 and -4.
                double z1 = m.ZTop - (m.ZTop - m.ZBot) * i / nQ;
                double z2 = m.ZTop - (m.ZTop - m.ZBot) * (i + 1) / nQ;
                var pStart = new Point3d(m.Cx + m.R * System.Math.Cos(a1), m.Cy + m.R * System.Math.Sin(a1), z1);
                var pEnd = new Point3d(m.Cx + m.R * System.Math.Cos(a2), m.Cy + m.R * System.Math.Sin(a2), z2);
                // 中心は始点と同じ Z に置く
                var pCenter = new Point3d(m.Cx, m.Cy, z1);
                var worldStart  = CPlaneTransform.LocalToWorld(refPlane, pStart);
                var worldEnd    = CPlaneTransform.LocalToWorld(refPlane, pEnd);
                var worldCenter = CPlaneTransform.LocalToWorld(refPlane, pCenter);
                // The offset is taken from this segment's own start, so each quarter arc is
                // self-contained. The first quarter begins at angle 0, the point (Cx+R, Cy).
                axPosList.Add(MakeArcPos(m.Dir, refPlane, worldEnd, worldCenter - worldStart, feed, comment));
            }
        }

        /// <summary>
        /// ランプ円弧の始点への直線と円弧補間パラメータを AxisPosList に追加する
        /// </summary>
        internal void AddRampArcPosList(AxisPosList axPosList, RampArcMarker m, double feed, Plane refPlane, string comment = "")
        {
            // Marker coordinates are plane-local; they are lifted to world here because
            // MakeLinearPos and MakeArcPos convert back from world.
            var ptStart  = new Point3d(m.Xs, m.Ys, m.Zs);
            var ptEnd    = new Point3d(m.Xe, m.Ye, m.Ze);
            var ptCenter = new Point3d(m.Cx, m.Cy, m.Zs);  // 代表 Z=Zs
            var worldStart  = CPlaneTransform.LocalToWorld(refPlane, ptStart);
            var worldEnd    = CPlaneTransform.LocalToWorld(refPlane, ptEnd);
            var worldCenter = CPlaneTransform.LocalToWorld(refPlane, ptCenter);
            // A feed move to the ramp start comes first, so the arc's center offset is measured
            // from where the tool actually is.
            axPosList.Add(MakeLinearPos(GCodeType.G01, refPlane, worldStart, feed, comment));
            axPosList.Add(MakeArcPos(m.Dir, refPlane, worldEnd, worldCenter - worldStart, feed, comment));
        }
        /// <summary>
        /// 平坦な完全円を 1/4 円ごとの円弧補間パラメータとして AxisPosList に追加 (CircleMarker 実体化)
        /// </summary>
        internal void AddFlatCircleArcPosList(AxisPosList axPosList, CircleMarker m, double feed, Plane refPlane, string comment = "")
        {
            // Four quarter arcs starting and ending at (Cx+R, Cy, Z), stepping in the same angular
            // direction as the helix case.
            double sign = (m.Dir == GCodeType.G03) ? +1.0 : -1.0;
            for (int i = 0; i < 4; i++)
            {
                double aStart = sign * (System.Math.PI / 2) * i;
                double aEnd   = sign * (System.Math.PI / 2) * (i + 1);
                var pStart  = new Point3d(m.Cx + m.R * System.Math.Cos(aStart), m.Cy + m.R * System.Math.Sin(aStart), m.Z);
                var pEnd    = new Point3d(m.Cx + m.R * System.Math.Cos(aEnd),   m.Cy + m.R * System.Math.Sin(aEnd),   m.Z);
                var pCenter = new Point3d(m.Cx, m.Cy, m.Z);
                var worldStart  = CPlaneTransform.LocalToWorld(refPlane, pStart);
                var worldEnd    = CPlaneTransform.LocalToWorld(refPlane, pEnd);
                var worldCenter = CPlaneTransform.LocalToWorld(refPlane, pCenter);
                axPosList.Add(MakeArcPos(m.Dir, refPlane, worldEnd, worldCenter - worldStart, feed, comment));
            }
        }

        /// <summary>
        /// GUIDリストから作成
        /// </summary>
        public AxisPosList CreateAxisPosList_FromIdList(ListGuid geomIdList, PathData pathData, ToolData toolData, Plane refPlane = default)
        {
            // A default Plane is not valid, so omitting refPlane outputs in world XY coordinates.
            if (!refPlane.IsValid) refPlane = Plane.WorldXY;

            var axPosList = new AxisPosList("");

            bool firstOne = true;
            foreach (var geomId in geomIdList)
            {
                var rhObject = Doc.Objects.Find(geomId);
                // Every id must resolve; a missing object aborts the whole conversion with an
                // exception rather than being skipped.
                if (rhObject == null)
                    throw new System.InvalidOperationException(
                        $"Gコード出力エラー：ツールパス曲線（GUID: {geomId}）がドキュメントに見つかりません。\n" +
                        $"シミュレーション「有効化」でオブジェクトが変更された場合にこのエラーが発生します。\n" +
                        $"ツールパスを再作成してください。");

                if (rhObject != null)
                {
                    // Stored raw command text is emitted before any motion produced by the same
                    // object.
                    var geomAttributes = CamGeomAttributes.GetCmd(rhObject.Attributes);
                    if (!string.IsNullOrEmpty(geomAttributes))
                    {
                        axPosList.Add(new RawCmdPos(geomAttributes));
                    }

                    var sampleMarker = CamGeomAttributes.GetMarkerKind(rhObject.Attributes);
                    // A marker object produces only its expanded arcs and never reaches the G-code
                    // switch. If none of the three marker types matches, it adds nothing beyond
                    // the raw command.
                    if (sampleMarker is not null)
                    {
                        var comment = NeedDebugInfo ? CamGeomAttributes.GetComment(rhObject.Attributes) : "";
                        // ヘリカルマーカー: G02/G03 による螺旋領域入射
                        if (CamGeomAttributes.TryGetMarkerHelix(rhObject.Attributes, out var helixM))
                            AddHelixArcPosList(axPosList, helixM, toolData.Feed, refPlane, comment);
                        // 完全円マーカー: 平坦面円リード/リトラクト用の ArcPos 実体化
                        else if (CamGeomAttributes.TryGetMarkerCircle(rhObject.Attributes, out var circM))
                            AddFlatCircleArcPosList(axPosList, circM, toolData.Feed, refPlane, comment);
                        // ランプ円弧マーカー
                        else if (CamGeomAttributes.TryGetMarkerRampArc(rhObject.Attributes, out var rampM))
                            AddRampArcPosList(axPosList, rampM, toolData.Feed, refPlane, comment);
                        firstOne = false;
                        continue;
                    }

                    // Objects typed "APZ" use FeedZ when it is positive. For example, FeedZ 300
                    // and Feed 1200 give 300 for APZ and 1200 for everything else; with FeedZ 0,
                    // APZ also gets 1200.
                    var typeStr = CamGeomAttributes.GetTypeValue(rhObject.Attributes) ?? "";
                    var codeType = CamGeomAttributes.GetGCodeType(rhObject.Attributes);
                    var comment2 = NeedDebugInfo ? CamGeomAttributes.GetComment(rhObject.Attributes) : "";
                    // フィードの決定をここで行う
                    var feed = typeStr == "APZ" && toolData.FeedZ > 0 ? toolData.FeedZ : toolData.Feed;

                    switch (codeType)
                    {
                        case GCodeType.G00:
                        case GCodeType.G01:
                        case GCodeType.G02:
                        case GCodeType.G03:
                            {
                                if (rhObject.Geometry is Curve curve)
                                {
                                    // Only the first curve before any marker is considered. If it
                                    // is G00, a rapid to its start point at RapidFeed is emitted
                                    // first; otherwise nothing extra is added.
                                    if (firstOne)
                                    {
                                        if (codeType == GCodeType.G00)
                                            axPosList.Add(MakeLinearPos(GCodeType.G00, refPlane, curve.PointAtStart, pathData.RapidFeed));
                                        firstOne = false;
                                    }
                                    // Curve conversion mostly emits end points and relies on the
                                    // tool already being at the curve start.
                                    AddAxisPosList_FromCurve(axPosList, curve, codeType, feed, refPlane, Doc, pathData.PathPrec, comment2);
                                }
                                else
                                {
                                    // The error text is also placed in the list as a raw command,
                                    // so it appears in the generated output.
                                    var str = "エラー：G00/G01/G02/G03コードを出力するには、ジオメトリがCurveである必要があります。";
                                    RhUtils.DebugStr(str);
                                    axPosList.Add(new RawCmdPos(str));
                                }
                            }
                            break;
                        // Any other code type produces no motion, though raw command text was
                        // already emitted above.
                        default:
                            break;

                    }
                }
            }
            return axPosList;
        }

        /// <summary>
        /// 内外オフセットリードの始点をサイド指定で求める
        /// </summary>
        /// <param name="startLocal">cut_start のローカル座標</param>
        /// <param name="tangentLocal">cut_start のローカル接線ベクトル（未正規化可）</param>
        /// <param name="side">"40"| "41" | "42"</param>
        /// <param name="dist">オフセット距離 [mm]</param>
        /// <param name="leadPointLocal">出力: オフセットリード始点（ローカル座標）</param>
        /// <returns>true = オフセットリードあり、false = 直線リード（G40）</returns>
        public static bool TryComputeRadiusCompLeadPoint(Point3d startLocal, Vector3d tangentLocal, string side, double dist, out Point3d leadPointLocal)
        {
            // Set first so every false return leaves the lead point equal to the cut start.
            leadPointLocal = startLocal;
            double tx = tangentLocal.X, ty = tangentLocal.Y;
            // Only the XY part of the tangent counts; the lead point keeps startLocal.Z.
            double tLen = System.Math.Sqrt(tx * tx + ty * ty);
            if (tLen < 1e-12) return false;   // 退化接線 → 直線リードへフォールバック
            tx /= tLen; ty /= tLen;
            // 左法線=(-ty,tx), 右法線=(ty,-tx)
            double nx, ny;
            if (side == "41") { nx = -ty; ny = tx; }   // 左: 工具は加工形状の左に置かれる
            else if (side == "42") { nx = ty; ny = -tx; }   // 右: 工具は加工形状の右に置かれる
            else return false;   // 想定外ケース → 直線リードへフォールバック
            // For example, tangent (1, 0) with side "41" gives normal (0, 1), and dist 5 places
            // the lead point 5 mm toward +Y. Side "40" or any other string returns false.
            leadPointLocal = new Point3d(startLocal.X + nx * dist, startLocal.Y + ny * dist, startLocal.Z);
            return true;
        }

        /// <summary>
        /// デバッグ情報を表示
        /// </summary>
        /// <param name="s">文字列</param>
        static void DebugStr(string s)
        {
            // Output appears only when the global CAM debug flag is on, unlike RhUtils.DebugStr,
            // which is called directly elsewhere.
            if (!ElvovexConfig.IsCamDebugInfoEnabled) return;
            RhUtils.DebugStr(s);
        }

        /// <summary>
        ///  カーブを分割してAxisPosListに追加する
        /// </summary>
        /// <param name="axPosList">追加先</param>
        /// <param name="aCurve">分割対象</param>
        /// <param name="codeType">GCode種類</param>
        /// <param name="doc">公差用ドキュメント</param>
        /// <param name="aFeed">送り速度</param>
        /// <param name="refPlane">ツールパスのcplane。ワールド座標からローカル座標へ変換時に使用</param>
        /// <param name="prec">座標変換 <see cref="PrecisionParams"/></param>
        /// <param name="comment">コメント</param>
        internal static void AddAxisPosList_FromCurve(AxisPosList axPosList, Curve aCurve, GCodeType codeType, double aFeed, Plane refPlane, RhinoDoc doc, PrecisionParams prec, string comment = "")
        {
            // Captured before dispatch; the arc branches use them as the actual start and end of
            // the move.
            var pStart = aCurve.PointAtStart;
            var pEnd = aCurve.PointAtEnd;

            // ポリカーブは分割
            if (aCurve is PolyCurve polyCurve)
            {
                // Segments are processed in order, and each segment is itself dispatched
                // recursively, so nested poly-curves are flattened.
                for (int i = 0; i < polyCurve.SegmentCount; i++)
                    AddAxisPosList_FromCurve(axPosList, polyCurve.SegmentCurve(i), codeType, aFeed, refPlane, doc, prec, comment);
            }
            // ポリラインならそのまま
            else if (aCurve.IsPolyline())
            {
                if (aCurve.TryGetPolyline(out var polyline))
                {
                    // Every vertex is emitted, including vertex 0 at the curve start, unlike the
                    // tilted-arc branch below.
                    for (int i = 0; i < polyline.Count; i++)
                        axPosList.Add(MakeLinearPos(codeType, refPlane, polyline[i], aFeed, comment));
                }
                else
                {
                    AddError("エラー IsPolyline", ref axPosList);
                }
            }
            // 円弧：傾いていれば直線化、完全な円は半円に分割
            else if (aCurve.IsArc())
            {
                if (aCurve.TryGetArc(out var arc))
                {
                    DebugStr($"円弧：半径 {arc.Radius} / 中心{PointToString(arc.Center)} / 角度{arc.AngleDegrees}");
                    var zVec = refPlane.ZAxis;
                    // The angle tolerance is used as radians in Cos. For example, 0.01 gives a
                    // threshold of about 0.99995, so |normal · Z| must be at least that.
                    double angleTol = CurveConvert.Resolve(prec, doc).Item2;
                    // The absolute value means arcs whose normal is along −Z still count as
                    // parallel; direction is decided separately from the sign.
                    var isParallel = System.Math.Abs(Vector3d.Multiply(arc.Plane.Normal, zVec));
                    bool isParallel_to_CPlane_Z = isParallel >= System.Math.Cos(angleTol);
                    if (!isParallel_to_CPlane_Z)
                    {
                        // 円弧の法線が CPlane の Z 軸から角度公差を超えて傾いている場合は直線で近似する
                        DebugStr("傾き円弧を検出→直線化(G01)");
                        var polyline = CurveConvert.ToPolyline(aCurve, prec, doc);
                        // Starts at index 1 because the polyline's first vertex is the curve
                        // start, where the tool already is.
                        for (int i = 1; i < polyline.Count; i++)
                            axPosList.Add(MakeLinearPos(codeType, refPlane, polyline[i], aFeed, comment));
                    }
                    else if (arc.IsCircle)
                    {
                        // 完全な円は半円に分割
                        var dir = Vector3d.Multiply(arc.Plane.Normal, zVec) >= 0 ? GCodeType.G03 : GCodeType.G02;
                        DebugStr($"完全な円→2半円に分割: {dir}");
                        // Splits the circle at the parameter half a turn along. The second half's
                        // center offset is measured from that midpoint, not from the start.
                        var p180 = arc.PointAt(System.Math.PI);
                        axPosList.Add(MakeArcPos(dir, refPlane, p180, arc.Center - pStart, aFeed, comment));
                        axPosList.Add(MakeArcPos(dir, refPlane, pEnd, arc.Center - p180, aFeed, comment));
                    }
                    else
                    {
                        var vStart = pStart - arc.Center;
                        var vEnd = pEnd - arc.Center;
                        var vStart2 = arc.Center - pStart;

                        var cross = Vector3d.CrossProduct(vStart, vEnd);
                        // The sign of (start radius × end radius) · plane Z picks the direction:
                        // positive gives G03 and negative gives G02.
                        double dotC = Vector3d.Multiply(cross, zVec);
                        if (dotC > 0)
                        {
                            DebugStr("左周り/G03");
                            axPosList.Add(MakeArcPos(GCodeType.G03, refPlane, pEnd, vStart2, aFeed, comment));
                        }
                        else if (dotC < 0)
                        {
                            DebugStr("右周り/G02");
                            axPosList.Add(MakeArcPos(GCodeType.G02, refPlane, pEnd, vStart2, aFeed, comment));
                        }
                        else
                        {
                            // 外積がゼロ（半円など）→平面の法線で決定
                            var dir = Vector3d.Multiply(arc.Plane.Normal, zVec) >= 0 ? GCodeType.G03 : GCodeType.G02;
                            DebugStr($"外積ゼロ（半円など）→平面法線で判定: {dir}");
                            axPosList.Add(MakeArcPos(dir, refPlane, pEnd, vStart2, aFeed, comment));
                        }
                    }
                }
                else
                {
                    AddError("エラー TryGetArc", ref axPosList);
                }
            }
            // 直線
            else if (aCurve.IsLinear())
            {
                // Only the end point is emitted; the start is assumed to be the current tool
                // position.
                axPosList.Add(MakeLinearPos(codeType, refPlane, pEnd, aFeed, comment));
            }
            else
            {
                // Free-form curves are rebuilt as arcs and lines within the precision settings,
                // then fed back through this method as a poly-curve.
                var converted = CurveConvert.ToArcsAndLines(aCurve, prec, doc);
                if (converted != null && converted.SegmentCount > 0)
                {
                    DebugStr($"NURBS→円弧+直線に分解: {converted.SegmentCount}セグメント (公差:{prec.Position})");
                    AddAxisPosList_FromCurve(axPosList, converted, codeType, aFeed, refPlane, doc, prec, comment);
                }
                else
                {
                    AddError("エラー NURBS曲線を円弧+直線に分解できませんでした。", ref axPosList);
                }
            }

            // Logs the message and also puts it in the list as a raw command, so conversion
            // continues with a visible marker in the output.
            static void AddError(string s, ref AxisPosList axPosList)
            {
                RhUtils.DebugStr(s);
                axPosList.Add(new RawCmdPos(s));
            }
        }


    }
}
