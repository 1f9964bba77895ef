using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Rhino;
using Rhino.Geometry;
using ELVOVEX.Libs;
using System;

namespace ELVOVEX.Libs {
    // Gコード出力データ
    public class CamOutput {
        /// <summary>
        /// Set on each OutputToolPath call; it controls only the "INFO:" lines.
        /// </summary>
        bool _isNeedInfo;
        public MachineData Machine { get; set; } = null;
        /// <summary>
        /// ツールパスのリスト（マルチ加工対応）
        /// </summary>
        public List<NamedToolPathData> ToolPaths { get; set; } = null;

        /// <summary>
        /// CAM生成された最終 .nc ファイル群（異なるワーク座標ごとに複数生成可能）。
        /// </summary>
        public List<GCodeFileInfo> GCodeFiles { get; } = new List<GCodeFileInfo>();



        /// <summary>
        /// These are document object ids for the current session and are not written to the XML
        /// file.
        /// </summary>
        [XmlIgnore]
        public List<Guid> ConnectionLineIds { get; } = new List<Guid>();

        public CamOutput() {
            ToolPaths = new List<NamedToolPathData>();
        }
        /// <summary>
        /// machine must not be null. A null toolPaths becomes an empty list.
        /// </summary>
        public CamOutput(MachineData machine, List<NamedToolPathData> toolPaths = null) {
            Machine = machine.CreateCopy();
            ToolPaths = toolPaths ?? new List<NamedToolPathData>();
        }


        //---clear system
        public void Clear() {
            if (ToolPaths != null)
                ToolPaths.Clear();
            GCodeFiles.Clear();
        }
        public bool Output(StreamWriter sw) {
            sw.WriteLine("--- CAMData START ---");
            sw.WriteLine("Machine Start:" + Machine?.ToString());
            for (int i = 0; i < ToolPaths.Count; i++) {
                sw.WriteLine($"ToolPaths[{i}]:");
                ToolPaths[i].Output(sw);
            }
            sw.WriteLine("Machine End:" + Machine?.ToString());
            sw.WriteLine("--- CAMData END ---");
            return true;
        }

        /// <summary>
        /// ワーク座標 WxOfs と 基準面名 Pofsの双方向一貫性を確認する。
        /// - 同じ WxOfs に 異なる基準面名 OffsetPlaneName が設定されている
        /// - 同じ 基準面名 OffsetPlaneName に 異なる WxOfs が設定されている
        /// を検出した場合 false を返し、errorMessage に詳細を格納する。
        /// </summary>
        public bool CheckRefPlaneConsistency(out string errorMessage) {
            // A blank CNCWorkSystem counts as G54, the same as in the output. Example: G54 with P1
            // and then G54 with P2 fails; G54 with P1 and then G55 with P1 also fails.
            errorMessage = null;
            var wxToName = new Dictionary<string, string>(StringComparer.Ordinal);
            var nameToWx = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var tp in ToolPaths) {
                if (tp.Path == null) continue;
                // ワールドキュメント Xform に基づく Path（OffsetPlaneName 未設定）は整合性チェック不要
                if (PathData.IsWorldBasedMethod(tp.Path.Method) && string.IsNullOrWhiteSpace(tp.Path.OffsetPlaneName))
                    continue;
                string wx = string.IsNullOrWhiteSpace(tp.Path.CNCWorkSystem) ? "G54" : tp.Path.CNCWorkSystem.Trim();
                string name = tp.Path.OffsetPlaneDisplayName;
                if (wxToName.TryGetValue(wx, out string existingName)) {
                    if (existingName != name) {
                        errorMessage = $"同じワーク座標系 '{wx}' に異なるワーク基準面名(Pofs) '{existingName}' と '{name}' が設定されています。";
                        return false;
                    }
                } else {
                    wxToName[wx] = name;
                }
                if (nameToWx.TryGetValue(name, out string existingWx)) {
                    if (existingWx != wx) {
                        errorMessage = $"同じワーク基準面名(Pofs) '{name}' に異なるワーク座標系 '{existingWx}' と '{wx}' が設定されています。";
                        return false;
                    }
                } else {
                    nameToWx[name] = wx;
                }
            }
            return true;
        }

        /// <summary>
        /// AxisPosList 内の座標値から work_offset を減算する（ポスト側でオフセット適用するため）
        /// </summary>
        static void SubtractWorkOffset(AxisPosList posList, double[] offset) {
            // Only enabled axes shift, and axes beyond offset.Length are left as they are.
            // Example: offset [100,50,-20] with position (110,60,-15) gives (10,10,5).
            foreach (var pos in posList) {
                int axisCount = Math.Min(pos.AxisCount, offset.Length);
                for (int i = 0; i < axisCount; i++) {
                    if (pos.PosEnable[i])
                        pos.Pos[i] -= offset[i];
                }
            }
        }

        /// <summary>
        /// Compares orientation only, with a tolerance of 1e-6 per axis vector. The origin may be
        /// anywhere.
        /// </summary>
        static bool IsWorldAlignedPlane(Plane p) {
            return (p.XAxis - Vector3d.XAxis).Length < 1e-6
                && (p.YAxis - Vector3d.YAxis).Length < 1e-6
                && (p.ZAxis - Vector3d.ZAxis).Length < 1e-6;
        }

        void OutputInfo(TextWriter sw, string s) {
            if (_isNeedInfo) {
                sw.WriteLine("INFO:" + s);
            }
        }

        /// <summary>
        /// When GeometryIds is present, ZLayers is not checked. A path that references no geometry
        /// counts as existing.
        /// </summary>
        static bool ToolPathGeometryExists(RhinoDoc doc, NamedToolPathData tp) {
            if (tp.GeometryIds != null && tp.GeometryIds.Count > 0) {
                foreach (var id in tp.GeometryIds) {
                    if (doc.Objects.Find(id) == null) return false;
                }
                return true;
            }

            if (tp.ZLayers != null && tp.ZLayers.Count > 0) {
                foreach (var layer in tp.ZLayers) {
                    if (layer == null) continue;
                    foreach (var id in layer) {
                        if (doc.Objects.Find(id) == null) return false;
                    }
                }
                return true;
            }

            return true;
        }

        /// <summary>
        /// Only ever sets Broken and never clears it.
        /// </summary>
        public void MarkBrokenToolPaths(RhinoDoc doc) {
            if (doc == null || ToolPaths == null) return;
            foreach (var tp in ToolPaths) {
                if (tp == null) continue;
                if (!ToolPathGeometryExists(doc, tp))
                    tp.State = ToolPathState.Broken;
            }
        }

        /// <summary>
        /// 出力前に全ツールパスのGUID参照が有効であることを確認する。
        /// 削除・分解されたオブジェクトを参照している場合は errorMessage を設定して false を返す。
        /// </summary>
        public bool TryValidateToolPathGeometry(RhinoDoc doc, out string errorMessage) {
            errorMessage = null;
            if (ToolPaths == null) return true;
            foreach (var tp in ToolPaths) {
                if (tp?.Path == null) continue;
                // PVList paths are skipped here. Their block instance is checked while output
                // runs.
                if (PathData.IsProcessMethodPVList(tp.Path.Method)) continue;
                if (tp.ZLayers == null) continue;
                foreach (var layer in tp.ZLayers) {
                    if (layer == null) continue;
                    foreach (var id in layer) {
                        if (doc.Objects.Find(id) == null) {
                            errorMessage =
                                $"Gコード出力エラー：ツールパス曲線（GUID: {id}）がドキュメントに見つかりません。\n" +
                                $"シミュレーション「有効化」でオブジェクトが変更された場合にこのエラーが発生します。\n" +
                                $"ツールパスを再作成してください。";
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// ZTopMmなど出力に関わるZ値が正しく設定されているツールパスだけ加工する
        /// </summary>
        public bool TryValidateZHeights(out string errorMessage) {
            errorMessage = null;
            if (ToolPaths == null) return true;
            foreach (var tp in ToolPaths) {
                // Disabled paths and paths without a PathData are not checked.
                if (tp == null || !tp.OutputEnabled || tp.Path == null) continue;
                if (!tp.Path.ValidateZHeights(out var pathError)) {
                    errorMessage = $"Z座標の高さ設定エラー:{pathError}（ツールパス:{tp.Name}）";
                    return false;
                }
            }
            return true;
        }

        // --- OutPut メインプログラム
        public bool OutputToolPath(RhinoDoc doc, bool isNeedInfo, TextWriter sw_gcode, TextWriter sw_info, IProgress<(int current, int total, string label)>? progress = null) {
            // The first error returns false. Only the consistency check runs before any G-code is
            // written; later failures leave partial output in sw_gcode.
            _isNeedInfo = isNeedInfo;
            if (Machine == null) {
                RhUtils.DebugStr("ポストが設定されていません。");
                return false;
            }

            // ワーク座標名(WxOfs)と基準面名(Pofs)の双方向一貫性チェック
            // - 同じワーク座標名に異なる基準面名を設定した場合
            // - 同じ基準面名に異なるワーク座標名を設定した場合
            // はエンコードが一意でなくなるため、即座に Error で停止する
            if (!CheckRefPlaneConsistency(out var refPlaneError)) {
                RhUtils.Error(refPlaneError);
                return false;
            }

            // --- 全体の件数をカウント
            int totalLayers = 0;
            // These totals follow the progress reports below: one step per drill hole, one per
            // PVList path and one per Z layer.
            foreach (var tp in ToolPaths) {
                if (!tp.OutputEnabled)
                    continue;
                var path = tp.Path;
                var tool = tp.Tool;
                if (path == null || tool == null) {
                    continue;
                }
                if (path.Method == ProcessMethod.AxisDrill)
                    totalLayers += tp.IndexedDrillHoles?.Count ?? 1;
                else if (PathData.IsProcessMethodPVList(path.Method))
                    totalLayers += 1;
                else
                    totalLayers += tp.ZLayers?.Count ?? 1;
            }

            int currentLayer = 0;
            progress?.Report((0, totalLayers, "Gコード出力開始..."));

            // --- ファイル出力開始処理
            // ワーク座標オフセット値 行の集約（先頭にまとめて出力）
            var workOffsetValueLines = new List<string>();
            // Lines are deduplicated by their exact text, so paths that share a work system and
            // Pofs print one line. A work system missing from the table (code -1) prints no line.
            foreach (var tp in ToolPaths) {
                if (!tp.OutputEnabled)
                    continue;
                PathData path = tp.Path;
                if (path == null) {
                    continue;
                }
                string wxOfs = string.IsNullOrWhiteSpace(path.CNCWorkSystem) ? "G54" : path.CNCWorkSystem.Trim();
                if (string.IsNullOrEmpty(wxOfs)) {
                    continue;
                }
                int code = Machine.WorkOffsetTable.DetectSameOffsetCode(wxOfs);
                if (code == -1) {
                    continue;
                }
                // Nine offset values are always requested and printed.
                var values = Machine.WorkOffsetTable.GetAbsoluteOffset(code, 9);
                string strValues = FormattableString.Invariant($"[{values[0]:F3},{values[1]:F3},{values[2]:F3},{values[3]:F3},{values[4]:F3},{values[5]:F3},{values[6]:F3},{values[7]:F3},{values[8]:F3}]");
                string line = $"( WorkOffset {wxOfs}<STD+rel> Pofs={path.OffsetPlaneDisplayName} = {strValues} )";
                if (!workOffsetValueLines.Contains(line))
                    workOffsetValueLines.Add(line);
            }
            if (workOffsetValueLines.Count > 0) {
                OutputInfo(sw_info, "ワーク座標オフセット値（冒頭集約）");
                foreach (var l in workOffsetValueLines)
                    sw_gcode.WriteLine(l);
            }

            {
                // 機械開始コードの出力
                string machinestartcode = Machine.StartCode.Trim();
                if (!string.IsNullOrEmpty(machinestartcode)) {
                    OutputInfo(sw_info, "機械開始コード");
                    sw_gcode.WriteLine(PostReplace(machinestartcode, null, null, Machine));
                }
            }
            // CSV header; one row follows for each enabled path.
            sw_info.WriteLine("PathOrder,ToolNo,ToolDia,ToolSpin,CNCWorkSystem,OffsetPlaneName,IndexedPlaneName,WorkOffsetValue");
            int pathOrder = 0;
            for (int ToolPathIndex = 0; ToolPathIndex < ToolPaths.Count; ToolPathIndex++) {
                var toolPath = ToolPaths[ToolPathIndex];
                if (!toolPath.OutputEnabled)
                    continue;

                // 1-based and counts only enabled paths.
                pathOrder++;
                ToolData tool = toolPath.Tool;
                // Unlike the counting loop, an enabled path without a tool or path stops the whole
                // output here.
                if (tool == null) {
                    RhUtils.DebugStr("Toolが設定されていません。");
                    return false;
                }

                PathData path = toolPath.Path;
                if (path == null) {
                    RhUtils.DebugStr("Pathが設定されていません。");
                    return false;
                }

                // WorkOffsetValue を求める（この工具のワーク座標を使用）
                string strWokOffsetValue = "";
                string wxOfsForInfo = string.IsNullOrWhiteSpace(path.CNCWorkSystem) ? "G54" : path.CNCWorkSystem.Trim();
                if (!string.IsNullOrEmpty(wxOfsForInfo)) {
                    int code = Machine.WorkOffsetTable.DetectSameOffsetCode(wxOfsForInfo);
                    if (code != -1) {
                        double[] Values = Machine.WorkOffsetTable.GetAbsoluteOffset(code, 9);
                        strWokOffsetValue = $"({Values[0]:F3},{Values[1]:F3},{Values[2]:F3},{Values[3]:F3},{Values[4]:F3},{Values[5]:F3},{Values[6]:F3},{Values[7]:F3},{Values[8]:F3})";
                    }
                }
                sw_info.WriteLine($"{pathOrder},{tool.ToolNo},{tool.Dia},{tool.Spin},{path.CNCWorkSystem},{path.OffsetPlaneDisplayName},{path.EffectiveIndexedPlaneDisplayName},{strWokOffsetValue}");

                // ツールの切替えをPost.xmlのStartCodeに記載
                string toolstartcode = tool.StartCode.Trim();
                // Neighbours are looked up among enabled paths only. Example: tools T1, T1, T2
                // with OmitCodeOnSameTool print T1's start code once and omit its stop code after
                // the first path.
                var prevTool   = ToolPaths.Take(ToolPathIndex).LastOrDefault(t => t.OutputEnabled)?.Tool;  // 出力しないパスは前後の工具に数えない
                bool toolStartSkipped = tool.OmitCodeOnSameTool
                    && prevTool != null && prevTool.Name == tool.Name;
                if (!string.IsNullOrEmpty(toolstartcode) && !toolStartSkipped) {
                    OutputInfo(sw_info, "ツール開始コード");
                    sw_gcode.WriteLine(PostReplace(toolstartcode, tool, path, Machine));
                }

                // 加工パス開始を出力
                string pathstartcode = path.StartCode.Trim();
                if (!string.IsNullOrEmpty(pathstartcode)) {
                    OutputInfo(sw_info, "加工パス開始コード");
                    sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                }

                // AxisDrill → 穴ごとに回転軸を割り出し（G00 A.. C.. ワーク基準面ローカルで）＋ 円弧（G02/G03）で加工
                if (path.Method == ProcessMethod.AxisDrill && toolPath.IndexedDrillHoles != null) {
                    OutputInfo(sw_info, "面法線割り出しドリル（穴ごとに回転軸割り出し G00 A C ＋ ローカル XY 円弧）");
                    var geomToCmd = new GeomToAxisPosList25D(doc, isNeedInfo);
                    var axisComputer = AxisCompute.CreateForIndexing(Machine.MachineAxis);
                    var worldInRef = Plane.WorldXY;
                    if (!CPlaneTransform.TryResolveBasePlane(doc, path.OffsetPlaneName ?? "", out var refPlaneWorld)) {
                        RhUtils.Error("Gコード出力エラー：ワーク基準面(Pofs) '" + path.OffsetPlaneDisplayName + "' が図面内に見つかりません。");
                        return false;
                    }
                    // Hole planes are re-expressed relative to this reference by translation only,
                    // so a tilted reference is rejected.
                    if (!IsWorldAlignedPlane(refPlaneWorld)) {
                        RhUtils.Error("Gコード出力エラー：面法線ドリルのワーク基準面(Pofs)は平行移動（ワールド整列）のみ対応です。傾いた作業平面は指定できません。");
                        return false;
                    }
                    for (int d = 0; d < toolPath.IndexedDrillHoles.Count; d++) {
                        var hole = toolPath.IndexedDrillHoles[d];
                        if (!axisComputer.TryComputeIndexAxes(worldInRef, hole.HolePlane, out var indexAxes, out var axisErr)) {
                            RhUtils.Error("面法線ドリル：割り出し角の計算に失敗しました。" + axisErr);
                            return false;
                        }
                        var localHolePlane = CPlaneTransform.BuildIndexedOutputPlane(refPlaneWorld, hole.HolePlane);
                        for (int li = 0; li < hole.Layers.Count; li++) {
                            pathstartcode = path.ZStartCode.Trim();
                            if (!string.IsNullOrEmpty(pathstartcode)) {
                                OutputInfo(sw_info, "Z開始コード:" + pathstartcode);
                                sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                            }
                            AxisPosList posList = geomToCmd.CreateAxisPosList_FromIdList(hole.Layers[li], path, tool, localHolePlane);
                            // The index move goes before the first layer of each hole only.
                            // Example: ("A", 30) gives "G00 A30.000".
                            if (li == 0 && indexAxes.Count > 0) {
                                string indexCmd = "G00";
                                foreach (var av in indexAxes)
                                    indexCmd += " " + av.Item1 + Math.Round(av.Item2, 3).ToString("F3", CultureInfo.InvariantCulture);
                                posList.Insert(0, new RawCmdPos(indexCmd));
                            }
                            var gCodeModal = new GCodeModalOutput(posList);
                            gCodeModal.OutputGCode(sw_gcode);
                            pathstartcode = path.ZEndCode.Trim();
                            if (!string.IsNullOrEmpty(pathstartcode)) {
                                OutputInfo(sw_info, "Z終了コード:" + pathstartcode);
                                sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                            }
                        }
                        progress?.Report((++currentLayer, totalLayers, $"面法線ドリル 穴 {d + 1}/{toolPath.IndexedDrillHoles.Count} 完了"));
                    }
                    sw_info.WriteLine("Success");
                }

                // 4/5軸対応サーフェス加工：ToolPath.PVLine から PV → AxisPos を生成（ワーク座標へはポストで一括オフセットを適用）
                else if (PathData.IsProcessMethodPVList(path.Method)) {
                        OutputInfo(sw_info, "4/5軸対応サーフェス加工コード(toolPath.PVLineから出力)");
                        // ZThresholdMm で Z 単位に分割済みの PVLine リスト（無ければ単一 PVLine）
                        List<PVLine> pvLines;
                        if (toolPath.ZLayerPVLines != null && toolPath.ZLayerPVLines.Count > 0) {
                            pvLines = toolPath.ZLayerPVLines;
                        } else {
                            if (toolPath.PVLine == null) {
                                RhUtils.Error(" OutputToolPath() PVLine==null ");
                                return false;
                            }
                            pvLines = new List<PVLine> { toolPath.PVLine };
                        }
                        AxisCompute? ac = null;

                        // PVブロック（Rhino Instance）が移動/回転している場合、
                        // PVLine はブロック定義ローカル座標。Gコード出力前に InstanceXform を
                        // 剛体変換して world 座標に戻す。
                        if (toolPath.PvBlockInstanceId != Guid.Empty) {
                            // PVLine points are local to the block definition. The instance
                            // transform must be rigid before points are moved into world space.
                            var pvBlockInst = doc.Objects.Find(toolPath.PvBlockInstanceId)
                                              as Rhino.DocObjects.InstanceObject;
                            if (pvBlockInst == null) {
                                RhUtils.Error("Gコード出力エラー：PVList切削ブロックが見つかりません（削除または分解された可能性があります）。\nツールパスを再作成してください。");
                                return false;
                            }
                            var pvBlockXform = pvBlockInst.InstanceXform;
                            var rigidCheck = PVListTransform.CheckRigid(pvBlockXform);
                            if (rigidCheck != PVListTransform.RigidResult.Rigid) {
                                string kind = rigidCheck == PVListTransform.RigidResult.Reflection
                                    ? "反転（ミラー）" : "拡大縮小・せん断";
                                RhUtils.Error($"Gコード出力エラー：PVList切削ブロックに{kind}が適用されています。\n移動・回転（等倍）のみ可能です。配置を戻すか、ツールパスを再作成してください。");
                                return false;
                            }
                            var transformedLines = new List<PVLine>(pvLines.Count);
                            foreach (var pvLine in pvLines) {
                                if (pvLine.LinkLineId != Guid.Empty) {
                                    // Link lines are rebuilt from their linked geometry instead of
                                    // being transformed point by point.
                                    if (!PvBlockHelper.TryRebuildLinkPVLine(doc, pvLine.LinkLineId,
                                            pvBlockXform, pvLine, out var rebuilt, out var err)) {
                                        RhUtils.Error($"Gコード出力エラー：{err}\nツールパスを再作成してください。");
                                        return false;
                                    }
                                    transformedLines.Add(rebuilt);
                                } else {
                                    transformedLines.Add(PVListTransform.ApplyRigid(pvLine, pvBlockXform));
                                }
                            }
                            pvLines = transformedLines;
                        }

                        // XYZ, XYZA and XYZB get no SubDivideParams, so they never subdivide. Any
                        // other MachineAxis leaves ac null and throws below.
                        switch (Machine.MachineAxis) {
                            case MachineAxis.XYZ:
                                ac = new AxisCompute_XYZ(sw_info, Machine.RetractParams);
                                break;
                            case MachineAxis.XYZA:
                                ac = new AxisCompute_XYZA(sw_info, Machine.RetractParams);
                                break;
                            case MachineAxis.XYZB:
                                ac = new AxisCompute_XYZB(sw_info, Machine.RetractParams);
                                break;
                            case MachineAxis.XYZAC:
                                ac = new AxisCompute_XYZAC(sw_info,Machine.FixFirstAnyC, Machine.RetractParams, Machine.SubDivideParams);
                                break;
                            case MachineAxis.BF6Ax:
                                ac = new AxisCompute_BF6Ax(sw_info, Machine.RetractParams, Machine.SubDivideParams);
                                break;
                        }
                        if (ac == null)
                            throw new NotImplementedException("AxisComputeが定義されていません。");

                        // Every retract lift in this path goes to the outer rapid Z.
                        ac.RetractZAbsPos = path.ZOuterRapid;

                        AxisPos curAxisPos = ac.DefaultAxisPos();
                        curAxisPos.Tag = 1;
                        // A feed that is not positive falls back to 300. The value is rounded to
                        // an int.
                        curAxisPos.Feed = tool.Feed > 0 ? (int)Math.Round(tool.Feed) : 300;
                        if (Machine.MachineAxis == MachineAxis.XYZAC) curAxisPos.Pos[5] = 0;  // C=0固定

                        // The Z approach feed is FeedZ when positive, otherwise Feed.
                        double zAprFeedH = tool.FeedZ > 0.0 ? tool.FeedZ : tool.Feed;
                        if (!CPlaneTransform.TryComputeWorkOffset(doc, path.OffsetPlaneName ?? "", ac, out var workOffsetWorld, out var hasWorkOffset, out var cpError)) {
                            RhUtils.Error("Gコード出力エラー：" + cpError);
                            return false;
                        }
                        foreach (var pvLine in pvLines) {
                            // 本体切削開始時に Z開始コード（未定義ならこの出力はスキップ）
                            if (pvLine.IsZLayerStart) {
                                pathstartcode = path.ZStartCode.Trim();
                                if (!string.IsNullOrEmpty(pathstartcode)) {
                                    OutputInfo(sw_info, "Z開始コード:" + pathstartcode);
                                    sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                                }
                            }
                            // 送り側 Z 下降アプローチ：本体切削PVの手前に ZApr分だけ
                            // toolAxis 反対側（刃先から離れる側）へオフセットした点を 1 点加える。
                            // 復路 PVLine は IsReturnPath=true なのでそのまま出力する。
                            bool isSideBodyPVLine = !pvLine.IsReturnPath && path.ZApr > 0 && pvLine.Points.Count > 0;
                            // A body line with ZApr > 0 gains one point before and one after, each
                            // offset by ZApr along ToolAxis.
                            PVLine pvFull = isSideBodyPVLine ? BuildPVFullWithApr(pvLine, path.ZApr) : pvLine;

                            // Read by ProcessToolRetract inside GenerateAxisPosList, so they must
                            // be set before that call for each line.
                            ac.SkipApproachRetract = pvLine.NoApproachRetract;
                            ac.SkipExitRetract     = pvLine.NoExitRetract;
                            AxisPosList posList = ac.GenerateAxisPosList(pvFull, curAxisPos);
                            if (posList != null) {
                                posList.WriteTo(sw_info);
                                // ZApr による送り側 Z 下降/復帰は Rapid ではなく ZApr 速度（F 注記）で出力する。
                                if (isSideBodyPVLine) {
                                    // Runs after retract processing and overwrites its tags: the
                                    // first entry becomes rapid, and the second and last entries
                                    // move at the ZApr feed.
                                    ApplyZAprApproachRetractTags(posList, zAprFeedH);
                                }
                                if (pvLine.IsReturnPath) {
                                    // バック位置への退避：RapidFeed が設定されていれば送り指定、なければ Rapid(G00) で移動する
                                    foreach (var p in posList) {
                                        // Overrides every tag on a return line, including any set
                                        // just above.
                                        if (path.RapidFeed > 0.0) {
                                            p.Tag  = 1;
                                            p.Feed = (int)Math.Round(path.RapidFeed);
                                        } else {
                                            p.Tag = 0;  // 全軸Rapid移動（G00）
                                        }
                                    }
                                }
                                // オフセット減算前の最終位置を保存
                                AxisPos modalPos = posList.Count > 0
                                    ? (AxisPos)posList[^1].Clone()
                                    : null;
                                // modalPos was cloned before this subtraction, so the carried
                                // start position stays in world coordinates for the next DoCalc.
                                if (hasWorkOffset) {
                                    SubtractWorkOffset(posList, workOffsetWorld);
                                }
                                var gcm = new GCodeModalOutput(posList);
                                gcm.ToolTipControl = Machine.ToolTipControl;
                                gcm.MaxOutputFeed = Machine.ToolTipControl_MaxFeed;
                                gcm.OutputGCode(sw_gcode);
                                // 最終位置を次の開始位置として引き継ぐ（Tag/Feed は維持）
                                if (modalPos != null) {
                                    int savedTag  = curAxisPos.Tag;
                                    int savedFeed = curAxisPos.Feed;
                                    // Each new line still starts with Tag 1 and the tool feed;
                                    // only the axis values carry over.
                                    curAxisPos = modalPos;
                                    curAxisPos.Tag  = savedTag;
                                    curAxisPos.Feed = savedFeed;
                                }
                            }
                            // Zレイヤ切削終了時に Z終了コード（未定義ならスキップ）
                            if (pvLine.IsZLayerEnd) {
                                pathstartcode = path.ZEndCode.Trim();
                                if (!string.IsNullOrEmpty(pathstartcode)) {
                                    OutputInfo(sw_info, "Z終了コード:" + pathstartcode);
                                    sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                                }
                            }
                        }
                        sw_info.WriteLine("Success");
                        progress?.Report((++currentLayer, totalLayers, $"ツールパス {currentLayer}/{totalLayers} 完了"));
                    } else {
                        OutputInfo(sw_info, "2.5軸 = Zレイヤ加工移動コード(toolPath.ZLayersから出力)");
                        var geomToCmd = new GeomToAxisPosList25D(doc, isNeedInfo);
                        if (toolPath.ZLayers == null) {
                            RhUtils.Error(" OutputToolPath() ZLayers==null ");
                            return false;
                        }
                        // 斜め作業平面時の回転軸割り出し。失敗は例外で停止。
                        List<(string AxisLetter, double Value)>? indexAxes = null;
                        var localWorkPlane = toolPath.RefPlane ?? Plane.WorldXY;
                        // Indexing applies only when the Pofs and Pidx display names differ
                        // (ordinal compare).
                        bool hasObliqueIndexing =
                            !string.Equals(toolPath.Path.OffsetPlaneDisplayName, toolPath.Path.EffectiveIndexedPlaneDisplayName, StringComparison.Ordinal);
                        if (hasObliqueIndexing) {
                            if (!CPlaneTransform.TryResolveBasePlane(doc, toolPath.Path.OffsetPlaneName, out var refPlaneForCmd))
                                throw new InvalidOperationException($"ワーク基準面(Pofs) '{toolPath.Path.OffsetPlaneDisplayName}' が図面内に見つかりません。");
                            var indexedWorkPlane = toolPath.RefPlane ?? Plane.WorldXY;
                            // Used only for the angles, so no streams or params are needed.
                            // Unlisted machine types fall back to XYZ.
                            var indexer = Machine.MachineAxis switch {
                                MachineAxis.XYZA  => (AxisCompute)new AxisCompute_XYZA(null, null, null),
                                MachineAxis.XYZB  => new AxisCompute_XYZB(null, null, null),
                                MachineAxis.XYZAC => new AxisCompute_XYZAC(null, false, null, null),
                                _                 => new AxisCompute_XYZ(null, null, null),
                            };
                            // Unlike the other branches, failures here throw instead of returning
                            // false.
                            if (!indexer.TryComputeIndexAxes(refPlaneForCmd, indexedWorkPlane, out indexAxes, out var idxErr))
                                throw new InvalidOperationException(idxErr);
                            // Pidx をワークローカルで再表現
                            localWorkPlane = CPlaneTransform.BuildIndexedOutputPlane(refPlaneForCmd, indexedWorkPlane);
                            string axStr = "";
                            foreach (var av in indexAxes) axStr += $" {av.AxisLetter}{av.Value:F3}";
                            OutputInfo(sw_info, $"回転軸割り出し: Pofs={toolPath.Path.OffsetPlaneDisplayName} → Pidx={toolPath.Path.EffectiveIndexedPlaneDisplayName},{axStr}");
                        }
                        for (int i = 0; i < toolPath.ZLayers.Count; i++) {
                            ListGuid idListPolyline = toolPath.ZLayers[i];
                            // Z開始コードの出力
                            pathstartcode = path.ZStartCode.Trim();
                            if (!string.IsNullOrEmpty(pathstartcode)) {
                                OutputInfo(sw_info, "Z開始コード:" + pathstartcode);
                                sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                            }
                            // 座標をワークローカルで指定
                            AxisPosList posList = geomToCmd.CreateAxisPosList_FromIdList(idListPolyline, path, tool, localWorkPlane);
                            // The index command is emitted once, before the first Z layer.
                            if (i == 0 && indexAxes != null && indexAxes.Count > 0) {
                                string indexCmd = "G00";
                                foreach (var av in indexAxes)
                                    indexCmd += " " + av.AxisLetter + Math.Round(av.Value, 3).ToString("F3", CultureInfo.InvariantCulture);
                                posList.Insert(0, new RawCmdPos(indexCmd));
                            }
                            var gCodeModal = new GCodeModalOutput(posList);
                            gCodeModal.OutputGCode(sw_gcode);
                            // Z終了コードの出力
                            pathstartcode = path.ZEndCode.Trim();
                            if (!string.IsNullOrEmpty(pathstartcode)) {
                                OutputInfo(sw_info, "Z終了コード:" + pathstartcode);
                                sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                            }

                            // 進捗処理
                            progress?.Report((++currentLayer, totalLayers, $"Zレイヤ {i + 1}/{toolPath.ZLayers.Count} 処理中..."));
                        }
                    }

                // 加工パス終了コードの出力
                pathstartcode = path.EndCode.Trim();
                if (!string.IsNullOrEmpty(pathstartcode)) {
                    OutputInfo(sw_info, "加工パス終了コード");
                    sw_gcode.WriteLine(PostReplace(pathstartcode, tool, path, Machine));
                }

                {
                    // ツールの停止コードの出力
                    string toolstopcode = tool.StopCode.Trim();
                    // The next tool is taken from enabled paths only, matching the start-code
                    // check.
                    var nextTool = ToolPaths.Skip(ToolPathIndex + 1).FirstOrDefault(t => t.OutputEnabled)?.Tool;
                    bool toolStopSkipped = tool.OmitCodeOnSameTool
                        && nextTool != null && nextTool.Name == tool.Name;
                    if (!string.IsNullOrEmpty(toolstopcode) && !toolStopSkipped) {
                        OutputInfo(sw_info, "ツール.停止コード");
                        sw_gcode.WriteLine(PostReplace(toolstopcode, tool, path, Machine));
                    }
                }
            }

            {
                // 機械終了コードの出力
                string machineendcode = Machine.EndCode.Trim();
                if (!string.IsNullOrEmpty(machineendcode)) {
                    OutputInfo(sw_info, "機械終了コード");
                    // Tool and path are null, so only <MACHINE_NAME> is replaced in machine codes.
                    sw_gcode.WriteLine(PostReplace(machineendcode, null, null, Machine));
                    OutputInfo(sw_info, "PostProcess 終了");
                }
            }
            return true;
        }

        /// <summary>
        /// src を AvH 軸方向（刃先→シャンク）へ zOffset だけ平行移動した複製 PVLine を返す。
        /// zOffset が正のとき刃先から離れた Z アプローチ/退避位置を示す。
        /// </summary>
        private static PVLine TranslatePVLineAlongAv(PVLine src, double zOffset) {
            // Only the points are copied; line flags such as IsReturnPath are not. Example:
            // ToolAxis (0,0,1), zOffset 2, point (5,5,-3) gives (5,5,-1).
            var dst = new PVLine();
            foreach (var pv in src.Points) {
                var newPv = new PV3(pv);
                newPv.Pt = pv.Pt + pv.ToolAxis * zOffset;
                dst.Points.Add(newPv);
            }
            return dst;
        }

        /// <summary>
        /// src の先頭点を AvH 軸方向に zApr だけ手前にオフセットした点を加え、
        /// 末尾に上昇点を加えた「送り側 Z 下降 + 切削 + 送り側 Z 上昇」の PVLine を生成して返す。
        /// zApr が 0 以下の場合は src をそのまま返す。
        /// </summary>
        private static PVLine BuildPVFullWithApr(PVLine src, double zApr) {
            // A line of n points comes back with n+2. Only IsReturnPath is carried over, so the
            // caller reads the other flags from the original line. Example: ToolAxis (0,0,1), zApr
            // 5, start (0,0,-2) gives an approach point at (0,0,3).
            if (zApr <= 0.0 || src.Points.Count == 0) return src;
            var full = new PVLine { IsReturnPath = src.IsReturnPath };

            // 送り側 Z 下降アプローチ点：先頭点を刃先から離れた位置へ平行移動
            var startPv = src.Points[0];
            var aprPv = new PV3(startPv);
            aprPv.Pt = startPv.Pt + startPv.ToolAxis * zApr;
            full.Points.Add(aprPv);

            // 本体切削PV点列
            full.Points.AddRange(src.Points);

            // 送り側 Z 上昇退避点：末尾点を刃先から離れた位置へ平行移動
            var lastPv = src.Points[^1];
            var retPv = new PV3(lastPv);
            retPv.Pt = lastPv.Pt + lastPv.ToolAxis * zApr;
            full.Points.Add(retPv);
            return full;
        }

        /// <summary>Z 間隔ピッチ下降の Z 下降/復帰セグメントを ZApr 注記の切削送りタグへ上書きする。</summary>
        internal static void ApplyZAprApproachRetractTags(AxisPosList posList, double aprFeed) {
            // Lists with fewer than three entries are left unchanged.
            if (posList == null || posList.Count < 3) return;
            posList[0].Tag = 0;
            posList[1].Tag = 1;
            posList[1].Feed = (int)Math.Round(aprFeed);
            posList[posList.Count - 1].Tag = 1;
            posList[posList.Count - 1].Feed = (int)Math.Round(aprFeed);
        }

        // 文字置き換え
        internal static string PostReplace(string ReplaceTarget, ToolData? tool, PathData? path, MachineData? machine = null) {
            // A null tool, path or machine leaves that group's placeholders in the text untouched.
            string replacetarget = ReplaceTarget;
            if (tool != null) {
                replacetarget = replacetarget.Replace("<TOOL_NAME>", tool.Name);
                replacetarget = replacetarget.Replace("<TOOL_S>", IntToString(tool.Spin));
                replacetarget = replacetarget.Replace("<TOOL_D>", tool.FixD);
                replacetarget = replacetarget.Replace("<TOOL_H>", tool.FixH);
                // The number in <TOOL_T:n> sets the padding width. Example: ToolNo "3" with
                // <TOOL_T:4> gives "0003".
                replacetarget = Regex.Replace(replacetarget, @"<TOOL_T:(\d+)>", m => ToToolNumWidth(tool.ToolNo, int.Parse(m.Groups[1].Value)));
                replacetarget = replacetarget.Replace("<TOOL_T>", tool.ToolNo);
            }
            if (path != null) {
                replacetarget = replacetarget.Replace("<PATH_NAME>", path.Name);
                replacetarget = replacetarget.Replace("<PATH_G54>", string.IsNullOrWhiteSpace(path.CNCWorkSystem) ? "G54" : path.CNCWorkSystem.Trim());
                replacetarget = replacetarget.Replace("<PATH_ZM0>", DoubleToString(path.ZOuterRapid));
                replacetarget = replacetarget.Replace("<PATH_ZM1>", DoubleToString(path.ZInnerRapid));
            }
            if (machine != null) {
                replacetarget = replacetarget.Replace("<MACHINE_NAME>", machine.Name);
            }
            return replacetarget;
        }

        /// <summary>
        /// camdata に基づくXML保存処理
        /// </summary>
        public void SaveAsXMLFile(string fileName) {
            // Machine, ToolPaths and GCodeFiles are saved; ConnectionLineIds is excluded.
            XmlHelper.SaveToXml<CamOutput>(fileName, this);
        }

        public static CamOutput LoadFromXMLFile(string fileName) {
            return XmlHelper.LoadFromXml<CamOutput>(fileName);
        }

        // int > str フォーマット変換
        internal static string IntToString(double d) {
            // Convert.ToInt32 rounds half to even: 1200.5 gives "1200" and 1201.5 gives "1202".
            int n = System.Convert.ToInt32(d);
            return n.ToString();
        }

        // float > str 小数第３位まで
        internal static string DoubleToString(double d) {
            // Example: 12.3456 gives "12.346", always with '.' as the decimal mark.
            return d.ToString("F3", CultureInfo.InvariantCulture);
        }

        // 数値文字列を指定桁数にゼロパディングして返す（例: "1" 6桁 → "000001"）
        internal static string ToToolNumWidth(string s, int width) {
            // Numbers are never truncated, and a sign stays in front: "-3" at width 4 gives
            // "-0003". Text that is not a number is left-padded: "A1" gives "00A1".
            s = (s ?? "").Trim();
            return int.TryParse(s, out int n) ? n.ToString("D" + width, System.Globalization.CultureInfo.InvariantCulture) : s.PadLeft(width, '0');
        }

    }
}
