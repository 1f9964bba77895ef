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

        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);
    }
}
