/*
 * Poses a four-axis machine whose A rotary table sits on the Y table: the work and APC slot 0
 * follow the combined A and Y transform, while X, Z and the spindle tool move as on the three-axis
 * model. Axis instances are taken by index (0 X, 1 Y, 2 Z, 3 A), and the position array needs at
 * least four entries.
 */
using System;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public class SimMachineXYZA : SimMachineBase
    {
        Point3d Center_AAxis;
        public SimMachineXYZA() : base()
        {
            Center_AAxis = Point3d.Origin;
        }

        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!AnimationEnable)
                return;

            double[] pos = GetCadPos(GSim);
            double x = pos[0], y = pos[1], z = pos[2];   // Z は独立軸位置
            double a = pos[3];

            // Y 軸
            Transform xYAxis = Transform.Translation(0, -y, 0);
            TransformInstanceId(BlockManager.Axis.Items[1].BlockGuid, xYAxis);

            // A 軸（xYAxis 上に重ねる）
            double angle = a * Math.PI / 180;
            // Negated degrees about world X through the origin; the rotation is applied first and
            // the Y shift after it, so a = 90 turns the work -90 degrees about X and then moves it
            // by -y.
            Transform xAAxis = Transform.Rotation(-angle, new Vector3d(1, 0, 0), Center_AAxis);
            Transform xAll = xYAxis * xAAxis;
            TransformInstanceId(BlockManager.Axis.Items[3].BlockGuid, xAll);
            TransformInstanceId(BlockManager.Work.Items[0].BlockGuid, xAll);

            // X 軸
            Transform xXAxis = Transform.Translation(x, 0, 0);
            TransformInstanceId(BlockManager.Axis.Items[0].BlockGuid, xXAxis);

            // Z 軸
            Transform xZAxis = Transform.Translation(x, 0, z);
            TransformInstanceId(BlockManager.Axis.Items[2].BlockGuid, xZAxis);


            // ATC/APC のシミュレーション
            SimulateATC(GSim, xZAxis);
            SimulateAPC(GSim, xAll);

            if (TrackingViewport != null & is_perspective_tracking)
            {
                var p = new Point3d(x, 0, z);
                TrackingViewport.SetCameraTarget(p, true);
            }
            Doc.Views.Redraw();
        }
    }
}
