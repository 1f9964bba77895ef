// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Runtime
{
    /// <summary>Base of all SDK objects; nothing native to free, so Dispose does nothing.</summary>
    public abstract class CommonObject : IDisposable
    {
        public virtual bool IsValid => true;
        public void Dispose() { }
    }
}

namespace Rhino.Geometry
{
    /// <summary>Base of geometry: derived types override GetBoundingBox(bool), Transform and Duplicate.</summary>
    public abstract class GeometryBase : Rhino.Runtime.CommonObject
    {
        public virtual BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Empty;

        /// <summary>Box of the geometry after xform (the geometry itself is not changed).</summary>
        public BoundingBox GetBoundingBox(Transform xform)
        {
            var dup = Duplicate();
            if (dup != null && dup.Transform(xform)) return dup.GetBoundingBox(true);
            var bb = GetBoundingBox(true);
            return bb.IsValid ? new BoundingBox(bb.GetCorners(), xform) : bb;
        }

        /// <summary>Box aligned with plane: returns it in plane coordinates, worldBox is the same box in world space.</summary>
        public BoundingBox GetBoundingBox(Plane plane, out Box worldBox)
        {
            var bb = GetBoundingBox(Geometry.Transform.ChangeBasis(Plane.WorldXY, plane));
            worldBox = bb.IsValid ? new Box(plane, new Interval(bb.Min.X, bb.Max.X), new Interval(bb.Min.Y, bb.Max.Y), new Interval(bb.Min.Z, bb.Max.Z)) : Box.Unset;
            return bb;
        }

        public virtual bool Transform(Transform xform) => false;
        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
        public bool Translate(double x, double y, double z) => Transform(Geometry.Transform.Translation(x, y, z));
        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) =>
            Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));
        public virtual GeometryBase Duplicate() => (GeometryBase)MemberwiseClone();
    }
}
