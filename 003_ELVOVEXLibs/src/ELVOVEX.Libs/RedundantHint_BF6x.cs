/*
 * Extends RedundantHint with one angle in degrees; the two-argument constructor sets it together
 * with the inherited IndexForPV3.
 */
namespace ELVOVEX.Libs;

/// <summary>BF6軸の冗長度ヒント: IndexForPV3 以降のバフR接触角 [deg]</summary>
public class RedundantHint_BF6x : RedundantHint
{
    public double BuffRAngle_deg;

    public RedundantHint_BF6x()
    {
    }

    public RedundantHint_BF6x(int indexForPV3, double buffRAngleDeg)
    {
        IndexForPV3 = indexForPV3;
        BuffRAngle_deg = buffRAngleDeg;
    }
}
