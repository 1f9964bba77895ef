namespace IxneRa
{
    partial class CAMPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button BtnGeneratePath;
        private System.Windows.Forms.Button BtnUpdateConnection;
        private System.Windows.Forms.Button BtnDebugUserString;
        private System.Windows.Forms.Button BtnGCodeOutput;
        private System.Windows.Forms.CheckBox cbxDebug;
        private System.Windows.Forms.Button BtnDelPath;
        private System.Windows.Forms.Button BtnLIC;
        private System.Windows.Forms.Button BtnCFG;
        private System.Windows.Forms.CheckBox ChkCalcLayer;
        private System.Windows.Forms.Button BtnPVOutput;
        private System.Windows.Forms.Button BtnPVInput;
        private System.Windows.Forms.TreeView TreeView;
        private System.Windows.Forms.Timer timer1;


        private System.Windows.Forms.Button BtnAdd;
        private System.Windows.Forms.Button BtnDel;
        private System.Windows.Forms.Button BtnUp;
        private System.Windows.Forms.Button BtnDown;
        private System.Windows.Forms.Button BtnUse;
        private System.Windows.Forms.Button BtnEdit;

        private System.Windows.Forms.Label LblLicense;
        private System.Windows.Forms.Label LblGradeFinal;
        private System.Windows.Forms.Label LblTitle;

        private System.Windows.Forms.Button BtnChangeMachine;

        private System.Windows.Forms.ProgressBar prgGCodeOutput;
        private System.Windows.Forms.Label lblGCodeStatus;
        private System.Windows.Forms.Button BtnExportSimPackage;
        private System.Windows.Forms.CheckBox ChkZipPackage;
        private System.Windows.Forms.CheckBox ChkRunAfterExport;
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            BtnGeneratePath = new System.Windows.Forms.Button();
            BtnUpdateConnection = new System.Windows.Forms.Button();
            BtnDebugUserString = new System.Windows.Forms.Button();
            BtnGCodeOutput = new System.Windows.Forms.Button();
            cbxDebug = new System.Windows.Forms.CheckBox();
            BtnDelPath = new System.Windows.Forms.Button();
            BtnLIC = new System.Windows.Forms.Button();
            BtnCFG = new System.Windows.Forms.Button();
            ChkCalcLayer = new System.Windows.Forms.CheckBox();
            BtnPVOutput = new System.Windows.Forms.Button();
            BtnPVInput = new System.Windows.Forms.Button();
            TreeView = new System.Windows.Forms.TreeView();
            timer1 = new System.Windows.Forms.Timer(components);
            BtnAdd = new System.Windows.Forms.Button();
            BtnDel = new System.Windows.Forms.Button();
            BtnUp = new System.Windows.Forms.Button();
            BtnDown = new System.Windows.Forms.Button();
            BtnUse = new System.Windows.Forms.Button();
            BtnEdit = new System.Windows.Forms.Button();
            LblLicense = new System.Windows.Forms.Label();
            LblGradeFinal = new System.Windows.Forms.Label();
            LblTitle = new System.Windows.Forms.Label();
            BtnChangeMachine = new System.Windows.Forms.Button();
            prgGCodeOutput = new System.Windows.Forms.ProgressBar();
            lblGCodeStatus = new System.Windows.Forms.Label();
            BtnExportSimPackage = new System.Windows.Forms.Button();
            ChkZipPackage = new System.Windows.Forms.CheckBox();
            ChkRunAfterExport = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // BtnGeneratePath
            // 
            BtnGeneratePath.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnGeneratePath.Location = new System.Drawing.Point(2, 506);
            BtnGeneratePath.Margin = new System.Windows.Forms.Padding(2);
            BtnGeneratePath.Name = "BtnGeneratePath";
            BtnGeneratePath.Size = new System.Drawing.Size(133, 30);
            BtnGeneratePath.TabIndex = 12;
            BtnGeneratePath.Text = "加工曲線 生成";
            BtnGeneratePath.UseVisualStyleBackColor = true;
            BtnGeneratePath.Click += BtnCreatePath_Click;
            // 
            // BtnUpdateConnection
            // 
            BtnUpdateConnection.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnUpdateConnection.Location = new System.Drawing.Point(139, 506);
            BtnUpdateConnection.Margin = new System.Windows.Forms.Padding(2);
            BtnUpdateConnection.Name = "BtnUpdateConnection";
            BtnUpdateConnection.Size = new System.Drawing.Size(133, 30);
            BtnUpdateConnection.TabIndex = 13;
            BtnUpdateConnection.Text = "ツールパス接続更新";
            BtnUpdateConnection.UseVisualStyleBackColor = true;
            BtnUpdateConnection.Click += BtnUpdateConnection_Click;
            // 
            // BtnDebugUserString
            // 
            BtnDebugUserString.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnDebugUserString.Location = new System.Drawing.Point(138, 694);
            BtnDebugUserString.Margin = new System.Windows.Forms.Padding(2);
            BtnDebugUserString.Name = "BtnDebugUserString";
            BtnDebugUserString.Size = new System.Drawing.Size(133, 24);
            BtnDebugUserString.TabIndex = 22;
            BtnDebugUserString.Text = "データ確認";
            BtnDebugUserString.UseVisualStyleBackColor = true;
            BtnDebugUserString.Click += BtnDebugUserString_Click;
            // 
            // BtnGCodeOutput
            // 
            BtnGCodeOutput.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnGCodeOutput.Location = new System.Drawing.Point(2, 540);
            BtnGCodeOutput.Margin = new System.Windows.Forms.Padding(2);
            BtnGCodeOutput.Name = "BtnGCodeOutput";
            BtnGCodeOutput.Size = new System.Drawing.Size(133, 30);
            BtnGCodeOutput.TabIndex = 14;
            BtnGCodeOutput.Text = "GCode 生成";
            BtnGCodeOutput.UseVisualStyleBackColor = true;
            BtnGCodeOutput.Click += BtnGCodeOutput_Click;
            // 
            // cbxDebug
            // 
            cbxDebug.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cbxDebug.AutoSize = true;
            cbxDebug.Location = new System.Drawing.Point(9, 676);
            cbxDebug.Margin = new System.Windows.Forms.Padding(2);
            cbxDebug.Name = "cbxDebug";
            cbxDebug.Size = new System.Drawing.Size(74, 19);
            cbxDebug.TabIndex = 18;
            cbxDebug.Text = "分析情報";
            cbxDebug.UseVisualStyleBackColor = true;
            // 
            // BtnDelPath
            // 
            BtnDelPath.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnDelPath.Location = new System.Drawing.Point(138, 632);
            BtnDelPath.Margin = new System.Windows.Forms.Padding(2);
            BtnDelPath.Name = "BtnDelPath";
            BtnDelPath.Size = new System.Drawing.Size(133, 30);
            BtnDelPath.TabIndex = 17;
            BtnDelPath.Text = "ツールパス全消去";
            BtnDelPath.UseVisualStyleBackColor = true;
            BtnDelPath.Click += BtnDelPath_Click;
            // 
            // BtnLIC
            // 
            BtnLIC.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            BtnLIC.Location = new System.Drawing.Point(179, 8);
            BtnLIC.Name = "BtnLIC";
            BtnLIC.Size = new System.Drawing.Size(66, 25);
            BtnLIC.TabIndex = 1;
            BtnLIC.Text = "License";
            BtnLIC.UseVisualStyleBackColor = true;
            BtnLIC.Click += BtnLIC_Click;
            // 
            // BtnCFG
            // 
            BtnCFG.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            BtnCFG.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            BtnCFG.Location = new System.Drawing.Point(244, 8);
            BtnCFG.Name = "BtnCFG";
            BtnCFG.Size = new System.Drawing.Size(67, 25);
            BtnCFG.TabIndex = 2;
            BtnCFG.Text = "Config";
            BtnCFG.UseVisualStyleBackColor = true;
            BtnCFG.Click += BtnCFG_Click;
            // 
            // ChkCalcLayer
            // 
            ChkCalcLayer.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            ChkCalcLayer.AutoSize = true;
            ChkCalcLayer.Location = new System.Drawing.Point(9, 699);
            ChkCalcLayer.Margin = new System.Windows.Forms.Padding(2);
            ChkCalcLayer.Name = "ChkCalcLayer";
            ChkCalcLayer.Size = new System.Drawing.Size(102, 19);
            ChkCalcLayer.TabIndex = 19;
            ChkCalcLayer.Text = "計算レイヤ表示";
            ChkCalcLayer.UseVisualStyleBackColor = true;
            ChkCalcLayer.CheckedChanged += ChkCalcLayer_CheckedChanged;
            // 
            // BtnPVOutput
            // 
            BtnPVOutput.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnPVOutput.Location = new System.Drawing.Point(206, 666);
            BtnPVOutput.Margin = new System.Windows.Forms.Padding(2);
            BtnPVOutput.Name = "BtnPVOutput";
            BtnPVOutput.Size = new System.Drawing.Size(65, 24);
            BtnPVOutput.TabIndex = 21;
            BtnPVOutput.Text = "PV出力";
            BtnPVOutput.UseVisualStyleBackColor = true;
            BtnPVOutput.Click += BtnPVOutput_Click;
            // 
            // BtnPVInput
            // 
            BtnPVInput.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnPVInput.Location = new System.Drawing.Point(138, 666);
            BtnPVInput.Margin = new System.Windows.Forms.Padding(2);
            BtnPVInput.Name = "BtnPVInput";
            BtnPVInput.Size = new System.Drawing.Size(65, 24);
            BtnPVInput.TabIndex = 20;
            BtnPVInput.Text = "PV入力";
            BtnPVInput.UseVisualStyleBackColor = true;
            BtnPVInput.Click += BtnPVInput_Click;
            // 
            // TreeView
            // 
            TreeView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            TreeView.Location = new System.Drawing.Point(2, 88);
            TreeView.Name = "TreeView";
            TreeView.Size = new System.Drawing.Size(308, 413);
            TreeView.TabIndex = 11;
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Interval = 300; // 300ms でレイヤパネルの操作を検知してCheckBoxに反映
            timer1.Tick += timer1_Tick;
            // 
            // ボタン行
            // 
            // 
            // BtnAdd
            //
            BtnAdd.BackColor = System.Drawing.Color.Honeydew;
            BtnAdd.Location = new System.Drawing.Point(3, 57);
            BtnAdd.Name = "BtnAdd";
            BtnAdd.Size = new System.Drawing.Size(50, 26);
            BtnAdd.TabIndex = 5;
            BtnAdd.Text = "追加";
            BtnAdd.UseVisualStyleBackColor = false;
            BtnAdd.Click += BtnAdd_Click;
            // 
            // BtnDel
            // 
            BtnDel.BackColor = System.Drawing.Color.Honeydew;
            BtnDel.Location = new System.Drawing.Point(51, 57);
            BtnDel.Name = "BtnDel";
            BtnDel.Size = new System.Drawing.Size(50, 26);
            BtnDel.TabIndex = 6;
            BtnDel.Text = "削除";
            BtnDel.UseVisualStyleBackColor = false;
            BtnDel.Click += BtnDel_Click;
            // 
            // BtnUp
            //            
            BtnUp.Location = new System.Drawing.Point(105, 57);
            BtnUp.Name = "BtnUp";
            BtnUp.Size = new System.Drawing.Size(50, 26);
            BtnUp.TabIndex = 7;
            BtnUp.Text = "上へ";
            BtnUp.UseVisualStyleBackColor = true;
            BtnUp.Click += BtnUp_Click;
            // 
            // BtnDown
            // 
            BtnDown.Location = new System.Drawing.Point(153, 57);
            BtnDown.Name = "BtnDown";
            BtnDown.Size = new System.Drawing.Size(50, 26);
            BtnDown.TabIndex = 8;
            BtnDown.Text = "下へ";
            BtnDown.UseVisualStyleBackColor = true;
            BtnDown.Click += BtnDown_Click;
            // 
            // BtnUse
            // 
            BtnUse.BackColor = System.Drawing.Color.LemonChiffon;
            BtnUse.Location = new System.Drawing.Point(208, 57);
            BtnUse.Name = "BtnUse";
            BtnUse.Size = new System.Drawing.Size(50, 26);
            BtnUse.TabIndex = 9;
            BtnUse.Text = "使用";
            BtnUse.UseVisualStyleBackColor = false;
            BtnUse.Click += BtnUse_Click;
            // 
            // BtnEdit
            // 
            BtnEdit.BackColor = System.Drawing.Color.LemonChiffon;
            BtnEdit.Location = new System.Drawing.Point(256, 57);
            BtnEdit.Name = "BtnEdit";
            BtnEdit.Size = new System.Drawing.Size(50, 26);
            BtnEdit.TabIndex = 10;
            BtnEdit.Text = "編集";
            BtnEdit.UseVisualStyleBackColor = false;
            BtnEdit.Click += BtnEdit_Click;
            // 
            // LblLicense
            // 
            LblLicense.AutoSize = true;
            LblLicense.Location = new System.Drawing.Point(184, 36);
            LblLicense.Name = "LblLicense";
            LblLicense.Size = new System.Drawing.Size(26, 15);
            LblLicense.TabIndex = 4;
            LblLicense.Text = "LIC:";
            // 
            // LblGradeFinal
            // 
            LblGradeFinal.AutoSize = true;
            LblGradeFinal.BackColor = System.Drawing.Color.Transparent;
            LblGradeFinal.ForeColor = System.Drawing.SystemColors.ControlText;
            LblGradeFinal.Location = new System.Drawing.Point(13, 33);
            LblGradeFinal.Name = "LblGradeFinal";
            LblGradeFinal.Size = new System.Drawing.Size(81, 15);
            LblGradeFinal.TabIndex = 3;
            LblGradeFinal.Text = "GRADE/FINAL";
            // 
            // LblTitle
            // 
            LblTitle.AutoSize = true;
            LblTitle.Font = new System.Drawing.Font("Yu Gothic UI", 14.25F, System.Drawing.FontStyle.Bold);
            LblTitle.Location = new System.Drawing.Point(10, 6);
            LblTitle.Name = "LblTitle";
            LblTitle.Size = new System.Drawing.Size(151, 25);
            LblTitle.TabIndex = 0;
            LblTitle.Text = "ELVOVEX CAM Panel";
            // 
            // BtnChangeMachine
            // 
            BtnChangeMachine.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnChangeMachine.Location = new System.Drawing.Point(2, 632);
            BtnChangeMachine.Margin = new System.Windows.Forms.Padding(2);
            BtnChangeMachine.Name = "BtnChangeMachine";
            BtnChangeMachine.Size = new System.Drawing.Size(132, 30);
            BtnChangeMachine.TabIndex = 16;
            BtnChangeMachine.Text = "加工機変更";
            BtnChangeMachine.UseVisualStyleBackColor = true;
            BtnChangeMachine.Click += BtnChangeMachine_Click;
            // 
            // prgGCodeOutput
            // 
            prgGCodeOutput.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            prgGCodeOutput.Location = new System.Drawing.Point(3, 722);
            prgGCodeOutput.Name = "prgGCodeOutput";
            prgGCodeOutput.Size = new System.Drawing.Size(308, 16);
            prgGCodeOutput.TabIndex = 23;
            prgGCodeOutput.Visible = false;
            // 
            // lblGCodeStatus
            // 
            lblGCodeStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblGCodeStatus.BackColor = System.Drawing.Color.LemonChiffon;
            lblGCodeStatus.Location = new System.Drawing.Point(3, 741);
            lblGCodeStatus.Name = "lblGCodeStatus";
            lblGCodeStatus.Size = new System.Drawing.Size(308, 18);
            lblGCodeStatus.TabIndex = 24;
            lblGCodeStatus.Visible = false;
            // 
            // BtnExportSimPackage
            // 
            BtnExportSimPackage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BtnExportSimPackage.Location = new System.Drawing.Point(0, 575);
            BtnExportSimPackage.Margin = new System.Windows.Forms.Padding(2);
            BtnExportSimPackage.Name = "BtnExportSimPackage";
            BtnExportSimPackage.Size = new System.Drawing.Size(133, 26);
            BtnExportSimPackage.TabIndex = 25;
            BtnExportSimPackage.Text = "SIMパッケージ出力";
            BtnExportSimPackage.UseVisualStyleBackColor = true;
            BtnExportSimPackage.Click += BtnExportSimPackage_Click;
            // 
            // ChkZipPackage
            // 
            ChkZipPackage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            ChkZipPackage.AutoSize = true;
            ChkZipPackage.Checked = true;
            ChkZipPackage.CheckState = System.Windows.Forms.CheckState.Checked;
            ChkZipPackage.Location = new System.Drawing.Point(141, 578);
            ChkZipPackage.Margin = new System.Windows.Forms.Padding(2);
            ChkZipPackage.Name = "ChkZipPackage";
            ChkZipPackage.Size = new System.Drawing.Size(67, 19);
            ChkZipPackage.TabIndex = 26;
            ChkZipPackage.Text = "ZIP圧縮";
            ChkZipPackage.UseVisualStyleBackColor = true;
            // 
            // ChkRunAfterExport
            // 
            ChkRunAfterExport.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            ChkRunAfterExport.AutoSize = true;
            ChkRunAfterExport.Location = new System.Drawing.Point(212, 578);
            ChkRunAfterExport.Margin = new System.Windows.Forms.Padding(2);
            ChkRunAfterExport.Name = "ChkRunAfterExport";
            ChkRunAfterExport.Size = new System.Drawing.Size(95, 19);
            ChkRunAfterExport.TabIndex = 27;
            ChkRunAfterExport.Text = "保存後に実行";
            ChkRunAfterExport.UseVisualStyleBackColor = true;
            // 
            // CAMPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(BtnExportSimPackage);
            Controls.Add(ChkZipPackage);
            Controls.Add(ChkRunAfterExport);
            Controls.Add(prgGCodeOutput);
            Controls.Add(lblGCodeStatus);
            Controls.Add(BtnChangeMachine);
            Controls.Add(LblTitle);
            Controls.Add(LblGradeFinal);
            Controls.Add(LblLicense);
            Controls.Add(BtnGCodeOutput);
            Controls.Add(BtnGeneratePath);
            Controls.Add(BtnUpdateConnection);
            Controls.Add(BtnEdit);
            Controls.Add(BtnUse);
            Controls.Add(BtnDown);
            Controls.Add(BtnUp);
            Controls.Add(BtnDel);
            Controls.Add(BtnAdd);
            Controls.Add(TreeView);
            Controls.Add(BtnPVInput);
            Controls.Add(BtnPVOutput);
            Controls.Add(ChkCalcLayer);
            Controls.Add(BtnCFG);
            Controls.Add(BtnLIC);
            Controls.Add(BtnDelPath);
            Controls.Add(cbxDebug);
            Controls.Add(BtnDebugUserString);
            Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            Name = "CAMPanel";
            Size = new System.Drawing.Size(314, 762);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
