/*
 * Poses the machine model for the current G-code position. It reads the axis values, builds one
 * Rhino transform per axis, and moves each axis block instance, the first work block, and the tool
 * and pallet changer models. The linear transforms are chained into the rotary ones, so a rotary
 * part is rotated about the origin first and then carried by the linear axes. The view is redrawn
 * on every call that runs, and the camera follows the position when tracking is on.
 */
using Rhino.Geometry;
using System;

namespace ELVOVEX.Libs
{
    public class SimMachineBF6Ax : SimMachineBase
    {
        private Vector3d UDir;
        private Vector3d VDir;
        private Vector3d WDir;

        public SimMachineBF6Ax()
        {
            // UDir and VDir are unit vectors in the XY plane at 45 and 135 degrees; sqrt(2)/2 ≈
            // 0.7071 keeps their length at 1 for use as rotation axes.
            double S2_2 = Math.Sqrt(2.0) / 2.0;
            UDir = new Vector3d(S2_2, S2_2, 0);
            VDir = new Vector3d(-S2_2, S2_2, 0);
            WDir = new Vector3d(0, 0, 1);
        }

        public override void SimulateCurrent(SimGCode GSim, bool is_perspective_tracking)
        {
            if (!this.AnimationEnable)
                return;

            double[] XYZBC = GetCadPos(GSim);
            double x = XYZBC[0];
            double y = XYZBC[1];
            double z = XYZBC[2];
            // Indices 6, 7 and 8 hold degrees, but Transform.Rotation needs radians, so 90 becomes
            // about 1.5708.
            double b = XYZBC[6] * Math.PI / 180.0;
            double c = XYZBC[7] * Math.PI / 180.0;
            double a = XYZBC[8] * Math.PI / 180.0;

            // Both translations are negated, so parts under y_trfm move opposite to the commanded
            // x and y, and x_trfm shifts only along Y.
            Transform x_trfm = Transform.Translation(0, -y, 0);
            Transform y_trfm = x_trfm * Transform.Translation(-x, 0, 0);
            // Z is a separate translation and is not chained into the rotary transforms.
            Transform z_trfm = Transform.Translation(0, 0, z);
            // In a Rhino product A * B, B is applied first. So a_trfm turns a part about Z, then
            // about VDir, then about UDir, and only then shifts it by the two linear axes.
            Transform b_trfm = y_trfm * Transform.Rotation(b, UDir, Point3d.Origin);
            Transform c_trfm = b_trfm * Transform.Rotation(c, VDir, Point3d.Origin);
            Transform a_trfm = c_trfm * Transform.Rotation(a, WDir, Point3d.Origin);

            TransformInstanceId(this.BlockManager.Axis.Items[0].BlockGuid, y_trfm);
            TransformInstanceId(this.BlockManager.Axis.Items[1].BlockGuid, x_trfm);
            TransformInstanceId(this.BlockManager.Axis.Items[2].BlockGuid, z_trfm);
            TransformInstanceId(this.BlockManager.Axis.Items[6].BlockGuid, b_trfm);
            TransformInstanceId(this.BlockManager.Axis.Items[7].BlockGuid, c_trfm);
            TransformInstanceId(this.BlockManager.Axis.Items[8].BlockGuid, a_trfm);

            // The work block gets the full chain, so it follows every rotary axis and both
            // translated axes.
            TransformInstanceId(this.BlockManager.Work.Items[0].BlockGuid, a_trfm);

            // The tool changer model follows Z only, while the pallet changer gets the same full
            // chain as the work block.
            Transform GtoCadPos_trfm = Transform.Translation(0, 0, z);
            this.SimulateATC(GSim, GtoCadPos_trfm);
            this.SimulateAPC(GSim, a_trfm);

            if (TrackingViewport != null && is_perspective_tracking)
            {
                // The camera target follows x and z, with Y held at 0.
                Point3d view_pos = new Point3d(x, 0, z);
                this.TrackingViewport.SetCameraTarget(view_pos, true);
            }

            this.Doc.Views.Redraw();
        }
    }
}
