namespace ELVOVEX.Forms;

partial class ProgressCancelForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel Layout;
    private System.Windows.Forms.Label LblStatus;
    private System.Windows.Forms.ProgressBar ProgressBar;
    private System.Windows.Forms.Button BtnCancel;

    private void InitializeComponent()
    {
        Layout = new System.Windows.Forms.TableLayoutPanel();
        LblStatus = new System.Windows.Forms.Label();
        ProgressBar = new System.Windows.Forms.ProgressBar();
        BtnCancel = new System.Windows.Forms.Button();
        Layout.SuspendLayout();
        SuspendLayout();
        // 
        // Layout
        // 
        Layout.AutoSize = true;
        Layout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        Layout.ColumnCount = 1;
        Layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
        Layout.Controls.Add(LblStatus, 0, 0);
        Layout.Controls.Add(ProgressBar, 0, 1);
        Layout.Controls.Add(BtnCancel, 0, 2);
        Layout.Dock = System.Windows.Forms.DockStyle.Fill;
        Layout.Name = "Layout";
        Layout.Padding = new System.Windows.Forms.Padding(12);
        Layout.RowCount = 3;
        Layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        Layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        Layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
        // 
        // LblStatus
        // 
        LblStatus.AutoSize = true;
        LblStatus.MinimumSize = new System.Drawing.Size(360, 0);
        LblStatus.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
        LblStatus.Name = "LblStatus";
        LblStatus.TabIndex = 0;
        LblStatus.Text = "処理中...";
        // 
        // ProgressBar
        // 
        ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
        ProgressBar.Margin = new System.Windows.Forms.Padding(0, 0, 0, 12);
        ProgressBar.MinimumSize = new System.Drawing.Size(360, 23);
        ProgressBar.Name = "ProgressBar";
        ProgressBar.TabIndex = 1;
        // 
        // BtnCancel
        // 
        BtnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
        BtnCancel.AutoSize = true;
        BtnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        BtnCancel.MinimumSize = new System.Drawing.Size(90, 30);
        BtnCancel.Margin = new System.Windows.Forms.Padding(0);
        BtnCancel.Name = "BtnCancel";
        BtnCancel.TabIndex = 2;
        BtnCancel.Text = "中止";
        BtnCancel.UseVisualStyleBackColor = true;
        BtnCancel.Click += BtnCancel_Click;
        // 
        // ProgressCancelForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        AutoSize = true;
        AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        Controls.Add(Layout);
        ControlBox = false;
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        TopMost = true;
        Name = "ProgressCancelForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        Text = "処理中";
        Layout.ResumeLayout(false);
        Layout.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
