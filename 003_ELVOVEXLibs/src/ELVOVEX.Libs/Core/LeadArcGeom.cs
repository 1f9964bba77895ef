using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// リードアーク生成のための純粋に幾何数学的なヘルパークラス。
    /// UIやドキュメント構造に依存しない。
    /// </summary>
    public static class LeadArcGeom
    {
        /// <summary>
        /// 終点を始点を通る法線平面へ投影し、その平面上の円弧を生成する。
        /// </summary>
        /// <param name="startPt">始点座標</param>
        /// <param name="startTangent">始点における接線方向</param>
        /// <param name="rawEndPt">法線平面への投影前の生の終点座標</param>
        /// <param name="normal">投影を行うべき平面の法線ベクトル</param>
        /// <param name="projectTangent">true の場合、接線も法線平面へ投影する</param>
        /// <param name="endPt">[出力] 投影後の最終終点座標</param>
        /// <param name="arc">[出力] 生成された円弧</param>
        /// <returns>円弧が有効な場合のみ true、それ以外は false</returns>
        public static bool BuildLeadArc(Point3d startPt, Vector3d startTangent, Point3d rawEndPt, Vector3d normal, bool projectTangent, out Point3d endPt, out Arc arc)
        {
            Vector3d nUnit = normal;
            // A zero-length normal cannot be unitized. The arc is then built to the raw end point
            // with no projection, and endPt is returned unchanged.
            if (!nUnit.Unitize())
            {
                // 平面が異常である場合は投影を行わないフェイルセーフ ガード。
                endPt = rawEndPt;
                arc = new Arc(startPt, startTangent, rawEndPt);
                return arc.IsValid;
            }

            // This is the signed distance along nUnit from the raw end to the plane through
            // startPt. Example: start Z=0, raw end Z=5 and normal +Z give -5, so endPt lands at
            // Z=0.
            double distantOffset = Vector3d.Multiply(new Vector3d(startPt - rawEndPt), nUnit);
            endPt = rawEndPt + Vector3d.Multiply(distantOffset, nUnit); // 強制投影終点

            Vector3d tUnit = startTangent;
            if (projectTangent)
            {
                // This removes the normal component so the tangent lies in the plane. If the
                // tangent is parallel to the normal, the result cannot be unitized and the
                // original tangent is kept.
                Vector3d projTangent = startTangent - Vector3d.Multiply(startTangent, nUnit) * nUnit;
                if (projTangent.Unitize())
                {
                    tUnit = projTangent;
                }
            }

            arc = new Arc(startPt, tUnit, endPt);
            return arc.IsValid;
        }

        /// <summary>
        /// anchor から outward 方向に radius 離れた点を中心とし、angleDeg だけ回る円弧を構築する。
        /// isLeadIn=true の場合、outward 側に角度オフセットから始まり anchor で終わる sweep を生成。
        /// isLeadIn=false の場合、anchor から始まり outward 側の角度オフセットで終わる sweep を生成。
        /// axisOut = tangent × outward を円平面法線として回転軸に利用する。
        /// </summary>
        public static bool BuildRadiusAngleLeadArc(
            Point3d anchor, Vector3d tangent, Vector3d outward,
            double radius, double angleDeg, bool isLeadIn,
            out Arc arc)
        {
            arc = default;
            // A zero, negative or near-zero radius or angle yields no arc. angleDeg is in degrees.
            if (radius <= 1e-6 || angleDeg <= 1e-6) return false;
            Vector3d tUnit = tangent, oUnit = outward;
            if (!tUnit.Unitize() || !oUnit.Unitize()) return false;
            Vector3d axisOut = Vector3d.CrossProduct(tUnit, oUnit);
            if (!axisOut.Unitize()) return false;  // tangent ∥ outward → 幾何的に不定

            double sweepRad = Rhino.RhinoMath.ToRadians(angleDeg);
            // The center sits radius along outward from anchor, so startRadial is -radius * oUnit.
            Point3d center = anchor + radius * oUnit;
            Vector3d startRadial = anchor - center;  // center → anchor（長さ radius）

            Point3d startPt, endPt;
            Vector3d startTan;
            if (isLeadIn)
            {
                // lead-in: outward-angle から anchor への sweep
                double inSweep = -sweepRad;
                Vector3d outStart = startRadial;
                // Rotating the anchor radial backwards by the sweep gives the start point, so the
                // arc finishes exactly at anchor.
                outStart.Rotate(inSweep, axisOut);
                startPt = center + outStart;
                endPt = anchor;
                // 開始接線 = axisOut × 開始半径ベクトル
                startTan = Vector3d.CrossProduct(axisOut, outStart);
                if (!startTan.Unitize()) startTan = tUnit;  // neutral fallback
                arc = new Arc(startPt, startTan, endPt);
            }
            else
            {
                // lead-out: anchor から outward-angle への sweep
                double outSweep = sweepRad;
                Vector3d outEnd = startRadial;
                outEnd.Rotate(outSweep, axisOut);
                startPt = anchor;
                endPt = center + outEnd;
                // 開始接線 = axisOut × startRadial（at anchor）
                startTan = Vector3d.CrossProduct(axisOut, startRadial);
                if (!startTan.Unitize()) startTan = tUnit;  // neutral fallback
                arc = new Arc(startPt, startTan, endPt);
            }
            return arc.IsValid;
        }
    }
}
