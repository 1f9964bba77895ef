/*
 * Builds one continuous tool path from a picked curve, taking each point's tool axis from a
 * reference surface's parameter direction that runs inward from a chosen boundary edge. The
 * command first reads the machine's projection parameters. It then asks for the surface, one of
 * its edges and the curve, with optional reversal. The curve is sampled into a polyline. Each
 * sample is matched to the nearest edge point, then to the surface, and the first derivative
 * across that edge becomes the axis, which is projected and checked against the allowed angle. The
 * PVLine gets lead arcs, is drawn outside path-creation mode and is stored only in path-creation
 * mode.
 */
using ELVOVEX.Libs;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using Command = Rhino.Commands.Command;
using Result = Rhino.Commands.Result;


namespace IxneRa;

public class CmdAxisRefProject : Command {
    public static CmdAxisRefProject Instance { get; private set; } = default!;
    public override string EnglishName { get { return "ElvovexAxisRefProject"; } }

    public CmdAxisRefProject() {
        Instance = this;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

    internal Result RunCommandCore(RhinoDoc doc, RunMode mode) {
        if (!doc.PrepareToolPathLayers()) {
            RhUtils.Error("CAMレイヤーの作成に失敗しました。");
            return Result.Cancel;
        }

        // True when the command runs on its own rather than inside CAM path creation; in that case
        // the line is drawn but not added to the shared result list.
        bool justPreview = !IxneRaPlugin.Instance.ExecutingCreateCamPath;
        RhUtils.DebugStr($"サーフェスのUVからPVListを生成します。");

        // かならず 3-5 軸 or 4-5 軸の構成なので取得できるはず。
        if (!AxisNormalHelper.TryGetProjectionParams(doc, out MachineAxis? projAxis
                                                          , out Plane projBasePlane, out double projMaxCrossingDeg)) return Result.Cancel;

        // 法線となるサーフェスを選択してもらう
        var goSrf = RhinoGet.GetOneObject("法線となるサーフェス、ポリサーフェスを選択"
                                         , false, ObjectType.Surface, out ObjRef srfRef);
        if (goSrf != Result.Success) return goSrf;
        Surface? srf = srfRef.Surface();
        if (srf == null) {
            RhUtils.Error("無効なサーフェス/ポリサーフェスが選択されました。");
            return Result.Failure;
        }

        var go1 = new GetObject();
        go1.SetCommandPrompt("法線を指定する側のエッジを選択してください");
        go1.GeometryFilter = ObjectType.EdgeFilter;
        go1.Get();
        if (go1.CommandResult() != Result.Success) return go1.CommandResult();
        Curve? edge = go1.Object(0).Curve();
        if (edge == null) return Result.Failure;

        // Finds which boundary the picked edge is by comparing its parameter midpoint with the
        // midpoints of the four iso-boundaries. Example: U=[0,10] and V=[0,4] give mU=5, and
        // PointAt(5,0) is the middle of the V=T0 side. If the edge midpoint lies within tolerance
        // of it, the V derivative is used unchanged. An edge whose midpoint matches none of the
        // four stops the command with Failure.
        Interval srfU = srf.Domain(0);
        Interval srfV = srf.Domain(1);
        RhUtils.DebugStr($"dom(U,V)=({srfU},{srfV})");
        double mU = (srfU.T0 + srfU.T1) / 2;
        double mV = (srfV.T0 + srfV.T1) / 2;
        RhUtils.DebugStr($"c_dom(U,V)=({mU},{mV})");
        double edgeMid = (edge.Domain.T0 + edge.Domain.T1) / 2;
        Point3d edgeMidPoint = edge.PointAt(edgeMid);
        RhUtils.DebugStr($"edge_dom={edge.Domain} c_dom={edgeMid}");
        Point3d srfUMidV_S = srf.PointAt(mU, srfV.T0);
        Point3d srfUMidV_E = srf.PointAt(mU, srfV.T1);
        Point3d srfVMidU_S = srf.PointAt(srfU.T0, mV);
        Point3d srfVMidU_E = srf.PointAt(srfU.T1, mV);
        bool isTargetU;
        bool isTargetT0;
        var tol = doc.ModelAbsoluteTolerance;
        if ((edgeMidPoint - srfUMidV_S).Length <= tol) {
            isTargetU = false;
            isTargetT0 = true;
        }
        else if ((edgeMidPoint - srfUMidV_E).Length <= tol) {
            isTargetU = false;
            isTargetT0 = false;
        }
        else if ((edgeMidPoint - srfVMidU_S).Length <= tol) {
            isTargetU = true;
            isTargetT0 = true;
        }
        else if ((edgeMidPoint - srfVMidU_E).Length <= tol) {
            isTargetU = true;
            isTargetT0 = false;
        }
        else {
            RhUtils.Error("エッジの判定計算が異常");
            return Result.Failure;
        }
        RhUtils.DebugStr($"isU={isTargetU} isT0={isTargetT0}");

        // 加工曲線を選択
        goSrf = RhinoGet.GetOneObject("加工曲線(2D/3D)を選択"
                                     , false, ObjectType.Curve, out ObjRef curveRef);
        if (goSrf != Result.Success) return goSrf;
        Curve? curve = curveRef.Curve();
        if (curve == null) {
            RhUtils.Error("無効な曲線が選択されました。");
            return Result.Failure;
        }

        // 曲線方向反転オプション
        if (!AxisDirectionHelper.PromptReverse(new[] { curve }, out bool revCurve)) return Result.Cancel;
        if (revCurve) curve = AxisDirectionHelper.ReversedCopy(curve);

        PVLine pvLine = new PVLine();
        PathData? m = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();

        Polyline polyline = CurveConvert.ToPolyline(curve, m?.PathPrec ?? default, doc);
        double maxCrossingDeg = 0;
        foreach (Point3d p in polyline) {
            // この点p に対し、曲線方向の接線を取得
            curve.ClosestPoint(p, out double t);
            Vector3d curveTangent = curve.TangentAt(t);

            // この点p の法線を取得
            if (!edge.ClosestPoint(p, out double edgeT)) {
                RhUtils.Error("エッジの近傍点の判定計算が異常");
                return Result.Failure;
            }
            Point3d edgePoint = edge.PointAt(edgeT);
            if (!srf.ClosestPoint(edgePoint, out double surfaceU, out double surfaceV)) {
                RhUtils.Error("サーフェスの近傍点の判定計算が異常");
                return Result.Failure;
            }
            // With derivative order 1, derivatives[0] is dS/du and derivatives[1] is dS/dv.
            srf.Evaluate(surfaceU, surfaceV, 1, out Point3d _, out Vector3d[] derivatives);
            Vector3d normal;
            if (isTargetU) normal = derivatives[0];
            else normal = derivatives[1];
            // The derivative always points toward increasing parameter, so on the T1 side it is
            // negated. The axis then points from the edge into the surface on both sides.
            if (!isTargetT0) normal = -normal;
            curveTangent.Unitize();
            normal.Unitize();

            double deviationAngle;
            normal = AxisNormalHelper.ProjectNormal(normal, projAxis, projBasePlane, out deviationAngle);
            // A single out-of-range sample clears the whole shared result list, not only this
            // line, and cancels the command.
            if (AxisNormalHelper.IsDeviationExceeded(deviationAngle, projMaxCrossingDeg)) {
                IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
                RhUtils.Error(
                    $"工具軸方向と機械到達可能方向のなす角が {deviationAngle:F1}° です" +
                    $"（許容値: {projMaxCrossingDeg}°）。" +
                    "機械構成に適さない形状が含まれています。");
                return Result.Cancel;
            }
            // Largest deviation over all samples, passed to the summary report after the loop.
            maxCrossingDeg = Math.Max(maxCrossingDeg, deviationAngle);

            // The third frame vector is tangent × axis. The two inputs need not be orthogonal
            // after projection, so this is unitized separately.
            Vector3d normalCrossTangent = Vector3d.CrossProduct(curveTangent, normal);
            normalCrossTangent.Unitize();
            var pv = new PV3(p, curveTangent, normal, normalCrossTangent, "") {
                ToolLoc =m?.ToolLoc ?? ToolLocation.Center_G40,
            };
            pvLine.Points.Add(pv);
        }

        // Without a current path item, the lead radius and angle are 0 and the default precision
        // is used.
        PVLeadArc.AddLeads(pvLine, m?.PVLeadArcRadius ?? 0, m?.PVLeadArcAngleDeg ?? 0, m?.PathPrec ?? default, doc);
        RhUtils.DebugStr($"PVListが生成されました。 {pvLine.Points.Count} 点");

        AxisNormalHelper.ReportDeviationSummary(EnglishName, maxCrossingDeg, projMaxCrossingDeg);

        if (!IxneRaPlugin.Instance.ExecutingCreateCamPath) {
            var pvLineIds = pvLine.DrawPVInDocument(doc, ElvovexConfig.CurrentPVListVectorLength, RhUtils.ToolPathCalcLayerId,
                ElvovexConfig.CurrentPVListPlotInterval, RhUtils.ToolPathPvVectorLayerId);
            doc.Groups.Add(pvLineIds);
        }
        // Same condition as above, expressed through justPreview: storing happens only during path
        // creation.
        if (!justPreview) IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Add(pvLine);
        doc.Views.Redraw();
        return Result.Success;
    }

}
