/*
 * Converts tool-path points with tool-axis vectors into X, Y, Z, A positions for a machine whose A
 * axis turns about X, and builds indexed work planes for that axis. GenerateAxisPosList runs
 * DoCalc on each point in order, with each result starting as a clone of the previous one, then
 * passes the list to the inherited subdivide, speed and retract steps. DoCalc and
 * WorkPointFromAxes are inverse rotations about X. TryBuildIndexedPlaneForNormal checks the plane
 * it builds by feeding it back through TryComputeIndexAxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rhino;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
  public class AxisCompute_XYZA : AxisCompute_XYZ
  {
    private double _offsetA;

    public AxisCompute_XYZA(TextWriter debugStream, ToolRetractParams ret, SubDivideParams sub = null)
        : base(debugStream, ret, sub) { }

    public override AxisPos DefaultAxisPos()
    {
      // Four axes, named from the first four entries of AxisCompute.AxisName, all enabled and
      // zero; A sits at index 3.
      var axisPos = new AxisPos(4, AxisCompute.AxisName);
      axisPos.InitZero();
      return axisPos;
    }

    public override bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prev_axis)
    {
      var p = pv.Pt;
      var vec = pv.ToolAxis;
      // A zero tool axis is treated as straight up. Vector3d is a struct, so only the local copy
      // changes, not pv.
      if (vec.X == 0 && vec.Y == 0 && vec.Z == 0)
        vec.Z = 1;

      double ax;
      // ax is the tool axis angle in the YZ plane, and the X component is ignored. With Y zero,
      // the axis counts as straight up, or as straight down when Z is 0 or less.
      if (vec.Y != 0)
        ax = Math.Atan2(vec.Z, vec.Y);
      else //vec.Y = 0
      {
        if (vec.Z > 0)
          ax = Math.PI / 2.0;
        else
          ax = -Math.PI / 2.0;
      }
      // Subtracting 90° makes A the turn that brings the tool axis onto +Z. For (0,0,1), ax=90°
      // and A=0. For (0,1,0), ax=0 and A=-90°.
      var axa = ax - Math.PI / 2.0;

      result_axis.Pos[3] = (axa * 180.0) / Math.PI;

      var sina = Math.Sin(axa);
      var cosa = Math.Cos(axa);

      // Rotates the point about X by -A, the same turn that sends the tool axis to +Z. With
      // A=-90°, a point (x,y,z) becomes (x,-z,y).
      result_axis.Pos[0] = p.X;
      result_axis.Pos[1] = p.Y * cosa + p.Z * sina;
      result_axis.Pos[2] = -p.Y * sina + p.Z * cosa;
      return true;

    }

    public override Point3d WorkPointFromAxes( AxisPos axes)
    {
      // Applies the opposite turn to DoCalc, so a DoCalc result maps back to its work point. With
      // A=-90°, the axes (x,-z,y) give back (x,y,z).
      var ax = axes.Pos[3] * Math.PI / 180.0;
      var sinax = Math.Sin(ax);
      var cosax = Math.Cos(ax);

      var x = axes.Pos[0];
      var y = axes.Pos[1];
      var z = axes.Pos[2];

      return new Point3d(x, y * cosax - z * sinax, y * sinax + z * cosax);
    }

    public double OffsetA { get => _offsetA; set => _offsetA = value; }

    public override AxisPosList GenerateAxisPosList(PVLine pvList, AxisPos initial)
    {

      // prev_axis is a copy, so initial is never changed. Each entry is cloned from the previous
      // one, so fields DoCalc does not write (enable flags, Feed and so on) carry forward along
      // the path.
      var prev_axis = (AxisPos)initial.Clone();
      string pname = this.GetType().Name
              + "." + MethodBase.GetCurrentMethod().Name;

      var axisPosList = new AxisPosList(pname);
      for (int i = 0; i < pvList.Points.Count; ++i)
      {
        var pv = pvList.Points[i];
        var curr_axis = (AxisPos)prev_axis.Clone();
        curr_axis.Comment = pv.Comment;
        // Every entry takes initial's Tag and the comment of its own point.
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
          // A single failed point aborts the whole list with an exception instead of being
          // skipped.
          throw new System.Exception($"計算エラー, GenerateAxisPosList i={i}");
        }
      }

      // An empty point list returns null before any post-processing runs.
      if (axisPosList.Count == 0)
        return null;

      if (_DebugStream!=null)
      {
        Debug("DoCalc 初回");
        axisPosList.WriteTo(_DebugStream);
      }

      // Subdivide, then speed, then tool retract, all applied to the same list object in this
      // order.
      ProcessSubDivide(pvList, axisPosList);
      ProcessSpeed(pvList, axisPosList);
      ProcessToolRetract(axisPosList);

      // Returns null if the list is empty after those steps.
      if (axisPosList.Count > 0)
        return axisPosList;
      else
        return null;
    }

    public static (Point3d workPoint, double axisAngleDegrees) GetWorkOffset(Plane workPlane)
    {
      // Mapping the world origin from WorldXY into workPlane yields the plane's origin in world
      // coordinates.
      var transformToWorld = Transform.PlaneToPlane(Plane.WorldXY, workPlane);
      var workPointInWorldFrame = Point3d.Origin;
      workPointInWorldFrame.Transform(transformToWorld);

      // The angle is that of the plane's X axis projected onto world XY, measured from world X and
      // made negative when the turn is clockwise seen from +Z. For example, an X axis of (0,1,0)
      // gives 90° and (0,-1,0) gives -90°.
      var rotatedXVector = workPlane.XAxis;
      var rotatedXVectorProjectedToXY = new Vector3d(rotatedXVector.X, rotatedXVector.Y, 0);
      rotatedXVectorProjectedToXY.Unitize();

      double angleRadians = Vector3d.VectorAngle(Vector3d.XAxis, rotatedXVectorProjectedToXY);
      if (Vector3d.CrossProduct(Vector3d.XAxis, rotatedXVectorProjectedToXY).Z < 0)
          angleRadians = -angleRadians;

      var axisAngleDegrees = RhinoMath.ToDegrees(angleRadians);

      return (workPointInWorldFrame, axisAngleDegrees);
    }

    public static bool CalculateG54Offset(
        Plane workPlane,
        out double g54X,
        out double g54Y,
        out double g54Z,
        out double g54A_degrees)
    {
      // Outputs are zeroed first so they hold defined values when the plane is rejected.
      g54X = 0.0;
      g54Y = 0.0;
      g54Z = 0.0;
      g54A_degrees = 0.0;

      if (!workPlane.IsValid)
      {
        RhinoApp.WriteLine("エラー: 指定された作業平面が無効です。");
        return false;
      }

      g54X = workPlane.Origin.X;
      g54Y = workPlane.Origin.Y;
      g54Z = workPlane.Origin.Z;

      var zAxisInWorld_withZOffset = workPlane.ZAxis;
      zAxisInWorld_withZOffset.Unitize();

      // A is the tilt of the plane's Z axis within world YZ, ignoring its X part. A Z axis of
      // (0,0,1) gives 0° and (0,1,0) gives 90°.
      var g54A_radians = Math.Atan2(zAxisInWorld_withZOffset.Y, zAxisInWorld_withZOffset.Z);
      g54A_degrees = g54A_radians * (180.0 / Math.PI);

      return true;
    }


    public override bool TryComputeIndexAxes(Plane qa, Plane pa, out List<(string, double)> axes, out string error)
    {
      axes = new List<(string, double)>();
      // Fails with the message from CheckIndexSameOrigin when the two planes do not pass its
      // origin check.
      if (!CheckIndexSameOrigin(qa, pa, out error)) return false;

      // vX, vY and vZ are pa's axes expressed in qa's frame.
      PaAxesInQaFrame(qa, pa, out var vX, out var vY, out var vZ);

      // 工具の向きVZ = (0, sinA, cosA) → A だけで解く
      double A = Math.Atan2(vZ.Y, vZ.Z);
      // The reported angle is the negated A. For example, vZ=(0,1,0) gives A=90° and aDeg=-90°,
      // the same value DoCalc gives for tool axis (0,1,0).
      double aDeg = -A  * 180.0 / Math.PI;

      var sinA = Math.Sin(A); var cosA = Math.Cos(A);
      var baseX = new Vector3d(1, 0, 0); // A 軸は X まわりなので X 列は不変
      var baseY = new Vector3d(0, cosA, -sinA);
      var baseZ = new Vector3d(0, sinA, cosA);

      // The frame expected for a turn of A about X is compared with pa's real axes. Any other
      // rotation, such as an extra turn about Z, fails here and returns an error.
      if (!VerifyIndexOrientation(vX, vY, vZ, baseX, baseY, baseZ,
                                  "A軸(機械X軸まわり)", out error))
        return false;

      axes.Add((AxisName[3], aDeg)); // AxisName[3]="A"
      return true;
    }



    public override bool TryBuildIndexedPlaneForNormal(Plane qa, Vector3d normalWorld, out Plane pa,
                                                       out List<(string, double)> axes, out string error)
    {
      pa = Plane.Unset;
      axes = new List<(string, double)>();
      error = null;

      var n = normalWorld;
      // Unitize returns false for a zero vector, which is rejected.
      if (!n.Unitize())
      {
        error = "法線ベクトルが縮退しています。";
        return false;
      }

      var nq = ToQaFrame(qa, n);

      // A turn about X cannot produce a normal with an X component, so anything beyond IndexRotTol
      // is rejected.
      if (Math.Abs(nq.X) > IndexRotTol)
      {
        error = "この4軸機(A軸=機械X軸まわり)では到達できない法線方向です（機械X成分が残ります）。";
        return false;
      }

      // (1,0,0) × (0,cosA,-sinA) = (0,sinA,cosA), which is nq, so the two vectors passed on
      // describe a plane whose normal is the requested one. For example, nq=(0,1,0) gives A=90°.
      double A = Math.Atan2(nq.Y, nq.Z);
      var sinA = Math.Sin(A); var cosA = Math.Cos(A);
      var baseX = new Vector3d(1, 0, 0);
      var baseZ = new Vector3d(0, cosA, -sinA);
      pa = BuildPlaneFromQaFrameAxes(qa, baseX, baseZ);

      // 戻し検査
      if (!TryComputeIndexAxes(qa, pa, out axes, out error))
      {
        // The reported angles come from re-solving the built plane. If that check fails, pa is
        // reset so no half-valid plane is returned.
        pa = Plane.Unset;
        return false;
      }
      return true;
    }

  }
}
