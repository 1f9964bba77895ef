/*
 * Holds configuration-tab helpers for SIMPanel: button colouring by block definition, debug
 * logging of block entries, two-column label rows for a TableLayoutPanel, and handlers that copy
 * work-offset grid edits and machine text fields into their backing data. Grid edits go into
 * _editingWorkOffsetTable, and field edits go into Machine. Field handlers do nothing while
 * _initTabLoading is set or Machine is null. Accepted edits end with MarkSimRebuildPending.
 */
using Rhino.Display;
using Rhino.Geometry;
using IxneRa.Properties;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IxneRa
{
    //////////////////////////////////////////////////////////////////////
    //  SIMPanel
    //////////////////////////////////////////////////////////////////////
    public partial class SIMPanel : UserControl, SIMPanelIntf
    {
        public enum PlayState
        {
            Disable = 0,
            Stop = 1,
            Play = 2,
            Pause = 3,
        }
        public enum SimMode
        {
            Auto   = 0,  // 自動運転
            Edit   = 1,  // 全て編集中
            Manual = 2,  // 手動運転
            Config = 3,  // 機能設定
        }

        private static readonly string[] _limitAxisNames = { "X", "Y", "Z", "A", "B", "C", "U", "V", "W" };
        private static readonly Color LimitErrorBgColor = Color.FromArgb(0xE0, 0xB0, 0xFF);

        /// <summary>
        /// Yellow means a block definition of that name exists in the active document, and white
        /// means it does not; Button_From_BlockName picks which button is painted.
        /// </summary>
        private void UpdateBlockButtonColor(string blockName)
        {
            Color bgcolor = Color.White;
            if (ElvovexUtilsBlock.IsBlockDefExists(Rhino.RhinoDoc.ActiveDoc, blockName))
                bgcolor = Color.Yellow;
            this.Button_From_BlockName(blockName).BackColor = bgcolor;
        }

        /// <summary>
        /// Entries whose BlockIndex is -1 are skipped. Every other entry is logged with a suffix
        /// telling whether an instance is present.
        /// </summary>
        internal static void LogBlockInstanceStates(BlockNameGuidArray arr)
        {
            for (int i = 0; i < arr.Count; i++)
            {
                BlockNameGuid item = arr.Items[i];
                if (item.BlockIndex == -1) continue;

                // An empty BlockGuid is taken as having no placed instance.
                string suffix = (item.BlockGuid != Guid.Empty)
                    ? " [インスタンスあり]"
                    : " [インスタンスなし]";
                RhUtils.DebugStr("  " + item.BlockName + suffix);
            }
        }

        /// <summary>
        /// Builds the column-0 label that addLayoutRow puts beside each control.
        /// </summary>
        internal static Label CreateRowLabel(string text) => new Label
        {
            Text = text,
            AutoSize = true,
            Anchor = AnchorStyles.Left,
            Margin = new Padding(3, 6, 3, 6),
        };
        /// <summary>
        /// Anchored left and right, so the box stretches with its column; 240 is only its starting
        /// width.
        /// </summary>
        internal static TextBox CreateRowTextBox() => new TextBox
        {
            Anchor = AnchorStyles.Left | AnchorStyles.Right,
            Width = 240,
            Margin = new Padding(3, 3, 6, 3),
        };

        /// <summary>
        /// Appends a row at index RowCount, then raises RowCount. For example, an empty layout gets
        /// the row at index 0 and ends with RowCount 1. RowCount must be read before it is
        /// incremented, or the controls land one row too low.
        /// </summary>
        private static void addLayoutRow(TableLayoutPanel layout, string label, Control ctrl)
        {
            int row = layout.RowCount;
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.Controls.Add(CreateRowLabel(label), 0, row);
            layout.Controls.Add(ctrl, 1, row);
            layout.RowCount = row + 1;
        }

        private void DGV_WorkSystem_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // A negative RowIndex marks the header row, which has no work system behind it.
            if (e.RowIndex < 0) return;

            // Column 0 holds the work number, which must be a boxed int, or this cast throws.
            int wkNo = (int)(DGV_WorkSystem[0, e.RowIndex].Value);
            DataGridViewCell cell = DGV_WorkSystem[e.ColumnIndex, e.RowIndex];

            if (e.ColumnIndex == 1) // オフセットコード
            {
                // A null cell becomes an empty code. The trimmed text is also written back so the
                // grid shows what was stored.
                string newCode = (cell.Value?.ToString() ?? "").Trim();
                _editingWorkOffsetTable.GetOffsetSystem(wkNo).OffsetCode = newCode;
                cell.Value = newCode;
            }
            else if (e.ColumnIndex > 1) // X〜W
            {
                // Columns from 2 onward map to axes by subtracting 2, so column 4 sets axis 2 (Z).
                int axisIndex = e.ColumnIndex - 2; // 0:X, 1:Y, ...
                if (double.TryParse(cell.Value?.ToString(), out double val))
                {
                    _editingWorkOffsetTable.SetOffset(wkNo, axisIndex, val);
                    // Redisplays the stored value with three decimals, so "1.5" shows as "1.500".
                    cell.Value = val.ToString("F3");
                }
                else
                {
                    // An unparsable entry restores the table's current value and returns before a
                    // rebuild is flagged.
                    System.Windows.Forms.MessageBox.Show(
                        "無効な数値が入力されました。",
                        "エラー",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    cell.Value = _editingWorkOffsetTable.GetOffsetSystem(wkNo)?.GetOffset(axisIndex).ToString("F3");
                    return;
                }
            }
            // Column-0 edits also reach here and flag a rebuild.
            MarkSimRebuildPending();
        }

        /// <summary>
        /// Each handler writes trimmed text or the checkbox state into Machine and flags a rebuild.
        /// The guard keeps tab filling from being treated as user edits.
        /// </summary>
        private void assignMachinePropertiesEvents()
        {
            // 読込タブのイベント
            _txtInitialPos.TextChanged += (a, b) =>
            {
                if (!_initTabLoading && Machine != null)
                {
                    Machine.InitialPos = _txtInitialPos.Text.Trim();
                    MarkSimRebuildPending();
                }
            };
            _txtSimPreModalCode.TextChanged += (a, b) =>
            {
                if (!_initTabLoading && Machine != null)
                {
                    Machine.SimPreModalCode = _txtSimPreModalCode.Text.Trim();
                    MarkSimRebuildPending();
                }
            };
            _txtATCPos.TextChanged += (a, b) =>
            {
                if (!_initTabLoading && Machine != null)
                {
                    Machine.ATCPos = _txtATCPos.Text.Trim();
                    MarkSimRebuildPending();
                }
            };
            _txtG00Feed.TextChanged += (a, b) =>
            {
                if (!_initTabLoading && Machine != null)
                {
                    // G00Feed changes only when the text parses, so a partly typed value such as
                    // "-" keeps the previous feed.
                    if (double.TryParse(_txtG00Feed.Text.Trim(), out double v))
                    {
                        Machine.G00Feed = v;
                        MarkSimRebuildPending();
                    }
                }
            };
            // On leaving the box, unparsable text is replaced by the last stored feed, formatted
            // with "G"; for example "abc" over a stored 5000 becomes "5000".
            _txtG00Feed.Leave += (a, b) =>
            {
                if (!_initTabLoading && Machine != null)
                {
                    if (!double.TryParse(_txtG00Feed.Text.Trim(), out double v))
                        _txtG00Feed.Text = Machine.G00Feed.ToString("G");
                }
            };
            _chkAcceptUnknownCode.CheckedChanged += (a, b) =>
            {
                if (!_initTabLoading && Machine != null)
                {
                    Machine.AcceptUnknownCode = _chkAcceptUnknownCode.Checked;
                    MarkSimRebuildPending();
                }
            };
        }
    }
}
