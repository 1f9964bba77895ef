/*
 * Converts tool-path points with tool-axis vectors into X, Y, Z, B positions for a machine whose B
 * axis turns about Y, and builds indexed work planes for that axis. GenerateAxisPosList runs
 * DoCalc on each point in order, cloning each entry from the previous one, then hands the list to
 * the inherited subdivide, speed and retract steps. DoCalc and WorkPointFromAxes are inverse
 * rotations about a line parallel to Y at z=-OffsetB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rhino;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
  public class AxisCompute_XYZB : AxisCompute_XYZ
  {
    private double _offsetB;

    public AxisCompute_XYZB(TextWriter debugStream, ToolRetractParams ret, SubDivideParams sub = null)
        : base(debugStream, ret, sub) { }


    public override AxisPos DefaultAxisPos()
    {
      // Five axes, so that B sits at index 4; A at index 3 stays zero.
      var r = new AxisPos(5, AxisCompute.AxisName);
      r.InitZero();
      return r;
    }

    public override bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prev_axis)
    {
      var p = pv.Pt;
      var vec = pv.ToolAxis;
      if (vec.X == 0 && vec.Y == 0 && vec.Z == 0)
        vec.Z = 1;

      // ax is the tool axis angle in the XZ plane, with Y ignored. With X zero, the axis counts as
      // straight up, or as straight down when Z is 0 or less.
      double ax = 0;
      if (vec.X != 0)
      {
        ax = Math.Atan2(vec.Z, vec.X);
      }
      else
      {
        if (vec.Z > 0)
          ax = Math.PI / 2.0;
        else
          ax = -Math.PI / 2.0;
      }

      // B = 90° - ax turns the tool axis onto +Z. For example, (0,0,1) gives B=0 and (1,0,0) gives
      // B=90°.
      var axa = -ax + Math.PI / 2.0;
      result_axis.Pos[4] = (axa * 180.0) / Math.PI;

      var sina = Math.Sin(axa);
      var cosa = Math.Cos(axa);
      // The point is shifted by OffsetB along Z, turned about Y, and shifted back. With B=90° and
      // OffsetB 0, (x,y,z) becomes (-z,y,x).
      var po = p.Z + _offsetB;
      result_axis.Pos[0] = p.X * cosa - po * sina;
      result_axis.Pos[1] = p.Y;
      result_axis.Pos[2] = p.X * sina + po * cosa - _offsetB;
      return true;

    }

    public override Point3d WorkPointFromAxes(AxisPos axes)
    {
      var axa = axes.Pos[4] * Math.PI / 180.0;
      var sina = Math.Sin(axa);
      var cosa = Math.Cos(axa);

      var x = axes.Pos[0];
      var y = axes.Pos[1];
      var z = axes.Pos[2] + _offsetB;

      // Reverses DoCalc's turn. With B=90° and OffsetB 0, (-z,y,x) maps back to (x,y,z).
      return new Point3d(x * cosa + z * sina, y, -x * sina + z * cosa - _offsetB);
    }

    public double OffsetB { get => _offsetB; set => _offsetB = value; }

    public override bool TryComputeIndexAxes(Plane qa, Plane pa, out List<(string, double)> axes, out string error)
    {
      axes = new List<(string, double)>();
      if (!CheckIndexSameOrigin(qa, pa, out error)) return false;

      // vX, vY and vZ are pa's axes in qa's frame.
      PaAxesInQaFrame(qa, pa, out var vX, out var vY, out var vZ);

      // 工具の向きVZ = (sinB, 0, cosB) → B だけで解く（B軸=機械Y軸回転の本家SMPの値）
      double bDeg = Math.Atan2(vZ.X, vZ.Z) * 180.0 / (Math.PI);

      // bDeg, the tilt of pa's Z axis toward +X, is reported as is, while the check frame uses
      // B=-bDeg. For example, vZ=(1,0,0) gives bDeg=90°, matching DoCalc for tool axis (1,0,0).
      double B = - bDeg * Math.PI / 180.0;
      var sinB = Math.Sin(B); var cosB = Math.Cos(B);
      var baseX = new Vector3d(cosB, 0, sinB);
      var baseY = new Vector3d(0, 1, 0);
      var baseZ = new Vector3d(-sinB, 0, cosB);

      // Any orientation other than a pure turn about Y fails here with an error.
      if (!VerifyIndexOrientation(vX, vY, vZ, baseX, baseY, baseZ,
                                  "B軸(機械Y軸まわり)", out error))
        return false;

      axes.Add((AxisName[4], bDeg)); // AxisName[4]="B"
      return true;
    }

    // 4軸機のB軸回転では到達できない法線 → Unsupported。
    public override bool TryBuildIndexedPlaneForNormal(Plane qa, Vector3d normalWorld, out Plane pa,
                                                       out List<(string, double)> axes, out string error)
    {
      pa = Plane.Unset;
      axes = new List<(string, double)>();
      error = null;

      var n = normalWorld;
      if (!n.Unitize()) { error = "法線ベクトルが縮退しています。"; return false; }
      var nq = ToQaFrame(qa, n);
      // A turn about Y cannot leave a Y component, so normals whose Y part exceeds IndexRotTol are
      // rejected.
      if (Math.Abs(nq.Y) > IndexRotTol)
      {
        error = "この4軸機(B軸=機械Y軸まわり)では到達できない法線方向です（機械Y成分が残ります）。";
        return false;
      }

      // B = -ATan(−nq.X/nq.Z) ⇔ "nB=(cos B,0,sin B),B≡-atan(nq.X/nq.Z)" の規約で逆算
      // → nq = (-sin B, 0, cos B)。つまり nq.X=-sinB, nq.Z=cosB なので整合。
      double B = Math.Atan2(-nq.X, nq.Z);
      var sinB = Math.Sin(B); var cosB = Math.Cos(B);
      var baseX = new Vector3d(cosB, 0, sinB);
      var baseY = new Vector3d(0, 1, 0);
      // baseX × baseY = (-sinB, 0, cosB), which equals nq, so the plane's normal is the requested
      // one. For example, nq=(1,0,0) gives B=-90° here and 90° once re-solved.
      pa = BuildPlaneFromQaFrameAxes(qa, baseX, baseY);

      if (!TryComputeIndexAxes(qa, pa, out axes, out error))
      {
        // Re-solving the plane gives the reported B; on failure, pa is reset to Unset.
        pa = Plane.Unset;
        return false;
      }
      return true;
    }


    public override AxisPosList GenerateAxisPosList(PVLine pvList, AxisPos initial)
    {
      // Entries are built in path order, each cloned from the previous one, taking its comment
      // from the point and its Tag from initial. A failed point throws, and an empty path returns
      // null.
      var prev_axis = (AxisPos)initial.Clone();

      string pname = this.GetType().Name
              + "." + MethodBase.GetCurrentMethod().Name;

      var axisPosList = new AxisPosList(pname);

      for (int i = 0; i < pvList.Points.Count; ++i)
      {
        var pv = pvList.Points[i];
        var curr_axis = (AxisPos)prev_axis.Clone();
        curr_axis.Comment = pv.Comment;
        curr_axis.Tag = initial.Tag;

        Debug($"[{i}] DoCalc Pt={pv.Pt.ToString()}, Vec={pv.ToolAxis.ToString()}");
        var success = DoCalc(pv, curr_axis, prev_axis);
        if (success)
        {
          axisPosList.Add(curr_axis);
          prev_axis = curr_axis;
        }
        else
        {
          throw new System.Exception($"計算エラー, GenerateAxisPosList i={i}");
        }
      }

      if (axisPosList.Count == 0)
        return null;

      if (_DebugStream != null)
      {
        Debug("DoCalc 初回");
        axisPosList.WriteTo(_DebugStream);
      }

      ProcessSubDivide(pvList, axisPosList);
      ProcessSpeed(pvList, axisPosList);
      ProcessToolRetract(axisPosList);

      if (axisPosList.Count > 0)
        return axisPosList;
      else
        return null;
    }//GenerateAxisPosList

  }
}//namespace
