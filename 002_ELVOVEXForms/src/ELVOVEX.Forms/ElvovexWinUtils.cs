/*
 * Helpers built on the plain WinForms MessageBox, unlike the Rhino-dialog variants, plus setup for
 * save and open file dialogs, which both go through InitDialog.
 */
namespace ELVOVEX.Forms
{
    /// <summary>WinForms のメッセージ表示・ファイルダイアログ初期化の共通ヘルパー</summary>
    public static class ElvovexWinUtils
    {
        /// <summary>はい／いいえで確認し、はいなら true</summary>
        public static bool ConfirmYes(string msg, string title, MessageBoxIcon icon) =>
            MessageBox.Show(msg, title, MessageBoxButtons.YesNo, icon) == DialogResult.Yes;

        public static void MessageOK(string msg, string title, MessageBoxIcon icon) =>
            MessageBox.Show(msg, title, MessageBoxButtons.OK, icon);

        /// <summary>
        /// Passes no initial directory, so the save dialog keeps whatever InitialDirectory it
        /// already had.
        /// </summary>
        public static void InitSaveDialog(SaveFileDialog dialog, string title, string fileName, string filter) =>
            InitDialog(dialog, title, fileName, filter, null);

        public static void InitOpenDialog(OpenFileDialog dialog, string title, string fileName, string filter, string initialDirectory) =>
            InitDialog(dialog, title, fileName, filter, initialDirectory);

        private static void InitDialog(FileDialog dialog, string title, string fileName, string filter, string? initialDirectory)
        {
            dialog.Title = title;
            // A null file name becomes an empty string.
            dialog.FileName = fileName ?? "";
            dialog.Filter = filter;
            // A null or empty directory leaves the dialog's current InitialDirectory untouched.
            if (!string.IsNullOrEmpty(initialDirectory)) dialog.InitialDirectory = initialDirectory;
        }
    }
}
