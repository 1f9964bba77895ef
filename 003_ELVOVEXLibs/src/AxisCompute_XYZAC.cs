/*
 * Converts tool-path points with tool-axis vectors into X, Y, Z, A, C positions for a machine with
 * a C axis about Z and an A axis about X, and builds indexed work planes for both axes.
 * GenerateAxisPosList runs DoCalc point by point, with each entry cloned from the previous one.
 * Where the tool axis leaves C or A undetermined, DoCalc reuses the previous value and marks that
 * axis ANY. FixPosAny can then re-solve a leading run of ANY C values from the first determined C,
 * before the inherited subdivide, speed and retract steps run. WorkPointFromAxes inverts DoCalc,
 * and OffsetA moves the A rotation centre along Z.
 */
#nullable disable
// AxisCompute_XYZAC.cs
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rhino;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
  public class AxisCompute_XYZAC : AxisCompute_XYZ
  {
    private double _offsetA;
    /// <summary>
    /// When true, FixPosAny back-fills a leading run of undetermined C values.
    /// </summary>
    private bool _fixFirstAnyC;

    public AxisCompute_XYZAC( TextWriter _debugStream,  bool fixFirstAnyC, ToolRetractParams retract,SubDivideParams subDivideParams) :base(_debugStream,retract,subDivideParams)
    {
      _fixFirstAnyC = fixFirstAnyC;
    }

    public override bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prev_axis)
    {
      Debug("DoCalc pv.Pt=" + pv.Pt.ToString() + ", UpVec=" + pv.ToolAxis.ToString());
      var p = pv.Pt;
      var vec = pv.ToolAxis;
      if (vec.X == 0 && vec.Y == 0 && vec.Z == 0)
        vec.Z = 1;

      double axc; // C軸の角度を決定
      if (vec.X == 0 && vec.Y == 0)
      {
        // 工具の向きがZ方向の場合、回転軸角度が不定となるため前回を引き継ぐ。
        // （その後の計算から分かるC軸とは無関係な回転を回避）
        result_axis.PosAny[5] = true; // C
        result_axis.Pos[5] = prev_axis.Pos[5];
        // axc is rebuilt from the previous C, which is stored negated and in degrees, so the later
        // rotations use that same angle.
        axc = -prev_axis.Pos[5] * Math.PI / 180.0;
      }
      else
      {
        result_axis.PosAny[5] = false;
        // C turns the tool axis into the YZ plane facing +Y. For (1,0,0), axc=90° so C=-90°. For
        // (0,1,0), C=0.
        axc = Math.Atan2(vec.X, vec.Y);
        result_axis.Pos[5] = -axc * 180.0 / Math.PI;
      }
      // a is the tool axis component along +Y after the C turn. In the determined case it equals
      // √(X²+Y²); for (1,0,0) it is 1.
      var a = Math.Sin(axc) * vec.X + Math.Cos(axc) * vec.Y;

      double axa; // A軸の角度を決定
      if (a == 0 && vec.Z == 0)
      {
        // A軸の角度が不定となる場合は前回を引き継ぐ。
        // （その後の計算から分かるA軸とは無関係な回転を回避）
        result_axis.PosAny[3] = true; // A
        result_axis.Pos[3] = prev_axis.Pos[3];
        axa = -prev_axis.Pos[3] * Math.PI / 180.0;
      }
      else
      {
        result_axis.PosAny[3] = false;
        // A tilts that vector onto +Z. With a=1 and Z=0, axa=90° and A=-90°; a vertical axis gives
        // A=0.
        axa = Math.Atan2(a, vec.Z);
        result_axis.Pos[3] = -axa * 180.0 / Math.PI;
      }

      // 回転後のXYZ
      var sinc = Math.Sin(axc);
      var cosc = Math.Cos(axc);

      var sina = Math.Sin(axa);
      var cosa = Math.Cos(axa);

      // The A turn is made about the line z=-OffsetA: Z is shifted by OffsetA, rotated, then
      // shifted back.
      var pz = p.Z + _offsetA; // オフセット回転
      var py = sinc * p.X + cosc * p.Y;

      // X, and the Y passed on to the A turn, come from rotating the point about Z by axc. X is
      // not touched by A.
      result_axis.Pos[0] = cosc * p.X - sinc * p.Y;
      result_axis.Pos[1] = cosa * py - sina * pz;
      result_axis.Pos[2] = sina * py + cosa * pz - _offsetA; // オフセット戻し

      // Cを前回値に近づける
      if (!Double.IsNaN(prev_axis.Pos[5]))
      {
        // C is moved in 360° steps toward the previous C until the two differ by at most 330°. For
        // example, a previous 170° and a new -175° differ by 345°, so the new C becomes 185°.
        while (Math.Abs(result_axis.Pos[5] - prev_axis.Pos[5]) > 330)
        {
          if (result_axis.Pos[5] > prev_axis.Pos[5])
            result_axis.Pos[5] -= 360.0;
          else
            result_axis.Pos[5] += 360.0;
        }

      }
      else
      {
        // With no previous C (NaN, as after InitNaN), the Tag is forced to TAG_Normal.
        result_axis.Tag = AxisPos.TAG_Normal;
      }
      return true;

    }

    public override Point3d WorkPointFromAxes( AxisPos axes )
    {

      // X -> Y -> Z
      var axc = -axes.Pos[3] * Math.PI / 180.0;
      // Here axc holds the negated A angle and axb the negated C angle, both in radians, matching
      // the signs DoCalc used.
      var axb = -axes.Pos[5] * Math.PI / 180.0;
      var sinc = Math.Sin(axc);
      var cosc = Math.Cos(axc);

      var sinb = Math.Sin(axb);
      var cosb = Math.Cos(axb);
      var x = axes.Pos[0];

      // オフセット回転
      var y2 = axes.Pos[1];
      var z2 = axes.Pos[2] + _offsetA;


      // Undoes the A turn about z=-OffsetA first, then the C turn about Z. This reverses DoCalc's
      // order, so a DoCalc result maps back to its work point.
      var y1 = cosc * y2 + sinc * z2;
      var z1 = -sinc * y2 + cosc * z2;
      var z = z1 - _offsetA;

      var x3 = cosb * x + sinb * y1;
      var y3 = -sinb * x + cosb * y1;

      return new Point3d(x3, y3, z);
    }
    public double OffsetA { get => _offsetA; set => _offsetA = value; }



    public override AxisPos DefaultAxisPos()
    {
      // Six axes are allocated so that C sits at index 5; index 4 stays zero.
      var r = new AxisPos(6, AxisName);
      r.InitZero();
      return r;
    }


    public override bool TryComputeIndexAxes(Plane qa, Plane pa, out List<(string, double)> axes, out string error)
    {
      axes = new List<(string, double)>();
      if (!CheckIndexSameOrigin(qa, pa, out error)) return false;

      PaAxesInQaFrame(qa, pa, out var vX, out var vY, out var vZ);

      // C軸(機械Z軸まわり) → A軸(機械X軸まわり)の 2 変数
      double C = Math.Atan2(-vX.Y, vX.X);
      // C is taken from pa's X axis, and A from pa's Y and Z axes. When pa equals qa, both are 0.
      double A = Math.Atan2(-vY.Z, vZ.Z);

      var sinA = Math.Sin(A); var cosA = Math.Cos(A);
      var sinC = Math.Sin(C); var cosC = Math.Cos(C);
      var baseX = new Vector3d(cosC, -sinC, 0);
      var baseY = new Vector3d(cosA * sinC, cosA * cosC, -sinA);
      var baseZ = new Vector3d(sinA * sinC, sinA * cosC, cosA);

      // The frame rebuilt from A and C must match pa's axes; otherwise the orientation is
      // unreachable and error says why.
      if (!VerifyIndexOrientation(vX, vY, vZ, baseX, baseY, baseZ, "A軸・C軸", out error))
        return false;

      // Both angles are reported negated, the sign convention DoCalc also uses.
      axes.Add((AxisName[3], -A  * 180.0 / Math.PI)); // A
      axes.Add((AxisName[5], -C  * 180.0 / Math.PI)); // C
      return true;
    }


    public override bool TryBuildIndexedPlaneForNormal(Plane qa, Vector3d normalWorld, out Plane pa,
                                                       out List<(string, double)> axes, out string error)
    {
      pa = Plane.Unset;
      axes = new List<(string, double)>();
      error = null;

      var n = normalWorld;
      // A zero normal cannot be unitized and is rejected.
      if (!n.Unitize())
      {
        // ゼロベクトル
        error = "法線ベクトルが縮退しています。";
        return false;
      }

      var nq = ToQaFrame(qa, n); // 法線の機械座標

      // C: nX = sinA*sinC, nY = sinA*cosC, nZ = cosA
      double C = Math.Atan2(nq.X, nq.Y);
      // A is kept in 0..π, so the tilt always leans one way and C chooses the direction. For
      // example, nq=(0,1,0) gives C=0 and A=90°, and a vertical normal gives both as 0.
      double A = Math.Atan2(Math.Sqrt(nq.X * nq.X + nq.Y * nq.Y), nq.Z); // 0..π の主値

      var sinA = Math.Sin(A); var cosA = Math.Cos(A);
      var sinC = Math.Sin(C); var cosC = Math.Cos(C);

      var baseX = new Vector3d(cosC, -sinC, 0); // tool θ=0 の列（機械座標）
      var baseY = new Vector3d(cosA * sinC, cosA * cosC, -sinA); // Y列（機械座標）
      // baseX × baseY = (sinA·sinC, sinA·cosC, cosA), which equals nq, so the plane's normal is
      // the requested one.
      pa = BuildPlaneFromQaFrameAxes(qa, baseX, baseY);

      // 「戻し」検査つきインデックスで A,C を得る（A>180° 等に確実に応じるため）
      // 実装上は TryComputeIndexAxes と同じ演算だが、戻し検査を通す必要から再利用する。
      if (!TryComputeIndexAxes(qa, pa, out axes, out error))
      {
        // TryComputeIndexAxes 側で戻し検査が走るはずなので、ここに来るとしたら
        // 実装不整合だけ。安全側で unset に戻す。
        pa = Plane.Unset;
        return false;
      }
      return true;
    }



    /// <summary>
    /// Needs a non-empty list whose entry i still comes from pvList point i, which holds right
    /// after GenerateAxisPosList's first pass. It acts only when the first C is ANY and
    /// back-filling is on. Every entry before the first determined C is recomputed by DoCalc, with
    /// that C as the previous value, so those leading vertical points take it instead of the
    /// initial's C, and their ANY flag is cleared. If every C is ANY, the list is left unchanged.
    /// </summary>
    public void FixPosAny(PVLine pvList, AxisPos initial, AxisPosList axisPosList)
    {
      var prev_axis = (AxisPos)initial.Clone();
      Debug($"FixPosAny _fixFirstAnyC={_fixFirstAnyC}");
      if (axisPosList[0].PosAny[5] && _fixFirstAnyC)
      {
        Debug("Start Finding First AX_C ");
        // C = ANY であれば、ANY でない C を見つけてその値を期間代入する。
        var firstC = double.NaN;
        int firstCIndex = -1;

        for (int i = 0; i < axisPosList.Count; ++i)
        {
          var axp = axisPosList[i];
          if (!axp.PosAny[5])
          {
            firstC = axp.Pos[5];
            firstCIndex = i;
            Debug($"Found First AX_C i={i}");
            break;
          }
        }

        // C の解決
        if (firstCIndex > 0)
        {
          //--- 後退+見つかった C を遡って期待通りの動きにする。

          prev_axis.Pos[5] = firstC;
          // The seed is marked enabled and determined, so the recomputation treats it like a real
          // previous position.
          prev_axis.PosEnable[5] = true;
          prev_axis.PosAny[5] = false;

          // 最初に見つけた C の向きを反映して、前段の点の C を再計算する。
          // このとき再計算終了要素を firstCIndex にする。
          for (int i = 0; i < firstCIndex; ++i)
          {
            Debug($"ReCalc AX_C i={i}");

            var pv = pvList.Points[i];
            var curr_axis = axisPosList[i];
            // DoCalc writes into the existing entry, so X, Y, Z and A are recomputed as well. For
            // a vertical axis, C comes out equal to firstC and is then unmarked below.
            var success = DoCalc(pv, curr_axis, prev_axis);
            if (success)
            {
              curr_axis.PosAny[5] = false;
              prev_axis = curr_axis;
            }
            else
            {
              throw new System.Exception($"C再計算エラー, GenerateAxisPosList i={i}");
            }
          }
          //--- 後退+見つかった C を遡って期待通りの動きにする。ここまで
        }
        else
        {

          // --- 暫定対応
          Debug($"ALL AX_C= ANY");

        }



      }
    }//FixPosAny


    /// <summary>
    /// Same pass as the other machine types, except that FixPosAny runs between the first pass and
    /// ProcessSubDivide. This puts back-filled C values in place before subdivision, speed and
    /// retract see the list.
    /// </summary>
    public override AxisPosList GenerateAxisPosList(PVLine pvList, AxisPos initial)
    {

      var prev_axis = (AxisPos)initial.Clone();

      string pname = this.GetType().Name
              + "." + MethodBase.GetCurrentMethod().Name;

      var axisPosList = new AxisPosList(pname);

      for (int i = 0; i < pvList.Points.Count; ++i)
      {
        var pv = pvList.Points[i];
        var curr_axis = (AxisPos)prev_axis.Clone();
        curr_axis.Comment = pv.Comment;
        // Tag is taken from initial before DoCalc, which may overwrite it with TAG_Normal when the
        // previous C is NaN.
        curr_axis.Tag = initial.Tag;

        var success = DoCalc(pv, curr_axis, prev_axis);
        if (success)
        {
          axisPosList.Add(curr_axis);
          prev_axis = curr_axis;
        }
        else
        {
          // A failed point aborts the whole list rather than being skipped.
          throw new System.Exception($"計算エラー, GenerateAxisPosList i={i}");
        }
      }

      if (axisPosList.Count == 0)
        return null;

      if (_DebugStream!=null)
      {
        Debug("DoCalc(FirstTry後):");
        axisPosList.WriteTo(_DebugStream);
      }

      //--- 先頭から順に値が入っているか
      FixPosAny(pvList, initial, axisPosList);

      if (_DebugStream!=null)
      {
        Debug("FixPosAny:");
        axisPosList.WriteTo(_DebugStream);
      }

      //--- リニア補間の補正
      ProcessSubDivide(pvList, axisPosList);
      if (_DebugStream!=null)
      {
        Debug("ProcessSubDivide:");
        axisPosList.WriteTo(_DebugStream);
      }


      // 2015/7/9 速度計算
      ProcessSpeed( pvList, axisPosList);

      ProcessToolRetract(axisPosList);

      if (axisPosList.Count > 0)
        return axisPosList;
      else
        return null;
    }//GenerateAxisPosList

  }//class


}//namespace
