/*
 * Describes a BF6 machine's table rotation about world Z and its buff contact angle and radius. It
 * turns these into Rhino transforms and into the vector from the buff center to the contact point.
 * BfRotation stores the U/V/W angles, and ToDegrees converts them in place.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

/// <summary>BF6軸のU/V/W回転角（ctorはラジアン、ToDegrees後は度）</summary>
public class BfRotation
{
    public double U;
    public double V;
    public double W;

    public BfRotation(double u, double v, double w)
    {
        U = u;
        V = v;
        W = w;
    }

    public BfRotation Clone() => new BfRotation(U, V, W);

    public void ToDegrees()
    {
        U = RhinoMath.ToDegrees(U);
        V = RhinoMath.ToDegrees(V);
        W = RhinoMath.ToDegrees(W);
    }

    public override string ToString() => $"U={U:F3},V={V:F3},W={W:F3}";
}

/// <summary>
/// BF6軸のアライメント: テーブルのワールドZ回り角度と、バフ（半径BuffRadius）のR接触角。
/// テーブル座標での接触フレームは X=バフ方向, Z=法線, Y=バフ回転軸。
/// </summary>
public class AlignBF6Ax
{
    public double TableZAngle_InDeg;
    public double BuffRAngle_InDeg;
    public double BuffRadius;

    /// <summary>ワールド → テーブル座標（ワールドZ回りに TableZAngle 回転）</summary>
    public Transform TransformToTable() =>
        Transform.Rotation(RhinoMath.ToRadians(TableZAngle_InDeg), Vector3d.ZAxis, Point3d.Origin);

    /// <summary>テーブル → ワールド座標</summary>
    public Transform TransformToWorld() =>
        Transform.Rotation(-RhinoMath.ToRadians(TableZAngle_InDeg), Vector3d.ZAxis, Point3d.Origin);

    /// <summary>接触フレームをバフ回転軸(Y)回りにR接触角だけ回す回転のみの変換</summary>
    public Transform FwdRotation() =>
        Transform.Rotation(RhinoMath.ToRadians(BuffRAngle_InDeg), Vector3d.YAxis, Point3d.Origin);

    /// <summary>
    /// バフ中心から接触点へのベクトル（ワールド座標）。R接触角0で真下(-Z)、R=0なら零ベクトル。
    /// </summary>
    public Vector3d GetVector_BuffR()
    {
        double a = RhinoMath.ToRadians(BuffRAngle_InDeg);
        // This is the contact vector in table coordinates, swinging in the XZ plane. A radius of
        // 10 at 0° gives (0,0,-10), and at 90° gives (10,0,0).
        Vector3d v = new Vector3d(BuffRadius * System.Math.Sin(a), 0, -BuffRadius * System.Math.Cos(a));
        // The vector is then rotated about world Z by minus the table angle, which is what
        // TransformToWorld does.
        v.Transform(TransformToWorld());
        return v;
    }
}
