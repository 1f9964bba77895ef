/*
 * Checks soft limits on the nine axes and edits the setup tables, the Init tab and manual axis
 * moves for the simulator panel. Limit overruns are caught two ways: per position while the
 * simulation runs, and from the simulator's prescan list, which is shown once per distinct
 * message. Each DataGridView editor (sim table, tool H, work offsets, limits) removes its earlier
 * CellEndEdit handler before rebuilding. Each writes valid edits back to its model and calls
 * MarkSimRebuildPending. Manual moves and jogging share `_currentAxis_ForManualMove`, which holds
 * machine (G53) coordinates; `_manualMove` is a scratch copy that is committed only after
 * TryManualMove passes. After any move the panel labels are refreshed first and then the
 * animation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using static ELVOVEX.Libs.GCodeBlockSim;

namespace IxneRa
{
	public partial class SIMPanel : UserControl, SIMPanelIntf
	{
		/// <summary> シミュレーション実行中のリミット超過チェック（CurrentPos の更新直後に呼ぶ） </summary>
		private void CheckRuntimeLimit_DuringExecution(double[]? pos)
		{
			// Nothing to check without a position or when neither limit array is set.
			if (pos == null) return;
			if (_simLimitPlus == null && _simLimitMinus == null) return;

			// Only the first nine axes are checked, and an axis past the end of a limit array is
			// not checked on that side. Example: pos[0]=105 with plus limit 100 marks axis 0.
			int n = Math.Min(pos.Length, 9);
			for (int i = 0; i < n; i++) {
				bool over = (_simLimitPlus != null && i < _simLimitPlus.Length && pos[i] > _simLimitPlus[i]) ||
							(_simLimitMinus != null && i < _simLimitMinus.Length && pos[i] < _simLimitMinus[i]);
				if (over) MarkAxisLimitError(i, fromExecution: true);
			}
		}

		/// <summary> プリスキャンで検出したリミット超過を一度だけダイアログ表示する </summary>
		private void NotifyLimitOverFromAnalysis(SimGCode sim)
		{
			// Clearing the signature when there are no overruns lets the same set of errors show a
			// dialog again if it comes back later.
			if (sim == null || !sim.HasLimitOver) {
				_lastLimitMsgSignature = null;
				return;
			}

			// Entries are deduplicated by (line, axis), so two reports of Z on the same line count
			// once.
			var seen = new HashSet<(int line, int axis)>();
			var sb = new StringBuilder();
			int shown = 0, total = 0;
			foreach (var e in sim.LimitOverList) {
				if (!seen.Add((e.GLineIndex, e.AxisIndex))) continue;
				total++;
				// At most 30 lines are listed, but total keeps counting. For example, 45 unique
				// entries give 30 lines plus "...他 15 件".
				if (shown >= 30) continue;
				string axisLabel = (e.AxisIndex >= 0 && e.AxisIndex < _limitAxisNames.Length)
					? _limitAxisNames[e.AxisIndex] : e.AxisIndex.ToString();
				// GLineIndex is zero-based, so one is added for the displayed line number.
				sb.AppendLine($"{e.GLineIndex + 1}行目: {axisLabel}軸");
				shown++;
			}
			if (total > shown) sb.AppendLine($"...他 {total - shown} 件");

			string sig = sb.ToString();
			if (sig == _lastLimitMsgSignature) return; // 同じ内容は再表示しない（Rhino 再起動でリセット）
			_lastLimitMsgSignature = sig;

			ElvovexRhinoWinForms.MessageOK(
				"Gコードにソフトリミット超過があります（シミュレーションは最後まで実行できます）：\n" + sig,
				"リミット超過");
		}

		/// <summary> プロジェクト再読込時など、リミット超過強調を解除 </summary>
		private void ClearLimitErrorHighlight()
		{
			// Latched axes are cleared before the background and labels are repainted.
			// EnsurePosLabels runs before PosLabels is indexed.
			_limitErrorAxesLatched.Clear();
			_limitErrorHighlighted = false;
			ApplyGCodeBackColor();
			EnsurePosLabels();
			for (int i = 0; i < PosLabels.Length; i++) PosLabels[i].BackColor = Color.Transparent;
		}

		// ==================== シミュレートタブ（SimTable / ToolH / WorkOffset） ====================

		/// <summary> SimTable の DGV 初期化（旧 Page_SimTable 構築のみ部分） </summary>
		internal void InitSimTable(SimTable simTable)
		{
			// Detaching the previous handler keeps repeated initialisation from stacking handlers
			// that write into an older table.
			if (_simTableCellEndEditHandler != null)
				DGV_SimTable.CellEndEdit -= _simTableCellEndEditHandler;
			if (DGV_SimTable.Columns.Count > 0) { DGV_SimTable.Rows.Clear(); DGV_SimTable.Columns.Clear(); }

			DGV_SimTable.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "Index", Name = "SimIndex", ReadOnly = true, Width = 60
			});
			DGV_SimTable.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "Name", Name = "SimName", Width = 180
			});
			DGV_SimTable.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "Value", Name = "SimValue", Width = 100,
				DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
			});

			// The handler captures this call's simTable. Row index equals table index because rows
			// are added in order 0..Size-1.
			_simTableCellEndEditHandler = (sender, e) => {
				int row = e.RowIndex;
				if (e.ColumnIndex == 1) {
					var nameCell = DGV_SimTable.Rows[row].Cells["SimName"];
					// A cleared name cell is stored as an empty string rather than null.
					simTable.SetName(row, nameCell.Value?.ToString() ?? "");
				} else if (e.ColumnIndex == 2) {
					var valCell = DGV_SimTable.Rows[row].Cells["SimValue"];
					// A parse failure restores the cell from the table and returns without
					// flagging a rebuild. A valid value is written and then shown again in "G"
					// format.
					if (double.TryParse(valCell.Value?.ToString(), out double val)) {
						simTable.SetValue(row, val);
						valCell.Value = val.ToString("G");
					} else {
						MessageBox.Show("Invalid Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						valCell.Value = simTable.GetValue(row).ToString("G");
						return;
					}
				}
				// Reached after a name edit or a valid value edit.
				MarkSimRebuildPending();
			};
			DGV_SimTable.CellEndEdit += _simTableCellEndEditHandler;

			for (int i = 0; i < SimTable.Size; i++)
				DGV_SimTable.Rows.Add(i, simTable.GetName(i), simTable.GetValue(i).ToString("G"));
		}

		/// <summary> 工具H補正テーブルの DGV 初期化 </summary>
		internal void InitToolLengthTable(ToolHTable thTable)
		{
			if (_toolHCellEndEditHandler != null)
				DGV_ToolLength.CellEndEdit -= _toolHCellEndEditHandler;
			if (DGV_ToolLength.Columns.Count > 0) { DGV_ToolLength.Rows.Clear(); DGV_ToolLength.Columns.Clear(); }
			DGV_ToolLength.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "H Number", Name = "HNumber", ReadOnly = true
			});
			DGV_ToolLength.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "H Value", Name = "HValue",
				DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
			});

			// H numbers are one-based: row r edits H(r+1), so row 0 edits H1.
			_toolHCellEndEditHandler = (sender, e) => {
				if (e.ColumnIndex == 1) { // H Value 列のみ編集対象
					var row = DGV_ToolLength.Rows[e.RowIndex];
					var valCell = row.Cells["HValue"];
					if (double.TryParse(valCell.Value?.ToString(), out double val)) {
						thTable.SetOffset(e.RowIndex + 1, val);
						// Valid values are redisplayed with three decimals. Invalid text restores
						// the stored offset and skips the rebuild flag.
						valCell.Value = val.ToString("F3");
					} else {
						MessageBox.Show("無効な数値が入力されました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						valCell.Value = thTable.GetOffset(e.RowIndex + 1).ToString("F3");
						return;
					}
					MarkSimRebuildPending();
				}
			};
			DGV_ToolLength.CellEndEdit += _toolHCellEndEditHandler;

			// Always shows 100 rows, H1 to H100.
			for (int i = 0; i < 100; i++) {
				DGV_ToolLength.Rows.Add(i + 1, thTable.GetOffset(i + 1).ToString("F3"));
			}
		}

		/// <summary> ワーク座標系補正テーブルの DGV 初期化 </summary>
		private void InitWorkOffsetTable(WorkOffsetTable woTable)
		{
			// The handler reads this field at edit time, so it edits whichever table was passed to
			// the latest call.
			_editingWorkOffsetTable = woTable;

			if (_workOffsetCellEndEditHandler != null)
				DGV_WorkSystem.CellEndEdit -= _workOffsetCellEndEditHandler;

			if (DGV_WorkSystem.Columns.Count > 0) { DGV_WorkSystem.Rows.Clear(); DGV_WorkSystem.Columns.Clear(); }
			// Nine axis columns follow the No. and Offset Code columns. The handler maps column
			// index minus 2 to the axis index.
			string[] axisNames = { "X", "Y", "Z", "A", "B", "C", "U", "V", "W" };
			DGV_WorkSystem.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "No.", Name = "OffsetNumber", ReadOnly = true, Width = 40 });
			DGV_WorkSystem.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Offset Code", Name = "OffsetCode", Width = 100 });
			foreach (var axis in axisNames)
				DGV_WorkSystem.Columns.Add(new DataGridViewTextBoxColumn {
					HeaderText = axis, Name = axis,
					DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
				});

			// Numbering starts at 1 and null entries are skipped. Row position may therefore
			// differ from offset number, so the handler reads the number from the OffsetNumber
			// cell.
			for (int i = 1; i < WorkOffsetTable.Size; i++) {
				var offsetSystem = woTable.GetOffsetSystem(i);
				if (offsetSystem == null) continue;
				var values = new object[axisNames.Length + 2];
				values[0] = i;
				values[1] = offsetSystem.OffsetCode ?? "";
				for (int j = 0; j < axisNames.Length; j++)
					values[j + 2] = offsetSystem.GetOffset(j).ToString("F3");
				DGV_WorkSystem.Rows.Add(values);
			}

			_workOffsetCellEndEditHandler = (sender, e) => {
				// col 0 = No.（読み取り専用）、col 1 = OffsetCode、col 2..9 = XYZABCUVW
				if (e.ColumnIndex < 1) return; // No. 列は変更不可

				var row = DGV_WorkSystem.Rows[e.RowIndex];
				int offsetNumber = Convert.ToInt32(row.Cells["OffsetNumber"].Value);
				var offsetSystem = _editingWorkOffsetTable.GetOffsetSystem(offsetNumber);
				if (offsetSystem == null) return;

				if (e.ColumnIndex == 1) {
					// OffsetCode 列
					offsetSystem.OffsetCode = row.Cells["OffsetCode"].Value?.ToString() ?? "";
				} else {
					// 数値列 → axisIndex = columnIndex - 2
					int axisIndex = e.ColumnIndex - 2;
					// Guards against a column index beyond the nine axis columns.
					if (axisIndex < axisNames.Length) {
						var cell = row.Cells[e.ColumnIndex];
						if (double.TryParse(cell.Value?.ToString(), out double val)) {
							offsetSystem.SetOffset(axisIndex, val);
							cell.Value = val.ToString("F3");
						} else {
							MessageBox.Show("無効な数値が入力されました。", "エラー",
								MessageBoxButtons.OK, MessageBoxIcon.Error);
							// Invalid text restores the stored offset and returns without flagging
							// a rebuild.
							cell.Value = offsetSystem.GetOffset(axisIndex).ToString("F3");
							return;
						}
					}
				}
				MarkSimRebuildPending();
			};

			DGV_WorkSystem.CellEndEdit += _workOffsetCellEndEditHandler;
		}

		/// <summary> リミットタブ（DGV_Limit）を構築。X,Y,Z,4,5,6,7,8,9 軸の＋／－リミットを表示 </summary>
		private void InitLimitTable(MachineData machine)
		{
			if (_limitCellEndEditHandler != null)
				DGV_Limit.CellEndEdit -= _limitCellEndEditHandler;
			if (DGV_Limit.Columns.Count > 0) { DGV_Limit.Rows.Clear(); DGV_Limit.Columns.Clear(); }

			DGV_Limit.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "軸", Name = "LimitAxis", ReadOnly = true, Width = 36
			});
			DGV_Limit.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "リミット－", Name = "LimitMinus", Width = 90,
				DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
			});
			DGV_Limit.Columns.Add(new DataGridViewTextBoxColumn {
				HeaderText = "リミット＋", Name = "LimitPlus", Width = 90,
				DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
			});

			// Limits are comma-separated strings, and blank or whitespace gives no entries.
			// Example: "-100,-200" fills X and Y, and the remaining rows stay blank.
			string[] minusArr = string.IsNullOrWhiteSpace(machine.LimitMinus)
				? Array.Empty<string>()
				: machine.LimitMinus.Split(',');
			string[] plusArr = string.IsNullOrWhiteSpace(machine.LimitPlus)
				? Array.Empty<string>()
				: machine.LimitPlus.Split(',');

			for (int i = 0; i < _limitAxisNames.Length; i++) {
				string minusVal = (i < minusArr.Length) ? minusArr[i].Trim() : "";
				string plusVal = (i < plusArr.Length) ? plusArr[i].Trim() : "";
				DGV_Limit.Rows.Add(_limitAxisNames[i], minusVal, plusVal);
			}

			// Any cell edit rebuilds both strings from every row, not only the edited cell.
			_limitCellEndEditHandler = (sender, e) => {
				// Machine の LimitPlus/LimitMinus にDGVの全行の値を書き戻す
				machine.LimitMinus = BuildLimitStr("LimitMinus");
				machine.LimitPlus = BuildLimitStr("LimitPlus");
				MarkSimRebuildPending();
			};
			DGV_Limit.CellEndEdit += _limitCellEndEditHandler;
		}

		/// <summary> DGVの指定列の値をカンマ区切り文字列にする（末尾の空欄は除く） </summary>
		private string BuildLimitStr(string columnName)
		{
			// Inner blanks stay as empty fields. Example: rows "-100", "", "-50", "", "" give
			// "-100,,-50".
			var vals = new List<string>();
			foreach (DataGridViewRow row in DGV_Limit.Rows) {
				// Skips the placeholder row used for adding new rows.
				if (row.IsNewRow) continue;
				vals.Add(row.Cells[columnName].Value?.ToString().Trim() ?? "");
			}
			// 末尾の連続空文字を削る（全て空なら空文字を返す）
			while (vals.Count > 0 && string.IsNullOrEmpty(vals[vals.Count - 1]))
				vals.RemoveAt(vals.Count - 1);
			return string.Join(",", vals);
		}

		// ==================== Init タブ ====================

		private void EnsureInitTab()
		{
			// The tab is built once; later calls return at once.
			if (_tabInit != null) return;

			_tabInit = new TabPage {
				Name = "TabInit", Text = "Init", UseVisualStyleBackColor = true,
				Padding = new Padding(3)
			};

			var layout = new TableLayoutPanel {
				Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2,
				Padding = new Padding(6)
			};
			// Fixed 120 px label column, with the editor column taking the rest.
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

			_txtInitialPos = CreateRowTextBox();
			_txtSimPreModalCode = CreateRowTextBox();
			_txtG00Feed = CreateRowTextBox();
			_txtATCPos = CreateRowTextBox();
			_chkAcceptUnknownCode = new CheckBox {
				Text = "未知のコードを許容する",
				AutoSize = true,
				Anchor = AnchorStyles.Left,
				Margin = new Padding(3, 3, 6, 3),
			};

			// Edits are written back on Leave with trimmed text. Initial position and pre-modal
			// code define the start state, so they also reset the simulator. `_initTabLoading`
			// blocks write-back while values are being loaded.
			_txtInitialPos.Leave += (_, _) => { if (!_initTabLoading) { Machine.InitialPos = _txtInitialPos.Text.Trim(); InitializeSimToInitialState(); MarkSimRebuildPending(); } };
			_txtSimPreModalCode.Leave += (_, _) => { if (!_initTabLoading) { Machine.SimPreModalCode = _txtSimPreModalCode.Text.Trim(); InitializeSimToInitialState(); MarkSimRebuildPending(); } };
			_txtATCPos.Leave += (_, _) => { if (!_initTabLoading) { Machine.ATCPos = _txtATCPos.Text.Trim(); MarkSimRebuildPending(); } };
			_txtG00Feed.Leave += (_, _) => {
				if (!_initTabLoading) {
					// Unparseable feed text is ignored, and the machine keeps its previous
					// G00Feed.
					if (double.TryParse(_txtG00Feed.Text.Trim(), out double v)) {
						Machine.G00Feed = v;
						MarkSimRebuildPending();
					}
				}
			};
			_chkAcceptUnknownCode.CheckedChanged += (_, _) => {
				if (!_initTabLoading) {
					Machine.AcceptUnknownCode = _chkAcceptUnknownCode.Checked;
					MarkSimRebuildPending();
				}
			};

			addLayoutRow(layout, "初期位置:", _txtInitialPos);
			addLayoutRow(layout, "モーダル初期値:", _txtSimPreModalCode);
			addLayoutRow(layout, "急速フィード:", _txtG00Feed);
			addLayoutRow(layout, "ATC待機位置:", _txtATCPos);
			// The checkbox goes in the editor column of a new auto-sized row, with no label beside
			// it.
			int row = layout.RowCount;
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.Controls.Add(_chkAcceptUnknownCode, 1, row);
			layout.RowCount++;

			_tabInit.Controls.Add(layout);
			TabControlSetup.TabPages.Add(_tabInit);
		}

		private void LoadInitTabFromMachine(MachineData? m)
		{
			// Ensures the controls exist even when no machine is given.
			EnsureInitTab();
			if (m == null) return;

			// Setting Text and Checked from code raises the handlers, so the flag suppresses them.
			// Resetting it in finally keeps an exception from leaving the handlers disabled.
			_initTabLoading = true;
			try {
				_txtInitialPos.Text = m.InitialPos ?? "";
				_txtSimPreModalCode.Text = m.SimPreModalCode ?? "";
				_txtG00Feed.Text = m.G00Feed.ToString("G");
				_txtATCPos.Text = m.ATCPos ?? "";
				_chkAcceptUnknownCode.Checked = m.AcceptUnknownCode;
			} finally {
				_initTabLoading = false;
			}
		}

		private void UpdateInitTabEditable(bool editable)
		{
			if (_tabInit == null) return;

			// Read-only fields get a light gray background.
			var bg = editable ? SystemColors.Window : Color.FromArgb(245, 245, 245);
			foreach (var txt in new[] { _txtInitialPos, _txtSimPreModalCode, _txtG00Feed, _txtATCPos }) {
				txt.ReadOnly = !editable;
				txt.BackColor = bg;
			}
			_chkAcceptUnknownCode.Enabled = editable;
		}

		// ==================== シミュレーター制御 ====================

		private int GetAxisRadio()
		{
			// The index matches position array order (X=0 … W=8), and -1 means no axis is
			// selected.
			if (RbX.Checked) return 0;
			if (RbY.Checked) return 1;
			if (RbZ.Checked) return 2;
			if (RbA.Checked) return 3;
			if (RbB.Checked) return 4;
			if (RbC.Checked) return 5;
			if (RbU.Checked) return 6;
			if (RbV.Checked) return 7;
			if (RbW.Checked) return 8;
			return -1;
		}

		private double GetStepRadio()
		{
			// Step in machine units. No selection gives 0, so a press moves nothing.
			if (Rb1.Checked) return 0.001;
			if (Rb10.Checked) return 0.01;
			if (Rb100.Checked) return 0.1;
			if (Rb1000.Checked) return 1.0;
			return 0;
		}

		/// <summary> 手動移動や初期位置直後に画面の現在位置表示だけを更新する軽量処理 </summary>
		private void UpdateCurrentPosition_ForPanel(double[] Pos)
		{
			// Shows command (work) coordinates through the executing block unless the G53 box is
			// checked. The manual-move array always keeps the machine position passed in.
			double[] PosIn = Pos;
			if (!CbxG53Pos.Checked && GCodeSim?.Current != null
			 && GCodeSim.Current.ExecBlockIndex >= 0
			 && GCodeSim.Current.ExecBlockIndex < GCodeSim.SimBlocks.Count) {
				var b1 = GCodeSim.SimBlocks[GCodeSim.Current.ExecBlockIndex];
				PosIn = b1.ToCommandPos(Pos);
			}
			// Expects at least nine elements in both arrays.
			for (int i = 0; i < 9; i++) {
				SetAxisPosLabel(i, PosIn[i]);
				_currentAxis_ForManualMove[i] = Pos[i]; // 手動移動用は常にG53（マシン位置）
			}
			// ﾜｰｸ座標系ラベル・工具長ラベル・Gコードモーダルラベルを更新
			var blk = (GCodeSim?.Current != null && GCodeSim.Current.ExecBlockIndex >= 0
					&& GCodeSim.Current.ExecBlockIndex < GCodeSim.SimBlocks.Count)
				? GCodeSim.SimBlocks[GCodeSim.Current.ExecBlockIndex]
				: _preModalBlock;   // 初期状態（モーダル初期値設定）を反映
			// `blk` falls back to `_preModalBlock` before any block has executed. The work-system
			// label shows only for a positive G_WorkSystem with a non-empty offset code.
			string wkSysStr = (blk != null && blk.G_WorkSystem > 0)
				? (Machine?.WorkOffsetTable?.GetOffsetSystem(blk.G_WorkSystem)?.OffsetCode ?? "")
				: "";
			if (!string.IsNullOrEmpty(wkSysStr)) { LblWkSys.Text = wkSysStr; LblWkSys.Visible = true; } else LblWkSys.Visible = false;
			// 工具長ラベル（G43/G44/G49）、工具径ラベル（G41/G42/G40）+ Ｄ補正番号
			string toolLengthStr = "";
			// G43/G44 shows only with H>0, value 0 shows G49, and other values show nothing.
			// Example: G43 H5 with G41 D2 gives "G43H5 G41D2".
			if (blk != null && (blk.G_FixToolLength == 43 || blk.G_FixToolLength == 44) && blk.HCode > 0)
				toolLengthStr = $"G{blk.G_FixToolLength}H{blk.HCode}";
			else if (blk != null && blk.G_FixToolLength == 0)
				toolLengthStr = "G49";
			string toolRadiusStr = "";
			if (blk != null && (blk.G_FixToolRadius == 41 || blk.G_FixToolRadius == 42) && blk.DCode > 0)
				toolRadiusStr = $"G{blk.G_FixToolRadius}D{blk.DCode}";
			else if (blk != null && blk.G_FixToolRadius == 0)
				toolRadiusStr = "G40";
			var tlCombined = string.Join(" ", new[] { toolLengthStr, toolRadiusStr }.Where(s => !string.IsNullOrEmpty(s)));
			if (!string.IsNullOrEmpty(tlCombined)) { LblToolLength.Text = tlCombined; LblToolLength.Visible = true; } else LblToolLength.Visible = false;
			// Gコードモーダルラベル：ブロックのモーダル状態を人間読みに変換して表示
			string modalStr = blk?.Modal.ToModalString(Machine?.WorkOffsetTable) ?? "";
			if (!string.IsNullOrEmpty(modalStr)) { LblModal.Text = modalStr; LblModal.Visible = true; } else LblModal.Visible = false;
		}

		private void UpdateAnimationFromManualPos()
		{
			var machine = MachineSim;
			// Does nothing while animation is off or no simulator exists.
			if (machine == null || !machine.AnimationEnable || GCodeSim == null) return;

			// Without a current position, it is seeded from a clone of the first block's start
			// position, then the pre-modal block; if neither exists there is nothing to animate.
			if (GCodeSim.Current.CurrentPos == null) {
				if (GCodeSim.SimBlocks?.Count > 0) GCodeSim.Current.CurrentPos = (AxisPos)GCodeSim.SimBlocks[0].FromPos.Clone();
				else if (_preModalBlock != null) GCodeSim.Current.CurrentPos = (AxisPos)_preModalBlock.FromPos.Clone();
				else return;
			}
			// Copies the manual position into the simulator, limited to the shorter of the two
			// arrays.
			for (int i = 0; i < _currentAxis_ForManualMove.Length && i < GCodeSim.Current.CurrentPos.Pos.Length; i++)
				GCodeSim.Current.CurrentPos.Pos[i] = _currentAxis_ForManualMove[i];

			machine.SimulateCurrent(GCodeSim, false);
		}

		/// <summary> 初期モーダルじょうたいを反映し、現在位置を再取得 </summary>
		private void InitializeSimToInitialState()
		{
			if (Machine == null) return;

			// Replaces the simulator with a new one holding an empty block list, so earlier
			// program blocks are dropped.
			GCodeSim = new SimGCode(Machine);
			GCodeSim.SimBlocks = new List<ELVOVEX.Libs.GCodeBlockSim>();

			double[] posArr;
			// Fallback chain: pre-modal state, then CreateInitialAxisPos, then nine zeros with no
			// current position.
			try {
				_preModalBlock = GCodeSim.CreatePreModalState();
				GCodeSim.PreModalBlock = _preModalBlock; // ソフトリミットチェックに登録
				GCodeSim.Current.CurrentPos = (AxisPos)_preModalBlock.FromPos.Clone();
				posArr = _preModalBlock.FromPos.Pos;
			} catch (Exception ex) {
				// PreModalState 構築中の想定外例外は無視してフォールバック
				ELVOVEX.Libs.RhUtils.DebugStr("[SIMPanel] InitializeSimToInitialState fallback: " + ex.Message);
				_preModalBlock = null;
				try {
					GCodeSim.Current.CurrentPos = GCodeSim.CreateInitialAxisPos();
					posArr = GCodeSim.Current.CurrentPos.Pos;
				} catch (Exception ex2) {
					ELVOVEX.Libs.RhUtils.DebugStr("[SIMPanel] CreateInitialAxisPos failed: " + ex2.Message);
					GCodeSim.Current.CurrentPos = null;
					// With CurrentPos null and no blocks or pre-modal block, the animation update
					// that follows returns early.
					posArr = new double[9];
				}
			}

			for (int i = 0; i < _currentAxis_ForManualMove.Length && i < posArr.Length; i++)
				_currentAxis_ForManualMove[i] = posArr[i];

			// Labels are updated before the animation, both from the reset position.
			UpdateCurrentPosition_ForPanel(_currentAxis_ForManualMove);
			UpdateAnimationFromManualPos();
		}

		// ==================== 手動移動（＋／－ボタン）====================

		/// <summary>
		/// 指定軸・方向に手動移動してよいか確認する。
		/// 移動先がリミットを超える場合は falseを返し、ラベルにエラー表示する。
		/// </summary>
		private bool TryManualMove(int axisIndex, bool isPlus, double newPos)
		{
			// Without a machine every move is allowed.
			if (Machine == null) return true;

			double[]? limPlus = null;
			double[]? limMinus = null;
			// A failure building either array is swallowed, so that side is treated as unlimited.
			try { limPlus = Machine.CreateArray_LimitPlus(); } catch { }
			try { limMinus = Machine.CreateArray_LimitMinus(); } catch { }

			string axisLabel = (axisIndex < _limitAxisNames.Length) ? _limitAxisNames[axisIndex] : axisIndex.ToString();

			// Only the limit in the direction of travel is checked. For example, an axis already
			// below its minus limit can still move plus.
			if (isPlus) {
				if (limPlus != null && axisIndex < limPlus.Length && newPos > limPlus[axisIndex]) {
					LblLimitError.Text = "＋リミット超過 (" + axisLabel + ")";
					LblLimitError.Visible = true;
					_limitErrorIsPlus = true;
					MarkAxisLimitError(axisIndex, fromExecution: false);
					return false;
				}
			} else {
				if (limMinus != null && axisIndex < limMinus.Length && newPos < limMinus[axisIndex]) {
					LblLimitError.Text = "－リミット超過 (" + axisLabel + ")";
					LblLimitError.Visible = true;
					_limitErrorIsPlus = false;
					MarkAxisLimitError(axisIndex, fromExecution: false);
					return false;
				}
			}
			// 正常移動中はエラー表示を消す（安全な方向に戻ってきたとき）
			if (LblLimitError.Visible && _limitErrorIsPlus != isPlus)
				LblLimitError.Visible = false;
			return true;
		}

		private void BtnPlusMinus_Click(object? sender, EventArgs e)
		{
			// In jog mode, movement comes from the timer started on mouse down instead.
			if (CbJog.Checked) return;
			int axisIndex = GetAxisRadio();
			if (axisIndex < 0) return;

			// 作業用コピーを初期化（無視される軸は含む全要素を現在値で初期化）
			for (int i = 0; i < 9; i++) _manualMove[i] = _currentAxis_ForManualMove[i];

			double delta = GetStepRadio();
			// Any sender other than BtnMinus counts as plus.
			bool isPlus = sender == BtnMinus ? false : true;
			if (!isPlus) delta = -delta;
			// Example: X=10 with step 0.1 gives 10.1 for plus and 9.9 for minus.
			double newPos = _currentAxis_ForManualMove[axisIndex] + delta;

			// リミットチェック
			if (!TryManualMove(axisIndex, isPlus, newPos)) return;

			_manualMove[axisIndex] = newPos;
			UpdateCurrentPosition_ForPanel(_manualMove);
			UpdateAnimationFromManualPos();
		}

		private void CreateTimer()
		{
			// Ticks every 100 ms, and the timer is added to the components container.
			jog_timer = new System.Windows.Forms.Timer(components);
			jog_timer.Interval = 100;
			jog_timer.Tick += new EventHandler(JogTimer_Tick);
		}

		private void BtnPlusMinus_MouseDown(object? sender, MouseEventArgs e)
		{
			// Mouse down starts and mouse up stops the timer. JogBtn records which button the tick
			// should act on.
			if (CbJog.Checked) {
				if (jog_timer == null) CreateTimer();
				jog_timer!.Start();
				JogBtn = sender;
			}
		}

		private void BtnPlusMinus_MouseUp(object? sender, MouseEventArgs e)
		{
			if (CbJog.Checked) {
				if (jog_timer == null) CreateTimer();
				jog_timer!.Stop();
				JogBtn = sender;
			}
		}

		private void JogTimer_Tick(object? sender, EventArgs e)
		{
			// Ignores ticks arriving after the control is disposed or before its handle exists.
			if (this.IsDisposed || !this.IsHandleCreated) return;
			int axisIndex = GetAxisRadio();
			if (axisIndex < 0) return;

			for (int i = 0; i < 9; i++) _manualMove[i] = _currentAxis_ForManualMove[i];

			if (JogBtn == BtnOrg) {
				// Org ボタン長押し：現在値から0に向かって1ステップずつ移動し、0に達したら停止
				double curPos = _currentAxis_ForManualMove[axisIndex];
				// 誤差吸収のため epsilon(1e-10) で 0 近傍を判定
				if (Math.Abs(curPos) < 1e-10) { jog_timer!.Stop(); return; }
				double step = GetStepRadio();
				// -/+ どちらの方向に寄せるか
				bool isPlusDir = curPos < 0.0;
				// The clamp lands exactly on zero. Example: 0.25 with step 0.1 goes 0.15, 0.05,
				// then Max(0, -0.05) = 0, and the timer stops.
				double newPos = isPlusDir ? Math.Min(0.0, curPos + step) : Math.Max(0.0, curPos - step);
				// A limit overrun stops jogging as well as refusing the step.
				if (!TryManualMove(axisIndex, isPlusDir, newPos)) { jog_timer!.Stop(); return; }
				_manualMove[axisIndex] = newPos;
				UpdateCurrentPosition_ForPanel(_manualMove);
				UpdateAnimationFromManualPos();
				// 0に達したところで停止（非浮動小数の精度誤差も考慮）
				if (Math.Abs(newPos) < 1e-10) jog_timer!.Stop();
			} else {
				// Plus or minus button held: one step per tick until released or a limit is hit.
				double delta = GetStepRadio();
				bool isPlus = JogBtn == BtnMinus ? false : true;
				if (!isPlus) delta = -delta;
				double newPos = _currentAxis_ForManualMove[axisIndex] + delta;

				// リミットチェック：超過する場合はタイマーを止めて移動しない
				if (!TryManualMove(axisIndex, isPlus, newPos)) {
					jog_timer!.Stop();
					return;
				}
				_manualMove[axisIndex] = newPos;
				UpdateCurrentPosition_ForPanel(_manualMove);
				UpdateAnimationFromManualPos();
			}
		}

		/// <summary>Org ボタン：クリックで正負どちらの方向でも1ステップずつ 0 に向け移動。既に 0 なら何もしない</summary>
		private void BtnOrg_Click(object? sender, EventArgs e)
		{
			if (CbJog.Checked) return;   // JOG中はタイマー処理に任せる
			int axisIndex = GetAxisRadio();
			if (axisIndex < 0) return;

			double curPos = _currentAxis_ForManualMove[axisIndex];
			if (Math.Abs(curPos) < 1e-10) return;   // 既に原点位置（誤差吸収）

			double step = GetStepRadio();
			bool isPlusDir = curPos < 0.0;
			// One click moves one step toward zero, clamped so it never passes zero.
			double newPos = isPlusDir ? Math.Min(0.0, curPos + step) : Math.Max(0.0, curPos - step);
			if (!TryManualMove(axisIndex, isPlusDir, newPos)) return;

			// The scratch copy is filled only after the limit check passes.
			for (int i = 0; i < 9; i++) _manualMove[i] = _currentAxis_ForManualMove[i];
			_manualMove[axisIndex] = newPos;
			UpdateCurrentPosition_ForPanel(_manualMove);
			UpdateAnimationFromManualPos();
		}
	}
}
