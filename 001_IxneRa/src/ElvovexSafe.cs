/*
 * Guards Rhino command bodies: any exception they throw is logged, shown to the user and turned
 * into Result.Failure, while NotifyFailure logs and shows expected failures without any exception.
 */
using System;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using Rhino.Commands;

namespace IxneRa
{
    /// <summary>
    /// Rhinoコマンドの実行をラップして未処理の例外を吸収するヘルパー。
    /// </summary>
    public static class ElvovexSafe
    {
        public static Result Cmd(string commandName, Func<Result> body)
        {
            try { return body(); }
            catch (Exception ex)
            {
                Log.Error(ex, "コマンド[{Command}]で未処理の例外が発生しました", commandName);
                // Showing the dialog is wrapped too, so an error there cannot escape and replace
                // the Failure result.
                try { ElvovexRhinoWinForms.MessageOK(commandName + " でエラーが発生しました。\n" + ex.Message + "\n\n詳細はログファイルを確認してください。", "エラー"); } catch { }
                return Result.Failure;
            }
        }

        /// <summary>コマンドの失敗をログに残し、利用者に知らせる（例外にはしない）。</summary>
        public static void NotifyFailure(string message, string title)
        {
            Log.Warning("{Title}: {Message}", title, message);
            ElvovexRhinoWinForms.MessageOK(message, title);
        }
    }
}
