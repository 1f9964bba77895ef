/*
 * Part of a simulation panel that handles jog-button presses for manual axis movement and exposes
 * the panel through its interface. A press on the origin button starts a repeating timer only
 * while jog mode is on. The interface methods pass external calls for machine import, G-code
 * loading, machine settings and package import on to the panel's own methods.
 */
using Rhino;
using ELVOVEX.Libs;
using System;
using System.Windows.Forms;

namespace IxneRa
{
    public partial class SIMPanel : UserControl, SIMPanelIntf
    {
        private void BtnOrg_MouseDown(object sender, MouseEventArgs e)
        {
            if (!CbJog.Checked) return;
            int current_axis = GetAxisRadio();
            // Skip the press when no axis is selected (negative index) or when the stored value
            // for that axis is effectively zero (below 1e-10).
            if (current_axis < 0 || Math.Abs(_currentAxis_ForManualMove[current_axis]) < 1e-10) return;
            // The timer is created on the first valid press and reused afterwards.
            if (jog_timer == null) CreateTimer();
            JogBtn = BtnOrg;
            jog_timer.Start();
        }

        private void BtnOrg_MouseUp(object sender, MouseEventArgs e)
        {
            if (!CbJog.Checked) return;
            // The null check covers a release before any valid press has created the timer.
            jog_timer?.Stop();
        }

        private void BtnELVOVEX_Click(object sender, EventArgs e)
        {

        }

        private void BtnWork_Click(object sender, EventArgs e)
        {

        }

        // ---------------- SIMPanelIntf delegation ----------------
        void SIMPanelIntf.ImportMachine(RhinoDoc doc) => ImportMachine(doc);

        bool SIMPanelIntf.LoadGCode(string fileName)
        {
            TxtGCodeFileName.Text = fileName;
            return LoadGCode_ToPlugin(fileName);
        }

        /// <summary>
        /// The machine is applied before loading; if loading fails, false is returned and the text
        /// view is not refreshed.
        /// </summary>
        bool SIMPanelIntf.LoadGCode(string fileName, MachineData machine)
        {
            ((SIMPanelIntf)this).ApplyOutputMachine(machine);

            TxtGCodeFileName.Text = fileName;
            if (!LoadGCode_ToPlugin(fileName)) return false;

            // Refresh only when the panel is shown and its window handle exists.
            if (Visible && IsHandleCreated)
                UpdateGCodeText(false); // hot reload

            return true;
        }

        void SIMPanelIntf.ApplyOutputMachine(MachineData machine)
        {
            // A null machine leaves the current Machine unchanged.
            if (machine != null)
            {
                Machine = machine.CreateCopy();
                ApplyMachineToPanel(Machine);
            }
        }

        MachineData SIMPanelIntf.GetSimMachine()
        {
            return Machine;
        }

        bool SIMPanelIntf.ImportSimPackage(string filePath, bool mergeLayers, bool autoEnable)
        {
            return ImportSimPackageInteractive(filePath, mergeLayers, autoEnable);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
