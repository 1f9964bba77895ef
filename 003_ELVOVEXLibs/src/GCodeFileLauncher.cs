using System.Diagnostics;


namespace ELVOVEX.Libs {
	/// <summary>
	/// 指定エディタで G コード出力プログラムファイルを開く静的ヘルパクラス。
	/// </summary>
	public static class GCodeFileLauncher {
		/// <summary>エディタ名にこの値が指定された場合は OS の既定アプリで開く。</summary>
		public const string DefaultAppToken = ".";

		/// <summary>
		/// 起動要求を記述する ProcessStartInfo を構築する (Process.Start 前の純粋計算)。
		/// エディタ名が null / 空白 / "." のいずれかであれば、ファイルパスを <see cref="ProcessStartInfo.FileName"/> にして
		/// OS の既定アプリに委ねる。それ以外はエディタ名を実行ファイルとし、引用符で囲んだファイルパスを引数に渡す。
		/// </summary>
		public static ProcessStartInfo BuildStartInfo(string execFileName, string filePath) {
			// A null editor name becomes empty, so it also opens the file in the default app.
			// Surrounding whitespace is ignored.
			var trimmed = (execFileName ?? "").Trim();
			if (trimmed.Length == 0 || trimmed == DefaultAppToken) {
				// Shell execute with the file itself as FileName lets the OS pick the app
				// associated with the file.
				return new ProcessStartInfo { FileName = filePath, UseShellExecute = true };
			}
			// Quoting keeps a path that contains spaces as a single argument.
			return new ProcessStartInfo(trimmed, "\"" + filePath + "\"") { UseShellExecute = true };
		}

		/// <summary>
		/// G コード出力プログラムファイルを開く。
		/// </summary>
		public static void Open(string execFileName, string filePath) => Process.Start(BuildStartInfo(execFileName, filePath));
	}
}
