/*
 * Builds one CAM tool path from the current path and tool settings and appends it to the plugin's
 * output data. The command can first show a CAM property dialog, then resolves an indexed
 * reference plane, generates the path, asks for a name and checks reference-plane consistency.
 * CreateToolPath picks one of three branches by process method: indexed drilling, continuous
 * position-vector lines, or fixed-plane 2D and solid roughing. Each branch runs another command in
 * scripted mode with ExecutingCreateCamPath raised and reads that command's result back from
 * plugin fields, which are reset before and after so a stale result is not reused. For
 * position-vector lines, BuildAllZLayerPVLines repeats each base line at every Z step, adds
 * connectors and retract moves, draws them, and returns the ordered move list.
 */
#nullable disable
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI.Controls;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace IxneRa
{
    /// <summary>
    /// Path, Tool and Doc are not declared here, so they come from the base class, and Prepare
    /// refreshes them before each use.
    /// </summary>
    public class ElvovexCreatePathCommand : ElvovexCmdBase2D
    {
        //-------------------------------------------------------------------------------------------------
        private static ElvovexCreatePathCommand _instance;
        public ElvovexCreatePathCommand()
        {
            // Each construction overwrites the shared static, so Instance returns the last command
            // built.
            _instance = this;
        }
        public static ElvovexCreatePathCommand Instance
        {
            get
            {
                return _instance;
            }
        }
        public override string EnglishName
        {
            get { return "ElvovexCreatePath"; }
        }

        //-------------------------------------------------------------------------------------------------
        //                                  準備
        //-------------------------------------------------------------------------------------------------
        internal override bool Prepare(RhinoDoc doc)
        {
            // The base preparation must succeed before the Z-count check below can run on Path.
            if (!base.Prepare(doc))
                return false;

            // A false result from CheckZValues counts as exceeding the allowed number of Z passes,
            // which stops generation before any geometry is made.
            if (!Path.CheckZValues(BaseUtils.MAX_Z_COUNT))
            {
                RhUtils.Error($"ツールパス計算：Z方向の最大回数({BaseUtils.MAX_Z_COUNT})を超過します。");
                return false;
            }

            return true;
        }
        //-------------------------------------------------------------------------------------------------
        //                                  実行
        //-------------------------------------------------------------------------------------------------
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));
        /// <summary>
        /// Order matters here: prepare, sync the machine, optionally confirm properties and prepare
        /// again, resolve the plane, generate, name, check consistency, then write annotations.
        /// </summary>
        private Result RunCommandCore(RhinoDoc doc, RunMode mode)
        {
            // ── 条件①：生成前パラメータ確認ダイアログ ────────────────────────────
            // 機械リストの現在選択を先に反映（ダイアログを開く前に機械データを確定させる）
            if (!Prepare(doc))
                return Result.Cancel;
            // With no machine selected, the output data keeps whatever machine it already had and
            // no update flag is raised.
            var m = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem();
            if (m != null)
            {
                IxneRaPlugin.Instance.CamOutputData.Machine = m;
                IxneRaPlugin.Instance.CAMDataUpdated = true;
            }

            if (IxneRaPlugin.Instance.Config.ConfirmCAMPropertyBeforeGenerate)
            {
                var dlg = new CamPropertyForm();
                dlg.SetPropertyData(IxneRaPlugin.Instance.CamProperty);
                // The trim hook and the machine limit are handed to the dialog as delegates, so
                // the limit is read from the config when the dialog asks for it.
                dlg.BeforeSave           = IxneRaPlugin.Instance.TrimMachinesToLimit;
                dlg.GetMaxMachineCount   = () => IxneRaPlugin.Instance.Config.MaxMachineCount;
                dlg.SetFormMode(FormMode.ButtonEnable | FormMode.EnableMachineSubDivide, null);
                // Saving only marks the CAM data as changed; the dialog's edits reach this command
                // through the second Prepare call.
                dlg.OnSave += (s, e) => IxneRaPlugin.Instance.CAMDataUpdated = true;
                dlg.ShowDialog(ElvovexRhinoWinForms.GetRhinoAppMainWindow());
                // ダイアログで選択・編集されたパス・工具を読み直す
                if (!Prepare(doc))
                    return Result.Cancel;
            }

            // ② パラメータ確定後①で選択された機械データを反映する
            var pidxMachine = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem()?.MachineAxis ?? MachineAxis.None;
            // The reference plane depends on the axis type of the machine chosen in the dialog,
            // and MachineAxis.None is passed when no machine is selected.
            if (!CPlaneTransform.TryResolveIndexedRefPlane(
                    doc, Path, pidxMachine, out Plane toolPathReferencePlane, out string resolveError))
            {
                // A null error text from the resolver falls back to a fixed message, so the user
                // always sees some reason.
                RhUtils.Error(resolveError ?? "割出加工平面(Pidx)の解決に失敗しました。");
                return Result.Cancel;
            }

            // ② データ生成
            if (CreateToolPath(toolPathReferencePlane))
            {
                // When CreateToolPath returns true, each branch has appended its entry last, so
                // Last() is the new path and Count is its 1-based position; with three existing
                // paths, Count becomes 4 and the entry sits at index 3.
                var namedPv = IxneRaPlugin.Instance.CamOutputData.ToolPaths.Last();
                int createdToolPathIndex = IxneRaPlugin.Instance.CamOutputData.ToolPaths.Count;
                // Redrawing and pumping messages lets the new geometry appear before the modal
                // name box blocks the UI.
                doc.Views.Redraw();
                Application.DoEvents();

                // ── 条件②：ツールパスの名前入力ダイアログ ─────────────────────────
                string defaultName = namedPv.Path?.Method.ToString() ?? namedPv.Name;
                string inputName;
                if (Rhino.UI.Dialogs.ShowEditBox(
                        "ツールパス名",
                        "ツールパスの名前を入力してください。",
                        defaultName,
                        false,
                        out inputName))
                {
                    // A blank or whitespace-only entry falls back to the default; a cancelled box
                    // leaves the name given at construction.
                    inputName = inputName?.Trim() ?? "";
                    namedPv.Name = string.IsNullOrEmpty(inputName) ? defaultName : inputName;
                }

                // The check runs over all stored paths; on failure only the list entry just added
                // is removed, using createdToolPathIndex - 1.
                if( !IxneRaPlugin.Instance.CamOutputData.CheckRefPlaneConsistency(out var message))
                {
                    RhUtils.Error(message);
                    IxneRaPlugin.Instance.CamOutputData.ToolPaths.RemoveAt(createdToolPathIndex-1);
                    return Result.Cancel;
                }


                    // ユーザー文字列とアノテーションだけを書き直す
                namedPv.BuildUserString_WithAnnotation(this.Doc , createdToolPathIndex );
                IxneRaPlugin.Instance.CAMDataUpdated = true;
                doc.Views.Redraw();
                return Result.Success;
            }
            // Generation failed, so no name dialog is shown and nothing is added by this method.
            return Result.Cancel;
        }

        /// <summary>
        /// Picked 点群から<see cref="NamedToolPathData"/>を生成しCamOutputDataに格納する。
        /// </summary>
        public bool CreateToolPath(Plane? refPlane = null)
        {
            // null 時は World XY フォールバック
            Plane resolvedRefPlane = refPlane ?? Plane.WorldXY;

            // The method decides the branch: AxisDrill, methods for which IsProcessMethodPVList is
            // true, or every other method.
            var method = Path.Method;

            bool ok = false;
            if (method == ProcessMethod.AxisDrill)  // 有限回転テーブルドリルは専用処理
            {
                ok = CreateToolPath_AxisDrill(resolvedRefPlane);
            }
            else if (PathData.IsProcessMethodPVList(method))   // 無限割出：プロファイル/ポケット/P2D/PI角度指定
            {
                // The flag is raised only for the scripted call and reset in finally, even if that
                // call throws.
                IxneRaPlugin.Instance.ExecutingCreateCamPath = true;
                // Clearing first ensures that only lines produced by this run are read afterwards.
                IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
                try
                {
                    // Only these five methods are valid in this branch; any other method that
                    // IsProcessMethodPVList accepts throws here.
                    if      (method == ProcessMethod.AxisSrfUV) CmdAxisSrfUV.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else if (method == ProcessMethod.AxisSrfNormal) CmdAxisSrfNormal.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else if (method == ProcessMethod.AxisRefProject) CmdAxisRefProject.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else if (method == ProcessMethod.AxisXYNormal)  CmdAxisXYNormal.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else if (method == ProcessMethod.AxisCurveNormal) CmdAxisCurveNormal.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else throw new Exception("ElvovexCreatePathCommand 加工種別エラー1");
                }
                finally { IxneRaPlugin.Instance.ExecutingCreateCamPath = false; }

                // An empty result means the scripted command produced nothing, so no block, group
                // or entry is created.
                if (IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Count == 0)
                {
                    return false;
                }

                // ── ZステップPVLine確定 & PVBlock作成 ──
                var sourcePVLines = IxneRaPlugin.Instance.CamPathResult_PV_Continuous;
                // 各ZステップのPVLineリストをZ昇順で構築する（ConnectLine で加工面隙間を繋ぐ）

                var zLayerPVLines = BuildAllZLayerPVLines(
                    Doc, sourcePVLines, Path,
                    out var cutBlockIds, out var linkLineIds);

                // PVBlock をカット要素（CutId 付与）とリンクを別々に管理する
                string pvName = PvBlockHelper.NextCamPvBlockName(Doc);
                // A Guid.Empty result from CreateCutBlock is treated as no block, and it is left
                // out of the group and the geometry IDs.
                var cutPvBlockInstanceId = PvBlockHelper.CreateCutBlock(Doc, pvName, cutBlockIds);

                // ツールパスグループ：カット要素（CutId 付与）とリンクを1つにまとめる
                var groupMemberIds = new List<Guid>();
                if (cutPvBlockInstanceId != Guid.Empty)
                    groupMemberIds.Add(cutPvBlockInstanceId);
                groupMemberIds.AddRange(linkLineIds);

                int groupIndex = -1;
                // A group is made only when there is at least one member, otherwise GroupIndex
                // stays -1.
                if (groupMemberIds.Count > 0)
                    groupIndex = Doc.Groups.Add(groupMemberIds);

                // ── NamedToolPathData 生成 ──
                var namedPv = new NamedToolPathData(method.ToString(), Tool.CreateCopy(), Path.CreateCopy(), resolvedRefPlane, null, sourcePVLines[0]);
                namedPv.ZLayerPVLines = zLayerPVLines;
                // ToList takes a copy, which matters because the shared list is cleared a few
                // lines below.
                namedPv.SourcePVLines = sourcePVLines.ToList();
                namedPv.PvBlockInstanceId = cutPvBlockInstanceId;   // カットのみ（リンク除く）
                namedPv.GroupIndex = groupIndex;
                // GeometryIds holds the same members as the group: the cut block, if any, followed
                // by the link lines.
                var allIds = new List<Guid>();
                if (cutPvBlockInstanceId != Guid.Empty)
                    allIds.Add(cutPvBlockInstanceId);
                allIds.AddRange(linkLineIds);
                namedPv.GeometryIds = allIds;
                IxneRaPlugin.Instance.CamOutputData.ToolPaths.Add(namedPv);
                IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();

                ok = true;
            }
            else  // 無限割出以外で、片持ち平面切削のポケット/プロファイル2D
            {
                // Both result fields are reset because the solid-rough command reports through the
                // layered field and the others through the fixed-plane field.
                IxneRaPlugin.Instance.ExecutingCreateCamPath = true;
                IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = null;
                IxneRaPlugin.Instance.CamPathResult_LayeredIds_AtOwnZ = null;
                try
                {
                    // Any method not matched earlier falls through to the 2D profile command,
                    // which receives the method itself.
                    if      (method == ProcessMethod.Pocket) CmdPocket.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else if (method == ProcessMethod.PointDrill) CmdPointDrill2D.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else if (PathData.IsProcessMethodSolidRough(method)) CmdSolidRough.Instance.RunCommandCore(Doc, RunMode.Scripted);
                    else CmdProfile2D.Instance.RunCommandCore(Doc, RunMode.Scripted, method);
                }
                finally { IxneRaPlugin.Instance.ExecutingCreateCamPath = false; }

                // ソリッド荒取りは層ごとの曲線 ID（各層自身の Z）を受け取る
                var layeredIds = IxneRaPlugin.Instance.CamPathResult_LayeredIds_AtOwnZ?.ConvertAll(l => l.ids);
                IxneRaPlugin.Instance.CamPathResult_LayeredIds_AtOwnZ = null;
                if (layeredIds != null)
                    IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = layeredIds.SelectMany(ids => ids).ToList();

                // A null result here means the scripted command produced no picked geometry.
                if (IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane == null)
                {
                    return false;
                }
                    
                var cutBlockIds = IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane;

                var zLayerPath = new ZLayerToolPath(Doc, Tool, Path, resolvedRefPlane);

                NamedToolPathData namedData;
                try
                {
                    // On ElvovexException, both the Z-stacked geometry made so far and the picked
                    // curves are deleted, and the error is shown in a dialog.
                    namedData = zLayerPath.ToolPath_AddZ_IntoGroup(method, cutBlockIds, layeredIds);
                }
                catch (ElvovexException ex)
                {
                    RhUtils.DeleteObjectsByID(Doc, zLayerPath.CreatedIdList);
                    RhUtils.DeleteObjectsByID(Doc, cutBlockIds);
                    IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = null;
                    Doc.Views.Redraw();
                    MessageBox.Show(ex.Message, "ツールパス生成エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                IxneRaPlugin.Instance.CamOutputData.ToolPaths.Add(namedData);
                // CreatedIdListのZ積み上げ図形は保持し、Picked点はZステップ図形があるため削除する
                RhUtils.DeleteObjectsByID(Doc, cutBlockIds);
                IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = null;

                // The entry is added before this test, so a null result is appended to the list
                // but still reported as failure.
                ok = namedData != null;
            }
            return ok;
        }

        // ================================================================
        // 回転テーブルドリル（有限割出）
        // ----------------------------------------------------------------
        // 各穴の法線から割出平面を求め、穴平面ごとに ZLayerToolPath で
        // 掘削パスを作り、1 つの NamedToolPathData にまとめて積む。
        // ================================================================
        private bool CreateToolPath_AxisDrill(Plane plane)
        {
            // Indexed drilling needs the machine's axis type, so a missing machine stops here
            // before any command runs.
            var m = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem();
            if (m == null) { RhUtils.Error("有効な機械が選択されていません。"); return false; }
            var mAxis = m.MachineAxis;

            var compute = AxisCompute.CreateForIndexing(mAxis);

            IxneRaPlugin.Instance.ExecutingCreateCamPath = true;
            // Cleared so that a null or empty value after the scripted run means no holes were
            // picked this time.
            IxneRaPlugin.Instance.CamPathResult_DrillHoles = null;
            try
            {
                CmdAxisPointDrill.Instance.RunCommandCore(Doc, RunMode.Scripted);
            }
            finally { IxneRaPlugin.Instance.ExecutingCreateCamPath = false; }

            // Each hole is a pair of a picked object ID and its normal vector.
            var holes = IxneRaPlugin.Instance.CamPathResult_DrillHoles;
            if (holes == null || holes.Count == 0) return false;

            // The entry starts with empty hole and geometry lists so each hole can append to them;
            // it is added to the output only after every hole succeeds.
            var namedPv = new NamedToolPathData(ProcessMethod.AxisDrill.ToString(),
                Tool.CreateCopy(), Path.CreateCopy(), plane, null, null)
            {
                IndexedDrillHoles = new List<IndexedDrillHole>(),
                GeometryIds = new List<Guid>(),
            };

            // 穴平面ごとに掘削パスを作る。途中失敗時は生成物と Picked 点を削除する。
            var createdGeom = new List<Guid>();   // 途中失敗時のロールバック用
            // Picked hole IDs are collected so they can be deleted both on success and on abort.
            var baseHoleIds = new List<Guid>();
            foreach (var hole in holes)
            {
                var (holeId, normal) = hole;
                // The ID is recorded before the plane check, so a failing hole's own picked object
                // is also removed by Abort.
                baseHoleIds.Add(holeId);
                // Each hole gets its own indexed plane derived from the shared reference plane and
                // the hole normal; a normal the machine cannot index aborts without a dialog.
                if (!compute.TryBuildIndexedPlaneForNormal(
                        plane, normal, out var holePlane, out var indexResult, out var error))
                    return Abort("面法線ドリル：割り出しできない法線方向があります。" + error, false);

                var zLayerPath = new ZLayerToolPath(Doc, Tool, Path, holePlane);
                NamedToolPathData holePv;
                try
                {
                    // Each hole is generated as an ordinary point drill on its own plane, with a
                    // list holding only that hole.
                    holePv = zLayerPath.ToolPath_AddZ_IntoGroup(
                        ProcessMethod.PointDrill, new List<Guid> { holeId });
                }
                catch (ElvovexException ex)
                {
                    // This hole's partial geometry is not yet in createdGeom, so it is passed as
                    // extra to be deleted too.
                    return Abort(ex.Message, true, zLayerPath.CreatedIdList);
                }
                // Geometry is tracked only after a successful call, so a later abort can roll back
                // every earlier hole.
                createdGeom.AddRange(zLayerPath.CreatedIdList);
                // A hole with no Z layers counts as failure, which rolls back all holes so far.
                if (holePv?.ZLayers == null || holePv.ZLayers.Count == 0)
                    return Abort("面法線ドリル：穴のツールパス生成に失敗しました。", false);

                namedPv.IndexedDrillHoles.Add(new IndexedDrillHole
                {
                    HolePlane = holePlane,
                    Layers = holePv.ZLayers,
                });
                if (holePv.GeometryIds != null)
                    namedPv.GeometryIds.AddRange(holePv.GeometryIds);
            }

            // On success, the picked hole objects are deleted and the drilled geometry stays in
            // the document.
            IxneRaPlugin.Instance.CamOutputData.ToolPaths.Add(namedPv);
            RhUtils.DeleteObjectsByID(Doc, baseHoleIds);
            IxneRaPlugin.Instance.CamPathResult_DrillHoles = null;
            return true;

            // Abort always returns false so callers can return its result directly; the dialog
            // flag chooses a message box over RhUtils.Error, and an empty message shows nothing.
            bool Abort(string message, bool dialog, List<Guid> extra = null)
            {
                if (extra != null) RhUtils.DeleteObjectsByID(Doc, extra);
                RhUtils.DeleteObjectsByID(Doc, createdGeom);
                RhUtils.DeleteObjectsByID(Doc, baseHoleIds);
                IxneRaPlugin.Instance.CamPathResult_DrillHoles = null;
                Doc.Views.Redraw();
                if (!string.IsNullOrEmpty(message))
                {
                    if (dialog)
                        MessageBox.Show(message, "ツールパス生成エラー",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    else
                        RhUtils.Error(message);
                }
                return false;
            }
        }

        // =====================================================================
        // 無限割出：Z昇順に columnCount 列（pvBases）を組み立てたカット PVLine リスト
        // 戻り値: zLayerPVLines
        // cutBlockIds / linkLineIds: ブロック化対象の ID（PVライン Curve と接続線）と回転リンク線の ID
        // 回転リンク線はブロック化せずツールパス直属グループで管理する。
        // =====================================================================
        private static List<PVLine> BuildAllZLayerPVLines(
            RhinoDoc doc,
            List<PVLine> pvBases,
            PathData path,
            out List<Guid> cutBlockIds,
            out List<Guid> linkLineIds)
        {
            // Each base line is one column, and every column is repeated once per Z step.
            int zStepCount   = path.GetZStepCount();
            int columnCount  = pvBases.Count;
            int layerId      = RhUtils.ToolPathCalcLayerId;
            int layerIdRet   = RhUtils.ToolPathCalcRetLayerId;

            // Without a machine, retract and link computations use MachineAxis.None, and the link
            // rotation limit defaults to 0.
            var machineForRetract = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem();
            MachineAxis machineAxis = machineForRetract?.MachineAxis ?? MachineAxis.None;
            var retractCompute     = AxisCompute.CreateForIndexing(machineAxis);
            double linkMaxRotDeg   = machineForRetract?.SubDivideParams?.MaxRotDeg ?? 0;

            var result     = new List<PVLine>();
            var geomIds    = new List<Guid>();   // ブロック化対象：PVライン Curve + 列間 Line
            var linkIds    = new List<Guid>();   // ブロック化対象外：回転リンク線

            // 各列のリンク(pvB)の始点終点が一致するかチェック
            var isLink = new bool[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                var pts = pvBases[i].Points;
                isLink[i] = pts.Count >= 2 &&
                            pts[0].Pt.DistanceTo(pts[pts.Count - 1].Pt) < doc.ModelAbsoluteTolerance;
            }

            // ── 入口リトラクト移動：法線方向±Z_apr離して接近 ──
            if (pvBases.Count > 0 && pvBases[0].Points.Count > 0)
            {
                double zStep0 = path.GetZAtStep(0);
                var pvB0     = pvBases[0].Points[0];

                // Example: a base point (0,0,0) with tool axis (0,0,1), a first Z of 2 and a ZApr
                // of 5 gives a cut start of (0,0,2) and an approach point of (0,0,7).
                var pvCut0   = pvB0.Pt + pvB0.ToolAxis * zStep0;
                var pvApr    = new PV3(pvB0) { Pt = pvCut0 + pvB0.ToolAxis * path.ZApr };
                var pvRetract = new PV3(pvB0)
                {
                    Pt = retractCompute.RetractPointToMachineZ(pvB0, pvCut0, path.ZOuterRapid)
                };

                // The entry move runs from the retract point down to the approach point, and
                // NoApproachRetract stops a further approach being added in front of it.
                var pvEntryRetract = new PVLine { IsReturnPath = true };
                pvEntryRetract.Points.Add(pvRetract);
                pvEntryRetract.Points.Add(pvApr);
                pvEntryRetract.NoApproachRetract = true;
                result.Add(pvEntryRetract);

                // リンク線はブロック化対象外 → ツールパス直属グループで管理
                DrawLinkLineIfValid(pvEntryRetract);

                // The approach-to-cut segment goes on the cut layer and into the block IDs; it is
                // skipped when shorter than tolerance.
                AddIfValid(geomIds, DrawConnectLine(doc, pvApr.Pt, pvCut0, layerId));
            }

            // ── メインループ ──
            PV3 lastPV3 = null;
            // Z is the outer loop, so every column is cut at one Z before moving to the next step.
            for (int zStepIdx = 0; zStepIdx < zStepCount; zStepIdx++)
            {
                double zStep = path.GetZAtStep(zStepIdx);

                for (int columnIdx = 0; columnIdx < columnCount; columnIdx++)
                {
                    // Each pass uses a shifted copy of the base line, and only the first and last
                    // columns carry the layer start and end flags.
                    var pvCurve = TranslatePVLineAlongAv(pvBases[columnIdx], zStep);
                    pvCurve.IsZLayerStart = (columnIdx == 0);
                    pvCurve.IsZLayerEnd   = (columnIdx == columnCount - 1);

                    geomIds.AddRange(pvCurve.DrawPVInDocument(
                        doc, ElvovexConfig.CurrentPVListVectorLength, layerId,
                        ElvovexConfig.CurrentPVListPlotInterval,
                        RhUtils.ToolPathPvVectorLayerId));

                    if (pvCurve.Points.Count > 0)
                        lastPV3 = pvCurve.Points[pvCurve.Points.Count - 1];

                    // A cut curve joins its predecessor directly when that predecessor is a return
                    // move or the curve is not the first column. For the first column of a later
                    // step with several columns, the predecessor is the previous step's last cut
                    // curve, so the normal retract and approach are kept.
                    bool isDirectFromPrev = result.Count > 0 &&
                                            (result[result.Count - 1].IsReturnPath || columnIdx > 0);
                    AddMoveCurveToResults(pvCurve, isDirectFromPrev);

                    if (columnIdx < columnCount - 1)
                    {
                        // The connector uses the base lines and lifts both ends by zStep +
                        // ZInnerRapid along each point's tool axis.
                        var interConnectCurve = BuildInterCurveConnector(
                            pvBases[columnIdx], pvBases[columnIdx + 1],
                            zStep, path.ZInnerRapid);
                        // リンク判定は DrawLinkLineIfValid 内で行う

                        DrawLinkLineIfValid(interConnectCurve);

                        // Two short segments on the return layer join the cut end up to the
                        // connector and the connector down to the next column's start at this Z.
                        if (pvCurve.Points.Count > 0 && interConnectCurve.Points.Count >= 2)
                        {
                            AddIfValid(geomIds, DrawConnectLine(doc,
                                pvCurve.Points[pvCurve.Points.Count - 1].Pt,
                                interConnectCurve.Points[0].Pt, layerIdRet));
                            var pvB_next0  = pvBases[columnIdx + 1].Points[0];
                            var startWithZ = pvB_next0.Pt + pvB_next0.ToolAxis * zStep;
                            AddIfValid(geomIds, DrawConnectLine(doc,
                                interConnectCurve.Points[interConnectCurve.Points.Count - 1].Pt,
                                startWithZ, layerIdRet));
                        }

                        // Marking it direct removes the exit retract of the cut curve before it
                        // and the approach of the connector itself.
                        AddMoveCurveToResults(interConnectCurve, true);
                    }
                }

                // 逆方向リターンパス
                // 単列かつ最終Zステップ以外で、逆方向リターン指定時に行う。
                bool doReverseReturn = columnCount == 1
                                       && zStepIdx < zStepCount - 1
                                       && path.IsPVLineReverseReturn;

                if (doReverseReturn)
                {
                    double innerZ = path.ZInnerRapid;

                    for (int columnIdx = columnCount - 1; columnIdx >= 0; columnIdx--)
                    {
                        bool  isLinked    = isLink[columnIdx];

                        // A closed column ends where it starts, so no return pass is drawn or
                        // added for it.
                        if (isLinked) continue;   // 完全リンク列は scaledPvBase も反転線も描かない

                        // The return line is the base line shifted by ZInnerRapid alone, not by
                        // the current Z, then reversed with tangents flipped.
                        var scaledPvBase  = TranslatePVLineAlongAv(pvBases[columnIdx], innerZ);
                        var reversed      = ReversePVLine(scaledPvBase);

                        geomIds.AddRange(reversed.DrawPVInDocument(
                            doc, ElvovexConfig.CurrentPVListVectorLength, layerIdRet,
                            ElvovexConfig.CurrentPVListPlotInterval,
                            RhUtils.ToolPathPvVectorLayerId));

                        // The joining segment runs from the last point of the previous move to the
                        // start of the reversed line, on the return layer.
                        if (result.Count > 0 && result[result.Count - 1].Points.Count > 0
                            && reversed.Points.Count > 0)
                        {
                            AddIfValid(geomIds, DrawConnectLine(doc,
                                result[result.Count - 1].Points[result[result.Count - 1].Points.Count - 1].Pt,
                                reversed.Points[0].Pt, layerIdRet));
                        }
                        AddMoveCurveToResults(reversed, true);

                        // 反対方向リンク（次の列が存在する場合）
                        if (columnIdx > 0)
                        {
                            var revInterLink = BuildInterCurveConnector(
                                pvBases[columnIdx], pvBases[columnIdx - 1],
                                innerZ, path.ZInnerRapid);
                            // The connector marks itself as a return path as well; this assignment
                            // makes it explicit, and no link line is drawn for it.
                            revInterLink.IsReturnPath = true;  // 返却移動扱い
                            // リンク線は描かない
                            AddMoveCurveToResults(revInterLink, true);
                        }
                    }
                }
            }

            // ── 最終リターンパス：法線方向±Z_apr離して退避 ──
            if (lastPV3 != null)
            {
                // The exit mirrors the entry: the last cut point is moved out by ZApr along its
                // tool axis, then taken to the machine retract point with ZOuterRapid.
                var pvApr = new PV3(lastPV3) { Pt = lastPV3.Pt + lastPV3.ToolAxis * path.ZApr };
                var pvRetract = new PV3(lastPV3)
                {
                    Pt = retractCompute.RetractPointToMachineZ(lastPV3, lastPV3.Pt, path.ZOuterRapid)
                };

                var finalRetract = new PVLine { IsReturnPath = true };
                finalRetract.Points.Add(pvApr);
                finalRetract.Points.Add(pvRetract);
                finalRetract.NoExitRetract = true;
                // Adding it as direct removes the last cut curve's exit retract, and NoExitRetract
                // above stops a further retract after it.
                AddMoveCurveToResults(finalRetract, directFromPrev: true);

                // リンク線はブロック化対象外 → ツールパス直属グループで管理
                DrawLinkLineIfValid(finalRetract);

                AddIfValid(geomIds, DrawConnectLine(doc, lastPV3.Pt, pvApr.Pt, layerId));
            }

            // Cut curves and connecting segments go into the block, while link lines are returned
            // separately so they stay outside it.
            cutBlockIds  = geomIds;
            linkLineIds  = linkIds;
            return result;

            // ━━ ローカル関数 ━━

            // 2点を直線でつないで描き layerId を設定して返す
            static Guid DrawConnectLine(RhinoDoc doc, Point3d from, Point3d to, int layerId)
            {
                // Segments shorter than model tolerance are not drawn and return Guid.Empty, which
                // AddIfValid then drops.
                if (from.DistanceTo(to) < doc.ModelAbsoluteTolerance)
                    return Guid.Empty;
                Guid id = doc.Objects.AddLine(from, to);
                // A negative layer index leaves the line on the document's current layer.
                if (layerId >= 0 && id != Guid.Empty)
                {
                    var obj = doc.Objects.Find(id);
                    if (obj != null) { obj.Attributes.LayerIndex = layerId; obj.CommitChanges(); }
                }
                return id;
            }

            static void AddIfValid(List<Guid> ids, Guid id)
            {
                if (id != Guid.Empty) ids.Add(id);
            }

            // リンク PVLine の始点～終点を回転リンク線として描き、
            // ID を LinkLineId と linkIds に登録する。
            void DrawLinkLineIfValid(PVLine linkPv)
            {
                // Moves with fewer than two points get no link line, and their LinkLineId is left
                // unchanged.
                if (linkPv.Points.Count < 2) return;
                // Only the first and last points are passed, with the return layer, the retract
                // computation and the rotation limit from the current machine.
                Guid id = PvBlockHelper.DrawLinkLine(
                    doc, linkPv.Points[0], linkPv.Points[linkPv.Points.Count - 1],
                    layerIdRet, retractCompute, linkMaxRotDeg);
                if (id != Guid.Empty)
                {
                    // The ID is stored on the move and in linkIds, so the link line joins the tool
                    // path group without going into the block.
                    linkPv.LinkLineId = id;
                    linkIds.Add(id);
                }
            }

            // 移動線を登録する。
            // directFromPrev=true の場合、直前の線の出口リトラクトと今回の入口リトラクトを抑止する。
            void AddMoveCurveToResults(PVLine pv, bool directFromPrev)
            {
                // The flag has no effect on the first entry, since there is no predecessor to
                // change.
                if (directFromPrev && result.Count > 0)
                {
                    result[result.Count - 1].NoExitRetract = true;
                    pv.NoApproachRetract = true;
                }
                result.Add(pv);
            }
        }

        /// <summary>
        /// 前列末尾点と次列先頭点を ToolAxis 方向に zOffset + zInnerRapid 退避させた
        /// 2 点で接続する中継 <see cref="PVLine"/> を返す。
        /// 戻り値は新規 PVLine のため呼び出し元で IsReturnPath を変更してよい。
        /// </summary>
        private static PVLine BuildInterCurveConnector(
            PVLine prevBase, PVLine nextBase, double zOffset, double zInnerRapid)
        {
            // Both base lines need at least one point, as the last and first points are read
            // without a check. Example: an exit point (10,0,0) with axis (0,0,1), zOffset 2 and
            // zInnerRapid 3 gives (10,0,5).
            var pv = new PVLine { IsReturnPath = true };
            var prevPts = prevBase.Points;
            var cutExit = prevPts[prevPts.Count - 1];
            pv.Points.Add(new PV3(cutExit) { Pt = cutExit.Pt + cutExit.ToolAxis * (zOffset + zInnerRapid) });
            var nextFace = nextBase.Points[0];
            pv.Points.Add(new PV3(nextFace) { Pt = nextFace.Pt + nextFace.ToolAxis * (zOffset + zInnerRapid) });
            return pv;
        }

        /// <summary>各点を ToolAxis 方向に zOffset 移動した PVLine を返す。</summary>
        private static PVLine TranslatePVLineAlongAv(PVLine src, double zOffset)
        {
            // A new PV3 is made from each point and only Pt is moved; the returned line has
            // default flags whatever the source carried.
            var dst = new PVLine();
            foreach (var pt in src.Points)
            {
                var p = new PV3(pt);
                p.Pt += pt.ToolAxis * zOffset;
                dst.Points.Add(p);
            }
            return dst;
        }

        /// <summary>pv を逆順にし Tangent を反転した PVLine（IsReturnPath=true）を返す。</summary>
        private static PVLine ReversePVLine(PVLine src)
        {
            // Points are read from last to first, so the start and end swap, and tangents are
            // negated to match the new direction of travel.
            var dst = new PVLine { IsReturnPath = true };
            for (int i = src.Points.Count - 1; i >= 0; i--)
            {
                var pt = src.Points[i];
                dst.Points.Add(new PV3(pt) { Tangent = -pt.Tangent });
            }
            return dst;
        }
    }




}
