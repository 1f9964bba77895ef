/*
 * Arc command position that copies the linear end point through the base constructor and adds the
 * I/J/K centre offset and the arc plane.
 */
namespace ELVOVEX.Libs
{
  /// <summary>円弧指令(G02/G03)の軸位置: 終点(基底のPos) + 始点から中心へのオフセット I/J/K</summary>
  public class ArcPos : AxisPos
  {
    public double I;
    public double J;
    public double K;
    public ArcPlane ArcPlane;

    public ArcPos(AxisPos linear, double i, double j, double k, ArcPlane arcPlane)
      : base(linear)
    {
      I = i;
      J = j;
      K = k;
      ArcPlane = arcPlane;
    }
  }
}
