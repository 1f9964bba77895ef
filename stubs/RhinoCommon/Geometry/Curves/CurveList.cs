// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Collections
{
    public class CurveList : List<Curve>
    {
        public CurveList() { }
        public CurveList(IEnumerable<Curve> collection) : base(collection) { }
    }
}
