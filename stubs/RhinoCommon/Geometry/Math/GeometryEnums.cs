// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino.Geometry
{
    public enum CurveOrientation { Undefined = 0, Clockwise = -1, CounterClockwise = 1 }

    public enum CurveOffsetCornerStyle { None = 0, Sharp = 1, Round = 2, Smooth = 3, Chamfer = 4 }

    public enum RegionContainment { Disjoint = 0, MutualIntersection = 1, AInsideB = 2, BInsideA = 3 }

    public enum PointContainment { Unset = 0, Inside = 1, Outside = 2, Coincident = 3 }

    public enum Continuity
    {
        None = 0,
        C0_continuous = 1, C1_continuous = 2, C2_continuous = 3, G1_continuous = 4, G2_continuous = 5,
        C0_locus_continuous = 6, C1_locus_continuous = 7, C2_locus_continuous = 8, G1_locus_continuous = 9, G2_locus_continuous = 10,
        Cinfinity_continuous = 11, Gsmooth_continuous = 12,
    }
}

namespace Rhino
{
    /// <summary>
    /// RhinoCommon also names values 15 to 18 and from 20 up (such as Dekameters and Parsecs); this
    /// stub has no member for them.
    /// </summary>
    public enum UnitSystem
    {
        None = 0, Microns = 1, Millimeters = 2, Centimeters = 3, Meters = 4, Kilometers = 5,
        Microinches = 6, Mils = 7, Inches = 8, Feet = 9, Miles = 10, CustomUnits = 11,
        Angstroms = 12, Nanometers = 13, Decimeters = 14, Yards = 19, Unset = 255,
    }
}
