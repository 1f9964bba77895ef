namespace IxneRa
{
    public partial class SIMPanel
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            TxtGCodeFileName = new System.Windows.Forms.TextBox();
            BtnLoad = new System.Windows.Forms.Button();
            BtnReload = new System.Windows.Forms.Button();
            TrackBarDuration = new System.Windows.Forms.TrackBar();
            BtnPlay = new System.Windows.Forms.Button();
            BtnPause = new System.Windows.Forms.Button();
            BtnReset = new System.Windows.Forms.Button();
            LblDurationSec = new System.Windows.Forms.Label();
            LblXPos = new System.Windows.Forms.Label();
            LblYPos = new System.Windows.Forms.Label();
            LblZPos = new System.Windows.Forms.Label();
            LblCPos = new System.Windows.Forms.Label();
            LblBPos = new System.Windows.Forms.Label();
            LblAPos = new System.Windows.Forms.Label();
            ControlPanel = new System.Windows.Forms.Panel();
            CbxG53Pos = new System.Windows.Forms.CheckBox();
            BtnOverride = new System.Windows.Forms.Button();
            BtnW = new System.Windows.Forms.Button();
            BtnV = new System.Windows.Forms.Button();
            BtnU = new System.Windows.Forms.Button();
            BtnC = new System.Windows.Forms.Button();
            BtnB = new System.Windows.Forms.Button();
            BtnA = new System.Windows.Forms.Button();
            BtnZ = new System.Windows.Forms.Button();
            TbOverride = new System.Windows.Forms.TrackBar();
            LblOvr0 = new System.Windows.Forms.Label();
            LblOvr50 = new System.Windows.Forms.Label();
            LblOvr100 = new System.Windows.Forms.Label();
            LblOvr500 = new System.Windows.Forms.Label();
            LblOvr1000 = new System.Windows.Forms.Label();
            BtnY = new System.Windows.Forms.Button();
            BtnX = new System.Windows.Forms.Button();
            LblOverride = new System.Windows.Forms.Label();
            CbxTrackPerspective = new System.Windows.Forms.CheckBox();
            LblWPos = new System.Windows.Forms.Label();
            LblVPos = new System.Windows.Forms.Label();
            LblUPos = new System.Windows.Forms.Label();
            LblToolLength = new System.Windows.Forms.Label();
            LblWkSys = new System.Windows.Forms.Label();
            BtnSave = new System.Windows.Forms.Button();
            LblLineNo = new System.Windows.Forms.Label();
            TabControl = new System.Windows.Forms.TabControl();
            TabAuto = new System.Windows.Forms.TabPage();
            label2 = new System.Windows.Forms.Label();
            LblModal = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            PnlGCode = new System.Windows.Forms.Panel();
            TabGCode = new System.Windows.Forms.TabPage();
            TabManual = new System.Windows.Forms.TabPage();
            BtnOrg = new System.Windows.Forms.Button();
            CbJog = new System.Windows.Forms.CheckBox();
            GbxStep = new System.Windows.Forms.GroupBox();
            Rb1 = new System.Windows.Forms.RadioButton();
            Rb10 = new System.Windows.Forms.RadioButton();
            Rb100 = new System.Windows.Forms.RadioButton();
            Rb1000 = new System.Windows.Forms.RadioButton();
            GbxAxisSelect = new System.Windows.Forms.GroupBox();
            RbA = new System.Windows.Forms.RadioButton();
            RbX = new System.Windows.Forms.RadioButton();
            RbY = new System.Windows.Forms.RadioButton();
            RbZ = new System.Windows.Forms.RadioButton();
            RbW = new System.Windows.Forms.RadioButton();
            RbB = new System.Windows.Forms.RadioButton();
            RbV = new System.Windows.Forms.RadioButton();
            RbC = new System.Windows.Forms.RadioButton();
            RbU = new System.Windows.Forms.RadioButton();
            BtnPlus = new System.Windows.Forms.Button();
            BtnMinus = new System.Windows.Forms.Button();
            LblLimitError = new System.Windows.Forms.Label();
            CbxCheckCollision = new System.Windows.Forms.CheckBox();
            TabConfig = new System.Windows.Forms.TabPage();
            TabLimit = new System.Windows.Forms.TabControl();
            TabToolLen = new System.Windows.Forms.TabPage();
            DGV_ToolLength = new System.Windows.Forms.DataGridView();
            TabWorkOffset = new System.Windows.Forms.TabPage();
            DGV_WorkSystem = new System.Windows.Forms.DataGridView();
            TabSimTable = new System.Windows.Forms.TabPage();
            DGV_SimTable = new System.Windows.Forms.DataGridView();
            TabSetup = new System.Windows.Forms.TabPage();
            TabControlSetup = new System.Windows.Forms.TabControl();
            TabSetupCAD = new System.Windows.Forms.TabPage();
            LblMachineName = new System.Windows.Forms.Label();
            BtnSimChangeMachine = new System.Windows.Forms.Button();
            BtnDelMachineLayer = new System.Windows.Forms.Button();
            BtnImportFile = new System.Windows.Forms.Button();
            BtnUndefBase = new System.Windows.Forms.Button();
            BtnAddAsBase = new System.Windows.Forms.Button();
            BtnUndefWork = new System.Windows.Forms.Button();
            BtnHideMachine = new System.Windows.Forms.Button();
            BtnShowMachine = new System.Windows.Forms.Button();
            BtnWork = new System.Windows.Forms.Button();
            BtnConf = new System.Windows.Forms.Button();
            BtnLoadMachineCfg = new System.Windows.Forms.Button();
            BtnSaveMachineCfg = new System.Windows.Forms.Button();
            TabMachineLimit = new System.Windows.Forms.TabPage();
            DGV_Limit = new System.Windows.Forms.DataGridView();
            BtnImportSimPackage = new System.Windows.Forms.Button();
            BtnClearMachineInstance = new System.Windows.Forms.Button();
            Timer = new System.Windows.Forms.Timer(components);
            BtnEnable = new System.Windows.Forms.Button();
            label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)TrackBarDuration).BeginInit();
            ControlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)TbOverride).BeginInit();
            TabControl.SuspendLayout();
            TabAuto.SuspendLayout();
            TabGCode.SuspendLayout();
            TabManual.SuspendLayout();
            GbxStep.SuspendLayout();
            GbxAxisSelect.SuspendLayout();
            TabConfig.SuspendLayout();
            TabLimit.SuspendLayout();
            TabToolLen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DGV_ToolLength).BeginInit();
            TabWorkOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DGV_WorkSystem).BeginInit();
            TabSimTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DGV_SimTable).BeginInit();
            TabSetup.SuspendLayout();
            TabControlSetup.SuspendLayout();
            TabSetupCAD.SuspendLayout();
            TabMachineLimit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DGV_Limit).BeginInit();
            SuspendLayout();
            // 
            // TxtGCodeFileName
            // 
            TxtGCodeFileName.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            TxtGCodeFileName.Location = new System.Drawing.Point(6, 6);
            TxtGCodeFileName.Name = "TxtGCodeFileName";
            TxtGCodeFileName.Size = new System.Drawing.Size(199, 23);
            TxtGCodeFileName.TabIndex = 2;
            // 
            // BtnLoad
            // 
            BtnLoad.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            BtnLoad.Location = new System.Drawing.Point(285, 2);
            BtnLoad.Name = "BtnLoad";
            BtnLoad.Size = new System.Drawing.Size(68, 29);
            BtnLoad.TabIndex = 0;
            BtnLoad.Text = "読み込み";
            BtnLoad.UseVisualStyleBackColor = true;
            BtnLoad.Click += BtnLoad_Click;
            // 
            // BtnReload
            // 
            BtnReload.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            BtnReload.Location = new System.Drawing.Point(207, 2);
            BtnReload.Name = "BtnReload";
            BtnReload.Size = new System.Drawing.Size(76, 29);
            BtnReload.TabIndex = 5;
            BtnReload.Text = "再読込";
            BtnReload.UseVisualStyleBackColor = true;
            BtnReload.Click += BtnReload_Click;
            // 
            // TrackBarDuration
            // 
            TrackBarDuration.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            TrackBarDuration.Location = new System.Drawing.Point(22, 131);
            TrackBarDuration.Name = "TrackBarDuration";
            TrackBarDuration.Size = new System.Drawing.Size(360, 45);
            TrackBarDuration.TabIndex = 25;
            TrackBarDuration.ValueChanged += TrackBarDuration_ValueChanged;
            // 
            // BtnPlay
            // 
            BtnPlay.Location = new System.Drawing.Point(13, 13);
            BtnPlay.Name = "BtnPlay";
            BtnPlay.Size = new System.Drawing.Size(87, 35);
            BtnPlay.TabIndex = 0;
            BtnPlay.Text = "開始";
            BtnPlay.UseVisualStyleBackColor = true;
            BtnPlay.Click += BtnPlay_Click;
            // 
            // BtnPause
            // 
            BtnPause.Location = new System.Drawing.Point(106, 13);
            BtnPause.Name = "BtnPause";
            BtnPause.Size = new System.Drawing.Size(87, 35);
            BtnPause.TabIndex = 1;
            BtnPause.Text = "一時停止";
            BtnPause.UseVisualStyleBackColor = true;
            BtnPause.Click += BtnPause_Click;
            // 
            // BtnReset
            // 
            BtnReset.Location = new System.Drawing.Point(199, 13);
            BtnReset.Name = "BtnReset";
            BtnReset.Size = new System.Drawing.Size(87, 35);
            BtnReset.TabIndex = 2;
            BtnReset.Text = "リセット";
            BtnReset.UseVisualStyleBackColor = true;
            BtnReset.Click += BtnReset_Click;
            // 
            // LblDurationSec
            // 
            LblDurationSec.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            LblDurationSec.Location = new System.Drawing.Point(254, 111);
            LblDurationSec.Name = "LblDurationSec";
            LblDurationSec.Size = new System.Drawing.Size(139, 17);
            LblDurationSec.TabIndex = 26;
            LblDurationSec.Text = "0 秒";
            LblDurationSec.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblXPos
            // 
            LblXPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblXPos.Location = new System.Drawing.Point(37, 37);
            LblXPos.Name = "LblXPos";
            LblXPos.Size = new System.Drawing.Size(83, 28);
            LblXPos.TabIndex = 8;
            LblXPos.Text = "+999.999";
            LblXPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblYPos
            // 
            LblYPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblYPos.Location = new System.Drawing.Point(38, 71);
            LblYPos.Name = "LblYPos";
            LblYPos.Size = new System.Drawing.Size(83, 27);
            LblYPos.TabIndex = 14;
            LblYPos.Text = "+999.999";
            LblYPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblZPos
            // 
            LblZPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblZPos.Location = new System.Drawing.Point(37, 106);
            LblZPos.Name = "LblZPos";
            LblZPos.Size = new System.Drawing.Size(83, 27);
            LblZPos.TabIndex = 20;
            LblZPos.Text = "+999.999";
            LblZPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblCPos
            // 
            LblCPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblCPos.Location = new System.Drawing.Point(164, 106);
            LblCPos.Name = "LblCPos";
            LblCPos.Size = new System.Drawing.Size(82, 27);
            LblCPos.TabIndex = 22;
            LblCPos.Text = "-999.999";
            LblCPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblBPos
            // 
            LblBPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblBPos.Location = new System.Drawing.Point(165, 71);
            LblBPos.Name = "LblBPos";
            LblBPos.Size = new System.Drawing.Size(82, 27);
            LblBPos.TabIndex = 16;
            LblBPos.Text = "-999.999";
            LblBPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblAPos
            // 
            LblAPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblAPos.Location = new System.Drawing.Point(164, 37);
            LblAPos.Name = "LblAPos";
            LblAPos.Size = new System.Drawing.Size(82, 28);
            LblAPos.TabIndex = 9;
            LblAPos.Text = "-999.999";
            LblAPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ControlPanel
            // 
            ControlPanel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            ControlPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            ControlPanel.Controls.Add(CbxG53Pos);
            ControlPanel.Controls.Add(BtnOverride);
            ControlPanel.Controls.Add(BtnW);
            ControlPanel.Controls.Add(BtnV);
            ControlPanel.Controls.Add(BtnU);
            ControlPanel.Controls.Add(BtnC);
            ControlPanel.Controls.Add(BtnB);
            ControlPanel.Controls.Add(BtnA);
            ControlPanel.Controls.Add(BtnZ);
            ControlPanel.Controls.Add(TbOverride);
            ControlPanel.Controls.Add(LblOvr0);
            ControlPanel.Controls.Add(LblOvr50);
            ControlPanel.Controls.Add(LblOvr100);
            ControlPanel.Controls.Add(LblOvr500);
            ControlPanel.Controls.Add(LblOvr1000);
            ControlPanel.Controls.Add(BtnY);
            ControlPanel.Controls.Add(BtnX);
            ControlPanel.Controls.Add(LblOverride);
            ControlPanel.Controls.Add(CbxTrackPerspective);
            ControlPanel.Controls.Add(LblWPos);
            ControlPanel.Controls.Add(LblVPos);
            ControlPanel.Controls.Add(LblUPos);
            ControlPanel.Controls.Add(LblCPos);
            ControlPanel.Controls.Add(LblBPos);
            ControlPanel.Controls.Add(LblAPos);
            ControlPanel.Controls.Add(LblZPos);
            ControlPanel.Controls.Add(LblYPos);
            ControlPanel.Controls.Add(LblXPos);
            ControlPanel.Enabled = false;
            ControlPanel.Location = new System.Drawing.Point(3, 39);
            ControlPanel.Name = "ControlPanel";
            ControlPanel.Size = new System.Drawing.Size(434, 212);
            ControlPanel.TabIndex = 2;
            // 
            // CbxG53Pos
            // 
            CbxG53Pos.AutoSize = true;
            CbxG53Pos.Location = new System.Drawing.Point(258, 2);
            CbxG53Pos.Margin = new System.Windows.Forms.Padding(2);
            CbxG53Pos.Name = "CbxG53Pos";
            CbxG53Pos.Size = new System.Drawing.Size(65, 19);
            CbxG53Pos.TabIndex = 32;
            CbxG53Pos.Text = "G53Pos";
            CbxG53Pos.UseVisualStyleBackColor = true;
            CbxG53Pos.CheckedChanged += CbxG53Pos_CheckedChanged;
            // 
            // BtnOverride
            // 
            BtnOverride.Location = new System.Drawing.Point(10, 161);
            BtnOverride.Name = "BtnOverride";
            BtnOverride.Size = new System.Drawing.Size(68, 23);
            BtnOverride.TabIndex = 5;
            BtnOverride.Text = "100％";
            BtnOverride.UseVisualStyleBackColor = true;
            BtnOverride.Click += BtnOverride_Click;
            // 
            // BtnW
            // 
            BtnW.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnW.Location = new System.Drawing.Point(258, 104);
            BtnW.Margin = new System.Windows.Forms.Padding(2);
            BtnW.Name = "BtnW";
            BtnW.Size = new System.Drawing.Size(36, 34);
            BtnW.TabIndex = 24;
            BtnW.Text = "W";
            BtnW.UseVisualStyleBackColor = true;
            BtnW.Click += DefineSimBlock;
            // 
            // BtnV
            // 
            BtnV.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnV.Location = new System.Drawing.Point(258, 70);
            BtnV.Margin = new System.Windows.Forms.Padding(2);
            BtnV.Name = "BtnV";
            BtnV.Size = new System.Drawing.Size(36, 34);
            BtnV.TabIndex = 18;
            BtnV.Text = "V";
            BtnV.UseVisualStyleBackColor = true;
            BtnV.Click += DefineSimBlock;
            // 
            // BtnU
            // 
            BtnU.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnU.Location = new System.Drawing.Point(258, 36);
            BtnU.Margin = new System.Windows.Forms.Padding(2);
            BtnU.Name = "BtnU";
            BtnU.Size = new System.Drawing.Size(36, 35);
            BtnU.TabIndex = 10;
            BtnU.Text = "U";
            BtnU.UseVisualStyleBackColor = true;
            BtnU.Click += DefineSimBlock;
            // 
            // BtnC
            // 
            BtnC.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnC.Location = new System.Drawing.Point(134, 102);
            BtnC.Margin = new System.Windows.Forms.Padding(2);
            BtnC.Name = "BtnC";
            BtnC.Size = new System.Drawing.Size(36, 34);
            BtnC.TabIndex = 21;
            BtnC.Text = "C";
            BtnC.UseVisualStyleBackColor = true;
            BtnC.Click += DefineSimBlock;
            // 
            // BtnB
            // 
            BtnB.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnB.Location = new System.Drawing.Point(134, 68);
            BtnB.Margin = new System.Windows.Forms.Padding(2);
            BtnB.Name = "BtnB";
            BtnB.Size = new System.Drawing.Size(36, 34);
            BtnB.TabIndex = 15;
            BtnB.Text = "B";
            BtnB.UseVisualStyleBackColor = true;
            BtnB.Click += DefineSimBlock;
            // 
            // BtnA
            // 
            BtnA.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnA.Location = new System.Drawing.Point(134, 34);
            BtnA.Margin = new System.Windows.Forms.Padding(2);
            BtnA.Name = "BtnA";
            BtnA.Size = new System.Drawing.Size(36, 35);
            BtnA.TabIndex = 7;
            BtnA.Text = "A";
            BtnA.UseVisualStyleBackColor = true;
            BtnA.Click += DefineSimBlock;
            // 
            // BtnZ
            // 
            BtnZ.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnZ.Location = new System.Drawing.Point(9, 102);
            BtnZ.Margin = new System.Windows.Forms.Padding(2);
            BtnZ.Name = "BtnZ";
            BtnZ.Size = new System.Drawing.Size(36, 34);
            BtnZ.TabIndex = 19;
            BtnZ.Text = "Z";
            BtnZ.UseVisualStyleBackColor = true;
            BtnZ.Click += DefineSimBlock;
            // 
            // TbOverride
            // 
            TbOverride.Location = new System.Drawing.Point(87, 162);
            TbOverride.Maximum = 200;
            TbOverride.Name = "TbOverride";
            TbOverride.Size = new System.Drawing.Size(274, 45);
            TbOverride.TabIndex = 12;
            TbOverride.TickStyle = System.Windows.Forms.TickStyle.None;
            TbOverride.Value = 100;
            TbOverride.ValueChanged += TbOverride_ValueChanged;
            // 
            // LblOvr0
            // 
            LblOvr0.AutoSize = true;
            LblOvr0.Font = new System.Drawing.Font("Yu Gothic UI", 8F);
            LblOvr0.ForeColor = System.Drawing.SystemColors.GrayText;
            LblOvr0.Location = new System.Drawing.Point(87, 146);
            LblOvr0.Name = "LblOvr0";
            LblOvr0.Size = new System.Drawing.Size(22, 13);
            LblOvr0.TabIndex = 30;
            LblOvr0.Text = "0%";
            // 
            // LblOvr50
            // 
            LblOvr50.AutoSize = true;
            LblOvr50.Font = new System.Drawing.Font("Yu Gothic UI", 8F);
            LblOvr50.ForeColor = System.Drawing.SystemColors.GrayText;
            LblOvr50.Location = new System.Drawing.Point(170, 146);
            LblOvr50.Name = "LblOvr50";
            LblOvr50.Size = new System.Drawing.Size(28, 13);
            LblOvr50.TabIndex = 31;
            LblOvr50.Text = "50%";
            // 
            // LblOvr100
            // 
            LblOvr100.AutoSize = true;
            LblOvr100.Font = new System.Drawing.Font("Yu Gothic UI", 8F);
            LblOvr100.ForeColor = System.Drawing.SystemColors.GrayText;
            LblOvr100.Location = new System.Drawing.Point(205, 146);
            LblOvr100.Name = "LblOvr100";
            LblOvr100.Size = new System.Drawing.Size(34, 13);
            LblOvr100.TabIndex = 32;
            LblOvr100.Text = "100%";
            // 
            // LblOvr500
            // 
            LblOvr500.AutoSize = true;
            LblOvr500.Font = new System.Drawing.Font("Yu Gothic UI", 8F);
            LblOvr500.ForeColor = System.Drawing.SystemColors.GrayText;
            LblOvr500.Location = new System.Drawing.Point(292, 146);
            LblOvr500.Name = "LblOvr500";
            LblOvr500.Size = new System.Drawing.Size(34, 13);
            LblOvr500.TabIndex = 33;
            LblOvr500.Text = "500%";
            // 
            // LblOvr1000
            // 
            LblOvr1000.AutoSize = true;
            LblOvr1000.Font = new System.Drawing.Font("Yu Gothic UI", 8F);
            LblOvr1000.ForeColor = System.Drawing.SystemColors.GrayText;
            LblOvr1000.Location = new System.Drawing.Point(326, 146);
            LblOvr1000.Name = "LblOvr1000";
            LblOvr1000.Size = new System.Drawing.Size(40, 13);
            LblOvr1000.TabIndex = 34;
            LblOvr1000.Text = "1000%";
            // 
            // BtnY
            // 
            BtnY.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnY.Location = new System.Drawing.Point(9, 68);
            BtnY.Margin = new System.Windows.Forms.Padding(2);
            BtnY.Name = "BtnY";
            BtnY.Size = new System.Drawing.Size(36, 34);
            BtnY.TabIndex = 13;
            BtnY.Text = "Y";
            BtnY.UseVisualStyleBackColor = true;
            BtnY.Click += DefineSimBlock;
            // 
            // BtnX
            // 
            BtnX.Font = new System.Drawing.Font("Yu Gothic UI", 11F, System.Drawing.FontStyle.Bold);
            BtnX.Location = new System.Drawing.Point(9, 34);
            BtnX.Margin = new System.Windows.Forms.Padding(2);
            BtnX.Name = "BtnX";
            BtnX.Size = new System.Drawing.Size(36, 35);
            BtnX.TabIndex = 6;
            BtnX.Text = "X";
            BtnX.UseVisualStyleBackColor = true;
            BtnX.Click += DefineSimBlock;
            // 
            // LblOverride
            // 
            LblOverride.AutoSize = true;
            LblOverride.Location = new System.Drawing.Point(10, 143);
            LblOverride.Name = "LblOverride";
            LblOverride.Size = new System.Drawing.Size(67, 15);
            LblOverride.TabIndex = 3;
            LblOverride.Text = "オーバーライド";
            // 
            // CbxTrackPerspective
            // 
            CbxTrackPerspective.AutoSize = true;
            CbxTrackPerspective.Location = new System.Drawing.Point(258, 20);
            CbxTrackPerspective.Margin = new System.Windows.Forms.Padding(2);
            CbxTrackPerspective.Name = "CbxTrackPerspective";
            CbxTrackPerspective.Size = new System.Drawing.Size(145, 19);
            CbxTrackPerspective.TabIndex = 4;
            CbxTrackPerspective.Text = "ツール追従(Perspective)";
            CbxTrackPerspective.UseVisualStyleBackColor = true;
            // 
            // LblWPos
            // 
            LblWPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblWPos.Location = new System.Drawing.Point(294, 106);
            LblWPos.Name = "LblWPos";
            LblWPos.Size = new System.Drawing.Size(73, 27);
            LblWPos.TabIndex = 23;
            LblWPos.Text = "-999.999";
            LblWPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblVPos
            // 
            LblVPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblVPos.Location = new System.Drawing.Point(294, 71);
            LblVPos.Name = "LblVPos";
            LblVPos.Size = new System.Drawing.Size(73, 27);
            LblVPos.TabIndex = 17;
            LblVPos.Text = "-999.999";
            LblVPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblUPos
            // 
            LblUPos.Font = new System.Drawing.Font("Yu Gothic UI", 12F);
            LblUPos.Location = new System.Drawing.Point(294, 37);
            LblUPos.Name = "LblUPos";
            LblUPos.Size = new System.Drawing.Size(73, 28);
            LblUPos.TabIndex = 11;
            LblUPos.Text = "-999.999";
            LblUPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LblToolLength
            // 
            LblToolLength.BackColor = System.Drawing.Color.LightSteelBlue;
            LblToolLength.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Bold);
            LblToolLength.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            LblToolLength.Location = new System.Drawing.Point(113, 44);
            LblToolLength.Name = "LblToolLength";
            LblToolLength.Size = new System.Drawing.Size(112, 25);
            LblToolLength.TabIndex = 29;
            LblToolLength.Text = "G43H1 G41D1";
            LblToolLength.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LblToolLength.Visible = false;
            // 
            // LblWkSys
            // 
            LblWkSys.BackColor = System.Drawing.Color.PaleGoldenrod;
            LblWkSys.Font = new System.Drawing.Font("Yu Gothic UI", 12F, System.Drawing.FontStyle.Bold);
            LblWkSys.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            LblWkSys.Location = new System.Drawing.Point(15, 44);
            LblWkSys.Name = "LblWkSys";
            LblWkSys.Size = new System.Drawing.Size(95, 25);
            LblWkSys.TabIndex = 28;
            LblWkSys.Text = "G54";
            LblWkSys.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LblWkSys.Visible = false;
            // 
            // BtnSave
            // 
            BtnSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            BtnSave.Location = new System.Drawing.Point(353, 2);
            BtnSave.Name = "BtnSave";
            BtnSave.Size = new System.Drawing.Size(68, 29);
            BtnSave.TabIndex = 1;
            BtnSave.Text = "保存";
            BtnSave.UseVisualStyleBackColor = true;
            BtnSave.Click += BtnSave_Click;
            // 
            // LblLineNo
            // 
            LblLineNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            LblLineNo.Location = new System.Drawing.Point(373, 417);
            LblLineNo.Name = "LblLineNo";
            LblLineNo.Size = new System.Drawing.Size(47, 33);
            LblLineNo.TabIndex = 4;
            LblLineNo.Text = "L99999";
            LblLineNo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TabControl
            // 
            TabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            TabControl.Controls.Add(TabAuto);
            TabControl.Controls.Add(TabGCode);
            TabControl.Controls.Add(TabManual);
            TabControl.Controls.Add(TabConfig);
            TabControl.Controls.Add(TabSetup);
            TabControl.Location = new System.Drawing.Point(3, 257);
            TabControl.Name = "TabControl";
            TabControl.SelectedIndex = 0;
            TabControl.Size = new System.Drawing.Size(434, 478);
            TabControl.TabIndex = 3;
            // 
            // TabAuto
            // 
            TabAuto.BackColor = System.Drawing.SystemColors.Control;
            TabAuto.Controls.Add(label2);
            TabAuto.Controls.Add(LblModal);
            TabAuto.Controls.Add(label1);
            TabAuto.Controls.Add(BtnPlay);
            TabAuto.Controls.Add(BtnReset);
            TabAuto.Controls.Add(BtnPause);
            TabAuto.Controls.Add(TrackBarDuration);
            TabAuto.Controls.Add(LblDurationSec);
            TabAuto.Controls.Add(PnlGCode);
            TabAuto.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            TabAuto.Location = new System.Drawing.Point(4, 24);
            TabAuto.Name = "TabAuto";
            TabAuto.Size = new System.Drawing.Size(426, 450);
            TabAuto.TabIndex = 4;
            TabAuto.Text = "自動";
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(13, 62);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(52, 22);
            label2.TabIndex = 31;
            label2.Text = "Modal";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LblModal
            // 
            LblModal.BackColor = System.Drawing.Color.White;
            LblModal.Location = new System.Drawing.Point(71, 62);
            LblModal.Name = "LblModal";
            LblModal.Size = new System.Drawing.Size(334, 38);
            LblModal.TabIndex = 30;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(10, 111);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(93, 17);
            label1.TabIndex = 27;
            label1.Text = "Time Control";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PnlGCode
            // 
            PnlGCode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            PnlGCode.Location = new System.Drawing.Point(3, 185);
            PnlGCode.Name = "PnlGCode";
            PnlGCode.Size = new System.Drawing.Size(420, 262);
            PnlGCode.TabIndex = 32;
            // 
            // TabGCode
            // 
            TabGCode.Controls.Add(LblLineNo);
            TabGCode.Controls.Add(BtnSave);
            TabGCode.Controls.Add(TxtGCodeFileName);
            TabGCode.Controls.Add(BtnReload);
            TabGCode.Controls.Add(BtnLoad);
            TabGCode.Location = new System.Drawing.Point(4, 24);
            TabGCode.Name = "TabGCode";
            TabGCode.Padding = new System.Windows.Forms.Padding(3);
            TabGCode.Size = new System.Drawing.Size(426, 474);
            TabGCode.TabIndex = 0;
            TabGCode.Text = "Gコード";
            TabGCode.UseVisualStyleBackColor = true;
            // 
            // TabManual
            // 
            TabManual.Controls.Add(BtnOrg);
            TabManual.Controls.Add(CbJog);
            TabManual.Controls.Add(GbxStep);
            TabManual.Controls.Add(GbxAxisSelect);
            TabManual.Controls.Add(BtnPlus);
            TabManual.Controls.Add(BtnMinus);
            TabManual.Controls.Add(LblLimitError);
            TabManual.Controls.Add(CbxCheckCollision);
            TabManual.Location = new System.Drawing.Point(4, 24);
            TabManual.Name = "TabManual";
            TabManual.Size = new System.Drawing.Size(426, 474);
            TabManual.TabIndex = 2;
            TabManual.Text = "手動";
            TabManual.UseVisualStyleBackColor = true;
            // 
            // BtnOrg
            // 
            BtnOrg.Location = new System.Drawing.Point(172, 188);
            BtnOrg.Name = "BtnOrg";
            BtnOrg.Size = new System.Drawing.Size(74, 44);
            BtnOrg.TabIndex = 11;
            BtnOrg.Text = "ORG";
            BtnOrg.UseVisualStyleBackColor = true;
            BtnOrg.Click += BtnOrg_Click;
            BtnOrg.MouseDown += BtnOrg_MouseDown;
            BtnOrg.MouseUp += BtnOrg_MouseUp;
            // 
            // CbJog
            // 
            CbJog.AutoSize = true;
            CbJog.Location = new System.Drawing.Point(169, 38);
            CbJog.Name = "CbJog";
            CbJog.Size = new System.Drawing.Size(52, 19);
            CbJog.TabIndex = 2;
            CbJog.Text = "ジョグ";
            CbJog.UseVisualStyleBackColor = true;
            // 
            // GbxStep
            // 
            GbxStep.Controls.Add(Rb1);
            GbxStep.Controls.Add(Rb10);
            GbxStep.Controls.Add(Rb100);
            GbxStep.Controls.Add(Rb1000);
            GbxStep.Location = new System.Drawing.Point(163, 18);
            GbxStep.Name = "GbxStep";
            GbxStep.Size = new System.Drawing.Size(83, 164);
            GbxStep.TabIndex = 1;
            GbxStep.TabStop = false;
            GbxStep.Text = "ステップ";
            // 
            // Rb1
            // 
            Rb1.AutoSize = true;
            Rb1.Location = new System.Drawing.Point(6, 120);
            Rb1.Name = "Rb1";
            Rb1.Size = new System.Drawing.Size(37, 19);
            Rb1.TabIndex = 3;
            Rb1.TabStop = true;
            Rb1.Text = "x1";
            Rb1.UseVisualStyleBackColor = true;
            // 
            // Rb10
            // 
            Rb10.AutoSize = true;
            Rb10.Location = new System.Drawing.Point(6, 95);
            Rb10.Name = "Rb10";
            Rb10.Size = new System.Drawing.Size(43, 19);
            Rb10.TabIndex = 2;
            Rb10.TabStop = true;
            Rb10.Text = "x10";
            Rb10.UseVisualStyleBackColor = true;
            // 
            // Rb100
            // 
            Rb100.AutoSize = true;
            Rb100.Location = new System.Drawing.Point(6, 70);
            Rb100.Name = "Rb100";
            Rb100.Size = new System.Drawing.Size(49, 19);
            Rb100.TabIndex = 1;
            Rb100.TabStop = true;
            Rb100.Text = "x100";
            Rb100.UseVisualStyleBackColor = true;
            // 
            // Rb1000
            // 
            Rb1000.AutoSize = true;
            Rb1000.Checked = true;
            Rb1000.Location = new System.Drawing.Point(6, 45);
            Rb1000.Name = "Rb1000";
            Rb1000.Size = new System.Drawing.Size(55, 19);
            Rb1000.TabIndex = 0;
            Rb1000.TabStop = true;
            Rb1000.Text = "x1000";
            Rb1000.UseVisualStyleBackColor = true;
            // 
            // GbxAxisSelect
            // 
            GbxAxisSelect.Controls.Add(RbA);
            GbxAxisSelect.Controls.Add(RbX);
            GbxAxisSelect.Controls.Add(RbY);
            GbxAxisSelect.Controls.Add(RbZ);
            GbxAxisSelect.Controls.Add(RbW);
            GbxAxisSelect.Controls.Add(RbB);
            GbxAxisSelect.Controls.Add(RbV);
            GbxAxisSelect.Controls.Add(RbC);
            GbxAxisSelect.Controls.Add(RbU);
            GbxAxisSelect.Location = new System.Drawing.Point(12, 16);
            GbxAxisSelect.Name = "GbxAxisSelect";
            GbxAxisSelect.Size = new System.Drawing.Size(145, 166);
            GbxAxisSelect.TabIndex = 0;
            GbxAxisSelect.TabStop = false;
            GbxAxisSelect.Text = "軸選択";
            // 
            // RbA
            // 
            RbA.AutoSize = true;
            RbA.Location = new System.Drawing.Point(57, 22);
            RbA.Name = "RbA";
            RbA.Size = new System.Drawing.Size(33, 19);
            RbA.TabIndex = 1;
            RbA.TabStop = true;
            RbA.Text = "A";
            RbA.UseVisualStyleBackColor = true;
            // 
            // RbX
            // 
            RbX.AutoSize = true;
            RbX.Location = new System.Drawing.Point(19, 22);
            RbX.Name = "RbX";
            RbX.Size = new System.Drawing.Size(32, 19);
            RbX.TabIndex = 0;
            RbX.TabStop = true;
            RbX.Text = "X";
            RbX.UseVisualStyleBackColor = true;
            // 
            // RbY
            // 
            RbY.AutoSize = true;
            RbY.Location = new System.Drawing.Point(19, 47);
            RbY.Name = "RbY";
            RbY.Size = new System.Drawing.Size(32, 19);
            RbY.TabIndex = 3;
            RbY.TabStop = true;
            RbY.Text = "Y";
            RbY.UseVisualStyleBackColor = true;
            // 
            // RbZ
            // 
            RbZ.AutoSize = true;
            RbZ.Location = new System.Drawing.Point(19, 72);
            RbZ.Name = "RbZ";
            RbZ.Size = new System.Drawing.Size(32, 19);
            RbZ.TabIndex = 6;
            RbZ.TabStop = true;
            RbZ.Text = "Z";
            RbZ.UseVisualStyleBackColor = true;
            // 
            // RbW
            // 
            RbW.AutoSize = true;
            RbW.Location = new System.Drawing.Point(95, 72);
            RbW.Name = "RbW";
            RbW.Size = new System.Drawing.Size(36, 19);
            RbW.TabIndex = 8;
            RbW.TabStop = true;
            RbW.Text = "W";
            RbW.UseVisualStyleBackColor = true;
            // 
            // RbB
            // 
            RbB.AutoSize = true;
            RbB.Location = new System.Drawing.Point(57, 47);
            RbB.Name = "RbB";
            RbB.Size = new System.Drawing.Size(32, 19);
            RbB.TabIndex = 4;
            RbB.TabStop = true;
            RbB.Text = "B";
            RbB.UseVisualStyleBackColor = true;
            // 
            // RbV
            // 
            RbV.AutoSize = true;
            RbV.Location = new System.Drawing.Point(95, 47);
            RbV.Name = "RbV";
            RbV.Size = new System.Drawing.Size(32, 19);
            RbV.TabIndex = 5;
            RbV.TabStop = true;
            RbV.Text = "V";
            RbV.UseVisualStyleBackColor = true;
            // 
            // RbC
            // 
            RbC.AutoSize = true;
            RbC.Location = new System.Drawing.Point(57, 72);
            RbC.Name = "RbC";
            RbC.Size = new System.Drawing.Size(32, 19);
            RbC.TabIndex = 7;
            RbC.TabStop = true;
            RbC.Text = "C";
            RbC.UseVisualStyleBackColor = true;
            // 
            // RbU
            // 
            RbU.AutoSize = true;
            RbU.Location = new System.Drawing.Point(95, 22);
            RbU.Name = "RbU";
            RbU.Size = new System.Drawing.Size(33, 19);
            RbU.TabIndex = 2;
            RbU.TabStop = true;
            RbU.Text = "U";
            RbU.UseVisualStyleBackColor = true;
            // 
            // BtnPlus
            // 
            BtnPlus.Location = new System.Drawing.Point(12, 188);
            BtnPlus.Name = "BtnPlus";
            BtnPlus.Size = new System.Drawing.Size(74, 44);
            BtnPlus.TabIndex = 3;
            BtnPlus.Text = "＋";
            BtnPlus.UseVisualStyleBackColor = true;
            BtnPlus.Click += BtnPlusMinus_Click;
            BtnPlus.MouseDown += BtnPlusMinus_MouseDown;
            BtnPlus.MouseUp += BtnPlusMinus_MouseUp;
            // 
            // BtnMinus
            // 
            BtnMinus.Location = new System.Drawing.Point(92, 188);
            BtnMinus.Name = "BtnMinus";
            BtnMinus.Size = new System.Drawing.Size(74, 44);
            BtnMinus.TabIndex = 4;
            BtnMinus.Text = "－";
            BtnMinus.UseVisualStyleBackColor = true;
            BtnMinus.Click += BtnPlusMinus_Click;
            BtnMinus.MouseDown += BtnPlusMinus_MouseDown;
            BtnMinus.MouseUp += BtnPlusMinus_MouseUp;
            // 
            // LblLimitError
            // 
            LblLimitError.ForeColor = System.Drawing.Color.Red;
            LblLimitError.Location = new System.Drawing.Point(12, 235);
            LblLimitError.Name = "LblLimitError";
            LblLimitError.Size = new System.Drawing.Size(180, 36);
            LblLimitError.TabIndex = 10;
            LblLimitError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            LblLimitError.Visible = false;
            // 
            // CbxCheckCollision
            // 
            CbxCheckCollision.AutoSize = true;
            CbxCheckCollision.Location = new System.Drawing.Point(13, 321);
            CbxCheckCollision.Name = "CbxCheckCollision";
            CbxCheckCollision.Size = new System.Drawing.Size(83, 19);
            CbxCheckCollision.TabIndex = 5;
            CbxCheckCollision.Text = "干渉チェック";
            CbxCheckCollision.UseVisualStyleBackColor = true;
            CbxCheckCollision.Visible = false;
            // 
            // TabConfig
            // 
            TabConfig.Controls.Add(TabLimit);
            TabConfig.Location = new System.Drawing.Point(4, 24);
            TabConfig.Name = "TabConfig";
            TabConfig.Size = new System.Drawing.Size(426, 474);
            TabConfig.TabIndex = 8;
            TabConfig.Text = "CNC設定";
            TabConfig.UseVisualStyleBackColor = true;
            // 
            // TabLimit
            // 
            TabLimit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            TabLimit.Controls.Add(TabToolLen);
            TabLimit.Controls.Add(TabWorkOffset);
            TabLimit.Controls.Add(TabSimTable);
            TabLimit.Location = new System.Drawing.Point(6, 3);
            TabLimit.Name = "TabLimit";
            TabLimit.SelectedIndex = 0;
            TabLimit.Size = new System.Drawing.Size(417, 450);
            TabLimit.TabIndex = 0;
            // 
            // TabToolLen
            // 
            TabToolLen.Controls.Add(DGV_ToolLength);
            TabToolLen.Location = new System.Drawing.Point(4, 24);
            TabToolLen.Name = "TabToolLen";
            TabToolLen.Padding = new System.Windows.Forms.Padding(3);
            TabToolLen.Size = new System.Drawing.Size(409, 422);
            TabToolLen.TabIndex = 1;
            TabToolLen.Text = "G43/G44";
            TabToolLen.UseVisualStyleBackColor = true;
            // 
            // DGV_ToolLength
            // 
            DGV_ToolLength.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            DGV_ToolLength.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            DGV_ToolLength.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            DGV_ToolLength.DefaultCellStyle = dataGridViewCellStyle2;
            DGV_ToolLength.Location = new System.Drawing.Point(3, 3);
            DGV_ToolLength.Name = "DGV_ToolLength";
            DGV_ToolLength.Size = new System.Drawing.Size(403, 416);
            DGV_ToolLength.TabIndex = 1;
            // 
            // TabWorkOffset
            // 
            TabWorkOffset.Controls.Add(DGV_WorkSystem);
            TabWorkOffset.Location = new System.Drawing.Point(4, 24);
            TabWorkOffset.Name = "TabWorkOffset";
            TabWorkOffset.Size = new System.Drawing.Size(409, 422);
            TabWorkOffset.TabIndex = 2;
            TabWorkOffset.Text = "WorkOffset(G54-)";
            TabWorkOffset.UseVisualStyleBackColor = true;
            // 
            // DGV_WorkSystem
            // 
            DGV_WorkSystem.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            DGV_WorkSystem.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            DGV_WorkSystem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            DGV_WorkSystem.DefaultCellStyle = dataGridViewCellStyle4;
            DGV_WorkSystem.Location = new System.Drawing.Point(3, 3);
            DGV_WorkSystem.Name = "DGV_WorkSystem";
            DGV_WorkSystem.Size = new System.Drawing.Size(403, 416);
            DGV_WorkSystem.TabIndex = 1;
            // 
            // TabSimTable
            // 
            TabSimTable.Controls.Add(DGV_SimTable);
            TabSimTable.Location = new System.Drawing.Point(4, 24);
            TabSimTable.Name = "TabSimTable";
            TabSimTable.Padding = new System.Windows.Forms.Padding(3);
            TabSimTable.Size = new System.Drawing.Size(409, 422);
            TabSimTable.TabIndex = 4;
            TabSimTable.Text = "SimTable";
            TabSimTable.UseVisualStyleBackColor = true;
            // 
            // DGV_SimTable
            // 
            DGV_SimTable.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            DGV_SimTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            DGV_SimTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            DGV_SimTable.DefaultCellStyle = dataGridViewCellStyle6;
            DGV_SimTable.Location = new System.Drawing.Point(3, 3);
            DGV_SimTable.Name = "DGV_SimTable";
            DGV_SimTable.Size = new System.Drawing.Size(403, 416);
            DGV_SimTable.TabIndex = 0;
            // 
            // TabSetup
            // 
            TabSetup.Controls.Add(TabControlSetup);
            TabSetup.Location = new System.Drawing.Point(4, 24);
            TabSetup.Name = "TabSetup";
            TabSetup.Size = new System.Drawing.Size(426, 474);
            TabSetup.TabIndex = 9;
            TabSetup.Text = "機械構築";
            TabSetup.UseVisualStyleBackColor = true;
            // 
            // TabControlSetup
            // 
            TabControlSetup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            TabControlSetup.Controls.Add(TabSetupCAD);
            TabControlSetup.Controls.Add(TabMachineLimit);
            TabControlSetup.Location = new System.Drawing.Point(0, 0);
            TabControlSetup.Name = "TabControlSetup";
            TabControlSetup.SelectedIndex = 0;
            TabControlSetup.Size = new System.Drawing.Size(426, 471);
            TabControlSetup.TabIndex = 0;
            // 
            // TabSetupCAD
            // 
            TabSetupCAD.Controls.Add(LblMachineName);
            TabSetupCAD.Controls.Add(BtnSimChangeMachine);
            TabSetupCAD.Controls.Add(BtnDelMachineLayer);
            TabSetupCAD.Controls.Add(BtnImportFile);
            TabSetupCAD.Controls.Add(BtnUndefBase);
            TabSetupCAD.Controls.Add(BtnAddAsBase);
            TabSetupCAD.Controls.Add(BtnUndefWork);
            TabSetupCAD.Controls.Add(BtnHideMachine);
            TabSetupCAD.Controls.Add(BtnShowMachine);
            TabSetupCAD.Controls.Add(BtnWork);
            TabSetupCAD.Controls.Add(BtnConf);
            TabSetupCAD.Controls.Add(BtnLoadMachineCfg);
            TabSetupCAD.Controls.Add(BtnSaveMachineCfg);
            TabSetupCAD.Location = new System.Drawing.Point(4, 24);
            TabSetupCAD.Name = "TabSetupCAD";
            TabSetupCAD.Padding = new System.Windows.Forms.Padding(3);
            TabSetupCAD.Size = new System.Drawing.Size(418, 443);
            TabSetupCAD.TabIndex = 0;
            TabSetupCAD.Text = "機械構築";
            TabSetupCAD.UseVisualStyleBackColor = true;
            // 
            // LblMachineName
            // 
            LblMachineName.AutoSize = true;
            LblMachineName.Location = new System.Drawing.Point(83, 17);
            LblMachineName.Name = "LblMachineName";
            LblMachineName.Size = new System.Drawing.Size(59, 15);
            LblMachineName.TabIndex = 13;
            LblMachineName.Text = "Machine1";
            // 
            // BtnSimChangeMachine
            // 
            BtnSimChangeMachine.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            BtnSimChangeMachine.Location = new System.Drawing.Point(12, 12);
            BtnSimChangeMachine.Margin = new System.Windows.Forms.Padding(2);
            BtnSimChangeMachine.Name = "BtnSimChangeMachine";
            BtnSimChangeMachine.Size = new System.Drawing.Size(66, 25);
            BtnSimChangeMachine.TabIndex = 12;
            BtnSimChangeMachine.Text = "加工機変更";
            BtnSimChangeMachine.UseVisualStyleBackColor = true;
            BtnSimChangeMachine.Click += BtnSimChangeMachine_Click;
            // 
            // BtnDelMachineLayer
            // 
            BtnDelMachineLayer.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            BtnDelMachineLayer.Location = new System.Drawing.Point(151, 273);
            BtnDelMachineLayer.Margin = new System.Windows.Forms.Padding(2);
            BtnDelMachineLayer.Name = "BtnDelMachineLayer";
            BtnDelMachineLayer.Size = new System.Drawing.Size(140, 40);
            BtnDelMachineLayer.TabIndex = 22;
            BtnDelMachineLayer.Text = "機械レイヤー削除";
            BtnDelMachineLayer.UseVisualStyleBackColor = true;
            BtnDelMachineLayer.Click += BtnDelMachineLayer_Click;
            // 
            // BtnImportFile
            // 
            BtnImportFile.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            BtnImportFile.Location = new System.Drawing.Point(10, 273);
            BtnImportFile.Margin = new System.Windows.Forms.Padding(2);
            BtnImportFile.Name = "BtnImportFile";
            BtnImportFile.Size = new System.Drawing.Size(140, 40);
            BtnImportFile.TabIndex = 21;
            BtnImportFile.Text = "機械ファイル読み込み";
            BtnImportFile.UseVisualStyleBackColor = true;
            BtnImportFile.Click += BtnImportFile_Click;
            // 
            // BtnUndefBase
            // 
            BtnUndefBase.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnUndefBase.Location = new System.Drawing.Point(151, 139);
            BtnUndefBase.Margin = new System.Windows.Forms.Padding(2);
            BtnUndefBase.Name = "BtnUndefBase";
            BtnUndefBase.Size = new System.Drawing.Size(140, 40);
            BtnUndefBase.TabIndex = 17;
            BtnUndefBase.Text = "ベース解除";
            BtnUndefBase.UseVisualStyleBackColor = true;
            BtnUndefBase.Click += UndefSimBlock;
            // 
            // BtnAddAsBase
            // 
            BtnAddAsBase.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnAddAsBase.Location = new System.Drawing.Point(10, 139);
            BtnAddAsBase.Margin = new System.Windows.Forms.Padding(2);
            BtnAddAsBase.Name = "BtnAddAsBase";
            BtnAddAsBase.Size = new System.Drawing.Size(140, 40);
            BtnAddAsBase.TabIndex = 16;
            BtnAddAsBase.Text = "ベースとして追加";
            BtnAddAsBase.UseVisualStyleBackColor = true;
            BtnAddAsBase.Click += DefineSimBlock;
            // 
            // BtnUndefWork
            // 
            BtnUndefWork.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnUndefWork.Location = new System.Drawing.Point(151, 96);
            BtnUndefWork.Margin = new System.Windows.Forms.Padding(2);
            BtnUndefWork.Name = "BtnUndefWork";
            BtnUndefWork.Size = new System.Drawing.Size(140, 40);
            BtnUndefWork.TabIndex = 15;
            BtnUndefWork.Text = "ワーク解除";
            BtnUndefWork.UseVisualStyleBackColor = true;
            BtnUndefWork.Click += UndefSimBlock;
            // 
            // BtnHideMachine
            // 
            BtnHideMachine.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnHideMachine.Location = new System.Drawing.Point(151, 183);
            BtnHideMachine.Margin = new System.Windows.Forms.Padding(2);
            BtnHideMachine.Name = "BtnHideMachine";
            BtnHideMachine.Size = new System.Drawing.Size(140, 40);
            BtnHideMachine.TabIndex = 19;
            BtnHideMachine.Text = "機械を非表示";
            BtnHideMachine.UseVisualStyleBackColor = true;
            BtnHideMachine.Click += BtnHideMachine_Click;
            // 
            // BtnShowMachine
            // 
            BtnShowMachine.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnShowMachine.Location = new System.Drawing.Point(10, 183);
            BtnShowMachine.Margin = new System.Windows.Forms.Padding(2);
            BtnShowMachine.Name = "BtnShowMachine";
            BtnShowMachine.Size = new System.Drawing.Size(140, 40);
            BtnShowMachine.TabIndex = 18;
            BtnShowMachine.Text = "機械を表示";
            BtnShowMachine.UseVisualStyleBackColor = true;
            BtnShowMachine.Click += BtnShowMachine_Click;
            // 
            // BtnWork
            // 
            BtnWork.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnWork.Location = new System.Drawing.Point(10, 96);
            BtnWork.Margin = new System.Windows.Forms.Padding(2);
            BtnWork.Name = "BtnWork";
            BtnWork.Size = new System.Drawing.Size(140, 40);
            BtnWork.TabIndex = 14;
            BtnWork.Text = "ワークとして追加";
            BtnWork.UseVisualStyleBackColor = true;
            BtnWork.Click += DefineSimBlock;
            // 
            // BtnConf
            // 
            BtnConf.Location = new System.Drawing.Point(10, 318);
            BtnConf.Name = "BtnConf";
            BtnConf.Size = new System.Drawing.Size(281, 46);
            BtnConf.TabIndex = 23;
            BtnConf.Text = "機械設定";
            BtnConf.UseVisualStyleBackColor = true;
            BtnConf.Click += BtnConf_Click;
            // 
            // BtnLoadMachineCfg
            // 
            BtnLoadMachineCfg.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            BtnLoadMachineCfg.Location = new System.Drawing.Point(10, 227);
            BtnLoadMachineCfg.Margin = new System.Windows.Forms.Padding(2);
            BtnLoadMachineCfg.Name = "BtnLoadMachineCfg";
            BtnLoadMachineCfg.Size = new System.Drawing.Size(140, 40);
            BtnLoadMachineCfg.TabIndex = 24;
            BtnLoadMachineCfg.Text = "設定読込";
            BtnLoadMachineCfg.UseVisualStyleBackColor = true;
            BtnLoadMachineCfg.Click += BtnLoadMachineCfg_Click;
            // 
            // BtnSaveMachineCfg
            // 
            BtnSaveMachineCfg.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F);
            BtnSaveMachineCfg.Location = new System.Drawing.Point(151, 227);
            BtnSaveMachineCfg.Margin = new System.Windows.Forms.Padding(2);
            BtnSaveMachineCfg.Name = "BtnSaveMachineCfg";
            BtnSaveMachineCfg.Size = new System.Drawing.Size(140, 40);
            BtnSaveMachineCfg.TabIndex = 25;
            BtnSaveMachineCfg.Text = "設定書込";
            BtnSaveMachineCfg.UseVisualStyleBackColor = true;
            BtnSaveMachineCfg.Click += BtnSaveMachineCfg_Click;
            // 
            // TabMachineLimit
            // 
            TabMachineLimit.Controls.Add(DGV_Limit);
            TabMachineLimit.Location = new System.Drawing.Point(4, 24);
            TabMachineLimit.Name = "TabMachineLimit";
            TabMachineLimit.Size = new System.Drawing.Size(418, 443);
            TabMachineLimit.TabIndex = 3;
            TabMachineLimit.Text = "機械位置限界";
            TabMachineLimit.UseVisualStyleBackColor = true;
            // 
            // DGV_Limit
            // 
            DGV_Limit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle7.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle7.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle7.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle7.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            DGV_Limit.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle7;
            DGV_Limit.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle8.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle8.Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            dataGridViewCellStyle8.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle8.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle8.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            DGV_Limit.DefaultCellStyle = dataGridViewCellStyle8;
            DGV_Limit.Location = new System.Drawing.Point(3, 3);
            DGV_Limit.Name = "DGV_Limit";
            DGV_Limit.Size = new System.Drawing.Size(412, 437);
            DGV_Limit.TabIndex = 1;
            // 
            // BtnImportSimPackage
            // 
            BtnImportSimPackage.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 128);
            BtnImportSimPackage.Location = new System.Drawing.Point(136, 3);
            BtnImportSimPackage.Margin = new System.Windows.Forms.Padding(2);
            BtnImportSimPackage.Name = "BtnImportSimPackage";
            BtnImportSimPackage.Size = new System.Drawing.Size(95, 33);
            BtnImportSimPackage.TabIndex = 26;
            BtnImportSimPackage.Text = "SIMパッケージ";
            BtnImportSimPackage.UseVisualStyleBackColor = true;
            BtnImportSimPackage.Click += BtnImportSimPackage_Click;
            // 
            // BtnClearMachineInstance
            // 
            BtnClearMachineInstance.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnClearMachineInstance.Location = new System.Drawing.Point(231, 3);
            BtnClearMachineInstance.Margin = new System.Windows.Forms.Padding(2);
            BtnClearMachineInstance.Name = "BtnClearMachineInstance";
            BtnClearMachineInstance.Size = new System.Drawing.Size(95, 33);
            BtnClearMachineInstance.TabIndex = 20;
            BtnClearMachineInstance.Text = "SIM結合削除";
            BtnClearMachineInstance.UseVisualStyleBackColor = true;
            BtnClearMachineInstance.Click += BtnClearMachineInstance_Click;
            // 
            // Timer
            // 
            Timer.Enabled = true;
            Timer.Tick += Timer_Tick;
            // 
            // BtnEnable
            // 
            BtnEnable.Font = new System.Drawing.Font("Yu Gothic UI", 9.75F, System.Drawing.FontStyle.Bold);
            BtnEnable.Location = new System.Drawing.Point(327, 3);
            BtnEnable.Margin = new System.Windows.Forms.Padding(2);
            BtnEnable.Name = "BtnEnable";
            BtnEnable.Size = new System.Drawing.Size(95, 33);
            BtnEnable.TabIndex = 1;
            BtnEnable.Text = "SIM有効化";
            BtnEnable.UseVisualStyleBackColor = true;
            BtnEnable.Click += BtnEnable_Click;
            // 
            // label3
            // 
            label3.Font = new System.Drawing.Font("Yu Gothic UI", 14.25F, System.Drawing.FontStyle.Bold);
            label3.Location = new System.Drawing.Point(5, 5);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(105, 26);
            label3.TabIndex = 32;
            label3.Text = "SIM Panel";
            label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SIMPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(label3);
            Controls.Add(LblWkSys);
            Controls.Add(LblToolLength);
            Controls.Add(BtnEnable);
            Controls.Add(TabControl);
            Controls.Add(ControlPanel);
            Controls.Add(BtnClearMachineInstance);
            Controls.Add(BtnImportSimPackage);
            Margin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            Name = "SIMPanel";
            Size = new System.Drawing.Size(442, 738);
            ((System.ComponentModel.ISupportInitialize)TrackBarDuration).EndInit();
            ControlPanel.ResumeLayout(false);
            ControlPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)TbOverride).EndInit();
            TabControl.ResumeLayout(false);
            TabAuto.ResumeLayout(false);
            TabAuto.PerformLayout();
            TabGCode.ResumeLayout(false);
            TabGCode.PerformLayout();
            TabManual.ResumeLayout(false);
            TabManual.PerformLayout();
            GbxStep.ResumeLayout(false);
            GbxStep.PerformLayout();
            GbxAxisSelect.ResumeLayout(false);
            GbxAxisSelect.PerformLayout();
            TabConfig.ResumeLayout(false);
            TabLimit.ResumeLayout(false);
            TabToolLen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DGV_ToolLength).EndInit();
            TabWorkOffset.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DGV_WorkSystem).EndInit();
            TabSimTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DGV_SimTable).EndInit();
            TabSetup.ResumeLayout(false);
            TabControlSetup.ResumeLayout(false);
            TabSetupCAD.ResumeLayout(false);
            TabSetupCAD.PerformLayout();
            TabMachineLimit.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DGV_Limit).EndInit();
            ResumeLayout(false);
        }
    }
}
