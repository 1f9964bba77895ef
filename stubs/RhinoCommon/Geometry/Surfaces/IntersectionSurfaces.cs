// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry.Intersect
{
    /// <summary>Plane sections of breps and meshes (the curve part of Intersection is in Geometry/Curves).</summary>
    public static partial class Intersection
    {
        /// <summary>Sections the brep's faces (meshed exactly when flat, finely when twisted) and joins the pieces into polylines.</summary>
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = new Curve[0];
            intersectionPoints = new Point3d[0];
            if (brep == null || !plane.IsValid) return false;
            var mesh = new Mesh();
            foreach (var m in Mesh.CreateFromBrep(brep, MeshingParameters.QualityRenderMesh) ?? new Mesh[0]) mesh.Append(m);
            intersectionCurves = mesh.Section(plane).Select(pl => (Curve)new PolylineCurve(pl)).ToArray();
            return true;
        }

        /// <summary>Section polylines of the mesh (closed ones end on their first point); null when the plane misses it.</summary>
        public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
        {
            var r = mesh != null && plane.IsValid ? mesh.Section(plane) : null;
            return r == null || r.Count == 0 ? null : r.ToArray();
        }
    }
}
