// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Globalization;

namespace Rhino.Geometry
{
    /// <summary>4x4 matrix acting on column vectors: p' = M * [x y z 1].</summary>
    [Serializable]
    public struct Transform : IEquatable<Transform>
    {
        public double M00 { get; set; }
        public double M01 { get; set; }
        public double M02 { get; set; }
        public double M03 { get; set; }
        public double M10 { get; set; }
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M13 { get; set; }
        public double M20 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double M23 { get; set; }
        public double M30 { get; set; }
        public double M31 { get; set; }
        public double M32 { get; set; }
        public double M33 { get; set; }

        public Transform(double diagonalValue) : this()
        {
            M00 = M11 = M22 = M33 = diagonalValue;
        }

        public double this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException();
                switch (row * 4 + column)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
                }
            }
        }

        public static Transform Identity => new Transform(1.0);
        /// <summary>
        /// M33 is also zero here, so every entry is zero; RhinoCommon's ZeroTransformation keeps
        /// M33 at 1.
        /// </summary>
        public static Transform ZeroTransformation => new Transform(0.0);

        public bool IsValid
        {
            get
            {
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        if (!RhinoMath.IsValidDouble(this[r, c])) return false;
                return true;
            }
        }

        public bool IsIdentity => this == Identity;

        public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = Identity;
            t.M03 = dx; t.M13 = dy; t.M23 = dz;
            return t;
        }

        /// <summary>Right-hand rotation by angle (radians) about axis through center.</summary>
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) =>
            Rotation(Math.Sin(angleRadians), Math.Cos(angleRadians), rotationAxis, rotationCenter);

        public static Transform Rotation(double sinAngle, double cosAngle, Vector3d rotationAxis, Point3d rotationCenter)
        {
            var a = rotationAxis;
            if (!a.Unitize()) return Identity;
            double s = sinAngle, c = cosAngle;
            // exact quarter turns: sin(pi/2), cos(pi) etc. come out of Math as 1e-16 residues
            if (Math.Abs(s) < 1e-15) { s = 0.0; c = c < 0 ? -1.0 : 1.0; }
            else if (Math.Abs(c) < 1e-15) { c = 0.0; s = s < 0 ? -1.0 : 1.0; }
            double k = 1.0 - c;
            var r = Identity;
            r.M00 = c + a.X * a.X * k; r.M01 = a.X * a.Y * k - a.Z * s; r.M02 = a.X * a.Z * k + a.Y * s;
            r.M10 = a.Y * a.X * k + a.Z * s; r.M11 = c + a.Y * a.Y * k; r.M12 = a.Y * a.Z * k - a.X * s;
            r.M20 = a.Z * a.X * k - a.Y * s; r.M21 = a.Z * a.Y * k + a.X * s; r.M22 = c + a.Z * a.Z * k;
            // translation so that the center stays fixed: t = c - R c
            var p = rotationCenter;
            r.M03 = p.X - (r.M00 * p.X + r.M01 * p.Y + r.M02 * p.Z);
            r.M13 = p.Y - (r.M10 * p.X + r.M11 * p.Y + r.M12 * p.Z);
            r.M23 = p.Z - (r.M20 * p.X + r.M21 * p.Y + r.M22 * p.Z);
            return r;
        }

        /// <summary>Maps plane0 onto plane1 (origin to origin, axes to axes).</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1) => Frame(plane1) * Inverse(Frame(plane0));

        /// <summary>Takes coordinates relative to plane0 to coordinates relative to plane1.</summary>
        public static Transform ChangeBasis(Plane plane0, Plane plane1) => Inverse(Frame(plane1)) * Frame(plane0);

        /// <summary>Projects points perpendicularly onto the plane.</summary>
        public static Transform PlanarProjection(Plane plane)
        {
            var n = plane.ZAxis;
            n.Unitize();
            var p = Identity;
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    p[r, c] = (r == c ? 1.0 : 0.0) - n[r] * n[c];
            double d = (Vector3d)plane.Origin * n;
            p.M03 = d * n.X; p.M13 = d * n.Y; p.M23 = d * n.Z;
            return p;
        }

        /// <summary>Inverse by Gauss-Jordan elimination with partial pivoting.</summary>
        public bool TryGetInverse(out Transform inverseTransform)
        {
            var a = new double[4, 8];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
                a[r, 4 + r] = 1.0;
            }
            double scale = 0.0;
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    scale = Math.Max(scale, Math.Abs(a[r, c]));
            inverseTransform = ZeroTransformation;
            if (!(scale > 0.0) || !IsValid) return false;
            for (int col = 0; col < 4; col++)
            {
                int piv = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[piv, col])) piv = r;
                if (Math.Abs(a[piv, col]) <= scale * 1e-14) return false;
                if (piv != col)
                    for (int c = 0; c < 8; c++) (a[piv, c], a[col, c]) = (a[col, c], a[piv, c]);
                double d = a[col, col];
                for (int c = 0; c < 8; c++) a[col, c] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col || a[r, col] == 0.0) continue;
                    double f = a[r, col];
                    for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                }
            }
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    inverseTransform[r, c] = a[r, 4 + c];
            return true;
        }

        public static Transform operator *(Transform a, Transform b)
        {
            var t = new Transform();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    t[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return t;
        }

        public static Point3d operator *(Transform m, Point3d p)
        {
            double x = m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03;
            double y = m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13;
            double z = m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23;
            double w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
            if (w != 0.0 && w != 1.0) { x /= w; y /= w; z /= w; }
            return new Point3d(x, y, z);
        }

        public static Vector3d operator *(Transform m, Vector3d v) => new Vector3d(
            m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z,
            m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z,
            m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);

        public static bool operator ==(Transform a, Transform b)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    if (a[r, c] != b[r, c]) return false;
            return true;
        }

        public static bool operator !=(Transform a, Transform b) => !(a == b);
        public bool Equals(Transform other) => this == other;
        public override bool Equals(object obj) => obj is Transform t && this == t;

        public override int GetHashCode()
        {
            int h = 17;
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    h = h * 31 + this[r, c].GetHashCode();
            return h;
        }

        public override string ToString()
        {
            var rows = new string[4];
            for (int r = 0; r < 4; r++)
                rows[r] = string.Format(CultureInfo.InvariantCulture, "R{0}=({1},{2},{3},{4})", r, this[r, 0], this[r, 1], this[r, 2], this[r, 3]);
            return string.Join(", ", rows);
        }

        // matrix whose columns are the plane axes and origin: local (u,v,w) -> world
        private static Transform Frame(Plane p) => Frame(p.Origin, p.XAxis, p.YAxis, p.ZAxis);

        private static Transform Frame(Point3d o, Vector3d x, Vector3d y, Vector3d z)
        {
            var t = Identity;
            t.M00 = x.X; t.M01 = y.X; t.M02 = z.X; t.M03 = o.X;
            t.M10 = x.Y; t.M11 = y.Y; t.M12 = z.Y; t.M13 = o.Y;
            t.M20 = x.Z; t.M21 = y.Z; t.M22 = z.Z; t.M23 = o.Z;
            return t;
        }

        private static Transform Inverse(Transform t) => t.TryGetInverse(out var inv) ? inv : ZeroTransformation;
    }
}
