// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Straight segment; domain [0, length] unless trimmed or reversed.</summary>
    public class LineCurve : Curve
    {
        Line _line;
        Interval _dom;

        public LineCurve(Line line) : this(line, new Interval(0.0, line.Length)) { }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        internal LineCurve(Line line, Interval domain) { _line = line; _dom = domain; }

        public Line Line => _line;
        /// <summary>
        /// The setter here stores any interval, including an empty or backwards one. RhinoCommon's
        /// Domain setter leaves the domain unchanged unless the start is below the end.
        /// </summary>
        public override Interval Domain { get => _dom; set => _dom = value; }
        double S(double t) => _dom.Length == 0 ? 0.0 : (t - _dom.T0) / _dom.Length;
        public override Point3d PointAt(double t) => _line.From + S(t) * (_line.To - _line.From);

        public override Vector3d TangentAt(double t)
        {
            var v = _line.To - _line.From;
            v.Unitize();
            return v;
        }

        internal override double Len => _line.Length;
        internal override void AddPrims(List<Curve> prims) => prims.Add(this);
        internal override Curve Sub(double t0, double t1) => new LineCurve(new Line(PointAt(t0), PointAt(t1)), new Interval(t0, t1));

        internal override double ClosestParam(Point3d p)
        {
            var v = _line.To - _line.From;
            double l2 = v.SquareLength;
            return _dom.ParameterAt(l2 > 0 ? Math.Max(0.0, Math.Min(1.0, (p - _line.From) * v / l2)) : 0.0);
        }

        public override Curve DuplicateCurve() => new LineCurve(_line, _dom);

        public override bool Reverse()
        {
            _line = new Line(_line.To, _line.From);
            _dom = new Interval(-_dom.T1, -_dom.T0);
            return true;
        }

        public override bool Transform(Transform xform)
        {
            _line = new Line(xform * _line.From, xform * _line.To);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(new[] { _line.From, _line.To });
        internal override bool SetStartPoint(Point3d p) { _line = new Line(p, _line.To); return true; }
        internal override bool SetEndPoint(Point3d p) { _line = new Line(_line.From, p); return true; }
    }

    /// <summary>Arc or circle; domain [0, length] unless trimmed or reversed, the angle runs linearly with the parameter.</summary>
    public class ArcCurve : Curve
    {
        Arc _arc;
        Interval _dom;

        public ArcCurve(Arc arc) : this(arc, new Interval(0.0, arc.Length)) { }
        public ArcCurve(Circle circle) : this(new Arc(circle, 2.0 * Math.PI)) { }
        internal ArcCurve(Arc arc, Interval domain) { _arc = arc; _dom = domain; }

        public Arc Arc => _arc;
        public double Radius => _arc.Radius;
        public override Interval Domain { get => _dom; set => _dom = value; }
        double Ang(double t) => _arc.AngleDomain.ParameterAt(_dom.Length == 0 ? 0.0 : (t - _dom.T0) / _dom.Length);
        public override Point3d PointAt(double t) => _arc.PointAt(Ang(t));
        public override Vector3d TangentAt(double t) => _arc.TangentAt(Ang(t));
        internal override double Len => _arc.Length;
        internal override void AddPrims(List<Curve> prims) => prims.Add(this);

        internal override Curve Sub(double t0, double t1)
        {
            var a = _arc;
            a.AngleDomain = new Interval(Ang(t0), Ang(t1));
            return new ArcCurve(a, new Interval(t0, t1));
        }

        internal override double ClosestParam(Point3d p) =>
            _dom.ParameterAt(_arc.AngleDomain.NormalizedParameterAt(_arc.ClosestParameter(p)));

        public override Curve DuplicateCurve() => new ArcCurve(_arc, _dom);

        public override bool Reverse()
        {
            _arc.Reverse();
            _dom = new Interval(-_dom.T1, -_dom.T0);
            return true;
        }

        /// <summary>Fails (false) for transforms that do not keep it an arc, e.g. a projection across its plane.</summary>
        public override bool Transform(Transform xform)
        {
            var a = _arc;
            if (!a.Transform(xform)) return false;
            for (int i = 0; i <= 4; i++)
            {
                var q = xform * _arc.PointAt(_arc.AngleDomain.ParameterAt(i / 4.0));
                if (q.DistanceTo(a.PointAt(a.AngleDomain.ParameterAt(i / 4.0))) > 1e-9 * (1.0 + a.Radius)) return false;
            }
            _arc = a;
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => _arc.BoundingBox();

        public override bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            double a = Ang(t);
            _arc.AngleDomain = new Interval(a, a + _arc.Angle);
            _dom = new Interval(t, t + _dom.Length);
            return true;
        }

        internal override bool SetStartPoint(Point3d p) => Refit(p, PointAtEnd);
        internal override bool SetEndPoint(Point3d p) => Refit(PointAtStart, p);

        bool Refit(Point3d s, Point3d e)
        {
            var a = new Arc(s, PointAt(_dom.Mid), e);
            if (!a.IsValid || IsClosed) return false;
            _arc = a;
            return true;
        }
    }

    /// <summary>Polyline; the parameter of vertex i is i unless trimmed, reversed or re-domained.</summary>
    public class PolylineCurve : Curve
    {
        List<Point3d> _p;
        List<double> _t;

        public PolylineCurve() : this(new Point3d[0]) { }
        public PolylineCurve(IEnumerable<Point3d> points)
        {
            _p = points.ToList();
            _t = Enumerable.Range(0, _p.Count).Select(i => (double)i).ToList();
        }

        PolylineCurve(List<Point3d> p, List<double> t) { _p = p; _t = t; }

        public int PointCount => _p.Count;
        public Polyline ToPolyline() => new Polyline(_p);

        public override Interval Domain
        {
            get => _t.Count > 1 ? new Interval(_t[0], _t[_t.Count - 1]) : new Interval(0.0, 0.0);
            set
            {
                var d = Domain;
                if (d.Length == 0) return;
                for (int i = 0; i < _t.Count; i++) _t[i] = value.ParameterAt(d.NormalizedParameterAt(_t[i]));
                Changed();
            }
        }

        internal override void AddPrims(List<Curve> prims)
        {
            for (int i = 0; i + 1 < _p.Count; i++)
                prims.Add(new LineCurve(new Line(_p[i], _p[i + 1]), new Interval(_t[i], _t[i + 1])));
        }

        internal override Curve Sub(double a, double b)
        {
            var p = new List<Point3d> { PointAt(a) };
            var t = new List<double> { a };
            for (int i = 0; i < _p.Count; i++)
                if (_t[i] > a && _t[i] < b) { p.Add(_p[i]); t.Add(_t[i]); }
            p.Add(PointAt(b));
            t.Add(b);
            return new PolylineCurve(p, t);
        }

        public override Curve DuplicateCurve() => new PolylineCurve(new List<Point3d>(_p), new List<double>(_t));

        public override bool Reverse()
        {
            _p.Reverse();
            _t = _t.Select(x => -x).Reverse().ToList();
            Changed();
            return true;
        }

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < _p.Count; i++) _p[i] = xform * _p[i];
            Changed();
            return true;
        }

        public override Curve[] DuplicateSegments() => Prims.Select(c => c.DuplicateCurve()).ToArray();

        public override bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            var d = Domain;
            if (t <= d.T0 || t >= d.T1) return true;
            var b = (PolylineCurve)Sub(t, d.T1);
            var a = (PolylineCurve)Sub(d.T0, t);
            _p = b._p.Concat(a._p.Skip(1)).ToList();
            _t = b._t.Concat(a._t.Skip(1).Select(x => x + d.Length)).ToList();
            Changed();
            return true;
        }

        internal override bool SetStartPoint(Point3d p) => SetPt(0, p);
        internal override bool SetEndPoint(Point3d p) => SetPt(_p.Count - 1, p);

        bool SetPt(int i, Point3d p)
        {
            if (_p.Count == 0) return false;
            _p[i] = p;
            Changed();
            return true;
        }
    }

    /// <summary>Chain of curves; segment i covers [t(i), t(i+1)] of the poly curve's domain.</summary>
    public class PolyCurve : Curve
    {
        List<Curve> _s = new List<Curve>();
        List<double> _t = new List<double>();

        public PolyCurve() { }

        internal List<Curve> Segs => _s;
        public int SegmentCount => _s.Count;
        public Curve SegmentCurve(int index) => index >= 0 && index < _s.Count ? _s[index] : null;
        public Curve[] Explode() => _s.Select(c => c.DuplicateCurve()).ToArray();
        public bool Append(Line line) => Append(new LineCurve(line));
        public bool Append(Arc arc) => Append(new ArcCurve(arc));

        /// <summary>Appends a copy, moving its start onto the current end; fails when either is closed.</summary>
        public bool Append(Curve curve)
        {
            if (curve == null || curve.Prims.Count == 0) return false;
            var c = curve.DuplicateCurve();
            if (_s.Count > 0)
            {
                if (IsClosed || c.IsClosed) return false;
                var e = PointAtEnd;
                if (c.PointAtStart != e && !c.SetStartPoint(e)) return false;
            }
            Add(c);
            return true;
        }

        internal void Add(Curve c)
        {
            if (_t.Count == 0) _t.Add(c.Domain.T0);
            _t.Add(_t[_t.Count - 1] + c.Domain.Length);
            _s.Add(c);
            Changed();
        }

        /// <summary>Replaces nested poly curves by their segments.</summary>
        public bool RemoveNesting()
        {
            if (!_s.Any(c => c is PolyCurve)) return false;
            var s = new List<Curve>();
            var t = new List<double> { _t[0] };
            for (int k = 0; k < _s.Count; k++)
            {
                if (_s[k] is PolyCurve pc && pc.SegmentCount > 0)
                {
                    pc.RemoveNesting();
                    var span = new Interval(_t[k], _t[k + 1]);
                    var d = pc.Domain;
                    for (int m = 0; m < pc._s.Count; m++)
                    {
                        s.Add(pc._s[m]);
                        t.Add(span.ParameterAt(d.NormalizedParameterAt(pc._t[m + 1])));
                    }
                }
                else if (!(_s[k] is PolyCurve))
                {
                    s.Add(_s[k]);
                    t.Add(_t[k + 1]);
                }
            }
            _s = s;
            _t = t;
            Changed();
            return true;
        }

        public override Interval Domain
        {
            get => _t.Count > 1 ? new Interval(_t[0], _t[_t.Count - 1]) : new Interval(0.0, 0.0);
            set
            {
                var d = Domain;
                if (d.Length == 0) return;
                for (int i = 0; i < _t.Count; i++) _t[i] = value.ParameterAt(d.NormalizedParameterAt(_t[i]));
                Changed();
            }
        }

        internal override void AddPrims(List<Curve> prims)
        {
            for (int k = 0; k < _s.Count; k++)
            {
                var sd = _s[k].Domain;
                var span = new Interval(_t[k], _t[k + 1]);
                if (sd.Length == 0) continue;
                foreach (var p in _s[k].Prims)
                {
                    var q = p.DuplicateCurve();
                    q.Domain = new Interval(span.ParameterAt(sd.NormalizedParameterAt(p.Domain.T0)), span.ParameterAt(sd.NormalizedParameterAt(p.Domain.T1)));
                    prims.Add(q);
                }
            }
        }

        internal override Curve Sub(double a, double b)
        {
            var r = new PolyCurve();
            for (int k = 0; k < _s.Count; k++)
            {
                double lo = Math.Max(a, _t[k]), hi = Math.Min(b, _t[k + 1]);
                if (hi <= lo) continue;
                var span = new Interval(_t[k], _t[k + 1]);
                var sd = _s[k].Domain;
                var c = lo == _t[k] && hi == _t[k + 1]
                    ? _s[k].DuplicateCurve()
                    : _s[k].Sub(sd.ParameterAt(span.NormalizedParameterAt(lo)), sd.ParameterAt(span.NormalizedParameterAt(hi)));
                if (r._t.Count == 0) r._t.Add(lo);
                r._t.Add(hi);
                r._s.Add(c);
            }
            return r;
        }

        public override Curve DuplicateCurve() => new PolyCurve { _s = _s.Select(c => c.DuplicateCurve()).ToList(), _t = new List<double>(_t) };

        public override bool Reverse()
        {
            _s.Reverse();
            foreach (var c in _s) c.Reverse();
            _t = _t.Select(x => -x).Reverse().ToList();
            Changed();
            return true;
        }

        public override bool Transform(Transform xform)
        {
            bool ok = true;
            foreach (var c in _s) ok &= c.Transform(xform);
            Changed();
            return ok;
        }

        public override Curve[] DuplicateSegments() => _s.SelectMany(c => c.DuplicateSegments()).ToArray();

        public override bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            var d = Domain;
            // as Rhino: a seam within a hair of a joint moves onto the joint, leaving no zero-length segment
            foreach (double tk in _t) if (Math.Abs(tk - t) <= RhinoMath.SqrtEpsilon * d.Length) t = tk;
            if (t <= d.T0 || t >= d.T1) return true;
            var b = (PolyCurve)Sub(t, d.T1);
            var a = (PolyCurve)Sub(d.T0, t);
            _s = b._s.Concat(a._s).ToList();
            _t = b._t.Concat(a._t.Skip(1).Select(x => x + d.Length)).ToList();
            Changed();
            return true;
        }

        internal override bool SetStartPoint(Point3d p) => SetEnd(0, c => c.SetStartPoint(p));
        internal override bool SetEndPoint(Point3d p) => SetEnd(_s.Count - 1, c => c.SetEndPoint(p));

        bool SetEnd(int i, Func<Curve, bool> set)
        {
            if (_s.Count == 0 || !set(_s[i])) return false;
            Changed();
            return true;
        }
    }

    /// <summary>
    /// NURBS curve stand-in: made by ToNurbsCurve from a line, arc, polyline or poly curve and evaluated through
    /// that curve (exactly the same points); control points, knots and weights are not modelled.
    /// </summary>
    public class NurbsCurve : Curve
    {
        readonly Curve _c;

        internal NurbsCurve(Curve source) { _c = source; }

        public override Interval Domain { get => _c.Domain; set => _c.Domain = value; }
        internal override List<Curve> Prims => _c.Prims;
        internal override void AddPrims(List<Curve> prims) => _c.AddPrims(prims);
        internal override Curve Sub(double t0, double t1) => new NurbsCurve(_c.Sub(t0, t1));
        public override Curve DuplicateCurve() => new NurbsCurve(_c.DuplicateCurve());
        public override NurbsCurve ToNurbsCurve() => new NurbsCurve(_c.DuplicateCurve());
        public override bool Reverse() => _c.Reverse();
        public override bool Transform(Transform xform) => _c.Transform(xform);
        public override bool IsClosed => _c.IsClosed;
        public override Curve[] DuplicateSegments() => _c.DuplicateSegments();
        public override bool ChangeClosedCurveSeam(double t) => _c.ChangeClosedCurveSeam(t);
        internal override bool SetStartPoint(Point3d p) => _c.SetStartPoint(p);
        internal override bool SetEndPoint(Point3d p) => _c.SetEndPoint(p);
    }
}
