/*
 * Turns precision settings into concrete tolerances and then uses them to approximate curves as
 * polylines or as arcs and lines. Any position, angle or planar-deviation value that is zero or
 * negative is replaced by the Rhino document's absolute or angle tolerance. Minimum and maximum
 * segment lengths are passed through with no fallback.
 */
using Rhino;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public static class CurveConvert
    {
        /// <summary>
        /// PrecisionParams と Rhino ドキュメント許容値から有効値を求める。
        /// </summary>
        public static (double posTol, double angleRad, double minLen, double maxLen)
            Resolve(PrecisionParams p, double docAbsTol, double docAngleDegDefault)
        {
            double posTol = p.Position > 0 ? p.Position : docAbsTol;
            double angleDeg = p.AngleDeg > 0 ? p.AngleDeg : docAngleDegDefault;
            // Example: Position 0 and AngleDeg 2 with a document tolerance of 0.001 resolve to
            // posTol 0.001 and angleRad ≈ 0.0349.
            return (posTol, RhinoMath.ToRadians(angleDeg), p.MinLength, p.MaxLength);
        }

        /// <summary>
        /// PrecisionParams とドキュメントから有効値を求める。
        /// 値が 0 以下の場合はドキュメント許容値を使用する。
        /// </summary>
        public static (double posTol, double angleRad, double minLen, double maxLen)
            Resolve(PrecisionParams p, RhinoDoc doc)
            => Resolve(p, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceDegrees);

        /// <summary>
        /// 平面曲線用の許容値。PlanarDeviation が 0 以下ならドキュメント許容値を使う。
        /// </summary>
        public static double ResolvePlanarDeviation(PrecisionParams p, double docAbsTol)
            => p.PlanarDeviation > 0 ? p.PlanarDeviation : docAbsTol;

        public static double ResolvePlanarDeviation(PrecisionParams p, RhinoDoc doc)
            => ResolvePlanarDeviation(p, doc.ModelAbsoluteTolerance);

        public static Polyline ToPolyline(Curve curve, PrecisionParams p, RhinoDoc doc)
        {
            var (posTol, angleRad, minLen, maxLen) = Resolve(p, doc);
            // The arguments follow RhinoCommon's order: tolerance, angle tolerance in radians,
            // minimum segment length, maximum segment length.
            var pl = curve.ToPolyline(posTol, angleRad, minLen, maxLen);
            return pl.ToPolyline(); // PolylineCurve → Polyline
        }

        public static PolyCurve ToArcsAndLines(Curve curve, PrecisionParams p, RhinoDoc doc)
        {
            var (posTol, angleRad, minLen, maxLen) = Resolve(p, doc);
            return curve.ToArcsAndLines(posTol, angleRad, minLen, maxLen);
        }
    }
}
