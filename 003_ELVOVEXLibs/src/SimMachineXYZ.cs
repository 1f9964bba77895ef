/*
 * Animates a three-axis machine: the table moves in negated Y, the X carriage in X, and the Z head
 * carries X plus its own Z. The work and APC slot 0 follow the Y table, the spindle tool follows
 * the Z head, and the camera can track the head.
 */
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public class SimMachineXYZ : SimMachineBase
    {
        public SimMachineXYZ() : base()
        {
        }

        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!AnimationEnable)
                return;

            double[] z = GetCadPos(GSim);
            double x = z[0];
            double y = z[1];
            double zPos = z[2];    // Z は独立軸位置

            // Negated so the table moves opposite to the axis value, carrying the work with it.
            Transform xYAxis = Transform.Translation(0, -y, 0);
            TransformInstanceId(BlockManager.Axis.Items[1].BlockGuid, xYAxis);

            Transform xXAxis = Transform.Translation(x, 0, 0);
            TransformInstanceId(BlockManager.Axis.Items[0].BlockGuid, xXAxis);

            // Includes x because the head rides on the X carriage.
            Transform xZAxis = Transform.Translation(x, 0, zPos);
            TransformInstanceId(BlockManager.Axis.Items[2].BlockGuid, xZAxis);

            TransformInstanceId(BlockManager.Work.Items[0].BlockGuid, xYAxis);

            // ATC/APC のシミュレーション
            SimulateATC(GSim, xZAxis);
            SimulateAPC(GSim, xYAxis);

            if (TrackingViewport != null & is_perspective_tracking)
            {
                var p = new Point3d(x, 0, zPos);
                TrackingViewport.SetCameraTarget(p, true);
            }
            Doc.Views.Redraw();
        }
    }
}
