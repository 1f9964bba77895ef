/*
 * Builds a pocket toolpath from one planar closed outer curve and any number of island curves. The
 * outer curve is turned counter-clockwise and the islands clockwise against an indexed reference
 * plane, and all of them are moved into that plane's local frame, flattened if needed, and offset
 * repeatedly through CVPolyline. The resulting contours are ordered by a containment tree, so
 * nested loops are emitted before the loop that holds them, and each new loop starts near the end
 * of the previous one. The curves are then mapped back to world and added to one group. In dialog
 * mode the user sets parameters with a live preview; during CreateCamPath execution they come from
 * the current path and tool, and linking, approach ramps and result ids are also produced.
 * RunCommandCore must set _prec, _doc and _planarTolerance before any picking, because the
 * selection filters and PrepareLoopCurve read them.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;

namespace IxneRa
{
    [CommandStyle(Style.ScriptRunner)]
    public class CmdPocket : Command
    {
        /// <summary>
        /// Rhino constructs the command object, and Instance keeps a reference to the most recently
        /// constructed one.
        /// </summary>
        public CmdPocket()
        {
            Instance = this;
        }

        public static CmdPocket Instance { get; private set; }

        public override string EnglishName => "ElvovexPocket";

        /// <summary>
        /// Set at the start of every run from the current path's precision, or to the default when
        /// no path is current; PrepareLoopCurve passes it to CurveConvert.ToArcsAndLines.
        /// </summary>
        private PrecisionParams _prec;
        private RhinoDoc _doc;

        // 平面判定に使う許容誤差。
        // CurveConvert.ResolvePlanarDeviation() で解決した値を保持する。
        private double _planarTolerance = 0.01;

        /// <summary>
        /// Runs the work through ElvovexSafe.Cmd with the command name. RunCommandCore is internal,
        /// so other code in the assembly can call it without that wrapper.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) => ElvovexSafe.Cmd(
            EnglishName, () => RunCommandCore(doc, mode));

        internal Result RunCommandCore(RhinoDoc doc, RunMode mode)
        {
            // False while the plugin is executing CreateCamPath. In that case no prompts appear,
            // parameters come from path and tool data, and only that mode does linking, ramps and
            // output id recording.
            bool bShowDlg = !IxneRaPlugin.Instance.ExecutingCreateCamPath;

            // IsPlanarClosedCurve の平面判定と PrepareLoopCurve の曲線変換で使う
            // 誤差・ドキュメント参照を取得
            PathData currentPath_ = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            _prec = currentPath_?.PathPrec ?? default(PrecisionParams);
            _doc = doc;
            // Must run before the GetObject filters below, because IsPlanarClosedCurve and the
            // island filter both read _planarTolerance.
            _planarTolerance = CurveConvert.ResolvePlanarDeviation(_prec, doc);

            // Falls back to world XY when no path is current; it fails only when the indexed plane
            // cannot be resolved.
            if (!TryGetReferencePlane(doc, out Plane refPlane))
            {
                return Result.Failure;// 割出平面の解決に失敗
            }

            Curve outerCurve = null;

            // 1. 外側の曲線を選択
            GetObject goOuter = new GetObject();
            goOuter.SetCommandPrompt("外側のポケット加工曲線を選択");
            goOuter.GeometryFilter = ObjectType.Curve;
            // Open or non-planar curves are rejected while picking, so the later steps can assume
            // a planar closed curve.
            goOuter.SetCustomGeometryFilter(IsPlanarClosedCurve);

            if (goOuter.Get() != GetResult.Object)
                return Result.Cancel;
            Curve rawOuter = goOuter.Object(0).Curve();

            // The outer loop is forced counter-clockwise relative to refPlane. Null means its
            // orientation could not be determined in that plane.
            outerCurve = PrepareLoopCurve(rawOuter, refPlane, CurveOrientation.CounterClockwise);
            if (outerCurve == null)
            {
                RhinoApp.WriteLine("選択された外側曲線は閉曲線ではありません。");
                return Result.Failure;
            }

            // 2. 内側の島となる曲線を複数選択
            GetObject goInner = new GetObject();

            goInner.SetCommandPrompt("内側の島となる曲線を選択(複数可能・グループ可) (Enterで終了します)");
            goInner.GeometryFilter = ObjectType.Curve;
            goInner.GroupSelect = true; // グループ選択を有効にする
            // An island must pass the same closed-planar test and also lie in a plane whose normal
            // is parallel or antiparallel to refPlane's normal. IsParallelTo returns 1 or -1 for
            // these, and 0 otherwise. The curve is non-null here because IsPlanarClosedCurve has
            // already returned false for non-curves.
            goInner.SetCustomGeometryFilter((rhObj, geo, compIndex) =>
               {
                   Curve curve = geo as Curve;
                   if (!IsPlanarClosedCurve(rhObj, geo, compIndex))
                       return false;
                   return curve.TryGetPlane(out Plane p, _planarTolerance) && p.Normal.IsParallelTo(refPlane.Normal, 0.001) != 0;
               });


            List<Curve> innerCCurves = new List<Curve>();
            // Clears whatever selection is left from the outer pick before the island prompt
            // starts.
            doc.Objects.UnselectAll();
            doc.Views.Redraw();

            // 最大回数を指定しないことで、Enterキーが押されるまで複数選択可能になる
            GetResult resInner = goInner.GetMultiple(0, 0);

            if (resInner == GetResult.Object)
            {
                foreach (var objRef in goInner.Objects())
                {
                    // Islands are forced clockwise, the opposite of the outer loop. An island
                    // whose orientation is undefined is skipped and the run continues.
                    Curve cur = PrepareLoopCurve(objRef.Curve(), refPlane, CurveOrientation.Clockwise);
                    if (cur == null)
                    {
                        RhinoApp.WriteLine("内側曲線の向きが判定できないためスキップします。");
                        continue;
                    }
                    innerCCurves.Add(cur);
                }
            }

            // 傾斜平面であっても閉曲線を局所座標へ変換し、平面外のずれがあれば平面へ射影する。
            Curve localOuter = CPlaneTransform.WorldToLocal(refPlane, outerCurve);
            List<Curve> localIslands = new List<Curve>();
            foreach (Curve ic in innerCCurves)
                localIslands.Add(CPlaneTransform.WorldToLocal(refPlane, ic));

            // zConst is always set to the local Z of the outer curve's centroid, whether or not
            // the curves turn out non-planar.
            if (IsLocalNonPlanar(localOuter, localIslands, out double zConst))
            {
                // Without the dialog, flattening is automatic. With it, pressing Enter keeps Yes,
                // choosing No skips flattening, and Cancel aborts the command.
                bool doFlatten = true;
                if (bShowDlg)
                {
                    GetOption goFlat = new GetOption();
                    goFlat.SetCommandPrompt("選択曲線に平面外のずれがあります。平面に強制射影しますか?");
                    goFlat.AcceptNothing(true);
                    int optYes = goFlat.AddOption("Yes");
                    goFlat.AddOption("No");
                    GetResult resFlat = goFlat.Get();
                    if (resFlat == GetResult.Cancel)
                        return Result.Cancel;
                    if (resFlat == GetResult.Option)
                        doFlatten = (goFlat.OptionIndex() == optYes);
                }
                if (doFlatten)
                {
                    // Projects the local curves in place onto Z = zConst, so the same objects feed
                    // both the preview and the final generation.
                    FlattenLocalCurvesToZ(localOuter, localIslands, zConst);
                    string planeName = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem()?.EffectiveIndexedPlaneName?.Trim() ?? "";
                    string planeLabel = string.IsNullOrEmpty(planeName) ? "ワールドXY" : planeName;
                    RhinoApp.WriteLine($"{planeLabel} の平面に投影し、Z={zConst:F4} に揃えました。");
                }
            }

            // In dialog mode the Tolerance option can replace this value. Otherwise the path
            // precision resolved below replaces it.
            double weldTol = doc.ModelAbsoluteTolerance;  // オフセット生成・ランプ作成に使う許容差
            double distance = 0.0;
            double initial_gap = 0.0;
            int count = 0;
            bool doUpcut = false;
            // ダイアログを出さない場合は、パス・工具の設定から
            // ここでパラメータを算出
            if (!bShowDlg)
            {
                ToolData currentTool_ = IxneRaPlugin.Instance.CamProperty.Tools.GetCurrentItem();
                PathData currentPath = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();

                // ポケット荒取りタブの設定（外周/内周ギャップ・刻み幅・最大回数）から求める。
                var offsetParams = currentPath.PocketRough.ComputePocketOffsetParams(currentTool_.Dia);
                distance = offsetParams.OffsetDistance;
                initial_gap = offsetParams.InitialGap;
                count = offsetParams.OffsetCount;
                var resolvedTol = CurveConvert.Resolve(currentPath.PathPrec, doc);
                weldTol = resolvedTol.Item1;
            }

            // カスタムコンジットの定義
            OffsetPreviewConduit previewConduit = new OffsetPreviewConduit();
            try
            {
                // 2. パラメータ入力とプレビューのループ
                if (bShowDlg)
                {
                    var settings = IxneRaPlugin.Instance.Settings;
                    const string kDistKey = "ElvovexPocket_OffsetDistance";
                    const string kGapKey = "ElvovexPocket_InitialGap";
                    const string kCountKey = "ElvovexPocket_OffsetCount";

                    // 2. 値を読み込む (GetDouble の 2 番目の引数が、設定がない場合のデフォルト値になります)
                    distance = settings.GetDouble(kDistKey, 5.0);
                    initial_gap = settings.GetDouble(kGapKey, 0.5);
                    count = settings.GetInteger(kCountKey, 1);
                    previewConduit.Enabled = true;
                    OptionInteger optCount = new OptionInteger(count);
                    OptionDouble optDist = new OptionDouble(distance);
                    OptionDouble optGap = new OptionDouble(initial_gap);
                    OptionDouble optTol = new OptionDouble(weldTol);

                    // ON/OFF切り替え用のトグルオプション
                    OptionToggle optPreview = new OptionToggle(true, "Off", "On");

                    // Each pass rebuilds the prompt and, when preview is on, regenerates the
                    // preview. Option changes are copied into the working variables, Enter leaves
                    // the loop, and Cancel returns.
                    while (true)
                    {
                        // 再表示のたびに新しく GetOption を生成して状態を更新する
                        GetOption go = new GetOption();
                        go.SetCommandPrompt("パラメータを入力してください (Enterで決定)");
                        go.AcceptNothing(true); // Enterキーで入力を確定・終了できるようにする

                        // オプションを登録
                        go.AddOptionInteger(new LocalizeStringPair("Count", "回数"), ref optCount, "回数");
                        go.AddOptionDouble(new LocalizeStringPair("Distance", "距離"), ref optDist, "距離");
                        go.AddOptionDouble(new LocalizeStringPair("Initial_Gap", "初回ギャップ"), ref optGap, "初回ギャップ");
                        go.AddOptionDouble(new LocalizeStringPair("Tolerance", "許容差"), ref optTol, "許容差");

                        int previewIndex = go.AddOptionToggle("Preview", ref optPreview);

                        // プレビューONの時のみ計算・更新（ループのたびに毎回新しいリストを作る）
                        if (optPreview.CurrentValue)
                        {
                            // The contours are generated in the XY frame, lifted by the start Z of
                            // the local outer curve, and mapped back to world through refPlane,
                            // the same way as in the final output.
                            double zTop = localOuter.PointAtStart.Z;
                            List<Curve> previewCurvesLocal = GeneratePocketProcessCurves(localOuter, localIslands, Plane.WorldXY, distance, initial_gap, count, optTol.CurrentValue);
                            foreach (Curve c in previewCurvesLocal) c.Translate(0, 0, zTop);
                            List<Curve> previewCurvesWorld = previewCurvesLocal.ConvertAll(c => CPlaneTransform.LocalToWorld(refPlane, c));
                            previewConduit.SetPreviewCurves(previewCurvesWorld);
                            doc.Views.Redraw();
                        }

                        GetResult resOption = go.Get();

                        // Every option click copies all four values, so the next pass previews the
                        // latest count, distance, gap and tolerance.
                        if (resOption == GetResult.Option)
                        {
                            count = optCount.CurrentValue;
                            distance = optDist.CurrentValue;
                            initial_gap = optGap.CurrentValue;
                            weldTol = optTol.CurrentValue;
                        }
                        else if (resOption == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }
                        else if (resOption == GetResult.Nothing)
                        {
                            break; // 入力確定（Enter）で終了
                        }
                    }
                    // Reached only after Enter, so cancelling the dialog leaves the saved values
                    // unchanged.
                    settings.SetDouble(kDistKey, distance);
                    settings.SetDouble(kGapKey, initial_gap);
                    settings.SetInteger(kCountKey, count);
                }
            }
            finally
            {
                previewConduit.Enabled = false; // 画面から確実に消去
            }

            // ---------------------------------------------------------
            // 3. 最後にアップカット/ダウンカットを聞き、最終結果を生成する
            // ---------------------------------------------------------
            if (bShowDlg)
            {
                // Accepts a typed 0 or 1, or the DownCut/UpCut options. Pressing Enter on the
                // default arrives as Number 0, which means down cut.
                GetInteger goCut = new GetInteger();
                goCut.SetCommandPrompt("エッジの切削方向 (0=ダウンカット / 1=アップカット)");
                goCut.SetDefaultInteger(0);
                goCut.SetLowerLimit(0, false);
                goCut.SetUpperLimit(1, false);

                int optDown = goCut.AddOption("DownCut");
                int optUp = goCut.AddOption("UpCut");

                GetResult resCut = goCut.Get();
                if (resCut == GetResult.Cancel)
                    return Result.Cancel;

                if (resCut == GetResult.Option)
                {
                    doUpcut = (goCut.OptionIndex() == optUp);
                }
                else if (resCut == GetResult.Number)
                {
                    // The limits restrict the input to 0 or 1, so any nonzero value here is 1 and
                    // means up cut.
                    doUpcut = (goCut.Number() != 0);
                }
            }
            else
            {
                // Uses the path's EdgeUpcut flag, or down cut when no path is current.
                doUpcut = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem()?.EdgeUpcut ?? false;

            }

            // 局所座標で生成した曲線を外側曲線の始点の高さに置く。
            double zTopFinal = localOuter.PointAtStart.Z;
            // Uses the same generation call as the preview, with the final confirmed parameters
            // and tolerance.
            var ccwCurves = GeneratePocketProcessCurves(localOuter, localIslands, Plane.WorldXY, distance, initial_gap, count, weldTol);
            foreach (Curve c in ccwCurves) c.Translate(0, 0, zTopFinal);

            // Reversing every contour flips the cutting direction of all loops together.
            if (doUpcut)
            {
                foreach (Curve c in ccwCurves)
                {
                    c.Reverse();
                }
            }

            // 出力する曲線リストを決める。通常はアップ/ダウン適用済みの ccwCurves。
            // 直線リンク有効のときは、周回間の直線をここで接続して ccwCurves を
            // ひと続きのループにしてから出力する。
            List<Curve> plainCurves = ccwCurves;

            // Linking happens only outside the dialog. When it does not run, plainCurves is the
            // same list object as ccwCurves.
            if (!bShowDlg)
            {
                PathData joinPath = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
                ToolData joinTool = IxneRaPlugin.Instance.CamProperty.Tools.GetCurrentItem();
                if (joinPath != null && joinPath.LinkIfPossible && joinTool != null)
                {
                    // Example: Dia 6 and ROffsetEnd 0.2 give jr 3 and jStart 3.2. With a resolved
                    // step of 2, jBuf is 3.
                    double jr = joinTool.Dia / 2.0;
                    double jStart = jr + joinPath.ROffsetEnd;
                    double jStep = joinPath.ResolveROffsetStep(joinTool.Dia);
                    // リンク判定のバッファはピッチの1.5倍にする
                    double jBuf = jStep * 1.5;
                    List<Curve> jCorridor = PocketLinkJoiner.BuildCorridor(
                        localOuter, localIslands, jStart, doc.ModelAbsoluteTolerance);
                    // The result can hold joined open curves in place of separate closed loops.
                    plainCurves = PocketLinkJoiner.JoinLinkableLoops(ccwCurves, jCorridor,
                        jBuf, doc.ModelAbsoluteTolerance);
                }
            }

            // Each entry holds a local curve, whether it is a ramp segment, and an optional action
            // that writes ramp-arc marker data into its attributes.
            List<(Curve Curve, bool IsRamp, Action<ObjectAttributes> ApplyRampAttr)> processCurves = new();

            PathData currentPathData = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            // Ramps are used only outside the dialog, and only for an angle strictly between 0 and
            // 90 degrees.
            bool useApprRamp = !bShowDlg
                && currentPathData != null
                && currentPathData.ApprRampDeg > 0
                && currentPathData.ApprRampDeg < 90;
            if (useApprRamp)
            {
                // Example: zTopFinal 0, ZStep 1 and ZApr 2 give topZ 3, so each ramp descends from
                // 3 to 0.
                double topZ = zTopFinal + currentPathData.ZStep + currentPathData.ZApr;
                foreach (var curve in plainCurves)
                {
                    Curve loopToRamp = curve;
                    // A joined open curve begins at the start of one of its loops, so the closed
                    // loop starting within weldTol of that point is used for the ramp. If none is
                    // found, the open curve itself is ramped.
                    if (!curve.IsClosed)
                    {
                        Curve matchedLoop = FindLoopStartingAt(ccwCurves, curve.PointAtStart, weldTol);
                        if (matchedLoop != null && matchedLoop.IsClosed)
                            loopToRamp = matchedLoop;
                    }
                    // Ramp segments are added before their curve, so in the output each pass is
                    // the descent followed by the cut.
                    foreach (var seg in PocketRampBuilder.BuildRampSegments(loopToRamp, topZ, zTopFinal, currentPathData.ApprRampDeg, weldTol))
                    {
                        Action<ObjectAttributes> markerApplier = null;
                        if (seg.HasMarker)
                        {
                            var marker = seg.Marker;
                            // The marker is captured per segment and applied later, when the
                            // attributes for that segment are built.
                            markerApplier = a => CamGeomAttributes.SetMarkerRampArc(a, marker);
                        }
                        processCurves.Add((seg.Curve, true, markerApplier));
                    }
                    processCurves.Add((curve, false, null));
                }
            }
            else
            {
                foreach (var curve in plainCurves)
                    processCurves.Add((curve, false, null));
            }

            // When nothing was generated, no group is created and CamPathResult_Ids_AtFixedPlane
            // keeps its previous value.
            if (processCurves.Count > 0)
            {
                // Adding a group fails with a negative index when the name is already in use, so
                // the fallback adds an unnamed group.
                int groupIndex = doc.Groups.Add("ElvovexPocket");
                if (groupIndex < 0) groupIndex = doc.Groups.Add(new List<Guid>());   // 同名のグループが既にあると -1 になるため名前なしで作る
                List<System.Guid> outputIds = new List<System.Guid>();
                foreach (var (localCurve, isRamp, applyRamp) in processCurves)
                {
                    Curve wCurve = CPlaneTransform.LocalToWorld(refPlane, localCurve);
                    ObjectAttributes oa = new ObjectAttributes();
                    if (isRamp)
                        CamGeomAttributes.SetTypeValue(oa, "RAMP");
                    applyRamp?.Invoke(oa);
                    var guid = doc.Objects.AddCurve(wCurve, oa);
                    // Ids are collected only outside the dialog. In dialog mode an empty list is
                    // still stored in the plugin below.
                    if (!bShowDlg)
                        outputIds.Add(guid);
                    doc.Groups.AddToGroup(groupIndex, guid);
                }
                IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = outputIds;
            }
            doc.Views.Redraw();

            return Result.Success;
        }
        // 2つの曲線が包含関係にあるかを判定するヘルパー関数
        private bool AreNested(Curve a, Curve b, Plane plane, double tolerance)
        {
            // PlanarClosedCurveRelationship でおおよその包含関係（外側・内側）を判定
            RegionContainment rel = Curve.PlanarClosedCurveRelationship(a, b, plane, tolerance);
            // Containment in either direction counts as nested. Curves that cross each other are
            // never nested.
            if (rel == RegionContainment.AInsideB || rel == RegionContainment.BInsideA)
                return true;
            if (rel == RegionContainment.MutualIntersection)
                return false;

            // 相対関係が "Disjoint" の場合でも、
            // 微小な誤差によって包含が判定されないケースを救済する

            // BのセンチロイドがAの内側にあるかチェック
            if (ContainsCurvePoint(a, b, plane, tolerance))
                return true;

            // AのセンチロイドがBの内側にあるかチェック
            if (ContainsCurvePoint(b, a, plane, tolerance))
                return true;

            // Any other relationship, such as Disjoint reported because of tiny errors, is rescued
            // by testing each curve's sort point inside the other.
            return false;
        }

        /// <summary>
        /// Tests whether the target's centroid, or its start point when no centroid exists, lies
        /// inside the container. A point on the boundary counts as inside.
        /// </summary>
        private bool ContainsCurvePoint(Curve container, Curve target, Plane plane, double tolerance)
        {
            Point3d targetPt = GetCurveSortPoint(target);

            PointContainment pc = container.Contains(targetPt, plane, tolerance);
            return (pc == PointContainment.Inside || pc == PointContainment.Coincident);
        }

        /// <summary>
        /// Returns the smallest distance from point to any curve in the subtree that is not yet
        /// done. Done nodes contribute double.MaxValue, but their children are still searched. A
        /// fully done subtree returns double.MaxValue.
        /// </summary>
        private double GetClosestSubtreeDistance(int index, List<PocketProcessCurveInfo> curves, bool[] done, Point3d point, double tolerance)
        {
            double minDist = done[index] ? double.MaxValue : GetClosestCurveDistance(curves[index].Curve, point, tolerance);

            foreach (int childIndex in curves[index].ChildIndexes)
            {
                double childDist = GetClosestSubtreeDistance(childIndex, curves, done, point, tolerance);
                if (childDist < minDist)
                    minDist = childDist;
            }

            return minDist;
        }

        /// <summary>
        /// Measures to the closest point on the curve, and falls back to the distance to the
        /// curve's sort point when ClosestPoint fails.
        /// </summary>
        private double GetClosestCurveDistance(Curve curve, Point3d point, double tolerance)
        {
            if (curve.ClosestPoint(point, out double t))
                return curve.PointAt(t).DistanceTo(point);

            return GetCurveSortPoint(curve).DistanceTo(point);
        }

        /// <summary>
        /// Uses the area centroid, which exists for a closed planar curve, and otherwise the start
        /// point. The same point is used for nesting, parent distance and the first ordering seed.
        /// </summary>
        private Point3d GetCurveSortPoint(Curve curve)
        {
            var amp = AreaMassProperties.Compute(curve);
            if (amp != null)
                return amp.Centroid;

            return curve.PointAtStart;
        }

        // 加工順序最適化に使う一時部品。添字参照で木を保ち、親子情報を更新するため class にする。
        private class PocketProcessCurveInfo
        {
            /// <summary>
            /// Level is the nesting level that OffsetRepeatWithLevel returns. ParentIndex -1 marks
            /// a root, and both ParentIndex and ChildIndexes are filled by
            /// BuildPocketContainmentTree.
            /// </summary>
            public Curve Curve;
            public int Level;
            public bool IsCcw;
            public int ParentIndex = -1;
            public List<int> ChildIndexes = new List<int>();

            public PocketProcessCurveInfo(Curve curve, int level, bool isCcw)
            {
                Curve = curve;
                Level = level;
                IsCcw = isCcw;
            }
        }

        /// <summary>
        /// The plane is used only for nesting and ordering; the offsetting itself works on the
        /// curves' own coordinates.
        /// </summary>
        internal List<Curve> GeneratePocketProcessCurves(Curve ccwCurve, List<Curve> cwCurves, Plane plane, double distance, double initial_gap, int count, double tolerance)
        {
            if (ElvovexConfig.IsCamDebugInfoEnabled)
                RhinoApp.WriteLine($"GenerateOffsetCurves distance={distance}, count={count}");

            // 外側(CCW)も内側(CW・島)もすべて CVPolyline に載せ、
            // CVPolyline.OffsetRepeatWithLevel でまとめてオフセットする。
            // 事前にアーク分割のみ行う（CVPolylineRhinoUtils.DivideArc_LessThan90）。
            Curve outerForCvPolyline = CVPolylineRhinoUtils.DivideArc_LessThan90(ccwCurve);

            List<CVPolyline> cvLoops = new List<CVPolyline>();
            // The outer loop is added first and the islands after it, so all loops are offset
            // together in one call.
            cvLoops.Add(CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, outerForCvPolyline, RhUtils.ToolPathCalcLayerId));

            foreach (var c in cwCurves)
            {
                Curve forCv = CVPolylineRhinoUtils.DivideArc_LessThan90(c);
                cvLoops.Add(CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, forCv, RhUtils.ToolPathCalcLayerId));
            }

            // 輪郭生成はすべて CVPolyline.OffsetRepeatWithLevel に委譲する。
            List<CVPolylineOffsetRepeatResult> cvResults =
                CVPolyline.OffsetRepeatWithLevel(cvLoops, distance, count, initial_gap);

            // 所属階層は OffsetRepeatWithLevel が各輪郭に返す level をそのまま使う。
            List<PocketProcessCurveInfo> allCurves = new List<PocketProcessCurveInfo>();
            // The Rhino curves are created before the native polylines are disposed. The finally
            // block disposes both lists even if a conversion throws.
            try
            {
                foreach (var cvRes in cvResults)
                {
                    Curve rhCurve = CVPolylineRhinoUtils.NewRhCurveFromPolyline(cvRes.Polyline);
                    allCurves.Add(new PocketProcessCurveInfo(rhCurve, cvRes.Level, cvRes.IsCcw));
                }
            }
            finally
            {
                foreach (var r in cvResults) r.Polyline.Dispose();
                foreach (var l in cvLoops) l.Dispose();
            }

            List<Curve> orderedCurves = OptimizePocketProcessCurveOrder(allCurves, plane, tolerance);

            return orderedCurves;
        }

        /// <summary>
        /// Returns an empty list for empty input. Otherwise it builds the tree, then repeatedly
        /// picks a root and emits its subtree children-first until every curve is emitted or no
        /// eligible root remains.
        /// </summary>
        private List<Curve> OptimizePocketProcessCurveOrder(List<PocketProcessCurveInfo> curves, Plane plane, double tolerance)
        {
            List<Curve> result = new List<Curve>();
            if (curves.Count == 0)
                return result;

            BuildPocketContainmentTree(curves, plane, tolerance);

            bool[] done = new bool[curves.Count];
            // Only a placeholder: hasCurrent stays false until the first curve is emitted, so this
            // point is never used for distances.
            Point3d current = GetCurveSortPoint(curves[0].Curve);
            bool hasCurrent = false;

            while (result.Count < curves.Count)
            {
                int nextRoot = FindNextRoot(curves, done, current, hasCurrent, plane, tolerance);
                if (nextRoot < 0)
                    break;

                AddPocketSubtreePostOrder(nextRoot, curves, done, result, ref current, ref hasCurrent, plane, tolerance);
            }

            return result;
        }

        /// <summary>
        /// A parent must be exactly one level shallower than the child and nested with it. Among
        /// several such candidates, the one whose curve is nearest to the child's sort point wins.
        /// Example: a level-2 contour nested in two level-1 contours at distances 1.5 and 4 gets
        /// the 1.5 one. Every pair is checked, so the work grows with the square of the curve
        /// count.
        /// </summary>
        private void BuildPocketContainmentTree(List<PocketProcessCurveInfo> curves, Plane plane, double tolerance)
        {
            for (int i = 0; i < curves.Count; i++)
            {
                int parentIndex = -1;
                double parentDistance = double.MaxValue;
                PocketProcessCurveInfo child = curves[i];

                for (int j = 0; j < curves.Count; j++)
                {
                    if (j == i)
                        continue;

                    PocketProcessCurveInfo candidateParent = curves[j];
                    if (candidateParent.Level != child.Level - 1)
                        continue;

                    if (!AreNested(candidateParent.Curve, child.Curve, plane, tolerance))
                        continue;

                    double distance = GetClosestCurveDistance(candidateParent.Curve, GetCurveSortPoint(child.Curve), tolerance);
                    if (distance < parentDistance)
                    {
                        parentDistance = distance;
                        parentIndex = j;
                    }
                }

                if (parentIndex >= 0)
                {
                    child.ParentIndex = parentIndex;
                    curves[parentIndex].ChildIndexes.Add(i);
                }
            }
        }

        /// <summary>
        /// A curve is eligible if it is not done and has no parent, or its parent is done. Before
        /// anything is emitted, the score is minus Level, so the deepest level wins: levels 0, 1
        /// and 2 give -0, -1 and -2, and level 2 is chosen. After that the nearest remaining
        /// subtree wins, and ties keep the lower index.
        /// </summary>
        private int FindNextRoot(List<PocketProcessCurveInfo> curves, bool[] done, Point3d current, bool hasCurrent, Plane plane, double tolerance)
        {
            int nextRoot = -1;
            double minDistance = double.MaxValue;

            for (int i = 0; i < curves.Count; i++)
            {
                if (done[i])
                    continue;
                if (curves[i].ParentIndex >= 0 && !done[curves[i].ParentIndex])
                    continue;

                double dist = hasCurrent
                    ? GetClosestSubtreeDistance(i, curves, done, current, tolerance)
                    : -curves[i].Level;
                if (dist < minDistance)
                {
                    minDistance = dist;
                    nextRoot = i;
                }
            }

            return nextRoot;
        }

        /// <summary>
        /// Emits the nearest unfinished child subtree first, repeatedly, and then the node itself,
        /// so contained loops always come before the loop that holds them. After each curve,
        /// current moves to that curve's end point.
        /// </summary>
        private void AddPocketSubtreePostOrder(int index, List<PocketProcessCurveInfo> curves, bool[] done, List<Curve> result, ref Point3d current, ref bool hasCurrent, Plane plane, double tolerance)
        {
            while (true)
            {
                int nextChild = FindNextChild(index, curves, done, current, hasCurrent, tolerance);
                if (nextChild < 0)
                    break;

                AddPocketSubtreePostOrder(nextChild, curves, done, result, ref current, ref hasCurrent, plane, tolerance);
            }

            // Guards against adding a node twice if it was already emitted through another path.
            if (done[index])
                return;

            Curve processCurve = DuplicateCurveWithNearestSeam(curves[index].Curve, current, hasCurrent, tolerance);
            result.Add(processCurve);
            done[index] = true;
            current = processCurve.PointAtEnd;
            hasCurrent = true;
        }

        /// <summary>
        /// Uses the same scoring as FindNextRoot, but only among this node's children that are not
        /// done.
        /// </summary>
        private int FindNextChild(int index, List<PocketProcessCurveInfo> curves, bool[] done, Point3d current, bool hasCurrent, double tolerance)
        {
            int nextChild = -1;
            double minDistance = double.MaxValue;

            foreach (int childIndex in curves[index].ChildIndexes)
            {
                if (done[childIndex])
                    continue;

                double dist = hasCurrent
                    ? GetClosestSubtreeDistance(childIndex, curves, done, current, tolerance)
                    : -curves[childIndex].Level;
                if (dist < minDistance)
                {
                    minDistance = dist;
                    nextChild = childIndex;
                }
            }

            return nextChild;
        }

        /// <summary>
        /// Works on a copy so the stored contours stay unchanged. For a closed loop the seam moves
        /// to the point nearest the previous end, which shortens the link. Open curves, and the
        /// very first curve, keep their seam.
        /// </summary>
        private Curve DuplicateCurveWithNearestSeam(Curve curve, Point3d point, bool hasPoint, double tolerance)
        {
            Curve duplicate = curve.DuplicateCurve();
            if (!hasPoint || !duplicate.IsClosed)
                return duplicate;

            if (duplicate.ClosestPoint(point, out double t))
                duplicate.ChangeClosedCurveSeam(t);

            return duplicate;
        }

        #region ローカル平面・非平面の検出と強制射影

        /// <summary>
        /// 局所座標の外側曲線と島を Z=zConst の平面へ射影する。
        /// </summary>
        private static void FlattenLocalCurvesToZ(Curve outer, List<Curve> islands, double zConst)
        {
            // Projects straight down onto a plane parallel to local XY at zConst, modifying the
            // given curves in place.
            Plane zPlane = new Plane(new Point3d(0, 0, zConst), Vector3d.ZAxis);
            Transform t = Transform.PlanarProjection(zPlane);
            outer.Transform(t);
            foreach (Curve island in islands) island.Transform(t);
        }

        /// <summary>局所 Z 範囲が許容差を超えるなら非平面とみなす</summary>
        private bool IsLocalNonPlanar(Curve outer, List<Curve> islands, out double zConst)
        {
            // 揃える Z は外側曲線の重心の局所 Z を採用する。
            zConst = GetCurveSortPoint(outer).Z;
            // Any local Z spread above 1e-6 on the outer curve or on any island marks the set as
            // non-planar.
            if (LocalZHeight(outer) > 1e-6) return true;
            foreach (Curve c in islands)
            {
                if (LocalZHeight(c) > 1e-6) return true;
            }
            return false;
        }

        /// <summary>
        /// Uses an accurate bounding box. An invalid box is treated as zero height.
        /// </summary>
        private static double LocalZHeight(Curve c)
        {
            BoundingBox bb = c.GetBoundingBox(true);
            return bb.IsValid ? bb.Max.Z - bb.Min.Z : 0.0;
        }

        /// <summary>
        /// 始点が start に最も近いループを返す。許容差を超える場合は null。
        /// </summary>
        private static Curve FindLoopStartingAt(IEnumerable<Curve> loops, Point3d start, double tol)
        {
            // Null entries are skipped. With no loops, or when the nearest start is farther than
            // the larger of tol and 1e-6, null is returned.
            Curve nearest = null;
            double best = double.MaxValue;
            foreach (Curve c in loops)
            {
                if (c == null) continue;
                double d = c.PointAtStart.DistanceTo(start);
                if (d < best)
                {
                    best = d;
                    nearest = c;
                }
            }
            return best <= Math.Max(tol, 1e-6) ? nearest : null;
        }
        #endregion

        /// <summary>
        /// Used as a custom pick filter. It accepts a closed curve only if it is planar within
        /// _planarTolerance, which RunCommandCore sets before any picking.
        /// </summary>
        private bool IsPlanarClosedCurve(RhinoObject rhObj, GeometryBase geometry, ComponentIndex componentIndex)
        {
            Curve curve = geometry as Curve;
            if (curve == null || !curve.IsClosed)
                return false;

            return curve.TryGetPlane(out Plane p, _planarTolerance);
        }

        /// <summary>
        /// Returns true with world XY when no path is current. A missing machine is treated as
        /// MachineAxis.None, and a resolve failure prints the error or a default message.
        /// </summary>
        private bool TryGetReferencePlane(RhinoDoc doc, out Plane refPlane)
        {
            refPlane = Plane.WorldXY;
            PathData path = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            if (path == null)
                return true;

            MachineAxis ax = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem()?.MachineAxis
                ?? MachineAxis.None;

            if (!CPlaneTransform.TryResolveIndexedRefPlane(doc, path, ax, out refPlane, out string err))
            {
                RhinoApp.WriteLine(err ?? "割出加工平面(Pidx)の解決に失敗しました。");
                return false;
            }

            return true;
        }

        /// <summary>曲線を円弧・直線化し、参照平面に対して向きを正規化する。</summary>
        private Curve PrepareLoopCurve(Curve raw, Plane plane, CurveOrientation desired)
        {
            // Converts the curve to arcs and lines, and falls back to a plain copy when the
            // conversion yields null or no segments. The returned curve is always a new object, so
            // reversing it never touches the document curve.
            PolyCurve normalized = CurveConvert.ToArcsAndLines(raw, _prec, _doc);
            Curve work = normalized != null && normalized.SegmentCount > 0
                ? normalized
                : raw.DuplicateCurve();

            // Orientation is judged in the given plane. Example: a clockwise outer loop with
            // desired CounterClockwise is reversed, and Undefined makes the method return null.
            CurveOrientation actual = work.ClosedCurveOrientation(plane);
            if (actual == CurveOrientation.Undefined)
                return null;
            if (actual != desired)
                work.Reverse();

            return work;
        }
    }
}
