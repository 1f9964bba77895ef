/*
 * Shows messages and Yes/No prompts through Rhino's own message box, exposes Rhino's main window
 * as an IWin32Window owner for dialogs, and guards machine-axis use with a license check that
 * logs, informs the user and returns false when the axis is not allowed.
 */
using System;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    /// <summary>
    /// Rhino 上で使うメッセージ表示・確認の共通ヘルパー（Rhino のダイアログ経由で表示する）
    /// </summary>
    public static class ElvovexRhinoWinForms
    {
        public static DialogResult ShowMessage(string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            Rhino.UI.Dialogs.ShowMessageBox(msg, title, buttons, icon);

        public static void MessageOK(string msg, string title) => ShowMessage(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Information);

        /// <summary>はい／いいえで確認し、はいなら true</summary>
        public static bool ConfirmYes(string msg, string title) =>
            ShowMessage(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

        /// <summary>Rhino のメインウィンドウ（ダイアログのオーナー）。取得できなければ null</summary>
        public static IWin32Window GetRhinoAppMainWindow()
        {
            IntPtr handle = Rhino.RhinoApp.MainWindowHandle();
            // A zero handle means no main window is available, so callers get null instead of a
            // wrapper around an invalid handle.
            return handle == IntPtr.Zero ? null : new MainWindow(handle);
        }

        /// <summary>
        /// Minimal wrapper that carries only the raw handle, so WinForms dialogs can take Rhino's
        /// window as their owner.
        /// </summary>
        private sealed class MainWindow : IWin32Window
        {
            public MainWindow(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }

        /// <summary>
        /// 機械軸がライセンスで許可されているか確認する。許可されていなければメッセージを出して false（処理中止）
        /// </summary>
        public static bool CheckMachineAxisLicenseOrAbort(MachineAxis axis)
        {
            // An allowed axis returns true without logging or showing a message.
            if (ElvovexConfig.IsMachineAxisAllowed(axis)) return true;
            Log.Warning("機械軸 {Axis} はライセンスで許可されていないため中止しました", axis);
            MessageOK("機械軸 " + axis + " はライセンスで許可されていません。処理を中止します。", "ライセンス");
            return false;
        }
    }
}
