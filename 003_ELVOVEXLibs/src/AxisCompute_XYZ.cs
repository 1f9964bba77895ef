/*
 * Implements the three-axis case, where machine X, Y, Z are just the path point, and supplies the
 * post-processing passes the other calculators inherit. GenerateAxisPosList runs DoCalc per point,
 * then ProcessSubDivide, ProcessSpeed and ProcessToolRetract, in that order, on the same list. The
 * pv list and axis list must stay index-aligned until ProcessSpeed. Subdivision inserts into both
 * lists, while the retract pass inserts axis positions only.
 */
using System;
using System.Linq;
using Rhino.Geometry;
using System.Reflection;
using System.IO;
using RhinoMath = Rhino.RhinoMath;
using Rhino.Collections;

namespace ELVOVEX.Libs;

public class AxisCompute_XYZ : AxisCompute
{
    
    public AxisCompute_XYZ(TextWriter debugStream, ToolRetractParams ret, SubDivideParams sub = null
    ) : base(debugStream, ret, sub) {}
    
    /// <summary>
    /// Copies the point into X, Y, Z and ignores orientation. It always succeeds.
    /// </summary>
    public override bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prev_axis)
    {
        // X
        result_axis.Pos[0] = pv.Pt[0];
        // Y
        result_axis.Pos[1] = pv.Pt[1];
        // Z
        result_axis.Pos[2] = pv.Pt[2];
        return true;
    }

    public override Point3d WorkPointFromAxes(AxisPos axes) => new Point3d(axes.Pos[0], axes.Pos[1], axes.Pos[2]);
    
    public override void ProcessSubDivide(PVLine pvList, AxisPosList axisPosList)
    {
        // With no subdivide settings, the list is left as it is.
        if (_SubDivideParams == null)
            return;

        CheckDeepestDepth = 0;
        Debug("ProcessSubDivide Start.");
        int prev = -1;
        int added = 0;

        for (int i = 0; i < axisPosList.Count; i++) // 注意 SubDivideで添え字が変わるため、このfor文の中で加算してください
        {
            AxisPos current = axisPosList[i];
            if (current.Tag == TAG_Retract)
            {
                // この区間は「退避」移動なので、区間を細かくしない
            }
            else
            {
                // Only Tag==1 positions after the first are split, using the segment from the
                // previous position. Other tags such as 0 pass through unchanged.
                if (current.Tag == 1 && i>0)  // (prev以後の添え字がズレます)
                {
                    int newAdds = SubDivide(pvList, axisPosList, i, 0);
                    // Inserted points land before the current one. Example: three inserts at i=4
                    // move the current point to 7, so i becomes 7 and the loop continues at 8.
                    i = i + newAdds; // ここで次のforのループを頭出ししておく
                    added = added + newAdds;
                }
            }
            prev = i;
        }
        Debug($"ProcessSubDivide Added ={added} / DeepestDepth={CheckDeepestDepth}");
    }


   public override void ProcessSpeed(PVLine pvList, AxisPosList ret)
    {
        if (!(ret.Count > 1)) return;
        // Requires one pv per axis position. This holds before ProcessToolRetract adds positions.
        if (!(pvList.Points.Count == ret.Count))
            throw new Exception("ProcessSpeed Error pvList.Count!=ret.Count");
        for (int i = 1; i < ret.Count; i++)
        {
            AxisPos current = ret[i];
            AxisPos prev = ret[i - 1];
            PV3 currentPv = pvList.Points[i];
            PV3 prevPv = pvList.Points[i - 1];

            if (current.Tag == TAG_Retract)
            {
                // 退避処理中はDistAxisを設定しない
            }
            else
            {
                if (current.Tag == 1)
                {
                    // 「移動距離÷指令軸位置距離」を出す
                    double temp_dist_multi = AxisPos.LinearDistanceAllAxis(current, prev);
                    double temp_dist_pvpoint = currentPv.Pt.DistanceTo(prevPv.Pt);

                    try
                    {
                        current.DistAxis = temp_dist_multi / temp_dist_pvpoint;
                    }
                    catch (Exception)
                    {
                        // ゼロ除算は、上記区切りで細分化されるはずなので、
                        // ここでは、とりあえずフォールバックとしてコードを作る
                        current.DistAxis = Double.NaN;
                    }
                }
            }
        }
    }

    public override void ProcessToolRetract(AxisPosList ret)
    {
        // With no retract settings, no retract or exit moves are added.
        if (_RetractParams == null)
            return;


        // 先頭がリトラクトでない場合に、
        // 先頭にもう一度、同じ座標をリトラクトとして挿入する
        if (ret.Count > 0 && !SkipApproachRetract)
        {
            AxisPos head = ret[0];
            // Adds a retract copy of the first position, unless the list already starts with one,
            // so that the path is approached from the retract height.
            if (head.Tag != TAG_Retract)
            {
                AxisPos n = (AxisPos)ret[0].Clone();
                n.Tag = TAG_Retract;
                ret.Insert(0, n);
            }
        }
        
        // Retract移動のTAG=100を探し、見つかったらTAG=1とTAG=0をはさみ追加する
        Debug("Start Finding TAG_Retract ");
        int found = -1;
        for (int i = 0; i < ret.Count; i++)
        {
            AxisPos k = ret[i];
            if (k.Tag == TAG_Retract)
            {
                found = i;
                Debug($"Found TAG_Retract i={i}");

                // TAG_Retractの点を、通常の移動に変更する
                k.Tag = 1;
                
                // アプローチ点から元に戻す
                AxisPos e = (AxisPos)k.Clone();
                e.Tag = 1;
                if (AxisCompute.EnableDebugComments)
                    e.Comment = "TAG_Retract アプローチ点から元に戻す";
                // Each insert below goes in at the same index and pushes the earlier ones back.
                // The final order is: predecessor, predecessor at retract Z, target at retract Z,
                // target lifted by ApproachZAddToRecover, target copy, and target. The first and
                // last of these are tagged 1, the others 0, and the predecessor pair is skipped at
                // index 0.
                ret.Insert(found, e);
                // Each insert advances i, so after the block i points at the original position and
                // the loop moves past it.
                i++;
                
                // 少し上からの進入
                AxisPos c = (AxisPos)k.Clone();
                c.Pos[AX_Z]= c.Pos[AX_Z] + _RetractParams.ApproachZAddToRecover;
                c.Tag = 0;
                if (AxisCompute.EnableDebugComments)
                    c.Comment = "TAG_Retract アプローチ点まで早送り";
                ret.Insert(found, c);
                i++;
                
                // 上空退避
                AxisPos h = (AxisPos)k.Clone();
                h.Pos[AX_Z] = RetractZAbsPos;
                h.Tag = 0;
                if (AxisCompute.EnableDebugComments)
                    h.Comment = "TAG_Retract アプローチ上空";
                ret.Insert(found, h);
                i++;

                // リトラクト動作の前で元の上空位置へ戻す
                if (found != 0)
                {
                    // After the earlier inserts, found−1 still holds the original predecessor,
                    // which is lifted straight up before the move across.
                    AxisPos d = ret[found - 1];
                    AxisPos d2 = (AxisPos)d.Clone();
                    d2.Pos[AX_Z] = RetractZAbsPos;
                    d2.Tag = 0;
                    if (AxisCompute.EnableDebugComments)
                        d2.Comment = "TAG_Retract リトラクトのため退避";
                    ret.Insert(found, d2);
                    i++;
                }
                
                
            }
        }
     
        // 終点の上空退避を追加する
        if (ret.Count > 0 && !SkipExitRetract)
        {
            int endpoint = ret.Count - 1;
            AxisPos g = (ret[endpoint]);
            AxisPos h = (AxisPos)g.Clone();
            // The exit move lifts the final position to RetractZAbsPos.
            h.Pos[AX_Z] = RetractZAbsPos;
            h.Tag = 0;
            if (AxisCompute.EnableDebugComments)
                h.Comment = "ProcessToolRetract パス最終位置退避";
            ret.Add(h);
        }
    }
    
    
    

    public override AxisPosList GenerateAxisPosList(PVLine pvList, AxisPos initial)
    {

        AxisPos prev = (AxisPos)initial.Clone();
        string methodName = this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name;
        AxisPosList ret = new AxisPosList(methodName);

        for (int i = 0; i < pvList.Points.Count; i++)
        {
            PV3 pv = pvList.Points[i];
            // Cloning the previous result carries forward any axes DoCalc does not write. Tag
            // comes from the initial position for every point.
            AxisPos result_axis = (AxisPos)prev.Clone();
            result_axis.Comment = pv.Comment;
            result_axis.Tag = initial.Tag;
            Debug($"[{i}] DoCalc Pt={pv.Pt.ToString()}, Vec={pv.ToolAxis.ToString()}");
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
        if (ret.Count==0) return null;
        if (_DebugStream != null)
        {
            Debug("DoCalc 初回");
            ret.WriteTo(_DebugStream);
        }

        // Subdivision comes first, because it keeps both lists aligned for ProcessSpeed. Retract
        // comes last, because it adds positions without pv points.
        ProcessSubDivide(pvList,ret);
        ProcessSpeed(pvList, ret);
        ProcessToolRetract(ret);
        if (ret.Count > 0) return ret;
        else return null;
    }

    public override AxisPos DefaultAxisPos()
    {
        // Three slots, X, Y and Z, using the first names of AxisName.
        AxisPos r = new AxisPos(3, AxisName);
        r.InitZero();
        return r;
    }
}
