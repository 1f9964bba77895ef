/*
 * Backs the table-editing side of this machine settings control. Three file buttons fill the
 * simulation file name boxes, using a path relative to the machines folder when one can be made.
 * The three Init methods rebuild a DataGridView for a simulation table, a tool length table or a
 * work offset table, keep that table in an _editing field, and attach a CellEndEdit lambda that
 * writes edits back into it. The paste methods read tab-separated clipboard text into the same
 * grids and tables from the current cell, and do nothing until the matching Init has set that
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    public partial class Cam_UI_Machine2 : UserControl
    {
        /// <summary>
        /// Opens a .3dm picker rooted at the machines folder; Cancel leaves the text box unchanged.
        /// </summary>
        private void BtnMachineSimFile_Click(object sender, EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = CamPropRes.MsgSelectMachineDefFile;
            dlg.InitialDirectory = ElvovexDataStore.MachinesFolder();
            dlg.Filter = CamPropRes.Filter3dm;
            var result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                // If ConvertToRelativePath succeeds, the path relative to the machines folder is
                // stored; otherwise the full path chosen in the dialog is kept.
                if (
                    ElvovexUtilsFile.ConvertToRelativePath(
                        dlg.FileName,
                        ElvovexDataStore.MachinesFolder(),
                        out var relativePath
                    )
                )
                    TxtSimBasic_SimFileName_Machine.Text = relativePath;
                else
                    TxtSimBasic_SimFileName_Machine.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Same flow as the machine file button, with the same title, folder and filter, but fills
        /// the tool simulation file box.
        /// </summary>
        private void BtnToolSimFile_Click(object sender, EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = CamPropRes.MsgSelectMachineDefFile;
            dlg.InitialDirectory = ElvovexDataStore.MachinesFolder();
            dlg.Filter = CamPropRes.Filter3dm;
            var result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (
                    ElvovexUtilsFile.ConvertToRelativePath(
                        dlg.FileName,
                        ElvovexDataStore.MachinesFolder(),
                        out var relativePath
                    )
                )
                    TxtSimBasic_SimFileName_Tool.Text = relativePath;
                else
                    TxtSimBasic_SimFileName_Tool.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Same flow again, filling the simulation template file box.
        /// </summary>
        private void BtnSimTemplateFile_Click(object sender, EventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Title = CamPropRes.MsgSelectMachineDefFile;
            dlg.InitialDirectory = ElvovexDataStore.MachinesFolder();
            dlg.Filter = CamPropRes.Filter3dm;
            var result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (
                    ElvovexUtilsFile.ConvertToRelativePath(
                        dlg.FileName,
                        ElvovexDataStore.MachinesFolder(),
                        out var relativePath
                    )
                )
                    TxtSimBasic_SimTemplateFileName.Text = relativePath;
                else
                    TxtSimBasic_SimTemplateFileName.Text = dlg.FileName;
            }
        }

        #region SimTable Methods
        /// <summary>
        /// シミュレーションテーブルのデータをコントロールにセットする
        /// </summary>
        internal void InitSimTable(SimTable simTable)
        {
            // Kept so PasteToDgvSimTable writes into the same object the grid shows.
            _editingSimTable = simTable;

            // Detaching the previous lambda first keeps exactly one handler on the grid; without
            // this, every re-init would add another handler still bound to the old table.
            if (_simTableCellEndEditHandler != null)
                DGV_SimTable.CellEndEdit -= _simTableCellEndEditHandler;
            // Existing columns are removed so the Add calls below do not duplicate columns on a
            // second call.
            if (DGV_SimTable.Columns.Count > 0)
            {
                DGV_SimTable.Rows.Clear();
                DGV_SimTable.Columns.Clear();
            }

            // DataGridView のレイアウト設定
            DGV_SimTable.Columns.Add(
                new DataGridViewTextBoxColumn()
                {
                    HeaderText = "Index",
                    Name = "SimIndex",
                    ReadOnly = true,
                    Width = 60,
                }
            );
            // Column order matters: the edit handler and the paste code treat index 1 as Name and
            // index 2 as Value.
            DGV_SimTable.Columns.Add(
                new DataGridViewTextBoxColumn()
                {
                    HeaderText = "Name",
                    Name = "SimName",
                    Width = 200,
                }
            );
            var col3 = new DataGridViewTextBoxColumn()
            {
                HeaderText = "Value",
                Name = "SimValue",
                Width = 120,
            };
            // Only the Value column is centered.
            col3.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            DGV_SimTable.Columns.Add(col3);

            // データ表示
            for (int i = 0; i < SimTable.Size; i++)
            {
                // One row per SimTable slot, so a grid row index equals the table index; the
                // handler and PasteToDgvSimTable rely on this and pass row indexes straight to
                // SetName and SetValue.
                DGV_SimTable.Rows.Add(i, simTable.GetName(i), simTable.GetValue(i).ToString("G"));
            }

            // 値を変更したときの編集イベント
            _simTableCellEndEditHandler = (sender, e) =>
            {
                // Row index is used directly as the SimTable index (see the row fill above).
                var idx = e.RowIndex;
                if (e.ColumnIndex == 1)
                {
                    // Name
                    var nameCell = DGV_SimTable.Rows[idx].Cells["SimName"];
                    // A cleared cell gives a null Value, which is stored as an empty name.
                    simTable.SetName(idx, nameCell.Value?.ToString() ?? "");
                }
                else if (e.ColumnIndex == 2)
                {
                    // Value
                    var valueCell = DGV_SimTable.Rows[idx].Cells["SimValue"];
                    // This overload parses with the current culture, unlike the paste path, which
                    // uses the invariant culture. A null cell fails to parse and shows the error.
                    if (double.TryParse(valueCell.Value?.ToString(), out double result))
                    {
                        simTable.SetValue(idx, result);
                        // Rewriting with "G" normalizes the shown text, e.g. "1.50" becomes "1.5".
                        valueCell.Value = result.ToString("G");
                    }
                    else
                    {
                        MessageBox.Show(
                            "Invalid Value",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                        // On bad input the cell is reset to the value still held in the table.
                        valueCell.Value = simTable.GetValue(idx).ToString("G");
                    }
                }
            };
            // The lambda is kept in a field so the next InitSimTable call can detach it.
            DGV_SimTable.CellEndEdit += _simTableCellEndEditHandler;
        }
        #endregion

        #region Tool H Length Methods
        /// <summary>
        /// 工具長補正テーブルのデータをコントロールにセットする
        /// </summary>
        internal void InitToolLengthTable(ToolHTable thTable)
        {
            // Kept so PasteToDgvToolLength can write into the same table.
            _editingToolHTable = thTable;

            // ToolHTable変更（ロード等）前に旧ハンドラを切り離し、重複登録を防止
            if (_toolHCellEndEditHandler != null)
                DGV_ToolLength.CellEndEdit -= _toolHCellEndEditHandler;

            // Columns are rebuilt from scratch on each call, as in InitSimTable.
            if (DGV_ToolLength.Columns.Count > 0)
            {
                DGV_ToolLength.Rows.Clear();
                DGV_ToolLength.Columns.Clear();
            }

            // DataGridView のレイアウト設定
            DGV_ToolLength.Columns.Add(
                new DataGridViewTextBoxColumn()
                {
                    HeaderText = "H Number",
                    Name = "HNumber",
                    ReadOnly = true,
                }
            );
            // HValue is column index 1, the only column the edit handler reacts to.
            var col2 = new DataGridViewTextBoxColumn() { HeaderText = "H Value", Name = "HValue", };
            col2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            DGV_ToolLength.Columns.Add(col2);

            // データ表示
            for (int i = 0; i < 100; i++)
            {
                // Always 100 rows, with 1-based H numbers: row 0 shows H1 via GetOffset(1), and
                // row 99 shows H100. "F3" shows 2.5 as "2.500".
                DGV_ToolLength.Rows.Add(i + 1, thTable.GetOffset(i + 1).ToString("F3"));
            }

            // 値を変更したときの編集イベント
            _toolHCellEndEditHandler = (sender, e) =>
            {
                // Column 0 is read-only, so only HValue edits reach the table.
                if (e.ColumnIndex == 1)
                {
                    var row = DGV_ToolLength.Rows[e.RowIndex];
                    var valueStr = row.Cells["HValue"].Value?.ToString();
                    if (double.TryParse(valueStr, out double hValue))
                    {
                        // Row index plus one maps back to the H number, e.g. an edit on row 4 sets
                        // H5.
                        thTable.SetOffset(e.RowIndex + 1, hValue);
                    }
                    else
                    {
                        MessageBox.Show(
                            "Invalid Value",
                            "Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                        // On bad input the cell shows the table's current offset again.
                        row.Cells["HValue"].Value = thTable.GetOffset(e.RowIndex + 1).ToString("F3");
                    }
                }
            };
            DGV_ToolLength.CellEndEdit += _toolHCellEndEditHandler;
        }
        #endregion

        #region Work Offset Methods
        private void InitWorkOffsetTable(WorkOffsetTable woTable)
        {
            // Kept so PasteToDgvWorkSystem can write into the same table.
            _editingWorkOffsetTable = woTable;

            // WorkOffsetTable変更（ロード・保存後の再読込等）前に旧ハンドラを切り離し、重複登録を防止
            if (_workOffsetCellEndEditHandler != null)
                DGV_WorkSystem.CellEndEdit -= _workOffsetCellEndEditHandler;

            if (DGV_WorkSystem.Columns.Count > 0)
            {
                DGV_WorkSystem.Rows.Clear();
                DGV_WorkSystem.Columns.Clear();
            }

            // DataGridView のレイアウト設定
            var props = new List<string>() { "X", "Y", "Z", "A", "B", "C", "U", "V", "W", };
            // After No. and Offset Code, one column per name in props is added, so axis columns
            // run from index 2 to 10. Axis index is column minus 2, matching GetOffset(j) in X, Y,
            // Z, A, B, C, U, V, W order.
            DGV_WorkSystem.Columns.Add(
                new DataGridViewTextBoxColumn()
                {
                    HeaderText = "No.",
                    Name = "OffsetNumber",
                    ReadOnly = true,
                    Width = 40,
                }
            );
            DGV_WorkSystem.Columns.Add(
                new DataGridViewTextBoxColumn()
                {
                    HeaderText = "Offset Code",
                    Name = "OffsetCode",
                    Width = 100,
                }
            );
            foreach (var prop in props)
            {
                var col3 = new DataGridViewTextBoxColumn() { HeaderText = prop, Name = prop, };
                col3.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                DGV_WorkSystem.Columns.Add(col3);
            }

            // 行を作る
            for (int i = 1; i < WorkOffsetTable.Size; i++)
            {
                // Rows start at offset number 1, and null systems are skipped, so a grid row index
                // need not equal the offset number. If system 3 is null, row 2 holds offset 4; for
                // this reason the handler and paste read the number back from column 0.
                var offsetSystem = woTable.GetOffsetSystem(i);
                if (offsetSystem is null)
                    continue;

                // Two leading cells (number, code) plus nine axis values make 11 cells per row.
                var rows = new object[props.Count + 2];
                rows[0] = i;
                // A null offset code is shown as an empty cell.
                rows[1] = offsetSystem.OffsetCode ?? "";
                for (int j = 0; j < props.Count; j++)
                    rows[j + 2] = offsetSystem.GetOffset(j).ToString("F3");

                DGV_WorkSystem.Rows.Add(rows);
            }

            // 値を変更したときの編集イベント
            _workOffsetCellEndEditHandler = (sender, e) =>
            {
                // 列0番は編集しない
                if ((e.ColumnIndex == 0) || (e.RowIndex < 0))
                    return;

                var row = DGV_WorkSystem.Rows[e.RowIndex];
                var cell = row.Cells[e.ColumnIndex];

                // The boxed int stored in column 0 gives the real offset number, independent of
                // skipped rows.
                var offsetNumber = (int)DGV_WorkSystem[0, e.RowIndex].Value;
                var offsetValueStr = cell.Value?.ToString(); // null安全

                // The offset code is stored unparsed; a null cell value is stored as null.
                if (e.ColumnIndex == 1)
                {
                    // オフセットコード（文字列）の場合
                    woTable.GetOffsetSystem(offsetNumber).OffsetCode = offsetValueStr;
                    cell.Value = offsetValueStr;
                }
                else if (e.ColumnIndex >= 2)
                {
                    // オフセット値の場合
                    var axisIndex = e.ColumnIndex - 2;
                    // Text that does not parse changes nothing in the table, and the cell keeps
                    // the typed text; no message is shown here.
                    if (double.TryParse(offsetValueStr, out double offsetValue))
                    {
                        woTable.SetOffset(offsetNumber, axisIndex, offsetValue);
                        // A parsed value is shown again in "F3" form, e.g. "1" becomes "1.000".
                        cell.Value = offsetValue.ToString("F3");
                    }
                }
            };
            // Stored so the next InitWorkOffsetTable call can detach it.
            DGV_WorkSystem.CellEndEdit += _workOffsetCellEndEditHandler;
        }
        #endregion

        #region Clipboard Paste
        /// <summary>
        /// クリップボードの文字列を解析して二次元リストを返す。
        /// 空の場合は null を返す。
        /// </summary>
        private static string[][] ParseClipboardTable()
        {
            // GetText yields an empty string when the clipboard holds no text, which ends the
            // paste through the null return.
            var clipboardText = Clipboard.GetText();
            if (string.IsNullOrEmpty(clipboardText))
                return null;
            // Trailing line breaks are trimmed so a copied block ending in a newline gives no
            // empty last row. Splitting on '\n' and trimming '\r' per line handles both CRLF and
            // LF. For example, "1\t2\r\n3\t4\r\n" gives [["1","2"],["3","4"]]. Rows may differ in
            // length.
            var lines = clipboardText.TrimEnd('\r', '\n').Split('\n');
            return lines.Select(l => l.TrimEnd('\r').Split('\t')).ToArray();
        }

        /// <summary>
        /// ペーストデータが貼り付け可能な範囲を超える場合にユーザーへ確認を求める。
        /// 超えない場合は確認なしで true を返す。
        /// </summary>
        private static bool ConfirmOverflowPaste(
            int pasteRows,
            int pasteCols,
            int availRows,
            int availCols
        )
        {
            // Data that fits returns true without a prompt. Otherwise Yes returns true, and the
            // callers cut the overflow with Math.Min.
            if (pasteRows <= availRows && pasteCols <= availCols)
                return true;
            var msg =
                $"ペーストデータ（{pasteRows}行×{pasteCols}列）が貼り付け可能な範囲（{availRows}行×{availCols}列）を超えています。\n"
                + "はみ出した部分を切り捨てて実行しますか？";
            return MessageBox.Show(
                    msg,
                    "ペースト確認",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning
                ) == DialogResult.Yes;
        }

        /// <summary>
        /// クリップボードのデータを DGV_ToolLength にペーストする。
        /// 1列目の値を上から貼り付け先の行へ反映し、ToolHTable に反映する。
        /// 貼り付け先が貼り付け開始行以降をすべて覆うのに不足している場合は確認ダイアログを表示する。
        /// 変更は工具長補正テーブルのデータへのみ反映され、ファイルへの保存は行わない。
        /// </summary>
        private void PasteToDgvToolLength()
        {
            // Does nothing until InitToolLengthTable has run and a cell is selected.
            if (_editingToolHTable is null || DGV_ToolLength.CurrentCell is null)
                return;
            var data = ParseClipboardTable();
            if (data is null)
                return;

            var startRow = DGV_ToolLength.CurrentCell.RowIndex;
            // Rows from the current row to the end, e.g. 100 rows with the cursor on row 97 gives
            // 3.
            var availRows = DGV_ToolLength.Rows.Count - startRow;
            int pasteRows = data.Length;

            // Column counts are passed as 1 and 1, so only the row count can trigger the prompt;
            // extra clipboard columns are ignored, not reported.
            if (!ConfirmOverflowPaste(pasteRows, 1, availRows, 1))
                return;

            var rows = Math.Min(pasteRows, availRows);

            for (int i = 0; i < rows; i++)
            {
                var dgRow = startRow + i;
                // Only the first field of each line is used; an empty line becomes "" and fails to
                // parse.
                var cell0 = data[i].Length > 0 ? data[i][0].Trim() : "";
                // Parsing uses the invariant culture, so "1.5" is read the same under any locale;
                // lines that fail are skipped and leave their row unchanged.
                if (double.TryParse(
                        cell0,
                        System.Globalization.NumberStyles.Float,
                        System.Globalization.CultureInfo.InvariantCulture,
                        out double v
                    ))
                {
                    // Row index plus one is the H number, as in the edit handler.
                    _editingToolHTable.SetOffset(dgRow + 1, v);
                    DGV_ToolLength.Rows[dgRow].Cells[1].Value = v.ToString("F3");
                }
            }
        }

        /// <summary>
        /// クリップボードのデータを DGV_WorkSystem にペーストする。
        /// 選択セルを起点に Offset Code と各軸の列へ反映し、WorkOffsetTable に反映する。
        /// 貼り付け先が起点以降をすべて覆うのに不足している場合は確認ダイアログを表示する。
        /// 変更はワークオフセットデータテーブルのデータへのみ反映され、ファイルへの保存は行わない。
        /// </summary>
        private void PasteToDgvWorkSystem()
        {
            if (_editingWorkOffsetTable is null || DGV_WorkSystem.CurrentCell is null)
                return;
            var clip = ParseClipboardTable();
            if (clip is null)
                return;

            var startRow = DGV_WorkSystem.CurrentCell.RowIndex;
            // DGV_WorkSystem の列0（No.・固定列）はペースト起点として使わない。
            // ペーストデータを左から列1（Offset Code）以降へ貼るための対称処理として
            // 起点列は最低でも 1 から始まるようにする。
            var startCol = Math.Max(1, DGV_WorkSystem.CurrentCell.ColumnIndex);

            var availRows = DGV_WorkSystem.Rows.Count - startRow;
            // With 11 columns and the cursor on No. or Offset Code, startCol is 1, so 10 columns
            // are available: the code plus nine axes.
            var availCols = DGV_WorkSystem.Columns.Count - startCol;
            int pasteRows = clip.Length;
            // The widest clipboard row decides whether the overflow prompt appears.
            int pasteCols = clip.Length > 0 ? clip.Max(r => r.Length) : 0;

            if (!ConfirmOverflowPaste(pasteRows, pasteCols, availRows, availCols))
                return;

            var rows = Math.Min(pasteRows, availRows);

            for (int i = 0; i < rows; i++)
            {
                var dgRow = startRow + i;
                // Offset number comes from column 0, not the row index, because of the skipped
                // rows described in InitWorkOffsetTable.
                var offsetNumber = (int)DGV_WorkSystem[0, dgRow].Value;
                // Short clipboard rows write only their own fields and leave the remaining cells
                // alone.
                var colsPasted = Math.Min(clip[i].Length, availCols);

                for (int j = 0; j < colsPasted; j++)
                {
                    var dgCol = startCol + j;
                    var val = clip[i][j].Trim();
                    // Column 1 takes the trimmed text as the offset code; columns from 2 on are
                    // axis values.
                    if (dgCol == 1)
                    {
                        // 文字列の場合
                        _editingWorkOffsetTable
                            .GetOffsetSystem(offsetNumber)!
                            .OffsetCode = val;
                        DGV_WorkSystem.Rows[dgRow].Cells[dgCol].Value = val;
                    }
                    else if (dgCol >= 2)
                    {
                        // 数値
                        var axisIndex = dgCol - 2;
                        if (double.TryParse(
                                val,
                                System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out double v
                            ))
                        {
                            // Axis index is the grid column minus 2; fields that do not parse are
                            // skipped.
                            _editingWorkOffsetTable.SetOffset(offsetNumber, axisIndex, v);
                            DGV_WorkSystem.Rows[dgRow].Cells[dgCol].Value = v.ToString("F3");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// クリップボードのデータを DGV_SimTable にペーストする。
        /// 1列目（Name）と2列目（Value）の各列へ反映し、SimTable に反映する。
        /// 貼り付け先が起点以降をすべて覆うのに不足している場合は確認ダイアログを表示する。
        /// </summary>
        private void PasteToDgvSimTable()
        {
            if (_editingSimTable is null || DGV_SimTable.CurrentCell is null)
                return;
            var clip = ParseClipboardTable();
            if (clip is null)
                return;

            var startRow = DGV_SimTable.CurrentCell.RowIndex;
            // DGV_SimTable の列0（Index・固定列）はペースト起点として使わない。
            // ペーストデータを左から列1（Name）以降へ貼るための対称処理として
            // 起点列は最低でも 1 から始まるようにする。
            var startCol = Math.Max(1, DGV_SimTable.CurrentCell.ColumnIndex);

            var availRows = DGV_SimTable.Rows.Count - startRow;
            // The grid has three columns, so starting on Name allows 2 columns and starting on
            // Value allows 1.
            var availCols = DGV_SimTable.Columns.Count - startCol;
            int pasteRows = clip.Length;
            int pasteCols = clip.Length > 0 ? clip.Max(r => r.Length) : 0;

            if (!ConfirmOverflowPaste(pasteRows, pasteCols, availRows, availCols))
                return;

            var rows = Math.Min(pasteRows, availRows);

            for (int i = 0; i < rows; i++)
            {
                var dgRow = startRow + i;
                // Ragged rows write only as many fields as they contain, capped at the available
                // columns.
                var colsPasted = Math.Min(clip[i].Length, availCols);

                // startCol >= 1 なので常に Name（列1）から書き込まれる
                for (int j = 0; j < colsPasted; j++)
                {
                    var dgCol = startCol + j;
                    var val = clip[i][j].Trim();
                    // dgRow is passed straight to SimTable as its index, relying on the one-to-one
                    // row layout built in InitSimTable.
                    if (dgCol == 1)
                    {
                        // Name（文字列）
                        _editingSimTable.SetName(dgRow, val);
                        DGV_SimTable.Rows[dgRow].Cells[dgCol].Value = val;
                    }
                    else if (dgCol == 2)
                    {
                        // Value（数値）
                        if (double.TryParse(
                                val,
                                System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture,
                                out double v
                            ))
                        {
                            _editingSimTable.SetValue(dgRow, v);
                            // Shown in "G" form, the same as in the edit handler.
                            DGV_SimTable.Rows[dgRow].Cells[dgCol].Value = v.ToString("G");
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer's components container when disposing, then defers to UserControl.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
