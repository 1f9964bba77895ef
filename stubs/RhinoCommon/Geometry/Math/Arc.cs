// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Arc of a circle: points Plane.PointAt(r cos t, r sin t) for t in AngleDomain (radians, counter-clockwise about Plane.ZAxis).</summary>
    [Serializable]
    public struct Arc : IEquatable<Arc>
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public Interval AngleDomain { get; set; }

        public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0.0, angleRadians)) { }

        public Arc(Circle circle, Interval angleIntervalRadians)
        {
            Plane = circle.Plane;
            Radius = circle.Radius;
            AngleDomain = angleIntervalRadians;
        }

        public Arc(Plane plane, double radius, double angleRadians)
        {
            Plane = plane;
            Radius = radius;
            AngleDomain = new Interval(0.0, angleRadians);
        }

        /// <summary>Arc from startPoint through pointOnInterior to endPoint; invalid when the points are collinear.</summary>
        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
        {
            this = Unset;
            if (!TryCircumcircle(startPoint, pointOnInterior, endPoint, out var plane, out double r)) return;
            Plane = plane;
            Radius = r;
            AngleDomain = new Interval(0.0, AngleOf(plane, endPoint));
        }

        /// <summary>Arc leaving startPoint along tangentStart and ending at endPoint.</summary>
        public Arc(Point3d pointA, Vector3d tangentA, Point3d pointB)
        {
            this = Unset;
            var t = tangentA;
            var d = pointB - pointA;
            var z = Vector3d.CrossProduct(t, d);
            if (!t.Unitize() || !z.Unitize() || d.Length <= RhinoMath.ZeroTolerance) return;
            var n = Vector3d.CrossProduct(z, t); // unit, towards the center
            double dn = d * n;
            if (dn <= 0.0) return;
            double r = d.SquareLength / (2.0 * dn);
            var center = pointA + r * n;
            var plane = new Plane(center, pointA - center, t);
            Plane = plane;
            Radius = r;
            AngleDomain = new Interval(0.0, AngleOf(plane, pointB));
        }

        public static Arc Unset => new Arc { Plane = Plane.Unset, Radius = RhinoMath.UnsetValue, AngleDomain = Interval.Unset };

        public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0.0 && AngleDomain.IsValid &&
            AngleDomain.Length > RhinoMath.ZeroTolerance && AngleDomain.Length <= 2.0 * Math.PI + RhinoMath.ZeroTolerance;

        public bool IsCircle => Math.Abs(Math.Abs(Angle) - 2.0 * Math.PI) <= RhinoMath.ZeroTolerance;

        public Point3d Center
        {
            get => Plane.Origin;
            set
            {
                var p = Plane;
                p.Origin = value;
                Plane = p;
            }
        }

        public double Angle
        {
            get => AngleDomain.Length;
            set => AngleDomain = new Interval(AngleDomain.T0, AngleDomain.T0 + value);
        }

        public double AngleDegrees { get => RhinoMath.ToDegrees(Angle); set => Angle = RhinoMath.ToRadians(value); }
        public double Length => Math.Abs(Angle * Radius);
        public Point3d StartPoint => PointAt(AngleDomain.T0);
        public Point3d EndPoint => PointAt(AngleDomain.T1);

        public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));
        public Vector3d TangentAt(double t) => -Math.Sin(t) * Plane.XAxis + Math.Cos(t) * Plane.YAxis;

        /// <summary>Angle parameter within AngleDomain of the closest point on the arc.</summary>
        public double ClosestParameter(Point3d testPoint)
        {
            Plane.ClosestParameter(testPoint, out double u, out double v);
            double t0 = AngleDomain.T0, t1 = AngleDomain.T1;
            if (u == 0.0 && v == 0.0) return t0;
            double a = Math.Atan2(v, u);
            while (a < t0) a += 2.0 * Math.PI;
            while (a >= t0 + 2.0 * Math.PI) a -= 2.0 * Math.PI;
            if (a <= t1) return a;
            // outside the arc: the nearer end
            return PointAt(t0).DistanceToSquared(testPoint) <= PointAt(t1).DistanceToSquared(testPoint) ? t0 : t1;
        }

        /// <summary>Reverses direction: the same points, traversed from EndPoint to StartPoint.</summary>
        public void Reverse()
        {
            var p = Plane;
            p.YAxis = -p.YAxis;
            p.ZAxis = -p.ZAxis;
            Plane = p;
            AngleDomain = new Interval(-AngleDomain.T1, -AngleDomain.T0);
        }

        public bool Transform(Transform xform)
        {
            var c = new Circle(Plane, Radius);
            if (!c.Transform(xform)) return false;
            Plane = c.Plane;
            Radius = c.Radius;
            return true;
        }

        public BoundingBox BoundingBox()
        {
            if (IsCircle) return Circle.ArcBox(Plane, Radius);
            var bb = new BoundingBox(new[] { StartPoint, EndPoint });
            // add the extreme points along each world axis that lie inside the angle range
            for (int i = 0; i < 3; i++)
            {
                double a = Math.Atan2(Plane.YAxis[i], Plane.XAxis[i]);
                for (int k = 0; k < 2; k++, a += Math.PI)
                {
                    double t = a;
                    while (t < AngleDomain.T0) t += 2.0 * Math.PI;
                    while (t >= AngleDomain.T0 + 2.0 * Math.PI) t -= 2.0 * Math.PI;
                    if (t <= AngleDomain.T1) bb.Union(PointAt(t));
                }
            }
            return bb;
        }

        public NurbsCurve ToNurbsCurve() => new ArcCurve(this).ToNurbsCurve();

        public static bool operator ==(Arc a, Arc b) => a.Plane == b.Plane && a.Radius == b.Radius && a.AngleDomain == b.AngleDomain;
        public static bool operator !=(Arc a, Arc b) => !(a == b);
        public bool Equals(Arc other) => this == other;
        public override bool Equals(object obj) => obj is Arc a && this == a;
        public override int GetHashCode() => Plane.GetHashCode() ^ Radius.GetHashCode() ^ AngleDomain.GetHashCode();

        // angle in (0, 2pi] of point p about the plane's origin, measured from the x axis
        private static double AngleOf(Plane plane, Point3d p)
        {
            plane.ClosestParameter(p, out double u, out double v);
            double a = Math.Atan2(v, u);
            if (a <= 0.0) a += 2.0 * Math.PI;
            return a;
        }

        /// <summary>Plane (origin = center, x towards a, normal so that a -> b -> c runs counter-clockwise) and radius of the circle through a, b, c.</summary>
        internal static bool TryCircumcircle(Point3d a, Point3d b, Point3d c, out Plane plane, out double radius)
        {
            plane = Plane.Unset;
            radius = 0.0;
            var u = b - a;
            var v = c - a;
            var w = Vector3d.CrossProduct(u, v);
            double w2 = w.SquareLength;
            if (!(w2 > RhinoMath.ZeroTolerance * RhinoMath.ZeroTolerance * u.SquareLength * v.SquareLength) || w2 == 0.0) return false;
            var center = a + (u.SquareLength * Vector3d.CrossProduct(v, w) + v.SquareLength * Vector3d.CrossProduct(w, u)) / (2.0 * w2);
            var x = a - center;
            radius = x.Length;
            plane = new Plane(center, x, Vector3d.CrossProduct(w, x));
            return plane.IsValid;
        }
    }
}
