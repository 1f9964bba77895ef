/*
 * Shows the progress of a long operation as a percentage and count. Pressing the cancel button
 * signals a CancellationTokenSource supplied by the caller; the form does not close itself.
 */
namespace ELVOVEX.Forms;

/// <summary>
/// 自動処理の経過表示と中止ボタンを持つモーダルフォーム。
/// UpdateProgress は任意スレッドから呼び出し可能（UIスレッドへマーシャリング）。
/// </summary>
public partial class ProgressCancelForm : Form
{
    /// <summary>
    /// The form cancels this source but does not dispose it.
    /// </summary>
    private readonly CancellationTokenSource _cts;

    public ProgressCancelForm(string title, CancellationTokenSource cts)
    {
        InitializeComponent();
        _cts = cts;
        Text = title;
        LblStatus.Text = title;
    }

    /// <summary>current/total（境界1件=1）で進捗を更新する（UIスレッドからは直接呼ぶ）。</summary>
    public void UpdateProgress(int current, int total)
    {
        if (InvokeRequired)
        {
            // BeginInvoke queues the update and returns at once; if the form is disposed or has no
            // handle, the exception is swallowed and the update dropped.
            try { BeginInvoke(new Action(() => UpdateProgress(current, total))); }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            return;
        }
        if (IsDisposed) return;
        // The long cast keeps current*100 from overflowing; e.g. 3 of 8 gives 300/8 = 37, clamped
        // to the bar's default 0–100, and a total of 0 or less gives 0.
        int pct = total > 0 ? (int)Math.Clamp((long)current * 100 / total, 0L, 100L) : 0;
        ProgressBar.Value = pct;
        LblStatus.Text = $"処理中... ({current}/{total})";
    }

    private void BtnCancel_Click(object sender, EventArgs e)
    {
        BtnCancel.Enabled = false;
        LblStatus.Text = "中止しています...";
        // Only signals the token; closing the form is left to the code that observes it.
        _cts.Cancel();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
