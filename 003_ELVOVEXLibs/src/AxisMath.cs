/*
 * Converts a point plus tool-axis vector into machine coordinates and a rotary angle for three
 * machine layouts by rotating the point so the tool axis lines up with machine Z. A zero vector is
 * treated as +Z. Only the A/C layout takes previous angles, which it keeps for axes the vector
 * leaves undetermined.
 */
using System;

namespace ELVOVEX.Libs
{
  // AxisCompute_XYZA/XYZB/XYZAC.DoCalc の閉形式（点・工具軸 → 機械座標と回転角[deg]）。
  // inv=true は回転軸の符号反転（出力角・前回値とも反転した符号で扱う）。

  public static class AxisMathXYZA
  {
    public static (double X, double Y, double Z, double A) Forward(double x, double y, double z,
        double vx, double vy, double vz, bool invA)
    {
      if (vx == 0 && vy == 0 && vz == 0) vz = 1;
      // Only vy and vz set the angle. Example: v=(0,1,0) gives ax=0, axa=-90°, A=-90, so the
      // output is (x, -z, y).
      double ax = vy != 0 ? Math.Atan2(vz, vy) : (vz > 0 ? Math.PI / 2.0 : -Math.PI / 2.0);
      double axa = ax - Math.PI / 2.0;
      double sina = Math.Sin(axa), cosa = Math.Cos(axa);
      double a = axa * 180.0 / Math.PI;
      return (x, y * cosa + z * sina, -y * sina + z * cosa, invA ? -a : a);
    }
  }

  public static class AxisMathXYZB
  {
    public static (double X, double Y, double Z, double B) Forward(double x, double y, double z,
        double vx, double vy, double vz, bool invB)
    {
      if (vx == 0 && vy == 0 && vz == 0) vz = 1;
      // Example: v=(1,0,0) gives ax=0, axa=+90°, B=90, so the output is (-z, y, x).
      double ax = vx != 0 ? Math.Atan2(vz, vx) : (vz > 0 ? Math.PI / 2.0 : -Math.PI / 2.0);
      double axa = -ax + Math.PI / 2.0;
      double sina = Math.Sin(axa), cosa = Math.Cos(axa);
      double b = axa * 180.0 / Math.PI;
      return (x * cosa - z * sina, y, x * sina + z * cosa, invB ? -b : b);
    }
  }

  public static class AxisMathXYZAC
  {
    /// <summary>AnyA/AnyC: 工具軸から角度が決まらず前回値（prevA/prevC）を引き継いだ軸</summary>
    public static (double X, double Y, double Z, double A, double C, bool AnyA, bool AnyC) Forward(
        double x, double y, double z, double vx, double vy, double vz,
        double prevA, double prevC, double offsetA, bool invA, bool invC)
    {
      if (invA) prevA = -prevA;
      if (invC) prevC = -prevC;
      if (vx == 0 && vy == 0 && vz == 0) vz = 1;

      // A vertical tool axis leaves C undetermined, so the previous C is reused and the X/Y
      // rotation uses that angle.
      bool anyC = vx == 0 && vy == 0;
      double axc = anyC ? -prevC * Math.PI / 180.0 : Math.Atan2(vx, vy);
      double c = anyC ? prevC : -axc * 180.0 / Math.PI;

      double av = Math.Sin(axc) * vx + Math.Cos(axc) * vy;
      // Example: v=(0,0,1) gives av=0 but vz=1, so A is computed as 0 rather than inherited.
      bool anyA = av == 0 && vz == 0;
      double axa = anyA ? -prevA * Math.PI / 180.0 : Math.Atan2(av, vz);
      double a = anyA ? prevA : -axa * 180.0 / Math.PI;

      double sinc = Math.Sin(axc), cosc = Math.Cos(axc);
      double sina = Math.Sin(axa), cosa = Math.Cos(axa);
      // Adding offsetA before the A rotation and subtracting it after rotates Y/Z about the line z
      // = -offsetA instead of z = 0.
      double pz = z + offsetA;
      double py = sinc * x + cosc * y;

      // Cを前回値に近づける
      if (!double.IsNaN(prevC))
        while (Math.Abs(c - prevC) > 330)
          c += c > prevC ? -360.0 : 360.0;

      // C has already been moved to within 330° of prevC: prevC 170 and a raw C of -170 give 190.
      // Coordinates are unaffected because the trig values were taken before the shift.
      return (cosc * x - sinc * y, cosa * py - sina * pz, sina * py + cosa * pz - offsetA,
              invA ? -a : a, invC ? -c : c, anyA, anyC);
    }
  }
}
