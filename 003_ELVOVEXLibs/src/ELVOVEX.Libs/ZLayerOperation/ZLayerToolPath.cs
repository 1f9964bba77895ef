/*
 * Builds the layered Z toolpath for one machining method in a Rhino document. It copies each
 * source curve or point once per depth, shifted along the reference plane's Z axis. Each copy is
 * wrapped in approach and rapid lines, or in radius-compensation leads when those apply, and all
 * created objects are added to one document group. ToolPath_AddZ_IntoGroup drives the work: it
 * calls PrepareRadiusCompLead first, which resets the compensation fields that the lead helpers
 * and the link step later read. It then fills a list of ID groups, joins neighbouring groups with
 * rapids or compensated links, and caps the ends at ZOuterRapid. CreatedIdList and DebugIdList
 * keep growing across calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Point = Rhino.Geometry.Point;

namespace ELVOVEX.Libs;

/// <summary>
/// Every object it creates goes on the ELVOVEX_TP_CALC layer, and debug text dots go on
/// ELVOVEX_TP_INFO; the source geometry is only read and duplicated, never changed.
/// </summary>
public class ZLayerToolPath
{
    private readonly RhinoDoc _doc;
    private readonly ToolData _tool;
    private readonly PathData _path;

    // 基準となる座標系 (Workplane)
    private readonly Plane _refPlane;

    // 先端径補正リードの状態
    private bool _rCompApplies;
    /// <summary>
    /// D number parsed from the tool's FixD. It is written into the G41/G42 lead command, for
    /// example "G41 D3".
    /// </summary>
    private int _rCompDNum;
    /// <summary>
    /// When true, the lead distance is based on the radius of the arc at the curve's first or last
    /// segment instead of the tool diameter.
    /// </summary>
    private bool _rCompUseArcRadius;
    /// <summary>
    /// IDs of descend rapids made by the approach lead. The link step matches them against the
    /// first ID of a group.
    /// </summary>
    private readonly HashSet<Guid> _rCompDescendIds = new();
    /// <summary>
    /// IDs of retract rapids made by the exit lead. The link step matches them against the last ID
    /// of a group.
    /// </summary>
    private readonly HashSet<Guid> _rCompRetractIds = new();

    /// <summary>
    /// Text dots marking each cut start. They are included in the group, so every dot this instance
    /// has made so far goes into the group it builds.
    /// </summary>
    public List<Guid> DebugIdList { get; } = new();
    /// <summary>
    /// Every object added to the document through this instance, whether cut copy, rapid, lead or
    /// dot. It is never cleared here.
    /// </summary>
    public List<Guid> CreatedIdList { get; } = new();

    /// <summary>
    /// A null doc, tool or path throws at once. With no reference plane given, WorldXY is used, so
    /// local Z equals world Z.
    /// </summary>
    public ZLayerToolPath(RhinoDoc doc, ToolData tool, PathData path, Plane? refPlane = null)
    {
        _doc = doc ?? throw new ArgumentNullException(nameof(doc));
        // Keeps the object returned by CreateCopy rather than the caller's instance.
        _tool = (tool ?? throw new ArgumentNullException(nameof(tool))).CreateCopy();
        _path = (path ?? throw new ArgumentNullException(nameof(path))).CreateCopy();
        _refPlane = refPlane ?? Plane.WorldXY;
    }

    /// <summary>
    /// VB/Ruby の generateZLayerToolPath に対応。
    /// </summary>
    public NamedToolPathData? ToolPath_AddZ_IntoGroup(ProcessMethod pm, List<Guid> idGeomList, List<List<Guid>>? layeredIds = null)
    {
        // Empty input returns before the compensation state is reset or any object is created.
        if (idGeomList.Count == 0) return null;

        List<ListGuid> toolPathIdList_ZAdded = new();
        // The result object is given the list that the branches below fill with one ListGuid per
        // generated pass.
        var tp = new NamedToolPathData(pm.ToString(), _tool, _path, _refPlane, toolPathIdList_ZAdded);

        // 生成結果が null でなければ追加する
        void AddGenerated(ListGuid? generatedIds)
        {
            if (generatedIds != null)
            {
                toolPathIdList_ZAdded.Add(generatedIds);
            }
        }

        // Z ち込み生成の前に 1 回だけ、径補正リード付与の成立条件を整える
        PrepareRadiusCompLead(pm, idGeomList);

        // 8) 下穴／ポケットの Z ち込み
        if (pm == ProcessMethod.OffsetDir || pm == ProcessMethod.OffsetDirWithArc)
        {
            {
                // Only the first piece is cut at every Z step. The remaining pieces are cut once,
                // at ZEnd. Example: 3 steps and 3 pieces give 3 + 2 = 5 groups.
                List<Guid> idList = new List<Guid>() { idGeomList[0] };
                for (int i = 0; i < _path.GetZStepCount(); i++)
                    AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, idList, _path.GetZAtStep(i)));
            }
            for (int i = 1; i < idGeomList.Count; i++)
            {
                List<Guid> idList = new List<Guid>() { idGeomList[i] };
                AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, idList, _path.ZEnd));
            }
        }
        else if (pm == ProcessMethod.Pocket)
        {
            // All curves go through one call per step, so each step yields a single group, and
            // every piece in it gets its own in and out moves.
            for (int i = 0; i < _path.GetZStepCount(); i++)
                AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, idGeomList, _path.GetZAtStep(i)));
        }
        else if (pm == ProcessMethod.DirectMultiCurves)
        {
            // 各カーブを Z ち込み付きで厳密に分離して生成する (Ramp 等のマーカー保持のため1本ずつ処理)
            List<Guid> individualList = new List<Guid>();
            // Each curve is sent through its own call per step, so ramp pieces keep their own
            // group and marker. Example: 2 curves and 3 steps give 6 groups in curve-major order.
            for (int f = 0; f < idGeomList.Count; f++)
            {
                // The list is reused, which is only valid because
                // GenerateCAMGeom_FromCAM_WithZOffset is finished with it before the next Clear.
                individualList.Clear();
                individualList.Add(idGeomList[f]);
                for (int i = 0; i < _path.GetZStepCount(); i++)
                    AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, individualList, _path.GetZAtStep(i)));
            }
        }
        else if (pm == ProcessMethod.SolidRough)
        {
            // ソリッド荒取り：各層の曲線は自身の Z にあるため、Z ち込みなしで層ごとに生成する
            foreach (var layerIds in layeredIds!)
                AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, layerIds, 0));
        }
        else if (pm == ProcessMethod.PointDrill)
        {
            // 各点 × 半径拡大 → ヘリカル(分割下降) → 底面円(360°) の1本ずつ生成する
            bool helical = (_path.Method == ProcessMethod.PointDrill || _path.Method == ProcessMethod.AxisDrill)
                        && _path.ROffsetEnd > 1e-6;
            // Helical drilling needs the path method to be PointDrill or AxisDrill and ROffsetEnd
            // above 1e-6. Bad radius settings throw before any drill object is created.
            if (helical) ValidateHelicalDrillOrThrow();

            var individualList = new List<Guid>();
            for (int f = 0; f < idGeomList.Count; f++)
            {
                // Without the helix, each point is plunged at every Z step, the same way as
                // DirectMultiCurves.
                if (!helical)
                {
                    individualList.Clear();
                    individualList.Add(idGeomList[f]);
                    for (int i = 0; i < _path.GetZStepCount(); i++)
                        AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, individualList, _path.GetZAtStep(i)));
                    continue;
                }

                // The helix needs the point's world location. Anything that is not a Point object
                // throws rather than being skipped.
                var ptObj = _doc.Objects.Find(idGeomList[f]);
                if (ptObj?.Geometry is not Point ptGeom)
                    throw new ElvovexException("PointDrill(helical): ジオメトリが Point ではありません。");
                var ptWorld = ptGeom.Location;

                // For each orbit radius, a radius of about zero falls back to plain plunges.
                // Larger radii get helix chunks from top to bottom followed by one bottom circle.
                // Example: radii 0, 2, 4 give the plunges, then helix and circle at 2, then helix
                // and circle at 4.
                foreach (var rOrbit in EnumerateOrbitRadii())
                {
                    if (rOrbit <= 1e-6)
                    {
                        individualList.Clear();
                        individualList.Add(idGeomList[f]);
                        for (int i = 0; i < _path.GetZStepCount(); i++)
                            AddGenerated(GenerateCAMGeom_FromCAM_WithZOffset(pm, individualList, _path.GetZAtStep(i)));
                        continue;
                    }

                    foreach (var (zHi, zLo) in EnumerateHelixChunks(ptWorld))
                        AddGenerated(GenerateHelixChunk(ptWorld, rOrbit, zHi, zLo));

                    AddGenerated(GenerateBottomCircle(ptWorld, rOrbit));
                }
            }
        }
        else
        {
            // Any other method throws, but only after PrepareRadiusCompLead has run.
            throw new Exception("ZLayerToolPath: 未対応の加工種別");
        }

        // 7) インタートゥール・リトラクト
        // 生成済みのZ寄り線（グループ外の作図ジオメトリ）をToolpathの間に挿入する
        for (int i = toolPathIdList_ZAdded.Count - 2; i >= 0; i--)
        {
            // The loop runs from the second-to-last group down to the first, so inserting a
            // connector at i + 1 never shifts groups that have not been visited yet.
            var listA = toolPathIdList_ZAdded[i];
            var listB = toolPathIdList_ZAdded[i + 1];

            // The joint is between the last move of group A and the first move of group B.
            var lastA = listA.Last();
            var firstB = listB.First();

            // [Perf] 連続する要素が「下降リード A'->A」「上昇リード S->E」のとき、
            //        径補正中の A'→S のリンクラピッドで代用して A'-A と S-E を省略する
            {
                // An exit lead's retract rapid followed by the next approach's descend rapid can
                // be replaced by one direct move at cutting depth. That move runs from the
                // retract's start, the lead point A' at depth, to the descend's end, the next lead
                // point at depth, which saves the rise and drop to ZInnerRapid.
                if (_rCompApplies
                    && _path.LinkIfPossible
                    && _rCompRetractIds.Contains(lastA)
                    && _rCompDescendIds.Contains(firstB)
                )
                {
                    RhinoObject objRetract = _doc.Objects.Find(lastA);
                    RhinoObject objDescend = _doc.Objects.Find(firstB);
                    Point3d ptAPrimeCut = GetGeomStartPt(objRetract); // A' = リトラクトラピッド始点
                    Point3d ptSCut = GetGeomEndPt(objDescend);        // S  = 下降ラピッド終点
                    // The shortcut is taken only when its projection onto the work plane crosses
                    // none of the source curves. Otherwise the ordinary rapid below is used.
                    if (IsRadiusCompLinkSafe(ptAPrimeCut, ptSCut, idGeomList))
                    {
                        ObjectAttributes attrLink = objRetract.Attributes;
                        // Both vertical rapids are removed from their groups, and the link
                        // replaces them as a separate CUT group so it stays inside the compensated
                        // move.
                        listA.RemoveAt(listA.Count - 1); // リトラクト（Z 上昇）を除去
                        listB.RemoveAt(0);               // 下降リード A'-A を除去
                        Guid idAS = AddZLine(true, ptAPrimeCut, ptSCut, attrLink, "CUT", $"RCOMP LINK A'->A i={i}→{i + 1}");
                        toolPathIdList_ZAdded.Insert(i + 1, new ListGuid { idAS });
                        continue;
                    }
                }
            }

            // Ordinary joint: this connects the end of A to the start of B. Joints shorter than a
            // fixed tiny distance are skipped.
            RhinoObject objA = _doc.Objects.Find(lastA);
            Point3d endPt = GetGeomEndPt(objA);

            RhinoObject objB = _doc.Objects.Find(firstB);
            Point3d startPt = GetGeomStartPt(objB);

            // 同じ位置（ほぼ重複）ならスキップ
            if (endPt.DistanceTo(startPt) < 2.3283064365386963E-10)
                continue;

            // インタートゥールZRapidを生成
            Guid idInter_2_Z = AddZLine(true, endPt, startPt, objA.Attributes, "RPZ", $"RPZ_INTER i={i}→{i + 1}");
            // This straight RPZ connector is its own group between A and B. The generators start
            // and end groups with rapids at ZInnerRapid, so in that case it runs at that height.
            toolPathIdList_ZAdded.Insert(i + 1, new ListGuid { idInter_2_Z });
        }

        // If no method branch produced anything, no group is created and no outer rapids are
        // added.
        if (toolPathIdList_ZAdded.Count == 0) return null;

        // PZ7: スタート時 Z=ZOuterRapid
        {
            // The first move of the whole path is given a descent from ZOuterRapid, directly above
            // its start point, prepended to the first group.
            var toolp = toolPathIdList_ZAdded.First();
            var gi = _doc.Objects.Find(toolp.First());
            var ptS = GetGeomStartPt(gi); // Cut start point along the movement
            Point3d ptSZO = SetLocalZ(ptS, _path.ZOuterRapid);

            Guid idRapidZ7 = AddZLine(true, ptSZO, ptS, gi.Attributes, "RPZ", "RPZ1 OUTER START");
            toolp.Insert(0, idRapidZ7);
        }
        // PZ8: エンド時 Z=ZOuterRapid
        {
            // Likewise, the last move is given a rise to ZOuterRapid, appended to the last group.
            var toolp = toolPathIdList_ZAdded.Last();
            var gi = _doc.Objects.Find(toolp.Last());
            var ptE = GetGeomEndPt(gi); // Cut end point along the movement
            Point3d ptEZO = SetLocalZ(ptE, _path.ZOuterRapid);

            Guid idRapidZ8 = AddZLine(false, ptE, ptEZO, gi.Attributes, "RPZ", "RPZ1 OUTER END");
            toolp.Add(idRapidZ8);
        }

        // 一時的に作成したデバッグ点などもグループに含める
        var allGeoms = toolPathIdList_ZAdded.SelectMany(x => x).Concat(DebugIdList).ToList();

        // Everything generated, plus all debug dots, becomes one document group. Its index and the
        // flat ID list are stored on the result.
        tp.GroupIndex = _doc.Groups.Add(allGeoms);
        tp.GeometryIds = allGeoms;

        // The result is returned only when its ZLayers has entries. Otherwise null is returned,
        // although the group has already been added to the document.
        return (tp.ZLayers?.Count > 0) ? tp : null;
    }

    #region Helpers

    /// <summary>
    /// Gives a curve's start point or a point object's location. A null object or any other
    /// geometry type throws.
    /// </summary>
    public static Point3d GetGeomStartPt(RhinoObject obj)
    {
        if (obj == null) throw new ElvovexException("obj=null");
        if (obj.Geometry is Curve c) { return c.PointAtStart; }
        if (obj.Geometry is Point p) { return p.Location; }
        throw new ElvovexException("Unexpected geometry type");
    }

    /// <summary>
    /// Same as GetGeomStartPt, but gives the curve's end point. For a point object, start and end
    /// are the same location.
    /// </summary>
    public static Point3d GetGeomEndPt(RhinoObject obj)
    {
        if (obj == null) throw new ElvovexException("obj=null");
        if (obj.Geometry is Curve c) { return c.PointAtEnd; }
        if (obj.Geometry is Point p) { return p.Location; }
        throw new ElvovexException("Unexpected geometry type");
    }

    /// <summary>
    /// Handles the pieces in list order. Each piece is duplicated, shifted by aZoffset along the
    /// plane Z, and framed by in and out moves. A normal piece yields RPZ1, APZ1, the cut, APZ2,
    /// RPZ2, in travel order. A geometry type that does not match the method returns null, though
    /// objects for earlier pieces are already in the document.
    /// </summary>
    public ListGuid? GenerateCAMGeom_FromCAM_WithZOffset(ProcessMethod pm, List<Guid> cadGeomIds, double aZoffset, List<Guid>? createdObjectToGroup = null)
    {
        ListGuid resultIds = new();
        bool prevIsRamp = false;

        for (int i = 0; i < cadGeomIds.Count; i++)
        {
            // Open Polyline: In は最初の部品のみ、Out は最後の部品のみ行う
            bool doIn = (pm is ProcessMethod.OffsetDir or ProcessMethod.OffsetDirWithArc) ? (i == 0) : true;
            bool doOut = (pm is ProcessMethod.OffsetDir or ProcessMethod.OffsetDirWithArc) ? (i == cadGeomIds.Count - 1) : true;

            // Retrieve current geometry object to reconstruct Z
            RhinoObject gi = _doc.Objects.Find(cadGeomIds[i]);
            // A missing object is skipped without changing prevIsRamp.
            if (gi == null) continue;

            // GetString が返しうる null を "" に正規化（ランプ判定で NullReferenceException を防止）
            string oldElvovexType = CamGeomAttributes.GetTypeValue(gi.Attributes) ?? "";
            // Ramp pieces never get out moves, and any piece right after a ramp gets no in moves.
            // Example: Ramp, Ramp, Cut gives in on the first ramp, nothing on the second, and only
            // out on the cut.
            bool isRamp = oldElvovexType == "RAMP";

            if (isRamp)
            {
                doOut = false;
                // ランプは直前のランプと滑らかに接続するため、InのみでOutは行わない
                if (prevIsRamp) doIn = false;
            }
            else
            {
                if (prevIsRamp) doIn = false;
            }

            // Z方向の移動 (ワークローカルZ = +Z(上方)にaZoffset分移動)
            GeometryBase geo = gi.DuplicateGeometry();
            // Positive aZoffset moves the copy up the reference plane's Z axis. SolidRough passes
            // 0 because its layers already sit at their own heights.
            geo.Translate(aZoffset * _refPlane.ZAxis);

            Point? pt = geo as Point;
            Curve? crv = geo as Curve;

            Point3d sCut, eCut;
            // PointDrill accepts only points, and its cut start and end are the same location.
            // Every other method requires a curve.
            if (pm == ProcessMethod.PointDrill)
            {
                if (pt == null)
                {
                    RhUtils.Error("GenerateCAMGeom_FromCAM_WithZOffset: PointDrill なのに Point ではありません。");
                    return null;
                }
                sCut = eCut = pt.Location;
            }
            else
            {
                if (crv == null)
                {
                    RhUtils.Error("GenerateCAMGeom_FromCAM_WithZOffset: Curve ではありません。");
                    return null;
                }
                sCut = crv.PointAtStart;
                eCut = crv.PointAtEnd;
            }

            // A ramp enters with a single rapid straight down from ZInnerRapid to its start, with
            // no APZ approach segment.
            if (doIn)
            {
                if (isRamp)
                {
                    // ランプは切削開始時にXYに移動せず、直上から下降する
                    Guid idRapidRAMP = AddRapidToInnerZ(true, sCut, gi.Attributes, $"RPZ1-RAMP i={i} zofs={aZoffset}");
                    resultIds.Add(idRapidRAMP);
                    createdObjectToGroup?.Add(idRapidRAMP);
                }
                else
                {
                    // 先端径補正ありの PQ2(外周) かつ往復復路なら、ワーク近傍復路を省略して
                    // アプローチリード(下降 A→S) に置き換える
                    if (TryAddRadiusCompLeadApproach(i, aZoffset, gi, crv, sCut, resultIds, createdObjectToGroup))
                    {
                        // リード(A→S) を対リンクとして追加済み
                    }
                    else
                    {
                        // The approach height comes from CalcAprZPos applied to the start's local
                        // Z. The rapid reaches that height first, then the approach line goes down
                        // to the work, so the two are added in travel order even though they were
                        // created in reverse.
                        Point3d workPtIn = sCut;
                        double workPt_z = CPlaneTransform.WorldToLocal(_refPlane, sCut).Z;
                        Point3d aprPtIn = SetLocalZ(sCut, _path.CalcAprZPos(workPt_z));
                        Guid idAPZ_In = AddZLine(true, aprPtIn, workPtIn, gi.Attributes, "APZ", $"APZ1 i={i} zofs={aZoffset}");
                        Guid idRapidAPZ_In = AddRapidToInnerZ(true, aprPtIn, gi.Attributes, $"RPZ1 i={i} zofs={aZoffset}");

                        resultIds.Add(idRapidAPZ_In);
                        createdObjectToGroup?.Add(idRapidAPZ_In);
                        resultIds.Add(idAPZ_In);
                        createdObjectToGroup?.Add(idAPZ_In);
                    }
                }
            }

            {
                Guid idGeom;
                string type;
                // Curves keep the RAMP type if their source had it and are otherwise typed CUT.
                // Points are typed PT.
                if (crv != null)
                {
                    idGeom = _doc.Objects.AddCurve(crv);
                    type = isRamp ? "RAMP" : "CUT";
                }
                else
                {
                    idGeom = _doc.Objects.AddPoint(pt!.Location);
                    type = "PT";
                }
                CreatedIdList.Add(idGeom);

                // 属性の複製とタイプ付与
                RhinoObject o = _doc.Objects.Find(idGeom);
                // The copy takes a duplicate of the source's attributes, so markers and the
                // compensation side travel with it before the type is overwritten.
                o.Attributes = gi.Attributes.Duplicate();
                CamGeomAttributes.SetTypeValue(o.Attributes, type);

                // Marker(Helix/Circle)がある場合は、作成済みの Z再配置 Curve と同じだけ Z をシフト
                if (CamGeomAttributes.GetMarkerKind(o.Attributes) != null)
                    CamGeomAttributes.ShiftMarkerZ(o.Attributes, aZoffset);

                // The layer is created if missing, and CommitChanges writes the changed attributes
                // back to the document object.
                o.Attributes.LayerIndex = RhUtils.GetLayerIndex_ForceCreate(_doc, "ELVOVEX_TP_CALC");
                o.CommitChanges();
                resultIds.Add(idGeom);
                createdObjectToGroup?.Add(idGeom);

                {
                    // One debug text dot per piece marks its shifted start and records aZoffset.
                    var idCP = RhUtils.AddTextDot(_doc, sCut, $"CamGeom Start Z={aZoffset}", "ELVOVEX_TP_INFO");
                    DebugIdList.Add(idCP);
                    CreatedIdList.Add(idCP);
                    createdObjectToGroup?.Add(idCP);
                }
            }

            // Out moves mirror the in moves: an APZ2 line from the end up to the approach height,
            // then an RPZ2 rapid up to ZInnerRapid, unless an exit lead replaces them.
            if (doOut)
            {
                // 先端径補正ありの PQ2(外周) かつ往復往路なら、ワーク近傍往路を省略して
                // リトラクトリード(上昇 E→A) に置き換える
                if (TryAddRadiusCompLeadExit(i, aZoffset, gi, crv, eCut, resultIds, createdObjectToGroup))
                {
                    // リード(E→A, G40) を追加済み
                }
                else
                {
                    Point3d workPtOut = eCut;
                    double workPt_z = CPlaneTransform.WorldToLocal(_refPlane, eCut).Z;
                    Point3d aprPtOut = SetLocalZ(eCut, _path.CalcAprZPos(workPt_z));
                    Guid idAPZ_Out = AddZLine(false, workPtOut, aprPtOut, gi.Attributes, "APZ", $"APZ2 i={i} zofs={aZoffset}");
                    Guid idRapidAPZ_Out = AddRapidToInnerZ(false, aprPtOut, gi.Attributes, $"RPZ2 i={i} zofs={aZoffset}");

                    resultIds.Add(idAPZ_Out);
                    createdObjectToGroup?.Add(idAPZ_Out);
                    resultIds.Add(idRapidAPZ_Out);
                    createdObjectToGroup?.Add(idRapidAPZ_Out);
                }
            }

            // The ramp flag is carried only to the next piece found, which is what the in and out
            // rules above rely on.
            prevIsRamp = isRamp;
        }

        return resultIds;
    }

    /// <summary>
    /// PointDrill(helical) の入力検証。
    /// 開始半径は工具半径未満（中心の削り残し防止）、
    /// 半径拡大ステップは工具直径以下（拡大パス間の削り残し防止）。
    /// </summary>
    private void ValidateHelicalDrillOrThrow()
    {
        // Example: with Dia 10 the tool half-diameter is 5. ROffsetStart 5 throws, and a resolved
        // step of 12 throws because it exceeds the diameter of 10.
        double toolHalfDia = _tool.Dia / 2.0;
        if (_path.ROffsetStart >= toolHalfDia)
            throw new ElvovexException($"ヘリカルドリル: 開始半径(ROffsetStart={_path.ROffsetStart:F3})は工具半径({toolHalfDia:F3})より小さく設定してください（中心に削り残しが出ます）。");
        double rStep = _path.ResolveROffsetStep(_tool.Dia);
        if (rStep > _tool.Dia)
            throw new ElvovexException($"ヘリカルドリル: 半径拡大ステップ(ROffsetStep={_path.ROffsetStep:F3}→{rStep:F3})は工具直径({_tool.Dia:F3})以下にしてください（拡大パス間に削り残しが出ます）。");
    }

    /// <summary>オービット半径の等差列 (ROffsetStart … ROffsetEnd)</summary>
    private IEnumerable<double> EnumerateOrbitRadii()
    {
        // Gives radii from ROffsetStart in steps of the resolved step and always ends with
        // ROffsetEnd exactly. Example: start 1, step 3, end 7 gives 1, 4, 7, and end 8 gives 1, 4,
        // 7, 8.
        double rStart = _path.ROffsetStart;
        double rStep = _path.ResolveROffsetStep(_tool.Dia);
        double rFinal = _path.ROffsetEnd;

        // A step of about zero, or an end radius not above the start radius, gives only the final
        // radius.
        if (rStep <= 1e-6 || rFinal <= rStart)
        {
            yield return rFinal;
            yield break;
        }
        for (double r = rStart; r < rFinal - 1e-9; r += rStep)
            yield return r;
        yield return rFinal;
    }

    /// <summary>ヘリカルの z 分割チャンク列 (zHi, zLo) — 上から順。ZStep で分割、ZStep=0 は一括</summary>
    private IEnumerable<(double zHi, double zLo)> EnumerateHelixChunks(Point3d ptWorld)
    {
        // The depth range is measured from the point's own local Z. Example: point at Z 0, ZStart
        // 0, ZEnd -5 and ZStep 2 give (0,-2), (-2,-4), (-4,-5). If the top is not above the
        // bottom, nothing is yielded.
        Point3d ptLocal = CPlaneTransform.WorldToLocal(_refPlane, ptWorld);
        double zTop = ptLocal.Z + _path.ZStart;
        double zBot = ptLocal.Z + _path.ZEnd;
        // A ZStep of zero or less gives the whole range as a single chunk.
        if (_path.ZStep <= 1e-9)
        {
            yield return (zTop, zBot);
            yield break;
        }
        for (double zHi = zTop; zHi > zBot + 1e-9; )
        {
            double zLo = Math.Max(zHi - _path.ZStep, zBot);
            yield return (zHi, zLo);
            zHi = zLo;
        }
    }

    /// <summary>
    /// ヘリカルチャンク生成: 下降ラピッド / ヘリカル切削 (表示は折れ線、形状はマーカーで保持) / 上昇ラピッド。
    /// </summary>
    private ListGuid GenerateHelixChunk(Point3d ptWorld, double rOrbit, double zHi, double zLo)
    {
        // The chunk is one descend rapid at angle 0, the helix curve, then one retract rapid at
        // the helix end. It uses fresh, empty attributes rather than source attributes.
        var resultIds = new ListGuid();
        var ptLocal = CPlaneTransform.WorldToLocal(_refPlane, ptWorld);
        double cx = ptLocal.X;
        double cy = ptLocal.Y;
        var dir = GeomToAxisPosList25D.OrbitDirFromEdgeUpcut(_path.EdgeUpcut, insideCut: true);
        // HelicalRetractTurns is clamped to at least 1.
        int nQuarters = Math.Max(_path.HelicalRetractTurns, 1);
        // When ZStep is zero, the chunk's own depth is used instead.
        double zStep = _path.ZStep > 1e-9 ? _path.ZStep : zHi - zLo;
        // refZ is the depth per full turn. For example, ZStep 2 with HelicalRetractTurns 1 gives
        // refZ 2, and with HelicalRetractTurns 2 it gives refZ 1.
        double refZ = zStep / nQuarters;
        // The number of quarter turns is rounded up and is at least 1. Example: refZ 2 and chunk
        // depth 2 give 4 quarters, one full turn; a last chunk 1 deep gives 2 quarters.
        int n = Math.Max((int)Math.Ceiling((zHi - zLo) / refZ * 4.0), 1);

        var attr = new ObjectAttributes();

        // ENTER: 始点 (x+r, y, zHi) へ直上から下降
        {
            // The helix starts on the local +X side of the centre, at the chunk top.
            var ptEnterWorld = CPlaneTransform.LocalToWorld(_refPlane, new Point3d(cx + rOrbit, cy, zHi));
            resultIds.Add(AddRapidToInnerZ(true, ptEnterWorld, attr, $"HELIX ENTER r={rOrbit:F3} z={zHi:F3}"));
        }

        // Helix chunk: ヘリカルカーブ (折れ線近似)
        {
            // The polyline is only for display. The marker keeps the exact centre, radius,
            // direction, Z range and quarter count, which all have to agree with the polyline.
            var crv = BuildHelixDisplayWorld(cx, cy, rOrbit, zHi, zLo, dir, n);
            resultIds.Add(AddMarkedCutCurve(crv, attr, a => CamGeomAttributes.SetMarkerHelix(a, new CamGeomAttributes.HelixMarker
            {
                Cx = cx, Cy = cy, R = rOrbit, Dir = dir, ZTop = zHi, ZBot = zLo, NQuarters = n
            })));
        }

        // EXIT: 終端から直上へ上昇
        {
            // The end angle matches the last polyline point. Example: n=4 returns to angle 0,
            // while n=2 ends at π, the point (cx−r, cy), counter-clockwise for G03 and clockwise
            // otherwise.
            double endAngle = (dir == CamGeomAttributes.GCodeType.G03 ? 1.0 : -1.0) * (Math.PI / 2.0) * n;
            var ptExitWorld = CPlaneTransform.LocalToWorld(_refPlane, new Point3d(cx + rOrbit * Math.Cos(endAngle), cy + rOrbit * Math.Sin(endAngle), zLo));
            resultIds.Add(AddRapidToInnerZ(false, ptExitWorld, attr, $"HELIX EXIT r={rOrbit:F3} z={zLo:F3}"));
        }
        return resultIds;
    }

    /// <summary>底面円: 投入点(x+r,y) へ下降 → 360° 円 → 投入点から上昇</summary>
    private ListGuid GenerateBottomCircle(Point3d ptWorld, double rOrbit)
    {
        // The circle sits at ZEnd measured from the point's local Z, the same bottom used by the
        // last helix chunk.
        var resultIds = new ListGuid();
        var ptLocal = CPlaneTransform.WorldToLocal(_refPlane, ptWorld);
        double cx = ptLocal.X;
        double cy = ptLocal.Y;
        double zBot = ptLocal.Z + _path.ZEnd;
        var dir = GeomToAxisPosList25D.OrbitDirFromEdgeUpcut(_path.EdgeUpcut, insideCut: true);

        var attr = new ObjectAttributes();

        // 投入点 (x+r, y, zBot) へ直上から下降
        {
            // Entry is at angle 0 on the circle, directly at the bottom depth.
            var ptEnterWorld = CPlaneTransform.LocalToWorld(_refPlane, new Point3d(cx + rOrbit, cy, zBot));
            resultIds.Add(AddRapidToInnerZ(true, ptEnterWorld, attr, $"BCIRCLE ENTER r={rOrbit:F3}"));
        }

        // 底面円 360°
        {
            // This is a 24-segment polyline for display, with a circle marker carrying the exact
            // parameters.
            var crv = BuildCircleDisplayWorld(cx, cy, rOrbit, zBot);
            resultIds.Add(AddMarkedCutCurve(crv, attr, a => CamGeomAttributes.SetMarkerCircle(a, new CamGeomAttributes.CircleMarker
            {
                Cx = cx, Cy = cy, R = rOrbit, Dir = dir, Z = zBot
            })));
        }

        // 投入点 (x+r, y, zBot) から直上へ上昇
        {
            // A full circle ends where it began, so the exit rapid rises from the entry point.
            var ptEnterWorld = CPlaneTransform.LocalToWorld(_refPlane, new Point3d(cx + rOrbit, cy, zBot));
            resultIds.Add(AddRapidToInnerZ(false, ptEnterWorld, attr, $"BCIRCLE EXIT r={rOrbit:F3}"));
        }
        return resultIds;
    }

    /// <summary>ワールド点のローカル Z を置き換えてワールドへ戻す</summary>
    private Point3d SetLocalZ(Point3d worldPt, double localZ)
    {
        // Example: with WorldXY, (3,4,-2) and localZ 5 give (3,4,5). With a tilted plane, only the
        // coordinate along the plane's normal changes.
        Point3d ptLocal = CPlaneTransform.WorldToLocal(_refPlane, worldPt);
        Point3d ptLocal2 = new Point3d(ptLocal.X, ptLocal.Y, localZ);
        return CPlaneTransform.LocalToWorld(_refPlane, ptLocal2);
    }

    /// <summary>座標計算方向を合わせる為に、生成をここに集約</summary>
    private Guid AddZLine(bool isIn, Point3d ptStart, Point3d ptEnd, ObjectAttributes srcAttr, string elvovexTypeValue, string debugStr)
    {
        // Every Z line created here is typed, coloured and put on the calculation layer. It throws
        // if the new object cannot be found right after being added.
        Guid idInter_2_Z = _doc.Objects.AddLine(new Line(ptStart, ptEnd));
        RhinoObject o = _doc.Objects.Find(idInter_2_Z);
        if (o == null)
        {
            throw new ElvovexException($"Z方向の2点の接続ができません({ptStart})-({ptEnd})");
        }

        CreatedIdList.Add(idInter_2_Z);
        o.Attributes = srcAttr.Duplicate();
        // K06 StdOffsetカーブを複製した属性からRampマーカー(ELVOVEX_OFS_TYPE等)を必ず除去し、
        // AZ/RAMP生成経路は独立させる（複製のまま残ると往路/復路が#Marker誤認される）
        CamGeomAttributes.ClearMarker(o.Attributes);
        CamGeomAttributes.SetDebugInfo(o.Attributes, $"CAMGeom:AddZLine:{(isIn ? "IN" : "OUT")}:{debugStr}");
        CamGeomAttributes.SetTypeValue(o.Attributes, elvovexTypeValue);
        o.Attributes.LayerIndex = RhUtils.GetLayerIndex_ForceCreate(_doc, "ELVOVEX_TP_CALC");
        o.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
        // In moves are drawn AliceBlue and out moves DeepPink.
        o.Attributes.ObjectColor = isIn ? Color.AliceBlue : Color.DeepPink;
        o.CommitChanges();

        return idInter_2_Z;
    }

    /// <summary>in/outともにInnerRapidで生成</summary>
    private Guid AddRapidToInnerZ(bool isEnter, Point3d workPt, ObjectAttributes attr, string debugStr)
    {
        // The rapid height is ZInnerRapid in local Z. Enter runs from that height down to the work
        // point, and exit runs from the work point up.
        var apPt = SetLocalZ(workPt, _path.ZInnerRapid);
        return isEnter
            ? AddZLine(true, apPt, workPt, attr, "RPZ", debugStr)
            : AddZLine(false, workPt, apPt, attr, "RPZ", debugStr);
    }

    /// <summary>ワールド座標の折れ線 ZLine(ヘリカル/底面円用) + 属性複製の共通処理</summary>
    private Guid AddMarkedCutCurve(Rhino.Geometry.Curve crv, ObjectAttributes attr, Action<ObjectAttributes> setMarker)
    {
        // Used by helix and circle cuts: the curve is typed CUT, setMarker adds the geometry
        // marker, and the result goes to the calculation layer.
        Guid idCurve = _doc.Objects.AddCurve(crv);
        CreatedIdList.Add(idCurve);
        RhinoObject o = _doc.Objects.Find(idCurve);
        o.Attributes = attr.Duplicate();
        CamGeomAttributes.SetTypeValue(o.Attributes, "CUT");
        setMarker(o.Attributes);
        o.Attributes.LayerIndex = RhUtils.GetLayerIndex_ForceCreate(_doc, "ELVOVEX_TP_CALC");
        o.CommitChanges();
        return idCurve;
    }

    /// <summary>ヘリカル軌跡を折れ線カーブにして返す</summary>
    private Curve BuildHelixDisplayWorld(double cx, double cy, double r, double zHi, double zLo, CamGeomAttributes.GCodeType dir, int nQuarters)
    {
        // G03 sweeps toward positive angles and any other direction toward negative angles, while
        // Z drops linearly from zHi to zLo.
        double sign = dir == CamGeomAttributes.GCodeType.G03 ? 1.0 : -1.0;
        // There are six segments per quarter turn, so n=4 gives 24 segments and 25 points.
        int segCount = Math.Max(nQuarters * 6, 1);
        var pts = new List<Point3d>(segCount + 1);
        for (int k = 0; k <= segCount; k++)
        {
            double t = (double)k / segCount;
            double angle = sign * (Math.PI / 2.0) * nQuarters * t;
            double z = zHi - (zHi - zLo) * t;
            pts.Add(CPlaneTransform.LocalToWorld(_refPlane, new Point3d(cx + r * Math.Cos(angle), cy + r * Math.Sin(angle), z)));
        }
        return new PolylineCurve(pts);
    }

    /// <summary>底面円を 24 分割の折れ線カーブにして返す</summary>
    private Curve BuildCircleDisplayWorld(double cx, double cy, double r, double z)
    {
        // Points run from angle 0 to 2π, so the first and last of the 25 points coincide and the
        // polyline is closed in shape.
        var pts = new List<Point3d>(25);
        for (int k = 0; k <= 24; k++)
        {
            double angle = 2.0 * Math.PI * k / 24.0;
            pts.Add(CPlaneTransform.LocalToWorld(_refPlane, new Point3d(cx + r * Math.Cos(angle), cy + r * Math.Sin(angle), z)));
        }
        return new PolylineCurve(pts);
    }
    #endregion

    #region 先端径補正(G41/G42)ありの P3-1 立ち上げリード

    // ----- 先端径補正(G41/G42)ありの P3-1 立ち上げリード -----

    /// <summary>
    /// Z 方向インサートの生成ループに入る前に、PZ1/PZ2（往復復路／往路）向けの
    /// リード線生成要否を判定し、必要なパラメータを準備する。
    /// </summary>
    private void PrepareRadiusCompLead(ProcessMethod pm, List<Guid> idGeomList)
    {
        // All compensation state is reset on every call, so a previous run's IDs never match this
        // run's joints.
        _rCompApplies = false;
        _rCompDNum = 0;
        _rCompUseArcRadius = false;
        _rCompDescendIds.Clear();
        _rCompRetractIds.Clear();

        // 対象は OffsetDir 系の PZ1/PZ2 だけ
        if (pm != ProcessMethod.OffsetDir && pm != ProcessMethod.OffsetDirWithArc)
            return;

        // D1=0 なら従来挙動（立ち上げリードは D1>0 の時のみ意味を持つ）
        string fixDStr = (_tool.FixD ?? "").Trim();
        // Leads apply only for OffsetDir methods and a FixD that parses to a positive integer.
        // Example: " 3 " gives D3, while "0", "" or "abc" keep leads off.
        if (!int.TryParse(fixDStr, out var dNum) || dNum <= 0)
            return;

        _rCompDNum = dNum;
        _rCompUseArcRadius = _path.HasLeadArc; // K15=1 → 円弧部の半径
        _rCompApplies = true;
    }

    /// <summary>
    /// Attr から径補正の向き(41/42)を読み取り、リードの距離を返す
    /// （向きが取得できない場合は false）。
    /// </summary>
    private bool TryGetRadiusCompLeadParams(
        ObjectAttributes attr, Curve crv, bool useLastSegment, out string side, out double dist)
    {
        // Only the attribute values "41" and "42" enable a lead. Anything else, including a
        // missing value, leaves the normal approach in place.
        side = CamGeomAttributes.GetRadiusCompSide(attr) ?? "";
        dist = 0;
        if (side != "41" && side != "42") return false;

        double rRef = _tool.Dia;
        if (_rCompUseArcRadius && TryGetSegmentArcRadius(crv, useLastSegment, out var rArc))
            rRef = rArc;

        // The lead length is ArcA_Coef percent of the reference size. Example: Dia 10 and
        // ArcA_Coef 50 give 5, and an arc radius of 4 with ArcA_Coef 50 gives 2.
        dist = (_path.ArcA_Coef / 100.0) * rRef;
        return true;
    }

    private static bool TryGetSegmentArcRadius(Curve crv, bool useLast, out double radius)
    {
        // For a PolyCurve only the first or last segment is tested. Any other curve is tested
        // whole, and it must fit an arc within 1e-6 with a radius above 1e-9.
        radius = 0;
        Curve? seg = crv;
        if (crv is PolyCurve pc && pc.SegmentCount > 0)
            seg = pc.SegmentCurve(useLast ? pc.SegmentCount - 1 : 0);

        if (seg != null && seg.TryGetArc(out var arc, 1e-6))
        {
            radius = arc.Radius;
            return radius > 1e-9;
        }
        return false;
    }

    /// <summary>
    /// 外周ループの「アプローチ点 A → 切削始点 S」間に
    /// 「A への Z ラピッド下降 RPZ1-RCOMP」と「X-Y リード線 A→S (G41/G42 + D番号)」を追加する。
    /// </summary>
    private bool TryAddRadiusCompLeadApproach(
        int i, double aZoffset, RhinoObject cadObj, Curve? camCurveZ,
        Point3d sWorld, ListGuid resultIds, List<Guid>? createdObjectToGroup)
    {
        // Returns false, meaning the caller builds the normal approach, when leads are off, the
        // copy is not a curve, the side is missing, or no lead point can be computed.
        if (!_rCompApplies || camCurveZ is null) return false;
        if (!TryGetRadiusCompLeadParams(cadObj.Attributes, camCurveZ, useLastSegment: false,
                                        out var side, out var dist))
            return false;

        // The start tangent is moved into local coordinates so the lead point is worked out in the
        // plane's XY frame.
        var sLocal = CPlaneTransform.WorldToLocal(_refPlane, sWorld);
        var tangent = camCurveZ.TangentAtStart;
        tangent.Transform(CPlaneTransform.GetWorldToLocalTransform(_refPlane));

        if (!GeomToAxisPosList25D.TryComputeRadiusCompLeadPoint(sLocal, tangent, side, dist,
                                                               out var aLocal))
            return false;

        var aWorld = CPlaneTransform.LocalToWorld(_refPlane, aLocal);

        // 下降ラピッド：ワーク内位置(ZInnerRapid)からアプローチ点 A へ下ろす
        var idDescend = AddRapidToInnerZ(true, aWorld, cadObj.Attributes, $"RPZ1-RCOMP i={i} zofs={aZoffset}");
        // The descend rapid's ID is recorded so the link step can recognise this group's first
        // move.
        _rCompDescendIds.Add(idDescend);
        resultIds.Add(idDescend);
        createdObjectToGroup?.Add(idDescend);

        // リード線 A → S（X-Y 上に、Z の追加等は行わず）
        var argStr = side == "41" ? "G41" : "G42";
        // The lead A→S carries the compensation command and D number, and stays typed CUT so it is
        // emitted as a feed move.
        var idLead = AddLeadLine(true, aWorld, sWorld, cadObj.Attributes, "CUT",
                                 $"{argStr} D{_rCompDNum}", $"RCOMP LEAD A->S ({argStr}) i={i}");
        resultIds.Add(idLead);
        createdObjectToGroup?.Add(idLead);

        return true;
    }

    /// <summary>
    /// 往復往路(PZ2)の終端の外側に「X-Y リード線 LEAD-E→A (G40、Z の追加等は行わない)
    /// → 上昇ラピッド RPZ2-RCOMP」を追加する。
    /// </summary>
    private bool TryAddRadiusCompLeadExit(
        int i, double aZoffset, RhinoObject cadObj, Curve? camCurveZ,
        Point3d eWorld, ListGuid resultIds, List<Guid>? createdObjectToGroup)
    {
        // Mirrors the approach lead at the curve end, using the end tangent and the last segment
        // for the arc radius.
        if (!_rCompApplies || camCurveZ is null) return false;
        if (!TryGetRadiusCompLeadParams(cadObj.Attributes, camCurveZ, useLastSegment: true,
                                        out var side, out var dist))
            return false;

        var eLocal = CPlaneTransform.WorldToLocal(_refPlane, eWorld);
        var tangent = camCurveZ.TangentAtEnd;
        tangent.Transform(CPlaneTransform.GetWorldToLocalTransform(_refPlane));

        if (!GeomToAxisPosList25D.TryComputeRadiusCompLeadPoint(eLocal, tangent, side, dist,
                                                               out var aLocal))
            return false;

        var aWorld = CPlaneTransform.LocalToWorld(_refPlane, aLocal);

        // リード線 E → A（X-Y 上に、G40 で補正解除）。
        var idLead = AddLeadLine(false, eWorld, aWorld, cadObj.Attributes, "CUT", "G40",
                                 $"RCOMP LEAD E->A (exit,G40) i={i}");
        resultIds.Add(idLead);
        createdObjectToGroup?.Add(idLead);

        // 上昇ラピッド：位置 A からワーク内位置(ZInnerRapid)まで上げる
        var idRapid = AddRapidToInnerZ(false, aWorld, cadObj.Attributes, $"RPZ2-RCOMP i={i} zofs={aZoffset}");
        // The retract rapid's ID is recorded so the link step can recognise this group's last
        // move.
        _rCompRetractIds.Add(idRapid);
        resultIds.Add(idRapid);
        createdObjectToGroup?.Add(idRapid);

        return true;
    }

    /// <summary>
    /// リンクラピッド「A'(リトラクトラピッドの上端) → S(下降ラピッドの下端)」
    /// が同一ワーク平面(XY)上で他の切削パス(全 idGeomList)と干渉しないことを検証する。
    /// </summary>
    private bool IsRadiusCompLinkSafe(Point3d aPrimeCut, Point3d aNextCut, List<Guid> idGeomList)
    {
        // The check works in local coordinates. A link shorter than 1e-6 in XY counts as safe
        // without testing for intersections.
        var aL = CPlaneTransform.WorldToLocal(_refPlane, aPrimeCut);
        var sL = CPlaneTransform.WorldToLocal(_refPlane, aNextCut);
        double dx = aL.X - sL.X, dy = aL.Y - sL.Y;
        // 実質的なリンク長が 0 の場合は成立とみなす
        if (Math.Sqrt(dx * dx + dy * dy) < 1e-6) return true;

        var lineCrv = new LineCurve(aPrimeCut, aNextCut);
        // The link and every source curve are projected onto the reference plane. A failed
        // projection counts as unsafe, and non-curve objects are ignored.
        var lineXY = Curve.ProjectToPlane(lineCrv, _refPlane);
        if (lineXY == null) return false;
        // Uses the model's absolute tolerance, or 1e-6 when that is not positive, both for the
        // intersection and for overlaps.
        double tol = _doc.ModelAbsoluteTolerance > 0 ? _doc.ModelAbsoluteTolerance : 1e-6;

        foreach (var id in idGeomList)
        {
            var o = _doc.Objects.Find(id);
            if (o?.Geometry is not Curve it) continue;
            var itXY = Curve.ProjectToPlane(it, _refPlane);
            if (itXY == null) return false;
            var x = Intersection.CurveCurve(lineXY, itXY, tol, tol);
            // Any intersection or overlap with any source curve rejects the link.
            if (x != null && x.Count > 0) return false;
        }
        return true;
    }

    /// <summary>
    /// リード線を新規に生成する。
    /// 属性タイプは "CUT" とし、Z の追加等は行わない。
    /// </summary>
    private Guid AddLeadLine(bool isIn, Point3d ptStart, Point3d ptEnd, ObjectAttributes srcAttr,
                              string elvovexTypeValue, string cmd, string debugStr)
    {
        // Same pattern as AddZLine, but a non-empty cmd is stored on the line so the compensation
        // on or off command is output with it.
        Guid idLine = _doc.Objects.AddLine(new Line(ptStart, ptEnd));
        RhinoObject? o = _doc.Objects.Find(idLine);
        if (o is null)
            throw new ElvovexException($"径補正立ち上げ線の生成に失敗({ptStart})-({ptEnd})");

        CreatedIdList.Add(idLine);
        o.Attributes = srcAttr.Duplicate();
        // K06 複製による Ramp マーカー残留を除去（AZ と CUT 経路を独立させる）
        CamGeomAttributes.ClearMarker(o.Attributes);
        CamGeomAttributes.SetDebugInfo(o.Attributes, $"CAMGeom:AddLeadLine:{(isIn ? "IN" : "OUT")}:{debugStr}");
        CamGeomAttributes.SetTypeValue(o.Attributes, elvovexTypeValue);
        if (!string.IsNullOrEmpty(cmd))
            CamGeomAttributes.SetCmd(o.Attributes, cmd); // リードの補正オン/オフを出力させる
        o.Attributes.LayerIndex = RhUtils.GetLayerIndex_ForceCreate(_doc, "ELVOVEX_TP_CALC");
        o.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
        // In leads are drawn Cyan and out leads Orange, which keeps them apart from the Z lines'
        // colours.
        o.Attributes.ObjectColor = isIn ? Color.Cyan : Color.Orange;
        o.CommitChanges();

        return idLine;
    }

    #endregion
}
