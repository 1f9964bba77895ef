/*
 * Lowers feed rates in a toolpath list in place. Tag 2/3 arc moves are slowed by their arc radius.
 * A Tag 1 line that follows a real position and is followed by another Tag 1 line is slowed in one
 * of two ways: at a sharp corner it is split so that its tail runs slow, otherwise it is slowed by
 * the radius of the circle through the three points. Apply records every original feed, builds a
 * new sequence in one pass, then refills the list with it. FeedFactor turns a radius into a
 * multiplier and ScaleFeed applies it to the integer feed.
 */
using System;
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    // 前後の切削ポイントとの折れ角が大きい直線を分割して送りを下げ、
    // それ以外の切削直線は外接円半径で送り調整する
    // Tag==2/3 の円弧セグメントは Radius(dst)で送り調整する
    public static class ArcCornerFeedSlowdown {
        /// <summary>
        /// Tolerance, in Pos units, for zero-length moves, degenerate triangles and the
        /// split-length comparison.
        /// </summary>
        private const double Eps = 1e-6;

        /// <summary>
        /// Returns 1.0 above R1, the slowdown fraction below R2, and a straight-line blend in
        /// between. With the defaults R1 200, R2 50 and 30%: radius 125 gives t 0.5 and 0.3 + 0.5 ×
        /// 0.7 = 0.65, radius 30 gives 0.3, and an infinite radius gives 1.0.
        /// </summary>
        public static double FeedFactor(double radius, ArcSlowdownParams p) {
            double factor = Math.Clamp(p.SlowdownPercent / 100.0, 0.0, 1.0);

            // A NaN radius means no slowdown.
            if (double.IsNaN(radius)) return 1.0;
            // R1 must exceed R2, otherwise the band is empty and the blend below would divide by
            // zero or flip sign.
            if (p.R1 <= p.R2) return 1.0;
            if (radius >= p.R1) return 1.0; // 十分大きい → 通常速度
            if (radius <= p.R2) return factor; // 十分小さい → 最低速度

            // 線形補間: R2→factor, R1→1.0
            double t = (radius - p.R2) / (p.R1 - p.R2);
            return factor + t * (1.0 - factor);
        }

        /// <summary>
        /// Returns early when disabled, when either argument is null or when the list is empty.
        /// Existing elements have their Feed changed in place, and each split corner inserts one
        /// clone, so the list can grow.
        /// </summary>
        public static void Apply(AxisPosList list, ArcSlowdownParams p) {
            if (list == null || p == null || !p.Enabled || list.Count == 0) return;

            double factor = Math.Clamp(p.SlowdownPercent / 100.0, 0.0, 1.0);
            // The threshold is in radians to match Deflection, which returns 0 to π; the default
            // 30° is about 0.524.
            double cornerRad = p.CornerAngleDeg * Math.PI / 180.0;

            int n = list.Count;
            // Feeds are captured before any element is modified, so every scaled value is computed
            // from the input feed.
            int[] basedFeed = new int[n];
            for (int i = 0; i < n; i++) basedFeed[i] = list[i].Feed;

            var result = new List<AxisPos>(n + 4);

            for (int i = 0; i < n; i++) {
                AxisPos a = list[i];
                ArcPos arcA = a as ArcPos;

                // 円弧セグメントはRadius(dst)で送り調整
                if (arcA != null && (a.Tag == 2 || a.Tag == 3)) {
                    double rad = Math.Sqrt(arcA.I * arcA.I + arcA.J * arcA.J + arcA.K * arcA.K);
                    a.Feed = ScaleFeed(basedFeed[i], FeedFactor(rad, p));
                    result.Add(a);
                    continue;
                }

                // 切削中の続き直線 (前後とも切削直線)
                if (a.Tag == 1 && i - 1 >= 0 && i + 1 < n) {
                    AxisPos prev = list[i - 1];
                    AxisPos next = list[i + 1];
                    if (IsRealPos(prev) && IsCuttingLinear(a) && IsCuttingLinear(next)) {
                        double totalDist = DistXYZ(prev, a);
                        double d1 = DistXY(prev, a);
                        double d2 = DistXY(a, next);
                        // Both XY lengths must be non-zero, so a purely vertical move into or out
                        // of the point is never slowed.
                        if (d1 > Eps && d2 > Eps) {
                            double deflectAngle = Deflection(prev, a, next);
                            if (deflectAngle >= cornerRad) {
                                // 折れ角が大きい → 直線を split 長で分割し、末尾側を最低速度で送る
                                if (totalDist > p.SplitLength + Eps) {
                                    // The split point sits SplitLength before a on the line from
                                    // prev. With totalDist 200 and split 50, lambda is 0.25 and
                                    // seg lands 150 from prev. seg keeps the original feed, and a
                                    // then covers the last 50 at the slowdown feed.
                                    double lambda = p.SplitLength / totalDist;
                                    AxisPos seg = (AxisPos)a.Clone();
                                    // Every axis up to AxisCount is interpolated, not just X, Y
                                    // and Z.
                                    for (int ax = 0; ax < seg.AxisCount; ax++)
                                        seg.Pos[ax] = a.Pos[ax] * (1.0 - lambda) + prev.Pos[ax] * lambda;
                                    seg.Tag = 1;
                                    seg.Feed = basedFeed[i];
                                    result.Add(seg);
                                }
                                a.Feed = ScaleFeed(basedFeed[i], factor);
                                result.Add(a);
                                continue;
                            }
                            // それ以外 → 直線のまま、外接円半径で送り調整
                            double radPT = Circumradius(prev, a, next);
                            a.Feed = ScaleFeed(basedFeed[i], FeedFactor(radPT, p));
                            result.Add(a);
                            continue;
                        }
                    }
                }

                result.Add(a);
            }

            // The same list object is refilled, so callers holding a reference see the new
            // sequence.
            list.Clear();
            list.AddRange(result);
        }

        /// <summary>
        /// The factor is clamped again and the product rounded to an integer, e.g. 1000 × 0.65 =
        /// 650.
        /// </summary>
        private static int ScaleFeed(int baseFeed, double factor) {
            return (int)Math.Round(baseFeed * Math.Clamp(factor, 0.0, 1.0));
        }

        /// <summary>
        /// The distance helpers index Pos[0..2] without checking, so they are only reached after
        /// this check passes.
        /// </summary>
        private static bool IsRealPos(AxisPos a) {
            // RawCmdPos / 未初期化座標(3軸未満 or Pos配列なし)を除外
            if (a is RawCmdPos) return false;
            if (a.AxisCount < 3 || a.Pos == null || a.Pos.Length < 3) return false;
            return true;
        }

        private static bool IsCuttingLinear(AxisPos a) {
            return IsRealPos(a) && a.Tag == 1;
        }

        private static double DistXYZ(AxisPos a, AxisPos b) {
            double dx = a.Pos[0] - b.Pos[0];
            double dy = a.Pos[1] - b.Pos[1];
            double dz = a.Pos[2] - b.Pos[2];
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        private static double DistXY(AxisPos a, AxisPos b) {
            double dx = a.Pos[0] - b.Pos[0];
            double dy = a.Pos[1] - b.Pos[1];
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // prev→curr と curr→next の方向ベクトル間の角度（0～π）
        private static double Deflection(AxisPos prev, AxisPos curr, AxisPos next) {
            double v1x = curr.Pos[0] - prev.Pos[0];
            double v1y = curr.Pos[1] - prev.Pos[1];
            double v1z = curr.Pos[2] - prev.Pos[2];
            double v2x = next.Pos[0] - curr.Pos[0];
            double v2y = next.Pos[1] - curr.Pos[1];
            double v2z = next.Pos[2] - curr.Pos[2];
            double l1 = Math.Sqrt(v1x * v1x + v1y * v1y + v1z * v1z);
            double l2 = Math.Sqrt(v2x * v2x + v2y * v2y + v2z * v2z);
            if (l1 < Eps || l2 < Eps) return 0.0;
            double dot = (v1x * v2x + v1y * v2y + v1z * v2z) / (l1 * l2);
            return Math.Acos(Math.Clamp(dot, -1.0, 1.0));
        }

        // 外接円半径 R = d1*d2*d3 / (2*|cross|)
        private static double Circumradius(AxisPos a, AxisPos b, AxisPos c) {
            double d1 = DistXYZ(b, c);
            double d2 = DistXYZ(a, c);
            double d3 = DistXYZ(a, b);
            double ux = b.Pos[0] - a.Pos[0], uy = b.Pos[1] - a.Pos[1], uz = b.Pos[2] - a.Pos[2];
            double vx = c.Pos[0] - a.Pos[0], vy = c.Pos[1] - a.Pos[1], vz = c.Pos[2] - a.Pos[2];
            double cx = uy * vz - uz * vy, cy = uz * vx - ux * vz, cz = ux * vy - uy * vx;
            double area2 = Math.Sqrt(cx * cx + cy * cy + cz * cz);
            if (area2 < Eps) return double.PositiveInfinity;
            return (d1 * d2 * d3) / (2.0 * area2);
        }
    }
}
