/*
 * Turns the vertices of a polyline approximating a curve into samples carrying the curve parameter
 * and the arc length from the curve start. It then inserts extra samples at arc lengths that
 * FeedRegionPlanner derives from knot coordinates and a blend length. BuildSamples runs first,
 * because MergeFeedBoundaries returns its input untouched when the arc lengths decrease.
 * SignedLeadArcLength puts lead-in and lead-out points before 0 and past the curve length on the
 * same arc-length axis.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>通過曲線の折れ線頂点を弧長付きの標本にする（法線補間・送り区間用）。</summary>
    public static class CurveNormalSampling
    {
        /// <summary>閉曲線で PV に沿う導入・退避円弧が無いと継ぎ目で法線が跳ぶため、加減速区間長を 0 とする。</summary>
        public static double EffectiveBlendLength(bool isClosed, bool hasLeadArc, bool arcFollowPV, double blendLength)
            => isClosed && !(hasLeadArc && arcFollowPV) ? 0.0 : blendLength;

        /// <summary>折れ線の各頂点 X と、その曲線パラメータ t・始点からの弧長 sArc（両端は曲線の端）。</summary>
        public static List<(Point3d X, double t, double sArc)> BuildSamples(Curve curve, Polyline polyline)
        {
            var samples = new List<(Point3d X, double t, double sArc)>(polyline.Count);
            for (int i = 0; i < polyline.Count; i++)
            {
                // The first and last vertices are pinned to the domain ends instead of projected.
                // On a closed curve, whose seam is both ends, the last sample therefore gets the
                // full length rather than 0.
                double t = curve.Domain.T0;
                if (i == polyline.Count - 1) t = curve.Domain.T1;
                else if (i > 0) curve.ClosestPoint(polyline[i], out t);
                samples.Add((polyline[i], t, curve.GetLength(new Interval(curve.Domain.T0, t))));
            }
            return samples;
        }

        /// <summary>
        /// 法線位置 knotCoords の ±L と位置そのもの（送り区間の境目）に頂点を挿入する。
        /// 標本の弧長が昇順でなければ何もせず edgesOk=false。
        /// </summary>
        public static List<(Point3d X, double t, double sArc)> MergeFeedBoundaries(Curve curve, List<(Point3d X, double t, double sArc)> samples,
            IEnumerable<double> knotCoords, double blendLength, out bool edgesOk)
        {
            edgesOk = true;
            for (int i = 1; i < samples.Count; i++)
                if (samples[i].sArc < samples[i - 1].sArc) { edgesOk = false; return samples; }

            var merged = FeedRegionPlanner.MergeBoundaryArcLengths(samples.Select(x => x.sArc).ToList(),
                FeedRegionPlanner.BoundaryArcLengths(knotCoords, blendLength), 1e-6);
            var result = new List<(Point3d X, double t, double sArc)>(merged.Count);
            int j = 0;
            foreach (double s in merged)
            {
                // An original sample is reused only on an exact arc-length match. Every other
                // merged value becomes a new point placed on the curve by arc length.
                if (j < samples.Count && samples[j].sArc == s) { result.Add(samples[j++]); continue; }
                curve.LengthParameter(s, out double t);
                result.Add((curve.PointAt(t), t, s));
            }
            return result;
        }

        /// <summary>導入円弧の点は始点からの距離を負の弧長、退避円弧の点は終点からの距離を全長に足した弧長とする。</summary>
        public static double SignedLeadArcLength(Curve curve, Point3d X, bool leadIn)
            => leadIn ? -X.DistanceTo(curve.PointAtStart) : curve.GetLength() + X.DistanceTo(curve.PointAtEnd);
    }
}
