// Stand-in for Rhino's own commands (not Rhino's code): the few drawing commands that give the plug-in's jobs
// their input, and Save / Open of the stand-in's model file (which run the plug-ins' WriteDocument / ReadDocument).
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace RhinoHost
{
    /// <summary>Asks the points and numbers of a shape and adds it to the document.</summary>
    public abstract class DrawCommand : Command
    {
        protected abstract GeometryBase Draw();

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var g = Draw();
            if (g == null) return Result.Cancel;
            var id = doc.Objects.Add(g);
            if (id == Guid.Empty)
            {
                RhinoApp.WriteLine($"{EnglishName}: the shape is not valid.");
                return Result.Failure;
            }
            RhinoApp.WriteLine($"Added #{doc.Objects.Find(id).RuntimeSerialNumber} {id}");
            doc.Views.Redraw();
            return Result.Success;
        }

        protected static Point3d? Pt(string prompt)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt(prompt);
            return gp.Get() == GetResult.Point ? gp.Point() : null;
        }
    }

    /// <summary>Point x,y,z</summary>
    public class PointCommand : DrawCommand
    {
        public override string EnglishName => "Point";
        protected override GeometryBase Draw() => Pt("Location of point") is Point3d p ? new Rhino.Geometry.Point(p) : null;
    }

    /// <summary>Line p1 p2</summary>
    public class LineCommand : DrawCommand
    {
        public override string EnglishName => "Line";
        protected override GeometryBase Draw() =>
            Pt("Start of line") is Point3d a && Pt("End of line") is Point3d b ? new LineCurve(new Line(a, b)) : null;
    }

    /// <summary>Polyline p1 p2 … then Enter, or Close</summary>
    public class PolylineCommand : DrawCommand
    {
        public override string EnglishName => "Polyline";

        protected override GeometryBase Draw()
        {
            var pts = new List<Point3d>();
            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt(pts.Count == 0 ? "Start of polyline" : "Next point of polyline. Press Enter when done");
                gp.AcceptNothing(pts.Count >= 2);
                int close = pts.Count >= 3 ? gp.AddOption("Close") : -1;
                var r = gp.Get();
                if (r == GetResult.Point) pts.Add(gp.Point());
                else if (r == GetResult.Option && gp.OptionIndex() == close) { pts.Add(pts[0]); break; }
                else if (r == GetResult.Nothing) break;
                else return null;
            }
            return new PolylineCurve(pts);
        }
    }

    /// <summary>Circle center radius</summary>
    public class CircleCommand : DrawCommand
    {
        public override string EnglishName => "Circle";

        protected override GeometryBase Draw()
        {
            if (Pt("Center of circle") is not Point3d c) return null;
            var gn = new GetNumber();
            gn.SetCommandPrompt("Radius");
            gn.SetLowerLimit(0, true);
            return gn.Get() == GetResult.Number ? new ArcCurve(new Circle(new Plane(c, Vector3d.ZAxis), gn.Number())) : null;
        }
    }

    /// <summary>Box corner1 corner2 (opposite corners, world aligned)</summary>
    public class BoxCommand : DrawCommand
    {
        public override string EnglishName => "Box";
        protected override GeometryBase Draw()
        {
            // Box here takes two opposite 3D corners and sorts their coordinates, so (2,0,5) and
            // (0,3,1) give X 0–2, Y 0–3, Z 1–5. Rhino's Box instead asks for base corners and then
            // a height.
            if (Pt("First corner of box") is not Point3d a || Pt("Opposite corner of box") is not Point3d b) return null;
            Interval I(double p, double q) => new Interval(Math.Min(p, q), Math.Max(p, q));
            return new Box(Plane.WorldXY, I(a.X, b.X), I(a.Y, b.Y), I(a.Z, b.Z)).ToBrep();
        }
    }

    /// <summary>SrfPt p1 p2 p3 p4 (surface from corner points)</summary>
    public class SrfPtCommand : DrawCommand
    {
        public override string EnglishName => "SrfPt";

        protected override GeometryBase Draw()
        {
            var p = new Point3d[4];
            // Exactly four corners are asked for here, while Rhino's SrfPt also accepts three
            // points for a triangular surface.
            for (int i = 0; i < 4; i++)
            {
                if (Pt($"Corner {i + 1} of surface") is not Point3d q) return null;
                p[i] = q;
            }
            return NurbsSurface.CreateFromCorners(p[0], p[1], p[2], p[3]);
        }
    }

    /// <summary>Save [file] — asks the file name while the document is untitled.</summary>
    public class SaveCommand : Command
    {
        public override string EnglishName => "Save";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) => SaveAs(doc, string.IsNullOrEmpty(doc.Path));

        internal static Result SaveAs(RhinoDoc doc, bool ask)
        {
            var dlg = new SaveFileDialog { Title = "File name to save", FileName = doc.Path };
            if (ask && !dlg.ShowSaveDialog()) return Result.Cancel;
            if (!doc.SaveAs(dlg.FileName)) return Result.Failure;
            RhinoApp.WriteLine("Saved " + doc.Path);
            return Result.Success;
        }
    }

    /// <summary>SaveAs file</summary>
    public class SaveAsCommand : Command
    {
        public override string EnglishName => "SaveAs";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) => SaveCommand.SaveAs(doc, true);
    }

    /// <summary>Open file — closes the document and opens the file.</summary>
    public class OpenCommand : Command
    {
        public override string EnglishName => "Open";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var dlg = new OpenFileDialog { Title = "File name to open" };
            if (!dlg.ShowOpenDialog()) return Result.Cancel;
            if (RhinoDoc.Open(dlg.FileName, out _) == null) return Result.Failure;
            RhinoApp.WriteLine("Opened " + dlg.FileName);
            return Result.Success;
        }
    }

    public class ExitCommand : Command
    {
        public override string EnglishName => "Exit";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Exit only sets a flag that the host checks after the current line; unlike Rhino, it
            // never asks to save changes.
            Program.RequestExit();
            return Result.Success;
        }
    }
}
