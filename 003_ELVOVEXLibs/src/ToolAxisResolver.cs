/*
 * Turns a raw tool-axis normal into one the machine's rotary configuration can reach.
 * ProjectNormal moves the normal into the local frame of refPlane, drops the component the axis
 * setup cannot produce, unitizes it, returns it to world space and reports the angle lost. The two
 * Try methods project the raw normal and check the result against rotary limits through
 * TryCheckWithinRotaryLimits. When automatic reversal is on and that check fails, they repeat the
 * process with the negated raw normal. They differ only in whether the projected or the raw vector
 * is handed back.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// 工具軸法線を機械軸構成の回転制約へ射影し、回転軸可動域に応じて反転要否を判定する。
    /// </summary>
    public static class ToolAxisResolver
    {
        /// <summary>法線投影誤差を吸収する丸め込み境界値（度）。</summary>
        public const double NormalDeviationEpsilonDeg = 0.001;

        /// <summary>
        /// 法線投影時の最大偏差判定。誤差範囲内のズレは許容する。
        /// </summary>
        public static bool IsDeviationExceeded(double deviationDeg, double maxAllowedDeg)
            => deviationDeg > maxAllowedDeg + NormalDeviationEpsilonDeg;

        /// <summary>
        /// 法線を指定された machineAxis の幾何学的な回転制約に射影する。
        /// </summary>
        public static Vector3d ProjectNormal(Vector3d worldNormal, MachineAxis machineAxis, Plane refPlane, out double deviationDeg)
        {
            deviationDeg = 0.0;
            // When machineAxis.Is6DoF() is true, the normal is returned unchanged with zero
            // deviation.
            if (machineAxis.Is6DoF())
                return worldNormal;

            Transform w2l = CPlaneTransform.GetWorldToLocalTransform(refPlane);
            Vector3d local = worldNormal;
            local.Transform(w2l);

            bool unconstrained = false;
            switch (machineAxis)
            {
                // XYZ ignores the input direction and always yields the local Z axis of refPlane;
                // because it is flagged unconstrained, deviationDeg stays 0 for it.
                case MachineAxis.XYZ:
                    local = new Vector3d(0, 0, 1);
                    unconstrained = true;
                    break;
                // Zeroing local X keeps the normal in the local YZ plane: local (0.6, 0, 0.8)
                // becomes (0, 0, 1) after unitizing, a deviation of about 36.87°. XYZB does the
                // same in the XZ plane, and any other value keeps all three components.
                case MachineAxis.XYZA:
                    local.X = 0;
                    break;
                case MachineAxis.XYZB:
                    local.Y = 0;
                    break;
            }

            // Unitize fails on a zero-length result, for example XYZA with a normal along local X;
            // the fallback is local Z, with no deviation measured.
            if (!local.Unitize())
            {
                RhUtils.DebugStr($"ToolAxisResolver.ProjectNormal: 縮退した法線を検出。ローカルZ軸にフォールバックします。");
                local = new Vector3d(0, 0, 1);
                unconstrained = true;
            }

            Transform l2w = CPlaneTransform.GetLocalToWorldTransform(refPlane);
            local.Transform(l2w);

            if (!unconstrained)
            {
                deviationDeg = RhinoMath.ToDegrees(Vector3d.VectorAngle(worldNormal, local));
            }

            return local;
        }

        /// <summary>
        /// ToolAxis の解決: XYZ系の射影 ＋ 可動域逸脱時のみ反転。
        /// 反転は autoReverseToolAxis が true かつ回転軸可動域を逸脱する場合のみ行う。
        /// </summary>
        public static bool TryResolveToolAxisNormal(
            Vector3d rawNormal,
            bool autoReverseToolAxis,
            MachineAxis machineAxis,
            MachineData2 machine,
            Plane refPlane,
            out Vector3d resolvedNormal,
            out double deviationDeg,
            out string error)
        {
            error = null;
            resolvedNormal = ProjectNormal(rawNormal, machineAxis, refPlane, out deviationDeg);

            // Without automatic reversal or machine data, the projected normal is accepted without
            // any limit check.
            if (!autoReverseToolAxis || machine == null)
                return true;

            // A false result means that no axis angles or no axis limits were available, which is
            // treated as a pass.
            if (!TryCheckWithinRotaryLimits(resolvedNormal, machineAxis, machine, out bool withinLimits))
                return true;

            if (withinLimits)
                return true;

            // The raw normal is negated before projecting again, so the candidate goes through the
            // same projection and deviation measurement as the original.
            Vector3d rawMinus = -rawNormal;
            Vector3d candidate = ProjectNormal(rawMinus, machineAxis, refPlane, out double devCandidate);
            // If the reversed candidate cannot be checked, it is adopted anyway, since the
            // original was already known to be out of range.
            if (!TryCheckWithinRotaryLimits(candidate, machineAxis, machine, out bool candidateOk))
            {
                resolvedNormal = candidate;
                deviationDeg = devCandidate;
                return true;
            }

            if (candidateOk)
            {
                resolvedNormal = candidate;
                deviationDeg = devCandidate;
                return true;
            }

            // On failure, resolvedNormal and deviationDeg still hold the first, non-reversed
            // projection.
            error = "工具軸方向が機械の回転軸可動域を超えています（反転しても解消しません）。";
            return false;
        }

        /// <summary>
        /// TryResolveToolAxisNormal の可動域逸脱検査のみを行い、反転要否を返す。
        /// 検査は射影後の法線で行うが、返す reverseCorrectedNormal は射影前の生の法線（または その反転）。
        /// </summary>
        public static bool TryResolveReverseOnly(
            Vector3d rawNormal,
            bool autoReverseToolAxis,
            MachineAxis machineAxis,
            MachineData2 machine,
            Plane refPlane,
            out Vector3d reverseCorrectedNormal,
            out bool wasReversed,
            out string error)
        {
            error = null;
            wasReversed = false;
            reverseCorrectedNormal = rawNormal;

            if (!autoReverseToolAxis || machine == null)
                return true;

            // The projection is used only for the limit check; its deviation is discarded, and the
            // returned vector stays the raw normal or its negation.
            Vector3d projectedRaw = ProjectNormal(rawNormal, machineAxis, refPlane, out _);
            if (!TryCheckWithinRotaryLimits(projectedRaw, machineAxis, machine, out bool withinLimitsRaw))
                return true;

            if (withinLimitsRaw)
                return true;

            Vector3d rawMinus = -rawNormal;
            Vector3d candidate = ProjectNormal(rawMinus, machineAxis, refPlane, out _);
            if (!TryCheckWithinRotaryLimits(candidate, machineAxis, machine, out bool candidateOk))
            {
                reverseCorrectedNormal = rawMinus;
                wasReversed = true;
                return true;
            }

            if (candidateOk)
            {
                reverseCorrectedNormal = rawMinus;
                wasReversed = true;
                return true;
            }

            error = "工具軸方向が機械の回転軸可動域を超えています（反転しても解消しません）。";
            return false;
        }

        private static bool TryCheckWithinRotaryLimits(Vector3d resolvedNormal, MachineAxis machineAxis, MachineData2 machine, out bool withinLimits)
        {
            withinLimits = true;
            var axisAngleForCheck = RotaryAxisReachability.ComputeAxisAngles(
                machineAxis,
                resolvedNormal.X,
                resolvedNormal.Y,
                resolvedNormal.Z,
                machine.AxisConfig.InvAxisA,
                machine.AxisConfig.InvAxisB,
                machine.AxisConfig.InvAxisC);
            // An empty angle array means no check was possible; withinLimits stays true and false
            // is returned.
            if (axisAngleForCheck.Length == 0)
                return false;

            // The callback sets anyLimitFound when the machine defines a limit for at least one
            // queried axis. The method returns that flag, so when no limits are configured,
            // callers ignore withinLimits.
            bool anyLimitFound = false;
            withinLimits = RotaryAxisReachability.IsWithinLimits(axisAngleForCheck, axisName =>
            {
                bool exists = machine.TryGetRotaryAxisLimitDeg(axisName, out double lowerDeg, out double upperDeg);
                if (exists)
                    anyLimitFound = true;
                return (exists, lowerDeg, upperDeg);
            }, out _, out _, out _, out _);

            return anyLimitFound;
        }
    }
}
