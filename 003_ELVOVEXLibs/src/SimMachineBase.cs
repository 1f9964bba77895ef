/*
 * Drives a Rhino model of a machine tool from the simulator's current state by moving block
 * instances in the active document. Subclasses implement SimulateCurrent, which reads axis
 * positions through GetCadPos, poses each axis part and then hands the spindle and table
 * transforms to SimulateATC and SimulateAPC. Those two read the tasks active in GSim.Current to
 * animate the tool changer and pallet changer, using fixed geometry built on first use. Every
 * placement goes through TransformInstanceId, which sets an absolute transform, so parts can be
 * posed in any order and reset to identity when animation is switched off.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public abstract class SimMachineBase
    {
        bool _AnimationEnable = false;
        /// <summary>
        /// Setting the same value again does nothing; only a real change runs
        /// AnimationEnabledChanged, which touches the document.
        /// </summary>
        public bool AnimationEnable
        {
            get => _AnimationEnable;
            set
            {
                if (_AnimationEnable != value)
                {
                    _AnimationEnable = value;
                    AnimationEnabledChanged();
                }
            }
        }
        public RhinoViewport TrackingViewport { get; set; }

        /// <summary>
        /// Supplies the instance GUIDs for axes, work, tools, ATC and APC; the animation methods
        /// index its lists directly, and ResetAnimationInstancePosition requires it to be set.
        /// </summary>
        public BlockNameManager BlockManager { get; set; } = null;

        /// <summary>工具データ（TCP 計算用）</summary>
        public ToolData2List Tools { get; set; } = null;
        /// <summary>現在のツール座標系（TCP 平面, World）</summary>
        public Plane CurrentToolFrame { get; protected set; } = Plane.WorldXY;

        // ATC/APC 定数は static 準備フェーズで構築できないため
        // 最初の ATC/APC シミュレーション呼び出し時に lazy 初期化する。
        bool _atcApcParamsInited = false;

        /// <summary>
        /// Pivot of the tool carousel, 320 along Y, which is the offset of 100 plus the radius of
        /// 220.
        /// </summary>
        protected Point3d ATC_AxisCenter;                 // ATCの中心位置
        /// <summary>
        /// Indexed by pod number 1 to 9, and entry 0 is never filled; each entry is a pure
        /// translation to a pod on the 220 radius circle around ATC_AxisCenter at height 242.
        /// </summary>
        protected Transform[] xAtcToolPod;                // ATC工具の加工位置での姿勢（キ素材座標系）
        protected Point3d APC_ArmCenter;                  // APCアームの中心位置
        protected Point3d APC_PalletCenter;               // パレットの中心位置
        /// <summary>
        /// Indexed by pallet slot 1 to 6, and entry 0 is never filled.
        /// </summary>
        protected Transform[] xApcWorkPod;                // パレットのワークの加工位置での姿勢（キ素材座標系）
        /// <summary>
        /// Two carrying positions, one at each end of the APC arm.
        /// </summary>
        protected Transform[] xApcArmPod;                 // パレットアームの位置での姿勢（キ素材座標系）

        /// <summary>
        /// Resolves to whichever Rhino document is active at the moment of access.
        /// </summary>
        internal RhinoDoc Doc => RhinoDoc.ActiveDoc;

        /// <summary>
        /// Assigning false equals the default, so the change callback does not fire and the
        /// constructor never touches the document.
        /// </summary>
        public SimMachineBase()
        {
            AnimationEnable = false;
        }

        /// <summary>ATC/APC 中心軸の初期化を遅延実行する。</summary>
        private void EnsureAtcApcParams()
        {
            // Runs once per instance; the ATC and APC tables are built together on the first ATC
            // or APC call.
            if (_atcApcParamsInited) return;
            InitAtcParams();
            InitApcParams();
            _atcApcParamsInited = true;
        }

        private void InitAtcParams()
        {
            const double AtcAxisRadius = 220;         // ATCのコマの回転半径
            const double AtcAxisOffsetY = 100;
            const double AtcAxisOffsetZ = 242;
            ATC_AxisCenter = new Point3d(0, AtcAxisOffsetY + AtcAxisRadius, 0);
            xAtcToolPod = new Transform[10];
            for (int i = 1; i < xAtcToolPod.Length; i++)
            {
                // Pod i sits at PodAngleRad(i) on the circle: pod 1 at 10 degrees lands at about
                // (216.7, 358.2, 242), pod 9 at 170 degrees at about (-216.7, 358.2, 242).
                double rx = Math.Cos(PodAngleRad(i)) * AtcAxisRadius;
                double ry = Math.Sin(PodAngleRad(i)) * AtcAxisRadius + AtcAxisOffsetY + AtcAxisRadius;
                xAtcToolPod[i] = Transform.Translation(rx, ry, AtcAxisOffsetZ);
            }
        }

        private void InitApcParams()
        {
            APC_ArmCenter = new Point3d(0, -280, 0);
            APC_PalletCenter = new Point3d(0, -615, 0);
            xApcWorkPod = new Transform[7];
            Transform xPalletAxisOfs = Transform.Translation(0, -(210 + 610), 0);  // パレットの中心から、ワーク１の位置までのオフセット
            for (int i = 1; i <= 6; i++)
            {
                // Slots are 60 degrees apart starting at 180, so slot 1 is at 180 and slot 6 at
                // 480, which is 120 degrees around the pallet center.
                double angle = RhinoMath.ToRadians(180 + (i - 1) * 60);
                Transform xPalletRot = Transform.Rotation(angle, new Vector3d(0, 0, 1), APC_PalletCenter);
                // Rhino applies the right-hand transform first, so the offset comes before the
                // turn about the pallet center: for slot 1 the origin goes to (0, -820, 0), then
                // turns 180 degrees about (0, -615, 0) to (0, -410, 0).
                xApcWorkPod[i] = xPalletRot * xPalletAxisOfs;
            }
            xApcArmPod = new Transform[2];
            // Arm end 0 is offset (0, -150, -100) and turned -90 degrees about the arm center; end
            // 1 is that pose turned a further 180 degrees, the opposite end.
            xApcArmPod[0] = Transform.Rotation(RhinoMath.ToRadians(-90), new Vector3d(0, 0, 1), APC_ArmCenter) * Transform.Translation(0, -150, -100);
            xApcArmPod[1] = Transform.Rotation(RhinoMath.ToRadians(180), new Vector3d(0, 0, 1), APC_ArmCenter) * xApcArmPod[0];
        }

        protected void SimulateATC(SimGCode GSim, Transform spindleToolTransform)
        {
            // Does nothing without a block manager or a main ATC instance.
            if (BlockManager == null)
                return;
            EnsureAtcApcParams();
            var atcMainGuid = BlockManager.Atc.Items[0].BlockGuid;
            if (atcMainGuid == Guid.Empty)
                return;

            GCodeTimeManagement cur = GSim.Current;
            // Falls back to PreModalBlock when the current index is outside SimBlocks, for example
            // before CreateSimBlocks has run.
            GCodeBlockSim curBlock = (GSim.SimBlocks != null && cur.ExecBlockIndex >= 0 && cur.ExecBlockIndex < GSim.SimBlocks.Count)
                ? GSim.SimBlocks[cur.ExecBlockIndex]
                : GSim.PreModalBlock;
            if (curBlock == null)
                return;
            double slide_mm = 0;
            double rotate_deg = 0;
            // Slide and rotation stay 0 when no matching task is active; if several are active,
            // the last one in TaskInstances wins.
            for (int i = 0; i < cur.TaskInstances.Count; i++)
            {
                var index = cur.TaskInstances[i];

                {
                    if (GSim.Tasks[index] is Task_AtcSlide slideTask)
                        slide_mm = slideTask.GetMovingPos(cur.TotalSec, out bool overflow);
                }

                {
                    if (GSim.Tasks[index] is Task_AtcRotate rotateTask)
                        rotate_deg = rotateTask.GetMovingPos(cur.TotalSec, out bool overflow);
                }
            }

            // Negated so positive task degrees turn the carousel clockwise as seen from +Z.
            double rz = -rotate_deg * Math.PI / 180;
            Transform xRot = Transform.Rotation(rz, new Vector3d(0, 0, 1), ATC_AxisCenter);
            Transform xToolRot = Transform.Translation(0, slide_mm, 0);
            // Rotation first, then the slide along world Y, so the slide moves the whole carousel
            // the same way at any angle.
            Transform xAtcAll = xToolRot * xRot;

            TransformInstanceId(atcMainGuid, xAtcAll);

            // Lift of the tool in the spindle above the spindle transform, read from the machine
            // table with 120 as the default.
            double sel_tool_offset_z = GSim.Machine.SimTable.GetValueByName("ATC.SelToolOfsZ", 120);
            // Tool 0 is skipped and tool i is placed in pod i, so tool indices have to stay within
            // the pod table of 1 to 9.
            for (int i = 1; i < BlockManager.Tool.Count; i++)
            {
                Guid toolGuid = BlockManager.Tool.Items[i].BlockGuid;
                if (toolGuid == Guid.Empty)
                    continue;
                // The tool matching the current T code rides on the spindle transform instead of
                // sitting in its pod.
                if (curBlock.TCode == i)
                {
                    Transform xTool = spindleToolTransform * Transform.Translation(0, 0, sel_tool_offset_z);
                    TransformInstanceId(toolGuid, xTool);
                }
                else
                {
                    TransformInstanceId(toolGuid, xAtcAll * xAtcToolPod[i]);
                }
            }
        }

        protected void SimulateAPC(SimGCode GSim, Transform spindleWorkTransform)
        {
            if (BlockManager == null)
                return;
            EnsureAtcApcParams();
            Guid apcArmMainGuid = BlockManager.Apc.Items[0].BlockGuid;
            Guid apcWorkConvGuid = BlockManager.Apc.Items[1].BlockGuid;

            // Stops only when both the arm and the conveyor instances are missing; each one is
            // posed separately below if present.
            if (apcArmMainGuid == Guid.Empty && apcWorkConvGuid == Guid.Empty)
                return;

            GCodeTimeManagement cur = GSim.Current;
            GCodeBlockSim curBlock = (GSim.SimBlocks != null && cur.ExecBlockIndex >= 0 && cur.ExecBlockIndex < GSim.SimBlocks.Count)
                ? GSim.SimBlocks[cur.ExecBlockIndex]
                : GSim.PreModalBlock;
            if (curBlock == null)
                return;

            //シミュレーションデータの取得
            int[] palletCodes = curBlock.I_VAR;
            double deg_ApcArmRotate = 0;
            double mm_ApcArmZ = 0;
            double deg_ApcPaletRotate = 0;
            bool is_carry_mode = false;
            // The last active task of each kind wins; a running carry task only switches the mode,
            // and its motion value is not read.
            for (int i = 0; i < cur.TaskInstances.Count; i++)
            {
                var index = cur.TaskInstances[i];

                {
                    if (GSim.Tasks[index] is Task_ApcArmRotate task)
                    {
                        deg_ApcArmRotate = task.GetMovingPos(cur.TotalSec, out bool overflow);
                        continue;
                    }
                }

                {
                    if (GSim.Tasks[index] is Task_ApcArmZ task)
                    {
                        mm_ApcArmZ = task.GetMovingPos(cur.TotalSec, out bool overflow);
                        continue;
                    }
                }

                {
                    if (GSim.Tasks[index] is Task_ApcPaletRotate task)
                    {
                        deg_ApcPaletRotate = task.GetMovingPos(cur.TotalSec, out bool overflow);
                        continue;
                    }
                }

                {
                    if (GSim.Tasks[index] is Task_ApcArm_Carry task)
                    {
                        is_carry_mode = true;
                        continue;
                    }
                }
            }

            //アームの位置を計算
            double rz2 = RhinoMath.ToRadians(deg_ApcArmRotate);
            double rz3 = -RhinoMath.ToRadians(deg_ApcPaletRotate);

            Transform xApcArmRot = Transform.Rotation(rz2, new Vector3d(0, 0, 1), APC_ArmCenter);
            Transform xApcArmOfsZ = Transform.Translation(0, 0, mm_ApcArmZ);
            // Arm motion: turn about the arm center, then lift in Z.
            Transform xApcArm = xApcArmOfsZ * xApcArmRot;
            Transform xApcWorkConv = Transform.Rotation(rz3, new Vector3d(0, 0, 1), APC_PalletCenter);

            if (apcArmMainGuid != Guid.Empty)
                TransformInstanceId(apcArmMainGuid, xApcArm);
            if (apcWorkConvGuid != Guid.Empty)
                TransformInstanceId(apcWorkConvGuid, xApcWorkConv);


            // Work instances 1 to 7 are hidden first so only pallets named in I_VAR appear below;
            // instance 0 is not touched here because the machine classes pose it as the table
            // work.
            Guid[] WorkPodGuid = new Guid[8];
            for (int j = 1; j <= 7; j++)
            {
                WorkPodGuid[j] = BlockManager.Work.Items[j].BlockGuid;
                InstanceId_Visible(WorkPodGuid[j], false);
            }
            // Slots 2 to 6 sit on the conveyor. Outside a carry, slot 1 stays on the conveyor and
            // slot 0 follows the table transform; during a carry, slots 0 and 1 follow the two arm
            // ends.
            for (int j = 0; j < 7; j++)
            {
                int palletNo = palletCodes[j];
                Guid palletGuid = BlockManager.Work.Items[palletNo].BlockGuid;
                if (palletGuid == Guid.Empty)
                    continue;

                InstanceId_Visible(palletGuid, true);

                if (j >= 2)
                {
                    TransformInstanceId(palletGuid, xApcWorkConv * xApcWorkPod[j]);
                }
                else
                {
                    if (is_carry_mode)
                    {
                        TransformInstanceId(palletGuid, xApcArm * xApcArmPod[j]);
                    }
                    else
                    {
                        if (j == 1)
                            TransformInstanceId(palletGuid, xApcWorkConv * xApcWorkPod[j]);
                        else
                            TransformInstanceId(palletGuid, spindleWorkTransform);
                    }
                }
            }
        }

        //アニメーションの有効フラグが切り替わった時の処理
        public bool AnimationEnabledChanged()
        {
            // Turning animation off returns every instance to its untransformed placement; any
            // exception, such as one from a missing block manager, is logged and returned as false
            // instead of thrown.
            try
            {
                if (AnimationEnable == true)
                {
                    //シミュレーションを開始する時の処理
                    AnimationEnable = true;
                }
                else
                {
                    //シミュレーション中の部品を初期位置に戻す
                    ResetAnimationInstancePosition();
                    AnimationEnable = false;
                }

                Doc.Views.Redraw();

                return true;
            }
            catch (Exception e)
            {
                RhUtils.DebugStr("Exception:" + e + ":" + e.StackTrace);
                return false;
            }
        }

        /// <summary>現在のアニメーション位置（ツール先端の機械座標）を返す。</summary>
        protected double[] GetCadPos(SimGCode GSim)
        {
            // Subtracts the machine's standard base offset axis by axis, and axes without an
            // offset keep their raw value; raw X 350 with offset 100 gives 250.
            double[] raw = GSim.Current.CurrentPos.Pos;
            double[] offs = GetStdPoseOffset(GSim);
            var result = new double[raw.Length];
            for (int i = 0; i < raw.Length; i++)
            {
                double o = i < offs.Length ? offs[i] : 0.0;
                result[i] = raw[i] - o;
            }
            return result;
        }

        // Std ポジションから機械中心へのオフセット配列。
        // 出所は MachineData.WorkOffsetTable.GetStdBase(AxisCount)。
        private static double[] GetStdPoseOffset(SimGCode GSim)
        {
            // With no machine there is no offset, so raw positions pass through unchanged.
            var machine = GSim?.Machine;
            if (machine == null) return Array.Empty<double>();
            return machine.WorkOffsetTable.GetStdBase(machine.AxisCount);
        }

        /// <summary>
        /// 機械の部品（BlockName）を初期位置に戻す
        /// </summary>
        public void ResetAnimationInstancePosition()
        {
            // Passing identity through TransformInstanceId puts each instance back where it sits
            // with no transform.
            var instances = BlockManager.GetAllInstances();
            for (int i = 0; i < instances.Count; i++)
            {
                var name = instances[i];
                TransformInstanceId(name.BlockGuid, Transform.Identity);
            }
        }

        // 指定されたブロックインスタンスの変換を指定値に設定する
        public void TransformInstanceId(Guid id, Transform newXform)
        {
            // Ids that are unknown or not block instances are ignored.
            var obj = Doc.Objects.Find(id);
            if (obj is InstanceObject iObj)
            {
                Transform curXform = iObj.InstanceXform;
                if (curXform.TryGetInverse(out Transform tf_inv))
                {
                    // Undoing the current transform before applying the target makes newXform
                    // absolute rather than cumulative: current X 5 to target X 8 is applied as a
                    // step of X 3. Instances whose transform has no inverse are left as they are.
                    var tf_new = newXform * tf_inv;

                    Doc.Objects.Transform(iObj, tf_new, true);
                }
            }
        }

        // 指定されたブロックインスタンスを可視設定
        public void InstanceId_Visible(Guid id, bool Visible)
        {
            var obj = Doc.Objects.Find(id);
            if (obj is InstanceObject iObj)
            {
                // Changes the visibility in the object's attributes and writes them back; ids that
                // are not instances are ignored.
                var attr = iObj.Attributes;
                attr.Visible = Visible;
                Doc.Objects.ModifyAttributes(iObj, attr, true);
            }
        }

        internal static double PodAngleRad(int podNo)
        {
            // Pods are 20 degrees apart starting at 10: pod 1 is at 10 degrees, pod 5 at 90 and
            // pod 9 at 170.
            int angle = 10 + (podNo - 1) * 20;
            return RhinoMath.ToRadians(angle);
        }




        /// <summary>
        /// Called after Current has been updated; each implementation shown returns at once while
        /// AnimationEnable is false and ends with a view redraw.
        /// </summary>
        public abstract void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking);
    }
}
