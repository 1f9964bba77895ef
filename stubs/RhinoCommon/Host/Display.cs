// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Drawing;

namespace Rhino.Display
{
    /// <summary>Drawing calls are accepted and draw nothing (there is no viewport on screen).</summary>
    public class DisplayPipeline
    {
        internal DisplayPipeline() { }
        public void DrawPoint(Point3d point, Color color) { }
        public void DrawLine(Line line, Color color) { }
        public void DrawLine(Line line, Color color, int thickness) { }
        public void DrawLine(Point3d from, Point3d to, Color color) { }
        public void DrawArrow(Line line, Color color) { }
        public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color) { }
        public void DrawCurve(Curve curve, Color color) { }
        public void DrawCurve(Curve curve, Color color, int thickness) { }
        public void DrawCircle(Circle circle, Color color) { }
        public void DrawArc(Arc arc, Color color) { }
        public void Draw2dText(string text, Color color, Point3d worldLocation, bool middleJustified, int height, string fontface) { }
    }

    public class DrawEventArgs : EventArgs
    {
        internal DrawEventArgs(RhinoViewport viewport) { Viewport = viewport; Display = new DisplayPipeline(); }
        public DisplayPipeline Display { get; }
        public RhinoViewport Viewport { get; }
    }

    /// <summary>Enabled conduits are called on every ViewTable.Redraw (their drawing goes nowhere).</summary>
    public class DisplayConduit
    {
        private static readonly List<DisplayConduit> s_enabled = new List<DisplayConduit>();

        public bool Enabled
        {
            get => s_enabled.Contains(this);
            set { if (value == Enabled) return; if (value) s_enabled.Add(this); else s_enabled.Remove(this); }
        }

        protected virtual void DrawForeground(DrawEventArgs e) { }

        internal static void DrawEnabled(RhinoViewport viewport)
        {
            foreach (var c in s_enabled.ToList())
            {
                try { c.DrawForeground(new DrawEventArgs(viewport)); }
                catch (Exception ex) { RhinoApp.WriteLine("Display conduit failed: " + ex.Message); }
            }
        }
    }

    public class RhinoView
    {
        internal RhinoView(string name, Plane cplane) { ActiveViewport = new RhinoViewport(name, cplane); }
        public RhinoViewport ActiveViewport { get; }
    }

    public class RhinoViewport
    {
        private readonly Plane m_cplane;
        internal RhinoViewport(string name, Plane cplane) { Name = name; m_cplane = cplane; }
        public string Name { get; }
        public Plane ConstructionPlane() => m_cplane;
        public Point3d CameraTarget { get; private set; } = Point3d.Origin;
        /// <summary>
        /// updateCameraLocation is ignored and no camera location is kept, whereas Rhino moves the
        /// camera along with the target when it is true.
        /// </summary>
        public void SetCameraTarget(Point3d targetLocation, bool updateCameraLocation) => CameraTarget = targetLocation;
    }

    public class DisplayModeDescription
    {
        private DisplayModeDescription(string name) { EnglishName = name; }
        public string EnglishName { get; }

        /// <summary>
        /// A fixed list of names is returned, whereas Rhino returns the display modes actually
        /// installed, which users can add or remove.
        /// </summary>
        public static DisplayModeDescription[] GetDisplayModes() =>
            new[] { "Wireframe", "Shaded", "Rendered", "Ghosted", "XRay", "Technical", "Artistic", "Pen", "Arctic", "Raytraced" }
                .Select(n => new DisplayModeDescription(n)).ToArray();
    }
}
