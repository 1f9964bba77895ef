/*
 * Exports a simulation package from G-code taken from one of three sources: a G-code file, the
 * file selected in the CAM panel, or the SIM editor text. A preset left on the plug-in by the CAM
 * panel supplies the zip and run-after choices and fixes the source to the CAM panel; without it
 * the user picks all three at the command line. Each source resolves its own machine data, which
 * must pass the machine-axis license check before SimPackageOps.ExportInteractive runs. The final
 * path may then be opened in another Rhino instance.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using OpenFileDialog = Rhino.UI.OpenFileDialog;

namespace IxneRa
{
    /// <summary>
    /// SIMパッケージエキスポートコマンド
    /// </summary>
    public class CmdSimPackageExport : Command
    {
        public CmdSimPackageExport()
        {
            Instance = this;
        }

        public static CmdSimPackageExport Instance { get; private set; }

        public override string EnglishName => "ElvovexSimPackageExport";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc));
        }

        private Result RunCommandCore(RhinoDoc doc)
        {
            var plugin = IxneRaPlugin.Instance;

            // UI から 2 段呼び出し（ELVOVEX 3D シミュレーション > エキスポート追加）: 偶発的に二重実行されないよう 1 回で消費する
            var preset = plugin.PresetSimPackageExportFromCAMPanel;
            // Clearing the preset before any check means even an early return leaves none behind
            // for the next run.
            plugin.PresetSimPackageExportFromCAMPanel = null;

            bool zipNeeded;
            bool runAfter;
            GCodeSource src;
            string rawGCode;
            string stem;
            MachineData mData;

            if (preset.HasValue)
            {
                // UI から 2 段呼び出し（ELVOVEX 3D シミュレーション > エキスポート追加）
                var chk = plugin.MainUIPanel?.GetSelectedGCodeFile()?.Machine;
                // This check runs only when a machine is already known from the selected file; the
                // same check runs again on the resolved machine before export.
                if (chk != null && !ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(chk.MachineAxis)) return Result.Cancel;

                // Item1 carries the zip choice and Item2 the run-after choice.
                zipNeeded = preset.Value.Item1;
                runAfter = preset.Value.Item2;
                src = GCodeSource.CAMPanel;
            }
            else
            {
                // 手動（スクリプタブル or Rhino 上で直接起動）
                var go = new GetOption();
                go.SetCommandPrompt("SIMパッケージのGコード取得元を選択");
                // Zip defaults to Yes and RunAfter to No. The toggles keep their state across loop
                // passes and are read after a source is chosen.
                var zipOpt = new OptionToggle(true, "No", "Yes");
                int idxZip = go.AddOptionToggle("Zip", ref zipOpt);
                var runOpt = new OptionToggle(false, "No", "Yes");
                int idxRun = go.AddOptionToggle("RunAfter", ref runOpt);
                int idxGFile = go.AddOption("GCodeFile");
                int idxPanel = go.AddOption("CAMPanel");
                int idxEditor = go.AddOption("SIMEditor");

                // The loop ends only by a return or by a break that has set src, which is why src
                // is definitely assigned after it. Enter, Escape or any result that is not an
                // option cancels.
                while (true)
                {
                    var rc = go.Get();
                    if (rc != GetResult.Option) return Result.Cancel;
                    var idx = go.OptionIndex();
                    if (idx == idxZip) continue;       // トグル項目は何度でも即時切替をループ
                    if (idx == idxRun) continue;
                    if (idx == idxGFile) { src = GCodeSource.GCodeFile; break; }
                    if (idx == idxPanel) { src = GCodeSource.CAMPanel; break; }
                    if (idx == idxEditor) { src = GCodeSource.SIMEditor; break; }
                }

                zipNeeded = zipOpt.CurrentValue;
                runAfter = runOpt.CurrentValue;
            }

            switch (src)
            {
                case GCodeSource.GCodeFile:
                    var ofd = new OpenFileDialog
                    {
                        Title = "Gコードファイルを選択",
                        Filter = "テキスト/Gコード (*.txt;*.gcd;*.g)|*.txt;*.gcd;*.g|すべてのファイル (*.*)|*.*",
                        InitialDirectory = ElvovexUtilsFile.GetGCodeDir()
                    };
                    if (!ofd.ShowOpenDialog()) return Result.Cancel;
                    // The current CAM machine is required even for a plain file because
                    // ReadGCodeFile takes machine data along with the path.
                    mData = plugin.CamProperty?.Machines?.GetCurrentItem();
                    if (mData == null)
                    {
                        ElvovexRhinoWinForms.MessageOK("現在の機械が選択されていません（CAM設定を確認してください）。", EnglishName);
                        return Result.Failure;
                    }
                    rawGCode = SimPackageOps.ReadGCodeFile(ofd.FileName, mData);
                    stem = System.IO.Path.GetFileNameWithoutExtension(ofd.FileName);
                    break;

                case GCodeSource.CAMPanel:
                    var gf = plugin.MainUIPanel?.GetSelectedGCodeFile();
                    if (gf == null)
                    {
                        ElvovexRhinoWinForms.MessageOK("CAMパネルでGコードが選択されていません。（先に「GCode 生成」を実行し、ツリーで選択してください）", EnglishName);
                        return Result.Failure;
                    }
                    // Here the machine comes from the generated file itself rather than from the
                    // CAM settings.
                    mData = gf.Machine;
                    rawGCode = SimPackageOps.ReadGCodeFile(gf.FilePath, mData);
                    stem = System.IO.Path.GetFileNameWithoutExtension(gf.FilePath);
                    break;

                default:
                    var editor = plugin.GCodeText ?? "";
                    if (string.IsNullOrWhiteSpace(editor))
                    {
                        ElvovexRhinoWinForms.MessageOK("SIMエディタにGコードがありません。", EnglishName);
                        return Result.Failure;
                    }
                    // The simulation panel's machine is preferred, with the current CAM machine as
                    // the fallback when the panel or its machine is missing.
                    var simMachine = plugin.EnsureGSimPanel()?.GetSimMachine();
                    if (simMachine == null)
                    {
                        simMachine = plugin.CamProperty?.Machines?.GetCurrentItem();
                    }
                    mData = simMachine;
                    if (mData == null)
                    {
                        ElvovexRhinoWinForms.MessageOK("シミュレーション用の機械が設定されていません。", EnglishName);
                        return Result.Failure;
                    }
                    rawGCode = editor; // 編集結果を直接使用（再捕捉しない）
                    // An untitled document gives the package name "SimEditor"; otherwise the
                    // document name without its extension is used.
                    stem = string.IsNullOrEmpty(doc.Name) ? "SimEditor" : System.IO.Path.GetFileNameWithoutExtension(doc.Name);
                    break;
            }

            if (!ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(mData.MachineAxis)) return Result.Cancel;

            // A false return from the export ends the command as Cancel, and finalPath is used
            // only after a true return.
            var ok = SimPackageOps.ExportInteractive(doc, stem, rawGCode, mData, zipNeeded, doc?.Name, out var finalPath);
            if (!ok) return Result.Cancel;

            if (runAfter && !string.IsNullOrEmpty(finalPath))
            {
                // A failed launch is reported, but the command still returns Success because the
                // export itself succeeded.
                if (!RhinoInstanceLauncher.LaunchAndImportPackage(finalPath))
                    ElvovexRhinoWinForms.MessageOK("別インスタンスの起動に失敗しました。", EnglishName);
            }
            return Result.Success;
        }

        /// <summary>
        /// Only GCodeFile and CAMPanel have their own switch cases; SIMEditor falls to the default
        /// branch.
        /// </summary>
        private enum GCodeSource { GCodeFile, CAMPanel, SIMEditor }
    }
}
