/*
 * Lets the user pick leader annotations whose text sets a tool X reference mode, an X angle and an
 * R angle, and attaches each one as a pose hint to the nearest point of the built PV lines. For
 * each leader, the tip comes from its first 2D point and the text is parsed from '&'-separated
 * tokens. Leaders whose tip or text fails are copied to the error layer and reported together in
 * one dialog. After the loop, each line's hints are sorted by point index and drawn on the hint
 * layer. The layer ids are shared through RhUtils and are prepared only when an id is still
 * negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELVOVEX.Libs;

namespace IxneRa
{
    internal static class AxisLeaderRotationHelper
    {
        /// <summary>
        /// Adds to the Hints of the passed lines in place. Every path returns Success, including no
        /// selection and leaders that all fail, so the result does not show whether any hint was
        /// added.
        /// </summary>
        internal static Rhino.Commands.Result PromptAndApply(Rhino.RhinoDoc doc, System.Collections.Generic.IReadOnlyList<PVLine> builtPvLists)
        {
            // A null or empty list returns before any prompt, so nothing is hinted or drawn.
            if (builtPvLists == null || builtPvLists.Count == 0)
                return Rhino.Commands.Result.Success;

            Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
            go.SetCommandPrompt("工具姿勢・バフR接触角を指定する引き出し線(Leader)を選択（不要ならEnter）");
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Annotation;
            // Narrows annotation objects down to Leader geometry, so other annotation types cannot
            // be picked.
            go.SetCustomGeometryFilter((rhObj, geom, ci) => geom is Rhino.Geometry.Leader);
            go.EnablePreSelect(false, true);
            // Enter with nothing selected ends the prompt with a result other than Object, and the
            // check below then skips both hinting and drawing.
            go.AcceptNothing(true);

            Rhino.Input.GetResult res = go.GetMultiple(0, 0);

            if (res != Rhino.Input.GetResult.Object)
            {
                RhUtils.DebugStr($"[Leader] 引き出し線の選択なし（GetResult={res}）。ヒントは付与しません。");
                return Rhino.Commands.Result.Success;
            }

            RhUtils.DebugStr($"[Leader] 引き出し線 {go.ObjectCount} 個を選択。builtPvLists.Count={builtPvLists.Count}");

            // Collects only tip and text failures. A leader with no nearest point is skipped
            // without an entry.
            List<FormatError> errors = new List<FormatError>();
            foreach (var or in go.Objects())
            {
                var leader = or.Geometry() as Rhino.Geometry.Leader;
                if (leader == null) continue;

                // 一時デバッグ: Leader の中身をダンプ
                RhUtils.DebugStr($"[Leader] Points2D=[{string.Join(", ", leader.Points2D)}] Plane.Origin={leader.Plane.Origin}");

                // When the tip cannot be found, the error records Point3d.Unset as its position.
                if (!TryGetLeaderTip(leader, out Rhino.Geometry.Point3d tip))
                {
                    RhUtils.Error($"引き出し線の先端点を取得できませんでした。");
                    errors.Add(new FormatError(Rhino.Geometry.Point3d.Unset, leader.PlainText ?? "", "先端点を取得できません"));
                    DuplicateToErrorLayer(doc, leader);
                    continue;
                }

                string text = (leader.PlainText ?? "").Trim();
                // Blank text parses as success with all three values null, so a blank leader still
                // adds a hint whose pose fields are all null.
                if (!TryParseToolPoseText(text, out var xMode, out var xAngleDeg, out var rAngleDeg, out var error))
                {
                    RhUtils.Error($"引き出し線のテキスト「{text}」を解釈できません: {error}");
                    errors.Add(new FormatError(tip, text, error ?? "書式エラー"));
                    DuplicateToErrorLayer(doc, leader);
                    continue;
                }

                RhUtils.DebugStr($"[Leader] tip={tip} text=\"{text}\" xMode={xMode} xAngleDeg={xAngleDeg} rAngleDeg={rAngleDeg}");

                // ヒントをセット
                if (!TryFindNearestPv(builtPvLists, tip, out int listIdx, out int ptIdx, out double distance))
                {
                    RhUtils.DebugStr($"[Leader] 最近傍 PV3 が見つかりません（builtPvLists が空）。スキップ。");
                    continue;
                }

                // For FixedTangent, the tangent at the hinted point is captured now. Other modes
                // leave it null.
                RedundantHint_ToolPose hintedPointInfo = new RedundantHint_ToolPose
                {
                    IndexForPV3 = ptIdx,
                    XMode = xMode,
                    XAngleDeg = xAngleDeg,
                    RAngleDeg = rAngleDeg,
                    FixedTangentAtHint = (xMode == ToolXRefMode.FixedTangent) ? builtPvLists[listIdx].Points[ptIdx].Tangent : null,
                };
                // Several leaders can hint the same point, and those hints are all kept with no
                // merging.
                builtPvLists[listIdx].Hints.Add(hintedPointInfo);
                RhUtils.DebugStr($"[Leader] tip={tip} -> PVLine[{listIdx}] pt[{ptIdx}] Pt={builtPvLists[listIdx].Points[ptIdx].Pt} distance={distance:F4} xMode={xMode} xAngle={xAngleDeg} rAngle={rAngleDeg}");
            }

            // Leaders come in selection order, so sorting puts the hints in path order. List.Sort
            // is unstable, so hints with equal indices may end up in any order.
            foreach (var pv in builtPvLists)
                pv.Hints.Sort((a, b) => a.IndexForPV3.CompareTo(b.IndexForPV3));

            // Hints
            for (int i = 0; i < builtPvLists.Count; i++)
            {
                var hints = builtPvLists[i].Hints;
                RhUtils.DebugStr($"[Leader] PVLine[{i}] Hints.Count={hints.Count}"
                    + (hints.Count > 0 ? " [" + string.Join(", ", hints.OfType<RedundantHint_ToolPose>().Select(h => $"(idx={h.IndexForPV3}, xMode={h.XMode}, xAngle={h.XAngleDeg}, rAngle={h.RAngleDeg})")) + "]" : ""));
            }

            if (errors.Count > 0)
            {
                string details = string.Join("\n", errors.Select(e => $"位置={e.Tip} テキスト=\"{e.Text}\": {e.Reason}"));
                System.Windows.Forms.MessageBox.Show(
                    $"引き出し線の書式エラーが {errors.Count} 件あります（該当Leaderは ELVOVEX_TP_ERROR レイヤーに複製されました）:\n\n{details}",
                    "引き出し線 書式エラー",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }

            // Drawing runs even when no hint was added or every leader failed.
            DrawHintVisualization(doc, builtPvLists);
            return Rhino.Commands.Result.Success;
        }

        /// <summary>
        /// ヒント可視化する
        /// </summary>
        private static void DrawHintVisualization(Rhino.RhinoDoc doc, IReadOnlyList<PVLine> builtPvLists)
        {
            // A negative id means the layers are not prepared yet. If preparing them fails,
            // drawing is skipped, but the hints already attached stay.
            if (RhUtils.ToolPathHintLayerId < 0)
            {
                if (!RhUtils.PrepareToolPathLayers(doc))
                {
                    RhUtils.Error("ヒント可視化レイヤーの準備に失敗しました。");
                    return;
                }
            }

            // 標準Xは現在の工具オブジェクト差し込み先設定から取得する
            ToolData2 currentTool = IxneRaPlugin.Instance.CamProperty.Tools.GetCurrentItem();
            // With no current tool, or a tool without a custom TCP, the standard X is world X
            // (1,0,0) and the fallback mode is Tangent. Both are passed to the X-direction
            // drawing.
            Rhino.Geometry.Vector3d stdTxDir = (currentTool != null && currentTool.Tcp.UseCustomTcp)
                ? currentTool.Tcp.TcpXWorldDir
                : new Rhino.Geometry.Vector3d(1, 0, 0);
            ToolXRefMode fallbackMode = ToolPoseHintResolver.ToToolXRefMode(
                (currentTool != null && currentTool.Tcp.UseCustomTcp)
                    ? currentTool.Tcp.TcpXMode
                    : TcpXMode.Tangent);

            foreach (var pvLine in builtPvLists)
            {
                pvLine.DrawHintTextDotsInDocument(doc, RhUtils.ToolPathHintLayerId);
                pvLine.DrawHintedXDirInDocument(doc, ElvovexConfig.CurrentPVListVectorLength, RhUtils.ToolPathHintLayerId, stdTxDir, fallbackMode);
            }
            doc.Views.Redraw();
        }

        /// <summary>
        /// Tokens are joined by '&amp;'. Each one is XW (World), XT (Tangent) or XF (FixedTangent)
        /// followed by a number, or R followed by a number. Codes are case-insensitive. For
        /// example, "xt30 &amp; R-15" gives Tangent, 30 and -15. Each family may appear at most
        /// once, and a missing family stays null.
        /// </summary>
        private static bool TryParseToolPoseText(string text,
            out ToolXRefMode? xMode, out double? xAngleDeg, out double? rAngleDeg, out string error)
        {
            xMode = null; xAngleDeg = null; rAngleDeg = null; error = null;
            if (string.IsNullOrWhiteSpace(text)) return true;

            // Text made only of '&' and spaces has no tokens and is an error, unlike blank text.
            string[] tokens = text.Split('&').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
            if (tokens.Length == 0)
            {
                error = "有効なトークンがありません";
                return false;
            }

            bool xSet = false;
            bool rSet = false;
            foreach (var tok in tokens)
            {
                // Guarantees the Substring calls below have a two-character prefix to cut. A bare
                // "R" is rejected here.
                if (tok.Length < 2) { error = $"トークン「{tok}」が短すぎます（英字コード+数値が必要）"; return false; }

                // X is tested before R, so the prefixes never overlap. A token such as "XQ5"
                // matches neither test and falls to the error branch.
                if (tok.StartsWith("XW", StringComparison.OrdinalIgnoreCase)
                    || tok.StartsWith("XT", StringComparison.OrdinalIgnoreCase)
                    || tok.StartsWith("XF", StringComparison.OrdinalIgnoreCase))
                {
                    if (xSet) { error = "X系統(XW/XT/XF)が複数回指定されています"; return false; }
                    // "XW" alone passes the length check but leaves an empty number, which fails
                    // to parse.
                    string angStr = tok.Substring(2);
                    if (!TryParseAngle(angStr, out double ang))
                    {
                        error = $"「{tok}」の数値部分「{angStr}」を角度に変換できません";
                        return false;
                    }
                    string code = tok.Substring(0, 2).ToUpperInvariant();
                    // The default arm covers XT, since only the three listed prefixes reach this
                    // switch.
                    ToolXRefMode mode = code switch
                    {
                        "XW" => ToolXRefMode.World,
                        "XF" => ToolXRefMode.FixedTangent,
                        _ => ToolXRefMode.Tangent,
                    };
                    xMode = mode;
                    xAngleDeg = ang;
                    xSet = true;
                }
                else if (tok.StartsWith("R", StringComparison.OrdinalIgnoreCase))
                {
                    if (rSet) { error = "R系統(R)が複数回指定されています"; return false; }
                    string angStr = tok.Substring(1);
                    if (!TryParseAngle(angStr, out double ang))
                    {
                        error = $"「{tok}」の数値部分「{angStr}」を角度に変換できません";
                        return false;
                    }
                    rAngleDeg = ang;
                    rSet = true;
                }
                else
                {
                    error = $"トークン「{tok}」の先頭が XW/XT/XF/R のいずれでもありません";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Invariant culture makes '.' the decimal separator whatever the locale. Float style
        /// allows a sign, an exponent and surrounding whitespace, but no thousands separators.
        /// </summary>
        private static bool TryParseAngle(string s, out double angle)
        {
            return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out angle);
        }

        /// <summary>
        /// Copies the faulty leader onto the error layer so the user can find it, and leaves the
        /// original object where it is.
        /// </summary>
        private static void DuplicateToErrorLayer(Rhino.RhinoDoc doc, Rhino.Geometry.Leader leader)
        {
            if (RhUtils.ToolPathErrorLayerId < 0)
            {
                if (!RhUtils.PrepareToolPathLayers(doc)) { RhUtils.Error("エラーレイヤーの準備に失敗しました。"); return; }
            }

            // Adds a duplicate, so the leader that was picked is not moved or changed.
            var duplicated = (Rhino.Geometry.Leader)leader.Duplicate();
            var attrs = new Rhino.DocObjects.ObjectAttributes { LayerIndex = RhUtils.ToolPathErrorLayerId };
            var id = doc.Objects.AddLeader(duplicated, attrs);
            if (id == System.Guid.Empty)
                RhUtils.DebugStr($"[Leader] エラーレイヤーへの複製に失敗しました（AddLeaderがGuid.Emptyを返却）。");
        }

        /// <summary>
        /// Maps the first 2D point through the leader's plane. For example, (2,3) gives Origin +
        /// 2·XAxis + 3·YAxis. The result is false when that point is invalid.
        /// </summary>
        private static bool TryGetLeaderTip(Rhino.Geometry.Leader leader, out Rhino.Geometry.Point3d tip)
        {
            tip = Rhino.Geometry.Point3d.Unset;

            var pts2d = leader.Points2D;
            if (pts2d == null || pts2d.Length == 0) return false;

            Rhino.Geometry.Point2d p = pts2d[0];
            tip = leader.Plane.PointAt(p.X, p.Y);
            return tip.IsValid;
        }

        /// <summary>
        /// Scans every point of every line by squared distance and takes the square root once at
        /// the end. The strict less-than keeps the first point found on ties, so the lower line
        /// index and then the lower point index wins.
        /// </summary>
        private static bool TryFindNearestPv(IReadOnlyList<PVLine> pvLists, Rhino.Geometry.Point3d tip, out int listIdx, out int ptIdx, out double distance)
        {
            listIdx = -1;
            ptIdx = -1;
            double best = double.MaxValue;
            for (int li = 0; li < pvLists.Count; li++)
            {
                var pts = pvLists[li].Points;
                for (int pi = 0; pi < pts.Count; pi++)
                {
                    double d = pts[pi].Pt.DistanceToSquared(tip);
                    if (d < best)
                    {
                        best = d;
                        listIdx = li;
                        ptIdx = pi;
                    }
                }
            }
            // Distance is NaN when no point was found, for example when every line is empty.
            distance = listIdx >= 0 ? Math.Sqrt(best) : double.NaN;
            return listIdx >= 0;
        }

        /// <param name="Tip">Leader 先端点（書式エラー発生位置）。特定できなかった場合は Point3d.Unset。</param>
        /// <param name="Text">Leader のテキスト（書式エラー理由表示用）。</param>
        /// <param name="Reason">書式エラーの理由。</param>
        private readonly record struct FormatError(Rhino.Geometry.Point3d Tip, string Text, string Reason);
    }
}
