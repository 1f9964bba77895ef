/*
 * A three-tab form for editing machine, tool and path property data, with one user control hosted
 * on each tab. SetPropertyData either loads a CamPropertyData2 or receives one, then hands each of
 * its lists to its tab. Until then PropertyData2 is null, and the save and sync methods return
 * early. SetFormMode rebuilds the set of tabs from flags and optional data, then recomputes the
 * button state through FormModeChanged, which also runs whenever a tab changes mode. Saving first
 * copies each tab's DataList back into PropertyData2, then writes to local files (SaveData) or to
 * a ZIP file (ExportData_AllZip). Tool selection changes are pushed to the path tab.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using ELVOVEX.Libs;
using ELVOVEX.Forms;

namespace ELVOVEX.Forms
{
    public class CamPropertyForm2 : Form
    {
        /// <summary>
        /// 編集モード（Machine / Tool / Path 全部編集）
        /// </summary>
        public const FormMode EditPropertyMode = FormMode.Machine | FormMode.Tool | FormMode.Path;

        /// <summary>
        /// Stays null until SetPropertyData runs. Being non-null is what IsPropertyMode reports.
        /// </summary>
        private CamPropertyData2 PropertyData2;

        // 現在のモード（編集 / 選択用）
        private FormMode _formMode;


        /// <summary>
        /// These three controls are created by AddUserControl in the constructor. They are null
        /// only while InitializeComponent is running.
        /// </summary>
        public Cam_UI_Tool2 UC_Tool = null;
        public Cam_UI_Machine2 UC_Machine = null;
        public Cam_UI_Path2 UC_Path = null;

        /// <summary>最後に行った保存操作のログメッセージ（成功／失敗）。</summary>
        public string LastSaveMessage { get; private set; } = "";

        public Panel PnlOperate;
        private Label LblProcess;
        public Panel PnlButton;
        public Button BtnCancel;
        public Button BtnOk;
        public Button BtnFormDialogOK;
        private TabControl TabControl;
        private TabPage TabPage_Machine;
        private TabPage TabPage_Tool;
        private TabPage TabPage_Path;
        private Label LblFormMode;
        private Button BtnManageAll;

        // 外部に公開する保存完了イベント
        public event EventHandler<EventArgs> OnSave;

        /// <summary>保存直前に PropertyData2 を差し替えるフック。</summary>
        public Action<CamPropertyData2> BeforeSave { get; set; }

        /// <summary>機械数の上限値を取得するフック。</summary>
        public Func<int> GetMaxMachineCount { get; set; }

        /// <summary>保存結果の通知（null = 成功、文字列 = エラーメッセージ）。</summary>
        public Action<string> OnSaveLogged { get; set; }

        private IContainer components = null;


        public CamPropertyForm2()
        {
            // This must run first, because AddUserControl adds controls into the TabPage_*
            // instances created here.
            InitializeComponent();

            //  タブコントロールにユーザーコントロールを貼り付ける.
            this.AddUserControl();
        }

        private void AddUserControl()
        {
            // Layout is suspended on both the form and the tab control while the three controls
            // are created and wired. ResumeLayout(false) then skips an immediate layout pass.
            SuspendLayout();

            TabControl.SuspendLayout();

            //  タブコントロールにユーザーコントロールを貼り付ける.
            UC_Machine = new Cam_UI_Machine2();
            // The hook is read on each call, so GetMaxMachineCount can be assigned after
            // construction. While it is unset, this returns -1.
            UC_Machine.GetMaxMachineCount = () => GetMaxMachineCount?.Invoke() ?? -1;
            TabPage_Machine.Controls.Add(UC_Machine);
            // The OnSave events of all three tabs go to SaveFromTab, which saves only in property
            // mode.
            UC_Machine.OnSave += this.SaveFromTab;
            UC_Machine.OnFormModeChanged += this.FormModeChanged;

            UC_Tool = new Cam_UI_Tool2();
            TabPage_Tool.Controls.Add(UC_Tool);
            UC_Tool.OnSave += this.SaveFromTab;
            // Only the tool tab's current-item change is watched, because that tool is mirrored
            // into the path tab.
            UC_Tool.OnCurrentItemChanged += this.CurrentToolChanged;
            UC_Tool.OnFormModeChanged += this.FormModeChanged;


            UC_Path = new Cam_UI_Path2();
            TabPage_Path.Controls.Add(UC_Path);
            UC_Path.OnSave += this.SaveFromTab;
            UC_Path.OnFormModeChanged += this.FormModeChanged;


            TabControl.ResumeLayout(false);

            ResumeLayout(false);

            // This runs after the three controls exist, because it also calls each control's own
            // SetResourceStringToForm.
            SetResourceStringToForm();
        }


        private void SetResourceStringToForm()
        {
            LblProcess.Text = CamPropRes.LblProcess;
            this.Text = CamPropRes.CamPropText;

            BtnManageAll.Text = CamPropRes.BtnManageAll;
            BtnOk.Text = CamPropRes.CommonOk;
            BtnFormDialogOK.Text = CamPropRes.CommonOk;
            BtnCancel.Text = CamPropRes.CommonCancel;

            UC_Machine.SetResourceStringToForm();
            UC_Tool.SetResourceStringToForm();
            UC_Path.SetResourceStringToForm();
        }

        /// <summary>
        /// 各ユーザーコントロールの状態が変わった際に画面を更新させたい場合はこちらでハンドリングしてください。
        /// </summary>
        private void FormModeChanged(object sender, EventArgs e)
        {
            bool anyTabEditing = false;

            // The while (true) acts as a block that can be left early: the first tab not in Browse
            // sets the flag and breaks. For example, if Machine is in Browse and Tool is editing,
            // the flag becomes true and Path is not checked. If all three are in Browse, the last
            // break leaves the flag false.
            while (true)
            {
                if (this.UC_Machine.FormMode != Cam_UI_Machine2.EnumFormMode.Browse)
                {
                    anyTabEditing = true;
                    break;
                }

                if (this.UC_Tool.FormMode != Cam_UI_Tool2.EnumFormMode.Browse)
                {
                    anyTabEditing = true;
                    break;
                }

                if (this.UC_Path.FormMode != Cam_UI_Path2.EnumFormMode.Browse)
                {
                    anyTabEditing = true;
                    break;
                }

                break;
            }

            // いずれかのタブが参照以外のときメニューを抑止する.
            this.BtnManageAll.Enabled = !anyTabEditing;


            // 編集モードかそうでないかで外観に違いを出したい場合はこちらに記述します。
            if (anyTabEditing)
            {
                // BtnFormDialogOK carries DialogResult.OK, so it is disabled while any tab is
                // editing to stop the form from closing with a save mid-edit.
                this.BtnFormDialogOK.Enabled = false;
                this.BtnFormDialogOK.BackColor = System.Drawing.Color.LightGray;
            }
            else
            {
                this.BtnFormDialogOK.Enabled = true;
                this.BtnFormDialogOK.BackColor = System.Drawing.Color.PaleGreen;
            }
        }

        /// <summary>
        /// 現在選択されている工具を Path タブへ反映する。
        /// </summary>
        private void SetCurrentToolToPath()
        {
            if (PropertyData2 == null) return;
            // The tool tab's list is checked for items before asking for the current item. If the
            // list is empty or there is no current item, the path tab keeps the tool it had
            // before.
            ToolData2 cur = UC_Tool.DataList.Count > 0 ? PropertyData2.Tools.GetCurrentItem() : null;
            if (cur == null) return;
            // The path tab takes the converted legacy tool form, not the ToolData2 itself.
            UC_Path.SetCurrentTool(ToolData2Converter.ToLegacy(cur));
        }

        /// <summary>
        /// 工具の選択が変わったら Path タブへ反映する。
        /// </summary>
        private void CurrentToolChanged(object sender, EventArgs e)
        {
            SetCurrentToolToPath();
        }

        /// <summary>
        /// データをローカルファイルへ保存する。
        /// この画面の全タブを、新スキーマの集約クラスへ反映してから保存する。
        /// </summary>
        public void SaveData()
        {
            if (PropertyData2 == null) return;

            // ToList gives PropertyData2 new list instances holding the tabs' current items.
            PropertyData2.Paths.Items = UC_Path.DataList.ToList();
            PropertyData2.Machines.Items = UC_Machine.DataList.ToList();
            PropertyData2.Tools.Items = UC_Tool.DataList.ToList();

            // There is no try here. If SaveToLocal throws, LastSaveMessage, OnSaveLogged and
            // OnSave are all skipped and the exception reaches the caller.
            SaveToLocal(PropertyData2);

            LastSaveMessage = $"新スキーマプレビューを保存しました。" +
                              $"Paths={ElvovexDataStore.PreviewFilePath("paths")} " +
                              $"Machines={ElvovexDataStore.PreviewFilePath("machines")} " +
                              $"Tools={ElvovexDataStore.PreviewFilePath("tools")}";
            // A null argument signals success to OnSaveLogged.
            OnSaveLogged?.Invoke(null);

            //  ファイルに保存したとき保存完了イベントを発行する.
            OnSave?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>保存フック（BeforeSave）を呼んでローカルファイルへ保存する（旧形式の CamPropertyForm が差し替える）。</summary>
        protected virtual void SaveToLocal(CamPropertyData2 data)
        {
            // BeforeSave gets the same object that is saved next, so any change it makes in place
            // is written to the file.
            BeforeSave?.Invoke(data);
            data.SaveToLocalFile();
        }

        /// <summary>
        /// 全タブのデータを ZIP ファイルへ保存する（エラー時はメッセージを返す）。
        /// </summary>
        public string ExportData_AllZip(string fileName)
        {
            // With no data loaded, this returns at once, without writing, setting LastSaveMessage
            // or notifying.
            if (PropertyData2 == null) return null;

            PropertyData2.Paths.Items = UC_Path.DataList.ToList();
            PropertyData2.Machines.Items = UC_Machine.DataList.ToList();
            PropertyData2.Tools.Items = UC_Tool.DataList.ToList();

            string error = null;
            try
            {
                PropertyData2.SaveToZip(fileName);
            }
            catch (Exception ex)
            {
                // The error is caught and prefixed. LastSaveMessage and OnSaveLogged then both
                // receive this same string, while success gives them the "DataSaved" text and
                // null.
                error = "Save Error:" + ex.Message;
            }

            LastSaveMessage = error ?? "DataSaved. FileName=" + fileName;
            OnSaveLogged?.Invoke(error);
            return error;
        }

        private void SaveFromTab(object sender, EventArgs e)
        {
            if (IsPropertyMode()) SaveData();
        }

        /// <summary>
        /// 作業無しでタブからの【終了】指示
        /// </summary>
        private void CloseFromTab(object sender, EventArgs e)
        {
            ElvovexWinUtils.MessageOK("CloseFromTab", "", MessageBoxIcon.Information);
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 機械・工具・経路の一括管理データを設定する。
        /// ローカルファイルから読み込み、この画面の全タブへ反映する。
        /// </summary>
        public void SetPropertyData()
        {
            // Reads the local files into a new instance, then uses the overload below.
            CamPropertyData2 loaded = new CamPropertyData2();
            loaded.LoadFromLocalFile();
            SetPropertyData(loaded);
        }

        /// <summary>
        /// 機械・工具・経路の一括管理データを設定する。
        /// スキーマが異なるそれぞれのリストを個別のタブへ流し込む。
        /// </summary>
        public void SetPropertyData(CamPropertyData2 data)
        {
            // This is assigned before the lists are handed out, so IsPropertyMode is already true
            // when the tabs take their data.
            PropertyData2 = data;

            // 一括管理データをこの画面（各タブのコントロール）に設定する
            UC_Path.SetDataList(PropertyData2.Paths);

            UC_Machine.SetDataList(PropertyData2.Machines);
            UC_Tool.SetDataList(PropertyData2.Tools);

            // 工具の初期表示に合わせて Path タブへ反映する
            SetCurrentToolToPath();
        }

        /// <summary>
        /// プロパティ画面だったか
        /// </summary>
        public bool IsPropertyMode()
        {
            return PropertyData2 != null;
        }

        /// <summary>
        /// 各ユーザーコントロールに対してのモード変更指示（fm フラグに応じてタブを構成する）
        /// </summary>
        public void SetFormMode(FormMode fm, object data = null)
        {
            string formMess = "";

            //  すでにタブが存在していたら削除する.
            this.TabControl.TabPages.Clear();

            // In browse mode the manage-all button is hidden. Nothing in this form makes it
            // visible again.
            if (fm.HasFlag(FormMode.ModeOneShotDataBrowse))
            {
                formMess = CamPropRes.StrDataBrowse;
                BtnManageAll.Visible = false;
            }
            else
            {
                formMess = CamPropRes.StrDataEdit;
            }

            // Each tab is added when its flag is set or when data has the matching type. The tabs
            // are added back in the fixed order Machine, Tool, Path. For example, fm without Tool
            // but with data that is a ToolData2 still adds the Tool tab with that data. Tabs whose
            // type does not match get null from the as cast.
            if (fm.HasFlag(FormMode.Machine) || data is MachineData2)
            {
                UC_Machine.SetFormMode(fm, data as MachineData2);
                this.TabControl.TabPages.Add(TabPage_Machine);
                formMess += "[Machine]";
            }

            if (fm.HasFlag(FormMode.Tool) || data is ToolData2)
            {
                UC_Tool.SetFormMode(fm, data as ToolData2);
                this.TabControl.TabPages.Add(TabPage_Tool);
                formMess += "[Tool]";
            }

            if (fm.HasFlag(FormMode.Path) || data is PathData2)
            {
                UC_Path.SetFormMode(fm, data as PathData2);
                this.TabControl.TabPages.Add(TabPage_Path);
                formMess += "[Path]";
            }

            // OK click reads this stored mode to decide whether to save.
            this._formMode = fm;
            this.LblFormMode.Text = formMess;

            // Called directly because the tab modes were just reset, and the buttons must match
            // them.
            FormModeChanged(this, EventArgs.Empty);
        }


        private void BtnFormDialogOK_Click(object sender, EventArgs e)
        {
            // 名前付き平面の確認で中止された場合は画面を閉じない。
            if (!UC_Path.ConfirmNamedPlanesExistOnClose())
            {
                // The designer gives this button DialogResult.OK. Setting None here keeps the form
                // open when the path tab's check returns false.
                this.DialogResult = DialogResult.None;
                return;
            }

            // 参照モードの場合はデータを保存しない.
            if (!_formMode.HasFlag(FormMode.ModeOneShotDataBrowse))
            {
                //  編集モードの場合、ファイルに保存する.
                if (IsPropertyMode()) SaveData();
            }
        }

        /// <summary>
        /// 全体管理モードに切り替える。
        /// </summary>
        private void BtnManageAllProperty_Click(object sender, EventArgs e)
        {
            // Rebuilds the tabs using the FormMode.ManagementAll flags and no data.
            SetFormMode(FormMode.ManagementAll);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. SetResourceStringToForm later replaces the form title and the button
        /// and label texts, but not the tab page texts.
        /// </summary>
        private void InitializeComponent()
        {
            this.PnlOperate = new System.Windows.Forms.Panel();
            this.BtnManageAll = new System.Windows.Forms.Button();
            this.LblFormMode = new System.Windows.Forms.Label();
            this.LblProcess = new System.Windows.Forms.Label();
            this.PnlButton = new System.Windows.Forms.Panel();
            this.BtnFormDialogOK = new System.Windows.Forms.Button();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnOk = new System.Windows.Forms.Button();
            this.TabControl = new System.Windows.Forms.TabControl();
            this.TabPage_Machine = new System.Windows.Forms.TabPage();
            this.TabPage_Tool = new System.Windows.Forms.TabPage();
            this.TabPage_Path = new System.Windows.Forms.TabPage();
            this.PnlOperate.SuspendLayout();
            this.PnlButton.SuspendLayout();
            this.TabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // PnlOperate
            // 
            this.PnlOperate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PnlOperate.Controls.Add(this.BtnManageAll);
            this.PnlOperate.Controls.Add(this.LblFormMode);
            this.PnlOperate.Controls.Add(this.LblProcess);
            this.PnlOperate.Location = new System.Drawing.Point(12, 12);
            this.PnlOperate.Name = "PnlOperate";
            this.PnlOperate.Size = new System.Drawing.Size(841, 42);
            this.PnlOperate.TabIndex = 0;
            // 
            // BtnManageAll
            // 
            this.BtnManageAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnManageAll.Location = new System.Drawing.Point(711, 4);
            this.BtnManageAll.Name = "BtnManageAll";
            this.BtnManageAll.Size = new System.Drawing.Size(122, 35);
            this.BtnManageAll.TabIndex = 2;
            this.BtnManageAll.Text = "全体管理";
            this.BtnManageAll.UseVisualStyleBackColor = true;
            this.BtnManageAll.Click += new System.EventHandler(this.BtnManageAllProperty_Click);
            // 
            // LblFormMode
            // 
            this.LblFormMode.AutoSize = true;
            this.LblFormMode.Location = new System.Drawing.Point(58, 14);
            this.LblFormMode.Name = "LblFormMode";
            this.LblFormMode.Size = new System.Drawing.Size(31, 15);
            this.LblFormMode.TabIndex = 1;
            this.LblFormMode.Text = "編集";
            // 
            // LblProcess
            // 
            this.LblProcess.AutoSize = true;
            this.LblProcess.Location = new System.Drawing.Point(21, 14);
            this.LblProcess.Name = "LblProcess";
            this.LblProcess.Size = new System.Drawing.Size(31, 15);
            this.LblProcess.TabIndex = 0;
            this.LblProcess.Text = "処理";
            // 
            // PnlButton
            // 
            this.PnlButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PnlButton.Controls.Add(this.BtnFormDialogOK);
            this.PnlButton.Controls.Add(this.BtnCancel);
            this.PnlButton.Controls.Add(this.BtnOk);
            this.PnlButton.Location = new System.Drawing.Point(11, 775);
            this.PnlButton.Name = "PnlButton";
            this.PnlButton.Size = new System.Drawing.Size(841, 51);
            this.PnlButton.TabIndex = 2;
            // 
            // BtnFormDialogOK
            // 
            this.BtnFormDialogOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnFormDialogOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BtnFormDialogOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnFormDialogOK.Location = new System.Drawing.Point(712, 7);
            this.BtnFormDialogOK.Name = "BtnFormDialogOK";
            this.BtnFormDialogOK.Size = new System.Drawing.Size(125, 41);
            this.BtnFormDialogOK.TabIndex = 0;
            this.BtnFormDialogOK.Text = "OK";
            this.BtnFormDialogOK.UseVisualStyleBackColor = true;
            this.BtnFormDialogOK.Click += new System.EventHandler(this.BtnFormDialogOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Location = new System.Drawing.Point(1055, -29);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(90, 41);
            this.BtnCancel.TabIndex = 1;
            this.BtnCancel.Text = "キャンセル";
            this.BtnCancel.UseVisualStyleBackColor = true;
            // 
            // BtnOk
            // 
            this.BtnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnOk.Location = new System.Drawing.Point(1151, -29);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(90, 41);
            this.BtnOk.TabIndex = 2;
            this.BtnOk.Text = "OK";
            this.BtnOk.UseVisualStyleBackColor = true;
            // 
            // TabControl
            // 
            this.TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TabControl.Controls.Add(this.TabPage_Machine);
            this.TabControl.Controls.Add(this.TabPage_Tool);
            this.TabControl.Controls.Add(this.TabPage_Path);
            this.TabControl.Location = new System.Drawing.Point(10, 60);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(845, 709);
            this.TabControl.TabIndex = 1;
            // 
            // TabPage_Machine
            // 
            this.TabPage_Machine.Location = new System.Drawing.Point(4, 24);
            this.TabPage_Machine.Name = "TabPage_Machine";
            this.TabPage_Machine.Size = new System.Drawing.Size(837, 681);
            this.TabPage_Machine.TabIndex = 0;
            this.TabPage_Machine.Text = "Machine";
            this.TabPage_Machine.UseVisualStyleBackColor = true;
            // 
            // TabPage_Tool
            // 
            this.TabPage_Tool.Location = new System.Drawing.Point(4, 24);
            this.TabPage_Tool.Name = "TabPage_Tool";
            this.TabPage_Tool.Padding = new System.Windows.Forms.Padding(3);
            this.TabPage_Tool.Size = new System.Drawing.Size(774, 552);
            this.TabPage_Tool.TabIndex = 1;
            this.TabPage_Tool.Text = "Tool";
            this.TabPage_Tool.UseVisualStyleBackColor = true;
            // 
            // TabPage_Path
            // 
            this.TabPage_Path.Location = new System.Drawing.Point(4, 24);
            this.TabPage_Path.Name = "TabPage_Path";
            this.TabPage_Path.Padding = new System.Windows.Forms.Padding(3);
            this.TabPage_Path.Size = new System.Drawing.Size(774, 552);
            this.TabPage_Path.TabIndex = 2;
            this.TabPage_Path.Text = "Path";
            this.TabPage_Path.UseVisualStyleBackColor = true;
            // 
            // CamPropertyForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(865, 843);
            this.Controls.Add(this.TabControl);
            this.Controls.Add(this.PnlButton);
            this.Controls.Add(this.PnlOperate);
            this.Name = "CamPropertyForm2";
            this.Text = "Albeno Motion Path - Property (PathData2 試作)";
            this.PnlOperate.ResumeLayout(false);
            this.PnlOperate.PerformLayout();
            this.PnlButton.ResumeLayout(false);
            this.TabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
