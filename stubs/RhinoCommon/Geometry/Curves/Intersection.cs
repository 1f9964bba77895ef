// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Collections;

namespace Rhino.Geometry.Intersect
{
    /// <summary>Intersections; Brep/Mesh members live with the surface stand-ins (same partial class).</summary>
    public static partial class Intersection
    {
        /// <summary>Points where two line/arc curves meet within tolerance (overlaps give their end points), sorted along curve A.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var res = new CurveIntersections();
            if (curveA == null || curveB == null) return res;
            // overlapTolerance is never read. Tolerance alone decides both crossings and overlaps
            // in this stub, unlike RhinoCommon, which uses the second value to find overlaps.
            double tol = Math.Max(tolerance, 1e-9);
            var hits = new List<(double a, double b, bool ov)>();
            foreach (var x in curveA.Prims)
                foreach (var y in curveB.Prims)
                {
                    hits.Clear();
                    Curve.PrimX(x, y, tol, hits);
                    foreach (var h in hits)
                    {
                        var pa = x.PointAt(h.a);
                        if (res.Events.Exists(e => e.PointA.DistanceTo(pa) <= tol)) continue;
                        // An overlap shows up here as separate point events at its end points,
                        // each flagged IsOverlap, whereas RhinoCommon reports one overlap event
                        // that spans an interval on each curve.
                        res.Events.Add(new IntersectionEvent
                        {
                            PointA = pa, PointB = y.PointAt(h.b), ParameterA = h.a, ParameterB = h.b, IsOverlap = h.ov,
                        });
                    }
                }
            res.Events.Sort((p, q) => p.ParameterA.CompareTo(q.ParameterA));
            return res;
        }
    }

    public class CurveIntersections : IEnumerable<IntersectionEvent>, IDisposable
    {
        internal readonly List<IntersectionEvent> Events = new List<IntersectionEvent>();
        public int Count => Events.Count;
        public IntersectionEvent this[int index] => Events[index];
        public IEnumerator<IntersectionEvent> GetEnumerator() => Events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Dispose frees nothing in this stub, unlike RhinoCommon, where it releases the native
        /// intersection array.
        /// </summary>
        public void Dispose() { }
    }

    public class IntersectionEvent
    {
        public bool IsOverlap { get; internal set; }
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public double ParameterA { get; internal set; }
        public double ParameterB { get; internal set; }
    }
}

namespace Rhino.Geometry
{
    public abstract partial class Curve
    {
        /// <summary>Meeting points of two pieces (LineCurve / ArcCurve) as parameter pairs; candidates are checked by closest points.</summary>
        internal static void PrimX(Curve x, Curve y, double tol, List<(double a, double b, bool ov)> hits)
        {
            BoundingBox bx = x.GetBoundingBox(true), by = y.GetBoundingBox(true);
            if (bx.Min.X > by.Max.X + tol || by.Min.X > bx.Max.X + tol || bx.Min.Y > by.Max.Y + tol ||
                by.Min.Y > bx.Max.Y + tol || bx.Min.Z > by.Max.Z + tol || by.Min.Z > bx.Max.Z + tol)
                return;
            var cand = new List<Point3d>();
            bool ov = false;
            if (x is LineCurve l1 && y is LineCurve l2) ov = LineLine(l1.Line, l2.Line, tol, cand);
            else if (x is ArcCurve a1 && y is ArcCurve a2) ov = ArcArc(a1.Arc, a2.Arc, tol, cand);
            else if (x is LineCurve l3 && y is ArcCurve a3) LineArc(l3.Line, a3.Arc, tol, cand);
            else if (x is ArcCurve a4 && y is LineCurve l4) LineArc(l4.Line, a4.Arc, tol, cand);
            foreach (var c in cand)
            {
                double ta = x.ClosestParam(c), tb = y.ClosestParam(c);
                if (x.PointAt(ta).DistanceTo(y.PointAt(tb)) <= tol) hits.Add((ta, tb, ov));
            }
        }

        static bool LineLine(Line a, Line b, double tol, List<Point3d> cand)
        {
            Vector3d u = a.To - a.From, v = b.To - b.From, w = a.From - b.From;
            double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w, den = uu * vv - uv * uv;
            if (uu <= 0 || vv <= 0) return false;
            if (den > 1e-12 * uu * vv)
            {
                double s = (uv * vw - vv * uw) / den, t = (uu * vw - uv * uw) / den;
                cand.Add(0.5 * ((a.From + s * u) + (b.From + t * v)));
                return false;
            }
            // parallel: when collinear, the end points bound the overlap
            if (a.DistanceTo(b.From, false) > tol) return false;
            cand.AddRange(new[] { a.From, a.To, b.From, b.To });
            return true;
        }

        static void LineArc(Line l, Arc arc, double tol, List<Point3d> cand)
        {
            var pl = arc.Plane;
            double r = arc.Radius, w0 = pl.DistanceTo(l.From), w1 = pl.DistanceTo(l.To);
            var dir = l.To - l.From;
            if (Math.Abs(w0 - w1) > tol)
            {
                cand.Add(l.From + w0 / (w0 - w1) * dir); // crossing the arc's plane
                return;
            }
            pl.ClosestParameter(l.From, out double x0, out double y0);
            pl.ClosestParameter(l.To, out double x1, out double y1);
            double dx = x1 - x0, dy = y1 - y0, dd = dx * dx + dy * dy;
            if (dd <= 0) return;
            double s0 = -(x0 * dx + y0 * dy) / dd, fx = x0 + s0 * dx, fy = y0 + s0 * dy, h = Math.Sqrt(fx * fx + fy * fy);
            if (h > r + tol) return;
            double half = r > h ? Math.Sqrt(r * r - h * h) : 0.0, q = half / Math.Sqrt(dd);
            if (half <= tol) cand.Add(l.From + s0 * dir);
            else { cand.Add(l.From + (s0 - q) * dir); cand.Add(l.From + (s0 + q) * dir); }
        }

        static bool ArcArc(Arc a, Arc b, double tol, List<Point3d> cand)
        {
            var pa = a.Plane;
            if (Math.Abs(pa.ZAxis * b.Plane.ZAxis) < 1.0 - 1e-9 || Math.Abs(pa.DistanceTo(b.Center)) > tol) return false;
            pa.ClosestParameter(b.Center, out double cx, out double cy);
            double d = Math.Sqrt(cx * cx + cy * cy), r1 = a.Radius, r2 = b.Radius;
            if (d <= tol && Math.Abs(r1 - r2) <= tol)
            {
                cand.AddRange(new[] { a.StartPoint, a.EndPoint, b.StartPoint, b.EndPoint });
                return true;
            }
            if (d <= tol || d > r1 + r2 + tol || d < Math.Abs(r1 - r2) - tol) return false;
            double m = (d * d + r1 * r1 - r2 * r2) / (2 * d), h2 = r1 * r1 - m * m, h = h2 > 0 ? Math.Sqrt(h2) : 0.0;
            double ux = cx / d, uy = cy / d;
            cand.Add(pa.PointAt(m * ux - h * uy, m * uy + h * ux));
            if (h > tol) cand.Add(pa.PointAt(m * ux + h * uy, m * uy - h * ux));
            return false;
        }
    }
}
