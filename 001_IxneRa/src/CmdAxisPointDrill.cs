/*
 * Rhino command that places drill points on a selected surface or polysurface and records a tool
 * direction for each. After the CAM layers are prepared, it takes the face, the machine projection
 * settings and a set of input points. Each point is snapped to the closest face location, its
 * normal is projected and checked against the allowed deviation, and a point object is added. Only
 * when every point passes are the (point id, direction) pairs stored as CamPathResult_DrillHoles
 * and the largest correction reported.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using ELVOVEX.Libs;
using static ELVOVEX.Libs.RhUtils;
using Guid = System.Guid;

namespace IxneRa
{
    /// <summary>
    /// 面（サーフェス／ポリサーフェス）法線を切削軸として、複数点に一括ドリル穴を生成する。
    ///
    /// 動作仕様:
    /// - サーフェス法線算出: 各点でサーフェス最近点の法線を使用（単一面・複合面対応）
    /// - 座標系投影: WorldXY を基準平面として投影
    /// - 各ドリル点で AxisNormalHelper.ProjectNormal が投影処理を実行
    /// - CmdUtils.GetPoints_Multiple で複数点入力対応
    ///
    /// 状態管理: CamPathResult_DrillHoles に (点オブジェクト, Vector3d) の組を格納。
    /// </summary>
    public class CmdAxisPointDrill : Command
    {
        public CmdAxisPointDrill()
        {
            // Keeps the most recently constructed instance reachable through the static Instance
            // property.
            Instance = this;
        }

        public static CmdAxisPointDrill Instance { get; private set; }

        public override string EnglishName => "ElvovexAxisPointDrill";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

        internal Result RunCommandCore(RhinoDoc doc, RunMode mode)
        {
            if (!RhUtils.PrepareToolPathLayers(doc))
            {
                Error("CAMレイヤーの作成に失敗しました。");
                return Result.Cancel;
            }

            DebugStr("面法線割り出しドリルの点・法線を生成します。");



            var rc = RhinoGet.GetOneObject(
                "法線となるサーフェス、ポリサーフェスを選択",
                false,
                ObjectType.Surface | ObjectType.PolysrfFilter,
                out var obj);
            if (rc != Result.Success) return rc;

            // A null here means the picked object gave no Brep, so there is no face to take
            // normals from.
            var brep = obj.Brep();
            if (brep == null)
            {
                Error("無効なサーフェス/ポリサーフェスが選択されました。");
                return Result.Failure;
            }


            if (!AxisNormalHelper.TryGetProjectionParams(doc,
                    out var machineAxis, out var refPlane, out var maxDeviationDeg))
                return Result.Cancel;

            var points = CmdUtils.GetPoints_Multiple(doc, "ドリル加工点を選択してください");

            // Null means the point input was cancelled, while an empty list means it finished with
            // no points; both abort before any drill is added.
            if (points == null)
            {
                Error("コマンドはキャンセルされました。");
                return Result.Cancel;
            }

            if (points.Count == 0)
            {
                Error("加工点が選択されませんでした。");
                return Result.Cancel;
            }

            // Points are processed, and their drills stored, in ascending X order.
            points.Sort((a, b) => a.X.CompareTo(b.X));


            var createdDrills = new List<(Guid Drill, Vector3d Direction)>();
            double maxAppliedDevDeg = 0.0;

            foreach (var point in points)
            {
                // A maximum distance of 0.0 puts no limit on how far the input point may be from
                // the face, so each point is moved onto its nearest face location.
                if (!brep.ClosestPoint(point, out var drillPoint, out _, out _, out _, 0.0, out var worldNormal))
                {
                    Error("サーフェス上の最近点・法線を計算できませんでした。");
                    return Result.Cancel;
                }

                worldNormal = AxisNormalHelper.ProjectNormal(worldNormal, machineAxis, refPlane, out var deviationDeg);

                if (AxisNormalHelper.IsDeviationExceeded(deviationDeg, maxDeviationDeg))
                {
                    Error(
                        $"サーフェス法線と機械到達可能方向のなす角が {deviationDeg:F1}° です" +
                        $"（許容値: {maxDeviationDeg}°）。" +
                        "機械構成に適さない形状が含まれています。");
                    return Result.Cancel;
                }
                // Tracks the largest accepted correction for the summary printed after the loop.
                maxAppliedDevDeg = Math.Max(maxAppliedDevDeg, deviationDeg);

                // Normals left unprojected come straight from ClosestPoint, so they are unitized
                // here before being stored.
                if (!worldNormal.Unitize())
                {
                    Error("サーフェス法線が縮退しています。");
                    return Result.Cancel;
                }

                var drill = doc.Objects.AddPoint(drillPoint);
                createdDrills.Add((drill, worldNormal));
                DebugStr($"ドリル穴: 位置={drillPoint} 法線={worldNormal}");
            }

            AxisNormalHelper.ReportDeviationSummary(EnglishName, maxAppliedDevDeg, maxDeviationDeg);
            // Replaces any previously stored drill list with this run's pairs.
            IxneRaPlugin.Instance.CamPathResult_DrillHoles = createdDrills;
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
