/*
 * Five-axis pose with a C rotary table on an A tilt on the Y table, and the work follows the whole
 * chain. Position index 3 is A and index 5 is C, while index 4 is not read, so the array needs at
 * least six entries. X, Z, the spindle tool and camera tracking work as on the three-axis model,
 * and APC slot 0 follows the full chain.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public class SimMachineXYZAC: SimMachineBase
    {
        Point3d A_AxisCenter;
        Point3d C_AxisCenter;
        public SimMachineXYZAC() : base()
        {
            A_AxisCenter = Point3d.Origin;
            C_AxisCenter = Point3d.Origin;
        }

        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!AnimationEnable)
                return;

            double[] pos = GetCadPos(GSim);
            double x = pos[0], y = pos[1], z = pos[2];
            double a = pos[3];
            double c = pos[5];

            // Y 軸
            Transform xYAxis = Transform.Translation(0, -y, 0);
            TransformInstanceId(BlockManager.Axis.Items[1].BlockGuid, xYAxis);

            // A 軸（xYAxis 上に重ねる）
            double angle = a * Math.PI / 180;
            Transform xAAxis = Transform.Rotation(-angle, new Vector3d(1, 0, 0), A_AxisCenter);
            Transform xA = xYAxis * xAAxis;
            TransformInstanceId(BlockManager.Axis.Items[3].BlockGuid, xA);

            // C 軸（xA 上に重ねる）
            double angle_c = c * Math.PI / 180;
            // Innermost step: C turns about world Z through the origin, then A tilts, then Y
            // shifts; with c = 90 and a = 0 the work just turns -90 degrees about Z and moves by
            // -y.
            Transform xCAxis = Transform.Rotation(-angle_c, new Vector3d(0, 0, 1), C_AxisCenter);
            Transform xAll = xA * xCAxis;
            // Axis.Items[5] is the C part; it and the work get the full chain, while the A part
            // gets only A and Y.
            TransformInstanceId(BlockManager.Axis.Items[5].BlockGuid, xAll);
            TransformInstanceId(BlockManager.Work.Items[0].BlockGuid, xAll);

            // X 軸
            Transform xXAxis = Transform.Translation(x, 0, 0);
            TransformInstanceId(BlockManager.Axis.Items[0].BlockGuid, xXAxis);

            // Z 軸
            Transform xZAxis = Transform.Translation(x, 0, z);
            // Includes x because the head rides on the X carriage; the ATC uses this as the
            // spindle transform.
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
