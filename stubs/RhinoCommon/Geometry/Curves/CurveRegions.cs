// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        // ---------- offset ----------

        /// <summary>Offset towards the side of directionPoint, in the plane through the start with the given normal.</summary>
        public Curve[] Offset(Point3d directionPoint, Vector3d normal, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            if (!normal.Unitize() || !ClosestPoint(directionPoint, out double t)) return null;
            double side = Vector3d.CrossProduct(TangentAt(t), normal) * (directionPoint - PointAt(t));
            return Offset(new Plane(PointAtStart, normal), side < 0 ? -Math.Abs(distance) : Math.Abs(distance), tolerance, cornerStyle);
        }

        /// <summary>
        /// Planar offset: a positive distance goes to the right of the direction seen from the plane normal (outwards for a
        /// counter-clockwise loop). Pieces are moved sideways, convex corners are filled (Sharp: extended to meet; Round and
        /// Smooth: an arc), then the curve is cut where it crosses itself and the parts nearer than the distance are dropped.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            double d = distance, ad = Math.Abs(d), tol = Math.Max(tolerance, 1e-9);
            var n = plane.ZAxis;
            if (ad <= 1e-12 || !n.Unitize()) return null;
            var src = ProjectToPlane(this, new Plane(PointAtStart, n));
            if (src == null) return null;
            var prims = src.Prims.Where(p => p.Len > 1e-12).ToList();
            if (prims.Count == 0) return null;
            bool closed = src.IsClosed;
            double big = 1e3 * ad + src.GetBoundingBox(true).Diagonal.Length;
            var off = prims.Select(p => OffsetPrim(p, d, n)).ToList();
            // corner i joins off[i] and off[i + 1]: 0 they touch, 1 overlap trimmed at their crossing, 2 joined by a line, 3 gap filled
            int m = off.Count;
            var kind = new int[m];
            var cut = new (double a, double b)[m];
            var hits = new List<(double a, double b, bool ov)>();
            for (int i = 0; i < (closed ? m : m - 1); i++)
            {
                int j = (i + 1) % m;
                if (off[i].PointAtEnd.DistanceTo(off[j].PointAtStart) <= 1e-9) continue;
                Vector3d ta = prims[i].TangentAtEnd, tb = prims[j].TangentAtStart;
                double cr = Vector3d.CrossProduct(ta, tb) * n;
                if (cr * d > 0 || (Math.Abs(cr) < 1e-9 && off[i].TangentAtEnd * off[j].TangentAtStart < 0)) { kind[i] = 3; continue; }
                kind[i] = 2;
                hits.Clear();
                if (i != j) PrimX(off[i], off[j], tol, hits);
                var V = prims[i].PointAtEnd;
                double reach = 2 * ad / Math.Max(Math.Sqrt(Math.Max(0, (1 + ta * tb) / 2)), 1e-3) + tol;
                foreach (var h in hits.OrderBy(x => off[i].PointAt(x.a).DistanceTo(V)).Take(1))
                    if (off[i].PointAt(h.a).DistanceTo(V) <= reach) { kind[i] = 1; cut[i] = (h.a, h.b); }
            }
            // a piece eaten by the trims at both of its ends keeps them, joined by lines instead
            for (int k = 0; k < m; k++)
            {
                int pk = (k + m - 1) % m;
                double s0 = kind[pk] == 1 ? cut[pk].b : off[k].Domain.T0, e0 = kind[k] == 1 ? cut[k].a : off[k].Domain.T1;
                if (e0 - s0 > 1e-9 * (1 + Math.Abs(s0) + Math.Abs(e0))) continue;
                if (kind[pk] == 1) kind[pk] = 2;
                if (kind[k] == 1) kind[k] = 2;
            }
            var raw = new List<Curve>();
            for (int i = 0; i < m; i++)
            {
                int pi = (i + m - 1) % m, j = (i + 1) % m;
                var dom = off[i].Domain;
                double s0 = kind[pi] == 1 ? cut[pi].b : dom.T0, e0 = kind[i] == 1 ? cut[i].a : dom.T1;
                raw.Add(s0 > dom.T0 || e0 < dom.T1 ? off[i].Sub(s0, e0) : off[i]);
                if (kind[i] < 2) continue;
                Point3d P = off[i].PointAtEnd, Q = off[j].PointAtStart;
                Vector3d ta = off[i].TangentAtEnd, tb = off[j].TangentAtStart;
                // Only Sharp gets its own handling here. Every other style, Chamfer included,
                // fills a convex gap with an arc, or with a line when the arc is invalid, whereas
                // RhinoCommon cuts a Chamfer corner with a straight segment.
                if (kind[i] == 3 && cornerStyle == CurveOffsetCornerStyle.Sharp && SharpCorner(off[i], off[j], P, Q, prims[i].PointAtEnd, ta, tb, big, tol, raw)) continue;
                var arc = new Arc(P, ta, Q);
                raw.Add(kind[i] == 3 && arc.IsValid ? new ArcCurve(arc) : new LineCurve(P, Q)); // a line leaves a loop, cut away below
            }
            raw = raw.Where(c => c.Len > 1e-12).ToList();

            // cut at self-intersections, keep the parts that stay a full distance away from the source, re-join
            int r = raw.Count;
            var cuts = raw.Select(_ => new List<double>()).ToList();
            var boxes = raw.Select(c => c.GetBoundingBox(true)).ToArray();
            var order = Enumerable.Range(0, r).OrderBy(i => boxes[i].Min.X).ToArray();
            for (int oi = 0; oi < r; oi++)
                for (int ok = oi + 1; ok < r && boxes[order[ok]].Min.X <= boxes[order[oi]].Max.X + tol; ok++)
                {
                    int i = Math.Min(order[oi], order[ok]), k = Math.Max(order[oi], order[ok]);
                    if (boxes[i].Min.Y > boxes[k].Max.Y + tol || boxes[k].Min.Y > boxes[i].Max.Y + tol) continue;
                    hits.Clear();
                    PrimX(raw[i], raw[k], tol, hits);
                    foreach (var h in hits)
                    {
                        var p = raw[i].PointAt(h.a);
                        if ((k == i + 1 && p.DistanceTo(raw[i].PointAtEnd) <= tol) ||
                            (closed && i == 0 && k == r - 1 && p.DistanceTo(raw[0].PointAtStart) <= tol)) continue;
                        cuts[i].Add(h.a);
                        cuts[k].Add(h.b);
                    }
                }
            double near = ad - Math.Min(tol, 0.01 * ad);
            var pbox = prims.Select(c => c.GetBoundingBox(true)).ToArray();
            var keep = new List<Curve>();
            for (int i = 0; i < r; i++)
                foreach (var f in (cuts[i].Count > 0 ? raw[i].Split(cuts[i]) : null) ?? new[] { raw[i] })
                    if (f.Len > 1e-12 && !Closer(prims, pbox, f.PointAt(f.Domain.Mid), near)) keep.Add(f);
            var res = JoinCurves(keep, tol, true).Where(c => !closed || c.IsClosed).ToArray();
            return res.Length > 0 ? res : null;
        }

        static Curve OffsetPrim(Curve p, double d, Vector3d n)
        {
            if (p is ArcCurve ac)
            {
                var a = ac.Arc;
                double rr = a.Radius + d * Math.Sign(a.Plane.ZAxis * n);
                if (rr > 1e-9) { a.Radius = rr; return new ArcCurve(a); }
            }
            // a line, or an arc shrunk past its centre: the chord between the moved end points
            return new LineCurve(p.PointAtStart + d * Right(p.TangentAtStart, n), p.PointAtEnd + d * Right(p.TangentAtEnd, n));
        }

        static Vector3d Right(Vector3d t, Vector3d n)
        {
            var v = Vector3d.CrossProduct(t, n);
            v.Unitize();
            return v;
        }

        static bool SharpCorner(Curve a, Curve b, Point3d P, Point3d Q, Point3d V, Vector3d ta, Vector3d tb, double big, double tol, List<Curve> raw)
        {
            Curve ra = a is ArcCurve aa ? ArcRay(aa, true) : new LineCurve(P, P + big * ta);
            Curve rb = b is ArcCurve bb ? ArcRay(bb, false) : new LineCurve(Q - big * tb, Q);
            var hits = new List<(double a, double b, bool ov)>();
            PrimX(ra, rb, tol, hits);
            if (hits.Count == 0) return false;
            var h = hits.OrderBy(x => ra.PointAt(x.a).DistanceTo(V)).First();
            if (ra.PointAt(h.a).DistanceTo(V) > 0.5 * big) return false;
            if (h.a > ra.Domain.T0) raw.Add(ra.Sub(ra.Domain.T0, h.a));
            if (h.b < rb.Domain.T1) raw.Add(rb.Sub(h.b, rb.Domain.T1));
            return true;
        }

        static Curve ArcRay(ArcCurve c, bool forward)
        {
            var a = c.Arc;
            var ad = a.AngleDomain;
            a.AngleDomain = forward ? new Interval(ad.T1, ad.T1 + Math.PI / 2) : new Interval(ad.T0 - Math.PI / 2, ad.T0);
            return new ArcCurve(a);
        }

        /// <summary>True when some piece comes nearer to p than dist (boxes first, to skip far pieces).</summary>
        static bool Closer(List<Curve> prims, BoundingBox[] boxes, Point3d p, double dist)
        {
            for (int i = 0; i < prims.Count; i++)
            {
                var b = boxes[i];
                double dx = Math.Max(0, Math.Max(b.Min.X - p.X, p.X - b.Max.X)), dy = Math.Max(0, Math.Max(b.Min.Y - p.Y, p.Y - b.Max.Y)),
                    dz = Math.Max(0, Math.Max(b.Min.Z - p.Z, p.Z - b.Max.Z));
                if (dx * dx + dy * dy + dz * dz < dist * dist && prims[i].PointAt(prims[i].ClosestParam(p)).DistanceTo(p) < dist) return true;
            }
            return false;
        }

        // ---------- planar regions ----------

        public static RegionContainment PlanarClosedCurveRelationship(Curve curveA, Curve curveB, Plane testPlane, double tolerance)
        {
            var a = ProjectToPlane(curveA, testPlane);
            var b = ProjectToPlane(curveB, testPlane);
            if (a == null || b == null || !a.IsClosed || !b.IsClosed) return RegionContainment.Disjoint;
            if (Intersection.CurveCurve(a, b, tolerance, tolerance).Count > 0) return RegionContainment.MutualIntersection;
            if (a.Contains(b.PointAtStart, testPlane, tolerance) == PointContainment.Inside) return RegionContainment.BInsideA;
            if (b.Contains(a.PointAtStart, testPlane, tolerance) == PointContainment.Inside) return RegionContainment.AInsideB;
            return RegionContainment.Disjoint;
        }

        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) =>
            RegionBoolean(curves?.ToList() ?? new List<Curve>(), false, tolerance);

        public static Curve[] CreateBooleanDifference(Curve firstCurve, IEnumerable<Curve> secondCurves, double tolerance) =>
            RegionBoolean(new[] { firstCurve }.Concat(secondCurves ?? new Curve[0]).ToList(), true, tolerance);

        /// <summary>
        /// Region union (diff false) or first-minus-rest (diff true) of closed planar curves: every loop is cut where it
        /// meets the others and the pieces on the result's boundary are chained again.
        /// </summary>
        static Curve[] RegionBoolean(List<Curve> input, bool diff, double tolerance)
        {
            double tol = Math.Max(tolerance, 1e-9);
            if (input.Count == 0 || input[0] == null || !input[0].IsClosed || !input[0].TryGetPlane(out Plane pl, tol)) return new Curve[0];
            var cs = new List<Curve>();
            foreach (var c in input)
            {
                var k = c != null && c.IsClosed ? ProjectToPlane(c, pl) : null;
                if (k == null) { if (cs.Count == 0) return new Curve[0]; continue; }
                if (k.ClosedCurveOrientation(pl) == CurveOrientation.Clockwise) k.Reverse();
                cs.Add(k);
            }
            var keep = new List<Curve>();
            for (int i = 0; i < cs.Count; i++)
            {
                var ts = new List<double>();
                for (int j = 0; j < cs.Count; j++)
                    if (j != i) ts.AddRange(Intersection.CurveCurve(cs[i], cs[j], tol, tol).Select(e => e.ParameterA));
                foreach (var pc in (ts.Count > 0 ? cs[i].Split(ts) : null) ?? new[] { cs[i].DuplicateCurve() })
                {
                    if (pc.GetLength() <= tol) continue;
                    double tm = pc.Domain.Mid;
                    Point3d m = pc.PointAt(tm);
                    Vector3d tg = pc.TangentAt(tm);
                    bool ok = true;
                    for (int j = 0; j < cs.Count && ok; j++)
                    {
                        if (j == i) continue;
                        var c = cs[j].Contains(m, pl, tol);
                        bool same = false;
                        if (c == PointContainment.Coincident && cs[j].ClosestPoint(m, out double tj)) same = cs[j].TangentAt(tj) * tg > 0;
                        if (diff && i == 0) ok = c == PointContainment.Outside || (c == PointContainment.Coincident && !same);
                        else if (diff && j == 0) ok = c == PointContainment.Inside;
                        else ok = c == PointContainment.Outside || (c == PointContainment.Coincident && same && i < j);
                    }
                    if (!ok) continue;
                    if (diff && i > 0) pc.Reverse();
                    keep.Add(pc);
                }
            }
            return JoinCurves(keep, tol, true).Where(c => c.IsClosed).ToArray();
        }
    }

    /// <summary>Area and centroid of a closed planar curve (exact for line/arc curves).</summary>
    public class AreaMassProperties : IDisposable
    {
        AreaMassProperties(double area, Point3d centroid) { Area = area; Centroid = centroid; }

        public double Area { get; }
        public Point3d Centroid { get; }
        /// <summary>
        /// Dispose frees nothing in this stub, unlike RhinoCommon, where it releases the native
        /// mass-properties object.
        /// </summary>
        public void Dispose() { }

        public static AreaMassProperties Compute(Curve closedPlanarCurve) => Compute(closedPlanarCurve, 0.0);

        public static AreaMassProperties Compute(Curve closedPlanarCurve, double planarTolerance)
        {
            var c = closedPlanarCurve;
            if (c == null || !c.IsClosed) return null;
            double tol = Math.Max(planarTolerance, 1e-8 * (1.0 + c.GetBoundingBox(true).Diagonal.Length));
            if (!c.TryGetPlane(out Plane pl, tol)) return null;
            double a = Curve.Area2(c.To2D(pl), out double mx, out double my);
            return a == 0 ? null : new AreaMassProperties(Math.Abs(a), pl.PointAt(mx / a, my / a));
        }
    }
}
