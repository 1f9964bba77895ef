/*
 * A Rhino command that rebuilds the rapid-move connection lines between consecutive output-enabled
 * tool paths in the plugin's CamOutputData. Each run deletes everything on
 * ELVOVEX_CAM::ELVOVEX_TP_CONNECT and empties ConnectionLineIds, then joins each path's end to the
 * next path's start. Endpoints come from the Z-layer objects, or from PV lines (a link line wins,
 * otherwise a block instance transform is applied), or from the plain PVLine. With an indexing
 * calculator and a positive max rotation, a sampled polyline that follows the tool-orientation
 * change is drawn; otherwise a straight line is used.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using ELVOVEX.Libs;

namespace IxneRa
{
    /// <summary>
    /// ToolPath 間の連絡線を再描画する。
    /// レイヤー ELVOVEX_CAM/ELVOVEX_TP_CONNECT に出力する。
    /// </summary>
    public class CmdUpdateToolPathConnectionsCommand : Command
    {
        /// <summary>
        /// Holds the last constructed instance, so other code can reach RedrawConnectionLines
        /// through Instance without running the command.
        /// </summary>
        private static CmdUpdateToolPathConnectionsCommand _instance;
        private const string LayerParent = "ELVOVEX_CAM";
        private const string LayerConnect = "ELVOVEX_TP_CONNECT";

        public CmdUpdateToolPathConnectionsCommand() => _instance = this;

        public static CmdUpdateToolPathConnectionsCommand Instance => _instance;

        public override string EnglishName => "ElvovexUpdateToolPathConnections";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc));

        private Result RunCommandCore(RhinoDoc doc)
        {
            RedrawConnectionLines(doc);
            return Result.Success;
        }

        /// <summary>
        /// 連絡線を再描画する。
        /// </summary>
        internal void RedrawConnectionLines(RhinoDoc doc)
        {
            if (doc == null) return;

            var output = IxneRaPlugin.Instance.CamOutputData;
            if (output?.ToolPaths == null) return;

            // 出力先レイヤーを取得（なければ作成）
            int layerIdx = GetOrCreateChildLayer(doc, LayerParent, LayerConnect);

            // 既存の連絡線を削除
            var connectLayer = doc.Layers[layerIdx];
            // Every object on the connect layer is deleted, not only the ids in ConnectionLineIds,
            // so anything else placed on that layer is removed too.
            var existing = doc.Objects.FindByLayer(connectLayer);
            if (existing != null)
            {
                foreach (var obj in existing)
                    doc.Objects.Delete(obj, true);
            }
            output.ConnectionLineIds.Clear();

            // 出力が有効な ToolPath を取得
            var activeToolPaths = output.ToolPaths
                .Where(p => p.OutputEnabled)
                .ToList();

            // 現在の機械の G00 早送りパラメータ
            var machine = IxneRaPlugin.Instance.CamProperty?.Machines?.GetCurrentItem();
            var indexCalc = machine != null ? AxisCompute.CreateForIndexing(machine.MachineAxis) : null;
            double maxRotDeg = machine?.SubDivideParams?.MaxRotDeg ?? 0;

            // Lines join consecutive enabled paths only, so a disabled path is jumped over. For
            // example, A (on), B (off), C (on) gives one line, A→C. Fewer than two enabled paths
            // draw nothing, but the old lines are still removed.
            for (int i = 0; i < activeToolPaths.Count - 1; i++)
            {
                var currentTp = activeToolPaths[i];
                var nextTp = activeToolPaths[i + 1];

                Point3d? currentEndPt = GetToolPathEndPt(currentTp, doc);
                Point3d? nextStartPt = GetToolPathStartPt(nextTp, doc);

                // A path with no resolvable endpoint gets no connection on that side, and the pair
                // is skipped without any line.
                if (currentEndPt is null || nextStartPt is null)
                    continue;

                var attr = new ObjectAttributes();
                attr.LayerIndex = layerIdx;
                Guid guid = Guid.Empty;

                // 工具姿勢を考慮した軌跡
                if (indexCalc != null && maxRotDeg > 0)
                {
                    var endOri = GetPvEndpointOrientation(currentTp, doc, atStart: false);
                    var startOri = GetPvEndpointOrientation(nextTp, doc, atStart: true);
                    if (endOri != null && startOri != null)
                    {
                        var p0 = new PV3(currentEndPt.Value, endOri.Value.Tangent, endOri.Value.Tool, Vector3d.Zero, "");
                        var p1 = new PV3(nextStartPt.Value, startOri.Value.Tangent, startOri.Value.Tool, Vector3d.Zero, "");
                        var poly = indexCalc.SampleRapidWorkPolyline(p0, p1, maxRotDeg, null);
                        // A result of two points or fewer adds nothing over a straight line, so
                        // guid stays empty and the fallback draws one.
                        if (poly.Count > 2)
                            guid = doc.Objects.AddPolyline(poly, attr);
                    }
                }

                if (guid == Guid.Empty)
                    guid = doc.Objects.AddLine(currentEndPt.Value, nextStartPt.Value, attr);

                if (guid != Guid.Empty)
                    output.ConnectionLineIds.Add(guid);
            }

            doc.Views.Redraw();
        }

        /// <summary>
        /// ToolPath の終端座標を取得する。
        /// ZLayers がある場合は最終レイヤーの終端点、
        /// ZLayers がなく PVLine がある場合は PVLine の終端座標を返す。
        /// </summary>
        private static Point3d? GetToolPathEndPt(NamedToolPathData tp, RhinoDoc doc)
        {
            // With Z layers, the end is taken from the last object id of the last layer. An empty
            // last layer gives null even if earlier layers hold objects.
            if (tp.ZLayers != null && tp.ZLayers.Count > 0)
            {
                var lastLayer = tp.ZLayers.Last();
                if (lastLayer.Count == 0) return null;
                var obj = doc.Objects.Find(lastLayer.Last());
                if (obj is null) return null;
                return ZLayerToolPath.GetGeomEndPt(obj);
            }
            // ZLayers なし PVLine のみ（リンクライン・ブロック考慮）
            if (tp.ZLayerPVLines?.Count > 0)
                return GetPvLineEndpoint(tp, tp.ZLayerPVLines.Last(), doc, atStart: false);
            if (tp.PVLine?.Points?.Count > 0)
                return tp.PVLine.Points.Last().Pt;
            return null;
        }

        /// <summary>
        /// ToolPath の始端座標を取得する。
        /// </summary>
        private static Point3d? GetToolPathStartPt(NamedToolPathData tp, RhinoDoc doc)
        {
            if (tp.ZLayers != null && tp.ZLayers.Count > 0)
            {
                var firstLayer = tp.ZLayers.First();
                if (firstLayer.Count == 0) return null;
                var obj = doc.Objects.Find(firstLayer.First());
                if (obj is null) return null;
                return ZLayerToolPath.GetGeomStartPt(obj);
            }
            if (tp.ZLayerPVLines?.Count > 0)
                return GetPvLineEndpoint(tp, tp.ZLayerPVLines.First(), doc, atStart: true);
            if (tp.PVLine?.Points?.Count > 0)
                return tp.PVLine.Points.First().Pt;
            return null;
        }

        /// <summary>
        /// PVLine の始終端ワーク位置を返す。
        /// リンクライン (LinkLineId) があればそれを優先し、
        /// ブロック配置 (PvBlockInstanceId) があれば変換を適用したワークPt。
        /// </summary>
        private static Point3d? GetPvLineEndpoint(NamedToolPathData tp, PVLine pvLine,
            RhinoDoc doc, bool atStart)
        {
            // Returns null for a missing or empty PV line, so the caller skips the pair.
            if (pvLine == null || pvLine.Points.Count == 0) return null;

            // 1. リンクラインがある場合はリンクラインの端点
            if (pvLine.LinkLineId != Guid.Empty)
            {
                // A link line's end point is returned as is, without the block transform, and is
                // used only when its geometry is a curve.
                var linkObj = doc.Objects.Find(pvLine.LinkLineId);
                if (linkObj?.Geometry is Curve linkCrv)
                    return atStart ? linkCrv.PointAtStart : linkCrv.PointAtEnd;
            }

            // 2. PVLine の Pt
            Point3d pt = atStart ? pvLine.Points.First().Pt : pvLine.Points.Last().Pt;

            // 3. ブロック配置がある場合は変換を適用して配置座標に変換
            if (tp.PvBlockInstanceId != Guid.Empty)
            {
                var blockObj = doc.Objects.Find(tp.PvBlockInstanceId);
                // The transform is applied only when the id resolves to a block instance.
                // Otherwise the untransformed PV point is returned.
                if (blockObj is InstanceObject blockInst)
                    pt.Transform(blockInst.InstanceXform);
            }

            return pt;
        }

        /// <summary>
        /// ToolPath の始端または終端の工具姿勢・進行向きを取得する。
        /// ZLayerPVLines / PVLine から、ブロック配置があれば変換も適用して返す。
        /// PV がなければ RefPlane の法線と X 軸を返す。
        /// </summary>
        private static (Vector3d Tool, Vector3d Tangent)? GetPvEndpointOrientation(
            NamedToolPathData tp, RhinoDoc doc, bool atStart)
        {
            PV3? pv = null;

            if (tp.ZLayerPVLines?.Count > 0)
            {
                var pvLine = atStart ? tp.ZLayerPVLines.First() : tp.ZLayerPVLines.Last();
                if (pvLine.Points.Count > 0)
                    pv = atStart ? pvLine.Points.First() : pvLine.Points.Last();
            }
            else if (tp.PVLine?.Points?.Count > 0)
            {
                pv = atStart ? tp.PVLine.Points.First() : tp.PVLine.Points.Last();
            }

            // This is reached when there are no PV lines or the chosen PV line is empty. The tool
            // axis then becomes the RefPlane normal and the tangent its X axis. Without a RefPlane
            // it returns null, which makes the caller draw a straight line.
            if (pv == null)
            {
                if (tp.RefPlane.HasValue)
                {
                    var refPlane = tp.RefPlane.Value;
                    return (refPlane.Normal, refPlane.XAxis);
                }
                return null;
            }

            var tool = pv.ToolAxis;
            var tangent = pv.Tangent;

            if (tp.PvBlockInstanceId != Guid.Empty &&
                doc.Objects.Find(tp.PvBlockInstanceId) is InstanceObject blockInst)
            {
                // Only rotation is applied, through RotateUnit, since these are direction vectors
                // rather than positions.
                tool = PVListTransform.RotateUnit(tool, blockInst.InstanceXform);
                tangent = PVListTransform.RotateUnit(tangent, blockInst.InstanceXform);
            }

            return (tool, tangent);
        }

        /// <summary>
        /// 親レイヤーの子レイヤーを取得する。なければ作成する。
        /// </summary>
        private static int GetOrCreateChildLayer(RhinoDoc doc, string parentName, string childName)
        {
            // The parent is looked up as a top-level layer and created at the top level if
            // missing. The child is then found by its "parent::child" path or created under that
            // parent.
            int parentIdx = doc.Layers.FindByFullPath(parentName, RhinoMath.UnsetIntIndex);
            if (parentIdx < 0)
            {
                var parent = new Layer { Name = parentName };
                parentIdx = doc.Layers.Add(parent);
            }

            var parentLayer = doc.Layers[parentIdx];
            var parentId = parentLayer.Id;

            string childFullPath = parentName + "::" + childName;
            int childIdx = doc.Layers.FindByFullPath(childFullPath, RhinoMath.UnsetIntIndex);
            if (childIdx < 0)
            {
                var child = new Layer { Name = childName, ParentLayerId = parentId };
                childIdx = doc.Layers.Add(child);
            }

            return childIdx;
        }
    }
}
