// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Parametric surface: derived types give the domain, points and first derivatives; the rest is computed here.</summary>
    public abstract class Surface : GeometryBase
    {
        public abstract Interval Domain(int direction);
        public abstract Point3d PointAt(double u, double v);
        internal abstract void Derivatives(double u, double v, out Vector3d du, out Vector3d dv);

        /// <summary>Point and, for numberDerivatives 1, the first derivatives [Su, Sv] (higher orders are not given).</summary>
        public bool Evaluate(double u, double v, int numberDerivatives, out Point3d point, out Vector3d[] derivatives)
        {
            point = PointAt(u, v);
            if (numberDerivatives <= 0) { derivatives = new Vector3d[0]; return true; }
            Derivatives(u, v, out var du, out var dv);
            derivatives = new[] { du, dv };
            // For numberDerivatives above 1, the array still holds only [Su, Sv] and the call
            // returns false, whereas Rhino also fills the second and higher partial derivatives.
            return numberDerivatives == 1;
        }

        public Vector3d NormalAt(double u, double v)
        {
            Derivatives(u, v, out var du, out var dv);
            var n = Vector3d.CrossProduct(du, dv);
            n.Unitize();
            return n;
        }

        /// <summary>Grid search, then Gauss-Newton steps kept inside the domain.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            Interval iu = Domain(0), iv = Domain(1);
            u = iu.Mid; v = iv.Mid;
            if (!testPoint.IsValid) return false;
            double best = double.MaxValue;
            const int n = 8;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    double su = iu.ParameterAt((double)i / n), sv = iv.ParameterAt((double)j / n);
                    double dd = PointAt(su, sv).DistanceToSquared(testPoint);
                    if (dd < best) { best = dd; u = su; v = sv; }
                }
            for (int it = 0; it < 50; it++)
            {
                Derivatives(u, v, out var su, out var sv);
                var r = testPoint - PointAt(u, v);
                double a = su * su, b = su * sv, c = sv * sv, e = su * r, f = sv * r, det = a * c - b * b;
                if (a <= 0 || c <= 0 || Math.Abs(det) <= 1e-24 * a * c) break;
                double nu = Clamp(u + (c * e - b * f) / det, iu), nv = Clamp(v + (a * f - b * e) / det, iv);
                if (nu != u + (c * e - b * f) / det) nv = Clamp(v + (f - b * (nu - u)) / c, iv);
                else if (nv != v + (a * f - b * e) / det) nu = Clamp(u + (e - b * (nv - v)) / a, iu);
                bool done = Math.Abs(nu - u) <= 1e-13 * Math.Abs(iu.Length) && Math.Abs(nv - v) <= 1e-13 * Math.Abs(iv.Length);
                u = nu; v = nv;
                if (done) break;
            }
            return true;
        }

        /// <summary>
        /// The box only unions a 9 by 9 grid of surface points, so a surface that bulges between
        /// samples can stick out of it, whereas Rhino's box encloses the whole surface; accurate is
        /// ignored.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            Interval iu = Domain(0), iv = Domain(1);
            var bb = BoundingBox.Empty;
            const int n = 8;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++) bb.Union(PointAt(iu.ParameterAt((double)i / n), iv.ParameterAt((double)j / n)));
            return bb;
        }

        internal static double Clamp(double t, Interval d) => Math.Max(d.Min, Math.Min(d.Max, t));

        /// <summary>True for a four-corner (bilinear) surface whose corners lie in one plane: one quad meshes it exactly.</summary>
        internal virtual bool IsFlatQuad() => false;
    }

    /// <summary>Only the degree-1 four-corner (bilinear) NURBS surface is supported: P(u0,v0)=c1, P(u1,v0)=c2, P(u1,v1)=c3, P(u0,v1)=c4.</summary>
    public class NurbsSurface : Surface
    {
        readonly Point3d[] c;
        NurbsSurface(Point3d[] corners) { c = corners; }

        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            var pts = new[] { corner1, corner2, corner3, corner4 };
            if (!Array.TrueForAll(pts, p => p.IsValid)) return null;
            if (corner1.DistanceTo(corner2) <= RhinoMath.ZeroTolerance || corner1.DistanceTo(corner4) <= RhinoMath.ZeroTolerance) return null;
            return new NurbsSurface(pts);
        }

        public override Interval Domain(int direction) => new Interval(0, 1);

        public override Point3d PointAt(double u, double v) =>
            c[0] * ((1 - u) * (1 - v)) + c[1] * (u * (1 - v)) + c[2] * (u * v) + c[3] * ((1 - u) * v);

        internal override void Derivatives(double u, double v, out Vector3d du, out Vector3d dv)
        {
            du = (1 - v) * (c[1] - c[0]) + v * (c[2] - c[3]);
            dv = (1 - u) * (c[3] - c[0]) + u * (c[2] - c[1]);
        }

        internal override bool IsFlatQuad()
        {
            var n = Vector3d.CrossProduct(c[1] - c[0], c[3] - c[0]);
            double size = Math.Max((c[2] - c[0]).Length, (c[3] - c[1]).Length);
            return !n.Unitize() || Math.Abs(n * (c[2] - c[0])) <= 1e-9 * Math.Max(1.0, size);
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(c);

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < 4; i++) c[i] = xform * c[i];
            return true;
        }

        public override GeometryBase Duplicate() => new NurbsSurface((Point3d[])c.Clone());
    }

    /// <summary>Box extrusion only: the walls of a box's rectangle (u runs 0..4 around it, v over the height), optionally capped.</summary>
    public class Extrusion : Surface
    {
        Box box;
        readonly bool capped;
        Extrusion(Box b, bool cap) { box = b; capped = cap; }

        public static Extrusion CreateBoxExtrusion(Box box, bool cap) => box.IsValid ? new Extrusion(box, cap) : null;


        public override Interval Domain(int direction) => direction == 0 ? new Interval(0, 4) : new Interval(0, box.Z.Length);

        public override Point3d PointAt(double u, double v)
        {
            var c = box.GetCorners();
            int i = Math.Max(0, Math.Min(3, (int)Math.Floor(u)));
            return c[i] + (u - i) * (c[(i + 1) % 4] - c[i]) + v * box.Plane.ZAxis;
        }

        internal override void Derivatives(double u, double v, out Vector3d du, out Vector3d dv)
        {
            var c = box.GetCorners();
            int i = Math.Max(0, Math.Min(3, (int)Math.Floor(u)));
            du = c[(i + 1) % 4] - c[i];
            dv = box.Plane.ZAxis;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => box.BoundingBox;

        public override bool Transform(Transform xform) => box.Transform(xform);

        public Brep ToBrep() => ToBrep(false);

        /// <summary>
        /// splitKinkyFaces is ignored and both overloads give the same box brep, whereas Rhino uses
        /// the flag to decide whether faces are split at kinks.
        /// </summary>
        public Brep ToBrep(bool splitKinkyFaces)
        {
            var b = Brep.CreateFromBox(box);
            if (b != null && !capped) b.RemoveCaps();
            return b;
        }
    }
}
