/*
 * Imports a simulation package into the SIM panel after reading an optional path and two toggles
 * from the command line. The panel is created if needed and opened before the import, whose
 * boolean result becomes Success or Failure.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ELVOVEX.Forms;

namespace IxneRa
{
    /// <summary>
    /// SIMパッケージインポートコマンド
    /// </summary>
    public class CmdSimPackageImport : Command
    {
        public CmdSimPackageImport()
        {
            Instance = this;
        }

        public static CmdSimPackageImport Instance { get; private set; }

        public override string EnglishName => "ElvovexSimPackageImport";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return ElvovexSafe.Cmd(EnglishName, () => RunCommandCore());
        }

        private Result RunCommandCore()
        {
            var gs = new GetString();
            gs.SetCommandPrompt("SIMパッケージファイル (Enter=ダイアログ)");
            gs.AcceptNothing(true);
            var mergeOpt = new OptionToggle(false, "No", "Yes");
            gs.AddOptionToggle("MergeLayers", ref mergeOpt);
            var autoEnableOpt = new OptionToggle(false, "No", "Yes");
            gs.AddOptionToggle("AutoEnable", ref autoEnableOpt);

            string path = null;
            while (true)
            {
                var rc = gs.Get();
                // Typed text is stored and the prompt repeats, so the user may type a path, adjust
                // the toggles and finish with Enter; a later string replaces an earlier one.
                if (rc == GetResult.Option) continue; // トグル項目は何度でも即時切替をループ
                if (rc == GetResult.String) { path = gs.StringResult(); continue; }
                if (rc == GetResult.Nothing) { break; }
                // Any result other than an option, a string or Enter, such as Escape, cancels
                // without touching the panel.
                return Result.Cancel;
            }

            var simPanel = IxneRaPlugin.Instance.EnsureGSimPanel();
            if (simPanel == null)
            {
                ElvovexRhinoWinForms.MessageOK("シミュレーション用パネルを開けませんでした。", EnglishName);
                return Result.Failure;
            }

            Panels.OpenPanel(SIMPanel.PanelId);  // ユーザーに SIM パネルを可視化
            // path is null when no text was typed before Enter, which the prompt describes as
            // choosing the file by dialog.
            return simPanel.ImportSimPackage(path, mergeOpt.CurrentValue, autoEnableOpt.CurrentValue) ? Result.Success : Result.Failure;
        }
    }
}
