// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>World-axis-aligned box; Empty/Unset are not valid (Min > Max).</summary>
    [Serializable]
    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points) : this(points, Geometry.Transform.Identity) { }

        public BoundingBox(IEnumerable<Point3d> points, Transform xform)
        {
            Min = Empty.Min;
            Max = Empty.Max;
            bool identity = xform.IsIdentity;
            if (points == null) return;
            foreach (var p in points) Union(identity ? p : xform * p);
        }

        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Vector3d Diagonal => Max - Min;
        public Point3d Center => 0.5 * (Min + Max);

        /// <summary>The 8 corners: bottom (minZ) counter-clockwise from Min, then top.</summary>
        public Point3d[] GetCorners()
        {
            if (!IsValid) return null;
            return new[]
            {
                new Point3d(Min.X, Min.Y, Min.Z), new Point3d(Max.X, Min.Y, Min.Z), new Point3d(Max.X, Max.Y, Min.Z), new Point3d(Min.X, Max.Y, Min.Z),
                new Point3d(Min.X, Min.Y, Max.Z), new Point3d(Max.X, Min.Y, Max.Z), new Point3d(Max.X, Max.Y, Max.Z), new Point3d(Min.X, Max.Y, Max.Z),
            };
        }

        public void Union(Point3d point)
        {
            if (!point.IsValid) return;
            if (!IsValid) { Min = point; Max = point; return; }
            Min = new Point3d(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
            Max = new Point3d(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Union(other.Min);
            Union(other.Max);
        }

        public override string ToString() => $"{Min} - {Max}";
    }
}
