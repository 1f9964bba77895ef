// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    [Serializable]
    public struct Vector3d : IEquatable<Vector3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Vector3d v) { X = v.X; Y = v.Y; Z = v.Z; }

        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double this[int index]
        {
            get => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException();
            set
            {
                if (index == 0) X = value;
                else if (index == 1) Y = value;
                else if (index == 2) Z = value;
                else throw new IndexOutOfRangeException();
            }
        }

        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public bool IsZero => X == 0.0 && Y == 0.0 && Z == 0.0;
        public bool IsTiny(double tolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
        public bool IsUnitVector => IsValid && Math.Abs(Length - 1.0) <= RhinoMath.SqrtEpsilon;
        public double SquareLength => X * X + Y * Y + Z * Z;
        public double Length => IsValid ? Math.Sqrt(SquareLength) : 0.0;

        public bool Unitize()
        {
            double len = Length;
            if (!(len > 0.0)) return false;
            X /= len; Y /= len; Z /= len;
            return true;
        }

        public bool Reverse()
        {
            if (!IsValid) return false;
            X = -X; Y = -Y; Z = -Z;
            return true;
        }

        public void Transform(Transform xform) => this = xform * this;

        /// <summary>Rotates the vector by angle (radians) about axis (right-hand rule).</summary>
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            if (!IsValid || !rotationAxis.IsValid || rotationAxis.IsTiny(RhinoMath.ZeroTolerance)) return false;
            this = Geometry.Transform.Rotation(angleRadians, rotationAxis, Point3d.Origin) * this;
            return true;
        }

        /// <summary>Sets this to a vector perpendicular to other (not unitized); false when other is zero.</summary>
        public bool PerpendicularTo(Vector3d other)
        {
            // zero the smallest coordinate, swap the largest with the remaining one and negate
            int i = 0;
            for (int n = 1; n < 3; n++) if (Math.Abs(other[n]) > Math.Abs(other[i])) i = n;
            int j = (i + 1) % 3, k = (i + 2) % 3;
            if (Math.Abs(other[j]) < Math.Abs(other[k]) || (Math.Abs(other[j]) == Math.Abs(other[k]) && j > k)) (j, k) = (k, j);
            var r = new Vector3d();
            r[k] = 0.0;
            r[i] = -other[j];
            r[j] = other[i];
            this = r;
            return other[i] != 0.0;
        }

        /// <summary>1 = parallel, -1 = anti-parallel, 0 = not parallel within angleTolerance (radians).</summary>
        public int IsParallelTo(Vector3d other, double angleTolerance)
        {
            double ll = Length * other.Length;
            if (!(ll > 0.0)) return 0;
            double cos = (this * other) / ll, c = Math.Cos(angleTolerance);
            return cos >= c ? 1 : cos <= -c ? -1 : 0;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>Angle in [0, pi] between two vectors; RhinoMath.UnsetValue when one is zero.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
            double d = a * b;
            if (d > 1.0) d = 1.0;
            if (d < -1.0) d = -1.0;
            // acos loses precision near 0 and pi: use atan2 of |a x b| and a.b
            return Math.Atan2(CrossProduct(a, b).Length, d);
        }

        public static Vector3d Subtract(Vector3d a, Vector3d b) => a - b;
        public static double Multiply(Vector3d a, Vector3d b) => a * b;
        public static Vector3d Multiply(double t, Vector3d v) => v * t;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator *(double t, Vector3d v) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator /(Vector3d v, double t) => new Vector3d(v.X / t, v.Y / t, v.Z / t);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public bool Equals(Vector3d other) => this == other;
        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => Fmt.Xyz(X, Y, Z);
    }
}
