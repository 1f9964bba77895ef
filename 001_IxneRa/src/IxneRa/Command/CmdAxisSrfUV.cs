/*
 * Builds a continuous PVLine along one selected surface edge, with the tool axis taken from the
 * surface's U or V derivative across that edge. It first prepares the CAM layers and reads the
 * reach-guard parameters, then asks for a surface, an edge and the edge's direction. The edge's
 * parametric midpoint is matched against the midpoints of the four domain boundaries to decide
 * which derivative to use and its sign. Each polyline vertex of the edge becomes a PV3 built from
 * the edge tangent, the guarded axis and their cross product. Leads are then added, and the line
 * is drawn for preview or stored in the plugin's shared continuous list during a CAM path run.
 */
using ELVOVEX.Libs;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxneRa {
    // 軸方向Surface UV方向命令
    public class CmdAxisSrfUV : Command {
        /// <summary>
        /// Instance holds the most recently constructed command object.
        /// </summary>
        public CmdAxisSrfUV() => Instance = this;

        public static CmdAxisSrfUV Instance { get; private set; }

        public override string EnglishName => "ElvovexAxisSrfUV";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

        /// <summary>
        /// Returns Cancel when layer setup, the guard parameters, the direction prompt or the
        /// deviation check stop the run, and Failure when the surface, the edge or a closest-point
        /// search is invalid.
        /// </summary>
        internal Result RunCommandCore(RhinoDoc doc, RunMode mode) {

            if (!RhUtils.PrepareToolPathLayers(doc)) {
                RhUtils.Error("CAMレイヤーの作成に失敗しました。");
                return Result.Cancel;
            }

            // When this is true, nothing is stored in the shared list at the end; only the preview
            // is drawn.
            var justPreview = !IxneRaPlugin.Instance.ExecutingCreateCamPath;
            RhUtils.DebugStr("サーフェスのUVからPVListを生成します。");

            // 到達限界ガードのパラメータを取得
            if (!AxisNormalHelper.TryGetProjectionParams(doc, out var axis, out var plane, out double maxDeviationDeg))
                return Result.Cancel;

            // 法線となるサーフェス選択
            Result rs = RhinoGet.GetOneObject("法線となるサーフェス、ポリサーフェスを選択", false, ObjectType.Surface, out var objref);
            if (rs != Result.Success) return rs;

            // サーフェスを取得
            Surface srf = objref.Surface();
            // A null surface from the selected object ends the command with Failure before any
            // edge is asked for.
            if (srf == null) { RhUtils.Error("無効なサーフェス/ポリサーフェスが選択されました。"); return Result.Failure; }

            // 加工エッジ選択（1本）
            GetObject goRef = new GetObject();
            goRef.SetCommandPrompt("加工するエッジを選択してください");
            goRef.GeometryFilter = ObjectType.EdgeFilter;
            goRef.Get();
            // A non-success result such as a cancelled pick is passed straight back to Rhino.
            if (goRef.CommandResult() != Result.Success) return goRef.CommandResult();

            // エッジ取得
            Curve edge = goRef.Object(0).Curve();
            if (edge == null) return Result.Failure;

            // エッジ進行方向の確認
            if (!AxisDirectionHelper.PromptReverse(new[] { edge }, out bool reverseAll))
                return Result.Cancel;
            // The reversal happens before sampling, so the polyline order and every tangent follow
            // the chosen direction.
            if (reverseAll) edge = AxisDirectionHelper.ReversedCopy(edge);

            // Domainを調べる
            var srfDomainU = srf.Domain(0);
            var srfDomainV = srf.Domain(1);
            RhUtils.DebugStr($"dom(U,V)=({srfDomainU},{srfDomainV})");

            // Parameter-space centres of the surface domain, e.g. U domain [0,10] and V domain
            // [0,4] give centerU=5 and centerV=2.
            double centerU = (srfDomainU.T0 + srfDomainU.T1) / 2.0;
            double centerV = (srfDomainV.T0 + srfDomainV.T1) / 2.0;
            RhUtils.DebugStr($"c_dom(U,V)=({centerU},{centerV})");

            // This is the midpoint of the edge's parameter range, not of its arc length; PtCenter
            // is used only to find which surface boundary the edge lies on.
            double edgeT = (edge.Domain.T0 + edge.Domain.T1) / 2.0;
            Point3d PtCenter = edge.PointAt(edgeT);
            RhUtils.DebugStr($"edge_dom={edge.Domain} c_dom={edgeT}");

            // 端点の割当判定
            Point3d PtSrfU0 = srf.PointAt(centerU, srfDomainV.T0);
            // These are the midpoints of the boundary isocurves v=V.T0, v=V.T1, u=U.T0 and u=U.T1,
            // in that order.
            Point3d PtSrfU1 = srf.PointAt(centerU, srfDomainV.T1);
            Point3d PtSrfV0 = srf.PointAt(srfDomainU.T0, centerV);
            Point3d PtSrfV1 = srf.PointAt(srfDomainU.T1, centerV);

            bool isU = false; // true=UのT0/T1  false=VのT0/T1
            bool isT0 = false; // true=T0  false=T1

            double tol = doc.ModelAbsoluteTolerance;

            double dU0 = Point3d.Subtract(PtCenter, PtSrfU0).Length;
            double dU1 = Point3d.Subtract(PtCenter, PtSrfU1).Length;
            double dV0 = Point3d.Subtract(PtCenter, PtSrfV0).Length;
            double dV1 = Point3d.Subtract(PtCenter, PtSrfV1).Length;

            // The first boundary midpoint within model tolerance wins. An edge on a v boundary
            // sets isU=false, so the V derivative, which crosses that boundary, is used, and
            // likewise for U. At T0 the derivative already points into the surface; at T1 it is
            // negated. For example, an edge on v=V.T1 gives zbar = -dS/dv, pointing from the edge
            // into the surface. An edge covering only part of a boundary has a midpoint that
            // matches none of the four points and fails here.
            if (dU0 <= tol) { isU = false; isT0 = true; }
            else if (dU1 <= tol) { isU = false; isT0 = false; }
            else if (dV0 <= tol) { isU = true; isT0 = true; }
            else if (dV1 <= tol) { isU = true; isT0 = false; }
            else {
                RhUtils.Error("エッジの判定計算が異常");
                return Result.Failure;
            }

            RhUtils.DebugStr($"isU={isU} isT0={isT0}");

            // 加工パス情報取得
            var path = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();

            // Without a current path, the default PrecisionParams controls the polyline density.
            Polyline polyline = CurveConvert.ToPolyline(edge, path?.PathPrec ?? default(PrecisionParams), doc);
            PVLine pvLine = new PVLine();
            // This holds the largest guarded deviation over all vertices and is reported after the
            // loop.
            double maxDeviationUsedDeg = 0.0;

            foreach (var pt in polyline) {
                // エッジパラメータ取得
                if (!edge.ClosestPoint(pt, out double edgetRef)) {
                    RhUtils.Error("エッジの近傍点の判定計算が異常");
                    return Result.Failure;
                }
                // The tangent is taken at the edge parameter nearest the polyline vertex, so it
                // follows the reversed edge when reversal was chosen.
                Vector3d tangent = edge.TangentAt(edgetRef);

                // サーフェスパラメータ取得
                if (!srf.ClosestPoint(pt, out double srfURef, out double srfVRef)) {
                    RhUtils.Error("サーフェスの近傍点の判定計算が異常");
                    return Result.Failure;
                }

                // 法線方向取得
                Vector3d xbar = srf.NormalAt(srfURef, srfVRef);

                // サーフェスのUV方向から工具軸方向を取得
                srf.Evaluate(srfURef, srfVRef, 1, out Point3d srfPt, out var dv);
                // Evaluate with one derivative level returns srfPt, the surface point nearest the
                // vertex, which becomes the PV position, along with dv[0]=dS/du and dv[1]=dS/dv.
                Vector3d zbar;
                if (isU) zbar = dv[0]; // U方向
                else zbar = dv[1];
                if (!isT0) zbar = -zbar; // T1 側ならば逆方向

                tangent.Unitize();
                zbar.Unitize();
                xbar.Unitize();

                // 到達限界ガード
                zbar = AxisNormalHelper.ProjectNormal(zbar, axis, plane, out double deviationToolAxisDeg);
                // On an excessive angle, the shared continuous list is cleared, discarding any
                // lines stored earlier, and the command cancels with nothing added.
                if (AxisNormalHelper.IsDeviationExceeded(deviationToolAxisDeg, maxDeviationDeg)) {
                    IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
                    RhUtils.Error($"工具軸方向と機械到達可能方向のなす角が {deviationToolAxisDeg:F1}° です" +
                                  $"（許容値: {maxDeviationDeg}°）。" +
                                  $"機械構成に適さない形状が含まれています。");
                    return Result.Cancel;
                }
                maxDeviationUsedDeg = System.Math.Max(maxDeviationUsedDeg, deviationToolAxisDeg);

                // yz（＝x）を計算
                xbar = Vector3d.CrossProduct(tangent, zbar);
                // xbar is perpendicular to both the tangent and the tool axis. If the tangent is
                // parallel to zbar, the cross product is zero and Unitize leaves it zero.
                xbar.Unitize();

                // With no current path, the tool location defaults to Center_G40.
                PV3 pv = new PV3(srfPt, tangent, zbar, xbar, "") { ToolLoc = path?.ToolLoc ?? ToolLocation.Center_G40 };

                pvLine.Points.Add(pv);
            }

            // PV 始端・終端にリードを追加
            PVLeadArc.AddLeads(pvLine, path?.PVLeadArcRadius ?? 0, path?.PVLeadArcAngleDeg ?? 0, path?.PathPrec ?? default(PrecisionParams), doc);

            RhUtils.DebugStr($"PVListが生成されました。 {pvLine.Points.Count} 点");
            AxisNormalHelper.ReportDeviationSummary(EnglishName, maxDeviationUsedDeg, maxDeviationDeg);

            // Preview objects are drawn on the tool path layers and grouped together, but only
            // outside a CAM path creation run.
            if (!IxneRaPlugin.Instance.ExecutingCreateCamPath) {
                // PV列レイヤー作成＆PVListデバッグ表示
                var ids = pvLine.DrawPVInDocument(doc, ElvovexConfig.CurrentPVListVectorLength, RhUtils.ToolPathCalcLayerId,
                    ElvovexConfig.CurrentPVListPlotInterval, RhUtils.ToolPathPvVectorLayerId);
                doc.Groups.Add(ids);
            }

            // 生成した PVList をグローバルに保存（CAMパス作成実行中のみ）
            if (!justPreview) IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Add(pvLine);

            // The views are redrawn in both modes so that any drawn preview appears.
            doc.Views.Redraw();

            return Result.Success;

        }

    }
}
