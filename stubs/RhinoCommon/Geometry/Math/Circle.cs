// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Circle in a plane: center = Plane.Origin, parameter t = angle from Plane.XAxis (radians).</summary>
    [Serializable]
    public struct Circle : IEquatable<Circle>
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }

        public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }

        public static Circle Unset => new Circle(Plane.Unset, RhinoMath.UnsetValue);

        public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0.0;

        public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));

        public bool Transform(Transform xform)
        {
            var p = Plane;
            var rim = xform * PointAt(0.0);
            if (!p.Transform(xform)) return false;
            Plane = p;
            Radius = p.Origin.DistanceTo(rim);
            return true;
        }

        public static bool operator ==(Circle a, Circle b) => a.Plane == b.Plane && a.Radius == b.Radius;
        public static bool operator !=(Circle a, Circle b) => !(a == b);
        public bool Equals(Circle other) => this == other;
        public override bool Equals(object obj) => obj is Circle c && this == c;
        public override int GetHashCode() => Plane.GetHashCode() ^ Radius.GetHashCode();

        // bounding box of a full circle: along world axis i the half extent is r * sqrt(1 - n_i^2)
        internal static BoundingBox ArcBox(Plane plane, double radius)
        {
            var n = plane.ZAxis;
            var c = plane.Origin;
            double r = Math.Abs(radius);
            var e = new Vector3d(r * Math.Sqrt(Math.Max(0, 1 - n.X * n.X)), r * Math.Sqrt(Math.Max(0, 1 - n.Y * n.Y)), r * Math.Sqrt(Math.Max(0, 1 - n.Z * n.Z)));
            return new BoundingBox(c - e, c + e);
        }
    }
}
