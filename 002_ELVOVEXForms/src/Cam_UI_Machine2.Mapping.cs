/*
 * Holds a form-mode enum, a name-keyed table of MachineData2 property getters, and a grid edit
 * handler that copies work-offset cells into a WorkOffsetTable. Column 0 of each row picks the
 * offset system, column 1 holds its offset code, and each later column holds one numeric offset;
 * the edited cell is rewritten with the stored, formatted value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    public partial class Cam_UI_Machine2 : UserControl
    {
        public enum EnumFormMode
        {
            None,
            Browse,
            Edit,
            Add
        }


        #region Reflection Mapping: UI ↔ MachineData2


        // グループ名 → MachineData2 の対応プロパティ取得関数
        private static readonly Dictionary<string, Func<MachineData2, object>> GroupAccessors =
            new Dictionary<string, Func<MachineData2, object>>()
            {
                ["PostCode"] = d => d.PostCode,
                ["AxisConfig"] = d => d.AxisConfig,
                ["RoboInstall"] = d => d.RoboInstall,
                ["Rotary"] = d => d.Rotary,
                ["Preci"] = d => d.Preci,
                ["GCodeOutput"] = d => d.GCodeOutput,
                ["SimBasic"] = d => d.SimBasic,
            };

        #endregion

        private void DGV_WorkSystem_CellValueChanged(WorkOffsetTable woTable, DataGridViewCellEventArgs e)
        {
            // Header edits arrive with a negative row index and have no system to update.
            if (e.RowIndex < 0) return;

            // The cast unboxes, so column 0 must hold a boxed int.
            int system = (int)DGV_WorkSystem[0, e.RowIndex].Value;
            var cell = DGV_WorkSystem[e.ColumnIndex, e.RowIndex];

            if (e.ColumnIndex == 1) 
            {
                string val = cell.Value?.ToString()?.Trim() ?? "";
                woTable.GetOffsetSystem(system).OffsetCode = val;

                cell.Value = val;
            }
            else if (e.ColumnIndex > 1)
            {
                // Numeric offsets start at column 2, so column 3 maps to offset index 1.
                int offsetIndex = e.ColumnIndex - 2;
                if (double.TryParse(cell.Value?.ToString(), out double val))
                {
                    woTable.SetOffset(system, offsetIndex, val);
                    // Shows three decimals, so "1.5" is displayed as "1.500".
                    cell.Value = val.ToString("F3");
                }
                else
                {
                    // Rejected text is replaced with the table's current value, so the cell does
                    // not keep input that failed to parse.
                    MessageBox.Show("Invalid Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    cell.Value = woTable.GetOffsetSystem(system)?.GetOffset(offsetIndex).ToString("F3");
                }
            }
        }
    }
}
