namespace ELVOVEX.Forms
{
    /// <summary>
    /// 工作機構２ UserControl　UI設計部　<see cref="Cam_UI_Machine2"/>
    /// </summary>
    public partial class Cam_UI_Machine2 : System.Windows.Forms.UserControl
    {

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.CbxName = new System.Windows.Forms.ComboBox();
            this.EditTabCtrl = new System.Windows.Forms.TabControl();
            this.TabPageBasic = new System.Windows.Forms.TabPage();
            this.PnlEdit1 = new System.Windows.Forms.Panel();
            this.GrpPostCode = new System.Windows.Forms.GroupBox();
            this.TxtPostCode_StartCode = new System.Windows.Forms.TextBox();
            this.LblPostCode_CodeType = new System.Windows.Forms.Label();
            this.LblPostCode_EndCode = new System.Windows.Forms.Label();
            this.CbxPostCode_CodeType = new System.Windows.Forms.ComboBox();
            this.TxtPostCode_EndCode = new System.Windows.Forms.TextBox();
            this.LblPostCode_StartCode = new System.Windows.Forms.Label();
            this.GrpAxisConfig = new System.Windows.Forms.GroupBox();
            this.RbAxisConfig_Robo6AxURDF = new System.Windows.Forms.RadioButton();
            this.RbAxisConfig_Robo6Ax = new System.Windows.Forms.RadioButton();
            this.RbAxisConfig_Robo6AxWork = new System.Windows.Forms.RadioButton();
            this.ChkAxisConfig_InvAxisA = new System.Windows.Forms.CheckBox();
            this.ChkAxisConfig_InvAxisB = new System.Windows.Forms.CheckBox();
            this.ChkAxisConfig_InvAxisC = new System.Windows.Forms.CheckBox();
            this.RbAxisConfig_XYZ = new System.Windows.Forms.RadioButton();
            this.RbAxisConfig_BF6Ax = new System.Windows.Forms.RadioButton();
            this.RbAxisConfig_XYZA = new System.Windows.Forms.RadioButton();
            this.RbAxisConfig_XYZAC = new System.Windows.Forms.RadioButton();
            this.RbAxisConfig_XYZB = new System.Windows.Forms.RadioButton();
            this.GrpRoboInstall = new System.Windows.Forms.GroupBox();
            this.BtnImportURDF = new System.Windows.Forms.Button();
            this.LblRoboInstall_Origin = new System.Windows.Forms.Label();
            this.TxtRoboInstall_Origin = new System.Windows.Forms.TextBox();
            this.LblRoboInstall_XDir = new System.Windows.Forms.Label();
            this.TxtRoboInstall_XDir = new System.Windows.Forms.TextBox();
            this.LblRoboInstall_ZDir = new System.Windows.Forms.Label();
            this.TxtRoboInstall_ZDir = new System.Windows.Forms.TextBox();
            this.TabPageGCodeOutput = new System.Windows.Forms.TabPage();
            this.PnlEdit4 = new System.Windows.Forms.Panel();
            this.LblExecFileNote = new System.Windows.Forms.Label();
            this.LblGCode = new System.Windows.Forms.Label();
            this.BtnSaveFileName = new System.Windows.Forms.Button();
            this.LblSaveFileNote = new System.Windows.Forms.Label();
            this.BtnExecFileName = new System.Windows.Forms.Button();
            this.LblPostCode_ExecFileName = new System.Windows.Forms.Label();
            this.TxtPostCode_ExecFileName = new System.Windows.Forms.TextBox();
            this.TxtPostCode_SaveFileName = new System.Windows.Forms.TextBox();
            this.LblPostCode_SaveFileName = new System.Windows.Forms.Label();
            this.GrpGCodeOutput = new System.Windows.Forms.GroupBox();
            this.ChkGCodeOutput_SemicolonToNewline = new System.Windows.Forms.CheckBox();
            this.LblGCodeOutput_OutputCharSet = new System.Windows.Forms.Label();
            this.RbtnGCodeOutput_CharSetClassic = new System.Windows.Forms.RadioButton();
            this.RbtnGCodeOutput_CharSetSjis = new System.Windows.Forms.RadioButton();
            this.RbtnGCodeOutput_CharSetUtf8 = new System.Windows.Forms.RadioButton();
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun = new System.Windows.Forms.CheckBox();
            this.TabPagePrecision = new System.Windows.Forms.TabPage();
            this.GrpArcSlowdown = new System.Windows.Forms.GroupBox();
            this.ChkPreci_ArcSlowdown_Enabled = new System.Windows.Forms.CheckBox();
            this.LblArcSlowR1 = new System.Windows.Forms.Label();
            this.TxtPreci_ArcSlowdown_R1 = new System.Windows.Forms.TextBox();
            this.LblArcSlowR2 = new System.Windows.Forms.Label();
            this.TxtPreci_ArcSlowdown_R2 = new System.Windows.Forms.TextBox();
            this.LblArcSlowPercent = new System.Windows.Forms.Label();
            this.TxtPreci_ArcSlowdown_SlowdownPercent = new System.Windows.Forms.TextBox();
            this.LblArcSlowCornerAngle = new System.Windows.Forms.Label();
            this.TxtPreci_ArcSlowdown_CornerAngleDeg = new System.Windows.Forms.TextBox();
            this.LblArcSlowSplitLen = new System.Windows.Forms.Label();
            this.TxtPreci_ArcSlowdown_SplitLength = new System.Windows.Forms.TextBox();
            this.LblPreci_ArcPrec = new System.Windows.Forms.Label();
            this.TxtPreci_ArcPrec = new System.Windows.Forms.TextBox();
            this.TabPageRotation = new System.Windows.Forms.TabPage();
            this.GrpRotary = new System.Windows.Forms.GroupBox();
            this.ChkRotary_ToolTipControl = new System.Windows.Forms.CheckBox();
            this.LblOver4Axis = new System.Windows.Forms.Label();
            this.LblRotary_ToolTipControl_MaxFeed = new System.Windows.Forms.Label();
            this.TxtRotary_Retract_ApproachZAddToRecover = new System.Windows.Forms.TextBox();
            this.TxtRotary_ToolTipControl_MaxFeed = new System.Windows.Forms.TextBox();
            this.LblRecoverAddZ = new System.Windows.Forms.Label();
            this.LblOver5Axis = new System.Windows.Forms.Label();
            this.TxtRotary_SubDivide_MaxDepth = new System.Windows.Forms.TextBox();
            this.LblRetract = new System.Windows.Forms.Label();
            this.ChkRotary_FixFirstAnyC = new System.Windows.Forms.CheckBox();
            this.LblSubdivide = new System.Windows.Forms.Label();
            this.LblRotary_SubDivide_MaxDepth = new System.Windows.Forms.Label();
            this.LblRotary_SubDivide_MaxRotDeg = new System.Windows.Forms.Label();
            this.LblRetractDeg = new System.Windows.Forms.Label();
            this.TxtRotary_Retract_DetectDeg = new System.Windows.Forms.TextBox();
            this.TxtRotary_SubDivide_MaxRotDeg = new System.Windows.Forms.TextBox();
            this.TabPageGSim = new System.Windows.Forms.TabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.TpSimBasic = new System.Windows.Forms.TabPage();
            this.PnlEdit3 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.ChkSimBasic_AcceptUnknownCode = new System.Windows.Forms.CheckBox();
            this.LblATCPosNote = new System.Windows.Forms.Label();
            this.TxtSimBasic_ATCPos = new System.Windows.Forms.TextBox();
            this.LblSimBasic_ATCPos = new System.Windows.Forms.Label();
            this.TxtSimBasic_SimPreModalCode = new System.Windows.Forms.TextBox();
            this.LblSimPreModal = new System.Windows.Forms.Label();
            this.BtnMachineSimFile = new System.Windows.Forms.Button();
            this.LblSimBasic_SimFileName_Machine = new System.Windows.Forms.Label();
            this.TxtSimBasic_SimFileName_Machine = new System.Windows.Forms.TextBox();
            this.BtnToolSimFile = new System.Windows.Forms.Button();
            this.LblToolSimFile = new System.Windows.Forms.Label();
            this.TxtSimBasic_SimFileName_Tool = new System.Windows.Forms.TextBox();
            this.BtnSimTemplateFile = new System.Windows.Forms.Button();
            this.LblSimBasic_SimTemplateFileName = new System.Windows.Forms.Label();
            this.TxtSimBasic_SimTemplateFileName = new System.Windows.Forms.TextBox();
            this.LblSimBasic_G00Feed = new System.Windows.Forms.Label();
            this.LblInitialPosNote = new System.Windows.Forms.Label();
            this.TxtSimBasic_G00Feed = new System.Windows.Forms.TextBox();
            this.TxtSimBasic_InitialPos = new System.Windows.Forms.TextBox();
            this.LblSimBasic_InitialPos = new System.Windows.Forms.Label();
            this.LblSimBasic_ATCCode = new System.Windows.Forms.Label();
            this.TxtSimBasic_ATCCode = new System.Windows.Forms.TextBox();
            this.LblSimBasic_APCCode = new System.Windows.Forms.Label();
            this.TxtSimBasic_APCCode = new System.Windows.Forms.TextBox();
            this.LblSimBasic_LimitPlus = new System.Windows.Forms.Label();
            this.TxtSimBasic_LimitPlus = new System.Windows.Forms.TextBox();
            this.LblSimBasic_LimitMinus = new System.Windows.Forms.Label();
            this.TxtSimBasic_LimitMinus = new System.Windows.Forms.TextBox();
            this.TpSimTable = new System.Windows.Forms.TabPage();
            this.DGV_SimTable = new System.Windows.Forms.DataGridView();
            this.TpToolH = new System.Windows.Forms.TabPage();
            this.DGV_ToolLength = new System.Windows.Forms.DataGridView();
            this.TpWorkSystem = new System.Windows.Forms.TabPage();
            this.DGV_WorkSystem = new System.Windows.Forms.DataGridView();
            this.PnlEditBtn = new System.Windows.Forms.Panel();
            this.BtnEditFinish = new System.Windows.Forms.Button();
            this.BtnEditCancel = new System.Windows.Forms.Button();
            this.PnlBrowseBtn = new System.Windows.Forms.Panel();
            this.BtnCurrent = new System.Windows.Forms.Button();
            this.BtnCopy = new System.Windows.Forms.Button();
            this.BtnEditStart = new System.Windows.Forms.Button();
            this.BtnDelFromList = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.EditTabCtrl.SuspendLayout();
            this.TabPageBasic.SuspendLayout();
            this.PnlEdit1.SuspendLayout();
            this.GrpPostCode.SuspendLayout();
            this.GrpAxisConfig.SuspendLayout();
            this.GrpRoboInstall.SuspendLayout();
            this.TabPageGCodeOutput.SuspendLayout();
            this.PnlEdit4.SuspendLayout();
            this.GrpGCodeOutput.SuspendLayout();
            this.TabPagePrecision.SuspendLayout();
            this.GrpArcSlowdown.SuspendLayout();
            this.TabPageRotation.SuspendLayout();
            this.GrpRotary.SuspendLayout();
            this.TabPageGSim.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.TpSimBasic.SuspendLayout();
            this.PnlEdit3.SuspendLayout();
            this.TpSimTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_SimTable)).BeginInit();
            this.TpToolH.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_ToolLength)).BeginInit();
            this.TpWorkSystem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_WorkSystem)).BeginInit();
            this.PnlEditBtn.SuspendLayout();
            this.PnlBrowseBtn.SuspendLayout();
            this.SuspendLayout();
            // 
            // CbxName
            // 
            this.CbxName.FormattingEnabled = true;
            this.CbxName.Location = new System.Drawing.Point(7, 15);
            this.CbxName.Name = "CbxName";
            this.CbxName.Size = new System.Drawing.Size(250, 23);
            this.CbxName.TabIndex = 0;
            // 
            // EditTabCtrl
            // 
            this.EditTabCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EditTabCtrl.Controls.Add(this.TabPageBasic);
            this.EditTabCtrl.Controls.Add(this.TabPageGCodeOutput);
            this.EditTabCtrl.Controls.Add(this.TabPagePrecision);
            this.EditTabCtrl.Controls.Add(this.TabPageRotation);
            this.EditTabCtrl.Controls.Add(this.TabPageGSim);
            this.EditTabCtrl.Location = new System.Drawing.Point(3, 52);
            this.EditTabCtrl.Name = "EditTabCtrl";
            this.EditTabCtrl.SelectedIndex = 0;
            this.EditTabCtrl.Size = new System.Drawing.Size(753, 608);
            this.EditTabCtrl.TabIndex = 3;
            // 
            // TabPageBasic
            // 
            this.TabPageBasic.Controls.Add(this.PnlEdit1);
            this.TabPageBasic.Location = new System.Drawing.Point(4, 24);
            this.TabPageBasic.Name = "TabPageBasic";
            this.TabPageBasic.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageBasic.Size = new System.Drawing.Size(745, 580);
            this.TabPageBasic.TabIndex = 0;
            this.TabPageBasic.Text = "基本設定/開始終了コード";
            this.TabPageBasic.UseVisualStyleBackColor = true;
            // 
            // PnlEdit1
            // 
            this.PnlEdit1.Controls.Add(this.GrpPostCode);
            this.PnlEdit1.Controls.Add(this.GrpAxisConfig);
            this.PnlEdit1.Controls.Add(this.GrpRoboInstall);
            this.PnlEdit1.Location = new System.Drawing.Point(6, 6);
            this.PnlEdit1.Name = "PnlEdit1";
            this.PnlEdit1.Size = new System.Drawing.Size(734, 568);
            this.PnlEdit1.TabIndex = 0;
            // 
            // GrpPostCode
            // 
            this.GrpPostCode.Controls.Add(this.label5);
            this.GrpPostCode.Controls.Add(this.TxtPostCode_StartCode);
            this.GrpPostCode.Controls.Add(this.LblPostCode_CodeType);
            this.GrpPostCode.Controls.Add(this.LblPostCode_EndCode);
            this.GrpPostCode.Controls.Add(this.CbxPostCode_CodeType);
            this.GrpPostCode.Controls.Add(this.TxtPostCode_EndCode);
            this.GrpPostCode.Controls.Add(this.LblPostCode_StartCode);
            this.GrpPostCode.Location = new System.Drawing.Point(33, 315);
            this.GrpPostCode.Name = "GrpPostCode";
            this.GrpPostCode.Size = new System.Drawing.Size(649, 250);
            this.GrpPostCode.TabIndex = 1;
            this.GrpPostCode.TabStop = false;
            this.GrpPostCode.Text = "ポストプロセスコード";
            // 
            // TxtPostCode_StartCode
            // 
            this.TxtPostCode_StartCode.Location = new System.Drawing.Point(118, 52);
            this.TxtPostCode_StartCode.Margin = new System.Windows.Forms.Padding(2);
            this.TxtPostCode_StartCode.Multiline = true;
            this.TxtPostCode_StartCode.Name = "TxtPostCode_StartCode";
            this.TxtPostCode_StartCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtPostCode_StartCode.Size = new System.Drawing.Size(476, 85);
            this.TxtPostCode_StartCode.TabIndex = 3;
            // 
            // LblPostCode_CodeType
            // 
            this.LblPostCode_CodeType.Location = new System.Drawing.Point(20, 28);
            this.LblPostCode_CodeType.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblPostCode_CodeType.Name = "LblPostCode_CodeType";
            this.LblPostCode_CodeType.Size = new System.Drawing.Size(90, 15);
            this.LblPostCode_CodeType.TabIndex = 0;
            this.LblPostCode_CodeType.Text = "コード種類";
            this.LblPostCode_CodeType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblPostCode_EndCode
            // 
            this.LblPostCode_EndCode.Location = new System.Drawing.Point(20, 141);
            this.LblPostCode_EndCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblPostCode_EndCode.Name = "LblPostCode_EndCode";
            this.LblPostCode_EndCode.Size = new System.Drawing.Size(90, 15);
            this.LblPostCode_EndCode.TabIndex = 4;
            this.LblPostCode_EndCode.Text = "終了コード";
            this.LblPostCode_EndCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // CbxPostCode_CodeType
            // 
            this.CbxPostCode_CodeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbxPostCode_CodeType.Location = new System.Drawing.Point(118, 25);
            this.CbxPostCode_CodeType.Margin = new System.Windows.Forms.Padding(2);
            this.CbxPostCode_CodeType.Name = "CbxPostCode_CodeType";
            this.CbxPostCode_CodeType.Size = new System.Drawing.Size(192, 23);
            this.CbxPostCode_CodeType.TabIndex = 1;
            // 
            // TxtPostCode_EndCode
            // 
            this.TxtPostCode_EndCode.Location = new System.Drawing.Point(118, 141);
            this.TxtPostCode_EndCode.Margin = new System.Windows.Forms.Padding(2);
            this.TxtPostCode_EndCode.Multiline = true;
            this.TxtPostCode_EndCode.Name = "TxtPostCode_EndCode";
            this.TxtPostCode_EndCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtPostCode_EndCode.Size = new System.Drawing.Size(476, 91);
            this.TxtPostCode_EndCode.TabIndex = 5;
            // 
            // LblPostCode_StartCode
            // 
            this.LblPostCode_StartCode.Location = new System.Drawing.Point(20, 52);
            this.LblPostCode_StartCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblPostCode_StartCode.Name = "LblPostCode_StartCode";
            this.LblPostCode_StartCode.Size = new System.Drawing.Size(90, 15);
            this.LblPostCode_StartCode.TabIndex = 2;
            this.LblPostCode_StartCode.Text = "開始コード";
            this.LblPostCode_StartCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // GrpAxisConfig
            // 
            this.GrpAxisConfig.Controls.Add(this.label4);
            this.GrpAxisConfig.Controls.Add(this.label3);
            this.GrpAxisConfig.Controls.Add(this.label2);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_Robo6AxURDF);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_Robo6Ax);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_Robo6AxWork);
            this.GrpAxisConfig.Controls.Add(this.ChkAxisConfig_InvAxisA);
            this.GrpAxisConfig.Controls.Add(this.ChkAxisConfig_InvAxisB);
            this.GrpAxisConfig.Controls.Add(this.ChkAxisConfig_InvAxisC);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_XYZ);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_BF6Ax);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_XYZA);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_XYZAC);
            this.GrpAxisConfig.Controls.Add(this.RbAxisConfig_XYZB);
            this.GrpAxisConfig.Location = new System.Drawing.Point(33, 14);
            this.GrpAxisConfig.Name = "GrpAxisConfig";
            this.GrpAxisConfig.Size = new System.Drawing.Size(649, 158);
            this.GrpAxisConfig.TabIndex = 0;
            this.GrpAxisConfig.TabStop = false;
            this.GrpAxisConfig.Text = "機械軸・機構の構成";
            // 
            // RbAxisConfig_Robo6AxURDF
            // 
            this.RbAxisConfig_Robo6AxURDF.AutoSize = true;
            this.RbAxisConfig_Robo6AxURDF.Location = new System.Drawing.Point(413, 99);
            this.RbAxisConfig_Robo6AxURDF.Name = "RbAxisConfig_Robo6AxURDF";
            this.RbAxisConfig_Robo6AxURDF.Size = new System.Drawing.Size(102, 19);
            this.RbAxisConfig_Robo6AxURDF.TabIndex = 10;
            this.RbAxisConfig_Robo6AxURDF.TabStop = true;
            this.RbAxisConfig_Robo6AxURDF.Tag = "Robo6AxURDF";
            this.RbAxisConfig_Robo6AxURDF.Text = "Robo6AxURDF";
            this.RbAxisConfig_Robo6AxURDF.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_Robo6Ax
            // 
            this.RbAxisConfig_Robo6Ax.AutoSize = true;
            this.RbAxisConfig_Robo6Ax.Location = new System.Drawing.Point(413, 50);
            this.RbAxisConfig_Robo6Ax.Name = "RbAxisConfig_Robo6Ax";
            this.RbAxisConfig_Robo6Ax.Size = new System.Drawing.Size(73, 19);
            this.RbAxisConfig_Robo6Ax.TabIndex = 5;
            this.RbAxisConfig_Robo6Ax.TabStop = true;
            this.RbAxisConfig_Robo6Ax.Tag = "Robo6Ax";
            this.RbAxisConfig_Robo6Ax.Text = "Robo6Ax";
            this.RbAxisConfig_Robo6Ax.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_Robo6AxWork
            // 
            this.RbAxisConfig_Robo6AxWork.AutoSize = true;
            this.RbAxisConfig_Robo6AxWork.Location = new System.Drawing.Point(413, 74);
            this.RbAxisConfig_Robo6AxWork.Name = "RbAxisConfig_Robo6AxWork";
            this.RbAxisConfig_Robo6AxWork.Size = new System.Drawing.Size(101, 19);
            this.RbAxisConfig_Robo6AxWork.TabIndex = 9;
            this.RbAxisConfig_Robo6AxWork.TabStop = true;
            this.RbAxisConfig_Robo6AxWork.Tag = "Robo6AxWork";
            this.RbAxisConfig_Robo6AxWork.Text = "Robo6AxWork";
            this.RbAxisConfig_Robo6AxWork.UseVisualStyleBackColor = true;
            // 
            // ChkAxisConfig_InvAxisA
            // 
            this.ChkAxisConfig_InvAxisA.AutoSize = true;
            this.ChkAxisConfig_InvAxisA.Location = new System.Drawing.Point(110, 69);
            this.ChkAxisConfig_InvAxisA.Name = "ChkAxisConfig_InvAxisA";
            this.ChkAxisConfig_InvAxisA.Size = new System.Drawing.Size(70, 19);
            this.ChkAxisConfig_InvAxisA.TabIndex = 6;
            this.ChkAxisConfig_InvAxisA.Text = "A軸反転";
            this.ChkAxisConfig_InvAxisA.UseVisualStyleBackColor = true;
            // 
            // ChkAxisConfig_InvAxisB
            // 
            this.ChkAxisConfig_InvAxisB.AutoSize = true;
            this.ChkAxisConfig_InvAxisB.Location = new System.Drawing.Point(110, 93);
            this.ChkAxisConfig_InvAxisB.Name = "ChkAxisConfig_InvAxisB";
            this.ChkAxisConfig_InvAxisB.Size = new System.Drawing.Size(69, 19);
            this.ChkAxisConfig_InvAxisB.TabIndex = 7;
            this.ChkAxisConfig_InvAxisB.Text = "B軸反転";
            this.ChkAxisConfig_InvAxisB.UseVisualStyleBackColor = true;
            // 
            // ChkAxisConfig_InvAxisC
            // 
            this.ChkAxisConfig_InvAxisC.AutoSize = true;
            this.ChkAxisConfig_InvAxisC.Location = new System.Drawing.Point(110, 118);
            this.ChkAxisConfig_InvAxisC.Name = "ChkAxisConfig_InvAxisC";
            this.ChkAxisConfig_InvAxisC.Size = new System.Drawing.Size(69, 19);
            this.ChkAxisConfig_InvAxisC.TabIndex = 8;
            this.ChkAxisConfig_InvAxisC.Text = "C軸反転";
            this.ChkAxisConfig_InvAxisC.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_XYZ
            // 
            this.RbAxisConfig_XYZ.AutoSize = true;
            this.RbAxisConfig_XYZ.Location = new System.Drawing.Point(20, 44);
            this.RbAxisConfig_XYZ.Name = "RbAxisConfig_XYZ";
            this.RbAxisConfig_XYZ.Size = new System.Drawing.Size(46, 19);
            this.RbAxisConfig_XYZ.TabIndex = 0;
            this.RbAxisConfig_XYZ.TabStop = true;
            this.RbAxisConfig_XYZ.Tag = "XYZ";
            this.RbAxisConfig_XYZ.Text = "XYZ";
            this.RbAxisConfig_XYZ.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_BF6Ax
            // 
            this.RbAxisConfig_BF6Ax.AutoSize = true;
            this.RbAxisConfig_BF6Ax.Location = new System.Drawing.Point(241, 50);
            this.RbAxisConfig_BF6Ax.Name = "RbAxisConfig_BF6Ax";
            this.RbAxisConfig_BF6Ax.Size = new System.Drawing.Size(103, 19);
            this.RbAxisConfig_BF6Ax.TabIndex = 4;
            this.RbAxisConfig_BF6Ax.TabStop = true;
            this.RbAxisConfig_BF6Ax.Tag = "BF6Ax";
            this.RbAxisConfig_BF6Ax.Text = "BF6Axis-45deg";
            this.RbAxisConfig_BF6Ax.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_XYZA
            // 
            this.RbAxisConfig_XYZA.AutoSize = true;
            this.RbAxisConfig_XYZA.Location = new System.Drawing.Point(20, 69);
            this.RbAxisConfig_XYZA.Name = "RbAxisConfig_XYZA";
            this.RbAxisConfig_XYZA.Size = new System.Drawing.Size(54, 19);
            this.RbAxisConfig_XYZA.TabIndex = 1;
            this.RbAxisConfig_XYZA.TabStop = true;
            this.RbAxisConfig_XYZA.Tag = "XYZA";
            this.RbAxisConfig_XYZA.Text = "XYZA";
            this.RbAxisConfig_XYZA.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_XYZAC
            // 
            this.RbAxisConfig_XYZAC.AutoSize = true;
            this.RbAxisConfig_XYZAC.Location = new System.Drawing.Point(20, 119);
            this.RbAxisConfig_XYZAC.Name = "RbAxisConfig_XYZAC";
            this.RbAxisConfig_XYZAC.Size = new System.Drawing.Size(61, 19);
            this.RbAxisConfig_XYZAC.TabIndex = 3;
            this.RbAxisConfig_XYZAC.TabStop = true;
            this.RbAxisConfig_XYZAC.Tag = "XYZAC";
            this.RbAxisConfig_XYZAC.Text = "XYZAC";
            this.RbAxisConfig_XYZAC.UseVisualStyleBackColor = true;
            // 
            // RbAxisConfig_XYZB
            // 
            this.RbAxisConfig_XYZB.AutoSize = true;
            this.RbAxisConfig_XYZB.Location = new System.Drawing.Point(20, 94);
            this.RbAxisConfig_XYZB.Name = "RbAxisConfig_XYZB";
            this.RbAxisConfig_XYZB.Size = new System.Drawing.Size(53, 19);
            this.RbAxisConfig_XYZB.TabIndex = 2;
            this.RbAxisConfig_XYZB.TabStop = true;
            this.RbAxisConfig_XYZB.Tag = "XYZB";
            this.RbAxisConfig_XYZB.Text = "XYZB";
            this.RbAxisConfig_XYZB.UseVisualStyleBackColor = true;
            // 
            // GrpRoboInstall
            // 
            this.GrpRoboInstall.Controls.Add(this.BtnImportURDF);
            this.GrpRoboInstall.Controls.Add(this.LblRoboInstall_Origin);
            this.GrpRoboInstall.Controls.Add(this.TxtRoboInstall_Origin);
            this.GrpRoboInstall.Controls.Add(this.LblRoboInstall_XDir);
            this.GrpRoboInstall.Controls.Add(this.TxtRoboInstall_XDir);
            this.GrpRoboInstall.Controls.Add(this.LblRoboInstall_ZDir);
            this.GrpRoboInstall.Controls.Add(this.TxtRoboInstall_ZDir);
            this.GrpRoboInstall.Location = new System.Drawing.Point(33, 189);
            this.GrpRoboInstall.Name = "GrpRoboInstall";
            this.GrpRoboInstall.Size = new System.Drawing.Size(649, 120);
            this.GrpRoboInstall.TabIndex = 10;
            this.GrpRoboInstall.TabStop = false;
            this.GrpRoboInstall.Text = "ロボット設置位置・向き（Robo6Ax / Robo6AxWork / Robo6AxURDF のみ）";
            // 
            // BtnImportURDF
            // 
            this.BtnImportURDF.Location = new System.Drawing.Point(519, 19);
            this.BtnImportURDF.Name = "BtnImportURDF";
            this.BtnImportURDF.Size = new System.Drawing.Size(107, 49);
            this.BtnImportURDF.TabIndex = 0;
            this.BtnImportURDF.Text = "ImportURDF";
            this.BtnImportURDF.UseVisualStyleBackColor = true;
            this.BtnImportURDF.Click += new System.EventHandler(this.BtnImportUrdf_Click);
            // 
            // LblRoboInstall_Origin
            // 
            this.LblRoboInstall_Origin.Location = new System.Drawing.Point(136, 23);
            this.LblRoboInstall_Origin.Name = "LblRoboInstall_Origin";
            this.LblRoboInstall_Origin.Size = new System.Drawing.Size(160, 15);
            this.LblRoboInstall_Origin.TabIndex = 0;
            this.LblRoboInstall_Origin.Text = "設置原点(mm)";
            this.LblRoboInstall_Origin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtRoboInstall_Origin
            // 
            this.TxtRoboInstall_Origin.Location = new System.Drawing.Point(303, 20);
            this.TxtRoboInstall_Origin.Name = "TxtRoboInstall_Origin";
            this._toolTip.SetToolTip(this.TxtRoboInstall_Origin, "X, Y, Z");   // net48 の TextBox に PlaceholderText は無い
            this.TxtRoboInstall_Origin.Size = new System.Drawing.Size(192, 23);
            this.TxtRoboInstall_Origin.TabIndex = 1;
            // 
            // LblRoboInstall_XDir
            // 
            this.LblRoboInstall_XDir.Location = new System.Drawing.Point(136, 53);
            this.LblRoboInstall_XDir.Name = "LblRoboInstall_XDir";
            this.LblRoboInstall_XDir.Size = new System.Drawing.Size(160, 15);
            this.LblRoboInstall_XDir.TabIndex = 2;
            this.LblRoboInstall_XDir.Text = "ロボットX方向";
            this.LblRoboInstall_XDir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtRoboInstall_XDir
            // 
            this.TxtRoboInstall_XDir.Location = new System.Drawing.Point(303, 50);
            this.TxtRoboInstall_XDir.Name = "TxtRoboInstall_XDir";
            this._toolTip.SetToolTip(this.TxtRoboInstall_XDir, "X, Y, Z");   // net48 の TextBox に PlaceholderText は無い
            this.TxtRoboInstall_XDir.Size = new System.Drawing.Size(192, 23);
            this.TxtRoboInstall_XDir.TabIndex = 3;
            // 
            // LblRoboInstall_ZDir
            // 
            this.LblRoboInstall_ZDir.Location = new System.Drawing.Point(136, 83);
            this.LblRoboInstall_ZDir.Name = "LblRoboInstall_ZDir";
            this.LblRoboInstall_ZDir.Size = new System.Drawing.Size(160, 15);
            this.LblRoboInstall_ZDir.TabIndex = 4;
            this.LblRoboInstall_ZDir.Text = "ロボットZ方向（基部旋回軸）";
            this.LblRoboInstall_ZDir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtRoboInstall_ZDir
            // 
            this.TxtRoboInstall_ZDir.Location = new System.Drawing.Point(303, 80);
            this.TxtRoboInstall_ZDir.Name = "TxtRoboInstall_ZDir";
            this._toolTip.SetToolTip(this.TxtRoboInstall_ZDir, "X, Y, Z");   // net48 の TextBox に PlaceholderText は無い
            this.TxtRoboInstall_ZDir.Size = new System.Drawing.Size(192, 23);
            this.TxtRoboInstall_ZDir.TabIndex = 5;
            // 
            // TabPageGCodeOutput
            // 
            this.TabPageGCodeOutput.Controls.Add(this.PnlEdit4);
            this.TabPageGCodeOutput.Location = new System.Drawing.Point(4, 24);
            this.TabPageGCodeOutput.Name = "TabPageGCodeOutput";
            this.TabPageGCodeOutput.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageGCodeOutput.Size = new System.Drawing.Size(745, 580);
            this.TabPageGCodeOutput.TabIndex = 1;
            this.TabPageGCodeOutput.Text = "機械コード出力";
            this.TabPageGCodeOutput.UseVisualStyleBackColor = true;
            // 
            // PnlEdit4
            // 
            this.PnlEdit4.Controls.Add(this.LblExecFileNote);
            this.PnlEdit4.Controls.Add(this.LblGCode);
            this.PnlEdit4.Controls.Add(this.BtnSaveFileName);
            this.PnlEdit4.Controls.Add(this.LblSaveFileNote);
            this.PnlEdit4.Controls.Add(this.BtnExecFileName);
            this.PnlEdit4.Controls.Add(this.LblPostCode_ExecFileName);
            this.PnlEdit4.Controls.Add(this.TxtPostCode_ExecFileName);
            this.PnlEdit4.Controls.Add(this.TxtPostCode_SaveFileName);
            this.PnlEdit4.Controls.Add(this.LblPostCode_SaveFileName);
            this.PnlEdit4.Controls.Add(this.GrpGCodeOutput);
            this.PnlEdit4.Location = new System.Drawing.Point(6, 6);
            this.PnlEdit4.Name = "PnlEdit4";
            this.PnlEdit4.Size = new System.Drawing.Size(734, 460);
            this.PnlEdit4.TabIndex = 0;
            // 
            // LblExecFileNote
            // 
            this.LblExecFileNote.AutoSize = true;
            this.LblExecFileNote.Location = new System.Drawing.Point(38, 339);
            this.LblExecFileNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblExecFileNote.Name = "LblExecFileNote";
            this.LblExecFileNote.Size = new System.Drawing.Size(447, 15);
            this.LblExecFileNote.TabIndex = 9;
            this.LblExecFileNote.Text = "指定のプログラムで機械コードファイルを開くように実行します。指定しない場合は実行されません";
            // 
            // LblGCode
            // 
            this.LblGCode.Location = new System.Drawing.Point(14, 231);
            this.LblGCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblGCode.Name = "LblGCode";
            this.LblGCode.Size = new System.Drawing.Size(168, 26);
            this.LblGCode.TabIndex = 1;
            this.LblGCode.Text = "機械コード保存・編集プログラム";
            this.LblGCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BtnSaveFileName
            // 
            this.BtnSaveFileName.Location = new System.Drawing.Point(626, 257);
            this.BtnSaveFileName.Margin = new System.Windows.Forms.Padding(2);
            this.BtnSaveFileName.Name = "BtnSaveFileName";
            this.BtnSaveFileName.Size = new System.Drawing.Size(70, 26);
            this.BtnSaveFileName.TabIndex = 4;
            this.BtnSaveFileName.Text = "指定";
            this.BtnSaveFileName.UseVisualStyleBackColor = true;
            this.BtnSaveFileName.Click += new System.EventHandler(this.BtnSaveFileName_Click);
            // 
            // LblSaveFileNote
            // 
            this.LblSaveFileNote.AutoSize = true;
            this.LblSaveFileNote.Location = new System.Drawing.Point(38, 284);
            this.LblSaveFileNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSaveFileNote.Name = "LblSaveFileNote";
            this.LblSaveFileNote.Size = new System.Drawing.Size(610, 15);
            this.LblSaveFileNote.TabIndex = 5;
            this.LblSaveFileNote.Text = "<3dm>=3dmファイルのフォルダと同じ位置、ファイル名のみ指定した場合のパスはデスクトップ。全く指定しない場合は都度選択。";
            // 
            // BtnExecFileName
            // 
            this.BtnExecFileName.Location = new System.Drawing.Point(626, 309);
            this.BtnExecFileName.Margin = new System.Windows.Forms.Padding(2);
            this.BtnExecFileName.Name = "BtnExecFileName";
            this.BtnExecFileName.Size = new System.Drawing.Size(70, 26);
            this.BtnExecFileName.TabIndex = 8;
            this.BtnExecFileName.Text = "指定";
            this.BtnExecFileName.UseVisualStyleBackColor = true;
            this.BtnExecFileName.Click += new System.EventHandler(this.BtnExecFileName_Click);
            // 
            // LblPostCode_ExecFileName
            // 
            this.LblPostCode_ExecFileName.Location = new System.Drawing.Point(77, 314);
            this.LblPostCode_ExecFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblPostCode_ExecFileName.Name = "LblPostCode_ExecFileName";
            this.LblPostCode_ExecFileName.Size = new System.Drawing.Size(89, 15);
            this.LblPostCode_ExecFileName.TabIndex = 6;
            this.LblPostCode_ExecFileName.Text = "実行ファイル名";
            this.LblPostCode_ExecFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtPostCode_ExecFileName
            // 
            this.TxtPostCode_ExecFileName.Location = new System.Drawing.Point(172, 311);
            this.TxtPostCode_ExecFileName.Margin = new System.Windows.Forms.Padding(2);
            this.TxtPostCode_ExecFileName.Name = "TxtPostCode_ExecFileName";
            this.TxtPostCode_ExecFileName.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtPostCode_ExecFileName.Size = new System.Drawing.Size(450, 23);
            this.TxtPostCode_ExecFileName.TabIndex = 7;
            // 
            // TxtPostCode_SaveFileName
            // 
            this.TxtPostCode_SaveFileName.Location = new System.Drawing.Point(172, 259);
            this.TxtPostCode_SaveFileName.Margin = new System.Windows.Forms.Padding(2);
            this.TxtPostCode_SaveFileName.Name = "TxtPostCode_SaveFileName";
            this.TxtPostCode_SaveFileName.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtPostCode_SaveFileName.Size = new System.Drawing.Size(450, 23);
            this.TxtPostCode_SaveFileName.TabIndex = 3;
            // 
            // LblPostCode_SaveFileName
            // 
            this.LblPostCode_SaveFileName.Location = new System.Drawing.Point(77, 262);
            this.LblPostCode_SaveFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblPostCode_SaveFileName.Name = "LblPostCode_SaveFileName";
            this.LblPostCode_SaveFileName.Size = new System.Drawing.Size(89, 15);
            this.LblPostCode_SaveFileName.TabIndex = 2;
            this.LblPostCode_SaveFileName.Text = "保存ファイル名";
            this.LblPostCode_SaveFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // GrpGCodeOutput
            // 
            this.GrpGCodeOutput.Controls.Add(this.ChkGCodeOutput_SemicolonToNewline);
            this.GrpGCodeOutput.Controls.Add(this.LblGCodeOutput_OutputCharSet);
            this.GrpGCodeOutput.Controls.Add(this.RbtnGCodeOutput_CharSetClassic);
            this.GrpGCodeOutput.Controls.Add(this.RbtnGCodeOutput_CharSetSjis);
            this.GrpGCodeOutput.Controls.Add(this.RbtnGCodeOutput_CharSetUtf8);
            this.GrpGCodeOutput.Controls.Add(this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun);
            this.GrpGCodeOutput.Location = new System.Drawing.Point(12, 12);
            this.GrpGCodeOutput.Name = "GrpGCodeOutput";
            this.GrpGCodeOutput.Size = new System.Drawing.Size(300, 195);
            this.GrpGCodeOutput.TabIndex = 0;
            this.GrpGCodeOutput.TabStop = false;
            this.GrpGCodeOutput.Text = "機械(Gコード)出力オプション";
            // 
            // ChkGCodeOutput_SemicolonToNewline
            // 
            this.ChkGCodeOutput_SemicolonToNewline.AutoSize = true;
            this.ChkGCodeOutput_SemicolonToNewline.Location = new System.Drawing.Point(12, 28);
            this.ChkGCodeOutput_SemicolonToNewline.Name = "ChkGCodeOutput_SemicolonToNewline";
            this.ChkGCodeOutput_SemicolonToNewline.Size = new System.Drawing.Size(131, 19);
            this.ChkGCodeOutput_SemicolonToNewline.TabIndex = 0;
            this.ChkGCodeOutput_SemicolonToNewline.Text = "「;」を改行コードに変換";
            this.ChkGCodeOutput_SemicolonToNewline.UseVisualStyleBackColor = true;
            // 
            // LblGCodeOutput_OutputCharSet
            // 
            this.LblGCodeOutput_OutputCharSet.AutoSize = true;
            this.LblGCodeOutput_OutputCharSet.Location = new System.Drawing.Point(12, 60);
            this.LblGCodeOutput_OutputCharSet.Name = "LblGCodeOutput_OutputCharSet";
            this.LblGCodeOutput_OutputCharSet.Size = new System.Drawing.Size(79, 15);
            this.LblGCodeOutput_OutputCharSet.TabIndex = 1;
            this.LblGCodeOutput_OutputCharSet.Text = "出力文字コード";
            // 
            // RbtnGCodeOutput_CharSetClassic
            // 
            this.RbtnGCodeOutput_CharSetClassic.AutoSize = true;
            this.RbtnGCodeOutput_CharSetClassic.Location = new System.Drawing.Point(24, 82);
            this.RbtnGCodeOutput_CharSetClassic.Name = "RbtnGCodeOutput_CharSetClassic";
            this.RbtnGCodeOutput_CharSetClassic.Size = new System.Drawing.Size(117, 19);
            this.RbtnGCodeOutput_CharSetClassic.TabIndex = 2;
            this.RbtnGCodeOutput_CharSetClassic.Text = "CLASSIC (FANUC)";
            this.RbtnGCodeOutput_CharSetClassic.UseVisualStyleBackColor = true;
            // 
            // RbtnGCodeOutput_CharSetSjis
            // 
            this.RbtnGCodeOutput_CharSetSjis.AutoSize = true;
            this.RbtnGCodeOutput_CharSetSjis.Location = new System.Drawing.Point(24, 107);
            this.RbtnGCodeOutput_CharSetSjis.Name = "RbtnGCodeOutput_CharSetSjis";
            this.RbtnGCodeOutput_CharSetSjis.Size = new System.Drawing.Size(100, 19);
            this.RbtnGCodeOutput_CharSetSjis.TabIndex = 3;
            this.RbtnGCodeOutput_CharSetSjis.Text = "SJIS (MELDAS)";
            this.RbtnGCodeOutput_CharSetSjis.UseVisualStyleBackColor = true;
            // 
            // RbtnGCodeOutput_CharSetUtf8
            // 
            this.RbtnGCodeOutput_CharSetUtf8.AutoSize = true;
            this.RbtnGCodeOutput_CharSetUtf8.Checked = true;
            this.RbtnGCodeOutput_CharSetUtf8.Location = new System.Drawing.Point(24, 132);
            this.RbtnGCodeOutput_CharSetUtf8.Name = "RbtnGCodeOutput_CharSetUtf8";
            this.RbtnGCodeOutput_CharSetUtf8.Size = new System.Drawing.Size(118, 19);
            this.RbtnGCodeOutput_CharSetUtf8.TabIndex = 4;
            this.RbtnGCodeOutput_CharSetUtf8.TabStop = true;
            this.RbtnGCodeOutput_CharSetUtf8.Text = "UTF-8 (LinuxCNC)";
            this.RbtnGCodeOutput_CharSetUtf8.UseVisualStyleBackColor = true;
            // 
            // ChkGCodeOutput_CanChangeWorkOffsetDuringRun
            // 
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.AutoSize = true;
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.Location = new System.Drawing.Point(12, 164);
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.Name = "ChkGCodeOutput_CanChangeWorkOffsetDuringRun";
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.Size = new System.Drawing.Size(178, 19);
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.TabIndex = 5;
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.Text = "実行中にワーク座標を変更可能";
            this.ChkGCodeOutput_CanChangeWorkOffsetDuringRun.UseVisualStyleBackColor = true;
            // 
            // TabPagePrecision
            // 
            this.TabPagePrecision.Controls.Add(this.GrpArcSlowdown);
            this.TabPagePrecision.Controls.Add(this.LblPreci_ArcPrec);
            this.TabPagePrecision.Controls.Add(this.TxtPreci_ArcPrec);
            this.TabPagePrecision.Location = new System.Drawing.Point(4, 24);
            this.TabPagePrecision.Name = "TabPagePrecision";
            this.TabPagePrecision.Size = new System.Drawing.Size(745, 580);
            this.TabPagePrecision.TabIndex = 4;
            this.TabPagePrecision.Text = "精度・R減速";
            this.TabPagePrecision.UseVisualStyleBackColor = true;
            // 
            // GrpArcSlowdown
            // 
            this.GrpArcSlowdown.Controls.Add(this.ChkPreci_ArcSlowdown_Enabled);
            this.GrpArcSlowdown.Controls.Add(this.LblArcSlowR1);
            this.GrpArcSlowdown.Controls.Add(this.TxtPreci_ArcSlowdown_R1);
            this.GrpArcSlowdown.Controls.Add(this.LblArcSlowR2);
            this.GrpArcSlowdown.Controls.Add(this.TxtPreci_ArcSlowdown_R2);
            this.GrpArcSlowdown.Controls.Add(this.LblArcSlowPercent);
            this.GrpArcSlowdown.Controls.Add(this.TxtPreci_ArcSlowdown_SlowdownPercent);
            this.GrpArcSlowdown.Controls.Add(this.LblArcSlowCornerAngle);
            this.GrpArcSlowdown.Controls.Add(this.TxtPreci_ArcSlowdown_CornerAngleDeg);
            this.GrpArcSlowdown.Controls.Add(this.LblArcSlowSplitLen);
            this.GrpArcSlowdown.Controls.Add(this.TxtPreci_ArcSlowdown_SplitLength);
            this.GrpArcSlowdown.Location = new System.Drawing.Point(19, 77);
            this.GrpArcSlowdown.Name = "GrpArcSlowdown";
            this.GrpArcSlowdown.Size = new System.Drawing.Size(248, 348);
            this.GrpArcSlowdown.TabIndex = 2;
            this.GrpArcSlowdown.TabStop = false;
            this.GrpArcSlowdown.Text = "加工半径による送り速度調整";
            // 
            // ChkPreci_ArcSlowdown_Enabled
            // 
            this.ChkPreci_ArcSlowdown_Enabled.AutoSize = true;
            this.ChkPreci_ArcSlowdown_Enabled.Location = new System.Drawing.Point(12, 22);
            this.ChkPreci_ArcSlowdown_Enabled.Name = "ChkPreci_ArcSlowdown_Enabled";
            this.ChkPreci_ArcSlowdown_Enabled.Size = new System.Drawing.Size(78, 19);
            this.ChkPreci_ArcSlowdown_Enabled.TabIndex = 0;
            this.ChkPreci_ArcSlowdown_Enabled.Text = "有効にする";
            this.ChkPreci_ArcSlowdown_Enabled.UseVisualStyleBackColor = true;
            // 
            // LblArcSlowR1
            // 
            this.LblArcSlowR1.AutoSize = true;
            this.LblArcSlowR1.Location = new System.Drawing.Point(12, 101);
            this.LblArcSlowR1.Name = "LblArcSlowR1";
            this.LblArcSlowR1.Size = new System.Drawing.Size(99, 15);
            this.LblArcSlowR1.TabIndex = 3;
            this.LblArcSlowR1.Text = "減速開始 R1(mm)";
            // 
            // TxtPreci_ArcSlowdown_R1
            // 
            this.TxtPreci_ArcSlowdown_R1.Location = new System.Drawing.Point(117, 98);
            this.TxtPreci_ArcSlowdown_R1.Name = "TxtPreci_ArcSlowdown_R1";
            this.TxtPreci_ArcSlowdown_R1.Size = new System.Drawing.Size(60, 23);
            this.TxtPreci_ArcSlowdown_R1.TabIndex = 4;
            this.TxtPreci_ArcSlowdown_R1.Text = "200.000";
            this.TxtPreci_ArcSlowdown_R1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblArcSlowR2
            // 
            this.LblArcSlowR2.AutoSize = true;
            this.LblArcSlowR2.Location = new System.Drawing.Point(12, 134);
            this.LblArcSlowR2.Name = "LblArcSlowR2";
            this.LblArcSlowR2.Size = new System.Drawing.Size(99, 15);
            this.LblArcSlowR2.TabIndex = 5;
            this.LblArcSlowR2.Text = "減速完了 R2(mm)";
            // 
            // TxtPreci_ArcSlowdown_R2
            // 
            this.TxtPreci_ArcSlowdown_R2.Location = new System.Drawing.Point(117, 131);
            this.TxtPreci_ArcSlowdown_R2.Name = "TxtPreci_ArcSlowdown_R2";
            this.TxtPreci_ArcSlowdown_R2.Size = new System.Drawing.Size(60, 23);
            this.TxtPreci_ArcSlowdown_R2.TabIndex = 6;
            this.TxtPreci_ArcSlowdown_R2.Text = "50.000";
            this.TxtPreci_ArcSlowdown_R2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblArcSlowPercent
            // 
            this.LblArcSlowPercent.AutoSize = true;
            this.LblArcSlowPercent.Location = new System.Drawing.Point(6, 61);
            this.LblArcSlowPercent.Name = "LblArcSlowPercent";
            this.LblArcSlowPercent.Size = new System.Drawing.Size(61, 15);
            this.LblArcSlowPercent.TabIndex = 1;
            this.LblArcSlowPercent.Text = "減速率(%)";
            // 
            // TxtPreci_ArcSlowdown_SlowdownPercent
            // 
            this.TxtPreci_ArcSlowdown_SlowdownPercent.Location = new System.Drawing.Point(84, 58);
            this.TxtPreci_ArcSlowdown_SlowdownPercent.Name = "TxtPreci_ArcSlowdown_SlowdownPercent";
            this.TxtPreci_ArcSlowdown_SlowdownPercent.Size = new System.Drawing.Size(60, 23);
            this.TxtPreci_ArcSlowdown_SlowdownPercent.TabIndex = 2;
            this.TxtPreci_ArcSlowdown_SlowdownPercent.Text = "30.000";
            this.TxtPreci_ArcSlowdown_SlowdownPercent.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblArcSlowCornerAngle
            // 
            this.LblArcSlowCornerAngle.AutoSize = true;
            this.LblArcSlowCornerAngle.Location = new System.Drawing.Point(15, 174);
            this.LblArcSlowCornerAngle.Name = "LblArcSlowCornerAngle";
            this.LblArcSlowCornerAngle.Size = new System.Drawing.Size(96, 15);
            this.LblArcSlowCornerAngle.TabIndex = 7;
            this.LblArcSlowCornerAngle.Text = "減速コーナー角(度)";
            // 
            // TxtPreci_ArcSlowdown_CornerAngleDeg
            // 
            this.TxtPreci_ArcSlowdown_CornerAngleDeg.Location = new System.Drawing.Point(124, 171);
            this.TxtPreci_ArcSlowdown_CornerAngleDeg.Name = "TxtPreci_ArcSlowdown_CornerAngleDeg";
            this.TxtPreci_ArcSlowdown_CornerAngleDeg.Size = new System.Drawing.Size(60, 23);
            this.TxtPreci_ArcSlowdown_CornerAngleDeg.TabIndex = 8;
            this.TxtPreci_ArcSlowdown_CornerAngleDeg.Text = "30.000";
            this.TxtPreci_ArcSlowdown_CornerAngleDeg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblArcSlowSplitLen
            // 
            this.LblArcSlowSplitLen.AutoSize = true;
            this.LblArcSlowSplitLen.Location = new System.Drawing.Point(15, 204);
            this.LblArcSlowSplitLen.Name = "LblArcSlowSplitLen";
            this.LblArcSlowSplitLen.Size = new System.Drawing.Size(101, 15);
            this.LblArcSlowSplitLen.TabIndex = 9;
            this.LblArcSlowSplitLen.Text = "減速分割長L(mm)";
            // 
            // TxtPreci_ArcSlowdown_SplitLength
            // 
            this.TxtPreci_ArcSlowdown_SplitLength.Location = new System.Drawing.Point(124, 201);
            this.TxtPreci_ArcSlowdown_SplitLength.Name = "TxtPreci_ArcSlowdown_SplitLength";
            this.TxtPreci_ArcSlowdown_SplitLength.Size = new System.Drawing.Size(60, 23);
            this.TxtPreci_ArcSlowdown_SplitLength.TabIndex = 10;
            this.TxtPreci_ArcSlowdown_SplitLength.Text = "50.000";
            this.TxtPreci_ArcSlowdown_SplitLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblPreci_ArcPrec
            // 
            this.LblPreci_ArcPrec.AutoSize = true;
            this.LblPreci_ArcPrec.BackColor = System.Drawing.Color.Transparent;
            this.LblPreci_ArcPrec.Location = new System.Drawing.Point(19, 30);
            this.LblPreci_ArcPrec.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblPreci_ArcPrec.Name = "LblPreci_ArcPrec";
            this.LblPreci_ArcPrec.Size = new System.Drawing.Size(79, 15);
            this.LblPreci_ArcPrec.TabIndex = 0;
            this.LblPreci_ArcPrec.Text = "円弧変換精度";
            // 
            // TxtPreci_ArcPrec
            // 
            this.TxtPreci_ArcPrec.Location = new System.Drawing.Point(109, 27);
            this.TxtPreci_ArcPrec.Margin = new System.Windows.Forms.Padding(2);
            this.TxtPreci_ArcPrec.Name = "TxtPreci_ArcPrec";
            this.TxtPreci_ArcPrec.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtPreci_ArcPrec.Size = new System.Drawing.Size(71, 23);
            this.TxtPreci_ArcPrec.TabIndex = 1;
            this.TxtPreci_ArcPrec.Text = "0.000";
            this.TxtPreci_ArcPrec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // TabPageRotation
            // 
            this.TabPageRotation.Controls.Add(this.GrpRotary);
            this.TabPageRotation.Location = new System.Drawing.Point(4, 24);
            this.TabPageRotation.Name = "TabPageRotation";
            this.TabPageRotation.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageRotation.Size = new System.Drawing.Size(745, 580);
            this.TabPageRotation.TabIndex = 2;
            this.TabPageRotation.Text = "回転軸";
            this.TabPageRotation.UseVisualStyleBackColor = true;
            // 
            // GrpRotary
            // 
            this.GrpRotary.Controls.Add(this.ChkRotary_ToolTipControl);
            this.GrpRotary.Controls.Add(this.LblOver4Axis);
            this.GrpRotary.Controls.Add(this.LblRotary_ToolTipControl_MaxFeed);
            this.GrpRotary.Controls.Add(this.TxtRotary_Retract_ApproachZAddToRecover);
            this.GrpRotary.Controls.Add(this.TxtRotary_ToolTipControl_MaxFeed);
            this.GrpRotary.Controls.Add(this.LblRecoverAddZ);
            this.GrpRotary.Controls.Add(this.LblOver5Axis);
            this.GrpRotary.Controls.Add(this.TxtRotary_SubDivide_MaxDepth);
            this.GrpRotary.Controls.Add(this.LblRetract);
            this.GrpRotary.Controls.Add(this.ChkRotary_FixFirstAnyC);
            this.GrpRotary.Controls.Add(this.LblSubdivide);
            this.GrpRotary.Controls.Add(this.LblRotary_SubDivide_MaxDepth);
            this.GrpRotary.Controls.Add(this.LblRotary_SubDivide_MaxRotDeg);
            this.GrpRotary.Controls.Add(this.LblRetractDeg);
            this.GrpRotary.Controls.Add(this.TxtRotary_Retract_DetectDeg);
            this.GrpRotary.Controls.Add(this.TxtRotary_SubDivide_MaxRotDeg);
            this.GrpRotary.Location = new System.Drawing.Point(20, 22);
            this.GrpRotary.Name = "GrpRotary";
            this.GrpRotary.Size = new System.Drawing.Size(292, 398);
            this.GrpRotary.TabIndex = 3;
            this.GrpRotary.TabStop = false;
            this.GrpRotary.Text = "回転軸";
            // 
            // ChkRotary_ToolTipControl
            // 
            this.ChkRotary_ToolTipControl.AutoSize = true;
            this.ChkRotary_ToolTipControl.Location = new System.Drawing.Point(6, 22);
            this.ChkRotary_ToolTipControl.Name = "ChkRotary_ToolTipControl";
            this.ChkRotary_ToolTipControl.Size = new System.Drawing.Size(110, 19);
            this.ChkRotary_ToolTipControl.TabIndex = 0;
            this.ChkRotary_ToolTipControl.Text = "先端点速度制御";
            this.ChkRotary_ToolTipControl.UseVisualStyleBackColor = true;
            // 
            // LblOver4Axis
            // 
            this.LblOver4Axis.BackColor = System.Drawing.Color.Transparent;
            this.LblOver4Axis.Location = new System.Drawing.Point(5, 97);
            this.LblOver4Axis.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblOver4Axis.Name = "LblOver4Axis";
            this.LblOver4Axis.Size = new System.Drawing.Size(109, 15);
            this.LblOver4Axis.TabIndex = 3;
            this.LblOver4Axis.Text = "4軸以上";
            this.LblOver4Axis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LblRotary_ToolTipControl_MaxFeed
            // 
            this.LblRotary_ToolTipControl_MaxFeed.BackColor = System.Drawing.Color.Transparent;
            this.LblRotary_ToolTipControl_MaxFeed.Location = new System.Drawing.Point(21, 44);
            this.LblRotary_ToolTipControl_MaxFeed.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblRotary_ToolTipControl_MaxFeed.Name = "LblRotary_ToolTipControl_MaxFeed";
            this.LblRotary_ToolTipControl_MaxFeed.Size = new System.Drawing.Size(151, 20);
            this.LblRotary_ToolTipControl_MaxFeed.TabIndex = 1;
            this.LblRotary_ToolTipControl_MaxFeed.Text = "最大出力速度 F";
            this.LblRotary_ToolTipControl_MaxFeed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtRotary_Retract_ApproachZAddToRecover
            // 
            this.TxtRotary_Retract_ApproachZAddToRecover.Location = new System.Drawing.Point(189, 175);
            this.TxtRotary_Retract_ApproachZAddToRecover.Margin = new System.Windows.Forms.Padding(2);
            this.TxtRotary_Retract_ApproachZAddToRecover.Name = "TxtRotary_Retract_ApproachZAddToRecover";
            this.TxtRotary_Retract_ApproachZAddToRecover.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtRotary_Retract_ApproachZAddToRecover.Size = new System.Drawing.Size(71, 23);
            this.TxtRotary_Retract_ApproachZAddToRecover.TabIndex = 8;
            this.TxtRotary_Retract_ApproachZAddToRecover.Text = "0.000";
            this.TxtRotary_Retract_ApproachZAddToRecover.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // TxtRotary_ToolTipControl_MaxFeed
            // 
            this.TxtRotary_ToolTipControl_MaxFeed.Location = new System.Drawing.Point(176, 41);
            this.TxtRotary_ToolTipControl_MaxFeed.Margin = new System.Windows.Forms.Padding(2);
            this.TxtRotary_ToolTipControl_MaxFeed.Name = "TxtRotary_ToolTipControl_MaxFeed";
            this.TxtRotary_ToolTipControl_MaxFeed.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtRotary_ToolTipControl_MaxFeed.Size = new System.Drawing.Size(71, 23);
            this.TxtRotary_ToolTipControl_MaxFeed.TabIndex = 2;
            this.TxtRotary_ToolTipControl_MaxFeed.Text = "8000";
            this.TxtRotary_ToolTipControl_MaxFeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblRecoverAddZ
            // 
            this.LblRecoverAddZ.BackColor = System.Drawing.Color.Transparent;
            this.LblRecoverAddZ.Location = new System.Drawing.Point(76, 178);
            this.LblRecoverAddZ.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblRecoverAddZ.Name = "LblRecoverAddZ";
            this.LblRecoverAddZ.Size = new System.Drawing.Size(109, 15);
            this.LblRecoverAddZ.TabIndex = 7;
            this.LblRecoverAddZ.Text = "リトラクト復帰Z加算";
            this.LblRecoverAddZ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblOver5Axis
            // 
            this.LblOver5Axis.BackColor = System.Drawing.Color.Transparent;
            this.LblOver5Axis.Location = new System.Drawing.Point(5, 254);
            this.LblOver5Axis.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblOver5Axis.Name = "LblOver5Axis";
            this.LblOver5Axis.Size = new System.Drawing.Size(109, 15);
            this.LblOver5Axis.TabIndex = 10;
            this.LblOver5Axis.Text = "5軸以上";
            this.LblOver5Axis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TxtRotary_SubDivide_MaxDepth
            // 
            this.TxtRotary_SubDivide_MaxDepth.Location = new System.Drawing.Point(177, 342);
            this.TxtRotary_SubDivide_MaxDepth.Margin = new System.Windows.Forms.Padding(2);
            this.TxtRotary_SubDivide_MaxDepth.Name = "TxtRotary_SubDivide_MaxDepth";
            this.TxtRotary_SubDivide_MaxDepth.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtRotary_SubDivide_MaxDepth.Size = new System.Drawing.Size(71, 23);
            this.TxtRotary_SubDivide_MaxDepth.TabIndex = 15;
            this.TxtRotary_SubDivide_MaxDepth.Text = "0.000";
            this.TxtRotary_SubDivide_MaxDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LblRetract
            // 
            this.LblRetract.AutoSize = true;
            this.LblRetract.BackColor = System.Drawing.Color.Transparent;
            this.LblRetract.Location = new System.Drawing.Point(22, 124);
            this.LblRetract.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblRetract.Name = "LblRetract";
            this.LblRetract.Size = new System.Drawing.Size(48, 15);
            this.LblRetract.TabIndex = 4;
            this.LblRetract.Text = "リトラクト";
            // 
            // ChkRotary_FixFirstAnyC
            // 
            this.ChkRotary_FixFirstAnyC.AutoSize = true;
            this.ChkRotary_FixFirstAnyC.Location = new System.Drawing.Point(34, 284);
            this.ChkRotary_FixFirstAnyC.Name = "ChkRotary_FixFirstAnyC";
            this.ChkRotary_FixFirstAnyC.Size = new System.Drawing.Size(148, 19);
            this.ChkRotary_FixFirstAnyC.TabIndex = 11;
            this.ChkRotary_FixFirstAnyC.Text = "C軸の任意位置を逆修正";
            this.ChkRotary_FixFirstAnyC.UseVisualStyleBackColor = true;
            // 
            // LblSubdivide
            // 
            this.LblSubdivide.AutoSize = true;
            this.LblSubdivide.BackColor = System.Drawing.Color.Transparent;
            this.LblSubdivide.Location = new System.Drawing.Point(87, 205);
            this.LblSubdivide.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSubdivide.Name = "LblSubdivide";
            this.LblSubdivide.Size = new System.Drawing.Size(43, 15);
            this.LblSubdivide.TabIndex = 9;
            this.LblSubdivide.Text = "細分割";
            // 
            // LblRotary_SubDivide_MaxDepth
            // 
            this.LblRotary_SubDivide_MaxDepth.BackColor = System.Drawing.Color.Transparent;
            this.LblRotary_SubDivide_MaxDepth.Location = new System.Drawing.Point(22, 342);
            this.LblRotary_SubDivide_MaxDepth.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblRotary_SubDivide_MaxDepth.Name = "LblRotary_SubDivide_MaxDepth";
            this.LblRotary_SubDivide_MaxDepth.Size = new System.Drawing.Size(151, 20);
            this.LblRotary_SubDivide_MaxDepth.TabIndex = 14;
            this.LblRotary_SubDivide_MaxDepth.Text = "細分割　最大深さ";
            this.LblRotary_SubDivide_MaxDepth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblRotary_SubDivide_MaxRotDeg
            // 
            this.LblRotary_SubDivide_MaxRotDeg.BackColor = System.Drawing.Color.Transparent;
            this.LblRotary_SubDivide_MaxRotDeg.Location = new System.Drawing.Point(22, 317);
            this.LblRotary_SubDivide_MaxRotDeg.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblRotary_SubDivide_MaxRotDeg.Name = "LblRotary_SubDivide_MaxRotDeg";
            this.LblRotary_SubDivide_MaxRotDeg.Size = new System.Drawing.Size(151, 20);
            this.LblRotary_SubDivide_MaxRotDeg.TabIndex = 12;
            this.LblRotary_SubDivide_MaxRotDeg.Text = "細分割 回転角 (Deg)";
            this.LblRotary_SubDivide_MaxRotDeg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblRetractDeg
            // 
            this.LblRetractDeg.BackColor = System.Drawing.Color.Transparent;
            this.LblRetractDeg.Location = new System.Drawing.Point(34, 147);
            this.LblRetractDeg.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblRetractDeg.Name = "LblRetractDeg";
            this.LblRetractDeg.Size = new System.Drawing.Size(151, 20);
            this.LblRetractDeg.TabIndex = 5;
            this.LblRetractDeg.Text = "リトラクト検出( Deg )";
            this.LblRetractDeg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtRotary_Retract_DetectDeg
            // 
            this.TxtRotary_Retract_DetectDeg.Location = new System.Drawing.Point(189, 147);
            this.TxtRotary_Retract_DetectDeg.Margin = new System.Windows.Forms.Padding(2);
            this.TxtRotary_Retract_DetectDeg.Name = "TxtRotary_Retract_DetectDeg";
            this.TxtRotary_Retract_DetectDeg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtRotary_Retract_DetectDeg.Size = new System.Drawing.Size(71, 23);
            this.TxtRotary_Retract_DetectDeg.TabIndex = 6;
            this.TxtRotary_Retract_DetectDeg.Text = "0.000";
            this.TxtRotary_Retract_DetectDeg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // TxtRotary_SubDivide_MaxRotDeg
            // 
            this.TxtRotary_SubDivide_MaxRotDeg.Location = new System.Drawing.Point(177, 317);
            this.TxtRotary_SubDivide_MaxRotDeg.Margin = new System.Windows.Forms.Padding(2);
            this.TxtRotary_SubDivide_MaxRotDeg.Name = "TxtRotary_SubDivide_MaxRotDeg";
            this.TxtRotary_SubDivide_MaxRotDeg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtRotary_SubDivide_MaxRotDeg.Size = new System.Drawing.Size(71, 23);
            this.TxtRotary_SubDivide_MaxRotDeg.TabIndex = 13;
            this.TxtRotary_SubDivide_MaxRotDeg.Text = "0.000";
            this.TxtRotary_SubDivide_MaxRotDeg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // TabPageGSim
            // 
            this.TabPageGSim.Controls.Add(this.tabControl1);
            this.TabPageGSim.Location = new System.Drawing.Point(4, 24);
            this.TabPageGSim.Name = "TabPageGSim";
            this.TabPageGSim.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageGSim.Size = new System.Drawing.Size(745, 580);
            this.TabPageGSim.TabIndex = 3;
            this.TabPageGSim.Text = "シミュレーション";
            this.TabPageGSim.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.TpSimBasic);
            this.tabControl1.Controls.Add(this.TpSimTable);
            this.tabControl1.Controls.Add(this.TpToolH);
            this.tabControl1.Controls.Add(this.TpWorkSystem);
            this.tabControl1.Location = new System.Drawing.Point(6, 6);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(734, 556);
            this.tabControl1.TabIndex = 0;
            // 
            // TpSimBasic
            // 
            this.TpSimBasic.Controls.Add(this.PnlEdit3);
            this.TpSimBasic.Location = new System.Drawing.Point(4, 24);
            this.TpSimBasic.Name = "TpSimBasic";
            this.TpSimBasic.Padding = new System.Windows.Forms.Padding(3);
            this.TpSimBasic.Size = new System.Drawing.Size(726, 528);
            this.TpSimBasic.TabIndex = 0;
            this.TpSimBasic.Text = "シミュレーション設定";
            this.TpSimBasic.UseVisualStyleBackColor = true;
            // 
            // PnlEdit3
            // 
            this.PnlEdit3.AutoScroll = true;
            this.PnlEdit3.Controls.Add(this.label1);
            this.PnlEdit3.Controls.Add(this.ChkSimBasic_AcceptUnknownCode);
            this.PnlEdit3.Controls.Add(this.LblATCPosNote);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_ATCPos);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_ATCPos);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_SimPreModalCode);
            this.PnlEdit3.Controls.Add(this.LblSimPreModal);
            this.PnlEdit3.Controls.Add(this.BtnMachineSimFile);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_SimFileName_Machine);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_SimFileName_Machine);
            this.PnlEdit3.Controls.Add(this.BtnToolSimFile);
            this.PnlEdit3.Controls.Add(this.LblToolSimFile);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_SimFileName_Tool);
            this.PnlEdit3.Controls.Add(this.BtnSimTemplateFile);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_SimTemplateFileName);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_SimTemplateFileName);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_G00Feed);
            this.PnlEdit3.Controls.Add(this.LblInitialPosNote);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_G00Feed);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_InitialPos);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_InitialPos);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_ATCCode);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_ATCCode);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_APCCode);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_APCCode);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_LimitPlus);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_LimitPlus);
            this.PnlEdit3.Controls.Add(this.LblSimBasic_LimitMinus);
            this.PnlEdit3.Controls.Add(this.TxtSimBasic_LimitMinus);
            this.PnlEdit3.Location = new System.Drawing.Point(54, 16);
            this.PnlEdit3.Name = "PnlEdit3";
            this.PnlEdit3.Size = new System.Drawing.Size(590, 506);
            this.PnlEdit3.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(108, 339);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(210, 15);
            this.label1.TabIndex = 23;
            this.label1.Text = "未入力の場合はM06T<ツール番号> 形式";
            // 
            // ChkSimBasic_AcceptUnknownCode
            // 
            this.ChkSimBasic_AcceptUnknownCode.AutoSize = true;
            this.ChkSimBasic_AcceptUnknownCode.Location = new System.Drawing.Point(108, 99);
            this.ChkSimBasic_AcceptUnknownCode.Name = "ChkSimBasic_AcceptUnknownCode";
            this.ChkSimBasic_AcceptUnknownCode.Size = new System.Drawing.Size(229, 19);
            this.ChkSimBasic_AcceptUnknownCode.TabIndex = 9;
            this.ChkSimBasic_AcceptUnknownCode.Text = "機械にサポートされない指令をエラーにしない";
            this.ChkSimBasic_AcceptUnknownCode.UseVisualStyleBackColor = true;
            // 
            // LblATCPosNote
            // 
            this.LblATCPosNote.AutoSize = true;
            this.LblATCPosNote.Location = new System.Drawing.Point(108, 393);
            this.LblATCPosNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblATCPosNote.Name = "LblATCPosNote";
            this.LblATCPosNote.Size = new System.Drawing.Size(383, 15);
            this.LblATCPosNote.TabIndex = 26;
            this.LblATCPosNote.Text = "未入力の場合はアニメーションなし/X,Y,Z,A,B,C,U,V,W 形式(指定ないものは0）";
            // 
            // TxtSimBasic_ATCPos
            // 
            this.TxtSimBasic_ATCPos.Location = new System.Drawing.Point(108, 368);
            this.TxtSimBasic_ATCPos.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_ATCPos.Name = "TxtSimBasic_ATCPos";
            this.TxtSimBasic_ATCPos.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtSimBasic_ATCPos.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_ATCPos.TabIndex = 25;
            this.TxtSimBasic_ATCPos.Text = "200,150,200";
            // 
            // LblSimBasic_ATCPos
            // 
            this.LblSimBasic_ATCPos.Location = new System.Drawing.Point(10, 368);
            this.LblSimBasic_ATCPos.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_ATCPos.Name = "LblSimBasic_ATCPos";
            this.LblSimBasic_ATCPos.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_ATCPos.TabIndex = 24;
            this.LblSimBasic_ATCPos.Text = "ATC交換位置";
            this.LblSimBasic_ATCPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_SimPreModalCode
            // 
            this.TxtSimBasic_SimPreModalCode.Location = new System.Drawing.Point(108, 123);
            this.TxtSimBasic_SimPreModalCode.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_SimPreModalCode.Name = "TxtSimBasic_SimPreModalCode";
            this.TxtSimBasic_SimPreModalCode.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_SimPreModalCode.TabIndex = 11;
            // 
            // LblSimPreModal
            // 
            this.LblSimPreModal.Location = new System.Drawing.Point(14, 128);
            this.LblSimPreModal.Name = "LblSimPreModal";
            this.LblSimPreModal.Size = new System.Drawing.Size(86, 18);
            this.LblSimPreModal.TabIndex = 10;
            this.LblSimPreModal.Text = "PreModal";
            this.LblSimPreModal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // BtnMachineSimFile
            // 
            this.BtnMachineSimFile.Location = new System.Drawing.Point(504, 50);
            this.BtnMachineSimFile.Margin = new System.Windows.Forms.Padding(2);
            this.BtnMachineSimFile.Name = "BtnMachineSimFile";
            this.BtnMachineSimFile.Size = new System.Drawing.Size(70, 26);
            this.BtnMachineSimFile.TabIndex = 5;
            this.BtnMachineSimFile.Text = "指定";
            this.BtnMachineSimFile.UseVisualStyleBackColor = true;
            this.BtnMachineSimFile.Click += new System.EventHandler(this.BtnMachineSimFile_Click);
            // 
            // LblSimBasic_SimFileName_Machine
            // 
            this.LblSimBasic_SimFileName_Machine.Location = new System.Drawing.Point(14, 53);
            this.LblSimBasic_SimFileName_Machine.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_SimFileName_Machine.Name = "LblSimBasic_SimFileName_Machine";
            this.LblSimBasic_SimFileName_Machine.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_SimFileName_Machine.TabIndex = 3;
            this.LblSimBasic_SimFileName_Machine.Text = "機械SIMファイル";
            this.LblSimBasic_SimFileName_Machine.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_SimFileName_Machine
            // 
            this.TxtSimBasic_SimFileName_Machine.Location = new System.Drawing.Point(108, 50);
            this.TxtSimBasic_SimFileName_Machine.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_SimFileName_Machine.Name = "TxtSimBasic_SimFileName_Machine";
            this.TxtSimBasic_SimFileName_Machine.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtSimBasic_SimFileName_Machine.Size = new System.Drawing.Size(392, 23);
            this.TxtSimBasic_SimFileName_Machine.TabIndex = 4;
            // 
            // BtnToolSimFile
            // 
            this.BtnToolSimFile.Location = new System.Drawing.Point(504, 76);
            this.BtnToolSimFile.Margin = new System.Windows.Forms.Padding(2);
            this.BtnToolSimFile.Name = "BtnToolSimFile";
            this.BtnToolSimFile.Size = new System.Drawing.Size(70, 26);
            this.BtnToolSimFile.TabIndex = 8;
            this.BtnToolSimFile.Text = "指定";
            this.BtnToolSimFile.UseVisualStyleBackColor = true;
            this.BtnToolSimFile.Click += new System.EventHandler(this.BtnToolSimFile_Click);
            // 
            // LblToolSimFile
            // 
            this.LblToolSimFile.Location = new System.Drawing.Point(14, 79);
            this.LblToolSimFile.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblToolSimFile.Name = "LblToolSimFile";
            this.LblToolSimFile.Size = new System.Drawing.Size(90, 15);
            this.LblToolSimFile.TabIndex = 6;
            this.LblToolSimFile.Text = "工具SIMファイル";
            this.LblToolSimFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_SimFileName_Tool
            // 
            this.TxtSimBasic_SimFileName_Tool.Location = new System.Drawing.Point(108, 76);
            this.TxtSimBasic_SimFileName_Tool.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_SimFileName_Tool.Name = "TxtSimBasic_SimFileName_Tool";
            this.TxtSimBasic_SimFileName_Tool.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtSimBasic_SimFileName_Tool.Size = new System.Drawing.Size(392, 23);
            this.TxtSimBasic_SimFileName_Tool.TabIndex = 7;
            // 
            // BtnSimTemplateFile
            // 
            this.BtnSimTemplateFile.Location = new System.Drawing.Point(504, 24);
            this.BtnSimTemplateFile.Margin = new System.Windows.Forms.Padding(2);
            this.BtnSimTemplateFile.Name = "BtnSimTemplateFile";
            this.BtnSimTemplateFile.Size = new System.Drawing.Size(70, 26);
            this.BtnSimTemplateFile.TabIndex = 2;
            this.BtnSimTemplateFile.Text = "指定";
            this.BtnSimTemplateFile.UseVisualStyleBackColor = true;
            this.BtnSimTemplateFile.Click += new System.EventHandler(this.BtnSimTemplateFile_Click);
            // 
            // LblSimBasic_SimTemplateFileName
            // 
            this.LblSimBasic_SimTemplateFileName.Location = new System.Drawing.Point(14, 27);
            this.LblSimBasic_SimTemplateFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_SimTemplateFileName.Name = "LblSimBasic_SimTemplateFileName";
            this.LblSimBasic_SimTemplateFileName.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_SimTemplateFileName.TabIndex = 0;
            this.LblSimBasic_SimTemplateFileName.Text = "SIMテンプレート";
            this.LblSimBasic_SimTemplateFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_SimTemplateFileName
            // 
            this.TxtSimBasic_SimTemplateFileName.Location = new System.Drawing.Point(108, 24);
            this.TxtSimBasic_SimTemplateFileName.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_SimTemplateFileName.Name = "TxtSimBasic_SimTemplateFileName";
            this.TxtSimBasic_SimTemplateFileName.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtSimBasic_SimTemplateFileName.Size = new System.Drawing.Size(392, 23);
            this.TxtSimBasic_SimTemplateFileName.TabIndex = 1;
            // 
            // LblSimBasic_G00Feed
            // 
            this.LblSimBasic_G00Feed.Location = new System.Drawing.Point(14, 158);
            this.LblSimBasic_G00Feed.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_G00Feed.Name = "LblSimBasic_G00Feed";
            this.LblSimBasic_G00Feed.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_G00Feed.TabIndex = 12;
            this.LblSimBasic_G00Feed.Text = "G00 速度";
            this.LblSimBasic_G00Feed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblInitialPosNote
            // 
            this.LblInitialPosNote.AutoSize = true;
            this.LblInitialPosNote.Location = new System.Drawing.Point(108, 286);
            this.LblInitialPosNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblInitialPosNote.Name = "LblInitialPosNote";
            this.LblInitialPosNote.Size = new System.Drawing.Size(128, 15);
            this.LblInitialPosNote.TabIndex = 20;
            this.LblInitialPosNote.Text = "形式: X,Y,Z,A,B,C,U,V,W";
            // 
            // TxtSimBasic_G00Feed
            // 
            this.TxtSimBasic_G00Feed.Location = new System.Drawing.Point(108, 155);
            this.TxtSimBasic_G00Feed.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_G00Feed.Name = "TxtSimBasic_G00Feed";
            this.TxtSimBasic_G00Feed.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtSimBasic_G00Feed.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_G00Feed.TabIndex = 13;
            this.TxtSimBasic_G00Feed.Text = "4000";
            // 
            // TxtSimBasic_InitialPos
            // 
            this.TxtSimBasic_InitialPos.Location = new System.Drawing.Point(108, 261);
            this.TxtSimBasic_InitialPos.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_InitialPos.Name = "TxtSimBasic_InitialPos";
            this.TxtSimBasic_InitialPos.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TxtSimBasic_InitialPos.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_InitialPos.TabIndex = 19;
            this.TxtSimBasic_InitialPos.Text = "200,150,200";
            // 
            // LblSimBasic_InitialPos
            // 
            this.LblSimBasic_InitialPos.Location = new System.Drawing.Point(10, 261);
            this.LblSimBasic_InitialPos.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_InitialPos.Name = "LblSimBasic_InitialPos";
            this.LblSimBasic_InitialPos.Size = new System.Drawing.Size(90, 13);
            this.LblSimBasic_InitialPos.TabIndex = 18;
            this.LblSimBasic_InitialPos.Text = "SIM初期位置";
            this.LblSimBasic_InitialPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblSimBasic_ATCCode
            // 
            this.LblSimBasic_ATCCode.Location = new System.Drawing.Point(10, 317);
            this.LblSimBasic_ATCCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_ATCCode.Name = "LblSimBasic_ATCCode";
            this.LblSimBasic_ATCCode.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_ATCCode.TabIndex = 21;
            this.LblSimBasic_ATCCode.Text = "ATCコード";
            this.LblSimBasic_ATCCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_ATCCode
            // 
            this.TxtSimBasic_ATCCode.Location = new System.Drawing.Point(108, 314);
            this.TxtSimBasic_ATCCode.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_ATCCode.Name = "TxtSimBasic_ATCCode";
            this.TxtSimBasic_ATCCode.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_ATCCode.TabIndex = 22;
            // 
            // LblSimBasic_APCCode
            // 
            this.LblSimBasic_APCCode.Location = new System.Drawing.Point(10, 422);
            this.LblSimBasic_APCCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_APCCode.Name = "LblSimBasic_APCCode";
            this.LblSimBasic_APCCode.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_APCCode.TabIndex = 27;
            this.LblSimBasic_APCCode.Text = "APCコード";
            this.LblSimBasic_APCCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_APCCode
            // 
            this.TxtSimBasic_APCCode.Location = new System.Drawing.Point(108, 419);
            this.TxtSimBasic_APCCode.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_APCCode.Name = "TxtSimBasic_APCCode";
            this.TxtSimBasic_APCCode.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_APCCode.TabIndex = 28;
            // 
            // LblSimBasic_LimitPlus
            // 
            this.LblSimBasic_LimitPlus.Location = new System.Drawing.Point(10, 191);
            this.LblSimBasic_LimitPlus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_LimitPlus.Name = "LblSimBasic_LimitPlus";
            this.LblSimBasic_LimitPlus.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_LimitPlus.TabIndex = 14;
            this.LblSimBasic_LimitPlus.Text = "制限＋";
            this.LblSimBasic_LimitPlus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_LimitPlus
            // 
            this.TxtSimBasic_LimitPlus.Location = new System.Drawing.Point(108, 188);
            this.TxtSimBasic_LimitPlus.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_LimitPlus.Name = "TxtSimBasic_LimitPlus";
            this.TxtSimBasic_LimitPlus.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_LimitPlus.TabIndex = 15;
            // 
            // LblSimBasic_LimitMinus
            // 
            this.LblSimBasic_LimitMinus.Location = new System.Drawing.Point(10, 223);
            this.LblSimBasic_LimitMinus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LblSimBasic_LimitMinus.Name = "LblSimBasic_LimitMinus";
            this.LblSimBasic_LimitMinus.Size = new System.Drawing.Size(90, 15);
            this.LblSimBasic_LimitMinus.TabIndex = 16;
            this.LblSimBasic_LimitMinus.Text = "制限－";
            this.LblSimBasic_LimitMinus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TxtSimBasic_LimitMinus
            // 
            this.TxtSimBasic_LimitMinus.Location = new System.Drawing.Point(108, 220);
            this.TxtSimBasic_LimitMinus.Margin = new System.Windows.Forms.Padding(2);
            this.TxtSimBasic_LimitMinus.Name = "TxtSimBasic_LimitMinus";
            this.TxtSimBasic_LimitMinus.Size = new System.Drawing.Size(439, 23);
            this.TxtSimBasic_LimitMinus.TabIndex = 17;
            // 
            // TpSimTable
            // 
            this.TpSimTable.Controls.Add(this.DGV_SimTable);
            this.TpSimTable.Location = new System.Drawing.Point(4, 24);
            this.TpSimTable.Name = "TpSimTable";
            this.TpSimTable.Padding = new System.Windows.Forms.Padding(3);
            this.TpSimTable.Size = new System.Drawing.Size(726, 528);
            this.TpSimTable.TabIndex = 1;
            this.TpSimTable.Text = "SimTable";
            this.TpSimTable.UseVisualStyleBackColor = true;
            // 
            // DGV_SimTable
            // 
            this.DGV_SimTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DGV_SimTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.DGV_SimTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DGV_SimTable.DefaultCellStyle = dataGridViewCellStyle2;
            this.DGV_SimTable.Location = new System.Drawing.Point(6, 3);
            this.DGV_SimTable.Name = "DGV_SimTable";
            this.DGV_SimTable.Size = new System.Drawing.Size(714, 516);
            this.DGV_SimTable.TabIndex = 0;
            // 
            // TpToolH
            // 
            this.TpToolH.Controls.Add(this.DGV_ToolLength);
            this.TpToolH.Location = new System.Drawing.Point(4, 24);
            this.TpToolH.Name = "TpToolH";
            this.TpToolH.Padding = new System.Windows.Forms.Padding(3);
            this.TpToolH.Size = new System.Drawing.Size(726, 528);
            this.TpToolH.TabIndex = 2;
            this.TpToolH.Text = "G43 - Tool H";
            this.TpToolH.UseVisualStyleBackColor = true;
            // 
            // DGV_ToolLength
            // 
            this.DGV_ToolLength.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DGV_ToolLength.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.DGV_ToolLength.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DGV_ToolLength.DefaultCellStyle = dataGridViewCellStyle4;
            this.DGV_ToolLength.Location = new System.Drawing.Point(6, 3);
            this.DGV_ToolLength.Name = "DGV_ToolLength";
            this.DGV_ToolLength.Size = new System.Drawing.Size(714, 516);
            this.DGV_ToolLength.TabIndex = 0;
            // 
            // TpWorkSystem
            // 
            this.TpWorkSystem.Controls.Add(this.DGV_WorkSystem);
            this.TpWorkSystem.Location = new System.Drawing.Point(4, 24);
            this.TpWorkSystem.Name = "TpWorkSystem";
            this.TpWorkSystem.Size = new System.Drawing.Size(726, 528);
            this.TpWorkSystem.TabIndex = 3;
            this.TpWorkSystem.Text = "G54 - Work P";
            this.TpWorkSystem.UseVisualStyleBackColor = true;
            // 
            // DGV_WorkSystem
            // 
            this.DGV_WorkSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DGV_WorkSystem.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.DGV_WorkSystem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.DGV_WorkSystem.DefaultCellStyle = dataGridViewCellStyle6;
            this.DGV_WorkSystem.Location = new System.Drawing.Point(6, 6);
            this.DGV_WorkSystem.Name = "DGV_WorkSystem";
            this.DGV_WorkSystem.Size = new System.Drawing.Size(714, 516);
            this.DGV_WorkSystem.TabIndex = 0;
            // 
            // PnlEditBtn
            // 
            this.PnlEditBtn.Controls.Add(this.BtnEditFinish);
            this.PnlEditBtn.Controls.Add(this.BtnEditCancel);
            this.PnlEditBtn.Location = new System.Drawing.Point(588, 7);
            this.PnlEditBtn.Name = "PnlEditBtn";
            this.PnlEditBtn.Size = new System.Drawing.Size(168, 40);
            this.PnlEditBtn.TabIndex = 2;
            // 
            // BtnEditFinish
            // 
            this.BtnEditFinish.Location = new System.Drawing.Point(4, 4);
            this.BtnEditFinish.Name = "BtnEditFinish";
            this.BtnEditFinish.Size = new System.Drawing.Size(80, 32);
            this.BtnEditFinish.TabIndex = 0;
            this.BtnEditFinish.Text = "書込";
            this.BtnEditFinish.UseVisualStyleBackColor = true;
            this.BtnEditFinish.Click += new System.EventHandler(this.BtnEditFinish_Click);
            // 
            // BtnEditCancel
            // 
            this.BtnEditCancel.Location = new System.Drawing.Point(84, 4);
            this.BtnEditCancel.Name = "BtnEditCancel";
            this.BtnEditCancel.Size = new System.Drawing.Size(80, 32);
            this.BtnEditCancel.TabIndex = 1;
            this.BtnEditCancel.Text = "中止";
            this.BtnEditCancel.UseVisualStyleBackColor = true;
            this.BtnEditCancel.Click += new System.EventHandler(this.BtnEditCancel_Click);
            // 
            // PnlBrowseBtn
            // 
            this.PnlBrowseBtn.Controls.Add(this.BtnCurrent);
            this.PnlBrowseBtn.Controls.Add(this.BtnCopy);
            this.PnlBrowseBtn.Controls.Add(this.BtnEditStart);
            this.PnlBrowseBtn.Controls.Add(this.BtnDelFromList);
            this.PnlBrowseBtn.Location = new System.Drawing.Point(260, 7);
            this.PnlBrowseBtn.Name = "PnlBrowseBtn";
            this.PnlBrowseBtn.Size = new System.Drawing.Size(326, 40);
            this.PnlBrowseBtn.TabIndex = 1;
            // 
            // BtnCurrent
            // 
            this.BtnCurrent.Location = new System.Drawing.Point(4, 4);
            this.BtnCurrent.Name = "BtnCurrent";
            this.BtnCurrent.Size = new System.Drawing.Size(80, 32);
            this.BtnCurrent.TabIndex = 0;
            this.BtnCurrent.Text = "使用";
            this.BtnCurrent.UseVisualStyleBackColor = true;
            this.BtnCurrent.Click += new System.EventHandler(this.BtnCurrent_Click);
            // 
            // BtnCopy
            // 
            this.BtnCopy.Location = new System.Drawing.Point(164, 4);
            this.BtnCopy.Name = "BtnCopy";
            this.BtnCopy.Size = new System.Drawing.Size(80, 32);
            this.BtnCopy.TabIndex = 2;
            this.BtnCopy.Text = "複製";
            this.BtnCopy.UseVisualStyleBackColor = true;
            this.BtnCopy.Click += new System.EventHandler(this.BtnCopy_Click);
            // 
            // BtnEditStart
            // 
            this.BtnEditStart.Location = new System.Drawing.Point(84, 4);
            this.BtnEditStart.Name = "BtnEditStart";
            this.BtnEditStart.Size = new System.Drawing.Size(80, 32);
            this.BtnEditStart.TabIndex = 1;
            this.BtnEditStart.Text = "変更";
            this.BtnEditStart.UseVisualStyleBackColor = true;
            this.BtnEditStart.Click += new System.EventHandler(this.BtnEditStart_Click);
            // 
            // BtnDelFromList
            // 
            this.BtnDelFromList.Location = new System.Drawing.Point(244, 4);
            this.BtnDelFromList.Name = "BtnDelFromList";
            this.BtnDelFromList.Size = new System.Drawing.Size(80, 32);
            this.BtnDelFromList.TabIndex = 3;
            this.BtnDelFromList.Text = "削除";
            this.BtnDelFromList.UseVisualStyleBackColor = true;
            this.BtnDelFromList.Click += new System.EventHandler(this.BtnDelFromList_Click);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.PaleTurquoise;
            this.label2.Location = new System.Drawing.Point(18, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(162, 18);
            this.label2.TabIndex = 11;
            this.label2.Text = "工作機械(3/4/5軸)";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.PaleTurquoise;
            this.label3.Location = new System.Drawing.Point(241, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(120, 18);
            this.label3.TabIndex = 12;
            this.label3.Text = "６軸機 / バフ研磨";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.PaleTurquoise;
            this.label4.Location = new System.Drawing.Point(413, 19);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(111, 18);
            this.label4.TabIndex = 13;
            this.label4.Text = "ロボット";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.LemonChiffon;
            this.label5.Location = new System.Drawing.Point(352, 25);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(242, 18);
            this.label5.TabIndex = 12;
            this.label5.Text = "ポストプロセスでコード埋め込みはGコードのみ";
            // 
            // Cam_UI_Machine2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PnlEditBtn);
            this.Controls.Add(this.PnlBrowseBtn);
            this.Controls.Add(this.CbxName);
            this.Controls.Add(this.EditTabCtrl);
            this.Name = "Cam_UI_Machine2";
            this.Size = new System.Drawing.Size(763, 663);
            this.EditTabCtrl.ResumeLayout(false);
            this.TabPageBasic.ResumeLayout(false);
            this.PnlEdit1.ResumeLayout(false);
            this.GrpPostCode.ResumeLayout(false);
            this.GrpPostCode.PerformLayout();
            this.GrpAxisConfig.ResumeLayout(false);
            this.GrpAxisConfig.PerformLayout();
            this.GrpRoboInstall.ResumeLayout(false);
            this.GrpRoboInstall.PerformLayout();
            this.TabPageGCodeOutput.ResumeLayout(false);
            this.PnlEdit4.ResumeLayout(false);
            this.PnlEdit4.PerformLayout();
            this.GrpGCodeOutput.ResumeLayout(false);
            this.GrpGCodeOutput.PerformLayout();
            this.TabPagePrecision.ResumeLayout(false);
            this.TabPagePrecision.PerformLayout();
            this.GrpArcSlowdown.ResumeLayout(false);
            this.GrpArcSlowdown.PerformLayout();
            this.TabPageRotation.ResumeLayout(false);
            this.GrpRotary.ResumeLayout(false);
            this.GrpRotary.PerformLayout();
            this.TabPageGSim.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.TpSimBasic.ResumeLayout(false);
            this.PnlEdit3.ResumeLayout(false);
            this.PnlEdit3.PerformLayout();
            this.TpSimTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGV_SimTable)).EndInit();
            this.TpToolH.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGV_ToolLength)).EndInit();
            this.TpWorkSystem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGV_WorkSystem)).EndInit();
            this.PnlEditBtn.ResumeLayout(false);
            this.PnlBrowseBtn.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
