/*
 * Pure calculations behind choosing a curve's direction from a user pick: whether the picked
 * parameter lies past the domain midpoint, and which candidate point lies nearest to the pick.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>方向決定まわりの純粋ロジック。</summary>
    public static class CurveDirectionMath
    {
        /// <summary>
        /// A pick exactly at the midpoint does not reverse; only strictly greater parameters do.
        /// Example: for domain [0,10], t=5 gives false and t=5.1 gives true.
        /// </summary>
        public static bool IsReversedForPick(Interval domain, double tAtPick)
        {
            // 既存仕様：ドメイン中央より右（パラメータが大きい側）で Reverse
            return tAtPick > domain.Mid;
        }

        /// <summary>
        /// closestPoints から pick に最も近いインデックスを返す。
        /// 距離²の厳密比較で、同距離なら先のインデックスが勝つ。空または null は -1。
        /// </summary>
        public static int IndexOfNearest(IReadOnlyList<Point3d> closestPoints, Point3d pick)
        {
            if (closestPoints == null || closestPoints.Count == 0) return -1;
            int best = 0;
            // Squared distances keep the same order as real distances without taking square roots.
            double bestD = pick.DistanceToSquared(closestPoints[0]);
            for (int i = 1; i < closestPoints.Count; i++)
            {
                double d = pick.DistanceToSquared(closestPoints[i]);
                if (d < bestD) { bestD = d; best = i; }
            }
            return best;
        }
    }
}
