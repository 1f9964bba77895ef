/*
 * Builds one PVLine per selected curve, with the tool axis interpolated from user-drawn line
 * segments along the X or Y coordinate. The curves are picked and optionally reversed together.
 * The normal lines are gathered with their group members, turned to point upward, sorted along
 * whichever of X or Y has the larger spread, and built into an interpolation table. At each
 * polyline vertex, the interpolated normal passes through the reach guard and is combined with the
 * curve tangent into a PV3. Every finished line is appended to the plugin's shared continuous
 * list, while drawing happens only outside a CAM path run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELVOVEX.Libs;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxneRa {
    /// <summary>
    /// XYを基準で、座標毎に法線方向を埋め戻しながらPVListを計算する方式
    /// </summary>
    public class CmdAxisXYNormal : Command {
        /// <summary>
        /// Instance holds the most recently constructed command object.
        /// </summary>
        public CmdAxisXYNormal() => Instance = this;

        public static CmdAxisXYNormal Instance { get; private set; }

        public override string EnglishName => "ElvovexAxisXYNormal";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

        /// <summary>
        /// Returns Cancel on any selection, guard or deviation failure, and Success only after
        /// every curve has produced a line.
        /// </summary>
        internal Result RunCommandCore(RhinoDoc doc, RunMode mode) {

            if (!RhUtils.PrepareToolPathLayers(doc)) {
                RhUtils.Error("CAMレイヤーの作成に失敗しました。");
                return Result.Cancel;
            }

            var curves = new List<Curve>();
            var go = new GetObject();
            go.SetCommandPrompt("加工曲線を選択（複数可・グループ可）");
            go.GeometryFilter = ObjectType.Curve;
            // Preselected objects are not used, so the user picks after the prompt.
            go.EnablePreSelect(false, true);
            go.GroupSelect = true;
            // At least one object must be picked, with no upper limit.
            var goRes = go.GetMultiple(1, 0);
            if (goRes != GetResult.Object) {
                RhUtils.Error("曲線が選択されませんでした。");
                return Result.Cancel;
            }
            foreach (var r in go.Objects()) {
                Curve crv = r.Curve();
                // References that yield no curve are dropped without a message.
                if (crv != null) curves.Add(crv);
            }

            // 曲線の進行方向取得
            if (!AxisDirectionHelper.PromptReverse(curves, out bool reverseAll)) return Result.Cancel;
            if (reverseAll) {
                // A single answer reverses every curve, so all lines run the same way.
                for (int i = 0; i < curves.Count; i++) curves[i] = AxisDirectionHelper.ReversedCopy(curves[i]);
            }

            // 法線ベクトルの曲線取得
            var normPairs = new List<(Point3d pos, Vector3d dir)>();
            var goNorm = new GetObject();
            goNorm.SetCommandPrompt("法線ベクトル（直線）を選択（2本以上またはグループ）");
            goNorm.GeometryFilter = ObjectType.Curve;
            goNorm.EnablePreSelect(false, true);
            goNorm.GroupSelect = true;
            var goNormRes = goNorm.GetMultiple(1, 0);
            if (goNormRes != GetResult.Object) {
                RhUtils.Error("法線ベクトルが選択されませんでした。");
                return Result.Cancel;
            }
            int skippedNonLinear = 0;
            foreach (var r in RhUtils.CollectWithGroupMembers(doc, goNorm.Objects())) {
                var normCrv = r.Geometry as Curve;
                // Non-line curves are counted and reported; zero-length lines are skipped silently
                // by the check that follows.
                if (normCrv == null || !normCrv.IsLinear()) { skippedNonLinear++; continue; }
                Point3d s = normCrv.PointAtStart;
                Vector3d d = normCrv.PointAtEnd - normCrv.PointAtStart;
                if (!d.Unitize()) continue; // 退化線はスキップ
                // Each direction is flipped to have a non-negative Z component, so the drawing
                // direction does not matter: a line from (0,0,5) to (0,0,0) gives (0,0,-1) and
                // becomes (0,0,1). Lines with zero Z component keep their drawn direction.
                if (d * Vector3d.ZAxis < 0) d = -d;
                normPairs.Add((s, d));
            }
            if (skippedNonLinear > 0)
                RhinoApp.WriteLine($"直線でない曲線が {skippedNonLinear} 本含まれていたため、無視しました。");
            // Interpolation needs at least two positions along the chosen axis.
            if (normPairs.Count < 2) {
                RhUtils.Error("有効な法線ベクトルが2本以上必要です。");
                return Result.Cancel;
            }

            // XとYのmaxとmin
            double spanX = normPairs.Max(n => n.pos.X) - normPairs.Min(n => n.pos.X);
            double spanY = normPairs.Max(n => n.pos.Y) - normPairs.Min(n => n.pos.Y);
            // The axis with the larger spread of line start points is used, and a tie picks X. For
            // example, X spanning 0..100 and Y spanning 0..20 selects X. The pairs are then sorted
            // in ascending order along that axis before the table is built.
            bool isXInterpolation = spanX >= spanY;

            // 補間基準軸でソート
            if (isXInterpolation) normPairs = normPairs.OrderBy(n => n.pos.X).ToList();
            else normPairs = normPairs.OrderBy(n => n.pos.Y).ToList();

            RhUtils.DebugStr($"法線補間基準軸: {(isXInterpolation ? "X" : "Y")}, 法線ベクトル数: {normPairs.Count}");

            // 工具情報取得
            var path = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();

            // 到達限界ガードのパラメータを取得
            if (!AxisNormalHelper.TryGetProjectionParams(doc,
                    out var axis, out var plane, out double maxDeviationDeg))
                return Result.Cancel;

            // XY 補間テーブル構築
            var coordList = XYNormalInterpolator.BuildCoordList(normPairs, isXInterpolation);

            // 法線方向計算しながらPVListを計算
            double maxDeviationUsedDeg = 0.0;
            // Each curve gets its own PVLine and leads, but the deviation maximum is shared across
            // all curves.
            foreach (var crv in curves) {
                PVLine pvLine = new PVLine();

                // 曲線を折れ線に変換
                Polyline polyline = CurveConvert.ToPolyline(crv, path?.PathPrec ?? default(PrecisionParams), doc);

                // Each polyline vertex is used directly as the PV position; only its X or Y
                // coordinate selects the normal.
                for (int i = 0; i < polyline.Count; i++) {
                    var pos = polyline[i];

                    // 補間基準軸の座標
                    double coordRef = isXInterpolation ? pos.X : pos.Y;

                    // XY補間で法線ベクトルを取得
                    Vector3d zbar = XYNormalInterpolator.Interpolate(coordList, coordRef);

                    // 到達限界ガード
                    zbar = AxisNormalHelper.ProjectNormal(zbar, axis, plane, out double deviationDeg);
                    // Clearing the shared list here also discards lines already added for earlier
                    // curves in this run.
                    if (AxisNormalHelper.IsDeviationExceeded(deviationDeg, maxDeviationDeg)) {
                        IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
                        RhUtils.Error($"法線方向と機械到達可能方向のなす角が {deviationDeg:F1}° です" +
                                      $"（許容値: {maxDeviationDeg}°）。" +
                                      $"機械構成に適さない形状が含まれています。");
                        return Result.Cancel;
                    }
                    maxDeviationUsedDeg = Math.Max(maxDeviationUsedDeg, deviationDeg);

                    // 曲線上の最寄り位置（パラメータ）を求める
                    crv.ClosestPoint(pos, out double crvT);

                    // 教示点での接線方向取得し、yz（＝x）を計算
                    Vector3d tangent = crv.TangentAt(crvT);
                    // The tangent comes from the curve parameter nearest the vertex, and xbar is
                    // perpendicular to both the tangent and the guarded normal.
                    Vector3d xbar = Vector3d.CrossProduct(tangent, zbar);

                    // PVを生成して登録
                    PV3 pv = new PV3(pos, tangent, zbar, xbar, "") { ToolLoc = path?.ToolLoc ?? ToolLocation.Center_G40 };

                    pvLine.Points.Add(pv);
                }

                // PV 始端・終端にリードを追加
                PVLeadArc.AddLeads(pvLine, path?.PVLeadArcRadius ?? 0, path?.PVLeadArcAngleDeg ?? 0, path?.PathPrec ?? default(PrecisionParams), doc);
                RhUtils.DebugStr($"PVListが生成されました。 {pvLine.Points.Count} 点");

                // Preview is drawn only outside a CAM path run, but the line is added to the
                // shared list in both cases.
                if (!IxneRaPlugin.Instance.ExecutingCreateCamPath) {
                    var ids = pvLine.DrawPVInDocument(doc, ElvovexConfig.CurrentPVListVectorLength,
                        RhUtils.ToolPathCalcLayerId, ElvovexConfig.CurrentPVListPlotInterval, RhUtils.ToolPathPvVectorLayerId);
                    doc.Groups.Add(ids);
                }

                // 生成した PVList をグローバルに保存
                IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Add(pvLine);
            }

            // The summary reports the largest deviation over all vertices of all curves.
            AxisNormalHelper.ReportDeviationSummary(EnglishName, maxDeviationUsedDeg, maxDeviationDeg);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
