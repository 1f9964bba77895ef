/*
 * Reports the outcome of loading or saving property data to a ZIP file through three channels:
 * debug output, the logger, and a modal message box. ReportLoaded and ReportSaved both pass into
 * Report. Report builds a count line for each non-null list of machines, tools and paths, and a
 * longer console line that also lists the item names. ReportFailed sends the exception to the same
 * three channels. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    /// <summary>
    /// プロパティ画面の ZIP 読込／保存に対する共通レポート（デバッグ出力 + ロガー + ダイアログ）。
    /// </summary>
    public static class CamPropertyIoReport
    {
        /// <summary>ZIP からプロパティを読み込んだ結果を出力する。</summary>
        public static void ReportLoaded(string fileName, MachineData2List machines, ToolData2List tools, PathData2List paths)
            => Report(isLoad: true, fileName, machines, tools, paths);

        /// <summary>プロパティを ZIP へ保存した結果を出力する。</summary>
        public static void ReportSaved(string fileName, MachineData2List machines, ToolData2List tools, PathData2List paths)
            => Report(isLoad: false, fileName, machines, tools, paths);

        /// <summary>
        /// The debug output gets the whole exception text from its ToString, while the log and the
        /// dialog get only ex.Message.
        /// </summary>
        public static void ReportFailed(bool isLoad, string fileName, Exception ex)
        {
            string kind = isLoad ? "Load" : "Save";
            // The dialog shows the MsgIoFile line first, then the exception message on its own
            // line.
            string message = string.Format(CamPropRes.MsgIoFile, fileName) + "\r\n" + ex.Message;
            WriteConsole($"[CamProperty] {kind} FAILED file={fileName} : {ex}");
            Log.ErrorRaw($"CamProperty {kind} 失敗 file={fileName} : {ex.Message}");
            MessageBox.Show(
                message,
                isLoad ? CamPropRes.MsgIoLoadFailedTitle : CamPropRes.MsgIoSaveFailedTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// The same label ("Load" or "Save") is used in the debug and log lines, and isLoad also
        /// picks the dialog title.
        /// </summary>
        private static void Report(bool isLoad, string fileName, MachineData2List machines, ToolData2List tools, PathData2List paths)
        {
            string kind = isLoad ? "Load" : "Save";

            List<string> summary = new List<string>();
            List<string> console = new List<string>();
            // A null list is skipped and adds no line at all. An empty list still adds a line with
            // a count of 0.
            if (machines != null) Add(summary, console, CamPropRes.CfgMachines, machines.Items.ConvertAll(m => m.Name));
            if (tools != null) Add(summary, console, CamPropRes.CfgTools, tools.Items.ConvertAll(t => t.Name));
            if (paths != null) Add(summary, console, CamPropRes.CfgPaths, paths.Items.ConvertAll(p => p.Name));

            // The header line is written first, so the indented per-category lines below it read
            // as its detail.
            WriteConsole($"[CamProperty] {kind} OK profile={ElvovexDataStore.PropertyProfile} file={fileName}");
            foreach (string line in console) WriteConsole("[CamProperty]   " + line);

            Log.InfoRaw($"CamProperty {kind} 完了 file={fileName} : " + string.Join(", ", summary));
            // The popup shows the file line, then a blank line, then one count line per list that
            // was not null.
            string popup = string.Format(CamPropRes.MsgIoFile, fileName) + "\r\n\r\n" + string.Join("\r\n", summary);
            MessageBox.Show(
                popup,
                isLoad ? CamPropRes.MsgIoLoadDoneTitle : CamPropRes.MsgIoSaveDoneTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// Only the count head goes into summary. For example, names ["A", "B"] add head to summary
        /// and head + " [A, B]" to console.
        /// </summary>
        private static void Add(List<string> summary, List<string> console, string kind, List<string> names)
        {
            string head = string.Format(CamPropRes.MsgIoCount, kind, names.Count);
            summary.Add(head);
            console.Add(head + " [" + string.Join(", ", names) + "]");
        }

        /// <summary>
        /// Debug.WriteLine is conditional on DEBUG, so these lines appear only in debug builds.
        /// </summary>
        private static void WriteConsole(string message) => System.Diagnostics.Debug.WriteLine(message);
    }
}
