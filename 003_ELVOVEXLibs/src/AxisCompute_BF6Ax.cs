/*
 * Computes machine axis positions for a six-axis buffing setup: each path point's tangent and tool
 * axis become three rotary angles U, V, W, and its position is carried through the table transform
 * and that rotation to give X, Y, Z. GenerateAxisPosList runs DoCalc point by point and applies
 * per-point hints to the shared BuffAlign settings. It then unwraps the W angle and passes the
 * list to the inherited subdivide, speed and retract passes. WorkPointFromAxes runs DoCalc's
 * position chain backwards. The static helpers build the rotation matrix and its transpose, and
 * recover the angles from a set of basis vectors.
 */
using System;
using Rhino.Geometry;
using System.Reflection;
using System.IO;
using Rhino;
using static System.Math;

namespace ELVOVEX.Libs;

// 事前の理解事項
// BF6軸キネマティクスのプログラミングでは、用語が整理されていません。
// パラメータ(R(BuffRadius)/UVWの向き）については、Zをバフ方向に見立てたものです。
// R値はバフの曲率半径と考えてください。まっすぐの場合はR=0です。
// パラメータの0/90/180/270は方向が異なります、0/180度の計算は異なるものです。


public class AxisCompute_BF6Ax:AxisCompute_XYZ
{

   /// <summary>
   /// Builds a nine-slot position named by AxisName and initialised through InitZero. DoCalc fills
   /// only slots 0-2 and 6-8, so A, B and C keep whatever the cloned previous position held.
   /// </summary>
   public override AxisPos DefaultAxisPos()
    {
        AxisPos a= new AxisPos(9, AxisName);
        a.InitZero();
        return a;
    }
   
    /// <summary>
    /// Shared, mutable alignment read by DoCalc and WorkPointFromAxes. GenerateAxisPosList
    /// overwrites BuffRadius and BuffRAngle_InDeg on it, so both methods give results for whatever
    /// settings the last list or hint left behind. The helpers turn vectors by TableZAngle_InDeg
    /// about world Z.
    /// </summary>
    private AlignBF6Ax BuffAlign = new AlignBF6Ax { TableZAngle_InDeg = -45 };

    public AxisCompute_BF6Ax(TextWriter _debugStream, ToolRetractParams ret, SubDivideParams sub
    ):base(_debugStream,ret,sub)
    {
        
    }

    public override bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prevAxis)
    {

        // The point's position is moved later; the two vectors set the orientation, with the
        // tangent as the aligned X direction and the tool axis as Z.
        Point3d absCenterPoint = pv.Pt;
        
        // 合わせこみ
        Vector3d buffVector = pv.Tangent;
        Vector3d upVector = pv.ToolAxis;
        
        AlignBF6Ax align = BuffAlign;

        // パラレルケースの補正
        if(buffVector*upVector > NC_Tolerance)
        {
            // When the dot product of tangent t and tool axis u exceeds NC_Tolerance, u is
            // replaced by t × (u × t) = u·|t|² − t(t·u). That vector lies in the same plane but is
            // perpendicular to t, so the perpendicularity check in
            // GetBfRotation_Aligned_FromWorldXZDir does not throw.
            Vector3d compVec = Vector3d.CrossProduct(upVector, buffVector);
            upVector = Vector3d.CrossProduct(buffVector,compVec); // ぱっと思いついた修正法
        }

        // 駆動部の角度
        BfRotation newBuffAngle = GetBfRotation_Aligned_FromWorldXZDir(buffVector, upVector, align);

        // newBuffAngle stays in radians for GetParallelMoveVector. Only the clone is converted to
        // degrees, for the debug text and for the U, V, W output slots.
        BfRotation temp = newBuffAngle.Clone();
        temp.ToDegrees();
        
        
        Debug($"buff_vector={buffVector.ToString()},up_vector={upVector.ToString()} >{temp.ToString()}");

        // 駆動軸回転を考慮した相対位置を求める
        Vector3d absNewPoint = GetParallelMoveVector(
            newBuffAngle,
            absCenterPoint,
            align);
        // Written to the console on every point, whether or not a debug stream is set.
        Console.WriteLine("position=" + (absCenterPoint).ToString() + ",p1=" + (absNewPoint).ToString());
        // The parallel-move vector becomes machine X, Y, Z. Slots 6-8 receive degrees, which
        // WorkPointFromAxes converts back to radians.
        result_axis.Pos[0] = absNewPoint.X;
        result_axis.Pos[1] = absNewPoint.Y;
        result_axis.Pos[2] = absNewPoint.Z;
        result_axis.Pos[6] = temp.U;
        result_axis.Pos[7] = temp.V;
        result_axis.Pos[8] = temp.W;

        // Always reports success, so GenerateAxisPosList never takes its error branch through this
        // override.
        return true;

    }
    
    public override Point3d WorkPointFromAxes(AxisPos axes)
    {
        AlignBF6Ax align = BuffAlign;

        // Axis slots hold degrees, while the direction-cosine matrices take radians.
        BfRotation newBuffAngle = new BfRotation(
            RhinoMath.ToRadians(axes.Pos[6]),
            RhinoMath.ToRadians(axes.Pos[7]),
            RhinoMath.ToRadians(axes.Pos[8])
            );
            
        // Reverses GetParallelMoveVector step by step in the opposite order: it adds the BuffR
        // vector back, moves to table frame, undoes the rotation with the transposed matrix, and
        // returns to world frame.
        Point3d p1 = new Point3d(axes.Pos[0], axes.Pos[1], axes.Pos[2]) + align.GetVector_BuffR();
        Point3d p2 = align.TransformToTable() * p1; // テーブル座標系
        Point3d p3 = InvDCM(newBuffAngle, p2);
        Point3d p4 = align.TransformToWorld() * p3; // ワールド座標系
        return p4;
    }


    public override AxisPosList GenerateAxisPosList(PVLine pvList, AxisPos initial)
    {
        AxisPos prev = (AxisPos)initial.Clone();
        string methodName = this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name;
        AxisPosList ret = new AxisPosList(methodName);
        
        // indexOfHint marks the last hint consumed. Only the next one is checked at each point, so
        // the hints must be ordered by ascending IndexForPV3, and every entry must be a
        // RedundantHint_BF6x or the cast throws.
        int indexOfHint = -1;
        RedundantHint_BF6x currentRedundantHint = null;
        
        // ベクトルの獲得
        BuffAlign.BuffRAngle_InDeg = 0;
        // Each call resets the shared alignment to radius 50 and R angle 0 before any hint, so
        // settings from an earlier list do not carry into this one.
        BuffAlign.BuffRadius = 50;

        for (int i = 0; i < pvList.Points.Count; i++)
        {

            // Redundantヒントの取得
            if (indexOfHint + 1 < pvList.Hints.Count)
            {
                // Hints at indices 0 and 5 apply at i=0 and i=5. The R angle set at 0 holds for
                // points 1-4. If two hints share an index, the second never matches and blocks
                // every hint after it.
                RedundantHint_BF6x rh = (RedundantHint_BF6x)pvList.Hints[indexOfHint + 1];
                if (rh.IndexForPV3 == i)
                {
                    indexOfHint++;
                    currentRedundantHint = rh;

                    // ヒントの内容を反映
                    BuffAlign.BuffRAngle_InDeg = rh.BuffRAngle_deg;
                }
            }
            // Redundantヒントの取得ここまで

            PV3 pv = pvList.Points[i];
            // Cloning the previous result lets axes that DoCalc does not write carry forward from
            // point to point.
            AxisPos result_axis = (AxisPos)prev.Clone();
            result_axis.Comment = pv.Comment;
            result_axis.Tag = initial.Tag;
            Debug($"[{i}] DoCalc Pt={pv.Pt.ToString()}, Tangent={pv.Tangent.ToString()}, ToolAxis={pv.ToolAxis.ToString()}");
            if (DoCalc(pv, result_axis, prev))
            {
                ret.Add(result_axis);
                prev = result_axis;
            }
            else
            {
                throw new Exception($"計算エラー, GenerateAxisPosList i={i}");
            }
        }
        // An empty point list yields null rather than an empty list.
        if (ret.Count == 0) return null;
        if (_DebugStream != null)
        {
            Debug("DoCalc 初回");
            ret.WriteTo(_DebugStream);
        }

        // Unwraps W (slot 8) before subdivision. DoCalc reports W within ±180 degrees, and a
        // crossing such as 179 to -179 would otherwise look like a 358-degree move to SubDivide.
        FixMultiTurnRotation(ret,8);

        ProcessSubDivide(pvList, ret);

        // ProcessSpeed needs the pv and axis lists to have equal length. That still holds after
        // ProcessSubDivide, which inserts into both lists, but not after ProcessToolRetract, which
        // inserts only axis positions, so this order must stay.
        ProcessSpeed(pvList, ret);
        ProcessToolRetract(ret);
        if (ret.Count > 0) return ret;
        else return null;
    }


    /// <summary>
    /// Walks runs of consecutive Tag==1 positions and shifts each angle on the given axis by whole
    /// turns, so that it lies within 180 degrees of the previous one. Any other tag ends the run.
    /// </summary>
    public virtual void FixMultiTurnRotation(AxisPosList ret, int axis)
    {
        Debug("Start Finding TAG_Retract ");
        int iLastPoint = -1;
        for (int i = 0; i < ret.Count; i++)
        {
            AxisPos k = ret[i];
            if (k.Tag != 1)
            {
                iLastPoint = -1;
                continue;
            }

            if (iLastPoint == -1) 
            {
                iLastPoint = i;
                continue;
            }

            // The base is the previous entry after its own adjustment, so shifts build up along a
            // run that keeps turning the same way.
            double baseAngle = ret[iLastPoint].Pos[axis];
            double currentAngle = ret[i].Pos[axis];

            if (Math.Abs(currentAngle - baseAngle)<180)
            {
                // 180度未満の範囲ではチェックしない
                iLastPoint = i;
                continue;
            }

            // Example: base 170, current -175 gives a difference of 345. Adding 360 gives 185,
            // which differs by 15, so the loop stops. A difference of exactly 180 is left
            // unchanged.
            while ( Abs(currentAngle-baseAngle) > 180) // 回転を解消するまでループ
            {
                if (currentAngle>baseAngle)
                {
                    currentAngle-=360;
                    // Fails after 20 turns (±7200 degrees) instead of looping without end.
                    if (currentAngle < -7200) throw new Exception($"マイナス回転角設定を超過しました。Index={i}");
                }
                else
                {
                    currentAngle+=360;
                    if (currentAngle > 7200) throw new Exception($"プラス回転角設定を超過しました。Index={i}");
                }

                ret[i].Pos[axis] = currentAngle;
                Debug($"Fixed Rotation Axis[{axis}] Pos to {ret[i].Pos[axis]} ");
            }
            iLastPoint = i;
        }

    }

    

    /// <summary>
    /// Recovers U, V, W from three basis columns laid out as the InvDCM matrix, whose first column
    /// is (cosV·cosW, −cosV·sinW, sinV) and whose second column has Z component −sinU·cosV. The
    /// result is in radians. tN is unitized but not read.
    /// </summary>
    public static BfRotation GetTableRotation_Identity(Vector3d tL, Vector3d tM, Vector3d tN)
    {
        tL.Unitize();
        tM.Unitize();
        tN.Unitize();

        double tilX;
        double tilY;
        // Math.Asin limits V to ±90 degrees and gives NaN if L.Z drifts past ±1.
        double tilZ = Math.Asin(tL.Z);

        double cosTilZ = Math.Cos(tilZ);
        // At V = ±90 degrees cosTilZ is zero, and the divisions give infinity or NaN instead of
        // throwing.
        double x = -tL.Y / cosTilZ;
        double y = tL.X / cosTilZ;
        double t = Asin(x);
        // The quadrant cases amount to atan2(x, y) with a range of −180 to 180 degrees. Example:
        // sinW=0.5, cosW=−0.866 gives t=30 degrees, and the second-quadrant case returns
        // 180−30=150.
        if (x >= 0)
        {
            if (y >= 0)
            {
                tilX = t; // 第一象限
            }
            else
            {
                tilX = PI / 2 + (PI / 2 - t); // 第二象限
            }
        }
        else
        {
            if (y >= 0)
            {
                tilX = t; // 第四象限
            }
            else
            {
                // Atan2は-180～180までなので、ラジアンでの"-pi～pi"に変換 
                tilX = -PI / 2 - (PI / 2 + t);
            }
        }

        // ACボールは90度以下では同じ関係になる
        double z = -tM.Z / cosTilZ;
        // U comes from asin alone, so it is limited to ±90 degrees.
        tilY = Math.Asin(z);

        return new BfRotation(tilY, tilZ, tilX);
    }
    
    /// <summary>
    /// リニア軸を逆に動かすなどでアライメントがずれた場合はこちらを使う
    /// </summary>
    /// <param name="tL"></param>
    /// <param name="tM"></param>
    /// <param name="tN"></param>
    /// <param name="align"></param>
    public static BfRotation GetBfRotation_Aligned_FromTable(Vector3d tL, Vector3d tM, Vector3d tN, AlignBF6Ax align)
    {
        tL.Unitize();
        tM.Unitize();
        tN.Unitize();

        // あらいの順序は重要 
        Transform identity = Transform.Identity;
        // The alignment's rotation is applied to the basis before the angles are read.
        Transform rotT2W_MM = align.FwdRotation(); // テーブルからワールドへの変換マトリクスのうち回転のみ適用




        // Writes tL, tM, tN into the columns of the 3×3 part, leaving translation at identity.
        identity.M00 = tL.X;
        identity.M10 = tL.Y;
        identity.M20 = tL.Z;
        identity.M01 = tM.X;
        identity.M11 = tM.Y;
        identity.M21 = tM.Z;
        identity.M02 = tN.X;
        identity.M12 = tN.Y;
        identity.M22 = tN.Z;

        // The basis matrix sits on the left of the product, and its columns are read back below.
        // Swapping the operands changes the angles.
        Transform tK = identity * rotT2W_MM; // 先に回転してからRhinoMatrix

        Vector3d tL2 = new Vector3d(tK.M00, tK.M10, tK.M20);
        Vector3d tM2 = new Vector3d(tK.M01, tK.M11, tK.M21);
        Vector3d tN2 = new Vector3d(tK.M02, tK.M12, tK.M22);
        
        
        
        return GetTableRotation_Identity(tL2, tM2, tN2);
    }

    public static BfRotation GetBfRotation_Identity_FromWorldXZDir(Vector3d toBeAligned_worldX, Vector3d toBeAligned_worldZ, AlignBF6Ax align)
    {
        toBeAligned_worldX.Unitize();
        toBeAligned_worldZ.Unitize();
        // Vector3d is a struct, so Unitize and Rotate act on local copies and the caller's vectors
        // stay unchanged. Both vectors turn by the table Z angle.
        toBeAligned_worldX.Rotate(RhinoMath.ToRadians(align.TableZAngle_InDeg), new Vector3d(0,0,1));
        toBeAligned_worldZ.Rotate(RhinoMath.ToRadians(align.TableZAngle_InDeg), new Vector3d(0,0,1));
        double p = toBeAligned_worldX * toBeAligned_worldZ;
        // For unit vectors the dot product is about the sine of the deviation from 90 degrees. A
        // value of 0.0001 is about 0.0057 degrees, and only a positive dot over the limit is
        // rejected.
        if (p > ELVOVEX.Libs.AxisCompute.NC_Tolerance)
        {
            throw new ArgumentException("Given Vector is not perpendiculer.");
        }
        // Z × X gives Y for a right-handed frame.
        Vector3d tempYVector = Vector3d.CrossProduct(toBeAligned_worldZ, toBeAligned_worldX);
            
        // Skips the alignment rotation that the Aligned variant below applies through
        // GetBfRotation_Aligned_FromTable.
        return GetTableRotation_Identity(toBeAligned_worldX, tempYVector, toBeAligned_worldZ);
    }

    /// <summary>
    /// テーブルの座標系でXZを指定し
    /// </summary>
    /// <param name="toBeAligned_worldX"></param>
    /// <param name="toBeAligned_worldZ"></param>
    /// <param name="align"></param>
    /// <returns></returns>
    public static BfRotation GetBfRotation_Aligned_FromWorldXZDir(Vector3d toBeAligned_worldX, Vector3d toBeAligned_worldZ, AlignBF6Ax align)
    {
        toBeAligned_worldX.Unitize();
        toBeAligned_worldZ.Unitize();
        toBeAligned_worldX.Rotate(RhinoMath.ToRadians(align.TableZAngle_InDeg), new Vector3d(0,0,1));
        toBeAligned_worldZ.Rotate(RhinoMath.ToRadians(align.TableZAngle_InDeg), new Vector3d(0,0,1));
        double p = toBeAligned_worldX * toBeAligned_worldZ;
        if (p > ELVOVEX.Libs.AxisCompute.NC_Tolerance)
        {
            throw new ArgumentException("Given Vector is not perpendiculer.");
        }
        Vector3d tempYVector = Vector3d.CrossProduct(toBeAligned_worldZ, toBeAligned_worldX);
            
        // Same preparation as the identity variant; the alignment rotation is added in
        // GetBfRotation_Aligned_FromTable.
        return GetBfRotation_Aligned_FromTable(toBeAligned_worldX, tempYVector, toBeAligned_worldZ, align);
    }

    // ねじれた軸から、平行移動の軸を求める
    /// <summary>
    /// BFのベクトルは回転前と回転後で同じベクトルを指す為のパラメータ
    /// </summary>
    /// <param name="bfRotation"></param>
    /// <param name="unrotatedWorldPos"></param>
    /// <param name="align"></param>
    /// <returns></returns>
    public static Vector3d GetParallelMoveVector(BfRotation bfRotation, Point3d unrotatedWorldPos, AlignBF6Ax align)
    {
        // Moves the point into table frame, rotates it by FwdDCM, returns it to world frame, and
        // subtracts the BuffR vector. The resulting vector is the machine X, Y, Z that DoCalc
        // stores.
        Point3d p1 = align.TransformToTable() * unrotatedWorldPos;
        Point3d p2 = FwdDCM(bfRotation, p1);
        Point3d p3 = align.TransformToWorld() * p2;
        Point3d p4 = new Point3d(align.GetVector_BuffR());
        return new Vector3d(p3 - p4);
    }

    /// <summary>
    /// BFのベクトルは回転前と回転後で同じベクトルを指す為のパラメータ
    /// </summary>
    /// <param name="unrotatedWorldVec"></param>
    /// <param name="bfRotation"></param>
    /// <returns></returns>
    public static Vector3d TranslateWVec2WVec(BfRotation bfRotation, Vector3d unrotatedWorldVec,AlignBF6Ax align)
    {
        // Rotates a direction only. It turns by the table Z angle, applies FwdDCM, then turns
        // back, and it uses none of the alignment's translation.
        unrotatedWorldVec.Rotate(RhinoMath.ToRadians(align.TableZAngle_InDeg), new Vector3d(0, 0, 1));
        Vector3d tVec2 = FwdDCM(bfRotation, unrotatedWorldVec);
        tVec2.Rotate(RhinoMath.ToRadians(-align.TableZAngle_InDeg), new Vector3d(0,0,1));
        return tVec2;
    }

    /**
     * 直交座標
     */
    public static Transform FwdDCM(BfRotation bfRotation)
    {
        // The matrix equals Rx(U)·Ry(V)·Rz(W), with angles in radians and no translation. All
        // sixteen entries are assigned, so the starting value of the new Transform does not
        // matter.
        Transform ret = new Transform();

        double cosU = Math.Cos(bfRotation.U);
        double sinU = Math.Sin(bfRotation.U);
        double cosV = Math.Cos(bfRotation.V);
        double sinV = Math.Sin(bfRotation.V);
        double cosW = Math.Cos(bfRotation.W);
        double sinW = Math.Sin(bfRotation.W);

        ret.M00 = cosV * cosW;
        ret.M01 = -cosV * sinW;
        ret.M02 = sinV;
        ret.M03 = 0;
        ret.M10 = (sinU * sinV * cosW) + (cosU * sinW);
        ret.M11 = (-sinU * sinV * sinW) + (cosU * cosW);
        ret.M12 = -sinU * cosV;
        ret.M13 = 0;
        ret.M20 = (-cosU * sinV * cosW) + (sinU * sinW);
        ret.M21 = (cosU * sinV * sinW) + (sinU * cosW);
        ret.M22 = cosU * cosV;
        ret.M23 = 0;
        ret.M30 = 0;
        ret.M31 = 0;
        ret.M32 = 0;
        ret.M33 = 1;

        return ret;

    }

    /// <summary>
    /// The transpose of FwdDCM. For this orthonormal rotation the transpose is the inverse, which
    /// WorkPointFromAxes relies on to undo DoCalc.
    /// </summary>
    public static Transform InvDCM(BfRotation bfRotation)
    {
        Transform ret = new Transform();
        
        double cosU = Math.Cos(bfRotation.U);
        double sinU = Math.Sin(bfRotation.U);
        double cosV = Math.Cos(bfRotation.V);
        double sinV = Math.Sin(bfRotation.V);
        double cosW = Math.Cos(bfRotation.W);
        double sinW = Math.Sin(bfRotation.W);
        ret.M00 = cosV * cosW;
        ret.M10 = -cosV * sinW;
        ret.M20 = sinV;
        ret.M30 = 0;
        ret.M01 = (sinU * sinV * cosW) + (cosU * sinW);
        ret.M11 = (-sinU * sinV * sinW) + (cosU * cosW);
        ret.M21 = -sinU * cosV;
        ret.M31 = 0;
        ret.M02 = (-cosU * sinV * cosW) + (sinU * sinW);
        ret.M12 = (cosU * sinV * sinW) + (sinU * cosW);
        ret.M22 = cosU * cosV;
        ret.M32 = 0;
        ret.M03 = 0;
        ret.M13 = 0;
        ret.M23 = 0;
        ret.M33 = 1;


        return ret;
    }

    public static Vector3d FwdDCM(BfRotation bfRotation, Vector3d vec)
    {
        Transform t = FwdDCM(bfRotation);
        return t * vec;
    }

    /// <summary>
    /// The point overload also applies translation, but the matrix has none, so it behaves like the
    /// vector overload.
    /// </summary>
    public static Point3d FwdDCM(BfRotation r, Point3d pt)
    {
        Transform t = FwdDCM(r);
        return t * pt;
    }

    public static Vector3d InvDCM(BfRotation bfRotation, Vector3d vec)
    {
        Transform t = InvDCM(bfRotation);
        return t * vec;
    }

    public static Point3d InvDCM(BfRotation bfRotation, Point3d pt)
    {
        Transform t = InvDCM(bfRotation);
        return t * pt;
    }



}
