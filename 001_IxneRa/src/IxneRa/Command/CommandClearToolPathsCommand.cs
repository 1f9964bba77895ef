/*
 * After a Yes/No confirmation, this command clears the plugin's CAM output data, deletes the tool
 * path layers, empties the G-code text, redraws, and raises the CAMDataUpdated flag.
 */
using ELVOVEX.Libs;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using System.Windows.Forms;

namespace IxneRa {
    // ToolPathクリアコマンドのクラス
    public class CmdClearToolPathsCommand : Command {
        /// <summary>
        /// The constructor sets this field, and Instance exposes it.
        /// </summary>
        private static CmdClearToolPathsCommand _instance;
        public CmdClearToolPathsCommand() => _instance = this;

        public static CmdClearToolPathsCommand Instance => _instance;

        public override string EnglishName => "ElvovexClearToolPaths";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc));

        private Result RunCommandCore(RhinoDoc doc) {

            // 本当に削除してよいか確認
            DialogResult result = MessageBox.Show(
                "全ての作成したToolPath, Rhinoのツールパスレイヤー,プラグインのGCode出力を削除します.よろしいですか？",
                "削除の確認",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // ユーザーが「はい」を選択した場合
            if (result != DialogResult.Yes) {
                // Any answer other than Yes leaves all data and layers untouched.
                return Result.Cancel;
            }

            IxneRaPlugin.Instance.CamOutputData.Clear();

            // ツールパスレイヤー削除
            RhUtils.DeleteToolPathLayers(doc);

            // GCode表示をクリア
            IxneRaPlugin.Instance.GCodeText = "";

            // The redraw follows the layer deletion so the removed paths disappear from view, and
            // the flag is raised last, once everything is cleared.
            doc.Views.Redraw();

            // CAMデータが更新されたことを通知
            IxneRaPlugin.Instance.CAMDataUpdated = true;

            return Result.Success;

        }

    }
}
