/*
 * Holds one point of a path as a mutable record of Rhino points and vectors, an integer code, a
 * speed, segment and cumulative lengths, a flag and a memo, and writes the record out as one
 * comma-separated line.
 */
using System.Globalization;
using Rhino;
using Rhino.Geometry;

public class TModelPathPoint
{
    // フィールド
    public Point3d Pp { get; set; }
    public Vector3d Pv { get; set; }
    public Vector3d Pa { get; set; }
    public Vector3d Pc { get; set; }
    public Point3d Kp { get; set; }
    public Vector3d Kc { get; set; }
    public int Cd { get; set; }
    public double Speed { get; set; }
    public double DLen { get; set; }  // 距離
    public double TLen { get; set; }  // 累積距離
    public short NFlg { get; set; }   // 法線フラグ
    public string SMemo { get; set; } // メモ

    // 初期化メソッド
    public TModelPathPoint()
    {
    }
    // Override ToString to mimic the Pascal ToStr function
    public override string ToString()
    {
        // Speed uses four decimals under the invariant culture, so the separator is always a
        // period; the memo is wrapped in double quotes.
        return $"{Pp},{Pv},{Pa},{Pc},{Kp},{Kc},{Cd},{Speed.ToString("F4", CultureInfo.InvariantCulture)},\"{SMemo}\"";
    }

    public void Init()
    {
    }
}
