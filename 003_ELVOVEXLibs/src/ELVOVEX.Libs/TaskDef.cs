/*
 * Defines timed tasks that run alongside the simulated G-code blocks, such as spindle ramps and
 * tool changes. Each task has a start time, duration and end time on the block timeline and, when
 * it moves something, a SimMove that maps elapsed time to a position between StartPos and EndPos.
 * CalcBetweenBlockSim is the hook a subclass overrides to place itself between the previous and
 * current block. It may insert extra blocks into PreInsertBlocks and register tasks in
 * AdditionalTasks, while the helper methods lengthen the tasks and blocks running alongside
 * whenever one of them grows.
 */
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    public abstract class TaskDef_Base
    {
        /// <summary>
        /// The unit depends on the subclass's SimMove: here positions are millimetre-like travel,
        /// pot angles, pot number times 100, or spindle speed.
        /// </summary>
        public double StartPos;
        public double EndPos;
        public double StartSec;
        public double DurationSec;
        public double EndSec;
        /// <summary>
        /// Neither list is created in the base class; a subclass assigns them in
        /// CalcBetweenBlockSim before any helper adds to them.
        /// </summary>
        public List<TaskDef_Base> AdditionalTasks;
        public List<GCodeBlockSim> PreInsertBlocks;
        public string TaskName;
        public SimMove MoveSim;

        public virtual string TaskStartCode()
        {
            return "";
        }

        public virtual string TaskEndCode()
        {
            return "";
        }

        public virtual bool IsAtcToolChange => false;

        public override string ToString()
        {
            return $"TaskName={this.TaskName} TaskStartCode={this.TaskStartCode()}, TaskEndCode={this.TaskEndCode()}, " +
            $"StartSec={this.StartSec:F3} DurationSec={this.DurationSec:F3} " +
            $"EndSec={this.EndSec:F3} StartPos={this.StartPos:F3} EndPos={this.EndPos:F3}";
        }

        public string ToString_time(double t)
        {
            string Moving = "";
            // The moving position is added only when a SimMove exists and is initialized, so tasks
            // without motion print just their times.
            if (MoveSim != null && MoveSim.IsInitialized)
            {
                double pos = GetMovingPos(t, out bool stopped);
                Moving = $"MovingPos={pos:F3}, MovingStop={stopped:F3}";
            }

            return $" t={t:F2} Task={this.TaskName}:{this.GetType().Name} TaskStartCode={this.TaskStartCode()}, TaskEndCode={this.TaskEndCode()}, " +
            $"StartSec={this.StartSec:F3} DurationSec={this.DurationSec:F3} " +
            $"EndSec={this.EndSec:F3} StartPos={this.StartPos:F3} EndPos={this.EndPos:F3} " +
            $"{Moving}";
        }

        public TaskDef_Base()
        {
            // TaskName defaults to the runtime class name, such as "TaskDef_M05_Default", and
            // subclasses may overwrite it.
            TaskName = this.GetType().Name;
        }

        /// <summary>
        /// Places the task at LastEndSec and grows its existing duration by add_time, so
        /// DurationSec 0.8 with SetStartEndSec(3.0, 0.2) gives StartSec 3.0 and EndSec 4.0.
        /// </summary>
        public void SetStartEndSec(double LastEndSec , double add_time = 0)
        {
            StartSec = LastEndSec;
            DurationSec += add_time;
            EndSec = StartSec + DurationSec;
        }

        /// <summary>
        /// Default placement is a fixed 0.5 s task starting where prev ends; the current block's
        /// duration grows by 0.5, and its TotalSec is set to prev.TotalSec + 0.5.
        /// </summary>
        public virtual void CalcBetweenBlockSim(GCodeBlockSim current , GCodeBlockSim prev, MachineData machine)
        {
            StartSec = prev.TotalSec;
            DurationSec = 0.5;
            current.DurationSec += DurationSec;
            current.TotalSec = StartSec + DurationSec;
        }

        /// <summary>
        /// Starts tsk at taskStartTime, registers it, and lengthens the given block and tasks by
        /// tsk's duration so they last until tsk is done. AdditionalTasks must already exist.
        /// </summary>
        internal void AddTask_ExtendBlockDuration(TaskDef_Base tsk , double taskStartTime, GCodeBlockSim durationExtendBlock = null, params TaskDef_Base[] durationExtendTasks)
        {
            tsk.SetStartEndSec(taskStartTime, 0);
            this.AdditionalTasks.Add(tsk);
                
            if (durationExtendBlock != null)
                durationExtendBlock.DurationExtend(tsk.DurationSec);

            foreach (var durationExtendTask in durationExtendTasks)
            {
                durationExtendTask.DurationExtend(tsk.DurationSec);
            }
        }

        /// <summary>
        /// Chains insBlock after prevBlock by end time, queues it to run before the current block,
        /// and lengthens the parallel tasks by its duration. Because prevBlock.TotalSec is read at
        /// call time, blocks must be inserted in timeline order.
        /// </summary>
        internal void InsertBlock_AdjustDuration(GCodeBlockSim insBlock, GCodeBlockSim prevBlock, params TaskDef_Base[] durationTasks  )
        {
            insBlock.TotalSec = prevBlock.TotalSec + insBlock.DurationSec;
            this.PreInsertBlocks.Add(insBlock);

            Extend_TaskDuration(insBlock.DurationSec, durationTasks);
        }

        /// <summary>
        /// Waits for the longest of several parallel tasks: tasks of 1.2 s and 0.8 s lengthen every
        /// listed block and task by 1.2 s. With no converge tasks the extension is 0.
        /// </summary>
        internal static void ConvergeTasks_SetDuration (TaskDef_Base[] convergeTasks , GCodeBlockSim[] durationBlocks, params TaskDef_Base[] durationTasks)
        {
            double maxDur = 0;
            foreach (var tsk in convergeTasks)
                if (tsk.DurationSec >maxDur)
                    maxDur = tsk.DurationSec;

            foreach (var blk in durationBlocks)
                blk.DurationExtend(maxDur);

            foreach (var tsk in durationTasks)
                tsk.DurationExtend(maxDur);

        }

        internal static void Extend_TaskDuration(double durationSec, params TaskDef_Base[] tasks)
        {
            foreach (var tsk in tasks)
            {
                tsk.DurationExtend(durationSec);
            }
        }


        public virtual TaskDef_Base CreateTaskInstance()
        {
            return null;
        }

        public double GetMovingPos( double current_sec , out bool stop)
        {
            // Time is made relative to StartSec before SimMove is asked, so the motion begins at
            // the task's own start.
            return MoveSim.GetCurrentPosFromTime(StartPos, EndPos, current_sec - StartSec, out stop);
        }

        /// <summary>
        /// Keeps EndSec equal to StartSec + DurationSec after the duration grows; StartSec does not
        /// move.
        /// </summary>
        internal void DurationExtend(double durationSec)
        {
            DurationSec += durationSec;
            EndSec = StartSec + DurationSec;
        }
    }

    public class TaskDef_Sample_M100_M101 : TaskDef_Base
    {
        public TaskDef_Sample_M100_M101()
        {
            this.MoveSim = new SimMove();
            // Start, peak and end speeds are equal, so the ramps have zero length and the move
            // runs at a constant 200 units per second.
            MoveSim.Init([200, 200, 200], [100, 100]);
        }

        public override void CalcBetweenBlockSim(GCodeBlockSim current, GCodeBlockSim prev, MachineData machine)
        {
            this.StartPos = 0;
            this.EndPos = 1000;

            // 1000 units at 200 per second gives 5 s.
            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);

            this.StartSec = prev.TotalSec;
            this.EndSec = StartSec + DurationSec;

            AdditionalTasks = new List<TaskDef_Base>();
            AdditionalTasks.Add(this);

            // The block itself takes no time; the 5 s exist only as this task.
            current.DurationSec = 0;
        }

        public override string TaskStartCode() => "M100";
        public override string TaskEndCode() => "M101";

        public override TaskDef_Base CreateTaskInstance()
        {
            return new TaskDef_Sample_M100_M101();
        }
    }

    // ATCシミュレーションを上下方向に行う
    public class TaskDef_M06_Default : TaskDef_Base
    {
        private int TCode;
        private int PrevTCode;

        public TaskDef_M06_Default()
        {
            this.MoveSim = new SimMove();
            this.MoveSim.Init([100, 100, 100], [100, 100]);
        }

        public override void CalcBetweenBlockSim(GCodeBlockSim current, GCodeBlockSim prev, MachineData machine)
        {
            // The change is modelled as a rapid Z move to the ATC height, then a wait as long as
            // the magazine move, then the current block taking the machine's ATC time.
            this.PreInsertBlocks = new List<GCodeBlockSim>();
            // ATC上昇下降
            // 上昇する
            GCodeBlockSim PreM06Up = new GCodeBlockSim();
            PreM06Up.CopyFrom(current);
            PreM06Up.GBlockStr = "(M06-UP)";
            PreM06Up.TCode = prev.TCode;

            PreM06Up.G_Move = 0;
            var vATCPos = machine.CreateArray_ATCPos();
            // Only the Z target is set here; everything else comes from the copy of current.
            PreM06Up.ToPos.Pos[2] = vATCPos[2];
            PreM06Up.CalcLinearMove_Distance_Duration(machine);
            PreM06Up.TotalSec = prev.TotalSec + PreM06Up.DurationSec;
            PreInsertBlocks.Add(PreM06Up);

            TCode = current.TCode;
            PrevTCode = prev.TCode;

            // Pot numbers are scaled by 100 to get a position. With all speeds at 100 the move
            // runs at constant speed, so T1 to T3 (100 to 300) takes 2 s and an unchanged tool
            // takes 0 s.
            StartPos = PrevTCode * 100;
            EndPos = TCode * 100;
            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);

            this.StartSec = prev.TotalSec + PreM06Up.DurationSec;
            this.EndSec = StartSec + DurationSec;

            AdditionalTasks = new List<TaskDef_Base>();
            AdditionalTasks.Add(this);

            GCodeBlockSim PreM06Wait = new GCodeBlockSim();
            PreM06Wait.CopyFrom(PreM06Up);
            PreM06Wait.FromPos.CopyFrom(PreM06Up.ToPos);
            PreM06Wait.GBlockStr = "(M06-WAIT)";

            // The wait lasts exactly as long as the magazine move, so the block timeline does not
            // continue before that move ends.
            PreM06Wait.DurationSec = DurationSec;
            PreM06Wait.TotalSec = PreM06Up.TotalSec + PreM06Wait.DurationSec;
            PreInsertBlocks.Add(PreM06Wait);

            // The current block then runs from the wait block's end point back to its start point
            // and takes machine.Duration.ATC.
            current.FromPos.CopyFrom(PreM06Wait.ToPos);
            current.ToPos.CopyFrom(PreM06Wait.FromPos);
            current.DurationSec = machine.Duration.ATC;
        }

        public override string TaskStartCode() => "M6";
        public override string TaskEndCode() => "";

        public override bool IsAtcToolChange => true;

        public override TaskDef_Base CreateTaskInstance()
        {
            return new TaskDef_M06_Default();
        }
    }
}
