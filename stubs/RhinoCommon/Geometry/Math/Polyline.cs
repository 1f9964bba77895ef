// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    /// <summary>Ordered list of points joined by straight segments; parameter i..i+1 runs along segment i.</summary>
    [Serializable]
    public class Polyline : List<Point3d>
    {
        /// <summary>
        /// This Polyline derives from List&lt;Point3d&gt;; RhinoCommon's Polyline derives from
        /// Point3dList.
        /// </summary>
        public Polyline() { }
        public Polyline(int initialCapacity) : base(initialCapacity) { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public Line[] GetSegments()
        {
            if (Count < 2) return null;
            var segs = new Line[Count - 1];
            for (int i = 0; i < segs.Length; i++) segs[i] = new Line(this[i], this[i + 1]);
            return segs;
        }

        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);
    }
}
