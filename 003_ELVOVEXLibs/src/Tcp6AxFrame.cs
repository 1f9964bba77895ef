using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// PV3 から 6 軸機械 TCP フレームの Plane と、TCP 平面から目標平面への剛体 Transform を算出する。
    /// 法線 = 工具軸（TCP+Z）、tangent を XY に射影して TCP+X とし、TCP+Y = TCP+Z × TCP+X。
    /// </summary>
    public static class Tcp6AxFrame
    {
        /// <summary>
        /// PV3 から TCP の目標平面と、tcpPlane からそこへの Transform を算出する。
        /// </summary>
        /// <param name="pv">プロファイルベクトル（Pt, ToolAxis, Tangent）</param>
        /// <param name="xRefVector">X方向の基準ベクトル。法線方向成分を除去して投影に使用する。uv=(0,1) の周方向接線を渡すことでねじれを防ぐ</param>
        /// <param name="tcpPlane">現在の TCP 平面（全回転角0°の状態で取得）</param>
        /// <param name="workPlane">目標 TCP 平面</param>
        /// <param name="T">tcpPlane を workPlane へ写す剛体 Transform</param>
        public static void BuildWorkPlaneAndToolPose(PV3 pv, Vector3d xRefVector, Plane tcpPlane, out Plane workPlane, out Transform T)
        {
            workPlane = BuildWorkPlane(pv, xRefVector);
            T = Transform.PlaneToPlane(tcpPlane, workPlane);
        }

        /// <summary>
        /// PV3 から 6 軸機械の TCP 目標平面（世界座標系）を算出する。
        /// TCP+Z = 工具軸（法線）, TCP+X = xRefVector を法線方向投影, TCP+Y = TCP+Z × TCP+X。
        /// 原点は PV3.Pt。
        /// </summary>
        /// <param name="pv">プロファイルベクトル（Pt, ToolAxis, Tangent）</param>
        /// <param name="xRefVector">X方向の基準ベクトル。法線方向成分を除去して投影に使用する。uv=(0,1) の周方向接線を渡すことでねじれを防ぐ</param>
        public static Plane BuildWorkPlane(PV3 pv, Vector3d xRefVector)
        {
            Vector3d zAxis = pv.ToolAxis;
            // A zero tool axis falls back to world Z so the plane never gets NaN axes.
            if (!zAxis.Unitize())
                zAxis = Vector3d.ZAxis;

            // This removes the component along the axis. For example, xRef (1,0,1) with axis
            // (0,0,1) gives (1,0,0).
            Vector3d xAxis = xRefVector - (xRefVector * zAxis) * zAxis;
            if (!xAxis.Unitize())
            {
                xAxis = pv.Tangent - (pv.Tangent * zAxis) * zAxis;
                if (!xAxis.Unitize())
                {
                    // z×X is zero only when the axis is parallel to world X, and in that case z×Y
                    // cannot be zero.
                    xAxis = Vector3d.CrossProduct(zAxis, Vector3d.XAxis);
                    if (!xAxis.Unitize())
                        xAxis = Vector3d.CrossProduct(zAxis, Vector3d.YAxis);
                    xAxis.Unitize();
                }
            }

            // A unit z and a unit x orthogonal to it give a unit y, and the plane normal x×y then
            // equals the tool axis.
            Vector3d yAxis = Vector3d.CrossProduct(zAxis, xAxis);
            return new Plane(pv.Pt, xAxis, yAxis);
        }
    }
}
