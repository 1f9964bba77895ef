// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    /// <summary>
    /// Curve base. Every curve breaks into line and arc pieces ("prims", LineCurve / ArcCurve) whose domains are
    /// sub-intervals of the curve's own domain; evaluation, measuring, closest point, shape tests and the planar
    /// region math work on those pieces.
    /// </summary>
    public abstract partial class Curve : GeometryBase
    {
        const double Near = 1e-8;
        List<Curve> _prims;

        public abstract Interval Domain { get; set; }
        public abstract Curve DuplicateCurve();
        public abstract bool Reverse();
        internal abstract void AddPrims(List<Curve> prims);
        /// <summary>Sub-curve of the same kind over [t0, t1] (t0 &lt; t1 inside the domain), keeping the parameters.</summary>
        internal abstract Curve Sub(double t0, double t1);

        internal virtual List<Curve> Prims
        {
            get
            {
                if (_prims == null)
                {
                    var l = new List<Curve>();
                    AddPrims(l);
                    _prims = l;
                }
                return _prims;
            }
        }

        internal void Changed() => _prims = null;
        internal virtual double Len => GetLength();
        internal virtual double ClosestParam(Point3d p) => ClosestPoint(p, out double t) ? t : Domain.T0;
        internal virtual bool SetStartPoint(Point3d p) => false;
        internal virtual bool SetEndPoint(Point3d p) => false;
        public virtual bool ChangeClosedCurveSeam(double t) => false;
        public virtual Curve[] DuplicateSegments() => new[] { DuplicateCurve() };
        public virtual NurbsCurve ToNurbsCurve() => Prims.Count == 0 ? null : new NurbsCurve(DuplicateCurve());

        public override GeometryBase Duplicate() => DuplicateCurve();
        public override bool IsValid => Domain.IsIncreasing && Prims.Count > 0 && GetLength() > 0.0;

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var bb = BoundingBox.Empty;
            foreach (var p in Prims) bb.Union(p.GetBoundingBox(accurate));
            return bb;
        }

        // ---------- evaluation ----------

        Curve PrimAt(double t)
        {
            var ps = Prims;
            int lo = 0, hi = ps.Count - 1;
            while (lo < hi)
            {
                int m = (lo + hi + 1) / 2;
                if (ps[m].Domain.T0 <= t) lo = m; else hi = m - 1;
            }
            return ps[lo];
        }

        public virtual Point3d PointAt(double t) => Prims.Count == 0 ? Point3d.Unset : PrimAt(t).PointAt(t);
        public virtual Vector3d TangentAt(double t) => Prims.Count == 0 ? Vector3d.Unset : PrimAt(t).TangentAt(t);
        public Point3d PointAtStart => PointAt(Domain.T0);
        public Point3d PointAtEnd => PointAt(Domain.T1);
        public Vector3d TangentAtStart => TangentAt(Domain.T0);
        public Vector3d TangentAtEnd => TangentAt(Domain.T1);

        public virtual bool IsClosed
        {
            get
            {
                var ps = Prims;
                if (ps.Count == 0 || (ps.Count < 3 && ps.TrueForAll(p => p is LineCurve))) return false;
                return PointAtStart.DistanceTo(PointAtEnd) <= Near;
            }
        }

        public int SpanCount => Prims.Count;

        // ---------- measuring ----------

        public double GetLength()
        {
            double s = 0.0;
            foreach (var p in Prims) s += p.Len;
            return s;
        }

        public double GetLength(Interval subdomain)
        {
            double a = subdomain.Min, b = subdomain.Max, s = 0.0;
            foreach (var p in Prims)
            {
                var d = p.Domain;
                double lo = Math.Max(a, d.T0), hi = Math.Min(b, d.T1);
                if (hi > lo && d.Length > 0) s += p.Len * (hi - lo) / d.Length;
            }
            return s;
        }

        public bool LengthParameter(double segmentLength, out double t)
        {
            t = Domain.T0;
            double total = GetLength(), eps = 1e-9 * Math.Max(1.0, total), acc = 0.0;
            if (Prims.Count == 0 || segmentLength < -eps || segmentLength > total + eps) return false;
            foreach (var p in Prims)
            {
                if (p.Len > 0 && acc + p.Len >= segmentLength)
                {
                    t = p.Domain.ParameterAt(Math.Max(0.0, (segmentLength - acc) / p.Len));
                    return true;
                }
                acc += p.Len;
            }
            t = Domain.T1;
            return true;
        }

        public Point3d PointAtNormalizedLength(double length) =>
            LengthParameter(length * GetLength(), out double t) ? PointAt(t) : Point3d.Unset;

        public bool IsShort(double tolerance) => GetLength() <= tolerance;

        public bool ClosestPoint(Point3d testPoint, out double t) => ClosestPoint(testPoint, out t, 0.0);

        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            t = Domain.T0;
            double best = double.MaxValue;
            foreach (var p in Prims)
            {
                double tp = p.ClosestParam(testPoint), d = p.PointAt(tp).DistanceTo(testPoint);
                if (d < best) { best = d; t = tp; }
            }
            return best < double.MaxValue && (maximumDistance <= 0 || best <= maximumDistance);
        }

        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            t = RhinoMath.UnsetValue;
            int c = (int)continuityType;
            var ps = Prims;
            if (c == 0 || t1 <= t0 || ps.Count == 0) return false;
            int level = c == 1 || c == 6 ? 0 : c == 2 || c == 4 || c == 7 || c == 9 ? 1 : 2;
            double eps = ParamEps, end = Domain.T1;
            for (int i = 0; i + 1 < ps.Count; i++)
            {
                double b = ps[i].Domain.T1;
                if (b > t0 + eps && b < t1 - eps && Disc(ps[i], ps[i + 1], level)) { t = b; return true; }
            }
            // locus kinds: the end of an open curve (or a kinked seam) counts as a discontinuity
            if (c >= 6 && c <= 10 && t0 < end - eps && t1 >= end - eps && (!IsClosed || Disc(ps[ps.Count - 1], ps[0], level)))
            {
                t = end;
                return true;
            }
            return false;
        }

        static bool Disc(Curve a, Curve b, int level)
        {
            if (a.PointAtEnd.DistanceTo(b.PointAtStart) > Near) return true;
            if (level == 0) return false;
            if (a.TangentAtEnd * b.TangentAtStart < 1.0 - 1e-10) return true;
            if (level == 1) return false;
            if (a is ArcCurve x && b is ArcCurve y)
                return x.Arc.Center.DistanceTo(y.Arc.Center) > Near || Math.Abs(x.Radius - y.Radius) > Near;
            return a.GetType() != b.GetType();
        }

        // ---------- pieces ----------

        double ParamEps => 1e-10 * (1.0 + Math.Abs(Domain.T0) + Math.Abs(Domain.T1));

        public Curve[] Split(double t) => Split(new[] { t });

        public Curve[] Split(IEnumerable<double> t)
        {
            var d = Domain;
            double eps = ParamEps;
            var cuts = new List<double> { d.T0 };
            foreach (var x in t.Where(x => x > d.T0 + eps && x < d.T1 - eps).OrderBy(x => x))
                if (x - cuts[cuts.Count - 1] > eps) cuts.Add(x);
            if (cuts.Count == 1) return null;
            cuts.Add(d.T1);
            var res = new Curve[cuts.Count - 1];
            for (int i = 0; i < res.Length; i++) res[i] = Sub(cuts[i], cuts[i + 1]);
            return res;
        }

        public Curve Trim(Interval domain) => Trim(domain.T0, domain.T1);

        /// <summary>Part between t0 and t1; on a closed curve t0 &gt; t1 wraps through the seam.</summary>
        public Curve Trim(double t0, double t1)
        {
            var d = Domain;
            double eps = ParamEps;
            t0 = Math.Max(d.T0, Math.Min(d.T1, t0));
            t1 = Math.Max(d.T0, Math.Min(d.T1, t1));
            if (Math.Abs(t1 - t0) <= eps || Prims.Count == 0) return null;
            if (t0 < t1) return Sub(t0, t1);
            if (!IsClosed) return null;
            var pc = new PolyCurve();
            if (d.T1 - t0 > eps) pc.Add(Sub(t0, d.T1));
            if (t1 - d.T0 > eps) pc.Add(Sub(d.T0, t1));
            return pc;
        }

        // ---------- shape tests ----------

        public bool IsArc() => IsArc(RhinoMath.ZeroTolerance);
        public bool IsArc(double tolerance) => TryGetArc(out _, tolerance);
        public bool TryGetArc(out Arc arc) => TryGetArc(out arc, RhinoMath.ZeroTolerance);

        /// <summary>True when the curve is one arc (or circle): one arc piece, or consecutive arc pieces of one circle.</summary>
        public bool TryGetArc(out Arc arc, double tolerance)
        {
            arc = Arc.Unset;
            double tol = Math.Max(tolerance, 1e-9);
            var ps = Prims;
            if (ps.Count == 0 || !(ps[0] is ArcCurve first)) return false;
            var a = first.Arc;
            double sweep = a.Angle;
            for (int i = 1; i < ps.Count; i++)
            {
                if (!(ps[i] is ArcCurve ai)) return false;
                var b = ai.Arc;
                if (b.Center.DistanceTo(a.Center) > tol || Math.Abs(b.Radius - a.Radius) > tol ||
                    b.Plane.ZAxis * a.Plane.ZAxis < 1.0 - 1e-9 || ps[i - 1].PointAtEnd.DistanceTo(ps[i].PointAtStart) > tol)
                    return false;
                sweep += b.Angle;
            }
            if (sweep > 2.0 * Math.PI + 1e-9) return false;
            // plane turned so that angle 0 is the start
            var p = a.Plane;
            double s = a.AngleDomain.T0, cs = Math.Cos(s), sn = Math.Sin(s);
            arc = new Arc(new Plane(p.Origin, cs * p.XAxis + sn * p.YAxis, -sn * p.XAxis + cs * p.YAxis), a.Radius, Math.Min(sweep, 2.0 * Math.PI));
            return true;
        }

        public bool IsCircle() => IsCircle(RhinoMath.ZeroTolerance);
        public bool IsCircle(double tolerance) => TryGetCircle(out _, tolerance);
        public bool TryGetCircle(out Circle circle) => TryGetCircle(out circle, RhinoMath.ZeroTolerance);

        public bool TryGetCircle(out Circle circle, double tolerance)
        {
            circle = Circle.Unset;
            if (!IsClosed || !TryGetArc(out Arc a, tolerance) || Math.Abs(a.Angle - 2.0 * Math.PI) > 1e-9) return false;
            circle = new Circle(a.Plane, a.Radius);
            return true;
        }

        public bool IsLinear() => IsLinear(RhinoMath.ZeroTolerance);

        public bool IsLinear(double tolerance)
        {
            var ps = Prims;
            double tol = Math.Max(tolerance, 1e-9);
            if (ps.Count == 0 || !ps.TrueForAll(p => p is LineCurve)) return false;
            var ln = new Line(PointAtStart, PointAtEnd);
            return ln.Length > tol && ps.TrueForAll(p => ln.DistanceTo(p.PointAtEnd, false) <= tol);
        }

        public bool IsPolyline() => Prims.Count > 0 && Prims.TrueForAll(p => p is LineCurve);

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            if (!IsPolyline()) return false;
            polyline = new Polyline { PointAtStart };
            foreach (var p in Prims) polyline.Add(p.PointAtEnd);
            return true;
        }

        public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);
        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
        public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);

        /// <summary>Plane through the start containing the curve (any plane along a line); normal turned towards +Z.</summary>
        public bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = Plane.Unset;
            var ps = Prims;
            if (ps.Count == 0) return false;
            var pts = new List<Point3d>();
            var n = Vector3d.Zero;
            foreach (var p in ps)
            {
                pts.Add(p.PointAtStart);
                if (!(p is ArcCurve a)) continue;
                if (n.IsZero) n = a.Arc.Plane.ZAxis;
                for (int k = 1; k < 4; k++) pts.Add(p.PointAt(p.Domain.ParameterAt(k / 4.0)));
            }
            pts.Add(PointAtEnd);
            var o = pts[0];
            if (n.IsZero)
            {
                var u = pts.OrderByDescending(q => q.DistanceToSquared(o)).First() - o;
                if (u.SquareLength <= 1e-24) return false;
                foreach (var q in pts)
                {
                    var c = Vector3d.CrossProduct(u, q - o);
                    if (c.SquareLength > n.SquareLength) n = c;
                }
                if (n.SquareLength <= 1e-20 * u.SquareLength * u.SquareLength)
                {
                    // linear: the plane through the line closest to horizontal
                    u.Unitize();
                    n = Vector3d.ZAxis - u.Z * u;
                    if (n.Length < 1e-6) n = Vector3d.XAxis - u.X * u;
                }
            }
            n.Unitize();
            if (n.Z < 0 || (n.Z == 0 && (n.Y < 0 || (n.Y == 0 && n.X < 0)))) n = -n;
            double tol = Math.Max(tolerance, 1e-9);
            foreach (var q in pts)
                if (Math.Abs((q - o) * n) > tol) return false;
            foreach (var p in ps)
                if (p is ArcCurve a && Math.Abs(a.Arc.Plane.ZAxis * n) < 1.0 - 1e-9) return false;
            plane = new Plane(o, n);
            return true;
        }

        // ---------- conversions ----------

        public PolylineCurve ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians, double maxChordLengthRatio,
            double maxAspectRatio, double tolerance, double minEdgeLength, double maxEdgeLength, bool keepStartPoint) =>
            ToPolyline(tolerance, maxAngleRadians, minEdgeLength, maxEdgeLength);

        /// <summary>Lines are kept (split by maximumLength); arcs are divided to the chord tolerance and angle.</summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            var ps = Prims;
            if (ps.Count == 0) return null;
            var pts = new List<Point3d> { ps[0].PointAtStart };
            foreach (var p in ps)
            {
                double len = p.Len;
                int n = 1;
                if (p is ArcCurve ac)
                {
                    double sw = ac.Arc.Angle, r = ac.Radius, step = Math.PI / 18.0;
                    if (tolerance > 0) step = tolerance < 2.0 * r ? 2.0 * Math.Acos(1.0 - tolerance / r) : Math.PI;
                    if (angleTolerance > 0) step = Math.Min(step, angleTolerance);
                    n = (int)Math.Ceiling(sw / step - 1e-9);
                }
                if (maximumLength > 0) n = Math.Max(n, (int)Math.Ceiling(len / maximumLength - 1e-9));
                if (minimumLength > 0) n = Math.Min(n, Math.Max(1, (int)(len / minimumLength)));
                n = Math.Max(1, Math.Min(n, 100000));
                for (int k = 1; k <= n; k++) pts.Add(p.PointAt(p.Domain.ParameterAt((double)k / n)));
            }
            return new PolylineCurve(pts);
        }

        /// <summary>The line and arc pieces themselves, as one poly curve (exact for this stand-in's curves).</summary>
        public PolyCurve ToArcsAndLines(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            // All four arguments are ignored here: every piece with length is copied unchanged and
            // null comes back when none has length, whereas RhinoCommon approximates the curve
            // with arcs and lines within the given tolerances and length limits.
            var pc = new PolyCurve();
            foreach (var p in Prims)
                if (p.Len > 0) pc.Add(p.DuplicateCurve());
            return pc.SegmentCount > 0 ? pc : null;
        }

        /// <summary>Orthogonal projection; null when the result is not a line/arc curve (an arc seen at an angle) or has no length.</summary>
        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            if (curve == null) return null;
            var c = curve.DuplicateCurve();
            // For a tilted arc RhinoCommon returns the projected elliptical curve; this stub
            // returns null instead, and also when the projected copy has no length.
            return c.Transform(Geometry.Transform.PlanarProjection(plane)) && c.GetLength() > 1e-12 ? c : null;
        }

        // ---------- joining ----------

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 0.0, false);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);

        /// <summary>Chains curves end to start within the tolerance (reversing them unless preserveDirection); gaps are closed by moving ends.</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection)
        {
            if (inputCurves == null) return new Curve[0];
            double tol = joinTolerance > 0 ? joinTolerance : Near;
            var pool = inputCurves.Where(c => c != null && c.Prims.Count > 0).Select(c => c.DuplicateCurve()).ToList();
            int n = pool.Count;
            var used = new bool[n];
            var closed = pool.Select(c => c.IsClosed).ToArray();
            var S = pool.Select(c => c.PointAtStart).ToArray();
            var E = pool.Select(c => c.PointAtEnd).ToArray();
            var res = new List<Curve>();
            for (int i0 = 0; i0 < n; i0++)
            {
                if (used[i0]) continue;
                used[i0] = true;
                var chain = new List<Curve> { pool[i0] };
                Point3d s = S[i0], e = E[i0];
                int last = i0;
                while (!closed[i0] && !(chain.Count > 1 && s.DistanceTo(e) <= tol))
                {
                    int best = -1, mode = 0;
                    double bd = tol;
                    void Try(double dist, int k, int md)
                    {
                        if (dist <= bd && (best < 0 || dist < bd)) { bd = dist; best = k; mode = md; }
                    }
                    for (int q = 1; q <= n && bd > 0; q++)
                    {
                        int k = (last + q) % n; // from the last one taken: ordered input joins in one pass
                        if (used[k] || closed[k]) continue;
                        Try(S[k].DistanceTo(e), k, 0);
                        if (!preserveDirection) Try(E[k].DistanceTo(e), k, 1);
                        Try(E[k].DistanceTo(s), k, 2);
                        if (!preserveDirection) Try(S[k].DistanceTo(s), k, 3);
                    }
                    if (best < 0) break;
                    used[best] = true;
                    last = best;
                    var nc = pool[best];
                    if (mode == 1 || mode == 3) nc.Reverse();
                    if (mode == 0) e = E[best]; else if (mode == 1) e = S[best]; else if (mode == 2) s = S[best]; else s = E[best];
                    if (mode < 2) chain.Add(nc); else chain.Insert(0, nc);
                }
                res.Add(JoinChain(chain, tol));
            }
            return res.ToArray();
        }

        static IEnumerable<Curve> Leaves(Curve c) => c is PolyCurve p ? p.Segs.SelectMany(Leaves) : new[] { c };

        static Curve JoinChain(List<Curve> chain, double tol)
        {
            if (chain.Count == 1) return chain[0];
            var pc = new PolyCurve();
            foreach (var s in chain.SelectMany(Leaves))
            {
                if (pc.SegmentCount > 0 && s.PointAtStart != pc.Segs[pc.SegmentCount - 1].PointAtEnd)
                    s.SetStartPoint(pc.Segs[pc.SegmentCount - 1].PointAtEnd);
                pc.Add(s);
            }
            Point3d st = pc.PointAtStart, en = pc.PointAtEnd;
            if (st != en && st.DistanceTo(en) <= tol) pc.SetEndPoint(st);
            return pc;
        }

        // ---------- planar region math (in the coordinates of a plane) ----------

        public CurveOrientation ClosedCurveOrientation() => ClosedCurveOrientation(Vector3d.ZAxis);
        public CurveOrientation ClosedCurveOrientation(Vector3d upDirection) => ClosedCurveOrientation(new Plane(Point3d.Origin, upDirection));

        public CurveOrientation ClosedCurveOrientation(Plane plane)
        {
            if (!IsClosed) return CurveOrientation.Undefined;
            double a = Area2(To2D(plane), out _, out _);
            return a > 1e-14 ? CurveOrientation.CounterClockwise : a < -1e-14 ? CurveOrientation.Clockwise : CurveOrientation.Undefined;
        }

        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            var ss = To2D(plane);
            plane.ClosestParameter(testPoint, out double u, out double v);
            if (Dist2(ss, u, v) <= Math.Max(tolerance, 0.0)) return PointContainment.Coincident;
            return Math.Abs(Wind(ss, u, v)) > Math.PI ? PointContainment.Inside : PointContainment.Outside;
        }

        internal struct S2
        {
            public double X0, Y0, X1, Y1, Cx, Cy, R, Sw;
            public bool Arc;
        }

        internal List<S2> To2D(Plane pl)
        {
            var res = new List<S2>();
            var n = pl.ZAxis;
            n.Unitize();
            foreach (var p in Prims)
            {
                double dn = p is ArcCurve ac ? ac.Arc.Plane.ZAxis * n : 0.0;
                int k = p is ArcCurve && Math.Abs(dn) < 1.0 - 1e-9 ? 32 : 1; // an arc seen at an angle: chords
                for (int i = 0; i < k; i++)
                {
                    var s = new S2();
                    pl.ClosestParameter(p.PointAt(p.Domain.ParameterAt((double)i / k)), out s.X0, out s.Y0);
                    pl.ClosestParameter(p.PointAt(p.Domain.ParameterAt((double)(i + 1) / k)), out s.X1, out s.Y1);
                    if (k == 1 && p is ArcCurve a)
                    {
                        pl.ClosestParameter(a.Arc.Center, out s.Cx, out s.Cy);
                        s.R = a.Radius;
                        s.Sw = a.Arc.Angle * Math.Sign(dn);
                        s.Arc = true;
                    }
                    res.Add(s);
                }
            }
            return res;
        }

        /// <summary>Signed area (counter-clockwise positive) and its first moments (centroid = (mx, my) / area).</summary>
        internal static double Area2(List<S2> ss, out double mx, out double my)
        {
            double a = 0.0;
            mx = my = 0.0;
            foreach (var s in ss)
            {
                if (!s.Arc)
                {
                    a += 0.5 * (s.X0 * s.Y1 - s.X1 * s.Y0);
                    mx += (s.Y1 - s.Y0) * (s.X0 * s.X0 + s.X0 * s.X1 + s.X1 * s.X1) / 6.0;
                    my -= (s.X1 - s.X0) * (s.Y0 * s.Y0 + s.Y0 * s.Y1 + s.Y1 * s.Y1) / 6.0;
                    continue;
                }
                double t0 = Math.Atan2(s.Y0 - s.Cy, s.X0 - s.Cx), t1 = t0 + s.Sw, r = s.R, cx = s.Cx, cy = s.Cy;
                double sn0 = Math.Sin(t0), sn1 = Math.Sin(t1), cs0 = Math.Cos(t0), cs1 = Math.Cos(t1);
                double dsin = sn1 - sn0, dcos = cs1 - cs0, d2 = (Math.Sin(2 * t1) - Math.Sin(2 * t0)) / 4.0;
                a += 0.5 * (r * cx * dsin - r * cy * dcos + r * r * s.Sw);
                mx += 0.5 * r * (cx * cx * dsin + 2 * cx * r * (s.Sw / 2 + d2) + r * r * (dsin - (sn1 * sn1 * sn1 - sn0 * sn0 * sn0) / 3.0));
                my += 0.5 * r * (-cy * cy * dcos + 2 * cy * r * (s.Sw / 2 - d2) + r * r * (-dcos + (cs1 * cs1 * cs1 - cs0 * cs0 * cs0) / 3.0));
            }
            return a;
        }

        /// <summary>Total turning angle of the curve seen from (u, v): about ±2π inside, 0 outside.</summary>
        static double Wind(List<S2> ss, double u, double v)
        {
            double w = 0.0;
            foreach (var s in ss)
            {
                double ax = s.X0 - u, ay = s.Y0 - v, bx = s.X1 - u, by = s.Y1 - v;
                w += Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
                if (!s.Arc || Math.Sqrt((u - s.Cx) * (u - s.Cx) + (v - s.Cy) * (v - s.Cy)) >= s.R) continue;
                // inside the circle: the arc turns a full extra round when the point lies between arc and chord
                if (Math.Abs(s.Sw) >= 2.0 * Math.PI - 1e-9) { w += 2.0 * Math.PI * Math.Sign(s.Sw); continue; }
                double tm = Math.Atan2(s.Y0 - s.Cy, s.X0 - s.Cx) + s.Sw / 2;
                double mx = s.Cx + s.R * Math.Cos(tm), my = s.Cy + s.R * Math.Sin(tm), ex = s.X1 - s.X0, ey = s.Y1 - s.Y0;
                if ((ex * (my - s.Y0) - ey * (mx - s.X0)) * (ex * (v - s.Y0) - ey * (u - s.X0)) > 0) w += 2.0 * Math.PI * Math.Sign(s.Sw);
            }
            return w;
        }

        static double Dist2(List<S2> ss, double u, double v)
        {
            double best = double.MaxValue;
            foreach (var s in ss)
            {
                double d;
                if (s.Arc)
                {
                    double a = (Math.Atan2(v - s.Cy, u - s.Cx) - Math.Atan2(s.Y0 - s.Cy, s.X0 - s.Cx)) * Math.Sign(s.Sw);
                    a %= 2.0 * Math.PI;
                    if (a < 0) a += 2.0 * Math.PI;
                    d = a <= Math.Abs(s.Sw)
                        ? Math.Abs(Math.Sqrt((u - s.Cx) * (u - s.Cx) + (v - s.Cy) * (v - s.Cy)) - s.R)
                        : Math.Min(Hyp(u - s.X0, v - s.Y0), Hyp(u - s.X1, v - s.Y1));
                }
                else
                {
                    double ex = s.X1 - s.X0, ey = s.Y1 - s.Y0, ee = ex * ex + ey * ey;
                    double f = ee > 0 ? Math.Max(0.0, Math.Min(1.0, ((u - s.X0) * ex + (v - s.Y0) * ey) / ee)) : 0.0;
                    d = Hyp(u - s.X0 - f * ex, v - s.Y0 - f * ey);
                }
                best = Math.Min(best, d);
            }
            return best;
        }

        static double Hyp(double x, double y) => Math.Sqrt(x * x + y * y);
    }
}
