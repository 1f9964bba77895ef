/*
 * Lets a user browse, select, add, copy, edit and delete the machine definitions held in a
 * MachineData2 list, moving values between a MachineData2 object and the form. DataToForm fills
 * the controls, mostly through _controlMap, and FormToData reads them back; BtnEditFinish_Click
 * checks work-offset codes, the rotary subdivide angle, the name and the machine count before it
 * writes anything. A mode value (Browse, Edit, Add) decides which controls take input and which
 * button panel is active. The fields _lastSelectIndex, _editTarget, _preCopySelectIndex and
 * _cancelDeletesEntry carry the selection between handlers, so a cancelled copy can be removed
 * again. The checked axis radio button decides which attribute-driven controls and group boxes are
 * shown, and a URDF import stores joint data and simulation limits for FormToData to save.
 */
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using ELVOVEX.Libs;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ELVOVEX.Forms
{
    public partial class Cam_UI_Machine2 : UserControl
    {
        // ── Machine-level attribute dispatch ─────────────────────────────────
        private void RegisterNestedFieldEntries(string shortName,
            PropertyInfo holderProperty,
            System.Func<MachineData2, object> getGroupInstance,
            Dictionary<string, Control> controlsByName)
        {
            // Maps the holder property name to the middle part of the control name, so
            // RetractParams becomes Retract and SubDivideParams becomes SubDivide. Any other name
            // is used as it stands.
            string columnPrefix = holderProperty.Name switch
            {
                "RetractParams"    => "Retract",
                "SubDivideParams"  => "SubDivide",
                "ArcSlowdown"      => "ArcSlowdown",
                _                  => holderProperty.Name,
            };
            // Only public instance fields of the holder's type are scanned, so properties on the
            // holder get no control entry.
            foreach (FieldInfo subField in holderProperty.PropertyType.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string labelControlName = $"Lbl{shortName}_{columnPrefix}_{subField.Name}";
                // A bool field is looked up as a checkbox and every other type as a text box. Cbx
                // is never tried here, unlike in FindInputControlName.
                string controlPrefix = subField.FieldType == typeof(bool) ? "Chk" : "Txt";
                // For example, shortName Rotary, holder SubDivideParams and a non-bool field
                // MaxRotDeg give TxtRotary_SubDivide_MaxRotDeg.
                string controlName = $"{controlPrefix}{shortName}_{columnPrefix}_{subField.Name}";
                // A field whose control is not on the form is skipped without error. The label is
                // optional, and the entry gets null when it is missing or is not a Label.
                if (!controlsByName.TryGetValue(controlName, out Control? control)) continue;
                controlsByName.TryGetValue(labelControlName, out Control? labelControl);
                _controlMap.Register(new MachineDataControlMap2.Entry(holderProperty, control, labelControl as Label,
                    data => subField.GetValue(holderProperty.GetValue(getGroupInstance(data))),
                    (data, value) =>
                    {
                        // The holder is read, changed and then written back to the property. If
                        // the holder type is a struct, GetValue returns a boxed copy, and the
                        // change would be lost without the final SetValue.
                        object holderInstance = holderProperty.GetValue(getGroupInstance(data))!;
                        subField.SetValue(holderInstance, value);
                        holderProperty.SetValue(getGroupInstance(data), holderInstance);
                    },
                    subField.FieldType));
            }
        }

        /// <summary>
        /// フィールド名からフォームコントロール名の候補を探す。
        /// </summary>
        private static string FindInputControlName(string shortName, string propName, Dictionary<string, Control> controlsByName)
        {
            // Tries the prefixes in the order Txt, Chk, Cbx, and the first name found in the
            // dictionary wins.
            foreach (string prefix in new[] { "Txt", "Chk", "Cbx" })
            {
                string candidate = prefix + shortName + "_" + propName;
                if (controlsByName.ContainsKey(candidate)) return candidate;
            }
            // When no candidate exists it still returns the Txt name, so callers can get a name
            // that is not in controlsByName.
            return "Txt" + shortName + "_" + propName;
        }

        /// <summary>
        /// The radio button being unchecked also raises CheckedChanged, so only the newly checked
        /// one runs the updates, once per switch.
        /// </summary>
        private void AxisRadio_CheckedChanged(object? sender, System.EventArgs e)
        {
            if (sender is RadioButton rb && rb.Checked)
            {
                UpdateRoboInstallEnabled();
                UpdateAttributeDrivenVisibility();
            }
        }

        /// <summary>現在選択中の MachineAxis を取得する。</summary>
        private MachineAxis CurrentAxis() // 機械種別の取得 ⑱-MT
        {
            // Reads the axis from the checked radio's Tag string. If no radio is checked, or the
            // tag is missing or does not parse as a MachineAxis name, the result falls back to
            // XYZ.
            RadioButton? checked_ = AxisRadios.FirstOrDefault(r => r.Checked);
            string? tag = checked_?.Tag as string;
            return tag != null && System.Enum.TryParse<MachineAxis>(tag, out var axis)
                ? axis : MachineAxis.XYZ;
        }

        /// <summary>GrpRoboInstall / URDF インポートボタンの有効・無効を現在の機械種別に合わせて更新する。</summary>
        private void UpdateRoboInstallEnabled() // GrpRoboInstall/BtnImportURDF の enabled 制御 ⑱-MT
        {
            var axis = CurrentAxis();
            GrpRoboInstall.Enabled = MachineData2Rules.RoboInstallEnabled(axis);
            // The URDF import button is enabled only for Robo6AxURDF, while the install group
            // follows the shared rule in MachineData2Rules.
            BtnImportURDF.Enabled = axis == MachineAxis.Robo6AxURDF;
        }

        /// <summary>機械選択変更時の属性駆動表示更新。
        /// コントロールマップと GroupBox の表示・有効状態を現在の機械種別に合わせる。</summary>
        private void UpdateAttributeDrivenVisibility()
        {
            var axis = CurrentAxis();
            // The control map shows, hides, enables and disables its entries for the axis first.
            // After that, each group box is hidden when its data type is not used by that axis.
            _controlMap.UpdateVisibilityAndEnabled(axis);

            // グループ単位の表示制御
            foreach (var (type, gb) in _groupBoxesByType)
                gb.Visible = MachineData2AttributeResolver.IsUsedBy(type, axis);

            // Read-only is applied again in Browse mode, so that enabling done by the map cannot
            // leave a browsed machine editable.
            if (this.FormMode == EnumFormMode.Browse) SetTabContentsReadOnly(true);
        }

        private void BtnImportUrdf_Click(object? sender, System.EventArgs e)
        {
            // The dialog is disposed when the method returns, on every exit path.
            using var dlg = new OpenFileDialog();
            dlg.Filter = "URDF files (*.urdf)|*.urdf|All files (*.*)|*.*";
            dlg.Title = CamPropRes.BtnImportUrdf;
            if (dlg.ShowDialog() != DialogResult.OK) return;

            string content;
            // If the file cannot be read, the exception message is shown and the method returns
            // without changing any field or control.
            try { content = System.IO.File.ReadAllText(dlg.FileName); }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, CamPropRes.MsgUrdfImportFailedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // On failure the importer's error text is shown, or the dialog title when that text is
            // null, and nothing is changed.
            bool ok = UrdfImporter.TryBuildRobo6AxURDF(content,
                out Point3d[] jointCenter, out Vector3d[] jointDir, out double[] lowerLimits, out double[] upperLimits,
                out string lastErr);
            if (!ok)
            {
                System.Windows.Forms.MessageBox.Show(lastErr ?? CamPropRes.MsgUrdfImportFailedTitle,
                    CamPropRes.MsgUrdfImportFailedTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 先頭3軸は0固定、残り6軸の限界はURDFから取得
            _urdfJointCenter = jointCenter;
            // The joint centers and directions are only kept in fields here. FormToData copies
            // them into the machine when the axis is Robo6AxURDF and the lengths match JointCount.
            _urdfJointDir = jointDir;
            // Builds nine-element limit arrays. The first three entries are fixed at 0, and
            // entries 3 to 8 take URDF joints 0 to 5, so the importer must return at least six
            // limits.
            double[] upperLimit6New = new double[] { 0.0, 0.0, 0.0, upperLimits[0], upperLimits[1], upperLimits[2], upperLimits[3], upperLimits[4], upperLimits[5] };
            double[] lowerLimit6New = new double[] { 0.0, 0.0, 0.0, lowerLimits[0], lowerLimits[1], lowerLimits[2], lowerLimits[3], lowerLimits[4], lowerLimits[5] };

            // シミュレーションタブに上下限を設定
            TxtSimBasic_LimitPlus.Text = string.Join(
                ",", upperLimit6New.Select(v => BaseUtils.StrF3(v)));
            // Each limit is formatted with StrF3 and joined with commas into the simulation tab's
            // limit text boxes, the same way for upper and lower limits.
            TxtSimBasic_LimitMinus.Text = string.Join(
                ",", lowerLimit6New.Select(v => BaseUtils.StrF3(v)));

            // 機械形態をRobo6AxURDFに設定
            RbAxisConfig_Robo6AxURDF.Checked = true;

            // Only confirms the import. The machine data changes only after FormToData runs when
            // editing is finished.
            System.Windows.Forms.MessageBox.Show(
                CamPropRes.MsgUrdfImportSucceeded,
                CamPropRes.MsgUrdfImportSucceededTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // MachineData ⇔ フォーム値の対応は MachineDataControlMap2 で一元管理。
        public void DataToForm(MachineData2 data)
        {
            // Remembers the loaded object as the edit target. BtnEditFinish_Click and
            // BtnEditCancel_Click look up its index in the list.
            _editTarget = data;

            CbxName.Text = data.Name;
            foreach (var rb in AxisRadios)
                rb.Checked = string.Equals(rb.Tag as string, data.AxisConfig.MachineAxis.ToString(), System.StringComparison.Ordinal);

            // The robot install origin and axes are not in the control map. They are written by
            // hand as three-number texts and parsed back with ParseTriple in FormToData.
            Point3d installOrigin = data.RoboInstall.Robo6AxInstallOrigin;
            Vector3d installXDir = data.RoboInstall.Robo6AxInstallXDir;
            Vector3d installZDir = data.RoboInstall.Robo6AxInstallZDir;
            TxtRoboInstall_Origin.Text = BaseUtils.StrF3Triple(installOrigin.X, installOrigin.Y, installOrigin.Z);
            TxtRoboInstall_XDir.Text = BaseUtils.StrF3Triple(installXDir.X, installXDir.Y, installXDir.Z);
            TxtRoboInstall_ZDir.Text = BaseUtils.StrF3Triple(installZDir.X, installZDir.Y, installZDir.Z);

            // Clears any pending URDF import, so joints imported for one machine are not saved
            // into another machine loaded later.
            _urdfJointCenter = null;
            _urdfJointDir = null;

            // The control map fills most group boxes from data, before the character-set radios
            // and the tables are set.
            _controlMap.LoadFrom(data);

            // GCode 出力文字セットラジオボタン
            switch (data.GCodeOutput.OutputCharSet)
            {
                case GCodeCharSet.Classic: RbtnGCodeOutput_CharSetClassic.Checked = true; break;
                case GCodeCharSet.ShiftJis: RbtnGCodeOutput_CharSetSjis.Checked = true; break;
                // Any character set other than Classic or ShiftJis selects the UTF-8 radio.
                default: RbtnGCodeOutput_CharSetUtf8.Checked = true; break;
            }

            // The three tables are set up from a copy made by CreateCopy, not from data's own
            // tables. Edited tables are copied back only in BtnEditFinish_Click.
            var work = data.CreateCopy();
            InitSimTable(work.SimTable);
            InitToolLengthTable(work.ToolHTable);
            InitWorkOffsetTable(work.WorkOffsetTable);

            // Runs last, because the axis radios set above decide the install-group enabling and
            // the attribute-driven visibility.
            UpdateRoboInstallEnabled();
            UpdateAttributeDrivenVisibility();
        }

        public bool FormToData(MachineData2 data)
        {
            try
            {
                // Strips the leading '*' that RefreshNames adds to the current machine, so "*Mill"
                // is saved as "Mill".
                string name = CbxName.Text.Trim();
                while (name.StartsWith("*")) name = name.Substring(1);
                data.Name = name;

                // 機械形態ラジオボタン
                RadioButton? checkedAxis = AxisRadios.FirstOrDefault(r => r.Checked);
                string? axisTag = checkedAxis?.Tag as string;
                // The axis changes only when a checked radio carries a tag that parses, and
                // otherwise data keeps its axis.
                if (axisTag != null && System.Enum.TryParse<MachineAxis>(axisTag, out var parsedAxis))
                    data.AxisConfig.MachineAxis = parsedAxis;

                // 大半の GroupBox・その他コントロールはコントロールマップ経由で保存
                _controlMap.SaveTo(data);

                // RoboInstall は明示的に保存
                double[] robo6axOrigin = BaseUtils.ParseTriple(TxtRoboInstall_Origin.Text);
                // Indexes 0 to 2 are read from each triple. A parse failure or a short result
                // throws and is caught below, and the fields assigned before that point stay
                // changed.
                double[] robo6axXDir = BaseUtils.ParseTriple(TxtRoboInstall_XDir.Text);
                double[] robo6axZDir = BaseUtils.ParseTriple(TxtRoboInstall_ZDir.Text);
                data.RoboInstall.Robo6AxInstallOrigin = new Point3d(robo6axOrigin[0], robo6axOrigin[1], robo6axOrigin[2]);
                data.RoboInstall.Robo6AxInstallXDir = new Vector3d(robo6axXDir[0], robo6axXDir[1], robo6axXDir[2]);
                data.RoboInstall.Robo6AxInstallZDir = new Vector3d(robo6axZDir[0], robo6axZDir[1], robo6axZDir[2]);

                // The imported joint arrays are stored only for a Robo6AxURDF machine, and only if
                // an import happened since the last DataToForm with exactly JointCount entries.
                // They are cloned so that data does not share the arrays with the form's fields.
                if (data.AxisConfig.MachineAxis == MachineAxis.Robo6AxURDF)
                {
                    // インポートした URDF の jointCenter/jointDir をコピーして保存
                    if (_urdfJointCenter != null && _urdfJointCenter.Length == Robo6AxURDFKinematics.JointCount)
                        data.RoboInstall.Robo6AxURDFJointCenter = (Point3d[])_urdfJointCenter.Clone();
                    // The direction array is checked and stored separately, so the center array
                    // can be saved while the direction array is not.
                    if (_urdfJointDir != null && _urdfJointDir.Length == Robo6AxURDFKinematics.JointCount)
                        data.RoboInstall.Robo6AxURDFJointDir = (Vector3d[])_urdfJointDir.Clone();
                }

                // GCode 出力文字セットラジオボタン
                data.GCodeOutput.OutputCharSet = RbtnGCodeOutput_CharSetClassic.Checked ? GCodeCharSet.Classic
                    : RbtnGCodeOutput_CharSetSjis.Checked ? GCodeCharSet.ShiftJis
                    : GCodeCharSet.Utf8;

                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception in the conversion is shown with its message and reported as false.
                // The caller must treat data as possibly partly written.
                System.Windows.Forms.MessageBox.Show(string.Format(CamPropRes.MsgConvertError, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Only warns, and does not block saving or selecting a machine whose axis the
        /// configuration does not allow.
        /// </summary>
        private void WarnIfMachineAxisNotAllowed(MachineAxis axis)
        {
            if (ElvovexConfig.IsMachineAxisAllowed(axis)) return;
            System.Windows.Forms.MessageBox.Show(
                CamPropRes.MsgMachineAxisNotAllowed,
                CamPropRes.MsgMachineAxisNotAllowedTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Subdivide Rot_Deg が正の値であることを検証する。</summary>
        private bool ValidateSubdivideRotDeg()
        {
            // The subdivide angle is checked only for rotary axes, and every other axis passes.
            if (!MachineData2Rules.IsRotaryAxis(CurrentAxis())) return true;

            double val;
            // Text that cannot be parsed is treated as 0, so it fails the positive check below.
            try { val = BaseUtils.ToValue(TxtRotary_SubDivide_MaxRotDeg.Text); }
            catch { val = 0; }

            // Zero or a negative value is rejected, and focus moves to the field so the user can
            // correct it.
            if (val <= 0)
            {
                System.Windows.Forms.MessageBox.Show(CamPropRes.MsgSubdivideRotDegPositive);
                TxtRotary_SubDivide_MaxRotDeg.Focus();
                return false;
            }
            return true;
        }
        public void SetDataList(MachineData2List machines)
        {
            // Keeps both the list owner and its item list. Removal goes through _machines, while
            // indexing and adding use _dataList.
            _machines = machines;
            _dataList = machines.Items;
            RefreshNames();
            if (_dataList.Count > 0)
            {
                int cur = machines.CurrentItemIndex;
                // An out-of-range current index selects the first machine. In Browse mode the
                // selection change loads that machine into the form through
                // CbxName_SelectedIndexChanged.
                CbxName.SelectedIndex = (cur >= 0 && cur < _dataList.Count) ? cur : 0;
            }
        }

        public void RefreshNames()
        {
            // Trims or pads the combo items to the list length, then rewrites every text. For
            // example, a list A, B with current index 1 shows "A" and "*B".
            while (CbxName.Items.Count > _dataList.Count)
                CbxName.Items.RemoveAt(_dataList.Count);
            while (CbxName.Items.Count < _dataList.Count)
                CbxName.Items.Add("");
            for (int i = 0; i < _dataList.Count; i++)
            {
                string name = _dataList[i].Name;
                if (_machines != null && i == _machines.CurrentItemIndex) name = "*" + name;
                CbxName.Items[i] = name;
            }
        }

        private void SetAsCurrent()
        {
            // Does nothing when no item is selected or no list owner has been set.
            if (CbxName.SelectedIndex >= 0 && _machines != null)
            {
                MachineData2 target = _dataList[CbxName.SelectedIndex];
                _machines.SetCurrentItem(target);
                RefreshNames();
                WarnIfMachineAxisNotAllowed(target.AxisConfig.MachineAxis);
            }
        }

        private void CbxName_SelectedIndexChanged(object? sender, System.EventArgs e)
        {
            // A cleared selection stores -1, so later fallbacks treat nothing as selected.
            if (CbxName.SelectedIndex >= 0)
            {
                _lastSelectIndex = CbxName.SelectedIndex;
                // Machine data is loaded into the form only in Browse mode, so changing the
                // selection during Edit or Add does not overwrite unsaved input.
                if (this.FormMode == EnumFormMode.Browse)
                {
                    DataToForm(_dataList[CbxName.SelectedIndex]);
                }
            }
            else
            {
                _lastSelectIndex = -1;
            }
        }

        private void LimitCbxNameToEditingItem()
        {
            string text = CbxName.Text;
            // The handler is detached while the items are rebuilt, so clearing the items and
            // selecting index 0 neither records a selection nor reloads data. While editing, the
            // combo holds only the text being edited.
            CbxName.SelectedIndexChanged -= CbxName_SelectedIndexChanged;
            CbxName.Items.Clear();
            CbxName.Items.Add(text);
            CbxName.SelectedIndex = 0;
            CbxName.Text = text;
            CbxName.SelectedIndexChanged += CbxName_SelectedIndexChanged;
        }

        /// <summary>マシン名が重複していないかどうか判定する。</summary>
        private bool CheckNameIfExist(int exceptIndex = -1)
        {
            // Removes the '*' marker and compares exact, case-sensitive names. exceptIndex skips
            // the machine being edited, so keeping its own name is not a duplicate, and -1 checks
            // every entry.
            string nm = CbxName.Text.Trim();
            while (nm.StartsWith("*")) nm = nm.Substring(1);
            for (int i = 0; i < _dataList.Count; i++)
            {
                if (i == exceptIndex) continue;
                if (nm == _dataList[i].Name) return true;
            }
            return false;
        }

        public void SetFormMode(FormMode fm, MachineData2? data = null)
        {
            // The mode value is a flag set. If both flags are present, the Manage settings win
            // because they are applied second.
            if (fm.HasFlag(ELVOVEX.Forms.FormMode.ModeOneShotDataBrowse))
            {
                // 参照専用: 機械の切り替えと操作ボタンを無効化する
                CbxName.Enabled = false;

                this.FormMode = EnumFormMode.Browse;    // ブラウズモード
                PnlBrowseBtn.Visible = false;
                PnlEditBtn.Visible = false;
            }

            if (fm.HasFlag(ELVOVEX.Forms.FormMode.ModeManage))
            {
                // 管理: 機械の切り替えと操作ボタンを有効化する
                CbxName.Enabled = true;

                this.FormMode = EnumFormMode.Browse;        // ブラウズモード
                PnlBrowseBtn.Visible = true;
                PnlEditBtn.Visible = true;
            }

            if (data != null)
            {
                // With no list set, the given machine is loaded directly. With a list, it is
                // selected so that the selection handler loads it, and a machine not found in the
                // list changes nothing.
                if (_dataList == null)
                {
                    DataToForm(data);
                }
                else
                {
                    int index = _dataList.IndexOf(data);
                    if (index >= 0) CbxName.SelectedIndex = index;
                }
            }
            else if (_dataList != null)
            {
                // Falls back to the last selected index while it is still in range, then to the
                // first item, then to -1 for an empty list.
                int fallback = _lastSelectIndex;
                if (fallback < 0 || fallback >= _dataList.Count) fallback = _dataList.Count > 0 ? 0 : -1;
                CbxName.SelectedIndex = fallback;
            }

            OnFormModeChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void FormModeChanged()
        {
            // モードに応じて入力可否とボタンパネルの状態を切り替える
            if (this.FormMode == EnumFormMode.Browse)
            {
                CbxName.Enabled = true;
                // In Browse mode the combo becomes a fixed drop-down list, so names cannot be
                // typed. The items are rebuilt to show the full list again after an edit narrowed
                // it.
                CbxName.DropDownStyle = ComboBoxStyle.DropDownList;
                if (_dataList != null) RefreshNames();
                SetTabContentsReadOnly(true);
                DGV_SimTable.ReadOnly = true;
                DGV_ToolLength.ReadOnly = true;
                DGV_WorkSystem.ReadOnly = true;
                PnlBrowseBtn.Enabled = true;
                PnlEditBtn.Enabled = false;
                PnlEditBtn.BackColor = System.Drawing.Color.LightGray;
            }

            if (this.FormMode == EnumFormMode.Edit)
            {
                CbxName.Enabled = true;
                // Edit and Add get the same setup: a typable name box holding only the current
                // item, editable contents and grids, and only the edit panel enabled.
                CbxName.DropDownStyle = ComboBoxStyle.DropDown;
                LimitCbxNameToEditingItem();
                SetTabContentsReadOnly(false);
                DGV_SimTable.ReadOnly = false;
                DGV_ToolLength.ReadOnly = false;
                DGV_WorkSystem.ReadOnly = false;
                PnlBrowseBtn.Enabled = false;
                PnlEditBtn.Enabled = true;
                PnlEditBtn.BackColor = System.Drawing.Color.PaleGreen;
            }

            if (this.FormMode == EnumFormMode.Add)
            {
                CbxName.Enabled = true;
                CbxName.DropDownStyle = ComboBoxStyle.DropDown;
                LimitCbxNameToEditingItem();
                SetTabContentsReadOnly(false);
                DGV_SimTable.ReadOnly = false;
                DGV_ToolLength.ReadOnly = false;
                DGV_WorkSystem.ReadOnly = false;
                PnlBrowseBtn.Enabled = false;
                PnlEditBtn.Enabled = true;
                PnlEditBtn.BackColor = System.Drawing.Color.PaleGreen;
            }

            // Runs after every mode, which also applies read-only again in Browse mode once
            // visibility has changed.
            UpdateAttributeDrivenVisibility();
        }

        private void SetTabContentsReadOnly(bool readOnly)
        {
            // Only these four containers are switched. Controls placed elsewhere, and the three
            // grids, are handled by their callers.
            SetControlsReadOnly(this.PnlEdit1, readOnly);
            SetControlsReadOnly(this.TabPageRotation, readOnly);
            SetControlsReadOnly(this.PnlEdit3, readOnly);
            SetControlsReadOnly(this.PnlEdit4, readOnly);
        }

        private void SetControlsReadOnly(Control parent, bool readOnly)
        {
            foreach (Control ctrl in parent.Controls)
            {
                // Text boxes become read-only but stay selectable and copyable, while radio
                // buttons, checkboxes, combo boxes and buttons are disabled. Other control types,
                // such as labels, are left as they are.
                if (ctrl is TextBox txt) txt.ReadOnly = readOnly;
                else if (ctrl is RadioButton rb) rb.Enabled = !readOnly;
                else if (ctrl is CheckBox cb) cb.Enabled = !readOnly;
                else if (ctrl is ComboBox combo) combo.Enabled = !readOnly;
                else if (ctrl is Button btn) btn.Enabled = !readOnly;
                // Recurses into every control with children, including containers matched above,
                // so nested panels and group boxes are covered too.
                if (ctrl.Controls.Count > 0)
                    SetControlsReadOnly(ctrl, readOnly);
            }
        }

        private void BtnCurrent_Click(object sender, System.EventArgs e)
        {
            SetAsCurrent();
            // OnSave is raised even when no item was selected and SetAsCurrent changed nothing.
            OnSave?.Invoke(this, System.EventArgs.Empty);
        }

        private void BtnEditStart_Click(object sender, System.EventArgs e)
        {
            // The target is stored before the mode changes, so finishing or cancelling finds the
            // same machine by reference, even if indices shift.
            _editTarget = CbxName.SelectedIndex >= 0 ? _dataList[CbxName.SelectedIndex] : null;
            this.FormMode = EnumFormMode.Edit;
        }

        private void BtnCopy_Click(object sender, System.EventArgs e)
        {
            int idx = CbxName.SelectedIndex;
            if (idx < 0) return;

            // A missing callback or a result of -1 means there is no limit. Otherwise copying
            // stops once the list already holds the maximum number of machines.
            int maxCount = GetMaxMachineCount?.Invoke() ?? -1;
            if (maxCount != -1 && _dataList.Count >= maxCount)
            {
                System.Windows.Forms.MessageBox.Show(string.Format(CamPropRes.MsgMaxMachineCount, maxCount), CamPropRes.MsgMaxMachineCountTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The copy is added straight into the list with the suffix _Copy. _cancelDeletesEntry
            // makes a later cancel remove it again, and _preCopySelectIndex lets the selection
            // return to the source.
            MachineData2 copy = _dataList[idx].CreateCopy();
            copy.Name = _dataList[idx].Name + "_Copy";
            _preCopySelectIndex = idx;
            _cancelDeletesEntry = true;
            _dataList.Add(copy);
            RefreshNames();
            // Selecting the new last item while still in Browse mode loads the copy into the form
            // through the selection handler, before editing starts.
            CbxName.SelectedIndex = _dataList.Count - 1;
            _editTarget = copy;
            this.FormMode = EnumFormMode.Edit;
        }

        private void BtnDelFromList_Click(object sender, System.EventArgs e)
        {
            // At least one machine must always remain, so deleting the last one is refused.
            if (CbxName.Items.Count <= 1)
            {
                ElvovexWinUtils.MessageOK(CamPropRes.MsgAtLeastOneMachine, CamPropRes.MsgConfirm, MessageBoxIcon.Information);
                return;
            }
            if (!ElvovexWinUtils.ConfirmYes(string.Format(CamPropRes.MsgConfirmDelete, CbxName.Text), CamPropRes.MsgConfirm, MessageBoxIcon.Question))
                return;

            int idx = CbxName.SelectedIndex;
            if (idx >= 0 && _machines != null) _machines.Remove(_dataList[idx]);
            RefreshNames();
            // Keeps the same position, or moves to the new last item when the last one was
            // removed. For example, deleting index 2 of three leaves two items and selects index
            // 1.
            CbxName.SelectedIndex = idx >= _dataList.Count ? _dataList.Count - 1 : idx;
        }

        private void BtnEditFinish_Click(object sender, System.EventArgs e)
        {
            // ---- WorkOffsetTable 重複・*STD チェック（Add/Edit 共通）----
            if (_editingWorkOffsetTable != null)
            {
                var seenCodes = new System.Collections.Generic.HashSet<string>();
                var dupErrors = new System.Collections.Generic.List<string>();
                // Starts at index 1, so entry 0 is never checked for duplicates, and empty codes
                // are ignored. Each repeat is listed as "[index] code", for example "[4] G55".
                for (int i = 1; i < WorkOffsetTable.Size; i++)
                {
                    string code = _editingWorkOffsetTable.GetOffsetSystem(i)?.OffsetCode;
                    if (string.IsNullOrEmpty(code)) continue;
                    if (!seenCodes.Add(code))
                        dupErrors.Add($"[{i}] {code}");
                }
                if (dupErrors.Count > 0)
                {
                    System.Windows.Forms.MessageBox.Show(
                        CamPropRes.MsgDupOffsetCode + "\n" + string.Join("\n", dupErrors),
                        CamPropRes.MsgDupCheckErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // A negative result means the standard code is missing, and the table must contain
                // it before saving.
                if (_editingWorkOffsetTable.DetectSameOffsetCode(WorkOffsetTable.StdCode) < 0)
                {
                    System.Windows.Forms.MessageBox.Show(
                        CamPropRes.MsgStdPoseMissing,
                        CamPropRes.MsgDupCheckErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // The rotary subdivide check runs for both Add and Edit, after the table checks and
            // before any data is written.
            if (!ValidateSubdivideRotDeg()) return;

            if (this.FormMode == EnumFormMode.Add)
            {
                if (CheckNameIfExist())
                {
                    System.Windows.Forms.MessageBox.Show(CamPropRes.MsgNameExists);
                    CbxName.Focus();
                    return;
                }
                // The machine count limit is checked again here, for new machines that were not
                // created through Copy.
                int maxCount = GetMaxMachineCount?.Invoke() ?? -1;
                if (maxCount != -1 && _dataList.Count >= maxCount)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(CamPropRes.MsgMaxMachineCount, maxCount), CamPropRes.MsgMaxMachineCountTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Starts from default values so that fields without a control still get defined
                // values. If the conversion fails, nothing is added, but the mode still returns to
                // Browse.
                MachineData2 d = MachineData2.GetDefault();
                if (FormToData(d))
                {
                    if (_editingToolHTable != null) d.ToolHTable.CopyFrom(_editingToolHTable);
                    if (_editingWorkOffsetTable != null) d.WorkOffsetTable.CopyFrom(_editingWorkOffsetTable);
                    if (_editingSimTable != null) d.SimTable.CopyFrom(_editingSimTable);
                    _dataList.Add(d);
                    RefreshNames();
                    CbxName.SelectedIndex = CbxName.Items.Count - 1;
                    WarnIfMachineAxisNotAllowed(d.AxisConfig.MachineAxis);
                }
                this.FormMode = EnumFormMode.Browse;
            }
            else if (this.FormMode == EnumFormMode.Edit)  // Edit
            {
                // The stored edit target is preferred, and the last selected index is used only
                // when no target was recorded.
                int target = _editTarget != null ? _dataList.IndexOf(_editTarget) : _lastSelectIndex;
                if (target < 0) return;
                if (CheckNameIfExist(target))
                {
                    System.Windows.Forms.MessageBox.Show(CamPropRes.MsgNameExists);
                    CbxName.Focus();
                    return;
                }
                MachineData2 d = _dataList[target];
                // A trial conversion into a throw-away copy catches parse errors first, so the
                // stored machine is never left half-written by a failed FormToData.
                if (!FormToData(d.CreateCopy())) return;
                if (FormToData(d))
                {
                    if (_editingToolHTable != null) d.ToolHTable.CopyFrom(_editingToolHTable);
                    if (_editingWorkOffsetTable != null) d.WorkOffsetTable.CopyFrom(_editingWorkOffsetTable);
                    if (_editingSimTable != null) d.SimTable.CopyFrom(_editingSimTable);
                    // A copy made by BtnCopy_Click becomes permanent once its edit is finished
                    // successfully.
                    _cancelDeletesEntry = false;
                    RefreshNames();
                    CbxName.SelectedIndex = target;
                    WarnIfMachineAxisNotAllowed(d.AxisConfig.MachineAxis);
                }
                this.FormMode = EnumFormMode.Browse;
            }
            // Raised after either branch unless an earlier check returned, including after an Add
            // whose conversion failed.
            OnSave?.Invoke(this, System.EventArgs.Empty);
        }

        private void BtnEditCancel_Click(object sender, System.EventArgs e)
        {
            // Cancelling an edit that started from Copy removes the copied entry and restores the
            // selection from before the copy, clamped to the last item.
            if (_cancelDeletesEntry)  // Copy のキャンセル処理
            {
                int target = _editTarget != null ? _dataList.IndexOf(_editTarget) : _lastSelectIndex;
                _cancelDeletesEntry = false;
                if (target >= 0 && _machines != null) _machines.Remove(_dataList[target]);
                this.FormMode = EnumFormMode.Browse;
                RefreshNames();
                int fallback = _preCopySelectIndex < _dataList.Count ? _preCopySelectIndex : _dataList.Count - 1;
                // The index is clamped so that it never goes below 0.
                CbxName.SelectedIndex = fallback >= 0 ? fallback : 0;
            }
            else
            {
                // 編集対象（または最後に選択した行）のデータをフォームに復元する
                int editIndex = _editTarget != null ? _dataList.IndexOf(_editTarget) : _lastSelectIndex;
                // The mode is set to Browse first. DataToForm is then called explicitly, because
                // setting an unchanged index raises no selection event and would leave the edited
                // values on screen.
                this.FormMode = EnumFormMode.Browse;
                if (editIndex >= 0)
                {
                    CbxName.SelectedIndex = editIndex;
                    DataToForm(_dataList[editIndex]);
                }
            }
        }

        private void BtnSaveFileName_Click(object sender, System.EventArgs e)
        {
            // Suggests GCODE.txt on the desktop. Only the chosen path is put into the text box,
            // and no file is created here.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = CamPropRes.MsgSelectSaveFile;
            sfd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            sfd.Filter = CamPropRes.FilterGCode;
            sfd.FileName = "GCODE.txt";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                TxtPostCode_SaveFileName.Text = sfd.FileName;
            }
        }

        private void BtnExecFileName_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = CamPropRes.MsgSelectExecFile;
            // Starts in the Program Files folder, and only the chosen path is copied into the text
            // box.
            ofd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            ofd.Filter = CamPropRes.FilterExe;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                TxtPostCode_ExecFileName.Text = ofd.FileName;
            }
        }
    }
}
