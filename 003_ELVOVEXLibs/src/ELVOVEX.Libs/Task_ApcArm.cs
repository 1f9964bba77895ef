/*
 * APC motion tasks. Arm rotation and arm Z keep their last target in a static field, so each new
 * task starts where the previous one of its kind ended, and the order of construction sets the
 * path. The pallet turn is a fixed move from 0 to 60 at a constant 50, which takes 1.2 s, and the
 * carry task has neither motion nor time.
 */
namespace ELVOVEX.Libs
{
    public class Task_ApcArmRotate  : TaskDef_Base
    {
        public static double ArmDeg;

        public Task_ApcArmRotate(double end, string taskName)
        {
            TaskName = taskName;

            MoveSim = new SimMove();
            // B2 : 50, 300, 50, 150, 150
            MoveSim.Init(new double[] { 50, 300, 50 }, new double[] { 150, 150 });

            this.StartPos = ArmDeg;
            this.EndPos = end;

            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);

            // The stored angle wraps above 360, so 420 is kept as 60 while this task's EndPos
            // stays 420; exactly 360 and negative angles are kept as they are.
            ArmDeg = end;
            if (ArmDeg > 360)
            {
                ArmDeg = ArmDeg % 360;
            }
        }
    }

    public class Task_ApcArmZ : TaskDef_Base  // 並進Z
    {
        private static double ArmZPos;
        public Task_ApcArmZ(double new_z, string taskName)
        {
            TaskName = taskName;

            MoveSim = new SimMove();
            MoveSim.Init(new double[] { 10, 500, 10 }, new double[] { 500, 500 });

            this.StartPos = ArmZPos;
            this.EndPos = new_z;

            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);

            // The static position is shared by every Task_ApcArmZ, so the next instance starts
            // from this target.
            ArmZPos  = new_z;
        }
    }

    // これは60度をフィックスで使うので プロパティ抜き
    public class Task_ApcPaletRotate : TaskDef_Base
    {
        public Task_ApcPaletRotate()
        { 
            MoveSim = new SimMove();
            MoveSim.Init(new double[] { 50, 50, 50 }, new double[] { 150, 150 });
            this.StartPos = 0;
            this.EndPos = 60;
            DurationSec = MoveSim.GetTotalTime(StartPos, EndPos);
        }
    }

    
    /// <summary>ブロックの移動中、パレットを掴んでいる状態にする便宜的なタスク</summary>
    public class Task_ApcArm_Carry : TaskDef_Base
    {
        public Task_ApcArm_Carry()
        {
            DurationSec = 0;
        }
    }
}
