namespace ELVOVEX.Forms {
	partial class Cam_UI_Machine {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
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
			this.LblCodeType = new System.Windows.Forms.Label();
			this.TxtEndCode = new System.Windows.Forms.TextBox();
			this.TxtCodeType = new System.Windows.Forms.TextBox();
			this.GrpAxisType = new System.Windows.Forms.GroupBox();
			this.RbXYZ = new System.Windows.Forms.RadioButton();
			this.RbBF6Ax = new System.Windows.Forms.RadioButton();
			this.RbXYZA = new System.Windows.Forms.RadioButton();
			this.RbXYZAC = new System.Windows.Forms.RadioButton();
			this.RbXYZB = new System.Windows.Forms.RadioButton();
			this.LblArcPrec = new System.Windows.Forms.Label();
			this.TxtArcPrec = new System.Windows.Forms.TextBox();
			this.TxtStartCode = new System.Windows.Forms.TextBox();
			this.LblStartCode = new System.Windows.Forms.Label();
			this.LblEndCode = new System.Windows.Forms.Label();
			this.TabPageGCodeOutput = new System.Windows.Forms.TabPage();
			this.PnlEdit4 = new System.Windows.Forms.Panel();
			this.LblExecFileNote = new System.Windows.Forms.Label();
			this.LblGCode = new System.Windows.Forms.Label();
			this.BtnSaveFileName = new System.Windows.Forms.Button();
			this.LblSaveFileNote = new System.Windows.Forms.Label();
			this.BtnExecFileName = new System.Windows.Forms.Button();
			this.LblExecFileName = new System.Windows.Forms.Label();
			this.TxtExecFileName = new System.Windows.Forms.TextBox();
			this.TxtSaveFileName = new System.Windows.Forms.TextBox();
			this.LblSaveFileName = new System.Windows.Forms.Label();
			this.GrpGCodeOutput = new System.Windows.Forms.GroupBox();
			this.ChkSemicolonToNewline = new System.Windows.Forms.CheckBox();
			this.LblOutputCharSet = new System.Windows.Forms.Label();
			this.RbtnCharSetClassic = new System.Windows.Forms.RadioButton();
			this.RbtnCharSetSjis = new System.Windows.Forms.RadioButton();
			this.RbtnCharSetUtf8 = new System.Windows.Forms.RadioButton();
			this.TabPageRotation = new System.Windows.Forms.TabPage();
			this.PnlEdit2 = new System.Windows.Forms.Panel();
			this.CbxToolTipControl = new System.Windows.Forms.CheckBox();
			this.LblToolTipControl_MaxFeed = new System.Windows.Forms.Label();
			this.TxtToolTipControl_MaxFeed = new System.Windows.Forms.TextBox();
			this.LblOver4Axis = new System.Windows.Forms.Label();
			this.TxtSubdivide_MaxDepth = new System.Windows.Forms.TextBox();
			this.ChkFixFirstAnyC = new System.Windows.Forms.CheckBox();
			this.LblSubdivide_MaxDepth = new System.Windows.Forms.Label();
			this.LblRetractDeg = new System.Windows.Forms.Label();
			this.TxtSubdivide_RotDeg = new System.Windows.Forms.TextBox();
			this.TxtRetract_DetectDeg = new System.Windows.Forms.TextBox();
			this.LblSubdivide_RotDeg = new System.Windows.Forms.Label();
			this.LblSubdivide = new System.Windows.Forms.Label();
			this.LblRetract = new System.Windows.Forms.Label();
			this.LblOver5Axis = new System.Windows.Forms.Label();
			this.LblRecoverAddZ = new System.Windows.Forms.Label();
			this.TxtRetract_ApproachZAddRecover = new System.Windows.Forms.TextBox();
			this.TabPageGSim = new System.Windows.Forms.TabPage();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.TpSimBasic = new System.Windows.Forms.TabPage();
			this.PnlEdit3 = new System.Windows.Forms.Panel();
			this.CbxAcceptUnknownCode = new System.Windows.Forms.CheckBox();
			this.LblATCPosNote = new System.Windows.Forms.Label();
			this.TxtATCPos = new System.Windows.Forms.TextBox();
			this.LblATCPos = new System.Windows.Forms.Label();
			this.TxtSimPreModal = new System.Windows.Forms.TextBox();
			this.LblSimPreModal = new System.Windows.Forms.Label();
			this.BtnMachineSimFile = new System.Windows.Forms.Button();
			this.LblMachineSimFile = new System.Windows.Forms.Label();
			this.TxtSimFileName_Machine = new System.Windows.Forms.TextBox();
			this.BtnToolSimFile = new System.Windows.Forms.Button();
			this.LblToolSimFile = new System.Windows.Forms.Label();
			this.TxtSimFileName_Tool = new System.Windows.Forms.TextBox();
			this.LblG00Speed = new System.Windows.Forms.Label();
			this.LblInitialPosNote = new System.Windows.Forms.Label();
			this.TxtG00Feed = new System.Windows.Forms.TextBox();
			this.TxtInitialPos = new System.Windows.Forms.TextBox();
			this.LblInitialPos = new System.Windows.Forms.Label();
			this.LblATCCode = new System.Windows.Forms.Label();
			this.TxtATCCode = new System.Windows.Forms.TextBox();
			this.LblAPCCode = new System.Windows.Forms.Label();
			this.TxtAPCCode = new System.Windows.Forms.TextBox();
			this.LblLimitPlus = new System.Windows.Forms.Label();
			this.TxtLimitPlus = new System.Windows.Forms.TextBox();
			this.LblLimitMinus = new System.Windows.Forms.Label();
			this.TxtLimitMinus = new System.Windows.Forms.TextBox();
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
			this.label1 = new System.Windows.Forms.Label();
			this.EditTabCtrl.SuspendLayout();
			this.TabPageBasic.SuspendLayout();
			this.PnlEdit1.SuspendLayout();
			this.GrpAxisType.SuspendLayout();
			this.TabPageGCodeOutput.SuspendLayout();
			this.PnlEdit4.SuspendLayout();
			this.GrpGCodeOutput.SuspendLayout();
			this.TabPageRotation.SuspendLayout();
			this.PnlEdit2.SuspendLayout();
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
			this.CbxName.TabIndex = 4;
			// 
			// EditTabCtrl
			// 
			this.EditTabCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.EditTabCtrl.Controls.Add(this.TabPageBasic);
			this.EditTabCtrl.Controls.Add(this.TabPageGCodeOutput);
			this.EditTabCtrl.Controls.Add(this.TabPageRotation);
			this.EditTabCtrl.Controls.Add(this.TabPageGSim);
			this.EditTabCtrl.Location = new System.Drawing.Point(3, 52);
			this.EditTabCtrl.Name = "EditTabCtrl";
			this.EditTabCtrl.SelectedIndex = 0;
			this.EditTabCtrl.Size = new System.Drawing.Size(754, 500);
			this.EditTabCtrl.TabIndex = 3;
			// 
			// TabPageBasic
			// 
			this.TabPageBasic.Controls.Add(this.PnlEdit1);
			this.TabPageBasic.Location = new System.Drawing.Point(4, 24);
			this.TabPageBasic.Name = "TabPageBasic";
			this.TabPageBasic.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageBasic.Size = new System.Drawing.Size(746, 472);
			this.TabPageBasic.TabIndex = 0;
			this.TabPageBasic.Text = "基本設定/開始終了コード";
			this.TabPageBasic.UseVisualStyleBackColor = true;
			// 
			// PnlEdit1
			// 
			this.PnlEdit1.Controls.Add(this.LblCodeType);
			this.PnlEdit1.Controls.Add(this.TxtEndCode);
			this.PnlEdit1.Controls.Add(this.TxtCodeType);
			this.PnlEdit1.Controls.Add(this.GrpAxisType);
			this.PnlEdit1.Controls.Add(this.LblArcPrec);
			this.PnlEdit1.Controls.Add(this.TxtArcPrec);
			this.PnlEdit1.Controls.Add(this.TxtStartCode);
			this.PnlEdit1.Controls.Add(this.LblStartCode);
			this.PnlEdit1.Controls.Add(this.LblEndCode);
			this.PnlEdit1.Location = new System.Drawing.Point(6, 6);
			this.PnlEdit1.Name = "PnlEdit1";
			this.PnlEdit1.Size = new System.Drawing.Size(734, 460);
			this.PnlEdit1.TabIndex = 29;
			// 
			// LblCodeType
			// 
			this.LblCodeType.Location = new System.Drawing.Point(67, 21);
			this.LblCodeType.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblCodeType.Name = "LblCodeType";
			this.LblCodeType.Size = new System.Drawing.Size(90, 15);
			this.LblCodeType.TabIndex = 0;
			this.LblCodeType.Text = "コード種類";
			this.LblCodeType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtEndCode
			// 
			this.TxtEndCode.Location = new System.Drawing.Point(165, 202);
			this.TxtEndCode.Margin = new System.Windows.Forms.Padding(2);
			this.TxtEndCode.Multiline = true;
			this.TxtEndCode.Name = "TxtEndCode";
			this.TxtEndCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtEndCode.Size = new System.Drawing.Size(476, 76);
			this.TxtEndCode.TabIndex = 12;
			// 
			// TxtCodeType
			// 
			this.TxtCodeType.Location = new System.Drawing.Point(161, 18);
			this.TxtCodeType.Margin = new System.Windows.Forms.Padding(2);
			this.TxtCodeType.Name = "TxtCodeType";
			this.TxtCodeType.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtCodeType.Size = new System.Drawing.Size(192, 23);
			this.TxtCodeType.TabIndex = 1;
			// 
			// GrpAxisType
			// 
			this.GrpAxisType.Controls.Add(this.RbXYZ);
			this.GrpAxisType.Controls.Add(this.RbBF6Ax);
			this.GrpAxisType.Controls.Add(this.RbXYZA);
			this.GrpAxisType.Controls.Add(this.RbXYZAC);
			this.GrpAxisType.Controls.Add(this.RbXYZB);
			this.GrpAxisType.Location = new System.Drawing.Point(165, 57);
			this.GrpAxisType.Name = "GrpAxisType";
			this.GrpAxisType.Size = new System.Drawing.Size(476, 61);
			this.GrpAxisType.TabIndex = 26;
			this.GrpAxisType.TabStop = false;
			this.GrpAxisType.Text = "機械軸";
			// 
			// RbXYZ
			// 
			this.RbXYZ.AutoSize = true;
			this.RbXYZ.Location = new System.Drawing.Point(82, 22);
			this.RbXYZ.Name = "RbXYZ";
			this.RbXYZ.Size = new System.Drawing.Size(46, 19);
			this.RbXYZ.TabIndex = 21;
			this.RbXYZ.TabStop = true;
			this.RbXYZ.Text = "XYZ";
			this.RbXYZ.UseVisualStyleBackColor = true;
			// 
			// RbBF6Ax
			// 
			this.RbBF6Ax.AutoSize = true;
			this.RbBF6Ax.Location = new System.Drawing.Point(373, 22);
			this.RbBF6Ax.Name = "RbBF6Ax";
			this.RbBF6Ax.Size = new System.Drawing.Size(66, 19);
			this.RbBF6Ax.TabIndex = 25;
			this.RbBF6Ax.TabStop = true;
			this.RbBF6Ax.Text = "BF6Axis";
			this.RbBF6Ax.UseVisualStyleBackColor = true;
			// 
			// RbXYZA
			// 
			this.RbXYZA.AutoSize = true;
			this.RbXYZA.Location = new System.Drawing.Point(149, 22);
			this.RbXYZA.Name = "RbXYZA";
			this.RbXYZA.Size = new System.Drawing.Size(54, 19);
			this.RbXYZA.TabIndex = 22;
			this.RbXYZA.TabStop = true;
			this.RbXYZA.Text = "XYZA";
			this.RbXYZA.UseVisualStyleBackColor = true;
			// 
			// RbXYZAC
			// 
			this.RbXYZAC.AutoSize = true;
			this.RbXYZAC.Location = new System.Drawing.Point(294, 22);
			this.RbXYZAC.Name = "RbXYZAC";
			this.RbXYZAC.Size = new System.Drawing.Size(61, 19);
			this.RbXYZAC.TabIndex = 24;
			this.RbXYZAC.TabStop = true;
			this.RbXYZAC.Text = "XYZAC";
			this.RbXYZAC.UseVisualStyleBackColor = true;
			// 
			// RbXYZB
			// 
			this.RbXYZB.AutoSize = true;
			this.RbXYZB.Location = new System.Drawing.Point(222, 22);
			this.RbXYZB.Name = "RbXYZB";
			this.RbXYZB.Size = new System.Drawing.Size(53, 19);
			this.RbXYZB.TabIndex = 23;
			this.RbXYZB.TabStop = true;
			this.RbXYZB.Text = "XYZB";
			this.RbXYZB.UseVisualStyleBackColor = true;
			// 
			// LblArcPrec
			// 
			this.LblArcPrec.AutoSize = true;
			this.LblArcPrec.BackColor = System.Drawing.Color.Transparent;
			this.LblArcPrec.Location = new System.Drawing.Point(525, 21);
			this.LblArcPrec.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblArcPrec.Name = "LblArcPrec";
			this.LblArcPrec.Size = new System.Drawing.Size(79, 15);
			this.LblArcPrec.TabIndex = 2;
			this.LblArcPrec.Text = "円弧変換精度";
			// 
			// TxtArcPrec
			// 
			this.TxtArcPrec.Location = new System.Drawing.Point(615, 18);
			this.TxtArcPrec.Margin = new System.Windows.Forms.Padding(2);
			this.TxtArcPrec.Name = "TxtArcPrec";
			this.TxtArcPrec.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtArcPrec.Size = new System.Drawing.Size(71, 23);
			this.TxtArcPrec.TabIndex = 3;
			this.TxtArcPrec.Text = "0.000";
			this.TxtArcPrec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// TxtStartCode
			// 
			this.TxtStartCode.Location = new System.Drawing.Point(165, 128);
			this.TxtStartCode.Margin = new System.Windows.Forms.Padding(2);
			this.TxtStartCode.Multiline = true;
			this.TxtStartCode.Name = "TxtStartCode";
			this.TxtStartCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtStartCode.Size = new System.Drawing.Size(476, 70);
			this.TxtStartCode.TabIndex = 10;
			// 
			// LblStartCode
			// 
			this.LblStartCode.Location = new System.Drawing.Point(67, 128);
			this.LblStartCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblStartCode.Name = "LblStartCode";
			this.LblStartCode.Size = new System.Drawing.Size(90, 15);
			this.LblStartCode.TabIndex = 9;
			this.LblStartCode.Text = "開始コード";
			this.LblStartCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// LblEndCode
			// 
			this.LblEndCode.Location = new System.Drawing.Point(67, 202);
			this.LblEndCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblEndCode.Name = "LblEndCode";
			this.LblEndCode.Size = new System.Drawing.Size(90, 15);
			this.LblEndCode.TabIndex = 11;
			this.LblEndCode.Text = "終了コード";
			this.LblEndCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TabPageGCodeOutput
			// 
			this.TabPageGCodeOutput.Controls.Add(this.PnlEdit4);
			this.TabPageGCodeOutput.Location = new System.Drawing.Point(4, 24);
			this.TabPageGCodeOutput.Name = "TabPageGCodeOutput";
			this.TabPageGCodeOutput.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageGCodeOutput.Size = new System.Drawing.Size(746, 472);
			this.TabPageGCodeOutput.TabIndex = 3;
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
			this.PnlEdit4.Controls.Add(this.LblExecFileName);
			this.PnlEdit4.Controls.Add(this.TxtExecFileName);
			this.PnlEdit4.Controls.Add(this.TxtSaveFileName);
			this.PnlEdit4.Controls.Add(this.LblSaveFileName);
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
			this.LblExecFileNote.TabIndex = 37;
			this.LblExecFileNote.Text = "指定のプログラムで機械コードファイルを開くように実行します。指定しない場合は実行されません";
			// 
			// LblGCode
			// 
			this.LblGCode.Location = new System.Drawing.Point(14, 231);
			this.LblGCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblGCode.Name = "LblGCode";
			this.LblGCode.Size = new System.Drawing.Size(168, 26);
			this.LblGCode.TabIndex = 36;
			this.LblGCode.Text = "機械コード保存・編集プログラム";
			this.LblGCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// BtnSaveFileName
			// 
			this.BtnSaveFileName.Location = new System.Drawing.Point(626, 257);
			this.BtnSaveFileName.Margin = new System.Windows.Forms.Padding(2);
			this.BtnSaveFileName.Name = "BtnSaveFileName";
			this.BtnSaveFileName.Size = new System.Drawing.Size(70, 26);
			this.BtnSaveFileName.TabIndex = 31;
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
			this.LblSaveFileNote.Size = new System.Drawing.Size(399, 15);
			this.LblSaveFileNote.TabIndex = 32;
			this.LblSaveFileNote.Text = "ファイル名のみ指定した場合のパスはデスクトップ。全く指定しない場合は都度選択。";
			// 
			// BtnExecFileName
			// 
			this.BtnExecFileName.Location = new System.Drawing.Point(626, 309);
			this.BtnExecFileName.Margin = new System.Windows.Forms.Padding(2);
			this.BtnExecFileName.Name = "BtnExecFileName";
			this.BtnExecFileName.Size = new System.Drawing.Size(70, 26);
			this.BtnExecFileName.TabIndex = 35;
			this.BtnExecFileName.Text = "指定";
			this.BtnExecFileName.UseVisualStyleBackColor = true;
			this.BtnExecFileName.Click += new System.EventHandler(this.BtnExecFileName_Click);
			// 
			// LblExecFileName
			// 
			this.LblExecFileName.Location = new System.Drawing.Point(77, 314);
			this.LblExecFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblExecFileName.Name = "LblExecFileName";
			this.LblExecFileName.Size = new System.Drawing.Size(89, 15);
			this.LblExecFileName.TabIndex = 33;
			this.LblExecFileName.Text = "実行ファイル名";
			this.LblExecFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtExecFileName
			// 
			this.TxtExecFileName.Location = new System.Drawing.Point(172, 311);
			this.TxtExecFileName.Margin = new System.Windows.Forms.Padding(2);
			this.TxtExecFileName.Name = "TxtExecFileName";
			this.TxtExecFileName.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtExecFileName.Size = new System.Drawing.Size(450, 23);
			this.TxtExecFileName.TabIndex = 34;
			// 
			// TxtSaveFileName
			// 
			this.TxtSaveFileName.Location = new System.Drawing.Point(172, 259);
			this.TxtSaveFileName.Margin = new System.Windows.Forms.Padding(2);
			this.TxtSaveFileName.Name = "TxtSaveFileName";
			this.TxtSaveFileName.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtSaveFileName.Size = new System.Drawing.Size(450, 23);
			this.TxtSaveFileName.TabIndex = 30;
			// 
			// LblSaveFileName
			// 
			this.LblSaveFileName.Location = new System.Drawing.Point(77, 262);
			this.LblSaveFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblSaveFileName.Name = "LblSaveFileName";
			this.LblSaveFileName.Size = new System.Drawing.Size(89, 15);
			this.LblSaveFileName.TabIndex = 29;
			this.LblSaveFileName.Text = "保存ファイル名";
			this.LblSaveFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// GrpGCodeOutput
			// 
			this.GrpGCodeOutput.Controls.Add(this.ChkSemicolonToNewline);
			this.GrpGCodeOutput.Controls.Add(this.LblOutputCharSet);
			this.GrpGCodeOutput.Controls.Add(this.RbtnCharSetClassic);
			this.GrpGCodeOutput.Controls.Add(this.RbtnCharSetSjis);
			this.GrpGCodeOutput.Controls.Add(this.RbtnCharSetUtf8);
			this.GrpGCodeOutput.Location = new System.Drawing.Point(12, 12);
			this.GrpGCodeOutput.Name = "GrpGCodeOutput";
			this.GrpGCodeOutput.Size = new System.Drawing.Size(300, 160);
			this.GrpGCodeOutput.TabIndex = 0;
			this.GrpGCodeOutput.TabStop = false;
			this.GrpGCodeOutput.Text = "機械コード出力";
			// 
			// ChkSemicolonToNewline
			// 
			this.ChkSemicolonToNewline.AutoSize = true;
			this.ChkSemicolonToNewline.Location = new System.Drawing.Point(12, 28);
			this.ChkSemicolonToNewline.Name = "ChkSemicolonToNewline";
			this.ChkSemicolonToNewline.Size = new System.Drawing.Size(131, 19);
			this.ChkSemicolonToNewline.TabIndex = 0;
			this.ChkSemicolonToNewline.Text = "「;」を改行コードに変換";
			this.ChkSemicolonToNewline.UseVisualStyleBackColor = true;
			// 
			// LblOutputCharSet
			// 
			this.LblOutputCharSet.AutoSize = true;
			this.LblOutputCharSet.Location = new System.Drawing.Point(12, 60);
			this.LblOutputCharSet.Name = "LblOutputCharSet";
			this.LblOutputCharSet.Size = new System.Drawing.Size(79, 15);
			this.LblOutputCharSet.TabIndex = 1;
			this.LblOutputCharSet.Text = "出力文字コード";
			// 
			// RbtnCharSetClassic
			// 
			this.RbtnCharSetClassic.AutoSize = true;
			this.RbtnCharSetClassic.Location = new System.Drawing.Point(24, 82);
			this.RbtnCharSetClassic.Name = "RbtnCharSetClassic";
			this.RbtnCharSetClassic.Size = new System.Drawing.Size(117, 19);
			this.RbtnCharSetClassic.TabIndex = 2;
			this.RbtnCharSetClassic.Text = "CLASSIC (FANUC)";
			this.RbtnCharSetClassic.UseVisualStyleBackColor = true;
			// 
			// RbtnCharSetSjis
			// 
			this.RbtnCharSetSjis.AutoSize = true;
			this.RbtnCharSetSjis.Location = new System.Drawing.Point(24, 107);
			this.RbtnCharSetSjis.Name = "RbtnCharSetSjis";
			this.RbtnCharSetSjis.Size = new System.Drawing.Size(100, 19);
			this.RbtnCharSetSjis.TabIndex = 3;
			this.RbtnCharSetSjis.Text = "SJIS (MELDAS)";
			this.RbtnCharSetSjis.UseVisualStyleBackColor = true;
			// 
			// RbtnCharSetUtf8
			// 
			this.RbtnCharSetUtf8.AutoSize = true;
			this.RbtnCharSetUtf8.Checked = true;
			this.RbtnCharSetUtf8.Location = new System.Drawing.Point(24, 132);
			this.RbtnCharSetUtf8.Name = "RbtnCharSetUtf8";
			this.RbtnCharSetUtf8.Size = new System.Drawing.Size(118, 19);
			this.RbtnCharSetUtf8.TabIndex = 4;
			this.RbtnCharSetUtf8.TabStop = true;
			this.RbtnCharSetUtf8.Text = "UTF-8 (LinuxCNC)";
			this.RbtnCharSetUtf8.UseVisualStyleBackColor = true;
			// 
			// TabPageRotation
			// 
			this.TabPageRotation.Controls.Add(this.PnlEdit2);
			this.TabPageRotation.Location = new System.Drawing.Point(4, 24);
			this.TabPageRotation.Name = "TabPageRotation";
			this.TabPageRotation.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageRotation.Size = new System.Drawing.Size(746, 472);
			this.TabPageRotation.TabIndex = 1;
			this.TabPageRotation.Text = "回転軸";
			this.TabPageRotation.UseVisualStyleBackColor = true;
			// 
			// PnlEdit2
			// 
			this.PnlEdit2.Controls.Add(this.CbxToolTipControl);
			this.PnlEdit2.Controls.Add(this.LblToolTipControl_MaxFeed);
			this.PnlEdit2.Controls.Add(this.TxtToolTipControl_MaxFeed);
			this.PnlEdit2.Controls.Add(this.LblOver4Axis);
			this.PnlEdit2.Controls.Add(this.TxtSubdivide_MaxDepth);
			this.PnlEdit2.Controls.Add(this.ChkFixFirstAnyC);
			this.PnlEdit2.Controls.Add(this.LblSubdivide_MaxDepth);
			this.PnlEdit2.Controls.Add(this.LblRetractDeg);
			this.PnlEdit2.Controls.Add(this.TxtSubdivide_RotDeg);
			this.PnlEdit2.Controls.Add(this.TxtRetract_DetectDeg);
			this.PnlEdit2.Controls.Add(this.LblSubdivide_RotDeg);
			this.PnlEdit2.Controls.Add(this.LblSubdivide);
			this.PnlEdit2.Controls.Add(this.LblRetract);
			this.PnlEdit2.Controls.Add(this.LblOver5Axis);
			this.PnlEdit2.Controls.Add(this.LblRecoverAddZ);
			this.PnlEdit2.Controls.Add(this.TxtRetract_ApproachZAddRecover);
			this.PnlEdit2.Location = new System.Drawing.Point(7, 6);
			this.PnlEdit2.Name = "PnlEdit2";
			this.PnlEdit2.Size = new System.Drawing.Size(353, 404);
			this.PnlEdit2.TabIndex = 15;
			// 
			// CbxToolTipControl
			// 
			this.CbxToolTipControl.AutoSize = true;
			this.CbxToolTipControl.Location = new System.Drawing.Point(22, 158);
			this.CbxToolTipControl.Name = "CbxToolTipControl";
			this.CbxToolTipControl.Size = new System.Drawing.Size(110, 19);
			this.CbxToolTipControl.TabIndex = 15;
			this.CbxToolTipControl.Text = "先端点速度制御";
			this.CbxToolTipControl.UseVisualStyleBackColor = true;
			// 
			// LblToolTipControl_MaxFeed
			// 
			this.LblToolTipControl_MaxFeed.BackColor = System.Drawing.Color.Transparent;
			this.LblToolTipControl_MaxFeed.Location = new System.Drawing.Point(37, 180);
			this.LblToolTipControl_MaxFeed.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblToolTipControl_MaxFeed.Name = "LblToolTipControl_MaxFeed";
			this.LblToolTipControl_MaxFeed.Size = new System.Drawing.Size(151, 20);
			this.LblToolTipControl_MaxFeed.TabIndex = 17;
			this.LblToolTipControl_MaxFeed.Text = "最大出力速度 F";
			this.LblToolTipControl_MaxFeed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtToolTipControl_MaxFeed
			// 
			this.TxtToolTipControl_MaxFeed.Location = new System.Drawing.Point(192, 177);
			this.TxtToolTipControl_MaxFeed.Margin = new System.Windows.Forms.Padding(2);
			this.TxtToolTipControl_MaxFeed.Name = "TxtToolTipControl_MaxFeed";
			this.TxtToolTipControl_MaxFeed.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtToolTipControl_MaxFeed.Size = new System.Drawing.Size(71, 23);
			this.TxtToolTipControl_MaxFeed.TabIndex = 18;
			this.TxtToolTipControl_MaxFeed.Text = "8000";
			this.TxtToolTipControl_MaxFeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// LblOver4Axis
			// 
			this.LblOver4Axis.BackColor = System.Drawing.Color.Transparent;
			this.LblOver4Axis.Location = new System.Drawing.Point(8, 9);
			this.LblOver4Axis.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblOver4Axis.Name = "LblOver4Axis";
			this.LblOver4Axis.Size = new System.Drawing.Size(109, 15);
			this.LblOver4Axis.TabIndex = 0;
			this.LblOver4Axis.Text = "4軸以上";
			this.LblOver4Axis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TxtSubdivide_MaxDepth
			// 
			this.TxtSubdivide_MaxDepth.Location = new System.Drawing.Point(192, 364);
			this.TxtSubdivide_MaxDepth.Margin = new System.Windows.Forms.Padding(2);
			this.TxtSubdivide_MaxDepth.Name = "TxtSubdivide_MaxDepth";
			this.TxtSubdivide_MaxDepth.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtSubdivide_MaxDepth.Size = new System.Drawing.Size(71, 23);
			this.TxtSubdivide_MaxDepth.TabIndex = 14;
			this.TxtSubdivide_MaxDepth.Text = "0.000";
			this.TxtSubdivide_MaxDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// ChkFixFirstAnyC
			// 
			this.ChkFixFirstAnyC.AutoSize = true;
			this.ChkFixFirstAnyC.Location = new System.Drawing.Point(37, 284);
			this.ChkFixFirstAnyC.Name = "ChkFixFirstAnyC";
			this.ChkFixFirstAnyC.Size = new System.Drawing.Size(148, 19);
			this.ChkFixFirstAnyC.TabIndex = 9;
			this.ChkFixFirstAnyC.Text = "C軸の任意位置を逆修正";
			this.ChkFixFirstAnyC.UseVisualStyleBackColor = true;
			// 
			// LblSubdivide_MaxDepth
			// 
			this.LblSubdivide_MaxDepth.BackColor = System.Drawing.Color.Transparent;
			this.LblSubdivide_MaxDepth.Location = new System.Drawing.Point(37, 364);
			this.LblSubdivide_MaxDepth.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblSubdivide_MaxDepth.Name = "LblSubdivide_MaxDepth";
			this.LblSubdivide_MaxDepth.Size = new System.Drawing.Size(151, 20);
			this.LblSubdivide_MaxDepth.TabIndex = 13;
			this.LblSubdivide_MaxDepth.Text = "細分割\u3000最大深さ";
			this.LblSubdivide_MaxDepth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// LblRetractDeg
			// 
			this.LblRetractDeg.BackColor = System.Drawing.Color.Transparent;
			this.LblRetractDeg.Location = new System.Drawing.Point(37, 59);
			this.LblRetractDeg.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblRetractDeg.Name = "LblRetractDeg";
			this.LblRetractDeg.Size = new System.Drawing.Size(151, 20);
			this.LblRetractDeg.TabIndex = 2;
			this.LblRetractDeg.Text = "リトラクト検出( Deg )";
			this.LblRetractDeg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtSubdivide_RotDeg
			// 
			this.TxtSubdivide_RotDeg.Location = new System.Drawing.Point(192, 339);
			this.TxtSubdivide_RotDeg.Margin = new System.Windows.Forms.Padding(2);
			this.TxtSubdivide_RotDeg.Name = "TxtSubdivide_RotDeg";
			this.TxtSubdivide_RotDeg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtSubdivide_RotDeg.Size = new System.Drawing.Size(71, 23);
			this.TxtSubdivide_RotDeg.TabIndex = 12;
			this.TxtSubdivide_RotDeg.Text = "0.000";
			this.TxtSubdivide_RotDeg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// TxtRetract_DetectDeg
			// 
			this.TxtRetract_DetectDeg.Location = new System.Drawing.Point(192, 59);
			this.TxtRetract_DetectDeg.Margin = new System.Windows.Forms.Padding(2);
			this.TxtRetract_DetectDeg.Name = "TxtRetract_DetectDeg";
			this.TxtRetract_DetectDeg.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtRetract_DetectDeg.Size = new System.Drawing.Size(71, 23);
			this.TxtRetract_DetectDeg.TabIndex = 3;
			this.TxtRetract_DetectDeg.Text = "0.000";
			this.TxtRetract_DetectDeg.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// LblSubdivide_RotDeg
			// 
			this.LblSubdivide_RotDeg.BackColor = System.Drawing.Color.Transparent;
			this.LblSubdivide_RotDeg.Location = new System.Drawing.Point(37, 339);
			this.LblSubdivide_RotDeg.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblSubdivide_RotDeg.Name = "LblSubdivide_RotDeg";
			this.LblSubdivide_RotDeg.Size = new System.Drawing.Size(151, 20);
			this.LblSubdivide_RotDeg.TabIndex = 11;
			this.LblSubdivide_RotDeg.Text = "細分割 回転角 (Deg)";
			this.LblSubdivide_RotDeg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// LblSubdivide
			// 
			this.LblSubdivide.AutoSize = true;
			this.LblSubdivide.BackColor = System.Drawing.Color.Transparent;
			this.LblSubdivide.Location = new System.Drawing.Point(37, 315);
			this.LblSubdivide.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblSubdivide.Name = "LblSubdivide";
			this.LblSubdivide.Size = new System.Drawing.Size(43, 15);
			this.LblSubdivide.TabIndex = 10;
			this.LblSubdivide.Text = "細分割";
			// 
			// LblRetract
			// 
			this.LblRetract.AutoSize = true;
			this.LblRetract.BackColor = System.Drawing.Color.Transparent;
			this.LblRetract.Location = new System.Drawing.Point(25, 36);
			this.LblRetract.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblRetract.Name = "LblRetract";
			this.LblRetract.Size = new System.Drawing.Size(48, 15);
			this.LblRetract.TabIndex = 1;
			this.LblRetract.Text = "リトラクト";
			// 
			// LblOver5Axis
			// 
			this.LblOver5Axis.BackColor = System.Drawing.Color.Transparent;
			this.LblOver5Axis.Location = new System.Drawing.Point(8, 254);
			this.LblOver5Axis.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblOver5Axis.Name = "LblOver5Axis";
			this.LblOver5Axis.Size = new System.Drawing.Size(109, 15);
			this.LblOver5Axis.TabIndex = 8;
			this.LblOver5Axis.Text = "5軸以上";
			this.LblOver5Axis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LblRecoverAddZ
			// 
			this.LblRecoverAddZ.BackColor = System.Drawing.Color.Transparent;
			this.LblRecoverAddZ.Location = new System.Drawing.Point(79, 96);
			this.LblRecoverAddZ.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblRecoverAddZ.Name = "LblRecoverAddZ";
			this.LblRecoverAddZ.Size = new System.Drawing.Size(109, 15);
			this.LblRecoverAddZ.TabIndex = 6;
			this.LblRecoverAddZ.Text = "復帰Z加算";
			this.LblRecoverAddZ.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtRetract_ApproachZAddRecover
			// 
			this.TxtRetract_ApproachZAddRecover.Location = new System.Drawing.Point(192, 93);
			this.TxtRetract_ApproachZAddRecover.Margin = new System.Windows.Forms.Padding(2);
			this.TxtRetract_ApproachZAddRecover.Name = "TxtRetract_ApproachZAddRecover";
			this.TxtRetract_ApproachZAddRecover.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtRetract_ApproachZAddRecover.Size = new System.Drawing.Size(71, 23);
			this.TxtRetract_ApproachZAddRecover.TabIndex = 7;
			this.TxtRetract_ApproachZAddRecover.Text = "0.000";
			this.TxtRetract_ApproachZAddRecover.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// TabPageGSim
			// 
			this.TabPageGSim.Controls.Add(this.tabControl1);
			this.TabPageGSim.Location = new System.Drawing.Point(4, 24);
			this.TabPageGSim.Name = "TabPageGSim";
			this.TabPageGSim.Padding = new System.Windows.Forms.Padding(3);
			this.TabPageGSim.Size = new System.Drawing.Size(746, 472);
			this.TabPageGSim.TabIndex = 2;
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
			this.tabControl1.Size = new System.Drawing.Size(734, 460);
			this.tabControl1.TabIndex = 14;
			// 
			// TpSimBasic
			// 
			this.TpSimBasic.Controls.Add(this.PnlEdit3);
			this.TpSimBasic.Location = new System.Drawing.Point(4, 24);
			this.TpSimBasic.Name = "TpSimBasic";
			this.TpSimBasic.Padding = new System.Windows.Forms.Padding(3);
			this.TpSimBasic.Size = new System.Drawing.Size(726, 432);
			this.TpSimBasic.TabIndex = 0;
			this.TpSimBasic.Text = "シミュレーション設定";
			this.TpSimBasic.UseVisualStyleBackColor = true;
			// 
			// PnlEdit3
			// 
			this.PnlEdit3.Controls.Add(this.label1);
			this.PnlEdit3.Controls.Add(this.CbxAcceptUnknownCode);
			this.PnlEdit3.Controls.Add(this.LblATCPosNote);
			this.PnlEdit3.Controls.Add(this.TxtATCPos);
			this.PnlEdit3.Controls.Add(this.LblATCPos);
			this.PnlEdit3.Controls.Add(this.TxtSimPreModal);
			this.PnlEdit3.Controls.Add(this.LblSimPreModal);
			this.PnlEdit3.Controls.Add(this.BtnMachineSimFile);
			this.PnlEdit3.Controls.Add(this.LblMachineSimFile);
			this.PnlEdit3.Controls.Add(this.TxtSimFileName_Machine);
			this.PnlEdit3.Controls.Add(this.BtnToolSimFile);
			this.PnlEdit3.Controls.Add(this.LblToolSimFile);
			this.PnlEdit3.Controls.Add(this.TxtSimFileName_Tool);
			this.PnlEdit3.Controls.Add(this.LblG00Speed);
			this.PnlEdit3.Controls.Add(this.LblInitialPosNote);
			this.PnlEdit3.Controls.Add(this.TxtG00Feed);
			this.PnlEdit3.Controls.Add(this.TxtInitialPos);
			this.PnlEdit3.Controls.Add(this.LblInitialPos);
			this.PnlEdit3.Controls.Add(this.LblATCCode);
			this.PnlEdit3.Controls.Add(this.TxtATCCode);
			this.PnlEdit3.Controls.Add(this.LblAPCCode);
			this.PnlEdit3.Controls.Add(this.TxtAPCCode);
			this.PnlEdit3.Controls.Add(this.LblLimitPlus);
			this.PnlEdit3.Controls.Add(this.TxtLimitPlus);
			this.PnlEdit3.Controls.Add(this.LblLimitMinus);
			this.PnlEdit3.Controls.Add(this.TxtLimitMinus);
			this.PnlEdit3.Location = new System.Drawing.Point(6, 6);
			this.PnlEdit3.Name = "PnlEdit3";
			this.PnlEdit3.Size = new System.Drawing.Size(590, 420);
			this.PnlEdit3.TabIndex = 13;
			// 
			// CbxAcceptUnknownCode
			// 
			this.CbxAcceptUnknownCode.AutoSize = true;
			this.CbxAcceptUnknownCode.Location = new System.Drawing.Point(108, 63);
			this.CbxAcceptUnknownCode.Name = "CbxAcceptUnknownCode";
			this.CbxAcceptUnknownCode.Size = new System.Drawing.Size(229, 19);
			this.CbxAcceptUnknownCode.TabIndex = 19;
			this.CbxAcceptUnknownCode.Text = "機械にサポートされない指令をエラーにしない";
			this.CbxAcceptUnknownCode.UseVisualStyleBackColor = true;
			// 
			// LblATCPosNote
			// 
			this.LblATCPosNote.AutoSize = true;
			this.LblATCPosNote.Location = new System.Drawing.Point(108, 357);
			this.LblATCPosNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblATCPosNote.Name = "LblATCPosNote";
			this.LblATCPosNote.Size = new System.Drawing.Size(383, 15);
			this.LblATCPosNote.TabIndex = 14;
			this.LblATCPosNote.Text = "未入力の場合はアニメーションなし/X,Y,Z,A,B,C,U,V,W 形式(指定ないものは0）";
			// 
			// TxtATCPos
			// 
			this.TxtATCPos.Location = new System.Drawing.Point(108, 332);
			this.TxtATCPos.Margin = new System.Windows.Forms.Padding(2);
			this.TxtATCPos.Name = "TxtATCPos";
			this.TxtATCPos.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtATCPos.Size = new System.Drawing.Size(439, 23);
			this.TxtATCPos.TabIndex = 15;
			this.TxtATCPos.Text = "200,150,200";
			// 
			// LblATCPos
			// 
			this.LblATCPos.Location = new System.Drawing.Point(10, 332);
			this.LblATCPos.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblATCPos.Name = "LblATCPos";
			this.LblATCPos.Size = new System.Drawing.Size(90, 15);
			this.LblATCPos.TabIndex = 14;
			this.LblATCPos.Text = "ATC交換位置";
			this.LblATCPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtSimPreModal
			// 
			this.TxtSimPreModal.Location = new System.Drawing.Point(108, 87);
			this.TxtSimPreModal.Margin = new System.Windows.Forms.Padding(2);
			this.TxtSimPreModal.Name = "TxtSimPreModal";
			this.TxtSimPreModal.Size = new System.Drawing.Size(439, 23);
			this.TxtSimPreModal.TabIndex = 18;
			// 
			// LblSimPreModal
			// 
			this.LblSimPreModal.Location = new System.Drawing.Point(14, 92);
			this.LblSimPreModal.Name = "LblSimPreModal";
			this.LblSimPreModal.Size = new System.Drawing.Size(86, 18);
			this.LblSimPreModal.TabIndex = 17;
			this.LblSimPreModal.Text = "PreModal";
			this.LblSimPreModal.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// BtnMachineSimFile
			// 
			this.BtnMachineSimFile.Location = new System.Drawing.Point(504, 14);
			this.BtnMachineSimFile.Margin = new System.Windows.Forms.Padding(2);
			this.BtnMachineSimFile.Name = "BtnMachineSimFile";
			this.BtnMachineSimFile.Size = new System.Drawing.Size(70, 26);
			this.BtnMachineSimFile.TabIndex = 16;
			this.BtnMachineSimFile.Text = "指定";
			this.BtnMachineSimFile.UseVisualStyleBackColor = true;
			this.BtnMachineSimFile.Click += new System.EventHandler(this.BtnMachineSimFile_Click);
			// 
			// LblMachineSimFile
			// 
			this.LblMachineSimFile.Location = new System.Drawing.Point(14, 17);
			this.LblMachineSimFile.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblMachineSimFile.Name = "LblMachineSimFile";
			this.LblMachineSimFile.Size = new System.Drawing.Size(90, 15);
			this.LblMachineSimFile.TabIndex = 13;
			this.LblMachineSimFile.Text = "機械SIMファイル";
			this.LblMachineSimFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtSimFileName_Machine
			// 
			this.TxtSimFileName_Machine.Location = new System.Drawing.Point(108, 14);
			this.TxtSimFileName_Machine.Margin = new System.Windows.Forms.Padding(2);
			this.TxtSimFileName_Machine.Name = "TxtSimFileName_Machine";
			this.TxtSimFileName_Machine.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtSimFileName_Machine.Size = new System.Drawing.Size(392, 23);
			this.TxtSimFileName_Machine.TabIndex = 14;
			this.TxtSimFileName_Machine.Text = "4000";
			// 
			// BtnToolSimFile
			// 
			this.BtnToolSimFile.Location = new System.Drawing.Point(504, 40);
			this.BtnToolSimFile.Margin = new System.Windows.Forms.Padding(2);
			this.BtnToolSimFile.Name = "BtnToolSimFile";
			this.BtnToolSimFile.Size = new System.Drawing.Size(70, 26);
			this.BtnToolSimFile.TabIndex = 21;
			this.BtnToolSimFile.Text = "指定";
			this.BtnToolSimFile.UseVisualStyleBackColor = true;
			this.BtnToolSimFile.Click += new System.EventHandler(this.BtnToolSimFile_Click);
			// 
			// LblToolSimFile
			// 
			this.LblToolSimFile.Location = new System.Drawing.Point(14, 43);
			this.LblToolSimFile.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblToolSimFile.Name = "LblToolSimFile";
			this.LblToolSimFile.Size = new System.Drawing.Size(90, 15);
			this.LblToolSimFile.TabIndex = 20;
			this.LblToolSimFile.Text = "工具SIMファイル";
			this.LblToolSimFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtSimFileName_Tool
			// 
			this.TxtSimFileName_Tool.Location = new System.Drawing.Point(108, 40);
			this.TxtSimFileName_Tool.Margin = new System.Windows.Forms.Padding(2);
			this.TxtSimFileName_Tool.Name = "TxtSimFileName_Tool";
			this.TxtSimFileName_Tool.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtSimFileName_Tool.Size = new System.Drawing.Size(392, 23);
			this.TxtSimFileName_Tool.TabIndex = 22;
			// 
			// LblG00Speed
			// 
			this.LblG00Speed.Location = new System.Drawing.Point(14, 122);
			this.LblG00Speed.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblG00Speed.Name = "LblG00Speed";
			this.LblG00Speed.Size = new System.Drawing.Size(90, 15);
			this.LblG00Speed.TabIndex = 8;
			this.LblG00Speed.Text = "G00 速度";
			this.LblG00Speed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// LblInitialPosNote
			// 
			this.LblInitialPosNote.AutoSize = true;
			this.LblInitialPosNote.Location = new System.Drawing.Point(108, 250);
			this.LblInitialPosNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblInitialPosNote.Name = "LblInitialPosNote";
			this.LblInitialPosNote.Size = new System.Drawing.Size(128, 15);
			this.LblInitialPosNote.TabIndex = 12;
			this.LblInitialPosNote.Text = "形式: X,Y,Z,A,B,C,U,V,W";
			// 
			// TxtG00Feed
			// 
			this.TxtG00Feed.Location = new System.Drawing.Point(108, 119);
			this.TxtG00Feed.Margin = new System.Windows.Forms.Padding(2);
			this.TxtG00Feed.Name = "TxtG00Feed";
			this.TxtG00Feed.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtG00Feed.Size = new System.Drawing.Size(439, 23);
			this.TxtG00Feed.TabIndex = 9;
			this.TxtG00Feed.Text = "4000";
			// 
			// TxtInitialPos
			// 
			this.TxtInitialPos.Location = new System.Drawing.Point(108, 225);
			this.TxtInitialPos.Margin = new System.Windows.Forms.Padding(2);
			this.TxtInitialPos.Name = "TxtInitialPos";
			this.TxtInitialPos.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TxtInitialPos.Size = new System.Drawing.Size(439, 23);
			this.TxtInitialPos.TabIndex = 11;
			this.TxtInitialPos.Text = "200,150,200";
			// 
			// LblInitialPos
			// 
			this.LblInitialPos.Location = new System.Drawing.Point(10, 225);
			this.LblInitialPos.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblInitialPos.Name = "LblInitialPos";
			this.LblInitialPos.Size = new System.Drawing.Size(90, 13);
			this.LblInitialPos.TabIndex = 10;
			this.LblInitialPos.Text = "SIM初期位置";
			this.LblInitialPos.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// LblATCCode
			// 
			this.LblATCCode.Location = new System.Drawing.Point(10, 281);
			this.LblATCCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblATCCode.Name = "LblATCCode";
			this.LblATCCode.Size = new System.Drawing.Size(90, 15);
			this.LblATCCode.TabIndex = 20;
			this.LblATCCode.Text = "ATCコード";
			this.LblATCCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtATCCode
			// 
			this.TxtATCCode.Location = new System.Drawing.Point(108, 278);
			this.TxtATCCode.Margin = new System.Windows.Forms.Padding(2);
			this.TxtATCCode.Name = "TxtATCCode";
			this.TxtATCCode.Size = new System.Drawing.Size(439, 23);
			this.TxtATCCode.TabIndex = 21;
			// 
			// LblAPCCode
			// 
			this.LblAPCCode.Location = new System.Drawing.Point(10, 386);
			this.LblAPCCode.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblAPCCode.Name = "LblAPCCode";
			this.LblAPCCode.Size = new System.Drawing.Size(90, 15);
			this.LblAPCCode.TabIndex = 22;
			this.LblAPCCode.Text = "APCコード";
			this.LblAPCCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtAPCCode
			// 
			this.TxtAPCCode.Location = new System.Drawing.Point(108, 383);
			this.TxtAPCCode.Margin = new System.Windows.Forms.Padding(2);
			this.TxtAPCCode.Name = "TxtAPCCode";
			this.TxtAPCCode.Size = new System.Drawing.Size(439, 23);
			this.TxtAPCCode.TabIndex = 23;
			// 
			// LblLimitPlus
			// 
			this.LblLimitPlus.Location = new System.Drawing.Point(10, 155);
			this.LblLimitPlus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblLimitPlus.Name = "LblLimitPlus";
			this.LblLimitPlus.Size = new System.Drawing.Size(90, 15);
			this.LblLimitPlus.TabIndex = 40;
			this.LblLimitPlus.Text = "制限＋";
			this.LblLimitPlus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtLimitPlus
			// 
			this.TxtLimitPlus.Location = new System.Drawing.Point(108, 152);
			this.TxtLimitPlus.Margin = new System.Windows.Forms.Padding(2);
			this.TxtLimitPlus.Name = "TxtLimitPlus";
			this.TxtLimitPlus.Size = new System.Drawing.Size(439, 23);
			this.TxtLimitPlus.TabIndex = 41;
			// 
			// LblLimitMinus
			// 
			this.LblLimitMinus.Location = new System.Drawing.Point(10, 187);
			this.LblLimitMinus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblLimitMinus.Name = "LblLimitMinus";
			this.LblLimitMinus.Size = new System.Drawing.Size(90, 15);
			this.LblLimitMinus.TabIndex = 42;
			this.LblLimitMinus.Text = "制限－";
			this.LblLimitMinus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// TxtLimitMinus
			// 
			this.TxtLimitMinus.Location = new System.Drawing.Point(108, 184);
			this.TxtLimitMinus.Margin = new System.Windows.Forms.Padding(2);
			this.TxtLimitMinus.Name = "TxtLimitMinus";
			this.TxtLimitMinus.Size = new System.Drawing.Size(439, 23);
			this.TxtLimitMinus.TabIndex = 43;
			// 
			// TpSimTable
			// 
			this.TpSimTable.Controls.Add(this.DGV_SimTable);
			this.TpSimTable.Location = new System.Drawing.Point(4, 24);
			this.TpSimTable.Name = "TpSimTable";
			this.TpSimTable.Padding = new System.Windows.Forms.Padding(3);
			this.TpSimTable.Size = new System.Drawing.Size(726, 432);
			this.TpSimTable.TabIndex = 1;
			this.TpSimTable.Text = "SimTable";
			this.TpSimTable.UseVisualStyleBackColor = true;
			// 
			// DGV_SimTable
			// 
			this.DGV_SimTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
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
			this.DGV_SimTable.Size = new System.Drawing.Size(714, 420);
			this.DGV_SimTable.TabIndex = 1;
			// 
			// TpToolH
			// 
			this.TpToolH.Controls.Add(this.DGV_ToolLength);
			this.TpToolH.Location = new System.Drawing.Point(4, 24);
			this.TpToolH.Name = "TpToolH";
			this.TpToolH.Padding = new System.Windows.Forms.Padding(3);
			this.TpToolH.Size = new System.Drawing.Size(726, 432);
			this.TpToolH.TabIndex = 2;
			this.TpToolH.Text = "G43 - Tool H";
			this.TpToolH.UseVisualStyleBackColor = true;
			// 
			// DGV_ToolLength
			// 
			this.DGV_ToolLength.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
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
			this.DGV_ToolLength.Size = new System.Drawing.Size(714, 420);
			this.DGV_ToolLength.TabIndex = 1;
			// 
			// TpWorkSystem
			// 
			this.TpWorkSystem.Controls.Add(this.DGV_WorkSystem);
			this.TpWorkSystem.Location = new System.Drawing.Point(4, 24);
			this.TpWorkSystem.Name = "TpWorkSystem";
			this.TpWorkSystem.Size = new System.Drawing.Size(726, 432);
			this.TpWorkSystem.TabIndex = 3;
			this.TpWorkSystem.Text = "G54 - Work P";
			this.TpWorkSystem.UseVisualStyleBackColor = true;
			// 
			// DGV_WorkSystem
			// 
			this.DGV_WorkSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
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
			this.DGV_WorkSystem.Size = new System.Drawing.Size(714, 420);
			this.DGV_WorkSystem.TabIndex = 2;
			// 
			// PnlEditBtn
			// 
			this.PnlEditBtn.Controls.Add(this.BtnEditFinish);
			this.PnlEditBtn.Controls.Add(this.BtnEditCancel);
			this.PnlEditBtn.Location = new System.Drawing.Point(588, 7);
			this.PnlEditBtn.Name = "PnlEditBtn";
			this.PnlEditBtn.Size = new System.Drawing.Size(168, 40);
			this.PnlEditBtn.TabIndex = 31;
			// 
			// BtnEditFinish
			// 
			this.BtnEditFinish.Location = new System.Drawing.Point(4, 4);
			this.BtnEditFinish.Name = "BtnEditFinish";
			this.BtnEditFinish.Size = new System.Drawing.Size(80, 32);
			this.BtnEditFinish.TabIndex = 25;
			this.BtnEditFinish.Text = "書込";
			this.BtnEditFinish.UseVisualStyleBackColor = true;
			this.BtnEditFinish.Click += new System.EventHandler(this.BtnEditFinish_Click);
			// 
			// BtnEditCancel
			// 
			this.BtnEditCancel.Location = new System.Drawing.Point(84, 4);
			this.BtnEditCancel.Name = "BtnEditCancel";
			this.BtnEditCancel.Size = new System.Drawing.Size(80, 32);
			this.BtnEditCancel.TabIndex = 26;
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
			this.PnlBrowseBtn.TabIndex = 30;
			// 
			// BtnCurrent
			// 
			this.BtnCurrent.Location = new System.Drawing.Point(4, 4);
			this.BtnCurrent.Name = "BtnCurrent";
			this.BtnCurrent.Size = new System.Drawing.Size(80, 32);
			this.BtnCurrent.TabIndex = 32;
			this.BtnCurrent.Text = "使用";
			this.BtnCurrent.UseVisualStyleBackColor = true;
			this.BtnCurrent.Click += new System.EventHandler(this.BtnCurrent_Click);
			// 
			// BtnCopy
			// 
			this.BtnCopy.Location = new System.Drawing.Point(164, 4);
			this.BtnCopy.Name = "BtnCopy";
			this.BtnCopy.Size = new System.Drawing.Size(80, 32);
			this.BtnCopy.TabIndex = 31;
			this.BtnCopy.Text = "複製";
			this.BtnCopy.UseVisualStyleBackColor = true;
			this.BtnCopy.Click += new System.EventHandler(this.BtnCopy_Click);
			// 
			// BtnEditStart
			// 
			this.BtnEditStart.Location = new System.Drawing.Point(84, 4);
			this.BtnEditStart.Name = "BtnEditStart";
			this.BtnEditStart.Size = new System.Drawing.Size(80, 32);
			this.BtnEditStart.TabIndex = 29;
			this.BtnEditStart.Text = "変更";
			this.BtnEditStart.UseVisualStyleBackColor = true;
			this.BtnEditStart.Click += new System.EventHandler(this.BtnEditStart_Click);
			// 
			// BtnDelFromList
			// 
			this.BtnDelFromList.Location = new System.Drawing.Point(244, 4);
			this.BtnDelFromList.Name = "BtnDelFromList";
			this.BtnDelFromList.Size = new System.Drawing.Size(80, 32);
			this.BtnDelFromList.TabIndex = 30;
			this.BtnDelFromList.Text = "削除";
			this.BtnDelFromList.UseVisualStyleBackColor = true;
			this.BtnDelFromList.Click += new System.EventHandler(this.BtnDelFromList_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(108, 303);
			this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(210, 15);
			this.label1.TabIndex = 44;
			this.label1.Text = "未入力の場合はM06T<ツール番号> 形式";
			// 
			// Cam_UI_Machine
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.PnlEditBtn);
			this.Controls.Add(this.PnlBrowseBtn);
			this.Controls.Add(this.CbxName);
			this.Controls.Add(this.EditTabCtrl);
			this.Name = "Cam_UI_Machine";
			this.Size = new System.Drawing.Size(760, 560);
			this.EditTabCtrl.ResumeLayout(false);
			this.TabPageBasic.ResumeLayout(false);
			this.PnlEdit1.ResumeLayout(false);
			this.PnlEdit1.PerformLayout();
			this.GrpAxisType.ResumeLayout(false);
			this.GrpAxisType.PerformLayout();
			this.TabPageGCodeOutput.ResumeLayout(false);
			this.PnlEdit4.ResumeLayout(false);
			this.PnlEdit4.PerformLayout();
			this.GrpGCodeOutput.ResumeLayout(false);
			this.GrpGCodeOutput.PerformLayout();
			this.TabPageRotation.ResumeLayout(false);
			this.PnlEdit2.ResumeLayout(false);
			this.PnlEdit2.PerformLayout();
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

		public System.Windows.Forms.ComboBox CbxName;
		private System.Windows.Forms.TabControl EditTabCtrl;
		private System.Windows.Forms.TabPage TabPageBasic;
		private System.Windows.Forms.GroupBox GrpAxisType;
		private System.Windows.Forms.RadioButton RbXYZ;
		private System.Windows.Forms.RadioButton RbBF6Ax;
		private System.Windows.Forms.RadioButton RbXYZA;
		private System.Windows.Forms.RadioButton RbXYZAC;
		private System.Windows.Forms.RadioButton RbXYZB;
		private System.Windows.Forms.Label LblEndCode;
		private System.Windows.Forms.Label LblStartCode;
		private System.Windows.Forms.TextBox TxtStartCode;
		private System.Windows.Forms.TextBox TxtArcPrec;
		private System.Windows.Forms.Label LblArcPrec;
		private System.Windows.Forms.TextBox TxtCodeType;
		private System.Windows.Forms.Label LblCodeType;
		private System.Windows.Forms.TextBox TxtEndCode;
		private System.Windows.Forms.TabPage TabPageRotation;
		private System.Windows.Forms.TextBox TxtSubdivide_MaxDepth;
		private System.Windows.Forms.Label LblSubdivide_MaxDepth;
		private System.Windows.Forms.TextBox TxtSubdivide_RotDeg;
		private System.Windows.Forms.Label LblSubdivide_RotDeg;
		private System.Windows.Forms.Label LblSubdivide;
		private System.Windows.Forms.Label LblOver4Axis;
		private System.Windows.Forms.Label LblOver5Axis;
		private System.Windows.Forms.TextBox TxtRetract_ApproachZAddRecover;
		private System.Windows.Forms.Label LblRecoverAddZ;
		private System.Windows.Forms.Label LblRetract;
		private System.Windows.Forms.TextBox TxtRetract_DetectDeg;
		private System.Windows.Forms.Label LblRetractDeg;
		private System.Windows.Forms.CheckBox ChkFixFirstAnyC;
		private System.Windows.Forms.TabPage TabPageGSim;
		private System.Windows.Forms.Label LblInitialPosNote;
		private System.Windows.Forms.TextBox TxtInitialPos;
		private System.Windows.Forms.Label LblInitialPos;
		private System.Windows.Forms.TextBox TxtG00Feed;
		private System.Windows.Forms.Label LblG00Speed;
		private System.Windows.Forms.Panel PnlEditBtn;
		private System.Windows.Forms.Button BtnEditFinish;
		private System.Windows.Forms.Button BtnEditCancel;
		private System.Windows.Forms.Panel PnlBrowseBtn;
		private System.Windows.Forms.Button BtnCopy;
		private System.Windows.Forms.Button BtnEditStart;
		private System.Windows.Forms.Button BtnDelFromList;
		private System.Windows.Forms.Panel PnlEdit1;
		private System.Windows.Forms.Panel PnlEdit2;
		private System.Windows.Forms.Panel PnlEdit3;
		private System.Windows.Forms.Button BtnCurrent;
		private System.Windows.Forms.CheckBox CbxToolTipControl;
		private System.Windows.Forms.Label LblToolTipControl_MaxFeed;
		private System.Windows.Forms.TextBox TxtToolTipControl_MaxFeed;
		private System.Windows.Forms.Label LblMachineSimFile;
		private System.Windows.Forms.TextBox TxtSimFileName_Machine;
		private System.Windows.Forms.Button BtnMachineSimFile;
		private System.Windows.Forms.Label LblToolSimFile;
		private System.Windows.Forms.TextBox TxtSimFileName_Tool;
		private System.Windows.Forms.Button BtnToolSimFile;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage TpSimBasic;
		private System.Windows.Forms.TabPage TpSimTable;
		private System.Windows.Forms.TabPage TpToolH;
		private System.Windows.Forms.TabPage TpWorkSystem;
		private System.Windows.Forms.DataGridView DGV_SimTable;
		private System.Windows.Forms.DataGridView DGV_ToolLength;
		private System.Windows.Forms.DataGridView DGV_WorkSystem;
		private System.Windows.Forms.Label LblSimPreModal;
		private System.Windows.Forms.TextBox TxtSimPreModal;
		private System.Windows.Forms.Label LblATCPosNote;
		private System.Windows.Forms.TextBox TxtATCPos;
		private System.Windows.Forms.Label LblATCPos;
		private System.Windows.Forms.CheckBox CbxAcceptUnknownCode;
		private System.Windows.Forms.Label LblATCCode;
		private System.Windows.Forms.TextBox TxtATCCode;
		private System.Windows.Forms.Label LblAPCCode;
		private System.Windows.Forms.TextBox TxtAPCCode;
		private System.Windows.Forms.Label LblLimitPlus;
		private System.Windows.Forms.TextBox TxtLimitPlus;
		private System.Windows.Forms.Label LblLimitMinus;
		private System.Windows.Forms.TextBox TxtLimitMinus;
		private System.Windows.Forms.TabPage TabPageGCodeOutput;
		private System.Windows.Forms.Panel PnlEdit4;
		private System.Windows.Forms.GroupBox GrpGCodeOutput;
		private System.Windows.Forms.CheckBox ChkSemicolonToNewline;
		private System.Windows.Forms.Label LblOutputCharSet;
		private System.Windows.Forms.RadioButton RbtnCharSetClassic;
		private System.Windows.Forms.RadioButton RbtnCharSetSjis;
		private System.Windows.Forms.RadioButton RbtnCharSetUtf8;
		private System.Windows.Forms.Label LblExecFileNote;
		private System.Windows.Forms.Label LblGCode;
		private System.Windows.Forms.Button BtnSaveFileName;
		private System.Windows.Forms.Label LblSaveFileNote;
		private System.Windows.Forms.Button BtnExecFileName;
		private System.Windows.Forms.Label LblExecFileName;
		private System.Windows.Forms.TextBox TxtExecFileName;
		private System.Windows.Forms.TextBox TxtSaveFileName;
		private System.Windows.Forms.Label LblSaveFileName;
		private System.Windows.Forms.Label label1;
	}
}
