/*
 * Starts a second Rhino process, or the host named by RHINO_STANDIN_EXE, with /nosplash and an
 * /smpautoimport argument carrying the package path. It reports only whether the process could be
 * started, not whether the import ran. Failure to find the executable or to start it is logged and
 * returns false.
 */
using System;
using System.Diagnostics;
using ELVOVEX.Libs;

namespace IxneRa
{
    /// <summary>
    /// 別インスタンスのRhinoを起動して指定のコマンドを自動実行するためのユーティリティ。
    /// </summary>
    public static class RhinoInstanceLauncher
    {
        /// <summary>
        /// 別インスタンスのRhinoを起動し、指定のパッケージをインストールするコマンドを自動注入して実行します。
        /// </summary>
        /// <param name="packageFilePath">インストールするパッケージファイルのパス</param>
        /// <returns>起動に成功した場合はtrue</returns>
        public static bool LaunchAndImportPackage(string packageFilePath)
        {
            // 0. 現在のプロセス実行ファイルのパスを取得 (dotnet host や Rhino.exe)。設定 RHINO_STANDIN_EXE があれば Rhino の代役ホスト（プラグインは引数で渡す）
            string? hostExe = Environment.GetEnvironmentVariable("RHINO_STANDIN_EXE");
            string? rhinoExePath = string.IsNullOrEmpty(hostExe) ? Process.GetCurrentProcess().MainModule?.FileName : hostExe;
            if (string.IsNullOrEmpty(rhinoExePath))
            {
                Log.Error("RhinoInstanceLauncher: Rhino実行ファイルのパスを取得できませんでした。");
                return false;
            }

            // 1. 起動オプション /nosplash を明示的に指定し、Rhinoの簡易起動を実行
            var startInfo = new ProcessStartInfo
            {
                FileName = rhinoExePath,
                UseShellExecute = true
            };
            if (!string.IsNullOrEmpty(hostExe)) startInfo.ArgumentList.Add(typeof(RhinoInstanceLauncher).Assembly.Location);
            startInfo.ArgumentList.Add("/nosplash");

            // 2. 自動インポート用の引数を明示的に組み立てる
            startInfo.ArgumentList.Add("/smpautoimport=" + packageFilePath);

            // ログ用に、フルコマンドラインの文字列イメージを出力
            string fullCommandLine = $"\"{rhinoExePath}\" /nosplash {"/smpautoimport="}{packageFilePath}";
            Log.Information("RhinoInstanceLauncher: 起動コマンドライン: {FullCommandLine}", fullCommandLine);

            try
            {
                Process.Start(startInfo);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RhinoInstanceLauncher: 別インスタンスの起動に失敗しました。");
                return false;
            }
        }
    }
}
