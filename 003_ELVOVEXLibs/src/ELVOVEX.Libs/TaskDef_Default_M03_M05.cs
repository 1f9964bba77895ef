/*
 * Spindle start and stop tasks. M3 ramps from the previous block's spindle speed to the current
 * one and adds the ramp time to the current block, while M5 adds a fixed 0.5 s.
 */
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    public class TaskDef_M03_Default : TaskDef_Base
    {
        public TaskDef_M03_Default()
        {
            this.MoveSim = new SimMove();
            // Start, peak and end speeds are equal, so the ramps have zero length and the speed
            // changes at a steady 5000 per second; going from 0 to 10000 takes 2 s.
            this.MoveSim.Init([5000, 5000, 5000], [1000, 1000]);
        }

        public override void CalcBetweenBlockSim(GCodeBlockSim current, GCodeBlockSim prev, MachineData machine)
        {
            // StartPos, EndPosは回転数をそのまま入れてしまう
            StartPos = prev.SpinSpeed;
            EndPos = current.SpinSpeed;

            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);

            this.StartSec = prev.TotalSec;
            this.EndSec = StartSec + DurationSec;

            // The ramp time is added on top of the block's own time, so the block lasts until the
            // spindle reaches speed.
            current.DurationSec += DurationSec;

            AdditionalTasks = new List<TaskDef_Base>();
            AdditionalTasks.Add(this);
        }

        public override string TaskStartCode() => "M3";
        public override string TaskEndCode() => "";

        public override TaskDef_Base CreateTaskInstance()
        {
            return new TaskDef_M03_Default();
        }
    }

    public class TaskDef_M05_Default : TaskDef_Base
    {
        /// <summary>
        /// No SimMove is created, so ToString_time reports no moving position for this task.
        /// </summary>
        public TaskDef_M05_Default()
        {
        }

        public override void CalcBetweenBlockSim(GCodeBlockSim current, GCodeBlockSim prev, MachineData machine)
        {
            StartPos = 0;
            EndPos = 0;

            DurationSec = 0.5;

            this.StartSec = prev.TotalSec;
            this.EndSec = StartSec + DurationSec;

            AdditionalTasks = new List<TaskDef_Base>();
        AdditionalTasks.Add(this);

            current.DurationSec += DurationSec;
        }

        public override string TaskStartCode() => "M5";
        public override string TaskEndCode() => "";

        public override TaskDef_Base CreateTaskInstance()
        {
            return new TaskDef_M05_Default();
        }
    }
}
