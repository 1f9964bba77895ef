/*
 * Turns normal-vector lines into a list of normals keyed by arc length along a path curve, and
 * evaluates that list. BuildAndOrient produces the sorted list with consistent directions,
 * optionally reversed to fit the machine's rotary limits; Interpolate and ClassifyRegion read this
 * list. Interpolate returns a unit normal at s, averaged over a blend window when one is given.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// 通過曲線の弧長 s ごとの法線ベクトル（複数の法線ベクトル直線から）を補間するユーティリティ。
    /// 法線ベクトル間は線形補間、加減速区間長 L &gt; 0 なら [s-L, s+L] の平均で法線の折れ目をなめらかにする。
    /// </summary>
    public static class CurveLengthNormalInterpolator
    {
        /// <summary>
        /// 法線ベクトル直線（始点, 向き）を通過曲線の弧長位置に割り当てて弧長順に並べ、隣どうしの向きを揃える。
        /// autoReverse なら機械の回転軸可動域を超える法線を反転する。失敗時は errMessage（成功時 null）。
        /// </summary>
        public static List<(double s, Vector3d n)> BuildAndOrient(Curve curve, IReadOnlyList<(Point3d start, Vector3d dir)> vectors,
            bool autoReverse, MachineAxis? machineAxis, MachineData2 machine, Plane refPlane,
            out int trackFlippedCount, out int autoReversedCount, out string errMessage)
        {
            trackFlippedCount = autoReversedCount = 0;
            errMessage = null;
            var list = new List<(double s, Vector3d n)>();
            foreach (var (start, dir) in vectors)
            {
                if (!curve.ClosestPoint(start, out double t))
                {
                    errMessage = "法線ベクトルの位置を通過曲線上に求められません。";
                    return list;
                }
                // s is the curve length from the domain start to the closest point. For a line of
                // length 100 whose closest point is its midpoint, s = 50.
                list.Add((curve.GetLength(new Interval(curve.Domain.T0, t)), dir));
            }
            // Sorting first makes the flip pass below follow the direction of the curve.
            list.Sort((a, b) => a.s.CompareTo(b.s));

            // 曲線の進行順に、前の法線と逆向きのものを反転して向きを揃える
            for (int i = 1; i < list.Count; i++)
            {
                // Two vectors closer than 1e-6 along the curve are an error. The partly built list
                // is still returned, so errMessage, not the list, is what signals failure.
                if (list[i].s - list[i - 1].s < 1e-6)
                {
                    errMessage = $"通過曲線の同じ位置（弧長 {list[i].s:F3}mm）に法線ベクトルが複数あります。";
                    return list;
                }
                // A negative dot product means the normals are more than 90° apart. Each entry is
                // compared with the previous entry after any flip, so flips carry along the chain.
                if (list[i].n * list[i - 1].n < 0)
                {
                    list[i] = (list[i].s, -list[i].n);
                    trackFlippedCount++;
                }
            }

            // Without auto reverse, a machine or a real axis type, the list is returned with only
            // the orientation pass applied.
            if (!autoReverse || machine == null || machineAxis is not MachineAxis axis || axis == MachineAxis.None) return list;
            for (int i = 0; i < list.Count; i++)
            {
                // On the first resolver failure the list is returned as it is, keeping the earlier
                // reversals, with errMessage set by the resolver.
                if (!ToolAxisResolver.TryResolveReverseOnly(list[i].n, true, axis, machine, refPlane, out var n, out bool reversed, out errMessage))
                    return list;
                if (reversed)
                {
                    list[i] = (list[i].s, n);
                    autoReversedCount++;
                }
            }
            return list;
        }

        /// <summary>弧長 s の法線（単位ベクトル）。範囲外は端の法線。</summary>
        public static Vector3d Interpolate(IReadOnlyList<(double s, Vector3d n)> list, double s, double blendLength)
        {
            if (list.Count == 0) return Vector3d.ZAxis;
            if (blendLength <= 1e-9) return XYNormalInterpolator.Interpolate(list, s);

            // 線形補間した法線の [s-L, s+L] 平均（折れ目の弧長で区切った台形則）
            var xs = new List<double> { s - blendLength };
            // Normals inside the window become break points, so each trapezoid spans one linear
            // piece. For s = 10, L = 2 and normals at 9 and 20, the points are 8, 9 and 12.
            foreach (var k in list)
                if (k.s > s - blendLength && k.s < s + blendLength) xs.Add(k.s);
            xs.Add(s + blendLength);
            var sum = Vector3d.Zero;
            for (int i = 1; i < xs.Count; i++)
                sum += (XYNormalInterpolator.Interpolate(list, xs[i - 1]) + XYNormalInterpolator.Interpolate(list, xs[i])) * (0.5 * (xs[i] - xs[i - 1]));
            // The sum is never divided by 2L, because unitizing removes the scale. If opposing
            // normals cancel to zero, the plain value at s is used instead.
            if (!sum.Unitize()) return XYNormalInterpolator.Interpolate(list, s);
            return sum;
        }

        /// <summary>
        /// 弧長 s の区間種別: 法線が変わる折れ目から L 以内は加減速域（Blend）、向きの違う法線の間は序変域（Transition）、
        /// それ以外は一定（Static）。
        /// </summary>
        public static NormalChangeRegion ClassifyRegion(IReadOnlyList<(double s, Vector3d n)> list, double s, double blendLength)
        {
            bool transition = false;
            for (int i = 0; i + 1 < list.Count; i++)
            {
                if (Vector3d.VectorAngle(list[i].n, list[i + 1].n) <= 1e-9) continue;
                // Blend takes precedence over Transition and returns at the first matching pair.
                if (blendLength > 1e-9 && (Math.Abs(s - list[i].s) < blendLength || Math.Abs(s - list[i + 1].s) < blendLength))
                    return NormalChangeRegion.Blend;
                if (s > list[i].s && s < list[i + 1].s) transition = true;
            }
            return transition ? NormalChangeRegion.Transition : NormalChangeRegion.Static;
        }
    }
}
