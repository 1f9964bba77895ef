// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    [Serializable]
    public struct Line : IEquatable<Line>
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public Line(Point3d from, Point3d to) { From = from; To = to; }

        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;

        public Point3d PointAt(double t)
        {
            // exact at the ends
            if (t == 0.0) return From;
            if (t == 1.0) return To;
            return From + t * (To - From);
        }

        /// <summary>Parameter of the closest point on the infinite line (0 at From, 1 at To).</summary>
        public double ClosestParameter(Point3d testPoint)
        {
            var d = Direction;
            double l2 = d.SquareLength;
            return l2 > 0.0 ? ((testPoint - From) * d) / l2 : 0.0;
        }

        public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(testPoint);
            if (limitToFiniteSegment) t = RhinoMath.Clamp(t, 0.0, 1.0);
            return PointAt(t);
        }

        public double DistanceTo(Point3d testPoint, bool limitToFiniteSegment) =>
            testPoint.DistanceTo(ClosestPoint(testPoint, limitToFiniteSegment));

        public NurbsCurve ToNurbsCurve() => new LineCurve(this).ToNurbsCurve();

        public static bool operator ==(Line a, Line b) => a.From == b.From && a.To == b.To;
        public static bool operator !=(Line a, Line b) => !(a == b);
        public bool Equals(Line other) => this == other;
        public override bool Equals(object obj) => obj is Line l && this == l;
        public override int GetHashCode() => From.GetHashCode() ^ (To.GetHashCode() * 397);
        public override string ToString() => $"{From},{To}";
    }
}
