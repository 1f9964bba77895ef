/*
 * Projects a world-space surface normal onto the directions a machine's tool axis can reach,
 * measures how far it had to be turned, and reports the largest such correction.
 * TryGetProjectionParams supplies the axis type, the WorldXY reference plane and the allowed
 * deviation from the current machine and path. ProjectNormal is then called per point, and
 * IsDeviationExceeded checks each result. ReportDeviationSummary prints the maximum correction.
 */
using Rhino;
using Rhino.Geometry;
using ELVOVEX.Libs;
using static ELVOVEX.Libs.RhUtils;

namespace IxneRa
{
    /// <summary>工具軸射影の基準平面・許容偏角の解決と報告を集約</summary>
    internal static class AxisNormalHelper
    {
        /// <summary>
        /// Tolerance added to the allowed angle so that a normal right at the limit is not rejected
        /// by rounding; with 30° allowed, 30.0005° passes and 30.002° fails.
        /// </summary>
        internal const double NormalDeviationEpsilonDeg = 0.001;

        internal static bool IsDeviationExceeded(double deviationDeg, double maxAllowedDeg)
            => deviationDeg > maxAllowedDeg + NormalDeviationEpsilonDeg;

        /// <summary>
        /// 単一点用の工具軸射影ヘルパー（法線方向の偏角を算出）。
        /// </summary>
        internal static Vector3d ProjectNormal(Vector3d worldNormal, MachineAxis? machineAxis, Plane refPlane, out double deviationDeg)
        {
            deviationDeg = 0;
            // For no axis, None or XYZ, the normal is returned unchanged with a deviation of 0.
            if (!machineAxis.HasValue || machineAxis == MachineAxis.XYZ || machineAxis == MachineAxis.None)
                return worldNormal; // 他マシン(押し出し・全方向等): 射影なし

            var worldToLocal = CPlaneTransform.GetWorldToLocalTransform(refPlane);
            var localNormal = worldNormal;
            localNormal.Transform(worldToLocal);

            bool wasDegenerate = false;
            switch (machineAxis)
            {
                case MachineAxis.XYZ: // ローカルZ軸に固定
                    localNormal = new Vector3d(0, 0, 1);
                    wasDegenerate = true;
                    break;
                case MachineAxis.XYZB: // ZX平面への射影（Y=0）
                    localNormal.Y = 0;
                    break;
                case MachineAxis.XYZA: // YZ平面への射影（X=0）
                    localNormal.X = 0;
                    break;
            }

            // Dropping a component can leave a zero vector, e.g. local (0,1,0) under XYZB becomes
            // (0,0,0). It then falls back to local Z, and the reported deviation stays 0.
            if (!localNormal.Unitize())
            {
                DebugStr("AxisNormalHelper.ProjectNormal: 縮退した法線を検出。ローカルZ軸にフォールバックします。");
                localNormal = new Vector3d(0, 0, 1);
                wasDegenerate = true;
            }

            var localToWorld = CPlaneTransform.GetLocalToWorldTransform(refPlane);
            localNormal.Transform(localToWorld);

            // Angle between the original and the projected normal; under XYZB a unit normal along
            // (1,1,0) projects to (1,0,0), giving 45°.
            if (!wasDegenerate)
                deviationDeg = Rhino.RhinoMath.ToDegrees(Vector3d.VectorAngle(worldNormal, localNormal));

            return localNormal;
        }

        internal static void ReportDeviationSummary(string label, double maxAppliedDeg, double maxAllowedDeg)
        {
            string allowedText = $"{maxAllowedDeg:F1}°";
            RhinoApp.WriteLine($"{label}: 工具軸の最大矯正角 = {maxAppliedDeg:F1}°（許容: {allowedText}）");
        }

        /// <summary>
        /// 工具軸射影に必要な情報を一括取得する。
        /// - Plane: WorldXY固定
        /// - MachineAxis: 現在のマシン設定から取得
        /// - MaxDev: 現在の加工データから取得
        /// </summary>
        internal static bool TryGetProjectionParams(RhinoDoc doc, out MachineAxis? machineAxis, out Plane refPlane, out double maxDeviationDeg)
        {
            var machine = IxneRaPlugin.Instance.CamProperty.Machines.GetCurrentItem();
            var path = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            machineAxis = machine?.MachineAxis;
            // Without a current path the allowed deviation is 0, so any correction beyond the
            // 0.001° epsilon fails the check.
            maxDeviationDeg = path?.MaxNormalDeviationDeg ?? 0;
            refPlane = Plane.WorldXY;
            DebugStr($"AxisNormalHelper: RefPlane=WorldXY(固定), MachineAxis={machineAxis}, MaxDev={maxDeviationDeg}°");
            return true;
        }
    }
}
