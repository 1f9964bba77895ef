/*
 * Static helpers for the interactive Rhino picks a CAM command needs. They gather point locations,
 * turn picked curves into tool-path curves on the ELVOVEX_TP_CALC layer, resolve the reference
 * plane for the current path, pick start and end Z values, parse a comma-separated vector and
 * choose a ProcessMethod. The curve routine writes into caller-owned SelectedIDs and PathIDs lists
 * while it adds curves to the document. TryPickZStartEnd leaves its results on the plugin
 * instance, and ApplyZStartEndOverride reads and clears them, so it must run after a successful
 * pick. Cancels and failures come back as null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using static System.Net.Mime.MediaTypeNames;
using ELVOVEX.Libs;
using Rhino.UI;

namespace IxneRa
{
    public static class CmdUtils
    {

        #region ポイント

        /// <summary>
        /// Returns null when the pick is cancelled or yields no objects. Otherwise it returns a
        /// list that can still be empty if every collected object turned out not to be a point.
        /// </summary>
        public static List<Point3d> GetPoints_Multiple(RhinoDoc aDoc, string promptMessage)
        {

            var go = new GetObject();
            go.SetCommandPrompt(promptMessage);
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Point;
            go.GroupSelect = true;
            // A minimum of 1 and a maximum of 0 means at least one object, with no upper limit.
            go.GetMultiple(1, 0);

            Result aResult = go.CommandResult();
            if (aResult != Rhino.Commands.Result.Success)
            {
                RhUtils.DebugStr("CmdUtils.GetPoints_Multiple() キャンセルされました。");
                return null;
            }

            if (go.Objects().Count() == 0)
            {
                RhUtils.DebugStr("CmdUtils.GetPoints_Multiple()　ポイントが取得できません。");
                return null;
            }

            var points = new List<Point3d>();
            int skippedNonPoint = 0;
            // The picked references pass through RhUtils.CollectWithGroupMembers before filtering.
            // Only Point geometry contributes a location; anything else is counted so the user is
            // told how many were ignored instead of the whole pick failing.
            foreach (var obj in RhUtils.CollectWithGroupMembers(aDoc, go.Objects()))
            {
                var pt = obj.Geometry as Rhino.Geometry.Point;
                if (pt != null)
                    points.Add(pt.Location);
                else
                    skippedNonPoint++;
            }

            if (skippedNonPoint > 0)
                Rhino.RhinoApp.WriteLine($"点でない図形が {skippedNonPoint} 個含まれていたため無視しました。");

            return points;


        }

        #endregion


        #region カーブ


        //**************************************************************************************************
        // オフセットして追加の入力を求める
        public static bool SelCrvs_OffsetR_AddInOut_ByRhinoGUI2(
            RhinoDoc aDoc,
            ToolData aTool,
            PathData aPath,
            ProcessMethod pm,
            List<Guid> SelectedIDs,
            List<Guid> PathIDs)
        {
            // Pocket is rejected before any prompt, so nothing is selected or added in that case.
            if (pm == ProcessMethod.Pocket)
            {
                Rhino.RhinoApp.WriteLine("ProcessMethod == Pocketで SelCrvs_OffsetRがコールされました");
                return false;
            }
            //　カーブを選択する
            var getObject = new GetObject();
            getObject.SetCommandPrompt("曲線を選択してください。");
            getObject.GeometryFilter = ObjectType.Curve;
            // Curves already selected when the command starts can be accepted without a new pick.
            getObject.EnablePreSelect(true, true);
            //　Contour のみ複数選択できる
            while (true)
            {
                if (pm == ProcessMethod.DirectMultiCurves)
                {
                    getObject.GroupSelect = true;
                    getObject.GetMultiple(1, 0);
                }
                else
                {
                    getObject.Get();
                }
                if (getObject.CommandResult() != Rhino.Commands.Result.Success)
                    return false;
                if (getObject.Result() == Rhino.Input.GetResult.Object)
                    break;
            }

            // In multi-curve mode each curve becomes its own tool path offset by zero, so the path
            // follows the curve itself. Null or near-zero-length curves are skipped and counted,
            // and only the curves actually used go into SelectedIDs.
            if (pm == ProcessMethod.DirectMultiCurves)
            {
                var aOrigin = new Rhino.Geometry.Point3d(0, 0, 0);
                int skippedSmall = 0;
                foreach (var objRef in getObject.Objects())
                {
                    // ツールパスを作成
                    var crvTool = new PolyCurve();
                    Curve aCrv = objRef.Curve();
                    if (aCrv == null || aCrv.IsShort(RhinoMath.ZeroTolerance))
                    {
                        skippedSmall++;
                        continue;
                    }
                    SelectedIDs.Add(objRef.ObjectId);
                    // With a distance of 0.0 the side reference point does not move the result, so
                    // the world origin is passed only to fill the argument.
                    CreateToolPath.OffsetCrv(aCrv, aOrigin, 0.0, ref crvTool);
                    if (crvTool != null)
                    {
                        PathIDs.Add(aDoc.Objects.Add(crvTool));
                    }
                }
                if (skippedSmall > 0)
                    RhinoApp.WriteLine($"処理できない曲線が {skippedSmall} 本含まれていたため無視しました。");
                CreateToolPath.ObjectsToLayer(aDoc, PathIDs, "ELVOVEX_TP_CALC");
                // This counts the whole PathIDs list, so entries the caller put there beforehand
                // also make the result true.
                return PathIDs.Count > 0;
            }
            else
            {
                // Only the first picked curve is used. Its id is recorded before the length check,
                // so SelectedIDs keeps it even when the method then returns false.
                var objRef0 = getObject.Object(0);
                SelectedIDs.Add(objRef0.ObjectId);
                var crv = objRef0.Curve();
                if (crv == null || crv.IsShort(RhinoMath.ZeroTolerance))
                    return false;
                // { 出力ツールパスに沿ってオフセットし追加の入力を求める }

                GetPoint_CurveSide getPoint_CurveSide = new();
                // Only the offset-direction methods configure the side picker. The side offsets
                // are the tool radius plus the start or end radial offset. For example, Dia 10,
                // ROffsetStart 2 and ROffsetEnd 0.5 give a max of 7 and a min of 5.5; both must be
                // positive.
                if (pm == ProcessMethod.OffsetDir || pm == ProcessMethod.OffsetDirWithArc)
                {
                    double maxSideOffset = 0.5 * aTool.Dia + aPath.ROffsetStart;
                    double minSideOffset = 0.5 * aTool.Dia + aPath.ROffsetEnd;
                    if (maxSideOffset <= 0 || minSideOffset <= 0)
                    {
                        RhinoApp.WriteLine("オフセットできません(tool.Dia + path.OffsetStart/End が0以下)");
                        return false;
                    }
                    getPoint_CurveSide.ConstrainToTargetPlane();
                    getPoint_CurveSide.SetCommandPrompt(
                        "進行方向を選択してください（工具の側 G41/G42 は EdgeUpcut 設定に従います）。");
                    getPoint_CurveSide.SetParameters(crv, false, minSideOffset);
                    // 対象カーブの左右のオフセットをクリックで指示して、描画する
                    getPoint_CurveSide.SetSideByEdgeUpcut(aPath.EdgeUpcut, aTool.Dia / 2.0, maxSideOffset);
                }

                List<PolyCurve> tmpToolPaths = new();
                while (true)
                {
                    // A picked point builds the paths. Any other successful result falls to the
                    // break below and returns false.
                    var sidePickResult = getPoint_CurveSide.Get();
                    if (getPoint_CurveSide.CommandResult() != Rhino.Commands.Result.Success)
                        return false;
                    if (sidePickResult == GetResult.Point)
                    {
                        // The curve is reversed in place so that both the offsets and the lead
                        // arcs follow the direction the user picked.
                        if (getPoint_CurveSide.IsCurveReversed()) crv.Reverse();
                        PolyCurve tmp_Crv = null;

                        double tmpOffsetInOut = aPath.ROffsetStart;
                        // The pass count is ceil((start − end) / step) + 1. For example, start 2,
                        // end 0.5 and step 0.5 give 4 passes at 2, 1.5, 1 and 0.5. A step of 0 or
                        // less gives a single pass at ROffsetStart.
                        double step = aPath.ResolveROffsetStep(aTool.Dia);
                        int cOffsetCount = 1;
                        if (step > 0)
                        {
                            cOffsetCount = (int)System.Math.Ceiling((aPath.ROffsetStart - aPath.ROffsetEnd) / step) + 1;
                        }

                        for (int i = 0; i < cOffsetCount; i++)
                        {
                            // Each pass offsets by the tool radius plus the current radial offset,
                            // measured on the side given by the picked offset point.
                            double totalOfs = aTool.Dia / 2.0 + tmpOffsetInOut;
                            tmp_Crv = new PolyCurve();
                            CreateToolPath.OffsetCrv(crv, getPoint_CurveSide.OffsetPoint(), totalOfs, ref tmp_Crv);
                            if (tmp_Crv.SegmentCount > 0) tmpToolPaths.Add(tmp_Crv);   // オフセットできない距離（内側に潰れる等）の周回は除く

                            tmpOffsetInOut -= step;
                            // The clamp makes the final pass land exactly on ROffsetEnd when the
                            // range is not a multiple of the step. For example, step 0.4 from 2
                            // gives 2, 1.6, 1.2, 0.8, then 0.4 raised to 0.5.
                            if (tmpOffsetInOut < aPath.ROffsetEnd)
                                tmpOffsetInOut = aPath.ROffsetEnd;
                        }
                        //*********************************リードアーク*************************************************************************
                        if (tmpToolPaths.Count > 0)
                        {
                            if (aPath.HasLeadArc)
                            {
                                // The active view's construction-plane normal is the axis
                                // OffsetOutward uses, together with EdgeUpcut, to choose which
                                // side the lead arcs bend toward.
                                Vector3d planeZAxis = aDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().ZAxis;
                                List<PolyCurve> resultToolPaths = new List<PolyCurve>();
                                foreach (var it in tmpToolPaths)
                                {
                                    var tmpToolPath = new PolyCurve();

                                    var tanSt = it.TangentAtStart;
                                    var topVecIn = CreateToolPath.OffsetOutward(tanSt, planeZAxis, aPath.EdgeUpcut);
                                    Arc getCrv1 = default;
                                    // The lead-in arc is built at the path start and the lead-out
                                    // at the end, with the boolean telling which is which. If
                                    // building an arc fails, that arc is left out but the path is
                                    // still kept.
                                    if (LeadArcGeom.BuildRadiusAngleLeadArc(
                                            it.PointAtStart, tanSt, topVecIn,
                                            aPath.PVLeadArcRadius, aPath.PVLeadArcAngleDeg, true,
                                            out getCrv1))
                                        tmpToolPath.Append(getCrv1);
                                    foreach (var seg in it.Explode()) tmpToolPath.Append(seg);   // 閉じたカーブは PolyCurve へ丸ごと追加できないため区間ごとに追加する

                                    var tanEnd = it.TangentAtEnd;
                                    var topVecOut = CreateToolPath.OffsetOutward(tanEnd, planeZAxis, aPath.EdgeUpcut);
                                    Arc getCrv2 = default;
                                    if (LeadArcGeom.BuildRadiusAngleLeadArc(
                                            it.PointAtEnd, tanEnd, topVecOut,
                                            aPath.PVLeadArcRadius, aPath.PVLeadArcAngleDeg, false,
                                            out getCrv2))
                                        tmpToolPath.Append(getCrv2);

                                    resultToolPaths.Add(tmpToolPath);
                                }
                                tmpToolPaths = resultToolPaths;
                                RhUtils.DebugStr("ToolPaths Count = " + tmpToolPaths.Count);
                            }
                            //**********************************リードアーク***************************************************************
                            string cRadiusCompValue = aPath.EdgeUpcut ? "42" : "41";
                            // Each path gets "42" when EdgeUpcut is set and "41" otherwise. The
                            // object is looked up again after adding so its attributes can be
                            // edited, and CommitChanges stores the edit in the document.
                            foreach (var it in tmpToolPaths)
                            {
                                var id = aDoc.Objects.Add(it);
                                PathIDs.Add(id);
                                // G41/G42 を U 属性ではなくカーブ側に Tag として記録する
                                var toolPathObj = aDoc.Objects.Find(id);
                                if (toolPathObj is not null)
                                {
                                    ELVOVEX.Libs.CamGeomAttributes.SetRadiusCompSide(toolPathObj.Attributes, cRadiusCompValue);
                                    toolPathObj.CommitChanges();
                                }
                            }
                            // Every id in PathIDs is passed, including any the caller added
                            // earlier.
                            CreateToolPath.ObjectsToLayer(aDoc, PathIDs, "ELVOVEX_TP_CALC");

                            //**********************************************************************************************************
                            return true;
                        }
                    }
                    // This is reached when the pick was not a point, or when no pass produced a
                    // usable offset. Both cases return false.
                    break;
                }
                return false;

            }
        }




        #endregion //カーブ


        #region 加工基準平面

        /// <summary>現在のパスと機械から加工基準平面（割出加工平面 Pidx / ワーク基準面 Pofs）を求める。パス未選択時は WorldXY。</summary>
        public static bool TryResolveRefPlaneForCurrentPath(RhinoDoc doc, out Plane refPlane)
        {
            // WorldXY is the default. With no current path the method returns true with that
            // plane; with no current machine, MachineAxis.None is used.
            refPlane = Plane.WorldXY;
            var prop = IxneRaPlugin.Instance.CamProperty;
            PathData path = prop.Paths.GetCurrentItem();
            if (path == null) return true;
            MachineAxis ax = prop.Machines.GetCurrentItem()?.MachineAxis ?? MachineAxis.None;
            if (CPlaneTransform.TryResolveIndexedRefPlane(doc, path, ax, out refPlane, out string err)) return true;
            // A missing error text is replaced by a generic message before printing.
            RhinoApp.WriteLine(err ?? "割出加工平面(Pidx)の解決に失敗しました。");
            return false;
        }
        #endregion

        #region Z位置ピック

        /// <summary>
        /// 開始Z / 終了Z を参照平面のローカルZ（baseLocalZ からの差）としてピックし、
        /// IxneRaPlugin の CamPathResult_ZStartOverride / ZEndOverride に入れる。キャンセル時は false（上書き値は null）。
        /// </summary>
        public static bool TryPickZStartEnd(Plane refPlane, double baseLocalZ, bool needStart, bool needEnd, string promptStart, string promptEnd)
        {
            var plugin = IxneRaPlugin.Instance;
            // Both overrides are cleared first, so a cancel at either prompt leaves them null.
            plugin.CamPathResult_ZStartOverride = plugin.CamPathResult_ZEndOverride = null;
            var gp = new GetPoint_ZStartEndPick(refPlane, baseLocalZ, needStart, needEnd);
            double? zStart = null, zEnd = null;
            if (needStart)
            {
                gp.SetCommandPrompt(promptStart);
                if (gp.Get() != GetResult.Point) return false;
                zStart = gp.ComputeDelta(gp.Point());
                // The confirmed start is handed to the getter before the end pick, which shares
                // the same getter instance.
                gp.ConfirmStart(zStart.Value);
            }
            if (needEnd)
            {
                gp.SetCommandPrompt(promptEnd);
                if (gp.Get() != GetResult.Point) return false;
                zEnd = gp.ComputeDelta(gp.Point());
            }
            // The overrides are written only after every requested pick succeeds. A value that was
            // not requested stays null.
            plugin.CamPathResult_ZStartOverride = zStart;
            plugin.CamPathResult_ZEndOverride = zEnd;
            return true;
        }

        /// <summary>ピックした開始Z / 終了Z（上書き値）をパスの ZStart / ZEnd に入れ、上書き値を null に戻す。</summary>
        public static void ApplyZStartEndOverride(PathData2 path)
        {
            var plugin = IxneRaPlugin.Instance;
            // Only non-null overrides replace the path's values. Both are then cleared so a later
            // call cannot apply them again.
            if (plugin.CamPathResult_ZStartOverride is { } zStart) path.ZLayer.ZStart = zStart;
            if (plugin.CamPathResult_ZEndOverride is { } zEnd) path.ZLayer.ZEnd = zEnd;
            plugin.CamPathResult_ZStartOverride = plugin.CamPathResult_ZEndOverride = null;
        }
        #endregion

        #region ベクトル

        /// <summary>
        /// Input must be non-null and split into exactly three comma-separated parts, parsed with
        /// double.TryParse and the current culture. For example, "1,2.5,-3" gives (1, 2.5, -3). On
        /// failure the vector is left as Vector3d.Unset.
        /// </summary>
        public static bool TryParseVector(string input, out Vector3d vector)
        {
            vector = Vector3d.Unset;
            var arrayText = input.Split(',');
            if (arrayText.Length != 3)
                return false;

            double x, y, z;
            if (double.TryParse(arrayText[0], out x) &&
                double.TryParse(arrayText[1], out y) &&
                double.TryParse(arrayText[2], out z)
                )
            {

                vector = new Vector3d(x, y, z);
                return true;
            }
            return false;
        }
        #endregion


        #region　オプション

        /// <summary>
        /// Enter accepts the shown choice, which starts as current, and Esc returns false.
        /// Selecting an option updates selected and prompts again.
        /// </summary>
        public static bool GetOption_ToolPath_ProcessMethod(ProcessMethod current, out ProcessMethod selected)
        {
            var go = new GetOption();
            go.SetCommandPrompt("作成するツールパスの種類を選択してください。 (Enterで決定)");
            go.AcceptNothing(true);
            var names = System.Enum.GetNames(typeof(ProcessMethod));   // 別名（p 等）を含むため、添字は値ではなく名前で対応付ける
            var iNdxMethod = go.AddOptionList("Method", names, System.Array.IndexOf(names, current.ToString()));

            selected = current; // デフォルトは現在値
            while (true)
            {
                var result = go.Get();
                if(result == GetResult.Option)
                {
                    if(go.OptionIndex() == iNdxMethod)
                        selected = (ProcessMethod)System.Enum.Parse(typeof(ProcessMethod), names[go.Option().CurrentListOptionIndex]);
                    continue;
                }
                // ESCでキャンセル
                if (result == GetResult.Cancel) return false;
                // Enterで確定
                if (result == GetResult.Nothing) break;
            }
            return true;
        }
        #endregion
    }




}
