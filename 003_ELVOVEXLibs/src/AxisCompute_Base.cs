/*
 * Holds the settings classes and the abstract base shared by the machine-axis calculators. Each
 * subclass turns path points (PV3) into axis positions (AxisPos) through DoCalc and maps axis
 * positions back to work points through WorkPointFromAxes. The base builds machine-Z queries,
 * approach-point shifting, rapid-move sampling and recursive segment subdivision on those two
 * methods. The retract and subdivide settings come in through the constructor, and the subclasses'
 * passes read them. A further group of static helpers and virtual defaults serves indexing, where
 * a machining plane is checked against a reference plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public class ToolRetractParams
{
    public double ApproachZAddToRecover;
    public double DetectDeg;

    public ToolRetractParams()
    {
        // XYZ's ProcessToolRetract lifts the approach point by ApproachZAddToRecover above each
        // retract target.
        ApproachZAddToRecover = 22.222;
        DetectDeg = 5;
    }
}

public class SubDivideParams
{
    /// <summary>
    /// MaxRotDeg is the largest step, in degrees, a rotary axis may make between neighbouring
    /// positions before SubDivide splits the segment. SubDivide throws once recursion reaches
    /// MaxDepth.
    /// </summary>
    public double MaxRotDeg = 3;
    public int MaxDepth = 25;

    public SubDivideParams()
    {

    }
}

/// <summary>
/// 軸位置座標計算
/// </summary>
public abstract class AxisCompute
{

    // 軸ポジ番号出力時のタグ
    public const int TAG_Retract = 100;
    protected ToolRetractParams _RetractParams;
    protected SubDivideParams _SubDivideParams;
    protected TextWriter _DebugStream;
    public const int AX_X = 0;
    public const int AX_Y = 1;
    public const int AX_Z = 2;
    public const int AX_A = 3;
    public const int AX_B = 4;
    public const int AX_C = 5;
    public const int AX_U = 6;
    public const int AX_V = 7;
    public const int AX_W = 8;

    /// <summary>
    /// Deepest recursion level reached by SubDivide. ProcessSubDivide resets it and reports it.
    /// </summary>
    protected int CheckDeepestDepth = 0;


    /// <summary>
    /// Static, so switching it on adds descriptive comments to retract positions from every
    /// calculator instance.
    /// </summary>
    public static bool EnableDebugComments = false;


    protected const double IndexOriginTol = 0.001; // 割り出し時の原点許容差 [mm]
    // 角度計算精度
    protected const double IndexRotTol = 0.0001; // 割り出し時の角度許容差 [rad] ≒0.0057度（約0.34秒）

    // 座標計算を行い、結果に追加する
    public abstract bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prev_axis);

    /// <summary>
    /// M/C上のNC値から、ワーク座標的な位置を計算にて求める
    /// 軸等で算出した位置は加工に用いた位置とは意味合いが異なる場合があるため、
    /// 実際に何処まで進む処理がなされたのかを計算にて求める。
    /// </summary>
    /// <param name="axes"></param>
    /// <returns></returns>
    public abstract Point3d WorkPointFromAxes(AxisPos axes);

    /// <summary>
    /// 全長を細かくする
    /// </summary>
    /// <param name="pvList"></param>
    /// <param name="axisPosList"></param>
    /// <returns></returns>
    public abstract void ProcessSubDivide(PVLine pvList, AxisPosList axisPosList);

    /// <summary>
    /// FeedReplaceのチェックを行う。
    /// pv座標間の距離に対し、軸位置の距離が大きい場合はAxisFeedをもちい、計算する
    /// </summary>
    /// <param name="pvList"></param>
    /// <param name="ret"></param>
    public abstract void ProcessSpeed(PVLine pvList, AxisPosList ret);

    /// <summary>
    /// 軸位置リストにツールリトラクトを行う
    /// </summary>
    /// <param name="ret"></param>
    public abstract void ProcessToolRetract(AxisPosList ret);

    /// <summary>
    /// AxisPosListの生成
    /// </summary>
    /// <param name="pvList"></param>
    /// <param name="initial"></param>
    /// <returns></returns>
    public abstract AxisPosList GenerateAxisPosList(PVLine pvList,AxisPos initial);
    
    /// <summary>
    /// DefaultAxisPosの生成
    /// </summary>
    /// <returns></returns>
    public abstract AxisPos DefaultAxisPos();
    
    /// <summary>
    /// Silent when no debug stream was given.
    /// </summary>
    protected void Debug(string msg)
    {
        if (_DebugStream != null)
        {
            _DebugStream.WriteLine(msg);
        }
    }
    
    // アプローチ後の上空退避を発生させるか
    public bool SkipApproachRetract { get;  set;} = false;
    
    // ワークから少し離した点まで工具を移動させるか
    public bool SkipExitRetract { get;  set;} = false;
    
    // 軸位置リストに追加する、ツールリトラクト時の上空高さ（シャトル機はオフセット考慮）
    public double RetractZAbsPos { get;  set;} = 0;

    /// <summary>
    /// Used as an angle in radians, but the BF6 code also uses it as a bound on dot products of
    /// unit vectors. For small angles the two agree, since sin θ ≈ θ.
    /// </summary>
    public static double NC_Tolerance
    {
        get => IndexRotTol;
    }


    /// <summary>
    /// 軸位置座標計算の基底クラス
    /// </summary>
    /// <param name="debugStream">デバッグ情報出力先</param>
    public AxisCompute(System.IO.TextWriter debugStream, ToolRetractParams retractParams = null, SubDivideParams subDivideParams = null)
    {
        // Either parameter object may be null. The XYZ passes then skip retract or subdivision
        // entirely, and CreateForIndexing builds calculators that way.
        _DebugStream = debugStream;
        _RetractParams = retractParams;
        _SubDivideParams = subDivideParams;
    }

    public double CalcMachineZ(PV3 pv)
    {
        // A fresh default position serves as both result and previous position, so the answer does
        // not depend on earlier points. DoCalc's return value is ignored.
        AxisPos a = DefaultAxisPos();
        AxisPos b = DefaultAxisPos();
        DoCalc(pv, a, b);
        return a.Pos[2];
    }

    /// <summary>
    /// 「PVの切込み点」から「ツール軸方向」にCalcMachineZで算出されるMCのZ座標値がtargetMachineZになるよう
    /// 切込み点を移動させた位置を返す。
    /// ドリルのAxisPos算出位置は、工具先端の0.5ミリ上なので、増し減しさせます。
    /// </summary>
    /// <param name="cutPv"></param>
    /// <param name="cutPt"></param>
    /// <param name="targetMachineZ"></param>
    /// <returns></returns>
    public virtual Point3d RetractPointToMachineZ(PV3 cutPv, Point3d cutPt, double targetMachineZ)
    {
        PV3 r = new PV3(cutPv);
        r.Pt = cutPt;
        // Models machine Z as linear in an offset along ToolAxis: it samples the cut point and one
        // ToolAxis step further. ToolAxis is not unitized, but both the step and the scale use the
        // same vector.
        double baseZ = CalcMachineZ(r);

        PV3 r2 = new PV3(cutPv);
        r2.Pt = cutPt + cutPv.ToolAxis;
        double tiltedZ = CalcMachineZ(r2);
        double fix = tiltedZ - baseZ;

        // A tool axis that does not change machine Z cannot reach the target, so the cut point is
        // returned unchanged.
        if (Math.Abs(fix) < 0.000000001) return cutPt;

        // Example: base Z 10 and tilted Z 9.3 give fix −0.7. For a target of 50, scale is 40 /
        // −0.7 ≈ −57.1, so the point moves against ToolAxis.
        var scale = (targetMachineZ- baseZ) / fix;
        
        Point3d cutPtToApproach = cutPt + cutPv.ToolAxis * scale;
        
        return cutPtToApproach;
    }

    /// <summary>
    /// 2つのPV3 pvの間を同時軸補間したときに工具ホルダ先端等が通る軌跡をポリラインで得る。
    /// PVListで指定されたG0点の間における、加工干渉チェックポイントとして用いるため、
    /// 位置だけでわからぬ軸については同時補間にて計算している
    /// </summary>
    /// <returns></returns>
    public Polyline SampleRapidWorkPolyline(PV3 a, PV3 b, double maxRotDeg, AxisPos seedPrev = null)
    {
        // 補間比率 t=0 の軸位置
        var axisA = DefaultAxisPos();
        // Passing axisA as the previous position for B lets DoCalc keep B's orientation continuous
        // with A's.
        DoCalc(a, axisA, seedPrev ?? DefaultAxisPos());

        // 補間比率 t=1 の軸位置（始点側軸位置を seedPrev として渡し、姿勢を連続させる）
        var axisB = DefaultAxisPos();
        DoCalc(b, axisB, axisA);

        int nAx = axisA.AxisCount;

        // A→B 間で実働している回転軸の最大変位量
        double rotSpan = 0.0;
        // Only rotary slots A to W that this position actually has are measured.
        for (int k = AX_A; k <= AX_W && k < nAx; k++)
            rotSpan = Math.Max(rotSpan, Math.Abs(axisB.Pos[k] - axisA.Pos[k]));

        // 最大変位量が「1区画あたり maxRotDeg 度以下」になる最小区間数
        int intervals = 1;
        // Example: a 10-degree span with maxRotDeg 3 gives ceil(3.33) = 4 intervals and 5 points.
        // The count is capped at 720, and a maxRotDeg of 0 or less keeps a single straight
        // segment.
        if (maxRotDeg > 0 && rotSpan > maxRotDeg)
            intervals = Math.Min(720, (int)Math.Ceiling(rotSpan / maxRotDeg));

        var polyline = new Polyline(intervals + 1);
        for (int step = 0; step <= intervals; step++)
        {
            double ratio = (double)step / intervals;
            if (step == 0)
            {
                // The ends use the exact input points. Interior points interpolate every axis,
                // linear ones included, and map back through WorkPointFromAxes, so they follow the
                // machine's simultaneous move rather than a straight line.
                polyline.Add(a.Pt);
            }
            else if (step == intervals)
            {
                polyline.Add(b.Pt);
            }
            else
            {
                var axisLerp = DefaultAxisPos();
                for (int k = 0; k < nAx; k++)
                    axisLerp.Pos[k] = axisA.Pos[k] + (axisB.Pos[k] - axisA.Pos[k]) * ratio;
                polyline.Add(WorkPointFromAxes(axisLerp));
            }
        }

        return polyline;
    }


    /// <summary>
    /// 視見角度が大きくて必要な場合
    /// 座標系が１軸だけでは済まされないので、３軸の同時補間
    /// </summary>
    /// <param name="pvList"></param>
    /// <param name="axisPosList"></param>
    /// <param name="index"></param>
    /// <param name="depth"></param>
    /// <returns>挿入した数</returns>
    public int SubDivide(PVLine pvList, AxisPosList axisPosList, int index, int depth)
    {

        // Reads _SubDivideParams directly, and index must be at least 1 because the segment is
        // index−1 to index.
        if (_SubDivideParams.MaxDepth <= depth)
            throw new Exception("SubDivide Error MAX_DEPTH <= depth ");
        
        /*  0    1    2    3    4    5    6             10    
         * [0]->[1]->[2]->[3]->[4]->[5]->[6]->[  [9]->[4a]->[10] ]   
         */

        if (depth > CheckDeepestDepth) CheckDeepestDepth = depth;
        
        AxisPos curAxis = axisPosList[index];
        AxisPos prevAxis = axisPosList[index - 1];
        PV3 curPv = pvList.Points[index];
        PV3 prevPv = pvList.Points[index - 1];

        int axisCount = curAxis.AxisCount;

        // 各軸の移動量の絶対値を算出する
        double[] movements = new double[axisCount];
        for (int i = 0; i < axisCount; i++)
        {
            movements[i] = Math.Abs(curAxis.Pos[i] - prevAxis.Pos[i]);
        }

        int maxMovAxis = -1;
        // Chooses the first rotary axis in A-to-W order whose step exceeds MaxRotDeg, not the one
        // that moves most.
        for (int i = AX_A; i <= AX_W; i++)
        {
            if (i < axisCount)
            {
                if (movements[i] > _SubDivideParams.MaxRotDeg)
                {
                    maxMovAxis = i;
                    break;
                }
            }
        }

        double pvDistance = curPv.Pt.DistanceTo(prevPv.Pt);

        // Coincident points, within IndexRotTol used here as a distance, cannot be split, and a
        // segment with no over-limit axis needs no split.
        if (pvDistance <= IndexRotTol || maxMovAxis == -1)
        {
            // 挿入は行わない
            return 0;
        }
        // 直線移動分を二分割となるように座標を次に挿入
        PV3 newPv = PV3.Interpolate(prevPv, curPv, 0.5);

        AxisPos temp_pos = new AxisPos(curAxis);
        // The midpoint is computed from prevAxis, starting from a copy of the current position, so
        // any axes DoCalc leaves alone keep their current values.
        DoCalc(newPv, temp_pos, prevAxis);
        
        // 一つ前との角度が３クラス以外で小さくなっていれば、
        double maxAxisMoveAfter = Math.Abs(temp_pos.Pos[maxMovAxis] - prevAxis.Pos[maxMovAxis]);
        // A split must shrink the chosen axis's step by more than 0.002. Otherwise the midpoint is
        // discarded, which also stops recursion on segments where halving does not help.
        if (maxAxisMoveAfter >= movements[maxMovAxis] - 0.002)
        {
            // 効果がないので、この処理では挿入は行わないようにする
            return 0;
        }

        temp_pos.Comment = temp_pos.Comment + $"_sd{depth}"; // わからぬようにトークンを足す
        // Inserting at index puts the midpoint before the current point in both lists, keeping
        // them aligned. The first recursive call handles prev→mid, and the second handles
        // mid→current, shifted by what the first inserted.
        axisPosList.Insert(index, temp_pos);
        pvList.Points.Insert(index, newPv);
        int before =  SubDivide(pvList,  axisPosList, index , depth + 1);
        int after = SubDivide(pvList, axisPosList,index + before + 1, depth + 1);

        // Example: an A move of 8 degrees with MaxRotDeg 3 splits into two 4-degree halves, and
        // each half splits again. That gives 1+1+1 = 3 inserts and four 2-degree steps.
        return 1 + before + after;
    }


    public virtual bool TryComputeIndexAxes(Rhino.Geometry.Plane qa, Rhino.Geometry.Plane pa,
        out List<(string axis, double value)> axes, out string error)
    {
        // Default for machines without rotary axes: always fails, with an empty list and a
        // message.
        axes = new List<(string, double)>();
        error = "この機械には回転軸がないため、A軸割り出し出力はできません。";
        return false;
    }

    /// <summary>
    /// 面法線割り出しドリル用: 任意の単位法線 normalWorld を工具軸(z)に持つ
    /// 論理加工平面 pa と、QaからpaへのNC割り出し軸値 axes を返す。
    /// リニア軸を含まない機械(軸なし/XYZA/XYZB)で実装する。
    /// </summary>
    public virtual bool TryBuildIndexedPlaneForNormal(Rhino.Geometry.Plane qa, Rhino.Geometry.Vector3d normalWorld,
        out Rhino.Geometry.Plane pa, out List<(string axis, double value)> axes, out string error)
    {
        // Default: fails with Plane.Unset, which subclasses that can index override.
        pa = Rhino.Geometry.Plane.Unset;
        axes = new List<(string, double)>();
        error = "この機械には回転軸がないため、面法線割り出しドリルはできません。";
        return false;
    }

    /// <summary>
    /// 割り出し回転軸用に、並進(0)+回転3軸の計算クラスを返す
    /// QaからPaへの計算なので、計算の方向はワーク座標。
    /// 既存の機上のAxisPosの計算とは逆方向なので別クラスとなっている。
    /// </summary>
    /// <param name="axis"></param>
    /// <returns></returns>
    public static AxisCompute CreateForIndexing(MachineAxis axis) => axis switch
    {
        MachineAxis.XYZA => new AxisCompute_XYZA(null, null, null),
        MachineAxis.XYZB => new AxisCompute_XYZB(null, null, null),
        MachineAxis.XYZAC => new AxisCompute_XYZAC(null, false, null, null),
        _ => new AxisCompute_XYZ(null, null, null)
    };

    // Qa座標系へのベクトル変換（Qaフレームの直交基底に展開する）
    protected static Vector3d ToQaFrame(Plane qa, Vector3d v)
    {
        // Expresses v in qa's frame as dot products with each unitized axis.
        Vector3d ux = qa.XAxis, uy = qa.YAxis, uz = qa.ZAxis;
        ux.Unitize();
        uy.Unitize();
        uz.Unitize();
        return new Vector3d(v * ux, v * uy, v * uz);
    }

    // Qa基準に「Qaワールドでexを向くX軸、Qaワールドでeyを向くY軸」を持つ平面を生成する
    protected static Plane BuildPlaneFromQaFrameAxes(Plane qa, Vector3d exQ, Vector3d eyQ)
    {
        Vector3d ux = qa.XAxis, uy = qa.YAxis, uz = qa.ZAxis;
        ux.Unitize();
        uy.Unitize();
        uz.Unitize();
        // Expands frame components back into world directions with the unitized qa axes, which is
        // the reverse of ToQaFrame.
        Vector3d exWorld = exQ.X * ux + exQ.Y * uy + exQ.Z * uz;
        Vector3d eyWorld = eyQ.X * ux + eyQ.Y * uy + eyQ.Z * uz;
        return new Plane(qa.Origin, exWorld, eyWorld); // ZAxis = cross(exQ,eyQ)
    }

    // 割り出しは原点一致（＝回転中心一致）が前提
    protected static bool CheckIndexSameOrigin(Rhino.Geometry.Plane qa, Rhino.Geometry.Plane pa, out string error)
    {
        error = null;
        if (!qa.IsValid) { error = "基準平面(Qa)が無効です。"; return false; }
        if (!pa.IsValid) { error = "加工平面(Pa)が無効です。"; return false; }
        // Indexing only rotates about the shared origin. Example: origins 0.002 mm apart exceed
        // IndexOriginTol (0.001 mm) and fail.
        double d = qa.Origin.DistanceTo(pa.Origin);
        if (d > IndexOriginTol)
        {
            error = $"基準平面(Qa)と加工平面(Pa)の原点が一致しません（距離 {d:F3}mm）。" +
                    "A軸割り出しでは原点を一致させてください。";
            return false;
        }
        return true;
    }

    // paの各軸をQaのフレームで分解したex,ey,ezを求める
    protected static void PaAxesInQaFrame(Plane qa, Plane pa, out Vector3d ex, out Vector3d ey, out Vector3d ez)
    {
        Vector3d ux = pa.XAxis,  uy = pa.YAxis,  uz = pa.ZAxis;   ux.Unitize(); uy.Unitize(); uz.Unitize();
        Vector3d rx = qa.XAxis,  ry = qa.YAxis,  rz = qa.ZAxis;   rx.Unitize(); ry.Unitize(); rz.Unitize();
        // Each pa axis becomes its three components along qa's unitized axes.
        ex = new Vector3d(ux * rx, ux * ry, ux * rz);
        ey = new Vector3d(uy * rx, uy * ry, uy * rz);
        ez = new Vector3d(uz * rx, uz * ry, uz * rz);
    }

    // “実際に平面が向いている方向” rx,ry,rz が ex,ey,ez の成立条件
    // （=GenerateIndexedPlane の変換モデルと整合する）であることを確認する
    protected static bool VerifyIndexOrientation(
        Vector3d ex, Vector3d ey, Vector3d ez,
        Vector3d rx, Vector3d ry, Vector3d rz,
        string axisDesc, out string error)
    {
        error = null;
        // IndexRotTol is applied to the length of each difference between unit vectors, which for
        // small errors is about the angle in radians.
        if ((ex - rx).Length > IndexRotTol || (ey - ry).Length > IndexRotTol || (ez - rz).Length > IndexRotTol)
        {
            error = $"加工平面(Pa)は基準平面(Qa)を{axisDesc}で割り出した姿勢ではありません。" +
                    "（XYZが一致しないため割り出しできません）";
            return false;
        }
        return true;
    }
    
    // 工具TCP・姿勢ヒント（6軸ロボットで上書き）
    public virtual void ApplyToolTcp(ToolData2? tool) { }

    public virtual (Vector3d XRefVector, double RAngleDeg) ResolveEffectiveToolPose(PVLine pvList, int pointIndex)
        => (pointIndex >= 0 && pointIndex < pvList.Points.Count ? pvList.Points[pointIndex].Tangent : Vector3d.XAxis, 0);

    public virtual (Vector3d XWorldDir, ToolXRefMode Mode) GetDefaultXRefContext() => (Vector3d.XAxis, ToolXRefMode.Tangent);

    /// <summary>
    /// Order matches the AX_ index constants, so Pos[AX_U] is named "U".
    /// </summary>
    public static readonly string[] AxisName =
        { "X", "Y", "Z", "A", "B", "C", "U", "V", "W"};
    
}
