/*
 * Simulates an M300 pallet-change step by inserting extra simulated blocks between prev and
 * current and scheduling arm and pallet tasks against them. CalcBetweenBlockSim builds a chain of
 * blocks (Z up, Y front, two waits, Y return), creating each one from the block before it.
 * Alongside these blocks it builds a chain of tasks, mostly started at the previous task's EndSec.
 * Finally it copies the return block's position, I_VAR and total time into current.
 */
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// APC ステップ制御ブロック (M300)
    /// </summary>
    public class TaskDef_M300_APC_STEP : TaskDef_Base
    {
        public override string TaskStartCode()
        {
            return "M300";
        }

        public override string TaskEndCode()
        {
            return "";
        }

        public TaskDef_M300_APC_STEP()
        {
        }

        public override void CalcBetweenBlockSim(GCodeBlockSim current , GCodeBlockSim prev, MachineData machine)
        {

            // New lists on each call, so blocks and tasks from an earlier call are not kept in
            // these properties.
            PreInsertBlocks = new List<GCodeBlockSim>();
            AdditionalTasks = new List<TaskDef_Base>();
            // Example: when current has MCodePValue -1 and prev has 3, I_VAR[0] becomes 4;
            // otherwise current's own P value is used.
            if (current.MCodePValue == -1)
                current.I_VAR[0] = prev.MCodePValue + 1;
            else
                current.I_VAR[0] = current.MCodePValue;
            // Fixed targets, written into ToPos index 2 for the ZUP block and index 1 for the YFR
            // block.
            double armZudPos = 122;
            double armYFrontPos = 150;
            // Only this first inserted block carries current's GLineIndex; the later inserted
            // blocks pass -1.
            GCodeBlockSim zup = new GCodeBlockSim(prev ,"(M300-ZUP)", 0 , current.GLineIndex );
            zup.ToPos.Pos[2] = armZudPos;
            zup.CalcLinearMove_Distance_Duration(machine);
            InsertBlock_AdjustDuration(zup, prev);

            GCodeBlockSim yfr = new GCodeBlockSim(zup, "(M300-YFR)" , 0, -1);
            yfr.ToPos.Pos[1] = armYFrontPos;
            yfr.CalcLinearMove_Distance_Duration(machine);
            InsertBlock_AdjustDuration(yfr, zup);

            // Arm Z UP DOWN

            //Waiting ..
            GCodeBlockSim wait_1 = new GCodeBlockSim(yfr, "(M300-WAIT:ARM1)" , -1 , -1);
            InsertBlock_AdjustDuration(wait_1, yfr);


            Task_ApcArmZ arz100 = new Task_ApcArmZ(100, "APC-ARM Z100");
            // Each arm task starts at the EndSec of the task before it; yfr.TotalSec starts the
            // chain.
            AddTask_ExtendBlockDuration(arz100,  yfr.TotalSec ,wait_1);
            Task_ApcArmRotate arr90 = new Task_ApcArmRotate(90, "APC-ARM R90");
            AddTask_ExtendBlockDuration(arr90, arz100.EndSec, wait_1, arz100);

            Task_ApcArm_Carry apc = new Task_ApcArm_Carry();
            // The carry task starts with arr90's end, and its end time is overwritten below.
            AddTask_ExtendBlockDuration(apc, arr90.EndSec);

            Task_ApcArmZ arz150 = new Task_ApcArmZ(150, "APC-ARM Z150");
            AddTask_ExtendBlockDuration(arz150, arr90.EndSec, wait_1, arr90);

            Task_ApcArmRotate arr270 = new Task_ApcArmRotate(270, "APC-ARM R270");
            AddTask_ExtendBlockDuration(arr270, arz150.EndSec, wait_1, arz150);


            Task_ApcArmZ arz100_2 = new Task_ApcArmZ(100, "APC-ARM Z100_2");
            AddTask_ExtendBlockDuration(arz100_2, arr270.EndSec, wait_1, arr270);
            // Stretches the carry task over the Z150, R270 and Z100_2 steps. Example: if it starts
            // at 5 s and arz100_2 ends at 12 s, DurationSec becomes 7 s.
            apc.EndSec = arz100_2.EndSec;
            apc.DurationSec = apc.EndSec - apc.StartSec;





            //wait step 2
            GCodeBlockSim wait_2 = new GCodeBlockSim(wait_1, "(M300-WAIT:ARM2)", -1, -1);
            // Zeroed before insertion, so any time on wait_2 comes from the tasks attached to it.
            wait_2.DurationSec = 0;
            InsertBlock_AdjustDuration(wait_2, wait_1);
            // Swaps slots 0 and 1 relative to wait_1: if wait_1 holds [0]=4 and [1]=7, wait_2
            // holds [0]=7 and [1]=4.
            wait_2.I_VAR[1] = wait_1.I_VAR[0];
            wait_2.I_VAR[0] = wait_1.I_VAR[1];


            Task_ApcArmRotate arr_180 = new Task_ApcArmRotate(180,"APC-ARM R180");
            AddTask_ExtendBlockDuration(arr_180, arz100_2.EndSec , wait_2, arz100_2);

            //Origin位置に戻すことで、対象パレットが、pp回転するように制御
            Task_ApcArmRotate.ArmDeg = 0.0; 
            Task_ApcArmZ arz0 = new Task_ApcArmZ(0, "APC-ARM Z0");
            // arz0 and apcPalet both start when arr_180 ends and are then passed together to
            // ConvergeTasks_SetDuration.
            AddTask_ExtendBlockDuration(arz0, arr_180.EndSec);

        
            Task_ApcPaletRotate apcPalet = new Task_ApcPaletRotate();
            AddTask_ExtendBlockDuration(apcPalet, arr_180.EndSec);

            TaskDef_Base.ConvergeTasks_SetDuration(new TaskDef_Base[] { apcPalet, arz0 } , new GCodeBlockSim[] { wait_2 }, arr_180);

                //YNに戻る
                GCodeBlockSim yrtn = new GCodeBlockSim(wait_2, "(M300-Y-RTN)" , 0 , -1);
            // The return move takes Y back to prev's position, so the step ends at the Y it
            // started from.
            yrtn.ToPos.Pos[1] = prev.ToPos.Pos[1];
            yrtn.CalcLinearMove_Distance_Duration(machine);
            // Rotates I_VAR slots 1 to 6 left by one: if wait_2 holds a,b,c,d,e,f in slots 1 to 6,
            // yrtn gets b,c,d,e,f,a. This needs I_VAR to have at least seven entries.
            for( int i=1;i<6;i++)
            {
                yrtn.I_VAR[i] = wait_2.I_VAR[i+1];
            }

            yrtn.I_VAR[6] = wait_2.I_VAR[1];
            InsertBlock_AdjustDuration(yrtn, wait_2);



            //自ブロックに情報コピー
            current.FromPos.CopyFrom(yrtn.ToPos);
            current.ToPos.CopyFrom(yrtn.ToPos);
            current.I_VAR_CopyFrom(yrtn.I_VAR);
            // current keeps a fixed 0.3 s duration, while its TotalSec is taken from the end of
            // the inserted sequence.
            current.DurationSec = 0.3;
            current.TotalSec = yrtn.TotalSec;
        }

        public override TaskDef_Base CreateTaskInstance()
        {
            return new TaskDef_M300_APC_STEP();
        }

    }
}
