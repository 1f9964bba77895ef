/*
 * Supports playback of the machining simulation. SimCaptureWindow turns the simulated blocks into
 * a start and end time, marked by M codes, stored in a CaptureWindow. ToolCamera places a camera
 * that looks back along a tool frame. Two 6-axis robot machines each read joint values from
 * GetCadPos, chain six joint rotations, move the link block instances to those poses and set
 * CurrentToolFrame before redrawing. SimMachineRobo6AxWork overrides the terminal step to move the
 * work block instead.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// An immutable time range in seconds. When Enabled is false, StartSec and EndSec carry no
    /// meaning.
    /// </summary>
    public readonly struct CaptureWindow
    {
        public bool Enabled { get; }
        public double StartSec { get; }
        public double EndSec { get; }

        public CaptureWindow(bool enabled, double startSec, double endSec)
        {
            Enabled = enabled;
            StartSec = startSec;
            EndSec = endSec;
        }

        /// <summary>
        /// A disabled window with zero bounds. Being a value type, each access yields a fresh copy.
        /// </summary>
        public static CaptureWindow None => new CaptureWindow(false, 0.0, 0.0);
    }

    public static class SimCaptureWindow
    {
        /// <summary>
        /// A startMCode of -1 starts at 0 seconds; any other negative value, an empty simulation or
        /// a missing start code returns None. The start is the first block with startMCode. The end
        /// is the TotalSec of the first later block with stopMCode, and otherwise the total
        /// duration. For example, a start block at 12.5 s and a stop block at 30.0 s give the
        /// window 12.5–30.0.
        /// </summary>
        public static CaptureWindow Resolve(SimGCode sim, int startMCode, int stopMCode)
        {
            if (sim?.SimBlocks == null || sim.SimBlocks.Count == 0) return CaptureWindow.None;
            if (startMCode != -1 && startMCode < 0) return CaptureWindow.None;

            int startIdx = 0;
            double startSec;

            if (startMCode == -1)
            {
                startSec = 0.0;
            }
            else
            {
                startIdx = sim.SimBlocks.FindIndex(b => b.MCode == startMCode);
                if (startIdx < 0) return CaptureWindow.None;
                startSec = sim.SimBlocks[startIdx].TotalSec;
            }

            double endSec = sim.GetTotalDurationSec();

            if (stopMCode >= 0)
            {
                // The search begins after the start block, so a stop code equal to the start code
                // finds the next occurrence. With startMCode -1, block 0 is never checked.
                for (int i = startIdx + 1; i < sim.SimBlocks.Count; i++)
                {
                    if (sim.SimBlocks[i].MCode == stopMCode)
                    {
                        endSec = sim.SimBlocks[i].TotalSec;
                        break;
                    }
                }
            }

            // Clamping keeps the window from inverting. A stop block earlier in time than the
            // start gives a zero-length window at startSec.
            if (endSec < startSec) endSec = startSec;
            return new CaptureWindow(true, startSec, endSec);
        }
    }
    public static class ToolCamera
    {
        /// <summary>
        /// The camera sits camOffsetBack along the frame's +Z axis and looks along −Z, back toward
        /// the origin, with the frame's Y as up. A frame at the world origin with Z up and an
        /// offset of 50 puts the camera at (0, 0, 50), looking down.
        /// </summary>
        public static void ComputeCamera(
            Plane frame,
            double camOffsetBack,
            out Point3d location,
            out Vector3d viewDirection,
            out Vector3d up)
        {
            viewDirection = -frame.ZAxis;
            location = frame.Origin + frame.ZAxis * camOffsetBack;
            up = frame.YAxis;
        }
    }




    /// <summary>
    /// 汎用6軸ロボット。関節値から各リンクの姿勢を計算してブロックを配置する。
    /// </summary>
    public class SimMachineRobo6Ax : SimMachineBase
    {
        /// <summary>
        /// Holds the install transform, the joint rotations and the TCP plane. Derived classes use
        /// it in ApplyTerminal.
        /// </summary>
        protected readonly Robo6AxKinematics _kin = new Robo6AxKinematics();

        /// <summary>ロボットの base_link の設置状態（World座標）</summary>
        public void SetRoboInstall(Point3d origin, Vector3d xDir, Vector3d zDir)
            => _kin.SetInstall(origin, xDir, zDir);

        /// <summary>
        /// Does nothing when animation is off. Otherwise it poses all six links and the terminal,
        /// then redraws once.
        /// </summary>
        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!AnimationEnable) return;

            // 現在値を取得する
            double[] vals = GetCadPos(GSim);
            // Entries 3 to 8 of the position array are taken as joints 1 to 6, matching axis items
            // 3 to 8 below.
            double j1 = vals[3], j2 = vals[4], j3 = vals[5];
            double j4 = vals[6], j5 = vals[7], j6 = vals[8];

            // Each Rk is the product of all earlier rotations, so link k moves with every joint
            // before it. Swapping the factors would give a wrong pose, because transforms do not
            // commute.
            Transform R1 = _kin.JointRot(0, j1);
            Transform R2 = R1 * _kin.JointRot(1, j2);
            Transform R3 = R2 * _kin.JointRot(2, j3);
            Transform R4 = R3 * _kin.JointRot(3, j4);
            Transform R5 = R4 * _kin.JointRot(4, j5);
            Transform R6 = R5 * _kin.JointRot(5, j6);

            Transform xI = _kin.InstallTransform;
            // The install transform is multiplied on the left, placing the whole chain in world
            // coordinates.
            Transform xF1 = xI * R1, xF2 = xI * R2, xF3 = xI * R3;
            Transform xF4 = xI * R4, xF5 = xI * R5;
            Transform xF6 = xI * R6;

            TransformInstanceId(BlockManager.Axis.Items[3].BlockGuid, xF1);
            TransformInstanceId(BlockManager.Axis.Items[4].BlockGuid, xF2);
            TransformInstanceId(BlockManager.Axis.Items[5].BlockGuid, xF3);
            TransformInstanceId(BlockManager.Axis.Items[6].BlockGuid, xF4);
            TransformInstanceId(BlockManager.Axis.Items[7].BlockGuid, xF5);
            TransformInstanceId(BlockManager.Axis.Items[8].BlockGuid, xF6);

            // Called after all links are moved, with the world transform of the last link. It is
            // virtual, so a subclass decides what the terminal drives.
            ApplyTerminal(xF6, GSim);

            // The view is redrawn once, after every instance transform, rather than per link.
            Doc.Views.Redraw();
        }

        /// <summary>終端の更新。ツールの TCP 平面を xForm で変換して現在のツール座標系とする。派生クラスでオーバーライドして変更する</summary>
        protected virtual void ApplyTerminal(Transform xForm_W, SimGCode GSim)
        {
            // When Tools is null, the null-conditional passes null for the tool data.
            _kin.ApplyToolTcp(Tools?.GetDataByToolNo(GSim.CurrentToolNo));
            Plane tcp = _kin.TcpPlane;
            // Plane is a struct, so transforming this local copy leaves _kin.TcpPlane in its
            // untransformed frame for the next call.
            tcp.Transform(xForm_W);
            CurrentToolFrame = tcp;
        }
    }

    /// <summary>
    /// ワーク側のロボット。ワークブロックを終端の変換で移動する。
    /// </summary>
    public class SimMachineRobo6AxWork : SimMachineRobo6Ax
    {
        /// <summary>
        /// The flange transform moves the first work block. The tool frame is taken from
        /// _kin.TcpPlane without applying xForm_W.
        /// </summary>
        protected override void ApplyTerminal(Transform xForm_W, SimGCode GSim)
        {
            TransformInstanceId(BlockManager.Work.Items[0].BlockGuid, xForm_W);
            _kin.ApplyToolTcp(Tools?.GetDataByToolNo(GSim.CurrentToolNo));
            CurrentToolFrame = _kin.TcpPlane;
        }
    }

    /// <summary>
    /// 汎用6軸ロボット（URDF）。URDFの関節情報から姿勢を計算して、各リンクのブロックを配置する。
    /// </summary>
    public class SimMachineRobo6AxURDF : SimMachineBase
    {
        /// <summary>
        /// Supplies the base frame, the per-joint rotations and the TCP plane from the data given
        /// by the setters below.
        /// </summary>
        protected readonly Robo6AxURDFKinematics _kin = new Robo6AxURDFKinematics();

        /// <summary>ロボットの base_link の設置状態（World座標）</summary>
        public void SetRoboBase(Point3d origin, Vector3d xDir, Vector3d zDir)
            => _kin.SetBaseFrame(origin, xDir, zDir);

        /// <summary>各リンクの中心と軸方向を設定</summary>
        public void SetDimensions(Point3d[] centers, Vector3d[] dirs)
            => _kin.SetDimensions(centers, dirs);

        /// <summary>各関節の上下限角度（degree）</summary>
        public void SetLimits(double[] lower, double[] upper)
            => _kin.SetLimits(lower, upper);

        /// <summary>機械側の TCP を設定。</summary>
        public void SetMachineTcp(Point3d origin, Vector3d xDir, Vector3d zDir)
            => _kin.SetMachineTcp(origin, xDir, zDir);

        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!AnimationEnable) return;

            // 現在値を取得する
            double[] vals = GetCadPos(GSim);
            double j1 = vals[3], j2 = vals[4], j3 = vals[5];
            double j4 = vals[6], j5 = vals[7], j6 = vals[8];

            // The rotations are chained cumulatively, exactly as in SimMachineRobo6Ax.
            Transform R1 = _kin.JointRot(0, j1);
            Transform R2 = R1 * _kin.JointRot(1, j2);
            Transform R3 = R2 * _kin.JointRot(2, j3);
            Transform R4 = R3 * _kin.JointRot(3, j4);
            Transform R5 = R4 * _kin.JointRot(4, j5);
            Transform R6 = R5 * _kin.JointRot(5, j6);

            Transform xB = _kin.BaseFrame;
            TransformInstanceId(BlockManager.Axis.Items[3].BlockGuid, xB * R1);
            TransformInstanceId(BlockManager.Axis.Items[4].BlockGuid, xB * R2);
            TransformInstanceId(BlockManager.Axis.Items[5].BlockGuid, xB * R3);
            TransformInstanceId(BlockManager.Axis.Items[6].BlockGuid, xB * R4);
            TransformInstanceId(BlockManager.Axis.Items[7].BlockGuid, xB * R5);
            // The last link's transform is also used to place the TCP, so the tool frame follows
            // the link-8 block exactly.
            Transform tcpXf = xB * R6;
            TransformInstanceId(BlockManager.Axis.Items[8].BlockGuid, tcpXf);

            // ツールの TCP を終端の変換で更新する
            _kin.ApplyToolTcp(Tools?.GetDataByToolNo(GSim.CurrentToolNo));
            Plane tcp = _kin.TcpPlane;
            // Only the local struct copy is transformed; the stored TCP plane stays unchanged.
            tcp.Transform(tcpXf);
            CurrentToolFrame = tcp;

            Doc.Views.Redraw();
        }
    }
}
