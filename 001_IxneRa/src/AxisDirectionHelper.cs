/*
 * Gives two direction helpers for curves. One reverses a copy and leaves the input curve
 * untouched. The other prompts the user to click near a curve end to decide whether the traversal
 * should be flipped.
 */
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using static ELVOVEX.Libs.RhUtils;

namespace IxneRa
{
    /// <summary>Curve の進行方向に関するヘルパー</summary>
    internal static class AxisDirectionHelper
    {
        /// <summary>
        /// Curve を複製して反転した Curve を返します。
        /// </summary>
        internal static Curve ReversedCopy(Curve curve)
        {
            // Reverses a duplicate so the caller's curve keeps its original direction.
            var reversed = curve.DuplicateCurve();
            reversed.Reverse();
            return reversed;
        }

        /// <summary>
        /// ユーザーに進行方向の反転要否を対話的に確認する。
        /// </summary>
        /// <param name="curves">進行方向図示用の Curve</param>
        /// <param name="reverse">反転が必要なら true</param>
        /// <returns>true = 確定、false = キャンセル</returns>
        internal static bool PromptReverse(IReadOnlyList<Curve>? curves, out bool reverse)
        {
            reverse = false;
            // With no curves to display there is nothing to confirm, so it succeeds with reverse
            // left false.
            if (curves == null || curves.Count == 0)
            {
                return true;
            }

            var gp = new GetCurveTraversalDirection(curves);
            gp.SetCommandPrompt("進行方向を確認（端点近くをクリックで確定、Enter で反転なし）");
            gp.AcceptNothing(true);

            var result = gp.Get();
            if (result == GetResult.Point)
            {
                reverse = gp.ComputeReversedAt(gp.Point());
                DebugStr($"AxisDirectionHelper: reverse={reverse}");
                return true;
            }
            if (result == GetResult.Nothing)
            {
                reverse = false;
                DebugStr("AxisDirectionHelper: reverse=False (Enter)");
                return true;
            }
            // Any other result, such as Escape, counts as a cancel, and reverse stays false from
            // the start.
            return false;
        }
    }
}
