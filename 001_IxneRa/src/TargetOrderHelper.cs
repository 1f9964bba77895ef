/*
 * Asks the user how a set of targets should be ordered and returns that order as a list of indices
 * into the targets. PromptOrder offers the OrderingMode names as a command-line list. Enter, or
 * leaving Auto selected, runs a greedy nearest-neighbor chain from the first clicked target;
 * AlongCurve hands off to a curve pick; any other mode is ordered by axis through the
 * TargetOrdering helpers. Cancel at either prompt returns false with a null order.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using static ELVOVEX.Libs.TargetOrdering;

namespace IxneRa
{
    internal static class TargetOrderHelper
    {
        // 加工順を対話的に選ぶ。
        // Enterで自動(最初の選択要素から最近傍順)、それ以外は選んだモードで決める。
        internal static bool PromptOrder(
            RhinoDoc doc,
            IReadOnlyList<TargetRef> targets,
            int firstClickedIndex,
            out List<int> order)
        {
            // With zero or one target there is nothing to choose, so the identity order is
            // returned without prompting, and a null list yields an empty order.
            if (targets == null || targets.Count <= 1)
            {
                order = Enumerable.Range(0, targets?.Count ?? 0).ToList();
                return true;
            }

            var go = new GetOption();
            go.SetCommandPrompt("加工順を選択してください（Enterで自動：最初の選択要素から最近傍順）");
            go.AcceptNothing(true);

            // The chosen list index is later cast straight to OrderingMode, so the enum values
            // must run 0, 1, 2 and so on in the same order as the names.
            int optIdx = go.AddOptionList("Order", typeof(OrderingMode).GetEnumNames(), (int)OrderingMode.Auto);

            OrderingMode? chosen = null;
            while (true)
            {
                var res = go.Get();
                // Picking an option only records the mode and prompts again; the loop ends on
                // Enter or on any result other than Option or Cancel.
                if (res == GetResult.Option)
                {
                    if (go.OptionIndex() == optIdx)
                        chosen = (OrderingMode)go.Option().CurrentListOptionIndex;
                    continue;
                }
                if (res == GetResult.Cancel)
                {
                    order = null;
                    return false;   // キャンセル
                }
                break;
            }

            if (chosen == null || chosen == OrderingMode.Auto)
            {
                order = GreedyNearestNeighborChain(targets, firstClickedIndex);
                return true;
            }

            if (chosen == OrderingMode.AlongCurve)
                return PromptAlongOrderCurve(doc, targets, out order);

            order = OrderByAxis(targets, chosen.Value);
            return true;
        }

        // AlongCurve: 並び替え曲線Dをピックして、各ターゲットの始点を
        // そのカーブへ射影したパラメータで並べる。
        private static bool PromptAlongOrderCurve(
            RhinoDoc doc,
            IReadOnlyList<TargetRef> targets,
            out List<int> order)
        {
            Result res = RhinoGet.GetOneObject(
                "並び替えの基準となる曲線Dを選択",
                false,
                ObjectType.Curve,
                out var objRef);
            if (res != Result.Success) { order = null; return false; }

            var curve = objRef.Curve();
            if (curve == null) { order = null; return false; }

            // Indexed like targets, so each curve parameter stays tied to its target's position in
            // the list.
            var paramOfTarget = new double[targets.Count];
            for (int i = 0; i < targets.Count; i++)
            {
                curve.ClosestPoint(targets[i].Start, out double t);
                paramOfTarget[i] = t;
            }

            order = OrderByCurveParameter(paramOfTarget);
            return true;
        }
    }
}
