/*
 * Generates layered roughing toolpaths by slicing a stock solid and a finished solid at stepped
 * heights and pocketing the difference at each height. RunCommandCore runs in this order: it
 * resolves the reference plane and the current tool and path, asks for ZStep in interactive runs,
 * picks the two solids and checks the rapid heights. BuildLayeredAreaClearPaths then runs on a
 * worker thread while the UI thread pumps messages behind a progress form. Its per-layer curves,
 * in refPlane-local coordinates, go to PlaceLayersIntoDoc, which moves them to their Z, adds
 * optional ramps and converts them to world space. GetScanLocalZRange is shared by slicing and
 * RegisterCncSimStock, so the simulator stock is clamped to the same Z band that was sliced.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using IxneRa;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa {

    /// <summary>
    /// ElvovexSolidRough: ストック（材料）と仕上げ形状の断面差から、Z 刻みごとのクリア領域を生成する荒加工コマンド。
    /// 生成したパス曲線は文書に配置し、AlbenoCNCSim 用の素材も登録する。
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CmdSolidRough : Command {

        /// <summary>
        /// スライス対象 Z 範囲（素材底面基準の ZStart / ZEnd）を、素材の Z 範囲でクランプして返す。
        /// path.PocketRough.ZStockArea のときは入力された値を無視して
        /// (stockBottomLocalZ, stockTopLocalZ) を返す（素材の全高をスライスする）。
        /// 戻り値: (scanBottomLocalZ, scanTopLocalZ)。
        /// </summary>
        internal static (double bottom, double top) GetScanLocalZRange(
            double stockBottomLocalZ, double stockTopLocalZ, PathData2 path) {
            // With ZStockArea on, ZStart and ZEnd are ignored and the whole stock height is
            // sliced.
            if (path.PocketRough.ZStockArea) return (stockBottomLocalZ, stockTopLocalZ);
            // ZStart and ZEnd are offsets from the stock bottom, and either may be the larger.
            // Example: stock [0,20], ZStart 25, ZEnd 5 gives z0=25 and z1=5, so top=min(20,25)=20
            // and bottom=max(0,5)=5, and the result is (5,20).
            double z0 = stockBottomLocalZ + path.ZLayer.ZStart;
            double z1 = stockBottomLocalZ + path.ZLayer.ZEnd;
            double top = System.Math.Min(stockTopLocalZ, System.Math.Max(z0, z1));
            double bottom = System.Math.Max(stockBottomLocalZ, System.Math.Min(z0, z1));
            return (bottom, top);
        }

        /// <summary>
        /// コア関数。素材 / 完成形状と refPlane から、Z刻みごとのクリア領域を生成する。
        /// Rhino の Mesh Boolean を使わず、断面線ベースで算出する。
        /// </summary>
        internal static List<(double z, List<Curve> loops)> BuildLayeredAreaClearPaths(
            GeometryBase stock, GeometryBase finished, Plane refPlane,
            ToolData2 tool, PathData2 path, double tol, out bool finishOffsetSucceeded,
            out bool reachedStepCountLimit,
            IProgress<(int done, int total)>? progress = null,
            System.Threading.CancellationToken cancellationToken = default) {

            // Only the pocketing loop below sets this to true, and nothing resets it, so the out
            // parameter must start false.
            reachedStepCountLimit = false;

            // --- 対象 Z 範囲を決める ---
            (double stockBottomLocalZ, double stockTopLocalZ) = StockSliceEngine.GetLocalZExtent(stock, refPlane);
            // The "above the scan range" pre-scan below only applies when the user's ZStart/ZEnd
            // is in effect.
            bool zRangeSpecified = !path.PocketRough.ZStockArea;
            (double scanBottomLocalZ, double scanTopLocalZ) = GetScanLocalZRange(
                stockBottomLocalZ, stockTopLocalZ, path);
            // Layers are ordered top to bottom. The same index i addresses the stock sections, the
            // finished sections, the between-layer sections and the accumulated regions, so every
            // list must stay aligned with this one.
            List<double> layerZsTopDown = StockLayerRegion.BuildLayerZsTopDown(
                scanTopLocalZ, scanBottomLocalZ, path.ZLayer.ZStep);
            if (Log.IsCategoryEnabled(LogCategory.Toolpath))
                Log.DebugRaw(LogCategory.Toolpath,
                    $"CmdSolidRough.BuildLayeredAreaClearPaths: 開始。層数={layerZsTopDown.Count}, stockZ範囲=[{stockBottomLocalZ:F3},{stockTopLocalZ:F3}], " +
                    $"scanZ範囲=[{scanBottomLocalZ:F3},{scanTopLocalZ:F3}]（ZStockArea={path.PocketRough.ZStockArea},ZStart={path.ZLayer.ZStart:F3},ZEnd={path.ZLayer.ZEnd:F3},指定={zRangeSpecified}）, " +
                    $"ZStep={path.ZLayer.ZStep:F3}, ZScanPitch={path.PocketRough.ZScanPitch:F3}, FinishAllowance={path.PocketRough.FinishAllowance:F3}");

            // FinishAllowance 分だけ仕上げ形状をソリッドのまま外側にオフセットしてから断面を取る。
            // ソリッドオフセットに失敗した場合は、断面ごとに外形線を FinishAllowance 分だけ拡張する。
            double finishOffsetDistance = path.PocketRough.FinishAllowance;
            // The offset is done once on the whole solid, so every section of
            // offsetFinishedGeometry already carries the allowance when this succeeds.
            GeometryBase? offsetFinishedGeometry = StockSliceEngine.TryOffsetSolidOutward(
                finished, finishOffsetDistance, tol, out bool solidOffsetSucceeded);
            // If the solid offset succeeded, the per-section expansion distance becomes zero so
            // the allowance is not applied twice. Otherwise each section outline is grown by
            // FinishAllowance instead.
            double effectiveFinishOffsetForSections = solidOffsetSucceeded ? 0.0 : finishOffsetDistance;
            finishOffsetSucceeded = solidOffsetSucceeded;
            if (Log.IsCategoryEnabled(LogCategory.Toolpath))
                Log.DebugRaw(LogCategory.Toolpath,
                    $"CmdSolidRough.BuildLayeredAreaClearPaths: FinishAllowanceのソリッドオフセット" +
                    (solidOffsetSucceeded ? "成功" : "失敗（代替案へフォールバック）") + "。");

            // --- スキャン範囲より上に素材がある場合 ---
            // スキャン範囲より上の層を仮スキャンし、その除外領域を最上層の初期値として引き継ぐ。
            List<Curve>? initialAccum = null;
            // The 1e-9 margin keeps a scan top equal to the stock top from triggering a pre-scan
            // of nothing.
            if (zRangeSpecified
                && scanTopLocalZ < stockTopLocalZ - 1e-9) {
                // Only finished sections are taken above the scan range, so material there is
                // accounted for by the shape the part occupies and not by re-slicing the stock.
                List<double> aboveScanZs = StockLayerRegion.BuildLayerZsTopDown(
                    stockTopLocalZ, scanTopLocalZ, path.ZLayer.ZStep);
                // The last generated height can coincide with scanTopLocalZ, which the main loop
                // already slices as its first layer, so it is dropped to avoid processing that
                // height twice.
                if (aboveScanZs.Count > 0 && System.Math.Abs(aboveScanZs[aboveScanZs.Count - 1] - scanTopLocalZ) < 1e-6)
                    aboveScanZs.RemoveAt(aboveScanZs.Count - 1);
                var aboveFinished = new List<List<Curve>>(aboveScanZs.Count);
                foreach (double z in aboveScanZs) {
                    List<Curve> finishedRaw = StockSliceEngine.SectionAtLocalZ(offsetFinishedGeometry, refPlane, z, tol);
                    aboveFinished.Add(StockLayerRegion.ExpandFinishedOutward(finishedRaw, effectiveFinishOffsetForSections, tol));
                }
                // The result seeds AccumulateTopDown as the excluded region carried into the
                // topmost scanned layer.
                initialAccum = StockLayerRegion.ComputeExcludedAccumForRangeAbove(aboveFinished, tol);
                if (Log.IsCategoryEnabled(LogCategory.Toolpath))
                    Log.DebugRaw(LogCategory.Toolpath, $"CmdSolidRough.BuildLayeredAreaClearPaths: スキャン範囲外を仮スキャンして除外領域を引き継ぎ。範囲外層数={aboveScanZs.Count}, 初期除外ループ数={initialAccum.Count}");
            }

            // --- 全層の断面を抽出する ---
            bool useZScanPitch = path.PocketRough.ZScanPitch > 1e-9 && path.PocketRough.ZScanPitch < path.ZLayer.ZStep - 1e-9;
            // useZScanPitch above is true only when ZScanPitch is positive and smaller than ZStep.
            // A pitch equal to or larger than ZStep could not place any height strictly between
            // two layers.
            var lastStockSections = new List<List<Curve>>(layerZsTopDown.Count);
            var lastFinishedSections = new List<List<Curve>>(layerZsTopDown.Count);
            // ZScanPitch が有効な場合だけ、層間の仕上げ断面を保持する。
            List<List<List<Curve>>?>? belowFinishedSections = useZScanPitch
                ? new List<List<List<Curve>>?>(layerZsTopDown.Count) : null;
            // Progress totals are 2·N. This slicing pass reports 1..N and the pocketing pass
            // reports N+1..2N, so one bar covers both passes.
            for (int i = 0; i < layerZsTopDown.Count; i++) {
                // Cancellation is checked once per layer. The exception propagates out of the
                // worker task and is caught in RunCommandCore.
                cancellationToken.ThrowIfCancellationRequested();
                progress?.Report((i + 1, layerZsTopDown.Count * 2));
                double z = layerZsTopDown[i];
                List<Curve> stockRaw = StockSliceEngine.SectionAtLocalZ(stock, refPlane, z, tol);
                List<Curve> finishedRaw = StockSliceEngine.SectionAtLocalZ(offsetFinishedGeometry, refPlane, z, tol);
                lastStockSections.Add(stockRaw);
                lastFinishedSections.Add(StockLayerRegion.ExpandFinishedOutward(finishedRaw, effectiveFinishOffsetForSections, tol));

                // An entry is added for every layer, including null when no intermediate heights
                // exist, so belowFinishedSections stays index-aligned with layerZsTopDown.
                if (useZScanPitch) {
                    List<List<Curve>>? belowLayerSteps = null;
                    // Layer 0 has no higher neighbour, so it gets no intermediate sections.
                    if (i > 0) {
                        // 1 つ上の層と今の層の間を ZScanPitch で仮スキャンする
                        double belowZ = layerZsTopDown[i - 1];
                        // belowZ is layerZsTopDown[i - 1], the higher layer because the list runs
                        // top-down, so the heights generated here run from the previous layer down
                        // to the current one.
                        List<double> intermediateZs = StockLayerRegion.BuildLayerZsTopDown(
                            belowZ, z, path.PocketRough.ZScanPitch);
                        // Both end heights equal layers that are already sliced, so they are
                        // removed and only strictly intermediate heights remain.
                        if (intermediateZs.Count > 0 && System.Math.Abs(intermediateZs[0] - belowZ) < 1e-6)
                            intermediateZs.RemoveAt(0);
                        if (intermediateZs.Count > 0 && System.Math.Abs(
                            intermediateZs[intermediateZs.Count - 1] - z) < 1e-6)
                            intermediateZs.RemoveAt(intermediateZs.Count - 1);
                        if (intermediateZs.Count > 0) {
                            belowLayerSteps = new List<List<Curve>>(intermediateZs.Count);
                            foreach (double iz in intermediateZs) {
                                List<Curve> finishedStep = StockSliceEngine.SectionAtLocalZ(offsetFinishedGeometry, refPlane, iz, tol);
                                belowLayerSteps.Add(StockLayerRegion.ExpandFinishedOutward(finishedStep, effectiveFinishOffsetForSections, tol));
                            }
                        }
                    }
                    // The null-forgiving operator holds because the list is created exactly when
                    // useZScanPitch is true.
                    belowFinishedSections!.Add(belowLayerSteps);
                }
            }
            if (useZScanPitch && Log.IsCategoryEnabled(LogCategory.Toolpath))
                Log.DebugRaw(LogCategory.Toolpath, $"CmdSolidRough.BuildLayeredAreaClearPaths: ZScanPitch={path.PocketRough.ZScanPitch:F3}が有効。層間を仮スキャンしてアンダーカット判定を細分化。");

            // 上の層から順に除外領域を累積する。
            List<List<Curve>> accumulatedExcludedPerLayer = StockLayerRegion.AccumulateTopDown(
                lastStockSections, lastFinishedSections, initialAccum, belowFinishedSections, tol);
            // ポケットオフセットのパラメータ
            PocketRoughGroup.PocketOffsetParams offsetParams=path.PocketRough.ComputePocketOffsetParams(tool.Geometry.Dia);
            // The step budget is at least the computed OffsetCount and at least 1, even if
            // MaxPocketStepCount is zero or negative.
            int maxSteps = System.Math.Max(offsetParams.OffsetCount, System.Math.Max(1, path.PocketRough.MaxPocketStepCount));
            bool edgeUpcut = path.ToolLoc.EdgeUpcut;
            bool linkBottomIfPossible = path.PocketRough.LinkBottomIfPossible;
            // Tool radius plus inner gap. Example: Dia 6 and PocketInnerGap 0.5 give 3.5.
            double initialGap = tool.Geometry.Dia / 2 + path.PocketRough.PocketInnerGap;
            // Arc linking may step down by up to 1.5 resolved offset steps. Example: a resolved
            // step of 3 allows 4.5.
            double arcLinkingMaxStepDownByZStep =
                path.PocketRough.ResolvePocketOffsetStep(tool.Geometry.Dia) * 1.5;
            // The search distance is capped by the smaller of the inner-gap and outer-gap
            // clearances from the tool centre.
            double arcConnectMaxSearchDistance = System.Math.Min(initialGap,
                tool.Geometry.Dia / 2 + path.PocketRough.EffectiveOuterGap(tool.Geometry.Dia));
            PocketOuterCurve pathOuterSetting = path.PocketRough.OuterStockMode;
            // This is the width of the band between the outer gap and the inner gap that
            // ProcessRegion gets for the outer-stock setting.
            double pathOuterGapRange = path.PocketRough.EffectiveOuterGap(tool.Geometry.Dia) - path.PocketRough.PocketInnerGap;
            // Ramps are disabled during region processing. PlaceLayersIntoDoc adds them later once
            // curves have their Z.
            var ramp = new PocketRegionPipeline.RampParams(false, 0, 0, 0.0);

            var layeredLocal = new List<(double z, List<Curve> loops)>(layerZsTopDown.Count);
            for (int i = 0; i < layerZsTopDown.Count; i++) {
                cancellationToken.ThrowIfCancellationRequested();
                progress?.Report((layerZsTopDown.Count + i + 1, layerZsTopDown.Count * 2));
                // A layer with no excluded region produces no entry, so the result can hold fewer
                // layers than layerZsTopDown, which is why each entry carries its own z.
                List<Curve> accum = accumulatedExcludedPerLayer[i];
                if (accum.Count == 0) continue;

                // WorldXY is used because the section curves are in refPlane-local coordinates.
                // CPlaneTransform.LocalToWorld converts them only when they are placed.
                var groups = PocketRegionGrouping.GroupByContainment(accum, Plane.WorldXY, tol);
                if (groups.Count == 0) continue;
                if (groups.Count > 1 && Log.IsCategoryEnabled(LogCategory.Toolpath)) {
                    // 複数の外形グループが含まれる場合は記録する。
                    Log.DebugRaw(LogCategory.Toolpath, $"CmdSolidRough.BuildLayeredAreaClearPaths: 層z={layerZsTopDown[i]:F3}でグループ数={groups.Count}（複数外形ケース。テスト網羅性が薄い経路のため記録）。");
                }

                var layerCurves = new List<Curve>();
                foreach (var g in groups) {
                    // Each outer boundary is pocketed separately with its own islands. Only the
                    // curves are kept, and the tags are discarded.
                    var (tagged, diag) = PocketRegionPipeline.ProcessRegion(
                        g.Outer, g.Islands, Plane.WorldXY,
                        offsetParams.OffsetDistance, offsetParams.InitialGap, maxSteps, tol,
                        pathOuterSetting, pathOuterGapRange, edgeUpcut, linkBottomIfPossible,
                        initialGap, arcLinkingMaxStepDownByZStep,
                        ramp, arcConnectMaxSearchDistance);
                    foreach (var t in tagged) layerCurves.Add(t.Curve);
                    // Once any group in any layer hits the limit, the flag stays true for the
                    // whole run and triggers a warning dialog in RunCommandCore.
                    if (diag.ReachedRequestedCountLimit) {
                        reachedStepCountLimit = true;
                        if (Log.IsCategoryEnabled(LogCategory.Toolpath))
                            Log.WarnRaw(LogCategory.Toolpath, $"CmdSolidRough.BuildLayeredAreaClearPaths: 層z={layerZsTopDown[i]:F3}で最大ステップ計算数（{maxSteps}）に達しました。内部が削り切れていない可能性があります。");
                    }
                }
                // Groups existed but produced no curves, so the layer is dropped instead of being
                // added empty.
                if (layerCurves.Count == 0) {
                    if (Log.IsCategoryEnabled(LogCategory.Toolpath))
                        Log.WarnRaw(LogCategory.Toolpath, $"CmdSolidRough.BuildLayeredAreaClearPaths: 層z={layerZsTopDown[i]:F3}でregionLoops/groupsはあったがオフセット結果が0件でした。");
                    continue;
                }

                layeredLocal.Add((layerZsTopDown[i], layerCurves));
            }
            if (Log.IsCategoryEnabled(LogCategory.Toolpath))
                Log.DebugRaw(LogCategory.Toolpath, $"CmdSolidRough.BuildLayeredAreaClearPaths: 完了。入力層数={layerZsTopDown.Count}, パス生成された層数={layeredLocal.Count}");

            return layeredLocal;
        }

        /// <summary>層の曲線を zLocal に移動し、必要ならランプ区間を付けたタグ付き曲線リストを作る。</summary>
        internal static List<(Curve curve, bool isRamp, CamGeomAttributes.RampArcMarker marker, bool hasMarker)> BuildTaggedLayerCurves(
            List<Curve> localCurves, double zLocal, bool rampEnabled, double apprRampDeg, double zApr, double tol) {
            // For each input curve the ramp segments, when enabled, come before the cut curve
            // itself.
            var tagged = new List<(Curve, bool, CamGeomAttributes.RampArcMarker, bool)>(localCurves.Count);
            foreach (var c in localCurves) {
                // The input is duplicated so the translation does not change layeredLocal's
                // curves.
                var left=c.DuplicateCurve();
                left.Translate(new Vector3d(0, 0, zLocal));
                if (rampEnabled) {
                    // The ramp starts zApr above the layer and descends to zLocal at apprRampDeg.
                    double zRampStart = zLocal + zApr;
                    var split = PocketRampBuilder.BuildRampSegments(left, zRampStart, zLocal, apprRampDeg, tol);
                    foreach (var seg in split)
                        tagged.Add((seg.Curve, true, seg.Marker, seg.HasMarker));
                }
                tagged.Add((left, false, default, false));
            }
            return tagged;
        }

        /// <summary>
        /// The most recently constructed command object is exposed through Instance.
        /// </summary>
        public CmdSolidRough() { Instance = this; }

        public static CmdSolidRough Instance { get; private set; }
        public override string EnglishName => "ElvovexSolidRough";

        /// <summary>
        /// ElvovexSafe.Cmd wraps RunCommandCore, which does the command's work.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

        internal Result RunCommandCore(RhinoDoc doc, RunMode mode) {
            // A run started by the plugin's CreateCamPath is non-interactive. That skips the ZStep
            // prompt and, in PlaceLayersIntoDoc, enables ramps.
            bool interactive = !IxneRaPlugin.Instance.ExecutingCreateCamPath;
            Log.InfoRaw($"CmdSolidRough.RunCommandCore: begin interactive={interactive}");

            // 加工基準平面
            if (!CmdUtils.TryResolveRefPlaneForCurrentPath(doc, out Plane refPlane)) {
                // Without a reference plane no local Z can be computed, so the command stops
                // before any selection.
                Log.ErrorRaw("CmdSolidRough: 加工基準平面の解決に失敗。");
                ElvovexSafe.NotifyFailure("加工基準平面の解決に失敗しました。", "ツールパス生成エラー");
                return Result.Failure;
            }

            // 工具・経路
            ToolData2? tool = IxneRaPlugin.Instance.CamProperty.Tools.GetCurrentItem();
            PathData2? p0 = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            if (tool == null || p0 == null) {
                Log.ErrorRaw("CmdSolidRough: tool/path 未選択 tool=" + (tool == null ? "null" : "ok") + " path=" + (p0 == null ? "null" : "ok"));
                ElvovexSafe.NotifyFailure("有効な工具/パス設定が選択されていません。", "ツールパス生成エラー");
                return Result.Failure;
            }

            // 経路設定のコピー
            PathData2 path = p0.CreateCopy();
            // The ZStep prompt and any picked Z override below are made on path, the object
            // returned by CreateCopy, not on p0.
            Log.InfoRaw($"CmdSolidRough: tool.Geometry.Dia={tool.Geometry.Dia} path.Method={path.Method} " +
                              $"ZStep={path.ZLayer.ZStep} OuterStockMode={path.PocketRough.OuterStockMode} FinishAllowance={path.PocketRough.FinishAllowance}");
            if (interactive) {
                // 対話時は ZStep だけここで聞く
                var gn = new GetNumber();
                gn.SetCommandPrompt("スライス刻み幅 ZStep（素材の上から下までをこの間隔でスライス）");
                gn.SetDefaultNumber(path.ZLayer.ZStep);
                // The second argument makes the limit strict, so ZStep must be greater than 0.
                gn.SetLowerLimit(0, true);
                // Any result other than a number, including Escape, ends the command as Cancel.
                if (gn.Get() != GetResult.Number) {
                    RhUtils.Error("スライス刻み幅が入力されませんでした。");
                    return Result.Cancel;
                }
                path.ZLayer.ZStep = gn.Number();
            }
            // ストックと仕上げ形状を選択
            if (!TrySelectSolid(doc, "ストック（材料）を選択", out GeometryBase stock)) {
                // Stock is picked before the finished shape, and cancelling either ends the
                // command without a failure message.
                Log.InfoRaw("CmdSolidRough: ストック選択がキャンセル/未選択。");
                return Result.Cancel;
            }
            if (!TrySelectSolid(doc, "仕上げ形状を選択", out GeometryBase finished)) {
                Log.InfoRaw("CmdSolidRough: 仕上げ形状選択がキャンセル/未選択。");
                return Result.Cancel;
            }
            Log.InfoRaw($"CmdSolidRough: stock={stock.GetType().Name} finished={finished.GetType().Name}");

            // 素材のローカル Z 範囲
            var (stockBottomLocalZ, stockTopLocalZ) = StockSliceEngine.GetLocalZExtent(stock, refPlane);

            Log.InfoRaw($"CmdSolidRough: stock localZ range=[{stockBottomLocalZ:F3}, {stockTopLocalZ:F3}] " +
                                $"ZInnerRapid={path.ZLayer.ZInnerRapid} ZOuterRapid={path.ZLayer.ZOuterRapid}");
            // ZStart / ZEnd のピック（ピック結果はプラグインの上書き値として受け取る）
            if ((path.ZLayer.ZStartPick || path.ZLayer.ZEndPick) && !path.PocketRough.ZStockArea) {
                // Picking is skipped when ZStockArea is on, because GetScanLocalZRange would
                // ignore ZStart/ZEnd anyway.
                if (!CmdUtils.TryPickZStartEnd(refPlane, stockBottomLocalZ,
                        path.ZLayer.ZStartPick, path.ZLayer.ZEndPick,
                        "開始Z位置をピックしてください", "終了Z位置をピックしてください")) {
                    Log.WarnRaw("CmdSolidRough: ZStart/ZEnd位置のピックがキャンセルまたは無効です。");
                    return Result.Cancel;
                }
                // The picked values are applied to path here, before slicing reads ZStart/ZEnd.
                CmdUtils.ApplyZStartEndOverride(path);
            }
            // Rapid heights are compared in refPlane-local Z. Example: with the stock top at 20, a
            // ZInnerRapid of 20 fails because it must exceed 20 by more than 1e-6.
            if (path.ZLayer.ZInnerRapid <= stockTopLocalZ + 1e-6) {
                string msg = $"パス内側高速移動Z({BaseUtils.StrF3(path.ZLayer.ZInnerRapid)})はストック上端Z({BaseUtils.StrF3(stockTopLocalZ)})より高く設定してください。";
                Log.ErrorRaw("CmdSolidRough: " + msg);
                ElvovexSafe.NotifyFailure(msg, "ツールパス生成エラー");
                return Result.Failure;
            }
            // The outer rapid must sit strictly above the inner rapid, so the order is stock top <
            // ZInnerRapid < ZOuterRapid.
            if (path.ZLayer.ZOuterRapid <= path.ZLayer.ZInnerRapid + 1e-6) {
                string msg = $"パス外側高速移動Z({BaseUtils.StrF3(path.ZLayer.ZOuterRapid)})はパス内側高速移動Z({BaseUtils.StrF3(path.ZLayer.ZInnerRapid)})より高く設定してください。";
                Log.ErrorRaw("CmdSolidRough: " + msg);
                ElvovexSafe.NotifyFailure(msg, "ツールパス生成エラー");
                return Result.Failure;
            }

            // The same positional tolerance is used for slicing, offsetting, grouping and
            // simulator stock clamping.
            double tol = CurveConvert.Resolve(path.PathCommon.PathPrec, doc).posTol;

            // 重い計算はワーカースレッドで行い、メイン スレッドは DoEvents で待つ（進捗表示と中止に対応）。
            List<(double z, List<Curve> loops)>? layeredLocal = null;
            // These defaults are only read after the task has completed successfully.
            bool solidOffsetOk = true;
            bool reachedStepCountLimit = false;
            // The token is shared by the form, so its cancel can stop the worker, and by Task.Run.
            using var cts = new System.Threading.CancellationTokenSource();
            using var progressForm = new ProgressCancelForm("荒加工パス生成中...", cts);
            progressForm.Show();
            // The callback only forwards counts to the form. The worker thread never touches the
            // form directly.
            var progress = new Progress<(int done, int total)>(p =>
                progressForm.UpdateProgress(p.done, p.total));
            bool cancelled = false;
            try {
                // The out values cannot leave the lambda directly, so they are returned as a
                // tuple.
                var task = System.Threading.Tasks.Task.Run(() => {
                    var res = BuildLayeredAreaClearPaths(stock, finished, refPlane, tool, path, tol,
                        out bool ok, out bool limit, progress, cts.Token);
                    return (res, ok, limit);
                }, cts.Token);
                // The UI thread polls instead of blocking so DoEvents can repaint the progress
                // form and process its cancel button. The 15 ms sleep keeps the loop from
                // spinning.
                while (!task.IsCompleted) {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(15);
                }
                (layeredLocal, solidOffsetOk, reachedStepCountLimit) = task.GetAwaiter().GetResult();
            } catch (OperationCanceledException) {
                // GetAwaiter().GetResult() rethrows the task's exception unwrapped, so the
                // cancellation from ThrowIfCancellationRequested, or a canceled Task.Run, arrives
                // here as OperationCanceledException.
                cancelled = true;
            } catch (Exception ex) {
                // The form is closed before the error dialog is shown. The finally block closes it
                // again.
                progressForm.Close();
                Log.Error(ex, "CmdSolidRough: BuildLayeredAreaClearPaths で例外。");
                ElvovexSafe.NotifyFailure("クリア領域の生成中にエラーが発生しました: " + ex.Message, "ツールパス生成エラー");
                return Result.Failure;
            } finally {
                progressForm.Close();
            }
            if (cancelled) {
                Log.InfoRaw("CmdSolidRough: ユーザーが処理を中止しました。");
                return Result.Cancel;
            }
            // The fallback warning matters only when there was an allowance to apply.
            if (path.PocketRough.FinishAllowance > 0 && !solidOffsetOk) {
                string fallbackMsg = "仕上げ形状のソリッドオフセットに失敗したため、断面ごとの外形線拡張方式にフォールバックしました（穴形状がある場合は意図と異なる結果になる可能性があります）。";
                Log.WarnRaw(fallbackMsg);
                ElvovexRhinoWinForms.ShowMessage(fallbackMsg, "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            if (reachedStepCountLimit) {
                string stepCountLimitMsg = "最大ステップ計算数に達したため、一部の層で領域生成を打ち切りました。内部が削り切れていない可能性があります。パス設定の「最大ステップ計算数」を増やして再実行してください。";
                Log.WarnRaw(stepCountLimitMsg);
                ElvovexRhinoWinForms.ShowMessage(stepCountLimitMsg, "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            int totalCurves = 0;
            // Reaching here means the task completed without cancellation or exception, so
            // layeredLocal was assigned.
            foreach (var (_, loops) in layeredLocal!) totalCurves += loops.Count;
            Log.InfoRaw($"CmdSolidRough: layeredLocal.Count={layeredLocal.Count} totalCurves={totalCurves}");
            // Zero layers means no height had a non-empty pocketing result.
            if (layeredLocal.Count == 0) {
                Log.ErrorRaw("CmdSolidRough: クリア領域が空（層0）。");
                ElvovexSafe.NotifyFailure("クリア領域が生成されませんでした（ストックと完成形状の断面差が空です）。", "ツールパス生成エラー");
                return Result.Failure;
            }

            // クリア領域を文書に配置
            var layeredIdsAtOwnZ = PlaceLayersIntoDoc(doc, layeredLocal, refPlane, path, interactive);
            // A layer whose curves all failed world conversion is left out of layeredIdsAtOwnZ, so
            // these counts can be lower than those above.
            int totalIds = 0;
            foreach (var (_, ids) in layeredIdsAtOwnZ) totalIds += ids.Count;
            Log.InfoRaw($"CmdSolidRough: PlaceLayersIntoDoc layers={layeredIdsAtOwnZ.Count} totalIds={totalIds}");

            // 層ごとの曲線 ID をプラグインに渡す
            IxneRaPlugin.Instance.CamPathResult_LayeredIds_AtOwnZ = layeredIdsAtOwnZ;

            // AlbenoCNCSim 用の素材も登録する（失敗してもツールパス生成は成功のまま）。
            RegisterCncSimStock(doc, stock, refPlane, path, tol, stockBottomLocalZ, stockTopLocalZ);

            // The placed curves become visible only after this redraw.
            doc.Views.Redraw();
            Log.InfoRaw("CmdSolidRough.RunCommandCore: end (Success)");
            return Result.Success;
        }

        /// <summary>
        /// AlbenoCNCSim 用の素材を生成して IxneRaPlugin.Instance.StockMesh に登録する。
        /// スライス範囲が素材の Z 範囲より狭い場合は、素材をその範囲でクランプしてから登録する。
        /// 失敗してもツールパス生成結果には影響させない（ログに記録するだけ）。
        /// </summary>
        private static void RegisterCncSimStock(RhinoDoc doc, GeometryBase stock, Plane refPlane,
            PathData2 path, double tol, double stockBottomZ, double stockTopZ) {
            try {
                // The same range function as slicing is used, so the simulator stock covers
                // exactly the sliced band.
                var (z0, z1) = GetScanLocalZRange(stockBottomZ, stockTopZ, path);
                GeometryBase simStock = stock;
                // Clamping is done only when the band is narrower than the stock by more than 1e-6
                // at either end.
                bool clamped = z0 > stockBottomZ + 1e-6 || z1 < stockTopZ - 1e-6;
                if (clamped) {
                    if (!CncSimStockBuilder.TryClampToLocalZ(stock, refPlane, z0, z1, tol,
                            out var clampedNow, out string clampMsg)) {
                        Log.WarnRaw("CmdSolidRough: AlbenoCNCSim用素材のZクランプに失敗したため素材を登録しません。" + clampMsg);
                        return;
                    }
                    simStock = clampedNow!;
                }
                // The mesh is built first, and the stock data only if that succeeds. The scale
                // converts model units to millimetres, for example 25.4 for an inch document.
                if (!CncSimStockBuilder.TryCreateClosedMesh(simStock, out var closedMesh, out string msg)
                    || !CncSimStockBuilder.TryCreateStockMesh(closedMesh!,
                            RhinoMath.UnitScale(doc.ModelUnitSystem, UnitSystem.Millimeters),
                            out var stockMeshData, out msg)) {
                    Log.WarnRaw("CmdSolidRough: AlbenoCNCSim用素材を登録できません。" + msg);
                    return;
                }
                IxneRaPlugin.Instance.StockMesh = stockMeshData;
                RhinoApp.WriteLine($"AlbenoCNCSim用の素材に荒加工のストックを登録しました" +
                    (clamped ? "（Z範囲でクランプ）" : "") + "。");
            } catch (Exception ex) {
                Log.Error(ex, "CmdSolidRough: AlbenoCNCSim用素材の登録で例外。");
            }
        }

        /// <summary>Brep か Mesh を 1 個ピックする。Extrusion は Brep に変換する。</summary>
        private static bool TrySelectSolid(RhinoDoc doc, string prompt, out GeometryBase geom) {
            // geom must be assigned on every path, and callers use it only when true is returned.
            geom = null!;
            var go = new GetObject();
            go.SetCommandPrompt(prompt);
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Extrusion;
            // An object already selected before the command started can be used without picking
            // again.
            go.EnablePreSelect(true, true);
            var rc = go.Get();
            if (rc != GetResult.Object) { RhUtils.Error(prompt + "：選択されませんでした。"); return false; }
            var obj = go.Object(0).Object();
            GeometryBase? g = obj?.Geometry;
            // An extrusion is converted so callers only ever receive a Brep or a Mesh.
            if (g is Extrusion ex) g = ex.ToBrep();
            if (g is Brep || g is Mesh) { geom = g!; return true; }
            // A pick whose geometry is neither Brep nor Mesh after conversion is reported as a
            // failure.
            ElvovexSafe.NotifyFailure(prompt + "：Brep/Mesh を選択してください。","ツールパス生成エラー");
            return false;
        }

        private static List<(double z, List<Guid> ids)> PlaceLayersIntoDoc(
            RhinoDoc doc, List<(double z, List<Curve> loops)> layeredLocal, Plane refPlane,
            PathData2 path, bool interactive) {
            var layeredIdsAtOwnZ = new List<(double z, List<Guid> ids)>(layeredLocal.Count);
            // All generated curves go to this layer, which is created if missing.
            int layerIndex = RhUtils.GetLayerIndex_ForceCreate(doc, "ELVOVEX_TP_CALC");
            // Ramp segments are built with the document's absolute tolerance, not with the path
            // precision used for slicing.
            double curveTol = doc.ModelAbsoluteTolerance;
            // ランプ区間は非対話実行時だけ付ける。
            bool rampEnabled = !interactive && path.PocketRough.ApprRampDeg > 0 && path.PocketRough.ApprRampDeg < 90;

            // Ramps also require ApprRampDeg strictly between 0 and 90, so 0 or 90 degrees
            // disables them.
            foreach (var (zLocal, localCurves) in layeredLocal) {
                var tagged = BuildTaggedLayerCurves(localCurves, zLocal, rampEnabled,
                    path.PocketRough.ApprRampDeg, path.ZLayer.ZApr, curveTol);

                var ids = new List<Guid>(tagged.Count);
                foreach (var (curve, isRamp, marker, hasMarker) in tagged) {
                    // A curve that cannot be converted to world space is skipped, and placing
                    // continues with the rest.
                    Curve? wc = CPlaneTransform.LocalToWorld(refPlane, curve);
                    if (wc == null) continue;
                    Guid gid = doc.Objects.AddCurve(wc);
                    var ro = doc.Objects.Find(gid);
                    // Ramp and cut curves are told apart only by this type attribute.
                    CamGeomAttributes.SetTypeValue(ro.Attributes, isRamp ? "RAMP" : "CUT");
                    if (hasMarker)   // ランプ弧にはマーカーを持たせる
                        CamGeomAttributes.SetMarkerRampArc(ro.Attributes, marker);
                    ro.Attributes.LayerIndex = layerIndex;
                    // The changed attributes and the layer take effect only after this commit.
                    ro.CommitChanges();
                    ids.Add(gid);
                }
                // A layer whose curves were all skipped is left out of the result.
                if (ids.Count > 0) layeredIdsAtOwnZ.Add((zLocal, ids));
            }
            return layeredIdsAtOwnZ;
        }
    }
}
