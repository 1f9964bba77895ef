// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>A point object's geometry.</summary>
    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);
        public override bool Transform(Transform xform) { Location = xform * Location; return true; }
    }

    public class TextDot : GeometryBase
    {
        public TextDot(string text, Point3d location) { Text = text; Point = location; }
        public string Text { get; set; }
        public Point3d Point { get; set; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Point, Point);
        public override bool Transform(Transform xform) { Point = xform * Point; return true; }
    }

    public abstract class AnnotationBase : GeometryBase
    {
        public Plane Plane { get; set; } = Plane.WorldXY;
        public string PlainText { get; set; } = "";
        public override bool Transform(Transform xform) { var p = Plane; bool ok = p.Transform(xform); Plane = p; return ok; }
    }

    /// <summary>Leader: polyline points in its plane's 2D coordinates, the last point holding the text.</summary>
    public class Leader : AnnotationBase
    {
        public Point2d[] Points2D { get; set; } = new Point2d[0];
        public Point3d[] Points3D => Points2D.Select(p => Plane.PointAt(p.X, p.Y)).ToArray();

        public static Leader Create(string text, Plane plane, Point3d[] points)
        {
            var pts = points.Select(p => { plane.ClosestParameter(p, out double u, out double v); return new Point2d(u, v); }).ToArray();
            return new Leader { Plane = plane, PlainText = text ?? "", Points2D = pts };
        }

        /// <summary>
        /// The box spans only the leader's points, while Rhino's annotation box also takes in the
        /// text.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Points3D);
        public override GeometryBase Duplicate() => new Leader { Plane = Plane, PlainText = PlainText, Points2D = (Point2d[])Points2D.Clone() };
    }
}
