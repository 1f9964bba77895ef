/*
 * Four-axis pose with a B rotary table turning about world Y on top of the Y table. Position index
 * 4 holds B and indices 0 to 2 the linear axes, so the array needs at least five entries. The work
 * and APC slot 0 follow B and Y, while the spindle tool follows the X-Z head.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public class SimMachineXYZB : SimMachineBase
    {
        Point3d Center_BAxis;
        public SimMachineXYZB() : base()
        {
            Center_BAxis = Point3d.Origin;
        }

        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!AnimationEnable)
                return;

            double[] z = GetCadPos(GSim);
            double x = z[0];
            double y = z[1];
            double zpos = z[2];    // Z は独立軸位置
            double b = z[4];

            // Y 軸
            Transform xYAxis = Transform.Translation(0, -y, 0);
            TransformInstanceId(BlockManager.Axis.Items[1].BlockGuid, xYAxis);

            // B 軸（xYAxis 上に重ねる）
            double angle = b * Math.PI / 180;
            // Negated degrees about the Y direction through the origin, applied before the table
            // shift; b = 30 tilts the work -30 degrees about Y and then moves it by -y.
            Transform xBAxis = Transform.Rotation(-angle, new Vector3d(0, 1, 0), Center_BAxis);
            Transform xAll = xYAxis * xBAxis;
            // Axis.Items[4] is the B part; it and the work share the combined transform.
            TransformInstanceId(BlockManager.Axis.Items[4].BlockGuid, xAll);
            TransformInstanceId(BlockManager.Work.Items[0].BlockGuid, xAll);

            // X 軸
            Transform xXAxis = Transform.Translation(x, 0, 0);
            TransformInstanceId(BlockManager.Axis.Items[0].BlockGuid, xXAxis);

            // Z 軸
            Transform xZAxis = Transform.Translation(x, 0, zpos);
            TransformInstanceId(BlockManager.Axis.Items[2].BlockGuid, xZAxis);


            // ATC/APC のシミュレーション
            SimulateATC(GSim, xZAxis);
            SimulateAPC(GSim, xAll);

            if (TrackingViewport != null & is_perspective_tracking)
            {
                var p = new Point3d(x, 0, zpos);
                TrackingViewport.SetCameraTarget(p, true);
            }
            Doc.Views.Redraw();
        }
    }
}
