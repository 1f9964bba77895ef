/*
 * Declares the state and the controls of the machine settings user control, and links MachineData2
 * to its edit controls by name. The constructor gathers every nested control into a name lookup.
 * Then, for each group from GroupAccessors, it reflects over the group type's writable, visible,
 * non-array properties and registers a getter/setter entry for each property whose input control
 * exists. Properties whose type is a nested class go to RegisterNestedFieldEntries. Both
 * _controlMap and _groupBoxesByType depend on this naming scheme. Setting FormMode applies the
 * mode through FormModeChanged and then notifies listeners, and SetResourceStringToForm fills in
 * texts and tooltips from CamPropRes.
 */
using System.ComponentModel;
using System.Reflection;
using Rhino.Geometry;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    /// <summary>
    /// 工作機構２ UserControl　コンストラクタ・状態・公開メンバー・コントロール宣言部　<see cref="Cam_UI_Machine2"/>
    /// </summary>
    public partial class Cam_UI_Machine2 : UserControl
    {
        private IContainer components = null;
        /// <summary>
        /// One ToolTip serves every control. ShowAlways shows the tips even when the containing
        /// form is not active.
        /// </summary>
        private readonly ToolTip _toolTip = new ToolTip { ShowAlways = true };

        // ── 状態 ──────────────────────────────────────────────
        private readonly MachineDataControlMap2 _controlMap = new MachineDataControlMap2();
        /// <summary>
        /// Filled only from the direct children of GrpAxisConfig; each of them is wired to
        /// AxisRadio_CheckedChanged.
        /// </summary>
        private RadioButton[] AxisRadios;                       // 機械形態ラジオボタン（Tag = MachineAxis 名）
        /// <summary>
        /// Holds only those groups for which a GroupBox named "Grp" plus the group name exists.
        /// </summary>
        private List<(Type, GroupBox)> _groupBoxesByType;       // グループ型 → GroupBox（グループ単位の表示制御）
        private MachineData2List _machines;
        private List<MachineData2> _dataList;
        private MachineData2 _editTarget;                       // 編集対象アイテム
        private int _lastSelectIndex = -1;                      // 最後に選択されたインデックス
        /// <summary>
        /// -1 means there is no index to restore.
        /// </summary>
        private int _preCopySelectIndex = -1;                   // 複製時、中止の場合に戻すインデックス
        private bool _cancelDeletesEntry;                       // 複製で開始した編集を中止した場合にエントリ削除
        private Point3d[] _urdfJointCenter;                     // インポートした URDF の関節中心・軸方向
        private Vector3d[] _urdfJointDir;
        private SimTable _editingSimTable;
        private ToolHTable _editingToolHTable;
        private WorkOffsetTable _editingWorkOffsetTable;
        private DataGridViewCellEventHandler _simTableCellEndEditHandler;
        private DataGridViewCellEventHandler _toolHCellEndEditHandler;
        private DataGridViewCellEventHandler _workOffsetCellEndEditHandler;
        /// <summary>
        /// Starts as None so that the Browse assignment at the end of the constructor passes the
        /// setter's equality check and actually applies the mode.
        /// </summary>
        private EnumFormMode _formMode = EnumFormMode.None;

        public Cam_UI_Machine2()
        {
            // Must run first, because every lookup below reads the controls it creates.
            InitializeComponent();

            AxisRadios = GrpAxisConfig.Controls.OfType<RadioButton>().ToArray();
            foreach (var rb in AxisRadios) rb.CheckedChanged += AxisRadio_CheckedChanged;
            CbxName.SelectedIndexChanged += CbxName_SelectedIndexChanged;

            // MachineData2 のグループ項目 ⇔ コントロール "{Txt|Chk|Cbx}{グループ}_{項目}" を対応付ける
            var controlsByName = new Dictionary<string, Control>();
            // The walk is recursive, so controls inside panels, tab pages and group boxes are
            // found. A later control with the same name replaces an earlier one.
            CollectControls(this, controlsByName);
            _groupBoxesByType = new List<(Type, GroupBox)>();
            // Each entry pairs a group name with a function that returns that group object from a
            // given MachineData2.
            foreach (var group in GroupAccessors)
            {
                string shortName = group.Key;
                Func<MachineData2, object> getGroup = group.Value;
                // The key must equal a MachineData2 property name, because the group type is read
                // from that property.
                Type groupType = typeof(MachineData2).GetProperty(shortName).PropertyType;
                // For example, the key "PostCode" finds GrpPostCode, and the found control is cast
                // to GroupBox.
                if (controlsByName.TryGetValue("Grp" + shortName, out Control gb)) _groupBoxesByType.Add((groupType, (GroupBox)gb));
                foreach (PropertyInfo prop in groupType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Read-only properties, properties hidden by attribute and array properties
                    // get no control entry.
                    if (!prop.CanWrite || MachineData2AttributeResolver.IsHidden(prop) || prop.PropertyType.IsArray) continue;
                    // Class-typed values other than string are groups of fields and are mapped
                    // field by field.
                    if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string))
                    {
                        RegisterNestedFieldEntries(shortName, prop, getGroup, controlsByName);   // RetractParams 等のフィールド
                        continue;
                    }
                    // A property without a matching input control is skipped, so it cannot be
                    // edited in this control.
                    if (!controlsByName.TryGetValue(FindInputControlName(shortName, prop.Name, controlsByName), out Control input)) continue;
                    // The label is optional; for SimBasic.G00Feed it would be LblSimBasic_G00Feed.
                    // A missing control, or one that is not a Label, gives a null label.
                    controlsByName.TryGetValue("Lbl" + shortName + "_" + prop.Name, out Control label);
                    // The getter and setter call getGroup on the MachineData2 passed in, so one
                    // entry works for whichever machine object is being shown or edited.
                    _controlMap.Register(new MachineDataControlMap2.Entry(prop, input, label as Label,
                        d => prop.GetValue(getGroup(d)), (d, v) => prop.SetValue(getGroup(d), v)));
                }
            }

            // Copying without header text lets copied cells be pasted back as plain values.
            foreach (var dgv in new[] { DGV_SimTable, DGV_ToolLength, DGV_WorkSystem })
                dgv.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            // Ctrl+V pastes rows only while the grid is editable; a read-only grid ignores the
            // key.
            DGV_ToolLength.KeyDown += (s, e) => { if (e.Control && e.KeyCode == Keys.V && !DGV_ToolLength.ReadOnly) PasteToDgvToolLength(); };
            DGV_WorkSystem.KeyDown += (s, e) => { if (e.Control && e.KeyCode == Keys.V && !DGV_WorkSystem.ReadOnly) PasteToDgvWorkSystem(); };
            DGV_SimTable.KeyDown += (s, e) => { if (e.Control && e.KeyCode == Keys.V && !DGV_SimTable.ReadOnly) PasteToDgvSimTable(); };

            // Changing from None to Browse runs FormModeChanged. No handler can be attached to
            // OnFormModeChanged yet while the constructor runs.
            this.FormMode = EnumFormMode.Browse;
        }

        /// <summary>
        /// Depth-first walk that adds each control under its Name, with children added after their
        /// parent.
        /// </summary>
        private static void CollectControls(Control parent, Dictionary<string, Control> byName)
        {
            foreach (Control c in parent.Controls)
            {
                byName[c.Name] = c;
                CollectControls(c, byName);
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. Otherwise the UI is updated through
        /// FormModeChanged before the OnFormModeChanged listeners run.
        /// </summary>
        public EnumFormMode FormMode
        {
            get => _formMode;
            set
            {
                if (_formMode == value) return;
                _formMode = value;
                FormModeChanged();
                OnFormModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> OnFormModeChanged;
        public event EventHandler<EventArgs> OnSave;

        /// <summary>最大機械数を取得するコールバック。null または -1 は無制限。</summary>
        public Func<int> GetMaxMachineCount { get; set; }

        /// <summary>
        /// Returns the list object itself, so changes the caller makes affect this control's data.
        /// </summary>
        public List<MachineData2> DataList => _dataList;

        /// <summary>
        /// Assigns display texts first and tooltips second. It only assigns values, so calling it
        /// again reassigns everything.
        /// </summary>
        public void SetResourceStringToForm()
        {
            // Group boxes and tab pages are included because their Text is the visible caption.
            // One string can serve several controls: CfgGCodeOutput labels both GrpGCodeOutput and
            // TabPageGCodeOutput, and BtnSitei labels five buttons.
            foreach (var (c, text) in new (Control, string)[]
            {
                (BtnCurrent, CamPropRes.BtnCurrent), (BtnEditStart, CamPropRes.BtnEditStart), (BtnCopy, CamPropRes.BtnCopy),
                (BtnDelFromList, CamPropRes.BtnDelFromList), (BtnEditFinish, CamPropRes.BtnEditFinish), (BtnEditCancel, CamPropRes.BtnEditCancel),
                (LblPostCode_CodeType, CamPropRes.LblCodeType), (LblPreci_ArcPrec, CamPropRes.LblArcPrec), (GrpAxisConfig, CamPropRes.GrpAxisType),
                (LblPostCode_StartCode, CamPropRes.LblMachineStartCode), (LblPostCode_EndCode, CamPropRes.LblMachineEndCode), (LblGCode, CamPropRes.LblGCode),
                (LblPostCode_SaveFileName, CamPropRes.LblSaveFileName), (LblPostCode_ExecFileName, CamPropRes.LblExecFileName),
                (BtnSaveFileName, CamPropRes.BtnSitei), (BtnExecFileName, CamPropRes.BtnSitei), (BtnMachineSimFile, CamPropRes.BtnSitei),
                (BtnToolSimFile, CamPropRes.BtnSitei), (BtnSimTemplateFile, CamPropRes.BtnSitei), (BtnImportURDF, CamPropRes.BtnImportUrdf),
                (LblOver4Axis, CamPropRes.LblOver4Axis), (LblRetract, CamPropRes.LblRetract), (LblRetractDeg, CamPropRes.LblRetractDeg),
                (LblRecoverAddZ, CamPropRes.LblRecoverAddZ), (ChkRotary_ToolTipControl, CamPropRes.CbxToolTipControl),
                (LblRotary_ToolTipControl_MaxFeed, CamPropRes.LblMaxOutputFeed), (LblOver5Axis, CamPropRes.LblOver5Axis),
                (ChkRotary_FixFirstAnyC, CamPropRes.ChkFixFirstAnyC), (LblSubdivide, CamPropRes.LblSubdivide),
                (LblRotary_SubDivide_MaxRotDeg, CamPropRes.LblSubdivideRotDeg), (LblRotary_SubDivide_MaxDepth, CamPropRes.LblSubdivideMaxDepth),
                (LblSimBasic_SimFileName_Machine, CamPropRes.LblMachineSimFile), (LblSimBasic_G00Feed, CamPropRes.LblG00Speed),
                (LblSimBasic_InitialPos, CamPropRes.LblInitialPos), (LblInitialPosNote, CamPropRes.LblInitialPosNote),
                (TabPageBasic, CamPropRes.TabPageBasic), (TabPageRotation, CamPropRes.TabPageRotation), (TabPageGSim, CamPropRes.TabPageGSim),
                (TpSimBasic, CamPropRes.TpSimBasic), (LblSaveFileNote, CamPropRes.LblSaveFileNote), (LblExecFileNote, CamPropRes.LblExecFileNote),
                (ChkSimBasic_AcceptUnknownCode, CamPropRes.CbxAcceptUnknownCode), (LblSimBasic_APCCode, CamPropRes.LblAPCCode),
                (LblSimBasic_ATCCode, CamPropRes.LblATCCode), (LblSimBasic_LimitMinus, CamPropRes.LblLimitMinus),
                (LblSimBasic_LimitPlus, CamPropRes.LblLimitPlus), (LblSimBasic_ATCPos, CamPropRes.LblATCPos), (LblATCPosNote, CamPropRes.LblATCPosNote),
                (GrpGCodeOutput, CamPropRes.CfgGCodeOutput), (TabPageGCodeOutput, CamPropRes.CfgGCodeOutput),
                (ChkGCodeOutput_SemicolonToNewline, CamPropRes.CfgSemicolonToNewline), (LblGCodeOutput_OutputCharSet, CamPropRes.CfgOutputCharSet),
                (RbtnGCodeOutput_CharSetClassic, CamPropRes.CfgCharSetClassic), (RbtnGCodeOutput_CharSetSjis, CamPropRes.CfgCharSetSjis),
                (RbtnGCodeOutput_CharSetUtf8, CamPropRes.CfgCharSetUtf8),
            })
                c.Text = text;

            // SetToolTip replaces any earlier tip on the same control. Tips on GrpAxisConfig and
            // LblGCodeOutput_OutputCharSet appear when hovering over that container or label.
            foreach (var (c, tip) in new (Control, string)[]
            {
                (CbxName, CamPropRes.Tooltip_MachineName), (CbxPostCode_CodeType, CamPropRes.Tooltip_MachineCodeType),
                (TxtPostCode_StartCode, CamPropRes.Tooltip_MachineStartCode), (TxtPostCode_EndCode, CamPropRes.Tooltip_MachineEndCode),
                (TxtPostCode_SaveFileName, CamPropRes.Tooltip_SaveFileName), (TxtPostCode_ExecFileName, CamPropRes.Tooltip_ExecFileName),
                (TxtPreci_ArcPrec, CamPropRes.Tooltip_ArcPrec), (GrpAxisConfig, CamPropRes.Tooltip_MachineAxis),
                (TxtSimBasic_G00Feed, CamPropRes.Tooltip_G00Feed), (TxtSimBasic_InitialPos, CamPropRes.Tooltip_InitialPos),
                (TxtSimBasic_ATCPos, CamPropRes.Tooltip_ATCPos), (TxtSimBasic_ATCCode, CamPropRes.Tooltip_ATCCode),
                (TxtSimBasic_APCCode, CamPropRes.Tooltip_APCCode), (TxtSimBasic_LimitPlus, CamPropRes.Tooltip_LimitPlus),
                (TxtSimBasic_LimitMinus, CamPropRes.Tooltip_LimitMinus), (ChkRotary_ToolTipControl, CamPropRes.Tooltip_ToolTipControl),
                (TxtRotary_ToolTipControl_MaxFeed, CamPropRes.Tooltip_MaxOutputFeed), (ChkRotary_FixFirstAnyC, CamPropRes.Tooltip_FixFirstAnyC),
                (TxtRotary_Retract_DetectDeg, CamPropRes.Tooltip_RetractDetectDeg), (TxtRotary_Retract_ApproachZAddToRecover, CamPropRes.Tooltip_RetractApproachAdd),
                (TxtRotary_SubDivide_MaxRotDeg, CamPropRes.Tooltip_SubdivideRotDeg), (TxtRotary_SubDivide_MaxDepth, CamPropRes.Tooltip_SubdivideMaxDepth),
                (TxtSimBasic_SimFileName_Machine, CamPropRes.Tooltip_SimFileName_Machine), (TxtSimBasic_SimFileName_Tool, CamPropRes.Tooltip_SimFileName_Tool),
                (TxtSimBasic_SimPreModalCode, CamPropRes.Tooltip_SimPreModal), (ChkGCodeOutput_SemicolonToNewline, CamPropRes.Tooltip_SemicolonToNewline),
                (LblGCodeOutput_OutputCharSet, CamPropRes.Tooltip_OutputCharSet), (ChkSimBasic_AcceptUnknownCode, CamPropRes.Tooltip_AcceptUnknownCode),
            })
                _toolTip.SetToolTip(c, tip);
        }

        // ── コントロール（InitializeComponent で生成）──────────────────
        private System.Windows.Forms.Button BtnImportURDF, BtnSaveFileName, BtnExecFileName, BtnMachineSimFile, BtnToolSimFile, BtnSimTemplateFile,
            BtnEditFinish, BtnEditCancel, BtnCurrent, BtnCopy, BtnEditStart, BtnDelFromList;
        /// <summary>
        /// Names made of Chk, Txt or Cbx plus group_item are the shape the property mapping looks
        /// for. Names without that shape are never mapped to data.
        /// </summary>
        private System.Windows.Forms.CheckBox ChkAxisConfig_InvAxisA, ChkAxisConfig_InvAxisB, ChkAxisConfig_InvAxisC,
            ChkGCodeOutput_SemicolonToNewline, ChkGCodeOutput_CanChangeWorkOffsetDuringRun, ChkPreci_ArcSlowdown_Enabled, ChkRotary_ToolTipControl,
            ChkRotary_FixFirstAnyC, ChkSimBasic_AcceptUnknownCode;
        private System.Windows.Forms.ComboBox CbxName, CbxPostCode_CodeType;
        private System.Windows.Forms.DataGridView DGV_SimTable, DGV_ToolLength, DGV_WorkSystem;
        /// <summary>
        /// A GroupBox named Grp plus a group name becomes an entry in _groupBoxesByType only when
        /// that group is listed in GroupAccessors.
        /// </summary>
        private System.Windows.Forms.GroupBox GrpPostCode, GrpAxisConfig, GrpRoboInstall, GrpGCodeOutput, GrpArcSlowdown, GrpRotary;
        /// <summary>
        /// Labels named Lbl plus group_item are attached to the matching property entry. Others,
        /// such as LblGCode or label1, only carry text.
        /// </summary>
        private System.Windows.Forms.Label LblPostCode_CodeType, LblPostCode_EndCode, LblPostCode_StartCode, LblRoboInstall_Origin,
            LblRoboInstall_XDir, LblRoboInstall_ZDir, LblExecFileNote, LblGCode, LblSaveFileNote, LblPostCode_ExecFileName, LblPostCode_SaveFileName,
            LblGCodeOutput_OutputCharSet, LblArcSlowR1, LblArcSlowR2, LblArcSlowPercent, LblArcSlowCornerAngle, LblArcSlowSplitLen, LblPreci_ArcPrec,
            LblOver4Axis, LblRotary_ToolTipControl_MaxFeed, LblRecoverAddZ, LblOver5Axis, LblRetract, LblSubdivide, LblRotary_SubDivide_MaxDepth,
            LblRotary_SubDivide_MaxRotDeg, LblRetractDeg, label1, LblATCPosNote, LblSimBasic_ATCPos, LblSimPreModal, LblSimBasic_SimFileName_Machine,
            LblToolSimFile, LblSimBasic_SimTemplateFileName, LblSimBasic_G00Feed, LblInitialPosNote, LblSimBasic_InitialPos, LblSimBasic_ATCCode,
            LblSimBasic_APCCode, LblSimBasic_LimitPlus, LblSimBasic_LimitMinus, label2, label3, label4, label5;
        private System.Windows.Forms.Panel PnlEdit1, PnlEdit4, PnlEdit3, PnlEditBtn, PnlBrowseBtn;
        private System.Windows.Forms.RadioButton RbAxisConfig_Robo6AxURDF, RbAxisConfig_Robo6Ax, RbAxisConfig_Robo6AxWork, RbAxisConfig_XYZ,
            RbAxisConfig_BF6Ax, RbAxisConfig_XYZA, RbAxisConfig_XYZAC, RbAxisConfig_XYZB, RbtnGCodeOutput_CharSetClassic,
            RbtnGCodeOutput_CharSetSjis, RbtnGCodeOutput_CharSetUtf8;
        private System.Windows.Forms.TabControl EditTabCtrl, tabControl1;
        private System.Windows.Forms.TabPage TabPageBasic, TabPageGCodeOutput, TabPagePrecision, TabPageRotation, TabPageGSim, TpSimBasic,
            TpSimTable, TpToolH, TpWorkSystem;
        /// <summary>
        /// TextBox names such as TxtSimBasic_G00Feed follow the same group_item shape as the labels
        /// beside them.
        /// </summary>
        private System.Windows.Forms.TextBox TxtPostCode_StartCode, TxtPostCode_EndCode, TxtRoboInstall_Origin, TxtRoboInstall_XDir,
            TxtRoboInstall_ZDir, TxtPostCode_ExecFileName, TxtPostCode_SaveFileName, TxtPreci_ArcSlowdown_R1, TxtPreci_ArcSlowdown_R2,
            TxtPreci_ArcSlowdown_SlowdownPercent, TxtPreci_ArcSlowdown_CornerAngleDeg, TxtPreci_ArcSlowdown_SplitLength, TxtPreci_ArcPrec,
            TxtRotary_Retract_ApproachZAddToRecover, TxtRotary_ToolTipControl_MaxFeed, TxtRotary_SubDivide_MaxDepth, TxtRotary_Retract_DetectDeg,
            TxtRotary_SubDivide_MaxRotDeg, TxtSimBasic_ATCPos, TxtSimBasic_SimPreModalCode, TxtSimBasic_SimFileName_Machine,
            TxtSimBasic_SimFileName_Tool, TxtSimBasic_SimTemplateFileName, TxtSimBasic_G00Feed, TxtSimBasic_InitialPos, TxtSimBasic_ATCCode,
            TxtSimBasic_APCCode, TxtSimBasic_LimitPlus, TxtSimBasic_LimitMinus;
    }
}
