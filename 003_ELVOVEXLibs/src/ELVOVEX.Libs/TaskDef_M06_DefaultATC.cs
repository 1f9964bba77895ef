/*
 * Arm-style automatic tool change, built from timed ATC tasks and inserted G-code blocks.
 * Task_AtcSlide moves the arm straight forward or back, Task_AtcRotate turns the magazine between
 * pot angles, and TaskDef_M06_ArmStyleATC strings them together with inserted Z moves, X moves and
 * waits. Each task or block starts at the end time of what precedes it, and a task still running
 * lengthens the blocks and tasks beside it, so the timeline waits for the mechanism. Coordinates,
 * speeds and angles are read from the machine's SimTable by name, each call passing a fallback
 * value.
 */
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    /// <summary>スライド F/B ( X方向の移動で回転させない(0度) )</summary>
    public class Task_AtcSlide : TaskDef_Base
    {
        /// <param name="Forward">True = FWD, False = BACK</param>
        public Task_AtcSlide(bool Forward, string taskName,
                             double maxV = 500, double acc = 500, double slideDistance = 100)
        {
            TaskName = taskName;

            MoveSim = new SimMove();
            // 台形: 始点10 → 最高maxV → 終点10
            MoveSim.Init(new double[] { 10, maxV, 10 }, new double[] { acc, acc });

            // Forward goes from 0 to −slideDistance and back returns from there to 0, so a forward
            // and a back slide with the same distance cancel out.
            if (Forward)
            {
                StartPos = 0;
                EndPos = -slideDistance;
            }
            else
            {
                StartPos = -slideDistance;
                EndPos = 0;
            }

            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);
        }
    }

    /// <summary>回転Rのみ (スライドしない)</summary>
    public class Task_AtcRotate : TaskDef_Base
    {
        /// <param name="startT">開始ポット番号</param>
        /// <param name="targetT">目標ポット番号</param>
        public Task_AtcRotate(int startT, int targetT, string taskName,
                              double maxV = 300, double acc = 150,
                              double angleBase = 100, double angleStep = 20)
        {
            TaskName = taskName;

            MoveSim = new SimMove();
            // 台形: 始点50 → 最高maxV → 終点50
            MoveSim.Init(new double[] { 50, maxV, 50 }, new double[] { acc, acc });

            // ポット番号 → 角度の変換 (0=ツール取り外し/搬送位置、1以上=ポット)
            StartPos = PodToAngle(startT, angleBase, angleStep);
            EndPos= PodToAngle(targetT, angleBase, angleStep);
               

            // Turning from 0 to 140 with the defaults peaks at about 153.3 instead of 300 and
            // takes about 1.38 s.
            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);
        }

        /// <summary>
        /// Pot 0 maps to angle 0, and pot n maps to angleBase + (n − 1)·angleStep, so pot 3 with
        /// the defaults gives 100 + 2·20 = 140.
        /// </summary>
        private static double PodToAngle(int pod , double angleBase , double angleStep )
        {
            if (pod == 0)
                return 0;
            else
                return angleBase + (pod - 1) * angleStep;
        }
    }

    // ----------------------
    #region ATC_M06_Default

    public class TaskDef_M06_ArmStyleATC : TaskDef_Base
    {
        public TaskDef_M06_ArmStyleATC()
        {
        }

        public override void CalcBetweenBlockSim(GCodeBlockSim current, GCodeBlockSim prev,
                                                 MachineData machine)
        {
            // When the tool does not change, nothing is inserted or registered, and both lists
            // stay unassigned.
            if (current.TCode == prev.TCode)
                return;

            PreInsertBlocks = new List<GCodeBlockSim>();
            AdditionalTasks = new List<TaskDef_Base>();

            SimTable tab = machine.SimTable;

            // SimTableから座標・パラメータを一度だけ取得する
            double atcZpos = tab.GetValueByName("ATC.ZPos", 122.0);
            double atcXpos = tab.GetValueByName("ATC.XPos", -200.0);
            double atcZadd = tab.GetValueByName("ATC.ZAdd", 72.0);
            double waitR2 = tab.GetValueByName("ATC.WaitR2", 0.5);
            double clampFeed = tab.GetValueByName("ATC.ClampFeed", 3000.0);

            // スライド・回転の速度・加速度もSimTable経由で受ける
            double slideMaxV = tab.GetValueByName("ATC.SlideMaxV", 500.0);
            double slideAcc = tab.GetValueByName("ATC.SlideAcc", 500.0);
            double slideDist = tab.GetValueByName("ATC.SlideDistance", 100.0);
            double rotMaxV = tab.GetValueByName("ATC.RotMaxV", 300.0);
            double rotAcc = tab.GetValueByName("ATC.RotAcc", 150.0);
            double angleBase = tab.GetValueByName("ATC.AngleBase", 100.0);
            double angleStep = tab.GetValueByName("ATC.AngleStep", 20.0);

            Task_AtcRotate tAtcrotate1 = null;
            Task_AtcSlide tAtcSlideF = null;

            GCodeBlockSim prevBlock;

            //----------------------------------------------------------------
            // ATCへのAPPROACH
            if (prev.TCode > 0)
            {
                //------------------------------------------------------------
                // (M06-ZUP1) Z上昇
                GCodeBlockSim bm06Zup1 = new GCodeBlockSim(prev, "(M06-ZUP1)", 0, current.GLineIndex);
                bm06Zup1.ToPos.Pos[2] = atcZpos;
                bm06Zup1.CalcLinearMove_Distance_Duration(machine);
                InsertBlock_AdjustDuration(bm06Zup1, prev);

                //------------------------------------------------------------
                // X移動
                GCodeBlockSim bm06Xmove = new GCodeBlockSim(bm06Zup1, "(M06-X-MoveATCPos)", 0, -1);
                bm06Xmove.ToPos.Pos[0] = atcXpos;
                bm06Xmove.CalcLinearMove_Distance_Duration(machine);
                InsertBlock_AdjustDuration(bm06Xmove, bm06Zup1);

                //------------
                // ATC-ROT#1
                tAtcrotate1 = new Task_AtcRotate(
                    startT: 0, targetT: prev.TCode, "ATC-R1",
                    maxV: rotMaxV, acc: rotAcc, angleBase: angleBase, angleStep: angleStep);
                // R1 starts when the X move ends, and bm06Xmove is lengthened by R1's duration.
                AddTask_ExtendBlockDuration(tAtcrotate1, bm06Xmove.TotalSec, bm06Xmove);

                //------------
                // スライドFWD
                tAtcSlideF = new Task_AtcSlide(
                    true, "ATC-FWD",
                    maxV: slideMaxV, acc: slideAcc, slideDistance: slideDist);
                // The slide starts only after R1 ends, and both the X move block and R1 are
                // lengthened by the slide time so they stay open until it is done.
                AddTask_ExtendBlockDuration(tAtcSlideF, tAtcrotate1.EndSec, bm06Xmove, tAtcrotate1);

                //------------------------------------------------------------
                // (M06-UP2) ツールを離す位置まで上昇
                GCodeBlockSim bm06UP2 = new GCodeBlockSim(bm06Xmove, "(M06-UP2)", 0, -1);
                bm06UP2.TCode = 0;
                bm06UP2.ToPos.Pos[2] = atcZpos + atcZadd;
                bm06UP2.CalcLinearMove_Distance_Duration(machine);
                InsertBlock_AdjustDuration(bm06UP2, bm06Xmove);

                // 継続実行中のタスク分、時間延長
                TaskDef_Base.Extend_TaskDuration(bm06UP2.DurationSec, [tAtcrotate1, tAtcSlideF]);

                prevBlock = bm06UP2;
            }
            else
            {
                // T0（ツールなし）からの初回装着: Z上昇 → X移動 → FWDスライド
                // ATC ZPos+ZAdd まで上昇して回転で干渉しない高さにする
                GCodeBlockSim bm06UP0 = new GCodeBlockSim(prev, "(M06-UP T=0)", 0, current.GLineIndex);
                bm06UP0.ToPos.Pos[2] = atcZpos + atcZadd;
                bm06UP0.CalcLinearMove_Distance_Duration(machine);
                InsertBlock_AdjustDuration(bm06UP0, prev);

                GCodeBlockSim bm06XmoveT0 = new GCodeBlockSim(bm06UP0, "(M06-X-WAIT-R1)", 0, -1);
                bm06XmoveT0.ToPos.Pos[0] = atcXpos;
                bm06XmoveT0.CalcLinearMove_Distance_Duration(machine);
                InsertBlock_AdjustDuration(bm06XmoveT0, bm06UP0);

                // スライドFWD
                tAtcSlideF = new Task_AtcSlide(
                    true, "ATC-FORWARD",
                    maxV: slideMaxV, acc: slideAcc, slideDistance: slideDist);
                AddTask_ExtendBlockDuration(tAtcSlideF, bm06XmoveT0.TotalSec, bm06XmoveT0);

                prevBlock = bm06XmoveT0;
            }

            //----------------------------------------------------------------
            // ATC-ROT#2 前に WAIT
            GCodeBlockSim bm06waitR2 = new GCodeBlockSim(prevBlock, "(M06-WAIT:ATC-R2)", -1, -1);
            bm06waitR2.DurationSec = waitR2;
            InsertBlock_AdjustDuration(bm06waitR2, prevBlock);

            // WAITがある場合は、Task規則に合わせる
            if (tAtcrotate1 != null)
                TaskDef_Base.Extend_TaskDuration(bm06waitR2.DurationSec, tAtcSlideF, tAtcrotate1);
            else
                TaskDef_Base.Extend_TaskDuration(bm06waitR2.DurationSec, tAtcSlideF);

            //----------------------------------------------------------------
            // ① ATC-ROT-2 : 回転のみ、XYZは動かさない
            Task_AtcRotate tAtcRotate2 = new Task_AtcRotate(
                startT: prev.TCode, targetT: current.TCode, "ATC-R2",
                maxV: rotMaxV, acc: rotAcc, angleBase: angleBase, angleStep: angleStep);
            // R2 turns from the old pot (angle 0 when T was 0) to the new one, starting after the
            // wait; the wait block and the forward slide are lengthened by its time.
            AddTask_ExtendBlockDuration(tAtcRotate2, bm06waitR2.TotalSec, bm06waitR2, tAtcSlideF);

            //----------------------------------------------------------------
            // ② (M06-DOWN-CLAMP) ATC.ZPos まで下降
            GCodeBlockSim bm06Zup = new GCodeBlockSim(bm06waitR2, "(M06-DOWN-CLAMP)", 1, -1);
            bm06Zup.TCode = 0;
            bm06Zup.Feed = clampFeed;                                 // F3000
            bm06Zup.ToPos.Pos[2] = atcZpos;                           // ZPos
            bm06Zup.CalcLinearMove_Distance_Duration(machine);
            // The clamp move and the dock block both lengthen R2 and the forward slide, which are
            // still treated as running.
            InsertBlock_AdjustDuration(bm06Zup, bm06waitR2, tAtcRotate2, tAtcSlideF);

            // DOCK_TOOL
            GCodeBlockSim bDockTool = new GCodeBlockSim(bm06Zup, "(DOCK_TOOL)", -1, -1);

            bDockTool.TCode = current.TCode;
            bDockTool.DurationSec = machine.Duration.ATC;
            // From and to positions both equal the clamp position, so the dock block stands still
            // for machine.Duration.ATC while TCode changes to the new tool.
            bDockTool.FromPos = (AxisPos)bm06Zup.ToPos.Clone();
            bDockTool.ToPos = (AxisPos)bm06Zup.ToPos.Clone();

            InsertBlock_AdjustDuration(bDockTool, bm06Zup, tAtcRotate2, tAtcSlideF);

            //------------
            // ③ スライドBACK : ATC-FWD で引いた分戻す
            Task_AtcSlide tAtcSlideBack = new Task_AtcSlide(
                false, "(ATC SlideBack)", slideMaxV, slideAcc, slideDist);
            // The back slide returns the distance of the forward slide, starts when docking ends,
            // and lengthens the dock block and R2.
            AddTask_ExtendBlockDuration(tAtcSlideBack,bDockTool.TotalSec, bDockTool, tAtcRotate2);

            //------------------------------------------------------------
            // (M06-X-WAIT-R3)
            GCodeBlockSim bLastWait = new GCodeBlockSim(bDockTool, "(M06-X-WAIT-R3)", 0, -1);
            InsertBlock_AdjustDuration(bLastWait, bDockTool);

            //------------
            // ATC-ROT   0度に戻る
            Task_AtcRotate tAtcRotateF = new Task_AtcRotate(
                startT: current.TCode, targetT: 0, "ATC-RotateClose", rotMaxV, rotAcc, angleBase, angleStep); 
            // The closing rotation starts when the back slide ends, not when bLastWait starts, and
            // only bLastWait is lengthened by it.
            AddTask_ExtendBlockDuration(tAtcRotateF,  tAtcSlideBack.EndSec, bLastWait);


            //
            //----------------------------------------------------------------
            //
            current.FromPos.CopyFrom(bLastWait.ToPos);
            current.ToPos.CopyFrom(bLastWait.ToPos);
            current.DurationSec = 0;    // 0 : M06がバトンを受け継ぐ pre blockが生成

            current.TotalSec = bLastWait.TotalSec;
        }

        public override string TaskStartCode() => "M6";
        public override string TaskEndCode() => "";
        public override bool IsAtcToolChange => true;

        public override TaskDef_Base CreateTaskInstance()
        {
            return new TaskDef_M06_ArmStyleATC();
        }
    }

    #endregion

}
