#nullable enable
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ELVOVEX.Libs;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// Builds pocket axial ramp segments.
    ///
    /// <para>For a closed cut loop, the cutter walks the loop (a partial
    /// leftover piece plus full revolutions), descending linearly from
    /// rampTopZ to cutZ over the arc length rampLen = Δz * cot(deg).</para>
    ///
    /// <para>For an open cut curve, the cutter walks back-and-forth along the
    /// open curve until rampLen is covered.</para>
    ///
    /// <para>The pieces are split into segments; each segment gets a linearly
    /// interpolated Z range and a sampled display polyline. Partial arcs also
    /// carry a <see cref="CamGeomAttributes.RampArcMarker"/> (start, end,
    /// center, direction, Z range) so the emit layer can write G02/G03
    /// moves.</para>
    /// </summary>
    public static class PocketRampBuilder
    {
        /// <summary>
        /// One pocket ramp segment. The curve encodes the Z descent
        /// (per-vertex Z). For partial arcs <see cref="Marker"/> carries the
        /// arc parameters and <see cref="HasMarker"/> is true.
        /// </summary>
        public readonly struct RampSegment
        {
            public Curve Curve { get; }
            public bool HasMarker { get; }
            public CamGeomAttributes.RampArcMarker Marker { get; }

            public RampSegment(Curve curve)
            {
                Curve = curve;
                HasMarker = false;
                Marker = default;
            }

            public RampSegment(Curve curve, CamGeomAttributes.RampArcMarker marker)
            {
                Curve = curve;
                HasMarker = true;
                Marker = marker;
            }
        }

        public static List<RampSegment> BuildRampSegments(
            Curve cutCurve, double rampTopZ, double cutZ, double deg, double tol)
        {
            var segs = new List<RampSegment>();
            // Angles outside the open range (0, 90) degrees give an empty list, because tan is
            // zero at 0 degrees and the ramp length would be zero at 90.
            if (deg <= 0.0 || deg >= 90.0) return segs;

            double deltaZ = rampTopZ - cutZ;     // depth descended (positive)
            if (deltaZ <= tol) return segs;

            double dzRadians = deg * System.Math.PI / 180.0;
            // For example, Δz = 2 at 5 degrees gives tan(5°) ≈ 0.0875, so rampLen ≈ 22.9.
            double rampLen   = deltaZ / System.Math.Tan(dzRadians);  // = Δz * cot(dz°)
            if (rampLen <= tol) return segs;

            // Subdivide cut curve into piece(s) + pair with lengths so each
            // piece traces exactly the slice of the source it represents.
            var rawPieces = cutCurve.IsClosed
                ? BuildClosedRampPieces(cutCurve, rampLen, tol)
                : BuildOpenRampPieces(cutCurve, rampLen, tol);

            // Break pieces into segments and split full-circle arcs so the
            // Z interpolation has intermediate vertices to work with.
            var subpieces = FlattenToSegments(rawPieces);
            if (subpieces.Count == 0) return segs;

            double totalLen = 0.0;
            foreach (Curve p in subpieces) totalLen += p.GetLength();
            // Pieces can come back empty or shorter than tol after trimming; either case yields no
            // ramp at all.
            if (totalLen <= tol) return segs;

            // Walk pieces in order, assigning each an absolute-Z range so
            // the concatenated path descends linearly over rampLen.
            double accumulated = 0.0;
            foreach (Curve seg in subpieces) {
                double segLen = seg.GetLength();
                // Z is scaled by the length actually traced (totalLen), not rampLen, so the last
                // segment always ends exactly at cutZ. With rampTopZ 0, Δz 2 and totalLen 20, a
                // 5-long segment after 10 spans Z -1 to -1.5.
                double z0 = rampTopZ - deltaZ * (accumulated / totalLen);
                double z1 = rampTopZ - deltaZ * ((accumulated + segLen) / totalLen);
                accumulated += segLen;

                // Partial arcs: the marker carries the arc center, direction
                // and endpoint Z values so the emit layer can write G02/G03
                // moves; the segment curve is a sampled display polyline.
                if (seg.IsArc() && seg.TryGetArc(out Arc srcArc) && !srcArc.IsCircle) {
                    Point3d startPt = seg.PointAtStart;
                    Point3d endPt   = seg.PointAtEnd;
                    Point3d ctr     = srcArc.Center;
                    // The Z sign of radius × start tangent gives the turning sense seen from +Z.
                    // When it is zero, the arc plane's normal decides instead.
                    Vector3d cross = Vector3d.CrossProduct(
                        startPt - ctr,
                        seg.TangentAtStart);
                    CamGeomAttributes.GCodeType arcType;
                    if (cross.Z > 0.0) arcType = CamGeomAttributes.GCodeType.G03;       // CCW
                    else if (cross.Z < 0.0) arcType = CamGeomAttributes.GCodeType.G02;  // CW
                    else arcType = (srcArc.Plane.Normal.Z >= 0.0
                        ? CamGeomAttributes.GCodeType.G03
                        : CamGeomAttributes.GCodeType.G02);
                    var marker = new CamGeomAttributes.RampArcMarker {
                        Cx = ctr.X,
                        Cy = ctr.Y,
                        Dir = arcType,
                        Xs = startPt.X, Ys = startPt.Y,
                        Xe = endPt.X,   Ye = endPt.Y,
                        Zs = z0,        Ze = z1,
                    };
                    // The marker carries the exact arc for output; the 8-interval polyline is only
                    // for display.
                    Curve arcPrevCurve = BuildSegDisplayCurve(seg, z0, z1, nSamples: 8);
                    segs.Add(new RampSegment(arcPrevCurve, marker));
                    continue;
                }

                // Non-arc: linear G01 ramp (a line becomes a 2-vertex
                // polyline; other curves are sampled at 8 intervals).
                int nSamplesLinear = seg.IsLinear() ? 1 : 8;
                Curve prevCurve = BuildSegDisplayCurve(seg, z0, z1, nSamplesLinear);
                segs.Add(new RampSegment(prevCurve));
            }
            return segs;
        }

        /// <summary>
        /// Break each piece in <paramref name="pieces"/> into its segments and
        /// split any full-circle arc segment at its domain midpoint. Other
        /// segments pass through unchanged. Order preserved.
        /// </summary>
        private static List<Curve> FlattenToSegments(List<Curve> pieces)
        {
            // A full circle is split because BuildRampSegments gives markers only to arcs that are
            // not circles. After the split, each half gets a G02/G03 marker instead of falling to
            // the sampled linear path.
            var outList = new List<Curve>();
            foreach (var p in pieces) {
                if (p is null) continue;
                Curve[] segs = p.DuplicateSegments();
                // This falls back to the whole piece when no segments come back.
                if (segs == null || segs.Length == 0) segs = new[] { p };
                foreach (var s in segs) {
                    if (s.IsArc() && s.TryGetArc(out Arc arc) && arc.IsCircle) {
                        Interval dom = s.Domain;
                        Curve[] halves = s.Split(dom.Mid);
                        if (halves != null && halves.Length > 0)
                            outList.AddRange(halves);
                        else
                            outList.Add(s);
                    } else {
                        outList.Add(s);
                    }
                }
            }
            return outList;
        }

        /// <summary>
        /// Build a polyline that traces the source segment's shape at
        /// nSamples parametric intervals. Vertices get linearly-interpolated
        /// Z from z0 to z1.
        /// </summary>
        private static Curve BuildSegDisplayCurve(Curve seg, double z0, double z1, int nSamples)
        {
            // Clamped to 1 so the fraction below never divides by zero.
            int n = System.Math.Max(nSamples, 1);
            Interval dom = seg.Domain;
            var pts = new List<Point3d>(n + 1);
            for (int j = 0; j <= n; j++) {
                double frac = (double)j / n;
                // Vertices are spaced by parameter, and Z follows the same parameter fraction, not
                // arc length.
                double tOnSeg = dom.ParameterAt(frac);
                Point3d p = seg.PointAt(tOnSeg);
                double zNow = z0 + (z1 - z0) * frac;
                pts.Add(new Point3d(p.X, p.Y, zNow));
            }
            return new PolylineCurve(pts);
        }

        // ---------- closed-curve ramp subdivision ----------

        private static List<Curve> BuildClosedRampPieces(Curve closed, double rampLen, double tol)
        {
            var pieces = new List<Curve>();
            double closedLen = closed.GetLength();
            if (closedLen <= tol) return pieces;

            // Leftover tail piece first, then one full copy per whole wrap.
            int wraps       = (int)System.Math.Floor(rampLen / closedLen + 1e-9);
            double leftover = rampLen - wraps * closedLen;

            if (leftover > tol) {
                // The tail is the last stretch of the loop, so it ends at the seam where each full
                // copy starts. The whole ramp therefore ends at the loop's start point.
                Curve tail = SubCurveByLength(closed, closedLen - leftover, closedLen, tol);
                if (tail != null) pieces.Add(tail);
            }
            for (int w = 0; w < wraps; w++) {
                pieces.Add(closed.DuplicateCurve());
            }
            return pieces;
        }

        // ---------- open-curve ramp subdivision (back-and-forth) ----------

        private static List<Curve> BuildOpenRampPieces(Curve open, double rampLen, double tol)
        {
            // Passes alternate direction, and the sequence is reversed so the ramp ends at the
            // open curve's start. With length 10 and rampLen 25, the passes are 0→10, 10→0 and
            // 0→5. They are emitted as 5→0, 0→10, 10→0.
            var pieces = new List<Curve>();
            double total = open.GetLength();
            if (total <= tol) return pieces;

            var forwardOrder = new List<Curve>();
            double remaining = rampLen;
            int idx = 0;
            // Each pass removes more than tol, so the loop ends on its own; the counter is a hard
            // cap on the pass count.
            while (remaining > tol && idx < 100_000) {
                double seg = System.Math.Min(total, remaining);
                Curve piece = (idx % 2 == 0)
                    ? SubCurveByLength(open, 0, seg, tol)                            // forward slice
                    : SubCurveByLength(open, total - seg, total, tol);              // reverse slice
                if (piece != null) {
                    if (idx % 2 != 0) piece.Reverse();
                    forwardOrder.Add(piece);
                }
                remaining -= seg;
                idx++;
            }

            // Emit in reverse order, each piece reversed.
            for (int k = forwardOrder.Count - 1; k >= 0; k--) {
                Curve dup = forwardOrder[k].DuplicateCurve();
                dup.Reverse();
                pieces.Add(dup);
            }
            return pieces;
        }

        // ---------- helpers ----------

        /// <summary>Returns a sub-curve trimmed by arc-length [aLo, aHi], or null.</summary>
        private static Curve SubCurveByLength(Curve c, double aLo, double aHi, double tol)
        {
            // Slices no longer than tol, and lengths that cannot be mapped to a parameter, return
            // null. Callers skip null pieces.
            if (aHi - aLo <= tol) return null;
            if (!c.LengthParameter(aLo, out double tLo)) return null;
            if (!c.LengthParameter(aHi, out double tHi)) return null;
            return c.Trim(tLo, tHi);
        }


    } // end class PocketRampBuilder
}
