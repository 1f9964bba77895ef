/*
 * Runs G-code output as a Rhino command by handing the work to the CAM panel held by the plugin,
 * and cancels with a command-line note when that panel is not open. The constructor stores the
 * instance in a static field, and Instance returns it.
 */
using Rhino;
using Rhino.Commands;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa
{
    public class CmdGCodeOutputCommand : Command
    {
        #region インスタンス等
        //-------------------------------------------------------------------------------------------------
        private static CmdGCodeOutputCommand _instance;
        public CmdGCodeOutputCommand()
        {
            // Each construction overwrites the shared static, so Instance returns the most
            // recently built command, or null before any is built.
            _instance = this;
        }
        public static CmdGCodeOutputCommand Instance
        {
            get
            {
                return _instance;
            }
        }
        public override string EnglishName
        {
            get { return "ElvovexGCodeOutput"; }
        }

        //-------------------------------------------------------------------------------------------------
        #endregion
        /// <summary>
        /// GCode出力コマンド
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        // 未捕捉例外は ElvovexSafe で捕捉する
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) =>
            ElvovexSafe.Cmd(EnglishName, () => RunCommandCore());

        private Result RunCommandCore()
        {
            CAMPanel pl = IxneRaPlugin.Instance.MainUIPanel;
            // No panel means there is nothing to run the output on, so the command reports it and
            // returns Cancel rather than failing.
            if (pl == null)
            {
                RhinoApp.WriteLine("CAMパネルが開かれていません。Gコード出力にはCAMパネルを開いてください。");
                return Result.Cancel;
            }

            // The panel's boolean maps straight to the command result: true becomes Success, false
            // becomes Cancel.
            return pl.RunGCodeOutput() ? Result.Success : Result.Cancel;
        }



    }
}
