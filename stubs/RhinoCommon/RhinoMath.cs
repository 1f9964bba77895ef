// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
namespace Rhino
{
    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 2.3283064365386963e-10;
        public const double SqrtEpsilon = 1.490116119385e-8;
        public const int UnsetIntIndex = int.MinValue + 1;
        public const double TwoPI = 2.0 * Math.PI;
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsInfinity(x) && !double.IsNaN(x);
        public static bool EpsilonEquals(double x, double y, double epsilon) => Math.Abs(x - y) <= epsilon;
        public static double Clamp(double value, double bottom, double top) => value < bottom ? bottom : (value > top ? top : value);
        public static int Clamp(int value, int bottom, int top) => value < bottom ? bottom : (value > top ? top : value);

        /// <summary>Factor that converts lengths in units 'from' to units 'to' (1 for None/Unset).</summary>
        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            double a = MetersPerUnit(from), b = MetersPerUnit(to);
            return a > 0 && b > 0 ? a / b : 1.0;
        }

        private static double MetersPerUnit(UnitSystem u)
        {
            switch (u)
            {
                case UnitSystem.Angstroms: return 1e-10;
                case UnitSystem.Nanometers: return 1e-9;
                case UnitSystem.Microns: return 1e-6;
                case UnitSystem.Millimeters: return 1e-3;
                case UnitSystem.Centimeters: return 1e-2;
                case UnitSystem.Decimeters: return 0.1;
                case UnitSystem.Meters: return 1.0;
                case UnitSystem.Kilometers: return 1e3;
                case UnitSystem.Microinches: return 2.54e-8;
                case UnitSystem.Mils: return 2.54e-5;
                case UnitSystem.Inches: return 0.0254;
                case UnitSystem.Feet: return 0.3048;
                case UnitSystem.Yards: return 0.9144;
                case UnitSystem.Miles: return 1609.344;
                // Any unit system not listed here gives 0, so UnitScale returns 1 for it; Rhino's
                // UnitScale gives real factors for all the length units it knows.
                default: return 0.0;
            }
        }
    }
}
