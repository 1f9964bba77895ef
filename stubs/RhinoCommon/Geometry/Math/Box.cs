// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Box aligned to a plane: the set Plane.PointAt(x, y, z) for x in X, y in Y, z in Z. (ToBrep is in the surfaces part.)</summary>
    [Serializable]
    public partial struct Box
    {
        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public Interval Z { get; set; }

        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize)
        {
            Plane = basePlane;
            X = xSize;
            Y = ySize;
            Z = zSize;
        }

        public static Box Unset => new Box(Plane.Unset, Interval.Unset, Interval.Unset, Interval.Unset);

        public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid && Z.IsValid && X.T0 <= X.T1 && Y.T0 <= Y.T1 && Z.T0 <= Z.T1;

        /// <summary>The 8 corners: bottom (Z.T0) counter-clockwise from (X.T0, Y.T0), then top.</summary>
        public Point3d[] GetCorners()
        {
            var p = Plane;
            return new[]
            {
                p.PointAt(X.T0, Y.T0, Z.T0), p.PointAt(X.T1, Y.T0, Z.T0), p.PointAt(X.T1, Y.T1, Z.T0), p.PointAt(X.T0, Y.T1, Z.T0),
                p.PointAt(X.T0, Y.T0, Z.T1), p.PointAt(X.T1, Y.T0, Z.T1), p.PointAt(X.T1, Y.T1, Z.T1), p.PointAt(X.T0, Y.T1, Z.T1),
            };
        }

        public BoundingBox BoundingBox => new BoundingBox(GetCorners());

        /// <summary>Transforms the frame; exact for rigid motions (a scale changes the box only through its frame).</summary>
        public bool Transform(Transform xform)
        {
            var p = Plane;
            // The X, Y and Z intervals stay as they are, so a scale leaves the box's size alone;
            // Rhino refits them to the transformed corners.
            if (!p.Transform(xform)) return false;
            Plane = p;
            return true;
        }
    }
}
