/*
 * Provides a user control for browsing, copying, deleting and editing a list of machine settings
 * held in a MachineDataList. Picking a name in the combo box loads that MachineData into the text
 * boxes, radio buttons and three grids. The grids are bound to a copy of the item's tables, so
 * grid edits touch only the copy until the write button copies them back. A browse/edit mode
 * decides which controls can be changed, and the write and cancel handlers use the remembered edit
 * target and copy flags to save, revert or remove entries. SetDataList must run before any handler
 * that reads DataList, and OnSave is raised after the write and use actions.
 */
namespace ELVOVEX.Forms {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using ELVOVEX.Libs;

	public partial class Cam_UI_Machine : UserControl {
		
		/// <summary>
		/// ShowAlways lets the tips appear even when the parent form is not the active window.
		/// </summary>
		ToolTip _toolTip = new ToolTip { ShowAlways = true };

		/// <summary>
		/// Working copies of the three tables shown in the grids, set by the Init methods from a
		/// copy of the selected machine; BtnEditFinish copies them into the stored item.
		/// </summary>
		private WorkOffsetTable? _editingWorkOffsetTable;
		private ToolHTable? _editingToolHTable;
		private SimTable? _editingSimTable;
		/// <summary>
		/// Each grid's current CellEndEdit handler is kept so the next Init call can detach it
		/// before adding a new one. Otherwise an old handler would keep writing into a stale table.
		/// </summary>
		private DataGridViewCellEventHandler? _workOffsetCellEndEditHandler;
		private DataGridViewCellEventHandler? _toolHCellEndEditHandler;
		private DataGridViewCellEventHandler? _simTableCellEndEditHandler;

		public Cam_UI_Machine() {
			InitializeComponent();

			// Wired here rather than in the designer, so changing the selection reloads the whole
			// form through DataToForm.
			this.CbxName.SelectedIndexChanged += CbxName_SelectedIndexChanged;
		
			// The field starts as None, so this assignment counts as a change and FormModeChanged
			// runs at once, putting every edit control into read-only state.
			this.FormMode = EnumFormMode.Browse;
			// Copying without header text lets a copied block be pasted straight back through the
			// Ctrl+V handlers below.
			this.DGV_ToolLength.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			this.DGV_WorkSystem.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			this.DGV_SimTable.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			// Ctrl+V only pastes while the grid is editable, which FormModeChanged allows only in
			// Edit or Add mode.
			this.DGV_ToolLength.KeyDown += (s, e) => { if (e.Control && e.KeyCode == Keys.V && !this.DGV_ToolLength.ReadOnly) PasteToDgvToolLength(); };
			this.DGV_WorkSystem.KeyDown += (s, e) => { if (e.Control && e.KeyCode == Keys.V && !this.DGV_WorkSystem.ReadOnly) PasteToDgvWorkSystem(); };
			this.DGV_SimTable.KeyDown   += (s, e) => { if (e.Control && e.KeyCode == Keys.V && !this.DGV_SimTable.ReadOnly) PasteToDgvSimTable(); };
		}
		/// <summary>
		/// Replaces the fixed designer captions with resource strings and then attaches the
		/// tooltips. The host has to call it; the constructor does not.
		/// </summary>
		public void SetResourceStringToForm() {
			this.BtnCurrent.Text = CamPropRes.BtnCurrent;
			this.BtnEditStart.Text = CamPropRes.BtnEditStart;
			this.BtnCopy.Text = CamPropRes.BtnCopy;
			this.BtnDelFromList.Text = CamPropRes.BtnDelFromList;
			this.BtnEditFinish.Text = CamPropRes.BtnEditFinish;
			this.BtnEditCancel.Text = CamPropRes.BtnEditCancel;
			this.LblCodeType.Text = CamPropRes.LblCodeType;
			this.LblArcPrec.Text = CamPropRes.LblArcPrec;
			this.GrpAxisType.Text = CamPropRes.GrpAxisType;
			this.LblStartCode.Text = CamPropRes.LblMachineStartCode;
			this.LblEndCode.Text = CamPropRes.LblMachineEndCode;
			this.LblGCode.Text = CamPropRes.LblGCode;
			this.LblSaveFileName.Text = CamPropRes.LblSaveFileName;
			this.LblExecFileName.Text = CamPropRes.LblExecFileName;
			this.BtnSaveFileName.Text = CamPropRes.BtnSitei;
			this.BtnExecFileName.Text = CamPropRes.BtnSitei;
			this.LblOver4Axis.Text = CamPropRes.LblOver4Axis;
			this.LblRetract.Text = CamPropRes.LblRetract;
			this.LblRetractDeg.Text = CamPropRes.LblRetractDeg;
			this.LblRecoverAddZ.Text = CamPropRes.LblRecoverAddZ;
			this.CbxToolTipControl.Text = CamPropRes.CbxToolTipControl;
			this.LblToolTipControl_MaxFeed.Text = CamPropRes.LblMaxOutputFeed;
			this.LblOver5Axis.Text = CamPropRes.LblOver5Axis;
			this.ChkFixFirstAnyC.Text = CamPropRes.ChkFixFirstAnyC;
			this.LblSubdivide.Text = CamPropRes.LblSubdivide;
			this.LblSubdivide_RotDeg.Text = CamPropRes.LblSubdivideRotDeg;
			this.LblSubdivide_MaxDepth.Text = CamPropRes.LblSubdivideMaxDepth;
			this.LblMachineSimFile.Text = CamPropRes.LblMachineSimFile;
			this.BtnMachineSimFile.Text = CamPropRes.BtnSitei;
			this.LblG00Speed.Text = CamPropRes.LblG00Speed;
			this.LblInitialPos.Text = CamPropRes.LblInitialPos;
			this.LblInitialPosNote.Text = CamPropRes.LblInitialPosNote;
            // タブページ
            this.TabPageBasic.Text = CamPropRes.TabPageBasic;
            this.TabPageRotation.Text = CamPropRes.TabPageRotation;
            this.TabPageGSim.Text = CamPropRes.TabPageGSim;
            // その他
            this.LblSaveFileNote.Text = CamPropRes.LblSaveFileNote;
			this.LblExecFileNote.Text = CamPropRes.LblExecFileNote;
			this.CbxAcceptUnknownCode.Text = CamPropRes.CbxAcceptUnknownCode;
			this.LblAPCCode.Text = CamPropRes.LblAPCCode;
			this.LblATCCode.Text = CamPropRes.LblATCCode;
			this.LblLimitMinus.Text = CamPropRes.LblLimitMinus;
			this.LblLimitPlus.Text = CamPropRes.LblLimitPlus;
			this.LblATCPos.Text = CamPropRes.LblATCPos;
			this.LblATCPosNote.Text = CamPropRes.LblATCPosNote;
			this.TpSimBasic.Text = CamPropRes.TpSimBasic;
			this.GrpGCodeOutput.Text = CamPropRes.CfgGCodeOutput;
			this.ChkSemicolonToNewline.Text = CamPropRes.CfgSemicolonToNewline;
			this.LblOutputCharSet.Text = CamPropRes.CfgOutputCharSet;
			this.RbtnCharSetClassic.Text = CamPropRes.CfgCharSetClassic;
			this.RbtnCharSetSjis.Text = CamPropRes.CfgCharSetSjis;
			this.RbtnCharSetUtf8.Text = CamPropRes.CfgCharSetUtf8;
			this.TabPageGCodeOutput.Text = CamPropRes.CfgGCodeOutput;
			SetupTooltips();
		}

		/// <summary>
		/// Label and input of a pair get the same text, so hovering either one shows the same help.
		/// </summary>
		private void SetupTooltips() {
			this._toolTip.SetToolTip(CbxName,                        CamPropRes.Tooltip_MachineName);
			this._toolTip.SetToolTip(TxtStartCode,                   CamPropRes.Tooltip_MachineStartCode);
			this._toolTip.SetToolTip(LblStartCode,                   CamPropRes.Tooltip_MachineStartCode);
			this._toolTip.SetToolTip(TxtEndCode,                     CamPropRes.Tooltip_MachineEndCode);
			this._toolTip.SetToolTip(LblEndCode,                     CamPropRes.Tooltip_MachineEndCode);
			this._toolTip.SetToolTip(TxtSaveFileName,                CamPropRes.Tooltip_SaveFileName);
			this._toolTip.SetToolTip(LblSaveFileName,                CamPropRes.Tooltip_SaveFileName);
			this._toolTip.SetToolTip(TxtExecFileName,                CamPropRes.Tooltip_ExecFileName);
			this._toolTip.SetToolTip(LblExecFileName,                CamPropRes.Tooltip_ExecFileName);
			this._toolTip.SetToolTip(TxtArcPrec,                     CamPropRes.Tooltip_ArcPrec);
			this._toolTip.SetToolTip(LblArcPrec,                     CamPropRes.Tooltip_ArcPrec);
			this._toolTip.SetToolTip(GrpAxisType,                    CamPropRes.Tooltip_MachineAxis);
			this._toolTip.SetToolTip(TxtG00Feed,                     CamPropRes.Tooltip_G00Feed);
			this._toolTip.SetToolTip(LblG00Speed,                    CamPropRes.Tooltip_G00Feed);
			this._toolTip.SetToolTip(TxtInitialPos,                  CamPropRes.Tooltip_InitialPos);
			this._toolTip.SetToolTip(LblInitialPos,                  CamPropRes.Tooltip_InitialPos);
			this._toolTip.SetToolTip(TxtATCPos,                      CamPropRes.Tooltip_ATCPos);
			this._toolTip.SetToolTip(LblATCPos,                      CamPropRes.Tooltip_ATCPos);
			this._toolTip.SetToolTip(TxtATCCode,                     CamPropRes.Tooltip_ATCCode);
			this._toolTip.SetToolTip(LblATCCode,                     CamPropRes.Tooltip_ATCCode);
			this._toolTip.SetToolTip(TxtAPCCode,                     CamPropRes.Tooltip_APCCode);
			this._toolTip.SetToolTip(LblAPCCode,                     CamPropRes.Tooltip_APCCode);
			this._toolTip.SetToolTip(TxtLimitPlus,                   CamPropRes.Tooltip_LimitPlus);
			this._toolTip.SetToolTip(LblLimitPlus,                   CamPropRes.Tooltip_LimitPlus);
			this._toolTip.SetToolTip(TxtLimitMinus,                  CamPropRes.Tooltip_LimitMinus);
			this._toolTip.SetToolTip(LblLimitMinus,                  CamPropRes.Tooltip_LimitMinus);
			this._toolTip.SetToolTip(CbxToolTipControl,              CamPropRes.Tooltip_ToolTipControl);
			this._toolTip.SetToolTip(TxtToolTipControl_MaxFeed,      CamPropRes.Tooltip_MaxOutputFeed);
			this._toolTip.SetToolTip(LblToolTipControl_MaxFeed,      CamPropRes.Tooltip_MaxOutputFeed);
			this._toolTip.SetToolTip(ChkFixFirstAnyC,                CamPropRes.Tooltip_FixFirstAnyC);
			this._toolTip.SetToolTip(TxtRetract_DetectDeg,           CamPropRes.Tooltip_RetractDetectDeg);
			this._toolTip.SetToolTip(LblRetractDeg,                  CamPropRes.Tooltip_RetractDetectDeg);
			this._toolTip.SetToolTip(TxtRetract_ApproachZAddRecover, CamPropRes.Tooltip_RetractApproachAdd);
			this._toolTip.SetToolTip(LblRecoverAddZ,                 CamPropRes.Tooltip_RetractApproachAdd);
			this._toolTip.SetToolTip(TxtSubdivide_RotDeg,            CamPropRes.Tooltip_SubdivideRotDeg);
			this._toolTip.SetToolTip(LblSubdivide_RotDeg,            CamPropRes.Tooltip_SubdivideRotDeg);
			this._toolTip.SetToolTip(TxtSubdivide_MaxDepth,          CamPropRes.Tooltip_SubdivideMaxDepth);
			this._toolTip.SetToolTip(LblSubdivide_MaxDepth,          CamPropRes.Tooltip_SubdivideMaxDepth);
			this._toolTip.SetToolTip(TxtSimFileName_Machine,         CamPropRes.Tooltip_SimFileName_Machine);
			this._toolTip.SetToolTip(LblMachineSimFile,              CamPropRes.Tooltip_SimFileName_Machine);
			this._toolTip.SetToolTip(TxtSimFileName_Tool,            CamPropRes.Tooltip_SimFileName_Tool);
			this._toolTip.SetToolTip(TxtSimPreModal,                 CamPropRes.Tooltip_SimPreModal);
			this._toolTip.SetToolTip(ChkSemicolonToNewline,          CamPropRes.Tooltip_SemicolonToNewline);
			this._toolTip.SetToolTip(RbtnCharSetClassic,             CamPropRes.Tooltip_OutputCharSet);
			this._toolTip.SetToolTip(RbtnCharSetSjis,                CamPropRes.Tooltip_OutputCharSet);
			this._toolTip.SetToolTip(RbtnCharSetUtf8,                CamPropRes.Tooltip_OutputCharSet);
			this._toolTip.SetToolTip(LblOutputCharSet,               CamPropRes.Tooltip_OutputCharSet);
			this._toolTip.SetToolTip(CbxAcceptUnknownCode,           CamPropRes.Tooltip_AcceptUnknownCode);
		}

		/// <summary>
		/// Reads straight through Machines, so it only works after SetDataList has assigned the
		/// list.
		/// </summary>
		private List<MachineData> DataList {
			get { return this.Machines.Items; }
		}

		/// <summary>最大機械数を取得するコールバック。null または -1 は無制限。</summary>
		public Func<int>? GetMaxMachineCount { get; set; } = null;

		/// <summary>
		/// Shared with the caller through SetDataList. Additions and removals made here change the
		/// caller's list directly.
		/// </summary>
		MachineDataList Machines = null;
		bool _cancelDeletesEntry = false; // 複製で開始した編集を中止した場合にエントリ削除
		int _preCopySelectIndex = -1; // 複製時、中止の場合に戻すインデックス
		int _lastSelectIndex = -1; // 最後に選択されたインデックス
		MachineData? _editTarget = null; // 編集対象アイテム
		/// <summary>
		/// Keeps the flags last passed to SetFormMode.
		/// </summary>
		FormMode _assignedFormMode;

		/// <summary>
		/// None is only the state before the constructor moves to Browse. Edit and Add unlock the
		/// same controls.
		/// </summary>
		public enum EnumFormMode {
			None, Browse, Edit, Add
		}
 
		private EnumFormMode _formMode = EnumFormMode.None;
		public EnumFormMode FormMode {
			get {
				return _formMode;
			}
			// The guard means setting the same mode again neither reapplies the control states nor
			// raises OnFormModeChanged.
			set {
				if(_formMode != value) {
					_formMode = value;
					FormModeChanged();
				}
			}
		}
		public event EventHandler<EventArgs>? OnFormModeChanged;

		/// <summary>
		/// Browse uses a DropDownList so the name can only be picked. Edit and Add use a DropDown
		/// so a name can be typed. Each mode also locks or unlocks the four edit panels and the
		/// three grids, and enables one button panel while greying out the other.
		/// </summary>
		private void FormModeChanged() {
			if(this.FormMode == EnumFormMode.Browse) {
				this.CbxName.Enabled = true;
				this.CbxName.DropDownStyle = ComboBoxStyle.DropDownList;
				SetControlsReadOnly(this.PnlEdit1, true);
				SetControlsReadOnly(this.PnlEdit2, true);
				SetControlsReadOnly(this.PnlEdit3, true);
				SetControlsReadOnly(this.PnlEdit4, true);
				DGV_SimTable.ReadOnly = true;
				DGV_ToolLength.ReadOnly = true;
				DGV_WorkSystem.ReadOnly = true;
				this.PnlBrowseBtn.Enabled = true;
				this.PnlEditBtn.Enabled = false;
				this.PnlEditBtn.BackColor = Color.LightGray;
			}
			if(this.FormMode == EnumFormMode.Edit) {
				this.CbxName.Enabled = true;
				this.CbxName.DropDownStyle = ComboBoxStyle.DropDown;
				SetControlsReadOnly(this.PnlEdit1, false);
				SetControlsReadOnly(this.PnlEdit2, false);
				SetControlsReadOnly(this.PnlEdit3, false);
				SetControlsReadOnly(this.PnlEdit4, false);
				DGV_SimTable.ReadOnly = false;
				DGV_ToolLength.ReadOnly = false;
				DGV_WorkSystem.ReadOnly = false;
				this.PnlBrowseBtn.Enabled = false;
				this.PnlEditBtn.Enabled = true;
				this.PnlEditBtn.BackColor = Color.PaleGreen;
			}
			if(this.FormMode == EnumFormMode.Add) {
				this.CbxName.Enabled = true;
				this.CbxName.DropDownStyle = ComboBoxStyle.DropDown;
				SetControlsReadOnly(this.PnlEdit1, false);
				SetControlsReadOnly(this.PnlEdit2, false);
				SetControlsReadOnly(this.PnlEdit3, false);
				SetControlsReadOnly(this.PnlEdit4, false);
				DGV_SimTable.ReadOnly = false;
				DGV_ToolLength.ReadOnly = false;
				DGV_WorkSystem.ReadOnly = false;
				this.PnlBrowseBtn.Enabled = false;
				this.PnlEditBtn.Enabled = true;
				this.PnlEditBtn.BackColor = Color.PaleGreen;
			}
			// Raised after every real mode change, whichever branch ran.
			OnFormModeChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Walks the panel recursively, so controls inside nested containers such as the axis group
		/// box are covered too.
		/// </summary>
		private void SetControlsReadOnly(Control parent, bool readOnly) {
			foreach (Control c in parent.Controls) {
				if(c is TextBox tb) {
					// Text boxes become read-only instead of disabled, so their text can still be
					// selected and copied.
					tb.ReadOnly = readOnly;
				}
				else if(c is RadioButton rb) {
					rb.Enabled = !readOnly;
				}
				else if(c is CheckBox cb) {
					cb.Enabled = !readOnly;
				}
                else if(c is ComboBox cbx) {
					cbx.Enabled = !readOnly;
				}
				else if(c is Button btn) {
					btn.Enabled = !readOnly;
				}
				// Any control with children, including a group box, is descended into after its
				// own state is set.
				if (c.Controls.Count > 0) {
					SetControlsReadOnly(c, readOnly);
				}
			}
		}
		/// <summary>
		/// Does nothing when no item is selected. RefreshNames runs afterwards so the "*" marker
		/// moves to the new current item.
		/// </summary>
		private void SetAsCurrent() {
			if (this.CbxName.SelectedIndex >= 0) {
				var data = this.DataList[this.CbxName.SelectedIndex];
				Machines.SetCurrentItem(data);
				RefreshNames();
				WarnIfMachineAxisNotAllowed(data.MachineAxis);
			}
		}

		private void CbxName_SelectedIndexChanged(object? sender, EventArgs e) {
			if (this.CbxName.SelectedIndex >= 0) {
				var data = this.DataList[this.CbxName.SelectedIndex];
				// Recording the index lets cancel and SetFormMode return here later. A cleared
				// selection records -1.
				this._lastSelectIndex = this.CbxName.SelectedIndex;
				DataToForm(data);
			}
			else {
				this._lastSelectIndex = -1;
			}
		}

		/// <summary>
		/// Fills every control from the given item without changing it.
		/// </summary>
		public void DataToForm(MachineData data) {
			this.CbxName.Text = data.Name;
			this.TxtCodeType.Text = data.CodeType;
			this.TxtStartCode.Text = data.StartCode;
			this.TxtEndCode.Text = data.EndCode;
			this.TxtSaveFileName.Text = data.SaveFileName;
			this.TxtExecFileName.Text = data.ExecFileName;
			this.TxtArcPrec.Text = BaseUtils.StrF3(data.ArcPrec);
			// G00Feed is shown truncated to a whole number; 1234.7 shows as "1234".
			this.TxtG00Feed.Text = ((int)data.G00Feed).ToString();
			this.TxtLimitPlus.Text = data.LimitPlus;
			this.TxtLimitMinus.Text = data.LimitMinus;
			this.TxtInitialPos.Text = data.InitialPos;
			this.TxtATCPos.Text = data.ATCPos;
			this.CbxAcceptUnknownCode.Checked = data.AcceptUnknownCode;
			this.ChkFixFirstAnyC.Checked = data.FixFirstAnyC;
			this.CbxToolTipControl.Checked = data.ToolTipControl;
			this.TxtToolTipControl_MaxFeed.Text = data.ToolTipControl_MaxFeed.ToString();
			this.TxtRetract_DetectDeg.Text = BaseUtils.StrF3(data.RetractParams.DetectDeg);
			this.TxtRetract_ApproachZAddRecover.Text = BaseUtils.StrF3(data.RetractParams.ApproachZAddToRecover);
			this.TxtSubdivide_RotDeg.Text = BaseUtils.StrF3(data.SubDivideParams.MaxRotDeg);
			this.TxtSubdivide_MaxDepth.Text = data.SubDivideParams.MaxDepth.ToString();
			// Exactly one radio button ends up checked when MachineAxis is one of the five listed
			// values. Any other value leaves all five unchecked.
			this.RbXYZ.Checked = data.MachineAxis == MachineAxis.XYZ;
			this.RbXYZA.Checked = data.MachineAxis == MachineAxis.XYZA;
			this.RbXYZB.Checked = data.MachineAxis == MachineAxis.XYZB;
			this.RbXYZAC.Checked = data.MachineAxis == MachineAxis.XYZAC;
			this.RbBF6Ax.Checked = data.MachineAxis == MachineAxis.BF6Ax;
			this.TxtSimFileName_Machine.Text = data.SimFileName_Machine;
			this.TxtSimFileName_Tool.Text = data.SimFileName_Tool;
			this.TxtSimPreModal.Text = data.SimPreModalCode;
			this.TxtATCCode.Text = data.ATCCode;
			this.TxtAPCCode.Text = data.APCCode;
			this.ChkSemicolonToNewline.Checked = data.SemicolonToNewline;
			// Any character set other than Classic or ShiftJis selects the UTF-8 button.
			switch (data.OutputCharSet) {
				case GCodeCharSet.Classic: this.RbtnCharSetClassic.Checked = true; break;
				case GCodeCharSet.ShiftJis:    this.RbtnCharSetSjis.Checked = true;    break;
				default:                  this.RbtnCharSetUtf8.Checked = true;    break;
			}
			// The grids are bound to a copy's tables. Grid edits then stay out of the stored item
			// until BtnEditFinish copies them back, and cancel can drop them by reloading.
			var work = data.CreateCopy();
			InitSimTable(work.SimTable);
			InitToolLengthTable(work.ToolHTable);
			InitWorkOffsetTable(work.WorkOffsetTable);
		}

		/// <summary>選択された機械軸が許可されていなければメッセージ表示</summary>
		private void WarnIfMachineAxisNotAllowed(MachineAxis axis) {
			// Only warns; the item is still saved or made current.
			if (ElvovexConfig.IsMachineAxisAllowed(axis)) return;
			MessageBox.Show(CamPropRes.MsgMachineAxisNotAllowed,
				CamPropRes.MsgMachineAxisNotAllowedTitle,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Copies the controls into the given item and returns false after showing a message if any
		/// numeric text fails to convert. Fields assigned before the failing one keep their new
		/// values, which is why the edit path first runs this on a throwaway copy.
		/// </summary>
		public bool FormToData(MachineData data) {
			try {
				// RefreshNames puts "*" in front of the current item's name in the combo, so
				// leading stars are removed before storing; "**Mill" becomes "Mill".
				string name = this.CbxName.Text.Trim();
				while (name.StartsWith("*")) name = name.Substring(1);
				data.Name = name;

				data.CodeType = this.TxtCodeType.Text;
				data.StartCode = BaseUtils.NormalizeEol(this.TxtStartCode.Text);
				data.EndCode = BaseUtils.NormalizeEol(this.TxtEndCode.Text);
				data.SaveFileName = this.TxtSaveFileName.Text;
				data.ExecFileName = this.TxtExecFileName.Text;
				data.ArcPrec = BaseUtils.ToValue(this.TxtArcPrec.Text);
				data.G00Feed = BaseUtils.ToValue(this.TxtG00Feed.Text);
				data.LimitPlus = this.TxtLimitPlus.Text;
				data.LimitMinus = this.TxtLimitMinus.Text;
				data.InitialPos = this.TxtInitialPos.Text;
				data.ATCPos = this.TxtATCPos.Text;
				data.AcceptUnknownCode = this.CbxAcceptUnknownCode.Checked;
				data.ToolTipControl = this.CbxToolTipControl.Checked;
				// The max feed and the subdivide depth are parsed as numbers and then truncated to
				// int; "8000.9" stores 8000.
				data.ToolTipControl_MaxFeed = (int)BaseUtils.ToValue(this.TxtToolTipControl_MaxFeed.Text);
				data.FixFirstAnyC = this.ChkFixFirstAnyC.Checked;
				data.RetractParams.DetectDeg = BaseUtils.ToValue(this.TxtRetract_DetectDeg.Text);
				data.RetractParams.ApproachZAddToRecover = BaseUtils.ToValue(this.TxtRetract_ApproachZAddRecover.Text);
				data.SubDivideParams.MaxRotDeg = BaseUtils.ToValue(this.TxtSubdivide_RotDeg.Text);
				data.SubDivideParams.MaxDepth = (int)BaseUtils.ToValue(this.TxtSubdivide_MaxDepth.Text);
				data.SimFileName_Machine = this.TxtSimFileName_Machine.Text;
				data.SimFileName_Tool = this.TxtSimFileName_Tool.Text;
				data.SimPreModalCode = BaseUtils.NormalizeEol(this.TxtSimPreModal.Text);
				data.ATCCode = BaseUtils.NormalizeEol(this.TxtATCCode.Text);
				data.APCCode = BaseUtils.NormalizeEol(this.TxtAPCCode.Text);
				data.SemicolonToNewline = ChkSemicolonToNewline.Checked;
				// Classic wins over ShiftJis, and UTF-8 is the result when neither of those is
				// checked.
				data.OutputCharSet = RbtnCharSetClassic.Checked ? GCodeCharSet.Classic
					: RbtnCharSetSjis.Checked ? GCodeCharSet.ShiftJis : GCodeCharSet.Utf8;

				// If no axis button is checked, MachineAxis keeps its previous value.
				if (this.RbXYZ.Checked) data.MachineAxis = MachineAxis.XYZ;
				else if (this.RbXYZA.Checked) data.MachineAxis = MachineAxis.XYZA;
				else if (this.RbXYZB.Checked) data.MachineAxis = MachineAxis.XYZB;
				else if (this.RbXYZAC.Checked) data.MachineAxis = MachineAxis.XYZAC;
				else if (this.RbBF6Ax.Checked) data.MachineAxis = MachineAxis.BF6Ax;

				// The grid tables are not touched here; the callers copy them separately.
				return true;
			}
			catch (Exception ex) {
				MessageBox.Show(string.Format(CamPropRes.MsgConvertError, ex.Message));
				return false;
			}
		}

		/// <summary>
		/// Keeps a reference to the caller's list and selects its current item. The selection
		/// change loads that item through DataToForm.
		/// </summary>
		public void SetDataList(MachineDataList machines) {
			this.Machines = machines;
			RefreshNames();
			// 現行アイテムを選択（範囲外なら先頭）
			if (this.DataList.Count > 0) {
				int cur = this.Machines.CurrentItemIndex;
				// An out-of-range current index falls back to the first item; for example, 5 with
				// 3 items selects 0.
				this.CbxName.SelectedIndex = (cur >= 0 && cur < this.DataList.Count) ? cur : 0;
			}
		}

		/// <summary>
		/// Brings the combo to exactly one entry per item, first by removing extra trailing entries
		/// and then by adding blanks. After that each entry is rewritten, with the current item
		/// marked by a leading "*"; with current index 1 the entries read "A", "*B", "C".
		/// </summary>
		public void RefreshNames() {
			int index = 0;
			while (this.CbxName.Items.Count > this.DataList.Count) {
				this.CbxName.Items.RemoveAt(this.DataList.Count);
			}
			while (this.CbxName.Items.Count < this.DataList.Count) {
				this.CbxName.Items.Add("");
			}
			index = 0;
			foreach (var item in this.DataList) {
				string name = item.Name;
				if (index == Machines.CurrentItemIndex) name = "*" + name;
				this.CbxName.Items[index] = name;
				index++;
			}
		}

		/// <summary>
		/// The item is held by reference, so finish and cancel can find it again with IndexOf even
		/// if the list shifts.
		/// </summary>
		private void BtnEditStart_Click(object sender, EventArgs e) {
			this._editTarget = this.CbxName.SelectedIndex >= 0 ? this.DataList[this.CbxName.SelectedIndex] : null;
			this._cancelDeletesEntry = false;
			this.FormMode = EnumFormMode.Edit;
		}

		/// <summary>
		/// Appends a copy named with a "_Copy" suffix, selects it and starts editing it. The flag
		/// set here makes cancel remove the copy again.
		/// </summary>
		private void BtnCopy_Click(object sender, EventArgs e) {
			int index = this.CbxName.SelectedIndex;

			if (index < 0) {
				return;
			}
			// A null callback or a result of -1 means no limit. Otherwise copying is refused once
			// the count has reached the maximum.
			int max = this.GetMaxMachineCount?.Invoke() ?? -1;
			if (max != -1 && this.DataList.Count >= max) {
				MessageBox.Show(string.Format(CamPropRes.MsgMaxMachineCount, max),
					CamPropRes.MsgMaxMachineCountTitle,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}
			var newData = this.DataList[index].CreateCopy();
			newData.Name = this.DataList[index].Name + "_Copy";
			this._preCopySelectIndex = index;
			// Set before the selection change below, so the copy already counts as removable while
			// DataToForm loads it.
			this._cancelDeletesEntry = true;
			this.DataList.Add(newData);
			RefreshNames();
			// Selecting the new last entry fires SelectedIndexChanged, which loads the copy into
			// the form.
			this.CbxName.SelectedIndex = this.DataList.Count - 1;
			this._editTarget = newData;
			this.FormMode = EnumFormMode.Edit;
		}

		private void BtnDelFromList_Click(object sender, EventArgs e) {
			// The last remaining machine can never be deleted.
			if (this.CbxName.Items.Count <= 1) {
				ElvovexWinUtils.MessageOK(CamPropRes.MsgAtLeastOneMachine, CamPropRes.MsgConfirm, MessageBoxIcon.Information);
				return;
			}
			if (!ElvovexWinUtils.ConfirmYes(string.Format(CamPropRes.MsgConfirmDelete, this.CbxName.Text), CamPropRes.MsgConfirm, MessageBoxIcon.Question)) {
				return;
			}

			int index = this.CbxName.SelectedIndex;
			if(index >= 0) {
				var target = this.DataList[index];
				this.Machines.Remove(target);
			}
			RefreshNames();
			// The selection stays at the same position, or moves to the new last item when the
			// last one was deleted; deleting index 2 of 3 selects 1.
			this.CbxName.SelectedIndex = (index >= this.DataList.Count) ? this.DataList.Count - 1 : index;
		}

		/// <summary>
		/// Compares the trimmed combo text to each stored name with exact, case-sensitive equality.
		/// The edited item's own index can be skipped so keeping a name unchanged is not flagged.
		/// </summary>
		private bool CheckNameIfExist(int exceptIndex = -1) {
			string name = this.CbxName.Text.Trim();
			for (int i = 0; i < DataList.Count; i++) {
				if (i == exceptIndex) continue;
				if (name == this.DataList[i].Name) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The rotation step is only checked when a rotary axis type is chosen. For plain XYZ any
		/// value passes.
		/// </summary>
		private bool ValidateSubdivideRotDeg() {
			bool needSubdivide = this.RbXYZA.Checked || this.RbXYZB.Checked || this.RbXYZAC.Checked || this.RbBF6Ax.Checked;
			if (!needSubdivide) return true;
			double val;
			// Text that cannot be converted is treated as 0 and so is rejected with the same
			// message as a zero or negative value.
			try { val = BaseUtils.ToValue(this.TxtSubdivide_RotDeg.Text); } catch { val = 0; }
			if (val <= 0) {
				MessageBox.Show(CamPropRes.MsgSubdivideRotDegPositive);
				this.TxtSubdivide_RotDeg.Focus();
				return false;
			}
			return true;
		}

		public event EventHandler<EventArgs>? OnSave;
		/// <summary>
		/// Validates and then saves the form. First the offset codes must be unique and the
		/// standard code must be present, then the rotation step is checked, and then the data is
		/// stored according to the mode.
		/// </summary>
		private void BtnEditFinish_Click(object sender, EventArgs e) {
			// 座標系オフセットコードのチェック（重複／*STD未定義）
			if (this._editingWorkOffsetTable != null) {
				var seenCodes = new HashSet<string>();
				var dupList = new List<string>();
				// Index 0 is skipped and empty codes are ignored. Each repeat after the first is
				// listed as "[index] code", so codes at 2 and 5 both "G54" give "[5] G54".
				for (int idx = 1; idx < WorkOffsetTable.Size; idx++) {
					var sys = this._editingWorkOffsetTable.GetOffsetSystem(idx);
					string code = sys?.OffsetCode ?? "";
					if (string.IsNullOrEmpty(code)) continue;
					if (!seenCodes.Add(code)) {
						dupList.Add($"[{idx}] {code}");
					}
				}
				if (dupList.Count > 0) {
					MessageBox.Show(CamPropRes.MsgDupOffsetCode + "\n" + string.Join("\n", dupList),
						CamPropRes.MsgDupCheckErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// A negative result is read as the standard code being absent from the table, and
				// saving is refused.
				if (this._editingWorkOffsetTable.DetectSameOffsetCode(WorkOffsetTable.StdCode) < 0) {
					MessageBox.Show(CamPropRes.MsgStdPoseMissing,
						CamPropRes.MsgDupCheckErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			if (!ValidateSubdivideRotDeg()) return;
			if (this.FormMode == EnumFormMode.Add) {
				var newData = new MachineData();
				// In Add mode no index is excluded, so any existing item with the same name blocks
				// saving.
				if (CheckNameIfExist()) {
					MessageBox.Show(CamPropRes.MsgNameExists);
					this.CbxName.Focus();
					return;
				}
				int max = this.GetMaxMachineCount?.Invoke() ?? -1;
				if (max != -1 && this.DataList.Count >= max) {
					MessageBox.Show(string.Format(CamPropRes.MsgMaxMachineCount, max),
						CamPropRes.MsgMaxMachineCountTitle,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return;
				}
				// The grid tables are copied in only after FormToData succeeds; the new item is
				// appended, named in the combo and selected.
				if (FormToData(newData)) {
					if (this._editingToolHTable != null) newData.ToolHTable.CopyFrom(this._editingToolHTable);
					if (this._editingWorkOffsetTable != null) newData.WorkOffsetTable.CopyFrom(this._editingWorkOffsetTable);
					if (this._editingSimTable != null) newData.SimTable.CopyFrom(this._editingSimTable);
					this.DataList.Add(newData);
					RefreshNames();
					this.CbxName.SelectedIndex = this.CbxName.Items.Count - 1;
					WarnIfMachineAxisNotAllowed(newData.MachineAxis);
				}
				// The form returns to Browse even when FormToData failed, so the typed values are
				// not kept for another try.
				this.FormMode = EnumFormMode.Browse;
			}
			else if (this.FormMode == EnumFormMode.Edit) {
				// The remembered target is found by reference; if none was recorded, the last
				// selected index is used. A target missing from the list leaves the form in Edit
				// mode.
				int editingIndex = this._editTarget != null ? this.DataList.IndexOf(this._editTarget) : this._lastSelectIndex;
				if (editingIndex < 0) return;
				if (CheckNameIfExist(editingIndex)) {
					MessageBox.Show(CamPropRes.MsgNameExists);
					this.CbxName.Focus();
					return;
				}
				var target = this.DataList[editingIndex];
				// A trial run on a copy catches conversion errors before the stored item is
				// changed at all.
				if (!FormToData(target.CreateCopy())) return;
				if (FormToData(target)) {
					if (this._editingToolHTable != null) target.ToolHTable.CopyFrom(this._editingToolHTable);
					if (this._editingWorkOffsetTable != null) target.WorkOffsetTable.CopyFrom(this._editingWorkOffsetTable);
					if (this._editingSimTable != null) target.SimTable.CopyFrom(this._editingSimTable);
					// Once the copy has been saved, a later cancel must not delete it.
					this._cancelDeletesEntry = false;
					RefreshNames();
					this.CbxName.SelectedIndex = editingIndex;
					WarnIfMachineAxisNotAllowed(target.MachineAxis);
				}
				this.FormMode = EnumFormMode.Browse;
			}
			// Raised after either branch completes, so the host can persist the list.
			if(this.OnSave != null) {
				OnSave.Invoke(this, new EventArgs());
			}
		}

		/// <summary>
		/// Leaves edit mode either by removing an entry that was created by a copy, or by reloading
		/// the stored values over the unsaved edits.
		/// </summary>
		private void BtnEditCancel_Click(object sender, EventArgs e) {
			if (this._cancelDeletesEntry) {
				// Copyで開始した編集中にキャンセルした場合はコピーを削除
				int editingIndex = this._editTarget != null ? this.DataList.IndexOf(this._editTarget) : this._lastSelectIndex;
				// The flag is cleared before removal so a second cancel cannot remove another
				// entry.
				this._cancelDeletesEntry = false;
				if (editingIndex >= 0) this.Machines.Remove(this.DataList[editingIndex]);
				RefreshNames();
				// Goes back to the item that was copied from, clamped to the shortened list, and
				// to 0 if the clamp gives -1.
				int select = this._preCopySelectIndex < this.DataList.Count ? this._preCopySelectIndex : this.DataList.Count - 1;
				this.CbxName.SelectedIndex = select >= 0 ? select : 0;
			}
			else {
				// 編集対象アイテムの内容に戻す
				int cancelTarget = this._editTarget != null ? this.DataList.IndexOf(this._editTarget) : this._lastSelectIndex;
				if (cancelTarget >= 0) {
					this.CbxName.SelectedIndex = cancelTarget;
					// Reloading creates a fresh table copy for the grids, which drops any grid
					// edits made during the session.
					DataToForm(this.DataList[cancelTarget]);
				}
			}
			this.FormMode = EnumFormMode.Browse;
		}

		/// <summary>親フォームの開き方に応じて用途を切替える</summary>
		/// <param name="fm">親フォームの FormMode</param>
		/// <param name="data">選択対象アイテム（null なら直前の選択を維持）</param>
		public void SetFormMode(FormMode fm, MachineData? data = null) {
			// The flags are checked one after the other, so if both are set the ModeManage block
			// runs second and its visibility settings win.
			if (fm.HasFlag(ELVOVEX.Forms.FormMode.ModeOneShotDataBrowse)) {
				// 一覧確認のみ
				this.CbxName.Enabled = false;
				this.FormMode = EnumFormMode.Browse;
				this.PnlBrowseBtn.Visible = false;
				this.PnlEditBtn.Visible = false;
			}
			if (fm.HasFlag(ELVOVEX.Forms.FormMode.ModeManage)) {
				// 一覧選択＋追加・登録
				this.CbxName.Enabled = true;
				this.FormMode = EnumFormMode.Browse;
				this.PnlBrowseBtn.Visible = true;
				this.PnlEditBtn.Visible = true;
			}
			// A given item that is not in the list leaves the selection unchanged. Without a list
			// at all, the selection is cleared.
			if (data != null) {
				if (this.Machines != null) {
					int idx = this.DataList.IndexOf(data);
					if (idx >= 0) {
						this.CbxName.SelectedIndex = idx;
					}
				}
				else {
					this.CbxName.SelectedIndex = -1;
				}
			}
			else if (this.Machines != null) {
				// 直前の選択に戻す（範囲外なら先頭）
				int lastIndex = this._lastSelectIndex;
				// A stale last index falls back to the first item, or to -1 when the list is
				// empty.
				if (lastIndex < 0 || lastIndex >= DataList.Count) lastIndex = DataList.Count > 0 ? 0 : -1;
				this.CbxName.SelectedIndex = lastIndex;
			}
			this._assignedFormMode = fm;
		}

		/// <summary>
		/// Makes the selected machine current and then raises OnSave, just as a finished edit does.
		/// </summary>
		private void BtnCurrent_Click(object sender, EventArgs e) {
			SetAsCurrent();
			if (this.OnSave != null) {
				OnSave.Invoke(this, new EventArgs());
			}
		}

		/// <summary>
		/// The dialog starts on the desktop with a suggested name. The text box is only updated
		/// when the user confirms.
		/// </summary>
		private void BtnSaveFileName_Click(object sender, EventArgs e) {
			System.Windows.Forms.SaveFileDialog d = new System.Windows.Forms.SaveFileDialog();
			d.Title = CamPropRes.MsgSelectSaveFile;
			d.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			d.Filter = CamPropRes.FilterGCode;
			d.FileName = "GCODE.txt";

			DialogResult result = d.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK) {
				this.TxtSaveFileName.Text = d.FileName;
			}
		}

		/// <summary>
		/// Starts in the program files folder, and only a confirmed choice replaces the text.
		/// </summary>
		private void BtnExecFileName_Click(object sender, EventArgs e) {
			System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();
			d.Title = CamPropRes.MsgSelectExecFile;
			d.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			d.Filter = CamPropRes.FilterExe;

			DialogResult result = d.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK) {
				this.TxtExecFileName.Text = d.FileName;
			}
		}
		/// <summary>
		/// A file under the machines folder is stored as a relative path. When the conversion
		/// fails, the full path is kept instead.
		/// </summary>
		private void BtnMachineSimFile_Click(object? sender, EventArgs e) {
			System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();
			d.Title = CamPropRes.MsgSelectMachineDefFile;
			d.InitialDirectory = ElvovexDataStore.MachinesFolder();
			d.Filter = CamPropRes.Filter3dm;

			DialogResult result = d.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK) {
				string relativePath;
				if (ElvovexUtilsFile.ConvertToRelativePath(d.FileName, ElvovexDataStore.MachinesFolder(), out relativePath)) {
					this.TxtSimFileName_Machine.Text = relativePath;
				}
				else {
					this.TxtSimFileName_Machine.Text = d.FileName;
				}
			}
		}

		/// <summary>
		/// Works the same way as the machine file picker, but fills the tool file box.
		/// </summary>
		private void BtnToolSimFile_Click(object? sender, EventArgs e) {
			System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();
			d.Title = CamPropRes.MsgSelectMachineDefFile;
			d.InitialDirectory = ElvovexDataStore.MachinesFolder();
			d.Filter = CamPropRes.Filter3dm;

			DialogResult result = d.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK) {
				string relativePath;
				if (ElvovexUtilsFile.ConvertToRelativePath(d.FileName, ElvovexDataStore.MachinesFolder(), out relativePath)) {
					this.TxtSimFileName_Tool.Text = relativePath;
				}
				else {
					this.TxtSimFileName_Tool.Text = d.FileName;
				}
			}
		}

		/// <summary>
		/// Rebuilds the Index, Name and Value columns with one row per table slot, and hooks a
		/// handler that writes cell edits back into the given table. Because the handler captures
		/// that table, later edits go to it until the next call replaces the handler.
		/// </summary>
		internal void InitSimTable(SimTable simTable) {
			this._editingSimTable = simTable;
			if (this._simTableCellEndEditHandler != null) {
				this.DGV_SimTable.CellEndEdit -= this._simTableCellEndEditHandler;
			}
			// Columns are cleared only when some already exist, so the first call simply adds them
			// to an empty grid.
			if (this.DGV_SimTable.Columns.Count > 0) {
				this.DGV_SimTable.Rows.Clear();
				this.DGV_SimTable.Columns.Clear();
			}
			this.DGV_SimTable.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "Index",
				Name = "SimIndex",
				ReadOnly = true,
				Width = 60
			});
			this.DGV_SimTable.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "Name",
				Name = "SimName",
				Width = 200
			});
			this.DGV_SimTable.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "Value",
				Name = "SimValue",
				Width = 120,
				DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
			});

			for (int i = 0; i < SimTable.Size; i++) {
				// Row i always shows slot i, so a grid row index can be used directly as the table
				// index.
				this.DGV_SimTable.Rows.Add(new object[] { i, simTable.GetName(i), simTable.GetValue(i).ToString("G") });
			}

			// Column 1 stores the name as typed, with null stored as empty. Column 2 is parsed
			// with the current culture; success stores it and shows it in "G" format, and failure
			// restores the stored value after an error box.
			this._simTableCellEndEditHandler = (sender, e) => {
				int rowIdx = e.RowIndex;
				if (e.ColumnIndex == 1) {
					var cell = this.DGV_SimTable.Rows[rowIdx].Cells["SimName"];
					simTable.SetName(rowIdx, cell.Value?.ToString() ?? "");
				}
				else if (e.ColumnIndex == 2) {
					var cell = this.DGV_SimTable.Rows[rowIdx].Cells["SimValue"];
					if (double.TryParse(cell.Value?.ToString(), out double val)) {
						simTable.SetValue(rowIdx, val);
						cell.Value = val.ToString("G");
					}
					else {
						MessageBox.Show("Invalid Value", "Error", MessageBoxButtons.OK , MessageBoxIcon.Error);
						cell.Value = simTable.GetValue(rowIdx).ToString("G");
					}
				}
			};
			this.DGV_SimTable.CellEndEdit += this._simTableCellEndEditHandler;
		}

		/// <summary>
		/// Builds a fixed grid of 100 rows for H numbers 1 to 100. Row r edits offset r+1.
		/// </summary>
		internal void InitToolLengthTable(ToolHTable thTable) {
			this._editingToolHTable = thTable;
			if (this._toolHCellEndEditHandler != null) {
				this.DGV_ToolLength.CellEndEdit -= this._toolHCellEndEditHandler;
			}
			if (this.DGV_ToolLength.Columns.Count > 0) {
				this.DGV_ToolLength.Rows.Clear();
				this.DGV_ToolLength.Columns.Clear();
			}
			this.DGV_ToolLength.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "H Number",
				Name = "HNumber",
				ReadOnly = true
			});
			this.DGV_ToolLength.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "H Value",
				Name = "HValue",
				DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
			});

			for (int i = 0; i < 100; i++) {
				this.DGV_ToolLength.Rows.Add(new object[] { i + 1, thTable.GetOffset(i + 1).ToString("F3") });
			}

			// Only the value column is handled. A value that cannot be parsed is replaced by the
			// stored offset in three-decimal form.
			this._toolHCellEndEditHandler = (sender, e) => {
				if (e.ColumnIndex == 1) {
					var row = this.DGV_ToolLength.Rows[e.RowIndex];
					if (double.TryParse(row.Cells["HValue"].Value?.ToString(), out double val)) {
						thTable.SetOffset(e.RowIndex + 1, val);
					}
					else {
						MessageBox.Show("Invalid Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						row.Cells["HValue"].Value = thTable.GetOffset(e.RowIndex + 1).ToString("F3");
					}
				}
			};
			this.DGV_ToolLength.CellEndEdit += this._toolHCellEndEditHandler;
		}

		/// <summary>
		/// Builds the No., Offset Code and nine axis columns. Each shown offset system gets one
		/// row, read from index 1 upward and skipping null ones, so grid rows need not match table
		/// indexes.
		/// </summary>
		private void InitWorkOffsetTable(WorkOffsetTable woTable) {
			this._editingWorkOffsetTable = woTable;
			if (this._workOffsetCellEndEditHandler != null) {
				this.DGV_WorkSystem.CellEndEdit -= this._workOffsetCellEndEditHandler;
			}
			if (this.DGV_WorkSystem.Columns.Count > 0) {
				this.DGV_WorkSystem.Rows.Clear();
				this.DGV_WorkSystem.Columns.Clear();
			}

			string[] offsetAxis = new string[] { "X", "Y", "Z", "A", "B", "C", "U", "V", "W" };
			this.DGV_WorkSystem.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "No.",
				Name = "OffsetNumber",
				ReadOnly = true,
				Width = 40
			});
			this.DGV_WorkSystem.Columns.Add(new DataGridViewTextBoxColumn() {
				HeaderText = "Offset Code",
				Name = "OffsetCode",
				Width = 100
			});
			foreach (var name in offsetAxis) {
				this.DGV_WorkSystem.Columns.Add(new DataGridViewTextBoxColumn() {
					HeaderText = name,
					Name = name,
					DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleRight }
				});
			}

			for (int i = 1; i < WorkOffsetTable.Size; i++) {
				var system = woTable.GetOffsetSystem(i);
				// Because of this skip, handlers read the table index from column 0 instead of
				// using the row number.
				if (system == null) continue;
				
				var cellValues = new object[offsetAxis.Length + 2];
				cellValues[0] = i;
				cellValues[1] = system.OffsetCode ?? "";
				for (int j = 0; j < offsetAxis.Length; j++) {
					// Axis j goes to column j+2, so the Z offset (j = 2) is in column 4.
					cellValues[j + 2] = system.GetOffset(j).ToString("F3");
				}
				this.DGV_WorkSystem.Rows.Add(cellValues);
			}

			_workOffsetCellEndEditHandler = (sender, e) => {
				// Header-row events are ignored, and the real table index comes from the
				// hidden-key column 0.
				if (e.RowIndex < 0) return;
				int tableIdx = (int)this.DGV_WorkSystem[0, e.RowIndex].Value;
				var cell = this.DGV_WorkSystem[e.ColumnIndex, e.RowIndex];

				if (e.ColumnIndex == 1) {
					// Column 1 is Offset Code
					string code = (cell.Value?.ToString() ?? "").Trim();
					woTable.GetOffsetSystem(tableIdx).OffsetCode = code;
					cell.Value = code;
				}
				else if (e.ColumnIndex > 1) {
					// Column 2 onwards are axis offsets
					int offsetIndex = e.ColumnIndex - 2;
					if (double.TryParse(cell.Value?.ToString(), out double val)) {
						woTable.SetOffset(tableIdx, offsetIndex, val);
						cell.Value = val.ToString("F3");
					}
					else {
						MessageBox.Show("Invalid Value", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						cell.Value = woTable.GetOffsetSystem(tableIdx)?.GetOffset(offsetIndex).ToString("F3");
					}
				}
			};
			this.DGV_WorkSystem.CellEndEdit += _workOffsetCellEndEditHandler;
		}


		/// <summary>
		/// Reads the clipboard text as tab-separated rows and returns null when it is empty.
		/// Trailing line breaks are trimmed first so they do not make an empty last row;
		/// "1\t2\r\n3\t4\r\n" gives two rows of two cells.
		/// </summary>
		private static string[][]? ParseClipboardTable() {
			var text = Clipboard.GetText();
			if (string.IsNullOrEmpty(text)) return null;
			var lines = text.TrimEnd('\r', '\n').Split('\n');
			return lines.Select(l => l.TrimEnd('\r').Split('\t')).ToArray();
		}

		/// <summary>
		/// Returns true at once when the block fits. Otherwise the user chooses whether to paste
		/// the part that fits.
		/// </summary>
		private static bool ConfirmOverflowPaste(int pasteRows, int pasteCols, int availRows, int availCols) {
			if (pasteRows <= availRows && pasteCols <= availCols) return true;
			string msg = $"ペーストデータ（{pasteRows}行×{pasteCols}列）が貼り付け可能な範囲（{availRows}行×{availCols}列）を超えています。\n" +
						 "はみ出した部分を切り捨てて実行しますか？";
			return MessageBox.Show(msg, "ペースト確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
		}

		/// <summary>
		/// Pastes the first cell of each clipboard row down the H value column, starting at the
		/// current row. Values are parsed with invariant culture, and cells that do not parse are
		/// skipped without a message.
		/// </summary>
		private void PasteToDgvToolLength() {
			if (this._editingToolHTable == null || this.DGV_ToolLength.CurrentCell == null) return;
			var rows = ParseClipboardTable();
			if (rows == null) return;

			int startRow = this.DGV_ToolLength.CurrentCell.RowIndex;
			int availRows = this.DGV_ToolLength.Rows.Count - startRow;
			int pasteRows = rows.Length;
			// The width is passed as 1 for both sides, so extra clipboard columns never cause a
			// prompt. Pasting 5 rows at H99 gives 2 available rows, and a Yes writes H99 and H100.
			if (!ConfirmOverflowPaste(pasteRows, 1, availRows, 1)) return;

			int targets = Math.Min(pasteRows, availRows);
			for (int r = 0; r < targets; r++) {
				int dgvRow = startRow + r;
				string valStr = rows[r].Length > 0 ? rows[r][0].Trim() : "";
				if (double.TryParse(valStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double val)) {
					this._editingToolHTable!.SetOffset(dgvRow + 1, val);
					this.DGV_ToolLength.Rows[dgvRow].Cells[1].Value = val.ToString("F3");
				}
			}
		}

		/// <summary>
		/// Pastes a block into the offset grid at the current cell. The first column is Offset Code
		/// and the rest are axis values; axis cells that do not parse are skipped.
		/// </summary>
		private void PasteToDgvWorkSystem() {
			if (this._editingWorkOffsetTable == null || this.DGV_WorkSystem.CurrentCell == null) return;
			var rows = ParseClipboardTable();
			if (rows == null) return;

			int startRow = this.DGV_WorkSystem.CurrentCell.RowIndex;
			// A paste started on the read-only No. column is shifted to Offset Code. With 11
			// columns, a start on X (2) leaves 9 usable columns.
			int startCol = Math.Max(1, this.DGV_WorkSystem.CurrentCell.ColumnIndex);
			int availRows = this.DGV_WorkSystem.Rows.Count - startRow;
			int availCols = this.DGV_WorkSystem.Columns.Count - startCol;
			int pasteRows = rows.Length;
			// The widest clipboard row decides the width used for the overflow prompt.
			int pasteCols = rows.Length > 0 ? rows.Max(r => r.Length) : 0;
			if (!ConfirmOverflowPaste(pasteRows, pasteCols, availRows, availCols)) return;

			int targetRows = Math.Min(pasteRows, availRows);
			for (int r = 0; r < targetRows; r++) {
				int dgvRow = startRow + r;
				// The table index is taken from column 0 of each target row because grid rows and
				// table indexes can differ.
				int tableIdx = (int)this.DGV_WorkSystem[0, dgvRow].Value;
				int targets = Math.Min(rows[r].Length, availCols);
				for (int c = 0; c < targets; c++) {
					int dgvCol = startCol + c;
					string valStr = rows[r][c].Trim();
					if (dgvCol == 1) {
						// Offset Code column
						this._editingWorkOffsetTable.GetOffsetSystem(tableIdx)!.OffsetCode = valStr;
						this.DGV_WorkSystem.Rows[dgvRow].Cells[dgvCol].Value = valStr;
					}
					else if (dgvCol >= 2) {
						int offIdx = dgvCol - 2;
						if (double.TryParse(valStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double val)) {
							this._editingWorkOffsetTable.SetOffset(tableIdx, offIdx, val);
							this.DGV_WorkSystem.Rows[dgvRow].Cells[dgvCol].Value = val.ToString("F3");
						}
					}
				}
			}
		}

		/// <summary>
		/// Pastes a block into the name and value columns starting at the current cell. Column 0 is
		/// never written, and grid rows match table slots one to one.
		/// </summary>
		private void PasteToDgvSimTable() {
			if (this._editingSimTable == null || this.DGV_SimTable.CurrentCell == null) return;
			var rows = ParseClipboardTable();
			if (rows == null) return;

			int startRow = this.DGV_SimTable.CurrentCell.RowIndex;
			// A paste that starts on the Index column begins at Name instead. At most two columns
			// are then available.
			int startCol = Math.Max(1, this.DGV_SimTable.CurrentCell.ColumnIndex);
			int availRows = this.DGV_SimTable.Rows.Count - startRow;
			int availCols = this.DGV_SimTable.Columns.Count - startCol;
			int pasteRows = rows.Length;
			int pasteCols = rows.Length > 0 ? rows.Max(r => r.Length) : 0;
			if (!ConfirmOverflowPaste(pasteRows, pasteCols, availRows, availCols)) return;

			int targetRows = Math.Min(pasteRows, availRows);
			for (int r = 0; r < targetRows; r++) {
				int dgvRow = startRow + r;
				int targets = Math.Min(rows[r].Length, availCols);
				for (int c = 0; c < targets; c++) {
					int dgvCol = startCol + c;
					string valStr = rows[r][c].Trim();
					if (dgvCol == 1) {
						this._editingSimTable.SetName(dgvRow, valStr);
						this.DGV_SimTable.Rows[dgvRow].Cells[dgvCol].Value = valStr;
					}
					else if (dgvCol == 2) {
						// Values are parsed with invariant culture, and unparsable values leave
						// both the table and the cell unchanged.
						if (double.TryParse(valStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double val)) {
							this._editingSimTable.SetValue(dgvRow, val);
							this.DGV_SimTable.Rows[dgvRow].Cells[dgvCol].Value = val.ToString("G");
						}
					}
				}
			}
		}
	}
}
