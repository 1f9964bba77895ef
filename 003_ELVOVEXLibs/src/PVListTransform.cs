using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
  /// <summary>
  /// PVList / PV3 に剛体変換を適用する純粋幾何ヘルパ。
  /// 方針: ToolLoc は不変とし、
  ///       変換対象は Pt / Tangent / ToolAxis の 3 量のみ。
  /// </summary>
  public static class PVListTransform
  {
    /// <summary>剛体変換の健全性判定結果。</summary>
    public enum RigidResult
    {
      /// <summary>回転のみの剛体変換。</summary>
      Rigid,
      /// <summary>鏡映を含む変換。</summary>
      Reflection,
      /// <summary>非剛体 (直交性または回転行列でない等)。</summary>
      NotRigid
    }

    /// <summary>
    /// Transform が剛体変換かを判定する。
    /// 左上 3x3 回転部が直交単位 (誤差 tol) であり、かつ最下行が (0,0,0,1) であることを要する。
    /// 鏡映を含む場合は回転のみと戻り値で区別できるようにする。
    /// </summary>
    /// <param name="t">判定対象の変換。</param>
    /// <param name="tol">数値判定の許容誤差。</param>
    /// <returns>判定結果。</returns>
    public static RigidResult CheckRigid(Transform t, double tol = 1e-6)
    {
      // These are the columns of the 3x3 part; an orthonormal matrix has orthonormal columns
      // exactly when its rows are, so checking columns is enough.
      Vector3d r0 = new Vector3d(t.M00, t.M10, t.M20);
      Vector3d r1 = new Vector3d(t.M01, t.M11, t.M21);
      Vector3d r2 = new Vector3d(t.M02, t.M12, t.M22);

      if (Math.Abs(r0.Length - 1.0) > tol ||
          Math.Abs(r1.Length - 1.0) > tol ||
          Math.Abs(r2.Length - 1.0) > tol)
      {
        return RigidResult.NotRigid;
      }
      if (Math.Abs(r0 * r1) > tol ||
          Math.Abs(r1 * r2) > tol ||
          Math.Abs(r0 * r2) > tol)
      {
        return RigidResult.NotRigid;
      }
      // Translation (M03, M13, M23) is not checked, so any offset passes; only a projective bottom
      // row is rejected.
      if (Math.Abs(t.M30) > tol || Math.Abs(t.M31) > tol || Math.Abs(t.M32) > tol ||
          Math.Abs(t.M33 - 1.0) > tol)
      {
        return RigidResult.NotRigid;
      }

      // Scalar triple product equals the determinant; with orthonormal columns it is ±1, so the
      // sign alone separates rotation from reflection.
      double det = r0 * Vector3d.CrossProduct(r1, r2);
      return det < 0 ? RigidResult.Reflection : RigidResult.Rigid;
    }

    /// <summary>
    /// 回転のみ適用し正規化 (Unitize 相当)。
    /// 量が既に単位ベクトルでも安全。
    /// </summary>
    /// <param name="v">回転対象のベクトル。</param>
    /// <param name="t">適用する変換。</param>
    /// <returns>回転・正規化後のベクトル。</returns>
    public static Vector3d RotateUnit(Vector3d v, Transform t)
    {
      // Vector transform ignores the translation column, so only rotation and reflection act on v.
      v.Transform(t);
      v.Unitize();
      return v;
    }

    /// <summary>
    /// PV3 1 点に剛体変換を適用した新しい PV3 を返す。
    /// Pt は点変換、Tangent / ToolAxis は回転のみ。
    /// ToolLoc / Comment は再計算せず透過。
    /// </summary>
    /// <param name="src">変換元の点。</param>
    /// <param name="t">適用する変換。</param>
    /// <returns>変換後の新しい点。</returns>
    public static PV3 ApplyRigid(PV3 src, Transform t)
    {
      Point3d pt = src.Pt; pt.Transform(t);
      Vector3d tangent = RotateUnit(src.Tangent, t);
      Vector3d toolAxis = RotateUnit(src.ToolAxis, t);
      // ToolLoc is passed as zero and then overwritten with the source value, so it is neither
      // rotated nor translated.
      var dstPv = new PV3(pt, tangent, toolAxis, Vector3d.Zero, src.Comment ?? "");
      dstPv.ToolLoc = src.ToolLoc;

      return dstPv;
    }

    /// <summary>
    /// PVLine 全点に剛体変換を適用し、新しい PVLine を返す。
    /// ヒントはそのまま引き継ぐ。
    /// </summary>
    /// <param name="src">変換元の連続点。</param>
    /// <param name="t">適用する変換。</param>
    /// <returns>変換後の新しい連続点。</returns>
    public static PVLine ApplyRigid(PVLine src, Transform t)
    {
      PVLine dst = new PVLine();
      dst.ListType = src.ListType;
      dst.IsReturnPath = src.IsReturnPath;
      dst.IsZLayerStart = src.IsZLayerStart;
      dst.IsZLayerEnd = src.IsZLayerEnd;
      dst.NoExitRetract = src.NoExitRetract;
      dst.NoApproachRetract = src.NoApproachRetract;

      foreach (PV3 P in src.Points)
        dst.Points.Add(ApplyRigid(P, t));

      if (src.Hints != null && src.Hints.Count > 0)
        dst.Hints.AddRange(src.Hints);   // ヒントは参照をそのまま共有

      return dst;
    }
  }
}
