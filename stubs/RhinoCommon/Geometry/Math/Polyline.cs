// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Ordered list of points joined by straight segments; parameter i..i+1 runs along segment i.</summary>
    [Serializable]
    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(int initialCapacity) : base(initialCapacity) { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));

        public bool IsValid => Count >= 2 && TrueForAll(p => p.IsValid);
        public int SegmentCount => Math.Max(0, Count - 1);
        public bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
        public Point3d First => Count > 0 ? this[0] : Point3d.Unset;
        public Point3d Last => Count > 0 ? this[Count - 1] : Point3d.Unset;

        public double Length
        {
            get
            {
                double len = 0.0;
                for (int i = 1; i < Count; i++) len += this[i - 1].DistanceTo(this[i]);
                return len;
            }
        }

        public Line SegmentAt(int index) => index >= 0 && index < Count - 1 ? new Line(this[index], this[index + 1]) : Line.Unset;

        public Line[] GetSegments()
        {
            if (Count < 2) return null;
            var segs = new Line[Count - 1];
            for (int i = 0; i < segs.Length; i++) segs[i] = new Line(this[i], this[i + 1]);
            return segs;
        }

        public Point3d PointAt(double t)
        {
            if (Count == 0) return Point3d.Unset;
            if (Count == 1) return this[0];
            int i = (int)Math.Floor(t);
            if (i < 0) i = 0;
            if (i > Count - 2) i = Count - 2;
            return new Line(this[i], this[i + 1]).PointAt(t - i);
        }

        public Vector3d TangentAt(double t)
        {
            if (Count < 2) return Vector3d.Zero;
            int i = Math.Max(0, Math.Min(Count - 2, (int)Math.Floor(t)));
            var d = this[i + 1] - this[i];
            d.Unitize();
            return d;
        }

        /// <summary>Polyline parameter (segment index + fraction) of the closest point.</summary>
        public double ClosestParameter(Point3d testPoint)
        {
            if (Count < 2) return 0.0;
            double best = double.MaxValue, bestT = 0.0;
            for (int i = 0; i < Count - 1; i++)
            {
                var seg = new Line(this[i], this[i + 1]);
                double s = RhinoMath.Clamp(seg.ClosestParameter(testPoint), 0.0, 1.0);
                double d = seg.PointAt(s).DistanceToSquared(testPoint);
                if (d < best) { best = d; bestT = i + s; }
            }
            return bestT;
        }

        public Point3d ClosestPoint(Point3d testPoint) => Count == 1 ? this[0] : PointAt(ClosestParameter(testPoint));

        public BoundingBox BoundingBox => new BoundingBox(this);

        public Polyline Duplicate() => new Polyline(this);

        public void Transform(Transform xform)
        {
            for (int i = 0; i < Count; i++) this[i] = xform * this[i];
        }

        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);
    }
}
