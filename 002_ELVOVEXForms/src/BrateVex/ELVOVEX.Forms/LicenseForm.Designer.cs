namespace ELVOVEX.Forms
{
	partial class LicenseForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			LblCommStatus = new System.Windows.Forms.Label();
			BtnOk = new System.Windows.Forms.Button();
			BtnRegisterTrial = new System.Windows.Forms.Button();
			TxtDebug = new System.Windows.Forms.TextBox();
			TxtUserName = new System.Windows.Forms.TextBox();
			TxtEMail = new System.Windows.Forms.TextBox();
			TxtMachineID = new System.Windows.Forms.TextBox();
			BtnBuy = new System.Windows.Forms.Button();
			LblUserName = new System.Windows.Forms.Label();
			LblEMail = new System.Windows.Forms.Label();
			LblMachineID = new System.Windows.Forms.Label();
			BtnCheckLicense = new System.Windows.Forms.Button();
			BtnServerHealth = new System.Windows.Forms.Button();
			LblAppName = new System.Windows.Forms.Label();
			TxtAppName = new System.Windows.Forms.TextBox();
			LblAppGrade = new System.Windows.Forms.Label();
			TxtAppGrade = new System.Windows.Forms.TextBox();
			LblLicExpire = new System.Windows.Forms.Label();
			TxtLicExpireDt = new System.Windows.Forms.TextBox();
			LblSvcCode = new System.Windows.Forms.Label();
			TxtServiceCode = new System.Windows.Forms.TextBox();
			label8 = new System.Windows.Forms.Label();
			TxtLicense = new System.Windows.Forms.TextBox();
			label9 = new System.Windows.Forms.Label();
			LicTimer = new System.Windows.Forms.Timer(components);
			BtnMainte = new System.Windows.Forms.Button();
			LblAuthMode = new System.Windows.Forms.Label();
			LblFinalExpire = new System.Windows.Forms.Label();
			CbxXYZ = new System.Windows.Forms.CheckBox();
			GrpOption = new System.Windows.Forms.GroupBox();
			CbxAX6BF = new System.Windows.Forms.CheckBox();
			CbxXYZAC = new System.Windows.Forms.CheckBox();
			CbxXYZB = new System.Windows.Forms.CheckBox();
			CbxXYZA = new System.Windows.Forms.CheckBox();
			LblMaxMachineCount = new System.Windows.Forms.Label();
			GrpOption.SuspendLayout();
			SuspendLayout();
			// 
			// LblCommStatus
			// 
			LblCommStatus.AutoSize = true;
			LblCommStatus.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			LblCommStatus.ForeColor = System.Drawing.SystemColors.ControlText;
			LblCommStatus.Location = new System.Drawing.Point(411, 47);
			LblCommStatus.Name = "LblCommStatus";
			LblCommStatus.Size = new System.Drawing.Size(43, 15);
			LblCommStatus.TabIndex = 3;
			LblCommStatus.Text = "通信中";
			// 
			// BtnOk
			// 
			BtnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			BtnOk.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			BtnOk.Location = new System.Drawing.Point(440, 506);
			BtnOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			BtnOk.Name = "BtnOk";
			BtnOk.Size = new System.Drawing.Size(90, 41);
			BtnOk.TabIndex = 22;
			BtnOk.Text = "OK";
			BtnOk.UseVisualStyleBackColor = true;
			BtnOk.Click += BtnOk_Click;
			// 
			// BtnRegisterTrial
			// 
			BtnRegisterTrial.Location = new System.Drawing.Point(357, 164);
			BtnRegisterTrial.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			BtnRegisterTrial.Name = "BtnRegisterTrial";
			BtnRegisterTrial.Size = new System.Drawing.Size(164, 33);
			BtnRegisterTrial.TabIndex = 12;
			BtnRegisterTrial.Text = "お試しライセンス登録";
			BtnRegisterTrial.UseVisualStyleBackColor = true;
			BtnRegisterTrial.Click += BtnRegisterTrial_Click;
			// 
			// TxtDebug
			// 
			TxtDebug.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			TxtDebug.Location = new System.Drawing.Point(12, 323);
			TxtDebug.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtDebug.Multiline = true;
			TxtDebug.Name = "TxtDebug";
			TxtDebug.Size = new System.Drawing.Size(518, 177);
			TxtDebug.TabIndex = 21;
			TxtDebug.Text = "(Debug)";
			// 
			// TxtUserName
			// 
			TxtUserName.Location = new System.Drawing.Point(109, 69);
			TxtUserName.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtUserName.Name = "TxtUserName";
			TxtUserName.Size = new System.Drawing.Size(215, 23);
			TxtUserName.TabIndex = 0;
			// 
			// TxtEMail
			// 
			TxtEMail.Location = new System.Drawing.Point(109, 98);
			TxtEMail.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtEMail.Name = "TxtEMail";
			TxtEMail.Size = new System.Drawing.Size(215, 23);
			TxtEMail.TabIndex = 4;
			// 
			// TxtMachineID
			// 
			TxtMachineID.Location = new System.Drawing.Point(109, 126);
			TxtMachineID.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtMachineID.Name = "TxtMachineID";
			TxtMachineID.ReadOnly = true;
			TxtMachineID.Size = new System.Drawing.Size(215, 23);
			TxtMachineID.TabIndex = 7;
			// 
			// BtnBuy
			// 
			BtnBuy.Location = new System.Drawing.Point(356, 196);
			BtnBuy.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			BtnBuy.Name = "BtnBuy";
			BtnBuy.Size = new System.Drawing.Size(164, 33);
			BtnBuy.TabIndex = 15;
			BtnBuy.Text = "ライセンス購入";
			BtnBuy.UseVisualStyleBackColor = true;
			BtnBuy.Visible = false;
			BtnBuy.Click += BtnBuy_Click;
			// 
			// LblUserName
			// 
			LblUserName.AutoSize = true;
			LblUserName.Location = new System.Drawing.Point(12, 76);
			LblUserName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblUserName.Name = "LblUserName";
			LblUserName.Size = new System.Drawing.Size(47, 15);
			LblUserName.TabIndex = 1;
			LblUserName.Text = "ユーザ名";
			// 
			// LblEMail
			// 
			LblEMail.AutoSize = true;
			LblEMail.Location = new System.Drawing.Point(12, 106);
			LblEMail.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblEMail.Name = "LblEMail";
			LblEMail.Size = new System.Drawing.Size(57, 15);
			LblEMail.TabIndex = 5;
			LblEMail.Text = "電子メール";
			// 
			// LblMachineID
			// 
			LblMachineID.AutoSize = true;
			LblMachineID.Location = new System.Drawing.Point(12, 134);
			LblMachineID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblMachineID.Name = "LblMachineID";
			LblMachineID.Size = new System.Drawing.Size(42, 15);
			LblMachineID.TabIndex = 8;
			LblMachineID.Text = "固有ID";
			// 
			// BtnCheckLicense
			// 
			BtnCheckLicense.Location = new System.Drawing.Point(356, 106);
			BtnCheckLicense.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			BtnCheckLicense.Name = "BtnCheckLicense";
			BtnCheckLicense.Size = new System.Drawing.Size(164, 33);
			BtnCheckLicense.TabIndex = 9;
			BtnCheckLicense.Text = "ライセンスのチェック";
			BtnCheckLicense.UseVisualStyleBackColor = true;
			BtnCheckLicense.Click += BtnCheckLicense_Click;
			// 
			// BtnServerHealth
			// 
			BtnServerHealth.Location = new System.Drawing.Point(356, 76);
			BtnServerHealth.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			BtnServerHealth.Name = "BtnServerHealth";
			BtnServerHealth.Size = new System.Drawing.Size(164, 33);
			BtnServerHealth.TabIndex = 6;
			BtnServerHealth.Text = "サーバ状態チェック";
			BtnServerHealth.UseVisualStyleBackColor = true;
			BtnServerHealth.Click += BtnServerHealth_Click;
			// 
			// LblAppName
			// 
			LblAppName.AutoSize = true;
			LblAppName.Location = new System.Drawing.Point(12, 186);
			LblAppName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblAppName.Name = "LblAppName";
			LblAppName.Size = new System.Drawing.Size(45, 15);
			LblAppName.TabIndex = 11;
			LblAppName.Text = "アプリ名";
			// 
			// TxtAppName
			// 
			TxtAppName.Location = new System.Drawing.Point(109, 178);
			TxtAppName.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtAppName.Name = "TxtAppName";
			TxtAppName.ReadOnly = true;
			TxtAppName.Size = new System.Drawing.Size(215, 23);
			TxtAppName.TabIndex = 10;
			// 
			// LblAppGrade
			// 
			LblAppGrade.AutoSize = true;
			LblAppGrade.Location = new System.Drawing.Point(12, 216);
			LblAppGrade.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblAppGrade.Name = "LblAppGrade";
			LblAppGrade.Size = new System.Drawing.Size(41, 15);
			LblAppGrade.TabIndex = 14;
			LblAppGrade.Text = "グレード";
			// 
			// TxtAppGrade
			// 
			TxtAppGrade.Location = new System.Drawing.Point(109, 208);
			TxtAppGrade.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtAppGrade.Name = "TxtAppGrade";
			TxtAppGrade.ReadOnly = true;
			TxtAppGrade.Size = new System.Drawing.Size(215, 23);
			TxtAppGrade.TabIndex = 13;
			// 
			// LblLicExpire
			// 
			LblLicExpire.AutoSize = true;
			LblLicExpire.Location = new System.Drawing.Point(12, 244);
			LblLicExpire.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblLicExpire.Name = "LblLicExpire";
			LblLicExpire.Size = new System.Drawing.Size(76, 15);
			LblLicExpire.TabIndex = 17;
			LblLicExpire.Text = "ライセンス期限";
			// 
			// TxtLicExpireDt
			// 
			TxtLicExpireDt.Location = new System.Drawing.Point(109, 237);
			TxtLicExpireDt.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtLicExpireDt.Name = "TxtLicExpireDt";
			TxtLicExpireDt.ReadOnly = true;
			TxtLicExpireDt.Size = new System.Drawing.Size(215, 23);
			TxtLicExpireDt.TabIndex = 16;
			// 
			// LblSvcCode
			// 
			LblSvcCode.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			LblSvcCode.AutoSize = true;
			LblSvcCode.Location = new System.Drawing.Point(12, 518);
			LblSvcCode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblSvcCode.Name = "LblSvcCode";
			LblSvcCode.Size = new System.Drawing.Size(66, 15);
			LblSvcCode.TabIndex = 25;
			LblSvcCode.Text = "サービスコード";
			// 
			// TxtServiceCode
			// 
			TxtServiceCode.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			TxtServiceCode.Location = new System.Drawing.Point(89, 514);
			TxtServiceCode.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtServiceCode.Name = "TxtServiceCode";
			TxtServiceCode.Size = new System.Drawing.Size(154, 23);
			TxtServiceCode.TabIndex = 23;
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(12, 38);
			label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(52, 15);
			label8.TabIndex = 20;
			label8.Text = "ライセンス";
			// 
			// TxtLicense
			// 
			TxtLicense.Location = new System.Drawing.Point(89, 31);
			TxtLicense.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			TxtLicense.Name = "TxtLicense";
			TxtLicense.ReadOnly = true;
			TxtLicense.Size = new System.Drawing.Size(235, 23);
			TxtLicense.TabIndex = 19;
			// 
			// label9
			// 
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(358, 47);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(31, 15);
			label9.TabIndex = 2;
			label9.Text = "状態";
			// 
			// LicTimer
			// 
			LicTimer.Interval = 5000;
			LicTimer.Tick += LicTimer_Tick;
			// 
			// BtnMainte
			// 
			BtnMainte.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			BtnMainte.Location = new System.Drawing.Point(250, 514);
			BtnMainte.Name = "BtnMainte";
			BtnMainte.Size = new System.Drawing.Size(99, 23);
			BtnMainte.TabIndex = 24;
			BtnMainte.Text = "メンテナンス";
			BtnMainte.UseVisualStyleBackColor = true;
			BtnMainte.Click += BtnMainte_Click;
			// 
			// LblAuthMode
			// 
			LblAuthMode.AutoSize = true;
			LblAuthMode.Location = new System.Drawing.Point(358, 21);
			LblAuthMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblAuthMode.Name = "LblAuthMode";
			LblAuthMode.Size = new System.Drawing.Size(56, 15);
			LblAuthMode.TabIndex = 26;
			LblAuthMode.Text = "認証モード";
			// 
			// LblFinalExpire
			// 
			LblFinalExpire.AutoSize = true;
			LblFinalExpire.Location = new System.Drawing.Point(12, 9);
			LblFinalExpire.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblFinalExpire.Name = "LblFinalExpire";
			LblFinalExpire.Size = new System.Drawing.Size(32, 15);
			LblFinalExpire.TabIndex = 27;
			LblFinalExpire.Text = "G: D:";
			// 
			// CbxXYZ
			// 
			CbxXYZ.AutoSize = true;
			CbxXYZ.Enabled = false;
			CbxXYZ.Location = new System.Drawing.Point(10, 22);
			CbxXYZ.Name = "CbxXYZ";
			CbxXYZ.Size = new System.Drawing.Size(47, 19);
			CbxXYZ.TabIndex = 28;
			CbxXYZ.Text = "XYZ";
			CbxXYZ.UseVisualStyleBackColor = true;
			// 
			// GrpOption
			// 
			GrpOption.Controls.Add(CbxAX6BF);
			GrpOption.Controls.Add(CbxXYZAC);
			GrpOption.Controls.Add(CbxXYZB);
			GrpOption.Controls.Add(CbxXYZA);
			GrpOption.Controls.Add(CbxXYZ);
			GrpOption.Location = new System.Drawing.Point(12, 270);
			GrpOption.Name = "GrpOption";
			GrpOption.Size = new System.Drawing.Size(334, 47);
			GrpOption.TabIndex = 29;
			GrpOption.TabStop = false;
			GrpOption.Text = "軸オプション";
			// 
			// CbxAX6BF
			// 
			CbxAX6BF.AutoSize = true;
			CbxAX6BF.Enabled = false;
			CbxAX6BF.Location = new System.Drawing.Point(252, 22);
			CbxAX6BF.Name = "CbxAX6BF";
			CbxAX6BF.Size = new System.Drawing.Size(60, 19);
			CbxAX6BF.TabIndex = 32;
			CbxAX6BF.Text = "AX6BF";
			CbxAX6BF.UseVisualStyleBackColor = true;
			// 
			// CbxXYZAC
			// 
			CbxXYZAC.AutoSize = true;
			CbxXYZAC.Enabled = false;
			CbxXYZAC.Location = new System.Drawing.Point(184, 22);
			CbxXYZAC.Name = "CbxXYZAC";
			CbxXYZAC.Size = new System.Drawing.Size(62, 19);
			CbxXYZAC.TabIndex = 31;
			CbxXYZAC.Text = "XYZAC";
			CbxXYZAC.UseVisualStyleBackColor = true;
			// 
			// CbxXYZB
			// 
			CbxXYZB.AutoSize = true;
			CbxXYZB.Enabled = false;
			CbxXYZB.Location = new System.Drawing.Point(124, 22);
			CbxXYZB.Name = "CbxXYZB";
			CbxXYZB.Size = new System.Drawing.Size(54, 19);
			CbxXYZB.TabIndex = 30;
			CbxXYZB.Text = "XYZB";
			CbxXYZB.UseVisualStyleBackColor = true;
			// 
			// CbxXYZA
			// 
			CbxXYZA.AutoSize = true;
			CbxXYZA.Enabled = false;
			CbxXYZA.Location = new System.Drawing.Point(63, 22);
			CbxXYZA.Name = "CbxXYZA";
			CbxXYZA.Size = new System.Drawing.Size(55, 19);
			CbxXYZA.TabIndex = 29;
			CbxXYZA.Text = "XYZA";
			CbxXYZA.UseVisualStyleBackColor = true;
			// 
			// LblMaxMachineCount
			// 
			LblMaxMachineCount.AutoSize = true;
			LblMaxMachineCount.Location = new System.Drawing.Point(368, 292);
			LblMaxMachineCount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			LblMaxMachineCount.Name = "LblMaxMachineCount";
			LblMaxMachineCount.Size = new System.Drawing.Size(102, 15);
			LblMaxMachineCount.TabIndex = 33;
			LblMaxMachineCount.Text = "最大機械定義数: -";
			// 
			// LicenseForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(542, 558);
			Controls.Add(LblMaxMachineCount);
			Controls.Add(GrpOption);
			Controls.Add(LblFinalExpire);
			Controls.Add(LblAuthMode);
			Controls.Add(BtnMainte);
			Controls.Add(label9);
			Controls.Add(LblCommStatus);
			Controls.Add(label8);
			Controls.Add(TxtLicense);
			Controls.Add(LblSvcCode);
			Controls.Add(TxtServiceCode);
			Controls.Add(LblLicExpire);
			Controls.Add(TxtLicExpireDt);
			Controls.Add(LblAppGrade);
			Controls.Add(TxtAppGrade);
			Controls.Add(LblAppName);
			Controls.Add(TxtAppName);
			Controls.Add(BtnServerHealth);
			Controls.Add(BtnCheckLicense);
			Controls.Add(LblMachineID);
			Controls.Add(LblEMail);
			Controls.Add(LblUserName);
			Controls.Add(BtnBuy);
			Controls.Add(TxtMachineID);
			Controls.Add(TxtEMail);
			Controls.Add(TxtUserName);
			Controls.Add(TxtDebug);
			Controls.Add(BtnRegisterTrial);
			Controls.Add(BtnOk);
			Font = new System.Drawing.Font("Yu Gothic UI", 9F);
			Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Name = "LicenseForm";
			Text = "ライセンス - ALBENO Motion Path";
			Shown += LicForm_Shown;
			GrpOption.ResumeLayout(false);
			GrpOption.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		public System.Windows.Forms.Button BtnOk;
		private System.Windows.Forms.Button BtnRegisterTrial;
		private System.Windows.Forms.TextBox TxtDebug;
		private System.Windows.Forms.TextBox TxtUserName;
		private System.Windows.Forms.TextBox TxtEMail;
		private System.Windows.Forms.TextBox TxtMachineID;
		private System.Windows.Forms.Button BtnBuy;
		private System.Windows.Forms.Label LblUserName;
		private System.Windows.Forms.Label LblEMail;
		private System.Windows.Forms.Label LblMachineID;
		private System.Windows.Forms.Button BtnCheckLicense;
		private System.Windows.Forms.Button BtnServerHealth;
		private System.Windows.Forms.Label LblAppName;
		private System.Windows.Forms.TextBox TxtAppName;
		private System.Windows.Forms.Label LblAppGrade;
		private System.Windows.Forms.TextBox TxtAppGrade;
		private System.Windows.Forms.Label LblLicExpire;
		private System.Windows.Forms.TextBox TxtLicExpireDt;
		private System.Windows.Forms.Label LblSvcCode;
		private System.Windows.Forms.TextBox TxtServiceCode;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox TxtLicense;
		private System.Windows.Forms.Label LblCommStatus;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Timer LicTimer;
		private System.Windows.Forms.Button BtnMainte;
		private System.Windows.Forms.Label LblAuthMode;
		private System.Windows.Forms.Label LblFinalExpire;
		private System.Windows.Forms.CheckBox CbxXYZ;
		private System.Windows.Forms.GroupBox GrpOption;
		private System.Windows.Forms.CheckBox CbxXYZAC;
		private System.Windows.Forms.CheckBox CbxXYZB;
		private System.Windows.Forms.CheckBox CbxXYZA;
		private System.Windows.Forms.CheckBox CbxAX6BF;
		private System.Windows.Forms.Label LblMaxMachineCount;
	}
}
