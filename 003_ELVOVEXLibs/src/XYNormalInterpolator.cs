/*
 * Projects a list of (point, normal) pairs onto X or Y with BuildCoordList, and Interpolate then
 * blends the two normals that bracket a coordinate, clamping to the end entries outside the range.
 * BuildCoordList does not sort, so its input must already be in ascending order along the chosen
 * axis for Interpolate to find the right span.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// XY法線リストから座標(X or Y)補間で法線ベクトルを取得するユーティリティ
    /// おもにラインの法線取得関数で使用
    /// </summary>
    public static class XYNormalInterpolator
    {
        /// <summary>
        /// 座標値(X or Y)から法線ベクトルを補間計算
        /// </summary>
        /// <param name="normVecList">(座標, 法線ベクトル)のリスト。座標の昇順で格納されている前提</param>
        /// <param name="coord">補間に使用する座標値(X or Y)</param>
        public static Vector3d Interpolate(
            IReadOnlyList<(double coord, Vector3d normal)> normVecList,
            double coord)
        {
            // Index 0 is read first, so the list must hold at least one entry.
            int count = normVecList.Count;

            // 範囲外の場合は端点の値を返す
            if (coord <= normVecList[0].coord)
                return normVecList[0].normal;

            if (coord >= normVecList[count - 1].coord)
                return normVecList[count - 1].normal;

            // 線形補間
            for (int i = 0; i < count - 1; i++)
            {
                double c0 = normVecList[i].coord;
                double c1 = normVecList[i + 1].coord;

                if (coord >= c0 && coord <= c1)
                {
                    double span = c1 - c0;
                    // Two entries at almost the same coordinate would divide by nearly zero, so
                    // the first normal of the pair is returned instead.
                    if (span < 1e-10) return normVecList[i].normal;

                    // Example: entries at 0 and 10 with coord 2.5 give w0 0.75 and w1 0.25; the
                    // blend is then unitized so weighting does not shrink the vector.
                    double w0 = (c1 - coord) / span;
                    double w1 = (coord - c0) / span;

                    var blended = normVecList[i].normal * w0 + normVecList[i + 1].normal * w1;
                    blended.Unitize();
                    return blended;
                }
            }

            // Reached only when no span brackets coord, as with an unsorted list or a NaN coord,
            // for which every comparison above is false.
            return normVecList[count - 1].normal;
        }

        /// <summary>
        /// (座標, 法線)ペアに射影して座標リストを構築
        /// </summary>
        public static List<(double coord, Vector3d normal)> BuildCoordList(
            IReadOnlyList<(Point3d pt, Vector3d normal)> normVecList,
            bool useX)
        {
            var result = new List<(double coord, Vector3d normal)>(normVecList.Count);
            foreach (var (pt, normal) in normVecList)
            {
                // Keeps the input order, so Interpolate's ascending-order requirement falls on the
                // caller's point list.
                result.Add((useX ? pt.X : pt.Y, normal));
            }
            return result;
        }
    }
}
