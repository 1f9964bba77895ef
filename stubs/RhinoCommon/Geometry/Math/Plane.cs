// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Globalization;

namespace Rhino.Geometry
{
    /// <summary>Right-handed orthonormal frame: Origin plus XAxis, YAxis, ZAxis (the normal).</summary>
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        /// <summary>Plane through origin with the given normal; the x axis is picked perpendicular to it.</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            var z = normal;
            if (!z.Unitize())
            {
                XAxis = YAxis = ZAxis = Vector3d.Zero;
                return;
            }
            var x = new Vector3d();
            x.PerpendicularTo(z);
            x.Unitize();
            ZAxis = z;
            XAxis = x;
            YAxis = Vector3d.CrossProduct(z, x);
        }

        /// <summary>Plane with x along xDirection and y in the plane of xDirection and yDirection.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            var x = xDirection;
            var z = Vector3d.CrossProduct(xDirection, yDirection);
            if (!x.Unitize() || !z.Unitize())
            {
                XAxis = YAxis = ZAxis = Vector3d.Zero;
                return;
            }
            XAxis = x;
            ZAxis = z;
            YAxis = Vector3d.CrossProduct(z, x);
        }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };

        public Vector3d Normal => ZAxis;

        public bool IsValid
        {
            get
            {
                if (!Origin.IsValid || !XAxis.IsUnitVector || !YAxis.IsUnitVector || !ZAxis.IsUnitVector) return false;
                const double tol = RhinoMath.SqrtEpsilon;
                if (Math.Abs(XAxis * YAxis) > tol || Math.Abs(YAxis * ZAxis) > tol || Math.Abs(ZAxis * XAxis) > tol) return false;
                return Vector3d.CrossProduct(XAxis, YAxis) * ZAxis > 0.0;
            }
        }

        public Point3d PointAt(double u, double v) => Origin + u * XAxis + v * YAxis;
        public Point3d PointAt(double u, double v, double w) => Origin + u * XAxis + v * YAxis + w * ZAxis;

        public bool ClosestParameter(Point3d testPoint, out double s, out double t)
        {
            var d = testPoint - Origin;
            s = d * XAxis;
            t = d * YAxis;
            return true;
        }

        /// <summary>Signed distance from the plane (positive on the normal side).</summary>
        public double DistanceTo(Point3d testPoint) => (testPoint - Origin) * ZAxis;

        /// <summary>Coordinates of a world point in this plane's frame.</summary>
        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            var d = ptSample - Origin;
            ptPlane = new Point3d(d * XAxis, d * YAxis, d * ZAxis);
            return true;
        }

        public bool Transform(Transform xform)
        {
            if (!xform.IsValid) return false;
            var o = xform * Origin;
            var x = xform * (Origin + XAxis) - o;
            var y = xform * (Origin + YAxis) - o;
            var p = new Plane(o, x, y);
            if (!p.IsValid) return false;
            this = p;
            return true;
        }

        public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;
        public static bool operator !=(Plane a, Plane b) => !(a == b);
        public bool Equals(Plane other) => this == other;
        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => Origin.GetHashCode() ^ (XAxis.GetHashCode() * 397) ^ (YAxis.GetHashCode() * 7919);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "Origin={0} XAxis={1}, YAxis={2}, ZAxis={3}", Origin, XAxis, YAxis, ZAxis);
    }
}
