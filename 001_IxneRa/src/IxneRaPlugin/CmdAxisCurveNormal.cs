/*
 * Builds one continuous toolpath along a picked curve, with tool-axis normals taken from one or
 * more picked straight lines and blended by arc length along that curve. The steps run in order:
 * prepare the CAM layers, pick and optionally reverse the curve, and collect line directions,
 * including members of groups. Next come the machine projection settings and the optional Z picks.
 * BuildAndOrient then turns the lines into coordList, and EffectiveBlendLength fixes blendLength.
 * Sampling, feed-region classification and both lead-arc normal callbacks all read coordList and
 * blendLength, so both must exist before those steps run. The finished PVLine is optionally drawn,
 * is appended to the plugin's CamPathResult_PV_Continuous, and may get leader rotation.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ELVOVEX.Forms.ElvovexRhinoWinForms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace IxneRa
{
	/// <summary>
	/// 通過曲線と法線ベクトル（直線）の指定からツールパスを生成するコマンド
	/// </summary>
	public class CmdAxisCurveNormal : Command
	{
		public CmdAxisCurveNormal() { Instance = this; }
		public static CmdAxisCurveNormal Instance { get; private set; }
		public override string EnglishName => "ElvovexAxisCurveNormal";

		/// <summary>
		/// The work runs through ElvovexSafe.Cmd under the command name, and RunCommandCore stays
		/// internal so other code can call it directly.
		/// </summary>
		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
			=> ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

		/// <summary>
		/// Returns Failure only for a null curve and a non-success result from the leader rotation
		/// step. User aborts and invalid settings return Cancel.
		/// </summary>
		internal Result RunCommandCore(RhinoDoc doc, RunMode mode)
		{
			// ツールパス生成先となるCAMレイヤーを準備
			if (!RhUtils.PrepareToolPathLayers(doc))
			{
				ElvovexSafe.NotifyFailure("CAMレイヤーの作成に失敗しました。", "ツールパス生成エラー");
				return Result.Cancel;
			}

			// 通過曲線を選択
			var goCurve = new GetObject();
			goCurve.SetCommandPrompt("通過曲線を選択");
			goCurve.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
			// Preselected objects are not taken, so the user always picks the curve during the
			// command.
			goCurve.EnablePreSelect(false, true);
			goCurve.Get();
			if (goCurve.CommandResult() != Result.Success)
				return goCurve.CommandResult();
			var targetCurve = goCurve.Object(0).Curve();
			if (targetCurve == null)
			{
				ElvovexSafe.NotifyFailure("無効な曲線が選択されました。", "ツールパス生成エラー");
				return Result.Failure;
			}

			// 通過曲線の向き選択（反転ならデータ編集中の複製のみ反転、元オブジェクトは保持）
			if (!AxisDirectionHelper.PromptReverse(new[] { targetCurve }, out bool flipCurveArc))
				return Result.Cancel;
			// Only the working copy is reversed. Every arc-length coordinate below is then
			// measured from the new start point.
			if (flipCurveArc) targetCurve = AxisDirectionHelper.ReversedCopy(targetCurve);

			// 法線ベクトルを選択（複数選択 or グループ可、1本以上）
			// 複数指定時は曲線のアークレングス座標に沿って補間して主法線とする。
			var goCoord = new GetObject();
			goCoord.SetCommandPrompt("法線ベクトル（直線）を選択（1本以上、複数またはグループ可）");
			goCoord.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
			goCoord.EnablePreSelect(false, true);
			goCoord.GroupSelect = true;    // グループ選択可
			var goCoordResult = goCoord.GetMultiple(1, 0);   // 0=上限なし
			if (goCoordResult != GetResult.Object)
			{
				RhUtils.Error("法線ベクトルが選択されませんでした。");
				return Result.Cancel;
			}

			// 選択またはグループ指定されたオブジェクトを全てCollectWithGroupMembers関数で集めて順番に処理
			var vecList = new List<(Point3d start, Vector3d dir)>();
			int nonLinearCount = 0;      // 直線でない曲線の本数
			foreach (var obj in RhUtils.CollectWithGroupMembers(doc, goCoord.Objects()))
			{
				// Objects that are not curves, and curves that are not linear, are counted and
				// skipped.
				if (obj.Geometry is not Curve c || !c.IsLinear()) { nonLinearCount++; continue; } // 直線でない
				var s = c.PointAtStart;
				// The direction follows how the line was drawn, from start to end; a line from
				// (0,0,0) to (0,0,5) gives (0,0,1). BuildAndOrient may flip it later.
				var dir = c.PointAtEnd - c.PointAtStart;
				// A zero-length line cannot be unitized, so it is dropped without being counted in
				// nonLinearCount.
				if (!dir.Unitize()) continue;
				vecList.Add((s, dir));
			}
			if (nonLinearCount > 0)
				RhinoApp.WriteLine($"直線でない曲線が {nonLinearCount} 本含まれていたため、無視しました。");
			if (vecList.Count < 1)      // 法線ベクトル方向指示直線
			{
				ElvovexSafe.NotifyFailure("有効な法線ベクトルが1本以上必要です。", "ツールパス生成エラー");
				return Result.Cancel;
			}

			// ツールパスデータを取得
			var path = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();

			// 回転軸種別・到達可能方向による投影パラメータを解決（未登録時はここで中断）
			if (!AxisNormalHelper.TryGetProjectionParams(doc, out var machineAxis, out var refPlane,
				out double maxDeviationDeg)) return Result.Cancel;

			// ZStartPick / ZEndPickがONの場合、ビューポートでZ座標をピックする
			if (path != null && (path.ZLayer.ZStartPick || path.ZLayer.ZEndPick))
			{
				// The default pick height is the curve start expressed in refPlane local
				// coordinates.
				double defaultZ = CPlaneTransform.WorldToLocal(refPlane, targetCurve.PointAtStart).Z;
				if (!CmdUtils.TryPickZStartEnd(refPlane, defaultZ, path.ZLayer.ZStartPick, path.ZLayer.ZEndPick,
					"開始Z位置をピックしてください", "終了Z位置をピックしてください"))
				{
					RhUtils.Error("ZStart/ZEnd位置のピックがキャンセルまたは無効です。");
					return Result.Cancel;
				}
				// The Z override is applied only after both requested picks succeed.
				CmdUtils.ApplyZStartEndOverride(path);
			}

			var machine = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem();

			// 自動反転の有効状態
			bool autoReverseEnabled = path?.Axis.AutoReverseToolAxis ?? false;

			// 法線ベクトルを曲線進行方向・機械の回転軸可動域に合わせて向きを揃え、座標リスト(coordList)を構築する
			List<(double s, Vector3d n)> coordList = CurveLengthNormalInterpolator.BuildAndOrient(
				targetCurve, vecList, autoReverseEnabled, machineAxis, machine, refPlane,
				out int trackFlippedCount, out int autoReversedCount, out string errMessage);
			if (errMessage != null)
			{
				ElvovexSafe.NotifyFailure(errMessage, "ツールパス生成エラー");
				return Result.Cancel;
			}
			if (autoReversedCount > 0)
				RhUtils.DebugStr($"法線ベクトル{autoReversedCount}本を機械の回転軸可動域に基づき自動反転しました。");
			if (trackFlippedCount > 0)
				RhUtils.DebugStr($"法線ベクトル{trackFlippedCount}本の向きを曲線進行方向に合わせて反転しました。");

			// 導入・退避リード部の法線補間も通過曲線の弧長座標に基づく。
			// 導入リードは進入端（開始）、退避リードは曲線末端（終了）で求める。
			var leadArc = path?.ToolLoc.LeadArc;
			var hasLeadArc = leadArc?.HasLeadArc ?? false;
			var arcLeadFollowPV = leadArc?.IsArcFollowPV ?? false;
			// 閉曲線・円弧導入/退避の有無に応じて有効な加減速区間長を求める
			double rawBlendLength = Math.Max(0.0, path?.Axis.NormalBlendLength ?? 0.0);
			// This may set the length to zero for a closed curve that has no follow-mode lead
			// arcs, as the message below states.
			double blendLength = CurveNormalSampling.EffectiveBlendLength(targetCurve.IsClosed,
				hasLeadArc, arcLeadFollowPV, rawBlendLength);
			if (blendLength != rawBlendLength)
			{
				RhUtils.DebugStr($"閉曲線で円弧導入・退避（Follow あり）が無いため、" +
					$"加減速区間長 L={rawBlendLength:F3}mm を 0 として扱います。");
			}
			RhUtils.DebugStr($"法線補間基準: 通過曲線の弧長, 加減速区間長L: {blendLength:F3}mm, " +
				$"法線ベクトル数: {coordList.Count}");

			// 通過曲線のポリライン化した頂点ごとに法線ベクトルを生成し、リスト化
			var pvLine = new PVLine();
			double maxDeviationUsed = 0.0;  // 法線の機械到達可能方向からのズレ角の最大値
			Polyline calcPolyline = CurveConvert.ToPolyline(targetCurve, path?.PathCommon.PathPrec ?? default, doc);
			var samples = CurveNormalSampling.BuildSamples(targetCurve, calcPolyline);

			// 送り速度の変化区間（加減速域・序変域）を反映する場合は、区間の境目に通過曲線の頂点を追加挿入する
			int blendPercent = FeedRegionPlanner.ClampPercent(path?.Axis.BlendFeedPercent ?? 100);
			int transitionPercent = FeedRegionPlanner.ClampPercent(path?.Axis.TransitionFeedPercent ?? 100);
			bool applyFeedRegions = blendPercent != 100 || transitionPercent != 100;
			if (applyFeedRegions)
			{
				// Boundary vertices come from the arc-length positions in coordList and the blend
				// length. When the vertex arc lengths are not ascending, the insertion is skipped
				// and only a debug note is written.
				samples = CurveNormalSampling.MergeFeedBoundaries(targetCurve, samples,
					coordList.Select(c => c.s), blendLength, out bool edgesOk);
				if (!edgesOk) RhUtils.DebugStr("頂点の弧長が昇順でないため、区間の境目への頂点追加を省略しました。");
			}

			// Each sample gives the point, its curve parameter and its arc length, and adds
			// exactly one PV3 in sample order.
			foreach (var (X, t, sArc) in samples)
			{
				var n = CurveLengthNormalInterpolator.Interpolate(coordList, sArc, blendLength);
				// 法線ベクトルを機械軸と回転基準面に基づいて投影
				n = AxisNormalHelper.ProjectNormal(n, machineAxis, refPlane, out double devDeg);
				if (AxisNormalHelper.IsDeviationExceeded(devDeg, maxDeviationDeg))
				{
					// エラー時は生成済みパスデータを破棄
					IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
					ElvovexSafe.NotifyFailure(
						$"法線方向と機械到達可能方向のなす角が {devDeg:F1}° です" +
						$"（許容値: {maxDeviationDeg}°）。" +
						"機械構成に適さない形状が含まれています。",
						"ツールパス生成エラー");
					return Result.Cancel;
				}
				// Only cutting samples count toward the reported maximum, because the lead-arc
				// callbacks discard their deviation.
				maxDeviationUsed = Math.Max(maxDeviationUsed, devDeg);

				var tangent = targetCurve.TangentAt(t);
				// w is perpendicular to both the tangent and the normal.
				var w = Vector3d.CrossProduct(tangent, n);
				var pv = new PV3(X, tangent, n, w, "")
				{
					ToolLoc = path != null ? path.ToolLoc.ToolLoc : ToolLocation.Left_G41
				};
				pvLine.Points.Add(pv);
			}

			// 送り速度の変化点を構築（加減速域・序変域）→ 導入/退避円弧の点に反映
			Func<double, NormalChangeRegion> classifyAt = sArc =>
				CurveLengthNormalInterpolator.ClassifyRegion(coordList, sArc, blendLength);
			int leadInPercent = 100;
			int leadOutPercent = 100;
			// Lead-arc percents are computed only for a closed curve with a positive blend length.
			// The probes sit just outside each end, so for a length of 100 they are -0.000001 and
			// 100.000001.
			if (applyFeedRegions && targetCurve.IsClosed && blendLength > 0)
			{
				// 閉曲線では導入・退避円弧の送り速度を端点の区間から求める
				leadInPercent = FeedRegionPlanner.LeadArcPercent(classifyAt, -1e-6, blendPercent);
				leadOutPercent = FeedRegionPlanner.LeadArcPercent(classifyAt, targetCurve.GetLength() + 1e-6, blendPercent);
			}
			if (applyFeedRegions)
			{
				// The sample arc lengths line up index for index with pvLine.Points, because each
				// sample added one point. leadInPercent is the starting percent.
				pvLine.FeedChanges = FeedRegionPlanner.BuildFeedChanges(samples.Select(x => x.Item3).ToList(),
					classifyAt, blendPercent, transitionPercent, leadInPercent);
				// 最後の変化点の送り速度と退避円弧の送り速度が異なる場合、末尾に変化点を追加する
				int lastChangePercent = pvLine.FeedChanges.Count > 0 ? pvLine.FeedChanges[pvLine.FeedChanges.Count - 1].Percent : leadInPercent;
				if (leadOutPercent != lastChangePercent)
					pvLine.FeedChanges.Add(new FeedPercentChange(pvLine.Points.Count, leadOutPercent));
			}

			// 導入リードの終点を特定するため、AddLeads前の先頭点を保持しておく。
			// PV3オブジェクトは AddLeads 内でも保持されるため、参照比較でインデックスを求める。
			var firstCutPv = pvLine.Points.Count > 0 ? pvLine.Points[0] : null;

			// パスデータの開始点・終了点にリード部を追加
			PVLeadArc.AddLeads(
				pvLine,
				leadArc?.LeadArcRadius ?? 0.0,
				leadArc?.LeadArcAngleDeg ?? 0.0,
				path?.PathCommon.PathPrec ?? default,
				doc,
				leadArc?.ArcDensityPV ?? 1.0,
				arcLeadFollowPV,
				targetCurve,
				(X) =>
				{
					// 導入/退避円弧の法線は通過曲線の弧長座標に基づいて補間する
					var nArc = CurveLengthNormalInterpolator.Interpolate(coordList,
						CurveNormalSampling.SignedLeadArcLength(targetCurve, X, true), blendLength);
					nArc = AxisNormalHelper.ProjectNormal(nArc, machineAxis, refPlane, out _);
					nArc.Unitize();
					return nArc;
				},
				leadArc?.ArcA_Coef ?? 0.0,
				(X) =>
				{
					var nArc = CurveLengthNormalInterpolator.Interpolate(coordList,
						CurveNormalSampling.SignedLeadArcLength(targetCurve, X, false), blendLength);
					nArc = AxisNormalHelper.ProjectNormal(nArc, machineAxis, refPlane, out _);
					nArc.Unitize();
					return nArc;
				}
			);

			// 導入リードの送り速度を先頭に設定し、導入リードの終点（切削開始点）のインデックスを求める
			if (applyFeedRegions)
			{
				// Inserted at index 0 only when the lead-in speed is not 100%.
				if (leadInPercent != 100) pvLine.FeedChanges.Insert(0, new FeedPercentChange(0, leadInPercent));
				int firstCutIndex = 0;
				while (firstCutIndex < pvLine.Points.Count && !ReferenceEquals(pvLine.Points[firstCutIndex], firstCutPv)) firstCutIndex++;
				RhUtils.DebugStr($"送り速度の変化点: {pvLine.FeedChanges.Count} 件" +
					$"（加減速 {blendPercent}%, 序変 {transitionPercent}%, " +
					$"導入円弧 {leadInPercent}%（{firstCutIndex}点）, 退避円弧 {leadOutPercent}%）");
			}

			RhUtils.DebugStr($"PVListが生成されました。 {pvLine.Points.Count} 点");

			// 計算中のPV3データをRhinoドキュメントに描画（Pointオブジェクトを追加）
			if (!IxneRaPlugin.Instance.ExecutingCreateCamPath)
			{
				// PVデータをツールパスレイヤーに追加描画
				List<Guid> guidlst = pvLine.DrawPVInDocument(doc, ElvovexConfig.CurrentPVListVectorLength, RhUtils.ToolPathCalcLayerId,
					ElvovexConfig.CurrentPVListPlotInterval, RhUtils.ToolPathPvVectorLayerId);

				// PVオブジェクトからグループを作成
				doc.Groups.Add(guidlst);
			}

			// 計算中に生成されたPVデータリストを追加
			IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Add(pvLine);

			// 6自由度の機械でボールエンド工具を使う場合は、引出線による回転指示を適用する
			if (MachineAxisKindExtensions.Is6DoF(machineAxis.GetValueOrDefault())
				&& IxneRaPlugin.Instance.CamProperty.Tools.GetCurrentItem()?.Shape.ToolShape == ToolShape.Ball)
			{
				var leaderResult = AxisLeaderRotationHelper.PromptAndApply(doc, new List<PVLine> { pvLine });
				if (leaderResult != Result.Success) return leaderResult;
			}

			// 通過曲線部分のズレ角の最大値と許容値を報告する
			AxisNormalHelper.ReportDeviationSummary(EnglishName, maxDeviationUsed, maxDeviationDeg);

			doc.Views.Redraw();
			return Result.Success;
		}
	}
}
